/*
 * Morphs pattern geometry between two point grids, weighted per grid cell, and outputs the result
 * as a Grasshopper tree. Pattern objects arrive as a tree: each branch becomes one module, and
 * each module gets a reference box, either its own bounds or one taken from the optional
 * BoundingObjects list. When Pull is on, every grid branch needs a wrapping surface; supplied
 * surfaces are used only if their count matches the grid branches, and otherwise surfaces are
 * built from the grids. Each grid branch index then drives one call to
 * PanelingTools.Utility.MorphTo3DGridVar_list, which receives every module and box.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace PTComponentLibrary
{
    public class PT_Morph3DList : GH_Component
    {
        /// <summary>
        /// Arguments are name, nickname, description, toolbar tab and panel.
        /// </summary>
        public PT_Morph3DList() : base("Morph 3D List", "ptMorph3DList", "Morph objects between 2 bounding grids with list variation", "PanelingTools", "Panel 3D")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid1", "Gd1", "First Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Second Grid points", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Weights", "W", "Grid of normalized weights(0-1)", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("PatternObjects", "PO", "input pattern objects in order", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("BoundingObjects", "BO", "input bounding objects in order", GH_ParamAccess.list);
            // The default of 1 matters because SolveInstance rejects shifts below 1.
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Pull", "p", "Smooth morphing", GH_ParamAccess.item, false);
            pManager.AddSurfaceParameter("Srf1", "S1", "First surface for Grid1 if smooth morphing", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Srf2", "S2", "Second surface for Grid2 if smooth morphing", GH_ParamAccess.list);

            // Indices follow registration order: 4 is BoundingObjects, 8 and 9 are Srf1 and Srf2.
            // Inserting or reordering inputs above them means these indices must change too.
            pManager[4].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GeometryParam("Objects", "O", "Morphed objects");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> gridPoints1 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Point> gridPoints2 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Number> weights = new GH_Structure<GH_Number>();
            GH_Structure<IGH_GeometricGoo> patternObjGoos = new GH_Structure<IGH_GeometricGoo>();
            List<IGH_GeometricGoo> boundingObjGoos = new List<IGH_GeometricGoo>();
            // No input sets these; both stay 0 when passed to the morph call.
            int baseX = 0;
            int baseY = 0;
            int shiftI = 1;
            int shiftJ = 1;
            bool pull = false;
            bool createSrf1 = false;
            bool createSrf2 = false;
            List<Surface> wrappingSrfs1 = new List<Surface>();
            List<Surface> wrappingSrfs2 = new List<Surface>();
            List<BoundingBox> bboxList = new List<BoundingBox>();
            // The active Rhino document's absolute tolerance is read once and passed to every
            // morph call.
            double tol = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            #region Input Data
            // Any missing required input ends the solve before anything is assigned to the output.
            if (!DA.GetDataTree("Grid1", out gridPoints1)) { return; }
            if (!DA.GetDataTree("Grid2", out gridPoints2)) { return; }
            if (!DA.GetDataTree("Weights", out weights)) { return; }

            // get objects from grom and convert them to rhino and store in geometry
            List<GeometryBase[]> patternModules = new List<GeometryBase[]>();
            if (!DA.GetDataTree("PatternObjects", out patternObjGoos)) { return; }
            if (!PTComponentLibrary.PtUtility.PtGhTreeToListArrayGeometry(patternObjGoos, ref patternModules))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // find the bounding box of each object
            foreach (GeometryBase[] branchObjs in patternModules)
            {
                // Each pattern branch gets one box, the union of its non-null objects. A branch
                // with no usable object keeps BoundingBox.Empty, so bboxList stays index-aligned
                // with patternModules.
                BoundingBox bb = BoundingBox.Empty;
                int usedCount = 0;
                foreach (GeometryBase obj in branchObjs)
                {
                    if (obj != null)
                    {
                        // The first non-null object sets the box directly, so BoundingBox.Empty
                        // never takes part in a union; later objects grow it.
                        if (usedCount++ == 0) { bb = obj.GetBoundingBox(true); }
                        else { bb.Union(obj.GetBoundingBox(true)); }
                    }
                }
                bboxList.Add(bb);
            }

            // get custom bounding objects instead of default bounding boxes
            if (DA.GetDataList("BoundingObjects", boundingObjGoos) && boundingObjGoos.Count > 0)
            {
                // The branch count is saved before clearing so the custom boxes can be trimmed or
                // padded to one per pattern branch.
                int branchCount = bboxList.Count;

                bboxList.Clear();
                foreach (IGH_GeometricGoo goo in boundingObjGoos)
                {
                    // Only the axis-aligned box of each bounding object is used, not its shape.
                    bboxList.Add(goo.Boundingbox);
                }
                // Example: with 3 pattern branches, 5 bounding objects lose their last 2 boxes;
                // with 1 bounding object, its box is repeated for branches 2 and 3.
                if (bboxList.Count > branchCount) { bboxList.RemoveRange(branchCount, bboxList.Count - branchCount); }
                else if (bboxList.Count < branchCount) { for (int i = bboxList.Count; i < branchCount; i++) { bboxList.Add(bboxList[bboxList.Count - 1]); } }
            }

            if (!DA.GetData("Shift_i", ref shiftI)) { return; }
            if (!DA.GetData("Shift_j", ref shiftJ)) { return; }

            if (!DA.GetData("Pull", ref pull)) { return; }

            // Surfaces are read only when Pull is on. If nothing is supplied, GetDataList returns
            // false and the matching flag asks for surfaces to be built from the grid.
            if (pull)
            {
                if (!DA.GetDataList("Srf1", wrappingSrfs1)) { createSrf1 = true; }
                if (!DA.GetDataList("Srf2", wrappingSrfs2)) { createSrf2 = true; }
            }
            #endregion

            if (gridPoints1.PathCount < 1 || gridPoints2.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path in at least one of the input grids.");
                return;
            }
            // Shifts below 1 are rejected here, after all inputs have been read.
            if (shiftI < 1 || shiftJ < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shift value needs to be at least 1.");
                return;
            }

            // convert gh tree to list of list arrays
            List<List<Point3d[]>> gridPtsList1 = new List<List<Point3d[]>>();
            // Each tree branch becomes one grid, held as a list of point arrays.
            if (!PTComponentLibrary.PtUtility.PtGhTreeToListOfListArrayPoint(gridPoints1, ref gridPtsList1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }
            List<List<Point3d[]>> gridPtsList2 = new List<List<Point3d[]>>();
            if (!PTComponentLibrary.PtUtility.PtGhTreeToListOfListArrayPoint(gridPoints2, ref gridPtsList2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }
            List<List<double[]>> weightList = new List<List<double[]>>();
            if (!PTComponentLibrary.PtUtility.PtGhTreeToListOfListArrayNumber(weights, ref weightList))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            #region if no wrapping surface, create wrapping surface
            if (pull)
            {
                // If the count does not match the grid branches, the supplied surfaces are replaced
                // by ones built from the grids.
                if (createSrf1 || wrappingSrfs1.Count != gridPtsList1.Count)
                {
                    wrappingSrfs1.Clear();
                    for (int idx1 = 0; idx1 < gridPtsList1.Count; idx1++)
                    {
                        List<Point3d[]> gridPts1 = gridPtsList1[idx1];

                        // A failed surface for any single branch ends the whole solve with no
                        // output.
                        NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(gridPts1, true);
                        if (!(srf is null))
                        {
                            wrappingSrfs1.Add(srf);
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                            return;
                        }
                    }
                }

                // Same rule for the second grid: a surface count that differs from its branch
                // count is discarded and rebuilt.
                if (createSrf2 || wrappingSrfs2.Count != gridPtsList2.Count)
                {
                    wrappingSrfs2.Clear();
                    for (int i = 0; i < gridPtsList2.Count; i++)
                    {
                        List<Point3d[]> gridPts2 = gridPtsList2[i];

                        NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(gridPts2, true);
                        if (!(srf is null))
                        {
                            wrappingSrfs2.Add(srf);
                        }
                        else
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                            return;
                        }
                    }
                }
            }

            if (pull)
            {
                // A count mismatch here does not stop the solve; it reports an error and continues
                // with plain, non-pulled morphing.
                if (wrappingSrfs1.Count != gridPtsList1.Count || wrappingSrfs2.Count != gridPtsList2.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create surfaces from grid.  Morphing will not be smooth.");
                    pull = false;
                }
            }
            #endregion

            GH_Structure<IGH_GeometricGoo> tree = new GH_Structure<IGH_GeometricGoo>();
            // Only as many branches as the shortest of the three lists are processed. Example:
            // Grid1 with 3 branches, Grid2 with 2 and Weights with 4 give output for branches 0
            // and 1.
            for (int n1 = 0; (n1 < gridPtsList1.Count) && (n1 < gridPtsList2.Count) && (n1 < weightList.Count); n1++)
            {
                List<Point3d[]> gridPts1 = gridPtsList1[n1];
                List<Point3d[]> gridPts2 = gridPtsList2[n1];
                List<double[]> weightArray = weightList[n1];

                // When Pull is off, the surface lists are never filled, so both surfaces stay
                // null.
                Surface wrapSrf1 = null;
                if (n1 < wrappingSrfs1.Count)
                    wrapSrf1 = wrappingSrfs1[n1];
                Surface wrapSrf2 = null;
                if (n1 < wrappingSrfs2.Count)
                    wrapSrf2 = wrappingSrfs2[n1];

                // The output path is the branch's position, {n1}, whatever the input tree paths
                // were.
                GH_Path path = new GH_Path(n1);
                GeometryBase[] resultObjs = null;

                // Every grid branch receives the full module list and the full box array;
                // bboxList.ToArray() builds a new copy on each iteration.
                bool success = PanelingTools.Utility.MorphTo3DGridVar_list(
                    gridPts1,
                    gridPts2,
                    weightArray,
                    patternModules,
                    bboxList.ToArray(),
                    pull,
                    wrapSrf1,
                    wrapSrf2,
                    shiftI,
                    shiftJ,
                    baseX,
                    baseY,
                    tol,
                    ref resultObjs);

                // A failure on any branch returns before SetDataTree, so results already computed
                // for earlier branches are not output either.
                if (!success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid."); return; }
                if (resultObjs == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid."); return; }

                for (int n2 = 0; n2 < resultObjs.Length; n2++)
                {
                    // The item index n2 keeps the order of the returned array within the branch.
                    tree.Insert(GH_Convert.ToGeometricGoo(resultObjs[n2]), path, n2);
                }
            }
            DA.SetDataTree(0, tree);
        }
        protected override System.Drawing.Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_3dListVar;

        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("9870952C-FF3D-49A6-8006-CF128686BD27");
    }
}
