/*
 * Wraps a window-offsets view model in a user control. The constructor builds the view model from
 * a framework Window (the aliased data-access type, not the WPF window) and makes it the data
 * context. The public methods pass window details to and from that view model. A checkbox handler
 * toggles the calculation height field and resets the view model's centre name to its default.
 */
namespace ZENVELOR.WPFControls.View.WindowProperties
{
    using System.Windows;
    using System.Windows.Controls;
    using ZENVELOR.WPFControls.ViewModel.WindowProperties;
    using DrasaVan.DataAccessLayer.Framework;
    using Window = DrasaVan.DataAccessLayer.Framework.Window;

    /// <summary>
    /// Interaction logic for WindowOffsetsControl.xaml
    /// </summary>
    public partial class WindowOffsetsControl : UserControl
    {
        private WindowOffsetsVM windowOffsetsVM;

        public WindowOffsetsControl(Window win)
        {
            this.InitializeComponent();
            this.windowOffsetsVM = new WindowOffsetsVM(win);
            this.DataContext = this.windowOffsetsVM;
        }

        public void SetDetail(Window currentWindow, Window referenceWindow = null)
        {
            this.windowOffsetsVM.SetDetail(currentWindow, referenceWindow);
        }


        public void GetDetail(Window win)
        {
            this.windowOffsetsVM.GetDetail(win);
        }

        public void ChangeOffsetVisibility(Visibility visibility)
        {
            this.windowOffsetsVM.OffsetGroupBoxVisibility = visibility;
        }

        /// <summary>
        /// Handles the Checked and Unchecked events of the checkBox_Centre control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void checkBox_WinCalcHeightCentre_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an unchecked box enables and shows the height
            // field and its label. Both the checked and indeterminate (null) states disable and
            // collapse them.
            this.textBox_CalculationHeight.IsEnabled = this.checkBox_Centre.IsChecked == false;
            this.label_CalculationHeight.Visibility = this.textBox_CalculationHeight.Visibility = this.checkBox_Centre.IsChecked == false ? Visibility.Visible : Visibility.Collapsed;
            this.windowOffsetsVM.VscApshCentreName = this.windowOffsetsVM.VscApshCentreDefaultName;
        }
    }
}
