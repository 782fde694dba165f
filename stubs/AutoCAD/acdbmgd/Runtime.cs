// Stand-in for the AutoCAD host's runtime types (Autodesk.AutoCAD.Runtime in acdbmgd): the wrapper base
// of database objects, the host exception, command and extension-application attributes, the progress meter.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Wrappers here compare by reference, whereas AutoCAD's DisposableWrapper equality compares
    /// the wrapped unmanaged pointers, so two wrappers of one object count as different in this
    /// stub.
    /// </summary>
    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; internal set; }
        /// <summary>Disposing a wrapper keeps a database object in its database: it only closes this handle.</summary>
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; OnDispose(); }
        protected virtual void OnDispose() { }
        public static bool operator ==(DisposableWrapper a, DisposableWrapper b) => ReferenceEquals(a, b);
        public static bool operator !=(DisposableWrapper a, DisposableWrapper b) => !ReferenceEquals(a, b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();
    }

    public abstract class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type t) => new RXClass(t);
        /// <summary>A copy of the object; database objects copy outside any database.</summary>
        public virtual object Clone() => MemberwiseClone();
    }

    public class RXClass
    {
        internal Type Type { get; }
        internal RXClass(Type t) { Type = t; }
        private static readonly System.Collections.Generic.Dictionary<string, string> dxf = new System.Collections.Generic.Dictionary<string, string>
        {
            { "Polyline", "LWPOLYLINE" }, { "Polyline3d", "POLYLINE" }, { "PolyFaceMesh", "POLYLINE" }, { "PolygonMesh", "POLYLINE" },
            { "Solid3d", "3DSOLID" }, { "Face", "3DFACE" }, { "DBText", "TEXT" }, { "DBPoint", "POINT" }, { "BlockReference", "INSERT" },
            { "SubDMesh", "MESH" }, { "Table", "ACAD_TABLE" }, { "RasterImage", "IMAGE" }, { "Xrecord", "XRECORD" }, { "DBDictionary", "DICTIONARY" },
        };
        /// <summary>The entity's name in drawing files and selection filters, e.g. LWPOLYLINE for a Polyline.</summary>
        public string DxfName => dxf.TryGetValue(Type.Name, out var n) ? n : Type.Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
        public override bool Equals(object obj) => obj is RXClass c && c.Type == Type;
        public override int GetHashCode() => Type.GetHashCode();
        public static bool operator ==(RXClass a, RXClass b) => Equals(a, b);
        public static bool operator !=(RXClass a, RXClass b) => !Equals(a, b);
    }

    public enum ErrorStatus
    {
        OK = 0, InvalidInput = 5, NotApplicable = 3, KeyNotFound = 27, NullObjectId = 28, WasErased = 87,
        NotOpenForWrite = 80, DuplicateKey = 63, InvalidIndex = 125, UserBreak = 1, NotImplementedYet = 2,
        GeneralModelingFailure = 258, DegenerateGeometry = 139, InvalidDxfCode = 40, RegappIdNotFound = 199,
        DuplicateRecordName = 76, ObjectToBeDeleted = 64, NoActiveTransactions = 85, InvalidKey = 56, OnLockedLayer = 174,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base(status.ToString()) { }
        /// <summary>
        /// The status is dropped here: unlike AutoCAD's exception, this one has no ErrorStatus
        /// property to read it back from.
        /// </summary>
        public Exception(ErrorStatus status, string message) : base(message) { }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public string GlobalName { get; }
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        /// <summary>
        /// The type argument is ignored in this stub, whereas AutoCAD's attribute keeps it in its
        /// Type property.
        /// </summary>
        public ExtensionApplicationAttribute(Type type) { }
    }

    /// <summary>The host's status-bar progress meter: here it reports its steps on standard output.</summary>
    public class ProgressMeter : DisposableWrapper
    {
        private int limit, pos;
        private string text;
        public void SetLimit(int max) { limit = max; }
        public void Start(string displayString) { text = displayString; pos = 0; Console.WriteLine(displayString); }
        public void MeterProgress() { pos++; }
        public void Stop() { Console.WriteLine($"{text} {pos}/{limit}"); }
    }
}
