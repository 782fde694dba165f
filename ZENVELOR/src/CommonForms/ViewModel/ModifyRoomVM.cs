/*
 * Drives edits to registered rooms from a modify dialog: updating, unregistering and grouping them
 * through the room and window register singletons, the shared `conn` transaction and the `uiBase`
 * business objects. Each method receives its data as `object` and casts it, returning quietly when
 * the cast yields null. Update, unregister and attribute edits start a transaction, wrap each room
 * in its own try so a bad room is logged and counted, commit, and call `Dispose(true)` on `conn`
 * in `finally`. Grouping works through `GroupBll` outside any transaction and replaces a group by
 * deleting its name before adding it. Results reach the UI through events, status messages and
 * message boxes.
 */
using ZENVELOR.CommonForms.View;
using ZENVELOR.Info;
using ZENVELOR.UIBase;
using ZENVELOR.WriteResults;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.Notification;
using ZENVELORHelper;
using System.Drawing;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WPFControls.View;

namespace ZENVELOR.CommonForms.ViewModel
{
    public class ModifyRoomVM : ViewModelBase
    {
        protected ZENVELORBase uiBase;
        private RoomRegisterBll roomRgstBll;
        private WindowRegisterBll winRgstBll;
        /// <summary>
        /// Created once per instance in the constructor and cast with `as`, so it is null if the
        /// factory result is not an `IConnectionDal`.
        /// </summary>
        protected IConnectionDal conn;

        /// <summary>
        /// Raised after every update or unregister, even when all rooms failed; `UnregisterRooms`
        /// passes the list of actually unregistered rooms as the sender.
        /// </summary>
        public EventHandler RoomListChanged;
        public EventHandler RoomWindowListChanged;
        public EventHandler<ParameterMapName> RoomNamesChanged;

        /// <summary>
        /// Passed straight to `RoomRegisterBll.Delete` and read on every unregister, so it must be
        /// set before `UnregisterRooms` runs.
        /// </summary>
        public bool UnRegisterWindowsWithRoom;

        /// <summary>
        /// Marks a group as a room group: `ClearAllRoomGroups` deletes only groups starting with
        /// it, and `CreateGroupByRoomSelected` rejects names without it.
        /// </summary>
        private readonly string roomGroupPrefix = "RG_";

        public string propertyTypeValueColumnText = "ROL Pass Value";

        public ModifyRoomVM(ZENVELORBase uiBase) : base()
        {
            this.uiBase = uiBase;

            this.roomRgstBll = RoomRegisterBll.GetInstance();
            this.winRgstBll = WindowRegisterBll.GetInstance();

            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            AddToVisibleControls();
        }

