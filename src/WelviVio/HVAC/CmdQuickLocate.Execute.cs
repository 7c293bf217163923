/*
 * Runs the quick-locate command. After a view check it shows a modeless FormQuickLocate owned by
 * Revit's main window and takes the active view's sketch plane, or one made from the view, as the
 * work plane. It then loops until the user cancels. Each round reads the form's mode: two-point
 * mode projects two picked points onto the plane, while box mode turns a crossing box into a line
 * along its longer side and collects the boxed host and linked elements through
 * GetBoxSectionElements. The line, its unit direction and any collected elements then go to
 * PickElementsOfPline.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using WelviVio.Revit;
using Assist;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 快速定位：命令入口
    /// </summary>
    public partial class CmdQuickLocate
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            document = uidoc.Document;
            //检测当前视图
            if (!HYRevitTools.ViewCheck(uidoc, AllowableViewType(), false))
                return Result.Cancelled;
            // hWndRevit is static and may already be set by the caller; the current process's main
            // window is used as owner only when it is null.
            if (hWndRevit == null)
                hWndRevit = new HYCodeBase.WinForm.WindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);//获取Revit主窗体

            GetInstalledFont(document);
            // The form's constructor fills its font list from LocateDimDate.FontFamily, which must
            // be non-null and non-empty by this point.
            FormQuickLocate formQuickLocate = new FormQuickLocate();
            // Show with an owner is modeless, so the user can switch modes while the pick prompts
            // below are running.
            formQuickLocate.Show(hWndRevit);
            //获取工作平面
            SketchPlane sketchPlane = document.ActiveView.SketchPlane ?? CreateSketchPlaneByView(document);
            // Every picked point or box corner is projected onto this plane, so the dimension line
            // always lies in it.
            Plane workPlane = sketchPlane.GetPlane();
            while (true)
            {
                // The mode is read at the start of each round and kept, so the cancel handler can
                // tell whether the user switched mode during the pick.
                bool bTwoPoint = formQuickLocate.rdoTwoPoint.Checked;
                try
                {
                    // Each round starts with an empty selection.
                    RevitVersionFuncs.ClearSelection(uidoc.Selection);
                    IList<SectionElement> sectionElements = new List<SectionElement>();
                    XYZ ptStart, ptEnd;
                    bool bIsVertical = false;
                    if (bTwoPoint)
                    {
                        ptStart = GetProjectPointByPlane(uidoc.Selection.PickPoint("请选择第一点"), workPlane);
                        ptEnd = GetProjectPointByPlane(uidoc.Selection.PickPoint("请选择第二点"), workPlane);
                    }
                    else
                    {
                        PickedBox box = uidoc.Selection.PickBox(PickBoxStyle.Crossing, "请框选需要标注的构件");
                        ptStart = GetProjectPointByPlane(box.Min, workPlane);
                        XYZ vecBox = GetProjectPointByPlane(box.Max, workPlane) - ptStart;
                        // 标注沿框选的长边方向
                        XYZ dirBox = document.ActiveView.RightDirection;
                        // Example: a box whose projected diagonal is 3000 mm along the view's
                        // right direction and 1000 mm along its up direction gives 1000 < 3000. So
                        // bIsVertical stays false and ptEnd lies 3000 mm from ptStart along
                        // RightDirection; a negative dot product makes the line run the other way.
                        bIsVertical = Math.Abs(vecBox.DotProduct(document.ActiveView.UpDirection)) > Math.Abs(vecBox.DotProduct(dirBox));
                        if (bIsVertical)
                            dirBox = document.ActiveView.UpDirection;
                        ptEnd = ptStart + dirBox * vecBox.DotProduct(dirBox);
                        sectionElements = GetBoxSectionElements(document, box, new HYLine(ptStart, ptEnd), workPlane, formQuickLocate);
                    }
                    // Two equal points, or a box with no extent along the chosen axis, give no
                    // line, so the round repeats and Normalize below never sees a zero vector.
                    if (ptStart.IsAlmostEqualTo(ptEnd))
                        continue;
                    // The last argument is the unit vector from ptStart to ptEnd. In two-point
                    // mode sectionElements stays empty and bIsVertical stays false.
                    PickElementsOfPline(uidoc, ptStart, ptEnd, workPlane, 0, formQuickLocate, sectionElements, false, bIsVertical, (ptEnd - ptStart).Normalize());
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // 切换标注方式后按Esc重新拾取，否则结束命令
                    if (bTwoPoint != formQuickLocate.rdoTwoPoint.Checked)
                        continue;
                    formQuickLocate.Close();
                    return Result.Succeeded;
                }
                catch (Exception)
                {
                    // Any other exception leaves the loop; the form is still closed and the
                    // command still returns Succeeded.
                    break;
                }
            }
            formQuickLocate.Close();
            return Result.Succeeded;
        }

        /// <summary>
        /// 框选到的构件转为标记构件
        /// </summary>
        private IList<SectionElement> GetBoxSectionElements(Document doc, PickedBox box, HYLine line, Plane workPlane, FormQuickLocate formQuickLocate)
        {
            // 框选范围沿视图方向不限深度
            XYZ depth = doc.ActiveView.ViewDirection * 10000;
            // The four points are the box corners pushed 10000 ft forward and back along
            // ViewDirection. In a plan whose ViewDirection is (0, 0, 1), the outline keeps the
            // box's X and Y range and spans about 20000 ft in Z around it.
            Outline outline = OutlineOf(new List<XYZ> { box.Min + depth, box.Min - depth, box.Max + depth, box.Max - depth });
            // Maps each level name to its elevation in millimetres, rounded to a whole number; for
            // example, 9.8425 ft becomes 3000. The map is passed on to GetElemType and
            // TryAddElementMark.
            Dictionary<string, double> dicLevelElv = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>()
                .ToDictionary(level => level.Name, level => Math.Round(Transfer.Utils.Common.FeetToMM(level.Elevation)));

            // Host candidates are the elements the active view shows whose bounding box meets the
            // widened outline.
            List<ElemAndDoc> elemAndDocs = new FilteredElementCollector(doc, doc.ActiveView.Id).WherePasses(new BoundingBoxIntersectsFilter(outline))
                .Select(elem => new ElemAndDoc { elem = elem }).ToList();
            // 视图中显示的链接模型（已卸载的跳过）：构件包围框按链接变换移到主文档后与框选范围相交
            foreach (RevitLinkInstance link in new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(RevitLinkInstance)))
            {
                if (link.GetLinkDocument() == null) continue;
                LinkedDocument linkDoc = new LinkedDocument(link);
                // The link's elements are scanned without any view filter, and each one's box is
                // tested by hand below.
                foreach (Element elem in new FilteredElementCollector(link.GetLinkDocument()).WhereElementIsNotElementType())
                {
                    // get_BoundingBox(null) gives the model box; elements without one are dropped
                    // by the null test.
                    BoundingBoxXYZ elemBox = elem.get_BoundingBox(null);
                    // Only the two box corners go through linkDoc.GetPointInLinkDocument.
                    // OutlineOf re-sorts their coordinates, so the outline stays ordered whatever
                    // the mapping does to the axes. Intersects is called with zero tolerance.
                    if (elemBox != null && outline.Intersects(OutlineOf(new List<XYZ> { linkDoc.GetPointInLinkDocument(elemBox.Min), linkDoc.GetPointInLinkDocument(elemBox.Max) }), 0))
                        elemAndDocs.Add(new ElemAndDoc { elem = elem, LinkDoc = linkDoc });
                }
            }

            IList<SectionElement> sectionElements = new List<SectionElement>();
            foreach (ElemAndDoc elemAndDoc in elemAndDocs)
            {
                bool isLinked = false;
                OperatorType type = OperatorType.Undefined;
                HYLine locationLine = null;
                // 链接文档没有活动视图，其构件不做视图中的检查
                if (elemAndDoc.LinkDoc == null && !GetElemData(elemAndDoc.elem, workPlane, ref isLinked, ref type, ref locationLine))
                    continue;
                // Whatever type GetElemData set is replaced here: every candidate, host or linked,
                // gets its type from GetElemType using the work plane and the level map.
                type = GetElemType(elemAndDoc.elem, workPlane, dicLevelElv);
                // Elements of Undefined type are dropped. TryAddElementMark receives the list by
                // ref, together with the line and whether the element came from a link.
                if (type != OperatorType.Undefined)
                    SectionDimBuilder.TryAddElementMark(ref sectionElements, elemAndDoc, elemAndDoc.LinkDoc != null, line, type, doc, formQuickLocate, dicLevelElv, workPlane);
            }
            // The list may be empty when nothing usable lies in the box.
            return sectionElements;
        }

        /// <summary>
        /// Returns the component-wise bounding outline of the points; for example, (1, 5, 0) and
        /// (3, 2, 0) give min (1, 2, 0) and max (3, 5, 0). An empty list makes Min throw.
        /// </summary>
        private static Outline OutlineOf(List<XYZ> points)
        {
            return new Outline(new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }

        /// <summary>
        /// 获取综合管线(管道、风管、桥架、线)或土建构件(墙、楼板、轴网、柱、梁，剖面类视图中加上标高)
        /// </summary>
        public List<Element> GetElemsOfComprhsivPipeline(Document doc, bool bIsPipeline)
        {
            // Pipeline mode covers pipes, ducts, cable trays and lines. Otherwise it covers walls,
            // floors, grids, architectural and structural columns, and structural framing.
            List<BuiltInCategory> categories = bIsPipeline
                ? new List<BuiltInCategory> { BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_CableTray, BuiltInCategory.OST_Lines }
                : new List<BuiltInCategory> { BuiltInCategory.OST_Walls, BuiltInCategory.OST_Floors, BuiltInCategory.OST_Grids,
                    BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns, BuiltInCategory.OST_StructuralFraming };
            // 标高只在剖面、立面、详图中可见，作为基准排在最前
            if (!bIsPipeline && IsSectionView(doc))
            {
                categories.Insert(0, BuiltInCategory.OST_Levels);
            }
            List<Element> lstElems = new List<Element>();
            // Elements are appended category by category through the single-category overload, so
            // the result keeps the category order, with levels first when they are present.
            foreach (BuiltInCategory category in categories)
            {
                lstElems.AddRange(GetElemsOfComprhsivPipeline(doc, category));
            }
            return lstElems;
        }

        /// <summary>
        /// 链接模型中的构件经链接实例添加参照：矩形风管、桥架、墙、楼板、柱、梁取与标注线垂直的平面，其余取构件本身
        /// </summary>
        private void AddReferenceToDim(ref ReferenceArray lstReferences, FormQuickLocate frmSetting, bool bVerticalPipe, Element elem,
            Document doc, ref Line line, ref Line lineSec, ref List<string> listRefIds, Element elemS, Element elemE, XYZ ptTagDir, int nMarkDir)
        {
            // The link is found from the element's UniqueId, so elem is expected to belong to a
            // linked model whose instance is in doc.
            LinkedDocument linkDoc = RevitUtility.GetLinkedDocument(doc, elem.UniqueId);
            // Faces are chosen against the direction of lineSec, not of line.
            XYZ dimDir = lineSec.Direction;
            List<Reference> references = new List<Reference>();
            // The duct test reads the shape name of the start connector only, so a duct counts as
            // rectangular by its start end.
            if (elem is Wall || elem is Floor || elem is CableTray || elem is FamilyInstance
                || elem is Duct && HYRevitTools.GetConnectorSharpName(new HYPiping<Duct>(elem as Duct).StartConnector.Connector) == "矩形")
            {
                // ComputeReferences must be set; otherwise the faces carry no Reference to
                // dimension to.
                foreach (GeometryObject obj in elem.get_Geometry(new Options { ComputeReferences = true }))
                {
                    // Family geometry arrives wrapped in a GeometryInstance and is expanded with
                    // GetInstanceGeometry; other objects are taken as they are.
                    IEnumerable<GeometryObject> objs = obj is GeometryInstance ? (obj as GeometryInstance).GetInstanceGeometry() : new List<GeometryObject> { obj };
                    // Face normals are in the link's coordinates, so they are mapped by the link
                    // transform before being compared with the host-space dimension direction.
                    foreach (Solid solid in objs.OfType<Solid>())
                        references.AddRange(solid.Faces.OfType<PlanarFace>()
                            .Where(face => linkDoc.Transform.OfVector(face.FaceNormal).IsParallelTo(dimDir)).Select(face => face.Reference));
                }
            }
            else
            {
                references.Add(new Reference(elem));
            }
            foreach (Reference reference in references)
            {
                // A reference inside the link document must be wrapped with CreateLinkReference
                // before a host dimension can use it.
                Reference linkReference = reference.CreateLinkReference(linkDoc.RevitLinkInstance);
                // The stable string is the duplicate key. listRefIds comes from the caller, so a
                // reference already added by an earlier element or call is skipped.
                string refStr = linkReference.ConvertToStableRepresentation(doc);
                if (!listRefIds.Contains(refStr))
                {
                    lstReferences.Append(linkReference);
                    listRefIds.Add(refStr);
                }
            }
        }
    }
}
