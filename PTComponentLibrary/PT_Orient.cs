/*
 * Orients pattern objects onto every branch of a point grid via PanelingTools.Utility.OrientToGrid
 * and collects the results in a tree. The pattern objects are converted to Rhino geometry, and
 * their combined bounding box supplies defaults for any of the four reference points left unset.
 * Optional surfaces are converted to Breps and paired with grid branches by position. Each object
 * is oriented separately, so the output is one branch per grid branch and pattern object.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino;

namespace PTComponentLibrary
{
    public class PT_Orient : GH_Component
    {
        public PT_Orient() : base("Orient to Grid", "ptOrient", "Orient objects to a grid", "PanelingTools", "Panel 3D")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("PatternObjects", "PO", "input pattern object", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
            pManager.AddPointParameter("BasePt", "bP", "Base point", GH_ParamAccess.item);
            pManager.AddPointParameter("xPt", "xP", "X direction point", GH_ParamAccess.item);
            pManager.AddPointParameter("yPt", "yP", "Y direction point", GH_ParamAccess.item);
            pManager.AddPointParameter("RefPt", "rP", "4th reference point", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rigid", "R", "Rigid orient", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip", "F", "Flip", GH_ParamAccess.item, false);
            pManager.AddSurfaceParameter("Srf", "S", "Base surface for smooth morphing", GH_ParamAccess.list);
            // Indices 4 to 7 are the four reference points and 10 is Srf; these indices must track
            // any change to the registration order.
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[10].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GeometryParam("Objects", "O", "Oriented objects");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> gridPoints = new GH_Structure<GH_Point>();
            List<GeometryBase> patternObjs = new List<GeometryBase>();
            List<IGH_GeometricGoo> patObjGoos = new List<IGH_GeometricGoo>();
            // If no pattern object converts, this default box stays in place and supplies the
            // fallback reference corners.
            BoundingBox totalBBox = new BoundingBox();
            int baseX = 0;
            int baseY = 0;
            int shiftI = 1;
            int shiftJ = 1;
            // Both lengths stay 1; no input changes them before they are passed to OrientToGrid.
            int xLength = 1;
            int yLength = 1;
            bool rigid = false;
            List<Surface> wrappingSrfs = new List<Surface>();
            Point3d basePoint = Point3d.Unset;
            Point3d xPoint = Point3d.Unset;
            Point3d yPoint = Point3d.Unset;
            Point3d refPoint = Point3d.Unset;
            bool flip = false;

            #region Input Data
            if (!DA.GetDataTree("Grid", out gridPoints)) { return; }

            #region PatternObjects
            if (!DA.GetDataList("PatternObjects", patObjGoos)) { return; }
            bool firstObj = true;
            foreach (IGH_GeometricGoo goo in patObjGoos)
            {
                // Objects that fail to convert are skipped, so pattern indices in the output count
                // only converted objects.
                GeometryBase rhinoGeo = GH_Convert.ToGeometryBase(goo);
                if (rhinoGeo != null)
                {
                    patternObjs.Add(rhinoGeo);
                    // The first box is assigned rather than unioned, so the default-constructed
                    // box does not take part in the union.
                    if (firstObj)
                    {
                        totalBBox = rhinoGeo.GetBoundingBox(true);
                    }
                    else
                    {
                        totalBBox.Union(rhinoGeo.GetBoundingBox(true));
                    }
                    firstObj = false;
                }
            }
            #endregion

            if (!DA.GetData("Shift_i", ref shiftI)) { return; }
            if (!DA.GetData("Shift_j", ref shiftJ)) { return; }

            #region 4 reference points
            // The return value is discarded on purpose: an unset or invalid point falls back to a
            // bottom corner of the combined box. Here that is min x, min y, min z; the next three
            // use max x/min y, min x/max y and max x/max y, all at min z.
            _ = DA.GetData("BasePt", ref basePoint);
            if (!basePoint.IsValid) { basePoint = totalBBox.Corner(true, true, true); }

            _ = DA.GetData("xPt", ref xPoint);
            if (!xPoint.IsValid) { xPoint = totalBBox.Corner(false, true, true); }

            _ = DA.GetData("yPt", ref yPoint);
            if (!yPoint.IsValid) { yPoint = totalBBox.Corner(true, false, true); }

            _ = DA.GetData("RefPt", ref refPoint);
            if (!refPoint.IsValid) { refPoint = totalBBox.Corner(false, false, true); }
            #endregion

            if (!DA.GetData("Rigid", ref rigid)) { return; }
            if (!DA.GetData("Flip", ref flip)) { return; }

            // Null surfaces are dropped, which shifts the pairing: with surfaces A, null, C, grid
            // branch 1 gets C and branch 2 gets none.
            _ = DA.GetDataList("Srf", wrappingSrfs);
            List<Brep> grdSrfs = new List<Brep>();
            for (int i = 0; i < wrappingSrfs.Count; i++)
            {
                if (wrappingSrfs[i] != null)
                {
                    grdSrfs.Add(wrappingSrfs[i].ToBrep());
                }
            }
            #endregion

            if (gridPoints.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path in the input grid.");
                return;
            }
            if (shiftI < 1 || shiftJ < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shift value needs to be at least 1.");
                return;
            }

            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(gridPoints, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            GH_Structure<IGH_GeometricGoo> tree = new GH_Structure<IGH_GeometricGoo>();

            // All grid branches are processed; a branch without a paired surface passes null.
            for (int n1 = 0; n1 < grids.Count; n1++)
            {
                List<Point3d[]> gridPts = grids[n1];

                Rhino.Geometry.Brep gridSrf = null;
                if (n1 < grdSrfs.Count)
                {
                    gridSrf = grdSrfs[n1];
                }

                int patternIndex = 0;

                foreach (var patternObj in patternObjs)
                {
                    // Each object is wrapped in its own one-element array, so every object gets a
                    // separate orient call.
                    GeometryBase[] objsAttArray = { patternObj };
                    GeometryBase[] resultObjs = null;

                    bool success = PanelingTools.Utility.OrientToGrid(gridPts, objsAttArray, basePoint, xPoint, yPoint, refPoint, rigid, gridSrf, shiftI, shiftJ, baseX, baseY, flip, xLength, yLength, ref resultObjs);

                    // Any failure returns before SetDataTree, so nothing is output for this solve.
                    if (!success) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid."); return; }
                    if (resultObjs == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid."); return; }

                    // Example: grid branch 2 and pattern index 1 give path {2;1}.
                    GH_Path path = new GH_Path(n1);
                    path = path.AppendElement(patternIndex++);

                    for (int n2 = 0; n2 < resultObjs.Length; n2++)
                    {
                        tree.Insert(GH_Convert.ToGeometricGoo(resultObjs[n2]), path, n2);
                    }
                }
            }

            DA.SetDataTree(0, tree);
        }
        protected override System.Drawing.Bitmap Icon => PTComponentLibrary.Properties.Resources.PT_Orient;

        public override Guid ComponentGuid => new Guid("9EB5C920-3679-4807-95D2-B37DDC72A640");
    }
}
