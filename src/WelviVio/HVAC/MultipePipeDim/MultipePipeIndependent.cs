/*
 * Places one IndependentTag per element of ListDuctOrPipe, stacked in rows that start at MarkPoint
 * and run along SecondLine's direction or the view's up direction, and draws the leader detail
 * lines for the chosen leader style. ListDuctOrPipe, MarkPoint and SecondLine must be set before
 * SetDuctsTag is called. SetDuctsTag creates elements, so it needs a transaction opened by the
 * caller. A Revit ApplicationException makes it return false, leaving whatever was already made
 * for the caller's rollback.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WelviVio.Revit;

namespace WelviVio.HVAC.MultipePipeDim
{
    /// <summary>
    /// 多管标注：每根管线一个标记，按列表顺序自MarkPoint起逐行排列，并画出保留的引线
    /// </summary>
    public class MultipePipeIndependent
    {
        private readonly Document m_doc;

        private readonly Plane m_plane;

        private readonly MultipePipeDimData m_data;

        /// <summary>
        /// 预览用的临时详图线（调用方在标注后删除）
        /// </summary>
        private readonly ElementSet m_tempCurves;

        /// <summary>
        /// 行高（英尺）
        /// </summary>
        private readonly double m_rowHeight;

        /// <summary>
        /// 第一行标记离MarkPoint的距离（行高的倍数）
        /// </summary>
        private readonly double m_firstRow;

        /// <param name="textHeight">文字行高（模型mm）</param>
        /// <param name="firstRow">第一行标记离MarkPoint的距离（行高的倍数）</param>
        public MultipePipeIndependent(Document doc, Selection selection, UIApplication uiApp, UIDocument uiDoc, Plane plane, MultipePipeDimData data, ElementSet tempCurves, double textHeight, double firstRow)
        {
            m_doc = doc;
            m_plane = plane;
            m_data = data;
            m_tempCurves = tempCurves;
            // Converts millimetres to feet: a textHeight of 609.6 gives a row height of 2 ft.
            m_rowHeight = textHeight / 304.8;
            m_firstRow = firstRow;
        }

        public List<DimData> ListDuctOrPipe { get; set; }

        /// <summary>
        /// 标记的起点（引线的终点）
        /// </summary>
        public XYZ MarkPoint { get; set; }

        /// <summary>
        /// 不带折线标注时从主引线端点到MarkPoint的引线，标记沿它的方向排列
        /// </summary>
        public HYLine SecondLine { get; set; }

        /// <summary>
        /// 画保留的引线并放置标记；有标记放不下时返回false（由调用方回滚）
        /// </summary>
        public bool SetDuctsTag(HYLine pickLine)
        {
            View view = m_doc.ActiveView;
            // Rows run along SecondLine when it has a line, otherwise along the view's up
            // direction.
            XYZ rowDirection = SecondLine != null && SecondLine.Line != null ? SecondLine.LineVector : view.UpDirection;
            try
            {
                if (m_data.LineType.Contains("不带折线标注"))
                {
                    // 预览的主引线和短引线保留下来，再接上到标记的引线
                    foreach (DetailCurve curve in m_tempCurves.OfType<DetailCurve>().ToList())
                    {
                        m_doc.Create.NewDetailCurve(view, curve.GeometryCurve.Clone());
                    }
                    if (SecondLine != null && SecondLine.Line != null)
                    {
                        m_doc.CreatHYDetailCurve(SecondLine.Line);
                    }
                }
                else
                {
                    // 引线沿拾取线从最远的管线到MarkPoint，穿过所有管线，再折向标记所在的行线
                    XYZ farthest = ListDuctOrPipe.Select(dimData => pickLine.GetProject(MultipePipeLines.GetElementPoint(dimData, MarkPoint, m_plane)))
                        .OrderBy(point => point.DistanceTo(MarkPoint)).Last();
                    HYLine leader = new HYLine(farthest, MarkPoint);
                    // When HYLine gives no line, only the row line is drawn.
                    if (leader.Line != null)
                    {
                        m_doc.CreatHYDetailCurve(leader.Line);
                    }
                    // The row line runs from MarkPoint for the length of all rows together: 3
                    // elements with a 2 ft row height give 6 ft.
                    m_doc.CreatHYDetailCurve(Line.CreateBound(MarkPoint, MarkPoint + rowDirection * m_rowHeight * ListDuctOrPipe.Count));
                }
                for (int i = 0; i < ListDuctOrPipe.Count; i++)
                {
                    // Row i sits (i + m_firstRow) row heights from MarkPoint: with m_firstRow 0.5
                    // and 2 ft rows, the tags go at 1, 3 and 5 ft.
                    XYZ point = MarkPoint + rowDirection * m_rowHeight * (i + m_firstRow);
                    // Tags are placed by category, without a leader and horizontal; list order
                    // decides each tag's row.
                    IndependentTag.Create(m_doc, view.Id, new Reference(ListDuctOrPipe[i].Element), false, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, point);
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
                // Curves and tags already created stay in the document; the false result tells the
                // caller to roll back.
                return false;
            }
            return true;
        }
    }
}
