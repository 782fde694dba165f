/*
 * Lets the user collect Revit rooms, list the unregistered ones in a grid, narrow them with
 * filters and register the selected rooms in one transaction. Rooms come from the "Rooms" layer, a
 * manual pick or a preselection event; DetectUnRegisteredRooms drops, dedupes and orders them into
 * the view model, and the grid selection handler copies the chosen rows into
 * SelectedComputableEntities and highlights them in the model. RegisterRooms reads that selection,
 * clones a template room built from the child controls for each entry, and removes registered rows
 * from both the grid and the unfiltered snapshot. The user's inputs persist in a protobuf file:
 * UserControl_Initialized loads them before building the child controls, and UserControl_Unloaded
 * saves them. Event subscriptions are added in Loaded and removed in Unloaded, and refreshDGV
 * pauses selection syncing while registration edits the grid.
 */
using BridaNex;
using SelreVel.BusinessLayer.RegisterBlls;
using SelreVel.Events;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR;
using ZENVELOR.CommonForms;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using ZENVELOR.ViewModel;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.CtrlEnum;
using SerializationHelper;
using System.Diagnostics.CodeAnalysis;
using ZENVELORHelper;
using Grid = System.Windows.Controls.Grid;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Input;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.Notification;
using static BridaNex.Helper;

namespace SelreVel.View
{
    /// <summary>
    /// Interaction logic for RegisterRoomRevit.xaml
    /// </summary>
    public partial class RegisterRoomRevit
    {
        #region Fields
        /// <summary>
        /// Host passed to the constructor; its EntityBll and RoomBll provide building ids, room
        /// attributes, entity queries and model highlighting for every step below.
        /// </summary>
        private ZENVELORBase uiBase;
        /// <summary>
        /// Adds each room inside RegisterRooms' transaction; its BLLError event is logged only
        /// while the control is loaded.
        /// </summary>
        private RevitRoomRegisterBll roomRgstBll;
        /// <summary>
        /// The selector controls are created in UserControl_Initialized and replaced by Reset, so
        /// references held elsewhere go stale after a reset.
        /// </summary>
        private SelectEntitiesControl buildingNamesControl;
        private SelectEntitiesControl floorNamesControl;
        /// <summary>
        /// Its current key feeds roomState and every new room, and its change event drives the
        /// default working-plane height.
        /// </summary>
        private SelectKVPsControl propertyTypesControl;
        private SelectKVPsControl roomTypesControl;
        private SelectEntitiesControl attributeNamesControl;
        /// <summary>
        /// Both child controls are built from roomState, and their GetDetail copies the user's
        /// values back into a Room, either for saving or for the registration template.
        /// </summary>
        private RoomWorkingPlaneControl roomWorkingPlaneControl;
        private RoomADFTaldetecControl roomADFTaldetecControl;
        /// <summary>
        /// When false, detectedRoomGrid_SelectionChanged returns at once, so rows removed during
        /// registration do not rebuild the selection mid-loop.
        /// </summary>
        private bool refreshDGV = true; // Field to manage the refresh cycle of the datagrid
        /// <summary>
        /// Collects per-room problems during RegisterRooms; they are shown and logged once at the
        /// end and then cleared, so the next run starts empty.
        /// </summary>
        List<string> errors = new List<string>();
        private string stateFilePath;
        /// <summary>
        /// Filter choices returned by the last FilterRooms call, passed back to the Filters form so
        /// it reopens with them; set to null by every new detection.
        /// </summary>
        private List<FilterInfo> _selectedRoomFilters;
        private ComputableEntityViewModel detectedRoomViewModel;
        /// <summary>
        /// Full detected list captured on the first filter, so later filters always start from
        /// every detected room and never from an already filtered subset. Null until the first
        /// filter and again after each detection; registered rooms are removed from it as well.
        /// </summary>
        private ObservableCollection<ComputableEntity> unfilteredComputableEntities;
        /// <summary>
        /// Used here only to write status bar messages.
        /// </summary>
        public SELLARIOProgressBarViewModel _pBar;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the host and progress bar and creates the register BLL; the child controls are
        /// built later in UserControl_Initialized, which reads uiBase.
        /// </summary>
        public RegisterRoomRevit(ZENVELORBase _uiBase, SELLARIOProgressBarViewModel pbar)
        {
            this.uiBase = _uiBase;
            this._pBar = pbar;
            this.InitializeComponent();

            this.roomRgstBll = new RevitRoomRegisterBll();
        }

        #endregion
        /// <summary>
        /// Persisted user input: property type, working plane and ADF values, and the design-option
        /// checkbox, which is stored in RoomAttribute. LoadState fills it and SaveState writes it
        /// back.
        /// </summary>
        private Room roomState;

