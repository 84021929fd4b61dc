// Part of the stand-in for the CAD host's .NET SDK: Rhino.Display. Drawing is the host renderer's;
// this pipeline draws nothing.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }

        public void DrawDottedLine(Point3d from, Point3d to, Color color) { }
    }
}
