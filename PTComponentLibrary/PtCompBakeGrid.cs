using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    /// <summary>
    /// Bakes each grid in the input tree into the document as a named paneling grid. It has no
    /// outputs, so baking is its only effect.
    /// </summary>
    public class PtCompBakeGrid : GH_Component
    {
        public PtCompBakeGrid()
          : base("Bake Grid", "ptBake",
              "Bake paneling grid(s) with serializing",
              "PanelingTools", "Param")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddPointParameter("Grid", "G", "Grid of points", GH_ParamAccess.tree);
            pManager.AddTextParameter("Name", "S", "Name of grid", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bake", "B", "Bake paneling grid", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }



        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghTree = new GH_Structure<GH_Point>();
            string name = "";
            bool bake = false;

            // All three inputs must resolve. A missing one ends the solve with no message.
            if (!DA.GetDataTree("Grid", out ghTree)) return;
            if (!DA.GetData("Name", ref name)) return;
            if (!DA.GetData("Bake", ref bake)) return;

            // Bake defaults to false. Until it is switched on, every solve reports this error and
            // nothing is baked.
            if (!bake)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Need to set Bake to true in order to bake the grid");
                return;
            }

            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();

            // Splits the tree into grids, each a list of point arrays, by filling grids
            // through ref.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTree, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            if (grids.Count < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is less than 1 grid.  Could not create a paneling grid");
                return;
            }

            // - Bake -
            for (int k = 0; k < grids.Count; k++)
            {
                List<Point3d[]> grid = grids[k];
                // Each grid is named by appending its index to Name. For example, Name "roof" with
                // three grids gives "roof0", "roof1" and "roof2". bake is always true by this
                // point.
                var check = PanelingTools.Utility.AddOrderedGrid(grid, name + k.ToString(), bake);
                if (!check)
                {
                    // A failed grid only adds an error. The loop continues, so later grids are
                    // still baked.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not bake paneling grid");
                }
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_BakeSelectedGrid;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9B4F48C6-F73B-456A-A9E1-25455A6A3A78"); }
        }
    }
}
