/*
 * Code-behind for the report settings user control. Its constructor only calls InitializeComponent
 * to load the XAML layout and adds no logic.
 */
namespace ZENVELOR.WPFControls.View.ApplicationSettings 
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Report.xaml
    /// </summary>
    public partial class Report : UserControl
    {
        public Report()
        {
            
            InitializeComponent();
        }
    }

}
