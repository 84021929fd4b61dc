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
	/// Grasshopper Component | Compose a Paneling Grid from Points and Number of Rows
	/// </summary>
	public class PtCompComposeGridNum : GH_Component
	{

		/// <summary>
		/// Initializes a new instance of the PtCompComposeGridNum class.
		/// </summary>
		public PtCompComposeGridNum() : base(
			"Compose Grid Number",
			"ptComposeNum",
			"Compose a grid from points and number of rows",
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

			pManager.AddIntegerParameter("RowNum", "N", "Number of Rows", GH_ParamAccess.item);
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
			var rowCount = 0;

			// collect pts
			if (!DA.GetDataList("Points", points)) { return; }

			// collect number of rows
			if (!DA.GetData("RowNum", ref rowCount)) { return; }


			// do a few checks
			if (points.Count < 1) { return; }
			// A zero row count would divide by zero below, so it ends the solve with no output.
			if (rowCount == 0) { return; }


			// make indices
			int columnCount = points.Count / rowCount;
			// Items per row is rounded up so every point fits; 10 points over 3 rows gives 4 per
			// row.
			if (points.Count % rowCount > 0) { columnCount++; }


			// composed tree
			var GridTree = new GH_Structure<GH_Point>();

			// populate
			int i;
			// pointIndex runs across all rows, so points are placed row by row in input order.
			int pointIndex = 0;
			// for each row
			for (i = 0; i <= rowCount; i++)
			{
				// generate path
				var ghPath = new GH_Path(i);

				// for each point
				for (int col = 0; col < columnCount; col++)
				{
					// The final row may be short; with 10 points, 3 rows and 4 per row, the rows
					// hold 4, 4 and 2 points.
					if (pointIndex < points.Count)
					{
						GridTree.Insert(points[pointIndex], ghPath, col);
						pointIndex++;
					}
				}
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
				return Properties.Resources.grid_composenum;
			}
		}


		/// <summary>
		/// Gets the unique ID for this component. Do not change this ID after release.
		/// </summary>
		public override System.Guid ComponentGuid
		{
			get { return new System.Guid("ADDBC879-4835-49CD-B51B-DFC8A00B0C0F"); }
		}
	} // class
}
