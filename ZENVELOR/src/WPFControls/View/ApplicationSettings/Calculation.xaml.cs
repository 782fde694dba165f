/*
 * Code-behind for a calculation settings user control. It only loads its XAML layout through
 * InitializeComponent and adds no logic of its own.
 */
namespace ZENVELOR.WPFControls.View.ApplicationSettings
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Calculation.xaml
    /// </summary>
    public partial class Calculation : UserControl
    {
        public Calculation()
        {
            InitializeComponent();
        }
    }
}
