// Stand-in for the Revit host's UI application objects (UIApplication, UIControlledApplication, UIDocument, ExternalCommandData, external commands, events).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        /// <summary>Made by the host for each command run.</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    /// <summary>The running host: the open documents, the ribbon and the idle loop.</summary>
    public class UIApplication
    {
        internal static UIApplication current;
        internal readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();
        internal readonly Dictionary<Guid, DockablePane> panes = new Dictionary<Guid, DockablePane>();
        internal readonly Queue<ExternalEvent> pendingEvents = new Queue<ExternalEvent>();
        UIDocument active;

        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            ControlledApplication = new ControlledApplication(application);
            current = this;
        }
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        internal ControlledApplication ControlledApplication { get; }
        public UIDocument ActiveUIDocument => active;
        /// <summary>The host's main window (set by the host program).</summary>
        public IntPtr MainWindowHandle { get; set; }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        public UIDocument OpenAndActivateDocument(string path)
        {
            var doc = Application.OpenDocumentFile(path);
            active = new UIDocument(doc, this);
            OnViewActivated(active);
            return active;
        }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName)) throw new Exceptions.ArgumentException("A tab with this name already exists.");
            tabs[tabName] = new List<RibbonPanel>();
        }
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!tabs.TryGetValue(tabName, out var panels)) throw new Exceptions.ArgumentException("No tab named " + tabName + ".");
            // The panel name is ignored in this stub; Revit keeps it as the panel's Name.
            var p = new RibbonPanel();
            panels.Add(p);
            return p;
        }
        public List<RibbonPanel> GetRibbonPanels() => tabs.Values.SelectMany(p => p).ToList();

        public DockablePane GetDockablePane(DockablePaneId id) =>
            panes.TryGetValue(id.Guid, out var p) ? p : throw new Exceptions.InvalidOperationException("The pane is not registered.");

        /// <summary>Stand-in host hook: one turn of the host's idle loop (Idling handlers, then the raised external events).</summary>
        public void RaiseIdling()
        {
            Reported("Idling", () => Idling?.Invoke(this, new IdlingEventArgs()));
            while (pendingEvents.Count > 0)
            {
                var ev = pendingEvents.Dequeue();
                ev.pending = false;
                Reported(ev.handler.GetName(), () => ev.handler.Execute(this));
            }
        }
        // As the host does, an add-in's failing event handler is reported and the host goes on.
        static void Reported(string name, Action handler)
        {
            try { handler(); }
            catch (Exception e) { Console.WriteLine(name + ": " + (e.InnerException ?? e).Message); }
        }
        internal void OnFrameVisibility(DockablePane pane, bool shown) =>
            DockableFrameVisibilityChanged?.Invoke(this, new DockableFrameVisibilityChangedEventArgs(pane.Id, shown));
        internal void OnViewActivated(UIDocument doc)
        {
            Reported("ViewActivated", () => ViewActivated?.Invoke(this, new ViewActivatedEventArgs(doc.Document)));
        }
    }

    /// <summary>The host as an add-in sees it in OnStartup.</summary>
    public class UIControlledApplication
    {
        readonly UIApplication app;
        public UIControlledApplication(UIApplication application) { app = application; }
        public ControlledApplication ControlledApplication => app.ControlledApplication;
        public IntPtr MainWindowHandle => app.MainWindowHandle;
        public event EventHandler<IdlingEventArgs> Idling { add => app.Idling += value; remove => app.Idling -= value; }
        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add => app.ViewActivated += value; remove => app.ViewActivated -= value; }
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged { add => app.DockableFrameVisibilityChanged += value; remove => app.DockableFrameVisibilityChanged -= value; }
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (DockablePane.PaneIsRegistered(id)) throw new Exceptions.InvalidOperationException("A pane with this id is already registered.");
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            var pane = new DockablePane(id, title, data, app);
            app.panes[id.Guid] = pane;
            DockablePane.registered.Add(id.Guid);
        }
        public DockablePane GetDockablePane(DockablePaneId id) => app.GetDockablePane(id);
    }

    public class UIDocument
    {
        readonly UIApplication app;
        View activeView;
        internal UIDocument(Document document, UIApplication application)
        {
            Document = document; app = application; Selection = new Selection.Selection(this);
            activeView = document.ActiveView;
        }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView
        {
            get => activeView;
            set
            {
                activeView = value;
                Document.ActiveView = value;
                app?.OnViewActivated(this);
            }
        }
        /// <summary>
        /// Empty in this stub; Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        /// <summary>
        /// The document is saved only when it has a path and is not closed, and true comes back in
        /// every case; Revit also closes the document.
        /// </summary>
        public bool SaveAndClose() { if (!string.IsNullOrEmpty(Document.PathName)) Document.SaveAs(Document.PathName); return true; }
    }

    public class ExternalEvent : IDisposable
    {
        internal readonly IExternalEventHandler handler;
        internal bool pending;
        ExternalEvent(IExternalEventHandler h) { handler = h; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        /// <summary>Queues the handler; the host runs it on its next idle turn (UIApplication.RaiseIdling).</summary>
        public ExternalEventRequest Raise()
        {
            var app = UIApplication.current;
            if (app == null) return ExternalEventRequest.Denied;
            if (pending) return ExternalEventRequest.Pending;
            pending = true;
            app.pendingEvents.Enqueue(this);
            return ExternalEventRequest.Accepted;
        }
        public void Dispose() { }
    }
    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }
}

namespace Autodesk.Revit.UI.Events
{
    using Autodesk.Revit.DB;
    public class IdlingEventArgs : EventArgs
    {
    }
    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId id, bool shown) { PaneId = id; DockableFrameShown = shown; }
        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }
}
