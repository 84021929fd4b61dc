// Part of the stand-in for the CAD host's .NET SDK: meshes (native ON_Mesh: vertices with triangle
// and quad faces) and read/write access to their vertices and faces.
using System;
using Rhino.Geometry.Collections;
using Rhino.Runtime;

namespace Rhino.Geometry
{
    public class Mesh : GeometryBase
    {
        internal Mesh(IntPtr ptr, bool owner) : base(ptr, owner) { }

        /// <summary>An empty mesh.</summary>
        public Mesh() : base(NativeMethods.rhc_Mesh_New(), true) { }

        public MeshVertexList Vertices { get { return new MeshVertexList(this); } }
        public MeshFaceList Faces { get { return new MeshFaceList(this); } }
    }

    /// <summary>A mesh face: vertex indices A, B, C, D; a triangle has C == D.</summary>
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsTriangle { get { return C == D; } }
        public bool IsQuad { get { return C != D; } }

        public override string ToString() { return A + "," + B + "," + C + "," + D; }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        private readonly Mesh m_mesh;
        internal MeshVertexList(Mesh mesh) { m_mesh = mesh; }

        public int Count
        {
            get
            {
                int n = NativeMethods.rhc_Mesh_VertexCount(m_mesh.ConstPointer());
                GC.KeepAlive(m_mesh);
                return n;
            }
        }

        /// <summary>Appends a vertex and returns its index.</summary>
        public int Add(Point3d vertex)
        {
            int i = NativeMethods.rhc_Mesh_AddVertex(m_mesh.NonConstPointer(), ref vertex);
            GC.KeepAlive(m_mesh);
            return i;
        }

        public int Add(double x, double y, double z) { return Add(new Point3d(x, y, z)); }

        public Point3d this[int index]
        {
            get
            {
                Point3d p = Point3d.Unset;
                bool ok = NativeMethods.rhc_Mesh_GetVertex(m_mesh.ConstPointer(), index, ref p);
                GC.KeepAlive(m_mesh);
                if (!ok) throw new ArgumentOutOfRangeException("index");
                return p;
            }
        }

        public Point3d[] ToPoint3dArray()
        {
            Point3d[] r = new Point3d[Count];
            for (int i = 0; i < r.Length; i++) r[i] = this[i];
            return r;
        }
    }

    public class MeshFaceList
    {
        private readonly Mesh m_mesh;
        internal MeshFaceList(Mesh mesh) { m_mesh = mesh; }

        public int Count
        {
            get
            {
                int n = NativeMethods.rhc_Mesh_FaceCount(m_mesh.ConstPointer());
                GC.KeepAlive(m_mesh);
                return n;
            }
        }

        /// <summary>Adds a quad (a triangle when c == d); returns its index, or -1 when an index is out of range.</summary>
        public int AddFace(int a, int b, int c, int d)
        {
            int i = NativeMethods.rhc_Mesh_AddFace(m_mesh.NonConstPointer(), a, b, c, d);
            GC.KeepAlive(m_mesh);
            return i;
        }

        public MeshFace this[int index]
        {
            get
            {
                int[] vi = new int[4];
                bool ok = NativeMethods.rhc_Mesh_GetFace(m_mesh.ConstPointer(), index, vi);
                GC.KeepAlive(m_mesh);
                if (!ok) throw new ArgumentOutOfRangeException("index");
                return new MeshFace(vi[0], vi[1], vi[2], vi[3]);
            }
        }
    }
}
