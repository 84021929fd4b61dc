// Part of the stand-in for the CAD host's .NET SDK: curves. Every curve is a native NURBS curve
// (ON_NurbsCurve); lines and polylines are degree 1.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime;

namespace Rhino.Geometry
{
    public class Curve : GeometryBase
    {
        internal Curve(IntPtr ptr, bool owner) : base(ptr, owner) { }

        /// <summary>
        /// A curve with the given points as control points, clamped uniform knots (degree 1 is
        /// the polyline through the points); the degree is lowered when there are too few points.
        /// Null for fewer than 2 points or a degree below 1.
        /// </summary>
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
        {
            if (points == null) return null;
            Point3d[] pts = points.ToArray();
            IntPtr p = NativeMethods.rhc_Curve_NewControlPoint(pts.Length, pts, degree);
            return p == IntPtr.Zero ? null : new Curve(p, true);
        }

        public Interval Domain
        {
            get
            {
                Interval d = new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
                NativeMethods.rhc_Curve_Domain(ConstPointer(), ref d);
                GC.KeepAlive(this);
                return d;
            }
        }

        public Point3d PointAt(double t)
        {
            Point3d p = Point3d.Unset;
            NativeMethods.rhc_Curve_PointAt(ConstPointer(), t, ref p);
            GC.KeepAlive(this);
            return p;
        }

        public Point3d PointAtStart { get { return PointAt(Domain.T0); } }
        public Point3d PointAtEnd { get { return PointAt(Domain.T1); } }

        public bool IsClosed
        {
            get
            {
                bool rc = NativeMethods.rhc_Curve_IsClosed(ConstPointer());
                GC.KeepAlive(this);
                return rc;
            }
        }

        /// <summary>Arc length of the whole curve.</summary>
        public double GetLength()
        {
            double l = NativeMethods.rhc_Curve_Length(ConstPointer());
            GC.KeepAlive(this);
            return l;
        }

        /// <summary>Parameter t of the curve point closest to testPoint.</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            bool rc = NativeMethods.rhc_Curve_ClosestPoint(ConstPointer(), ref testPoint, out t);
            GC.KeepAlive(this);
            return rc;
        }
    }

    /// <summary>A degree-1 curve through points; parameter i is at point i.</summary>
    public class PolylineCurve : Curve
    {
        public PolylineCurve(Polyline polyline) : this((IEnumerable<Point3d>)polyline) { }

        public PolylineCurve(IEnumerable<Point3d> points) : base(NewPolyline(points), true) { }

        private static IntPtr NewPolyline(IEnumerable<Point3d> points)
        {
            Point3d[] pts = points == null ? new Point3d[0] : points.ToArray();
            return NativeMethods.rhc_Curve_NewPolyline(pts.Length, pts);
        }
    }

    /// <summary>A straight segment as a curve; domain [0,1].</summary>
    public class LineCurve : Curve
    {
        public LineCurve(Line line) : this(line.From, line.To) { }

        public LineCurve(Point3d from, Point3d to)
            : base(NativeMethods.rhc_Curve_NewPolyline(2, new[] { from, to }), true) { }
    }
}
