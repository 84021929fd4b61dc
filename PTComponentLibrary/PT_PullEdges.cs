using System;
using System.Collections.Generic;
using System.Linq;

using GH_IO;
using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Projects each straight line onto the Brep surface. Output curves come back as one flat list,
    /// not paired one-to-one with the input lines.
    /// </summary>
    public class PT_PullEdges : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PT_PullEdges class.
        /// </summary>
        public PT_PullEdges()
            : base("Pull Edges", "ptPullE",
                "Pull linear edges to surface",
                "PanelingTools", "Panel Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "L", "Lines to pull", GH_ParamAccess.list);
            pManager.AddBrepParameter("BRep", "S", "Surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Curves", "C", "Pulled curves");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Line> lines = new List<Line>();
            Brep srf = null;

            if (!DA.GetDataList("Lines", lines))
                return;
            // Both inputs are required; an invalid Brep ends solving without any warning.
            if (!DA.GetData("BRep", ref srf))
                return;
            if (!srf.IsValid)
                return;

            // PullMode.Pull selects pulling; the Iso and Short Edges components make the same call
            // with a different mode.
            Curve[] curves = PanelingTools.Utility.CalculateEdges(srf, lines, PullMode.Pull);
            // An empty result is reported as a warning and nothing is set on the output.
            if (curves.Length < 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to pull curves.");
                return;

            }
            DA.SetDataList(0, curves);


        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_PullEdge;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A789A9B8-62F7-4560-BA28-77E0BC5B356E"); }
        }
    }
}
