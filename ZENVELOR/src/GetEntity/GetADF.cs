/*
 * Prepares rooms and their windows for an ADF calculation and reports how many entities will be
 * processed. Rooms come from the service details or from a named group, and "RG_ALL" is rebuilt
 * from every room first. PrepareADFRooms then marks each window for ADF, recomputes its
 * calculation points, pushes them along the window face normal and, when the model was moved,
 * shifts them back by the offset. After preparation the shared service details get cleared
 * results, an overcast sky and the diagram types for the chosen rooms.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVELOR.GetEntity
{
    public class GetADF : GetEntityBase
    {
        public override Regulations GetRegulation() => Regulations.PDS566;
        /// <summary>
        /// When Selected is chosen and windows are already set, the window count is returned at
        /// once, and rooms, results, sky and diagram types are left as they are.
        /// </summary>
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                if (selectMode == SelectionMode.Selected)
                {
                    if (serviceDetails.Windows == null)
                    {
                        serviceDetails.Rooms = roomBll.Reload(serviceDetails.Rooms, false);
                        PrepareADFRooms(serviceDetails.Rooms, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                    }
                    else
                    {
                        return serviceDetails.Windows.Count;
                    }
                }
                else if (selectMode == SelectionMode.ALL)
                {
                    // "RG_ALL" is rebuilt from every room, as the other calculations' preparation does.
                    if (groupName == "RG_ALL")
                    {
                        uiBase.GroupBll.Delete(groupName);
                        uiBase.GroupBll.Add(groupName, uiBase.RoomBll.GetAll().Select(r => r.Face.Id).ToList());
                    }
                    serviceDetails.Rooms = roomBll.GetBy(groupName, false);
                    PrepareADFRooms(serviceDetails.Rooms, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                }

                // Clearing happens after the rooms are prepared, so results are reset only on the
                // paths that went through preparation.
                WriteResultsInstance.ClearResults(serviceDetails);
                serviceDetails.SkyDistrib = SkyType.Overcast;
                serviceDetails.DiagramTypes = GetDiagramTypes(serviceDetails.Rooms);

                return serviceDetails.Rooms.Count;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw ex;
            }
        }
        public override List<T> PrepareEntity<T>(List<T> compEntities, Point3D offset)
        {
            List<Room> rooms = compEntities.Cast<Room>().ToList();
            rooms = roomBll.Reload(rooms, false);
            // A non-zero offset means the model was moved, so each window is later moved back by
            // the negated offset.
            bool shifted = (offset.Equal(Point3D.Zero) == false);
            PrepareADFRooms(rooms, offset, shifted);
            if (rooms == null)
            {
                return null;
            }

            return rooms.Cast<T>().ToList();
        }

        private void PrepareADFRooms(List<Room> rooms, Point3D offset, bool shifted)
        {
            try
            {
                Action<Room> onRoom = (r) =>
                {
                    foreach (Window w in r.Windows)
                    {
                        w.CalculationType = CalculationType.ADF;

                        // Both split centres are reset so points from an earlier run are not
                        // extended again; they are set anew only when the room uses a split window
                        // calculation.
                        w.UpperCenter = w.BelowCenter = null;
                        w.CalcCalculationPoint();
                        if (r.SplitWindowCalc)
                        {
                            // A split window calculation also switches the room's own calculation
                            // type to Accurate before the lower and upper centres are derived from
                            // the calculation height.
                            r.CalculationType = CalculationType.Accurate;
                            winBll.GetBelowUpperCenter(w, r.CalculationHeight);
                        }

                        double adfOffset = GetADFOffset(r, w);

                        // The main point and any split centres all move the same distance along
                        // the face normal, so they stay aligned.
                        w.CalcPoint.Extent(w.Face.Normal, adfOffset);
                        if (w.BelowCenter != null)
                        {
                            w.BelowCenter.Extent(w.Face.Normal, adfOffset);
                        }
                        if (w.UpperCenter != null)
                        {
                            w.UpperCenter.Extent(w.Face.Normal, adfOffset);
                        }

                        if (shifted)
                        {
                            // For example, an offset of (10, 0, 5) moves the window by (-10, 0,
                            // -5).
                            w.Transfer(-offset.X, -offset.Y, -offset.Z);
                        }
                    }
                };
                PrepareRooms(rooms, onRoom);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A non-zero ADFOffset is returned negated, so 0.2 gives -0.2, moving the points against
        /// the face normal. Zero gives a small 0.001 step along the normal. Subclasses may override
        /// this.
        /// </summary>
        protected virtual double GetADFOffset(Room r, Window w)
        {
            if (w.ADFOffset != 0)
            {
                return -w.ADFOffset;
            }
            else
            {
                return 0.001;
            }
        }
    }
}
