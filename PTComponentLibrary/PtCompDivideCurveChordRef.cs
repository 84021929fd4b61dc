/*
 * Grasshopper component that divides a curve starting from a parameter found from an optional
 * reference point, and outputs the points from Utility.DivideCurveByChord_ref. The reference point
 * is projected onto the curve to get that parameter. Without a usable point, the start of the
 * curve's domain is used. The document tolerance is read once per solve and passed to the utility
 * with the distance and parameter.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveChordRef : GH_Component
    {
        public PtCompDivideCurveChordRef()
          : base("Divide Distance with Reference", "ptDivideDisRef",
              "Divide by chord or direct distance with reference point",
              "PanelingTools", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by preset length on curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance", GH_ParamAccess.item);
            pManager.AddPointParameter("RefPt", "P", "Reference point", GH_ParamAccess.item);

            // Index 2 is RefPt; making it optional lets the component solve when no point is
            // connected.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.Register_PointParam("Points", "P", "Divide points");
        }


        // The SolveInstance method.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            double distance = Double.NaN;
            // Point3d.Unset is not valid, so if GetData finds nothing refPt stays unset and the
            // IsValid test below picks the domain start.
            Point3d refPt = Point3d.Unset;
            double refParam = 0.0;

            double tol = GH_Component.DocumentTolerance();

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetData("Distance", ref distance)) return;
            // The return value is ignored because RefPt is optional; the Unset default covers the
            // missing case.
            DA.GetData("RefPt", ref refPt);

            if (!crv.IsValid) return;

            if (!refPt.IsValid)
            {
                refParam = crv.Domain.Min;
            }
            else
            {
                // ClosestPoint yields the parameter of the curve point nearest refPt. For example,
                // on a straight curve along x from the origin whose domain equals its length, a
                // point at (3,5,0) gives parameter 3.
                if (!crv.ClosestPoint(refPt, out refParam))
                {
                    // If the projection fails, the division also starts from the domain minimum.
                    refParam = crv.Domain.Min;
                }
            }

            Point3d[] dividePts = Utility.DivideCurveByChord_ref(crv, distance, refParam, tol);
            
            // Both a null result and an empty array are reported as no divide points.
            if (dividePts == null || dividePts.GetLength(0) < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No divide points found");
                return;
            }

            DA.SetDataList(0, dividePts);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_DCLR;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("2114332C-D28C-4991-A127-0543717BBA00"); }
        }
    }
}
