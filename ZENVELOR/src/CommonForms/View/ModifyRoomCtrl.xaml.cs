/*
 * Drives a WPF panel for querying, inspecting, editing, filtering, grouping and unregistering
 * rooms and their attached windows. Rooms come into tmpRooms from a query, a command-line pick or
 * a preselection event. ShowRooms then loads their windows, sorts them and binds them to roomGrid
 * through filteredRooms, which the Filters dialog can narrow. Selecting rows fills the building,
 * floor, name, attribute, property type and room type selectors and the working-plane and ADF
 * controls from the first room, marks differing values as *VARIES*, and highlights the rooms and
 * windows in the host. UpdateRooms writes edits back, and persisted changes go through
 * ModifyRoomVM, whose events call back into this control to refresh names and the grid.
 */
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using ParameterMapName = BridaNex.Helper.ParameterMapName;
using EntityType = BridaNex.Helper.EntityType;
using Logger = BridaNex.Helper.Logger;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using ZENVELOR.Info;
using ZENVELOR.WPFControls.CtrlEnum;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml.Linq;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for ModifyRoomCtrl.xaml
    /// </summary>
    public partial class ModifyRoomCtrl : UserControl
    {
        /// <summary>
        /// Host entry point whose RoomBll, EntityBll and WindowBll supply the query, pick, sort,
        /// highlight and refocus calls made here.
        /// </summary>
        private ZENVELORBase uiBase;
        /// <summary>
        /// Saved room input read by LoadState. Its PropertyType and RoomType seed the two key-value
        /// selectors, and it backs the working-plane and ADF controls, so it must be loaded before
        /// those controls are built.
        /// </summary>
        private Room roomState;
        private ModifyRoomVM modifyRoomVM;
        /// <summary>
        /// True when the renumber menu is visible; only then does BindFilters add the "Is Changed?"
        /// category.
        /// </summary>
        private bool addChangedRoomFilter;

        /// <summary>
        /// Rows currently bound to roomGrid. After a first load it is the very same list object as
        /// tmpRooms; FilterData replaces it with a new, narrowed list.
        /// </summary>
        private List<Room> filteredRooms = new List<Room>();
        /// <summary>
        /// When false, RoomGrid_SelectionChanged returns at once. ShowRooms clears it for
        /// multi-room loads, and callers set it back before SelectAll so highlighting runs once for
        /// the final selection.
        /// </summary>
        private bool refreshDGV = true;
        /// <summary>
        /// Filter choices from the last Filters dialog, with counts refreshed by SetTempFilter. It
        /// is null after a fresh load, so the dialog then opens unfiltered.
        /// </summary>
        private List<FilterInfo> _selectedRoomFilters = null;

        SelectEntitiesControl buildingNamesControl;
        SelectEntitiesControl floorNamesControl;
        SelectEntitiesControl entityNamesControl;
        SelectKVPsControl propertyTypesControl;
        SelectKVPsControl roomTypesControl;
        SelectEntitiesControl attributeNamesControl;
        RoomWorkingPlaneControl roomWorkingPlaneControl;
        RoomADFTaldetecControl roomADFTaldetecControl;
        protected DrasaVan.DataAccessLayer.IConnectionDal conn;
        public SELLARIOProgressBarViewModel _pBar;//status bar


        /// <summary>
        /// Wires three view-model events before InitializeComponent. A room list change prunes the
        /// grid, a name change reloads one selector, and a room-window change reruns the selection
        /// handler. It also creates a data-access instance from the factory under the name
        /// "Transaction".
        /// </summary>
        public ModifyRoomCtrl(ZENVELORBase uiBase, ModifyRoomVM modifyRoomVM, SELLARIOProgressBarViewModel progressBar)
        {
            this.uiBase = uiBase;
            _pBar = progressBar;
            this.modifyRoomVM = modifyRoomVM;
            this.modifyRoomVM.RoomListChanged += RefreshRoomDataGrid;
            this.modifyRoomVM.RoomNamesChanged += RefreshRoomNames;
            this.modifyRoomVM.RoomWindowListChanged += RoomGrid_SelectionChanged;
            InitializeComponent();
            conn = DrasaVan.DataAccessLayer.DataLayerFactory.CreateDalInstance("Transaction") as DrasaVan.DataAccessLayer.IConnectionDal;
        }

        /// <summary>
        /// Full result of the latest query, pick or preselection. FilterData always narrows this
        /// list, not filteredRooms, so clearing a filter can bring back rows it hid.
        /// </summary>
        protected List<Room> tmpRooms = new List<Room>();
        protected List<Window> tmpWindows = new List<Window>();

        /// <summary>
        /// Builds the form once the XAML is in place. Control visibilities come from the view model
        /// by control name, and two flags are derived from them. LoadState must run before the
        /// selectors and detail controls are created, because they read roomState.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            //Attach the selection button to the external UIbase
            PreSelectedCtrl.UIBase = this.uiBase;
            PreSelectedCtrl.FilterType = DrasaVan.DataAccessLayer.FilterType.Room;
            PreSelectedCtrl.QueryMode = PreselectionMode.Registered;

            Menu_Renumber.Visibility = this.modifyRoomVM.GetControlVisibility("Menu_Renumber");
            Menu_CopyPasteLink.Visibility = this.modifyRoomVM.GetControlVisibility("Menu_CopyPasteLink");
            Menu_RoomInfo.Visibility = this.modifyRoomVM.GetControlVisibility("Menu_RoomInfo");
            Button_FixRoomWindowLink.Visibility = this.modifyRoomVM.GetControlVisibility("Button_FixRoomWindowLink");
            OverrideFloorNamePanel.Visibility = this.modifyRoomVM.GetControlVisibility("OverrideFloorNamePanel");
            OverrideRoomWindowsPanel.Visibility = this.modifyRoomVM.GetControlVisibility("OverrideRoomWindowsPanel");
            DesignOptionMenu.Visibility = this.modifyRoomVM.GetControlVisibility("DesignOptionMenu");
            DesignOptionPanel.Visibility = this.modifyRoomVM.GetControlVisibility("DesignOptionPanel");
            PreSelectedCtrl.Visibility = this.modifyRoomVM.GetControlVisibility("PreSelectedCtrl");

            addChangedRoomFilter = Menu_Renumber.Visibility == Visibility.Visible;

            // Attach and Detach start enabled only when the override panel is hidden. When it is
            // shown, checkBox_OverrideRoomWindows_Checked and PopulateAndHighlight decide instead.
            Button_Attach.IsEnabled = Button_Detach.IsEnabled = OverrideRoomWindowsPanel.Visibility == Visibility.Collapsed;

            LoadState();

            this.buildingNamesControl = new SelectEntitiesControl(ParameterMapName.Building, EntityType.Room, uiBase.EntityBll.BuildingIdsSortRef, "Building", "Building Name", uiBase, "", "All Buildings", true);

            this.floorNamesControl = new SelectEntitiesControl(ParameterMapName.Floor, EntityType.Room, uiBase.EntityBll.FloorIdsSortRef, "Floor", "Floor Name", uiBase, "", "All Floors");

            this.entityNamesControl = new SelectEntitiesControl(ParameterMapName.Ref, EntityType.Room, uiBase.RoomBll.RoomIdsSortRef, "Ref", "Entity Name", uiBase, "", "All Rooms");
            this.attributeNamesControl = new SelectEntitiesControl(ParameterMapName.Attribute, EntityType.Room, uiBase.RoomBll.RoomAttributes, "Attribute", "Attribute", uiBase, "", "None");
            this.propertyTypesControl = new SelectKVPsControl(ParameterMapName.PropType, ProjectDetails.Instance.ROLPassValues, "Property Type", "Property Type", modifyRoomVM.propertyTypeValueColumnText, uiBase, roomState.PropertyType, false, true, 100);
            this.roomTypesControl = new SelectKVPsControl(ParameterMapName.RoomType, uiBase.RoomBll.RoomTypeIdsSortRef, "Room Type", "Room Type", "Required Adf (TALDETEC)", uiBase, roomState.RoomType, false, true, 1);

            grid_EntityInfoBuildingNameRow.Children.Add(this.buildingNamesControl);
            grid_EntityInfoFloorNameRow.Children.Add(this.floorNamesControl);
            grid_EntityInfoRoomNameRow.Children.Add(this.entityNamesControl);
            grid_EntityInfoPropertyTypeRow.Children.Add(this.propertyTypesControl);
            grid_EntityInfoRoomTypeRow.Children.Add(this.roomTypesControl);
            grid_EntityInfoAttributeNameRow.Children.Add(this.attributeNamesControl);
            // A WPF element can have only one parent panel, so the assign-units button is removed
            // from the query panel before it is placed in the attribute row.
            this.queryPanel.Children.Remove(this.Button_AssignUnits);
            this.Button_AssignUnits.Visibility = Visibility.Visible;
            grid_EntityInfoAttributeNameRow.Children.Add(this.Button_AssignUnits);

            this.roomWorkingPlaneControl = new RoomWorkingPlaneControl(roomState);
            expander_workingPlane.Content = this.roomWorkingPlaneControl;

            this.roomADFTaldetecControl = new RoomADFTaldetecControl(roomState);
            expander_adf.Content = this.roomADFTaldetecControl;

            // Closing either the building or the floor drop-down narrows the room-name list to
            // rooms in the chosen building and floor.
            buildingNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);
            floorNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);
        }

        /// <summary>
        /// Gives the room grid whatever height the dialog leaves after the reserved space, but
        /// never less than 300. Example: 900 and 500 give 400; 700 and 500 give 300.
        /// </summary>
        public void ChangeGridHeight(double dialogHeight, double reservedHeight)
        {
            double minHeight = 300;
            this.roomGrid.Height = Math.Max(minHeight, dialogHeight - reservedHeight);
        }

        /// <summary>
        /// Clears the status line and subscribes to the selector changes. Unloaded removes the same
        /// handlers, so each load keeps just one subscription of each.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ModifyDialogBase.StatusMessageChangedEvent?.Invoke(sender, string.Empty);
            roomTypesControl?.SubscribeToCurrentItemChanged(RoomTypeChanged);
            propertyTypesControl?.SubscribeToCurrentItemChanged(PropertyTypeChanged);
        }

        /// <summary>
        /// When the child windows form UnLoad event is fired unsubscribe from all the events
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            roomTypesControl?.UnSubscribeToCurrentItemChanged(RoomTypeChanged);
            propertyTypesControl?.UnSubscribeToCurrentItemChanged(PropertyTypeChanged);
        }

        /// <summary>
        /// Reads the saved room input from RoomRgst.UIN under the temp folder's UserInput\Register
        /// path. When nothing comes back, a new Room with default values is used. In both cases the
        /// Face is replaced with a new Face(null), so no geometry from the saved state carries
        /// over.
        /// </summary>
        private void LoadState()
        {
            string file = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register", "RoomRgst.UIN");
            roomState = SerializationHelper.ProtoBufHelper.DeSerializeX<Room>(file);

            if (roomState == null)
            {
                roomState = new Room();

                roomState.LoadDefaultValues();
            }
            roomState.Face = new Face(null);
        }

        /// <summary>
        /// Rebuilds the room-name selector from rooms that match the chosen building and floor; an
        /// "All" entry becomes "-1" before the call. Only the text after the last underscore is
        /// kept, and names are deduplicated case-insensitively and sorted alphanumerically.
        /// Example: "B1_L2_101" and "B2_L2_101" both yield a single "101". If no names remain, the
        /// selector is left as it was.
        /// </summary>
        private void BuildingOrFloorNameChanged(object sender, EventArgs args)
        {
            string building = buildingNamesControl.CurrentName;
            string floor = floorNamesControl.CurrentName;

            if (UIHelper.EntriesForAll.Contains(building)) building = "-1";
            if (UIHelper.EntriesForAll.Contains(floor)) floor = "-1";

            var namesList = uiBase.RoomBll.GetNamesBy(building, floor, "-1");

            //Room names do not have floorname attached to it therefore in order to safely extract room name operation has been
            //slitted

            HashSet<string> setOfRoomNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string name in namesList)
            {
                try
                {
                    string s = name.Split('_').Last();

                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        setOfRoomNames.Add(s);
                    }
                }
                catch { }
            }
            if (setOfRoomNames.Count > 0)
            {
                List<string> sortedList = setOfRoomNames.SortByAlphaNumericRule();

                entityNamesControl.UpdateEntries(sortedList, uiBase.RoomBll.RoomIdsSortRef, "All Rooms");
            }
        }

        /// <summary>
        /// Handler for the view model's RoomNamesChanged event; it forwards the changed parameter
        /// to RefreshParameterList.
        /// </summary>
        private void RefreshRoomNames(object sender, ParameterMapName parameterMapName)
        {
            RefreshParameterList(parameterMapName);
        }

        /// <summary>
        /// This function for Refresh if the command was Run externally
        /// by the UIs
        /// </summary>
        public void RefreshParameterList(ParameterMapName parameterMapName)
        {
            // Reloads just the selector for the given parameter from its current source list; any
            // other parameter does nothing.
            switch (parameterMapName)
            {
                case ParameterMapName.Building:
                    buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null, "All Buildings");
                    break;
                case ParameterMapName.Floor:
                    floorNamesControl.UpdateEntries(uiBase.EntityBll.FloorIdsSortRef, null, "All Floors");
                    break;
                case ParameterMapName.Ref:
                    entityNamesControl.UpdateEntries(uiBase.RoomBll.RoomIdsSortRef, null, "All Rooms");
                    break;
                case ParameterMapName.RoomType:
                    roomTypesControl.UpdateEntries(uiBase.RoomBll.RoomTypeIdsSortRef);
                    break;
                case ParameterMapName.Attribute:
                    attributeNamesControl.UpdateEntries(uiBase.RoomBll.RoomAttributes, null, "None");
                    break;
                case ParameterMapName.PropType:
                    propertyTypesControl.UpdateEntries(ProjectDetails.Instance.ROLPassValues);
                    break;
            }
        }

        /// <summary>
        /// Loads every room by passing "-1" for building, floor and room, shows them, then selects
        /// all rows. The host UI is disabled during the query and re-enabled in finally, even when
        /// the query fails.
        /// </summary>
        private void Button_QueryAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
                roomGrid.ItemsSource = null;
                this.tmpRooms = uiBase.RoomBll.GetBy("-1", "-1", "-1");
                ShowRooms();
                UpdateSelectedRowCount();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Query All", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(sender, string.Empty);
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
            }
            // Re-enabling refreshDGV before SelectAll lets the resulting selection change
            // highlight all loaded rows once.
            this.refreshDGV = true;
            this.roomGrid.SelectAll();
        }

        /// <summary>
        /// Does nothing when tmpRooms has no element. Otherwise it fills each room's windows and
        /// sorts the rooms in place before binding. It leaves refreshDGV false when more than one
        /// room was loaded; callers reset it.
        /// </summary>
        private void ShowRooms()
        {
            if (this.tmpRooms.HasElement())
            {
                if (this.tmpRooms.Count > 1)
                    this.refreshDGV = false;

                uiBase.RoomBll.GetWindows(this.tmpRooms);
                uiBase.RoomBll.Sort(this.tmpRooms);
                BindEntitiesToDGV(isFirstLoad: true);
            }
        }

        /// <summary>
        /// Clearing ItemsSource first forces the grid to rebind. On a first load, any earlier
        /// filter selection is dropped, filteredRooms is pointed at tmpRooms and the filter
        /// categories are rebuilt. Otherwise the list produced by FilterData is bound as it is.
        /// </summary>
        private void BindEntitiesToDGV(bool isFirstLoad = true)
        {
            roomGrid.ItemsSource = null;

            if (isFirstLoad)
            {
                _selectedRoomFilters = null;
                filteredRooms = tmpRooms;
                BindFilters(tmpRooms.ToComputableEntity());
            }            
            roomGrid.ItemsSource = filteredRooms;
        }

        /// <summary>
        /// Collects the windows of every selected room that has any and hands rooms and windows to
        /// PopulateAndHighlight, then refreshes the selected count. It also runs on the view
        /// model's RoomWindowListChanged event and after FixRoomWindowLink. Errors are shown in a
        /// message box.
        /// </summary>
        private void RoomGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (!refreshDGV) return;
            try
            {
                List<Room> aRooms = roomGrid.SelectedItems.Cast<Room>().ToList();

                List<Window> aWindows = new List<Window>();
                foreach (Room room in aRooms)
                {
                    if (room.Windows.HasElement())
                    {
                        aWindows.AddRange(room.Windows);
                    }
                }

                PopulateAndHighlight(aRooms, aWindows);
                UpdateSelectedRowCount();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Queries rooms by the three selector values, with each "All" entry becoming "-1". It then
        /// selects every row with refreshDGV restored, so highlighting happens once.
        /// </summary>
        private void Button_Query_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
                roomGrid.ItemsSource = null;
                string building = UIHelper.EntriesForAll.Contains(buildingNamesControl.CurrentName) ? "-1" : buildingNamesControl.CurrentName;
                string floor = UIHelper.EntriesForAll.Contains(floorNamesControl.CurrentName) ? "-1" : floorNamesControl.CurrentName;
                string room = UIHelper.EntriesForAll.Contains(entityNamesControl.CurrentName) ? "-1" : entityNamesControl.CurrentName;
                this.tmpRooms = uiBase.RoomBll.GetBy(building, floor, room);
                ShowRooms();
                this.refreshDGV = true;
                this.roomGrid.SelectAll();
                UpdateSelectedRowCount();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Query", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
            }
        }

        /// <summary>
        /// Gathers the selected rows that are Room objects, wraps that step in report-started and
        /// report-created events, then hands the list to the view model for unregistering. The
        /// AutoUnRegisterRoomWindows setting is copied to the view model just before the call, so
        /// it decides whether attached windows go too. Nothing is sent when no row is a Room.
        /// </summary>
        private void Button_Unregister_Click(object sender, RoutedEventArgs e)
        {
            int failedJobs = 0;

            ReportArgs _args = new ReportArgs();
            {
                _args.Message = "UnRegistering Rooms";
                _args.TotalJobs = roomGrid.SelectedItems.Count;
            }

            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
            List<Room> rooms = new List<Room>();

            uiBase.RoomBll.Events.OnReportStarted(null, _args);
            try
            {
                foreach (var room in roomGrid.SelectedItems)
                {
                    var myRoom = room as Room;

                    if (myRoom != null)
                    {
                        rooms.Add(myRoom);
                    }
                }

                uiBase.RoomBll.Events.OnReportCreated(this, null);

                if (failedJobs > 0)
                {
                    throw new Exception($"Cannot unregister {failedJobs} of {_args.TotalJobs} rooms. See the log file for details.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "UnRegister Room", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (rooms.Count > 0)
            {
                modifyRoomVM.UnRegisterWindowsWithRoom = RegisterSettings.Instance.AutoUnRegisterRoomWindows;
                modifyRoomVM.UnregisterRooms(rooms);
            }
            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
        }

        /// <summary>
        /// Prompts in the host command line for rooms and shows them. refreshDGV is restored and
        /// all rows are selected even if the pick fails.
        /// </summary>
        private void Button_SelectRoom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.roomGrid.ItemsSource = null;
                this.tmpRooms = uiBase.RoomBll.GetFromCommand("\nSelect rooms");

                ShowRooms();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Select Room", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            this.refreshDGV = true;
            this.roomGrid.SelectAll();
            UpdateSelectedRowCount();
        }

        /// <summary>
        /// Lets the view model repair the room-window links of the selected rooms, then reruns the
        /// selection handler so the window list and highlight reflect the result.
        /// </summary>
        private void Button_FixRoomWindowLink_Click(object sender, RoutedEventArgs e)
        {
            var selectedRooms = roomGrid.SelectedItems.Cast<Room>().ToList();
            this.modifyRoomVM.FixRoomWindowLink(selectedRooms);
            this.RoomGrid_SelectionChanged(sender, e);
        }
        /// <summary>
        /// After updating, the counts of the stored filter selection are recalculated against the
        /// rows now shown.
        /// </summary>
        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateRooms();
            SetTempFilter(_selectedRoomFilters);
        }

        /// <summary>
        /// Applies the form's values to each selected room. For every room, a clone is taken before
        /// UpdateRoom changes it, and the pair (changed room, clone) is queued for the view model.
        /// A failing room is counted, logged by UniqueId and skipped; progress is reported for each
        /// Room row either way. In finally the host UI is re-enabled and focus returns to the main
        /// window; the view model is called only when at least one room succeeded.
        /// </summary>
        private void UpdateRooms()
        {
            if (roomGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("No room is selected.", "Update Room", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            int failedJobs = 0;
            int totalJobs = roomGrid.SelectedItems.Count;
            List<KeyValuePair<Room, Room>> _selectedRooms = new List<KeyValuePair<Room, Room>>();
            
            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(this, true);

            ReportArgs _args = new ReportArgs();
            try
            {

                _args.Message = $"Updating {roomGrid.SelectedItems.Count} rooms";
                // The progress total is 2.5 units per room, truncated: 4 rooms give 10 and 3 rooms
                // give 7.
                _args.TotalJobs = (int)(totalJobs * 2.5); _args.DisplayPopupMessage = true;
                uiBase.RoomBll.Events.OnReportStarted(null, _args);

                Logger.Log(Environment.NewLine + _args.Message);

                foreach (var room in roomGrid.SelectedItems)
                {
                    var myRoom = room as Room;

                    if (myRoom != null)
                    {
                        try
                        {
                            // The clone must be taken before UpdateRoom, since UpdateRoom changes
                            // the room in place.
                            Room clone = myRoom.CloneObject();
                            UpdateRoom(myRoom);                            

                            _selectedRooms.Add(new KeyValuePair<Room, Room>(myRoom, clone));
                        }
                        catch (Exception ex)
                        {
                            failedJobs++;
                            Logger.Log($"Cannot update room: {myRoom.UniqueId}{Environment.NewLine}Error:{ex.Message}");
                        }
                        uiBase.RoomBll.Events.OnReportProgress(null, _args);
                    }
                }

                uiBase.RoomBll.Events.OnReportCreated(this, null);
            }
            catch (Exception ex)
            {
                _args.ErrorMessage = "Error occurred when updating room" + UIHelper.EntityCountSuffix(totalJobs) + "\nError: " + ex.Message;
                uiBase.RoomBll.Events.OnReportError(this, _args);
            }
            finally
            {
                //Re-focus the CommandLine...
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(this, false);
            }

            if (_selectedRooms.Count > 0)
            {
                modifyRoomVM.UpdateRooms(_selectedRooms);
            }
        }

        /// <summary>
        /// Writes each selector's current value through UIHelper.ParseEntityNames together with the
        /// room's existing value. It then copies the two override check boxes and lets the
        /// working-plane and ADF controls copy their own values into the room.
        /// </summary>
        private void UpdateRoom(Room room)
        {
            room.Name = UIHelper.ParseEntityNames(entityNamesControl.CurrentName, room.Name);
            room.FloorName = UIHelper.ParseEntityNames(floorNamesControl.CurrentName, room.FloorName);
            room.BuildingName = UIHelper.ParseEntityNames(buildingNamesControl.CurrentName, room.BuildingName);
            room.PropertyType = UIHelper.ParseEntityNames(propertyTypesControl.CurrentKey, room.PropertyType);
            room.RoomType = UIHelper.ParseEntityNames(roomTypesControl.CurrentKey, room.RoomType);
            room.Description = UIHelper.ParseEntityNames(attributeNamesControl.CurrentName, room.Description);
            // The attribute selector shows an empty description as "None", so "None" is turned
            // back into an empty description.
            if (room.Description == "None") room.Description = "";
            room.OverrideFloorName = checkBox_OverrideFloorName.IsChecked.Value;
            room.OverrideAttachedWindows = checkBox_OverrideRoomWindows.IsChecked.Value;

            this.roomWorkingPlaneControl.GetDetail(room);
            this.roomADFTaldetecControl.GetDetail(room);
        }

        /// <summary>
        /// Passes the selected room type's value to the ADF control as its target; that selector's
        /// value column is titled Required Adf (TALDETEC).
        /// </summary>
        private void RoomTypeChanged(object sender, EventArgs args)
        {
            roomADFTaldetecControl.UpdateTargetAdf(roomTypesControl.CurrentValue);
        }
        /// <summary>
        /// Keys are compared in lower case, so "Residential" and "RESIDENTIAL" both match.
        /// </summary>
        private void PropertyTypeChanged(object sender, EventArgs args)
        {
            // A residential room gets 0.85 as the working plane value; a commercial room gets 0.7,
            // or 0.85 when the report provider name starts with "Qualavik". Any other property
            // type leaves the value unchanged.
            if (propertyTypesControl.CurrentKey.ToLower() == "residential")
            {
                roomWorkingPlaneControl.SetDDWph(0.85);
            }
            else if (propertyTypesControl.CurrentKey.ToLower() == "commercial")
            {
                if (ReportSettings.Instance.CurrentReportProvider.StartsWith("Qualavik"))
                    roomWorkingPlaneControl.SetDDWph(0.85);
                else
                    roomWorkingPlaneControl.SetDDWph(0.7);
            }
        }

        /// <summary>
        /// Handler for RoomListChanged. The sender is the list of rooms to drop, and they are
        /// removed from both tmpRooms and filteredRooms; while both fields hold the same list, the
        /// second removal finds nothing. Any other sender only clears tmpWindows and refreshes the
        /// grid.
        /// </summary>
        private void RefreshRoomDataGrid(object sender, EventArgs args)
        {
            List<Room> rooms = sender as List<Room>;

            if (rooms != null)
            {
                foreach (Room room in rooms)
                {
                    tmpRooms.Remove(room);
                    filteredRooms.Remove(room);
                }

                roomGrid.ItemsSource = filteredRooms;
            }
            if (tmpWindows != null)
            {
                tmpWindows.Clear();
            }
            this.roomGrid.Items.Refresh();
        }

        public void Events_EntityUpdated(object sender, EntityArgs args)
        {
        }

        /// <summary>
        /// Shows text such as "Selected: 3 of 10", or clears the status when the grid is empty.
        /// </summary>
        private void UpdateSelectedRowCount()
        {
            ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, roomGrid.Items.Count == 0 ? "" : $"Selected: {roomGrid.SelectedItems.Count} of {roomGrid.Items.Count}");
        }

        /// <summary>
        /// Clears any earlier highlight and the window list and disables Attach and Detach before
        /// deciding again. The window list and the two buttons are used only for a single selected
        /// room; with several rooms the list stays empty. Every selected room is highlighted
        /// together with its windows.
        /// </summary>
        private void PopulateAndHighlight(List<Room> rooms, List<Window> wins)
        {
            try
            {
                this.uiBase.EntityBll.UnHighLight();

                Button_Attach.IsEnabled = Button_Detach.IsEnabled = false;
                RefreshRoomWindowsListBox();
                if (rooms.HasElement())
                {
                    PopulateRoomDetails(rooms);
                    // When the override panel is hidden, window editing is always allowed; otherwise
                    // it follows the override check box, which shows the first room's override.
                    bool canEdit = this.OverrideRoomWindowsPanel.Visibility != Visibility.Collapsed ? this.checkBox_OverrideRoomWindows.IsChecked.Value : true;
                    if (rooms.Count == 1)
                    {
                        if (rooms[0].Windows.HasElement())
                            RefreshRoomWindowsListBox(rooms[0].Windows);

                        Button_Attach.IsEnabled = Button_Detach.IsEnabled = canEdit;
                    }
                    List<ComputableEntity> ents = new List<ComputableEntity>();

                    ents.AddRange(rooms);
                    ents.AddRange(wins);

                    this.uiBase.EntityBll.HighLight(ents);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Binds the window grid to the given list; called with no argument, it empties the grid.
        /// </summary>
        private void RefreshRoomWindowsListBox(List<Window> windows = null)
        {
            windowGrid.ItemsSource = windows;
            windowGrid.Items.Refresh();
        }

        /// <summary>
        /// Fills the editor from the first room. With more than one room, it compares each room
        /// with the first and switches a selector or label to *VARIES* where values differ. All
        /// varies flags are cleared first, so none carries over from an earlier selection. Example:
        /// buildings A, A, B show A marked as varying. Failures are logged and reported with a
        /// generic message.
        /// </summary>
        private void PopulateRoomDetails(List<Room> rooms)
        {
            if (rooms.HasNoElement())
            {
                return;
            }
            try
            {
                //Read room(s) to display the info
                this.buildingNamesControl.ToggleVariesEntry(false);
                this.floorNamesControl.ToggleVariesEntry(false);
                this.entityNamesControl.ToggleVariesEntry(false);
                this.attributeNamesControl.ToggleVariesEntry(false);
                this.propertyTypesControl.ToggleVariesEntry(false);
                this.roomTypesControl.ToggleVariesEntry(false);

                Room r = rooms[0];

                this.buildingNamesControl.SetCurrentEntry(r.BuildingName);
                this.floorNamesControl.SetCurrentEntry(r.FloorName);
                this.entityNamesControl.SetCurrentEntry(r.Name);
                this.attributeNamesControl.SetCurrentEntry(string.IsNullOrWhiteSpace(r.Description) ? "None" : r.Description);
                this.propertyTypesControl.SetCurrentItem(r.PropertyType, true, 50);
                this.roomTypesControl.SetCurrentItem(r.RoomType, true, r.RequiredADF);

                this.roomWorkingPlaneControl.SetDetail(r);
                this.roomADFTaldetecControl.SetDetail(r);
                this.checkBox_OverrideFloorName.IsChecked = r.OverrideFloorName;
                this.checkBox_OverrideRoomWindows.IsChecked = r.OverrideAttachedWindows;

                // Areas are shown with three decimals, so 12.5 reads 12.500. Surface area uses the
                // stored value when OverideSurfArea is set and the computed total otherwise.
                this.label_RoomArea.Content = $"{r.Face.Area:F3}";
                this.label_SurfaceArea.Content = $"{(r.OverideSurfArea ? r.SurfaceArea : r.CalculateTotalSurfArea()):F3}";

                this.textBlock_DesignOptionName.Text = r.DesignOptionName;

                if (rooms.Count == 1) return;

                foreach (Room room in rooms)
                {
                    if (room.BuildingName.IsNotSameAs(r.BuildingName))
                        this.buildingNamesControl.ToggleVariesEntry(true);

                    if (room.FloorName.IsNotSameAs(r.FloorName))
                        this.floorNamesControl.ToggleVariesEntry(true);

                    if (room.Name.IsNotSameAs(r.Name))
                        this.entityNamesControl.ToggleVariesEntry(true);

                    if (room.Description.IsNotSameAs(r.Description))
                        this.attributeNamesControl.ToggleVariesEntry(true);

                    if (room.PropertyType.IsNotSameAs(r.PropertyType))
                        this.propertyTypesControl.ToggleVariesEntry(true);

                    if (room.RoomType.IsNotSameAs(r.RoomType))
                        this.roomTypesControl.ToggleVariesEntry(true);

                    this.roomWorkingPlaneControl.SetDetail(room, r);
                    this.roomADFTaldetecControl.SetDetail(room, r);

                    if(!Entity.IsEqual(room.Face.Area, r.Face.Area))
                        this.label_RoomArea.Content = $"*VARIES*";

                    if (!Entity.IsEqual(room.SurfaceArea, r.SurfaceArea))
                        this.label_SurfaceArea.Content = $"*VARIES*";

                    if (room.DesignOptionName != r.DesignOptionName)
                    {
                        this.textBlock_DesignOptionName.Text = "*VARIES*";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong while populating room information.", "Modify Room", MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Builds filter categories from every queried room, not only the visible ones, and opens
        /// the Filters dialog with the last choices restored. The dialog is placed so its right
        /// edge sits at the mouse pointer; a 400-wide dialog with the pointer at x 1000 opens at x
        /// 600. FilterData runs through InvokeFilter while the modal dialog is open, and the dialog
        /// is disposed once it closes.
        /// </summary>
        private void Button_Filter_Click(object sender, RoutedEventArgs e)
        {
            var filters = BindFilters(tmpRooms.ToComputableEntity());

            Filters _filtersView = new Filters(filters, EntityType.Room, _selectedRoomFilters);
            {
                _filtersView.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                _filtersView.Location = new System.Drawing.Point(System.Windows.Forms.Control.MousePosition.X - _filtersView.Width, System.Windows.Forms.Control.MousePosition.Y);
            }
            _filtersView.InvokeFilter += FilterData;
            _filtersView.ShowDialog();
            _filtersView.Dispose();
        }

        /// <summary>
        /// Counts for the stored selection are taken from filteredRooms, so they reflect the rows
        /// now shown.
        /// </summary>
        private void SetTempFilter(List<FilterInfo> selectedFilters)
        {
            var tempfilter = BindFilters(filteredRooms.ToComputableEntity());
            _selectedRoomFilters = UpdateCounts(tempfilter, selectedFilters);
        }

        /// <summary>
        /// For each selected category, finds the category of the same name in the fresh list and
        /// copies its counts onto the selected items by name; an item not found there gets 0.
        /// Example: Building "A" counted 5 before and 3 now, so it shows 3. The selected list is
        /// changed in place and returned; when either list is null, it is returned untouched.
        /// </summary>
        private List<FilterInfo> UpdateCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
        {
            if (selectedFilters != null && tempfilter != null)
            {
                foreach (var item in selectedFilters)
                {
                    List<FilterItem> rFBuilding = tempfilter.Where(x => x.Category == item.Category).Select(x => x.FilterItems).FirstOrDefault();

                    foreach (var subitem in item.FilterItems)
                    {
                        subitem.Count = rFBuilding.Where(x => x.Name == subitem.Name).Select(x => x.Count).FirstOrDefault();
                    }
                }
            }
            return selectedFilters;
        }

        /// <summary>
        /// Builds one category per room property and tallies each room's value: building, floor,
        /// room type, property type, attribute (empty shown as "None"), whether it has windows,
        /// whether any window is not north-facing, and whether its face has changed. The changed
        /// category is included only when addChangedRoomFilter is set, and the design-option
        /// category only when the view model returns one. The numbers 0 to 8 passed to each
        /// FilterInfo follow this order.
        /// </summary>
        private List<FilterInfo> BindFilters(List<ComputableEntity> entities)
        {
            FilterInfo _filterBuildingInfo = new FilterInfo(0, "Building");
            FilterInfo _filterFloorInfo = new FilterInfo(1, "Floor");
            FilterInfo _filterRoomTypeInfo = new FilterInfo(2, "Room Type");
            FilterInfo _filterPropertyTypeInfo = new FilterInfo(3, "Property Type");
            FilterInfo _filterRoomAttributeInfo = new FilterInfo(4, "Room Attribute");
            FilterInfo _filterWindowInfo = new FilterInfo(5, "Has Windows?");
            FilterInfo _filterSouthFacingWindowInfo = new FilterInfo(6, "Has South Facing Window?");
            FilterInfo _filterChangedRoomInfo = new FilterInfo(7, "Is Changed?");

            FilterInfo _filterDesignOptionInfo = this.modifyRoomVM.CreateDesignOptionFilter(8);

            foreach (var entity in entities)
            {
                _filterBuildingInfo.AddFilterItem(entity.BuildingName, true);
                _filterFloorInfo.AddFilterItem(entity.FloorName, true);

                Room room = entity as Room;
                _filterRoomTypeInfo.AddFilterItem(room.RoomType, true);
                _filterPropertyTypeInfo.AddFilterItem(room.PropertyType, true);
                _filterRoomAttributeInfo.AddFilterItem(string.IsNullOrWhiteSpace(room.Description) ? "None" : room.Description, true);
                _filterWindowInfo.AddFilterItem(room.Windows.HasElement() ? "Yes" : "No", true);

                bool southFacingWindStatus = false;
                if (room.Windows.HasElement())
                {
                    // A room counts as south facing when at least one window is not north-facing;
                    // a room without windows gets "No".
                    southFacingWindStatus = room.Windows.Any(w => !w.IsNorthFacing);
                }
                _filterSouthFacingWindowInfo.AddFilterItem(southFacingWindStatus ? "Yes" : "No", true);

                _filterChangedRoomInfo.AddFilterItem(room.Face.HasChanged() ? "Yes" : "No", true);

                _filterDesignOptionInfo?.AddFilterItem(room.DesignOptionName, true);
            }

            List<FilterInfo> filterList = new List<FilterInfo>()
                    {
                        _filterBuildingInfo, _filterFloorInfo, _filterRoomTypeInfo, _filterPropertyTypeInfo,
                        _filterRoomAttributeInfo, _filterWindowInfo, _filterSouthFacingWindowInfo
                    };
            if (addChangedRoomFilter)
                filterList.Add(_filterChangedRoomInfo);

            if (_filterDesignOptionInfo != null)
                filterList.Add(_filterDesignOptionInfo);

            return filterList;
        }

        /// <summary>
        /// Keeps a queried room only if it passes every category. An unapplied category passes all
        /// rooms; otherwise the room's value must be among the chosen names. For the yes/no
        /// categories, choosing both Yes and No passes every room. The changed and design-option
        /// categories may be absent and are then ignored. The grid is rebound and reselected only
        /// for the "filterEntities" action, but every action refreshes the stored counts.
        /// </summary>
        private void FilterData(List<FilterInfo> selectedFilters, string action)
        {
            FilterInfo buildingFilterInfo = selectedFilters.Where(fi => fi.Category == "Building").FirstOrDefault();
            FilterInfo floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();
            FilterInfo roomTypeFilterInfo = selectedFilters.Where(fi => fi.Category == "Room Type").FirstOrDefault();
            FilterInfo propTypeFilterInfo = selectedFilters.Where(fi => fi.Category == "Property Type").FirstOrDefault();
            FilterInfo hasWindowsFilterInfo = selectedFilters.Where(fi => fi.Category == "Has Windows?").FirstOrDefault();
            FilterInfo southFacingFilterInfo = selectedFilters.Where(fi => fi.Category == "Has South Facing Window?").FirstOrDefault();
            FilterInfo roomAttributeFilterInfo = selectedFilters.Where(fi => fi.Category == "Room Attribute").FirstOrDefault();
            FilterInfo changedRoomFilterInfo = selectedFilters.Where(fi => fi.Category == "Is Changed?").FirstOrDefault();
            FilterInfo designOptionFilterInfo = selectedFilters.Where(fi => fi.Category == "Design Option Name").FirstOrDefault();

            filteredRooms = tmpRooms.Where(x => (buildingFilterInfo.FilterNotApplied || buildingFilterInfo.FilteredItemNames.Contains(x.BuildingName)) &&
                (floorFilterInfo.FilterNotApplied || floorFilterInfo.FilteredItemNames.Contains(x.FloorName)) &&
                (propTypeFilterInfo.FilterNotApplied || propTypeFilterInfo.FilteredItemNames.Contains(x.PropertyType)) &&
                (roomTypeFilterInfo.FilterNotApplied || roomTypeFilterInfo.FilteredItemNames.Contains(x.RoomType)) &&
                (roomAttributeFilterInfo.FilterNotApplied || roomAttributeFilterInfo.FilteredItemNames.Contains(string.IsNullOrWhiteSpace(x.Description) ? "None" : x.Description)) &&
                (hasWindowsFilterInfo.FilterNotApplied ||
                    (hasWindowsFilterInfo.FilteredItemNames.Contains("Yes") && x.Windows.HasElement()) ||
                    (hasWindowsFilterInfo.FilteredItemNames.Contains("No") && !x.Windows.HasElement()))
                &&
                (southFacingFilterInfo.FilterNotApplied ||
                    (southFacingFilterInfo.FilteredItemNames.Contains("Yes") && x.Windows.HasElement() && x.Windows.Any(w => !w.IsNorthFacing)) ||
                    (southFacingFilterInfo.FilteredItemNames.Contains("No") && (!x.Windows.HasElement() || x.Windows.All(w => w.IsNorthFacing))))
                &&
                (changedRoomFilterInfo == null || changedRoomFilterInfo.FilterNotApplied ||
                    (changedRoomFilterInfo.FilteredItemNames.Contains("Yes") && x.Face.HasChanged()) ||
                    (changedRoomFilterInfo.FilteredItemNames.Contains("No") && !x.Face.HasChanged()))
                &&
                (designOptionFilterInfo == null || designOptionFilterInfo.FilterNotApplied || designOptionFilterInfo.FilteredItemNames.Contains(x.DesignOptionName))
                ).ToList();

            int totalJobs = tmpRooms.Count;
            int filteredJobs = filteredRooms.Count;

            //When "Apply Filter" button is clicked.
            if (action == "filterEntities")
            {
                BindEntitiesToDGV(false);
                roomGrid.SelectAll();
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"Filtered {filteredJobs} of {totalJobs}");
            }

            SetTempFilter(selectedFilters);
        }

        /// <summary>
        /// Lets the user pick windows in the host and appends them to the grid's current room,
        /// skipping any whose UniqueId matches an attached window, ignoring case. A room without
        /// windows gets a new list first. The button is disabled during the pick and enabled again
        /// in finally.
        /// </summary>
        private void Button_Attach_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (roomGrid.SelectedItems.Count == 0) return;

                this.Button_Attach.IsEnabled = false;

                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                List<Window> windows = uiBase.WindowBll.GetFromCommand("\nSelect windows", false);

                Room room = roomGrid.SelectedItem as Room;

                if (room != null && windows.HasElement())
                {
                    if (room.Windows.HasElement())
                    {
                        windows.RemoveAll(w => room.Windows.Exists(w1 => w1.UniqueId.Equals(w.UniqueId, StringComparison.OrdinalIgnoreCase)));
                    }
                    else
                    {
                        room.Windows = new List<Window>();
                    }
                    room.Windows.AddRange(windows);
                    RefreshRoomWindowsListBox(room.Windows);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Attach Window", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                this.Button_Attach.IsEnabled = true;
            }
        }

        /// <summary>
        /// Moves each selected window from the room's Windows to its DetachedWindows, creating that
        /// list on first use, then redraws the window grid. Nothing happens when the window grid is
        /// empty.
        /// </summary>
        private void Button_Detach_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (roomGrid.SelectedItems.Count == 0) return;

                Room room = roomGrid.SelectedItem as Room;
                var windows = windowGrid.Items;

                if (windows != null && windows.Count > 0)
                {
                    room.DetachedWindows = room.DetachedWindows ?? new List<Window>();
                    foreach (var windowobj in windowGrid.SelectedItems)
                    {
                        var win = windowobj as Window;
                        room.DetachedWindows.Add(win);
                        room.Windows.Remove(win);
                    }
                    RefreshRoomWindowsListBox(room.Windows);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Detach Window", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// While the check box is visible, Attach and Detach follow its state; an indeterminate
        /// value counts as unchecked.
        /// </summary>
        private void checkBox_OverrideRoomWindows_Checked(object sender, RoutedEventArgs e)
        {
            if (checkBox_OverrideRoomWindows.Visibility == Visibility.Collapsed) return;

            Button_Attach.IsEnabled = Button_Detach.IsEnabled = checkBox_OverrideRoomWindows.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Opens a plan view only when exactly one room is selected; otherwise a message asks for a
        /// single room.
        /// </summary>
        private void MenuItem_OpenPlanView_Click(object sender, RoutedEventArgs e)
        {
            var selectedRooms = roomGrid.SelectedItems.Cast<Room>().ToList();
            if (selectedRooms.Count != 1)
            {
                WPFControls.View.SELLARIOMessageBox.Show("Open Plan View", "Please select just one room and try again");
                return;
            }
            else
            {
                modifyRoomVM.OpenPlanView(selectedRooms.FirstOrDefault());
            }
        }

        /// <summary>
        /// This the pre select button click event for Room entity selection
        /// 
        /// </summary>
        private void preSelect_EntityRecived(object sender, EventArgs e)
        {
            try
            {
                // The event carries an ID array; each ID's NativeObject is taken as a Room and the
                // result becomes the new tmpRooms. The status bar reports the count, for example
                // "3 rooms detected.", or "No room detected." when no IDs arrive. Unlike the query
                // buttons, this path does not select the rows afterwards.
                SELLARIOEventArgs arg = e as SELLARIOEventArgs;
                if (arg != null)
                {
                    ID[] ids = arg.Data as ID[];
                    if (ids != null && ids.HasElement())
                    {
                        tmpRooms = new List<Room>();
                        foreach (ID id in ids)
                        {
                            tmpRooms.Add(id.NativeObject as Room);
                        }
                        ShowRooms();
                        this.refreshDGV = true;

                        int count = ids.Count();
                        this._pBar.UpdateStatusBarLabel(count > 1 ? $"{count} rooms detected." : "1 room detected.");
                        return;
                    }
                }
                this._pBar.UpdateStatusBarLabel("No room detected.");
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred while processing the selected entities.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void MenuItem_Renumber_All_Floors_Click(object sender, RoutedEventArgs e)
        {
            this.modifyRoomVM.RenumberAllFloors();
        }

        private void MenuItem_Renumber_Single_Floor_Click(object sender, RoutedEventArgs e)
        {
            this.modifyRoomVM.RenumberSingleFloor();
        }

        private void MenuItem_Renumber_Partial_Floor_Click(object sender, RoutedEventArgs e)
        {
            this.modifyRoomVM.RenumberPartialFloor();
        }

        private void MenuItem_CopyRoomWindowLink_Click(object sender, RoutedEventArgs e)
        {
            this.modifyRoomVM.CopyRoomWindowLink();
        }

        private void MenuItem_PasteRoomWindowLink_Click(object sender, RoutedEventArgs e)
        {
            this.modifyRoomVM.PasteRoomWindowLink();
        }

        /// <summary>
        /// Grouping keys are lower-cased, so "Block A" and "block a" fall into one group; the same
        /// holds for the other group-by handlers below.
        /// </summary>
        private void MenuItem_GroupByBuildingName_Click(object sender, RoutedEventArgs e)
        {
            Func<Room, string> RoomGroupByfunc = (Room r) => r.BuildingName.ToLower();
            modifyRoomVM.CreateGroup(RoomGroupByfunc);
        }

        private void MenuItem_GroupByDesignOption_Click(object sender, RoutedEventArgs e)
        {
            Func<Room, string> RoomGroupByfunc = (Room r) => r.DesignOptionName.ToLower();
            modifyRoomVM.CreateGroup(RoomGroupByfunc);
        }
        private void MenuItem_GroupByPropertyType_Click(object sender, RoutedEventArgs e)
        {
            Func<Room, string> RoomGroupByfunc = (Room r) => r.PropertyType.ToLower();
            modifyRoomVM.CreateGroup(RoomGroupByfunc);
        }

        private void MenuItem_GroupByRoomType_Click(object sender, RoutedEventArgs e)
        {
            Func<Room, string> RoomGroupByfunc = (Room r) => r.RoomType.ToLower();
            modifyRoomVM.CreateGroup(RoomGroupByfunc);
        }

        private void MenuItem_GroupByRoomAttr_Click(object sender, RoutedEventArgs e)
        {
            Func<Room, string> RoomGroupByfunc = (Room r) => r.Description.ToLower();
            modifyRoomVM.CreateGroup(RoomGroupByfunc);
        }

        private void MenuItem_GroupCreateAll_Click(object sender, RoutedEventArgs e)
        {
            modifyRoomVM.CreateRGAllGroup();
        }

        private void MenuItem_GroupClearAll_Click(object sender, RoutedEventArgs e)
        {
            modifyRoomVM.ClearAllRoomGroups();
        }

        /// <summary>
        /// Passes the selected rows that are Room objects to the view model as one group.
        /// </summary>
        private void MenuItem_GroupByRoomSelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<Room> rooms = new List<Room>();
                foreach (var roomobj in roomGrid.SelectedItems)
                {
                    var r = roomobj as Room;
                    if (r != null)
                    {
                        rooms.Add(r);
                    }
                }
                modifyRoomVM.CreateGroupByRoomSelected(rooms);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clears earlier highlights, then highlights the selected windows together with the
        /// selected rooms; errors are only logged.
        /// </summary>
        private void windowGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (windowGrid.Items != null)
                {
                    uiBase.EntityBll.UnHighLight();
                    List<ComputableEntity> entities = new List<ComputableEntity>();

                    //We need to actually select the window when it is highlighted
                    if (windowGrid.SelectedItems.Count > 0)
                    {
                        var aWindows = windowGrid.SelectedItems.Cast<Window>().ToList();
                        entities.AddRange(aWindows);
                    }
                    //We need to actually select the room when it is highlighted
                    if (roomGrid.SelectedItems.Count > 0)
                    {
                        var aRooms = roomGrid.SelectedItems.Cast<Room>().ToList();
                        entities.AddRange(aRooms);
                    }
                    if (entities.HasElement()) uiBase.EntityBll.HighLight(entities);
                }
            }
            catch (Exception excp)
            {
                Logger.Log(excp.Message);
            }
        }
        /// <summary>
        /// Assigns attribute (unit) names to rooms in rounds. The starting entry comes from the
        /// highest position in RoomAttributes of any description already used by a room. The loop
        /// then asks the user to pick rooms for the current name, stores it as their Description,
        /// saves them through the view model and moves to the next entry. Picking nothing, for
        /// example by pressing Esc, ends the loop; reaching a *VARIES* entry ends it with a request
        /// to add more names.
        /// </summary>
        private void Button_AssignUnits_Click(object sender, RoutedEventArgs e)
        {
            var allRooms = uiBase.RoomBll.GetAll();

            List<int> index = new List<int>();
            //Finding the last index
            foreach (var group in allRooms.GroupBy(r => r.Description))
            {
                int ind = uiBase.RoomBll.RoomAttributes.IndexOf(group.Key);
                index.Add(ind);
            }

            // Example: if the used descriptions sit at positions 1 and 3, the highest is 3 and
            // CurrentIndex becomes 5; with no rooms it becomes 1. A description missing from the
            // list contributes -1.
            index = index.OrderByDescending(i => i).ToList();
            //set list of next unit name from current Index
            attributeNamesControl.EntityInfoViewModel.CurrentIndex = (index.Count > 0 ? index[0] : -1) + 1 + 1;//selected from the first box

            try
            {
                while (true)
                {
                    var name = attributeNamesControl.CurrentName;

                    if (name == "*VARIES*")
                    {
                        _pBar.UpdateStatusBarLabel("Please add new unit names to the list and try again");
                        break;
                    }
                    else
                    {
                        string msg = "Please select Rooms to Assign to " + name + ". Press Esc to finish.";
                        _pBar.UpdateStatusBarLabel(msg);
                        Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                        var pickedRooms = uiBase.RoomBll.GetFromCommand($"\n{msg} ");
                        if (pickedRooms.HasNoElement()) break;

                        foreach (var room in pickedRooms)
                        {
                            room.Description = name;
                        }
                        modifyRoomVM.UpdateRoomAttribute(pickedRooms);

                        // Moving to the next entry before the next prompt gives each round of
                        // picks its own name.
                        attributeNamesControl.SetNextEntry();
                        uiBase.EntityBll.UnHighLight();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ZENVELOR.WPFControls.View.SELLARIOMessageBox.Show(ex.Message, "Assign Unit Error!");
            }
        }
    }
}
