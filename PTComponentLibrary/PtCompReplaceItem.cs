/*
 * Returns a copy of a point tree in which chosen items are overwritten by given points. Item n
 * goes to the branch at position Row[n] in the tree's path order, and to index Column[n] inside
 * that branch. The shorter of the two index lists is first extended by repeating its own values,
 * so that both lists have the same length. Any index out of range stops the solve with a warning
 * and no output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Drawing;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompReplaceItem : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompReplaceItem class.
        /// </summary>
        public PtCompReplaceItem()
            : base("Replace", "ptReplace", "Replace list of points using i and j locations",
                  "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null)
            {
                throw new ArgumentNullException("pManager");
            }

            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Items", "T", "Items", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Row", "i", "Items row index", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Column", "j", "Items column index", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null)
            {
                throw new ArgumentNullException("pManager");
            }

            pManager.Register_PointParam("Grid", "Gd", "Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> PointsGH;
            List<int> rowIndices = new List<int>();
            List<int> columnIndices = new List<int>();
            List<Point3d> Items = new List<Point3d>();

            if (!DA.GetDataTree("Grid", out PointsGH))
            {
                return;
            }

            // All four inputs are required; a missing one ends the solve before any checks run.
            if (!DA.GetDataList("Items", Items))
            {
                return;
            }

            if (!DA.GetDataList("Row", rowIndices))
            {
                return;
            }

            if (!DA.GetDataList("Column", columnIndices))
            {
                return;
            }

            if (PointsGH.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
                return;
            }

            // This passes when the item count equals either index count; it rejects only when the
            // item count matches neither.
            if (Items.Count != rowIndices.Count && Items.Count != columnIndices.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input need to have matching length.");
                return;
            }

            // The shorter index list is padded by cycling through its own entries from the start.
            // Example: rows [2, 5] with columns [0, 1, 3] become rows [2, 5, 2]; rows [4] with
            // columns [0, 1, 2] become [4, 4, 4], because j also reads entries that were just
            // added.
            if (rowIndices.Count < columnIndices.Count)
            {
                int j = 0;
                for (int i = rowIndices.Count; i < columnIndices.Count; i++)
                {
                    rowIndices.Add(rowIndices[j++]);
                }
            }
            else if (columnIndices.Count < rowIndices.Count)
            {
                int j = 0;
                for (int i = columnIndices.Count; i < rowIndices.Count; i++)
                {
                    columnIndices.Add(columnIndices[j++]);
                }
            }

            // The edits are made on this new structure, built from the input tree with shallow set
            // to false, so the input's branches are not written to.
            GH_Structure<GH_Point> GridGH = new GH_Structure<GH_Point>(PointsGH, false);

            for (int i = 0; i < Items.Count; i++)
            {
                // Row is a position in the tree's path list, not a path value: 0 picks the first
                // branch whatever its path is.
                if (rowIndices[i] >= 0 && rowIndices[i] < GridGH.PathCount)
                {
                    var path = GridGH.get_Path(rowIndices[i]);
                    var list = GridGH.get_Branch(path);
                    // Column is a position within that branch; it can only replace an existing
                    // item, never append one.
                    if (columnIndices[i] < 0 || columnIndices[i] >= list.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "j is out of bound.");
                        return;
                    }
                    var point = new GH_Point(Items[i]);
                    // Writing through get_DataList(path) changes the branch stored in GridGH
                    // itself.
                    GridGH.get_DataList(path)[columnIndices[i]] = point;
                }
                else
                {
                    // Returning here discards the replacements already made, because the output is
                    // set only after the loop finishes.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "i is out of bound.");
                    return;
                }
            }

            DA.SetDataTree(0, GridGH);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_InsertItem;
            }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this value in saved definitions, so it has
            // to stay fixed.
            get { return new Guid("{AA4AD6C1-2787-455A-B9FD-F231F1E2B453}"); }
        }
    }
}
