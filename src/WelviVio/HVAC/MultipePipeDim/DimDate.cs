/*
 * Static font and arrow-type lists for the multi-pipe settings; both stay null until something
 * assigns them.
 */
using System.Collections.Generic;

namespace WelviVio.HVAC.MultipePipeDim
{
    /// <summary>
    /// 多管标注的下拉框数据
    /// </summary>
    public static class DimDate
    {
        public static List<string> FontFamily;

        public static List<string> ArrowType;
    }
}
