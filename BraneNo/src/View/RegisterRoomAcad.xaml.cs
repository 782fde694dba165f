/*
 * Provides a WPF panel for registering rooms. It places selectors for building, floor, room
 * reference, attribute, property type and room type, plus working-plane and ADF panels, and all of
 * them work from one Room state object. That state is read from a protobuf file in the temp folder
 * before the selectors are built, and it is written back when the control unloads. Registering
 * loops over picked polylines. Each one becomes a Room through SetProperties, is checked for a
 * duplicate name and is added through AcadRoomRegisterBll, and then the room reference moves
 * forward. Other buttons fill the selectors from a picked room or from the highest numbered
 * reference on a floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BraneNo.BusinessLayer.RegisterBlls;
using ZENVELOR.WPFControls.View;
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;


namespace BraneNo.View
{

	/// <summary>
	/// Interaction logic for RegisterRoomAcad.xaml
	/// </summary>
	public partial class RegisterRoomAcad : UserControl
	{

		/// <summary>
		/// Supplies the entity and room business layers, the main window handle and the translation
		/// point used when adding a room.
		/// </summary>
		private ZENVELORBase uiBase = null;

		private TextBll textBll = null;
		private AcadRoomRegisterBll roomRgstBll = null;

		private SelectEntitiesControl buildingNamesControl = null;
		private SelectEntitiesControl floorNamesControl = null;
		private SelectEntitiesControl entityNamesControl = null;
		private SelectKVPsControl propertyTypesControl = null;
		private SelectKVPsControl roomTypesControl = null;
		private SelectEntitiesControl attributeNamesControl = null;
		private RoomWorkingPlaneControl roomWorkingPlaneControl = null;
		private RoomADFTaldetecControl roomADFTaldetecControl = null;

		/// <summary>
		/// Path of the saved form input, rebuilt from the temp folder on each load and save.
		/// </summary>
		private string stateFilePath = null;
		/// <summary>
		/// Form state shared by reference with the working-plane and ADF panels, which receive it
		/// in their constructors.
		/// </summary>
		private Room roomState = null;
		/// <summary>
		/// Stops Loaded from adding the current-item handlers a second time when it fires again.
		/// Reset clears it so the rebuilt selectors get handlers too.
		/// </summary>
		private bool currentItemHandlersAttached = false;

		public RegisterRoomAcad(ZENVELORBase _uiBase)
		{
			this.uiBase = _uiBase;
			this.InitializeComponent();

			textBll = new TextBll();
			roomRgstBll = new AcadRoomRegisterBll();
		}



		/// <summary>
		/// LoadState must run first, because the property type and room type selectors take their
		/// initial items from roomState. Reset also calls this with null arguments to rebuild
		/// everything.
		/// </summary>
		private void UserControl_Initialized(object sender, EventArgs e)
		{
			LoadState();

			buildingNamesControl = new SelectEntitiesControl(ParameterMapName.BuildingName, EntityType.Room, uiBase.EntityBll.BuildingIdsSortRef, "Building",
				"Building Name", uiBase, string.Empty, string.Empty, true);
			floorNamesControl = new SelectEntitiesControl(ParameterMapName.FloorName, EntityType.Room, uiBase.EntityBll.FloorIdsSortRef, "Floor",
				"Floor Name", uiBase, string.Empty, string.Empty, false);
			entityNamesControl = new SelectEntitiesControl(ParameterMapName.RoomName, EntityType.Room, uiBase.RoomBll.RoomIdsSortRef, "Ref",
				"Entity Name", uiBase, string.Empty, string.Empty, false);

			attributeNamesControl = new SelectEntitiesControl(ParameterMapName.ROOM_ATTRIBUTES, EntityType.Room, uiBase.RoomBll.RoomAttributes,
					"Attribute", "Attribute", uiBase, string.Empty, "None", false);

			propertyTypesControl = new SelectKVPsControl(ParameterMapName.ROLType, ProjectDetails.Instance.ROLPassValues, "Property Type",
				"Property Type", "ROL Pass Value", uiBase, roomState.PropertyType, false, true, 100);

			roomTypesControl = new SelectKVPsControl(ParameterMapName.RoomType, uiBase.RoomBll.RoomTypeIdsSortRef, "Room Type", "Room Type",
				"Required Adf (TALDETEC)", uiBase, roomState.RoomType, false, true, 1);

			grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
			grid_EntityInfoFloorNameRow.Children.Add(floorNamesControl);
			grid_EntityInfoRoomNameRow.Children.Add(entityNamesControl);
			grid_EntityInfoPropertyTypeRow.Children.Add(propertyTypesControl);
			grid_EntityInfoRoomTypeRow.Children.Add(roomTypesControl);
			grid_EntityInfoAttributeNameRow.Children.Add(attributeNamesControl);

			// Because && binds tighter than ||, a null stored room type is always replaced by the
			// selector's current key and value. A stored type missing from the list is replaced
			// only when the selector has a selection.
			if (roomState.RoomType == null || !uiBase.RoomBll.RoomTypeIdsSortRef.ContainsKey(roomState.RoomType) &&
				roomTypesControl.CurrentIndex >= 0)
			{
				roomState.RoomType = roomTypesControl.CurrentKey;
				roomState.RequiredADF = roomTypesControl.CurrentValue;
			}

			if (roomState.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.ContainsKey(roomState.PropertyType) &&
				propertyTypesControl.CurrentIndex >= 0)
			{
				roomState.PropertyType = propertyTypesControl.CurrentKey;
			}

			// The panels are built after the fallbacks above, so they see the corrected room type
			// and property type.
			roomWorkingPlaneControl = new RoomWorkingPlaneControl(roomState);
			grid_WPS.Children.Add(roomWorkingPlaneControl);

			roomADFTaldetecControl = new RoomADFTaldetecControl(roomState);
			grid_ADF.Children.Add(roomADFTaldetecControl);
		}



		/// <summary>
		/// The drop-down handlers are attached on every load because Unloaded removes them. The
		/// current-item handlers are not removed, so they are guarded by the flag.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (!currentItemHandlersAttached)
			{
				roomTypesControl?.SubscribeToCurrentItemChanged(RoomTypeChanged);
				propertyTypesControl?.SubscribeToCurrentItemChanged(PropertyTypeChanged);
				currentItemHandlersAttached = roomTypesControl != null;
			}
			buildingNamesControl?.SubscribeToDropDownClosed(BuildingNameChanged);
			floorNamesControl?.SubscribeToDropDownClosed(FloorNameChanged);
		}



		/// <summary>
		/// Exceptions are swallowed so that a failed save never breaks unloading. The drop-down
		/// handlers are then left attached.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				SaveState();

				buildingNamesControl?.UnSubscribeToDropDownClosed(BuildingNameChanged);
				floorNamesControl?.UnSubscribeToDropDownClosed(FloorNameChanged);
			}
			catch
			{
				// Ignore
			}
		}



		private void LoadState()
		{
			// The same folder and file name are rebuilt in SaveState.
			stateFilePath = System.IO.Path.Combine(Helper.GetTempFolder(), "UserInput", "Register", "RoomRgst.UIN");
			roomState = SerializationHelper.ProtoBufHelper.DeSerializeX<Room>(stateFilePath);
			// A null result gives a fresh Room with its default values.
			if (roomState == null)
			{
				roomState = new Room();
				roomState.LoadDefaultValues();
			}

			// Any deserialized face is replaced with an empty one, because the form state holds
			// only settings and never geometry.
			roomState.Face = new Face(null);
		}



		/// <summary>
		/// This needs UserControl_Initialized to have run, because the selectors are used without
		/// null checks. UIHelper.Parse gets the previous stored value as its second argument.
		/// </summary>
		public void SaveState()
		{
			roomState.RoomType = UIHelper.Parse(roomTypesControl.CurrentKey, roomState.RoomType);
			roomState.PropertyType = UIHelper.Parse(propertyTypesControl.CurrentKey, roomState.PropertyType);

			roomWorkingPlaneControl?.GetDetail(roomState);
			roomADFTaldetecControl?.GetDetail(roomState);

			string stateFolder = System.IO.Path.Combine(Helper.GetTempFolder(), "UserInput", "Register");
			// The folder is created before serializing, so the first save works even when the
			// folder is absent.
			System.IO.Directory.CreateDirectory(stateFolder);

			stateFilePath = System.IO.Path.Combine(stateFolder, "RoomRgst.UIN");

			SerializationHelper.ProtoBufHelper.SerializeX(roomState, stateFilePath);
		}



		public void Reset()
		{
			// This rebuilds every child control from the saved state and puts them in the rows in
			// place of the old ones.
			grid_EntityInfoBuildingNameRow.Children.Remove(buildingNamesControl);
			grid_EntityInfoFloorNameRow.Children.Remove(floorNamesControl);
			grid_EntityInfoRoomNameRow.Children.Remove(entityNamesControl);
			grid_EntityInfoPropertyTypeRow.Children.Remove(propertyTypesControl);
			grid_EntityInfoRoomTypeRow.Children.Remove(roomTypesControl);
			grid_EntityInfoAttributeNameRow.Children.Remove(attributeNamesControl);
			grid_WPS.Children.Remove(roomWorkingPlaneControl);
			grid_ADF.Children.Remove(roomADFTaldetecControl);
			currentItemHandlersAttached = false;
			UserControl_Initialized(null, null);
			if (IsLoaded)
			{
				UserControl_Loaded(null, null);
			}
		}



		/// <summary>
		/// Reloads one selector's entries from the business layer. Names that match no case are
		/// ignored.
		/// </summary>
		public void RefreshParameterList(ParameterMapName parameterMapName)
		{
			switch (parameterMapName)
			{
				case ParameterMapName.BuildingName:
					buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef);
					break;

				case ParameterMapName.FloorName:
					floorNamesControl.UpdateEntries(uiBase.EntityBll.FloorIdsSortRef);
					break;

				case ParameterMapName.RoomName:
					entityNamesControl.UpdateEntries(uiBase.RoomBll.RoomIdsSortRef);
					break;

				case ParameterMapName.ROOM_ATTRIBUTES:
					// The attributes list keeps an extra "None" entry, which stands for an empty
					// description.
					attributeNamesControl.UpdateEntries(uiBase.RoomBll.RoomAttributes, null, "None");
					break;

				case ParameterMapName.ROLType:
					propertyTypesControl.UpdateEntries(ProjectDetails.Instance.ROLPassValues);
					break;

				case ParameterMapName.RoomType:
					roomTypesControl.UpdateEntries(uiBase.RoomBll.RoomTypeIdsSortRef);
					break;
			}
		}



		private void RoomTypeChanged(object sender, EventArgs args)
		{
			// The current value of the room type selector is the required ADF that was paired with
			// that type.
			roomADFTaldetecControl.UpdateTargetAdf(roomTypesControl.CurrentValue);
		}



		/// <summary>
		/// Keys are compared in lower case. Any key other than residential or commercial leaves the
		/// working-plane height unchanged.
		/// </summary>
		private void PropertyTypeChanged(object sender, EventArgs args)
		{

			if (propertyTypesControl.CurrentKey.ToLower() == "residential")
			{
				roomWorkingPlaneControl.SetDDWph(0.85);
			}
			else if (propertyTypesControl.CurrentKey.ToLower() == "commercial")
			{
				// Commercial rooms use 0.85 for report providers whose name starts with "Qualavik"
				// and 0.7 for every other provider.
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
		/// A new building resets the floor to its first entry, and that reset cascades to the room
		/// reference through FloorNameChanged.
		/// </summary>
		private void BuildingNameChanged(object sender, EventArgs args)
		{
			floorNamesControl.EntityInfoViewModel.CurrentIndex = 0;
			FloorNameChanged(sender, args);
		}



		/// <summary>
		/// A new floor resets the room reference to its first entry.
		/// </summary>
		private void FloorNameChanged(object sender, EventArgs args)
		{
			entityNamesControl.EntityInfoViewModel.CurrentIndex = 0;
		}



		/// <summary>
		/// Acts as an accordion. Opening one of the two expanders collapses the other, which is
		/// matched by Name.
		/// </summary>
		private void properties_Grid_Expander_Expanded(object sender, RoutedEventArgs e)
		{
			List<Expander> expanders = new List<Expander>
			{
				grid_WPSExpander,
				grid_ADFExpander
			};

			Expander expander = sender as Expander;
			if (expander == null) { return; }

			foreach (Expander exp in expanders)
			{
				if (exp != null && exp.Name != expander.Name)
				{
					exp.IsExpanded = false;
				}
			}
		}



		/// <summary>
		/// Copies the picked room's values into the selectors. A null room means the pick was
		/// cancelled, and nothing changes.
		/// </summary>
		private void button_MatchRoomProperties_Click(object sender, RoutedEventArgs e)
		{
			Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
			Room room = uiBase.RoomBll.GetSingleFromCommand("\nSelect a room", false, false);

			if (room == null) { return; }

			buildingNamesControl.SetCurrentEntry(room.BuildingName);
			floorNamesControl.SetCurrentEntry(room.FloorName);
			entityNamesControl.SetCurrentEntry(room.Name);
			roomTypesControl.SetCurrentItem(room.RoomType, false);
			propertyTypesControl.SetCurrentItem(room.PropertyType, false);

			// An empty description maps back to "None", the inverse of the mapping in
			// SetProperties.
			string att = string.IsNullOrWhiteSpace(room.Description) ? "None" : room.Description;
			attributeNamesControl.SetCurrentEntry(att);
		}



		/// <summary>
		/// Proposes the next free reference on the selected building and floor. When that floor has
		/// no rooms, it falls back to the first known reference.
		/// </summary>
		private void button_FindNextRoomRef_Click(object sender, RoutedEventArgs e)
		{
			Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

			string buildingName = buildingNamesControl.CurrentName;
			string floorName = floorNamesControl.CurrentName;

			HashSet<string> roomNames = uiBase.RoomBll.GetNamesBy(buildingName, floorName);

			if (roomNames.HasNoElement())
			{
				entityNamesControl.SetCurrentEntry(uiBase.RoomBll.RoomIdsSortRef.FirstOrDefault());
				return;
			}

			// Because currently the number part can be anything.
			List<string> namePortions = roomNames.Select(n => n.Split('_').Last()).ToList();

			Helper.SortByAlphaNumericRule(namePortions);

			string maxName = namePortions.Last();
			int maxNum = Helper.ExtractNumber(maxName);
			int nextNum = maxNum + 1;

			// For example, if the last sorted portion is "R12" and its extracted number is 12, the
			// result is "R13". Replace changes every occurrence of the digits, not just the last
			// one.
			string nextRefName = maxName.Replace($"{maxNum}", $"{nextNum}");

			// An unknown name is appended to the selector so it can be selected. The business
			// layer's list is not changed here.
			if (!uiBase.RoomBll.RoomIdsSortRef.Contains(nextRefName))
			{
				entityNamesControl.AppendEntry(nextRefName);
			}

			entityNamesControl.SetCurrentEntry(nextRefName);
		}



		/// <summary>
		/// Like the find-next button, but the building and floor come from a picked room. That
		/// room's types and attribute are also copied.
		/// </summary>
		private void button_FindNextRoomRefBySelection_Click(object sender, RoutedEventArgs e)
		{
			Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
			Room room = uiBase.RoomBll.GetSingleFromCommand("\nSelect a room", false, false);

			if (room == null) { return; }

			buildingNamesControl.SetCurrentEntry(room.BuildingName);
			floorNamesControl.SetCurrentEntry(room.FloorName);

			// Because currently the number part can be anything.
			List<string> namePortions = uiBase.RoomBll.GetNamesBy(room.BuildingName, room.FloorName).Select(n => n.Split('_').Last()).ToList();

			Helper.SortByAlphaNumericRule(namePortions);

			string maxName = namePortions.Last();
			int maxNum = Helper.ExtractNumber(maxName);
			int nextNum = maxNum + 1;

			string nextRefName = maxName.Replace($"{maxNum}", $"{nextNum}");

			if (!uiBase.RoomBll.RoomIdsSortRef.Contains(nextRefName))
			{
				entityNamesControl.AppendEntry(nextRefName);
			}

			entityNamesControl.SetCurrentEntry(nextRefName);

			roomTypesControl.SetCurrentItem(room.RoomType, false);
			propertyTypesControl.SetCurrentItem(room.PropertyType, false);

			string att = string.IsNullOrWhiteSpace(room.Description) ? "None" : room.Description;
			attributeNamesControl.SetCurrentEntry(att);
		}



		/// <summary>
		/// Keeps asking for polylines until the pick returns anything other than "ok", in any
		/// letter case. An error on one room is shown, and the loop goes on to the next pick.
		/// </summary>
		private void button_RegisterRoom_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string commandResult = "ok";

				bool refreshEntityList = false;

				bool addLabels = RegisterSettings.Instance.AddLabels;

				// Fetched once and then extended by RegisterSingleRoom, so a duplicate within the
				// same session is also caught.
				var existingRoomNames = uiBase.RoomBll.GetNamesBy();
				while (commandResult.ToLower() == "ok")
				{
					try
					{
						Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

						Face roomFace = uiBase.EntityBll.GetFace2DFromCommand("\nPick up a room polyline to register...", out commandResult);

						if (commandResult.ToLower() != "ok") { break; }

						RegisterSingleRoom(roomFace, existingRoomNames, addLabels);

						// When the last entry was just used, a new name is made from the prefix
						// and the next number. For example, an extracted 7 gives prefix plus "8".
						// If the extracted number is 0 or less, the index stays on the last entry.
						if (entityNamesControl.EntityInfoViewModel.CurrentIndex == entityNamesControl.EntityInfoViewModel.ComboBoxEntries.Count - 1)
						{
							int n = Helper.ExtractNumber(entityNamesControl.CurrentName);

							if (n > 0)
							{
								string nextName = $"{RoomBll.RoomNamePrefix}{n + 1}";

								uiBase.RoomBll.RoomIdsSortRef.Add(nextName);
								entityNamesControl.AppendEntry(nextName);
								entityNamesControl.EntityInfoViewModel.CurrentIndex++;

								refreshEntityList = true;
							}
						}
						else
						{
							entityNamesControl.EntityInfoViewModel.CurrentIndex++;
						}
					}
					catch (Exception ex)
					{
						System.Windows.MessageBox.Show(ex.Message, "Register Room Error!");
					}
				}

				// The changed room list is broadcast once after the loop, not after every room.
				if (refreshEntityList)
				{
					uiBase.EntityBll.UpdateParameterList(ParameterMapName.RoomName, uiBase.RoomBll.RoomIdsSortRef);
					SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Room, ParameterMapName.RoomName);
				}

				if (addLabels)
				{
					uiBase.EntityBll.RefreshScreen();
				}
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, "Register Room Error!");
			}
		}

		/// <summary>
		/// Builds, checks and adds one room from a picked face. An exception from here rejects only
		/// this room, and it is shown by the register loop.
		/// </summary>
		private void RegisterSingleRoom(Face roomFace, HashSet<string> registeredRoomNames, bool addLabel)
		{
			Room room = new Room();

			// An area over 90000 triggers a warning. Choosing Cancel throws, so the room is not
			// registered.
			if (roomFace != null && roomFace.Area > 90000)
			{
				string msg = $"The room polyline area ({roomFace.Area}) is too big\n";
				msg += "It will take long time to register.\n\n";
				msg += "You can Cancel and Check that the scale of the model is in meters.\n";

				if (!SELLARIOMessageBox.ShowYesNo("Room Register Warning", msg, "Register Anyway", "Cancel"))
				{
					throw new Exception("Check the scale of the model is in meters. Fix the issue and try again");
				}
			}

			// The face is closed and set to clockwise order before the room takes it.
			roomFace.JoinEnds();
			roomFace.MakeClockWise();
			room.Face = roomFace;

			SetProperties(room);

			// UniqueId is read only after SetProperties has filled in the names.
			if (registeredRoomNames.Contains(room.UniqueId))
			{
				throw new Exception($"Room name {room.UniqueId} is already in use.\n" +
									$"Please try another combination");
			}

			// When automatic window finding is unchecked, -1.0 is passed as the tolerance.
			double roomWindowDetectionTolerance = checkBox_AutoFindWindows.IsChecked == true ? RegisterSettings.Instance.WindowDetectionTolerance : -1.0;

			// A true result means the room type list changed, so the room type selector is
			// reloaded.
			if (roomRgstBll.SetRoomAdfForRoomTypeLayer(room, roomRgstBll.DefaultRegLayer, uiBase.RoomBll.RoomTypeIdsSortRef))
			{
				RefreshParameterList(ParameterMapName.RoomType);
			}


			// The translation point is taken from the face's first vertex.
			if (!roomRgstBll.Add(room, uiBase.GetTranslationPoint(room.Face.Vertecies[0]),
				roomWindowDetectionTolerance, true))
			{
				string msg = $"Cannot register the room!\n";

				// Only the first entry of LayersToPurge goes into the message, and then the list
				// is cleared.
				if (room.LayersToPurge.HasElement())
				{
					msg += room.LayersToPurge.ToList().First();
					room.LayersToPurge.Clear();
					msg += $"\nPlease fix the issue and Try again";
				}

				throw new Exception(msg);
			}

			// The name is recorded only after a successful add.
			registeredRoomNames.Add(room.UniqueId);

			if (addLabel)
			{
				textBll.AddRoomRefOnly(new List<Room> { room });
			}
		}



		/// <summary>
		/// Copies every selector and panel value onto the given room. Selector keys fall back to
		/// the stored state through UIHelper.Parse.
		/// </summary>
		public void SetProperties(Room room)
		{
			try
			{
				room.Name = entityNamesControl.CurrentName;
				room.FloorName = floorNamesControl.CurrentName;
				room.BuildingName = buildingNamesControl.CurrentName;
				// "None" becomes an empty description.
				room.Description = (attributeNamesControl.CurrentName == "None" ? "" : attributeNamesControl.CurrentName);
				room.RoomType = UIHelper.Parse(roomTypesControl.CurrentKey, roomState.RoomType);
				room.PropertyType = UIHelper.Parse(propertyTypesControl.CurrentKey, roomState.PropertyType);

				roomWorkingPlaneControl?.GetDetail(room);
				roomADFTaldetecControl?.GetDetail(room);

				// Stair room types override the ROL working-plane height and the grid spacing
				// after the panels have written theirs, so the register settings take precedence.
				if (RegisterSettings.IsAStairRoomType(room.RoomType))
				{
					room.WorkingPlaneHeights[CalculationType.ROL] = RegisterSettings.Instance.StairWorkingPlaneHeight;
					room.GridSpacing = RegisterSettings.Instance.StairGridSpacing;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
