/*
 * A WPF pane that finds amenity entities, lists them in a grid and registers the selected ones
 * inside one data-layer transaction. Entities come from the layer-wide detect button, a manual
 * pick command or the preselection control, and all three feed DetectUnRegisteredAmenity. That
 * method drops duplicates by building, floor and name and replaces the view model's list. Grid
 * selection drives SelectedComputableEntities and host highlighting, and the filter dialog narrows
 * the list against a saved unfiltered copy. Grid spacing and building name are kept in a
 * serialized state file that is loaded on initialization and saved on unload.
 */
#region IMPORTS
#region Dot Net
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
#endregion
#region Third-Party
#endregion
#region Autodesk.Revit
#endregion
#region SELLARIO
using BridaNex;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.CommonForms;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.ViewModel;
using ZENVELOR.WPFControls;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using SelreVel.Events;
using static SelreVel.UIBase.RevitUI;
using static BridaNex.Helper;
#endregion
#endregion IMPORTS

namespace SelreVel.View
{
	/// <summary>
	/// Interaction logic for RegisterAmenityRevit.xaml
	/// </summary>
	public partial class RegisterAmenityRevit : UserControl
	{
		#region Properties
		/// <summary>
		/// Host base that supplies the entity and amenity business objects used for detection,
		/// highlighting, name lookups and the building list.
		/// </summary>
		private ZENVELORBase uiBase;
		private string stateFilePath;
		/// <summary>
		/// Persisted user input holding grid spacing and building name; LoadState overwrites its
		/// Face on every load.
		/// </summary>
		private DrasaVan.DataAccessLayer.Framework.Amenity amenityState;

		private SelectEntitiesControl buildingNamesControl;
		private SelectEntitiesControl attributeNamesControl;

		/// <summary>
		/// Messages gathered during one RegisterAmenities run; cleared at its start and shown after
		/// the commit.
		/// </summary>
		private List<string> errors = new List<string>();
		/// <summary>
		/// Last filter choices, with counts refreshed from the filtered result, handed back to the
		/// dialog so it reopens with them; reset to null by every detection.
		/// </summary>
		private List<FilterInfo> _selectedAmenityFilters;
		private ComputableEntityViewModel detectedAmenityViewModel;
		/// <summary>
		/// Snapshot of the full detected list, taken on the first filter so later filters start
		/// from all detected amenities rather than the narrowed list; reset by detection, and
		/// registered amenities are removed from it.
		/// </summary>
		private ObservableCollection<ComputableEntity> unfilteredComputableEntities;
		public SELLARIOProgressBarViewModel _pBar;
		/// <summary>
		/// False while RegisterAmenities removes rows, so selection events raised meanwhile skip
		/// rebuilding selection and highlighting; the finally block restores it and reruns the
		/// handler once.
		/// </summary>
		private bool refreshDGV = true;
		#endregion

		#region Constructor, Load
		/// <summary>
		/// uiBase is stored before InitializeComponent so it is available to
		/// UserControl_Initialized, which reads it.
		/// </summary>
		public RegisterAmenityRevit(ZENVELORBase _uiBase, SELLARIOProgressBarViewModel pbar)
		{
			uiBase = _uiBase;
			_pBar = pbar;
			InitializeComponent();
		}

		private void UserControl_Initialized(object sender, EventArgs e)
		{
			// Must run first because the last step reads amenityState.GridSpacing.
			LoadState();

			PreSelectedCtrl.UIBase = uiBase;
			PreSelectedCtrl.FilterType = FilterType.Amenity;
			PreSelectedCtrl.QueryMode = ZENVELOR.WPFControls.CtrlEnum.PreselectionMode.Unregistered;

			this.buildingNamesControl = new SelectEntitiesControl(BridaNex.Helper.ParameterMapName.BuildingName, EntityType.Amenity, uiBase.EntityBll.BuildingIdsSortRef,
				"Building", "Building Name", uiBase, "", "");

			this.attributeNamesControl = new SelectEntitiesControl(ParameterMapName.AmenityName, EntityType.Amenity, uiBase.AmenityBll.AmenityAttributes,
				"Marks For Detect All", "Amenity Name", uiBase, "", "", false);

			this.grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
			this.grid_AmenityNameRow.Children.Add(attributeNamesControl);



			this.detectedAmenityViewModel = new ComputableEntityViewModel();
			this.DataContext = detectedAmenityViewModel;
			// Shows the saved spacing, or 0.2 when no state was loaded.
			amenity_GridSpacing.Text = ZENVELORHelper.UIHelper.WrapNumberToText(this.amenityState.GridSpacing, 2);
		}

