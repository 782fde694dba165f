/*
 * Business-layer base class that exposes document paths, model settings and entity ID reloading by
 * delegating to a data-access object held in baseDal. Derived classes are expected to set baseDal,
 * since most members read through it. It also shares two static lists across all instances, used
 * for building and floor ordering. The largest method picks a translation point so that
 * calculations on drawings with large coordinates can run near the origin, and records that point
 * in the document's user data. Protected handlers forward data-access events to the Events hub, so
 * callers subscribe in one place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using DrasaVan.Notification;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Calculation;

namespace DrasaVan.BusinessLayer
{
    public abstract class BllBase
    {
        public IntPtr MainWindowHandlePtr
        {
            get
            {
                return baseDal.MainWindowHandlePtr;
            }
        }
        /// <summary>
        /// Backing data-access object for almost every member below; the ModelName,
        /// DocumentFilePath and DocumentJobFolder getters return an empty string while it is null,
        /// but the other members read it directly.
        /// </summary>
        protected DataAccessLayer.IDALBase baseDal;
        protected ErrorInfoArgs ErrorArg;
        protected ReportArgs ReportArgs
        {
            get;
            set;
        }

        protected ErrorInfoArgs DALErrorInfo
        {
            get;
            set;
        }

        public Events Events
        {
            get;
            set;
        }
        public QuaryArgs QuaryArg
        {
            get;
            set;
        }

        public CalculationBll CalcBll
        {
            get;
            set;
        }
        public BllBase()
        {
            // The event hub, progress arguments and error arguments are created here, so the
            // forwarding handlers further down can use them from the start.
            Events = new Events();
            ReportArgs = new ReportArgs();
            ErrorArg = new ErrorInfoArgs();
        }

        public string ModelName
        {
            get
            {
                if (baseDal == null)
                {
                    return string.Empty;
                }
                return baseDal.ModelName;
            }
            set
            {
                baseDal.ModelName = value;
            }
        }
        public string DocumentFilePath
        {
            get
            {
                if (baseDal == null)
                {
                    return string.Empty;
                }
                return baseDal.DocumentFilePath;
            }
            set
            {
                baseDal.DocumentFilePath = value;
            }
        }
        public string DocumentJobFolder
        {
            get
            {
                if (baseDal == null)
                {
                    return string.Empty;
                }
                return baseDal.DocumentJobFolder;
            }
            set
            {
                baseDal.DocumentJobFolder = value;
            }
        }

        public ModelUserData DocumentUserData
        {
            get
            {
                return baseDal.DocumentUserData;
            }
            set
            {
                baseDal.DocumentUserData = value;
            }
        }

        public string ApplicationVersionNumber
        {
            get
            {
                return baseDal.ApplicationVersionNumber;
            }
            set
            {
                baseDal.ApplicationVersionNumber = value;
            }
        }
        public string ProductVersion
        {
            get
            {
                string version = "";
                // Returns "2025Plus" when the data-access product version is 2025 or higher; any
                // earlier version gives an empty string.
                if (baseDal.ProductVersion >= 2025)
                    version = "2025Plus";

                return version;
            }
        }

        public ID[] ReloadId(ID[] ids)
        {
            // Returns null, not an empty array, for an input with no elements. Otherwise the
            // result keeps only the IDs that received a session after reloading, in input order.
            if (ids.HasNoElement())
            {
                return null;
            }
            List<ID> reloadedIds = new List<ID>();
            foreach (ID id in ids)
            {
                if (ReloadId(id))
                {
                    reloadedIds.Add(id);
                }
            }
            return reloadedIds.ToArray();
        }
        public List<ID> ReloadId(List<ID> ids)
        {
            // Same filtering as the array overload, returning null for a list with no elements.
            if (ids.HasNoElement())
            {
                return null;
            }
            List<ID> reloadedIds = new List<ID>();
            foreach (var id in ids)
            {
                if (ReloadId(id))
                {
                    reloadedIds.Add(id);
                }
            }
            return reloadedIds;
        }
        public bool ReloadId(ID id)
        {
            // The data-access call reloads the ID in place; success is judged afterwards by
            // whether the ID now carries a session ID.
            baseDal.ReloadId(id);
            return id.SessionId != null;
        }


        public bool AreIdsSame(ID id1, ID id2)
        {
            return baseDal.AreIdsSame(id1, id2);
        }
        public string DocumentFolderPath
        {
            get { return Path.GetDirectoryName(this.DocumentFilePath); }
        }
        public string DocumentAssetsFolder
        {
            // All folder paths are built from DocumentJobFolder; with no data-access object that
            // is an empty string, so Path.Combine yields just the relative name, such as "Assets".
            get { return Path.Combine(this.DocumentJobFolder, "Assets"); }
        }
        public string DocumentTasksFolder
        {
            get { return Path.Combine(this.DocumentJobFolder, "Tasks"); }
        }
        public string DocumentMeshFolder
        {
            get { return Path.Combine(this.DocumentJobFolder, "Meshes"); }
        }
        public string DocumentFacadesFolder
        {
            // Facades is nested inside the Meshes folder, one level deeper than the other folders.
            get { return Path.Combine(DocumentMeshFolder, "Facades"); }
        }
        public string DocumentImageFolder
        {
            get { return Path.Combine(this.DocumentJobFolder, "Images"); }
        }
        public string DocumentSettingsFolder
        {
            get { return Path.Combine(this.DocumentJobFolder, "Settings"); }
        }

        /// <summary>
        /// Static, so every BllBase instance reads and replaces the same list through
        /// BuildingIdsSortRef.
        /// </summary>
        static List<string> buildingIdsSortRef = new List<string>();
        public List<string> BuildingIdsSortRef
        {
            get { return buildingIdsSortRef; }
            set { buildingIdsSortRef = value; }
        }

        /// <summary>
        /// Static and shared in the same way; GetFloorIndex searches this list.
        /// </summary>
        static List<string> floorIdsSortRef = new List<string>();
        public List<string> FloorIdsSortRef
        {
            get { return floorIdsSortRef; }
            set { floorIdsSortRef = value; }
        }
        public Dictionary<string, int> CreateDictionaryWithIndexesFromList(List<string> allValues)
        {
            // Keys are compared case-insensitively and the first index of each value wins. For
            // example, ["B1","b1","B2"] gives {B1:0, B2:2}. A null list gives an empty dictionary.
            var buildingIdIndexRef = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (allValues != null)
            {
                for (var i = 0; i < allValues.Count; i++)
                {
                    var ifcFile = allValues[i];
                    if (!buildingIdIndexRef.ContainsKey(ifcFile))
                    {
                        buildingIdIndexRef.Add(allValues[i], i);
                    }
                }
            }
            return buildingIdIndexRef;
        }
        protected static string GetPrefixFromList(List<string> allValues, string defaultValue)
        {
            if (allValues != null && allValues.Count > 0)
            {
                // Only the last three entries at most are checked, newest first. The first entry
                // that contains a digit has all of its digits removed. For example,
                // ["Level1","Level2","L3"] gives "L". If none of those entries has a digit,
                // defaultValue is returned.
                for (var i = allValues.Count - 1; i >= allValues.Count - 3; i--)
                {
                    if (i >= 0 && allValues[i].Any(Char.IsDigit))
                    {
                        return Regex.Replace(allValues[i], "[\\d]", String.Empty);
                    }
                }
            }
            return defaultValue;
        }


        public int GetFloorIndex(string floorName)
        {
            int index = -1;
            try
            {
                // The match is case-insensitive against the shared static floor list; -1 means not
                // found, and it is also the result if the lookup throws.
                index = floorIdsSortRef.FindIndex(n => n.Equals(floorName, StringComparison.OrdinalIgnoreCase));
            }
            catch
            {
            }
            return index;
        }

        public Line CreateLineUsingNormal(Point3D point, Vector normal, double length)
        {
            // The normal is cloned and the point is copied twice, so the returned line never
            // shares objects with the arguments; only point2 is extended along the normal by
            // length.
            var vector = (Vector)normal.Clone();
            var point1 = new Point3D(point.X, point.Y, point.Z);
            var point2 = new Point3D(point.X, point.Y, point.Z);
            point2.Extent(vector, length);
            return new Line(point1, point2);
        }


        public string FileExtension
        {
            get { return baseDal.FileExtension; }
        }

        public char[] InvalidLayerChars
        {
            get
            {
                return baseDal.InvalidLayerChars;
            }
        }
        public bool HasInvalidLayerChars(string name, out char invalid)
        {
            // Stays '\0' when the name contains no invalid character; otherwise it is set to the
            // first invalid character found, scanning from the start.
            invalid = '\0';
            var index = name.IndexOfAny(baseDal.InvalidLayerChars);
            if (index > -1)
            {
                invalid = name[index];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Threshold for coordinates value, the speed of any calculation will be drastically reduced if the coordinates of the drawing are large
        /// This problem is caused by the floating point precision and can be prevented by translating the drawing to a smaller value using translation points
        /// </summary>
        public double LargeCoordinateThreshold
        {
            get
            {
                // Fixed per-axis limit used by IsPointInLargeCoordinate.
                return 9999;
            }
        }
        public bool IsPointInLargeCoordinate(Point3D samplePoint)
        {
            if (samplePoint == null)
            {
                return false;
            }
            // Any single axis beyond the limit is enough, and the test is strict. For example,
            // (10000, 0, 0) is large, while (9999, -9999, 9999) is not. A null point counts as not
            // large.
            if (Math.Abs(samplePoint.X) > LargeCoordinateThreshold || Math.Abs(samplePoint.Y) > LargeCoordinateThreshold || Math.Abs(samplePoint.Z) > LargeCoordinateThreshold)
            {
                return true;
            }
            return false;
        }
        public Point3D GetTranslationPoint(Point3D samplePoint)
        {
            // A null sample point is treated as not large and takes the else branch below.
            var userData = DocumentUserData;
            bool saveUserData = true; //if norhing is changed then don't save userdata
            bool isDefaultPoint = false;
            JobArgs flags = new JobArgs();
            if (IsPointInLargeCoordinate(samplePoint))
            {
                if (userData != null && userData.LastTranslationPoint != null)
                {
                    // An existing stored point is kept unless it is itself small, or it lies more
                    // than the threshold away from the new sample on some axis. In either of those
                    // cases, a copy of the sample is appended to the history.
                    if (!IsPointInLargeCoordinate(userData.LastTranslationPoint) || IsPointInLargeCoordinate(userData.LastTranslationPoint - samplePoint))
                    {
                        userData.TranslationsHistory.Add(new TranslationDetails((Point3D)samplePoint.Clone(), Helper.GetFileVersion(), DateTime.Now, false));
                    }
                    else
                    {
                        // The stored translation is still close enough to this sample, so nothing
                        // is written back.
                        saveUserData = false;
                    }
                }
                else //was not in large coordinates and user data was not saved on document
                {
                    userData = userData ?? new ModelUserData();
                    // An offset file in the Assets folder takes precedence over the sample point.
                    // Only its first line is read, as comma-separated X,Y,Z using the invariant
                    // culture.
                    var offSetFile = Path.Combine(DocumentAssetsFolder, "ShiftCoord.txt");

                    Point3D offVector;
                    if (File.Exists(offSetFile))
                    {
                        var lines = File.ReadAllLines(offSetFile);
                        if (lines.Length == 0)
                        {
                            throw new Exception("No shift coordinate is available on file:" + offSetFile);
                        }
                        var offVals = lines[0].Split(',');
                        offVector = new Point3D(Convert.ToDouble(offVals[0], CultureInfo.InvariantCulture), Convert.ToDouble(offVals[1], CultureInfo.InvariantCulture), Convert.ToDouble(offVals[2], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        offVector = (Point3D)samplePoint.Clone();
                        // Small heights are dropped so that only X and Y shift. For example, a
                        // sample of (512000, 180000, 45) gives the offset (512000, 180000, 0).
                        if (Math.Abs(offVector.Z) < 200)
                        {
                            offVector.Z = 0;//only shift horizontally
                        }
                    }

                    userData.TranslationsHistory.Add(new TranslationDetails(offVector, Helper.GetFileVersion(), DateTime.Now, false));
                }
                // The large-coordinate notice starts the message that is logged further down.
                flags = new JobArgs();
                flags.Message = "- This model is in large coordinates. To avoid precision errors on calculations the model will be transfered internally to near origin. ";
            }
            else
            {
                // A small sample normally needs no translation. Zero is recorded when there is no
                // user data or no stored point, and nothing is saved when the stored point is
                // already small.
                isDefaultPoint = true;
                if (userData == null)
                {
                    userData = new ModelUserData();
                    userData.TranslationsHistory.Add(new TranslationDetails(Point3D.Zero, Helper.GetFileVersion(), DateTime.Now, false));
                }
                else
                {
                    if (userData.LastTranslationPoint != null)
                    {
                        if (!IsPointInLargeCoordinate(userData.LastTranslationPoint))
                        {
                            saveUserData = false;
                        }
                        else
                        {
                            // The stored point was large but the model no longer is, so it is
                            // reset to zero. Clearing isDefaultPoint makes this reset get logged
                            // like a new translation.
                            userData.TranslationsHistory.Add(new TranslationDetails(Point3D.Zero, Helper.GetFileVersion(), DateTime.Now, false));
                            isDefaultPoint = false;
                        }
                    }
                    else
                    {
                        userData.TranslationsHistory.Add(new TranslationDetails(Point3D.Zero, Helper.GetFileVersion(), DateTime.Now, false));
                    }
                }
            }
            //avoid overriding any existing modelproperties
            if (saveUserData)
            {
                // Writing through the property stores the user data on the document via the
                // data-access object. This only happens when something changed, so existing model
                // properties are not overwritten.
                DocumentUserData = userData;
                if (!isDefaultPoint)//if the value is not default point, save to file otherwise just display in settings (next time it will be calculated again)
                {
                    flags.Message += string.Format("\n\n- A translation point ({0}) is stored against this document. \n\n- The document MUST be saved at this point in order to save the translation coordiantes in file. - To view the point please refer to Project Settings dialogue.\n\n- *** Press the Help button for futher information on FAQ, titled:\n     \"Why do I see message for Translation Coordinates?\"", userData.LastTranslationPoint.ToString(2, " "));
                    Helper.Logger.Log(flags.Message);
                }
            }
            // The caller gets the translation point from the final user data. That is the previous
            // point when nothing was saved.
            return userData.LastTranslationPoint;
        }
        #region Protected Methods

        protected void EntityEvents_DALError(object sender, ErrorInfoArgs args)
        {
            // Null error arguments are ignored. Otherwise they are kept in DALErrorInfo before
            // being raised again as a business-layer error.
            if (args != null)
            {
                DALErrorInfo = args;
                Events.OnBLLError(sender, args);
            }
        }

        protected void EntityEvents_EntityFound(object sender, EntityArgs args)
        {
            Events.OnEntityFound(sender, args);
        }

        protected void EntityEvents_EntityAdded(object sender, EntityArgs args)
        {
            // Progress is reported with the shared ReportArgs instance, not with the entity
            // arguments received.
            Events.OnReportProgress(sender, ReportArgs);
        }

        protected void EntityEvents_EntityUpdated(object sender, EntityArgs args)
        {
            Events.OnEntityUpdated(sender, args);
        }

        protected void OnNotified(JobArgs args)
        {
            // Notifications and the report events below are raised with this object as sender,
            // unlike the handlers above, which pass the original sender on.
            Events.OnNotify(this, args);
        }

        protected void OnError(object sender, ErrorInfoArgs args)
        {
            Events.OnBLLError(sender, args);
        }

        protected void OnReportProgress(ReportArgs args)
        {
            Events.OnReportProgress(this, args);
        }
        protected void OnReportStarted(ReportArgs args)
        {
            Events.OnReportStarted(this, args);
        }
        protected void OnReportCreated(ReportArgs args)
        {
            Events.OnReportCreated(this, args);
        }

        #endregion
    }
}
