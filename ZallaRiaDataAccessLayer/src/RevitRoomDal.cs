/*
 * Reads and writes Revit rooms as the framework's Room objects, for rooms in the host model and in
 * linked models. A registered room's data lives in extensible storage: on the room element for
 * host rooms, and in a per-link entity map loaded from linkedRoomDS for linked ones. Most read
 * paths follow one route. GetAllRevitRooms collects rooms keyed by link instance id (-1 for the
 * host) and rebuilds the shared linked-room cache. IsRoomRegistered then finds each room's schema
 * entity, and SelectBy wraps the element through the WrapRoom wrapper. Insert, Update, Delete and
 * the result writers put the entity back in the same place, window lookups link rooms and windows
 * both ways, and the mesh and image methods build calculation grids and textured result faces.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using ExtensibleStorage = Autodesk.Revit.DB.ExtensibleStorage;
using Room = DrasaVan.DataAccessLayer.Framework.Room;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Mesh = DrasaVan.DataAccessLayer.Framework.Mesh;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Schema = Autodesk.Revit.DB.ExtensibleStorage.Schema;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Turns off the analyzer rule against catching general exceptions for the whole class. Most
    /// loops below catch every exception per room or window, so a single failing element is skipped
    /// or reported while the others are still read.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
    internal class RevitRoomDal : RevitEntityDal, IRoomDal, IDALBase
    {
        #region Fields

        /// <summary>
        /// Window data access obtained from the factory through its interface. SelectWindows hands
        /// it to the helpers that turn window element ids into framework Window objects.
        /// </summary>
        IWindowDal winDal;
        /// <summary>
        /// Concrete Revit window data access, used for calls the interface does not offer: finding
        /// a window element by id and link, listing all windows per model, and checking whether a
        /// window is registered.
        /// </summary>
        RevitWindowDal revitWindowDal;
        
        #endregion

        #region Constructor

        /// <summary>
        /// The room wrapper (a base-class field) is built with RevitBaseDal.document and the room
        /// schema guid as they are when the constructor runs. An instance therefore works against
        /// the document that was current when it was created.
        /// </summary>
        public RevitRoomDal() : base(){
            this.winDal = DataLayerFactory.CreateDalInstance("Window") as IWindowDal;
            this.wrapper = new Wrapper.WrapRoom(RevitBaseDal.document, RevitBaseDal.roomSchemaGuid); 
            this.revitWindowDal = new RevitWindowDal(); 
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps one Revit room, with its already-found schema entity, into a framework Room. It
        /// returns null for a null element or for a room with no Location, which is an unplaced
        /// room. Wrapping errors go to HandleException and also give null. A
        /// RegisteredEntityException is reported with the room's unique id in front of its message,
        /// or with "unnamed room" when the id is blank.
        /// </summary>
        private Room SelectBy(Autodesk.Revit.DB.Element element, long linkedModelElementId, ExtensibleStorage.Entity schemaEntity)
        {
            if (element == null || element.Location == null) return null;
            Room revitRoomDS = null;
            try { revitRoomDS = wrapper.Wrap(element, linkedModelElementId, schemaEntity) as Room; }
            catch (DrasaVan.Notification.RegisteredEntityException ex) { HandleException(new Exception(String.Format("{0} {1}", String.IsNullOrWhiteSpace(ex.UniqueId) ? "unnamed room" : ex.UniqueId, ex.Message))); }
            catch (Exception ex) { HandleException(ex); }
            return revitRoomDS;
        }

        /// <summary>
        /// Groups every registered room under a "building_floor" key. The dictionary compares keys
        /// with OrdinalIgnoreCase, so building "A" with floor "L1" and building "a" with floor "l1"
        /// both land under the key first added, such as "A_L1". The out list always ends up
        /// non-null, either holding all rooms or empty.
        /// </summary>
        Dictionary<string, List<Room>> GetRoomsByBuilding(out List<Room> allRooms)
        {
            Dictionary<string, List<Room>> roomsByBuilding = new Dictionary<string, List<Room>>(StringComparer.OrdinalIgnoreCase);
            // Passing "-1" for building, floor and room turns off all three filters, so this
            // returns every registered room in the host and, when enabled, in links.
            allRooms = SelectRoomsBy("-1", "-1", "-1", true);

            if (allRooms.HasNoElement())
            {
                // Replaced by an empty list so callers can loop over allRooms without checking for
                // null.
                allRooms = new List<Room>();
                return roomsByBuilding;
            }

            foreach (Room r in allRooms)
            {
                // The key joins the wrapped building and floor names with an underscore. For
                // example, building "North" and floor "Level 2" give "North_Level 2".
                string key = string.Format("{0}_{1}", r.BuildingName, r.FloorName);

                List<Room> rooms = null;
                if (roomsByBuilding.ContainsKey(key))
                {
                    rooms = roomsByBuilding[key];
                    if (rooms == null) rooms = new List<Room>();
                    rooms.Add(r);
                }
                else
                    roomsByBuilding.Add(key, new List<Room>() { r });
            }
            return roomsByBuilding;
        }

        /// <summary>
        /// Finds the registered room for each window and sets w.RoomId and w.Room. It first checks
        /// the window family instance's FromRoom, then its ToRoom. If neither is registered, it
        /// searches for a room at the window face centre along its normal. Windows whose id cannot
        /// be reloaded, or whose element is not found, are skipped. Any exception for one window is
        /// swallowed, so the other windows are still resolved. A room that is not registered is
        /// never assigned.
        /// </summary>
        public void SelectRoomBy(List<Window> wins, IConnectionDal conn = null)
        {
            // This call also rebuilds RevitBaseDal.linkedModelRoomsById, which GetRoomElement
            // reads further down in the loop. When the host and links have no placed rooms,
            // nothing can be assigned.
            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> allRooms = GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            if (allRooms.Count == 0) return;

            foreach (Window w in wins)
            {
                try
                {
                    // ReloadId maps the framework id back to a Revit ElementId. A null result
                    // means the window is left unchanged.
                    ElementId hostWinId = RevitHelper.ReloadId(w.Id);

                    if (hostWinId == null) continue;

                    long linkedModelElementId = w.LinkedModelId;
                    Element elem = revitWindowDal.GetWindowElement(hostWinId, linkedModelElementId);

                    if (elem == null)  continue;

                    // For a linked window, room registrations are read from that link's entity map
                    // rather than from the elements. The map is loaded here once per window and
                    // passed to each registration check.
                    Dictionary<long, Entity> linkedModelSchemaEntities = null;
                    if (w.IsFromLinkedModel)
                        linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                    FamilyInstance win = elem as FamilyInstance;

                    ExtensibleStorage.Entity schemaEntity = null;
                    if (win != null && wrapper.Schema != null)
                    {
                        // FromRoom is tried before ToRoom. The ref schemaEntity is filled by
                        // whichever check succeeds, and a null FromRoom or ToRoom simply fails the
                        // check.
                        if (IsRoomRegistered(win.FromRoom, wrapper.Schema, ref schemaEntity, linkedModelElementId, linkedModelSchemaEntities))
                            w.RoomId = Wrapper.WrapEntity.WrapId(win.FromRoom.Id);
                        else if (IsRoomRegistered(win.ToRoom, wrapper.Schema, ref schemaEntity, linkedModelElementId, linkedModelSchemaEntities))
                            w.RoomId = Wrapper.WrapEntity.WrapId(win.ToRoom.Id);
                    }

                    // The room is wrapped directly only when both a room id and its entity are
                    // known. A window that already had a RoomId but got no entity here falls
                    // through to the point search.
                    if (w.RoomId != null && schemaEntity != null)
                    {
                        // The stored room id is reloaded and the room element is looked up in the
                        // window's own model: the host for -1, otherwise the link.
                        ElementId roomIdNew = RevitHelper.ReloadId(w.RoomId);

                        if (roomIdNew == null) continue;

                        Element revitRoom = GetRoomElement(roomIdNew, linkedModelElementId);
                        w.Room = wrapper.Wrap(revitRoom, linkedModelElementId, schemaEntity) as Room;
                    }
                    else
                    {
                        // Fallback path. The window face centre and normal are converted with
                        // ToLocal into Revit XYZ values, which the room search uses as its start
                        // point and direction.
                        XYZ p = w.Face.Centre.ToLocal();
                        XYZ n = w.Face.Normal.ToLocal();
                        Element revitWin = elem;
                        Document doc = RevitBaseDal.document;
                        // For a linked window the room search has to run in the link's own
                        // document, not in the host, at the window's point in the link's own
                        // coordinates (the face was wrapped into the host's by the link's transform).
                        if (w.IsFromLinkedModel && RevitBaseDal.linkedModelWindowsById.ContainsKey(linkedModelElementId))
                        {
                            doc = RevitBaseDal.linkedModelWindowsById[linkedModelElementId].Document;
                            // When no link transform is found, the identity transform is used, so
                            // the point and normal stay as they are.
                            Transform linkTransform = GetLinkedModelTransform(elem, linkedModelElementId, EntityType.Window) ?? Transform.Identity;
                            p = linkTransform.Inverse.OfPoint(p);
                            n = linkTransform.Inverse.OfVector(n);
                        }
                        Autodesk.Revit.DB.Architecture.Room revitRoom = RevitRoomHelper.GetRoomFromPoint(doc, revitWin, p, n);
                        
                        // A room found this way is assigned only when it is also registered.
                        // Otherwise the window keeps whatever room values it had.
                        if (revitRoom != null && IsRoomRegistered(revitRoom, wrapper.Schema, ref schemaEntity, linkedModelElementId, linkedModelSchemaEntities))
                        {
                            w.RoomId = Wrapper.WrapEntity.WrapId(revitRoom.Id);
                            w.Room = wrapper.Wrap(revitRoom, linkedModelElementId, schemaEntity) as Room;
                        }
                    }
                }
                catch(Exception) { }
            }
        }
        #endregion

        #region IRoomDal Members

        /// <summary>
        /// Registers room r. It finds the Revit room, wraps its face into host coordinates, rejects
        /// a missing or self-intersecting face, and starts a fresh schema entity with reset result
        /// arrays. It then fixes the name, reads room type and required ADF, picks a ceiling
        /// height, writes the entity and stores it. Host rooms keep the entity on the element,
        /// while linked rooms append it to the link's entity map. These writes change the document,
        /// so they need an open Revit transaction. Any failure goes to HandleException and returns
        /// false.
        /// </summary>
        public bool Insert(Room r, IConnectionDal conn = null)
        {
            try
            {
                ElementId id = RevitHelper.ReloadId(r.Id);

                Autodesk.Revit.DB.Architecture.Room revitRoom = GetRoomElement(id, r.LinkedModelId);

                if (revitRoom == null) return false;

                //Get transform
                Transform transform = GetLinkedModelTransform(revitRoom, r.LinkedModelId, EntityType.Room);

                // The face is wrapped with the link's transform, so a linked room's outline is
                // expressed in host coordinates like a host room's.
                r.Face = wrapper.WrapFace(revitRoom, transform);

                if (r.Face == null) throw new Exception(string.Format("Cannot register Room {0}. Could not determine face.", r.Name));

                // A self-intersecting outline is refused with an ArithmeticException whose message
                // tells the user to add a room separator. The catch below reports it.
                if (r.Face.IsSelfIntersect()) throw new ArithmeticException(string.Format("Cannot register Room {0}. Room face is self-intersected. Fix the room by adding room separator to remove the self-intersecting part.", r.Name));

                // A new entity is created rather than the existing one being read, so registering
                // again starts from empty stored values.
                ExtensibleStorage.Entity schemaEntity = CreateSchemaEntity();

                // Every result array on r is reset to its default before the first write, so a
                // newly registered room carries no earlier results.
                InsertAreaValues(r);

                // The Revit room Number becomes the framework name. Only a room with an empty
                // Number gets a generated name, which is then written back into the Revit room's
                // Number.
                if (!string.IsNullOrWhiteSpace(revitRoom.Number)) r.Name = revitRoom.Number;
                else
                {
                    //Generate room number
                    bool success = false;
                    try
                    {
                        // Names of all registered rooms are gathered as "building_floor_room"
                        // strings in a case-insensitive set.
                        HashSet<string> allRoomNames = SelectNamesBy("-1", "-1", "-1");
                        string prefix = RevitRoomHelper.GetUnMarkedRoomNamePrefix(revitRoom);
                        // Name generation stops after 400 attempts. If no free name is found by
                        // then, registration fails with an exception.
                        for (int i = 0; i < 400; i++)
                        {
                            // Each attempt joins the unmarked-room prefix with the counter
                            // returned by GetLastNameCounter for rooms. For example, prefix "R"
                            // and counter 12 give "R12".
                            r.Name = string.Format("{0}{1}", prefix, GetLastNameCounter(EntityType.Room));
                            if (!allRoomNames.Contains(r.UniqueId))
                            {
                                success = true;
                                break;
                            }
                        }

                        if (!success)
                            throw new Exception(string.Format("Room name {0} is already registered. Please try another combination", r.UniqueId));

                        revitRoom.Number = r.Name;
                    }
                    catch { if (!success) throw; }
                }
                // The Revit Department parameter becomes the room type, with "Undefined" when it
                // is missing. The required ADF is then derived from that type.
                r.RoomType = RevitParamHelper.GetBuiltInParameterValue(revitRoom, BuiltInParameter.ROOM_DEPARTMENT, "Undefined");
                r.RequiredADF = GetRequiredADFValue(r.RoomType);

                // The ceiling height is first taken from where the room meets a ceiling. It is
                // used only when it lies strictly between 0 and 10. If it falls outside that
                // range, the room's unbounded height is tried with the same limits. When neither
                // fits, CeilingHeight keeps its earlier value.
                double ceilingHeight = RevitRoomHelper.GetRoomCeilingHeightIntersect(revitRoom.Document, revitRoom, BuiltInCategory.OST_Ceilings);
                if (ceilingHeight > 0 && ceilingHeight < 10)
                    r.CeilingHeight = ceilingHeight;
                else
                {
                    // The room height is its unbounded height (base offset up to the upper limit
                    // level plus its limit offset), converted from feet. For example, 9.84 ft gives
                    // about 3.0 m.
                    ceilingHeight = Helper.FootToMeter(revitRoom.UnboundedHeight);
                    if (ceilingHeight > 0 && ceilingHeight < 10)
                        r.CeilingHeight = ceilingHeight;
                }

                // The wrapper copies r's fields and the room's data into the new entity before the
                // element id is added and the entity is stored.
                wrapper.Write(r, revitRoom, schemaEntity);

                // The room's element id, as a long from the version handler, is written as text
                // into the entity field "Parameter1".
                long elemId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(id);
                schemaEntity.Set<string>("Parameter1", String.Format("{0}", elemId));

                // The storage place follows where the room lives: the link's entity map for linked
                // rooms, the element itself for host rooms.
                if (r.IsFromLinkedModel)
                    revitLinkedEntityDal.AppendToLinkedModelEntities(RevitBaseDal.linkedRoomDS, r.LinkedModelId, new List<Entity> { schemaEntity });
                else
                    revitRoom.SetEntity(schemaEntity);

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads room again from the model by its face id and returns a new Room, or null when the
        /// room is gone or no longer registered. The face id's NativeObject is set to the room's
        /// link id, which is -1 for the host, because the private SelectBy(ID) takes a long
        /// NativeObject as the link to search. This changes room.Face.Id itself.
        /// </summary>
        public Room Reload(Room room, bool loadAttachedData)
        {
            RevitHelper.ReloadId(room.Face.Id);
            room.Face.Id.NativeObject = room.LinkedModelId;
            Room ds = SelectBy(room.Face.Id, loadAttachedData);

            return ds;
        }

        /// <summary>
        /// Reloads each room the same way as the single-room overload. Rooms that come back null
        /// are dropped, so the result keeps input order but may be shorter than the input.
        /// </summary>
        public List<Room> Reload(List<Room> rooms, bool loadAttachedData)
        {
            List<Room> roomsDS = new List<Room>();
            for (int i = 0; i < rooms.Count; i++)
            {
                Room room = rooms[i];
                RevitHelper.ReloadId(room.Face.Id);
                room.Face.Id.NativeObject = room.LinkedModelId;

                Room ds = SelectBy(room.Face.Id, loadAttachedData);
                if (ds != null) roomsDS.Add(ds);
            }

            return roomsDS;
        }

        /// <summary>
        /// Returns every registered room in the host and, when
        /// IncludeRegisteredEntitiesOnLinkedModels is set, in links. The result is empty when the
        /// wrapper has no schema or there are no placed rooms. An exception for one room skips only
        /// that room.
        /// </summary>
        public List<Room> SelectAll()
        {
            List<Room> ds = new List<Room>();
            if (wrapper.Schema == null) return ds;
            
            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> allRooms = GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);
            
            if (allRooms.Count == 0) return ds;

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in allRooms)
            {
                long linkedModelElementId = kvp.Key;
                List<Autodesk.Revit.DB.Architecture.Room> rooms = kvp.Value;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                // Key -1 is the host, whose rooms carry their entities themselves. Only link keys
                // need the link's entity map.
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);
                foreach (Autodesk.Revit.DB.Architecture.Room e in rooms)
                {
                    try
                    {
                        Entity se = null;
                        if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        Room room = SelectBy(e, linkedModelElementId, se);
                        if(room != null)
                            ds.Add(room);
                    }
                    catch (Exception) { }
                }
            }

            return ds;
        }

        public List<Room> SelectByGroup(string groupId, bool loadAttachedData)
        {
            IGroupDal groupDal = DataLayerFactory.CreateDalInstance("Group") as IGroupDal;
            ID[] rIds = groupDal.SelectEntityIds(groupId);

            return SelectBy(rIds,loadAttachedData);
        }

        /// <summary>
        /// Returns registered rooms filtered by building, floor and room id. "-1" acts as a
        /// wildcard for each filter. Both sides are lowercased, so the match ignores case. For
        /// example, ("B1", "-1", "-1") returns every room whose wrapped building name lowercases to
        /// "b1", on any floor and with any room id.
        /// </summary>
        public List<Room> SelectRoomsBy(string buildingId, string floorId, string roomId, bool loadAttachedData)
        {
            List<Room> ds = new List<Room>();
            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            roomId = roomId.ToLower();

            if (wrapper.Schema == null) return ds;

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels))
            {
                long linkedModelElementId = kvp.Key;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Autodesk.Revit.DB.Architecture.Room e in kvp.Value)
                {
                    try
                    {
                        Entity se = null;
                        if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        // When all three filters are wildcards, the name is never wrapped and
                        // every registered room is included.
                        bool include = buildingId == "-1" && floorId == "-1" && roomId == "-1";
                        if (!include)
                        {
                            // WrapName gives building, floor and room name in that order. A
                            // shorter array throws, the catch below swallows it, and that room is
                            // skipped.
                            string[] parts = wrapper.WrapName(e, se, EntityType.Room);
                            if (buildingId == "-1" || buildingId == parts[0].ToLower())
                                if (floorId == "-1" || floorId == parts[1].ToLower())
                                    if (roomId == "-1" || roomId == parts[2].ToLower())
                                        include = true;
                        }

                        if (!include) continue;

                        Room room = SelectBy(e, linkedModelElementId, se);
                        if (room != null)
                            ds.Add(room);
                    }
                    catch (Exception) { }
                }
            }

            return ds;
        }

        /// <summary>
        /// Returns the first registered room whose building, floor and room id all equal the given
        /// ones, ignoring case, or null if none does. Unlike SelectRoomsBy, "-1" is not a wildcard
        /// here, and there is no per-room catch, so an exception reaches the caller.
        /// </summary>
        public Room SelectRoomBy(string buildingId, string floorId, string roomId)
        {
            if (wrapper.Schema == null) return null;

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            roomId = roomId.ToLower();

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels))
            {
                long linkedModelElementId = kvp.Key;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Autodesk.Revit.DB.Architecture.Room e in kvp.Value)
                {
                    Entity se = null;
                    if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                    string[] parts = wrapper.WrapName(e, se, EntityType.Room);
                    if (buildingId == parts[0].ToLower() && floorId == parts[1].ToLower() && roomId == parts[2].ToLower())
                        return SelectBy(e, linkedModelElementId, se);
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the user to pick rooms, from links when linked selection is enabled and from the
        /// host otherwise. It returns the registered rooms among the picks. Picked elements that
        /// are not rooms, or not registered, are skipped. The result is null when nothing was
        /// picked and empty when nothing picked was a registered room.
        /// </summary>
        public List<Room> SelectRoomsFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
        {
            List<Room> ds = new List<Room>();
            ISelectionFilterDal filter;
            Dictionary<long, List<Element>> pickedElements;

            if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelRoomSelectionFilter();
                pickedElements = PickObjectsFromLinkedModel(RevitBaseDal.uiDocument.Selection, filter, msg);
            }
            else
            {
                filter = new RoomSelectionFilter();
                pickedElements = PickObjectsFromHostModel(RevitBaseDal.uiDocument.Selection, filter, msg);
            }

            if (pickedElements.HasNoElement()) return null;

            // For linked picks, the linked-room cache is filled if it has never been built, before
            // linked rooms are checked and wrapped.
            if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels && RevitBaseDal.linkedModelRoomsById == null)
                GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            foreach (KeyValuePair<long, List<Element>> kvp in pickedElements)
            {
                long linkedModelElementId = kvp.Key;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Element e in kvp.Value)
                {
                    if (!(e is Autodesk.Revit.DB.Architecture.Room)) continue;

                    Entity se = null;
                    if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                    Room room = SelectBy(e, linkedModelElementId, se);
                    if (room != null)
                        ds.Add(room);
                }
            }

            return ds;
        }

        /// <summary>
        /// Single-pick version of SelectRoomsFromCommand. It returns the picked room if it is
        /// registered, and null otherwise. The pick itself is outside the try block, so anything
        /// PickObject throws, such as when the user cancels, reaches the caller. Errors after the
        /// pick are reported through HandleException, using the room's unique id or "unnamed room"
        /// with the message, and the method returns null.
        /// </summary>
        public Room SelectRoomFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
        {
            Reference reference;
            ISelectionFilterDal filter;

            if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelRoomSelectionFilter();
                reference = RevitBaseDal.uiDocument.Selection.PickObject(ObjectType.LinkedElement, (ISelectionFilter)filter, msg);
            }
            else
            {
                filter = new RoomSelectionFilter();
                reference = RevitBaseDal.uiDocument.Selection.PickObject(ObjectType.Element, (ISelectionFilter)filter, msg);
            }

            if (reference == null) return null;

            string error = string.Empty;
            try
            {
                Element element = null;
                long linkedModelElementId = -1;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;

                if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels)
                {
                    // A pick on a linked element gives a reference whose ElementId is the link
                    // instance in the host and whose LinkedElementId is the element inside the
                    // link document.
                    ElementId linkInstanceId = reference.ElementId;
                    ElementId linkedElementId = reference.LinkedElementId;
                    if (linkInstanceId == ElementId.InvalidElementId || linkedElementId == ElementId.InvalidElementId) return null;

                    if (RevitBaseDal.linkedModelRoomsById == null)
                        GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

                    // The room is read from the link instance's own document. The instance id, as
                    // a long, becomes the link key used for the entity map and for wrapping.
                    element = (RevitBaseDal.document.GetElement(linkInstanceId) as RevitLinkInstance).GetLinkDocument().GetElement(linkedElementId);
                    linkedModelElementId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(linkInstanceId);
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);
                }
                else
                    element = RevitBaseDal.document.GetElement(reference.ElementId);

                if (element == null) return null;

                Entity se = null;
                if (!IsRoomRegistered(element, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) return null;

                return SelectBy(element, linkedModelElementId, se);
            }
            catch (DrasaVan.Notification.RegisteredEntityException ex)
            {
                error = string.IsNullOrWhiteSpace(ex.UniqueId) ? "unnamed room" : ex.UniqueId;
            }
            catch (Exception ex)
            {
                error = "unnamed room: " + ex.Message;
            }

            if (!string.IsNullOrWhiteSpace(error))
                HandleException(new Exception(error));

            return null;
        }

        /// <summary>
        /// Maps each id to a registered room through the private single-id overload. Ids that give
        /// null are dropped.
        /// </summary>
        public List<Room> SelectBy(ID[] ids, bool loadAttachedData = false, bool loadTexts = false)
        {
            List<Room> rooms = new List<Room>();
            foreach (ID id in ids)
            {
                Room room = SelectBy(id, loadAttachedData, loadTexts);
                if (room != null)
                    rooms.Add(room);
            }
            return rooms;
        }

        /// <summary>
        /// Resolves one id to a registered room. A long in NativeObject names the link instance the
        /// room lives in; any other NativeObject means the host (-1). The result is null for a null
        /// id, an id that cannot be reloaded, a missing room or an unregistered room.
        /// </summary>
        private Room SelectBy(ID id, bool loadAttachedData = false, bool loadTexts = false)
        {
            if (ID.IsNull(id)) return null;

            long linkedModelElementId = -1;
            if (id.NativeObject is long)
                linkedModelElementId = (long)id.NativeObject;

            ElementId elementId = RevitHelper.ReloadId(id);
            if (elementId == null) return null;

            Element element = GetRoomElement(elementId, linkedModelElementId);
            if (element == null) return null;

            Dictionary<long, Entity> linkedModelSchemaEntities = null;
            if (linkedModelElementId != -1)
                linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

            Entity se = null;
            if (!IsRoomRegistered(element, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) return null;

            return SelectBy(element, linkedModelElementId, se);
        }

        /// <summary>
        /// Returns the first registered room that wraps without error, searching the host and
        /// links. It returns null when the schema is missing or no room qualifies.
        /// </summary>
        public Room SelectLucky()
        {
            if (wrapper.Schema == null) return null;

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels))
            {
                long linkedModelElementId = kvp.Key;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Autodesk.Revit.DB.Architecture.Room e in kvp.Value)
                {
                    try
                    {
                        Entity se = null;
                        if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        Room room = SelectBy(e, linkedModelElementId, se);
                        if (room != null)
                            return room;
                    }
                    catch (Exception) { }
                }
            }

            return null;
        }

        /// <summary>
        /// Attaches windows to each room and then sets the room's dual-aspect state. Registered
        /// windows are first tabled per model as (element, building, lowercased level name), and
        /// per-model lookup tables are read from RevitWindowHelper. A room with no stored WinIds
        /// takes windows directly linked to it, plus unlinked windows on nearby levels that test as
        /// inside the room. A room with WinIds takes exactly those. An exception for one room skips
        /// only that room.
        /// </summary>
        public void SelectWindows(List<Room> rooms, IConnectionDal conn = null)
        {
            // Cache all windows
            Dictionary<long, List<Element>> allWindows = revitWindowDal.GetAllRevitWindows(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            // When there are no windows anywhere, the method returns before touching any room, so
            // existing Windows lists are left as they were.
            if (allWindows.HasNoElement()) return;
            
            // A separate window wrapper is built just for its schema, which is needed to check
            // window registration.
            Wrapper.WrapWindow wrapWindow = new Wrapper.WrapWindow(RevitBaseDal.document, RevitBaseDal.winSchemaGuid);

            Dictionary<long, List<Tuple<Element, string, string>>> tupledRevitWinsAll = new Dictionary<long, List<Tuple<Element, string, string>>>();
            foreach (KeyValuePair<long, List<Element>> kvp in allWindows)
            {
                long linkedModelElementId = kvp.Key;
                List<Element> revitWinsDS = kvp.Value;
                
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedWindowDS, linkedModelElementId);

                List<Tuple<Element, string, string>> tupledRevitWins = new List<Tuple<Element, string, string>>();

                foreach (Element win in revitWinsDS)
                {
                    // Get building and floor of a window and convert to lower-case
                    try
                    {
                        Entity schemaEntity = null;
                        // Only registered windows enter the tables. IsWindowRegistered also gives
                        // the window's entity, which is used for its names.
                        if (!revitWindowDal.IsWindowRegistered(win, wrapWindow.Schema, ref schemaEntity, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        string[] bf = wrapper.WrapName(win, schemaEntity, EntityType.Win);
                        // At least a building and a floor are needed. The floor (the window's level, by which rooms look
                        // windows up, not an overridden floor name) is lowercased here and the building is kept as it is.
                        if (bf == null || bf.Length < 2) continue;

                        string building = bf[0];
                        string floor = win.GetWindowLevelName().ToLower();
                        tupledRevitWins.Add(Tuple.Create<Element, string, string>(win, building, floor));
                    }
                    catch { }
                }

                tupledRevitWinsAll[linkedModelElementId] = tupledRevitWins;
            }

            // Levels are gathered per model, and the window-room lookup helper gets them with the
            // window tuples. The room loop then reads RevitWindowHelper.WindowsWithRoomLink and
            // BuildingWindowsWithoutRoomLink, which are keyed by model.
            Dictionary<long, List<Autodesk.Revit.DB.Level>> allLevelsWithLinks = RevitHelper.GetAllLevelsInModelAndLinkedModels(RevitBaseDal.document, RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);
            RevitWindowHelper.CreateWindowRoomLinksLookupTable(allLevelsWithLinks, tupledRevitWinsAll);

            // Per-model cache of windows already read, keyed by window element id. It is shared by
            // both window helpers across all rooms.
            Dictionary<long, Dictionary<ElementId, Window>> wrappedWindows = new Dictionary<long, Dictionary<ElementId, Window>>();

            // 2 metres floor offset to find a floor in the nearby range
            double offset = 2 * toFoot;
            // Each room is matched against the window tables of its own model only.
            foreach (Room r in rooms)
            {
                try
                {
                    // A room id is reloaded to find the current Revit room. A missing room is
                    // skipped without touching its windows.
                    if (r == null || r.Id == null) continue;
                    ElementId roomIdNew = RevitHelper.ReloadId(r.Id);

                    Autodesk.Revit.DB.Architecture.Room revitRoom = GetRoomElement(roomIdNew, r.LinkedModelId);

                    if (revitRoom == null) continue;

                    // The Windows list is reset for each room, so calling this again does not add
                    // the same windows twice.
                    if (r.Windows == null)
                        r.Windows = new List<Window>();
                    else
                        r.Windows.Clear();

                    // Host rooms use key -1, matching the key used for host windows in the tables.
                    long linkedModelElementId = r.IsFromLinkedModel ? r.LinkedModelId : -1;
                    // The lookup-table path is used only for rooms without stored WinIds that have
                    // link data for their model. Rooms with WinIds take the else branch.
                    if (r.WinIds.HasNoElement() && RevitWindowHelper.WindowsWithRoomLink.ContainsKey(linkedModelElementId))
                    {
                        Dictionary<ElementId, List<ElementId>> roomWinsId = RevitWindowHelper.WindowsWithRoomLink[linkedModelElementId];
                        // Windows without a room link are grouped by a "building_level" key for
                        // the point tests below. If the model has no entry here, the indexer
                        // throws and the catch skips the room.
                        Dictionary<string, List<ElementDetails>> windowsWithNoLinkByLevel = RevitWindowHelper.BuildingWindowsWithoutRoomLink[linkedModelElementId];

                        // Windows are listed per model; a window seen by several rooms is read again
                        // for each, so each room moves and links its own copy.
                        if (!wrappedWindows.ContainsKey(linkedModelElementId)) wrappedWindows[linkedModelElementId] = new Dictionary<ElementId, Window>();
                        
                        Dictionary<ElementId, Window> winsIdsInLinkedModel = wrappedWindows[linkedModelElementId];
                        SelectRoomWindows(r, revitRoom, winDal, roomWinsId, winsIdsInLinkedModel);

                        // Levels of the room's own model are read for the nearby-level search.
                        // When none are found, only directly linked windows are attached.
                        List<Autodesk.Revit.DB.Level> roomLevels = allLevelsWithLinks.ContainsKey(linkedModelElementId) ? allLevelsWithLinks[r.LinkedModelId] : default;
                        if (revitRoom.Level != null && roomLevels.HasElement())
                        {
                            // A level is near when its project elevation lies strictly within
                            // offset of the room level's elevation. For example, with a room level
                            // at 10 ft and about 6.56 ft of offset, levels between roughly 3.44 ft
                            // and 16.56 ft count.
                            var levelInRange = (from l in roomLevels
                                               where l.ProjectElevation > revitRoom.Level.ProjectElevation - offset
                                               && l.ProjectElevation < revitRoom.Level.ProjectElevation + offset
                                               select l).ToList();

                            if (levelInRange.HasElement())
                            {
                                string roomBuilding = r.BuildingName;
                                foreach (Autodesk.Revit.DB.Level sotre in levelInRange)
                                {
                                    // The key joins the room's building name and the nearby
                                    // level's name. For example, building "A" and level "Level 1"
                                    // give "A_Level 1".
                                    string key = string.Format("{0}_{1}", roomBuilding, sotre.Name);

                                    if (windowsWithNoLinkByLevel.ContainsKey(key))
                                        SelectRoomWindowsIntersect(r, revitRoom, winDal, windowsWithNoLinkByLevel[key], winsIdsInLinkedModel);
                                }
                            }
                        }
                    }
                    else if(revitRoom != null)
                    {
                        // A room that lists its own window ids gets exactly those windows.
                        SelectOverriddenWindows(r, winDal);
                    }

                    // Dual aspect is worked out only after all windows for the room are attached.
                    r.SetDualAspect();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Attaches the windows that the lookup table links directly to this room's element id.
        /// Each window is read through winDal with NativeObject set to the room's link id, so it is
        /// found in the same model. The first read of a window id is stored in wrappedWindows, and
        /// every attached window gets this room as its Room.
        /// </summary>
        private void SelectRoomWindows(Room room, Autodesk.Revit.DB.Architecture.Room revitRoom, IWindowDal winDal, Dictionary<ElementId, List<ElementId>> roomWinsId, Dictionary<ElementId, Window> wrappedWindows)
        {
            if (!roomWinsId.ContainsKey(revitRoom.Id)) return;
            foreach (ElementId winId in roomWinsId[revitRoom.Id])
            {
                Window win = null;

                if (!wrappedWindows.ContainsKey(winId))
                {
                    ID id = new ID(winId) { NativeObject = room.LinkedModelId };
                    win = winDal.SelectBy(id);
                    if (win != null)
                        wrappedWindows.Add(winId, win);
                }
                else
                {
                    win = winDal.SelectBy(new ID(winId) { NativeObject = room.LinkedModelId });
                }

                if (win != null)
                {
                    win.Room = room;
                    room.Windows.Add(win);
                }
            }
        }

        /// <summary>
        /// Tests each window without a room link, for one level, against this room. Windows whose
        /// point lies in the room are read through winDal and attached with this room as their
        /// Room, and the first read of each id goes into wrappedWindows.
        /// </summary>
        private void SelectRoomWindowsIntersect(Room room, Autodesk.Revit.DB.Architecture.Room revitRoom, IWindowDal winDal, List<ElementDetails> windowsWithNoLink, Dictionary<ElementId, Window> wrappedWindows)
        {
            for (int index = 0; index < windowsWithNoLink.Count; index++)
            {
                ElementDetails ed = windowsWithNoLink[index];

                XYZ winPoint = ed.Centre;
                XYZ winFacing = ed.Orientation;

                // The helper may adjust the point and facing. They are stored back on the shared
                // details so rooms checked later start from the adjusted values. The window is read
                // in its own document, as a linked window's glazing materials are the link's.
                bool isWinIntersectsRoom = RevitRoomHelper.IsWindowPointInRoom(ed.Element.Document, ed.Element, revitRoom, ref winPoint, ref winFacing);
                // Written back even when the test fails, so the next room tested with this window
                // uses the adjusted point and facing.
                ed.Centre = winPoint;
                ed.Orientation = winFacing;

                if (isWinIntersectsRoom)
                {
                    Window win = null;

                    if (!wrappedWindows.ContainsKey(ed.Element.Id))
                    {
                        ID id = new ID(ed.Element.Id) { NativeObject = room.LinkedModelId };
                        win = winDal.SelectBy(id);
                        if (win != null)
                            wrappedWindows.Add(ed.Element.Id, win);
                    }
                    else
                        win = winDal.SelectBy(new ID(ed.Element.Id) { NativeObject = room.LinkedModelId });

                    if (win != null)
                    {
                        win.Room = room;
                        room.Windows.Add(win);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the windows named in room.WinIds and attaches them both ways. The ids are first
        /// put into a HashSet, so ids that are equal under ID's equality are read once. Each
        /// failure is logged and skips just that window.
        /// </summary>
        private void SelectOverriddenWindows(Room room, IWindowDal winDal)
        {
            if (room.WinIds.HasNoElement()) return;

            HashSet<ID> winIds = new HashSet<ID>();
            room.WinIds.ForEach(winID => winIds.Add(winID)); 
            foreach (var winId in winIds)
            {
                try
                {
                    // This sets the linked-model id on the room's own ID objects, so the stored
                    // WinIds carry it afterwards; an id stored with its link (a window of another
                    // document) keeps it.
                    if (!(winId.NativeObject is long))
                        winId.NativeObject = room.LinkedModelId;
                    // A window that cannot be read gives null and is not attached.
                    Window win = winDal.SelectBy(winId);
                    if (win != null)
                    {
                        room.Windows.Add(win);
                        win.Room = room;
                    }
                }
                catch (Exception ex) { Logger.Log(ex); }
            }
        }

        /// <summary>
        /// Unregisters room r and returns whether that worked. For a linked room, its entry is
        /// removed from the link's entity map by the room's element id. For a host room, its shared
        /// parameters are cleared by writing blank names and -1 values, and the entity is deleted
        /// from the element. The schema is created when missing, so DeleteEntity always has one.
        /// </summary>
        public bool Delete(Room r , IConnectionDal conn = null)
        {
            ElementId id = RevitHelper.ReloadId(r.Id);

            Element revitRoom = GetRoomElement(id, r.LinkedModelId);

            if (revitRoom == null) return false;

            if (wrapper.Schema == null)
                wrapper.Schema = RevitSchemaHelper.CreateSchema(wrapper.SchemaName, RevitBaseDal.roomSchemaGuid);

            if (r.IsFromLinkedModel)
            {
                try
                {
                    long elementId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(id);
                    // Any failure while removing the linked entry returns false instead of
                    // throwing.
                    revitLinkedEntityDal.DeleteFromLinkedModelEntities(RevitBaseDal.linkedRoomDS, r.LinkedModelId, elementId);
                    return true;
                }
                catch { return false; }
            }
            else  
            {
                string name = r.BuildingName;
                string fName = r.FloorName;
                // These blanks and -1 values are what SaveSharedParameters writes to clear the
                // room's shared parameters.
                r.BuildingName = r.FloorName = r.PropertyType = "";
                r.GridSpacing = r.CeilingHeight = r.RequiredADF = r.CeilingReflectance = r.FloorReflectance = r.WallReflectance = -1;
                wrapper.SaveSharedParameters(revitRoom, r);
                // Only the building and floor names are restored on r afterwards. PropertyType and
                // the numeric fields stay cleared on the object.
                r.BuildingName = name;
                r.FloorName = fName;
                return revitRoom.DeleteEntity(wrapper.Schema);
            }
        }

        /// <summary>
        /// Writes r back to the room's stored entity. A non-empty Revit room Number overrides
        /// r.Name first. Host rooms also get their Department parameter set from RoomType and the
        /// entity stored on the element, while linked rooms update their entry in the link's entity
        /// map. After writing, the OverrideFloorName flag is cleared and an entity-updated event of
        /// type "LABEL" is raised.
        /// </summary>
        public void Update(Room r, IConnectionDal conn = null)
        {
            // Have to set the parameter value first before Revit store the element-level storage
            ElementId id = RevitHelper.ReloadId(r.Id);

            Autodesk.Revit.DB.Architecture.Room revitRoom = GetRoomElement(id, r.LinkedModelId);

            if (revitRoom == null) return;

            if (!String.IsNullOrWhiteSpace(revitRoom.Number))
            {
                r.Name = revitRoom.Number;
            }

            Dictionary<long, Entity> linkedModelSchemaEntities = null;
            if (r.IsFromLinkedModel)
                linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, r.LinkedModelId);
            
            // The entity comes either from the element, for host rooms, or from the link's map by
            // element id.
            ExtensibleStorage.Entity schemaEntity = GetComputableEntitySchemaEntity(revitRoom, wrapper.Schema, RevitBaseDal.roomSchemaGuid, r.LinkedModelId, linkedModelSchemaEntities);
            
            wrapper.Write(r, revitRoom, schemaEntity);

            if (r.IsFromLinkedModel)
            {
                long elemId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(id);
                revitLinkedEntityDal.UpdateLinkedModelEntity(RevitBaseDal.linkedRoomDS, r.LinkedModelId, schemaEntity, elemId);
            }
            else
            {
                RevitParamHelper.SetBuiltInParameterForElement(revitRoom, BuiltInParameter.ROOM_DEPARTMENT, r.RoomType);

                revitRoom.SetEntity(schemaEntity);
            }

            // The floor-name override applies only to the write above. It is cleared so that later
            // updates use the normal floor name.
            if (r.OverrideFloorName)
            {
                r.OverrideFloorName = false;
            }

            // EntityArgs is shared state, so its Type is set just before the event is raised.
            EntityArgs.Type = "LABEL";
            OnEntityUpdated(r, EntityArgs);

        }

        /// <summary>
        /// Ids of the rooms currently selected in the model, as found by the base class using the
        /// room filter type.
        /// </summary>
        public ID[] GetPreSelected()
        {
            return GetPreSelectedEntities(FilterType.Room);
        }

        /// <summary>
        /// Updates rooms in list order. An exception from one room stops the updates that follow
        /// it.
        /// </summary>
        public void Update(List<Room> rooms, IConnectionDal conn = null)
        {
            foreach (var r in rooms)
                Update(r, conn);
        }

        /// <summary>
        /// The room of the window registered under these ids, or null.
        /// </summary>
        public Room SelectByWindowID(string buildingId, string floorId, string windowId)
        {
            var winDal = DataLayerFactory.CreateDalInstance("Window") as IWindowDal;
            // A window is read without its room, so the room is looked up as for a window picked.
            var win = winDal?.SelectBy(buildingId, floorId, windowId);
            // SelectRoomBy fills win.Room only when a registered room is found. Otherwise the
            // returned room is null.
            if (win != null) SelectRoomBy(new List<Window> { win });
            return win?.Room;
        }

        /// <summary>
        /// Drops the window from the room's attached windows and stores the room again.
        /// </summary>
        public void RemoveWindowsRef(Room room, ID window_Id)
        {
            if (room == null || window_Id == null)
                return;
            // Windows are matched on their face id's SerializableId. A window without a face or
            // face id is always kept.
            room.Windows.RemoveAll(w => w.Face != null && w.Face.Id != null && w.Face.Id.SerializableId == window_Id.SerializableId);
            room.WinIds?.RemoveAll(id => id.SerializableId == window_Id.SerializableId);
            // Update stores the room again, including its reduced window ids.
            Update(room);
        }

        public void UpdateWindowsRef(Room room)
        {
            // Storing the room through Update also writes its current window references.
            Update(room);
        }

        public void Drag(out List<Room> rooms, out Point3D from, out Point3D to)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes each room's results for one calculation type and regulation. A room that fails is
        /// recorded in ErrorArgs, with its unique id in front of the message, and reported. The
        /// other rooms are still written. One entity-updated event is raised for the whole list,
        /// with Type set to Room and Method set to the calculation type.
        /// </summary>
        public void WriteResults(List<Room> rooms, CalculationType calcType, Regulations regulation)
        {
            // OperationMode is reset so error reports from this run do not carry an earlier mode.
            ErrorArgs.OperationMode = default(OperationMode);
            foreach (Room r in rooms)
            {
                try { WriteResult(r, calcType, regulation); }
                catch (Exception e)
                {
                    ErrorArgs.Details = e.StackTrace;
                    ErrorArgs.Source = e.Source;
                    ErrorArgs.ErrorMessage = string.Format("{0}: {1}", r.UniqueId, e.Message);
                    HandleException(e);
                }
            }
            EntityArgs.Type = EntityType.Room.ToString();
            EntityArgs.Method = calcType.ToString();
            OnEntityUpdated(rooms, EntityArgs);
        }

        /// <summary>
        /// Writes one room's results into its stored entity. The room is found through
        /// room.Face.Id, not room.Id. When the room or its entity is missing, nothing is written.
        /// Storage follows the same host-or-link split as Insert.
        /// </summary>
        public void WriteResult(Room room, CalculationType calcType, Regulations regulation)
        {
            ElementId id = RevitHelper.ReloadId(room.Face.Id);
            Autodesk.Revit.DB.Architecture.Room revitRoom = GetRoomElement(id, room.LinkedModelId);

            if (revitRoom == null) return;

            Dictionary<long, Entity> linkedModelSchemaEntities = null;
            if (room.IsFromLinkedModel)
                linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, room.LinkedModelId);

            ExtensibleStorage.Entity schemaEntity = GetComputableEntitySchemaEntity(revitRoom, wrapper.Schema, RevitBaseDal.roomSchemaGuid, room.LinkedModelId, linkedModelSchemaEntities);

            if (schemaEntity == null) return;

            wrapper.WriteResults(room, schemaEntity, calcType, regulation);

            if (room.IsFromLinkedModel)
            {
                long elemId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(id);
                revitLinkedEntityDal.UpdateLinkedModelEntity(RevitBaseDal.linkedRoomDS, room.LinkedModelId, schemaEntity, elemId);
            }
            else
                revitRoom.SetEntity(schemaEntity);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resets all result fields on a room being registered. It creates per-calculation arrays
        /// of fixed lengths, for example 21 entries for View and 10 for DF. Sunlight,
        /// daylight-factor and autonomy arrays are filled with -1, the same value Delete writes to
        /// clear numeric fields. Daylight factors are kept per regulation, and only BREEAM has a
        /// maximum.
        /// </summary>
        private void InsertAreaValues(Room r)
        {
            r.LitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>
            {
                { CalculationType.ROL, RoomResultSizeKey.GetDefaultArray(2) },
                { CalculationType.DD, RoomResultSizeKey.GetDefaultArray(2) },
                { CalculationType.View, RoomResultSizeKey.GetDefaultArray(21) },
                { CalculationType.SE, RoomResultSizeKey.GetDefaultArray(2) },
                { CalculationType.DF, RoomResultSizeKey.GetDefaultArray(10) },
                { CalculationType.SDA, RoomResultSizeKey.GetDefaultArray(8) },
                { CalculationType.ASE, RoomResultSizeKey.GetDefaultArray(2) },
                { CalculationType.UDI, RoomResultSizeKey.GetDefaultArray(4) },
                { CalculationType.PointInTime, RoomResultSizeKey.GetDefaultArray(2) },
                { CalculationType.SGA, RoomResultSizeKey.GetDefaultArray(12) }
            };

            r.SunlightSummer = new float[] { -1f, -1f };
            r.SunlightWinter = new float[] { -1f, -1f };
            r.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
            r.AverageDaylightFactor.Add(Regulations.BREEAM, new DoubleArrayWrapper(new double[] { -1d, -1d, -1d }));
            r.AverageDaylightFactor.Add(Regulations.EN17037, new DoubleArrayWrapper(new double[] { -1d, -1d, -1d }));
            r.AverageDaylightFactor.Add(Regulations.BS_EN17037, new DoubleArrayWrapper(new double[] { -1d, -1d, -1d }));

            r.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
            r.MinDaylightFactor.Add(Regulations.BREEAM, new DoubleArrayWrapper(new double[] { -1d, -1d }));
            r.MinDaylightFactor.Add(Regulations.EN17037, new DoubleArrayWrapper(new double[] { -1d, -1d }));
            r.MinDaylightFactor.Add(Regulations.BS_EN17037, new DoubleArrayWrapper(new double[] { -1d, -1d }));

            r.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper>();
            r.MaxDaylightFactor.Add(Regulations.BREEAM, new DoubleArrayWrapper(new double[] { -1d, -1d }));

            // Twenty -1 entries for the daylight autonomy results.
            r.DaylightAutonomyResults = Enumerable.Repeat<double>(-1, 20).ToArray();
        }

        /// <summary>
        /// Makes sure PreLitAreas exists and has zeroed two-entry arrays for ROL and DD. Entries
        /// that are already present are kept as they are.
        /// </summary>
        private void InsertPreAreaValues(Room r)
        {
            if (r.PreLitAreas == null)
                r.PreLitAreas = new Dictionary<CalculationType, DoubleArrayWrapper>();

            if (!r.PreLitAreas.ContainsKey(CalculationType.ROL))
                r.PreLitAreas.Add(CalculationType.ROL, new DoubleArrayWrapper(new double[2]));

            if (!r.PreLitAreas.ContainsKey(CalculationType.DD))
                r.PreLitAreas.Add(CalculationType.DD, new DoubleArrayWrapper(new double[2]));
        }

        /// <summary>
        /// Sets the wall, floor and ceiling reflectance of r from neighbouring elements, then the
        /// average surface reflectance. Each reflectance is 1 minus the type's
        /// WINDOW_REFLECTANCE_MODIFICATION value. For example, walls with 0.3 and 0.5 give 0.7 and
        /// 0.5, which average to 0.6. The ceiling comes from a ceiling above the room, or from a
        /// roof when there is none. Fields with no value found keep their earlier values.
        /// </summary>
        private void AssignReflectanceValues(Autodesk.Revit.DB.Architecture.Room revitRoom, Room r)
        {
            List<Autodesk.Revit.DB.Wall> roomWalls = GetRoomNeighbourWalls(revitRoom);
            Autodesk.Revit.DB.Ceiling ceilingNeighbour = GetRoomNeighbour(revitRoom, BuiltInCategory.OST_Ceilings) as Autodesk.Revit.DB.Ceiling;
            Autodesk.Revit.DB.Floor floorNeighbour = GetRoomNeighbour(revitRoom, BuiltInCategory.OST_Floors) as Autodesk.Revit.DB.Floor;
            Autodesk.Revit.DB.RoofBase roofNeighbour = GetRoomNeighbour(revitRoom, BuiltInCategory.OST_Roofs) as Autodesk.Revit.DB.RoofBase;

            double totalWallReflectance = 0;
            int wallCounter = 0;
            foreach (Autodesk.Revit.DB.Wall wl in roomWalls)
            {
                Parameter param = RevitParamHelper.GetParameterFromFamilyType(wl, BuiltInParameter.WINDOW_REFLECTANCE_MODIFICATION);
                if (param != null && param.HasValue)
                {
                    totalWallReflectance += 1 - param.AsDouble();
                    wallCounter++;
                }
            }
            
            // A zero total is treated like no data, and WallReflectance is left unchanged.
            if (wallCounter > 0 && totalWallReflectance != 0)
                r.WallReflectance = totalWallReflectance / wallCounter;

            if (floorNeighbour != null)
            {
                Parameter floorReflectanceParam = RevitParamHelper.GetParameterFromFamilyType(floorNeighbour, BuiltInParameter.WINDOW_REFLECTANCE_MODIFICATION);
                if (floorReflectanceParam != null && floorReflectanceParam.HasValue)
                    r.FloorReflectance = 1 - floorReflectanceParam.AsDouble();
            }

            if (ceilingNeighbour != null)
            {
                Parameter ceilingReflectanceParam = RevitParamHelper.GetParameterFromFamilyType(ceilingNeighbour, BuiltInParameter.WINDOW_REFLECTANCE_MODIFICATION);
                if (ceilingReflectanceParam != null && ceilingReflectanceParam.HasValue)
                    r.CeilingReflectance = 1 - ceilingReflectanceParam.AsDouble();
            }
            else if (roofNeighbour != null)
            {
                Parameter roofReflectanceParam = RevitParamHelper.GetParameterFromFamilyType(roofNeighbour, BuiltInParameter.WINDOW_REFLECTANCE_MODIFICATION);
                if (roofReflectanceParam != null && roofReflectanceParam.HasValue)
                    r.CeilingReflectance = 1 - roofReflectanceParam.AsDouble();
            }
            // The average is computed after the individual surfaces are set, so it reflects any
            // values assigned here.
            r.AvgSurfaceReflectance = r.CalculateAvgSurfReflectance(false);
        }

        /// <summary>
        /// Finds the first element of the given category directly above the room's location point,
        /// or directly below it for floors. It returns that element from the room's document, or
        /// null when nothing is hit.
        /// </summary>
        private Element GetRoomNeighbour(Autodesk.Revit.DB.Architecture.Room revitRoom, BuiltInCategory roomSurfaceType)
        {
            LocationPoint loc = revitRoom.Location as LocationPoint;

            XYZ direction = XYZ.BasisZ;
            if (roomSurfaceType == BuiltInCategory.OST_Floors)
                direction = -direction;

            var context = RevitHelper.GetFirstElementFromPoint(RevitBaseDal.document, loc.Point, direction, roomSurfaceType, FindReferenceTarget.Element, 0.001);

            if (context == null) return null;

            Reference reference = context.GetReference();

            return revitRoom.Document.GetElement(reference.ElementId);
        }

        /// <summary>
        /// Collects the walls along the room boundary, read with default boundary options. Walls
        /// are not deduplicated, so a wall bounding several segments appears once per segment and
        /// weighs more in the wall average.
        /// </summary>
        private List<Autodesk.Revit.DB.Wall> GetRoomNeighbourWalls(Autodesk.Revit.DB.Architecture.Room revitRoom)
        {
            List<Autodesk.Revit.DB.Wall> walls = new List<Autodesk.Revit.DB.Wall>();
            IList<IList<BoundarySegment>> boundingSegments = revitRoom.GetBoundarySegments(new SpatialElementBoundaryOptions());
            if (boundingSegments != null)
            {
                
                foreach (IList<BoundarySegment> iterator in boundingSegments)
                {
                    foreach (BoundarySegment bSegment in iterator)
                    {
                        Element el = revitRoom.Document.GetElement(bSegment.ElementId);
                        if (el is Autodesk.Revit.DB.Wall)
                        {
                            walls.Add(el as Autodesk.Revit.DB.Wall);
                        }
                    }
                }
            }
            return walls;
        }
        /// <summary>
        /// Returns the "building_floor_room" names of registered rooms that match the filters, as a
        /// case-insensitive set. "-1" is a wildcard for each filter, and both sides are lowercased.
        /// For example, ("-1", "l1", "-1") gives the names of all registered rooms on floor "L1" in
        /// any case. A room whose names cannot be wrapped is skipped.
        /// </summary>
        public HashSet<string> SelectNamesBy(string buildingId, string floorId, string roomId)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            buildingId = buildingId.ToLower();
            floorId = floorId.ToLower();
            roomId = roomId.ToLower();

            if (wrapper.Schema == null)
                return names;

            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> allRooms = GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            if (allRooms.Count == 0) return names;

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in allRooms)
            {
                long linkedModelElementId = kvp.Key;
                List<Autodesk.Revit.DB.Architecture.Room> rooms = kvp.Value;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);
                
                foreach (Autodesk.Revit.DB.Architecture.Room e in rooms)
                {
                    try
                    {
                        Entity se = null;
                        if (!IsRoomRegistered(e, wrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        string[] parts = wrapper.WrapName(e, se, EntityType.Room);

                        bool include = false;
                        if (buildingId == "-1" || buildingId == parts[0].ToLower())
                            if (floorId == "-1" || floorId == parts[1].ToLower())
                                if (roomId == "-1" || roomId == parts[2].ToLower())
                                    include = true;


                        if (!include) continue;

                        // The name keeps the original case of each part, while the set ignores
                        // case when checking for duplicates.
                        names.Add(string.Format("{0}_{1}_{2}", parts[0], parts[1], parts[2]));
                    }
                    catch (Exception) { }
                }
            }

            return names;
        }
        /// <summary>
        /// Builds one calculation mesh of grid points over the room's face inset from its walls.
        /// The face is turned into the room's aligned coordinate system so the grid follows the
        /// room's axes. Points inside holes are removed, the result goes back to world coordinates,
        /// and the area is reduced by the holes. Each remaining point becomes a vertex with an
        /// upward normal.
        /// </summary>
        public List<Mesh> CreateMeshByID(Room room, double spacing, IConnectionDal conn, Point3D ShiftCoord, bool loadheavydata, double offsetFromWall, bool useUniformGridPointsForRoom)
        {
            room.OffsetFace = GetRoomOffsetFace(room, offsetFromWall);
            if (room.OffsetFace == null)
                throw new Exception("Cannot get room offset face.");

            CoordinateSystem roomCS = room.GetAlignedCoordinateSystem();
            // The face is cloned so room.OffsetFace stays in world coordinates while the copy is
            // moved and tidied.
            Face localFace = Helper.CloneObject<Face>(room.OffsetFace);
            localFace.ToLocal(roomCS);
            localFace.RemoveRedundantVertices();
            localFace.JoinEnds();

            // CreateGridPoints returns the number of points created. Zero means the face is too
            // small or broken for a grid, which is an error.
            if (localFace.CreateGridPoints(spacing, spacing / 2) == 0)
                throw new ArithmeticException("Cannot create mesh grid points.");

            // Holes are copied into the same local system as the outer face so the point-in-hole
            // tests compare like with like.
            if (room.OffsetFace.InnerFaces.HasElement())
            {
                localFace.InnerFaces = new List<Face>();
                foreach (Face innerFace in room.OffsetFace.InnerFaces)
                {
                    List<Point3D> localPoints = new List<Point3D>();
                    foreach (Point3D p in innerFace.Vertecies)
                        localPoints.Add(p.ToLocal(roomCS));

                    Face localInnerFace = new Face(localPoints);
                    localInnerFace.Normal = (DrasaVan.DataAccessLayer.Framework.Vector)innerFace.Normal.Clone();
                    localInnerFace.RemoveRedundantVertices();
                    localInnerFace.JoinEnds();
                    localFace.InnerFaces.Add(localInnerFace);
                }

                // Drop grid points that fall inside holes of the room face
                HashSet<int> pointsInHoles = new HashSet<int>();
                // A point inside any hole is marked once, because the set ignores repeated
                // indices.
                for (int i = 0; i < localFace.AreaGridPoints.Count; i++)
                {
                    Point3D gridPoint = Point3D.FromLightVector(localFace.AreaGridPoints[i].Point);
                    foreach (Face innerFace in localFace.InnerFaces)
                    {
                        if (innerFace.IsWithin(gridPoint))
                            pointsInHoles.Add(i);
                    }
                }

                // Indices are removed from the highest down, so earlier removals do not shift the
                // positions still to be removed. For example, removing 5 then 2 leaves both
                // correct, while 2 then 5 would remove the wrong point.
                foreach (int index in pointsInHoles.OrderByDescending(i => i).ToList())
                    localFace.AreaGridPoints.RemoveAt(index);
            }

            // The grid face is returned to world coordinates, and its normal is set straight up
            // for the area and vertices.
            localFace.ToWorld(roomCS);
            localFace.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
            localFace.CalculateArea();
            localFace.CalculateBoundingBox();

            if (localFace.InnerFaces.HasElement())
            {
                foreach (Face innerFace in localFace.InnerFaces)
                {
                    innerFace.CalculateArea();
                    // Hole areas are taken off the outer area. For example, an outline of 50 with
                    // a hole of 4 leaves 46.
                    localFace.Area -= innerFace.Area;
                }
            }

            Mesh mesh = new Mesh();
            for (int i = 0; i < localFace.AreaGridPoints.Count; i++)
            {
                LightVector point = localFace.AreaGridPoints[i].Point;
                DrasaVan.DataAccessLayer.Framework.Vertex vertex = new DrasaVan.DataAccessLayer.Framework.Vertex(point.X, point.Y, point.Z);
                vertex.Normal = localFace.Normal.ToLightVector();
                mesh.Vertices.Add(vertex);
            }
            mesh.SurfaceArea += localFace.Area;

            return new List<Mesh> { mesh };
        }

        /// <summary>
        /// Returns the room's floor outline inset by offsetFromWall, with holes, in host world
        /// coordinates. If the offset cannot be made, the plain outline is used and the fallback is
        /// logged. Points are moved by the link transform when there is one, the outline is made
        /// anticlockwise with an upward normal, and the other keys become holes. Any exception
        /// gives an empty Face instead of null.
        /// </summary>
        public Face GetRoomOffsetFace(Room room, double offsetFromWall)
        {
            try
            {
                ElementId id = RevitHelper.ReloadId(room.Face.Id);

                Element elem = GetRoomElement(id, room.LinkedModelId);

                // offsetFromWall is converted to feet with toFoot, the unit of the Revit geometry.
                // Zero skips the offset step entirely.
                double offset = offsetFromWall * toFoot;
                var roomRevitFace = RevitRoomHelper.GetRoomFace(elem as Autodesk.Revit.DB.Architecture.Room);
                List< XYZ > outerFaceVertices = null;
                Dictionary<string, List<XYZ>> faceCoordinates = null;
                if (offset != 0)
                {
                    var res = RevitRoomHelper.GetOffsetFace(roomRevitFace, offset, RevitBaseDal.document.Application.ShortCurveTolerance, false, room.UniqueId);
                    faceCoordinates = res.Item2;
                    // A result with no "Outer" outline counts as a failed offset.
                    if (faceCoordinates == null || faceCoordinates.ContainsKey("Outer") == false)
                        Logger.Log($"Using a face without offset for {room.UniqueId}.");
                }

                if (faceCoordinates == null || faceCoordinates.ContainsKey("Outer") == false)
                    faceCoordinates = RevitRoomHelper.GetRoomFaceVertices(elem as Autodesk.Revit.DB.Architecture.Room);
                
                // Without an "Outer" entry, no face is built, and the method ends with an empty
                // Face.
                outerFaceVertices = faceCoordinates.ContainsKey("Outer") ? faceCoordinates["Outer"] : null;

                if (outerFaceVertices.HasElement())
                {
                    Transform linkedInstanceTransform = GetLinkedModelTransform(elem, room.LinkedModelId, EntityType.Room);

                    List<Point3D> fromLocalPoints = new List<Point3D>();

                    foreach (XYZ p in outerFaceVertices)
                    {
                        // A room with no link transform keeps its points as they are.
                        XYZ p2 = linkedInstanceTransform == null ? p : linkedInstanceTransform.OfPoint(p);
                        fromLocalPoints.Add(p2.ToWorldPoint());
                    }

                    Face offsetFace = new Face(fromLocalPoints);
                    offsetFace.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
                    offsetFace.MakeAntiClockWise();
                    
                    // More than one entry means holes are present alongside the "Outer" outline.
                    if (faceCoordinates.Count > 1)
                    {
                        offsetFace.InnerFaces = new List<Face>();
                        foreach(KeyValuePair<string, List<XYZ>> kvp in faceCoordinates)
                        {
                            if (kvp.Key == "Outer") continue;
                            if (kvp.Value.HasNoElement()) continue;

                            List<Point3D> fromLocalPoints2 = new List<Point3D>();
                            foreach (XYZ p in kvp.Value)
                            {
                                XYZ p2 = linkedInstanceTransform == null ? p : linkedInstanceTransform.OfPoint(p);
                                fromLocalPoints2.Add(p2.ToWorldPoint());
                            }

                            Face innerFace = new Face(fromLocalPoints2);
                            if (offsetFace.Normal != null)
                                innerFace.Normal = (DrasaVan.DataAccessLayer.Framework.Vector)offsetFace.Normal.Clone();

                            innerFace.CalculateArea();

                            // Removes potential for error list like this one:
                            // The room perimeter could not be offset by 0.1500 feet.
                            // The room perimeter could not be offset by 0.2000 feet.
                            if (innerFace.Area < 0.05)
                                continue;

                            offsetFace.InnerFaces.Add(innerFace);
                        }
                    }

                    return offsetFace;
                }
            }
            catch { }
            return new Face();
        }

        /// <summary>
        /// Places a result image on the room's inset face. When the mask face has no material yet,
        /// it creates one, lifts a copy of the face to the working-plane height, and inserts it
        /// with that material. When the face already has a material, it fits the image texture to
        /// the stored DirectShape: size from the face's bounding box in room coordinates, rotation
        /// between axes, and offset in metres. Errors are logged and give null.
        /// </summary>
        public ID InsertAndCropImage(Room room, CoordinateSystem roomCS, string resultImagePath, double transparency, IConnectionDal conn)
        {
            //For each room face with image, apply appearance, scale, rotate and offset to fit on the mask face

            Face maskFace = room.OffsetFace;
            string name = Path.GetFileNameWithoutExtension(resultImagePath);
            if (maskFace.MaterialID == null)
            {
                try
                {
                    maskFace.MaterialID = InsertMaterial(new DrasaVan.DataAccessLayer.Framework.Materials.MaterialParameters()
                    {
                        Name = name,
                        Reflectance = new LightVector(125, 125, 125),
                        Specularity = 0,
                        TransmissionSpecularity = 0
                    });

                    // This uses the working-plane height for the room's calculation type and, as
                    // Room.CalculationHeight does, falls back to the ROL height for ROLDF and the DD
                    // height otherwise. If neither key exists, the indexer throws, the catch below
                    // logs it, and null is returned with MaterialID already set.
                    double wph = room.WorkingPlaneHeights.ContainsKey(room.CalculationType)
                                ? room.WorkingPlaneHeights[room.CalculationType]
                                : room.WorkingPlaneHeights[room.CalculationType == CalculationType.ROLDF ? CalculationType.ROL : CalculationType.DD];

                    Face faceAtWPH = Helper.CloneObject<Face>(maskFace);
                    // Only the outer outline is moved by Transfer here. The holes are handled
                    // separately below.
                    faceAtWPH.Transfer(0, 0, wph);
                    if (maskFace.InnerFaces.HasElement())
                    {
                        faceAtWPH.InnerFaces = new List<Face>();
                        foreach (Face f in maskFace.InnerFaces)
                        {
                            bool outsideFace = false;
                            for (int i = 0; i < f.Vertecies.Count; i++)
                            {
                                // A hole is kept only when every edge start point lies within the
                                // mask face. A hole reaching outside it is left out of the lifted
                                // face.
                                if (maskFace.IsWithin(f.Edges[i].StartPoint) == false)
                                {
                                    outsideFace = true;
                                    break;
                                }
                            }

                            if (outsideFace)
                                continue;
                            faceAtWPH.InnerFaces.Add(Helper.CloneObject<Face>(f));
                        }

                        // The inner faces added above are clones of the mask face's holes.
                        // Transferring them moves only the copies up by the working-plane
                        // height.
                        faceAtWPH.InnerFaces.ForEach(f => f.Transfer(0, 0, wph));
                    }
                    // The new material is read back through the SessionId, which is cast to an
                    // ElementId, and kept in NativeObject for a later call.
                    Autodesk.Revit.DB.Material material = RevitBaseDal.document.GetElement((ElementId)maskFace.MaterialID.SessionId) as Autodesk.Revit.DB.Material;
                    maskFace.MaterialID.NativeObject = material;
                    // The inserted face takes the image's file name and the new material.
                    return InsertFace(faceAtWPH, name, material.Id);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"Error occurred when inserting result face for {resultImagePath}.\n");
                    return null;
                }
            }
            else
            {
                try
                {
                    ID id = maskFace.Id;
                    // The material cached in NativeObject is used first. Otherwise it is read from
                    // the document through the SessionId.
                    Autodesk.Revit.DB.Material material = (maskFace.MaterialID.NativeObject as Autodesk.Revit.DB.Material) ?? RevitBaseDal.document.GetElement((ElementId)maskFace.MaterialID.SessionId) as Autodesk.Revit.DB.Material;
                    DirectShape direct = RevitBaseDal.document.GetElement((ElementId)id.SessionId) as DirectShape;
                    // Tag and the cached material are cleared before CloneObject copies the face.
                    maskFace.Tag = null;
                    maskFace.MaterialID.NativeObject = null;

                    Face tFace = Helper.CloneObject<Face>(maskFace);
                    // The face is moved into room coordinates, where its bounding box gives the
                    // texture's width and height.
                    tFace.ToLocal(roomCS);
                    tFace.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
                    tFace.CalculateBoundingBox();

                    GeometryElement ge = direct.get_Geometry(new Options());

                    Transform pitchtransform = null;
                    XYZ trueOrigin = null;

                    // ComputeDerivatives at UV (0,0) gives the surface frame: BasisX and BasisY
                    // tangents and BasisZ normal. The centre of the UV bounding box gives the
                    // origin. Only the first face of each geometry object is read, so the values
                    // come from the last object seen.
                    foreach (GeometryObject obj in ge)
                    {
                        foreach(Autodesk.Revit.DB.Face f in (obj as Solid).Faces)
                        {
                            pitchtransform = f.ComputeDerivatives(new UV(0, 0));
                            BoundingBoxUV bb = f.GetBoundingBox();
                            trueOrigin = f.Evaluate((bb.Min + bb.Max) * 0.5);
                            break;
                        }
                    }

                    Point3D min = tFace.BoundingBox.BottomLeft, max = tFace.BoundingBox.TopRight;
                    double width = max.X - min.X;
                    double height = max.Y - min.Y;

                    // The bounding box's lower-left corner, in world coordinates, is the point the
                    // texture offset is measured from.
                    Point3D worldOrigin = min.ToWorld(roomCS);
                    roomCS.XAxis = roomCS.XAxis.ToLocal().ToVector();
                    roomCS.YAxis = roomCS.YAxis.ToLocal().ToVector();
                    roomCS.ZAxis = roomCS.ZAxis.ToLocal().ToVector();
                    CoordinateSystem screenCS = new CoordinateSystem(trueOrigin.ToPoint3D(), pitchtransform.BasisX.ToVector(), pitchtransform.BasisY.ToVector(), pitchtransform.BasisZ.ToVector());
                                    
                    // The rotation is the unsigned angle between the room's X axis and the shape's
                    // U direction, signed by the Z of their cross product. For example, a room X
                    // of (1,0,0) against (0,1,0) gives +90 degrees, and against (0,-1,0) it gives
                    // -90.
                    double rotation = roomCS.XAxis.ToLightVector().Angle(screenCS.XAxis.ToLightVector());

                    rotation = roomCS.XAxis.ToLightVector().Cross(screenCS.XAxis.ToLightVector()).Z > 0 ? rotation : -rotation;
                    // The corner is expressed in the shape's frame, then each component is
                    // converted from feet to metres for the texture offset.
                    Point3D aligningOffset = worldOrigin.ToLocal().ToPoint3D().ToLocal(screenCS);
                    aligningOffset.X = Helper.FootToMeter(aligningOffset.X);
                    aligningOffset.Y = Helper.FootToMeter(aligningOffset.Y);
                    aligningOffset.Z = Helper.FootToMeter(aligningOffset.Z);

                    // The texture is scaled to the bounding box width and height, does not repeat
                    // in U or V, and is turned by the rotation angle normalized to 360 degrees.
                    Dictionary<string, object> revitParamNameToValMap = new Dictionary<string, object>
                            {
                                { "generic_transparency", transparency},
                                { "UnifiedBitmap.UnifiedbitmapBitmap", resultImagePath},
                                { "UnifiedBitmap.TextureRealWorldScaleX", width},
                                { "UnifiedBitmap.TextureRealWorldScaleY", height},
                                { "UnifiedBitmap.TextureURepeat", false},
                                { "UnifiedBitmap.TextureVRepeat", false},
                                { "UnifiedBitmap.TextureWAngle", Helper.Normalize(Helper.ToDegree(rotation), annulus:360)},
                                { "UnifiedBitmap.TextureRealWorldOffsetX", aligningOffset.X },
                                { "UnifiedBitmap.TextureRealWorldOffsetY", aligningOffset.Y }
                            };
                    RevitBaseDal.RevitVersionHandler?.SetTextureProperties(material, RevitBaseDal.document, name, revitParamNameToValMap);

                    return id;

                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"Error occurred when inserting result face for {resultImagePath}.\n");
                    return null;
                }
            }
        }

        /// <summary>
        /// Works like InsertAndCropImage, but for any result face. On the first call it creates a
        /// material and inserts a copy moved along the face normal by its Elevation. On later calls
        /// it fits the image texture to the stored DirectShape in the given coordinate system, with
        /// transparency fixed at 0. Errors are logged and give null.
        /// </summary>
        public ID InsertResultImage(Face resultFace, CoordinateSystem originalCS, string resultImagePath, IConnectionDal conn)
        {
            //For each room face with image, apply appearance, scale, rotate and offset to fit on the mask face

            string name = Path.GetFileNameWithoutExtension(resultImagePath);
            if (resultFace.MaterialID == null)
            {
                try
                {
                    Autodesk.Revit.DB.Material material = RevitHelper.CreateMaterial(RevitBaseDal.document, new DrasaVan.DataAccessLayer.Framework.Materials.MaterialParameters()
                    {
                        Name = name,
                        Reflectance = new LightVector(125, 125, 125),
                        Specularity = 0,
                        TransmissionSpecularity = 0
                    });

                    resultFace.MaterialID = Wrapper.WrapEntity.WrapId(material.Id);
                    resultFace.MaterialID.NativeObject = material;

                    Face faceAtWPH = Helper.CloneObject<Face>(resultFace);
                    // The copy is moved along its own normal, so faces that are not horizontal are
                    // raised off their surface rather than straight up.
                    Vector offsetFromFace = faceAtWPH.Normal.Multiply(resultFace.Elevation);
                    faceAtWPH.Transfer(offsetFromFace.X, offsetFromFace.Y, offsetFromFace.Z);
                    if (resultFace.InnerFaces.HasElement())
                    {
                        faceAtWPH.InnerFaces = new List<Face>();
                        // The holes added are the result face's own objects, so the Transfer on
                        // the next line also moves them on resultFace.
                        resultFace.InnerFaces.ForEach(f => faceAtWPH.InnerFaces.Add(f));
                        faceAtWPH.InnerFaces.ForEach(f => f.Transfer(offsetFromFace.X, offsetFromFace.Y, offsetFromFace.Z));
                    }

                    return InsertFace(faceAtWPH, name, material.Id);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"Error occurred when inserting room face for result {name}.\n");
                    return null;
                }
            }
            else
            {
                try
                {
                    ID id = resultFace.Id;
                    Autodesk.Revit.DB.Material material = resultFace.MaterialID.NativeObject as Autodesk.Revit.DB.Material;
                    DirectShape direct = RevitBaseDal.document.GetElement((ElementId)id.SessionId) as DirectShape;
                    resultFace.Tag = null;
                    resultFace.MaterialID.NativeObject = null;

                    Face tFace = Helper.CloneObject<Face>(resultFace);
                    LightVector normal = tFace.Normal.ToLightVector();
                    tFace.ToLocal(originalCS);
                    tFace.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
                    tFace.CalculateBoundingBox();

                    GeometryElement ge = direct.get_Geometry(new Options());

                    Transform pitchtransform = null;
                    XYZ trueOrigin = null;

                    foreach (GeometryObject obj in ge)
                    {
                        // Geometry objects that are not solids are skipped.
                        Solid direct_face = obj as Solid;
                        if (direct_face != null)
                            foreach (Autodesk.Revit.DB.Face f in direct_face.Faces)
                            {
                                pitchtransform = f.ComputeDerivatives(new UV(0, 0));
                                BoundingBoxUV bb = f.GetBoundingBox();
                                trueOrigin = f.Evaluate((bb.Min + bb.Max) * 0.5);
                                break;
                            }
                    }

                    Point3D min = tFace.BoundingBox.BottomLeft, max = tFace.BoundingBox.TopRight;
                    double width = max.X - min.X;
                    double height = max.Y - min.Y;

                    Point3D worldOrigin = min.ToWorld(originalCS);
                    originalCS.XAxis = originalCS.XAxis.ToLocal().ToVector();
                    originalCS.YAxis = originalCS.YAxis.ToLocal().ToVector();
                    originalCS.ZAxis = originalCS.ZAxis.ToLocal().ToVector();
                    CoordinateSystem screenCS = new CoordinateSystem(trueOrigin.ToPoint3D(), pitchtransform.BasisX.ToVector(), pitchtransform.BasisY.ToVector(), pitchtransform.BasisZ.ToVector());

                    double rotation = originalCS.XAxis.ToLightVector().Angle(screenCS.XAxis.ToLightVector());

                    // The sign comes from the cross product dotted with the face normal, so the
                    // rotation direction holds for tilted faces too.
                    rotation = originalCS.XAxis.ToLightVector().Cross(screenCS.XAxis.ToLightVector()).Dot(normal) < 0 ? -rotation : rotation;
                    Point3D aligningOffset = worldOrigin.ToLocal().ToPoint3D().ToLocal(screenCS);
                    aligningOffset.X = Helper.FootToMeter(aligningOffset.X);
                    aligningOffset.Y = Helper.FootToMeter(aligningOffset.Y);
                    aligningOffset.Z = Helper.FootToMeter(aligningOffset.Z);

                    Dictionary<string, object> revitParamNameToValMap = new Dictionary<string, object>
                            {
                                { "generic_transparency", 0},
                                { "UnifiedBitmap.UnifiedbitmapBitmap", resultImagePath},
                                { "UnifiedBitmap.TextureRealWorldScaleX", width},
                                { "UnifiedBitmap.TextureRealWorldScaleY", height},
                                { "UnifiedBitmap.TextureURepeat", false},
                                { "UnifiedBitmap.TextureVRepeat", false},
                                { "UnifiedBitmap.TextureWAngle", Helper.Normalize(Helper.ToDegree(rotation), annulus:360)},
                                { "UnifiedBitmap.TextureRealWorldOffsetX", aligningOffset.X },
                                { "UnifiedBitmap.TextureRealWorldOffsetY", aligningOffset.Y }
                            };
                    RevitBaseDal.RevitVersionHandler?.SetTextureProperties(material, RevitBaseDal.document, name, revitParamNameToValMap);

                    return id;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"Error occurred when inserting room face for result {name}.\n");
                    return null;
                }
            }
        }
        #endregion


        /// <summary>
        /// Returns ids for rooms in the host and links that are not yet registered, or for every
        /// room when layerName is not "rooms". Each ID carries a preview Room in NativeObject with
        /// link info, level name, type and design option. Its name is the room Number, or the
        /// unmarked-room prefix with RoomAttribute set when the Number is empty. It returns null
        /// when there are no placed rooms.
        /// </summary>
        public override ID[] GetAllEntities(string layerName)
        {
            bool layerNameMatches = layerName == "rooms";
            List<ID> roomIds = new List<ID>();
            Schema schema = RevitSchemaHelper.CreateSchema("ROOM", RevitBaseDal.roomSchemaGuid);

            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> allRooms = GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            if (allRooms.Count == 0) return null;

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in allRooms)
            {
                long linkedModelElementId = kvp.Key;
                List<Autodesk.Revit.DB.Architecture.Room> rooms = kvp.Value;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Autodesk.Revit.DB.Architecture.Room r in rooms)
                {
                    Entity se = null;

                    // The check uses a schema named "ROOM" built here, not the wrapper's schema.
                    if (!IsRoomRegistered(r, schema, ref se, linkedModelElementId, linkedModelSchemaEntities) || !layerNameMatches)
                    {
                        Room wrappedR = new Room();
                        ID rId = Wrapper.WrapEntity.WrapId(r.Id);
                        RevitBaseDal.SetLinkedModelInfo(r, linkedModelElementId, wrappedR);
                        wrappedR.FloorName = RevitRoomHelper.GetRoomLevelName(r);
                        if (r == null || String.IsNullOrWhiteSpace(r.Number))
                        {
                            wrappedR.Name = RevitRoomHelper.GetUnMarkedRoomNamePrefix(r);
                            wrappedR.RoomAttribute = true;
                        }
                        else
                            wrappedR.Name = r.Number;
                        wrappedR.RoomType = r == null ? "Undefined" : RevitParamHelper.GetBuiltInParameterValue(r, BuiltInParameter.ROOM_DEPARTMENT, "Undefined");
                        wrappedR.DesignOptionName = Wrapper.WrapEntity.GetDesignOptionName(r.DesignOption);
                        rId.NativeObject = wrappedR;

                        roomIds.Add(rId);
                    }
                }
            }
            return roomIds.ToArray();
        }

        /// <summary>
        /// Asks the user to pick elements and returns ids for the picked rooms that are not yet
        /// registered, each with a preview Room in NativeObject. Host picks use a filter built from
        /// filterType and exclusionTypes, while linked picks use the linked room filter. It returns
        /// null when nothing was picked.
        /// </summary>
        public override ID[] GetPickedEntities(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            ISelectionFilterDal filter;
            Dictionary<long, List<Element>> pickedElements = null;
            Schema schema = RevitSchemaHelper.CreateSchema("ROOM", RevitBaseDal.roomSchemaGuid);

            if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels)
            {
                filter = new LinkedModelRoomSelectionFilter();
                pickedElements = PickObjectsFromLinkedModel(RevitBaseDal.uiDocument.Selection, filter, msg);
            }
            else
            {
                filter = CreateSelectionFilterDalInstance(filterType, exclusionTypes);
                pickedElements = PickObjectsFromHostModel(RevitBaseDal.uiDocument.Selection, filter, msg);
            }

            if (pickedElements.HasNoElement()) return null;

            List<ID> roomIds = new List<ID>();
            foreach (KeyValuePair<long, List<Element>> kvp in pickedElements)
            {
                long linkedModelElementId = kvp.Key;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Element e in kvp.Value)
                {
                    ID rId = Wrapper.WrapEntity.WrapId(e.Id);
                    if (rId == null) continue;

                    Entity se = null;
                    // Registered rooms are skipped here, the reverse of the Select methods,
                    // because only new rooms are offered for registration.
                    if (IsRoomRegistered(e, schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                    Autodesk.Revit.DB.Architecture.Room r = e as Autodesk.Revit.DB.Architecture.Room;
                    Room wrappedR = new Room();

                    if (RevitBaseDal.EnableSelectEntitiesOnLinkedModels && linkedModelElementId != -1)
                    {
                        // Makes sure the picked link's rooms are in the cache. An empty cache is
                        // rebuilt for all links, and a cache missing this link has only this link
                        // added.
                        if (RevitBaseDal.linkedModelRoomsById.HasNoElement())
                            GetAllRevitRooms(true);
                        else if (!RevitBaseDal.linkedModelRoomsById.ContainsKey(linkedModelElementId))
                            AddLinkInstanceRoomsToCache(linkedModelElementId);
                    }

                    RevitBaseDal.SetLinkedModelInfo(r, linkedModelElementId, wrappedR);
                    wrappedR.FloorName = RevitRoomHelper.GetRoomLevelName(r);
                    if (r == null || String.IsNullOrWhiteSpace(r.Number))
                    {
                        wrappedR.Name = RevitRoomHelper.GetUnMarkedRoomNamePrefix(r);
                        wrappedR.RoomAttribute = true;
                    }
                    else
                        wrappedR.Name = r.Number;
                    wrappedR.RoomType = r == null ? "Undefined" : RevitParamHelper.GetBuiltInParameterValue(r, BuiltInParameter.ROOM_DEPARTMENT, "Undefined");
                    wrappedR.DesignOptionName = Wrapper.WrapEntity.GetDesignOptionName(r.DesignOption);
                    rId.NativeObject = wrappedR;

                    roomIds.Add(rId);
                }
            }
            return roomIds.ToArray();
        }

        /// <summary>
        /// Lists placed rooms per model: the host under -1, which is always present even when
        /// empty, and each loaded link that has at least one placed room, under its instance id. It
        /// also replaces RevitBaseDal.linkedModelRoomsById with a new map of those links on every
        /// call. When getRoomsFromLinks is false, that map is left empty.
        /// </summary>
        public Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> GetAllRevitRooms(bool getRoomsFromLinks)
        {
            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> roomsByModel = new Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>>();

            List<Autodesk.Revit.DB.Architecture.Room> hostRooms = new List<Autodesk.Revit.DB.Architecture.Room>();
            foreach (Element e in new FilteredElementCollector(RevitBaseDal.document).OfCategory(BuiltInCategory.OST_Rooms))
            {
                Autodesk.Revit.DB.Architecture.Room room = e as Autodesk.Revit.DB.Architecture.Room;
                if (room != null && room.Location != null)
                    hostRooms.Add(room);
            }
            roomsByModel[-1] = hostRooms;

            // A new map is created on each call, so links that are no longer present drop out of
            // the cache.
            RevitBaseDal.linkedModelRoomsById = new Dictionary<long, LinkedModelInfo>();

            if (getRoomsFromLinks)
            {
                using (FilteredElementCollector linkCollector = new FilteredElementCollector(RevitBaseDal.document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
                {
                    foreach (RevitLinkInstance link in linkCollector.ToElements())
                    {
                        List<Autodesk.Revit.DB.Architecture.Room> linkedRooms = new List<Autodesk.Revit.DB.Architecture.Room>();
                        Document linkDocument = link.GetLinkDocument();
                        // An unloaded link has no document and is skipped.
                        if (linkDocument == null) continue;

                        FilteredElementCollector roomCollector = new FilteredElementCollector(linkDocument).OfCategory(BuiltInCategory.OST_Rooms);
                        long linkId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(link.Id);

                        // A trailing ".rvt" is removed from the title, ignoring case. For example,
                        // "Tower.RVT" becomes "Tower".
                        string fileName = linkDocument.Title;
                        if (fileName.ToLower().EndsWith(".rvt"))
                            fileName = Path.GetFileNameWithoutExtension(fileName);

                        LinkedModelInfo linkInfo = new LinkedModelInfo()
                        {
                            FileName = fileName,
                            ElementId = linkId,
                            Document = linkDocument,
                            ModelElementInHost = RevitBaseDal.document.GetElement(link.Id)
                        };
                        // The link instance's Mark parameter is stored with the link's info, or an
                        // empty string when it has none.
                        linkInfo.Mark = RevitParamHelper.GetBuiltInParameterValue(linkInfo.ModelElementInHost, BuiltInParameter.ALL_MODEL_MARK, "");

                        foreach (Element e in roomCollector)
                        {
                            Autodesk.Revit.DB.Architecture.Room room = e as Autodesk.Revit.DB.Architecture.Room;
                            if (room != null && room.Location != null)
                            {
                                linkedRooms.Add(room);
                                linkInfo.LinkedEntities.Add(RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(room.Id));
                            }
                        }

                        // Links without placed rooms are neither returned nor cached.
                        if (linkedRooms.HasElement())
                        {
                            roomsByModel[linkId] = linkedRooms;
                            RevitBaseDal.linkedModelRoomsById[linkId] = linkInfo;
                        }
                    }
                }
            }

            return roomsByModel;
        }

        /// <summary>
        /// Returns the distinct names of registered rooms, ignoring case, sorted with
        /// SortByAlphaNumericRule. A room with a blank name, or one that fails to wrap, is left
        /// out. A fresh room wrapper is built for the lookups, bound to the current document.
        /// </summary>
        public override List<string> GetAllNamesFromEntities()
        {
            HashSet<string> layerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var rmWrapper = new ZallaRia.DataAccessLayer.Wrapper.WrapRoom(doc: RevitBaseDal.document, RevitBaseDal.roomSchemaGuid);
            Dictionary<long, List<Autodesk.Revit.DB.Architecture.Room>> allRooms = GetAllRevitRooms(RevitBaseDal.IncludeRegisteredEntitiesOnLinkedModels);

            if (allRooms.Count() == 0) return Helper.SortByAlphaNumericRule(layerNames);

            foreach (KeyValuePair<long, List<Autodesk.Revit.DB.Architecture.Room>> kvp in allRooms)
            {
                long linkedModelElementId = kvp.Key;
                List<Autodesk.Revit.DB.Architecture.Room> rooms = kvp.Value;
                Dictionary<long, Entity> linkedModelSchemaEntities = null;
                if (linkedModelElementId != -1)
                    linkedModelSchemaEntities = revitLinkedEntityDal.GetLinkedModelEntities(RevitBaseDal.linkedRoomDS, linkedModelElementId);

                foreach (Autodesk.Revit.DB.Architecture.Room e in rooms)
                {
                    try
                    {
                        Entity se = null;
                        if (!IsRoomRegistered(e, rmWrapper.Schema, ref se, linkedModelElementId, linkedModelSchemaEntities)) continue;

                        string name = rmWrapper.WrapEntityName(e, se, EntityType.Room);
                        if (String.IsNullOrWhiteSpace(name)) continue;

                        layerNames.Add(name);
                    }
                    catch { }
                }
            }

            return Helper.SortByAlphaNumericRule(layerNames);
        }

        #region Custom Methods

        /// <summary>
        /// Tells whether a room is registered and returns its entity through schemaEntity. For a
        /// host room (-1), the entity must exist on the element. For a linked room, the room's
        /// element id, as a long, must be a key in the link's entity map. A null element, or a
        /// linked room with an empty or missing map, gives false.
        /// </summary>
        public bool IsRoomRegistered(Element element, ExtensibleStorage.Schema schema, ref Entity schemaEntity, long linkedModelElementId, Dictionary<long, Entity> entitiesMap)
        {
            if (element == null) return false;

            long elemId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Id);
            if (linkedModelElementId == -1)
            {
                if (HasSchema(element, RevitBaseDal.roomSchemaGuid, ref schemaEntity, schema))
                    return true;
            }
            else if (entitiesMap.HasElement() && entitiesMap.ContainsKey(elemId))
            {
                schemaEntity = entitiesMap[elemId];
                return true;
            }
         
            return false;
        }

        /// <summary>
        /// Returns the Revit room for an element id in the host (-1) or in the given link, or null
        /// when the element is missing or is not a room.
        /// </summary>
        private Autodesk.Revit.DB.Architecture.Room GetRoomElement(ElementId elementId, long linkedModelElementId)
        {
            // The linked rooms' cache is emptied when a view of another document is activated; a linked room read
            // after that (from a group, a reload) fills it again, as linked picks do, instead of falling back to the host.
            if (linkedModelElementId != -1 && RevitBaseDal.linkedModelRoomsById.HasNoElement())
                GetAllRevitRooms(true);
            Autodesk.Revit.DB.Element element = GetComputableEntityElement(elementId, linkedModelElementId, RevitBaseDal.linkedModelRoomsById);
            if(element != null)
                return element as Autodesk.Revit.DB.Architecture.Room;
            return null;
        }

        /// <summary>
        /// Adds one link instance's placed rooms to the existing cache without rebuilding the other
        /// links, and returns those rooms. It returns null when the instance is not found, is
        /// unloaded, has no placed rooms, or an error occurs.
        /// </summary>
        private List<Autodesk.Revit.DB.Architecture.Room> AddLinkInstanceRoomsToCache(long linkedModelElementId)
        {
            try
            {
                using (FilteredElementCollector linkCollector = new FilteredElementCollector(RevitBaseDal.document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
                {
                    foreach (RevitLinkInstance link in linkCollector.ToElements())
                    {
                        List<Autodesk.Revit.DB.Architecture.Room> linkedRooms = new List<Autodesk.Revit.DB.Architecture.Room>();
                        Document linkDocument = link.GetLinkDocument();
                        // Only the link instance whose id matches is read. All others are passed
                        // over.
                        if (linkDocument == null || RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(link.Id) != linkedModelElementId) continue;

                        FilteredElementCollector roomCollector = new FilteredElementCollector(linkDocument).OfCategory(BuiltInCategory.OST_Rooms);
                        long linkId = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(link.Id);

                        string fileName = linkDocument.Title;
                        if (fileName.ToLower().EndsWith(".rvt"))
                            fileName = Path.GetFileNameWithoutExtension(fileName);

                        LinkedModelInfo linkInfo = new LinkedModelInfo()
                        {
                            FileName = fileName,
                            ElementId = linkId,
                            Document = linkDocument,
                            ModelElementInHost = RevitBaseDal.document.GetElement(link.Id)
                        };
                        linkInfo.Mark = RevitParamHelper.GetBuiltInParameterValue(linkInfo.ModelElementInHost, BuiltInParameter.ALL_MODEL_MARK, "");

                        foreach (Element e in roomCollector)
                        {
                            Autodesk.Revit.DB.Architecture.Room room = e as Autodesk.Revit.DB.Architecture.Room;
                            if (room != null && room.Location != null)
                            {
                                linkedRooms.Add(room);
                                linkInfo.LinkedEntities.Add(RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(room.Id));
                            }
                        }

                        if (linkedRooms.HasElement())
                        {
                            // The cache is updated in place, so entries already cached for other
                            // links stay as they were.
                            RevitBaseDal.linkedModelRoomsById[linkedModelElementId] = linkInfo;
                            return linkedRooms;
                        }
                    }
                }
            }
            catch { }

            return null;
        }
        #endregion
    }
}
