/*
 * Returns the version number string of the Revit application that owns the document.
 */
using Autodesk.Revit.DB;

namespace WelviVio.Revit
{
    public static class RevitVersion
    {
        /// <summary>
        /// Revit版本号，如"2018"
        /// </summary>
        public static string GetVersionNumber(Document doc)
        {
            return doc.Application.VersionNumber;
        }
    }
}
