using System;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Example
{
    /// <summary>
    /// The host's part: loads the plug-in, reports it, and runs Planar Grid -> Cellulate on a grid it makes.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            GH_Plugin plugin = GH_Plugin.Load(Path.Combine(dir, "PTComponentLibrary.dll"));
            foreach (string error in plugin.LoadErrors)
                Console.WriteLine("load error: " + error);
            Console.WriteLine("{0} {1}: {2} components", plugin.Info.Name, plugin.Info.Version, plugin.Components.Count);

            var grid = (GH_Component)plugin.CreateObject("Planar Grid");
            grid.Params.Input[5].AddVolatileData(new GH_Path(0), 0, 3);   // iNumber: 3 rows
            grid.Params.Input[6].AddVolatileData(new GH_Path(0), 0, 3);   // jNumber: 3 points a row

            var cells = (GH_Component)plugin.CreateObject("Cellulate");
            cells.Params.Input[0].AddSource(grid.Params.Output[0]);
            cells.ComputeData();

            Print(grid);
            Print(cells);
            return grid.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error || cells.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? 1 : 0;
        }

        private static void Print(GH_Component component)
        {
            Console.WriteLine("== " + component.Name);
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                foreach (string message in component.RuntimeMessages(level))
                    Console.WriteLine("  {0}: {1}", level, message);
            foreach (IGH_Param output in component.Params.Output)
            {
                IGH_Structure data = output.VolatileData;
                Console.WriteLine("  {0}: {1} items in {2} branches", output.Name, data.DataCount, data.PathCount);
                foreach (GH_Path path in data.Paths)
                {
                    var items = data.get_Branch(path).Cast<IGH_Goo>().Select(Describe);
                    Console.WriteLine("    {0} {1}", path, string.Join(" ", items));
                }
            }
        }

        private static string Describe(IGH_Goo goo)
        {
            if (goo == null) return "<null>";
            object value = goo.ScriptVariable();
            if (value is Rhino.Geometry.Line line) return "[" + line.From + " -> " + line.To + "]";
            if (value is Rhino.Geometry.Mesh mesh) return "mesh(" + mesh.Vertices.Count + " vertices, " + mesh.Faces.Count + " faces)";
            return "(" + value + ")";
        }
    }
}
