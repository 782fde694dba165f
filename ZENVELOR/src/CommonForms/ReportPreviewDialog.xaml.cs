/*
 * Shows a dialog that previews report results for one regulation and calculation type at a time,
 * drawn as paginated tables in a flow document. Each regulation becomes a tab of radio buttons.
 * Picking a button sets the current regulation and calculation type. The entities to report come
 * either from a named group or from a set the user picked, stored per "regulation,calculation" key
 * in the view model. A preview gathers and sorts the entities, runs the preview provider's
 * CreateAll, then splits the provider's rows into 20-row page sections that paging, scrolling,
 * column hiding and row highlighting act on; a calculation finishing elsewhere drives the same
 * preview path.
 */
using MahApps.Metro.IconPacks;
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;
using BridaNex;
using SelteVel.ReportGenerator;
using SelteVel.Reports;
using ZENVELOR.CommonForms.Data;
using ZENVELOR.GetEntity;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms
{
    using Controls;
    using ZENVELOR.UIBase;
    using DrasaVan.DataAccessLayer.Framework;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for ReportPreviewDialog.xaml for showing Report Preview
    /// </summary>
    public partial class ReportPreviewDialog : System.Windows.Window
    {
        /// <summary>
        /// Identifies the result palette that ShowPalette adds, so that closing the dialog or
        /// unchecking the palette box removes the same palette set by this id.
        /// </summary>
        private readonly Guid briroliaPaletteGuid = new Guid("18b591f9-7865-4c94-8599-8c970c4fa3e2");
        /// <summary>
        /// The provider created in the constructor, cast to PreviewReport. Its previewGenerator
        /// holds the ReportData, HeaderRow and ReportTitle that every preview reads after
        /// CreateAll; the field is null if the factory returns another report type.
        /// </summary>
        private PreviewReport previewReport = null;
        private ReportBase rptProvider = null;
        private ZENVELORBase uiBase = null;
        protected string reportDir = string.Empty;
        /// <summary>
        /// Starts true and becomes false after the first warning about missing floor names, so
        /// later name checks in WarnNamesMissingFromList are skipped for the rest of the dialog's
        /// life.
        /// </summary>
        private bool checkMissingNames = true;
        public string currentReportProvider;
        /// <summary>
        /// When true, picked entities are re-read through the matching Bll Reload before a report,
        /// instead of reusing the instances stored in selectedCalcEntitiesDict.
        /// </summary>
        private bool reLoadData = false;
        public bool isScriptReport = false;
        public List<CalculationType> scriptCalcTypes;

        public Dictionary<CalculationType, string> groupNameCalcComboBoxes = new Dictionary<CalculationType, string>();
        public Dictionary<CalculationType, string> selectedCalcItemsDict = new Dictionary<CalculationType, string>();

        // stores the total page of the preview report.
        int page = 0;

        // set when the page is changed by the previous and next buttons,
        // so the following scroll change doesn't update the current page
        private bool _isFromPrevNext = false;
        private WPFControls.WinResultCtrl winRsltCtrl;
        private ReportPreviewVM _reportVM;
        private SELLARIOProgressBarViewModel _progressBarVM = new SELLARIOProgressBarViewModel(Visibility.Visible);

        private ToolBarVM toolBarMenus;

        private CalculationType _currentCalcType;
        private Regulations _currentRegulation;

        /// <summary>
        /// Rows, header and title of the last generated preview, kept so HideColumnMenuItem_Click
        /// can rebuild the pages without running the report again.
        /// </summary>
        private List<Dictionary<int, object>> _reportData;
        private Dictionary<int, ColumnInfo> _header;
        private string _reportTitle;

        /// <summary>
        /// Neighbour-analysis flag as it was when the regulation tabs were last built; a settings
        /// change rebuilds the tabs only when the current flag differs from this one.
        /// </summary>
        private bool lastAnalysisWasNeighbour;

        /// <summary>
        /// Group value carried by TaskData when a finished calculation ran on picked entities
        /// rather than on a named group.
        /// </summary>
        private const string SelectItems = "Selected Items";

        /// <summary>
        /// Builds the toolbar, regulation tabs, reports folder, view model and preview provider.
        /// Any exception is logged with a fixed message, and the steps after the failing one are
        /// skipped.
        /// </summary>
        public ReportPreviewDialog(ZENVELORBase _uiBase)
        {
            try
            {
                InitializeComponent();
                uiBase = _uiBase;

                toolBarMenus = new ToolBarVM(uiBase);
                // Inserts "Report Setting" as the fourth item of the second top-level menu and
                // adds "Reports Folder" to the third. This needs at least three top-level menus
                // and at least three items in the second, otherwise ElementAt or Insert throws and
                // the rest of the constructor is skipped.
                toolBarMenus.MenuItems.ElementAt(1).MenuItems.Insert(3, new MenuItemVM()
                {
                    Header = "Report Setting",
                    Icon = "FileCogOutline",
                    Command = new CommandHandler(ReportSetting_Click)
                });
                toolBarMenus.MenuItems.ElementAt(2).MenuItems.Add(new MenuItemVM()
                {
                    Header = "Reports Folder",
                    Icon = "FolderOpenOutline",
                    Command = new CommandHandler(OpenReportsFolder_Click)
                });

                // The flag is stored before the tabs are built so that
                // ProjectSettingsChange_Notified can later tell whether the ROL tab must be added
                // or removed.
                lastAnalysisWasNeighbour = ProjectDetails.Instance.NeighbourAnalysis;
                InitializeRegulationView(ProjectDetails.Instance.NeighbourAnalysis);


                toolBarMenus.CallerParent = this;

                // Reports go into a "Reports" folder under the document's job folder;
                // CreateDirectory does nothing when the folder already exists.
                reportDir = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "Reports");
                Directory.CreateDirectory(reportDir);

                // Lowercased so that OpenReportsFolder_Click can compare it exactly with
                // "bradeno".
                currentReportProvider = ReportSettings.Instance.CurrentReportProvider.Name.ToLower();
                // Subscribed here and removed in Window_Unloaded. The handler moves the dialog to
                // the calculation that just finished and previews it.
                Events.RunCalculationFinished += Events_RunCalculationFinished;

                // TotalPage starts at 0 because no page is built yet; BuildFlowDoc sets it on each
                // preview. At first only the group section is visible, and every entity counter is
                // hidden at zero.
                _reportVM = new ReportPreviewVM(uiBase)
                {
                    FlowDoc = flowDoc,
                    MaxZoom = this.flowDoc.MaxZoom,
                    MinZoom = this.flowDoc.MinZoom,
                    CurrentZoom = this.flowDoc.Zoom,
                    CurrrentPage = 1,
                    TotalPage = page,
                    Menus = this.toolBarMenus,
                    ShowPalette = ReportSettings.Instance.ShowPalette,
                    GroupSectionVisibility = Visibility.Visible,
                    WindowCountVisibility = Visibility.Collapsed,
                    RoomCountVisibility = Visibility.Collapsed,
                    AmenityCountVisibility = Visibility.Collapsed,
                    WindowCount = 0,
                    RoomCount = 0,
                    AmenityCount = 0,
                    Progress = _progressBarVM
                };
                DataContext = _reportVM;
                // On closing, the palette setting is saved and the palette and highlights are
                // removed.
                Closing += ShowReport_Closing;

                // create preview report provider
                CreateReportProvider("report preview", "", false);
                // Every preview reads previewGenerator through this cast, so the "report preview"
                // provider must be a PreviewReport.
                previewReport = this.rptProvider as PreviewReport;

                // Setting -1 and then 0 makes the first tab's selection change fire even when
                // index 0 was already selected. RegulationTab_SelectionChanged then sets the
                // current regulation, calculation type and group names before any preview runs.
                this.regulationTab.SelectedIndex = -1;
                this.regulationTab.SelectedIndex = 0;
                SetFormTitle();
            }
            catch (Exception)
            {
                Helper.Logger.Log("Error occurred in report preview constructor.");
            }
        }

        /// <summary>
        /// Handles a finished calculation. It finds the tab whose header equals the regulation's
        /// name with underscores turned into spaces, checks the radio button whose Tag equals the
        /// calculation type, loads the same entities and previews them. If no tab or no button
        /// matches, the dialog is left unchanged.
        /// </summary>
        private void Events_RunCalculationFinished(object data)
        {
            try
            {
                var details = data as TaskData;

                var regulationTabItem = regulationTab.Items.Cast<TabItem>()
                                                    .Where(x => x.Header.ToString()
                                                    .Equals(details.Regulation.ToString().Replace("_", " "))).FirstOrDefault();

                if (regulationTabItem == null)
                    return;

                bool found = false;
                // find particular calculation
                if (regulationTabItem.Content is StackPanel panel)
                {
                    foreach (var child in panel.Children)
                    {
                        if (child is RadioButton radioButton)
                        {
                            // The button's Tag holds its type; its Content is the display name ("Amenity", "PartO SM").
                            if ((CalculationType)radioButton.Tag == details.Calculation)
                            {
                                // Checking the button raises RadioButton_Checked, which sets
                                // _currentCalcType as well.
                                radioButton.IsChecked = true;
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (!found)
                    return;

                // Selecting the tab runs RegulationTab_SelectionChanged, which reloads group names
                // and reads the checked button. The two fields are then set straight from the task
                // data, so the preview uses them whatever the tab handler read.
                regulationTab.SelectedItem = regulationTabItem;

                _currentRegulation = details.Regulation;
                _currentCalcType = details.Calculation;
                // The key matches the lookups in GetRooms and GetWindows for this regulation and
                // calculation.
                string key = GetKey(_currentRegulation, _currentCalcType);

                // select selected items
                if (string.Equals(details.Group, SelectItems))
                {
                    // Index 1 is picked-entities mode. The task's entities replace whatever was
                    // stored under this key, and only the counter for the matching entity type
                    // changes.
                    this._reportVM.SelectedEntityTypeModeIndex = 1;

                    // reset the selected item dictionary by replacing all the entity
                    switch (details.SelectionEntityType)
                    {
                        case EntityType.Window:
                            this._reportVM.selectedCalcEntitiesDict[key] = details.SelectedWindows.ToComputableEntity<Window>();
                            _reportVM.WindowCount = details.SelectedWindows.Count;
                            break;

                        case EntityType.Room:
                            this._reportVM.selectedCalcEntitiesDict[key] = details.SelectedRooms.ToComputableEntity<Room>();
                            _reportVM.RoomCount = details.SelectedRooms.Count;
                            break;

                        case EntityType.Amenity:
                            this._reportVM.selectedCalcEntitiesDict[key] = details.SelectedAmenities.ToComputableEntity<Amenity>();
                            _reportVM.AmenityCount = details.SelectedAmenities.Count;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Index 0 is group mode, using the group the calculation ran on.
                    _reportVM.SelectedEntityTypeModeIndex = 0;
                    _reportVM.SelectedCalculationTypeGroup = details.Group;
                }

                // simulate the button 
                Button_Preview_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }

        private void Events_NotifyDialog()
        {
            this.Focus();
        }

        private void ShowReport_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // The setting is written only when the box differs from it; a null IsChecked is
                // stored as false.
                if (ReportSettings.Instance.ShowPalette != checkBox_ShowPalette.IsChecked)
                {
                    ReportSettings.Instance.ShowPalette = checkBox_ShowPalette.IsChecked.GetValueOrDefault();
                    ReportSettings.Update();
                }

                // Removes the palette added under briroliaPaletteGuid and clears any entity
                // highlight left over from row selection.
                uiBase.RemovePaletteSet(this.briroliaPaletteGuid);
                uiBase.EntityBll.UnHighLight();
                ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= ProjectSettingsChange_Notified;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Does nothing while the window is not loaded. Tabs are rebuilt only when the
        /// neighbour-analysis flag flips, because InitializeRegulationView drops the ROL tab
        /// outside neighbour analysis. The title and linked-model options update on every change.
        /// </summary>
        private void ProjectSettingsChange_Notified(object sender, string msg)
        {
            if (!IsLoaded) return;

            if (lastAnalysisWasNeighbour != ProjectDetails.Instance.NeighbourAnalysis)
            {
                regulationTab?.Items?.Clear();
                InitializeRegulationView(ProjectDetails.Instance.NeighbourAnalysis);
                lastAnalysisWasNeighbour = ProjectDetails.Instance.NeighbourAnalysis;

                SetSelfTestOption(ProjectDetails.Instance.NeighbourAnalysis);
            }

            SetFormTitle();
            uiBase.EntityBll.SetLinkedModelOptions();
        }

        /// <summary>
        /// Shows the self-test option only in neighbour analysis. When the option is hidden the box
        /// is checked, so proposed-scheme previews pass selfTest as true to CreateAll; when it is
        /// shown it starts unchecked.
        /// </summary>
        private void SetSelfTestOption(bool visible)
        {
            var visibility = visible ? Visibility.Visible : Visibility.Collapsed;

            label_SelfTest.Visibility =
            checkBox_SelfTest.Visibility = visibility;

            checkBox_SelfTest.IsChecked = !visible;
        }

        /// <summary>
        /// Builds one tab per supported regulation and drops ROL unless showROL is true. Each tab
        /// holds a horizontal row of radio buttons, one per calculation, and each button's Tag
        /// holds the CalculationType that the preview code reads. The first button is checked in
        /// its initializer, before Checked is wired, so building the tabs raises no
        /// RadioButton_Checked.
        /// </summary>
        private void InitializeRegulationView(bool showROL)
        {
            try
            {
                var infos = uiBase.SupportedReportRegulationInfos();
                if (!showROL)
                {
                    infos.RemoveAll(ri => ri.Regulation == Regulations.ROL);
                }

                // Create TabItems for each regulation
                foreach (var regulationInfo in infos)
                {
                    var item = new TabItem { Header = regulationInfo.RegulationName, Tag = regulationInfo.Regulation };
                    var stack = new StackPanel { Name = regulationInfo.Regulation.ToString(), Orientation = Orientation.Horizontal };

                    // Add... for each calculation type
                    for (int i = 0; i < regulationInfo.CalculationsCount; i++)
                    {
                        var radButton = new RadioButton()
                        {
                            GroupName = regulationInfo.Calculations[i].GroupName,
                            Content = regulationInfo.Calculations[i].CalculationName,
                            Tag = regulationInfo.Calculations[i].CalculationType,
                            IsChecked = i == 0
                        };

                        radButton.Checked += RadioButton_Checked;
                        stack.Children.Add(radButton);
                    }
                    item.Content = stack;
                    regulationTab.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Creates a settings form and sets its active settings and the user settings form tab. If
        /// exactly one settings form is already open, that form is restored to normal size instead
        /// of the new one being shown; in every other case the new form is shown.
        /// </summary>
        private void ReportSetting_Click()
        {
            var modal = new ZENVELOR.CommonForms.ProjectAndAppSettingsForm(uiBase);
            modal.SetActiveSettings(1);
            uiBase.UserSettingsForm.SetTabAsCurrent(2);

            if (System.Windows.Forms.Application
                .OpenForms
                .OfType<ZENVELOR.CommonForms.ProjectAndAppSettingsForm>().Count() is var noOfFormOpen && noOfFormOpen == 1)
            {
                modal = (ZENVELOR.CommonForms.ProjectAndAppSettingsForm)System.Windows.Forms.Application.OpenForms["ProjectAndAppSettingsForm"];
                if (modal != null)
                {
                    modal.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
            }
            else
            {
                modal.Show();
            }
        }

        private void OpenReportsFolder_Click()
        {
            try
            {
                string path;
                // The "bradeno" provider writes into the job folder, so that folder opens instead of
                // the Reports subfolder.
                if (currentReportProvider == "bradeno")
                {
                    path = uiBase.EntityBll.DocumentJobFolder;
                }
                else
                {
                    path = reportDir;
                }

                FileHelper.StartProcess(path);
            }
            catch (Exception ex)
            {
                BridaNex.Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Loads window, room and amenity group names by prefix for the view model. "RG_" offers
        /// the room groups without "RG_INJUNCTABLE", while "ROL_" keeps the full room list; working
        /// on a copy stops the removal from touching roomGroups.
        /// </summary>
        private void SetGroupNames()
        {
            var winGruops = uiBase.GroupBll.GetNamesContain("WG_");
            var roomGroups = uiBase.GroupBll.GetNamesContain("RG_");
            var amenGroups = uiBase.GroupBll.GetNamesContain("AG_");

            var rolGroups = new List<string>(roomGroups);
            rolGroups.Remove("RG_INJUNCTABLE");

            _reportVM.GroupNamesByCategory = new Dictionary<string, List<string>>() {
                { "WG_",  winGruops },
                { "AG_", amenGroups },
                { "RG_",    rolGroups },
                { "ROL_", roomGroups}
            };
        }

        /// <summary>
        /// Runs the amenity report under BNR. The progress bar subscribes to the Bll and provider
        /// events for the run, and the finally block removes those subscriptions even when the
        /// report throws.
        /// </summary>
        private List<Dictionary<int, object>> CreateAmenityRpt(bool selfTest)
        {
            try
            {
                ToggleUIBaseEvent(uiBase, true);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, true);

                // Null means there are no picked amenities for this key or no group is chosen. The
                // message reaches the user through the message box in Button_Preview_Click.
                var amenities = GetAmenities()
                    ?? throw new Exception("Please select the amenities manually or select a group name for AMENITY"); ;

                var dict = new Dictionary<CalculationType, List<ComputableEntity>>() {
                    { CalculationType.AMENITY, amenities.ToComputableEntity() }
                };

                rptProvider.CreateAll(dict, selfTest, Regulations.BNR, null);
                List<Dictionary<int, object>> reportData = this.previewReport.previewGenerator.ReportData;
                _progressBarVM.UpdateStatusBarLabel("Showing Amenity results");
                return reportData;
            }
            catch (Exception) { throw; }
            finally
            {
                ToggleUIBaseEvent(uiBase, false);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, false);
            }
        }

        /// <summary>
        /// Runs a room report for the given calculation and regulation. For the calculations that
        /// need them, windows and extra geometry are loaded first. Event subscriptions are handled
        /// as in CreateAmenityRpt.
        /// </summary>
        private List<Dictionary<int, object>> CreateRoomRpt(CalculationType calcType, Regulations regulations, bool selfTest)
        {
            try
            {
                ToggleUIBaseEvent(uiBase, true);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, true);

                var rooms = GetRooms(calcType)
                    ?? throw new Exception("Please select the rooms manually or select a group name for " + calcType);

                // create room data with windows    
                switch (calcType)
                {
                    case CalculationType.IDF_Daylight:
                    case CalculationType.BER_Daylight:
                    case CalculationType.IAD:
                    case CalculationType.IDF_Sunlight:
                    case CalculationType.ADF:
                    case CalculationType.IADDb:
                    case CalculationType.DF:
                    case CalculationType.SE:
                    case CalculationType.View:
                    case CalculationType.PartO:
                    {
                        // These calculations need each room's windows loaded and sorted before the
                        // report is created, as the export loads them.
                        uiBase.RoomBll.GetWindows(rooms);
                        uiBase.RoomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);

                        foreach (var room in rooms)
                            uiBase.WindowBll.Sort(room.Windows, 0);

                        break;
                    }
                }

                if (calcType == CalculationType.IAD)
                {
                    // find minimum bounding box before because of the sort by 'Minimum Bounding Box'
                    rooms.ForEach(r => uiBase.WindowBll.GetMinBoundingBox(r.Windows));
                }

                if (calcType == CalculationType.IDF_Daylight || calcType == CalculationType.ADF)
                {
                    // For IDF_Daylight and ADF, the area below the working plane is computed for
                    // each window, and c counts the windows where that failed. With c equal to 2,
                    // IDF_Daylight stops with "Could not get below area for 2 windows", while ADF
                    // carries on.
                    var c = uiBase.RoomBll.GetWindowsBelowArea(rooms, uiBase.WindowBll);

                    // Any window whose below area fails stops the whole report; an ADF window that
                    // fails counts as wholly above the working plane, as in the export.
                    if (c > 0 && calcType == CalculationType.IDF_Daylight)
                        throw new Exception($"Could not get below area for {c} windows. See log file for details.");

                    foreach (var r in rooms)
                    {
                        var current = r.CalculationType;

                        // The room's calculation type is set to TALDETEC_VSC while the below-upper
                        // centre is computed, then restored to its own type.
                        r.CalculationType = CalculationType.TALDETEC_VSC;

                        // Only windows with some area below get a below-upper centre, computed at
                        // the room's calculation height; a window whose BelowArea is 0 is skipped.
                        foreach (var w in r.Windows)
                            if (w.BelowArea > 0)
                                uiBase.WindowBll.GetBelowUpperCenter(w, r.CalculationHeight);

                        r.CalculationType = current;
                    }
                }

                var dict = new Dictionary<CalculationType, List<ComputableEntity>>
                {
                    { calcType, rooms.ToComputableEntity() }
                };

                // CreateAll fills previewGenerator.ReportData, which GeneratePage reads after this
                // method returns.
                rptProvider.CreateAll(dict, selfTest, regulations);
                List<Dictionary<int, object>> reportData = this.previewReport.previewGenerator.ReportData;

                _progressBarVM.UpdateStatusBarLabel($"Showing {calcType} {regulations} results.");

                return reportData;
            }
            catch (Exception) { throw; }
            finally
            {
                ToggleUIBaseEvent(uiBase, false);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, false);
            }
        }
     
        /// <summary>
        /// Runs a window report for VSC or TALDETEC_FULL_VSC. Unlike the room and amenity reports
        /// it returns nothing, and its rows are read later from the generator.
        /// </summary>
        private void CreateWindowsRpt(CalculationType calType, bool selfTest)
        {
            try
            {
                ToggleUIBaseEvent(uiBase, true);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, true);

                var windows = GetWindows(calType)
                    ?? throw new Exception("Please select the windows manually or select a group name for VSC");

                var dict = new Dictionary<CalculationType, List<ComputableEntity>>
                {
                    { calType, windows.ToComputableEntity() }
                };

                // Window reports always use TALDETEC.
                rptProvider.CreateAll(dict, selfTest, Regulations.TALDETEC);

                _progressBarVM.UpdateStatusBarLabel($"Showing {calType} TALDETEC results");
            }
            catch (Exception) { throw; }
            finally
            {
                ToggleUIBaseEvent(uiBase, false);
                _progressBarVM.ToggleReportEvents(rptProvider?.Events, false);
            }
        }

        /// <summary>
        /// Returns amenities from the picked set or from the chosen group, sorted and checked
        /// against the name lists. It returns null when neither source gives anything to use.
        /// </summary>
        private List<Amenity> GetAmenities()
        {
            try
            {
                List<Amenity> amenities;

                if (_reportVM.SelectedEntityTypeModeIndex == 1)
                {
                    // The key is built inline here but has the same "regulation,calculation" form
                    // that GetKey produces.
                    if (!this._reportVM.selectedCalcEntitiesDict.TryGetValue(_currentRegulation + "," + CalculationType.AMENITY, out List<ComputableEntity> selected))
                        return null;

                    var currents = selected.OfType<Amenity>().ToList();

                    amenities = reLoadData
                        ? uiBase.AmenityBll.Reload(currents)
                        : currents;
                }
                else
                {
                    string groupName = _reportVM.SelectedCalculationTypeGroup;

                    if (string.IsNullOrWhiteSpace(groupName))
                        return null;
                    
                    amenities = uiBase.AmenityBll.GetBy(groupName);
                }

                // Sort is called before the name check and before the list is returned.
                uiBase.AmenityBll.Sort(amenities);
                WarnNamesMissingFromList(amenities.ToList().Cast<ComputableEntity>().ToList(), uiBase.AmenityBll.AmenityIdsSortRef, nameof(Amenity));

                return amenities;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Compares entity, floor and building names with the sort reference lists, ignoring case.
        /// Missing building names are appended alphabetically to the building list. Missing entity
        /// names are appended by the alphanumeric rule to the room or window list; amenities only
        /// go through the floor and building checks. Missing floor names are logged, shown in a
        /// message box and switch checkMissingNames off.
        /// </summary>
        private void WarnNamesMissingFromList(List<ComputableEntity> entities, List<string> idSortRef, string entityType)
        {
            if (!checkMissingNames || entities.HasNoElement()) return;

            try
            {
                var entityNames = new HashSet<string>(entities.Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
                var floorNames = new HashSet<string>(entities.Select(e => e.FloorName), StringComparer.OrdinalIgnoreCase);
                var buildingNames = new HashSet<string>(entities.Select(e => e.BuildingName), StringComparer.OrdinalIgnoreCase);

                var winListNames = new HashSet<string>(idSortRef, StringComparer.OrdinalIgnoreCase);
                var floorListNames = new HashSet<string>(uiBase.EntityBll.FloorIdsSortRef, StringComparer.OrdinalIgnoreCase);
                var buildingListNames = new HashSet<string>(uiBase.EntityBll.BuildingIdsSortRef, StringComparer.OrdinalIgnoreCase);

                // ExceptWith leaves only the names absent from the list; for names "A1" and "a2"
                // against a list holding "a1", only "a2" remains.
                entityNames.ExceptWith(winListNames);
                floorNames.ExceptWith(floorListNames);
                buildingNames.ExceptWith(buildingListNames);

                if (buildingNames.Count > 0)
                {
                    uiBase.EntityBll.BuildingIdsSortRef.AddRange(buildingNames.OrderBy(n => n));
                }

                if (entityNames.Count > 0)
                {
                    var winMissingSort = Helper.SortByAlphaNumericRule(entityNames);
                    if (entityType == nameof(Room))
                    {
                        uiBase.RoomBll.RoomIdsSortRef.AddRange(winMissingSort);
                    }
                    else if (entityType == nameof(Window))
                    {
                        uiBase.WindowBll.WinIdsSortRef.AddRange(winMissingSort);
                    }
                }

                // The message warns that the report may come out of order but does not stop it.
                if (floorNames.Count > 0)
                {
                    floorNames.ToList().ForEach(n => Helper.Logger.Log($"Floor name {n} is missing from the list"));

                    string msg = string.Empty;
                    if (floorNames.Count > 0)
                    {
                        msg = $"{msg} {floorNames.Count} name(s) are missing from {"Floor"} list text file\n";
                    }

                    msg = $"{msg}The report will be created but it may come out of order.\nPlease add the missing names to the text files.";

                    MessageBox.Show(msg, "Report", MessageBoxButton.OK);
                    // After this, no further name checks run while the dialog is open, including
                    // the room and window list appends above.
                    checkMissingNames = false;
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// Logs every window that has no room. The message box appears only when some windows lack
        /// a room but not all of them: 3 out of 10 shows "3 windows", while 10 out of 10 is only
        /// logged.
        /// </summary>
        private void WarnWindowWithNoRoomAttached(List<Window> wins)
        {
            if (wins.HasNoElement()) return;

            int count = 0;
            foreach (var w in wins)
            {
                if (w.Room == null)
                {
                    Helper.Logger.Log($"Window {w.UniqueId} isn't attached to any room");
                    count++;
                }
            }

            if (count > 0 && count < wins.Count)
            {
                MessageBox.Show($"{count} windows are not attached to any room." +
                    $"\nThis a warning and the process will proceed. Please refer to the log file for details.",
                    "Report", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Returns rooms from the picked set or from the chosen group, sorted by the configured
        /// attribute order and checked against the name lists, or null when there is nothing to
        /// use.
        /// </summary>
        private List<Room> GetRooms(CalculationType calcType)
        {
            List<Room> rooms;

            if (_reportVM.SelectedEntityTypeModeIndex == 1)
            {
                if (!this._reportVM.selectedCalcEntitiesDict.TryGetValue(GetKey(_currentRegulation, calcType), out List<ComputableEntity> entities))
                    return null;

                var currentRooms = entities.OfType<Room>().ToList();

                rooms = reLoadData
                    ? uiBase.RoomBll.Reload(currentRooms)
                    : currentRooms;
            }
            else
            {
                string groupName = _reportVM.SelectedCalculationTypeGroup;

                if (string.IsNullOrWhiteSpace(groupName))
                    return null;

                rooms = uiBase.RoomBll.GetBy(groupName, true);
            }

            uiBase.RoomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
            WarnNamesMissingFromList(rooms.ToList().Cast<ComputableEntity>().ToList(), uiBase.RoomBll.RoomIdsSortRef, nameof(Room));

            return rooms;
        }

        /// <summary>
        /// Returns windows from the picked set or from the group, linking them to rooms when
        /// needed. Group windows come from the GetEntityBase chosen for the calculation type. If
        /// that object has its own ZENVELORBase, the events of that base's Bll objects feed the
        /// progress bar until the finally block removes them.
        /// </summary>
        private List<Window> GetWindows(CalculationType calcType)
        {
            ZENVELORBase otherUIBase = null;
            try
            {
                // Read before the branch because the room-group check below uses it.
                string groupName = _reportVM.SelectedCalculationTypeGroup;
                List<Window> wins;

                if (_reportVM.SelectedEntityTypeModeIndex == 1)
                {
                    if (!this._reportVM.selectedCalcEntitiesDict.TryGetValue(GetKey(_currentRegulation, calcType), out List<ComputableEntity> selected))
                        return null;

                    var currentWins = selected.OfType<Window>().ToList();
                    
                    wins = reLoadData
                        ? uiBase.WindowBll.Reload(currentWins)
                        : currentWins;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(groupName))
                        return null;

                    GetEntityBase getEntityObj = GetEntityBase.GetInstance(calcType);
                    otherUIBase = getEntityObj.GetUIBase();
                    if (otherUIBase != null)
                    {
                        ToggleUIBaseEvent(otherUIBase, true);
                    }
                    wins = getEntityObj.GetWindows(groupName, calcType, DrasaVan.DataAccessLayer.Framework.Point3D.Zero, false, false, true, ReportSettings.Instance.SortByAttributeOrderIndex);
                }

                // Windows from room groups are not linked to rooms again here; picked windows come
                // without rooms, so they are linked whatever group the list shows (as the export
                // links them).
                if (_reportVM.SelectedEntityTypeModeIndex == 1 || !groupName.StartsWith("RG_"))
                {
                    // The mode check comes first in the condition, so StartsWith is never called
                    // on a null group name in picked mode.
                    uiBase.WindowBll.SetRoom(uiBase.RoomBll, wins);
                    WarnWindowWithNoRoomAttached(wins);
                }
                
                WarnNamesMissingFromList(wins.ToList().Cast<ComputableEntity>().ToList(), uiBase.WindowBll.WinIdsSortRef, nameof(Window));
                // Picked windows are sorted as the export sorts them; a group's come sorted from GetWindows.
                if (_reportVM.SelectedEntityTypeModeIndex == 1)
                    uiBase.WindowBll.Sort(wins, ReportSettings.Instance.SortByAttributeOrderIndex);

                return wins;
            }
            catch (Exception) { throw; }
            finally
            {
                if (otherUIBase != null)
                {
                    ToggleUIBaseEvent(otherUIBase, false);
                }
            }
        }

        /// <summary>
        /// Creates the provider by name and sets its model name, its header tags and the template
        /// path "&lt;TemplateName&gt;.&lt;FileType&gt;" inside the report templates folder.
        /// </summary>
        private void CreateReportProvider(string currentProvider, string currentTempalte, bool csv)
        {
            rptProvider = ReportsFactory.CreateInstance(currentProvider, csv);
            rptProvider.ModelName = uiBase.EntityBll.ModelName;
            rptProvider.SetTagsForReportHeaders(ProjectDetails.Instance.ProjectDetailTags);
            rptProvider.TemplatePath = Path.Combine(Helper.GetReportTemplatesFolder(), $"{rptProvider.TemplateName}.{rptProvider.FileType}");
        }

        /// <summary>
        /// Adds or removes progress-bar subscriptions to the room, window and amenity Bll events of
        /// the given base. In this dialog, each call with true is matched by a call with false in a
        /// finally block.
        /// </summary>
        private void ToggleUIBaseEvent(ZENVELORBase e_uiBase, bool isSubscribe)
        {
            _progressBarVM.ToggleReportEvents(e_uiBase.RoomBll.Events, isSubscribe);
            _progressBarVM.ToggleReportEvents(e_uiBase.WindowBll.Events, isSubscribe);
            _progressBarVM.ToggleReportEvents(e_uiBase.AmenityBll.Events, isSubscribe);
        }

        /// <summary>
        /// Caches the generator's rows, header and title, then builds the pages. When ReportData is
        /// null nothing is rebuilt, and the pages already shown stay in place.
        /// </summary>
        private void GeneratePage(CalculationType calculationType, Regulations regulation)
        {
            try
            {
                if (this.previewReport.previewGenerator.ReportData == null)
                    return;

                _reportData = this.previewReport.previewGenerator.ReportData;
                _header = this.previewReport.previewGenerator.HeaderRow;
                _reportTitle = this.previewReport.previewGenerator.ReportTitle;

                BuildFlowDoc(_reportData, _header, _reportTitle, calculationType, regulation);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Splits the rows into pages of 20 by ceiling division. For 45 rows, 45/20 is 2 with a
        /// remainder of 5, giving 3 pages; 40 rows give 2 pages, and no rows give 0 pages and an
        /// empty document. Each page is a Section named "page1", "page2" and so on, which the Next
        /// and Prev buttons look up.
        /// </summary>
        private void BuildFlowDoc(List<Dictionary<int, object>> data, Dictionary<int, ColumnInfo> header, string reportTitle, CalculationType calculationType, Regulations regulation)
        {
            int noOfRowPerPage = 20;
            int total = data.Count;
            if (total % noOfRowPerPage == 0)
            {
                page = total / noOfRowPerPage;
            }
            else
            {
                page = total / noOfRowPerPage + 1;
            }

            if (this._reportVM != null)
            {
                this._reportVM.TotalPage = page;
            }

            // clear the flowdocument
            this.flowdoc1.Blocks.Clear();

            // wrap the page into section and prepare for the flowdocument
            for (int i = 0; i < page; i++)
            {
                var pageSection = new Section() { Name = $"page{i + 1}" };
                var headSecPara = new Paragraph() { Margin = new Thickness(0), Padding = new Thickness(0) };
                // Every page after the first starts on a new printed page.
                if (i > 0) pageSection.BreakPageBefore = true;
                // set the header
                this.SetHeading(headSecPara, ReportSettings.Instance.HeaderImagePath, reportTitle);
                pageSection.Blocks.Add(headSecPara);

                // add Separator
                var separator = new BlockUIContainer(new Separator());
                pageSection.Blocks.Add(separator);

                // set the subheader
                var subHeadSecPara = new Paragraph() { Padding = new Thickness(0), Margin = new Thickness(0) };
                
                Run run = new Run { FontSize = 1 };
                subHeadSecPara.Inlines.Add(run);
                
                if (ProjectDetails.Instance.ProjectDetailTags != null)
                {
                    foreach (var tg in ProjectDetails.Instance.ProjectDetailTags)
                    {
                        // Keys match regardless of case. Only project name, number and date are
                        // shown, placed left, centre and right; other tags are skipped.
                        switch (tg.Key.ToLower())
                        {
                            case "project name":
                                this.SetSubHeading(subHeadSecPara, HorizontalAlignment.Left, "Project Name: " + tg.Value);
                                break;

                            case "project no.":
                                this.SetSubHeading(subHeadSecPara, HorizontalAlignment.Center, "Project No.: " + tg.Value);
                                break;

                            case "date":
                                this.SetSubHeading(subHeadSecPara, HorizontalAlignment.Right, "Date: " + tg.Value);
                                break;

                            default:
                                break;
                        }
                    }
                }
                

                pageSection.Blocks.Add(subHeadSecPara);

                // generate the dynmic report view
                BlockUIContainer report = this.GenerateReport(data.Skip(i * noOfRowPerPage).Take(noOfRowPerPage).ToList(), header, calculationType, regulation, i);
                pageSection.Blocks.Add(report);

                // set the footer
                var footPara = this.SetFooter(i + 1, page);
                pageSection.Blocks.Add(footPara);
                flowdoc1.Blocks.Add(pageSection);
            }
        }

        /// <summary>
        /// Builds the heading as two floaters in the given paragraph: the header image on the left,
        /// 50 units high, when a path is set, and the title on the right at size 26. The image path
        /// must form an absolute Uri, or new Uri throws and the page build stops.
        /// </summary>
        public void SetHeading(Paragraph headingWrapper, string imagePath, string heading)
        {
            #region Floater Left
            Floater floaterImage = new Floater()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            Paragraph leftpara = new Paragraph();

            if (!string.IsNullOrWhiteSpace(imagePath))
            {
                Image img = new Image()
                {
                    Height = 50,
                    Source = new BitmapImage(new Uri(imagePath))
                };
                RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);

                // stre the inline inside paragraph
                leftpara.Inlines.Add(img);
            }

            floaterImage.Blocks.Add(leftpara);
            headingWrapper.Inlines.Add(floaterImage);
            #endregion 

            #region Floater right
            Floater headginFloater = new Floater()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
            };

            Run run = new Run(heading)
            {
                FontSize = 26,
            };

            Paragraph para = new Paragraph();
            para.Inlines.Add(run);

            headginFloater.Blocks.Add(para);

            headingWrapper.Inlines.Add(headginFloater);
            #endregion
        }

        /// <summary>
        /// Adds one grey italic floater with the given text and alignment; each call adds another
        /// floater to the same paragraph.
        /// </summary>
        public void SetSubHeading(Paragraph subheadingPara, HorizontalAlignment alignment, string title)
        {
            Floater subHeadingFloater = new Floater()
            {
                HorizontalAlignment = alignment,
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(0),
            };

            Run run = new Run(title);
            Paragraph para = new Paragraph(run)
            {
                FontStyle = FontStyles.Italic,
                FontSize = 14,
                Foreground = Brushes.Gray,
            };

            subHeadingFloater.Blocks.Add(para);

            subheadingPara.Inlines.Add(subHeadingFloater);
        }

        /// <summary>
        /// Returns the right-aligned footer text, for example "Page 2 of 3".
        /// </summary>
        public Paragraph SetFooter(int currentPage, int totalPage)
        {
            string pageString = $"Page {currentPage} of {totalPage}";
            Run run = new Run(pageString);
            var para = new Paragraph(run)
            {
                FontStyle = FontStyles.Italic,
                TextAlignment = TextAlignment.Right,
                FontSize = 14,
                Foreground = Brushes.Gray,
                Padding = new Thickness(0, 0, 10, 0)
            };

            return para;
        }

        /// <summary>
        /// Builds one page's table as a ListView with a GridView. Each header entry becomes a
        /// column bound to the row dictionary entry with the same key, plus a Hide context menu
        /// whose Tag holds the calculation and regulation pair and whose CommandParameter holds the
        /// ColumnInfo. The list view is named "lv" followed by the one-based page number, which
        /// Sv_ScrollChanged parses back.
        /// </summary>
        public BlockUIContainer GenerateReport(List<Dictionary<int, object>> data, Dictionary<int, ColumnInfo> header, CalculationType calculationType, Regulations regulation, int pageNo)
        {
            try
            {
                BlockUIContainer blockUIContainer = new BlockUIContainer();

                ListView lv = new ListView()
                {
                    BorderThickness = new Thickness(0),
                    Name = $"lv{pageNo + 1}"
                };

                lv.SelectionChanged += ListItem_SelectionChange;
                lv.PreviewMouseWheel += ListItem_PreviewMouseWheel;

                GridView gv = new GridView();


                // add the header
                foreach (var item in header)
                {
                    GridViewColumn dynamicGridViewColumn = new GridViewColumn()
                    {
                        DisplayMemberBinding = new Binding($"[{item.Key}]"),
                    };

                    // create the context menu item
                    // context menu target item must set up or referenced before assgin to ContextMenu control
                    MenuItem hideMenu = new MenuItem()
                    {
                        Tag = new KeyValuePair<CalculationType, Regulations>(calculationType, regulation),
                        CommandParameter = item.Value
                    };

                    ContextMenu hideContextMenu = new ContextMenu();

                    // create stack panel with icon and menu header text
                    StackPanel menuStackPanel = new StackPanel
                    {
                        Margin = new Thickness(-30, 0, 0, 0),
                        Orientation = Orientation.Horizontal,
                        Width = hideMenu.Width
                    };

                    PackIconMaterial hideIcon = new PackIconMaterial
                    {
                        Kind = PackIconMaterialKind.EyeOff,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                    };

                    Label txtHide = new Label()
                    {
                        Content = "Hide",
                        Margin = new Thickness(5, 0, 0, 0)
                    };

                    menuStackPanel.Children.Add(hideIcon);
                    menuStackPanel.Children.Add(txtHide);
                    hideMenu.Header = menuStackPanel;
                    hideMenu.Click += HideColumnMenuItem_Click;
                    hideContextMenu.Items.Add(hideMenu);


                    // set the header and header text
                    TextBlock textBlock = new TextBlock()
                    {
                        Text = item.Value.Data,
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        MaxWidth = 120,
                        ContextMenu = hideContextMenu,
                    };

                    dynamicGridViewColumn.Header = textBlock;

                    // add the column in grid view
                    gv.Columns.Add(dynamicGridViewColumn);
                }

                lv.View = gv;

                // add the rows
                int j = 0;
                foreach (Dictionary<int,object> row in data)
                {
                    ListViewItem listViewItem = new ListViewItem()
                    {
                        // add the row of the excel
                        Content = row,
                        Background = (j % 2 == 0 ? Brushes.White : (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA")),
                    };

                    j++;
                    lv.Items.Add(listViewItem);
                }

                blockUIContainer.Child = lv;

                return blockUIContainer;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Adds the column to the hidden list for its calculation and regulation pair, creating
        /// that entry on first use, and saves the settings. It then drops the column from the
        /// cached header and rebuilds the pages from the cached rows.
        /// </summary>
        private void HideColumnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                MenuItem selectedMenun = sender as MenuItem;

                var columnInfo = selectedMenun.CommandParameter as ColumnInfo;

                var key = (KeyValuePair<CalculationType, Regulations>)selectedMenun.Tag;

                var currentHideColumnSettings = ReportSettings.Instance.ColumnsVisibility
                                                              .Where(x => x.Regulations == key.Value && x.CalculationType == key.Key)
                                                              .FirstOrDefault();

                if (currentHideColumnSettings != null)
                {
                    int currentIndex = ReportSettings.Instance.ColumnsVisibility.IndexOf(currentHideColumnSettings);
                    ReportSettings.Instance.ColumnsVisibility[currentIndex].ColumnNamesToHide.Add(columnInfo);
                }
                else
                {
                    // create new reportcolumnvisibility item for the setting
                    DrasaVan.BusinessLayer.Settings.ReportColumnVisibility reportColumnVisibility = new ReportColumnVisibility()
                    {
                        Regulations = key.Value,
                        CalculationType = key.Key,
                        ColumnNamesToHide = new List<ColumnInfo>() { columnInfo }
                    };

                    ReportSettings.Instance.ColumnsVisibility.Add(reportColumnVisibility);
                }

                // save this setting
                ReportSettings.Update();

                // remove the key informaton from the header
                _header.Remove(columnInfo.ColumnName);

                // reload the report
                BuildFlowDoc(_reportData, _header, _reportTitle, key.Key, key.Value);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Passes the wheel to the document's scroll viewer and marks it handled, so the wheel over
        /// a table scrolls the whole preview rather than being consumed by the list view; a Delta
        /// of 120 moves the offset up by 120.
        /// </summary>
        private void ListItem_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                ScrollViewer scrollViewer = this.flowDoc.Template.FindName("PART_ContentHost", this.flowDoc) as ScrollViewer;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
                e.Handled = true;
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Replaces any highlight with the entities of the selected rows. The ID is read from row
        /// key 13, and each ID is highlighted once even when several rows share it.
        /// </summary>
        private void ListItem_SelectionChange(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ListView listView)
                {
                    uiBase.EntityBll.UnHighLight();
                    var selectedItems = listView.SelectedItems;
                    if (selectedItems != null)
                    {
                        List<ID> highlightIds = new List<ID>();
                        foreach (var item in selectedItems)
                        {
                            if (((ListViewItem)item).Content is Dictionary<int, object> row)
                            {
                                var id = row[13] as ID;
                                if (!highlightIds.Contains(id))
                                    highlightIds.Add(id);
                            }
                        }
                        
                        uiBase.EntityBll.HighLight(highlightIds.ToArray());
                    }
                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Report Preview");
            }
        }

        /// <summary>
        /// Clears the generator data, returns to page 1, runs the report kind for the current
        /// calculation type and rebuilds the pages. AMENITY goes to the amenity report, VSC and
        /// TALDETEC_FULL_VSC go to the window report, and every other type goes to the room report
        /// under the current regulation. Any failure is shown and logged.
        /// </summary>
        private void Button_Preview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool selfTest = checkBox_SelfTest.IsChecked ?? false;

                // Cleared first so that GeneratePage works only from data produced by this run.
                this.previewReport.previewGenerator.ReportData = null;

                // reset the current page
                this._reportVM.CurrrentPage = 1;

                // only allow one type of report at time
                switch (_currentCalcType)
                {
                    case CalculationType.AMENITY:
                        CreateAmenityRpt(selfTest);
                        break;

                    case CalculationType.TALDETEC_FULL_VSC:
                    case CalculationType.VSC:
                        CreateWindowsRpt(_currentCalcType, selfTest);
                        break;

                    default:
                        CreateRoomRpt(_currentCalcType, _currentRegulation, selfTest);
                        break;
                }
                
                GeneratePage(_currentCalcType, _currentRegulation);
                uiBase.EntityBll.UnHighLight();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error occurred when previewing the {_currentCalcType} report.\n{ex.Message}", "Report Preview Error!", MessageBoxButton.OK);
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Moves to the next page section when one exists and sets the flag, so Sv_ScrollChanged
        /// skips recomputing the page for the scroll this causes.
        /// </summary>
        private void NextIcon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pages = flowdoc1.Blocks.ToList();
                if (this._reportVM.CurrrentPage < this._reportVM.TotalPage)
                {
                    int nextPage = ++this._reportVM.CurrrentPage;
                    var section = pages.Where(x => x.Name == $"page{nextPage}")
                        .FirstOrDefault() as Section;
                    section?.BringIntoView();
                }
                this._isFromPrevNext = true;
            }
            catch (System.Exception ex)
            {
                BridaNex.Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Moves to the previous page section, stopping at page 1, and sets the same flag as
        /// NextIcon_Click.
        /// </summary>
        private void PrevIcon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pages = flowdoc1.Blocks.ToList();
                if (this._reportVM.CurrrentPage > 1)
                {
                    int prevPage = --this._reportVM.CurrrentPage;
                    var section = pages.Where(x => x.Name == $"page{prevPage}")
                        .FirstOrDefault() as Section;
                    section?.BringIntoView();
                }
                this._isFromPrevNext = true;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Recomputes the current page after user scrolling. At the bottom, where ExtentHeight
        /// equals ViewportHeight plus VerticalOffset, the current page is the last one. Otherwise
        /// it is the first list view whose top edge on screen lies strictly inside the viewer's
        /// screen span, so a view named "lv4" gives page 4. If no list view is inside the span, the
        /// page stays as it was.
        /// </summary>
        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // The flag is used up by a single scroll event.
                if (_isFromPrevNext)
                {
                    this._isFromPrevNext = false;
                    return;
                }

                if (e.VerticalOffset == 0)
                {
                    this._reportVM.CurrrentPage = this._reportVM.CurrrentPage;
                }
                else
                {
                    if (e.ExtentHeight == (e.ViewportHeight + e.VerticalOffset))
                    {
                        this._reportVM.CurrrentPage = this._reportVM.TotalPage;
                    }
                    else
                    {
                        // get the list view in the visual tree
                        var controls = GetListViewInVisualTree(flowDoc).ToList();

                        var p = flowDoc.PointToScreen(new System.Windows.Point(0, 0));
                        double w = flowDoc.ActualHeight;
                        double current = p.Y;
                        double next = p.Y + w;

                        int pageNo = this._reportVM.CurrrentPage;
                        foreach (var control in controls)
                        {
                            System.Windows.Point k = control.PointToScreen(new System.Windows.Point(0, 0));
                            var visible = k.Y > current && k.Y < next;

                            if (visible)
                            {
                                var listview = control as ListView;
                                pageNo = Int32.Parse(listview.Name.Replace("lv", string.Empty));
                                break;
                            }
                        }

                        this._reportVM.CurrrentPage = pageNo;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong while loading report on mouse scroll.", "Report Preview", MessageBoxButton.OK, MessageBoxImage.Hand);
                Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Walks the visual tree depth first and yields every ListView, with each node's
        /// descendants yielded before the node itself.
        /// </summary>
        private IEnumerable<Visual> GetListViewInVisualTree(Visual v)
        {
            int total = VisualTreeHelper.GetChildrenCount(v);
            for (int i = 0; i < total; i++)
            {
                var child = (Visual)VisualTreeHelper.GetChild(v, i);
                foreach (var control in GetListViewInVisualTree(child))
                {
                    yield return control;
                }
            }

            if (v is ListView)
            {
                yield return v;
            }
        }

        /// <summary>
        /// The scroll viewer is a template part, so it can be found only once the viewer has
        /// loaded. Its handler keeps the page counter in step with scrolling.
        /// </summary>
        private void FlowDoc_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // get the scorll veiwer
                var sv = this.flowDoc.Template.FindName("PART_ContentHost", this.flowDoc) as ScrollViewer;
                sv.ScrollChanged += Sv_ScrollChanged;
            }
            catch (System.Exception ex)
            {
                BridaNex.Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Records the choice in the field and in the view model; the preview itself runs from
        /// Button_Preview_Click.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RadioButton radioButton)
                {
                    _currentCalcType = (CalculationType)radioButton.Tag;
                    _reportVM.SelectedCalculation = _currentCalcType;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong while selecting calculation.", "Report Preview", MessageBoxButton.OK, MessageBoxImage.Hand);
                Helper.Logger.Log(ex.Message);
            }
        }

        /// <summary>
        /// Reads the tab's checked radio button and the tab's Tag as the current calculation type
        /// and regulation. It then sets the view model's regulation, reloads the group names and
        /// only after that sets the view model's calculation.
        /// </summary>
        private void RegulationTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var tabItem = (sender as TabControl)?.SelectedItem as TabItem;
                if (tabItem == null)
                    return;

                if (tabItem.Content is StackPanel panel)
                {
                    var radioButton = panel.Children.OfType<RadioButton>().FirstOrDefault(r => r.IsChecked.HasValue && r.IsChecked.Value);

                    _currentCalcType = (CalculationType)radioButton.Tag;
                    _currentRegulation = (Regulations)tabItem.Tag;

                    _reportVM.SelectedRegulation = new RegulationInfo(_currentRegulation);

                    SetGroupNames();

                    _reportVM.SelectedCalculation = _currentCalcType;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error occurred when switching the regulation.\n" + ex.Message, "Report Preview Error!", MessageBoxButton.OK);
                Helper.Logger.Log(ex.Message);
            }
        }

        public void CalculationGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Brings the main window forward and asks the user to pick windows for VSC and
        /// TALDETEC_FULL_VSC, amenities for AMENITY, or rooms for any other type. It sets that
        /// type's count, 0 when nothing was picked, and returns the picks as computable entities
        /// together with a label.
        /// </summary>
        private Tuple<string, List<ComputableEntity>> GetEntitiesFromCommand(CalculationType calcType)
        {
            // Give focus to main window by bring it to front and setting focus. 
            // Bringing to front is no harmed since this is not a modal form and if user
            // bring focus to result window, result window will be front.
            BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

            if (calcType == CalculationType.VSC || calcType == CalculationType.TALDETEC_FULL_VSC)
            {
                List<Window> wins = uiBase.WindowBll.GetFromCommand("\nSelect windows...");
                _reportVM.WindowCount = (wins.HasElement()) ? wins.Count : 0;
                return Tuple.Create("windows", wins.ToComputableEntity());
            }
            else if (calcType == CalculationType.AMENITY)
            {
                List<Amenity> ameties = uiBase.AmenityBll.GetFromCommand("\nSelect amenities...");
                _reportVM.AmenityCount = (ameties.HasElement()) ? ameties.Count : 0;
                return Tuple.Create("amenities", ameties.ToComputableEntity());
            }
            else
            {
                List<Room> rooms = uiBase.RoomBll.GetFromCommand("\nSelect rooms");
                _reportVM.RoomCount = (rooms.HasElement()) ? rooms.Count : 0;
                return Tuple.Create("rooms", rooms.ToComputableEntity());
            }
        }

        /// <summary>
        /// Checking the box shows the palette and saves the setting at once.
        /// </summary>
        private void CheckBox_ShowPalette_Checked(object sender, RoutedEventArgs e)
        {
            ShowPalette();
            ReportSettings.Instance.ShowPalette = true;
            ReportSettings.Update();
        }

        private void CheckBox_ShowPalette_Unchecked(object sender, RoutedEventArgs e)
        {
            uiBase.RemovePaletteSet(this.briroliaPaletteGuid);
            ReportSettings.Instance.ShowPalette = false;
            ReportSettings.Update();
        }

        private void CheckBox_ShowPalette_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the box from the saved setting when it loads and builds the palette if the
            // setting is on.
            checkBox_ShowPalette.IsChecked = ReportSettings.Instance.ShowPalette;
            // Create the palette to show the window's result
            if (ReportSettings.Instance.ShowPalette)
            {
                ShowPalette();
            }
        }

        /// <summary>
        /// Builds the result palette from the windows a VSC report would use at this moment, in
        /// picked or group mode, and adds it under briroliaPaletteGuid. Failures are only logged.
        /// </summary>
        private void ShowPalette()
        {
            try
            {
                var wins = GetWindows(CalculationType.VSC);
                winRsltCtrl = new WPFControls.WinResultCtrl();
                if (wins.HasElement())
                {
                    winRsltCtrl.PopulateWindowData(wins);
                }
                uiBase.AddPaletteSet(winRsltCtrl, true, "CalculationResult", this.briroliaPaletteGuid, null);
            }
            catch (Exception ex) { Helper.Logger.Log(ex); }
        }

        /// <summary>
        /// Asks the user to pick entities for the current calculation and stores them under the
        /// view model's current key. It then raises NotifyDialog, which Events_NotifyDialog handles
        /// by focusing this dialog.
        /// </summary>
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var data = GetEntitiesFromCommand(_currentCalcType);
                this._reportVM.selectedCalcEntitiesDict[_reportVM.GetEntityKey()] = data.Item2;

                uiBase.EntityBll.Events.OnNotifyDialog();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error occurred when refreshing the entity list\n" + ex.Message, "Report Preview Error!", MessageBoxButton.OK);
            }
        }

        private void SetFormTitle()
        {
            // Gives a title such as "Report Preview | Model: Site | Neighbour Analysis", with "No
            // Document" used when the linked model name is empty.
            string model = (uiBase.LinkedModelName != string.Empty) ? $"Model: {uiBase.LinkedModelName}" : "No Document";

            string analysisType = ProjectDetails.Instance.NeighbourAnalysis ?
                "Neighbour Analysis" :
                "Proposed Scheme Analysis";

            Title = $"{"Report Preview"} | {model} | {analysisType}";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // These subscriptions are removed in Window_Unloaded. The license-check timer's
            // callback closes the dialog.
            ProjectSettingsBaseControl.ProjectSettingsChangedEvent += ProjectSettingsChange_Notified;

            uiBase.SetLicenseCheckTimer((timerSender, eventArgs) => CloseDialog());
            uiBase.EntityBll.Events.NotifyDialog += Events_NotifyDialog;
            SetSelfTestOption(ProjectDetails.Instance.NeighbourAnalysis);
        }

        private void CloseDialog()
        {
            // Queues Close on the window's dispatcher at ContextIdle, so it runs on the UI thread
            // after pending higher-priority work, whichever thread calls this.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
            {
                this.Close();
            }),
            System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Undoes the Window_Loaded subscriptions and the constructor's
                // RunCalculationFinished subscription; any exception here is ignored.
                ProjectSettingsBaseControl.ProjectSettingsChangedEvent -= ProjectSettingsChange_Notified;
                uiBase.UnSetLicenseCheckTimer();
                uiBase.EntityBll.Events.NotifyDialog -= Events_NotifyDialog;
                Events.RunCalculationFinished -= Events_RunCalculationFinished;
            }
            catch { }
        }

        private string GetKey(Regulations regulation, CalculationType calculationType)
        {
            // Builds the key for selectedCalcEntitiesDict; Regulations.BNR with
            // CalculationType.AMENITY gives "BNR,AMENITY".
            return regulation + "," + calculationType;
        }
    }
}
