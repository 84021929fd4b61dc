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
using Rhino.Commands;
using Rhino.Collections;
using Rhino.DocObjects;

using PanelingTools;

namespace PTComponentLibrary
{
    /// <summary>
    /// Turns straight lines into shortest-path curves on the Brep surface, through CalculateEdges
    /// in Bridge mode.
    /// </summary>
    public class PT_ShortEdges : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the PT_ShortEdges class.
        /// </summary>
        public PT_ShortEdges()
            : base("Short Edges", "ptShortE",
                "Extract shortest path on surface from linear edges",
                "PanelingTools", "Panel Utility")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "L", "Lines to extract shortest path", GH_ParamAccess.list);
            pManager.AddBrepParameter("BRep", "S", "Surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Curves", "C", "Shortest curves");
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
            // A missing Brep, or one that is not valid, ends solving without any message; only an
            // empty result triggers a warning.
            if (!DA.GetData("BRep", ref srf))
                return;
            if (!srf.IsValid)
                return;

            // PullMode.Bridge is the mode used for shortest paths; the output list is empty when
            // nothing could be built.
            Curve[] curves = PanelingTools.Utility.CalculateEdges(srf, lines, PullMode.Bridge);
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
                return Properties.Resources.PT_ShortEdge;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9CA706C7-3B92-45CC-9663-21A75FFAEA29"); }
        }
    }
}
