/*
 * Copies whole rows out of each grid in a point tree by row index and outputs them as a point
 * tree; indices wrap, so negative values count from the end. SolveInstance converts the tree into
 * one list of point rows per grid and builds, for each grid, one output row per requested index.
 * Each grid's rows are written under the Grid input's target path with the grid index appended.
 * Any failed conversion ends the solve with an error and no output.
 */
using System;
using System.Linq;
using System.Collections.Generic;


using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using static PanelingTools.Utility;

namespace PTComponentLibrary
{
    /// <summary>
    /// Extract i index from a grid.
    /// </summary>
    public class PtCompExtractRow : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompExtractRow class.
        /// </summary>
        public PtCompExtractRow()
            : base("Extract Row", "ptRow",
                "Extract row from a grid",
                "PanelingTools", "Grid Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Row", "i", "Row index", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Points", "P", "List of points");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            var rowIndices = new List<int>();
            if (!DA.GetDataTree("Grid", out pointTree)) return;
            if (!DA.GetDataList("Row", rowIndices)) return;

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

            var newGridList = new List<List<Point3d[]>>();
            for (int k = 0; k < gridList.Count; k++)
            {
                var rows = new List<Point3d[]>();
                var grid = new List<Point3d[]>(gridList[k]);
                for (int i = 0; i < rowIndices.Count; i++)
                {
                    var row = new List<Point3d>();
                    int rowIndex = rowIndices[i];
                    // C# % keeps the sign of the left operand, so negative results need the shift
                    // below. Example with 4 rows: 5 gives 1; -1 gives -1, then 3, the last row;
                    // and -5 gives -1, then 3.
                    rowIndex %= grid.Count;
                    if (rowIndex < 0)
                    {
                        rowIndex += grid.Count;
                    }

                    // After wrapping, the index always lies between 0 and grid.Count - 1, so this
                    // check passes for any grid that has rows.
                    if (rowIndex < grid.Count && rowIndex >= 0)
                    {
                        // The row's points are copied one by one into a new list, so the output
                        // arrays are separate from the grid's arrays.
                        for (int j = 0; j < grid[rowIndex].Length; j++)
                        {
                            row.Add(grid[rowIndex][j]);
                        }

                    }
                    // One array is added per requested index, in request order, so duplicate
                    // indices repeat the same row.
                    rows.Add(row.ToArray());
                }
                newGridList.Add(rows);
            }

            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            for (int i = 0; i < newGridList.Count; i++)
            {
                var itemList = newGridList[i];
                GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
                // Grid k goes under the target path with k appended; for example, target {0} and
                // the second grid give {0;1}.
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(itemList, ref tree, path))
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
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PT_ExtractRow;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B8383B40-922C-49AD-85CE-9B945D8F8386");
    }
}
