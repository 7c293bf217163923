/*
 * Compares doubles with a fixed 1e-9 tolerance, and projects a point onto a plane by handing it to
 * CmdQuickLocate.GetProjectPointByPlane.
 */
using System;
using Autodesk.Revit.DB;
using WelviVio.HVAC;

namespace Transfer.Utils
{
    public static class Geometry
    {
        private const double Epsilon = 1e-9;

        /// <summary>
        /// a小于b（超出容差）
        /// </summary>
        public static bool LessThan(double a, double b)
        {
            // The test is strict by the tolerance: LessThan(1, 1 + 1e-10) is false because the gap
            // lies inside the epsilon.
            return a < b - Epsilon;
        }

        public static bool IsEqual(double a, double b)
        {
            return IsEqual(a, b, Epsilon);
        }

        public static bool IsEqual(double a, double b, double tolerance)
        {
            // The test is inclusive: a difference exactly equal to the tolerance counts as equal.
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// 点在平面上的投影
        /// </summary>
        public static XYZ GetProjectPointByPlane(XYZ point, Plane plane)
        {
            return CmdQuickLocate.GetProjectPointByPlane(point, plane);
        }
    }
}