        /// <summary>
        /// LoadState must run first because the property type control preselects
        /// roomState.PropertyType and both child controls are built from roomState. Reset calls
        /// this handler again to rebuild every control.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            LoadState();

            // Sets up the preselection control to query unregistered rooms; its results reach
            // PreSelect_EntityRecived.
            PreSelectedCtrl.UIBase = uiBase;
            PreSelectedCtrl.FilterType = FilterType.Room;
            PreSelectedCtrl.QueryMode = PreselectionMode.Unregistered;

            // Building choices come from BuildingIdsSortRef, which RegisterRooms extends; the
            // attribute list offers a "None" entry that SetProperties turns into an empty
            // description.
            buildingNamesControl = new SelectEntitiesControl(ParameterMapName.BuildingName, EntityType.Rooms, uiBase.EntityBll.BuildingIdsSortRef, "Building", "Building Name", uiBase);
            attributeNamesControl = new SelectEntitiesControl(ParameterMapName.RoomAttribute, EntityType.Rooms, uiBase.RoomBll.RoomAttributes, "Attribute", "Attribute", uiBase, "", "None", false);
            propertyTypesControl = new SelectKVPsControl(ParameterMapName.RoomPropertyType, ProjectDetails.Instance.ROLPassValues, "Property Type", "Property Type", "", uiBase, roomState.PropertyType,false,true,100);
            this.grid_EntityInfoBuildingNameRow.Children.Add(this.buildingNamesControl);
            this.grid_EntityInfoPropertyTypeRow.Children.Add(this.propertyTypesControl);
            this.grid_EntityInfoAttributeNameRow.Children.Add(this.attributeNamesControl);

            // Replaces a missing saved property type, or one no longer among the options while the
            // control has a selection, with the control's current key. For example, a saved type
            // that was removed from ROLPassValues becomes whatever the control now shows.
            if ((roomState.PropertyType == null) || (!ProjectDetails.Instance.ROLPassValues.ContainsKey(roomState.PropertyType) && (propertyTypesControl.CurrentIndex>=0)))
                roomState.PropertyType = propertyTypesControl.CurrentKey;

            this.roomWorkingPlaneControl = new RoomWorkingPlaneControl(roomState);
            this.grid_WPS.Children.Add(this.roomWorkingPlaneControl);

            this.roomADFTaldetecControl = new RoomADFTaldetecControl(roomState);
            this.grid_ADF.Children.Add(this.roomADFTaldetecControl);

            // The checkbox reflects roomState.RoomAttribute, and SaveState writes it back there.
            this.CheckBox_IncludeDesignOptionRooms.IsChecked = roomState.RoomAttribute;

            // A new view model is created on every call, so Reset also empties the detected room
            // grid.
            this.detectedRoomViewModel = new ComputableEntityViewModel();
            this.DataContext = detectedRoomViewModel;
        }

        /// <summary>
        /// Grid height is the dialog height minus 190, but never below 400: a 700 dialog gives 510,
        /// and a 500 dialog gives 400 because 310 is below the floor.
        /// </summary>
        public void ChangeGridHeight(double dialogHeight)
        {
            double minHeight = 400;
            this.detectedRoomGrid.Height = System.Math.Max(minHeight, dialogHeight - 190);
        }

        /// <summary>
        /// Reads the saved input from UserInput/Register/RoomRgst.UIN under the temp folder,
        /// falling back to a new Room with default values when deserialization yields null.
        /// </summary>
        private void LoadState()
        {
            stateFilePath = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register", "RoomRgst.UIN");

            this.roomState = ProtoBufHelper.DeSerializeX<Room>(stateFilePath);

            if (this.roomState == null)
            {
                this.roomState = new Room();
                roomState.LoadDefaultValues();
            }

            // The face is replaced on every load, so no face value carries over from the file.
            this.roomState.Face = new Face(null);
        }

        /// <summary>
        /// UserControl Loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions added here are removed in UserControl_Unloaded, so they stay attached
            // only while the control is loaded.
            roomRgstBll.Events.BLLError += new DrasaVan.Notification.Events.BLLErrorHandler(OnEvents_BLLError);

