/*
 * Prepares rooms, windows and facade meshes as input for a lighting calculation. GetInstance uses
 * reflection to pick a concrete subclass for a calculation type and stores that type on it. The
 * public PrepareEntity then resolves the selection mode, loads facade meshes for facade work, and
 * hands off to the subclass's abstract PrepareEntity. Subclasses call GetRooms and GetWindows,
 * which load entities, set their calculation points and can shift them by an offset. Rooms go
 * through LoadRooms and then PrepareRooms, which runs a per-room step inside one database
 * transaction, and the UI base, business objects and connection are created on first use and
 * cached per instance.
 */
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WriteResults;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ookii.Dialogs.Wpf;

using static BridaNex.Helper;

namespace ZENVELOR.GetEntity
{
    public abstract class GetEntityBase
    {
        /// <summary>
        /// Filled on first access through the uiBase property, so reading this field directly can
        /// give null.
        /// </summary>
        private ZENVELORBase uibase;
        private RoomBll roombll;
        private WindowBll winbll;
        private AmenityBll amenitybll;
        /// <summary>
        /// Shared by PrepareRooms and the room mesh creation in LoadRooms. PrepareRooms disposes it
        /// after each run but never clears this field, so the next access returns the same object.
        /// </summary>
        private IConnectionDal _conn;

        /// <summary>
        /// GetInstance sets this right after construction. It selects the WriteResultsInstance and
        /// decides whether PrepareRooms checks rooms for windows.
        /// </summary>
        protected CalculationType calculationType;// overriden in sub class
        /// <summary>
        /// Created once on first read of WriteResultsInstance, so changing calculationType
        /// afterwards does not replace it.
        /// </summary>
        private WriteResultsBase writeresultsinstance;

        /// <summary>
        /// Raised with a progress message the first time LoadRooms has to build a room mesh, and
        /// raised again with an empty string when loading ends.
        /// </summary>
        public EventHandler<string> CreateRoomMeshEvent;
        /// <summary>
        /// Subclass hook; the public PrepareEntity returns its result whenever no facade test
        /// points were counted.
        /// </summary>
        abstract protected int PrepareEntity(SelectionMode selectMode, string groupName, ServiceDetails serviceDetails);//SketchupGroupName
        public abstract Regulations GetRegulation();// The Regulation is overridden in subclasses

        protected ZENVELORBase uiBase
        {
            get
            {
                // The first access fetches the shared instance and initializes it with null; later
                // accesses return the cached field and do not initialize again.
                if (uibase == null)
                {
                    uibase = ZENVELORBase.GetInstance();
                    uibase.Initialize(null);
                }
                return uibase;
            }
        }
        /// <summary>
        /// Each business object is taken from the UI base on first use and kept for the life of
        /// this instance.
        /// </summary>
        protected RoomBll roomBll => roombll ?? (roombll = uiBase.RoomBll);
        protected WindowBll winBll => winbll ?? (winbll = uiBase.WindowBll);
        protected AmenityBll amenityBll => amenitybll ?? (amenitybll = uiBase.AmenityBll);
        protected IConnectionDal conn
        {
            get
            {
                if (_conn == null)
                {
                    // The 'as' cast yields null if the factory object is not an IConnectionDal,
                    // and the next access then asks the factory again.
                    _conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                }
                return _conn;
            }
        }

        /// <summary>
        /// Gets WriteResultsInstance based on the CalculationType for subclasses
        /// </summary>
        public WriteResultsBase WriteResultsInstance
        {
            get
            {
                if (writeresultsinstance == null)
                {
                    // This depends on calculationType being set already; GetInstance assigns it
                    // before any caller can read this property.
                    writeresultsinstance = WriteResultsFactory.CreateInstance(calculationType);
                }

                return writeresultsinstance;
            }
        }

