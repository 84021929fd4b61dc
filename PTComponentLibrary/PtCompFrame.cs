/*
 * Computes a local frame at grid points: the point as origin, the step to the next point in its
 * row as x, the step to the same index in the next row as y, and the surface normal there as z.
 * Surfaces are taken from the input only when there is one per grid; otherwise one is fitted from
 * each grid. For each grid, four trees are filled in the same {grid; row} paths and item order,
 * normals with origins first, then row vectors, then column vectors. AddEnds decides whether the
 * last row and column get frames, by repeating the final step, and FlipZ reverses the normals.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Drawing;

namespace PTComponentLibrary
{
    public class PtCompFrame : GH_Component
    {
        public PtCompFrame()
            : base("Coordinates", "ptCoordinate", "Calculate x, y and z vectors for each grid point",
                  "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddSurfaceParameter("Surface", "S", "Grid surface", GH_ParamAccess.list);
            pManager.AddBooleanParameter("AddEnds", "E", "Calculate end row and column", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("FlipZ", "F", "Flip Z direction", GH_ParamAccess.item, false);
            // Left empty, the surface list normally fails the count match below, so surfaces are
            // fitted from the grids instead.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("origin", "O", "Origin of the coordinates");
            pManager.Register_VectorParam("x_vector", "X", "x direction vector");
            pManager.Register_VectorParam("y_vector", "Y", "y direction vector");
            pManager.Register_VectorParam("z_vector", "Z", "z direction vector");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> PointsGH;
            List<Surface> surfaces = new List<Surface>();
            bool calcEnds = false;
            bool flipZ = false;

            if (!DA.GetDataTree("Grid", out PointsGH))
            {
                return;
            }

            // The result is not checked because the surface input is optional and may deliver
            // nothing.
            DA.GetDataList("Surface", surfaces);

            // AddEnds defaults to true and FlipZ to false, so these reads fail only when the
            // inputs are set to something unusable.
            if(!DA.GetData("AddEnds", ref calcEnds))
            {
                return;
            }

            if (!DA.GetData("FlipZ", ref flipZ))
            {
                return;
            }

            if (PointsGH.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            List<List<Point3d[]>> gridsRH = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsGH, ref gridsRH))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Surfaces are used only when there is exactly one per grid; otherwise they are
            // replaced by ones built from the grids.
            if ( surfaces.Count != gridsRH.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input surfaces ignored. Number of input surfaces is not equal to number of input grids. Surfaces will be created from grid.");
                surfaces.Clear();
                for (int g = 0; g < gridsRH.Count; g++)
                {
                    var grid = gridsRH[g];
                    // A grid that yields no surface is skipped, leaving fewer surfaces than grids,
                    // which the next check turns into a warning.
                    NurbsSurface s = PanelingTools.Utility.SurfaceFromGrid(grid, true);
                    if (s != null)
                    {
                        surfaces.Add(s);
                    }
                }
            }

            // A mismatch here can only come from fitting; frames need the surfaces to line up one
            // to one with the grids by index.
            if (surfaces.Count != gridsRH.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to generate surfaces from grids.");
                return;
            }

            GH_Structure<GH_Vector> vectorsRow = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Vector> vectorsColumn = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Vector> surfaceNormal = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Point> originPoints = new GH_Structure<GH_Point>();

            for (int i = 0; i < gridsRH.Count && i < surfaces.Count; i++)
            {
                List<Point3d[]> grid = gridsRH[i];
                Surface surface = surfaces[i];
                int vectorIndex;
                // With AddEnds off the last row gets no frame, since it has no next row to take a
                // y vector from: a grid of 5 rows gives frames on rows 0 to 3.
                int nRow = grid.Count;

                if(!calcEnds)
                {
                    nRow--;
                }

                for (int j=0;j<nRow;j++)
                {
                    GH_Path path = new GH_Path(i);
                    path = path.AppendElement(j);
                    vectorIndex = 0;
                    var row = grid[j];
                    int nColumn = row.Length;

                    if (!calcEnds)
                    {
                        // Each row drops its own last point, as it has no next point for an x
                        // vector; rows of different length each lose one.
                        nColumn--;
                    }

                    for (int k=0;k<nColumn;k++)
                    {
                        var point = row[k];

                        Vector3d sNormal = Vector3d.Unset;
                        double u = 0;
                        double v = 0;
                        // An invalid point or a failed projection leaves the normal as
                        // Vector3d.Unset, so every origin still has a z item at the same index and
                        // the trees stay aligned.
                        if (point.IsValid && surface.ClosestPoint(point, out u, out v))
                        {
                            sNormal = surface.NormalAt(u, v);
                            if(flipZ)
                            {
                                sNormal.Reverse();
                            }
                        }
                        GH_Vector ghsNormal = new GH_Vector(sNormal);
                        surfaceNormal.Insert(ghsNormal, path, vectorIndex);

                        GH_Point ghPoint1 = new GH_Point(point);
                        originPoints.Insert(ghPoint1, path, vectorIndex);
                        vectorIndex++;
                    }
                }

                for (int j = 0; j < nRow; j++)
                {
                    GH_Path path = new GH_Path(i);
                    path = path.AppendElement(j);
                    vectorIndex = 0;
                    var row = grid[j];
                    // Row vectors go from each point to the next. vectorIndex advances only when a
                    // vector is inserted, so an invalid start point shifts the later vectors in
                    // that row one place left.
                    for (int k=1;k<row.Length;k++)
                    {
                        var point1 = row[k - 1];
                        var point2 = row[k];

                        GH_Vector ghVector = null;
                        if (point1.IsValid)
                        {
                            Vector3d vector = point2 - point1;
                            ghVector = new GH_Vector(vector);
                            vectorsRow.Insert(ghVector, path, vectorIndex++);
                        }

                        // With AddEnds the final step is inserted again at the end, so the row has
                        // one x vector per origin. Example: 4 points give 3 steps at indices 0 to
                        // 2, and the last is repeated at index 3.
                        if (calcEnds && (k + 1) == row.Length)
                        {
                            vectorsRow.Insert(ghVector, path, vectorIndex);
                        }
                    }
                }

                // Every pair of neighbouring rows is used regardless of AddEnds; with it off, the
                // pair into the last row is stored under the row before, which is the last row
                // that has origins.
                for (int j = 1; j < grid.Count; j++)
                {
                    GH_Path path1 = new GH_Path(i);
                    path1 = path1.AppendElement(j-1);
                    GH_Path path2 = new GH_Path(i);
                    path2 = path2.AppendElement(j);
                    vectorIndex = 0;
                    var row1 = grid[j - 1];
                    var row2 = grid[j];

                    // One vector per origin point: with AddEnds off the last point is skipped.
                    for (int k = 0; k < row1.Length - (calcEnds ? 0 : 1); k++)
                    {
                        var point1 = row1[k];
                        GH_Vector ghVector = null;
                        // The vector is null when the start point is invalid or the next row has
                        // no point at k; the null is still inserted to keep the index in step with
                        // the origins.
                        if (point1.IsValid && k < row2.Length)
                        {
                            var point2 = row2[k];
                            Vector3d vector = point2 - point1;
                            ghVector = new GH_Vector(vector);
                        }
                        vectorsColumn.Insert(ghVector, path1, vectorIndex);
                        // On the last pair with AddEnds, the same vector is also stored under the
                        // last row's path, since that row has no row after it. Example: 3 rows
                        // give vectors for rows 0 and 1 from the pairs, and row 2 repeats row 1's.
                        if (calcEnds && (j + 1) == grid.Count)
                        {
                            vectorsColumn.Insert(ghVector, path2, vectorIndex);
                        }
                        vectorIndex++;
                    }
                }
            }

            // Output order matches registration: origins, x from the rows, y from the columns, z
            // from the normals.
            DA.SetDataTree(0, originPoints);
            DA.SetDataTree(1, vectorsRow);
            DA.SetDataTree(2, vectorsColumn);
            DA.SetDataTree(3, surfaceNormal);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Coordinate2D;
            }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it has
            // to stay fixed.
            get { return new Guid("{6B25F354-F4DA-4712-9820-A74CF8C85BAE}"); }
        }
    }
}
