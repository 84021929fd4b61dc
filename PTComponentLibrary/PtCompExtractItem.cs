/*
 * Picks single points out of each grid in a point tree by paired row and column indices and
 * outputs them as a point tree. SolveInstance first makes the row and column index lists the same
 * length by cycling the shorter one. It then converts the tree into one list of point rows per
 * grid. For each grid it collects the points at every in-range index pair into one array. The
 * arrays from all grids are converted together under the single target path of the Grid input.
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
    /// Extract item from grid.
    /// </summary>
    public class PtCompExtractItem : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompExtractItem class.
        /// </summary>
        public PtCompExtractItem()
            : base("Extract Item", "ptItem",
                "Extract grid item using i & j index",
                "PanelingTools", "Grid Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Row", "i", "Item row location", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Column", "j", "Item column location", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Point", "P", "Extracted points");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            var rowIndices = new List<int>();
            var colIndices = new List<int>();
            if (!DA.GetDataTree("Grid", out pointTree)) return;
            if (!DA.GetDataList("Row", rowIndices)) return;
            if (!DA.GetDataList("Column", colIndices)) return;

            if (pointTree.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }


            // The shorter index list is extended by copying its own entries from the start;
            // because added items are read again, the list cycles. Example: rows [2,4] with
            // columns [0,1,2,3,4] become rows [2,4,2,4,2], and rows [5] with three columns become
            // [5,5,5]. This reads index 0 of the shorter list, so that list needs at least one
            // entry.
            if (rowIndices.Count < colIndices.Count)
            {
                int j = 0;
                for (int i = rowIndices.Count; i < colIndices.Count; i++)
                {
                    rowIndices.Add(rowIndices[j++]);
                }
            }
            else if (colIndices.Count < rowIndices.Count)
            {
                int j = 0;
                for (int i = colIndices.Count; i < rowIndices.Count; i++)
                {
                    colIndices.Add(colIndices[j++]);
                }
            }


            List<List<Point3d[]>> gridList = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(pointTree, ref gridList))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            List<Point3d[]> returnList = new List<Point3d[]>();
            for (int k = 0; k < gridList.Count; k++)
            {
                var grid = new List<Point3d[]>(gridList[k]);
                var result = new List<Point3d>();
                // After the padding, both lists have the same count, so every pair is visited once
                // per grid.
                for (int i = 0; i < rowIndices.Count && i < colIndices.Count; i++)
                {
                    int row = rowIndices[i];
                    int col = colIndices[i];

                    // Indices are not wrapped here. A negative or too large row, or a column
                    // checked against that row's own length, is skipped, so a grid's array can be
                    // shorter than the index list or empty.
                    if (row >= 0 && col >= 0 && row < grid.Count && col < grid[row].Length)
                    {
                        result.Add(grid[row][col]);
                    }
                }
                returnList.Add(result.ToArray());
            }

            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            // Unlike the row and column components, no grid index is appended; the whole list of
            // arrays, one per grid, is passed with the one path.
            GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
            if (!PtUtility.PtListArrayToGhTreePoint(returnList, ref tree, path))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                return;
            }


            DA.SetDataTree(0, tree);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PT_ExtractItem;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("286FA936-49FD-42ED-8E80-D60DF09E041A");
    }
}
