/*
 * Builds cameras from the AutoCAD editor's current view and the drawing's named views, reads and
 * sets the user coordinate system, and reports drawing state such as the modified flag and whether
 * external references resolve. It also keeps per-drawing parameter maps and lists in the named
 * object dictionary under the enum name of each ParameterMapName, filling them from text files the
 * first time they are read. List entries are stored as a map from entry to its ordinal, so
 * GetParameterList can sort by value to recover the order. PrepareParameterTextFilePath decides
 * which text file backs each map or list and copies a global default into place when that file is
 * missing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using BridaNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcadDatabase = Autodesk.AutoCAD.DatabaseServices;

namespace BrameRo.DataAccessLayer
{
    internal partial class AcadEntityDal : AcadBaseDal, IEntityDal
    {
        /// <summary>
        /// Returns the current view first, named "Current View", followed by one camera per record
        /// in the view table in table order, all with a 45 degree field of view and the given image
        /// size. The document lock is held for the whole walk, and the transaction is only read
        /// from and never committed.
        /// </summary>
        public List<Camera> GetAllCameras(int width, int height, Point3D modelOffset)
        {
            var cameras = new List<Camera>();
            double FoVH = 45;
            using (acCurDoc.LockDocument())
            {
                LightVector viewPosition = new LightVector();
                LightVector lookAt = new LightVector();
                // The lookAt argument is passed by reference, but the camera returned here is
                // built solely from the editor's current view direction and target.
                var currentCamera = CreateCameraFromView(BridaNex.Helper.CameraType.Pinhole, null, width, height, FoVH, modelOffset, 0, viewPosition, ref lookAt);
                currentCamera.Name = "Current View";
                cameras.Add(currentCamera);
                using (var tr = acCurDb.TransactionManager.StartTransaction())
                {
                    var tblViews = tr.GetObject(acCurDb.ViewTableId, OpenMode.ForRead) as ViewTable;
                    if (tblViews != null)
                    {
                        foreach (ObjectId viewId in tblViews)
                        {
                            var view = tr.GetObject(viewId, OpenMode.ForRead) as ViewTableRecord;
                            if (view != null)
                            {
                                // Named views go through the same CreateCamera path as the current
                                // view, so both kinds of camera are positioned the same way and
                                // differ only in name.
                                var cameraAlt = CreateCamera(view.ViewDirection, view.Target, modelOffset, width, height, view.Name, null, FoVH);
                                cameras.Add(cameraAlt);
                            }
                        }
                    }
                }
            }
            return cameras;
        }

        /// <summary>
        /// Reads the editor's current view, disposes it once the camera is built, and hands its
        /// direction and target to CreateCamera under the name "Current View".
        /// </summary>
        public Camera CreateCameraFromView(BridaNex.Helper.CameraType type, LBBox bbox, int width, int height, double aHorizontalFoV, Point3D modelOffset, double aperture, LightVector viewPosition, ref LightVector lookAt)
        {
            using (var view = acCurEd.GetCurrentView())
            {
                return CreateCamera(view.ViewDirection, view.Target, modelOffset, width, height, "Current View", bbox, aHorizontalFoV);
            }
        }

        /// <summary>
        /// The eye point is the target plus the view direction vector, and both eye and target are
        /// shifted by minus modelOffset into model space. Example: target (10,0,0), direction
        /// (0,0,5) and offset (10,0,0) give an eye at (0,0,5), a target at (0,0,0) and a unit
        /// direction of (0,0,-1). The camera is always created as Perspective, whatever type the
        /// caller holds.
        /// </summary>
        private Camera CreateCamera(Vector3d dir, Point3d target, Point3D modelOffset, int width, int height, string name, LBBox bbox, double fov)
        {
            var tranTarget = new Vector3d(target.X, target.Y, target.Z);
            var tranLoc = dir.Add(tranTarget);
            LightVector newViewDirection = new LightVector(tranLoc.X, tranLoc.Y, tranLoc.Z);
            newViewDirection -= modelOffset.ToLightVector();
            LightVector newTarget = new LightVector(tranTarget.X, tranTarget.Y, tranTarget.Z);
            newTarget -= modelOffset.ToLightVector();
            LightVector vDir = newTarget - newViewDirection;
            vDir.Length();
            vDir.Normalize();
            // The eye is passed through Extent along the unit direction toward the target with a
            // distance of 0.001 before the camera is created.
            newViewDirection = newViewDirection.Extent(vDir, 0.001);
            Camera cameraAlt = Camera.Create(BridaNex.Helper.CameraType.Perspective, bbox, newViewDirection, newTarget, width, height, fov, 0, false);
            cameraAlt.Name = name;
            return cameraAlt;
        }

        /// <summary>
        /// Copies the origin and the three axis vectors of the editor's current UCS into a
        /// CoordinateSystem. If reading it throws, the error goes to OnErrorOccured and the method
        /// returns null, so callers must handle a null result.
        /// </summary>
        public CoordinateSystem GetUCS()
        {
            try
            {
                var ucs = acCurEd.CurrentUserCoordinateSystem.CoordinateSystem3d;
                return new CoordinateSystem(new Point3D(ucs.Origin.X, ucs.Origin.Y, ucs.Origin.Z), new Vector(ucs.Xaxis.X, ucs.Xaxis.Y, ucs.Xaxis.Z), new Vector(ucs.Yaxis.X, ucs.Yaxis.Y, ucs.Yaxis.Z), new Vector(ucs.Zaxis.X, ucs.Zaxis.Y, ucs.Zaxis.Z));
            }
            catch (System.Exception ex)
            {
                OnErrorOccured(ex);
                return null;
            }
        }

        /// <summary>
        /// Takes a CoordinateSystem in the shape GetUCS returns and writes it back as the editor's
        /// UCS matrix. Any exception, including one from a null ucs, is passed to OnErrorOccured
        /// and the current UCS stays as it was.
        /// </summary>
        public void SetUCS(CoordinateSystem ucs)
        {
            try
            {
                using (var doc = acCurDoc.LockDocument())
                {
                    Point3d origin = new Point3d(ucs.Origin.X, ucs.Origin.Y, ucs.Origin.Z);
                    // The X axis is a direction, as GetUCS stores it (the coordinate system's
                    // Xaxis vector), not a point.
                    Point3d x = new Point3d(ucs.XAxis.X, ucs.XAxis.Y, ucs.XAxis.Z);

                    // The displacement to the origin is applied after the axis alignment, so the
                    // axes turn about the world origin and are then moved to the UCS origin.
                    Matrix3d wcsToCArchObjCoordSys = Matrix3d.Displacement(new Vector3d(origin.X, origin.Y, origin.Z));
                    // The three axes are put back as GetUCS stores them, so a system tilted off
                    // the plan (a facade's) comes back tilted, and a plan system turned about Z.
                    wcsToCArchObjCoordSys *= Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, Point3d.Origin, x.GetAsVector(), new Vector3d(ucs.YAxis.X, ucs.YAxis.Y, ucs.YAxis.Z), new Vector3d(ucs.ZAxis.X, ucs.ZAxis.Y, ucs.ZAxis.Z));
                    acCurDoc.Editor.CurrentUserCoordinateSystem = wcsToCArchObjCoordSys;
                }
            }
            catch (System.Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        /// <summary>
        /// Resets the UCS to the world system by assigning the identity matrix. Unlike SetUCS, it
        /// takes no document lock and catches no exceptions.
        /// </summary>
        public void SetUCSToWorld()
        {
            acCurDoc.Editor.CurrentUserCoordinateSystem = Matrix3d.Identity;
        }

        /// <summary>
        /// DBMOD is the AutoCAD system variable whose bits flag unsaved changes, so a return of 0
        /// means the drawing has no modifications since it was last saved.
        /// </summary>
        public int IsModified()
        {
            return System.Convert.ToInt32(Application.GetSystemVariable("DBMOD"));
        }

        public void RefreshScreen()
        {
            acCurEd.UpdateScreen();
        }

        public void DisplayMessage(string message)
        {
            acCurEd.WriteMessage(message);
        }

        /// <summary>
        /// Returns false at the first external reference block whose status is anything other than
        /// Resolved, and true when there are none, including drawings with no xrefs at all. Any
        /// exception is logged as an error and also yields false.
        /// </summary>
        public bool CheckXrefsStatus()
        {
            try
            {
                using (var lock1 = acCurDoc.LockDocument())
                {
                    using (var tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        var bt = (BlockTable)tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                        foreach (var blockId in bt)
                        {
                            var btr = tr.GetObject(blockId, OpenMode.ForRead) as BlockTableRecord;
                            // Entries that do not open as a BlockTableRecord are skipped rather
                            // than counted as failures.
                            if (btr == null) continue;
                            if (btr.IsFromExternalReference)
                            {
                                if (btr.XrefStatus != XrefStatus.Resolved)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                BridaNex.Helper.Logger.Log(ex, string.Empty, BridaNex.LogCategory.Error);
                return false;
            }
        }

        /// <summary>
        /// Stores the map in the named object dictionary under the enum's name, and returns true
        /// once UpdateNODByName returns.
        /// </summary>
        public bool UpdateParameterMap(BridaNex.Helper.ParameterMapName parameterName, Dictionary<string, double> parameterMap)
        {
            UpdateNODByName(parameterName.ToString(), parameterMap);
            return true;
        }

        public bool DeleteParameterMap(BridaNex.Helper.ParameterMapName parameterName)
        {
            DeleteNODByName(parameterName.ToString());
            return true;
        }

        /// <summary>
        /// A failed read is treated as an empty map. If HasNoElement holds for the result, defaults
        /// are loaded from the text file and written back, so later reads come from the drawing.
        /// The default map is returned as GetParametersMapFromFile built it, while a stored map is
        /// copied into a dictionary with case-insensitive ordinal keys.
        /// </summary>
        public Dictionary<string, double> GetParameterMap(BridaNex.Helper.ParameterMapName parameterName)
        {
            Dictionary<string, double> map = null;
            try
            {
                map = SelectNODByName(parameterName.ToString());
            }
            catch (System.Exception)
            {
                map = null;
            }
            if (map.HasNoElement())
            {
                map = GetDefaultParameterMap(parameterName);
                UpdateParameterMap(parameterName, map);
                return map;
            }
            return new Dictionary<string, double>(map, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Glass transmittance files are split on spaces and every other parameter file on commas.
        /// The path comes from PrepareParameterTextFilePath with copying enabled, so a missing file
        /// may be copied in first.
        /// </summary>
        public Dictionary<string, double> GetDefaultParameterMap(BridaNex.Helper.ParameterMapName parameterName)
        {
            var filePath = PrepareParameterTextFilePath(parameterName, true);
            var delimiter = parameterName == BridaNex.Helper.ParameterMapName.GlassTransmittance ? ' ' : ',';
            return BridaNex.FileHelper.GetParametersMapFromFile(filePath, delimiter);
        }

        /// <summary>
        /// Path resolution runs in this order. For the five name lists, a file with the same name
        /// beside the drawing wins if it exists. For room type, property type and glass
        /// transmittance, the location registered in settings is used. Otherwise the file goes in
        /// the config folder's "Model Lists". An enum value with no case returns an empty string.
        /// </summary>
        protected string PrepareParameterTextFilePath(BridaNex.Helper.ParameterMapName parameterName, bool copyFromDefault)
        {
            string parameterTextFilePath = string.Empty;
            var parameterTextFile = string.Empty;
            var parameterTextDefaultFolder = Path.Combine(BridaNex.Helper.GetConfigFolder(), "Model Lists");
            var parameterTextGlobalFolder = Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Model Lists");
            bool findInAccessCadFolder = false;
            switch (parameterName)
            {
                case BridaNex.Helper.ParameterMapName.BuildingName:
                    findInAccessCadFolder = true;
                    parameterTextFile = "BuildingList.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.FloorName:
                    findInAccessCadFolder = true;
                    parameterTextFile = "FloorList.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.RoomName:
                    findInAccessCadFolder = true;
                    parameterTextFile = "RoomList.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.WindowName:
                    findInAccessCadFolder = true;
                    parameterTextFile = "WindowList.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.AmenityName:
                    findInAccessCadFolder = true;
                    parameterTextFile = "AmenityList.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.RoomDescription:
                    parameterTextFile = "RoomDesc.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.WindowDescription:
                    parameterTextFile = "WindowDesc.txt";
                    break;
                case BridaNex.Helper.ParameterMapName.RoomType:
                    parameterTextFile = "RoomType.txt";
                    // If the registered location comes back as an empty string, the path falls
                    // through to the default config folder below.
                    parameterTextFilePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Room Type");
                    parameterTextGlobalFolder = Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Model Lists");
                    break;
                case BridaNex.Helper.ParameterMapName.PropertyType:
                    parameterTextFile = "PropertyType.txt";
                    parameterTextFilePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Property Type");
                    parameterTextGlobalFolder = Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Model Lists");
                    break;
                case BridaNex.Helper.ParameterMapName.GlassTransmittance:
                    parameterTextFile = "GlassTransmittance.txt";
                    parameterTextFilePath = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Glass Transmittance");
                    parameterTextGlobalFolder = Path.Combine(BridaNex.Helper.GetConfigGlobalSettingsFolder(), "Model Lists");
                    break;
                default:
                    break;
            }
            if (parameterTextFile == string.Empty)
            {
                return string.Empty;
            }
            if (findInAccessCadFolder)
            {
                // DocumentFilePath's folder is tried only for the name lists, so a user can keep
                // building, floor, room, window and amenity lists per drawing folder.
                var parameterTextFileName = Path.Combine(Path.GetDirectoryName(DocumentFilePath), parameterTextFile);
                if (File.Exists(parameterTextFileName))
                {
                    parameterTextFilePath = parameterTextFileName;
                }
            }
            if (parameterTextFilePath == string.Empty)
            {
                parameterTextFilePath = Path.Combine(parameterTextDefaultFolder, parameterTextFile);
            }
            // When copying is asked for and the resolved file is missing, the global settings copy
            // of the same file name is copied over it. A failed copy is reported through
            // OnErrorOccured, and the path is still returned even though the file may not exist.
            if (copyFromDefault && !File.Exists(parameterTextFilePath))
            {
                try
                {
                    File.Copy(Path.Combine(parameterTextGlobalFolder, parameterTextFile), parameterTextFilePath, true);
                }
                catch (System.Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }

            return parameterTextFilePath;
        }

        /// <summary>
        /// Only the seven name and description lists are served; any other enum value returns a new
        /// empty list. Stored entries are sorted by their ordinal values to restore the order
        /// UpdateParameterList saved. Unlike GetParameterMap, an exception from SelectNODByName is
        /// not caught here.
        /// </summary>
        public List<string> GetParameterList(BridaNex.Helper.ParameterMapName parameterName)
        {
            switch (parameterName)
            {
                case BridaNex.Helper.ParameterMapName.BuildingName:
                case BridaNex.Helper.ParameterMapName.FloorName:
                case BridaNex.Helper.ParameterMapName.RoomName:
                case BridaNex.Helper.ParameterMapName.WindowName:
                case BridaNex.Helper.ParameterMapName.AmenityName:
                case BridaNex.Helper.ParameterMapName.RoomDescription:
                case BridaNex.Helper.ParameterMapName.WindowDescription:
                    {
                        var map = SelectNODByName(parameterName.ToString());
                        if (map.HasElement())
                        {
                            return map.OrderBy((kvp) => kvp.Value).Select((kvp) => kvp.Key).ToList();
                        }

                        // When the drawing holds no list yet, the file-based default is saved into
                        // it, so the text file is read only until a list exists in the drawing.
                        var list = GetDefaultParameterList(parameterName);
                        UpdateParameterList(parameterName, list);
                        return list;
                    }
                default:
                    break;
            }
            return new List<string>();
        }

        /// <summary>
        /// Reads the list from the resolved parameter file, copying the default into place when it
        /// is missing, and passes InvalidLayerChars to the file reader.
        /// </summary>
        public List<string> GetDefaultParameterList(BridaNex.Helper.ParameterMapName parameterName)
        {
            return BridaNex.FileHelper.GetParameterListFromFile(PrepareParameterTextFilePath(parameterName, true), InvalidLayerChars);
        }

        /// <summary>
        /// Each entry gets the next ordinal on its first occurrence. Later duplicates that differ
        /// only in case are skipped without using up an index. Example: ["A","b","a","C"] stores
        /// A=0, b=1, C=2, which GetParameterList returns as A, b, C. A list with no elements stores
        /// nothing and returns false.
        /// </summary>
        public bool UpdateParameterList(BridaNex.Helper.ParameterMapName parameterName, List<string> parameterList)
        {
            if (parameterList.HasElement())
            {
                int idx = 0;
                var parameterMap = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                foreach (var parameterVal in parameterList)
                {
                    if (!parameterMap.ContainsKey(parameterVal))
                        parameterMap[parameterVal] = idx++;
                }
                return UpdateParameterMap(parameterName, parameterMap);
            }
            return false;
        }

        /// <summary>
        /// Lists are stored as maps, so deleting a list removes the same named object dictionary
        /// entry that DeleteParameterMap removes.
        /// </summary>
        public bool DeleteParameterList(BridaNex.Helper.ParameterMapName parameterName)
        {
            return DeleteParameterMap(parameterName);
        }

        /// <summary>
        /// Builds a new set on every get, so a caller that changes the returned set does not change
        /// what later callers receive.
        /// </summary>
        public HashSet<BridaNex.Helper.CalculationType> SupportedLegendCalcTypes
        {
            get
            {
                return new HashSet<BridaNex.Helper.CalculationType>() { BridaNex.Helper.CalculationType.ROL,
                BridaNex.Helper.CalculationType.DD, BridaNex.Helper.CalculationType.AMENITY,
                BridaNex.Helper.CalculationType.VSC, BridaNex.Helper.CalculationType.WPSH,
                BridaNex.Helper.CalculationType.APSH, BridaNex.Helper.CalculationType.DF, BridaNex.Helper.CalculationType.SDA,
                BridaNex.Helper.CalculationType.ASE, BridaNex.Helper.CalculationType.View, BridaNex.Helper.CalculationType.SE,
                BridaNex.Helper.CalculationType.UDI, BridaNex.Helper.CalculationType.SGA, BridaNex.Helper.CalculationType.DI, BridaNex.Helper.CalculationType.ROLDF,
                BridaNex.Helper.CalculationType.PointInTime, BridaNex.Helper.CalculationType.SHADOW, BridaNex.Helper.CalculationType.Solar
                };
            }
        }


    }
}
