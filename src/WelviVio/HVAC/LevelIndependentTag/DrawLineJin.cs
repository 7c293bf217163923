// Revit draws this rubber-band line with its window's preview graphics while the next point is
// picked. This build has no graphics: only the line's start is kept.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelviVio.HVAC.LevelIndependentTag
{
    /// <summary>
    /// 拾取下一点时从StartPoint到光标的橡皮筋线
    /// </summary>
    public class DrawLineJin : IDisposable
    {
        public DrawLineJin(UIDocument uiDoc, Plane plane)
        {
        }

        public XYZ StartPoint { get; set; }

        /// <summary>
        /// 结束橡皮筋线；可重复调用
        /// </summary>
        public void Dispose()
        {
        }
    }
}
