/*
 * Lets the user find registered amenities, show them in a data grid, narrow them by building and
 * floor, and then edit or unregister the selected rows. Every way of loading rows (query by names,
 * query all, pick in the drawing, preselection) replaces tmpAmenities and goes through
 * ShowAmenities, which sorts the list, binds it and resets the building/floor filters. Grid
 * selection fills the three name selectors and the grid-spacing box, and Update writes those
 * values back onto each selected amenity. It sends (changed amenity, pre-change clone) pairs to
 * ModifyAmenityVM, whose AmenityListChanged and AmenityNamesChanged events come back here to
 * refresh the grid and the dropdowns. The refreshDGV flag keeps the selection handler quiet while
 * a multi-row list is being bound.
 */
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELORHelper;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZENVELOR.WPFControls;
using CtrlEnum = ZENVELOR.WPFControls.CtrlEnum;
using ZENVELOR.WPFControls.View;
using ZENVELOR.Info;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms.View
{
    /// <summary>
    /// Interaction logic for ModifyAmenityCtrl.xaml
    /// </summary>
    public partial class ModifyAmenityCtrl : UserControl
    {
        ZENVELORBase uiBase;
        /// <summary>
        /// Persisted user input read by LoadState; only its GridSpacing is used here, to seed the
        /// grid-spacing box when the control initializes.
        /// </summary>
        Amenity amenityState;
        ModifyAmenityVM modifyAmenityVM;
        protected IConnectionDal conn;

        /// <summary>
        /// The three selectors serve twice: their current entries are the query keys in
        /// GetSelectedIDs and the new values in UpdateAmenity, and PopulateAmenitiesDetails writes
        /// selected rows back into them.
        /// </summary>
        SelectEntitiesControl buildingNamesControl;
        SelectEntitiesControl floorNamesControl;
        SelectEntitiesControl entityNamesControl;

		AmenityRegisterBll amntRgstBll;

		/// <summary>
		/// Selection of items in grid
		/// </summary>
		private List<FilterInfo> _selectedAmenityFilters;

		/// <summary>
		/// Tmp Amenity list to display in data grid. Without selected filter.
		/// </summary>
		protected List<Amenity> tmpAmenities = new List<Amenity>();
		/// <summary>
		/// Filtered Amenity list result to display in data grid
		/// </summary>
		private List<Amenity> filteredAmenities = new List<Amenity>();
		/// <summary>
		/// When false, AmenityGrid_SelectionChanged returns at once. ShowAmenities clears it for
		/// lists of more than one amenity, and each loading path sets it back to true before
		/// calling SelectAll, so that select-all fills the details once.
		/// </summary>
		private bool refreshDGV = true;

		/// <summary>
		/// Progress-bar view model whose status label reports how many amenities a preselection
		/// delivered.
		/// </summary>
		public SELLARIOProgressBarViewModel _pBar;

		/// <summary>
		/// The view-model events are wired before InitializeComponent; both handlers use controls
		/// that are only built later in UserControl_Initialized.
		/// </summary>
		public ModifyAmenityCtrl(ZENVELORBase uiBase, ModifyAmenityVM modifyAmenityVM, SELLARIOProgressBarViewModel progressBar)
        {
            this.uiBase = uiBase;
			_pBar = progressBar;

			this.modifyAmenityVM = modifyAmenityVM;
            this.modifyAmenityVM.AmenityListChanged += RefreshAmenityDataGrid;
            this.modifyAmenityVM.AmenityNamesChanged += RefreshAmenityNames;

            InitializeComponent();
        }

        /// <summary>
        /// LoadState must run before the grid-spacing box is filled, because that text comes from
        /// amenityState. The selectors are created in code, added to their grid rows, and given
        /// their "All ..." entries.
        /// </summary>
        void UserControl_Initialized(object sender, EventArgs e)
        {
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

			amntRgstBll = AmenityRegisterBll.GetInstance();

			LoadState();
            PreSelectedCtrl.UIBase = uiBase;
            PreSelectedCtrl.FilterType = FilterType.Amenity;
            PreSelectedCtrl.QueryMode = CtrlEnum.PreselectionMode.Registered;

            buildingNamesControl = new SelectEntitiesControl(ParameterMapName.Building, EntityType.Amenity,
                uiBase.EntityBll.BuildingIdsSortRef, "Building", "Building Name", uiBase, "", "All Buildings");
            floorNamesControl = new SelectEntitiesControl(ParameterMapName.Floor, EntityType.Amenity,
                uiBase.EntityBll.FloorIdsSortRef, "Floor", "Floor Name", uiBase, "", "All Floors", false);
            entityNamesControl = new SelectEntitiesControl(ParameterMapName.AmenityName, EntityType.Amenity,
                uiBase.AmenityBll.AmenityIdsSortRef, "Ref", "Entity Name", uiBase, "", "All Amenities", false);

            grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
            grid_EntityInfoFloorNameRow.Children.Add(floorNamesControl);
            grid_EntityInfoAmenityNameRow.Children.Add(entityNamesControl);

			textBox_GridSpacing.Text = UIHelper.WrapNumberToText(amenityState.GridSpacing, 2);
            PreSelectedCtrl.Visibility = modifyAmenityVM.GetControlVisibility("PreSelectedCtrl");

            // Closing the building or floor dropdown narrows the amenity-name dropdown to what
            // exists at that building/floor. Name changes do not feed back.
            buildingNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);
            floorNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);
        }

        /// <summary>
        /// Reads the saved input from UserInput\Register\AmenityRgst.UIN under the temp folder. If
        /// the deserializer returns null, a fresh Amenity with default values is used instead.
        /// </summary>
        private void LoadState()
        {
            string path = Path.Combine(Helper.GetTempFolder(), @"UserInput\Register\AmenityRgst.UIN");
            amenityState = SerializationHelper.ProtoBufHelper.DeSerializeX<Amenity>(path);
            if (amenityState == null)
            {
                amenityState = new Amenity();
                amenityState.LoadDefaultValues();
            }

            // Face is replaced with a new instance whether or not state was loaded, so no loaded
            // face data is kept.
            amenityState.Face = new Face();
        }


        /// <summary>
        /// Gives the grid the dialog height minus 200, but never less than 400. For example, a 700
        /// dialog gives 500 and a 550 dialog gives 400.
        /// </summary>
        public void ChangeGridHeight(double dialogHeight)
        {
            double minGridHeight = 400;

            amenityGrid.Height = Math.Max(minGridHeight, dialogHeight - (200));
        }

        /// <summary>
        /// Entries for "all" become the "-1" wildcard. Names are then fetched for the
        /// building/floor pair, and the reference after the last underscore is kept, deduplicated
        /// case-insensitively. For example, "B1_L2_Lobby" and "b1_l3_lobby" both give one "Lobby",
        /// and a name with no underscore is kept whole.
        /// </summary>
        private void BuildingOrFloorNameChanged(object sender, EventArgs args)
        {
            string buildingName = buildingNamesControl.CurrentName;
            string floorName = floorNamesControl.CurrentName;
            if (UIHelper.EntriesForAll.Contains(buildingName))
            {
                buildingName = "-1";
            }
            if (UIHelper.EntriesForAll.Contains(floorName))
            {
                floorName = "-1";
            }
            HashSet<string> names = uiBase.AmenityBll.GetNamesBy(buildingName, floorName, "-1"); // ID = -1 to get all name
            HashSet<string> amenityRef = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
            {
                try
                {
                    string refer = name.Split('_').Last();
                    if (!string.IsNullOrWhiteSpace(refer))
                    {
                        amenityRef.Add(refer);
                    }
                }
                catch (Exception) { }
            }
            // When no reference is found, the name dropdown keeps its previous entries rather than
            // being emptied.
            if (amenityRef.Count > 0)
            {
                List<string> sortedNames = Helper.SortByAlphaNumericRule(amenityRef);
                entityNamesControl.UpdateEntries(sortedNames, uiBase.AmenityBll.AmenityIdsSortRef, "All Amenities");
            }
        }

        private void RefreshAmenityNames(object sender, ParameterMapName parameterMapName)
        {
            RefreshParameterList(parameterMapName);
        }

        /// <summary>
        /// Used when new amenity param is mapped or saved
        /// </summary>
        public void RefreshParameterList(ParameterMapName parameterMapName)
        {
            switch (parameterMapName)
            {
                case ParameterMapName.Building:
                    buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null, "All Buildings");
                    break;
                case ParameterMapName.Floor:
                    floorNamesControl.UpdateEntries(uiBase.EntityBll.FloorIdsSortRef, null, "All Floors");
                    break;
                case ParameterMapName.AmenityName:
                    entityNamesControl.UpdateEntries(uiBase.AmenityBll.AmenityIdsSortRef, null, "All Amenities");
                    break;
            }
        }

        /// <summary>
        /// Passing "-1" for building, floor and name asks for every registered amenity. The UI-base
        /// toggle is switched on first and always switched off in finally, even when the query
        /// throws.
        /// </summary>
        private void Button_QueryAll_Click(object sender, RoutedEventArgs e)
        {
			try
            {
				ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);

				tmpAmenities = uiBase.AmenityBll.GetBy("-1", "-1", "-1");
                ShowAmenities();
                refreshDGV = true;
                // refreshDGV is already true here, so select-all runs the selection handler: it
                // fills the details, highlights the rows and updates the status count.
                amenityGrid.SelectAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Query All", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
            }
        }

        /// <summary>
        /// A non-empty list is sorted before binding. An empty list is still bound, so the grid
        /// clears, while a null list leaves the grid as it was.
        /// </summary>
        private void ShowAmenities()
        {
            if (tmpAmenities.HasElement())
            {
                if (tmpAmenities.Count > 1)
                {
                    refreshDGV = false;
                }
                uiBase.AmenityBll.Sort(tmpAmenities);
                BindEntitiesToDGV();
            }
            else if (tmpAmenities != null)
            {
                BindEntitiesToDGV();
            }
        }

        /// <summary>
        /// Clearing ItemsSource first forces a rebind even when the same list instance is assigned
        /// again.
        /// </summary>
        private void BindEntitiesToDGV(bool isFirstLoad = true)
        {
            amenityGrid.ItemsSource = null;
            List<string> cols = new List<string>();
            cols.Add("Ref.");
            // On a first load the filter selection is dropped and filteredAmenities becomes the
            // same list object as tmpAmenities, so the grid shows everything. A non-first load,
            // from FilterData, keeps the filtered list and the selected filters.
            if (isFirstLoad) //populate filters only on initial load
            {
                _selectedAmenityFilters = null;
                filteredAmenities = tmpAmenities;
                BindFilters(tmpAmenities.ToComputableEntity());
            }
            amenityGrid.ItemsSource = filteredAmenities;
        }
        // returns filters with updated counts matching filteredLocations
        private List<FilterInfo> UpdateCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
        {
            if (selectedFilters != null && tempfilter != null)
            {
                foreach (var item in selectedFilters)
                {
                    List<FilterItem> fis = tempfilter.Where(x => x.Category == item.Category).Select(x => x.FilterItems).FirstOrDefault();
                    foreach (var subitem in item.FilterItems)
                    {
                        subitem.Count = fis.Where(x => x.Name == subitem.Name).Select(x => x.Count).FirstOrDefault();
                    }
                }
            }
            return selectedFilters;
        }

        /// <summary>
        /// Counts are recomputed from the filtered rows, not the full list, so the stored selection
        /// shows how many rows each building or floor has within the current filter.
        /// </summary>
        private void SetTempFilter(List<FilterInfo> selectedFilters)
        {
            List<FilterInfo> tempfilter = BindFilters(filteredAmenities.ToComputableEntity());//Get counts based on filteredPolylines

            _selectedAmenityFilters = UpdateCounts(tempfilter, selectedFilters);
        }

        /// <summary>
        /// Builds exactly two categories, Building (id 0) and Floor (id 1), and each entity adds
        /// its building name and floor name to them.
        /// </summary>
        private List<FilterInfo> BindFilters(List<ComputableEntity> entities)
        {
            FilterInfo building = new FilterInfo(0, "Building");
            FilterInfo floor = new FilterInfo(1, "Floor");
            foreach (var entity in entities)
            {
                building.AddFilterItem(entity.BuildingName);
                floor.AddFilterItem(entity.FloorName);
            }
            return new List<FilterInfo>() { building, floor };
        }

        /// <summary>
        /// GetSelectedIDs returns building, floor and name in that order, which is the argument
        /// order GetBy takes. Unlike Query All, this path does not raise the UI-base toggle.
        /// </summary>
        private void Button_Query_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                amenityGrid.ItemsSource = null;
                List<string> selIDs = GetSelectedIDs("Amenities");
                tmpAmenities = uiBase.AmenityBll.GetBy(selIDs[0], selIDs[1], selIDs[2]);
                ShowAmenities();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Query", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Set even after a failed query, so the following select-all still drives the
            // selection handler.
            refreshDGV = true;

            amenityGrid.SelectAll();
            UpdateSelectedRowCount();
        }

        /// <summary>
        /// The main window gets focus so the user can pick in it. Select, Update and Unregister
        /// stay disabled while the pick command runs and are re-enabled in finally.
        /// </summary>
        private void Button_SelectAmenities_Click(object sender, RoutedEventArgs e)
        {
			try
            {
                BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
				button_SelectAmenities.IsEnabled = button_update.IsEnabled = button_UnRegister.IsEnabled = false;

				tmpAmenities = uiBase.AmenityBll.GetFromCommand("\nSelect amenities", true);

				ShowAmenities();
                refreshDGV = true;

                amenityGrid.SelectAll();
                UpdateSelectedRowCount();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Select polyline", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
				button_SelectAmenities.IsEnabled = button_update.IsEnabled = button_UnRegister.IsEnabled = true;
			}
        }

        /// <summary>
        /// Refused by CommandInProgress before any UI state changes. Only rows that are Amenity
        /// objects are collected, and the view model is called only when at least one was found.
        /// </summary>
        private void Button_UnRegister_Click(object sender, RoutedEventArgs e)
        {
            if (CommandInProgress())
            {
                return;
            }

			ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);

			List<Amenity> amenities = new List<Amenity>();

			try
            {
                foreach (var selectedItem in amenityGrid.SelectedItems)
                {
                    Amenity amenity = selectedItem as Amenity;
                    if (amenity != null)
                    {
                        amenities.Add(amenity);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Un-Register Amenity", MessageBoxButton.OK, MessageBoxImage.Error);
            }

			if (amenities.Count > 0)
			{
				modifyAmenityVM.UnregisterAmenities(amenities);
			}

			ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
		}

		/// <summary>
		/// Each selected amenity is cloned before UpdateAmenity changes it. The pair (changed
		/// amenity, pre-change clone) goes to the view model, which gets both the new and old
		/// values.
		/// </summary>
		private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            if (CommandInProgress())
            {
                return;
            }

            if (amenityGrid.SelectedItems.Count == 0)
            {
                MessageBox.Show("No amenity is selected.", "Update Amenity", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

			// The grid is locked along with the buttons so the selection cannot change while
			// SelectedItems is being iterated.
			button_update.IsEnabled = button_SelectAmenities.IsEnabled = button_UnRegister.IsEnabled = amenityGrid.IsEnabled = false;

			int errorCounter = 0;
            string errorID = "";
			ReportArgs e2 = new ReportArgs();
			List<KeyValuePair<Amenity, Amenity>> resultsToDb = new List<KeyValuePair<Amenity, Amenity>>();

			try
			{
				e2.Message = "Updating amenities";

				e2.TotalJobs = amenityGrid.SelectedItems.Count;

				e2.DisplayPopupMessage = true;
				uiBase.AmenityBll.Events.OnReportStarted(this, e2);

				Helper.Logger.Log(Environment.NewLine + e2.Message);
				foreach (var selectedItem in amenityGrid.SelectedItems)
                {
                    Amenity amenity = selectedItem as Amenity;
                    if (amenity != null)
                    {
                        errorID = amenity.UniqueId;
                        // A failure on one amenity is counted and logged. The loop then continues,
                        // and that amenity's pair is not sent to the view model.
                        try
                        {
                            Amenity clonedAmenity = Helper.CloneObject(amenity);

                            UpdateAmenity(amenity);

							resultsToDb.Add(new KeyValuePair<Amenity, Amenity>(amenity, clonedAmenity));
                        }
                        catch (Exception ex)
                        {
                            errorCounter++;
                            Helper.Logger.Log(string.Format("Cannot update Amenity: {0}{1}Error:{2}", errorID, Environment.NewLine, ex.Message));
                        }

                        // Progress is reported for every Amenity row, whether its update succeeded
                        // or not, so progress reaches TotalJobs when all selected rows are
                        // amenities.
                        uiBase.AmenityBll.Events.OnReportProgress(null, e2);
                    }
                }

                uiBase.AmenityBll.Events.OnReportCreated(this, null);

            }
            catch (Exception ex)
            {
                e2.ErrorMessage = string.Format("Cannot update amenity: {0}\nError: {1}", errorID, ex.Message);
                uiBase.AmenityBll.Events.OnReportError(this, e2);
            }
            finally
            {
				Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
				button_update.IsEnabled = button_SelectAmenities.IsEnabled = button_UnRegister.IsEnabled = amenityGrid.IsEnabled = true;
				ModifyDialogBase.ToggleUIBaseEvent?.Invoke(this, false);
			}

			// Runs after finally has restored the UI, and only when at least one update succeeded.
			if (resultsToDb.Count > 0)
			{
				modifyAmenityVM.UpdateAmenities(resultsToDb);
			}
		}

		/// <summary>
		/// For each name field, the selector's current text and the amenity's existing value both
		/// go to UIHelper.ParseEntityNames, which decides which one to keep. Grid spacing is parsed
		/// from the box with the amenity's own value as the fallback, which covers text such as
		/// "*VARIES*".
		/// </summary>
		private void UpdateAmenity(Amenity amenity)
		{
			amenity.Name = UIHelper.ParseEntityNames(entityNamesControl.CurrentName, amenity.Name);
			amenity.FloorName = UIHelper.ParseEntityNames(floorNamesControl.CurrentName, amenity.FloorName);
			amenity.BuildingName = UIHelper.ParseEntityNames(buildingNamesControl.CurrentName, amenity.BuildingName);
			double gridSpc = UIHelper.Parse(textBox_GridSpacing.Text, amenity.GridSpacing);
			amenity.GridSpacing = gridSpc;
		}

		private void RefreshAmenityDataGrid(object sender, EventArgs args)
        {
            // The view model passes the affected amenities as the sender. They are removed from
            // the cached and filtered lists and the grid is rebound to the filtered list, so the
            // query is not repeated against the database. Any other sender only refreshes the
            // current rows.
            if (sender is List<Amenity> amenities)
            {
                // remove from list to prevent from requery to db
                foreach (Amenity amenity in amenities)
                {
                    tmpAmenities.Remove(amenity);
                    // After a first load both fields are the same list object, so this second
                    // Remove finds nothing; it matters only once FilterData has built a separate
                    // filtered list.
                    filteredAmenities?.Remove(amenity);
                }

                amenityGrid.ItemsSource = filteredAmenities;
            }

            // Re-reads the row values, so property changes made by Update show without rebinding.
            amenityGrid.Items.Refresh();
        }

        /// <summary>
        /// Handles selections the user makes and the select-all after each load. It shows the first
        /// selected amenity's values, highlights the selection in the drawing and updates the
        /// "Selected: x of y" status.
        /// </summary>
        private void AmenityGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!refreshDGV)
            {
                return;
            }
            var selectedAmenities = amenityGrid.SelectedItems.Cast<Amenity>().ToList();
            PopulateAmenitiesDetails(selectedAmenities);
            uiBase.EntityBll.HighLight(selectedAmenities.ToComputableEntity());
            UpdateSelectedRowCount();
        }

        /// <summary>
        /// Blocks the action and shows a message whenever uiBase.EntityBll.IsPromptedForSelection
        /// is false. It returns false, letting the caller continue, only when that flag is true.
        /// </summary>
        private bool CommandInProgress()
        {
            if (!uiBase.EntityBll.IsPromptedForSelection)
            {
                MessageBox.Show("Selection command in progress");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns the selector texts into query keys: a blank entry or the "All ..." entry becomes
        /// "-1". The type argument forms the name placeholder, so "Amenities" matches "All
        /// Amenities".
        /// </summary>
        private List<string> GetSelectedIDs(string type)
        {
            string aTextBox = Convert.ToString(entityNamesControl.CurrentName);
            string fTextBox = Convert.ToString(floorNamesControl.CurrentName);
            string bTextBox = Convert.ToString(buildingNamesControl.CurrentName);
            string entryAll = string.Format("All {0}", type);
            if (string.IsNullOrWhiteSpace(bTextBox) || bTextBox == "All Buildings")
            {
                bTextBox = "-1";
            }
            if (string.IsNullOrWhiteSpace(fTextBox) || fTextBox == "All Floors")
            {
                fTextBox = "-1";
            }
            if (string.IsNullOrWhiteSpace(aTextBox) || aTextBox == entryAll)
            {
                aTextBox = "-1";
            }
            return new List<string>() { bTextBox, fTextBox, aTextBox };
        }

        /// <summary>
        /// The "varies" markers are cleared first so a previous multi-selection does not leave them
        /// on. The first amenity's values are shown, and any later amenity that differs switches
        /// that field to varies. For example, two rows on the same building but different floors
        /// mark only the floor selector.
        /// </summary>
        private void PopulateAmenitiesDetails(List<Amenity> amenities)
        {
            if (amenities.HasNoElement())
            {
                return;
            }
            buildingNamesControl.ToggleVariesEntry(false);
            floorNamesControl.ToggleVariesEntry(false);
            entityNamesControl.ToggleVariesEntry(false);
            Amenity selamenity = amenities[0];

            buildingNamesControl.SetCurrentEntry(selamenity.BuildingName);
            floorNamesControl.SetCurrentEntry(selamenity.FloorName);
            entityNamesControl.SetCurrentEntry(selamenity.Name);
            textBox_GridSpacing.Text = UIHelper.WrapNumberToText(selamenity.GridSpacing, 3);
            label_Area.Content = UIHelper.WrapNumberToText(selamenity.Face.Area, 3);

            if (amenities.Count == 1)
            {
                return;
            }

            foreach (var amenity in amenities)
            {
                if (amenity.BuildingName.IsNotSameAs(selamenity.BuildingName))
                {
                    buildingNamesControl.ToggleVariesEntry(true);
                }

                if (amenity.FloorName.IsNotSameAs(selamenity.FloorName))
                {
                    floorNamesControl.ToggleVariesEntry(true);
                }

                if (amenity.Name.IsNotSameAs(selamenity.Name))
                {
                    entityNamesControl.ToggleVariesEntry(true);
                }

                // Grid spacing is compared exactly, while area goes through Amenity.IsEqual.
                if (amenity.GridSpacing != selamenity.GridSpacing)
                {
                    textBox_GridSpacing.Text = "*VARIES*";
                }

                if (!Amenity.IsEqual(amenity.Face.Area, selamenity.Face.Area))
                {
                    label_Area.Content = "*VARIES*";
                }
            }
        }

        /// <summary>
        /// An empty grid clears the status; otherwise it reads like "Selected: 3 of 10".
        /// </summary>
        private void UpdateSelectedRowCount()
        {
            if (amenityGrid.Items.Count == 0)
            {
                ModifyDialogBase.StatusMessageChangedEvent(this, "");
                return;
            }
            ModifyDialogBase.StatusMessageChangedEvent(this, string.Format("Selected: {0} of {1}", amenityGrid.SelectedItems.Count, amenityGrid.Items.Count));
        }

        /// <summary>
        /// Opens the modal WinForms filter dialog with its right edge at the mouse pointer and its
        /// top at the pointer's height. Its categories come from the full tmpAmenities list, and
        /// the earlier selection is passed in. It is disposed once it closes.
        /// </summary>
        private void Button_Filter_Click(object sender, RoutedEventArgs e)
        {
            Filters f = new Filters(BindFilters(tmpAmenities.ToComputableEntity()), EntityType.Amenity, _selectedAmenityFilters)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };
            f.Location = new System.Drawing.Point(System.Windows.Forms.Control.MousePosition.X - f.Width,
                System.Windows.Forms.Control.MousePosition.Y);
            f.InvokeFilter += new Filters.ApplyFilter(FilterData);
            // show form to user
            f.ShowDialog();
            f.Dispose();
        }

        /// <summary>
        /// A row is kept when each of the Building and Floor categories is either not applied or
        /// contains the row's name. For example, Building = {B1} with Floor not applied keeps every
        /// B1 amenity. The status compares the result with the full list, as in "Filtered 4 of 12".
        /// </summary>
        private void FilterData(List<FilterInfo> selectedFilters, string action)
        {
            FilterInfo buildingFilterInfo = selectedFilters.Where(fi => fi.Category == "Building").FirstOrDefault();
            FilterInfo floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();

            filteredAmenities = tmpAmenities
                                .Where(x => buildingFilterInfo.FilterNotApplied || buildingFilterInfo.FilteredItemNames.Contains(x.BuildingName))
                                .Where(x => floorFilterInfo.FilterNotApplied || floorFilterInfo.FilteredItemNames.Contains(x.FloorName))
                                .ToList();

            int totalAmenities = tmpAmenities.Count;
            int filteredAmenitiesCount = filteredAmenities.Count;

            // Only the "filterEntities" action rebinds the grid; any other action only refreshes
            // the stored filter counts below.
            if (action == "filterEntities")
            {
                BindEntitiesToDGV(false);
                amenityGrid.SelectAll();
                ModifyDialogBase.StatusMessageChangedEvent(this, string.Format("Filtered {0} of {1}", filteredAmenitiesCount, totalAmenities));
            }

            SetTempFilter(selectedFilters);

        }

		/// <summary>
		/// The grouping menu items hand the work to the view model. Only the selected-rows variant
		/// gathers grid rows and reports errors here.
		/// </summary>
		private void MenuItem_GroupCreateAll_Click(object sender, RoutedEventArgs e)
		{
			modifyAmenityVM.CreateAGAllGroup();
		}

		private void MenuItem_GroupClearAll_Click(object sender, RoutedEventArgs e)
        {
            modifyAmenityVM.ClearAllAmenityGroups();
		}

		private void MenuItem_GroupByAmenitySelected_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				List<Amenity> amenities = new List<Amenity>();
				foreach (var selectedItem in amenityGrid.SelectedItems)
				{
					if (selectedItem is Amenity amenity)
					{
						amenities.Add(amenity);
					}
				}

				modifyAmenityVM.CreateGroupByAmenitySelected(amenities);
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
				MessageBox.Show(ex.Message);
			}
		}

		private void MenuItem_GroupByBuildingName_Click(object sender, RoutedEventArgs e)
		{
			// The key is the lower-cased building name, so "Tower A" and "tower a" fall into one
			// group.
			Func<Amenity, string> func = r => r.BuildingName.ToLower();
			modifyAmenityVM.CreateGroup(func);
		}

		/// <summary>
		/// Clears any status text left by another tab each time the control is loaded.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ModifyDialogBase.StatusMessageChangedEvent(this, string.Empty);
        }

		/// <summary>
		/// Preselect entities event method
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void preSelect_EntityRecived(object sender, EventArgs e)
		{
			try
			{
				// Only SELLARIOEventArgs carrying a non-empty ID array load rows. Each ID's native
				// object becomes a row, and the label reads "N amenities detected." for more than
				// one and "1 amenity detected." otherwise. Any other event reports that no amenity
				// was detected.
				if(e is SELLARIOEventArgs data)
				{
					if (data.Data is ID[] ids && ids.HasElement())
					{
						// store amenities of the ids in tmpAmenities list
						// show amenities in data grid
						tmpAmenities = new List<Amenity>();
						foreach (var id in ids)
						{
							tmpAmenities.Add(id.NativeObject as Amenity);
						}
						ShowAmenities();
						refreshDGV = true;
						int amenityCount = ids.Count();
						_pBar.UpdateStatusBarLabel($"{(amenityCount > 1 ? $"{amenityCount} amenities detected." : "1 amenity detected.")}");

						return;
					}
				}

				_pBar.UpdateStatusBarLabel("No amenity detected.");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred while processing the selected entities.",
				   "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
