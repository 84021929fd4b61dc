using System.Reflection;
using Grasshopper.Kernel;

namespace PTComponentLibrary
{
  /// <summary>
  /// Describes the plug-in to the host, which reads it before it creates the components.
  /// </summary>
  public class PTComponentLibraryInfo : GH_AssemblyInfo
  {
    public override string Name => "PanelingTools";

    public override string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();
  }
}
