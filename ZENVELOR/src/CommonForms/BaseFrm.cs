/*
 * A base Windows Forms dialog that derived forms build on. It ties a shared uiBase's
 * business-layer events to log entries, popups and the status-strip progress bar, and handles the
 * common Tools, Settings, Folders and Help menu items. Call order matters: uiBase must be set
 * before Initialize; Initialize loads project and material data, sets the title and creates the
 * document folders. Shown then subscribes to settings-change events, validates the license and
 * loads parameters. FormClosing detaches the error handlers and settings events and saves the
 * dialog location. Derived forms also get helpers that show, enable and arrange controls by
 * calculation type, check entity file versions and write labels and solids.
 */
namespace ZENVELOR.CommonForms
{
  using BridaNex;
  using ZENVELOR.Client;
  using ZENVELOR.Controls;
  using ZENVELOR.UIBase;
  using ZENVELOR.WriteResults;
  using ZENVELORHelper;
  using DrasaVan.BusinessLayer.Settings;
  using DrasaVan.DataAccessLayer.Framework;
  using DrasaVan.Notification;
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Windows.Forms;
  using static BridaNex.Helper;

  public partial class BaseFrm : Form
  {
    /// <summary>
    /// Initialize uses this without a null check, so it must be assigned before Initialize is
    /// called; Shown and FormClosing skip their uiBase work when it is null.
    /// </summary>
    public ZENVELORBase uiBase;
    /// <summary>
    /// Set only in Initialize's catch blocks, just before the form closes, so a caller can tell a
    /// failed setup from a normal close.
    /// </summary>
    protected bool initError;
    /// <summary>
    /// When non-null, Events_BLLError adds each failing entity to its error list and rewrites its
    /// status text.
    /// </summary>
    protected TaskDetails currentTaskDetails;
    private AboutFrm aboutFrm;

    /// <summary>
    /// Key that FormHelper uses to load and save this dialog's screen position; derived forms set
    /// it before Initialize so the right position is restored.
    /// </summary>
    protected FormType formType;
    protected Product productName;

    /// <summary>
    /// Derived forms fill this in AddToVisibleControls; SetControlVisibility hides any control that
    /// was never added.
    /// </summary>
    protected HashSet<Control> VisibleControls = new ();

    /// <summary>
    /// Config files are copied into app data right after the designer controls are built, before
    /// Initialize reads any settings.
    /// </summary>
    public BaseFrm()
    {
      this.InitializeComponent();
      FileHelper.CopyConfigFilesToAppData();
    }

    /// <summary>
    /// Filled in by Initialize from the document's folders; they stay empty if Initialize fails
    /// before reaching them.
    /// </summary>
    protected string waldImgsDir = string.Empty, assetDir = string.Empty, taskDir = string.Empty, meshDir = string.Empty;
    protected string formTitle = string.Empty;

