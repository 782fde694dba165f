/*
 * Code-behind for the project calculation settings control. It only loads its XAML layout through
 * InitializeComponent, with no logic of its own.
 */
namespace ZENVELOR.WPFControls.View.ProjectSettings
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
