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

    /// <summary>The host's preview arguments: a display and the wire colours.</summary>
    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display, Color wireColour, Color wireColourSelected)
        {
            Display = display;
            WireColour = wireColour;
            WireColour_Selected = wireColourSelected;
        }

        public DisplayPipeline Display { get; private set; }
        public Color WireColour { get; private set; }
        public Color WireColour_Selected { get; private set; }
    }
}
