/*
 * Computes cell frames between two point grids given as two trees. The trees are converted to
 * lists of grids and paired by index, and grids beyond the shorter list are ignored. For each
 * pair, every cell of grid 1 (a point with a next point in its row and a next row) gets an origin
 * at that point, an x vector along the row, a y vector to the next row, and a z vector to the
 * point with the same row and column in grid 2. All four trees use {grid; row} paths with items in
 * column order.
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
    public class PtCompFrame3D : GH_Component
    {
        public PtCompFrame3D()
            : base("Coordinates 3D", "ptCoordinate3D", "Calculate x, y and z vectors for each 3D cell",
                  "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid1", "Gd1", "Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Grid points", GH_ParamAccess.tree);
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
            GH_Structure<GH_Point> pointsGH1;
            GH_Structure<GH_Point> pointsGH2;

            if (!DA.GetDataTree("Grid1", out pointsGH1))
            {
                return;
            }

            if (!DA.GetDataTree("Grid2", out pointsGH2))
            {
                return;
            }

            if (pointsGH1.PathCount < 1 || pointsGH2.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            List<List<Point3d[]>> gridsRH1 = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(pointsGH1, ref gridsRH1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            List<List<Point3d[]>> gridsRH2 = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(pointsGH2, ref gridsRH2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            GH_Structure<GH_Vector> vectorsRow = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Vector> vectorsColumn = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Vector> vectorsHeight = new GH_Structure<GH_Vector>();
            GH_Structure<GH_Point> originPoints = new GH_Structure<GH_Point>();

            for (int i = 0; i < gridsRH1.Count && i < gridsRH2.Count; i++)
            {
                List<Point3d[]> grid1 = gridsRH1[i];
                List<Point3d[]> grid2 = gridsRH2[i];
                int columnIndex = 0;
                // Cells need a next row, so the last row of grid 1 never holds origins.
                int nRow = grid1.Count - 1;

                // j is only a bound and never changes: origin rows stop before the last row of
                // either grid, so grid 2 is not indexed past its end. Example: grid 1 with 4 rows
                // and grid 2 with 3 rows give origin rows 0 and 1.
                for (int j = grid2.Count - 1, j1 = 0; j1 < nRow && j1 < j; j1++)
                {
                    GH_Path path = new GH_Path(i);
                    path = path.AppendElement(j1);
                    columnIndex = 0;

                    var row1 = grid1[j1];
                    var row2 = grid2[j1];
                    int nColumn = row1.Length - 1;

                    // The same bound applies to columns: rows of 5 and 4 points let k1 run from 0
                    // to 2, giving 3 origins in that row.
                    for (int k = row2.Length - 1, k1 = 0; k1 < nColumn && k1 < k; k1++)
                    {
                        var point1 = row1[k1];
                        var point2 = row2[k1];

                        // The z vector runs from grid 1 up to grid 2 and is taken for every cell
                        // without checking that either point is valid.
                        Vector3d heightVector = point2 - point1;
                        GH_Vector vector = new GH_Vector(heightVector);
                        vectorsHeight.Insert(vector, path, columnIndex);

                        GH_Point ghOrigin1 = new GH_Point(point1);
                        originPoints.Insert(ghOrigin1, path, columnIndex);
                        columnIndex++;
                    }
                }

                // x vectors cover every pair in grid 1's row and are not bounded by grid 2, so
                // their count matches the origins only when grid 2 is at least as large as grid 1.
                for (int j = 0; j < nRow; j++)
                {
                    columnIndex = 0;
                    GH_Path path = new GH_Path(i);
                    path = path.AppendElement(j);
                    var row = grid1[j];

                    for (int k = 1; k < row.Length; k++)
                    {
                        var point1 = row[k - 1];
                        var point2 = row[k];

                        // A pair is skipped when its start point is invalid, and columnIndex then
                        // does not advance, so later x vectors sit one place left of their
                        // origins.
                        if (point1.IsValid)
                        {
                            Vector3d xVector = point2 - point1;
                            GH_Vector vector1 = new GH_Vector(xVector);
                            vectorsRow.Insert(vector1, path, columnIndex++);
                        }
                    }
                }

                // One vector per cell, from row j-1 to row j, stored under the earlier row's path.
                for (int j = 1; j <= nRow; j++)
                {
                    GH_Path path = new GH_Path(i);
                    path = path.AppendElement(j - 1);
                    columnIndex = 0;
                    var grid1row1 = grid1[j - 1];
                    var grid1row2 = grid1[j];

                    for (int k = 0; k < grid1row1.Length - 1; k++)
                    {
                        var point1 = grid1row1[k];
                        GH_Vector vector = null;
                        // The vector is null when the start point is invalid or the next row is
                        // shorter; it is inserted anyway so the y items stay aligned by column.
                        if (point1.IsValid && k < grid1row2.Length)
                        {
                            var point2 = grid1row2[k];

                            Vector3d yVector = point2 - point1;
                            vector = new GH_Vector(yVector);
                        }
                        vectorsColumn.Insert(vector, path, columnIndex);
                        columnIndex++;
                    }
                }
            }

            // Output order matches registration: origins, x along rows, y across rows, z from grid
            // 1 to grid 2.
            DA.SetDataTree(0, originPoints);
            DA.SetDataTree(1, vectorsRow);
            DA.SetDataTree(2, vectorsColumn);
            DA.SetDataTree(3, vectorsHeight);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Coordinate;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it has
            // to stay fixed.
            get { return new Guid("{D18977EC-7CBE-4907-B4B1-687DE45A62B0}"); }
        }
    }
}
