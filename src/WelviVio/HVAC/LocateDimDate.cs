/*
 * Static font list read by FormQuickLocate's constructor; it stays null until something assigns
 * it.
 */
using System.Collections.Generic;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 快速定位的下拉框数据
    /// </summary>
    public static class LocateDimDate
    {
        public static List<string> FontFamily;
    }
}
