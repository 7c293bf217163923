using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace WelviVio.HVAC
{
    /// <summary>
    /// 拖动尺寸标注的位置。The dimension preview that follows the mouse is drawn by Revit's
    /// graphics, which the host here lacks: only the pick of the placement point remains.
    /// </summary>
    public class IndependentTagJig : IDisposable
    {
        private readonly UIDocument uiDoc;

        public IndependentTagJig(UIDocument uiDoc, List<DimDataClass> lstDimData)
        {
            this.uiDoc = uiDoc;
        }

        /// <summary>
        /// 拾取标注位置，取消时返回null
        /// </summary>
        public XYZ PickDimPoint(XYZ ptOrigin, string prompt)
        {
            try
            {
                return uiDoc.Selection.PickPoint(prompt);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
        }

        public void Dispose()
        {
        }
    }
}
