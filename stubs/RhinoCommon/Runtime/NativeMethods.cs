// Part of the stand-in for the CAD host's .NET SDK: the P/Invoke declarations of its native half
// (librhcommon_c.so, exports named rhc_<Area>_<Operation>). Cdecl; bools cross as one byte.
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;

namespace Rhino.Runtime
{
    internal static class NativeMethods
    {
        private const string Lib = "rhcommon_c";
        private const CallingConvention Cdecl = CallingConvention.Cdecl;

        // any geometry
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Geometry_Delete(IntPtr g);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Geometry_Type(IntPtr g);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Geometry_IsValid(IntPtr g);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Geometry_BoundingBox(IntPtr g, ref BoundingBox box);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Geometry_Duplicate(IntPtr g);

        // point
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Point_New(ref Point3d p);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Point_Get(IntPtr g, ref Point3d p);

        // curve
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Curve_NewPolyline(int count, Point3d[] points);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Curve_NewControlPoint(int count, Point3d[] points, int degree);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Curve_Domain(IntPtr c, ref Interval d);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Curve_PointAt(IntPtr c, double t, ref Point3d p);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Curve_IsClosed(IntPtr c);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern double rhc_Curve_Length(IntPtr c);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Curve_ClosestPoint(IntPtr c, ref Point3d p, out double t);

        // surface
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Surface_NewFromPoints(Point3d[] points, int uCount, int vCount, int uDegree, int vDegree);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Surface_Domain(IntPtr s, int direction, ref Interval d);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Surface_PointAt(IntPtr s, double u, double v, ref Point3d p);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Surface_NormalAt(IntPtr s, double u, double v, ref Vector3d n);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Surface_ClosestPoint(IntPtr s, ref Point3d p, out double u, out double v);

        // brep
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Brep_NewFromSurface(IntPtr surface);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Brep_FaceCount(IntPtr b);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Brep_FaceSurfaceCopy(IntPtr b, int index);

        // mesh
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Mesh_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Mesh_VertexCount(IntPtr m);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Mesh_FaceCount(IntPtr m);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Mesh_AddVertex(IntPtr m, ref Point3d p);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Mesh_AddFace(IntPtr m, int a, int b, int c, int d);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Mesh_GetVertex(IntPtr m, int index, ref Point3d p);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Mesh_GetFace(IntPtr m, int index, [Out] int[] vi);

        // value arrays
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_PointArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_PointArray_Delete(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_PointArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_PointArray_CopyOut(IntPtr a, [Out] Point3d[] output, int capacity);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_LineArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_LineArray_Delete(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_LineArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_LineArray_CopyOut(IntPtr a, [Out] Line[] output, int capacity);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_DoubleArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_DoubleArray_Delete(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_DoubleArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_DoubleArray_CopyOut(IntPtr a, [Out] double[] output, int capacity);

        // pointer arrays
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_CurveArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_CurveArray_Delete(IntPtr a, [MarshalAs(UnmanagedType.U1)] bool deleteElements);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_CurveArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_CurveArray_Get(IntPtr a, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_CurveArray_Append(IntPtr a, IntPtr curve);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_CurveArray_Empty(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_MeshArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_MeshArray_Delete(IntPtr a, [MarshalAs(UnmanagedType.U1)] bool deleteElements);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_MeshArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_MeshArray_Get(IntPtr a, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_MeshArray_Empty(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_BrepArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_BrepArray_Delete(IntPtr a, [MarshalAs(UnmanagedType.U1)] bool deleteElements);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_BrepArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_BrepArray_Get(IntPtr a, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_BrepArray_Empty(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_GeometryArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_GeometryArray_Delete(IntPtr a, [MarshalAs(UnmanagedType.U1)] bool deleteElements);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_GeometryArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_GeometryArray_Get(IntPtr a, int index);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_GeometryArray_Append(IntPtr a, IntPtr geometry);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_GeometryArray_Empty(IntPtr a);

        // object references
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_ObjRefArray_New();
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_ObjRefArray_Delete(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_ObjRefArray_Count(IntPtr a);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_ObjRefArray_Append(IntPtr a, uint serial);

        // strings
        [DllImport(Lib, CallingConvention = Cdecl, CharSet = CharSet.Unicode)] internal static extern IntPtr rhc_String_New([MarshalAs(UnmanagedType.LPWStr)] string s);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_String_Delete(IntPtr s);
        [DllImport(Lib, CallingConvention = Cdecl, CharSet = CharSet.Unicode)] internal static extern int rhc_String_CopyOut(IntPtr s, [Out] char[] output, int capacity);

        // document
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern double rhc_Doc_Tolerance();
        [DllImport(Lib, CallingConvention = Cdecl, CharSet = CharSet.Unicode)] internal static extern uint rhc_Doc_AddPoint(ref Point3d point, [MarshalAs(UnmanagedType.LPWStr)] string name, int group);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern int rhc_Doc_Serials([Out] uint[] serials, int capacity);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Doc_ObjectInfo(uint serial, out int type, out int group, [MarshalAs(UnmanagedType.U1)] out bool selected);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Doc_ObjectName(uint serial);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern IntPtr rhc_Doc_ObjectGeometryCopy(uint serial);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Doc_Select(uint serial, [MarshalAs(UnmanagedType.U1)] bool select);
        [DllImport(Lib, CallingConvention = Cdecl)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool rhc_Doc_Delete(uint serial);
        [DllImport(Lib, CallingConvention = Cdecl)] internal static extern void rhc_Doc_Clear();

        /// <summary>Reads a native ON_wString as a managed string ("" for a null pointer).</summary>
        internal static string ReadString(IntPtr s)
        {
            if (s == IntPtr.Zero) return string.Empty;
            int n = rhc_String_CopyOut(s, null, 0);
            if (n <= 0) return string.Empty;
            char[] buf = new char[n];
            rhc_String_CopyOut(s, buf, n);
            return new string(buf);
        }
    }
}
