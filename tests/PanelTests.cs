/*
 * Runs the Cellulate, Panel Connections, Cellulate 3D Grid and Panel 3D Connections components on
 * regular grids and reads three outputs: 0 (lines), 1 (corner points or curves) and 2 (meshes).
 * Holes made with Point3d.Unset check which cells or placements are skipped.
 * Utility.ManagedPaneling, ManagedPaneling3D, CellulateGrid3D and CalculateMeshes are also called
 * directly for failure cases that the components' own checks never pass on.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The cell and connection jobs (Panel 2D and Panel 3D) that need only grids.</summary>
    public class PanelTests
    {
        [Fact]
        public void CellulateGivesCornersWiresAndMeshesPerCell()
        {
            // A 3x3 grid has 2 x 2 = 4 cells.
            var c = Run("Cellulate", T(Grid(3, 3)));
            var cells = Branches<Point3d>(c, 1);
            Assert.Equal(4, cells.Count);
            // The corners of each cell run counterclockwise from its lower-left point.
            Assert.Equal(new[] { new Point3d(1, 1, 0), new Point3d(2, 1, 0), new Point3d(2, 2, 0), new Point3d(1, 2, 0) }, cells[3]);
            // Four cells of four lines each: shared sides appear once per cell and are not merged.
            Assert.Equal(16, Branches<Line>(c, 0).Sum(b => b.Length));
            var meshes = Branches<Mesh>(c, 2).Select(b => b.Single()).ToList();
            Assert.All(meshes, m => Assert.Equal(1, m.Faces.Count));
            Assert.True(meshes[0].Faces[0].IsQuad);

            // A hole drops both cells beside it; a strip has cells up to its shorter row.
            var holed = new[] { Grid(2, 4)[0], new[] { new Point3d(0, 1, 0), new Point3d(1, 1, 0), Point3d.Unset, new Point3d(3, 1, 0) }, Grid(3, 2)[2] };
            Assert.Equal(2, Branches<Point3d>(Run("Cellulate", T(holed)), 1).Count);

            // A single row cannot form any cell, which is reported as an error.
            var bad = Run("Cellulate", T(new[] { new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) } }));
            Assert.Contains("Failed to cellulate a grid.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void PanelConnectionsFollowThePattern()
        {
            var c = Run("Panel Connections", T(Grid(3, 3)));
            var curves = Branches<Curve>(c, 1).SelectMany(b => b).ToList();
            // The default pattern gives four closed curves on a 3x3 grid, each meshed as a
            // triangle.
            Assert.Equal(4, curves.Count);
            var tri = curves[0];
            Assert.Equal(new Point3d(0, 0, 0), tri.PointAtStart);
            Assert.True(tri.IsClosed);
            Assert.Equal(12, Branches<Line>(c, 0).Sum(b => b.Length));
            Assert.All(Branches<Mesh>(c, 2).SelectMany(b => b), m => Assert.True(m.Faces[0].IsTriangle));

            // Stepping 2 in both directions on a 3x3 grid leaves room for only one placement.
            var shifted = Run("Panel Connections", T(Grid(3, 3)), 2, 2);
            Assert.Single(Branches<Curve>(shifted, 1).SelectMany(b => b));

            // Spaces and signs stay within a pair: a step back one column fits from column 1 on.
            var signed = Branches<Curve>(Run("Panel Connections", T(Grid(3, 3)), 1, 1, "(0,0) (1, -1)(1,0)(0,0)"), 1).SelectMany(b => b).ToList();
            Assert.Equal(4, signed.Count);
            // The pairs are (row, column) offsets with x = column and y = row. Starting at column
            // 1, the offset (1,-1) moves to row 1, column 0, which is (0,1,0).
            Assert.Equal(new Point3d(1, 0, 0), signed[0].PointAtStart);
            Assert.Equal(new Point3d(0, 1, 0), signed[0].PointAt(1));

            // A hole skips every placement that reaches it; a line keeps an empty mesh in its place.
            var holed = Grid(3, 3);
            holed[1][1] = Point3d.Unset;
            Assert.Single(Branches<Curve>(Run("Panel Connections", T(holed)), 1));
            var lines = Run("Panel Connections", T(Grid(3, 3)), 1, 1, "(0,0)(0,1)");
            // A two-point pattern makes lines, and each placement keeps an empty mesh so that
            // branches stay aligned with the curves.
            Assert.Equal(6, Branches<Mesh>(lines, 2).Count(b => b.Single().Faces.Count == 0));
            // The Unset vertex is dropped, so the mesh keeps only the three valid points.
            Assert.Equal(3, Utility.CalculateMeshes(new[] { new Polyline(new[] { Point3d.Origin, Point3d.Unset, new Point3d(1, 0, 0), new Point3d(0, 1, 0) }) }).Single().Vertices.Count);

            // PT_SDK's own checks, which the component's parsing and shift check leave unreached.
            Line[] w = null;
            List<Point3d[]> cl = null;
            var g = new List<Point3d[]>(Grid(2, 2));
            // Pattern lists of unequal length ({0,1} and {0}) fail, and so does a shift of 0; both
            // calls must return false.
            Assert.False(Utility.ManagedPaneling(g, ref w, ref cl, 1, 1, new[] { 0, 1 }, new[] { 0 })
                || Utility.ManagedPaneling(g, ref w, ref cl, 0, 1, new[] { 0 }, new[] { 0 }));

            // The component itself rejects shift 0 before any paneling is attempted.
            var bad = Run("Panel Connections", T(Grid(3, 3)), 0);
            Assert.Contains("Shift value needs to be at least 1.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void Cellulate3DGivesBoxesBetweenTwoGrids()
        {
            // The top grid is the same 3x3 grid raised to z = 1, giving four unit boxes.
            var c = Run("Cellulate 3D Grid", T(Grid(3, 3)), T(Grid(3, 3, 1, 1)));
            var boxes = Branches<Mesh>(c, 2).SelectMany(b => b).ToList();
            Assert.Equal(4, boxes.Count);
            Assert.All(boxes, m => Assert.Equal(8, m.Vertices.Count));
            var bb = boxes[3].GetBoundingBox(true);
            Assert.Equal(new Point3d(1, 1, 0), bb.Min);
            Assert.Equal(new Point3d(2, 2, 1), bb.Max);
            // Every cell in output 1 has 8 corners, 4 from each grid.
            Assert.Equal(4, Branches<Point3d>(c, 1).Count(b => b.Length == 8));
            // Each strip of two boxes shares 4 edges, kept once.
            Assert.Equal(2 * (24 - 4), Branches<Line>(c, 0).Sum(b => b.Length));

            // A hole in either grid skips its box; PT_SDK fails a strip of fewer than 2 rows.
            var (bottom, top) = (Grid(3, 3), Grid(3, 3, 1, 1));
            // Corner [0][0] removes box 0 and top [2][2] removes box 3, so two boxes remain.
            bottom[0][0] = top[2][2] = Point3d.Unset;
            Assert.Equal(2, Branches<Mesh>(Run("Cellulate 3D Grid", T(bottom), T(top)), 2).Sum(b => b.Length));
            Assert.False(Utility.CellulateGrid3D(new List<Point3d[]>(Grid(1, 3)), new List<Point3d[]>(Grid(2, 3)), out _, out _, out _));

            // The tree holds two 2x2 grids on paths {0;r} and {1;r}, against one bottom grid.
            var twoGrids = new Tree();
            for (int g = 0; g < 2; g++)
                for (int r = 0; r < 2; r++)
                    twoGrids.Add(new GH_Path(g, r), Grid(2, 2)[r]);
            var bad = Run("Cellulate 3D Grid", T(Grid(3, 3)), twoGrids);
            Assert.Contains("Input grids are in equivalent.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void Panel3DConnectionsRunFromBottomToTopGrid()
        {
            var c = Run("Panel 3D Connections", T(Grid(3, 3)), T(Grid(3, 3, 1, 1)));
            var curves = Branches<Curve>(c, 1).SelectMany(b => b).ToList();
            Assert.Equal(4, curves.Count);
            Assert.Equal(new Point3d(0, 0, 0), curves[0].PointAtStart);
            // Parameter 2 reaches (1,1,1), the top-grid point diagonally across the first cell.
            Assert.Equal(new Point3d(1, 1, 1), curves[0].PointAt(2));
            Assert.Equal(4, Branches<Mesh>(c, 2).Sum(b => b.Length));

            // Unequal pattern lists fail in PT_SDK (the component's parsing always gives equal ones).
            Line[] w = null;
            List<Point3d[]> cl = null;
            var g = new List<Point3d[]>(Grid(2, 2));
            // The three pattern lists have lengths 2, 2 and 1, so the call fails.
            Assert.False(Utility.ManagedPaneling3D(g, g, ref w, ref cl, 1, 1, new[] { 0, 1 }, new[] { 0, 1 }, new[] { 0 }));

            // The same grid is used as both bottom and top with a pattern that steps 2 in the
            // third coordinate; an error is expected.
            var bad = Run("Panel 3D Connections", T(Grid(3, 3)), T(Grid(3, 3)), 1, 1, "(0,0,0)(0,0,2)");
            Assert.Contains("Failed to panel.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }
    }
}
