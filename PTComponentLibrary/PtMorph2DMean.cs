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
    /// Grasshopper component that blends start and end pattern curves per cell by a weight, using a
    /// weight grid that matches the point grid.
    /// </summary>
    public class PtMorph2DMean : GH_Component
    {
        public PtMorph2DMean()
            : base("Morph 2D Mean", "ptMorph2DMean",
                "Morph curves to grid cells with mean variation",
                "PanelingTools", "Panel 2D")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) { throw new ArgumentNullException(nameof(pManager)); }
            pManager.AddPointParameter("Grid", "Gd", "Grid of points", GH_ParamAccess.tree);
            // Weights are expected in the 0 to 1 range, from start pattern to end pattern; this
            // component does not clamp or check them.
            pManager.AddNumberParameter("Weights", "W", "Grid of normalized weights(0-1)", GH_ParamAccess.tree);
            pManager.AddCurveParameter("PatternCurvesS", "S", "Start pattern curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("PatternCurvesE", "E", "End pattern curves", GH_ParamAccess.list);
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
            List<Curve> iCurvesStart = new List<Curve>();
            List<Curve> iCurvesEnd = new List<Curve>();
            int shiftI = 1;
            int shiftJ = 1;

            // Collect Inputs
            if (!DA.GetDataTree("Grid", out iTreeGrid)) { return; }
            if (!DA.GetDataTree("Weights", out iTreeWeights)) { return; }
            if (!DA.GetDataList("PatternCurvesS", iCurvesStart)) { return; }
            if (!DA.GetDataList("PatternCurvesE", iCurvesEnd)) { return; }
            if (!DA.GetData("Shift_i", ref shiftI)) { return; }
            if (!DA.GetData("Shift_j", ref shiftJ)) { return; }

            // Check data validity
            if (iTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }
            if (shiftI < 1 || shiftJ < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shift value needs to be at least 1.");
                return;
            }
            // This compares only the number of branches, not the number of points or weights in
            // each branch.
            if(iTreeGrid.PathCount != iTreeWeights.PathCount)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Grid of weights need to match the grid of points.");
                return;
            }



            // Itterate over analogous paths
            // Apply morph individually

            // Tree of curves to build
            GH_Structure<GH_Curve> oTreeCurves = new GH_Structure<GH_Curve>();

            // Convert points to Rhino List<List<Point3d[]>>
            List<List<Point3d[]>> gridArr = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(iTreeGrid, ref gridArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Convert weights to Rhino List<List<double[]>>
            List<List<double[]>> weightArr = new List<List<double[]>>();
            // Weights are converted with the same layout as the points, so each branch gives a
            // list of rows that sits beside the point rows.
            if (!PtUtility.PtGhTreeToListOfListArrayNumber(iTreeWeights, ref weightArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Check if array structure is the same
            if (weightArr.Count != gridArr.Count)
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
                // Unlike the other morph components, a null result is not checked here, so a call
                // that succeeds but returns no array would fail on the Length read below.
                if (!Utility.MorphTo2DGrid_Mean(localGrid, weights, iCurvesStart.ToArray(), iCurvesEnd.ToArray(),
                    shiftI, shiftJ, 0, 0, ref localTransCurves))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to morph to grid.");
                    return;
                }

                // Add curves to Gh data tree
                for (int j = 0; j < localTransCurves.Length; j++)
                {
                    // Output layout matches the plain morph: sub-branch {i;j} per curve, each at
                    // index 0.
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
        protected override Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_Custom2dMean;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("522454C4-4D36-46AB-8D6C-6CEF757475B7");
    }
}
