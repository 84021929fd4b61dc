// Part of the stand-in for the CAD host's .NET SDK: the managed geometry classes' base. Each object
// wraps a pointer to a native ON_Geometry of the native half; an owning wrapper deletes it when it
// is disposed or finalized.
using System;
using System.Collections.Generic;
using Rhino.Runtime;

namespace Rhino.Geometry
{
    /// <summary>Base of the managed wrappers of native objects.</summary>
    public abstract class CommonObject : IDisposable
    {
        private IntPtr m_ptr;
        private bool m_owner;

        // Native objects currently owned by a managed wrapper: a pointer found here is never given a
        // second owner (it is duplicated instead).
        private static readonly HashSet<IntPtr> s_owned = new HashSet<IntPtr>();

        internal CommonObject(IntPtr ptr, bool owner)
        {
            if (ptr == IntPtr.Zero) throw new ArgumentException("null native object");
            m_ptr = ptr;
            m_owner = owner;
            if (owner)
                lock (s_owned) s_owned.Add(ptr);
        }

        internal static bool IsOwned(IntPtr ptr)
        {
            lock (s_owned) return s_owned.Contains(ptr);
        }

        internal IntPtr ConstPointer()
        {
            if (m_ptr == IntPtr.Zero) throw new ObjectDisposedException(GetType().Name);
            return m_ptr;
        }

        internal IntPtr NonConstPointer() { return ConstPointer(); }

        /// <summary>True when the native object exists and is well formed.</summary>
        public bool IsValid
        {
            get
            {
                bool rc = m_ptr != IntPtr.Zero && NativeMethods.rhc_Geometry_IsValid(m_ptr);
                GC.KeepAlive(this);
                return rc;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IntPtr p = m_ptr;
            m_ptr = IntPtr.Zero;
            if (p != IntPtr.Zero && m_owner)
            {
                lock (s_owned) s_owned.Remove(p);
                NativeMethods.rhc_Geometry_Delete(p);
            }
        }

        ~CommonObject() { Dispose(false); }
    }

    /// <summary>Base of every geometry object.</summary>
    public abstract class GeometryBase : CommonObject
    {
        internal GeometryBase(IntPtr ptr, bool owner) : base(ptr, owner) { }

        /// <summary>The bounding box (always the tight one in this stand-in).</summary>
        public BoundingBox GetBoundingBox(bool accurate)
        {
            BoundingBox box = BoundingBox.Empty;
            NativeMethods.rhc_Geometry_BoundingBox(ConstPointer(), ref box);
            GC.KeepAlive(this);
            return box;
        }

        /// <summary>
        /// Wraps a native geometry object by its native type and takes ownership of it; a pointer
        /// already owned by another wrapper is duplicated instead. Null for IntPtr.Zero.
        /// </summary>
        internal static GeometryBase Wrap(IntPtr p)
        {
            if (p == IntPtr.Zero) return null;
            if (IsOwned(p)) p = NativeMethods.rhc_Geometry_Duplicate(p);
            switch (NativeMethods.rhc_Geometry_Type(p))
            {
                case 1: return new Point(p, true);
                case 4: return new Curve(p, true);
                case 8: return new NurbsSurface(p, true);
                case 16: return new Brep(p, true);
                case 32: return new Mesh(p, true);
            }
            throw new NotSupportedException("unknown native geometry type");
        }
    }

    /// <summary>A point object.</summary>
    public class Point : GeometryBase
    {
        internal Point(IntPtr ptr, bool owner) : base(ptr, owner) { }

        public Point(Point3d location) : base(NativeMethods.rhc_Point_New(ref location), true) { }

        public Point3d Location
        {
            get
            {
                Point3d p = Point3d.Unset;
                NativeMethods.rhc_Point_Get(ConstPointer(), ref p);
                GC.KeepAlive(this);
                return p;
            }
        }
    }
}
