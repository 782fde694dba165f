/*
 * Provides the shared base for room registration, resolved at runtime to a product-specific
 * subclass by GetInstance. It finds which windows belong to a room by testing each window against
 * the room's floor face. It derives a room type and required ADF from a layer-name suffix, adding
 * unknown types to the parameter map. It also builds the file name under which a room's meshes are
 * saved. Add, Update, Delete and the mesh builders are left to subclasses. Several virtual members
 * default to doing nothing, or to returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using System.ServiceModel.Channels;
using System.IO;
using System.Drawing;
using SerializationHelper;

namespace DrasaVan.BusinessLayer.RegisterBlls
{
    public abstract class RoomRegisterBll : RoomBll
    {
        public bool VertexBasedCalculation;
        public abstract bool Add(Room r, Point3D shiftCoord, double autofindWinTolerance, bool findInwardFacingWindows = false, IConnectionDal conn = null);
        public abstract void Update(Room r, IConnectionDal conn = null);
        public abstract bool Delete(Room r, IConnectionDal conn = null);
        public abstract List<Mesh> DeserializeMesh(string roomId, bool highPlot, double offset, bool useUniformGridPointsForRoom);

        public abstract List<Mesh> CreateMeshFromRoom(Room r, IConnectionDal conn, Point3D shiftCoord, double offsetFromWall, bool useUniformGridPointsForRoom);

        protected RoomRegisterBll() : base(true)
        {
        }

        #region GetInstance
        /// <summary>
        /// Builds "{ui}.BusinessLayer.RegisterBlls.{product}RoomRegisterBll, {ui}" (ui: BraneNo for
        /// AutoCAD, SelreVel for Revit); returns null rather than throwing when that assembly or class is not
        /// loadable, so callers must null-check.
        /// </summary>
        public static RoomRegisterBll GetInstance()
        {
            Helper.Product product = BridaNex.Helper.GetProductName();
            string productString = product.ToString();
            string dllName = product == Helper.Product.Revit ? "SelreVel" : "BraneNo";
            string classNamePrefix = dllName;
            // For Helper.Product.Revit this resolves
            // "SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll, SelreVel".
            Type t = Type.GetType(string.Format("{0}.BusinessLayer.RegisterBlls.{1}RoomRegisterBll, {2}",
                classNamePrefix, product, dllName));
            if (t == null)
            {
                return null;
            }
            // The `as` cast also yields null when the resolved type is not a RoomRegisterBll.
            return Activator.CreateInstance(t) as RoomRegisterBll;
        }
        #endregion

        #region Proprieties
        public string DefaultRegLayer
        {
            get { return "Room_Polylines"; }
        }
        public Color RegLayerColor
        {
            get { return Color.Blue; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// These defaults do nothing, and Delete reports false, unless a subclass overrides them.
        /// </summary>
        public virtual void Update(Room r, string oldUniqueId, Point3D shiftCoord, bool addLabel, bool updateWindowFloorName, IConnectionDal conn = null)
        {
        }
        public virtual bool Delete(Room r, bool unregisterWins, bool keepRoomTypeOnLayer, IConnectionDal conn = null)
        {
            return false;
        }
        public virtual void DeleteMeshFiles(string roomUniqueId)
        {
        }
        public virtual void LogGridPointStyle(bool useUniformGridPointsForRoom)
        {
        }
        public virtual void SerializeMesh(List<Mesh> meshes, string roomId, bool highPlot, double meshoffset, bool useUniformGridPointsForRoom)
        {
            var heighplot = (highPlot) ? "_HP" : string.Empty;
            // The sign is dropped, so offsets of 0.5 and -0.5 share one file name.
            var offset = (!meshoffset.Equals(0d)) ? "_" + Math.Abs(meshoffset).ToString() : string.Empty;
            var gridPoint = (useUniformGridPointsForRoom) ? "_U" : string.Empty;

            // The suffixes come in the order offset, high plot, uniform. Room "R1" with offset
            // 0.5, high plot and uniform points gives "R1_0.5_HP_U.msh".
            var filename = string.Format("{0}{1}{2}{3}.msh", roomId, offset, heighplot, gridPoint);
            var fullpath = Path.Combine(DocumentMeshFolder, "Rooms", filename);
            ProtoBufHelper.Serialize(meshes, fullpath);
        }
        #endregion

        #region methods
        #region Window assignment
        public List<Window> FindPossibleWindows(Room r, List<Window> wins, double autofindWinTolerance)
        {
            // get the Height of Room
            var roomLevel = r.Face.Vertecies[0].Z;

            var windows = new List<Window>();
            foreach (var win in wins)
            {
                var winCentre = win.Face.Centre;
                if (winCentre.Z < roomLevel)
                {
                    continue;
                }
                // The normal is turned by pi about Z before the probe line is built. This differs
                // from FindInwardFacingWindows, which uses the normal as it is.
                var dir = (Vector)win.Face.Normal.Clone();
                //bug 1233
                dir.rotateZ(Math.PI);
                Line line = CreateLineUsingNormal(winCentre, dir, autofindWinTolerance);
                Point3D ip;
                // A window is taken if the probe line meets the room face. Failing that, it is
                // taken if its centre lies within the face.
                if (r.Face.IntersectWith(line, out ip))
                {
                    windows.Add(win);
                    continue;
                }
                if (r.Face.IsWithin(winCentre))
                {
                    windows.Add(win);
                    // A vertical window inside the polyline is still added; the case is only
                    // logged.
                    if (win.Face.IsVertical())
                        Helper.Logger.Log(string.Format("Warning!!! {0} is vertical and inside room polyline.", win.UniqueId));
                    continue;
                }
            }
            return windows;
        }
        /// <summary>
        /// Applies the same level test as FindPossibleWindows, but uses the window's own normal and
        /// has no centre-within-face fallback.
        /// </summary>
        public List<Window> FindInwardFacingWindows(Room r, List<Window> wins,  double autofindWinTolerance)
        {
            // get the Height of Room
            var roomLevel = r.Face.Vertecies[0].Z;

            var windows = new List<Window>();
            foreach (var win in wins)
            {
                var winCentre = win.Face.Centre;
                if (winCentre.Z < roomLevel)
                {
                    continue;
                }
                var dir = (Vector)win.Face.Normal.Clone();    
                Line line = CreateLineUsingNormal(winCentre, dir, autofindWinTolerance);
                Point3D ip;
                if (r.Face.IntersectWith(line, out ip))
                {
                    windows.Add(win);
                    continue;
                }
            }
            return windows;
        }
        #endregion
        #region Room Type adf assignment
        public bool SetRoomAdfForRoomTypeLayer(Room r, string roomPolyLayer, Dictionary<string,double> roomTypeIdsSortRef)
        {
            bool updateroomType = false;
            // With layer "Room_Polylines" the pattern is "room_polylines_". The comparison is
            // case-insensitive because both sides are lowercased.
            string pattern = string.Format("{0}_", roomPolyLayer.ToLower());
            string rln = r.Face.LayerName.ToLower();
            // A name equal to the bare pattern is rejected because it carries no room type after
            // the underscore.
            if (!rln.Contains(pattern) || rln == pattern)
            {
                // layer name doesn't contain the pattern or layer name is not appropriate
                return updateroomType;             
            }
            int index = rln.IndexOf(pattern);
            if (index < 0)
            {
                return updateroomType;
            }
            // The type is everything after the first occurrence of the pattern, so
            // "room_polylines_office" gives "office".
            string roomType = rln.Substring(index + pattern.Length);
            
            //bug 629
            if (!roomTypeIdsSortRef.Keys.Any(k => k.Equals(roomType, StringComparison.OrdinalIgnoreCase)))
            {
                roomTypeIdsSortRef.Add(Helper.FirstLetterToUpperCase(roomType), 1.5);
                UpdateParameterMap(Helper.ParameterMapName.RoomType, roomTypeIdsSortRef);
                updateroomType = true;
            }

            //check that room type from layer name matches key in roomssortref
            foreach (var kvp in roomTypeIdsSortRef)
            {
                if (kvp.Key.Equals(roomType, StringComparison.OrdinalIgnoreCase))
                {
                    r.RoomType = kvp.Key;
                    r.RequiredADF = kvp.Value;
                    // A stair type takes the stair working plane height and grid spacing, as the register pane gives it.
                    if (RegisterSettings.IsAStairRoomType(r.RoomType))
                    {
                        r.WorkingPlaneHeights[Helper.CalculationType.ROL] = RegisterSettings.Instance.StairWorkingPlaneHeight;
                        r.GridSpacing = RegisterSettings.Instance.StairGridSpacing;
                    }
                    break;
                }
            }
            return updateroomType;
        }
        public void SetRoomTypeFromLayer(Room r)
        {
        }
        #endregion
        #endregion
    }
}
