/*
 * Static wrappers for two Revit calls: one builds a plane from a normal and an origin, the other
 * clears the UI selection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Assist
{
    /// <summary>
    /// 不同Revit版本间写法不同的接口
    /// </summary>
    public static class RevitVersionFuncs
    {
        /// <summary>
        /// 根据法向和原点创建平面
        /// </summary>
        public static Plane CreatePlanByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// 清空选择集
        /// </summary>
        public static void ClearSelection(Selection selection)
        {
            // Passing an empty id list replaces the selection, so nothing stays selected.
            selection.SetElementIds(new List<ElementId>());
        }
    }
}
