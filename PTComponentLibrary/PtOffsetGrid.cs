/*
 * Grasshopper component that offsets each grid in a point tree relative to a matching brep. The
 * offset uses either a single distance factor or a tree of distances. The grid tree and the
 * distance tree are converted into lists of grids, made of point arrays and number arrays
 * respectively. When the distances yield no grids, PanelingTools.Utility.OffsetGridFixed runs with
 * the factor; otherwise OffsetGridVariable runs with the matching distance grid, and the factor is
 * not passed. Grid i pairs with brep i, and each result goes under the target path extended by i.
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
    public class PtOffsetGrid : GH_Component
    {
        public PtOffsetGrid() : base("Offset Grid", "ptOffsetGrid", "Offset a grid by a fixed or variable distance", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            // The breps come in as a list so that each grid can pair with the brep at the same
            // index.
            pManager.AddBrepParameter("BRep", "B", "Base brep", GH_ParamAccess.list);
            // Defaults to 1 when nothing is connected; only fixed offsets use it.
            pManager.AddNumberParameter("Dis", "D", "Distance factor", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("WDis", "WD", "Grid of distances", GH_ParamAccess.tree);
            // The distance tree is optional; without distance grids, the fixed offset is used.
            pManager[3].Optional = true;
            
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_PointParam("Grid", "Gd", "Offset Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            GH_Structure<GH_Point> gridTree = null;
            GH_Structure<GH_Number> pointDistTree = null;
            var brepList = new List<Brep>();
            double distFactor = 1;
            if (!DA.GetDataTree("Grid", out gridTree)) return;
            if (!DA.GetDataList("BRep", brepList)) return;
            if (!DA.GetData("Dis", ref distFactor)) return;
            if (!DA.GetDataTree("WDis", out pointDistTree)) return;
            if (gridTree.PathCount < 1) {  AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path."); return; }

            // Convert to rhino structure
            var grid = new List<List<Point3d[]>>();
            if(!PtUtility.PtGhTreeToListOfListArrayPoint(gridTree, ref grid)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array."); return; }
            var pointDist = new List<List<double[]>>();
            // Distances are converted only when a tree was read; otherwise pointDist stays empty,
            // which selects the fixed branch below.
            if(pointDistTree != null)
            {
                if (!PtUtility.PtGhTreeToListOfListArrayNumber(pointDistTree, ref pointDist)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH dis tree to Rhino list array."); return; }
            }

            // Action
            var newGridTree = new GH_Structure<GH_Point>();
            // The choice between fixed and variable offsets is made once for all grids.
            if(pointDist.Count == 0)
            {
                // The loop stops at the shorter of the grid and brep lists, so 3 grids and 2 breps
                // offset only grids 0 and 1.
                for(var i = 0; i < grid.Count && i < brepList.Count; i++)
                {
                    var iGrid = grid[i];
                    var iNewGrid = new List<Point3d[]>();
                    var iBrep = brepList[i];

                    var success = PanelingTools.Utility.OffsetGridFixed(iGrid, iBrep, distFactor, out iNewGrid);
                    // A failed offset reports an error, but the loop goes on: that index is
                    // missing from the output while later grids still appear.
                    if(!success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to offset the grid."); }
                    else
                    {
                        var dataPath = new GH_Path(DA.ParameterTargetPath(0));
                        dataPath = dataPath.AppendElement(i);
                        if(!PtUtility.PtListArrayToGhTreePoint(iNewGrid, ref newGridTree, dataPath)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree."); return; }
                    }
                }
            }
            else
            {
                // The distance grids also limit the count here: 4 grids, 4 breps and 2 distance
                // grids offset only grids 0 and 1.
                for (var i = 0; i < grid.Count && i < brepList.Count && i < pointDist.Count; i++)
                {
                    var iGrid = grid[i];
                    var iPointDist = pointDist[i];
                    var iNewGrid = new List<Point3d[]>();
                    var iBrep = brepList[i];
                    
                    // Grid i is paired with distance grid i, so the distance lists are matched to
                    // the grids by index.
                    var success = PanelingTools.Utility.OffsetGridVariable(iGrid, iPointDist,iBrep, out iNewGrid);
                    if (!success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to offset the grid."); }
                    else
                    {
                        // Paths keep the grid's original index, so a skipped failure leaves a gap
                        // such as {0;0} and {0;2}.
                        var dataPath = new GH_Path(DA.ParameterTargetPath(0));
                        dataPath = dataPath.AppendElement(i);
                        if (!PtUtility.PtListArrayToGhTreePoint(iNewGrid, ref newGridTree, dataPath)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree."); return; }
                    }
                }
            }
            
            // The output is set even when every offset failed, which gives an empty tree alongside
            // the error messages.
            DA.SetDataTree(0, newGridTree);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_OffsetGrid;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("D8429D4B-98D2-4CE7-A4B4-6DCAFD6077C9");
            }
        }
    }
}
