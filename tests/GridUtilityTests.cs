/*
 * Checks the components that reshape existing grids, feeding each a grid built by Host.Grid and
 * Host.T, where row r is branch {r} and point c sits at (c, r·spacing, z). Outputs are read back
 * as paths and typed rows, and a null item or Point3d.Unset marks a hole in a row. The tests cover
 * cleaning, squaring, reversing, diamond conversion, wrapping, sub-grids, extraction, flattening
 * into cells, replacement and per-cell coordinate frames. They finish with GridFinder, which
 * groups tree paths into grids.
 */
using System.Collections;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The grid utility jobs, run through the host on grids made here.</summary>
    public class GridUtilityTests
    {
        /// <summary>
        /// A 3 by 3 unit grid shared by several tests; the Replace test checks that a component run
        /// leaves it unchanged.
        /// </summary>
        private static readonly Point3d[][] G33 = Grid(3, 3);

        [Fact]
        public void CleanGridRemovesNullRowsAndColumns()
        {
            // Row 1 is all null and is removed; of the columns, only column 1 is null in every
            // row, so row 0 keeps (0,0,0) and (2,0,0), and row 2 keeps its null at column 0 plus
            // columns 2 and 3.
            var tree = new Tree
            {
                { new GH_Path(0), new object[] { new Point3d(0, 0, 0), null, new Point3d(2, 0, 0) } },
                { new GH_Path(1), new object[] { null, null, null } },
                { new GH_Path(2), new object[] { null, null, new Point3d(2, 2, 0), new Point3d(3, 2, 0) } },
            };
            var c = Run("Clean Grid", tree);
            var rows = Branches<Point3d>(c, 0);
            // Two rows remain, renumbered 0 and 1 under {0;0;…}; a remaining hole is output as
            // Point3d.Unset.
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}" }, Paths(c, 0));
            // A partly null row or column keeps its hole; a column only one row has is kept.
            Assert.Equal(new[] { Point3d.Unset, new Point3d(2, 2, 0), new Point3d(3, 2, 0) }, rows[1]);

            // Unset points count as empty too: a grid with nothing left after cleaning gives this
            // warning.
            var empty = Run("Clean Grid", T(new[] { new[] { Point3d.Unset, Point3d.Unset } }));
            Assert.Contains("Failed to change grid direction", Messages(empty, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void SquareGridGivesRowsOfEqualLength()
        {
            // Rows of 3, 4 and 2 points: every row is padded with Unset to the longest, 4, and
            // outputs 1 and 2 report 3 rows and 4 columns.
            var ragged = new[] { G33[0], Grid(2, 4)[1], G33[2].Take(2).ToArray() };
            var c = Run("Square Grid", T(ragged));
            Assert.All(Branches<object>(c, 0), r => Assert.Equal(4, r.Length));
            Assert.Equal(new[] { G33[2][0], G33[2][1], Point3d.Unset, Point3d.Unset }, Branches<Point3d>(c, 0)[2]);
            Assert.Equal(new[] { 3 }, Branches<int>(c, 1).Single());
            Assert.Equal(new[] { 4 }, Branches<int>(c, 2).Single());
        }

        [Fact]
        public void GridDirReversesRowsOrPoints()
        {
            // The first flag reverses the order of rows, so G33[2] comes first; the second flag
            // reverses the points within each row.
            var rows = Branches<Point3d>(Run("Grid Dir", T(G33), true, false), 0);
            Assert.Equal(G33[2], rows[0]);
            rows = Branches<Point3d>(Run("Grid Dir", T(G33), false, true), 0);
            Assert.Equal(G33[0].Reverse(), rows[0]);

            // With both flags left empty an error is raised, yet the grid is still output
            // unchanged.
            var none = Run("Grid Dir", T(G33));
            Assert.Contains("Grid was not reversed in u or v directions. Set u or v input to true.", Messages(none, GH_RuntimeMessageLevel.Error));
            Assert.Equal(G33[1], Branches<Point3d>(none, 0)[1]);
        }

        [Fact]
        public void ConvertToDiamondMakesCellsAroundEachInteriorEdge()
        {
            // Convert to Diamond feeds Cellulate directly, and Cellulate's output 1 holds the
            // corner points of each cell.
            var diamond = (GH_Component)Plugin.CreateObject("Convert to Diamond");
            Give(diamond.Params.Input[0], T(G33));
            var cells = (GH_Component)Plugin.CreateObject("Cellulate");
            cells.Params.Input[0].AddSource(diamond.Params.Output[0]);
            cells.ComputeData();
            var corners = Branches<Point3d>(cells, 1);
            // A 3x3 grid has 4 interior edges, each the diagonal of one diamond.
            Assert.Equal(4, corners.Count);
            // The diamond on the vertical edge from (1,0) to (1,1) has the centres of the two
            // cells beside it, (0.5,0.5) and (1.5,0.5), as its other corners.
            Assert.Contains(corners, d => d.Contains(new Point3d(1, 0, 0)) && d.Contains(new Point3d(1, 1, 0))
                && d.Contains(new Point3d(0.5, 0.5, 0)) && d.Contains(new Point3d(1.5, 0.5, 0)));

            // A cell with a hole has no centre: without any, the conversion fails.
            var holed = Run("Convert to Diamond", T(new[] { Grid(2, 2)[0], new[] { new Point3d(0, 1, 0), Point3d.Unset } }));
            Assert.Contains("Failed to convert to diamond grid", Messages(holed, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void WrapGridRepeatsTheFirstPointsAtTheEnd()
        {
            // First input 0 wraps within rows: with count 1, each row of 3 gains a copy of its
            // first point, giving 4.
            var rows = Branches<Point3d>(Run("Wrap Grids", T(G33), 0, 1, 0), 0);
            Assert.All(rows, r => Assert.Equal(new[] { 4 }, new[] { r.Length }));
            Assert.Equal(rows[1][0], rows[1][3]);

            // First input 1 wraps across rows starting from row 1: rows run G33[1], G33[2],
            // G33[0], and G33[1] is repeated at the end.
            rows = Branches<Point3d>(Run("Wrap Grids", T(G33), 1, 1, 1), 0);
            Assert.Equal(new[] { G33[1], G33[2], G33[0], G33[1] }, rows);

            // A direction of 2 or a negative count is rejected with this error text.
            foreach (var bad in new[] { Run("Wrap Grids", T(G33), 2, 1, 0), Run("Wrap Grids", T(G33), 0, -1, 0) })
                Assert.Contains("Failed to convert to diamond grid", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void SubGridKeepsTheIndexRange()
        {
            // On a 5 by 5 grid, inputs 1, 1, 3, 2 keep rows 1 to 2 and columns 1 to 3; the rows
            // keep their original paths {1} and {2}.
            var c = Run("Sub Grid", T(Grid(5, 5)), 1, 1, 3, 2);
            Assert.Equal(new[] { "{1}", "{2}" }, Paths(c, 0));
            Assert.Equal(new[] { 1.0, 2, 3 }, Branches<Point3d>(c, 0)[0].Select(p => p.X));
        }

        [Fact]
        public void ExtractRowColumnItemAndIndices()
        {
            var g = Grid(3, 4);
            // Index −1 wraps to the last of the three rows.
            var rows = Branches<Point3d>(Run("Extract Row", T(g), new[] { 0, -1 }), 0);
            Assert.Equal(new[] { g[0], g[2] }, rows);

            // Column −1 wraps to column 3 of each 4-point row, giving one branch of three points.
            var cols = Branches<Point3d>(Run("Extract Column", T(g), new[] { -1 }), 0);
            Assert.Equal(g.Select(r => r[3]), cols.Single());
            // Each row wraps the index by its own length: rows of 4, 2 and 4 points, column 3.
            var ragged = new[] { g[0], g[1].Take(2).ToArray(), g[2] };
            cols = Branches<Point3d>(Run("Extract Column", T(ragged), new[] { 3 }), 0);
            Assert.Equal(new[] { g[0][3], g[1][1], g[2][3] }, cols.Single());

            // Row and column lists are read in pairs: (0,0) and (2,3) give two items in a single
            // branch.
            var items = Branches<Point3d>(Run("Extract Item", T(g), new[] { 0, 2 }, new[] { 0, 3 }), 0);
            Assert.Equal(new[] { g[0][0], g[2][3] }, items.Single());

            // For a 2 by 3 grid, output 0 holds each point's row index and output 1 its column
            // index, one branch per row.
            var ind = Run("Extract Grid Indices", T(Grid(2, 3)));
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}" }, Paths(ind, 0));
            Assert.Equal(new[] { 1, 1, 1 }, Branches<int>(ind, 0)[1]);
            Assert.Equal(new[] { 0, 1, 2 }, Branches<int>(ind, 1)[1]);
        }

        [Fact]
        public void FlattenGridsGiveTwoRowsPerCell()
        {
            // A 3 by 3 grid has 4 cells of two rows each, so 8 branches; {0;3;1} is the second row
            // of cell 3, the top edge from (1,2) to (2,2).
            var c = Run("Flatten Grids", T(G33));
            Assert.Equal(8, Paths(c, 0).Length);
            Assert.Equal("{0;3;1}", Paths(c, 0)[7]);
            Assert.Equal(new[] { new Point3d(1, 2, 0), new Point3d(2, 2, 0) }, Branches<Point3d>(c, 0)[7]);

            // The second grid is the same 3 by 3 grid raised to z = 1; output 1 gives its cells'
            // rows, each equal to the matching bottom row moved up by 1.
            var c3 = Run("Flatten 3D Grids", T(G33), T(Grid(3, 3, 1, 1)));
            var top = Branches<Point3d>(c3, 1);
            Assert.Equal(8, top.Count);
            Assert.Equal(Branches<Point3d>(c3, 0)[5].Select(p => p + new Vector3d(0, 0, 1)), top[5]);
        }

        [Fact]
        public void ReplaceChangesOneItemOfACopy()
        {
            // The inputs give the new point, i = 1 and j = 1: only rows[1][1] changes, and G33
            // itself keeps (1,1,0).
            var c = Run("Replace", T(G33), new[] { new Point3d(9, 9, 9) }, new[] { 1 }, new[] { 1 });
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(new Point3d(9, 9, 9), rows[1][1]);
            Assert.Equal(G33[1][0], rows[1][0]);
            Assert.Equal(new Point3d(1, 1, 0), G33[1][1]);

            // i = 5 lies beyond the grid's 3 rows and 3 points per row, so a warning is given.
            var outside = Run("Replace", T(G33), new[] { new Point3d(9, 9, 9) }, new[] { 5 }, new[] { 1 });
            Assert.Contains("i is out of bound.", Messages(outside, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void Coordinates3DGivesCellFrames()
        {
            // Columns and rows at 0, 1 and 3: one X, Y and Z per cell, under the cell's path and index.
            var at = new[] { 0.0, 1, 3 };
            // Builds a 3 by 3 grid at height z from coordinates 0, 1 and 3, so cell sides are 1
            // then 2 in both X and Y.
            Tree grid(double z) => T(at.Select(y => at.Select(x => new Point3d(x, y, z)).ToArray()).ToArray());
            // Bottom at z = 0 and top at z = 2 give 4 cells, each with Z vector (0,0,2); output 1
            // gives the X sides (1,0,0) and (2,0,0) per row, and output 2 gives Y sides of 1 for
            // cell row 0 and 2 for cell row 1.
            var c = Run("Coordinates 3D", grid(0), grid(2));
            Assert.Equal(4, Branches<Point3d>(c, 0).Sum(b => b.Length));
            Assert.All(Branches<Vector3d>(c, 3).SelectMany(b => b), z => Assert.Equal(new Vector3d(0, 0, 2), z));
            Assert.All(Branches<Vector3d>(c, 1), x => Assert.Equal(new[] { new Vector3d(1, 0, 0), new Vector3d(2, 0, 0) }, x));
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, Paths(c, 2));
            Assert.Equal(new[] { new Vector3d(0, 1, 0), new Vector3d(0, 1, 0) }, Branches<Vector3d>(c, 2)[0]);
            Assert.Equal(new[] { new Vector3d(0, 2, 0), new Vector3d(0, 2, 0) }, Branches<Vector3d>(c, 2)[1]);
        }

        [Fact]
        public void GridFinderMakesOneGridOfRowsPerGroup()
        {
            // Builds a tree with one origin point at each given path.
            GH_Structure<GH_Point> tree(params GH_Path[] paths)
            {
                var t = new GH_Structure<GH_Point>();
                foreach (var p in paths) t.Append(new GH_Point(Point3d.Origin), p);
                return t;
            }
            // Paths of one index are the rows of one grid; deeper paths group by the index before the last.
            var flat = new PTComponentLibrary.GridFinder().Find(tree(new GH_Path(0), new GH_Path(1), new GH_Path(2)));
            // Single-index paths {0}, {1}, {2} form one grid of three rows.
            Assert.Equal(3, flat.Single().m_grid.Count);
            var two = new PTComponentLibrary.GridFinder().Find(tree(new GH_Path(0, 0), new GH_Path(0, 1), new GH_Path(1, 0)));
            // {0;0} and {0;1} share index 0 and form one grid of two rows; {1;0} forms a second
            // grid of one row.
            Assert.Equal(new[] { 2, 1 }, two.Select(g => g.m_grid.Count));
        }
    }
}
