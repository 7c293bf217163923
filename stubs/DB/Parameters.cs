// Stand-in for Revit's API (shared parameter files, definitions and bindings), not Revit itself.
// A shared parameter file is read in Revit's tab-separated text form (*GROUP, *PARAM lines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// ParameterType here has only these six values; any other type name read from a file is mapped
    /// to Length further down.
    /// </summary>
    public enum ParameterType { Invalid, Text, Integer, Number, Length, YesNo }
    public enum BuiltInParameterGroup { INVALID, PG_DATA }

    public class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
        public ParameterType ParameterType { get; internal set; }
        public DefinitionGroup OwnerGroup { get; internal set; }
        public bool Visible { get; internal set; } = true;
    }

    public class Definitions : IEnumerable<Definition>
    {
        internal readonly List<Definition> Items = new List<Definition>();
        public IEnumerator<Definition> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();
        public IEnumerator<DefinitionGroup> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionFile
    {
        internal DefinitionFile(string path)
        {
            Filename = path;
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f[0] == "GROUP")
                {
                    groups[f[1]] = new DefinitionGroup(f[2]);
                    Groups.Items.Add(groups[f[1]]);
                }
                else if (f[0] == "PARAM")
                {
                    var group = groups[f[5]];
                    group.Definitions.Items.Add(new ExternalDefinition
                    {
                        GUID = new Guid(f[1]),
                        Name = f[2],
                        ParameterType = f[3] == "TEXT" ? ParameterType.Text : f[3] == "INTEGER" ? ParameterType.Integer
                            : f[3] == "YESNO" ? ParameterType.YesNo : f[3] == "NUMBER" ? ParameterType.Number : ParameterType.Length,
                        OwnerGroup = group,
                        Visible = f.Length < 7 || f[6] != "0"
                    });
                }
            }
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class CategorySet : IEnumerable
    {
        internal readonly List<Category> Items = new List<Category>();
        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            Items.Add(category);
            return true;
        }
        public bool Contains(Category category) => Items.Any(c => c.Id == category.Id);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class BindingMap
    {
        private readonly Document document;
        private readonly Dictionary<Definition, Binding> map = new Dictionary<Definition, Binding>();

        internal BindingMap(Document document) { this.document = document; }

        public bool Contains(Definition key) => Find(key) != null;

        public bool Insert(Definition key, Binding item) => Insert(key, item, BuiltInParameterGroup.PG_DATA);

        /// <summary>
        /// The parameterGroup argument is ignored in this stub, and the two-argument overload
        /// passes PG_DATA. Revit places the bound parameter under the group it is given.
        /// </summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            if (Contains(key)) return false;
            Put(key, item);
            return true;
        }

        private void Put(Definition key, Binding item)
        {
            document.CheckModifiable();
            map.TryGetValue(key, out var old);
            map[key] = item;
            document.Record(() => { if (old == null) map.Remove(key); else map[key] = old; });
        }

        // Shared parameters are one definition per GUID, whichever file they were read from.
        private Definition Find(Definition key) =>
            map.Keys.FirstOrDefault(d => d == key || (d is ExternalDefinition a && key is ExternalDefinition b && a.GUID == b.GUID));

        internal IEnumerable<ExternalDefinition> DefinitionsFor(Element element) =>
            map.Where(kv => kv.Value is InstanceBinding b && element.Category != null && b.Categories.Contains(element.Category) && !(element is ElementType)
                || kv.Value is TypeBinding t && element is ElementType && element.Category != null && t.Categories.Contains(element.Category))
               .Select(kv => kv.Key).OfType<ExternalDefinition>();
    }
}
