/*
 * Grasshopper component that divides a curve at a user-supplied list of normalized parameters,
 * described as lying from 0 to 1. It returns the points from
 * Utility.DivideCurveByVariableDistances, with an option to normalize distances. A list with fewer
 * than two values or an invalid curve stops the solve without a message.
 */
using Grasshopper.Kernel;
using PanelingTools;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PTComponentLibrary
{
    public class PtCompDivideCurveParam : GH_Component
    {
        public PtCompDivideCurveParam()
            : base(
                "Divide Parameter",
                "ptDivideParam",
                "Divide curve by normalized parameter list",
                "PanelingTools",
                "Curve"
            )
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.AddCurveParameter("Curve", "C", "Divide by parameter list", GH_ParamAccess.item);
            // List access delivers the whole list in one call, so SolveInstance runs once per
            // curve rather than once per value.
            pManager.AddNumberParameter("Param", "T", "Normalized parameter list (0-1)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Normalize", "N", "Use normalized distances for more even distribution", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException(nameof(pManager));
            pManager.Register_PointParam("Points", "P", "Divide points");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            List<double> paramList = new List<double>();
            // false is only a starting value; the Normalize input's default of true fills it when
            // nothing is connected.
            bool normalize = false;

            if (!DA.GetData("Curve", ref crv)) return;
            if (!DA.GetDataList("Param", paramList)) return;
            if (!DA.GetData("Normalize", ref normalize)) return;

            // The list is neither sorted nor clamped here; the values reach the utility as given.
            if (!crv.IsValid || paramList.Count < 2) return;

            Point3d[] dividePts = Utility.DivideCurveByVariableDistances(crv, paramList, normalize);

            if (dividePts == null || dividePts.GetLength(0) < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No divide points found");
                return;
            }

            // Index 0 is the only output registered.
            DA.SetDataList(0, dividePts);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_DivideParam;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("B8A7E311-67E7-4787-B247-A116E5197F52"); }
        }
    }
}
