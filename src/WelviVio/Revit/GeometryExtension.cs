/*
 * Vector and curve helpers; GetHYEndPoint only forwards to GetEndPoint.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class GeometryExtension
    {
        /// <summary>
        /// 两向量是否平行（同向或反向）
        /// </summary>
        public static bool IsParallelTo(this XYZ vector, XYZ other)
        {
            // The cross product of unit vectors has length sin(angle), so angles within about 1e-6
            // rad of 0 or π pass.
            return vector.Normalize().CrossProduct(other.Normalize()).GetLength() < 1e-6;
        }

        public static XYZ GetHYEndPoint(this Curve curve, int index)
        {
            return curve.GetEndPoint(index);
        }
    }
}