        /// <summary>
        /// Gets instance based on CalculationType
        /// </summary>
        /// <param name="calcType">CalculationType</param>
        /// <returns>GetEntityBase instance</returns>
        public static GetEntityBase GetInstance(CalculationType calcType)
        {
            string assemblyname = "ZENVELOR";
            string nameSpace = "ZENVELOR";
            string typeName;

            // The product only changes the lookup for FacadeVisualDepth; every other case uses the
            // ZENVELOR names.
            var product = GetProductName();
            // Several calculation types share one preparation class. RoofSun maps to GetRoofLight,
            // the 2014 variants and RoomRadiation map to their base class, VisualDepth and ROLDF map
            // to GetDF, and ASE and UDI to GetSDA. Only FacadeVisualDepth under Sketchup is looked
            // up in another assembly.
            switch (calcType)
            {
                case CalculationType.FacadeVisualDepth:
                    if (product == Product.Sketchup)
                    {
                        assemblyname = "SELLARIOSketchupUI";
                        nameSpace = "SELLARIOSketchupUI";                        
                    }
                    // Under Sketchup this yields
                    // "SELLARIOSketchupUI.GetEntity.GetFacadeVisualDepth,SELLARIOSketchupUI"; on
                    // other products it stays in ZENVELOR.
                    typeName = string.Format("Get{0}", calcType);
                    break;
                case CalculationType.RoofSun:
                    typeName = string.Format("Get{0}", CalculationType.ROOFLIGHT);
                    break;
                case CalculationType.TotalSun:
                case CalculationType.TotalSun2014:
                    typeName = string.Format("Get{0}", CalculationType.TotalSun);
                    break;
                case CalculationType.VisualDepth:
                case CalculationType.ROLDF:
                    typeName = "GetDF";
                    break;
                case CalculationType.ASE:
                case CalculationType.UDI:
                    typeName = "GetSDA";
                    break;
                // DD and Depravity share the ROL preparation class, and Visualisation further down
                // uses the VSC class.
                case CalculationType.DD:
                case CalculationType.Depravity:
                    typeName = string.Format("Get{0}", CalculationType.ROL);
                    break;
                case CalculationType.Visualisation:
                    typeName = string.Format("Get{0}", CalculationType.VSC);
                    break;
                case CalculationType.RoomSunlight:
                case CalculationType.RoomSunlight2014:
                case CalculationType.RoomRadiation:
                    typeName = string.Format("Get{0}", CalculationType.RoomSunlight);
                    break;
                case CalculationType.RoomRadiationPhysical:
                    typeName = string.Format("Get{0}", CalculationType.RoomRadiationPhysical);
                    break;
                // Any other type uses its own enum name, so such a type needs a class named Get
                // followed by that name in the ZENVELOR.GetEntity namespace.
                default:
                    typeName = string.Format("Get{0}", calcType);
                    break;
            }

            // The type string has the form "<prefix>.GetEntity.<TypeName>,<assembly>". The value
            // in assemblyname is the namespace prefix, and the value in nameSpace is the assembly
            // name. For example, RoomSunlight2014 on a non-Sketchup product resolves to
            // "ZENVELOR.GetEntity.GetRoomSunlight,ZENVELOR". If no type matches, Type.GetType
            // returns null and Activator.CreateInstance throws.
            var instance = Activator.CreateInstance(Type.GetType(assemblyname + ".GetEntity." + typeName + ","+ nameSpace)) as GetEntityBase;
            // The instance keeps the requested type, not the mapped one, so GetDF serving ROLDF
            // sees ROLDF. If the created type is not a GetEntityBase, the 'as' cast gives null and
            // this line throws.
            instance.calculationType = calcType;
            return instance;
        }

