using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Grasshopper component that morphs the same set of pattern curves into every cell of each
    /// grid branch, one output branch per grid branch.
    /// </summary>
    public class PtMorph2D : GH_Component
    {

        /// <summary>
        /// The name, nickname and category strings are what users see and search for in the
        /// toolbar, so renaming them moves or relabels the component.
        /// </summary>
        public PtMorph2D()
            : base("Morph 2D", "ptMorph2D",
                "Morph curves to grid cells",
                "PanelingTools", "Panel 2D")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) { throw new ArgumentNullException(nameof(pManager)); }
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddCurveParameter("PatternCurves", "PC", "input pattern curves", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) { throw new ArgumentNullException(nameof(pManager)); }
            pManager.Register_CurveParam("Curves", "C", "Morphed curves");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> iTreeGrid;
            List<Curve> iCurves = new List<Curve>();
            int shiftI = 1;
            int shiftJ = 1;

            // Collect Inputs
            if (!DA.GetDataTree("Grid", out iTreeGrid)) { return; }
            // An empty or missing curve list stops the solve here, so the morph is never asked to
            // handle zero patterns.
            if (!DA.GetDataList("PatternCurves", iCurves)) { return; }
            if (!DA.GetData("Shift_i", ref shiftI)) { return; }
            if (!DA.GetData("Shift_j", ref shiftJ)) { return; }

            // Check data validity
            if (iTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            // A shift of zero or less would not advance across the grid, so both directions must
            // be at least 1; with 1 every cell gets a pattern, with 2 every other cell does.
            if (shiftI < 1 || shiftJ < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shift value needs to be at least 1.");
                return;
            }


            // Itterate over analogous paths
            // Apply morph individually

            // Tree of curves to build
            GH_Structure<GH_Curve> oTreeCurves = new GH_Structure<GH_Curve>();

            // Convert to Rhino List<List<Point3d[]>>
            List<List<Point3d[]>> gridArr = new List<List<Point3d[]>>();
            // Each tree branch becomes one list of point rows, so the index i below matches the
            // branch order of the input tree, not its original path names.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(iTreeGrid, ref gridArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // For each local branch of grid
            for (int i = 0; i < gridArr.Count; i++)
            {
                // Copy grid to modify 
                List<Point3d[]> localGrid = new List<Point3d[]>(gridArr[i]);
                // Output paths are rebuilt from the loop index, so the input branch path names are
                // not carried over; {0}, {1} and so on follow input order.
                GH_Path branchPath = new GH_Path(i);

                // Morph Curves
                Curve[] localTransCurves = null;
                // The zero arguments are passed unchanged in every call here. A failure in any one
                // branch stops the whole solve and drops curves already built for earlier
                // branches.
                if (!Utility.MorphTo2DGrid(localGrid, iCurves.ToArray(), shiftI, shiftJ, 0, 0, ref localTransCurves)
                    || localTransCurves == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to morph to grid.");
                    return;
                }

                // Add curves to Gh data tree
                for (int j = 0; j < localTransCurves.Length; j++)
                {
                    // Each morphed curve gets its own sub-branch {i;j} at index 0, so two curves
                    // of one branch never share a list.
                    GH_Path curvePath = new GH_Path(branchPath);
                    curvePath = curvePath.AppendElement(j);
                    oTreeCurves.Insert(new GH_Curve(localTransCurves[j]), curvePath, 0);
                }
            }

            // Sets
            DA.SetDataTree(0, oTreeCurves);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_Custom2d;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("71B08D3E-2252-46E2-9E69-D42A4CA8BF77");
    }
}