        /// <summary>
        /// Expects a list of pairs whose key is the room to save; the value supplies the unique id,
        /// building name and room type that are passed in or compared.
        /// </summary>
        public virtual void UpdateRooms(object _roomsToBeUpdated)
        {
            List<KeyValuePair<Room, Room>> roomsToBeUpdated = _roomsToBeUpdated as List<KeyValuePair<Room, Room>>;
            if (roomsToBeUpdated == null)
                return;
            int failedCount = 0;
            bool windowIdChanged = false;
            // A set, so a layer collected from several rooms is deleted once, in one call after
            // the loop.
            HashSet<string> layersToPurge = new HashSet<string>();
            try
            {
                conn.StartTransaction();

                foreach (KeyValuePair<Room, Room> item in roomsToBeUpdated)
                {
                    Room room = item.Key;
                    Room newRoom = item.Value;
                    try
                    {
                        // A room without windows is counted as failed and left unsaved; the loop
                        // goes on with the next pair.
                        if (room.Windows.HasNoElement())
                            throw new Exception("Room " + room.UniqueId + " has no window attached. It must have at least one window.");

                        // The value's room type is passed as the old room type; the base hook does
                        // nothing.
                        SetUnsetStairWPH(room, newRoom.RoomType);
                        // newRoom is the main room to update. 
                        this.roomRgstBll.Update(room, newRoom.UniqueId, uiBase.GetTranslationPoint(room.Face.Vertecies[0]), RegisterSettings.Instance.AddLabels, RegisterSettings.Instance.AutoUpdateWindowsFloorName, conn);

                        string buildingName = newRoom.BuildingName;
                        // newRoom holds the room's values before the edit. If its building differs
                        // from the room's current building for any room, the user is warned after
                        // commit that the model must be converted again.
                        windowIdChanged |= buildingName.IsNotSameAs(room.BuildingName);

                        // Copied then cleared so the same layers are not collected again the next
                        // time this room is updated.
                        layersToPurge.UnionWith(room.LayersToPurge);
                        room.LayersToPurge.Clear();

                        // Runs inside the per-room try, so a failure while unlinking windows
                        // counts this room as failed.
                        this.UpdateDetachedWindows(room);
                    }
                    catch (Exception ex)
                    {
                        failedCount++;
                        Logger.Log(string.Format("Cannot update room: {0}", room.UniqueId) + Environment.NewLine + " Error:" + ex.Message);
                        continue;
                    }
                }

                // Runs once after the loop and before the unhighlight below, in the same
                // transaction.
                if (layersToPurge.HasElement())
                    this.uiBase.EntityBll.DeleteLayer(layersToPurge.ToList(), conn);

                // UN-HIGHLIGHT REMOVES LAYERS. HENCE MUST BE CALLED AFTER PURGING
                this.uiBase.EntityBll.UnHighLight();
                this.uiBase.EntityBll.RefreshScreen();

                // Reached only if the loop and screen steps did not throw; the re-conversion
                // warning after it shows only for a committed batch.
                conn.CommitTransaction();

                CheckModelReConversion(windowIdChanged);
            }
            catch (Exception ex)
            {
                // Any failure outside the per-room try marks every room failed, including ones
                // updated before the failure.
                failedCount = roomsToBeUpdated.Count;
                Logger.Log("Cannot update rooms." + Environment.NewLine + " Error:" + ex.Message);

            }
            finally
            {
                conn?.Dispose(true);
            }

            this.RoomListChanged?.Invoke(this, EventArgs.Empty);

            // With 3 rooms and 1 failure the message becomes "2 out of " followed by the
            // count-prefixed "Updated." text, a period and a pointer to the log.
            int total = roomsToBeUpdated.Count;
            string message = total.EntityCountPrefix("Room") + " Updated.";
            if (failedCount > 0)
                message = $"{total - failedCount} out of {message}.\nPlease refer to the log file for the errors.";
            // The room's window list is refreshed only for a single-room edit.
            if (total == 1)
                this.RoomWindowListChanged?.Invoke(this, EventArgs.Empty);
            ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, message);
        }

        /// <summary>
        /// Does nothing, derived classes to be created to set.
        /// </summary>
        /// <param name="room"></param>
        /// <param name="oldRoomType"></param>
        protected virtual void SetUnsetStairWPH(Room room, string oldRoomType)
        {

        }

        /// <summary>
        /// Shows a warning only when the flag is set; it does not convert anything itself.
        /// </summary>
        protected void CheckModelReConversion(bool windowIdsChanged)
        {
            if (!windowIdsChanged)
                return;
            string message = $"Some Window References are changed.\nModel must be converted again.";
            SELLARIOMessageBox.ShowWarning("Update Windows", message);
        }

        /// <summary>
        /// updating detached windows to not be void in the next select ID time.
        /// </summary>
        /// <param name="room"></param>
        protected virtual void UpdateDetachedWindows(Room room)
        {
            // A room with no detached windows returns at once, leaving the list as it is.
            if (room.DetachedWindows.HasNoElement())
                return;

            foreach (Window window in room.DetachedWindows)
            {
                // A window also attached to this room keeps the other room its link names.
                if (window.RoomId != null && window.RoomId.HandleId != room.Face.Id.HandleId && window.RoomId.HandleId != (-1).ToString("X"))
                    continue;
                // Clears the link and re-saves the window on the "Registered_Windows" layer in
                // light green, keeping its elevation and closed state.
                window.RoomId = null;
                this.winRgstBll.UpdateWindowAndFace(window, null, null, window.Face.Elevation, "Registered_Windows", Color.LightGreen, window.Face.Closed, conn);
            }
            // Cleared after the loop, including windows skipped above, so they are not processed
            // again.
            room.DetachedWindows.Clear();
        }

