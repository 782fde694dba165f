/*
 * Prepares sunlight input under PDS566, choosing per call between room-level and window-level
 * preparation from ReportSettings.Instance.CalcRoomSunlights. The override PrepareEntity fills
 * either serviceDetails.Rooms or serviceDetails.Windows, clears earlier results, then sets the
 * diagram types and returns the size of whichever list it prepared. Any exception inside it is
 * logged and turns into a return of 0 instead of propagating. PrepareAPSHRooms sets each window's
 * calculation type and calculation point, applies the window's own offset and, for a moved model,
 * shifts the window back by the moving offset. The generic PrepareEntity works only on windows and
 * goes through GetWindows.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVELOR.GetEntity
{
    /// <summary>
    /// Prepares sunlight (APSH) data, either per room or per window depending on the report
    /// setting.
    /// </summary>
    class GetAPSH : GetEntityBase
    {
        public override Regulations GetRegulation() => Regulations.PDS566;
        /// <summary>
        /// Returns the number of prepared rooms or windows, or 0 for None or on any failure.
        /// </summary>
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                // The sky is set before the None check, so even a call that returns 0 leaves
                // SkyDistrib as overcast.
                serviceDetails.SkyDistrib = SkyType.Overcast;

                // None returns before any preparation or result clearing, so earlier results stay
                // in place.
                if (selectMode == SelectionMode.None)
                {
                    return 0;
                }

                // The setting is read once, so the count and the diagram types below follow the
                // same branch as the preparation.
                bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
                if (selectMode == SelectionMode.Selected)
                {
                    if (calcRoomSunlights)
                    {
                        serviceDetails.Rooms = roomBll.Reload(serviceDetails.Rooms, false);
                        PrepareAPSHRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                    }
                    else
                    {
                        // Window mode rebuilds the supplied window list through GetWindows and
                        // stores the returned list in place of the old one.
                        serviceDetails.Windows = GetWindows(
                            serviceDetails.Windows,
                            serviceDetails.Calc_Type,
                            serviceDetails.MovingOffset,
                            serviceDetails.IsModelMoved
                        );
                    }
                }
                else if (selectMode == SelectionMode.ALL)
                {
                    if (calcRoomSunlights)
                    {
                        // If groupName lacks the "RG_" prefix, serviceDetails.Rooms is left as it
                        // came in and still prepared.
                        if (groupName.StartsWith("RG_"))
                        {
                            List<Room> rooms;
                            if (groupName == "RG_ALL")
                            {
                                // "RG_ALL" is rebuilt from every room so that the group stays in
                                // sync with the model.
                                uiBase.GroupBll.Delete(groupName);

                                // For "RG_ALL" the rooms come from uiBase.RoomBll.GetAll and are
                                // used as returned, while other groups are loaded through
                                // roomBll.GetBy.
                                rooms = uiBase.RoomBll.GetAll();
                                List<ID> allIDs = rooms.Select(r => r.Face.Id).ToList();
                                uiBase.GroupBll.Add(groupName, allIDs);
                            }
                            else
                            {
                                rooms = roomBll.GetBy(groupName, false);
                            }
                            serviceDetails.Rooms = rooms;
                        }
                        // PrepareAPSHRooms returns at once on a null list; reading Rooms.Count
                        // further down would then throw, and the catch turns that into 0.
                        PrepareAPSHRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                    }
                    else
                    {
                        // Window mode resolves the group's windows through the group-name overload
                        // of GetWindows.
                        serviceDetails.Windows = GetWindows(
                            groupName,
                            serviceDetails.Calc_Type,
                            serviceDetails.MovingOffset,
                            serviceDetails.IsModelMoved,
                            true,
                            false,
                            0
                        );
                    }
                }
                // Results are cleared only after preparation, so they are cleared for the
                // refreshed list.
                WriteResultsInstance.ClearResults(serviceDetails);

                if (calcRoomSunlights)
                {
                    serviceDetails.DiagramTypes = GetDiagramTypes(serviceDetails.Rooms);
                    return serviceDetails.Rooms.Count;
                }
                else
                {
                    serviceDetails.DiagramTypes = GetDiagramTypes(serviceDetails.Windows);
                    return serviceDetails.Windows.Count;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // The exception is swallowed here, so callers see 0 both for an empty selection
                // and for a failure.
                return 0;
            }
        }
        private void PrepareAPSHRooms(List<Room> rooms, CalculationType calcType, Point3D offset, bool shifted)
        {
            // A null list is left alone, with no exception and no preparation.
            if (rooms == null)
            {
                return;
            }
            try
            {
                Action<Room> onRoom = (r) =>
                {
                    foreach (Window w in r.Windows)
                    {
                        // This uses the instance calculationType field, not the calcType
                        // parameter.
                        w.CalculationType = calculationType;
                        w.CalcCalculationPoint();
                        // The offset is applied before the shift, so both act on the same
                        // coordinates.
                        w.ApplyOffsetToCalcPoint();

                        if (shifted)
                        {
                            w.Transfer(-offset.X, -offset.Y, -offset.Z);
                        }
                    }
                };
                PrepareRooms(rooms, onRoom);
            }
            catch (Exception ex)
            {
                // Rethrown without logging; the calling PrepareEntity logs it and returns 0.
                throw ex;
            }
        }

        public override List<T> PrepareEntity<T>(List<T> compEntities, Point3D offset)
        {

            List<Window> windows = compEntities.Cast<Window>().ToList();
            // The shift flag comes from the offset: (0,0,0) means no shift, while any other value,
            // such as (5,0,0), moves each window by (-5,0,0).
            windows = GetWindows(windows, calculationType, offset, !offset.Equal(Point3D.Zero));
            // A null from GetWindows is passed on as null rather than as an empty list.
            if (windows == null)
            {
                return null;
            }

            return windows.Cast<T>().ToList();
        }
    }
}
