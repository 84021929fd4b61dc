/*
 * Checks the components that map pattern geometry into grid cells, in 2D between one grid's four
 * corners and in 3D between a bottom and a top grid. Patterns come from small helpers with unit
 * extents, so a shape from 0 to 1 maps exactly onto a cell. Expected results are read from curve
 * end points and bounding boxes. The List and Mean jobs use per-column weights from Weights to
 * pick a module or blend two shapes, and the Map jobs pair patterns with cells in order. Each
 * group also includes an input that must fail with a message.
 */
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Xunit;
using static PanelingTools.Tests.Host;

namespace PanelingTools.Tests
{
    /// <summary>The morph and orient jobs (Panel 2D / Panel 3D): patterns mapped into grid cells.</summary>
    public class MorphJobTests
    {
        /// <summary>
        /// A 3 by 3 unit grid with 2 by 2 cells: cells 0 and 1 in the row from y = 0 to 1, and
        /// cells 2 and 3 in the next row.
        /// </summary>
        private static readonly Point3d[][] G33 = Grid(3, 3);

        /// <summary>
        /// A straight line in the XY plane; pattern coordinates from 0 to 1 span one cell.
        /// </summary>
        private static Curve Line(double x0, double y0, double x1, double y1) =>
            new LineCurve(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

        /// <summary>
        /// A closed square of side s whose start and end are at the origin.
        /// </summary>
        private static Curve Square(double s) => new PolylineCurve(new[]
            { new Point3d(0, 0, 0), new Point3d(s, 0, 0), new Point3d(s, s, 0), new Point3d(0, s, 0), new Point3d(0, 0, 0) });

        /// <summary>A closed quad mesh of the box [0,s]^3.</summary>
        private static Mesh Box(double s)
        {
            // Bits 0, 1 and 2 of the vertex index pick x, y and z, so vertex 6, binary 110, is (0,
            // s, s).
            var m = new Mesh();
            for (int i = 0; i < 8; i++) m.Vertices.Add(s * (i & 1), s * ((i >> 1) & 1), s * (i >> 2));
            foreach (var f in new[] { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
                                      new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } })
                m.Faces.AddFace(f[0], f[1], f[2], f[3]);
            return m;
        }

        /// <summary>A one-face brep: the unit square at height z.</summary>
        private static Brep Plate(double z) => NurbsSurface.CreateFromCorners(new Point3d(0, 0, z), new Point3d(1, 0, z),
            new Point3d(1, 1, z), new Point3d(0, 1, z)).ToBrep();

        /// <summary>Weights for a grid of the given rows: the same value per column in every row.</summary>
        private static Tree Weights(int rows, params double[] cols)
        {
            // Every row branch receives the same array of column weights; as the List and Mean
            // tests read them, a cell's weight is the mean of its corners, so columns 0 and 0.2
            // give 0.1.
            var t = new Tree();
            for (int r = 0; r < rows; r++) t.Add(new GH_Path(r), cols);
            return t;
        }

        /// <summary>
        /// Bounding box of any output geometry, computed accurately.
        /// </summary>
        private static BoundingBox Bb(object g) => ((GeometryBase)g).GetBoundingBox(true);

        /// <summary>
        /// Compares both box corners within the default tolerance of Near.
        /// </summary>
        private static void BoxIs(Point3d min, Point3d max, BoundingBox b)
        {
            Near(min, b.Min);
            Near(max, b.Max);
        }

