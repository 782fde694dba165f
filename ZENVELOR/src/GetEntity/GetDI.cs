/*
 * Prepares rooms for a climate-based daylight run under IESNA. After the None check it requires a
 * weather file path, then reads the minute step, the grid distance from the perimeter and the
 * uniform-grid flag from ProjectDetails. It builds rooms with GetRooms, sets each room's climate
 * criteria and, for small grid offsets, flags grid points near the room face. It clears earlier
 * results and returns the room count; exceptions are logged and rethrown. It also enlarges the
 * per-point result buffer to seven slots.
 */
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using System;
using DrasaVan.BusinessLayer;

namespace ZENVELOR.GetEntity
{
    /// <summary>
    /// Climate-based daylight preparation under IESNA; it needs a weather file and throws without
    /// one.
    /// </summary>
    class GetDI : GetEntityBase
    {
        public override Regulations GetRegulation() => Regulations.IESNA;
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                if (selectMode == SelectionMode.None)
                {
                    return 0;
                }
                // A path that is empty or only whitespace counts as missing; because this check
                // follows the None check, a None call returns 0 even without a weather file.
                if (string.IsNullOrWhiteSpace(ProjectDetails.Instance.WeatherFilePath))
                {
                    throw new Exception("No weather data file exists. Please set the location in the Project Settings.");
                }
                // The minute step comes from the climate hour setting for the current regulation.
                serviceDetails.ClimateMinuteInterval = ProjectDetails.Instance.ClimateDaylighting.GetClimateHour(serviceDetails.Regulation).MinutesStep;
                serviceDetails.GridpointMinDistFromRoomPerimeter = ProjectDetails.Instance.ClimateDaylighting.GetRegulationOffset(serviceDetails.Regulation);
                serviceDetails.UseUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;
                if (selectMode == SelectionMode.Selected)
                {
                    serviceDetails.Rooms = GetRooms(
                        serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset,
                        serviceDetails.IsModelMoved, serviceDetails.GridpointMinDistFromRoomPerimeter
                    );
                }
                else if (selectMode == SelectionMode.ALL)
                {
                    serviceDetails.Rooms = GetRooms(
                        groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved,
                        true, serviceDetails.GridpointMinDistFromRoomPerimeter
                    );
                }

                foreach (Room item in serviceDetails.Rooms)
                {
                    roomBll.SetClimateDaylightCriteria(item, serviceDetails.Calc_Type, serviceDetails.Regulation);
                    // Wall-proximity flags are set only when the grid may come within 0.5 of the
                    // perimeter; with a larger offset every point already stands at least that far
                    // off.
                    if (serviceDetails.GridpointMinDistFromRoomPerimeter < 0.5 - Entity.Tolerance)
                    {
                        foreach (GridPoint g in item.AreaGridPoints)
                        {
                            // A point within 0.5 of the room face is flagged as close to the wall.
                            g.IsCloseToWall = !(item.Face.IsFurtherThan(g.Point, 0.5));
                        }
                    }
                }

                WriteResultsInstance.ClearResults(serviceDetails);
                return serviceDetails.Rooms.Count;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The ref array is replaced with a new one, so earlier contents are dropped and all seven
        /// slots start at 0.
        /// </summary>
        protected override void InitResultBuffer(ref double[] results)
        {
            // Climate results need seven slots per point.
            results = new double[7];
        }

        /// <summary>
        /// Only calls the base version, so rooms are handled here as in the base class.
        /// </summary>
        protected override void MakeRoomLighter(Room r)
        {
            base.MakeRoomLighter(r);
        }
    }
}
