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

        public OperatorType WOLZrDwC6p()
        {
            return m_type;
        }

        public Element Y66ZBbBLii()
        {
            return m_element;
        }

        public Element GetElement()
        {
            return m_element;
        }

        /// <summary>
        /// 是否垂直
        /// </summary>
        public bool saOlEFbZVY()
        {
            return m_isVertical;
        }

        /// <summary>
        /// 是否为链接模型中的构件
        /// </summary>
        public bool dDklyuvon2()
        {
            return m_isLinked;
        }

        /// <summary>
        /// 构件的定位线（轴网线或定位曲线），每次新建
        /// </summary>
        public HYLine tukZ9OXKht()
        {
            Curve curve = m_element is Grid ? (m_element as Grid).Curve : (m_element.Location as LocationCurve).Curve;
            return new HYLine(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        /// <summary>
        /// 标记点
        /// </summary>
        public List<XYZ> wqyZzSEaPV()
        {
            return m_points;
        }

        public void mrLldmPgNS(bool isVertical)
        {
            m_isVertical = isVertical;
        }

        public void n2TZRenMN5(Element element)
        {
            m_element = element;
        }

        public void DIpZwrgA1v(OperatorType type)
        {
            m_type = type;
        }

        public void aDllVXIVx5(List<XYZ> points)
        {
            m_points = points;
        }

        public void OgTlfwNC3i(bool isLinked)
        {
            m_isLinked = isLinked;
        }
    }
}
