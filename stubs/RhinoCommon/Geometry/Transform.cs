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

        public double this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>Product a*b: applying the result applies b first, then a.</summary>
        public static Transform operator *(Transform a, Transform b)
        {
            Transform r = new Transform();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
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

        public static Vector3d operator *(Transform m, Vector3d v)
        {
            return new Vector3d(m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z,
                                m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z,
                                m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);
        }
    }
}
