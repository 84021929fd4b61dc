using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;

/// <summary>
/// Static-only holder for the P/Invoke entry points into the PT_SDK library. Every import uses the
/// Cdecl calling convention, so the native exports must be declared that way. A mismatch corrupts
/// the stack on return instead of failing cleanly. Each bool crossing the boundary, as a parameter
/// or a return value, is marshaled as UnmanagedType.U1, a single byte. The default .NET bool
/// marshaling is a 4-byte Win32 BOOL, so dropping the attribute can read garbage or leave a flag
/// unset. Point3d, Vector3d, Line and BoundingBox are passed as blittable RhinoCommon structs, so
/// their layout must match the native point, vector, line and box types. Every IntPtr list or grid
/// handle is unmanaged memory that the garbage collector never frees. It has to be released by the
/// matching *_Delete call.
/// </summary>
internal class UnsafeNativeMethods
{
  /// <summary>
  /// The private constructor keeps the class from being instantiated, since it only exposes static
  /// extern methods.
  /// </summary>
  private UnsafeNativeMethods()
  {
  }
  ///<summary>
  ///Calculate Edges.
  ///</summary>
  ///<param name="pConstBrep">
  ///The const brep pointer.
  ///</param>
  ///<param name="lineCount">
  ///The number of line edges.
  ///</param>
  ///<param name="lineEdges">
  ///The line edge array.
  ///</param>
  ///<param name="pull_mode">
  ///The pull mode.
  ///</param>
  ///<param name="edges">
  ///The output curve array.
  ///</param>
  ///<param name="dir">
  ///The pull direction.
  ///</param>
  ///<returns>
  ///The true or false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_CalcEdges(
    IntPtr pConstBrep,
    int lineCount,
    [In, Out] Line[] lineEdges,
    int pull_mode, // 0:straight, 1:pull, 2:iso, 3:bridge, 4:projected along dir
    IntPtr edges,
    Vector3d dir);
  ///<summary>
  ///Calculate Meshes.
  ///</summary>
  ///<param name="pClassArrayPolylines">
  ///The polyline array pointer.
  ///</param>
  ///<param name="pMeshArray">
  ///The mesh array pointer.
  ///</param>
  ///<returns>
  ///The true or false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PT_CalcMeshes2(
    IntPtr pClassArrayPolylines,//ON_ClassArray<ClassArray<ON_3dPoint> >
    IntPtr pMeshArray);//ON_SimpleArray<ON_Mesh*>
  ///<summary>
  ///Square the Grid.
  ///</summary>
  ///<param name="grid">
  ///The ClassGrid.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PTC_SquareTheGrid(IntPtr grid);
  ///<summary>
  ///Divides a curve by distance to create points.
  ///</summary>
  ///<param name="pConstCurve">
  ///An ON_Curve pointer.
  ///</param>
  ///<param name="pDividePoints">
  ///Output ON_3dPoint array pointer.
  ///</param>
  ///<param name="distance">
  ///The value for ON_3dPoint division.
  ///</param>
  ///<param name="round">
  ///Turn on or off.
  ///</param>
  ///<param name="round_method">
  ///Center or corner rounding method.
  ///</param>
  ///<param name="tolerance">
  ///The tolerance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PT_DivideCurveByDistance(
    IntPtr pConstCurve,
    IntPtr pDividePoints,
    double distance,
    [MarshalAs(UnmanagedType.U1)] bool round,
    [MarshalAs(UnmanagedType.U1)] bool round_method,
    double tolerance);
  ///<summary>
  ///Divides a curve over length.
  ///</summary>
  ///<param name="pConstCurve">
  ///An ON_Curve pointer.
  ///</param>
  ///<param name="distance">
  ///The value for ON_3dPoint division.
  ///</param>
  ///<param name="u">
  ///The parameter.
  ///</param>
  ///<param name="pDividePoints">
  ///Output ON_3dPoint array pointer.
  ///</param>
  ///<param name="tolerance">
  ///The tolerance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideCurveByLength_ref(
  IntPtr pConstCurve,
  double distance,
  double u,
  IntPtr pDividePoints,
  double tolerance);
  ///<summary>
  ///Divides a curve over Chord distance.
  ///</summary>
  ///<param name="pConstCurve">
  ///An ON_Curve pointer.
  ///</param>
  ///<param name="distance">
  ///The value for ON_3dPoint division.
  ///</param>
  ///<param name="u">
  ///The parameter.
  ///</param>
  ///<param name="pDividePoints">
  ///Output ON_3dPoint array pointer.
  ///</param>
  ///<param name="tolerance">
  ///The tolerance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideCurveByChordDistance_ref(
    IntPtr pConstCurve,
    double distance,
    double u,
    IntPtr pDividePoints,
    double tolerance);
  ///<summary>
  ///Divide a curve variable Distatnces.
  ///</summary>
  ///<param name="pConstCurve">
  ///ON_Curve.
  ///</param>
  ///<param name="list_length">
  ///The list length.
  ///</param>
  ///<param name="parameters">
  ///The double array.
  ///</param>
  ///<param name="normalize">
  ///The normalize.
  ///</param>
  ///<param name="divide_points">
  ///The output ON_Point3D array.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideCurveByVariableDistance(
  IntPtr pConstCurve,
  int list_length,
  double[] parameters,
  IntPtr divide_points,
  [MarshalAs(UnmanagedType.U1)] bool normalize);
  ///<summary>
  ///Divide a surface by variable Distatnces.
  ///</summary>
  ///<param name="pConstSurface">
  ///ON_Surface.
  ///</param>
  ///<param name="u_list_length">
  ///The u_list length.
  ///</param>
  ///<param name="u_parameters">
  ///The u double array.
  ///</param>
  ///<param name="v_list_length">
  ///The v_list length.
  ///</param>
  ///<param name="v_parameters">
  ///The v double array.
  ///</param>
  ///<param name="normalize">
  ///The normalize.
  ///</param>
  ///<param name="divide_points">
  ///The output ClassArray<ON_3dPoints>.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideSurfaceByVariableDistances(
  IntPtr pConstSurface,
  int u_list_length,
  double[] u_parameters,
  int v_list_length,
  double[] v_parameters,
  [MarshalAs(UnmanagedType.U1)] bool normalize,
  IntPtr divide_points);
  ///<summary>
  ///Divider the curve over chord length.
  ///</summary>
  ///<param name="pConstCurve">
  ///ON_Curve pointer.
  ///</param>
  ///<param name="dis">
  ///The value for ON_3dPoint division.
  ///</param>
  ///<param name="divide_points">
  ///Output ON_3dPoint array pointer.
  ///</param>
  ///<param name="add_end">
  ///The value.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideCurveByChordLength(
  IntPtr pConstCurve,
  double dis,
  IntPtr divide_points,
  [MarshalAs(UnmanagedType.U1)] bool add_end);
  ///<summary>
  ///Divide the surface by number of label points.
  ///</summary>
  ///<param name="srf">
  ///ON_Surface pointer.
  ///</param>
  ///<param name="u_mode">
  ///U_Mode boolean.
  ///</param>
  ///<param name="v_mode">
  ///V_mode boolean.
  ///</param>
  ///<param name="u_num">
  ///U_num value of points.
  ///</param>
  ///<param name="v_num">
  ///V_num value points.
  ///</param>
  ///<param name="u_dis">
  ///U_distance value.
  ///</param>
  ///<param name="v_dis">
  ///V_distance value.
  ///</param>
  ///<param name="u_round">
  ///U round.
  ///</param>
  ///<param name="v_round">
  ///V round.
  ///</param>
  ///<param name="u_round_method">
  ///U Round Method.
  ///</param>
  ///<param name="v_round_method">
  ///V Round Method.
  ///</param>
  ///<param name="divide_points">
  ///Output ClassArray ON_3dPoint pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideSurfaceByNymberAndDistance(
  IntPtr srf,
  [MarshalAs(UnmanagedType.U1)] bool u_mode,
  [MarshalAs(UnmanagedType.U1)] bool v_mode,
  int u_num,
  int v_num,
  double u_dis,
  double v_dis,
  [MarshalAs(UnmanagedType.U1)] bool u_round,
  [MarshalAs(UnmanagedType.U1)] bool v_round,
  [MarshalAs(UnmanagedType.U1)] bool u_round_method,
  [MarshalAs(UnmanagedType.U1)] bool v_round_method,
  IntPtr divide_points);
  ///<summary>
  ///Divide the surface over chord length.
  ///</summary>
  ///<param name="pConstSurface">
  ///ON_Surface pointer.
  ///</param>
  ///<param name="udis">
  ///U_distance.
  ///</param>
  ///<param name="vdis">
  ///V_distance.
  ///</param>
  ///<param name="grid">
  ///ClassGrid pointer.
  ///</param>
  ///<param name="extend">
  ///Extend boolean.
  ///</param>
  ///<param name="preview">
  ///Preview boolean.
  ///</param>
  ///<param name="u">
  ///U-Value.
  ///</param>
  ///<param name="v">
  ///V-Value.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideSurfaceByChordLength(
    IntPtr pConstSurface,
    double udis,
    double vdis,
    IntPtr grid,
    [MarshalAs(UnmanagedType.U1)] bool extend,
    [MarshalAs(UnmanagedType.U1)] bool preview,
    double u,
    double v);
  ///<summary>
  ///Clean the Grid.
  ///</summary>
  ///<param name="in_grid">
  ///ClassGrid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_CleanGrid(IntPtr in_grid);
  ///<summary>
  ///Divide the surface over domain length.
  ///</summary>
  ///<param name="srf">
  ///ON_Surface pointer.
  ///</param>
  ///<param name="udis">
  ///U_distance.
  ///</param>
  ///<param name="vdis">
  ///V_distance.
  ///</param>
  ///<param name="u">
  ///U-Value.
  ///</param>
  ///<param name="v">
  ///V-Value.
  ///</param>
  ///<param name="grid">
  ///ClassGrid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideSurfaceByDomainLength(
  IntPtr srf,
  double udis,
  double vdis,
  double u,
  double v,
  IntPtr grid);
  ///<summary>
  ///Divide the surface over domain Chord distance.
  ///</summary>
  ///<param name="srf">
  ///ON_Surface pointer.
  ///</param>
  ///<param name="udis">
  ///U_distance.
  ///</param>
  ///<param name="vdis">
  ///V_distance.
  ///</param>
  ///<param name="u">
  ///U-Value.
  ///</param>
  ///<param name="v">
  ///V-Value.
  ///</param>
  ///<param name="grid">
  ///ClassGrid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_DivideSurfaceByDomainCordDistance(
  IntPtr srf,
  double udis,
  double vdis,
  double u,
  double v,
  IntPtr grid);
  ///<summary>
  ///Order the points.
  ///</summary>
  ///<param name="pts_refs">
  ///Point reference array.
  ///</param>
  ///<param name="grid">
  ///ClassGrid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_OrderPointsByName(
  IntPtr pts_refs,
  IntPtr grid);
  ///<summary>
  ///Generate Custom Panels for the grid.
  ///</summary>
  ///<param name="grid">
  ///ClassGrid pointer.
  ///</param>
  ///<param name="custom_2d_crvs">
  ///SimpleArrayCurves pointer.
  ///</param>
  ///<param name="shift_x">
  ///The x-amount of shift.
  ///</param>
  ///<param name="shift_y">
  ///The y-amount of shift.
  ///</param>
  ///<param name="base_x">
  ///The x-amount of base.
  ///</param>
  ///<param name="base_y">
  ///The y-amount of base.
  ///</param>
  ///<param name="mapped_3d_crvs">
  ///ClassArrayCurve pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustomPanels(
  IntPtr grid,
  IntPtr custom_2d_crvs,
  int shift_x,
  int shift_y,
  int base_x,
  int base_y,
  IntPtr mapped_3d_crvs);
  ///<summary>
  ///Generates Custom Panels with variable weights.
  ///</summary>
  ///<param name="grid">
  ///A grid of reference points.
  ///</param>
  ///<param name="weight_grid">
  ///A weights grid.
  ///</param>
  ///<param name="crvs3d">
  ///A list of 3D curves.
  ///</param>
  ///<param name="shift_x">
  ///An X shif.
  ///</param>
  ///<param name="shift_y">
  ///A Y shift.
  ///</param>
  ///<param name="base_x">
  ///An X-base value: 0-2
  ///</param>
  ///<param name="base_y">
  ///A Y-base value: 0-2
  ///</param>
  ///<param name="mapped_3d_crvs">
  ///A list ridge curves.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustomPanelsVar_List(
  IntPtr grid,
  IntPtr weight_grid,
  IntPtr crvs3d,
  int shift_x,
  int shift_y,
  int base_x,
  int base_y,
  IntPtr mapped_3d_crvs);
  ///<summary>
  ///Generates Custom Panels with variable weights.
  ///</summary>
  ///<param name="grid">
  ///A grid of reference points.
  ///</param>
  ///<param name="weight_grid">
  ///A weights grid out.
  ///</param>
  ///<param name="start_crvs">
  ///The list of starting curves.
  ///</param>
  ///<param name="end_crvs">
  ///The list of ending curves.
  ///</param>
  ///<param name="shift_x">
  ///An X shif.
  ///</param>
  ///<param name="shift_y">
  ///A Y shift.
  ///</param>
  ///<param name="base_x">
  ///An X-base value: 0-2.
  ///</param>
  ///<param name="base_y">
  ///A Y-base value: 0-2.
  ///</param>
  ///<param name="mapped_3d_crvs">
  ///A list ridge curves.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustomPanelsVar_Mean(
  IntPtr grid,
  IntPtr weight_grid,
  IntPtr start_crvs,
  IntPtr end_crvs,
  int shift_x,
  int shift_y,
  int base_x,
  int base_y,
  IntPtr mapped_3d_crvs);
  ///<summary>
  ///Extract the center point grid.
  ///</summary>
  ///<param name="grid">
  ///A grid.
  ///</param>
  ///<param name="center_grid">
  ///The center point grid.
  ///</param>
  ///<param name="base_srf">
  ///The base srf.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ExtractCenterGrid(
    IntPtr grid,
    IntPtr center_grid,
    IntPtr base_srf);
  ///<summary>
  ///Add Paneling Points to the document.
  ///</summary>
  ///<param name="count">
  ///Number of points.
  ///</param>
  ///<param name="points">
  ///Point3ds array.
  ///</param>
  ///<param name="constPrefexString">
  ///Prefix pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_AddPanelingPoints(
    int count,
    Point3d[] points,
    IntPtr constPrefexString); //ON_wString const*
  ///<summary>
  ///Add the Grid to the Context.
  ///</summary>
  ///<param name="grid">
  ///ClassGrid.
  ///</param>
  ///<param name="constPrefexString">
  ///ON_wString const pointer.
  ///</param>
  ///<param name="group">
  ///Group Bool.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_AddGridToContext(
  IntPtr grid,
  IntPtr constPrefexString, //ON_wString const*
  [MarshalAs(UnmanagedType.U1)] bool group);
  ///<summary>
  ///Generate Grid by array.
  ///</summary>
  ///<param name="base_pt">
  ///Location.
  ///</param>
  ///<param name="u_num">
  ///U count.
  ///</param>
  ///<param name="u_spacing">
  ///U spacing.
  ///</param>
  ///<param name="u_dir">
  ///U direction.
  ///</param>
  ///<param name="v_num">
  ///V count.
  ///</param>
  ///<param name="v_spacing">
  ///V spacing.
  ///</param>
  ///<param name="v_dir">
  ///V direction.
  ///</param>
  ///<param name="grid">
  ///The grid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridByArray(
    ref Point3d base_pt,
    int u_num,
    double u_spacing,
    ref Vector3d u_dir,
    int v_num,
    double v_spacing,
    ref Vector3d v_dir,
    IntPtr grid);
  ///<summary>
  ///Generate grid by polar array.
  ///</summary>
  ///<param name="base_pt">
  ///Base point.
  ///</param>
  ///<param name="g_base_pt">
  ///The grid base point.
  ///</param>
  ///<param name="axis">
  ///The axis.
  ///</param>
  ///<param name="p_dir">
  ///Perpendicular derection.
  ///</param>
  ///<param name="r_dis">
  ///The radius distance.
  ///</param>
  ///<param name="p_angle">
  ///The perpendicular angle.
  ///</param>
  ///<param name="r_num">
  ///The radius number of subdivisions.
  ///</param>
  ///<param name="p_num">
  ///The perpendicular number of subdivisions.
  ///</param>
  ///<param name="full_circle">
  ///Draw the full circle.
  ///</param>
  ///<param name="grid">
  ///The grid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridByPolarArray(
    ref Point3d base_pt,
    ref Point3d g_base_pt,
    ref Vector3d axis,
    ref Vector3d p_dir,
    double r_dis,
    double p_angle,
    int r_num,
    int p_num,
    [MarshalAs(UnmanagedType.U1)] bool full_circle,
    IntPtr grid);
  ///<summary>
  ///Extruded the planar points.
  ///</summary>
  ///<param name="count">
  ///Number of points.
  ///</param>
  ///<param name="points">
  ///The point list.
  ///</param>
  ///<param name="dir">
  ///The directinon.
  ///</param>
  ///<param name="num">
  ///The number of subdivision.
  ///</param>
  ///<param name="dis">
  ///The distance.
  ///</param>
  ///<param name="grid">
  ///The grid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridByExtrudePlanar(
    int count,
    Point3d[] points,
    ref Vector3d dir,
    int num,
    double dis,
    IntPtr grid);
  ///<summary>
  ///Creates a grid by Extrude Polar.
  ///</summary>
  ///<param name="count">
  ///The Count value.
  ///</param>
  ///<param name="points">
  ///The list of points.
  ///</param>
  ///<param name="base_pt">
  ///The base point.
  ///</param>
  ///<param name="dir">
  ///The direction.
  ///</param>
  ///<param name="num">
  ///The number of subdivisions.
  ///</param>
  ///<param name="angle">
  ///The angle.
  ///</param>
  ///<param name="full_circle">
  ///Determine if this make a full circle.
  ///</param>
  ///<param name="grid">
  ///Output ClassGrid pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridByExtrudePolar(
    int count,
    Point3d[] points,
    ref Point3d base_pt,
    ref Vector3d dir,
    int num,
    double angle,
    [MarshalAs(UnmanagedType.U1)] bool full_circle,
    IntPtr grid);
  ///<summary>
  ///Create Grid from two curves.
  ///</summary>
  ///<param name="u_curves">
  ///Curves in the u_direction.
  ///</param>
  ///<param name="v_curves">
  ///Curves in the v_direction.
  ///</param>
  ///<param name="grid">
  ///The grid return pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridBy2DCurves(
    IntPtr u_curves,
    IntPtr v_curves,
    IntPtr grid);
  ///<summary>
  ///Compute Ruled Surface.
  ///</summary>
  ///<param name="grid">
  ///Grid with reference points.
  ///</param>
  ///<param name="through">
  ///Through boolean.
  ///</param>
  ///<returns>
  ///Returns the ON_Brep.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PTC_SurfaceByGrid(
    IntPtr grid,
    [MarshalAs(UnmanagedType.U1)] bool through);
  ///<summary>
  ///Compute Paneling Wireframe.
  ///</summary>
  ///<param name="grid">
  ///ClassGrid pointer.
  ///</param>
  ///<param name="wires">
  ///Class Array PolyLineCurve pointer.
  ///</param>
  ///<param name="cells">
  ///ClassArray ClassArrayPointArray pointer.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_BoxPaneling(
    IntPtr grid,
    IntPtr wires,
    IntPtr cells);
  ///<summary>
  ///Compute 3D Paneling Wireframe.
  ///</summary>
  ///<param name="grid1">
  ///The grid1.
  ///</param>
  ///<param name="grid2">
  ///The grid2.
  ///</param>
  ///<param name="wires">
  ///The wire list.
  ///</param>
  ///<param name="cells">
  ///The cell list.
  ///</param>
  ///<param name="meshes">
  ///The mesh list.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_Box3DPaneling(
    IntPtr grid1,
    IntPtr grid2,
    IntPtr wires,
    IntPtr cells,
    IntPtr meshes);
  ///<summary>
  ///Compute 3D Connector Paneling Wireframe.
  ///</summary>
  ///<param name="grid0">
  ///The grid0.
  ///</param>
  ///<param name="grid1">
  ///The grid1.
  ///</param>
  ///<param name="bCalcEdges">
  ///Calculate the edges.
  ///</param>
  ///<param name="line_edges">
  ///The edge list.
  ///</param>
  ///<param name="bCalcFaces">
  ///Calculate the faces.
  ///</param>
  ///<param name="line_faces">
  ///The face list.
  ///</param>
  ///<param name="shift_x">
  ///The shift in x.
  ///</param>
  ///<param name="shift_y">
  ///The shift in y.
  ///</param>
  ///<param name="count_x">
  ///The count x.
  ///</param>
  ///<param name="x_list">
  ///The x_list.
  ///</param>
  ///<param name="count_y">
  ///The count y.
  ///</param>
  ///<param name="y_list">
  ///The y_list.
  ///</param>
  ///<param name="count_z">
  ///The count z.
  ///</param>
  ///<param name="z_list">
  ///The z_list.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_Connector3DPaneling(
    IntPtr grid0,
    IntPtr grid1,
    [MarshalAs(UnmanagedType.U1)] bool bCalcEdges,
    IntPtr line_edges,
    [MarshalAs(UnmanagedType.U1)] bool bCalcFaces,
    IntPtr line_faces,
    int shift_x,
    int shift_y,
    int count_x,
    [In, Out] int[] x_list,
    int count_y,
    [In, Out] int[] y_list,
    int count_z,
    [In, Out] int[] z_list);
  ///<summary>
  ///Adjust with points.
  ///</summary>
  ///<param name="in_grid">
  ///The Eciference ClassGrid pointer.
  ///</param>
  ///<param name="weight_grid">
  ///The weight Grid.
  ///</param>
  ///<param name="count">
  ///Number of points.
  ///</param>
  ///<param name="points">
  ///The point lstof grid.
  ///</param>
  ///<param name="dis_min">
  ///The min distance.
  ///</param>
  ///<param name="dis_max">
  ///The max distance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_FindNormalizedGrid_Points(
    IntPtr in_grid,
    IntPtr weight_grid,
    int count,
    Point3d[] points,
    double dis_min,
    double dis_max);
  ///<summary>
  ///Adjust with curves.
  ///</summary>
  ///<param name="in_grid">
  ///The Eciference ClassGrid pointer.
  ///</param>
  ///<param name="weight_grid">
  ///The weight Grid.
  ///</param>
  ///<param name="crvs">
  ///The curve reference.
  ///</param>
  ///<param name="dis_min">
  ///The min distance.
  ///</param>
  ///<param name="dis_max">
  ///The max distance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_FindNormalizedGrid_Curves(
    IntPtr in_grid,
    IntPtr weight_grid,
    IntPtr crvs,
    double dis_min,
    double dis_max);
  ///<summary>
  ///Shuffle Grid by using weights.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Weights(
    IntPtr grid,
    IntPtr srf,
    IntPtr w_grid,
    double magnitude);
  ///<summary>
  ///Shuffle by using range with Gauss.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="towards">
  ///The towards.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Gauss(
    IntPtr grid,
    IntPtr srf,
    [MarshalAs(UnmanagedType.U1)] bool towards,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using range with Mean.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="towards">
  ///The towards.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Mean(
    IntPtr grid,
    IntPtr srf,
    [MarshalAs(UnmanagedType.U1)] bool towards,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using Points.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="count">
  ///The count.
  ///</param>
  ///<param name="points">
  ///The input list of points.
  ///</param>
  ///<param name="towards">
  ///The towards.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Points(
    IntPtr grid,
    IntPtr srf,
    int count,
    Point3d[] points,
    [MarshalAs(UnmanagedType.U1)] bool towards,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using Curves.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="a_crvs">
  ///The curves list.
  ///</param>
  ///<param name="towards">
  ///The towards.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Curves(
    IntPtr grid,
    IntPtr srf,
    IntPtr a_crvs,
    [MarshalAs(UnmanagedType.U1)] bool towards,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using vectors.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="dir">
  ///The direction.
  ///</param>
  ///<param name="towards">
  ///The towards.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Vector(
    IntPtr grid,
    IntPtr srf,
    ref Vector3d dir,
    [MarshalAs(UnmanagedType.U1)] bool towards,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using Random variables.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The srf.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_Random(
    IntPtr grid,
    IntPtr srf,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Shuffle by using Draft Angle.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="srf">
  ///The surface.
  ///</param>
  ///<param name="dir">
  ///The direction.
  ///</param>
  ///<param name="magnitude">
  ///The magnitude.
  ///</param>
  ///<param name="w_grid">
  ///The weights grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ShuffleGrid_DraftAngle(
    IntPtr grid,
    IntPtr srf,
    ref Vector3d dir,
    double magnitude,
    IntPtr w_grid);
  ///<summary>
  ///Generate Custom 3D Pattern.
  ///</summary>
  ///<param name="geom">
  ///ON_Geometry.
  ///</param>
  ///<param name="bbox">
  ///ON_BoundingBox.
  ///</param>
  ///<param name="grid0">
  ///The base grid.
  ///</param>
  ///<param name="grid1">
  ///The effective grid: ClassGrid.
  ///</param>
  ///<param name="shift_x">
  ///The x base shift amount.
  ///</param>
  ///<param name="shift_y">
  ///The y base shift amount.
  ///</param>
  ///<param name="base_x">
  ///The x base: 0, 1, 2.
  ///</param>
  ///<param name="base_y">
  ///The y base: 0, 1, 2.
  ///</param>
  ///<param name="pull">
  ///The value.
  ///</param>
  ///<param name="srf0">
  ///The surface 0.
  ///</param>
  ///<param name="srf1">
  ///The surface 1.
  ///</param>
  ///<param name="out_geoms">
  ///The output conformed geometry: ClassArray ON_Geometry *.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustom3DPattern(
    IntPtr geom,
    ref BoundingBox bbox,
    IntPtr grid0,
    IntPtr grid1,
    int shift_x,
    int shift_y,
    int base_x,
    int base_y,
    [MarshalAs(UnmanagedType.U1)] bool pull,
    IntPtr srf0,
    IntPtr srf1,
    IntPtr out_geoms);
  ///<summary>
  ///Generate Custom 3D Pattern along a series of ON_BoundingBoxes.
  ///</summary>
  ///<param name="geom_list">
  ///ON_Geometry.
  ///</param>
  ///<param name="bbox">
  ///ON_BoundingBox.
  ///</param>
  ///<param name="grid0">
  ///The base grid.
  ///</param>
  ///<param name="grid1">
  ///The effective grid: ClassGrid.
  ///</param>
  ///<param name="shift_x">
  ///The x base shift amount.
  ///</param>
  ///<param name="shift_y">
  ///The y base shift amount.
  ///</param>
  ///<param name="base_x">
  ///The x base: 0, 1, 2.
  ///</param>
  ///<param name="base_y">
  ///The y base: 0, 1, 2.
  ///</param>
  ///<param name="pull">
  ///The value.
  ///</param>
  ///<param name="srf0">
  ///The surface 0.
  ///</param>
  ///<param name="srf1">
  ///The surface 1.
  ///</param>
  ///<param name="out_geoms">
  ///The output conformed geometry: ClassArray ON_Geometry *.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustom3DPattern_List(
    IntPtr geom_list,
    ref BoundingBox bbox,
    IntPtr grid0,
    IntPtr grid1,
    int shift_x,
    int shift_y,
    int base_x,
    int base_y,
    [MarshalAs(UnmanagedType.U1)] bool pull,
    IntPtr srf0,
    IntPtr srf1,
    IntPtr out_geoms);
  ///<summary>
  ///Generates Custom 3D Panels with variable weights.
  ///</summary>
  ///<param name="geom_tree">
  ///A list of 3D Curves or Meshes.
  ///</param>
  ///<param name="boxCount">
  ///The number of Bounding Boxes.
  ///</param>
  ///<param name="bboxs">
  ///A bounding Box.
  ///</param>
  ///<param name="grid0">
  ///A grid of reference points.
  ///</param>
  ///<param name="grid1">
  ///The effective grid: ClassGrid.
  ///</param>
  ///<param name="w_grid">
  ///A weights grid.
  ///</param>
  ///<param name="shift_x">
  ///An X shift.
  ///</param>
  ///<param name="shift_y">
  ///A Y shift.
  ///</param>
  ///<param name="base_x">
  ///An X-base value: 0-2.
  ///</param>
  ///<param name="base_y">
  ///A Y-base value.
  ///</param>
  ///<param name="pull">
  ///The value.
  ///</param>
  ///<param name="srf0">
  ///The surface 0.
  ///</param>
  ///<param name="srf1">
  ///The surface 1.
  ///</param>
  ///<param name="out_geoms">
  ///The output conformed geometry: ClassArray ON_Geometry *.
  ///</param>
  ///<param name="tol">
  ///The srf tolerance.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustom3DPatternVar_List(
    IntPtr geom_tree,
    int boxCount,
    [In, Out] BoundingBox[] bboxs,
    IntPtr grid0,
    IntPtr grid1,
    IntPtr w_grid,
    int shift_x,
    int shift_y,
    int base_x,
    int base_y,
    [MarshalAs(UnmanagedType.U1)] bool pull,
    IntPtr srf0,
    IntPtr srf1,
    IntPtr out_geoms,
    double tol);
  ///<summary>
  ///Generates Custom 3D Panels with variable weights.
  ///</summary>
  ///<param name="geom_start_list">
  ///The list of start curves, surfaces, or meshes.
  ///</param>
  ///<param name="geom_end_list">
  ///The list of end curves, surfaces, or meshes.
  ///</param>
  ///<param name="sboxCount">
  ///The number of Bounding Boxes: Start.
  ///</param>
  ///<param name="start_bboxs">
  ///The bounding Boxes: Start.
  ///</param>
  ///<param name="eboxCount">
  ///The number of Bounding Boxes: End.
  ///</param>
  ///<param name="end_bboxs">
  ///The bounding Boxes: End.
  ///</param>
  ///<param name="grid0">
  ///A grid of reference points.
  ///</param>
  ///<param name="grid1">
  ///The effective grid: ClassGrid.
  ///</param>
  ///<param name="w_grid">
  ///A weights grid.
  ///</param>
  ///<param name="shift_x">
  ///An X shift.
  ///</param>
  ///<param name="shift_y">
  ///A Y shift.
  ///</param>
  ///<param name="base_x">
  ///An X-base value: 0-2.
  ///</param>
  ///<param name="base_y">
  ///A Y-base value.
  ///</param>
  ///<param name="pull">
  ///The value.
  ///</param>
  ///<param name="srf0">
  ///The surface 0.
  ///</param>
  ///<param name="srf1">
  ///The surface 1.
  ///</param>
  ///<param name="out_geoms">
  ///The output conformed geometry: ClassArray ON_Geometry *.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GenerateCustom3DPatternVar_Mean(
    IntPtr geom_start_list,
    IntPtr geom_end_list,
    int sboxCount,
    [In, Out] BoundingBox[] start_bboxs,
    int eboxCount,
    [In, Out] BoundingBox[] end_bboxs,
    IntPtr grid0,
    IntPtr grid1,
    IntPtr w_grid,
    int shift_x,
    int shift_y,
    int base_x,
    int base_y,
    [MarshalAs(UnmanagedType.U1)] bool pull,
    IntPtr srf0,
    IntPtr srf1,
    IntPtr out_geoms);
  ///<summary>
  ///Grid Direction.
  ///</summary>
  ///<param name="grid">
  ///The input grid.
  ///</param>
  ///<param name="u_reverse">
  ///Reverse u.
  ///</param>
  ///<param name="v_reverse">
  ///Reverse v.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridDir(
    IntPtr grid,
    [MarshalAs(UnmanagedType.U1)] bool u_reverse,
    [MarshalAs(UnmanagedType.U1)] bool v_reverse);
  ///<summary>
  ///Grid Density for convert.
  ///</summary>
  ///<param name="grid">
  ///Grid pointer.
  ///</param>
  ///<param name="base_brep">
  ///ON_Brep pointer.
  ///</param>
  ///<param name="unum">
  ///The U-Number(Count).
  ///</param>
  ///<param name="vnum">
  ///The V-Number(Count).
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_GridDensity(
    IntPtr grid,
    IntPtr base_brep,
    int unum,
    int vnum);
  ///<summary>
  ///Brep surface connector paneling.
  ///</summary>
  ///<param name="grid">
  ///ClassGrid pointer.
  ///</param>
  ///<param name="bCalcEdges">
  ///Calculate Edges bool.
  ///</param>
  ///<param name="line_edges">
  ///ClassArray LineSegment pointer.
  ///</param>
  ///<param name="balcFaces">
  ///Calculate Faces bool.
  ///</param>
  ///<param name="line_faces">
  ///ClassArray SimpleArrayInt pointer.
  ///</param>
  ///<param name="shift_x">
  ///The x-shift amount.
  ///</param>
  ///<param name="shift_y">
  ///The y-shift amount.
  ///</param>
  ///<param name="count_x">
  ///The count x.
  ///</param>
  ///<param name="x_list">
  ///The list of x values.
  ///</param>
  ///<param name="count_y">
  ///The count y.
  ///</param>
  ///<param name="y_list">
  ///The list of y values.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ConnectorPaneling(
    IntPtr grid,
    [MarshalAs(UnmanagedType.U1)] bool bCalcEdges,
    IntPtr line_edges,
    [MarshalAs(UnmanagedType.U1)] bool balcFaces,
    IntPtr line_faces,
    int shift_x,
    int shift_y,
    int count_x,
    [In, Out] int[] x_list,
    int count_y,
    [In, Out] int[] y_list);
  ///<summary>
  ///Trim the grid by using a srf or brep.
  ///</summary>
  ///<param name="grid">
  ///A grid of reference points.
  ///</param>
  ///<param name="srf_brep">
  ///The ON_Surface or ON_Brep.
  ///</param>
  ///<param name="mode">
  ///The mode value: 0-5.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_TrimGrid(
    IntPtr grid,
    IntPtr srf_brep,
    int mode);
  ///<summary>
  ///OrientToGrid geometry.
  ///</summary>
  ///<param name="objs">
  ///The input RHINO_OBJECT_REF pointer.
  ///</param>
  ///<param name="out_objs">
  ///The output RHINO_OBJECT_REF pointer.
  ///</param>
  ///<param name="base_pt">
  ///The base point.
  ///</param>
  ///<param name="x_pt">
  ///The x-base point.
  ///</param>
  ///<param name="y_pt">
  ///The y-base point.
  ///</param>
  ///<param name="ref_pt">
  ///The ref point.
  ///</param>
  ///<param name="grid">
  ///The reference grid.
  ///</param>
  ///<param name="regid">
  ///The boolean value.
  ///</param>
  ///<param name="shift_x">
  ///The x-shift.
  ///</param>
  ///<param name="shift_y">
  ///The y-shift.
  ///</param>
  ///<param name="base_x">
  ///The x-base: 0-2.
  ///</param>
  ///<param name="base_y">
  ///The Y-base: 0-2.
  ///</param>
  ///<param name="base_brep">
  ///The base brep.
  ///</param>
  ///<param name="flip">
  ///The boolean value.
  ///</param>
  ///<param name="x_Length">
  ///The x Length argument.
  ///</param>
  ///<param name="y_Length">
  ///The y Length argument.
  ///</param>
  ///<returns>
  ///Returns the result code.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PTC_OrientToGrid(
    IntPtr objs,
    IntPtr out_objs,
    ref Point3d base_pt,
    ref Point3d x_pt,
    ref Point3d y_pt,
    ref Point3d ref_pt,
    IntPtr grid,
    [MarshalAs(UnmanagedType.U1)] bool regid,
    int shift_x,
    int shift_y,
    int base_x,
    int base_y,
    IntPtr base_brep,
    [MarshalAs(UnmanagedType.U1)] bool flip,
    int x_Length,
    int y_Length);
  ///<summary>
  ///Paneling a grid.
  ///</summary>
  ///<param name="grid">
  ///A grid of reference points.
  ///</param>
  ///<param name="panel_shape">
  ///The shape value: 0-1.
  ///</param>
  ///<param name="srf">
  ///The ON_Surface.
  ///</param>
  ///<param name="borders">
  ///The list of mapped_borders.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_PanelGrid(
  IntPtr grid,
  int panel_shape,
  IntPtr srf,
  IntPtr borders);
  ///<summary>
  ///Paneling a grid using flat faces.
  ///</summary>
  ///<param name="brep">
  ///The round ON_BrepFace.
  ///</param>
  ///<param name="grid">
  ///The grid with reference points.
  ///</param>
  ///<param name="flat_faces">
  ///The resulting owered ON_Surface faces.
  ///</param>
  ///<param name="method">
  ///The method value: 0-1.
  ///</param>
  ///<param name="dev_arr">
  ///The deviations list.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_PanelGrid_FlatFaces(
  IntPtr brep,
  IntPtr grid,
  IntPtr flat_faces,
  int method,
  IntPtr dev_arr);
  ///<summary>
  ///Paneling a Grid with faces.
  ///</summary>
  ///<param name="grid">
  ///A grid of reference points.
  ///</param>
  ///<param name="panel_shape">
  ///The shape value: 0-1.
  ///</param>
  ///<param name="srf">
  ///The ON_Srurface.
  ///</param>
  ///<param name="faces">
  ///The output list of ON_Mesh surfaces.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_PanelGrid_Faces(
  IntPtr grid,
  int panel_shape,
  IntPtr srf,
  IntPtr faces);
  ///<summary>
  ///Convert grid to a diamond grid.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_ConvertToDiamondGrid(
  IntPtr grid);
  ///<summary>
  ///Close the grid.
  ///</summary>
  ///<param name="grid">
  ///The grid.
  ///</param>
  ///<param name="direction">
  ///The direction.
  ///</param>
  ///<param name="overlap">
  ///The overlap.
  ///</param>
  ///<param name="start">
  ///The start value.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_CloseGrid(
  IntPtr grid,
  int direction,
  int overlap,
  int start);
  ///<summary>
  ///Offset grid with variable distances.
  ///</summary>
  ///<param name="grid">
  ///The list of reference points.
  ///</param>
  ///<param name="brep">
  ///The boundary brep.
  ///</param>
  ///<param name="dis_grid">
  ///The offset distance grid.
  ///</param>
  ///<param name="out_grid">
  ///The resulting grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_OffsetGridVariable(
  IntPtr grid,
  IntPtr brep,
  IntPtr dis_grid,
  IntPtr out_grid);
  ///<summary>
  ///Offset Grid with Fixed negative value.
  ///</summary>
  ///<param name="grid">
  ///The list of reference points.
  ///</param>
  ///<param name="brep">
  ///The boundary brep.
  ///</param>
  ///<param name="dis">
  ///The scalar value.
  ///</param>
  ///<param name="out_grid">
  ///The resulting grid.
  ///</param>
  ///<returns>
  ///Returns true / false value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool PTC_OffsetGridFixed(
  IntPtr grid,
  IntPtr brep,
  double dis,
  IntPtr out_grid);
  #region
  ///<summary>
  ///Create a lust of ClassArray ON_Point3D pointer.
  ///</summary>
  ///<returns>
  ///Returns pointer.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PT_PolylineArrayNew();
  ///<summary>
  ///Add a curve to the list.
  ///</summary>
  ///<param name="pClassArrayPolylines">
  ///ClassArray ON_Point3D pointer.
  ///</param>
  ///<param name="count">
  ///The count value.
  ///</param>
  ///<param name="points">
  ///ON_Point3ds of curve/polyline.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_PolylineArrayAdd(
    IntPtr pClassArrayPolylines, //ON_ClassArray<ClassArray<ON_3dPoint> > pointer
    int count, //Count
    [In, Out] Point3d[] points); //ON_3dPoints
  ///<summary>
  ///Delete a curve from the list.
  ///</summary>
  ///<param name="pClassArrayPolylines">
  ///ClassArray ON_Point3D pointer.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_PolylineArrayDelete(
    IntPtr pClassArrayPolylines); //ON_ClassArray<ClassArray<ON_3dPoint> > pointer
  ///<summary>
  ///Allocate New ClassArrayClassArray3dPoint
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<returns>
  ///Returns the base pointer.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PT_PointList_New();
  ///<summary>
  ///PT_ClassArrayClassArray3dPoint_Append
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<param name="pClassArrayPointArray">
  ///The base pointer.
  ///</param>
  ///<param name="count">
  ///The point count.
  ///</param>
  ///<param name="points">
  ///The points.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_PointList_Append(
    IntPtr pClassArrayPointArray,
    int count,
    Point3d[] points);
  ///<summary>
  ///PT_ClassArrayClassArray3dPoint_Delete
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<param name="pClassArrayPointArray">
  ///The base pointer.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_PointList_Delete(
    IntPtr pClassArrayPointArray);
  ///<summary>
  ///PT_ClassArrayClassArray3dPoint_Count
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<param name="pConstClassArrayPointArray">
  ///The base pointer.
  ///</param>
  ///<returns>
  ///Returns the item count.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PT_PointList_Count(
    IntPtr pConstClassArrayPointArray);
  ///<summary>
  ///PT_ClassArrayClassArray3dPoint_ItemCount
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<param name="pConstClassArrayPointArray">
  ///The base pointer.
  ///</param>
  ///<param name="index">
  ///The list index.
  ///</param>
  ///<returns>
  ///Returns the list item count.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PT_PointList_ItemCount(
    IntPtr pConstClassArrayPointArray,
    int index);
  ///<summary>
  ///PT_ClassArrayClassArray3dPoint_CopyValues
  ///as ClassArray<ClassArray<ON_3dPoint> >.
  ///</summary>
  ///<param name="pConstClassArrayPointArray">
  ///The pointer.
  ///</param>
  ///<param name="index">
  ///The index value.
  ///</param>
  ///<param name="value_length">
  ///The array list length.
  ///</param>
  ///<param name="points">
  ///The reference array list.
  /// </param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_PointList_CopyValues(
    IntPtr pConstClassArrayPointArray,
    int index,
    int value_length,
    [In, Out] Point3d[] points);
  /// <summary>
  /// Allocates an empty unmanaged list of double lists and returns its handle. The caller owns the
  /// handle and must free it exactly once with PT_DoubleList_Delete. Passing the handle after
  /// deletion, or deleting it twice, is undefined behavior on the native side.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PT_DoubleList_New();
  /// <summary>
  /// Appends one inner list built from the first count entries of values. The count must not exceed
  /// values.Length, because the native side reads count doubles from the pinned array with no
  /// bounds check visible here. For example, count 3 with a 2-element array reads past the end. A
  /// count of zero appends nothing from values. The handle must come from PT_DoubleList_New and
  /// must not have been deleted yet.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_DoubleList_Append(
    IntPtr pClassArrayDoubleArray,
    int count,
    [In, Out] double[] values);
  /// <summary>
  /// Frees a list created by PT_DoubleList_New. Afterwards the handle is dangling, so clear or
  /// discard the managed IntPtr so it is not reused or freed again.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_DoubleList_Delete(
    IntPtr pClassArrayDoubleArray);
  ///<summary>
  ///PT_ClassArrayClassArrayDouble_Count
  ///as ClassArray<ClassArray<double> >.
  ///</summary>
  ///<param name="pConstClassArrayDoubleArray">
  ///The pointer.
  ///</param>
  ///<returns>
  ///Returns the value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PT_DoubleList_Count(
    IntPtr pConstClassArrayDoubleArray);
  ///<summary>
  ///PT_ClassArrayClassArrayDouble_ItemCount
  ///as ClassArray<ClassArray<double> >.
  ///</summary>
  ///<param name="pConstClassArrayDoubleArray">
  ///The pointer.
  ///</param>
  ///<param name="index">
  ///The index vlue.
  ///</param>
  ///<returns>
  ///Returns the itea count value.
  ///</returns>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int PT_DoubleList_ItemCount(
    IntPtr pConstClassArrayDoubleArray,
    int index);
  ///<summary>
  ///PT_ClassArrayClassArrayDouble_CopyValues
  ///as ClassArray<ClassArray<double> >.
  ///</summary>
  ///<param name="pConstClassArrayDoubleArray">
  ///The pointer.
  ///</param>
  ///<param name="index">
  ///The index value.
  ///</param>
  ///<param name="value_length">
  ///The value length.
  ///</param>
  ///<param name="values">
  ///The reference values.
  ///</param>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_DoubleList_CopyValues(
    IntPtr pConstClassArrayDoubleArray,
    int index,
    int value_length,
    [In, Out] double[] values);
  /// <summary>
  /// Allocates an empty unmanaged list of curve lists and returns its handle. The caller owns it
  /// and must release it exactly once with PT_CurveList_Delete, typically in a finally block so a
  /// failed native call does not leak it.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PT_CurveList_New();
  /// <summary>
  /// Appends the curve array behind pConstSimpleArrayCurves as one inner entry. The second handle
  /// is a separate native object from the outer list, so its lifetime is handled independently of
  /// this call. Both handles must be live when this is called.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_CurveList_Append(
    IntPtr pClassArrayCurveArray,
    IntPtr pConstSimpleArrayCurves);
  /// <summary>
  /// Frees a list created by PT_CurveList_New. The handle must not be used or deleted again
  /// afterwards.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_CurveList_Delete(
    IntPtr pClassArrayCurveArray);
  /// <summary>
  /// Allocates an empty unmanaged list of geometry lists and returns its handle. The caller owns it
  /// and must release it exactly once with PT_GeometryList_Delete.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern IntPtr PT_GeometryList_New();
  /// <summary>
  /// Appends the const geometry array behind pConstSimpleArrayConstGeometry as one inner entry. The
  /// outer handle must come from PT_GeometryList_New and still be live. The appended array is a
  /// distinct native object passed only by pointer.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_GeometryList_Append(
    IntPtr pClassArrayConstGeometryArray,
    IntPtr pConstSimpleArrayConstGeometry);
  /// <summary>
  /// Frees a list created by PT_GeometryList_New. Once deleted, the handle is dangling and must not
  /// be passed to any other PT_ call.
  /// </summary>
  [DllImport("PT_SDK", CallingConvention = CallingConvention.Cdecl)]
  internal static extern void PT_GeometryList_Delete(
    IntPtr pClassArrayConstGeometryArray);
  #endregion
}
