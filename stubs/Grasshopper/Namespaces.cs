// Part of the stand-in for the node editor: namespaces the plug-in only names in `using` directives.
// Each holds one internal marker type so that the `using` compiles; nothing is taken from them.
namespace Grasshopper { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Types.Transforms { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Special { internal static class NamespaceMarker { } }
namespace Grasshopper.Kernel.Parameters.Hints { internal static class NamespaceMarker { } }
namespace Grasshopper.GUI.HTML { internal static class NamespaceMarker { } }
namespace GH_IO { internal static class NamespaceMarker { } }
