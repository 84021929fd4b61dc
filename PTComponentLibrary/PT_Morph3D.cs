/*
 * Morphs every pattern object into the space between each matching pair of point grids and returns
 * the results as one geometry tree. SolveInstance reads the two grid trees and the pattern list.
 * It builds one shared reference box from the pattern objects, or from the bounding objects when
 * those are given. It then converts both trees into lists of grids, which must have equal counts.
 * When Pull is on, it takes the supplied surfaces or builds one per grid, then morphs each object
 * into each grid pair with MorphTo3DGrid_list under a path made of grid index and object index.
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
    public class PT_Morph3D : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PT_Morph3D class.
        /// </summary>
        public PT_Morph3D()
            : base("Morph 3D", "ptMorph3D",
                "Morph objects between 2 bounding grids",
                "PanelingTools", "Panel 3D")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs are read by name in SolveInstance and by position in the Optional flags
            // below, so names and order here must stay in step with both; the two grid trees must
            // convert to the same number of grids.
            pManager.AddPointParameter("Grid1", "Gd1", "First Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Second Grid points", GH_ParamAccess.tree);

            pManager.AddGeometryParameter("PatternObjects", "PO", "input pattern object", GH_ParamAccess.list);
            pManager.AddGeometryParameter("BoundingObjects", "BO", "input bounding objects for pattern", GH_ParamAccess.list);

            // Both shifts default to 1; SolveInstance rejects values below 1 and passes them
            // unchanged to the morph call.
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Pull", "p", "Smooth morphing", GH_ParamAccess.item, false);
            pManager.AddSurfaceParameter("Srf1", "S1", "First surface for Grid1 if smooth morphing", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Srf2", "S2", "Second surface for Grid2 if smooth morphing", GH_ParamAccess.list);

            // Index 3 is BoundingObjects, 7 and 8 are Srf1 and Srf2; every other input either has
            // a default or is required, since SolveInstance returns with no output when it yields
            // no data.
            pManager[3].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;


        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The single tree output is filled by SetDataTree(0, ...) at the end of SolveInstance,
            // so it must stay at index 0.
            pManager.Register_GeometryParam("Objects", "O", "Morphed objects");

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // input
            GH_Structure<GH_Point> grid1 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Point> grid2 = new GH_Structure<GH_Point>();
            List<GeometryBase> geom = new List<GeometryBase>();
            List<IGH_GeometricGoo> geomGoo = new List<IGH_GeometricGoo>();

            List<IGH_GeometricGoo> boundaryGeomGoo = new List<IGH_GeometricGoo>();

            int base_i = 0;
            int base_j = 0;
            int shift_i = 1;
            int shift_j = 1;
            bool pull = false;
            bool gotSrfs1 = false;
            bool gotSrfs2 = false;
            List<Surface> srfs1 = new List<Surface>();
            List<Surface> srfs2 = new List<Surface>();

            // Stays Unset when no pattern object converts and no bounding objects come in, and is
            // then passed as is to the morph call.
            BoundingBox bbox = BoundingBox.Unset;


            if (!DA.GetDataTree("Grid1", out grid1)) return;
            if (!DA.GetDataTree("Grid2", out grid2)) return;
            if (!DA.GetDataList("PatternObjects", geomGoo)) return;
            // first makes the first converted object set the box outright instead of being unioned
            // with the Unset start value; objects that fail to convert do not clear the flag.
            bool first = true;
            foreach (IGH_GeometricGoo goo in geomGoo)
            {
                GeometryBase geo = null;

                // A direct cast to GeometryBase is tried first, then GH_Convert; if both give null
                // the object is left out of geom and out of the box.
                if (!goo.CastTo<GeometryBase>(out geo))
                {
                    geo = Grasshopper.Kernel.GH_Convert.ToGeometryBase(goo);
                }
                if (geo != null)
                {
                    geom.Add(geo);
                    if (first)
                    {
                        // GetBoundingBox(true) asks RhinoCommon for the accurate box rather than
                        // the quick estimate, so the reference box fits the geometry tightly.
                        bbox = geo.GetBoundingBox(true);
                    }
                    else
                    {
                        bbox.Union(geo.GetBoundingBox(true));
                    }
                    first = false;
                }
            }

            // When bounding objects are given, the box is rebuilt from them alone: first2
            // overwrites the pattern union with the first bounding object's box. For example, two
            // pattern objects and one bounding cube give just the cube's box.
            if (DA.GetDataList("BoundingObjects", boundaryGeomGoo))
            {
                bool first2 = true;
                foreach (IGH_GeometricGoo goo in boundaryGeomGoo)
                {
                    if (first2)
                    {
                        bbox = goo.Boundingbox;
                    }
                    else
                    {
                        bbox.Union(goo.Boundingbox);
                    }
                    first2 = false;
                }
            }

            // These reads come after the geometry loops, but a missing value still returns before
            // any output is set.
            if (!DA.GetData("Shift_i", ref shift_i)) return;
            if (!DA.GetData("Shift_j", ref shift_j)) return;
            if (!DA.GetData("Pull", ref pull)) return;
            // Surfaces are read only when Pull is on; gotSrfs1 and gotSrfs2 record whether
            // anything came in and drive the rebuild below.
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
            if (shift_i < 1 || shift_j < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shift value needs to be at least 1.");
                return;
            }

            //convert to Rhino lists to work them
            List<List<Point3d[]>> ptLst1 = new List<List<Point3d[]>>();
            // Each entry of ptLst1 is one grid given as a list of point arrays; the grid loop
            // below pairs entry g of each list.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid1, ref ptLst1))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }
            List<List<Point3d[]>> ptLst2 = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(grid2, ref ptLst2))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Grid g of Grid1 is paired with grid g of Grid2, so the counts must match.
            if (ptLst1.Count != ptLst2.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input grids are in equivalent.");
                return;
            }

            if (pull)
            {
                //check surfaces against grid
                if (!gotSrfs1 || srfs1.Count != ptLst1.Count)
                {
                    // Supplied surfaces are kept only when their count equals the grid count;
                    // otherwise all are discarded and one is built per grid, so 3 grids with 2
                    // surfaces gives 3 rebuilt surfaces. A single failed build aborts the solve.
                    srfs1.Clear();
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
                            return;
                        }
                    }
                }
                if (!gotSrfs2 || srfs2.Count != ptLst2.Count)
                {
                    srfs2.Clear();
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
                            return;
                        }
                    }
                }
            }
            if (pull)
            {
                // Surfaces that still do not match one per grid fall back to non-smooth morphing,
                // which does not abort.
                if (srfs1.Count != ptLst1.Count || srfs2.Count != ptLst2.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create surfaces from grid.  Morphing will not be smooth.");
                    pull = false;
                }
            }

            GH_Structure<IGH_GeometricGoo> geomOut = new GH_Structure<IGH_GeometricGoo>();

            //loop through all input grids
            for (int g = 0; g < ptLst1.Count && g < ptLst2.Count; g++)
            {
                // The grid count check above makes both loop bounds equal.
                List<Point3d[]> gridPts1 = ptLst1[g];
                List<Point3d[]> gridPts2 = ptLst2[g];
                Surface srf1 = null;
                // srf1 and srf2 stay null only when the surface lists are too short for g, as when
                // Pull is off and nothing was read.
                if (g < srfs1.Count) srf1 = srfs1[g];
                Surface srf2 = null;
                if (g < srfs2.Count) srf2 = srfs2[g];
                // objIndex numbers the pattern objects within grid g, so the output path is {g;
                // objectIndex}.
                int objIndex = 0;
                //loop through all objects
                foreach (GeometryBase geo in geom)
                {
                    // Wrapping one object per call keeps its morphed pieces apart from those of
                    // other objects.
                    GeometryBase[] geo_in = { geo };
                    GeometryBase[] geo_out = null;
                    // Each object is morphed on its own call with the shared bounding box. base_i
                    // and base_j stay 0 here. One failure aborts the whole solve and sets no
                    // output.
                    if (!PanelingTools.Utility.MorphTo3DGrid_list(gridPts1, gridPts2, geo_in, bbox, pull, srf1, srf2,
                        shift_i, shift_j, base_i, base_j, ref geo_out) || geo_out == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to morph to grid.");
                        return;
                    }
                    // With 2 grids and 3 objects, the branches run {0;0}, {0;1}, {0;2}, {1;0},
                    // {1;1}, {1;2}.
                    GH_Path pth = new GH_Path(g); //add path to list
                    pth = pth.AppendElement(objIndex++);

                    // Every piece returned for one object goes into that object's branch, at its
                    // own index i from geo_out.
                    for (int i = 0; i < geo_out.Length; i++)
                    {
                        geomOut.Insert(Grasshopper.Kernel.GH_Convert.ToGeometricGoo(geo_out[i]), pth, i);
                    }
                }


            }
            // Reached only when every grid and object morphed; if geom is empty, an empty tree is
            // set.
            DA.SetDataTree(0, geomOut);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return PTComponentLibrary.Properties.Resources.PT_Custom3d;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3DF255B6-3C28-4CC4-BF00-195B6DD1FAC3"); }
        }
    }
}
