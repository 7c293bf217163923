// Stand-in for Revit's API (views and view family types), not Revit itself.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, EngineeringPlan, CeilingPlan, Elevation, Section, Detail, ThreeD }
    public enum ViewFamily { Invalid, ThreeDimensional, StructuralPlan, Section, Detail, FloorPlan, CeilingPlan }
    public enum ViewDetailLevel { Undefined, Medium, Fine }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name) : base(document, BuiltInCategory.INVALID, name) { }
        public ViewFamily ViewFamily { get; internal set; }
    }

    public class View : Element
    {
        internal readonly HashSet<ElementId> HiddenElementIds = new HashSet<ElementId>();

        internal View(Document document, ViewType viewType, XYZ origin, XYZ right, XYZ up, XYZ viewDirection)
            : base(document, BuiltInCategory.OST_Views)
        {
            ViewType = viewType;
            Origin = origin;
            RightDirection = right;
            UpDirection = up;
            ViewDirection = viewDirection;
            Name = viewType + " " + Id.IntegerValue;
            AddComputedParameter(BuiltInParameter.VIEW_SCALE, "视图比例", StorageType.Integer, () => Scale);
        }

        public ViewType ViewType { get; }
        public XYZ Origin { get; }
        public XYZ RightDirection { get; }
        public XYZ UpDirection { get; }
        public XYZ ViewDirection { get; }
        public int Scale { get; set; } = 100;
        public bool CropBoxActive { get; set; }
        public BoundingBoxXYZ CropBox { get; set; }
        public Level GenLevel { get; internal set; }

        private SketchPlane sketchPlane;
        public SketchPlane SketchPlane
        {
            get => sketchPlane;
            set
            {
                Document.CheckModifiable();
                var old = sketchPlane;
                sketchPlane = value;
                Document.Record(() => sketchPlane = old);
            }
        }
    }

    public class ViewPlan : View
    {
        private ViewPlan(Document document, Level level, ViewType viewType)
            : base(document, viewType, new XYZ(0, 0, level.Elevation), XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ)
        {
            GenLevel = level;
            LevelId = level.Id;
            CropBox = new BoundingBoxXYZ { Min = new XYZ(-500, -500, -100), Max = new XYZ(500, 500, 100) };
        }

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var type = (ViewFamilyType)document.GetElement(viewFamilyTypeId);
            // Any family type other than a ceiling or structural plan gives a floor plan in this
            // stub, even a section or 3D type. Revit refuses a family type that is not a plan
            // type.
            var viewType = type.ViewFamily == ViewFamily.CeilingPlan ? ViewType.CeilingPlan
                : type.ViewFamily == ViewFamily.StructuralPlan ? ViewType.EngineeringPlan : ViewType.FloorPlan;
            return new ViewPlan(document, (Level)document.GetElement(levelId), viewType) { TypeId = viewFamilyTypeId };
        }
    }

    public class ViewSection : View
    {
        private ViewSection(Document document, ViewType viewType, BoundingBoxXYZ box)
            : base(document, viewType, box.Transform.Origin, box.Transform.BasisX, box.Transform.BasisY, box.Transform.BasisZ)
        {
            CropBox = box;
            CropBoxActive = true;
            AddComputedParameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR, "剖面框远裁剪", StorageType.Double, () => CropBox.Max.Z - CropBox.Min.Z);
        }

        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox) =>
            new ViewSection(document, ViewType.Section, sectionBox) { TypeId = viewFamilyTypeId };
    }

    public class View3D : View
    {
        private View3D(Document document)
            : base(document, ViewType.ThreeD, XYZ.Zero, new XYZ(1, -1, 0).Normalize(), new XYZ(-1, -1, 2).Normalize(), new XYZ(-1, -1, -1).Negate().Normalize())
        {
        }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) => new View3D(document) { TypeId = viewFamilyTypeId };
    }
}
