using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using PanelingTools;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;


namespace PTComponentLibrary
{
  public class PT_CompAbout : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the PT_CompAbout class.
    /// </summary>
    public PT_CompAbout()
      : base("Version", "ptVersion", "PanelingTools version information",
          "PanelingTools", "Param")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// <param name="pManager"></param>
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      //No Inputs
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// <param name="pManager"></param>
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }


      //Register one output as a version string 
      pManager.Register_StringParam("ptVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString(), "Version info");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA"></param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //create a string to hold assembly information
      string ptVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

      //Build and string with PT version information
      string strAbout = "PanelingTools Add On for Grasshopper\n" +
                        "Copyright © Robert TelteRa & Associates 2017\n" +
                        "---\n" +
                        "Version: " + ptVersion + "\n" +
                        "Forum: http://www.grasshopper3d.com/group/panelingtools \n" +
                        "Support: support@teltera.example";

      // The single output is one text block with the version read at solve time.
      DA.SetData(0, strAbout);
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return PTComponentLibrary.Properties.Resources.PT_Default;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // This ID is saved in definitions that use the component. Changing it breaks loading of
      // those files.
      get { return new Guid("{1E22E371-F973-47A7-BEB7-E83F6F2B921F}"); }
    }
  }

  public class PtCompWeightAtt : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the PtCompWeightAtt class.
    /// </summary>
    public PtCompWeightAtt()
      : base("Weight Attraction", "ptWeight", "Shuffle grid using weight map", "PanelingTools",
          "Grid Attractors")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
      pManager.AddNumberParameter("Weight", "W", "Weight grid", GH_ParamAccess.tree);
      pManager.AddNumberParameter("Magnitude", "M", "Magnitude", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }

      pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //reset objects
      GH_Structure<GH_Point> ghGrid;
      // Stays NaN only if Magnitude fails to read, and the solve returns before NaN is used.
      double dblMagnitude = double.NaN;


      //if failed to retrieve data, return
      if (!DA.GetDataTree("Grid", out ghGrid))
      {        
        // An input that cannot be read ends the solve without output. Grasshopper reports missing
        // input itself.
        return;
      }

      GH_Structure<GH_Number> ghWeightGrid;
      if (!DA.GetDataTree("Weight", out ghWeightGrid))
      {        
        return;
      }

      if (!DA.GetData("Magnitude", ref dblMagnitude))
      {        
        return;
      }


      //Check if grid is valid
      if (ghGrid.PathCount < 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
        return;
      }


      //convert grid to rhino
      List<List<Point3d[]>> rtGrid = new List<List<Point3d[]>>();
      if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghGrid, ref rtGrid))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
        return;
      }

      List<List<double[]>> rtWeights = new List<List<double[]>>();
      if (!PtUtility.PtGhTreeToListOfListArrayNumber(ghWeightGrid, ref rtWeights))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
        return;
      }

      //check if they are the same count
      if (rtWeights.Count != rtGrid.Count)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Points and weights grids are not equivalent.");
        return;
      }


      //take the input grid and pass them to PT's shuffle method
      for (int i = 0; i < rtGrid.Count && i < rtWeights.Count; i++)
      {

        // The shuffle works on a new list, so rtGrid keeps the input until it succeeds.
        List<Point3d[]> cGrid = new List<Point3d[]>(rtGrid[i]);
        // The surface is built from the unshuffled points before the shuffle replaces cGrid.
        var surfGrid = PanelingTools.Utility.SurfaceFromGrid(cGrid, true);

        if (!PanelingTools.Utility.ShuffleGrid_Weights(ref cGrid, surfGrid, rtWeights[i], dblMagnitude))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unable to shuffle grid.");
          return;
        }

        // The shuffled list replaces the branch, so the output loop reads the new points.
        rtGrid[i] = cGrid;
      
      }


      //convert grids back to grasshopper
      GH_Structure<GH_Point> ghResult = new GH_Structure<GH_Point>();

      for (int i = 0; i < rtGrid.Count; i++)
      {
        List<Point3d[]> result = rtGrid[i];

        // Each branch is written under the component's target path plus its index. For example,
        // target {0} with i = 2 gives {0;2}.
        GH_Path thisGHPath = new GH_Path(DA.ParameterTargetPath(0));

        //append sub stuff
        thisGHPath = thisGHPath.AppendElement(i);

        if (!PtUtility.PtListArrayToGhTreePoint(result, ref ghResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

      }


      //output all the data
      DA.SetDataTree(0, ghResult);
    }


    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return PTComponentLibrary.Properties.Resources.att_w;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find the component by this ID, so it must stay fixed.
      get { return new Guid("{7AFC86F3-C23E-4835-B006-61F4A7A3179E}"); }
    }
  }

  public class PtCompGaussAtt : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the PtCompGaussAtt class.
    /// </summary>
    public PtCompGaussAtt()
      : base("Gaussian Curvature", "ptGauss", "Shuffle grid using surface Gaussian curvature", "PanelingTools",
          "Grid Attractors")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
      pManager.AddSurfaceParameter("Surface", "S", "Base surface", GH_ParamAccess.list);
      pManager.AddNumberParameter("Magnitude", "M", "Magnitude", GH_ParamAccess.item, 1.0);

      // The surface input may be left empty. In that case surfaces are built from the grid points.
      pManager[1].Optional = true;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }

      pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
      pManager.Register_DoubleParam("Weights", "W", "Weight Map");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Every read and write below goes through DA.
      if (DA == null)
      {
        throw new ArgumentNullException("DA");
      }


      //reset objects
      GH_Structure<GH_Point> ghGrid;
      List<Surface> surfaces = new List<Surface>();
      double dblMagnitude = double.NaN;
      bool isPull = true;  //to determine invert mode for calculations


      //if failed to retrieve data, return
      if (!DA.GetDataTree("Grid", out ghGrid))
      {        
        return;
      }

      // The return value is ignored because Surface is optional. An empty list is then handled by
      // the count check below.
      DA.GetDataList("Surface", surfaces);

      if (!DA.GetData("Magnitude", ref dblMagnitude))
      {        
        return;
      }


      //Check if grid is valid
      if (ghGrid.PathCount < 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
        return;
      }


      //check if we should invert calculation
      if (dblMagnitude < 0)
      {
        isPull = false;
        dblMagnitude *= -1;
      }



      //convert grid to rhino
      List<List<Point3d[]>> rtGrid = new List<List<Point3d[]>>();
      if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghGrid, ref rtGrid))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
        return;
      }


      //see if the grid counts match
      bool builtSrf = false;
      // Surfaces are used only when there is exactly one per grid branch. Any other count,
      // including an empty optional input, makes every grid use a surface built from its own
      // points.
      if (surfaces.Count != rtGrid.Count)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input surfaces ignored. Number of input surfaces is not equal to number of input grids. Surfaces will be created from grid.");
        builtSrf = true;
      }


      //take the input grid and pass them to PT's shuffle method
      List<List<double[]>> listWeights = new List<List<double[]>>();
      for (int i = 0; i < rtGrid.Count; i++)
      {

        // Two separate list copies, so the shuffle can reorder grid_after while grid_before keeps
        // the input order for matching. Both lists still hold the same row arrays as rtGrid.
        List<Point3d[]> grid_before = new List<Point3d[]>(rtGrid[i]);
        List<Point3d[]> grid_after = new List<Point3d[]>(rtGrid[i]);
        List<double[]> cWeights = new List<double[]>();


        NurbsSurface inputSrf = null;
        if (!builtSrf)
          inputSrf = surfaces[i].ToNurbsSurface();



        // Also covers a supplied surface that cannot convert to NURBS, so that branch still gets a
        // surface.
        if (inputSrf == null)
          inputSrf = PanelingTools.Utility.SurfaceFromGrid(grid_after, true);



        if (!PanelingTools.Utility.ShuffleGrid_Gauss(ref grid_after, ref cWeights, inputSrf, dblMagnitude, isPull))
        {
          // Any failing branch stops the whole solve, so no partial tree is output.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unable to shuffle grid.");
          return;
        }


        //for some reason the gauss shift seems to shift whole lists randomly. Here we correct that.
        PtUtility.PtMatchGrids(grid_before, ref grid_after, ref cWeights);



        // The realigned points and weights are stored at the same index, which keeps the two
        // outputs in step.
        rtGrid[i] = grid_after;
        listWeights.Add(cWeights);

      }


      //convert grids back to grasshopper
      GH_Structure<GH_Point> ghResult = new GH_Structure<GH_Point>();
      GH_Structure<GH_Number> ghWeightResult = new GH_Structure<GH_Number>();

      for (int i = 0; i < rtGrid.Count && i < listWeights.Count; i++)
      {
        List<Point3d[]> result = rtGrid[i];

        // The point and weight outputs use the same path, so each weight branch lines up with its
        // grid branch.
        GH_Path thisGHPath = new GH_Path(DA.ParameterTargetPath(0));

        //append sub stuff
        thisGHPath = thisGHPath.AppendElement(i);

        if (!PtUtility.PtListArrayToGhTreePoint(result, ref ghResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

        List<double[]> resultWeight = listWeights[i];
        if (!PtUtility.PtListArrayToGhTreeNumber(resultWeight, ref ghWeightResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

      }


      //output all the data
      DA.SetDataTree(0, ghResult);
      DA.SetDataTree(1, ghWeightResult);
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return PTComponentLibrary.Properties.Resources.att_srfg;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find the component by this ID.
      get { return new Guid("{521C65BF-723A-41DD-8289-F4FA1C046E4F}"); }
    }
  }

  public class PtCompMeanAtt : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the PtCompMeanAtt class.
    /// </summary>
    public PtCompMeanAtt()
      : base("Mean Curvature", "ptMean", "Shuffle grid using surface Mean curvature", "PanelingTools",
          "Grid Attractors")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }

      pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
      pManager.AddSurfaceParameter("Surface", "S", "Base surface", GH_ParamAccess.list);
      pManager.AddNumberParameter("Magnitude", "M", "Magnitude", GH_ParamAccess.item, 1.0);

      // Surface is optional. When it is missing, the count check builds a surface from each grid.
      pManager[1].Optional = true;
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
      pManager.Register_DoubleParam("Weights", "W", "Weight Map");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //reset objects
      GH_Structure<GH_Point> ghGrid;
      List<Surface> surfaces = new List<Surface>();
      double dblMagnitude = double.NaN;
      bool isPull = true;  //to determine invert mode for calculations


      //if failed to retrieve data, return
      if (!DA.GetDataTree("Grid", out ghGrid))
      {        
        return;
      }

      DA.GetDataList("Surface", surfaces);

      if (!DA.GetData("Magnitude", ref dblMagnitude))
      {        
        return;
      }


      //Check if grid is valid
      if (ghGrid.PathCount < 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
        return;
      }


      //check if we should invert calculation
      if (dblMagnitude < 0)
      {
        isPull = false;
        dblMagnitude *= -1;
      }



      //convert grid to rhino
      List<List<Point3d[]>> rtGrid = new List<List<Point3d[]>>();
      if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghGrid, ref rtGrid))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
        return;
      }


      //see if the grid counts match
      bool builtSrf = false;
      // The pairing is by index, so one surface is needed per grid branch. Otherwise every branch
      // falls back to a surface built from the grid.
      if (surfaces.Count != rtGrid.Count)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input surfaces ignored. Number of input surfaces is not equal to number of input grids. Surfaces will be created from grid.");
        builtSrf = true;
      }


      //take the input grid and pass them to PT's shuffle method
      List<List<double[]>> listWeights = new List<List<double[]>>();
      for (int i = 0; i < rtGrid.Count; i++)
      {

        // grid_before keeps the input row order for the match step below, and grid_after is the
        // list the shuffle works on. Both lists share the row arrays.
        List<Point3d[]> grid_before = new List<Point3d[]>(rtGrid[i]);
        List<Point3d[]> grid_after = new List<Point3d[]>(rtGrid[i]);
        List<double[]> cWeights = new List<double[]>();


        NurbsSurface inputSrf = null;
        if (!builtSrf)
          inputSrf = surfaces[i].ToNurbsSurface();



        // Fallback when no surface was supplied or the conversion returned null.
        if (inputSrf == null)
          inputSrf = PanelingTools.Utility.SurfaceFromGrid(grid_after, true);



        if (!PanelingTools.Utility.ShuffleGrid_Mean(ref grid_after, ref cWeights, inputSrf, dblMagnitude, isPull))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unable to shuffle grid.");
          return;
        }


        //for some reason the mean shift seems to shift whole lists randomly. Here we correct that.
        PtUtility.PtMatchGrids(grid_before, ref grid_after, ref cWeights);



        rtGrid[i] = grid_after;
        listWeights.Add(cWeights);

      }


      //convert grids back to grasshopper
      GH_Structure<GH_Point> ghResult = new GH_Structure<GH_Point>();
      GH_Structure<GH_Number> ghWeightResult = new GH_Structure<GH_Number>();

      for (int i = 0; i < rtGrid.Count && i < listWeights.Count; i++)
      {
        List<Point3d[]> result = rtGrid[i];

        // One path for both outputs keeps grids and weights paired by branch.
        GH_Path thisGHPath = new GH_Path(DA.ParameterTargetPath(0));

        //append sub stuff
        thisGHPath = thisGHPath.AppendElement(i);

        if (!PtUtility.PtListArrayToGhTreePoint(result, ref ghResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

        List<double[]> resultWeight = listWeights[i];
        if (!PtUtility.PtListArrayToGhTreeNumber(resultWeight, ref ghWeightResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

      }


      //output all the data
      DA.SetDataTree(0, ghResult);
      DA.SetDataTree(1, ghWeightResult);
    }


    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return PTComponentLibrary.Properties.Resources.att_srfm;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find the component by this ID.
      get { return new Guid("{B9C82026-3812-4B88-A266-CC6C7C914CB0}"); }
    }
  }

  public class PtCompPointAtt : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the PtCompPointAtt class.
    /// </summary>
    public PtCompPointAtt()
      : base("Point Attraction", "ptPointAtts", "Shuffle grid using point attractors", "PanelingTools",
          "Grid Attractors")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }

      pManager.AddPointParameter("Grid", "Gd", "Grid points", GH_ParamAccess.tree);
      pManager.AddPointParameter("PtAtts", "A", "Point attractors", GH_ParamAccess.list);
      pManager.AddNumberParameter("Magnitude", "M", "Magnitude", GH_ParamAccess.item, 1);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      if (pManager == null)
      {
        throw new ArgumentNullException("pManager");
      }

      pManager.Register_PointParam("Grid", "Gd", "Paneling Grid");
      pManager.Register_DoubleParam("Weights", "W", "Weight Map");
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //reset objects
      GH_Structure<GH_Point> ghGrid;
      double dblMagnitude = double.NaN;
      bool isPull = true;

      //input stuff
      List<Point3d> ptAtt = new List<Point3d>();


      //if failed to retrieve data, return
      if (!DA.GetDataTree("Grid", out ghGrid))
      {        
        return;
      }

      // Attractors are required. Getting none stops the solve with no output.
      if (!DA.GetDataList("PtAtts", ptAtt))
      {        
        return;
      }

      if (!DA.GetData("Magnitude", ref dblMagnitude))
      {        
        return;
      }

      //Check if grid is valid
      if (ghGrid.PathCount < 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid grid. There is less than 1 path.");
        return;
      }


      //check if we should invert calculation
      if (dblMagnitude < 0)
      {
        isPull = false;
        dblMagnitude *= -1;
      }


      //convert grid to rhino
      List<List<Point3d[]>> rtGrid = new List<List<Point3d[]>>();
      if (!PtUtility.PtGhTreeToListOfListArrayPoint(ghGrid, ref rtGrid))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert GH tree to Rhino list array.");
        return;
      }


      //take the input grid and pass them to PT's shuffle method
      List<List<double[]>> listWeights = new List<List<double[]>>();
      for (int i = 0; i < rtGrid.Count; i++)
      {

        // grid_before is the reference order for the match step, and grid_after is what gets
        // shuffled. Both lists share the row arrays.
        List<Point3d[]> grid_before = new List<Point3d[]>(rtGrid[i]);
        List<Point3d[]> grid_after = new List<Point3d[]>(rtGrid[i]);
        List<double[]> cWeights = new List<double[]>();

        //input surface just requiring the control point weights to be regular
        var inputSrf = PanelingTools.Utility.SurfaceFromGrid(grid_after, true);

        //add stuff and evaluate point weights
        if (inputSrf == null)
        {
          if (!PanelingTools.Utility.CalcWeights_Points(ref grid_after, ref cWeights, 0, 1, ptAtt.ToArray()))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unable to calculate weights.");
            return;
          }
        }
        else
        {
          if (!PanelingTools.Utility.ShuffleGrid_Points(ref grid_after, ref cWeights, inputSrf, dblMagnitude, isPull, ptAtt.ToArray()))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unable to shuffle grid.");
            return;
          }
        }


        //for some reason the point shift seems to shift whole lists randomly. Here we correct that.
        PtUtility.PtMatchGrids(grid_before, ref grid_after, ref cWeights);


        rtGrid[i] = grid_after;
        listWeights.Add(cWeights);
      }


      //convert grids back to grasshopper
      GH_Structure<GH_Point> ghResult = new GH_Structure<GH_Point>();
      GH_Structure<GH_Number> ghWeightResult = new GH_Structure<GH_Number>();

      for (int i = 0; i < rtGrid.Count && i < listWeights.Count; i++)
      {
        List<Point3d[]> result = rtGrid[i];

        // Grid and weight outputs share this path so they stay paired.
        GH_Path thisGHPath = new GH_Path(DA.ParameterTargetPath(0));

        //append sub stuff
        thisGHPath = thisGHPath.AppendElement(i);

        if (!PtUtility.PtListArrayToGhTreePoint(result, ref ghResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

        List<double[]> resultWeight = listWeights[i];
        if (!PtUtility.PtListArrayToGhTreeNumber(resultWeight, ref ghWeightResult, thisGHPath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to convert Rhino list array to GH tree.");
          return;
        }

      }


      //output all the data
      DA.SetDataTree(0, ghResult);
      DA.SetDataTree(1, ghWeightResult);
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return PTComponentLibrary.Properties.Resources.att_pt;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // Saved definitions find the component by this ID.
      get { return new Guid("{AB65B1E7-941A-4781-9823-2C9BD58E36E6}"); }
    }
  }
}
