/*
 * Morphs one module per grid cell, pairing the nth pattern object with the nth space between two
 * point grids, and returns the results as a geometry tree. SolveInstance records one reference box
 * per module, which the bounding objects' boxes replace when supplied. It converts the grid trees
 * to matching lists, either flattened together with a loopPath that links each entry to its source
 * grid, or left as whole grids. With Pull on, it uses or builds surfaces per source grid and picks
 * one per entry. Each entry is then filled by MorphTo3DGrid_list with the module and box at the
 * same index, and Repeat decides what happens when modules run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// This component morphs geometry so it can be placed along a curved 3D grid.
    /// </summary>
    public class PT_Morph3DMap : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PT_Morph3DMap class.
        /// </summary>
        public PT_Morph3DMap()
            : base("Morph 3D Map", "ptMorph3DMap",
                "Morph list of objects to the corresponding grid cells",
                "PanelingTools", "Panel 3D")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs are read by name in SolveInstance and by index for the Optional flags below,
            // so names and order must stay in step with both.
            pManager.AddPointParameter("Grid1", "Gd1", "First Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Second Grid points", GH_ParamAccess.tree);

            pManager.AddGeometryParameter("PatternObjects", "PO", "input pattern objects", GH_ParamAccess.list);
            pManager.AddGeometryParameter("BoundingObjects", "BO", "input bounding objects for pattern", GH_ParamAccess.list);
            // Flatten defaults to true and decides whether the grid trees go through
            // PtFlatten3DGhTree before conversion or are converted whole.
            pManager.AddBooleanParameter("Flatten", "F", "Flatten grid into list of cells", GH_ParamAccess.item, true);
            // With Repeat false, entries past the last module get no output; with Repeat true they
            // reuse the last module.
            pManager.AddBooleanParameter("Repeat", "R", "Repeat last module if short", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Pull", "p", "Smooth morphing", GH_ParamAccess.item, false);
            pManager.AddSurfaceParameter("Srf1", "S1", "First surface for Grid1 if smooth morphing", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Srf2", "S2", "Second surface for Grid2 if smooth morphing", GH_ParamAccess.list);

            // Index 3 is BoundingObjects, 7 and 8 are Srf1 and Srf2; all other inputs have
            // defaults or are required.
            pManager[3].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GeometryParam("Objects", "O", "Morphed objects");

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> grid1 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Point> grid2 = new GH_Structure<GH_Point>();
            List<GeometryBase> geom = new List<GeometryBase>();
            List<IGH_GeometricGoo> geomGoo = new List<IGH_GeometricGoo>();

            List<IGH_GeometricGoo> boundaryGeomGoo = new List<IGH_GeometricGoo>();
            bool flatten = true;
            bool repeat = false;

            bool pull = false;
            bool gotSrfs1 = false;
            bool gotSrfs2 = false;
            List<Surface> srfs1 = new List<Surface>();
            List<Surface> srfs2 = new List<Surface>();
            // moduleBoxes runs parallel to geom by index: entry g is the reference box for module
            // g.
            List<BoundingBox> moduleBoxes = new List<BoundingBox>();

            if (!DA.GetDataTree("Grid1", out grid1)) return;
            if (!DA.GetDataTree("Grid2", out grid2)) return;
            if (!DA.GetDataList("PatternObjects", geomGoo)) return;
            foreach (IGH_GeometricGoo goo in geomGoo)
            {
                GeometryBase geo = null;
                // Objects that convert by neither cast nor GH_Convert are dropped, which moves
                // later modules down one index against the grid entries.
                if (!goo.CastTo<GeometryBase>(out geo))
                {
                    geo = Grasshopper.Kernel.GH_Convert.ToGeometryBase(goo);
                }
                if (geo != null)
                {
                    geom.Add(geo);
                    moduleBoxes.Add(geo.GetBoundingBox(true));
                }
            }
            // At least one module must convert, which lets module start as geom[0] below without a
            // bounds check.
            if (geom.Count < 1)
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Empty list of modules.");

                return;
            }

            // Bounding objects replace all module boxes, one box each in input order, and box g
            // then serves module g whatever the two counts; they are not cast, so none are
            // skipped.
            if (DA.GetDataList("BoundingObjects", boundaryGeomGoo))
            {
                moduleBoxes.Clear();
                foreach (IGH_GeometricGoo goo in boundaryGeomGoo)
                {
                    moduleBoxes.Add(goo.Boundingbox);
                }
            }
            //get flatten
            if (!DA.GetData("Flatten", ref flatten)) return;
            //get repeat
            if (!DA.GetData("Repeat", ref repeat)) return;
            //get pull
            if (!DA.GetData("Pull", ref pull)) return;
            // Surfaces are read only when Pull is on; gotSrfs1 and gotSrfs2 record whether
            // anything came in.
            if (pull)
            {
                gotSrfs1 = DA.GetDataList("Srf1", srfs1);
                gotSrfs2 = DA.GetDataList("Srf2", srfs2);
            }
            
            //validate input
            if (grid1.PathCount < 1 || grid2.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path in at least one of the input grids.");
                return;
            }

            //prepare output
            List<List<Point3d[]>> ptLst1 = new List<List<Point3d[]>>();
            List<List<Point3d[]>> ptLst2 = new List<List<Point3d[]>>();
            //path for loop later
            List<int> loopPath = new List<int>();

            //fill path for loop
            if (flatten)
            {
                GH_Structure<GH_Point> flat1;
                GH_Structure<GH_Point> flat2;
                // loopPath is filled only here; without flattening it stays empty and is never
                // read. The surface selection below uses loopPath[g] as the index of the
                // unflattened grid that entry g came from.
                PtUtility.PtFlatten3DGhTree(grid1, grid2, out flat1, out flat2, ref loopPath);
                if (!PtUtility.PtGhTreeToListOfListArrayPoint(flat1, ref ptLst1))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
                if (!PtUtility.PtGhTreeToListOfListArrayPoint(flat2, ref ptLst2))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
            }
            else
            {
                if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid1, ref ptLst1))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
                if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid2, ref ptLst2))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                    return;
                }
            }
            //validity check
            if (ptLst1.Count != ptLst2.Count)
            {
                
                    // Counts must match because entry g of each list is morphed as one pair.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input grids are in equivalent.");
                    return;
                
            }
            if (pull)
            {
                //check surfaces against grid
                if (!gotSrfs1)
                {
                    // Supplied surfaces are used as given with no count check. When none come in
                    // they are built here, and build failures only turn pull off and carry on,
                    // unlike the grid conversions above, which abort.
                    if (!flatten) //only make surface once
                    {
                        for (int i = 0; i < ptLst1.Count; i++)
                        {
                            List<Point3d[]> ptLst = ptLst1[i];
                            NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(ptLst, true);
                            if (srf != null)
                            {
                                srfs1.Add(srf);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                                pull = false;
                            }
                        }
                    }
                    else //make surface multiple times
                    {
                        // Flattened entries are not whole grids, so surfaces are built from Grid1
                        // converted again without flattening, one per source grid, matching the
                        // loopPath indices used below.
                        List<List<Point3d[]>> unflatGrids1 = new List<List<Point3d[]>>();
                        if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid1, ref unflatGrids1))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                            // pull is turned off here, but the loop below still runs over whatever
                            // unflatGrids1 holds.
                            pull = false;
                        }
                        for (int i = 0; i < unflatGrids1.Count; i++)
                        {
                            List<Point3d[]> ptLst = unflatGrids1[i];
                            NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(ptLst, true);
                            if (srf != null)
                            {
                                srfs1.Add(srf);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                                pull = false;
                            }
                        }
                    }
                }
                // Same steps as for Grid1, applied to Grid2 and srfs2.
                if (!gotSrfs2)
                {
                    if (!flatten) //only make surface once
                    {
                        for (int i = 0; i < ptLst2.Count; i++)
                        {
                            List<Point3d[]> ptLst = ptLst2[i];
                            NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(ptLst, true);
                            if (srf != null)
                            {
                                srfs2.Add(srf);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                                pull = false;
                            }
                        }
                    }
                    else //make surface multiple times
                    {
                        List<List<Point3d[]>> unflatGrids2 = new List<List<Point3d[]>>();
                        if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid2, ref unflatGrids2))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                            pull = false;
                        }
                        for (int i = 0; i < unflatGrids2.Count; i++)
                        {
                            List<Point3d[]> ptLst = unflatGrids2[i];
                            NurbsSurface srf = PanelingTools.Utility.SurfaceFromGrid(ptLst, true);
                            if (srf != null)
                            {
                                srfs2.Add(srf);
                            }
                            else
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
                                pull = false;
                            }
                        }
                    }
                }
            }
            if (pull)
            {
                // Only emptiness is checked, not a count match; lists that are too short are
                // handled per entry below.
                if (srfs1.Count < 1 || srfs2.Count < 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create surfaces from grid.  Morphing will not be smooth.");
                    pull = false;
                }
            }

            GH_Structure<IGH_GeometricGoo> geomOut = new GH_Structure<IGH_GeometricGoo>();
            // module and moduleBox live outside the loop so they carry their last values forward
            // when the lists run out.
            GeometryBase module = geom[0];
            BoundingBox moduleBox = BoundingBox.Unset;
            //loop through all input grids
            for (int g = 0; g < ptLst1.Count && g < ptLst2.Count; g++)
            {
                List<Point3d[]> gridPts1 = ptLst1[g];
                List<Point3d[]> gridPts2 = ptLst2[g];
                Surface srf1 = null;
                // With flatten, entry g takes the surface of its source grid loopPath[g], or null
                // if loopPath is short or that index is past the list. Without flatten, grid g
                // takes surface g, or the last surface when the list is shorter: 4 grids and 2
                // surfaces give surfaces 0, 1, 1, 1.
                if (pull && srfs1.Count > 0)
                {
                    if (flatten)
                    {
                        if (loopPath.Count > g)
                        {
                            int sourceGrid = loopPath[g];
                            if (sourceGrid < srfs1.Count) srf1 = srfs1[sourceGrid];
                        }
                    }
                    else
                    {
                        if (g < srfs1.Count) srf1 = srfs1[g];
                        else srf1 = srfs1[srfs1.Count - 1];
                    }
                }
                Surface srf2 = null;
                // Same selection as for srf1, applied to srfs2.
                if (pull && srfs2.Count > 0)
                {
                    if (flatten)
                    {
                        if (loopPath.Count > g)
                        {
                            int sourceGrid = loopPath[g];
                            if (sourceGrid < srfs2.Count) srf2 = srfs2[sourceGrid];
                        }
                    }
                    else
                    {
                        if (g < srfs2.Count) srf2 = srfs2[g];
                        else srf2 = srfs2[srfs2.Count - 1];
                    }
                }

                // With 3 modules over 5 entries, entries 0 to 2 take modules 0 to 2. With Repeat,
                // entries 3 and 4 keep module 2; without it the loop stops after entry 2.
                if (g < geom.Count)
                {
                    module = geom[g];
                }
                else if (!repeat)
                {
                    break;
                }

                // moduleBox keeps the last assigned box once the boxes run out, so later cells
                // reuse it. If the box list is empty it stays Unset.
                if (g < moduleBoxes.Count)
                {
                    moduleBox = moduleBoxes[g];
                }


                {
                    GeometryBase[] geo_in = { module };
                    GeometryBase[] geo_out = null;
                    // Shift is fixed at 1 and base at 0, so each call fills only the one cell or
                    // grid g with one module. One failure aborts the whole solve.
                    if (!PanelingTools.Utility.MorphTo3DGrid_list(gridPts1, gridPts2, geo_in, moduleBox, pull, srf1, srf2, 1, 1, 0, 0, ref geo_out) || geo_out == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid.");
                        return;
                    }
                    // Each returned piece gets its own branch {g;i} holding one item at index 0,
                    // so an entry whose morph returns 2 pieces yields {g;0} and {g;1}.
                    GH_Path currentPath = new GH_Path(g);
                    {
                        for (int i = 0; i < geo_out.Length; i++)
                        {
                            GH_Path pth = new GH_Path(currentPath); //add path to list
                            pth = pth.AppendElement(i);
                            geomOut.Insert(Grasshopper.Kernel.GH_Convert.ToGeometricGoo(geo_out[i]), pth, 0);
                        }
                    }
                }


            }
            // Set only after every visited entry morphed; a break for missing modules still sets
            // the entries done so far.
            DA.SetDataTree(0, geomOut);

        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return PTComponentLibrary.Properties.Resources.PT_Panel3DMorphMap;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("5124B07F-0ECE-4D0E-BEF9-7713FD3F3241"); }
        }
    }
}
