// Part of the stand-in for the node editor: the conversions between data types and plain values that
// casting, data access and parameters share (Grasshopper.Kernel.Types).
using System;
using System.Globalization;
using System.Reflection;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// Converts between plain values and data items for parameters, data access and GH_Goo casting.
    /// TryConvert returns a value that is already of the target type unchanged. A data item decides
    /// for itself through its own CastTo, called by reflection on the cached IGH_Goo.CastTo method.
    /// A plain value bound for a data type first takes its natural wrapper from ToGoo when that
    /// wrapper fits the target. If not, a new instance of the target is made with its parameterless
    /// constructor and filled by CastFrom. Plain-to-plain conversions go through TryConvertPlain,
    /// where TryNumber reads numbers, strings parse with the invariant culture, and a number bound
    /// for int rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3.
    /// </summary>
    internal static class GH_GooConvert
    {
        private static readonly MethodInfo s_castTo = typeof(IGH_Goo).GetMethod("CastTo");

        /// <summary>The data type that naturally holds a plain value, or null when none does.</summary>
        internal static IGH_Goo ToGoo(object value)
        {
            if (value == null) return null;
            var goo = value as IGH_Goo;
            if (goo != null) return goo;
            if (value is Point3d) return new GH_Point((Point3d)value);
            if (value is Rhino.Geometry.Point) return new GH_Point(((Rhino.Geometry.Point)value).Location);
            if (value is double) return new GH_Number((double)value);
            if (value is float) return new GH_Number((float)value);
            if (value is int) return new GH_Integer((int)value);
            if (value is short) return new GH_Integer((short)value);
            if (value is bool) return new GH_Boolean((bool)value);
            if (value is string) return new GH_String((string)value);
            if (value is Vector3d) return new GH_Vector((Vector3d)value);
            if (value is Plane) return new GH_Plane((Plane)value);
            if (value is Line) return new GH_Line((Line)value);
            if (value is Polyline) return new GH_Curve(new PolylineCurve((Polyline)value));
            if (value is Curve) return new GH_Curve((Curve)value);
            if (value is Surface) return new GH_Surface((Surface)value);
            if (value is Brep) return new GH_Brep((Brep)value);
            if (value is Mesh) return new GH_Mesh((Mesh)value);
            return null;
        }

        private static bool IsGooType(Type type) { return typeof(IGH_Goo).IsAssignableFrom(type); }

        /// <summary>
        /// Converts a value (plain or a data item) into the target type, which may itself be a plain
        /// type or a data type.
        /// </summary>
        internal static bool TryConvert(object source, Type target, out object result)
        {
            result = null;
            if (source == null || target == null) return false;
            if (target.IsInstanceOfType(source))
            {
                result = source;
                return true;
            }

            var goo = source as IGH_Goo;
            if (goo != null)
            {
                // The item's own CastTo decides (a data type may override it).
                var args = new object[] { null };
                if ((bool)s_castTo.MakeGenericMethod(target).Invoke(goo, args) && args[0] != null)
                {
                    result = args[0];
                    return true;
                }
                return false;
            }

            if (IsGooType(target))
            {
                var natural = ToGoo(source);
                if (natural != null && target.IsInstanceOfType(natural))
                {
                    result = natural;
                    return true;
                }
                if (target.IsAbstract || target.IsInterface || target.GetConstructor(Type.EmptyTypes) == null)
                    return false;
                var made = (IGH_Goo)Activator.CreateInstance(target);
                if (!made.CastFrom(source)) return false;
                result = made;
                return true;
            }

            return TryConvertPlain(source, target, out result);
        }

        private static bool TryConvertPlain(object source, Type target, out object result)
        {
            result = null;
            var inv = CultureInfo.InvariantCulture;

            if (target == typeof(double))
            {
                double d;
                if (TryNumber(source, out d)) { result = d; return true; }
                return false;
            }
            if (target == typeof(int))
            {
                double d;
                if (source is int) { result = source; return true; }
                if (!TryNumber(source, out d) || double.IsNaN(d) || d > int.MaxValue || d < int.MinValue) return false;
                result = (int)Math.Round(d, MidpointRounding.AwayFromZero);
                return true;
            }
            if (target == typeof(bool))
            {
                if (source is string)
                {
                    bool b;
                    if (bool.TryParse(((string)source).Trim(), out b)) { result = b; return true; }
                }
                double d;
                if (TryNumber(source, out d) && !double.IsNaN(d)) { result = d != 0.0; return true; }
                return false;
            }
            if (target == typeof(string))
            {
                var f = source as IFormattable;
                result = f != null ? f.ToString(null, inv) : source.ToString();
                return true;
            }
            if (target == typeof(Point3d))
            {
                if (source is Vector3d) { result = new Point3d((Vector3d)source); return true; }
                if (source is Rhino.Geometry.Point) { result = ((Rhino.Geometry.Point)source).Location; return true; }
                if (source is Plane) { result = ((Plane)source).Origin; return true; }
                return false;
            }
            if (target == typeof(Vector3d))
            {
                if (source is Point3d) { result = new Vector3d((Point3d)source); return true; }
                return false;
            }
            if (target == typeof(Curve) || target == typeof(PolylineCurve))
            {
                if (source is Line && target == typeof(Curve)) { result = new LineCurve((Line)source); return true; }
                if (source is Polyline) { result = new PolylineCurve((Polyline)source); return true; }
                return false;
            }
            if (target == typeof(Surface))
            {
                // A brep of one face converts to (a copy of) that face's surface.
                var brep = source as Brep;
                if (brep != null && brep.Faces.Count == 1) { result = brep.Faces[0]; return result != null; }
                return false;
            }
            if (target == typeof(Brep))
            {
                if (source is Surface) { result = ((Surface)source).ToBrep(); return result != null; }
                return false;
            }
            if (target == typeof(GeometryBase))
            {
                if (source is Point3d) { result = new Rhino.Geometry.Point((Point3d)source); return true; }
                if (source is Line || source is Polyline) return TryConvertPlain(source, typeof(Curve), out result);
                return false;
            }
            return false;
        }

        private static bool TryNumber(object source, out double d)
        {
            d = 0.0;
            if (source is double) { d = (double)source; return true; }
            if (source is int) { d = (int)source; return true; }
            if (source is float) { d = (float)source; return true; }
            if (source is long) { d = (long)source; return true; }
            if (source is short) { d = (short)source; return true; }
            if (source is bool) { d = (bool)source ? 1.0 : 0.0; return true; }
            var s = source as string;
            if (s != null) return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            return false;
        }
    }
}
