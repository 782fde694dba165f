/*
 * Lets the user find unregistered Revit windows, review and filter them in a grid, and register
 * the selected ones with shared offset, factor, glazing, building and attribute settings. Windows
 * come from three sources (all elements on the "Windows" layer, a manual pick, or the preselection
 * control) and all go through DetectUnRegisteredWindows, which fills the view model the grid binds
 * to. Grid selection drives SelectedComputableEntities and model highlighting, and RegisterWindows
 * reads that collection inside one transaction. The form settings persist in a protobuf file under
 * the temp folder: it is read when the control initializes and written when it unloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MathNet.Numerics;
using BridaNex;
using SelreVel.BusinessLayer.RegisterBlls;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR.CommonForms;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.ViewModel;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WPFControls.ViewModel.WindowProperties;
using ZENVELOR.WPFControls.View.WindowProperties;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using SerializationHelper;
using static BridaNex.Helper;

namespace SelreVel.View
{
    /// <summary>
    /// Interaction logic for RegisterWindowRevit.xaml
    /// </summary>
    public partial class RegisterWindowRevit : UserControl
    {
        /// <summary>
        /// Host services used for entity lookups, building lists, parameter refresh and
        /// highlighting; set once in the constructor.
        /// </summary>
        private ZENVELORBase uiBase;
        private readonly RevitWindowRegisterBll windowRgstBll;
        private SelectEntitiesControl buildingNamesControl;
        private SelectEntitiesControl floorNamesControl;
        private SelectEntitiesControl attributeNamesControl;
        private WindowOffsetsControl windowOffsetsControl;
        private WindowFactorsControl windowFactorsControl;
        private WindowGlazingControl windowGlazingControl;
        private string stateFilePath;
        /// <summary>
        /// Persisted form settings; the property controls are built around this object and copy
        /// their values back into it in SaveState.
        /// </summary>
        private DrasaVan.DataAccessLayer.Framework.Window windowState;
        /// <summary>
        /// Per-run messages from RegisterWindows; replaced at the start of each run and cleared
        /// after they are shown.
        /// </summary>
        private List<string> errors = new List<string>();
        /// <summary>
        /// Filter choices from the last filter run, with counts updated to match the filtered rows;
        /// passed back to the filter form so it reopens with them.
        /// </summary>
        private List<FilterInfo> _selectedWindowFilters;
        private ComputableEntityViewModel detectedWindowViewModel;
        /// <summary>
        /// Snapshot of the full detected list taken on the first filter run, so each later filter
        /// starts again from every detected window rather than from the previous result;
        /// DetectUnRegisteredWindows resets it to null.
        /// </summary>
        private ObservableCollection<ComputableEntity> unfilteredComputableEntities;
        /// <summary>
        /// While false, detectedWindowGrid_SelectionChanged returns at once; RegisterWindows clears
        /// it for the length of a run.
        /// </summary>
        private bool refreshDGV = true;
        public SELLARIOProgressBarViewModel _pBar;

        /// <summary>
        /// Only stores the host and progress bar and creates the business object; the child
        /// controls are built later in UserControl_Initialized.
        /// </summary>
        public RegisterWindowRevit(ZENVELORBase _uiBase, SELLARIOProgressBarViewModel progressBar)
        {
            this.uiBase = _uiBase;
            this._pBar = progressBar;
            InitializeComponent();
            windowRgstBll = new RevitWindowRegisterBll();
        }

        #region "Control Events"

        /// <summary>
        /// Builds the child controls and the view model; Reset also calls it with null arguments to
        /// rebuild everything.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // Must run first, because the offset, factor and glazing controls below are all built
            // around windowState.
            LoadState();
            PreSelectedCtrl.UIBase = this.uiBase;
            PreSelectedCtrl.FilterType = FilterType.Window;
            PreSelectedCtrl.QueryMode = ZENVELOR.WPFControls.CtrlEnum.PreselectionMode.Unregistered;
            // The building picker lists uiBase.EntityBll.BuildingIdsSortRef, the same list
            // RegisterWindows extends with new linked-model building names.
            buildingNamesControl =
                new SelectEntitiesControl(
                    ParameterMapName.BuildingName, EntityType.Invalid, uiBase.EntityBll.BuildingIdsSortRef, "Building",
                    "Building Name", uiBase);

            // The attribute picker offers "None", which SetProperties turns into an empty
            // Description.
            attributeNamesControl = new SelectEntitiesControl(ParameterMapName.WINDOW_ATTRIBUTE, EntityType.Invalid,
                uiBase.WindowBll.WindowAttributes, "Attribute", "Attribute", uiBase, "", "None", false, null);

            grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
            grid_EntityInfoAttributeNameRow.Children.Add(attributeNamesControl);
            
            windowOffsetsControl = new WindowOffsetsControl(windowState);
            windowOffsetsControl.ChangeOffsetVisibility(Visibility.Collapsed);

            windowFactorsControl = new WindowFactorsControl(windowState);
            
            // The glass transmittance parameter map is passed to the glazing control for its
            // defaults.
            var defaultGlazing = uiBase.EntityBll.GetParameterMap(ParameterMapName.GlassTransmittance);
            windowGlazingControl = new WindowGlazingControl(windowState, defaultGlazing, uiBase);
            
            grid_Offsets.Children.Add(windowOffsetsControl);
            grid_Factors.Children.Add(windowFactorsControl);
            grid_Glazing.Children.Add(windowGlazingControl);

            // The two checkboxes take their saved values from ROLWindowType and WindowAttribute,
            // and SaveState writes them back to the same fields.
            CheckBox_IncludeGenericModelWindows.IsChecked = windowState.ROLWindowType;
            CheckBox_IncludeDesignOptionWindows.IsChecked = windowState.WindowAttribute;

            // A fresh view model on each initialization, so a Reset also empties the
            // detected-windows grid.
            detectedWindowViewModel = new ComputableEntityViewModel();
            DataContext = detectedWindowViewModel;
        }

        /// <summary>
        /// This method is used to change the height of the Detected Windows grid when the dialog is resized in
        /// RegisterWindowsUserControl code-behind
        /// </summary>
        public void ChangeGridHeight(double dialogHeight)
        {
            // Worked example: a 700 high dialog gives 700 - 190 = 510; a 500 high dialog gives
            // 310, which is raised to the 400 minimum.
            double minDGVHeight = 400;
            double buffer = 190;
            detectedWindowGrid.Height = Math.Max(minDGVHeight, dialogHeight-buffer );            
        }
        private void LoadState()
        {
            // This path matches the one SaveState writes, so settings saved at unload come back on
            // the next load.
            stateFilePath = Path.Combine(BridaNex.Helper.GetTempFolder(), @"UserInput\Register\WindowRgst.UIN");
            windowState = ProtoBufHelper.DeSerializeX<DrasaVan.DataAccessLayer.Framework.Window>(stateFilePath);
            // With no saved file (or nothing read from it), defaults are loaded and the glaze
            // multiplier starts at 1.
            if (windowState == null)
            {
                windowState = new DrasaVan.DataAccessLayer.Framework.Window();
                windowState.LoadDefaultValues();
                windowState.GlazeMulitplier = 1;
            }
            // These values are set on every load, overriding whatever the file held.
            windowState.Face = new Face(null);

            windowState.VSCDaylightHeightCenterOption = true;
            windowState.IsSecondaryGlazing = false;
            windowState.IsSeWindowCentre = false;
            
        }

        /// <summary>
        /// Connects BLL errors to the log and maintenance-factor changes in the factors view model
        /// to the glazing control; any exception here is swallowed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                windowRgstBll.Events.BLLError += OnEvents_BLLError;
                var vm = windowFactorsControl.DataContext as WindowFactorsVM;
                if (vm != null) vm.MaintenanceFactorChangeEvent += windowGlazingControl.UpdatedMaintenanceFactor;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the form first, then removes the same two handlers added in UserControl_Loaded;
        /// exceptions are ignored.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveState();
                windowRgstBll.Events.BLLError -= OnEvents_BLLError;
                var vm = windowFactorsControl.DataContext as WindowFactorsVM;
                if (vm != null) vm.MaintenanceFactorChangeEvent -=  windowGlazingControl.UpdatedMaintenanceFactor;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Each property control writes its values into windowState before the file is written,
        /// then the checkbox states are copied in.
        /// </summary>
        public void SaveState()
        {
            windowOffsetsControl?.GetDetail(windowState);
            windowFactorsControl?.GetDetail(windowState);
            windowGlazingControl?.GetDetail(windowState);
            
            // .Value assumes both checkboxes hold true or false, never an indeterminate null.
            windowState.ROLWindowType = CheckBox_IncludeGenericModelWindows.IsChecked.Value;
            windowState.WindowAttribute = CheckBox_IncludeDesignOptionWindows.IsChecked.Value;
            
            var dirPath = Path.Combine(BridaNex.Helper.GetTempFolder(), @"UserInput\Register");
            // The Register folder may not exist yet; CreateDirectory makes it (and any missing
            // parents) and does nothing if it is already there.
            Directory.CreateDirectory(dirPath);

            stateFilePath = Path.Combine(dirPath, "WindowRgst.UIN");
            ProtoBufHelper.SerializeX(windowState, stateFilePath);
        }

        public void Reset()
        {
            // Re-running initialization reloads the saved state and builds new property controls
            // and a new view model. The previous controls and their handler are taken out first.
            var oldVm = windowFactorsControl?.DataContext as WindowFactorsVM;
            // Unhooking the old factors view model first keeps the old glazing control from still
            // getting maintenance-factor updates.
            if (oldVm != null) oldVm.MaintenanceFactorChangeEvent -= windowGlazingControl.UpdatedMaintenanceFactor;
            grid_EntityInfoBuildingNameRow.Children.Remove(buildingNamesControl);
            grid_EntityInfoAttributeNameRow.Children.Remove(attributeNamesControl);
            grid_Offsets.Children.Remove(windowOffsetsControl);
            grid_Factors.Children.Remove(windowFactorsControl);
            grid_Glazing.Children.Remove(windowGlazingControl);
            // Reinitializing reloads windowState from the file, so edits made since the last
            // SaveState are dropped.
            UserControl_Initialized(null, null);
            var newVm = windowFactorsControl.DataContext as WindowFactorsVM;
            // Subscribes only when already loaded; if not, UserControl_Loaded will subscribe
            // later, and doing both would attach the handler twice.
            if (newVm != null && IsLoaded) newVm.MaintenanceFactorChangeEvent += windowGlazingControl.UpdatedMaintenanceFactor;
        }

        /// <summary>
        /// Only building-name changes are handled; any other parameter map is ignored.
        /// </summary>
        public void RefreshParameterList(ParameterMapName parameterMapName)
        {
            if (parameterMapName != ParameterMapName.BuildingName)
                return;
            buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null);
        }
        /// <summary>
        /// The click does not register directly; it passes RegisterWindows to
        /// RevitContextHandler.Raise.
        /// </summary>
        private void Button_RegisterWindows_Click(object sender, RoutedEventArgs e) => RevitContextHandler.Raise(RegisterWindows);
        /// <summary>
        /// Registers every selected detected window inside one transaction, reporting per-window
        /// errors, optionally adding labels, and adding new building names from linked models.
        /// </summary>
        private void RegisterWindows()
        {
            if (detectedWindowViewModel.SelectedComputableEntities.HasNoElement())
            {
                MessageBox.Show("Please select the Window(s) to be registered");
                return;
            }

            // Removing registered rows from the grid changes its selection, and the selection
            // handler clears and refills SelectedComputableEntities, the collection the loop below
            // enumerates.
            refreshDGV = false; //To avoid calling the grid.SelectionChanged

            var connetionClassInstance = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            try
            {
                // One template built from the form controls; each window gets its own clone, so
                // all share the same offsets, factors, glazing, building and attribute.
                var w = new DrasaVan.DataAccessLayer.Framework.Window();
                SetProperties(w);

                connetionClassInstance.StartTransaction();

                errors = new List<string>();

                var newBuildingIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var selecteditemsCount = detectedWindowViewModel.SelectedComputableEntities.Count;

                var registeredWindows = new List<DrasaVan.DataAccessLayer.Framework.Window>();
                // Names already in use; each successful registration is appended so a second
                // window with the same name in this batch is also rejected.
                var allWindowNames = uiBase.WindowBll.GetNamesBy("-1", "-1", "-1");

                foreach (var item in detectedWindowViewModel.SelectedComputableEntities)
                {
                    var selectedwindow = item as DrasaVan.DataAccessLayer.Framework.Window;
                    if (selectedwindow == null) continue;

                    // Windows with a character the entity layer rejects are reported and skipped
                    // before anything is cloned.
                    if (uiBase.EntityBll.HasInvalidLayerChars(selectedwindow.UniqueId, out char invalidChar))
                    {
                        errors.Add($"{selectedwindow.UniqueId} has an invalid character: \"{invalidChar}\"");
                        continue;
                    }

                    var win = w.CloneObject();

                    win.Id = selectedwindow.Id;
                    win.Name = selectedwindow.Name;
                    win.FloorName = selectedwindow.FloorName;

                    win.IsFromLinkedModel = selectedwindow.IsFromLinkedModel;
                    win.LinkedModelId = selectedwindow.LinkedModelId;
                    win.LinkedModelName = selectedwindow.LinkedModelName;
                    win.DesignOptionName = selectedwindow.DesignOptionName;
                    // A linked window keeps its own building name when it has one, otherwise the
                    // form's building; either way the name is collected as new when it is not in
                    // the building list (case-insensitive) and not already collected.
                    if (selectedwindow.IsFromLinkedModel)
                    {
                        if (!string.IsNullOrWhiteSpace(selectedwindow.BuildingName))
                            win.BuildingName = selectedwindow.BuildingName;

                        if (!newBuildingIds.Contains(win.BuildingName) &&
                            !uiBase.EntityBll.BuildingIdsSortRef.Contains(win.BuildingName,
                                StringComparer.OrdinalIgnoreCase))
                            newBuildingIds.Add(win.BuildingName);
                    }
                    //set windowattribute to true in the window detection function if you want to make the window name unique
                    if (!selectedwindow.WindowAttribute && allWindowNames.Contains(win.UniqueId))
                    {
                        var msg = "Window name " + win.UniqueId + " is already in use. Please try another combination";
                        errors.Add(msg);
                        Helper.Logger.Log(msg);
                    }
                    else if (windowRgstBll.Add(win, false, connetionClassInstance))
                    {
                        registeredWindows.Add(win);
                        allWindowNames.Add(win.UniqueId);
                        detectedWindowViewModel.ComputableEntities.Remove(item);
                        unfilteredComputableEntities?.Remove(item);
                    }
                }
                // All per-window errors from this run go into one message box and the log, then
                // the list is cleared.
                if (errors.HasElement())
                {
                    var errorwindownames = string.Join(Environment.NewLine, errors.ToArray());
                    MessageBox.Show(errorwindownames);
                    Helper.Logger.Log(errorwindownames);
                    errors.Clear();
                }

                if (RegisterSettings.Instance.AddLabels && registeredWindows.Count > 0)
                {
                    bool addLabels = true;
                    // Above 50 windows the user is asked first; the "Yes" button is labelled
                    // "Skip", so a true result means no labels. Example: 51 windows ask, 50 do
                    // not.
                    if (registeredWindows.Count > 50)
                    {
                        string details = "It can take really long to add labels.\n";
                        details += "They can be added quicker from label dialog later.";
                        addLabels = !SELLARIOMessageBox.ShowYesNo(
                            $"Add Labels for {registeredWindows.Count} registered windows?",
                            details, yesText: "Skip", noText: "Add Anyway");
                    }

                    if (addLabels)
                    {
                        // Labels are added through the same connection, so they belong to the
                        // transaction committed below.
                        new TextBll().AddWindowLabel(registeredWindows, false, connetionClassInstance);
                    }
                }

                if (newBuildingIds.HasElement())
                {
                    // New building names are sorted with PadNumbers and appended, then the host
                    // list, this control's picker and other SelectEntitiesControl listeners are
                    // refreshed.
                    var newnames = newBuildingIds.OrderBy(n => n.PadNumbers()).ToArray();
                    uiBase.EntityBll.BuildingIdsSortRef.AddRange(newnames);
                    uiBase.UpdateParameterList(ParameterMapName.BuildingName, uiBase.EntityBll.BuildingIdsSortRef);
                    RefreshParameterList(ParameterMapName.BuildingName);
                    SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Invalid,
                        ParameterMapName.BuildingName);
                }

                // Commit happens only after registration, labelling and building updates all
                // finish; an exception before this point skips it and goes to the catch.
                connetionClassInstance.CommitTransaction();

                // The total includes selected items that were skipped as non-windows or for
                // invalid characters. Example: 10 selected, 8 registered gives "8 of 10" plus the
                // log hint.
                var msg2 = $"{registeredWindows.Count} of {selecteditemsCount} Window(s) registered successfully";
                if (registeredWindows.Count < selecteditemsCount)
                {
                    msg2 += "\nPlease check log file for detail.";
                }

                MessageBox.Show(msg2);
                
                uiBase.LoadParametersList(true);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; no message box is shown for them.
                Helper.Logger.Log(ex);
            }
            finally
            {
                // The flag is restored and the selection handler is run by hand so the selected
                // list and highlighting match the grid after rows were removed.
                refreshDGV = true;
                detectedWindowGrid_SelectionChanged(null, null);
                connetionClassInstance?.Dispose(true);
            }

        }

        /// <summary>
        /// Keeps the offsets and factors expanders mutually exclusive: opening one collapses the
        /// other; expanders not in the list are left alone.
        /// </summary>
        private void properties_Grid_Expander_Expanded(object sender, RoutedEventArgs e)
        {
            var expanders = new List<Expander> { grid_OffsetsExpander, grid_FactorsExpander };
            var currentExpander = sender as Expander;
            if (currentExpander == null) return;

            foreach (var expander in expanders)
            {
                if (expander == null || expander.Name == currentExpander.Name) continue;
                expander.IsExpanded = false;
            }
        }
        /// <summary>
        /// Detects every element on the "Windows" layer; errors are shown in a message box.
        /// </summary>
        private void Button_DetectAllWindows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var windowIds = uiBase.EntityBll.GetEntitiesByLayer("Windows");

                DetectUnRegisteredWindows(windowIds);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Detect Rooms Error");
            }
        }

        private void Button_SelectWindowsManually_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus goes to the main window handle before the pick command is started.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                var windowIds = uiBase.EntityBll.GetEntitiesFromCommand("Select Windows to Register", FilterType.Window);
                
                DetectUnRegisteredWindows(windowIds);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Selection Error");
            }
        }

        /// <summary>
        /// Turns element IDs into the grid's list of candidate windows, applying the checkbox
        /// exclusions, sorting and grouping, and dropping duplicates by building, floor and name.
        /// </summary>
        private void DetectUnRegisteredWindows(ID[] windowIds)
        {
            // Filters, the unfiltered snapshot and the grid source are cleared first, so an empty
            // or null input leaves an empty grid.
            _selectedWindowFilters = null;
            unfilteredComputableEntities = null;
            detectedWindowViewModel.ComputableEntities = null;
            if (windowIds.HasNoElement())
                return;

            var removedNames = new List<string>();
            var uniqueNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var ignoredItems = 0;
            var addModelLinkWindow = CheckBox_IncludeGenericModelWindows.IsChecked.Value;
            var addDesignOptionWindow = CheckBox_IncludeDesignOptionWindows.IsChecked.Value;
            var linkedWindows = new List<DrasaVan.DataAccessLayer.Framework.Window>();

            foreach (var windowId in windowIds)
            {
                if (windowId == null) continue;
                var windowObject = windowId.NativeObject as DrasaVan.DataAccessLayer.Framework.Window;
                if (windowObject == null) continue;
                // Unchecked boxes exclude windows described as "Generic Model" or belonging to a
                // design option other than "Main Model".
                if (!addModelLinkWindow && windowObject.Description == "Generic Model")
                    continue;
                if (!addDesignOptionWindow && windowObject.DesignOptionName != "Main Model")
                    continue;

                windowObject.Id = windowId;

                // Host-model windows with no building name are grouped under "Current"; linked
                // windows keep theirs, even when empty.
                if (!windowObject.IsFromLinkedModel && string.IsNullOrWhiteSpace(windowObject.BuildingName))
                    windowObject.BuildingName = "Current";

                linkedWindows.Add(windowObject);
            }

            uiBase.WindowBll.Sort(linkedWindows);

            var detectedItems = new ObservableCollection<ComputableEntity>();

            // Windows are grouped by lower-cased building name, ordered by PadNumbers, then
            // grouped by design option and floor.
            foreach (var group1 in linkedWindows.GroupBy(w => w.BuildingName.ToLower())
                                         .OrderBy(kvp => kvp.Key.PadNumbers()))
            {
                // An empty building key can only come from linked windows here; the group is
                // logged with its distinct linked model IDs, a warning is shown, and none of its
                // windows are listed.
                if (string.IsNullOrEmpty(group1.Key))
                {
                    var missingIds = group1.ToList().Select(w=>w.LinkedModelId).Distinct().ToList();
                    var details = $"{missingIds.Count} linked models have no Mark defined.\n";
                    details += "Please check the log file for the element ids\n";
                    details += "Please set them in Revit and try again";
                    Helper.Logger.Log("Element Ids of the linked models without Mark\n" + string.Join(",", missingIds));
                    SELLARIOMessageBox.ShowWarning("Linked Model Mark Empty", details);
                    continue;
                }
                foreach (var group2 in group1.GroupBy(w=>w.DesignOptionName.ToLower()))
                foreach (var group3 in group2.GroupBy(w => w.FloorName.ToLower()))
                {
                    // Within a floor, windows are ordered by their PadNumbers form of the name,
                    // while the original name is kept as the key.
                    var sorteditems = group3.ToList().Select(w=> new
                                                { key = w.Name.PadNumbers(), value = w })
                                            .OrderBy(p => p.key).Select(p=> new KeyValuePair<string, DrasaVan.DataAccessLayer.Framework.Window>(p.value.Name, p.value));
                    if (sorteditems.Count() <= 0) 
                        continue;

                    foreach (var item in sorteditems)
                    {
                        var windowName = item.Key;
                        var window = item.Value;

                        // A design option other than "Main Model" is appended to the name, so the
                        // same mark in two options does not count as a duplicate.
                        if (!string.IsNullOrWhiteSpace(window.DesignOptionName) && window.DesignOptionName != "Main Model")
                        {
                            windowName += " " + window.DesignOptionName;
                        }
                        // The counter is shared across all groups. Example: the first such window
                        // named "A" becomes "A1", the next named "B" becomes "B2".
                        if (window.WindowAttribute)
                            windowName = $"{windowName}{++ignoredItems}";

                        // The set compares case-insensitively, so keys that differ only in case
                        // count as duplicates; the later window is dropped and logged.
                        var uniqueKey = window.BuildingName + "_" + window.FloorName + "_" + windowName;

                        if (uniqueNames.Contains(uniqueKey))
                        {
                            linkedWindows.Remove(window);
                            removedNames.Add(window.FloorName + "_" + windowName);
                            continue;
                        }

                        uniqueNames.Add(uniqueKey);
                        detectedItems.Add(window);
                    }
                }
            }

            // The first column is shown only if some window is outside the "Current" building, the
            // fourth only if some window is outside "Main Model".
            detectedWindowGrid.Columns[0].Visibility = detectedItems.Any(w => w.BuildingName != "Current") ? Visibility.Visible : Visibility.Collapsed;
            detectedWindowGrid.Columns[3].Visibility = detectedItems.Any(w => w.DesignOptionName !="Main Model") ? Visibility.Visible : Visibility.Collapsed;
            detectedWindowViewModel.ComputableEntities = detectedItems;
            // Selecting all rows runs the selection handler, which fills
            // SelectedComputableEntities and highlights the windows.
            detectedWindowGrid.SelectAll();

            if (removedNames.HasElement())
            {
                _pBar.UpdateStatusBarLabel($"Ignored {removedNames.Count} Windows due to duplicate mark. See log file for detail.");
                Helper.Logger.Log($"{removedNames.Count} Windows cannot be registered because it has a duplicate name (mark).");
                Helper.Logger.Log(string.Join(",", removedNames.ToArray()));
            }
        }

        /// <summary>
        /// Rebuilds SelectedComputableEntities from the grid's selected rows and highlights those
        /// windows in the model after clearing the previous highlight.
        /// </summary>
        private void detectedWindowGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (!refreshDGV) return; //To avoid calling the grid.SelectionChanged

            uiBase.EntityBll.UnHighLight();

            var entityIds = new List<ID>();
            detectedWindowViewModel.SelectedComputableEntities.Clear();
            foreach (var item in detectedWindowGrid.SelectedItems)
            {
                var window = item as DrasaVan.DataAccessLayer.Framework.Window;
                if (window == null) continue;

                detectedWindowViewModel.SelectedComputableEntities.Add(window);
                entityIds.Add(window.Id);
            }
           
            // The view model is notified after the list is rebuilt; highlighting is skipped when
            // nothing is selected.
            detectedWindowViewModel.ComputableEntitiesChanged();

            if (entityIds.HasNoElement()) return;
            uiBase.EntityBll.HighLight(entityIds.ToArray());
        }

        /// <summary>
        /// Builds the five filter categories from the given entities; FilterWindows finds them
        /// again by these exact category strings.
        /// </summary>
        private List<FilterInfo> BindWindowFilters(List<ComputableEntity> entities)
        {
            var contextSourceFilterInfo = new FilterInfo(1, "Host Model");
            var floorFilterInfo = new FilterInfo(2, "Floor");
            var windowCategoryFilterInfo = new FilterInfo(3, "Window Category");
            var designOptionFilterInfo = new FilterInfo(4, "Design Option");
            var phaseFilterInfo = new FilterInfo(5, "Phase");


            foreach (var entity in entities)
            {
                contextSourceFilterInfo.AddFilterItem(entity.LinkedModelName);
                floorFilterInfo.AddFilterItem(entity.FloorName);
                windowCategoryFilterInfo.AddFilterItem(entity.Description);
                designOptionFilterInfo.AddFilterItem(entity.DesignOptionName);
                // The "Phase" category is filled from FamilyName.
                phaseFilterInfo.AddFilterItem(entity.FamilyName);
            }

            var filterInfos = new List<FilterInfo>
                {
                    contextSourceFilterInfo,
                    floorFilterInfo,
                    windowCategoryFilterInfo,
                    designOptionFilterInfo,
                    phaseFilterInfo
                };

            return filterInfos;
        }

        /// <summary>
        /// Opens the filter form on the rows currently in the grid, passing the last selections so
        /// they come back pre-set; the form calls FilterWindows through InvokeFilter.
        /// </summary>
        private void Button_FilterWindows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (detectedWindowViewModel.ComputableEntities.HasNoElement())
                {
                    MessageBox.Show(@"Please detect Windows to register first.", @"No Windows");
                    return;
                }

                var tempWindowFilters = BindWindowFilters(detectedWindowViewModel.ComputableEntities.ToList());

                var selectedFilters = _selectedWindowFilters;

                var filtersForm = new Filters(tempWindowFilters, EntityType.Invalid, selectedFilters)
                {
                    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
                };
                filtersForm.InvokeFilter += FilterWindows;
                // Show is non-modal, so this handler returns while the form stays open.
                filtersForm.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Filter Error");
            }
        }

        /// <summary>
        /// Applies the chosen filter values to the full detected list, refreshes the counts kept
        /// for the form, and replaces the grid rows only when action is "filterEntities".
        /// </summary>
        private void FilterWindows(List<FilterInfo> selectedFilters, string action)
        {
            var modelSourceFilterInfo = selectedFilters.Where(fi => fi.Category == "Host Model").FirstOrDefault();
            var floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();
            var windowCategoryFilterInfo = selectedFilters.Where(fi => fi.Category == "Window Category").FirstOrDefault();
            var designOptionFilterInfo = selectedFilters.Where(fi => fi.Category == "Design Option").FirstOrDefault();
            var phaseFilterInfo = selectedFilters.Where(fi => fi.Category == "Phase").FirstOrDefault();
            
            var linkedDoors = new List<DrasaVan.DataAccessLayer.Framework.Window>();

            // The first filter run snapshots the current grid list; later runs reuse it so a wider
            // filter can bring rows back.
            if (unfilteredComputableEntities == null)
            {
                unfilteredComputableEntities = detectedWindowViewModel.ComputableEntities;
            }
            if (unfilteredComputableEntities != null)
            {
                // A window stays when, for each of the five categories, the filter is not applied
                // or the window's value is among the chosen names.
                linkedDoors = unfilteredComputableEntities.ToList().Cast<DrasaVan.DataAccessLayer.Framework.Window>().ToList().Where(
                        x => 
                        (modelSourceFilterInfo.FilterNotApplied || modelSourceFilterInfo.FilteredItemNames.Contains(x.LinkedModelName))
                        && (floorFilterInfo.FilterNotApplied || floorFilterInfo.FilteredItemNames.Contains(x.FloorName))
                        && (windowCategoryFilterInfo.FilterNotApplied || windowCategoryFilterInfo.FilteredItemNames.Contains(x.Description))
                        && (designOptionFilterInfo.FilterNotApplied || designOptionFilterInfo.FilteredItemNames.Contains(x.DesignOptionName))
                        && (phaseFilterInfo.FilterNotApplied || phaseFilterInfo.FilteredItemNames.Contains(x.FamilyName))
                        ).ToList();
            }

            var oldcount = detectedWindowViewModel.ComputableEntities.Count;
            var newcount = linkedDoors.Count;

            var tmpComputableEntities = linkedDoors.ToList().Cast<ComputableEntity>().ToList();
            var tempWindowFilters = BindWindowFilters(tmpComputableEntities);
            // Counts in the chosen filters are replaced with counts from the filtered rows and
            // kept for the next time the form opens.
            _selectedWindowFilters = UpdateFilterItemCounts(tempWindowFilters, selectedFilters);

            if (action == "filterEntities")
            {
                var windowIdsObCollection = new ObservableCollection<ComputableEntity>();
                foreach (var item in tmpComputableEntities)
                {
                    windowIdsObCollection.Add(item);
                }
                detectedWindowViewModel.ComputableEntities = windowIdsObCollection;
                // The new rows are all selected, which updates the selected list and highlighting
                // through the selection handler.
                detectedWindowGrid.SelectAll();
            }
        }

        /// <summary>
        /// For each selected category, each item's Count is set to the matching item's count in the
        /// freshly built filters, or 0 when the name is absent. Example: "Floor L1" showed 10, only
        /// 3 L1 windows survive, so it now shows 3.
        /// </summary>
        private List<FilterInfo> UpdateFilterItemCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
        {
            if (selectedFilters != null && tempfilter != null)
            {
                foreach (var item in selectedFilters)
                {
                    var tempListToUpdate = tempfilter.Where(x => x.Category == item.Category).Select(x => x.FilterItems).FirstOrDefault();
                    foreach (var subitem in item.FilterItems) subitem.Count = tempListToUpdate.Where(x => x.Name == subitem.Name).Select(x => x.Count).FirstOrDefault();
                }
            }
            // Returns the same selectedFilters object, changed in place, or null when none were
            // given.
            return selectedFilters;
        }

        #endregion

        /// <summary>
        /// Fills the registration template from the form: building and attribute from the pickers,
        /// then each property control's values through GetDetail.
        /// </summary>
        private void SetProperties(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            win.BuildingName = buildingNamesControl.CurrentName;
            // The "None" choice becomes an empty Description.
            win.Description = attributeNamesControl.CurrentName == "None" ? "" : attributeNamesControl.CurrentName;
            windowOffsetsControl?.GetDetail(win);
            windowFactorsControl?.GetDetail(win);
            windowGlazingControl?.GetDetail(win);
        }

        /// <summary>
        /// Processes the selected windows in Revit and displays relevant information in a grid 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreSelect_EntityRecived(object sender, EventArgs e)
        {
            try
            {
                var args = e as SELLARIOEventArgs;
                // A non-empty ID array is detected as usual; the status count is the number of IDs
                // received, not the number left after detection filtering.
                if (args?.Data is ID[] windowIds && windowIds.HasElement())
                {
                    DetectUnRegisteredWindows(windowIds);
                    var count = windowIds.Count();
                    _pBar.UpdateStatusBarLabel( count > 1 ? $"{count} windows detected." : "1 window detected.");
                }
                else
                {
                    // With no IDs the grid and saved filters are cleared; the unfiltered snapshot
                    // is left as it was.
                    _selectedWindowFilters = null;
                    detectedWindowViewModel.ComputableEntities = null;
                    _pBar.UpdateStatusBarLabel($"No window detected.");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred while processing the selected windows.", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// BLL errors are only logged, with message and details; nothing is shown to the user.
        /// </summary>
        private void OnEvents_BLLError(object sender, ErrorInfoArgs args)
        {
            Helper.Logger.Log("\nError: {0}\nDetails: {1}\n", args.ErrorMessage, args.Details);
        }
    }
}
