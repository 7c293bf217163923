/*
 * Acts as a Revit selection filter that lets the user pick only pipes, ducts and cable trays as
 * whole elements.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Electrical;

namespace WelviVio.HVAC
{
    public class GetCurves : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Pipe || elem is Duct || elem is CableTray)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference is refused, so picks of faces, edges or points under this filter
            // find nothing they can accept.
            return false;
        }
    }
}
