/*
 * Grasshopper component that turns each rectangular grid in a point tree into a diamond grid. It
 * converts the tree into a list of grids made of point arrays and runs
 * PanelingTools.Utility.ConvertToDiamondGrid on a copy of each. It then rebuilds a tree with each
 * result under the target path extended by that grid's index. A failure on any grid, in conversion
 * or in the diamond step, reports an error and ends the solve before output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PTComponentLibrary
{
    public class PtCompConvertToDiamond : GH_Component
    {
        public PtCompConvertToDiamond() : base("Convert to Diamond", "ptToDiamond", "Convert a rectangular grid to a diamond grid", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // INPUTS
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // INPUT
            GH_Structure<GH_Point> gridTree;
            if (!DA.GetDataTree("Grid", out gridTree)) return;
            if (gridTree.PathCount < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path."); return; }

            // Convert to grid
            var grids = new List<List<Point3d[]>>();
            if(!PtUtility.PtGhTreeToListOfListArrayPoint(gridTree, ref grids)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array."); return; }
            
            // Convert grid orientation
            for(var i = 0; i < grids.Count; i++)
            {
                // The conversion works on a copy, and the stored grid is replaced only once the
                // call succeeds.
                var grid = new List<Point3d[]>(grids[i]);
                var success = PanelingTools.Utility.ConvertToDiamondGrid(ref grid);
                // A null or empty result counts as a failure just like a false return.
                if (!success || grid == null || grid.Count < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert to diamond grid"); return; }
                grids[i] = grid;
            }

            // Convert to GH tree
            var newGridTree = new GH_Structure<GH_Point>();
            for(var i = 0; i < grids.Count; i++)
            {
                var grid = grids[i];
                // With target path {0}, grid 1 is written under {0;1}, which keeps the grids in
                // separate branch groups.
                var path = new GH_Path(DA.ParameterTargetPath(0));
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(grid, ref newGridTree, path)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree."); return; }
            }

            // Output
            DA.SetDataTree(0, newGridTree);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Diagrid;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("BD3DA25D-F240-4857-8197-DF563B9E2E83");
            }
        }
    }
}
