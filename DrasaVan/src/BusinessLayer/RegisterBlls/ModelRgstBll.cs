/*
 * Registers buildings, rooms and windows drawn as polylines. Building outlines and their detail
 * blocks are read first. Room and window polylines inside each building are then grouped into
 * floors by height and moved onto layers named building_floor_PreReg_polylayer. Those layers are
 * read back floor by floor to register rooms and windows under sequential names, so
 * pre-registration must run before the layer-based registration methods, and window
 * pre-registration with rooms needs the room layers to exist already. Building, window and room
 * name lists are extended as names are issued and written back through UpdateParameterList.
 * PostRegistrationCleanUp returns leftover entities to their plain polyline layers and deletes the
 * pre-registration layers.
 */
using BridaNex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer;

namespace DrasaVan.BusinessLayer.RegisterBlls
{
    /// <summary>
    /// Business logic for the building registration workflow, built on the entity, layer and
    /// parameter-list operations inherited from EntityBll.
    /// </summary>
    public class ModelRgstBll : EntityBll
    {
        /// <summary>
        /// Writes, replaces and deletes the labels of rooms and windows after they are registered
        /// or renamed.
        /// </summary>
        TextBll textBll;

        /// <summary>
        /// Layer that holds both the building outline polylines and the building detail blocks;
        /// GetBuildingDetailBlocks tells the two apart by trying to read each entity as a face
        /// first.
        /// </summary>
        public string DefaultRegLayer { get { return "Building_Polylines"; } }

        /// <summary>
        /// Layer read by GetBuildingSubPolylineFaces; every face found on it is returned without a
        /// further layer check.
        /// </summary>
        public string DefaultRegLayerSub { get { return "Building_Sub_Polylines"; } }

        public ModelRgstBll()
            : base(true)
        {
            textBll = new TextBll();
        }

        #region Public

        /// <summary>
        /// Builds the list of building outlines either from a user selection or from every entity
        /// on DefaultRegLayer. In both cases only faces whose own layer matches DefaultRegLayer,
        /// compared in lower case, are kept. A cancelled or empty selection gives an empty list,
        /// never null.
        /// </summary>
        public List<Face> GetBuildingPolylineFaces(bool getFromCommand, IConnectionDal conn = null)
        {
            // Lower-cased once so the per-face comparison below ignores case; for example a face
            // on "BUILDING_POLYLINES" still passes.
            string defaultRegLayer = DefaultRegLayer.ToLower();
            List<Face> buildingFaces = new List<Face>();
            ID[] attributeRegIds;
            // The selection filter only restricts entities to faces, so the layer test further
            // down is what keeps faces from other layers out of a user selection.
            if (getFromCommand)
                attributeRegIds = GetEntitiesFromCommand("\nSelect building polylines", DrasaVan.DataAccessLayer.FilterType.Face);
            else
                attributeRegIds = GetEntitiesByLayer(defaultRegLayer, conn);

            if(attributeRegIds == null)
                return buildingFaces;

            foreach (ID attributeId in attributeRegIds)
            {
                Face face = GetFaceBy(attributeId, conn);
                // Entities that cannot be read as a face come back null and are skipped, as are
                // faces on any other layer.
                if (face != null && face.LayerName.ToLower() == defaultRegLayer)
                    buildingFaces.Add(face);
            }

            return buildingFaces;
        }

        /// <summary>
        /// Returns every readable face on DefaultRegLayerSub, or an empty list when the layer has
        /// no entities.
        /// </summary>
        public List<Face> GetBuildingSubPolylineFaces(IConnectionDal conn = null)
        {
            List<Face> buildingFaces = new List<Face>();

            ID[] attributeRegIds = GetEntitiesByLayer(DefaultRegLayerSub, conn);

            if (attributeRegIds.HasNoElement())
                return buildingFaces;

            foreach (ID attributeId in attributeRegIds)
            {
                Face face = GetFaceBy(attributeId, conn);
                if (face != null)
                    buildingFaces.Add(face);
            }

            return buildingFaces;
        }

        /// <summary>
        /// Returns the detail blocks on the building layer that carry a "buildingname" attribute.
        /// Faces on the same layer are skipped first, so building outlines never reach
        /// GetBlockById.
        /// </summary>
        public List<Block> GetBuildingDetailBlocks(IConnectionDal conn = null)
        {
            List<Block> buildingDetailBlocks = new List<Block>();

            ID[] attributeBlockIds = GetEntitiesByLayer(DefaultRegLayer, conn);
            if (attributeBlockIds == null)
                return buildingDetailBlocks;

            foreach (ID attributeId in attributeBlockIds)
            {
                if (GetFaceBy(attributeId, conn) != null)
                    continue;

                Block attributeBlock = GetBlockById(attributeId);
                if (attributeBlock == null)
                    continue;

                // Blocks without an attribute collection or without "buildingname" are dropped, so
                // every returned block has a non-null AttributeCollection, which
                // GetBuildingDetailFromBlock relies on.
                if (attributeBlock.AttributeCollection != null && attributeBlock.AttributeCollection.ContainsKey("buildingname"))
                {
                    // The entity id is copied onto the block so callers can refer back to the
                    // drawing entity it came from.
                    attributeBlock.Id = attributeId;
                    buildingDetailBlocks.Add(attributeBlock);
                }
            }
            return buildingDetailBlocks;
        }

        /// <summary>
        /// Finds the building name and floor name for one building outline from the detail blocks
        /// placed inside it. The result always has two entries, [building name, floor name], and
        /// both stay null when no block qualifies. A null face or a null block list also yields two
        /// nulls plus the log message.
        /// </summary>
        public List<string> GetBuildingDetailFromBlock(List<Block> buildingDetailBlocks, Face buildingFace)
        {
            // Pre-filled with two nulls so callers can index 0 and 1 without checking the count.
            List<string> buildingDetail = new List<string> { null, null };
            Dictionary<Block, double> sortedDict = new Dictionary<Block, double>();

            if (buildingFace != null && buildingDetailBlocks != null)
            {
                foreach (Block attributeBlock in buildingDetailBlocks)
                {
                    // A block counts only if its insertion point lies inside the outline and it
                    // carries both attributes; its score is the distance from that point to the
                    // outline centre.
                    if (buildingFace.IsWithin(attributeBlock.Location) && attributeBlock.AttributeCollection.ContainsKey("buildingname")
                        && attributeBlock.AttributeCollection.ContainsKey("floorname"))
                        sortedDict.Add(attributeBlock, attributeBlock.Location.DistanceTo(buildingFace.Centre));
                }
            }

            if(sortedDict.Count > 0)
            {
                // When several blocks qualify, the one nearest the centre wins. For example,
                // blocks at distances 3.0 and 7.5 give the 3.0 block's names, trimmed of
                // surrounding spaces.
                Block closestBlock = sortedDict.OrderBy(kvp => kvp.Value).ElementAt(0).Key;
                buildingDetail[0] = closestBlock.AttributeCollection["buildingname"].Trim();
                buildingDetail[1] = closestBlock.AttributeCollection["floorname"].Trim();
            }

            // Logged rather than thrown, so callers must check for null entries themselves.
            if(buildingDetail[0] == null || buildingDetail[1] == null)
                Helper.Logger.Log("Building name couldn't be determined. Please check the building detail block is within the building polyline and on layer " + DefaultRegLayer + "\n");

            return buildingDetail;
        }

