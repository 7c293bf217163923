/*
 * Wraps a list of BaseMark objects. GetMarks returns that same list, so callers add and remove
 * marks on it directly.
 */
using System.Collections.Generic;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 成对的标记点
    /// </summary>
    public class MarkPair
    {
        private readonly List<BaseMark> m_marks = new List<BaseMark>();

        public List<BaseMark> GetMarks()
        {
            return m_marks;
        }
    }
}
