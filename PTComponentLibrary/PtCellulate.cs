/*
 * Divides point grids into individual cells and outputs each cell's points, its outline segments
 * and a mesh. The input tree is converted into a list of grids, each a list of point rows. Each
 * grid goes to Utility.CellulateGrid. Every cell is then turned into a closed polyline, which
 * supplies both the wire segments and the input to Utility.CalculateMeshes. All three outputs
 * share the same branch scheme: {grid} for cell points, and {grid;cell} for lines and meshes.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    /// <summary>
    /// Component to divide paneling grid into cells
    /// </summary>
    public class PtCellulate : GH_Component
    {
        public PtCellulate()
            : base("Cellulate", "ptCell", "Generate individual cells and wires", "PanelingTools", "Panel 2D")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.Register_LineParam("Wires", "W", "Line wires");
            pManager.Register_PointParam("Cells", "C", "List of each cell points");
            pManager.Register_MeshParam("Meshes", "M", "Mesh cells");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghTreeGrid;
            #region[Get Input Grid]
            // No tree on input 0 ends the solve with all outputs left unset.
            if (!DA.GetDataTree(0, out ghTreeGrid))
            {
                return;
            }
            // An empty tree has no grid to cellulate, so the solve stops here with an error.
            if (ghTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }
            #endregion

            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();
            // The conversion fills grids in place; if it reports failure, nothing is output.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTreeGrid, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            #region [definition]
            List<List<Point3d[]>> gridCells = new List<List<Point3d[]>>();
            #endregion

            for (int i = 0; i < grids.Count; i++)
            {
                List<Point3d[]> grid = new List<Point3d[]>(grids[i]);

                Rhino.Geometry.Line[] wires = null;
                List<Point3d[]> cells = null;

                // One failing grid aborts the whole solve, so grids that were cellulated before it
                // are also not output.
                if (!Utility.CellulateGrid(grid, ref wires, ref cells))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to cellulate a grid.");
                    return;
                }

                // Grids that return null cells are skipped, so later grids move down one index in
                // gridCells and in the output paths.
                if (cells != null)
                {
                    gridCells.Add(cells);
                }
            }
            
            // When no grid produced cells, the solve returns without setting any output.
            if(gridCells.Count < 1)
            {
                return;
            }

            #region [set outputs]
            GH_Structure<GH_Point> cellTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Line> lines = new GH_Structure<GH_Line>();
            GH_Structure<GH_Mesh> cellMeshes = new GH_Structure<GH_Mesh>();
            for (int i = 0; i < gridCells.Count; i++)
            {
                List<Point3d[]> gridCellList = gridCells[i];
                // Each grid's data sits under {i}, where i counts only the grids that produced
                // cells.
                GH_Path pth = new GH_Path(i);
                if (!PtUtility.PtListArrayToGhTreePoint(gridCellList, ref cellTree, pth))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                    return;
                }

                Polyline[] polylines = new Polyline[gridCellList.Count];
                for (int j = 0; j < gridCellList.Count; j++)
                {
                    // Each cell gets its own branch {i;j}, so its segments stay grouped.
                    GH_Path pthLine = new GH_Path(pth);
                    pthLine = pthLine.AppendElement(j);

                    Polyline poly = new Polyline(gridCellList[j]);
                    // An open cell is closed by repeating its first point. For example, 4 corner
                    // points become 5 points and give 4 segments. A single point is left as is,
                    // has no segments and adds no lines.
                    if (!poly.IsClosed && poly.Count > 1)
                    {
                        poly.Add(poly[0]); // add close
                    }

                    polylines[j] = poly;

                    for (int k = 0; k < poly.SegmentCount; k++)
                    {
                        Line line = poly.SegmentAt(k);
                        // Segment k is stored at index k of the cell's branch, which keeps the
                        // outline order.
                        lines.Insert(new GH_Line(line), pthLine, k);
                    }
                }

                // polylines[j] belongs to cell j, so mesh j is filed under the matching {i;j}
                // path.
                var meshes = Utility.CalculateMeshes(polylines);
                for(int j = 0; j < meshes.Length; j++)
                {
                    GH_Path pthMeshes = new GH_Path(pth);
                    pthMeshes = pthMeshes.AppendElement(j);
                    cellMeshes.Insert(new GH_Mesh(meshes[j]), pthMeshes, 0);
                }
            }

            // Output indices follow the registration order: wires, cells, meshes.
            DA.SetDataTree(0, lines);
            DA.SetDataTree(1, cellTree);
            DA.SetDataTree(2, cellMeshes);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_Cellulate;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("6FB6C659-FC3B-4DE6-9EEF-B39BDC1B1278"); }
        }
    }
}
