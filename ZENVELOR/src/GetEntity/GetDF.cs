/*
 * Prepares rooms for a daylight factor run. It takes the sky type, the grid distance from the room
 * perimeter and the uniform-grid flag from ProjectDetails, then builds the rooms with GetRooms for
 * a selection or a group. After that it adds per-room setup that depends on
 * serviceDetails.Regulation: climate criteria plus a weather-file median for the two EN17037
 * variants, climate criteria alone for BREEAM, and the project target for rights of light. It
 * clears earlier results last, returns the room count, and logs and rethrows any exception.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace ZENVELOR.GetEntity
{
    /// <summary>
    /// Daylight factor preparation; the regulation falls back to IESNA unless LPILA or
    /// Section5_4Preveiw is set.
    /// </summary>
    class GetDF : GetEntityBase
    {
        public override Regulations GetRegulation()
        {
            var reg = ProjectDetails.Instance.ClimateDaylighting.Regulation;
            return (reg == Regulations.LPILA || reg == Regulations.Section5_4Preveiw) ? reg : Regulations.IESNA;
        }
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                // These values are written before the None check, so a None call still updates the
                // sky, the distance and the flag.
                serviceDetails.SkyDistrib = ProjectDetails.Instance.DaylightFactorSkyType;
                // The perimeter distance must be set before GetRooms, which builds the grid points
                // with it.
                serviceDetails.GridpointMinDistFromRoomPerimeter = ProjectDetails.Instance.ClimateDaylighting.GetRegulationOffset(serviceDetails.Regulation);
                serviceDetails.UseUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;
                if (selectMode == SelectionMode.None)
                {
                    return 0;
                }

                if (selectMode == SelectionMode.Selected)
                {
                    // A selection is rebuilt from the supplied rooms with the perimeter distance
                    // just set.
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

                // Both EN17037 variants share this setup and differ only in the result slot used
                // for the median.
                if (serviceDetails.Regulation == Regulations.EN17037 || serviceDetails.Regulation == Regulations.BS_EN17037)
                {
                    foreach (Room item in serviceDetails.Rooms)
                    {
                        roomBll.SetClimateDaylightCriteria(item, serviceDetails.Calc_Type, serviceDetails.Regulation);
                    }
                    var epwImporter = new EpwImporter();
                    // The slot index into the result buffer depends on the regulation: 4 for
                    // EN17037, 2 otherwise.
                    int privateViewIndex = serviceDetails.Regulation == Regulations.EN17037 ? 4 : 2;
                    // The median is computed once from the weather file and shared by every room.
                    var median = epwImporter.CalcMedianDiffuseHorizontalIlluminance(ProjectDetails.Instance.WeatherFilePath);
                    foreach (Room item in serviceDetails.Rooms)
                    {
                        // The result entry is looked up first by regulation and then by
                        // calculation type, so criteria for that pair must already be in place;
                        // SetClimateDaylightCriteria runs just above.
                        item.ClimateCalcFactors[serviceDetails.Regulation][serviceDetails.Calc_Type].Result[privateViewIndex] = median;
                    }
                }
                else if (serviceDetails.Regulation == Regulations.BREEAM)
                {
                    foreach (Room item in serviceDetails.Rooms)
                    {
                        // BREEAM sets climate criteria only and writes no median.
                        roomBll.SetClimateDaylightCriteria(item, serviceDetails.Calc_Type, serviceDetails.Regulation);
                    }
                }
                else if (serviceDetails.Regulation == Regulations.RightsOfLight)
                {
                    foreach (Room item in serviceDetails.Rooms)
                    {
                        // Rights of light stores the project target directly instead of applying
                        // climate criteria.
                        item.LitAreas[serviceDetails.Calc_Type].Result[2] = ProjectDetails.Instance.ROLDFTarget;
                    }
                }

                // Results are cleared after the regulation-specific values are written, and the
                // count is that of the list GetRooms returned.
                WriteResultsInstance.ClearResults(serviceDetails);
                return serviceDetails.Rooms.Count;
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                // Unlike the sunlight and amenity preparation, the exception is rethrown after
                // logging.
                throw ex;
            }
        }
    }
}
