// Part of the stand-in for the CAD host's .NET SDK: namespaces the plug-in imports with `using` but
// takes nothing from. Each holds one internal marker type so that the `using` compiles.
namespace Rhino.Collections { internal static class NamespaceMarker { } }
namespace Rhino.Geometry.Intersect { internal static class NamespaceMarker { } }
