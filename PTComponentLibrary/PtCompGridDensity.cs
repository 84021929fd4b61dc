/*
 * Grasshopper component that changes the density of one or more point grids, optionally guided by
 * surfaces, and outputs the result as a tree. PtUtility.PtGhTreeToListOfListArrayPoint splits the
 * input tree into grids, each a list of point arrays. Each grid, with its matching surface if
 * there is one and the Di and Dj values, goes to Utility.ChangeGridDensity. The results are then
 * written into a new tree with PtListArrayToGhTreePoint. Any failure stops the solve with an error
 * and no output tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    public class PtCompGridDensity : GH_Component
    {
        public PtCompGridDensity()
          : base("Grid Density", "ptDense",
              "Change grid density",
              "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            // List access lets the surfaces be paired with grids by index in SolveInstance.
            pManager.AddSurfaceParameter("Surface", "S", "Grid surface", GH_ParamAccess.list);
            // Di and Dj both default to 1 and are passed unchanged to the utility for every grid.
            pManager.AddIntegerParameter("Di", "Di", "Change row density", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Dj", "Dj", "Change column density", GH_ParamAccess.item, 1);

            // Surface, at index 1, is optional, so grids can be changed without a surface.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghTree;
            int Uincrement = 1;
            int Vincrement = 1;
            var surfaceList = new List<Surface>();


            if (!DA.GetDataTree("Grid", out ghTree)) return;
            // The result is ignored because the input is optional. Absent surfaces leave surfaceList
            // empty.
            DA.GetDataList("Surface", surfaceList);
            if (!DA.GetData("Di", ref Uincrement)) return;
            if (!DA.GetData("Dj", ref Vincrement)) return;

            // A tree with no paths is rejected before conversion.
            if (ghTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }

            // Logic
            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTree, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Alter Grid
            for (int i = 0; i < grids.Count; i++)
            {
                Brep srf = null;
                // Surfaces are used only when their count equals the grid count. With 3 grids and
                // 2 surfaces, each grid gets null and no surface is used.
                if (surfaceList.Count == grids.Count) srf = surfaceList[i].ToBrep();

                // Only the outer list is copied, so the routine can rebuild it without touching
                // grids until it succeeds. The point arrays themselves are shared.
                List<Point3d[]> gridList = new List<Point3d[]>(grids[i]);
                bool checkGrid = Utility.ChangeGridDensity(ref gridList, srf, Uincrement, Vincrement);
                // The first failing grid stops the whole solve, so no partial tree is output.
                if (!checkGrid || gridList == null || gridList.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to change grid direction");
                    return;
                }
                // The changed copy replaces the original grid only after the checks pass.
                grids[i] = gridList;
            }
            
            GH_Structure<GH_Point> outGrid = new GH_Structure<GH_Point>();
            for (int i = 0; i < grids.Count; i++)
            {
                List<Point3d[]> gridListFinal = grids[i];
                // Each grid is written under the component's target path with its index appended;
                // for target path {0}, grid 2 uses {0;2} as its base path.
                GH_Path outPath = new GH_Path(DA.ParameterTargetPath(0));
                outPath = outPath.AppendElement(i);
                // outGrid is passed by ref and collects every grid in one tree.
                if (!PtUtility.PtListArrayToGhTreePoint(gridListFinal, ref outGrid, outPath))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                    return;
                }
            }


            // Output
            DA.SetDataTree(0, outGrid);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Density;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C678F249-2274-444E-AF09-7A9392D65C7B"); }
        }
    }
}
