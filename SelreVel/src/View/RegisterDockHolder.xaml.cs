/*
 * Supplies this WPF page to Revit as a dockable pane that starts hidden, docked left, with a
 * minimum width of 805.
 */
using System.Windows.Controls;

namespace SelreVel.View
{
    public partial class RegisterDockHolder : Page, Autodesk.Revit.UI.IDockablePaneProvider
    {
        public RegisterDockHolder() => InitializeComponent();

        public void SetupDockablePane(Autodesk.Revit.UI.DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new() { DockPosition = Autodesk.Revit.UI.DockPosition.Left, MinimumWidth = 805 };
            data.VisibleByDefault = false;
        }
    }
}
