// Stand-in for Revit's API (Autodesk.Revit.DB elements and parameters), not Revit itself: Revit
// can't run here. Members are named and typed as in Revit 2018-2020; members marked "stand-in"
// are this stand-in's own, for a host to lay out a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public int IntegerValue { get; }
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public override bool Equals(object obj) => obj is ElementId id && id.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public abstract class Definition
    {
        public string Name { get; internal set; }
    }

    public class InternalDefinition : Definition
    {
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
    }

    public class Parameter
    {
        private object value;

        // stand-in: a parameter of an element, by definition and storage type
        internal Parameter(Element element, Definition definition, StorageType storageType, object value)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            this.value = value;
        }

        public Definition Definition { get; }
        public Element Element { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }

        // stand-in: a value the element computes, read when the parameter is read
        internal Func<object> Computed { get; set; }

        private object Value => Computed != null ? Computed() : value;

        public double AsDouble() => Value is double d ? d : Value is int i ? i : 0;
        public int AsInteger() => Value is int i ? i : 0;
        public string AsString() => StorageType == StorageType.String ? Value as string : null;
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;

        public string AsValueString()
        {
            switch (StorageType)
            {
                // A double value always prints as millimetres in this stub: the stored feet times
                // 304.8, rounded to one decimal in invariant culture. Revit formats it by the
                // document's unit settings.
                case StorageType.Double: return Math.Round(AsDouble() * 304.8, 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString();
                case StorageType.ElementId: return Element?.Document?.GetElement(AsElementId())?.Name;
                default: return AsString();
            }
        }

        public bool Set(double v) => Store(StorageType.Double, v);
        public bool Set(int v) => StorageType == StorageType.Double ? Store(StorageType.Double, (double)v) : Store(StorageType.Integer, v);
        public bool Set(string v) => Store(StorageType.String, v);
        public bool Set(ElementId v) => Store(StorageType.ElementId, v);

        /// <summary>
        /// Store never checks IsReadOnly, so a read-only parameter still takes the new value in
        /// this stub, unlike Revit, which throws for a read-only parameter.
        /// </summary>
        private bool Store(StorageType type, object v)
        {
            if (type != StorageType)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter's storage type is " + StorageType);
            if (Element?.Document != null)
                Element.Document.CheckModifiable();
            Computed = null;
            object old = value;
            value = v;
            Element?.Document?.Record(() => value = old);
            return true;
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory category, string name)
        {
            Id = new ElementId(category);
            Name = name;
        }

        public ElementId Id { get; }
        public string Name { get; }
    }

    public abstract class Location
    {
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private string name;

        // stand-in: elements join a document through Document.AddElement
        protected Element(Document document, BuiltInCategory category)
        {
            Document = document;
            CategoryId = category;
            document?.AddElement(this);
        }

        internal BuiltInCategory CategoryId { get; }

        public Document Document { get; }
        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public virtual string Name { get => name; set => name = value; }
        public Category Category => CategoryId == BuiltInCategory.INVALID ? null : Document.Settings.Categories.get_Item(CategoryId);
        public virtual Location Location { get; protected internal set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public ElementId TypeId { get; internal set; } = ElementId.InvalidElementId;

        public IList<Parameter> GetOrderedParameters() => AllParameters().ToList();

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.FirstOrDefault(p => (p.Definition as InternalDefinition)?.BuiltInParameter == parameterId);

        public Parameter get_Parameter(Guid guid) =>
            AllParameters().FirstOrDefault(p => p.Definition is ExternalDefinition e && e.GUID == guid);

        public Parameter LookupParameter(string name) => AllParameters().FirstOrDefault(p => p.Definition.Name == name);

        public IList<Parameter> GetParameters(string name) => AllParameters().Where(p => p.Definition.Name == name).ToList();

        private IEnumerable<Parameter> AllParameters()
        {
            if (Document != null)
            {
                foreach (var def in Document.ParameterBindings.DefinitionsFor(this))
                {
                    if (!parameters.Any(p => p.Definition == def))
                        parameters.Add(new Parameter(this, def, StorageTypeOf(def.ParameterType), null));
                }
            }
            return parameters;
        }

        private static StorageType StorageTypeOf(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Text: return StorageType.String;
                case ParameterType.Integer:
                case ParameterType.YesNo: return StorageType.Integer;
                default: return StorageType.Double;
            }
        }

        /// <summary>stand-in: adds a built-in parameter with its storage type and value.</summary>
        public Parameter AddParameter(BuiltInParameter id, string name, StorageType storageType, object value)
        {
            var p = new Parameter(this, new InternalDefinition { Name = name, BuiltInParameter = id }, storageType, value);
            parameters.Add(p);
            return p;
        }

        internal Parameter AddComputedParameter(BuiltInParameter id, string name, StorageType storageType, Func<object> value)
        {
            var p = AddParameter(id, name, storageType, null);
            p.Computed = value;
            return p;
        }

        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement(ElementGeometry.Build(this, options));

        public virtual BoundingBoxXYZ get_BoundingBox(View view) => ElementGeometry.BoundingBox(this, view);

        /// <summary>
        /// A null view gives false in this stub, unlike Revit, which throws an
        /// ArgumentNullException for a null argument.
        /// </summary>
        public bool IsHidden(View view) => view != null && view.HiddenElementIds.Contains(Id);

        /// <summary>
        /// Only elements whose HostId is this element count as dependents in this stub. Revit
        /// reports more kinds of dependent element.
        /// </summary>
        public ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e != this && e.HostId == Id && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();

        internal virtual ElementId HostId => ElementId.InvalidElementId;

        public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out var e) ? e : new Entity();

        public void SetEntity(Entity entity)
        {
            Document.CheckModifiable();
            entities[entity.Schema.GUID] = entity;
        }
    }

    public class ElementType : Element
    {
        // stand-in: a type element of the given category
        public ElementType(Document document, BuiltInCategory category, string name) : base(document, category)
        {
            Name = name;
            AddComputedParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "族名称", StorageType.String, () => FamilyName);
        }

        /// <summary>
        /// This stub gives the C# class name of the type, not the name of the type's family as
        /// Revit does.
        /// </summary>
        public virtual string FamilyName => GetType().Name;

        /// <summary>
        /// A name already in use is accepted in this stub, unlike Revit, which throws an
        /// ArgumentException for it.
        /// </summary>
        public virtual ElementType Duplicate(string name) => CopyTo(Document, name);

        internal ElementType CopyTo(Document document, string name)
        {
            var copy = (ElementType)Activator.CreateInstance(GetType(), document, name);
            // Only built-in parameters are copied, matched on the copy by their BuiltInParameter.
            // Shared and project parameter values are left behind, while Revit's duplicate keeps
            // them.
            foreach (var p in GetOrderedParameters())
            {
                var bip = (p.Definition as InternalDefinition)?.BuiltInParameter;
                var q = bip.HasValue ? copy.get_Parameter(bip.Value) : null;
                if (q != null && !q.IsReadOnly)
                {
                    switch (p.StorageType)
                    {
                        case StorageType.Double: q.Set(p.AsDouble()); break;
                        case StorageType.Integer: q.Set(p.AsInteger()); break;
                        case StorageType.String: q.Set(p.AsString()); break;
                        case StorageType.ElementId: q.Set(p.AsElementId()); break;
                    }
                }
            }
            return copy;
        }
    }
}
