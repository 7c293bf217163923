/*
 * Wraps a segment given by its two end points and keeps a Revit Line only when the points are far
 * enough apart to make one. Projection, distance and collinearity are computed from the end points
 * and LineVector, while intersection goes through the Revit Line. MakeUnBound switches projection
 * from clamped to unlimited.
 */
using System;
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    /// <summary>
    /// 直线段：两端点，可变为无界直线
    /// </summary>
    public class HYLine
    {
        /// <summary>
        /// 判断点在线上、相交的距离容差（英尺）
        /// </summary>
        private const double Tolerance = 1e-6;

        /// <summary>
        /// Revit能创建的最短曲线长度（Application.ShortCurveTolerance，英尺）
        /// </summary>
        private const double ShortCurveTolerance = 0.00256026455729167;

        private bool m_unBound;

        public HYLine(XYZ start, XYZ end)
        {
            StartPoint = start;
            EndPoint = end;
            // Line.CreateBound rejects shorter curves, so below this length Line stays null while
            // the end points are still kept.
            if (start.DistanceTo(end) >= ShortCurveTolerance)
            {
                Line = Line.CreateBound(start, end);
            }
        }

        public HYLine(Line line)
            : this(line.GetEndPoint(0), line.GetEndPoint(1))
        {
        }

        public XYZ StartPoint { get; private set; }

        public XYZ EndPoint { get; private set; }

        /// <summary>
        /// 两端点重合（短于Revit最短曲线）时为null；MakeUnBound之后为无界直线
        /// </summary>
        public Line Line { get; private set; }

        /// <summary>
        /// 起点指向终点的单位向量
        /// </summary>
        public XYZ LineVector
        {
            get { return (EndPoint - StartPoint).Normalize(); }
        }

        /// <summary>
        /// 变为过两端点的无界直线
        /// </summary>
        public void MakeUnBound()
        {
            m_unBound = true;
            if (Line != null)
            {
                Line = Line.CreateUnbound(StartPoint, LineVector);
            }
        }

        /// <summary>
        /// 与给定直线的夹角不超过tolerance（弧度），同向或反向均可
        /// </summary>
        public bool IsParallel(Line line, double tolerance)
        {
            double angle = LineVector.AngleTo(line.Direction);
            // Example: with tolerance 0.01 an angle of 3.135 rad is within 0.01 of π, so opposite
            // directions count as parallel.
            return angle <= tolerance || angle >= Math.PI - tolerance;
        }

        /// <summary>
        /// 点在本线上的垂足：有界时限制在两端点之间，无界时在整条直线上
        /// </summary>
        public XYZ GetProject(XYZ point)
        {
            if (Line == null)
            {
                // For a degenerate segment every point projects onto the start point.
                return StartPoint;
            }
            double length = StartPoint.DistanceTo(EndPoint);
            double t = (point - StartPoint).DotProduct(LineVector);
            if (!m_unBound)
            {
                // Example: from (0,0,0) to (10,0,0), the point (12,3,0) gives t = 12, clamped to
                // 10 for (10,0,0); when unbound it stays (12,0,0).
                t = Math.Max(0, Math.Min(length, t));
            }
            return StartPoint + LineVector * t;
        }

        /// <summary>
        /// 点到本线的距离
        /// </summary>
        public double GetDistance(XYZ point)
        {
            return GetProject(point).DistanceTo(point);
        }

        /// <summary>
        /// 两线在各自范围内的交点，不相交（含平行、重叠）时为null
        /// </summary>
        public XYZ IntersectionPoint(Curve curve)
        {
            IntersectionResultArray results;
            if (Line != null && Line.Intersect(curve, out results) == SetComparisonResult.Overlap)
            {
                // Only an Overlap result, meaning a crossing, counts, so collinear overlap gives
                // null; when there are several crossings only the first point is returned.
                return results.get_Item(0).XYZPoint;
            }
            return null;
        }

        /// <summary>
        /// 给定直线是否在本线所在的直线上
        /// </summary>
        public bool IsLineOnLine(Line line)
        {
            XYZ point = line.IsBound ? line.GetEndPoint(0) : line.Origin;
            XYZ point2 = line.IsBound ? line.GetEndPoint(1) : line.Origin + line.Direction;
            // Both points are checked against the infinite axis, so a collinear line lying beyond
            // this segment's ends still counts.
            return DistanceToAxis(point) <= Tolerance && DistanceToAxis(point2) <= Tolerance;
        }

        private double DistanceToAxis(XYZ point)
        {
            XYZ offset = point - StartPoint;
            // Removing the along-axis part of the offset leaves the perpendicular distance, which
            // ignores the segment's ends.
            return offset.DistanceTo(LineVector * offset.DotProduct(LineVector));
        }
    }
}
