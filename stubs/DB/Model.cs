// Stand-in for Revit's API (model, annotation and view elements), not Revit itself. Creation
// members follow Revit's own (Level.Create, Wall.Create, Grid.Create, Pipe.Create, ...); those
// marked "stand-in" stand for what Revit builds from its UI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private Level(Document document, double elevation) : base(document, BuiltInCategory.OST_Levels)
        {
            Name = "标高 " + (document.Elements.OfType<Level>().Count());
            AddComputedParameter(BuiltInParameter.LEVEL_ELEV, "立面", StorageType.Double, () => Elevation);
            Elevation = elevation;
        }

        public double Elevation { get; set; }

        public static Level Create(Document document, double elevation) => new Level(document, elevation);
    }

    public class Grid : Element
    {
        private Grid(Document document, Curve curve) : base(document, BuiltInCategory.OST_Grids)
        {
            Curve = curve;
            Name = (document.Elements.OfType<Grid>().Count()).ToString();
        }

        public Curve Curve { get; }

        public static Grid Create(Document document, Line line) => new Grid(document, line);
    }

    public class WallType : ElementType
    {
        public WallType(Document document, string name) : base(document, BuiltInCategory.OST_Walls, name)
        {
            AddParameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, "宽度", StorageType.Double, 200 / 304.8);
        }

        public double Width => get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM).AsDouble();
    }

    public class Wall : Element
    {
        private Wall(Document document, Curve curve, ElementId levelId, double height) : base(document, BuiltInCategory.OST_Walls)
        {
            Location = new LocationCurve(curve);
            LevelId = levelId;
            TypeId = new FilteredElementCollector(document).OfClass(typeof(WallType)).FirstElementId();
            AddParameter(BuiltInParameter.WALL_BASE_CONSTRAINT, "底部约束", StorageType.ElementId, levelId);
            AddParameter(BuiltInParameter.WALL_BASE_OFFSET, "底部偏移", StorageType.Double, 0.0);
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "无连接高度", StorageType.Double, height);
            Name = WallType.Name;
        }

        public WallType WallType => (WallType)Document.GetElement(TypeId);
        public double Width => WallType.Width;

        /// <summary>
        /// The structural flag is ignored here. The wall always takes the document's first WallType
        /// and a fixed unconnected height of 3000 mm.
        /// </summary>
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural) =>
            new Wall(document, curve, levelId, 3000 / 304.8);
    }

    public class FloorType : ElementType
    {
        public FloorType(Document document, string name) : base(document, BuiltInCategory.OST_Floors, name)
        {
        }

        // stand-in: the thickness of the type's structure
        public double Thickness { get; set; } = 150 / 304.8;
    }

    public class Floor : Element
    {
        internal Floor(Document document, CurveArray profile, FloorType floorType, Level level) : base(document, BuiltInCategory.OST_Floors)
        {
            Profile = profile.Cast<Curve>().ToList();
            TypeId = floorType.Id;
            LevelId = level.Id;
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移", StorageType.Double, 0.0);
            Name = floorType.Name;
        }

        internal List<Curve> Profile { get; }
        public FloorType FloorType => (FloorType)Document.GetElement(TypeId);

        // stand-in: the top of the floor, its level's elevation plus its offset
        internal double Top => ((Level)Document.GetElement(LevelId)).Elevation + get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble();
    }

    public class CurveArray : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);
    }

    public class SketchPlane : Element
    {
        private readonly Plane plane;

        private SketchPlane(Document document, Plane plane) : base(document, BuiltInCategory.OST_SketchPlanes)
        {
            this.plane = plane;
        }

        public Plane GetPlane() => Plane.CreateByOriginAndBasis(plane.Origin, plane.XVec, plane.YVec);

        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);
    }

    public abstract class CurveElement : Element
    {
        protected CurveElement(Document document, BuiltInCategory category, Curve curve) : base(document, category)
        {
            Location = new LocationCurve(curve);
        }

        public Curve GeometryCurve => ((LocationCurve)Location).Curve;
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document, Curve curve) : base(document, BuiltInCategory.OST_Lines, curve) { }
    }

    public class ModelLine : ModelCurve
    {
        internal ModelLine(Document document, Line line) : base(document, line) { }
    }

    public class DetailCurve : CurveElement
    {
        internal DetailCurve(Document document, View view, Curve curve) : base(document, BuiltInCategory.OST_Lines, curve)
        {
            OwnerViewId = view.Id;
        }
    }

    public class DetailLine : DetailCurve
    {
        internal DetailLine(Document document, View view, Line line) : base(document, view, line) { }
    }

    public class Family : Element
    {
        internal Family(Document document, string name) : base(document, BuiltInCategory.INVALID) { Name = name; }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, string name) : this(document, BuiltInCategory.OST_GenericModel, name) { }

        // stand-in: a loaded family type of the given category; columns and beams carry a box
        public FamilySymbol(Document document, BuiltInCategory category, string name) : base(document, category, name)
        {
            // Each symbol makes its own Family of the same name, so, unlike Revit, where several
            // types share one family, no two symbols here share a Family.
            Family = new Family(document, name);
        }

        public Family Family { get; }
        public override string FamilyName => Family.Name;

        // stand-in: the symbol geometry's box, width (x) by depth (y), along the instance's axis
        public double Width { get; set; } = 400 / 304.8;
        public double Depth { get; set; } = 400 / 304.8;
    }

    public class FamilyInstance : Element
    {
        private FamilyInstance(Document document, FamilySymbol symbol, Location location, Element host, Level level)
            : base(document, symbol.CategoryId)
        {
            Symbol = symbol;
            TypeId = symbol.Id;
            Location = location;
            Host = host;
            LevelId = level?.Id ?? ElementId.InvalidElementId;
            Name = symbol.Name;
        }

        /// <summary>
        /// Read-only here, unlike Revit, where setting Symbol changes the instance's type.
        /// </summary>
        public FamilySymbol Symbol { get; }
        public Element Host { get; }
        internal override ElementId HostId => Host?.Id ?? ElementId.InvalidElementId;
    }

    public class DimensionType : ElementType
    {
        public DimensionType(Document document, string name) : base(document, BuiltInCategory.OST_Dimensions, name)
        {
            AddParameter(BuiltInParameter.TEXT_FONT, "文字字体", StorageType.String, "Arial");
            AddParameter(BuiltInParameter.TEXT_SIZE, "文字大小", StorageType.Double, 2.5 / 304.8);
            AddParameter(BuiltInParameter.TEXT_BOX_VISIBILITY, "显示边框", StorageType.Integer, 0);
            AddParameter(BuiltInParameter.TEXT_BACKGROUND, "文字背景", StorageType.Integer, 0);
            AddParameter(BuiltInParameter.TEXT_STYLE_ITALIC, "斜体", StorageType.Integer, 0);
            AddParameter(BuiltInParameter.LEADER_OFFSET_SHEET, "引线偏移", StorageType.Double, 2 / 304.8);
        }

        /// <summary>
        /// Always Linear in this stub, whatever the type, while Revit dimension types can also be
        /// angular, radial and others.
        /// </summary>
        public DimensionStyleType StyleType => DimensionStyleType.Linear;
    }

    public enum DimensionStyleType { Linear }

    public class Dimension : Element
    {
        internal Dimension(Document document, View view, Line line, ReferenceArray references, DimensionType type)
            : base(document, BuiltInCategory.OST_Dimensions)
        {
            OwnerViewId = view.Id;
            Curve = line;
            References = new ReferenceArray();
            foreach (Reference r in references)
                References.Append(r);
            DimensionType = type ?? (DimensionType)new FilteredElementCollector(document).OfClass(typeof(DimensionType)).FirstElement();
            var line2 = (Line)line.Clone();
            line2.MakeUnbound();
            var positions = References.Cast<Reference>().Select(r => line2.Project(r.Position(document)).Parameter).OrderBy(p => p).ToList();
            Segments = new DimensionSegmentArray();
            for (int i = 1; i < positions.Count; i++)
                Segments.Add(new DimensionSegment(positions[i] - positions[i - 1]));
        }

        public Curve Curve { get; }
        public ReferenceArray References { get; }
        public DimensionType DimensionType { get => (DimensionType)Document.GetElement(TypeId); set => TypeId = value.Id; }
        public override string Name { get => DimensionType?.Name; set { } }
        public int NumberOfSegments => Segments.Count > 1 ? Segments.Count : 0;
        public DimensionSegmentArray Segments { get; }
        public bool TextPositionReset { get; private set; }

        public void ResetTextPosition()
        {
            if (Segments.Count > 1)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The dimension has more than one segment.");
            TextPositionReset = true;
        }
    }

    public class DimensionSegment
    {
        internal DimensionSegment(double value) { Value = value; }
        public double? Value { get; }
        public bool TextPositionReset { get; private set; }
        public void ResetTextPosition() { TextPositionReset = true; }
    }

    public class DimensionSegmentArray : List<DimensionSegment>
    {
    }

    public enum TagMode { TM_ADDBY_CATEGORY }
    public enum TagOrientation { Horizontal }

    public class IndependentTag : Element
    {
        private IndependentTag(Document document, View view, Reference reference, bool addLeader, TagOrientation orientation, XYZ head)
            : base(document, TagCategory(document.GetElement(reference)))
        {
            OwnerViewId = view.Id;
            TaggedLocalElementId = reference.ElementId;
            HasLeader = addLeader;
            TagOrientation = orientation;
            TagHeadPosition = head;
            var symbol = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(s => s.CategoryId == CategoryId);
            TypeId = symbol?.Id ?? ElementId.InvalidElementId;
        }

        private static BuiltInCategory TagCategory(Element element)
        {
            if (element is Autodesk.Revit.DB.Plumbing.Pipe) return BuiltInCategory.OST_PipeTags;
            if (element is Autodesk.Revit.DB.Mechanical.Duct) return BuiltInCategory.OST_DuctTags;
            if (element is Autodesk.Revit.DB.Electrical.CableTray) return BuiltInCategory.OST_CableTrayTags;
            // Revit tags any element whose category has a tag category. Here only pipes, ducts and
            // cable trays can be tagged, and anything else throws ArgumentException.
            throw new Autodesk.Revit.Exceptions.ArgumentException("The element cannot be tagged by category.");
        }

        public ElementId TaggedLocalElementId { get; }
        public bool HasLeader { get; set; }
        public TagOrientation TagOrientation { get; set; }
        public XYZ TagHeadPosition { get; set; }

        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            var view = document.GetElement(ownerDBViewId) as View ?? throw new Autodesk.Revit.Exceptions.ArgumentException("ownerDBViewId is not a view.");
            return new IndependentTag(document, view, referenceToTag, addLeader, tagOrientation, pnt);
        }
    }

    public class ElementSet : System.Collections.IEnumerable
    {
        private readonly List<Element> items = new List<Element>();
        public bool Insert(Element element)
        {
            if (items.Contains(element)) return false;
            items.Add(element);
            return true;
        }
        public void Clear() => items.Clear();
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
