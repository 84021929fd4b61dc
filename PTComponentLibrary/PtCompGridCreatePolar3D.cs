/*
 * Builds a polar point grid from a base plane and a separately supplied revolve plane, and outputs
 * it as a Grasshopper point tree. SolveInstance reads both planes, the radial and polar spacing
 * lists, both counts and a full-circle flag, and passes them unchanged to
 * PtUtility.CreatePolarGridList. It then converts the returned rows with
 * PtUtility.PtListArrayToGhTreePoint under a branch for the current solve. Missing inputs or
 * counts below two end the solve with no output.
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
    public class PtCompGridCreatePolar3D : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreatePolar3D class.
        /// </summary>
        public PtCompGridCreatePolar3D()
          : base("Polar 3D Grid", "ptPolar3D",
              "Create 3D polar grid",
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

            pManager.AddPlaneParameter("BasePlane", "BP", "Base plane", GH_ParamAccess.item, new Plane(Plane.WorldXY));
            // The default revolve plane passes through (10, 0, 0). Plane(origin, normal) treats
            // (1, 0, 1) as the normal, so the plane's normal lies halfway between world X and
            // world Z.
            pManager.AddPlaneParameter("RevolvePlane", "RP", "Revolve plane", GH_ParamAccess.item, new Plane(new Point3d(10, 0, 0), new Vector3d(1, 0, 1)));
            pManager.AddNumberParameter("RadialDistance", "Sr", "Distance between points in radial direction", GH_ParamAccess.list, new List<double>() { 1 });
            // Spacing inputs take lists. The description gives PolarAngle in degrees, and the
            // values go unchanged to CreatePolarGridList.
            pManager.AddNumberParameter("PolarAngle", "Sp", "Angle in degrees between points in polar direction", GH_ParamAccess.list, new List<double>() { 10 });
            pManager.AddIntegerParameter("RadialNumber", "Er", "Number of points in radial direction", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("PolarNumber", "Ep", "Number of points in polar direction", GH_ParamAccess.item, 10);
            pManager.AddBooleanParameter("FullCircle", "FC", "Create a full closed circle ignoring angle", GH_ParamAccess.item, false);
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
            Plane pln = Plane.Unset;
            // Plane.Unset only marks the planes as unread. GetData replaces each value, or the
            // method returns before either is used.
            Plane revolvePln = Plane.Unset;
            int radNum = 0;
            List<double> radDis = new List<double>();
            int polNum = 0;
            List<double> polAng = new List<double>();
            bool isFullCircle = false;

            if (!DA.GetData("BasePlane", ref pln))
                return;
            if (!DA.GetData("RevolvePlane", ref revolvePln))
                return;
            if (!DA.GetDataList("RadialDistance", radDis))
                return;
            if (!DA.GetDataList("PolarAngle", polAng))
                return;
            if (!DA.GetData("RadialNumber", ref radNum))
                return;
            if (!DA.GetData("PolarNumber", ref polNum))
                return;
            if (!DA.GetData("FullCircle", ref isFullCircle))
                return;

            // A radial or polar count below two cannot form a cell, so the solve returns with an
            // empty output.
            if (radNum < 2 || polNum < 2)
                return;

            // The 2D component derives this plane from the base plane's X axis. Here the revolve
            // plane goes to CreatePolarGridList exactly as the user supplied it.
            List<Point3d[]> polarGridList = PtUtility.CreatePolarGridList(pln, revolvePln, radNum, radDis, polNum, polAng, isFullCircle);

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            // Appending the iteration index to the output's target path gives each solve its own
            // branch.
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(polarGridList, ref ghTreePts, ghTreePathGrid))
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
                return Properties.Resources.grid_polar3d;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("59769B81-650E-490B-9E7A-D4A457892CE2"); }
        }
    }
}
