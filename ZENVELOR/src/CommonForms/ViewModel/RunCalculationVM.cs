/*
 * Builds the calculation tool menus and carries out their actions: clearing result entities and
 * layers, loading saved calculation output files, exporting settings and group snapshots, and
 * opening project folders. GenerateMenu adds items to a ToolBarVM, and each item's command calls
 * one of the handlers below. Most clear handlers put the target entities and rendering groups into
 * a ServiceDetails and pass it to a result writer from WriteResultsFactory, which clears results,
 * labels and solids in that order. Text and facade clearing instead delete matching layers in a
 * transaction on the shared conn field. Loading deserializes protobuf .OUT files into TaskDetails
 * rows that LoadResultFrm displays, and Progress carries status text back to the UI.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports;
using ZENVELOR.Client;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using Microsoft.Win32;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Binding = System.Windows.Data.Binding;
using Drawing = System.Drawing;
using SystemForms = System.Windows.Forms;

namespace ZENVELOR.CommonForms.ViewModel
{
	/// <summary>
	/// Handlers are protected virtual where a subclass may replace them, and private where only
	/// GenerateMenu's commands reach them.
	/// </summary>
	public class RunCalculationVM : ViewModelBase
	{
		/// <summary>
		/// Host entry point that supplies the business-layer objects used here (AmenityBll,
		/// WindowBll, RoomBll, EntityBll) and the document folder paths.
		/// </summary>
		protected ZENVELORBase uiBase;
		/// <summary>
		/// One connection is created per view model and shared by ClearTexts and
		/// ClearFacadeResults, which run their layer deletions inside transactions on it; their
		/// finally blocks, and ClearCalcTypeResults's, call Dispose(true) on it.
		/// </summary>
		private IConnectionDal conn;
		/// <summary>
		/// A 1x1 white image used as the StatusImage of every task row that LoadResults builds.
		/// </summary>
		public Drawing.Image white_Symbol = ImageHelper.CreateImage(Drawing.Color.White, 1, 1);

		/// <summary>
		/// Created in the Collapsed state; handlers write StatusMessage or call
		/// UpdateStatusBarLabel on it to report progress.
		/// </summary>
		private SELLARIOProgressBarViewModel _progressBarVM = new SELLARIOProgressBarViewModel(System.Windows.Visibility.Collapsed);
		/// <summary>
		/// The order of this list sets the order of the "By Calculation Type" submenu. GenerateMenu
		/// puts a separator after View and another before BuildingsMassing, so the submenu reads
		/// Sunlight, View, separator, the room-based types, separator, BuildingsMassing.
		/// </summary>
		protected List<CalculationType> calcTypesToClear = new List<CalculationType>() { CalculationType.Sunlight, CalculationType.View, CalculationType.TreeCanopy, CalculationType.ViewObstruction, CalculationType.SkyView,
			CalculationType.ReflectionAnalysis, CalculationType.ContourPlanes, CalculationType.DaylightIndex,CalculationType.CctvCoverage, CalculationType.ContourFacades, CalculationType.Segmentation,
			CalculationType.ApparentBrightness, CalculationType.OverlookingAnalysis, CalculationType.BespokeCalculationSystem, CalculationType.BuildingsMassing};

		/// <summary>
		/// The "as" cast leaves conn null if the factory returns something that does not implement
		/// IConnectionDal.
		/// </summary>
		public RunCalculationVM(ZENVELORBase uiBase)
		{
			this.uiBase = uiBase;
			conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
		}

		public ToolBarVM Menus { get; set; }
		/// <summary>
		/// The setter raises a change notification so views bound to Progress pick up a replaced
		/// progress bar model.
		/// </summary>
		public SELLARIOProgressBarViewModel Progress
		{
			get
			{
				return _progressBarVM;
			}
			set
			{
				_progressBarVM = value;
				Changed("Progress");
			}
		}

		/// <summary>
		/// Each call replaces Menus with a new ToolBarVM and fills it again. The save and load
		/// delegates get false from the Local Folder item and true from the Shared Folder item.
		/// </summary>
		public ToolBarVM GenerateMenu(Action<bool> saveTaskDelegateMethod, Action<bool> loadTaskDelegateMethod)
		{
			Menus = new ToolBarVM(uiBase);

			#region Clear Results
			// Submenu positions are fixed: All 0, By Calculation Type 1, Rooms 2, Windows 3,
			// Facade Results 4, Texts 5. Later code finds By Calculation Type by index 1, so
			// nothing may be placed ahead of it.
			var clearMenuItem = new MenuItemVM
			{
				Header = "Clear Results",
				Icon = "Eraser",
				MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
					new MenuItemVM { Header = "All", Icon = "NotificationClearAll", Command = new CommandHandler(ClearAllResults) },
					new MenuItemVM { Header = "By Calculation Type", Icon = "Minus", MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() },
					new MenuItemVM
					{
						Header = "Rooms",
						Icon = "HomeOutline",
						MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
							new MenuItemVM { Header = "Proposed", Icon = "HeadLightbulbOutline", Command = new RelayCommand(group => ClearRoomsResults(GROUPS.PROPOSED_INCL_MESHES)) },
							new MenuItemVM { Header = "Both", Icon = "SwapHorizontal", Command = new RelayCommand(group => ClearRoomsResults(GROUPS.BOTH)) },
						}
					},
					new MenuItemVM
					{
						Header = "Windows",
						Icon = "WindowOpenVariant",
						MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
							new MenuItemVM { Header = "Proposed", Icon = "HeadLightbulbOutline", Command = new RelayCommand(group => ClearWindowsResults(GROUPS.PROPOSED_INCL_MESHES)) },
							new MenuItemVM { Header = "Both", Icon = "SwapHorizontal", Command = new RelayCommand(group => ClearWindowsResults(GROUPS.BOTH)) },
						}
					},
					new MenuItemVM { Header = "Facade Results", Icon = "OfficeBuildingOutline", Command = new CommandHandler(ClearFacadeResults) },
					new MenuItemVM { Header = "Texts", Icon = "FormatText", Command = new CommandHandler(ClearTexts) }
				}
			};

			// Adding Amenities
			AddClearAmenityMenu(clearMenuItem, 4);

			// Index 1 is still By Calculation Type because AddClearAmenityMenu inserted at index 4
			// and moved only Facade Results and Texts.
			var calTypeMenuItem = clearMenuItem.MenuItems.ElementAt(1);
			// Each pass of the foreach has its own calcType variable, so each lambda clears its
			// own type; the command parameter is ignored.
			foreach (var calcType in calcTypesToClear)
			{
				if (calcType == CalculationType.BuildingsMassing)
				{
					calTypeMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });
				}

				MenuItemVM menuItem = new MenuItemVM
				{
					Header = calcType.ToString(),
					Command = new RelayCommand(calculationType => ClearCalcTypeResults(calcType)),
				};
				calTypeMenuItem.MenuItems.Add(menuItem);

				// The separator goes after the View item, not before it, which splits the
				// window-based types from the rest.
				if (calcType == CalculationType.View)
				{
					calTypeMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });
				}
			}
			#endregion

			// Relies on the ToolBarVM built above already having at least one top-level item; the
			// section goes after any items that item already has.
			var toolsMenuItem = Menus.MenuItems.ElementAt(0);
			toolsMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });
			toolsMenuItem.MenuItems.Add(clearMenuItem);
			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Export Settings from Results", Icon = "Export", Command = new CommandHandler(ExportSettings) });
			toolsMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });


			// Both load items pass null, so the loaded ServiceDetails keep their own ConnectionDal
			// instead of taking one from a caller.
			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Load Single Result", Icon = "ChartLine", Command = new RelayCommand(sd => LoadSingleResult(null)) });
			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Load Results", Icon = "ChartMultiple", Command = new RelayCommand(sd => LoadMultipleResults(null)) });
			AddLoadAmenitiesWithDateMenu(toolsMenuItem);

			toolsMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });
			toolsMenuItem.MenuItems.Add(new MenuItemVM
			{
				Name = "SaveTask",
				Header = "Save Task as Script",
				Icon = "ScriptTextOutline",
				MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
					new MenuItemVM { Header = "Local Folder", Icon = "FolderHomeOutline", Command = new RelayCommand(isSharedFolder => saveTaskDelegateMethod(false)) },
					new MenuItemVM { Header = "Shared Folder", Icon = "FolderAccountOutline", Command = new RelayCommand(isSharedFolder => saveTaskDelegateMethod(true)) },
				}
			});

			toolsMenuItem.MenuItems.Add(new MenuItemVM
			{
				Name = "LoadTask",
				Header = "Load Script",
				Icon = "Upload",
				MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
					new MenuItemVM { Header = "Local Folder", Icon = "FolderHomeOutline", Command = new RelayCommand(isSharedFolder => loadTaskDelegateMethod(false)) },
					new MenuItemVM { Header = "Shared Folder", Icon = "FolderAccountOutline", Command = new RelayCommand(isSharedFolder => loadTaskDelegateMethod(true)) },
				}
			});
			toolsMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });

			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Export Group Information", Icon = "InformationOutline", Command = new CommandHandler(ExportGroupInfo) });
			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Import and Compare Group Information", Icon = "InformationOutline", Command = new CommandHandler(ImportCompareGroupInfo) });

			// Relies on the ToolBarVM having at least three top-level items.
			var openFilesMenuItem = Menus.MenuItems.ElementAt(2);
			openFilesMenuItem.MenuItems.Add(new MenuItemVM { Header = "Tasks Folder", Icon = "FolderOutline", Command = new RelayCommand(folderType => OpenCalculationsFolder("Tasks")) });
			openFilesMenuItem.MenuItems.Add(new MenuItemVM { Header = "Convert Folder", Icon = "FolderOutline", Command = new RelayCommand(folderType => OpenCalculationsFolder("Convert")) });
			openFilesMenuItem.MenuItems.Add(new MenuItemVM { Header = "Reports Folder", Icon = "FolderOpenOutline", Command = new CommandHandler(OpenReportFolder) });
			openFilesMenuItem.MenuItems.Add(new MenuItemVM { IsSeparator = true });

			return Menus;
		}

		/// <summary>
		/// Puts the Amenities clear submenu at indexToAdd; GenerateMenu passes 4, placing it
		/// between Windows and Facade Results. The method always returns true.
		/// </summary>
		protected virtual bool AddClearAmenityMenu(MenuItemVM clearMenuItem, int indexToAdd)
		{
			clearMenuItem.MenuItems.Insert(indexToAdd, new MenuItemVM
			{
				Name = "ClearAmenities",
				Header = "Amenities",
				Icon = "Beach",
				MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItemVM>() {
							new MenuItemVM { Header = "Proposed", Icon = "HeadLightbulbOutline", Command = new RelayCommand(group => ClearAmenitiesResults(GROUPS.PROPOSED_INCL_MESHES)) },
							new MenuItemVM { Header = "Both", Icon = "SwapHorizontal", Command = new RelayCommand(group => ClearAmenitiesResults(GROUPS.BOTH)) }
						}
			});
			return true;
		}

		/// <summary>
		/// Appends the dated amenity load item to the menu passed in, after the single and multiple
		/// load items.
		/// </summary>
		protected virtual void AddLoadAmenitiesWithDateMenu(MenuItemVM toolsMenuItem)
		{
			toolsMenuItem.MenuItems.Add(new MenuItemVM { Header = "Load Amenity Results With Date", Icon = "ChartMultiple", Command = new CommandHandler(LoadAmenityResultsWithDate) });
		}

		/// <summary>
		/// After a Yes, clears amenities, windows and rooms for both rendering groups and then
		/// facade layers; result texts are not cleared here. Any exception stops the remaining
		/// steps and only its message is logged.
		/// </summary>
		private void ClearAllResults()
		{
			try
			{
				if (MessageBox.Show("Are you sure you want to clear all results?", "Clear results", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					ClearAmenitiesResults(GROUPS.BOTH);
					ClearWindowsResults(GROUPS.BOTH);
					ClearRoomsResults(GROUPS.BOTH);
					ClearFacadeResults();
				}
			}
			catch (Exception exp)
			{
				Helper.Logger.Log(exp.Message);
			}
		}

		/// <summary>
		/// The parameter is cast straight to GROUPS, so any other value throws
		/// InvalidCastException. There is no try block here; when called from ClearAllResults or
		/// ClearCalcTypeResults the exception is caught there.
		/// </summary>
		protected virtual void ClearAmenitiesResults(object dummy)
		{
			var group = (GROUPS)dummy;

			var amenities = uiBase.AmenityBll.GetAll();
			// Nothing to clear if the model has no amenities, so the writer is never created.
			if (amenities.HasNoElement())
			{
				return;
			}

			ServiceDetails sdWithConn = new ServiceDetails()
			{
				Amenities = amenities,
				Calc_Type = CalculationType.BuildingsMassing,
				Regulation = Regulations.All,
				RenderingGroups = new List<GROUPS>(),
			};

			// BOTH is never passed to the writer; it becomes PROPOSED plus PROPOSED_INCL_MESHES.
			// Any other group is passed on alone.
			if (group == GROUPS.BOTH)
			{
				sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED);
				sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED_INCL_MESHES);
			}
			else
			{
				sdWithConn.RenderingGroups.Add(group);
			}

			// Amenity results are cleared through the BuildingsMassing writer, the type the
			// amenity loaders filter on. Of the clear handlers, only this one sets
			// PurgeResultLayers.
			var writeResultsBase = WriteResultsFactory.CreateInstance(CalculationType.BuildingsMassing);
			writeResultsBase.PurgeResultLayers = true;
			writeResultsBase.ClearResults(sdWithConn);
			writeResultsBase.ClearLabels(sdWithConn);
			writeResultsBase.ClearSolids(sdWithConn);
		}

		/// <summary>
		/// Menu entry point: Undefined as the calc type means the window results are cleared
		/// without naming one calculation.
		/// </summary>
		protected virtual void ClearWindowsResults(object dummy)
		{
			var group = (GROUPS)dummy;
			ClearWindowsResults(group, CalculationType.Undefined);
		}

		/// <summary>
		/// Returns early when the model has no windows or the factory gives no writer.
		/// </summary>
		private void ClearWindowsResults(GROUPS group, CalculationType calcType)
		{
			ServiceDetails sdWithConn = new ServiceDetails()
			{
				Windows = uiBase.WindowBll.GetAll(),
				RenderingGroups = new List<GROUPS>()
			};

			if (sdWithConn.Windows.HasNoElement()) { return; }

			if (group == GROUPS.BOTH)
			{
				sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED);
				sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED_INCL_MESHES);
			}
			else
			{
				sdWithConn.RenderingGroups.Add(group);
			}

			// Calc_Type stays Undefined for the generic clear, even though a Sunlight writer is
			// picked below when no type is given.
			sdWithConn.Calc_Type = calcType;
			sdWithConn.Regulation = Regulations.All;
			// Example: ClearWindowsResults(PROPOSED, Undefined) uses a Sunlight writer with
			// RenderingGroups [PROPOSED]; ClearCalcTypeResults(Sunlight) passes Sunlight, which
			// the factory receives unchanged.
			WriteResultsBase writeResultsService = WriteResultsFactory.CreateInstance(calcType == CalculationType.Undefined ? CalculationType.Sunlight : calcType);
			if (writeResultsService == null) { return; }

			// The handler is attached only around the three clear calls and detached afterwards,
			// so repeated clears do not stack handlers.
			writeResultsService.Events.EntityUpdated += Events_EntityUpdated;
			writeResultsService.ClearResults(sdWithConn);
			writeResultsService.ClearLabels(sdWithConn);
			writeResultsService.ClearSolids(sdWithConn);
			writeResultsService.Events.EntityUpdated -= Events_EntityUpdated;
		}

		/// <summary>
		/// Menu entry point for rooms; as with windows, Undefined means no single calculation type
		/// is named.
		/// </summary>
		protected virtual void ClearRoomsResults(object _group)
		{
			var group = (GROUPS)_group;
			ClearRoomsResults(group, CalculationType.Undefined);
		}

		/// <summary>
		/// The room counterpart of the window clear. It differs in using the project's daylighting
		/// regulation instead of Regulations.All, in defaulting to a ViewObstruction writer, and in
		/// logging exceptions itself.
		/// </summary>
		private void ClearRoomsResults(GROUPS group, CalculationType calcType)
		{

			try
			{
				ServiceDetails sdWithConn = new ServiceDetails()
				{
					Rooms = uiBase.RoomBll.GetAll(),
					RenderingGroups = new List<GROUPS>()
				};

				if (sdWithConn.Rooms.HasNoElement()) { return; }

				if (group == GROUPS.BOTH)
				{
					sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED);
					sdWithConn.RenderingGroups.Add(GROUPS.PROPOSED_INCL_MESHES);
				}
				else
				{
					sdWithConn.RenderingGroups.Add(group);
				}

				sdWithConn.Calc_Type = calcType;
				sdWithConn.Regulation = ProjectDetails.Instance.ClimateDaylighting.Regulation;

				WriteResultsBase writeResultsService = WriteResultsFactory.CreateInstance(calcType == CalculationType.Undefined ? CalculationType.ViewObstruction : calcType);
				if (writeResultsService == null) { return; }

				// Called with the room list after the writer is created and before the clear
				// calls; its return value is not used.
				uiBase.RoomBll.GetWindows(sdWithConn.Rooms);
				writeResultsService.Events.EntityUpdated += Events_EntityUpdated;
				writeResultsService.ClearResults(sdWithConn);
				writeResultsService.ClearLabels(sdWithConn);
				writeResultsService.ClearSolids(sdWithConn);
				writeResultsService.Events.EntityUpdated -= Events_EntityUpdated;
			}
			catch (Exception exp)
			{
				Helper.Logger.Log(exp.Message);
			}
		}

		/// <summary>
		/// Deletes the result text layers for each calculation type the text business layer reports
		/// as supported, and every entity on them, in one transaction.
		/// </summary>
		protected virtual void ClearTexts()
		{
			try
			{
				conn.StartTransaction();
				var textBll = new DrasaVan.BusinessLayer.TextBll();

				List<string> layers = new List<string>();
				// Two name fragments per type, one per rendering group, each uppercased with TEXT
				// appended. Example: a suffix "abc_" gives "ABC_TEXT".
				foreach (var calcType in textBll.SupportedResultTextCalcTypes)
				{
					layers.Add(RoomBll.ContourLayerSuffix(calcType, GROUPS.PROPOSED_INCL_MESHES).ToUpper() + "TEXT");
					layers.Add(RoomBll.ContourLayerSuffix(calcType, GROUPS.PROPOSED).ToUpper() + "TEXT");
				}

				var layerNames = uiBase.EntityBll.GetAllLayerNames(conn);
				var ids = new List<ID>();
				var layersToDelete = new List<string>();
				foreach (var layerName in layerNames)
				{
					// The layer name is uppercased before Contains, and the fragments already are,
					// so matching ignores case. With the fragment "ABC_TEXT", a layer named
					// "P_abc_Text" matches.
					if (layers.Any(layerName.ToUpper().Contains))
					{
						// Entity ids are gathered for every matching layer first, then deleted in
						// one call, then the layers are removed.
						var newIds = uiBase.EntityBll.GetEntitiesByLayer(layerName, conn);
						if (newIds.HasElement())
						{ ids.AddRange(newIds); }

						layersToDelete.Add(layerName);
					}
				}

				uiBase.EntityBll.DeleteEntity(ids.ToArray(), conn);
				uiBase.EntityBll.DeleteLayer(layersToDelete, conn);
				Progress.StatusMessage = "Result texts are cleared";
				// Committed before the focus and refresh calls, so the redraw sees the deletions.
				conn.CommitTransaction();
				BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
				uiBase.EntityBll.RefreshScreen();
			}
			catch (Exception exp)
			{
				// The exception text is appended directly to the message.
				uiBase.EntityBll.DisplayMessage("Error occurred when deleting result texts" + exp.Message);
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		/// <summary>
		/// Same pattern as ClearTexts, but a layer matches when its name contains "_Facade".
		/// string.Contains is case-sensitive, so "_FACADE" does not match.
		/// </summary>
		protected virtual void ClearFacadeResults()
		{
			try
			{
				conn.StartTransaction();

				var ids = new List<ID>();
				var layersToDelete = new List<string>();
				foreach (var layerName in uiBase.EntityBll.GetAllLayerNames(conn))
				{
					if (layerName.Contains("_Facade"))
					{
						var newIds = uiBase.EntityBll.GetEntitiesByLayer(layerName, conn);
						if (newIds.HasElement())
						{ ids.AddRange(newIds); }

						layersToDelete.Add(layerName);
					}
				}

				uiBase.EntityBll.DeleteEntity(ids.ToArray(), conn);
				uiBase.EntityBll.DeleteLayer(layersToDelete, conn);
				conn.CommitTransaction();
				BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
				uiBase.EntityBll.RefreshScreen();
			}
			catch (Exception exp)
			{
				uiBase.EntityBll.DisplayMessage("Error occurred when deleting Facade results" + exp.Message);
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		/// <summary>
		/// Routes one calculation type from the By Calculation Type submenu, always for both
		/// rendering groups. Sunlight goes to the window clear and BuildingsMassing to the amenity
		/// clear; every other type, for example View, goes to ClearRoomsResults(BOTH, View), which
		/// asks the factory for a View writer.
		/// </summary>
		protected virtual void ClearCalcTypeResults(object _calculationType)
		{
			try
			{
				var calcType = (CalculationType)_calculationType;
				if (calcType == CalculationType.Sunlight)
				{
					ClearWindowsResults(GROUPS.BOTH, calcType);
				}
				else if (calcType == CalculationType.BuildingsMassing)
				{
					ClearAmenitiesResults(GROUPS.BOTH);
				}
				else
				{
					ClearRoomsResults(GROUPS.BOTH, calcType);
				}
			}
			catch (Exception exp)
			{
				uiBase.EntityBll.DisplayMessage(string.Format("Error occurred when clearing {0} results", _calculationType) + exp.Message);
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		/// <summary>
		/// Subscribed during window and room clears; it has no body, so entity updates are ignored.
		/// </summary>
		private void Events_EntityUpdated(object sender, EntityArgs args)
		{
		}

		/// <summary>
		/// resultType "Multiple" allows choosing several files and shows LoadResultFrm as a dialog;
		/// any other value loads directly without showing it. sdWithConnForRevit, when not null,
		/// gives its ConnectionDal to each loaded ServiceDetails.
		/// </summary>
		protected virtual void LoadResults(ServiceDetails sdWithConnForRevit, string resultType)
		{
			try
			{
				var tasksDirectory = uiBase.EntityBll.DocumentTasksFolder;
				// Created so the dialog can open in the tasks folder even before any task has run.
				Directory.CreateDirectory(tasksDirectory);

				var dlg = new OpenFileDialog
				{
					CheckFileExists = true,
					CheckPathExists = true,
					DefaultExt = "SELLARIO Daylight Calculation Output File|*.OUT",
					Filter = "SELLARIO Daylight Calculation Output File|*.OUT",
					InitialDirectory = tasksDirectory,
					Multiselect = resultType == "Multiple",
					Title = "Open calculation output files"
				};

				if (!dlg.ShowDialog().GetValueOrDefault())
				{ return; }

				var strCalcType = "";
				var tasksToLoad = new List<TaskDetails>();
				// An exception on one file is shown in a message box and the loop moves to the
				// next file; one bad file does not stop the others.
				foreach (string fileName in dlg.FileNames)
				{
					if (string.IsNullOrWhiteSpace(fileName)) { continue; }
					try
					{
						var sd = ProtoBufHelper.DeSerialize<ServiceDetails>(fileName);
						if (sd == null) { continue; }
						GROUPS groupToLoad;

						// The rendering group is taken from the stored groups: both proposed
						// groups give BOTH, otherwise whichever one is present is used. A file
						// with neither is skipped without a message.
						if (sd.RenderingGroups.Contains(GROUPS.PROPOSED) && sd.RenderingGroups.Contains(GROUPS.PROPOSED_INCL_MESHES))
						{
							groupToLoad = GROUPS.BOTH;
						}
						else if (sd.RenderingGroups.Contains(GROUPS.PROPOSED_INCL_MESHES))
						{
							groupToLoad = GROUPS.PROPOSED_INCL_MESHES;
						}
						else if (sd.RenderingGroups.Contains(GROUPS.PROPOSED))
						{
							groupToLoad = GROUPS.PROPOSED;
						}
						else
						{ continue; }

						var calcInfo = new CalculationInfo(sd.Calc_Type, sd.Regulation);

						var td = new TaskDetails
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
							RenderingGroup = groupToLoad,
							Regulation = sd.Regulation,
							RegulationName = calcInfo.RegulationName,
						};

						// Only the first diagram type is kept. An empty list leaves the diagram
						// type unset.
						if (sd.DiagramTypes != null && sd.DiagramTypes.Any()) { td.Diagram_Type = sd.DiagramTypes[0]; }

						// Count comes from the collection that matches the type's group, checked
						// in the order amenity, window, room; a null collection counts as 0. Types
						// in none of the three groups leave Count unset.
						if (SupportsAmenityGroup(td.CalculationType))
						{ td.Count = sd.Amenities?.Count ?? 0; }
						else if (SupportsWindowGroup(td.CalculationType))
						{ td.Count = sd.Windows?.Count ?? 0; }
						else if (SupportsRoomGroup(td.CalculationType))
						{ td.Count = sd.Rooms?.Count ?? 0; }

						if (sdWithConnForRevit != null) { sd.ConnectionDal = sdWithConnForRevit.ConnectionDal; }

						td.Progress = 0;
						td.CalcElapsedtime = 0;
						tasksToLoad.Add(td);
						// Overwritten on each file, so after the loop it names the last loaded
						// file's type; only the single-load status text uses it.
						strCalcType = td.CalculationType.ToString();
					}
					catch (Exception exp)
					{
						MessageBox.Show(exp.Message, "Load Results", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}

				// Also reached when every selected file was skipped or failed.
				if (tasksToLoad.Count == 0)
				{
					MessageBox.Show("No valid task found.");
					return;
				}

				var displayTexts = Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts;
				try
				{
					// Facade text settings are used only when every task has non-null Meshes;
					// otherwise the room setting stays. Any exception here leaves the room
					// setting.
					if (tasksToLoad.Count == tasksToLoad.Count(t => t.ServiceDetails.Meshes != null))
					{
						displayTexts = Settings.Instance.ConfigSection.Calculation.DisplayFacadeResultTexts;
					}
				}
				catch { }

				var loadResultFrm = new LoadResultFrm(uiBase, displayTexts);
				loadResultFrm.SetTaskDetails(tasksToLoad);
				// The form grows 30 units per task above a base of 150; three tasks give 150 + 90
				// = 240.
				loadResultFrm.Height = 150 + (tasksToLoad.Count * 30);
				if (resultType == "Multiple")
				{
					Progress?.UpdateStatusBarLabel($"Loading {tasksToLoad.Count} results...");
					loadResultFrm.ShowDialog();
					Progress?.UpdateStatusBarLabel("Selected results are loaded.");
				}
				else
				{
					Progress?.UpdateStatusBarLabel($"Loading " + strCalcType + " result...");
					// A status of 1 is reported as success; any other value points the user to the
					// log.
					var status = loadResultFrm.LoadCalculatedResult(false);
					Progress?.UpdateStatusBarLabel(status == 1 ? strCalcType + " result loaded successfully" : "Error occurred on load result. Check log file for detail");
				}

				uiBase.EntityBll.RefreshScreen();
			}
			catch (Exception exp)
			{
				Helper.Logger.Log("Load Results: " + exp.Message);
				Progress?.UpdateStatusBarLabel("Failed to load result.");
			}
		}

		/// <summary>
		/// Multiple-file variant of LoadResults.
		/// </summary>
		protected virtual void LoadMultipleResults(ServiceDetails sdWithConnForRevit) => LoadResults(sdWithConnForRevit, "Multiple");

		/// <summary>
		/// Single-file variant: the result loads without the form being shown.
		/// </summary>
		protected virtual void LoadSingleResult(ServiceDetails sdWithConnForRevit) => LoadResults(sdWithConnForRevit, "Single");

		/// <summary>
		/// Unlike LoadResults, no file dialog is shown: every .out file in the tasks folder is read
		/// and only BuildingsMassing results are kept. If the folder does not exist, GetFiles
		/// throws and the outer catch logs it.
		/// </summary>
		private void LoadAmenityResultsWithDate()
		{
			try
			{
				var files = Directory.GetFiles(uiBase.EntityBll.DocumentTasksFolder, "*.out");
				SystemForms.BindingSource bindingSource = new SystemForms.BindingSource();
				var tasksToLoad = new List<TaskDetails>();
				// This local shadows the field of the same name.
				Drawing.Image white_Symbol = ImageHelper.CreateImage(Drawing.Color.White, 1, 1);

				foreach (string fileName in files)
				{
					try
					{
						ServiceDetails sd = ProtoBufHelper.DeSerialize<ServiceDetails>(fileName);
						if (sd == null || sd.Calc_Type != CalculationType.BuildingsMassing) { continue; }
						GROUPS groupToLoad;

						if (sd.RenderingGroups.Contains(GROUPS.PROPOSED) && sd.RenderingGroups.Contains(GROUPS.PROPOSED_INCL_MESHES))
						{
							groupToLoad = GROUPS.BOTH;
						}
						else if (sd.RenderingGroups.Contains(GROUPS.PROPOSED_INCL_MESHES))
						{
							groupToLoad = GROUPS.PROPOSED_INCL_MESHES;
						}
						else if (sd.RenderingGroups.Contains(GROUPS.PROPOSED))
						{
							groupToLoad = GROUPS.PROPOSED;
						}
						else
						{ continue; }

						// Start and end dates come from the criteria dates, not the calculation's
						// StartDate and EndDate as in LoadResults. RegulationName is not set here.
						var td = new TaskDetails
						{
							Id = sd.Id,
							AddedDate = sd.AddedDate,
							CalculationType = sd.Calc_Type,
							RenderingMethod = sd.RenderingMethod,
							StartDate = sd.CriteriaStartDate,
							EndDate = sd.CriteriaEndDate,
							Height = sd.Height,
							Width = sd.Width,
							IsComplete = sd.IsComplete,
							IsStarted = sd.IsStarted,
							ModelGroup = sd.ModelGroup,
							ModelName = sd.AcadModelName,
							ServiceDetails = sd,
							StatusImage = white_Symbol,
							RenderingGroup = groupToLoad,
							Regulation = sd.Regulation,
						};

						if (sd.DiagramTypes != null && sd.DiagramTypes.Any()) { td.Diagram_Type = sd.DiagramTypes[0]; }

						td.Count = sd.Amenities?.Count ?? 0;

						td.Progress = 0;
						td.CalcElapsedtime = 0;
						tasksToLoad.Add(td);
					}
					catch (Exception exp)
					{
						MessageBox.Show(exp.Message, "Load Results");
					}
				}

				// Newest first by AddedDate, so the latest amenity run is at the top of the form's
				// list.
				tasksToLoad = tasksToLoad.OrderByDescending(t => t.ServiceDetails.AddedDate).ToList();
				tasksToLoad.ForEach(t => bindingSource.Add(t));
				var displayTexts = Settings.Instance.ConfigSection.Calculation.DisplayRoomResultTexts;
				
				// The rows reach the form through ResultDataSource instead of SetTaskDetails, and
				// the flag tells the form these are amenity results for different dates.
				var loadResultFrm = new LoadResultFrm(uiBase, displayTexts)
				{
					LoadAmenityResultsForDifferentDates = true,
					ResultDataSource = bindingSource,
				};
				loadResultFrm.ShowDialog();

			}
			catch (Exception ex)
			{
				Logger.Log(ex, "Error occurred when loading amenity results");
			}
		}

		/// <summary>
		/// True only for BuildingsMassing.
		/// </summary>
		private bool SupportsAmenityGroup(CalculationType calcType)
		{
			if (calcType == CalculationType.BuildingsMassing)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// View counts as window-based only while CalcRoomSunlights is off. When it is on, this
		/// returns false and LoadResults counts rooms for View instead, since SupportsRoomGroup
		/// lists View.
		/// </summary>
		private bool SupportsWindowGroup(CalculationType calcType)
		{
			if (calcType == CalculationType.Sunlight || calcType == CalculationType.SunlightExposure ||
				(calcType == CalculationType.View && !ReportSettings.Instance.CalcRoomSunlights))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The room-based types used to pick Count in LoadResults.
		/// </summary>
		private bool SupportsRoomGroup(CalculationType calcType)
		{
			if (calcType == CalculationType.TreeCanopy || calcType == CalculationType.ViewObstruction || calcType == CalculationType.SkyView || calcType == CalculationType.ReflectionAnalysis ||
				calcType == CalculationType.DaylightIndex || calcType == CalculationType.Segmentation || calcType == CalculationType.ContourFacades || calcType == CalculationType.View ||
				calcType == CalculationType.ContourPlanes || calcType == CalculationType.ApparentBrightness || calcType == CalculationType.OverlookingAnalysis ||
				calcType == CalculationType.CctvCoverage || calcType == CalculationType.RoomReflection)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Writes CSV settings for each selected output file. Each file is first prepared by type:
		/// Sunlight and View windows get their rooms set and are sorted, SkyView rooms are rebuilt
		/// from the windows, and ViewObstruction and TreeCanopy rooms are sorted. Other types are
		/// exported as loaded.
		/// </summary>
		private void ExportSettings()
		{
			var tasksDirectory = uiBase.EntityBll.DocumentTasksFolder;
			Directory.CreateDirectory(tasksDirectory);

			var dlg = new OpenFileDialog
			{
				CheckFileExists = true,
				CheckPathExists = true,
				DefaultExt = "SELLARIO Brirolia Service Output File|*.OUT",
				Filter = "SELLARIO Brirolia Service Output File|*.OUT",
				InitialDirectory = tasksDirectory,
				Multiselect = true,
				Title = "Open service output files"
			};

			if (!dlg.ShowDialog().GetValueOrDefault())
			{ return; }

			var count = 0;
			foreach (string fileName in dlg.FileNames)
			{
				if (string.IsNullOrWhiteSpace(fileName)) { continue; }

				try
				{
					ServiceDetails sd = ProtoBufHelper.DeSerialize<ServiceDetails>(fileName);
					if (sd == null) { continue; }
					if (sd.Calc_Type == CalculationType.Sunlight || sd.Calc_Type == CalculationType.View)
					{
						if (sd.Windows != null)
						{
							uiBase.WindowBll.SetRoom(uiBase.RoomBll, sd.Windows);
							uiBase.WindowBll.Sort(sd.Windows);
						}
					}
					else if (sd.Calc_Type == CalculationType.SkyView)
					{
						// SkyView starts from an empty room list, so a file without windows
						// exports with no rooms rather than with rooms stored in the file.
						sd.Rooms = new List<Room>();
						if (sd.Windows != null)
						{
							sd.Rooms = uiBase.WindowBll.GetAllRooms(sd.Windows);
							uiBase.RoomBll.Sort(sd.Rooms);
						}
					}
					else if (sd.Calc_Type == CalculationType.ViewObstruction || sd.Calc_Type == CalculationType.TreeCanopy)
					{
						uiBase.RoomBll.Sort(sd.Rooms);
					}

					ReportsFactory.CreateInstance("CsvHelper", true).CreateAllSettings(sd);

					// Counts only files exported without an exception; failures are shown one by
					// one and the loop goes on.
					count++;
				}
				catch (Exception exp)
				{
					MessageBox.Show(exp.Message);
				}
			}
			Progress.StatusMessage = $"{count} settings exported to the Reports folder";
		}

		/// <summary>
		/// Saves, for each group in the converter client's list, the ids of the entities it holds,
		/// keyed by group. A group listed twice keeps its last lookup.
		/// </summary>
		private void ExportGroupInfo()
		{
			try
			{
				ConverterClient converterClient = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
				if (converterClient.ConvertDetailsList.HasNoElement())
				{
					MessageBox.Show("No groups on the list to export", "Export Group Information", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}

				var groupBll = new GroupBll();
				var dicToExport = new Dictionary<GROUPS, ID[]>();
				string strMessage = "";
				foreach (ConvertDetails convertDetails in converterClient.ConvertDetailsList)
				{
					var ids = groupBll.GetEntities(convertDetails.Group.ToString());
					dicToExport[convertDetails.Group] = ids;
					strMessage += string.Format("{0} has {1} objects\n", convertDetails.Group, ids.Length);
				}

				var assetFolder = uiBase.EntityBll.DocumentJobFolder;
				// The name is the model name, "-GroupInfo-" and the current local time formatted
				// yyyy-MM-dd-HH-mm-ss, with the .id extension that ImportCompareGroupInfo's dialog
				// filters on.
				string fileName = string.Format("{0}-GroupInfo-{1:yyyy-MM-dd-HH-mm-ss}.id", uiBase.EntityBll.ModelName, DateTime.Now);
				string fileToWrite = System.IO.Path.Combine(assetFolder, fileName);
				ProtoBufHelper.Serialize(dicToExport, fileToWrite);

				Progress.StatusMessage = fileName + " is exported to the job folder";

			}
			catch (Exception exp)
			{
				MessageBox.Show("Something went wrong when exporting group information.", "Export Group Information", MessageBoxButton.OK, MessageBoxImage.Error);
				Helper.Logger.Log("Export Group Information: " + exp.Message);
			}
		}
		/// <summary>
		/// Rebuilds the same group-to-ids dictionary as ExportGroupInfo from the current model,
		/// then compares it with an exported .id file and shows one table row per current group.
		/// Groups present only in the file get no row.
		/// </summary>
		private void ImportCompareGroupInfo()
		{
			try
			{
				ConverterClient converterClient = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
				if (converterClient.ConvertDetailsList.HasNoElement())
				{
					MessageBox.Show("No groups on the list to compare");
					return;
				}

				var groupBll = new GroupBll();
				var dicCurrent = new Dictionary<GROUPS, ID[]>();
				string strMessage = "";
				foreach (ConvertDetails convertDetails in converterClient.ConvertDetailsList)
				{
					var ids = groupBll.GetEntities(convertDetails.Group.ToString());
					dicCurrent[convertDetails.Group] = ids;
					strMessage += string.Format("{0} has {1} objects\n", convertDetails.Group, ids.Length);
				}

				var dlg = new OpenFileDialog
				{
					CheckFileExists = true,
					CheckPathExists = true,
					DefaultExt = "SELLARIO Group Info File|*.id",
					Filter = "SELLARIO Group Info File|*.id",
					InitialDirectory = uiBase.EntityBll.DocumentJobFolder,
					Multiselect = false,
					Title = "Open Group Info File"
				};

				// Cancelling the dialog shows a prompt and returns without comparing.
				if (!dlg.ShowDialog().GetValueOrDefault())
				{
					MessageBox.Show("Please select a Group Info file to compare", "Export Group Information", MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}


				var dicImported = ProtoBufHelper.DeSerialize<Dictionary<GROUPS, ID[]>>(dlg.FileName.Trim());
				// Fixed-width columns: the group is padded left-aligned to 25 characters and the
				// other columns to 20.
				var strMsg = $"| {"GROUP",-25} | {"Current Model",-20} | {"Imported Model",-20} | {"Status",-20} |\n";

				foreach (var keyValuePair in dicCurrent)
				{
					var currentStatus = $"{keyValuePair.Value.Length} Objects";
					var importedStatus = dicImported.ContainsKey(keyValuePair.Key) ? $"{dicImported[keyValuePair.Key].Length} Objects" : $"No Group";
					var comparison = "";
					// A group missing from the file is reported as "No Group" and Different.
					if (!dicImported.ContainsKey(keyValuePair.Key))
					{
						comparison = "Different";
					}
					else
					{
						var idsCurrent = keyValuePair.Value;
						var idsImported = dicImported[keyValuePair.Key];
						if (idsCurrent.Length != idsImported.Length)
						{
							comparison = "Different";
						}
						else
						{
							// Each current id counts as matched when any imported id passes
							// EntityBll.AreIdsSame, so the cost grows with the product of the two
							// lengths. Example: three ids each side with two matches gives 2 != 3,
							// so Different.
							int matchCount = 0;
							foreach (var currentId in idsCurrent)
							{
								if (idsImported.Where(id => uiBase.EntityBll.AreIdsSame(id, currentId)).FirstOrDefault() != null)
								{
									matchCount++;
								}
							}
							if (matchCount != idsCurrent.Length)
							{
								comparison = "Different";
							}
							else
							{
								comparison = "Same";
							}
						}
					}

					strMsg += $"| {keyValuePair.Key,-25} | {currentStatus,-20} | {importedStatus,-20} | {comparison,-20} |\n";
				}

				MessageFrm.Show(strMsg, "Import and Compare Group Information", SystemForms.MessageBoxButtons.OK, DrasaVan.BusinessLayer.Settings.MessageSection.Functions.General_ShowAlways);

			}
			catch (Exception exp)
			{
				MessageBox.Show("Something went wrong when importing group information.", "Import and Compare Group Information", MessageBoxButton.OK, MessageBoxImage.Error);
				Helper.Logger.Log("Import and Compare Group Information: " + exp.Message);
			}
		}

		/// <summary>
		/// "Convert" opens the document assets folder; any other value opens the tasks folder.
		/// </summary>
		private void OpenCalculationsFolder(string folderType)
		{
			try
			{
				string folderPath = folderType == "Convert" ? uiBase.WindowBll.DocumentAssetsFolder : uiBase.WindowBll.DocumentTasksFolder;
				FileHelper.StartProcess(folderPath);
			}
			catch (Exception exp)
			{
				MessageBox.Show(folderType == "Convert" ? "Failed to open Convert Folder." : "Failed to open Tasks Folder.", "Open " + folderType + " Folder", MessageBoxButton.OK, MessageBoxImage.Error);
				Helper.Logger.Log("Open Calculation folder: " + exp.Message);
			}
		}

		private void OpenReportFolder()
		{
			string reportsPath;
			// For the BRADENO report provider, reports are opened straight from the job folder. Every
			// other provider uses a Reports subfolder, which is created here if missing.
			if (ReportSettings.Instance.CurrentReportProvider.IsSameAs("BRADENO"))
			{
				reportsPath = uiBase.EntityBll.DocumentJobFolder;
			}
			else
			{
				reportsPath = Path.Combine(uiBase.EntityBll.DocumentJobFolder, "Reports");
				Directory.CreateDirectory(reportsPath);
			}
			FileHelper.StartProcess(reportsPath);
		}

		/// <summary>
		/// Runs the host's translation point command; an exception is shown in a message box.
		/// </summary>
		public virtual void GetSetTranslationPoint()
		{
			try
			{
				uiBase.GetTranslationPoint();
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.Message, "Get Translation Point Error");
			}
		}
	}
}
