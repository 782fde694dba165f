/*
 * Adds the CAD-side editing commands of the room view model: renumbering windows and rooms for a
 * whole building, for one floor or for a hand-picked set of windows, copying and pasting
 * room-window links through the clipboard, and rebuilding room-window links from geometry. The
 * commands that write to the model share one sequence. They bring the main window forward, start a
 * transaction on the inherited conn, prompt for selections and check them, hand the work to the
 * business layer, refresh the screen and the name lists, then commit. Every one of them disposes
 * conn in a finally block, so an early return skips the commit but still releases the connection.
 * Per-item failures are mostly logged and counted, while failures outside those loops reach a
 * single catch that logs and reports the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BraneNo.BusinessLayer.RegisterBlls;
using BridaNex;
using ZENVELOR.CommonForms.View;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using StringExtensions = BridaNex.StringExtensions;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace BraneNo.ViewModel
{
    /// <summary>
    /// Subclass of ModifyRoomVM that supplies the CAD behaviour behind the renumber, copy-paste
    /// link and fix link menu entries.
    /// </summary>
    public class ModifyRoomAcadVM : ModifyRoomVM
    {
        /// <summary>
        /// Used only by RenumberAllFloors. The single-floor and partial renumber commands create
        /// their own ModelRgstBll instead.
        /// </summary>
        private AcadReNumberBll renumberBll;

        /// <summary>
        /// One AcadReNumberBll is created per view model and reused for every whole-building
        /// renumber run.
        /// </summary>
        public ModifyRoomAcadVM(ZENVELORBase uiBase) : base(uiBase)
        {
            renumberBll = new AcadReNumberBll();
        }

        /// <summary>
        /// Makes visible the three controls whose commands this class overrides below.
        /// </summary>
        public override void AddToVisibleControls()
        {
            SetControlVisibility("Menu_Renumber");
            SetControlVisibility("Menu_CopyPasteLink");
            SetControlVisibility("Button_FixRoomWindowLink");
        }

        /// <summary>
        /// When a room becomes a stair type it gets the stair working plane height and grid spacing,
        /// as registration gives it. When it stops being a stair type and its ADF working plane
        /// height still equals the stair setting, it gets a fixed working plane height and grid
        /// spacing. A height the user changed by hand is left alone.
        /// </summary>
        protected override void SetUnsetStairWPH(Room room, string oldRoomType)
        {
            // Nothing changes unless the room type actually changed. Example: Bedroom to a stair
            // type takes this branch, while stair to stair or Bedroom to Bedroom skips both
            // branches.
            if (StringExtensions.IsNotSameAs(room.RoomType, oldRoomType) && RegisterSettings.IsAStairRoomType(room.RoomType))
            {
                // Only the ROL entry of WorkingPlaneHeights is written here. Heights stored for
                // other calculation types are left as they were.
                room.WorkingPlaneHeights[Helper.CalculationType.ROL] = RegisterSettings.Instance.StairWorkingPlaneHeight;
                room.GridSpacing = RegisterSettings.Instance.StairGridSpacing;
            }
            else if ((StringExtensions.IsNotSameAs(room.RoomType, oldRoomType) &&
                 RegisterSettings.IsAStairRoomType(oldRoomType)) &&
                (room.WorkingPlaneHeights[Helper.CalculationType.ROL] == RegisterSettings.Instance.StairWorkingPlaneHeight))
            {
                // Fixed values written back on leaving a stair type. As in the stair branch, only
                // the ROL entry and GridSpacing change.
                room.WorkingPlaneHeights[Helper.CalculationType.ROL] = 0.8382;
                room.GridSpacing = 0.3;
            }
        }

        /// <summary>
        /// Renumbers windows and rooms on every floor of the selected building, from the floor
        /// named in its building detail block to the last floor in the sorted floor list.
        /// </summary>
        public override void RenumberAllFloors()
        {
            try
            {
                var registerbll = new ModelRgstBll();
                // Focus moves to the main window before the command-line selection prompts that
                // follow.
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                // The label setting is read once, so every floor in this run uses the same value.
                bool addlabels = RegisterSettings.Instance.AddLabels;
                // The transaction is opened before any prompt. The validation returns below
                // therefore leave without a commit, and finally still disposes conn.
                conn.StartTransaction();
                var layernmame = registerbll.DefaultRegLayer;
                string errorMessage, filter;
                var buildingpoly = uiBase.EntityBll.GetFace2DFromCommand("\nSelect a building polyline", out filter);
                // A null selection fails the first test, so LayerName is never read on null. The
                // layer name is compared case-insensitively.
                if (buildingpoly == null || !buildingpoly.LayerName.Equals(layernmame, StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = "Please select one building polyline. It must be on layer named " + layernmame;
                    MessageBox.Show(errorMessage, "ReNumber", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var buildingDetails = registerbll.GetBuildingDetailBlocks(conn);
                // The result is used by position: element 0 is the building name and element 1 is
                // the starting floor name. Only the name is checked for null here; the floor is
                // checked through GetFloorIndex below.
                var buildingdetail = registerbll.GetBuildingDetailFromBlock(buildingDetails, buildingpoly);
                var buildingname = buildingdetail[0];
                var startfloor = buildingdetail[1];
                if (buildingname == null)
                {
                    errorMessage = "Could not determine the building name.\n Please check a vallid building detail block exists and is on layer named " + layernmame;
                    MessageBox.Show(errorMessage, "ReNumber", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                    //Stop early so that user can fix their dataset to be compatible
                }
                // Builds the set of building faces: the picked polyline plus every sub-polyline
                // whose centre lies within it.
                var allsubpolys = registerbll.GetBuildingSubPolylineFaces(conn);
                var buildindpolys = new List<Face>() { buildingpoly };
                foreach (var subpoly in allsubpolys)
                {
                    if (buildingpoly.IsWithin(subpoly.Centre))
                        buildindpolys.Add(subpoly);
                }
                // Sorted by centre height, lowest first. Example: faces with centre Z of 6, 0 and
                // 3 end up in the order 0, 3, 6.
                buildindpolys = buildindpolys.OrderBy(f => f.Centre.Z).ToList();
                // A result of -1 means the floor was not found, which is handled just below.
                int startIndex = uiBase.RoomBll.GetFloorIndex(startfloor);
                if (startIndex == -1)
                {
                    errorMessage = string.Format("Could not determine the starting floor. {0} must be present on the FloorList.txt file", startfloor);
                    MessageBox.Show(errorMessage, "ReNumber", MessageBoxButton.OK, MessageBoxImage.Error);
                    return; //Stop early so that user can fix their datset
                }
                // The index from RoomBll is used directly as a position in
                // WindowBll.FloorIdsSortRef. Example: with floors [GF, 1F, 2F] and a start floor
                // of 1F, the index is 1, so 1F and 2F are renumbered and GF is left alone.
                for (int i = startIndex; i < uiBase.WindowBll.FloorIdsSortRef.Count; i++)
                {
                    // On each floor the windows are renumbered first, with the building faces
                    // passed in. The rooms are renumbered next, and they do not receive the faces.
                    renumberBll.ReNumberWindowsInFloor(buildingname,
                                                       uiBase.WindowBll.FloorIdsSortRef[i],
                                                       buildindpolys,
                                                       addlabels, conn);
                    renumberBll.ReNumberRoomsInFloor(buildingname,
                                                     uiBase.WindowBll.FloorIdsSortRef[i],
                                                     addlabels, conn);
                }
                // The command line, the status event, the screen and the bound name lists are all
                // updated before the commit. An exception in any of these skips the commit and
                // goes to the catch.
                uiBase.EntityBll.DisplayMessage(string.Format("\nReNumbering of windows and rooms is complete for all Floors in Building: {0} \n", buildingname));
                errorMessage = "ReNumbering of Window and Room is complete.";
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, errorMessage);
                uiBase.EntityBll.RefreshScreen();
                RefreshBindEntityNames();
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                // The message and stack trace are logged together, and only the message is shown
                // to the user.
                Helper.Logger.Log(e.Message + e.StackTrace);
                MessageBox.Show(e.Message, "Re-Numbering Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Like RenumberAllFloors, but renumbers a single floor, taken from a registered window the
        /// user picks instead of from the detail block.
        /// </summary>
        public override void RenumberSingleFloor()
        {
            try
            {
                var registerbll = new ModelRgstBll();
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                bool addlabels = RegisterSettings.Instance.AddLabels;
                conn.StartTransaction();
                var layernmame = registerbll.DefaultRegLayer;
                string errorMessage, filter;
                var buildingpoly = uiBase.EntityBll.GetFace2DFromCommand("\nSelect a building polyline", out filter);
                if (buildingpoly == null || !buildingpoly.LayerName.Equals(layernmame, StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = "Please select one building polyline. It must be on layer named " + layernmame;
                    MessageBox.Show(errorMessage, "ReNumber", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                var buildingDetails = registerbll.GetBuildingDetailBlocks(conn);
                var buildingdetail = registerbll.GetBuildingDetailFromBlock(buildingDetails, buildingpoly);
                var buildingname = buildingdetail[0];
                // The floor name from the detail block is not used to choose the floor. The picked
                // window decides it.
                var wrongfloor = buildingdetail[1];
                if (buildingname == null)
                {
                    errorMessage = "Could not determine the building name.\n Please check a vallid building detail block exists and is on layer named " + layernmame;
                    MessageBox.Show(errorMessage, "ReNumber", MessageBoxButton.OK, MessageBoxImage.Error);
                    return; //Stop early so that user can fix their dataset to be compatible
                }
                var allsubpolys = registerbll.GetBuildingSubPolylineFaces(conn);
                var buildindpolys = new List<Face>() { buildingpoly };
                foreach (var subpoly in allsubpolys)
                {
                    if (buildingpoly.IsWithin(subpoly.Centre))
                        buildindpolys.Add(subpoly);
                }
                buildindpolys = buildindpolys.OrderBy(f => f.Centre.Z).ToList();
                // The second argument is false here, while the partial renumber passes true when
                // it selects several windows.
                var window = uiBase.WindowBll.GetSingleFromCommand("\nSelect one Registered Window in the floor you wish to ReNumber", false);

                // The window must exist and belong to the same building as the picked polyline,
                // otherwise the command stops with a command-line message rather than a message
                // box.
                if (window == null || buildingname.IsNotSameAs(window.BuildingName))
                {
                    uiBase.EntityBll.DisplayMessage("\nYou must select one registered window polyline in the building " + buildingname);
                    return;
                }
                // Windows and then rooms on the picked window's floor are renumbered through
                // ModelRgstBll within this transaction.
                registerbll.ReNumberWindowsInFloor(buildingname,
                                                   window.FloorName,
                                                   buildindpolys,
                                                   addlabels, conn);
                // Reads AddLabels from the settings again instead of using the addlabels value
                // captured above.
                registerbll.ReNumberRoomsInFloor(buildingname,
                                                 window.FloorName,
                                                 RegisterSettings.Instance.AddLabels, conn);
                uiBase.EntityBll.DisplayMessage(string.Format("\nReNumbering of windows and rooms is complete for Building: {0} Floor: {1}\n", buildingname, window.FloorName));
                errorMessage = "ReNumbering of Window and Room is complete.";
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, errorMessage);
                uiBase.EntityBll.RefreshScreen();
                RefreshBindEntityNames();
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message + e.StackTrace);
                MessageBox.Show(e.Message, "Re-Numbering Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Renumbers only the selected windows, starting from a number the user types, and can
        /// optionally renumber the rooms linked to them. It refuses to run when the new names would
        /// clash with windows or rooms that were not selected.
        /// </summary>
        public override void RenumberPartialFloor()
        {
            try
            {
                var registerbll = new ModelRgstBll();
                Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                bool addlabels = RegisterSettings.Instance.AddLabels;
                conn.StartTransaction();
                string errorMessage;
                // The out value receives the selection filter text. The variable is only reused as
                // a name holder here.
                var referencePoly = uiBase.EntityBll.GetFace2DFromCommand("\nSelect a reference polyline", out errorMessage);
                if (referencePoly == null)
                {
                    MessageBox.Show("Please select a valid 2d polyline", "ReNumber", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                uiBase.EntityBll.DisplayMessage("\n Reference polyline selected.\n");
                var toReNumberWins = uiBase.WindowBll.GetFromCommand("\nSelect the windows to be ReNumbered", true);
                if (toReNumberWins.HasNoElement())
                {
                    MessageBox.Show("Please select registered windows", "ReNumber", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // int.Parse throws FormatException on text that is not a number. That exception
                // reaches the catch below and is shown as a Re-Numbering Error.
                var startIndex = int.Parse(uiBase.EntityBll.GetUserOptions(string.Format("\nEnter the starting index for window name. e.g. 1 for W1")));
                // The building and floor of the first selected window set the scope of the clash
                // check for the whole selection.
                var floorname = toReNumberWins[0].FloorName;
                var buildingname = toReNumberWins[0].BuildingName;

                var existing = string.Empty;

                var prefix = WindowBll.WindowNamePrefix;
                // Checks each name the selection will take. Example: with a start of 5 and 3
                // windows, it looks up the prefix followed by 5, 6 and 7. A window that already
                // has one of those names counts as a clash unless it is part of the selection
                // itself.
                for (int i = startIndex; i < startIndex + toReNumberWins.Count; i++)
                {
                    var win = uiBase.WindowBll.GetSingleBy(buildingname, floorname, prefix + i.ToString());
                    if (win != null && !toReNumberWins.Any(w => w.UniqueId.Equals(win.UniqueId, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Clashing windows are gathered by UniqueId into one space-separated list
                        // for the message.
                        existing = string.Format("{0} {1}", existing, win.UniqueId);
                    }
                }
                if (existing != string.Empty)
                {
                    // On a clash nothing is renumbered. The message asks the user to renumber
                    // higher numbers first so that the lower names are freed.
                    MessageBox.Show(
                        string.Format(
                            "Renumbering will create duplicate windows.({0})\n Renumber windows with higher numbers first.\n e.g. Renumber windows W40 to W59 then W20 to W39 then W1 to W19",
                            existing));
                    return;
                }


                // Returns the renumbered windows, which are then used to find the rooms linked to
                // them.
                var allWin = registerbll.ReNumberSelectedWindows(referencePoly,
                                                                 toReNumberWins, startIndex,
                                                                 addlabels, uiBase.WindowBll, conn);
                var allroom = uiBase.WindowBll.GetAllRooms(allWin);
                // The room prompt appears only when the renumbered windows have linked rooms.
                if (allroom.HasElement() && uiBase.EntityBll.GetUserOptions(string.Format("\nDo you wish to re number the rooms linked with the renumbered windows?"), new[] { "Yes", "No" }).StartsWith("y"))
                {
                    var index = int.Parse(uiBase.EntityBll.GetUserOptions(string.Format("\nEnter the starting index for room name. e.g. 1 for R1")));
                    existing = string.Empty;
                    var roomprefix = RoomBll.RoomNamePrefix;
                    // Uses the same clash rule as the window loop, with the room prefix, the typed
                    // room index and the count of linked rooms.
                    for (int i = index; i < index + allroom.Count; i++)
                    {
                        var room = uiBase.RoomBll.GetSingleBy(buildingname, floorname, roomprefix + i.ToString());
                        if (room != null && !allroom.Any(r => r.UniqueId.Equals(room.UniqueId, StringComparison.OrdinalIgnoreCase)))
                        {
                            existing = string.Format("{0} {1}", existing, room.UniqueId);
                        }
                    }
                    if (existing != string.Empty)
                    {
                        // Unlike the window clash, a room clash throws. The catch below shows it,
                        // and the commit is skipped even though the windows were renumbered
                        // earlier in this transaction.
                        throw new Exception(string.Format("Renumbering will create duplicate rooms.({0})\n Renumber windows & rooms with higher numbers first.\n e.g. Renumber rooms R40 to R59 then R20 to R39 then R1 to R19", existing));
                    }
                    registerbll.ReNumberSelectedRooms(allroom, allWin, index, 
                        addlabels, uiBase.RoomBll, conn);
                }
                uiBase.EntityBll.RefreshScreen();
                RefreshBindEntityNames();
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message + e.StackTrace);
                MessageBox.Show(e.Message, "Re-Numbering Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Raises the two name-change events so that lists bound to room names and window names
        /// reload after a renumber. With no subscribers the null-conditional calls do nothing.
        /// </summary>
        private void RefreshBindEntityNames()
        {
            RoomNamesChanged?.Invoke(Helper.EntityType.Room, Helper.ParameterMapName.Ref);
            SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.All, Helper.ParameterMapName.WindowName);
        }

        /// <summary>
        /// Puts the selected rooms, wrapped in a ServiceDetails object, on the clipboard for
        /// PasteRoomWindowLink to read back.
        /// </summary>
        public override void CopyRoomWindowLink()
        {
            try
            {
                // Uses its own RoomBll and EntityBll instances instead of those on uiBase, and
                // starts no transaction.
                var roombll = new RoomBll(true);
                var entityBll = new EntityBll(true);
                Helper.SetFocus(entityBll.MainWindowHandlePtr);
                var rooms = roombll.GetFromCommand("Select rooms", false, false);
                if (rooms == null) return;
                // The rooms go through GetWindows before they are wrapped. The paste reads each
                // copied room's Windows to rebuild the links.
                roombll.GetWindows(rooms);
                var sql = new ServiceDetails() { Rooms = rooms };

                // Stored under the custom clipboard format "ServiceDetails", the same name the
                // paste reads from.
                Clipboard.SetData("ServiceDetails", sql);
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, string.Format("Room-Window link copied for {0} rooms", rooms.Count));
            }
            catch (Exception e)
            {
                // Failures are only logged. The user sees no message, and the status text is not
                // updated.
                Helper.Logger.Log(e.Message);
            }
        }

        /// <summary>
        /// Relinks pasted rooms to pasted windows by matching UniqueIds against the copied rooms on
        /// the clipboard. It then clears their old results and nearby labels, and saves them. Each
        /// room succeeds or fails on its own.
        /// </summary>
        public override void PasteRoomWindowLink()
        {
            // The as-cast yields null when the clipboard holds nothing under that format or holds
            // an object of another type.
            var servicedetail = Clipboard.GetData("ServiceDetails") as ServiceDetails;
            if (servicedetail == null || servicedetail.Rooms.HasNoElement())
            {
                MessageBox.Show("No room-window link has been copied.");
                return;
            }
            var roombll = new RoomBll(true);
            var windowbll = new WindowBll();
            var entityBll = new EntityBll(true);
            var windowregbll = WindowRegisterBll.GetInstance();
            var roomregbll = RoomRegisterBll.GetInstance();
            Helper.SetFocus(entityBll.MainWindowHandlePtr);
            // One selection supplies both the rooms and the windows, which are separated by the
            // two GetBy calls that follow.
            var ids =
                    entityBll.GetEntitiesFromCommand("select pasted rooms and windows", FilterType.RoomWin, null);
            var rooms = roombll.GetBy(ids, true, false);
            if (rooms.HasNoElement())
            {
                MessageBox.Show("No room is selected.");
                return;
            }
            var windows = windowbll.GetBy(ids, false);
            if (windows.HasNoElement())
            {
                MessageBox.Show("No window is selected.");
                return;
            }

            // Collects the building names of relinked rooms, ignoring case, so that buildings not
            // yet known can be added to the building list afterwards.
            var buildings = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var success = true;
            var badroms = 0;
            try
            {
                var textbll = new TextBll();
                conn.StartTransaction();
                // Each room has its own try. A failure in one room is logged, counted in badroms
                // and sets success to false, and the loop carries on with the next room.
                foreach (var pastedRoom in rooms)
                {
                    Room copiedRoom = null;
                    try
                    {
                        // The pasted room must match exactly one copied room by UniqueId. Zero
                        // matches or more than one match both throw into the per-room catch.
                        var list = servicedetail.Rooms.Where(room => room.IsUniqueIdSameAs(pastedRoom.UniqueId)).ToList();
                        var message = string.Empty;
                        if (list.HasNoElement())
                        {
                            message = string.Format("There are no room with {0} id among the copied rooms",
                                                    pastedRoom.UniqueId);
                        }
                        else if (list.Count > 1)
                        {
                            message = string.Format("There are more than one room with {0} id among the copied rooms",
                                                    pastedRoom.UniqueId);
                        }
                        else
                        {
                            copiedRoom = list[0];
                        }
                        if (message != string.Empty) throw new Exception(message);

                        if (copiedRoom == null)
                            message = string.Format("Cannot find room-window link for room {0}:",
                                                    pastedRoom.UniqueId);
                        else if (copiedRoom.Windows.HasNoElement())
                            message = string.Format("No window has been serialized for room {0}:", copiedRoom.UniqueId);
                        if (message != string.Empty) throw new Exception(message);
                        // The building is recorded only after the copied room and its windows have
                        // passed the checks.
                        buildings.Add(pastedRoom.BuildingName);

                        // The room's existing window links are emptied so the link is rebuilt only
                        // from the copied room's windows.
                        pastedRoom.WinIds.Clear();
                        pastedRoom.Windows.Clear();
                        var badwinscount = 0;
                        foreach (var copiedWin in copiedRoom.Windows)
                        {
                            message = string.Empty;
                            Window win = null;
                            // Each copied window must match exactly one of the selected windows. A
                            // failing window is logged, counted, and skipped without failing the
                            // room outright.
                            var wins = windows.Where(w => w.IsUniqueIdSameAs(copiedWin.UniqueId)).ToList();
                            if (wins.HasNoElement())
                                message = string.Format("There are no window with {0} id among the copied rooms-windows",
                                                        copiedWin.UniqueId);
                            else if (wins.Count > 1)
                                message = string.Format("There are more than one window with {0} id among the copied rooms-windows",
                                                        copiedWin.UniqueId);
                            else
                            {
                                win = wins[0];
                                if (win == null)
                                    message = string.Format("Cannot find window reference {0} in the model for room {1}",
                                                            copiedWin.UniqueId, copiedRoom.UniqueId);
                            }

                            if (message != string.Empty)
                            {
                                Helper.Logger.Log(message);
                                success = false;
                                badwinscount++;
                                continue;
                            }

                            // The link is set in both directions: the window receives the room's
                            // face id, and the room receives the window's face id and the window
                            // object.
                            win.RoomId = pastedRoom.Face.Id;
                            pastedRoom.WinIds.Add(win.Face.Id);
                            pastedRoom.Windows.Add(win);
                            // Clearing the results has its own try, so a failure here is logged
                            // and the relink still continues.
                            try
                            {
                                windowbll.ClearResult(win);
                            }
                            catch (Exception e)
                            {
                                Helper.Logger.Log(e);
                            }
                            // Solid and calculation point ids are cleared before Update persists
                            // the window.
                            win.SolidId.Clear();
                            win.CalcPointId.Clear();
                            windowregbll.Update(win, conn);
                            try
                            {
                                textbll.ClearEntityTexts(win, conn);
                                var labelIds = new List<ID>();
                                // Label texts are gathered from three layers named from the
                                // window's building and floor: Window_Label, VSC_Label and
                                // APSH_Label.
                                var winlabeltextids = entityBll.GetEntitiesByLayer(string.Format("{0}_{1}_Window_Label", win.BuildingName, win.FloorName), conn);
                                var vscIds = entityBll.GetEntitiesByLayer(string.Format("{0}_{1}_VSC_Label", win.BuildingName, win.FloorName), conn);
                                var apshIds = entityBll.GetEntitiesByLayer(string.Format("{0}_{1}_APSH_Label", win.BuildingName, win.FloorName), conn);
                                if (winlabeltextids.HasElement()) labelIds.AddRange(winlabeltextids);
                                if (vscIds.HasElement()) labelIds.AddRange(vscIds);
                                if (apshIds.HasElement()) labelIds.AddRange(apshIds);

                                foreach (var id in labelIds)
                                {
                                    var text = textbll.GetBy(id, conn);
                                    if (text == null) continue;
                                    var line = new Line(text.Location, win.Face.Centre);
                                    // Deletes a label whose 2D distance to the window centre is
                                    // under 1. Example: a text 0.6 from the centre is deleted,
                                    // while one 1.2 away is kept.
                                    if (line.Length2D < 1)
                                    {
                                        textbll.DeleteText(text, conn);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Helper.Logger.Log(e);
                            }
                        }
                        // A room with any failed window counts once as bad, however many of its
                        // windows failed.
                        if (badwinscount > 0) badroms++;
                        try
                        {
                            roombll.ClearResult(pastedRoom);
                        }
                        catch (Exception e)
                        {
                            Helper.Logger.Log(e);
                        }
                        // Persists the rebuilt room. This call has no inner try, so a failure here
                        // goes to the per-room catch.
                        roomregbll.Update(pastedRoom, conn);
                        try
                        {
                            textbll.ClearEntityTexts(pastedRoom, conn);
                            var roomLabelIds = entityBll.GetEntitiesByLayer(string.Format("{0}_{1}_Room_Label", pastedRoom.BuildingName, pastedRoom.FloorName), conn);
                            if (roomLabelIds.HasElement())
                            {
                                // The room face is closed and made clockwise before it is used in
                                // the IsWithin tests on label positions.
                                pastedRoom.Face.JoinEnds();
                                pastedRoom.Face.MakeClockWise();
                                foreach (var id in roomLabelIds)
                                {
                                    var text = textbll.GetBy(id, conn);
                                    if (text == null) continue;
                                    // Only room labels that lie inside this room's face are
                                    // deleted. Labels of other rooms on the same layer stay.
                                    if (pastedRoom.Face.IsWithin(text.Location)) textbll.DeleteText(text, conn);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Helper.Logger.Log(e);
                        }
                    }
                    catch (Exception e)
                    {
                        Helper.Logger.Log(e.Message);
                        success = false;
                        badroms++;
                    }
                }
                // Removes the buildings already in the sorted list. Any that remain are appended,
                // and the building parameter list and its event are refreshed.
                buildings.ExceptWith(uiBase.EntityBll.BuildingIdsSortRef);
                if (buildings.HasElement())
                {
                    foreach (var building in buildings)
                    {
                        uiBase.EntityBll.BuildingIdsSortRef.Add(building);
                    }
                    uiBase.EntityBll.UpdateParameterList(Helper.ParameterMapName.BuildingName,
                        uiBase.EntityBll.BuildingIdsSortRef);
                    SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.Room,
                        Helper.ParameterMapName.BuildingName);
                }

                // The commit happens even when some rooms failed, because their errors were caught
                // inside the loop.
                conn.CommitTransaction();
            }
            catch (Exception e)
            {
                // Reached only by failures outside the per-room try, such as starting the
                // transaction. The commit is skipped.
                MessageBox.Show(e.Message);
                Helper.Logger.Log(e.Message);
                success = false;
            }
            finally
            {
                conn?.Dispose();
            }
            // Example: with 10 pasted rooms and 2 bad ones, the message reads "8 out of 10 rooms
            // links updated".
            var resultMessage = success ? string.Format("{0} rooms links updated. No error.\nIf the rooms are not copied to original coordinates, Update the rooms now to change the calculation points", rooms.Count) :
                string.Format("{0} out of {1} rooms links updated. Please refer to the log file for more info.",
                              rooms.Count - badroms, rooms.Count);
            Helper.Logger.Log(resultMessage);
            MessageBox.Show(resultMessage, "Copy-Paste Window Link");
        }

        /// <summary>
        /// Rebuilds the window links of the rooms chosen in the list by looking for nearby
        /// registered windows on each room's floor. For rooms copied from another model, it first
        /// clears their calculation results and labels.
        /// </summary>
        public override void FixRoomWindowLink(List<Room> selectedRooms)
        {
            // Focus is set before the try, so a failure here is not caught by this method.
            Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
            try
            {
                // A null list throws at Count inside the try and ends up as a command-line error
                // message.
                var len = selectedRooms.Count;
                if (len == 0)
                {
                    MessageBox.Show("Please select rooms from the list first.");
                    return;
                }
                // The answer decides whether the clearing block below runs for every room.
                var useReferenceLink = SELLARIOMessageBox.ShowYesNo("Copied Rooms?", "Were the rooms/windows copied from another model?");
                var textbll = new TextBll();
                RoomRegisterBll regbll = RoomRegisterBll.GetInstance();
                // Unlike the renumber commands, the transaction starts only after the empty check
                // and the prompt.
                conn.StartTransaction();
                var success = 0;
                foreach (var room in selectedRooms)
                {
                    // A null room is skipped without being counted, so it lowers the fixed count
                    // in the final message.
                    if (room != null)
                    {
                        room.Face.JoinEnds();
                        room.Face.MakeClockWise();
                        try
                        {
                            // Fetches the windows on the room's building and floor. When there are
                            // none, the room is logged and skipped.
                            var wNs = uiBase.WindowBll.GetBy(room.BuildingName, room.FloorName, "-1", conn);
                            if (wNs.Count == 0)
                            {
                                Helper.Logger.Log("\nNo registered windows found on " + room.BuildingName + "_" + room.FloorName + " for " + room.Name + ".");
                                continue;
                            }
                            // Window candidates are found with the detection tolerance from the
                            // settings. The result is sorted only when there is more than one.
                            var wins = regbll.FindPossibleWindows(room, wNs,
                                RegisterSettings.Instance.WindowDetectionTolerance);
                            if (wins.Count > 1)
                            {
                                uiBase.WindowBll.Sort(wins);
                            }
                            // The found windows replace the room's previous window list.
                            room.Windows = wins;
                            if (useReferenceLink)
                            {
                                //Clear calculation results for room & windows
                                try
                                {
                                    uiBase.RoomBll.ClearResult(room);
                                    textbll.ClearEntityTexts(room, conn);
                                    var ids = uiBase.EntityBll.GetEntitiesByLayer(string.Format("{0}_{1}_Room_Label", room.BuildingName, room.FloorName), conn);
                                    if (ids.HasElement())
                                    {
                                        foreach (var id in ids)
                                        {
                                            var text = textbll.GetBy(id, conn);
                                            if (text == null) continue;
                                            if (room.Face.IsWithin(text.Location)) textbll.DeleteText(text, conn);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                foreach (var window in room.Windows)
                                {
                                    try
                                    {
                                        uiBase.WindowBll.ClearResult(window);
                                        textbll.ClearEntityTexts(window, conn);
                                        window.SolidId.Clear();
                                        window.CalcPointId.Clear();
                                        var labelIds = new List<ID>();
                                        var winlabeltextids = uiBase.EntityBll.GetEntitiesByLayer(string.Format("{0}_{1}_Window_Label", window.BuildingName, window.FloorName), conn);
                                        var vscIds = uiBase.EntityBll.GetEntitiesByLayer(string.Format("{0}_{1}_VSC_Label", window.BuildingName, window.FloorName), conn);
                                        var apshIds = uiBase.EntityBll.GetEntitiesByLayer(string.Format("{0}_{1}_APSH_Label", window.BuildingName, window.FloorName), conn);
                                        if (winlabeltextids.HasElement()) labelIds.AddRange(winlabeltextids);
                                        if (vscIds.HasElement()) labelIds.AddRange(vscIds);
                                        if (apshIds.HasElement()) labelIds.AddRange(apshIds);

                                        foreach (var id in labelIds)
                                        {
                                            var text = textbll.GetBy(id, conn);
                                            if (text == null) continue;
                                            // Same rule as in the paste: a label less than 1 away
                                            // in 2D from the window centre is deleted.
                                            var line = new Line(text.Location, window.Face.Centre);
                                            if (line.Length2D < 1)
                                            {
                                                textbll.DeleteText(text, conn);
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            // Runs for every room, copied or not, just before regbll.Update saves
                            // the room.
                            foreach (var window in room.Windows)
                            {
                                window.RoomId = null;
                            }
                            // The translation point is worked out from the first vertex of the
                            // room face, after that face was closed and made clockwise above.
                            regbll.Update(room, room.UniqueId, uiBase.GetTranslationPoint(room.Face.Vertecies[0]), RegisterSettings.Instance.AddLabels, RegisterSettings.Instance.AutoUpdateWindowsFloorName, conn);
                            // Counts only rooms whose update finished. A room that threw is logged
                            // in the catch below and is not counted.
                            success++;
                        }
                        catch (Exception e)
                        {
                            Helper.Logger.Log("\nError occurred when finding windows for " + room.UniqueId + ".\n" + e.Message);
                        }
                    }
                }
                // Example: if 4 of 5 rooms are fixed, the warning icon is shown and the log hint
                // is added to the message. If all 5 are fixed, no icon is shown.
                MessageBoxImage messageicon = MessageBoxImage.None;
                string message = string.Format("Room window link for {0} out of {1} is fixed.", success, len);
                if (success < len)
                {
                    messageicon = MessageBoxImage.Warning;
                    message += " Please check log file for details.";
                }
                // The commit comes before the message box and happens even if some rooms failed.
                conn.CommitTransaction();
                MessageBox.Show(message, "Room window link", MessageBoxButton.OK, messageicon);
            }
            catch (Exception e)
            {
                // Outer failures are reported on the command line instead of in a message box, and
                // the commit is skipped.
                uiBase.EntityBll.DisplayMessage("\nError occurred.\n" + e.Message);
            }
            finally
            {
                conn.Dispose();
            }
        }
    }
}
