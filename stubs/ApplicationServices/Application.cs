// Stand-in for Revit's API (Autodesk.Revit.ApplicationServices.Application), not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        // stand-in: Revit starts the application; a host makes one here
        public Application() { }

        /// <summary>
        /// This stub always returns 2020, whereas Revit reports the version actually running.
        /// </summary>
        public string VersionNumber => "2020";
        public string SharedParametersFilename { get; set; } = "";
        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();
        public DocumentSet Documents { get; } = new DocumentSet();

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        // stand-in: warnings a host lets the next commits raise, by transaction
        public List<string> PendingWarnings { get; } = new List<string>();

        // stand-in: what the failures processing left of the last commit's warnings
        public IList<string> LastWarnings { get; private set; } = new List<string>();

        internal void RaiseFailuresProcessing(Document document, string transactionName)
        {
            var messages = PendingWarnings.Select(w => new FailureMessageAccessor(w, FailureSeverity.Warning)).ToList();
            PendingWarnings.Clear();
            var accessor = new FailuresAccessor(document, transactionName, messages);
            FailuresProcessing?.Invoke(this, new FailuresProcessingEventArgs(accessor));
            LastWarnings = accessor.GetFailureMessages().Select(m => m.GetDescriptionText()).ToList();
        }

        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var document = new Document(this, null);
            Documents.Insert(document);
            return document;
        }

        /// <summary>
        /// This stub only returns a document that is already open and never reads the file, unlike
        /// Revit, which opens it from disk.
        /// </summary>
        public Document OpenDocumentFile(string fileName) =>
            Documents.Cast<Document>().FirstOrDefault(d => d.PathName == fileName)
            ?? throw new Autodesk.Revit.Exceptions.FileNotFoundException("The file " + fileName + " is not open in this stand-in.");

        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename))
                return null;
            return new DefinitionFile(SharedParametersFilename);
        }
    }

    public class DocumentSet : System.Collections.IEnumerable
    {
        private readonly List<Document> items = new List<Document>();
        public bool Insert(Document document) { items.Add(document); return true; }
        internal void Remove(Document document) => items.Remove(document);
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
