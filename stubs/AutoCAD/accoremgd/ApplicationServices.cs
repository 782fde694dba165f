// Stand-in for the AutoCAD host's application services (Autodesk.AutoCAD.ApplicationServices and
// .Core in accoremgd): the application with its system variables, the document manager that opens
// stand-in drawing files, and documents with their database, editor and lock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public enum DocumentLockMode { None = 0, NotLocked = 0, AutoWrite = 1, NotLockedAutoWrite = 2, ProtectedAutoWrite = 4, Read = 8, Write = 16, ExclusiveWrite = 32 }

    public sealed class DocumentLock : IDisposable
    {
        private readonly Document doc;
        internal DocumentLock(Document doc) { this.doc = doc; doc.Locks++; }
        public void Dispose() { if (doc.Locks > 0) doc.Locks--; }
    }

    public class Document
    {
        internal int Locks;
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; }
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>Command strings sent with SendStringToExecute, for the host to run after the current command.</summary>
        public Queue<string> SentCommands { get; } = new Queue<string>();

        internal Document(Database db, string name)
        {
            Database = db; Name = name;
            Editor = new Editor(this);
        }

        public DocumentLock LockDocument() => new DocumentLock(this);
        public DocumentLockMode LockMode() => Locks > 0 ? DocumentLockMode.Write : DocumentLockMode.NotLocked;

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Console.WriteLine(command.TrimEnd());
            SentCommands.Enqueue(command);
        }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs() { }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        public DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> docs = new List<Document>();
        private Document active;

        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        public Document CurrentDocument => active;

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
                if (value != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs());
            }
        }

        /// <summary>Opens a drawing in the stand-in's text format and makes it the active document.</summary>
        public Document Open(string fileName) => Open(fileName, false);

        public Document Open(string fileName, bool forReadOnly)
        {
            var db = new Database(true, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, string.Empty);
            return Add(new Document(db, Path.GetFullPath(fileName)));
        }

        private Document Add(Document d)
        {
            docs.Add(d);
            MdiActiveDocument = d;
            return d;
        }

        internal void Close(Document d)
        {
            docs.Remove(d);
            if (active == d) MdiActiveDocument = docs.LastOrDefault();
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(d.Name));
        }

        public void CloseAll() { foreach (var d in docs.ToList()) Close(d); }

        public IEnumerator GetEnumerator() => docs.GetEnumerator();
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public string Name { get; }
        public SystemVariableChangedEventArgs(string name) { Name = name; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class MainWindowInfo
    {
        /// <summary>
        /// Always zero in this stub, where AutoCAD gives the window handle of its main frame.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
    }

    /// <summary>The host application: documents, system variables, dialogs shown the Windows Forms way.</summary>
    public static class Application
    {
        private static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "CMDECHO", (short)1 }, { "MENUNAME", "acad" }, { "FILEDIA", (short)1 }, { "OSMODE", (short)0 }, { "TILEMODE", (short)1 },
            { "CLAYER", "0" }, { "INSUNITS", (short)6 }, { "LUNITS", (short)2 }, { "PICKFIRST", (short)1 }, { "DWGNAME", "Drawing1.dwg" },
            { "DWGPREFIX", "" }, { "ACADVER", "24.3s (stand-in)" }, { "UCSORG", new Geometry.Point3d(0, 0, 0) }, { "CVPORT", (short)2 },
            { "CMDNAMES", "" }, { "LWDISPLAY", (short)0 }, { "PDMODE", (short)0 }, { "PDSIZE", 0.0 }, { "SELECTIONPREVIEW", (short)3 }, { "NOMUTT", (short)0 },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static MainWindowInfo MainWindow { get; } = new MainWindowInfo();
        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        /// <summary>TILEMODE and DBMOD follow the active drawing (setting it switches between Model and the layout); the rest are kept here.</summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "TILEMODE", StringComparison.OrdinalIgnoreCase) && DocumentManager.MdiActiveDocument != null)
                return (short)(DocumentManager.MdiActiveDocument.Database.TileMode ? 1 : 0);
            if (string.Equals(name, "DBMOD", StringComparison.OrdinalIgnoreCase))
                return (short)(DocumentManager.MdiActiveDocument?.Database.Modified == true ? 1 : 0);
            if (sysvars.TryGetValue(name, out var v)) return v;
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable: " + name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "TILEMODE", StringComparison.OrdinalIgnoreCase))
                LayoutManager.Current.CurrentLayout = Convert.ToInt32(value) == 1 ? LayoutManager.ModelName : LayoutManager.LayoutName;
            var old = sysvars.TryGetValue(name, out var o) ? o : null;
            // Any name is stored here, even one missing from the table, and the value's type is
            // not checked; AutoCAD instead throws for an unknown system variable or a value it
            // cannot take.
            sysvars[name] = value is int i && old is short ? (short)i : value;
            // As the host does, the variable is reported by its own (upper-case) name, however it was typed.
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name.ToUpperInvariant()));
        }

        /// <summary>
        /// Empty in this stub; in AutoCAD this call refreshes the screen.
        /// </summary>
        public static void UpdateScreen() { }

        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form formToShow) => formToShow.ShowDialog();
        public static void ShowModelessDialog(System.Windows.Forms.Form formToShow) => formToShow.Show();
        public static void ShowModelessWindow(System.Windows.Window window) => window.Show();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>The core face of the same application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;
        public static MainWindowInfo MainWindow => ApplicationServices.Application.MainWindow;
        public static object GetSystemVariable(string name) => ApplicationServices.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => ApplicationServices.Application.SetSystemVariable(name, value);
        public static void UpdateScreen() => ApplicationServices.Application.UpdateScreen();
        public static void ShowModelessWindow(System.Windows.Window window) => ApplicationServices.Application.ShowModelessWindow(window);
        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add => ApplicationServices.Application.SystemVariableChanged += value;
            remove => ApplicationServices.Application.SystemVariableChanged -= value;
        }
    }
}
