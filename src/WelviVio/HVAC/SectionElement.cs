/*
 * Holds one element taking part in a location dimension, together with its operator type, vertical
 * and linked flags and its marked points. All of these are set through the Set methods after
 * construction and nothing is validated, so each getter returns whatever was last set, or the
 * field default.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WelviVio.Revit;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 参与定位标注的构件
    /// </summary>
    public class SectionElement
    {
        private OperatorType m_type;
        private Element m_element;
        private bool m_isVertical;
        private bool m_isLinked;
        private List<XYZ> m_points = new List<XYZ>();

        public OperatorType GetOperatorType()
        {
            return m_type;
        }

        public Element GetElement()
        {
            return m_element;
        }

        /// <summary>
        /// 是否垂直
        /// </summary>
        public bool IsVertical()
        {
            return m_isVertical;
        }

        /// <summary>
        /// 是否为链接模型中的构件
        /// </summary>
        public bool IsLinked()
        {
            return m_isLinked;
        }

        /// <summary>
        /// 构件的定位线（轴网线或定位曲线），每次新建
        /// </summary>
        public HYLine GetLocationLine()
        {
            // Grids use Grid.Curve and every other element must carry a LocationCurve, otherwise
            // the cast gives null and .Curve throws; only the end points are kept, so an arc
            // becomes its chord.
            Curve curve = m_element is Grid ? (m_element as Grid).Curve : (m_element.Location as LocationCurve).Curve;
            return new HYLine(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        /// <summary>
        /// 标记点
        /// </summary>
        public List<XYZ> GetPoints()
        {
            return m_points;
        }

        public void SetVertical(bool isVertical)
        {
            m_isVertical = isVertical;
        }

        public void SetElement(Element element)
        {
            m_element = element;
        }

        public void SetOperatorType(OperatorType type)
        {
            m_type = type;
        }

        public void SetPoints(List<XYZ> points)
        {
            // Keeps the caller's list itself rather than a copy of it.
            m_points = points;
        }

        public void SetLinked(bool isLinked)
        {
            m_isLinked = isLinked;
        }
    }
}
