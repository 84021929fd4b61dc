/*
 * Grasshopper component that builds a point grid from two ordered families of curves.
 * Utility.CreateGridByUVCurves takes both families and returns point rows. These rows are written
 * into a tree under a path derived from the first input. The order of curves in each list sets the
 * row and column order of the grid.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    /// <summary>
    /// Create grid from u and v curve nets
    /// </summary>
    public class PtCompGridCreateUvCurves : GH_Component
    {
        public PtCompGridCreateUvCurves()
            : base("Intersect Curves", "ptUVCrvs", "Create from intersections of u and v curves", "PanelingTools", "Grid")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            // The list order is used as it stands, so curves must be sorted along the direction
            // they cross.
            pManager.AddCurveParameter("CU", "Cu", "List of ordered curves in first direction", GH_ParamAccess.list);
            pManager.AddCurveParameter("CV", "Cv", "List of ordered curves in second direction", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> cv1 = new List<Curve>();
            List<Curve> cv2 = new List<Curve>();

            if (!DA.GetDataList(0, cv1))
            {
                return;
            }

            if (!DA.GetDataList(1, cv2))
            {
                return;
            }

            // Two curves in each direction are the fewest that can bound a row of cells, so fewer
            // is reported as an error.
            if (cv1.Count < 2 || cv2.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Need to input at least 2 curves in each direction.");
                return;
            }

            List<Point3d[]> pointsList = Utility.CreateGridByUVCurves(cv1, cv2);

            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();

            // The path is taken from input 0's branch and item index, so the CU input decides
            // where the grid is stored.
            GH_Path pth = new GH_Path(DA.ParameterTargetPath(0));
            pth = pth.AppendElement(DA.ParameterTargetIndex(0));
            if (!PtUtility.PtListArrayToGhTreePoint(pointsList, ref tree, pth))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                return;
            }
            // The output is only set once the conversion has filled the tree.
            DA.SetDataTree(0, tree);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_uvcrvs;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("4780DB41-1260-4CBB-BDE8-3A8AAF4B8E8C");
            }
        }
    }
}