        /// <summary>
        /// Adds new building names to the shared building list and returns how many were added.
        /// Matching against names already in the list ignores case, and names added earlier in this
        /// same call count as present. For example, ["B1", "b1"] against an empty list adds only
        /// "B1" and returns 1.
        /// </summary>
        public int UpdateBuildingNames(List<string> buildingsName)
        {
            int noOfBuildings = 0;
            List<string> errorMessages = new List<string>();

            foreach (string buildingName in buildingsName)
            {
                string errMsg;
                char invalidChar;
                // A name containing a character not allowed in layer names is logged and
                // collected, and the loop continues with the remaining names.
                if (HasInvalidLayerChars(buildingName, out invalidChar))
                {
                    errMsg = string.Format(" Building name {0} contains invalid character {1}\n", buildingName, invalidChar);
                    Helper.Logger.Log(errMsg);
                    errorMessages.Add(errMsg);
                    continue;
                }
                else if (!BuildingIdsSortRef.Contains(buildingName, StringComparer.OrdinalIgnoreCase))
                {
                    // Newly accepted names are appended to the shared list, so a later name in the
                    // same input that differs only in case is treated as already present.
                    BuildingIdsSortRef.Add(buildingName);
                    noOfBuildings++;
                }
            }   

            // The parameter list is written before the error check below, so valid names are saved
            // even when the method then throws for invalid ones.
            if (noOfBuildings > 0)
                UpdateParameterList(Helper.ParameterMapName.BuildingName, BuildingIdsSortRef);

            // All invalid-name messages are joined with commas into a single exception, thrown
            // after every name has been processed.
            if (errorMessages.HasElement())
                throw new Exception(string.Join(",", errorMessages.ToArray()));

            return noOfBuildings;
        }

       

        #endregion

        #region private

        private List<T> SortFacesByPolylineEdges<T>(Face referenceFace, List<T> windowFaces)
        {
            Dictionary<T, double> sortedDict = new Dictionary<T, double>();

            List<T> sortedWinFaces = new List<T>();

            foreach (Line edge in referenceFace.Edges)
            {
                sortedDict.Clear();
                for (int i = 0; i < windowFaces.Count; i++)
                {
                    dynamic fce = windowFaces[i];
                    dynamic item = windowFaces[i];
                    //windows are converted to their window face, faces are used as they are
                    if (fce.GetType() == typeof(Window))
                        fce = (Face)fce.Face;
                    else if (fce.GetType() == typeof(Face))
                        fce = (Face)fce;
                    else
                        continue;

                    Line col1 = CreateLineUsingNormal(fce.Centre, fce.Normal, 50);
                    Point3D pointInt = null;
                    if (edge.Intersect2D(col1, out pointInt))
                    {
                        double distance = pointInt.DistanceTo(edge.StartPoint);
                        double centreDistance = pointInt.DistanceTo(fce.Centre);
                        if (fce.Tag != null)
                        {
                            double tagDistance = (double)fce.Tag;
                            if (centreDistance <= tagDistance)
                            {
                                fce.Tag = centreDistance;
                                for (int j = 0; j < sortedWinFaces.Count; j++)
                                {
                                    dynamic f = sortedWinFaces[j];
                                    ID sortedId;
                                    if (f.GetType() == typeof(Window))
                                        sortedId = ((Face)f.Face).Id;
                                    else
                                        sortedId = ((Face)f).Id;

                                    if (sortedId == fce.Id)
                                    {
                                        sortedWinFaces.RemoveAt(j);
                                        break;
                                    }
                                }

                                if (item.GetType() == typeof(Window))
                                {
                                    Window win = (Window)item;
                                    win.Face.Tag = centreDistance;
                                    sortedDict.Add((dynamic)win, distance);
                                }
                                else
                                    sortedDict.Add(fce, distance);
                            }
                        }
                        else
                        {
                            if (item.GetType() == typeof(Window))
                            {
                                Window win = (Window)item;
                                win.Face.Tag = centreDistance;
                                sortedDict.Add((dynamic)win, distance);
                            }
                            else
                            {
                                fce.Tag = centreDistance;
                                sortedDict.Add(fce, distance);
                            }
                        }
                    }
                }

                if (sortedDict.Count == 0)
                    continue;

                List<KeyValuePair<T, double>> sortedTempWinFaces = sortedDict.ToList();
                sortedTempWinFaces.Sort(
                    delegate (KeyValuePair<T, double> firstPair, KeyValuePair<T, double> nextPair)
                    {
                        return firstPair.Value.CompareTo(nextPair.Value);
                    }
                );

                foreach (KeyValuePair<T, double> kvp in sortedTempWinFaces)
                {
                    T wf = kvp.Key;
                    sortedWinFaces.Add(wf);
                }
            }

            return sortedWinFaces;
        }

        /// <summary>
        /// Finishes a registration run for the given buildings. Entities still left on room or
        /// window pre-registration layers are counted as not registered and moved back to a plain
        /// polyline layer, and every matching pre-registration layer is deleted. The two counters
        /// are added to, not reset. Any exception is logged and swallowed, and the user coordinate
        /// system is then left unchanged.
        /// </summary>
        public void PostRegistrationCleanUp(List<string> buildingNames, ref int notRegisteredWindows, ref int notRegisteredRooms,
                                            string windowPolyLayer, string roomPolyLayer, IConnectionDal conn = null)
        {
            try
            {
                List<string> layerNames = GetAllLayerNames(conn);
                // Layer "0" is reset and made current first, so the current layer is never one of
                // the pre-registration layers deleted below.
                UpdateLayer("0", Color.Empty, false, false, false, false);
                SetLayerCurrent("0");

                foreach (string lyrName in layerNames)
                {
                    // Only pre-registration layers that start with the name of one of the given
                    // buildings are processed. Every such layer is deleted, whether or not it held any
                    // entities.
                    if (lyrName.Contains("PreReg") && buildingNames.Any(b => Regex.IsMatch(lyrName, "^" + Regex.Escape(b) + "_\\d+_PreReg")))
                    {
                        // The regex requires the building name followed by "_", digits and
                        // "_PreReg" at the start of the name. With building "B1",
                        // "B1_0_PreReg_Rooms" matches but "B10_0_PreReg_Rooms" does not.
                        ID[] attributeIds = GetEntitiesByLayer(lyrName, conn);
                        if (attributeIds.HasElement())
                        {
                            string unRegPolyLayer = string.Empty;
                            // This check is case-sensitive, while the token search below uses
                            // lower case on both sides.
                            if (lyrName.Contains("PreReg_" + roomPolyLayer))
                            {
                                unRegPolyLayer = roomPolyLayer;
                                string token = string.Format("_{0}_", roomPolyLayer.ToLower());
                                // Recovers the room-type suffix so typed rooms go back to their
                                // typed layer. With roomPolyLayer "Rooms", the layer
                                // "B1_0_PreReg_Rooms_Office" sends entities to "Rooms_Office",
                                // while "B1_0_PreReg_Rooms" has no "_rooms_" token and sends them
                                // to "Rooms".
                                int index = lyrName.ToLower().IndexOf(token);
                                if (index >= 0)
                                {
                                    string part = lyrName.Substring(index + token.Length);
                                    if(!string.IsNullOrWhiteSpace(part))
                                        unRegPolyLayer = string.Format("{0}_{1}", unRegPolyLayer, part);
                                }
                                    
                                // Each entity left on a room pre-registration layer counts as one
                                // room that did not get registered.
                                notRegisteredRooms += attributeIds.Length;
                            }
                            else if (lyrName.Contains("PreReg_" + windowPolyLayer))
                            {
                                unRegPolyLayer = windowPolyLayer;
                                notRegisteredWindows += attributeIds.Length;
                            }
                            // Layers that are neither room nor window pre-registration layers keep
                            // no entities moved off them before deletion.
                            if (unRegPolyLayer != string.Empty)
                            {
                                
                                foreach (ID id in attributeIds)
                                {
                                    UpdateEntityLayer(id, unRegPolyLayer, conn);
                                }
                            }
                        }
                        // The layer is deleted whether or not it held entities, as the comment
                        // above says.
                        DeleteLayer(lyrName, conn);
                    }
                }
                // Reached only when the loop completes without an exception.
                SetUCSToWorld();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }        
        }

        
        #endregion

