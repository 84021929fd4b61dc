// Part of the stand-in for the node editor: viewport preview of objects (Grasshopper.Kernel).
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>An object that draws a preview in the CAD viewports.</summary>
    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    /// <summary>What a preview draws with.</summary>
    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
    }
}
