// Part of the stand-in for the CAD host's .NET SDK: the Rhino.Geometry value types Line, Interval,
// BoundingBox and Plane (blittable; Line and BoundingBox have the layout of ON_Line / ON_BoundingBox).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Rhino.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Line
    {
        private Point3d m_from, m_to;

        public Line(Point3d from, Point3d to) { m_from = from; m_to = to; }

        public Point3d From { get { return m_from; } set { m_from = value; } }
        public Point3d To { get { return m_to; } set { m_to = value; } }
        public double Length { get { return m_from.DistanceTo(m_to); } }
        public bool IsValid { get { return m_from.IsValid && m_to.IsValid; } }
        public Point3d PointAt(double t) { return m_from + (m_to - m_from) * t; }

        public override string ToString() { return m_from + "," + m_to; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Interval
    {
        private double m_t0, m_t1;

        public Interval(double t0, double t1) { m_t0 = t0; m_t1 = t1; }

        public double T0 { get { return m_t0; } set { m_t0 = value; } }
        public double T1 { get { return m_t1; } set { m_t1 = value; } }
        public double Min { get { return m_t0 < m_t1 ? m_t0 : m_t1; } }
        public double Max { get { return m_t0 < m_t1 ? m_t1 : m_t0; } }
        public double Length { get { return m_t1 - m_t0; } }
        public double ParameterAt(double normalizedParameter) { return (1.0 - normalizedParameter) * m_t0 + normalizedParameter * m_t1; }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_t0, m_t1); }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BoundingBox
    {
        private Point3d m_min, m_max;

        public BoundingBox(Point3d min, Point3d max) { m_min = min; m_max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            if (points != null)
                foreach (Point3d p in points) Union(p);
        }

        public Point3d Min { get { return m_min; } set { m_min = value; } }
        public Point3d Max { get { return m_max; } set { m_max = value; } }

        public static BoundingBox Unset { get { return new BoundingBox(Point3d.Unset, Point3d.Unset); } }
        /// <summary>The empty box (min.X greater than max.X), as the native side's default box.</summary>
        public static BoundingBox Empty { get { return new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0)); } }

        public bool IsValid
        {
            get
            {
                return m_min.IsValid && m_max.IsValid &&
                       m_min.X <= m_max.X && m_min.Y <= m_max.Y && m_min.Z <= m_max.Z;
            }
        }

        /// <summary>Grows this box to hold other (mutates it). An invalid other changes nothing.</summary>
        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Union(other.m_min);
            Union(other.m_max);
        }

        /// <summary>Grows this box to hold the point (mutates it).</summary>
        public void Union(Point3d point)
        {
            if (!point.IsValid) return;
            if (!IsValid) { m_min = m_max = point; return; }
            m_min = new Point3d(Math.Min(m_min.X, point.X), Math.Min(m_min.Y, point.Y), Math.Min(m_min.Z, point.Z));
            m_max = new Point3d(Math.Max(m_max.X, point.X), Math.Max(m_max.Y, point.Y), Math.Max(m_max.Z, point.Z));
        }

        /// <summary>A corner of the box: each flag true picks the minimum along that axis.</summary>
        public Point3d Corner(bool minX, bool minY, bool minZ)
        {
            return new Point3d(minX ? m_min.X : m_max.X, minY ? m_min.Y : m_max.Y, minZ ? m_min.Z : m_max.Z);
        }

        public override string ToString() { return m_min + " - " + m_max; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Plane
    {
        private Point3d m_origin;
        private Vector3d m_xaxis, m_yaxis, m_zaxis;

        public Plane(Plane other) { this = other; }

        /// <summary>A plane through origin with the given normal; its X axis is a unit vector perpendicular to it.</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            m_origin = origin;
            Vector3d z = normal;
            if (!z.Unitize()) { this = Unset; return; }
            // A perpendicular: for normals close to the Z axis take X, otherwise the horizontal one.
            Vector3d x = (Math.Abs(z.X) <= Math.Abs(z.Z) && Math.Abs(z.Y) <= Math.Abs(z.Z))
                ? new Vector3d(z.Z, 0, -z.X)
                : new Vector3d(-z.Y, z.X, 0);
            x.Unitize();
            Vector3d y = Vector3d.CrossProduct(z, x);
            y.Unitize();
            m_xaxis = x; m_yaxis = y; m_zaxis = z;
        }

        public Point3d Origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3d XAxis { get { return m_xaxis; } set { m_xaxis = value; } }
        public Vector3d YAxis { get { return m_yaxis; } set { m_yaxis = value; } }
        public Vector3d ZAxis { get { return m_zaxis; } set { m_zaxis = value; } }
        public Vector3d Normal { get { return m_zaxis; } }

        public bool IsValid
        {
            get
            {
                return m_origin.IsValid && m_xaxis.IsValid && m_yaxis.IsValid && m_zaxis.IsValid &&
                       !m_zaxis.IsZero && !m_xaxis.IsZero;
            }
        }

        public static Plane WorldXY
        {
            get
            {
                Plane p = new Plane();
                p.m_origin = Point3d.Origin;
                p.m_xaxis = Vector3d.XAxis; p.m_yaxis = Vector3d.YAxis; p.m_zaxis = Vector3d.ZAxis;
                return p;
            }
        }

        public static Plane Unset
        {
            get
            {
                Plane p = new Plane();
                p.m_origin = Point3d.Unset;
                p.m_xaxis = p.m_yaxis = p.m_zaxis = Vector3d.Unset;
                return p;
            }
        }

        public override string ToString()
        {
            return "Origin=" + m_origin + " XAxis=" + m_xaxis + " YAxis=" + m_yaxis + " ZAxis=" + m_zaxis;
        }
    }

    /// <summary>An ordered list of points; consecutive points form its segments.</summary>
    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        /// <summary>At least 3 segments' worth of points and the last point equals the first.</summary>
        public bool IsClosed { get { return Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance; } }
        public int SegmentCount { get { return Math.Max(0, Count - 1); } }
        public Line SegmentAt(int index)
        {
            if (index < 0 || index >= SegmentCount) throw new ArgumentOutOfRangeException("index");
            return new Line(this[index], this[index + 1]);
        }
    }
}
