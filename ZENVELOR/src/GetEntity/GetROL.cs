/*
 * Prepares a room calculation with lighting off, a wireframe diagram only and no sky, gathering
 * rooms from the current list or a named group. Before clearing results it sets the writer to keep
 * old results. Its room-lightening hook is overridden with an empty body, so rooms keep all their
 * data.
 */
using System.Collections.Generic;

using BridaNex;
using static BridaNex.Helper;

using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetROL : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.interiorDayLight;
		}
		protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
		{

			try
			{
				serviceDetails.EnableLight = false;
				serviceDetails.DiagramTypes = new List<Diagram_Type>()
					{
						Diagram_Type.Wireframe
					};
				serviceDetails.SkyDistrib = SkyType.NoSky;
				if (selectMode == SelectionMode.None)
					return 0;
				if (selectMode == SelectionMode.All)
					serviceDetails.Rooms = GetRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, 0);
				else if (selectMode == SelectionMode.Grouped)
					serviceDetails.Rooms = GetRooms(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, true, 0);
				// The flag is set before ClearResults so that call sees it. Nothing in this class
				// sets it back.
				WriteResultsInstance.RetainOldResults = true;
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
		/// Empty override, so the room is left exactly as it is.
		/// </summary>
		protected override void MakeRoomLighter(Room r)
		{

			//nothing needs to be reset
		}
	}
}
