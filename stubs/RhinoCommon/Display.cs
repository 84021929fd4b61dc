// Part of the stand-in for the CAD host's .NET SDK: Rhino.Display. Drawing is the host renderer's;
// this pipeline records what it is asked to draw.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>One recorded drawing request.</summary>
    public class DrawRecord
    {
        internal DrawRecord(string kind, Point3d[] points, Color color, PointStyle style, int radius)
        {
            Kind = kind; Points = points; Color = color; Style = style; Radius = radius;
        }

        /// <summary>"Point" or "DottedLine".</summary>
        public string Kind { get; private set; }
        public Point3d[] Points { get; private set; }
        public Color Color { get; private set; }
        public PointStyle Style { get; private set; }
        public int Radius { get; private set; }
    }

    public class DisplayPipeline
    {
        private readonly List<DrawRecord> m_records = new List<DrawRecord>();

        public IList<DrawRecord> Records { get { return m_records; } }

        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color)
        {
            m_records.Add(new DrawRecord("Point", new[] { point }, color, style, radius));
        }

        public void DrawDottedLine(Point3d from, Point3d to, Color color)
        {
            m_records.Add(new DrawRecord("DottedLine", new[] { from, to }, color, PointStyle.Simple, 0));
        }
    }
}
