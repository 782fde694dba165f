/*
 * Hosts the project setup window around a view model built from the shared base object. The window
 * closes itself when the model asks, and lets the user drag it, restore it, minimize it or leave
 * after a confirmation.
 */
namespace ZENVELOR.CommonForms.View
{
  using ZENVELOR.CommonForms.ViewModel;
  using ZENVELOR.UIBase;
  using ZENVELOR.WPFControls.View;
  using System;
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for ProjectSetup.xaml
  /// </summary>
  public partial class ProjectSetup : Window
  {
    public ProjectSetup(ZENVELORBase uiBase)
    {
      var viewModel = new ProjectSetupVM(uiBase);
      // DataContext is set before InitializeComponent, so bindings already have their source when
      // the markup loads.
      this.DataContext = viewModel;
      InitializeComponent();
      viewModel.OnRequestClose += OnCloseRequested;
    }

    private void OnCloseRequested(object sender, EventArgs e)
    {
      // Waits 1.5 seconds before closing; Dispatcher.Invoke runs Close on the window's thread even
      // when the model raises the event from another thread.
      System.Threading.Thread.Sleep(1500);
      this.Dispatcher.Invoke(new Action(() =>
      {
          this.Close();
      }), null);
    }

    private void Form_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        this.DragMove();
      }
    }

    private void Form_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // A double click sets the window back to its normal state, for example out of maximized.
      if (e.ClickCount == 2)
      {
        this.WindowState = System.Windows.WindowState.Normal;
      }
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
      string msg = "Are you sure you want to exit the setup?\n";
      msg += "\nDefault project settings will be used.";

      // Closes only when the user confirms; Cancel leaves the setup open.
      if (SELLARIOMessageBox.ShowYesNo(this, "SELLARIO Setup", msg, "Exit Without Saving", "Cancel"))
      {
        this.Close();
      }
    }

    private void Minimize_Click(object sender, RoutedEventArgs e)
    {
      this.WindowState = WindowState.Minimized;
    }
  }
}
