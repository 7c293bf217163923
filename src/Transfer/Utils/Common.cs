/*
 * Converts feet, Revit's internal length unit, to millimetres; 2 ft gives 609.6 mm.
 */
namespace Transfer.Utils
{
    public static class Common
    {
        /// <summary>
        /// 英尺转毫米
        /// </summary>
        public static double FeetToMM(double feet)
        {
            return feet * 304.8;
        }
    }
}
