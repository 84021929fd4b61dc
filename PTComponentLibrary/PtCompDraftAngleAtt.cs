using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{

	/// <summary>
	/// Grasshopper Component | Draft Angle Attractor
	/// </summary>
	public class PtCompDraftAngleAtt : GH_Component
	{

		/// <summary>
		/// Initializes a new instance of the PtCompDraftAngleAtt class.
		/// </summary>
		public PtCompDraftAngleAtt() : base(
			"Draft Angle Attraction",
			"ptSlopeAtts",
			"Shuffle grid using a draft angle attractor",
			"PanelingTools",
			"Grid Attractors") { }


		#region Inputs and Outputs

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			if (pManager == null) { throw new System.ArgumentNullException(nameof(pManager)); }

			pManager.AddPointParameter("Grid", "Gd",
				"Grid points", GH_ParamAccess.tree);

			pManager.AddNumberParameter("Magnitude", "M",
				"Magnitude", GH_ParamAccess.item, 1.0);

			pManager.AddPlaneParameter("Plane", "P",
				"Plane", GH_ParamAccess.item, Plane.WorldXY);
		}


		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			if (pManager == null) { throw new System.ArgumentNullException(nameof(pManager)); }
			pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
			pManager.Register_DoubleParam("Weights", "W", "Weight Map");
		}

		#endregion


		#region Main Computation

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		/// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// input value containers
			GH_Structure<GH_Point> ghTree_Grid;
			double magnitude = double.NaN;
			bool isPull = true;
			Plane plane = Plane.Unset;

			// rhino類型轉換 containers
			List<List<Point3d[]>> grids = new List<List<Point3d[]>>();

			// straight-run variables
			List<List<double[]>> gridWeights = new List<List<double[]>>();


			// #1 collect input

			// grid points
			if (!DA.GetDataTree("Grid", out ghTree_Grid)) { return; }

			// magnitude
			if (!DA.GetData("Magnitude", ref magnitude)) { return; }

			// plane
			if (!DA.GetData("Plane", ref plane)) { return; }

			// check
			if (ghTree_Grid.PathCount < 1)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid grid. There is less than 1 path.");
				return;
			}

			// A negative magnitude switches the move from pull to push and keeps the magnitude
			// positive, so -2 means push with strength 2.
			if (magnitude < 0) { isPull = false; magnitude *= -1.0; }


			// #2 type casting

			// GH_Structure<GH_Point> -> List<List<Point3d[]>>
			if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghTree_Grid, ref grids))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
					"Failed to convert GH tree to Rhino list array.");
				return;
			}



			// #3 main pt shuffle

			for (int i = 0; i < grids.Count; i++)
			{
				// copy input grid
				List<Point3d[]> grid_before = new List<Point3d[]>(grids[i]);
				List<Point3d[]> grid_after = new List<Point3d[]>(grids[i]);

				List<double[]> weights = new List<double[]>();
				// A null surface is passed to the shuffle call rather than falling back to weights
				// only.
				NurbsSurface surfGrid = Utility.SurfaceFromGrid(grid_after, true);

				// Only the plane normal is used; the plane origin and in-plane axes play no part.
				if (!Utility.ShuffleGrid_DraftAngle(ref grid_after, ref weights, surfGrid, magnitude, isPull, plane.Normal))
				{
					// Any failure aborts the whole solve, so no output is set for any branch.
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to shuffle grid.");
					return;
				}

				// match grids after flip
				PtUtility.PtMatchGrids(grid_before, ref grid_after, ref weights);

				// replace
				grids[i] = grid_after;
				// Weights are added in the same order as grids, so index i pairs each grid with
				// its weight map.
				gridWeights.Add(weights);
			}



			// #4 type casting
			GH_Structure<GH_Point> ghTree_GridNew = new GH_Structure<GH_Point>();
			GH_Structure<GH_Number> ghTree_Weights = new GH_Structure<GH_Number>();

			// Both lists are bounded because a grid without a matching weight list must not be
			// written.
			for (int i = 0; i < grids.Count && i < gridWeights.Count; i++)
			{
				// grid
				List<Point3d[]> grid = grids[i];
				// Output paths extend the target path of the Grid input with the branch index,
				// e.g. {0;2} for the third branch under {0}.
				GH_Path ghPath = new GH_Path(DA.ParameterTargetPath(0));
				ghPath = ghPath.AppendElement(i);

				if (!PtUtility.PtListArrayToGhTreePoint(grid, ref ghTree_GridNew, ghPath))
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
						"Failed to convert Rhino list array to GH tree.");
					return;
				}

				// weights
				if (!PtUtility.PtListArrayToGhTreeNumber(gridWeights[i], ref ghTree_Weights, ghPath))
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
						"Failed to convert Rhino list array to GH tree.");
					return;
				}
			}


			// #5 collect results
			DA.SetDataTree(0, ghTree_GridNew);
			// Both outputs share the same paths, so points and weights line up branch by branch.
			DA.SetDataTree(1, ghTree_Weights);

		} // method

		#endregion


		/// <summary>
		/// Provides an Icon for the component.
		/// </summary>
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.att_draft;
			}
		}


		/// <summary>
		/// Gets the unique ID for this component. Do not change this ID after release.
		/// </summary>
		public override System.Guid ComponentGuid
		{
			get { return new System.Guid("036D4D62-2448-4722-99AF-EF8963BDD1C3"); }
		}
	} // class
}