        [Fact]
        public void Morph2DPutsThePatternInEverySelectedCell()
        {
            // With only the grid and pattern given, each of the 4 cells gets the line under path
            // {0;k}; in cell 3 it runs corner to corner from (1,1) to (2,2).
            var c = Run("Morph 2D", T(G33), new[] { Line(0, 0, 1, 1) });
            Assert.Equal(new[] { "{0;0}", "{0;1}", "{0;2}", "{0;3}" }, Paths(c, 0));
            var last = Branches<Curve>(c, 0)[3].Single();
            Near(new Point3d(1, 1, 0), last.PointAtStart);
            Near(new Point3d(2, 2, 0), last.PointAtEnd);

            // Shift_j 2: only column 0 of each strip.
            var shifted = Branches<Curve>(Run("Morph 2D", T(G33), new[] { Line(0, 0, 1, 1) }, 1, 2), 0);
            // With a shift of 2 across two cell columns, one cell per cell row remains: starts at
            // y = 0 and y = 1, both at x = 0.
            Assert.Equal(new[] { 0.0, 1.0 }, shifted.Select(b => b.Single().PointAtStart.Y));
            Assert.All(shifted, b => Assert.Equal(0.0, b.Single().PointAtStart.X));
        }

        [Fact]
        public void Morph2DFollowsAWarpedCellWithinTolerance()
        {
            // One cell whose corner (1,1) is pulled to (3,2,1): the map is bilinear, not affine.
            var warped = new[] { new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) }, new[] { new Point3d(0, 1, 0), new Point3d(3, 2, 1) } };
            var crv = Branches<Curve>(Run("Morph 2D", T(warped), new[] { Line(0, 0, 1, 1) }), 0).Single().Single();
            // The diagonal's middle goes to the mean of the corners, off its chord.
            var centre = new Point3d(1, 0.75, 0.25);
            // Corner mean: x = (0+1+0+3)/4 = 1, y = (0+0+1+2)/4 = 0.75, z = 1/4 = 0.25; the
            // morphed curve must pass within 0.001 of it.
            Assert.True(crv.ClosestPoint(centre, out double t));
            Assert.True(crv.PointAt(t).DistanceTo(centre) <= 0.001);

