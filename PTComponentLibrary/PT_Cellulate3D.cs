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
	/// <summary>
	/// Builds 3D cells between two grids. Cell (r,c) joins rows c-1 and c of grid r in the first
	/// input with the same rows in the second.
	/// </summary>
	public class PT_Cellulate3D : GH_Component
	{
		/// <summary>
		/// Each implementation of GH_Component must provide a public 
		/// constructor without any arguments.
		/// Category represents the Tab in which the component will appear, 
		/// Subcategory the panel. If you use non-existing tab or panel names, 
		/// new tabs/panels will automatically be created.
		/// </summary>
		public PT_Cellulate3D()
			: base("Cellulate 3D Grid", "pt3DCell", "Generate boxes between two bounding grids", "PanelingTools", "Panel 3D")
		{
		}

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddPointParameter("Grid1", "Gd1", "First grid points", GH_ParamAccess.tree);
			pManager.AddPointParameter("Grid2", "Gd2", "Second grid points", GH_ParamAccess.tree);
		}

		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.Register_LineParam("Wires", "W", "Line wires");
			pManager.Register_PointParam("Cells", "C", "Polyline cells");
			pManager.Register_MeshParam("Boxes", "M", "Mesh boxes");
		}

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Structure<GH_Point> PointsTree1 = new GH_Structure<GH_Point>();
			GH_Structure<GH_Point> PointsTree2 = new GH_Structure<GH_Point>();

			if (!DA.GetDataTree("Grid1", out PointsTree1)) return;
			if (!DA.GetDataTree("Grid2", out PointsTree2)) return;

			// Both inputs must hold at least one path before conversion.
			if (PointsTree1.PathCount<1 || PointsTree2.PathCount<1) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path in at least one of the input grids.");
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

			// Grids pair by index, so both inputs need the same number of grids. Row counts may
			// still differ inside a pair.
			if (PointsList1.Count!=PointsList2.Count) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input grids are in equivalent.");
				return;
			}

			GH_Structure<GH_Line> wTree = new GH_Structure<GH_Line>();
			GH_Structure<GH_Point> cellTree = new GH_Structure<GH_Point>();
			GH_Structure<GH_Mesh> mTree = new GH_Structure<GH_Mesh>();

			// The extra bound on PointsList2 is redundant after the count check above.
			for(int r=0;r<PointsList1.Count && r<PointsList2.Count;r++) {
				List<Point3d[]> gridA=PointsList1[r];
				List<Point3d[]> gridB=PointsList2[r];

				// Only rows present in both grids are used. Five rows against four give strips 1
				// to 3.
				for(int c=1;c<gridA.Count && c<gridB.Count;c++) {
					GH_Path outP = new GH_Path(r);
					outP = outP.AppendElement(c);

					List<Point3d[]> subGrid_A=new List<Point3d[]>();
					subGrid_A.Add(gridA[c-1]);
					subGrid_A.Add(gridA[c]);

					List<Point3d[]> subGrid_B=new List<Point3d[]>();
					subGrid_B.Add(gridB[c-1]);
					subGrid_B.Add(gridB[c]);

					Line[] wires;
					List<Point3d[]> cells;
					Mesh[] meshes;

					// One failed cell aborts the whole solve. No tree is set, so earlier cells are
					// dropped too.
					if (!PanelingTools.Utility.CellulateGrid3D(subGrid_A, subGrid_B, out wires, out cells, out meshes)) {
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to cellulate 3D grids.");
						return;
					}

					// Wires and meshes of a strip share path {r;c}, indexed by their position in
					// the returned array.
					if (wires!=null) {
						for(int z=0;z<wires.Length;z++) {
							Grasshopper.Kernel.Types.GH_Line line = new Grasshopper.Kernel.Types.GH_Line(wires[z]);
							wTree.Insert(line, outP, z);
						}
					}

					if (meshes!=null) {
						for(int z=0;z<meshes.Length;z++) {
							Grasshopper.Kernel.Types.GH_Mesh mesh = new Grasshopper.Kernel.Types.GH_Mesh(meshes[z]);
							mTree.Insert(mesh, outP, z);
						}
					}

					// Each box gets its own branch {r;c;z} holding its vertices in order. Box 2 of
					// strip {0;1} lands in {0;1;2}.
					if (cells!=null) {
						for(int z=0;z<cells.Count;z++) {
							Point3d[] verts = cells[z];
							GH_Path outP2 = new GH_Path(r);
							outP2 = outP2.AppendElement(c);
							outP2 = outP2.AppendElement(z);

							for(int i=0;i<verts.Length;i++) {
								Grasshopper.Kernel.Types.GH_Point pt = new Grasshopper.Kernel.Types.GH_Point(verts[i]);
								// The Cells output is a point tree of vertex lists, not curves.
								cellTree.Insert(pt, outP2, i);
							}
						}
					}

				}
			}
			
			DA.SetDataTree(0, wTree);
			DA.SetDataTree(1, cellTree);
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
				return Properties.Resources.PT_Panel3D;
			}
		}

		/// <summary>
		/// Each component must have a unique Guid to identify it. 
		/// It is vital this Guid doesn't change otherwise old ghx files 
		/// that use the old ID will partially fail during loading.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("024D9E8F-371F-4ACD-B31E-6FE3890D22A0"); } // Panel3D
		}
	}
}
