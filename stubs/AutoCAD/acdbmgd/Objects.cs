// Stand-in for the AutoCAD host's non-graphic database objects (Autodesk.AutoCAD.DatabaseServices in
// acdbmgd): the object base with its XData and extension dictionary, dictionaries, xrecords, groups,
// the symbol tables (blocks, layers, registered applications, text styles) and extents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : Drawable
    {
        private Database database;
        private ObjectId objectId;
        private ObjectId ownerId;
        private bool erased;
        private ObjectId extensionDictionary;
        private List<TypedValue> xdata = new List<TypedValue>();
        private bool writeEnabled;

        internal void Attach(Database db, ObjectId id, ObjectId owner) { database = db; objectId = id; if (!owner.IsNull) ownerId = owner; }
        internal void Detach() { objectId = ObjectId.Null; }
        /// <summary>Called once the object has its id, so it can put the sub-objects it owns in the database.</summary>
        internal virtual void Attached() { }
        internal void SetOwner(ObjectId owner) { ownerId = owner; }

        /// <summary>Called by a transaction when it hands this object out: the wrapper is live again.</summary>
        internal void Opened(OpenMode mode)
        {
            IsDisposed = false;
            writeEnabled = mode == OpenMode.ForWrite;
            Overrule.NotifyOpen(this, mode);
        }

        public Database Database => database;
        public ObjectId ObjectId => objectId;
        public override ObjectId Id => objectId;
        public ObjectId OwnerId => ownerId;
        public Handle Handle => objectId.Handle;
        public bool IsErased => erased;
        public ObjectId ExtensionDictionary => extensionDictionary;

        public void UpgradeOpen() { writeEnabled = true; Overrule.NotifyOpen(this, OpenMode.ForWrite); }
        public void DowngradeOpen() { writeEnabled = false; }
        public void Erase() => Erase(true);
        /// <summary>
        /// Write mode is not checked here, so an object opened only for read can still be erased,
        /// unlike the host, which throws eNotOpenForWrite.
        /// </summary>
        public virtual void Erase(bool erasing)
        {
            TrackChange();
            erased = erasing;
        }

        /// <summary>Puts this object under the current transaction's watch before it is changed outside GetObject.</summary>
        internal void TrackChange() => database?.TransactionManager.TopTransaction?.Track(this);

        public void CreateExtensionDictionary()
        {
            if (!extensionDictionary.IsNull && extensionDictionary.IsValid && !extensionDictionary.IsErased) return;
            if (database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Object is not in a database.");
            TrackChange();
            var d = new DBDictionary();
            extensionDictionary = database.AddObject(d, objectId);
        }

        /// <summary>
        /// All applications' extended data, each block starting with its (1001, name) item; null
        /// when there is none. Setting it replaces the blocks of the applications it names.
        /// </summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                if (value == null) return;
                TrackChange();
                foreach (var block in Split(value.AsArray().Select(v => v.Stored()).ToArray()))
                {
                    string app = (string)block[0].Value;
                    var rest = Split(xdata.ToArray()).Where(b => !string.Equals((string)b[0].Value, app, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (block.Count > 1) rest.Add(block);
                    xdata = rest.SelectMany(b => b).ToList();
                }
            }
        }

        private static List<List<TypedValue>> Split(TypedValue[] values)
        {
            var r = new List<List<TypedValue>>();
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName) r.Add(new List<TypedValue> { v });
                else if (r.Count == 0) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Extended data must start with an application name.");
                else r[r.Count - 1].Add(v);
            }
            return r;
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var block = Split(xdata.ToArray()).FirstOrDefault(b => string.Equals((string)b[0].Value, applicationName, StringComparison.OrdinalIgnoreCase));
            return block == null ? null : new ResultBuffer(block.ToArray());
        }

        /// <summary>A copy that is in no database, with this object's data and no id.</summary>
        public override object Clone()
        {
            var c = (DBObject)MemberwiseClone();
            c.database = null; c.objectId = ObjectId.Null; c.ownerId = ObjectId.Null; c.extensionDictionary = ObjectId.Null;
            c.xdata = new List<TypedValue>(xdata);
            c.IsDisposed = false;
            c.CloneLists();
            return c;
        }

        /// <summary>Lets a subclass copy the lists it holds so a clone does not share them.</summary>
        protected virtual void CloneLists()
        {
            StateCopier.Restore(this, StateCopier.Save(this));
        }
    }

    public struct DBDictionaryEntry
    {
        public string Key { get; }
        public ObjectId Value { get; }
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
    }

    public class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>, IDictionaryEnumerator
    {
        private readonly List<DBDictionaryEntry> entries;
        private int pos = -1;
        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries) { this.entries = entries; }
        public DBDictionaryEntry Current => entries[pos];
        object IEnumerator.Current => Current;
        public string Key => Current.Key;
        public ObjectId Value => Current.Value;
        object IDictionaryEnumerator.Key => Key;
        object IDictionaryEnumerator.Value => Value;
        public DictionaryEntry Entry => new DictionaryEntry(Key, Value);
        public bool MoveNext() => ++pos < entries.Count;
        public void Reset() { pos = -1; }
        public void Dispose() { }
    }

    /// <summary>A dictionary of named objects; names compare without case, as in the host.</summary>
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private List<DBDictionaryEntry> entries = new List<DBDictionaryEntry>();

        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string key) { int i = IndexOf(key); return i >= 0 && !entries[i].Value.IsErased; }

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0 || entries[i].Value.IsErased) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Key not found: " + key);
            return entries[i].Value;
        }

        public ObjectId this[string key] => GetAt(key);

        public ObjectId SetAt(string key, DBObject value)
        {
            TrackChange();
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Dictionary is not in a database.");
            var id = Database.AddObject(value, ObjectId);
            value.SetOwner(ObjectId);
            int i = IndexOf(key);
            if (i >= 0) entries[i] = new DBDictionaryEntry(key, id); else entries.Add(new DBDictionaryEntry(key, id));
            return id;
        }

        public ObjectId Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Key not found: " + key);
            TrackChange();
            var id = entries[i].Value;
            entries.RemoveAt(i);
            return id;
        }

        public void Remove(ObjectId id)
        {
            TrackChange();
            entries.RemoveAll(e => e.Value == id);
        }

        public string NameAt(ObjectId id) => entries.FirstOrDefault(e => e.Value == id).Key;

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(entries.Where(e => !e.Value.IsErased).ToList());
        IEnumerator<DBDictionaryEntry> IEnumerable<DBDictionaryEntry>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        private List<TypedValue> data = new List<TypedValue>();
        /// <summary>The record's values: a copy on reading, null when empty.</summary>
        public ResultBuffer Data
        {
            get => data.Count == 0 ? null : new ResultBuffer(data.ToArray());
            set { TrackChange(); data = value == null ? new List<TypedValue>() : value.AsArray().Select(v => v.Stored()).ToList(); }
        }
    }

    public class Group : DBObject
    {
        private string name;
        private bool selectable = true;
        private List<ObjectId> items = new List<ObjectId>();

        public Group(string grpDesc, bool selectable) { Description = grpDesc; this.selectable = selectable; }

        public string Description { get; set; }
        public string Name
        {
            get => name ?? (Database == null || OwnerId.IsNull ? string.Empty : (OwnerId.Target as DBDictionary)?.NameAt(ObjectId) ?? string.Empty);
            set { TrackChange(); if (!OwnerId.IsNull && OwnerId.Target is DBDictionary d) { var id = d.Remove(Name); d.SetAt(value, this); } name = null; }
        }
        public bool Selectable { get => selectable; set { TrackChange(); selectable = value; } }
        public int NumEntities => items.Count(i => i.IsValid && !i.IsErased);
        public ObjectId[] GetAllEntityIds() => items.Where(i => i.IsValid && !i.IsErased).ToArray();

        public void Append(ObjectId id) { TrackChange(); if (!items.Contains(id)) items.Add(id); }
        public void Append(ObjectIdCollection ids) { foreach (ObjectId id in ids) Append(id); }
        public void InsertAt(int index, ObjectId id) { TrackChange(); if (!items.Contains(id)) items.Insert(Math.Min(index, items.Count), id); }
        public void InsertAt(int index, ObjectIdCollection ids) { foreach (ObjectId id in ids.Cast<ObjectId>().Reverse()) InsertAt(index, id); }
        public void Clear() { TrackChange(); items.Clear(); }

        /// <summary>Shows or hides every entity of the group.</summary>
        public void SetVisibility(bool visible)
        {
            foreach (var id in GetAllEntityIds()) if (id.Target is Entity e) { e.TrackChange(); e.Visible = visible; }
        }

    }

    public abstract class SymbolTableRecord : DBObject
    {
        private string name = string.Empty;
        public string Name
        {
            get => name;
            set { TrackChange(); name = value; }
        }
    }

    /// <summary>A table of named records; names compare without case.</summary>
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> records = new List<ObjectId>();

        private IEnumerable<ObjectId> Live => records.Where(r => r.IsValid && !r.IsErased);

        public bool Has(string key) => Live.Any(r => string.Equals(((SymbolTableRecord)r.Target).Name, key, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string key]
        {
            get
            {
                foreach (var r in Live) if (string.Equals(((SymbolTableRecord)r.Target).Name, key, StringComparison.OrdinalIgnoreCase)) return r;
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Key not found: " + key);
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "A record needs a name.");
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, "Duplicate record name: " + value.Name);
            TrackChange();
            var id = Database.AddObject(value, ObjectId);
            value.SetOwner(ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTable : SymbolTable { }
    public class LayerTable : SymbolTable { }
    public class RegAppTable : SymbolTable { }
    public class TextStyleTable : SymbolTable { }
    public class LinetypeTable : SymbolTable { }
    public class ViewTable : SymbolTable { }

    public class RegAppTableRecord : SymbolTableRecord { }
    public class ViewTableRecord : SymbolTableRecord
    {
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
    }
    public class LinetypeTableRecord : SymbolTableRecord { }
    public struct FontDescriptor
    {
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
        /// <summary>
        /// The typeface is dropped, so no font name is kept, unlike the host's descriptor, which
        /// stores it.
        /// </summary>
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily)
        { Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily; }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public FontDescriptor Font { get; set; } = new FontDescriptor("txt", false, false, 0, 0);
    }

    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9,
        LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30,
        LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
        LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140,
        LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211,
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        private Colors.Color color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public Colors.Color Color { get => color; set { TrackChange(); color = value; } }
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
        public Colors.Transparency Transparency { get; set; }
    }

    /// <summary>A block definition: the entities it owns, in order.</summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        private List<ObjectId> entities = new List<ObjectId>();

        public Point3d Origin { get; set; }
        public UnitsValue Units { get; set; }
        /// <summary>
        /// Every block reads as a plain local block with no xref status and no xref database,
        /// unlike the host, which reports attached drawings.
        /// </summary>
        public bool IsFromExternalReference => false;
        public XrefStatus XrefStatus => XrefStatus.NotAnXref;
        public Database GetXrefDatabase(bool incrementCount) => null;

        /// <summary>
        /// Both flags are ignored, and only references that name this block directly are found,
        /// whereas the host can also return references nested in other blocks when directOnly is
        /// false.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity) =>
            new ObjectIdCollection(Database.AllObjects.OfType<BlockReference>().Where(r => !r.IsErased && r.BlockTableRecord == ObjectId).Select(r => r.ObjectId).ToArray());

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "Block is not in a database.");
            TrackChange();
            var id = Database.AddObject(entity, ObjectId);
            entity.SetOwner(ObjectId);
            if (entity.LayerId.IsNull) entity.LayerId = Database.Clayer;
            entities.Add(id);
            return id;
        }

        private IEnumerable<ObjectId> Live => entities.Where(e => e.IsValid && !e.IsErased);
        public IEnumerator<ObjectId> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum XrefStatus { NotAnXref = 0, Resolved = 1, Unloaded = 2, Unreferenced = 3, FileNotFound = 4, Unresolved = 5 }

    public struct Extents2d
    {
        /// <summary>
        /// The bounds are dropped here, unlike the host's struct, which keeps them as its minimum
        /// and maximum points.
        /// </summary>
        public Extents2d(double minX, double minY, double maxX, double maxY) { }
    }

    /// <summary>Overrules the project registers: object overrules hear of each open and close.</summary>
    public abstract class Overrule : RXObject
    {
        private static readonly List<KeyValuePair<RXClass, Overrule>> registered = new List<KeyValuePair<RXClass, Overrule>>();
        public static bool Overruling { get; set; }

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtEnd)
        {
            var kv = new KeyValuePair<RXClass, Overrule>(targetClass, overrule);
            if (addAtEnd) registered.Add(kv); else registered.Insert(0, kv);
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule) => registered.RemoveAll(kv => kv.Value == overrule && kv.Key == targetClass);

        private static IEnumerable<ObjectOverrule> For(DBObject o) =>
            Overruling ? registered.Where(kv => kv.Key.IsDerivedFrom(RXObject.GetClass(typeof(DBObject))) && RXObject.GetClass(o.GetType()).IsDerivedFrom(kv.Key)).Select(kv => kv.Value).OfType<ObjectOverrule>().ToList() : Enumerable.Empty<ObjectOverrule>();

        internal static void NotifyOpen(DBObject o, OpenMode mode) { foreach (var r in For(o)) r.Open(o, mode); }
        internal static void NotifyClose(DBObject o) { foreach (var r in For(o)) r.Close(o); }
    }

    /// <summary>Overrules how entities draw; the stand-in draws nothing on screen, so this only keeps the hooks.</summary>
    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.WorldDraw(wd);
        public virtual bool IsApplicable(RXObject overruledSubject) => true;
    }

    public class ObjectOverrule : Overrule
    {
        public virtual void Open(DBObject dbObject, OpenMode mode) { }
        public virtual void Close(DBObject dbObject) { }
    }
}

namespace Autodesk.AutoCAD.LayerManager
{
    public class LayerFilter
    {
        public string Name { get; set; }
        public string FilterExpression { get; set; }
        public bool AllowDelete => true;
        public LayerFilterCollection NestedFilters { get; } = new LayerFilterCollection();
    }

    public class LayerFilterCollection : List<LayerFilter> { }

    public class LayerFilterTree
    {
        public LayerFilter Root { get; } = new LayerFilter { Name = "All" };
    }
}
