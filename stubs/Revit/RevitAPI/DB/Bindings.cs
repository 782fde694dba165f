// Stand-in for the Revit host's shared parameters: the shared parameter file, definitions, category bindings and the document's binding map.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CategorySet : IEnumerable
    {
        internal readonly List<Category> items = new List<Category>();
        public bool Insert(Category c) { if (Contains(c)) return false; items.Add(c); return true; }
        public bool Contains(Category c) => c != null && items.Any(i => i.Id == c.Id);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Binding { }
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }
    public class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet categories) : base(categories) { } }
    public class TypeBinding : ElementBinding { public TypeBinding(CategorySet categories) : base(categories) { } }

    public class DefinitionBindingMapIterator
    {
        readonly List<KeyValuePair<Definition, Binding>> items; int i = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }
        public bool MoveNext() => ++i < items.Count;
        public Definition Key => items[i].Key;
    }

    /// <summary>The document's shared parameter bindings; a bound definition gives its elements the parameter.</summary>
    public class BindingMap : IEnumerable
    {
        readonly Document doc;
        internal readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();
        internal BindingMap(Document d) { doc = d; }
        public bool Contains(Definition d) => d != null && items.Any(i => i.Key == d);
        public Binding get_Item(Definition d) => items.FirstOrDefault(i => i.Key == d).Value;
        public bool Insert(Definition d, Binding b) => Insert(d, b, null);
        public bool Insert(Definition d, Binding b, ForgeTypeId groupTypeId)
        {
            doc.CheckModifiable();
            if (Contains(d) || items.Any(i => i.Key.Name == d.Name)) return false;
            items.Add(new KeyValuePair<Definition, Binding>(d, b));
            return true;
        }
        public bool ReInsert(Definition d, Binding b)
        {
            doc.CheckModifiable();
            var i = items.FindIndex(x => x.Key == d);
            if (i < 0) return Insert(d, b);
            items[i] = new KeyValuePair<Definition, Binding>(d, b);
            return true;
        }
        public bool Remove(Definition d)
        {
            doc.CheckModifiable();
            if (items.RemoveAll(i => i.Key == d) == 0) return false;
            foreach (var e in doc.elements.Values) e.parameters.Remove(d.Name);
            return true;
        }
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(items.ToList());
        public IEnumerator GetEnumerator() => items.Select(i => i.Value).GetEnumerator();

        /// <summary>The definition bound under this name to the element's category, if any.</summary>
        internal Definition BoundTo(Element e, string name)
        {
            if (e.Category == null) return null;
            foreach (var kv in items)
            {
                if (!string.Equals(kv.Key.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                var b = kv.Value as ElementBinding;
                if (b == null || !b.Categories.Contains(e.Category)) continue;
                if ((b is TypeBinding) == (e is ElementType)) return kv.Key;
            }
            return null;
        }
    }

    public class Definitions : IEnumerable
    {
        readonly DefinitionFile file; readonly string group;
        internal readonly List<ExternalDefinition> items = new List<ExternalDefinition>();
        internal Definitions(DefinitionFile f, string g) { file = f; group = g; }
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            var d = new ExternalDefinition { Name = options.Name, GUID = options.GUID };
            if (options.DataType != null) d.dataType = options.DataType;
            else d.dataType = options.Type == ParameterType.Number ? SpecTypeId.Number : options.Type == ParameterType.MultilineText ? SpecTypeId.String.MultilineText : SpecTypeId.String.Text;
            d.ParameterType = options.Type != ParameterType.Invalid ? options.Type
                : d.dataType == SpecTypeId.Number ? ParameterType.Number : d.dataType == SpecTypeId.String.MultilineText ? ParameterType.MultilineText : ParameterType.Text;
            items.Add(d);
            file.Save(group, d);
            return d;
        }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile f, string name) { Name = name; Definitions = new Definitions(f, name); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }
    public class DefinitionGroups : IEnumerable
    {
        readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile f) { file = f; }
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);
        public DefinitionGroup Create(string name) { var g = new DefinitionGroup(file, name); items.Add(g); return g; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A shared parameter file: one "PARAM guid name type group" line a definition.</summary>
    public class DefinitionFile
    {
        internal DefinitionFile(string path)
        {
            Filename = path; Groups = new DefinitionGroups(this);
            foreach (var l in File.ReadAllLines(path).Where(l => l.StartsWith("PARAM\t")))
            {
                var p = l.Split('\t');
                var g = Groups.get_Item(p[4]) ?? Groups.Create(p[4]);
                var d = new ExternalDefinition { Name = p[2], GUID = Guid.Parse(p[1]), dataType = new ForgeTypeId(p[3]) };
                d.ParameterType = d.dataType == SpecTypeId.Number ? ParameterType.Number : d.dataType == SpecTypeId.String.MultilineText ? ParameterType.MultilineText : ParameterType.Text;
                g.Definitions.items.Add(d);
            }
        }
        public string Filename { get; }
        public DefinitionGroups Groups { get; }
        internal void Save(string group, ExternalDefinition d) =>
            File.AppendAllLines(Filename, new[] { "PARAM\t" + d.GUID + "\t" + d.Name + "\t" + d.GetDataType().TypeId + "\t" + group });
    }
}