        /// <summary>
        /// Public entry point, returning either a facade test point count or the subclass result.
        /// </summary>
        public int PrepareEntity(string groupName, ServiceDetails serviceDetails)
        {
            // Null details return 0 without reaching the subclass hook.
            if (serviceDetails == null)
            {
                return 0;
            }

            int totalTestPoints = 0;
            // Throws here on a null group name before any entity is loaded.
            SelectionMode mode = GetSelectionMode(groupName);

            if (serviceDetails.SelectionEntityType == EntityType.Facade)
            {
                //Always Get All Facades.
                string facadeMeshFolder = amenityBll.DocumentMeshFolder;
                // The group name doubles as the mesh file name, so a facade group must match a
                // saved .MSH file.
                serviceDetails.Meshes = GetFacadeMeshes(facadeMeshFolder, groupName, serviceDetails.MovingOffset, serviceDetails.IsModelMoved);

                if (serviceDetails.Meshes == null)
                { throw new Exception("The Facade is not recognised. Try re registering the Facade"); }

                // The count follows the chosen mode. For example, meshes with 100 and 50 vertices
                // give 150 test points in vertex mode, while quad mode sums quad counts instead.
                // Every mesh gets the same VertexBased flag.
                serviceDetails.VertexCalculation = uiBase.FacadeVertexCalculation;
                if (serviceDetails.VertexCalculation)
                {
                    totalTestPoints = serviceDetails.Meshes.Sum(m => m.Vertices.Count);
                    serviceDetails.Meshes.ForEach(m => m.VertexBased = true);
                }
                else
                {
                    totalTestPoints = serviceDetails.Meshes.Sum(m => m.Quads.Count);
                    serviceDetails.Meshes.ForEach(m => m.VertexBased = false);
                }

                // Facades ignore the mode derived from the group name and always use All.
                mode = SelectionMode.All;
            }

            // The subclass hook runs in every case, facade or not.
            var langID = PrepareEntity(mode, groupName, serviceDetails);

            // Facade test points take precedence. A zero count, as for non-facade work or facade
            // meshes with no vertices or quads, returns the hook's value instead.
            if (totalTestPoints == 0)
            { return langID; }
            return totalTestPoints;
        }

        /// <summary>
        /// The default returns null, so callers get a list only from subclasses that override this.
        /// </summary>
        public virtual List<T> PrepareEntity<T>(List<T> compEntities, Point3D offset)
        { return null; }

        /// <summary>
        /// Returns SelectedObjects, if the name is "Selected", otherwise Allobjects.
        /// </summary>
        /// <param name="groupName">group name;</param>
        /// <returns>SelectionMode</returns>
        public SelectionMode GetSelectionMode(string groupName)
        {
            // A null name throws. The comparison lowercases the name, so "Select" and "SELECT"
            // both mean selected objects, and every other name, including an empty one, means all
            // objects.
            if (groupName == null)
            { throw new Exception("Please select a valid group"); }

            if (groupName.ToLower() == "select")
            {
                return SelectionMode.SelectedObjects;
            }
            else
            {
                return SelectionMode.AllObjects;
            }
        }

        /// <summary>
        /// Returns list of diagram types by examing the window list
        /// </summary>
        /// <param name="wins">the windows</param>
        /// <returns>List of Diagram types</returns>
        protected List<Diagram_Type> GetDiagramTypes(List<Window> wins)
        {
            var diagramTypes = new List<Diagram_Type>();
            if (wins != null)
            {
                // checks for roof lights
                if (wins.FirstOrDefault(w => w.IsRoofLight) != null)
                {
                    diagramTypes.Add(Diagram_Type.RoofLight);
                }

                // checks for vertical wins
                if (wins.FirstOrDefault(w => !w.IsRoofLight) != null)
                {
                    diagramTypes.Add(Diagram_Type.VerticalWindow);
                }
            }
            return diagramTypes;
        }

