// Part of the stand-in for the CAD host's .NET SDK: Rhino.RhinoMath (unset marker, tolerances, angles).
using System;

namespace Rhino
{
    public static class RhinoMath
    {
        /// <summary>The host's "unset" marker value (same as the native ON_UNSET_VALUE).</summary>
        public const double UnsetValue = -1.23432101234321e+308;
        public const double ZeroTolerance = 2.3283064365386963e-10;

        public static double ToRadians(double degrees) { return degrees * (Math.PI / 180.0); }

        /// <summary>True when x is finite and not the unset marker.</summary>
        public static bool IsValidDouble(double x)
        {
            return x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
        }
    }
}
