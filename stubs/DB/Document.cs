// Stand-in for Revit's API (Autodesk.Revit.DB.Document and transactions), not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private int nextId = 100000;
        private Units units = new Units(UnitSystem.Metric);
        internal Transaction OpenTransaction;
        private bool setup = true;

        // stand-in: Application.NewProjectDocument and OpenDocumentFile make documents
        internal Document(Autodesk.Revit.ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName ?? "";
            Settings = new Settings();
            Create = new Autodesk.Revit.Creation.Document(this);
            ParameterBindings = new BindingMap(this);
            new PipeType(this, "标准");
            new DuctType(this, "矩形风管");
            new CableTrayType(this, "槽式电缆桥架");
            new WallType(this, "常规 - 200mm");
            new FloorType(this, "常规 - 150mm");
            new DimensionType(this, "线性尺寸标注样式");
            new PipingSystemType(this, "家用冷水");
            new MechanicalSystemType(this, "送风");
            foreach (var family in new[] { ViewFamily.FloorPlan, ViewFamily.CeilingPlan, ViewFamily.StructuralPlan, ViewFamily.Section, ViewFamily.Detail, ViewFamily.ThreeDimensional })
                new ViewFamilyType(this, family.ToString()) { ViewFamily = family };
            new FamilySymbol(this, BuiltInCategory.OST_PipeTags, "管道标记");
            new FamilySymbol(this, BuiltInCategory.OST_DuctTags, "风管标记");
            new FamilySymbol(this, BuiltInCategory.OST_CableTrayTags, "电缆桥架标记");
            setup = false;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public Autodesk.Revit.Creation.Document Create { get; }
        public Settings Settings { get; }
        public BindingMap ParameterBindings { get; }
        public string PathName { get; internal set; }
        public bool IsLinked { get; internal set; }
        public bool IsModifiable => OpenTransaction != null;
        public View ActiveView { get; set; }

        internal IEnumerable<Element> Elements => elements.Values.ToList();

        internal void AddElement(Element element)
        {
            CheckModifiable();
            element.Id = new ElementId(nextId++);
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.IntegerValue.ToString("x8");
            elements[element.Id] = element;
            Record(() => elements.Remove(element.Id));
        }

        internal void CheckModifiable()
        {
            if (OpenTransaction == null && !setup)
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        internal void Record(Action undo)
        {
            OpenTransaction?.Undo.Push(undo);
        }

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id, out var e) ? e : null;
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            if (elements.TryGetValue(elementId, out var e))
            {
                elements.Remove(elementId);
                Record(() => elements[elementId] = e);
                deleted.Add(elementId);
                foreach (var dependent in elements.Values.Where(x => x.HostId == elementId).ToList())
                    deleted.AddRange(Delete(dependent.Id));
            }
            else
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element does not exist in the document.");
            }
            return deleted;
        }

        /// <summary>
        /// This stub only checks for an open transaction; Revit also regenerates the model so that
        /// geometry and dependent values update.
        /// </summary>
        public void Regenerate()
        {
            CheckModifiable();
        }

        public Units GetUnits() => units.Copy();

        public void SetUnits(Units value)
        {
            CheckModifiable();
            var old = units;
            units = value.Copy();
            Record(() => units = old);
        }

        // stand-in: names the document, so that RevitLinkType.Create finds it by that path
        public void SaveAs(string filepath)
        {
            // This stub writes no file, unlike Revit, which saves the document to that path.
            PathName = filepath;
        }

        public bool Close() => Close(false);
        /// <summary>
        /// This stub ignores saveModified and saves nothing, whereas Revit saves changes when it is
        /// true.
        /// </summary>
        public bool Close(bool saveModified)
        {
            Application.Documents.Remove(this);
            return true;
        }

        public void Dispose()
        {
        }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        internal readonly Stack<Action> Undo = new Stack<Action>();
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name)
        {
            this.document = document;
            Name = name;
        }

        public string Name { get; }
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (document.OpenTransaction != null || status == TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet, or the document is in a state in which it cannot start a new transaction.");
            document.OpenTransaction = this;
            Undo.Clear();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started yet.");
            document.Application.RaiseFailuresProcessing(document, Name);
            document.OpenTransaction = null;
            // This stub always ends Committed; in Revit, failure processing can roll the
            // transaction back, and Commit then returns RolledBack.
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started yet.");
            document.OpenTransaction = null;
            while (Undo.Count > 0)
                Undo.Pop()();
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private int mark;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public SubTransaction(Document document) { this.document = document; }

        public TransactionStatus Start()
        {
            if (document.OpenTransaction == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction can only be active inside an open Transaction.");
            mark = document.OpenTransaction.Undo.Count;
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// This stub has no status check, whereas Revit throws when committing a sub-transaction
        /// that was not started.
        /// </summary>
        public TransactionStatus Commit() => status = TransactionStatus.Committed;

        public TransactionStatus RollBack()
        {
            var undo = document.OpenTransaction.Undo;
            while (undo.Count > mark)
                undo.Pop()();
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
        }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Categories
    {
        private readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();

        public Category get_Item(BuiltInCategory category)
        {
            if (!categories.TryGetValue(category, out var c))
                categories[category] = c = new Category(category, category.ToString().Substring(4));
            return c;
        }
    }

    public enum UnitSystem { Imperial, Metric }
    public enum UnitType { UT_Length, UT_PipeSize }
    public enum DisplayUnitType { DUT_MILLIMETERS }
    public enum UnitSymbolType { UST_NONE, UST_MM }

    public class FormatOptions
    {
        public FormatOptions(DisplayUnitType displayUnits, UnitSymbolType unitSymbol)
        {
            DisplayUnits = displayUnits;
            UnitSymbol = unitSymbol;
        }

        public DisplayUnitType DisplayUnits { get; set; }
        public UnitSymbolType UnitSymbol { get; set; }
    }

    public class Units
    {
        private readonly Dictionary<UnitType, FormatOptions> options = new Dictionary<UnitType, FormatOptions>();

        /// <summary>
        /// This stub ignores the unit system and starts every unit type in millimetres, whereas
        /// Revit's imperial system uses feet and inches.
        /// </summary>
        public Units(UnitSystem unitSystem)
        {
            foreach (UnitType t in Enum.GetValues(typeof(UnitType)))
                options[t] = new FormatOptions(DisplayUnitType.DUT_MILLIMETERS, UnitSymbolType.UST_MM);
        }

        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            var o = options[unitType];
            return new FormatOptions(o.DisplayUnits, o.UnitSymbol);
        }

        public void SetFormatOptions(UnitType unitType, FormatOptions formatOptions)
        {
            options[unitType] = new FormatOptions(formatOptions.DisplayUnits, formatOptions.UnitSymbol);
        }

        internal Units Copy()
        {
            var u = new Units(UnitSystem.Metric);
            foreach (var kv in options)
                u.SetFormatOptions(kv.Key, kv.Value);
            return u;
        }
    }
}