        /// <summary>
        /// Returns list of diagram types by examing the room list
        /// </summary>
        /// <param name="rooms">the rooms</param>
        /// <returns>List of Diagram types</returns>
        protected List<Diagram_Type> GetDiagramTypes(List<Room> rooms)
        {
            var diagramTypes = new List<Diagram_Type>();
            if (rooms != null)
            {
                // checks for roof lights
                if (rooms.FirstOrDefault(r => r.Windows.FirstOrDefault(w => w.IsRoofLight) != null) != null)
                {
                    diagramTypes.Add(Diagram_Type.RoofLight);
                }

                // checks for vertical wins
                if (rooms.FirstOrDefault(r => r.Windows.FirstOrDefault(w => !w.IsRoofLight) != null) != null)
                {
                    diagramTypes.Add(Diagram_Type.VerticalWindow);
                }
            }
            return diagramTypes;
        }
        /// <summary>
        /// Gets Meshes for Facades of different geometries
        /// </summary>
        /// <param name="meshfolder">mesh folder name</param>
        /// <param name="groupname">group name(selected)</param>
        /// <param name="offset">The point3D Offset</param>
        /// <param name="shifted">bool shifted</param>
        /// <returns></returns>
        protected List<Mesh> GetFacadeMeshes(string meshfolder, string groupname, Point3D offset, bool shifted)
        {
            // For example, a folder "M" and group "F1" read "M/Facades/F1.MSH".
            string filepath = Path.Combine(meshfolder, "Facades", groupname + ".MSH");
            List<Mesh> meshes = ProtoBufHelper.DeSerialize<List<Mesh>>(filepath);

            // A missing or empty file returns null, which the public PrepareEntity turns into an
            // exception.
            if (meshes == null || meshes.Count == 0)
            {
                return null;
            }

            // Every mesh takes the group name, whatever name was stored in the file.
            meshes.ForEach(m => m.Name = groupname);

            if (shifted)
            {
                foreach (var mesh in meshes)
                {
                    // Shifting Vertices
                    mesh.Vertices.ForEach(v => v.Point.TransferFrom(offset));

                    // shifting the centrepoint of quads
                    foreach (Quad quad in mesh.Quads)
                    {
                        quad.Face.Centre.TransferFrom(offset);
                    }
                }
            }
            return meshes;
        }

        /// <summary>
        /// Gets a list of rooms
        /// </summary>
        /// <param name="rooms">List of rooms</param>
        /// <param name="type"> The CalculationType.</param>
        /// <param name="offset">The offset</param>
        /// <param name="shifted">to shift or not.</param>
        /// <returns>List of rooms</returns>
        public List<Room> GetRooms(List<Room> rooms, CalculationType type, Point3D offset, bool shifted, double offsetFromWall=0)
        {
            // Reload gives back a new list that replaces the argument, so callers must use the
            // returned list.
            rooms = roomBll.Reload(rooms,true);
            LoadRooms(rooms, type, offset, shifted, offsetFromWall);
            return rooms;
        }

        /// <summary>
        /// Gets a list of rooms
        /// </summary>
        /// <param name="groupName"> The group name </param>
        /// <param name="type"> The CalculationType.</param>
        /// <param name="offset">The offset</param>
        /// <param name="shifted">to shift or not.</param>
        /// <param name="recreateGroup">recreate the group</param>
        /// <returns>List of rooms</returns>
        public List<Room> GetRooms(string groupName, CalculationType type, Point3D offset, bool shifted, bool recreateGroup, double offsetFromWall=0)
        {
            List<Room> rooms;

            // Only "RG_ALL" with recreateGroup is rebuilt: the group is deleted and re-added with
            // the face id of every room. Any other name reads the existing group.
            if (recreateGroup && groupName == "RG_ALL")
            {
                uiBase.GroupBll.Delete(groupName);
                rooms = uiBase.RoomBll.GetAll();
                var ids = rooms.Select(r => r.Face.Id).ToList();
                uiBase.GroupBll.Add(groupName, ids, false);
            }
            else
            {
                rooms = roomBll.GetBy(groupName, true);
            }

            LoadRooms(rooms, type, offset, shifted, offsetFromWall);

            return rooms;
        }

