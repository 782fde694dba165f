using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using static DrasaVan.Notification.Events;

namespace DrasaVan.BusinessLayer
{
    /// <summary>
    /// Room business logic: room queries through the room data layer, sorting, result layers and
    /// images, grid-point triangles and the lit-area contours traced on them. AmenityBll and the
    /// register classes build on it.
    /// </summary>
    public class RoomBll : EntityBll
    {
        #region fields
        protected IRoomDal roomDal;
        private TextBll _txtBll;
        private static List<string> roomIdsSortRef = new List<string>();
        private static Dictionary<string, double> roomTypeIdsSortRef = new Dictionary<string, double>();
        #endregion

        #region properties
        protected TextBll txtBll
        {
            get
            {
                if (_txtBll == null)
                {
                    _txtBll = new TextBll();
                }
                return _txtBll;
            }
        }
        public List<string> RoomIdsSortRef { get { return roomIdsSortRef; } set { roomIdsSortRef = value; } }
        public List<string> RoomAttributes { get; set; } = new List<string>();
        public Dictionary<string, double> RoomTypeIdsSortRef { get { return roomTypeIdsSortRef; } set { roomTypeIdsSortRef = value; } }
        public static string RoomNamePrefix { get { return GetPrefixFromList(roomIdsSortRef, "R"); } }
        #endregion

        #region constructors
        public RoomBll(bool createDataAccessObj = true) : base(createDataAccessObj)
        {
            if (createDataAccessObj)
            {
                this.roomDal = DataLayerFactory.CreateDalInstance("Room") as IRoomDal;
                if (this.roomDal != null)
                {
                    this.roomDal.EntityEvents.EntityAdded += new EntityAddedHandler(EntityEvents_EntityAdded);
                    this.roomDal.EntityEvents.EntityUpdated += new EntityUpdatedHandler(EntityEvents_EntityUpdated);
                    this.roomDal.EntityEvents.DALError += new DALErrorHandler(EntityEvents_DALError);
                    this.baseDal = this.roomDal;
                }
            }
        }

        ~RoomBll()
        {
            if (this.roomDal != null)
            {
                this.roomDal.EntityEvents.EntityAdded -= new EntityAddedHandler(EntityEvents_EntityAdded);
                this.roomDal.EntityEvents.EntityUpdated -= new EntityUpdatedHandler(EntityEvents_EntityUpdated);
                this.roomDal.EntityEvents.DALError -= new DALErrorHandler(EntityEvents_DALError);
            }
        }
        #endregion

        #region sorting
        public override void PrepareSortParameters(int sortByAttributeOrderIndex = 0)
        {
            base.PrepareSortParameters(0);
            if (roomIdsSortRef.HasNoElement())
            {
                roomIdsSortRef = GetParameterList(ParameterMapName.RoomName);
            }
            Room.SortByAttributeOrderIndex = sortByAttributeOrderIndex;
            Room.IdsSortRef = CreateDictionaryWithIndexesFromList(roomIdsSortRef);
            if (sortByAttributeOrderIndex > 0)
            {
                if (RoomAttributes.HasNoElement())
                {
                    RoomAttributes = GetParameterList(ParameterMapName.RoomDescription);
                }
                Room.AttributeSortRef = CreateDictionaryWithIndexesFromList(RoomAttributes);
            }
            else
            {
                Room.AttributeSortRef = null;
            }
        }

        public void Sort(List<Room> rooms, int sortByAttributeOrderIndex = 0)
        {
            if (rooms.HasNoElement())
            {
                return;
            }
            PrepareSortParameters(sortByAttributeOrderIndex);
            rooms.Sort();
        }
        #endregion

        #region queries
        public virtual int GetAllCount()
        {
            GroupBll groupBll = new GroupBll();
            return groupBll.GetEntitiesCount("RG_All");
        }

        public List<Room> GetAll()
        {
            ReportArgs.Message = "searching rooms";
            ReportArgs.TotalJobs = GetAllCount();
            OnReportStarted(ReportArgs);
            if (this.roomDal == null)
            {
                OnReportCreated(null);
                return new List<Room>();
            }
            List<Room> rooms = this.roomDal.SelectAll();
            OnReportCreated(null);
            return rooms;
        }

        public List<Room> GetBy(string groupId, bool loadAttachedData = true)
        {
            return this.roomDal.SelectByGroup(groupId, loadAttachedData);
        }

        public List<Room> GetBy(string buildingId, string floorId, string roomId, bool loadAttachedData = true, IConnectionDal conn = null)
        {
            return this.roomDal.SelectRoomsBy(buildingId, floorId, roomId, loadAttachedData);
        }

