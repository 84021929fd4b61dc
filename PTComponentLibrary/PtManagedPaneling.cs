/*
 * Grasshopper component that panels point grids using connection offsets parsed from a pattern
 * string. The pattern is split into (i,j) integer pairs. The pairs go, with the two shift values,
 * to Utility.ManagedPaneling for each grid in the input tree. The returned wires, cell point
 * arrays and meshes from Utility.CalculateMeshes are each stored in branches {grid;item}.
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
    /// Paneling with managed connections coded as a string input
    /// </summary>
    public class PtManagedPaneling : GH_Component
    {
        public PtManagedPaneling()
            : base("Panel Connections", "ptMPanel", "Panel using connection strings", "PanelingTools", "Panel 2D")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
            // The shift inputs default to 1; values below 1 are rejected later in SolveInstance.
            pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
            // The default pattern lists four (i,j) offset pairs, the last repeating the first.
            pManager.AddTextParameter("Pattern", "Pn", "pattern string", GH_ParamAccess.item, "(0,0)(0,1)(1,1)(0,0)");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            if (pManager == null)
                throw new ArgumentNullException("pManager");

            pManager.Register_LineParam("Wires", "W", "Line wires");
            pManager.Register_CurveParam("Cells", "C", "Polyline cells");
            pManager.Register_MeshParam("Meshes", "M", "Mesh cells");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Point> ghTreeGrid;
            int shift_i = 1;
            int shift_j = 1;
            string pattern = null;
            #region[Get Inputs]
            if (!DA.GetDataTree(0, out ghTreeGrid))
            {
                return;
            }
            if (!DA.GetData(1, ref shift_i))
            {
                return;
            }
            if (!DA.GetData(2, ref shift_j))
            {
                return;
            }
            if (!DA.GetData(3, ref pattern))
            {
                return;
            }

            // An empty grid tree stops the solve with an error before the pattern is parsed.
            if (ghTreeGrid.PathCount < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
                return;
            }
            // A shift below 1 is rejected with an error, so the solve never calls ManagedPaneling
            // with it.
            if (shift_i < 1 || shift_j < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shift value needs to be at least 1.");
                return;
            }

            List<List<Point3d[]>> grids = new List<List<Point3d[]>>();
            if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTreeGrid, ref grids))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
                return;
            }

            // Brackets and the other delimiters cut the pattern into tokens. For example,
            // "(0,0)(0,1)" gives "", "0,0", "", "0,1", "". Spaces and signs stay within a token,
            // so "(0, -1)" is the pair 0 and -1.
            char[] delimiters = new char[] { '(', ')', ':', ';', '[', ']', '}', '{' };
            string[] tokens = pattern.Split(delimiters);

            List<int> shift_j_list = new List<int>();
            List<int> shift_i_list = new List<int>();


            foreach (var connectionString in tokens)
            {
                // Only tokens with exactly one comma count as pairs. Empty tokens, and tokens such
                // as "1" or "1,2,3", are ignored. A pair part that is not an integer makes
                // Convert.ToInt32 throw.
                string[] pairParts = connectionString.Split(',');
                if (pairParts.Length == 2)
                {
                    int offsetI = Convert.ToInt32(pairParts[0]);
                    int offsetJ = Convert.ToInt32(pairParts[1]);
                    // Both lists grow together, so index k in shift_i_list and shift_j_list always
                    // holds the same pair.
                    shift_j_list.Add(offsetJ);
                    shift_i_list.Add(offsetI);
                }
            }
            #endregion

            #region [definition]
            GH_Structure<GH_Line> lines = new GH_Structure<GH_Line>();
            GH_Structure<GH_Curve> curves = new GH_Structure<GH_Curve>();
            GH_Structure<GH_Mesh> meshes = new GH_Structure<GH_Mesh>();
            #endregion

            for (int i = 0; i < grids.Count; i++)
            {
                List<Point3d[]> grid = new List<Point3d[]>(grids[i]);
                GH_Path pth = new GH_Path(i);

                Line[] wires = null;
                List<Point3d[]> cells = null;

                // A failed call or a null wires or cells result aborts the whole solve, so no
                // output is set even for grids already done.
                if (!Utility.ManagedPaneling(grid, ref wires, ref cells, shift_i, shift_j, shift_i_list.ToArray(), shift_j_list.ToArray()) || 
                    wires == null || cells == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to panel.");
                    return;
                }
                
                // Each wire gets its own branch {i;j}, stored at index 0.
                for(int j = 0; j < wires.Length; j++)
                {
                    GH_Path pthLine = new GH_Path(pth);
                    pthLine = pthLine.AppendElement(j);
                    lines.Insert(new GH_Line(wires[j]), pthLine, 0);
                }

                Polyline[] polylines = new Polyline[cells.Count];
                for (int j = 0; j < cells.Count; j++)
                {
                    GH_Path pthCur = new GH_Path(pth);
                    pthCur = pthCur.AppendElement(j);

                    // The cell points are used as given, and no closing point is added before
                    // making the curve.
                    Polyline poly = new Polyline(cells[j]);
                    PolylineCurve cur = new PolylineCurve(poly);
                    curves.Insert(new GH_Curve(cur), pthCur, 0);

                    polylines[j] = poly;
                }

                // polylines keeps the cell order, so mesh j lines up with curve j under the same
                // {i;j} path.
                Mesh[] ms = Utility.CalculateMeshes(polylines);
                // A null mesh array adds no meshes for this grid, but wires and curves are still
                // output.
                if (ms != null)
                {
                    for (int j = 0; j < ms.Length; j++)
                    {
                        GH_Path pth2 = new GH_Path(pth);
                        pth2 = pth2.AppendElement(j);
                        meshes.Insert(new GH_Mesh(ms[j]), pth2, 0);
                    }
                }
            }

            #region [set outputs]
            // Output indices follow the registration order: wires, polyline cells, meshes.
            DA.SetDataTree(0, lines);
            DA.SetDataTree(1, curves);
            DA.SetDataTree(2, meshes);
            #endregion
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_MPanel;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("5044CE24-A5DA-4534-869E-9EA936F57D28"); }
        }
    }
}
