/*
 * Grasshopper component that cuts an index range out of each grid in a point tree.
 * PtUtility.PtGetGridList splits the input into separate grid structures. For each one, the
 * branches whose position lies between MinY and MaxY are kept, and inside them the items whose
 * position lies between MinX and MaxX. Kept points stay on their original paths, renumbered from
 * zero, and all cut grids are merged into one output tree.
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
    public class PtCompSubGrid : GH_Component
    {
        public PtCompSubGrid() : base("Sub Grid", "ptSubGrid", "Extract sub grid", "PanelingTools", "Grid Utility") 
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("MinX", "x0", "Min x index ", GH_ParamAccess.item);
            pManager.AddIntegerParameter("MinY", "y0", "Min y index ", GH_ParamAccess.item);
            pManager.AddIntegerParameter("MaxX", "x1", "Max x index ", GH_ParamAccess.item);
            pManager.AddIntegerParameter("MaxY", "y1", "Max y index ", GH_ParamAccess.item);
            // MinX and MinY are optional and stay 0 when unconnected, so the sub grid then starts
            // at the first branch and the first item.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_PointParam("Grid", "Gd", "Sub Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            GH_Structure<GH_Point> gridTree;
            int minX = 0;
            int minY = 0;
            int maxX = 0;
            int maxY = 0;
            if(!DA.GetDataTree("Grid", out gridTree)) return;
            // The results are not checked because these inputs are optional and already hold 0.
            DA.GetData("MinX", ref minX);
            DA.GetData("MinY", ref minY);
            // The upper bounds have no default, so a missing MaxX or MaxY ends the solve.
            if (!DA.GetData("MaxX", ref maxX)) return;
            if (!DA.GetData("MaxY", ref maxY)) return;
            if(gridTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }

            // Convert to grid
            var gridList = new List<GH_Structure<GH_Point>>();
            // A count below one means no grid could be split out of the tree.
            int numGrid = PtUtility.PtGetGridList(gridTree, ref gridList);
            if(numGrid < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid.");
                return;
            }

            // Extract subgrid 
            var outGrids = new List<GH_Structure<GH_Point>>();
            var newItemIndex = 0;
            for (var i = 0; i < gridList.Count; i++)
            {
                var inGrid = gridList[i];
                var outGrid = new GH_Structure<GH_Point>();
                // j counts branches in order, so the Y bounds select rows by position, not by the
                // values in the path.
                for(var j = 0; j < inGrid.PathCount; j++)
                {
                    // Both bounds are inclusive: MinY 1 and MaxY 3 keep branches 1, 2 and 3. If
                    // MinY exceeds MaxY, no branch is kept and that grid's structure stays empty.
                    if(j >= minY && j <= maxY)
                    {
                        var path = inGrid.get_Path(j);
                        var branch = inGrid.get_Branch(path);
                        // Numbering restarts for each kept branch, so its first kept point goes to
                        // index 0.
                        newItemIndex = 0;
                        for(int k = 0; k < branch.Count; k++)
                        {
                            // With MinX 2 and MaxX 3 on a branch of five points, items 2 and 3 are
                            // copied to indices 0 and 1.
                            if(k >= minX && k <=maxX)
                            {
                                var pt = inGrid.get_DataList(path)[k];
                                outGrid.Insert(pt, path, newItemIndex);
                                newItemIndex++;
                            }
                        }
                    }
                }

                outGrids.Add(outGrid);
            }

            // Output
            if(outGrids.Count < 1){
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No sub grids generated.");
                return;
            }

            // The first structure takes in all the others, so every sub grid ends up in one tree
            // keyed by its original paths.
            var outGridTree = outGrids[0];
            for(var i = 1; i < outGrids.Count; i++)
            {
                outGridTree.MergeStructure(outGrids[i]);
            }
            DA.SetDataTree(0, outGridTree);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_SubGrid;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("EF29D5DD-3038-4CC1-B4C1-7467DC32AFE4");
            }
        }
    }
}
