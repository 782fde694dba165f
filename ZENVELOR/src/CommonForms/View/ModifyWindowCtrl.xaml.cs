/*
 * Lets the user find registered windows, edit their shared properties and pass edits,
 * unregistration, grouping and drawing markers on to a ModifyWindowVM. A query, a pick in the
 * drawing or a preselection fills tmpWindows, ShowWindows sorts and binds it, and BindFilters
 * turns the list into filter categories whose choices FilterData uses to narrow it into
 * filteredWindows, which the grid shows. Selecting rows loads the first window's values into the
 * name selectors and the offset, factor, glazing and PartO sub-controls, and marks values that
 * differ across the selection as *VARIES*. Update writes those values back into every selected
 * window. The refreshDGV flag holds back selection handling while a list is bound, and view model
 * events call back into this control to refresh names, the grid or run an update.
 */
using MahApps.Metro.IconPacks;
using BridaNex;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.GetEntity;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls;
using CtrlEnum = ZENVELOR.WPFControls.CtrlEnum;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.View.WindowProperties;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WPFControls.ViewModel.WindowProperties;
using ZENVELORHelper;
using ZENVELORHelper.WPFCustomControls;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static BridaNex.Helper;
using static DrasaVan.DataAccessLayer.Framework.Entity;
using Window = DrasaVan.DataAccessLayer.Framework.Window;
using Vector = DrasaVan.DataAccessLayer.Framework.Vector;

namespace ZENVELOR.CommonForms.View
{
	/// <summary>
	/// Interaction logic for ModifyWindowCtrl.xaml
	/// </summary>
	public partial class ModifyWindowCtrl
	{
		private ZENVELORBase uiBase;
		protected IConnectionDal conn;
		protected bool deleting;
		/// <summary>
		/// While false, WindowGrid_SelectionChanged returns at once; ShowWindows clears it for
		/// lists of more than one window and the query handlers set it back before SelectAll, so
		/// the whole list is highlighted and loaded in one selection pass.
		/// </summary>
		private bool refreshDGV = true;
		/// <summary>
		/// The full result of the last query, pick or preselection; filteredWindows is the subset
		/// the grid shows and the filter dialog is built from this full list.
		/// </summary>
		protected List<Window> tmpWindows = new List<Window>();
		protected List<Room> tmpRooms = new List<Room>();
		protected List<Amenity> tmpAmenities = new List<Amenity>();
		protected bool windowIDsChanged;
		protected bool windowGTsChanged;
		protected WindowRegisterBll winRgstBll;
		/// <summary>
		/// Holds a window only when exactly one row is selected (set in PopulateWindowDetails),
		/// otherwise null; the set-offset-from-model button refuses to run without it.
		/// </summary>
		public Window SelectedWindow;
		/// <summary>
		/// Built in UserControl_Initialized; their CurrentName text both narrows queries in
		/// GetSelectedIDs and is written into each window by UpdateWindow.
		/// </summary>
		private SelectEntitiesControl buildingNamesControl;
		private SelectEntitiesControl floorNamesControl;
		private SelectEntitiesControl entityNamesControl;
		private SelectEntitiesControl attributeNamesControl;

		private WindowOffsetsControl windowOffsetsControl;
		private WindowFactorsControl windowFactorsControl;
		private WindowGlazingControl windowGlazingControl;
		private WindowPartOControl windowPartOControl;
		/// <summary>
		/// Starting values read from disk by LoadState and handed to the offset, factor and glazing
		/// controls when they are built.
		/// </summary>
		private Window windowState;
		private ModifyWindowVM modifyWindowVM;

        /// <summary>
        /// The choices last made in the Filters dialog, reset to null when a new list is bound;
        /// they are passed back to the dialog to restore its state and their counts are refreshed
        /// after an update.
        /// </summary>
        private List<FilterInfo> _selectedWindowFilters;
        private List<Window> filteredWindows = new List<Window>();

        public SELLARIOProgressBarViewModel _pBar;

        /// <summary>
        /// Subscribes to the view model right away; the Loaded and Unloaded handlers below keep
        /// exactly one subscription while the control is on screen and none after it is removed.
        /// </summary>
        public ModifyWindowCtrl(ZENVELORBase uiBase, ModifyWindowVM modifyWindowVM, SELLARIOProgressBarViewModel progressBar)
		{
			this.uiBase = uiBase;
            _pBar = progressBar;
            this.modifyWindowVM = modifyWindowVM;
			this.modifyWindowVM.WindowListChanged += RefreshWindowDataGrid;
			this.modifyWindowVM.WindowNamesChanged += RefreshWindowNames;
			this.modifyWindowVM.IdentifyPaneRequested += OnIdentifyPaneRequested;
			this.modifyWindowVM.UpdateWindowsRequested += OnUpdateWindowsRequested;

			InitializeComponent();
			Loaded += (s, e) => AttachViewModelEvents();
			Unloaded += (s, e) => DetachViewModelEvents();
		}

		/// <summary>
		/// Event handlers are detached when the control is unloaded and again here, because the
		/// view model holds references to this control.
		/// </summary>
		~ModifyWindowCtrl()
		{
			if (modifyWindowVM != null)
			{
				modifyWindowVM.WindowListChanged -= RefreshWindowDataGrid;
				modifyWindowVM.WindowNamesChanged -= RefreshWindowNames;
				modifyWindowVM.IdentifyPaneRequested -= OnIdentifyPaneRequested;
				modifyWindowVM.UpdateWindowsRequested -= OnUpdateWindowsRequested;
			}
		}

		private void DetachViewModelEvents()
		{
			modifyWindowVM.WindowListChanged -= RefreshWindowDataGrid;
			modifyWindowVM.WindowNamesChanged -= RefreshWindowNames;
			modifyWindowVM.IdentifyPaneRequested -= OnIdentifyPaneRequested;
			modifyWindowVM.UpdateWindowsRequested -= OnUpdateWindowsRequested;
		}

		private void AttachViewModelEvents()
		{
			// Removing first keeps a single subscription per handler, because the constructor has
			// already subscribed and Loaded can fire again after an unload; removing a handler
			// that is not attached does nothing.
			DetachViewModelEvents();
			modifyWindowVM.WindowListChanged += RefreshWindowDataGrid;
			modifyWindowVM.WindowNamesChanged += RefreshWindowNames;
			modifyWindowVM.IdentifyPaneRequested += OnIdentifyPaneRequested;
			modifyWindowVM.UpdateWindowsRequested += OnUpdateWindowsRequested;
		}

		private void UserControl_Initialized(object sender, EventArgs e)
		{
			// Must run before the sub-controls are created, because windowState is passed into
			// them below.
			LoadState();

			PreSelectedCtrl.UIBase = uiBase;
			PreSelectedCtrl.FilterType = FilterType.Window;
			PreSelectedCtrl.QueryMode = CtrlEnum.PreselectionMode.Registered;
			// Read before the selectors are built; if the window id list is empty the names are
			// refreshed in the background at the end of this method.
			bool hasNoElements = uiBase.WindowBll.WinIdsSortRef.HasNoElement();

			// The "All ..." entries stand for no restriction; GetSelectedIDs and
			// BuildingOrFloorNameChanged turn them into "-1" before querying.
			buildingNamesControl = new SelectEntitiesControl(ParameterMapName.Building, EntityType.Window,
				 uiBase.EntityBll.BuildingIdsSortRef, "Building", "Building Name",
				    uiBase, "", "All Buildings", true);

			floorNamesControl = new SelectEntitiesControl(ParameterMapName.Floor, EntityType.Window,
				 uiBase.EntityBll.FloorIdsSortRef, "Floor", "Floor Name",
				  uiBase, "", "All Floors");

			entityNamesControl = new SelectEntitiesControl(ParameterMapName.WINDOW, EntityType.Window,
				     uiBase.WindowBll.WinIdsSortRef, "Ref", "Entity Name",
				  uiBase, "", "All Windows");

			attributeNamesControl = new SelectEntitiesControl(ParameterMapName.Attribute, EntityType.Window,
				 uiBase.WindowBll.WindowAttributes, "Attribute", "Attribute",
				     uiBase, "", "None" );

			grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
			grid_EntityInfoFloorNameRow.Children.Add(floorNamesControl);
			grid_EntityInfoWindowNameRow.Children.Add(entityNamesControl);
			grid_EntityInfoAttributeNameRow.Children.Add(attributeNamesControl);
			// Only building and floor changes refill the window-name list; name and attribute
			// changes have no such hook.
			buildingNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);
			floorNamesControl.SubscribeToDropDownClosed(BuildingOrFloorNameChanged);

