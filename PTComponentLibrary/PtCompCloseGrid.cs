/*
 * Grasshopper component that wraps each grid in a point tree along one direction. SolveInstance
 * reads the tree and three integer settings, converts the tree into a list of grids, each a list
 * of point arrays, and passes a copy of each grid to PanelingTools.Utility.WrapGrid with the
 * direction, step count and start index. The wrapped grids are written into a new tree, one path
 * group per grid. A failure in conversion or wrapping reports an error and stops the solve before
 * any output is set.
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
    public class PtCompCloseGrid : GH_Component
    {
        public PtCompCloseGrid() : base("Wrap Grids", "ptWrap", "Wrap grids in x or v direction", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // INPUTS
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            // The direction is passed unchanged to WrapGrid; the description gives 0 for x and 1
            // for y.
            pManager.AddIntegerParameter("Dir", "D", "Direction(0=x, 1=y)", GH_ParamAccess.item);
            // Defaults to one wrapped step when nothing is connected.
            pManager.AddIntegerParameter("Steps", "N", "Number of wrapped steps", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Index", "I", "Starting index", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // OUTPUTS
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // INPUT
            GH_Structure<GH_Point> gridTree;
            int direction = 0;
            int steps = 1;
            int startIndex = 0;
            // Any input that yields no data ends the solve without setting an output.
            if (!DA.GetDataTree("Grid", out gridTree)) return;
            if (!DA.GetData("Dir", ref direction)) return;
            if (!DA.GetData("Steps", ref steps)) return;
            if (!DA.GetData("Index", ref startIndex)) return;
            if (gridTree.PathCount < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path."); return; }

            // Convert to grid
            var grids = new List<List<Point3d[]>>();
            if(!PtUtility.PtGhTreeToListOfListArrayPoint(gridTree, ref grids)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array."); return; }
            
            // Wrap grid
            for(var i = 0; i < grids.Count; i++)
            {
                // The wrap works on a copy of the point-array list, and the result replaces the
                // stored entry only after the call succeeds.
                var grid = new List<Point3d[]>(grids[i]);
                var success = PanelingTools.Utility.WrapGrid(ref grid, direction, steps, startIndex);
                // One failed or empty grid aborts the whole solve, so grids already wrapped are
                // not output either.
                if (!success || grid == null || grid.Count < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert to diamond grid"); return; }
                grids[i] = grid;
            }

            // Convert to GH tree
            var newGridTree = new GH_Structure<GH_Point>();
            for(var i = 0; i < grids.Count; i++)
            {
                var grid = grids[i];
                // Each grid goes under the component's target path with its index appended, so
                // grid 2 with target path {0} lands under {0;2}.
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
                return Properties.Resources.gu_close;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("1CE3C892-495F-409F-A2A8-0CFAEEF6A55A");
            }
        }
    }
}
