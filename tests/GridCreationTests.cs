/*
 * Checks the plug-in's loaded component set and the grid-making components. Each component is
 * created through Host.Run with positional inputs, and its first output is read back as branch
 * paths and point rows. A null input leaves that input empty, so the component's own default
 * applies; several tests rely on this for spacing, plane and count. Each test pairs a worked case,
 * whose expected coordinates follow from the given spacings, angles or indices, with a degenerate
 * input that must give an empty output or a runtime warning. The last test uses PtGrid directly
 * rather than through a component.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PTComponentLibrary;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The plug-in's start and the grid creation jobs, run through the host.</summary>
    public class GridCreationTests
    {
        [Fact]
        public void HostLoadsEveryComponentWithItsIcon()
        {
            // Reading Plugin loads the library on first use; any error gathered while loading
            // fails here, before the counts are checked.
            Assert.Empty(Plugin.LoadErrors);
            Assert.Equal("PanelingTools", Plugin.Info.Name);
            Assert.Equal(67, Plugin.Components.Count);
            Assert.Equal(68, Plugin.Objects.Count);   // the components and Select Grids
            Assert.All(Plugin.Objects, o => Assert.NotNull(o.Icon_24x24));
        }

        [Fact]
        public void VersionPrintsTheAssemblyVersion()
        {
            // Version takes no inputs; its single text item is split on newlines, and its fourth
            // line must name the version of the assembly that holds PtGrid.
            var c = Run("Version");
            string text = (string)Out(c, 0).Single().Value.Single();
            Assert.Equal("Version: " + typeof(PtGrid).Assembly.GetName().Version, text.Split('\n')[3]);
        }

        [Fact]
        public void PlanarGridUsesSpacingListsCyclically()
        {
            // The first three inputs stay empty and the spacings {1, 2} repeat in both directions:
            // four points along X step 1, 2, 1 to give X = 0, 1, 3, 4, and three rows step 1, 2 to
            // give Y = 0, 1, 3, each row under its own {0;0;r} path.
            var c = Run("Planar Grid", null, null, null, new[] { 1.0, 2.0 }, new[] { 1.0, 2.0 }, 3, 4);
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}", "{0;0;2}" }, Paths(c, 0));
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(new[] { 0.0, 1, 3, 4 }, rows[0].Select(p => p.X));
            Assert.Equal(new[] { 0.0, 1, 3 }, rows.Select(r => r[0].Y));

            // With 1 in the input that set the row count to 3 above, a single row is not a grid
            // and the output has no branches.
            var tooFew = Run("Planar Grid", null, null, null, null, null, 1, 4);
            Assert.Empty(Paths(tooFew, 0));
        }

        [Fact]
        public void PolarGridRotatesTheFirstRow()
        {
            // Three points per row at unit spacing and four rows: point 2 of row 0 lies at radius
            // 2 on X, and row 3 is turned by π/6, which is three steps of 10 degrees; every row
            // starts at the origin.
            var c = Run("Polar Grid", null, null, null, 3, 4);
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(4, rows.Count);
            Near(new Point3d(2, 0, 0), rows[0][2]);
            Near(new Point3d(2 * Math.Cos(Math.PI / 6), 2 * Math.Sin(Math.PI / 6), 0), rows[3][2]);
            Assert.All(rows, r => Near(Point3d.Origin, r[0]));

            // With the full-circle flag the count of 4 is ignored and the 30-degree step fills
            // 360/30 = 12 rows.
            var full = Run("Polar Grid", null, null, new[] { 30.0 }, 3, 4, true);
            Assert.Equal(12, Paths(full, 0).Length);
            // Angles that do not divide 360: rows at 0, 100, 150, 250 and 300 degrees; the count
            // stops at the first angle that no longer fits (400).
            full = Run("Polar Grid", null, null, new[] { 100.0, 50.0 }, 3, 4, true);
            // Point 1 of the row at 300 degrees still lies at radius 1, so the cyclic angle list
            // leaves the radial spacing unchanged.
            var last = Branches<Point3d>(full, 0).Last()[1];
            Assert.Equal(5, Paths(full, 0).Length);
            Near(new Point3d(Math.Cos(300 * Math.PI / 180), Math.Sin(300 * Math.PI / 180), 0), last);
        }

        [Fact]
        public void Polar3DGridRevolvesAlongTheRevolvePlaneNormal()
        {
            // With default inputs, point 2 of row 0 sits 2 units from x = 10 along a 45-degree
            // line in the XZ plane, giving x = 10 + 2√0.5 and z = 2√0.5; row 1 is that point
            // turned π/18 (10 degrees) about Z, so X and Y take the cos and sin factors while Z
            // stays.
            var c = Run("Polar 3D Grid", null, null, null, null, 3, 2);
            var rows = Branches<Point3d>(c, 0);
            double s = Math.Sqrt(0.5);
            Near(new Point3d(10 + 2 * s, 0, 2 * s), rows[0][2]);
            Near(new Point3d((10 + 2 * s) * Math.Cos(Math.PI / 18), (10 + 2 * s) * Math.Sin(Math.PI / 18), 2 * s), rows[1][2]);
        }

        [Fact]
        public void PlanarExtrudeCopiesTheRowAlongTheDirection()
        {
            var pts = Enumerable.Range(0, 5).Select(i => new Point3d(i, 0, 0)).ToArray();
            // Three rows of the five points along (0, 0, 2) with spacing 1: row 2 ends at (4, 0,
            // 2), two spacings up, so the vector's length of 2 does not multiply the step.
            var c = Run("Planar Extrude", pts, new Vector3d(0, 0, 2), 3, 1.0);
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(3, rows.Count);
            Assert.All(rows, r => Assert.Equal(5, r.Length));
            Near(new Point3d(4, 0, 2), rows[2][4]);

            // A one-point row, here with no direction given, produces no branches.
            var one = Run("Planar Extrude", pts.Take(1).ToArray(), null, 3, 1.0);
            Assert.Empty(Paths(one, 0));
            var flat = Run("Planar Extrude", pts, Vector3d.Zero, 3, 1.0);
            Assert.Contains("Failed to convert Rhino list array to GH tree.", Messages(flat, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void PolarExtrudeRotatesTheRowAboutTheAxis()
        {
            // With the axis inputs empty the rows turn about the Z axis through the origin: 90
            // degrees takes (5,0,1) to (0,5,1) in row 1, and 270 degrees takes (5,0,2) to (0,−5,2)
            // in row 3.
            var pts = new[] { new Point3d(5, 0, 0), new Point3d(5, 0, 1), new Point3d(5, 0, 2) };
            var c = Run("Polar Extrude", pts, null, null, 4, 90.0);
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(4, rows.Count);
            Near(new Point3d(0, 5, 1), rows[1][1], 1e-9);
            Near(new Point3d(0, -5, 2), rows[3][2], 1e-9);

            // The full-circle flag overrides the count of 99: a 90-degree step gives 360/90 = 4
            // rows.
            var full = Run("Polar Extrude", pts, null, null, 99, 90.0, true);
            Assert.Equal(4, Paths(full, 0).Length);

            // No full circle at angle 0, no rotation about a zero axis.
            foreach (var bad in new[] { Run("Polar Extrude", pts, null, null, 4, 0.0, true), Run("Polar Extrude", pts, null, Vector3d.Zero, 4, 90.0) })
                Assert.Contains("Failed to convert Rhino list array to GH tree.", Messages(bad, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ComposeGridPlacesPointsByRowAndColumn()
        {
            var p = Enumerable.Range(0, 4).Select(i => new Point3d(i, 0, 0)).ToArray();
            // Each point goes to the row at the same position in the second list and the column in
            // the third: row 3 holds p[1] at column 0 and p[0] at column 1, row 4 holds p[2] then
            // p[3], and the row numbers become the branch paths.
            var c = Run("Compose Grid", p, new[] { 3, 3, 4, 4 }, new[] { 1, 0, 0, 1 });
            Assert.Equal(new[] { "{3}", "{4}" }, Paths(c, 0));
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(new[] { p[1], p[0] }, rows[0]);
            Assert.Equal(new[] { p[2], p[3] }, rows[1]);

            // Two row indices for four points cannot be paired, so nothing is output.
            var mismatch = Run("Compose Grid", p, new[] { 0, 0 }, new[] { 0, 1, 2, 3 });
            Assert.Empty(Paths(mismatch, 0));
        }

        [Fact]
        public void ComposeGridNumberFillsRowsInOrder()
        {
            var p = Enumerable.Range(0, 10).Select(i => new Point3d(i, 0, 0)).ToArray();
            // Ten points into three rows give ⌈10/3⌉ = 4 points per row, so the rows hold 4, 4 and
            // the remaining 2, with p[9] last.
            var c = Run("Compose Grid Number", p, 3);
            Assert.Equal(new[] { 4, 4, 2 }, Branches<Point3d>(c, 0).Select(r => r.Length));
            Assert.Equal(p[9], Branches<Point3d>(c, 0)[2][1]);

            // Zero rows gives no output at all.
            Assert.Empty(Paths(Run("Compose Grid Number", p, 0), 0));
        }

        [Fact]
        public void PtGridCastsAndDuplicatesToCopiesOfItsTree()
        {
            // A one-point tree at path {0}, wrapped by PtGrid so its casts and copies can be
            // checked directly.
            var tree = new GH_Structure<GH_Point>();
            tree.Append(new GH_Point(new Point3d(1, 2, 3)), new GH_Path(0));
            var grid = new PtGrid(tree);

            // A changed cast or duplicate leaves the grid's own tree as it was.
            GH_Structure<GH_Point> back = null;
            // Clearing the branch of the cast result and appending to the duplicate's tree must
            // both leave the source tree at one item.
            Assert.True(grid.CastTo(ref back));
            Assert.Equal(new Point3d(1, 2, 3), back.get_DataItem(new GH_Path(0), 0).Value);
            back.get_Branch(new GH_Path(0)).Clear();
            Assert.Equal(1, tree.DataCount);
            var copy = ((PtGrid)grid.Duplicate()).Value;
            copy.Append(new GH_Point(Point3d.Origin), new GH_Path(0));
            Assert.Equal(1, tree.DataCount);
            // Casts to a single point and from a raw tree are refused, Write with no writer
            // reports false, and an empty PtGrid still counts as valid.
            GH_Point point = null;
            Assert.False(grid.CastTo(ref point));
            Assert.False(grid.CastFrom(tree));
            Assert.False(grid.Write(null));
            Assert.True(new PtGrid().IsValid);
        }
    }
}