            // A grid with no whole cell produces nothing: the morph fails.
            var holes = new Tree { { new GH_Path(0), new object[] { new Point3d(0, 0, 0), null } }, { new GH_Path(1), G33[1].Take(2).ToArray() } };
            // Row 0 holds a null and row 1 only two points, so no cell has four corners.
            var bad = Run("Morph 2D", holes, new[] { Line(0, 0, 1, 1) });
            Assert.Contains("Failed to morph to grid.", Messages(bad, GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void Morph2DListPicksTheModuleByCellWeight()
        {
            var modules = new Tree { { new GH_Path(0), new[] { Line(0, 0.5, 1, 0.5) } }, { new GH_Path(1), new[] { Square(1) } } };
            // Module branch 0 is a horizontal line at y = 0.5 and branch 1 a unit square, chosen
            // by the column weights 0, 0.2 and 1.
            var c = Run("Morph 2D List", T(G33), Weights(3, 0, 0.2, 1), modules);
            // cells (r,0) weigh 0.1 -> module 0, cells (r,1) weigh 0.6 -> module 1
            var cvs = Branches<Curve>(c, 0).Select(b => b.Single().PointAtEnd).ToArray();
            // Cell 0 gets the line, ending at (1,0.5); cell 1 gets the square, whose end is its
            // start at that cell's corner (1,0); cell 2 gets the line one row up.
            Near(new Point3d(1, 0.5, 0), cvs[0]);
            Near(new Point3d(1, 0, 0), cvs[1]);
            Near(new Point3d(1, 1.5, 0), cvs[2]);
            BoxIs(new Point3d(1, 1, 0), new Point3d(2, 2, 0), Bb(Branches<Curve>(c, 0)[3].Single()));
        }

        [Fact]
        public void Morph2DMapGivesCurveNToCellN()
        {
            var curves = new[] { Line(0, 0, 1, 1), Square(1), Line(0, 1, 1, 0) };
            // With the last flag false the three curves fill cells 0 to 2, each under {k;0}; curve
            // 2, from (0,1) to (1,0), runs in cell 2 (y from 1 to 2) from (0,2) to (1,1).
            var c = Run("Morph 2D Map", T(G33), curves, true, false);
            Assert.Equal(new[] { "{0;0}", "{1;0}", "{2;0}" }, Paths(c, 0));
            var third = Branches<Curve>(c, 0)[2].Single();
            Near(new Point3d(0, 2, 0), third.PointAtStart);
            Near(new Point3d(1, 1, 0), third.PointAtEnd);

            // With the last flag true a fourth branch is output for cell 3, beyond the three
            // curves; its curve starts at (1,2).
            var repeat = Run("Morph 2D Map", T(G33), curves, true, true);
            var fourth = Branches<Curve>(repeat, 0)[3].Single();
            Near(new Point3d(1, 2, 0), fourth.PointAtStart);
        }

        [Fact]
        public void Morph2DMeanTweensStartToEndByCellWeight()
        {
            // The start shape is a square of side 0.25 and the end shape a unit square.
            var c = Run("Morph 2D Mean", T(G33), Weights(3, 0, 0.5, 1), new[] { Square(0.25) }, new[] { Square(1) });
            var boxes = Branches<Curve>(c, 0).Select(b => Bb(b.Single())).ToArray();
            // cell weights 0.25 and 0.75: sides 0.25 + 0.75 w
            BoxIs(new Point3d(0, 0, 0), new Point3d(0.4375, 0.4375, 0), boxes[0]);
            // 0.25 + 0.75·0.25 = 0.4375 for cell 0, and 0.25 + 0.75·0.75 = 0.8125 for cell 3,
            // whose box starts at its corner (1,1).
            BoxIs(new Point3d(1, 1, 0), new Point3d(1.8125, 1.8125, 0), boxes[3]);

            // Curves of other degrees are blended by resampling: half way between a line and a
            // cubic arch the middle point is half the arch's height.
            var arch = Curve.CreateControlPointCurve(new[] { new Point3d(0, 0, 0), new Point3d(0.25, 1, 0), new Point3d(0.75, 1, 0), new Point3d(1, 0, 0) }, 3);
            // One unit cell, so pattern and cell coordinates agree. The cubic arch is a single
            // Bézier span whose middle at t = 0.5 is x = (0 + 0.75 + 2.25 + 1)/8 = 0.5 and y = (0
            // + 3 + 3 + 0)/8 = 0.75; a weight of 0.5 halves that height to 0.375.
            var mid = Run("Morph 2D Mean", T(Grid(2, 2)), Weights(2, 0.5, 0.5), new[] { Line(0, 0, 1, 0) }, new[] { arch });
            var tween = Branches<Curve>(mid, 0).Single().Single();
            Assert.True(tween.ClosestPoint(new Point3d(0.5, 0.375, 0), out double t));
            Assert.True(tween.PointAt(t).DistanceTo(new Point3d(0.5, 0.375, 0)) <= 0.001);
        }

        [Fact]
        public void Morph3DFillsEachBoxCellWithThePattern()
        {
            // The top grid is the same 3 by 3 grid at z = 2, so each cell box is 1 by 1 by 2; each
            // pattern object gets its own branch, {0;0} for the box and {0;1} for the plate, with
            // one copy per cell.
            var c = Run("Morph 3D", T(G33), T(Grid(3, 3, 1, 2)), new GeometryBase[] { Box(1), Plate(0.5) });
            Assert.Equal(new[] { "{0;0}", "{0;1}" }, Paths(c, 0));
            var meshes = Branches<object>(c, 0)[0];
            Assert.Equal(4, meshes.OfType<Mesh>().Count());
            // The unit box fills cell 3's full height, from z 0 to 2.
            BoxIs(new Point3d(1, 1, 0), new Point3d(2, 2, 2), Bb(meshes[3]));
            var plates = Branches<object>(c, 0)[1];
            Assert.IsType<Brep>(plates[1]);
            // The plate at z = 0.5 of the unit box lands at half the cell height, z = 1, in cell
            // 1.
            BoxIs(new Point3d(1, 0, 1), new Point3d(2, 1, 1), Bb(plates[1]));
        }

        [Fact]
        public void Morph3DPullFollowsTheBoundingSurfaces()
        {
            // Bottom grid on the arch z = x(2-x)/2, top grid flat at z = 2.
            var bottom = Enumerable.Range(0, 2).Select(r => Enumerable.Range(0, 3)
                .Select(k => new Point3d(k, r, k * (2 - k) / 2.0)).ToArray()).ToArray();
            // Quadratic in u through control heights 0, 1, 0 at x = 0, 1, 2, this surface is
            // exactly z = x(2−x)/2, the arch the bottom grid points lie on.
            var arch = NurbsSurface.CreateFromPoints(new[] { new Point3d(0, 0, 0), new Point3d(0, 2, 0), new Point3d(1, 0, 1),
                new Point3d(1, 2, 1), new Point3d(2, 0, 0), new Point3d(2, 2, 0) }, 3, 2, 2, 1);
            var flat = NurbsSurface.CreateFromCorners(new Point3d(0, 0, 2), new Point3d(2, 0, 2), new Point3d(2, 2, 2), new Point3d(0, 2, 2));
            var pattern = new GeometryBase[] { new Point(new Point3d(0.5, 0.5, 0)) };
            // Without pulling, the point (0.5, 0.5, 0) at the bottom of the reference box lands on
            // the chord between corner heights 0 and 0.5, so z = 0.25.
            var plain = Run("Morph 3D", T(bottom), T(Grid(2, 3, 1, 2)), pattern, new[] { Box(1) });
            Near(new Point3d(0.5, 0.5, 0.25), (Point3d)Branches<object>(plain, 0)[0][0], 1e-9);
            // With the pull flag and the two surfaces, the point lands on the arch instead: z =
            // 0.5·1.5/2 = 0.375.
            var pulled = Run("Morph 3D", T(bottom), T(Grid(2, 3, 1, 2)), pattern, new[] { Box(1) }, 1, 1, true, new[] { arch }, new[] { flat });
            Near(new Point3d(0.5, 0.5, 0.375), (Point3d)Branches<object>(pulled, 0)[0][0], 1e-6);

            // A shift of 0 is rejected with an error.
            var bad = Run("Morph 3D", T(G33), T(Grid(3, 3, 1, 2)), pattern, null, 0);
            Assert.Contains("Shift value needs to be at least 1.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void Morph3DListPicksTheModuleByCellWeight()
        {
            var modules = new Tree { { new GH_Path(0), new[] { Box(1) } }, { new GH_Path(1), new[] { Plate(0) } } };
            // With the top grid at z = 1, cell weights 0.1 and 0.6 alternate: cells 0 and 2 get
            // the box as a Mesh, and cells 1 and 3 get the plate as a Brep, the last lying flat at
            // z = 0 over (1,1) to (2,2).
            var c = Run("Morph 3D List", T(G33), T(Grid(3, 3, 1, 1)), Weights(3, 0, 0.2, 1), modules);
            var objs = Branches<object>(c, 0).Single();
            Assert.Equal(new[] { typeof(Mesh), typeof(Brep), typeof(Mesh), typeof(Brep) }, objs.Select(o => o.GetType()));
            BoxIs(new Point3d(1, 1, 0), new Point3d(2, 2, 0), Bb(objs[3]));

            // Two surfaces for one grid are replaced by the grid's own, so the morph stays smooth.
            var flat = NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0));
            // The pulled run must raise no error and still place one object in each of the 4
            // cells.
            var pulled = Run("Morph 3D List", T(G33), T(Grid(3, 3, 1, 1)), Weights(3, 0, 0.2, 1), modules, null, 1, 1, true, new[] { flat, flat });
            Assert.Empty(Messages(pulled, GH_RuntimeMessageLevel.Error));
            Assert.Equal(4, Branches<object>(pulled, 0).Single().Length);
        }

        [Fact]
        public void Morph3DMapGivesModuleNToCellN()
        {
            var modules = new GeometryBase[] { Box(1), Plate(0), new Point(new Point3d(0, 0, 0)) };
            // Module k goes to cell k: the unit box fills cell 0 up to the top grid at z = 1, and
            // the plate at z = 0 lies flat in cell 1.
            var c = Run("Morph 3D Map", T(G33), T(Grid(3, 3, 1, 1)), modules, null, true, false);
            Assert.Equal(new[] { "{0;0}", "{1;0}", "{2;0}" }, Paths(c, 0));
            BoxIs(new Point3d(0, 0, 0), new Point3d(1, 1, 1), Bb(Branches<object>(c, 0)[0].Single()));
            BoxIs(new Point3d(1, 0, 0), new Point3d(2, 1, 0), Bb(Branches<object>(c, 0)[1].Single()));

            var repeat = Run("Morph 3D Map", T(G33), T(Grid(3, 3, 1, 1)), modules, null, true, true);
            // With the last flag true, cell 3 also gets a module, here the point, placed at that
            // cell's base corner (1,1,0).
            Near(new Point3d(1, 1, 0), (Point3d)Branches<object>(repeat, 0)[3].Single());
        }

        [Fact]
        public void Morph3DMeanTweensObjectsInTheirBoxes()
        {
            // The unit box serves as the end shape and as both trailing inputs.
            var unit = new[] { Box(1) };
            var c = Run("Morph 3D Mean", T(G33), T(Grid(3, 3, 1, 1)), Weights(3, 0, 0.5, 1), new[] { Box(0.5) }, unit, unit, unit);
            // Start side 0.5 and end side 1 in a 1 by 1 by 1 cell: weight 0.25 gives 0.5 + 0.125 =
            // 0.625, and weight 0.75 gives 0.875, with cell 3's box starting at (1,1,0).
            var boxes = Branches<Mesh>(c, 0).Single().Select(Bb).ToArray();
            // cell weights 0.25 and 0.75 in a 1 x 1 x 1 cell: sides 0.5 + 0.5 w
            BoxIs(new Point3d(0, 0, 0), new Point3d(0.625, 0.625, 0.625), boxes[0]);
            BoxIs(new Point3d(1, 1, 0), new Point3d(1.875, 1.875, 0.875), boxes[3]);
        }

        [Fact]
        public void OrientPlacesCopiesStretchedOrRigid()
        {
            // A 3 by 3 grid with spacing 2, so each cell is 2 by 2.
            var g = T(Grid(3, 3, 2));
            var stretched = Run("Orient to Grid", g, new[] { Square(1) });
            Assert.Equal(new[] { "{0;0}" }, Paths(stretched, 0));
            var copies = Branches<Curve>(stretched, 0).Single();
            Assert.Equal(4, copies.Length);
            // Stretched, the unit square fills cell 3 from (2,2) to (4,4).
            BoxIs(new Point3d(2, 2, 0), new Point3d(4, 4, 0), Bb(copies[3]));

            // The flag in the ninth input keeps the copy rigid: unit size at cell 3's corner.
            var rigid = Branches<Curve>(Run("Orient to Grid", g, new[] { Square(1) }, 1, 1, null, null, null, null, true), 0).Single();
            BoxIs(new Point3d(2, 2, 0), new Point3d(3, 3, 0), Bb(rigid[3]));

            // Heights stay unscaled along the cell normal; Flip sends them to the other side.
            var box = Branches<Mesh>(Run("Orient to Grid", g, new[] { Box(1) }), 0).Single();
            // The box footprint is stretched to cell 1's 2 by 2, but its height stays 1.
            BoxIs(new Point3d(2, 0, 0), new Point3d(4, 2, 1), Bb(box[1]));
            // With both trailing flags set, the box stays rigid at unit size and is flipped below
            // the grid, from z −1 to 0.
            var flipped = Branches<Mesh>(Run("Orient to Grid", g, new[] { Box(1) }, 1, 1, null, null, null, null, true, true), 0).Single();
            BoxIs(new Point3d(2, 0, -1), new Point3d(3, 1, 0), Bb(flipped[1]));

            // A single row of points has no cells, so Orient fails with this error.
            var bad = Run("Orient to Grid", T(new[] { Grid(3, 3)[0] }), new[] { Square(1) });
            Assert.Contains("Failed to morph to grid.", Messages(bad, GH_RuntimeMessageLevel.Error));
        }
    }
}