        /// <summary>
        /// Collects ids for every room and its windows, even rooms that later fail, so the
        /// unhighlight after the loop covers them all.
        /// </summary>
        public virtual void UnregisterRooms(object _roomsToBeUnregistered)
        {
            List<Room> roomsToBeUnregistered = _roomsToBeUnregistered as List<Room>;
            if (roomsToBeUnregistered == null)
                return;
            int failedCount = 0;

            List<ID> roomIDs = new List<ID>();
            var actualUnregisteredRooms = new List<Room>();
            try
            {
                conn.StartTransaction();
                foreach (var room in roomsToBeUnregistered)
                {
                    roomIDs.Add(room.Face.Id);
                    if (room.Windows != null)
                        room.Windows.ForEach(w => roomIDs.Add(w.Face.Id));

                    bool isSuccess = false;
                    try
                    {
                        // Any exception from `Delete` is swallowed and treated as a plain failure,
                        // logged with the room's unique id.
                        isSuccess = this.roomRgstBll.Delete(room, UnRegisterWindowsWithRoom, /*registerWindowsWithFloor*/ true, conn);
                    }
                    catch
                    {
                        isSuccess = false;
                    }

                    if (isSuccess)
                        actualUnregisteredRooms.Add(room);
                    else
                    {
                        failedCount++;
                        Logger.Log("Cannot unregister room: ", room.UniqueId);
                        continue;
                    }
                }

                // Contour cleanup covers only the rooms actually unregistered; if the factory
                // result is not a `WriteResultsRoomBase`, cleanup is skipped.
                var wr = WriteResultsFactory.CreateInstance(CalculationType.SAP) as WriteResultsRoomBase;
                wr?.CleanContoursRoom(actualUnregisteredRooms, CalculationType.Heating, GROUPS.BT3);

                uiBase.EntityBll.UnHighLight(roomIDs.ToArray());
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                failedCount = roomsToBeUnregistered.Count;
                // Emptied so `RoomListChanged` listeners receive no rooms when the whole batch
                // failed.
                actualUnregisteredRooms.Clear();
                Logger.Log("Cannot unregister rooms." + Environment.NewLine + " Error:" + ex.Message);

            }
            finally
            {
                conn?.Dispose(true);
            }
            this.RoomListChanged?.Invoke(actualUnregisteredRooms, EventArgs.Empty);

            int total = roomsToBeUnregistered.Count;
            var message = total.EntityCountPrefix("Room") + " Unregistered.";

            // Failures show a message box; full success raises a report event with the message
            // instead.
            if (failedCount > 0)
            {
                message = $"{total - failedCount} out of {message}.\nPlease refer to the log file for the errors.";
                System.Windows.MessageBox.Show(message);
            }
            else
                this.uiBase.RoomBll.Events.OnReportCreated(this, new ReportArgs()
                {
                    Message = message
                });
        }

        public virtual void OpenPlanView(object window)
        {
            
        }

