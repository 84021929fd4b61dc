/*
 * Repeats a row of input points along one direction vector at a fixed step to form a point grid,
 * and outputs it as a Grasshopper point tree. SolveInstance reads the point list, direction, count
 * and step, and passes them to PanelingTools.Utility.CreatePlanarExtrudeGrid. The returned rows go
 * through PtUtility.PtListArrayToGhTreePoint under a branch for the current solve. Missing inputs
 * or too few points end the solve with no output.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompGridCreateExtrudePlanar : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreateExtrudePlanar class.
        /// </summary>
        public PtCompGridCreateExtrudePlanar()
          : base("Planar Extrude", "ptPlanarExtrude",
              "Create grid from planar extrude",
              "PanelingTools", "Grid")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager is null)
                throw new ArgumentNullException(nameof(pManager));

            // Points has no default, so the component stays idle until a list is connected. The
            // other inputs fall back to world Z, 10 points and step 1.
            pManager.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Direction", "D", "Extrude direction", GH_ParamAccess.item, new Vector3d(0, 0, 1));
            pManager.AddIntegerParameter("Number", "N", "Number of points", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Distance", "S", "Distance between points", GH_ParamAccess.item, 1);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager is null)
                throw new ArgumentNullException(nameof(pManager));

            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            Vector3d dir = Vector3d.Unset;
            int num = 0;
            // NaN marks the distance as not yet read. GetData either overwrites it or the method
            // returns before it is used.
            double dis = double.NaN;

            if (!DA.GetDataList("Points", pts))
                return;
            if (!DA.GetData("Direction", ref dir))
                return;
            if (!DA.GetData("Number", ref num))
                return;
            if (!DA.GetData("Distance", ref dis))
                return;

            // The count and the input row must each have at least two points for a cell to exist.
            // A single point or a count of 1 returns with an empty output.
            if (num < 2 || pts.Count < 2)
                return;

            // The list is copied into an array because the utility takes a Point3d[].
            List<Point3d[]> gridRslt = PanelingTools.Utility.CreatePlanarExtrudeGrid(pts.ToArray(), dir, num, dis);

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            // The output branch path plus the iteration index keeps each solve's grid in its own
            // branch when the component runs over several inputs.
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(gridRslt, ref ghTreePts, ghTreePathGrid))
            {
                // A conversion failure shows only as a warning, and no tree is set on the output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
                return;
            }

            DA.SetDataTree(0, ghTreePts);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_extrude;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("BEE4C5D8-69E5-47A8-8169-DED8247AF0A8"); }
        }
    }
}