            this.propertyTypesControl.SubscribeToCurrentItemChanged(PropertyTypeChanged);
            this.detectedRoomGrid.SelectionChanged += detectedRoomGrid_SelectionChanged;
        }

        /// <summary>
        /// UserControl unloaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saving comes before the unsubscribes, while the child controls still hold the user's
            // current values.
            this.SaveState();

            this.propertyTypesControl.UnSubscribeToCurrentItemChanged(PropertyTypeChanged);
            this.detectedRoomGrid.SelectionChanged -= detectedRoomGrid_SelectionChanged;
            // Removal with a new delegate instance works because delegates compare equal by target
            // and method.
            roomRgstBll.Events.BLLError -= new DrasaVan.Notification.Events.BLLErrorHandler(OnEvents_BLLError);
        }

        /// <summary>
        /// Copies the property type, working-plane and ADF values and the checkbox into roomState,
        /// then serializes it to the same file LoadState reads. CreateDirectory does nothing when
        /// the folder already exists, so it is safe to call every time.
        /// </summary>
        public void SaveState()
        {
            roomState.PropertyType = propertyTypesControl.CurrentKey.Parse(roomState.PropertyType);

            roomWorkingPlaneControl?.GetDetail(roomState);
            roomADFTaldetecControl?.GetDetail(roomState);

            this.roomState.RoomAttribute = this.CheckBox_IncludeDesignOptionRooms.IsChecked.Value;

            string userInputDir = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register");
            Directory.CreateDirectory(userInputDir);

            this.stateFilePath = Path.Combine(userInputDir, "RoomRgst.UIN");
            ProtoBufHelper.SerializeX(this.roomState, this.stateFilePath);
        }

        /// <summary>
        /// Reset the UI
        /// </summary>
        public void Reset()
        {
            // Unsubscribing before the control is replaced keeps the discarded control from still
            // calling PropertyTypeChanged.
            this.propertyTypesControl?.UnSubscribeToCurrentItemChanged(PropertyTypeChanged);
            this.grid_EntityInfoBuildingNameRow.Children.Remove(this.buildingNamesControl);
            this.grid_EntityInfoPropertyTypeRow.Children.Remove(this.propertyTypesControl);
            this.grid_EntityInfoAttributeNameRow.Children.Remove(this.attributeNamesControl);
            this.grid_WPS.Children.Remove(this.roomWorkingPlaneControl);
            this.grid_ADF.Children.Remove(this.roomADFTaldetecControl);
            // Re-running the init handler reloads state from the saved file and creates new child
            // controls and a new, empty view model.
            this.UserControl_Initialized(null, null);
            // The new control is subscribed here only when the control is already loaded;
            // otherwise UserControl_Loaded subscribes it later, and doing both would subscribe it
            // twice.
            if (this.IsLoaded)
                this.propertyTypesControl.SubscribeToCurrentItemChanged(PropertyTypeChanged);
        }

        /// <summary>
        /// Only the building list is handled; other parameter names are ignored. RegisterRooms
        /// calls this after it adds new buildings.
        /// </summary>
        public void RefreshParameterList(ParameterMapName parameterMapName)
        {
            switch (parameterMapName)
            {
                case ParameterMapName.BuildingName:
                    buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null, "");
                    break;
            }
        }

        /// <summary>
        /// Passes the selected room type value to the ADF control so it can update its target ADF.
        /// </summary>
        private void RoomTypeChanged(object sender, EventArgs args)
        {
            this.roomADFTaldetecControl.UpdateTargetAdf(this.roomTypesControl.CurrentValue);
        }

        private void PropertyTypeChanged(object sender, EventArgs args)
        {
            // Choosing a property type sets the default working-plane height. Residential uses
            // 0.85. Commercial uses 0.85 when the report provider name starts with "Qualavik", and
            // 0.7 otherwise. Any other type leaves the height unchanged.
            if (propertyTypesControl.CurrentKey.ToLower()=="residential")
            {
                roomWorkingPlaneControl.SetDDWph(0.85);
            }
            else if (propertyTypesControl.CurrentKey.ToLower() == "commercial")
            {
                if (ReportSettings.Instance.CurrentReportProvider.StartsWith("Qualavik"))
                {
                    roomWorkingPlaneControl.SetDDWph(0.85);
                }
                else
                {
                    roomWorkingPlaneControl.SetDDWph(0.7);
                }
            }
        }

        /// <summary>
        /// Changes the Expander state if it is not the sender. 
        /// Used to put a constraint on the number of expanders that can be expanded
        /// I.e. Only 1 expander expanded at a time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void properties_Grid_Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Only these two expanders take part; expanders not in the list are never collapsed by
            // this handler.
            List<Expander> expanderGridList = new List<Expander>
            {
                this.grid_WPSExpander,
                this.grid_ADFExpander
            };

            if (!(sender is Expander expanderSender))
            { return; }

            foreach (Expander expanderGrid in expanderGridList)
            {
                // Compares by Name, so every listed expander other than the sender is collapsed
                // and at most one stays open.
                if ((expanderGrid != null) && (expanderGrid.Name != expanderSender.Name))
                {
                    expanderGrid.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Handles Button_RegisterRooms Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_RegisterRooms_Click(object sender, RoutedEventArgs e)
        {
            // Registration is not run inline from the click; RegisterRooms is handed to
            // RevitContextHandler.Raise as a delegate.
            RevitContextHandler.Raise(new RevitEventWrapper<object>.NoParamOperationDelegate(this.RegisterRooms), false);
        }

        #region Register Rooms
        /// <summary>
        /// Registers the Rooms.
        /// </summary>
        private void RegisterRooms()
        {
            if (this.detectedRoomViewModel.SelectedComputableEntities.HasNoElement())
            {
                MessageBox.Show("Please select the Room(s) to be registered");
                return;
            }

            // Removing registered rows changes the grid selection; without this flag the selection
            // handler would clear and refill the collection the loop below is enumerating.
            this.refreshDGV = false;
            // Created before the try so the finally block can dispose it on every path.
            IConnectionDal transactioner = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            try
            {
                TextBll textBll = new TextBll();
                // Template holding the user's building, description, property type, working-plane
                // and ADF values; each registered room starts as a clone of it.
                Room roomUserInput = new Room();

                this.SetProperties(roomUserInput);

                transactioner.StartTransaction();

                // Linked-model building names that are not yet known, compared case-insensitively.
                HashSet<string> buildingNamesToRegister = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                int roomsToRegister = detectedRoomViewModel.SelectedComputableEntities.Count;
                List<Room> roomsRegistered = new List<Room>();

                // Names already registered. Each successful add puts its name here too, so a
                // second selected room with the same UniqueId in the same run is rejected.
                HashSet<string> roomNamesRegistered = uiBase.RoomBll.GetNamesBy("-1", "-1", "-1"); // Get names already registered

                foreach (ComputableEntity r in detectedRoomViewModel.SelectedComputableEntities)
                {
                    Room room = r as Room;
                    if (room == null)
                        continue;

                    // A floor name with an invalid character records an error and skips the room,
                    // so it is not registered and not counted.
                    if (uiBase.EntityBll.HasInvalidLayerChars(room.FloorName, out char invalidChar))
                    {
                        errors.Add($"Level name {room.FloorName} has an invalid character: \"{invalidChar}\"");
                        continue;
                    }

                    // Cloning gives each room its own copy of the template values before the
                    // identity fields are overwritten from the detected room.
                    Room newRoom = Helper.CloneObject<Room>(roomUserInput);

                    newRoom.Id = room.Id;
                    newRoom.Name = room.Name;
                    newRoom.FloorName = room.FloorName;

                    newRoom.IsFromLinkedModel = room.IsFromLinkedModel;
                    newRoom.LinkedModelId = room.LinkedModelId;
                    newRoom.LinkedModelName = room.LinkedModelName;

                    newRoom.DesignOptionName = room.DesignOptionName;

                    // Linked rooms keep their own non-blank building name, otherwise the
                    // template's. Host rooms always take the building chosen in the control, not
                    // the "Current" label shown in the grid.
                    if (room.IsFromLinkedModel)
                    {
                        if (!string.IsNullOrWhiteSpace(room.BuildingName))
                        {
                            newRoom.BuildingName = room.BuildingName;
                        }

                        // A building is queued only if it is neither queued nor in
                        // BuildingIdsSortRef, both checks ignoring case: "tower a" is not queued
                        // when "Tower A" already exists.
                        if (!buildingNamesToRegister.Contains(newRoom.BuildingName)
                            && !uiBase.EntityBll.BuildingIdsSortRef.Contains(newRoom.BuildingName, StringComparer.OrdinalIgnoreCase))
                        {
                            buildingNamesToRegister.Add(newRoom.BuildingName);
                        }
                    }

                    // The duplicate-name check is skipped for detected rooms whose RoomAttribute
                    // is true.
                    if (!room.RoomAttribute && roomNamesRegistered.Contains(newRoom.UniqueId))
                    {
                        string details = "Room name " + newRoom.UniqueId + " is already in use. Please try another combination";
                        errors.Add(details);
                    }
                    else if (roomRgstBll.Add(newRoom, null, -1, false, transactioner))
                    {
                        roomsRegistered.Add(newRoom);

                        roomNamesRegistered.Add(newRoom.UniqueId);
                        // Registered rooms leave the grid and the unfiltered snapshot, so
                        // reapplying a filter cannot bring them back.
                        detectedRoomViewModel.ComputableEntities.Remove(r);
                        this.unfilteredComputableEntities?.Remove(r);
                    }
                }

                // All problems from the loop are shown together in one message, logged, then
                // cleared.
                if (errors.HasElement()) 
                {
                    string details = string.Join(Environment.NewLine, errors.ToArray());
                    System.Windows.MessageBox.Show(details);
                    Helper.Logger.Log(details);
                    errors.Clear();
                }

                // Labels are added in the same transaction, and only when the setting is on and at
                // least one room was registered.
                if (RegisterSettings.Instance.AddLabels && roomsRegistered.Count > 0)
                {
                    textBll.AddRoomRefOnly(roomsRegistered, transactioner);
                }

                if (buildingNamesToRegister.HasElement())
                {
                    // New buildings are ordered by their Helper.PadNumbers key, appended to the
                    // shared list, pushed to the host's parameter list, reloaded into this
                    // control's selector, and announced to other listeners through the static
                    // event.
                    string[] buildings = buildingNamesToRegister.OrderBy(n => Helper.PadNumbers(n)).ToArray();

                    this.uiBase.EntityBll.BuildingIdsSortRef.AddRange(buildings);

                    this.uiBase.UpdateParameterList(ParameterMapName.BuildingName, this.uiBase.EntityBll.BuildingIdsSortRef);
                    this.RefreshParameterList(ParameterMapName.BuildingName);
                    SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Rooms, ParameterMapName.BuildingName);
                }

                // Commit comes only after every step succeeds; an exception before it skips the
                // commit and goes to the catch block.
                transactioner.CommitTransaction();

                // The total counts every selected entry: with 5 selected and 3 registered, it
                // reads "3 of 5 Room(s) registered successfully" followed by the log hint.
                string message = $"{roomsRegistered.Count} of {roomsToRegister} Room(s) registered successfully";
                if (roomsRegistered.Count < roomsToRegister)
                {
                    message += "\nPlease check log file for detail.";
                }
                System.Windows.MessageBox.Show(message);

                // Reload parameters from model after registering
                uiBase.LoadParametersList(true);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "");
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Turns syncing back on and calls the handler directly, so
                // SelectedComputableEntities and the model highlight match the grid after the
                // removals.
                this.refreshDGV = true;
                detectedRoomGrid_SelectionChanged(null, null);
                transactioner?.Dispose(true);
            }
        }

        #endregion

        #region Get Rooms
        /// <summary>
        /// Handle Button_DetectAllRooms Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_DetectAllRooms_Click(object sender, RoutedEventArgs e)
        {
            // Takes every entity on the "Rooms" layer as a candidate; DetectUnRegisteredRooms does
            // the filtering.
            try
            {
                // Get all rooms
                ID[] unregistereds = this.uiBase.EntityBll.GetEntitiesByLayer("Rooms");
                this.DetectUnRegisteredRooms(unregistereds);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Detect Rooms Error");
            }
        }

        /// <summary>
        /// Handle Button_SelectRoomsManually Click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SelectRoomsManually_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focuses the main window before the pick command prompts the user.
                BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                // Get rooms manually picked/selected
                ID[] unregistereds = this.uiBase.EntityBll.GetEntitiesFromCommand("Select Rooms to Register", FilterType.Room, null);
                this.DetectUnRegisteredRooms(unregistereds);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Select Rooms Error");
            }
        }

        /// <summary>
        /// Detect Unregistered Rooms.
        /// </summary>
        /// <param name="roomIds"></param>
        private void DetectUnRegisteredRooms(ID[] roomIds)
        {
            this._selectedRoomFilters = null;
            this.unfilteredComputableEntities = null;
            this.detectedRoomViewModel.ComputableEntities = null;

            if (roomIds.HasNoElement())
            {
                return;
            }
            int virtualRoomCount = 0;
            // Get if Design option allowed
            bool designOptionAllowed = this.CheckBox_IncludeDesignOptionRooms.IsChecked.Value;

            List<string> ignoredEntities = new List<string>();
            HashSet<string> namesToCheck = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<Room> roomList = new List<Room>();

            for (int i = 0; i < roomIds.Length; i++)
            {
                ID id = roomIds[i];

                if (id == null)
                    continue;

                Room room = id.NativeObject as Room;
                if (room == null)
                    continue;

                // Room is main model or design options are allowed
                if (!designOptionAllowed && room.DesignOptionName != "Main Model")
                    continue;

                room.Id = id;

                // Host-model rooms with a blank building are labelled "Current"; linked rooms keep
                // theirs, even when empty, and then fall into the empty-key group below.
                if (!room.IsFromLinkedModel && string.IsNullOrWhiteSpace(room.BuildingName)) // Only if host model
                {
                    room.BuildingName = "Current";
                }
                roomList.Add(room);
            }

            this.uiBase.RoomBll.Sort(roomList, 0);

            ObservableCollection<ComputableEntity> unRegisteredRooms = new ObservableCollection<ComputableEntity>();
            
            
            // Buildings are grouped ignoring case and ordered by their padded key; a room whose
            // building name is empty lands in the group handled first below.
            foreach (IGrouping<string, Room> roomsByBuilding in roomList.GroupBy(r => r.BuildingName.ToLower()).OrderBy(kvp => Helper.PadNumbers(kvp.Key)))
            {
                if (string.IsNullOrEmpty(roomsByBuilding.Key))
                {
                    // Rooms in this group are not added to the grid; only their distinct linked
                    // model ids are logged and counted in the warning.
                    List<long> linkedIdsWithEmptyMarks = roomsByBuilding.ToList().Select(r => r.LinkedModelId).Distinct().ToList(); // Get the element ids of the linked models that have no mark (can only get link element id)
                    string message = $"{linkedIdsWithEmptyMarks.Count} linked models have no Mark defined.\n" +
                        $"Please check the log file for the element ids\n" +
                        $"Please set them in Revit and try again";
                    Helper.Logger.Log("Element Ids of the linked models without Mark\n" + String.Join(",", linkedIdsWithEmptyMarks));
                    SELLARIOMessageBox.ShowWarning("Linked Model Mark Empty", message);
                }
                else
                {
                    // Filter room list by design option
                    foreach (var roomsByDesignOption in roomsByBuilding.GroupBy(r => r.DesignOptionName.ToLower()))
                    {
                        foreach (var roomsByFloor in roomsByDesignOption.GroupBy(r => r.FloorName.ToLower()))
                        {
                            var roomKeyedOnName = from r in roomsByFloor
                                                  let key = Helper.PadNumbers(r.Name)
                                                  orderby key
                                                  select new KeyValuePair<string, Room>(r.Name, r);

                            // If has element
                            if (roomKeyedOnName.Count() > 0)
                            {
                                foreach (KeyValuePair<string, Room> kpvRoom in roomKeyedOnName)
                                {
                                    string roomName = kpvRoom.Key;
                                    Room room = kpvRoom.Value;

                                    // A room named "Office" in design option "Opt1" gets the
                                    // display name "Office Opt1".
                                    if (!string.IsNullOrWhiteSpace(room.DesignOptionName) && room.DesignOptionName != "Main Model")
                                    {
                                        roomName = roomName + " " + room.DesignOptionName;
                                    }
                                    // The counter is shared across the whole detection and is
                                    // incremented before use, so the first such room "Office"
                                    // becomes "Office1" and the next, "Lobby", becomes "Lobby2".
                                    if (room.RoomAttribute)
                                    {
                                        roomName = String.Format("{0}{1}", roomName, ++virtualRoomCount);
                                    }

                                    // This name serves only as a key; room.Name is unchanged. The
                                    // set ignores case, so a second "101" on "L1" in building
                                    // "Current" is ignored and logged as "L1_101".
                                    string namesKey = $"{room.BuildingName}_{room.FloorName}_{roomName}";

                                    if (namesToCheck.Contains(namesKey))
                                    {
                                        roomList.Remove(room);
                                        ignoredEntities.Add($"{room.FloorName}_{roomName}");
                                    }
                                    else
                                    {
                                        namesToCheck.Add(namesKey);
                                        unRegisteredRooms.Add(room);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The first grid column appears only when some room is outside the "Current" building,
            // and the fifth only when some room is outside "Main Model"; the indexes follow the
            // column order in the XAML.
            this.detectedRoomGrid.Columns[0].Visibility = unRegisteredRooms.Any(r => r.BuildingName != "Current") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.detectedRoomGrid.Columns[4].Visibility = unRegisteredRooms.Any(r => r.DesignOptionName != "Main Model") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            this.detectedRoomViewModel.ComputableEntities = unRegisteredRooms;
            // Selecting every row runs the selection handler, which fills
            // SelectedComputableEntities and highlights the rooms.
            this.detectedRoomGrid.SelectAll();

            if (ignoredEntities.HasElement())
            {
                // Duplicates are reported in the status bar, with their floor and name keys
                // written to the log.
                this._pBar.UpdateStatusBarLabel($"Ignored {ignoredEntities.Count} Rooms due to duplicate mark. See log file for detail.");
                Helper.Logger.Log($"{ignoredEntities.Count} Rooms cannot be registered because it has a duplicate name (mark).");
                Helper.Logger.Log(String.Join(",", ignoredEntities.ToArray()));
            }
        }

        #endregion

        #region Detected Rooms

        /// <summary>
        /// Rebuilds SelectedComputableEntities from the grid's selected rows every time instead of
        /// applying a diff, and removes the old highlight first so only the current rows are
        /// highlighted.
        /// </summary>
        void detectedRoomGrid_SelectionChanged(object sender, EventArgs e)
        {
            if (!this.refreshDGV)
                return;

            uiBase.EntityBll.UnHighLight();

            List<ID> ids = new List<ID>();
            this.detectedRoomViewModel.SelectedComputableEntities.Clear();
            foreach (var item in this.detectedRoomGrid.SelectedItems)
            {
                if (item is Room room)
                {
                    this.detectedRoomViewModel.SelectedComputableEntities.Add(room);
                    ids.Add(room.Id);
                }
            }
            // Called before the empty check, so it runs even when nothing is selected.
            this.detectedRoomViewModel.ComputableEntitiesChanged();

            if (ids.HasNoElement())
            {
                return;
            }

            uiBase.EntityBll.HighLight(ids.ToArray());
        }

        #endregion

        #region Filter Rooms
        /// <summary>
        /// Creates the list of FilterInfo for Host Model/Floor/Room Type/Design Option
        /// Which will be used to bind to the Filter form
        /// </summary>
        /// <param name="entities"></param>
        /// <returns>List of FilterInfo</returns>
        private List<FilterInfo> BindRoomFilters(List<ComputableEntity> entities)
        {
            FilterInfo hostModelFilterInfo = new FilterInfo((int)RoomFilter.HostModel, "Host Model");
            FilterInfo floorFilterInfo = new FilterInfo((int)RoomFilter.Floor, "Floor");
            FilterInfo roomTypeFilterInfo = new FilterInfo((int)RoomFilter.RoomType, "Room Type");
            FilterInfo designOptionFilterInfo = new FilterInfo((int)RoomFilter.DesignOption, "Design Option");

            foreach (ComputableEntity entity in entities)
            {
                Room room = entity as Room;
                hostModelFilterInfo.AddFilterItem(entity.LinkedModelName);
                floorFilterInfo.AddFilterItem(entity.FloorName);
                roomTypeFilterInfo.AddFilterItem(room.RoomType);
                designOptionFilterInfo.AddFilterItem(entity.DesignOptionName);
            }

            return new List<FilterInfo> { hostModelFilterInfo, floorFilterInfo, roomTypeFilterInfo, designOptionFilterInfo };
        }

        /// <summary>
        /// Opens the Filters form without blocking, passing the earlier selection; the form's
        /// InvokeFilter event calls FilterRooms.
        /// </summary>
        private void Button_FilterRooms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (detectedRoomViewModel.ComputableEntities.HasNoElement())
                {
                    MessageBox.Show("Please detect Rooms to register first.", "No Rooms");
                    return;
                }

                List<FilterInfo> filters = BindRoomFilters(detectedRoomViewModel.ComputableEntities.ToList());
                List<FilterInfo> selectedFilters = this._selectedRoomFilters;

                Filters filtersForm = new Filters(filters, EntityType.Rooms, selectedFilters);
                filtersForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                filtersForm.InvokeFilter += new Filters.ApplyFilter(this.FilterRooms);
                filtersForm.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Filter Error");
            }
        }

        /// <summary>
        /// Looks up each category by the same names BindRoomFilters uses. A room passes when every
        /// category is either not applied or lists its value; values within one category are
        /// alternatives. Example: floors {L1, L2} plus room type {Office} keeps only Office rooms
        /// on L1 or L2.
        /// </summary>
        private void FilterRooms(List<FilterInfo> selectedFilters, string action)
        {
            FilterInfo hostModelFilterInfo = selectedFilters.Where(fi => fi.Category == "Host Model").FirstOrDefault();
            FilterInfo floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();
            FilterInfo roomTypeFilterInfo = selectedFilters.Where(fi => fi.Category == "Room Type").FirstOrDefault();
            FilterInfo designOptionFilterInfo = selectedFilters.Where(fi => fi.Category == "Design Option").FirstOrDefault();

            // The first filter captures the full detected list; every later filter starts from
            // that snapshot.
            if (this.unfilteredComputableEntities == null)
            {
                this.unfilteredComputableEntities = detectedRoomViewModel.ComputableEntities;
            }

            var roomList_Filtered = new List<ComputableEntity>();
            var rooms = new List<Room>();
            if (this.unfilteredComputableEntities != null)
            {
                // The cast to Room holds because every entry added by DetectUnRegisteredRooms is a
                // Room.
                rooms = (from t in unfilteredComputableEntities.ToList().Cast<Room>()
                         where (hostModelFilterInfo.FilterNotApplied || hostModelFilterInfo.FilteredItemNames.Contains(t.LinkedModelName))
                         where (floorFilterInfo.FilterNotApplied || floorFilterInfo.FilteredItemNames.Contains(t.FloorName))
                         where (roomTypeFilterInfo.FilterNotApplied || roomTypeFilterInfo.FilteredItemNames.Contains(t.RoomType))
                         where (designOptionFilterInfo.FilterNotApplied || designOptionFilterInfo.FilteredItemNames.Contains(t.DesignOptionName))
                         select t).ToList();
            }

            roomList_Filtered = rooms.Cast<ComputableEntity>().ToList();

            // Item counts are rebuilt from the filtered rooms and copied onto the user's choices,
            // so the form shows how many rooms each value now matches.
            List<FilterInfo> tempfilter = BindRoomFilters(roomList_Filtered);

            this._selectedRoomFilters = UpdateFilterItemCounts(tempfilter, selectedFilters);

            // The grid is replaced only for the "filterEntities" action; any other action only
            // updates the stored filters and counts.
            if (action == "filterEntities")
            {
                ObservableCollection<ComputableEntity> entities = new ObservableCollection<ComputableEntity>();

                foreach (var r in roomList_Filtered)
                {
                    entities.Add(r);
                }

                detectedRoomViewModel.ComputableEntities = entities;
            }
        }

        /// <summary>
        /// The in-built countering goes from 0, but when count 0 items, the filter form will not show the index item
        /// Here we straightaway replaced that with the count form the datatable
        /// </summary>
        /// <param name="tempfilter"></param>
        /// <param name="selectedFilters"></param>
        /// <returns></returns>
        private List<FilterInfo> UpdateFilterItemCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
        {
            if (selectedFilters != null && tempfilter != null)
            {
                foreach (var item in selectedFilters)
                {
                    var tempFilterItems = tempfilter.Where(x => x.Category == item.Category).Select(x => x.FilterItems).FirstOrDefault();
                    foreach (var subitem in item.FilterItems)
                    {
                        // This lookup assumes tempfilter has the same category; that holds here
                        // because both lists come from BindRoomFilters.
                        subitem.Count = tempFilterItems.Where(x => x.Name == subitem.Name).Select(x => x.Count).FirstOrDefault();
                    }
                }
            }
            return selectedFilters;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fills the registration template from the controls; the "None" attribute becomes an empty
        /// description.
        /// </summary>
        private void SetProperties(Room room)
        {
            room.BuildingName = this.buildingNamesControl.CurrentName;

            room.Description = this.attributeNamesControl.CurrentName == "None" ? "" : this.attributeNamesControl.CurrentName; // empty current config file doesn't have a value for room.Description

            room.PropertyType = this.propertyTypesControl.CurrentKey.Parse(roomState.PropertyType);

            roomWorkingPlaneControl?.GetDetail(room);
            roomADFTaldetecControl?.GetDetail(room);
        }

        #endregion

        #region PreSelectEntityRecived
        /// <summary>
        /// Handles PreSelect EntityRecived event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PreSelect_EntityRecived(object sender, EventArgs e)
        {
            try
            {
                SELLARIOEventArgs mbsArgs = e as SELLARIOEventArgs;
                if (mbsArgs != null)
                {
                    ID[] preSellectIds = mbsArgs.Data as ID[];
                    if (preSellectIds != null && preSellectIds.HasElement())
                    {
                        this.DetectUnRegisteredRooms(preSellectIds);

                        int count = preSellectIds.Count();
                        this._pBar.UpdateStatusBarLabel(count > 1 ? string.Format("{0} rooms detected.", count) : "1 room detected.");

                        return;
                    }
                }

                this._pBar.UpdateStatusBarLabel("No room detected.");
            }
            catch (Exception)
            {
                // Any exception ends in this generic message; the exception itself is not shown.
                System.Windows.MessageBox.Show("An error occurred while processing the selected rooms.", "Error", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Handle error event comes from BLL.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnEvents_BLLError(object sender, ErrorInfoArgs args)
        {
            // Writes the error message and details to the log using the format string.
            Helper.Logger.Log("\nError: {0}\nDetails: {1}\n", args.ErrorMessage, args.Details);
        }

        #endregion
    }
}
