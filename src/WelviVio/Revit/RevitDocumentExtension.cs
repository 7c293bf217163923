/*
 * Extension helpers on Document for sketch planes, detail lines in the active view, deleting by
 * element and listing loaded link documents.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class RevitDocumentExtension
    {
        public static SketchPlane CreatHYSketchPlane(this Document doc, Plane plane)
        {
            return SketchPlane.Create(doc, plane);
        }

        /// <summary>
        /// 在当前视图中创建详图线
        /// </summary>
        public static DetailCurve CreatHYDetailCurve(this Document doc, Line line)
        {
            // The active view must accept detail lines; Revit throws for a 3D view.
            return doc.Create.NewDetailCurve(doc.ActiveView, line);
        }

        public static void DeleteElement(this Document doc, Element elem)
        {
            doc.Delete(elem.Id);
        }

        /// <summary>
        /// 文档中已载入的链接文档
        /// </summary>
        public static List<Document> GetLinkDocuments(this Document doc)
        {
            // Links that are not loaded give null and are dropped; Distinct keeps one entry per
            // document.
            return new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Select(link => link.GetLinkDocument()).Where(linkDoc => linkDoc != null).Distinct().ToList();
        }
    }
}