        #region Window & Room Pre-registration

        /// <summary>
        /// Checks a floor's windows after room registration and adds to the three counters, which
        /// are never reset here. A window with no room is counted as not attached. If a line cast
        /// from its centre along its own normal, of autofind-tolerance length, hits a room face, it
        /// is also counted as facing inside. Every window, attached or not, is checked for
        /// inclination, so one window can be counted in up to three counters.
        /// </summary>
        private void CheckNotRegisteredWindows(List<Face> roomFaces, List<Window> floorWins, double autofindWinTolerance,
            ref int notAttachedWindow, ref int windowFacingInside, ref int inclinedWindows)
        {
            double MAX_INCLINE = 0.026; //this value corresponds to 1.8 degree

            foreach (Window win in floorWins)
            {
                // A null RoomId means room registration did not attach this window to any room.
                if (win.RoomId == null)
                {
                    notAttachedWindow++;
                    Helper.Logger.Log("Warning ! " + win.UniqueId + " is not attached to any room");
                    // The window normal is expected to point out of the building. A room found in
                    // that direction means the polyline faces inward; the first hit stops the
                    // search so a window is counted once.
                    Line col = CreateLineUsingNormal(win.Face.Centre, win.Face.Normal, autofindWinTolerance);
                    for (int j = 0; j < roomFaces.Count; j++)
                    {
                        Face face = roomFaces[j];
                        Point3D pInt;
                        if (face != null && face.IntersectWith(col, out pInt))
                        {
                            windowFacingInside += 1;
                            Helper.Logger.Log("Error !!! " + win.UniqueId + " is facing inside");
                            break;
                        }
                    }
                }

                // The tolerance is passed to Face.IsVertical; faces it rejects are only warned
                // about and are not counted as errors.
                if (!win.Face.IsVertical(MAX_INCLINE))
                {
                    inclinedWindows += 1;
                    Helper.Logger.Log("Warning ! " + win.UniqueId + " seems to be slightly inclined. Please check if this is error.");
                }
            }
        }

