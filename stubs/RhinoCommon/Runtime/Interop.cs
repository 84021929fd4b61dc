// Part of the stand-in for the CAD host's .NET SDK: Rhino.Runtime.Interop, the bridge between the
// managed geometry classes and the native objects a native plug-in library works on.
using System;
using Rhino.Geometry;

namespace Rhino.Runtime
{
    public static class Interop
    {
        /// <summary>The native ON_Geometry* the object wraps (IntPtr.Zero for null). The object
        /// keeps ownership; it must stay alive while the pointer is used.</summary>
        public static IntPtr NativeGeometryConstPointer(GeometryBase geometry)
        {
            return geometry == null ? IntPtr.Zero : geometry.ConstPointer();
        }

        /// <summary>Wraps a native geometry object made with `new` by native code, by its native type
        /// (Point, Curve, NurbsSurface, Brep, Mesh), and takes ownership of it. Null for IntPtr.Zero.</summary>
        public static GeometryBase CreateFromNativePointer(IntPtr pGeometry)
        {
            return GeometryBase.Wrap(pGeometry);
        }
    }
}
