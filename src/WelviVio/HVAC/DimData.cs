using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 多管标注的管线数据
    /// </summary>
    public class DimData
    {
        public Element Element { get; set; }

        public HYLine Line { get; set; }

        /// <summary>
        /// 是否为截面（垂直于视图）的管线
        /// </summary>
        public bool VercialPipe { get; set; }

        /// <summary>
        /// 投影点
        /// </summary>
        public XYZ PointPro { get; set; }
    }
}
