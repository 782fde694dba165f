/*
 * Runs the report export dialog: a view model built from the shared base holds the data, and this
 * window wires events and saved state around it. Loading hooks static settings events and a
 * license timer, imports saved calculation tasks from a file in the document settings folder, and
 * checks that the license allows the current report provider. Closing undoes those hooks and
 * clears the saved tasks. Row, group and list buttons pass the bound CalculationInfo or RegCalc
 * selection on to the view model.
 */
namespace ZENVELOR.CommonForms.View
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  using BridaNex;

  using ZENVELOR.WPFControls;
  using ZENVELOR.WPFControls.View;
  using ZENVELOR.WPFControls.ViewModel;

  using DrasaVan.BusinessLayer.Settings;

  /// <summary>
  /// Interaction logic for ReportExportDialog.xaml
  /// </summary>
  public partial class ReportExportDialog : Window
  {
    protected ZENVELOR.UIBase.ZENVELORBase uiBase;
    private ReportExportVM _reportVM;
    /// <summary>
    /// Holds the last seen NeighbourAnalysis value, so project setting changes only re-show panels
    /// when that flag actually flips.
    /// </summary>
    private bool lastAnalysisWasNeighbour;
    /// <summary>
    /// The same file is read in the Loaded handler and rewritten in the Closed handler.
    /// </summary>
    private readonly string _runDialogSettingsFilepath;

    public ReportExportDialog(ZENVELOR.UIBase.ZENVELORBase _uiBase)
    {
      uiBase = _uiBase;
      // Removed again in the Closed handler.
      uiBase.EntityBll.Events.NotifyDialog += Events_NotifyDialog;
      _reportVM = new ReportExportVM(uiBase);
      this.DataContext = _reportVM;
      InitializeComponent();
      lastAnalysisWasNeighbour = ProjectDetails.Instance.NeighbourAnalysis;
      this._runDialogSettingsFilepath = System.IO.Path.Combine(this.uiBase.EntityBll.DocumentSettingsFolder, "LastCalculation.UIN");
      // Static events are hooked in Loaded and unhooked in Closed; without the unhook, those
      // static events would keep referencing and calling a closed dialog.
      this.Loaded += new RoutedEventHandler(this.ReportExportDialog_Loaded);
      this.Closed += ReportExportDialog_Closed;
    }

    /// <summary>
    /// Ignores its arguments and re-reads the current provider, so CheckReportProvider can call it
    /// with nulls.
    /// </summary>
    public void SettingsChange_Notified(object sender, string message)
    {
      _reportVM.SetCurrentReportProvider(ReportSettings.Instance.CurrentReportProvider.Name);
      _reportVM.SetTitle();
    }

    private void ProjectSettingsChange_Notified(object sender, string msg)
    {
      // Example: a value of false before and true now shows the ROL info and the self-test panel,
      // and unchecks self-test; an unchanged value skips this block.
      if (this.lastAnalysisWasNeighbour != ProjectDetails.Instance.NeighbourAnalysis)
      {
        this._reportVM.ShowHideROLRegulationInfo(ProjectDetails.Instance.NeighbourAnalysis);
        this.lastAnalysisWasNeighbour = ProjectDetails.Instance.NeighbourAnalysis;
        SetSelfTestOption(ProjectDetails.Instance.NeighbourAnalysis);
      }
      // Linked model options are refreshed on every project settings change, whether or not the
      // flag flipped.
      this.uiBase.EntityBll.SetLinkedModelOptions();
    }

    private void SetSelfTestOption(bool visible)
    {
      // Self-test is checked exactly when its panel is hidden: true gives Visible and unchecked,
      // and false gives Collapsed and checked.
      var visibility = visible ? Visibility.Visible : Visibility.Collapsed;
      selfTestPanel.Visibility = visibility;
      checkBox_SelfTest.IsChecked = !visible;
    }

    private void ReportExportDialog_Closed(object sender, EventArgs e)
    {
      // An exception from any step is logged by its message only and ends the handler.
      try
      {
        _reportVM.RemoveHighlight();
        ZENVELOR.Controls.UserSettingsBaseControl.SettingsChangedEvent -= this.SettingsChange_Notified;
        ZENVELOR.Controls.ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= this.ProjectSettingsChange_Notified;
        this.uiBase.EntityBll.Events.NotifyDialog -= Events_NotifyDialog;

        this.uiBase?.UnSetLicenseCheckTimer();

        if (System.IO.File.Exists(this._runDialogSettingsFilepath))
        {
          var data = SerializationHelper.ProtoBufHelper.DeSerialize<ZENVELOR.CommonForms.Data.CalculationData>(this._runDialogSettingsFilepath);
          if (data != null)
          {
            // Clears only the saved tasks and writes the rest back, so the next Loaded handler
            // imports nothing from this file.
            if (data != null && data.Tasks.HasElement())
            {
              data.Tasks.Clear();
            }

            SerializationHelper.ProtoBufHelper.Serialize(data, this._runDialogSettingsFilepath);
          }
        }
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex.Message);
      }
    }

    private void ReportExportDialog_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        SetSelfTestOption(ProjectDetails.Instance.NeighbourAnalysis);
        ZENVELOR.Controls.UserSettingsBaseControl.SettingsChangedEvent += this.SettingsChange_Notified;
        ZENVELOR.Controls.ProjectSettingsBaseControl.ProjectSettingsChangedEvent += ProjectSettingsChange_Notified;
        // The callback closes the dialog through CloseDialog, which queues Close on the dispatcher
        // instead of calling it directly.
        uiBase.SetLicenseCheckTimer((timerSender, eventArgs) =>
        {
          this.CloseDialog();
        });

        if (System.IO.File.Exists(this._runDialogSettingsFilepath))
        {
          var data = SerializationHelper.ProtoBufHelper.DeSerialize<ZENVELOR.CommonForms.Data.CalculationData>(this._runDialogSettingsFilepath);
          if (data != null)
          {
            // Tasks are imported only when the file exists, deserializes to data and holds at
            // least one task.
            if (data != null && data.Tasks.HasElement())
            {
              _reportVM.ImportDataFromCalculation(data.Tasks);
            }
          }
        }

        this._reportVM.IsPartOFutureHomes = true;
        this._reportVM.PartOReportTypeVisibility = Visibility.Collapsed;
        this.CheckReportProvider();
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex.Message);
      }
    }

    private void CloseDialog()
    {
      var delegateTaskFunc = new Action(() =>
      {
        this.Close();
      });

      // BeginInvoke at ContextIdle queues Close without blocking the caller, so it runs after
      // pending higher-priority dispatcher work.
      this.Dispatcher.BeginInvoke(delegateTaskFunc, System.Windows.Threading.DispatcherPriority.ContextIdle, null);
    }

    private void Events_NotifyDialog()
    {
      this.Focus();
    }

    private void CheckReportProvider()
    {
      try
      {
        // The required license feature is the provider name plus " Report"; a provider named Basic
        // needs the feature "Basic Report".
        string currReportProvider = ReportSettings.Instance.CurrentReportProvider.Name;
        if (ReportSettings.Instance.CurrentReportProvider.IsBasedOnSoftwareLicense)
        {
          var hardwareId = LanraNo.LicenseSettings.Instance.HardwareId;
          var activationCode = LanraNo.LicenseSettings.Instance.LicenseKey;
          LanraNo.LicenseDetail licenseInfo = LanraNo.Client.LicenseValidationHelper.ValidateLicenseFile(hardwareId, activationCode);
          if (!licenseInfo.HasFeature(currReportProvider + " Report"))
          {
            string msg = currReportProvider + " report is not supported by this license key.\n";
            // After the rejected provider is removed, whichever provider ReportSettings now
            // reports as current is saved, pushed to the view model and named in the message.
            ReportSettings.Instance.ReportProviders.Remove(ReportSettings.Instance.CurrentReportProvider);
            currReportProvider = ReportSettings.Instance.CurrentReportProvider.Name;
            ReportSettings.Update();
            msg += currReportProvider + " report will be used instead.";
            this.SettingsChange_Notified(null, null);
            SELLARIOMessageBox.Show("Report Provider", msg);
          }
        }
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex, "Error occurred when checking if the report provideer is valid for the current license");
      }
    }

    private void RegCalc_AddClick(object sender, RoutedEventArgs e)
    {
      if (e.Source != null)
      {
        // The event source is cast to RegCalc, so these handlers expect to be raised from a
        // RegCalc control.
        var regCalc = (RegCalc)e.Source;
        _reportVM.AddToList(regCalc.SelectedData);
      }
    }

    private void RegCalc_RemoveClick(object sender, RoutedEventArgs e)
    {
      if (e.Source != null)
      {
        var regCalc = (RegCalc)e.Source;
        _reportVM.RemoveFromList(regCalc.SelectedData);
      }
    }

    #region Row Operations

    private void BtnDeleteRow_Click(object sender, RoutedEventArgs e)
    {
      // The button's DataContext is the row item; anything that is not a CalculationInfo is
      // ignored.
      var currentRowData = ((Button)e.Source).DataContext;
      if (currentRowData != null)
      {
        var info = currentRowData as BridaNex.CalculationInfo;
        if (info != null)
        {
          _reportVM.RemoveCurrentRow(info);
        }
      }
    }

    private void ModelGroup_SaveClick(object sender, RoutedEventArgs e)
    {
      try
      {
        _reportVM.UpdateModelGroup();
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex);
      }
    }

    private void MIEditGroup_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Menu item handlers take the row item from the menu item's DataContext and log any
        // exception instead of letting it escape.
        var currentRowData = ((MenuItem)e.Source).DataContext;
        if (currentRowData != null)
        {
          var info = currentRowData as BridaNex.CalculationInfo;
          if (info != null)
          {
            _reportVM.UpdateCurrentRow(info);
          }
        }
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex);
      }
    }

    private void MIDeleteRow_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var currentRowData = ((MenuItem)e.Source).DataContext;
        if (currentRowData != null)
        {
          var info = currentRowData as BridaNex.CalculationInfo;
          if (info != null)
          {
            _reportVM.RemoveCurrentRow(info);
          }
        }
      }
      catch (Exception ex)
      {
        BridaNex.Helper.Logger.Log(ex);
      }
    }
    #endregion Row Operations

    private void checkBox_PartOReport_Checked(object sender, RoutedEventArgs e)
    {
      // A cleared or indeterminate state counts as unchecked, which swaps the two label colors.
      if (this.checkBox_PartOReport.IsChecked.GetValueOrDefault())
      {
        this.label_SelteVel.Foreground = Brushes.Black;
        this.label_FutureHomesReport.Foreground = Brushes.Blue;
      }
      else
      {
        this.label_SelteVel.Foreground = Brushes.Blue;
        this.label_FutureHomesReport.Foreground = Brushes.Black;
      }
    }
  }
}
