/*
 * Grasshopper component that divides a surface into a point grid by fixed step lengths in u and v.
 * Division starts from a point in the surface domain. That start is the domain's minimum corner,
 * or the surface parameters of the closest point to an optional reference point. The point rows
 * from Utility.DivideSurfaceDomainByChordDistance are written into a tree under a path derived
 * from the surface input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    /// <summary>
    /// Create grid from surface domain by chord or direct distance
    /// </summary>
    public class PtCompGridCreateSurfaceDomainChordDis : GH_Component
    {
        public PtCompGridCreateSurfaceDomainChordDis()
            : base("Surface Domain Chord Distance", "ptSrfDomChord", "Create grid from surface domain by chord or direct distance", "PanelingTools", "Grid")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.AddSurfaceParameter("Surface", "S", "Surface", GH_ParamAccess.item);
            pManager.AddNumberParameter("UDistance", "uD", "Length in u direction", GH_ParamAccess.item);
            pManager.AddNumberParameter("VDistance", "vD", "Length in v direction", GH_ParamAccess.item);
            pManager.AddPointParameter("RefPt", "P", "Reference point", GH_ParamAccess.item);
            // The reference point is optional, so GetData on input 3 can fail without stopping the
            // solve.
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Surface surface = null;
            // No check is made on the two lengths here; they are passed on as given.
            double lengthU = 0.0;
            double lengthV = 0.0;
            double startU = 0.0;
            double startV = 0.0;
            Point3d refPt = Point3d.Unset;

            if (!DA.GetData(0, ref surface))
            {
                return;
            }
            if (!DA.GetData(1, ref lengthU))
            {
                return;
            }
            if (!DA.GetData(2, ref lengthV))
            {
                return;
            }
            // Without a reference point, division starts at the (u min, v min) corner of the
            // domain. For example, a domain of [0,10] by [5,8] gives a start of (0, 5).
            if (!DA.GetData(3, ref refPt))
            {
                if (surface.IsValid)
                {
                    startU = surface.Domain(0).Min;
                    startV = surface.Domain(1).Min;
                }
            }
            else if (surface.IsValid)
            {
                // The reference point is projected onto the surface, and its u and v parameters
                // become the start.
                surface.ClosestPoint(refPt, out startU, out startV);
            }
            // An invalid surface skips both start-point branches above and ends the solve with no
            // output.
            if (!surface.IsValid)
            {
                return;
            }

            // The grid is divided starting from (startU, startV) with steps uD and vD, so a
            // reference point moves where the division begins.
            List<Point3d[]> pointsList = Utility.DivideSurfaceDomainByChordDistance(surface, lengthU, lengthV, startU, startV);
            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            // The surface's branch path plus its item index gives each surface its own output
            // branch.
            GH_Path pth = new GH_Path(DA.ParameterTargetPath(0));
            pth = pth.AppendElement(DA.ParameterTargetIndex(0));
            if (!PtUtility.PtListArrayToGhTreePoint(pointsList, ref tree, pth))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                return;
            }
            // The output is only set after the tree conversion succeeds.
            DA.SetDataTree(0, tree);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_uvchord;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("6DC9C14A-B61F-479E-8535-D9E6984C50A1");
            }
        }
    }
}
