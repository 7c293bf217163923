// Stand-in for Revit's API (Autodesk.Revit.Creation), not Revit itself.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;
        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view == null || view.ViewType == ViewType.ThreeD)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not a view that can hold detail lines.");
            return geometryCurve is Line line ? new DetailLine(document, view, line) : new DetailCurve(document, view, geometryCurve);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (references == null || references.Size < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The references are not geometric references, or there are fewer than two.");
            return new Dimension(document, view, line, references, dimensionType);
        }

        /// <summary>
        /// This stub ignores the structural flag, whereas Revit makes a structural floor when it is
        /// true.
        /// </summary>
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural) => new Floor(document, profile, floorType, level);
    }

    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}
