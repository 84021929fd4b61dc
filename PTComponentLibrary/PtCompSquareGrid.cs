/*
 * Passes each grid in a point tree through Utility.SquareTheGrid, then outputs the returned grids
 * along with the row and column counts that the call reports for each grid. The tree is turned
 * into a list of grids of point rows. Each grid is replaced by the result, and the counts are
 * collected in grid order. Item i of both count lists therefore belongs to the grid under the
 * target path extended by i. Any failure stops the solve with a warning and sets no outputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Drawing;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompSquareGrid : GH_Component
    {
        public PtCompSquareGrid()
            : base("Square Grid", "ptSquare", "Make all grid rows have equal number of points",
                  "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null)
            {
                throw new ArgumentNullException("pManager");
            }

            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null)
            {
                throw new ArgumentNullException("pManager");
            }

            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
            pManager.Register_IntegerParam("Row number", "i", "Number of rows");
            pManager.Register_IntegerParam("Column number", "j", "Number of columns");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> PointsGH;
            List<int> NRow = new List<int>();
            List<int> NColumn = new List<int>();

            if(!DA.GetDataTree("Grid", out PointsGH))
            {
                return;
            }

            if(PointsGH.PathCount < 1)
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

            for (int i=0;i<gridsRH.Count;i++)
            {
                // Both counts start at zero and are filled by SquareTheGrid through ref; the call
                // takes the column count before the row count.
                int nRow = 0;
                int nColumn = 0;
                // The grid is copied because SquareTheGrid takes it by ref and may hand back a
                // different list; the result replaces entry i.
                List<Point3d[]> grid = new List<Point3d[]>(gridsRH[i]);
                bool res = Utility.SquareTheGrid(ref grid, ref nColumn, ref nRow);
                // A false result, a null list or an empty grid stops the solve, so no grid and no
                // count is output, even for grids that succeeded earlier.
                if(!res || grid == null || grid.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to change grid direction");
                    return;
                }
                gridsRH[i] = grid;
                NRow.Add(nRow);
                NColumn.Add(nColumn);
            }

            GH_Structure<GH_Point> outGrids = new GH_Structure<GH_Point>();

            for (int i= 0;i<gridsRH.Count;i++)
            {
                List<Point3d[]> grid = gridsRH[i];
                // Example: with target path {0} and two grids, the grids are written under paths
                // built from {0;0} and {0;1}.
                GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(grid, ref outGrids, path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
                    return;
                }
            }

            DA.SetDataTree(0, outGrids);
            // Each count list holds one integer per grid, so with three grids the Row number and
            // Column number outputs each hold three items.
            DA.SetDataList(1, NRow);
            DA.SetDataList(2, NColumn);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Square;
            }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it has
            // to stay fixed.
            get { return new Guid("{D7ECE2B6-5E38-4D8C-9518-D97FC6063C1C}"); }
        }
    }
}
