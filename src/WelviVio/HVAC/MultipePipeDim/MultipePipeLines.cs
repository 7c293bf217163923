/*
 * Builds the preview leads for a multi-pipe dimension. There is one main line through the
 * projected pick point p1, perpendicular to the first pipe's run, and a short lead from each
 * pipe's dimension point to its foot on that line. Both come from each point's signed distance
 * from p1 along the main direction, so elements must not be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Transfer.Utils;
using WelviVio.Revit;

namespace WelviVio.HVAC.MultipePipeDim
{
    /// <summary>
    /// 不带折线标注的引线：过p1且垂直于管线走向、横跨所有管线的主引线，
    /// 以及每根管线从其标注点到主引线的短引线
    /// </summary>
    public class MultipePipeLines
    {
        /// <summary>
        /// 预览的全部引线：主引线在前，其后是各管线的短引线（标注点已在主引线上的没有）
        /// </summary>
        public List<HYLine> LeadLines = new List<HYLine>();

        public HYLine mainLine;

        /// <param name="offset">调用方给定的偏移量（mm）；主引线与短引线都由标注点和p1确定，不受它影响</param>
        /// <param name="textHeight">文字行高（模型mm）：主引线越过最外侧管线半行</param>
        public MultipePipeLines(UIDocument uiDoc, Plane plane, MultipePipeDimData data, List<DimData> elements, XYZ p1, double offset, double textHeight)
        {
            p1 = Geometry.GetProjectPointByPlane(p1, plane);
            XYZ direction = GetMainDirection(elements[0], plane);
            List<XYZ> points = elements.Select(dimData => GetElementPoint(dimData, p1, plane)).ToList();
            List<double> parameters = points.Select(point => (point - p1).DotProduct(direction)).ToList();
            // Half a text line converted from mm to feet, e.g. 3 mm gives 3 / 304.8 / 2 ≈ 0.0049
            // ft.
            double margin = textHeight / 304.8 / 2;
            // Min and Max with 0 keep p1 on the line even when every pipe lies on one side:
            // distances 0.5 and 1.2 ft with margin 0.01 give start 0 and end 1.21.
            double start = Math.Min(0, parameters.Min() - margin);
            double end = Math.Max(0, parameters.Max() + margin);
            mainLine = new HYLine(p1 + direction * start, p1 + direction * end);
            LeadLines.Add(mainLine);
            for (int i = 0; i < points.Count; i++)
            {
                HYLine lead = new HYLine(points[i], p1 + direction * parameters[i]);
                // A point already on the main line gives a lead shorter than Revit's minimum
                // curve, whose Line is null, so no lead is added for it.
                if (lead.Line != null)
                {
                    LeadLines.Add(lead);
                }
            }
        }

        /// <summary>
        /// 管线在工作平面上的标注点：与拾取线的交点，没有时取管线轴线上离给定点最近的点
        /// </summary>
        public static XYZ GetElementPoint(DimData dimData, XYZ near, Plane plane)
        {
            if (dimData.PointPro != null)
                return Geometry.GetProjectPointByPlane(dimData.PointPro, plane);
            Curve curve = (dimData.Element.Location as LocationCurve).Curve;
            HYLine axis = new HYLine(Geometry.GetProjectPointByPlane(curve.GetEndPoint(0), plane), Geometry.GetProjectPointByPlane(curve.GetEndPoint(1), plane));
            // The axis is bounded, so the nearest point is clamped to the pipe's projected ends;
            // an axis that collapses to one point returns that point.
            return axis.GetProject(near);
        }

        /// <summary>
        /// 主引线方向：在平面内垂直于管线走向；截面管线（走向即视图方向）取拾取线方向
        /// </summary>
        private static XYZ GetMainDirection(DimData dimData, Plane plane)
        {
            if (dimData.VercialPipe)
                return dimData.Line.LineVector;
            Curve curve = (dimData.Element.Location as LocationCurve).Curve;
            XYZ run = Geometry.GetProjectPointByPlane(curve.GetEndPoint(1), plane) - Geometry.GetProjectPointByPlane(curve.GetEndPoint(0), plane);
            return plane.Normal.CrossProduct(run).Normalize();
        }
    }
}
