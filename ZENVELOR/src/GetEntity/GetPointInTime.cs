/*
 * Prepares a point-in-time calculation over rooms. It copies the sky type, local time, location
 * and uniform-grid setting from the project settings into the service details. It then fills the
 * room list from the current rooms or a named group, clears earlier results and returns the room
 * count. The settings are copied before the None check, so they are set even when nothing is
 * selected.
 */
using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetPointInTime : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.Unknown;
		}
		protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
		{

			try
			{
				serviceDetails.SkyDistrib = ProjectDetails.Instance.PointinTimeSkyType;
				serviceDetails.LocalTime = ProjectDetails.Instance.LocalDateTime;
				serviceDetails.LocationInfo = ProjectDetails.Instance.WeatherInfo.LocationInfo;
				// Zero perimeter offset; the same 0 is passed to both GetRooms calls below.
				serviceDetails.GridpointMinDistFromRoomPerimeter = 0;
				serviceDetails.UseUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;
				if (selectMode == SelectionMode.None)
					return 0;
				if (selectMode == SelectionMode.All)
					serviceDetails.Rooms = GetRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, 0);
				else if (selectMode == SelectionMode.Grouped)
					serviceDetails.Rooms = GetRooms(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, true, 0);
				WriteResultsInstance.ClearResults(serviceDetails);
				return serviceDetails.Rooms.Count;
			}
			catch (System.Exception e1)
			{
				Logger.Log(e1);
				// Logs the failure and rethrows it, so the caller still sees it.
				throw e1;
			}
		}
	}
}
