/*
 * Grasshopper component that builds a grid of points on one surface. U and v values come as lists
 * from 0 to 1 and are handed with the Normalize flag to Utility.DivideSurfaceByVariableDistances.
 * The resulting point rows are written into a tree under a path taken from the surface input, so
 * each surface processed in a solve gets its own branch.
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
    /// Create grid from surface divided by parameter list
    /// </summary>
    public class PtCompDivideSrfParam : GH_Component
    {
        public PtCompDivideSrfParam()
            : base("Surface Parameter", "ptSrfParam", "Divide surface by normalized parameter list", "PanelingTools", "Grid")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.AddSurfaceParameter("Surface", "S", "Input surface to divide by parameter list", GH_ParamAccess.item);
            pManager.AddNumberParameter("UParam", "U", "Normalized parameter list (0-1)", GH_ParamAccess.list);
            pManager.AddNumberParameter("VParam", "V", "Normalized parameter list (0-1)", GH_ParamAccess.list);
            // Normalize is given a default of true, so the input can be left unconnected.
            pManager.AddBooleanParameter("Normalize", "N", "Use normalized distances for more even distribution", GH_ParamAccess.item, true);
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
            List<double> uParam = new List<double>();
            List<double> vParam = new List<double>();
            // This initial value is replaced by GetData on input 3; if that call fails, the solve
            // stops.
            bool normalize = false;

            if (!DA.GetData(0, ref surface))
            {
                return;
            }
            if (!DA.GetDataList(1, uParam))
            {
                return;
            }
            if (!DA.GetDataList(2, vParam))
            {
                return;
            }
            if (!DA.GetData(3, ref normalize))
            {
                return;
            }
            
            // At least two values are needed in each direction. An invalid surface or a shorter
            // list gives no output and no message.
            if (!surface.IsValid || uParam.Count < 2 || vParam.Count < 2)
            {
                return;
            }

            List<Point3d[]> pointsList = Utility.DivideSurfaceByVariableDistances(surface, uParam, vParam, normalize);
            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            // The path is the surface's branch with its item index appended. For example, the
            // surface at index 2 of branch {0} writes under {0;2}.
            GH_Path pth = new GH_Path(DA.ParameterTargetPath(0));
            pth = pth.AppendElement(DA.ParameterTargetIndex(0));
            // The tree is filled through a ref argument; a failed conversion sets an error and
            // leaves the output empty.
            if (!PtUtility.PtListArrayToGhTreePoint(pointsList, ref tree, pth))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree.");
                return;
            }
            DA.SetDataTree(0, tree);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.grid_srfparam;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("4E7F23A7-9FCC-4B08-A6E9-45A4634A7B5B");
            }
        }
    }
}