		/// <summary>
		/// Fits the grid into the dialog minus fixed margins: a height of 700 gives 510, while 500
		/// gives 310, which is raised to the 400 minimum.
		/// </summary>
		public void ChangeGridHeight(double dialogHeight)
		{
			double minimumHeight = 400;
			double margins = 190;
			double gridHeight = dialogHeight - margins;
			this.detectedAmenityGrid.Height = Math.Max(minimumHeight, gridHeight);
		}
		#endregion
		#region State
		/// <summary>
		/// When deserialization yields null, a default state with GridSpacing 0.2 is used. Face is
		/// replaced afterwards in both cases.
		/// </summary>
		private void LoadState()
		{
			stateFilePath = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register", "AmenityRgst.UIN");
			this.amenityState = SerializationHelper.ProtoBufHelper.DeSerializeX<DrasaVan.DataAccessLayer.Framework.Amenity>(stateFilePath);
			if (this.amenityState == null)
			{
				this.amenityState = new DrasaVan.DataAccessLayer.Framework.Amenity() { GridSpacing = 0.2 };
			}

			amenityState.Face = new DrasaVan.DataAccessLayer.Framework.Face(null);
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			SaveState();
		}

		/// <summary>
		/// Copies the current UI values into the state before writing, so the file reflects what is
		/// on screen. The directory is created first so the write has a target folder.
		/// </summary>
		public void SaveState()
		{
			this.SetProperties(this.amenityState);
			string directoryLocation = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register");
			Directory.CreateDirectory(directoryLocation);
			stateFilePath = Path.Combine(directoryLocation, "AmenityRgst.UIN");
			SerializationHelper.ProtoBufHelper.SerializeX(this.amenityState, stateFilePath);
		}
		#endregion
		#region Layout
		/// <summary>
		/// Rebuilds SelectedComputableEntities from the grid's selected rows, keeping only Amenity
		/// items. Everything is unhighlighted first, so an empty selection leaves nothing
		/// highlighted. RegisterAmenities also calls this with null arguments.
		/// </summary>
		private void detectedAmenityGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

			if (!refreshDGV) { return; }

			uiBase.EntityBll.UnHighLight();

			// Add rest of the amenities to the list
			List<ID> ids = new List<ID>();
			this.detectedAmenityViewModel.SelectedComputableEntities.Clear();
			foreach (var item in this.detectedAmenityGrid.SelectedItems)
			{
				if (item is Amenity g)
				{
					detectedAmenityViewModel.SelectedComputableEntities.Add(g);
					ids.Add(g.Id);
				}
			}
			detectedAmenityViewModel.ComputableEntitiesChanged();

			if (ids.HasNoElement()) { return; }

			uiBase.EntityBll.HighLight(ids.ToArray());
		}

		#endregion

		#region Detection
		private void Button_DetectAllAmenity_Click(object sender, RoutedEventArgs e)
		{
			// Takes every entity on the "Amenities" layer.
			var data = uiBase.EntityBll.GetEntitiesByLayer("Amenities");
			DetectUnRegisteredAmenity(data);
		}

