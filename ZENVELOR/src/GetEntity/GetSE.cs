/*
 * Prepares a Sperring calculation driven by the windows of rooms. Rooms are reloaded, or taken
 * from a group, with "RG_ALL" first rebuilt from every room's face. Their windows are loaded, and
 * rooms without windows are dropped. Each remaining window then gets a calculation point derived
 * from its face geometry and the room's calculation height, and is finally nudged along the face
 * normal. When the model is moved, rooms are shifted back by the moving offset. The generic
 * PrepareEntity<T> runs the same reload and window preparation on a given list.
 */
using System.Collections.Generic;
using System.Linq;

using BridaNex;
using static BridaNex.Helper;

using ZENVELORHelper;

using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.GetEntity
{
	class GetSE : GetEntityBase
	{
		public override Regulations GetRegulation()
		{
			return Regulations.LEED;
		}
		protected override int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails)
		{

			try
			{
				serviceDetails.DiagramTypes = new List<Diagram_Type>() { Diagram_Type.Standard_Plot };
				if (selectMode == SelectionMode.None)
					return 0;
				if (selectMode == SelectionMode.All)
					serviceDetails.Rooms = roomBll.Reload(serviceDetails.Rooms);
				else if (selectMode == SelectionMode.Grouped)
				{
					// "RG_ALL" is rebuilt from every room, as the other calculations' preparation does
					// (the register palette makes it with one room).
					if (groupName == "RG_ALL")
					{
						// The group is deleted then re-added, so it holds exactly the current
						// rooms' face ids.
						uiBase.GroupBll.Delete(groupName);
						uiBase.GroupBll.Add(groupName, uiBase.RoomBll.GetAll().Select(r => r.Face.Id).ToList());
					}
					serviceDetails.Rooms = roomBll.GetBy(groupName);
				}
				roomBll.GetWindows(serviceDetails.Rooms);
				PrepareWindows(serviceDetails.Rooms);

				WriteResultsInstance.ClearResults(serviceDetails);

				// Each room is moved by the negated offset, i.e. back toward the unmoved model
				// position.
				if (serviceDetails.IsModelMoved)
				{
					foreach (var room in serviceDetails.Rooms)
					{
						room.Transfer(-serviceDetails.MovingOffset.X, -serviceDetails.MovingOffset.Y, -serviceDetails.MovingOffset.Z);
					}
				}

				return serviceDetails.Rooms.Count;
			}
			catch (System.Exception e1)
			{
				throw e1;
			}
		}
		private void PrepareWindows(List<Room> rooms)
		{
			// If some rooms lack windows they are dropped and a message is logged. If that leaves
			// no rooms, the same message is thrown instead.
			int emptyWindowCount = rooms.Count(room => room.Windows.HasNoElement());
			if (emptyWindowCount > 0)
			{
				string message = UIHelper.EntityCountPrefix(emptyWindowCount, "room") + " have no windows attached. Use the Modify dialog Filter to find such rooms.";
				// Removes in place, so the caller's list loses these rooms too.
				rooms.RemoveAll(room => room.Windows.HasNoElement());

				if (rooms.HasNoElement())
					throw new System.Exception(message);

				Logger.Log(message);
			}

			foreach (var room in rooms)
			{
				// The height is read while the room reports as Climate_DaylightingUniform, before
				// it is switched to Sperring.
				room.CalculationType = CalculationType.Climate_DaylightingUniform;
				double roomHeight = room.CalculationHeight;

				room.CalculationType = CalculationType.Sperring;
				foreach (var win in room.Windows)
				{
					win.CalculationType = CalculationType.Sperring;
					// Cloned so that later edits to CalcPoint do not move the face centre.
					win.CalcPoint = (Point3D)win.Face.Centre.Clone();
					if (!win.IsSeWindowCentre)
					{
						// For a vertical face, Z becomes the larger of this value and the room
						// height. Example: bottom 0.5 gives 0.8, and with room height 0.85 the
						// point takes Z = 0.85.
						double offsetedZ = win.Face.BoundingBox.BottomLeft.Z + 0.3;
						if (win.Face.IsVertical())
						{
							if (offsetedZ > roomHeight)
								win.CalcPoint.Z = offsetedZ;
							else
								win.CalcPoint.Z = roomHeight;
						}
						else if (win.Face.IsSlope())
						{
							List<Window> winList = new List<Window>() { win };
							winBll.GetMinBoundingBox(winList);
							if (win.Face.BoundingBoxMin != null)
							{
								// Direction from corner 0 to corner 1 of the minimum bounding box;
								// the point is moved along it below.
								Vector normal = new Vector(win.Face.BoundingBoxMin.Corners[0], win.Face.BoundingBoxMin.Corners[1]);
								normal.Normalize();
								if (offsetedZ > roomHeight)
								{
									// Midpoint of corners 0 and 3, then moved 0.3 along the
									// direction.
									win.CalcPoint = (win.Face.BoundingBoxMin.Corners[0] + win.Face.BoundingBoxMin.Corners[3]) * 0.5;
									win.CalcPoint.Extent(normal, 0.3);

								}
								else
								{
									Point3D proj = (Point3D)win.CalcPoint.Clone();
									proj.Z = roomHeight;
									Vector projToCentre = new Vector(win.CalcPoint, proj);
									double projToCenterDist = projToCentre.Length;
									projToCentre.Normalize();
									// With angle θ = acos(|dot|), the move is d / cos θ along the
									// direction, whose vertical share is d. Example: d = 0.2 and
									// dot = 0.5 give θ = 60°, opDist ≈ 0.346 and a move of 0.4.
									double opDist = System.Math.Tan(System.Math.Acos(System.Math.Abs(projToCentre.Dot(normal))))
										* projToCenterDist;
									double calcPointDist = System.Math.Sqrt(projToCenterDist * projToCenterDist + opDist * opDist);

									if (projToCentre.Z < 0) //in case the face is imperfect
										normal = normal.Multiply(-1);
									win.CalcPoint.Extent(normal, calcPointDist);
								}
							}
						}
					}

					// Final shift along the face normal. Example: SEOffset 0.1 moves the point by
					// -0.099.
					win.CalcPoint.Extent(win.Face.Normal, -win.SEOffset + 0.001);
				}
			}
		}

		/// <summary>
		/// Works on a supplied list: reloads the items as rooms, loads their windows and prepares
		/// calculation points, then casts back to T.
		/// </summary>
		public override List<T> PrepareEntity<T>(List<T> compEntities, Point3D offset)
		{
			List<Room> rooms = compEntities.Cast<Room>().ToList();

			rooms = roomBll.Reload(rooms);
			roomBll.GetWindows(rooms);
			PrepareWindows(rooms);
			if (rooms == null)
				return null;
			return rooms.Cast<T>().ToList();
		}
	}
}
