/*
 * Lays a point grid over a surface by dividing it by a u length and a v length. The division
 * starts either at the minimum of the surface domain or at the surface parameters nearest an
 * optional reference point. SolveInstance reads the inputs, works out the two start parameters,
 * and calls PanelingTools.Utility.DivideSurfaceDomainByLength. It then converts the returned rows
 * with PtUtility.PtListArrayToGhTreePoint under a branch for the current solve.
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
    public class PtCompGridCreateSurfaceDomainLength : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreateSurfaceDomainLength class.
        /// </summary>
        public PtCompGridCreateSurfaceDomainLength()
          : base("Surface Domain Length", "ptSrfDomLen",
              "Create grid from surface domain by length on surface",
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

            pManager.AddSurfaceParameter("Surface", "S", "Surface", GH_ParamAccess.item);
            // ULength and VLength have no defaults, so the solve returns until both are connected.
            pManager.AddNumberParameter("ULength", "uL", "Length in u direction", GH_ParamAccess.item);
            pManager.AddNumberParameter("VLength", "vL", "Length in v direction", GH_ParamAccess.item);
            pManager.AddPointParameter("RefPt", "P", "Reference point", GH_ParamAccess.item);
            // Index 3 is RefPt. Marking it optional lets the component solve without it, and in
            // that case GetData for it returns false.
            pManager[3].Optional = true;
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
            Surface srf = null;
            double uLength = 0;
            double vLength = 0;
            double uDomainStart = 0;
            double vDomainStart = 0;
            Point3d refPt = Point3d.Unset;

            if (!DA.GetData("Surface", ref srf))
                return;
            if (!DA.GetData("ULength", ref uLength))
                return;
            if (!DA.GetData("VLength", ref vLength))
                return;

            // With no reference point, the grid starts at the lower corner of the domain,
            // Domain(0).Min and Domain(1).Min. With a reference point, Surface.ClosestPoint writes
            // the u and v parameters of the surface point nearest refPt into the start values.
            if (!DA.GetData("RefPt", ref refPt))
            {
                // Each branch checks validity before querying the surface. On an invalid surface
                // the start values stay 0, and the check below returns.
                if (srf.IsValid)
                {
                    uDomainStart = srf.Domain(0).Min;
                    vDomainStart = srf.Domain(1).Min;
                }
            }
            else
            {
                if (srf.IsValid)
                {
                    srf.ClosestPoint(refPt, out uDomainStart, out vDomainStart);
                }
            }

            // An invalid surface stops the solve here, whichever branch ran above.
            if (!srf.IsValid)
                return;

            // The lengths and start parameters are passed unchanged, so
            // DivideSurfaceDomainByLength decides how zero or negative lengths are handled.
            List<Point3d[]> divUvPts = PanelingTools.Utility.DivideSurfaceDomainByLength(srf, uLength, vLength, uDomainStart, vDomainStart);

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            // The branch path plus the iteration index keeps each solve's grid separate in the
            // output tree.
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(divUvPts, ref ghTreePts, ghTreePathGrid))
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
                return Properties.Resources.grid_uvdis;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("12BB2F93-889D-4BA5-BACA-C6730E5F7828"); }
        }
    }
}
