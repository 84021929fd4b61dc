/*
 * Runs the curve division jobs and the curve-intersection grid job through the test host. The
 * inputs are straight lines, an L-shaped polyline and a few control-point curves whose lengths and
 * crossings can be worked out by hand. Each test compares output 0 (one branch of points, or one
 * row per first-direction curve) with expected coordinates and reads the single error message left
 * by bad input.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The curve division jobs and the grid from intersecting curves, run through the host.</summary>
    public class CurveJobTests
    {
        private static Point3d P(double x, double y) => new Point3d(x, y, 0);

        /// <summary>An L of length 8: 4 along x, then 4 up y.</summary>
        private static Curve Ell() => new PolylineCurve(new[] { P(0, 0), P(4, 0), P(4, 4) });

        private static Curve Line10() => new LineCurve(P(0, 0), P(10, 0));

        /// <summary>A straight curve of length 10 whose parameter is not proportional to length.</summary>
        private static Curve Uneven() => new PolylineCurve(new[] { P(0, 0), P(1, 0), P(10, 0) });

        /// <summary>
        /// Expects exactly one branch.
        /// </summary>
        private static Point3d[] Points(GH_Component c) => Branches<Point3d>(c, 0).Single();

        /// <summary>
        /// X values are rounded to 9 decimals so they can be compared exactly.
        /// </summary>
        private static double[] Xs(GH_Component c) => Points(c).Select(p => Math.Round(p.X, 9)).ToArray();

        /// <summary>
        /// Checks the counts first, so a missing or extra point fails before the pointwise checks.
        /// </summary>
        private static void Near(Point3d[] expected, Point3d[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++) Host.Near(expected[i], actual[i]);
        }

        /// <summary>
        /// Fails unless there is exactly one error message.
        /// </summary>
        private static string Error(GH_Component c) => Messages(c, GH_RuntimeMessageLevel.Error).Single();

        [Fact]
        public void DivideLengthStepsAlongTheCurveFromItsStart()
        {
            // Arc lengths 0, 3 and 6 along the L of length 8 land on (0,0), (3,0) and (4,2); a
            // step to 9 would pass the end.
            Near(new[] { P(0, 0), P(3, 0), P(4, 2) }, Points(Run("Divide Length", Ell(), 3.0)));
        }

        [Fact]
        public void DivideLengthRoundsTheSpanCountUpOrDown()
        {
            // Length 10 over step 3 is 3.33 spans: rounding up gives 4 spans of 2.5, rounding down
            // gives 3 spans of 10/3.
            Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, Xs(Run("Divide Length", Line10(), 3.0, true, false)));
            Assert.Equal(new[] { 0, Math.Round(10 / 3.0, 9), Math.Round(20 / 3.0, 9), 10 },
                Xs(Run("Divide Length", Line10(), 3.0, false, true)));
            // A span count within tolerance of a whole number is not rounded up past it.
            Assert.Equal(4, Points(Run("Divide Length", Line10(), 3.3332, true, false)).Length);

            // Both flags set: steps of exactly 3 from the start, ending at 9.
            var both = Run("Divide Length", Line10(), 3.0, true, true);
            Assert.Equal("Can not round up and down at the same time. No rounding is applied", Error(both));
            Assert.Equal(new[] { 0.0, 3, 6, 9 }, Xs(both));

            // A step longer than the curve rounds down to zero spans.
            var none = Run("Divide Length", Line10(), 12.0, false, true);
            Assert.Equal("No divide points found", Error(none));
            Assert.Empty(Out(none, 0));
        }

        [Fact]
        public void DivideLengthWithReferenceRunsBothWaysFromTheReference()
        {
            // The reference projects to x = 5, and steps of 3 run both ways from there. Without a
            // reference they start at the curve start.
            Assert.Equal(new[] { 2.0, 5, 8 }, Xs(Run("Divide Length with Reference", Line10(), 3.0, P(5, 1))));
            Assert.Equal(new[] { 0.0, 3, 6, 9 }, Xs(Run("Divide Length with Reference", Line10(), 3.0)));
            // The reference's closest point on the L is the corner (4,0), at length 4; steps of 3
            // reach lengths 1 and 7.
            Near(new[] { P(1, 0), P(4, 0), P(4, 3) }, Points(Run("Divide Length with Reference", Ell(), 3.0, P(5, -1))));
            Assert.Equal("No divide points found", Error(Run("Divide Length with Reference", Line10(), 0.0)));
        }

        [Fact]
        public void DivideDistanceStepsByChordAndAddsTheEnd()
        {
            // A chord of 5 from (0,0) reaches (4,3) on the upright leg (a 3-4-5 triangle). The
            // next chord would pass the end, so only AddEnd adds (4,4).
            Near(new[] { P(0, 0), P(4, 3), P(4, 4) }, Points(Run("Divide Distance", Ell(), 5.0, true)));
            Near(new[] { P(0, 0), P(4, 3) }, Points(Run("Divide Distance", Ell(), 5.0, false)));
            // A last step landing on the end is not doubled by AddEnd.
            Near(new[] { P(0, 0), P(4, 0), P(4, 4) }, Points(Run("Divide Distance", Ell(), 4.0, true)));
            // A negative distance yields no points.
            Assert.Equal("No divide points found", Error(Run("Divide Distance", Ell(), -1.0, true)));
        }

        [Fact]
        public void DivideDistanceWithReferenceRunsBothWaysByChord()
        {
            // Back from (3,0) a chord of 2.5 lands at (0.5,0). Forward, 1² + y² = 2.5² gives y =
            // √5.25 on the upright leg.
            var c = Run("Divide Distance with Reference", Ell(), 2.5, P(3, 0));
            Near(new[] { P(0.5, 0), P(3, 0), P(4, Math.Sqrt(5.25)) }, Points(c));
            Assert.Equal(new[] { 0.0, 3, 6, 9 }, Xs(Run("Divide Distance with Reference", Line10(), 3.0)));
        }

        [Fact]
        public void DivideNumberSplitsTheArcLengthEvenly()
        {
            // The first segment of Uneven is 1 long and the second 9, yet the points fall at even
            // quarters of the length 10.
            Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, Xs(Run("Divide Number", Uneven(), 4)));
            // A count of 1 gives no points.
            Assert.Empty(Out(Run("Divide Number", Uneven(), 1), 0));
        }

        [Fact]
        public void DivideParameterUsesLengthOrDomainFractions()
        {
            var t = new[] { 0, 0.25, 1 };
            // Fraction 0.25 of the length is x = 2.5. Fraction 0.25 of the polyline's domain,
            // which runs over its two segments, is the middle of the first segment, x = 0.5.
            Assert.Equal(new[] { 0, 2.5, 10 }, Xs(Run("Divide Parameter", Uneven(), t, true)));
            Assert.Equal(new[] { 0, 0.5, 10 }, Xs(Run("Divide Parameter", Uneven(), t, false)));
            // Entries outside 0..1 stay at the curve ends.
            Assert.Equal(new[] { 0.0, 10 }, Xs(Run("Divide Parameter", Uneven(), new[] { -0.5, 1.5 }, true)));
        }

        [Fact]
        public void IntersectCurvesGivesOneRowPerFirstCurve()
        {
            var cu = Enumerable.Range(0, 3).Select(i => (Curve)new LineCurve(P(0, i), P(3, i))).ToArray();
            var cv = Enumerable.Range(0, 4).Select(j => (Curve)new LineCurve(P(j, 0), P(j, 2))).ToArray();
            var c = Run("Intersect Curves", cu, cv);
            // The three first-direction curves become rows {0;0;i}, each with the four crossings
            // in the order of the second-direction curves.
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}", "{0;0;2}" }, Paths(c, 0));
            var rows = Branches<Point3d>(c, 0);
            for (int i = 0; i < 3; i++)
                Near(Enumerable.Range(0, 4).Select(j => P(j, i)).ToArray(), rows[i]);
        }

        [Fact]
        public void IntersectCurvesFindsCurvedCrossingsAndLeavesHolesWhereCurvesMiss()
        {
            var wave = Curve.CreateControlPointCurve(new[] { P(0, 0), P(1, 2), P(2, -2), P(3, 1), P(4, 0) }, 3);
            var arch = Curve.CreateControlPointCurve(new[] { P(0, 1), P(2, 4), P(4, 1) }, 2);
            var cv = new Curve[] { new LineCurve(P(0.5, -3), P(0.5, 5)), new LineCurve(P(3.5, -3), P(3.5, 1)) };
            var rows = Branches<Point3d>(Run("Intersect Curves", new[] { wave, arch }, cv), 0);
            foreach (var (row, crv) in new[] { (rows[0], wave), (rows[1], arch) })
                for (int j = 0; j < 2; j++)
                {
                    // Holes are skipped here and checked below.
                    if (!row[j].IsValid) continue;
                    Assert.Equal(j == 0 ? 0.5 : 3.5, row[j].X, 6);
                    Assert.True(crv.ClosestPoint(row[j], out double t) && crv.PointAt(t).DistanceTo(row[j]) < 1e-6);
                }
            // The arch is above y=1 at x=3.5, where the second line ends: a hole.
            Assert.True(rows[0][1].IsValid && rows[1][0].IsValid);
            Assert.False(rows[1][1].IsValid);

            // One curve in the first direction is too few.
            var one = Run("Intersect Curves", new[] { wave }, cv);
            Assert.Equal("Need to input at least 2 curves in each direction.", Error(one));
            // Lines far to the right cross neither curve.
            var apart = new Curve[] { new LineCurve(P(9, 0), P(9, 1)), new LineCurve(P(8, 0), P(8, 1)) };
            Assert.Equal("Failed to convert Rhino list array to GH tree.", Error(Run("Intersect Curves", new[] { wave, arch }, apart)));
        }
    }
}
