// Stand-in for the Revit host's ribbon (panels, push and pulldown buttons) and dockable panes: what an add-in adds is recorded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType { None, Url, Chm, ContextId }
    public class ContextualHelp
    {
        /// <summary>
        /// Both arguments are dropped; Revit's ContextualHelp keeps the help type and path.
        /// </summary>
        public ContextualHelp(ContextualHelpType type, string helpPath) { }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
    }
    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        public string Text { get; set; }
        public object LargeImage { get; set; }
        public object Image { get; set; }
    }
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }
    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData d) { Name = d.Name; ToolTip = d.ToolTip; }
        public string Name { get; }
        public string ToolTip { get; set; }
        public ContextualHelp ContextualHelp { get; private set; }
        public void SetContextualHelp(ContextualHelp help) { ContextualHelp = help; }
    }
    public class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData d) : base(d) { LargeImage = d.LargeImage; Image = d.Image; }
        public object LargeImage { get; set; }
        public object Image { get; set; }
    }
    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData d) : base(d) { AssemblyName = d.AssemblyName; ClassName = d.ClassName; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }
    public class PulldownButton : RibbonButton
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();
        internal PulldownButton(PulldownButtonData d) : base(d) { }
        public PushButton AddPushButton(PushButtonData data) { var b = new PushButton(data); items.Add(b); return b; }
        /// <summary>
        /// Records nothing in this stub; Revit adds a separator to the pulldown.
        /// </summary>
        public void AddSeparator() { }
        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public class RibbonPanel
    {
        readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel() { }
        public RibbonItem AddItem(RibbonItemData data)
        {
            if (items.Any(i => i.Name == data.Name)) throw new Exceptions.ArgumentException("An item named " + data.Name + " is already on the panel.");
            // Only push and pulldown buttons are built, and any other item data throws here, while
            // Revit accepts further kinds such as split buttons and combo boxes.
            RibbonItem item = data is PushButtonData p ? new PushButton(p) : data is PulldownButtonData d ? (RibbonItem)new PulldownButton(d) : throw new Exceptions.ArgumentException("Unsupported item.");
            items.Add(item);
            return item;
        }
        /// <summary>
        /// Records nothing in this stub; Revit puts a separator on the panel.
        /// </summary>
        public void AddSeparator() { }
        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }
    public enum DockPosition { Top, Left, Right, Bottom, Floating, Tabbed }
    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Floating;
        public int MinimumWidth { get; set; }
    }
    public class DockablePaneProviderData
    {
        // A WPF element in the host; typed loosely so the stand-in also loads where WPF does not run.
        public object FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; } = new DockablePaneState();
        public bool VisibleByDefault { get; set; } = true;
    }
    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
    public class DockablePane
    {
        internal static readonly HashSet<Guid> registered = new HashSet<Guid>();
        readonly UIApplication app;
        bool shown;
        internal DockablePane(DockablePaneId id, string title, DockablePaneProviderData data, UIApplication application)
        { Id = id; app = application; shown = data.VisibleByDefault; }
        public DockablePaneId Id { get; }
        public static bool PaneIsRegistered(DockablePaneId id) => registered.Contains(id.Guid);
        public void Show() { if (!shown) { shown = true; app.OnFrameVisibility(this, true); } }
        public void Hide() { if (shown) { shown = false; app.OnFrameVisibility(this, false); } }
    }
}
