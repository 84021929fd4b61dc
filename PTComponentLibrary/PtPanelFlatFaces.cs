using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{
	/// <summary>
	/// Each implementation of GH_Component must provide a public 
	/// constructor without any arguments.
	/// Category represents the Tab in which the component will appear, 
	/// Subcategory the panel. If you use non-existing tab or panel names, 
	/// new tabs/panels will automatically be created.
	/// </summary>
	public class PtPanelFlatFaces : GH_Component
	{
		/// <summary>
		/// Each implementation of GH_Component must provide a public 
		/// constructor without any arguments.
		/// Category represents the Tab in which the component will appear, 
		/// Subcategory the panel. If you use non-existing tab or panel names, 
		/// new tabs/panels will automatically be created.
		/// </summary>
		public PtPanelFlatFaces()
		  : base("Generate Flat Faces", "ptFlatFaces", "Generate cells flat faces", "PanelingTools", "Panel 2D")
		{
		}

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			if (pManager == null) throw new ArgumentNullException("pManager");
			pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
			// Methods 1 to 4 need a base, and method 0 fits a plane on its own.
			pManager.AddIntegerParameter("Method", "M", "Flat Method: 0=BestFit, 1-4=fit through 3 of the 4 corner points", GH_ParamAccess.item);
			pManager.AddBrepParameter("Base", "B", "Base brep", GH_ParamAccess.list);
			pManager[2].Optional = true;
		}

		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			if (pManager == null) throw new ArgumentNullException("pManager");
			pManager.Register_BRepParam("Faces", "F", "Panel faces");
			pManager.Register_DoubleParam("Deviation", "D", "Deviation amount");
		}

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Structure<GH_Point> PointsTree;
			int Method = 0;
			List<Brep> Bases = new List<Brep>();

			if (!DA.GetDataTree("Grid", out PointsTree)) return;
			if (!DA.GetData("Method", ref Method)) return;
			DA.GetDataList("Base", Bases);

			if (PointsTree.PathCount<1) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
				return;
			}
			
			List<List<Point3d[]>> PointsList = new List<List<Point3d[]>>();
			if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsTree, ref PointsList)) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
				return;
			}

			// Clamping comes before the base check, so an out-of-range 9 becomes 4 and still
			// triggers base rebuilding. A -1 becomes 0 and needs no base.
			if (Method<0) Method=0;
			if (Method>4) Method=4;

			// The base list must match the grids one to one, so Bases[r] belongs to PointsList[r].
			// With a mismatch, every base is replaced by a surface built from the points.
			if (Bases.Count != PointsList.Count && Method>0) {
				// The warning appears only when bases were given. An empty optional input rebuilds
				// without a message.
				if (Bases.Count>0) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input base ignored. Number of input breps is not equal to number of input grids. Base breps will be created from grid.");
				Bases.Clear();

				foreach (List<Point3d[]> GridPoints in PointsList) {
					NurbsSurface nSurface = PanelingTools.Utility.SurfaceFromGrid(GridPoints, true);
					if (nSurface!=null) {
						Bases.Add(nSurface.ToBrep());
					} else {
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate base breps from grids.");
						// One failed grid ends the solve with no outputs set.
						return;
					}
				}
			}

			GH_Structure<GH_Brep> BrepTree = new GH_Structure<GH_Brep>();
			GH_Structure<GH_Number> DevTree = new GH_Structure<GH_Number>();
			for (int r=0;r<PointsList.Count;r++) {
				List<Point3d[]> GridPoints = PointsList[r];
				Brep Base = null;

				// With method 0 and too few bases, later grids get a null base.
				if (r<Bases.Count) Base = Bases[r];
				// A strip is two neighbouring point rows. A grid of n rows yields n-1 strips, and
				// one row yields none.
				for (int c=1;c<GridPoints.Count;c++) {
					GH_Path outP = new GH_Path(r);
					outP = outP.AppendElement(c);

					List<Point3d[]> SubGrid = new List<Point3d[]>();
					SubGrid.Add(GridPoints[c-1]);
					SubGrid.Add(GridPoints[c]);

					Brep[] Breps = null;
					double[] Deviation = null;

					PanelingTools.Utility.PanelGrid_FlatFaces(SubGrid, Method, Base, ref Breps, ref Deviation);

					// Both arrays are required, so a face is never emitted without its deviation.
					if (Breps!=null && Deviation!=null) {
						// Pairing stops at the shorter array, so Faces and Deviation keep the same
						// {r;c} path and index. For example, 5 faces with 4 deviations emit 4
						// pairs.
						for(int i=0;i<Breps.Length && i<Deviation.Length;i++) {
							BrepTree.Insert(new GH_Brep(Breps[i]), outP, i);
							DevTree.Insert(new GH_Number(Deviation[i]), outP, i);
						}
					}
				}
			}

			DA.SetDataTree(0, BrepTree);
			DA.SetDataTree(1, DevTree);
		}

		/// <summary>
		/// Provides an Icon for every component that will be visible in the User Interface.
		/// Icons need to be 24x24 pixels.
		/// </summary>
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.PT_FlatFaces;
			}
		}

		/// <summary>
		/// Each component must have a unique Guid to identify it. 
		/// It is vital this Guid doesn't change otherwise old ghx files 
		/// that use the old ID will partially fail during loading.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("AB5E86B2-AAEE-49F3-8961-308CF112B63C"); }
		}
	}
}