			windowOffsetsControl = new WindowOffsetsControl(windowState);
			// The view model decides which optional panels and menus are shown.
			OverrideFloorNamePanel.Visibility = this.modifyWindowVM.GetControlVisibility("OverrideFloorNamePanel");
			windowOffsetsControl.ReCalculateOffsetPanel.Visibility = this.modifyWindowVM.GetControlVisibility("ReCalculateOffsetPanel");
			PreSelectedCtrl.Visibility = this.modifyWindowVM.GetControlVisibility("PreSelectedCtrl");

			DesignOptionMenu.Visibility = this.modifyWindowVM.GetControlVisibility("DesignOptionMenu");
			DesignOptionPanel.Visibility = this.modifyWindowVM.GetControlVisibility("DesignOptionPanel");

			expander_parto.Visibility = this.modifyWindowVM.GetControlVisibility("PartOControl");
			Menu_OpenPlanView.Visibility = this.modifyWindowVM.GetControlVisibility("Menu_OpenPlanView");

			AttachToRoomsPanel.Visibility = this.modifyWindowVM.GetControlVisibility("AttachToRoomsPanel");

			// The offset-from-model handler is attached only when its panel is visible, so a
			// hidden panel's button has no effect.
			if(windowOffsetsControl.ReCalculateOffsetPanel.Visibility == Visibility.Visible)
			{
                windowOffsetsControl.Button_SetOffsetFromModel.Click += Button_SetOffsetFromModel_Click;
            }

			expander_calcPoint.Content = windowOffsetsControl;
			windowFactorsControl = new WindowFactorsControl(windowState);
			expander_factors.Content = windowFactorsControl;

			Dictionary<string, double> glazingList = uiBase.EntityBll.GetParameterMap(ParameterMapName.GlassTransmittance);
			windowGlazingControl = new WindowGlazingControl(windowState, glazingList, uiBase);
			expander_glazing.Content = windowGlazingControl;
			// The PartO control exists only when its expander is visible; UpdateWindow uses a
			// null-conditional call and PopulateWindowDetails checks the same visibility before
			// touching it.
			if(expander_parto.Visibility == Visibility.Visible)
			{
				windowPartOControl = new WindowPartOControl(uiBase, modifyWindowVM);
				expander_parto.Content = windowPartOControl;
			}

			// link windowFactor vm to windowGlazing vm
			if (windowFactorsControl.DataContext is WindowFactorsVM wfvm)
			{
				// Removing before adding keeps one subscription, so a maintenance factor change in
				// the factors view model reaches the glazing control once.
				wfvm.MaintenanceFactorChangeEvent -= windowGlazingControl.UpdatedMaintenanceFactor;
				wfvm.MaintenanceFactorChangeEvent += windowGlazingControl.UpdatedMaintenanceFactor;
			}

			if (hasNoElements)
			{
				// The name refresh runs on a worker thread so the panel can open without waiting
				// for it.
				Task.Run(() =>
				{
					modifyWindowVM.RefreshWindowNames();
				});
			}
		}

		public void ChangeGridHeight(double dialogHeight, double reservedHeight)
		{
			// Keeps the grid at least 450 high; for example a 900 dialog with 300 reserved gives
			// 600, while 700 with 300 reserved gives 400 and is raised to 450.
			double minHeight = 450;
			windowGrid.Height = Math.Max(minHeight, (dialogHeight - reservedHeight));
		}

        private void LoadState()
        {
			// The saved input lives under Helper.GetTempFolder() at
			// UserInput/Register/WindowRgst.UIN.
			var saveLocation = Path.Combine(Helper.GetTempFolder(), "UserInput", "Register", "WindowRgst.UIN");

            windowState = SerializationHelper.ProtoBufHelper.DeSerializeX<Window>(saveLocation);
            // A missing or unreadable file gives null here, in which case a fresh window with
            // default values is used.
            if (windowState == null)
            {
                windowState = new Window();
                windowState.LoadDefaultValues();
            }

            // These four fields are overwritten whatever was saved, so every session starts with
            // an empty face and the same centre and glazing options.
            windowState.Face = new Face(null);
            windowState.VSCDaylightHeightCenterOption = true;
            windowState.IsSecondaryGlazing = false;
            windowState.IsSeWindowCentre = false;
        }

        private void BuildingOrFloorNameChanged(object sender, EventArgs args)
		{
			var buildingName = buildingNamesControl.CurrentName;
			var floorName = floorNamesControl.CurrentName;

            // "All" entries become "-1"; the third "-1" passed to GetNamesBy leaves the window
            // name itself open.
            if (UIHelper.EntriesForAll.Contains(buildingName))
            {
                buildingName = "-1";
            }
            if (UIHelper.EntriesForAll.Contains(floorName))
            {
                floorName = "-1";
            }

            var entityGroupNames = uiBase.WindowBll.GetNamesBy(buildingName, floorName, "-1");
			var refNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string s in entityGroupNames)
			{
				try
				{
					// Only the text after the last underscore is kept, e.g. "B1_L02_W07" gives
					// "W07"; the set ignores case, so "w07" and "W07" make one entry.
					var sLast = s.Split('_').Last();
					if (!string.IsNullOrWhiteSpace(sLast))
					{
						refNames.Add(sLast);
					}
				}
				catch { } // nothing to do
			}

