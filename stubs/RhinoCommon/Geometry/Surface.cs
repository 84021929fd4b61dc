// Part of the stand-in for the CAD host's .NET SDK: surfaces and breps. Every surface is a native
// NURBS surface (ON_NurbsSurface); a Brep is a list of untrimmed NURBS faces (ON_Brep).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;
using Rhino.Runtime;

namespace Rhino.Geometry
{
    public class Surface : GeometryBase
    {
        internal Surface(IntPtr ptr, bool owner) : base(ptr, owner) { }

        /// <summary>The parameter interval in direction 0 (u) or 1 (v).</summary>
        public Interval Domain(int direction)
        {
            Interval d = new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
            NativeMethods.rhc_Surface_Domain(ConstPointer(), direction, ref d);
            GC.KeepAlive(this);
            return d;
        }

        public Point3d PointAt(double u, double v)
        {
            Point3d p = Point3d.Unset;
            NativeMethods.rhc_Surface_PointAt(ConstPointer(), u, v, ref p);
            GC.KeepAlive(this);
            return p;
        }

        /// <summary>Unit normal (Su x Sv) at (u,v).</summary>
        public Vector3d NormalAt(double u, double v)
        {
            Vector3d n = Vector3d.Unset;
            NativeMethods.rhc_Surface_NormalAt(ConstPointer(), u, v, ref n);
            GC.KeepAlive(this);
            return n;
        }

        /// <summary>Parameters (u,v) of the surface point closest to testPoint.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            bool rc = NativeMethods.rhc_Surface_ClosestPoint(ConstPointer(), ref testPoint, out u, out v);
            GC.KeepAlive(this);
            return rc;
        }

        /// <summary>A NURBS copy of this surface.</summary>
        public NurbsSurface ToNurbsSurface()
        {
            IntPtr p = NativeMethods.rhc_Geometry_Duplicate(ConstPointer());
            GC.KeepAlive(this);
            return p == IntPtr.Zero ? null : new NurbsSurface(p, true);
        }

        /// <summary>A one-face brep on a copy of this surface.</summary>
        public Brep ToBrep()
        {
            IntPtr p = NativeMethods.rhc_Brep_NewFromSurface(ConstPointer());
            GC.KeepAlive(this);
            return p == IntPtr.Zero ? null : new Brep(p, true);
        }
    }

    public class NurbsSurface : Surface
    {
        internal NurbsSurface(IntPtr ptr, bool owner) : base(ptr, owner) { }

        /// <summary>The bilinear patch with corner1 at (0,0), corner2 (1,0), corner3 (1,1), corner4 (0,1); domain [0,1] x [0,1].</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            return CreateFromPoints(new[] { corner1, corner4, corner2, corner3 }, 2, 2, 1, 1);
        }

        /// <summary>
        /// A surface with the points as control points (point (i,j) at index i * vCount + j, i along u),
        /// clamped uniform knots. Null when the counts do not match or are below 2.
        /// </summary>
        public static NurbsSurface CreateFromPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree)
        {
            if (points == null) return null;
            Point3d[] pts = points.ToArray();
            if (uCount < 2 || vCount < 2 || pts.Length != uCount * vCount) return null;
            IntPtr p = NativeMethods.rhc_Surface_NewFromPoints(pts, uCount, vCount, uDegree, vDegree);
            return p == IntPtr.Zero ? null : new NurbsSurface(p, true);
        }
    }

    public class Brep : GeometryBase
    {
        internal Brep(IntPtr ptr, bool owner) : base(ptr, owner) { }

        public BrepFaceList Faces { get { return new BrepFaceList(this); } }
    }
}

namespace Rhino.Geometry.Collections
{
    /// <summary>The faces of a brep.</summary>
    public class BrepFaceList
    {
        private readonly Brep m_brep;
        internal BrepFaceList(Brep brep) { m_brep = brep; }

        public int Count
        {
            get
            {
                int n = NativeMethods.rhc_Brep_FaceCount(m_brep.ConstPointer());
                GC.KeepAlive(m_brep);
                return n;
            }
        }

        /// <summary>A copy of face index's (untrimmed) surface.</summary>
        public Surface this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
                IntPtr p = NativeMethods.rhc_Brep_FaceSurfaceCopy(m_brep.ConstPointer(), index);
                GC.KeepAlive(m_brep);
                return p == IntPtr.Zero ? null : new NurbsSurface(p, true);
            }
        }
    }
}
