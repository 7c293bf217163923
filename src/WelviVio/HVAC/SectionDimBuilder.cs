/*
 * Turns Revit elements crossed or boxed by a marking line into dimension records, and then into
 * ordered mark lists for section or plan dimensions. There are two kinds of record:
 * CollectSectionDims builds SectionDimData directly from elements, while TryAddElementMark builds
 * SectionElement entries that RemoveDuplicateElements, RemoveMatchingSectionElements,
 * GroupRelatedElements and SortByDistance can thin, group and order. The mark builders pair each
 * item with the one after it, so they expect a group already in order along the line. Points are
 * flattened by ProjectPointToPlane onto a plane chosen from the active view direction, and
 * CollectSectionDims keeps a caller-owned list of handled elements between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelviVio.Revit;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace WelviVio.HVAC
{
	/// <summary>
	/// The class has no fields and every member is static, so results depend only on the arguments
	/// and on the Revit document and active view they reach. Geometry is in Revit internal feet,
	/// while the level dictionaries and the methods ending in Mm work in millimetres.
	/// </summary>
	class SectionDimBuilder
	{
		
		#region Mark
		
        /// <summary>
        /// 是否存在可标记的构件
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static bool HasSectionSource(IList<SectionElement> group)
        {
            // A null group counts as having nothing to mark. An empty group falls through the loop
            // and also returns false.
            if (group == null)
            {
                return false;
            }
            bool isHasPlanEle = false;
            // The scan stops at the first element of a listed type. Floor is not in the list, so a
            // group made only of floors returns false, as does a group of any other unlisted type.
            foreach (var ele in group)
            {
                if (ele.GetOperatorType() == OperatorType.Grid || ele.GetOperatorType() == OperatorType.Wall
                    || ele.GetOperatorType() == OperatorType.Level || ele.GetOperatorType() == OperatorType.Pipe
                    || ele.GetOperatorType() == OperatorType.Duct || ele.GetOperatorType() == OperatorType.CableTray
                    || ele.GetOperatorType() == OperatorType.StructuralFraming || ele.GetOperatorType() == OperatorType.Column
                    || ele.GetOperatorType() == OperatorType.Hole || ele.GetOperatorType() == OperatorType.Line)
                {
                    isHasPlanEle = true;
                    break;
                }
            }
            return isHasPlanEle;
        }
        
        /// <summary>
        /// 获取类型尺寸数目最多的作为默认分组
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<SectionDimData> LongestSectionDimList(List<List<SectionDimData>> group)
        {
            //统计符合类型的数量
            int maxCount = 0;
            // The result starts as a new empty list, so an empty outer list, or one whose sublists
            // are all empty, returns an empty list rather than null.
            List<SectionDimData> returnGroupEle = new List<SectionDimData>();
            foreach (var subGourp in group)
            {
                // Strict less-than keeps the first of several equally long sublists: with counts
                // 2, 3, 3 the second sublist is returned. The sublist object itself is returned,
                // not a copy, so the caller's changes reach the original.
                if (maxCount < subGourp.Count)
                {
                    maxCount = subGourp.Count;
                    returnGroupEle = subGourp;
                }
            }
            return returnGroupEle;
        }
        
        /// <summary>
        /// Same selection as LongestSectionDimList, for SectionElement groups: the first sublist
        /// with the highest count wins, and an empty list comes back when no sublist holds
        /// anything.
        /// </summary>
        public static IList<SectionElement> LongestElementList(IList<IList<SectionElement>> group)
        {
            //统计符合类型的数量
            int maxCount = 0;
            IList<SectionElement> returnGroupEle = new List<SectionElement>();
            foreach (var subGourp in group)
            {
                if (maxCount < subGourp.Count)
                {
                    maxCount = subGourp.Count;
                    returnGroupEle = subGourp;
                }
            }
            return returnGroupEle;
        }

        /// <summary>
        /// 专做一根线上的标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <param name="pointNum"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<IList<BaseMark>> BuildMarkGroups(IList<SectionElement> group, XYZ projectingPoint, int pointNum, Document doc)
        {
            IList<IList<BaseMark>> baseMarks = new List<IList<BaseMark>>();
            // A group holding both grids and walls goes to the position-based builders, which use
            // pointNum to decide whether walls or grids are kept. Any other mix goes straight to
            // BuildMarkSegments. Both paths can return null, for a group under two items or for an
            // unhandled pointNum, so callers must check the result.
            if (HasGridAndWall(group))
            {
                baseMarks = BuildMarksByPosition(group, projectingPoint, pointNum, doc);
            }
            else
            {
                //构造每对相邻构件的标记
                baseMarks = BuildMarkSegments(group, projectingPoint, doc);
            }
            return baseMarks;
        }
        
        private static IList<IList<BaseMark>> BuildMarksByPosition(IList<SectionElement> group, XYZ projectingPoint, int pointNum, Document doc)
        {
            IList<IList<BaseMark>> baseMarks = null;
            // Each pointNum picks one filter: 0 keeps every element and drops repeated ids, 1
            // drops walls and 2 drops grids. A value outside 0 to 2 matches no case, and the
            // method returns null.
            switch (pointNum)
            {
                //最左
                case 0:
                    baseMarks = BuildMarksWithGridEnds(group, projectingPoint, doc);
                    break;
                //中心
                case 1:
                    baseMarks = BuildMarksWithoutWalls(group, projectingPoint);
                    break;
                //最右
                case 2:
                    baseMarks = BuildMarksWithoutGrids(group, projectingPoint);
                    break;
            }
            return baseMarks;
        }
        
        /// <summary>
        /// 专做一根墙上的标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<IList<BaseMark>> BuildMarksWithGridEnds(IList<SectionElement> group, XYZ projectingPoint, Document doc)
        {
            // Holds the ids already placed in tempBaseMark. One element can be reached both as the
            // next element of one pair and as the current element of the following pair, and this
            // list keeps it to a single mark.
            List<ElementId> eleIds = new List<ElementId>();
            if (group == null || group.Count < 2)
                return null;
            IList<IList<BaseMark>> baseMarks = new List<IList<BaseMark>>();
            List<BaseMark> tempBaseMark = new List<BaseMark>();
            // Walks adjacent pairs. Example with [grid A, wall B, pipe C]: at i = 0, A's marks go
            // in, then B's end mark. At i = 1, B's own marks are skipped because its id is already
            // listed, and C, which is last and neither a wall nor a grid, adds its marks. The
            // result is one list: A, B, C.
            for (int i = 0; i < group.Count - 1; i++)
            {
                SectionElement ele = group[i];
                SectionElement nextEle = group[i + 1];

                //支持当前段是轴网的情况
                IList<BaseMark> pointDatas = GetElementMarks(ele, projectingPoint, doc);
                foreach (BaseMark baseMark in pointDatas)
                {
                    if (!eleIds.Contains(baseMark.element.Id))
                    {
                        tempBaseMark.Add(baseMark);
                        eleIds.Add(baseMark.element.Id);
                    }
                }

                // A following wall or grid gets CreateEndMark with the default needL = false. For
                // a wall this puts PPoint on the face turned toward projectingPoint; a grid has no
                // width and is marked on its axis.
                if (nextEle.GetOperatorType() == OperatorType.Wall)
                {
                    BaseMark pointData = CreateEndMark(nextEle, projectingPoint);
                    if (!eleIds.Contains(pointData.element.Id))
                    {
                        tempBaseMark.Add(pointData);
                        eleIds.Add(pointData.element.Id);
                    }
                }
                else if (nextEle.GetOperatorType() == OperatorType.Grid)
                {
                    BaseMark pointData = CreateEndMark(nextEle, projectingPoint);
                    if (!eleIds.Contains(pointData.element.Id))
                    {
                        tempBaseMark.Add(pointData);
                        eleIds.Add(pointData.element.Id);
                    }
                }
                //最后一段作为下一段
                if (i == group.Count - 2 && (nextEle.GetOperatorType() != OperatorType.Wall && nextEle.GetOperatorType() != OperatorType.Grid))
                {
                    pointDatas = GetElementMarks(nextEle, projectingPoint, doc);
                    foreach (BaseMark baseMark in pointDatas)
                    {
                        if (!eleIds.Contains(baseMark.element.Id))
                        {
                            tempBaseMark.Add(baseMark);
                            eleIds.Add(baseMark.element.Id);
                        }
                    }
                }
            }
            // All marks go into one inner list, so the outer list holds one entry, or none when
            // nothing produced a mark.
            if (tempBaseMark.Count > 0)
            {
                baseMarks.Add(tempBaseMark);
            }
            return baseMarks;
        }
        
        /// <summary>
        /// 将尺寸数据包装为一组
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static List<List<SectionDimData>> WrapSectionList(List<SectionDimData> group)
        {
            //尺寸线组的集合，如果自动创建，应该默认为一组就行
            List<List<SectionDimData>> dimListSet = new List<List<SectionDimData>>();
            // Fewer than two records cannot make a dimension, so an empty outer list is returned
            // instead of null. Otherwise the input list itself becomes the single group.
            if (group == null || group.Count < 2)
            {
                return dimListSet;
            }
            dimListSet.Add(group);
            return dimListSet;
        }
        
        /// <summary>
        /// 排除墙后构造标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <returns></returns>
        private static IList<IList<BaseMark>> BuildMarksWithoutWalls(IList<SectionElement> group, XYZ projectingPoint)
        {
            // The count is checked before filtering, so the group can drop below two elements once
            // walls are removed; BuildMarkSegments then returns null.
            if (group == null || group.Count < 2)
                return null;

            // ExcludeType builds a new list and leaves the caller's group untouched.
            IList<SectionElement> newGroup = ExcludeType(group, OperatorType.Wall);

            // The document is taken from the first element of the unfiltered group, which the
            // count check guarantees exists.
            return BuildMarkSegments(newGroup, projectingPoint, group[0].GetElement().Document);
        }

        /// <summary>
        /// 排除轴网后构造标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <returns></returns>
        private static IList<IList<BaseMark>> BuildMarksWithoutGrids(IList<SectionElement> group, XYZ projectingPoint)
        {
            if (group == null || group.Count < 2)
                return null;

            // Same as BuildMarksWithoutWalls, but with grids removed. Here the document comes from
            // the first element left after filtering.
            IList<SectionElement> newGroup = ExcludeType(group, OperatorType.Grid);

            return BuildMarkSegments(newGroup, projectingPoint, newGroup[0].GetElement().Document);
        }

        private static IList<SectionElement> ExcludeType(IList<SectionElement> group, OperatorType type)
        {
            // A null group is passed back as null. Otherwise the kept elements stay in their
            // original relative order, which the pairwise builders depend on.
            if (group == null)
                return group;
            IList<SectionElement> newGroup = new List<SectionElement>();
            foreach (var ele in group)
            {
                if (ele.GetOperatorType() != type)
                {
                    newGroup.Add(ele);
                }
            }
            return newGroup;
        }

        /// <summary>
        /// 获取相邻标记构件的相关标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<IList<BaseMark>> BuildMarkSegments(IList<SectionElement> group, XYZ projectingPoint, Document doc)
        {
            // Fewer than two elements cannot form a pair, so null is returned rather than an empty
            // list.
            if (group == null || group.Count < 2)
                return null;
            IList<IList<BaseMark>> baseMarks = new List<IList<BaseMark>>();
            List<BaseMark> tempBaseMark = new List<BaseMark>();
            // Same pairwise walk as BuildMarksWithGridEnds, but with no id check, and a following
            // grid adds its full GetElementMarks instead of an end mark. With [pipe A, grid B,
            // pipe C], B's marks are added at i = 0 as the next element and again at i = 1 as the
            // current one, giving A, B, B, C.
            for (int i = 0; i < group.Count - 1; i++)
            {
                SectionElement ele = group[i];
                SectionElement nextEle = group[i + 1];

                //支持当前段是轴网的情况
                tempBaseMark.AddRange(GetElementMarks(ele, projectingPoint, doc));

                // A following wall adds only its near-face end mark here. At the next step, as the
                // current element, it also adds the mark from GetElementMarks.
                if (nextEle.GetOperatorType() == OperatorType.Wall)
                {
                    tempBaseMark.Add(CreateEndMark(nextEle, projectingPoint));
                }
                else if (nextEle.GetOperatorType() == OperatorType.Grid)
                {
                    tempBaseMark.AddRange(GetElementMarks(nextEle, projectingPoint, doc));
                }
                //最后一段作为下一段
                if (i == group.Count - 2 && (nextEle.GetOperatorType() != OperatorType.Wall && nextEle.GetOperatorType() != OperatorType.Grid))
                {
                    tempBaseMark.AddRange(GetElementMarks(nextEle, projectingPoint, doc));
                }
            }
            if (tempBaseMark.Count > 0)
            {
                baseMarks.Add(tempBaseMark);
            }
            return baseMarks;
        }
        
        /// <summary>
        /// 获取相邻标记构件的成对标记
        /// </summary>
        /// <param name="group"></param>
        /// <param name="projectingPoint"></param>
        /// <returns></returns>
        public static IList<MarkPair> BuildSectionPairs(IList<SectionElement> group, XYZ projectingPoint)
        {
            // Builds two-point pairs instead of flat lists, one pair per measured span. Fewer than
            // two elements give null.
            if (group == null || group.Count < 2)
                return null;
            IList<MarkPair> baseMarks = new List<MarkPair>();
            // Example with [duct D, pipe P]: at i = 0 the duct adds (D near face, D far face) for
            // its own width and (D far face, P axis) for the gap. At the last step P is neither a
            // duct nor a tray, so nothing more is added. Types without a branch here, such as
            // columns, beams, holes, lines and levels, add no pair when they are the current
            // element.
            for (int i = 0; i < group.Count - 1; i++)
            {
                SectionElement ele = group[i];
                SectionElement nextEle = group[i + 1];

                //当前是墙 下一个不能为墙，因为墙不能连接
                if (ele.GetOperatorType() == OperatorType.Wall && nextEle.GetOperatorType() != OperatorType.Wall)
                {
                    // A wall pair runs from the wall's far face (needL = true) to the near side of
                    // the next element, so it measures from beyond the wall's thickness.
                    MarkPair pointData = new MarkPair();
                    pointData.GetMarks().Add(CreateEndMark(ele, projectingPoint, true));
                    pointData.GetMarks().Add(CreateEndMark(nextEle, projectingPoint));
                    baseMarks.Add(pointData);
                }
                else if (ele.GetOperatorType() == OperatorType.Duct || ele.GetOperatorType() == OperatorType.CableTray)
                {
                    MarkPair pointData = new MarkPair();
                    pointData.GetMarks().Add(CreateEndMark(ele, projectingPoint));
                    // The far-face mark is built once and the same instance goes into both pairs,
                    // so changing it through one pair changes the other.
                    BaseMark tbaseMark = CreateEndMark(ele, projectingPoint, true);
                    pointData.GetMarks().Add(tbaseMark);
                    baseMarks.Add(pointData);

                    pointData = new MarkPair();
                    pointData.GetMarks().Add(tbaseMark);
                    pointData.GetMarks().Add(CreateEndMark(nextEle, projectingPoint));
                    baseMarks.Add(pointData);
                }
                else if (ele.GetOperatorType() == OperatorType.Pipe || ele.GetOperatorType() == OperatorType.Grid)
                {
                    // Pipes and grids have no width here, so a single pair runs from this axis to
                    // the near side of the next element.
                    MarkPair pointData = new MarkPair();
                    pointData.GetMarks().Add(CreateEndMark(ele, projectingPoint));
                    pointData.GetMarks().Add(CreateEndMark(nextEle, projectingPoint));
                    baseMarks.Add(pointData);
                }
                //最后一段
                if (i == group.Count - 2)
                {
                    // A trailing duct or tray is never the current element, so its own width pair
                    // is added here. Any other trailing type appears only as the second mark of
                    // the previous step's pair, if that step made one.
                    if (nextEle.GetOperatorType() == OperatorType.Duct || nextEle.GetOperatorType() == OperatorType.CableTray)
                    {
                        MarkPair pointData = new MarkPair();
                        pointData.GetMarks().Add(CreateEndMark(nextEle, projectingPoint));
                        pointData.GetMarks().Add(CreateEndMark(nextEle, projectingPoint, true));
                        baseMarks.Add(pointData);
                    }
                }
            }
            return baseMarks;
        }

        /// <summary>
        /// 构造自动两两标记
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="projectingPoint"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IList<BaseMark> GetElementMarks(SectionElement ele, XYZ projectingPoint, Document doc)
        {
            //没有元素就返回
            if (ele == null)
                return null;
            double eleHeight = 0;
            IList<BaseMark> baseMarks = new List<BaseMark>();
            BaseMark baseMark = null;
            // GetLinkDocuments may return null; in that case only the host document's levels are
            // collected.
            List<Document> docs = new List<Document>();
            docs.Add(doc);
            if (doc.GetLinkDocuments() != null)
            {
                docs.AddRange(doc.GetLinkDocuments().ToList());
            }

            //首先把文档中标高get出来
            Dictionary<string, double> dictLevel = new Dictionary<string, double>();
            // Levels from the host and from the returned linked documents all go into one
            // dictionary, so a column from either can resolve its base and top levels by name.
            foreach (Document documentItem in docs)
            {
                if (documentItem != null)
                {
                    foreach (Level item in new FilteredElementCollector(documentItem).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType().ToList())
                    {
                        // Elevations are stored in millimetres, keyed by level name. When two
                        // documents have a level of the same name, the one seen first is kept; the
                        // host is added to docs first, so its level wins.
                        if (!dictLevel.ContainsKey(item.Name))
                        {
                            dictLevel.Add(item.Name, Transfer.Utils.Common.FeetToMM(item.Elevation));
                        }
                    }
                }
            }
            //设置平面
            Plane projectPlan = null;
            // Views that look exactly along a world axis get a plane behind the model; any other
            // view gets the plane through the origin across its view direction.
            XYZ viewDirection = doc.ActiveView.ViewDirection;
            if (viewDirection.IsParallelTo(XYZ.BasisX))
            {
                projectPlan = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(-100000.0, 0.0, 0.0), XYZ.BasisX);
            }
            else if (viewDirection.IsParallelTo(XYZ.BasisY))
            {
                projectPlan = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0.0, -100000.0, 0.0), XYZ.BasisY);
            }
            else if (viewDirection.IsParallelTo(XYZ.BasisZ))
            {
                projectPlan = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0.0, 0.0, -100000.0), XYZ.BasisZ);
            }
            else
            {
                projectPlan = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(viewDirection, XYZ.Zero);
            }

            //垂直构件
            if (ele.IsVertical())
            {
                // Vertical elements get at most one mark. The loop stops after the first point
                // that yields one, and a point that fails the parameter or level checks is passed
                // over with continue. With no points, or none that pass, the returned list is
                // empty.
                foreach (XYZ p in ele.GetPoints())
                {
                    baseMark = new BaseMark();
                    // PPoint and PPointNew both start as the point's projection onto the view
                    // plane, so a vertical element is marked at a single spot.
                    baseMark.PPoint = ProjectPointToPlane(p, projectPlan);
                    baseMark.PPointNew = ProjectPointToPlane(p, projectPlan);
                    //管道的长度
                    if (ele.GetElement().Location is LocationCurve)
                    {
                        // An element with a location curve keeps that curve as its mark line.
                        // Others, such as point-placed columns, get a vertical line rebuilt below
                        // from their base and top levels.
                        baseMark.Line = new HYLine((ele.GetElement().Location as LocationCurve).Curve as Line);
                    }
                    else
                    {
                        // All four named parameters must be present before any of them is read
                        // with GetParameter; an element lacking one adds no mark.
                        IList<Parameter> parameters = ele.GetElement().GetOrderedParameters();
                        bool hasBaseLevNameParam = false;
                        bool hasBaseOffsetParam = false;
                        bool hasTopLevNameParam = false;
                        bool hasTopOffsetParam = false;
                        foreach (var item in parameters)
                        {
                            if (item.Definition.Name == StringResources.Strings.GetString(1000))
                            {
                                hasBaseLevNameParam = true;
                            }
                            if (item.Definition.Name == StringResources.Strings.GetString(1012))
                            {
                                hasTopLevNameParam = true;
                            }
                            if (item.Definition.Name == StringResources.Strings.GetString(1024))
                            {
                                hasBaseOffsetParam = true;
                            }
                            if (item.Definition.Name == StringResources.Strings.GetString(1036))
                            {
                                hasTopOffsetParam = true;
                            }
                        }
                        if (!(hasBaseLevNameParam && hasBaseOffsetParam && hasTopLevNameParam && hasTopOffsetParam))
                        {
                            continue;
                        }
                        string baseLevelName = (ele.GetElement().GetParameter(StringResources.Strings.GetString(1000)).AsValueString());
                        string topLevelName = (ele.GetElement().GetParameter(StringResources.Strings.GetString(1012)).AsValueString());
                        // Both level names must be found in the dictionary built above. A level
                        // that is in neither the host nor a returned linked document skips the
                        // element.
                        if (!dictLevel.ContainsKey(baseLevelName) || !dictLevel.ContainsKey(topLevelName))
                        {
                            continue;
                        }
                        // The level elevation (kept in millimetres) and the offset value string are
                        // added, rounded to a whole number, then divided by 304.8, the millimetres
                        // in a foot. Example: a sum of 3500 gives 3500 / 304.8 ≈ 11.48.
                        double downHeight = Math.Round(dictLevel[baseLevelName] + Convert.ToDouble(ele.GetElement().GetParameter(StringResources.Strings.GetString(1024)).AsValueString())) / 304.8;
                        double upHeight = Math.Round(dictLevel[topLevelName] + Convert.ToDouble(ele.GetElement().GetParameter(StringResources.Strings.GetString(1036)).AsValueString())) / 304.8;

                        // The vertical line stands at the element's location point, running from
                        // the base height to the top height computed above.
                        XYZ originPoint = (ele.GetElement().Location as LocationPoint).Point;
                        baseMark.Line = new HYLine(Line.CreateBound(new XYZ(originPoint.X, originPoint.Y, downHeight), new XYZ(originPoint.X, originPoint.Y, upHeight)));
                    }

                    // Element, linked flag and vertical flag are copied onto the mark, so later
                    // steps can tell linked and vertical elements apart without the
                    // SectionElement.
                    baseMark.element = ele.GetElement();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMarks.Add(baseMark);
                    break;
                }
                return baseMarks;
            }
            //把构件统一成线段 再投影判断宽度 这样方便获取标记点
            HYLine line = ele.GetLocationLine();
            //都不能带方向去计算
            line.MakeUnBound();
            // Unbinding makes GetProject return the foot of the perpendicular even when
            // projectingPoint lies beyond the element's ends, so centerPoint is the point on the
            // axis nearest projectingPoint.
            XYZ centerPoint = line.GetProject(projectingPoint);
            //垂直方向
            XYZ middlerVer = (centerPoint.Subtract(projectingPoint)).Normalize();
            switch (ele.GetOperatorType())
            {
                case OperatorType.Grid:
                case OperatorType.Pipe:
                    // Grids and pipes are marked on their axis with the unbound location line, and
                    // PPointNew is left unset for them.
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint;
                    baseMark.Line = line;
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.Duct:
                    // Example: a duct 1 ft wide whose axis is 5 ft from projectingPoint gets
                    // PPoint 4.5 ft and PPointNew 5.5 ft from it. Its mark line is the axis
                    // shifted 0.5 ft toward projectingPoint.
                    eleHeight = HYRevitTools.getDuctWidth(ele.GetElement() as Duct);
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                    baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                    baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.CableTray:
                    // Cable trays follow the duct rule, reading their width from the element's
                    // Width property.
                    eleHeight = (ele.GetElement() as CableTray).Width;
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                    baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                    baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.Wall:
                    // Wall.Width is the full wall thickness, so the two points sit on the wall's
                    // two faces.
                    eleHeight = (ele.GetElement() as Wall).Width;
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                    baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                    baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.StructuralFraming:
                    // The size text is split on the first separator found, checked in the order
                    // 'x', 'X', '*'. The 'm' characters at the ends of the second part are
                    // trimmed, and that part is parsed as a number. Example: "300x600" gives 600,
                    // and half of it offsets both points. Text containing none of the three
                    // separators produces no mark for the beam.
                    string code = (ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString());
                    string[] arrStr = null;
                    if (code.Contains('x')) arrStr = code.Split('x');
                    else if (code.Contains('X')) arrStr = code.Split('X');
                    else if (code.Contains('*')) arrStr = code.Split('*');
                    if (arrStr != null)
                    {
                        if (arrStr.Length < 2)
                        {
                            eleHeight = Convert.ToDouble(arrStr[0].Trim('m'));
                        }
                        else
                        {
                            eleHeight = Convert.ToDouble(arrStr[1].Trim('m'));
                        }

                        baseMark = new BaseMark();
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                        baseMark.element = ele.GetElement();
                        baseMark.VercialPipe = ele.IsVertical();
                        baseMark.IsLinkedElement = ele.IsLinked();
                        baseMarks.Add(baseMark);
                    }
                    break;
                case OperatorType.Column:
                    // Columns split on the same separators as beams and take the second part.
                    eleHeight =Convert.ToDouble(ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString().Split('x', 'X', '*')[1].Trim('m'));
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                    baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                    // GetPoints()[0] requires the SectionElement to hold at least one point.
                    XYZ locationPot = ele.GetPoints()[0];
                    // The mark line runs vertically from the column's first point up to z = 1, an
                    // absolute height, not a length above the point.
                    baseMark.Line = new HYLine(Line.CreateBound(locationPot, new XYZ(locationPot.X, locationPot.Y, 1)));
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.Hole:
                    Element beOpeElement = ele.GetElement();
                    string openningType = (beOpeElement.GetParameter(StringResources.Strings.GetString(1398)).AsValueString());
                    //是否是圆洞做区分
                    double holeWidth = 0;
                    // The hole width depends on whether the type text contains resource string
                    // 1410. If it does, the value of the parameter named by resource 11594 is
                    // doubled, so 150 gives 300. Otherwise the parameter named by resource 1452 is
                    // used as read.
                    if (openningType.Contains(StringResources.Strings.GetString(1410)))
                    {
                        holeWidth = Convert.ToDouble(beOpeElement.GetParameter(StringResources.Strings.GetString(11594)).AsValueString()) * 2;
                    }
                    else
                    {
                        holeWidth = Convert.ToDouble(beOpeElement.GetParameter(StringResources.Strings.GetString(1452)).AsValueString());
                    }

                    eleHeight = holeWidth;
                    baseMark = new BaseMark();
                    baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                    baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                    XYZ holeLocationPot = (ele.GetElement().Location as LocationPoint).Point;
                    // As with columns, a hole's mark line rises from its location point to z = 1.
                    baseMark.Line = new HYLine(Line.CreateBound(holeLocationPot, new XYZ(holeLocationPot.X, holeLocationPot.Y, 1)));
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
                case OperatorType.Line:
                    baseMark = new BaseMark();
                    // Model and detail lines are marked on their axis but keep their own location
                    // line, not the unbound one.
                    baseMark.PPoint = centerPoint;
                    baseMark.Line = new HYLine((ele.GetElement().Location as LocationCurve).Curve as Line);
                    baseMark.element = ele.GetElement();
                    baseMark.VercialPipe = ele.IsVertical();
                    baseMark.IsLinkedElement = ele.IsLinked();
                    baseMarks.Add(baseMark);
                    break;
            }
            // Types with no case above, such as Level and Floor, come back as an empty list.
            return baseMarks;
        }

        /// <summary>
        /// 构造自动两两标记 只针对走向构件
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="projectingPoint"></param>
        /// <param name="needL">是否取另一侧</param>
        /// <returns></returns>
        public static BaseMark CreateEndMark(SectionElement ele, XYZ projectingPoint, bool needL = false)
        {
            //没有元素就返回
            if (ele == null)
                return null;
            double eleHeight = 0;
            // Element, vertical and linked flags are filled before the switch. So a type with no
            // case (Hole, Level, Floor), or a beam whose size text has no separator, still returns
            // a non-null mark whose points and line stay unset.
            BaseMark baseMark = new BaseMark();
            baseMark.element = ele.GetElement();
            baseMark.VercialPipe = ele.IsVertical();
            baseMark.IsLinkedElement = ele.IsLinked();
            //把构件统一成线段 再投影判断宽度 这样方便获取标记点
            HYLine line = ele.GetLocationLine();
            //都不能带方向去计算
            line.MakeUnBound();
            XYZ centerPoint = line.GetProject(projectingPoint);
            //注意方向是从中心点向外的 根据里外 反方向上就会是负数
            XYZ middlerVer = (centerPoint.Subtract(projectingPoint)).Normalize();
            switch (ele.GetOperatorType())
            {
                // Grids, pipes and lines have no width, so both points sit on the axis.
                case OperatorType.Grid:
                case OperatorType.Pipe:
                case OperatorType.Line:
                    baseMark.PPoint = centerPoint;
                    baseMark.PPointNew = centerPoint;
                    baseMark.Line = line;
                    break;
                case OperatorType.Duct:
                    eleHeight = HYRevitTools.getDuctWidth(ele.GetElement() as Duct);
                    // needL = true swaps the faces: PPoint moves to the face away from
                    // projectingPoint, and the mark line shifts that way too. Example: width 2 ft
                    // with the axis 10 ft away and needL true gives PPoint at 11 ft and PPointNew
                    // at 9 ft.
                    if (needL)
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (middlerVer)), line.EndPoint.Add((eleHeight / 2) * (middlerVer)));
                    }
                    else
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    }
                    break;
                case OperatorType.CableTray:
                    eleHeight = (ele.GetElement() as CableTray).Width;
                    if (needL)
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (middlerVer)), line.EndPoint.Add((eleHeight / 2) * (middlerVer)));
                    }
                    else
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    }
                    break;
                case OperatorType.Wall:
                    eleHeight = (ele.GetElement() as Wall).Width;
                    if (needL)
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (middlerVer)), line.EndPoint.Add((eleHeight / 2) * (middlerVer)));
                    }
                    else
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    }
                    break;
                case OperatorType.StructuralFraming:
                    // Beams parse their size text exactly as in GetElementMarks. Text without 'x',
                    // 'X' or '*' leaves the mark without points.
                    string code = (ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString());
                    string[] arrStr = null;
                    if (code.Contains('x')) arrStr = code.Split('x');
                    else if (code.Contains('X')) arrStr = code.Split('X');
                    else if (code.Contains('*')) arrStr = code.Split('*');
                    if (arrStr != null)
                    {
                        if (arrStr.Length < 2)
                        {
                            eleHeight = Convert.ToDouble(arrStr[0].Trim('m'));
                        }
                        else
                        {
                            eleHeight = Convert.ToDouble(arrStr[1].Trim('m'));
                        }
                        if (needL)
                        {
                            baseMark.PPoint = centerPoint.Add((eleHeight / 2) * middlerVer);
                            baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                            baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (middlerVer)), line.EndPoint.Add((eleHeight / 2) * (middlerVer)));
                        }
                        else
                        {
                            baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                            baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                            baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                        }
                    }
                    break;
                case OperatorType.Column:
                    // Columns split on any of the three separators at once and read the second
                    // part. Example: "400*500" gives 500.
                    eleHeight = Convert.ToDouble(ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString().Split('x', 'X', '*')[1].Trim('m'));
                    if (needL)
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (middlerVer)), line.EndPoint.Add((eleHeight / 2) * (middlerVer)));
                    }
                    else
                    {
                        baseMark.PPoint = centerPoint.Add((eleHeight / 2) * (-middlerVer));
                        baseMark.PPointNew = centerPoint.Add((eleHeight / 2) * middlerVer);
                        baseMark.Line = new HYLine(line.StartPoint.Add((eleHeight / 2) * (-middlerVer)), line.EndPoint.Add((eleHeight / 2) * (-middlerVer)));
                    }
                    break;
            }
            return baseMark;
        }

        /// <summary>
        /// 判断是否同时包含轴网和墙
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static bool HasGridAndWall(IList<SectionElement> group)
        {
            // Needs at least two items.
            if (group == null || group.Count < 2)
                return false;
            bool hasGrid = false; // 是否有轴网
            bool hasWall = false; // 是否有墙
            // Both flags must be set. One grid and one wall anywhere in the group are enough,
            // whatever their order and whatever else the group holds.
            foreach (var ele in group)
            {
                if (ele.GetOperatorType() == OperatorType.Grid)
                {
                    hasGrid = true;
                }
                else if (ele.GetOperatorType() == OperatorType.Wall)
                {
                    hasWall = true;
                }
            }
            if (hasGrid && hasWall)
                return true;
            return false;

        }
        
        #endregion


        #region sup
        #region geometry

        /// <summary>
        /// 获得构件在平面上的宽度
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="doc"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static double GetElementWidth(Element ele, Document doc, Plane plane)
        {

            // Edges come from the face whose normal matches the element's own direction, which is
            // its end cross-section. Elements other than trays, ducts and pipes leave the list
            // empty, so no points are collected and 0 is returned.
            List<Curve> edgeCurves = new List<Curve>();
            XYZ elementVec = XYZ.BasisZ;
            // The direction is read from the element's location curve taken as a Line.
            elementVec = (((ele.Location as LocationCurve).Curve as Line).Direction);
            if (ele is CableTray)
            {
                edgeCurves = GetFaceEdges(ele, elementVec);
            }
            else if (ele is Duct)
            {
                edgeCurves = GetFaceEdges(ele, elementVec);
            }
            else if (ele is Pipe)
            {
                edgeCurves = GetFaceEdges(ele, elementVec);

            }
            //首先获取管道方向和左右方向
            HYLine tLine = GetProjectedLine(ele, plane, doc);
            // crossVector lies in the view plane and across the element. Projecting edge end
            // points onto rightLine therefore measures the cross-section across the element as it
            // is seen in the view.
            XYZ crossVector = tLine.LineVector.CrossProduct(doc.ActiveView.ViewDirection);

            Line rightLine = Line.CreateUnbound(tLine.StartPoint, crossVector);
            List<XYZ> pots = new List<XYZ>();
            foreach (var item in edgeCurves)
            {
                // A round cross-section returns its diameter as soon as an arc edge is met; a
                // radius of 0.25 ft returns 0.5 ft.
                if (item is Arc) return (((item as Arc).Radius) * 2);
                pots.Add(rightLine.Project(item.GetEndPoint(0)).XYZPoint);
            }

            // The width is the distance between the first and last projected points after
            // PointSort ordering. Example: a 2 ft wide duct whose corners project to offsets 0 and
            // 2 along rightLine gives 2. One point, or none, gives 0.
            pots.Sort(new PointSort());
            if (pots.Count > 1)
            {
                return pots[0].DistanceTo(pots[pots.Count - 1]);
            }
            return 0;
        }

        /// <summary>
        /// 获得墙体底部和顶部高度
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="bottomElevation"></param>
        /// <param name="topElevation"></param>
        public static void GetWallElevations(Wall ele, ref double bottomElevation, ref double topElevation)
        {
            bottomElevation = 0;
            topElevation = 0;
            // bottomElevation receives the base level's elevation plus the base offset, and
            // topElevation that value plus the user height.
            ElementId baseLevelId = ele.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
            // The base level is looked up in the wall's own document, which need not be the active
            // one.
            Level baseLevel = (ele.Document.GetElement(baseLevelId) as Level);
            double baseOffset = ele.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            double unconnectedHeight = ele.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            // Example in feet: a base level at 10, a base offset of 1 and an unconnected height of
            // 9 give a bottom of 11 and a top of 20.
            bottomElevation = baseLevel.Elevation + baseOffset;
            topElevation = bottomElevation + unconnectedHeight;
        }

        /// <summary>
        /// 求所有与标记线相关的构件标注数据
        /// </summary>
        /// <param name="document"></param>
        /// <param name="rectSelect"></param>
        /// <param name="elements"></param>
        /// <param name="start"></param>
        /// <param name="final"></param>
        /// <param name="plane"></param>
        /// <param name="form"></param>
        /// <param name="handledUniqueIds"></param>
        /// <param name="allPoint"></param>
        /// <returns></returns>
        public static List<SectionDimData> CollectSectionDims(Document document, bool rectSelect, List<Element> elements, XYZ start, XYZ final,
            Plane plane, FormQuickLocate form, ref List<string> handledUniqueIds, bool allPoint)
        {
            //返回的点集数据
            List<SectionDimData> returnIntersection = new List<SectionDimData>();
            // The marking line runs between the two picked points after projection onto the plane,
            // so every later crossing test happens in that plane.
            HYLine strLine = new HYLine(ProjectPointToPlane(start, plane), ProjectPointToPlane(final, plane));
            // heng and shu are the horizontal and vertical parts of the marking line in view
            // terms: the end point is projected onto the view's right axis and up axis through the
            // start point. A line from (0, 0) to (3, 4) in view coordinates gives (0, 0)-(3, 0)
            // and (0, 0)-(0, 4).
            XYZ pPoint = Line.CreateUnbound(strLine.StartPoint, document.ActiveView.RightDirection).Project(strLine.EndPoint).XYZPoint;
            HYLine heng = new HYLine(strLine.StartPoint, pPoint);
            pPoint = Line.CreateUnbound(strLine.StartPoint, document.ActiveView.UpDirection).Project(strLine.EndPoint).XYZPoint;
            HYLine shu = new HYLine(strLine.StartPoint, pPoint);
            // These keep the first width segments computed in this call, so later elements can
            // reuse them and several records can share one HYLine object.
            HYLine pipsNearHLine = null;
            HYLine pipsNearLLine = null;
            //对这些构件求距离
            foreach (var element in elements)
            {
                // handledUniqueIds holds the UniqueIds of elements already handled and is shared with
                // the caller. Each processed element's UniqueId is added, so calling again skips it; a
                // linked element may share a host element's id, never its UniqueId.
                if (!handledUniqueIds.Contains(element.UniqueId))
                {
                    //墙体
                    if (element is Wall)
                    {
                        Wall walli = element as Wall;
                        double bottomElevation = 0;
                        double topElevation = 0;
                        GetWallElevations(walli, ref bottomElevation, ref topElevation);
                        // A wall is represented by a vertical segment at the projection of its
                        // location start. The projected Z is overwritten by the wall's bottom and
                        // top elevations.
                        XYZ piPoint = ProjectPointToPlane(((element.Location) as LocationCurve).Curve.GetEndPoint(0), plane);
                        piPoint = new XYZ(piPoint.X, piPoint.Y, bottomElevation);
                        XYZ downPoiT = new XYZ(piPoint.X, piPoint.Y, topElevation);
                        HYLine highPipeLine = new HYLine(piPoint, downPoiT);
                        // When rdoTwoPoint is not checked, every wall is kept. When it is checked,
                        // only walls whose vertical segment the marking line crosses are kept.
                        if (!form.rdoTwoPoint.Checked || strLine.IntersectionPoint(highPipeLine.Line) != null)
                        {
                            //高度宽度
                            double heightPi = walli.Width;
                            XYZ pPointPro = (piPoint + downPoiT) / 2;
                            // The two face points sit half the wall width on either side of the
                            // segment's midpoint, along the view's right direction. Example: width
                            // 0.5 ft and midpoint (0, 0, 10), with right = +X, give (0.25, 0, 10)
                            // and (-0.25, 0, 10).
                            XYZ pPointProNew = pPointPro + document.ActiveView.RightDirection * heightPi / 2;
                            XYZ pPointProNewDown = pPointPro - document.ActiveView.RightDirection * heightPi / 2;
                            // Whichever element first sets pipsNearLLine, a wall here or a
                            // non-horizontal element in the last branch, its segment becomes the
                            // Line of every later wall. PointPro and PointProNew remain each
                            // wall's own.
                            if (pipsNearLLine == null)
                            {
                                pipsNearLLine = new HYLine(pPointProNew, pPointProNewDown);
                            }
                            SectionDimData sectionData = new SectionDimData();
                            sectionData.Element = element;
                            sectionData.Type = OperatorType.Wall;
                            sectionData.VercialPipe = false;
                            sectionData.Line = pipsNearLLine;
                            sectionData.LocationLine = highPipeLine;
                            sectionData.PointPro = pPointProNew;
                            sectionData.PointProNew = pPointProNewDown;
                            returnIntersection.Add(sectionData);
                            handledUniqueIds.Add(element.UniqueId);
                        }
                    }
                    else if (element is Floor)
                    {
                        // The face with an upward normal gives the floor's top outline. Its edge
                        // start points are projected and put in PointSort order, and the floor
                        // spans from the first point to the last.
                        List<Curve> edges = GetFaceEdges(element, XYZ.BasisZ);
                        List<XYZ> points = new List<XYZ>();
                        foreach (Curve edge in edges)
                        {
                            points.Add(ProjectPointToPlane(edge.GetEndPoint(0), plane));
                        }
                        points.Sort(new PointSort());
                        if (points.Count == 0) continue;
                        HYLine spanLine = new HYLine(points[0], points[points.Count - 1]);
                        if (!form.rdoTwoPoint.Checked || strLine.IntersectionPoint(spanLine.Line) != null)
                        {
                            if (points.Count > 0)
                            {
                                // FLOOR_HEIGHTABOVELEVEL_PARAM is read in feet, and the second
                                // point is placed that far below the span midpoint, so a value of
                                // 0.5 puts PointProNew 0.5 ft under PointPro.
                                double topPo = (element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble());
                                XYZ pPointPro = (points[0] + points[points.Count - 1]) / 2;//底位置一个点
                                XYZ pPointProTop = pPointPro - topPo * XYZ.BasisZ;
                                HYLine pipsNearHLineNew = new HYLine(points[0], points[points.Count - 1]);
                                HYLine pipsNearHLineNewMove = new HYLine(pPointPro, pPointProTop);
                                //数据
                                SectionDimData sectionData = new SectionDimData();
                                sectionData.Element = element;
                                sectionData.Line = pipsNearHLineNewMove;
                                sectionData.Type = OperatorType.Floor;
                                sectionData.LocationLine = pipsNearHLineNew;
                                sectionData.VercialPipe = true;
                                sectionData.PointPro = pPointPro;
                                sectionData.PointProNew = pPointProTop;
                                returnIntersection.Add(sectionData);
                                handledUniqueIds.Add(element.UniqueId);
                            }
                        }

                    }
                    //轴网
                    else if (element is Grid)
                    {
                        Grid zhou = element as Grid;
                        XYZ piPoint = ProjectPointToPlane(zhou.Curve.GetEndPoint(0), plane);
                        // The grid is stretched vertically through its projected start point, to
                        // 100000 / 3.048 ≈ 32808.4 ft above and below, so a marking line at any
                        // height can cross it.
                        piPoint = new XYZ(piPoint.X, piPoint.Y, 100000 / 3.048);
                        XYZ downPoiT = new XYZ(piPoint.X, piPoint.Y, -100000 / 3.048);
                        HYLine highPipeLine = new HYLine(piPoint, downPoiT);
                        XYZ intersection = strLine.IntersectionPoint(highPipeLine.Line);
                        if (!form.rdoTwoPoint.Checked || intersection != null)
                        {
                            // With no crossing, which can happen only when rdoTwoPoint is
                            // unchecked, the grid is marked at the segment's midpoint: its
                            // projected position at z = 0.
                            if (intersection == null)
                            {
                                if (form.rdoTwoPoint.Checked) continue;
                                intersection = (highPipeLine.StartPoint + highPipeLine.EndPoint) * 0.5;
                            }

                            SectionDimData sectionData = new SectionDimData();
                            sectionData.Type = OperatorType.Grid;
                            sectionData.Element = element;
                            sectionData.VercialPipe = false;
                            // The record keeps the grid's own curve as Line and the tall vertical
                            // segment as LocationLine. Both points sit on the crossing.
                            sectionData.Line = new HYLine(zhou.Curve as Line);
                            sectionData.LocationLine = highPipeLine;
                            sectionData.PointPro = intersection;
                            sectionData.PointProNew = intersection;
                            returnIntersection.Add(sectionData);
                            handledUniqueIds.Add(element.UniqueId);
                        }
                    }
                    //模型线
                    else if (element is ModelLine)
                    {
                        // Both projected ends form the location segment. In two-point mode the
                        // marking line must cross it; otherwise the segment's midpoint is used
                        // when there is no crossing.
                        Curve modelLine = (element.Location as LocationCurve).Curve as Line;
                        XYZ piPoint = ProjectPointToPlane(modelLine.GetEndPoint(0), plane);
                        XYZ downPoiT = ProjectPointToPlane(modelLine.GetEndPoint(1), plane);
                        HYLine highPipeLine = new HYLine(piPoint, downPoiT);
                        // Skipped when HYLine yields no Line for the projected pair of ends.
                        if (highPipeLine.Line == null) continue;
                        XYZ intersection = strLine.IntersectionPoint(highPipeLine.Line);
                        if (intersection == null)
                        {
                            if (form.rdoTwoPoint.Checked) continue;
                            intersection = (highPipeLine.StartPoint + highPipeLine.EndPoint) * 0.5;
                        }

                        SectionDimData sectionData = new SectionDimData();
                        sectionData.Type = OperatorType.Line;
                        sectionData.Element = element;
                        sectionData.VercialPipe = false;
                        // Line keeps the unprojected model geometry, while LocationLine is the
                        // projected segment used for the crossing test.
                        sectionData.Line = new HYLine(Line.CreateBound(modelLine.GetEndPoint(0), modelLine.GetEndPoint(1)));
                        sectionData.LocationLine = highPipeLine;
                        sectionData.PointPro = intersection;
                        sectionData.PointProNew = intersection;
                        returnIntersection.Add(sectionData);
                        handledUniqueIds.Add(element.UniqueId);
                    }
                    //详细线
                    else if (element is DetailLine)
                    {
                        // Detail lines take exactly the model-line path and are recorded with
                        // OperatorType.Line as well.
                        Curve detailCurve = (element.Location as LocationCurve).Curve as Line;
                        XYZ piPoint = ProjectPointToPlane(detailCurve.GetEndPoint(0), plane);
                        XYZ downPoiT = ProjectPointToPlane(detailCurve.GetEndPoint(1), plane);
                        HYLine highPipeLine = new HYLine(piPoint, downPoiT);
                        if (highPipeLine.Line == null) continue;
                        XYZ intersection = strLine.IntersectionPoint(highPipeLine.Line);
                        if (intersection == null)
                        {
                            if (form.rdoTwoPoint.Checked) continue;
                            intersection = (highPipeLine.StartPoint + highPipeLine.EndPoint) * 0.5;
                        }

                        SectionDimData sectionData = new SectionDimData();
                        sectionData.Type = OperatorType.Line;
                        sectionData.Element = element;
                        sectionData.VercialPipe = false;
                        sectionData.Line = new HYLine(Line.CreateBound(detailCurve.GetEndPoint(0), detailCurve.GetEndPoint(1)));
                        sectionData.LocationLine = highPipeLine;
                        sectionData.PointPro = intersection;
                        sectionData.PointProNew = intersection;
                        returnIntersection.Add(sectionData);
                        handledUniqueIds.Add(element.UniqueId);
                    }
                    //标高
                    else if (element is Level)
                    {
                        Level level = element as Level;
                        Curve x = null;
                        // A level hidden in the active view is skipped and not added to
                        // handledUniqueIds, so a later call can still take it up.
                        if (!level.IsHidden(document.ActiveView))
                        {
                            //求出标高的宽度
                            if (document.ActiveView != null)
                            {
                                // The bounding box is taken in the active view, so the level line
                                // covers the level's extent as drawn there.
                                BoundingBoxXYZ box = element.get_BoundingBox(document.ActiveView);
                                if (box != null)
                                {
                                    XYZ boxMax = box.Max;
                                    XYZ boxMin = box.Min;
                                    // The level line runs between the bounding-box corners at the
                                    // level's elevation. x stays null if the box or the active
                                    // view is missing, and the level is skipped.
                                    x = Line.CreateBound(new XYZ(boxMax.X, boxMax.Y, level.Elevation), new XYZ(boxMin.X, boxMin.Y, level.Elevation));
                                }
                            }
                            if (x == null) continue;
                            XYZ piPoint = ProjectPointToPlane(x.GetEndPoint(0), plane);
                            XYZ downPoiT = ProjectPointToPlane(x.GetEndPoint(1), plane);
                            //数据
                            HYLine highPipeLine = new HYLine(piPoint, downPoiT);
                            if (highPipeLine.Line == null) continue;
                            // The level line is crossed with the marking line. In two-point mode a
                            // miss skips the level; otherwise the line's midpoint is used.
                            XYZ intersection = strLine.IntersectionPoint(highPipeLine.Line);
                            if (intersection == null)
                            {
                                if (form.rdoTwoPoint.Checked) continue;
                                intersection = (highPipeLine.StartPoint + highPipeLine.EndPoint) * 0.5;
                            }

                            SectionDimData sectionData = new SectionDimData();
                            sectionData.Element = element;
                            sectionData.Line = highPipeLine;
                            sectionData.Type = OperatorType.Level;
                            sectionData.LocationLine = highPipeLine;
                            sectionData.VercialPipe = false;
                            sectionData.PointPro = intersection;
                            sectionData.PointProNew = intersection;
                            returnIntersection.Add(sectionData);
                            handledUniqueIds.Add(element.UniqueId);
                        }
                    }
                    else
                    {
                        //获得各种构件的线段
                        if (rectSelect)
                        {

                            // Box selection: the element's axis comes from its location curve or,
                            // for a point-placed column, from its base and top levels. Other
                            // point-placed elements leave x null.
                            Curve x = null;
                            if (element.Location is LocationCurve)
                            {
                                x = (element.Location as LocationCurve).Curve;
                            }
                            else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                            {
                                // The level dictionary is rebuilt for each column met in the loop,
                                // from the host and from the documents GetLinkDocuments returns. A
                                // name already present keeps its first elevation.
                                List<Document> docs = new List<Document>();
                                docs.Add(document);
                                if (document.GetLinkDocuments() != null)
                                {
                                    docs.AddRange(document.GetLinkDocuments().ToList());
                                }

                                //首先把文档中标高get出来
                                Dictionary<string, double> dictLevel = new Dictionary<string, double>();
                                foreach (Document documentItem in docs)
                                {
                                    if (documentItem != null)
                                    {
                                        foreach (Level item in new FilteredElementCollector(documentItem).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Levels)).WhereElementIsNotElementType().ToList())
                                        {
                                            if (!dictLevel.ContainsKey(item.Name))
                                            {
                                                dictLevel.Add(item.Name, Transfer.Utils.Common.FeetToMM(item.Elevation));
                                            }
                                        }
                                    }
                                }

                                IList<Parameter> parameters = element.GetOrderedParameters();
                                bool hasBaseLevNameParam = false;
                                bool hasBaseOffsetParam = false;
                                bool hasTopLevNameParam = false;
                                bool hasTopOffsetParam = false;
                                foreach (var item in parameters)
                                {
                                    if (item.Definition.Name == StringResources.Strings.GetString(1000))
                                    {
                                        hasBaseLevNameParam = true;
                                    }
                                    if (item.Definition.Name == StringResources.Strings.GetString(1012))
                                    {
                                        hasTopLevNameParam = true;
                                    }
                                    if (item.Definition.Name == StringResources.Strings.GetString(1024))
                                    {
                                        hasBaseOffsetParam = true;
                                    }
                                    if (item.Definition.Name == StringResources.Strings.GetString(1036))
                                    {
                                        hasTopOffsetParam = true;
                                    }
                                }
                                if (!(hasBaseLevNameParam && hasBaseOffsetParam && hasTopLevNameParam && hasTopOffsetParam))
                                {
                                    continue;
                                }
                                string baseLevelName = (element.GetParameter(StringResources.Strings.GetString(1000)).AsValueString());
                                string topLevelName = (element.GetParameter(StringResources.Strings.GetString(1012)).AsValueString());
                                if (!dictLevel.ContainsKey(baseLevelName) || !dictLevel.ContainsKey(topLevelName))
                                {
                                    continue;
                                }
                                // Same conversion as the column path in GetElementMarks: the
                                // rounded sum of elevation and offset, both in millimetres,
                                // divided by 304.8. For example, 3000 + 500 = 3500 gives ≈ 11.48.
                                double downHeight = Math.Round(dictLevel[baseLevelName] + Convert.ToDouble(element.GetParameter(StringResources.Strings.GetString(1024)).AsValueString())) / 304.8;
                                double upHeight = Math.Round(dictLevel[topLevelName] + Convert.ToDouble(element.GetParameter(StringResources.Strings.GetString(1036)).AsValueString())) / 304.8;

                                XYZ originPoint = (element.Location as LocationPoint).Point;
                                x = Line.CreateBound(new XYZ(originPoint.X, originPoint.Y, downHeight), new XYZ(originPoint.X, originPoint.Y, upHeight));
                            }
                            HYLine highPipeLine = new HYLine(x.GetEndPoint(0), x.GetEndPoint(1));

                            //根据各种构件获得其宽度
                            List<Curve> edges = new List<Curve>();
                            // The type defaults to CableTray. Elements outside the five listed
                            // kinds get no edges, so they fail the round test and produce no
                            // points, and they add no record below.
                            OperatorType type = OperatorType.CableTray;
                            if (element is CableTray)
                            {
                                // Edges come from the face whose normal matches the view
                                // direction, which is the face turned toward the viewer.
                                edges = GetFaceEdges(element, document.ActiveView.ViewDirection);
                                type = OperatorType.CableTray;
                            }
                            else if (element is Duct)
                            {
                                edges = GetFaceEdges(element, document.ActiveView.ViewDirection);
                                type = OperatorType.Duct;
                            }
                            else if (element is Pipe)
                            {
                                edges = GetFaceEdges(element, document.ActiveView.ViewDirection);
                                type = OperatorType.Pipe;
                            }
                            else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
                            {
                                edges = GetFaceEdges(element, document.ActiveView.ViewDirection);
                                type = OperatorType.Column;
                            }
                            else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                            {
                                edges = GetFaceEdges(element, document.ActiveView.ViewDirection);
                                type = OperatorType.StructuralFraming;
                            }
                            bool pipeIsCircle = false;
                            XYZ center = XYZ.Zero;
                            double arcRadius = 0;
                            //判定是否为圆形构件
                            foreach (Curve edge in edges)
                            {
                                // Only the first edge is tested. An arc there marks the element as
                                // round and supplies its centre and radius; any other curve ends
                                // the test as not round.
                                if (!(edge is Arc)) break;
                                pipeIsCircle = true;
                                Arc arc = edge as Arc;
                                center = arc.Center;
                                arcRadius = arc.Radius;
                                break;
                            }

                            //布置线与视图水平或竖直方向平行时取对应方向线
                            HYLine minPipeHighLine = strLine;
                            // When the marking line is parallel, within the 0.1 tolerance, to its
                            // horizontal or vertical part, that part replaces it as the record's
                            // Line. This gives a strictly horizontal or vertical dimension line.
                            if (heng.Line != null && strLine.IsParallel(heng.Line, 0.1))
                            {
                                minPipeHighLine = heng;
                            }
                            else if (shu.Line != null && strLine.IsParallel(shu.Line, 0.1))
                            {
                                minPipeHighLine = shu;
                            }
                            if (pipeIsCircle)
                            {
                                center = ProjectPointToPlane(center, plane);
                                // In two-point mode a round element is dropped when LessThan
                                // reports its radius below the distance from its projected centre
                                // to the marking line, meaning the line misses it. Example: radius
                                // 0.25 ft is dropped at a distance of 0.3 ft and kept at 0.2 ft. A
                                // kept round element is marked at its centre.
                                if (!(form.rdoTwoPoint.Checked && Transfer.Utils.Geometry.LessThan(arcRadius, strLine.GetDistance(center))))
                                {
                                    SectionDimData sectionData = new SectionDimData();
                                    sectionData.Element = element;
                                    sectionData.Type = type;
                                    sectionData.Line = minPipeHighLine;
                                    sectionData.LocationLine = highPipeLine;
                                    sectionData.VercialPipe = true;
                                    sectionData.PointPro = center;
                                    sectionData.PointProNew = center;
                                    returnIntersection.Add(sectionData);
                                    handledUniqueIds.Add(element.UniqueId);
                                }
                            }
                            else
                            {
                                bool isIntersection = false;
                                // A non-round element counts as crossed when any of its projected
                                // face edges meets the marking line. Edges whose projection yields
                                // no Line are skipped.
                                foreach (Curve edge in edges)
                                {
                                    HYLine newLine = new HYLine(ProjectPointToPlane(edge.GetEndPoint(0), plane), ProjectPointToPlane(edge.GetEndPoint(1), plane));
                                    if (newLine.Line == null) continue;
                                    if (strLine.IntersectionPoint(newLine.Line) != null)
                                    {
                                        isIntersection = true;
                                        break;
                                    }
                                }
                                {
                                    if (!form.rdoTwoPoint.Checked || isIntersection)
                                    {
                                        List<XYZ> originPoints = new List<XYZ>();
                                        foreach (Curve edge in edges)
                                        {
                                            // Each edge start is projected onto the marking line,
                                            // and the extremes after PointSort become the two
                                            // points. The record therefore spans the element's
                                            // extent along the marking line.
                                            XYZ originPoint = strLine.GetProject(edge.GetEndPoint(0));
                                            originPoints.Add(originPoint);
                                        }
                                        originPoints.Sort(new PointSort());

                                        if (originPoints.Count > 0)
                                        {
                                            SectionDimData sectionData = new SectionDimData();
                                            sectionData.Element = element;
                                            sectionData.Line = minPipeHighLine;
                                            sectionData.Type = type;
                                            sectionData.LocationLine = highPipeLine;
                                            sectionData.VercialPipe = true;
                                            sectionData.PointPro = originPoints[0];
                                            sectionData.PointProNew = originPoints[originPoints.Count - 1];
                                            returnIntersection.Add(sectionData);
                                            handledUniqueIds.Add(element.UniqueId);
                                        }
                                    }
                                }
                            }
                        }
                        else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                        {
                            // Without box selection, beams are marked only when they have a
                            // location curve; point-placed framing adds no record.
                            if (element.Location is LocationCurve)
                            {

                                LocationCurve location = element.Location as LocationCurve;
                                double height = 0;
                                double heightFF = 0;
                                XYZ hfWz = new XYZ(0, 0, 0);
                                XYZ fPos = new XYZ(0, 0, 0);
                                // STRUCTURAL_ELEVATION_AT_BOTTOM, when present and non-zero, lifts
                                // both beam ends by that value along Z before projection.
                                Parameter paramBeamHeight = element.get_Parameter(BuiltInParameter.STRUCTURAL_ELEVATION_AT_BOTTOM);
                                if (paramBeamHeight != null)
                                {
                                    heightFF = paramBeamHeight.AsDouble();
                                }
                                if (heightFF != 0)
                                {
                                    fPos = new XYZ(0, 0, heightFF);
                                }


                                XYZ addVector = (location.Curve as Line).Direction.Normalize();
                                addVector = new XYZ(addVector.X, addVector.Y, 0);//排除z方向的影响
                                // dirMove is the beam's horizontal direction turned 1.5π about Z,
                                // a quarter turn clockwise seen from above: direction (1, 0, 0)
                                // gives (0, -1, 0). When the STRUCTURAL_BEND_DIR_ANGLE value is
                                // non-zero, it scales this vector into the sideways offset hfWz.
                                XYZ dirMove = Transform.CreateRotation(XYZ.BasisZ, Math.PI * 1.5).OfVector(addVector);
                                Parameter paramPiY =element.get_Parameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                                if (paramPiY != null)
                                {
                                    height = paramPiY.AsDouble();
                                }
                                if (height != 0)
                                {
                                    hfWz = height * dirMove;
                                }
                                XYZ piPoint = null;
                                XYZ downPoiT = null;
                                HYLine highPipeLine = null;
                                XYZ dirForCal = null;
                                //不平行于视图时
                                if (!plane.Normal.IsParallelTo((location.Curve as Line).Direction))
                                {
                                    // A beam not seen end-on is projected with both offsets, and
                                    // it is skipped if its ends then coincide. A beam seen end-on
                                    // keeps its raw ends, without offsets or projection.
                                    piPoint = ProjectPointToPlane(location.Curve.GetHYEndPoint(0) + hfWz + fPos, plane);
                                    downPoiT = ProjectPointToPlane(location.Curve.GetHYEndPoint(1) + hfWz + fPos, plane);
                                    if (piPoint.IsAlmostEqualTo(downPoiT)) continue;
                                    highPipeLine = new HYLine(piPoint, downPoiT);
                                    dirForCal = piPoint.Subtract(downPoiT);
                                }
                                //平行于视图时
                                else
                                {
                                    piPoint = location.Curve.GetHYEndPoint(0);
                                    downPoiT = location.Curve.GetHYEndPoint(1);
                                    highPipeLine = new HYLine(piPoint, downPoiT);
                                    dirForCal = piPoint.Subtract(downPoiT);
                                }

                                // lineCenter is the midpoint of the ends chosen above, shifted or
                                // raw. It is the reference for both the height measurement and
                                // PointPro.
                                XYZ lineCenter = (piPoint + downPoiT) / 2;
                                if (!form.rdoTwoPoint.Checked || strLine.IntersectionPoint(highPipeLine.Line) != null)
                                {
                                    double height1 = 0;

                                    // Height is measured only for beams running along X or Y. The
                                    // element's bounding-box corners in the active view are
                                    // flattened to z = 0 and projected onto the plane through the
                                    // beam's midpoint, across its length, and their distance is
                                    // taken. For other directions height1 stays 0 and both points
                                    // coincide at the midpoint.
                                    if (dirForCal.IsParallelTo(XYZ.BasisX) || dirForCal.IsParallelTo(XYZ.BasisY))
                                    {
                                        BoundingBoxXYZ box1 = element.get_BoundingBox(document.ActiveView);
                                        XYZ boxMax1 = new XYZ(box1.Max.X, box1.Max.Y, 0);
                                        XYZ boxMin1 = new XYZ(box1.Min.X, box1.Min.Y, 0);
                                        Plane planeForXY = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(dirForCal, lineCenter);

                                        XYZ boxMaxLeft1 = GetReflectedMidpoint(boxMax1, planeForXY);
                                        XYZ boxMinRight1 = GetReflectedMidpoint(boxMin1, planeForXY);
                                        height1 = boxMaxLeft1.DistanceTo(boxMinRight1);
                                    }

                                    // The second point goes twice height1 below the midpoint, so
                                    // height1 = 0.5 ft puts it 1 ft down.
                                    XYZ pPointProDown = lineCenter - height1 * 2 * XYZ.BasisZ;
                                    HYLine frameHeightLine = new HYLine(lineCenter, pPointProDown);
                                    HYLine pipsNearHLineFinal = new HYLine(piPoint, downPoiT);
                                    SectionDimData sectionData = new SectionDimData();
                                    sectionData.Element = element;
                                    sectionData.Line = frameHeightLine;
                                    sectionData.Type = OperatorType.StructuralFraming;
                                    sectionData.LocationLine = pipsNearHLineFinal;
                                    sectionData.VercialPipe = true;
                                    sectionData.PointPro = lineCenter;
                                    sectionData.PointProNew = pPointProDown;
                                    returnIntersection.Add(sectionData);
                                    handledUniqueIds.Add(element.UniqueId);
                                }
                            }
                        }
                        else
                        {
                            // The remaining elements outside box selection use their projected
                            // location line. GetProjectedLine maps linked elements into host
                            // coordinates first.
                            HYLine x = GetProjectedLine(element, plane, document);
                            if (allPoint)
                            {
                                // With allPoint, both lines are rebuilt as bound lines. strLine
                                // itself is reassigned, so every later element in this call is
                                // tested against the bound version too.
                                x = new HYLine(Line.CreateBound(x.StartPoint, x.EndPoint));
                                strLine = new HYLine(Line.CreateBound(strLine.StartPoint, strLine.EndPoint));

                            }
                            //求出相关的交点
                            XYZ intersection = strLine.IntersectionPoint(x.Line);
                            if (!form.rdoTwoPoint.Checked || intersection != null)
                            {
                                //没有交点时取中点
                                if (intersection == null)
                                {
                                    // Without a crossing, which happens only outside two-point
                                    // mode, the midpoint of the projected line is used.
                                    XYZ origin = x.Line.GetEndPoint(0);
                                    XYZ end = x.Line.GetEndPoint(1);
                                    intersection = (origin + end) / 2;
                                }
                                // The width of the element's end cross-section places the two
                                // points half a width on either side of the crossing, across the
                                // element in the view plane. Example: a width of 0.8 ft puts them
                                // 0.4 ft each way.
                                double elementWidth = GetElementWidth(element, document, plane);
                                XYZ directionVer = x.Line.Direction.CrossProduct(document.ActiveView.ViewDirection).Normalize();
                                XYZ pPointPro = intersection + directionVer * elementWidth / 2;
                                XYZ pPointProDown = intersection - directionVer * elementWidth / 2;

                                HYLine newHeight = new HYLine(pPointPro, pPointProDown);
                                // An element parallel to the view's right direction stores its
                                // width segment in pipsNearHLine when that is still empty. Other
                                // elements store it in pipsNearLLine, which a wall met later in
                                // this call takes as its Line if no wall set it first.
                                if (x.IsParallel(Line.CreateBound(intersection, intersection + document.ActiveView.RightDirection), 0.0001))
                                {
                                    if (pipsNearHLine == null)
                                    {
                                        pipsNearHLine = newHeight;
                                    }
                                    else
                                    {
                                        newHeight = pipsNearHLine;
                                    }
                                }
                                else if (pipsNearLLine == null)
                                {
                                    pipsNearLLine = newHeight;
                                }
                                else
                                {
                                    newHeight = pipsNearLLine;
                                }
                                // Pipes, ducts and trays get their own type; anything else
                                // reaching this branch is recorded as CableTray.
                                OperatorType type = OperatorType.CableTray;
                                if (element is CableTray)
                                {
                                    type = OperatorType.CableTray;
                                }
                                else if (element is Duct)
                                {
                                    type = OperatorType.Duct;
                                }
                                else if (element is Pipe)
                                {
                                    type = OperatorType.Pipe;
                                }
                                //这里存储数据
                                if (element is Pipe)
                                {
                                    // A pipe is recorded at the crossing on its axis, with both
                                    // points equal. Ducts, trays and other elements keep the two
                                    // width points.
                                    SectionDimData sectionData = new SectionDimData();
                                    sectionData.Element = element;
                                    sectionData.VercialPipe = false;
                                    sectionData.Line = x;
                                    sectionData.LocationLine = x;
                                    sectionData.PointPro = intersection;
                                    sectionData.PointProNew = intersection;
                                    sectionData.Type = type;
                                    returnIntersection.Add(sectionData);
                                    handledUniqueIds.Add(element.UniqueId);
                                }
                                else
                                {
                                    SectionDimData sectionData = new SectionDimData();
                                    sectionData.Element = element;
                                    sectionData.VercialPipe = false;
                                    sectionData.Line = x;
                                    sectionData.LocationLine = x;
                                    sectionData.PointPro = pPointPro;
                                    sectionData.PointProNew = pPointProDown;
                                    sectionData.Type = type;
                                    returnIntersection.Add(sectionData);
                                    handledUniqueIds.Add(element.UniqueId);
                                }
                            }
                        }
                    }
                }
            }
            return returnIntersection;
        }
        
        /// <summary>
        /// 求点在平面上的投影点：取点与其关于平面的镜像点的中点
        /// </summary>
        /// <param name="P"></param>
        /// <param name="PLane"></param>
        /// <returns></returns>
        public static XYZ GetReflectedMidpoint(XYZ P, Plane PLane)
        {
            // Reflecting P across the plane and averaging the result with P gives P's orthogonal
            // projection. Example: for the plane z = 0, P (1, 2, 3) reflects to (1, 2, -3), and
            // the midpoint is (1, 2, 0).
            Transform transform = Autodesk.Revit.DB.Transform.CreateReflection(PLane);
            XYZ PReturn = transform.OfPoint(P);
            //求出中点位置
            PReturn = (P+ PReturn) * 0.5;
            return PReturn;

        }

        /// <summary>
        /// 获取构件指定法向平面的边
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private static List<Curve> GetFaceEdges(Element ele, XYZ direction)
        {
            List<Curve> edges = new List<Curve>();
            PlanarFace targetFace = null;
            // The break leaves only the inner loop, so a later solid with a matching face replaces
            // an earlier one: the result is the first matching face of the last solid that has
            // any. The normal must point the same way as direction, within 0.1; an opposite face
            // does not match.
            foreach (Solid solid in GetElementSolids(ele))
            {
                foreach (PlanarFace face in GetPlanarFaces(solid))
                {
                    if (face.FaceNormal.Normalize().IsAlmostEqualTo(direction.Normalize(), 0.1))
                    {
                        targetFace = face;
                        break;
                    }
                }
            }
            // With no matching face an empty list is returned, and callers treat that as an
            // element without edges.
            if (targetFace == null)
            {
                return edges;
            }
            edges.AddRange(FlattenCurveLoops(targetFace.GetEdgesAsCurveLoops().ToList()));
            return edges;
        }

        /// <summary>
        /// 将曲线环展开为曲线集合
        /// </summary>
        /// <param name="loops"></param>
        /// <returns></returns>
        public static List<Curve> FlattenCurveLoops(List<CurveLoop> loops)
        {
            // Curves keep the order of the loops, then their order within each loop. Outer and
            // inner loops end up in one list.
            List<Curve> curves = new List<Curve>();
            foreach (CurveLoop loop in loops)
            {
                curves.AddRange(loop);
            }
            return curves;
        }

        /// <summary>
        /// 获取面的所有边
        /// </summary>
        /// <param name="face"></param>
        /// <returns></returns>
        public static List<Curve> GetFaceCurves(Face face)
        {
            // Same flattening as FlattenCurveLoops, but the loops are taken straight from the
            // face.
            List<Curve> curves = new List<Curve>();
            foreach (CurveLoop loop in face.GetEdgesAsCurveLoops())
            {
                foreach (Curve curve in loop)
                {
                    curves.Add(curve);
                }
            }
            return curves;
        }

        /// <summary>
        /// 获取构件的实体
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public static List<Solid> GetElementSolids(Element ele)
        {
            List<Solid> solids = new List<Solid>();
            // Default Options carry no view, so the geometry is not tied to any view.
            Options options = new Options();
            CollectSolidsRecursive(ele.get_Geometry(options), ref solids, null);
            return solids;
        }

        /// <summary>
        /// 递归收集几何中的实体
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="solids"></param>
        /// <param name="transform"></param>
        public static void CollectSolidsRecursive(GeometryElement geometry, ref List<Solid> solids, Transform transform = null)
        {
            // Solids found directly are kept as they are. A GeometryInstance is entered through
            // its SymbolGeometry with its Transform, combined with any outer transform, so nested
            // family geometry ends up in the same coordinates as top-level solids. Curves, meshes
            // and other objects are ignored.
            foreach (GeometryObject geoObject in geometry)
            {
                Solid solid = geoObject as Solid;
                if (solid != null)
                {
                    if (transform != null)
                    {
                        solid = SolidUtils.CreateTransformed(solid, transform);
                    }
                    solids.Add(solid);
                }
                else
                {
                    GeometryInstance instance = geoObject as GeometryInstance;
                    if (instance != null)
                    {
                        Transform instanceTransform = instance.Transform;
                        if (transform != null)
                        {
                            // transform.Multiply(instanceTransform) applies the inner instance
                            // transform first and the outer one second.
                            instanceTransform = transform.Multiply(instanceTransform);
                        }
                        CollectSolidsRecursive(instance.SymbolGeometry, ref solids, instanceTransform);
                    }
                }
            }
        }

        /// <summary>
        /// 获取实体的所有平面
        /// </summary>
        /// <param name="solid"></param>
        /// <returns></returns>
        public static List<PlanarFace> GetPlanarFaces(Solid solid)
        {
            List<PlanarFace> faces = new List<PlanarFace>();
            // Curved faces, such as the sides of a round pipe, are dropped. End faces are planar
            // even for round sections, which is how their arc edges can be found.
            foreach (Face face in solid.Faces)
            {
                if (face is PlanarFace)
                {
                    faces.Add(face as PlanarFace);
                }
            }
            return faces;
        }

        /// <summary>
        /// 求点在平面上的投影点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        public static XYZ ProjectPointToPlane(XYZ point, Plane plane)
        {
            // A null plane gives null. Callers that build their plane only for views that look
            // along X, Y or Z reach this with a null plane in other views and get null back.
            if (plane == null)
            {
                return null;
            }
            XYZ o = plane.Origin;
            XYZ n = plane.Normal;
            // This is the projection p − n·(n·(p − o))/|n|², written out per axis. Dividing by
            // |n|² means the normal need not be unit length. Example: origin (0, 0, 0), normal (0,
            // 0, 2) and point (1, 2, 5) give (1, 2, 0).
            double lengthSquared = n.X * n.X + n.Y * n.Y + n.Z * n.Z;
            double x = (n.X * n.Y * o.Y + n.Y * n.Y * point.X - n.X * n.Y * point.Y + n.X * n.Z * o.Z + n.Z * n.Z * point.X - n.X * n.Z * point.Z + n.X * n.X * o.X) / lengthSquared;
            double y = (n.Y * n.Z * o.Z + n.Z * n.Z * point.Y - n.Y * n.Z * point.Z + n.Y * n.X * o.X + n.X * n.X * point.Y - n.X * n.Y * point.X + n.Y * n.Y * o.Y) / lengthSquared;
            double z = (n.X * o.X * n.Z + n.X * n.X * point.Z - n.X * point.X * n.Z + n.Y * o.Y * n.Z + n.Y * n.Y * point.Z - n.Y * point.Y * n.Z + n.Z * n.Z * o.Z) / lengthSquared;
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// 按平行关系对尺寸数据分组
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static List<List<SectionDimData>> GroupParallelSectionDims(List<SectionDimData> datas)
        {
            List<List<SectionDimData>> groups = new List<List<SectionDimData>>();
            List<SectionDimData> usedDatas = new List<SectionDimData>();
            // Greedy grouping: each record not yet used starts a group and pulls in every later
            // non-vertical record whose Line is parallel to its own within 0.0001. A vertical
            // record is never pulled in, so each one heads its own group.
            for (int i = 0; i < datas.Count; i++)
            {
                if (usedDatas.Contains(datas[i]))
                    continue;
                List<SectionDimData> group = new List<SectionDimData>();
                group.Add(datas[i]);
                usedDatas.Add(datas[i]);
                for (int j = i + 1; j < datas.Count; j++)
                {
                    if (!datas[j].VercialPipe && datas[i].Line.IsParallel(datas[j].Line.Line, 0.0001))
                    {
                        group.Add(datas[j]);
                        usedDatas.Add(datas[j]);
                    }
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// 将垂直构件归为一组，水平构件按平行关系分组
        /// </summary>
        /// <param name="eles"></param>
        /// <returns></returns>
        public static IList<IList<SectionElement>> GroupRelatedElements(IList<SectionElement> eles)
        {
            IList<IList<SectionElement>> groups = new List<IList<SectionElement>>();
            IList<SectionElement> usedEles = new List<SectionElement>();
            // The first vertical element seeds a group that takes every later vertical element, so
            // all vertical elements end up in one group. A horizontal element groups with later
            // non-vertical elements whose location lines are parallel within the given tolerance.
            for (int i = 0; i < eles.Count; i++)
            {
                if (usedEles.Contains(eles[i]))
                    continue;
                IList<SectionElement> group = new List<SectionElement>();
                group.Add(eles[i]);
                usedEles.Add(eles[i]);
                for (int j = i + 1; j < eles.Count; j++)
                {
                    if (eles[i].IsVertical())
                    {
                        if (eles[j].IsVertical())
                        {
                            group.Add(eles[j]);
                            usedEles.Add(eles[j]);
                        }
                    }
                    else if (!eles[j].IsVertical() && eles[i].GetLocationLine().IsParallel(eles[j].GetLocationLine().Line, 0.003490658503988659))
                    {
                        group.Add(eles[j]);
                        usedEles.Add(eles[j]);
                    }
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// 按到投影点的距离排序
        /// </summary>
        /// <param name="eles"></param>
        /// <param name="point"></param>
        public static void SortByDistance(IList<SectionElement> eles, XYZ point)
        {
            SectionElement temp = null;
            // In-place exchange sort by ascending distance from point to each element's location
            // line. Distances 30, 10, 20 end as 10, 20, 30. Distances are recomputed at every
            // comparison, and equal distances are not swapped.
            for (int i = 0; i < eles.Count - 1; i++)
            {
                for (int j = i + 1; j < eles.Count; j++)
                {
                    double firstDistance = GetDistanceMm(eles[i].GetLocationLine(), point);
                    double secondDistance = GetDistanceMm(eles[j].GetLocationLine(), point);
                    if (firstDistance > secondDistance)
                    {
                        temp = eles[i];
                        eles[i] = eles[j];
                        eles[j] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// 点到线的距离（毫米）
        /// </summary>
        /// <param name="line"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static double GetDistanceMm(HYLine line, XYZ point)
        {
            // The distance from point to its projection on the line, converted by FeetToMM.
            return Transfer.Utils.Common.FeetToMM(line.GetProject(point).DistanceTo(point));
        }

        /// <summary>
        /// 点到构件近侧边缘的距离（毫米）
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static double GetElementDistanceMm(SectionElement ele, XYZ point)
        {
            XYZ markPoint = null;
            double eleWidth = 0;
            XYZ centerPoint = XYZ.Zero;
            // A horizontal element is measured from the foot of the perpendicular on its unbound
            // axis. A vertical one is measured from the midpoint of its first two points, or from
            // the origin when it has fewer than two.
            if (!ele.IsVertical())
            {
                HYLine line = ele.GetLocationLine();
                line.MakeUnBound();
                centerPoint = line.GetProject(point);
            }
            else if (ele.GetPoints().Count > 1)
            {
                centerPoint = (ele.GetPoints()[0] + ele.GetPoints()[1]) / 2;
            }
            // middlerVer points from point toward the element, so subtracting half the width gives
            // the edge nearer point. Example: a wall 1 ft thick whose axis is 4 ft away gives a
            // mark 3.5 ft away, returned in millimetres.
            XYZ middlerVer = centerPoint.Subtract(point).Normalize();
            switch (ele.GetOperatorType())
            {
                case OperatorType.Wall:
                    eleWidth = (ele.GetElement() as Wall).Width;
                    markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    break;
                case OperatorType.Grid:
                    markPoint = centerPoint;
                    break;
                case OperatorType.Pipe:
                    // Pipes take their size from HYPiping.GetWeightOrDiameter. Grids have no width
                    // and are measured to their axis.
                    eleWidth = new HYPiping<Pipe>(ele.GetElement() as Pipe).GetWeightOrDiameter();
                    markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    break;
                case OperatorType.Duct:
                    eleWidth = HYRevitTools.getDuctWidth(ele.GetElement() as Duct);
                    markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    break;
                case OperatorType.CableTray:
                    eleWidth = (ele.GetElement() as CableTray).Width;
                    markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    break;
                case OperatorType.StructuralFraming:
                    // Beam size text is parsed as in GetElementMarks. Columns below read the
                    // second part only when a separator was found.
                    string code = ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString();
                    string[] arrStr = null;
                    if (code.Contains('x')) arrStr = code.Split('x');
                    else if (code.Contains('X')) arrStr = code.Split('X');
                    else if (code.Contains('*')) arrStr = code.Split('*');
                    if (arrStr != null)
                    {
                        if (arrStr.Length < 2)
                        {
                            eleWidth = Convert.ToDouble(arrStr[0].Trim('m'));
                        }
                        else
                        {
                            eleWidth = Convert.ToDouble(arrStr[1].Trim('m'));
                        }
                        markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    }
                    break;
                case OperatorType.Column:
                    string columnCode = ele.GetElement().GetParameter(StringResources.Strings.GetString(1398)).AsValueString();
                    string[] columnArr = null;
                    if (columnCode.Contains('x')) columnArr = columnCode.Split('x');
                    else if (columnCode.Contains('X')) columnArr = columnCode.Split('X');
                    else if (columnCode.Contains('*')) columnArr = columnCode.Split('*');
                    if (columnArr != null)
                    {
                        eleWidth = Convert.ToDouble(columnArr[1].Trim('m'));
                        markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    }
                    break;
                case OperatorType.Hole:
                    Element holeElement = ele.GetElement();
                    string openningType = holeElement.GetParameter(StringResources.Strings.GetString(1398)).AsValueString();
                    double holeWidth = 0;
                    if (openningType.Contains(StringResources.Strings.GetString(1410)))
                    {
                        holeWidth = Convert.ToDouble(holeElement.GetParameter(StringResources.Strings.GetString(11594)).AsValueString()) * 2;
                    }
                    else
                    {
                        holeWidth = Convert.ToDouble(holeElement.GetParameter(StringResources.Strings.GetString(1452)).AsValueString());
                    }
                    // A negative hole width leaves markPoint unset.
                    if (!(holeWidth < 0))
                    {
                        eleWidth = holeWidth;
                        markPoint = centerPoint.Add(eleWidth / 2 * (-middlerVer));
                    }
                    break;
            }
            // Any case that sets no markPoint, including types without a case here, measures to
            // the model origin instead.
            if (markPoint == null)
            {
                markPoint = new XYZ(0, 0, 0);
            }
            return Transfer.Utils.Common.FeetToMM(point.DistanceTo(markPoint));
        }
        
        #endregion

        #region other


        /// <summary>
        /// 获取构件定位线在平面上的投影线，链接模型中的构件转换到主文档坐标
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="plane"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static HYLine GetProjectedLine(Element ele, Plane plane, Document doc)
        {
            HYLine retLine = null;
            try
            {
                // The element needs a location curve. The empty catch turns any exception,
                // including one for a missing curve, into a null return.
                Curve curve = (ele.Location as LocationCurve).Curve;
                XYZ startPoint = new XYZ();
                XYZ endPoint = new XYZ();
                // For linked elements the end points are moved into the host's coordinates first,
                // then projected onto the plane like a host element's.
                if (ele.Document.IsLinked)
                {
                    LinkedDocument linkDoc = RevitUtility.GetLinkedDocument(doc, ele.UniqueId);
                    startPoint = ProjectPointToPlane(linkDoc.GetPointInLinkDocument(curve.GetEndPoint(0)), plane);
                    endPoint = ProjectPointToPlane(linkDoc.GetPointInLinkDocument(curve.GetEndPoint(1)), plane);
                }
                else
                {
                    startPoint = ProjectPointToPlane(curve.GetEndPoint(0), plane);
                    endPoint = ProjectPointToPlane(curve.GetEndPoint(1), plane);
                }
                retLine = new HYLine(startPoint, endPoint);
            }
            catch
            {

            }
            return retLine;
            }


        /// <summary>
        /// 去除投影后位置重合的构件
        /// </summary>
        /// <param name="eles"></param>
        /// <param name="doc"></param>
        public static void RemoveDuplicateElements(ref IList<SectionElement> eles, Document doc)
        {
            // rptPData keeps the projected positions of point-like elements, and rptLine the
            // projected lines of the rest. sameeles collects indices to remove at the end, so the
            // list is not changed while it is being walked.
            List<XYZ> rptPData = new List<XYZ>();
            List<Line> rptLine = new List<Line>();
            List<int> sameeles = new List<int>();
            bool isNearStoredPoint = false;
            Plane plane = null;
            XYZ viewDirection = doc.ActiveView.ViewDirection;
            // The plane is chosen as in GetElementMarks, and every branch assigns one, so it is
            // not null here.
            if (viewDirection.IsParallelTo(XYZ.BasisX))
            {
                plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(-100000.0, 0.0, 0.0), XYZ.BasisX);
            }
            else if (viewDirection.IsParallelTo(XYZ.BasisY))
            {
                plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0.0, -100000.0, 0.0), XYZ.BasisY);
            }
            else if (viewDirection.IsParallelTo(XYZ.BasisZ))
            {
                plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(new XYZ(0.0, 0.0, -100000.0), XYZ.BasisZ);
            }
            else
            {
                plane = Assist.RevitVersionFuncs.CreatePlanByNormalAndOrigin(viewDirection, XYZ.Zero);
            }
            for (int k = 0; k < eles.Count; k++)
            {
                // A point-placed element is a duplicate when its projection lies within 0.01 ft of
                // a position already kept. The first occurrence stays.
                if ((eles[k].GetElement().Location as LocationPoint) != null)
                {
                    //转投影坐标系
                    XYZ pointInView = ProjectPointToPlane((eles[k].GetElement().Location as LocationPoint).Point, plane);
                    if (rptPData.Count > 0)
                    {
                        isNearStoredPoint = false;
                        foreach (var pp in rptPData)
                        {
                            if (pp.DistanceTo(pointInView) < 0.01)
                            {
                                sameeles.Add(k);
                                isNearStoredPoint = true;
                                break;
                            }
                        }
                    }
                    if (!isNearStoredPoint)
                        rptPData.Add(pointInView);
                }
                else
                {
                    XYZ curveStart = new XYZ();
                    XYZ curveEnd = new XYZ();
                    if (eles[k].GetElement() is Grid)
                    {
                        curveStart = (eles[k].GetElement() as Grid).Curve.GetEndPoint(0);
                        curveEnd = (eles[k].GetElement() as Grid).Curve.GetEndPoint(1);
                    }
                    else
                    {
                        // Floors stay in the list and take no part in the comparison, so two
                        // floors at the same spot both remain.
                        if (eles[k].GetElement() is Floor)
                        {
                            continue;
                        }
                        curveStart = ((eles[k].GetElement().Location as LocationCurve).Curve.GetEndPoint(0));
                        curveEnd = ((eles[k].GetElement().Location as LocationCurve).Curve.GetEndPoint(1));
                    }
                    XYZ projectedStart = ProjectPointToPlane(curveStart, plane);
                    XYZ projectedEnd = ProjectPointToPlane(curveEnd, plane);
                    // A line seen end-on collapses to a point (ends within 0.0001) and is compared
                    // with the stored points. Such a line and a point-placed element at the same
                    // projected spot count as duplicates, and whichever comes later is removed.
                    if (projectedStart.DistanceTo(projectedEnd) < 0.0001)
                    {
                        if (rptPData.Count > 0)
                        {
                            isNearStoredPoint = false;
                            foreach (var pp in rptPData)
                            {
                                if (pp.DistanceTo(projectedStart) < 0.01)
                                {
                                    sameeles.Add(k);
                                    isNearStoredPoint = true;
                                    break;
                                }
                            }
                        }
                        if (isNearStoredPoint) continue;
                        rptPData.Add(projectedStart);
                    }
                    else
                    {
                        HYLine projectedLine = new HYLine(Line.CreateBound(projectedStart, projectedEnd));
                        bool isOnStoredLine = false;
                        if (rptLine.Count > 0)
                        {
                            foreach (var item in rptLine)
                            {
                                // Any other line is a duplicate when IsLineOnLine reports it lying
                                // on a line already kept. The first kept line stays.
                                if (projectedLine.IsLineOnLine(item))
                                {
                                    isOnStoredLine = true;
                                    break;
                                }
                            }
                        }
                        if (isOnStoredLine)
                        {
                            sameeles.Add(k);
                        }
                        else
                        {
                            rptLine.Add(Line.CreateBound(projectedStart, projectedEnd));
                        }
                    }
                }
            }
            if (sameeles.Count > 0)
            {
                // Indices are added in ascending order. Removing from the highest down keeps the
                // lower indices valid while items are removed.
                sameeles.Sort();
                for (int j = sameeles.Count - 1; j >= 0; j--)
                {
                    eles.RemoveAt(sameeles[j]);
                }
            }
        }

        /// <summary>
        /// 计算构件与标记线的标记点并加入集合
        /// </summary>
        /// <returns></returns>
        public static bool TryAddElementMark(ref IList<SectionElement> eles, ElemAndDoc elemAndDoc, bool isLinked, HYLine line, OperatorType operatorType,
    Document doc, FormQuickLocate form, Dictionary<string, double> dictLevelHeigt, Plane pPlane)
        {
            //垂直直线 对水平没有影响
            if (line.Line == null) return false;

            XYZ upDirection = XYZ.BasisZ;
            Element ele = elemAndDoc.elem;

            //计算宽度 有多种情况
            List<Curve> edges = new List<Curve>();
            // Edges come from the upward-facing face for trays, ducts, pipes, floors, beams and
            // columns. Other kinds get no edges, so they fail in two-point mode and are otherwise
            // added without points.
            if (ele is CableTray)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele is Duct)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele is Pipe)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele is Floor)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            else if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
            {
                edges = GetFaceEdges(ele, upDirection);
            }
            Curve x = null;
            // The axis x comes from the grid curve or the location curve. For point-placed columns
            // it comes from base and top levels resolved through dictLevelHeigt, which must hold
            // elevations in millimetres keyed by level name.
            if (ele is Grid)
            {
                x = (ele as Grid).Curve;
            }
            else if (ele.Location is LocationCurve)
            {
                x = (ele.Location as LocationCurve).Curve;
            }
            else if (ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || ele.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns)
            {
                IList<Parameter> parameters = ele.GetOrderedParameters();
                bool hasBaseLevNameParam = false;
                bool hasBaseOffsetParam = false;
                bool hasTopLevNameParam = false;
                bool hasTopOffsetParam = false;
                foreach (var item in parameters)
                {
                    if (item.Definition.Name == StringResources.Strings.GetString(1000))
                    {
                        hasBaseLevNameParam = true;
                    }
                    if (item.Definition.Name == StringResources.Strings.GetString(1012))
                    {
                        hasTopLevNameParam = true;
                    }
                    if (item.Definition.Name == StringResources.Strings.GetString(1024))
                    {
                        hasBaseOffsetParam = true;
                    }
                    if (item.Definition.Name == StringResources.Strings.GetString(1036))
                    {
                        hasTopOffsetParam = true;
                    }
                }
                if (!(hasBaseLevNameParam && hasBaseOffsetParam && hasTopLevNameParam && hasTopOffsetParam))
                {
                    return false;
                }
                string baseLevelName = (ele.GetParameter(StringResources.Strings.GetString(1000)).AsValueString());
                string topLevelName = (ele.GetParameter(StringResources.Strings.GetString(1012)).AsValueString());
                if (!dictLevelHeigt.ContainsKey(baseLevelName) || !dictLevelHeigt.ContainsKey(topLevelName))
                {
                    return false;
                }
                // The conversion matches the other column paths but uses the caller's dictionary:
                // a base level at 0 with an offset of 500 rounds to 500, which gives ≈ 1.64 ft.
                double downHeight = Math.Round(dictLevelHeigt[baseLevelName] + Convert.ToDouble(ele.GetParameter(StringResources.Strings.GetString(1024)).AsValueString())) / 304.8;
                double upHeight = Math.Round(dictLevelHeigt[topLevelName] + Convert.ToDouble(ele.GetParameter(StringResources.Strings.GetString(1036)).AsValueString())) / 304.8;

                XYZ originPoint = (ele.Location as LocationPoint).Point;
                x = Line.CreateBound(new XYZ(originPoint.X, originPoint.Y, downHeight), new XYZ(originPoint.X, originPoint.Y, upHeight));
            }
            bool isVerLine = false;//判断是否垂直
            // Floors count as vertical whatever their geometry. Any other element without an axis
            // is rejected, and it is vertical when its axis runs along Z.
            if (!(ele is Floor))
            {
                if (x == null)
                {
                    return false;
                }
                isVerLine = x.GetEndPoint(1).Subtract(x.GetEndPoint(0)).IsParallelTo(upDirection);
            }
            else
            {
                isVerLine = true;
            }

            List<Curve> newEdges = new List<Curve>();

            //如果是链接模型
            if (isLinked)
            {
                // Linked edges are moved into host coordinates with the link's transform. When
                // LinkDoc is null they are dropped, and the element is left with no edges.
                foreach (Curve c in edges)
                {
                    if (elemAndDoc.LinkDoc != null)
                    {
                        newEdges.Add(c.CreateTransformed(elemAndDoc.LinkDoc.Transform));
                    }
                }
            }
            else
            {
                newEdges.AddRange(edges);
            }


            bool pipeIsCircle = false;//判断是否为圆形构件
            XYZ center = XYZ.Zero;
            double arcRadius = 0;
            double eleHeigh = 0;
            // The loop stops at its first edge either way: it records that edge's start height,
            // then treats the element as round if the edge is an arc. With no edges, eleHeigh
            // stays 0.
            foreach (Curve edge in newEdges)
            {
                eleHeigh = edge.GetEndPoint(0).Z;
                if (!(edge is Arc))
                {
                    break;
                }
                pipeIsCircle = true;
                Arc arc = edge as Arc;
                center = arc.Center;
                arcRadius = arc.Radius;
                break;
            }
            // The marking line's original height is saved, so the point stored for a round element
            // can be put back at that height after the line is moved.
            double lineOriginZ = line.StartPoint.Z;

            //保持高度一致
            if (!line.Line.Direction.IsParallelTo(XYZ.BasisZ))
            {
                // A non-vertical marking line is moved to the element's edge height, so crossing
                // tests happen at that level. Example: a line from (0, 0, 10) to (10, 0, 10) with
                // edges at z = 12 becomes (0, 0, 12)-(10, 0, 12). If the moved ends fall within
                // 0.0001 of each other, the line becomes a 1 ft vertical segment above eleHeigh
                // instead.
                XYZ sPoint = new XYZ(line.StartPoint.X, line.StartPoint.Y, eleHeigh);
                XYZ ePoint = new XYZ(line.EndPoint.X, line.EndPoint.Y, eleHeigh);
                if (sPoint.DistanceTo(ePoint) < 0.0001)
                {
                    line = new HYLine(new XYZ(line.StartPoint.X, line.StartPoint.Y, eleHeigh),
                          new XYZ(line.EndPoint.X, line.EndPoint.Y, eleHeigh + 1));
                }
                else
                {
                    line = new HYLine(sPoint, ePoint);
                }
            }
            if (pipeIsCircle)
            {
                XYZ centerProject = line.GetProject(center);
                // In two-point mode a round element whose radius is less than its centre's
                // distance from the line is rejected. Otherwise its one point is the centre's
                // projection on the line, at the saved height.
                if (form.rdoTwoPoint.Checked)
                {
                    if (Transfer.Utils.Geometry.LessThan(arcRadius, line.GetDistance(center)))
                    {
                        return false;
                    }
                }
                List<XYZ> returnPot = new List<XYZ>();
                returnPot.Add(new XYZ(centerProject.X, centerProject.Y, lineOriginZ));
                SectionElement pipeModel = new SectionElement();
                pipeModel.SetVertical(isVerLine);
                pipeModel.SetElement(ele);
                pipeModel.SetOperatorType(operatorType);
                pipeModel.SetPoints(returnPot);
                pipeModel.SetLinked(isLinked);
                eles.Add(pipeModel);
            }
            else
            {
                bool isIntersection = false;
                foreach (Curve edge in newEdges)
                {
                    XYZ intersection = null;
                    //框选时不要求相交
                    if (form.rdoPickBox.Checked)
                    {
                        // Any non-null point counts as a crossing, so in box mode an element with
                        // at least one edge passes.
                        intersection = new XYZ();
                    }
                    else
                    {
                        intersection = line.IntersectionPoint(edge);

                    }
                    if (intersection != null)
                    {
                        isIntersection = true;
                        break;
                    }
                }
                if (form.rdoTwoPoint.Checked)
                {
                    if (!isIntersection)
                    {
                        return false;
                    }
                }
                List<XYZ> originPoints = new List<XYZ>();
                foreach (Curve edge in newEdges)
                {
                    // The stored points are the extremes, after PointSort, of the edge starts
                    // projected onto the moved line. With no edges the point list is empty, and
                    // the element is still added.
                    XYZ originPoint = line.GetProject(edge.GetEndPoint(0));
                    originPoints.Add(originPoint);
                }
                originPoints.Sort(new PointSort());

                List<XYZ> temOriginPoints = new List<XYZ>();
                if (originPoints.Count > 0)
                {
                    temOriginPoints.Add(originPoints[0]);
                    temOriginPoints.Add(originPoints[originPoints.Count - 1]);
                }

                SectionElement pipeModel = new SectionElement();
                pipeModel.SetVertical(isVerLine);
                pipeModel.SetElement(ele);
                pipeModel.SetOperatorType(operatorType);
                pipeModel.SetPoints(temOriginPoints);
                pipeModel.SetLinked(isLinked);
                eles.Add(pipeModel);
            }
            // True means one SectionElement was appended to eles; false means nothing was added.
            return true;
        }


        /// <summary>
        /// 给元素添加实体数据
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
        /// <param name="needErase"></param>
        public static void StoreStringMap(Element e, IDictionary<string, string> value, bool needErase = true)
        {
            // The schema is looked up by a fixed GUID. On first use it is built with public read
            // and write access and one string-to-string map field, and later calls reuse it.
            Schema schema = Schema.Lookup(new Guid(StringResources.Strings.GetString(11606)));
            if (schema == null)
            {

                SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(StringResources.Strings.GetString(11606)));
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.SetVendorId(StringResources.Strings.GetString(11682));
                schemaBuilder.AddMapField(StringResources.Strings.GetString(11694), typeof(string), typeof(string));
                schemaBuilder.SetSchemaName(StringResources.Strings.GetString(11718));
                schema = schemaBuilder.Finish();
            }
            Entity entity = e.GetEntity(schema);
            // An entity without a schema is replaced by a new entity for this schema.
            if (entity == null || entity.Schema == null)
            {
                entity = new Entity(schema);
            }
            Field keyField = schema.GetField(StringResources.Strings.GetString(11694));
            if (keyField != null && entity != null)
            {
                // With needErase true and existing data, the first stored value and the first new
                // value are joined with the resource separator and written under the new key.
                // Example: stored {a: "1"} and new {b: "2"} become {b: "1", separator, "2"}. The
                // caller's dictionary is changed in place.
                if (needErase)
                {
                    IDictionary<string, string> orginFieldValue = entity.Get<IDictionary<string, string>>(keyField);
                    if (orginFieldValue != null && orginFieldValue.Count > 0)
                    {
                        string orginKey = orginFieldValue.Keys.FirstOrDefault();
                        string orginValue = orginFieldValue[orginKey];
                        string valueKey = value.Keys.FirstOrDefault();
                        string valueValue = value[valueKey];
                        value[valueKey] = string.Join(StringResources.Strings.GetString(1470), new[] { orginValue, valueValue });
                    }
                }
            }
            // Set replaces the whole map, so stored keys not present in value are lost. SetEntity
            // changes the element, so an open transaction is needed.
            entity.Set(keyField, value);
            e.SetEntity(entity);
        }



        public static string FormatXYZ(XYZ orginPoint)
        {
            // Null gives an empty string. Otherwise the three coordinates, in internal feet, are
            // formatted with the resource pattern.
            if (orginPoint == null) return string.Empty;
            return string.Format(StringResources.Strings.GetString(11742), orginPoint.X, orginPoint.Y, orginPoint.Z);
        }

        /// <summary>
        /// 去除重叠、共线或被遮挡的构件
        /// </summary>
        /// <param name="group"></param>
        /// <param name="point"></param>
        /// <param name="doc"></param>
        /// <param name="pNum"></param>
        public static void RemoveMatchingSectionElements(IList<SectionElement> group, XYZ point, Document doc, int pNum)
        {
            if (group == null)
                return;
            // The per-type lists are snapshots taken before any removal, so an element removed in
            // one pass can still seed later comparisons within its own type.
            IList<SectionElement> grid = group.Where(o => o.GetOperatorType() == OperatorType.Grid).ToList();
            IList<SectionElement> pip = group.Where(o => o.GetOperatorType() == OperatorType.Pipe).ToList();
            IList<SectionElement> wall = group.Where(o => o.GetOperatorType() == OperatorType.Wall).ToList();
            IList<SectionElement> dut = group.Where(o => o.GetOperatorType() == OperatorType.Duct).ToList();
            IList<SectionElement> cableTray = group.Where(o => o.GetOperatorType() == OperatorType.CableTray).ToList();
            IList<SectionElement> struFram = group.Where(o => o.GetOperatorType() == OperatorType.StructuralFraming).ToList();
            IList<SectionElement> columns = group.Where(o => o.GetOperatorType() == OperatorType.Column).ToList();
            IList<SectionElement> holes = group.Where(o => o.GetOperatorType() == OperatorType.Hole).ToList();

            IList<SectionElement> eleHaveSamePulyLine = new List<SectionElement>();
            double width = 0;
            //共线的管道
            if (pip.Count > 1)
            {
                // For collinear elements of one type, the earlier element in the list stays and
                // each later one lying on its line is removed. Vertical pipes, ducts, trays, beams
                // and columns do not act as seeds. For ducts and trays, a vertical element is also
                // never the one removed.
                for (int i = 0; i < pip.Count; i++)
                {
                    if (pip[i].IsVertical()) continue;
                    for (int j = i + 1; j < pip.Count; j++)
                    {
                        if (pip[i].GetLocationLine().IsLineOnLine(pip[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(pip[j]))
                                eleHaveSamePulyLine.Add(pip[j]);
                        }
                    }
                }
                //去除相关元素
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的轴网
            if (grid.Count > 1)
            {
                eleHaveSamePulyLine.Clear();
                for (int i = 0; i < grid.Count; i++)
                {
                    for (int j = i + 1; j < grid.Count; j++)
                    {
                        if (grid[i].GetLocationLine().IsLineOnLine(grid[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(grid[j]))
                                eleHaveSamePulyLine.Add(grid[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的风管
            if (dut.Count > 1)
            {
                eleHaveSamePulyLine.Clear();
                for (int i = 0; i < dut.Count; i++)
                {
                    if (dut[i].IsVertical()) continue;
                    for (int j = i + 1; j < dut.Count; j++)
                    {
                        if (dut[j].IsVertical()) continue;
                        if (dut[i].GetLocationLine().IsLineOnLine(dut[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(dut[j]))
                                eleHaveSamePulyLine.Add(dut[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的墙
            if (wall.Count > 1)
            {
                eleHaveSamePulyLine.Clear();
                for (int i = 0; i < wall.Count; i++)
                {
                    for (int j = i + 1; j < wall.Count; j++)
                    {
                        if (wall[i].GetLocationLine().IsLineOnLine(wall[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(wall[j]))
                                eleHaveSamePulyLine.Add(wall[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的桥架
            if (cableTray.Count > 1)
            {
                eleHaveSamePulyLine.Clear();
                for (int i = 0; i < cableTray.Count; i++)
                {
                    if (cableTray[i].IsVertical()) continue;
                    for (int j = i + 1; j < cableTray.Count; j++)
                    {
                        if (cableTray[j].IsVertical()) continue;
                        if (cableTray[i].GetLocationLine().IsLineOnLine(cableTray[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(cableTray[j]))
                                eleHaveSamePulyLine.Add(cableTray[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的梁
            if (struFram.Count > 1)
            {
                for (int i = 0; i < struFram.Count; i++)
                {
                    if (struFram[i].IsVertical()) continue;
                    for (int j = i + 1; j < struFram.Count; j++)
                    {
                        if (struFram[i].GetLocationLine().IsLineOnLine(struFram[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(struFram[j]))
                                eleHaveSamePulyLine.Add(struFram[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的柱
            if (columns.Count > 1)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].IsVertical()) continue;
                    for (int j = i + 1; j < columns.Count; j++)
                    {
                        if (columns[i].GetLocationLine().IsLineOnLine(columns[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(columns[j]))
                                eleHaveSamePulyLine.Add(columns[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //共线的洞口
            if (holes.Count > 1)
            {
                eleHaveSamePulyLine.Clear();
                for (int i = 0; i < holes.Count; i++)
                {
                    for (int j = i + 1; j < holes.Count; j++)
                    {
                        if (holes[i].GetLocationLine().IsLineOnLine(holes[j].GetLocationLine().Line))
                        {
                            if (!eleHaveSamePulyLine.Contains(holes[j]))
                                eleHaveSamePulyLine.Add(holes[j]);
                        }
                    }
                }
                foreach (var item in eleHaveSamePulyLine)
                {
                    group.Remove(group.FirstOrDefault(o => o == item));
                }
            }
            //墙厚范围内的轴网
            if (pNum == 0)
            {
                // With pNum 0, walls remove the grids that cross their thickness. Each wall's
                // segment spans its width at the midpoint of its location line, across the wall
                // along the direction to point, and a grid whose line crosses it is dropped.
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Wall).ToList())
                {
                    width = ((item.GetElement() as Wall).Width);
                    HYLine line = item.GetLocationLine();
                    XYZ zPoint = (line.StartPoint + line.EndPoint) / 2;
                    line.MakeUnBound();
                    // Example: a wall 1 ft thick with its location midpoint at (0, 0, 0), running
                    // along X, with point at (0, -5, 0), gives middlerVer (0, 1, 0) and a segment
                    // from (0, -0.5, 0) to (0, 0.5, 0).
                    XYZ middlerVer = (line.GetProject(point).Subtract(point)).Normalize();
                    XYZ pPoint = zPoint.Add(width / 2 * (-middlerVer));
                    XYZ pPointLeft = zPoint.Add(width / 2 * (middlerVer));
                    HYLine widthLine = new HYLine(pPoint, pPointLeft);//这是界线
                    foreach (var gridItem in group.Where(o => o.GetOperatorType() == OperatorType.Grid).ToList())
                    {
                        if (widthLine.IntersectionPoint(gridItem.GetLocationLine().Line) != null)
                        {
                            group.Remove(group.FirstOrDefault(o => o.GetElement() == gridItem.GetElement()));
                        }
                    }
                }
            }
            //风管宽度范围内的构件
            foreach (var itemp in group.Where(o => o.GetOperatorType() == OperatorType.Duct).ToList())
            {
                if (itemp.IsVertical()) continue;
                width = HYRevitTools.GetDuctWidthorDiameter(itemp.GetElement() as Duct);
                HYLine line = itemp.GetLocationLine();
                XYZ zPoint = (line.StartPoint + line.EndPoint) / 2;
                line.MakeUnBound();
                XYZ middlerVer = (line.GetProject(point).Subtract(point)).Normalize();
                XYZ pPoint = zPoint.Add(width / 2 * (-middlerVer));
                XYZ pPointLeft = zPoint.Add(width / 2 * (middlerVer));
                HYLine widthLine = new HYLine(pPoint, pPointLeft);//这是界线
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Grid).ToList())
                {
                    if (widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Pipe).ToList())
                {
                    if (!item.IsVertical() && widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Duct && o.GetElement() != itemp.GetElement()).ToList())
                {
                    if (!item.IsVertical() && widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
            }
            //桥架宽度范围内的构件
            foreach (var itemp in group.Where(o => o.GetOperatorType() == OperatorType.CableTray).ToList())
            {
                // Horizontal cable trays build the same kind of segment from their Width. They
                // remove grids, horizontal pipes, horizontal ducts and other horizontal trays that
                // cross it. This pass runs after the duct pass, so it sees the group as the ducts
                // left it.
                CableTray tray = (itemp.GetElement() as CableTray);
                if (itemp.IsVertical()) continue;
                width = tray.Width;
                HYLine line = itemp.GetLocationLine();
                XYZ zPoint = (line.StartPoint + line.EndPoint) / 2;
                line.MakeUnBound();
                XYZ middlerVer = (line.GetProject(point).Subtract(point)).Normalize();
                XYZ pPoint = zPoint.Add(width / 2 * (-middlerVer));
                XYZ pPointLeft = zPoint.Add(width / 2 * (middlerVer));
                HYLine widthLine = new HYLine(pPoint, pPointLeft);//这是界线
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Grid).ToList())
                {
                    if (widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Pipe).ToList())
                {
                    if (!item.IsVertical() && widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.Duct).ToList())
                {
                    if (!item.IsVertical() && widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
                foreach (var item in group.Where(o => o.GetOperatorType() == OperatorType.CableTray && o.GetElement() != itemp.GetElement()).ToList())
                {
                    if (!item.IsVertical() && widthLine.IntersectionPoint(item.GetLocationLine().Line) != null)
                    {
                        group.Remove(group.FirstOrDefault(o => o.GetElement() == item.GetElement()));
                    }
                }
            }
        }
        #endregion
        #endregion
	}
}