        public List<Room> GetBy(ID[] ids, bool loadAttachedData = false, bool loadTexts = false)
        {
            return this.roomDal.SelectBy(ids, loadAttachedData, loadTexts);
        }

        public Room GetBy(ID id, bool loadAttachedData = true)
        {
            return this.roomDal.SelectBy(new ID[] { id }, loadAttachedData).FirstOrDefault();
        }

        public Room GetSingleBy(string buildingId, string floorId, string roomId)
        {
            return this.roomDal.SelectRoomBy(buildingId, floorId, roomId);
        }

        public HashSet<string> GetNamesBy(string buildingId = "-1", string floorId = "-1", string roomId = "-1")
        {
            return this.roomDal.SelectNamesBy(buildingId, floorId, roomId);
        }

        public List<Room> GetFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
        {
            return this.roomDal.SelectRoomsFromCommand(msg, loadAttachedData, loadTexts);
        }

        public Room GetSingleFromCommand(string msg, bool loadAttachedData = false, bool loadTexts = false)
        {
            return this.roomDal.SelectRoomFromCommand(msg, loadAttachedData, loadTexts);
        }

        public Room GetLucky()
        {
            return this.roomDal.SelectLucky();
        }

        public ID[] GetPreSelected()
        {
            return this.roomDal.GetPreSelected();
        }

        public List<Room> Reload(List<Room> rooms, bool loadAttachedData = true)
        {
            if (rooms == null) { return null; }
            return this.roomDal.Reload(rooms, loadAttachedData);
        }

        public Room Reload(Room room, bool loadAttachedData = true)
        {
            return this.roomDal.Reload(room, loadAttachedData);
        }

        public Room GetByWindowID(string buildingId, string floorId, string windowId)
        {
            return this.roomDal.SelectByWindowID(buildingId, floorId, windowId);
        }

        public void GetByWindowID(List<Window> wins, IConnectionDal conn = null)
        {
            this.roomDal.SelectRoomBy(wins, conn);
        }

        public void GetByWindowID(Window win, IConnectionDal conn = null)
        {
            this.roomDal.SelectRoomBy(new List<Window>() { win }, conn);
        }

        public void GetWindows(List<Room> rooms, IConnectionDal conn = null)
        {
            if (rooms.HasNoElement()) { return; }
            this.roomDal.SelectWindows(rooms, conn);
        }

        public void GetWindows(Room room, IConnectionDal conn = null)
        {
            this.roomDal.SelectWindows(new List<Room>() { room }, conn);
        }

        public bool Insert(Room room, IConnectionDal conn = null)
        {
            return this.roomDal.Insert(room, conn);
        }

        public void RemoveWindowsRef(Room room, ID windowId)
        {
            this.roomDal.RemoveWindowsRef(room, windowId);
        }

        public override Point3D GetModelSampleCoordinate()
        {
            Room lucky = this.GetLucky();
            if (lucky != null && lucky.Face != null && lucky.Face.Vertecies.HasElement())
            {
                return lucky.Face.Vertecies[0];
            }
            return null;
        }
        #endregion

        #region results
        public virtual void WriteResults(List<Room> rooms, CalculationType calcType, Regulations regulation)
        {
            ReportArgs.Message = "Writing results";
            ReportArgs.TotalJobs = rooms.Count;
            OnReportStarted(ReportArgs);
            this.roomDal.WriteResults(rooms, calcType, regulation);
            OnReportCreated(null);
        }

