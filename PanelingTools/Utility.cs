/*
 * Wraps native PanelingTools routines so that Rhino curves, surfaces, breps and point grids can be
 * passed to them and read back as managed objects. Each method follows the same path: it takes
 * read-only native pointers to the input geometry, wraps managed lists in interop containers,
 * creates an empty output container, makes one native call, and reads the output back only when
 * that call reports success. A grid is a List<Point3d[]>, and the grid that one method produces
 * can be passed straight into another: the creation and division methods make grids, the ref
 * methods rewrite them, and the paneling, morphing and offset methods read them. Failure shows up
 * as a null result or a false return. Parameters passed by ref keep their old values on failure,
 * while out parameters get empty values. The class has no fields, so no state is carried from one
 * call to the next.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using Rhino.Runtime;
using Rhino.DocObjects;

namespace PanelingTools
{ 
    /// <summary>
    /// Purely static class containing a bunch of utility methods
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Builds edge curves from a brep and a set of lines. Works the same way as
        /// CalculateProjectedEdges, except that this method passes the caller's PullMode and no
        /// direction.
        /// </summary>
        public static Curve[] CalculateEdges(Brep brep, IEnumerable<Line> lineEdges, PullMode mode)
        {
            // A read-only native pointer is enough here, because the native routine only reads the
            // brep.
            IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
            // The native call takes a count plus a contiguous array, so the sequence is enumerated
            // once into an array. An empty sequence reaches the native side with length 0.
            Line[] lines = new List<Line>(lineEdges).ToArray();

            SimpleArrayCurvePointer curves = new SimpleArrayCurvePointer();
            IntPtr ptr_array_curves = curves.NonConstPointer();

            // The PullMode is sent as its underlying int. Vector3d.Unset fills the direction slot,
            // so this overload supplies no direction of its own.
            UnsafeNativeMethods.PTC_CalcEdges(ptr_brep, lines.Length, lines, (int)mode, ptr_array_curves, Vector3d.Unset);

            // The curves are read from the native array before Dispose runs, because Dispose frees
            // that array.
            Curve[] rc = curves.ToNonConstArray();
            curves.Dispose();

            return rc;
        }

        /// <summary>
        /// Calls the same native routine as CalculateEdges with the same brep and line handling.
        /// The only differences are the last two arguments: a fixed mode value and the caller's
        /// direction vector.
        /// </summary>
        public static Curve[] CalculateProjectedEdges(Brep brep, IEnumerable<Line> lineEdges, Vector3d direction)
        {
            IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
            Line[] lines = new List<Line>(lineEdges).ToArray();

            SimpleArrayCurvePointer curves = new SimpleArrayCurvePointer();
            IntPtr ptr_array_curves = curves.NonConstPointer();

            // The literal 4 stands in the mode slot where CalculateEdges passes its PullMode cast
            // to int.
            UnsafeNativeMethods.PTC_CalcEdges(ptr_brep, lines.Length, lines, 4, ptr_array_curves, direction);

            Curve[] rc = curves.ToNonConstArray();
            curves.Dispose();

            return rc;
        }

        /// <summary>
        /// Turns each polyline into input for a native mesh builder. Returns null when the native
        /// call reports failure.
        /// </summary>
        public static Mesh[] CalculateMeshes(IEnumerable<Polyline> polylines)
        {
            // The native polyline array is created by hand here and is not covered by any using
            // block. It is freed only by the PT_PolylineArrayDelete call further down.
            IntPtr ptr_pl_arr = UnsafeNativeMethods.PT_PolylineArrayNew();

            foreach ( Polyline poly in polylines)
            {
                // Each polyline is sent as its point count plus a copy of its points. A polyline
                // with no points is still added, with count 0.
                UnsafeNativeMethods.PT_PolylineArrayAdd(ptr_pl_arr, poly.Count, poly.ToArray());

            }

            // This stays null unless the native mesh call succeeds, so a null result means failure
            // rather than "no meshes".
            Mesh[] rc = null;

            using (SimpleArrayMeshPointer meshes = new SimpleArrayMeshPointer())
            {
                IntPtr ptr_meshes_arr = meshes.NonConstPointer();

                // Reads the polyline array built above and fills the mesh container that the using
                // block owns.
                bool success = UnsafeNativeMethods.PT_CalcMeshes2(ptr_pl_arr, ptr_meshes_arr);
                if (success)
                    rc = meshes.ToNonConstArray();

                // The hand-made polyline array is deleted on both the success and the failure
                // path, before the return value leaves the method. The mesh container itself is
                // disposed when the using block exits.
                UnsafeNativeMethods.PT_PolylineArrayDelete(ptr_pl_arr);

                return rc;
            }
        }

        /// <summary>
        /// Divides a curve into points using a distance, a rounding flag, a rounding-method flag
        /// and a tolerance, all forwarded unchanged to the native side. Returns null when the
        /// native call fails.
        /// </summary>
        public static Point3d[] DivideCurveByDistance(Curve curve, double distance, bool round, bool roundMethod, double tolerance)
        {
            IntPtr ptr_curve = Rhino.Runtime.Interop.NativeGeometryConstPointer(curve);

            SimpleArrayPoint3d points = new SimpleArrayPoint3d();
            IntPtr ptr_array_pts = points.NonConstPointer();

            Point3d[] rc = null;
            // Points are read only on success. Otherwise rc stays null, and the container is still
            // disposed below.
            if (UnsafeNativeMethods.PT_DivideCurveByDistance(ptr_curve, ptr_array_pts, distance, round, roundMethod, tolerance))
                rc = points.ToArray();

            // Dispose is called by hand after the points have been copied out into the managed
            // array rc.
            points.Dispose();

            return rc;
        }

        /// <summary>
        /// Enumerates a sequence exactly once into an array, so that its length and its contents
        /// can be passed to native calls as a pair. Example: a sequence of 0.2, 0.5 and 1.0 becomes
        /// an array of Length 3.
        /// </summary>
        private static double[] ArrayFromIEnumerable(IEnumerable<double> e)
        {
            return new List<double>(e).ToArray();
        }

        /// <summary>
        /// Divides a curve at a list of values, and the normalize flag is forwarded unchanged.
        /// Returns null on failure. The point container is freed by the using block whatever the
        /// outcome.
        /// </summary>
        public static Point3d[] DivideCurveByVariableDistances(Curve curve, IEnumerable<double> p_list, bool normalize)
        {
            IntPtr ptr_curve = Rhino.Runtime.Interop.NativeGeometryConstPointer(curve);
            double[] parameters = ArrayFromIEnumerable(p_list);

            Point3d[] rc = null;

            using (SimpleArrayPoint3d points = new SimpleArrayPoint3d())
            {
                IntPtr ptr_points = points.NonConstPointer();

                // The parameter count and the array go together so that the native side knows how
                // many values to read.
                if (UnsafeNativeMethods.PTC_DivideCurveByVariableDistance(ptr_curve, parameters.Length, parameters, ptr_points, normalize))
                {
                    rc = points.ToArray();
                }
            }

            return rc;
        }

        /// <summary>
        /// Divides a curve by chord length. The add_end flag is forwarded unchanged, and the method
        /// returns null when the native call fails.
        /// </summary>
        public static Point3d[] DivideCurveByChordLength(Curve curve, double distance, bool add_end)
        {
            IntPtr ptr_curve = Rhino.Runtime.Interop.NativeGeometryConstPointer(curve);

            SimpleArrayPoint3d points = new SimpleArrayPoint3d();
            IntPtr ptr_array_pts = points.NonConstPointer();

            Point3d[] rc = null;
            // Same pattern as DivideCurveByDistance: points are read only on success, and the
            // container is disposed by hand afterwards.
            if (UnsafeNativeMethods.PTC_DivideCurveByChordLength(ptr_curve, distance, ptr_array_pts, add_end))
                rc = points.ToArray();

            points.Dispose();

            return rc;
        }

        /// <summary>
        /// Builds a surface point grid, where each direction is divided either by a count or by a
        /// distance, with optional rounding. The managed enums are reduced to booleans before the
        /// native call.
        /// </summary>
        public static List<Point3d[]> DivideSurfaceByNumberAndeDistances(Surface surface, DivideMethod uDivideMethod, DivideMethod vDivideMethod, int uNum, int vNum, double uDis, double vDis, bool uRound, bool vRound, RoundMethod uRoundMethod, RoundMethod vRoundMethod)
        {
            IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(surface);
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_points = points.NonConstPointer();

                // isUDis and isVDis become true only for DivideMethod.Distance, so any other enum
                // value is treated as division by number. Example: uDivideMethod = Distance and
                // vDivideMethod set to anything else gives isUDis = true and isVDis = false.
                bool isUDis = false;
                if (uDivideMethod == DivideMethod.Distance)
                    isUDis = true;
                bool isVDis = false;
                if (vDivideMethod == DivideMethod.Distance)
                    isVDis = true;

                // The rounding direction is reduced the same way: only RoundMethod.Down sets the
                // flag, and every other RoundMethod value sends false.
                bool isUDown = false;
                if (uRoundMethod == RoundMethod.Down)
                    isUDown = true;
                bool isVDown = false;
                if (vRoundMethod == RoundMethod.Down)
                    isVDown = true;

                // The arguments go in grouped order: both distance flags, both counts, both
                // distances, both rounding flags, then both down flags. Swapping u and v anywhere
                // in this list would silently mix the directions.
                if (UnsafeNativeMethods.PTC_DivideSurfaceByNymberAndDistance(ptr_srf, isUDis, isVDis, uNum, vNum, uDis, vDis, uRound, vRound, isUDown, isVDown, ptr_points))
                {
                    list = points.ToList();
                }
            }
            return list;
        }

        /// <summary>
        /// Divides a surface at separate u and v value lists, each turned into an array with its
        /// own length. The normalize flag is forwarded unchanged, and the method returns null on
        /// failure.
        /// </summary>
        public static List<Point3d[]> DivideSurfaceByVariableDistances(Surface surface, IEnumerable<double> uParameters, IEnumerable<double> vParameters, bool normalize)
        {
            IntPtr ptr_surface = Rhino.Runtime.Interop.NativeGeometryConstPointer(surface);
            double[] uParams = ArrayFromIEnumerable(uParameters);
            double[] vParams = ArrayFromIEnumerable(vParameters);

            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray()) 
            {
                IntPtr ptr_points = points.NonConstPointer();

                // The u and v arrays may have different lengths, because each one is sent with its
                // own count.
                if (UnsafeNativeMethods.PTC_DivideSurfaceByVariableDistances(ptr_surface, uParams.Length, uParams, vParams.Length, vParams, normalize, ptr_points))
                {
                    list = points.ToList();

                }
            }
            return list;
        }

        /// <summary>
        /// Divides a surface by chord distances in u and v, starting from the given parameter
        /// values. Returns null when the native call fails.
        /// </summary>
        public static List<Point3d[]> DivideSurfaceByChordLength(Surface surface, double uDis, double vDis, bool extend, double uParam, double vParam)
        {
            IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(surface);
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_points = points.NonConstPointer();
                // A fixed false is passed between the extend flag and the u and v parameters, so
                // callers have no way to set that native argument.
                if (UnsafeNativeMethods.PTC_DivideSurfaceByChordLength(ptr_srf, uDis, vDis, ptr_points, extend, false, uParam, vParam))
                {
                    list = points.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Reads point objects by reference and asks the native side to sort them into a grid by
        /// name. Returns null when there are no references or the sort fails.
        /// </summary>
        public static List<Point3d[]> OrderGridByName(IEnumerable<ObjRef> pointRefs)
        {
            using (ClassArrayObjRef points = new ClassArrayObjRef(pointRefs))
            {
                List<Point3d[]> list = null;

                // An empty reference list skips the native call entirely and returns null.
                if (points.Count > 0)
                {
                    IntPtr ptr_points = points.ConstPointer();

                    using (ClassArrayPointArray sortedPoints = new ClassArrayPointArray())
                    {
                        IntPtr ptr_sortedPoints = sortedPoints.NonConstPointer();
                        // The output goes into a separate container, and the wrapped references
                        // are only read, through a const pointer.
                        if (UnsafeNativeMethods.PTC_OrderPointsByName(ptr_points, ptr_sortedPoints))
                            list = sortedPoints.ToList();
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Sends a grid and a name prefix to the native side, with a grouping flag. Returns false
        /// for an empty grid without making the native call.
        /// </summary>
        public static bool AddOrderedGrid(List<Point3d[]> points, String prefex, bool group)
        {
            bool rc = false;

            if (points.Count > 0)
            {
                // The StringWrapper holds a native copy of the prefix for the length of the call
                // and frees it when the using block ends.
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (StringWrapper text = new StringWrapper(prefex))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_prefex = text.NonConstPointer;
                    
                    rc = UnsafeNativeMethods.PTC_AddGridToContext(ptr_points, ptr_prefex, group);
                }
            }

            return rc;
        }

        /// <summary>
        /// Creates a planar grid from a base point and two directions, each with a count and a
        /// spacing. Returns null on failure.
        /// </summary>
        public static List<Point3d[]> CreatePlanarGrid(Point3d base_pt, int u_num, double u_dis, Vector3d u_dir, int v_num, double v_dis, Vector3d v_dir)
        {
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray()) 
            {
                IntPtr ptr_points = points.NonConstPointer();
                // The points and vectors are passed by ref only because the native signature needs
                // that. They are this method's own copies of by-value parameters, so any native
                // write would never reach the caller.
                if (UnsafeNativeMethods.PTC_GridByArray(ref base_pt, u_num, u_dis, ref u_dir, v_num, v_dis, ref v_dir, ptr_points))
                {
                    list = points.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Creates a polar grid around an axis from radial and angular counts and steps. The
        /// full_circle flag is forwarded unchanged, and the method returns null on failure.
        /// </summary>
        public static List<Point3d[]> CreateRadialGrid(Point3d base_pt, Point3d g_base_pt, Vector3d axis, Vector3d p_dir, double r_dis, double p_angle, int r_num, int p_num, bool full_circle)
        {
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_points = points.NonConstPointer();

                // As in CreatePlanarGrid, the ref arguments are local copies of value parameters,
                // so the caller's points and vectors cannot be changed.
                if (UnsafeNativeMethods.PTC_GridByPolarArray(ref base_pt, ref g_base_pt, ref axis, ref p_dir, r_dis, p_angle, r_num, p_num, full_circle, ptr_points))
                {
                    list = points.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a grid by repeating a row of points along a direction num times at spacing dis.
        /// points must not be null, because its Length is read.
        /// </summary>
        public static List<Point3d[]> CreatePlanarExtrudeGrid(Point3d[] points, Vector3d dir, int num, double dis)
        {
            List<Point3d[]> list = null;

            using (ClassArrayPointArray gridPoints = new ClassArrayPointArray()) 
            {
                IntPtr ptr_gridPoints = gridPoints.NonConstPointer();

                if (UnsafeNativeMethods.PTC_GridByExtrudePlanar(points.Length, points, ref dir, num, dis, ptr_gridPoints))
                {
                    list = gridPoints.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a grid by repeating a row of points around base_pt and dir, using p_num steps of
        /// p_angle, or a full circle when full_circle is set.
        /// </summary>
        public static List<Point3d[]> CreateRadialExtrudeGrid(Point3d[] points, Point3d base_pt, Vector3d dir, int p_num, double p_angle, bool full_circle)
        {
            List<Point3d[]> list = null;

            using (ClassArrayPointArray gridPoints = new ClassArrayPointArray())
            {
                IntPtr ptr_gridPoints = gridPoints.NonConstPointer();

                if (UnsafeNativeMethods.PTC_GridByExtrudePolar(points.Length, points, ref base_pt, ref dir, p_num, p_angle, full_circle, ptr_gridPoints))
                {
                    list = gridPoints.ToList();
                }
            }
            return list;
        }

        /// <summary>
        /// Reverses the grid's u and/or v order. On success the caller's list variable is replaced
        /// with a newly read list. On failure, or for an empty grid, it is left as it was and the
        /// method returns false.
        /// </summary>
        public static bool ChangeGridDir(ref List<Point3d[]> points, bool u_reverse, bool v_reverse)
        {
            bool rc = false;

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    if (UnsafeNativeMethods.PTC_GridDir(ptr_points, u_reverse, v_reverse))
                    {
                        // The list read back from the container takes the place of the caller's
                        // list. It is a different List object, not the one that was passed in.
                        points = gridPoints.ToList();
                        rc = true;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Changes grid density by u_change and v_change, using the brep as a reference. Follows
        /// the same replace-on-success rule as ChangeGridDir.
        /// </summary>
        public static bool ChangeGridDensity(ref List<Point3d[]> points, Brep brep, int u_change, int v_change)
        {
            bool rc = false;

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    // The brep pointer is taken inside the using block, just before the native
                    // call that needs it.
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
                    if (UnsafeNativeMethods.PTC_GridDensity(ptr_points, ptr_brep, u_change, v_change))
                    {
                        points = gridPoints.ToList();
                        rc = true;
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Derives a new grid from the input grid and a brep, writing it to a separate container.
        /// The input list is neither reassigned nor returned, and the method returns null for an
        /// empty grid or a failed call.
        /// </summary>
        public static List<Point3d[]> ExtractCenterGrid(List<Point3d[]> points, Brep brep)
        {
            List<Point3d[]> list = null;

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayPointArray newGridPoints = new ClassArrayPointArray())
                {
                    IntPtr ptr_gridPoints = gridPoints.NonConstPointer();
                    IntPtr ptr_newGridPoints = newGridPoints.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);

                    if (UnsafeNativeMethods.PTC_ExtractCenterGrid(ptr_gridPoints, ptr_newGridPoints, ptr_brep))
                    {
                        list = newGridPoints.ToList();
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Makes a NURBS surface from a grid, either through the points or not, depending on the
        /// through flag. An empty grid returns null straight away.
        /// </summary>
        public static NurbsSurface SurfaceFromGrid(List<Point3d[]> points, bool through)
        {
            IntPtr ptr_points;
            IntPtr ptr_srf;
            NurbsSurface srf;

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    ptr_points = gridPoints.NonConstPointer();
                    ptr_srf = UnsafeNativeMethods.PTC_SurfaceByGrid(ptr_points, through);

                    // The "as" cast gives null instead of throwing when the created object is not
                    // a NurbsSurface. Callers therefore have to check for null even when the grid
                    // is not empty.
                    srf = Rhino.Runtime.Interop.CreateFromNativePointer(ptr_srf) as NurbsSurface;
                }
            }
            else
            {
                return null;
            }
            return srf;
            
        }

        /// <summary>
        /// Moves grid points using a caller-supplied weight per point and a magnitude. Unlike the
        /// other ShuffleGrid methods, the weights here are input only: just the points are read
        /// back.
        /// </summary>
        public static bool ShuffleGrid_Weights(ref List<Point3d[]> points, NurbsSurface srf, List<double[]> weights, double magnitude)
        {
            if (points.Count > 0)
            {
                using(ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using(ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);


                    // On success only the points are copied back, and the weights list the caller
                    // passed in is left as it is.
                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Weights(ptr_points, ptr_srf, ptr_weights, magnitude))
                    {
                        points = gridPoints.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves grid points using the surface and a magnitude, with a towards flag. On success
        /// both the points and the weights are read back and replace the caller's lists.
        /// </summary>
        public static bool ShuffleGrid_Gauss(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    // Here the weights container is also an output, which is why both lists are
                    // reassigned on success.
                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Gauss(ptr_points, ptr_srf, towards, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as ShuffleGrid_Gauss, but calls PTC_ShuffleGrid_Mean. Both ref lists are
        /// replaced only when the native call succeeds.
        /// </summary>
        public static bool ShuffleGrid_Mean(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);


                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Mean(ptr_points, ptr_srf, towards, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves grid points relative to a set of attractor points, with a magnitude and a towards
        /// flag. Points and weights are replaced on success.
        /// </summary>
        public static bool ShuffleGrid_Points(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Point3d[] att_pts)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    // The attractor count is taken from the array so that it can be sent alongside
                    // the array. att_pts must not be null.
                    int count = att_pts.Length;

                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Points(ptr_points, ptr_srf, count, att_pts, towards, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Computes weights from attractor points within a min and max range, without any surface.
        /// Both ref lists are replaced only on success.
        /// </summary>
        public static bool CalcWeights_Points(ref List<Point3d[]> points, ref List<double[]> weights, double min, double max, Point3d[] att_pts)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    int count = att_pts.Length;

                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();

                    // No surface pointer is passed, so this call works from the grid points, the
                    // weights container and the attractors alone.
                    if (UnsafeNativeMethods.PTC_FindNormalizedGrid_Points(ptr_points, ptr_weights, count, att_pts, min, max))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Computes weights from attractor curves within a min and max range. The curves are
        /// wrapped in a native curve array for the length of the call.
        /// </summary>
        public static bool CalcWeights_Curves(ref List<Point3d[]> points, ref List<double[]> weights, double min, double max, Curve[] att_crvs)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayCurvePointer curves = new SimpleArrayCurvePointer(att_crvs))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_curves = curves.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_FindNormalizedGrid_Curves(ptr_points, ptr_weights, ptr_curves, min, max))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();

                        return true;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Moves grid points relative to attractor curves on a surface, with a magnitude and a
        /// towards flag. Points and weights are replaced on success.
        /// </summary>
        public static bool ShuffleGrid_Curves(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Curve[] curves)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayCurvePointer gridCurves = new SimpleArrayCurvePointer(curves))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_curves = gridCurves.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Curves(ptr_points, ptr_srf, ptr_curves, towards, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves grid points relative to a direction vector, with a magnitude and a towards flag.
        /// dir is passed by ref as a local copy, so the caller's vector cannot change.
        /// </summary>
        public static bool ShuffleGrid_Vector(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Vector3d dir)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Vector(ptr_points, ptr_srf, ref dir, towards, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves grid points by draft angle against a direction, scaled by magnitude. Points and
        /// weights are replaced only when the native call succeeds.
        /// </summary>
        public static bool ShuffleGrid_DraftAngle(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude, bool towards, Vector3d dir)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    if (UnsafeNativeMethods.PTC_ShuffleGrid_DraftAngle(ptr_points, ptr_srf, ref dir, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Moves grid points at random on the surface, with a magnitude. On success both ref lists
        /// are replaced, in the same way as the other shuffle methods.
        /// </summary>
        public static bool ShuffleGrid_Random(ref List<Point3d[]> points, ref List<double[]> weights, NurbsSurface srf, double magnitude)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);

                    if (UnsafeNativeMethods.PTC_ShuffleGrid_Random(ptr_points, ptr_srf, magnitude, ptr_weights))
                    {
                        points = gridPoints.ToList();
                        weights = gridWeights.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns a grid into wire lines and cell point arrays. The grid is only read. wires and
        /// cells are assigned only on success and keep the caller's values otherwise.
        /// </summary>
        public static bool CellulateGrid(List<Point3d[]> points, ref Line[] wires, ref List<Point3d[]> cells)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayLine newWires = new SimpleArrayLine())
                using (ClassArrayPointArray newCells = new ClassArrayPointArray())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_wire = newWires.NonConstPointer();
                    IntPtr ptr_cells = newCells.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_BoxPaneling(ptr_points, ptr_wire, ptr_cells))
                    {
                        wires = newWires.ToArray();
                        cells = newCells.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Panels a grid with shift values and index lists in x and y, giving wires and cells. Both
        /// ref outputs keep their old values on failure.
        /// </summary>
        public static bool ManagedPaneling(List<Point3d[]> points, ref Line[] wires, ref List<Point3d[]> cells, int shift_x, int shift_y, int[] x_list, int[] y_list)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayLine newWires = new SimpleArrayLine())
                using (ClassArrayPointArray newCells = new ClassArrayPointArray())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_wire = newWires.NonConstPointer();
                    IntPtr ptr_cells = newCells.NonConstPointer();

                    // Two fixed true flags sit next to the wire and cell outputs. x_list and
                    // y_list must not be null, because their Length is read to give the native
                    // side its counts.
                    if (UnsafeNativeMethods.PTC_ConnectorPaneling(ptr_points, true, ptr_wire, true, ptr_cells, shift_x, shift_y, x_list.Length, x_list, y_list.Length, y_list))
                    {
                        wires = newWires.ToArray();
                        cells = newCells.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the input curves onto grid cells using shift and base indices, and returns the
        /// moved curves through out_crvs. out_crvs is unchanged when the grid is empty or the call
        /// fails.
        /// </summary>
        public static bool MorphTo2DGrid(List<Point3d[]> points, Curve[] in_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayCurvePointer staticCurves = new SimpleArrayCurvePointer(in_crvs))
                using (SimpleArrayCurvePointer movedCurves = new SimpleArrayCurvePointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_staticCurves = staticCurves.NonConstPointer();
                    IntPtr ptr_curves = movedCurves.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_GenerateCustomPanels(ptr_points, ptr_staticCurves, shift_x, shift_y, base_x, base_y, ptr_curves))
                    {
                        out_crvs = movedCurves.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Like MorphTo2DGrid, but takes start and end curve sets plus per-point weights. Each set
        /// is wrapped in its own native curve array.
        /// </summary>
        public static bool MorphTo2DGrid_Mean(List<Point3d[]> points, List<double[]> weights, Curve[] start_crvs, Curve[] end_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                using (SimpleArrayCurvePointer startCurves = new SimpleArrayCurvePointer(start_crvs))
                using (SimpleArrayCurvePointer endCurves = new SimpleArrayCurvePointer(end_crvs))
                using (SimpleArrayCurvePointer movedCurves = new SimpleArrayCurvePointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_startCurves = startCurves.NonConstPointer();
                    IntPtr ptr_endCurves = endCurves.NonConstPointer();
                    IntPtr ptr_curves = movedCurves.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_GenerateCustomPanelsVar_Mean(ptr_points, ptr_weights, ptr_startCurves, ptr_endCurves, shift_x, shift_y, base_x, base_y, ptr_curves))
                    {
                        out_crvs = movedCurves.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Like MorphTo2DGrid_Mean, but takes a list of curve arrays as the pattern. That list is
        /// wrapped in a nested curve container and read through a const pointer.
        /// </summary>
        public static bool MorphTo2DGrid_List(List<Point3d[]> points, List<double[]> weights, List<Curve[]> pattern_crvs, int shift_x, int shift_y, int base_x, int base_y, ref Curve[] out_crvs)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                using (ClassArrayCurveArray gridCurves = new ClassArrayCurveArray(pattern_crvs))
                using (SimpleArrayCurvePointer movedCurves = new SimpleArrayCurvePointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_staticCurves = gridCurves.ConstPointer();

                    IntPtr ptr_movedCurves = movedCurves.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_GenerateCustomPanelsVar_List(ptr_points, ptr_weights, ptr_staticCurves, shift_x, shift_y, base_x, base_y, ptr_movedCurves))
                    {
                        out_crvs = movedCurves.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs a native clean-up on the grid. On success the caller's list is replaced, and on
        /// failure or for an empty grid it is left alone.
        /// </summary>
        public static bool CleanGrid(ref List<Point3d[]> points)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    if (UnsafeNativeMethods.PTC_CleanGrid(ptr_points))
                    {
                        points = gridPoints.ToList();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Makes the grid square and reports its size. The native call returns a count, and any
        /// count of zero or less means failure.
        /// </summary>
        public static bool SquareTheGrid(ref List<Point3d[]> points, ref int col_count, ref int row_count)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    int count = UnsafeNativeMethods.PTC_SquareTheGrid(ptr_points);
                    if (count > 0)
                    {
                        points = gridPoints.ToList();
                        // col_count comes from the native return value, while row_count is the
                        // number of arrays read back. Example: a native return of 5 with 3 arrays
                        // read back gives col_count 5 and row_count 3.
                        col_count = count;
                        row_count = points.Count;

                        return true;

                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Panels the space between two grids into wires, cells and box meshes. Both grids must be
        /// non-empty or no native call is made.
        /// </summary>
        public static bool CellulateGrid3D(List<Point3d[]> points1, List<Point3d[]> points2, out Line[] wires, out List<Point3d[]> cells, out Mesh[] boxes)
        {
            bool rc = false;
            if (points1.Count > 0 && points2.Count > 0)
            {
                using (ClassArrayPointArray gridPoints1 = new ClassArrayPointArray(points1))
                using (ClassArrayPointArray gridPoints2 = new ClassArrayPointArray(points2))
                using (SimpleArrayLine newWires = new SimpleArrayLine())
                using (SimpleArrayMeshPointer newBoxes = new SimpleArrayMeshPointer())
                using (ClassArrayPointArray newCells = new ClassArrayPointArray())
                {
                    IntPtr ptr_points1 = gridPoints1.NonConstPointer();
                    IntPtr ptr_points2 = gridPoints2.NonConstPointer();
                    IntPtr ptr_wire = newWires.NonConstPointer();
                    IntPtr ptr_cells = newCells.NonConstPointer();
                    IntPtr ptr_boxes = newBoxes.NonConstPointer();

                    rc = UnsafeNativeMethods.PTC_Box3DPaneling(ptr_points1, ptr_points2, ptr_wire, ptr_cells, ptr_boxes);
                    if (rc)
                    { 
                        wires = newWires.ToArray();
                        cells = newCells.ToList();
                        boxes = newBoxes.ToNonConstArray();

                        return true;
                    }
                }
            }

            // Out parameters must be assigned on every path. So when the grids are empty or the
            // native call fails, callers get empty arrays and an empty list, never null.
            wires = new Line[0];
            cells = new List<Point3d[]>();
            boxes = new Mesh[0];

            return rc;
        }

        /// <summary>
        /// The 3D form of ManagedPaneling: it reads two grids plus x, y and z index lists. wires
        /// and cells are set only on success, and none of the three lists may be null.
        /// </summary>
        public static bool ManagedPaneling3D(List<Point3d[]> points0, List<Point3d[]> points1, ref Line[] wires, ref List<Point3d[]> cells, int shift_x, int shift_y, int[] x_list, int[] y_list, int[] z_list)
        {
            if (points0.Count > 0 && points1.Count > 0)
            {
                using (ClassArrayPointArray gridPoints0 = new ClassArrayPointArray(points0))
                using (ClassArrayPointArray gridPoints1 = new ClassArrayPointArray(points1))
                using (SimpleArrayLine newWires = new SimpleArrayLine())
                using (ClassArrayPointArray newCells = new ClassArrayPointArray())
                {
                    IntPtr ptr_points0 = gridPoints0.NonConstPointer();
                    IntPtr ptr_points1 = gridPoints1.NonConstPointer();
                    IntPtr ptr_wire = newWires.NonConstPointer();
                    IntPtr ptr_cells = newCells.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_Connector3DPaneling(ptr_points0, ptr_points1, true, ptr_wire, true, ptr_cells, shift_x, shift_y, x_list.Length, x_list, y_list.Length, y_list, z_list.Length, z_list))
                    {
                        wires = newWires.ToArray();
                        cells = newCells.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps in_objs, fitted by bbox, into the cells between two grids. The pull flag and the
        /// two surfaces are forwarded unchanged. out_objs is set only on success.
        /// </summary>
        public static bool MorphTo3DGrid_list(List<Point3d[]> grid1, List<Point3d[]> grid2, GeometryBase[] in_objs, BoundingBox bbox, bool pull, Surface srf1, Surface srf2, int shift_x, int shift_y, int base_x, int base_y, ref GeometryBase[] out_objs)
        {
            if (grid1.Count > 0 && grid2.Count > 0)
            {
                using (ClassArrayPointArray gridPoints1 = new ClassArrayPointArray(grid1))
                using (ClassArrayPointArray gridPoints2 = new ClassArrayPointArray(grid2))
                using (SimpleArrayGeometryPointer inObjs = new SimpleArrayGeometryPointer(in_objs))
                using (SimpleArrayGeometryPointer outObjs = new SimpleArrayGeometryPointer())
                {
                    IntPtr ptr_points1 = gridPoints1.NonConstPointer();
                    IntPtr ptr_points2 = gridPoints2.NonConstPointer();
                    IntPtr ptr_inObjs = inObjs.NonConstPointer();
                    IntPtr ptr_outObjs = outObjs.NonConstPointer();
                    IntPtr ptr_surface1 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf1);
                    IntPtr ptr_surface2 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf2);

                    // bbox is passed by ref as this method's own copy of the parameter, so the
                    // caller's box cannot change.
                    if (UnsafeNativeMethods.PTC_GenerateCustom3DPattern_List(ptr_inObjs, ref bbox, ptr_points1, ptr_points2, shift_x, shift_y, base_x, base_y, pull, ptr_surface1, ptr_surface2, ptr_outObjs))
                    {
                        out_objs = outObjs.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Divides a surface by length in u and v, starting from the parameters u and v. Returns
        /// null on failure.
        /// </summary>
        public static List<Point3d[]> DivideSurfaceDomainByLength(Surface surface, double uDis, double vDis, double u, double v)
        {
            IntPtr ptr_surface = Rhino.Runtime.Interop.NativeGeometryConstPointer(surface);
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_points = points.NonConstPointer();

                if (UnsafeNativeMethods.PTC_DivideSurfaceByDomainLength(ptr_surface, uDis, vDis, u, v, ptr_points))
                {
                    list = points.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// Same as DivideSurfaceDomainByLength, but calls the chord-distance form of the native
        /// routine.
        /// </summary>
        public static List<Point3d[]> DivideSurfaceDomainByChordDistance(Surface surface, double uDis, double vDis, double u, double v)
        {
            IntPtr ptr_surface = Rhino.Runtime.Interop.NativeGeometryConstPointer(surface);
            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_points = points.NonConstPointer();

                if (UnsafeNativeMethods.PTC_DivideSurfaceByDomainCordDistance(ptr_surface, uDis, vDis, u, v, ptr_points))
                {
                    list = points.ToList();
                }
            }

            return list;
        }

        /// <summary>
        /// These two curve arrays are not wrapped in using blocks; they are disposed once the
        /// points container is.
        /// </summary>
        public static List<Point3d[]> CreateGridByUVCurves(IEnumerable<Curve> u_crvs, IEnumerable<Curve> v_crvs)
        {

            SimpleArrayCurvePointer u_curves = new SimpleArrayCurvePointer(u_crvs);
            SimpleArrayCurvePointer v_curves = new SimpleArrayCurvePointer(v_crvs);

            List<Point3d[]> list = null;

            using (ClassArrayPointArray points = new ClassArrayPointArray())
            {
                IntPtr ptr_u_crvs = u_curves.ConstPointer();
                IntPtr ptr_v_crvs = v_curves.ConstPointer();
                IntPtr ptr_points = points.NonConstPointer();

                // The u and v curves are given as const pointers, so the native side only reads
                // them.
                if (UnsafeNativeMethods.PTC_GridBy2DCurves(ptr_u_crvs, ptr_v_crvs, ptr_points))
                {
                    list = points.ToList();
                }
            }
            u_curves.Dispose();
            v_curves.Dispose();
            return list;
        }

        /// <summary>
        /// Divides a curve by length starting from the reference parameter ref_t, within the
        /// tolerance. Returns null when the native call fails.
        /// </summary>
        public static Point3d[] DivideCurveByLength_ref(Curve curve, double distance, double ref_t, double tolerance)
        {
            IntPtr ptr_curve = Rhino.Runtime.Interop.NativeGeometryConstPointer(curve);

            SimpleArrayPoint3d points = new SimpleArrayPoint3d();
            IntPtr ptr_array_pts = points.NonConstPointer();

            Point3d[] rc = null;
            if (UnsafeNativeMethods.PTC_DivideCurveByLength_ref(ptr_curve, distance, ref_t, ptr_array_pts, tolerance))
                rc = points.ToArray();

            points.Dispose();

            return rc;
        }

        /// <summary>
        /// Same as DivideCurveByLength_ref, but divides by chord distance instead of length.
        /// </summary>
        public static Point3d[] DivideCurveByChord_ref(Curve curve, double distance, double ref_t, double tolerance)
        {
            IntPtr ptr_curve = Rhino.Runtime.Interop.NativeGeometryConstPointer(curve);

            SimpleArrayPoint3d points = new SimpleArrayPoint3d();
            IntPtr ptr_array_pts = points.NonConstPointer();

            Point3d[] rc = null;
            if (UnsafeNativeMethods.PTC_DivideCurveByChordDistance_ref(ptr_curve, distance, ref_t, ptr_array_pts, tolerance))
                rc = points.ToArray();

            points.Dispose();

            return rc;
        }

        /// <summary>
        /// Trims the grid against a brep, with the TrimMode sent as its int value. The caller's
        /// list is replaced only on success.
        /// </summary>
        public static bool TrimGrid(ref List<Point3d[]> points, Brep brep, TrimMode mode)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);

                    if (UnsafeNativeMethods.PTC_TrimGrid(ptr_points, ptr_brep, (int)mode))
                    {
                        points = gridPoints.ToList();
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool OrientToGrid(List<Point3d[]> grid, GeometryBase[] in_objs, Point3d base_pt, Point3d x_pt, Point3d y_pt, Point3d ref_pt, bool rigid, Brep brep, int shift_x, int shift_y, int base_x, int base_y, bool flip, int x_length, int y_length, ref GeometryBase[] out_objs)
        {
            // This method needs at least two arrays in the grid, not just one. A grid with a
            // single array returns false without making the native call.
            if (grid.Count > 1)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(grid))
                using (SimpleArrayGeometryPointer inObjs = new SimpleArrayGeometryPointer(in_objs))
                using( SimpleArrayGeometryPointer outObjs = new SimpleArrayGeometryPointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_inObjs = inObjs.NonConstPointer();
                    IntPtr ptr_outObjs = outObjs.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);

                    // Success is measured as a positive count returned by the native call. A count
                    // of zero leaves out_objs unchanged and returns false.
                    int count = UnsafeNativeMethods.PTC_OrientToGrid(ptr_inObjs, ptr_outObjs, ref base_pt, ref x_pt, ref y_pt, ref ref_pt, ptr_points, rigid, shift_x, shift_y, base_x, base_y, ptr_brep, flip, x_length, y_length);

                    if (count > 0)
                    {
                        out_objs = outObjs.ToNonConstArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// panel_shape is a raw integer forwarded to the native side. Every failure returns false.
        /// </summary>
        public static bool PanelGrid(List<Point3d[]> points, int panel_shape, Brep srf, ref Curve[] out_borders)
        {

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                    using( SimpleArrayCurvePointer borders = new SimpleArrayCurvePointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);
                    IntPtr ptr_borders = borders.NonConstPointer();
                    if (UnsafeNativeMethods.PTC_PanelGrid(ptr_points, panel_shape, ptr_srf, ptr_borders))
                    {
                        out_borders = borders.ToNonConstArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds flat faces from the grid and the brep using ff_method, and also returns a
        /// deviation value array. Both outputs are set only on success.
        /// </summary>
        public static bool PanelGrid_FlatFaces(List<Point3d[]> points, int ff_method, Brep brep, ref Brep[] out_flat_faces, ref double[] out_deviation)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayBrepPointer flat_faces = new SimpleArrayBrepPointer())
                using (SimpleArrayDouble deviation = new SimpleArrayDouble())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
                    IntPtr ptr_flat_faces = flat_faces.NonConstPointer();
                    IntPtr ptr_deviation = deviation.NonConstPointer();
                    // This native call takes the brep before the points, which is the reverse of
                    // the order used by the neighbouring panel calls.
                    if (UnsafeNativeMethods.PTC_PanelGrid_FlatFaces(ptr_brep, ptr_points, ptr_flat_faces, ff_method, ptr_deviation))
                    {
                        out_flat_faces = flat_faces.ToNonConstArray();
                        out_deviation = deviation.ToArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds panel faces as breps from the grid, using panel_shape and the brep. out_faces is
        /// set only on success.
        /// </summary>
        public static bool PanelGrid_Faces(List<Point3d[]> points, int panel_shape, Brep srf, ref Brep[] out_faces)
        {

            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                using (SimpleArrayBrepPointer faces = new SimpleArrayBrepPointer())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_srf = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf);
                    IntPtr ptr_faces = faces.NonConstPointer();

                    if (UnsafeNativeMethods.PTC_PanelGrid_Faces(ptr_points, panel_shape, ptr_srf, ptr_faces))
                    {
                        out_faces = faces.ToNonConstArray();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the grid into a diamond grid in place. The caller's list is replaced only on
        /// success.
        /// </summary>
        public static bool ConvertToDiamondGrid(ref List<Point3d[]> points)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    if (UnsafeNativeMethods.PTC_ConvertToDiamondGrid(ptr_points))
                    {
                        points = gridPoints.ToList();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calls PTC_CloseGrid with the dir, steps and start_index values forwarded unchanged. The
        /// caller's list is replaced only on success.
        /// </summary>
        public static bool WrapGrid(ref List<Point3d[]> points, int dir, int steps, int start_index)
        {
            if (points.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(points))
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    if (UnsafeNativeMethods.PTC_CloseGrid(ptr_points, dir, steps, start_index))
                    {
                        points = gridPoints.ToList();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a list of object sets, each with its own bounding box, into the cells between two
        /// grids using weights. tol is forwarded as the last native argument.
        /// </summary>
        public static bool MorphTo3DGridVar_list(List<Point3d[]> grid1, List<Point3d[]> grid2, List<double[]> weights, List<GeometryBase[]> in_objs, IEnumerable<BoundingBox> bboxs, bool pull, Surface srf1, Surface srf2, int shift_x, int shift_y, int base_x, int base_y, double tol, ref GeometryBase[] out_objs)
        {
            if (grid1.Count > 0 && grid2.Count > 0)
            {
                // The boxes are enumerated only after both grids have been found non-empty, and
                // they are sent with their count.
                BoundingBox[] bboxes = new List<BoundingBox>(bboxs).ToArray();

                using (ClassArrayPointArray gridPoints1 = new ClassArrayPointArray(grid1))
                using (ClassArrayPointArray gridPoints2 = new ClassArrayPointArray(grid2))
                using (ClassArrayGeometryArray inObjs = new ClassArrayGeometryArray(in_objs))
                using (SimpleArrayGeometryPointer outObjs = new SimpleArrayGeometryPointer())
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                {
                    IntPtr ptr_points1 = gridPoints1.NonConstPointer();
                    IntPtr ptr_points2 = gridPoints2.NonConstPointer();
                    IntPtr ptr_inObjs = inObjs.NonConstPointer();
                    IntPtr ptr_outObjs = outObjs.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_surface1 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf1);
                    IntPtr ptr_surface2 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf2);

                    if (UnsafeNativeMethods.PTC_GenerateCustom3DPatternVar_List(ptr_inObjs, bboxes.Length, bboxes, ptr_points1, ptr_points2, ptr_weights, shift_x, shift_y, base_x, base_y, pull, ptr_surface1, ptr_surface2, ptr_outObjs, tol))
                    {
                        out_objs = outObjs.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Maps start and end object sets with their own bounding boxes into the cells between two
        /// grids using weights. outObjs is set only on success.
        /// </summary>
        public static bool MorphTo3DGridVar_mean(List<Point3d[]> grid1, List<Point3d[]> grid2, List<double[]> weights, GeometryBase[] inStartObjs, GeometryBase[] inEndObjs, IEnumerable<BoundingBox> startBboxes, IEnumerable<BoundingBox> endBboxes, bool pull, Surface srf1, Surface srf2, int shift_x, int shift_y, int base_x, int base_y, double tol, ref GeometryBase[] outObjs)
        {
            if (grid1.Count > 0 && grid2.Count > 0)
            {
                BoundingBox[] startBboxArray = new List<BoundingBox>(startBboxes).ToArray();
                BoundingBox[] endBboxArray = new List<BoundingBox>(endBboxes).ToArray();

                using (ClassArrayPointArray gridPoints1 = new ClassArrayPointArray(grid1))
                using (ClassArrayPointArray gridPoints2 = new ClassArrayPointArray(grid2))
                using (SimpleArrayGeometryPointer startObjs = new SimpleArrayGeometryPointer(inStartObjs))
                using (SimpleArrayGeometryPointer endObjs = new SimpleArrayGeometryPointer(inEndObjs))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                using (SimpleArrayGeometryPointer movedObjs = new SimpleArrayGeometryPointer())
                {
                    IntPtr ptr_points1 = gridPoints1.NonConstPointer();
                    IntPtr ptr_points2 = gridPoints2.NonConstPointer();
                    IntPtr ptr_startInObjs = startObjs.NonConstPointer();
                    IntPtr ptr_endInObjs = endObjs.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_outObjs = movedObjs.NonConstPointer();
                    IntPtr ptr_surface1 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf1);
                    IntPtr ptr_surface2 = Rhino.Runtime.Interop.NativeGeometryConstPointer(srf2);

                    // The start and end box arrays each go with their own length, so the two sets
                    // may differ in size.
                    if (UnsafeNativeMethods.PTC_GenerateCustom3DPatternVar_Mean(ptr_startInObjs, ptr_endInObjs, startBboxArray.Length, startBboxArray, endBboxArray.Length, endBboxArray, ptr_points1, ptr_points2, ptr_weights, shift_x, shift_y, base_x, base_y, pull, ptr_surface1, ptr_surface2, ptr_outObjs))
                    {
                        outObjs = movedObjs.ToNonConstArray();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Offsets the grid against a brep by per-point weights, and writes the result into a new
        /// grid. The input grid is only read.
        /// </summary>
        public static bool OffsetGridVariable(List<Point3d[]> grid, List<double[]> weights, Brep brep, out List<Point3d[]> out_grid)
        {
            if (grid.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(grid))
                using (ClassArrayDoubleArray gridWeights = new ClassArrayDoubleArray(weights))
                using (ClassArrayPointArray offsetPoints = new ClassArrayPointArray())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_weights = gridWeights.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
                    IntPtr ptr_offsetPoints = offsetPoints.NonConstPointer();

                    bool rc = UnsafeNativeMethods.PTC_OffsetGridVariable(ptr_points, ptr_brep, ptr_weights, ptr_offsetPoints);
                    if (rc)
                    {
                        out_grid = offsetPoints.ToList();
                        return true;
                    }
                }
            }

            // On an empty grid or a failed call, out_grid is always a new empty list rather than
            // null.
            out_grid = new List<Point3d[]>();

            return false;
        }

        /// <summary>
        /// Offsets the grid against a brep by a fixed distance dis. As in OffsetGridVariable,
        /// out_grid is empty, never null, on failure.
        /// </summary>
        public static bool OffsetGridFixed(List<Point3d[]> grid, Brep brep, double dis, out List<Point3d[]> out_grid)
        {
            if (grid.Count > 0)
            {
                using (ClassArrayPointArray gridPoints = new ClassArrayPointArray(grid))
                using (ClassArrayPointArray offsetPoints = new ClassArrayPointArray())
                {
                    IntPtr ptr_points = gridPoints.NonConstPointer();
                    IntPtr ptr_brep = Rhino.Runtime.Interop.NativeGeometryConstPointer(brep);
                    IntPtr ptr_offsetPoints = offsetPoints.NonConstPointer();

                    bool rc = UnsafeNativeMethods.PTC_OffsetGridFixed(ptr_points, ptr_brep, dis, ptr_offsetPoints);
                    if (rc)
                    {
                        out_grid = offsetPoints.ToList();
                        return true;
                    }
                }
            }

            out_grid = new List<Point3d[]>();

            return false;
        }
    }
}
