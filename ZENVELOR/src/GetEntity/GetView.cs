/*
 * Prepares a mesh-based room calculation. The perimeter distance comes from the service details'
 * regulation, the output size is 720 by 720, rooms are gathered with that distance and results are
 * cleared. The overrides leave the result buffer untouched and treat every calculation type as
 * mesh-based. When a room is lightened, its perimeter, contour, pre-lit and triangle data are
 * dropped, while the windows' minimum bounding boxes are recomputed.
 */
using BridaNex;
using static BridaNex.Helper;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetView : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.LEED;
		}
		protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
		{

			try
			{
				if (selectMode == SelectionMode.None)
					return 0;
				serviceDetails.GridpointMinDistFromRoomPerimeter = ProjectDetails.Instance.ClimateDaylighting.GetRegulationOffset(serviceDetails.Regulation);
				serviceDetails.UseUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;

				// Width and height are both set to 720.
				serviceDetails.Width = serviceDetails.Height = 720;
				if (selectMode == SelectionMode.All)
					serviceDetails.Rooms = GetRooms(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, serviceDetails.GridpointMinDistFromRoomPerimeter);
				else if (selectMode == SelectionMode.Grouped)
					serviceDetails.Rooms = GetRooms(groupName, serviceDetails.Calc_Type, serviceDetails.MovingOffset, serviceDetails.IsModelMoved, true, serviceDetails.GridpointMinDistFromRoomPerimeter);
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
		/// Empty, so the buffer stays as the caller passed it.
		/// </summary>
		protected override void InitResultBuffer(ref double[] results)
		{
		}
		protected override bool IsMeshBasedResult(CalculationType calc)
		{
			return true;
		}
		protected override void MakeRoomLighter(Room r)
		{
			r.PerimeterGridPoints = null;
			r.ContourFaces = null;
			r.PreLitAreas = null;
			r.TriangleValues = null;
			r.PreContourIds = null;
			// Recomputed after the other data is dropped, so the windows keep minimum bounding
			// boxes.
			winBll.GetMinBoundingBox(r.Windows);
		}
	}
}
