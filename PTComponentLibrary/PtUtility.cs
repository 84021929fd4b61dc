/*
 * Converts between Grasshopper data trees and plain RhinoCommon lists of arrays, where each tree
 * branch becomes one array, i.e. one row of a point, weight, curve, brep or geometry grid. It also
 * splits a point tree into separate grids by path, breaks grids into per-cell pairs of edge
 * points, pads rows to line up with a reference grid, groups named point objects into grids, and
 * builds grid points from a surface domain or from planar and polar spacings. The tree and list
 * methods return false only for a null input container. They add to the output collections they
 * are given rather than replacing them, so callers must create those collections first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace PTComponentLibrary
{
    /// <summary>
    /// Holds only static helpers and no fields, so calls share no state and can be made in any
    /// order.
    /// </summary>
    class PtUtility
    {
        /// <summary>
        /// Turns each non-empty row into one branch under the given path with a row counter
        /// appended. Empty rows are skipped without using up a counter, so branch indices stay
        /// contiguous: with path {2} and rows of lengths 3, 0 and 4, the output is {2;0} with 3
        /// points and {2;1} with 4 points.
        /// </summary>
        public static bool PtListArrayToGhTreePoint(List<Point3d[]> rhGrid, ref GH_Structure<Grasshopper.Kernel.Types.GH_Point> grid, GH_Path path)
        {
            if (rhGrid == null)
                return false;

            int i = 0;
            foreach (Point3d[] pts_u in rhGrid)
            {
                if (pts_u.Length > 0)
                {
                    List<Grasshopper.Kernel.Types.GH_Point> gh_pts = new List<Grasshopper.Kernel.Types.GH_Point>();
                    foreach (Point3d pt in pts_u)
                        gh_pts.Add(new Grasshopper.Kernel.Types.GH_Point(pt));
                    grid.AppendRange(gh_pts, path.AppendElement(i++));
                }
            }
            return true;
        }

        /// <summary>
        /// Same as the single-grid version, but each non-null grid gets its own top index and its
        /// rows go under it. With two grids of 2 and 3 non-empty rows, the paths are
        /// {0;0},{0;1},{1;0},{1;1},{1;2}. Null grids do not use up a top index, and the row counter
        /// restarts for every grid.
        /// </summary>
        public static bool PtListOfListArrayToGhTreePoint(List<List<Point3d[]>> rhGrids, ref GH_Structure<Grasshopper.Kernel.Types.GH_Point> grid)
        {
            if (rhGrids == null)
                return false;

            int i = 0;
            foreach (List<Point3d[]> rhGrid in rhGrids)
            {
                if (rhGrid != null)
                {
                    GH_Path path = new GH_Path(i++);
                    int j = 0;
                    foreach (Point3d[] pts_u in rhGrid)
                    {
                        if (pts_u.Length > 0)
                        {
                            List<Grasshopper.Kernel.Types.GH_Point> gh_pts = new List<Grasshopper.Kernel.Types.GH_Point>();
                            foreach (Point3d pt in pts_u)
                                gh_pts.Add(new Grasshopper.Kernel.Types.GH_Point(pt));
                            grid.AppendRange(gh_pts, path.AppendElement(j++));
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads branches in the tree's path order and turns each into one array of the same
        /// length. Path values are dropped and only their order is kept. Items that are not
        /// GH_Point, including null items, are left as Point3d.Unset, so row lengths always match
        /// branch lengths.
        /// </summary>
        public static bool PtGhTreeToListArrayPoint(GH_Structure<Grasshopper.Kernel.Types.GH_Point> inGrid, ref List<Point3d[]> rhGrid)
        {
            if (inGrid == null)
                return false;

            int i = 0;
            int j = 0;
            for (i = 0; i < inGrid.PathCount; i++)
            {
                GH_Path path = inGrid.get_Path(i);
                var branch = inGrid.get_Branch(path);

                Point3d[] rhArray = new Point3d[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    Point3d pt = Point3d.Unset;
                    Grasshopper.Kernel.Types.GH_Point gh_pt = inGrid.get_DataItem(path, j) as Grasshopper.Kernel.Types.GH_Point;
                    if (gh_pt != null)
                        gh_pt.CastTo<Point3d>(out pt);

                    rhArray[j] = pt;
                }
                rhGrid.Add(rhArray);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds a list of grids from a tree by starting a new grid whenever the first path
        /// index changes. The Simplify call changes the caller's tree in place before it is read.
        /// </summary>
        public static bool PtGhTreeToListOfListArrayPoint(GH_Structure<Grasshopper.Kernel.Types.GH_Point> inGrid, ref List<List<Point3d[]>> rhGridList)
        {
            if (inGrid == null)
                return false;

            int i = 0;
            int j = 0;
            // Clean up the tree data
            inGrid.Simplify(GH_SimplificationMode.CollapseLeadingOverlaps);

            // Starting at -1 makes the first multi-index path always look like a new grid; the
            // empty list built so far is then dropped by the Count check below.
            int prev_grid_index = -1;
            List<Point3d[]> rhGrid = new List<Point3d[]>();

            // Grab pts on tree paths
            for (i = 0; i < inGrid.PathCount; i++)
            {
                GH_Path path = inGrid.get_Path(i);

                var path_index = path.Indices;
                // Paths with a single index never start a new grid, so a tree of {0},{1},{2} comes
                // out as one grid of three rows. A tree of {0;0},{0;1},{1;0} comes out as two
                // grids, with two rows and one row.
                if (path_index.Length != 1)
                {
                    if (path_index[0] != prev_grid_index)
                    {
                        // Add the completed grid data
                        prev_grid_index = path_index[0];
                        // Guards against adding the empty list that exists before the first grid,
                        // or when a grid change is detected on the very first path.
                        if (rhGrid.Count > 0)
                            rhGridList.Add(rhGrid);

                        rhGrid = new List<Point3d[]>();
                    }
                }

                var branch = inGrid.get_Branch(path);
                Point3d[] rhArray = new Point3d[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    Point3d pt = Point3d.Unset;
                    Grasshopper.Kernel.Types.GH_Point gh_pt = inGrid.get_DataItem(path, j) as Grasshopper.Kernel.Types.GH_Point;
                    if (gh_pt != null)
                        gh_pt.CastTo<Point3d>(out pt);

                    rhArray[j] = pt;
                }
                rhGrid.Add(rhArray);
            }

            // The loop only adds a grid when the next one begins, so the last grid is added here.
            if (rhGrid.Count > 0)
                rhGridList.Add(rhGrid);

            return true;
        }

        /// <summary>
        /// Number counterpart of the point reader: each branch becomes one double array in path
        /// order. Each item goes through CastTo&lt;double&gt; directly, with no type check first.
        /// </summary>
        public static bool PtGhTreeToListArrayNumber(GH_Structure<Grasshopper.Kernel.Types.GH_Number> inWgrid, ref List<double[]> wGrid)
        {
            if (inWgrid == null)
                return false;

            int i = 0;
            int j = 0;
            for (i = 0; i < inWgrid.PathCount; i++)
            {
                GH_Path path = inWgrid.get_Path(i);
                var branch = inWgrid.get_Branch(path);

                double[] rhArray = new double[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    double weight;
                    inWgrid.get_DataItem(path, j).CastTo<double>(out weight);
                    rhArray[j] = weight;
                }
                wGrid.Add(rhArray);
            }
            return true;
        }

        /// <summary>
        /// Uses the same Simplify and first-index grouping as the point version. Point and weight
        /// trees with the same layout therefore produce grids and rows at matching positions.
        /// </summary>
        public static bool PtGhTreeToListOfListArrayNumber(GH_Structure<Grasshopper.Kernel.Types.GH_Number> inWgrid, ref List<List<double[]>> wGridList)
        {
            if (inWgrid == null)
                return false;

            int i = 0;
            int j = 0;
            // Clean up the tree data
            inWgrid.Simplify(GH_SimplificationMode.CollapseLeadingOverlaps);

            int prev_grid_index = -1;
            List<double[]> wGrid = new List<double[]>();

            // Grab pts on tree paths
            for (i = 0; i < inWgrid.PathCount; i++)
            {
                GH_Path path = inWgrid.get_Path(i);
                var path_index = path.Indices;
                if (path_index.Length != 1)
                {
                    if (path_index[0] != prev_grid_index)
                    {
                        // Add the completed grid data
                        prev_grid_index = path_index[0];
                        if (wGrid.Count > 0)
                            wGridList.Add(wGrid);

                        wGrid = new List<double[]>();
                    }
                }

                var branch = inWgrid.get_Branch(path);

                double[] wArray = new double[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    double weight;
                    inWgrid.get_DataItem(path, j).CastTo<double>(out weight);
                    wArray[j] = weight;
                }
                wGrid.Add(wArray);
            }

            if (wGrid.Count > 0)
                wGridList.Add(wGrid);

            return true;
        }

        /// <summary>
        /// Number counterpart of PtListArrayToGhTreePoint. Non-empty weight rows become branches
        /// under path plus a row counter, and empty rows do not use up a counter. It returns true
        /// whenever it finishes.
        /// </summary>
        public static bool PtListArrayToGhTreeNumber(List<double[]> wGrid, ref GH_Structure<Grasshopper.Kernel.Types.GH_Number> ghWGrid, GH_Path path)
        {
            int i = 0;
            foreach (double[] weights_v in wGrid)
            {
                if (weights_v.Length > 0)
                {
                    List<Grasshopper.Kernel.Types.GH_Number> ghWeights = new List<Grasshopper.Kernel.Types.GH_Number>();
                    foreach (double weight in weights_v)
                        ghWeights.Add(new Grasshopper.Kernel.Types.GH_Number(weight));
                    ghWGrid.AppendRange(ghWeights, path.AppendElement(i++));
                }
            }
            return true;
        }

        /// <summary>
        /// Each branch becomes one Curve array in path order. Items that are not GH_Curve, or that
        /// fail the cast, stay null, so array positions still line up with branch positions.
        /// </summary>
        public static bool PtGhTreeToListArrayCurve(GH_Structure<Grasshopper.Kernel.Types.GH_Curve> inGrid, ref List<Curve[]> rhGrid)
        {
            if (inGrid == null)
                return false;

            int i = 0;
            int j = 0;
            for (i = 0; i < inGrid.PathCount; i++)
            {
                GH_Path path = inGrid.get_Path(i);
                var branch = inGrid.get_Branch(path);

                Curve[] rhArray = new Curve[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    Curve crv = null;
                    Grasshopper.Kernel.Types.GH_Curve gh_crv = inGrid.get_DataItem(path, j) as Grasshopper.Kernel.Types.GH_Curve;
                    if (gh_crv != null)
                        gh_crv.CastTo<Curve>(out crv);

                    rhArray[j] = crv;
                }
                rhGrid.Add(rhArray);
            }
            return true;
        }

        /// <summary>
        /// Tries a direct cast to GeometryBase first and falls back to GH_Convert.ToGeometryBase
        /// when that cast fails. Null items stay null.
        /// </summary>
        public static bool PtGhTreeToListArrayGeometry(GH_Structure<Grasshopper.Kernel.Types.IGH_GeometricGoo> inGrid, ref List<GeometryBase[]> rhGrid)
        {
            if (inGrid == null)
                return false;

            int i = 0;
            int j = 0;
            for (i = 0; i < inGrid.PathCount; i++)
            {
                GH_Path path = inGrid.get_Path(i);
                var branch = inGrid.get_Branch(path);

                GeometryBase[] rhArray = new GeometryBase[branch.Count];
                for (j = 0; j < branch.Count; j++)
                {
                    GeometryBase geometry = null;
                    Grasshopper.Kernel.Types.IGH_GeometricGoo gh_geometry = inGrid.get_DataItem(path, j) as Grasshopper.Kernel.Types.IGH_GeometricGoo;
                    if(gh_geometry != null)
                        if(!gh_geometry.CastTo<GeometryBase>(out geometry))
                            geometry = Grasshopper.Kernel.GH_Convert.ToGeometryBase(gh_geometry);

                    rhArray[j] = geometry;
                }
                rhGrid.Add(rhArray);
            }
            return true;
        }

        /// <summary>
        /// Each non-empty curve row becomes branch {i}, with i counting only non-empty rows from 0.
        /// Each curve is inserted at its position in the row. Unlike the point writer, there is no
        /// prefix path.
        /// </summary>
        public static bool PtListArrayToGhTreeCurve(List<Curve[]> rhGrid, ref GH_Structure<Grasshopper.Kernel.Types.GH_Curve> grid)
        {
            if (rhGrid == null)
                return false;

            int i = 0;
            int j = 0;
            foreach (Curve[] crvs_u in rhGrid)
            {
                if (crvs_u.Length > 0)
                {
                    GH_Path path = new GH_Path(i++);
                    j = 0;
                    foreach (Curve crv in crvs_u)
                        grid.Insert(new Grasshopper.Kernel.Types.GH_Curve(crv), path, j++);
                }
            }
            return true;
        }

        /// <summary>
        /// Brep counterpart of the curve writer: non-empty rows become branches {0},{1},... and
        /// each brep is inserted at its position in the row.
        /// </summary>
        public static bool PtListArrayToGhTreeBrep(List<Brep[]> rhGrid, ref GH_Structure<Grasshopper.Kernel.Types.GH_Brep> grid)
        {
            if (rhGrid == null)
                return false;

            int i = 0;
            foreach (Brep[] breps_u in rhGrid)
            {
                if (breps_u.Length > 0)
                {
                    GH_Path path = new GH_Path(i++);
                    int j = 0;
                    foreach (Brep brep in breps_u)
                        grid.Insert(new Grasshopper.Kernel.Types.GH_Brep(brep), path, j++);
                }
            }
            return true;
        }

        /// <summary>
        /// Splits a point tree into one tree per grid and returns how many it added. A null or
        /// empty tree gives 0. A tree whose first path has one index, or whose paths differ in
        /// length, is added whole as a single grid. Otherwise consecutive paths are grouped by
        /// their second-to-last index. For example, {0;0;0},{0;0;1},{0;1;0},{0;1;1} has
        /// second-to-last indices 0,0,1,1 and gives two grids of two paths each.
        /// </summary>
        public static int PtGetGridList(GH_Structure<Grasshopper.Kernel.Types.GH_Point> inGrid, ref List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>> gridList)
        {
            if (inGrid == null)
                return 0;

            if (inGrid.PathCount < 1)
                return 0;

            int pathLength = inGrid.get_Path(0).Indices.Length;
            if (pathLength == 1) // 2d patterns
            {
                GH_Structure<Grasshopper.Kernel.Types.GH_Point> newGrid = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>(inGrid, false);
                
                gridList.Add(newGrid);
                return 1;
            }

            int gridCount = 0;

            // check if all the path have the same dimension
            for (int i = 0; i < inGrid.PathCount; i++)
            {
                GH_Path path = inGrid.get_Path(i);
                if (path.Indices.Length != pathLength)
                {
                    GH_Structure<Grasshopper.Kernel.Types.GH_Point> newGrid = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>(inGrid, false);
                    
                    gridList.Add(newGrid);
                    return 1;
                }
            }

            // get the index numbers of butt
            int prevGridIndex = inGrid.get_Path(0).Indices[pathLength - 2];
            // Holds the path positions where the second-to-last index changes; each one ends the
            // previous grid and starts the next. The grouping uses consecutive runs, so if an
            // index comes back later it starts another grid.
            List<int> gridEnds = new List<int>();
            for (int j = 0; j < inGrid.PathCount; j++)
            {
                GH_Path path = inGrid.get_Path(j);
                var path_index = path.Indices;
                if (path_index[path_index.Length - 2] != prevGridIndex)
                {
                    gridEnds.Add(j);
                    prevGridIndex = path_index[path_index.Length - 2];
                }
            }

            // add the last index number
            gridEnds.Add(inGrid.PathCount);
            // gridEnds ends with PathCount, so each pair (gridStart, gridEnd) bounds one grid's
            // paths in the original order.
            int gridStart = 0;
            // Grab pts on tree paths
            foreach (var gridEnd in gridEnds)
            {
                // Each grid starts as a full structure and is trimmed down to paths gridStart
                // through gridEnd-1. The tail is removed first, from the highest position down.
                // This leaves positions below gridEnd unchanged, so the second loop can still
                // remove positions gridStart-1 down to 0 by their original numbers.
                GH_Structure<Grasshopper.Kernel.Types.GH_Point> newGrid = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>(inGrid, false);
                // Cut off the end
                for (int i = inGrid.PathCount - 1; i >= gridEnd; i--)
                {
                    GH_Path path = newGrid.get_Path(i);
                    newGrid.RemovePath(path);
                }

                // Cut off the top
                for (int i = gridStart - 1; i >= 0; i--)
                {
                    GH_Path path = newGrid.get_Path(i);
                    newGrid.RemovePath(path);
                }
                // The next grid begins where this one ended.
                gridStart = gridEnd;

                gridList.Add(newGrid);
                gridCount++;
            }

            return gridCount;
        }

        /// <summary>
        /// Breaks every grid from PtGetGridList into quad cells made from two adjacent rows and two
        /// adjacent columns. Each cell writes its two points from the earlier row to {0;s;0} and
        /// its two points from the later row to {0;s;1}, where s is a cell counter that runs across
        /// all grids. A 3×3 grid gives 2×2 = 4 cells, s = 0..3. A null input leaves outGrid empty
        /// and still returns true.
        /// </summary>
        public static bool PtFlattenGhTree(GH_Structure<Grasshopper.Kernel.Types.GH_Point> inOrgGrid, out GH_Structure<Grasshopper.Kernel.Types.GH_Point> outGrid)
        {
            List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>> gridList = new List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>>();
            PtGetGridList(inOrgGrid, ref gridList);
            
            outGrid = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>();

            int srfIndex = 0;
            foreach (GH_Structure<Grasshopper.Kernel.Types.GH_Point> gridItem in gridList)
            {
                for(int i = 1; i < gridItem.PathCount; i++)
                {
                    var path_prev = gridItem.get_Path(i-1);
                    var path_curr = gridItem.get_Path(i);
                    var branch_prev = gridItem.get_Branch(path_prev);
                    var branch_curr = gridItem.get_Branch(path_curr);

                    // Uses the shorter of the two rows, so extra points in the longer row form no
                    // cells.
                    for (int j = 1; j < branch_prev.Count && j < branch_curr.Count; j++)
                    {
                        var u_pt1 = gridItem.get_DataItem(path_prev, j-1);
                        var u_pt2 = gridItem.get_DataItem(path_prev, j);
                        // AppendElement(0) and then PrependElement(0) turn {s} into {0;s;0}. The v
                        // path below becomes {0;s;1} in the same way.
                        GH_Path u_path = new GH_Path(srfIndex);
                        u_path = u_path.AppendElement(0);
                        u_path = u_path.PrependElement(0);
                        outGrid.Insert(u_pt1, u_path, 0);
                        outGrid.Insert(u_pt2, u_path, 1);

                        var v_pt1 = gridItem.get_DataItem(path_curr, j - 1);
                        var v_pt2 = gridItem.get_DataItem(path_curr, j);
                        GH_Path v_path = new GH_Path(srfIndex);
                        v_path = v_path.AppendElement(1);
                        v_path = v_path.PrependElement(0);
                        outGrid.Insert(v_pt1, v_path, 0);
                        outGrid.Insert(v_pt2, v_path, 1);

                        // increment surface index number
                        srfIndex++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Splits two point trees into grids and cells in lockstep, using the same scheme as
        /// PtFlattenGhTree. Only grids, row pairs and columns present in both trees are used, so
        /// both outputs have the same cell numbering. srf_index_list gets one entry per cell naming
        /// the grid it came from. For example, if grid 0 yields 2 cells and grid 1 yields 1, it
        /// gets 0, 0, 1 added after any existing entries.
        /// </summary>
        public static bool PtFlatten3DGhTree(GH_Structure<Grasshopper.Kernel.Types.GH_Point> inOrgGrid1, GH_Structure<Grasshopper.Kernel.Types.GH_Point> inOrgGrid2, out GH_Structure<Grasshopper.Kernel.Types.GH_Point> outGrid1, out GH_Structure<Grasshopper.Kernel.Types.GH_Point> outGrid2, ref List<int> srf_index_list)
        {
            // inputs
            List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>> gridList1 = new List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>>();
            PtGetGridList(inOrgGrid1, ref gridList1);

            List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>> gridList2 = new List<GH_Structure<Grasshopper.Kernel.Types.GH_Point>>();
            PtGetGridList(inOrgGrid2, ref gridList2);

            // outputs
            outGrid1 = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>();
            outGrid2 = new GH_Structure<Grasshopper.Kernel.Types.GH_Point>();

            int srfIndex = 0;
            for (int i = 0; (i < gridList1.Count) && (i < gridList2.Count); i++)
            {
                GH_Structure<Grasshopper.Kernel.Types.GH_Point> gridItem1 = gridList1[i];
                GH_Structure<Grasshopper.Kernel.Types.GH_Point> gridItem2 = gridList2[i];

                for (int j = 1; (j < gridItem1.PathCount) && (j < gridItem2.PathCount); j++)
                {
                    var path1_prev = gridItem1.get_Path(j - 1);
                    var path1_curr = gridItem1.get_Path(j);
                    var branch1_prev = gridItem1.get_Branch(path1_prev);
                    var branch1_curr = gridItem1.get_Branch(path1_curr);

                    var path2_prev = gridItem2.get_Path(j - 1);
                    var path2_curr = gridItem2.get_Path(j);
                    var branch2_prev = gridItem2.get_Branch(path2_prev);
                    var branch2_curr = gridItem2.get_Branch(path2_curr);

                    // A column pair is used only if all four rows involved reach it, so the two
                    // trees cannot go out of step.
                    for (int k = 1; k < branch1_prev.Count && k < branch1_curr.Count && k < branch2_prev.Count && k < branch2_curr.Count; k++)
                    {
                        var u_pt1 = gridItem1.get_DataItem(path1_prev, k - 1);
                        var u_pt2 = gridItem1.get_DataItem(path1_prev, k);
                        GH_Path u1_path = new GH_Path(srfIndex);
                        u1_path = u1_path.AppendElement(0);
                        u1_path = u1_path.PrependElement(0);
                        outGrid1.Insert(u_pt1, u1_path, 0);
                        outGrid1.Insert(u_pt2, u1_path, 1);

                        var v_pt1 = gridItem1.get_DataItem(path1_curr, k - 1);
                        var v_pt2 = gridItem1.get_DataItem(path1_curr, k);
                        GH_Path v1_path = new GH_Path(srfIndex);
                        v1_path = v1_path.AppendElement(1);
                        v1_path = v1_path.PrependElement(0);
                        outGrid1.Insert(v_pt1, v1_path, 0);
                        outGrid1.Insert(v_pt2, v1_path, 1);

                        var u2_pt1 = gridItem2.get_DataItem(path2_prev, k - 1);
                        var u2_pt2 = gridItem2.get_DataItem(path2_prev, k);
                        GH_Path u2_path = new GH_Path(srfIndex);
                        u2_path = u2_path.AppendElement(0);
                        u2_path = u2_path.PrependElement(0);
                        outGrid2.Insert(u2_pt1, u2_path, 0);
                        outGrid2.Insert(u2_pt2, u2_path, 1);

                        var v2_pt1 = gridItem2.get_DataItem(path2_curr, k - 1);
                        var v2_pt2 = gridItem2.get_DataItem(path2_curr, k);
                        GH_Path v2_path = new GH_Path(srfIndex);
                        v2_path = v2_path.AppendElement(1);
                        v2_path = v2_path.PrependElement(0);
                        outGrid2.Insert(v2_pt1, v2_path, 0);
                        outGrid2.Insert(v2_pt2, v2_path, 1);

                        // add the outer grid indexes
                        srf_index_list.Add(i);

                        // increment surface index number
                        srfIndex++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Pads shortened rows so they line up with the reference rows. A row is only touched when
        /// the reference row is longer and the point row and weight row have equal lengths. At each
        /// position where the reference point is invalid, an Unset point and a 0 weight are
        /// inserted. For example, reference [A, Unset, C], points [P, Q] and weights [1, 1] become
        /// [P, Unset, Q] and [1, 0, 1].
        /// </summary>
        public static void PtMatchGrids(List<Point3d[]> in_rhGrid, ref List<Point3d[]>rhGrid, ref List<double[]> wGrid)
        {
            // Rows beyond the shortest of the three lists are left as they are.
            for (int i=0; i<in_rhGrid.Count && i<rhGrid.Count && i<wGrid.Count; i++)
            {
                Point3d[] in_pt_array = in_rhGrid[i];
                Point3d[] pt_array = rhGrid[i];
                double[] wt_array = wGrid[i];

                // Right branch is shorter
                if (in_pt_array.Length > pt_array.Length && pt_array.Length == wt_array.Length)
                {
                    List<Point3d> pts_list = new List<Point3d>(pt_array);
                    pts_list.Capacity = in_pt_array.Length;
                    List<double> ws_list = new List<double>(wt_array);
                    ws_list.Capacity = in_pt_array.Length;
                    bool editFlag = false;
                    for (int j = 0; j < in_pt_array.Length; j++)
                    {
                        if (!in_pt_array[j].IsValid)
                        {
                            pts_list.Insert(j, Point3d.Unset);
                            ws_list.Insert(j, 0.0);
                            editFlag = true;
                        }
                    }
                    // The arrays are replaced only when something was inserted, so rows that need
                    // no padding keep their original array.
                    if (editFlag)
                    {
                        rhGrid[i] = pts_list.ToArray();
                        wGrid[i] = ws_list.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Groups point objects into grids by name. Only references that give a valid point and
        /// whose object name contains "(" are kept, keyed by the text before the first "(". Names
        /// "A(1)" and "A(2)" therefore both go to family "A". Each family's references are ordered
        /// into one grid by PanelingTools.Utility.OrderGridByName. It returns false for an empty
        /// input list or when no grid was produced.
        /// </summary>
        public static bool PtSortGridsByGridName(List<ObjRef> pointsRefs, out List<List<Point3d[]>> grids)
        {
            grids = new List<List<Point3d[]>>();

            if (pointsRefs.Count < 1)
                return false;

            // Make a dictionary that holds the grid name and the family name.
            Dictionary<ObjRef, string> gridNameDic = new Dictionary<ObjRef, string>();

            // Add all grid names to dictionary and corresponding pointref
            foreach (ObjRef objRef in pointsRefs)
            {
                Point point = objRef.Point();
                if (point != null && point.IsValid)
                {
                    string gridName = objRef.Object().Attributes.Name;
                    // Filter only name contains (
                    int parenIndex = gridName.IndexOf("(");
                    if (parenIndex >= 0)
                    {
                        string familyName = gridName.Substring(0, parenIndex);
                        gridNameDic.Add(objRef, familyName);
                    }
                }
            }

            // Grab unique keys for grid family names
            // Distinct keeps first-seen order, so grids come out in the order their families first
            // appear in pointsRefs.
            var familyNames = gridNameDic.Values.Distinct().ToList();

            // Use unique keys to make ObjRef lists and pass into sorting algorithm
            foreach (var familyName in familyNames)
            {
                // Scans the whole dictionary once per family, so the cost grows with families
                // times points.
                List<ObjRef> familyRefs = gridNameDic.Where(item => item.Value.Equals(familyName)).Select(item => item.Key).ToList();
                if (familyRefs.Count > 0)
                {
                    List<Point3d[]> grid = PanelingTools.Utility.OrderGridByName(familyRefs);
                    grids.Add(grid);
                }
            }
            if (grids.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Samples (unum+1)×(vnum+1) points evenly in parameter space, with one row per v step and
        /// points running along u. With u domain [0,4], v domain [0,1], unum 2 and vnum 1, the
        /// spacings are 2 and 1, giving rows at v=0 and v=1 with u=0, 2 and 4. Spacing is even in
        /// parameters, not in distance on the surface.
        /// </summary>
        public static bool DivideSurfaceByDomain(Surface srf, int unum, int vnum, out List<Point3d[]> pts_grid)
        {
            pts_grid = new List<Point3d[]>();
            if (!srf.IsValid || unum < 1 || vnum < 1)
                return false;

            Interval domain_u = srf.Domain(0);
            double u_min = domain_u.Min;
            double u_spacing = (domain_u.Max - domain_u.Min) / unum;

            Interval domain_v = srf.Domain(1);
            double v_min = domain_v.Min;
            double v_spacing = (domain_v.Max - domain_v.Min) / vnum;

            for (int i = 0; i < vnum + 1; i++)
            {
                List<Point3d> pts_u = new List<Point3d>();
                for (int j = 0; j < unum + 1; j++)
                {
                    Point3d pt = srf.PointAt(u_min + j * u_spacing, v_min + i * v_spacing);
                    pts_u.Add(pt);
                }
                pts_grid.Add(pts_u.ToArray());
            }
            return true;
        }

        /// <summary>
        /// Builds v_num rows of u_num points, cycling through the spacing lists when they are
        /// shorter than the counts. With u_spacing [1, 2] and u_num 4, the offsets along u_dir are
        /// 0, 1, 3 and 4. It returns null if either spacing list is empty, and an empty list if
        /// v_num is 0 or less.
        /// </summary>
        public static List<Point3d[]> CreatePlanarGridList(Point3d base_pt, int u_num, List<double> u_spacing, Vector3d u_dir, int v_num, List<double> v_spacing, Vector3d v_dir)
        {
            List<Point3d[]> grid = new List<Point3d[]>();
            int num_u_spacing = u_spacing.Count;
            int num_v_spacing = v_spacing.Count;

            if (num_u_spacing < 1 || num_v_spacing < 1)
                return null;

            // The directions are unitized so spacings are distances. Vector3d is a struct, so the
            // caller's vectors are not changed.
            u_dir.Unitize();
            v_dir.Unitize();

            Point3d pt = base_pt;
            for (int i = 0; i < v_num; i++)
            {
                List<Point3d> u_pts = new List<Point3d>();
                for (int j = 0; j < u_num; j++)
                {
                    u_pts.Add(pt);
                    pt += u_spacing[j % num_u_spacing] * u_dir;
                }
                grid.Add(u_pts.ToArray());
                // The next row starts from the previous row's start point, not from the last point
                // of the row.
                pt = base_pt + v_spacing[i % num_v_spacing] * v_dir;
                base_pt = pt;
            }
            return grid;
        }

        /// <summary>
        /// Builds a base row of u_num points from revolve_plane's origin along its Z axis, with
        /// cycling spacings. Each later row is the base row rotated about base_plane's Z axis
        /// through its origin by the running total of v_angle, in degrees, cycling through that
        /// list. The base row is always added, so a v_num of 1 or less still gives one row. It
        /// returns null if either list is empty.
        /// </summary>
        public static List<Point3d[]> CreatePolarGridList(Plane base_plane, Plane revolve_plane, int u_num, List<double> u_spacing, int v_num, List<double> v_angle, bool full_circle)
        {
            List<Point3d[]> grid = new List<Point3d[]>();
            int num_u_spacing = u_spacing.Count;
            int num_v_angles = v_angle.Count;

            if (num_u_spacing < 1 || num_v_angles < 1)
                return null;

            // When full_circle is set, v_num is replaced by as many rows as fit below 360 degrees.
            // For v_angle [50, 100], the total is 150, so 2 full cycles give 4 rows and 300
            // degrees. Adding 50 reaches 350, which is still below 360, while adding 100 more
            // would not be, so j becomes 2 and v_num becomes 6. The rows then sit at 0, 50, 150,
            // 200, 300 and 350 degrees.
            if(full_circle)
            {
                double totalAngle = 0;
                for (int i = 0; i < v_angle.Count; i++)
                    totalAngle += v_angle[i];
                // Get the number of full cycle of curve
                v_num = (int)(360.0 / totalAngle) * num_v_angles;

                // Figure out the remain angle; the row at the remain angle itself is the first extra row
                double remainAngle = (v_num / num_v_angles) * totalAngle;
                // An exact fit adds no rows. For v_angle [90], v_num is 4 and remainAngle is
                // exactly 360, so the rows sit at 0, 90, 180 and 270 degrees.
                if(remainAngle < 360)
                {
                    int j = 1;
                    for (int i = 0; i < v_angle.Count; i++)
                    {
                        if (remainAngle + v_angle[i] < 360)
                        {
                            remainAngle += v_angle[i];
                            j++;
                        }
                        else
                            break;
                    }
                    v_num += j;
                }
            }


            // Create Base planar points
            List<Point3d> pts_base = new List<Point3d>();
            Point3d pt_base = revolve_plane.Origin;
            for (int i=0; i< u_num; i++)
            {
                pts_base.Add(pt_base);
                pt_base += u_spacing[i%num_u_spacing] * revolve_plane.ZAxis;
            }
            grid.Add(pts_base.ToArray());

            // Revolve pts
            Transform t = Transform.Identity;
            // Holds the cumulative angle in radians. Each row is rotated from pts_base by this
            // total rather than from the previous row.
            double angle = 0;
            for (int i=1; i< v_num; i++)
            {
                // Row i uses v_angle[i-1], so the first entry sets the gap between the base row
                // and row 1.
                angle += RhinoMath.ToRadians(v_angle[(i - 1) % num_v_angles]);
                t = Transform.Rotation(angle, base_plane.ZAxis, base_plane.Origin);
                List<Point3d> pts_arr = new List<Point3d>();
                for(int j=0; j<pts_base.Count; j++)
                {
                    // Point3d is a struct, so transforming this copy leaves pts_base unrotated for
                    // the rows that follow.
                    Point3d pt = pts_base[j];
                    pt.Transform(t);
                    pts_arr.Add(pt);
                }
                grid.Add(pts_arr.ToArray());
            }
            return grid;
        }
    }
}
