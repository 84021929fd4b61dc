using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Grasshopper component that picks, per cell, one module from an ordered list of curve
    /// branches according to the cell weight.
    /// </summary>
    public class PtMorph2DList : GH_Component
    {
        public PtMorph2DList()
            : base("Morph 2D List", "ptMorph2DList",
                "Morph curves to grid cells with list variation",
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
            pManager.AddNumberParameter("Weights", "W", "Grid of normalized weights(0-1)", GH_ParamAccess.tree);
            // Each pattern tree branch is one module, kept as a curve array, and the branch order
            // is the order in which weights select modules.
            pManager.AddCurveParameter("PatternCurves", "PC", "Tree of pattern curves in order. Each branch is one module", GH_ParamAccess.tree);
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
            GH_Structure<GH_Number> iTreeWeights;
            GH_Structure<GH_Curve> iTreeCurves;
            int shiftI = 1;
            int shiftJ = 1;

            // Collect Inputs
            if (!DA.GetDataTree("Grid", out iTreeGrid)) { return; }
            if (!DA.GetDataTree("Weights", out iTreeWeights)) { return; }
            if (!DA.GetDataTree("PatternCurves", out iTreeCurves)) { return; }
            if (!DA.GetData("Shift_i", ref shiftI)) { return; }
            if (!DA.GetData("Shift_j", ref shiftJ)) { return; }

            // Check data validity
            if (iTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }
            // Only the branch counts are compared; a branch with fewer weights than points is left
            // to the morph call to handle.
            if (iTreeGrid.PathCount != iTreeWeights.PathCount)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Grid of weights need to match the grid of points.");
                return;
            }
            if (shiftI < 1 || shiftJ < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shift value needs to be at least 1.");
                return;
            }



            // Itterate over analogous paths
            // Apply morph individually

            // Tree of curves to build
            GH_Structure<GH_Curve> oTreeCurves = new GH_Structure<GH_Curve>();

            // Convert curves to Rhino List<Curve[]>
            List<Curve[]> curveArr = new List<Curve[]>();
            // The curve tree is converted first, so a bad module tree fails before any grid
            // conversion is done.
            if (!PtUtility.PtGhTreeToListArrayCurve(iTreeCurves, ref curveArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Convert points to Rhino List<List<Point3d[]>>
            List<List<Point3d[]>> gridArr = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(iTreeGrid, ref gridArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Convert weights to Rhino List<List<double[]>>
            List<List<double[]>> weightArr = new List<List<double[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayNumber(iTreeWeights, ref weightArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Check if array structure is the same
            if(weightArr.Count != gridArr.Count )
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Points and weights grids are not equivalent structures.");
                return;
            }

            // For each local branch of grid
            for (int i = 0; i < gridArr.Count && i < weightArr.Count; i++)
            {
                // Copy grid to modify 
                GH_Path branchPath = new GH_Path(i);
                List<Point3d[]> localGrid = new List<Point3d[]>(gridArr[i]);
                List<double[]> weights = weightArr[i];

                // Morph Curves
                Curve[] localTransCurves = null;
                // The whole module list is passed to every branch, so each branch can draw any
                // module. A null result is not checked before the Length read below.
                if (!Utility.MorphTo2DGrid_List(localGrid, weights, curveArr, shiftI, shiftJ, 0, 0, ref localTransCurves))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to morph to grid.");
                    return;
                }

                // Add curves to Gh data tree
                for (int j = 0; j < localTransCurves.Length; j++)
                {
                    // Sub-branch {i;j} per morphed curve, each at index 0, same as the other morph
                    // components.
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
        protected override Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_PanelList;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("16F23E8F-8E0F-4AC5-B960-D9D9ACA404D1");
    }
}
