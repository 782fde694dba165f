/*
 * Code-behind for the application settings user control. Its constructor only loads the
 * XAML-defined layout through InitializeComponent and adds no logic.
 */
namespace ZENVELOR.WPFControls.View.ApplicationSettings 
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ApplicationSettings.xaml
    /// </summary>
    public partial class ApplicationSettings : UserControl
    {
        public ApplicationSettings()
        {
            InitializeComponent();
        }
    }
}
