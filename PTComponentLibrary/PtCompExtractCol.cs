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
    /// Extract j index from a grid.
    /// </summary>
    public class PtCompExtractCol : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompExtractCol class.
        /// </summary>
        public PtCompExtractCol()
            : base("Extract Column", "ptCol",
                "Extract column from a grid",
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
            pManager.AddIntegerParameter("Col", "j", "Column index", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_PointParam("Points", "P", "List of points");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            var colIndices = new List<int>();
            if (!DA.GetDataTree("Grid", out pointTree)) return;
            if (!DA.GetDataList("Col", colIndices)) return;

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


            // For each requested column index, one point is taken from every row, so the result
            // runs across the rows of the grid.
            var newGridList = new List<List<Point3d[]>>();
            for (int k = 0; k < gridList.Count; k++)
            {
                var columns = new List<Point3d[]>();
                var grid = new List<Point3d[]>(gridList[k]);
                for (int i = 0; i < colIndices.Count; i++)
                {
                    var column = new List<Point3d>();
                    for (int j = 0; j < grid.Count; j++)
                    {
                        var row = grid[j];
                        // The index is wrapped in each row by that row's own length. An empty row
                        // gives no point.
                        int colIndex = colIndices[i];
                        if (row.Length > 0) colIndex %= row.Length;
                        if (colIndex < 0)
                        {
                            colIndex += row.Length;
                        }
                        if (colIndex < row.Length && colIndex >= 0)
                        {
                            column.Add(row[colIndex]);
                        }
                    }
                    // Rows that give no point leave no gap, so one column array can be shorter
                    // than the number of rows.
                    columns.Add(column.ToArray());
                }
                newGridList.Add(columns);
            }


            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            for (int i = 0; i < newGridList.Count; i++)
            {
                var itemList = newGridList[i];
                GH_Path path = new GH_Path(DA.ParameterTargetPath(0));
                // The grid index is appended to keep the columns from each grid in their own
                // branches.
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
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PT_ExtractCol;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("23F6E5EF-7474-4F0C-897A-73DAB7BB4436");
    }
}
