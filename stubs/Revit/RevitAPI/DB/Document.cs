// Stand-in for the Revit host's Document, Transaction and Application: an in-memory document of elements read from a plain text file (see ../README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        internal readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        internal Transaction openTransaction;
        internal long nextId = 1000000;
        internal readonly Dictionary<long, ElementId> defaultTypes = new Dictionary<long, ElementId>();
        internal readonly Dictionary<long, string> lines = new Dictionary<long, string>();

        public Document() { Create = new Creation.Document(this); Settings = new Settings(this); ParameterBindings = new BindingMap(this); }
        public BindingMap ParameterBindings { get; }
        public ProjectLocation ActiveProjectLocation { get; internal set; } = new ProjectLocation { name = "Internal" };
        /// <summary>Loads a tag or family file: its type takes the name given, its family the file's name.</summary>
        public bool LoadFamilySymbol(string filename, string symbolName, out FamilySymbol symbol)
        {
            // The file's contents are never read. Each call makes a new family and type from the
            // names alone, even when a family of that name is already loaded, unlike Revit, which
            // loads the family from the file.
            CheckModifiable();
            symbol = null;
            if (!System.IO.File.Exists(filename)) return false;
            var familyName = System.IO.Path.GetFileNameWithoutExtension(filename);
            var family = Add(new Family { name = familyName });
            symbol = Add(new FamilySymbol { name = symbolName, familyId = family.Id, FamilyName = familyName });
            return true;
        }
        public string Title { get; internal set; } = "Untitled";
        public string PathName { get; internal set; } = "";
        public bool IsLinked { get; internal set; }
        public ApplicationServices.Application Application { get; internal set; }
        public Creation.Document Create { get; }
        public Settings Settings { get; }
        public View ActiveView { get; internal set; }

        public PhaseArray Phases
        {
            // Phases deleted in this session are listed too, unlike Revit.
            get { var a = new PhaseArray(); a.items.AddRange(elements.Values.OfType<Phase>()); return a; }
        }

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out var e) && !e.deleted ? e : null;
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId && !e.deleted);

        public ICollection<ElementId> Delete(ElementId id)
        {
            CheckModifiable();
            var removed = new List<ElementId>();
            var e = GetElement(id);
            if (e == null) return removed;
            e.deleted = true;
            removed.Add(id);
            // Elements hosted by the deleted one go with it, as in the host.
            foreach (var child in elements.Values.OfType<FamilyInstance>().Where(f => !f.deleted && f.hostId == id).ToList())
                removed.AddRange(Delete(child.Id));
            return removed;
        }
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            var removed = new List<ElementId>();
            foreach (var id in ids.ToList()) removed.AddRange(Delete(id));
            return removed;
        }

        public Room GetRoomAtPoint(XYZ point, Phase phase) =>
            elements.Values.OfType<Room>().FirstOrDefault(r => !r.deleted && (phase == null || r.phaseId == ElementId.InvalidElementId || r.phaseId == phase.Id) && r.IsPointInRoom(point));

        /// <summary>
        /// Only the text note group gives a type here. Every other group gives an invalid id,
        /// unlike Revit, which returns the group's default type.
        /// </summary>
        public ElementId GetDefaultElementTypeId(ElementTypeGroup group) =>
            group == ElementTypeGroup.TextNoteType ? elements.Values.OfType<TextNoteType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId : ElementId.InvalidElementId;
        public ElementId GetDefaultFamilyTypeId(ElementId categoryId) => defaultTypes.TryGetValue(categoryId.Value, out var id) ? id : ElementId.InvalidElementId;
        public void SetDefaultFamilyTypeId(ElementId categoryId, ElementId typeId) { CheckModifiable(); defaultTypes[categoryId.Value] = typeId; }

        public void Paint(ElementId elementId, Face face, ElementId materialId) { CheckModifiable(); face.paintMaterialId = materialId; }
        public void RemovePaint(ElementId elementId, Face face) { CheckModifiable(); face.paintMaterialId = null; }
        /// <summary>
        /// Does nothing here, unlike Revit, which brings the model's geometry up to date.
        /// </summary>
        public void Regenerate() { }

        public void SaveAs(string path)
        {
            // Only elements read from a file are written, as the lines they were read from.
            // Elements made in the session are not saved, unlike Revit.
            DocumentFile.Write(this, path);
            PathName = path;
            Title = System.IO.Path.GetFileName(path);
        }
        /// <summary>
        /// Ignores saveModified and neither saves nor closes anything, unlike Revit, which closes
        /// the document.
        /// </summary>
        public bool Close(bool saveModified) { return true; }
        public void Dispose() { }

        // ---- stand-in internals ----
        internal void CheckModifiable()
        {
            if (openTransaction == null)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }
        internal T Add<T>(T e, long id = 0) where T : Element
        {
            if (id == 0) { while (elements.ContainsKey(nextId)) nextId++; id = nextId++; }
            e.Id = new ElementId(id);
            e.Document = this;
            elements[id] = e;
            return e;
        }
        internal T AddNew<T>(T e) where T : Element { CheckModifiable(); return Add(e); }
        internal IEnumerable<Element> LiveElements => elements.Values.Where(e => !e.deleted);
    }

    public class Settings
    {
        readonly Document doc;
        internal Settings(Document d) { doc = d; }
        public Categories Categories
        {
            get
            {
                var c = new Categories();
                // Lists only the categories of live elements, unlike Revit, which lists every
                // category of the document.
                foreach (var cat in doc.LiveElements.Where(e => e.Category != null).Select(e => e.Category.BuiltInCategory).Distinct())
                    c.items.Add(new Category(cat));
                return c;
            }
        }
    }
    public class Categories : System.Collections.IEnumerable
    {
        internal readonly List<Category> items = new List<Category>();
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum ElementTypeGroup { TextNoteType, ViewTypeFloorPlan, ViewType3D }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    /// <summary>Opens a change on the document; RollBack (or Dispose while started) puts every element back as it was at Start.</summary>
    public class Transaction : IDisposable
    {
        readonly Document doc;
        List<Tuple<Element, Dictionary<string, Tuple<StorageType, object>>, Dictionary<Guid, Entity>, bool>> snapshot;
        HashSet<long> ids;
        TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name) { doc = document; Name = name; }
        public string Name { get; set; }
        public TransactionStatus Start()
        {
            if (doc.openTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction is already open on this document.");
            ids = new HashSet<long>(doc.elements.Keys);
            snapshot = doc.elements.Values.Select(e => Tuple.Create(e,
                e.parameters.ToDictionary(p => p.Key, p => Tuple.Create(p.Value.StorageType, p.Value.value)),
                e.entities.ToDictionary(x => x.Key, x => x.Value), e.deleted)).ToList();
            doc.openTransaction = this;
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            doc.openTransaction = null;
            return status = TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            // Rollback removes elements added since Start and restores each element's parameters,
            // entities and deleted flag. Other properties changed in the transaction stay changed,
            // unlike Revit, which undoes every change.
            foreach (var id in doc.elements.Keys.Where(k => !ids.Contains(k)).ToList()) doc.elements.Remove(id);
            foreach (var s in snapshot)
            {
                var e = s.Item1;
                e.parameters.Clear();
                foreach (var p in s.Item2) e.parameters[p.Key] = new Parameter(e, p.Key, p.Value.Item1, p.Value.Item2);
                e.entities.Clear();
                foreach (var x in s.Item3) e.entities[x.Key] = x.Value;
                e.deleted = s.Item4;
            }
            doc.openTransaction = null;
            return status = TransactionStatus.RolledBack;
        }
        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    public class Document
    {
        readonly DB.Document doc;
        internal Document(DB.Document d) { doc = d; }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) =>
            doc.AddNew(new ModelCurve { GeometryCurve = curve, SketchPlane = sketchPlane, Category = new Category(BuiltInCategory.OST_Lines) });

        public DB.Architecture.RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            var tag = doc.AddNew(new DB.Architecture.RoomTag { roomId = roomId.HostElementId != ElementId.InvalidElementId ? roomId.HostElementId : roomId.LinkedElementId, OwnerViewId = viewId, Category = new Category(BuiltInCategory.OST_RoomTags) });
            tag.Location = new LocationPoint(new XYZ(point.U, point.V, 0));
            tag.typeId = doc.GetDefaultFamilyTypeId(new ElementId(BuiltInCategory.OST_RoomTags));
            return tag;
        }
    }

    public class Application
    {
        public Options NewGeometryOptions() => new Options();
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categories) => new InstanceBinding(categories);
        public TypeBinding NewTypeBinding(CategorySet categories) => new TypeBinding(categories);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    /// <summary>The host session: release numbers and document opening.</summary>
    public class Application
    {
        public Application() { Create = new Creation.Application(); }
        public string VersionNumber { get; set; } = "2024";
        public string SubVersionNumber { get; set; } = "2024.0";
        public Creation.Application Create { get; }
        public string SharedParametersFilename { get; set; } = "";
        public double ShortCurveTolerance => 0.00256026455729167;
        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename) ? null : new DefinitionFile(SharedParametersFilename);

        /// <summary>Reads a stand-in document file (format in stubs/Revit/README.md).</summary>
        public Document OpenDocumentFile(string path)
        {
            var doc = DocumentFile.Read(path);
            doc.Application = this;
            foreach (var link in doc.LiveElements.OfType<RevitLinkInstance>())
                if (link.linkDocument != null) link.linkDocument.Application = this;
            return doc;
        }
    }
}
