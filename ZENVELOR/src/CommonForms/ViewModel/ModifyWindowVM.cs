/*
 * Applies user edits from a window-editing dialog to the drawing model through business-layer
 * objects reached via uiBase. It covers updating and unregistering windows, building and clearing
 * "WG_" window groups, creating and clearing pane texts, and drawing or removing helper geometry.
 * The methods that write data share the single conn created in the constructor: each one starts a
 * transaction on it, commits, and calls Dispose(true) in its finally block. Most action methods
 * take an object argument, cast it with "as", and return quietly when the cast gives null.
 * Outcomes are reported through WindowListChanged, ModifyDialogBase.StatusMessageChangedEvent, the
 * log and message boxes.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms.View;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using Colour = System.Drawing.Color;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace ZENVELOR.CommonForms.ViewModel
{
	/// <summary>
	/// Its public virtual action methods can be overridden, and several base versions are empty or
	/// return null.
	/// </summary>
	public class ModifyWindowVM : ViewModelBase
	{
		protected ZENVELORBase uiBase;
		WindowRegisterBll winRgstBll;
		public EventHandler WindowListChanged;
		public EventHandler<ParameterMapName> WindowNamesChanged;
		public EventHandler IdentifyPaneRequested;
		public EventHandler UpdateWindowsRequested;
		protected IConnectionDal conn;
		/// <summary>
		/// Layer that holds the orientation lines drawn by ShowWindowOrientation;
		/// RemoveNormalAndCalculationPoints deletes it along with the calculation point layers.
		/// </summary>
		protected string normalLayerName = "WindowNormals";
		public ModifyWindowVM(ZENVELORBase uiBase)
		{
			this.uiBase = uiBase;
			winRgstBll = WindowRegisterBll.GetInstance();
			// Created once here and shared by every transactional method, so those methods all
			// work on this one object.
			this.conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
			AddToVisibleControls();
		}

		public override void AddToVisibleControls()
		{
			SetControlVisibility("AttachToRoomsPanel");
		}

		/// <summary>
		/// Each pair holds the edited window as Key and its previous state as Value. The old
		/// UniqueId is passed to Update so the stored record can still be found when the id itself
		/// was edited.
		/// </summary>
		public virtual void UpdateWindows(object _windowsToBeUpdated)
		{
			var windowsToBeUpdated = _windowsToBeUpdated as List<KeyValuePair<Window, Window>>;
			if (windowsToBeUpdated == null)
			{
				return;
			}

			int failure = 0;
			// Set to true at the start of each loop pass and reset only by the outer catch. An
			// empty list therefore raises no event and shows no status, while a list with some
			// failing windows still counts as successful.
			bool isSuccessful = false;
			bool hasWindowIdsChanged = false;
			bool hasWindowOverallTransmittanceChanged = false;
			HashSet<string> layersToPurgeAccumulated = new HashSet<string>();
			try
			{
				conn.StartTransaction();
				foreach (var windowPair in windowsToBeUpdated)
				{
					Window updatedWindow = windowPair.Key;
					Window oldWindow = windowPair.Value;
					try
					{
						isSuccessful = true;

						winRgstBll.Update(updatedWindow, oldWindow.UniqueId, RegisterSettings.Instance.AddLabels, conn);
						// These flags are OR-ed across all windows, so one changed window is
						// enough to trigger the reconversion warning afterwards.
						hasWindowIdsChanged |= updatedWindow.IsUniqueIdNotSameAs(oldWindow.UniqueId);
						hasWindowOverallTransmittanceChanged |= Entity.IsNotEqual(updatedWindow.GlazeMulitplier, oldWindow.GlazeMulitplier);
						hasWindowOverallTransmittanceChanged |= Entity.IsNotEqual(updatedWindow.GlazingTransmitance, oldWindow.GlazingTransmitance);
						hasWindowOverallTransmittanceChanged |= Entity.IsNotEqual(updatedWindow.MaintenanceFactor, oldWindow.MaintenanceFactor);
						// Layers are gathered here and deleted once after the loop, inside the
						// same transaction. Clearing the window's own set stops the same layers
						// from being carried into a later update.
						layersToPurgeAccumulated.UnionWith(updatedWindow.LayersToPurge);
						updatedWindow.LayersToPurge.Clear();
					}
					catch (Exception ex)
					{
						// A failure on one window is logged and counted, but it does not abort the
						// transaction for the others.
						failure++;
						Logger.Log($"Cannot update window: {updatedWindow.UniqueId}{Environment.NewLine} Error:{ex.Message}");
					}
				}

				if (layersToPurgeAccumulated.HasElement())
				{
					uiBase.EntityBll.DeleteLayer(layersToPurgeAccumulated.ToList(), conn);
				}
				uiBase.EntityBll.UnHighLight();
				uiBase.EntityBll.RefreshScreen();
				conn.CommitTransaction();
			}
			catch (Exception ex)
			{
				isSuccessful = false;
				string message = $"Cannot update windows.{Environment.NewLine} Error:{ex.Message}";
				Logger.Log(message);
				SELLARIOMessageBox.ShowWarning("Update Windows", message);
			}
			finally
			{
				conn?.Dispose(true);
			}

			if (isSuccessful)
			{
				WindowListChanged?.Invoke(this, EventArgs.Empty);
				int total = windowsToBeUpdated.Count;
				string _message = $"{total.EntityCountPrefix("Window")} Updated.";
				if (failure > 0)
				{
					// Example: 5 windows with 2 failures gives "3 out of " followed by the normal
					// "Updated" text, plus a pointer to the log.
					_message = $"{total - failure} out of {_message}.\nPlease refer to the log file for the errors.";
				}

				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, _message);
				CheckModelReConversion(hasWindowIdsChanged, hasWindowOverallTransmittanceChanged);
			}
		}
		/// <summary>
		/// Warns that the model must be converted again. With both flags true the reason reads
		/// "References and overall glazing transmittance values"; with neither flag it returns
		/// without a message.
		/// </summary>
		protected void CheckModelReConversion(bool windowIdsChanged, bool windowOverallTransmittanceChanged)
		{
			if (!windowIdsChanged && !windowOverallTransmittanceChanged)
			{
				return;
			}

			string reason = "";
			if (windowIdsChanged)
			{
				reason += "References ";
			}
			// "and " is added only when the references text is already present, so a change to
			// transmittance alone gets no leading conjunction.
			if (!string.IsNullOrWhiteSpace(reason) && windowOverallTransmittanceChanged)
			{
				reason += "and ";
			}
			if (windowOverallTransmittanceChanged)
			{
				reason += "overall glazing transmittance values";
			}

			string message = "Some Window " + reason + " are changed.\nModel must be converted again.";

			Logger.Log(message);
			SELLARIOMessageBox.ShowWarning("Update Windows", message);
		}

		public virtual void UnregisterWindows(object _windowsToBeUnregistered)
		{
			var windowsToBeUnregistered = _windowsToBeUnregistered as List<Window>;
			if (windowsToBeUnregistered == null)
			{
				return;
			}

			int failure = 0;
			var unregisteredWindows = new List<Window>();
			try
			{
				conn.StartTransaction();

				// The bare catch below treats any exception from Delete or from the room cleanup
				// as a failure for that window only.
				foreach (var window in windowsToBeUnregistered)
				{
					bool isSuccessful = false;
					try
					{
						// The room reference is removed only when Delete succeeds. Otherwise the
						// window counts as a failure and is logged, and its room link is kept.
						isSuccessful = winRgstBll.Delete(window, true, conn);
						if (isSuccessful)
						{
							RemoveWindowRefFromRoom(window);
						}
					}
					catch
					{
						isSuccessful = false;
					}
					if (isSuccessful)
					{
						unregisteredWindows.Add(window);
					}
					else
					{
						failure++;
						Logger.Log("Cannot unregister window: ", window.UniqueId);
					}
				}

				uiBase.EntityBll.UnHighLight();

				conn.CommitTransaction();
			}
			catch (Exception ex)
			{
				string errorMessage = $"Cannot unregister windows.{Environment.NewLine} Error:{ex.Message}";
				Logger.Log(errorMessage);
				SELLARIOMessageBox.ShowWarning("Unregister Windows", errorMessage);
				return;
			}
			finally
			{
				conn?.Dispose(true);
			}

			// Subscribers receive the list of windows actually unregistered as the sender, not
			// this view model. The event is skipped if the transaction threw.
			WindowListChanged?.Invoke(unregisteredWindows, EventArgs.Empty);

			// When every window succeeds, a report event is raised; when any window fails, a
			// status message with the partial count is shown instead.
			int total = windowsToBeUnregistered.Count;
			string message = $"{total.EntityCountPrefix("Window")} Unregistered.";
			if (failure > 0)
			{
				message = $"{total - failure} out of {message}.\nPlease refer to the log file for the errors.";
				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, message);
			}
			else
			{
				uiBase.EntityBll.Events.OnReportCreated(null, new ReportArgs() { Message = message });
			}
		}

		/// <summary>
		/// SetRoom runs first so that window.Room is filled in before it is read. Windows are
		/// matched to room references by the HandleId of their face id.
		/// </summary>
		protected virtual void RemoveWindowRefFromRoom(Window window)
		{
			uiBase.WindowBll.SetRoom(uiBase.RoomBll, window, conn);
			if (window.Room != null && window.Room.WinIds != null &&
				window.Room.WinIds.Exists(id => id.HandleId == window.Face.Id.HandleId))
			{
				// The reference is removed from the stored room and also from the in-memory WinIds
				// list, so both stay in step. RemoveAll drops every duplicate entry as well.
				uiBase.RoomBll.RemoveWindowsRef(window.Room, window.Face.Id);
				window.Room.WinIds.RemoveAll(id => id.HandleId == window.Face.Id.HandleId);
			}
		}

		/// <summary>
		/// The caller's key function splits all windows into groups, and each key becomes a group
		/// named "WG_" plus the key in upper case. Windows whose key is blank or whitespace are
		/// left out of every group.
		/// </summary>
		public virtual void CreateGroups(object _groupByFunc)
		{
			var groupByFunc = _groupByFunc as Func<Window, string>;
			if (groupByFunc == null)
			{
				return;
			}

			try
			{
				string headerPrefix = "WG_";
				string whitespace = " ";
				var invalidCharStr = uiBase.EntityBll.InvalidLayerChars.Select(c => c.ToString()).ToList();
				var windows = uiBase.WindowBll.GetAll();
				if (windows.HasNoElement())
				{
					throw new Exception("No windows to create group.");
				}

				var windowGrps = windows.GroupBy(groupByFunc);
				// Names are compared ignoring case, so keys that become the same name after
				// upper-casing and character replacement are merged into one group.
				var groupToCreate = new Dictionary<string, List<ID>>(StringComparer.OrdinalIgnoreCase);
				foreach (var windowGrp in windowGrps)
				{
					if (string.IsNullOrWhiteSpace(windowGrp.Key))
					{
						continue;
					}

					string grpName = $"{headerPrefix}{windowGrp.Key.ToUpper()}";
					// Every character listed in InvalidLayerChars becomes a space. For example, if
					// '/' is invalid, the keys "a/b" and "a b" both become "WG_A B" and their
					// windows are combined.
					if (uiBase.EntityBll.HasInvalidLayerChars(grpName, out char invalidCharOut))
					{
						foreach (string invalidChar in invalidCharStr)
						{
							grpName = grpName.Replace(invalidChar, whitespace);
						}
					}

					var newGroupEntityIds = windowGrp.Select(w => w.Face.Id).ToList();
					if (groupToCreate.ContainsKey(grpName))
					{
						groupToCreate[grpName].AddRange(newGroupEntityIds);
					}
					else
					{
						groupToCreate[grpName] = newGroupEntityIds;
					}
				}

				foreach (var group in groupToCreate)
				{
					// Deleting before adding replaces any existing group of the same name instead
					// of adding to it.
					uiBase.GroupBll.Delete(group.Key);
					uiBase.GroupBll.Add(group.Key, group.Value, false);
				}

				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, groupToCreate.Count + " group(s) have been created.");
			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message);
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		public virtual void CreateWGAllGroup()
		{
			try
			{
				string groupName = "WG_ALL";
				var windows = uiBase.WindowBll.GetAll();
				if (windows.HasElement())
				{
					// The windows are sorted before their face ids are collected, so the group's
					// member order follows that sort.
					uiBase.WindowBll.Sort(windows, 0);
					uiBase.GroupBll.Delete(groupName);
					var groupeEntityIds = windows.Select(w => w.Face.Id).ToList();
					uiBase.GroupBll.Add(groupName, groupeEntityIds, false);

					ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, groupName + " group created.");
				}
				else
				{
					System.Windows.MessageBox.Show("No Windows to create Group.");
				}
			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message);
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		public virtual void ClearAllWindowGroups()
		{
			try
			{
				var groups = uiBase.GroupBll.GetAll();
				if (groups.HasNoElement())
				{
					return;
				}
				#region Deleting window Groups

				var numDeleted = 0;
				foreach (var group in groups)
				{
					// Only names that start with "WG_" count as window groups; the check is
					// case-sensitive, so other groups are left untouched.
					if (group.Name.StartsWith("WG_"))
					{
						uiBase.GroupBll.Delete(group.Name);
						numDeleted++;
					}
				}

				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{numDeleted} group(s) deleted.");
				#endregion Deleting window Groups
			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message);
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		public virtual void CreateGroupByWindowSelected(object _selectedWindows)
		{
			try
			{
				string grpPrefix = "WG_";

				// The selected windows are reduced to their face ids. An empty selection throws,
				// and the catch below turns that into a message box.
				var windowIdsToBeGrouped = (_selectedWindows as List<Window>).Select(r => r.Face.Id).ToList();
				if (windowIdsToBeGrouped.HasNoElement())
				{
					throw new Exception("Please select windows in the list to create the group");
				}

				// The input box is pre-filled with the prefix. If the user returns an empty
				// result, the method exits without a message.
				string groupName = ZENVELORHelper.UIHelper.DisplayInputBox("Enter a Window group name", "Group Name", grpPrefix, null);
				if (string.IsNullOrEmpty(groupName))
				{
					return;
				}

				if (!groupName.StartsWith(grpPrefix))
				{
					throw new Exception("Please enter a valid window group name starting with " + grpPrefix);
				}

				// An existing group with the same name is replaced by the current selection.
				uiBase.GroupBll.Delete(groupName);
				uiBase.GroupBll.Add(groupName, windowIdsToBeGrouped, false);

				ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{groupName} group has been created with {windowIdsToBeGrouped.Count} windows.");
			}
			catch (Exception ex)
			{
				Logger.Log(ex.Message);
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		public virtual void RefreshWindowNames()
		{
			// Reloads the window-name parameter list before raising the event, so subscribers see
			// the refreshed order. The event is raised with EntityType.Window as its sender.
			uiBase.WindowBll.WinIdsSortRef = uiBase.EntityBll.GetParameterList(ParameterMapName.WindowName);
			WindowNamesChanged?.Invoke(EntityType.Window, ParameterMapName.WINDOW);
		}

		public virtual void CreatePaneTexts(object _paneTexts)
		{
			var paneTexts = _paneTexts as List<Text>;
			if (paneTexts == null)
			{
				return;
			}
			try
			{
				var textBll = new TextBll();
				// The text creation runs inside a transaction on the shared connection, which is
				// committed only if CreateTexts does not throw.
				conn.StartTransaction();
				textBll.CreateTexts(paneTexts, null);
				conn.CommitTransaction();
			}
			catch (Exception ex)
			{
				string message = $"Cannot create pane texts.{Environment.NewLine} Error:{ex.Message}";
				Logger.Log(message);
				SELLARIOMessageBox.ShowWarning("Pane Texts", message);
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		public virtual void ClearPaneTexts(object _paneTextsLayer)
		{
			var paneTextsLayer = _paneTextsLayer as string;
			if (paneTextsLayer == null)
			{
				return;
			}
			// Any exception here is caught and dropped, so the caller gets no message. The
			// connection is still disposed in the finally block.
			try
			{
				conn.StartTransaction();
				uiBase.EntityBll.DeleteEntitiesByName(paneTextsLayer, true, "Text Notes");
				conn.CommitTransaction();
			}
			catch
			{
			}
			finally
			{
				conn?.Dispose(true);
			}
		}

		/// <summary>
		/// The base version offers no filter; derived view models may override it.
		/// </summary>
		public virtual FilterInfo CreateGlazedAreaFilter(int filterIndex)
		{
			return null;
		}

		public virtual FilterInfo CreateDesignOptionFilter(int filterIndex)
		{
			return null;
		}

		public virtual void OpenPlanView(object window)
		{
		}

		/// <summary>
		/// Lines from an earlier call are deleted first, so only the current set of orientation
		/// lines stays on the layer. Focus then returns to the main window and the screen is
		/// redrawn.
		/// </summary>
		public virtual void ShowWindowOrientation(object _lines)
		{
			var color = Colour.Red;
			var lines = _lines as List<Line>;
			var lineIds = uiBase.EntityBll.GetEntitiesByLayer(normalLayerName);
			if (lineIds.HasElement())
			{
				uiBase.EntityBll.DeleteEntity(lineIds);
			}
			uiBase.EntityBll.CreateLayer(normalLayerName, color, false, false, false);
			uiBase.EntityBll.InsertLines(lines, normalLayerName);
			Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
			uiBase.EntityBll.RefreshScreen();
		}

		/// <summary>
		/// Each calculation type gets its own layer named "&lt;type&gt; Calculation Points".
		/// VspLegacy is red, SesLegacy green and SsesLegacy blue, and any other type stays red.
		/// </summary>
		public virtual void ShowCalculationPoints(object _calculationPoints)
		{
			foreach (var item in _calculationPoints as Dictionary<CalculationType, List<Point3D>>)
			{
				string layerName = $"{item.Key} Calculation Points";

				var color = Colour.Red;
				if (item.Key == CalculationType.VspLegacy)
				{
					color = Colour.Red;
				}
				else if (item.Key == CalculationType.SesLegacy)
				{
					color = Colour.Green;
				}
				else if (item.Key == CalculationType.SsesLegacy)
				{
					color = Colour.Blue;
				}

				uiBase.EntityBll.CreateLayer(layerName, color, false, false, false);
				// Points already on the layer are cleared before the new ones are inserted, so
				// repeated calls replace the points instead of piling them up.
				var calculationPointIds = uiBase.EntityBll.GetEntitiesByLayer(layerName);
				if (calculationPointIds.HasElement())
				{
					uiBase.EntityBll.DeleteEntity(calculationPointIds);
				}
				uiBase.EntityBll.InsertPoints(item.Value, layerName);
			}
		}

		public virtual void RemoveNormalAndCalculationPoints()
		{
			try
			{
				// These are the layer names this view model may create, plus fixed names for other
				// calculation types; the set ignores case.
				var layerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					normalLayerName,
					"VSC" + " Calculation Points",
					"APSH" + " Calculation Points",
					"SE" + " Calculation Points",
					$"{CalculationType.VspLegacy} Calculation Points",
					$"{CalculationType.SesLegacy} Calculation Points",
					$"{CalculationType.SsesLegacy} Calculation Points"
				};

				// The loop runs over the layers that actually exist, so names missing from the
				// drawing are skipped. Entities are deleted before their layer.
				var allLayerNames = new HashSet<string>(uiBase.EntityBll.GetAllLayerNames());
				foreach (var layerName in allLayerNames)
				{
					if (layerNames.Contains(layerName))
					{
						var entityIds = uiBase.EntityBll.GetEntitiesByLayer(layerName);
						if (entityIds.HasElement())
						{
							uiBase.EntityBll.DeleteEntity(entityIds);
						}
						uiBase.EntityBll.DeleteLayer(layerName);
					}
				}
			}
			catch (Exception ex)
			{
				string message = $"Unable to delete Calculation Points\nError: {ex.Message}";
				SELLARIOMessageBox.Show("Calculation Points", message);
			}
			finally
			{
				// Focus goes back to the main window even when deletion fails.
				Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
			}
		}
	}
}
