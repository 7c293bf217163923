/*
 * Plain holder for one element's mark: the element, its original and new PPoint, a line, a
 * vertical-pipe flag, and whether the element comes from a linked model.
 */
using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 构件的标记点
    /// </summary>
    public class BaseMark
    {
        public Element element { get; set; }

        public XYZ PPoint { get; set; }

        public XYZ PPointNew { get; set; }

        public HYLine Line { get; set; }

        public bool VercialPipe { get; set; }

        public bool IsLinkedElement { get; set; }
    }
}