        /// <summary>
        /// -1 marks a result as not calculated; the contour ids of the cleared slots keep a single
        /// "0" id, as in AmenityBll.
        /// </summary>
        public virtual void ClearResult(List<Room> rooms, CalculationType calcType, GROUPS group, Regulations regulation, bool clearHatch = true, bool clearPrev = true)
        {
            int[] arrIndex = Room.GetContourArrayIndex(calcType, group);
            // sDA and DF keep each regulation's lit area in its own slots, where its post-process writes it and its results
            // read it: sDA 1 EN 17037, 3 LEED, 4 EFA, 5 BS EN 17037, 6 BREEAM (whatever the group); DF per group from 0 BREEAM,
            // 2 EN 17037, 4 BS EN 17037. A run clears its own regulation's, not another's. UDI, point-in-time and glare keep
            // their result in slot 0 (BS EN 17037 glare in 4) whatever the group, so a PROPOSED run (a self test) clears it as
            // a run of both groups does.
            // A view run writes the horizontal angle shares (0 to 2) whatever the group, its group's layer and distance shares
            // (odd slots 3 to 13 existing, even 4 to 14 proposed) and, for the proposed group only, the shares 15 to 19 (16 is
            // the one ViewResults reads as run), as RayViewCalc lays them; they are cleared so (the area in 20 stays).
            // UDI's slot 3, the share of the area below the target, is written with slot 0, and UDI's minimum and glare's mean
            // DGP beside the result (slot 1, BS EN 17037 glare 5) whatever the group.
            int offset = calcType == CalculationType.DF ? (regulation == Regulations.EN17037 ? 2 : regulation == Regulations.BS_EN17037 ? 4 : 0) : calcType == CalculationType.SGA && regulation == Regulations.BS_EN17037 ? 4 : 0;
            bool anyGroup = group == GROUPS.BOTH || calcType == CalculationType.UDI || calcType == CalculationType.PointInTime || calcType == CalculationType.SGA;
            int sdaSlot = regulation == Regulations.LEED ? 3 : regulation == Regulations.EFA ? 4 : regulation == Regulations.BS_EN17037 ? 5 : regulation == Regulations.BREEAM ? 6 : 1;
            // EN 17037's sDA and DF and BREEAM's sDA write the lit area over the minimum target beside it in the same run
            // (sDA slots 2 and 7, DF 6 per group), so it is cleared with it.
            int sdaMinSlot = sdaSlot == 1 || sdaSlot == 6 ? sdaSlot + 1 : -1;
            int minOffset = calcType == CalculationType.DF && regulation == Regulations.EN17037 ? 6 : -1;
            // Into the daylight autonomy results (Helper.Results) the sDA post-processes write the median lux (EN 17037 4,
            // BS EN 17037 11, BREEAM 18) or average lux (LEED 6, EFA 8) beside the lit area, and DI's the lux hours that
            // DIBREEAMResults takes as run (0), the WLP hours (2) and the area averages and shares (12 to 17); the occupied
            // hours and area stay, as in the climate factors.
            int[] daSlots = calcType == CalculationType.DI ? new[] { 0, 2, 12, 13, 14, 15, 16, 17 } : calcType != CalculationType.SDA ? new int[0]
                : new[] { regulation == Regulations.LEED ? 6 : regulation == Regulations.EFA ? 8 : regulation == Regulations.BS_EN17037 ? 11 : regulation == Regulations.BREEAM ? 18 : 4 };
            foreach (Room room in rooms)
            {
                if (room.LitAreas != null && room.LitAreas.ContainsKey(calcType))
                {
                    double[] result = room.LitAreas[calcType].Result;
                    for (int i = 0; i < result.Length; i++)
                    {
                        if (calcType == CalculationType.SDA ? i == sdaSlot || i == sdaMinSlot : (i == arrIndex[4] + offset || (anyGroup && i == offset) || (minOffset > 0 && (i == arrIndex[4] + minOffset || (anyGroup && i == minOffset))) || (calcType == CalculationType.View && (i < 3 || (i < 15 ? group == GROUPS.BOTH || i % 2 == (group == GROUPS.EXISTING ? 1 : 0) : group != GROUPS.EXISTING && i < 20))) || (calcType == CalculationType.UDI && (i == 1 || i == 3)) || (calcType == CalculationType.SGA && i == offset + 1))) { result[i] = -1; }
                    }
                }
                // The room's APSH is held in its sunlight hours, as APSHCalcHelper.SetRoomResults writes it.
                if (calcType == CalculationType.APSH)
                {
                    if (group == GROUPS.EXISTING || group == GROUPS.BOTH) { room.SunlightSummer[0] = room.SunlightWinter[0] = -1; }
                    if (group == GROUPS.PROPOSED || group == GROUPS.BOTH) { room.SunlightSummer[1] = room.SunlightWinter[1] = -1; }
                }
                // The room's average, minimum and maximum DF are held per regulation, as the DF post-processes write them
                // (DFBREEAMResults takes a room as run by its average); the average's third slot is the median DF, which the
                // EN 17037 and BS EN 17037 post-processes write whatever the group (BREEAM's stays -1).
                foreach (var dfs in calcType == CalculationType.DF ? new[] { room.AverageDaylightFactor, room.MinDaylightFactor, room.MaxDaylightFactor } : new Dictionary<Regulations, DoubleArrayWrapper>[0])
                {
                    if (dfs == null || !dfs.TryGetValue(regulation, out var adf)) { continue; }
                    if (group == GROUPS.EXISTING || group == GROUPS.BOTH) { adf.Result[0] = -1; }
                    if (group == GROUPS.PROPOSED || group == GROUPS.BOTH) { adf.Result[1] = -1; }
                    if (dfs == room.AverageDaylightFactor) { adf.Result[2] = -1; }
                }
                foreach (int i in daSlots.Where(i => room.DaylightAutonomyResults != null && i < room.DaylightAutonomyResults.Length)) { room.DaylightAutonomyResults[i] = -1; }
                ClearContourIds(room.ContourIds, arrIndex, clearHatch);
                if (clearPrev) { ClearContourIds(room.PreContourIds, arrIndex, clearHatch); }
                room.CalculationsInfo[calcType] = new string[] { DateTime.Now.ToString(), Helper.GetAssemblyVersion(), "" };
            }
        }

