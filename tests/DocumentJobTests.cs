using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>
    /// Grids baked into the document as named points and picked back by name. The document is shared
    /// by the whole process, so each test starts from an empty one.
    /// </summary>
    public class DocumentJobTests
    {
        private static RhinoDoc Doc => RhinoDoc.ActiveDoc;

        private static List<RhinoObject> Objects() => Doc.Objects.ToList();

        private static Point3d Location(RhinoObject o) => ((Rhino.Geometry.Point)o.Geometry).Location;

        /// <summary>A new Select Grids param, laid out on the canvas, and a left press at (dx, dy) from its corner.</summary>
        private static IGH_Param PressSelectGrids(float dx, float dy, out GH_ObjectResponse response)
        {
            var param = (GH_DocumentObject)Plugin.CreateObject("Select Grids");
            var attributes = param.Attributes;
            attributes.Pivot = new PointF(200, 100);
            attributes.PerformLayout();
            var at = new PointF(attributes.Bounds.X + dx, attributes.Bounds.Y + dy);
            response = attributes.RespondToMouseDown(new GH_Canvas(), new GH_CanvasMouseEvent(at, MouseButtons.Left));
            return (IGH_Param)param;
        }

        // The button is the square at the left of the capsule: its middle is 18 px right of the corner.
        private static IGH_Param PressButton(out GH_ObjectResponse response) => PressSelectGrids(18, 15, out response);

        private static List<KeyValuePair<string, Point3d[]>> Tree(IGH_Param param) =>
            param.VolatileData.Paths.Select(p => new KeyValuePair<string, Point3d[]>(p.ToString(),
                param.VolatileData.get_Branch(p).Cast<GH_Point>().Select(g => g.Value).ToArray())).ToList();

        [Fact]
        public void BakeGridAddsNamedPointsGroupedPerGrid()
        {
            Doc.Objects.Clear();
            var g = Grid(3, 3, 2.0, 1.0);
            var c = Run("Bake Grid", T(g), "roof", true);
            Assert.Empty(Messages(c, GH_RuntimeMessageLevel.Error));

            var objs = Objects();
            Assert.Equal(9, objs.Count);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    var o = objs.Single(x => x.Attributes.Name == $"roof0({i},{j})");
                    Assert.Equal(ObjectType.Point, o.ObjectType);
                    Near(g[i][j], Location(o));
                }
            Assert.Single(objs.Select(o => o.Attributes.GroupIndex).Distinct());
            Assert.True(objs[0].Attributes.GroupIndex >= 0);

            Doc.Objects.Clear();
            var off = Run("Bake Grid", T(g), "roof", false);
            Assert.Equal(new[] { "Need to set Bake to true in order to bake the grid" }, Messages(off, GH_RuntimeMessageLevel.Error));
            Assert.Empty(Objects());
        }

        [Fact]
        public void BakeGridNamesEachGridAndSkipsHoles()
        {
            Doc.Objects.Clear();
            // Two grids ({0;r} and {1;r}); the second has a hole at (0,1) and one all-hole row.
            var tree = new Tree
            {
                { new GH_Path(0, 0), new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) } },
                { new GH_Path(1, 0), new object[] { new Point3d(0, 5, 0), null } },
                { new GH_Path(1, 1), new object[] { null, null } },
                { new GH_Path(1, 2), new object[] { new Point3d(0, 7, 0), new Point3d(1, 7, 0) } },
            };
            var holes = Run("Bake Grid", tree, "wall", true);
            Assert.Empty(Messages(holes, GH_RuntimeMessageLevel.Error));

            var objs = Objects();
            Assert.Equal(new[] { "wall0(0,0)", "wall0(0,1)", "wall1(0,0)", "wall1(2,0)", "wall1(2,1)" },
                objs.Select(o => o.Attributes.Name).OrderBy(n => n, System.StringComparer.Ordinal));
            Near(new Point3d(1, 7, 0), Location(objs.Single(o => o.Attributes.Name == "wall1(2,1)")));
            // One group per grid.
            Assert.Equal(2, objs.Select(o => o.Attributes.GroupIndex).Distinct().Count());
            Assert.Single(objs.Where(o => o.Attributes.Name.StartsWith("wall1")).Select(o => o.Attributes.GroupIndex).Distinct());

            // A grid of holes only bakes nothing and reports it.
            Doc.Objects.Clear();
            var none = Run("Bake Grid", T(new[] { new[] { Point3d.Unset } }), "void", true);
            Assert.Equal(new[] { "Could not bake paneling grid" }, Messages(none, GH_RuntimeMessageLevel.Error));
            Assert.Empty(Objects());
        }

        [Fact]
        public void SelectGridsRebuildsEachNamedFamilyFromThePickedPoints()
        {
            Doc.Objects.Clear();
            var a = Grid(2, 3);
            Run("Bake Grid", T(a), "A", true);
            // A family named by hand, out of order, with a hole at (0,1) and no point in row 1.
            Doc.Objects.AddPoint(new Point3d(5, 2, 0), "B(2,0)");
            Doc.Objects.AddPoint(new Point3d(6, 0, 0), "B(0,2)");
            Doc.Objects.AddPoint(new Point3d(4, 0, 0), "B(0,0)");
            Doc.Objects.AddPoint(new Point3d(9, 9, 9), "loose");
            foreach (var o in Objects()) o.Select(true);

            var param = PressButton(out var response);
            Assert.Equal(GH_ObjectResponse.Handled, response);
            var tree = Tree(param);
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{1;0}", "{1;1}", "{1;2}" }, tree.Select(b => b.Key));
            Assert.Equal(a[0], tree[0].Value);
            Assert.Equal(a[1], tree[1].Value);
            Assert.Equal(new[] { new Point3d(4, 0, 0), Point3d.Unset, new Point3d(6, 0, 0) }, tree[2].Value);
            Assert.Equal(new[] { Point3d.Unset, Point3d.Unset, Point3d.Unset }, tree[3].Value);
            Assert.Equal(new[] { new Point3d(5, 2, 0) }, tree[4].Value);

            // A copy, written by the host and read into a new param, keeps the picked grid.
            var chunk = new GH_LooseChunk("Select Grids");
            Assert.True(((GH_DocumentObject)param).Write(chunk));
            var copy = (IGH_Param)Plugin.CreateObject("Select Grids");
            Assert.True(((GH_DocumentObject)copy).Read(chunk));
            copy.ComputeData();
            Assert.Equal(tree.Select(b => b.Key), Tree(copy).Select(b => b.Key));
            Assert.Equal(tree.SelectMany(b => b.Value), Tree(copy).SelectMany(b => b.Value));
        }

        [Fact]
        public void SelectGridsNeedsAPressOnTheButtonAndPickedPoints()
        {
            Doc.Objects.Clear();
            var p = Doc.Objects.AddPoint(new Point3d(1, 2, 3), "C(0,0)");

            // Nothing selected: the pick is cancelled and the param stays empty.
            var cancelled = PressButton(out _);
            Assert.Equal(0, cancelled.VolatileDataCount);

            // A press beside the button (on the name) starts no pick.
            Doc.Objects.Select(p);
            var beside = PressSelectGrids(60, 15, out var response);
            Assert.Equal(GH_ObjectResponse.Ignore, response);
            Assert.Equal(0, beside.VolatileDataCount);

            // A family whose names hold no "(row,col)" gives no grid.
            Doc.Objects.AddPoint(new Point3d(0, 0, 0), "D(x,1)");
            Doc.Objects.Delete(p);
            foreach (var o in Objects()) o.Select(true);
            Assert.Equal(0, PressButton(out _).VolatileDataCount);
        }
    }
}
