/*
 * Code-behind for the general project settings control. Its constructor only loads the XAML layout
 * through InitializeComponent.
 */
namespace ZENVELOR.WPFControls.View.ProjectSettings
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : UserControl
    {
        public General()
        {
            InitializeComponent();
        }
    }
}
