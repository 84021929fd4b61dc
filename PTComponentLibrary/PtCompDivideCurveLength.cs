/*
 * Grasshopper component that divides a curve by a distance along it and outputs the points from
 * Utility.DivideCurveByDistance. The RoundUp and RoundDn inputs are turned into a round flag and a
 * direction flag before the call. Setting both reports an error but still divides, without
 * rounding. The document tolerance is passed through to the utility.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveLength : GH_Component
    {
        public PtCompDivideCurveLength()
          : base("Divide Length", "ptDivideLen",
              "Divide curve by length",
              "PanelingTools", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by preset length on curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance", GH_ParamAccess.item);
            // Both rounding inputs default to false, so with nothing connected no rounding is
            // requested.
            pManager.AddBooleanParameter("RoundUp", "Ru", "Round up", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("RoundDn", "Rd", "Round down", GH_ParamAccess.item, false);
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
            bool roundUp = false;
            bool roundDn = false;
            double tol = GH_Component.DocumentTolerance();
            // round and dir start false, and this state is kept when neither or both rounding
            // inputs are true.
            bool round = false;
            bool dir = false;

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetData("Distance", ref distance)) return;
            if (!DA.GetData("RoundUp", ref roundUp)) return;
            if (!DA.GetData("RoundDn", ref roundDn)) return;

            if (!crv.IsValid) return;

            // Cases: if both are true an error is shown and round stays false; if only RoundUp is
            // true then round and dir are true; if only RoundDn is true then round is true and dir
            // is false; if neither is true, round stays false. Execution continues after the
            // error, so points are still output.
            if (roundUp && roundDn)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Can not round up and down at the same time. No rounding is applied");
            }
            else if (roundUp)
            {
                round = true;
                dir = true;
            }
            else if (roundDn)
            {
                round = true;
                // dir is already false here; the assignment states the round-down case outright.
                dir = false;
            }

            // dir is passed even when round is false.
            Point3d[] dividePts = Utility.DivideCurveByDistance(crv, distance, round, dir, tol);

            if (dividePts.GetLength(0) < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No divide points found");
                return;
            }

            // Index 0 is the only output registered.
            DA.SetDataList(0, dividePts);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_DivideLength;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("67577FF0-C1BB-4FE5-A15D-3ADF5CE54F4B"); }
        }
    }
}