        /// <summary>
        /// Groups all rooms by the key the delegate returns; rooms whose key is null or whitespace
        /// join no group.
        /// </summary>
        public virtual void CreateGroup(object _groupByFunc)
        {
            Func<Room, string> groupby = _groupByFunc as Func<Room, string>;
            if (groupby == null)
                return;
            try
            {
                string replaceString = " ";
                List<string> invalidChars = this.uiBase.EntityBll.InvalidLayerChars.Select(c => c.ToString()).ToList();

                List<Room> rooms = this.uiBase.RoomBll.GetAll();
                if (rooms.HasNoElement())
                    throw new Exception("No rooms to create group.");
                var groupedRooms = rooms.GroupBy(groupby);
                var groups = new Dictionary<string, List<ID>>(StringComparer.OrdinalIgnoreCase);

                foreach (var item in groupedRooms)
                {
                    if (string.IsNullOrWhiteSpace(item.Key))
                        continue;

                    // A key "first floor" becomes "RG_FIRST FLOOR"; if the name holds any invalid
                    // layer character, every invalid character is replaced with a space.
                    string groupName = roomGroupPrefix + item.Key.ToUpper();
                    char c;
                    if (this.uiBase.EntityBll.HasInvalidLayerChars(groupName, out c))
                    {
                        foreach (string invalidChar in invalidChars)
                            groupName = groupName.Replace(invalidChar, replaceString);
                    }

                    List<ID> ids = item.Select(r => r.Face.Id).ToList();

                    // The dictionary ignores case, so keys that match after upper-casing and
                    // replacement merge their room ids into one group.
                    if (groups.ContainsKey(groupName))
                        groups[groupName].AddRange(ids);
                    else
                        groups[groupName] = ids;
                }
                // Deleting first makes `Add` replace any group of the same name instead of adding
                // to it.
                foreach (var item in groups)
                {
                    this.uiBase.GroupBll.Delete(item.Key);
                    this.uiBase.GroupBll.Add(item.Key, item.Value);
                }

                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{groups.Count} group(s) have been created.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rooms are sorted by ID before their face ids are taken, so the "RG_ALL" members follow
        /// that order.
        /// </summary>
        public virtual void CreateRGAllGroup()
        {
            try
            {
                string groupName = roomGroupPrefix + "ALL";

                List<Room> rooms = this.uiBase.RoomBll.GetAll();
                if (rooms.HasNoElement())
                {
                    System.Windows.MessageBox.Show("No Rooms to create Group.");
                    return;
                }
                uiBase.RoomBll.Sort(rooms, ModifyRoomViewModelSort.ID);
                this.uiBase.GroupBll.Delete(groupName);
                List<ID> ids = rooms.Select(r => r.Face.Id).ToList();
                uiBase.GroupBll.Add(groupName, ids);
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{groupName} group created.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public virtual void ClearAllRoomGroups()
        {
            try
            {
                // With no groups it returns without a status message.
                List<Group> groups = this.uiBase.GroupBll.GetAll();
                if (groups.HasNoElement())
                    return;
                int groupCount = 0;

                foreach (var group in groups)
                {
                    // `StartsWith` is case-sensitive here, so a group named "rg_x" is kept.
                    if (group.Name.StartsWith(roomGroupPrefix))
                    {
                        uiBase.GroupBll.Delete(group.Name);
                        groupCount++;
                    }
                }
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{groupCount} group(s) deleted.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public virtual void CreateGroupByRoomSelected(object _selectedRooms)
        {
            try
            {
                // A null argument or one that is not a `List<Room>` throws inside the try and is
                // shown to the user like any other error.
                List<ID> ids = (_selectedRooms as List<Room>).Select(r => r.Face.Id).ToList();
                if (ids.HasNoElement())
                    throw new Exception("Please select rooms in the list to create the group");

                // The prompt starts with the prefix; an empty or cancelled entry ends without
                // changes.
                string groupName = UIHelper.DisplayInputBox("Enter a Room group name", "Group Name", this.roomGroupPrefix);
                if (string.IsNullOrEmpty(groupName))
                    return;
                if (!groupName.StartsWith(roomGroupPrefix))
                    throw new Exception("Please enter a valid room group name starting with " + roomGroupPrefix);

                uiBase.GroupBll.Delete(groupName);
                uiBase.GroupBll.Add(groupName, ids);
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"{groupName} group has been created with {ids.Count} rooms.");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The base returns null, meaning no design option filter.
        /// </summary>
        public virtual FilterInfo CreateDesignOptionFilter(int filterIndex)
        {
            return null;
        }

        /// <summary>
        /// This and the following renumber and link methods are empty hooks for derived view
        /// models.
        /// </summary>
        public virtual void RenumberAllFloors()
        {

        }
        public virtual void RenumberSingleFloor()
        {

        }

        public virtual void RenumberPartialFloor()
        {

        }

        public virtual void CopyRoomWindowLink()
        {

        }

        public virtual void PasteRoomWindowLink()
        {

        }

        public virtual void FixRoomWindowLink(List<Room> selectedRooms)
        {

        }

        /// <summary>
        /// Saves each room's attributes in one transaction; unlike `UpdateRooms` it purges no
        /// layers, raises no events and posts no status message.
        /// </summary>
        public virtual void UpdateRoomAttribute(object _rooms) 
        {
            try
            {
                List<Room> rooms = _rooms as List<Room>;
                // Returning here still runs the `finally` block, so `conn` is disposed even though
                // no transaction was started.
                if (rooms == null)
                    return;

                int failedCount = 0;

                conn.StartTransaction();
                foreach (Room newRoom in rooms)
                {
                    try
                    {
                        // newRoom is the main room to update. 
                        this.roomRgstBll.Update(newRoom, conn);
                    }
                    catch (Exception ex)
                    {
                        failedCount++;
                        Logger.Log(string.Format("Cannot update room: {0}", newRoom.UniqueId) + Environment.NewLine + " Error:" + ex.Message);
                        continue;
                    }
                }
                // Commits even when some rooms failed; those failures are only logged, not shown.
                conn.CommitTransaction();

            }
            catch (Exception ex)
            {
                Logger.Log("Cannot update room attributes." + Environment.NewLine + " Error:" + ex.Message);
                SELLARIOMessageBox.ShowError("Update Rooms", ex.Message);
            }
            finally
            {
                conn?.Dispose(true);
            }
        }
    }
}
