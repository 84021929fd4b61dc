/*
 * Runs the "Generate Borders", "Generate Faces", "Generate Flat Faces", "Pull Edges", "Iso Edges"
 * and "Short Edges" components, and Utility.CalculateProjectedEdges, and checks the shape of their
 * output. Curved inputs come from the extruded Cylinder fixture and a 3x3 grid sampled on it.
 * OffSurface, Samples and MaxOff measure how far a curve or face strays from that surface. Results
 * within 1e-3 count as lying on the surface, while straight chords or bilinear patches must stray
 * by more than 0.01. Edges feeds lines and a brep to a component and flattens its first output
 * into one array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>Borders, faces and flat faces of cells, and linear edges laid on a surface.</summary>
    public class PanelFaceEdgeTests
    {
        /// <summary>
        /// A quarter-cylinder-like extrusion along x (length 6): u along x (degree 1, [0,1]), v
        /// around a radius-5 arc of control points (degree 3, [0,2]).
        /// </summary>
        private static NurbsSurface Cylinder()
        {
            // Points are added u-major: i picks x = 0 or 6, and j steps the angle by π/8 from 0 to
            // π/2, giving 2 x 5 control points.
            var pts = new List<Point3d>();
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 5; j++)
                    pts.Add(new Point3d(6 * i, 5 * Math.Cos(Math.PI / 8 * j), 5 * Math.Sin(Math.PI / 8 * j)));
            // The 2 and 5 point counts must match the u-major loop order above. Degree 1 in u
            // keeps x linear in u (x = 6u), which later expected values rely on.
            return NurbsSurface.CreateFromPoints(pts, 2, 5, 1, 3);
        }

        /// <summary>3x3 surface points: row r at v = 0.25 + 0.5r, column c at u = 0.1 + 0.4c.</summary>
        private static Point3d[][] SurfaceGrid(Surface s) =>
            Enumerable.Range(0, 3).Select(r => Enumerable.Range(0, 3)
                .Select(c => s.PointAt(0.1 + 0.4 * c, 0.25 + 0.5 * r)).ToArray()).ToArray();

        /// <summary>
        /// Asserting that ClosestPoint succeeded makes a failed projection fail the test instead of
        /// returning a distance from unset parameters.
        /// </summary>
        private static double OffSurface(Surface s, Point3d p)
        {
            Assert.True(s.ClosestPoint(p, out double u, out double v));
            return s.PointAt(u, v).DistanceTo(p);
        }

        /// <summary>
        /// Parameters are evenly spaced and include both ends, so n = 40 gives 41 points. They are
        /// even in parameter, not in arc length.
        /// </summary>
        private static IEnumerable<Point3d> Samples(Curve c, int n = 40) =>
            Enumerable.Range(0, n + 1).Select(i => c.PointAt(c.Domain.T0 + (c.Domain.T1 - c.Domain.T0) * i / n));

        /// <summary>
        /// Samples an (n+1) x (n+1) parameter grid over both domains, corners included; the default
        /// n = 6 gives 49 points.
        /// </summary>
        private static IEnumerable<Point3d> Samples(Surface f, int n = 6) =>
            from i in Enumerable.Range(0, n + 1)
            from j in Enumerable.Range(0, n + 1)
            select f.PointAt(f.Domain(0).T0 + f.Domain(0).Length * i / n, f.Domain(1).T0 + f.Domain(1).Length * j / n);

        /// <summary>
        /// LINQ Max throws on an empty sequence, so callers always pass at least one sample.
        /// </summary>
        private static double MaxOff(Surface s, IEnumerable<Point3d> pts) => pts.Max(p => OffSurface(s, p));

        /// <summary>
        /// Both end checks use a 1e-3 tolerance, because surface-following curves only reach their
        /// corners to fitting accuracy.
        /// </summary>
        private static void StartsAndEnds(Curve c, Point3d from, Point3d to)
        {
            Near(from, c.PointAtStart, 1e-3);
            Near(to, c.PointAtEnd, 1e-3);
        }

        /// <summary>
        /// Lines go in as the first input and the brep as the second. Branch order from output 0 is
        /// kept, so index k is the edge from the k-th line.
        /// </summary>
        private static Curve[] Edges(string component, Brep brep, params Line[] lines) =>
            Branches<Curve>(Run(component, lines, brep), 0).SelectMany(b => b).ToArray();

        [Fact]
        public void GenerateBordersGivesOneClosedBorderPerCell()
        {
            // Shape 0 gives straight borders through the corners; no surface is passed.
            var flat = Run("Generate Borders", T(Grid(3, 3)), 0);
            Assert.Equal(new[] { "{0;1}", "{0;2}" }, Paths(flat, 0));
            var squares = Branches<Curve>(flat, 0).SelectMany(b => b).ToList();
            Assert.Equal(4, squares.Count);
            // Each border is a closed unit square, so its length is 4.
            Assert.All(squares, c => { Assert.True(c.IsClosed); Assert.Equal(4, c.GetLength(), 1e-9); });
            Near(new Point3d(1, 1, 0), squares[3].PointAtStart);
            // Parameter 1 landing on the second corner shows the last cell's border runs (1,1) to
            // (2,1) first, one parameter unit per side.
            Near(new Point3d(2, 1, 0), squares[3].PointAt(1));

            var s = Cylinder();
            var g = SurfaceGrid(s);
            var straight = Branches<Curve>(Run("Generate Borders", T(g), 0), 0).SelectMany(b => b).ToList();
            // This baseline shows straight borders leave the cylinder, so the shape 1-3 checks
            // below are not satisfied trivially.
            Assert.True(MaxOff(s, Samples(straight[0])) > 0.01);
            var lengths = new List<double>();
            for (int shape = 1; shape <= 3; shape++)
            {
                var borders = Branches<Curve>(Run("Generate Borders", T(g), shape, s.ToBrep()), 0).SelectMany(b => b).ToList();
                Assert.Equal(4, borders.Count);
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(borders[i].IsClosed);
                    // i / 2 and i % 2 map cell i to its lower-left grid point; for example, i = 3
                    // gives g[1][1].
                    Near(g[i / 2][i % 2], borders[i].PointAtStart, 1e-3);
                    Assert.True(MaxOff(s, Samples(borders[i])) <= 1e-3);
                    // A border that follows the bend must be longer than its straight counterpart
                    // by a clear margin, 0.005.
                    Assert.True(borders[i].GetLength() > straight[i].GetLength() + 0.005);
                }
                // Only cell 0's length is kept per shape, so the three shapes can be compared
                // below.
                lengths.Add(borders[0].GetLength());
            }
            // On an extrusion, pulled and shortest edges between iso-aligned corners are the
            // iso-curves.
            Assert.All(lengths, l => Assert.Equal(lengths[1], l, 1e-3));

            var holed = Grid(3, 3);
            // Only the cell that uses corner [0][0] loses its border, so three of the four remain.
            holed[0][0] = Point3d.Unset;
            Assert.Equal(3, Branches<Curve>(Run("Generate Borders", T(holed), 0), 0).Sum(b => b.Length));
        }

        [Fact]
        public void GenerateBordersWithoutAMatchingSurfaceUseTheSurfaceThroughTheGrid()
        {
            // A saddle grid: without a surface (or with a surface count other than the grid count)
            // shapes 1-3 lay the borders on the surface interpolated through the grid.
            var g = Enumerable.Range(0, 3).Select(r => Enumerable.Range(0, 3)
                .Select(c => new Point3d(2 * c, 2 * r, 0.3 * (c - 1) * (c - 1) - 0.2 * (r - 1) * (r - 1))).ToArray()).ToArray();
            // This is the reference the rebuilt borders must lie on within 1e-3.
            var s = Utility.SurfaceFromGrid(g.ToList(), true);
            var straight = Branches<Curve>(Run("Generate Borders", T(g), 0), 0).SelectMany(b => b).ToList();
            // The saddle bends every straight border off the interpolated surface, which gives the
            // contrast for the shapes below.
            Assert.All(straight, c => Assert.True(MaxOff(s, Samples(c)) > 0.01));
            // A flat square at z = 9, well away from the grid; its borders would be clearly
            // different if it were used.
            var far = NurbsSurface.CreateFromCorners(new Point3d(0, 0, 9), new Point3d(4, 0, 9), new Point3d(4, 4, 9), new Point3d(0, 4, 9)).ToBrep();
            for (int shape = 1; shape <= 3; shape++)
            {
                var rebuilt = Run("Generate Borders", T(g), shape);
                // A missing surface is not a mismatch, so no warning is expected here.
                Assert.Empty(Messages(rebuilt, GH_RuntimeMessageLevel.Warning));
                var borders = Branches<Curve>(rebuilt, 0).SelectMany(b => b).ToList();
                Assert.Equal(4, borders.Count);
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(borders[i].IsClosed);
                    Near(g[i / 2][i % 2], borders[i].PointAtStart, 1e-3);
                    Assert.True(MaxOff(s, Samples(borders[i])) <= 1e-3);
                }
                // Two surfaces for one grid are ignored, with a warning: the same borders.
                var ignored = Run("Generate Borders", T(g), shape, new[] { far, far });
                Assert.Contains("Input surfaces ignored. Number of input surfaces is not equal to number of input grids. " +
                    "Surfaces will be created from grid.", Messages(ignored, GH_RuntimeMessageLevel.Warning));
                var again = Branches<Curve>(ignored, 0).SelectMany(b => b).ToList();
                Assert.Equal(4, again.Count);
                // Matching to 1e-9 at every sample shows that the two ignored surfaces had no
                // effect on the result.
                for (int i = 0; i < 4; i++)
                    Assert.All(Samples(again[i]).Zip(Samples(borders[i]), (a, b) => a.DistanceTo(b)), d => Assert.True(d <= 1e-9));
            }
        }

        [Fact]
        public void GenerateFacesSpansCellsOrFollowsTheSurface()
        {
            var flat = Run("Generate Faces", T(Grid(3, 3)), 0);
            Assert.Equal(new[] { "{0;1}", "{0;2}" }, Paths(flat, 0));
            var squares = Branches<Brep>(flat, 0).SelectMany(b => b).Select(b => b.Faces[0]).ToList();
            Assert.Equal(4, squares.Count);
            var last = squares[3];
            // The face's minimum domain corner is (1,1) and its maximum is (2,2), so its u and v
            // directions follow the grid's x and y.
            Near(new Point3d(1, 1, 0), last.PointAt(last.Domain(0).T0, last.Domain(1).T0));
            Near(new Point3d(2, 2, 0), last.PointAt(last.Domain(0).T1, last.Domain(1).T1));

            var s = Cylinder();
            var g = SurfaceGrid(s);
            // Shape 0 spans the four corners directly, and the resulting patch leaves the
            // cylinder.
            var bilinear = Branches<Brep>(Run("Generate Faces", T(g), 0), 0)[0][0].Faces[0];
            Assert.True(MaxOff(s, Samples(bilinear)) > 0.01);
            for (int shape = 1; shape <= 3; shape++)
            {
                var faces = Branches<Brep>(Run("Generate Faces", T(g), shape, s.ToBrep()), 0).SelectMany(b => b).Select(b => b.Faces[0]).ToList();
                Assert.Equal(4, faces.Count);
                for (int i = 0; i < 4; i++)
                {
                    Assert.True(MaxOff(s, Samples(faces[i])) <= 1e-3);
                    var f = faces[i];
                    var corners = new[] { f.PointAt(f.Domain(0).T0, f.Domain(1).T0), f.PointAt(f.Domain(0).T1, f.Domain(1).T1) };
                    Near(g[i / 2][i % 2], corners[0], 1e-3);
                    // Diagonal domain corners reach g[r][c] and g[r+1][c+1]; for i = 1 that is
                    // g[0][1] and g[1][2].
                    Near(g[i / 2 + 1][i % 2 + 1], corners[1], 1e-3);
                }
            }

            // Corners that do not lie on iso-lines: the face still stays on the surface and
            // reaches the corners.
            var skew = new[] { new[] { s.PointAt(0.1, 0.2), s.PointAt(0.5, 0.5) }, new[] { s.PointAt(0.2, 1.1), s.PointAt(0.7, 1.3) } };
            var patch = Branches<Brep>(Run("Generate Faces", T(skew), 1, s.ToBrep()), 0)[0][0].Faces[0];
            // Denser sampling (n = 10, 121 points) covers the skewed patch more fully.
            Assert.True(MaxOff(s, Samples(patch, 10)) <= 1e-3);
            Near(skew[1][1], patch.PointAt(patch.Domain(0).T1, patch.Domain(1).T1), 1e-3);
        }

        [Fact]
        public void GenerateFlatFacesFitsPlanesAndReportsDeviation()
        {
            var plane = Run("Generate Flat Faces", T(Grid(3, 3)), 0);
            Assert.Equal(4, Branches<Brep>(plane, 0).Sum(b => b.Length));
            // Output 1 holds one deviation per face, and every corner of a planar grid lies in its
            // fitted plane.
            Assert.All(Branches<double>(plane, 1).SelectMany(b => b), d => Assert.Equal(0, d, 1e-9));

            // Saddle cell z = (x-1)(y-1): corners (0,0,1), (1,0,0), (1,1,0), (0,1,0).
            var saddle = new[] { new[] { new Point3d(0, 0, 1), new Point3d(1, 0, 0) }, new[] { new Point3d(0, 1, 0), new Point3d(1, 1, 0) } };
            // The bilinear surface through corner z values 1, 0, 0, 0 is exactly z = (x-1)(y-1),
            // so the base matches the saddle.
            var baseBrep = NurbsSurface.CreateFromCorners(saddle[0][0], saddle[0][1], saddle[1][1], saddle[1][0]).ToBrep();
            // Runs flat-face method m with an optional base brep and returns the single deviation
            // in output 1.
            double Dev(int m, Brep b) => Branches<double>(Run("Generate Flat Faces", T(saddle), m, b), 1)[0].Single();
            Assert.Equal(0.262855, Dev(0, null), 1e-5);       // least-squares plane, corners from it
            Assert.Equal(0.213165, Dev(0, baseBrep), 1e-5);   // the same face, from the base
            // Plane z = 0 through corners 2, 3, 4: (0,0,0) is farthest from the base z = (x-1)(y-1),
            // nearest at x = y = t with t = (1-t)^3.
            Assert.Equal(0.646984, Dev(1, baseBrep), 1e-5);
            Assert.Equal(0.439850, Dev(2, baseBrep), 1e-5);   // plane through corners 3, 4, 1
            var face = Branches<Brep>(Run("Generate Flat Faces", T(saddle), 1, baseBrep), 0)[0].Single().Faces[0];
            // Method 1 moves the first corner from (0,0,1) down to (0,0,0) on the plane z = 0.
            Near(new Point3d(0, 0, 0), face.PointAt(face.Domain(0).T0, face.Domain(1).T0));
            Assert.All(Samples(face), p => Assert.Equal(0, p.Z, 1e-9));
        }

        [Fact]
        public void PullEdgesLaysChordsOntoTheSurface()
        {
            var s = Cylinder();
            // Because x = 6u, a is at x = 3 (v = 0) and b is at x = 5.5 (v = 1).
            Point3d a = s.PointAt(0.5, 0), b = s.PointAt(5.5 / 6, 1);
            var pulled = Edges("Pull Edges", s.ToBrep(), new Line(a, b)).Single();
            StartsAndEnds(pulled, a, b);
            Assert.True(MaxOff(s, Samples(pulled)) <= 1e-3);
            // Each point is the closest surface point of the chord point at the same x: the
            // offset between them runs along the surface normal.
            foreach (var p in Samples(pulled))
            {
                // Pulling keeps x on an extrusion along x, so x gives the chord parameter. For
                // example, p.X = 4.25 gives t = 0.5, the chord's midpoint.
                var c = new Line(a, b).PointAt((p.X - a.X) / (b.X - a.X));
                // Near the ends the offset is too short for its direction to be meaningful, so
                // those samples are skipped.
                if (c.DistanceTo(p) < 0.05) continue;
                s.ClosestPoint(p, out double u, out double v);
                var off = c - p;
                // A cross product below 1% of the offset length means the offset is parallel to
                // the normal.
                Assert.True(Vector3d.CrossProduct(off, s.NormalAt(u, v)).Length <= 0.01 * off.Length);
            }

            // A zero-length line cannot be pulled, so a warning is expected instead of a curve.
            var bad = Run("Pull Edges", new[] { new Line(a, a) }, s.ToBrep());
            Assert.Contains("Failed to pull curves.", Messages(bad, GH_RuntimeMessageLevel.Warning));
            // A line wholly beyond one corner of the surface pulls onto that corner: no curve.
            var corner = s.PointAt(0, 0);
            bad = Run("Pull Edges", new[] { new Line(corner + new Vector3d(-5, -5, -5), corner + new Vector3d(-6, -5, -5)) }, s.ToBrep());
            Assert.Contains("Failed to pull curves.", Messages(bad, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void IsoEdgesFollowIsoCurvesBetweenTheEnds()
        {
            var s = Cylinder();
            // a and c share u = 0.5, a and d share v = 0, and a and e share neither.
            Point3d a = s.PointAt(0.5, 0), c = s.PointAt(0.5, 1), d = s.PointAt(0.9, 0), e = s.PointAt(0.9, 1.5);
            var iso = Edges("Iso Edges", s.ToBrep(), new Line(a, c), new Line(a, d), new Line(a, e));
            Assert.Equal(3, iso.Length);
            StartsAndEnds(iso[0], a, c);
            // The iso-curve at u = 0.5 keeps x = 6 · 0.5 = 3 throughout.
            Assert.All(Samples(iso[0]), p => Assert.Equal(3.0, p.X, 1e-9));
            Assert.True(MaxOff(s, Samples(iso[0])) <= 1e-9);
            Assert.Equal(3.8207, iso[0].GetLength(), 1e-3);   // the arc from v = 0 to v = 1
            // Along v = 0 the surface is linear in u, so the edge is 6 · (0.9 - 0.5) = 2.4 long.
            StartsAndEnds(iso[1], a, d);
            Assert.Equal(2.4, iso[1].GetLength(), 1e-9);      // straight along the extrusion
            // Ends on no common iso-line: the straight segment in (u,v), on the surface.
            StartsAndEnds(iso[2], a, e);
            Assert.True(MaxOff(s, Samples(iso[2])) <= 1e-3);
            // The (u,v)-straight path bends with the surface, so it is longer than the spatial
            // chord by more than 0.05.
            Assert.True(iso[2].GetLength() > e.DistanceTo(a) + 0.05);
        }

        [Fact]
        public void ShortEdgesFindTheShortestPathOnTheSurface()
        {
            var s = Cylinder();
            // From a to b the run along x is 5.5 - 3 = 2.5, and c sits above a at v = 1, giving
            // the arc to compare with.
            Point3d a = s.PointAt(0.5, 0), b = s.PointAt(5.5 / 6, 1), c = s.PointAt(0.5, 1);
            var brep = s.ToBrep();
            var path = Edges("Short Edges", brep, new Line(a, b)).Single();
            StartsAndEnds(path, a, b);
            Assert.True(MaxOff(s, Samples(path)) <= 1e-3);
            // The surface unrolls to a plane: the geodesic is the hypotenuse of the arc length
            // and the run along x.
            double arc = Edges("Iso Edges", brep, new Line(a, c)).Single().GetLength();
            // With the arc about 3.8207, the expected length is √(3.8207² + 2.5²), about 4.566.
            Assert.Equal(Math.Sqrt(arc * arc + 2.5 * 2.5), path.GetLength(), 1e-3);
            // The shortest path must beat the (u,v)-straight edge between the same ends.
            Assert.True(path.GetLength() < Edges("Iso Edges", brep, new Line(a, b)).Single().GetLength() - 0.01);
        }

        [Fact]
        public void ProjectedEdgesMeetTheSurfaceAlongTheDirection()
        {
            var s = Cylinder();
            // The line lies at z = 10 above the surface and is projected straight down.
            var line = new Line(new Point3d(1, 1, 10), new Point3d(5, 3, 10));
            var curves = Utility.CalculateProjectedEdges(s.ToBrep(), new[] { line }, -Vector3d.ZAxis);
            var proj = curves.Single();
            Assert.True(MaxOff(s, Samples(proj)) <= 1e-3);
            // The projection keeps the line's plan, whose slope is (3 - 1) / (5 - 1) = 0.5, so y =
            // 1 + (x - 1) / 2.
            Assert.All(Samples(proj), p => Assert.Equal(p.Y, 1 + (p.X - 1) / 2, 1e-3));
            Near(new Point3d(1, 1, proj.PointAtStart.Z), proj.PointAtStart, 1e-3);
            // The start keeps x = 1 and y = 1 and drops onto the upper part of the surface.
            Assert.True(proj.PointAtStart.Z > 4);

            // A line at y 6 to 7 lies past y = 5, the furthest control point, so it misses and the
            // result is an empty list.
            Assert.Empty(Utility.CalculateProjectedEdges(s.ToBrep(), new[] { new Line(new Point3d(1, 6, 10), new Point3d(5, 7, 10)) }, -Vector3d.ZAxis));

            // Lines leaving the surface x = 6u, y = 4v, z = 4v(1-v) end on its edge, also when it is
            // narrower than a sixteenth of the line.
            var arch = NurbsSurface.CreateFromPoints(from i in Enumerable.Range(0, 3) from j in Enumerable.Range(0, 3)
                                                     select new Point3d(3 * i, 2 * j, j == 1 ? 2 : 0), 3, 3, 2, 2).ToBrep();
            // The line leaves the surface at x = 6, where y = 2 + 0.5 · 3/5 = 2.3 and v = 0.575.
            // That gives z = 4 · 0.575 · 0.425 = 0.9775.
            var off = Utility.CalculateProjectedEdges(arch, new[] { new Line(new Point3d(3, 2, 10), new Point3d(8, 2.5, 10)) }, -Vector3d.ZAxis);
            Near(new Point3d(6, 2.3, 0.9775), off.Single().PointAtEnd, 1e-3);
            foreach (double x in new[] { 23.0, 1000 })
            {
                var across = Utility.CalculateProjectedEdges(arch, new[] { new Line(new Point3d(-9, 2, 10), new Point3d(x, 2, 10)) }, -Vector3d.ZAxis);
                // At y = 2, v = 0.5 and z = 4 · 0.5 · 0.5 = 1, so the projected edge runs from x =
                // 0 to x = 6.
                StartsAndEnds(across.Single(), new Point3d(0, 2, 1), new Point3d(6, 2, 1));
            }
        }
    }
}
