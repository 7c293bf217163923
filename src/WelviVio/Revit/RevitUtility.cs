/*
 * Finds the link instance whose loaded document contains an element with a given UniqueId and
 * wraps it with the link's total transform, which maps link coordinates into the host.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class RevitUtility
    {
        /// <summary>
        /// 含有该UniqueId构件的链接，找不到时为null
        /// </summary>
        public static LinkedDocument GetLinkedDocument(Document doc, string uniqueId)
        {
            foreach (RevitLinkInstance link in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)))
            {
                Document linkDoc = link.GetLinkDocument();
                // Unloaded links are skipped, and when several instances hold the element the
                // first one found wins.
                if (linkDoc != null && linkDoc.GetElement(uniqueId) != null)
                {
                    return new LinkedDocument(link);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 链接实例及其到主文档的变换
    /// </summary>
    public class LinkedDocument
    {
        public LinkedDocument(RevitLinkInstance revitLinkInstance)
        {
            RevitLinkInstance = revitLinkInstance;
            // The transform is captured once here, so moving the link later is not reflected.
            Transform = revitLinkInstance.GetTotalTransform();
        }

        public RevitLinkInstance RevitLinkInstance { get; private set; }

        /// <summary>
        /// 链接坐标到主文档坐标的变换
        /// </summary>
        public Transform Transform { get; private set; }

        /// <summary>
        /// 链接文档中的点在主文档中的坐标
        /// </summary>
        public XYZ GetPointInLinkDocument(XYZ point)
        {
            return Transform.OfPoint(point);
        }
    }
}
