/*
 * Orders points so that List.Sort or LINQ ordering can put collinear points in line order.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    /// <summary>
    /// 共线点沿其所在直线排序，首尾为两个端点。依次比较X、Y、Z，
    /// 相对两点距离可忽略的坐标差不参与比较，这样同一直线上的点对总按同一坐标比较。
    /// </summary>
    public class PointSort : IComparer<XYZ>
    {
        public int Compare(XYZ first, XYZ second)
        {
            XYZ offset = first - second;
            // Example: the offset (1e-8, 0, 3) has length ≈ 3 and tolerance 3e-6, so the X
            // difference is skipped and Z decides, giving +1; offsets shorter than about 1e-6 ft
            // count as equal.
            double tolerance = offset.GetLength() * 1e-6;
            if (tolerance < 1e-12)
            {
                return 0;
            }
            foreach (double delta in new[] { offset.X, offset.Y, offset.Z })
            {
                if (Math.Abs(delta) > tolerance)
                {
                    return Math.Sign(delta);
                }
            }
            return 0;
        }
    }
}