        public void ClearResult(Room room)
        {
            if (room.LitAreas != null)
            {
                foreach (var litArea in room.LitAreas.Values)
                {
                    for (int i = 0; i < litArea.Result.Length; i++) { litArea.Result[i] = -1; }
                }
            }
            // The sunlight hours, the daylight factors per regulation and the daylight autonomy results are results too
            // (the APSH, DF and DI results take a room as run by them).
            room.SunlightSummer = new float[] { -1, -1 };
            room.SunlightWinter = new float[] { -1, -1 };
            foreach (var df in new[] { room.AverageDaylightFactor, room.MinDaylightFactor, room.MaxDaylightFactor }.Where(dfs => dfs != null).SelectMany(dfs => dfs.Values))
            {
                for (int i = 0; i < df.Result.Length; i++) { df.Result[i] = -1; }
            }
            for (int i = 0; i < (room.DaylightAutonomyResults?.Length ?? 0); i++) { room.DaylightAutonomyResults[i] = -1; }
            foreach (var ids in (room.ContourIds ?? new ContourIdsWrapper[0]).Concat(room.PreContourIds ?? new ContourIdsWrapper[0]))
            {
                ids.Ids = new List<ID>() { new ID("0") };
            }
        }

        private static void ClearContourIds(ContourIdsWrapper[] contourIds, int[] arrIndex, bool clearHatch)
        {
            if (contourIds == null) { return; }
            if (arrIndex[1] < contourIds.Length) { contourIds[arrIndex[1]].Ids = new List<ID>() { new ID("0") }; }
            if (clearHatch && arrIndex[2] < contourIds.Length) { contourIds[arrIndex[2]].Ids = new List<ID>() { new ID("0") }; }
        }

        public void SetClimateDaylightCriteria(Room room, CalculationType calcType, Regulations regulation)
        {
            // BREEAM sDA and glare have no criterion of their own: SDABREEAMResults and SGABREEAMResults judge by
            // the EN 17037 ones, whose SetRoomCriterion writes the BREEAM targets too; BREEAM ASE likewise by the LEED one.
            if ((calcType == CalculationType.SDA || calcType == CalculationType.SGA) && regulation == Regulations.BREEAM) { regulation = Regulations.EN17037; }
            if (calcType == CalculationType.ASE && regulation == Regulations.BREEAM) { regulation = Regulations.LEED; }
            var criterion = ProjectDetails.Instance.GetAssessmentCriteria(calcType, regulation) as ClimateCriterion;
            if (criterion != null)
            {
                criterion.SetRoomCriterion(room);
            }
        }

        /// <summary>
        /// Computes each window's area below the room's working plane; returns how many windows
        /// could not be computed (their BelowArea stays -1 and the failure is logged).
        /// </summary>
        public int GetWindowsBelowArea(List<Room> rooms, WindowBll windowBll)
        {
            int failed = 0;
            foreach (Room room in rooms)
            {
                if (room.Windows == null) { continue; }
                foreach (Window win in room.Windows)
                {
                    try
                    {
                        windowBll.GetBelowArea(win, room, Point3D.Zero);
                    }
                    catch (Exception ex)
                    {
                        Helper.Logger.Log(ex, string.Format("Could not get below area for window {0} of room {1}", win.UniqueId, room.UniqueId));
                    }
                    if (win.BelowArea < 0) { failed++; }
                }
            }
            return failed;
        }

