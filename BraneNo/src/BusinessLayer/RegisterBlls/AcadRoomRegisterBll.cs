/*
 * Registers, updates and deletes rooms that are drawn as closed polylines, together with their
 * windows, grid points and cached mesh files. Add checks the polyline and gathers windows, either
 * by matching registered windows on the same building and floor or by taking the room's own or
 * user-selected ones. It then creates the room and window layers, computes reflectance and area,
 * and calls Register, which shifts the room by the negative offset, rebuilds the grid and inserts
 * the record. Update checks the new unique id, refreshes labels, contour layers and windows, then
 * runs Register without inserting and writes the room. Delete moves the face to a default layer
 * and removes its labels, solids, mesh files and record. Mesh files sit in the "Rooms" subfolder
 * of DocumentMeshFolder and are named from the room's unique id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;

namespace BraneNo.BusinessLayer.RegisterBlls
{
    internal class AcadRoomRegisterBll : RoomRegisterBll
    {
        /// <summary>
        /// Backing field for solidBll, which creates the instance on first use; it is only needed
        /// when rooms or windows are deleted.
        /// </summary>
        private SolidBll _solidBll;

        private SolidBll solidBll
        {
            get { return _solidBll ?? (_solidBll = new SolidBll()); }
        }

        /// <summary>
        /// Supplies the window layer colour and moves or updates window entities when a room links,
        /// relinks or releases them.
        /// </summary>
        private AcadWindowRegisterBll winRgstBll = new AcadWindowRegisterBll();
        /// <summary>
        /// Used to look up, select, sort and spin windows while a room is being added.
        /// </summary>
        private WindowBll winBll;

        public AcadRoomRegisterBll()
        {
            winBll = new WindowBll();
        }

        /// <summary>
        /// Delegates to CreateMeshByID with the room's own grid spacing. A result with no meshes,
        /// or whose first mesh has no quads, is treated as a failure and raises an exception naming
        /// the room's unique id.
        /// </summary>
        public override List<Mesh> CreateMeshFromRoom(Room r, IConnectionDal conn, Point3D shiftCoord, double offsetFromWall, bool useUniformGridPointsForRoom)
        {
            List<Mesh> meshs;

            try
            {
                meshs = CreateMeshByID(r, r.GridSpacing, conn, shiftCoord, true, offsetFromWall, useUniformGridPointsForRoom);
                if (meshs.HasNoElement() || meshs[0].Quads.HasNoElement())
                    throw new Exception(string.Format("Cannot create mesh from room polyline: {0}", r.UniqueId));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return meshs;
        }

        /// <summary>
        /// Builds the file name as roomId, then offset, then "_HP", then "_U". For example, roomId
        /// "R1" with highPlot true, meshoffset -0.5 and uniform points gives "R1_0.5_HP_U.msh".
        /// Math.Abs drops the sign, so -0.5 and 0.5 read the same file, and an offset of zero adds
        /// no segment.
        /// </summary>
        public override List<Mesh> DeserializeMesh(string roomId, bool highPlot, double meshoffset, bool useUniformGridPointsForRoom)
        {
            string hp = highPlot ? "_HP" : string.Empty;
            string ofset = meshoffset != 0 ? "_" + Math.Abs(meshoffset) : string.Empty;
            string grid = useUniformGridPointsForRoom ? "_U" : string.Empty;

            string filenameRm = string.Format("{0}{1}{2}{3}.msh", roomId, ofset, hp, grid);
            return SerializationHelper.ProtoBufHelper.DeSerialize<List<Mesh>>(Path.Combine(DocumentMeshFolder, "Rooms", filenameRm));
        }

        public override void LogGridPointStyle(bool useUniformGridPointsForRoom)
        {
            Helper.Logger.Log(" Using UniformGridPointsForRoom " + (useUniformGridPointsForRoom ? "Yes" : "No"));
        }

        /// <summary>
        /// No edge length may be an exact multiple of the spacing, so that no grid point lands on
        /// the boundary. For example, an edge of 6.0 with spacing 1.5 leaves a remainder of 0, so
        /// the spacing becomes 1.5001. The spacing is raised only once, on the first edge that
        /// matches, and the loop then stops.
        /// </summary>
        protected override void CreateGridPoints(Room r, bool isHorizontal)
        {
            //need to add to prevent grid points created on the boundary
            foreach (Line poly in r.Face.Edges)
            {
                // A remainder that equals the spacing within tolerance is treated like zero,
                // because floating-point modulo can return almost the whole spacing for an exact
                // multiple.
                var gps = poly.Length % r.GridSpacing;
                if (Entity.isZero(gps) || Entity.IsEqual(gps, r.GridSpacing))
                {
                    r.GridSpacing = r.GridSpacing + 0.0001;
                    break;
                }
            }

            // Both steps run before the check, so grid creation is attempted even when the
            // perimeter values failed. Triangles are built only when both steps succeed; otherwise
            // an ArithmeticException is raised.
            bool perimeterCreated = r.Face.CreatePrimeterValues(r.GridSpacing) != 0;
            bool gridCreated = CreateAcadRoomGridPoints(r);

            if (perimeterCreated && gridCreated)
            {
                CreateTriangles(r);
            }
            else
                throw new ArithmeticException("Cannot create grid points.");
        }

        /// <summary>
        /// Moves the room outline from the working UCS into the world UCS, builds the area grid
        /// there, and moves the grid points back. Any exception, or a grid with zero points, gives
        /// false instead of an exception. The finally block puts the outline back whenever a UCS
        /// was found, including after the early return at the zero-point check.
        /// </summary>
        private bool CreateAcadRoomGridPoints(Room r)
        {
            CoordinateSystem ucs = null;
            CoordinateSystem newUCS = CoordinateSystem.GetWorldUCS();

            try
            {
                // Windows are fetched here when the room has none. If the list stays empty, the
                // index below throws, the method returns false, and the outline is left untouched
                // because ucs is still null.
                if (r.Windows.HasNoElement())
                    GetWindows(r, null);

                ucs = r.Windows[0].GetUCS();

                // A first window whose face normal has a Z component beyond tolerance is not
                // vertical, so its UCS is not used. The X axis is instead taken from the room's
                // first edge, turned by 90 degrees. For example, an edge along +X (angle 0) gives
                // the direction (0, 1, 0).
                if ((r.Windows[0].Face.Normal.Z < -Entity.Tolerance) || r.Windows[0].Face.Normal.Z > Entity.Tolerance)
                {
                    double angleFromWin = new Vector(r.Face.Vertecies[0], r.Face.Vertecies[1]).Angle2D + (Math.PI / 2);
                    var dirOfx = new Vector(Math.Cos(angleFromWin), Math.Sin(angleFromWin), 0);

                    ucs = CoordinateSystem.Create(r.Face.Vertecies[0], dirOfx);
                }

                // The calculation height is read before any transform, so the final Z of every
                // grid point comes from the untransformed room.
                double planePosition = r.CalculationHeight;

                // The outline is moved into the world UCS, and its bounding box is recalculated so
                // that grid creation uses the moved extents.
                r.Face.Vertecies = Move(r.Face.Vertecies, ucs, newUCS);
                r.Face.CalculateBoundingBox();

                if (r.Face.CreateGridPoints(r.GridSpacing, r.GridSpacing) == 0)
                    return false;

                double elevation = r.CalculationHeight;

                List<Point3D> coords = new List<Point3D>();

                // Grid points are copied into a separate list so they can be moved back in one
                // call, and their order is kept.
                for (int i = 0; i < r.AreaGridPoints.Count; i++)
                {
                    GridPoint gp = r.AreaGridPoints[i];
                    Point3D gpt = new Point3D(gp.Point.X, gp.Point.Y, elevation) { };
                    coords.Add(gpt);
                }

                //restore grid points.
                coords = Move(coords, newUCS, ucs);

                // The moved points are written back by index, which relies on Move returning them
                // in the same order. Z is set to the calculation height, so whatever Z the
                // transform gave is overwritten.
                for (int i = 0; i < coords.Count; i++)
                {
                    r.AreaGridPoints[i].Point.X = coords[i].X;
                    r.AreaGridPoints[i].Point.Y = coords[i].Y;
                    r.AreaGridPoints[i].Point.Z = planePosition;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // This restores the outline on success, on a false return and after an exception.
                // The bounding box and centre are recalculated so that later code sees the
                // original geometry.
                if (ucs != null)
                {
                    //restore room polyline.
                    r.Face.Vertecies = Move(r.Face.Vertecies, newUCS, ucs);
                    r.Face.CalculateBoundingBox();
                    r.Face.CalculateCenter();
                }
            }
        }

        #region Registering
        /// <summary>
        /// When newMode is true the room record is inserted after the grid is built. When it is
        /// false, only the grid is rebuilt and the caller writes the record.
        /// </summary>
        private void Register(Room r, Point3D shiftCoord, bool newMode, string handleId, IConnectionDal conn = null)
        {
            // A room without windows is skipped: nothing is registered or inserted, and Add reports it as not added.
            if (r.Windows.Count == 0)
                return;

            // These flags tell the finally block whether the shift and the UCS still need undoing.
            // Each flag is cleared as soon as the normal path has undone its step, so nothing is
            // undone twice.
            bool shifted = false;
            CoordinateSystem currentUcs = null;

            try
            {
                if (r.Face.Curves.HasElement())
                    throw new Exception("Curves are not allowed for Room. " + handleId);

                // The room is shifted by the negative offset for the grid and intersection work
                // and shifted back afterwards, also when an exception is raised in between.
                r.Transfer(-shiftCoord.X, -shiftCoord.Y, -shiftCoord.Z);
                shifted = true;
                r.SetDualAspect();

                // The active UCS is saved here and put back with SetUCS after grid creation, or in
                // finally if a step throws.
                currentUcs = GetUCS();

                // Spacing is adjusted before the self-intersection check and the grid build, so
                // both use the final spacing.
                r.AdjustGridSpacing();

                r.Face.Color = Color.Orange;

                // A self-intersecting outline is rejected before any mesh files are deleted or
                // grid points are created.
                if (IsSelfIntersect(r.Face.Id, shiftCoord))
                    throw new ArithmeticException("Room polyline is self-intersected. " + handleId);

                // The cached mesh files are dropped because the grid is rebuilt; a new room can
                // take the reference of an erased one whose files are still there.
                DeleteMeshFiles(r.UniqueId);

                CreateGridPoints(r);

                // The room is shifted back before the insert, so the stored record holds the
                // original coordinates.
                r.Transfer(shiftCoord.X, shiftCoord.Y, shiftCoord.Z);
                shifted = false;

                SetUCS(currentUcs);
                currentUcs = null;

                if (newMode)
                {
                    if (!roomDal.Insert(r, conn))
                        throw new Exception("Cannot add room. " + handleId);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (shifted)
                    r.Transfer(shiftCoord.X, shiftCoord.Y, shiftCoord.Z);

                if (currentUcs != null)
                    SetUCS(currentUcs);
            }

        }
        #endregion

        /// <summary>
        ///     Add a single room entity
        /// </summary>
        public override bool Add(Room r, Point3D shiftCoord, double autofindWinTolerance, bool findInwardFacingWindows = false, IConnectionDal conn = null)
        {
            // Each failure adds its message to LayersToPurge and returns false instead of
            // throwing. The list is cleared first, so it only holds messages from this call.
            // Exceptions raised later are caught below, displayed, logged and recorded the same
            // way.
            string message = "";
            r.LayersToPurge.Clear();

            try
            {
                if (r.Face == null)
                {
                    message = "\nThe Polyline is not valid. It must be a 2D Polyline";
                    DisplayMessage(message);
                    r.LayersToPurge.Add(message);

                    return false;
                }

                // A null face id is shown as "Unknown" in every message built below.
                string handleId = string.Format(" Handle Id: {0}", ID.IsNull(r.Face.Id) ? "Unknown" : r.Face.Id.HandleId);

                // The general registration check comes first, so an outline registered as another
                // entity type is reported as such rather than as a room.
                if (IsRegistered(r.Face.Id, conn))
                {
                    message = "\nThe Polyline is already registered as SELLARIO entity. " + handleId;
                    DisplayMessage(message);
                    r.LayersToPurge.Add(message);
                    return false;
                }
                else if (IsRegistered(r.Face.Id, "ROOM", conn))
                {
                    message = "\nThe polyline is already registered as room. " + handleId;
                    DisplayMessage(message);
                    r.LayersToPurge.Add(message);
                    return false;
                }

                List<Window> wins = null;

                // Any tolerance above -1, including 0, turns on automatic matching against the
                // floor's registered windows. A value of -1 or below uses the room's current
                // windows or asks the user to select them.
                if (autofindWinTolerance > -1)
                {
                    List<Window> registeredWins = winBll.GetBy(r.BuildingName, r.FloorName, "-1", conn);

                    if (registeredWins.Count == 0)
                    {
                        message = "\nNo registered windows found on " + r.BuildingName + "_" + r.FloorName + " for " + r.Name + ".";
                        DisplayMessage(message);
                        r.LayersToPurge.Add(message);
                        return false;
                    }

                    wins = FindPossibleWindows(r, registeredWins, autofindWinTolerance);

                    // The inward-facing search runs only when no outward-facing window matched and
                    // the caller asked for it. If no window matched and the flag is false, the
                    // empty list goes on, Register skips the room, and Add returns false.
                    if (wins.Count == 0 && findInwardFacingWindows)
                    {
                        bool success = false;
                        string messageFail = "No possible window was found for the room. " + r.UniqueId + " " + handleId + "\n";

                        // If this second search also finds nothing, success stays false and the
                        // exception below carries the "no possible window" message.
                        wins = FindInwardFacingWindows(r, registeredWins, autofindWinTolerance);

                        if (wins.Count > 0)
                        {
                            string title = "Windows facing towards the Room";
                            string question = string.Format("{0} possible Windows are found but are facing towards the Room.\n", wins.Count);
                            question += "They should be facing away from the Room.\n\n";
                            question += "Press Yes to fix the normal and Register.\n";
                            question += "Press No to cancel and Fix the windows manually with SpinWindows command.";

                            success = ZENVELOR.WPFControls.View.SELLARIOMessageBox.ShowYesNo(title, question);

                            // Answering Yes spins the windows to face away from the room.
                            // Answering No, or a failed spin, adds the reason to the message, and
                            // the exception ends registration.
                            if (success)
                            {
                                if (!winBll.SpinWindows(wins))
                                {
                                    success = false;
                                    messageFail += string.Format("{0} Windows are found. Failed to spin them to face away from the Room\n.", wins.Count);
                                }
                            }
                            else
                            {
                                messageFail += string.Format("{0} possible Windows were found but are facing towards the Room.\n", wins.Count);
                            }
                        }

                        if (!success)
                        {
                            throw new Exception(messageFail);
                        }
                    }
                }
                else
                {
                    if (r.Windows.HasElement())
                        wins = r.Windows;
                    else
                    {
                        // Selection repeats while it returns an empty list. A null result ends
                        // registration with an exception.
                        while (wins.HasNoElement())
                        {
                            wins = winBll.GetFromCommand("\nSelect windows", false);

                            if (wins == null)
                                throw new Exception("No window selected for the room. " + r.UniqueId + " " + handleId);
                        }
                    }
                }

                // Windows are sorted before being attached to the room, so they are stored in the
                // order Sort gives them.
                winBll.Sort(wins, 0);

                string roomLayer = r.LayerId + "_RoomArea";
                string windowLayer = r.LayerId + "_Windows";

                // Layer names come from the room's LayerId, and each layer is created before
                // anything is moved onto it.
                CreateLayer(roomLayer, RegLayerColor, false, false, false, conn);
                CreateLayer(windowLayer, winRgstBll.RegLayerColor, false, false, false, conn);

                r.Face.LayerName = roomLayer;
                r.Windows = wins;

                // Calculates the avg surface reflectance --> is used for the calculation
                r.AvgSurfaceReflectance = r.CalculateAvgSurfReflectance(false);

                // A surface area set by hand is kept when OverideSurfArea is true; otherwise it is
                // recalculated from the room.
                if (!r.OverideSurfArea)
                {
                    r.SurfaceArea = r.CalculateTotalSurfArea();
                }

                // Register inserts the record, so windows are linked to the room and moved to its
                // window layer only after the room exists.
                Register(r, shiftCoord, true, handleId, conn);

                foreach (Window win in r.Windows)
                {
                    win.Room = r;
                    win.RoomId = r.Face.Id;

                    winRgstBll.UpdateWindowAndFace(win, null, null, win.Face.Elevation, windowLayer, winRgstBll.RegLayerColor, win.Face.Closed, conn);
                }

                // Register skips a room that found no window, so such a room is not reported as added.
                return r.Windows.Count > 0;
            }
            catch (Exception ex)
            {
                message = "\n" + ex.Message;
                DisplayMessage(message);

                Helper.Logger.Log(ex, "Error when registering room: " + r.UniqueId);

                r.LayersToPurge.Add(message);
                return false;
            }
        }

        private void UpdateContourLayers(Room r, string oldid, IConnectionDal conn)
        {
            // Indexed by position in ContourIds (RoomDictionaryKeys.ContourKeys): a slot is the
            // existing group's when the writers put that group's result there (Room.GetContourArrayIndex),
            // and 4 and 5 are the ROL and DD loss/gain hatches. Slots 16 to 18 (point in time, glare,
            // DI) take either group's result and are skipped, as are entries beyond this list.
            List<BridaNex.Helper.CalculationType> calcs = new List<BridaNex.Helper.CalculationType>() { BridaNex.Helper.CalculationType.ROL, BridaNex.Helper.CalculationType.ROL, BridaNex.Helper.CalculationType.DD,
                BridaNex.Helper.CalculationType.DD,BridaNex.Helper.CalculationType.ROL, BridaNex.Helper.CalculationType.DD, BridaNex.Helper.CalculationType.DF, BridaNex.Helper.CalculationType.DF,
                BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.CalculationType.SDA, BridaNex.Helper.CalculationType.ASE, BridaNex.Helper.CalculationType.ASE, BridaNex.Helper.CalculationType.UDI,  BridaNex.Helper.CalculationType.UDI,
                BridaNex.Helper.CalculationType.View, BridaNex.Helper.CalculationType.View, BridaNex.Helper.CalculationType.None, BridaNex.Helper.CalculationType.None,
                BridaNex.Helper.CalculationType.None, BridaNex.Helper.CalculationType.ROLDF, BridaNex.Helper.CalculationType.ROLDF };

            // Only slots that have ids, fall inside the calcs list and map to a calculation type
            // are processed.
            for (int i = 0; i < r.ContourIds.Length; i++)
            {
                var cids = r.ContourIds[i];
                if (cids != null && cids.Ids.Count > 0 && i < calcs.Count && calcs[i] != BridaNex.Helper.CalculationType.None)
                {
                    bool includeFloorName = i == 4 || i == 5;
                    var wp = i == Room.GetContourArrayIndex(calcs[i], BridaNex.Helper.GROUPS.EXISTING)[1] ? BridaNex.Helper.GROUPS.EXISTING : BridaNex.Helper.GROUPS.PROPOSED;
                    var calc = calcs[i];

                    // Slots 0 to 5 can still hold the placeholder handle made by
                    // (-1).ToString("X"). In that case their contours are looked up on the layer
                    // named from the old unique id, and that layer is queued in LayersToPurge.
                    if (i < 6)
                    {
                        if (cids.Ids[0].HandleId == (-1).ToString("X"))
                        {
                            string oldLayer = GetContourLayerName(oldid, calc, wp, includeFloorName, string.Empty);
                            ID[] ids = GetEntitiesByLayer(oldLayer, conn);

                            if (ids != null && ids.Length > 0)
                            {
                                cids.Ids.Clear();
                                cids.Ids.AddRange(ids);
                                r.LayersToPurge.Add(oldLayer);
                            }
                        }
                    }

                    // Once a slot holds real handles, its contour layer under the current LayerId
                    // is created, and every entity except handle "0" is moved onto it.
                    if (cids.Ids.Count > 0)
                    {
                        if (cids.Ids[0].HandleId != (-1).ToString("X"))
                        {
                            string contourLayer = CreateContourLayer(r.LayerId, calc, wp, conn, includeFloorName, string.Empty);

                            foreach (var ccid in cids.Ids)
                            {
                                if (ccid.HandleId != "0")
                                {
                                    UpdateEntityLayer(ccid, contourLayer, conn);
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The face is updated on the given layer with Color.Empty. The room record is written only
        /// if that face update succeeded, and the same result is returned.
        /// </summary>
        private bool UpdateRoomAndFace(Room r, List<Point3D> vertecies, Vector normal, double elevation, string layerName, Color layerColor, bool closed, IConnectionDal conn = null)
        {
            CreateLayer(layerName, layerColor, false, false, false, conn);
            r.Face.LayerName = layerName;

            bool success = UpdateFace(r.Face.Id, vertecies, normal, elevation, layerName, Color.Empty, closed, conn);

            if (success)
            {
                roomDal.Update(r, conn);
            }

            return success;
        }
        /// <summary>
        ///     Updates the room and its windows
        /// </summary>
        public override void Update(Room r, string oldUniqueId, Point3D shiftCoord, bool addLabel, bool updateWindowFloorName, IConnectionDal conn = null)
        {

            // A changed unique id is rejected when another room already has the same building,
            // floor and name. The lookup is also used when the id is unchanged, to compare room
            // type and description.
            bool uidChanged = r.IsUniqueIdNotSameAs(oldUniqueId);
            Room dtRoom = GetSingleBy(r.BuildingName, r.FloorName, r.Name);

            if (uidChanged && dtRoom != null)
            {
                throw new Exception(string.Format("Room reference is reserved: {0}\n Try another combination.", r.UniqueId));
            }

            string roomLayer = r.LayerId + "_RoomArea";
            string windowLayer = r.LayerId + "_Windows";

            // The path counts as changed when the face is not on the layer derived from the
            // current LayerId.
            bool pathChanged = roomLayer.IsNotSameAs(r.Face.LayerName);
            bool roomTypeChanged = dtRoom != null && r.RoomType.IsNotSameAs(dtRoom.RoomType);
            bool descChanged = dtRoom != null && r.Description.IsNotSameAs(dtRoom.Description);
            bool updateLabels = uidChanged || roomTypeChanged || descChanged;

            // When labels are wanted but nothing that appears on them changed, the stored texts
            // are loaded. Labels are rebuilt only if the room has none.
            if (addLabel && !updateLabels)
            {
                txtBll.GetEntityTexts(r, conn);
                updateLabels = r.Texts.HasNoElement();
            }

            #region Create Layer
            CreateLayer(roomLayer, RegLayerColor, false, false, false, conn);
            CreateLayer(windowLayer, winRgstBll.RegLayerColor, false, false, false, conn);
            #endregion

            if (updateLabels)
            {
                // When labelling is off, a change to id, type or description removes the existing
                // labels instead of redrawing them.
                if (addLabel)
                {
                    txtBll.AddRoomRefOnly(new List<Room>() { r }, conn);
                }
                else
                {
                    txtBll.DeleteLabel(r, conn);
                }
            }

            if (pathChanged | BridaNex.Helper.CompareVer(r.FileVersion, "1.2.7.0") < 0)
            {
                UpdateLabelLayers(r, "Room", r.LayerId, new List<BridaNex.Helper.CalculationType>()
                    { BridaNex.Helper.CalculationType.DA, BridaNex.Helper.CalculationType.E, BridaNex.Helper.CalculationType.EDir }, conn);

                UpdateContourLayers(r, oldUniqueId, conn);
            }

            string fileVersion = BridaNex.Helper.GetFileVersion();

            foreach (Window win in r.Windows)
            {
                // A window is relinked to this room when it has no room id or points to a
                // different handle.
                bool roomChanged = win.RoomId == null || win.RoomId.HandleId != r.Face.Id.HandleId;
                if (roomChanged)
                {
                    win.Room = r;
                    win.RoomId = r.Face.Id;
                }

                if (roomChanged | pathChanged | BridaNex.Helper.CompareVer(r.FileVersion, "1.2.7.0") < 0 ||BridaNex.Helper.CompareVer(win.FileVersion, fileVersion) < 0)
                {
                    string oldUniqueWid = win.UniqueId;

                    if (win.BuildingName != r.BuildingName)
                    {
                        win.BuildingName = r.BuildingName;
                    }
                    
                    if (updateWindowFloorName && win.FloorName != r.FloorName)
                    {
                        win.FloorName = r.FloorName;
                    }


                    win.Face.LayerName = "";
                    winRgstBll.Update(win, oldUniqueWid, addLabel, conn);
                }
            }

            r.AvgSurfaceReflectance = r.CalculateAvgSurfReflectance(false);

            try
            {
                // Mesh files under the old id are removed here. Register removes those under the
                // new id, so no cached mesh from either id remains.
                if (uidChanged)
                {
                    DeleteMeshFiles(oldUniqueId);
                }

                r.Face.LayerName = roomLayer;

                string handleId = string.Format("Unique Id: {0}", r.UniqueId);
                // Register runs without inserting. The overload below then writes the record and
                // stamps the file version.
                Register(r, shiftCoord, false, handleId, conn);
                Update(r, conn);
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the room's unique id and the inner exception's
                // message.
                throw new Exception(string.Format("Cannot update room {0}: {1}", r.UniqueId, ex.Message));
            }
        }

        public override void Update(Room r, IConnectionDal conn = null)
        {
            if (r != null)
            {
                if (BridaNex.Helper.CompareVer(r.FileVersion, "1.2.3.0") < 0)
                {
                    r.Face.Transfer(0, 0, -r.WorkingPlaneHeights[BridaNex.Helper.CalculationType.ROL]);

                    if (!UpdateRoomAndFace(r, null, null, r.Face.Elevation, r.Face.LayerName, RegLayerColor, r.Face.Closed, conn))
                    {
                        throw new Exception(string.Format("Cannot update room {0}", r.UniqueId));
                    }
                }
                else
                {
                    roomDal.Update(r, conn);
                }

                r.FileVersion = BridaNex.Helper.GetFileVersion();
            }
        }

        #region Delete
        /// <summary>
        /// The face goes to DefaultRegLayer, or to "DefaultRegLayer_RoomType" when the room type
        /// should be kept, is not blank and has no invalid layer characters. For example, a room
        /// type of Office gives the suffix "_Office".
        /// </summary>
        public override bool Delete(Room r, bool unregisterWins, bool keepRoomTypeOnLayer, IConnectionDal conn = null)
        {
            if (r == null)
                return false;

            char invalidChar;
            string path = DefaultRegLayer;
            if (keepRoomTypeOnLayer && !string.IsNullOrWhiteSpace(r.RoomType) && !HasInvalidLayerChars(r.RoomType, out invalidChar))
            {
                path = string.Format("{0}_{1}", DefaultRegLayer, r.RoomType);
            }

            CreateLayer(path, Color.Magenta, false, false, false, conn);
            r.Face.LayerName = path;

            // If the core delete fails, false is returned before any window is touched.
            if (!Delete(r, conn))
                return false;

            try
            {
                foreach (Window win in r.Windows)
                {
                    // With unregisterWins set, each window is deleted as well. Otherwise a window
                    // linked to this room, to no room, or to the placeholder handle is detached
                    // and moved to "Registered_Windows" in light green.
                    if (unregisterWins)
                    {
                        winRgstBll.Delete(win, true, conn);
                    }
                    // A window also attached to this room keeps the other room its link names.
                    else if (win.RoomId == null || win.RoomId.HandleId == r.Face.Id.HandleId || win.RoomId.HandleId == (-1).ToString("X"))
                    {
                        win.RoomId = null;

                        winRgstBll.UpdateWindowAndFace(win, null, null, win.Face.Elevation, "Registered_Windows", Color.LightGreen, win.Face.Closed, conn);
                    }

                    // For each window that has solid ids, the solids of every supported room
                    // calculation type are deleted, and the window's solid record is updated.
                    foreach (Window roomWindow in r.Windows)
                    {
                        if (!roomWindow.SolidId.HasNoElement())
                        {
                            //del roomWindow solids
                            foreach (var calc in solidBll.SupportedRoomSolidCalcTypes)
                            {
                                solidBll.DeleteCalcTypeSolid(roomWindow, calc.ToString(), conn);
                            }

                            solidBll.UpdateSolid(roomWindow, conn);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Once the room record is deleted, true is returned even if the window or solid
            // cleanup above threw.
            return true;
        }

        /// <summary>
        /// Labels, solids and mesh files are removed before the record, and the result is whatever
        /// roomDal.Delete returns.
        /// </summary>
        public override bool Delete(Room r, IConnectionDal conn = null)
        {
            if (r == null || r.Face.Id == null)
                return false;

            txtBll.DeleteLabel(r, conn);
            solidBll.DeleteAllSolids(r, conn);
            DeleteMeshFiles(r.UniqueId);

            return roomDal.Delete(r, conn);
        }

        #endregion



        /// <summary>
        /// A missing folder means there is nothing to delete. The pattern roomUniqueId + "*.msh"
        /// matches every offset, high-plot and uniform-grid variant built in DeserializeMesh.
        /// </summary>
        public override void DeleteMeshFiles(string roomUniqueId)
        {
            string mshFolder = Path.Combine(DocumentMeshFolder, "Rooms");

            if (!Directory.Exists(mshFolder))
                return;

            string[] files = Directory.GetFiles(mshFolder, roomUniqueId + "*.msh");//delete all

            if (files != null && files.Length > 0)
            {
                foreach (string fn in files)
                {
                    File.Delete(fn);
                }
            }
        }
    }
}
