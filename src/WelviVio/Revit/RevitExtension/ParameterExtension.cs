/*
 * Adds GetParameter by BuiltInParameter, wrapping get_Parameter; the result is null when the
 * element lacks it.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit.RevitExtension
{
    public static class ParameterExtension
    {
        public static Parameter GetParameter(this Element elem, BuiltInParameter parameter)
        {
            return elem.get_Parameter(parameter);
        }
    }
}