        public virtual double GetCalculationFactor(CalculationType calcType)
        {
            // The no-sky line (DD) takes its own criterion's factor; the other room contours take ROL's.
            if (calcType == CalculationType.DD && ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DD, Regulations.BRE) is DDBRECriterion dd)
                return Math.Max(0, dd.PassFactor);
            var criterion = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.ROL, Regulations.BRE) as ROLBRECriterion;
            return Math.Max(0, criterion != null ? criterion.PassFactor : ProjectDetails.Instance.ROLDFTarget);
        }

        // Room colour banding reads the project's ROL banding settings, as AmenityBll reads the Amenity ones.
        public virtual double[] GetCalculationFactorRange(CalculationType calcType)
        {
            return new double[] { Math.Max(0, ProjectDetails.Instance.RolFactorMin), Math.Max(0, ProjectDetails.Instance.RolFactorMax), Math.Max(0, ProjectDetails.Instance.RolStep) };
        }

        public virtual bool EnabledContourColorBanding(CalculationType calcType)
        {
            return ProjectDetails.Instance.ROLColorBanding;
        }

        public virtual Color[] GetContourColorBandingMinMax(CalculationType calcType)
        {
            return new Color[] { Color.FromArgb(ProjectDetails.Instance.ROLColorBandingMin), Color.FromArgb(ProjectDetails.Instance.ROLColorBandingMax) };
        }

        // Band layers sit under the room's contour layer name, which FloorFilter thaws.
        public virtual string GetContourColorBandingLayername(string layerid, GROUPS gr, CalculationType calctype, decimal factor)
        {
            return String.Join("_", GetContourLayerName(layerid, calctype, gr), (int)factor);
        }

        protected virtual double GetPointCalcHeight(Room r, LightVector p, double calcH)
        {
            return calcH;
        }
        #endregion

        #region layers and images
        // Contour layers are <LayerId>_<GROUP><area> and loss/gain hatches <LayerId>_LossGain<area>, the names
        // FloorFilter, the contour colour settings and the Belrilin hatch clear look for; amenities' go under
        // <LayerId>_Amenity, as FloorFilter and AmenityBll's colour bands name them.
        public static string ContourLayerSuffix(CalculationType calcType, GROUPS group)
        {
            return (calcType == CalculationType.AMENITY ? "_Amenity" : "") + "_" + group + (calcType == CalculationType.ROL || calcType == CalculationType.AMENITY ? "LitArea" : calcType == CalculationType.DD ? "NoSkyLine" : calcType + "Area");
        }

        public static string GridPointLayer(CalculationType calcType)
        {
            return string.Format("GridPoints_{0}", calcType);
        }

        public string GetContourLayerName(string layerId, CalculationType calcType, GROUPS group, bool isHatch = false, string suffix = "")
        {
            return layerId + (isHatch ? (calcType == CalculationType.AMENITY ? "_Amenity" : "") + "_LossGain" + (calcType == CalculationType.ROL || calcType == CalculationType.AMENITY ? "LitArea" : calcType == CalculationType.DD ? "NoSkyArea" : calcType + "Area") : ContourLayerSuffix(calcType, group)) + suffix;
        }

        public string CreateContourLayer(string layerId, CalculationType calcType, GROUPS group, IConnectionDal conn, bool isHatch = false, string suffix = "")
        {
            string layerName = GetContourLayerName(layerId, calcType, group, isHatch, suffix);
            CreateLayer(layerName, isHatch ? Color.Gray : Color.White, false, false, false, conn);
            return layerName;
        }

        public string GetResultTextureImageFolder(CalculationType calcType)
        {
            return Path.Combine(DocumentImageFolder, "Room Results", calcType.ToString());
        }

        public string GetResultTextureImageName(string uniqueId, string calcType, string group, string suffix = "")
        {
            return string.Format("{0}_{1}_{2}{3}", uniqueId, calcType, group, suffix);
        }

        public string GetResultTextureImageFilename(string uniqueId, CalculationType calcType, GROUPS group, bool isHatch, string suffix = "")
        {
            string name = GetResultTextureImageName(uniqueId, calcType.ToString(), group.ToString(), (isHatch ? "_Hatch" : "") + suffix);
            return Path.Combine(GetResultTextureImageFolder(calcType), name + ".png");
        }

        public ID AddImageAndCrop(Room room, CoordinateSystem cs, string imagePath, double transparency, IConnectionDal conn = null)
        {
            return this.roomDal.InsertAndCropImage(room, cs, imagePath, transparency, conn);
        }

        public ID InsertResultImage(Face face, CoordinateSystem cs, string imagePath, IConnectionDal conn = null)
        {
            return this.roomDal.InsertResultImage(face, cs, imagePath, conn);
        }

        public Face GetRoomOffsetFace(Room room, double offsetFromWall)
        {
            return this.roomDal.GetRoomOffsetFace(room, offsetFromWall);
        }

        protected List<Mesh> CreateMeshByID(Room room, double length, IConnectionDal conn, Point3D shiftCoord, bool loadheavydata, double offset, bool useUniformGridPointsForRoom)
        {
            return this.roomDal.CreateMeshByID(room, length, conn, shiftCoord, loadheavydata, offset, useUniformGridPointsForRoom);
        }

        /// <summary>
        /// Splats the grid-point results of one slot onto a film covering the face, size pixels on
        /// its longer side, each point spread over one grid spacing by the chosen filter. The film
        /// is laid out in the face's Transformation, the frame the image is placed in, when the
        /// caller sets one; other faces that are not horizontal are measured in their own plane.
        /// </summary>
        public ImageFilmBase<double> CreateImageFromContour(Face face, double gridSpacing, List<GridPoint> gridPoints, int resultIndex, int size, FilterMode filterMode)
        {
            CoordinateSystem cs = face.IsHorizontal() ? null : face.CoordinateSystem;
            Func<Point3D, Point3D> toPlane = p =>
            {
                if (face.Transformation == null) { return cs == null ? p : p.ToLocal(cs); }
                var q = new Point3D(p.X, p.Y, p.Z);
                q.Transform(face.Transformation);
                return q;
            };
            var corners = face.Vertecies.Select(toPlane).ToList();
            double minX = corners.Min(p => p.X), minY = corners.Min(p => p.Y), maxY = corners.Max(p => p.Y);
            double extent = Math.Max(corners.Max(p => p.X) - minX, corners.Max(p => p.Y) - minY);
            if (extent <= 0 || size <= 1)
            {
                return new ImageFilmDouble(0, 0);
            }
            double scale = (size - 1) / extent;
            var film = new ImageFilmDouble((int)Math.Ceiling((corners.Max(p => p.X) - minX) * scale) + 1, (int)Math.Ceiling((corners.Max(p => p.Y) - minY) * scale) + 1);
            double radius = Math.Max(1, gridSpacing * scale);
            film.Filter = Filter.GetInstace(filterMode, new LightVector(radius, radius, 0), 3.0) ?? Filter.GetInstace(FilterMode.Triangle, new LightVector(radius, radius, 0), 3.0);
            foreach (GridPoint gp in gridPoints)
            {
                if (gp.Results == null || resultIndex >= gp.Results.Length) { continue; }
                var p = toPlane(Point3D.FromLightVector(gp.Point));
                // y runs down from the face's top edge: the film keeps y = 0 in its last row and
                // the writers flip the bitmap, so y = 0 lands in the image's top row (+Y).
                double x = (p.X - minX) * scale, y = (maxY - p.Y) * scale;
                film.AddToPixel((int)x, (int)y, new LightVector(x, y, 0), gp.Results[resultIndex]);
            }
            return film;
        }

        public void DrawGridPoints(Room room, CalculationType calcType, GROUPS group, bool drawPoints = false, bool drawValues = true)
        {
            var gridPoints = room.PerimeterGridPoints.Concat(room.AreaGridPoints).ToList();
            if (drawPoints)
            {
                CreateLayer(GridPointLayer(calcType), Color.White);
                InsertPoints(gridPoints.Select(gp => new Point3D(gp.Point.X, gp.Point.Y, GetPointCalcHeight(room, gp.Point, room.CalculationHeight))).ToList(), GridPointLayer(calcType));
            }
            if (drawValues)
            {
                int resultIndex = Room.GetContourArrayIndex(calcType, group)[4];
                string layer = GetContourLayerName(room.LayerId, calcType, group) + "Text";
                CreateLayer(layer, Color.White);
                var texts = room.AreaGridPoints.Where(gp => gp.Results != null && resultIndex < gp.Results.Length)
                    .Select(gp => new Text(gp.Results[resultIndex].ToString("F2"), Point3D.FromLightVector(gp.Point), room.Face.Normal) { LayerName = layer, Height = room.GridSpacing * 0.25 }).ToList();
                txtBll.CreateTexts(texts);
            }
        }

        public void DrawTriangles(Room room)
        {
            if (room.TriangleValues.HasNoElement())
            {
                CreateTriangles(room);
            }
            var gps = room.PerimeterGridPoints.Concat(room.AreaGridPoints).Select(gp => new Point3D(gp.Point.X, gp.Point.Y, GetPointCalcHeight(room, gp.Point, room.CalculationHeight))).ToList();
            var lines = new List<Line>();
            foreach (Triangle t in room.TriangleValues)
            {
                lines.Add(new Line(gps[(int)t.A], gps[(int)t.B]));
                lines.Add(new Line(gps[(int)t.B], gps[(int)t.C]));
                lines.Add(new Line(gps[(int)t.C], gps[(int)t.A]));
            }
            CreateLayer("Room_Triangles", Color.White);
            InsertLines(lines, "Room_Triangles");
        }
        #endregion

        #region contours
        public void CalculateContour(Room room, double contour_Value, CalculationType calcType, GROUPS group)
        {
            if (room.TriangleValues.HasNoElement())
            {
                CreateTriangles(room);
            }
            CalculateContourWithoutRefinment(room, contour_Value, calcType, group);
        }

        /// <summary>
        /// Rooms are traced with the same triangle walk as amenities; a room floor is horizontal,
        /// so the walk runs on the room itself.
        /// </summary>
        public virtual void CalculateContourWithoutRefinment(Room room, double contour_Value, CalculationType calcType, GROUPS group)
        {
            new AmenityBll(false).CalculateContourWithoutRefinment(room, contour_Value, calcType, group);
        }

        public void CreateGridPoints(Room room)
        {
            CreateGridPoints(room, room.Face.IsHorizontal());
        }

        /// <summary>
        /// Perimeter points at the grid spacing and a regular grid of area points over the face.
        /// Faces that are not horizontal are laid out on a copy moved into their own plane, as the
        /// Revit amenity register does.
        /// </summary>
        protected virtual void CreateGridPoints(Room room, bool isHorizontal)
        {
            Face face = isHorizontal ? room.Face : Helper.CloneObject(room.Face);
            CoordinateSystem cs = isHorizontal ? null : room.Face.CoordinateSystem;
            if (cs != null) { face.ToLocal(cs); face.CreateEdges(face.Vertecies); }
            face.CreatePrimeterValues(room.GridSpacing);
            if (face.CreateGridPoints(room.GridSpacing, room.GridSpacing) <= 0)
            {
                throw new ArithmeticException("Cannot create grid points.");
            }
            if (cs != null)
            {
                face.ToWorld(cs);
                room.AreaGridPoints = face.AreaGridPoints;
                room.PerimeterGridPoints = face.PerimeterGridPoints;
            }
        }

        public virtual void CreateTriangles(Room room)
        {
            CreateMeshTriangles(room);
        }

        /// <summary>
        /// Delaunay triangulation (Bowyer-Watson) of the perimeter grid points followed by the area
        /// grid points; triangle corners index that combined list. Triangles whose centre lies outside
        /// the face (taken in its own plane when it is not horizontal) are dropped.
        /// </summary>
        protected void CreateMeshTriangles(Room room)
        {
            var gps = room.PerimeterGridPoints.Concat(room.AreaGridPoints).ToList();
            CoordinateSystem cs = room.Face.IsHorizontal() ? null : room.Face.CoordinateSystem;
            var pts = gps.Select(gp => Point3D.FromLightVector(gp.Point)).Select(p => cs == null ? p : p.ToLocal(cs)).ToList();
            room.TriangleValues = new List<Triangle>();
            int n = pts.Count;
            if (n < 3) { return; }
            double minX = pts.Min(p => p.X), maxX = pts.Max(p => p.X), minY = pts.Min(p => p.Y), maxY = pts.Max(p => p.Y);
            // The enclosing triangle lies far out: the circumcircle of an outline edge and an enclosing corner bulges
            // inside the outline by about edge^2 / (4 x distance), and a grid point that close to the edge takes the edge away.
            double d = 100000 * Math.Max(maxX - minX, maxY - minY) + 1, mx = (minX + maxX) / 2, my = (minY + maxY) / 2;
            pts.Add(new Point3D(mx - 2 * d, my - d, 0));
            pts.Add(new Point3D(mx + 2 * d, my - d, 0));
            pts.Add(new Point3D(mx, my + 2 * d, 0));
            var tris = new List<int[]>() { new[] { n, n + 1, n + 2 } };
            for (int i = 0; i < n; i++)
            {
                // The cavity grows from the triangle holding the point through neighbours whose circumcircle
                // holds it, so near-cocircular grid points cannot split it (overlapping triangles, lost edges).
                var circ = tris.Where(t => InCircumcircle(pts[t[0]], pts[t[1]], pts[t[2]], pts[i])).ToList();
                var bad = new List<int[]> { circ.FirstOrDefault(t => Inside(pts, t, pts[i]) >= 0) ?? tris.Aggregate((u, v) => Inside(pts, u, pts[i]) >= Inside(pts, v, pts[i]) ? u : v) };
                for (int k = 0; k < bad.Count; k++)
                {
                    bad.AddRange(circ.Where(t => !bad.Contains(t) && t.Count(bad[k].Contains) == 2).ToList());
                }
                var edges = bad.SelectMany(t => new[] { Tuple.Create(t[0], t[1]), Tuple.Create(t[1], t[2]), Tuple.Create(t[2], t[0]) })
                    .GroupBy(e => Tuple.Create(Math.Min(e.Item1, e.Item2), Math.Max(e.Item1, e.Item2)))
                    .Where(g => g.Count() == 1).Select(g => g.First()).ToList();
                tris.RemoveAll(bad.Contains);
                tris.AddRange(edges.Select(e => new[] { e.Item1, e.Item2, i }));
            }
            Face inPlane = cs == null ? room.Face : new Face(room.Face.Vertecies.Select(p => p.ToLocal(cs)).ToList());
            foreach (var t in tris.Where(t => t.All(v => v < n)))
            {
                if (!inPlane.IsWithin(new Point3D((pts[t[0]].X + pts[t[1]].X + pts[t[2]].X) / 3, (pts[t[0]].Y + pts[t[1]].Y + pts[t[2]].Y) / 3, pts[t[0]].Z)))
                {
                    continue;
                }
                room.TriangleValues.Add(new Triangle(t[0], t[1], t[2]));
            }
        }

        /// <summary>
        /// Least signed distance-like value of p inside the counter-clockwise triangle t (negative outside).
        /// </summary>
        private static double Inside(List<Point3D> pts, int[] t, Point3D p)
        {
            return Enumerable.Range(0, 3).Min(k => (pts[t[(k + 1) % 3]].X - pts[t[k]].X) * (p.Y - pts[t[k]].Y) - (pts[t[(k + 1) % 3]].Y - pts[t[k]].Y) * (p.X - pts[t[k]].X));
        }

        private static bool InCircumcircle(Point3D a, Point3D b, Point3D c, Point3D p)
        {
            double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y, cx = c.X - p.X, cy = c.Y - p.Y;
            double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
            double orient = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
            return orient > 0 ? det > 0 : det < 0;
        }

        /// <summary>
        /// Index of the triangle having both perimeter points as corners; where the triangulation holds
        /// no such triangle (an outline edge by a reflex corner, or one a grid point lies a hair inside),
        /// a triangle at the first point, whose inside the contour walk samples; -1 if none.
        /// </summary>
        protected int GetTriangleNumber(Room room, int p1_Index, int p2_Index)
        {
            if (room.TriangleValues == null) { return -1; }
            int index = room.TriangleValues.FindIndex(t => (t.A == p1_Index || t.B == p1_Index || t.C == p1_Index) && (t.A == p2_Index || t.B == p2_Index || t.C == p2_Index));
            return index >= 0 ? index : room.TriangleValues.FindIndex(t => t.A == p1_Index || t.B == p1_Index || t.C == p1_Index);
        }

        /// <summary>
        /// Point at fraction t of the way from p1 to p2.
        /// </summary>
        protected Point3D PolarInterpolatePoint(Point3D p1, Point3D p2, double t)
        {
            return new Point3D(p1.X + t * (p2.X - p1.X), p1.Y + t * (p2.Y - p1.Y), p1.Z + t * (p2.Z - p1.Z));
        }

        /// <summary>
        /// Walks the unused segments joined end to end from nextPoint, appending each far end to
        /// ordPoints and marking the segment used; finalIndex ends on the last point appended.
        /// </summary>
        protected void GetNextVertex(Point3D nextPoint, List<Segment> segmentList, List<Point3D> ordPoints, ref int finalIndex)
        {
            double tol = Entity.Tolerance;
            Func<Point3D, bool> isNext = p => Math.Abs(p.X - nextPoint.X) < tol && Math.Abs(p.Y - nextPoint.Y) < tol;
            while (true)
            {
                Segment seg = segmentList.FirstOrDefault(s => !s.Used && (isNext(s.P1) || isNext(s.P2)));
                if (seg == null) { return; }
                seg.Used = true;
                Point3D far = isNext(seg.P1) ? seg.P2 : seg.P1;
                ordPoints.Add(new Point3D(far.X, far.Y, 0));
                finalIndex = ordPoints.Count - 1;
                nextPoint.X = far.X;
                nextPoint.Y = far.Y;
            }
        }
        #endregion
    }
}
