/*
 * Prepares a window calculation under an overcast sky. Windows come from the current list or a
 * named group. Diagram types are chosen from those windows, earlier results are cleared and the
 * count is returned; failures are logged and give 0. PrepareEntity<T> prepares a supplied window
 * list with the base's calculation type, treating any nonzero offset as a moved model.
 */
using System.Collections.Generic;
using System.Linq;

using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetVSC : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.interiorDayLight;
		}
        protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
        {
            try
            {
				serviceDetails.SkyDistrib = SkyType.Overcast;
                if (selectMode == SelectionMode.None)
                    return 0;

                if (selectMode == SelectionMode.All)
					serviceDetails.Windows = GetWindows(serviceDetails.Windows, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);
                else if (selectMode == SelectionMode.Grouped)
                    serviceDetails.Windows = GetWindows(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, true, false, 0);
				// Diagram types depend on the windows, so they are set only after the windows are
				// gathered.
				serviceDetails.DiagramTypes = GetDiagramTypes(serviceDetails.Windows);
				WriteResultsInstance.ClearResults(serviceDetails);
                return serviceDetails.Windows.Count;
            }
            catch (System.Exception e1)
            {
                Logger.Log(e1);
                return 0;
            }
        }

		public override List<T> PrepareEntity<T>(List<T> compEntities, Point3D offset)
		{
			List<Window> windows = compEntities.Cast<Window>().ToList();
			// Example: an offset of (0,0,0) gives IsModelMoved false, and any other offset gives
			// true.
			windows = GetWindows(windows, calculationType, offset, !offset.Equal(Point3D.Zero));
			if (windows == null)
				return null;
			return windows.Cast<T>().ToList();
		}
	}
}
