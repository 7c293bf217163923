using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 构件及其所在的链接文档
    /// </summary>
    public class ElemAndDoc
    {
        public Element elem { get; set; }

        /// <summary>
        /// The link the element comes from; null for the host's own elements.
        /// </summary>
        public LinkedDocument LinkDoc { get; set; }
    }
}
