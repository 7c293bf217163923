/*
 * Adds a by-name GetParameter to Element over LookupParameter, which gives null when no parameter
 * has that name.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class ElementExtension
    {
        /// <summary>
        /// 按名称取参数，没有时为null
        /// </summary>
        public static Parameter GetParameter(this Element elem, string name)
        {
            return elem.LookupParameter(name);
        }
    }
}
