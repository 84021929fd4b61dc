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
    /// Grasshopper component that builds border curves for each cell in a grid branch, either
    /// straight or following a base surface.
    /// </summary>
    public class PtPanelBorder : GH_Component
    {

        public PtPanelBorder()
            : base("Generate Borders", "ptBorders",
                "Generate cells borders",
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
            // Shape values outside 0 to 3 are clamped further down, not rejected.
            pManager.AddIntegerParameter("PanelShape", "PS", "Shape: 0=Straigh, 1=Pull, 2=Iso, 3=Short", GH_ParamAccess.item);
            pManager.AddBrepParameter("Surface", "S", "Base surface", GH_ParamAccess.list);
            // Surfaces are optional because shapes 1 to 3 can fall back to surfaces built from the
            // grid itself.
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) { throw new ArgumentNullException(nameof(pManager)); }
            pManager.AddCurveParameter("Border", "C", "Border curve of panels", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> iTreeGrid;
            int iShape = 0;
            List<Brep> iSurfaces = new List<Brep>();


            // Collect Inputs
            if (!DA.GetDataTree("Grid", out iTreeGrid)) { return; }
            if (!DA.GetData("PanelShape", ref iShape)) { return; }
            // The return value is ignored because the surface input is optional; an empty list
            // leads to the fallback below.
            DA.GetDataList("Surface", iSurfaces);


            // Check data validity
            if (iTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            // Itterate over analogous paths

            // Convert to Rhino List<List<Point3d[]>>
            List<List<Point3d[]>> gridArr = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(iTreeGrid, ref gridArr))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Check if valid surfaces matching grid
            if ((iSurfaces.Count != gridArr.Count) && iShape > 0)
            {
                // Message
                if (iSurfaces.Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input surfaces ignored. Number of input surfaces is not " +
                        "equal to number of input grids. Surfaces will be created from grid.");
                }

                // Create new surfaces from points
                iSurfaces.Clear();
                foreach (List<Point3d[]> localGrid in gridArr)
                {
                    // A single grid that cannot become a surface stops the whole solve, even if
                    // other branches could have worked.
                    NurbsSurface newSrf = Utility.SurfaceFromGrid(localGrid, true);
                    if (newSrf != null)
                    {
                        iSurfaces.Add(newSrf.ToBrep());
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to generate surfaces from grids.");
                        return;
                    }
                }
            }

            // Curve shape
            if (iShape < 0) { iShape = 0; }
            else if (iShape > 3) { iShape = 3; }


            // Tree of curves to build
            GH_Structure<GH_Curve> oTreeCurves = new GH_Structure<GH_Curve>();

            // For each local branch of grid
            for (int i = 0; i < gridArr.Count; i++)
            {
                // Local grid branch
                List<Point3d[]> localGridArr = gridArr[i];
                GH_Path branchPath = new GH_Path(i);

                // Get surface
                Brep localBrep = null;
                // For shape 0 with no surfaces, localBrep stays null and the panel call gets no
                // surface.
                if (i < iSurfaces.Count)
                {
                    localBrep = iSurfaces[i];
                }

                // Create individual curve cells
                for (int j = 1; j < localGridArr.Count; j++)
                {
                    // Curve cell path
                    GH_Path curvePath = new GH_Path(branchPath);
                    curvePath = curvePath.AppendElement(j);

                    // Local grid array for generating panel
                    List<Point3d[]> cellGrid = new List<Point3d[]>() { localGridArr[j - 1], localGridArr[j] };

                    // Create curve
                    Curve[] localCrv = null;
                    // A failed call is not reported; a strip with a null result is just skipped.
                    Utility.PanelGrid(cellGrid, iShape, localBrep, ref localCrv);

                    // Add curves to Gh data tree
                    if (localCrv != null)
                    {
                        for (int k = 0; k < localCrv.Length; k++)
                        {
                            // Unlike the morph components, all curves of one strip share the path
                            // {i;j}, ordered by index k.
                            oTreeCurves.Insert(new GH_Curve(localCrv[k]), curvePath, k);
                        }
                    }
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
        protected override Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_Borders;

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5FD2452D-4D42-428B-AA06-39F83A2A968F");
    }
}
