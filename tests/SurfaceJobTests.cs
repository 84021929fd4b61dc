/*
 * Covers the surface division components (Domain Number, Length and Chord Distance, and Surface
 * Parameter) and the grid jobs that take a surface or brep (Center Grid, Grid Density, Offset Grid
 * and Trim Grid). The fixture surfaces are simple enough that the expected points can be worked
 * out by hand, for example Bent's two straight pieces of length 5. Valid flattens result rows and
 * drops Unset points, so trimmed grids can be compared as plain point sets.
 */
using System;
using System.Collections;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The surface division jobs and the grid jobs that take a surface or brep.</summary>
    public class SurfaceJobTests
    {
        /// <summary>
        /// An axis-aligned w x h rectangle at height z with its first corner at the origin.
        /// </summary>
        private static NurbsSurface Flat(double w, double h, double z = 0) =>
            NurbsSurface.CreateFromCorners(new Point3d(0, 0, z), new Point3d(w, 0, z), new Point3d(w, h, z), new Point3d(0, h, z));

        /// <summary>Control points in u-major order: u row i gives (x, y, z) for each y.</summary>
        private static NurbsSurface Srf(double[][] uRows, double[] ys, int uDeg, int vDeg) =>
            NurbsSurface.CreateFromPoints(uRows.SelectMany(p => ys.Select(y => new Point3d(p[0], y, p[1]))),
                uRows.Length, ys.Length, uDeg, vDeg);

        // Bent in u: two straight pieces of length 5, (0,0)-(3,4)-(6,0) in XZ, 5 wide in y.
        private static readonly NurbsSurface Bent = Srf(new[] { new[] { 0.0, 0 }, new[] { 3.0, 4 }, new[] { 6.0, 0 } }, new[] { 0.0, 5 }, 1, 1);

        /// <summary>
        /// Point3d.Unset is not valid, so points removed by trimming drop out here.
        /// </summary>
        private static Point3d[] Valid(Point3d[][] rows) => rows.SelectMany(r => r).Where(p => p.IsValid).ToArray();

        [Fact]
        public void SurfaceDomainNumberDividesTheDomainEvenly()
        {
            // Two divisions in u and one in v over a 2 x 1 rectangle give 3 x 2 points at unit
            // spacing.
            var rows = Branches<Point3d>(Run("Surface Domain Number", Flat(2, 1), 2, 1), 0);
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(2, 0, 0) }, rows[0]);
            Assert.Equal(new[] { new Point3d(0, 1, 0), new Point3d(1, 1, 0), new Point3d(2, 1, 0) }, rows[1]);
        }

        [Fact]
        public void SurfaceDomainLengthStepsByArcLength()
        {
            // A v step of 2.5 over a width of 5 gives rows at y = 0, 2.5 and 5.
            var rows = Branches<Point3d>(Run("Surface Domain Length", Bent, 4.0, 2.5), 0);
            Assert.Equal(3, rows.Count);
            for (int r = 0; r < 3; r++)
            {
                Assert.Equal(3, rows[r].Length);   // 0, 4, 8 of 10; the rest of 2 is left
                Near(new Point3d(0, 2.5 * r, 0), rows[r][0], 1e-9);
                // Arc length 4 is 4/5 of the first piece from (0,0) to (3,4), which is (2.4, 3.2).
                Near(new Point3d(2.4, 2.5 * r, 3.2), rows[r][1], 1e-6);
                // Arc length 8 is 3 into the second piece, from (3,4) toward (6,0), giving (3 +
                // 1.8, 4 - 2.4).
                Near(new Point3d(4.8, 2.5 * r, 1.6), rows[r][2], 1e-6);
            }
        }

        [Fact]
        public void SurfaceDomainChordDistanceStepsByChordBothWaysFromTheReference()
        {
            var row = Branches<Point3d>(Run("Surface Domain Chord Distance", Bent, 4.0, 2.5), 0)[0];
            Assert.Equal(3, row.Length);
            // The first piece is straight, so chord 4 from the origin matches arc length 4.
            Near(new Point3d(2.4, 0, 3.2), row[1], 1e-6);
            Near(new Point3d(5.497854931106227, 0, 0.6695267585250311), row[2], 1e-6);
            Assert.Equal(4.0, row[1].DistanceTo(row[2]), 6);

            // From y = 1 in steps of 2.5, -1.5 and 6 fall outside the 5-wide surface. From x = 4,
            // the points -1 and 11.5 fall outside.
            var rows = Branches<Point3d>(Run("Surface Domain Chord Distance", Flat(10, 5), 2.5, 2.5, new Point3d(4, 1, 0)), 0);
            Assert.Equal(new[] { 1.0, 3.5 }, rows.Select(r => Math.Round(r[0].Y, 9)));
            Assert.Equal(new[] { 1.5, 4, 6.5, 9 }, rows[1].Select(p => Math.Round(p.X, 9)));
        }

        [Fact]
        public void SurfaceParameterUsesLengthFractionsWhenNormalized()
        {
            // u control points at x = 0, 1, 4: half the domain is at x = 1, half the length at x = 2.
            var srf = Srf(new[] { new[] { 0.0, 0 }, new[] { 1.0, 0 }, new[] { 4.0, 0 } }, new[] { 0.0, 2 }, 1, 1);
            var u = new[] { 0.0, 0.5, 1 };
            var v = new[] { 0.0, 1 };
            var rows = Branches<Point3d>(Run("Surface Parameter", srf, u, v), 0);
            Assert.Equal(2, rows.Count);
            // Normalized, u = 0.5 is half of the total length 4, which is x = 2.
            Assert.Equal(new[] { 0.0, 2, 4 }, rows[1].Select(p => Math.Round(p.X, 6)));
            Assert.All(rows[1], p => Assert.Equal(2.0, p.Y));
            // Without normalization u = 0.5 is the middle control point at x = 1.
            rows = Branches<Point3d>(Run("Surface Parameter", srf, u, v, false), 0);
            Assert.Equal(new[] { 0.0, 1, 4 }, rows[0].Select(p => Math.Round(p.X, 9)));
        }

        [Fact]
        public void CenterGridAveragesCellsAndPlacesThemOnTheSurface()
        {
            var c = Run("Center Grid", T(Grid(3, 3)));
            // Each cell contributes one center, and the centers are grouped into two rows.
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}" }, Paths(c, 0));
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(new[] { new Point3d(0.5, 0.5, 0), new Point3d(1.5, 0.5, 0) }, rows[0]);
            Assert.Equal(new[] { new Point3d(0.5, 1.5, 0), new Point3d(1.5, 1.5, 0) }, rows[1]);

            rows = Branches<Point3d>(Run("Center Grid", T(Grid(3, 3)), Flat(2, 2, 1)), 0);
            // With a surface at z = 1, the cell center (1.5, 0.5) is placed at height 1.
            Near(new Point3d(1.5, 0.5, 1), rows[0][1], 1e-9);

            // A single row has no cells, so there is nothing to center.
            var one = Run("Center Grid", T(Grid(1, 3)));
            Assert.Contains("Failed to change grid direction", Messages(one, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void GridDensitySubdividesRowsByDiAndColumnsByDj()
        {
            // Splitting each span of 2 into two halves turns a 3x3 grid with spacing 2 into the
            // 5x5 unit grid.
            var rows = Branches<Point3d>(Run("Grid Density", T(Grid(3, 3, 2)), null, 2, 2), 0);
            Assert.Equal(Grid(5, 5), rows);

            rows = Branches<Point3d>(Run("Grid Density", T(Grid(3, 3, 2)), null, 2, 1), 0);
            Assert.Equal(5, rows.Count);
            // With di = 2 and dj = 1, only new rows are added; row 1 is interpolated at y = 1 and
            // keeps x = 0, 2, 4.
            Assert.Equal(new[] { new Point3d(0, 1, 0), new Point3d(2, 1, 0), new Point3d(4, 1, 0) }, rows[1]);

            // A parabolic arch: with the surface the new point is on it, at the middle of the domain.
            var arch = Srf(new[] { new[] { 0.0, 0 }, new[] { 2.0, 2 }, new[] { 4.0, 0 } }, new[] { 0.0, 1 }, 2, 1);
            var ends = T(new[] { new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0) }, new[] { new Point3d(0, 1, 0), new Point3d(4, 1, 0) } });
            Near(new Point3d(2, 1, 1), Branches<Point3d>(Run("Grid Density", ends, new[] { arch }, 1, 2), 0)[1][1], 1e-9);
            // Without a surface the inserted point is the straight midpoint, at z = 0.
            Near(new Point3d(2, 1, 0), Branches<Point3d>(Run("Grid Density", ends, null, 1, 2), 0)[1][1], 1e-9);

            // A density of 0 is rejected with an error.
            var bad = Run("Grid Density", T(Grid(3, 3)), null, 0, 1);
            Assert.Contains("Failed to change grid direction", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void OffsetGridMovesAlongTheBrepNormal()
        {
            var brep = Flat(2, 2).ToBrep();
            // The flat brep's normal is +z here, so offsetting by 2 lifts the grid to z = 2.
            var rows = Branches<Point3d>(Run("Offset Grid", T(Grid(3, 3)), brep, 2.0), 0);
            Assert.Equal(Grid(3, 3, 1, 2), rows);

            var dis = new Tree();
            for (int r = 0; r < 3; r++)
                dis.Add(new GH_Path(r), new[] { r, r, -r * 1.0 });
            rows = Branches<Point3d>(Run("Offset Grid", T(Grid(3, 3)), brep, 1.0, dis), 0);
            // Row 2 gets factors 2, 2 and -2, so its last point goes down to z = -2.
            Assert.Equal(new[] { new Point3d(0, 2, 2), new Point3d(1, 2, 2), new Point3d(2, 2, -2) }, rows[2]);

            var shortRows = new Tree { { new GH_Path(0), new[] { 1.0 } } };
            // One row with one value cannot cover a 3x3 grid, so the offset fails.
            var bad = Run("Offset Grid", T(Grid(3, 3)), brep, 1.0, shortRows);
            Assert.Contains("Failed to offset the grid.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void TrimGridKeepsInsideOrOutsideOrMovesCrossingPointsToTheEdge()
        {
            // A disc of radius about 1.5 at (2,2): rim control points on a circle of radius 1.6.
            var pts = Enumerable.Repeat(new Point3d(2, 2, 0), 13).Concat(Enumerable.Range(0, 13).Select(j =>
                new Point3d(2 + 1.6 * Math.Cos(j * Math.PI / 6), 2 + 1.6 * Math.Sin(j * Math.PI / 6), 0)));
            // Two u rows (13 copies of the center, then the rim) and 13 v points. j = 0 and j = 12
            // meet at angle 0, which closes the rim.
            var disc = NurbsSurface.CreateFromPoints(pts, 2, 13, 1, 3).ToBrep();
            // The 3x3 block x, y in {1, 2, 3} lies within about √2 of (2,2), inside the disc.
            var inner = Grid(3, 3).SelectMany(r => r).Select(p => p + new Vector3d(1, 1, 0)).ToArray();

            var rows = Branches<Point3d>(Run("Trim Grid", T(Grid(5, 5)), disc, 0), 0);
            Assert.Equal(5, rows.Count);
            Assert.Equal(inner, Valid(rows.ToArray()));
            var outer = Valid(Branches<Point3d>(Run("Trim Grid", T(Grid(5, 5)), disc, 1), 0).ToArray());
            // Mode 1 keeps the 25 - 9 = 16 points outside the disc.
            Assert.Equal(16, outer.Length);
            Assert.Empty(outer.Intersect(inner));

            // Above an open face counts as over it; a mode out of range is reported and trims inside.
            var square = NurbsSurface.CreateFromCorners(new Point3d(0.5, 0.5, 0), new Point3d(3.5, 0.5, 0), new Point3d(3.5, 3.5, 0), new Point3d(0.5, 3.5, 0)).ToBrep();
            var c = Run("Trim Grid", T(Grid(5, 5)), square, 3);
            Assert.Contains("Trim method need to bet set to 0, 1 or 2.", Messages(c, GH_RuntimeMessageLevel.Error));
            Assert.Equal(inner, Valid(Branches<Point3d>(c, 0).ToArray()));
            // A grid raised to z = 3 above the face still keeps the same 9 points.
            Assert.Equal(9, Valid(Branches<Point3d>(Run("Trim Grid", T(Grid(5, 5, 1, 3)), square, 0), 0).ToArray()).Length);

            rows = Branches<Point3d>(Run("Trim Grid", T(Grid(5, 5)), square, 2), 0);
            // Row 0 at y = 0 is moved onto the edge y = 0.5, and its end points x = 0 and x = 4
            // are moved to 0.5 and 3.5.
            Assert.Equal(new[] { 0.5, 1, 2, 3, 3.5 }, rows[0].Select(p => Math.Round(p.X, 9)));
            Assert.All(rows[0], p => Assert.Equal(0.5, p.Y, 9));
            // Interior points are left unchanged by mode 2.
            Assert.Equal(inner[4], rows[2][2]);

            // A 2x2 grid spanning 0 to 0.25 lies wholly outside the square, so nothing is kept and
            // an error is reported.
            var none = Run("Trim Grid", T(Grid(2, 2, 0.25)), square, 0);
            Assert.Contains("Failed to change grid direction", Messages(none, GH_RuntimeMessageLevel.Error));
        }
    }
}
