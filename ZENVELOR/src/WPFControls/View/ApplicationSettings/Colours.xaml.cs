/*
 * Code-behind for the colours user control. Its constructor just loads the XAML layout through
 * InitializeComponent, with no further logic.
 */
namespace ZENVELOR.WPFControls.View.ApplicationSettings 
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Colours.xaml
    /// </summary>
    public partial class Colours : UserControl
    {
        public Colours()
        {
            InitializeComponent();
        }
    }
}
