// Part of the stand-in for the CAD host's .NET SDK: Rhino.Runtime.InteropWrappers, managed handles on
// native arrays (ON_SimpleArray / ON_ClassArray) and strings (ON_wString) that are handed to a native
// plug-in library through their pointers.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Runtime.InteropWrappers
{
    /// <summary>Common part: one native object, deleted once on Dispose or finalization.</summary>
    public abstract class NativeArrayHandle : IDisposable
    {
        private IntPtr m_ptr;

        internal NativeArrayHandle(IntPtr ptr) { m_ptr = ptr; }

        internal IntPtr Pointer
        {
            get
            {
                // After Dispose, this stub throws ObjectDisposedException from every pointer
                // getter and from Count. RhinoCommon's array and string wrappers differ: they set
                // their pointer to IntPtr.Zero when disposed and then return that zero without
                // throwing.
                if (m_ptr == IntPtr.Zero) throw new ObjectDisposedException(GetType().Name);
                return m_ptr;
            }
        }

        internal abstract void DeleteNative(IntPtr ptr);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IntPtr p = m_ptr;
            m_ptr = IntPtr.Zero;
            if (p != IntPtr.Zero) DeleteNative(p);
        }

        ~NativeArrayHandle() { Dispose(false); }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_3dPoint&gt;.</summary>
    public class SimpleArrayPoint3d : NativeArrayHandle
    {
        public SimpleArrayPoint3d() : base(NativeMethods.rhc_PointArray_New()) { }
        internal override void DeleteNative(IntPtr ptr) { NativeMethods.rhc_PointArray_Delete(ptr); }
        /// <summary>
        /// The point, line and double arrays here have only NonConstPointer. RhinoCommon's versions
        /// also have a ConstPointer method, so code that calls it does not compile against this
        /// stub.
        /// </summary>
        public IntPtr NonConstPointer() { return Pointer; }
        public int Count { get { return NativeMethods.rhc_PointArray_Count(Pointer); } }
        public Point3d[] ToArray()
        {
            Point3d[] r = new Point3d[Count];
            if (r.Length > 0) NativeMethods.rhc_PointArray_CopyOut(Pointer, r, r.Length);
            return r;
        }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_Line&gt;.</summary>
    public class SimpleArrayLine : NativeArrayHandle
    {
        public SimpleArrayLine() : base(NativeMethods.rhc_LineArray_New()) { }
        internal override void DeleteNative(IntPtr ptr) { NativeMethods.rhc_LineArray_Delete(ptr); }
        public IntPtr NonConstPointer() { return Pointer; }
        public int Count { get { return NativeMethods.rhc_LineArray_Count(Pointer); } }
        public Line[] ToArray()
        {
            Line[] r = new Line[Count];
            if (r.Length > 0) NativeMethods.rhc_LineArray_CopyOut(Pointer, r, r.Length);
            return r;
        }
    }

    /// <summary>Native ON_SimpleArray&lt;double&gt;.</summary>
    public class SimpleArrayDouble : NativeArrayHandle
    {
        public SimpleArrayDouble() : base(NativeMethods.rhc_DoubleArray_New()) { }
        internal override void DeleteNative(IntPtr ptr) { NativeMethods.rhc_DoubleArray_Delete(ptr); }
        public IntPtr NonConstPointer() { return Pointer; }
        public int Count { get { return NativeMethods.rhc_DoubleArray_Count(Pointer); } }
        public double[] ToArray()
        {
            double[] r = new double[Count];
            if (r.Length > 0) NativeMethods.rhc_DoubleArray_CopyOut(Pointer, r, r.Length);
            return r;
        }
    }

    /// <summary>
    /// Common part of the arrays of native geometry pointers. Made empty, the array owns what native
    /// code puts in it until ToNonConstArray hands the objects to managed wrappers; made from managed
    /// geometry, it holds their pointers (nulls stay null) and keeps the objects alive, owning nothing.
    /// </summary>
    public abstract class SimpleArrayGeometryPointerBase : NativeArrayHandle
    {
        private readonly List<GeometryBase> m_inputs;   // null when the array owns its elements

        internal SimpleArrayGeometryPointerBase(IntPtr ptr, IEnumerable<GeometryBase> inputs) : base(ptr)
        {
            if (inputs == null) return;
            m_inputs = new List<GeometryBase>(inputs);
            foreach (GeometryBase g in m_inputs) AppendNative(ptr, g == null ? IntPtr.Zero : g.ConstPointer());
        }

        internal virtual void AppendNative(IntPtr array, IntPtr item) { throw new NotSupportedException(); }
        internal abstract int CountNative(IntPtr array);
        internal abstract IntPtr GetNative(IntPtr array, int index);
        internal abstract void EmptyNative(IntPtr array);
        internal abstract void DeleteArray(IntPtr array, bool deleteElements);

        public IntPtr ConstPointer() { return Pointer; }
        public IntPtr NonConstPointer() { return Pointer; }

        /// <summary>Wraps every element (null stays null) and leaves the native array empty; objects
        /// native code made become owned by their wrappers, others are copied.</summary>
        internal GeometryBase[] TakeAll()
        {
            IntPtr a = Pointer;
            int n = CountNative(a);
            GeometryBase[] r = new GeometryBase[n];
            for (int i = 0; i < n; i++) r[i] = GeometryBase.Wrap(GetNative(a, i));
            EmptyNative(a);
            GC.KeepAlive(m_inputs);
            return r;
        }

        internal override void DeleteNative(IntPtr ptr)
        {
            if (m_inputs == null)
            {
                // Delete what native code left in the array, once each, but never an object a
                // managed wrapper owns.
                var seen = new HashSet<IntPtr>();
                int n = CountNative(ptr);
                for (int i = 0; i < n; i++)
                {
                    IntPtr g = GetNative(ptr, i);
                    if (g != IntPtr.Zero && seen.Add(g) && !CommonObject.IsOwned(g)) NativeMethods.rhc_Geometry_Delete(g);
                }
            }
            DeleteArray(ptr, false);
        }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_NurbsCurve*&gt; (every curve is a NURBS curve here).</summary>
    public class SimpleArrayCurvePointer : SimpleArrayGeometryPointerBase
    {
        public SimpleArrayCurvePointer() : base(NativeMethods.rhc_CurveArray_New(), null) { }
        public SimpleArrayCurvePointer(IEnumerable<Curve> curves)
            : base(NativeMethods.rhc_CurveArray_New(), curves == null ? new List<GeometryBase>() : new List<GeometryBase>(curves)) { }

        internal override void AppendNative(IntPtr array, IntPtr item) { NativeMethods.rhc_CurveArray_Append(array, item); }
        internal override int CountNative(IntPtr array) { return NativeMethods.rhc_CurveArray_Count(array); }
        internal override IntPtr GetNative(IntPtr array, int index) { return NativeMethods.rhc_CurveArray_Get(array, index); }
        internal override void EmptyNative(IntPtr array) { NativeMethods.rhc_CurveArray_Empty(array); }
        internal override void DeleteArray(IntPtr array, bool deleteElements) { NativeMethods.rhc_CurveArray_Delete(array, deleteElements); }

        public Curve[] ToNonConstArray()
        {
            GeometryBase[] g = TakeAll();
            Curve[] r = new Curve[g.Length];
            for (int i = 0; i < g.Length; i++) r[i] = g[i] as Curve;
            return r;
        }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_Mesh*&gt;.</summary>
    public class SimpleArrayMeshPointer : SimpleArrayGeometryPointerBase
    {
        public SimpleArrayMeshPointer() : base(NativeMethods.rhc_MeshArray_New(), null) { }

        internal override int CountNative(IntPtr array) { return NativeMethods.rhc_MeshArray_Count(array); }
        internal override IntPtr GetNative(IntPtr array, int index) { return NativeMethods.rhc_MeshArray_Get(array, index); }
        internal override void EmptyNative(IntPtr array) { NativeMethods.rhc_MeshArray_Empty(array); }
        internal override void DeleteArray(IntPtr array, bool deleteElements) { NativeMethods.rhc_MeshArray_Delete(array, deleteElements); }

        public Mesh[] ToNonConstArray()
        {
            GeometryBase[] g = TakeAll();
            Mesh[] r = new Mesh[g.Length];
            for (int i = 0; i < g.Length; i++) r[i] = g[i] as Mesh;
            return r;
        }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_Brep*&gt;.</summary>
    public class SimpleArrayBrepPointer : SimpleArrayGeometryPointerBase
    {
        public SimpleArrayBrepPointer() : base(NativeMethods.rhc_BrepArray_New(), null) { }

        internal override int CountNative(IntPtr array) { return NativeMethods.rhc_BrepArray_Count(array); }
        internal override IntPtr GetNative(IntPtr array, int index) { return NativeMethods.rhc_BrepArray_Get(array, index); }
        internal override void EmptyNative(IntPtr array) { NativeMethods.rhc_BrepArray_Empty(array); }
        internal override void DeleteArray(IntPtr array, bool deleteElements) { NativeMethods.rhc_BrepArray_Delete(array, deleteElements); }

        public Brep[] ToNonConstArray()
        {
            GeometryBase[] g = TakeAll();
            Brep[] r = new Brep[g.Length];
            for (int i = 0; i < g.Length; i++) r[i] = g[i] as Brep;
            return r;
        }
    }

    /// <summary>Native ON_SimpleArray&lt;ON_Geometry*&gt;.</summary>
    public class SimpleArrayGeometryPointer : SimpleArrayGeometryPointerBase
    {
        public SimpleArrayGeometryPointer() : base(NativeMethods.rhc_GeometryArray_New(), null) { }
        public SimpleArrayGeometryPointer(IEnumerable<GeometryBase> geometry)
            : base(NativeMethods.rhc_GeometryArray_New(), geometry ?? new List<GeometryBase>()) { }

        internal override void AppendNative(IntPtr array, IntPtr item) { NativeMethods.rhc_GeometryArray_Append(array, item); }
        internal override int CountNative(IntPtr array) { return NativeMethods.rhc_GeometryArray_Count(array); }
        internal override IntPtr GetNative(IntPtr array, int index) { return NativeMethods.rhc_GeometryArray_Get(array, index); }
        internal override void EmptyNative(IntPtr array) { NativeMethods.rhc_GeometryArray_Empty(array); }
        internal override void DeleteArray(IntPtr array, bool deleteElements) { NativeMethods.rhc_GeometryArray_Delete(array, deleteElements); }

        public GeometryBase[] ToNonConstArray() { return TakeAll(); }
    }

    /// <summary>Native ON_wString holding a managed string.</summary>
    public class StringWrapper : NativeArrayHandle
    {
        /// <summary>
        /// This stub has only the string constructor and does not override ToString. Reading back
        /// text that native code wrote therefore gives the type name here. RhinoCommon's
        /// StringWrapper also has a parameterless constructor, and its ToString returns the native
        /// string's current contents.
        /// </summary>
        public StringWrapper(string s) : base(NativeMethods.rhc_String_New(s ?? string.Empty)) { }
        internal override void DeleteNative(IntPtr ptr) { NativeMethods.rhc_String_Delete(ptr); }

        public IntPtr NonConstPointer { get { return Pointer; } }
    }

    /// <summary>Native ON_ClassArray&lt;RhObjRef&gt; of document object references.</summary>
    public class ClassArrayObjRef : NativeArrayHandle
    {
        public ClassArrayObjRef() : base(NativeMethods.rhc_ObjRefArray_New()) { }

        /// <summary>References to the given objects; null entries are left out.</summary>
        public ClassArrayObjRef(IEnumerable<ObjRef> objrefs) : this()
        {
            if (objrefs == null) return;
            foreach (ObjRef r in objrefs)
                if (r != null) NativeMethods.rhc_ObjRefArray_Append(Pointer, r.RuntimeSerialNumber);
        }

        internal override void DeleteNative(IntPtr ptr) { NativeMethods.rhc_ObjRefArray_Delete(ptr); }
        public int Count { get { return NativeMethods.rhc_ObjRefArray_Count(Pointer); } }
        public IntPtr ConstPointer() { return Pointer; }
    }
}
