/*
 * Fields-only record of one dimension still to be created: its original and new line, a vertical
 * flag, a list of lines, and the references to dimension.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 待创建的尺寸数据
    /// </summary>
    public class DimDataClass
    {
        public Line m_line;
        public Line m_lineNew;
        public bool m_VercialPipe;
        public List<Line> m_lstLine;
        public ReferenceArray m_refArray;
    }
}
