/*
 * Runs the Calculations window in two stages: the Asset tab converts model groups through a
 * ConverterClient whose ConvertDetailsList backs the asset grid, and the Tasks tab builds
 * TaskDetails rows from a calculation radio button, a rendering group and a model group or picked
 * entities. RunTasks turns each row into a ServiceDetails whose Id is that row's index and hands
 * them to a TaskHelper, whose JobDone, ReportProgress and Notify events lead back to WriteResult
 * and the grid helpers. Those callbacks can arrive off the UI thread, so UI work is marshalled
 * through syncCtrl. Tools menu items clear, load and export results, scripts and group
 * information.
 */
using BridaNex;
using SelteVel.Reports;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.Converter;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Notification;
using DravoVan.Integrator.RadianceInterface;
using ZENVELOR.Client;
using ZENVELOR.CommonForms;
using ZENVELOR.GetEntity;
using ZENVELORHelper;
using SerializationHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MHelper = BridaNex.Helper;

namespace ZENVELOR.CommonForms
{
    [CallbackBehavior(UseSynchronizationContext = false)]
    public partial class TaskFrm : BaseFrm
    {
        #region DECLARATION

        /// <summary>
        /// Created in TaskFrm_Load, so it is null before the form has loaded. WriteResult raises
        /// OnStackStopEvent on it once every row in tasksDetailsList is finished.
        /// </summary>
        public Events RunServicesEvents { get; set; }

        /// <summary>
        /// Replaced with a new ConverterClient each time ProjectSettingsChange_Notified runs. Its
        /// ConvertDetailsList is bound to the asset grid, and several handlers use a grid row index
        /// directly as an index into that list, so the grid must show the list in its own order.
        /// </summary>
        private ConverterClient converterClient;
        /// <summary>
        /// Hidden control whose handle is created on the thread that builds the form. Every
        /// InvokeRequired and Invoke call in the synchronous UI helpers goes through it, so
        /// callbacks from conversion or calculation threads are run on the UI thread before they
        /// touch controls.
        /// </summary>
        private Control syncCtrl;

        /// <summary>
        /// The form's own status event. TaskFrm_Load subscribes StatusChange_Notified to it, and
        /// button_Run_Click and the end of WriteResult raise it with an empty message to clear the
        /// status bar.
        /// </summary>
        private Events StatusChangeEvent = new Events();

        /// <summary>
        /// Obtained anew in each RunTasks call. WriteResult uses its concrete type to decide how to
        /// check that the result belongs to the active document, and unsubscribes from its events
        /// once all tasks are finished.
        /// </summary>
        private TaskHelper taskHelper;
        /// <summary>
        /// Within this file it is incremented when a task row is added and reset to zero at the
        /// start of RunTasks. The catch block of OnAsyncTaskCompleted uses it as the row to mark
        /// with the error icon.
        /// </summary>
        private int tskgridCurrRow = 0;

        /// <summary>
        /// Data source of taskDetailsBindingSource and so of dgvTasks; row i of the grid is element
        /// i of this list. RunTasks copies that index into ServiceDetails.Id, and WriteResult uses
        /// the Id to find the row again. UpdateTaskDetails can replace this list with a filtered
        /// copy and rebind it.
        /// </summary>
        private List<TaskDetails> tasksDetailsList = new List<TaskDetails>();
        /// <summary>
        /// Rebuilt by each RunTasks call with only the rows that have computable entities, so
        /// positions here do not match grid rows; each entry's Id carries the row index instead.
        /// </summary>
        protected List<ServiceDetails> serviceDetailsList;

        /// <summary>
        /// Cleared right before TaskHelper.RunServices and shared with the TaskHelper instance,
        /// which can touch it from other threads, hence the concurrent dictionary.
        /// </summary>
        private ConcurrentDictionary<int, DateTime> serviceDispatchTimeList = new ConcurrentDictionary<int, DateTime>();

        /// <summary>
        /// Filled by WriteResult with the facade report details of each finished service, grouped
        /// by calculation type. It is cleared before each run and read when the last task finishes
        /// to write one facade report per calculation type.
        /// </summary>
        private ConcurrentDictionary<MHelper.CalculationType, List<ServiceDetails>> serviceDetailsForFacadeCsvReport = new ConcurrentDictionary<MHelper.CalculationType, List<ServiceDetails>>();

        /// <summary>
        /// Created in CreateTaskMenuItems and inserted into the Tools menu. Their Tag strings, and
        /// for some their Text, decide what the shared click handlers do.
        /// </summary>
        private ToolStripMenuItem tsmItem_LoadResults;
        private ToolStripMenuItem tsmItem_LoadSingleResult;
        protected ToolStripMenuItem tsmItem_ClearResults;
        private ToolStripMenuItem tsmItem_ClearAll;
        private ToolStripMenuItem tsmItem_ClearWindows;
        private ToolStripMenuItem tsmItem_ClearWindowsPr;
        private ToolStripMenuItem tsmItem_ClearWindowsBoth;
        private ToolStripMenuItem tsmItem_ClearRooms;
        private ToolStripMenuItem tsmItem_ClearRoomsPr;
        private ToolStripMenuItem tsmItem_ClearRoomsBoth;
        protected ToolStripMenuItem tsmItem_ClearAmenities;
        private ToolStripMenuItem tsmItem_ClearAmenitiesPr;
        private ToolStripMenuItem tsmItem_ClearAmenitiesBoth;
        private ToolStripMenuItem tsmItem_ClearTexts;
        private ToolStripMenuItem tsmItem_LoadScripts;
        private ToolStripMenuItem tsmItem_SaveScripts;
        private ToolStripMenuItem tsmItem_LoadLocalScripts;
        private ToolStripMenuItem tsmItem_LoadSharedScripts;
        private ToolStripMenuItem tsmItem_SaveLocalScripts;
        private ToolStripMenuItem tsmItem_SaveSharedScripts;
        private ToolStripMenuItem tsmItem_ExportSettingsFromResult;
        private ToolStripMenuItem tsmItem_ExportGroupInfo;
        private ToolStripMenuItem tsmItem_CompareGroupInfo;
        private ToolStripMenuItem tsmItem_CloudSettings;
        private ToolStripMenuItem tsmItem_CloudDiagrams;
        private ToolStripMenuItem tsmItem_OpenTaskFolder;

        /// <summary>
        /// Bound to comboBox_RenderingMethod with Value as the shown text and Key as SelectedValue,
        /// so SelectedValue is the enum itself. A configured method missing from this dictionary
        /// makes TaskFrm_Load select the first entry.
        /// </summary>
        private Dictionary<MHelper.RenderingMethod, string> renderingMethods = new Dictionary<MHelper.RenderingMethod, string>
                                                                            {
                                                                                { MHelper.RenderingMethod.CPU, "CPU" },
                                                                                { MHelper.RenderingMethod.GPU, "GPU" }
                                                                            };

        /// <summary>
        /// Status pictures for the image columns: right for success, wrong for failure, processing
        /// while running. The white 1x1 image is the neutral state given to new, loaded and reset
        /// rows.
        /// </summary>
        private Image right_Symbol = Properties.Resources.PROCESS_RIGHT;
        private Image error_Symbol = Properties.Resources.PROCESS_WRONG;
        private Image processing_Symbol = Properties.Resources.PROCESS_PROCESSING;
        private Image white_Symbol = ImageHelper.CreateImage(Color.White, 1, 1);

        /// <summary>
        /// Created on first use in SupportsFacadeGroup and then reused.
        /// </summary>
        private DrasaVan.BusinessLayer.FacadeBll facadeBll;
        /// <summary>
        /// Holds ProjectDetails.SelfTest as it was at the previous ProjectSettingsChange_Notified.
        /// If it was true and neighbour analysis is now on, the default rendering group is forced
        /// to BOTH.
        /// </summary>
        private bool lastAnalysisWasProposedScheme = false;

        #endregion DECLARATION

        #region EVENT_HANDLERS

        /// <summary>
        /// Builds the designer controls first, then creates the hidden sync control on the current
        /// thread and marks this form as the tasks form for the base class.
        /// </summary>
        public TaskFrm()
        {
            InitializeComponent();
            // sync management
            syncCtrl = new Control();
            // CreateControl forces the handle to exist now. Without a handle, InvokeRequired
            // returns false on any thread, so the sync helpers would update controls from worker
            // threads instead of marshalling.
            syncCtrl.CreateControl();
            formType = MHelper.FormType.TasksFrm;
        }

        /// <summary>
        /// Registers the create-proposed check box with the base class. TaskFrm_Load only ticks
        /// that box when it is in VisibleControls, and SetControlVisibility decides whether it is
        /// shown.
        /// </summary>
        protected override void AddToVisibleControls()
        {
            VisibleControls.Add(checkBox_CreateProposed);
        }

        /// <summary>
        /// Order matters here: Initialize must succeed, the radio buttons and menu are built, then
        /// ProjectSettingsChange_Notified creates converterClient before the asset tab is filled. A
        /// false Initialize returns from the whole method, which also skips the update check at the
        /// end.
        /// </summary>
        protected virtual void TaskFrm_Load(object sender, EventArgs e)
        {
            try
            {
                if (!Initialize())
                {
                    return;
                }

                // Integer form of rounding Count / 2 upwards. With 17 supported types: (17 + 1) /
                // 2 = 9; with 18: 19 / 2 = 9. An empty list gives 0, the index on the next line
                // becomes -1, and the catch below shows the exception.
                int topcalctypes = (uiBase.SupportedCPUTaskCalcTypes.Count + 2 - 1) / 2;
                // The last type of the first half, for example index 8 of 17, is passed on so
                // ShowSupportedCalcTypesByControl can split the rdbtn buttons at that type.
                MHelper.CalculationType midcalctype = uiBase.SupportedCPUTaskCalcTypes[topcalctypes - 1];

                this.ShowSupportedCalcTypesByControl<RadioButton>(groupBox_Calculation, "rdbtn", uiBase.SupportedCPUTaskCalcTypes, midcalctype, 5, 20, true);
                // Buttons are enabled from the GPU or CPU supported list according to the
                // configured rendering method; AdjustCalcTypeForRenderingMethod repeats this when
                // the method changes.
                this.EnableSupportedCalcTypesByControl<RadioButton>(groupBox_Calculation, Settings.Instance.ConfigSection.Calculation.RenderingMethod == MHelper.RenderingMethod.GPU ? uiBase.SupportedGPUTaskCalcTypes : uiBase.SupportedCPUTaskCalcTypes);

                // The menu items must exist before tabAssets_Selected below, which renames
                // tsmItem_OpenTaskFolder.
                CreateTaskMenuItems();

                RunServicesEvents = new Events();

                uiBase.GetTranslationPoint();

                // A null sender lets ProjectSettingsChange_Notified restore the last calculation
                // type from Calculations.UIN. It also creates converterClient and binds the asset
                // grid, which tabAssets_Selected below needs.
                ProjectSettingsChange_Notified(null, null);

                taskDetailsBindingSource.DataSource = tasksDetailsList;
                dgvTasks.DataSource = taskDetailsBindingSource;
                dgvTasks.Refresh();

                // If the asset tab is already selected, SelectedIndexChanged will not fire, so its
                // setup is called directly; otherwise setting the index to 0 raises the event and
                // tabControl1_SelectedIndexChanged does it.
                if (tabControl1.SelectedIndex == 0)
                {
                    tabAssets_Selected();
                }
                else
                {
                    tabControl1.SelectedIndex = 0;
                }

                // Restoring the boxes raises their CheckedChanged handlers, but those only write
                // settings when the value differs, so loading does not save anything.
                checkBox_ConvertRadiance.Checked = Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat;
                checkBox_ModelPlanview.Checked = Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage;
                checkBox_ConvertGPU.Checked = Settings.Instance.ConfigSection.Calculation.ConvertToGPU;
                // The box is ticked only when the setting is on and the base class lists the box
                // in VisibleControls.
                checkBox_CreateProposed.Checked = Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer && VisibleControls.Contains(checkBox_CreateProposed);

                SetControlVisibility(checkBox_CreateProposed);

                ToolTip toolTip = new ToolTip();

                toolTip.SetToolTip(checkBox_CreateProposed, "Tick this to automatically create PROPOSED group from all the entities in the 3D_PROPOSED_BUILDINGS layer.\n");

                // Forwards entity updates from windows and rooms to an open LabelFrm;
                // TaskFrm_FormClosing removes both subscriptions.
                uiBase.WindowBll.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);
                uiBase.RoomBll.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);

                // The handler is detached while the combo is bound and its first item chosen, so
                // the initial selection is not taken as a user change that would write settings
                // and rebuild the calculation types; it is attached again afterwards.
                comboBox_RenderingMethod.SelectedIndexChanged -= comboBox_RenderingMethod_SelectedIndexChanged;

                UIHelper.AddBindingSourceToListControl(comboBox_RenderingMethod, new BindingSource(renderingMethods, null), "Value", "Key");

                if (renderingMethods.ContainsKey(Settings.Instance.ConfigSection.Calculation.RenderingMethod))
                {
                    comboBox_RenderingMethod.SelectedValue = Settings.Instance.ConfigSection.Calculation.RenderingMethod;
                }
                else
                {
                    comboBox_RenderingMethod.SelectedIndex = 0;
                }

                comboBox_RenderingMethod.SelectedIndexChanged += comboBox_RenderingMethod_SelectedIndexChanged;

                StatusChangeEvent.Notify += new Events.NotifiedHandler(StatusChange_Notified);
            }
            catch (Exception ex)
            {
                // Any failure during setup is only shown in a message box; execution continues
                // with the update check below.
                MessageBox.Show(this, ex.Message, "Calculations");
            }