    /// <summary>
    /// Runs every setup step in order and returns true only if all of them succeed. Any exception
    /// is logged and shown, sets initError and closes the form, so the method then returns false.
    /// </summary>
    public bool Initialize()
    {
      try
      {
        this.uiBase.ProgressBar = this.toolStripProgressBar;

        this.uiBase.EntityBll.Events.Notify += this.Events_Notify;

        this.uiBase.EntityBll.Events.BLLError += this.Events_BLLError;
        this.uiBase.WindowBll.Events.BLLError += this.Events_BLLError;
        this.uiBase.GroupBll.Events.BLLError += this.Events_BLLError;
        this.uiBase.RoomBll.Events.BLLError += this.Events_BLLError;

        // The designer caption is kept before SetFormTitle decorates Text, so later title
        // refreshes build on the plain caption instead of piling suffixes onto it.
        this.formTitle = this.Text;
        this.TopMost = Settings.Instance.ConfigSection.Calculation.AlwaysOnTop;

        // These loads must come before SetFormTitle, which reads
        // ProjectDetails.Instance.NeighbourAnalysis.
        MaterialLibrary.Load();
        ProjectDetails.Load();

        this.SetFormTitle();

        // The handler passed here closes this form whenever uiBase raises it.
        this.uiBase.SetLicenseCheckTimer((sender, eventArgs) => this.Close());

        // Directory.CreateDirectory does nothing when a folder already exists, so these calls can
        // run on every open; the Facades folder is nested inside the mesh folder.
        this.waldImgsDir = Path.Combine(this.uiBase.EntityBll.DocumentJobFolder, "BriroliaDiagrams");
        Directory.CreateDirectory(this.waldImgsDir);

        this.assetDir = this.uiBase.EntityBll.DocumentAssetsFolder;
        Directory.CreateDirectory(this.assetDir);

        this.taskDir = this.uiBase.EntityBll.DocumentTasksFolder;
        Directory.CreateDirectory(this.taskDir);

        this.meshDir = this.uiBase.EntityBll.DocumentMeshFolder;
        Directory.CreateDirectory(this.meshDir);
        Directory.CreateDirectory(Path.Combine(this.uiBase.EntityBll.DocumentMeshFolder, "Facades"));

        // This is the same DrasaVanLog.txt that the Open Log File menu item opens; a second log is
        // opened through CLI.Helper in the same job folder.
        Logger.AddListener(Path.Combine(this.uiBase.EntityBll.DocumentJobFolder, "DrasaVanLog.txt"));
        CLI.Helper.OpenLogfile(Path.Combine(this.uiBase.EntityBll.DocumentJobFolder, "SELLARIOCudaLog.txt"));
        this.productName = GetProductName();

        // Derived forms register their visible controls before the saved location for this
        // formType is restored.
        this.AddToVisibleControls();
        FormHelper.LoadDialogueLocation(this, this.formType);

        return true;
      }
      catch (PathTooLongException ex)
      {
        Logger.Log(ex);
        string msg = $"{ex.Message} \n\nPlease shorten the document file path";
        MessageBox.Show(this, msg, "Document file path too long", MessageBoxButtons.OK, MessageBoxIcon.Error);
        this.initError = true;
        this.Close();
      }
      catch (Exception ex)
      {
        Logger.Log(ex);
        MessageBox.Show(this, ex.Message + "\nResolve the issue and open the dialog again.", "SELLARIO initialisation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        this.initError = true;
        this.Close();
      }

      // Reached only after one of the catch blocks has run.
      return false;
    }

    /// <summary>
    /// When args.Data is set, its string form goes into MessageBox.Show's help-file-path parameter,
    /// which adds a Help button to the message box; otherwise a plain message is shown.
    /// </summary>
    private void Events_Notify(object sender, JobArgs args)
    {
      if (args.Data != null)
      {
        MessageBox.Show(args.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0, args.Data.ToString());
      }
      else
      {
        MessageBox.Show(args.Message);
      }
    }

    /// <summary>
    /// A control is shown only if it is in VisibleControls, so this sets Visible to false as well
    /// as true.
    /// </summary>
    protected void SetControlVisibility(Control control)
    {
      control.Visible = this.VisibleControls.Contains(control);
    }

    /// <summary>
    /// Does nothing in the base class, so every control passed to SetControlVisibility is hidden
    /// unless an override adds it.
    /// </summary>
    protected virtual void AddToVisibleControls() { }

    /// <summary>
    /// For example, a caption "Daylight", a linked model "Tower" and NeighbourAnalysis false give
    /// "Daylight | Model: Tower | Proposed Scheme Analysis"; an empty model name puts "No Document"
    /// in the middle.
    /// </summary>
    protected virtual void SetFormTitle()
    {
      string modelName = this.uiBase.LinkedModelName != string.Empty ? $"Model: {this.uiBase.LinkedModelName}" : "No Document";
      string measuredPoint = ProjectDetails.Instance.NeighbourAnalysis ? "Neighbour Analysis" : "Proposed Scheme Analysis";
      this.Text = $"{this.formTitle} | {modelName} | {measuredPoint}";
    }

    /// <summary>
    /// Every error is written to the log whatever its mode; counting against the task and showing a
    /// popup are separate later steps.
    /// </summary>
    protected void Events_BLLError(object sender, ErrorInfoArgs args)
    {
      Logger.Log($"\nError: {args.ErrorMessage}\nDetails: {args.Details}\nSource: {args.Source}");

      // Errors are tallied on the current task only in Brirolia mode with both a task and an
      // entity. The status shows the running total, e.g. three Room errors give "3 room
      // error(s)...".
      if (args.OperationMode == OperationMode.Brirolia && this.currentTaskDetails != null && args.Entity != null)
      {
        this.currentTaskDetails.EntityErrorList.Add(args.Entity);
        this.currentTaskDetails.Status = $"{this.currentTaskDetails.EntityErrorList.Count} {args.Entity.GetType().Name.ToLower()} error(s). Please see the log file for details.";
      }

      // Independent of the tally above, so one error can be both counted on the task and shown.
      if (args.DisplayPopupMessage)
      {
        MessageBox.Show(args.ErrorMessage);
      }
    }

    /// <summary>
    /// The OnReport* methods pass report events on to WindowBll's event hub; the progress and
    /// created methods also drive the status-strip progress bar.
    /// </summary>
    protected void OnReportError(object sender, ReportArgs args)
    {
      this.uiBase.WindowBll.Events.OnReportError(sender, args);
    }

    protected void OnReportProgress(object sender, ReportArgs args)
    {
      this.uiBase.WindowBll.Events.OnReportProgress(sender, args);

      if (args != null)
      {
        this.UpdateProgressBar(args.CurrentJob, args.TotalJobs);
      }
    }

    protected void OnReportStarted(object sender, ReportArgs args)
    {
      this.uiBase.WindowBll.Events.OnReportStarted(sender, args);
    }

    /// <summary>
    /// A newly created report resets the bar to zero for its new total before any job progress
    /// comes in.
    /// </summary>
    protected void OnReportCreated(object sender, ReportArgs args)
    {
      this.uiBase.WindowBll.Events.OnReportCreated(sender, args);

      if (args != null)
      {
        this.UpdateProgressBar(0, args.TotalJobs);
      }
    }

    /// <summary>
    /// Does nothing here; Shown subscribes it to the settings-changed event, so overrides take
    /// effect only after the form is shown.
    /// </summary>
    public virtual void SettingsChange_Notified(object sender, string message) { }

    /// <summary>
    /// The title shows the analysis mode taken from ProjectDetails, so it is rebuilt before the
    /// linked model options are applied again.
    /// </summary>
    public virtual void ProjectSettingsChange_Notified(object sender, string message)
    {
      this.SetFormTitle();
      this.uiBase.EntityBll.SetLinkedModelOptions();
    }

    protected void tsmItem_OpenJobFolder_Click(object sender, EventArgs e)
    {
      FileHelper.StartProcess(this.uiBase.EntityBll.DocumentJobFolder);
    }

    /// <summary>
    /// Opens the log file that Initialize registered as a listener, using Notepad.
    /// </summary>
    private void tsmItem_OpenLogFile_Click(object sender, EventArgs e)
    {
      var logFile = Path.Combine(this.uiBase.EntityBll.DocumentJobFolder, "DrasaVanLog.txt");
      System.Diagnostics.Process.Start("notepad.exe", logFile);
    }

    /// <summary>
    /// With no linked model name, this warns but still opens the form; with one, it reloads
    /// ProjectDetails and MaterialLibrary first. If a settings form is already open, it is restored
    /// to normal size and the new instance is not shown.
    /// </summary>
    private void tsmItem_Settings_Click(object sender, EventArgs e)
    {
      ProjectAndAppSettingsForm current = new(this.uiBase);
      if (string.IsNullOrWhiteSpace(this.uiBase.LinkedModelName))
      {
        MessageBox.Show(this, "Open a saved document or save the current document.\n Then reopen the dialog to load its project settings.", "No document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        ProjectDetails.Load();
        MaterialLibrary.Load();
      }

      if (Application.OpenForms.OfType<ProjectAndAppSettingsForm>().Count() == 1)
      {
        // Application.OpenForms[string] matches on the form's Name property, so this lookup
        // depends on the form's Name being "ProjectAndAppSettingsForm".
        current = ((ProjectAndAppSettingsForm)Application.OpenForms["ProjectAndAppSettingsForm"]);
        if (current != null)
        {
          current.WindowState = FormWindowState.Normal;
        }
      }
      else
      {
        current.Show(this);
      }
    }

    /// <summary>
    /// A failure to open the page is shown as a message instead of escaping the click handler.
    /// </summary>
    private void tsmItem_OpenKnowledgeBase_Click(object sender, EventArgs e)
    {
      try
      {
        Helper.OpenKnowledgeBase();
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message);
      }
    }

    private void tsmItem_OpenSupport_Click(object sender, EventArgs e)
    {
      try
      {
        Helper.OpenSupport();
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message);
      }
    }

