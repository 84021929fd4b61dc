/*
 * Morphs start objects toward end objects between two point grids, branch by branch, and outputs
 * the results as a tree. SolveInstance reads the inputs and gives every start and end object a
 * bounding box. It then converts the grid and weight trees to nested lists and, when Pull is on,
 * makes sure there is one surface per grid. Finally it calls
 * PanelingTools.Utility.MorphTo3DGridVar_mean once per grid index, writing the results of index i
 * to output path {i}. A missing required input returns silently; other failures post a warning and
 * return before any output is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using GH_IO;
using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino;

using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Holds no fields; every solve rebuilds all of its state from the inputs.
    /// </summary>
    public class PtMorph3DMean : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtMorph3DMean class.
        /// </summary>
        public PtMorph3DMean()
            : base("Morph 3D Mean", "ptMorph3DMean",
                "Morph objects between 2 bounding grids using tween variations",
                "PanelingTools", "Panel 3D")
        {
            
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both grid trees and the weight tree are converted to lists of grids in SolveInstance
            // and matched to each other by list index.
            pManager.AddPointParameter("Grid1", "Gd1", "First Grid points", GH_ParamAccess.tree);
            pManager.AddPointParameter("Grid2", "Gd2", "Second Grid points", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Weights", "W", "Grid of normalized weights(0-1)", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("StartObjects", "SO", "Start objects in order", GH_ParamAccess.list);
            pManager.AddGeometryParameter("StartBoundingObjects", "SBO", "Start bounding object", GH_ParamAccess.list);
            pManager.AddGeometryParameter("EndObjects", "EO", "Corresponding end objects", GH_ParamAccess.list);
            pManager.AddGeometryParameter("EndBoundingObjects", "EBO", "End bounding object", GH_ParamAccess.list);
            // Both shifts default to 1, and values below 1 are rejected in SolveInstance.
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
            // Pull defaults to false; Srf1 and Srf2 are only read when it is true.
            pManager.AddBooleanParameter("Pull", "p", "Smooth morphing", GH_ParamAccess.item, false);
            pManager.AddSurfaceParameter("Srf1", "S1", "First surface for Grid1 if smooth morphing", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Srf2", "S2", "Second surface for Grid2 if smooth morphing", GH_ParamAccess.list);

            // These indexes follow registration order: 4 StartBoundingObjects, 6
            // EndBoundingObjects, 9 Pull, 10 Srf1, 11 Srf2. Reordering the Add calls above shifts
            // them.
            pManager[4].Optional = true;
            pManager[6].Optional = true;
            pManager[9].Optional = true;
            pManager[10].Optional = true;
            pManager[11].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The single output is filled as a tree, with one branch per morphed grid.
            pManager.Register_GeometryParam("Objects", "O", "Morphed objects");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> gGrid1 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Point> gGrid2 = new GH_Structure<GH_Point>();
            GH_Structure<GH_Number> gWeightsGrid = new GH_Structure<GH_Number>();
            List<GeometryBase> startObjects = new List<GeometryBase>();
            List<GeometryBase> startBoundingObjects = new List<GeometryBase>();
            List<GeometryBase> endObjects = new List<GeometryBase>();
            List<GeometryBase> endBoundingObjects = new List<GeometryBase>();
            int iShift_i = 1;
            int iShift_j = 1;
            bool bPull = false;
            bool bMissingSrf1 = false;
            bool bMissingSrf2 = false;
            List<Surface> srfs1 = new List<Surface>();
            List<Surface> srfs2 = new List<Surface>();
            List<BoundingBox> startBoundingBoxes = new List<BoundingBox>();
            List<BoundingBox> endBoundingBoxes = new List<BoundingBox>();
            // Tolerance is taken from the active Rhino document and passed through to the morph
            // call.
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;

            if (!DA.GetDataTree("Grid1", out gGrid1))
                return;
            if (!DA.GetDataTree("Grid2", out gGrid2))
                return;
            if (!DA.GetDataTree("Weights", out gWeightsGrid))
                return;
            // Start and end objects are required; their counts set how many bounding boxes each
            // side needs below.
            if (!DA.GetDataList("StartObjects", startObjects))
                return;
            if (!DA.GetDataList("EndObjects", endObjects))
                return;
            // these are optional
            {
                // An empty optional input makes GetDataList return false and leaves the list
                // empty, which leads to the shared-box case below. Null items give no box, so the
                // box list can end up shorter than the bounding-object list.
                if (DA.GetDataList("StartBoundingObjects", startBoundingObjects))
                {
                    foreach (GeometryBase go in startBoundingObjects)
                    {
                        if (go != null)
                            startBoundingBoxes.Add(go.GetBoundingBox(true));
                    }
                }
                // Boxes are adjusted only when the counts differ. With 4 start objects and 2
                // bounding objects, the boxes become [b0, b1, b1, b1]. With no bounding objects
                // they become [U, U, U, U], where U is the union of all non-null start objects.
                // With more bounding objects than start objects, the boxes are left as they are.
                if (startBoundingObjects.Count != startObjects.Count)
                {
                    if (startBoundingObjects.Count < 1)
                    {
                        bool bCreateNew = true;
                        // Stays Unset if every start object is null, and that Unset box is then
                        // repeated for each object.
                        BoundingBox boundingBox = BoundingBox.Unset;
                        foreach (GeometryBase go in startObjects)
                        {
                            if (go != null)
                            {
                                if (bCreateNew)
                                {
                                    boundingBox = go.GetBoundingBox(true);
                                    bCreateNew = false;
                                }
                                else
                                {
                                    // Union grows the box in place, so after the loop it encloses
                                    // every non-null start object.
                                    boundingBox.Union(go.GetBoundingBox(true));
                                }
                            }
                        }
                        for (int i = 0; i < startObjects.Count; i++)
                            startBoundingBoxes.Add(boundingBox);
                    }
                    else if (startBoundingObjects.Count < startObjects.Count)
                    {
                        // The last box fills the rest; null bounding objects gave no box.
                        BoundingBox boundingBox = startBoundingBoxes[startBoundingBoxes.Count - 1];
                        for (int i = startBoundingBoxes.Count; i < startObjects.Count; i++)
                            startBoundingBoxes.Add(boundingBox);
                    }
                }


                // The same rules as on the start side, applied to the end objects and their
                // bounding objects.
                if (DA.GetDataList("EndBoundingObjects", endBoundingObjects))
                {
                    foreach (GeometryBase go in endBoundingObjects)
                    {
                        if (go != null)
                            endBoundingBoxes.Add(go.GetBoundingBox(true));
                    }
                }
                if (endBoundingObjects.Count != endObjects.Count)
                {
                    if (endBoundingObjects.Count < 1)
                    {
                        bool bCreateNew = true;
                        BoundingBox boundingBox = BoundingBox.Unset;
                        foreach (GeometryBase go in endObjects)
                        {
                            if (go != null)
                            {
                                if (bCreateNew)
                                {
                                    boundingBox = go.GetBoundingBox(true);
                                    bCreateNew = false;
                                }
                                else
                                {
                                    boundingBox.Union(go.GetBoundingBox(true));
                                }
                            }
                        }
                        for (int i = 0; i < endObjects.Count; i++)
                            endBoundingBoxes.Add(boundingBox);
                    }
                    else if(endBoundingObjects.Count < endObjects.Count)
                    {
                        BoundingBox boundingBox = endBoundingBoxes[endBoundingBoxes.Count - 1];
                        for (int i = endBoundingBoxes.Count; i < endObjects.Count; i++)
                            endBoundingBoxes.Add(boundingBox);
                    }
                }                
            }
            if (!DA.GetData("Shift_i", ref iShift_i))
                return;
            if (!DA.GetData("Shift_j", ref iShift_j))
                return;
            if (!DA.GetData("Pull", ref bPull))
                return;
            // The surface lists are read only for smooth morphing. A missing list is flagged
            // rather than rejected, because surfaces can be rebuilt from the grids.
            if (bPull)
            {
                if (!DA.GetDataList("Srf1", srfs1))
                    bMissingSrf1 = true;
                if (!DA.GetDataList("Srf2", srfs2))
                    bMissingSrf2 = true;
            }

            // This check comes only after every input has been read.
            if (gGrid1.PathCount < 1 || gGrid2.PathCount < 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path in at least one of the input grids.");
                return;
            }

            if (iShift_i < 1 || iShift_j < 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Shift value needs to be at least 1.");
                return;
            }

            // try convert gGrid to List
            List<List<Point3d[]>> grids1 = new List<List<Point3d[]>>();
            // Each point tree becomes a list of grids, each grid a list of Point3d arrays; the
            // weights convert the same way into arrays of doubles.
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(gGrid1, ref grids1))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }
            List<List<Point3d[]>> grids2 = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(gGrid2, ref grids2))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }
            List<List<double[]>> weightsGrid = new List<List<double[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayNumber(gWeightsGrid, ref weightsGrid))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // make bounding surface if it is needed
            if (bPull)
            {
                // If the surface count does not match the grid count, one surface is built per
                // grid in place of the supplied ones.
                if (bMissingSrf1 || srfs1.Count != grids1.Count)
                {
                    // Supplied surfaces are discarded entirely, not just the extra or missing
                    // ones, and a single failed surface aborts the whole solve.
                    srfs1.Clear();
                    for (int i = 0; i < grids1.Count; i++)
                    {
                        var grid = grids1[i];
                        var srfA = PanelingTools.Utility.SurfaceFromGrid(grid, true);
                        if (srfA != null)
                        {
                            srfs1.Add(srfA);
                        }
                        else
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to generate surfaces from grids.");
                            return;
                        }
                    }
                }
                if (bMissingSrf2 || srfs2.Count != grids2.Count)
                {
                    srfs2.Clear();
                    for (int i = 0; i < grids2.Count; i++)
                    {
                        var grid = grids2[i];
                        var srfA = PanelingTools.Utility.SurfaceFromGrid(grid, true);
                        if (srfA != null)
                        {
                            srfs2.Add(srfA);
                        }
                        else
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to generate surfaces from grids.");
                            return;
                        }
                    }
                }
            }
            // If the surface counts still differ from the grid counts, the component falls back to
            // non-smooth morphing with a warning instead of stopping.
            if (bPull)
            {
                if (srfs1.Count != grids1.Count || srfs2.Count != grids2.Count)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to create surfaces from grid.  Morphing will not be smooth.");
                    bPull = false;
                }
            }

            GH_Structure<IGH_GeometricGoo> resultTree = new GH_Structure<IGH_GeometricGoo>();
            // Only as many indexes as the shortest of the three lists are processed. For example,
            // 3 grids in Grid1, 2 in Grid2 and 3 weight grids give indexes 0 and 1 only; extra
            // grids are ignored.
            for (int i = 0; i < grids1.Count && i < grids2.Count && i < weightsGrid.Count; i++)
            {
                var grid1 = grids1[i];
                var grid2 = grids2[i];
                var weights = weightsGrid[i];
                // With Pull off, srfs1 and srfs2 can be empty, so null is passed in place of a
                // surface.
                Surface srf1 = (i < srfs1.Count) ? srfs1[i] : null;
                Surface srf2 = (i < srfs2.Count) ? srfs2[i] : null;
                var path = new GH_Path(i);
                GeometryBase[] resultGeos = null;
                // The same start and end arrays and box lists are passed for every index, so each
                // grid pair gets its own morphed copy of all the objects. A false return or a null
                // result aborts the solve and discards the branches already computed.
                if (!PanelingTools.Utility.MorphTo3DGridVar_mean(grid1, grid2, weights, startObjects.ToArray(), endObjects.ToArray(), startBoundingBoxes, endBoundingBoxes, bPull, srf1, srf2, iShift_i, iShift_j, 0, 0, tol, ref resultGeos) || resultGeos == null)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to morph to grid.");
                    return;
                }
                else
                {
                    // Results keep their order: item j of the returned array goes to index j of
                    // path {i}.
                    for (int j = 0; j < resultGeos.Length; j++)
                        resultTree.Insert(GH_Convert.ToGeometricGoo(resultGeos[j]), path, j);
                }
            }
            // Reached only when every index morphed successfully.
            DA.SetDataTree(0, resultTree);
        }
        
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_3dMeanVar;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3CD639E6-8E08-4878-B282-4361F78E8723"); }
        }
    }
}
