/*
 * Registers buildings in a drawing in stages. It reads building outlines and detail blocks from
 * fixed layers, moves room and window polylines onto per-floor layers named "<building>_<floor
 * index>_PreReg_<layer>", registers rooms and windows floor by floor from those layers, and then
 * moves leftovers back and deletes the pre-reg layers. That layer name pattern is the state shared
 * between stages: the pre-reg methods write it, while the register methods and
 * PostRegistrationCleanUp search it. The stages must therefore run in that order with the same
 * building name, floor index and layer names. Unless withOutRooms is set, PreRegWindowsInBuilding
 * reads floor heights from the room pre-reg layers, so rooms are pre-registered first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using ZENVELOR.Info;
using ZENVELOR.WPFControls.View;

namespace BraneNo.BusinessLayer.RegisterBlls
{
	/// <summary>
	/// Instances keep no per-run state of their own; counts and results go back through return
	/// values and ref parameters.
	/// </summary>
	public class AcadModelRegisterBll
	{
		#region Fields(1)


		/// <summary>
		/// The single EntityBll every method here uses for entity lookup, layer creation, moving
		/// entities between layers and the BuildingIdsSortRef name list.
		/// </summary>
		EntityBll entityBll;

		#endregion Fields
		#region Constructor(1)


		public AcadModelRegisterBll()
		{
			this.entityBll = new EntityBll(true);
		}

		#endregion Constructor



		/// <summary>
		/// Layer holding building outlines and building detail blocks. GetBuildingPolylineFaces
		/// compares it without regard to case, while GetBuildingDetailBlocks passes it unchanged.
		/// </summary>
		public string DefaultRegLayer
		{
			get { return "Building_Polylines"; }
		}

		/// <summary>
		/// Layer read by GetBuildingSubPolylineFaces; faces found there are not checked against the
		/// layer name a second time.
		/// </summary>
		public string DefaultRegLayerSub
		{
			get { return "Building_Sub_Polylines"; }
		}

		#region DoRegister(5)


		/// <summary>
		/// Collects building outlines either from an interactive selection limited to polylines or
		/// from every entity on DefaultRegLayer. In both cases an entity is kept only if it
		/// resolves to a face whose layer equals DefaultRegLayer ignoring case, so selected
		/// polylines on other layers are dropped. When no ids come back, an empty list is returned
		/// rather than null.
		/// </summary>
		public List<Face> GetBuildingPolylineFaces(bool getFromCommand = false, IConnectionDal conn = null)
		{
			var defaultRegLayerLocal = DefaultRegLayer.ToLower();

			var buildingPolylines = new List<Face>();
			ID[] ids;

			if (getFromCommand)
			{
				ids = entityBll.GetEntitiesFromCommand("\nSelect building polylines", FilterType.Polyline);
			}
			else
			{
				ids = entityBll.GetEntitiesByLayer(defaultRegLayerLocal, conn);
			}

			if (ids == null)
				return buildingPolylines;

			foreach (var id in ids)
			{
				var face = entityBll.GetFaceBy(id, conn);
				if (face != null && face.LayerName.ToLower() == defaultRegLayerLocal)
				{
					buildingPolylines.Add(face);
				}
			}


			return buildingPolylines;
		}

		/// <summary>
		/// Use of similar methode as above, only different layer name
		/// </summary>

		public List<Face> GetBuildingSubPolylineFaces(IConnectionDal conn)
		{
			var buildingSubPolylines = new List<Face>();
			// The layer name is passed as written, not lower-cased as in GetBuildingPolylineFaces.
			ID[] ids = entityBll.GetEntitiesByLayer(DefaultRegLayerSub, conn);

			if (ids.HasNoElement())
				return buildingSubPolylines;

			foreach (var id in ids)
			{
				var face = entityBll.GetFaceBy(id, conn);
				if (face != null)
				{
					buildingSubPolylines.Add(face);
				}
			}

			return buildingSubPolylines;
		}

		/// <summary>
		/// Returns blocks on DefaultRegLayer that carry a "buildingname" attribute. Ids that
		/// resolve to a face are skipped first, so building outlines on the same layer never appear
		/// here.
		/// </summary>
		public List<Block> GetBuildingDetailBlocks(IConnectionDal conn = null)
		{
			var bdlist = new List<Block>();

			var ids = entityBll.GetEntitiesByLayer(DefaultRegLayer, conn);
			if (ids == null) return bdlist;

			foreach (var id in ids)
			{
				if (entityBll.GetFaceBy(id, conn) != null) continue;
				var block = entityBll.GetBlockById(id);
				if (block == null) continue;
				if (block.AttributeCollection == null || !block.AttributeCollection.ContainsKey("buildingname")) continue;
				block.Id = id;
				bdlist.Add(block);
			}

			return bdlist;
		}

		/// <summary>
		/// Adds each acceptable name to the shared BuildingIdsSortRef and returns how many were
		/// new. Names already present, compared ignoring case, are skipped without counting. Names
		/// with a character that HasInvalidLayerChars reports are logged and collected, and once
		/// every name is processed a single exception carries all of them; valid names met along
		/// the way stay added. Example: for ["A","a","B?"], if '?' is reported, "A" is added, "a"
		/// is skipped and the call then throws for "B?".
		/// </summary>
		public int UpdateBuildingNames(List<string> buildingsName)
		{
			int count = 0;
			var invalidList = new List<string>();
			foreach (var buildingName in buildingsName)
			{
				char ichar;
				if (entityBll.HasInvalidLayerChars(buildingName, out ichar))
				{
					var text = string.Format(" Building name {0} contains invalid character {1}\n", buildingName, ichar);
					Helper.Logger.Log(text);
					invalidList.Add(text);
					continue;
				}
				if (entityBll.BuildingIdsSortRef.Contains(buildingName, StringComparer.OrdinalIgnoreCase)) continue;
				entityBll.BuildingIdsSortRef.Add(buildingName);
				count++;
			}
			if (invalidList.HasElement()) throw new Exception(string.Join(",", invalidList.ToArray()));

			return count;
		}

		/// <summary>
		/// Moves one building's room polylines onto per-floor pre-reg layers and returns the rooms
		/// inside the building, sorted by centre height. A room is inside when its centre is not
		/// below the outline's first vertex and lies within the clockwise outline. Floors are
		/// numbered upward from floorIndex. Any exception is logged and the list built so far is
		/// returned.
		/// </summary>
		public List<Face> PreRegRoomsInBuilding(BuildingInfo buildingInfo, string buildingName, int floorIndex,
		  List<Face> roomFaces, double floorHeightTolerance, string roomPolyLayer, IConnectionDal conn)
		{
			var roomBll = new RoomBll(true);


			var prevRoomFaces = new List<Face>();

			try
			{
				var firstFloorZ = buildingInfo.BuildingFace.Vertecies[0].Z;
				for (var i = 0; i < roomFaces.Count; i++)
				{
					Face curface = roomFaces[i];
					if (curface.Centre.Z < firstFloorZ) continue;
					if (!buildingInfo.BuildingFaceCW.IsWithin(curface.Centre)) continue;
					prevRoomFaces.Add(curface);
				}

				if (prevRoomFaces.Count == 0)
				{
					Helper.Logger.Log("No Room polylines found inside the building {0}", buildingName);
					return prevRoomFaces;
				}

				//orders by Z
				prevRoomFaces = prevRoomFaces.OrderBy(f => f.Centre.Z).ToList();

				// prevZ holds the first-vertex Z of the current floor. A face more than
				// floorHeightTolerance above it starts a new floor and flushes faces
				// prevFloorId..j-1. Example with vertex Zs 0, 0.1, 3, 3.2 and tolerance 1: j=2
				// sends the first two to floorIndex, and j=4 sends the last two to floorIndex+1.
				var prevFloorId = 0;
				var prevZ = prevRoomFaces[0].Vertecies[0].Z;
				// The extra pass at j == Count skips the height check and flushes the final floor.
				for (var j = 0; j <= prevRoomFaces.Count; j++)
				{

					if (j < prevRoomFaces.Count)
					{
						Face curface = prevRoomFaces[j];
						if (curface.Vertecies[0].Z <= prevZ + floorHeightTolerance) continue;
						prevZ = curface.Vertecies[0].Z;
					}

					//use current floor Name
					var floorLayer = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, roomPolyLayer);

					// Even and odd floor indices get two different layer colours, so adjacent
					// floors differ.
					var randomColor = floorIndex % 2 == 0
						? System.Drawing.Color.FromArgb(255, 0, 255, 0)
						: System.Drawing.Color.FromArgb(255, 255, 165, 0);
					entityBll.CreateLayer(floorLayer, randomColor, false, false, false, conn);

					var layerPrefix = roomPolyLayer.ToLower() + "_";

					var classNames = new HashSet<string>();

					for (var k = prevFloorId; k < j; k++)
					{
						Face curface = prevRoomFaces[k];
						var lname = curface.LayerName.ToLower();
						// A layer name containing roomPolyLayer plus an underscore is a class
						// layer, and the text after the prefix's length is kept as the class.
						// Example: roomPolyLayer "Rooms", face layer "Rooms_Office", building "B"
						// and floor 0 give layer "B_0_PreReg_Rooms_Office".
						if (lname.Contains(layerPrefix)) // it has a class type
						{
							var clname = curface.LayerName.Substring(layerPrefix.Length);

							var floorClLayer = string.Format("{0}_{1}", floorLayer, clname);
							entityBll.CreateLayer(floorClLayer, randomColor, false, false, false, conn);
							entityBll.UpdateEntityLayer(curface.Id, floorClLayer, conn);
						}
						else
						{
							entityBll.UpdateEntityLayer(curface.Id, floorLayer, conn);
						}
					}
					// Incremented once per flush, so each group gets the next index, while
					// prevFloorId marks where the next group starts.
					floorIndex++;
					prevFloorId = j;
				}
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
			}
			return prevRoomFaces;
		}

		/// <summary>
		/// Moves one building's window polylines onto per-floor pre-reg window layers and returns
		/// the windows inside the building sorted by centre Z, using the same inside test as for
		/// rooms. Floor bounds come either from centre gaps of 2.1 (withOutRooms) or from the room
		/// pre-reg layers written by PreRegRoomsInBuilding. Exceptions are logged and the list is
		/// returned.
		/// </summary>
		public List<Face> PreRegWindowsInBuilding(BuildingInfo buildingInfo, string buildingName, int floorIndex,
		  List<Face> windowFaces, bool withOutRooms, string windowPolyLayer, string roomPolyLayer, IConnectionDal conn)
		{
			int tempFloorIndex = floorIndex;

			int prevFloorIndex = 0;

			var prevWinFaces = new List<Face>();
			try
			{

				for (var i = 0; i < windowFaces.Count; i++)
				{
					Face curface = windowFaces[i];
					if (curface.Centre.Z < buildingInfo.BuildingFace.Vertecies[0].Z) continue;
					if (!buildingInfo.BuildingFaceCW.IsWithin(curface.Centre)) continue;
					prevWinFaces.Add(curface);
				}

				if (prevWinFaces.Count == 0)
				{
					Helper.Logger.Log("No Window polylines found inside the building {0}", buildingName);
					return prevWinFaces;
				}

				var prevFloorId = 0;
				var prevWindowZs = new List<double>();

				//orders by Z
				prevWinFaces = prevWinFaces.OrderBy(f => f.Centre.Z).ToList();

				var prevZ = prevWinFaces[0].Centre.Z;

				// Reads room pre-reg layers from floorIndex upward until an index has no entities,
				// storing for each floor the mean first-vertex Z of its room faces inside the
				// building. These means are the floor bottoms the windows are sorted into, so
				// floorIndex must match the one used when the rooms were pre-registered. A floor
				// whose rooms all fail the inside test adds no level.
				if (!withOutRooms)
				{
					do
					{
						var entityIds = entityBll.GetEntitiesContainingLayerName(string.Format("{0}_{1}_PreReg_{2}", buildingName,
						  tempFloorIndex, roomPolyLayer), conn);
						if (entityIds.HasNoElement()) break;

						var avgCount = 0;
						double avgRoomZ = 0.0;
						for (var z = 0; z < entityIds.Length; z++)
						{
							var roomFace = entityBll.GetFaceBy(entityIds[z], conn);
							if (roomFace == null) continue;
							if (!buildingInfo.BuildingFaceCW.IsWithin(roomFace.Centre)) continue;
							avgCount++;
							avgRoomZ += roomFace.Vertecies[0].Z;

						}

						if (avgCount > 0)
						{
							prevWindowZs.Add(avgRoomZ / avgCount);
						}

						tempFloorIndex++;
					}
					while (true);
					if (prevWindowZs.Count == 0)
					{
						Helper.Logger.Log(
						  "No PreRegistered Room Polylines in the building {0}. The windows cannot be pre-registered",
						  buildingName);
						return prevWinFaces;
					}
				}


				// Used only when withOutRooms is set: a window centre at least 2.1 above the
				// current floor's first centre starts a new floor.
				double floorHeighTolerance = 2.1;
				for (var j = 0; j <= prevWinFaces.Count; j++)
				{
					Face curface = null;

					// For creating the last layer, no count check is made
					if (j < prevWinFaces.Count)
					{
						curface = prevWinFaces[j];
						if (withOutRooms)
						{
							if (curface.Centre.Z < prevZ + floorHeighTolerance) continue;
							prevZ = curface.Centre.Z;
						}
						else
						{
							// With rooms, a window stays on the current floor while its centre
							// lies in [Zs[p], Zs[p+1]); on the top level every remaining window
							// stays. Example with Zs 0, 3, 6 and centres 1, 4, 7: centre 4 flushes
							// the first window to floorIndex, centre 7 flushes the second to
							// floorIndex+1, and the pass at j == Count puts the third on
							// floorIndex+2.
							if (prevFloorIndex == prevWindowZs.Count - 1 ||
						(curface.Centre.Z >= prevWindowZs[prevFloorIndex] && curface.Centre.Z < prevWindowZs[prevFloorIndex + 1]))
								continue;
						}
					}

					var floorLayer = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, windowPolyLayer);
					var randomColor = floorIndex % 2 == 0
					  ? System.Drawing.Color.FromArgb(255, 0, 255, 0)
					  : System.Drawing.Color.FromArgb(255, 255, 165, 0);
					entityBll.CreateLayer(floorLayer, randomColor, false, false, false, conn);

					var layerPrefix = windowPolyLayer.ToLower() + "_";

					var classNames = new HashSet<string>();

					for (var k = prevFloorId; k < j; k++)
					{
						Face winface = prevWinFaces[k];
						var lname = winface.LayerName.ToLower();
						if (lname.Contains(layerPrefix)) // it has a class type
						{
							var clname = winface.LayerName.Substring(layerPrefix.Length);

							var floorClLayer = string.Format("{0}_{1}", floorLayer, clname);
							entityBll.CreateLayer(floorClLayer, randomColor, false, false, false, conn);
							entityBll.UpdateEntityLayer(winface.Id, floorClLayer, conn);
						}
						else
						{
							entityBll.UpdateEntityLayer(winface.Id, floorLayer, conn);
						}
					}

					floorIndex++;
					prevFloorIndex++;
					prevFloorId = j;

					// When the window that closed a floor also sits above the next level, j is
					// stepped back so the same window is tested against the next interval. That
					// pass flushes an empty range, which leaves an empty layer for the skipped
					// floor index.
					if (curface != null && prevFloorIndex < (prevWindowZs.Count - 1) &&
					  curface.Centre.Z > prevWindowZs[prevFloorIndex + 1])
					{
						Helper.Logger.Log("There are two floors below the window centre which don't have any window!");
						j--;
					}
				}
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
			}
			return prevWinFaces;
		}

		/// <summary>
		/// Registers pre-registered windows floor by floor from floorIndex and returns the windows
		/// that Add accepted. Each window is named WindowNamePrefix plus a running number, and each
		/// floor's numbering starts one above the highest number already used for that building and
		/// floor. New names go into WinIdsSortRef; if any were added, the parameter list is saved
		/// and ParameterListChangedEvent is raised once at the end. Exceptions are logged and
		/// rethrown.
		/// </summary>
		public List<Window> RegisterWindowsInBuilding(List<Face> currentBuildingFaces, string buildingName,
		  int floorIndex, Window newWindow, bool addLabels, string windowPolyLayer, IConnectionDal conn)
		{
			var totalregisteredwindows = 0;
			var mustUpdate = false;
			var windowsRegistered = new List<Window>();

			var windowBll = new WindowBll();

			var windowRegBll = WindowRegisterBll.GetInstance();

			try
			{
				var desLayerName = "Registered_Windows";
				// Recoloured only when it already exists; it is not created here.
				if (entityBll.LayerExist(desLayerName))
				{
					entityBll.UpdateLayer(desLayerName, System.Drawing.Color.LightGreen, false, false, false, false, conn);
				}


				bool floorsNotEnded = true;
				int iteration = 0;
				// Walks the floor indices upward. The third index in a row without pre-reg windows
				// stops the loop, and it also stops once floorIndex reaches the end of
				// FloorIdsSortRef.
				do
				{
					//Check if it has the pre-reg window
					var allWinPreRegFloorLayerName = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, windowPolyLayer);
					// The search matches layer names containing the pattern, so class layers such
					// as "..._PreReg_<layer>_<class>" are included.
					var entityIds = entityBll.GetEntitiesContainingLayerName(allWinPreRegFloorLayerName, conn);

					if (entityIds.HasNoElement())
					{
						iteration++;
						if (iteration > 2) break;
						// floorsNotEnded changes only on empty floor indices; a floor with windows
						// past the end of FloorIdsSortRef throws below instead.
						floorsNotEnded = floorIndex < windowBll.FloorIdsSortRef.Count;
						floorIndex++;
						continue;
					}
					iteration = 0;
					// Initializations ------
					// Finds the last window name and id
					var windowId = 1;
					var windowFaces = new List<Face>();

					// Removed on every floor, before WinIdsSortRef may be written back as the
					// window name parameter list.
					windowBll.WinIdsSortRef.Remove("All Windows");

					if (floorIndex >= windowBll.FloorIdsSortRef.Count)
					{
						throw new ArgumentOutOfRangeException(
						  "There are not enough entries for floor names in the FloorList.txt file!");
					}

					var floorName = windowBll.FloorIdsSortRef[floorIndex];

				
					#region FINDS STARTING WINDOW ID ASSIGMENT

					try
					{
						// Names are split on '_' and the last part kept. After
						// AlphaNumericComparer sorting, the number Helper.ExtractNumber reads from
						// the last entry, plus one, becomes the start. If anything fails, the
						// start stays 1.
						var usedIds = windowBll.GetNamesBy(buildingName, floorName, "-1")
							.Select(n => n.Split('_').Last())
							.ToList();

							if (usedIds.HasElement())
							{
								usedIds.Sort(new AlphaNumericComparer());
								windowId = Helper.ExtractNumber(usedIds.Last());
								windowId++;
							}
					}
					catch (Exception)
					{
						Helper.Logger.Log("Error when determining starting window id");
					}

					#endregion

					#region RETRIEVES ALREADY REGISTERED AND NON REGISTERED WINDOWS

					// Finds the current window face
					var curBuildingFace = currentBuildingFaces[0];
					// Several outlines are taken to be ordered by height; the outline used is the
					// last one whose centre lies below the first window face of this floor (the
					// layer may hold entities that are not polylines).
					if (currentBuildingFaces.Count > 1)
					{
						var firstFace = entityIds.Select(id => entityBll.GetFaceBy(id, conn)).FirstOrDefault(f => f != null);
						foreach (Face bface in currentBuildingFaces)
						{
							if (firstFace == null || bface.Centre.Z >= firstFace.Centre.Z) break;
							curBuildingFace = bface;
						}
					}




					// Faces are read again for all ids; the firstFace lookup above served only the
					// outline choice.
					foreach (var id in entityIds)
					{
						var face = entityBll.GetFaceBy(id, conn);
						if (face == null) continue;//when converting other entitis to helperpoly
						windowFaces.Add(face);
					}

					//Find alreadyRegisteredWindowFaces in the floor and unregistered windowFaces in the floor from that list
					List<Face> requiredWindowFaces = entityBll.SortWindowsByRectangularPolyline(curBuildingFace, windowFaces);

					#endregion


					var prefix = WindowBll.WindowNamePrefix;
					//Add given window polylines in the drawing
					foreach (Face face in requiredWindowFaces)
					{
						// A name is added to WinIdsSortRef even when Add then fails. windowId
						// advances only on success, so the next face reuses the same name.
						var winEntityId = prefix + windowId;

						if (!windowBll.WinIdsSortRef.Contains(winEntityId, StringComparer.OrdinalIgnoreCase))
						{
							windowBll.WinIdsSortRef.Add(winEntityId);
							mustUpdate = true;
						}
						
						//Set Window Details Properties
						var regWindow = Helper.CloneObject(newWindow);
						regWindow.Face = face;
						regWindow.BuildingName = buildingName;
						regWindow.FloorName = floorName;
						regWindow.Name = winEntityId;
						windowRegBll.SetPropertiesFromLayer(regWindow, face.LayerName);

						if (windowRegBll.Add(regWindow, addLabels, conn))
						{
							windowId++;
							totalregisteredwindows++;
							windowsRegistered.Add(regWindow);
						}
					}

					// Advances after each floor with windows; this path leaves floorsNotEnded
					// unchanged.
					floorIndex++;

				} while (floorsNotEnded);

				if (mustUpdate)
				{
					entityBll.UpdateParameterList(Helper.ParameterMapName.WindowName, windowBll.WinIdsSortRef);
					if (SelectEntitiesControl.ParameterListChangedEvent != null)
						SelectEntitiesControl.ParameterListChangedEvent(Helper.EntityType.Window, Helper.ParameterMapName.WindowName);
				}

				var logText = string.Format("\n{0} Window(s) registered in the building : {1}", totalregisteredwindows, buildingName);
				Helper.Logger.Log(logText);

				return windowsRegistered;

			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
				throw ex;
			}


		}

		/// <summary>
		/// Registers rooms floor by floor from the room pre-reg layers, keeping only rooms that
		/// some still unassigned window touches. totalRegisteredRooms is reset to 0 and counts
		/// accepted rooms, while the other ref counters only grow through
		/// CheckNotRegisteredWindows. Returns the rooms plus the windows Add attached to them;
		/// exceptions are logged and rethrown.
		/// </summary>
		public Tuple<List<Room>, List<Window>> RegisterRoomsInBuilding(string buildingName, int floorIndex, Room newRoom,
		  bool addLabels, double autofindWinTolerance, Point3D shiftCoord, ref int windowFacingInside, ref int notAttachedWindow,
		  ref int inclinedWindows, ref int totalRegisteredRooms, string roomPolyLayer, IConnectionDal conn)
		{
			Point3D inter = default(Point3D);
			totalRegisteredRooms = 0;
			var mustUpdate = false;
			var windowsRegistered = new List<Window>();

			var roomsRegistered = new List<Room>();

			var roomBll = new RoomBll(true);
			var windowBll = new WindowBll();
			var roomRegBll = RoomRegisterBll.GetInstance();
			var windowRegBll = WindowRegisterBll.GetInstance();
			try
			{
				bool floorsNotEnded = true;
				int iteration = 0;
				// Same floor walk as for windows: the third empty index in a row stops the loop.
				do
				{
					//CHECKS FOR ALLREADY REGISTERED ROOMS
					//get the pre-registered rooms that are fall in the flor

					var allRoomPreRegFloorLayerName = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, roomPolyLayer);
					var entityIds = entityBll.GetEntitiesContainingLayerName(allRoomPreRegFloorLayerName, conn);

					if (entityIds.HasNoElement())
					{
						iteration++;
						if (iteration > 2) break; //EXITS OUT OF LOOP
						// As for windows, only empty indices update floorsNotEnded.
						floorsNotEnded = floorIndex < roomBll.FloorIdsSortRef.Count;
						floorIndex++;
						continue; //CONTINUES TO THE NEXT LOOP
					}
					iteration = 0;

					// INITIALIZE ROOM FACES AND ID
					var windowId = 1;
					var curFaces = new List<Face>();



					roomBll.RoomIdsSortRef.Remove("All Rooms");
					if (floorIndex >= roomBll.FloorIdsSortRef.Count)
					{
						throw new ArgumentOutOfRangeException(
						  "There are not enough entries for floor names in the FloorList.txt file!");
					}
					var floorName = roomBll.FloorIdsSortRef[floorIndex];

					#region FIND STARTING ROOM ID
					try
					{
						//GET ALL THE USED ROOMS IN THAT FLOOR AND FIND THE MAX ROOM ID
						
						var usedIds = roomBll.GetNamesBy(buildingName, floorName, "-1")
							.Select(n => n.Split('_').Last())
							.ToList();

						if (usedIds.HasElement())
						{
							usedIds.Sort(new AlphaNumericComparer());
							windowId = Helper.ExtractNumber(usedIds.Last());
							windowId++;
						}

					}
					catch (Exception)
					{
						Helper.Logger.Log("Error when determining starting room id");
					}
					#endregion


					#region RETRIVES ALL WINDOWS
					//RETRIVES ALL WINDOWS
					List<Window> windows = windowBll.GetBy(buildingName, floorName, "-1", conn);

					// A floor with no registered windows registers no rooms, because rooms are
					// chosen only through their windows.
					if (windows.Count == 0)
					{
						floorIndex++;
						continue;
					}

					windowBll.Sort(windows);
					#endregion

					#region RETRIVES ROOM FACES FROM LAYERS
					//GET EACH ROOM FACES FROM THE IDS
					foreach (var id in entityIds)
					{
						var face = entityBll.GetFaceBy(id, conn);
						if (face == null) continue;//when converting other entitis to helperpoly
						// Faces are closed and made clockwise before the intersection and
						// containment tests below.
						face.JoinEnds();
						face.MakeClockWise();
						curFaces.Add(face);
					}
					#endregion

					#region RETRIVES ROOMS WITH UNREGISTERED WINDOWS
					var joinWindowFaces = new List<Face>();

					// For each window without a room, a line of length autofindWinTolerance is
					// drawn from its centre along the normal turned by pi about Z. The first room
					// face in list order, not yet tagged, that this line crosses or that contains
					// the centre is tagged and kept. The tag stops one room from being matched
					// twice.
					foreach (var win in windows)
					{
						if (win.RoomId != null) continue;

						Vector vx = (Vector)win.Face.Normal.Clone();
						vx.rotateZ(Math.PI);
						var leftLine = entityBll.CreateLineUsingNormal(win.Face.Centre, vx, autofindWinTolerance);
						for (var w = 0; w < curFaces.Count; w++)
						{
							Face cface = curFaces[w];
							if (cface.Tag != null && (bool)cface.Tag) continue;
							if (cface.IntersectWith(leftLine, out inter))
							{
								cface.Tag = true;
								joinWindowFaces.Add(cface);
								break;
							}
							if (!cface.IsWithin(win.Face.Centre)) continue;
							cface.Tag = true;
							joinWindowFaces.Add(cface);
							break;

						}
					}
					#endregion

					#region RETRIVES SOME NECESSARY LAYER TO SET PROPERTY
					var windowPrefix = RoomBll.RoomNamePrefix;
					// Existing per-floor room area and window layers get the register colours;
					// missing ones are left alone.
					var floorLayerName = buildingName + "_" + floorName + "_RoomArea";
					var windowLayerName = buildingName + "_" + floorName + "_Windows";
					if (entityBll.LayerExist(floorLayerName))
					{
						entityBll.UpdateLayer(floorLayerName, roomRegBll.RegLayerColor, false, false, false, false, conn);
					}
					if (entityBll.LayerExist(windowLayerName))
					{
						entityBll.UpdateLayer(windowLayerName, windowRegBll.RegLayerColor, false, false, false, false, conn);
					}

					#endregion

					#region CREATE ROOM
					foreach (var face in joinWindowFaces)
					{
						if (face == null) continue;

						var wid = windowPrefix + windowId;

						if (!roomBll.RoomIdsSortRef.Contains(wid, StringComparer.OrdinalIgnoreCase))
						{
							roomBll.RoomIdsSortRef.Add(wid);
							mustUpdate = true;
						}

						//Set Room details properties
						var regRoom = Helper.CloneObject(newRoom);
						regRoom.Face = face;
						regRoom.BuildingName = buildingName;
						regRoom.FloorName = floorName;
						regRoom.Name = wid;

						// A true result means the room type list changed, so listeners are told at
						// once.
						if (roomRegBll.SetRoomAdfForRoomTypeLayer(regRoom, roomPolyLayer, roomBll.RoomTypeIdsSortRef))
						{
							if (SelectEntitiesControl.ParameterListChangedEvent != null)
								SelectEntitiesControl.ParameterListChangedEvent(Helper.EntityType.Room, Helper.ParameterMapName.RoomType);
						}

						// Only when Add succeeds are the room's windows collected and the room
						// number advanced.
						if (roomRegBll.Add(regRoom, shiftCoord, autofindWinTolerance, false))
						{
							if (regRoom.Windows.HasElement())
							{
								windowsRegistered.AddRange(regRoom.Windows);
							}

							windowId++;
							totalRegisteredRooms++;
							roomsRegistered.Add(regRoom);
						}

						// Cleared whether or not Add succeeded.
						regRoom.LayersToPurge.Clear();


					}
					#endregion

					//GET ALL THE WINDOW FACES IN THAT FLOOR
					windows = windowBll.GetBy(buildingName, floorName, "-1", conn);
					CheckNotRegisteredWindows(curFaces, windows, autofindWinTolerance, ref notAttachedWindow, ref windowFacingInside, ref inclinedWindows);

					floorIndex++;

				} while (floorsNotEnded);

				//ADD ROOM LABELS
				if (addLabels)
				{
					// Labels are added once for all registered rooms after the loop, not per
					// floor.
					new TextBll().AddRoomRefOnly(roomsRegistered, conn);
				}

				if (mustUpdate)
				{
					entityBll.UpdateParameterList(Helper.ParameterMapName.RoomName, roomBll.RoomIdsSortRef);
					if (SelectEntitiesControl.ParameterListChangedEvent != null)
						SelectEntitiesControl.ParameterListChangedEvent(Helper.EntityType.Room, Helper.ParameterMapName.RoomName);
				}

				var logText = string.Format("\n{0} Room(s) registered in building : {1}", totalRegisteredRooms, buildingName);
				Helper.Logger.Log(logText);


				return Tuple.Create(roomsRegistered, windowsRegistered);

			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Undoes pre-registration for the named buildings. Every pre-reg layer whose name starts
		/// with one of them plus '_' has its remaining entities moved back to the plain room or
		/// window layer, keeping any class suffix, and is then deleted. Entities still found there
		/// are added to the ref counters as not registered. Layer 0 is made current first, and
		/// errors are logged, not rethrown.
		/// </summary>
		public void PostRegistrationCleanUp(List<string> buildingNames, ref int notRegisteredWindows, ref int notRegisteredRooms, string windowPolyLayer, string roomPolyLayer, IConnectionDal conn)
		{
			// Clean layers that are used for pre-reg
			try
			{
				var Names = entityBll.GetAllLayerNames(conn);

				entityBll.UpdateLayer("0", System.Drawing.Color.Empty, false, false, false, false);
				entityBll.SetLayerCurrent("0");

				foreach (var layerName in Names)
				{
					// Only pre-reg layers of the given buildings are touched: they start with the
					// building name, as "<building>_<floor index>_PreReg_<layer>".
					if (layerName.Contains("PreReg") && buildingNames.Any(b => layerName.StartsWith(b + "_")))
					{
						var ids = entityBll.GetEntitiesByLayer(layerName, conn);

						if (ids.HasElement())
						{
							var realLayer = string.Empty;
							// Example: roomPolyLayer "Rooms" and layer "B_2_PreReg_Rooms_Office"
							// put the class "Office" after "_rooms_", so the entities go to
							// "Rooms_Office". For "B_2_PreReg_Rooms" no "_rooms_" is found and
							// they go to "Rooms".
							if (layerName.Contains("PreReg_Room"))
							{
								realLayer = roomPolyLayer;
								var layerPrefix = string.Format("_{0}_", roomPolyLayer.ToLower());
								var index = layerName.ToLower().IndexOf(layerPrefix);
								if (index >=0)
								{
									var classLayer = layerName.Substring(index + layerPrefix.Length);
									if (!string.IsNullOrWhiteSpace(classLayer))
									{
										realLayer = string.Format("{0}_{1}", realLayer, classLayer);
									}
								}
								notRegisteredRooms += ids.Length;
							}
							else if (layerName.Contains("PreReg_Window"))
							{
								// The text after "_PreReg_" plus the window layer name is appended
								// as is. Example: windowPolyLayer "Windows" and layer
								// "B_2_PreReg_Windows_Type1" give "Windows_Type1", while
								// "B_2_PreReg_Windows" gives "Windows".
								realLayer = windowPolyLayer + layerName.Substring(layerName.IndexOf("_PreReg_") + "_PreReg_".Length + windowPolyLayer.Length);
								notRegisteredWindows += ids.Length;
							}

							if (realLayer != string.Empty)
							{
								foreach (var id in ids)
								{
									entityBll.UpdateEntityLayer(id, realLayer, conn);
								}
							}
						}

						// Deleted even when it held no entities or matched neither the room nor
						// the window pattern.
						entityBll.DeleteLayer(layerName, conn);
					}
				}

				entityBll.SetUCSToWorld();
			}
			catch (Exception ex)
			{
				Helper.Logger.Log(ex);
			}

		}

		/// <summary>
		/// Counts and logs problem windows on one floor. A window with no RoomId adds to
		/// notAttachedWindow. If a line of length autofindWinTolerance along its unturned normal
		/// hits any room face, it also adds to windowFacingInside; this is the opposite direction
		/// to the search in RegisterRoomsInBuilding. Independently, any window that IsVertical
		/// rejects with angle tolerance 0.026 adds to inclinedWindows.
		/// </summary>
		private void CheckNotRegisteredWindows(List<Face> roomFaces, List<Window> floorWins, double autofindWinTolerance, ref int notAttachedWindow,
		  ref int windowFacingInside, ref int inclinedWindows)
		{
			double ang_tol = 0.026;
			foreach (var win in floorWins)
			{
				if (win.RoomId == null)
				{
					notAttachedWindow++;
					Helper.Logger.Log("Warning ! " + win.UniqueId + " is not attached to any room");
					var linee = entityBll.CreateLineUsingNormal(win.Face.Centre, win.Face.Normal, autofindWinTolerance);
					for (var w = 0; w < roomFaces.Count; w++)
					{
						Face cface = roomFaces[w];
						if (cface == null) continue;
						Point3D inter = default(Point3D);
						
						if (cface.IntersectWith(linee, out inter))
						{
							windowFacingInside++;
							Helper.Logger.Log("Error !!! " + win.UniqueId + " is facing inside");
							break;
						}
					}
				}
				if (!win.Face.IsVertical(ang_tol))
				{
					inclinedWindows++;
					Helper.Logger.Log("Warning ! " + win.UniqueId + " seems to be slightly inclined. Please check if this is error.");
				}

			}
		}
		#endregion Methods
	}
}