			// When no names are found the window-name list keeps its previous entries rather than
			// being emptied.
			if (refNames.Count > 0)
			{
				var sorted = Helper.SortByAlphaNumericRule(refNames);
				entityNamesControl.UpdateEntries(sorted, uiBase.WindowBll.WinIdsSortRef, "All Windows");
			}
		}

		/// <summary>
		/// Changes the Building or Floor Names will be refreshed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="parameterMapName"></param>
		private void RefreshWindowNames(object sender, ParameterMapName parameterMapName)
		{
			RefreshParameterList(parameterMapName);
		}

		/// <summary>
		/// Places one text per inner pane of every selected window, numbered from 1 within each
		/// window, on a dedicated layer at the pane's centre and facing along its normal, with
		/// height 0.012.
		/// </summary>
		private void OnIdentifyPaneRequested(object sender, EventArgs args)
		{
			double textHeight = 0.012;
			string textLayerName = "SELLARIO_WindowPaneInfo";
			List<Text> paneTexts = new List<Text>();

			try
			{
				foreach (Window win in windowGrid.SelectedItems.Cast<Window>().ToList())
				{
					var count = 0;
					foreach (Face ip in win.Face.InnerFaces)
					{
						// With a pane group name of G1 and an area of 1.349 the text reads "Pane 1
						// : G1,  Area 1.35 ".
						Text t = new Text(string.Format("Pane {0} : {1},  Area {2:F2} ", ++count, ip.GroupName, ip.Area), ip.Centre, ip.Normal);
						t.LayerName = textLayerName;
						t.Height = textHeight;

						paneTexts.Add(t);
					}
				}

				// The texts are handed over only after all windows are processed; an exception in
				// the loop is swallowed, so then no texts are created at all.
				modifyWindowVM.CreatePaneTexts(paneTexts);
			}
			catch { }//Nothing to do. 
		}

		private void OnUpdateWindowsRequested(object sender, EventArgs args)
		{
			// Reuses the Update button path, which also disables the buttons during the update and
			// refreshes the saved filter counts.
			Button_Update_Click(sender, new RoutedEventArgs());
		}

		public void RefreshParameterList(ParameterMapName parameterMapName)
		{
			// Each case reloads one selector from its source list; map names not listed here are
			// ignored.
			switch (parameterMapName)
			{
				case ParameterMapName.Building:
					buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null, "All Buildings");
					break;

				case ParameterMapName.Floor:
					floorNamesControl.UpdateEntries(uiBase.EntityBll.FloorIdsSortRef, null, "All Floors");
					break;

				case ParameterMapName.WINDOW:
					entityNamesControl.UpdateEntries(uiBase.WindowBll.WinIdsSortRef, null, "All Windows");
					break;

				case ParameterMapName.Attribute:
					attributeNamesControl.UpdateEntries(uiBase.WindowBll.WindowAttributes, null, "None");
					break;

				case ParameterMapName.GlassTransmittance:
					var glazingList = uiBase.EntityBll.GetParameterMap(ParameterMapName.GlassTransmittance);
					windowGlazingControl.UpdateEntries(glazingList);
					break;
			} // end of switch
		}

		#region Window
		/// <summary>
		/// Gets all the windows in the database
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_QueryAll_Click(object sender, RoutedEventArgs e)
		{
			// The toggle event is raised with true before the query and with false in finally, so
			// it is reset even when the query fails.
			ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
			try
			{
				windowGrid.ItemsSource = null;

				// "-1" for building, floor and name queries every registered window.
				tmpWindows = uiBase.WindowBll.GetBy("-1", "-1", "-1");
				ShowWindows();
				UpdateSelectedRowCount();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Query All", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
            }
			// ShowWindows may have cleared refreshDGV; setting it before SelectAll lets that one
			// selection change highlight and load all rows.
			refreshDGV = true;
			windowGrid.SelectAll();
		}

		private void UpdateSelectedRowCount()
		{
			// Shows nothing for an empty grid, otherwise e.g. "Selected: 3 of 10".
			ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, windowGrid.Items.Count == 0 ? "" : $"Selected: {windowGrid.SelectedItems.Count} of {windowGrid.Items.Count}");
		}

		/// <summary>
		/// Gets the windows associated with selects Building, Floor, RefNames
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Button_Query_Click(object sender, RoutedEventArgs e)
		{
			ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
			try
			{
				windowGrid.ItemsSource = null;
				// The list holds building, floor and window name in that order, with "-1" for any
				// left at its "All" entry.
				List<string> res = GetSelectedIDs("Windows"); // get the filters
				tmpWindows = uiBase.WindowBll.GetBy(res[0], res[1], res[2]);
				ShowWindows();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Query", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			refreshDGV = true;
			windowGrid.SelectAll();
			// Unlike Query All there is no finally here; the toggle is reset after the catch has
			// handled any error.
			ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
		}

		private void Button_SelectWindows_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The main window is focused first so the user can pick windows there; the prompt
				// text is passed to GetFromCommand.
				Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
				tmpWindows = uiBase.WindowBll.GetFromCommand("\nSelect windows", true);
				ShowWindows();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Select Windows", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			refreshDGV = true;
			windowGrid.SelectAll();
		}

		/// <summary>
		/// Shows a message and returns true when EntityBll.IsPromptedForSelection is false; callers
		/// then stop.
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

		private void Button_SetOffsetFromModel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (SelectedWindow == null)
				{
					MessageBox.Show("No window has been selected. Please select one and only one window.");
					return;
				}
				// Shows the wall thickness help before the two points are picked.
				MessageFrm.Show(Properties.Resources.wallthickness, "Set Wall Thickness", System.Windows.Forms.MessageBoxButtons.OK, MessageSection.Functions.Register_Win_OffsetFromModel);

				Point3D point1 = uiBase.EntityBll.GetPointFromCommand("Pick the First point.");
				Point3D point2 = uiBase.EntityBll.GetPointFromCommand("Pick the Second point.");

				// Either pick can come back null; then nothing is changed.
				if (point1 == null || point2 == null)
				{
					MessageBox.Show("Please Pick two points on the front and back side of the wall and try again.");
					return;
				}

				var pFront = point1;
				var pBack = point2;

				// Clears the recalculate-offsets option so the values set here are not replaced by
				// recalculated ones on the next selection.
				windowOffsetsControl.checkBox_ReCalculateOffsets.IsChecked = false;
				Vector v = new Vector(pFront, pBack);
				// A negative dot product means the vector from the first to the second pick
				// opposes the window normal; swapping makes the result independent of the order in
				// which the two wall faces were picked.
				if (v.Dot(SelectedWindow.Face.Normal) < 0)
				{
					// vector from pFrontSide to pBackSide is opposite of window's normal vector
					// swap points so front is back and back is front
					var temp = pFront;
					pFront = pBack;
					pBack = temp;
				}

				LightVector frontPoint = pBack.ToLightVector();
				LightVector backPoint = pFront.ToLightVector();
				// The midpoint between the two picks is used for the ADF offset.
				LightVector adfPosition = (frontPoint + backPoint) * 0.5;

				// Each offset is the negated signed distance from the plane through the face
				// centre with the face normal; a signed distance of -0.2504 becomes
				// Helper.Round(0.2504, 3).
				Plane plane = new Plane(SelectedWindow.Face.Centre.ToLightVector(), SelectedWindow.Face.Normal.ToLightVector());
				var win = new Window();

				// The current text box values are copied into a blank window first, so only the
				// three offset kinds change when it is written back; nothing is stored until
				// Update is pressed.
				windowOffsetsControl.GetDetail(win);
				win.VSCOffset = Helper.Round(-plane.SignedDistanceTo(frontPoint), 3);
				// SE and Sun offsets share one value, from the second of the two points used.
				win.SEOffset = win.SunOffset = Helper.Round(-plane.SignedDistanceTo(backPoint), 3);
				win.ADFOffset = Helper.Round(-plane.SignedDistanceTo(adfPosition), 3);

				windowOffsetsControl.SetDetail(win, null);
				MessageBox.Show("The offsets have been updated on the text boxes.\nPlease Press Update to save the new offsets.", "Set Offset");
			}
			#region Catch
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message, "Set Offset", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			#endregion
		}

		private void Button_Unregister_Click(object sender, RoutedEventArgs e)
		{
			// The deleting flag marks that an unregister is in progress.
			deleting = true;
			if (CommandInProgress()) { return; }
            int error = 0;
            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, true);
			// The progress report is sized by the number of selected rows.
			ReportArgs args = new ReportArgs() { Message = "UnRegistering windows", TotalJobs = windowGrid.SelectedItems.Count };
			List<Window> selectedWindows = new List<Window>();
			uiBase.WindowBll.Events.OnReportStarted(null, args);

			try
			{
				foreach (object item in windowGrid.SelectedItems)
				{
					if (item is Window window)
					{
						selectedWindows.Add(window);
					}
				}
				uiBase.WindowBll.Events.OnReportCreated(this, null);
				if (error > 0)
				{
					throw new Exception($"Cannot unregister {error} of {args.TotalJobs} windows. See the log file for details.");
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "UnRegister Window", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			// Only windows actually found among the selected rows are sent; the view model does
			// the unregistering.
			if(selectedWindows.Count > 0)
			{
				this.modifyWindowVM.UnregisterWindows(selectedWindows);
			}
			deleting = false;
            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(sender, false);
        }

        /// <summary>
        /// Unregisters every selected window inside one transaction on conn, which is disposed in
        /// finally whether or not the work succeeded.
        /// </summary>
        protected virtual void DeleteWindows()
		{
			int error = 0;
			ReportArgs args = new ReportArgs() { Message = "UnRegistering windows", TotalJobs = windowGrid.SelectedItems.Count };
			uiBase.WindowBll.Events.OnReportStarted(null, args);
			List<ID> ids = new List<ID>();
            List<Window> wins = new List<Window>();

			try
			{
				conn.StartTransaction();
				foreach (object item in windowGrid.SelectedItems)
				{
					if (item is Window window)
					{
                        ids.Add(window.Face.Id);
                        // A failed delete is counted and logged and the loop goes on with the next
                        // window.
                        if (!winRgstBll.Delete(window, true, conn))
						{
							error++;
							Helper.Logger.Log("Cannot unregister window: ", window.UniqueId);
						}
						else
                        {
                            wins.Add(window);

                            //Lets remove the window from the global windows list. So when we make changes to Rooms
                            //we dont overwrite the rooms.
                            tmpWindows.RemoveAll(w => w.Id.HandleId == window.Id.HandleId);

                            uiBase.WindowBll.SetRoom(uiBase.RoomBll, window, conn);
							// The room is resolved first; its window id list and stored reference
							// are cleared only when they still contain this window's face id,
							// compared by HandleId.
							if (window.Room != null && window.Room.WinIds.Exists(id => id.HandleId == window.Face.Id.HandleId))
							{
								uiBase.RoomBll.RemoveWindowsRef(window.Room, window.Face.Id);
								window.Room.WinIds.RemoveAll(id => id.HandleId == window.Face.Id.HandleId);
							}
						}

						uiBase.WindowBll.Events.OnReportProgress(null, args);
					}
				}
				// Rebinds to tmpWindows, from which the deleted windows were removed above.
				windowGrid.ItemsSource = tmpWindows;
				windowGrid.Items.Refresh();
				conn.CommitTransaction();

                // Unhighlights every id that was attempted, including those whose delete failed.
                uiBase.EntityBll.UnHighLight(ids.ToArray());
                tmpRooms?.Clear();
                uiBase.WindowBll.Events.OnReportCreated(this, null);

                // Thrown after the commit, so windows that were deleted stay deleted and the
                // message reports the failures, e.g. "Cannot unregister 2 of 5 windows".
                if (error > 0)
                {
                    throw new Exception($"Cannot unregister {error} of {args.TotalJobs} windows. See the log file for details.");
                }
            }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "UnRegister Window", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		private void ShowWindows()
		{
			// An empty or null result leaves the grid as it was.
			if (tmpWindows.HasElement())
			{
				// A single window keeps refreshDGV set, so binding it loads its details at once.
				if (tmpWindows.Count > 1)
				{
					refreshDGV = false;
				}
				uiBase.WindowBll.Sort(tmpWindows);
                BindEntitiesToDGV();
            }
		}

        /// <summary>
        /// With isFirstLoad false (used by FilterData) the current filteredWindows is shown without
        /// resetting the filters.
        /// </summary>
        private void BindEntitiesToDGV(bool isFirstLoad = true)
        {
			windowGrid.ItemsSource = null;
			if (isFirstLoad)
			{
                _selectedWindowFilters = null; // reset the filters
				// With no filter, filteredWindows refers to the same list as tmpWindows.
				filteredWindows = tmpWindows; //no filter applied yet.
				BindFilters(tmpWindows.ToComputableEntity());
			}
			windowGrid.ItemsSource = filteredWindows;
		}

		/// <summary>
		/// Reads the three selectors and maps blank text or the "All ..." entry to "-1"; type
		/// "Windows" makes the name entry to skip "All Windows".
		/// </summary>
		private List<string> GetSelectedIDs(string type)
		{
			string refNameUpdated = Convert.ToString(entityNamesControl.CurrentName);
			string floorNameUpdated = Convert.ToString(floorNamesControl.CurrentName);
			string buildingNameUpdated = Convert.ToString(buildingNamesControl.CurrentName);

			string filter = $"All {type}";

			#region Filter Update
			if (string.IsNullOrWhiteSpace(buildingNameUpdated) || buildingNameUpdated == "All Buildings")
			{
				buildingNameUpdated = "-1";
			}

			if (string.IsNullOrWhiteSpace(floorNameUpdated) || floorNameUpdated == "All Floors")
			{
				floorNameUpdated = "-1";
			}

			if (string.IsNullOrWhiteSpace(refNameUpdated) || refNameUpdated == filter)
			{
				refNameUpdated = "-1";
			}
			#endregion

			return new List<string>() { buildingNameUpdated, floorNameUpdated, refNameUpdated };
		}

		/// <summary>
		/// Builds one category per window property with one item per distinct value seen; the
		/// category names must match the ones FilterData looks up, or those filters never take
		/// effect.
		/// </summary>
		private List<FilterInfo> BindFilters(List<ComputableEntity> entities)
		{
			FilterInfo buildingFilterInfo = new FilterInfo(0, "Building");
			FilterInfo floorFilterInfo = new FilterInfo(1, "Floor");
			FilterInfo inclinationFilterInfo = new FilterInfo(2, "Inclination Type");
			FilterInfo vscCalcCenterFilterInfo = new FilterInfo(3, "VSC/APSH Calc Point On Centre?");
			FilterInfo seCalcCenterFilterInfo = new FilterInfo(4, "SE Calc Point On Centre?");
			FilterInfo attachedToRoomFilterInfo = new FilterInfo(5, "Attached To Room?");
			FilterInfo glazingTransmittanceFilterInfo = new FilterInfo(6, "Glazing Transmittance");
			FilterInfo glazingMultiplierFilterInfo = new FilterInfo(7, "Glazing Multiplier");
			FilterInfo maintenanceFactorFilterInfo = new FilterInfo(8, "Maintenance Factor");
			FilterInfo glazedAreaBiggerFilterInfo = modifyWindowVM.CreateGlazedAreaFilter(9);
			FilterInfo designOptionFilterInfo = modifyWindowVM.CreateDesignOptionFilter(10);

			foreach (var entity in entities)
			{
				var win = entity as Window;

				buildingFilterInfo.AddFilterItem(entity.BuildingName);
				floorFilterInfo.AddFilterItem(entity.FloorName);
				// A face that is neither vertical nor horizontal is counted as inclined.
				inclinationFilterInfo.AddFilterItem(win.Face.IsVertical() ? "Vertical" : win.Face.IsHorizontal() ? "Horizontal" : "Inclined");
				vscCalcCenterFilterInfo.AddFilterItem(win.VSCDaylightHeightCenterOption ? "Yes" : "No");
				seCalcCenterFilterInfo.AddFilterItem(win.IsSeWindowCentre ? "Yes" : "No");
				attachedToRoomFilterInfo.AddFilterItem(win.Room != null ? "Yes" : "No");
				// Numbers are turned into text with WrapNumberToText, 3 digits for transmittance
				// and 2 for the others; FilterData uses the same calls so item names match.
				glazingTransmittanceFilterInfo.AddFilterItem(win.GlazingTransmitance.WrapNumberToText(3));
				glazingMultiplierFilterInfo.AddFilterItem(win.GlazeMulitplier.WrapNumberToText(2));
				maintenanceFactorFilterInfo.AddFilterItem(win.MaintenanceFactor.WrapNumberToText(2));
				
				// Uses a 0.1 tolerance: an area of 5.2 against 5.0 at registration gives "Yes",
				// 5.05 gives "No".
				glazedAreaBiggerFilterInfo?.AddFilterItem(win.Area > win.Face.AreaAtReg + 0.1 ? "Yes" : "No");
				designOptionFilterInfo?.AddFilterItem(entity.DesignOptionName);
			}

            // The nine fixed categories always appear; the glazed-area and design-option ones are
            // added only when the view model created them.
            var filters =  new List<FilterInfo>
                    {
                        buildingFilterInfo,
                        floorFilterInfo,
                        inclinationFilterInfo,
                        vscCalcCenterFilterInfo,
                        seCalcCenterFilterInfo,
                        attachedToRoomFilterInfo,
                        glazingTransmittanceFilterInfo,
                        glazingMultiplierFilterInfo,
                        maintenanceFactorFilterInfo,
                    };

			if(glazedAreaBiggerFilterInfo != null)
			{
				filters.Add(glazedAreaBiggerFilterInfo);
			}

			if (designOptionFilterInfo != null)
			{
				filters.Add(designOptionFilterInfo);
			}
			return filters;
		}
		
		private void WindowGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!refreshDGV) { return; }

			// Existing highlights are cleared before the new selection is highlighted.
			uiBase.EntityBll.UnHighLight();
			List<Window> selected = windowGrid.SelectedItems.Cast<Window>().ToList();
			// Windows are reloaded only when the recalculate checkbox is ticked and the first
			// selected window is flagged for recalculation.
			if (windowOffsetsControl.checkBox_ReCalculateOffsets.IsChecked.GetValueOrDefault() && 
				selected.HasElement() && 
				selected[0].RecalculateOffsets)
			{//Lets Recalculate the offsets
				selected = uiBase.WindowBll.Reload(selected);
			}
			PopulateWindowDetails(selected);
			uiBase.EntityBll.HighLight(selected.ToComputableEntity());
			UpdateSelectedRowCount();
		}

		private void Button_Update_Click(object sender, RoutedEventArgs e)
		{
			// The three action buttons stay disabled while the update runs.
			button_SelectWindows.IsEnabled = button_Unregister.IsEnabled = button_Update.IsEnabled = false;

			UpdateWindows();

			// Refreshes the counts of the saved filter choices so the dialog shows numbers
			// matching the edited windows.
			SetTempFilter(_selectedWindowFilters);

            button_SelectWindows.IsEnabled = button_Unregister.IsEnabled = button_Update.IsEnabled = true;
        }

		protected bool AbortMaintenanceFactorUpdate()
		{
			int val1 = UIHelper.Parse("0", 0);
			if (val1 != 0)
			{
				List<Window> wins = new List<Window>();
				foreach (object item in windowGrid.SelectedItems)
				{
					if (item is Window window)
					{
						wins.Add(window);
					}
				}
				int oldWin = CheckWindowFileVersion(wins, "1.4.0.0");
				if (oldWin > 0)
				{
					MessageBoxResult result = MessageBox.Show(
						$"There are {oldWin} windows which are older than file version 1.4.0.0.\nAfter update, they will use MF based on the 3 factors which will alter the results.\nTo keep the results same, use Daylight loss as 0% which will change the MF to be 100%.\n\n" +
						"Press OK to Update or Cancel to Abort.",
						"Old Version Windows", MessageBoxButton.OKCancel);

					if (result == MessageBoxResult.Cancel)
					{
						return true;
					}
				}
			}
			return false;
		}

		protected int CheckWindowFileVersion(List<Window> wins, string fileVersion)
		{
			List<string> arr = new List<string>();
			if (wins.HasElement())
			{
				foreach (Window win in wins)
				{
					if (Helper.CompareVer(win.FileVersion, fileVersion) < 0)
					{
						arr.Add(win.UniqueId + " (V: " + win.FileVersion + ")");
					}
				}
				if (arr.Count > 0)
				{
					Helper.Logger.Log("The below windows are older than version " + fileVersion);
					Helper.Logger.Log(string.Join(", ", arr));
				}
			}
			return arr.Count;
		}

		/// <summary>
		/// Copies the panel's values into one window: each name goes through
		/// UIHelper.ParseEntityNames with the selector's text and the window's current value, then
		/// each sub-control writes its own fields.
		/// </summary>
		private void UpdateWindow(Window window)
		{
			window.Name = UIHelper.ParseEntityNames(entityNamesControl.CurrentName, window.Name);
			window.FloorName = UIHelper.ParseEntityNames(floorNamesControl.CurrentName, window.FloorName);
			window.BuildingName = UIHelper.ParseEntityNames(buildingNamesControl.CurrentName, window.BuildingName);
			window.Description = UIHelper.ParseEntityNames(attributeNamesControl.CurrentName, window.Description);
			// The attribute selector shows "None" for an empty description, so it is stored back
			// as empty.
			if (window.Description == "None")
			{
				window.Description = "";
			}
			window.OverrideFloorName = checkBox_OverrideFloorName.IsChecked.Value;
			windowOffsetsControl?.GetDetail(window);
			windowFactorsControl?.GetDetail(window);
			windowGlazingControl?.GetDetail(window);
			windowPartOControl?.GetDetail(window);
		}

		/// <summary>
		/// Applies the panel's values to every selected window, then passes all edited windows to
		/// the view model at once; a window that throws is counted, logged and skipped.
		/// </summary>
		protected virtual void UpdateWindows()
		{
			if (windowGrid.SelectedItems.Count == 0)
			{
				MessageBox.Show("No window is selected", "Update Window", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}
            ModifyDialogBase.ToggleUIBaseEvent?.Invoke(this, true);
            int error = 0;
			int count = windowGrid.SelectedItems.Count;
			List<KeyValuePair<Window, Window>> updates = new List<KeyValuePair<Window, Window>>();
			ReportArgs args = new ReportArgs();
			try
			{
				args.Message = $"Updating {windowGrid.SelectedItems.Count} windows";
				args.TotalJobs = count;
				args.DisplayPopupMessage = true;
				uiBase.WindowBll.Events.OnReportStarted(null, args);
				Helper.Logger.Log(Environment.NewLine + args.Message);
				foreach (object item in windowGrid.SelectedItems)
				{
					if (item is Window window)
					{
						try
						{
							// The copy taken before editing is paired with the edited window, so
							// the view model gets each window's new and previous state.
							var winRef  = Helper.CloneObject(window);
							UpdateWindow(window);
							updates.Add(new KeyValuePair<Window, Window>(window, winRef));
						}
						#region Catch
						catch (Exception ex)
						{
							error++;
							Helper.Logger.Log($"Cannot update window: {window.UniqueId}{Environment.NewLine}Error:{ex.Message}");
						}
						#endregion
                        uiBase.WindowBll.Events.OnReportProgress(null, args);
					}
				}
				uiBase.WindowBll.Events.OnReportCreated(this, null);
			}
			catch (Exception ex)
			{
				// Reports a failure of the whole loop through the report error event rather than a
				// message box.
				args.ErrorMessage = "Error occurred when updating window" + count.EntityCountSuffix() + "\nError: " + ex.Message;
				uiBase.WindowBll.Events.OnReportError(null, args);
			}
			finally
			{
                // Buttons, grid and toggle are restored in finally, so a failure still leaves the
                // panel usable.
                button_SelectWindows.IsEnabled = button_Unregister.IsEnabled = button_Update.IsEnabled = true;

                windowGrid.IsEnabled = true;
                ModifyDialogBase.ToggleUIBaseEvent?.Invoke(this, false);
            }

			if (updates.Count > 0)
			{
				this.modifyWindowVM.UpdateWindows(updates);

				tmpRooms?.Clear();
			}
			else
			{
				// With nothing updated the grid is emptied.
				windowGrid.ItemsSource = null;
				windowGrid.Items.Refresh();
			}
		}

		/// <summary>
		/// A window list as sender means those windows are gone: they are removed from both the
		/// full and the filtered list; any other sender re-runs selection handling to reload the
		/// details.
		/// </summary>
		private void RefreshWindowDataGrid(object sender, EventArgs args)
		{
			if (sender is List<Window> selected)
			{
				foreach (Window win in selected)
				{
					tmpWindows.Remove(win);
					filteredWindows.Remove(win);
				}
				windowGrid.ItemsSource = filteredWindows;
			}
			else
			{
				WindowGrid_SelectionChanged(null, null);
			}
			windowGrid.Items.Refresh();
		}

        /// <summary>
        /// Copies current counts into the saved filter choices: each chosen item takes the count of
        /// the same name in the same category of the fresh list, or 0 when that name no longer
        /// occurs, e.g. floor "L1" from 4 to 3 and a vanished "L2" to 0.
        /// </summary>
        private List<FilterInfo> UpdateCounts(List<FilterInfo> tempfilter, List<FilterInfo> selectedFilters)
		{
			if (selectedFilters != null && tempfilter != null)
			{
				foreach (var item in selectedFilters) //Update the counts of seleceted filters
				{
                    var originalItemList = tempfilter.Where(x => x.Category == item.Category).Select(x => x.FilterItems).FirstOrDefault();
					foreach (var subitem in item.FilterItems)
					{
						subitem.Count = originalItemList.Where(x => x.Name == subitem.Name).Select(x => x.Count).FirstOrDefault();
					}
				}
			}
			return selectedFilters;
		}

		private void SetTempFilter(List<FilterInfo> selectedFilters)
		{
			// The fresh categories come from the windows currently shown, not from the full list.
			var tempfilter = BindFilters(filteredWindows.ToComputableEntity());

			_selectedWindowFilters = UpdateCounts(tempfilter, selectedFilters);
		}

		public void Events_EntityUpdated(object sender, EntityArgs args)
		{
			// Forwards the update only when exactly one LabelFrm is open, looked up by the form
			// name "LabelFrm".
			if (System.Windows.Forms.Application.OpenForms.OfType<LabelFrm>().Count() == 1)
			{
				(System.Windows.Forms.Application.OpenForms["LabelFrm"] as LabelFrm)?.Events_EntityUpdated(sender, args);
			}
		}

		/// <summary>
		/// Loads the panel from the first window and, for more than one, compares each window with
		/// it and marks differences as *VARIES*; the sub-controls receive each window paired with
		/// the first.
		/// </summary>
		public void PopulateWindowDetails(List<Window> wins)
		{
			// Attach-to-rooms is enabled again below only for a single selection.
			button_AttachToRooms.IsEnabled = false;
			if(wins.HasNoElement())
			{
				return;
			}

			try
			{
                // Clears earlier *VARIES* marks before the new selection is compared.
                buildingNamesControl.ToggleVariesEntry(false);
				floorNamesControl.ToggleVariesEntry(false);
				entityNamesControl.ToggleVariesEntry(false);
				attributeNamesControl.ToggleVariesEntry(false);

				Window win0 = wins[0];
				SelectedWindow = wins.Count == 1 ? win0 : null;
				windowOffsetsControl.SetDetail(win0);
				windowFactorsControl.SetDetail(win0);
				windowGlazingControl.SetDetail(win0, null);

				buildingNamesControl.SetCurrentEntry(win0.BuildingName);
				floorNamesControl.SetCurrentEntry(win0.FloorName);
				entityNamesControl.SetCurrentEntry(win0.Name);
				attributeNamesControl.SetCurrentEntry(string.IsNullOrWhiteSpace(win0.Description) ? "None" : win0.Description);
				checkBox_OverrideFloorName.IsChecked = win0.OverrideFloorName;
				label_StructuralArea.Content = $"{win0.Face.Area:F2}";
				// The glazed area shown is Area times GlazeMulitplier, e.g. 2.5 × 0.8 = 2.00.
				label_GlazedArea.Content = $"{(win0.Area * win0.GlazeMulitplier):F2}";

				// Rooms are looked up for several windows at once, or for one window whose room is
				// not yet loaded, before the room id is shown.
				if (wins.Count > 1 || win0.Room == null)
				{
					uiBase.WindowBll.SetRoom(uiBase.RoomBll, wins, null, false); //Get Multiple Rooms						
				}

				label_AttachedRoom.Text = win0.RoomUniqueId;
				textBlock_DesignOptionName.Text = win0.DesignOptionName;

				if (expander_parto.Visibility == Visibility.Visible)
				{
					windowPartOControl.SetDetail(win0);
				}

				if (wins.Count == 1)
				{
					button_AttachToRooms.IsEnabled = true;
				}
				else
				{
					foreach (Window win in wins)
					{						
						if(win.BuildingName.IsNotSameAs(win0.BuildingName)) buildingNamesControl.ToggleVariesEntry(true);
						if (win.FloorName.IsNotSameAs(win0.FloorName)) floorNamesControl.ToggleVariesEntry(true);
						if (win.Name.IsNotSameAs(win0.Name)) entityNamesControl.ToggleVariesEntry(true);
						if (win.Description.IsNotSameAs(win0.Description)) attributeNamesControl.ToggleVariesEntry(true);

						windowOffsetsControl.SetDetail(win, win0);
						windowFactorsControl.SetDetail(win, win0);
						windowGlazingControl.SetDetail(win, win0);
						// Areas are compared with IsEqual rather than exact equality.
						if (!IsEqual(win.Face.Area, win0.Face.Area))
						{
							label_StructuralArea.Content = "*VARIES*";
						}
						if (!IsEqual(win.Area * win.GlazeMulitplier, win0.Area * win0.GlazeMulitplier))
						{
							label_GlazedArea.Content = "*VARIES*";
						}
						if (win.RoomUniqueId != win0.RoomUniqueId)
						{
							label_AttachedRoom.Text = "*VARIES*";
						}
						if(win.DesignOptionName != win0.DesignOptionName)
						{
							textBlock_DesignOptionName.Text = "*VARIES*";
						}
						if (expander_parto.Visibility == Visibility.Visible)
						{ 
							windowPartOControl.SetDetail(win, win0);
						}
					}
				}
			}
			#region Catch
			catch (Exception ex)
			{
				// Any error is logged and reported in a generic message; the fields filled up to
				// that point stay as they are.
				MessageBox.Show("Something went wrong while populating window information.", "Modify Window", MessageBoxButton.OK, MessageBoxImage.Error);
				Helper.Logger.Log(ex, "");
			}
			#endregion
		}

		#endregion

		private void Button_Filter_Click(object sender, RoutedEventArgs e)
		{
			// The dialog lists categories from the full query result and restores the previous
			// choices.
			var forms = new Filters(BindFilters(tmpWindows.ToComputableEntity()), EntityType.Window, _selectedWindowFilters)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.Manual
            };

            // Opens to the left of the mouse pointer: its right edge sits at the pointer's X.
            forms.Location = new System.Drawing.Point(
				System.Windows.Forms.Control.MousePosition.X - forms.Width, 
				System.Windows.Forms.Control.MousePosition.Y);

			forms.InvokeFilter += new Filters.ApplyFilter(FilterData);
			forms.ShowDialog();
			forms.Dispose();
		}

		/// <summary>
		/// Applies the chosen categories to tmpWindows in a chain of Where clauses; a window stays
		/// only if it passes every category, and a category left unapplied lets all windows
		/// through.
		/// </summary>
		private void FilterData(List<FilterInfo> selectedFilters, string action)
		{
			// Looked up by the same category names BindFilters gives; the last two may be null,
			// which the conditions further down allow for.
			var buildingFilterInfo = selectedFilters.Where(fi => fi.Category == "Building").FirstOrDefault();
			var floorFilterInfo = selectedFilters.Where(fi => fi.Category == "Floor").FirstOrDefault();
			var inclinationFilterInfo = selectedFilters.Where(fi => fi.Category == "Inclination Type").FirstOrDefault();
			var vscCalcCenterFilterInfo = selectedFilters.Where(fi => fi.Category == "VSC/APSH Calc Point On Centre?").FirstOrDefault();
			var seCalcCenterFilterInfo = selectedFilters.Where(fi => fi.Category == "SE Calc Point On Centre?").FirstOrDefault();
			var attachedToRoomFilterInfo = selectedFilters.Where(fi => fi.Category == "Attached To Room?").FirstOrDefault();
			var glazingTransmittanceFilterInfo = selectedFilters.Where(fi => fi.Category == "Glazing Transmittance").FirstOrDefault();
			var glazingMultiplierFilterInfo = selectedFilters.Where(fi => fi.Category == "Glazing Multiplier").FirstOrDefault();
			var maintenanceFactorFilterInfo = selectedFilters.Where(fi => fi.Category == "Maintenance Factor").FirstOrDefault();
			var glazedAreaBiggerFilterInfo = selectedFilters.Where(fi => fi.Category == "Glazed Area Bigger than Window Area?").FirstOrDefault();
			var designOptionFilterInfo = selectedFilters.Where(fi => fi.Category == "Design Option Name").FirstOrDefault();

			int orginalcount = 0; 
			int filteredCount = 0;
			filteredWindows = tmpWindows.Where(x => buildingFilterInfo.FilterNotApplied || buildingFilterInfo.FilteredItemNames.Contains(x.BuildingName))
													 .Where(x => floorFilterInfo.FilterNotApplied || floorFilterInfo.FilteredItemNames.Contains(x.FloorName))
													 .Where(x =>
													 {
														 bool matches = true;
														 if (!inclinationFilterInfo.FilterNotApplied)
														 {
															 // Inclination is recomputed from the face instead of
															 // matched as text, so the three names "Horizontal",
															 // "Vertical" and "Inclined" must match BindFilters.
															 matches = (inclinationFilterInfo.FilteredItemNames.Contains("Horizontal") && x.Face.IsHorizontal())
																|| (inclinationFilterInfo.FilteredItemNames.Contains("Vertical") && x.Face.IsVertical())
																|| (inclinationFilterInfo.FilteredItemNames.Contains("Inclined") && !(x.Face.IsVertical() || x.Face.IsHorizontal()));
														 }
														 return matches;
													 })
													 .Where(x => 
													 {
														 bool matches = true;
														 if (!vscCalcCenterFilterInfo.FilterNotApplied)
														 {
															 matches = (vscCalcCenterFilterInfo.FilteredItemNames.Contains("Yes") && x.VSCDaylightHeightCenterOption)
																|| (vscCalcCenterFilterInfo.FilteredItemNames.Contains("No") && !x.VSCDaylightHeightCenterOption);
														 }
														 return matches;
													 })
													 .Where(x =>
													 {
														 bool matches = true;
														 if (!seCalcCenterFilterInfo.FilterNotApplied)
														 {
															 matches = (seCalcCenterFilterInfo.FilteredItemNames.Contains("Yes") && x.IsSeWindowCentre)
																|| (seCalcCenterFilterInfo.FilteredItemNames.Contains("No") && !x.IsSeWindowCentre);
														 }
														 return matches;
													 })
													 .Where(x =>
													 {
														 bool matches = true;
														 if (!attachedToRoomFilterInfo.FilterNotApplied)
														 {
															 matches = (attachedToRoomFilterInfo.FilteredItemNames.Contains("No") && x.Room == null)
																|| (attachedToRoomFilterInfo.FilteredItemNames.Contains("Yes") && x.Room != null);
														 }
														 return matches;
													 })
													 .Where(x => glazingTransmittanceFilterInfo.FilterNotApplied || glazingTransmittanceFilterInfo.FilteredItemNames.Contains(x.GlazingTransmitance.WrapNumberToText(3)))
													 .Where(x => glazingMultiplierFilterInfo.FilterNotApplied || glazingMultiplierFilterInfo.FilteredItemNames.Contains(x.GlazeMulitplier.WrapNumberToText(2)))
													 .Where(x => maintenanceFactorFilterInfo.FilterNotApplied || maintenanceFactorFilterInfo.FilteredItemNames.Contains(x.MaintenanceFactor.WrapNumberToText(2)))
													 .Where(x =>
													 {
														 bool matches = true;
														 if (glazedAreaBiggerFilterInfo != null && !glazedAreaBiggerFilterInfo.FilterNotApplied)
														 {
															 // Uses the same 0.1 tolerance as BindFilters, so
															 // each window falls on the side of the "Yes"/"No"
															 // item that was counted for it.
															 matches = (glazedAreaBiggerFilterInfo.FilteredItemNames.Contains("Yes") && x.Area > (x.Face.AreaAtReg + 0.1))
																|| (glazedAreaBiggerFilterInfo.FilteredItemNames.Contains("No") && x.Area <= (x.Face.AreaAtReg + 0.1));
														 }
														 return matches;
													 })
													 .Where(x => designOptionFilterInfo == null || designOptionFilterInfo.FilterNotApplied || designOptionFilterInfo.FilteredItemNames.Contains(x.DesignOptionName)).ToList();

			orginalcount = tmpWindows.Count;
			filteredCount = filteredWindows.Count;

			// Only "filterEntities" rebinds the grid and selects all rows; any other action just
			// recomputes filteredWindows and the counts.
			if (action == "filterEntities")
			{
				BindEntitiesToDGV(false);
				windowGrid.SelectAll();
				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"Filtered {filteredCount} of {orginalcount}");
			}
			// The counts are refreshed from the newly filtered windows in every case.
			SetTempFilter(selectedFilters);
		}

		private void MenuItem_BuidlingGroup_Click(object sender, RoutedEventArgs e)
		{
			// Groups by lower-cased building name, so "Block A" and "block a" end up in one group.
			Func<Window, string> function = (Window r) => r.BuildingName.ToLower();
			modifyWindowVM.CreateGroups(function);
		}

		private void MenuItem_DesignOptionGroup_Click(object sender, RoutedEventArgs e)
		{
			Func<Window, string> function = (Window r) => r.DesignOptionName.ToLower();
			modifyWindowVM.CreateGroups(function);
		}

		private void MenuItem_AllGroup_Click(object sender, RoutedEventArgs e)
		{
			modifyWindowVM.CreateWGAllGroup();
		}

		private void MenuItem_ClearAll_Click(object sender, RoutedEventArgs e)
		{
			modifyWindowVM.ClearAllWindowGroups();
		}

		/// <summary>
		/// Passes every selected row that is a window to the view model, which builds the group
		/// from them.
		/// </summary>
		private void MenuItem_GroupByWindowSelected_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var selectedWindows = new List<Window>();
				foreach (object item in windowGrid.SelectedItems)
				{
					if (item is Window sel)
					{
						selectedWindows.Add(sel);
					}
				}
				modifyWindowVM.CreateGroupByWindowSelected(selectedWindows);
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex.Message);
				MessageBox.Show(ex.Message);
			}
		}
		
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Clears the status text when the control is shown.
			ModifyDialogBase.StatusMessageChangedEvent?.Invoke(sender, string.Empty);
		}
		
		#region SelectObject
        private void preSelect_EntityRecived(object sender, EventArgs e)
        {
            try
            {
                SELLARIOEventArgs recivedArgs = e as SELLARIOEventArgs;
                if (recivedArgs != null)
                {
                    ID[] ids = recivedArgs.Data as ID[];
                    if (ids != null && ids.HasElement())
                    {
                        // The list is replaced by the windows carried in the event's ID array,
                        // through each ID's NativeObject.
                        tmpWindows = new List<Window>();
                        foreach (ID id in ids)
                        {
                            tmpWindows.Add(id.NativeObject as Window);
                        }
                        ShowWindows();
                        refreshDGV = true;
                        int count = ids.Count();
                        // e.g. 3 ids give "3 windows detected."; one gives "1 window detected.".
                        _pBar.UpdateStatusBarLabel((count > 1 ? string.Format("{0} windows detected.", count) : "1 window detected.") ?? "");
                        return;
                    }
                }
                // Reached when the event carries no ids.
                _pBar.UpdateStatusBarLabel("No window detected.");
            }
            catch (Exception)
            {
                MessageBox.Show("An error occurred while processing the selected Window.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        private void MenuItem_OpenPlanView_Click(object sender, RoutedEventArgs e)
        {
            List<Window> selected = windowGrid.SelectedItems.Cast<Window>().ToList();
            // Needs exactly one selected window.
            if (selected.Count != 1)
            {
                WPFControls.View.SELLARIOMessageBox.Show("Open Plan View", "Please select just one window and try again");
                return;
            }
            this.modifyWindowVM.OpenPlanView(selected.FirstOrDefault());

        }

        private void MenuItem_ShowWindowOrientation_Click(object sender, RoutedEventArgs e)
        {
            List<Window> selected = windowGrid.SelectedItems.Cast<Window>().ToList();
            if (selected.Count < 1)
            {
                WPFControls.View.SELLARIOMessageBox.Show("Window Orientation", "Please select at least one window and try again");
                return;
            }

            List<Line> lines = new List<Line>();
            foreach (var win in selected)
            {
                // Each window is switched to VSC and its calculation point recomputed before the
                // line is built.
                win.CalculationType = CalculationType.VSC;
                win.CalcCalculationPoint();
                // The line runs between two copies of the calculation point moved with Extent
                // along the face normal, one by -VSCOffset + 0.001 and one by 0.7, and carries its
                // window as Tag.
                var pMax = win.CalcPoint.Clone() as Point3D; pMax.Extent(win.Face.Normal, -win.VSCOffset + 0.001);
                var pMin = win.CalcPoint.Clone() as Point3D; pMin.Extent(win.Face.Normal, 0.7);
                Line temp = new Line(pMax, pMin);
                temp.Tag = win;
                lines.Add(temp);
            }
            
            this.modifyWindowVM.ShowWindowOrientation(lines);

        }

        private void MenuItem_ShowCalcPoints_Click(object sender, RoutedEventArgs e)
        {
            List<Window> selected = windowGrid.SelectedItems.Cast<Window>().ToList();
            if (selected.Count < 1)
            {
                WPFControls.View.SELLARIOMessageBox.Show("Window Calc Points", "Please select at least one window and try again");
                return;
            }
            // VSC and SE points come from the selected windows; APSH points come from the windows
            // of their rooms below.
            List<CalculationType> types = new List<CalculationType>() { CalculationType.VSC, CalculationType.SE };
            Dictionary<CalculationType, List<Point3D>> points = new Dictionary<CalculationType, List<Point3D>>();
            // Loads the rooms of the selected windows first, since APSH points are taken from
            // rooms.
            uiBase.WindowBll.SetRoom(uiBase.RoomBll, selected, conn, true); //Get Multiple Rooms
            Dictionary<string, Room> rooms = new Dictionary<string, Room>();
            points[CalculationType.APSH] = new List<Point3D>();
            foreach (var w in selected)
            {
                // Each room is taken once, keyed by RoomUniqueId; windows without a room add none.
                if (w.Room != null && !rooms.ContainsKey(w.RoomUniqueId))
                {
                    rooms.Add(w.RoomUniqueId, w.Room);
                }
            }
            List<Room> appRooms = GetEntityBase.GetInstance(CalculationType.APSH).PrepareEntity(rooms.Values.ToList(), Point3D.Zero);
            foreach (var r in appRooms)
            {
                foreach(var w in r.Windows)
                {
                    // Each point is a copy tagged with its window, so the view model can tell
                    // which window it belongs to.
                    var temp = w.CalcPoint.Clone() as Point3D;
                    temp.Tag = w;
                    points[CalculationType.APSH].Add(temp);
                }
            }

            foreach (var type in types)
            {
                // The window list returned by PrepareEntity for each type supplies that type's
                // points.
                var preData = GetEntityBase.GetInstance(type).PrepareEntity(selected, Point3D.Zero);
                points[type] = new List<Point3D>();
                foreach (var win in preData)
                {
                    var temp = win.CalcPoint.Clone() as Point3D;
                    temp.Tag = win;
                    points[type].Add(temp);
                }
            }
            this.modifyWindowVM.ShowCalculationPoints(points);
        }

        private void MenuItem_RemoveCalcPoints_Click(object sender, RoutedEventArgs e)
        {

            this.modifyWindowVM.RemoveNormalAndCalculationPoints();
        }

        private void button_AttachToRooms_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (windowGrid.SelectedItems.Count == 0)
                {
                    return;
                }

                // Only SelectedItem, the first selected row, is attached, even when more rows are
                // selected.
                var window = windowGrid.SelectedItem as Window;

                if (window == null)
                {
                    return;
                }

                // The button stays disabled while the user picks rooms and is enabled again in
                // finally.
                button_AttachToRooms.IsEnabled = false;
                //Lets make the AutoCAD app visible
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

                List<Room> selectedRooms = uiBase.RoomBll.GetFromCommand($"\nSelect Room(s) to attach Window {window.UniqueId} to", false, false);

                if (selectedRooms.HasElement())
                {
                    var roomRgstBll = DrasaVan.BusinessLayer.RegisterBlls.RoomRegisterBll.GetInstance();
                    // Loads each picked room's current windows so the new one is added to them
                    // rather than replacing them.
                    uiBase.RoomBll.GetWindows(selectedRooms);
                    foreach (var room in selectedRooms)
                    {
                        if (room.Windows.HasElement())
                        {
                            // Windows are matched by UniqueId, so a window already in the room is
                            // not added twice.
                            if (room.Windows.Where(w => window.UniqueId.IsSameAs(w.UniqueId)).FirstOrDefault() == null)
                            {
                                room.Windows.Add(window);
                            }
                        }
                        else
                        {
                            room.Windows = new List<Window>() { window };
                        }
                        // Every picked room is saved, including rooms that already held the
                        // window.
                        roomRgstBll.Update(room);
                    }

                    // Reports how many rooms were picked, using EntityCountSuffix for the plural.
                    WPFControls.View.SELLARIOMessageBox.Show("Attach Window to Multiple Rooms", $"{window.UniqueId} attached to {selectedRooms.Count()} Room{selectedRooms.Count().EntityCountSuffix()}");
                }
            }
            #region Catch
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Attach Window", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                button_AttachToRooms.IsEnabled = true;
            }
            #endregion
        }
    }
}
