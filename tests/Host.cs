using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace PanelingTools.Tests
{
    /// <summary>
    /// Runs components the way the example does: the plug-in is loaded by the host's loader, a
    /// component is created by name, its inputs get data, it computes once, and its outputs are read.
    /// </summary>
    internal static class Host
    {
        private static readonly Lazy<GH_Plugin> s_plugin = new Lazy<GH_Plugin>(() =>
            GH_Plugin.Load(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "PTComponentLibrary.dll")));

        public static GH_Plugin Plugin => s_plugin.Value;

        /// <summary>
        /// Creates the component and gives input i the value inputs[i]: null leaves it empty, a
        /// Tree is given as is, any other IEnumerable (not a
        /// string) is a list at {0}, anything else one item at {0}. Then computes it.
        /// </summary>
        public static GH_Component Run(string name, params object[] inputs)
        {
            var component = (GH_Component)Plugin.CreateObject(name);
            Assert.NotNull(component);
            for (int i = 0; i < inputs.Length; i++)
                Give(component.Params.Input[i], inputs[i]);
            component.ComputeData();
            Assert.Null(component.SolutionException);
            return component;
        }

        public static void Give(IGH_Param param, object value)
        {
            switch (value)
            {
                case null:
                    return;
                case Tree tree:
                    foreach (var branch in tree)
                        param.AddVolatileDataList(branch.Key, branch.Value);
                    return;
                case string text:
                    param.AddVolatileData(new GH_Path(0), 0, text);
                    return;
                case IEnumerable list:
                    param.AddVolatileDataList(new GH_Path(0), list);
                    return;
                default:
                    param.AddVolatileData(new GH_Path(0), 0, value);
                    return;
            }
        }

        /// <summary>An output's branches in path order, each as its raw values.</summary>
        public static List<KeyValuePair<string, List<object>>> Out(GH_Component component, int output)
        {
            IGH_Structure data = component.Params.Output[output].VolatileData;
            return data.Paths.Select(p => new KeyValuePair<string, List<object>>(p.ToString(),
                data.get_Branch(p).Cast<IGH_Goo>().Select(g => g?.ScriptVariable()).ToList())).ToList();
        }

        public static string[] Paths(GH_Component component, int output) =>
            Out(component, output).Select(b => b.Key).ToArray();

        public static List<T[]> Branches<T>(GH_Component component, int output) =>
            Out(component, output).Select(b => b.Value.Cast<T>().ToArray()).ToList();

        public static IList<string> Messages(GH_Component component, GH_RuntimeMessageLevel level) =>
            component.RuntimeMessages(level);

        /// <summary>A grid of rows × cols points in the XY plane at height z, row r at y = r·spacing.</summary>
        public static Point3d[][] Grid(int rows, int cols, double spacing = 1.0, double z = 0.0) =>
            Enumerable.Range(0, rows).Select(r =>
                Enumerable.Range(0, cols).Select(c => new Point3d(c * spacing, r * spacing, z)).ToArray()).ToArray();

        /// <summary>A grid as a tree: row r at {r}.</summary>
        public static Tree T(Point3d[][] rows)
        {
            var tree = new Tree();
            for (int r = 0; r < rows.Length; r++)
                tree.Add(new GH_Path(r), rows[r]);
            return tree;
        }

        public static void Near(Point3d expected, Point3d actual, double tol = 1e-9) =>
            Assert.True(expected.DistanceTo(actual) <= tol, $"expected {expected}, got {actual}");
    }

    /// <summary>A data tree given to an input: path → items.</summary>
    internal class Tree : Dictionary<GH_Path, IEnumerable>
    {
    }
}
