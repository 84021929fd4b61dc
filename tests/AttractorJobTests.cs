/*
 * Runs the grid and attractor jobs by name through the test host on small hand-made grids and
 * checks the points, vectors, weights and messages they return. Grids are built as arrays of rows:
 * flat, lifted by a height function, or bent into a half cylinder. They are wrapped as trees, run,
 * and read back branch by branch; for the attractor jobs, output 0 holds the moved points and
 * output 1 the weights. Expected values are worked out from the geometry, so most checks test the
 * direction of a move or an exact weight at a known point.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>Surface from Grid, Coordinates and the Grid Attractors jobs, run through the host.</summary>
    public class AttractorJobTests
    {
        /// <summary>
        /// Shared by several tests and never written to; tests that punch holes copy each row
        /// first.
        /// </summary>
        private static readonly Point3d[][] G55 = Grid(5, 5);

        /// <summary>A rows × cols grid over [-1,1]² (row r at y, column c at x) lifted by z(x,y).</summary>
        private static Point3d[][] Lifted(int rows, int cols, Func<double, double, double> z) =>
            Enumerable.Range(0, rows).Select(r => Enumerable.Range(0, cols).Select(c =>
            {
                // With 5 columns, c = 0..4 gives x = -1, -0.5, 0, 0.5, 1, so the outer rows and
                // columns lie on the square's edges. It expects at least two rows and two columns.
                double x = -1 + 2.0 * c / (cols - 1), y = -1 + 2.0 * r / (rows - 1);
                return new Point3d(x, y, z(x, y));
            }).ToArray()).ToArray();

        /// <summary>Half a unit cylinder about the y axis: column c at angle c·π/(cols-1) from +x over the top to -x.</summary>
        private static Point3d[][] HalfCylinder(int rows, int cols) =>
            Enumerable.Range(0, rows).Select(r => Enumerable.Range(0, cols).Select(c =>
            {
                // With 7 columns, a steps by 30°. Column 3 is the top, where the normal points
                // straight up, and columns 0 and 6 are the vertical sides. Row r lies at y = r.
                double a = Math.PI * c / (cols - 1);
                return new Point3d(Math.Cos(a), r, Math.Sin(a));
            }).ToArray()).ToArray();

        /// <summary>A weight grid as a tree: row r at {r}.</summary>
        private static Tree Tw(double[][] rows)
        {
            // Gives each weight row its own branch {r}, the same layout as the point tree of a
            // single grid.
            var tree = new Tree();
            for (int r = 0; r < rows.Length; r++)
                tree.Add(new GH_Path(r), rows[r]);
            return tree;
        }

        /// <summary>
        /// Weights are read from output 1, one array per row.
        /// </summary>
        private static double[][] Weights(GH_Component c) => Branches<double>(c, 1).ToArray();

        private static void InUnitRange(GH_Component c) =>
            Assert.All(Weights(c).SelectMany(w => w), w => Assert.InRange(w, 0.0, 1.0));

        [Fact]
        public void SurfaceFromGridUsesThePointsAsControlPointsOrPassesThroughThem()
        {
            var bump = Grid(3, 3);
            bump[1][1] = new Point3d(1, 1, 1);
            Surface Srf(bool through) => Branches<Surface>(Run("Surface from Grid", T(bump), through), 0).Single().Single();
            Point3d Mid(Surface s) => s.PointAt(s.Domain(0).ParameterAt(0.5), s.Domain(1).ParameterAt(0.5));

            var cp = Srf(false);
            Near(new Point3d(0, 0, 0), cp.PointAt(cp.Domain(0).Min, cp.Domain(1).Min));
            Near(new Point3d(2, 2, 0), cp.PointAt(cp.Domain(0).Max, cp.Domain(1).Max));
            // At the middle, the degree-2 basis values along each direction are 1/4, 1/2, 1/4, so
            // the raised centre point adds 1/2 · 1/2 = 1/4 of its height 1.
            Near(new Point3d(1, 1, 0.25), Mid(cp));   // degree 2: the middle control point pulls a quarter

            // With interpolation on, the surface must pass through the raised point itself.
            var through = Srf(true);
            Near(new Point3d(1, 1, 1), Mid(through));
            // A 4 × 5 grid with uneven heights: every input point must have a closest point on the
            // surface within 1e-6 of it.
            var wavy = Lifted(4, 5, (x, y) => Math.Sin(2 * x) * y);
            var s = Branches<Surface>(Run("Surface from Grid", T(wavy), true), 0).Single().Single();
            Assert.All(wavy.SelectMany(p => p), p =>
            {
                Assert.True(s.ClosestPoint(p, out double u, out double v));
                Near(p, s.PointAt(u, v), 1e-6);
            });

            // Rows of 5 and 3 points cannot form a grid, so no surface is made.
            var ragged = Run("Surface from Grid", T(new[] { G55[0], G55[1].Take(3).ToArray() }));
            Assert.Contains("No valid surface was found.", Messages(ragged, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void CoordinatesGiveOriginsRowColumnAndNormalVectors()
        {
            // No surface is given, so the warning says surfaces are built from the grid. Origins
            // must equal the grid points, and every column vector, the last one included, must be
            // one unit along x.
            var c = Run("Coordinates", T(Grid(3, 3)));
            Assert.Equal(Grid(3, 3), Branches<Point3d>(c, 0));
            Assert.All(Branches<Vector3d>(c, 1), r => Assert.Equal(new[] { Vector3d.XAxis, Vector3d.XAxis, Vector3d.XAxis }, r));
            Assert.All(Branches<Vector3d>(c, 3).SelectMany(r => r), z => Assert.True((z - Vector3d.ZAxis).Length < 1e-9));
            Assert.Contains("Input surfaces ignored. Number of input surfaces is not equal to number of input grids. Surfaces will be created from grid.",
                Messages(c, GH_RuntimeMessageLevel.Warning));

            // Y at each origin's path and index goes to the same index in the next row; the last
            // row repeats the one before with AddEnds on, and is left out with AddEnds off.
            var fan = new[] { 1.0, 1.5, 2.0 }.Select((dx, r) => new[] { 0, dx, 2 * dx }.Select(x => new Point3d(x, r, 5)).ToArray()).ToArray();
            // Row r has x = 0, dx, 2dx with dx = 1, 1.5, 2. From row 0 to row 1 the k-th point
            // moves 0.5·k in x and 1 in y; rows 1 to 2 give the same, so every branch must equal
            // y.
            var y = new[] { new Vector3d(0, 1, 0), new Vector3d(0.5, 1, 0), new Vector3d(1, 1, 0) };
            c = Run("Coordinates", T(fan));
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{0;2}" }, Paths(c, 2));
            Assert.All(Branches<Vector3d>(c, 2), r => Assert.Equal(y, r));
            c = Run("Coordinates", T(fan), null, false);
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, Paths(c, 2));
            Assert.All(Branches<Vector3d>(c, 2), r => Assert.Equal(y.Take(2), r));

            // Two grids and one surface: the surface is replaced by one per grid, and each grid's
            // last row gets its column vectors too.
            var two = new Tree();
            for (int g = 0; g < 2; g++)
                for (int r = 0; r < 3; r++)
                    two.Add(new GH_Path(g, r), Grid(3, 3, 1, g)[r]);
            var surface = NurbsSurface.CreateFromCorners(new Point3d(0, 0, 5), new Point3d(1, 0, 5), new Point3d(1, 1, 5), new Point3d(0, 1, 5));
            // A count mismatch (one surface, two grids) makes the job build a surface per grid.
            c = Run("Coordinates", two, new[] { surface });
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{0;2}", "{1;0}", "{1;1}", "{1;2}" }, Paths(c, 2));
            // Branch 5 is {1;2}, the second grid's last row, so this checks that the second grid's
            // origins come through.
            Assert.Equal(new Point3d(2, 2, 1), Branches<Point3d>(c, 0)[5][2]);
        }

        [Fact]
        public void WeightAttractionCrowdsPointsAtHighWeights()
        {
            // Weight 1 only at row 2, column 2; every other weight is 0.
            double[][] spike = Enumerable.Range(0, 5).Select(r => Enumerable.Range(0, 5).Select(k => r == 2 && k == 2 ? 1.0 : 0.0).ToArray()).ToArray();
            var rows = Branches<Point3d>(Run("Weight Attraction", T(G55), Tw(spike), 1.0), 0);
            // Row 2 spacing follows 1/(1 + w): segments 1, 2/3, 2/3, 1 scaled to the row's length 4.
            Near(new Point3d(1.2, 2, 0), rows[2][1], 1e-6);
            Near(new Point3d(2.8, 2, 0), rows[2][3], 1e-6);
            Near(new Point3d(2, 1.2, 0), rows[1][2], 1e-6);
            // Row 1 and column 1 hold only zero weights, so this point stays.
            Near(G55[1][1], rows[1][1]);
            // A negative magnitude flips the pull, so the neighbour of the spike moves away from
            // it, to the left.
            var away = Branches<Point3d>(Run("Weight Attraction", T(G55), Tw(spike), -1.0), 0);
            Assert.True(away[2][1].X < 1 - 0.1);

            // Equal weights give equal segment factors, so the spacing is unchanged even at
            // magnitude 3.
            var flat = spike.Select(r => r.Select(_ => 0.5).ToArray()).ToArray();
            Assert.Equal(G55, Branches<Point3d>(Run("Weight Attraction", T(G55), Tw(flat), 3.0), 0));

            // Four weight rows for five grid rows.
            var shortWeights = Run("Weight Attraction", T(G55), Tw(spike.Take(4).ToArray()), 1.0);
            Assert.Contains("Unable to shuffle grid.", Messages(shortWeights, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void GaussianCurvatureDrawsPointsToTheDomeTop()
        {
            // The dome is z = 1 - 0.5(x² + y²). Its curvature peaks at the centre point [3][3],
            // where x = y = 0, and falls towards the corners.
            var dome = Lifted(7, 7, (x, y) => 1 - 0.5 * (x * x + y * y));
            var c = Run("Gaussian Curvature", T(dome), null, 1.0);
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(1.0, Weights(c)[3][3], 6);
            Assert.True(Weights(c)[0][0] < 0.5);
            InUnitRange(c);
            // Point [3][1] sits at x = -2/3; it must move right towards the centre, and [1][3]
            // must move up in y.
            Assert.True(rows[3][1].X > dome[3][1].X + 0.01);
            Assert.True(rows[1][3].Y > dome[1][3].Y + 0.01);
            // Row 3 is at y = 0, so a moved point still on the dome has z = 1 - 0.5x². Points
            // slide along the surface.
            Assert.Equal(1 - 0.5 * rows[3][1].X * rows[3][1].X, rows[3][1].Z, 3);

            // A flat grid has no curvature: zero weights, nothing moves.
            var flat = Run("Gaussian Curvature", T(G55), null, 1.0);
            Assert.Equal(G55, Branches<Point3d>(flat, 0));
            Assert.All(Weights(flat).SelectMany(w => w), w => Assert.Equal(0.0, w));

            // A given surface: a hole in the grid stays in place, with weight 0.
            var holed = dome.Select(r => r.ToArray()).ToArray();
            // The rows are copied so the intact dome can still build the surface below; the hole
            // is at x = y = -1/3.
            holed[2][2] = Point3d.Unset;
            // With the surface given, curvature comes from it rather than from the holed grid. The
            // hole raises no warning and stays Unset with weight 0, while other points still move.
            var srf = Branches<Surface>(Run("Surface from Grid", T(dome), true), 0).Single().Single();
            var h = Run("Gaussian Curvature", T(holed), new[] { srf }, 1.0);
            Assert.Empty(Messages(h, GH_RuntimeMessageLevel.Warning));
            Assert.False(Branches<Point3d>(h, 0)[2][2].IsValid);
            Assert.Equal(0.0, Weights(h)[2][2]);
            Assert.True(Branches<Point3d>(h, 0)[3][1].X > dome[3][1].X + 0.01);
        }

        [Fact]
        public void MeanCurvatureWithNegativeMagnitudePushesPointsAway()
        {
            // The middle column c = 3 is at x = 0. The bend of z = x² falls off away from it, to
            // 1/5^1.5 ≈ 0.09 at x = ±1.
            var trough = Lifted(5, 7, (x, y) => x * x);   // bent most at x = 0, along the middle column
            var c = Run("Mean Curvature", T(trough), null, -1.0);
            var rows = Branches<Point3d>(c, 0);
            Assert.Equal(1.0, Weights(c)[2][3], 6);
            Assert.True(Weights(c)[2][0] < 0.2);
            InUnitRange(c);
            // Pushed away from the middle: column 2 (x = -1/3) moves left, column 4 moves right,
            // and column 3 stays by symmetry.
            Assert.True(rows[2][2].X < trough[2][2].X - 0.01);
            Assert.True(rows[2][4].X > trough[2][4].X + 0.01);
            Assert.Equal(trough[2][3].X, rows[2][3].X, 9);
        }

        [Fact]
        public void PointAttractionPullsOrPushesAroundTheAttractor()
        {
            // The attractor coincides with the centre point [2][2], which gets weight 1 and stays
            // put. The corner [0][0], the farthest point, gets weight 0.
            var att = new[] { new Point3d(2, 2, 0) };
            var pull = Run("Point Attraction", T(G55), att, 1.0);
            var rows = Branches<Point3d>(pull, 0);
            // Pulled towards the attractor but not past it.
            Assert.True(rows[2][1].X > 1.05 && rows[2][1].X < 2);
            Assert.True(rows[1][1].X > 1.01 && rows[1][1].Y > 1.01);
            Near(G55[2][2], rows[2][2], 1e-9);
            Assert.Equal(1.0, Weights(pull)[2][2], 12);
            Assert.Equal(0.0, Weights(pull)[0][0], 12);
            InUnitRange(pull);

            var push = Branches<Point3d>(Run("Point Attraction", T(G55), att, -1.0), 0);
            Assert.True(push[2][1].X < 0.95);
            Assert.Equal(G55, Branches<Point3d>(Run("Point Attraction", T(G55), att, 0.0), 0));

            // No surface through a grid with a hole: weights by distance alone, 0 at the hole.
            var holed = new[] { new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), Point3d.Unset }, new[] { new Point3d(4, 0, 0), new Point3d(5, 0, 0), new Point3d(9, 0, 0) } };
            // The distances to the nearer attractor are 1, 3, 5, 6 and 2 for x = 0, 2, 4, 5, 9.
            // With the smallest 1 and the largest 6, the weight 1 - (d - 1)/5 gives 1, 0.6, 0.2,
            // 0, 0.8, and the hole gets 0.
            var flat = Run("Point Attraction", T(holed), new[] { new Point3d(-1, 0, 0), new Point3d(11, 0, 0) }, 1.0);
            Assert.Equal(new[] { 1, 0.6, 0, 0.2, 0, 0.8 }, Weights(flat).SelectMany(w => w).Select(w => Math.Round(w, 12)));
            // An Unset attractor, and a grid holding only a hole, each leave no weights to
            // compute.
            foreach (var bad in new[] { Run("Point Attraction", T(holed), new[] { Point3d.Unset }, 1.0), Run("Point Attraction", T(new[] { new[] { Point3d.Unset } }), att, 1.0) })
                Assert.Contains("Unable to calculate weights.", Messages(bad, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void CurveAttractionDrawsColumnsToTheCurve()
        {
            // A vertical line through column 2, at x = 2.
            var line = new[] { new LineCurve(new Point3d(2, 0, 0), new Point3d(2, 4, 0)) };
            var c = Run("Curve Attraction", T(G55), line, 1.0);
            var rows = Branches<Point3d>(c, 0);
            // In each row, columns 1 and 3 move towards the line, column 2 stays on it, and Y is
            // unchanged, so points move only along their row.
            Assert.All(rows, r =>
            {
                Assert.True(r[1].X > 1.05);
                Assert.True(r[3].X < 2.95);
                Assert.Equal(2.0, r[2].X, 9);
                Assert.Equal(r[0].Y, r[1].Y, 9);
            });
            // Distances 2, 1, 0, 1, 2 to the line give weights 1 - d/2.
            Assert.All(Weights(c), w => Assert.Equal(new[] { 0, 0.5, 1, 0.5, 0 }, w.Select(x => Math.Round(x, 9))));

            // A hole leaves no surface: weights only, the grid is unchanged.
            var holed = G55.Select(r => r.ToArray()).ToArray();
            // The hole replaces the point on the line in row 0. Without a surface the grid is
            // returned unmoved, and the hole's weight drops from 1 to 0.
            holed[0][2] = Point3d.Unset;
            var h = Run("Curve Attraction", T(holed), line, 1.0);
            Assert.Equal(holed[1], Branches<Point3d>(h, 0)[1]);
            Assert.Equal(new[] { 0, 0.5, 0, 0.5, 0 }, Weights(h)[0].Select(x => Math.Round(x, 9)));
        }

        [Fact]
        public void DirectionAttractionWeighsNormalsAlongTheDirection()
        {
            // The direction is straight up; it is given with length 5.
            var cyl = HalfCylinder(4, 7);
            var c = Run("Direction Attraction", T(cyl), 1.0, new Vector3d(0, 0, 5));
            // Each expected weight is 1 - angle/90° between normal and direction: the top (0°)
            // gives 1, the side (90°) gives 0, and column 2 (30° off) gives 1 - 30/90 = 2/3.
            Assert.All(Weights(c), w =>
            {
                Assert.Equal(1.0, w[3], 2);
                Assert.Equal(0.0, w[0], 1);   // the interpolated ends deviate a little from the circle
                Assert.Equal(2.0 / 3, w[2], 2);   // normal 30 degrees off the direction
            });
            var rows = Branches<Point3d>(c, 0);
            Assert.True(rows[1][2].X < cyl[1][2].X - 0.01);   // towards the top
            // A moved point stays at radius 1 in the xz plane, so it stays on the cylinder.
            Assert.Equal(1.0, new Vector3d(rows[1][2].X, 0, rows[1][2].Z).Length, 2);

            // A flat grid whose normals all stand across the direction: all weights 0, no move.
            var flat = Run("Direction Attraction", T(G55), 1.0, new Vector3d(1, 0, 0));
            Assert.All(Weights(flat), w => Assert.All(w, x => Assert.Equal(0.0, x)));
            Assert.Equal(G55, Branches<Point3d>(flat, 0));

            // Rows of 5 and 3 points; unlike the mismatched weights in Weight Attraction, this is
            // reported as an error.
            var ragged = Run("Direction Attraction", T(new[] { G55[0], G55[1].Take(3).ToArray() }), 1.0);
            Assert.Contains("Unable to shuffle grid.", Messages(ragged, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void DraftAngleAttractionWeighsWallsHighAndIgnoresTheSign()
        {
            var cyl = HalfCylinder(4, 7);
            // Against the XY plane, the top (normal along the plane's normal) weighs 0 and the
            // vertical sides weigh 1.
            var c = Run("Draft Angle Attraction", T(cyl), 1.0, Plane.WorldXY);
            Assert.All(Weights(c), w =>
            {
                Assert.Equal(0.0, w[3], 2);
                Assert.Equal(1.0, w[0], 2);
                Assert.Equal(1.0, w[6], 2);
            });
            var rows = Branches<Point3d>(c, 0);
            Assert.True(rows[1][2].X > cyl[1][2].X + 0.01);   // towards the wall at x = 1
            // Magnitude -1 must give exactly the points of +1.
            var neg = Run("Draft Angle Attraction", T(cyl), -1.0, Plane.WorldXY);
            Assert.Equal(rows, Branches<Point3d>(neg, 0));
        }

        [Fact]
        public void RandomAttractionJittersPointsWithinTheirCells()
        {
            var c = Run("Random Attraction", T(G55), 0.5);
            var rows = Branches<Point3d>(c, 0);
            // Shape kept, but at least one point moved.
            Assert.Equal(5, rows.Count);
            Assert.All(rows, r => Assert.Equal(5, r.Length));
            Assert.NotEqual(G55, rows);
            // With weights up to 1 and magnitude 0.5 on a unit grid, each offset stays within 1 ·
            // 0.5 · 0.5 = 0.25.
            for (int r = 0; r < 5; r++)
                for (int k = 0; k < 5; k++)
                {
                    Assert.InRange(rows[r][k].X - k, -0.25 - 1e-9, 0.25 + 1e-9);   // weight · M · half a cell
                    Assert.InRange(rows[r][k].Y - r, -0.25 - 1e-9, 0.25 + 1e-9);
                    // The jitter stays in the grid's plane.
                    Assert.Equal(0.0, rows[r][k].Z, 9);
                }
            InUnitRange(c);
            // Two runs on the same input give the same points.
            Assert.Equal(rows, Branches<Point3d>(Run("Random Attraction", T(G55), 0.5), 0));
            Assert.Equal(G55, Branches<Point3d>(Run("Random Attraction", T(G55), 0.0), 0));
        }
    }
}
