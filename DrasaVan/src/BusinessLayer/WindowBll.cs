/*
 * Business-layer wrapper for windows: it takes an IWindowDal from DataLayerFactory and adds
 * progress reporting, sorting, room lookup, result clearing and geometry helpers on top of it.
 * Many queries pass straight to the DAL. Some are framed by OnReportStarted and OnReportCreated,
 * with a total taken from the WG_All group count. Sorting depends on static sort references on
 * Window and Room, which PrepareSortParameters fills before List.Sort runs. The window name order
 * is cached in a static list shared by every instance, and room lookups go through a RoomBll held
 * by each instance or passed in.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using BridaNex;
using System.Drawing;
using System.Drawing.Drawing2D;
using static DrasaVan.Notification.Events;
using System.IO;


namespace DrasaVan.BusinessLayer
{
    public class WindowBll : EntityBll
    {
        #region fields
        /// <summary>
        /// Created in the constructor and used by PrepareSortParameters for the room sort order,
        /// and by GetAllRooms and Validate for room lookups.
        /// </summary>
        private RoomBll roomBll;
        protected IWindowDal winDal;
        private TextBll _txtBll;
        /// <summary>
        /// Static, so the window name order loaded once by PrepareSortParameters is shared by every
        /// WindowBll and kept until it is replaced through WinIdsSortRef.
        /// </summary>
        private static List<string> winIdsSortRef = new List<string>();
        /// <summary>
        /// Created on first read and then reused by this instance.
        /// </summary>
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
        #endregion

        #region properties
        /// <summary>
        /// Instance accessor to the static list, so setting it here changes the order that every
        /// WindowBll instance sorts by.
        /// </summary>
        public List<string> WinIdsSortRef
        {
            get { return winIdsSortRef; }
            set { winIdsSortRef = value; }
        }

        /// <summary>
        /// Instance list, while Window.AttributeSortRef is set through the type: once that
        /// reference is built, another instance's list is not read until a call with index 0 resets
        /// it.
        /// </summary>
        public List<string> WindowAttributes { get; set; } = new List<string>();

        /// <summary>
        /// Passes the shared window name list and "W" to GetPrefixFromList, so the result follows
        /// whichever list PrepareSortParameters or WinIdsSortRef last stored.
        /// </summary>
        public static string WindowNamePrefix
        {
             get 
             {
                return GetPrefixFromList(winIdsSortRef, "W");
             }
        }

        #endregion

        #region Constructor
        public WindowBll()
            : base(true)
        {
            // If the factory returns something that is not an IWindowDal, the cast gives null: no
            // handlers are attached and baseDal is not set here.
            this.winDal = DataLayerFactory.CreateDalInstance("Window") as IWindowDal;
            if (winDal != null)
            {
                winDal.EntityEvents.EntityAdded += new EntityAddedHandler(EntityEvents_EntityAdded);
                winDal.EntityEvents.EntityUpdated += new EntityUpdatedHandler(EntityEvents_EntityUpdated);
                winDal.EntityEvents.DALError += new DALErrorHandler(EntityEvents_DALError);
                this.baseDal = winDal;
            }

            roomBll = new RoomBll(true);
        }

        /// <summary>
        /// Detaches the same three handlers; delegate equality lets a new delegate for the same
        /// method and target remove the one added in the constructor.
        /// </summary>
        ~WindowBll()
        {
            if (winDal != null)
            {
                winDal.EntityEvents.EntityAdded -= new EntityAddedHandler(EntityEvents_EntityAdded);
                winDal.EntityEvents.EntityUpdated -= new EntityUpdatedHandler(EntityEvents_EntityUpdated);
                winDal.EntityEvents.DALError -= new DALErrorHandler(EntityEvents_DALError);
            }
        }
        #endregion

        #region Parent Overrides
        public override void PrepareSortParameters(int sortByAttributeOrderIndex = 0)
        {
            // The base always receives 0 here; the requested index is applied to Room and to
            // Window's attribute order further down instead.
            base.PrepareSortParameters(0);
            try
            {
                // Lists are fetched from the parameter map only while they are empty, so later
                // calls reuse them, but the Window and Room index dictionaries are rebuilt on
                // every call.
                if (winIdsSortRef.HasNoElement() == true)
	            {
		            winIdsSortRef = GetParameterList(Helper.ParameterMapName.WindowName);
	            }
                Window.IdsSortRef = CreateDictionaryWithIndexesFromList(winIdsSortRef);
                
                if (roomBll.RoomIdsSortRef.HasNoElement() == true)
	            {
		            roomBll.RoomIdsSortRef = GetParameterList(Helper.ParameterMapName.RoomName);
	            }

                Room.SortByAttributeOrderIndex = sortByAttributeOrderIndex;
                Room.IdsSortRef = CreateDictionaryWithIndexesFromList(roomBll.RoomIdsSortRef);

                // A positive index turns attribute ordering on. The attribute dictionary is built
                // only while Window.AttributeSortRef is null, so it stays as first built until a
                // call with index 0 sets it back to null.
                if (sortByAttributeOrderIndex > 0)
                {
                    if (WindowAttributes.HasNoElement() == true)
                    {
                        WindowAttributes = GetParameterList(Helper.ParameterMapName.WindowDescription);
                    }

                    if (Window.AttributeSortRef == null)
                    {
                        Window.AttributeSortRef = CreateDictionaryWithIndexesFromList(WindowAttributes);
                    }
                }
                else
                {
                    Window.AttributeSortRef = null;
                }
            }
            catch (Exception exc)
            {
                throw exc; 
            }

        }

        /// <summary>
        /// List.Sort uses Window's own comparison, which reads the static references set by
        /// PrepareSortParameters, so preparation has to run first. Exceptions from either step are
        /// caught and not passed on.
        /// </summary>
        public void Sort(List<Window> wins, int sortByAttributeOrderIndex = 0)
        {
            try
            {
                if (wins.HasNoElement() == true)
                {
                    return;
                }

                PrepareSortParameters(sortByAttributeOrderIndex);
                wins.Sort();

            }
            catch (Exception)
            {
            }
        }
       
        public void RemoveSecondaryGlazings(List<Window> wins)
        {
            if (wins.HasNoElement() == true)
            {
                return;
            }

            // remove secondary/tertiary glazings
            var sgs = wins.Where(w => w.IsSecondaryGlazing).ToList();
            // sgs is a separate list built by ToList, so removing items from wins does not alter a
            // collection that is still being enumerated.
            if (sgs.HasElement() == true)
            {
                sgs.ForEach(sg => { wins.Remove(sg); });
            }
        }

        public List<Window> GetBy(string groupName)
        {
            ReportArgs.Message = "searching windows";
            // The total is the count of the WG_All group, not of groupName, so progress is
            // measured against all windows.
            ReportArgs.TotalJobs = this.GetAllCount();
            OnReportStarted(ReportArgs);

            List<Window> wins = winDal.SelectBy(groupName);

            OnReportCreated(null);
            return wins;       
        }

        public List<Window> GetBy(ID[] ids, bool loadTexts)
        {
            // Ids pass through ReloadId first; when none come back, null is returned rather than
            // an empty list.
            ID[] nids = ReloadId(ids);
            if (nids.HasElement() == true)
            {
                return winDal.SelectBy(nids, loadTexts);
            }

            return null;
        }

        public Window GetBy(ID id, IConnectionDal conn = null)
        {
            if (this.ReloadId(id) == true)
            {
                return winDal.SelectBy(id, conn);
            }

            return null;
        }

        

        public Window Reload(Window win)
        {
            return winDal.Reload(win);
        }

        public List<Window> Reload(List<Window> wins)
        {
            return winDal.Reload(wins);
        }


        public bool SpinWindows(List<Window> wins)
        {
            return winDal.SpinWindows(wins);
        }
        #endregion

        public void SetRoom(RoomBll roomBll, List<Window> wins, IConnectionDal conn = null, bool showProgress=true)
        {
            if (showProgress == true)
            {
                ReportArgs.Message = "searching room for windows";
                ReportArgs.TotalJobs = this.GetAllCount();
                OnReportStarted(ReportArgs);
            }

            List<Window> ws = new List<Window>();
            for (int i = 0; i < wins.Count; i++)
            {
                Window w = wins[i];
                if (w.FileVersion.CompareVer("1.2.8.0") < 0 || (w.RoomId != null && w.RoomId.HandleId == (-1).ToString("X")))
                {
                    w.Room = roomBll.GetByWindowID(w.BuildingName, w.FloorName, w.Name);
                }
                else
                {
                    ws.Add(w);
                }
                if (showProgress == true)
                {
                    // Progress is reported once per window in either branch, before the batch call
                    // runs.
                    OnReportProgress(ReportArgs);
                }
            }
            if (ws.Count > 0)
            {
                // The batch call receives only the windows collected in ws.
                roomBll.GetByWindowID(ws, conn);
            }
            if (showProgress == true)
            {
                OnReportCreated(null);
            }
        }

        public void SetRoom(RoomBll roomBll, Window w, IConnectionDal conn = null)
        {
            // Same version and handle test as the list overload; the second branch passes just
            // this window and conn to RoomBll.
            if (w.FileVersion.CompareVer("1.2.8.0") < 0 || (w.RoomId != null && w.RoomId.HandleId == (-1).ToString("X")))
            {
                w.Room = roomBll.GetByWindowID(w.BuildingName, w.FloorName, w.Name);
            }
            else
            {
                roomBll.GetByWindowID(w, conn);
            }
        }

        public List<Window> GetFromCommand(string msg, bool loadTexts = false)
        {
            return winDal.SelectWindowsFromCommand(msg, loadTexts);
        }

        public Window GetSingleFromCommand(string msg, bool loadTexts = false)
        {
            return winDal.SelectWindowFromCommand(msg, loadTexts);
        }

        public List<Window> GetBy(string buildingId, string floorId, string winId, IConnectionDal conn = null)
        {
            ReportArgs.Message = "searching windows";
            ReportArgs.TotalJobs = this.GetAllCount();
            OnReportStarted(ReportArgs);

            List<Window> wins = winDal.SelectWindowsBy(buildingId, floorId, winId, conn);

            // Reports "3 windows fetched." for three results, or "Window not found." when the list
            // is empty.
            ReportArgs.Message = wins.HasElement() == true ? string.Format("{0} windows fetched.", wins.Count) : "Window not found.";
            OnReportCreated(ReportArgs);
            return wins;
        }

        public Window GetSingleBy(string buildingId, string floorId, string winId, IConnectionDal conn = null)
        {
            return winDal.SelectBy(buildingId, floorId, winId, conn);
            
        }

        public Window GetLucky()
        {
            return winDal.SelectLucky();
        }

        public ID[] GetPreSelected()
        {
            return winDal.GetPreSelected();
        }

        public List<Window> GetAll()
        {
            ReportArgs.Message = "searching windows";
            ReportArgs.TotalJobs = this.GetAllCount();
            OnReportStarted(ReportArgs);

            List<Window> wins = winDal.SelectAll();

            OnReportCreated(null);
            return wins;
        }

        public HashSet<string> GetNamesBy(string buildingId, string floorId, string winId)
        {
            return winDal.SelectNamesBy(buildingId, floorId, winId);
        }

        public List<Room> GetAllRooms(List<Window> windows)
        {
            var rooms = new List<Room>();
            if (windows.HasElement() == false)
            {
                return rooms;
            }

            // Each window is resolved on its own through SetRoom without a connection. A room is
            // kept once per UniqueId, so two windows in the same room yield one entry.
            foreach (var win in windows)
            {
                this.SetRoom(roomBll, win);
                if (win.Room != null && rooms.Exists(r => r.UniqueId == win.Room.UniqueId) == false)
                {
                    rooms.Add(win.Room);
                }
            }

            // Loads the windows of every collected room through RoomBll before the list is
            // returned.
            roomBll.GetWindows(rooms);
            return rooms;
        }

        public int GetAllCount()
        {
            // A new GroupBll is created on each call; the reporting searches in this class use the
            // result as their total.
            GroupBll grbll = new GroupBll();
            return grbll.GetEntitiesCount("WG_All");
        }

        public void WriteResults(List<Window> wins, Helper.CalculationType calcType, Helper.Regulations regulation, bool showProgress = true)
        {
            if (wins.HasNoElement() == true)
            {
                return;
            }

            // The flag both frames the write with start and finish reports and is passed on to the
            // DAL.
            if (showProgress == true)
            {
                ReportArgs.Message = "Writing results";
                ReportArgs.TotalJobs = wins.Count;
                OnReportStarted(ReportArgs);

                winDal.WriteResults(wins, calcType, regulation, true);

                OnReportCreated(null);
            }
            else
            {
                winDal.WriteResults(wins, calcType, regulation, false);
            }
             
        }

        /// <summary>
        /// -1 marks a result as not calculated. EXISTING clears the even SkyComponents slots and
        /// the existing sunlight values; PROPOSED clears the odd slots and the proposed values;
        /// BOTH clears both sets. UNKNOWN clears every calculation type.
        /// </summary>
        public void ClearResult(Window w, Helper.CalculationType calcType = Helper.CalculationType.UNKNOWN, Helper.GROUPS group = Helper.GROUPS.BOTH)
        {
            // The two switches run in turn, so BOTH falls into the existing case here and the
            // proposed case below. A group that matches neither case clears nothing but is still
            // stamped at the end.
            switch (group)
            {
                case Helper.GROUPS.EXISTING: //window handles
                case Helper.GROUPS.BOTH: // both windows
                    // SkyComponents is indexed up to 7 without checks, so it needs at least eight
                    // entries; SunlightExposure is the only array tested for null.
                    if (calcType == Helper.CalculationType.VSC || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        // Slots pair up by calculation: 0/1 VSC, 2/3 (read as HSC), 4/6 and 5/7 the ADF
                        // below and upper parts the engine writes, each as existing/proposed.
                        w.SkyComponents[0] = -1d;
                    }

                    if (calcType == Helper.CalculationType.ADF || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SkyComponents[2] = -1d;
                    }

                    if (calcType == Helper.CalculationType.APSH || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SunlightSummerExisting = w.SunlightWinterExisting = -1f;
                    }

                    if (calcType == Helper.CalculationType.ADF || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SkyComponents[4] = w.SkyComponents[6] = -1d;
                    }

                    if (calcType == Helper.CalculationType.SE || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        if (w.SunlightExposure != null)
		                {
                            w.SunlightExposure[0] = -1d;
		                }
                        
                    }
                    break;
            }

            switch (group)
            {
                case Helper.GROUPS.PROPOSED: // secondary window handles
                case Helper.GROUPS.BOTH: // secondary window handles
                    if (calcType == Helper.CalculationType.VSC || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SkyComponents[1] = -1d;
                    }

                    if (calcType == Helper.CalculationType.ADF || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SkyComponents[3] = -1d;
                    }

                    if (calcType == Helper.CalculationType.APSH || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        w.SunlightSummerProposed = w.SunlightWinterProposed = -1f;
                    }

                    if (calcType == Helper.CalculationType.ADF || calcType == Helper.CalculationType.UNKNOWN)
                    {
                       w.SkyComponents[5] = w.SkyComponents[7] = -1d;
                    }

                    if (calcType == Helper.CalculationType.SE || calcType == Helper.CalculationType.UNKNOWN)
                    {
                        if (w.SunlightExposure != null)
                        {
                            w.SunlightExposure[1] = -1d;
                        }

                    }

                    break;
            }

            // Stamps the current time and the assembly version under the given calcType, UNKNOWN
            // included, even when no value was cleared.
            w.CalculationsInfo[calcType] = new string[]{DateTime.Now.ToString(), Helper.GetAssemblyVersion(),""};
        }

        //we consider high walls i.e. wall height 
        // greater than room height and all windows are easy to handle prefect rectangle for now.
        public bool GetBelowUpperCenter(Window win, double z)
        {
            // Finds the lowest vertex Z. The two tests below compare z against that bottom and
            // against the bounding-box top, each narrowed by Window.BelowAreaTolerance.
            double minimumZ = win.Face.Vertecies[0].Z;
            foreach (Point3D p in win.Face.Vertecies)
            {
                if (p.Z < minimumZ)
                {
                    minimumZ = p.Z;
                }
            }
            // check if width is less than tolerance
            if (z < (minimumZ + Window.BelowAreaTolerance))
            {
                // Height too close to the bottom: nothing is set and false is returned.
                return false;
            }
            else if (z > win.Face.BoundingBox.TopRight.Z - Window.BelowAreaTolerance)
            {
                // Height at or near the top: the whole face lies below it, so BelowCenter becomes
                // a copy of the face centre and UpperCenter is left unchanged.
                win.BelowCenter = (Point3D)win.Face.Centre.Clone(); 
                return true;
            }
            else if(win.Face.IsSlope() == true)
            {
                // Sloped faces are handed to the DAL.
                return winDal.GetBelowUpperCenter(win, z);
            }
            else
            {
                // clone the window for ease
                    Window win1 = win.CloneObject();
                    // The clone is rotated instead of win, so the caller's face keeps its
                    // coordinates; a failed clone returns false.
                    if (win1 == null)
                        return false;

                // The clone's face is rotated about Z by the angle GetXY90AngleFrom gives for the
                // normal, and the centres found below are rotated back by the negative angle.
                double rotation_degree = win.Face.Normal.GetXY90AngleFrom();
                win1.Face.rotateZ(rotation_degree);

                    // define the plane with given area height 
                    Plane plane = new Plane(new LightVector(0, 0, z), new LightVector(0, 0, 1));
                    // Collects the points where the horizontal plane at height z cuts the
                    // bounding-box edges.
                    List<Point3D> p3ds = new List<Point3D>();

                    for (int i = 0; i < win1.Face.BoundingBox.Corners.Count; ++i)
                    {
                        Line inLn = null;
                        Point3D p1 = win1.Face.BoundingBox.Corners[i];
                        Point3D p2 = null;
                        // Edges run from corner 0 to 1, 1 to 2, 2 to 3 and 3 back to 0, so the box
                        // is expected to have four corners.
                        if (i == 3) // last line
                        {
                            p2 = win1.Face.BoundingBox.Corners[0];
                        }
                        else
                        {
                            p2 = win1.Face.BoundingBox.Corners[i + 1];
                        }
                        inLn = new Line(new Point3D(p1.X, p1.Y, p1.Z), new Point3D(p2.X, p2.Y, p2.Z));
                        LightVector iv = LightVector.Zero;
                        if (plane.Intersect(inLn, out iv) == true)
                        {
                            p3ds.Add(new Point3D(iv.X, iv.Y, iv.Z));
                        }
                    }

                    p3ds.OrderBy(p => p.X).ToList();
                    // With fewer than two cuts the plane misses the face and no centre is set. For
                    // a face running from z 0 to 2 and cut at z 1, the two side edges supply the
                    // two points.
                    if (p3ds.Count < 2)
                    {
                        return false;
                    }

                    //below the window with point2
                    List<Point3D> pc1 = new List<Point3D>();
                    // Corners 0 and 3 join the cut points to form the part below z, and corners 1
                    // and 2 form the part above, so the code treats corners 0 and 3 as the bottom
                    // edge.
                    pc1.Insert(0, win1.Face.BoundingBox.Corners[0]);
                    pc1.Insert(1, p3ds[0]);
                    pc1.Insert(2, p3ds[p3ds.Count - 1]);
                    pc1.Insert(3, win1.Face.BoundingBox.Corners[3]);
                    Face f = new Face(pc1);
                    f.Centre.rotateZ(-rotation_degree);
                    win.BelowCenter = f.Centre;
                    // upper to the window with point 3
                    List<Point3D> pc2 = new List<Point3D>();
                    pc2.Insert(0, p3ds[0]);
                    pc2.Insert(1, win1.Face.BoundingBox.Corners[1]);
                    pc2.Insert(2, win1.Face.BoundingBox.Corners[2]);
                    pc2.Insert(3, p3ds[p3ds.Count - 1]);
                    Face f1 = new Face(pc2);
                    f1.Centre.rotateZ(-rotation_degree);
                    win.UpperCenter = f1.Centre;

                    return true;
            }
        }

        public double GetBelowArea(Window win, Room room, Point3D samplePoint)
        {
            // Sets the room's calculation type to DaylightDistribution before reading
            // CalculationHeight, and leaves it set for the caller.
            room.CalculationType = Helper.CalculationType.DaylightDistribution;
            double areaHeight = room.CalculationHeight; 

        // we consider high walls i.e. wall height greater than area height. and all windows are easy to handle prefect rectangle for now.

            double minimumZ = win.Face.Vertecies[0].Z;
            foreach (Point3D p in win.Face.Vertecies)
            {
                if (p.Z < minimumZ)
                {
                    minimumZ = p.Z;
                }
            }
            // check if width is less than tolerance
            if (areaHeight < (minimumZ + Window.BelowAreaTolerance))
            {
                // Each branch also stores its result in win.BelowArea. Example with bottom 1.0,
                // top 2.5 and a tolerance below 0.2: a height of 0.9 gives 0, a height of 2.8
                // gives the full Area, and a height of 1.8 goes to the DAL.
                return win.BelowArea = 0;
            }
            // is it fully allowed
            else if (areaHeight > win.Face.BoundingBox.TopRight.Z - Window.BelowAreaTolerance)
            {
                return win.BelowArea = win.Area;
            }
            // it is partial
            else
            {
                // if setting the above way it failed it will be -1
                win.BelowArea = -1d;
                try
                {
                    win.BelowArea = winDal.GetBelowArea(win, areaHeight, samplePoint);
                    return win.BelowArea;
                }
                catch (Exception e)
                {
                    // The exception is rethrown after BelowArea is reset, so callers see both the
                    // -1 and the failure.
                    win.BelowArea = -1d;
                    throw e;
                }
            }
        }

        public void GetMinBoundingBox(List<Window> wins)
        {
            try
            {
                if (wins.HasNoElement() == true)
                {
                    return;
                }

                // Empty input returns at once; otherwise the DAL handles the whole list in one
                // call.
                winDal.CalcMinBoundingBox(wins);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public override Point3D GetModelSampleCoordinate()
        {
            // Takes one window from the DAL. The bounding-box corner is preferred, then the first
            // curve's centre, and otherwise null.
            Window win = GetLucky();
            if (win == null || win.Face == null)
            {
                return null;
            }

            if (win.Face.BoundingBox != null && win.Face.BoundingBox.BottomLeft != null)
            {
                // Returned as it is, not cloned, so changes made by the caller alter that window's
                // bounding box.
                return win.Face.BoundingBox.BottomLeft;
            }

            if (win.Face.Curves.HasElement() == true)
            {
                return win.Face.Curves[0].CenterPoint;
            }

            return null;
        }

        public void Validate(List<Window> wins)
        {
            // wins must not be null, since its Count sets the total.
            ReportArgs args = new ReportArgs() { Message = "Validating windows", TotalJobs = wins.Count };
            OnReportStarted(args);

            JobArgs jobArgs = new JobArgs();
            foreach (Window w in wins)
            {
                try
                {
                    // A window with no room found by building, floor and name is notified and
                    // skipped with continue, so it adds no progress step; a lookup that throws is
                    // notified and still counted. With 5 windows, 2 of them without rooms, 3
                    // progress reports are made.
                    if (roomBll.GetByWindowID(w.BuildingName, w.FloorName, w.Name) == null)
                    {
                        jobArgs.Message = string.Format("No room is attached: window {0}.", w.UniqueId);
                        OnNotified(jobArgs);
                        continue;
                    }
                }
                catch (Exception)
                {
                    jobArgs.Message = string.Format("Unexpected error on window validation:{0}.", w.UniqueId);
                    OnNotified(jobArgs);
                }

                OnReportProgress(args);
            }

            OnReportCreated(null);
        }

        /// <summary>
        /// Always returns two entries, indexed like the Brirolia image names; an entry stays empty
        /// for a sloped face, a blank name or any exception.
        /// </summary>
        public string[] GetImageFilePath(Window win, Helper.CalculationType calcType, string briroliaDiagramDir, string imgFormat)
        {
            string[] paths = new string[] { string.Empty, string.Empty};
            try
            {
                if (win.Face.IsSlope() == true)
                {
                    return paths;
                }

                // For example, a directory diag, calcType VSC, name W1 and format png give
                // diag/VSC/W1.png, using the platform's separator.
                string calcImgDir = Path.Combine(briroliaDiagramDir, calcType.ToString());
                string[] names = win.GetBriroliaImageNames(calcType);

                // names needs at least two entries; a shorter array throws inside the try, and the
                // paths not yet filled stay empty.
                if (string.IsNullOrWhiteSpace(names[0]) == false)
                {
                    paths[0] = Path.Combine(calcImgDir, names[0] + "." + imgFormat);
                }

                if (string.IsNullOrWhiteSpace(names[1]) == false)
                {
                    paths[1] = Path.Combine(calcImgDir, names[1] + "." + imgFormat);
                }
            }
            catch 
            {
                
            }
            return paths;
        }

        public void CreateMeshVertices(Window w, IConnectionDal conn)
        {
            FacadeBll fdalBll = new FacadeBll();
            // Meshes only this window's face, using the quad length from the facade settings.
            List<Mesh> mv = fdalBll.CreateMeshes(new ID[] { w.Face.Id }, Settings.Settings.Instance.ConfigSection.Facade.QuadLength, Color.Empty, null, conn);

            // The grid list is replaced before the try, so a failure leaves it empty or only
            // partly filled.
            w.Face.AreaGridPoints = new List<GridPoint>();

            try
            {
                // Only the first mesh's vertices are used; an empty mesh list throws here, and the
                // exception is rethrown.
                List<Vertex> vertexs = mv[0].Vertices;
                LightVector w_Cen_pt = w.Face.Centre.ToLightVector();

                // vertexs are outer boundary and triangles are inner mesh members
                foreach (Vertex x in vertexs)
                {
                    GridPoint gp = new GridPoint();
                    LightVector mpt = new LightVector(x.X, x.Y, x.Z);

                    // Each vertex is passed to Extent with the unit direction toward the face
                    // centre and 0.001. If that direction has any NaN component, the vertex is
                    // used unshifted.
                    LightVector v1 = w_Cen_pt - mpt;
                    v1.Normalize();

                    if (double.IsNaN(v1.X) == true || double.IsNaN(v1.Y) == true || double.IsNaN(v1.Z) == true)
                    {
                        gp.Point = mpt;
                    }
                    else
                    {
                        gp.Point = mpt.Extent(v1, .001);
                    }
                    w.Face.AreaGridPoints.Add(gp);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        public List<ID> AddGlazingFaces(Window w, double workingPH)
        {
                // A null window returns null; otherwise the DAL inserts the glazing faces using
                // workingPH and returns the list of ID it gives back.
                if (w == null)
                {
                    return null;
                }
                return winDal.InsertWindowGlazingFaces(w, workingPH);
        }
            
          
    }
    
}
