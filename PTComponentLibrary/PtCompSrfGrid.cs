using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

using static PanelingTools.Utility;



namespace PTComponentLibrary
{
    /// <summary>
    /// Builds one NURBS surface per grid in the input tree, through the points or from them
    /// depending on the Through flag.
    /// </summary>
    public class PtCompSrfGrid : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompSrfGrid class.
        /// </summary>
        public PtCompSrfGrid()
            : base("Surface from Grid", "ptGridSrf",
                "Calculate surface from grid",
                "PanelingTools", "Grid Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddBooleanParameter("Through", "T", "Through grid", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_SurfaceParam("Surface", "S", "Surface from Grid");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            bool switchThrough = false;
            if (!DA.GetDataTree("Grid", out pointTree)) return;
            // Through has a default of false, so this only returns early when the value cannot be
            // read.
            if (!DA.GetData("Through", ref switchThrough)) return;

            if (pointTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }

            List<NurbsSurface> surfaces = new List<NurbsSurface>();

            List<List<Point3d[]>> gridList = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(pointTree, ref gridList))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            for (int i = 0; i < gridList.Count; i++)
            {
                // A shallow copy of the row list is passed, so the helper cannot reorder or resize
                // the stored grid's row list.
                var gridListItem = new List<Point3d[]>(gridList[i]);
                var surface = SurfaceFromGrid(gridListItem, switchThrough);
                // One failed grid stops the solve with no output at all, rather than leaving a gap
                // that would shift later surfaces out of step with their grids.
                if (surface == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No valid surface was found.");
                    return;
                }
                surfaces.Add(surface);
            }


            // The output is a flat list holding one surface per grid, in the same order as the
            // tree paths.
            DA.SetDataList(0, surfaces);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.util_srfbygrid;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9839664E-9EDF-4664-8403-ED1CC133CAD4");
    }
}