            // The update check sits outside the first try block, so it still runs when setup
            // threw.
            if (Settings.Instance.ConfigSection.Calculation.AutomaticUpdateChecking)
            {
                try
                {
                    string currentVersion = "";

                    // currentVersion stays empty except for that product when the executing
                    // assembly lies under the common application data add-ins folder; the
                    // comparison ignores case.
                    if (productName == MHelper.Product.Revit)
                    {
                        if (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).StartsWith(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins"), StringComparison.OrdinalIgnoreCase))
                        {
                            currentVersion = uiBase.EntityBll.ApplicationVersionNumber;
                        }
                    }

                    // The file is deleted before the updater runs so that a file found afterwards
                    // can only have come from this run.
                    string tempFile = Path.Combine(Helper.GetConfigFolder(), "Temp Files", "TempDlls", "telbeviar.txt");

                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }

                    Helper.RunUpdater("checklatest", currentVersion);

                    // The file is read 500 ms after starting the updater; if it is written later,
                    // nothing is shown on the status bar for this load.
                    Thread.Sleep(500);

                    string shouldupdate = "";

                    if (File.Exists(tempFile))
                    {
                        shouldupdate = File.ReadAllText(tempFile);
                        // Newlines become spaces so the text fits the single status bar label.
                        shouldupdate = shouldupdate.Replace("\n", " ");
                        UpdateStatusBarLabel(shouldupdate);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Removes the subscriptions made in TaskFrm_Load and button_Convert_Click, saves the asset
        /// choices, and writes the checked calculation type to Calculations.UIN, which
        /// ProjectSettingsChange_Notified reads with a null sender on the next load. Errors are
        /// shown, and closing goes on.
        /// </summary>
        private void TaskFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (uiBase != null)
                {
                    uiBase.WindowBll.Events.EntityUpdated -= Events_EntityUpdated;
                    uiBase.RoomBll.Events.EntityUpdated -= Events_EntityUpdated;

                    StatusChangeEvent.Notify -= StatusChange_Notified;

                    if (converterClient != null)
                    {
                        converterClient.StatusChangeEvent.Notify -= StatusChange_Notified;

                        converterClient.AssetStatusChangeEvent.Notify -= AssetStatusChange_Notified;

                        // Convert choices are only edited on the asset tab, and tabTasks_Selected
                        // already saved them when the user moved to the tasks tab, so saving is
                        // needed only when closing from the asset tab.
                        if (tabControl1.SelectedIndex == 0)
                        {
                            converterClient.SaveConvertDetails(false);
                        }
                    }

                    // Only the first checked type is stored, in an otherwise empty TaskDetails,
                    // since only CalculationType is read back.
                    var calctypes = uiBase.GetCheckedCalcTypes<RadioButton>(groupBox_Calculation);

                    if (calctypes.HasElement())
                    {
                        var calcType = calctypes.First();

                        var tempTaskDetails = new TaskDetails();

                        tempTaskDetails.CalculationType = calcType;

                        var calcFile = Path.Combine(Helper.GetTempFolder(), "UserInput", "Calculations", "Calculations.UIN");
                        Directory.CreateDirectory(Path.GetDirectoryName(calcFile));

                        SerializationHelper.ProtoBufHelper.Serialize(tempTaskDetails, calcFile);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Builds the Tools menu entries. Items sharing a handler are told apart by Tag, and for
        /// clear results also by Text, which the clear methods lowercase into "all", "proposed" or
        /// "both". Parent items get a null handler and only open their sub-menu.
        /// </summary>
        protected virtual void CreateTaskMenuItems()
        {
            //clear all results
            tsmItem_ClearAll = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "All");
            tsmItem_ClearAll.Tag = "ClearAll";

            //clear windows results
            tsmItem_ClearWindowsPr = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Proposed");
            tsmItem_ClearWindowsBoth = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Both");
            // The proposed and both items share one Tag so they reach the same clear method, which
            // then reads their Text.
            tsmItem_ClearWindowsPr.Tag = tsmItem_ClearWindowsBoth.Tag = "ClearWindows";
            tsmItem_ClearWindows = UIHelper.CreateToolStripMenuItem(null, "Windows");
            tsmItem_ClearWindows.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_ClearWindowsPr, tsmItem_ClearWindowsBoth
                });

            //clear rooms results
            tsmItem_ClearRoomsPr = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Proposed");
            tsmItem_ClearRoomsBoth = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Both");
            tsmItem_ClearRoomsPr.Tag = tsmItem_ClearRoomsBoth.Tag = "ClearRooms";
            tsmItem_ClearRooms = UIHelper.CreateToolStripMenuItem(null, "Rooms");
            tsmItem_ClearRooms.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_ClearRoomsPr, tsmItem_ClearRoomsBoth
                });

            //clear amenities
            tsmItem_ClearAmenitiesPr = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Proposed");
            tsmItem_ClearAmenitiesBoth = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Both");
            tsmItem_ClearAmenitiesPr.Tag = tsmItem_ClearAmenitiesBoth.Tag = "ClearAmenities";
            tsmItem_ClearAmenities = UIHelper.CreateToolStripMenuItem(null, "Amenities");
            tsmItem_ClearAmenities.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_ClearAmenitiesPr, tsmItem_ClearAmenitiesBoth
                });

            //clear texts
            tsmItem_ClearTexts = UIHelper.CreateToolStripMenuItem(tsmItem_ClearAll_Click, "Texts");
            tsmItem_ClearTexts.Tag = "ClearTexts";

            //clear result
            tsmItem_ClearResults = UIHelper.CreateToolStripMenuItem(null, "Clear Results");
            tsmItem_ClearResults.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_ClearAll, tsmItem_ClearWindows, tsmItem_ClearRooms, tsmItem_ClearAmenities, tsmItem_ClearTexts
                });

            //&load result
            tsmItem_LoadResults = UIHelper.CreateToolStripMenuItem(tsmItem_LoadResults_Click, "&Load Results");
            // The Tag tells tsmItem_LoadResults_Click whether to allow several files and show
            // LoadResultFrm, or load one file directly.
            tsmItem_LoadResults.Tag = "Multiple";

            //load single result
            tsmItem_LoadSingleResult = UIHelper.CreateToolStripMenuItem(tsmItem_LoadResults_Click, "&Load Single Result");
            tsmItem_LoadSingleResult.Tag = "Single";

            //load & save scripts
            tsmItem_LoadLocalScripts = UIHelper.CreateToolStripMenuItem(tsmItem_LocalScripts_Click, "&Local Folder");
            // Load and save, local and shared items all use one handler, which looks for "shared"
            // in the item's Text and "load" in its parent's Text.
            tsmItem_LoadSharedScripts = UIHelper.CreateToolStripMenuItem(tsmItem_LocalScripts_Click, "&Shared Folder");
            tsmItem_LoadScripts = UIHelper.CreateToolStripMenuItem(null, "&Load Scripts");
            tsmItem_LoadScripts.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_LoadLocalScripts, tsmItem_LoadSharedScripts
                });

            tsmItem_SaveLocalScripts = UIHelper.CreateToolStripMenuItem(tsmItem_LocalScripts_Click, "&Local Folder");
            tsmItem_SaveSharedScripts = UIHelper.CreateToolStripMenuItem(tsmItem_LocalScripts_Click, "&Shared Folder");
            tsmItem_SaveScripts = UIHelper.CreateToolStripMenuItem(null, "&Save Tasks as Script");
            tsmItem_SaveScripts.DropDownItems.AddRange(new ToolStripItem[]
                {
                    tsmItem_SaveLocalScripts, tsmItem_SaveSharedScripts
                });

            //export settings
            tsmItem_ExportSettingsFromResult = UIHelper.CreateToolStripMenuItem(tsmItem_ExportSettings_Click, "&Export Settings from Results");

            //export group info
            tsmItem_ExportGroupInfo = UIHelper.CreateToolStripMenuItem(tsmItem_ExportGroupInfo_Click, "&Export Group Information");

            //compare group info
            tsmItem_CompareGroupInfo = UIHelper.CreateToolStripMenuItem(tsmItem_CompareGroupInfo_Click, "&Import and Compare Group Information");

            // The text of this item is switched between assets and tasks folder by the tab
            // handlers; the click opens the matching folder.
            tsmItem_OpenTaskFolder = UIHelper.CreateToolStripMenuItem(tsmItem_OpenTasksFolder_Click, "&Open Assets Folder");

            // Inserted in order at the top of the Tools menu, ahead of the entries already there,
            // with separators at positions 3, 7 and 10.
            tsmItem_ToolsMain.DropDownItems.Insert(0, tsmItem_ClearResults);
            tsmItem_ToolsMain.DropDownItems.Insert(1, tsmItem_LoadResults);
            tsmItem_ToolsMain.DropDownItems.Insert(2, tsmItem_LoadSingleResult);
            tsmItem_ToolsMain.DropDownItems.Insert(3, new ToolStripSeparator());
            tsmItem_ToolsMain.DropDownItems.Insert(4, tsmItem_SaveScripts);
            tsmItem_ToolsMain.DropDownItems.Insert(5, tsmItem_LoadScripts);
            tsmItem_ToolsMain.DropDownItems.Insert(6, tsmItem_ExportSettingsFromResult);
            tsmItem_ToolsMain.DropDownItems.Insert(7, new ToolStripSeparator());
            tsmItem_ToolsMain.DropDownItems.Insert(8, tsmItem_ExportGroupInfo);
            tsmItem_ToolsMain.DropDownItems.Insert(9, tsmItem_CompareGroupInfo);
            tsmItem_ToolsMain.DropDownItems.Insert(10, new ToolStripSeparator());
            tsmItem_ToolsMain.DropDownItems.Insert(11, tsmItem_OpenTaskFolder);
        }

        /// <summary>
        /// Each chosen file is read as a protobuf List of TaskDetails; a null result is skipped and
        /// a failing file is reported and logged without stopping the rest. Loaded tasks get the
        /// neutral status image and are appended through the binding source, so they also land in
        /// tasksDetailsList. They are not passed through CreateTaskDetails.
        /// </summary>
        private void LoadTaskScript(string folderPath, bool sharedFolder)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "SELLARIO Brirolia Script File|*.IN",
                Filter = "SELLARIO Brirolia Script File|*.IN",
                InitialDirectory = folderPath,
                Multiselect = true,
                Title = sharedFolder ? "Load Script files from a Shared folder" : "Load Script files from Local folder"
            };

            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;

            foreach (string filepath in fileDialog.FileNames)
            {
                if (string.IsNullOrWhiteSpace(filepath))
                    continue;

                try
                {
                    var results = ProtoBufHelper.DeSerialize<List<TaskDetails>>(filepath);

                    if (results == null)
                        continue;

                    results.ForEach(task =>
                    {
                        task.StatusImage = white_Symbol;
                        taskDetailsBindingSource.Add(task);
                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                    Helper.Logger.Log(ex);
                }
            }

            dgvTasks.DataSource = taskDetailsBindingSource;
            dgvTasks.Refresh();
        }

        /// <summary>
        /// An empty task list stops with a message. For a shared save, the folder picked in the
        /// dialog becomes the new ScriptsSharedFolder setting; for a local save only the file name
        /// is kept and the file is written to savedTasksDir, whatever folder was chosen in the
        /// dialog. The path is stored as LastTaskSettingsFilePath and the settings saved.
        /// </summary>
        private void SaveTaskScript(string savedTasksDir, bool sharedFolder)
        {
            if (tasksDetailsList.HasNoElement())
            {
                MessageBox.Show(this, "Task list is empty. Add some tasks and Try again.");
                return;
            }

            try
            {
                SaveFileDialog sfd = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckPathExists = true,
                    DefaultExt = ".IN",
                    InitialDirectory = savedTasksDir,
                    OverwritePrompt = true,
                    RestoreDirectory = false,
                    Title = string.Format("Save Script File in a {0} Folder", sharedFolder ? "Shared" : "Local")
                };

                if (sfd.ShowDialog() != DialogResult.OK)
                    return;

                string filepath = sfd.FileName.Trim();

                if (string.IsNullOrWhiteSpace(filepath))
                    return;

                string filename = Path.GetFileName(filepath);

                if (sharedFolder)
                {
                    Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder = savedTasksDir = Path.GetDirectoryName(filepath);
                }
                else
                {
                    filepath = Path.Combine(savedTasksDir, filename);
                }

                Directory.CreateDirectory(savedTasksDir);

                ProtoBufHelper.Serialize(tasksDetailsList, filepath);
                Settings.Instance.ConfigSection.Calculation.LastTaskSettingsFilePath = filepath;
                Settings.Update();

                MessageBox.Show(this, string.Format("{0} is saved to folder \n{1}", filename, savedTasksDir));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// The local default is the SavedTasks folder under the temp folder, created here. A shared
        /// item uses the configured shared folder only when it exists; otherwise it starts in the
        /// local default but still counts as a shared save.
        /// </summary>
        private void tsmItem_LocalScripts_Click(object sender, EventArgs e)
        {
            var tsmi = sender as ToolStripMenuItem;

            if (tsmi != null)
            {
                bool sharedFolder = false;
                string folderPath = Path.Combine(Helper.GetTempFolder(), "SavedTasks");
                Directory.CreateDirectory(folderPath);

                if (tsmi.Text.ToLower().Contains("shared"))
                {
                    sharedFolder = true;
                    if (Directory.Exists(Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder))
                    {
                        folderPath = Settings.Instance.ConfigSection.Calculation.ScriptsSharedFolder;
                    }
                }

                // The parents read "&Load Scripts" and "&Save Tasks as Script", so only the load
                // parent contains "load" once lowercased.
                if (tsmi.OwnerItem.Text.ToLower().Contains("load"))
                {
                    LoadTaskScript(folderPath, sharedFolder);
                }
                else
                {
                    SaveTaskScript(folderPath, sharedFolder);
                }
            }
        }

        /// <summary>
        /// Picks the clear method from the item's Tag and passes the item on so the method can read
        /// its Text. Exceptions are only logged, with no message to the user.
        /// </summary>
        protected virtual void tsmItem_ClearAll_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender == null)
                {
                    return;
                }

                ToolStripMenuItem tsmitem = sender as ToolStripMenuItem;
                if (tsmitem == null)
                {
                    return;
                }

                string option = tsmitem.Tag as string;

                if (option == null)
                {
                    return;
                }

                if (option == "ClearAll")
                {
                    ClearAllResults(sender);
                }
                else if (option == "ClearAmenities")
                {
                    ClearAmenitiesResults(sender);
                }
                else if (option == "ClearWindows")
                {
                    ClearWindowsResults(sender);
                }
                else if (option == "ClearRooms")
                {
                    ClearRoomsResults(sender);
                }
                else if (option == "ClearTexts")
                {
                    ClearTexts(sender);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error occurred when clearing results");
            }
        }

        /// <summary>
        /// The sender is the "All" item, whose lowercased Text "all" makes each clear method
        /// include both EX and PR.
        /// </summary>
        private void ClearAllResults(object sender)
        {
            if (MessageBox.Show("Are you sure you want to clear all results?", "Clear results", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                //Revit 2019 clears all everything (including levels!). Clear amenities first and then others
                ClearAmenitiesResults(sender);
                ClearWindowsResults(sender);
                ClearRoomsResults(sender);
            }
        }

        /// <summary>
        /// With a null sender the option stays "both". "both" and "all" mean EX and PR; any other
        /// menu text is converted with ParseEnum, ignoring case. Nothing is cleared when the
        /// document has no amenities; otherwise results, labels and solids are cleared in that
        /// order.
        /// </summary>
        private void ClearAmenitiesResults(object sender)
        {
            string clearResultsOption = "both";

            if (sender != null)
            {
                clearResultsOption = ((ToolStripMenuItem)sender).Text.ToLower();
            }

            var amenities = uiBase.AmenityBll.GetAll();

            if (amenities.HasNoElement())
                return;

            var service = new ServiceDetails
            {
                Amenities = amenities,
                Calc_Type = MHelper.CalculationType.AMENITY,
                RenderingGroups = new List<MHelper.GROUPS>()
            };

            if (clearResultsOption == "both" || clearResultsOption == "all")
            {
                service.RenderingGroups.Add(MHelper.GROUPS.EX);
                service.RenderingGroups.Add(MHelper.GROUPS.PR);
            }
            else
            {
                service.RenderingGroups.Add(clearResultsOption.ParseEnum<MHelper.GROUPS>(true));
            }

            var writeResults = WriteResults.WriteResultsFactory.CreateInstance(MHelper.CalculationType.AMENITY);

            writeResults.ClearResults(service);
            writeResults.ClearLabels(service);
            writeResults.ClearSolids(service);
        }

        /// <summary>
        /// Uses every window in the document. The writer's EntityUpdated is subscribed only while
        /// clearing, so an open LabelFrm sees the changes. Removing a new delegate works because
        /// delegates to the same method on the same target compare equal.
        /// </summary>
        private void ClearWindowsResults(object sender)
        {
            string clearResultsOption = "both";

            if (sender != null)
            {
                clearResultsOption = ((ToolStripMenuItem)sender).Text.ToLower();
            }

            var service = new ServiceDetails
            {
                Windows = uiBase.WindowBll.GetAll(),
                RenderingGroups = new List<MHelper.GROUPS>()
            };

            if (service.Windows.HasNoElement())
                return;

            if (clearResultsOption == "both" || clearResultsOption == "all")
            {
                service.RenderingGroups.Add(MHelper.GROUPS.EX);
                service.RenderingGroups.Add(MHelper.GROUPS.PR);
            }
            else
            {
                service.RenderingGroups.Add(clearResultsOption.ParseEnum<MHelper.GROUPS>(true));
            }

            service.Calc_Type = MHelper.CalculationType.ASE;

            var wrBase = WriteResults.WriteResultsFactory.CreateInstance(MHelper.CalculationType.Sunlight);

            if (wrBase == null)
                return;

            wrBase.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);
            wrBase.ClearResults(service);
            wrBase.ClearLabels(service);
            wrBase.ClearSolids(service);
            wrBase.Events.EntityUpdated -= new Events.EntityUpdatedHandler(Events_EntityUpdated);
        }

        /// <summary>
        /// Same flow as the window version but with every room, an ADF writer, and
        /// RoomBll.GetWindows run on the fetched rooms before the writer clears them.
        /// </summary>
        private void ClearRoomsResults(object sender)
        {
            string clearResultsOption = "both";

            if (sender != null)
            {
                clearResultsOption = ((ToolStripMenuItem)sender).Text.ToLower();
            }

            var service = new ServiceDetails
            {
                Rooms = uiBase.RoomBll.GetAll(),
                RenderingGroups = new List<MHelper.GROUPS>()
            };

            if (service.Rooms.HasNoElement())
                return;

            if (clearResultsOption == "both" || clearResultsOption == "all")
            {
                service.RenderingGroups.Add(MHelper.GROUPS.EX);
                service.RenderingGroups.Add(MHelper.GROUPS.PR);
            }
            else
            {
                service.RenderingGroups.Add(clearResultsOption.ParseEnum<MHelper.GROUPS>(true));
            }

            service.Calc_Type = MHelper.CalculationType.ADF;

            var wrBase = WriteResults.WriteResultsFactory.CreateInstance(MHelper.CalculationType.ADF);

            if (wrBase == null)
                return;

            uiBase.RoomBll.GetWindows(service.Rooms);

            wrBase.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);
            wrBase.ClearResults(service);
            wrBase.ClearLabels(service);
            wrBase.ClearSolids(service);
            wrBase.Events.EntityUpdated -= new Events.EntityUpdatedHandler(Events_EntityUpdated);
        }

        /// <summary>
        /// For each calculation type that has result texts, builds the PR and EX contour layer
        /// suffix in upper case followed by "TEXT". Every layer whose upper-cased name contains one
        /// of these patterns has its entities deleted, and the layer itself is deleted too, even
        /// when it held no entities.
        /// </summary>
        protected virtual void ClearTexts(object sender)
        {
            var textBll = new DrasaVan.BusinessLayer.TextBll();

            List<string> typePatterns = new List<string>();

            foreach (var calcType in textBll.SupportedResultTextCalcTypes)
            {
                typePatterns.Add(RoomBll.ContourLayerSuffix(calcType, MHelper.GROUPS.PR).ToUpper() + "TEXT");
                typePatterns.Add(RoomBll.ContourLayerSuffix(calcType, MHelper.GROUPS.EX).ToUpper() + "TEXT");
            }

            var layerNames = uiBase.EntityBll.GetAllLayerNames();

            var resultTextIds = new List<DrasaVan.DataAccessLayer.Framework.ID>();

            var resultTextLayers = new List<string>();
            foreach (string layerName in layerNames)
            {
                if (typePatterns.Any(tp => layerName.ToUpper().Contains(tp)))
                {
                    var ids = uiBase.EntityBll.GetEntitiesByLayer(layerName);

                    if (ids.HasElement())
                    {
                        resultTextIds.AddRange(ids);
                    }

                    resultTextLayers.Add(layerName);
                }
            }

            uiBase.EntityBll.DeleteEntity(resultTextIds.ToArray());
            uiBase.EntityBll.DeleteLayer(resultTextLayers);

            uiBase.EntityBll.RefreshScreen();
        }

        private void tsmItem_CloudSettings_Click(object sender, EventArgs e)
        {
        }

        private void tsmItem_CloudDiagrams_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The asset tab opens the document's assets folder; any other tab opens its tasks folder.
        /// </summary>
        private void tsmItem_OpenTasksFolder_Click(object sender, EventArgs e)
        {
            string openFolder;

            if (tabControl1.SelectedIndex == 0)
            {
                openFolder = uiBase.WindowBll.DocumentAssetsFolder;
            }
            else
            {
                openFolder = uiBase.WindowBll.DocumentTasksFolder;
            }

            FileHelper.StartProcess(openFolder);
        }

        /// <summary>
        /// Reads chosen .OUT files from taskDir as ServiceDetails and writes their settings with
        /// the CsvHelper report. Files that read as null are listed together at the end; other
        /// failures are shown one file at a time without stopping the loop.
        /// </summary>
        private void tsmItem_ExportSettings_Click(object sender, EventArgs e)
        {
            var fileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "SELLARIO Brirolia Service Output File|*.OUT",
                Filter = "SELLARIO Brirolia Service Output File|*.OUT",
                InitialDirectory = taskDir,
                Multiselect = true,
                Title = "Open service output files"
            };

            if (fileDialog.ShowDialog() == DialogResult.Cancel)
                return;

            List<string> errorFiles = new List<string>();

            foreach (string filepath in fileDialog.FileNames)
            {
                if (string.IsNullOrWhiteSpace(filepath))
                    continue;

                try
                {
                    ServiceDetails service = ProtoBufHelper.DeSerialize<ServiceDetails>(filepath);

                    if (service == null)
                    {
                        errorFiles.Add(filepath);
                        continue;
                    }

                    // Before export, sunlight types get windows linked to rooms and sorted,
                    // amenity rebuilds its room list from the windows, and ROL and ADF sort their
                    // rooms.
                    if (service.Calc_Type == MHelper.CalculationType.Sunlight || service.Calc_Type == MHelper.CalculationType.SunlightExposure)
                    {
                        if (service.Windows != null)
                        {
                            uiBase.WindowBll.SetRoom(uiBase.RoomBll, service.Windows);

                            uiBase.WindowBll.Sort(service.Windows, 0);
                        }
                    }
                    else if (service.Calc_Type == MHelper.CalculationType.AMENITY)
                    {
                        service.Rooms = new List<Room>();

                        if (service.Windows != null)
                        {
                            service.Rooms = uiBase.WindowBll.GetAllRooms(service.Windows);

                            uiBase.RoomBll.Sort(service.Rooms, 0);
                        }
                    }
                    else if (service.Calc_Type == MHelper.CalculationType.ROL || service.Calc_Type == MHelper.CalculationType.ADF)
                    {
                        uiBase.RoomBll.Sort(service.Rooms, 0);
                    }

                    ReportBase rprtBase = ReportsFactory.CreateInstance("CsvHelper", true);
                    rprtBase.CreateAllSettings(service);

                    MessageBox.Show(this, "Settings Exported to folder\n" + rprtBase.ReportFolder);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message);
                }
            }

            if (errorFiles.Count > 0)
            {
                MessageBox.Show(this, "Cannot load file(s):" + Environment.NewLine + string.Join(Environment.NewLine, errorFiles));
            }
        }

        /// <summary>
        /// Collects the entity ids of every group in ConvertDetailsList and saves them with
        /// protobuf as "&lt;model&gt;-GroupInfo-&lt;yyyy-MM-dd-HH-mm-ss&gt;.id". From the menu the
        /// file goes to the job folder and a summary is shown; the null-sender call after
        /// conversion writes to the assets folder silently.
        /// </summary>
        private void tsmItem_ExportGroupInfo_Click(object sender, EventArgs e)
        {
            if (converterClient.ConvertDetailsList.HasNoElement())
            {
                MessageBox.Show("No groups on the list to export");
                return;
            }

            var groupBll = new GroupBll();

            var currentGrpIdInfo = new Dictionary<MHelper.GROUPS, DrasaVan.DataAccessLayer.Framework.ID[]>();

            string gInfo = "";
            foreach (var convertDetail in converterClient.ConvertDetailsList)
            {
                var ids = groupBll.GetEntities(convertDetail.Group.ToString());
                currentGrpIdInfo[convertDetail.Group] = ids;

                // One line per group, such as "PR has 120 objects".
                gInfo += string.Format("{0} has {1} objects\n", convertDetail.Group, ids.Length);
            }

            string docFolderpath = sender != null ? uiBase.EntityBll.DocumentJobFolder : uiBase.EntityBll.DocumentAssetsFolder;

            string filename = string.Format("{0}-GroupInfo-{1}.id",
                                                uiBase.EntityBll.ModelName,
                                                DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));

            string filepath = Path.Combine(docFolderpath, filename);

            ProtoBufHelper.Serialize(currentGrpIdInfo, filepath);

            if (sender != null)
            {
                MessageBox.Show(gInfo + ". Group Info details is exported to the job folder as\n" + filepath);
            }
        }

        /// <summary>
        /// Compares current group ids with a saved .id file. A group is Different if the file lacks
        /// it, its counts differ, or any current id has no match by EntityBll.AreIdsSame; otherwise
        /// Same. Groups present only in the file are not listed. The match search scans the whole
        /// saved array for every current id.
        /// </summary>
        private void tsmItem_CompareGroupInfo_Click(object sender, EventArgs e)
        {
            if (converterClient.ConvertDetailsList.HasNoElement())
            {
                MessageBox.Show("No groups on the list to compare");
                return;
            }

            var groupBll = new GroupBll();

            var currentGrpIdInfo = new Dictionary<MHelper.GROUPS, DrasaVan.DataAccessLayer.Framework.ID[]>();

            string gInfo = "";
            foreach (var convertDetail in converterClient.ConvertDetailsList)
            {
                var ids = groupBll.GetEntities(convertDetail.Group.ToString());
                currentGrpIdInfo[convertDetail.Group] = ids;

                gInfo += string.Format("{0} has {1} objects\n", convertDetail.Group, ids.Length);
            }

            var groupInfoFileDlg = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "SELLARIO Group Info File|*.id",
                Filter = "SELLARIO Group Info File|*.id",
                InitialDirectory = uiBase.EntityBll.DocumentJobFolder,
                Multiselect = false,
                Title = "Open Group Info File"
            };

            if (groupInfoFileDlg.ShowDialog() != DialogResult.OK)
            {
                MessageBox.Show("Please select a Group Info file to compare");
                return;
            }

            var groupIdInfo = ProtoBufHelper.DeSerialize<Dictionary<MHelper.GROUPS, DrasaVan.DataAccessLayer.Framework.ID[]>>(groupInfoFileDlg.FileName.Trim());

            // Left-aligned columns padded to 25, 20, 20 and 20 characters form a fixed-width
            // table.
            string result = string.Format("| {0,-25} | {1,-20} | {2,-20} | {3,-20} |\n","GROUP", "Current Model", "Imported Model", "Status");

            foreach (var item in currentGrpIdInfo)
            {
                var currentStatus = string.Format("{0} Objects", item.Value.Length);

                string importedStatus = groupIdInfo.ContainsKey(item.Key) ? string.Format("{0} Objects", groupIdInfo[item.Key].Length) : "No Group";

                string message = "";
                var currentIds = item.Value;
                if (!groupIdInfo.ContainsKey(item.Key))
                {
                    message = "Different";
                }
                else
                {
                    var otherIds = groupIdInfo[item.Key];
                    if (currentIds.Length != otherIds.Length)
                    {
                        message = "Different";
                    }
                    else
                    {
                        var sameIdCount = 0;
                        foreach (var currentId in currentIds)
                        {
                            if (otherIds.Where(id => uiBase.EntityBll.AreIdsSame(id, currentId)).FirstOrDefault() != null)
                            {
                                sameIdCount += 1;
                            }
                        }
                        if (sameIdCount != currentIds.Length)
                        {
                            message = "Different";
                        }
                        else
                        {
                            message = "Same";
                        }
                    }
                }

                result += string.Format("| {0,-25} | {1,-20} | {2,-20} | {3,-20} |\n", item.Key.ToString(), currentStatus, importedStatus, message);
            }

            MessageFrm.Show(result, "Group Comparison", MessageBoxButtons.OK, MessageSection.Functions.General_ShowAlways);
        }

        #region LOAD RESULTS

        /// <summary>
        /// The sender may be a menu item or a Tuple of ServiceDetails and menu item; the tuple's
        /// ServiceDetails lends its ConnectionDal to every loaded result. A missing Tag ends the
        /// call. Each .OUT file becomes a TaskDetails row for LoadResultFrm.
        /// </summary>
        protected virtual void tsmItem_LoadResults_Click(object sender, EventArgs e)
        {
            UpdateStatusBarLabel("");

            string action = null;
            ToolStripMenuItem tsmItemClicked = null;
            ServiceDetails tmpService = null;

            if (sender is Tuple<ServiceDetails, ToolStripMenuItem>)
            {
                var tuple = sender as Tuple<ServiceDetails, ToolStripMenuItem>;
                tmpService = tuple.Item1;
                tsmItemClicked = tuple.Item2;
            }
            else if (sender is ToolStripMenuItem)
            {
                tsmItemClicked = sender as ToolStripMenuItem;
            }

            if (tsmItemClicked != null)
            {
                action = tsmItemClicked.Tag as string;
            }

            if (action == null)
            {
                return;
            }

            var fileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "SELLARIO Brirolia Service Output File|*.OUT",
                Filter = "SELLARIO Brirolia Service Output File|*.OUT",
                InitialDirectory = taskDir,
                Multiselect = action == "Multiple",
                Title = "Open service output files"
            };

            if (fileDialog.ShowDialog() == DialogResult.Cancel)
                return;

            string loadedCalcType = "";

            List<TaskDetails> tskdetailslist = new List<TaskDetails>();
            var resultDataSource = new BindingSource();

            foreach (string filepath in fileDialog.FileNames)
            {
                if (string.IsNullOrWhiteSpace(filepath))
                    continue;

                try
                {
                    ServiceDetails sd = ProtoBufHelper.DeSerialize<ServiceDetails>(filepath);

                    if (sd == null)
                    {
                        continue;
                    }

                    MHelper.GROUPS renderGroup;
                    // The rendering group is read back from the stored list: [EX, PR] gives BOTH,
                    // [AG, PR] gives PR, and a list with only AG or nothing is skipped.
                    if (sd.RenderingGroups.Contains(MHelper.GROUPS.PR) && sd.RenderingGroups.Contains(MHelper.GROUPS.EX))
                    {
                        renderGroup = MHelper.GROUPS.BOTH;
                    }
                    else if (sd.RenderingGroups.Contains(MHelper.GROUPS.PR))
                    {
                        renderGroup = MHelper.GROUPS.PR;
                    }
                    else if (sd.RenderingGroups.Contains(MHelper.GROUPS.EX))
                    {
                        renderGroup = MHelper.GROUPS.EX;
                    }
                    else
                    {
                        continue;
                    }

                    TaskDetails tskdetails = new TaskDetails
                                                 {
                                                     Id = sd.Id,
                                                     AddedDate = sd.AddedDate,
                                                     CalculationType = sd.Calc_Type,
                                                     RenderingMethod = sd.RenderingMethod,
                                                     StartDate = sd.StartDate,
                                                     EndDate = sd.EndDate,
                                                     Height = sd.Height,
                                                     Width = sd.Width,
                                                     IsComplete = sd.IsComplete,
                                                     IsStarted = sd.IsStarted,
                                                     ModelGroup = sd.ModelGroup,
                                                     ModelName = sd.AcadModelName,
                                                     ServiceDetails = sd,
                                                     StatusImage = white_Symbol,
                                                     RenderingGroup = renderGroup,
                                                     Regulation = sd.Regulation
                                                 };
                    // Only the first diagram type is kept.
                    if (sd.DiagramTypes != null)
                    {
                        tskdetails.Diagram_Type = sd.DiagramTypes[0];
                    }

                    // Count comes from the entity list that fits the calculation type; a type
                    // matching none of the three keeps its default count.
                    if (SupportsAmenityGroup(tskdetails.CalculationType))
                    {
                        tskdetails.Count = sd.Amenities != null ? sd.Amenities.Count : 0;
                    }
                    else if (SupportsWindowGroup(tskdetails.CalculationType))
                    {
                        tskdetails.Count = sd.Windows != null ? sd.Windows.Count : 0;
                    }
                    else if (SupportsRoomGroup(tskdetails.CalculationType))
                    {
                        tskdetails.Count = sd.Rooms != null ? sd.Rooms.Count : 0;
                    }

                    if (tmpService != null)
                    {
                        sd.ConnectionDal = tmpService.ConnectionDal;
                    }

                    tskdetails.Progress = 0;
                    tskdetails.CalcElapsedtime = 0;

                    tskdetailslist.Add(tskdetails);
                    resultDataSource.Add(tskdetails);

                    // With several files this ends up holding the last loaded type, used only in
                    // the single-load status text.
                    loadedCalcType = tskdetails.CalculationType.ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Load Results", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (resultDataSource.Count == 0)
            {
                MessageBox.Show(this, "No valid task found.");
                return;
            }

            var showTextResults = Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts;
            var frm = new LoadResultFrm(uiBase, showTextResults);
            frm.ResultDataSource = resultDataSource;
            // Grows the form with the number of results: 3 results give 150 + 3 * 30 = 240.
            frm.Height = 150 + resultDataSource.Count * 30;

            // "Multiple" lets the user choose in the dialog; "Single" loads the one result at
            // once, where a return value of 1 means success.
            if (action == "Multiple")
            {
                frm.ShowDialog();
            }
            else
            {
                UpdateStatusBarLabel("Loading " + loadedCalcType + " result");
                var loadResultRet = frm.LoadCalculatedResult(false);
                UpdateStatusBarLabel(loadResultRet == 1 ? loadedCalcType + " result loaded successfully" : "Error occurred on load result. Check log file for detail");
            }

            uiBase.EntityBll.RefreshScreen();
        }

        #endregion LOAD RESULTS

        /// <summary>
        /// A check box edit is normally committed only when the cell loses focus; committing here
        /// makes CellValueChanged run as soon as the box is clicked.
        /// </summary>
        private void dataGrdAsst_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // This fires the cell value changed handler below
            if (dgvAsset.IsCurrentCellDirty)
            {
                dgvAsset.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Column 2 is the "convert" check box, after status and group. Ticking PR or EX also ticks
        /// AG if it was off; unticking does not change AG. The row index is used as an index into
        /// ConvertDetailsList.
        /// </summary>
        private void dataGrdAsst_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == -1) return;

            if (e.ColumnIndex == 2 && converterClient != null && converterClient.ConvertDetailsList.Count > e.RowIndex)
            {
                var convertDetail = converterClient.ConvertDetailsList[e.RowIndex];
                if (convertDetail.Convert)
                {
                    if (convertDetail.Group == MHelper.GROUPS.PR || convertDetail.Group == MHelper.GROUPS.EX)
                    {
                        var allGrpConvertDetail = converterClient.ConvertDetailsList.Where(cd => cd.Group == MHelper.GROUPS.AG).FirstOrDefault();
                        if (allGrpConvertDetail != null && !allGrpConvertDetail.Convert)
                        {
                            allGrpConvertDetail.Convert = true;
                            dgvAsset.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds the grid only when it has no rows, then recomputes every row's status icon.
        /// </summary>
        private void tabAssets_Selected()
        {
            tsmItem_OpenTaskFolder.Text = "Open Assets Folder";

            if (dgvAsset.Rows.Count == 0 && converterClient != null)
            {
                convertDetailsBindingSource.DataSource = converterClient.ConvertDetailsList;
                dgvAsset.DataSource = convertDetailsBindingSource;
                dgvAsset.Refresh();
            }

            RefreshConversionStatus();
        }

        /// <summary>
        /// Saves the current convert choices when leaving the asset tab and fills the rendering
        /// group combo once, from the project's stored rendering group.
        /// </summary>
        private void tabTasks_Selected()
        {
            tsmItem_OpenTaskFolder.Text = "Open Tasks Folder";

            if (converterClient != null)
            {
                converterClient.SaveConvertDetails(false);
            }

            if (comboBox_RenderGroup.Items.Count == 0)
            {
                uiBase.PopulateRenderingGroups(comboBox_RenderGroup, ProjectDetails.Instance.RenderingGroups.ParseEnum<MHelper.GROUPS>(true), true);
            }
        }

        #region ASSET TAB EVENTS - CONVERSION FUNCTIONS

        /// <summary>
        /// Runs the whole conversion on the UI thread: Radiance check, logging to the text box, AG
        /// special case, conversion, saving model details, optional plan view and the group info
        /// export. The finally block restores the buttons whatever happened.
        /// </summary>
        private void button_Convert_Click(object sender, EventArgs e)
        {
            TextBoxTraceListener traceListener = null;
            try
            {
                button_Convert.Enabled = false;

                // A non-empty result from running oconv is taken as Radiance being missing; the
                // method then warns, opens the download page and returns, and the finally block
                // still restores the buttons.
                if (checkBox_ConvertRadiance.Checked && Helper.RunCommands("oconv", Helper.GetConfigGlobalSettingsFolder(), true, true, null, true).HasElement())
                {
                    var message = "Radiance is not installed in the system.\nPlease download from the SELLARIO downloads page which will open now.";
                    ZENVELOR.WPFControls.View.SELLARIOMessageBox.ShowWarning("Radiance Conversion Error", message);
                    FileHelper.StartProcess("https://vendor-downloads.example/briroliatools/");
                    return;
                }

                textBox_log.Text = string.Empty;
                // Log output goes to the text box through this listener, removed again in the
                // finally block.
                traceListener = new TextBoxTraceListener(textBox_log);
                Helper.Logger.AddListener(traceListener);

                converterClient.StatusChangeEvent.Notify += new Events.NotifiedHandler(StatusChange_Notified);

                converterClient.AssetStatusChangeEvent.Notify += new Events.NotifiedHandler(AssetStatusChange_Notified);

                bool convertRad = false;
                // Example: AG with Convert and Auto off and PR ticked sets AG Convert and
                // SaveToFile and remembers convertRad, so AG's details are saved; after
                // ConvertModel, AG Convert is turned off again. If AG has Convert or Auto set,
                // SaveToFile is cleared instead.
                var allGrpConvertDetail = converterClient.ConvertDetailsList.Where(cd => cd.Group == MHelper.GROUPS.AG).FirstOrDefault();
                if (allGrpConvertDetail != null)
                {
                    if (!allGrpConvertDetail.Convert && !allGrpConvertDetail.Auto)// if ag is not set to convert, this is a special case where prop or exist has been selected for conversion
                    {
                        var otherConvertDetail = converterClient.ConvertDetailsList.Where(cd1 => cd1.Convert && (cd1.Group == MHelper.GROUPS.PR || cd1.Group == MHelper.GROUPS.EX)).FirstOrDefault();
                        if (otherConvertDetail != null)
                        {
                            allGrpConvertDetail.Convert = allGrpConvertDetail.SaveToFile = convertRad = true;//save convert details but do not convert ag model
                        }
                    }
                    else
                    {
                        allGrpConvertDetail.SaveToFile = false;
                    }
                }

                // A fresh cancellation token is set before converting, and the Cancel button
                // becomes visible so button_CancelConversion_Click can request it.
                converterClient.SetCancelConversionToken();
                button_CancelConversion.Visible = true;

                // The format flags come from ProjectDetails, not from the check boxes on this tab.
                var convertToGPU = ProjectDetails.Instance.IsConvertToGPU;
                var convertRadFormat = ProjectDetails.Instance.IsConvertToRadianceFormat;

                var modelDetailsList = converterClient.ConvertModel(convertRadFormat, convertToGPU, uiBase.EntityBll.DocumentUserData.LastTranslationPoint);

                /* convert rad files back to convert only the ag group because rad is not converted */
                if (convertRad) { allGrpConvertDetail.Convert = false; }

                foreach (var modelDetails in modelDetailsList)
                {
                    converterClient.SaveModelDetails(modelDetails);
                }

                // The plan view image is made on the thread pool. Removing StatusChange_Notified
                // is left to its continuation so the plan view can still post status messages; for
                // the same reason the finally block only removes it when this box is unticked.
                if (checkBox_ModelPlanview.Checked)
                {
                    Task.Run(() =>
                        {
                            converterClient.PlanViewImage(modelDetailsList, checkBox_ConvertRadiance.Checked);
                        }).ContinueWith(t =>
                        {
                            converterClient.StatusChangeEvent.Notify -= StatusChange_Notified;
                        });
                }

                /* export group information to job folder */
                tsmItem_ExportGroupInfo_Click(null, null);
            }
            catch (OperationCanceledException ocex)
            {
                // Every asset row is marked with the error icon, with popups suppressed, and a
                // single message box follows.
                for (int i = 0; i < converterClient.ConvertDetailsList.Count; i++)
                {
                    var jobArgs = new JobArgs();
                    jobArgs.Data = i;
                    jobArgs.Message = "error";
                    jobArgs.ErrorMessage = ocex.Message;
                    jobArgs.DisplayPopupMessage = false;

                    AssetStatusChange_Notified(null, jobArgs);
                }

                MessageBox.Show(this, ocex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                button_Convert.Enabled = true;
                button_CancelConversion.Visible = false;
                UpdateTaskFormStatusBar("");

                if (!checkBox_ModelPlanview.Checked)
                {
                    converterClient.StatusChangeEvent.Notify -= StatusChange_Notified;
                }

                Helper.Logger.RemoveListener(traceListener);
            }
        }

        /// <summary>
        /// The binding source's DataSource must be a List of ConvertDetails. Each row first gets
        /// the neutral icon, then the error icon when its model details are missing or their
        /// extension differs from the configured AssetsTrianglesFormat, else the success icon. A
        /// failing row shows a message and the loop goes on.
        /// </summary>
        private void RefreshConversionStatus()
        {
            var convertDetailsList = (List<ConvertDetails>)convertDetailsBindingSource.DataSource;

            if (convertDetailsList.HasNoElement())
                return;

            for (int i = 0; i < convertDetailsList.Count; i++)
            {
                var convertDetails = convertDetailsList[i];
                try
                {
                    SetAssetGridImageValue(i, "status", white_Symbol, "", false);

                    var modelDetails = converterClient.LoadModelDetails(convertDetails.Group, false);

                    if (modelDetails == null || modelDetails.AssetExtentsion != Settings.Instance.ConfigSection.Calculation.AssetsTrianglesFormat.ToString())
                    {
                        SetAssetGridImageValue(i, "status", error_Symbol, "", false);
                    }
                    else
                    {
                        SetAssetGridImageValue(i, "status", right_Symbol, "", false);
                    }
                }
                catch (Exception ex)
                {
                    SetAssetGridImageValue(i, "status", error_Symbol, "", false);
                    MessageBox.Show(ex.Message);
                }
            }
        }

        #endregion ASSET TAB EVENTS - CONVERSION FUNCTIONS

        #region TASK TAB EVENTS - RUN TASK BACKGROUND FUNCTIONS

        private bool SupportsAmenityGroup(MHelper.CalculationType calcType)
        {
            return (calcType == MHelper.CalculationType.AMENITY);
        }

        /// <summary>
        /// Sunlight and SunlightExposure always use window groups; SpotRoomOfLight uses them only
        /// while room sunlight calculation is off in ReportSettings.
        /// </summary>
        private bool SupportsWindowGroup(MHelper.CalculationType calcType)
        {
            if (calcType == MHelper.CalculationType.Sunlight || calcType == MHelper.CalculationType.SunlightExposure)
            {
                return true;
            }
            else if (calcType == MHelper.CalculationType.SpotRoomOfLight && !ReportSettings.Instance.CalcRoomSunlights)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These types list room groups in the model group combo and take their count from the room
        /// list when results are loaded.
        /// </summary>
        private bool SupportsRoomGroup(MHelper.CalculationType calcType)
        {
            if (calcType == MHelper.CalculationType.ROL ||
                calcType == MHelper.CalculationType.ADF ||
                calcType == MHelper.CalculationType.PointInTime ||
                calcType == MHelper.CalculationType.ImageViewMetric ||
                calcType == MHelper.CalculationType.UDI ||
                calcType == MHelper.CalculationType.SolarRadiation ||
                calcType == MHelper.CalculationType.ASE ||
                calcType == MHelper.CalculationType.SDA ||
                calcType == MHelper.CalculationType.UDS ||
                calcType == MHelper.CalculationType.DGPA ||
                calcType == MHelper.CalculationType.SWaitA ||
                calcType == MHelper.CalculationType.ASETimePointView ||
                calcType == MHelper.CalculationType.Retina)
            {
                return true;
            }

            return false;
        }

        private bool SupportsFacadeGroup(MHelper.CalculationType calcType)
        {
            if (facadeBll == null)
            {
                facadeBll = new FacadeBll();
            }

            return facadeBll.SupportedFacadeCalcTypes.Contains(calcType);
        }

        /// <summary>
        /// Removing a row from the bound grid also removes its TaskDetails from the binding source
        /// and so from tasksDetailsList.
        /// </summary>
        private void button_deleteRow_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in dgvTasks.SelectedRows)
            {
                dgvTasks.Rows.Remove(r);
            }
        }

        /// <summary>
        /// CheckedChanged fires for the button being unticked and the one being ticked, so work is
        /// done only for the ticked one. The calculation type is the text after the last underscore
        /// of the control name, read ignoring case: rdbtn_SUNPATH gives "SUNPATH", rdbtn_DD gives
        /// "DD". A name that is not an enum member leaves the combo as it is.
        /// </summary>
        private void rdbtn_CalcType_CheckedChanged(object sender, EventArgs e)
        {
            var rdBtn = sender as RadioButton;
            if (rdBtn == null || !rdBtn.Checked) { return; }

            MHelper.CalculationType calcType;
            if (!Enum.TryParse(rdBtn.Name.Split('_').Last(), true, out calcType))
            {
                return;
            }

            // The old selection is read before the combo is unbound, so it can be restored by name
            // afterwards.
            string prevModelGroup = Convert.ToString(comboBox_ModelGroup.SelectedItem);

            comboBox_ModelGroup.DataSource = null;

            var models = new List<string>();
            var amenityGroupNames = uiBase.GroupBll.GetNamesContain("AG_");
            var windowsGroupNamesWithoutUsable = uiBase.GroupBll.GetNamesContain("WG_");
            var roomGroupNamesWithoutInjunctable = uiBase.GroupBll.GetNamesContain("RG_");

            // Both spellings of the injunctable room group are removed unless the calculation is
            // ROL.
            if (calcType != MHelper.CalculationType.ROL)
            {
                roomGroupNamesWithoutInjunctable.Remove("RG_INJUCTABLE");
                roomGroupNamesWithoutInjunctable.Remove("RG_INJUNCTABLE");
            }

            if (SupportsAmenityGroup(calcType))
            {
                models.AddRange(amenityGroupNames);
            }
            // Window-based types also list room groups, except Sunlight.
            if (SupportsWindowGroup(calcType))
            {
                models.AddRange(windowsGroupNamesWithoutUsable);

                if (calcType != MHelper.CalculationType.Sunlight)
                {
                    models.AddRange(roomGroupNamesWithoutInjunctable);
                }
            }
            if (SupportsRoomGroup(calcType))
            {
                models.AddRange(roomGroupNamesWithoutInjunctable);
            }

            if (SupportsFacadeGroup(calcType))
            {
                models.AddRange(uiBase.GetFacadeGroupNames());
            }

            // "Select" is always the last choice; CreateTaskDetails treats it as a request to pick
            // entities interactively.
            models.Add("Select");

            var idx = models.FindIndex(g => g == prevModelGroup);

            comboBox_ModelGroup.DataSource = models;
            // If the previous name is not in the new list, FindIndex gives -1 and the first entry
            // is selected, which is "Select" when no group matched.
            comboBox_ModelGroup.SelectedIndex = idx > -1 ? idx : 0;

            UIHelper.SetMaxDropdownWidth(comboBox_ModelGroup);
        }

        /// <summary>
        /// For each EX or PR group in the rendering group, BOTH meaning both, expects
        /// assetDir\content\GROUP.ext, where the extension is Wexb when Settings says CPU and Wexg
        /// otherwise. With checkRadiance the GROUP.Wexc file must exist too. The first group with a
        /// missing file reports it and returns false; AG files are not checked.
        /// </summary>
        private bool CheckRenderGroups(MHelper.RenderingMethod renderingMethod, MHelper.GROUPS renderingGroup, bool isScriptCall, bool checkRadiance)
        {
            var selectedExt = Settings.Instance.ConfigSection.Calculation.RenderingMethod == MHelper.RenderingMethod.CPU ? MHelper.AssetsFormat.Wexb : MHelper.AssetsFormat.Wexg;

            var renderGroups = new List<MHelper.GROUPS>();

            if (renderingGroup == MHelper.GROUPS.EX || renderingGroup == MHelper.GROUPS.BOTH)
            {
                renderGroups.Add(MHelper.GROUPS.EX);
            }

            if (renderingGroup == MHelper.GROUPS.PR || renderingGroup == MHelper.GROUPS.BOTH)
            {
                renderGroups.Add(MHelper.GROUPS.PR);
            }

            foreach (var grp in renderGroups)
            {
                var filename = string.Format("{0}.{1}", grp, selectedExt);

                var filepath = Path.Combine(assetDir, "content", filename);

                string message = string.Empty;

                if (!File.Exists(filepath))
                {
                    if (selectedExt == MHelper.AssetsFormat.Wexg)
                    {
                        message = string.Format("No {0} exist. Convert to GPU format first on Asset tab", filename);
                    }
                    else
                    {
                        message = string.Format("No {0} exist. Convert first on Asset tab", filename);
                    }
                }

                if (checkRadiance)
                {
                    var radFilename = string.Format("{0}.{1}", grp, MHelper.AssetsFormat.Wexc);

                    var radfilepath = Path.Combine(assetDir, "content", radFilename);

                    if (!File.Exists(radfilepath))
                    {
                        message = string.Format("{0}\nNo {1} exist. Convert to Radiance first on Asset tab", message, radFilename);
                    }
                }

                if (message != string.Empty)
                {
                    if (isScriptCall)
                    {
                        uiBase.EntityBll.DisplayMessage(message);
                    }
                    else
                    {
                        MessageBox.Show(this, message);
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only the first checked calculation type is used. A picked-entity ROL task without
        /// regulation also adds one ROLRoomCleaner task, unless the list already has one.
        /// </summary>
        private void button_AddToList_Click(object sender, EventArgs e)
        {
            var selectedCalcTypes = uiBase.GetCheckedCalcTypes<RadioButton>(groupBox_Calculation);

            if (selectedCalcTypes.HasNoElement())
            {
                MessageBox.Show(this, "Invalid calculation type");
                return;
            }

            var calcType = selectedCalcTypes[0];

            var task = CreateTaskDetails(calcType, comboBox_RenderGroup.SelectedItem.ParseEnum<MHelper.GROUPS>(true), comboBox_ModelGroup.Text, false);
            if (task != null)
            {
                taskDetailsBindingSource.Add(task);
                tskgridCurrRow++;

                // check if rad cleaner should be added
                if (task.SelectionEntityType != MHelper.EntityType.None)
                {
                    if (task.CalculationType == MHelper.CalculationType.ROL && task.Regulation == MHelper.Regulations.NONE)
                    {
                        var roomCleanerTask = tasksDetailsList.Where(t => t.CalculationType == MHelper.CalculationType.ROLRoomCleaner).FirstOrDefault();
                        if (roomCleanerTask == null)
                        {
                            roomCleanerTask = CreateTaskDetails(MHelper.CalculationType.ROLRoomCleaner, comboBox_RenderGroup.SelectedItem.ParseEnum<MHelper.GROUPS>(true), comboBox_ModelGroup.Text, false);
                            taskDetailsBindingSource.Add(roomCleanerTask);
                            tskgridCurrRow++;
                        }
                    }
                }

                dgvTasks.DataSource = taskDetailsBindingSource;
                dgvTasks.Refresh();
            }
        }

        /// <summary>
        /// These calculations are only run against the proposed group; ROL is included only when a
        /// regulation is set. Callers use this to force the rendering group to PR.
        /// </summary>
        private bool CalcTypeIsProposedOnly(MHelper.CalculationType calcType, MHelper.Regulations regulation)
        {
            if ((calcType == MHelper.CalculationType.ROL && regulation != MHelper.Regulations.NONE)
                || (calcType == MHelper.CalculationType.SDA)
                || (calcType == MHelper.CalculationType.ASE)
                || (calcType == MHelper.CalculationType.UDI)
                || (calcType == MHelper.CalculationType.Retina)
                || (calcType == MHelper.CalculationType.ASETimePointView)
                || (calcType == MHelper.CalculationType.DI)
                || (calcType == MHelper.CalculationType.SGA))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one task or returns null after telling the user why. The rendering method falls
        /// back to CPU when the configured one does not support the type, proposed-only types are
        /// forced to PR, the asset files are checked, required Radiance programs are looked for,
        /// and "Select" starts interactive picking.
        /// </summary>
        public TaskDetails CreateTaskDetails(MHelper.CalculationType calcType, MHelper.GROUPS renderingGroup, string modelGroup, bool isScriptCall)
        {
            string errMsg = string.Empty;
            TaskDetails task = null;
            try
            {
                var renderingMethod = Settings.Instance.ConfigSection.Calculation.RenderingMethod;

                if (!uiBase.GetSupportedCalcTypes(renderingMethod).Contains(calcType))
                {
                    renderingMethod = MHelper.RenderingMethod.CPU;
                }

                // The regulation comes from the entity helper for this calculation type.
                var regulation = GetEntityBase.GetInstance(calcType).GetRegulation();

                if (renderingGroup != MHelper.GROUPS.PR && CalcTypeIsProposedOnly(calcType, regulation))
                {
                    renderingGroup = MHelper.GROUPS.PR;
                }

                // Uses the configured rendering method, not the CPU fallback above: the Radiance
                // files are needed only for raytracing types with CPU rendering and the Optimised
                // raytracing method.
                var calcTypeCanUseRadInOptimizedMode = uiBase.RaytracingBasedCalcTypes.Contains(calcType) && Settings.Instance.ConfigSection.Calculation.RenderingMethod == MHelper.RenderingMethod.CPU && Settings.Instance.ConfigSection.Raytracing.RaytracingMethod == MHelper.RaytracingMethod.Optimised;

                // check files'existanse
                if (!CheckRenderGroups(renderingMethod, renderingGroup, isScriptCall, calcTypeCanUseRadInOptimizedMode))
                {
                    return null;
                }

                task = new TaskDetails
                {
                    AddedDate = DateTime.Now,
                    EndDate = DateTime.MinValue,
                    StartDate = DateTime.MinValue,
                    IsComplete = false,
                    IsFinished = false,
                    IsStarted = false,
                    ModelGroup = modelGroup,
                    RenderingGroup = renderingGroup,
                    CalculationType = calcType,
                    RenderingMethod = renderingMethod,
                    Regulation = regulation,
                    StatusImage = white_Symbol
                };

                // ROL and Sunlight take the ROL image size from settings; every other type takes
                // the diagram size.
                if (calcType == MHelper.CalculationType.ROL || calcType == MHelper.CalculationType.Sunlight)
                {
                    task.Height = Settings.Instance.ConfigSection.Calculation.ROLHeight;
                    task.Width = Settings.Instance.ConfigSection.Calculation.ROLWidth;
                }
                else
                {
                    task.Height = Settings.Instance.ConfigSection.Calculation.DiagramHeight;
                    task.Width = Settings.Instance.ConfigSection.Calculation.DiagramWidth;
                }

                // DGPA needs the dcglare command; because this is an if-else chain, DGPA is not
                // also checked for epw2wea.
                if (calcType == MHelper.CalculationType.DGPA && !RadianceCommand.CommandFileExists(DCGlareCommand.Name))
                {
                    MessageBox.Show("dcglare program doesn't exist on this machine.\nPlease click OK to open the link to download.");
                    Process.Start("https://vendor-downloads.example/briroliatools/");
                    return null;
                }
                else if (calcType != MHelper.CalculationType.SunlightExposure && uiBase.RaytracingBasedCalcTypes.Contains(calcType))
                {
                    if (!RadianceCommand.CommandFileExists("epw2wea"))
                    {
                        MessageBox.Show("epw2wea program doesn't exist on this machine.\nPlease click OK to open the link to download and install Radiance.\nRestart Autocad after the installation and try again.");
                        FileHelper.StartProcess("https://vendor-downloads.example/briroliatools/");
                        return null;
                    }
                }

                // The comparison ignores case, so "Select" from the combo matches.
                if (modelGroup.ToLower() == "select")
                {
                    bool entitySelected = true;

                    //whenever possible set focus on main app window before picking entity
                    Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

                    // PointInTime cannot pick entities here and ends in the catch block with this
                    // message.
                    if (calcType == MHelper.CalculationType.PointInTime)
                    {
                        throw new Exception("Group must be created in advance using facade dialog");
                    }

                    if (SupportsAmenityGroup(calcType))
                    {
                        task.SelectedAmnts = uiBase.AmenityBll.GetFromCommand("\nSelect amenities..", false);
                        entitySelected = task.SelectedAmnts.HasElement();

                        if (entitySelected)
                        {
                            task.Count = task.SelectedAmnts.Count;
                        }
                    }
                    else if (SupportsWindowGroup(calcType) || calcType == MHelper.CalculationType.Spot)
                    {
                        if (calcType == MHelper.CalculationType.Spot)
                        {
                            var room = uiBase.RoomBll.GetSingleFromCommand("\nSelect a room", false, false);
                            entitySelected = room != null;

                            if (!entitySelected)
                            {
                                throw new Exception("No room is selected for Spot Calculation");
                            }

                            var viewPoint = uiBase.EntityBll.GetPointFromCommand("\nPick a view point");
                            if (viewPoint == null)
                            {
                                throw new Exception("No point is selected for Spot Calculation.");
                            }

                            task.SelectedRooms = new List<Room> { room };
                            // The picked point becomes a new Window added to the room, so the
                            // calculation has one point to evaluate; the count is set to 1.
                            var spotWin = new Window() { CalcPoint = viewPoint };
                            uiBase.EntityBll.DisplayMessage("Point Added\n");

                            task.SelectedRooms[0].Windows.Add(spotWin);
                            task.SelectedRooms[0].PropertyType = waldImgsDir;

                            task.Count = 1;

                            // Resets the method to the configured one, replacing any CPU fallback
                            // chosen above.
                            task.RenderingMethod = Settings.Instance.ConfigSection.Calculation.RenderingMethod;

                            task.SkyDistrib = MHelper.SkyType.Cie;
                        }
                        else
                        {
                            task.SelectedWins = uiBase.WindowBll.GetFromCommand("\nSelect windows", false);
                            entitySelected = task.SelectedWins.HasElement();

                            if (entitySelected)
                            {
                                task.Count = task.SelectedWins.Count;
                            }
                        }
                    }
                    else if (SupportsRoomGroup(calcType))
                    {
                        task.SelectedRooms = uiBase.RoomBll.GetFromCommand("\nSelect rooms", false, false);
                        entitySelected = task.SelectedRooms.HasElement();

                        if (entitySelected)
                        {
                            task.Count = task.SelectedRooms.Count;
                        }
                    }

                    // Reached when picking returned no entities; PointInTime and Spot reach the
                    // catch block instead.
                    if (!entitySelected)
                    {
                        errMsg = string.Format("No entity is selected for {0}.", calcType);
                        if (isScriptCall)
                        {
                            uiBase.EntityBll.DisplayMessage(errMsg);
                        }
                        else
                        {
                            MessageBox.Show(this, errMsg, "Select Entity", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        return null;
                    }
                }
                return task;
            }
            catch (Exception ex)
            {
                // A null task means the failure happened before the task was built; otherwise the
                // message names the calculation type. The message goes either to a message box or
                // to the host application's message area, depending on isScriptCall.
                if (task == null)
                {
                    MessageBox.Show(this, ex.Message, "Add task ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    errMsg = string.Format("Cannot add the task for {0}{1}{2}", calcType, Environment.NewLine, ex.Message);
                    if (isScriptCall)
                    {
                        MessageBox.Show(this, errMsg, "Add task ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        uiBase.EntityBll.DisplayMessage(errMsg);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Converts groups marked Auto, turns each task into a ServiceDetails, checks models and
        /// windows, logs the materials, then starts the TaskHelper. Results come back later through
        /// TaskEvents_JobDone. A failure before RunServices is reported, and in the non-script case
        /// the Run buttons are enabled again.
        /// </summary>
        public void RunTasks(List<TaskDetails> tasks, MHelper.ServiceNode serviceNode, bool isScriptCall)
        {
            TextBoxTraceListener traceListener = null;
            try
            {
                string errMsg = string.Empty;

                if (tasks.HasNoElement())
                {
                    throw new Exception("No tasks on the list");
                }

                tskgridCurrRow = 0;

                // True only for Optimised raytracing with CPU rendering and when every task is
                // raytracing-based: with 3 tasks of which 2 are raytracing-based, 2 is not 3, so
                // this becomes false and PrepareModelData runs later.
                bool calcTypesAreRaytracingBased = Settings.Instance.ConfigSection.Raytracing.RaytracingMethod == MHelper.RaytracingMethod.Optimised && Settings.Instance.ConfigSection.Calculation.RenderingMethod == MHelper.RenderingMethod.CPU;
                int numberOfRaytracingBasedCalcTypes = 0;
                tasks.ForEach(t =>
                    {
                        if (uiBase.RaytracingBasedCalcTypes.Contains(t.CalculationType))
                        {
                            numberOfRaytracingBasedCalcTypes++;
                        }
                    });

                calcTypesAreRaytracingBased = calcTypesAreRaytracingBased && numberOfRaytracingBasedCalcTypes == tasks.Count;

                var translationPoint = uiBase.EntityBll.DocumentUserData.LastTranslationPoint;

                // A new client is used so this run's convert flags do not touch the asset grid's
                // converterClient. Convert flags are cleared, and only Auto decides what is
                // converted.
                ConverterClient conClient = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);

                conClient.ConvertDetailsList.ForEach(cd => { cd.Convert = false; });

                var allGrpConvertDetail = conClient.ConvertDetailsList.Where(cd => cd.Group == MHelper.GROUPS.AG).FirstOrDefault();
                // As in button_Convert_Click, AG is switched to Auto and SaveToFile when PR or EX
                // is set to Auto and AG is not.
                if (allGrpConvertDetail != null && !allGrpConvertDetail.Auto)
                {
                    if (conClient.ConvertDetailsList.Where(cd => cd.Auto && (cd.Group == MHelper.GROUPS.PR || cd.Group == MHelper.GROUPS.EX)).FirstOrDefault() != null)
                    {
                        allGrpConvertDetail.Auto = allGrpConvertDetail.SaveToFile = true;
                    }
                }

                if (conClient.ConvertDetailsList.Any(cd1 => cd1.Auto))
                {
                    textBox_log.Text = string.Empty;
                    traceListener = new TextBoxTraceListener(textBox_log);
                    Helper.Logger.AddListener(traceListener);

                    bool convertToGPU = ProjectDetails.Instance.IsConvertToGPU;
                    // Radiance output is produced only when at least one task is raytracing-based
                    // and the project asks for it.
                    bool convertToRadiance = numberOfRaytracingBasedCalcTypes > 0 && ProjectDetails.Instance.IsConvertToRadianceFormat;

                    var modelDetailsList = conClient.ConvertModel(convertToRadiance, convertToGPU, translationPoint);

                    if (checkBox_ModelPlanview.Checked)
                    {
                        Task.Run(() =>
                        {
                            converterClient.PlanViewImage(modelDetailsList, convertToRadiance);
                        });
                    }
                }

                serviceDetailsList = new List<ServiceDetails>();

                var allModelDetailsList = new Dictionary<MHelper.GROUPS, ModelDetails>();

                // id is the row index in tasks, which is tasksDetailsList when called from Run, so
                // it becomes ServiceDetails.Id and lets the results find their row.
                for (short id = 0; id < tasks.Count; id++)
                {
                    var tskRow = tasks[id];
                    tskRow.CalcElapsedtime = 0;

                    tskRow.Progress = 0;
                    tskRow.Status = "Loading";
                    tskRow.IsComplete = tskRow.IsFinished = false;
                    tskRow.EntityErrorList.Clear();

                    // Builds the service from the task and refreshes tskRow.Count from the
                    // prepared entities.
                    ServiceDetails serviceDetails = PrepareServiceDetails(tskRow, translationPoint);

                    CheckRoomFileVersion(serviceDetails.Rooms, "1.2.3.0"); // Warning message and prop window transmittance value for room calculations created with R2.2.3 and earlier
                    CheckWindowForOffsets(serviceDetails.Windows, tskRow.CalculationType);
                    tskRow.StatusImage = white_Symbol;

                    // A task whose count is 0, or whose prepared window, room or amenity list is
                    // empty, is marked Failed and finished without being sent; it still counts as
                    // finished in WriteResult.
                    if (tskRow.Count == 0 || (serviceDetails.Windows != null && serviceDetails.Windows.Count == 0) || (serviceDetails.Rooms != null && serviceDetails.Rooms.Count == 0) || (serviceDetails.Amenities != null && serviceDetails.Amenities.Count == 0))
                    {
                        SetTaskGridImageValue(id, "imgStatus", error_Symbol, "No computable entities found!");
                        SetTaskGridCellValue(id, "TaskGridStatus", "Failed");
                        tskRow.IsFinished = true;
                    }
                    else
                    {
                        //update id
                        serviceDetails.Id = id;

                        serviceDetails.OutputPath = taskDir;

                        serviceDetails.AddedDate = tskRow.AddedDate = DateTime.Now;
                        serviceDetails.IsStarted = serviceDetails.IsComplete = false;

                        serviceDetails.MachineName = Environment.MachineName;

                        serviceDetailsList.Add(serviceDetails);
                    }

                    // Model details are loaded once per rendering group, including groups of tasks
                    // that failed above.
                    foreach (var rg in serviceDetails.RenderingGroups)
                    {
                        if (!allModelDetailsList.ContainsKey(rg))
                        {
                            var modelDetails = conClient.LoadModelDetails(rg, true);

                            if (modelDetails != null)
                            {
                                // Check if the model octree is still valid for ray tracing instead of throwing occasional errors during raytracing
                                if (calcTypesAreRaytracingBased)
                                {
                                    // The octree path is the aggregate path with its extension
                                    // text replaced by Wexc, such as ...\PR.Wexb becoming
                                    // ...\PR.Wexc; string.Replace changes every occurrence of that
                                    // text in the path. Only PR and EX are checked, and only when
                                    // every task is raytracing-based.
                                    if ((modelDetails.GroupName == MHelper.GROUPS.PR || modelDetails.GroupName == MHelper.GROUPS.EX) && !Converter.IsValidRadianceOctree(modelDetails.AggregateFilePath.Replace(modelDetails.AggregateExtension.ToString(), MHelper.AssetsFormat.Wexc.ToString())))
                                    {
                                        throw new Exception(string.Format("Please convert {0} model to Radiance format. The octree file dependencies are not valid.", modelDetails.GroupName));
                                    }
                                }

                                allModelDetailsList.Add(rg, modelDetails);
                            }
                        }
                    }
                }

                if (serviceDetailsList.Count == 0)
                {
                    throw new Exception("No computable tasks found in the list");
                }

                CheckIfWindowsExistInGroups();

                CheckWindowsGlazingArea();

                // When any raytracing task is present, the material map in use is written to the
                // log, with "Unknown" for ids missing from the library.
                if (numberOfRaytracingBasedCalcTypes > 0)
                {
                    var msg = new List<string>();

                    var usingMaterialsMap = MaterialLibrary.Instance.UseUserMaterialsMap ? "Yes" : "No";
                    msg.Add("Materials\nUsing Materials Map: " + usingMaterialsMap + ".\n");

                    msg.Add("Layer Name, Material");
                    foreach (var lm in MaterialLibrary.Instance.MaterialSection.Map)
                    {
                        var mat = MaterialLibrary.Instance.Library.Where(md => md.ID == lm.MaterialID).FirstOrDefault();
                        string materialStr = "Unknown";
                        if (mat != null)
                        {
                            materialStr = mat.MaterialString;
                        }
                        msg.Add(lm.Layername + ", " + materialStr);
                    }

                    Helper.Logger.Log(string.Join("\n", msg.ToArray()));
                }

                // Handlers are added for this run and removed in WriteResult once every task is
                // finished.
                taskHelper = TaskHelper.GetInstance(serviceNode, this, serviceDispatchTimeList, tasksDetailsList);
                taskHelper.Events.JobDone += new Events.JobDoneHandler(TaskEvents_JobDone);
                taskHelper.Events.ReportProgress += new Events.ReportProgressHandler(TaskEvents_ReportProgress);
                taskHelper.Events.Notify += new Events.NotifiedHandler(TaskEvents_Notify);

                // Model data is prepared here unless every task is raytracing-based.
                if (!calcTypesAreRaytracingBased)
                {
                    taskHelper.PrepareModelData(serviceDetailsList, allModelDetailsList);
                }

                serviceDispatchTimeList.Clear();

                serviceDetailsForFacadeCsvReport.Clear();

                taskHelper.RunServices(serviceDetailsList, allModelDetailsList);
            }
            catch (Exception ex)
            {
                if (isScriptCall)
                {
                    uiBase.EntityBll.DisplayMessage(ex.Message);
                }
                else
                {
                    MessageBox.Show(ex.Message);
                    ToggleRunDialogButtons(true);
                }
            }
            finally
            {
                if (traceListener != null)
                {
                    Helper.Logger.RemoveListener(traceListener);
                }
            }
        }

        /// <summary>
        /// Hook with an empty body here; derived forms may override it to check window offsets for
        /// a calculation type.
        /// </summary>
        protected virtual void CheckWindowForOffsets(List<Window> windows, MHelper.CalculationType calcType)
        {
        }

        /// <summary>
        /// Hook with an empty body here; derived forms may override it to check window glazing
        /// areas.
        /// </summary>
        protected virtual void CheckWindowsGlazingArea()
        {
        }

        /// <summary>
        /// Collects the windows of every room in serviceDetailsList, once per UniqueId, and counts
        /// those missing from PR and, if the document has it, AG. The user can go on or answer No,
        /// which throws and so stops RunTasks before any service starts. Windows in service.Windows
        /// are not checked.
        /// </summary>
        private void CheckIfWindowsExistInGroups()
        {
            var windowDict = new Dictionary<string, Window>();

            foreach (var sd in serviceDetailsList)
            {
                if (sd.Rooms != null)
                {
                    foreach (var room in sd.Rooms)
                    {
                        if (!room.Windows.HasNoElement())
                        {
                            foreach (var window in room.Windows)
                            {
                                windowDict[window.UniqueId] = window;
                            }
                        }
                    }
                }
            }

            if (windowDict.HasElement())
            {
                var renderGroups = new List<MHelper.GROUPS> { MHelper.GROUPS.PR };

                if (uiBase.GroupBll.Exist(MHelper.GROUPS.AG))
                {
                    renderGroups.Add(MHelper.GROUPS.AG);
                }

                var numberOfMissingWindows = uiBase.GroupBll.GetMissingWindowsCount(renderGroups, windowDict);

                if (numberOfMissingWindows > 0 && MessageBox.Show(string.Format("{0} windows are not in Proposed or Surrounding group. " +
                        "The result may be incorrect for rooms with those windows." +
                        ".\nCheck Log file for detail.\n\n" +
                        "Press Yes to ignore this error and continue or\nNo to cancel the operation.", numberOfMissingWindows),
                        "Error", MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    throw new Exception("Please check and add the windows to the relevent group and try again.");
                }
            }
        }

        /// <summary>
        /// A null sender carries a bool in Data that enables or disables the Run buttons. The
        /// "gridcell" sender carries object[] { int row, string column name, string value }. Other
        /// senders are ignored.
        /// </summary>
        private void TaskEvents_Notify(object sender, JobArgs args)
        {
            if (sender == null)
            {
                var enabled = (bool)args.Data;
                ToggleRunDialogButtons(enabled);
                return;
            }

            string action = (string)sender;
            if (action == "gridcell")
            {
                var data = (object[])args.Data;

                int id = (int)data[0];
                string cellname = (string)data[1];
                string val = (string)data[2];

                SetTaskGridCellValue(id, cellname, val);
            }
        }

        /// <summary>
        /// "right", "wrong" and "process" pick the icon for row args.CurrentJob, with the message
        /// as its tooltip; other actions are ignored.
        /// </summary>
        private void TaskEvents_ReportProgress(object sender, ReportArgs args)
        {
            string action = (string)sender;

            if (action == "right")
            {
                SetTaskGridImageValue(args.CurrentJob, "imgStatus", right_Symbol, args.Message);
            }
            else if (action == "wrong")
            {
                SetTaskGridImageValue(args.CurrentJob, "imgStatus", error_Symbol, args.Message);
            }
            else if (action == "process")
            {
                SetTaskGridImageValue(args.CurrentJob, "imgStatus", processing_Symbol, args.Message);
            }
        }

        /// <summary>
        /// Data that is not a ServiceDetails arrives as null, and a sender that is not a
        /// RasterizeServiceClient arrives as null.
        /// </summary>
        private void TaskEvents_JobDone(object sender, JobArgs args)
        {
            OnAsyncTaskCompleted(args.Data as DrasaVan.DataAccessLayer.Framework.ServiceDetails, sender as RasterizeServiceClient);
        }

        /// <summary>
        /// May run on a worker thread, so grid access goes through the sync helpers. A cancelled
        /// service gets an error icon on its row, or a message if its Id is out of range, and the
        /// buttons are enabled again. A complete service is written; one neither cancelled nor
        /// complete is left alone.
        /// </summary>
        public void OnAsyncTaskCompleted(DrasaVan.DataAccessLayer.Framework.ServiceDetails input, RasterizeServiceClient sender)
        {
            try
            {
                DrasaVan.DataAccessLayer.Framework.ServiceDetails service = input;

                if (service != null)
                {
                    if (service.IsCanceled)
                    {
                        int numberOfGridRows = GetTaskGridRowsCount();
                        if (numberOfGridRows > 0 && service.Id > -1 && service.Id < numberOfGridRows)
                        {
                            var tag = service.Tag;
                            SetTaskGridImageValue(service.Id, "imgStatus", error_Symbol, string.Format("Error occurred on Calculation service side. {0}", tag));
                        }
                        else
                        {
                            ShowMessage(string.Format("Error occurred when calculating {0}", service.Calc_Type), "Task Error");
                        }

                        ToggleRunDialogButtons(true);

                        return;
                    }

                    if (service.IsComplete)
                    {
                        WriteResult(service);
                    }

                    return;
                }

                var message = input?.AcadModelName;// no service, but used for message data
                if (!string.IsNullOrWhiteSpace(message))
                {
                    ShowMessage(message, "Task Error");
                    return;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // When the failure cannot be tied to a service, the row in tskgridCurrRow gets
                    // the error icon, and the buttons are enabled again if it is the last row.
                    int numberOfGridRows = GetTaskGridRowsCount();
                    if (tskgridCurrRow > -1 && tskgridCurrRow < numberOfGridRows)
                    {
                        SetTaskGridImageValue(tskgridCurrRow, "imgStatus", error_Symbol, "BeginOnTaskCompleted ex: " + ex.Message);
                        if (tskgridCurrRow == numberOfGridRows - 1)
                            ToggleRunDialogButtons(true);
                    }
                }
                catch (Exception ex1)
                {
                    SetTaskGridImageValue(tskgridCurrRow, "imgStatus", error_Symbol, "BeginOnTaskCompleted ex1: " + ex1.Message);
                }
            }
        }

        /// <summary>
        /// EnableControl marshals each change itself, so this is callable from completion threads.
        /// </summary>
        private void ToggleRunDialogButtons(bool enabled)
        {
            EnableControl(button_Run, enabled);
            EnableControl(button_AddToList, enabled);
            EnableControl(button_AddAllFacadeGroups, enabled);
            EnableControl(button_deleteRow, enabled);
        }

        /// <summary>
        /// The service node is always Local from this button. The progress column lookup by name
        /// ignores case, so "progress" finds the Progress column. Buttons stay disabled after a
        /// normal start until WriteResult re-enables them.
        /// </summary>
        protected virtual void button_Run_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleRunDialogButtons(false);

                StatusChangeEvent.OnNotify(this, string.Empty);

                MHelper.ServiceNode serviceNode = MHelper.ServiceNode.Local;

                dgvTasks.Columns["progress"].Visible = false;
                dgvTasks.Invalidate();

                RunTasks(tasksDetailsList, serviceNode, false);

                dgvTasks.Invalidate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Run", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ToggleRunDialogButtons(true);
            }
        }

        /// <summary>
        /// prepare details on the selected entities in each row
        /// </summary>
        /// <param name="tskRow"></param>
        /// <param name="translationP"></param>
        /// <returns></returns>
        private ServiceDetails PrepareServiceDetails(TaskDetails tskRow, Point3D translationP)
        {
            //prepare common fields
            var serviceDetails = new ServiceDetails
                                     {
                                         IsDataEdited = false,
                                         EnableLight = true,
                                         AcadModelName = uiBase.LinkedModelName,
                                         IsModelMoved = uiBase.EntityBll.IsPointInLargeCoordinate(translationP),
                                         MovingOffset = translationP,
                                         Height = tskRow.Height,
                                         Width = tskRow.Width,
                                         BriroliaDir = uiBase.WindowBll.DocumentJobFolder,
                                         RenderingMethod = tskRow.RenderingMethod,
                                         ModelGroup = tskRow.ModelGroup,
                                         Calc_Type = tskRow.CalculationType,
                                         SunLocation = ProjectDetails.Instance.TALDETECLocationInfo.Location,
                                         RenderingGroups = new List<MHelper.GROUPS>(),
                                         Regulation = tskRow.Regulation,
                                         RaytracingMethod = Settings.Instance.ConfigSection.Raytracing.RaytracingMethod,
                                         LocalTime = ProjectDetails.Instance.LocalDateTime
                                     };

            // check if user has ag for adtionaly calculations
            if (uiBase.GroupBll.Exist(MHelper.GROUPS.AG)) { serviceDetails.RenderingGroups.Add(MHelper.GROUPS.AG); }

            // AG, if it exists in the document, was added first, so BOTH with an AG group gives
            // [AG, EX, PR] and PR alone gives [AG, PR].
            if (tskRow.RenderingGroup == MHelper.GROUPS.EX || tskRow.RenderingGroup == MHelper.GROUPS.BOTH)
            {
                serviceDetails.RenderingGroups.Add(MHelper.GROUPS.EX);
            }

            if (tskRow.RenderingGroup == MHelper.GROUPS.PR || tskRow.RenderingGroup == MHelper.GROUPS.BOTH)
            {
                serviceDetails.RenderingGroups.Add(MHelper.GROUPS.PR);
            }

            var calcEntityBase = GetEntityBase.GetInstance(tskRow.CalculationType);
            // EntityUpdated is forwarded to LabelFrm only while the entities are prepared, and
            // removed right after.
            calcEntityBase.WriteResultsInstance.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);
            // Rooms, windows and amenities are only set on the task when "Select" was used;
            // PrepareEntity then fills the service from the model group and returns the count that
            // replaces tskRow.Count.
            serviceDetails.Rooms = tskRow.SelectedRooms;
            serviceDetails.Windows = tskRow.SelectedWins;
            serviceDetails.Amenities = tskRow.SelectedAmnts;

            // get entities and their properties from their respective db tables
            tskRow.Count = calcEntityBase.PrepareEntity(tskRow.ModelGroup, serviceDetails);
            calcEntityBase.WriteResultsInstance.Events.EntityUpdated -= new Events.EntityUpdatedHandler(Events_EntityUpdated);

            return serviceDetails;
        }

        /// <summary>
        /// Runs on the UI thread through syncCtrl. A local run writes only when the job folder
        /// matches the active document's, other runs only when the model name matches; on a
        /// mismatch the row is marked, logged and nothing written. Then results are written, error
        /// entities grouped, facade report data collected and the row updated; after the last task,
        /// reports are made and the Run buttons restored.
        /// </summary>
        protected virtual void WriteResult(ServiceDetails serviceDetails)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<ServiceDetails>(WriteResult), serviceDetails);
                return;
            }

            bool skipWrite = false;
            //we don't want user to write results for wrong model (crashes in some cases)
            if (taskHelper.GetType() == typeof(LocalTask))
            {
                serviceDetails.MachineName = "_Local_"; //For debugging purposes

                if (serviceDetails.BriroliaDir != uiBase.WindowBll.DocumentJobFolder)
                {
                    skipWrite = true;
                }
            }
            else
            {
                serviceDetails.MachineName = "_Cloud_"; //For debugging purposes
                if (serviceDetails.AcadModelName != uiBase.WindowBll.ModelName)
                {
                    skipWrite = true;
                }
            }

            if (skipWrite)
            {
                SetTaskGridImageValue(serviceDetails.Id, "imgStatus", error_Symbol, "");

                string extraMessage = string.Empty;

                if (serviceDetails.MachineName == "_Local_")
                {
                    extraMessage = string.Format("\nResults are saved in {0} folder", serviceDetails.OutputPath);
                }

                var msg = string.Format("Cannot write the result. Wrong active document. {0} \nCheck log file for details", extraMessage);
                Helper.Logger.Log(msg);
                Helper.Logger.Log("Active document folder: " + uiBase.WindowBll.DocumentJobFolder + " \nResult document folder: " + serviceDetails.BriroliaDir);
                MessageBox.Show(this, msg, "Write Result", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Cleared first and then set to the finished task's row when Id is in range.
            currentTaskDetails = null;

            var numberOfRows = GetTaskGridRowsCount();
            if (numberOfRows > 0 && serviceDetails.Id > -1 && serviceDetails.Id < numberOfRows)
            {
                var td = currentTaskDetails = tasksDetailsList[serviceDetails.Id];

                if (serviceDetails.EntityErrorList.HasElement())
                {
                    td.EntityErrorList.AddRange(serviceDetails.EntityErrorList);

                    serviceDetails.EntityErrorList.ForEach(ec =>
                            Helper.Logger.Log(string.Format("Calculation error: {0}", ec.UniqueId))
                        );

                    // The group name is built from the calculation type and the lowercased type
                    // name of the first error entry: for ADF with entries of a type named Room it
                    // is "ADF_Error_rooms". The group is deleted and rebuilt with the ids reloaded
                    // from the document.
                    var cmpEntityType = td.EntityErrorList[0].GetType().Name.ToLower();

                    var errGroupName = string.Format("{0}_Error_{1}s", serviceDetails.Calc_Type, cmpEntityType);

                    td.Status = string.Format("{0} {1} error(s). Please see the log file for details. Objects are added to {2} group", td.EntityErrorList.Count, cmpEntityType, errGroupName);

                    uiBase.GroupBll.Delete(errGroupName);

                    var errEntIds = td.EntityErrorList.Select(ce => ce.Face.Id).ToList();
                    errEntIds = uiBase.EntityBll.ReloadId(errEntIds);
                    uiBase.GroupBll.Add(errGroupName, errEntIds, false);
                }
            }

            // The writer for this calculation type decides from settings whether result texts are
            // created; its error and update events are wired only for this write.
            var wrBase = WriteResults.WriteResultsFactory.CreateInstance(serviceDetails.Calc_Type);
            if (wrBase.ResultsState != null)
            {
                wrBase.ResultsState.CreateResultText = Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts;
            }

            wrBase.Events.BLLError += new Events.BLLErrorHandler(Events_BLLError);
            wrBase.Events.EntityUpdated += new Events.EntityUpdatedHandler(Events_EntityUpdated);

            UpdateStatusBarLabel(string.Format("Writing {0} results", serviceDetails.Calc_Type));
            wrBase.WriteResults(serviceDetails);

            UpdateLabelsAndSolids(wrBase, tasksDetailsList, serviceDetails);
            // Facade report data is collected per calculation type only when the service and the
            // writer's report details both carry meshes.
            if (serviceDetails.Meshes != null && wrBase.writeFacade.ServiceDetailForReport != null && wrBase.writeFacade.ServiceDetailForReport.Meshes != null)
            {
                if (!serviceDetailsForFacadeCsvReport.ContainsKey(wrBase.writeFacade.ServiceDetailForReport.Calc_Type))
                {
                    serviceDetailsForFacadeCsvReport[wrBase.writeFacade.ServiceDetailForReport.Calc_Type] = new List<ServiceDetails>() { wrBase.writeFacade.ServiceDetailForReport };
                }
                else
                {
                    serviceDetailsForFacadeCsvReport[wrBase.writeFacade.ServiceDetailForReport.Calc_Type].Add(wrBase.writeFacade.ServiceDetailForReport);
                }
            }

            wrBase.Events.BLLError -= Events_BLLError;
            wrBase.Events.EntityUpdated -= Events_EntityUpdated;

            if (numberOfRows > 0 && serviceDetails.Id > -1 && serviceDetails.Id < numberOfRows)
            {
                // Status becomes "Successful" only when the task had no entity errors and
                // UpdateTaskFormDataGrid reports all tasks completed.
                bool allTasksCompleted = taskHelper.UpdateTaskFormDataGrid(numberOfRows, serviceDetails);

                var td = tasksDetailsList[serviceDetails.Id];
                if (td.EntityErrorList.Count != 0)
                {
                    SetTaskGridImageValue(serviceDetails.Id, "imgStatus", error_Symbol, "");
                }
                else if (allTasksCompleted)
                {
                    td.Status = "Successful";
                }

                int finishedTasks = tasksDetailsList.Count(t => t.IsFinished);

                // Rows marked Failed during RunTasks are already finished, so they count here and
                // do not hold up the end-of-run steps.
                if (finishedTasks == tasksDetailsList.Count)
                {
                    RunServicesEvents.OnStackStopEvent(null, null);

                    //create facade report if facade calculation was part of the task list
                    if (serviceDetailsForFacadeCsvReport.HasElement())
                    {
                        var report = ReportsFactory.CreateInstance("default", true);
                        report.ModelName = uiBase.EntityBll.ModelName;
                        foreach (var kvp in serviceDetailsForFacadeCsvReport)
                        {
                            report.CreateFacadeReport(kvp.Key, kvp.Value);
                        }
                    }

                    ToggleRunDialogButtons(true);

                    StatusChangeEvent.OnNotify(this, string.Empty);

                    //tell conversion frm all tasks are finish
                    taskHelper.Events.JobDone -= TaskEvents_JobDone;
                    taskHelper.Events.Notify -= TaskEvents_Notify;
                    taskHelper.Events.ReportProgress -= TaskEvents_ReportProgress;
                }
            }

            dgvTasks.Invalidate();

            uiBase.EntityBll.RefreshScreen();
        }

        #endregion TASK TAB EVENTS - RUN TASK BACKGROUND FUNCTIONS

        #region SYNCHRONOUS UI UPDATE

        /// <summary>
        /// Marshals through the control passed in rather than syncCtrl.
        /// </summary>
        internal void EnableControl(Control ctrl, bool enable)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.Invoke(new Action<Control, bool>(EnableControl), ctrl, enable);
                return;
            }

            ctrl.Enabled = enable;
        }

        private void SetTaskGridImageValue(int rowNo, string cellName, Image img, string msg)
        {
            SetDataGridImageValue(dgvTasks, rowNo, cellName, img, msg, false);
        }

        private void SetAssetGridImageValue(int rowNo, string cellName, Image img, string msg, bool showMessage)
        {
            SetDataGridImageValue(dgvAsset, rowNo, cellName, img, msg, showMessage);
        }

        /// <summary>
        /// On the UI thread, an in-range row gets the image and the message as its tooltip, plus a
        /// message box when asked. For a row past the end, an asked-for message goes to the host
        /// application's message area instead.
        /// </summary>
        private void SetDataGridImageValue(DataGridView dgv, int rowNo, string cellName, Image img, string msg, bool showMessage)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<DataGridView, int, string, Image, string, bool>(SetDataGridImageValue), dgv, rowNo, cellName, img, msg, showMessage);
                return;
            }

            if (rowNo < dgv.Rows.Count)
            {
                ((DataGridViewImageCell)dgv.Rows[rowNo].Cells[cellName]).Value = img;
                ((DataGridViewImageCell)dgv.Rows[rowNo].Cells[cellName]).ToolTipText = msg;
                if (showMessage && !string.IsNullOrWhiteSpace(msg))
                {
                    MessageBox.Show(msg);
                }
            }
            else
            {
                rowNo++;
                if (showMessage && !string.IsNullOrWhiteSpace(msg))
                {
                    uiBase.EntityBll.DisplayMessage(msg);
                }
            }
        }

        private void SetTaskGridCellValue(int rowNo, string cellName, object value)
        {
            SetDataGridCellValue(dgvTasks, rowNo, cellName, value);
        }

        private void SetAssetGridCellValue(int rowNo, string cellName, object value)
        {
            SetDataGridCellValue(dgvAsset, rowNo, cellName, value);
        }

        /// <summary>
        /// cellName is the column Name, such as "TaskGridStatus" or "imgStatus". Rows outside the
        /// grid are ignored.
        /// </summary>
        private void SetDataGridCellValue(DataGridView dgv, int rowNo, string cellName, object value)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<DataGridView, int, string, object>(SetDataGridCellValue), dgv, rowNo, cellName, value);
                return;
            }

            if (rowNo >= 0 && rowNo < dgv.Rows.Count)
            {
                dgv.Rows[rowNo].Cells[cellName].Value = value;
            }
        }

        /// <summary>
        /// Invoke returns the result as object, hence the cast back to int.
        /// </summary>
        private int GetTaskGridRowsCount()
        {
            if (syncCtrl.InvokeRequired)
            {
                return (int)syncCtrl.Invoke(new Func<int>(GetTaskGridRowsCount));
            }

            return dgvTasks.Rows.Count;
        }

        private void ShowMessage(string text, string caption)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<string, string>(ShowMessage), text, caption);
                return;
            }

            MessageBox.Show(this, text, caption);
        }

        private void UpdateTaskFormStatusBar(string statusMsg)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<string>(UpdateTaskFormStatusBar), statusMsg);
                return;
            }

            UpdateStatusBarLabel(statusMsg);
        }

        #endregion SYNCHRONOUS UI UPDATE

        /// <summary>
        /// Settings are written only on a real change, so setting the box from settings in
        /// TaskFrm_Load does not write them again.
        /// </summary>
        private void checkBox_CreateProposed_CheckedChanged(object sender, EventArgs e)
        {
            if (Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer != checkBox_CreateProposed.Checked)
            {
                Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer = checkBox_CreateProposed.Checked;
                Settings.Update();
            }
        }

        /// <summary>
        /// The combo text is stored in ProjectDetails, comparing without case; tabTasks_Selected
        /// and ProjectSettingsChange_Notified read it back with ParseEnum.
        /// </summary>
        private void comboBox_RenderGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ProjectDetails.Instance.RenderingGroups.Equals(comboBox_RenderGroup.Text, StringComparison.OrdinalIgnoreCase))
            {
                ProjectDetails.Instance.RenderingGroups = comboBox_RenderGroup.Text;
                DrasaVan.BusinessLayer.Settings.ProjectDetails.Update();
            }
        }

        private void checkBox_ConvertRadiance_CheckedChanged(object sender, EventArgs e)
        {
            if (Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat != checkBox_ConvertRadiance.Checked)
            {
                Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat = checkBox_ConvertRadiance.Checked;
                Settings.Update();
            }
        }

        /// <summary>
        /// Runs on the UI thread through syncCtrl and ignores null args. When a ConverterClient
        /// reports both the AGConverted and PartialSuccess flags, each open GPURenderForm is told
        /// on the thread pool and an open material form's MaterialCtrl is repopulated.
        /// </summary>
        private void StatusChange_Notified(object sender, JobArgs args)
        {
            if (syncCtrl.InvokeRequired)
            {
                syncCtrl.Invoke(new Action<object, JobArgs>(StatusChange_Notified), sender, args);
                return;
            }

            if (args == null)
            {
                return;
            }

            UpdateStatusBarLabel(args.Message);

            if (sender is ConverterClient && args.Status.HasFlag(MHelper.JobStatus.AGConverted) && args.Status.HasFlag(MHelper.JobStatus.PartialSuccess))
            {
                foreach (Form frm in Application.OpenForms)
                {
                    if (frm is GPURenderForm) // update lights list
                    {
                        var rndrFrm = frm as GPURenderForm;
                        Task.Run(() =>
                            {
                                rndrFrm.StatusChangeEvent_Notify(sender, args);
                            });
                    }
                    else if (frm.Name == MHelper.FormType.MaterialFrm.ToString())
                    {
                        ZENVELOR.Controls.MaterialControls.MaterialCtrl matCtr = frm.Controls.Find("MaterialCtrl", true).FirstOrDefault() as ZENVELOR.Controls.MaterialControls.MaterialCtrl;

                        if (matCtr != null)
                        {
                            matCtr.Populate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Data holds the asset row; "processing", "right" and "error" choose the icon, and any
        /// other message keeps the neutral one. Application.DoEvents lets pending window messages,
        /// such as a click on Cancel Conversion, be handled while the conversion runs on the UI
        /// thread. Any exception, such as Data not being an int, is swallowed.
        /// </summary>
        private void AssetStatusChange_Notified(object sender, JobArgs args)
        {
            if (args != null)
            {
                try
                {
                    int row = (int)args.Data;
                    Image img = white_Symbol;

                    if (args.Message == "processing")
                    {
                        img = processing_Symbol;
                    }
                    else if (args.Message == "right")
                    {
                        img = right_Symbol;
                    }
                    else if (args.Message == "error")
                    {
                        img = error_Symbol;
                    }

                    SetAssetGridImageValue(row, "status", img, args.ErrorMessage, args.DisplayPopupMessage);

                    Application.DoEvents();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Brings the combo in line when the rendering method is changed elsewhere. Setting
        /// SelectedValue raises SelectedIndexChanged, which then finds the settings already equal
        /// and does nothing, so the adjustment runs once here.
        /// </summary>
        public override void SettingsChange_Notified(object sender, string message)
        {
            if ((MHelper.RenderingMethod)this.comboBox_RenderingMethod.SelectedValue != Settings.Instance.ConfigSection.Calculation.RenderingMethod)
            {
                this.comboBox_RenderingMethod.SelectedValue = Settings.Instance.ConfigSection.Calculation.RenderingMethod;

                AdjustCalcTypeForRenderingMethod();
            }
        }

        /// <summary>
        /// For every row, refreshes the regulation, forces PR for proposed-only types, and sets the
        /// configured method with a CPU fallback. Example: with GPU configured and rows A
        /// (GPU-capable) and B (not), A becomes GPU and B CPU; the methods differ, so B is removed
        /// and "1 task was removed" is shown. If every row falls back to CPU, they all match and
        /// none is removed.
        /// </summary>
        private void UpdateTaskDetails()
        {
            if (dgvTasks.Rows.Count == 0)
            {
                return;
            }

            var rm = Settings.Instance.ConfigSection.Calculation.RenderingMethod;
            var supportedCalcTypes = uiBase.GetSupportedCalcTypes(rm);

            var removeTasks = new List<TaskDetails>();

            var sameRenderingMethods = true;
            var chkRenderingMethod = rm;
            for (int i = 0; i < dgvTasks.Rows.Count; i++)
            {
                var taskDtls = dgvTasks.Rows[i].DataBoundItem as TaskDetails;
                var calcEntityBase = GetEntityBase.GetInstance(taskDtls.CalculationType);

                taskDtls.Regulation = calcEntityBase.GetRegulation();

                if (taskDtls.RenderingGroup != MHelper.GROUPS.PR && CalcTypeIsProposedOnly(taskDtls.CalculationType, taskDtls.Regulation))
                {
                    taskDtls.RenderingGroup = MHelper.GROUPS.PR;
                }

                taskDtls.RenderingMethod = rm;

                if (!supportedCalcTypes.Contains(taskDtls.CalculationType))
                {
                    taskDtls.RenderingMethod = MHelper.RenderingMethod.CPU;
                }

                if (i == 0)
                {
                    chkRenderingMethod = taskDtls.RenderingMethod;
                }
                else
                {
                    sameRenderingMethods &= taskDtls.RenderingMethod == chkRenderingMethod;
                }
            }

            if (!sameRenderingMethods)
            {
                foreach (DataGridViewRow row in dgvTasks.Rows)
                {
                    var taskDtls = row.DataBoundItem as TaskDetails;
                    if (taskDtls.RenderingMethod != rm)
                    {
                        removeTasks.Add(taskDtls);
                    }
                }

                // tasksDetailsList is replaced by a new filtered list, which is then bound to the
                // grid.
                tasksDetailsList = tasksDetailsList.Except(removeTasks).ToList();
                taskDetailsBindingSource.DataSource = tasksDetailsList;
                dgvTasks.DataSource = taskDetailsBindingSource;

                if (removeTasks.Count == 1)
                {
                    UpdateStatusBarLabel("1 task was removed: Rendering method not supported.");
                }
                else if (removeTasks.Count > 1)
                {
                    UpdateStatusBarLabel(removeTasks.Count.ToString() + " tasks were removed: Rendering method not supported.");
                }
            }

            dgvTasks.Invalidate();

            // The calculation type is the part after the first underscore of the checked button's
            // name, parsed with case; an unsupported type moves focus to the DD button.
            var selectedRdbtn = groupBox_Calculation.Controls.OfType<RadioButton>().ToList().Where(r => r.Checked).Single();
            if (selectedRdbtn != null)
            {
                // check if selected calc type is supported in current rendering mode
                var splt = selectedRdbtn.Name.Split('_');
                var calcTypeStr = splt[1];
                var calcType = (MHelper.CalculationType)Enum.Parse(typeof(MHelper.CalculationType), calcTypeStr);
                if (!supportedCalcTypes.Contains(calcType))
                {
                    rdbtn_DD.Focus();
                }
            }
        }

        /// <summary>
        /// Rebuilds what depends on project settings: the rendering group combo, a new
        /// converterClient bound to the asset grid with fresh status icons, the chosen calculation
        /// type and the task rows. A null sender also restores the type saved in Calculations.UIN.
        /// </summary>
        public override void ProjectSettingsChange_Notified(object sender, string message)
        {
            MHelper.GROUPS defAG = ProjectDetails.Instance.RenderingGroups.ParseEnum<MHelper.GROUPS>(true);

            #region AG REMOVAL ISSUE
            // proposed schemes or model with nothing in exist may select proposed scheme analysis previously, and in present they may be switched to surrounding scheme or neighbor ananlysis
            if (lastAnalysisWasProposedScheme && ProjectDetails.Instance.NeighbourAnalysis && defAG != MHelper.GROUPS.BOTH) { defAG = MHelper.GROUPS.BOTH; }
            #endregion

            uiBase.PopulateRenderingGroups(comboBox_RenderGroup, defAG, true);

            lastAnalysisWasProposedScheme = ProjectDetails.Instance.SelfTest;

            converterClient = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);

            convertDetailsBindingSource.DataSource = converterClient.ConvertDetailsList;
            dgvAsset.DataSource = convertDetailsBindingSource;
            dgvAsset.Refresh();

            RefreshConversionStatus();

            base.ProjectSettingsChange_Notified(null, null);

            MHelper.CalculationType defaultCalcType = MHelper.CalculationType.NotSet;

            MHelper.CalculationType selectedCalcType = uiBase.GetCheckedCalcTypes<RadioButton>(groupBox_Calculation).FirstOrDefault();

            var calcFile = Path.Combine(Helper.GetTempFolder(), "UserInput", "Calculations", "Calculations.UIN");

            if (sender == null && File.Exists(calcFile))
            {
                var tskdetails = ProtoBufHelper.DeSerialize<TaskDetails>(calcFile);

                if (tskdetails != null)
                {
                    defaultCalcType = tskdetails.CalculationType;
                }
            }

            if (defaultCalcType == MHelper.CalculationType.DD || defaultCalcType == MHelper.CalculationType.NotSet)
            {
                // DD or NotSet are not kept as a default: if the checked type equals it, ROL is
                // used, otherwise the checked type. Example: saved DD with UDI checked gives UDI.
                defaultCalcType = selectedCalcType == defaultCalcType ? MHelper.CalculationType.ROL : selectedCalcType;
            }

            // ROL is enabled only with neighbour analysis and CPU support for ROL; otherwise it is
            // disabled and a ROL default becomes UDI.
            if (ProjectDetails.Instance.NeighbourAnalysis && uiBase.SupportedCPUTaskCalcTypes.Contains(MHelper.CalculationType.ROL))
            {
                rdbtn_ROL.Enabled = true;
            }
            else
            {
                if (defaultCalcType == MHelper.CalculationType.ROL)
                {
                    defaultCalcType = MHelper.CalculationType.UDI;
                }
                rdbtn_ROL.Enabled = false;
            }

            // Checking the matching button raises rdbtn_CalcType_CheckedChanged, which rebuilds
            // the model group list for the new type.
            if (selectedCalcType != defaultCalcType)
            {
                foreach (Control control in groupBox_Calculation.Controls)
                {
                    RadioButton radBtn = control as RadioButton;
                    MHelper.CalculationType rdbtnCalcType;
                    if (radBtn != null && Enum.TryParse(radBtn.Name.Split('_').Last(), true, out rdbtnCalcType) && rdbtnCalcType == defaultCalcType)
                    {
                        radBtn.Checked = true;
                        break;
                    }
                }
            }

            UpdateTaskDetails();
        }

        /// <summary>
        /// Forwards the update only when exactly one LabelFrm is open, found by the form name
        /// "LabelFrm".
        /// </summary>
        private void Events_EntityUpdated(object sender, EntityArgs args)
        {
            if (Application.OpenForms.OfType<LabelFrm>().Count() == 1)
            {
                var labelFrm = Application.OpenForms["LabelFrm"] as LabelFrm;
                if (labelFrm != null)
                {
                    labelFrm.Events_EntityUpdated(sender, args);
                }
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedIndex == 0)
            {
                tabAssets_Selected();
            }
            else if (tabControl1.SelectedIndex == 1)
            {
                tabTasks_Selected();
            }
        }

        private void checkBox_ModelPlanview_CheckedChanged(object sender, EventArgs e)
        {
            if (Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage != checkBox_ModelPlanview.Checked)
            {
                Settings.Instance.ConfigSection.Calculation.CreateModelPlanviewImage = checkBox_ModelPlanview.Checked;
                Settings.Update();
            }
        }

        /// <summary>
        /// Needs a checked type that supports facades and at least one facade group; one task is
        /// created per facade group, and groups whose task cannot be created are skipped after
        /// CreateTaskDetails has reported why.
        /// </summary>
        private void button_AddAllFacadeGroups_Click(object sender, EventArgs e)
        {
            var selectedCalcTypes = uiBase.GetCheckedCalcTypes<RadioButton>(groupBox_Calculation);

            if (selectedCalcTypes.HasNoElement() || !SupportsFacadeGroup(selectedCalcTypes[0]))
            {
                MessageBox.Show(this, "Calculation type doesn't support facade calculation");
                return;
            }

            var calcType = selectedCalcTypes[0];

            var facadeGrpNames = uiBase.GetFacadeGroupNames();
            if (facadeGrpNames.HasNoElement())
            {
                MessageBox.Show(this, "No facade group found");
                return;
            }

            foreach (var grpname in facadeGrpNames)
            {
                var task = CreateTaskDetails(calcType, comboBox_RenderGroup.SelectedItem.ParseEnum<MHelper.GROUPS>(true), grpname, false);
                if (task != null)
                {
                    taskDetailsBindingSource.Add(task);
                    dgvTasks.DataSource = taskDetailsBindingSource;
                    dgvTasks.Refresh();
                    tskgridCurrRow++;
                }
            }
        }

        private void checkBox_ConvertGPU_CheckedChanged(object sender, EventArgs e)
        {
            if (Settings.Instance.ConfigSection.Calculation.ConvertToGPU != checkBox_ConvertGPU.Checked)
            {
                Settings.Instance.ConfigSection.Calculation.ConvertToGPU = checkBox_ConvertGPU.Checked;
                Settings.Update();
            }
        }

        private void comboBox_RenderingMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox_RenderingMethod.SelectedValue == null)// this can be null if user intend to switch to gpu without installing support.
            {
                return;
            }

            MHelper.RenderingMethod selectedRenderMethod = (MHelper.RenderingMethod)comboBox_RenderingMethod.SelectedValue;
            if (selectedRenderMethod != Settings.Instance.ConfigSection.Calculation.RenderingMethod)
            {
                Settings.Instance.ConfigSection.Calculation.RenderingMethod = selectedRenderMethod;
                Settings.Update();

                AdjustCalcTypeForRenderingMethod();
            }
        }

        /// <summary>
        /// Re-enables the buttons for the current method, reruns the model group refresh for the
        /// checked button (a null one is ignored by the handler), then updates the task rows.
        /// </summary>
        private void AdjustCalcTypeForRenderingMethod()
        {
            this.EnableSupportedCalcTypesByControl<RadioButton>(groupBox_Calculation, Settings.Instance.ConfigSection.Calculation.RenderingMethod == MHelper.RenderingMethod.GPU ? uiBase.SupportedGPUTaskCalcTypes : uiBase.SupportedCPUTaskCalcTypes);
            RadioButton rbtn = groupBox_Calculation.Controls.OfType<RadioButton>().FirstOrDefault(rb => rb.Checked);
            rdbtn_CalcType_CheckedChanged(rbtn, null);
            UpdateTaskDetails();
        }

        /// <summary>
        /// Only requests cancellation; if the conversion then ends with an
        /// OperationCanceledException, button_Convert_Click marks every asset row with the error
        /// icon.
        /// </summary>
        private void button_CancelConversion_Click(object sender, EventArgs e)
        {
            if (converterClient != null)
            {
                UpdateTaskFormStatusBar("Conversion Cancellation requested. Please Wait...");
                converterClient.RequestConversionCancellation();
            }
        }

        #endregion EVENT_HANDLERS
    }
}
