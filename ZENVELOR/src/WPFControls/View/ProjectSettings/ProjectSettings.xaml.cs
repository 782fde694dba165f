/*
 * Code-behind for the project settings user control. The constructor only loads its XAML-defined
 * layout through InitializeComponent and adds no logic.
 */
namespace ZENVELOR.WPFControls.View.ProjectSettings
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ProjectSettings.xaml
    /// </summary>
    public partial class ProjectSettings : UserControl
    {
        public ProjectSettings()
        {
            InitializeComponent();
        }
    }
}
