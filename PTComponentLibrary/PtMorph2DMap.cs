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
    /// Grasshopper component that assigns one pattern curve per grid branch in list order,
    /// optionally flattening the grid so each cell becomes its own branch.
    /// </summary>
    public class PtMorph2DMap : GH_Component
    {
        public PtMorph2DMap()
            : base("Morph 2D Map", "ptMorph2DMap",
                "Morph list of curves to the corresponding grid cells",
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
            // Flatten and Repeat have no defaults, so the component waits until both are supplied.
            pManager.AddBooleanParameter("Flatten", "F", "Flatten grid into list of cells", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Repeat", "R", "Repeat last module if short", GH_ParamAccess.item);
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
            bool iFlatten = true;
            bool iRepeat = false;

            // Collect Inputs
            if (!DA.GetDataTree("Grid", out iTreeGrid)) { return; }
            if (!DA.GetDataList("PatternCurves", iCurves)) { return; }
            if (!DA.GetData("Flatten", ref iFlatten)) { return; }
            if (!DA.GetData("Repeat", ref iRepeat)) { return; }

            // Check data validity
            if (iTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }
            // The first curve is read before the loop, so an empty list must be rejected here to
            // avoid an index error.
            if (iCurves.Count < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Empty list of modules.");
                return;
            }



            // Optional flatten grid structure into branches with one cell for full spatial mapping
            List<List<Point3d[]>> gridArr = new List<List<Point3d[]>>();
            // With Flatten on, each cell becomes its own branch, so curve i maps to cell i; with
            // it off, curve i covers every cell of branch i.
            if (iFlatten)
            {
                // Convert remaining 2D grid to Rhino List<List<Point3d[]>>
                GH_Structure<GH_Point> flatGrid;
                PtUtility.PtFlattenGhTree(iTreeGrid, out flatGrid);

                if (!PtUtility.PtGhTreeToListOfListArrayPoint(flatGrid, ref gridArr))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
            }
            else
            {
                // Convert to Rhino List<List<Point3d[]>>
                if (!PtUtility.PtGhTreeToListOfListArrayPoint(iTreeGrid, ref gridArr))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
            }

            // Itterate over analogous paths
            // Apply morph individually

            // Tree of curves to build
            GH_Structure<GH_Curve> oTreeCurves = new GH_Structure<GH_Curve>();


            // For each local branch of grid
            Curve currCurve = iCurves[0];
            // Grid branches and curves pair by index; with 5 branches and 3 curves, branches 3 and
            // 4 either reuse curve 2 (Repeat) or get nothing.
            for (int i = 0; i < gridArr.Count; i++)
            {

                // Check for valid item
                if (i < iCurves.Count)
                {
                    currCurve = iCurves[i];
                }
                else
                {
                    // Without Repeat the loop ends at the first branch past the curve list, so
                    // later branches produce no output.
                    if (!iRepeat) { break; }
                }
                
                // Copy grid to modify 
                List<Point3d[]> localGrid = new List<Point3d[]>(gridArr[i]);
                GH_Path branchPath = new GH_Path(i);

                // Morph Curves
                Curve[] localTransCurves = null;
                // Shift 1,1 places the single curve in every cell of the branch, so with
                // flattening each call fills exactly one cell.
                if (!Utility.MorphTo2DGrid(localGrid, new Curve[] { currCurve }, 1, 1, 0, 0, ref localTransCurves)
                    || localTransCurves == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to morph to grid.");
                    return;
                }

                // Add curves to Gh data tree
                for (int j = 0; j < localTransCurves.Length; j++)
                {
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
        protected override System.Drawing.Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_PanelMorphMap;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BC8D44FC-778A-4C05-A80C-41658686F2B5");
    }
}