    /// <summary>
    /// An About window that is still visible is brought to the front; a hidden or closed one is
    /// replaced by a new instance.
    /// </summary>
    private void tsmItem_About_Click(object sender, EventArgs e)
    {
      if (this.aboutFrm == null || !this.aboutFrm.Visible)
      {
        this.aboutFrm = new AboutFrm();
        this.aboutFrm.Show(this);
      }
      else
      {
        this.aboutFrm.BringToFront();
      }
    }

    /// <summary>
    /// The mode of the license manager comes from the UseSoftwareLicense setting.
    /// </summary>
    private void tsmItem_ManageLicense_Click(object sender, EventArgs e)
    {
      AboutFrm.OpenLicenseManager(Settings.Instance.ConfigSection.Calculation.UseSoftwareLicense, this);
    }

    /// <summary>
    /// Both updater items pass the current product version; only the first argument differs,
    /// "checkupdate" here and "updater" in the handler below.
    /// </summary>
    private void tsmItem_UpdateSoftware_Click(object sender, EventArgs e)
    {
      try
      {
        Helper.RunUpdater("checkupdate", this.uiBase.EntityBll.ProductVersion);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void tsmItem_RunUpdater_Click(object sender, EventArgs e)
    {
      try
      {
        Helper.RunUpdater("updater", this.uiBase.EntityBll.ProductVersion);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    /// <summary>
    /// Counts the rooms whose FileVersion compares below fileVersion, logging each one, and asks
    /// the user once if any are found. For example, two older rooms give count 2 and a single
    /// OK/Cancel prompt. Returns at once when HasNoElement reports the list empty.
    /// </summary>
    protected virtual void CheckRoomFileVersion(List<Room> rooms, string fileVersion)
    {
      if (rooms.HasNoElement())
      {
        return;
      }

      int count = 0;
      foreach (var item in rooms)
      {
        if (Helper.CompareVer(item.FileVersion, fileVersion) < 0)
        {
          count++;
          Logger.Log("Room {0} has file version {1}. Consider updating to latest version", item.UniqueId, item.FileVersion);
        }
      }

      if (count > 0)
      {
        var text = $"The model contains {count} rooms which are older than file version 1.2.3.0.\nPress OK to Continue or Cancel to Abort.";
        var confirm = MessageBox.Show(this, text, "Old Version Rooms", MessageBoxButtons.OKCancel);
        // Cancel is signalled by throwing, so the caller must catch this exception to stop its
        // run.
        if (confirm == DialogResult.Cancel)
        {
          throw new Exception("Please update the old rooms and try again. Check log file for room details");
        }
      }
    }

    /// <summary>
    /// Uses the same comparison as CheckRoomFileVersion but never prompts; it returns the count,
    /// which is 0 for an empty list, and leaves the decision to the caller.
    /// </summary>
    protected int CheckWindowFileVersion(List<DrasaVan.DataAccessLayer.Framework.Window> wins, string fileVersion)
    {
      int count = 0;
      if (wins.HasElement())
      {
        foreach (var item in wins)
        {
          if (Helper.CompareVer(item.FileVersion, fileVersion) < 0)
          {
            count++;
            Logger.Log("Window {0} has file version {1}.", item.UniqueId, item.FileVersion);
          }
        }
      }

      return count;
    }

    /// <summary>
    /// Passes through to the private overload below.
    /// </summary>
    protected void UpdateLabelsAndSolids(WriteResultsBase writeResults, List<TaskDetails> tasksDetailsList, ServiceDetails serviceDetails)
    {
      this.UpdateLabelsAndSolids(writeResults, serviceDetails);
    }

    /// <summary>
    /// Labels and solids are each handled by their own setting: when automatic update is on they
    /// are updated, and when it is off they are cleared through writeResults.
    /// </summary>
    private void UpdateLabelsAndSolids(WriteResultsBase writeResults, ServiceDetails serviceDetails)
    {
      if (Settings.Instance.ConfigSection.Calculation.AutomaticUpdateLabels)
      {
        writeResults.UpdateLabels(serviceDetails);
      }
      else
      {
        writeResults.ClearLabels(serviceDetails);
      }

      if (Settings.Instance.ConfigSection.Calculation.AutomaticUpdateSolids)
      {
        writeResults.UpdateSolids(serviceDetails);
      }
      else
      {
        writeResults.ClearSolids(serviceDetails);
      }
    }

    /// <summary>
    /// Only direct children of type T are checked. The calculation type comes from the text after
    /// the last underscore in the control name, matched without regard to case; for example
    /// "chk_Daylight" gives "Daylight". Controls whose suffix is not a CalculationType are left as
    /// they are.
    /// </summary>
    public void EnableSupportedCalcTypesByControl<T>(Control panel, List<CalculationType> supportedCalcTypes)
    {
      var allControls = panel.Controls.OfType<T>().OfType<Control>();

      foreach (Control ctrl in allControls)
      {
        if (Enum.TryParse(ctrl.Name.Split('_').Last(), true, out CalculationType calcType))
        {
          ctrl.Enabled = supportedCalcTypes.Contains(calcType);
        }
      }
    }

    /// <summary>
    /// A first pass sets visibility the same way as EnableSupportedCalcTypesByControl. A second
    /// pass places each matching control in supportedCalcTypes order, starting at (x, y) with a 5
    /// px gap. Horizontally, controls 60 px wide starting at x=10 land at x=10, 75 and 140. Placing
    /// lastRowCalcType sends the next control back to x0, one height plus 5 below; vertical mode
    /// does the same with the axes swapped.
    /// </summary>
    public void ShowSupportedCalcTypesByControl<T>(Control panel, string controlNamePrefix, List<CalculationType> supportedCalcTypes, CalculationType lastRowCalcType, int x, int y, bool horizontal = true)
    {
      var allControls = panel.Controls.OfType<T>().OfType<Control>();
      foreach (Control ctrl in allControls)
      {
        if (Enum.TryParse(ctrl.Name.Split('_').Last(), true, out CalculationType calcType))
        {
          ctrl.Visible = supportedCalcTypes.Contains(calcType);
        }
      }

      int x0 = x;
      int y0 = y;

      foreach (var calcType in supportedCalcTypes)
      {
        string matchTextControl = $"{controlNamePrefix}_{calcType}";
        // The name is built from the enum value's name, and the search covers direct children
        // only; a type with no matching control is skipped and does not move the next position.
        var ctrl = panel.Controls.Find(matchTextControl, false).FirstOrDefault();

        if (ctrl != null)
        {
          ctrl.Location = new Point(x, y);
          if (horizontal)
          {
            x = calcType == lastRowCalcType ? x0 : x + ctrl.Width + 5;
            y = calcType == lastRowCalcType ? y + ctrl.Height + 5 : y;
          }
          else
          {
            y = calcType == lastRowCalcType ? y0 : y + ctrl.Height + 5;
            x = calcType == lastRowCalcType ? x + ctrl.Width + 5 : x;
          }
        }
      }
    }

    /// <summary>
    /// Detaching the handlers stops the shared uiBase's events from calling into this closed form.
    /// Removing a handler that was never added does nothing, so the settings unsubscribes run even
    /// when uiBase is null. Errors here are logged and shown, but the close still goes ahead.
    /// </summary>
    private void BaseFrm_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        if (this.uiBase != null)
        {
          this.uiBase.EntityBll.Events.BLLError -= this.Events_BLLError;
          this.uiBase.WindowBll.Events.BLLError -= this.Events_BLLError;
          this.uiBase.GroupBll.Events.BLLError -= this.Events_BLLError;
          this.uiBase.RoomBll.Events.BLLError -= this.Events_BLLError;

          FormHelper.SaveDialogueLocation(this, this.formType);
        }

        UserSettingsBaseControl.SettingsChangedEvent -= this.SettingsChange_Notified;
        ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= this.ProjectSettingsChange_Notified;
      }
      catch (Exception ex)
      {
        Logger.Log(ex);
        MessageBox.Show(ex.Message);
      }
    }

    /// <summary>
    /// When license validation fails, the FormClosing handler is detached before Close, so its
    /// unsubscribe and location-saving steps do not run for this close.
    /// </summary>
    private void BaseFrm_Shown(object sender, EventArgs e)
    {
      if (this.uiBase != null)
      {
        UserSettingsBaseControl.SettingsChangedEvent += this.SettingsChange_Notified;
        ProjectSettingsBaseControl.ProjectSettingsChangedEvent += this.ProjectSettingsChange_Notified;

        if (!LicenseValidationClient.ValidateLicense(this))
        {
          this.FormClosing -= this.BaseFrm_FormClosing;
          this.Close();
        }

        this.uiBase.LoadParametersList(loadWindowNames: true);
      }
    }

    /// <summary>
    /// A negative currentJob, or one equal to totalJobs, resets the bar to 0. Otherwise, for
    /// example, 3 of 12 gives (3 / 12) × 100 = 25; the casts to double prevent integer division,
    /// which would give 0 for any job below the total.
    /// </summary>
    protected void UpdateProgressBar(int currentJob, int totalJobs)
    {
      if ((currentJob < 0) || (currentJob == totalJobs))
      {
        this.toolStripProgressBar.Value = 0;
        return;
      }

      this.toolStripProgressBar.Value = (int)(((double)currentJob / (double)totalJobs) * 100);
    }

    protected void UpdateStatusBarLabel(string msg)
    {
      this.toolStripStatusLabel1.Text = msg;
    }

    /// <summary>
    /// Returns early if a window for this form type is open, closing ones included, or if the
    /// product has no control type for it. The control's own Apply button is set visible with
    /// !showApply (true), while the dialogue itself gets showApply (false). Populate is passed as a
    /// callback to CreateCtrlDialogue.
    /// </summary>
    private void legendsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      FormType formType = FormType.LegendSetting;

      if (UIHelper.IsFormOpen(formType.ToString(), searchClosing: true))
      {
        return;
      }

      Type controlType = FormHelper.GetControlType(this.uiBase.Product, formType);
      if (controlType == null)
      {
        return;
      }

      UserSettingsBaseControl userSettingsFrm = Activator.CreateInstance(controlType, new object[] { this.uiBase }) as UserSettingsBaseControl;

      bool showApply = false;
      userSettingsFrm.SetApplyButtonVisibility(!showApply);

      FormHelper.CreateCtrlDialogue(userSettingsFrm, formType, null, () => userSettingsFrm.Populate(), showApply);
    }

    /// <summary>
    /// Works the same way as the legends handler, using FormType.MaterialSetting.
    /// </summary>
    private void materialsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      FormType formType = FormType.MaterialSetting;

      if (UIHelper.IsFormOpen(formType.ToString(), searchClosing: true))
      {
        return;
      }

      Type controlType = FormHelper.GetControlType(this.uiBase.Product, formType);
      if (controlType == null)
      {
        return;
      }

      UserSettingsBaseControl userSettingsFrm = Activator.CreateInstance(controlType, new object[] { this.uiBase }) as UserSettingsBaseControl;

      bool showApply = false;
      userSettingsFrm.SetApplyButtonVisibility(!showApply);

      FormHelper.CreateCtrlDialogue(userSettingsFrm, formType, null, () => userSettingsFrm.Populate(), showApply);
    }

