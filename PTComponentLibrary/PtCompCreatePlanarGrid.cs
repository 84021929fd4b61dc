/*
 * Builds a rectangular grid of points from a base point, two direction vectors, per-direction
 * spacing lists and per-direction counts, and publishes it as a Grasshopper point tree.
 * Grasshopper calls RegisterInputParams and RegisterOutputParams once to set up the parameter
 * slots, then calls SolveInstance for each input combination. SolveInstance reads the inputs by
 * name, hands them to PtUtility.CreatePlanarGridList, and converts the returned rows with
 * PtUtility.PtListArrayToGhTreePoint. A missing input or a count below two ends the solve with no
 * output and no message.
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
    public class PtCompCreatePlanarGrid : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompCreatePlanarGrid class.
        /// </summary>
        public PtCompCreatePlanarGrid()
          : base("Planar Grid", "ptPlanar",
              "Create planar grid",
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

            // Every input has a default, so an unconnected component still yields a grid: base at
            // the origin, world X and Y directions, spacing 1, and counts 4 and 6.
            pManager.AddPointParameter("BasePoint", "B", "Grid base point", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddVectorParameter("iDir", "Di", "Row direction vector", GH_ParamAccess.item, new Vector3d(1, 0, 0));
            pManager.AddVectorParameter("jDir", "Dj", "Column direction vector", GH_ParamAccess.item, new Vector3d(0, 1, 0));
            // Spacing inputs use list access, so more than one distance can be given for a
            // direction instead of a single value.
            pManager.AddNumberParameter("iDistance", "Si", "Distance between rows", GH_ParamAccess.list, new List<double>() { 1 });
            pManager.AddNumberParameter("jDistance", "Sj", "Distance between columns", GH_ParamAccess.list, new List<double>() { 1 });
            pManager.AddIntegerParameter("iNumber", "Ei", "Number  of rows", GH_ParamAccess.item, 4);
            pManager.AddIntegerParameter("jNumber", "Ej", "Number  of columns", GH_ParamAccess.item, 6);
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
            Point3d pBase = Point3d.Unset;
            Vector3d uDir = Vector3d.Unset;
            int uNum = 0;
            List<double> uDis = new List<double>();

            Vector3d vDir = Vector3d.Unset;
            int vNum = 0;
            List<double> vDis = new List<double>();

            if (!DA.GetData("BasePoint", ref pBase))
                return;

            // The u side pairs the iDir vector with jNumber and jDistance, and the v side pairs
            // jDir with iNumber and iDistance. With the defaults this gives uNum 6 along world X
            // and vNum 4 along world Y. These groupings must match the argument order of
            // CreatePlanarGridList.
            if (!DA.GetData("iDir", ref uDir))
                return;
            if (!DA.GetData("jNumber", ref uNum))
                return;
            if (!DA.GetDataList("jDistance", uDis))
                return;

            if (!DA.GetData("jDir", ref vDir))
                return;
            if (!DA.GetData("iNumber", ref vNum))
                return;
            if (!DA.GetDataList("iDistance", vDis))
                return;

            // Each direction needs at least two points to form a cell, so a count of 0 or 1
            // returns before any grid is built and leaves the output empty.
            if (uNum < 2 || vNum < 2)
                return;

            List<Point3d[]> pointsGrid = PtUtility.CreatePlanarGridList(pBase, uNum, uDis, uDir, vNum, vDis, vDir);

            GH_Structure<GH_Point> ghPts = new GH_Structure<GH_Point>();
            // ParameterTargetPath and ParameterTargetIndex give where the current iteration writes
            // output 0. Appending the index gives each solve its own branch, so grids from several
            // input combinations stay apart.
            GH_Path ghGridPath = new GH_Path(DA.ParameterTargetPath(0));
            ghGridPath = ghGridPath.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(pointsGrid, ref ghPts, ghGridPath))
            {
                // A failed conversion is reported only as a warning, and nothing is written to the
                // output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
                return;
            }

            DA.SetDataTree(0, ghPts);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_planar;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("954DB275-7E18-40F6-AE4F-291BD7E8B28F"); }
        }
    }
}