		/// <summary>
		/// Clears the filter state even when the input is empty, so a new detection discards
		/// earlier filtering; with no ids it returns with the grid unchanged. Null ids and native
		/// objects that are not Amenity are skipped, and each kept amenity gets its ID written
		/// back.
		/// </summary>
		private void DetectUnRegisteredAmenity(ID[] amenityIds)
		{
			_selectedAmenityFilters = null;
			unfilteredComputableEntities = null;
			if (amenityIds.HasNoElement()) { return; }
			HashSet<string> hsNamesInTheStack = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			int counter = 0;
			List<Amenity> list = new List<Amenity>();

			for (int i = 0; i < amenityIds.Length; i++)
			{
				var id = amenityIds[i];
				if (id == null) { continue; }
				Amenity amenity = id.NativeObject as Amenity;
				if (amenity == null) { continue; }

				amenity.Id = id;

				// if amenity has not been opened before, it wont happen in the daylight dll
				if (!amenity.IsFromLinkedModel && string.IsNullOrWhiteSpace(amenity.BuildingName))
				{
					// "Current" marks host-model amenities; it later decides whether the building
					// column is shown.
					amenity.BuildingName = "Current";
				}

				list.Add(amenity);
			}

			uiBase.AmenityBll.Sort(list);

			ObservableCollection<ComputableEntity> detectedAmenities = new ObservableCollection<ComputableEntity>();

			// Linked amenities without a building name fall into the empty-key group. They are not
			// listed; instead a warning reports how many distinct linked models they come from,
			// and their ids are logged.
			foreach (var keyValuePair in list.GroupBy(a => a.BuildingName).OrderBy(kvp => Helper.PadNumbers(kvp.Key)))
			{
				if (string.IsNullOrEmpty(keyValuePair.Key))
				{
					//find the ids of the warped link models
					var elementIds = keyValuePair.ToList().Select(w => w.LinkedModelId).Distinct().ToList();
					string message = $"{elementIds.Count} linked models have no Mark defined.\n";
					message += "Please check the log file for the element ids\n";
					message += "Please set them in Revit and try again";

					Helper.Logger.Log("Element Ids of the linked models without Mark\n" + string.Join(",", elementIds));

					ZENVELOR.WPFControls.View.SELLARIOMessageBox.ShowWarning("Linked Model Mark Empty", message);

				}
				else
				{
					// Within a building, amenities are grouped case-insensitively by building and
					// floor, then ordered by number-padded name.
					foreach (var buildingLevelKVP in keyValuePair.GroupBy(a => a.BuildingName.ToLower() + "_" + a.FloorName.ToLower()))
					{
						var sorted = buildingLevelKVP.Select(a => new { key = Helper.PadNumbers(a.Name), value = a }).OrderBy(p => p.key).Select(p => new KeyValuePair<string, Amenity>(p.value.Name, p.value));
						if (sorted.Count() > 0)
						{
							foreach (var item in sorted)
							{
								string key = item.Key;
								var am = item.Value;
								// When Tag is a string equal to Name, ignoring case, the key gets
								// a running counter: the first such "Lobby" becomes "Lobby1" and
								// the next one gets 2. The counter is shared across all groups in
								// one detection.
								if (am.Tag is string s && am.Name.Equals(s, StringComparison.OrdinalIgnoreCase))
								{ key = $"{key}{++counter}"; }

								string uniqueName = am.BuildingName + "_" + am.FloorName + "_" + key;
								// The set ignores case, so "A_L1_Room" and "a_l1_room" collide.
								// The first one is kept, and each later one is logged and left out
								// of the grid.
								if (hsNamesInTheStack.Contains(uniqueName))
								{
									list.Remove(am);
									Helper.Logger.Log(uniqueName + " cannot be registered because it has a duplicate name");
								}
								else
								{
									hsNamesInTheStack.Add(uniqueName);
									detectedAmenities.Add(am);
								}
							}
						}
					}
				}
			}

			// The first column is shown only when some amenity has a building other than
			// "Current".
			if (detectedAmenities.Any(a => a.BuildingName != "Current"))
			{ detectedAmenityGrid.Columns[0].Visibility = Visibility.Visible; }
			else
			{ detectedAmenityGrid.Columns[0].Visibility = Visibility.Collapsed; }

			detectedAmenityViewModel.ComputableEntities = detectedAmenities;
			// Selecting every row raises SelectionChanged, which fills SelectedComputableEntities
			// and highlights all detected amenities.
			this.detectedAmenityGrid.SelectAll();
		}

