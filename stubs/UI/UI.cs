// Stand-in for Revit's API (Autodesk.Revit.UI), not Revit itself. The user's picks come from what
// the host queued on Selection.Picks, in order; an empty queue is the user pressing Esc.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        // stand-in: Revit hands this to a command; a host makes one here
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        // stand-in: settable, for the host; Revit sets it when a document is activated
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }

        public View ActiveView
        {
            get => Document.ActiveView;
            set => Document.ActiveView = value;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element }
    public enum PickBoxStyle { Crossing }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        // stand-in: the two corners the user dragged, as Revit reports them
        public PickedBox(XYZ min, XYZ max)
        {
            Min = min;
            Max = max;
        }

        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    public class Selection
    {
        private readonly Document document;
        private List<ElementId> selected = new List<ElementId>();

        internal Selection(Document document) { this.document = document; }

        // stand-in: the user's answers in order: an XYZ for PickPoint, elements (IEnumerable of
        // Element) for PickObjects and PickObject, a PickedBox for PickBox, an Action the user
        // does before the next pick (a click on a form), or an OperationCanceledException for Esc.
        public Queue<object> Picks { get; } = new Queue<object>();

        // stand-in: the prompts shown on the status bar, in order
        public List<string> Prompts { get; } = new List<string>();

        private T Next<T>(string prompt)
        {
            Prompts.Add(prompt);
            while (Picks.Count > 0 && Picks.Peek() is Action action)
            {
                Picks.Dequeue();
                action();
                System.Windows.Forms.Application.DoEvents();
            }
            if (Picks.Count == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the pick operation.");
            if (Picks.Peek() is Autodesk.Revit.Exceptions.OperationCanceledException)
                throw (Autodesk.Revit.Exceptions.OperationCanceledException)Picks.Dequeue();
            if (!(Picks.Peek() is T))
                throw new System.InvalidOperationException("The host queued " + Picks.Peek().GetType().Name + " for a " + typeof(T).Name + " pick: " + prompt);
            return (T)Picks.Dequeue();
        }

        public XYZ PickPoint(string statusPrompt) => Next<XYZ>(statusPrompt);

        public PickedBox PickBox(PickBoxStyle style, string statusPrompt) => Next<PickedBox>(statusPrompt);

        // Only what the filter allows can be picked, as in Revit.
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) =>
            Next<IEnumerable<Element>>(statusPrompt).Where(e => selectionFilter == null || selectionFilter.AllowElement(e)).Select(e => new Reference(e)).ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) { selected = elementIds.ToList(); }
    }
}
