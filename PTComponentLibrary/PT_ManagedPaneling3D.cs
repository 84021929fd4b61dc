using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{
	public class PT_ManagedPaneling3D : GH_Component
	{
		/// <summary>
		/// Each implementation of GH_Component must provide a public 
		/// constructor without any arguments.
		/// Category represents the Tab in which the component will appear, 
		/// Subcategory the panel. If you use non-existing tab or panel names, 
		/// new tabs/panels will automatically be created.
		/// </summary>
		public PT_ManagedPaneling3D()
			: base("Panel 3D Connections", "ptMPanel3D", "Panel 3D using connection strings", "PanelingTools", "Panel 3D")
		{
		}

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddPointParameter("Grid1", "Gd1", "First Grid points", GH_ParamAccess.tree);
			pManager.AddPointParameter("Grid2", "Gd2", "Second Grid points", GH_ParamAccess.tree);
			// Shifts step the unit cell across the grid and must be at least 1. Zero or negative
			// stops the solve.
			pManager.AddIntegerParameter("Shift_i", "si", "Shift in unit grid in i dir", GH_ParamAccess.item, 1);
			pManager.AddIntegerParameter("Shift_j", "sj", "Shift in unit grid in j dir", GH_ParamAccess.item, 1);
			// The pattern is a sequence of (i,j,k) offsets into the unit cell, read as integer
			// triples.
			pManager.AddTextParameter("Pattern", "Pn", "pattern string", GH_ParamAccess.item, "(0,0,0)(0,1,1)(1,1,1)(0,0,0)");
		}

		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_LineParam("Wires", "W", "Line wires");
			pManager.Register_CurveParam("Cells", "C", "Polyline cells");
			pManager.Register_MeshParam("Meshes", "M", "Mesh cells");
		}

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Structure<GH_Point> PointsTree1 = new GH_Structure<GH_Point>();
			GH_Structure<GH_Point> PointsTree2 = new GH_Structure<GH_Point>();
			int shiftI=1, shiftJ=1;
			string Pattern=null;

			if (!DA.GetDataTree("Grid1", out PointsTree1)) return;
			if (!DA.GetDataTree("Grid2", out PointsTree2)) return;
			if (!DA.GetData("Shift_i", ref shiftI)) return;
			if (!DA.GetData("Shift_j", ref shiftJ)) return;
			if (!DA.GetData("Pattern", ref Pattern)) return;

			if (PointsTree1.PathCount<1 || PointsTree2.PathCount<1) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path in at least one of the input grids.");
				return;
			}
			// This is checked before the grids are converted, so a bad shift fails fast.
			if (shiftI<1 || shiftJ<1) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shift value needs to be at least 1.");
				return;
			}
			
			List<List<Point3d[]>> PointsList1 = new List<List<Point3d[]>>();
			if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsTree1, ref PointsList1)) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
				return;
			}

			List<List<Point3d[]>> PointsList2 = new List<List<Point3d[]>>();
			if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsTree2, ref PointsList2)) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
				return;
			}

			if (PointsList1.Count!=PointsList2.Count) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input grids are in equivalent.");
				return;
			}
			
			// Brackets, colons and semicolons count as separators; spaces and signs stay within
			// a piece. Only comma-joined pieces survive as candidate triples.
			char[] delimiters = new char[]{'(',')',':',';','[',']','}','{'};
			string[] tokens = Pattern.Split(delimiters);
			List<int> val_i = new List<int>();
			List<int> val_j = new List<int>();
			List<int> val_k = new List<int>();
			foreach (string item in tokens) {
				// Pieces without exactly two commas are skipped. For example, "(0,0,0)(0,1,1)"
				// yields the triples (0,0,0) and (0,1,1), and the empty pieces between brackets
				// drop out.
				string[] ijk = item.Split(',');
				if (ijk.Length==3) {
					// Convert.ToInt32 throws FormatException on a non-numeric part such as "a". A
					// triple like "1,,2" fails here.
					val_i.Add(Convert.ToInt32(ijk[0]));
					val_j.Add(Convert.ToInt32(ijk[1]));
					val_k.Add(Convert.ToInt32(ijk[2]));
				}
			}

			GH_Structure<GH_Line> wTree = new GH_Structure<GH_Line>();
			GH_Structure<GH_Curve> pTree = new GH_Structure<GH_Curve>();
			GH_Structure<GH_Mesh> mTree = new GH_Structure<GH_Mesh>();

			// Unlike the cellulate component, each whole grid pair is paneled in one call, so all
			// outputs for grid r share path {r}.
			for(int r=0;r<PointsList1.Count;r++) {
				List<Point3d[]> gridA=PointsList1[r];
				List<Point3d[]> gridB=PointsList2[r];

				GH_Path outP = new GH_Path(r);

				Line[] wires = null;
				List<Point3d[]> polyline_cells = null;

				// The same parsed pattern and shifts apply to every grid.
				if (!PanelingTools.Utility.ManagedPaneling3D(gridA, gridB, ref wires, ref polyline_cells, shiftI, shiftJ, val_i.ToArray(), val_j.ToArray(), val_k.ToArray())) {
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to panel.");
					// Any failure, including a null result, ends the solve with no outputs set.
					// Rows already processed are discarded.
					return;
				}
				if (wires == null) {
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to panel.");
					return;
				}
				if (polyline_cells == null) {
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to panel.");
					return;
				}
				
				// Index x is kept aligned, so polylines[x], its curve and cell x share one index
				// in path {r}.
				Polyline[] polylines = new Polyline[polyline_cells.Count];
				for (int x=0;x<polyline_cells.Count;x++) {
					polylines[x] = new Polyline(polyline_cells[x]);
				}
				// A null mesh result is tolerated, and the Meshes output stays empty for that
				// grid.
				Mesh[] meshes = PanelingTools.Utility.CalculateMeshes(polylines);
				
				for(int x=0;x<wires.Length;x++) {
					wTree.Insert(new Grasshopper.Kernel.Types.GH_Line(wires[x]), outP, x);
				}
				if (meshes!=null) {
					for(int x=0;x<meshes.Length;x++) {
						mTree.Insert(new Grasshopper.Kernel.Types.GH_Mesh(meshes[x]), outP, x);
					}
				}

				for(int x=0;x<polylines.Length;x++) {
					PolylineCurve pCrv = new PolylineCurve(polylines[x]);
					pTree.Insert(new Grasshopper.Kernel.Types.GH_Curve(pCrv), outP, x);
				}
			}
			
			DA.SetDataTree(0, wTree);
			DA.SetDataTree(1, pTree);
			DA.SetDataTree(2, mTree);
		}

		/// <summary>
		/// Provides an Icon for every component that will be visible in the User Interface.
		/// Icons need to be 24x24 pixels.
		/// </summary>
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.PT_MPanel3D;
			}
		}

		/// <summary>
		/// Each component must have a unique Guid to identify it. 
		/// It is vital this Guid doesn't change otherwise old ghx files 
		/// that use the old ID will partially fail during loading.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("8009FBC3-B083-4043-BE51-CBFD913D0329"); }
		}
	}
}
