using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using WelviVio.Controls;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using WelviVio.Revit;
using WelviVio.Revit.RevitExtension;
using Transfer.Utils;
using WelviVio.LIB;
using Assist;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 快速定位
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public partial class CmdQuickLocate : IExternalCommand
    {
        public static HYCodeBase.WinForm.WindowHandle hWndRevit = null;

        /// <summary>
        /// 当前活动视图所属文档
        /// </summary>
        private Document document = null;

        /// <summary>
        /// 获取标注基准方向
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elems"></param>
        /// <param name="normal"></param>
        /// <param name="ptLineStart"></param>
        /// <param name="ptLineEnd"></param>
        /// <param name="datumPoint"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetDATUMPoint(Document doc, List<Element> elems, XYZ normal, XYZ ptLineStart, XYZ ptLineEnd,
            ref XYZ datumPoint)
        {
            // Stays -1 unless an end element comes back from GetCurve with a Line; with -1 the
            // axis-zeroing switch further down leaves datumPoint alone.
            int nVecDir = -1;

            // Only the first and last elements drive the direction. MakeTagDimLine passes the rows
            // flattened in order, so these are the two ends of the chain. An empty list throws
            // here.
            Element elemStart = elems[0];
            Element elemEnd = elems[elems.Count - 1];

            XYZ ptStart = null;
            XYZ ptEnd = null;
            Curve curveStart = null;
            Curve curveEnd = null;

            bool bStartCv = false;
            bool bEndCv = false;
            // GetCurve reduces each end to a point and, where it can, a curve. An end whose
            // location line is seen end-on comes back with a point and no curve, and that split
            // decides which of the three branches below runs.
            GetCurve(doc, elemStart, ref ptStart, ref curveStart, ref bStartCv);
            GetCurve(doc, elemEnd, ref ptEnd, ref curveEnd, ref bEndCv);

            Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(doc.ActiveView.ViewDirection, doc.ActiveView.Origin);

            // Start keeps a curve and end is point-like, so the vector runs from the foot of the
            // perpendicular on the start curve to the end point. Example: start pipe from (0,0,3)
            // to (10,0,3) and end point (5,2,3) give the foot (5,0,3), so datumPoint becomes
            // (0,2,0).
            if (curveStart != null && ptEnd != null)
            {
                //修改截面方向向量
                XYZ ptFirst = curveStart.Project(ptEnd).XYZPoint;
                XYZ ptLast = ptEnd;

                // The normal is the view direction MakeTagDimLine passes in. For a straight wall
                // running along it, the end point's Z is replaced with the foot's Z, so the wall's
                // location elevation adds no vertical part to the vector.
                if (elemEnd is Wall && elemEnd.Location is LocationCurve
                    && (elemEnd.Location as LocationCurve).Curve is Line && ((elemEnd.Location as LocationCurve).Curve as Line).Direction.IsParallelTo(normal))//用户点击位置是墙
                {
                    ptLast = new XYZ(ptLast.X, ptLast.Y, ptFirst.Z);
                }

                // Despite its name, datumPoint holds a direction vector here, pointing from the
                // start side toward the end side of the chain.
                datumPoint = ptLast - ptFirst;

                // Both flags true means both location curves are Lines, which the casts inside
                // rely on. JudgeVecDir then removes the vector's component along each line's
                // dominant axis.
                if (bStartCv && bEndCv)
                {
                    JudgeVecDir(((elemStart.Location as LocationCurve).Curve as Line).Direction, ((elemEnd.Location as LocationCurve).Curve as Line).Direction, ref datumPoint);
                }
            }
            else if (ptStart != null && curveEnd != null)
            {
                // 修改截面箭头向量
                XYZ ptFirst = curveEnd.Project(ptStart).XYZPoint;
                XYZ ptLast = ptStart;
                if (elemStart is Wall && elemStart.Location is LocationCurve && (elemStart.Location as LocationCurve).Curve is Line && ((elemStart.Location as LocationCurve).Curve as Line).Direction.IsParallelTo(normal))//用户点击位置是墙
                {
                    ptLast = new XYZ(ptLast.X, ptLast.Y, ptFirst.Z);
                }

                datumPoint = ptFirst - ptLast;

                if (bStartCv && bEndCv)
                {
                    JudgeVecDir(((elemStart.Location as LocationCurve).Curve as Line).Direction, ((elemEnd.Location as LocationCurve).Curve as Line).Direction, ref datumPoint);
                }
            }
            else
            {
                // Neither pairing applies, for example both ends keep curves or both are points.
                // The direction then falls back to the picked points, pointing from ptLineEnd back
                // to ptLineStart.
                datumPoint = ptLineStart - ptLineEnd;
            }

            // In a view whose direction is along Z the vector is flattened, so the dimension stays
            // horizontal.
            if (normal.IsParallelTo(XYZ.BasisZ))
            {
                datumPoint = new XYZ(datumPoint.X, datumPoint.Y, 0);
            }

            // Only a line has one direction; an arc-based location curve leaves nVecDir as it is.
            if (curveStart is Line)
            {
                nVecDir = GetMostApproximateDirType((curveStart as Line).Direction);
            }
            // When both ends are straight, the end element's direction overrides the start's
            // because it is assigned second.
            if (curveEnd is Line)
            {
                nVecDir = GetMostApproximateDirType((curveEnd as Line).Direction);
            }

            // Cases 1, 2 and 3 mean X, Y or Z dominates the element's direction, and that
            // component is removed, since a measurement across a run does not go along it.
            // Example: a pipe along (1,0,0) gives 1 and turns (4,3,0) into (0,3,0).
            switch (nVecDir)
            {
                case 1:
                    datumPoint = new XYZ(0, datumPoint.Y, datumPoint.Z);
                    break;
                case 2:
                    datumPoint = new XYZ(datumPoint.X, 0, datumPoint.Z);
                    break;
                case 3:
                    datumPoint = new XYZ(datumPoint.X, datumPoint.Y, 0);
                    break;
            }

            // The break means only the first grid in the list is used. A grid within 0.1 rad
            // (about 5.7 degrees) of a world axis zeroes that axis component; a grid further off
            // every axis leaves the vector unchanged.
            foreach (Element elem in elems)
            {
                if (elem is Grid)
                {
                    XYZ gridDir = ((elem as Grid).Curve as Line).Direction;
                    if (gridDir.AngleTo(XYZ.BasisX) < 0.1 ||
                        gridDir.AngleTo(XYZ.BasisX * -1) < 0.1)
                    {
                        datumPoint = new XYZ(0, datumPoint.Y, datumPoint.Z);
                    }
                    else if (gridDir.AngleTo(XYZ.BasisY) < 0.1 ||
                        gridDir.AngleTo(XYZ.BasisY * -1) < 0.1)
                    {
                        datumPoint = new XYZ(datumPoint.X, 0, datumPoint.Z);
                    }
                    else if (gridDir.AngleTo(XYZ.BasisZ) < 0.1 ||
                        gridDir.AngleTo(XYZ.BasisZ * -1) < 0.1)
                    {
                        datumPoint = new XYZ(datumPoint.X, datumPoint.Y, 0);
                    }
                    break;
                }
            }

            // True when any level or floor is in the list. The loop does not stop early, but the
            // flag can only turn on.
            bool bIsLevelds = false;
            foreach (Element elem in elems)
            {
                if (elem is Level || elem is Floor)
                {
                    bIsLevelds = true;
                }
            }

            // In section, detail and elevation views a level or floor forces a straight vertical
            // direction and ends the method. Without one the vertical part is removed, so the
            // vector is horizontal.
            if (IsSectionView(doc))
            {
                if (bIsLevelds)
                {
                    datumPoint = new XYZ(0, 0, 1);
                    return;
                }
                else
                {
                    datumPoint = new XYZ(datumPoint.X, datumPoint.Y, 0);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetMostApproximateDirType(XYZ normal)
        {
            // Returns 1, 2 or 3 for whichever of X, Y and Z has the largest absolute component,
            // with ties going to X and then Y. Example: (0.6,0.6,0.5) gives 1, (0.1,0.7,0.7) gives
            // 2, and the zero vector gives 1.
            if (Math.Abs(normal.X) >= Math.Abs(normal.Y) && Math.Abs(normal.X) >= Math.Abs(normal.Z))
            {
                return 1;
            }
            else if (Math.Abs(normal.Y) >= Math.Abs(normal.X) && Math.Abs(normal.Y) >= Math.Abs(normal.Z))
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void JudgeVecDir(XYZ StartLine, XYZ EndLine, ref XYZ mainDir)
        {
            // Both lines are classified first, and the two switches then zero one component each,
            // in order. Example: start and end both along X turn (3,4,1) into (0,4,1); lines along
            // X and Y zero both X and Y, leaving (0,0,1).
            int nStartLine = GetMostApproximateDirType(StartLine);
            int nEndLine = GetMostApproximateDirType(EndLine);

            switch (nStartLine)
            {
                case 1:
                    mainDir = new XYZ(0, mainDir.Y, mainDir.Z);
                    break;
                case 2:
                    mainDir = new XYZ(mainDir.X, 0, mainDir.Z);
                    break;
                case 3:
                    mainDir = new XYZ(mainDir.X, mainDir.Y, 0);
                    break;
                default:
                    break;
            }

            switch (nEndLine)
            {
                case 1:
                    mainDir = new XYZ(0, mainDir.Y, mainDir.Z);
                    break;
                case 2:
                    mainDir = new XYZ(mainDir.X, 0, mainDir.Z);
                    break;
                case 3:
                    mainDir = new XYZ(mainDir.X, mainDir.Y, 0);
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// 获取构件的定位点和定位线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetCurve(Document doc, Element elem, ref XYZ point, ref Curve curve, ref bool bIsCurve)
        {
            // Location lines come first. On this branch point is always set, and curve stays the
            // location curve unless the line is seen end-on, in which case it is nulled.
            if (elem.Location is LocationCurve)
            {
                curve = (elem.Location as LocationCurve).Curve;
                // bIsCurve keeps describing the original location curve even when curve is nulled
                // below; GetDATUMPoint relies on it to know the location is a Line.
                bIsCurve = curve is Line;

                if (IsSectionView(doc))
                {
                    // For an arc the null-conditional gives null, so the end-on test is skipped
                    // and the arc keeps its curve.
                    XYZ curveDir = (curve as Line)?.Direction;
                    XYZ viewDir = doc.ActiveView.ViewDirection;
                    // In section-type views, a line running along the view direction is seen
                    // end-on. It is reduced to its start point, and curve is set to null so that
                    // callers treat the element as point-like. An arc is never seen end-on.
                    if (curveDir != null && curveDir.IsParallelTo(viewDir))
                    {
                        point = curve.GetEndPoint(0);
                        curve = null;
                        return;
                    }
                    // Midpoint of the two end points, which is the chord midpoint; for an arc it
                    // does not lie on the arc. Example: (0,0,0) to (10,0,4) gives (5,0,2).
                    point = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) * 0.5;
                    return;
                }

                // In plan views, a vertical line is reduced to a point in the same way.
                if (curve is Line && (curve as Line).Direction.IsParallelTo(XYZ.BasisZ))
                {
                    point = curve.GetEndPoint(0);
                    curve = null;
                    return;
                }
                point = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) * 0.5;
                return;
            }

            // Grids take their line from Grid.Curve and are never reduced to a point; bIsCurve
            // keeps whatever the caller passed.
            if (elem is Grid)
            {
                curve = (elem as Grid).Curve;
                point = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) * 0.5;
                return;
            }

            // A point-based element such as a column becomes the centre of its box in the active
            // view, plus a vertical line through that centre from the box top to its bottom.
            // Example: box (0,0,0)-(2,2,10) gives point (1,1,5) and a line from (1,1,10) to
            // (1,1,0).
            if (elem.Location is LocationPoint)
            {
                BoundingBoxXYZ bBox = elem.get_BoundingBox(doc.ActiveView);
                // With no box in the active view, point and curve keep the values the caller
                // passed.
                if (bBox != null)
                {
                    XYZ max = bBox.Max;
                    XYZ min = bBox.Min;
                    point = (max + min) * 0.5;
                    curve = Line.CreateBound(new XYZ(point.X, point.Y, max.Z), new XYZ(point.X, point.Y, min.Z));
                }
            }
            else if (elem is Level)
            {
                Level level = elem as Level;
                BoundingBoxXYZ bBox = level.get_BoundingBox(doc.ActiveView);
                if (bBox != null)
                {
                    XYZ max = bBox.Max;
                    XYZ min = bBox.Min;
                    // The level becomes a horizontal line at its own elevation, running from the
                    // box's max XY corner to its min XY corner, so it crosses the view box
                    // diagonally; its midpoint is the point.
                    curve = Line.CreateBound(new XYZ(max.X, max.Y, level.Elevation), new XYZ(min.X, min.Y, level.Elevation));
                    point = (curve.GetEndPoint(0) + curve.GetEndPoint(1)) * 0.5;
                }
            }
        }

        /// <summary>
        /// 根据基准方向和参照对象，取得尺寸标注的起止构件
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="elems"></param>
        /// <param name="datumDir"></param>
        /// <param name="elemStart"></param>
        /// <param name="elemEnd"></param>
        /// <param name="bIsSection"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetVecDim(Document doc, List<Element> elems, XYZ datumDir,
            ref Element elemStart, ref Element elemEnd, bool bIsSection)
        {
            XYZ ptViewDir = doc.ActiveView.ViewDirection;
            XYZ ptRightDir = doc.ActiveView.RightDirection;

            Plane plane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(ptViewDir, doc.ActiveView.Origin);
            //获取基点
            if (elems.Count < 1)
            {
                // An empty list gives false, and elemStart and elemEnd keep the values passed in.
                return false;
            }

            // bIsSection is the caller's floor-or-level flag; together with a section-type view it
            // orders the chain by height.
            if (bIsSection && IsSectionView(doc))
            {
                datumDir = new XYZ(0, 0, 1);
            }

            Dictionary<ElementId, XYZ> dicElemPoints = new Dictionary<ElementId, XYZ>();

            foreach (Element elem in elems)
            {
                // An element that matches none of the branches below keeps the zero vector and is
                // still entered, so it sorts as if it stood at the model origin. A level with no
                // box in the view does the same.
                XYZ ptStart = new XYZ();
                XYZ ptEnd = new XYZ();
                XYZ ptInsert = new XYZ();

                if (elem is Grid)
                {
                    ptStart = (elem as Grid).Curve.GetEndPoint(0);
                    ptEnd = (elem as Grid).Curve.GetEndPoint(1);
                    ptInsert = (ptStart + ptEnd) / 2;
                }

                if (elem is Level)
                {
                    Level level = elem as Level;
                    if (doc.ActiveView != null)
                    {
                        BoundingBoxXYZ bBox = level.get_BoundingBox(doc.ActiveView);
                        if (bBox != null)
                        {
                            XYZ max = bBox.Max;
                            XYZ min = bBox.Min;
                            // The same diagonal level line that GetCurve builds; its midpoint
                            // stands for the level.
                            Line line = Line.CreateBound(new XYZ(max.X, max.Y, level.Elevation), new XYZ(min.X, min.Y, level.Elevation));
                            ptStart = line.GetEndPoint(0);
                            ptEnd = line.GetEndPoint(1);
                            ptInsert = (ptStart + ptEnd) / 2;
                        }
                    }
                }
                else if (elem is Floor)
                {
                    // A floor stands for the centre of its bounding box in the active view of its
                    // own document.
                    BoundingBoxXYZ bBox = elem.get_BoundingBox(elem.Document.ActiveView);
                    ptStart = bBox.Max;
                    ptEnd = bBox.Min;
                    ptInsert = (ptStart + ptEnd) / 2;
                }
                else if (elem.Location is LocationPoint)
                {
                    // Point-based elements use their placement point, not the box centre GetCurve
                    // uses, so the two methods can place the same element differently.
                    ptInsert = (elem.Location as LocationPoint).Point;
                }
                else if (elem.Location is LocationCurve)
                {
                    XYZ ptVec = ((elem.Location as LocationCurve).Curve as Line)?.Direction;

                    // Straight walls running along the view's right direction are skipped in
                    // section views. They would show as a long band with no useful dimension face
                    // across the chain.
                    if (elem is Wall && IsSectionView(doc) && ptVec != null && (ptVec.IsParallelTo(ptRightDir) || ptVec.IsParallelTo(ptRightDir * -1)))
                    {
                        // A skipped wall never enters the dictionary, so it cannot be picked as an
                        // end.
                        continue;
                    }
                    else
                    {
                        // Other curve-based elements use the midpoint of their location curve's
                        // end points.
                        ptStart = (elem.Location as LocationCurve).Curve.GetEndPoint(0);
                        ptEnd = (elem.Location as LocationCurve).Curve.GetEndPoint(1);
                        ptInsert = (ptStart + ptEnd) / 2;
                    }
                }

                if (!dicElemPoints.ContainsKey(elem.Id))
                {
                    dicElemPoints.Add(elem.Id, ptInsert);
                }
            }

            if (dicElemPoints == null)
            {
                return false;
            }

            List<XYZ> listPoint = new List<XYZ>();
            listPoint = dicElemPoints.Values.ToList<XYZ>();

            if (listPoint.Count < 1)
            {
                // False when every element was skipped.
                return false;
            }

            // A generic model hosted on a straight line-based element takes over the ordering
            // direction from its host. The break means the first such element wins.
            foreach (Element elem in elems)
            {
                if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    Element elemHost = elem.Document.GetElement(
                        (elem as FamilyInstance).Host.Id);

                    if (elemHost.Location is LocationCurve)
                    {
                        datumDir = ((elemHost.Location as LocationCurve).Curve as Line).Direction;
                        break;
                    }
                }
            }

            // Points are sorted along the axis where datumDir is largest, with ties going to X
            // then Y, and the order is reversed when datumDir points negative along that axis.
            // Example: datumDir (-0.2,-0.9,0) sorts by Y ascending and then reverses, so the point
            // with the largest Y comes first.
            bool bReverse = false;
            if (Math.Abs(datumDir.X) >= Math.Abs(datumDir.Y)
                   && Math.Abs(datumDir.X) >= Math.Abs(datumDir.Z))
            {
                listPoint = listPoint.OrderBy(x => x.X).ToList<XYZ>();
                if (datumDir.X * -1 > 0)
                {
                    bReverse = true;
                }
            }
            else if (Math.Abs(datumDir.Y) >= Math.Abs(datumDir.X)
                   && Math.Abs(datumDir.Y) >= Math.Abs(datumDir.Z))
            {
                listPoint = listPoint.OrderBy(x => x.Y).ToList<XYZ>();
                if (datumDir.Y * -1 > 0)
                {
                    bReverse = true;
                }
            }
            else
            {
                listPoint = listPoint.OrderBy(x => x.Z).ToList<XYZ>();
                if (datumDir.Z * -1 > 0)
                {
                    bReverse = true;
                }
            }

            if (bReverse)//需要反向
            {
                listPoint.Reverse();
            }

            // After sorting, the first point is the start of the chain and the last is its end.
            // With a single point both are the same.
            XYZ ptMinDim = listPoint[0];
            XYZ ptMaxDim = listPoint[listPoint.Count - 1];
            ElementId minId = null;
            ElementId maxId = null;

            // listPoint holds the dictionary's own values, so each end point is found again. If
            // several entries match, the last one in dictionary order wins.
            foreach (KeyValuePair<ElementId, XYZ> p in dicElemPoints)
            {
                if (p.Value == ptMinDim)
                {
                    minId = p.Key;
                }

                if (p.Value == ptMaxDim)
                {
                    maxId = p.Key;
                }
            }

            // Lookup order for the ids is the host first, then every document in this list, which
            // holds the linked documents followed by the host again.
            List<Document> lstDocument = new List<Document>();

            if (doc.GetLinkDocuments() != null)
            {
                lstDocument = doc.GetLinkDocuments().ToList();
            }
            lstDocument.Add(doc);

            if (doc != null)
            {
                elemStart = doc.GetElement(minId);
            }

            // An id not found in the host is tried in each document in turn. Ids are per document,
            // so the first document holding any element with that id supplies it.
            if (elemStart == null)
            {
                foreach (Document document in lstDocument)
                {
                    if (document != null)
                    {
                        elemStart = document.GetElement(minId);
                        if (elemStart != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (doc != null)
            {
                elemEnd = doc.GetElement(maxId);
            }

            if (elemEnd == null)
            {
                foreach (Document document in lstDocument)
                {
                    if (document != null)
                    {
                        elemEnd = document.GetElement(maxId);
                        if (elemEnd != null)
                        {
                            break;
                        }
                    }
                }
            }

            // Pipes, ducts, cable trays, grids, lines and levels are cleared as ends. A null end
            // means the reference filters later apply no start or end face rule.
            if ((elemStart is Pipe) || (elemStart is Duct) || (elemStart is CableTray) || (elemStart is Grid) || (elemStart is DetailLine) || (elemStart is ModelLine)
             || (elemStart is Level))
            {
                elemStart = null;
            }

            if ((elemEnd is Pipe) || (elemEnd is Duct) || (elemEnd is CableTray) || (elemEnd is Grid) || (elemEnd is DetailLine) || (elemEnd is ModelLine)
             || (elemEnd is Level))
            {
                elemEnd = null;
            }

            // Returns true even when both ends end up null.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void queryLinkeReference(Document doc, RevitLinkInstance link, ref List<Document> docs)
        {
            // Walks the link instances that depend on the given link and adds each loaded link
            // document to docs, recursing into each of them. Any exception is swallowed, so docs
            // may hold a partial result.
            try
            {
                if (link == null)
                {
                    return;
                }
                // Ids of the RevitLinkInstance elements that depend on this link, filtered by
                // class.
                ICollection<ElementId> dependentLinkInstances =
                      link.GetDependentElements(new ElementClassFilter(typeof(RevitLinkInstance)));
                foreach (ElementId dependentLinkInstance in dependentLinkInstances)
                {
                    // The link's own id is skipped so the walk does not recurse into itself.
                    if (!dependentLinkInstance.Equals(link.Id))
                    {
                        RevitLinkInstance linkInstance = doc.GetElement(dependentLinkInstance) as RevitLinkInstance;
                        if (linkInstance != null)
                        {
                            Document linkDoc = linkInstance.GetLinkDocument();
                            if (linkDoc != null)
                            {
                                bool bIsIn = false;

                                foreach (Document curDoc in docs)
                                {
                                    if (curDoc != null)
                                    {
                                        // Documents are matched by PathName, so two documents with
                                        // the same path count once.
                                        if (curDoc.PathName == linkDoc.PathName)
                                        {
                                            bIsIn = true;
                                            break;
                                        }
                                    }
                                }
                                if (!bIsIn)
                                {
                                    docs.Add(linkDoc);
                                }

                                // The recursion runs even when the document was already listed;
                                // only the add is guarded.
                                queryLinkeReference(doc, linkInstance, ref docs);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetInstalledFont(Document doc)
        {
            // Replaces the shared static list LocateDimDate.FontFamily with the names of the font
            // families installed on the machine; the using block disposes the collection
            // afterwards.
            LocateDimDate.FontFamily = new List<string>();
            using (InstalledFontCollection fontcol = new InstalledFontCollection())
            {
                foreach (System.Drawing.FontFamily font
                    in fontcol.Families)
                {
                    LocateDimDate.FontFamily.Add(font.Name);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OperatorType GetElemType(Element elem, Plane workPlane, Dictionary<string, double> dicLevelElv)
        {
            // Branches are tested in order and the first match wins, with class tests before
            // category ids. Both column categories give Column, generic models give Hole, and
            // model and detail lines give Line; anything else stays Undefined.
            OperatorType type = OperatorType.Undefined;

            if (elem is Pipe)
            {
                type = OperatorType.Pipe;
            }
            else if (elem is Duct)
            {
                type = OperatorType.Duct;
            }
            else if (elem is CableTray)
            {
                type = OperatorType.CableTray;
            }
            else if (elem is Grid)
            {
                type = OperatorType.Grid;
            }
            else if (elem is Wall)
            {
                type = OperatorType.Wall;
            }
            else if (elem is Floor)
            {
                type = OperatorType.Floor;
            }
            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
            {
                type = OperatorType.StructuralFraming;
            }
            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                type = OperatorType.Column;
            }
            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
            {
                type = OperatorType.Column;
            }
            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
            {
                type = OperatorType.Hole;
            }
            else if (elem is ModelLine)
            {
                type = OperatorType.Line;
            }
            else if (elem is DetailLine)
            {
                type = OperatorType.Line;
            }
            else if (elem is Level)
            {
                type = OperatorType.Level;
            }

            return type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetElemData(Element elem, Plane workPlane, ref bool IsLinkedElement, ref OperatorType type
            , ref HYLine locationLine)
        {
            // Returns false only for a pipe, duct, cable tray, grid or wall that is hidden in the
            // active view. Any other element returns true with type and locationLine left as
            // passed. IsLinkedElement is set to false in every case.
            Curve locationCurve = null;
            Document doc = elem.Document;
            IsLinkedElement = false;

            if (elem is Pipe)
            {
                Pipe pipe = elem as Pipe;
                if (pipe.IsHidden(doc.ActiveView))
                {
                    return false;
                }
                type = OperatorType.Pipe;
                locationCurve = (pipe.Location as LocationCurve).Curve;
            }
            else if (elem is Duct)
            {
                Duct duct = elem as Duct;
                if (duct.IsHidden(doc.ActiveView))
                {
                    return false;
                }
                type = OperatorType.Duct;
                locationCurve = (duct.Location as LocationCurve).Curve;
            }
            else if (elem is CableTray)
            {
                CableTray cabletray = elem as CableTray;
                if (cabletray.IsHidden(doc.ActiveView))
                {
                    return false;
                }
                type = OperatorType.CableTray;
                locationCurve = (cabletray.Location as LocationCurve).Curve;
            }
            else if (elem is Grid)
            {
                Grid grid = elem as Grid;
                if (grid.IsHidden(doc.ActiveView))
                {
                    return false;
                }
                type = OperatorType.Grid;
                locationCurve = grid.Curve;
            }
            else if (elem is Wall)
            {
                Wall wall = elem as Wall;
                if (wall.IsHidden(doc.ActiveView))
                {
                    return false;
                }
                type = OperatorType.Wall;
                locationCurve = (wall.Location as LocationCurve).Curve;
            }

            // Outside section-type views the location line is projected onto the work plane. It is
            // stored only when its projected length, converted by Common.FeetToMM, exceeds 1. A
            // vertical pipe in a plan view projects to a single point, so locationLine keeps its
            // passed value.
            if (!IsSectionView(doc) && locationCurve != null)
            {
                XYZ pt1 = SectionDimBuilder.ProjectPointToPlane(locationCurve.GetEndPoint(0), workPlane);
                XYZ pt2 = SectionDimBuilder.ProjectPointToPlane(locationCurve.GetEndPoint(1), workPlane);

                if (Common.FeetToMM(pt1.DistanceTo(pt2)) > 1)
                {
                    locationLine = new HYLine(pt1, pt2);
                }
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DimensionType GetDimensionTypeByName(Document doc, FormQuickLocate frmQuickLocate)
        {
            // The user's font settings; only LeadDistance is read below.
            CommonFont commonFont = new UserSetting().GetFontSetting();

            // Type name built from the form's font and height texts. Example: font text F and
            // height text 2.5 give F尺寸样式字高2.5mm.
            string typeName = frmQuickLocate.cmbTextFont.Text + "尺寸样式字高" + frmQuickLocate.cmbTextHeight.Text + "mm";
            string markType = "总内包参照墙";
            List<Element> elmsType = null;
            DimensionType dimType = null;
            bool bSerach = true;

            // bSerach starts true and is passed by reference; the parameters below are set only
            // when it is still true afterwards. Setting them needs an open transaction, which
            // MakeTagDimLine provides.
            DimensionType type = new MarkOperation().SearchDimesionTypeByName(typeName, doc, ref elmsType, ref dimType, markType, ref bSerach);
            doc.Regenerate();

            if (bSerach)
            {
                // Each parameter is set only if the type has it; a missing one is skipped without
                // notice.
                Parameter parameter = type.GetParameter(BuiltInParameter.TEXT_BOX_VISIBILITY);//以框形式显示尺寸文字
                if (parameter != null)
                {
                    parameter.Set(1);
                }

                parameter = type.GetParameter(BuiltInParameter.TEXT_FONT);//字体
                if (parameter != null)
                {
                    parameter.Set(frmQuickLocate.cmbTextFont.Text);
                }

                parameter = type.GetParameter(BuiltInParameter.TEXT_SIZE);//尺寸文字高度
                if (parameter != null)
                {
                    // An empty height text returns null. By then the box and font settings have
                    // already been applied, and the ones after this have not.
                    if (frmQuickLocate.cmbTextHeight.Text == "")
                    {
                        return null;
                    }
                    // Converts millimetres to Revit's internal feet: 2.5 becomes 2.5/304.8, about
                    // 0.0082. Text that is not a number makes double.Parse throw.
                    parameter.Set(double.Parse(frmQuickLocate.cmbTextHeight.Text) / 304.8);
                }

                parameter = type.GetParameter(BuiltInParameter.TEXT_BACKGROUND);//尺寸文字背景
                if (parameter != null)
                {
                    parameter.Set(1);
                }

                parameter = type.GetParameter(BuiltInParameter.LEADER_OFFSET_SHEET);//指引线偏移量
                if (parameter != null)
                {
                    // LeadDistance from the user settings is also taken as millimetres and
                    // converted the same way.
                    parameter.Set(commonFont.LeadDistance / 304.8);
                }

                parameter = type.GetParameter(BuiltInParameter.TEXT_STYLE_ITALIC);
                if (parameter != null)
                {
                    parameter.Set(0);
                }
            }

            // When bSerach came back false, the type is returned without any changes.
            return type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ElementId CreateRevitLinkId(Document doc, string strPathName)
        {
            // Creates a link type for the file at strPathName inside a subtransaction, so an outer
            // transaction must already be open. RevitLinkOptions(false) stores the path as
            // absolute rather than relative.
            FilePath filePathLink = new FilePath(strPathName);
            RevitLinkOptions rlOptions = new RevitLinkOptions(false);
            LinkLoadResult link = null;
            SubTransaction sub = new SubTransaction(doc);

            try
            {
                sub.Start();
                link = RevitLinkType.Create(doc, filePathLink, rlOptions);
                sub.Commit();
            }
            catch (Exception)
            {
                // On failure the subtransaction is disposed without an explicit rollback, and the
                // error goes on to the caller.
                sub.Dispose();
                throw;
            }

            // Returns the id of the new link type; no link instance is placed here.
            return link.ElementId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddReferenceToDim(ref ReferenceArray lstReferences, BaseMark baseMark
                 , ref Line line, ref Line lineSec, ref List<string> listRefIds, string linkeStr)
        {
            // The secondary line's direction wins when one is given. It only picks the axis for
            // the face filter below.
            XYZ lineDir;
            if (lineSec != null)
            {
                lineDir = lineSec.Direction;
            }
            else
            {
                lineDir = line.Direction;
            }

            XYZ ptDimView = null;
            // Dominant axis of the line: X gives (1,0,0) and Y gives (0,1,0). A Z-dominant line
            // also falls back to (1,0,0).
            if (Math.Abs(lineDir.X) >= Math.Abs(lineDir.Y) && Math.Abs(lineDir.X) >= Math.Abs(lineDir.Z))
            {
                ptDimView = new XYZ(1, 0, 0);
            }
            else if (Math.Abs(lineDir.Y) >= Math.Abs(lineDir.X) && Math.Abs(lineDir.Y) >= Math.Abs(lineDir.Z))
            {
                ptDimView = new XYZ(0, 1, 0);
            }
            else
            {
                ptDimView = new XYZ(1, 0, 0);
            }

            // ComputeReferences makes the geometry carry references a dimension can use. Fine
            // detail and invisible objects are included, so hidden lines and faces are found as
            // well.
            Options opt = new Options();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;//指明将要生成的显示类型的细节等级
            opt.IncludeNonVisibleObjects = true;

            Element elemCur = baseMark.element;

            // The element must be point-based; its placement point anchors the face search in the
            // second branch.
            XYZ insertPoint = (elemCur.Location as LocationPoint).Point;
            // The method used depends on whether the value text of the parameter named 长度 contains
            // 约束：基于线.
            if (elemCur.GetParameter("长度").AsValueString().Contains("约束：基于线"))
            {
                GeometryElement geomele = baseMark.element.get_Geometry(opt);

                // First branch: in each geometry instance, the first Line found is used as the
                // reference.
                foreach (GeometryObject objGeometry in geomele)
                {
                    Line lineFind = null;
                    if (objGeometry is GeometryInstance)
                    {
                        GeometryInstance geomIns = objGeometry as GeometryInstance;
                        foreach (GeometryObject obj in geomIns.GetInstanceGeometry())
                        {
                            if (obj is Line)
                            {
                                lineFind = obj as Line;
                                break;
                            }
                        }
                    }

                    if (lineFind != null)
                    {
                        string strRefId = lineFind.Reference.ConvertToStableRepresentation(baseMark.element.Document);
                        // The stable string is built from linkeStr, /3007/, the line's own stable
                        // string and /0/0. Example: linkeStr U and line string S give
                        // U/3007/S/0/0. listRefIds is shared with the caller, so each string is
                        // added once across calls.
                        strRefId = linkeStr + "/3007/" + strRefId + "/0/0";

                        if (!listRefIds.Contains(strRefId))
                        {
                            // Parsed against the element's own document; a null parse adds
                            // nothing.
                            Reference lineFindRef = Reference.ParseFromStableRepresentation(baseMark.element.Document, strRefId);
                            if (lineFindRef != null)
                            {
                                lstReferences.Append(lineFindRef);
                                listRefIds.Add(strRefId);
                            }
                        }
                    }
                }
            }
            else
            {
                // Second branch: the value texts of 默认长度 and 默认高度 are read as millimetres, turned
                // into feet, and combined into a diagonal. Example: 300 and 400 give about 0.984
                // ft and 1.312 ft, a diagonal of about 1.640 ft, so faces about 0.820 ft from the
                // insert point are wanted.
                double dPlanLongth = Convert.ToDouble(elemCur.GetParameter("默认长度").AsValueString()) / 304.8;
                double dPlanHeight = Convert.ToDouble(elemCur.GetParameter("默认高度").AsValueString()) / 304.8;
                double dPlanCrossection = Math.Sqrt(dPlanLongth * dPlanLongth + dPlanHeight * dPlanHeight);

                // Only family instances have a host to search; any other element adds nothing.
                if (!(elemCur is FamilyInstance))
                {
                    return;
                }

                Element host = elemCur.Document.GetElement((elemCur as FamilyInstance).Host.Id);
                Plane plane = null;
                // The host's line picks the projection plane: a normal along Y for a host running
                // along X, or along X for a host running along Y. Any other direction leaves plane
                // null.
                XYZ dir = ((host.Location as LocationCurve).Curve as Line).Direction;
                if (dir.IsParallelTo(XYZ.BasisX))
                {
                    plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0, -100000, 0), XYZ.BasisY);
                }
                else if (dir.IsParallelTo(XYZ.BasisY))
                {
                    plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(-100000, 0, 0), XYZ.BasisX);
                }

                foreach (GeometryObject objGeometry in host.get_Geometry(opt))
                {
                    if (objGeometry != null)
                    {
                        foreach (Face face in (objGeometry as Solid).Faces)
                        {
                            if (face is PlanarFace)
                            {
                                PlanarFace planarFace = face as PlanarFace;
                                XYZ ptOringinPro = SectionDimBuilder.ProjectPointToPlane(planarFace.Origin, plane);
                                XYZ ptInsertPro = SectionDimBuilder.ProjectPointToPlane(insertPoint, plane);

                                // A face is taken when its projected origin lies half the diagonal
                                // from the projected insert point, within 0.01 ft, and its normal
                                // is parallel to the axis chosen above.
                                if (Math.Abs(ptOringinPro.DistanceTo(ptInsertPro) - (dPlanCrossection * 0.5)) < 0.01 && planarFace.FaceNormal.IsParallelTo(ptDimView))
                                {
                                    Reference planarFaceRef = face.Reference;
                                    if (planarFaceRef != null)
                                    {
                                        lstReferences.Append(planarFaceRef);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReference(ref ReferenceArray refArray, BaseMark baseMark, bool VercialPipe,
            Document doc, Plane plane, HYLine hyline, XYZ datumPoint, ref Line line, ref Line lineSec, FormQuickLocate frmQuickLocate,
            ref List<string> lstLinkRefsIds, int nMarkDir, Element elemS, Element elemE, XYZ ptRdoPickBoxDir)
        {
            // Chain direction: the secondary line in picking-box mode or for a vertical pipe,
            // otherwise hyline.
            XYZ vec = null;

            if (frmQuickLocate.rdoPickBox.Checked || VercialPipe)
            {
                if (lineSec != null)
                {
                    vec = lineSec.Direction;
                }
                else
                {
                    vec = hyline.Line.Direction;
                }
            }
            else
            {
                if (hyline != null)
                {
                    vec = hyline.Line.Direction;
                }
            }

            if (!vec.IsParallelTo(XYZ.BasisX) && !vec.IsParallelTo(XYZ.BasisY) && !vec.IsParallelTo(XYZ.BasisZ))
            {
                vec = SectionDimBuilder.ProjectPointToPlane(vec, plane);
            }

            if (Math.Abs(vec.Z) > 1)
            {
                vec = new XYZ(vec.X, vec.Y, 0);
            }
            else if (Math.Abs(vec.X) > 1)
            {
                vec = new XYZ(0, vec.Y, vec.Z);
            }
            else if (Math.Abs(vec.Y) > 1)
            {
                vec = new XYZ(vec.X, 0, vec.Z);
            }

            // Geometry is read with references computed, at the default detail level.
            Options opt = new Options();
            opt.ComputeReferences = true;
            GeometryElement geoEle = baseMark.element.get_Geometry(opt);
            Solid geoSolid = null;

            bool bSuccess = true;

            // The first Line object with a fresh reference is appended and ends the method at
            // once, so a line-like element contributes a single reference.
            foreach (GeometryObject objGeometry in geoEle)
            {
                if (objGeometry is Line)
                {
                    Reference refer = (objGeometry as Line).Reference;
                    if (refer == null)
                    {
                        continue;
                    }
                    string strRefId = refer.ConvertToStableRepresentation(doc);
                    if (!lstLinkRefsIds.Contains(strRefId))
                    {
                        refArray.Append(refer);
                        lstLinkRefsIds.Add(strRefId);
                        return;
                    }
                }

                // For structural framing, a bare solid with more than one face is taken and ends
                // the scan with bSuccess false, which later suppresses the UniqueId prefix. A
                // geometry instance offers its first such solid in instance coordinates and the
                // scan continues, so a later object can replace it.
                if (baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    if (!(objGeometry is GeometryInstance))
                    {
                        if (!(objGeometry is Solid))
                        {
                            continue;
                        }
                        Solid solid = objGeometry as Solid;
                        if (solid.Faces.Size > 1)
                        {
                            geoSolid = solid;
                            bSuccess = false;
                            break;
                        }

                        continue;
                    }

                    GeometryInstance geoIns = objGeometry as GeometryInstance;

                    foreach (Solid solid in geoIns.GetInstanceGeometry())
                    {
                        if (solid.Faces.Size > 1)
                        {
                            geoSolid = solid;
                            break;
                        }
                    }
                }
                else if (baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                     || baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                {

                    // Columns take their first multi-face solid from symbol geometry, and the scan
                    // continues over later objects.
                    if (objGeometry is GeometryInstance)
                    {
                        GeometryInstance geoIns = objGeometry as GeometryInstance;

                        foreach (Solid solid in geoIns.GetSymbolGeometry())
                        {
                            if (solid.Faces.Size > 1)
                            {
                                geoSolid = solid;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // For other elements each object overwrites geoSolid, so the last object
                    // decides; a last object that is not a solid leaves it null.
                    geoSolid = objGeometry as Solid;
                }
            }

            if (geoSolid != null)
            {
                foreach (Face face in geoSolid.Faces)
                {
                    PlanarFace plannerface = face as PlanarFace;
                    if (plannerface == null)
                    {
                        continue;
                    }
                    // The first test drops faces whose normal is parallel to the view direction,
                    // the faces that face the viewer.
                    if (!plannerface.FaceNormal.IsParallelTo(doc.ActiveView.ViewDirection)
                      || (baseMark.element.Category.Name.Contains("墙")
                          && baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                          && baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns))
                    {
                        if (!VercialPipe)
                        {
                            // At the start element the face pointing back against the chain
                            // direction, within 0.1 rad, is dropped; at the end element the face
                            // pointing forward is dropped. This leaves each end's outer face out
                            // of the chain.
                            if (elemS != null && baseMark.element.Id == elemS.Id
                                && ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal * -1) < 0.1)
                            {
                                continue;
                            }

                            if (elemE != null && baseMark.element.Id == elemE.Id
                                && ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal) < 0.1)
                            {
                                continue;
                            }

                            // Kept faces lie within 0.6 rad (about 34 degrees) of the chain
                            // direction, in either sense.
                            if (ptRdoPickBoxDir != null
                                && (ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal) < 0.6 || ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal * -1) < 0.6))
                            {
                                Reference refe = plannerface.Reference;
                                if (refe != null)
                                {
                                    string refenceId = refe.ConvertToStableRepresentation(baseMark.element.Document);
                                    // For framing whose solid came from a geometry instance, the
                                    // stable string is prefixed with the element's UniqueId and
                                    // /3007/ before it is parsed in doc.
                                    if (bSuccess && baseMark.element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                                    {
                                        refenceId = baseMark.element.UniqueId + "/3007/" + refenceId;
                                    }

                                    // lstLinkRefsIds is shared across calls, so a face already
                                    // used by an earlier element or row is not added again.
                                    if (!lstLinkRefsIds.Contains(refenceId))
                                    {
                                        Reference referenceNewDoc = Reference.ParseFromStableRepresentation(doc, refenceId);
                                        if (referenceNewDoc != null)
                                        {
                                            refArray.Append(referenceNewDoc);
                                            lstLinkRefsIds.Add(refenceId);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            // Vertical-pipe path: the same end rules apply, but the face's own
                            // reference is appended without re-parsing or prefixing.
                            if (elemS != null && baseMark.element.Id == elemS.Id
                                && ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal * -1) < 0.1)
                            {
                                continue;
                            }

                            if (elemE != null && baseMark.element.Id == elemE.Id
                                && ptRdoPickBoxDir.AngleTo(plannerface.FaceNormal) < 0.1)
                            {
                                continue;
                            }

                            if (plannerface.FaceNormal.AngleTo(ptRdoPickBoxDir) < 0.6 || plannerface.FaceNormal.AngleTo(ptRdoPickBoxDir * -1) < 0.6)
                            {
                                Reference refe = plannerface.Reference;
                                if (refe != null)
                                {
                                    string refenceId = refe.ConvertToStableRepresentation(baseMark.element.Document);
                                    if (!lstLinkRefsIds.Contains(refenceId))
                                    {
                                        refArray.Append(refe);
                                        lstLinkRefsIds.Add(refenceId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取点在平面上的投影点
        /// </summary>
        /// <param name="ptTest"></param>
        /// <param name="pl"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetProjectPointByPlane(XYZ ptTest, Plane pl)
        {
            //创建反射
            Transform transformPl = Transform.CreateReflection(pl);

            //点相对于平面的反射
            XYZ ptPlResult = transformPl.OfPoint(ptTest);

            // Reflecting the point through the plane and taking the midpoint gives the orthogonal
            // projection. Example: on the plane z=0, (1,2,6) reflects to (1,2,-6), and the
            // midpoint is (1,2,0).
            ptPlResult = (ptTest + ptPlResult) * 0.5;

            return ptPlResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<RevitLinkInstance> GetLinkInstance(Document doc)
        {
            // Every link instance in the document, not limited to the active view.
            ICollection<ElementId> col = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).ToElementIds();
            List<RevitLinkInstance> lstLinkInstance = new List<RevitLinkInstance>();

            foreach (var id in col)
            {
                var element = doc.GetElement(id);

                // Exact runtime type match; any element of another type is skipped.
                if (element.GetType() != typeof(RevitLinkInstance))
                {
                    continue;
                }

                RevitLinkInstance linkInstance = element as RevitLinkInstance;
                if (linkInstance != null)
                {
                    lstLinkInstance.Add(linkInstance);
                }
            }
            return lstLinkInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Result PickElementsOfPline(UIDocument uidoc, XYZ ptStart, XYZ ptEnd,
            Plane workPlane, int numMarkDirInt, FormQuickLocate formQuickLocateSetting,
            IList<SectionElement> sectionElements, bool bIsshift, bool bIsVertical, XYZ ptRdoPickBoxDir)
        {
            Document doc = uidoc.Document;
            List<Element> lstElements = new List<Element>();

            // Two-point mode takes candidates from the whole document. Otherwise only the pipes,
            // ducts, cable trays, levels, columns, framing and lines among the section elements go
            // into the main list.
            if (formQuickLocateSetting.rdoTwoPoint.Checked)
            {
                lstElements = GetElemsOfComprhsivPipeline(doc, true);
            }
            else
            {
                foreach (SectionElement sectionElement in sectionElements)
                {
                    if (sectionElement.GetElement() is Pipe || sectionElement.GetElement() is Duct || sectionElement.GetElement() is CableTray || sectionElement.GetElement() is Level
                        || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                    || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns
                    || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming
                        || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_Lines)
                    {
                        lstElements.Add(sectionElement.GetElement());
                    }
                }
            }

            List<Element> lstElements1 = new List<Element>();
            List<Element> lstElements2 = new List<Element>();

            // Mark direction 2 or 0 also gathers structural references: lstElements2 for columns
            // and lstElements1 for the rest. In box mode lstElements1 holds walls, floors, grids,
            // levels and framing, so levels and framing can also sit in the main list.
            if (numMarkDirInt == 2 || numMarkDirInt == 0)
            {
                if (formQuickLocateSetting.rdoTwoPoint.Checked)
                {
                    List<Element> lstElementTemp = GetElemsOfComprhsivPipeline(doc, false);

                    foreach (Element lstElem in lstElementTemp)
                    {
                        if (lstElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns || lstElem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                        {
                            lstElements2.Add(lstElem);
                        }
                        else
                        {
                            lstElements1.Add(lstElem);
                        }
                    }
                }
                else
                {
                    foreach (SectionElement sectionElement in sectionElements)
                    {
                        if (sectionElement.GetElement() is Wall || sectionElement.GetElement() is Floor || sectionElement.GetElement() is Grid || sectionElement.GetElement() is Level
                          || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                        {
                            lstElements1.Add(sectionElement.GetElement());
                            continue;
                        }
                        if (sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                            || sectionElement.GetElement().Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                        {
                            lstElements2.Add(sectionElement.GetElement());
                        }
                    }
                }
            }

            // Each list loses the elements IsSpecialType accepts, which come back as separate
            // lists, keeping their order.
            List<Element> elevatorE = CopeWithElevator(doc, ref lstElements);
            List<Element> elevatorE1 = CopeWithElevator(doc, ref lstElements1);
            List<Element> elevatorE2 = CopeWithElevator(doc, ref lstElements2);
            List<Element> flrList = new List<Element>();

            // Of what remains in lstElements1, only floors, levels and framing are passed on, as
            // flrList.
            for (int i = 0; i < lstElements1.Count; i++)
            {
                if (lstElements1[i] is Floor || lstElements1[i] is Level
                      || lstElements1[i].Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    flrList.Add(lstElements1[i]);
                }
            }

            // A single list of handled elements' UniqueIds is shared by all five collections. An
            // element handled by an earlier collection is not added again by a later one.
            List<string> handledUniqueIds = new List<string>();
            bool bIsSectionView = IsSectionView(doc);
            // The order of the calls matters. The main list goes first with false as the second
            // argument, then the special main list, the special structural list, flrList and the
            // special columns, all with true. Each call can add to handledUniqueIds before the
            // next.
            List<SectionDimData> listSectionDimData = SectionDimBuilder.CollectSectionDims(doc, false, lstElements,
                                                               ptStart, ptEnd, workPlane, formQuickLocateSetting,
                                                              ref handledUniqueIds, bIsSectionView);
            List<SectionDimData> listSectionDimDataElevator = SectionDimBuilder.CollectSectionDims(doc, true, elevatorE,
                                                                ptStart, ptEnd, workPlane, formQuickLocateSetting, ref handledUniqueIds, bIsSectionView);

            List<SectionDimData> listSectionDimDataElevator1 = SectionDimBuilder.CollectSectionDims(doc, true, elevatorE1,
                                                                 ptStart, ptEnd, workPlane, formQuickLocateSetting, ref handledUniqueIds, bIsSectionView);

            List<SectionDimData> listSectionDimDataElevatorSection = SectionDimBuilder.CollectSectionDims(doc, true, flrList,
                                                                 ptStart, ptEnd, workPlane, formQuickLocateSetting, ref handledUniqueIds, bIsSectionView);

            List<SectionDimData> listSectionDimDataElevator2 = SectionDimBuilder.CollectSectionDims(doc, true, elevatorE2,
                                                                 ptStart, ptEnd, workPlane, formQuickLocateSetting, ref handledUniqueIds, bIsSectionView);

            // Only the main data are de-duplicated by location line; the special lists are merged
            // later as they are.
            DeleteRepeatElement(ref listSectionDimData);

            // Parallel entries are grouped, and the longest group becomes the base set of rows.
            List<SectionDimData> lstMaxGroup = SectionDimBuilder.LongestSectionDimList(SectionDimBuilder.GroupParallelSectionDims(listSectionDimData));

            // Distinct element ids of the longest group and of the main special list, compared
            // next.
            List<ElementId> lstMaxGroupIds = new List<ElementId>();

            foreach (SectionDimData sMaxGroupE in lstMaxGroup)
            {
                if (!lstMaxGroupIds.Contains(sMaxGroupE.Element.Id))
                {
                    lstMaxGroupIds.Add(sMaxGroupE.Element.Id);
                }
            }

            List<ElementId> lstElevatorIds = new List<ElementId>();

            foreach (SectionDimData sElevatorE in listSectionDimDataElevator)
            {
                if (!lstElevatorIds.Contains(sElevatorE.Element.Id))
                {
                    lstElevatorIds.Add(sElevatorE.Element.Id);
                }
            }

            // Passed on as null. MakeTagDimLine takes them by value and works out its own ends
            // through GetVecDim.
            Element elemS = null;
            Element elemE = null;

            // With more distinct special elements than the longest group, only the special list is
            // normalised onto its own first line. Otherwise the whole merged list is normalised
            // onto its first entry's line. The same four lists are appended in the same order
            // either way.
            if (lstElevatorIds.Count > lstMaxGroupIds.Count)
            {
                if (listSectionDimDataElevator1.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator1);
                }
                if (listSectionDimDataElevatorSection.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevatorSection);
                }
                if (listSectionDimDataElevator2.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator2);
                }
                if (listSectionDimDataElevator.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator);
                }

                HYLine lineTemp = null;
                Line lineLimit = null;

                for (int i = 0; i < listSectionDimDataElevator.Count; i++)
                {
                    if (lineTemp == null)
                    {
                        lineTemp = listSectionDimDataElevator[i].Line;
                    }
                    else
                    {
                        // Each later entry is given the first entry's HYLine object, so all of
                        // them share one dimension line.
                        listSectionDimDataElevator[i].Line = lineTemp;
                    }

                    if (lineLimit == null)
                    {
                        // An unbound copy, so projections land on the infinite line instead of
                        // being clamped at the segment's ends.
                        lineLimit = lineTemp.Line.Clone() as Line;
                        lineLimit.MakeUnbound();
                    }

                    listSectionDimDataElevator[i].PointPro = lineLimit.Project(listSectionDimDataElevator[i].PointPro).XYZPoint;
                    listSectionDimDataElevator[i].PointProNew = lineLimit.Project(listSectionDimDataElevator[i].PointProNew).XYZPoint;
                }

                listSectionDimDataElevator.Sort(new SectionDimDataSort());
                lstMaxGroup.Sort(new SectionDimDataSort());

                List<List<SectionDimData>> lstSection = SectionDimBuilder.WrapSectionList(lstMaxGroup);
                MakeTagDimLine(uidoc, lstSection, ptStart, ptEnd, formQuickLocateSetting, elemS, elemE,
                    bIsshift, bIsVertical, ptRdoPickBoxDir);
            }
            else
            {
                if (listSectionDimDataElevator1.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator1);
                }
                if (listSectionDimDataElevatorSection.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevatorSection);
                }
                if (listSectionDimDataElevator2.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator2);
                }
                if (listSectionDimDataElevator.Count > 0)
                {
                    lstMaxGroup.AddRange(listSectionDimDataElevator);
                }

                if (lstMaxGroup.Count < 1)
                {
                    // With nothing to dimension, a message is shown and Failed returned before any
                    // transaction is opened.
                    HYMessageBox.Show("没有选中构件，请重新选择！");
                    return Result.Failed;
                }

                HYLine lineTemp = null;
                Line lineLimit = null;

                for (int i = 0; i < lstMaxGroup.Count; i++)
                {
                    if (lineTemp == null)
                    {
                        lineTemp = lstMaxGroup[i].Line;
                    }
                    else
                    {
                        lstMaxGroup[i].Line = lineTemp;
                    }

                    if (lineLimit == null)
                    {
                        lineLimit = lineTemp.Line.Clone() as Line;
                        lineLimit.MakeUnbound();
                    }

                    // Line-type entries without a projected point are left as they are.
                    if (lstMaxGroup[i].Type != OperatorType.Line || lstMaxGroup[i].PointPro != null)
                    {
                        lstMaxGroup[i].PointPro = lineLimit.Project(lstMaxGroup[i].PointPro).XYZPoint;
                        lstMaxGroup[i].PointProNew = lineLimit.Project(lstMaxGroup[i].PointProNew).XYZPoint;
                    }
                }

                if (lineTemp == null)
                {
                    return Result.Failed;
                }

                // Sorted by SectionDimDataSort and split into rows by WrapSectionList; each row
                // becomes one dimension.
                lstMaxGroup.Sort(new SectionDimDataSort());

                List<List<SectionDimData>> lstSection = SectionDimBuilder.WrapSectionList(lstMaxGroup);
                MakeTagDimLine(uidoc, lstSection, ptStart, ptEnd, formQuickLocateSetting, elemS, elemE,
                    bIsshift, bIsVertical, ptRdoPickBoxDir);
            }

            // Returns Succeeded even when MakeTagDimLine rolled back, since that method reports
            // its own failures.
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MakeTagDimLine(UIDocument uidoc, List<List<SectionDimData>> lstSectionDimData, XYZ ptStart, XYZ ptEnd,
            FormQuickLocate frmSetting, Element elemS, Element elemE, bool bIsshift, bool bIsVertical, XYZ ptRdoPickBoxDir)
        {
            Document doc = uidoc.Document;
            XYZ ptTagDir = null;
            XYZ ptViewDir = doc.ActiveView.ViewDirection;

            // Plane through the view origin, across the view direction; the picked point and the
            // section points are projected onto it.
            Plane walPlane = RevitVersionFuncs.CreatePlanByNormalAndOrigin(ptViewDir, doc.ActiveView.Origin); //创建工作平面

            // Opens its own transaction, so this must not run inside another one. The inner catch
            // rolls back on any error, and the finally always disposes the transaction.
            Transaction transaction = new Transaction(doc, "创建尺寸标注");
            transaction.Start();
            try
            {
                try
                {
                    Line line = null;
                    Line lineDim = null;
                    Dimension dim = null;
                    DimensionType typeDim = null;
                    ReferenceArray lstReferences = null;

                    List<DimDataClass> lstDimData = new List<DimDataClass>();
                    List<Dimension> lstReturnDim = new List<Dimension>();

                    bool bVerticalPipe = false;

                    // Resolved inside the transaction because it may set type parameters.
                    typeDim = GetDimensionTypeByName(doc, frmSetting);

                    // The first pass only fixes line, the dimension line, from the first entry
                    // that yields one. Once line is set, later entries only overwrite
                    // bVerticalPipe, which ends as the last entry's flag.
                    foreach (List<SectionDimData> lstSection in lstSectionDimData)
                    {
                        lstReferences = new ReferenceArray();

                        foreach (SectionDimData dataS in lstSection)
                        {
                            bVerticalPipe = dataS.VercialPipe;

                            if (line == null)
                            {
                                Line lineUnBound = (dataS.Line.Line.Clone() as Line);

                                if (lineUnBound.IsBound)
                                {
                                    lineUnBound.MakeUnbound();
                                }

                                XYZ startpPt = new XYZ();
                                XYZ endpPt = new XYZ();

                                // With both picked points, the line runs between them. Otherwise
                                // it runs between the projections of this entry and of the last
                                // entry of the last row.
                                if (ptStart != null && ptEnd != null)
                                {
                                    startpPt = ptStart;
                                    endpPt = ptEnd;
                                }
                                else
                                {
                                    startpPt = lineUnBound.Project(dataS.PointPro).XYZPoint;
                                    endpPt = lineUnBound.Project(lstSectionDimData.Last().Last().PointPro).XYZPoint;
                                }

                                try
                                {
                                    // When the ends coincide, as with a single element, a thick
                                    // element at either end supplies its other edge, PointProNew,
                                    // so the line gets length. If neither end qualifies, line
                                    // stays null and the next entry is tried.
                                    if (startpPt.IsAlmostEqualTo(endpPt))
                                    {
                                        Element elem1 = dataS.Element;
                                        Element elem2 = lstSectionDimData.Last().Last().Element;

                                        if (elem1 is Duct || elem1 is CableTray || elem1 is Wall
                                            || elem1 is Floor || elem1.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                                        {
                                            XYZ ptProNew = lineUnBound.Project(dataS.PointProNew).XYZPoint;
                                            if (ptProNew.IsAlmostEqualTo(endpPt))
                                            {
                                                continue;
                                            }
                                            line = Line.CreateBound(ptProNew, endpPt);
                                        }
                                        else if (elem2 is Duct || elem2 is CableTray || elem2 is Wall
                                                 || elem2 is Floor || elem2.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                                        {
                                            XYZ ptProNew = lineUnBound.Project(lstSectionDimData.Last().Last().PointProNew).XYZPoint;
                                            if (ptProNew.IsAlmostEqualTo(startpPt))
                                            {
                                                continue;
                                            }

                                            line = Line.CreateBound(ptProNew, startpPt);
                                        }
                                        continue;
                                    }
                                    line = Line.CreateBound(startpPt, endpPt);

                                }
                                catch
                                {
                                    // CreateBound throws for points too close together; that entry
                                    // is skipped.
                                    continue;
                                }
                            }
                        }
                    }

                    XYZ dirtag = null;
                    XYZ insertPoint = null;

                    // In picking-box mode or for a vertical pipe, IndependentTagJig is given the
                    // line and returns the point where the user places the dimension.
                    if (frmSetting.rdoPickBox.Checked || bVerticalPipe)
                    {
                        DimDataClass dataD = new DimDataClass();
                        dataD.m_line = line;
                        dataD.m_VercialPipe = true;
                        dataD.m_lineNew = line;
                        List<Line> lstLineDim = new List<Line>();
                        dataD.m_lstLine = lstLineDim;
                        List<DimDataClass> lstShow = new List<DimDataClass>();
                        lstShow.Add(dataD);
                        XYZ orin1 = (line.GetEndPoint(0) + line.GetEndPoint(1)) / 2;
                        XYZ ptDim = orin1;

                        using (IndependentTagJig jig = new IndependentTagJig(uidoc, lstShow))
                        {
                            ptDim = jig.PickDimPoint(orin1, "拖动鼠标，移动尺寸标注至合适位置");
                            // A null result from the drag rolls back and leaves, with nothing
                            // created.
                            if (ptDim == null)
                            {
                                transaction.RollBack();
                                return;
                            }

                            insertPoint = ptDim;
                            // insertPoint keeps the raw pick; the projected copy only serves as
                            // the origin of the unbound line.
                            ptDim = GetProjectPointByPlane(ptDim, walPlane);

                            lineDim = Line.CreateUnbound(ptDim, line.Direction);
                        }
                    }
                    else
                    {
                        // Otherwise the derived line is used directly.
                        lineDim = line;
                    }

                    List<string> listRefIds = new List<string>();

                    bool bIsExistFloor = false;

                    // In section-type views any floor or level switches the whole set to vertical
                    // measuring. The break leaves only the inner loop, which does not change the
                    // result.
                    if (IsSectionView(doc))
                    {
                        foreach (List<SectionDimData> list in lstSectionDimData)
                        {
                            foreach (SectionDimData s in list)
                            {
                                if (s.Element is Floor || s.Element is Level)
                                {
                                    bIsExistFloor = true;
                                    break;
                                }
                            }
                        }
                    }

                    // All elements in row order, for GetDATUMPoint and GetVecDim.
                    List<Element> listSection = new List<Element>();
                    foreach (List<SectionDimData> list in lstSectionDimData)
                    {
                        foreach (SectionDimData s in list)
                        {
                            listSection.Add(s.Element);
                        }
                    }

                    // ptTagDir becomes the measuring direction. ptStart and ptEnd must be set from
                    // here on, since they are also projected on the next line.
                    GetDATUMPoint(doc, listSection, ptViewDir, ptStart, ptEnd, ref ptTagDir);

                    HYLine hylineSection = new HYLine(GetProjectPointByPlane(ptStart, walPlane), GetProjectPointByPlane(ptEnd, walPlane));
                    XYZ dirSection = hylineSection.LineVector;

                    XYZ axisDir = null;
                    Plane planeProject = null;

                    // Views that look along a world axis get a projection plane behind the model;
                    // any other view gets the plane through the origin across its view direction.
                    if (ptViewDir.IsParallelTo(XYZ.BasisX))
                    {
                        planeProject = RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(-100000, 0, 0), XYZ.BasisX);
                    }
                    else if (ptViewDir.IsParallelTo(XYZ.BasisY))
                    {
                        planeProject = RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0, -100000, 0), XYZ.BasisY);
                    }
                    else if (ptViewDir.IsParallelTo(XYZ.BasisZ))
                    {
                        planeProject = RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0, 0, -100000), XYZ.BasisZ);
                    }
                    else
                    {
                        planeProject = RevitVersionFuncs.CreatePlanByNormalAndOrigin(ptViewDir, XYZ.Zero);
                    }

                    // An oblique section direction is projected onto the plane chosen above before
                    // it is snapped to an axis.
                    if (!dirSection.IsParallelTo(XYZ.BasisX) && !dirSection.IsParallelTo(XYZ.BasisY) && !dirSection.IsParallelTo(XYZ.BasisZ))
                    {
                        dirSection = SectionDimBuilder.ProjectPointToPlane(dirSection, planeProject);
                    }

                    // The component along an axis-aligned view direction is dropped, keeping the
                    // direction in the view plane.
                    if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisX))
                    {
                        dirSection = new XYZ(0, dirSection.Y, dirSection.Z);
                    }
                    else if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisY))
                    {
                        dirSection = new XYZ(dirSection.X, 0, dirSection.Z);
                    }
                    else if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisZ))
                    {
                        dirSection = new XYZ(dirSection.X, dirSection.Y, 0);
                    }

                    if (bIsshift)
                    {
                        // With bIsshift the direction loses its Z component.
                        dirSection = new XYZ(dirSection.X, dirSection.Y, 0);
                    }

                    // axisDir is the dominant world axis of that direction, with ties going to X
                    // then Y.
                    if (Math.Abs(dirSection.X) >= Math.Abs(dirSection.Y) && Math.Abs(dirSection.X) >= Math.Abs(dirSection.Z))
                    {
                        axisDir = new XYZ(1, 0, 0);
                    }
                    else if (Math.Abs(dirSection.Y) >= Math.Abs(dirSection.X) && Math.Abs(dirSection.Y) >= Math.Abs(dirSection.Z))
                    {
                        axisDir = new XYZ(0, 1, 0);
                    }
                    else
                    {
                        axisDir = new XYZ(0, 0, 1);
                    }

                    // A floor or level in a section overrides this with a vertical line through
                    // line's origin.
                    if (bIsExistFloor && IsSectionView(doc))
                    {
                        axisDir = new XYZ(0, 0, 1);
                        line = Line.CreateUnbound(line.Origin, axisDir);
                    }

                    // Fills elemS and elemE with the chain's end elements, or leaves them null
                    // when GetVecDim returns early.
                    GetVecDim(doc, listSection, ptTagDir, ref elemS, ref elemE, bIsExistFloor);

                    // Second pass: each row gets a fresh ReferenceArray and produces at most one
                    // dimension.
                    foreach (List<SectionDimData> list in lstSectionDimData)
                    {
                        lstReferences = new ReferenceArray();
                        List<Line> lstLine = new List<Line>();
                        XYZ flagingDirection = null;

                        foreach (SectionDimData dataS in list)
                        {
                            Element elem = dataS.Element;

                            bVerticalPipe = dataS.VercialPipe;

                            //绘制尺寸标注的线
                            if (frmSetting.rdoPickBox.Checked)
                            {
                                // With bIsshift in picking-box mode, the section line's end point
                                // is levelled with its start along the view axis. In a plan view
                                // the end's Z becomes the start's Z.
                                if (bIsshift)
                                {
                                    if (ptViewDir.IsParallelTo(XYZ.BasisZ))
                                    {
                                        hylineSection = new HYLine(hylineSection.StartPoint, new XYZ(hylineSection.EndPoint.X, hylineSection.EndPoint.Y, hylineSection.StartPoint.Z));

                                    }
                                    else if (ptViewDir.IsParallelTo(XYZ.BasisX))
                                    {
                                        hylineSection = new HYLine(hylineSection.StartPoint, new XYZ(hylineSection.StartPoint.X, hylineSection.EndPoint.Y, hylineSection.EndPoint.Z));
                                    }
                                    else if (ptViewDir.IsParallelTo(XYZ.BasisY))
                                    {
                                        hylineSection = new HYLine(hylineSection.StartPoint, new XYZ(hylineSection.EndPoint.X, hylineSection.StartPoint.Y, hylineSection.EndPoint.Z));
                                    }
                                }
                            }

                            // Made unbound so that its line can serve as the direction line for
                            // reference filtering.
                            hylineSection.MakeUnBound();

                            if (elem is Duct)
                            {
                                // A duct whose start connector shape name is 矩形 is measured by its
                                // faces. Any other duct gives a single reference, through
                                // AddReferenceToDim when linked or as the element itself in the
                                // host, and then skips the rest of the loop body.
                                if (HYRevitTools.GetConnectorSharpName(new HYPiping<Duct>(elem as Duct).StartConnector.Connector) == "矩形")
                                {
                                    Line line1 = hylineSection.Line;
                                    if (elem.Document.IsLinked)
                                    {
                                        AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                            doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                    }
                                    else
                                    {
                                        AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                            doc, walPlane, hylineSection, flagingDirection, ref line,
                                            ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                            bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                    }
                                }
                                else
                                {
                                    if (elem.Document.IsLinked)
                                    {
                                        Line line1 = hylineSection.Line;
                                        AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                        doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                    }
                                    else
                                    {
                                        lstReferences.Append(new Reference(elem));
                                    }

                                    continue;
                                }
                            }
                            else if (elem is CableTray)
                            {
                                // Both modes take the same path for cable trays.
                                if (frmSetting.rdoTwoPoint.Checked)
                                {
                                    Line line1 = hylineSection.Line;
                                    {
                                        if (elem.Document.IsLinked)
                                        {
                                            AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                         doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                        }
                                        else
                                        {
                                            AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                     doc, walPlane, hylineSection, flagingDirection, ref line,
                                     ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                     bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                        }
                                    }
                                }
                                else
                                {
                                    Line line1 = hylineSection.Line;
                                    {
                                        if (elem.Document.IsLinked)
                                        {
                                            AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                         doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                        }
                                        else
                                        {
                                            AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                     doc, walPlane, hylineSection, flagingDirection, ref line,
                                     ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                     bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                        }
                                    }
                                }
                            }
                            else if (elem is Wall)
                            {
                                // Walls, floors, framing and columns follow one rule: linked ones
                                // go through AddReferenceToDim and host ones through
                                // AddSecReference.
                                Line line1 = hylineSection.Line;
                                if (elem.Document.IsLinked)
                                {
                                    AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                 doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                }
                                else
                                {
                                    AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                 doc, walPlane, hylineSection, flagingDirection, ref line,
                                 ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                 bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                }
                            }
                            else if (elem is Floor)
                            {
                                Line line1 = hylineSection.Line;
                                if (elem.Document.IsLinked)
                                {
                                    AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                 doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                }
                                else
                                {
                                    AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                 doc, walPlane, hylineSection, flagingDirection, ref line,
                                 ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                 bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                }

                            }
                            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                            {
                                Line line1 = hylineSection.Line;
                                if (elem.Document.IsLinked)
                                {
                                    AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                 doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                }
                                else
                                {
                                    AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                 doc, walPlane, hylineSection, flagingDirection, ref line,
                                 ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                 bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                }
                            }
                            else if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                                || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                            {
                                Line line1 = hylineSection.Line;
                                if (elem.Document.IsLinked)
                                {
                                    AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                 doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                }
                                else
                                {
                                    AddSecReference(ref lstReferences, dataS, bVerticalPipe,
                                 doc, walPlane, hylineSection, flagingDirection, ref line,
                                 ref line1, ref listRefIds, elemS, elemE, frmSetting,
                                 bIsExistFloor, bIsshift, bIsVertical, ptTagDir, list);
                                }
                            }
                            else if (elem is Level || elem is ModelLine || elem is DetailLine)
                            {
                                // Levels and lines are referenced as whole elements.
                                Reference lineFindRef = new Reference(elem);

                                string refStr = "";
                                if (elem.Document.IsLinked)
                                {
                                    // For a linked element, the stable string is built from the
                                    // UniqueId of the RevitLinkInstance that
                                    // RevitUtility.GetLinkedDocument returns, /3007/, the element
                                    // id and /0/0, and is then parsed in the host document.
                                    // Example: instance U and element 123 give U/3007/123/0/0.
                                    refStr = WelviVio.Revit.RevitUtility.GetLinkedDocument(doc, elem.UniqueId).RevitLinkInstance.UniqueId + "/3007/" + elem.Id + "/0/0";
                                }
                                else
                                {
                                    refStr = lineFindRef.ConvertToStableRepresentation(elem.Document);
                                }

                                // listRefIds spans all rows, so a level or line used in an earlier
                                // row is not repeated.
                                if (!listRefIds.Contains(refStr))
                                {
                                    Reference lineFindRefNewDocument = Reference.ParseFromStableRepresentation(doc, refStr);
                                    lstReferences.Append(lineFindRefNewDocument);
                                    listRefIds.Add(refStr);
                                }
                            }
                            else
                            {
                                // Everything else, such as pipes, takes a whole-element reference
                                // in the host.
                                Line line1 = hylineSection.Line;
                                if (elem.Document.IsLinked)
                                {
                                    AddReferenceToDim(ref lstReferences, frmSetting, bVerticalPipe, elem,
                                 doc, ref line, ref line1, ref listRefIds, elemS, elemE, ptTagDir, 1);
                                }
                                else
                                {
                                    lstReferences.Append(new Reference(elem));
                                }
                            }
                        }

                        // A row with no references produces no dimension.
                        if (!lstReferences.IsEmpty)
                        {
                            DimDataClass dataDim = new DimDataClass();
                            Line lineTemp = null;
                            // With floors or levels, the dimension line is vertical through
                            // lineDim's origin.
                            if (bIsExistFloor)
                            {
                                lineTemp = Line.CreateUnbound(lineDim.Origin, new XYZ(0, 0, 1));
                            }
                            else
                            {
                                lineTemp = lineDim;
                            }

                            // A dragged point replaces the origin and keeps the direction.
                            if (insertPoint != null)
                            {
                                lineTemp = Line.CreateUnbound(insertPoint, lineTemp.Direction);
                            }

                            if (frmSetting.rdoPickBox.Checked)
                            {
                                if (bIsshift)
                                {
                                    dirtag = lineTemp.Direction;
                                    if (!Geometry.IsEqual(dirtag.Z, 0.0, 0.0001))
                                    {
                                        lineTemp = Line.CreateUnbound(lineTemp.Origin, new XYZ(dirtag.X, dirtag.Y, 0));
                                    }
                                }
                            }

                            // bIsVertical drops the component along the axis of the pick
                            // direction.
                            if (bIsVertical)
                            {
                                XYZ vecTemp = lineTemp.Direction;
                                if (ptRdoPickBoxDir.IsParallelTo(XYZ.BasisX))
                                {
                                    lineTemp = Line.CreateUnbound(lineTemp.Origin, new XYZ(0, vecTemp.Y, vecTemp.Z));
                                }
                                else if (ptRdoPickBoxDir.IsParallelTo(XYZ.BasisY))
                                {
                                    lineTemp = Line.CreateUnbound(lineTemp.Origin, new XYZ(vecTemp.X, 0, vecTemp.Z));
                                }
                                else if (ptRdoPickBoxDir.IsParallelTo(XYZ.BasisZ))
                                {
                                    lineTemp = Line.CreateUnbound(lineTemp.Origin, new XYZ(vecTemp.X, vecTemp.Y, 0));
                                }
                            }

                            // The final line runs along ptTagDir, through the origin chosen above.
                            lineTemp = Line.CreateUnbound(lineTemp.Origin, ptTagDir);

                            dataDim.m_line = lineTemp;
                            dataDim.m_lineNew = lineTemp;
                            dataDim.m_lstLine = lstLine;
                            dataDim.m_refArray = lstReferences;
                            dataDim.m_VercialPipe = bVerticalPipe;

                            lstDimData.Add(dataDim);
                        }
                    }
                    if (!bVerticalPipe)
                    {
                        // All rows are created in one call. If one fails, CreesDimension shows the
                        // message and stops, and the commit below keeps the dimensions made before
                        // it.
                        CreesDimension(lstDimData, doc, typeDim, dim, lstReturnDim);
                    }
                    else
                    {
                        CreesDimension(lstDimData, doc, typeDim, dim, lstReturnDim);
                    }
                    doc.Regenerate();
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // Any error in the steps above undoes everything and shows a generic message.
                    transaction.RollBack();

                    HYMessageBox.Show("没有选中构件，请重新选择！");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSecReference(ref ReferenceArray refArray, SectionDimData sectionDimData, bool VercialPipe,
                           Document doc, Plane plane, HYLine hyline, XYZ datumPoint, ref Line line,
                           ref Line lineSec, ref List<string> lstLinkRefsIds, Element elemS, Element elemE
                           , FormQuickLocate frmQuickLocate, bool bIsExistFloor, bool bIsshift, bool bIsVertical
                           , XYZ ptJudge, List<SectionDimData> lstMaxGroup)
        {
            // The view's right direction, used to skip walls running across the view.
            XYZ ptViewRight = doc.ActiveView.RightDirection;

            // A straight wall running along the view's right direction contributes nothing.
            if (sectionDimData.Element is Wall
                && (sectionDimData.Element.Location as LocationCurve).Curve is Line && ((sectionDimData.Element.Location as LocationCurve).Curve as Line).Direction.IsParallelTo(ptViewRight))//用户点击位置是墙
            {
                return;
            }

            // A floor or level in a section forces a vertical judge direction. It also resets the
            // caller's line to vertical, since line is passed by reference.
            if (bIsExistFloor && IsSectionView(doc))
            {
                ptJudge = new XYZ(0, 0, 1);
                line = Line.CreateUnbound(line.Origin, ptJudge);
            }

            // 1, 2 or 3 for X, Y or Z dominating the judge direction; 3 selects the vertical
            // end-face rules below.
            int nVecIndex = GetMostApproximateDirType(ptJudge);

            // The other element is the first one in the row that is not this entry: index 0, or 1
            // when this entry comes first. Example: in a row of three, this entry at 0 gives 1 and
            // this entry at 2 gives 0.
            int nThis = lstMaxGroup.IndexOf(sectionDimData);

            int nInxOther = -1;

            for (int i = 0; i < lstMaxGroup.Count; i++)
            {
                if (i != nThis)
                {
                    nInxOther = i;
                    break;
                }
            }

            int ptDirInt = -2;
            XYZ pointSec = null;

            if (nInxOther != -1)
            {
                Element elemOther = lstMaxGroup[nInxOther].Element;
                if (elemOther.Location is LocationCurve && (elemOther.Location as LocationCurve).Curve is Line)
                {
                    // The other element's position: its line origin, placement point, grid line
                    // origin, or the centre of the level's box in the view.
                    pointSec = ((elemOther.Location as LocationCurve).Curve as Line).Origin;
                }
                else if (elemOther.Location is LocationPoint)
                {
                    pointSec = (elemOther.Location as LocationPoint).Point;
                }
                else if (elemOther is Grid)
                {
                    pointSec = ((elemOther as Grid).Curve as Line).Origin;
                }
                else if (elemOther is Level)
                {
                    pointSec = (elemOther.get_BoundingBox(doc.ActiveView).Max
                        + (elemOther.get_BoundingBox(doc.ActiveView).Min)) * 0.5;
                }
            }

            // For a wall seen end-on, ptDirInt records which side of the wall the other element
            // lies on along the dominant axis. -1 means it lies at or before the wall, 1 means
            // after it, and -2 means undecided, as it stays when there is no other element or it
            // has no position.
            if (pointSec != null && sectionDimData.Element is Wall && (sectionDimData.Element.Location as LocationCurve).Curve is Line
                && (((sectionDimData.Element.Location as LocationCurve).Curve as Line).Direction).IsParallelTo(doc.ActiveView.ViewDirection))
            {
                XYZ wallOrigin = ((sectionDimData.Element.Location as LocationCurve).Curve as Line).Origin;

                // Example: X dominant, with the other element at X=2 and the wall at X=5, gives
                // -1; the other element at X=7 gives 1. A Z-dominant direction leaves -2.
                switch (nVecIndex)
                {
                    case 1:
                        if (pointSec.X <= wallOrigin.X)
                        {
                            ptDirInt = -1;
                        }
                        else
                        {
                            ptDirInt = 1;
                        }
                        break;
                    case 2:
                        if (pointSec.Y <= wallOrigin.Y)
                        {
                            ptDirInt = -1;
                        }
                        else
                        {
                            ptDirInt = 1;
                        }
                        break;
                    default:
                        break;
                }
            }

            // Same options as AddReferenceToDim: references computed, fine detail, invisible
            // objects included.
            Options opt = new Options();
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;//指明将要生成的显示类型的细节等级
            opt.IncludeNonVisibleObjects = true;

            foreach (GeometryObject objGeometry in sectionDimData.Element.get_Geometry(opt))
            {
                Solid solid = null;

                // Framing and columns take their first multi-face solid from symbol geometry, and
                // other elements any solid with more than one face; objects that fit neither are
                // skipped.
                if (sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    if (!(objGeometry is GeometryInstance))
                    {
                        continue;
                    }

                    GeometryInstance geoIns = objGeometry as GeometryInstance;

                    if (geoIns == null)
                    {
                        continue;
                    }

                    foreach (Solid s in geoIns.SymbolGeometry)
                    {
                        if (s.Faces.Size > 1)
                        {
                            solid = s;
                            break;
                        }
                    }
                }
                else if (sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                    || sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                {
                    if (!(objGeometry is GeometryInstance))
                    {
                        continue;
                    }

                    foreach (Solid s in (objGeometry as GeometryInstance).GetSymbolGeometry())
                    {
                        if (s.Faces.Size > 1)
                        {
                            solid = s;
                            break;
                        }
                    }
                }
                else
                {
                    if (!(objGeometry is Solid) || (objGeometry as Solid).Faces.Size <= 1)
                    {
                        continue;
                    }

                    solid = objGeometry as Solid;
                }

                if (solid != null)
                {
                    foreach (Face face in solid.Faces)
                    {
                        PlanarFace plannerface = face as PlanarFace;
                        // Curved faces, such as a round column's, are skipped.
                        if (plannerface == null) continue;
                        XYZ faceNormal = plannerface.FaceNormal;

                        // Start element in a horizontal chain: with the other element before the
                        // wall (-1), faces with any positive component are dropped; after it (1),
                        // faces with any negative component. ptDirInt is set only for end-on
                        // walls, so other elements get no rule. In a vertical chain negative faces
                        // are dropped, so a floor keeps its top face (0,0,1).
                        if (elemS != null && sectionDimData.Element.Id == elemS.Id)
                        {
                            if (nVecIndex != 3)
                            {
                                if (ptDirInt == -1)
                                {
                                    if (faceNormal.X > 0 || faceNormal.Y > 0)
                                    {
                                        continue;
                                    }
                                    if (faceNormal.Z > 0)
                                    {
                                        continue;
                                    }
                                }
                                else if (ptDirInt != -2)
                                {
                                    if (faceNormal.X < 0 || faceNormal.Y < 0)
                                    {
                                        continue;
                                    }
                                    if (faceNormal.Z < 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                if (faceNormal.X < 0 || faceNormal.Y < 0 || faceNormal.Z < 0)
                                {
                                    continue;
                                }
                            }
                        }

                        // End element: the horizontal rules match those for the start element. In
                        // a vertical chain, faces with a positive component are dropped, so the
                        // bottom face is the one kept.
                        if (elemE != null && sectionDimData.Element.Id == elemE.Id)
                        {
                            if (nVecIndex != 3)
                            {
                                if (ptDirInt == -1)
                                {
                                    if (faceNormal.X > 0 || faceNormal.Y > 0)
                                    {
                                        continue;
                                    }
                                    if (faceNormal.Z > 0)
                                    {
                                        continue;
                                    }
                                }
                                else if (ptDirInt != -2)
                                {
                                    if (faceNormal.X < 0 || faceNormal.Y < 0)
                                    {
                                        continue;
                                    }
                                    if (faceNormal.Z < 0)
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                if (faceNormal.X > 0 || faceNormal.Y > 0 || faceNormal.Z > 0)
                                {
                                    continue;
                                }
                            }
                        }

                        // Faces within 0.6 rad (about 34 degrees) of the judge direction, in
                        // either sense, are kept. lstLinkRefsIds spans all calls, so each face is
                        // appended once.
                        if (ptJudge.AngleTo(faceNormal) < 0.6 || ptJudge.AngleTo(faceNormal * -1) < 0.6)
                        {
                            if (plannerface.Reference != null)
                            {
                                string refenceId = plannerface.Reference.ConvertToStableRepresentation(doc);

                                if (!lstLinkRefsIds.Contains(refenceId))
                                {
                                    refArray.Append(plannerface.Reference);
                                    lstLinkRefsIds.Add(refenceId);
                                }
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSecReferenceBox(ref ReferenceArray refArray, SectionDimData sectionDimData, bool VercialPipe,
            Document doc, Plane plane, XYZ tagDirection, HYLine hyline, XYZ datumPoint)
        {
            // Appends every planar face whose normal is parallel to the dominant world axis of
            // hyline's direction.
            XYZ vec = null;

            XYZ vecMain = hyline.Line.Direction;

            // Dominant axis of the line, with ties going to X then Y.
            if (Math.Abs(vecMain.X) >= Math.Abs(vecMain.Y) && Math.Abs(vecMain.X) >= Math.Abs(vecMain.Z))
            {
                vec = new XYZ(1, 0, 0);
            }
            else if (Math.Abs(vecMain.Y) >= Math.Abs(vecMain.X) && Math.Abs(vecMain.Y) >= Math.Abs(vecMain.Z))
            {
                vec = new XYZ(0, 1, 0);
            }
            else
            {
                vec = new XYZ(0, 0, 1);
            }

            // When the view looks along X or Y, the dominant axis is remapped to an in-plane axis.
            // The second block is its inverse and sends it back, so the faces chosen are those
            // across the dominant axis itself.
            if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisX))
            {
                if (vec.IsParallelTo(XYZ.BasisZ))
                {
                    vec = new XYZ(1, 0, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisX))
                {
                    vec = new XYZ(0, 1, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisY))
                {
                    vec = new XYZ(0, 0, 1);
                }
            }
            else if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisY))
            {
                if (vec.IsParallelTo(XYZ.BasisZ))
                {
                    vec = new XYZ(0, 1, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisX))
                {
                    vec = new XYZ(1, 0, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisY))
                {
                    vec = new XYZ(0, 0, 1);
                }
            }

            if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisX))
            {
                if (vec.IsParallelTo(XYZ.BasisZ))
                {
                    vec = new XYZ(0, 1, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisX))
                {
                    vec = new XYZ(0, 0, 1);
                }
                else if (vec.IsParallelTo(XYZ.BasisY))
                {
                    vec = new XYZ(1, 0, 0);
                }
            }
            else if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisY))
            {
                if (vec.IsParallelTo(XYZ.BasisZ))
                {
                    vec = new XYZ(0, 1, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisX))
                {
                    vec = new XYZ(1, 0, 0);
                }
                else if (vec.IsParallelTo(XYZ.BasisY))
                {
                    vec = new XYZ(0, 0, 1);
                }
            }

            // References are computed at the default detail level, without invisible objects.
            Options opt = new Options();
            opt.ComputeReferences = true;

            foreach (GeometryObject objGeometry in sectionDimData.Element.get_Geometry(opt))
            {
                Solid so = null;

                // Framing and columns use their first multi-face solid from symbol geometry; any
                // other element uses each object that is a solid.
                if (sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                {
                    if (!(objGeometry is GeometryInstance))
                    {
                        continue;
                    }

                    GeometryInstance geoIns = objGeometry as GeometryInstance;

                    foreach (Solid s in geoIns.SymbolGeometry)
                    {
                        if (s.Faces.Size > 1)
                        {
                            so = s;
                            break;
                        }
                    }
                }
                else if (sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                    || sectionDimData.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                {
                    if (!(objGeometry is GeometryInstance))
                    {
                        continue;
                    }

                    foreach (Solid s in (objGeometry as GeometryInstance).GetSymbolGeometry())
                    {
                        if (s.Faces.Size > 1)
                        {
                            so = s;
                            break;
                        }
                    }
                }
                else
                {
                    so = objGeometry as Solid;
                }

                if (so != null)
                {
                    foreach (Face face in so.Faces)
                    {
                        PlanarFace plannerface = face as PlanarFace;

                        // Curved faces are skipped. Every planar face parallel to the axis is
                        // appended, with no duplicate check.
                        if (plannerface != null && vec.IsParallelTo(plannerface.FaceNormal))
                        {
                            refArray.Append(plannerface.Reference);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isInterSectWithDir(XYZ start, XYZ end, Line direction)
        {
            // Projects both points onto the line and returns true when the projections lie within
            // 1 of each other after Common.FeetToMM, meaning the points share a station along the
            // line. Example: on a line along X, (3,0,0) and (3,5,2) both project to x=3. On a
            // bound line, points beyond the same end both land on that end. Any exception gives
            // false.
            try
            {
                start = direction.Project(start).XYZPoint;
                end = direction.Project(end).XYZPoint;
                if (Geometry.LessThan(Common.FeetToMM(start.DistanceTo(end)), 1.0))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreesDimension(List<DimDataClass> lstData, Document doc, DimensionType dimType,
                 Dimension dim, List<Dimension> lstReturnDim)
        {
            // One dimension per entry, built from m_lineNew and m_refArray.
            foreach (DimDataClass data in lstData)
            {
                Line lineTemp = data.m_lineNew;
                ReferenceArray lstReferences = data.m_refArray;

                try
                {
                    // An oblique line is snapped to its dominant world axis through the same
                    // origin, with ties going to X then Y. Example: (0.8,0.6,0) becomes (1,0,0).
                    if (!lineTemp.Direction.IsParallelTo(XYZ.BasisX) &&
                        !lineTemp.Direction.IsParallelTo(XYZ.BasisY) &&
                        !lineTemp.Direction.IsParallelTo(XYZ.BasisZ))
                    {
                        XYZ vec = lineTemp.Direction;
                        if (Math.Abs(vec.X) >= Math.Abs(vec.Y)
                                 && Math.Abs(vec.X) >= Math.Abs(vec.Z))
                        {
                            vec = new XYZ(1, 0, 0);
                        }
                        else if (Math.Abs(vec.Y) >= Math.Abs(vec.X)
                            && Math.Abs(vec.Y) >= Math.Abs(vec.Z))
                        {
                            vec = new XYZ(0, 1, 0);
                        }
                        else
                        {
                            vec = new XYZ(0, 0, 1);
                        }
                        lineTemp = Line.CreateUnbound(lineTemp.Origin, vec);
                    }

                    // Created in the active view, inside the caller's open transaction.
                    dim = doc.Create.NewDimension(doc.ActiveView, lineTemp, lstReferences, dimType);
                }
                catch (Exception ex)
                {
                    // The first failure shows its message and stops; later entries are not tried,
                    // and dimensions already made remain.
                    HYMessageBox.Show(ex.Message);
                    return;
                }

                // Box visibility is forced on through the dimension's type, which changes that
                // type for every dimension using it.
                dimType = dim.DimensionType;
                if (dimType.GetParameter(BuiltInParameter.TEXT_BOX_VISIBILITY).AsInteger() == 0)
                {
                    dimType.GetParameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(1);
                }
                // Moves the text back to its default place after the type change.
                dim.ResetDimTextPos();

                lstReturnDim.Add(dim);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Curve CalcProjCurveOnPlane(Curve cv, Plane planePrj)
        {
            // Moves the whole curve by the vector that takes its start point onto the plane.
            // Example: line (0,0,5)-(10,0,8) moved onto z=0 shifts by (0,0,-5) to
            // (0,0,0)-(10,0,3); only the start point is sure to lie on the plane.
            XYZ ptFrom = cv.GetEndPoint(0);
            XYZ ptTo = CalcProjPointOnPlane(ptFrom, planePrj);
            XYZ vecMove = ptTo - ptFrom;
            Transform transformMove = Transform.CreateTranslation(vecMove);

            return cv.CreateTransformed(transformMove);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ CalcProjPointOnPlane(XYZ ptTest, Plane pl)
        {
            //创建反射
            Transform transformPl = Transform.CreateReflection(pl);

            //点相对于平面的反射
            XYZ ptPlResult = transformPl.OfPoint(ptTest);

            // Midpoint of the point and its reflection, the orthogonal projection, computed the
            // same way as in GetProjectPointByPlane.
            ptPlResult = (ptTest + ptPlResult) * 0.5;

            return ptPlResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSectionView(Document doc)
        {
            // True only for section, detail and elevation views; plans and every other type give
            // false. The active view is read on each call.
            bool bIs = false;

            List<ViewType> SpecialView = new List<ViewType>();
            SpecialView.Add(ViewType.Section);
            SpecialView.Add(ViewType.Detail);
            SpecialView.Add(ViewType.Elevation);

            foreach (ViewType special in SpecialView)
            {
                if (doc.ActiveView.ViewType == special)
                {
                    bIs = true;
                    break;
                }
            }

            return bIs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteRepeatElement(ref List<SectionDimData> lstElements)
        {
            // A null or empty list is left as it is.
            if (lstElements == null || lstElements.Count < 1)
            {
                return;
            }

            List<SectionDimData> lstResults = new List<SectionDimData>();

            // Entries without a location line are dropped. Each kept entry removes every later
            // entry of another element whose line IsLineOnLine reports as lying on its own;
            // entries of the same element are not compared, so all of them stay.
            for (int i = 0; i < lstElements.Count; i++)
            {
                HYLine locationLine = lstElements[i].LocationLine;

                if (locationLine == null)
                {
                    lstElements.RemoveAt(i);
                    i--;
                    continue;
                }

                lstResults.Add(lstElements[i]);

                for (int j = i + 1; j < lstElements.Count; j++)
                {
                    if (lstElements[i].Element.Id != lstElements[j].Element.Id)
                    {
                        HYLine locationLineLater = lstElements[j].LocationLine;

                        if (locationLineLater == null)
                        {
                            lstElements.RemoveAt(j);
                            j--;
                            continue;
                        }

                        if (locationLine.IsLineOnLine(locationLineLater.Line))
                        {
                            lstElements.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }
            // The list is replaced by the kept entries, in their original order.
            lstElements = lstResults;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteRepeatElementOther(ref List<Element> lstElements)
        {
            // Same pruning as DeleteRepeatElement, applied to elements with lines from
            // GetLocationLineByElement and without the same-element exemption. Elements with no
            // location curve, such as point-based ones, are dropped.
            if (lstElements == null || lstElements.Count < 1)
            {
                return;
            }

            List<Element> lstResults = new List<Element>();

            for (int i = 0; i < lstElements.Count; i++)
            {
                HYLine locationLine = GetLocationLineByElement(lstElements[i]);

                if (locationLine == null)
                {
                    lstElements.RemoveAt(i);
                    i--;
                    continue;
                }

                lstResults.Add(lstElements[i]);

                for (int j = i + 1; j < lstElements.Count; j++)
                {
                    HYLine locationLineLater = GetLocationLineByElement(lstElements[j]);

                    if (locationLineLater == null)
                    {
                        lstElements.RemoveAt(j);
                        j--;
                        continue;
                    }

                    if (locationLine.IsLineOnLine(locationLineLater.Line))
                    {
                        lstElements.RemoveAt(j);
                        j--;
                    }
                }
            }
            lstElements = lstResults;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HYLine GetLocationLineByElement(Element elem)
        {
            // Straight line between the location curve's end points, so an arc gives its chord;
            // null when the location is not a curve.
            LocationCurve locCv = elem.Location as LocationCurve;
            if (locCv == null)
            {
                return null;
            }

            HYLine hyline = new HYLine(locCv.Curve.GetHYEndPoint(0), locCv.Curve.GetHYEndPoint(1));

            return hyline;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Element> GetElemsOfComprhsivPipeline(Document doc, BuiltInCategory buildInCategory)
        {
            // Host elements of the category come from the whole document, but link instances only
            // from the active view. Elements of each link document are added as they are in that
            // document, with no link transform applied, and a link placed twice adds its elements
            // twice.
            List<Element> lstElemsRes = new List<Element>();
            List<Element> lstLinks = new List<Element>();
            List<Element> lstElemsNew = new List<Element>();
            lstLinks = new FilteredElementCollector(doc, doc.ActiveView.Id)
            .OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType().ToElements().ToList<Element>();

            FilteredElementCollector col = new FilteredElementCollector(doc);
            lstElemsNew = col.OfCategory(buildInCategory).WhereElementIsNotElementType().ToElements().ToList<Element>();
            lstElemsRes.AddRange(lstElemsNew);

            if (lstLinks.Count > 0)
            {
                List<Element> lstElemLink = new List<Element>();
                foreach (Element elemLink in lstLinks)
                {
                    lstElemLink.Clear();
                    // An unloaded link returns a null document and is skipped.
                    if ((elemLink as RevitLinkInstance).GetLinkDocument() == null) continue;
                    FilteredElementCollector fec = new FilteredElementCollector((elemLink as RevitLinkInstance).GetLinkDocument());
                    lstElemLink = fec.OfCategory(buildInCategory).WhereElementIsNotElementType().ToElements().ToList<Element>();
                    lstElemsRes.AddRange(lstElemLink);
                }
            }

            return lstElemsRes;
        }

        /// <summary>
        /// 功能描述:处理类型为电梯
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="elements">初始数据元素列表</param>
        /// <returns>处理结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Element> CopeWithElevator(Document doc, ref List<Element> elements)
        {
            // Moves every element IsSpecialType accepts from elements into the returned list,
            // keeping order; the i-- after RemoveAt keeps the loop on the element that slid into
            // place. Example: [A, B, C] with B special returns [B] and leaves [A, C].
            List<Element> lstElevator = new List<Element>();

            for (int i = 0; i < elements.Count; i++)
            {
                Element elem = elements[i];
                if (IsSpecialType(doc, elem))
                {
                    lstElevator.Add(elem);
                    elements.RemoveAt(i);
                    i--;
                }
            }

            return lstElevator;
        }

        /// <summary>
        /// 功能描述:判断是否为特殊类型(楼层、电梯、楼梯)
        /// </summary>
        /// <param name="doc">当前文档</param>
        /// <param name="elem">初始数据元素列表</param>
        /// <returns>处理结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSpecialType(Document doc, Element elem)
        {
            try
            {
                XYZ vecLocationCurve = XYZ.BasisX;

                Grid grid = elem as Grid;

                // Anything other than pipes, ducts, trays, floors, walls, grids, levels, framing,
                // columns and generic models is not special.
                if (!(elem is Pipe)
                    && !(elem is Duct)
                    && !(elem is CableTray)
                    && !(elem is Floor)
                    && !(elem is Wall)
                    && !(elem is Grid)
                    && !(elem is Level)
                    && elem.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralFraming
                    && elem.Category.Id.IntegerValue != (int)BuiltInCategory.OST_StructuralColumns
                    && elem.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Columns
                    && elem.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel)
                {
                    return false;
                }

                // Floors are special only in views whose direction is along Z; walls are special
                // in every view.
                if (elem is Floor)
                {
                    if (doc.ActiveView.ViewDirection.IsParallelTo(XYZ.BasisZ))
                    {
                        return true;
                    }
                    return false;
                }

                if (elem is Wall)
                {
                    return true;
                }

                // Grids use their end-to-end vector, and a curved grid is not special.
                if (grid != null)
                {
                    Line viewLine = grid.Curve as Line;
                    if (viewLine == null)
                    {
                        return false;
                    }
                    vecLocationCurve = viewLine.GetEndPoint(0) - viewLine.GetEndPoint(1);
                }
                else if (elem is Level)
                {
                    Level level = elem as Level;
                    Curve viewLine = null;

                    // A hidden level is not special. A level with no box in the view reaches the
                    // Direction read with a null line and ends in the catch, which also gives
                    // false.
                    if (level.IsHidden(doc.ActiveView))
                    {
                        return false;
                    }
                    if (doc.ActiveView != null)
                    {
                        BoundingBoxXYZ bBox = level.get_BoundingBox(doc.ActiveView);
                        if (bBox != null)
                        {
                            XYZ max = bBox.Max;
                            XYZ min = bBox.Min;
                            viewLine = Line.CreateBound(new XYZ(max.X, max.Y, level.Elevation), new XYZ(min.X, min.Y, level.Elevation));
                        }
                    }

                    vecLocationCurve = (viewLine as Line).Direction;
                }
                else if (elem.Location is LocationPoint)
                {
                    // Point-based columns are special in every view. Other point-based elements
                    // keep the default X vector for the test below.
                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns
                    || elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                    {
                        return true;
                    }
                }
                else
                {
                    vecLocationCurve = ((elem.Location as LocationCurve).Curve.GetEndPoint(0))
                        - ((elem.Location as LocationCurve).Curve.GetEndPoint(1));

                }

                // Special when the direction lies within 0.1 rad of the view direction in either
                // sense, meaning the element is seen end-on. Example: with view direction (0,0,1),
                // a pipe from (0,0,0) to (0,0,10) gives (0,0,-10), whose angle is pi, so the
                // second test passes.
                if (Math.Abs(vecLocationCurve.Normalize().AngleTo(doc.ActiveView.ViewDirection)) <= 0.1
                    || Math.Abs(vecLocationCurve.Normalize().AngleTo(doc.ActiveView.ViewDirection) - Math.PI) <= 0.1)
                {
                    return true;
                }
            }
            catch
            {

            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SketchPlane CreateSketchPlaneByView(Document doc)
        {
            // Opens its own transaction, so it cannot run inside another one. It sets the active
            // view's sketch plane to a new plane through the view origin, across the view
            // direction.
            Transaction transaction = new Transaction(doc, "水平平面");
            transaction.Start();
            Plane walPlane = WelviVio.Revit.UnifiedModified.CreatePlane(doc.ActiveView.ViewDirection, doc.ActiveView.Origin); //创建工作平面

            SketchPlane skp = WelviVio.Revit.RevitDocumentExtension.CreatHYSketchPlane(doc, walPlane);

            doc.ActiveView.SketchPlane = skp;
            transaction.Commit();

            return skp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<ViewType> AllowableViewType()
        {
            // Five view types: the two plan types, elevation, section and engineering plan. Unlike
            // IsSectionView, this list includes plans and leaves out detail views.
            return new List<ViewType>()
            {
                ViewType.FloorPlan,
                ViewType.CeilingPlan,
                ViewType.Elevation,
                ViewType.Section,
                ViewType.EngineeringPlan
            };
        }

        /// <summary>
        /// 记录线构件与其相关尺寸标注的对应关系
        /// </summary>
        /// <param name="dimStyle">各个线构件及相应的尺寸</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setDimTextStyle(Dictionary<Element, IList<int>> dimStyle)
        {
            if (dimStyle == null || dimStyle.Count <= 0)
            {
                // A null or empty map stores nothing.
                return;
            }

            Curve curElement = null;
            string strMidPt = string.Empty;
            string strJson = string.Empty;
            string strjsonOut = string.Empty;
            IList<int> dimIds = null;

            // Each line element gets a one-entry map stored on it through
            // SectionDimBuilder.StoreStringMap.
            foreach (Element lineEle in dimStyle.Keys)
            {
                IDictionary<string, string> dictrs = new Dictionary<string, string>();
                // Grids give their Curve, and every other element its location curve.
                if (lineEle is Grid)
                {
                    curElement = (lineEle as Grid).Curve;
                }
                else
                {
                    curElement = (lineEle.Location as LocationCurve).Curve;
                }

                XYZ midPt = (curElement.GetEndPoint(0) + curElement.GetEndPoint(1)) * 0.5;
                dimIds = dimStyle[lineEle];

                // The value is the dimension ids joined with a fixed separator; the key is the
                // element id, [] and the formatted midpoint. Example: element 42 with dimension
                // ids 7 and 9 gives key 42[] followed by FormatXYZ of the midpoint, and value 7,
                // separator, 9.
                strjsonOut = string.Join("@h8%n9)", dimIds);
                strMidPt = SectionDimBuilder.FormatXYZ(midPt);
                strJson = string.Format("{0}[]{1}", lineEle.Id.IntegerValue.ToString(), strMidPt);
                dictrs.Add(strJson, strjsonOut);

                SectionDimBuilder.StoreStringMap(lineEle, dictrs, true);
            }
        }

        /// <summary>
        /// 获取尺寸标注名称，在项目样板中没有，则创建一个
        /// </summary>
        /// <param name="doc">需要查询的文档</param>
        /// <param name="strLabel">类型名称</param>
        /// <param name="strMark">程序员确定的唯一标识符</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DimensionType CreateDimensionType(Document doc, string strLabel, string strMark)
        {
            // Uses the first type in the document named exactly strLabel; otherwise a type is
            // copied from the template, which can give null.
            DimensionType dimType = null;

            FilteredElementCollector col = new FilteredElementCollector(doc);
            foreach (Element dim in col.OfClass(typeof(DimensionType)).ToElements())
            {
                if (dim.Name == strLabel)
                {
                    dimType = dim as DimensionType;
                    break;
                }
            }

            if (dimType == null)
            {
                dimType = CopyTypeFromTemplate(doc, typeof(DimensionType), strLabel, strMark) as DimensionType;
            }

            return dimType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Element CopyTypeFromTemplate(Document doc, Type targetType, string strLabel, string strMark)
        {
            Element elm = null;

            string strfileName = "";
            string strVersion = RevitVersion.GetVersionNumber(doc);

            // The path is Product.FamilyLocation, then the document's version number, then a fixed
            // folder and file name.
            strfileName = Path.Combine(Product.FamilyLocation, strVersion, "族文件", "标注术语定位标记.rfa");

            Document docTemplate = null;
            if (!File.Exists(strfileName))
            {
                // A missing template file returns null before anything is opened.
                return null;
            }

            // The template is opened as a separate document and closed before each of the returns
            // below.
            docTemplate = doc.Application.OpenDocumentFile(strfileName);

            Element elmTarget = null;

            FilteredElementCollector col = new FilteredElementCollector(docTemplate);
            // The first element of targetType named exactly strLabel.
            foreach (Element elem in col.OfClass(targetType).ToElements())
            {
                if (elem.Name == strLabel)
                {
                    elmTarget = elem;
                    break;
                }
            }

            Element elmTargetMark = null;
            // A blank mark skips this search; otherwise the mark is looked up among all element
            // types by exact name.
            if (strMark.Trim() != "")
            {
                FilteredElementCollector fec = new FilteredElementCollector(docTemplate);

                foreach (Element elem in fec.OfClass(typeof(ElementType)).ToElements())
                {
                    if (elem.Name == strMark)
                    {
                        elmTargetMark = elem;
                        break;
                    }
                }
            }

            // Without the labelled type there is nothing to hand back; the template is closed.
            if (elmTarget == null)
            {
                docTemplate.Close();
                return null;
            }

            if (elmTargetMark != null)
            {
                List<ElementId> lstElemIdSymbol = new List<ElementId>();
                lstElemIdSymbol.Add(elmTarget.Id);
                List<ElementId> lstElemId = new List<ElementId>();
                lstElemId.Add(elmTargetMark.Id);

                // A subtransaction, so the caller must already have a transaction open on doc. The
                // target type is copied first and its first new id is returned; the mark type is
                // copied alongside it.
                SubTransaction subTrans = new SubTransaction(doc);
                subTrans.Start();
                try
                {
                    ICollection<ElementId> elmIds = ElementTransformUtils.CopyElements(docTemplate,
                                                                lstElemIdSymbol, doc, Transform.Identity, new CopyPasteOptions());

                    ElementTransformUtils.CopyElements(docTemplate, lstElemId, doc, Transform.Identity
                        , new CopyPasteOptions());

                    subTrans.Commit();
                    if (elmIds.Count > 0)
                    {
                        elm = doc.GetElement(elmIds.ElementAt(0));
                    }
                }
                catch
                {
                    // Any copy failure rolls back and leaves elm null.
                    subTrans.RollBack();
                }
            }
            else
            {
                // Without a mark only the target type is copied, under the same rules.
                List<ElementId> lstElemId = new List<ElementId>();
                lstElemId.Add(elmTarget.Id);

                SubTransaction subTrans = new SubTransaction(doc);
                subTrans.Start();
                try
                {
                    ICollection<ElementId> elmIds = ElementTransformUtils.CopyElements(docTemplate,
                                                               lstElemId, doc, Transform.Identity, new CopyPasteOptions());
                    subTrans.Commit();
                    if (elmIds.Count > 0)
                    {
                        elm = doc.GetElement(elmIds.ElementAt(0));
                    }
                }
                catch
                {
                    subTrans.RollBack();
                }
            }

            docTemplate.Close();

            return elm;
        }
    }
}