		private void Button_SelectAmenitiesManually_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Focuses the main window before the pick command starts. Any exception from
				// picking or detection is shown in a message box.
				Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
				var pickedIds = this.uiBase.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity);
				this.DetectUnRegisteredAmenity(pickedIds);
			}
			catch (Exception ex) { MessageBox.Show(ex.Message, "Selection Error"); }

		}
		#endregion

		#region Filters
		private void Button_FilterAmenities_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.detectedAmenityViewModel.ComputableEntities.HasNoElement())
				{
					MessageBox.Show("Please detect amenities to register first.", "No Amenities");
					return;
				}

				// Categories and counts come from the currently shown list, and the previous
				// choices are passed so the dialog restores them. The dialog is shown non-modally
				// and reports back through FilterAmenities.
				List<FilterInfo> tempFilter = BindAmenityFilters(detectedAmenityViewModel.ComputableEntities.ToList());
				List<FilterInfo> selectedFilter = this._selectedAmenityFilters;

				Filters filters = new Filters(tempFilter, EntityType.Amenity, selectedFilter)
				{
					StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
				};
				filters.InvokeFilter += FilterAmenities;
				filters.Show();
			}
			catch (Exception ex) { MessageBox.Show(ex.Message, "Filter Error"); }
		}

		/// <summary>
		/// Finds the three categories by their names, which must match those created in
		/// BindAmenityFilters. An amenity passes a category when that filter is not applied or when
		/// its linked model, floor or description is among the chosen names.
		/// </summary>
		private void FilterAmenities(List<FilterInfo> selectedFilters, string action)
		{
			FilterInfo hostModelFilterInfo = selectedFilters.Where(fi => fi.Category == "Host Model").FirstOrDefault();
			FilterInfo floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();
			FilterInfo amenityCategoryFilterInfo = selectedFilters.Where(fi => fi.Category == "Amenity Category").FirstOrDefault();

			List<Amenity> filteredAmenities = new List<Amenity>();
			if (unfilteredComputableEntities == null)
			{
				unfilteredComputableEntities = this.detectedAmenityViewModel.ComputableEntities;
			}
			if (unfilteredComputableEntities != null)
			{

				filteredAmenities =
					unfilteredComputableEntities.ToList().Cast<Amenity>().ToList()
					.Where(x => hostModelFilterInfo.FilterNotApplied || (hostModelFilterInfo.FilteredItemNames.Contains(x.LinkedModelName)))
					.Where(x => floorFilterInfo.FilterNotApplied || (floorFilterInfo.FilteredItemNames.Contains(x.FloorName)))
					.Where(x => amenityCategoryFilterInfo.FilterNotApplied || (amenityCategoryFilterInfo.FilteredItemNames.Contains(x.Description))).ToList();
			}

			var filteredAmenitiesRevised = filteredAmenities.Cast<ComputableEntity>().ToList();
			List<FilterInfo> tempFilter = BindAmenityFilters(filteredAmenitiesRevised);
			// Counts are recomputed over the filtered result and stored as the current choices.
			this._selectedAmenityFilters = UpdateFilterItemCounts(tempFilter, selectedFilters);

			// Only the "filterEntities" action replaces the grid list; any other action just
			// refreshes the counts.
			if (action == "filterEntities")
			{
				ObservableCollection<ComputableEntity> filteredAmenityCollection = new ObservableCollection<ComputableEntity>();

				foreach (var item in filteredAmenitiesRevised)
				{
					filteredAmenityCollection.Add(item);
				}
				detectedAmenityViewModel.ComputableEntities = filteredAmenityCollection;
			}
		}

		/// <summary>
		/// Builds the Host Model, Floor and Amenity Category filters with ids 1 to 3, adding each
		/// amenity's value once to each category.
		/// </summary>
		private List<FilterInfo> BindAmenityFilters(List<ComputableEntity> entities)
		{
			FilterInfo hostModelFilterInfo = new FilterInfo(1, "Host Model");
			FilterInfo floorFilterInfo = new FilterInfo(2, "Floor");
			FilterInfo amenityCategoryFilterInfo = new FilterInfo(3, "Amenity Category");
			foreach (var amenity in entities)
			{
				hostModelFilterInfo.AddFilterItem(amenity.LinkedModelName, true);
				floorFilterInfo.AddFilterItem(amenity.FloorName, true);
				amenityCategoryFilterInfo.AddFilterItem(amenity.Description, true);
			}
			List<FilterInfo> filterList = new List<FilterInfo> { hostModelFilterInfo, floorFilterInfo, amenityCategoryFilterInfo };
			return filterList;

		}

		/// <summary>
		/// For each chosen category, copies Count from the same-named item in the matching new
		/// category. A name missing from the new result gets 0. Mutates and returns
		/// selectedFilters, and returns it unchanged when either list is null.
		/// </summary>
		private List<FilterInfo> UpdateFilterItemCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
		{
			if (selectedFilters != null && tempfilter != null)
			{
				foreach (FilterInfo filterInfo in selectedFilters)
				{
					var selectedFilterItemsList = tempfilter.Where(x => x.Category == filterInfo.Category).Select(x => x.FilterItems).FirstOrDefault();

					foreach (FilterItem subItem in filterInfo.FilterItems)
					{
						subItem.Count = selectedFilterItemsList.Where(x => x.Name == subItem.Name).Select(x => x.Count).FirstOrDefault();
					}
				}
			}
			return selectedFilters;
		}
		#endregion

		#region ATTRIBUTES
		/// <summary>
		/// Only the building-name list is refreshed; any other map name is ignored.
		/// </summary>
		public void RefreshParameterList(BridaNex.Helper.ParameterMapName parameterMapName)
		{
			switch (parameterMapName)
			{
				case BridaNex.Helper.ParameterMapName.BuildingName:
					this.buildingNamesControl.UpdateEntries(this.uiBase.EntityBll.BuildingIdsSortRef);
					break;
				default:
					break;
			}
		}
		#endregion

		private void Button_RegisterAmenity_Click(object sender, RoutedEventArgs e)
		{
			// Registration is not run inline; it is handed to RevitContextHandler.Raise.
			RevitContextHandler.Raise(RegisterAmenities);
		}

		#region RegisterAmenity
		/// <summary>
		/// Uses the UI values as a template and clones it for each selected amenity, copying
		/// identity, floor and link fields. Entities with invalid floor characters or names already
		/// in use are skipped and reported. Each added amenity is removed from the grid and from
		/// the unfiltered copy. New building names are published before the commit, and errors are
		/// shown after it. On an exception, the error is logged and shown.
		/// </summary>
		private void RegisterAmenities()
		{
			if (this.detectedAmenityViewModel.SelectedComputableEntities.HasNoElement()) { MessageBox.Show("Please select the Amenity(s) to be registered."); return; }

			errors.Clear();
			refreshDGV = false;
			IConnectionDal tr = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

			try
			{

				TextBll textBll = new TextBll();

				// Template holding the building name and grid spacing from the UI; each clone
				// starts from these values.
				DrasaVan.DataAccessLayer.Framework.Amenity readText = new DrasaVan.DataAccessLayer.Framework.Amenity();
				this.SetProperties(readText);

				tr.StartTransaction();

				HashSet<string> newBuildingIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				List<Amenity> addedAmens = new List<Amenity>();
				// All existing names, which are compared with UniqueId to reject names already in
				// use.
				var allAmenityNames = this.uiBase.AmenityBll.GetNamesBy("-1", "-1", "-1");

				AmenityRegisterBll amenityBll = AmenityRegisterBll.GetInstance();
				foreach (ComputableEntity poly in this.detectedAmenityViewModel.SelectedComputableEntities)
				{

					var pp = poly as Amenity;
					if (pp == null)
					{ continue; }

					if (this.uiBase.EntityBll.HasInvalidLayerChars(pp.FloorName, out char c))
					{
						errors.Add($"Level name {pp.FloorName} has an invalid character: \"{c}\"");
						continue;
					}

					Amenity amenity = Helper.CloneObject(readText);
					amenity.Id = pp.Id;
					amenity.Name = pp.Name;
					amenity.FloorName = pp.FloorName;
					amenity.IsFromLinkedModel = pp.IsFromLinkedModel;
					amenity.LinkedModelId = pp.LinkedModelId;
					amenity.LinkedModelName = pp.LinkedModelName;
					if (pp.IsFromLinkedModel)
					{
						// Linked amenities keep their own building name when they have one;
						// otherwise the UI building name from the template stays.
						if (!string.IsNullOrWhiteSpace(pp.BuildingName))
						{
							amenity.BuildingName = pp.BuildingName;
						}
						// Building names that are new to both this run and the sort list are
						// collected, ignoring case.
						if (!newBuildingIds.Contains(amenity.BuildingName) && !uiBase.EntityBll.BuildingIdsSortRef.Contains(amenity.BuildingName, StringComparer.OrdinalIgnoreCase))
						{
							newBuildingIds.Add(amenity.BuildingName);
						}
					}
					// Counter-named entries, whose Tag equals Name, skip the name-in-use check.
					if (!(pp.Tag is string s && pp.Name.Equals(s, StringComparison.OrdinalIgnoreCase)))
					{
						if (allAmenityNames.Contains(amenity.UniqueId))
						{
							string noUniqueName = "Amenity name " + amenity.UniqueId + " is already in use. Please try another combination";
							errors.Add(noUniqueName);
							Helper.Logger.Log(noUniqueName);
							continue;
						}
					}
					if (amenityBll.Add(amenity, null, false, tr))
					{
						addedAmens.Add(amenity);
						// Recording the name makes a later amenity with the same UniqueId in this
						// run fail the check.
						allAmenityNames.Add(amenity.UniqueId);
						this.detectedAmenityViewModel.ComputableEntities.Remove(poly);
						unfilteredComputableEntities?.Remove(poly);
					}
				}

				if (newBuildingIds.HasElement())
				{
					// New building names are ordered with padded numbers before being appended.
					// The list is then pushed to the parameter list and this pane's control, and
					// the change event is raised for other listeners.
					string[] sortedRemainingValues = newBuildingIds.OrderBy(n => Helper.PadNumbers(n)).ToArray();
					uiBase.EntityBll.BuildingIdsSortRef.AddRange(sortedRemainingValues);

					uiBase.UpdateParameterList(ParameterMapName.BuildingName, uiBase.EntityBll.BuildingIdsSortRef);
					RefreshParameterList(ParameterMapName.BuildingName);

					SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Amenity, ParameterMapName.BuildingName);
				}
				tr.CommitTransaction();
				if (errors.Count > 0)
				{
					MessageBox.Show(string.Join("\n", errors), "Registration Errors");
				}
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
				MessageBox.Show(ex.Message);
			}
			finally
			{
				// Restores selection handling and reruns it once so the selection and highlights
				// match the rows that remain.
				refreshDGV = true;
				detectedAmenityGrid_SelectionChanged(null, null);
				tr?.Dispose(false);
			}
		}

		/// <summary>
		/// Used both when saving state and when building the registration template; the building
		/// name comes from the building control.
		/// </summary>
		private void SetProperties(DrasaVan.DataAccessLayer.Framework.Amenity amenity)
		{
			// An empty or invalid text falls back to 0.3, as the AutoCAD register pane does.
			double width = ZENVELORHelper.UIHelper.Parse(this.amenity_GridSpacing.Text, 0.3);

			amenity.BuildingName = this.buildingNamesControl.CurrentName;
			amenity.GridSpacing = width;
		}
		#endregion

		#region Events
		/// <summary>
		/// Detects from a nonempty ID array and reports how many ids were received, which can
		/// exceed the rows listed. Any other input reports that nothing was detected, and an
		/// exception shows a generic error.
		/// </summary>
		private void PreSelect_EntityRecived(object sender, EventArgs e)
		{
			try
			{
				if (e is SELLARIOEventArgs ev && ev.Data is ID[] ids && ids.HasElement())
				{
					this.DetectUnRegisteredAmenity(ids);
					int count = ids.Count();
					_pBar.UpdateStatusBarLabel(count > 1 ? string.Format("{0} amenities detected.", count) : "1 amenity detected.");
					return;
				}

				_pBar.UpdateStatusBarLabel("No amenity detected.");
			}
			catch (Exception)
			{
				MessageBox.Show("An error occurred while processing the selected amenities.", "Error",
					MessageBoxButton.OK, MessageBoxImage.Hand);
			}

		}
		#endregion
	}
}
