/*
 * Grasshopper component that divides a curve into a given number of spans. It builds evenly spaced
 * normalized parameters from 0 to 1 and passes them to Utility.DivideCurveByVariableDistances with
 * normalization on. Fewer than two spans or an invalid curve ends the solve without output or
 * message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using PanelingTools;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveNum : GH_Component
    {
        public PtCompDivideCurveNum()
          : base("Divide Number", "ptDivideNum",
              "Divide curve by number",
              "PanelingTools", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by number", GH_ParamAccess.item);
            // The default of 10 spans applies when nothing is connected.
            pManager.AddIntegerParameter("Number", "N", "Number of spans", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.Register_PointParam("Points", "P", "Divide points");
        }


        // The SolveInstance method.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region Step 1: Getting input

            Curve crv = null;
            int number = 10;

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetData("Number", ref number)) return;

            // A number below 2 returns here, so 0 never reaches the division 1.0/number below.
            if (!crv.IsValid || number < 2) return;
            #endregion

            List<double> paramList = new List<double>();
            Point3d[] dividePts;
            // The loop runs number + 1 times to include both ends: for number = 4 it adds 0, 0.25,
            // 0.5, 0.75 and 1.0.
            for (int i = 0; i < number + 1; i++) 
            {
                // Each value is computed from i directly rather than by adding a step repeatedly,
                // so rounding error does not build up along the list.
                double param = (1.0/number) * i;
                paramList.Add(param);
            }

            // true is the same normalize flag that the Param component exposes as an input.
            dividePts = Utility.DivideCurveByVariableDistances(crv, paramList, true);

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
                return Properties.Resources.PT_DivideNum;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8527A98F-0238-41EC-9FEF-5CFFF8C61DAD"); }
        }
    }
}
