// Part of the stand-in for the CAD host's .NET SDK: Rhino.Geometry.Point3d and Vector3d
// (blittable: 3 doubles, the layout of the native ON_3dPoint / ON_3dVector).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Rhino.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Point3d : IEquatable<Point3d>
    {
        private double m_x, m_y, m_z;

        public Point3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }
        public Point3d(Vector3d v) { m_x = v.X; m_y = v.Y; m_z = v.Z; }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }
        public static Point3d Unset { get { return new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }

        public bool IsValid
        {
            get { return RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z); }
        }

        /// <summary>
        /// Unlike RhinoCommon, which returns 0 when either point is invalid and scales the
        /// components before taking the square root, this stub computes the plain Euclidean
        /// distance for any input. For example, (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        public double DistanceTo(Point3d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y, dz = other.m_z - m_z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>Applies the transformation to this point (mutates it).</summary>
        public void Transform(Transform xform) { this = xform * this; }

        public static Point3d operator +(Point3d p, Vector3d v) { return new Point3d(p.m_x + v.X, p.m_y + v.Y, p.m_z + v.Z); }
        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z); }
        public static bool operator ==(Point3d a, Point3d b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z; }
        public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }

        public bool Equals(Point3d other) { return this == other; }
        public override bool Equals(object obj) { return obj is Point3d && this == (Point3d)obj; }
        public override int GetHashCode() { return m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3d : IEquatable<Vector3d>
    {
        private double m_x, m_y, m_z;

        public Vector3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }
        public Vector3d(Point3d p) { m_x = p.X; m_y = p.Y; m_z = p.Z; }

        public double X { get { return m_x; } }
        public double Y { get { return m_y; } }
        public double Z { get { return m_z; } }

        public static Vector3d Zero { get { return new Vector3d(0, 0, 0); } }
        public static Vector3d XAxis { get { return new Vector3d(1, 0, 0); } }
        public static Vector3d YAxis { get { return new Vector3d(0, 1, 0); } }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }
        public static Vector3d Unset { get { return new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue); } }

        public bool IsValid
        {
            get { return RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z); }
        }
        /// <summary>
        /// RhinoCommon scales by the largest component before taking the root. This stub takes the
        /// plain root of the sum of squares, so components beyond about 1e154 overflow to infinity
        /// here but not in the library. For (3,4,0) both give 5.
        /// </summary>
        public double Length { get { return Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z); } }
        public bool IsZero { get { return m_x == 0 && m_y == 0 && m_z == 0; } }

        /// <summary>Scales this vector to length 1 (mutates it); false for a zero or invalid vector.</summary>
        public bool Unitize()
        {
            if (!IsValid) return false;
            double l = Length;
            if (!(l > 0.0)) return false;
            m_x /= l; m_y /= l; m_z /= l;
            return true;
        }

        /// <summary>Flips this vector (mutates it).</summary>
        public bool Reverse()
        {
            if (!IsValid) return false;
            m_x = -m_x; m_y = -m_y; m_z = -m_z;
            return true;
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.m_y * b.m_z - a.m_z * b.m_y, a.m_z * b.m_x - a.m_x * b.m_z, a.m_x * b.m_y - a.m_y * b.m_x);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z); }
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z); }
        public static Vector3d operator -(Vector3d v) { return new Vector3d(-v.m_x, -v.m_y, -v.m_z); }
        public static Vector3d operator *(Vector3d v, double t) { return new Vector3d(v.m_x * t, v.m_y * t, v.m_z * t); }
        public static Vector3d operator *(double t, Vector3d v) { return new Vector3d(v.m_x * t, v.m_y * t, v.m_z * t); }
        /// <summary>Dot product.</summary>
        public static double operator *(Vector3d a, Vector3d b) { return a.m_x * b.m_x + a.m_y * b.m_y + a.m_z * b.m_z; }
        public static bool operator ==(Vector3d a, Vector3d b) { return a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z; }
        public static bool operator !=(Vector3d a, Vector3d b) { return !(a == b); }

        public bool Equals(Vector3d other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3d && this == (Vector3d)obj; }
        public override int GetHashCode() { return m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);
        }
    }
}
