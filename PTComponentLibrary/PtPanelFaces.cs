/*
 * Turns a tree of grid points into panel faces. Each branch becomes one grid, each pair of
 * neighbouring rows in that grid goes to PanelGrid_Faces, and the returned breps are gathered into
 * a tree keyed by grid and row. When the shape is above zero and the optional surfaces do not
 * match the grids one to one, a surface is built from each grid instead.
 */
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
	public class PtPanelFaces : GH_Component
	{
		public PtPanelFaces()
		  : base("Generate Faces", "ptFaces", "Generate faces for grid cells", "PanelingTools", "Panel 2D")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			if (pManager == null) throw new ArgumentNullException("pManager");
			pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
			pManager.AddIntegerParameter("PanelShape", "PS", "Shape: 0=Straigh, 1=Pull, 2=Iso, 3=Short", GH_ParamAccess.item);
			pManager.AddBrepParameter("Surface", "S", "Base surface", GH_ParamAccess.list);
			// The surface list may be empty, so the call at 399 is not checked.
			pManager[2].Optional = true;
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			if (pManager == null) throw new ArgumentNullException("pManager");
			pManager.Register_BRepParam("Faces", "F", "Panel faces");
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Structure<GH_Point> PointsTree;
			int Shape=0;
			List<Brep> Surfaces = new List<Brep>();

			if (!DA.GetDataTree("Grid", out PointsTree)) return;
			if (!DA.GetData("PanelShape", ref Shape)) return;
			DA.GetDataList("Surface", Surfaces);

			if (PointsTree.PathCount<1) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
				return;
			}
			
			List<List<Point3d[]>> PointsList = new List<List<Point3d[]>>();
			if (!PtUtility.PtGhTreeToListOfListArrayPoint(PointsTree, ref PointsList)) {
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert GH tree to Rhino list array.");
				return;
			}

			// This test uses the shape before clamping: a negative value skips rebuilding and
			// later becomes 0, while 7 triggers rebuilding and later becomes 3.
			if (Surfaces.Count != PointsList.Count && Shape>0) {
				if (Surfaces.Count>0) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input surfaces ignored. Number of input surfaces is not equal to number of input grids. Surfaces will be created from grid.");
				Surfaces.Clear();

				foreach (List<Point3d[]> GridPoints in PointsList) {
					NurbsSurface nSurface = PanelingTools.Utility.SurfaceFromGrid(GridPoints, true);
					if (nSurface!=null) {
						Surfaces.Add(nSurface.ToBrep());
					} else {
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to generate surfaces from grids.");
						return;
					}
				}
			}
			// Keeps the shape in the 0 to 3 range, so 5 becomes 3.
			if (Shape<0) Shape=0;
			if (Shape>3) Shape=3;

			GH_Structure<GH_Brep> BrepTree = new GH_Structure<GH_Brep>();
			for (int r=0;r<PointsList.Count;r++) {
				List<Point3d[]> GridPoints = PointsList[r];
				Brep Surface = null;

				// With shape 0 there can be fewer surfaces than grids, and later grids then pass a
				// null surface.
				if (r<Surfaces.Count) Surface = Surfaces[r];
				// Starting at 1 pairs row c-1 with row c, so 4 rows give strips on paths {r;1},
				// {r;2} and {r;3}, and a one-row grid gives none.
				for (int c=1;c<GridPoints.Count;c++) {
					GH_Path outP = new GH_Path(r);
					outP = outP.AppendElement(c);

					List<Point3d[]> SubGrid = new List<Point3d[]>();
					SubGrid.Add(GridPoints[c-1]);
					SubGrid.Add(GridPoints[c]);

					Brep[] Breps = null;
					// The result is not checked; a null Breps just leaves this path empty.
					PanelingTools.Utility.PanelGrid_Faces(SubGrid, Shape, Surface, ref Breps);

					if (Breps!=null) {
						for(int i=0;i<Breps.Length;i++) {
							// Index i keeps the faces in the order they come back for this strip.
							BrepTree.Insert(new GH_Brep(Breps[i]), outP, i);
						}
					}
				}
			}
			DA.SetDataTree(0, BrepTree);
		}

		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.PT_Faces;
			}
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("4523B656-EFB2-4E9D-9775-47DE0E50EA7C"); }
		}
	}
}
