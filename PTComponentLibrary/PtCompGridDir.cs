/*
 * Grasshopper component that reverses the i direction, the j direction or both in one or more
 * point grids, and outputs the result as a tree. PtUtility.PtGhTreeToListOfListArrayPoint splits
 * the input tree into grids. Utility.ChangeGridDir changes each grid in turn, and
 * PtListArrayToGhTreePoint writes the results into a new tree. An empty tree or a failed step
 * stops the solve with an error. When neither reverse flag is set, the input passes through
 * unchanged.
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
    public class PtCompGridDir : GH_Component
    {
        public PtCompGridDir()
          : base("Grid Dir", "ptDir",
              "Reverse grid i and j directions",
              "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            // Both reverse flags default to false, so with nothing connected the component passes
            // the input through and shows an error.
            pManager.AddBooleanParameter("I_Reverse", "iR", "Reverse i direction", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("J_Reverse", "jR", "Reverse j direction", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghTree;
            bool Ureverse = false;
            bool Vreverse = false;

            if (!DA.GetDataTree("Grid", out ghTree)) return;
            if (!DA.GetData("I_Reverse", ref Ureverse)) return;
            if (!DA.GetData("J_Reverse", ref Vreverse)) return;

            // A tree with no paths is rejected before any conversion.
            if (ghTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }

            // With both flags false, the input tree is still set on the output along with the
            // error message, so downstream components keep getting the grid.
            if (!Ureverse && !Vreverse)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Grid was not reversed in u or v directions. Set u or v input to true.");
                DA.SetDataTree(0, ghTree);
                return;
            }


            // Logic
            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();
            // Splits the tree into grids, each a list of point arrays, by filling grids
            // through ref.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTree, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Alter Grid
            for (int i = 0; i < grids.Count; i++)
            {
                // Only the outer list is copied, so the routine can replace or reorder rows
                // without touching grids until it succeeds. The point arrays themselves are
                // shared.
                List<Point3d[]> gridList = new List<Point3d[]>(grids[i]);
                // Both flags are passed together, so a single call can reverse i and j in the same
                // grid.
                bool checkGrid = Utility.ChangeGridDir(ref gridList, Ureverse, Vreverse);
                // The first failing grid stops the solve before the output tree is set, so nothing
                // partial is output.
                if (!checkGrid || gridList == null || gridList.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to change grid direction");
                    return;
                }
                // The original grid is replaced only after the checks pass.
                grids[i] = gridList;
            }

            GH_Structure<GH_Point> outGrid = new GH_Structure<GH_Point>();
            for (int i = 0; i < grids.Count; i++)
            {
                List<Point3d[]> gridListFinal = grids[i];
                // Each grid is written under the component's target path with its index appended;
                // for target path {0;1}, grid 0 uses {0;1;0} as its base path.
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
                return Properties.Resources.PT_Dir;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7F4AA17B-3561-4A03-9E71-E18EE40CCEFC"); }
        }
    }
}
