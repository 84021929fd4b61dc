/*
 * Revolves a row of input points about an axis in angle steps to form a point grid, output as a
 * Grasshopper point tree. SolveInstance reads the points, the axis base point and direction, the
 * count, the step angle and a full-circle flag. It passes these to
 * PanelingTools.Utility.CreateRadialExtrudeGrid and converts the rows with
 * PtUtility.PtListArrayToGhTreePoint under a branch for the current solve. Missing inputs or too
 * few points end the solve without output.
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
    public class PtCompGridCreateExtrudePolar : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreateExtrudePolar class.
        /// </summary>
        public PtCompGridCreateExtrudePolar()
          : base("Polar Extrude", "ptPolarExtrude",
              "Create grid from polar extrude",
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

            pManager.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);
            // The axis is a base point plus a direction, which defaults to the world Z axis
            // through the origin.
            pManager.AddPointParameter("BasePoint", "B", "Rotation axis base point", GH_ParamAccess.item, new Point3d(0, 0, 0));
            pManager.AddVectorParameter("Direction", "D", "Rotation axis", GH_ParamAccess.item, new Vector3d(0, 0, 1));
            pManager.AddIntegerParameter("Number", "N", "Number of points", GH_ParamAccess.item, 10);
            // Angle defaults to 10. Angle and FullCircle both go unchanged to
            // CreateRadialExtrudeGrid, which decides how they interact.
            pManager.AddNumberParameter("Angle", "A", "Angle between points", GH_ParamAccess.item, 10.0);
            pManager.AddBooleanParameter("FullCircle", "FC", "Full circle", GH_ParamAccess.item, false);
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
            Point3d axisB = Point3d.Unset;
            Vector3d axisD = Vector3d.Unset;
            int num = 0;
            // ang starts as NaN and full as false. A successful GetData overwrites each, otherwise
            // the method returns before either is used.
            double ang = double.NaN;
            bool full = false;

            if (!DA.GetDataList("Points", pts))
                return;
            if (!DA.GetData("BasePoint", ref axisB))
                return;
            if (!DA.GetData("Direction", ref axisD))
                return;
            if (!DA.GetData("Number", ref num))
                return;
            if (!DA.GetData("Angle", ref ang))
                return;
            if (!DA.GetData("FullCircle", ref full))
                return;

            // A single input point or a count below two cannot form a cell, so the solve returns
            // and the output stays empty.
            if (num < 2 || pts.Count < 2)
                return;

            List<Point3d[]> gridRslt = PanelingTools.Utility.CreateRadialExtrudeGrid(pts.ToArray(), axisB, axisD, num, ang, full);

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            // Appending the iteration index to the output's target path gives each solve its own
            // branch in the tree.
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(gridRslt, ref ghTreePts, ghTreePathGrid))
            {
                // A conversion failure is reported as a warning, and the output is left unset.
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
                return Properties.Resources.grid_extrude_polar;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("C96ED4A7-0E97-420B-8E8F-AAF1AD32AD56"); }
        }
    }
}
