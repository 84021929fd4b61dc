/*
 * Reports, for every point of each grid in a point tree, its row index and its position within
 * that row, as two number trees shaped like the grid. SolveInstance converts the tree into one
 * list of point rows per grid. It then builds matching arrays of row numbers and column numbers
 * without reading the point values. Both trees are written with one path per grid. A failed
 * conversion stops the solve with an error and leaves both outputs unset.
 */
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
    /// Extract the i and j index from a grid.
    /// </summary>
    public class PtCompExtractIndices : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompExtractIndices class.
        /// </summary>
        public PtCompExtractIndices()
            : base("Extract Grid Indices", "ptIndices",
                "Extract grid indices (i and j location)",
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
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_IntegerParam("I_Indices", "I", "Extracted i indices");
            pManager.Register_IntegerParam("J_Indices", "J", "Extracted j indices");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> pointTree;
            if (!DA.GetDataTree("Grid", out pointTree)) return;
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

            List<List<double[]>> iValueList = new List<List<double[]>>();
            List<List<double[]>> jValueList = new List<List<double[]>>();

            for (int i = 0; i < gridList.Count; i++)
            {
                var grid = new List<Point3d[]>(gridList[i]);
                var iList = new List<double[]>();
                var jList = new List<double[]>();
                for (int j = 0; j < grid.Count; j++)
                {
                    var row = grid[j];
                    var iResult = new List<double>();
                    var jResult = new List<double>();
                    for (int k = 0; k < row.Length; k++)
                    {
                        // The row number j is stored as i and the point position k as j, matching
                        // the grid's i-row, j-column naming.
                        iResult.Add(j);
                        jResult.Add(k);
                    }
                    iList.Add(iResult.ToArray());
                    jList.Add(jResult.ToArray());
                }
                iValueList.Add(iList);
                jValueList.Add(jList);
            }

            GH_Structure<GH_Number> iTree = new GH_Structure<GH_Number>();
            GH_Structure<GH_Number> jTree = new GH_Structure<GH_Number>();
            // Both lists were filled together with one entry per grid, so their counts are equal
            // and the two checks stop at the same point.
            for (int i = 0; i < iValueList.Count && i < jValueList.Count; i++)
            {
                var iIndices = iValueList[i];
                var jIndices = jValueList[i];
                // Paths start from a fixed 0 rather than the input's target path, so grid i always
                // lands at {0;i} in both outputs.
                GH_Path path = new GH_Path(0);
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreeNumber(iIndices, ref iTree, path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                    return;
                }

                if (!PtUtility.PtListArrayToGhTreeNumber(jIndices, ref jTree, path))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                    return;
                }
            }
            // Both trees are set only after every grid has converted; an error above returns
            // before either output is written.
            DA.SetDataTree(0, iTree);
            DA.SetDataTree(1, jTree);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PT_Extracij;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F38F6324-ABA8-4285-9845-2C76AFFD12A7");
    }
}
