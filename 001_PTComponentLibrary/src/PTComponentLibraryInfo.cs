using System;
using System.Drawing;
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

    public override string Description => "Paneling components: grids, attractors, cells, borders, faces and morphed patterns.";

    public override Bitmap Icon => Properties.Resources.PT_Default;

    public override Guid Id => new Guid("{6A9C2F4E-3B1D-4E8A-9C57-2D0F8B1E7A43}");
  }
}
