using System.Collections.Generic;
using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 快速定位的尺寸数据
    /// </summary>
    public class SectionDimData
    {
        public Element Element { get; set; }

        public OperatorType Type { get; set; }

        public bool VercialPipe { get; set; }

        /// <summary>
        /// 尺寸线
        /// </summary>
        public HYLine Line { get; set; }

        /// <summary>
        /// 构件的定位线
        /// </summary>
        public HYLine LocationLine { get; set; }

        public XYZ PointPro { get; set; }

        public XYZ PointProNew { get; set; }
    }

    /// <summary>
    /// Orders entries by the position of PointPro along their shared Line.
    /// </summary>
    public class SectionDimDataSort : IComparer<SectionDimData>
    {
        public int Compare(SectionDimData x, SectionDimData y)
        {
            XYZ origin = x.Line.StartPoint;
            XYZ direction = x.Line.LineVector;
            return (x.PointPro - origin).DotProduct(direction).CompareTo((y.PointPro - origin).DotProduct(direction));
        }
    }
}
