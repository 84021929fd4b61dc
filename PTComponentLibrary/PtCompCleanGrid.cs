/*
 * Runs each grid in a point tree through Utility.CleanGrid and writes the results back out as a
 * tree. The input tree is first turned into a list of grids, each a list of point rows. Every grid
 * is cleaned and stored back into that list. Only after all grids succeed is the output tree
 * built, with grid i placed under the input's target path extended by i. Any failed step leaves a
 * warning and sets no output at all.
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
    public class PtCompCleanGrid : GH_Component
    {
        public PtCompCleanGrid()
            : base("Clean Grid", "ptClean", "Remove null rows and null columns",
                  "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> PointsGH;

            if (!DA.GetDataTree("Grid", out PointsGH))
            {
                return;
            }

            if (PointsGH.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            List<List<Point3d[]>> gridsRH = new List<List<Point3d[]>>();
            // The conversion gives one entry per grid, each a list of row arrays; later code
            // indexes grids and rows by position in these lists.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsGH, ref gridsRH))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            for (int i = 0; i < gridsRH.Count; i++)
            {
                // The grid is copied into a new list because CleanGrid takes it by ref and may
                // hand back a different list; whatever comes back is stored at index i.
                List<Point3d[]> grid = new List<Point3d[]>(gridsRH[i]);
                bool res = Utility.CleanGrid(ref grid);
                // A false result, a null list or a grid with no rows stops the whole solve, so
                // grids cleaned earlier in the loop are not output either.
                if (!res || grid == null || grid.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to change grid direction");
                    return;
                }
                gridsRH[i] = grid;
            }

            GH_Structure<GH_Point> outGrids = new GH_Structure<GH_Point>();

            for (int i = 0; i < gridsRH.Count; i++)
            {
                List<Point3d[]> grid = gridsRH[i];
                // Example: with target path {0} and three grids, the grids are written under paths
                // built from {0;0}, {0;1} and {0;2}.
                GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(grid, ref outGrids, path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
                    return;
                }
            }

            DA.SetDataTree(0, outGrids);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Clean;
            }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it has
            // to stay fixed.
            get { return new Guid("{41AD90BB-98A7-436E-AC58-6C348456ED95}"); }
        }
    }
}
