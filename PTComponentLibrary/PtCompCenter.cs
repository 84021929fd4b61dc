/*
 * Turns each grid in a point tree into its center grid and writes the results back as a point
 * tree; each grid can be guided by its own surface. SolveInstance reads the tree and converts it
 * into one list of point rows per grid. It pairs every grid with a surface or with null, then
 * replaces each grid with the result of ExtractCenterGrid. Finally it rebuilds a tree with one
 * branch group per grid index. If any grid fails, the solve stops with an error and no output is
 * set.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using static PanelingTools.Utility;


namespace PTComponentLibrary
{
    /// <summary>
    /// Extract center grid from a grid.
    /// </summary>
    public class PtCompCenter : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompCenter class.
        /// </summary>
        public PtCompCenter()
            : base("Center Grid", "ptCenter",
                "Extract center grid",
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
            pManager.AddSurfaceParameter("Surface", "S", "Grid surface", GH_ParamAccess.list);
            // Surface is optional, so the result of DA.GetDataList for it is not checked and
            // srfList may stay empty.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            var srfList = new List<Surface>();
            if (!DA.GetDataTree("Grid", out pointTree)) return;
            DA.GetDataList("Surface", srfList);

            if (pointTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }

            List<List<Point3d[]>> gridList = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(pointTree, ref gridList))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Pads the surface list so there is one entry per grid. With no surfaces, every grid
            // gets null; otherwise the last given surface is repeated. Example: 3 grids and 1
            // surface S give i=1 adding srfList[0] and i=2 adding srfList[1], so the list becomes
            // S, S, S. Surfaces beyond the grid count are ignored by the loop below.
            if (srfList.Count < gridList.Count)
            {
                if (srfList.Count < 1)
                {
                    for (int i = 0; i < gridList.Count; i++)
                    {
                        srfList.Add(null);
                    }
                }
                else
                {
                    for (int i = srfList.Count; i < gridList.Count; i++)
                    {
                        srfList.Add(srfList[i - 1]);
                    }
                }
            }


            for (int i = 0; i < gridList.Count && i < srfList.Count; i++)
            {
                // A null surface passes a null Brep through the null-conditional call instead of
                // throwing.
                var centerGrid = ExtractCenterGrid(gridList[i], srfList[i]?.ToBrep());
                if (centerGrid == null || centerGrid.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to change grid direction");
                    return;
                }
                else
                {
                    // The center grid replaces the input grid in place, so gridList holds only
                    // results once the loop ends.
                    gridList[i] = centerGrid;
                }
            }

            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            for (int i = 0; i < gridList.Count; i++)
            {
                var grid = gridList[i];
                // Each grid goes under the component's target path for the Grid input with the
                // grid index appended; for example, target {0} and grid 2 give {0;2}.
                GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(grid, ref tree, path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                    return;
                }
            }

            DA.SetDataTree(0, tree);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PT_Center;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3EDBFD47-B143-4287-8B3F-16349ADD9741");
    }
}