    /// <summary>
    /// The install folder is the directory of the running assembly; if it is missing, this reports
    /// through EntityBll instead of throwing.
    /// </summary>
    private void tsmItem_OpenInstallFolder_Click(object sender, EventArgs e)
    {
      string openFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

      if (Directory.Exists(openFolder))
      {
        FileHelper.StartProcess(openFolder);
      }
      else
      {
        this.uiBase.EntityBll.DisplayMessage($"The install folder doesn't exist\n");
      }
    }

    private void tsmItem_OpenSettingsFolder_Click(object sender, EventArgs e)
    {
      string openFolder = Helper.GetConfigFolder();

      if (Directory.Exists(openFolder))
      {
        FileHelper.StartProcess(openFolder);
      }
      else
      {
        this.uiBase.EntityBll.DisplayMessage($"The settings folder doesn't exist\n");
      }
    }

    /// <summary>
    /// Only a Yes answer resets anything; No and Cancel both leave the project, material library
    /// and legend settings unchanged.
    /// </summary>
    private void ResetAll_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show("Your Project, Material Library and Legend Settings will be restored to their default settings. You cannot undo this action. \n\nDo you want to continue?", "Reset Settings", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        ProjectDetails.Reset();
        MaterialLibrary.Reset();
        LegendSettings.Reset();
        MessageBox.Show("Project and Material Library Settings rest to default completed.", "Reset Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// Failures here are logged and shown to the user instead of escaping the click handler.
    /// </summary>
    private void ResetLegendSetting_Click(object sender, EventArgs e)
    {
      try
      {
        if (MessageBox.Show("Your Legend Settings will be restored to their default settings.\nThis action cannot be undone.\nDo you want to continue?", "Reset Legend Settings", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          LegendSettings.Reset();
          MessageBox.Show("Legend Settings reset to default completed.", "Reset Legend Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }
      catch (Exception ex)
      {
        Logger.Log(ex);
        MessageBox.Show(ex.Message, "Reset Legend Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// Resets only the project settings, and only after a Yes answer.
    /// </summary>
    private void ResetProjectSetting_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show("Your Project Settings will be restored to their default settings. You cannot undo this action. Do you want to continue?", "Reset Settings", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        ProjectDetails.Reset();
        MessageBox.Show("Project Settings rest to default completed.", "Reset Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// Resets only the material library, and only after a Yes answer.
    /// </summary>
    private void ResetMaterialSetting_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show("Your Material Library Settings will be restored to their default settings. You cannot undo this action. Do you want to continue?", "Reset Settings", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
      {
        MaterialLibrary.Reset();
        MessageBox.Show("Material Library Settings rest to default completed.", "Reset Settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
    }

    /// <summary>
    /// Shown modally with the shared uiBase, so this form waits until the setup dialog closes.
    /// </summary>
    private void projectSetupToolStripMenuItem_Click(object sender, EventArgs e)
    {
      var projectSetup = new ZENVELOR.CommonForms.View.ProjectSetup(uiBase);
      projectSetup.ShowDialog();
    }

    /// <summary>
    /// Shown modally, and unlike ProjectSetup it is built without uiBase.
    /// </summary>
    private void saveAProjectCopyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      var projectcopy = new ZENVELOR.CommonForms.View.SaveProjectCopy();
      projectcopy.ShowDialog();
    }
  }
}