        /// <summary>
        /// Moves the room polylines inside one building onto per-floor pre-registration layers.
        /// Rooms are filtered to the building, sorted by height and grouped into floors wherever
        /// the height jumps by more than floorHeightTolerance. Each group gets layer
        /// building_floorIndex_PreReg_roomPolyLayer, or a room-type sublayer of it, starting at the
        /// given floorIndex. Exceptions are logged, not rethrown.
        /// </summary>
        public void PreRegRoomsInBuilding(Face buildingFace, string buildingName, int floorIndex, List<Face> roomFaces,
                                        double floorHeightTolerance, string roomPolyLayer, IConnectionDal conn = null)
        {
            RoomBll roomBll = new RoomBll(true);
            try
            {
                // The building's base height is taken from its first vertex; rooms whose centre
                // lies below it are ignored.
                double bldHeight = buildingFace.Vertecies[0].Z;

                int zeroAreaCount = 0;
                int incompleteCount = 0;
                List<Face> individualRoomFaces = new List<Face>();

                for (int i = 0; i < roomFaces.Count; i++)
                {
                    Face rf = roomFaces[i];
                    // A room belongs to the building when its centre is at or above the base
                    // height and inside the building outline. Zero-area faces are counted and
                    // reported instead of being grouped.
                    if (rf.Centre.Z >= bldHeight && buildingFace.IsWithin(rf.Centre))
                    {
                        if (rf.Area == 0)
                        {
                            zeroAreaCount++;
                        }
                        else
                            individualRoomFaces.Add(rf);
                    }
                }

                if (zeroAreaCount > 0)
                    Helper.Logger.Log("{0} room polyline(s) are not valid. The polyline have zero area!", zeroAreaCount);
                if (incompleteCount > 0)
                    Helper.Logger.Log("{0} room polyline(s) are not valid. The polyline must be horizontal!", incompleteCount);

                if (individualRoomFaces.Count == 0)
                {
                    Helper.Logger.Log("No Room polylines found inside the building {0}", buildingName);
                    return;
                }

                // Sorting by centre height makes each floor a run of consecutive entries, which
                // the grouping loop below depends on.
                individualRoomFaces = individualRoomFaces.OrderBy(f => f.Centre.Z).ToList();

                int startIndex = 0;
                // Height of the first room in the current floor group; each group is measured from
                // its own first room, not from the previous room.
                double roomHeight = individualRoomFaces[0].Vertecies[0].Z;

                // Runs one step past the end so the final group is written out when i equals
                // Count.
                for (int i = 0; i <= individualRoomFaces.Count; i++)
                {
                    if (i < individualRoomFaces.Count)
                    {

                        Face rf = individualRoomFaces[i];
                        //get rooms falling within floorHeightTolerance
                        if (rf.Vertecies[0].Z <= roomHeight + floorHeightTolerance)
                        {
                            continue;
                        }
                        // Starts a new floor at this room. With a tolerance of 0.5 and heights
                        // 0.0, 0.3, 3.0 and 3.2, the rooms at 0.0 and 0.3 go to floorIndex, and
                        // 3.0 and 3.2 go to floorIndex + 1 at the extra final step.
                        roomHeight = rf.Vertecies[0].Z;
                    }

                    // The floor's base layer is created even when every room in the group ends up
                    // on a room-type sublayer.
                    string preRegLayerName = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, roomPolyLayer);
                    // Even floors are green and odd floors orange, so neighbouring floors are told
                    // apart on screen.
                    Color layerColour = (floorIndex % 2 == 0) ? Color.FromArgb(255, 0, 255, 0) : Color.FromArgb(255, 255, 165, 0);
                    CreateLayer(preRegLayerName, layerColour, false, false, false, conn, false);
                    for (int j = startIndex; j < i; j++)
                    {
                        Face rFace = individualRoomFaces[j];
                        bool layerCreated = false;
                        // A room drawn on a layer such as "Rooms_Office" carries its room type in
                        // the layer name. The text after the marker length, here "office", is
                        // checked against the known room-type ids.
                        string layerMarker = string.Format("{0}_", roomPolyLayer.ToLower());
                        string currentLyr = rFace.LayerName.ToLower();
                        if (currentLyr.Contains(layerMarker))
                        {
                            // The substring starts at the marker's length, so it is the room-type
                            // id only when the layer name begins with the marker.
                            string roomTypeId = currentLyr.Substring(layerMarker.Length);
                            if (roomBll.RoomTypeIdsSortRef.ContainsKey(roomTypeId))
                            {
                                string prereglyrName = string.Format("{0}_{1}", preRegLayerName, roomTypeId);
                                CreateLayer(prereglyrName, layerColour, false, false, false, conn, false);
                                UpdateEntityLayer(rFace.Id, prereglyrName, conn);
                                layerCreated = true;
                            }
                        }
                        
                        // Rooms with no recognised type go on the floor's base layer.
                        if(!layerCreated)
                            UpdateEntityLayer(rFace.Id, preRegLayerName, conn);
                    }

                    // The next group starts at the room that broke the tolerance, and the floor
                    // number moves on by one per group.
                    floorIndex++;
                    startIndex = i;
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Moves the window polylines inside one building onto per-floor pre-registration layers
        /// named building_floorIndex_PreReg_windowPolyLayer. With withOutRooms, floors are found
        /// only from window heights. Otherwise they follow the average heights of the rooms already
        /// pre-registered on consecutive floors from floorIndex upward. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public void PreRegWindowsInBuilding(Face buildingFace, string buildingName, int floorIndex, List<Face> windowFaces, bool withOutRooms,
                                            string windowPolyLayer, string roomPolyLayer, IConnectionDal conn = null)
        {
            // Separate counter so the room-floor scan below does not move the floorIndex used for
            // naming the window layers.
            int roomFloorIndex = floorIndex;
            try
            {
                double bldHeight = buildingFace.Vertecies[0].Z;

                int zeroAreaCount = 0;
                List<Face> individualWindowFaces = new List<Face>();

                for (int i = 0; i < windowFaces.Count; i++)
                {
                    Face wf = windowFaces[i];
                    if (wf.Centre.Z >= bldHeight && buildingFace.IsWithin(wf.Centre))
                    {
                        if (wf.Area == 0)
                        {
                            zeroAreaCount++;
                        }
                        else
                            individualWindowFaces.Add(wf);
                    }
                }

                if (zeroAreaCount > 0)
                    Helper.Logger.Log("{0} window polyline(s) are not valid. The polyline have zero area!", zeroAreaCount);

                if (individualWindowFaces.Count == 0)
                {
                    Helper.Logger.Log("No Window polylines found inside the building {0}", buildingName);
                    return;
                }

                int startIndex = 0;
                List<double> roomHeights = new List<double>();

                individualWindowFaces = individualWindowFaces.OrderBy(f => f.Centre.Z).ToList();
                double windowHeight = individualWindowFaces[0].Centre.Z;

                // Collects one height per pre-registered room floor: the average first-vertex
                // height of that floor's rooms inside the building. For example, rooms at 3.0 and
                // 3.2 give 3.1. The scan stops at the first floor index with no matching entities.
                if (!withOutRooms)
                {
                    while (true)
                    {
                        // The name is matched as contained text, so entities on room-type
                        // sublayers of the floor are found too.
                        ID[] buildingRooms1 =
                            GetEntitiesContainingLayerName(string.Format("{0}_{1}_PreReg_{2}", buildingName, roomFloorIndex, roomPolyLayer), conn);
                        if(buildingRooms1.HasNoElement())
                            break;

                        int countInFloor = 0;
                        double avgFloorHeight = 0;
                        for (int j = 0; j < buildingRooms1.Length; j++)
                        {
                            Face face = GetFaceBy(buildingRooms1[j], conn);
                            if (face != null && buildingFace.IsWithin(face.Centre))
                            {
                                countInFloor++;
                                avgFloorHeight += face.Vertecies[0].Z;
                            }
                        }

                        // A floor whose rooms all lie outside this building adds no height, so a
                        // later floor can fill its slot in roomHeights.
                        if (countInFloor > 0)
                            roomHeights.Add(avgFloorHeight / countInFloor);
                        roomFloorIndex++;
                    }

                    if (roomHeights.Count == 0)
                    {
                        Helper.Logger.Log("No PreRegistered Room Polylines in the building {0}. The windows cannot be pre-registered", buildingName);
                        return;
                    }
                }

                //The difference between the two value could be as much as 2.25 m where exterior window is Vertical and Interior window Horizontal
                //with 2 m width. The highest difference identified is 2.2169
                int bldIndex = 0;
                double newFloorHeight = 2.1;
                // Runs one step past the end so the last group of windows is written out.
                for (int i = 0; i <= individualWindowFaces.Count; i++)
                {
                    Face wf = null;
                    if (i < individualWindowFaces.Count)
                    {
                        wf = individualWindowFaces[i];
                        // Height-only grouping: a window less than 2.1 above the first window of
                        // the current group stays in that group. Centres 1.0, 1.5, 3.2 and 3.4
                        // give groups [1.0, 1.5] and [3.2, 3.4], because 3.2 reaches 1.0 + 2.1.
                        if(withOutRooms)
                        {
                            if (wf.Centre.Z < windowHeight + newFloorHeight)
                            {
                                continue;
                            }
                            windowHeight = wf.Centre.Z;
                        }
                        else
                        {
                            //this is the last set of windows or it falls within range
                            if (bldIndex == roomHeights.Count - 1
                            || wf.Centre.Z >= roomHeights[bldIndex] && wf.Centre.Z < roomHeights[bldIndex + 1])
                            {
                                // The window stays with the current floor when it is on the last
                                // known room floor, or when its centre lies from this floor's room
                                // height up to, but not including, the next floor's.
                                continue;
                            }
                        }    
                    }

                    // Reached when a window leaves the current floor or at the final step; windows
                    // from startIndex up to, but not including, i go onto this floor's layer,
                    // which may be an empty range.
                    string preRegLayerName = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, windowPolyLayer);
                    Color layerColour = (floorIndex % 2 == 0) ? Color.FromArgb(255, 0, 255, 0) : Color.FromArgb(255, 255, 165, 0);
                    CreateLayer(preRegLayerName, layerColour, false, false, false, conn, false);
                    for (int j = startIndex; j < i; j++)
                    {
                        UpdateEntityLayer(individualWindowFaces[j].Id, preRegLayerName, conn);
                    }

                    floorIndex++;
                    bldIndex++;
                    startIndex = i;

                    // A window above the next floor's room height too is checked again against the
                    // following floor. With room heights [0, 3, 6] and windows at 1.2 and 7.0,
                    // floor f gets 1.2, floor f+1 gets an empty layer, and floor f+2 gets 7.0.
                    if (wf != null && bldIndex < roomHeights.Count - 1 && (wf.Centre.Z > roomHeights[bldIndex + 1]))
                    {
                        Helper.Logger.Log("There are two floors below the window centre which don't have any window!");
                        i--;
                    }   
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Groups windows into floors by height like the height-only mode of
        /// PreRegWindowsInBuilding, but returns the groups instead of moving entities. A null
        /// building face skips the building filter and the zero-area check. When no windows remain,
        /// it returns null. After a caught exception it returns the groups built so far.
        /// </summary>
        public List<List<Face>> SortBuildingWindows(Face buildingFace, string buildingName, int floorIndex,
            List<Face> windowFaces, IConnectionDal conn = null)
        {
            int zeroAreaCount = 0;
            List<Face> individualWindowFaces = new List<Face>();
            List<List<Face>> sortedIndWinFaces = new List<List<Face>>();

            try
            {
                if (buildingFace != null)
                {
                   double bldHeight = buildingFace.Vertecies[0].Z;
                    for (int i = 0; i < windowFaces.Count; i++)
                    {
                        Face wf = windowFaces[i];
                        if (wf.Centre.Z >= bldHeight && buildingFace.IsWithin(wf.Centre))
                        {
                            if (wf.Area == 0)
                            {
                                zeroAreaCount++;
                            }
                            else
                                individualWindowFaces.Add(wf);
                        }
                    }
                }
                else
                {
                    // With no building face every given window is used as-is, including zero-area
                    // ones.
                    individualWindowFaces = windowFaces;
                }

                if (zeroAreaCount > 0)
                    Helper.Logger.Log("{0} window polyline(s) are not valid. The polyline have zero area!", zeroAreaCount);

                if (individualWindowFaces.Count == 0)
                {
                    Helper.Logger.Log("No Window polylines found inside the building {0}", buildingName);
                    return null;
                }

                int startIndex = 0;
                List<double> roomHeights = new List<double>();

                // OrderBy builds a new list, so the caller's list keeps its order even when it was
                // taken over unfiltered above.
                individualWindowFaces = individualWindowFaces.OrderBy(f => f.Centre.Z).ToList();
                double windowHeight = individualWindowFaces[0].Centre.Z;

                //The difference between the two value could be as much as 2.25 m where exterior window is Vertical and Interior window Horizontal
                //with 2 m width. The highest difference identified is 2.2169
                int bldIndex = 0;
                double newFloorHeight = 2.1;
                for (int i = 0; i <= individualWindowFaces.Count; i++)
                {
                    Face wf = null;
                    if (i < individualWindowFaces.Count)
                    {
                        wf = individualWindowFaces[i];
                        // A window less than 2.1 above the first window of the current group stays
                        // in that group; otherwise the group is closed and this window starts the
                        // next one.
                        if (wf.Centre.Z < windowHeight + newFloorHeight)
                        {
                            continue;
                        }
                        windowHeight = wf.Centre.Z;
                    }

                    List<Face> windowFces = new List<Face>();
                    for (int j = startIndex; j < i; j++)
                    {
                        windowFces.Add(individualWindowFaces[j]);
                    }

                    // Groups come out lowest first, and each group is one floor in the order
                    // RegisterWindowsInBuilding consumes them.
                    sortedIndWinFaces.Add(windowFces);

                    floorIndex++;
                    bldIndex++;
                    startIndex = i;

                    if (wf != null && bldIndex < roomHeights.Count - 1 && (wf.Centre.Z > roomHeights[bldIndex + 1]))
                    {
                        Helper.Logger.Log("There are two floors below the window centre which don't have any window!");
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }

            // When every window lands in one band, the result holds exactly one group, written at
            // the final step.
            return sortedIndWinFaces;
        }
        #endregion

        #region Window & Room Registration

        /// <summary>
        /// Registers windows from pre-grouped floors, such as the output of SortBuildingWindows.
        /// Group i uses floor name FloorIdsSortRef[floorIndex + i]. Windows are ordered around the
        /// building outline and named prefix plus a number that continues after the floor's
        /// existing window names. With runtimeOnly, the windows are built and returned without
        /// going through WindowRegisterBll.Add. Errors are logged and rethrown.
        /// </summary>
        public List<Window> RegisterWindowsInBuilding(List<Face> currentBuildingFaces,
            List<List<Face>> windows, string buildingName, int floorIndex,
            Window newWindow, bool addLabels, bool runtimeOnly, IConnectionDal conn = null)
        {
            int floorCount = 0;
            int noOfWindows = 0;
            bool anyNewIdAdded = false;

            WindowBll winBLL = new WindowBll();
            WindowRegisterBll winRegBll = WindowRegisterBll.GetInstance();
            List<Window> registeredWindows = new List<Window>();

            // Null or empty input returns null rather than an empty list.
            if (windows.HasNoElement())
                return null;

            try
            {
                // floorIndex advances with every group, empty or not, so group positions stay
                // aligned with floor names.
                for (int i = 0; i < windows.Count; i++, floorIndex++)
                {
                    List<Face> floorWindows = windows[i];
                    if (floorWindows.Count > 0)
                    {
                        int winNumber = 1;
                        Face face = null;

                        // "All Windows" is removed before names are checked and added, so the list
                        // written back by UpdateParameterList never carries it.
                        winBLL.WinIdsSortRef.Remove("All Windows");
                        // A group beyond the configured floor names ends the whole run with this
                        // exception, after it is logged in the outer catch.
                        if (floorIndex >= winBLL.FloorIdsSortRef.Count)
                            throw new ArgumentOutOfRangeException("There are not enough entries for floor names in the FloorList.txt file!");

                        string floorName = winBLL.FloorIdsSortRef[floorIndex];
                        try
                        {
                            // Existing window names on this floor are reduced to their last "_"
                            // segment and sorted alphanumerically. Numbering resumes one past the
                            // number taken from the greatest of them. If this lookup fails,
                            // numbering starts at 1.
                            List<string> startWinNames = winBLL.GetNamesBy(buildingName, floorName, "-1").Select(n => n.Split('_').Last()).ToList();
                            if (startWinNames.HasElement())
                            {
                                startWinNames.Sort(new AlphaNumericComparer());
                                winNumber = Helper.ExtractNumber(startWinNames.Last());
                                winNumber++;
                            }
                        }
                        catch (Exception)
                        {
                            Helper.Logger.Log("Error when determining starting window id");
                        }

                        if (currentBuildingFaces != null)
                        {
                            // With several building outlines, the last outline whose centre is
                            // below the floor's first window is used, which assumes the outlines
                            // are in ascending height order. For outlines at 0, 10 and 20 and a
                            // window at 12, the outline at 10 is chosen.
                            face = currentBuildingFaces[0];
                            if (currentBuildingFaces.Count > 1)
                            {
                                Face winFace = floorWindows[0];
                                foreach (Face bf in currentBuildingFaces)
                                {
                                    if (bf.Centre.Z >= winFace.Centre.Z)
                                        break;
                                    face = bf;
                                }
                            }
                        }

                        // Without building outlines the windows keep their group order and are not
                        // sorted around an outline.
                        List<Face> sortedWindowFaces = face == null ?
                                floorWindows : SortWindowsByRectangularPolyline(face, floorWindows);

                        string token = WindowBll.WindowNamePrefix;
                        foreach (Face winFace in sortedWindowFaces)
                        {
                            string winName = string.Format("{0}{1}", token, winNumber);

                            // The shared name list gains each issued name once, compared without
                            // regard to case.
                            if (!winBLL.WinIdsSortRef.Contains(winName, StringComparer.OrdinalIgnoreCase))
                            {
                                winBLL.WinIdsSortRef.Add(winName);
                                anyNewIdAdded = true;
                            }

                            Window window = Helper.CloneObject(newWindow);
                            window.Face = winFace;
                            window.BuildingName = buildingName;
                            window.FloorName = floorName;
                            window.Name = winName;
                            // The number advances only for windows that are registered, or for
                            // every window with runtimeOnly, so a failed Add leaves its number for
                            // the next window.
                            if (runtimeOnly || winRegBll.Add(window, addLabels, conn))
                            {
                                registeredWindows.Add(window);
                                winNumber++;
                                noOfWindows++;
                            }
                        }
                    }
                    else
                    {
                        // Empty groups count toward a total that is never reset, so more than five
                        // empty groups anywhere in the run, or running past the floor-name list,
                        // stops the loop.
                        floorCount++;
                        if (floorCount > 5 || floorIndex >= winBLL.FloorIdsSortRef.Count)
                            break;
                    }
                }

                // The window-name parameter list is written once, after all floors, and only if a
                // name was added.
                if (anyNewIdAdded)
                    UpdateParameterList(Helper.ParameterMapName.WindowName, winBLL.WinIdsSortRef);

                string message = string.Format("\n{0} Window(s) registered in the building : {1}", noOfWindows, buildingName);
                Helper.Logger.Log(message);
                DisplayMessage(message);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                throw ex;
            }

            return registeredWindows;
        }

        /// <summary>
        /// Registers windows by reading the pre-registration window layers floor by floor from
        /// floorIndex, instead of taking groups as input, and returns the number registered.
        /// Naming, numbering and outline selection follow the list-based overload.
        /// currentBuildingFaces must hold at least one outline. Errors are logged and rethrown.
        /// </summary>
        public int RegisterWindowsInBuilding(List<Face> currentBuildingFaces, string buildingName, int floorIndex, Window newWindow, bool addLabels,
                                        string windowPolyLayer, IConnectionDal conn = null)
        {
            int floorCount = 0;
            int noOfWindows = 0;
            bool anyNewIdAdded = false;

            WindowBll winBLL = new WindowBll();
            WindowRegisterBll winRegBll = WindowRegisterBll.GetInstance();
            try
            {
                // The colour of this layer is refreshed only when it already exists.
                string winRegLayerName = "Registered_Windows";

                if (LayerExist(winRegLayerName))
                    UpdateLayer(winRegLayerName, System.Drawing.Color.LightGreen, false, false, false, false, conn);

                while (true)
                {
                    ID[] floorWindows =
                        GetEntitiesByLayer(string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, windowPolyLayer), conn);
                    // A floor with no pre-registered windows is skipped. The count of such floors
                    // is never reset, so the third empty floor in the run ends it, as does passing
                    // the end of the floor-name list.
                    if (floorWindows.HasNoElement())
                    {
                        floorCount++;
                        if (floorCount > 2)
                            break;
                        if (floorIndex < winBLL.FloorIdsSortRef.Count)
                        {
                            floorIndex++;
                            continue;
                        }
                        break;
                    }

                    int winNumber = 1;
                    List<Face> windowFaces = new List<Face>();

                    winBLL.WinIdsSortRef.Remove("All Windows");
                    if (floorIndex >= winBLL.FloorIdsSortRef.Count)
                        throw new ArgumentOutOfRangeException("There are not enough entries for floor names in the FloorList.txt file!");

                    string floorName = winBLL.FloorIdsSortRef[floorIndex];

                    try
                    {
                        List<string> startWinNames = winBLL.GetNamesBy(buildingName, floorName, "-1").Select(n => n.Split('_').Last()).ToList();
                        if (startWinNames.HasElement())
                        {
                            startWinNames.Sort(new AlphaNumericComparer());

                            winNumber = Helper.ExtractNumber(startWinNames.Last());
                            winNumber++;
                        }
                    }
                    catch (Exception)
                    {
                        Helper.Logger.Log("Error when determining starting window id");
                    }

                    // The outline is chosen by the floor's first window, read from the drawing,
                    // using the same lowest-below rule as the list-based overload.
                    Face face = currentBuildingFaces[0];
                    if (currentBuildingFaces.Count > 1)
                    {
                        Face winFace = GetFaceBy(floorWindows[0], conn);
                        foreach (Face bf in currentBuildingFaces)
                        {
                            if (bf.Centre.Z >= winFace.Centre.Z)
                                break;
                            face = bf;
                        }
                    }

                    foreach (ID wfId in floorWindows)
                    {
                        Face wf = GetFaceBy(wfId, conn);
                        if (wf != null)
                            windowFaces.Add(wf);
                    }

                    // Unreadable entities were left out above, so only real faces are sorted and
                    // named.
                    List<Face> sortedWindowFaces = SortWindowsByRectangularPolyline(face, windowFaces);
                    string token = WindowBll.WindowNamePrefix;
                    foreach (Face winFace in sortedWindowFaces)
                    {
                        string winName = string.Format("{0}{1}", token, winNumber);
                        if (!winBLL.WinIdsSortRef.Contains(winName, StringComparer.OrdinalIgnoreCase))
                        {
                            winBLL.WinIdsSortRef.Add(winName);
                            anyNewIdAdded = true;
                        }

                        Window window = Helper.CloneObject(newWindow);
                        window.Face = winFace;
                        window.BuildingName = buildingName;
                        window.FloorName = floorName;
                        window.Name = winName;
                        // Numbers advance only on successful registration, so a rejected window's
                        // number is reused by the next one.
                        if (winRegBll.Add(window, addLabels, conn))
                        {
                            winNumber++;
                            noOfWindows++;
                        }
                    }

                    floorIndex++;
                }

                if (anyNewIdAdded)
                    UpdateParameterList(Helper.ParameterMapName.WindowName, winBLL.WinIdsSortRef);

                string message = string.Format("\n{0} Window(s) registered in the building : {1}", noOfWindows, buildingName);
                Helper.Logger.Log(message);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                throw ex;
            }

            return noOfWindows;
        }

        /// <summary>
        /// Registers the rooms of each pre-registered room floor from floorIndex upward and returns
        /// every window attached to the rooms registered. Only rooms reached from an unattached
        /// window, either by a line cast inward from it or by containing its centre, are
        /// registered, numbered in window order. totalRegisteredRooms is reset, while the three
        /// window counters are only added to. Errors are logged and rethrown.
        /// </summary>
        public List<Window> RegisterRoomsInBuilding(string buildingName, int floorIndex, Room newRoom,
                                        bool addLabels, double autofindWinTolerance, Point3D shiftCoord,
                                        ref int windowFacingInside, ref int notAttachedWindow, ref int inclinedWindows,
                                        ref int totalRegisteredRooms, string roomPolyLayer, IConnectionDal conn = null)
        {
            int floorCount = 0;
            // Unlike the window counters, this total covers only the current call.
            totalRegisteredRooms = 0;
            bool anyNewIdAdded = false;
            List<Room> registeredRooms = new List<Room>();
            List<Window> allWindowsRegistered = new List<Window>();
            RoomBll roomBLL = new RoomBll(true);
            WindowBll winBll = new WindowBll();
            RoomRegisterBll roomRegBLL = RoomRegisterBll.GetInstance();

            WindowRegisterBll winRegBLL = WindowRegisterBll.GetInstance();

            try
            {
               while (true)
                {
                    string preRegRoomLayer = string.Format("{0}_{1}_PreReg_{2}", buildingName, floorIndex, roomPolyLayer);
                    ID[] floorRoomTypeRooms =
                            GetEntitiesContainingLayerName(preRegRoomLayer, conn);
                    // The layer lookup matches by containment, so only faces whose layer starts
                    // with the pre-registration name are kept. That includes the floor's room-type
                    // sublayers, such as "..._PreReg_Rooms_office".
                    if (floorRoomTypeRooms != null)
                        floorRoomTypeRooms = floorRoomTypeRooms.Where(id => { Face f = GetFaceBy(id, conn); return f != null && f.LayerName.StartsWith(preRegRoomLayer, StringComparison.OrdinalIgnoreCase); }).ToArray();

                    // The count of empty floors is never reset; the third one ends the run, as
                    // does passing the end of the floor-name list.
                    if (floorRoomTypeRooms.HasNoElement())
                    {
                        floorCount++;
                        if (floorCount > 2)
                            break;
                        if (floorIndex < roomBLL.FloorIdsSortRef.Count)
                        {
                            floorIndex++;
                            continue;
                        }
                        break;
                    }

                    int roomNumber = 1;
                    List<Face> roomFaces = new List<Face>();

                    // "All Rooms" is removed before names are checked and added, so the list
                    // written back by UpdateParameterList never carries it.
                    roomBLL.RoomIdsSortRef.Remove("All Rooms");
                    if (floorIndex >= roomBLL.FloorIdsSortRef.Count)
                        throw new ArgumentOutOfRangeException("There are not enough entries for floor names in the FloorList.txt file!");

                    string floorName = roomBLL.FloorIdsSortRef[floorIndex];

                    try
                    {
                        List<string> startRoomNames = roomBLL.GetNamesBy(buildingName, floorName,"-1").Select(n => n.Split('_').Last()).ToList();
                        if (startRoomNames.HasElement())
                        {
                            startRoomNames.Sort(new AlphaNumericComparer());
                            roomNumber = Helper.ExtractNumber(startRoomNames.Last());
                            roomNumber++;
                        }
                    }
                    catch (Exception)
                    {
                        Helper.Logger.Log("Error when determining starting room id");
                    }

                    // A floor with rooms but no registered windows is skipped without counting
                    // toward the empty-floor limit, because rooms are only found through windows.
                    List<Window> floorWins = winBll.GetBy(buildingName, floorName, "-1", conn);
                    if (floorWins.Count == 0)
                    {
                        floorIndex++;
                        continue;
                    }

                    winBll.Sort(floorWins);
                    foreach (ID rfId in floorRoomTypeRooms)
                    {
                        Face rf = GetFaceBy(rfId, conn);
                        if (rf != null)
                            roomFaces.Add(rf);
                    }

                    List<Face> currentFloorRoomFaces = new List<Face>();
                    foreach (Window win in floorWins)
                    {
                        if (win.RoomId != null)
                            continue;

                        // The window normal is cloned before rotating it half a turn about Z, so
                        // the window's own normal is left unchanged and the line points into the
                        // building.
                        Vector faceNormal = (Vector)win.Face.Normal.Clone();
                        faceNormal.rotateZ(Math.PI);
                        Line col = CreateLineUsingNormal(win.Face.Centre, faceNormal, autofindWinTolerance);
                        for (int j = 0; j < roomFaces.Count; j++)
                        {
                            Face face = roomFaces[j];
                            // Tag true marks a room face already claimed by an earlier window, so
                            // each room is taken once. The windows were sorted, so room order
                            // follows window order.
                            if (face.Tag != null && (bool)face.Tag)
                                continue;

                            Point3D pInt;
                            // A room is taken when the inward line crosses it or, failing that,
                            // when the room contains the window centre; the first room matching
                            // either test ends the search for that window.
                            if (face.IntersectWith(col, out pInt))
                            {
                                face.Tag = true;
                                currentFloorRoomFaces.Add(face);
                                break;
                            }
                            if (face.IsWithin(win.Face.Centre))
                            {
                                face.Tag = true;
                                currentFloorRoomFaces.Add(face);
                                break;
                            }
                        }
                    }

                    string token = RoomBll.RoomNamePrefix;

                    // The floor's room-area and window layers have their colours refreshed only
                    // when they already exist.
                    string roomAreaCT = buildingName + "_" + floorName + "_RoomArea";
                    string winRegLayerName = buildingName + "_" + floorName + "_Windows";

                    if (LayerExist(roomAreaCT))
                        UpdateLayer(roomAreaCT, roomRegBLL.RegLayerColor, false, false, false, false, conn);

                    if (LayerExist(winRegLayerName))
                        UpdateLayer(winRegLayerName, winRegBLL.RegLayerColor, false, false, false, false, conn);

                    foreach (Face currentRoomFace in currentFloorRoomFaces)
                    {
                        if (currentRoomFace == null)
                            continue;

                        string roomName = string.Format("{0}{1}", token, roomNumber);
                        if (!roomBLL.RoomIdsSortRef.Contains(roomName, StringComparer.OrdinalIgnoreCase))
                        {
                            roomBLL.RoomIdsSortRef.Add(roomName);
                            anyNewIdAdded = true;
                        }

                        Room room = Helper.CloneObject(newRoom);
                        room.Face = currentRoomFace;
                        room.BuildingName = buildingName;
                        room.FloorName = floorName;
                        room.Name = roomName;

                        // The room's settings are chosen from its room-type layer before it is
                        // added.
                        roomRegBLL.SetRoomAdfForRoomTypeLayer(room, roomPolyLayer, roomBLL.RoomTypeIdsSortRef);

                        // The room number advances only when the room is registered, so a rejected
                        // room leaves its number for the next one.
                        if (roomRegBLL.Add(room, shiftCoord, autofindWinTolerance, false))
                        {
                            registeredRooms.Add(room);

                            if (room.Windows.HasElement())
                                allWindowsRegistered.AddRange(room.Windows);

                            roomNumber++;
                            totalRegisteredRooms++;

                        }
                    }

                    // Windows are read again so the checks see the room attachments made by the
                    // registrations above.
                    floorWins = winBll.GetBy(buildingName, floorName, "-1", conn);
                    CheckNotRegisteredWindows(roomFaces, floorWins, autofindWinTolerance, ref notAttachedWindow, ref windowFacingInside, ref inclinedWindows);

                    floorIndex++;
                }

                // Labels for all registered rooms are added once, after every floor is done.
                if (addLabels)
                    textBll.AddRoomRefOnly(registeredRooms, conn);

                if (anyNewIdAdded)
                    UpdateParameterList(Helper.ParameterMapName.RoomName, roomBLL.RoomIdsSortRef);

                string message = string.Format("\n{0} Room(s) registered in building : {1}", totalRegisteredRooms, buildingName);
                Helper.Logger.Log(message);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
                throw ex;
            }

            return allWindowsRegistered;
        }

        /// <summary>
        /// Orders the given windows around the building outline and renames them prefix plus
        /// consecutive numbers from windowNumber. Only windows whose name changes get their label
        /// rewritten or removed and their record updated. Returns the sorted windows, which
        /// ReNumberSelectedRooms uses to order rooms.
        /// </summary>
        public List<Window> ReNumberSelectedWindows(Face buildFace, List<Window> windows, int windowNumber, bool addLabels, WindowBll winBll,
                                                    IConnectionDal conn = null)
        {
            bool anyNewIdAdded = false;
            WindowRegisterBll winRegBll = WindowRegisterBll.GetInstance();
            List<Window> sortedWindows = winBll.SortWindowsByRectangularPolyline(buildFace, windows);
            // A window label names the window's room when the label settings ask for it, so the rooms
            // are loaded before the windows are relabelled.
            if (addLabels) winBll.SetRoom(new RoomBll(true), sortedWindows, conn, false);
            string token = WindowBll.WindowNamePrefix;
            foreach (Window win in sortedWindows)
            {
               string winName = string.Format("{0}{1}", token, windowNumber);
                if (!winBll.WinIdsSortRef.Contains(winName, StringComparer.OrdinalIgnoreCase))
                {
                    winBll.WinIdsSortRef.Add(winName);
                    anyNewIdAdded = true;
                }

                // With a start of 1 and sorted windows whose names end 1, 3 and 2, the first keeps
                // its name and the other two are renamed and updated.
                if(win.Name != winName)
                {
                   
                    win.Name = winName;

                    if (addLabels)
                        textBll.AddWindowLabel(win, false, conn);
                    else
                        textBll.DeleteLabel(win, conn);

                    winRegBll.Update(win, conn);
                }
  
                // Every window uses up a number, renamed or not, so the sequence has no gaps.
                windowNumber++;
            }

            if (anyNewIdAdded)
                winBll.UpdateParameterList(Helper.ParameterMapName.WindowName, winBll.WinIdsSortRef);

            return sortedWindows;
        }

        /// <summary>
        /// Orders rooms by the first window, in sortedWindows order, that each room contains, then
        /// renames them with consecutive numbers from roomNumber. Rooms without windows, or whose
        /// windows are not in sortedWindows, are left out of the result. Room.Windows must already
        /// be loaded. Renamed rooms get their labels rewritten or removed.
        /// </summary>
        public List<Room> ReNumberSelectedRooms(List<Room> rooms, List<Window> sortedWindows, int roomNumber,
                                                bool addLabels, RoomBll roomBll, IConnectionDal conn = null)
        {
            RoomRegisterBll roomRegBll = RoomRegisterBll.GetInstance();
            List<Room> sortedCSRooms = new List<Room>();

            // Sorting first fixes which room is checked first when rooms are compared against the
            // same window.
            roomBll.Sort(rooms);

            // Each room is taken at most once, marked through its face Tag, at the position of its
            // earliest window in sortedWindows.
            foreach (Window win in sortedWindows)
            {
                foreach (Room room in rooms)
                {
                    Face face = room.Face;
                    if (face.Tag != null && (bool)face.Tag)
                        continue;

                    if (room.Windows.HasNoElement())
                        continue;
                    foreach (Window rWin in room.Windows)
                    {
                        // Windows are matched by the handle of their face id, not by object
                        // identity.
                        if (rWin.Face.Id.HandleId == win.Face.Id.HandleId)
                        {
                            face.Tag = true;
                            sortedCSRooms.Add(room);
                            break;
                        }
                    }
                }
            }

            bool anyNewIdAdded = false;
            string token = RoomBll.RoomNamePrefix;
            List<Room> renamedRooms = new List<Room>();
            // Every room in the ordered list uses up a number, renamed or not.
            foreach (Room room in sortedCSRooms)
            {
                string roomName = string.Format("{0}{1}", token, roomNumber);
                if (!roomBll.RoomIdsSortRef.Contains(roomName, StringComparer.OrdinalIgnoreCase))
                {
                    roomBll.RoomIdsSortRef.Add(roomName);
                    anyNewIdAdded = true;
                }

                if (room.Name != roomName)
                {
                    string roomUniqueId = room.UniqueId;
                    // Mesh files for the unique id read before the rename are deleted before the
                    // new name is set and saved.
                    roomRegBll.DeleteMeshFiles(roomUniqueId);
                    room.Name = roomName;
                    renamedRooms.Add(room);
                    roomRegBll.Update(room, conn);
                }
               
                roomNumber++;
            }

            // Labels are touched only for renamed rooms: rewritten when labels are wanted, deleted
            // otherwise.
            if (renamedRooms.HasElement())
            {
                if (addLabels)
                    textBll.AddRoomRefOnly(renamedRooms, conn);
                else
                {
                    foreach (Room room in renamedRooms)
                    {
                        textBll.DeleteLabel(room, conn);
                    }
                }
            }

            if (anyNewIdAdded)
                roomBll.UpdateParameterList(Helper.ParameterMapName.RoomName, roomBll.RoomIdsSortRef);

            return sortedCSRooms;
        }

        /// <summary>
        /// Renumbers all registered windows on one floor from 1 around the building outline below
        /// the floor's first window. Does nothing when the floor has no windows. Failures are
        /// logged with the floor name and rethrown as a new exception carrying only the message.
        /// </summary>
        public void ReNumberWindowsInFloor(string buildingName, string floorName, List<Face> currentBuildingFaces, bool addLabels,
                                            IConnectionDal conn)
        {
            WindowBll winBll = new WindowBll();
            try
            {
                List<Window> floorWins = winBll.GetBy(buildingName, floorName, "-1", conn);
                if (floorWins.Count == 0)
                    return;

                winBll.Sort(floorWins);

                int winNumber = 1;
                // After sorting, the floor's first window picks the outline: the last one whose
                // centre is below that window, with outlines assumed in ascending height order.
                Face face = currentBuildingFaces[0];
                if (currentBuildingFaces.Count > 1)
                {
                    Face refFace = floorWins[0].Face;
                    foreach (Face bf in currentBuildingFaces)
                    {
                        if (bf.Centre.Z >= refFace.Centre.Z)
                            break;
                        face = bf;
                    }
                }

                ReNumberSelectedWindows(face, floorWins, winNumber, addLabels, winBll, conn);

            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Windows ReNumbering error in floor " + floorName);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Renumbers the registered rooms on one floor from 1 in the order of the floor's sorted
        /// windows. Rooms that have no windows are unregistered first. Does nothing when the floor
        /// has no windows or no rooms. Failures are logged and rethrown as a new exception carrying
        /// only the message.
        /// </summary>
        public void ReNumberRoomsInFloor(string buildingName, string floorName, bool addLabels, 
            IConnectionDal conn)
        {
            RoomBll roomBll = new RoomBll(true);
            WindowBll winBll = new WindowBll();
            RoomRegisterBll roomRegBll = RoomRegisterBll.GetInstance();
            
            try
            {
                List<Window> floorWins = winBll.GetBy(buildingName, floorName, "-1", conn);

                List<Room> floorRooms = roomBll.GetBy(buildingName, floorName, "-1");
                if (floorWins.Count == 0 || floorRooms.Count == 0)
                    return;

                winBll.Sort(floorWins);
                roomBll.GetWindows(floorRooms, conn);

                int roomNumber = 1;
                // Walks backwards so RemoveAt does not shift rooms not yet visited. A room whose
                // unregistration fails stays in the list and is logged.
                for (int i = floorRooms.Count - 1; i >= 0; i--)
                {
                    Room room = floorRooms[i];
                    if (room.Windows.HasNoElement())
                    {
                        if (roomRegBll.Delete(room, false, true, conn))
                            floorRooms.RemoveAt(i);
                        else
                            Helper.Logger.Log(room.UniqueId + " could not be unregistered!");
                       
                    }
                }

                // Only rooms with windows remain at this point; ReNumberSelectedRooms relies on
                // the windows loaded above.
                ReNumberSelectedRooms(floorRooms, floorWins, roomNumber, addLabels, roomBll, conn);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Rooms ReNumbering error in floor " + floorName);
                throw new Exception(ex.Message);
            }
        }
        #endregion
    }
}
