// Stand-in for the AutoCAD host's drawing database (Autodesk.AutoCAD.DatabaseServices in acdbmgd):
// object ids and handles, the in-memory database with its tables and dictionaries, transactions that
// commit or roll back, result buffers, and the host services the project asks for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("accoremgd")]

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public enum DxfCode
    {
        Invalid = -9999, Operator = -4, Start = 0, Text = 1, XRefPath = 1, ShapeName = 2, BlockName = 2, LayerName = 8,
        Handle = 5, LinetypeName = 6, TextStyleName = 7, XCoordinate = 10, Real = 40, Int16 = 70, Int32 = 90,
        Color = 62, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002,
        ExtendedDataLayerName = 1003, ExtendedDataBinaryChunk = 1004, ExtendedDataHandle = 1005,
        ExtendedDataXCoordinate = 1010, ExtendedDataWorldXCoordinate = 1011, ExtendedDataReal = 1040,
        ExtendedDataDist = 1041, ExtendedDataScale = 1042, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071,
    }

    public enum DwgVersion { Current = 0, AC1024 = 29, AC1027 = 31, AC1032 = 33, Newest = 33 }
    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }
    public enum FindFileHint { Default = 0, FontFile = 1, CompiledShapeFile = 2, TrueTypeFontFile = 3, EmbeddedImageFile = 4, XRefDrawing = 5, PatternFile = 6, ARXApplication = 7, FontMapFile = 8, UnderlayFile = 9, DataLinkFile = 10, PhotometricWebFile = 11, MaterialMapFile = 12, CloudOrProjectFile = 13 }

    public struct Handle
    {
        public long Value { get; }
        public Handle(long value) { Value = value; }
        public override string ToString() => Value.ToString("X");
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly Database Db;
        internal readonly long H;
        internal ObjectId(Database db, long h) { Db = db; H = h; }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Db == null || H == 0;
        internal DBObject Target => IsNull ? null : Db.Find(H);
        public bool IsValid => Target != null;
        public bool IsErased => Target?.IsErased ?? false;
        public Handle Handle => new Handle(H);
        /// <summary>Unique over every database of the session: the database's serial in the high bits.</summary>
        public IntPtr OldIdPtr => IsNull ? IntPtr.Zero : new IntPtr(((long)Db.Serial << 40) | H);
        public long OldId => OldIdPtr.ToInt64();
        public RXClass ObjectClass => Target == null ? null : RXObject.GetClass(Target.GetType());

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false, false);
        public DBObject GetObject(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            var t = Db?.TransactionManager.TopTransaction;
            if (t == null) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            return t.GetObject(this, mode, openErased, forceOpenOnLockedLayer);
        }

        public int CompareTo(ObjectId other) => OldId.CompareTo(other.OldId);
        public static bool operator ==(ObjectId a, ObjectId b) => a.IsNull && b.IsNull || a.Db == b.Db && a.H == b.H;
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId id && id == this;
        public override int GetHashCode() => IsNull ? 0 : H.GetHashCode() ^ Db.Serial;
        public override string ToString() => $"({OldId})";
    }

    public class ObjectIdCollection : List<ObjectId>, IDisposable
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
        /// <summary>
        /// Dispose does nothing in this stub; the host's ObjectIdCollection wraps native memory
        /// that Dispose releases.
        /// </summary>
        public void Dispose() { }
    }

    public class DBObjectCollection : List<DBObject>, IDisposable
    {
        public void Dispose() { }
    }

    public struct TypedValue
    {
        public short TypeCode { get; }
        public object Value { get; }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public override string ToString() => $"({TypeCode},{Value})";

        /// <summary>The value as the host stores it for its group code: texts never null, numbers in the code's number type.</summary>
        internal TypedValue Stored()
        {
            int c = TypeCode;
            bool real = (c >= 1040 && c <= 1042) || (c >= 40 && c < 60) || (c >= 140 && c < 150);
            bool int16 = c == 1070 || (c >= 60 && c < 80) || (c >= 170 && c < 180);
            bool int32 = c == 1071 || (c >= 90 && c < 100);
            bool text = (c >= 1000 && c <= 1003) || c == 1005 || (c >= 0 && c < 10) || c == 1;
            if (real && Value != null && !(Value is double)) return new TypedValue(c, Convert.ToDouble(Value, System.Globalization.CultureInfo.InvariantCulture));
            if (int16 && Value != null && !(Value is short)) return new TypedValue(c, Convert.ToInt16(Value, System.Globalization.CultureInfo.InvariantCulture));
            if (int32 && Value != null && !(Value is int)) return new TypedValue(c, Convert.ToInt32(Value, System.Globalization.CultureInfo.InvariantCulture));
            if (text && Value == null) return new TypedValue(c, string.Empty);
            return this;
        }
    }

    public class ResultBuffer : DisposableWrapper, IEnumerable<TypedValue>
    {
        private readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { if (values != null) this.values.AddRange(values); }
        public void Add(TypedValue value) { values.Add(value); }
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
    }

    /// <summary>
    /// A transaction remembers the state of each object it opens; Commit keeps the changes, Abort
    /// (and Dispose without Commit) puts every opened object back and drops the objects it added.
    /// </summary>
    public class Transaction : DisposableWrapper
    {
        private readonly Dictionary<DBObject, object[]> saved = new Dictionary<DBObject, object[]>();
        private readonly List<DBObject> added = new List<DBObject>();
        private bool finished;
        public TransactionManager TransactionManager { get; }
        internal Transaction(TransactionManager tm) { TransactionManager = tm; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (finished) throw new Runtime.Exception(ErrorStatus.NoActiveTransactions);
            if (id.IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            var obj = id.Target ?? throw new Runtime.Exception(ErrorStatus.InvalidInput);
            if (obj.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            // As in the host, an entity on a locked layer opens for write only when forced.
            if (mode == OpenMode.ForWrite && !forceOpenOnLockedLayer && obj is Entity e && !e.LayerId.IsNull && ((LayerTableRecord)e.LayerId.Target).IsLocked)
                throw new Runtime.Exception(ErrorStatus.OnLockedLayer);
            Track(obj);
            obj.Opened(mode);
            return obj;
        }

        internal void Track(DBObject obj)
        {
            if (!saved.ContainsKey(obj) && !added.Contains(obj)) saved[obj] = StateCopier.Save(obj);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            // When add is false the object is still recorded as added here, so an abort removes
            // it; in the host, false takes the object out of the transaction instead.
            if (add && obj.ObjectId.IsNull) obj.Database?.AddObject(obj, obj.OwnerId);
            if (!added.Contains(obj)) added.Add(obj);
            saved.Remove(obj);
        }

        internal void NoteAdded(DBObject obj) { if (!added.Contains(obj)) added.Add(obj); }

        public void Commit()
        {
            if (finished) return;
            finished = true;
            foreach (var o in saved.Keys.Concat(added).ToList()) Overrule.NotifyClose(o);
            var parent = TransactionManager.Pop(this);
            if (parent != null)
            {
                foreach (var kv in saved) if (!parent.saved.ContainsKey(kv.Key) && !parent.added.Contains(kv.Key)) parent.saved[kv.Key] = kv.Value;
                foreach (var o in added) parent.NoteAdded(o);
            }
            TransactionManager.Database.Committed();
        }

        public void Abort()
        {
            if (finished) return;
            finished = true;
            TransactionManager.Pop(this);
            foreach (var kv in saved) StateCopier.Restore(kv.Key, kv.Value);
            foreach (var o in added) o.Database?.RemoveObject(o);
        }

        protected override void OnDispose() { Abort(); }
    }

    public class TransactionManager
    {
        private readonly List<Transaction> stack = new List<Transaction>();
        public Database Database { get; }
        internal TransactionManager(Database db) { Database = db; }
        public Transaction TopTransaction => stack.Count == 0 ? null : stack[stack.Count - 1];
        public Transaction StartTransaction() { var t = new Transaction(this); stack.Add(t); return t; }
        /// <summary>
        /// This stub gives an ordinary transaction that goes on the stack and becomes
        /// TopTransaction; the host's open-close transaction is a separate kind that does not
        /// become the top transaction.
        /// </summary>
        public Transaction StartOpenCloseTransaction() => StartTransaction();
        /// <summary>
        /// Does nothing in this stub, unlike the host, which queues graphics updates for the next
        /// flush.
        /// </summary>
        public void QueueForGraphicsFlush() { }

        internal Transaction Pop(Transaction t)
        {
            int i = stack.LastIndexOf(t);
            if (i >= 0) stack.RemoveRange(i, stack.Count - i);
            return TopTransaction;
        }
    }

    /// <summary>Saves and restores the fields of a database object for transaction rollback.</summary>
    internal static class StateCopier
    {
        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(DisposableWrapper); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        private static object Copy(object v)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (v is IList list && !t.IsArray)
            {
                // Lists (and the host's collections built on them) are copied item by item.
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var x in list) copy.Add(x);
                return copy;
            }
            return v;
        }

        public static object[] Save(DBObject o) => Fields(o.GetType()).Select(f => Copy(f.GetValue(o))).ToArray();

        public static void Restore(DBObject o, object[] state)
        {
            int i = 0;
            foreach (var f in Fields(o.GetType())) f.SetValue(o, Copy(state[i++]));
        }
    }

    public class Database : DisposableWrapper
    {
        private static int serials;
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal long nextHandle = 1;
        /// <summary>The handle the next added object takes back (a drawing file's saved handle); 0 gives it a new one.</summary>
        internal long SavedHandle;
        internal int Serial { get; } = ++serials;

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId ViewTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId GroupDictionaryId { get; private set; }
        public ObjectId TableStyleDictionaryId { get; private set; }
        public ObjectId PaperSpaceVportId { get; private set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public bool TileMode { get; set; } = true;
        public ObjectId CurrentSpaceId => TileMode ? GetModelSpaceId() : ((BlockTable)Find(BlockTableId.H))[BlockTableRecord.PaperSpace];
        public Point3d Extmin { get; private set; } = new Point3d(1e20, 1e20, 1e20);
        public Point3d Extmax { get; private set; } = new Point3d(-1e20, -1e20, -1e20);
        public string Filename { get; private set; } = string.Empty;
        public LayerManager.LayerFilterTree LayerFilters { get; set; } = new LayerManager.LayerFilterTree();



        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // Both constructor arguments are ignored: every database here starts with the default
            // tables and dictionaries. The host builds those only when buildDefaultDrawing is true
            // and otherwise leaves an empty database for ReadDwgFile to fill.
            TransactionManager = new TransactionManager(this);
            var bt = new BlockTable(); BlockTableId = AddObject(bt, ObjectId.Null);
            var ms = new BlockTableRecord { Name = BlockTableRecord.ModelSpace }; bt.Add(ms);
            var ps = new BlockTableRecord { Name = BlockTableRecord.PaperSpace }; bt.Add(ps);
            // The layout's paper viewport (number 1) and one model viewport (number 2) on it.
            PaperSpaceVportId = ps.AppendEntity(new Viewport { Number = 1, CenterPoint = new Point3d(148.5, 105, 0) });
            ps.AppendEntity(new Viewport { Number = 2, CenterPoint = new Point3d(148.5, 105, 0), Width = 250, Height = 180, ViewHeight = 180 });
            var lt = new LayerTable(); LayerTableId = AddObject(lt, ObjectId.Null);
            var l0 = new LayerTableRecord { Name = "0" }; lt.Add(l0); Clayer = l0.ObjectId;
            var ra = new RegAppTable(); RegAppTableId = AddObject(ra, ObjectId.Null);
            ra.Add(new RegAppTableRecord { Name = "ACAD" });
            var ts = new TextStyleTable(); TextStyleTableId = AddObject(ts, ObjectId.Null);
            var st = new TextStyleTableRecord { Name = "Standard" }; ts.Add(st); Textstyle = st.ObjectId;
            var ltt = new LinetypeTable(); AddObject(ltt, ObjectId.Null);
            // Only ByLayer and Continuous are made here; the host's default linetype table also
            // has ByBlock.
            ltt.Add(new LinetypeTableRecord { Name = "ByLayer" }); ltt.Add(new LinetypeTableRecord { Name = "Continuous" });
            ViewTableId = AddObject(new ViewTable(), ObjectId.Null);
            var nod = new DBDictionary(); NamedObjectsDictionaryId = AddObject(nod, ObjectId.Null);
            var groups = new DBDictionary(); nod.SetAt("ACAD_GROUP", groups); GroupDictionaryId = groups.ObjectId;
            var tstyles = new DBDictionary(); nod.SetAt("ACAD_TABLESTYLE", tstyles); TableStyleDictionaryId = tstyles.ObjectId;
            var stdStyle = new TableStyle { Name = "Standard" }; tstyles.SetAt("Standard", stdStyle);
            // The layout dictionary is left empty here, while the host's default drawing lists its
            // layouts in it.
            nod.SetAt("ACAD_LAYOUT", new DBDictionary());
        }

        internal DBObject Find(long h) => objects.TryGetValue(h, out var o) ? o : null;
        internal IEnumerable<DBObject> AllObjects => objects.Values;

        /// <summary>Gives the object a handle in this database; the current transaction, if any, takes it as added.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (!obj.ObjectId.IsNull) return obj.ObjectId;
            var id = new ObjectId(this, SavedHandle > 0 && Find(SavedHandle) == null ? SavedHandle : nextHandle++);
            SavedHandle = 0;
            objects[id.H] = obj;
            obj.Attach(this, id, owner);
            obj.Attached();
            TransactionManager.TopTransaction?.NoteAdded(obj);
            return id;
        }

        internal void RemoveObject(DBObject obj)
        {
            if (obj.ObjectId.Db == this) objects.Remove(obj.ObjectId.H);
            obj.Detach();
        }

        /// <summary>True once a transaction has committed changes since the drawing was read or saved (DBMOD).</summary>
        internal bool Modified { get; set; }

        internal void Committed() { Modified = true; }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            // createIfNotFound and identifier are ignored. A handle with no object always throws
            // KeyNotFound here, whereas the host can create an id when createIfNotFound is true.
            if (objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        }

        public bool TryGetObjectId(Handle objHandle, out ObjectId id)
        {
            id = objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
            return !id.IsNull;
        }

        internal ObjectId GetModelSpaceId() => ((BlockTable)Find(BlockTableId.H))[BlockTableRecord.ModelSpace];

        /// <summary>Recomputes Extmin/Extmax from the visible entities of model space.</summary>
        public void UpdateExt(bool bBestFit)
        {
            // bBestFit is ignored. Only model space is measured, and an entity whose
            // GeometricExtents throws is skipped.
            var ms = (BlockTableRecord)GetModelSpaceId().Target;
            Extents3d? ext = null;
            foreach (var id in ms)
            {
                if (!(id.Target is Entity e) || e.IsErased) continue;
                try
                {
                    var g = e.GeometricExtents;
                    if (ext == null) ext = g; else { var x = ext.Value; x.AddExtents(g); ext = x; }
                }
                catch (Runtime.Exception) { }
            }
            if (ext != null) { Extmin = ext.Value.MinPoint; Extmax = ext.Value.MaxPoint; }
        }

        /// <summary>
        /// Keeps in ids only the objects nothing refers to: layers with no entity on them (and not
        /// layer 0 or the current layer), blocks with no reference, other objects as they are.
        /// </summary>
        public void Purge(ObjectIdCollection ids)
        {
            // Only layers and block definitions are checked for references here. Any other id
            // stays in the collection as purgeable, whereas the host also drops other objects that
            // something refers to.
            var live = objects.Values.Where(o => !o.IsErased).ToList();
            ids.RemoveAll(id =>
            {
                var o = id.Target;
                if (o is LayerTableRecord l)
                    return l.Name == "0" || id == Clayer || live.OfType<Entity>().Any(e => e.LayerId == id);
                if (o is BlockTableRecord b)
                    return b.Name.StartsWith("*") || live.OfType<BlockReference>().Any(r => r.BlockTableRecord == id);
                return false;
            });
        }

        /// <summary>Reads a drawing in the stand-in's text format (see stubs/AutoCAD/README.md).</summary>
        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            DrawingFile.Read(this, fileName);
            Filename = Path.GetFullPath(fileName);
            Modified = false;
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) =>
            ReadDwgFile(fileName, FileShare.Read, allowCPConversion, password);

        public void SaveAs(string fileName, DwgVersion version)
        {
            // version is ignored; the text format is written whatever DwgVersion is asked for.
            DrawingFile.Write(this, fileName);
            Filename = Path.GetFullPath(fileName);
            Modified = false;
        }

        /// <summary>Copies the model space of another drawing into a block definition of this one named blockName.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            using (var tr = TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(BlockTableId, OpenMode.ForWrite);
                var btr = new BlockTableRecord { Name = blockName };
                bt.Add(btr);
                tr.AddNewlyCreatedDBObject(btr, true);
                foreach (ObjectId id in (BlockTableRecord)dataBase.GetModelSpaceId().Target)
                    if (id.Target is Entity e && !e.IsErased)
                    {
                        var c = (Entity)e.Clone();
                        // Layers are not copied from the source drawing here, unlike the host's
                        // Insert. A clone whose layer this drawing lacks is moved to layer 0, and
                        // preserveSourceDatabase is ignored.
                        if (!((LayerTable)LayerTableId.Target).Has(c.Layer)) c.Layer = "0";
                        btr.AppendEntity(c);
                        tr.AddNewlyCreatedDBObject(c, true);
                    }
                tr.Commit();
                return btr.ObjectId;
            }
        }

        protected override void OnDispose() { }
    }

    public sealed class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();
        public static Database WorkingDatabase { get; set; }
        public string UserRegistryProductRootKey => @"Software\Autodesk\AutoCAD\StandIn";

        /// <summary>The full path of a file named relative to the drawing's folder or the working folder; throws when missing.</summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // hint is ignored. Only the name as given (relative to the working folder) and the
                // drawing's own folder are tried, whereas the host also searches its support
                // paths.
                if (File.Exists(fileName)) return Path.GetFullPath(fileName);
                var dir = string.IsNullOrEmpty(database?.Filename) ? null : Path.GetDirectoryName(database.Filename);
                if (dir != null && File.Exists(Path.Combine(dir, fileName))) return Path.Combine(dir, fileName);
            }
            throw new Runtime.Exception(ErrorStatus.KeyNotFound, "File not found: " + fileName);
        }
    }

    public static class SymbolUtilityServices
    {
        private static readonly char[] Invalid = { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };

        /// <summary>Throws for an empty name or one holding a character a symbol name may not have.</summary>
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Any(c => Invalid.Contains(c) && !(allowVerticalBar && c == '|')))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, "Invalid symbol name: " + name);
        }

        public static ObjectId GetBlockModelSpaceId(Database db) => db.GetModelSpaceId();
    }
}
