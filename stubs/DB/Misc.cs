// Stand-in for Revit's API (copying, extensible storage, failure events), not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CopyPasteOptions
    {
    }

    public static class ElementTransformUtils
    {
        // Copies element types between documents, as Revit does for a type's copy and paste.
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            // Unlike Revit, which copies any element and applies the transform, this accepts only
            // element types and throws ArgumentException for anything else. It ignores transform
            // and options and copies each type under its own name.
            return elementsToCopy.Select(id => sourceDocument.GetElement(id) as ElementType
                    ?? throw new Autodesk.Revit.Exceptions.ArgumentException("Only element types can be copied between documents here."))
                .Select(t => t.CopyTo(destinationDocument, t.Name).Id).ToList();
        }

        // Moves a link instance: its total transform follows.
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            // Revit moves any movable element; this stub moves only link instances and throws
            // ArgumentException for anything else.
            var link = document.GetElement(elementToMove) as RevitLinkInstance
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("Only link instances can be moved here.");
            link.Move(translation);
        }
    }

    public enum FailureSeverity { None, Warning }
    public enum FailureProcessingResult { Continue }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor(string description, FailureSeverity severity)
        {
            Description = description;
            Severity = severity;
        }

        private string Description { get; }
        private FailureSeverity Severity { get; }
        public string GetDescriptionText() => Description;
        public FailureSeverity GetSeverity() => Severity;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;
        private readonly string transactionName;

        internal FailuresAccessor(Document document, string transactionName, List<FailureMessageAccessor> messages)
        {
            Document = document;
            this.transactionName = transactionName;
            this.messages = messages;
        }

        public Document Document { get; }
        public string GetTransactionName() => transactionName;
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public void DeleteWarning(FailureMessageAccessor failure) => messages.Remove(failure);
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor accessor;
        internal FailuresProcessingEventArgs(FailuresAccessor accessor) { this.accessor = accessor; }
        public FailuresAccessor GetFailuresAccessor() => accessor;
        public void SetProcessingResult(FailureProcessingResult result) { Result = result; }
        internal FailureProcessingResult Result { get; private set; } = FailureProcessingResult.Continue;
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public }

    public class Field
    {
        internal Field(Schema schema, string name, Type keyType, Type valueType)
        {
            Schema = schema;
            FieldName = name;
            KeyType = keyType;
            ValueType = valueType;
        }

        public Schema Schema { get; }
        public string FieldName { get; }
        public Type KeyType { get; }
        public Type ValueType { get; }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> schemas = new Dictionary<Guid, Schema>();
        internal readonly List<Field> Fields = new List<Field>();

        internal Schema(Guid guid, string name)
        {
            GUID = guid;
            SchemaName = name;
            schemas[guid] = this;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public Field GetField(string fieldName) => Fields.FirstOrDefault(f => f.FieldName == fieldName);
        public static Schema Lookup(Guid guid) => schemas.TryGetValue(guid, out var s) ? s : null;
    }

    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly List<(string name, Type key, Type value)> fields = new List<(string, Type, Type)>();
        private string name;

        public SchemaBuilder(Guid guid) { this.guid = guid; }
        /// <summary>
        /// The access levels and the vendor id are ignored in this stub.
        /// </summary>
        public void SetReadAccessLevel(AccessLevel level) { }
        public void SetWriteAccessLevel(AccessLevel level) { }
        public void SetVendorId(string vendorId) { }
        public void SetSchemaName(string schemaName) { name = schemaName; }
        public void AddMapField(string fieldName, Type keyType, Type valueType) => fields.Add((fieldName, keyType, valueType));

        public Schema Finish()
        {
            var schema = new Schema(guid, name);
            foreach (var f in fields)
                schema.Fields.Add(new Field(schema, f.name, f.key, f.value));
            return schema;
        }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }
        public T Get<T>(Field field) => values.TryGetValue(field.FieldName, out var v) ? (T)v : default(T);
        public void Set<T>(Field field, T value) => values[field.FieldName] = value;
    }
}
