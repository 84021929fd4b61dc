using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using PanelingTools;

namespace PTComponentLibrary
{

	/// <summary>
	/// Grasshopper Component | Curve Attractor
	/// </summary>
	public class PtCompCurveAtt : GH_Component
	{

		/// <summary>
		/// Initializes a new instance of the PtCompCurveAtt class.
		/// </summary>
		public PtCompCurveAtt() : base(
			"Curve Attraction",
			"ptCrvAtts",
			"Shuffle grid using curve attractors",
			"PanelingTools",
			"Grid Attractors"
		) { }


		#region Inputs and Outputs

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			if (pManager == null) { throw new System.ArgumentNullException(nameof(pManager)); }

			pManager.AddPointParameter("Grid", "Gd",
				"Grid points", GH_ParamAccess.tree);

			pManager.AddCurveParameter("CrvAtts", "A",
				"Curve attractors", GH_ParamAccess.list);

			pManager.AddNumberParameter("Magnitude", "M",
				"Magnitude", GH_ParamAccess.item, 1.0);
		}


		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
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
			List<Curve> crvAtts = new List<Curve>();

			// rhino類型轉換 containers
			List<List<Point3d[]>> grids = new List<List<Point3d[]>>();

			// straight-run variables
			List<List<double[]>> gridWeights = new List<List<double[]>>();


			// #1 collect input

			// grid points
			if (!DA.GetDataTree("Grid", out ghTree_Grid)) { return; }

			// attractors
			if (!DA.GetDataList("CrvAtts", crvAtts)) { return; }

			// magnitude
			if (!DA.GetData("Magnitude", ref magnitude)) { return; }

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
				// The grid is copied before shuffling so grid_before stays untouched and can be
				// matched against later.
				NurbsSurface surfGrid = Utility.SurfaceFromGrid(grid_after, true);

				// Without a surface the points are not moved; only weights are computed, with
				// fixed bounds of 0 and 1.
				if (surfGrid == null)
				{
					// Any failure aborts the whole solve, so no output is set for any branch, even
					// ones already processed.
					if (!Utility.CalcWeights_Curves(ref grid_after, ref weights, 0, 1, crvAtts.ToArray()))
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to calculate weights.");
						return;
					}
				}
				else
				{
					if (!Utility.ShuffleGrid_Curves(ref grid_after, ref weights, surfGrid, magnitude, isPull, crvAtts.ToArray()))
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to shuffle grid.");
						return;
					}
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
				return Properties.Resources.att_crv;
			}
		}


		/// <summary>
		/// Gets the unique ID for this component. Do not change this ID after release.
		/// </summary>
		public override System.Guid ComponentGuid
		{
			get { return new System.Guid("8787B53A-7985-4DAC-A466-C2F4AD5EFE90"); }
		}

	} // class
}
