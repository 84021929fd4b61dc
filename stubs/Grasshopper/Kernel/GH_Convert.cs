// Part of the stand-in for the node editor: static conversion helpers and the font server
// (Grasshopper.Kernel).
using System;
using System.Drawing;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        /// <summary>The geometry inside a data item (or the geometry itself), or null.</summary>
        public static GeometryBase ToGeometryBase(object data)
        {
            var geometry = data as GeometryBase;
            if (geometry != null) return geometry;
            object result;
            return GH_GooConvert.TryConvert(data, typeof(GeometryBase), out result) ? (GeometryBase)result : null;
        }

        /// <summary>The geometric data item holding a geometry object (or item), or null.</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            var goo = data as IGH_Goo;
            if (goo != null)
            {
                var geometric = goo as IGH_GeometricGoo;
                return geometric ?? GH_GooConvert.ToGoo(goo.ScriptVariable()) as IGH_GeometricGoo;
            }
            return GH_GooConvert.ToGoo(data) as IGH_GeometricGoo;
        }

        public static Rectangle ToRectangle(RectangleF rec)
        {
            return Rectangle.Round(rec);
        }
    }

    /// <summary>The fonts the canvas draws with.</summary>
    public static class GH_FontServer
    {
        private static Font s_standard;

        public static Font Standard
        {
            get { return s_standard ?? (s_standard = new Font(FontFamily.GenericSansSerif, 8.0f)); }
        }

        /// <summary>The width in pixels of a text drawn in a font.</summary>
        public static int StringWidth(string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
                return (int)Math.Ceiling(g.MeasureString(text, font).Width);
        }
    }
}
