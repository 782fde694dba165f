/*
 * Serves as the WPF page Revit hosts as a dockable pane. SetupDockablePane hands the page itself
 * to Revit as the pane content, docks it on the left with a minimum width of 805, and leaves it
 * hidden until shown.
 */
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;

namespace SelreVel.View
{
    /// <summary>
    /// Interaction logic for ModifyDockHolder.xaml
    /// </summary>
    public partial class ModifyDockHolder : Page, IDockablePaneProvider
    {
        public ModifyDockHolder()
        {
            InitializeComponent();
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState
            {
                DockPosition = DockPosition.Left,
                MinimumWidth = 805
            };
            data.VisibleByDefault = false;
        }
    }
}
