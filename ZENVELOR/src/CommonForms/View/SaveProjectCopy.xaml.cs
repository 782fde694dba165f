namespace ZENVELOR.CommonForms.View
{
    using ZENVELOR.CommonForms.ViewModel;
    using ZENVELOR.WPFControls.View;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SaveProjectCopy.xaml
    /// </summary>
    public partial class SaveProjectCopy : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveProjectCopy"/> class.
        /// </summary>
        public SaveProjectCopy()
        {
            this.InitializeComponent();
            SaveProjectCopyVM saveProjectStateVM = new SaveProjectCopyVM();
            this.DataContext = saveProjectStateVM;
            // The view model closes the window through this event instead of holding a reference
            // to it.
            saveProjectStateVM.OnRequestClose += (s, e) => this.Close();
        }

        /// <summary>
        /// Borders the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The window has no system title bar, so this border is the drag handle; DragMove
                // only works while the left button is down.
                this.DragMove();
            }
        }

        /// <summary>
        /// Borders the mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double click always restores to Normal; it never maximises.
                this.WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Handles the Click event of the Close control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only after the user confirms with Yes.
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you want to cancel copying project?",
                                                      "Save project copy",
                                                      System.Windows.MessageBoxButton.YesNo,
                                                      System.Windows.MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Handles the Click event of the Minimize control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}
