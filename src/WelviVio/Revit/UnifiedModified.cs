/*
 * Creates a plane from a normal and an origin by passing both, normal first, to
 * RevitVersionFuncs.CreatePlanByNormalAndOrigin.
 */
using Assist;
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class UnifiedModified
    {
        /// <summary>
        /// 根据法向和原点创建平面
        /// </summary>
        public static Plane CreatePlane(XYZ normal, XYZ origin)
        {
            return RevitVersionFuncs.CreatePlanByNormalAndOrigin(normal, origin);
        }
    }
}