        /// <summary>
        /// Returns All windows that are in individual groups or Select(if empty automatically select All windows)
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <param name="calculationType">CalculationType</param>
        /// <param name="offset">shifting coordinate;</param>
        /// <param name="shifted">shifted or not</param>
        /// <param name="sortByRoom">sorted by room or not;</param>
        /// <param name="sortByAttributeOrderIndex">sorted by;</param>
        /// <returns>Windows(list)</returns>
        public List<Window> GetWindows(string groupName, CalculationType calculationType, Point3D offset,
            bool shifted, bool recreateGroup, bool sortByRoom = false, int sortByAttributeOrderIndex = 0)
        {
            List<Window> wins;
            // A name starting with "RG_" is a room group whose windows are collected through its
            // rooms; any other name is read as a window group.
            if (groupName.StartsWith("RG_"))
            {
                List<Room> rooms;
                if (recreateGroup && groupName == "RG_ALL")
                {
                    rooms = uiBase.RoomBll.GetAll();
                    uiBase.GroupBll.Delete(groupName);
                    var ids = rooms.Select(r => r.Face.Id).ToList();
                    uiBase.GroupBll.Add(groupName, ids, false);
                }
                else
                {
                    rooms = roomBll.GetBy(groupName, true);
                }

                // Fills each room's Windows list before the loop below reads it.
                roomBll.GetWindows(rooms, null);
                // Rooms are sorted first and each room's windows next with index 0, so the output
                // stays grouped by room.
                if (sortByRoom)
                { roomBll.Sort(rooms, sortByAttributeOrderIndex); }

                wins = new List<Window>();
                foreach (var room in rooms)
                {
                    if (sortByRoom)
                    { winBll.Sort(room.Windows, 0); }

                    foreach (var win in room.Windows)
                    {
                        // The type is set before the calculation point is computed, and the offset
                        // is applied only once that point exists; the same order is used in each
                        // branch.
                        win.CalculationType = calculationType;
                        win.CalcCalculationPoint();
                        win.ApplyOffsetToCalcPoint();
                        wins.Add(win);
                    }
                }
            }
            else
            {
                // "WG_ALL" with recreateGroup rebuilds the group from every window, the same way
                // as "RG_ALL" for rooms.
                if (recreateGroup && groupName == "WG_ALL")
                {
                    wins = uiBase.WindowBll.GetAll();
                    uiBase.GroupBll.Delete(groupName);
                    // Create the group again after its deletion above
                    var ids = wins.Select(w => w.Face.Id).ToList();
                    uiBase.GroupBll.Add(groupName, ids, false);
                }
                else
                {
                    wins = winBll.GetBy(groupName);
                }

                foreach (var win in wins)
                {
                    win.CalculationType = calculationType;
                    win.CalcCalculationPoint();
                    win.ApplyOffsetToCalcPoint();
                }

                // Windows are sorted, assigned to rooms, and sorted again when room sunlight
                // results are turned on in the report settings.
                if (sortByRoom)
                {
                    uiBase.WindowBll.Sort(wins, sortByAttributeOrderIndex);
                    uiBase.WindowBll.SetRoom(uiBase.RoomBll, wins, null, true);
                    if (ReportSettings.Instance.CalcRoomSunlights)
                    {
                        uiBase.WindowBll.Sort(wins, sortByAttributeOrderIndex);
                    }
                }
            }

            // shifting Windows
            if (shifted)
            {
                // Each window is moved by the negated offset components, after its calculation
                // point has been set.
                foreach (var w in wins)
                {
                    w.Transfer(-offset.X, -offset.Y, -offset.Z);
                }
            }

            return wins;
        }

        /// <summary>
        /// Gets a list of windows
        /// </summary>
        /// <param name="wins">List of windows</param>
        /// <param name="calculationType">The CalculationType.</param>
        /// <param name="offset">shifting origin</param>
        /// <param name="shifted">check shifting flag</param>
        /// <returns>List of windows</returns>
        public List<Window> GetWindows(List<Window> wins, CalculationType calculationType, Point3D offset, bool shifted)
        {
            // The reloaded list replaces the argument; callers must use the returned list.
            wins = winBll.Reload(wins);

            foreach (var win in wins)
            {
                win.CalculationType = calculationType;
                win.CalcCalculationPoint();
                win.ApplyOffsetToCalcPoint();
            }

            // shifting Windows
            if (shifted)
            {
                foreach (var w in wins)
                {
                    w.Transfer(-offset.X, -offset.Y, -offset.Z);
                }
            }

            return wins;
        }

