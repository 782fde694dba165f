/*
 * Renames the windows and rooms of one building floor to a prefix followed by a running number,
 * and keeps their labels, register entries and the name parameter list in step. The floor-level
 * methods load the floor's windows and rooms, sort them and pass them to the selection-level
 * methods, which do the renaming. Rooms are numbered in the order of the sorted windows, so a
 * room's number follows the position of the first sorted window it contains. Names not yet in the
 * shared sorted-id lists are appended, and when any were added the parameter list is refreshed and
 * a change event is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.WPFControls.View;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.BusinessLayer.RegisterBlls
{
    public class AcadReNumberBll
    {
        /// <summary>
        /// Used by room relabelling in ReNumberSelectedRooms; window relabelling uses its own local
        /// instance.
        /// </summary>
        private TextBll textBll;
        public AcadReNumberBll()
        {
            textBll = new TextBll();
        }
        /// <summary>
        /// Numbers windows from windowNumber upward in the order given by sorting against the
        /// building face, and returns that sorted list, which the caller can pass to
        /// ReNumberSelectedRooms.
        /// </summary>
        public List<Window> ReNumberSelectedWindows(Face buildFace, List<Window> windows, int windowNumber,
            bool addLabels, WindowBll winBll, IConnectionDal conn)
        {
            // Becomes true when at least one generated name was missing from the shared id list,
            // which decides whether the parameter list is refreshed.
            var addParamId = false;
            var textBll = new TextBll();
            var registerBl = WindowRegisterBll.GetInstance();
            var sortedWindows = winBll.SortWindowsByRectangularPolyline(buildFace, windows);
            // A window label names the window's room when the label settings ask for it, so the rooms
            // are loaded before the windows are relabelled.
            if (addLabels) winBll.SetRoom(new RoomBll(true), sortedWindows, conn, false);

            var prefix = WindowBll.WindowNamePrefix;
            foreach (var window in sortedWindows)
            {
                var newName = $"{prefix}{windowNumber}";
                // The check ignores case, so an existing entry that differs only in letter case is
                // not added a second time.
                if (!winBll.WinIdsSortRef.Contains(newName, StringComparer.OrdinalIgnoreCase))
                {
                    winBll.WinIdsSortRef.Add(newName);
                    addParamId = true;
                }

                // Label changes and register writes happen only for windows whose name actually
                // changes, but the counter still advances for every window: starting at 1 with
                // three windows gives numbers 1, 2 and 3 even if the second already had its name.
                if (window.Name != newName)
                {
                    window.Name = newName;

                    if (addLabels)
                    {
                        textBll.AddWindowLabel(window, false, conn);
                    }
                    else
                    {
                        textBll.DeleteLabel(window, conn);
                    }
                    registerBl.Update(window, conn);
                }
                windowNumber++;
            }

            if (addParamId)
            {
                winBll.UpdateParameterList(ParameterMapName.WindowName, winBll.WinIdsSortRef);
                SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Window, ParameterMapName.WindowName);
            }
            return sortedWindows;
        }
        /// <summary>
        /// Picks out the rooms that contain one of the sorted windows, in window order, then
        /// renames them from roomNumber upward and returns them in that order.
        /// </summary>
        public List<Room> ReNumberSelectedRooms(List<Room> rooms, List<Window> sortedWindows,
            int roomNumber, bool addLabels, RoomBll roomBll, IConnectionDal conn)
        {
            var textBl = new TextBll();
            var registerBl = RoomRegisterBll.GetInstance();
            var newRooms = new List<Room>();
            // This order decides which room comes first when several rooms share the same window.
            roomBll.Sort(rooms);

            foreach (var win in sortedWindows)
            {
                foreach (var room in rooms)
                {
                    var roomFace = room.Face;
                    // A true Tag on the room face marks a room already taken, so each room is
                    // added once, at its first matching window; this method sets the flag and
                    // never clears it.
                    if (roomFace.Tag != null && (bool)roomFace.Tag) continue;
                    if (room.Windows.HasNoElement()) continue;
                    foreach (var roomWin in room.Windows)
                    {
                        // Windows are matched by the handle id of their faces. For example, with
                        // sorted windows A then B, where room R2 holds A and room R1 holds B, the
                        // result is R2 then R1.
                        if (roomWin.Face.Id.HandleId == win.Face.Id.HandleId)
                        {
                            roomFace.Tag = true;
                            newRooms.Add(room);
                            break;
                        }
                    }
                }
            }

            var addParamId = false;
            var prefix = RoomBll.RoomNamePrefix;

            var areChanged = new List<Room>();
            foreach (var room in newRooms)
            {
                var newName = $"{prefix}{roomNumber}";
                if (!roomBll.RoomIdsSortRef.Contains(newName, StringComparer.OrdinalIgnoreCase))
                {
                    roomBll.RoomIdsSortRef.Add(newName);
                    addParamId = true;
                }

                if (room.Name != newName)
                {
                    var id = room.UniqueId;
                    // The room's mesh files are deleted under its unique id before the rename is
                    // written.
                    registerBl.DeleteMeshFiles(id);
                    room.Name = newName;
                    areChanged.Add(room);
                    registerBl.Update(room, conn);
                }
                roomNumber++;
            }

            // Labels are added or removed in one batch, and only for rooms whose name changed.
            if (areChanged.HasElement())
            {
                if (addLabels)
                {
                    textBll.AddRoomRefOnly(areChanged, conn);
                }
                else
                {
                    textBll.DeleteLabels(areChanged, conn);
                }
            }

            if (addParamId)
            {
                roomBll.UpdateParameterList(ParameterMapName.RoomName, roomBll.RoomIdsSortRef);
                SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.Room, ParameterMapName.RoomName);
            }
            return newRooms;
        }

        /// <summary>
        /// Numbers every window on the floor starting at 1, measured against the building face that
        /// lies just below the first sorted window.
        /// </summary>
        public void ReNumberWindowsInFloor(string buildingName, string floorName, List<Face> currentBuildingFaces,
            bool addLabels, IConnectionDal conn)
        {
            var winBll = new WindowBll();
            try
            {
                var windowsInFloor = winBll.GetBy(buildingName, floorName, "-1", conn);
                // Nothing is renamed or logged on a floor without windows.
                if(windowsInFloor.Count == 0) return;

                winBll.Sort(windowsInFloor);
                var windowNumber = 1;

                //find current face
                var faceInCurrentBuilding = currentBuildingFaces[0];
                // The first face is indexed, so the list must hold at least one. The walk keeps
                // the last face whose centre Z is below the first window's centre Z and stops at
                // the first face at or above it: faces at Z 0, 3 and 6 with a window at Z 4 pick
                // the face at 3.
                if (currentBuildingFaces.Count > 1)
                {
                    var winFace = windowsInFloor[0].Face;
                    foreach (var currBuildFace in currentBuildingFaces)
                    {
                        if (currBuildFace.Centre.Z >= winFace.Centre.Z)
                        {
                            break;
                        }
                        faceInCurrentBuilding = currBuildFace;
                    }
                }
                ReNumberSelectedWindows(faceInCurrentBuilding, windowsInFloor, windowNumber, addLabels, winBll, conn);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $"Windows ReNumbering error in floor {floorName}");
                // Only the message is carried into the new exception; the original exception type
                // and stack trace are kept just in the log.
                throw new Exception(ex.Message);
            }

        }
        /// <summary>
        /// Unregisters the rooms on the floor that have no windows, then numbers the remaining
        /// rooms from 1 following the sorted window order.
        /// </summary>
        public void ReNumberRoomsInFloor(string buildingName, string floorName, bool addLabels, IConnectionDal conn)
        {
            var roomBll = new RoomBll(true);
            var winBll = new WindowBll();
            var registerBl = RoomRegisterBll.GetInstance();
            try
            {
                var windowsInFloor = winBll.GetBy(buildingName, floorName, "-1", conn);
                var roomsInFloor = roomBll.GetBy(buildingName, floorName, "-1");
                // Both windows and rooms are needed, because rooms are ordered by the windows they
                // contain.
                if (windowsInFloor.Count == 0 || roomsInFloor.Count == 0) return;

                winBll.Sort(windowsInFloor);
                // Each room's windows are loaded here; both the windowless check below and the
                // matching in ReNumberSelectedRooms depend on them.
                roomBll.GetWindows(roomsInFloor, conn);
                var roomNumber = 1;

                //remove rooms without windows
                for (var i = roomsInFloor.Count - 1; i >= 0; i--)
                {
                    // The walk runs from the end so that RemoveAt does not shift rooms that are
                    // still to be visited.
                    var roomInFloor = roomsInFloor[i];
                    if (roomInFloor.Windows.HasNoElement())
                    {
                        if (registerBl.Delete(roomInFloor, false, true, conn))
                        {
                            // A room is taken out of the list only when it was unregistered; one
                            // that fails stays in the list, but having no windows it never matches
                            // and so is not renumbered.
                            roomsInFloor.RemoveAt(i);
                        }
                        else
                        {
                            Logger.Log(roomInFloor.UniqueId + " could not be unregistered!");
                        }
                    }
                }

                ReNumberSelectedRooms(roomsInFloor, windowsInFloor, roomNumber, addLabels, roomBll, conn);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $"Rooms ReNumbering error in floor {floorName}");
                throw new Exception(ex.Message);
            }
        }
    }
}
