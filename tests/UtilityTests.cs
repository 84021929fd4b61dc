using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>PT_SDK's grid functions through PanelingTools.Utility, against values worked out by hand.</summary>
    public class UtilityTests
    {
        private static readonly Point3d U = Point3d.Unset;

        private static Point3d P(double x, double y, double z = 0) => new Point3d(x, y, z);
        private static Point3d[] R(params Point3d[] row) => row;
        private static int[] I(params int[] v) => v;
        private static List<Point3d[]> L(params Point3d[][] rows) => new List<Point3d[]>(rows);

        private static List<Point3d[]> G(int rows, int cols, double z = 0) => L(Grid(rows, cols, 1.0, z));

        private delegate bool GridCall(ref List<Point3d[]> grid);

        /// <summary>The call fails and leaves the caller's grid as it was.</summary>
        private static void Keeps(GridCall call, List<Point3d[]> grid)
        {
            var g = grid;
            Assert.False(call(ref g));
            Assert.Same(grid, g);
        }

        private static void Lines(Point3d[][] expected, Line[] actual) =>
            Assert.Equal(expected.Select(e => e[0] + "," + e[1]), actual.Select(l => l.From + "," + l.To));

        /// <summary>Signed volume of a closed mesh: positive when its faces point outwards.</summary>
        private static double Volume(Mesh m) => Faces(m).Sum(f =>
            V(m, f.A) * (Vector3d.CrossProduct(V(m, f.B), V(m, f.C)) + Vector3d.CrossProduct(V(m, f.C), V(m, f.D)))) / 6;

        private static Vector3d V(Mesh m, int i) => m.Vertices[i] - Point3d.Origin;

        private static IEnumerable<MeshFace> Faces(Mesh m) => Enumerable.Range(0, m.Faces.Count).Select(i => m.Faces[i]);

        [Fact]
        public void CalculateMeshesGivesOneMeshPerPolygonInOrder()
        {
            var square = new Polyline(R(P(0, 0), P(1, 0), P(1, 1), P(0, 1), P(0, 0)));
            var pentagon = new Polyline(R(P(0, 0), P(2, 0), P(3, 1), P(1, 2), P(-1, 1)));
            var triangle = new Polyline(R(P(0, 0), P(0, 0), P(1, 0), U, P(0, 1)));
            var line = new Polyline(R(P(0, 0), P(1, 0), P(0, 0)));
            var meshes = Utility.CalculateMeshes(new[] { square, pentagon, triangle, line });
            Assert.Equal(4, meshes.Length);

            // The repeated closing point is dropped: 4 vertices, one quad.
            Assert.Equal(square.Take(4), meshes[0].Vertices.ToPoint3dArray());
            Assert.Equal("0,1,2,3", meshes[0].Faces[0].ToString());

            // More than 4 points: a fan of triangles around the first.
            Assert.Equal(pentagon, meshes[1].Vertices.ToPoint3dArray());
            Assert.Equal(new[] { "0,1,2,2", "0,2,3,3", "0,3,4,4" }, Faces(meshes[1]).Select(f => f.ToString()));

            // Repeats and Unset points are dropped; fewer than 3 distinct points keep an empty mesh in place.
            Assert.Equal(R(P(0, 0), P(1, 0), P(0, 1)), meshes[2].Vertices.ToPoint3dArray());
            Assert.True(meshes[2].Faces[0].IsTriangle);
            Assert.Equal(0, meshes[3].Vertices.Count + meshes[3].Faces.Count);
        }

        [Fact]
        public void CleanGridDropsNullRowsAndColumnsOnly()
        {
            var grid = L(R(P(0, 0), U, P(2, 0)), R(U, U, U), R(U, U, P(2, 2), P(3, 2)), R());
            Assert.True(Utility.CleanGrid(ref grid));
            // Column 1 is Unset wherever it exists; column 3 exists in one row only and is kept,
            // as is the partly null row with its hole.
            Assert.Equal(new[] { R(P(0, 0), P(2, 0)), R(U, P(2, 2), P(3, 2)) }, grid);

            Keeps(Utility.CleanGrid, L(R(U, U), R(U)));
            Keeps(Utility.CleanGrid, G(0, 0));
        }

        [Fact]
        public void SquareTheGridPadsShortRowsWithUnset()
        {
            var grid = L(R(P(0, 0), P(1, 0), P(2, 0), P(3, 0)), R(P(0, 1)), R());
            int cols = 0, rows = 0;
            Assert.True(Utility.SquareTheGrid(ref grid, ref cols, ref rows));
            Assert.Equal((4, 3), (cols, rows));
            Assert.Equal(new[] { R(P(0, 0), P(1, 0), P(2, 0), P(3, 0)), R(P(0, 1), U, U, U), R(U, U, U, U) }, grid);

            // Only empty rows (the native call fails) or no rows: nothing changes.
            cols = rows = -1;
            Keeps((ref List<Point3d[]> g) => Utility.SquareTheGrid(ref g, ref cols, ref rows), L(R(), R()));
            Keeps((ref List<Point3d[]> g) => Utility.SquareTheGrid(ref g, ref cols, ref rows), G(0, 0));
            Assert.Equal((-1, -1), (cols, rows));
        }

        [Fact]
        public void ChangeGridDirReversesRowOrderAndRowPoints()
        {
            var a = R(P(0, 0), P(1, 0), P(2, 0));
            var b = R(P(0, 1), P(1, 1));
            var grid = L(a, b);
            Assert.True(Utility.ChangeGridDir(ref grid, true, true));
            Assert.Equal(new[] { b.Reverse().ToArray(), a.Reverse().ToArray() }, grid);

            Keeps((ref List<Point3d[]> g) => Utility.ChangeGridDir(ref g, true, false), G(0, 0));
        }

        [Fact]
        public void ConvertToDiamondGridReindexesAlongTheDiagonals()
        {
            var grid = G(3, 3);
            Assert.True(Utility.ConvertToDiamondGrid(ref grid));
            // Grid point (i,j) = (j,i) goes to row i+j, column j-i+2; cell centres lie between.
            Assert.Equal(new[]
            {
                R(U, U, P(0, 0)),
                R(U, P(0, 1), P(0.5, 0.5), P(1, 0)),
                R(P(0, 2), P(0.5, 1.5), P(1, 1), P(1.5, 0.5), P(2, 0)),
                R(U, P(1, 2), P(1.5, 1.5), P(2, 1)),
                R(U, U, P(2, 2)),
            }, grid);

            // One row, or no cell without a hole (so no centre): failure.
            Keeps(Utility.ConvertToDiamondGrid, G(1, 3));
            Keeps(Utility.ConvertToDiamondGrid, L(R(P(0, 0), P(1, 0)), R(P(0, 1), U)));
        }

        [Fact]
        public void WrapGridMovesTheSeamAndRepeatsOverlap()
        {
            var wrapped = L(R(P(0, 0), P(1, 0), P(2, 0)), R(P(0, 1), P(1, 1)));
            // A negative start counts from the end; an overlap longer than the row keeps wrapping.
            Assert.True(Utility.WrapGrid(ref wrapped, 0, 3, -1));
            Assert.Equal(R(P(2, 0), P(0, 0), P(1, 0), P(2, 0), P(0, 0), P(1, 0)), wrapped[0]);
            Assert.Equal(R(P(1, 1), P(0, 1), P(1, 1), P(0, 1), P(1, 1)), wrapped[1]);

            var rows = G(3, 2);
            Assert.True(Utility.WrapGrid(ref rows, 1, 0, 4));
            Assert.Equal(new[] { Grid(3, 2)[1], Grid(3, 2)[2], Grid(3, 2)[0] }, rows);

            // A direction other than 0 or 1, a negative overlap, an empty grid: failure.
            foreach (var (dir, steps, grid) in new[] { (2, 1, G(2, 2)), (-1, 1, G(2, 2)), (0, -1, G(2, 2)), (0, 1, G(0, 0)) })
                Keeps((ref List<Point3d[]> g) => Utility.WrapGrid(ref g, dir, steps, 0), grid);
        }

        [Fact]
        public void CellulateGridGivesCyclicCornersSharedWiresOnceAndSkipsHoles()
        {
            Line[] wires = null;
            List<Point3d[]> cells = null;
            Assert.True(Utility.CellulateGrid(G(2, 3), ref wires, ref cells));
            Assert.Equal(new[] { R(P(0, 0), P(1, 0), P(1, 1), P(0, 1)), R(P(1, 0), P(2, 0), P(2, 1), P(1, 1)) }, cells);
            Lines(new[]
            {
                R(P(0, 0), P(1, 0)), R(P(1, 0), P(1, 1)), R(P(1, 1), P(0, 1)), R(P(0, 1), P(0, 0)),
                R(P(1, 0), P(2, 0)), R(P(2, 0), P(2, 1)), R(P(2, 1), P(1, 1)),
            }, wires);

            // A hole removes both cells beside it; a ragged strip has cells up to the shorter row.
            var holed = L(Grid(2, 4)[0], R(P(0, 1), P(1, 1), U, P(3, 1)), Grid(3, 2)[2]);
            Assert.True(Utility.CellulateGrid(holed, ref wires, ref cells));
            Assert.Equal(new[] { R(P(0, 0), P(1, 0), P(1, 1), P(0, 1)), R(P(0, 1), P(1, 1), P(1, 2), P(0, 2)) }, cells);
            Assert.Equal(7, wires.Length);

            // Fewer than 2 rows: false, outputs untouched.
            var kept = (wires, cells);
            Assert.False(Utility.CellulateGrid(G(1, 3), ref wires, ref cells));
            Assert.False(Utility.CellulateGrid(G(0, 0), ref wires, ref cells));
            Assert.Same(kept.wires, wires);
            Assert.Same(kept.cells, cells);
        }

        [Fact]
        public void ManagedPanelingStepsByShiftAndSkipsPatternsLeavingTheGrid()
        {
            Line[] wires = null;
            List<Point3d[]> cells = null;
            // x = row offset, y = column offset; base rows 0,1,2 (row 2 leaves the grid), base columns 0,2.
            Assert.True(Utility.ManagedPaneling(G(3, 4), ref wires, ref cells, 1, 2, I(0, 1), I(0, 1)));
            Assert.Equal(new[] { R(P(0, 0), P(1, 1)), R(P(2, 0), P(3, 1)), R(P(0, 1), P(1, 2)), R(P(2, 1), P(3, 2)) }, cells);
            Lines(cells.ToArray(), wires);

            // A closing pattern gives a closed polyline, a zero-length step no wire; a hole skips a placement.
            var holed = G(2, 3);
            holed[1] = R(P(0, 1), P(1, 1), U);
            Assert.True(Utility.ManagedPaneling(holed, ref wires, ref cells, 1, 1, I(0, 0, 0, 1, 0), I(0, 1, 1, 1, 0)));
            Assert.Equal(new[] { R(P(0, 0), P(1, 0), P(1, 0), P(1, 1), P(0, 0)) }, cells);
            Lines(new[] { R(P(0, 0), P(1, 0)), R(P(1, 0), P(1, 1)), R(P(1, 1), P(0, 0)) }, wires);

            // Fits nowhere: success with empty outputs.
            Assert.True(Utility.ManagedPaneling(G(2, 2), ref wires, ref cells, 1, 1, I(0, 5), I(0, 0)));
            Assert.Empty(cells);
            Assert.Empty(wires);

            // Negative offset, unequal lists, shift 0, empty grid: false, outputs untouched.
            var kept = (wires, cells);
            Assert.False(Utility.ManagedPaneling(G(2, 2), ref wires, ref cells, 1, 1, I(0, -1), I(0, 0)));
            Assert.False(Utility.ManagedPaneling(G(2, 2), ref wires, ref cells, 1, 1, I(0, 1), I(0)));
            Assert.False(Utility.ManagedPaneling(G(2, 2), ref wires, ref cells, 0, 1, I(0), I(0)));
            Assert.False(Utility.ManagedPaneling(G(0, 0), ref wires, ref cells, 1, 1, I(0), I(0)));
            Assert.Same(kept.wires, wires);
            Assert.Same(kept.cells, cells);
        }

        [Fact]
        public void CellulateGrid3DGivesClosedOutwardBoxes()
        {
            // The top grid lies below the bottom one: the faces are turned so they still point outwards.
            Assert.True(Utility.CellulateGrid3D(G(2, 2), G(2, 2, -1), out var wires, out var cells, out var boxes));
            var v = R(P(0, 0), P(1, 0), P(1, 1), P(0, 1), P(0, 0, -1), P(1, 0, -1), P(1, 1, -1), P(0, 1, -1));
            Assert.Equal(new[] { v }, cells);
            Assert.Equal(12, wires.Length);
            Assert.Equal(v, boxes.Single().Vertices.ToPoint3dArray());
            Assert.Equal(1.0, Volume(boxes[0]), 9);

            Assert.True(Utility.CellulateGrid3D(G(2, 2), G(2, 2, 2), out wires, out cells, out boxes));
            Assert.Equal(2.0, Volume(boxes.Single()), 9);

            // A hole in either grid skips the box.
            var (bottom, top) = (G(2, 4), G(2, 4, 1));
            bottom[0][0] = top[1][3] = U;
            Assert.True(Utility.CellulateGrid3D(bottom, top, out wires, out cells, out boxes));
            Assert.Equal(P(1, 0), cells.Single()[0]);
            Assert.Single(boxes);

            // Failure and empty input give empty outputs, not null.
            foreach (var bad in new[] { G(1, 3), G(0, 0) })
            {
                Assert.False(Utility.CellulateGrid3D(bad, G(2, 3), out wires, out cells, out boxes));
                Assert.Equal(0, wires.Length + cells.Count + boxes.Length);
            }
        }

        [Fact]
        public void ManagedPaneling3DTakesEachPatternPointFromItsGrid()
        {
            Line[] wires = null;
            List<Point3d[]> cells = null;
            Assert.True(Utility.ManagedPaneling3D(G(2, 2), G(2, 2, 1), ref wires, ref cells, 1, 1, I(0, 0, 1), I(0, 1, 1), I(0, 1, 0)));
            Assert.Equal(new[] { R(P(0, 0), P(1, 0, 1), P(1, 1)) }, cells);
            Lines(new[] { R(P(0, 0), P(1, 0, 1)), R(P(1, 0, 1), P(1, 1)) }, wires);

            // A grid index other than 0 or 1, unequal lists, an empty grid: false, outputs untouched.
            var kept = wires;
            Assert.False(Utility.ManagedPaneling3D(G(2, 2), G(2, 2, 1), ref wires, ref cells, 1, 1, I(0, 1), I(0, 1), I(0, 2)));
            Assert.False(Utility.ManagedPaneling3D(G(2, 2), G(2, 2, 1), ref wires, ref cells, 1, 1, I(0, 1), I(0, 1), I(0)));
            Assert.False(Utility.ManagedPaneling3D(G(2, 2), G(0, 0), ref wires, ref cells, 1, 1, I(0), I(0), I(0)));
            Assert.Same(kept, wires);
        }

        [Fact]
        public void ExtrudeGridsCopyTheRowAlongADirectionOrAroundAnAxis()
        {
            var row = R(P(0, 0), U, P(2, 0));
            var planar = Utility.CreatePlanarExtrudeGrid(row, new Vector3d(0, 3, 0), 3, 0.5);
            Assert.Equal(new[] { row, R(P(0, 0.5), U, P(2, 0.5)), R(P(0, 1), U, P(2, 1)) }, planar);
            Assert.Null(Utility.CreatePlanarExtrudeGrid(row, Vector3d.Zero, 3, 1) ?? Utility.CreatePlanarExtrudeGrid(row, Vector3d.ZAxis, 0, 1)
                ?? Utility.CreatePlanarExtrudeGrid(R(), Vector3d.ZAxis, 3, 1));

            // Degrees about the axis through (1,1,0), whatever the axis length.
            var polar = Utility.CreateRadialExtrudeGrid(R(P(2, 1, 5)), P(1, 1), new Vector3d(0, 0, 2), 3, 90, false);
            Assert.Equal(3, polar.Count);
            Near(P(1, 2, 5), polar[1][0], 1e-9);
            Near(P(0, 1, 5), polar[2][0], 1e-9);

            // Full circle: the row count comes from the angle (num ignored), without repeating row 0.
            var full = Utility.CreateRadialExtrudeGrid(R(P(1, 0)), P(0, 0), Vector3d.ZAxis, 99, -120, true);
            Assert.Equal(3, full.Count);
            Near(P(-0.5, -System.Math.Sqrt(0.75)), full[1][0], 1e-9);
            Assert.Null(Utility.CreateRadialExtrudeGrid(R(P(1, 0)), P(0, 0), Vector3d.ZAxis, 4, 0, true)
                ?? Utility.CreateRadialExtrudeGrid(R(P(1, 0)), P(0, 0), Vector3d.Zero, 4, 90, false));
        }

        [Fact]
        public void CalcWeightsPointsGivesNearOneFarZeroAndZeroForHoles()
        {
            var grid = L(R(P(0, 0), P(2, 0), U), R(P(4, 0), P(5, 0), P(9, 0)));
            var input = grid;
            List<double[]> weights = null;
            // Distances to the nearer attractor: 1, 3, hole, 5, 6, 2.
            Assert.True(Utility.CalcWeights_Points(ref grid, ref weights, 0, 1, R(P(-1, 0), U, P(11, 0))));
            Assert.Equal(input, grid);
            Assert.Equal(new[] { 1, 0.6, 0 }, weights[0].Select(w => System.Math.Round(w, 12)));
            Assert.Equal(new[] { 0.2, 0, 0.8 }, weights[1].Select(w => System.Math.Round(w, 12)));

            // All nodes equally far: every weight is the maximum.
            var one = L(R(P(1, 0)));
            Assert.True(Utility.CalcWeights_Points(ref one, ref weights, 0, 1, R(P(0, 0))));
            Assert.Equal(new[] { 1.0 }, weights.Single());

            // No valid attractor, no valid node, or no grid: false, and the weights stay as they were.
            var kept = weights;
            Assert.False(Utility.CalcWeights_Points(ref one, ref weights, 0, 1, R()));
            Assert.False(Utility.CalcWeights_Points(ref one, ref weights, 0, 1, R(U)));
            one[0][0] = U;
            Assert.False(Utility.CalcWeights_Points(ref one, ref weights, 0, 1, R(P(0, 0))));
            one.Clear();
            Assert.False(Utility.CalcWeights_Points(ref one, ref weights, 0, 1, R(P(0, 0))));
            Assert.Same(kept, weights);
        }
    }
}
