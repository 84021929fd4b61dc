using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Divides a surface's parameter domain into equal spans, so a count of n spans gives n+1
    /// points in that direction.
    /// </summary>
    public class PtCompGridCreateSurfaceDomainNum : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PtCompGridCreateSurfaceDomainNum class.
        /// </summary>
        public PtCompGridCreateSurfaceDomainNum()
          : base("Surface Domain Number", "ptSrfDomNum",
              "Create grid that from surface domain by number",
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
            // Counts are spans rather than points. The default of 10 by 10 gives an 11 by 11 grid
            // if the domain edges are included.
            pManager.AddIntegerParameter("UNumber", "uN", "Number of spans in u direction", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("VNumber", "vN", "Number of spans in v direction", GH_ParamAccess.item, 10);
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
            int uSpanNum = 0;
            int vSpanNum = 0;

            // The surface has no default, so the solve waits until a surface is connected.
            if (!DA.GetData("Surface", ref srf))
                return;
            if (!DA.GetData("UNumber", ref uSpanNum))
                return;
            if (!DA.GetData("VNumber", ref vSpanNum))
                return;

            // One span is the minimum, which already gives two points per direction. Invalid
            // surfaces are dropped without a message.
            if (!srf.IsValid || uSpanNum < 1 || vSpanNum < 1)
                return;

            List<Point3d[]> divUvPts;
            // A failed division returns without a warning, unlike a failed tree conversion below.
            if (!PtUtility.DivideSurfaceByDomain(srf, uSpanNum, vSpanNum, out divUvPts))
                return;

            GH_Structure<GH_Point> ghTreePts = new GH_Structure<GH_Point>();
            // Branch path is the target path of output 0 plus the iteration index.
            GH_Path ghTreePathGrid = new GH_Path(DA.ParameterTargetPath(0));
            ghTreePathGrid = ghTreePathGrid.AppendElement(DA.ParameterTargetIndex(0));

            if (!PtUtility.PtListArrayToGhTreePoint(divUvPts, ref ghTreePts, ghTreePathGrid))
            {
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
                return Properties.Resources.grid_uvnum;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this ID.
            get { return new Guid("7F39FDE7-A216-45BF-BFE5-629F86B32790"); }
        }
    }
}
