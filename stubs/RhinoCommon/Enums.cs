// Part of the stand-in for the CAD host's .NET SDK: small enums of Rhino.Commands, Rhino.DocObjects
// and Rhino.Display.
using System;

namespace Rhino.Commands
{
    /// <summary>The outcome of a command or of a request for user input.</summary>
    public enum Result { Success = 0, Cancel = 1, Nothing = 2 }
}

namespace Rhino.DocObjects
{
    /// <summary>Kinds of document objects, as filter flags.</summary>
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Surface = 8,
        Brep = 16,
        Mesh = 32,
        AnyObject = 0xFFFFFFFF,
    }
}

namespace Rhino.Display
{
    /// <summary>How a point is drawn in a viewport.</summary>
    public enum PointStyle { Simple = 0, X = 3 }
}
