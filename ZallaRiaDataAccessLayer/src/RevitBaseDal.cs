/*
 * Base data-access layer for a Revit add-in. It reads and writes the active model, and the static
 * fields hold the model state that every instance and subclass shares: the open document, the
 * Revit version adapter, and the maps of entities found in linked models. SetApplicationObject has
 * to run first, because most members use the static document and RevitVersionHandler. Records are
 * kept in extensible-storage DataStorage elements, which SelectDSByName finds by schema and by
 * their "Parameter1" tag; the user-data property and the name counters work on top of it. Picks
 * from the host model or linked models come back as element lists keyed by link instance id, with
 * -1 for the host. Errors and entity events are passed on through EntityEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan;
using ZallaRia.DataAccessLayer.Wrapper;
using Autodesk.Revit.DB.Architecture;
using RevitVersionHandler;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;
using Group = Autodesk.Revit.DB.Group;
using Face = Autodesk.Revit.DB.Face;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// The fields marked static are shared by every instance and subclass. Setting the document,
    /// the options or the linked-model maps through any one instance changes them for all of them.
    /// </summary>
    internal class RevitBaseDal : IDALBase
    {
        #region Public Properties

        /// <summary>
        /// Null until SetApplicationObject runs. Nearly every query and write in this class reads
        /// it.
        /// </summary>
        internal static Document document;
        protected static UIDocument uiDocument;
        /// <summary>
        /// Null until CreateRevitCompatibilityHandler runs. Every element-id-to-long conversion
        /// here goes through it, so those methods fail before the application object is set.
        /// </summary>
        public static RevitHandlerMain RevitVersionHandler = null;
        /// <summary>
        /// Extensible-storage schemas are found by GUID, so changing any of these values stops data
        /// already saved in models from being read back.
        /// </summary>
        internal static readonly Guid winSchemaGuid = new Guid("4dfb0f73-c7e7-4cf3-b00a-08a76a715145");
        internal static readonly Guid roomSchemaGuid = new Guid("116D1969-8AE9-4E2B-B6EC-9DF06A225E1E");
        internal static readonly Guid amnSchemaGuid = new Guid("9D041CE6-6FEF-4C92-9C8D-EB1F66C7153A");

        protected static readonly Guid groupSchemaGuid = new Guid("A37C27B8-3C23-48F5-A975-BCF672F56C82");
        protected static readonly Guid parameterListSchemaGuid = new Guid("DC4AF307-7EBC-4617-B775-2D44BF5DE3E4");
        protected static readonly Guid
            userDataSchemaGuid = new Guid("7E8FCF52-602B-4D3D-921D-DE3C42914069");
        internal static readonly Guid
            linkedModelSchemaGuid = new Guid("10EF6015-064A-4806-A4C2-949AD6E71CD0");
        internal static readonly Guid planViewSchemaGuid = new Guid("c5edb409-30ec-4c28-8fc0-f1573f9a36e4");

        /// <summary>
        /// Gives the schema name, GUID and cached Schema to CreateSchemaEntity and GetSchemaEntity,
        /// so it must be assigned before either one is called.
        /// </summary>
        protected ZallaRia.DataAccessLayer.Wrapper.WrapEntity wrapper;
        public static Dictionary<long, List<Element>> cachedAllWindows;
        public static Dictionary<long, List<long>> cachedNestedChildWindowIds;

        protected static HashSet<ElementId> highlightedElments = new HashSet<ElementId>();

        /// <summary>
        /// Keyed by the element id of a link instance. Each LinkedModelInfo lists the ids of the
        /// registered entities inside that link, along with its document, host instance, mark and
        /// file name. SetLinkedModelInfo, GetLinkedModelTransform and GetComputableEntityElement
        /// pick one of the three maps by entity type.
        /// </summary>
        public static Dictionary<long, LinkedModelInfo> linkedModelRoomsById;
        public static Dictionary<long, LinkedModelInfo> linkedModelWindowsById;
        public static Dictionary<long, LinkedModelInfo> linkedModelAmenitiesById;

        internal static readonly string linkedRoomDS = "LinkedRooms";
        internal static readonly string linkedWindowDS = "LinkedWindows";
        internal static readonly string linkedAmenityDS = "LinkedAmenities";
        /// <summary>
        /// Reset to null in SetApplicationObject so that no sort data carries over from an earlier
        /// document.
        /// </summary>
        protected static Dictionary<string, double> cachedRoomTypeSortRef = null;
        /// <summary>
        /// Passed to the level query in GetAllLevelNames. SetLinkedModelOptions sets both flags for
        /// all instances.
        /// </summary>
        public static bool IncludeRegisteredEntitiesOnLinkedModels = true;
        public static bool EnableSelectEntitiesOnLinkedModels = false;

        internal static readonly string planViewFieldId = "PlanViewLevels";
        #endregion
        #region IDataAccessLayer Interface Members
        public DrasaVan.Notification.Events EntityEvents { get; set; }
        public DrasaVan.Notification.EntityArgs EntityArgs { get; set; }
        protected DrasaVan.Notification.ErrorInfoArgs ErrorArgs { get; set; }

        public IntPtr MainWindowHandlePtr 
        { 
            get 
            {
                // Handle of the main window of the process that hosts the add-in.
                return System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            } 
        }
        public string ModelName 
        { 
            get
            {
                // The setter below does nothing; the name always comes from the open document's
                // title.
                if (document == null)
                    return string.Empty;
                // The extension test ignores case. A title "Tower.RVT" comes back as "Tower", and
                // a title with no ".rvt" ending comes back unchanged.
                string title = document.Title.ToLower();
                if (title.EndsWith(".rvt"))
                {
                    title = System.IO.Path.GetFileNameWithoutExtension(document.Title);
                }
                else
                    title = document.Title;
                return title;
            }
            set { } 
        }
        public string DocumentFilePath
        {
            get
            {
                // Revit gives an empty PathName for a model that has never been saved; the empty
                // string is passed on here.
                if(document != null)
                    return document.PathName;
                return string.Empty;
            }
            set { }
        }
        /// <summary>
        /// Creates a "&lt;model&gt;_Brirolia" folder next to the saved model on every read. For an
        /// unsaved model the path is empty and Path calls throw.
        /// </summary>
        public string DocumentJobFolder
        {
            // Example: the path "C:\Jobs\Tower.rvt" gives the folder "C:\Jobs\Tower_Brirolia".
            // CreateDirectory does nothing if the folder already exists.
            get
            {
                try
                {
                    string folderpath = System.IO.Path.GetDirectoryName(DocumentFilePath);
                    string modelName = System.IO.Path.GetFileNameWithoutExtension(DocumentFilePath);
                    string jobfolder = System.IO.Path.Combine(folderpath, modelName + "_Brirolia");
                    System.IO.Directory.CreateDirectory(jobfolder);
                    return jobfolder;
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Rethrows the same exception type with a hint added, so callers can still
                    // catch a permissions failure on its own.
                    throw new UnauthorizedAccessException(ex.Message + "\nPlease try saving the model in a folder with write permissions.");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            set { }
        }
        /// <summary>
        /// Fixed value, separate from ApplicationVersionNumber, which holds the running Revit
        /// version once SetApplicationObject has run.
        /// </summary>
        public int ProductVersion { get { return 2024; } }
        public string FileExtension { get { return ".rvt"; } }
        private string applicationVersionNumber;
        public string ApplicationVersionNumber 
        {
            get
            {
                return applicationVersionNumber;
            }
            set
            {
                applicationVersionNumber = value;
            }
        }
        #region Invalid Chars
        public char[] InvalidLayerChars
        {
            get
            {
                // A new array is built on every read, so a caller can change the one it gets
                // without affecting others.
                char[] invldCharLst = { '"', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '`', '~', '\\', '/' };
                return invldCharLst;
            }
        }
        #endregion
        #region UserData
        /// <summary>
        /// Writing and reading both use this format with the invariant culture, so timestamps read
        /// back the same way they were written.
        /// </summary>
        private static readonly string dateTimeFormat = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// The history is stored in the "StringMap" of the DataStorage tagged "UserData", under the
        /// key "TranslationPoint". It is one comma-joined list with four fields per record:
        /// version, timestamp, "x y z" and the added-by-user flag. The getter returns null when no
        /// such storage exists.
        /// </summary>
        public DrasaVan.DataAccessLayer.Framework.ModelUserData DocumentUserData
        {
            get
            {
                string schemaName = "UserData";
                string parameter1Name = "UserData";
                string transPointsName = "TranslationPoint";
                Schema localschema = null;
                ModelUserData acaduserData = null;
                // SelectDSByName fills localschema when it is null, so the GetEntity call below
                // has a schema to use.
                var ds = SelectDSByName(schemaName, parameter1Name, userDataSchemaGuid, ref localschema);
                if (ds != null)
                {
                    IDictionary<string, string> stringList = ds.GetEntity(localschema).Get<IDictionary<string, string>>("StringMap");
                    string transPointsData = stringList[transPointsName];
                    acaduserData = new ModelUserData();
                    if (!string.IsNullOrWhiteSpace(transPointsData))
                    {
                        var transformData = transPointsData.Split(',');
                        // Steps four fields at a time, one record per step. Two saved records make
                        // eight fields, read at i = 0 and i = 4.
                        for (int i = 0; i < transformData.Length; i += 4)
                        {
                            string Version = transformData[i];
                            // The result of the parse is ignored; a timestamp that does not match
                            // the format leaves dateTime at DateTime.MinValue.
                            DateTime.TryParseExact(transformData[i + 1], dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateTime);
                            string[] points = transformData[i + 2].Split(' ');
                            // The point is written in the invariant culture: a decimal comma would
                            // split it at the commas that join the fields.
                            var transPoint = new Point3D(double.Parse(points[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(points[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(points[2], System.Globalization.CultureInfo.InvariantCulture));
                            // bool.Parse accepts the "True"/"False" text that the setter writes
                            // with bool.ToString.
                            bool AddedByUser = bool.Parse(transformData[i + 3]);
                            acaduserData.TranslationsHistory.Add(new TranslationDetails(transPoint, Version, dateTime, AddedByUser));
                        }
                    }
                }
                return acaduserData;
            }
            // Writes the whole history again each time and stores a new map with only the
            // "TranslationPoint" key. Creating the storage and setting the entity both change the
            // model, so the caller must have a Revit transaction open.
            set
            {
                string schemaName = "UserData";
                string parameter1Name = "UserData";
                string transPointsName = "TranslationPoint";
                Entity localEntity = null;
                Schema localschema = null;
                DataStorage ds = SelectDSByName(schemaName, parameter1Name, userDataSchemaGuid, ref localschema);
                IDictionary<string, string> stringList = null;
                if (ds == null)
                {
                    // New storage is tagged with the "UserData" Parameter1 value so that
                    // SelectDSByName finds it on later reads.
                    ds = DataStorage.Create(document);
                    localEntity = new Entity(localschema);
                    localEntity.Set("Parameter1", parameter1Name);
                }
                else
                    localEntity = ds.GetEntity(localschema);

                List<string> listData = new List<string>();
                foreach (var item in value.TranslationsHistory)
                {
                    listData.Add(item.Version);
                    listData.Add(item.Datetime.ToString(dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture));
                    // Uses the invariant culture so that the numbers never contain a comma, which
                    // is the separator between fields.
                    listData.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2}", item.TranslationPoint.X, item.TranslationPoint.Y, item.TranslationPoint.Z));
                    listData.Add(item.AddedByUser.ToString());
                }
                stringList = new Dictionary<string, string>();
                stringList.Add(transPointsName, string.Join(",", listData.ToArray()));
                localEntity.Set("StringMap", stringList);
                ds.SetEntity(localEntity);
            }
        }
        #endregion

        #endregion

        #region Protected Fields

        /// <summary>
        /// Conversion factors for one unit. toFoot turns text heights into Revit's internal foot
        /// units in SetTextNoteProperties.
        /// </summary>
        protected readonly double toMeter = Helper.FootToMeter(1);
        protected readonly double toFoot = Helper.MeterToFoot(1);
        /// <summary>
        /// This is an instance field, so each instance starts with these codes;
        /// CreateRevitCompatibilityHandler changes only the copy of the instance it runs on.
        /// </summary>
        protected Dictionary<string, int> DisplayStyleCodes = new Dictionary<string, int>()
        {
            {"Shading", 3},
            {"ShadingWithEdges", 4},
            {"RealisticWithEdges", 8},
            {"Textures", 9 },
        };

        private ExternalCommandData commandData;
        #endregion

        /// <summary>
        /// Each instance gets its own event hub and argument objects, so listeners must subscribe
        /// to the EntityEvents of the instance they use.
        /// </summary>
        public RevitBaseDal()
        {
            EntityEvents = new DrasaVan.Notification.Events();
            EntityArgs = new DrasaVan.Notification.EntityArgs();
            ErrorArgs = new DrasaVan.Notification.ErrorInfoArgs();
        }

        #region Revit Static Methods

        /// <summary>
        /// Creates the subclass from its full type name. With no assembly given, Type.GetType
        /// searches only the calling assembly and the core library. A name that is not found gives
        /// null, and CreateInstance then throws ArgumentNullException. Every entity type not listed
        /// gets the generic entity DAL.
        /// </summary>
        public static RevitBaseDal CreateComputableEntityDal(Helper.EntityType entityType)
        {
            switch (entityType)
            {
                case Helper.EntityType.Window:
                    return Activator.CreateInstance(Type.GetType("ZallaRia.DataAccessLayer.RevitWindowDal")) as RevitBaseDal;
                case Helper.EntityType.Room:
                    return Activator.CreateInstance(Type.GetType("ZallaRia.DataAccessLayer.RevitRoomDal")) as RevitBaseDal;
                case Helper.EntityType.Amenity:
                    return Activator.CreateInstance(Type.GetType("ZallaRia.DataAccessLayer.RevitAmenityDal")) as RevitBaseDal;
                default:
                    return Activator.CreateInstance(Type.GetType("ZallaRia.DataAccessLayer.RevitEntityDal")) as RevitBaseDal;
            }
        }
        /// <summary>
        /// Sets dynamic model properties
        /// </summary>
        /// <param name="value"></param>
        public void SetApplicationObject(object value)
        {
            // Anything other than ExternalCommandData leaves all static state as it was.
            commandData = value as ExternalCommandData;
            if (commandData == null) return;
            // Replaces the static document for all instances. The caches cleared below belong to
            // the previous document.
            uiDocument = commandData.Application.ActiveUIDocument;
            document = uiDocument.Document;

            applicationVersionNumber = commandData.Application.Application.VersionNumber;
            string applicationSubVersionNumber = commandData.Application.Application.SubVersionNumber;
            // The version handler must exist before any of the id conversions that later members
            // depend on.
            CreateRevitCompatibilityHandler(applicationVersionNumber, applicationSubVersionNumber);
            PointVectorExtensions.SetProjectTransformation(document);
            cachedRoomTypeSortRef = null;

            RevitHelper.ResetCachedValues();
            RevitWindowHelper.ResetCachedValues();
            RevitParamHelper.ResetSELLARIOParameterGUIDs();

            // The tolerance setting is in meters; Revit works in feet.
            RevitHelper.WindowDetectTolerance =
                Helper.MeterToFoot(DrasaVan.BusinessLayer.Settings.RegisterSettings.Instance.WindowDetectionTolerance);
        }
        public void SetLinkedModelOptions(bool includeEntities, bool enableSelectEntities)
        {
            IncludeRegisteredEntitiesOnLinkedModels = includeEntities;
            EnableSelectEntitiesOnLinkedModels = enableSelectEntities;
        }

        /// <summary>
        /// Picks the adapter by the version string's prefix. "2020" and "2021" share the V20
        /// handler, and "2022" to "2024" share V22; any other version throws. For "2024" the
        /// "RealisticWithEdges" code becomes 9, the same code as "Textures", while "2023" keeps 8.
        /// </summary>
        protected void CreateRevitCompatibilityHandler(string applicationVersionNumber, string applicationSubVersionNumber)
        {
            bool is2024 = false;
            if (applicationVersionNumber.StartsWith("2020"))
                RevitVersionHandler = new RevitHandlerV20(applicationVersionNumber, applicationSubVersionNumber);
            else if (applicationVersionNumber.StartsWith("2021"))
                RevitVersionHandler = new RevitHandlerV20(applicationVersionNumber, applicationSubVersionNumber);
            else if (applicationVersionNumber.StartsWith("2022") || applicationVersionNumber.StartsWith("2023") || applicationVersionNumber.StartsWith("2024"))
            {
                is2024 = applicationVersionNumber.StartsWith("2024");
                RevitVersionHandler = new global::RevitVersionHandler.RevitHandlerV22(applicationVersionNumber, applicationSubVersionNumber);
            }
            else
                throw new Exception("Revit " + applicationVersionNumber + " version is not supported!");

            if(is2024)
                DisplayStyleCodes["RealisticWithEdges"] = 9;
        }
        /// <summary>
        /// Returns true only when the element holds a valid entity of the schema. When no schema is
        /// passed, Schema.Lookup finds the registered one, and gives null if this session has none.
        /// schemaEnt is set even when the result is false, so callers should test the return value
        /// rather than the entity.
        /// </summary>
        protected bool HasSchema(Element element, Guid schemaGuid, ref Entity schemaEnt, Schema schema = null)
        {
            if (element == null)
                return false;
            if (schema == null)
            {
                schema = Schema.Lookup(schemaGuid);
                if (schema == null)
                    return false;
            }
            schemaEnt = element.GetEntity(schema);
            if (schemaEnt != null && schemaEnt.Schema != null)
                return true;
            return false;
        }
        /// <summary>
        /// Creates the schema only the first time and caches it on the wrapper, so later calls
        /// reuse it.
        /// </summary>
        protected Entity CreateSchemaEntity()
        {
            if (wrapper.Schema == null)
                wrapper.Schema = RevitSchemaHelper.CreateSchema(wrapper.SchemaName, wrapper.Guid);
            return new Entity(wrapper.Schema);
        }
        /// <summary>
        /// Falls back to a new empty entity only when the wrapper has no schema yet. Otherwise it
        /// returns whatever entity the element holds for that schema.
        /// </summary>
        protected Entity GetSchemaEntity(Element element)
        {
            Entity entity = null;
            if (wrapper.Schema != null)
                entity = element.GetEntity(wrapper.Schema);
            if (entity == null)
                entity = CreateSchemaEntity();
            return entity;
        }
        /// <summary>
        /// Sets this type's counter to 0 in the "GROUP" counter storage, so the next
        /// GetLastNameCounter call stores and returns 1. Nothing changes when the storage or the
        /// key is missing. The write needs an open transaction.
        /// </summary>
        protected void ResetLastNameCounters(Helper.EntityType entityType)
        {
            try
            {
                string schemaName = "GROUP";
                string parameter1Name = "LastRegisteredEntityCounter";
                Entity localEntity = null;
                Schema localSchema = null;
                DataStorage dataStorage = SelectDSByName(schemaName, parameter1Name, groupSchemaGuid, ref localSchema);
                IDictionary<string, int> intList = null;
                if (dataStorage != null)
                {
                    localEntity = dataStorage.GetEntity(localSchema);
                    intList = localEntity.Get<IDictionary<string, int>>("IntMap");

                    string prop = $"{entityType}Counter";
                    if(intList.ContainsKey(prop))
                        intList[prop] = 0;

                    localEntity.Set("IntMap", intList);
                    dataStorage.SetEntity(localEntity);
                }
            }
            catch (Exception ex)
            {
                // The error is reported to listeners first and then thrown again to the caller.
                HandleException(ex, operationMode: Helper.OperationMode.Process);
                throw ex;
            }
        }
        /// <summary>
        /// Gives the next number for automatic entity names. The first call on a model creates the
        /// counter storage with all three counters at 1 and returns 1 without adding to it. Later
        /// calls add one, store the value and return it: a stored 1 gives 2. Because it writes to
        /// the model, the caller must have a transaction open.
        /// </summary>
        protected int GetLastNameCounter(Helper.EntityType objType)
        {
            int LastRegisteredEntityNameCounter = 1;
            try
            {
                string schemaName = "GROUP";
                string parameter1Name = "LastRegisteredEntityCounter";
                Entity localEntity = null;
                Schema localSchema = null;
                DataStorage dataStorage = SelectDSByName(schemaName, parameter1Name, groupSchemaGuid, ref localSchema);
                IDictionary<string, int> intList = null;
                if (dataStorage == null)
                {
                    dataStorage = DataStorage.Create(document);
                    localEntity = new Entity(localSchema);
                    localEntity.Set("Parameter1", parameter1Name);
                    intList = new Dictionary<string, int>();
                    intList.Add($"{Helper.EntityType.Window}Counter", LastRegisteredEntityNameCounter);
                    intList.Add($"{Helper.EntityType.Room}Counter", LastRegisteredEntityNameCounter);
                    intList.Add($"{Helper.EntityType.Amenity}Counter", LastRegisteredEntityNameCounter);
                }
                else
                {
                    localEntity = dataStorage.GetEntity(localSchema);
                    intList = localEntity.Get<IDictionary<string, int>>("IntMap");
                    LastRegisteredEntityNameCounter = intList[$"{objType}Counter"];
                    intList[$"{objType}Counter"] = ++LastRegisteredEntityNameCounter;
                }
                localEntity.Set("IntMap", intList);
                dataStorage.SetEntity(localEntity);
            }
            catch (Exception ex)
            {
                HandleException(ex, operationMode: Helper.OperationMode.Process);
                throw ex;
            }
            return LastRegisteredEntityNameCounter;
        }

        #endregion

        #region IDataAccessLayer Interface Methods
        /// <summary>
        /// Face and SolidFace share one filter. A filter type not listed gives null.
        /// </summary>
        public ISelectionFilterDal CreateSelectionFilterDalInstance(FilterType filterType, HashSet<string> exclusionTypes)
        {
            if (filterType == FilterType.Group)
                return new GroupSelectionFilter(exclusionTypes);
            if (filterType == FilterType.Window)
                return new WindowSelectionFilter(document);
            if (filterType == FilterType.Room)
                return new RoomSelectionFilter();
            if (filterType == FilterType.Amenity)
                return new AmenitySelectionFilter(document);
            if (filterType == FilterType.Face || filterType == FilterType.SolidFace)
                return new FaceSelectionFilter(document);
            return null;
        }

        /// <summary>
        /// Walks nested groups recursively and collects only ids that are not groups into the
        /// single list passed down. The ids of the groups themselves are left out.
        /// </summary>
        protected List<ElementId> GetAllGroupMemberIds(Group group, List<ElementId> ids = null)
        {
            if (ids == null)
                ids = new List<ElementId>();
            var memberIds = group.GetMemberIds().Select(q => document.GetElement(q)).ToList();
            foreach (Element el in memberIds)
            {
                if (el is Group)
                    GetAllGroupMemberIds(el as Group, ids);
                else
                    ids.Add(el.Id);
            }
            return ids;
        }

        /// <summary>
        /// Keeps, in input order, the pre-selected elements that the filter's AllowElement accepts.
        /// The filter object must also implement Revit's ISelectionFilter.
        /// </summary>
        protected List<Element> GetObjectsFromPreSelection(ICollection<ElementId> preSelectedElementIds, ISelectionFilterDal filter)
        {
            var selFilter = filter as ISelectionFilter;
            var lst = new List<Element>();
            foreach (var id in preSelectedElementIds)
            {
                var elem = document.GetElement(id);
                if (elem is RevitLinkInstance)                    
                    elem.GetSubelements();
                if (selFilter.AllowElement(elem))
                    lst.Add(elem);
            }
            return lst;
        }

        /// <summary>
        /// Every picked element is stored under the key -1, which marks the host model in the same
        /// keying that PickObjectsFromLinkedModel uses per link. Returns null when the user
        /// cancels.
        /// </summary>
        protected Dictionary<long, List<Element>> PickObjectsFromHostModel(Selection selection, ISelectionFilterDal filter, string msg)
        {
            try
            {
                Dictionary<long, List<Element>> dctObjs = new Dictionary<long, List<Element>>();
                var selobjs = new List<Element>();
                var references = selection.PickObjects((ObjectType)filter.ObjectMode, (ISelectionFilter)filter, msg);
                if (references.HasElement())
                {
                    foreach (var selObj in references)
                    {
                        var el = document.GetElement(selObj.ElementId);
                        if (el != null)
                            selobjs.Add(el);
                    }
                }
                dctObjs[-1] = selobjs;
                return dctObjs;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Revit raises this while another pick is still running; the message tells the
                // user to end that one first.
                throw new Exception("Another selection is still active. Please Cancel that and Try again");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Groups picked linked elements by the id of their link instance. dctAddedIds stops the
        /// same linked element from being added twice for one link. For example, two picks of one
        /// wall in link 123 and one pick in link 456 give {123: [wall], 456: [element]}. References
        /// with no link or linked id are skipped. Returns null when the user cancels.
        /// </summary>
        protected Dictionary<long, List<Element>> PickObjectsFromLinkedModel(Selection selection, ISelectionFilterDal filter, string msg)
        {
            try
            {
                Dictionary<long, List<Element>> dctObjs = new Dictionary<long, List<Element>>();
                Dictionary<long, HashSet<long>> dctAddedIds = new Dictionary<long, HashSet<long>>();

                var references = selection.PickObjects(ObjectType.LinkedElement, (ISelectionFilter)filter, msg);
                if (references.HasElement())
                {
                    foreach (var selObj in references)
                    {
                        if (selObj.ElementId == ElementId.InvalidElementId)
                            continue;
                        if (selObj.LinkedElementId == ElementId.InvalidElementId)
                            continue;
                        var linkEl = document.GetElement(selObj.ElementId) as RevitLinkInstance;
                        Document linkDoc = linkEl.GetLinkDocument();
                        var el = linkDoc.GetElement(selObj.LinkedElementId);
                        if (el != null)
                        {
                            long linkElementLongId = RevitVersionHandler.GetElementIdAsLongValue(selObj.ElementId);
                            if (!dctObjs.ContainsKey(linkElementLongId))
                            {
                                dctObjs[linkElementLongId] = new List<Element>();
                                dctAddedIds[linkElementLongId] = new HashSet<long>();
                            }

                            long linkedElementLongId = RevitVersionHandler.GetElementIdAsLongValue(selObj.LinkedElementId);
                            if (!dctAddedIds[linkElementLongId].Contains(linkedElementLongId))
                            {
                                dctAddedIds[linkElementLongId].Add(linkedElementLongId);
                                dctObjs[linkElementLongId].Add(el);
                            }
                        }
                    }
                }
                return dctObjs;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return null;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                throw new Exception("Another selection is still active. Please Cancel that and Try again");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the id's native object directly when it is already a Face. Otherwise it rebuilds
        /// the reference from the stable representation held in HandleId, against the element's own
        /// document. Any failure gives null.
        /// </summary>
        protected Face GetFaceFromElement(ID id, Element element)
        {
            Face face = null;
            try
            {
                if (id.NativeObject is Face)
                    return id.NativeObject as Face;
                if (element != null && !string.IsNullOrWhiteSpace(id.HandleId))
                {
                    var reference = Reference.ParseFromStableRepresentation(element.Document, id.HandleId);
                    GeometryObject geomElem = element.GetGeometryObjectFromReference(reference);
                    face = geomElem as Face;
                }
            }
            catch
            {
            }
            return face;
        }
        /// <summary>
        /// The calculation face of an entity: the Revit face its id refers to, in host
        /// coordinates when the entity is in a linked model. Null when the face is not found.
        /// </summary>
        protected DrasaVan.DataAccessLayer.Framework.Face GetEntityFace(ID id, Element element, long linkedModelElementId, Helper.EntityType entityType)
        {
            var face = GetFaceFromElement(id, element);
            if (face == null)
                return null;
            // Host entities have no link transform, so the identity leaves their coordinates as
            // they are.
            var transform = GetLinkedModelTransform(element, linkedModelElementId, entityType) ?? Transform.Identity;
            return WrapEntity.WrapFace(face, element.Id, transform);
        }
        public static void SetLinkedModelInfo(Element element, long linkedModelElementId, ComputableEntity sellarioEntity)
        {

            string linkedModelName = "";
            sellarioEntity.LinkedModelId = -1;
            sellarioEntity.LinkedModelName = "";
            sellarioEntity.IsFromLinkedModel = false;

            if (element == null || element.Id == ElementId.InvalidElementId)
                return;

            long elementId = RevitVersionHandler.GetElementIdAsLongValue(element.Id);
            Dictionary<long, LinkedModelInfo> linkedModelEntitiesById;

            if (sellarioEntity is Amenity)
                linkedModelEntitiesById = linkedModelAmenitiesById;
            else if (sellarioEntity is Window)
                linkedModelEntitiesById = linkedModelWindowsById;
            else if (sellarioEntity is DrasaVan.DataAccessLayer.Framework.Room)
                linkedModelEntitiesById = linkedModelRoomsById;
            else
                return;

            if (linkedModelEntitiesById.HasElement() && linkedModelEntitiesById.ContainsKey(linkedModelElementId))
            {
                var value = linkedModelEntitiesById[linkedModelElementId];
                // The entity counts as linked only when the link's registered set holds this
                // element's id, not just when the link id is known.
                if (value.LinkedEntities.Contains(elementId))
                {
                    sellarioEntity.IsFromLinkedModel = true;
                    sellarioEntity.LinkedModelId = value.ElementId;
                    sellarioEntity.BuildingName = value.Mark;
                    linkedModelName = value.FileName;
                }
            }

            if (!sellarioEntity.IsFromLinkedModel)
                linkedModelName = document.Title;

            if (linkedModelName.ToLower().EndsWith(".rvt"))
                linkedModelName = System.IO.Path.GetFileNameWithoutExtension(linkedModelName);

            if (sellarioEntity.IsFromLinkedModel)
                linkedModelName += "_" + sellarioEntity.BuildingName;

            sellarioEntity.LinkedModelName = linkedModelName;

        }
        /// <summary>
        /// Gives the link instance's transform, which maps coordinates in the link into the host
        /// model. It returns null for host elements, for elements not registered in the map for
        /// this entity type, and for types other than the three listed.
        /// </summary>
        public static Transform GetLinkedModelTransform(Element element, long linkedModelElementId, Helper.EntityType entityType = Helper.EntityType.Window)
        {
            Transform linkedModelTransform = null;
            if (element == null || element.Id == ElementId.InvalidElementId)
                return null;

            long elementId = RevitVersionHandler.GetElementIdAsLongValue(element.Id);
            Dictionary<long, LinkedModelInfo> linkedModelEntitiesById;

            if (entityType == Helper.EntityType.Amenity)
                linkedModelEntitiesById = linkedModelAmenitiesById;
            else if (entityType == Helper.EntityType.Window)
                linkedModelEntitiesById = linkedModelWindowsById;
            else if (entityType == Helper.EntityType.Room)
                linkedModelEntitiesById = linkedModelRoomsById;
            else
                return null;

            if (linkedModelEntitiesById.HasElement() && linkedModelEntitiesById.ContainsKey(linkedModelElementId))
            {
                var value = linkedModelEntitiesById[linkedModelElementId];
                if (value.LinkedEntities.Contains(elementId))
                {
                    var linkedModelInst = value.ModelElementInHost as RevitLinkInstance;
                    if (linkedModelInst != null)
                        linkedModelTransform = linkedModelInst.GetTransform();
                }
            }
            return linkedModelTransform;
        }
        public virtual ID[] GetAllEntities(string layerName)
        {
            var ids = new List<ID>();
            // The category name is lowercased but layerName is not, so only a lowercase layerName
            // can match.
            var elements =
                from element in new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                where element.Symbol.Family.FamilyCategory != null && element.Symbol.Family.FamilyCategory.Name.ToLower() == layerName
                select element;
            // Gives null rather than an empty array when nothing matches.
            if (elements == null || elements.Count() == 0)
                return null;
            foreach (Element e in elements)
                ids.Add(WrapEntity.WrapId(e.Id));
            return ids.ToArray();
        }
        public virtual ID[] GetPickedEntities(string msg, FilterType filterType, HashSet<string> exclusionTypes)
        {
            ISelectionFilterDal filter = CreateSelectionFilterDalInstance(filterType, exclusionTypes);
            // A cancelled pick gives null, which the HasNoElement check turns into a null result.
            Dictionary<long, List<Element>> objects = PickObjectsFromHostModel(uiDocument.Selection, filter, msg);;
            if (objects.HasNoElement())
                return null;

            var ids = new List<ID>();
            foreach (var pair in objects)
            {
                foreach (var el in pair.Value)
                {
                    var id = WrapEntity.WrapId(el.Id);
                    if (id != null)
                    {
                        // Generic Model elements with a non-blank name carry that name in
                        // NativeObject, so callers can read it without looking the element up
                        // again.
                        if (el.Category != null && RevitVersionHandler.GetElementIdAsLongValue(el.Category.Id) == (int)BuiltInCategory.OST_GenericModel && 
                            !string.IsNullOrWhiteSpace(el.Name))
                        {
                            id.NativeObject = el.Name;
                        }
                        ids.Add(id);
                    }
                }
            }
                
            return ids.ToArray();
        }
        /// <summary>
        /// The base class reports no pre-selection and no names; subclasses can override both.
        /// </summary>
        public virtual ID[] GetPreSelectedEntities(FilterType filterType)
        {
            return null;
        }
        public virtual List<string> GetAllNamesFromEntities()
        {
            return null;
        }
        /// <summary>
        /// Host elements (link id -1) have their entity read from the element itself. For any other
        /// link id, the entity comes only from entitiesMap, keyed by the element's own id. Null
        /// when neither source has one.
        /// </summary>
        protected Entity GetComputableEntitySchemaEntity(Element element, Schema schema, Guid schemaGuid, long linkedModelElementId, Dictionary<long, Entity> entitiesMap)
        {
            Entity returnEnt = null;
            long currentElementId = RevitVersionHandler.GetElementIdAsLongValue(element.Id);
            if (linkedModelElementId == -1)
                HasSchema(element, schemaGuid, ref returnEnt, schema);
            else if (entitiesMap.HasElement() && entitiesMap.ContainsKey(currentElementId))
                returnEnt = entitiesMap[currentElementId];

            return returnEnt;
        }
        /// <summary>
        /// A host id (no link: -1, or 0 when unset) is read in the host document, a linked id in its
        /// link; one whose link is not loaded (or no longer holds it) gives null, not the host's
        /// element of the same id.
        /// </summary>
        public Element GetComputableEntityElement(ElementId elementId, long linkedModelElementId, Dictionary<long, LinkedModelInfo> linkedModelEntitiesById)
        {
            if (elementId == null || elementId == ElementId.InvalidElementId)
                return null;

            long elementLongId = RevitVersionHandler.GetElementIdAsLongValue(elementId);
            if (linkedModelEntitiesById.HasElement() && linkedModelEntitiesById.ContainsKey(linkedModelElementId))
            {
                var value = linkedModelEntitiesById[linkedModelElementId];
                if (value.LinkedEntities.Contains(elementLongId))
                    return value.Document.GetElement(elementId);
            }
            return linkedModelElementId > 0 ? null : document.GetElement(elementId);
        }
        /// <summary>
        /// Gathers the distinct non-blank Department values of rooms, ignoring case, but only when
        /// the room schema is registered in this session; otherwise the list is empty. A room that
        /// throws is skipped. The result is ordered by the PadNumbers key of each value.
        /// </summary>
        protected List<string> GetAllRoomTypes()
        {
            Schema schema = Schema.Lookup(roomSchemaGuid);
            HashSet<string> cachedAllRoomTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            FilteredElementCollector roomCollector = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_Rooms);
            if (schema != null)
            {
                foreach (var item in roomCollector)
                {
                    try
                    {
                        var room = item as Autodesk.Revit.DB.Architecture.Room;
                        if (room != null)
                        {
                            var roomType = RevitParamHelper.GetBuiltInParameterValue<string>(room, BuiltInParameter.ROOM_DEPARTMENT, "");
                            if(string.IsNullOrWhiteSpace(roomType))
                                continue;
                            cachedAllRoomTypes.Add(roomType);
                        }
                    }
                    catch { }
                }
            }

            return cachedAllRoomTypes.Select(s => new { key = s.PadNumbers(), value = s })
                        .OrderBy(p => p.key).Select(p => p.value).ToList();
        }
        protected List<string> GetAllLevelNames()
        {
            HashSet<string> allCachedLevelNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // After the call, levels are read from RevitHelper.cachedAllLevels. They are taken in
            // order of project elevation, and names are deduplicated ignoring case.
            if (RevitHelper.GetAllLevelsInModelAndLinkedModels(document, IncludeRegisteredEntitiesOnLinkedModels).HasElement())
            {
                List<Level> allLevels = new List<Level>();
                foreach (var x in RevitHelper.cachedAllLevels)
                    foreach (var el in x.Value)
                        allLevels.Add(el as Level);

                allLevels = allLevels.OrderBy(l => l.ProjectElevation).ToList();
                foreach (var level in allLevels)
                {
                    allCachedLevelNames.Add(level.Name);
                }
            }
            return allCachedLevelNames.ToList();
        }
        /// <summary>
        /// Reuses a text note type that already has this name. Otherwise it duplicates the
        /// document's default text type under that name, which needs an open transaction. The
        /// height is divided by scaleFactor unless the factor is 0: with the default 96, 0.96
        /// becomes 0.01.
        /// </summary>
        protected ElementId GetTextNoteFamily(string textFamilyName, double newHeight, string newFontname, int scaleFactor = 96)
        {
            var element = RevitVersionHandler?.GetTextNoteType(document, textFamilyName) as Element;
            if (element != null)
            {
                return element.Id;
            }
            else
            {
                ElementId defaultTypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                TextNoteType newDataType = (document.GetElement(defaultTypeId) as TextNoteType).Duplicate(textFamilyName) as TextNoteType;

                newHeight = scaleFactor == 0 ? newHeight :  newHeight / scaleFactor;
                SetTextNoteProperties(newDataType, newHeight, newFontname);
                return newDataType.Id;
            }
        }
        /// <summary>
        /// Heights below 0.00026 are raised to that minimum and then converted to feet. The
        /// background is set to 0, and the font is set by name. Parameter ids come from the version
        /// handler so that they match the running Revit version.
        /// </summary>
        private void SetTextNoteProperties(TextNoteType textType, double height, string fontname)
        {
            Parameter parameter = textType.get_Parameter((BuiltInParameter)RevitVersionHandler.GetBuiltInParameter("TEXT_SIZE"));
            double minimum = 0.00026f;
            if (height < minimum)
            {
                height = minimum;
            }
            parameter.Set(height * toFoot);
            textType.get_Parameter((BuiltInParameter)RevitVersionHandler.GetBuiltInParameter("TEXT_BACKGROUND")).Set(0);
            textType.get_Parameter((BuiltInParameter)RevitVersionHandler.GetBuiltInParameter("TEXT_FONT")).Set(fontname);
        }

        /// <summary>
        /// Several DataStorage elements can share one schema. The match is the first one whose
        /// entity for this schema is valid and whose "Parameter1" equals parameter1Name, ignoring
        /// case. When no schema is passed, one is created and handed back through the ref argument
        /// so that callers can build new entities with it. Any exception gives null, which callers
        /// treat as "no storage yet".
        /// </summary>
        protected DataStorage SelectDSByName(string schemaName, string parameter1Name, Guid schemaGuid, ref Schema schema)
        {
            DataStorage dataStorage = null;
            try
            {
                if (schema == null)
                    schema = RevitSchemaHelper.CreateSchema(schemaName, schemaGuid);
                FilteredElementCollector collector = new FilteredElementCollector(document).OfClass(typeof(DataStorage));
                if (collector == null)
                    return null;
                foreach (DataStorage ds in collector)
                {
                    Entity newEntity = ds.GetEntity(schema);
                    if (!newEntity.IsValid()) continue;
                    var rescount = newEntity.Get<string>("Parameter1");
                    if (!String.IsNullOrWhiteSpace(rescount) && rescount.Equals(parameter1Name, StringComparison.OrdinalIgnoreCase))
                    {
                        dataStorage = ds;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                dataStorage = null;
            }
            return dataStorage;
        }

        #endregion

        public void ReloadId(ID id)
        {
            RevitHelper.ReloadId(id);
        }
        /// <summary>
        /// Compares by SerializableId only. A null on either side gives false, even when both are
        /// null.
        /// </summary>
        public bool AreIdsSame(ID id1, ID id2)
        {
            if (id1 == null || id2 == null)
            {
                return false;
            }
            return id1.SerializableId == id2.SerializableId;
        }

        /// <summary>
        /// Fills the single ErrorArgs object of this instance and raises the DAL error event. Each
        /// call overwrites the values of the previous error.
        /// </summary>
        protected void HandleException(Exception ex, bool displayMessage = false, Helper.OperationMode operationMode = Helper.OperationMode.Process)
        {
            ErrorArgs.Details = ex.StackTrace;
            ErrorArgs.ErrorMessage = ex.Message;
            ErrorArgs.Source = ex.Source;
            ErrorArgs.DisplayPopupMessage = displayMessage;
            ErrorArgs.OperationMode = operationMode;
            OnErrorOccured(this, ErrorArgs);
        }
        #region Event Methods
        /// <summary>
        /// These methods pass events on to the instance's EntityEvents hub, so raising them has no
        /// effect when no listener has subscribed there.
        /// </summary>
        protected void OnEntityFound(object sender, DrasaVan.Notification.EntityArgs args)
        {
            EntityEvents.OnEntityFound(sender, args);
        }
        protected void OnEntityAdded(object sender, DrasaVan.Notification.EntityArgs args)
        {
            EntityEvents.OnEntityAdded(sender, args);
        }
        protected void OnEntityUpdated(object sender, DrasaVan.Notification.EntityArgs args)
        {
            EntityEvents.OnEntityUpdated(sender, args);
        }
        protected void OnErrorOccured(object sender, DrasaVan.Notification.ErrorInfoArgs args)
        {
            EntityEvents.OnDALError(sender, args);
        }
        #endregion Event Methods
    }
}
