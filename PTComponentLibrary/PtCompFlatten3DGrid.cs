/*
 * Grasshopper component that takes two point-grid trees and passes both to
 * PtUtility.PtFlatten3DGhTree. That call fills two new trees, which go to the two outputs in the
 * same order as the inputs. The component itself only checks that each input tree has at least one
 * path before handing them on.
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
    public class PtCompFlatten3DGrid : GH_Component
    {
        public PtCompFlatten3DGrid() : base("Flatten 3D Grids", "ptFlatten3D", "Flatten two grids to a linear list of corresponding cells", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // INPUTS
            pManager.AddPointParameter("Grid1", "Gd1", "Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Grid points", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //OUTPUTS
            pManager.Register_PointParam("Grid1", "Gd1", "Paneling Grid");
            pManager.Register_PointParam("Grid2", "Gd2", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // INPUT
            GH_Structure<GH_Point> gridTree1;
            GH_Structure<GH_Point> gridTree2;
            if (!DA.GetDataTree("Grid1", out gridTree1)) return;
            if (!DA.GetDataTree("Grid2", out gridTree2)) return;
            // Both trees need at least one path; if either is empty, the solve ends with an error
            // and no output.
            if (gridTree1.PathCount < 1 || gridTree2.PathCount<1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input. There is less than 1 path in at least one of the grids."); return; }

            // ACTION
            GH_Structure<GH_Point> newGrid1;
            GH_Structure<GH_Point> newGrid2;
            var cellGridIndices = new List<int>();
            // Both output trees come from this single call, which receives the two input trees
            // together.
            PtUtility.PtFlatten3DGhTree(gridTree1, gridTree2, out newGrid1, out newGrid2, ref cellGridIndices);

            // OUTPUT 
            DA.SetDataTree(0, newGrid1);
            DA.SetDataTree(1, newGrid2);

        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_flatten3d;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("EB2E9015-122A-4FB6-ABEE-02CB54A5A00B");
            }
        }
    }
}
