// Part of the stand-in for the CAD host's .NET SDK: Rhino.Geometry.Transform
// (4x4 matrix, row-major, acting on column vectors; the layout of the native ON_Xform).
using System;
using System.Runtime.InteropServices;

namespace Rhino.Geometry
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Transform
    {
        public double M00, M01, M02, M03;
        public double M10, M11, M12, M13;
        public double M20, M21, M22, M23;
        public double M30, M31, M32, M33;

        /// <summary>A transformation with the given value on the diagonal and zeros elsewhere.</summary>
        public Transform(double diagonalValue) : this()
        {
            M00 = M11 = M22 = M33 = diagonalValue;
        }

        public static Transform Identity { get { return new Transform(1.0); } }

        /// <summary>Rotation by angleRadians about the axis through rotationCenter (right-hand rule).</summary>
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            Vector3d a = rotationAxis;
            if (!a.Unitize()) return Identity;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), k = 1.0 - c;
            double x = a.X, y = a.Y, z = a.Z;
            Transform r = Identity;
            r.M00 = c + x * x * k;     r.M01 = x * y * k - z * s; r.M02 = x * z * k + y * s;
            r.M10 = y * x * k + z * s; r.M11 = c + y * y * k;     r.M12 = y * z * k - x * s;
            r.M20 = z * x * k - y * s; r.M21 = z * y * k + x * s; r.M22 = c + z * z * k;
            // p' = R (p - c) + c
            Point3d o = rotationCenter;
            r.M03 = o.X - (r.M00 * o.X + r.M01 * o.Y + r.M02 * o.Z);
            r.M13 = o.Y - (r.M10 * o.X + r.M11 * o.Y + r.M12 * o.Z);
            r.M23 = o.Z - (r.M20 * o.X + r.M21 * o.Y + r.M22 * o.Z);
            return r;
        }

        public static Point3d operator *(Transform m, Point3d p)
        {
            double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
            if (w == 0.0) w = 1.0;
            return new Point3d((m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03) / w,
                               (m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13) / w,
                               (m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23) / w);
        }
    }
}
