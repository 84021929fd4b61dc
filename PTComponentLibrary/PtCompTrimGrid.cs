/*
 * Grasshopper component that trims each grid in a point tree against a brep. The integer mode
 * picks a PanelingTools TrimMode: 1 gives Outside, 2 gives Edge, and anything else gives Inside.
 * The tree is turned into a list of grids made of point arrays, and a copy of each goes to
 * PanelingTools.Utility.TrimGrid. The results are rebuilt into a tree under the target path
 * extended by each grid's index. A failure on any grid reports an error and ends the solve.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using PanelingTools;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PTComponentLibrary
{
    public class PtCompTrimGrid : GH_Component
    {
        public PtCompTrimGrid() : base("Trim Grid", "ptTrim", "Trim grids", "PanelingTools", "Grid Utility")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            pManager.AddBrepParameter("BRep", "B", "Trim brep", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Mode", "M", "Trim method(0=inside, 1=outside, 2=edge)", GH_ParamAccess.item);
            // Mode is optional and stays 0, which maps to Inside trimming.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null) throw new ArgumentNullException("pManager");
            pManager.Register_PointParam("Grid", "Gd", "Trimmed Grid");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            GH_Structure<GH_Point> gridTree;
            Brep trimBrep = null;
            int mode = 0;
            TrimMode trimMode;
            if (!DA.GetDataTree("Grid", out gridTree)) return;
            if (!DA.GetData("BRep", ref trimBrep)) return;
            // The result is not checked because the mode is optional.
            DA.GetData("Mode", ref mode);
            // An out-of-range mode shows an error but does not stop the solve; the mode is reset
            // to 0, so -1 or 5 trims as Inside.
            if(mode < 0 || mode > 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Trim method need to bet set to 0, 1 or 2."); mode = 0; }
            switch (mode)
            {
                case 1:
                    trimMode = TrimMode.Outside;
                    break;
                case 2:
                    trimMode = TrimMode.Edge;
                    break;
                default:
                    trimMode = TrimMode.Inside;
                    break;
            }
            // These checks come after the mode mapping, so a mode error can show together with an
            // invalid-grid error.
            if (gridTree.PathCount < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path."); return; }
            if (trimBrep == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid brep."); return; }

            // Convert to grid
            var grids = new List<List<Point3d[]>>();
            if(!PtUtility.PtGhTreeToListOfListArrayPoint(gridTree, ref grids)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array."); return; }

            // Trim grid
            for(var i = 0; i < grids.Count; i++)
            {
                // TrimGrid works on a copy, and the stored grid is replaced only after a
                // successful call.
                var grid = new List<Point3d[]>(grids[i]);
                var success = PanelingTools.Utility.TrimGrid(ref grid, trimBrep, trimMode);
                // A null or empty trimmed grid is treated like a false return and stops the whole
                // solve.
                if (!success || grid == null || grid.Count < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to change grid direction"); return; }
                grids[i] = grid;
            }

            // Convert to GH tree
            var newGridTree = new GH_Structure<GH_Point>();
            for(var i = 0; i < grids.Count; i++)
            {
                var grid = grids[i];
                // Grid i is written under the target path with i appended, for example {0;1} for
                // the second grid.
                var path = new GH_Path(DA.ParameterTargetPath(0));
                path = path.AppendElement(i);
                if (!PtUtility.PtListArrayToGhTreePoint(grid, ref newGridTree, path)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert Rhino list array to GH tree."); return; }
            }

            // Output
            DA.SetDataTree(0, newGridTree);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_TrimGrid;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("79378F43-E639-4155-98EF-897F39884F81");
            }
        }
    }
}
