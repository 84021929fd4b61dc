using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>Part 002's public calls that no component reaches, through PanelingTools.Utility, against values worked out by hand.</summary>
    public class UtilityTests
    {
        private static Point3d P(double x, double y, double z = 0) => new Point3d(x, y, z);
        private static Point3d[] R(params Point3d[] row) => row;

        /// <summary>Row by row, the grid's shape and each point within 1e-6.</summary>
        private static void Rows(Point3d[][] expected, List<Point3d[]> actual)
        {
            Assert.Equal(expected.Select(r => r.Length), actual.Select(r => r.Length));
            for (int i = 0; i < expected.Length; i++)
                for (int j = 0; j < expected[i].Length; j++)
                    Near(expected[i][j], actual[i][j], 1e-6);
        }

        private static NurbsSurface Flat(double w, double h) => NurbsSurface.CreateFromCorners(P(0, 0), P(w, 0), P(w, h), P(0, h));

        [Fact]
        public void CreatePlanarGridStepsAlongTheUnitDirections()
        {
            // v_num rows of u_num points: point (i,j) = base + 2j·(0,1,0) + 1.5i·(0,0,-1).
            var rows = Utility.CreatePlanarGrid(P(1, 2, 3), 3, 2, new Vector3d(0, 5, 0), 2, 1.5, new Vector3d(0, 0, -2));
            Assert.Equal(new[] { R(P(1, 2, 3), P(1, 4, 3), P(1, 6, 3)), R(P(1, 2, 1.5), P(1, 4, 1.5), P(1, 6, 1.5)) }, rows);
        }

        [Fact]
        public void CreateRadialGridRotatesTheFirstRowAboutTheAxis()
        {
            // Row 0 steps 1 along +x from (2,1,0); rows 1 and 2 turn it by 90° and 180° about the z axis through (1,1,0).
            var rows = Utility.CreateRadialGrid(P(1, 1), P(2, 1), new Vector3d(0, 0, 3), new Vector3d(2, 0, 0), 1, 90, 2, 3, false);
            Rows(new[] { R(P(2, 1), P(3, 1)), R(P(1, 2), P(1, 3)), R(P(0, 1), P(-1, 1)) }, rows);

            // Full circle: rows at 0, 100, 200 and 300°, whatever the row count given.
            Assert.Equal(4, Utility.CreateRadialGrid(P(1, 1), P(2, 1), Vector3d.ZAxis, Vector3d.XAxis, 1, 100, 2, 1, true).Count);
        }

        [Fact]
        public void DivideSurfaceByNumberAndDistancesRoundsTheDistanceToWholeSpans()
        {
            // u by number: 2 spans of the 4 wide side. v by distance 0.8 on the 2 high side, rounded down: 2.5 → 2 spans of 1.
            var rows = Utility.DivideSurfaceByNumberAndeDistances(Flat(4, 2), DivideMethod.Number, DivideMethod.Distance, 2, 0, 0, 0.8,
                false, true, RoundMethod.Up, RoundMethod.Down);
            Rows(new[] { R(P(0, 0), P(2, 0), P(4, 0)), R(P(0, 1), P(2, 1), P(4, 1)), R(P(0, 2), P(2, 2), P(4, 2)) }, rows);
        }

        [Fact]
        public void DivideSurfaceByChordLengthStepsBothWaysFromTheReference()
        {
            // From (u,v) = (0.5,0), i.e. (2,0): rows every 1 up to the edge at y = 3; each row every 1.5 both ways
            // from x = 2 (0.5 and 3.5), and extend takes one more step past each edge (-1 and 5).
            var rows = Utility.DivideSurfaceByChordLength(Flat(4, 3), 1.5, 1, true, 0.5, 0);
            Rows(Enumerable.Range(0, 4).Select(y => R(P(-1, y), P(0.5, y), P(2, y), P(3.5, y), P(5, y))).ToArray(), rows);
        }
    }
}
