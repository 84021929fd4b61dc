/*
 * Builds a polar point grid on a base plane, with points spaced by distance in the radial
 * direction and by angle in the polar direction, and outputs it as a Grasshopper point tree.
 * SolveInstance reads the plane, both spacing lists, both counts and a full-circle flag, then
 * derives a second plane from the base plane. It passes both planes to
 * PtUtility.CreatePolarGridList, the same routine the 3D polar component calls with a revolve
 * plane supplied by the user. The rows are converted with PtUtility.PtListArrayToGhTreePoint under
 * a branch for the current solve.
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
    public class PtCompGridCreatePolar2D : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreatePolar2D class.
        /// </summary>
        public PtCompGridCreatePolar2D()
          : base("Polar Grid", "ptPolar2D",
              "Create polar grid",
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

            // The default is a new Plane built from Plane.WorldXY, so the component works with no
            // plane connected.
            pManager.AddPlaneParameter("Plane", "P", "Base plane", GH_ParamAccess.item, new Plane(Plane.WorldXY));
            pManager.AddNumberParameter("RadialDistance", "Sr", "Distance between points in radial direction", GH_ParamAccess.list, new List<double>() { 1 });
            // Both spacing inputs take lists. The description states degrees for PolarAngle, and
            // the values reach CreatePolarGridList unchanged.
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
            int radNum = 0;
            List<double> radDis = new List<double>();
            int polNum = 0;
            List<double> polAng = new List<double>();
            bool isFullCircle = false;

            if (!DA.GetData("Plane", ref pln))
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

            // Fewer than two points in either the radial or the polar direction returns early and
            // leaves the output empty.
            if (radNum < 2 || polNum < 2)
                return;

            // The Plane(origin, normal) constructor makes a plane through the base origin whose
            // normal is the base plane's X axis. For the default WorldXY this is the world YZ
            // plane through (0, 0, 0). It fills the argument slot that the 3D component fills with
            // its revolve plane.
            Plane refPln = new Plane(pln.Origin, pln.XAxis);
            List<Point3d[]> polarGridList = PtUtility.CreatePolarGridList(pln, refPln, radNum, radDis, polNum, polAng, isFullCircle);

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            // The iteration index appended to the output's target path keeps grids from different
            // solves in separate branches.
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(polarGridList, ref ghTreePts, ghTreePathGrid))
            {
                // A conversion failure shows only as a warning, and nothing is written to the
                // output.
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
                return Properties.Resources.grid_polar;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4E827384-495E-4289-B78F-252F30C06001"); }
        }
    }
}