        /// <summary>
        /// Goes through the list, execute method per room, remove on exceptions.
        /// </summary>
        /// <param name="rooms">List of rooms</param>
        /// <param name="PrepareRoomMethod">Delegate</param>
        protected void PrepareRooms(List<Room> rooms, Delegate PrepareRoomMethod)
        {
            // All per-room work shares one transaction. It is committed only when no prompt is
            // cancelled; a cancel throws, which skips the commit, and the finally block disposes
            // the connection in either case.
            try
            {
                // Start transaction for speed...
                conn.StartTransaction();

                int roomsWithNoWinsCount = 0;
                int errorInRoomsCount = 0;

                // Loads windows first so the empty-window check below sees them.
                roomBll.GetWindows(rooms, null);

                // Raytracing calculation types keep rooms that have no windows; all other types
                // drop them.
                bool validateRoomWindowAvailability = !uiBase.RaytracingBasedCalcTypes.Contains(calculationType);

                for (int i = 0; i < rooms.Count; i++)
                {
                    Room r = rooms[i];
                    // Removed rooms are taken out of the caller's list in place. After RemoveAt,
                    // i-- keeps the next room from being skipped: with [A,B,C], removing B at i=1
                    // sets i to 0, and the loop moves on to C at index 1.
                    if (validateRoomWindowAvailability && r.Windows.HasNoElement())
                    {
                        roomsWithNoWinsCount++;
                        Logger.Log("Room {0}: has no window attached.", r.UniqueId);
                        rooms.RemoveAt(i);
                        i--;
                        continue;
                    }
                    try
                    {
                        // DynamicInvoke wraps errors in TargetInvocationException, so the inner
                        // message is logged; other exceptions log only the room id.
                        PrepareRoomMethod.DynamicInvoke(r);// Call the room specific method 
                    }
                    catch (Exception ex)
                    {
                        string msg = "Cannot prepare Room " + r.UniqueId + ". ";
                        if (ex is TargetInvocationException && ex.InnerException != null)
                        {
                            msg = msg + "Error: " + ex.InnerException.Message;
                        }
                        errorInRoomsCount++;
                        Logger.Log(msg);
                        rooms.RemoveAt(i);
                        i--;
                    }
                }

                // The user can keep the reduced list or cancel, and cancelling throws with the
                // same count message.
                if (roomsWithNoWinsCount > 0)
                {
                    var msg = string.Format("{0} rooms have no windows attached.", roomsWithNoWinsCount);
                    if (!SELLARIOMessageBox.ShowYesNo("Rooms without windows", msg, "Ignore and Continue", "Cancel"))
                    {
                        throw new Exception(msg);
                    }
                }

                if (errorInRoomsCount > 0)
                {
                    var msg = string.Format("Could not prepare {0} rooms for calculations.", errorInRoomsCount);
                    if (!SELLARIOMessageBox.ShowYesNo("Prepare Rooms for calculation", msg, "Ignore and Continue", "Cancel"))
                    {
                        throw new Exception(msg);
                    }
                }

                // We are good to commit the transaction now
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                // Just ensure that error is thrown to the caller after disposing connection
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike; the field keeps referring to the disposed
                // object.
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Loads a list of rooms
        /// </summary>
        /// <param name="rooms">List of rooms</param>
        /// <param name="calcType">The CalculationType.</param>
        /// <param name="shiftCoord">shifting origin</param>
        /// <param name="shifted">check shifting flag</param>
        private void LoadRooms(List<Room> rooms, CalculationType calcType, Point3D shiftCoord, bool shifted, double offsetFromWall)
        {
            // Creating 2D Raytracing mesh for sunlight results.
            bool messageSent = false;
            // Built once from the room count at entry, before PrepareRooms removes any rooms.
            string msg = string.Format("Creating mesh for {0} for {1} calculation...", rooms.Count.EntityCountPrefix("room"), calcType);

            var roomRgstBll = RoomRegisterBll.GetInstance();

            try
            {
                // Settings are read once per call and apply to every room in this run.
                bool highPlot = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.HighPlotContour;
                bool useUniformGridPointsForRoom = ProjectDetails.Instance.UseUniformGridPointsForRoom;

                if (IsMeshBasedResult(calcType))
                {
                    roomRgstBll.LogGridPointStyle(useUniformGridPointsForRoom);
                }

                // Runs once per room through PrepareRooms, inside its transaction, and shares
                // messageSent with the whole call.
                Action<Room> PrepareRoomMethod = r =>
                {
                    // WinRefs is rebuilt from the windows PrepareRooms just loaded, so stale
                    // references are dropped.
                    r.WinRefs.Clear();
                    r.Windows.ForEach(w => r.WinRefs.Add(w.UniqueId));
                    r.CalculationType = calcType;

                    // Captured before any changes to the room and used as the Z of every grid
                    // point built below.
                    double heightBackup = r.CalculationHeight;
                    if (IsMeshBasedResult(calcType))
                    {
                        // A stored mesh is reused when found. It is rebuilt when it is missing or
                        // its first mesh, quad or face has no vertices.
                        List<Mesh> meshes = roomRgstBll.DeserializeMesh(r.UniqueId, highPlot, offsetFromWall, useUniformGridPointsForRoom);
                        if (meshes.HasNoElement() || meshes[0].Quads.HasNoElement() || meshes[0].Quads[0].Face.Vertecies.HasNoElement())
                        {
                            // The progress event fires at most once per LoadRooms call, however
                            // many rooms need a new mesh.
                            if (!messageSent)
                            {
                                CreateRoomMeshEvent?.Invoke(this, msg);
                                messageSent = true;
                            }

                            double offsetValue = offsetFromWall;
                            // With high plot on and a zero offset, the mesh is built with 0.015.
                            // It is still saved under the original zero offset, so the next lookup
                            // with the same settings finds it.
                            if (highPlot && offsetFromWall == 0)
                            {
                                offsetValue = 0.015;
                            }

                            meshes = roomRgstBll.CreateMeshFromRoom(r, conn, Point3D.Zero, offsetValue, useUniformGridPointsForRoom);
                            roomRgstBll.SerializeMesh(meshes, r.UniqueId, highPlot, offsetFromWall, useUniformGridPointsForRoom);
                        }

                        // Area grid points start fresh for each run, and MakeRoomLighter then
                        // clears the data mesh results do not use.
                        r.AreaGridPoints = new List<GridPoint>();
                        MakeRoomLighter(r);

                        foreach (Mesh mesh in meshes)
                        {
                            // The bitwise | evaluates both flags and gives the same result as a
                            // logical OR. Vertex-based grid points are used when the register
                            // requests them or when high plot contours are on. Each mesh spreads its own area (a room
                            // the perimeter offset splits gives one mesh per loop).
                            SetRoomGridpoints(mesh, r.AreaGridPoints, calcType, heightBackup, roomRgstBll.VertexBasedCalculation | highPlot, mesh.SurfaceArea);
                        }
                    }
                    else
                    {
                        // creating the room grid point if not created or if a new height is given
                        if (r.AreaGridPoints.HasNoElement() || r.PerimeterGridPoints.HasNoElement())
                        {
                            // Grid points are created only when either list is empty; otherwise
                            // the existing points are reused with their height and results reset.
                            roomRgstBll.CreateGridPoints(r);
                        }

                        foreach (GridPoint gp in r.AreaGridPoints)
                        {
                            // Z takes the calculation height, and both results start at -1.
                            gp.Point.Z = heightBackup;
                            gp.Results = new double[] { -1, -1 };
                        }
                        foreach (GridPoint gp in r.PerimeterGridPoints)
                        {
                            gp.Point.Z = heightBackup;
                            gp.Results = new double[] { -1, -1 };
                        }

                        if (r.Face.InnerFaces.HasElement())
                        {
                            foreach (var inner in r.Face.InnerFaces)
                            {
                                List<GridPoint> GPs = inner.PerimeterGridPoints;
                                if (GPs.HasElement())
                                {
                                    foreach (GridPoint gp in GPs)
                                    {
                                        // Inner face perimeter points get zero-filled results, not
                                        // the -1 used above.
                                        gp.Results = new double[2];
                                    }
                                }
                            }
                        }

                        // Run on this room's windows after its grid points are ready.
                        winBll.GetMinBoundingBox(r.Windows);
                    }

                    if (shifted)
                    {
                        // The room moves by the negated offset, the same way GetWindows moves
                        // windows.
                        r.Transfer(-shiftCoord.X, -shiftCoord.Y, -shiftCoord.Z);
                    }
                };

                PrepareRooms(rooms, PrepareRoomMethod);
            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack; the finally block still clears the
                // progress message.
                Logger.Log(ex.Message, "Load room error");
                throw;
            }
            finally
            {
                // The empty message is sent only if a mesh message went out earlier.
                if (messageSent) { CreateRoomMeshEvent?.Invoke(this, ""); }
            }
        }

        /// <summary>
        /// In vertex mode the area is split evenly, so an area of 12 over 48 vertices gives 0.25
        /// per point, and a mesh with no vertices adds none. In quad mode each point takes its
        /// quad's face area at the quad centre. Every point faces up (0,0,1) and uses the given z,
        /// not the mesh's own height.
        /// </summary>
        private void SetRoomGridpoints(Mesh m, List<GridPoint> gps, CalculationType calcType, double z, bool vertexCalc, double roomArea)
        {
            if (vertexCalc)
            {
                double perVertexArea = roomArea / m.Vertices.Count;

                foreach (var v in m.Vertices)
                {
                    var gp = new GridPoint
                    {
                        Point = new LightVector(v.X, v.Y, z),
                        Normal = new LightVector(0, 0, 1),
                        Area = perVertexArea
                    };
                    InitResultBuffer(ref gp.Results);
                    gps.Add(gp);
                }
            }
            else
            {
                foreach (var q in m.Quads)
                {
                    var gp = new GridPoint
                    {
                        Point = new LightVector(q.Face.Centre.X, q.Face.Centre.Y, z),
                        Normal = new LightVector(0, 0, 1),
                        Area = q.Face.Area
                    };
                    InitResultBuffer(ref gp.Results);
                    gps.Add(gp);
                }
            }
        }

        /// <summary>
        /// The default gives each grid point two result slots; subclasses can override it to size
        /// the buffer differently.
        /// </summary>
        protected virtual void InitResultBuffer(ref double[] results)
        {
            results = new double[2];
        }

        /// <summary>
        /// PrepareRooms uses the same raytracing set, so without an override mesh-based rooms are
        /// also the ones kept without windows.
        /// </summary>
        protected virtual bool IsMeshBasedResult(CalculationType calc)
        {
            return uiBase.RaytracingBasedCalcTypes.Contains(calc);// All calculation types that use raytracing.
        }

        /// <summary>
        /// Clears perimeter, contour and pre-lit data before the mesh grid points are added,
        /// leaving the area grid points as the only room results.
        /// </summary>
        protected virtual void MakeRoomLighter(Room r)
        {
            r.PerimeterGridPoints = null;
            r.ContourFaces = null;
            r.PreLitAreas = null;
            r.TriangleValues = null;
            r.PreContourIds = null;
        }

        /// <summary>
        /// Public access to the UI base; the first call creates and initializes it.
        /// </summary>
        public ZENVELORBase GetUIBase()
        {
            return uiBase;
        }
    }
}
