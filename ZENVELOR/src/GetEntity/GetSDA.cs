/*
 * Prepares a daylight-compliance calculation over rooms. It requires a weather file and settles a
 * regulation, taking it from the calculation type when the service details carry none. From that
 * regulation it derives the grid-point distance from the room perimeter, then gathers rooms with
 * that distance. Each room is stamped with the climate daylight criteria for the same regulation
 * before earlier results are cleared. Results use a three-slot buffer, and GetSGA inherits all of
 * this.
 */
using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetSDA : GetEntityBase
	{
		/// <summary>
		/// The two compliance types map to fixed BCA regulations. Any other value of the base's
		/// calculationType falls back to the project's climate-daylighting regulation.
		/// </summary>
		public override Regulations GetRegulation()
		{
			if (calculationType == CalculationType.Compliance2_700Lux)
				return Regulations.BcaSpotDaylight;
			else if (calculationType == CalculationType.ComplianceAndGlare)
				return Regulations.BcaAndLeedSpotDaylight;
			else
				return ProjectDetails.Instance.ClimateDaylighting.Regulation;
		}
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                if (selectMode == SelectionMode.None)
                    return 0;

                // Checked after the None test, so an empty selection returns 0 even when no
                // weather file is set.
                if (string.IsNullOrWhiteSpace(ProjectDetails.Instance.WeatherFilePath))
                    throw new System.Exception("No weather data file exists. Please set the location in the Project Settings.");
                Regulations regulation = serviceDetails.Regulation;
                // Only the local copy is filled; serviceDetails.Regulation stays Unknown. Example:
                // Unknown with Compliance1_300Lux gives LEED, and any other calculation type
                // leaves the copy Unknown.
                if (serviceDetails.Regulation == Regulations.Unknown)
                {
                    if (serviceDetails.Calc_Type == CalculationType.Compliance1_300Lux)
                        regulation = Regulations.LEED;
                    else if (serviceDetails.Calc_Type == CalculationType.Compliance2_700Lux)
                        regulation = Regulations.BcaSpotDaylight;
                }
                // This offset is also handed to GetRooms, so the rooms are built using the same
                // perimeter distance.
                serviceDetails.GridpointMinDistFromRoomPerimeter = ProjectDetails.Instance.ClimateDaylighting.GetRegulationOffset(regulation);
                serviceDetails.UseUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;
                if (selectMode == SelectionMode.All)
                    serviceDetails.Rooms = GetRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, serviceDetails.GridpointMinDistFromRoomPerimeter);
                else if (selectMode == SelectionMode.Grouped)
                    serviceDetails.Rooms = GetRooms(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, true, serviceDetails.GridpointMinDistFromRoomPerimeter);

				// Every gathered room gets the criteria for the same resolved regulation.
				foreach (var room in serviceDetails.Rooms)
                {
					roomBll.SetClimateDaylightCriteria(room, serviceDetails.Calc_Type, regulation);
				}
                WriteResultsInstance.ClearResults(serviceDetails);
                return serviceDetails.Rooms.Count;
            }
            catch (System.Exception e1)
            {
                Logger.Log(e1);
                throw e1;
            }
        }
		/// <summary>
		/// Replaces the buffer with three zeroed slots.
		/// </summary>
		protected override void InitResultBuffer(ref double[] results)
		{
			results = new double[3];
		}
		/// <summary>
		/// Only delegates to the base, so it behaves as if not overridden.
		/// </summary>
		protected override void MakeRoomLighter(Room r)
		{
			base.MakeRoomLighter(r);
		}
	}
}
