using System;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino;
using Rhino.Display;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Collections;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;




namespace PTComponentLibrary
{
	/// <summary>
	/// Grasshopper Component | Compose a Paneling Grid from Points and ij Indices
	/// </summary>
	public class PtCompComposeGrid : GH_Component
	{

		/// <summary>
		/// Initializes a new instance of the PtCompComposeGrid class.
		/// </summary>
		public PtCompComposeGrid() : base(
			"Compose Grid",
			"ptCompose",
			"Compose a grid from points and their ij indices",
			"PanelingTools",
			"Grid") { }


		#region Inputs and Outputs

		/// <summary>
		/// Registers all the input parameters for this component.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			if (pManager == null) { throw new System.ArgumentNullException(nameof(pManager)); }

			pManager.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);

			pManager.AddIntegerParameter("Row", "i", "Row Indices", GH_ParamAccess.list);

			pManager.AddIntegerParameter("Column", "j", "Column Indices", GH_ParamAccess.list);
		}


		/// <summary>
		/// Registers all the output parameters for this component.
		/// </summary>
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			if (pManager == null) { throw new System.ArgumentNullException(nameof(pManager)); }
			
			pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
		}

		#endregion


		#region Main Computation

		/// <summary>
		/// This is the method that actually does the work.
		/// </summary>
		/// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// get input data
			var points = new List<GH_Point>();
			var indexRow = new List<int>();
			var indexColumn = new List<int>();

			// collect pts
			if (!DA.GetDataList("Points", points)) { return; }

			// collect i
			if (!DA.GetDataList("Row", indexRow)) { return; }

			// collect j
			if (!DA.GetDataList("Column", indexColumn)) { return; }


			// do a few checks
			if (points.Count < 1) { return; }
			// Each point needs exactly one row and one column index; a length mismatch ends the
			// solve with no output and no message.
			if (points.Count != indexRow.Count || points.Count != indexColumn.Count) { return; }

			// find min and max index
			int i, j;
			// Seeding from the first element is only valid because the lists were checked to be
			// non-empty.
			int iMin = indexRow[0];
			int iMax = indexRow[0];
			for (i = 1; i < indexRow.Count; i++)
			{
				if (indexRow[i] < iMin) { iMin = indexRow[i]; }
				if (indexRow[i] > iMax) { iMax = indexRow[i]; }
			}

			int jMin = indexColumn[0];
			int jMax = indexColumn[0];
			for (j = 1; j < indexColumn.Count; j++)
			{
				if (indexColumn[j] < jMin) { jMin = indexColumn[j]; }
				if (indexColumn[j] > jMax) { jMax = indexColumn[j]; }
			}


			// composed tree
			var GridTree = new GH_Structure<GH_Point>();

			// collect path
			var ghPaths = new List<GH_Path>();
			// One path per row from iMin to iMax, so rows with no points still get a path; rows 3
			// to 5 give paths {3}, {4}, {5}.
			for (i = iMin; i <= iMax; i++) { ghPaths.Add(new GH_Path(i)); }


			// populate

			// for each points
			i = 0;
			foreach (var ptPoint in points)
			{
				// The row index minus iMin selects the path, and the column index minus jMin is the
				// item position within that branch.
				GridTree.Insert(ptPoint, ghPaths[indexRow[i] - iMin], indexColumn[i] - jMin);
				i++;
			}

			// tree to output
			DA.SetDataTree(0, GridTree);
		} // method

		#endregion


		/// <summary>
		/// Provides an Icon for the component.
		/// </summary>
		protected override System.Drawing.Bitmap Icon
		{
			get
			{
				return Properties.Resources.grid_compose;
			}
		}


		/// <summary>
		/// Gets the unique ID for this component. Do not change this ID after release.
		/// </summary>
		public override System.Guid ComponentGuid
		{
			get { return new System.Guid("5534EE28-862B-4F69-855C-DB43C0D1C09D"); }
		}
	} // class
}
