/*
 * Grasshopper component that reads a curve, a distance and an end-point flag, and outputs the
 * points returned by Utility.DivideCurveByChordLength. SolveInstance reads inputs by their
 * registered names and writes the result to output index 0, the only output registered. A missing
 * input or an invalid curve ends the solve with no output and no message.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveChord : GH_Component
    {
        public PtCompDivideCurveChord()
          : base("Divide Distance", "ptDivideDis",
              "Divide curve by distance",
              "PanelingTools", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by direct distance between points", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance", GH_ParamAccess.item);
            // AddEnd defaults to true, so with nothing connected GetData still finds a value and
            // the solve continues.
            pManager.AddBooleanParameter("AddEnd", "E", "Add end points", GH_ParamAccess.item, true);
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
            // NaN is only a starting value; GetData overwrites it, or the method returns before it
            // is used.
            double distance = Double.NaN;
            bool addEnd = false;

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetData("Distance", ref distance)) return;
            if (!DA.GetData("AddEnd", ref addEnd)) return;

            // An invalid curve returns silently, leaving the output empty without a runtime
            // message.
            if (!crv.IsValid) return;

            Point3d[] dividePts = Utility.DivideCurveByChordLength(crv, distance, addEnd);

            // GetLength(0) on a one-dimensional array is its length, so this reports an error when
            // the utility returns zero points.
            if (dividePts.GetLength(0) < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No divide points found");
                return;
            }

            // Index 0 is the Points parameter registered in RegisterOutputParams.
            DA.SetDataList(0, dividePts);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_DivideDis;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("AF4BA4C4-E974-42D5-BF8B-8DD25A856ED0"); }
        }
    }
}
