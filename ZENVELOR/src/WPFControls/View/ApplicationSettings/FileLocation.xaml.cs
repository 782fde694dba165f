/*
 * Code-behind for the file location user control. The constructor only loads the XAML-defined
 * layout through InitializeComponent and adds nothing else.
 */
namespace ZENVELOR.WPFControls.View.ApplicationSettings 
{
    using System.Windows;
    using System.Windows.Controls;
  
    /// <summary>
    /// Interaction logic for FileLocation.xaml
    /// </summary>
    public partial class FileLocation : UserControl
    {
        public FileLocation()
        {
            InitializeComponent();
        }
    }
}
