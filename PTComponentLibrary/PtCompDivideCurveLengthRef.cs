/*
 * Grasshopper component that divides a curve by a length measured along it, starting from a
 * reference parameter, and outputs the points from Utility.DivideCurveByLength_ref. The optional
 * RefPt is projected onto the curve to get that parameter. The domain start is used when no point
 * is given or the projection fails. Null or empty results produce an error message and no output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveLengthRef : GH_Component
    {
        public PtCompDivideCurveLengthRef()
          : base("Divide Length with Reference", "ptDivideLenRef",
              "Divide by length on curve with reference point",
              "PanelingTools", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by preset length on curve", GH_ParamAccess.item);
            // The input is named Length, and SolveInstance must read it by that name; its value
            // goes into the local variable distance.
            pManager.AddNumberParameter("Length", "D", "Length", GH_ParamAccess.item);
            pManager.AddPointParameter("RefPt", "P", "Reference point", GH_ParamAccess.item);

            // RefPt, at index 2, is optional so the curve can be divided from its start without a
            // point.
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
            Point3d refPt = Point3d.Unset;
            double refParam = 0.0;

            double tol = GH_Component.DocumentTolerance();

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetData("Length", ref distance)) return;
            // The result is ignored because RefPt is optional; an absent point leaves refPt as
            // Point3d.Unset, which fails IsValid.
            DA.GetData("RefPt", ref refPt);

            if (!crv.IsValid) return;

            // An invalid or unset point chooses the domain start, for example 0 for a curve with
            // domain 0 to 5.
            if (!refPt.IsValid)
            {
                refParam = crv.Domain.Min;
            }
            else
            {
                // ClosestPoint sets refParam to the parameter of the curve point nearest refPt.
                if (!crv.ClosestPoint(refPt, out refParam))
                {
                    refParam = crv.Domain.Min;
                }
            }

            // tol is the document tolerance read at the top of the solve, passed unchanged.
            Point3d[] dividePts = Utility.DivideCurveByLength_ref(crv, distance, refParam, tol);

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
                return Properties.Resources.PT_DCCDR;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7034F8A2-37A6-4F1F-9530-FE199405A648"); }
        }
    }
}
