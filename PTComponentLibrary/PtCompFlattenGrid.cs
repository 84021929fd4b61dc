/*
 * Grasshopper component that hands one point-grid tree to PtUtility.PtFlattenGhTree and sends the
 * tree it produces to the output unchanged.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System.Drawing;

namespace PTComponentLibrary
{
    public class PtCompFlattenGrid : GH_Component
    {
        public PtCompFlattenGrid() : base("Flatten Grids", "ptFlatten", "Flatten grids to a linear list of cells", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // INPUTS
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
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
            if (!DA.GetDataTree("Grid", out gridTree)) return;
            // An input tree without paths is reported as an error, and the solve ends before the
            // flatten call.
            if(gridTree.PathCount < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path."); return; }
            
            // ACTION
            GH_Structure<GH_Point> newGrid;
            // The produced tree is output as is; the component runs no checks of its own on it.
            PtUtility.PtFlattenGhTree(gridTree, out newGrid);

            // OUTPUT 
            DA.SetDataTree(0, newGrid);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_flatten;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("592D0F74-C615-4AD8-8069-784E9C6E7FB7");
            }
        }
    }
}
