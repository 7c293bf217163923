/*
 * Resets dimension text to its default position, segment by segment for multi-segment dimensions.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class DimensionExtension
    {
        /// <summary>
        /// 尺寸文字恢复到默认位置：多段标注逐段恢复
        /// </summary>
        public static void ResetDimTextPos(this Dimension dim)
        {
            // A single-segment dimension has no segments to iterate, so the dimension itself is
            // reset.
            if (dim.NumberOfSegments > 1)
            {
                foreach (DimensionSegment segment in dim.Segments)
                {
                    segment.ResetTextPosition();
                }
            }
            else
            {
                dim.ResetTextPosition();
            }
        }
    }
}
