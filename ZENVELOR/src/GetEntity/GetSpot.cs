/*
 * Prepares a spot calculation on windows, with light on, a wireframe diagram and no sky. With All
 * and an existing room list, it keeps the first room's last window point and rebuilds the rooms as
 * Spot. That point is then placed on the first window of the first room, a diagram output folder
 * is set, and 1 is returned. Otherwise windows come from the current list or a named group and
 * their count is returned. Failures are logged and give 0.
 */
using System.Collections.Generic;
using System.Linq;

using BridaNex;
using static BridaNex.Helper;

using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetSpot : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.interiorDayLight;
		}
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
                serviceDetails.EnableLight = true;
                serviceDetails.DiagramTypes = new List<Diagram_Type>() {Diagram_Type.Wireframe};
				serviceDetails.SkyDistrib = SkyType.NoSky;
                if (selectMode == SelectionMode.All)
                {
                    if (serviceDetails.Rooms != null)
                    {
                        // Captured before GetRooms replaces the room list.
                        Point3D ptInInterior = serviceDetails.Rooms[0].Windows[serviceDetails.Rooms[0].Windows.Count - 1].CalcPoint;
                        serviceDetails.Rooms = GetRooms(serviceDetails.Rooms, CalculationType.Spot, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, 0);
                        serviceDetails.Rooms[0].Windows[0].CalcPoint = ptInInterior;
                        // For a moved model, the kept point is shifted by the moving offset.
                        if (serviceDetails.IsModelMoved)
							serviceDetails.Rooms[0].Windows[0].CalcPoint.TransferFrom(serviceDetails.MovingOffset);

						// Output folder for the Brirolia diagrams, named after the calculation
						// type.
						serviceDetails.Rooms[0].PropertyType = $"{roomBll.DocumentJobFolder}\\BriroliaDiagrams\\{serviceDetails.Calc_Type}";
						// Reports one entity: the first room, which carries the point.
						return 1;
                    }
                    else
						serviceDetails.Windows = GetWindows(serviceDetails.Windows, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                }
                else if (selectMode == SelectionMode.Grouped)
                    serviceDetails.Windows = GetWindows(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, false, false, 0);
                return serviceDetails.Windows.Count;
            }
            catch (System.Exception e1)
            {
                Logger.Log(e1);
                return 0;
            }
        }
	}
}
