// Stand-in for Revit's API (linked Revit models), not Revit itself. A link's document is one the
// application has open under that path (Document.SaveAs names it).
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilePath
    {
        public FilePath(string path) { Path = path; }
        internal string Path { get; }
    }

    public class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) { Relative = relative; }
        internal bool Relative { get; }
    }

    public class LinkLoadResult
    {
        internal LinkLoadResult(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; }
    }

    public interface ISaveSharedCoordinatesCallback { }

    public class RevitLinkType : ElementType
    {
        public RevitLinkType(Document document, string name) : base(document, BuiltInCategory.OST_RvtLinks, name) { }

        internal Document LinkDocument { get; set; }

        public static LinkLoadResult Create(Document document, FilePath path, RevitLinkOptions options)
        {
            // The options are ignored and, unlike Revit, which needs an open transaction to create
            // a link, no transaction is checked here.
            var linked = document.Application.Documents.Cast<Document>().FirstOrDefault(d => d.PathName == path.Path)
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The file can't be found.");
            linked.IsLinked = true;
            var type = new RevitLinkType(document, System.IO.Path.GetFileName(path.Path)) { LinkDocument = linked };
            return new LinkLoadResult(type.Id);
        }

        /// <summary>
        /// The callback is never called here. Unloading only drops the link document, so
        /// GetLinkDocument on any instance of this type then gives null.
        /// </summary>
        public void Unload(ISaveSharedCoordinatesCallback callback) => LinkDocument = null;
    }

    public class RevitLinkInstance : Element
    {
        private Transform transform = Transform.Identity;

        private RevitLinkInstance(Document document, RevitLinkType type) : base(document, BuiltInCategory.OST_RvtLinks)
        {
            TypeId = type.Id;
            Name = type.Name;
        }

        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId) =>
            new RevitLinkInstance(document, (RevitLinkType)document.GetElement(revitLinkTypeId));

        // stand-in: ElementTransformUtils.MoveElement moves the instance
        internal void Move(XYZ translation)
        {
            Document.CheckModifiable();
            var old = transform;
            transform = Transform.CreateTranslation(translation).Multiply(transform);
            Document.Record(() => transform = old);
        }

        public Document GetLinkDocument() => ((RevitLinkType)Document.GetElement(TypeId)).LinkDocument;
        public Transform GetTotalTransform() => transform;
    }
}
