/*
 * Holds one shared set of per-job project settings, stored as XML in the job folder and also
 * marked for protobuf. Load works out which file to read (job folder, then user config, then
 * global config) and deserializes it. It then upgrades older files according to their saved
 * FileVersion and rebuilds derived data: ROL pass values, assessment criteria, tags, weather,
 * climate hours and convert options. If any of these steps reports a change, Update writes the
 * result back to the job folder. XML cannot hold the dictionaries directly, so they are mirrored
 * in list fields: Load fills the dictionaries from the lists, and Update rebuilds the lists just
 * before serializing. The Instance getter loads lazily, and GetInstance picks the subclass that
 * matches the host product.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using BridaNex;
using System.Xml;
using System.Xml.Linq;
using ProtoBuf;
using System.Xml.Schema;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// These attributes let both serializers write and read the subclasses through this base type.
    /// The XmlSerializer built on typeof(ProjectDetails) in Load and Update needs the XmlInclude
    /// entries to accept a subclass, and the protobuf tags 130 to 133 must not clash with any
    /// ProtoMember number.
    /// </summary>
    [XmlInclude(typeof(AcadProjectDetails))]
    [XmlInclude(typeof(RevitProjectDetails))]
    [XmlInclude(typeof(SketchupProjectDetails))]
    [XmlInclude(typeof(GHProjectDetails))]
    [ProtoInclude(130, typeof(AcadProjectDetails))]
    [ProtoInclude(131, typeof(RevitProjectDetails))]
    [ProtoInclude(132, typeof(SketchupProjectDetails))]
    [ProtoInclude(133, typeof(GHProjectDetails))]
    [ProtoContract]
    [Serializable]
    public class ProjectDetails
    {
        /// <summary>
        /// Update stamps the running plugin's version here before saving. Load compares this value
        /// with fixed thresholds through Helper.CompareVer to decide which upgrades to run.
        /// </summary>
        [ProtoMember(1)]
        public string FileVersion = "1.0.7.0"; //tag for which version the settings file is saved

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false or zero. Without it,
        /// a saved false would be skipped, and reading back would keep the field initialiser's
        /// true.
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        public bool TALDETECSettings = true;

        [ProtoMember(3)]
        public bool ApshWeatherData;

        [ProtoMember(39)]
        public LocationDetails TALDETECLocationInfo;

        [ProtoMember(7)]
        public string Location = "London";

        /// <summary>
        /// Evaluated each time an object is constructed. A deserialized element replaces it.
        /// </summary>
        [ProtoMember(8)]
        public DateTime LocalDateTime = DateTime.Now;

        /// <summary>
        /// LoadWeatherInfo may rewrite this path to the config "Climate Files" folder when the file
        /// named here does not exist.
        /// </summary>
        [ProtoMember(9)]
        public string WeatherFilePath;

        /// <summary>
        /// Replaced by an EpwImporter import whenever WeatherFilePath points to an existing file.
        /// Otherwise it keeps whatever was deserialized.
        /// </summary>
        [ProtoMember(10)]
        public WeatherData WeatherInfo;

        [ProtoMember(11, IsRequired = true)]
        public double AmenityIgnoreSunPosBelow = 10; //Alt below this value will be ignored

        /// <summary>
        /// Has no ProtoMember, so only the XML format carries it. It defaults to 0.
        /// </summary>
        public double AmenityMinFactor;
        [ProtoMember(12, IsRequired = true)]
        public double AmenityMaxFactor = 120;

        [ProtoMember(13, IsRequired = true)]
        public double AmenityFactorStep = 10;

        /// <summary>
        /// Colours are kept as ARGB integers so they round-trip as plain numbers. Color.FromArgb
        /// turns them back into colours.
        /// </summary>
        [ProtoMember(14)]
        public int AmenityColorBandingMin = Color.Blue.ToArgb();

        [ProtoMember(15)]
        public int AmenityColorBandingMax = Color.Red.ToArgb();

        [ProtoMember(16, IsRequired = true)]
        public bool AmenityColorBanding;

        [ProtoMember(17)]
        public double RolFactorMin = 0.01;

        [ProtoMember(18)]
        public double RolFactorMax = 0.20;

        [ProtoMember(19)]
        public double RolStep = 0.01;

        [ProtoMember(20)]
        public int ROLColorBandingMin = Color.Blue.ToArgb();

        [ProtoMember(21)]
        public int ROLColorBandingMax = Color.Red.ToArgb();

        [ProtoMember(22)]
        public bool ROLColorBanding;

        /// <summary>
        /// Load forces AutoCubeSize and UseNestedGrid back to true after reading, so a saved false
        /// never survives a load.
        /// </summary>
        [ProtoMember(23)]
        public double cubeSize = 1;

        [ProtoMember(24, IsRequired = true)]
        public bool AutoCubeSize = true;

        [ProtoMember(25, IsRequired = true)]
        public bool UseNestedGrid = true;

        [ProtoMember(26)]
        public string RenderingGroups = "BOTH";

        /// <summary>
        /// Drives both SelfTest and IgnoreNorthFace below.
        /// </summary>
        [ProtoMember(27, IsRequired = true)]
        public bool NeighbourAnalysis = true;

        [ProtoMember(28, IsRequired = true)]
        public bool IgnoreNorth = true;

        [ProtoMember(29)]
        public LightVector RenderViewpoint;

        [ProtoMember(30)]
        public LightVector RenderLookat;

        [ProtoMember(31)]
        public double RenderViewAngle = 40;

        [ProtoMember(32, IsRequired = true)]
        public bool RenderOverrideCurrentView = true;

        /// <summary>
        /// Left out of XML because XmlSerializer cannot write a Dictionary;
        /// SerializableAssessmentCriteriaNew carries it instead. Protobuf writes it directly as tag
        /// 38.
        /// </summary>
        [XmlIgnore]
        [ProtoMember(38)]
        public Dictionary<CalculationType, Dictionary<Regulations, AssessmentCriterion>> AssessmentCriteria =
            new Dictionary<CalculationType, Dictionary<Regulations, AssessmentCriterion>>();

        /// <summary>
        /// XmlSerializer calls ShouldSerialize&lt;Member&gt; before writing a member. Returning
        /// false keeps ConversionExclusionTypes out of the XML unless a subclass overrides this.
        /// </summary>
        public virtual bool ShouldSerializeConversionExclusionTypes()
        {
            return false;
        }

        [ProtoMember(36)]
        public List<string> ConversionExclusionTypes { get; set; }

        [ProtoMember(37)]
        public ClimateDaylightingSection ClimateDaylighting;
         
        // The extra value type is required because Xml serialization doesn't support Dictionary type.
        public List<AssessmentValueEntry> SerializableAssessmentCriteriaNew = new List<AssessmentValueEntry>();

        [ProtoMember(40, IsRequired = true)]
        public double GroundReflectivity = 0.2;

        [ProtoMember(41)]
        public SkyType DaylightFactorSkyType = SkyType.Overcast;

        [ProtoMember(42)]
        public SkyType PointinTimeSkyType = SkyType.IESCIE;

        [ProtoMember(43, IsRequired = true)]
        public bool NewShadowOnly;

        [ProtoMember(44, IsRequired = true)]
        public bool AutoCorrectWindowOrientation;

        [ProtoMember(45)]
        public DateTime SunpathDateStart = new DateTime(2010, 3, 21);

        [ProtoMember(46)]
        public DateTime SunpathDateEnd = new DateTime(2010, 12, 21);

        [ProtoMember(47)]
        public int SunpathMinutesInterval = 60; //Sunpath slider interval

        [ProtoMember(48, IsRequired = true)]
        public bool DefaultSunpathDates = true;

        [ProtoMember(49, IsRequired = true)]
        public bool IsConvertToRadianceFormat { get; set; }

        [ProtoMember(50, IsRequired = true)]
        public bool IsConvertToGPU { get; set; }

        [ProtoMember(51)]
        public RenderingMethod RenderingMethod { get; set; }

        [ProtoMember(52)]
        public double ROLDFTarget = 0.2;

        [ProtoMember(53, IsRequired = true)]
        public bool UseUniformGridPointsForRoom = true;

        [ProtoMember(54)]
        public int ROLDFBounces = 1;

        [ProtoMember(55, IsRequired = true)]
        public bool IncludeEntitiesFromLinks = true;

        [ProtoMember(56, IsRequired = true)]
        public bool SelectEntitiesFromLinks;

        [ProtoMember(57)]
        public string RenderCurrentCameraName;

        [ProtoMember(58)]
        public CameraType RenderCameraType;

        [ProtoMember(59, IsRequired = true)]
        public bool RenderAllCameras;

        /// <summary>
        /// Carried only in XML, since it has no ProtoMember. CloneProjectDetails copies it.
        /// </summary>
        public bool CurrentDate;
         
        /// <summary>
        /// In the base class the tags are left out of the written XML, and the same holds for the
        /// ROL list below. A subclass can override either method to write them.
        /// </summary>
        public virtual bool ShouldSerializeProjectDetailTags()
        {
            return false;
        }

        public virtual bool ShouldSerializeSerializableROLPassValues()
        {
            return false;
        }

        /// <summary>
        /// Keys compare without regard to case, so "Bedroom" and "bedroom" are the same key. Two
        /// list entries that differ only by case make LoadROLPassValues throw.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, double> ROLPassValues { get; set; } = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

        public List<ROLValueEntry> SerializableROLPassValues = new List<ROLValueEntry>();

        /// <summary>
        /// True exactly when NeighbourAnalysis is off.
        /// </summary>
        [XmlIgnore]
        public bool SelfTest
        {
            get
            {
                return !NeighbourAnalysis;
            }
        }

        [XmlIgnore]
        public bool IgnoreNorthFace
        {
            get
            {
                // IgnoreNorth has an effect only while NeighbourAnalysis is on.
                return NeighbourAnalysis && IgnoreNorth;
            }
        }

        public List<TagKeyValue<string, string>> ProjectDetailTags { get; set; } = new List<TagKeyValue<string, string>>();

        /// <summary>
        /// Hook for subclasses. Load calls it after tags are loaded and before weather is loaded.
        /// </summary>
        protected virtual void InitialiseConversionExclusionTypes() { }


        protected virtual bool LoadProjectDetailTags(XmlSerializer x, string xmlJobFolderPath, bool resetTagDate)
        {
            bool update = false;
            if (ProjectDetailTags.HasNoElement())
            {
                var tags = new List<TagKeyValue<string, string>>();
                if (Helper.CompareVer(FileVersion, "1.5.0.1") < 0 && Helper.CompareVer(FileVersion, "1.4.0.1") > 0)
                {
                    try
                    {
                        // The element name is matched case-insensitively. If it is absent,
                        // editElements is null and the empty catch leaves no tags. A child without
                        // Key or Value stops the loop, keeping the tags already read.
                        var editElements = XDocument.Load(xmlJobFolderPath).Root.Elements()
                            .Where(e => e.Name.ToString().ToLower() == "projectdetailtags").FirstOrDefault();
                        if (editElements.HasElements)
                        {
                            foreach (var element in editElements.Elements())
                            {
                                var tagName = element.Element("Key").Value;
                                var tagValue = element.Element("Value").Value;
                                var tag = new TagKeyValue<string, string>(tagName, tagValue);
                                tags.Add(tag);
                                update = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (Helper.CompareVer(FileVersion, "1.4.0.1") <= 0)
                {
                    try
                    {
                        // Older files stored each tag as its own top-level element. Known
                        // lower-cased names are mapped to display keys, and every other element is
                        // skipped.
                        foreach (var element in XDocument.Load(xmlJobFolderPath).Root.Elements())
                        {
                            var edit = element.Name.ToString().ToLower();
                            var newValue = element.Value.ToString();
                            if (edit == "projectname")
                            {
                                edit = "Project Name";
                            }
                            else if (edit == "projectno")
                            {
                                edit = "Project No.";
                            }
                            else if (edit == "reporttitle")
                            {
                                edit = "Report Title";
                            }
                            else if (edit == "schemeiterno")
                            {
                                edit = "Iteration No.";
                            }
                            else if (edit == "iterationdesc")
                            {
                                edit = "Description";
                            }
                            else if (edit == "keydrawing")
                            {
                                edit = "Key Drawings";
                            }
                            else if (edit == "architect")
                            {
                                edit = "Architect";
                            }
                            else if (edit == "date")
                            {
                                edit = "Date";
                            }
                            else
                            {
                                continue;
                            }

                            var tag = new TagKeyValue<string, string>(edit, newValue);
                            tags.Add(tag);
                            update = true;
                        }
                    }
                    catch (Exception) { }

                    // Nothing was found in the file itself, so the tags come from the user config
                    // file, or from the global one if the user file is absent. The whole file is
                    // deserialized only to take its tag list.
                    if (tags.Count == 0)
                    {
                        try
                        {
                            var path = Path.Combine(Helper.GetConfigFolder(), "ProjectDetails.xml");
                            if (!File.Exists(path))
                            {
                                path = Path.Combine(Helper.GetConfigGlobalFolder(), "ProjectDetails.xml");
                            }

                            using (var sr = new StreamReader(path))
                            {
                                ProjectDetails projectDetails = (ProjectDetails)x.Deserialize(sr);
                                tags = projectDetails.ProjectDetailTags;
                                update = true;
                            }
                        }
                        catch (Exception) { }
                    }
                }

                // Assigned even when no tags were found, which replaces the list with an empty
                // one.
                ProjectDetailTags = tags;
            }

            // A file taken from a config folder (a new job) clears any Date tag and sets Project
            // Name from the model name. This is then saved to the job folder, so a job file keeps its tags.
            if (resetTagDate && ProjectDetailTags.HasElement())
            {
                var dateTag = ProjectDetailTags.Where(t => t.Key.Equals("date", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (dateTag != null) dateTag.Value = string.Empty;

                var titleTag = ProjectDetailTags.Where(t => t.Key.Equals("project name", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                // The model name comes from a fresh EntityBll. A Project Name tag that is absent
                // is simply not changed.
                EntityBll entityBll = new EntityBll(true);
                if (titleTag != null) titleTag.Value = entityBll.ModelName;
                update = true;
            }

            return update;
        }

        /// <summary>
        /// Rebuilds the dictionary from its serialized list. If the result is empty, it imports
        /// values from the entity's PropertyType parameter map. Returns true only when something
        /// was imported. Import errors are logged and the dictionary stays empty.
        /// </summary>
        public virtual bool LoadROLPassValues()
        {
            ROLPassValues.Clear();
            foreach (var value in SerializableROLPassValues)
            {
                // Dictionary.Add throws on a key already present. This loop is outside the try, so
                // the exception reaches Load's outer catch, which falls back to defaults.
                ROLPassValues.Add(value.Key, value.Value);
            }

            var update = false;
            if (ROLPassValues.HasNoElement())
            {
                try
                {
                    EntityBll entityBll = new EntityBll(true);
                    var rolPassValues = entityBll.GetParameterMap(ParameterMapName.PropertyType);
                    foreach (var rolpass in rolPassValues)
                    {
                        if (!ROLPassValues.ContainsKey(rolpass.Key))
                        {
                            var value = rolpass.Value;
                            // Values above 1 are taken as percentages. For example, 15 becomes
                            // 0.15, while 0.8 and exactly 1 are kept as they are.
                            if (value > 1) value *= 0.01;
                            ROLPassValues.Add(rolpass.Key, value);
                            update = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.Logger.Log(ex, "Error occurred when Importing ROL pass values from file");
                }
            }
            return update;
        }

        /// <summary>
        /// The base class offers every enum value, and the loops below call this on each use.
        /// Subclasses can override it to limit which calculation types and regulations get
        /// criteria.
        /// </summary>
        [XmlIgnore]
        virtual protected List<CalculationType> calcTypesForCriteria {
            get => Enum.GetValues(typeof(CalculationType)).OfType<CalculationType>().ToList(); //all
        }
        [XmlIgnore]
        virtual protected List<Regulations> RegulationsForCriteria {
            get => Enum.GetValues(typeof(Regulations)).OfType<Regulations>().ToList(); //all
        }

        /// <summary>
        /// Returns null when either the calculation type or the regulation has no entry. Regulation
        /// defaults to NONE.
        /// </summary>
        public AssessmentCriterion GetAssessmentCriteria(CalculationType calcType, Regulations regulation = Regulations.NONE)
        {
            if (AssessmentCriteria.ContainsKey(calcType))
            {
                var criteria = AssessmentCriteria[calcType];
                if (criteria.ContainsKey(regulation))
                {
                    return criteria[regulation];
                }
            }
            return null;
        }

        /// <summary>
        /// The base class returns "Layer Name", and subclasses may override it.
        /// </summary>
        [XmlIgnore]
        virtual public string MaterialSourceName { get => "Layer Name"; }

        /// <summary>
        /// Rebuilds AssessmentCriteria from its list, keeping only calculation types offered by
        /// calcTypesForCriteria. It then moves entries stored under older keys and drops entries
        /// that older file versions need replaced. Finally it creates default criteria for every
        /// missing type and regulation pair. Returns true when a default was added or the PartO
        /// entry was moved.
        /// </summary>
        private bool LoadAssessmentCriteria()
        {
            bool update = false;
            AssessmentCriteria.Clear();
            foreach (var value in SerializableAssessmentCriteriaNew)
            {
                if (calcTypesForCriteria.Contains(value.Key))
                {
                    // ToDictionary throws on a regulation repeated within one entry, and Add
                    // throws on a calculation type that appears twice. Either exception ends in
                    // Load's outer catch.
                    AssessmentCriteria.Add(value.Key,
                    value.Value.ToDictionary<AssessmentRegulationKeyValue, Regulations, AssessmentCriterion>(e => e.Key, e => e.Value));
                }
            }

            // Older files stored the PartO criterion under Ornament. It is moved to
            // PartO, the only regulation kept for PartO below, and the move forces a
            // save.
            if (AssessmentCriteria.ContainsKey(CalculationType.PartO)
                && AssessmentCriteria[CalculationType.PartO].ContainsKey(Regulations.Ornament))
            {
                update = true;
                AssessmentCriteria[CalculationType.PartO][Regulations.PartO] = AssessmentCriteria[CalculationType.PartO][Regulations.Ornament];
                AssessmentCriteria[CalculationType.PartO].Remove(Regulations.Ornament);
            }

            // Copies the DaylightViewBalCon criterion into PointInTime, overwriting any existing
            // PointInTime entry. The source entry stays, and this copy by itself does not set
            // update. The two blocks below do the same for other pairs.
            if (AssessmentCriteria.ContainsKey(CalculationType.AmenityMap)
                && AssessmentCriteria[CalculationType.AmenityMap].ContainsKey(Regulations.DaylightViewBalCon))
            {
                AssessmentCriteria[CalculationType.AmenityMap][Regulations.PointInTime] 
                = AssessmentCriteria[CalculationType.AmenityMap][Regulations.DaylightViewBalCon];
            }

            if (AssessmentCriteria.ContainsKey(CalculationType.OutdoorFrequency)
                && AssessmentCriteria[CalculationType.OutdoorFrequency].ContainsKey(Regulations.DaylightViewBalCon))
            {
                AssessmentCriteria[CalculationType.OutdoorFrequency][Regulations.PointInTime]
                = AssessmentCriteria[CalculationType.OutdoorFrequency][Regulations.DaylightViewBalCon];
            }

            if (AssessmentCriteria.ContainsKey(CalculationType.DaylightFactor)
                && AssessmentCriteria[CalculationType.DaylightFactor].ContainsKey(Regulations.Retned))
            {
                AssessmentCriteria[CalculationType.DaylightFactor][Regulations.PointInTime]
                = AssessmentCriteria[CalculationType.DaylightFactor][Regulations.Retned];
            }


            // For each type except None and each regulation, an existing entry is kept by the
            // continue. An entry removed by a version rule falls through and is replaced by a
            // fresh default.
            foreach (CalculationType calcType in calcTypesForCriteria)
            {
                if (calcType != CalculationType.None)
                {
                    var regulCriteria = new Dictionary<Regulations, AssessmentCriterion>();
                    foreach (Regulations regulation in RegulationsForCriteria)
                    {
                        if (AssessmentCriteria.ContainsKey(calcType)
                            && AssessmentCriteria[calcType].ContainsKey(regulation)
                            && AssessmentCriteria[calcType].Count > 0)
                        {
                            if (Helper.CompareVer(instance.FileVersion, "1.5.0.12") < 0
                                && regulation == Regulations.PointInTime
                                && calcType == CalculationType.SunlightAmenity)
                            {
                                AssessmentCriteria[calcType].Remove(regulation);
                            }
                            else if (Helper.CompareVer(instance.FileVersion, "1.5.0.11") < 0
                                && regulation == Regulations.PointInTime
                                && calcType == CalculationType.OutdoorSunHours)
                            {
                                AssessmentCriteria[calcType].Remove(regulation);
                            }
                            else if (Helper.CompareVer(instance.FileVersion, "1.5.0.0") < 0
                                && (regulation == Regulations.DivaValues || (regulation == Regulations.Standard && calcType == CalculationType.AmenityMap)))
                            {
                                AssessmentCriteria[calcType].Remove(regulation);
                            }

                            else
                                continue;
                        }

                        // Part O has no regular assessment criteria: one criterion, kept under Regulations.PartO
                        if (calcType == CalculationType.PartO && regulation != Regulations.PartO)
                            continue;

                        // The criterion class is found by name: "<CalcType><Regulation>Criterion",
                        // or "PartOCriterion" with no regulation part. Renaming an enum
                        // member or a criterion class silently stops defaults for that pair,
                        // because a null type is skipped.
                        var padding = calcType == CalculationType.PartO ? "" : regulation.ToString();
                        // Example: SunlightAmenity with PointInTime looks up
                        // DrasaVan.BusinessLayer.AssessmentsCriterion.SunlightAmenityPointInTimeCriterion.
                        // A name without an assembly qualifier is searched only in the calling
                        // assembly and mscorlib, so criterion classes must live in this assembly.
                        var type = Type.GetType(string.Format("DrasaVan.BusinessLayer.AssessmentsCriterion.{0}{1}Criterion", calcType, padding));
                        if (type == null)
                        {
                            continue;
                        }
                        // The class found must have a public parameterless constructor and derive
                        // from AssessmentCriterion. Otherwise CreateInstance throws, or criterion
                        // is null and LoadDefaults throws.
                        AssessmentCriterion criterion = Activator.CreateInstance(type) as AssessmentCriterion;
                        criterion.LoadDefaults();
                        regulCriteria.Add(regulation, criterion);
                        update = true;
                    }

                    // Add cannot hit a duplicate here, because every key in regulCriteria was
                    // absent or had just been removed.
                    if (regulCriteria.Count > 0)
                    {
                        if (AssessmentCriteria.ContainsKey(calcType))
                        {
                            foreach (var criterion in regulCriteria)
                            {
                                AssessmentCriteria[calcType].Add(criterion.Key, criterion.Value);
                            }
                        }

                        else
                            AssessmentCriteria[calcType] = regulCriteria;
                    }
                }
            }

            return update;
        }

        /// <summary>
        /// If the weather file is missing, a non-blank path is moved to the config "Climate Files"
        /// folder under its lower-cased file name. A blank path takes the default file there if it
        /// exists. For example, a missing "D:\old\Site.EPW" becomes "&lt;config&gt;\Climate
        /// Files\site.epw". Update is set whenever the original file was missing, even if the new
        /// path is missing too. File.Exists returns false for a null path.
        /// </summary>
        private bool LoadWeatherInfo()
        {
            var update = false;
            if (!File.Exists(WeatherFilePath))
            {
                var path = WeatherFilePath;
                if (!string.IsNullOrWhiteSpace(path))
                {
                    path = Path.GetFileName(path).ToLower();
                    WeatherFilePath = Path.Combine(Helper.GetConfigFolder(), "Climate Files", path);
                }
                else
                {
                    var defaultPath = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "GBR_London.Gatwick.037760_IWEC.epw");
                    if (File.Exists(defaultPath))
                    {
                        WeatherFilePath = defaultPath;
                    }
                }
                update = true;
            }
          
            if (File.Exists(WeatherFilePath))
            {
                WeatherInfo = new EpwImporter().Import(WeatherFilePath);
            }
            return update;
        }

        public bool LoadConvertOptions()
        {
            try
            {
                if (Helper.CompareVer(FileVersion, "1.5.0.9") < 0)
                {
                    RenderingMethod = Settings.Instance.ConfigSection.Calculation.RenderingMethod;
                    IsConvertToGPU = Settings.Instance.ConfigSection.Calculation.ConvertToGPU;
                    IsConvertToRadianceFormat = Settings.Instance.ConfigSection.Raytracing.ConvertToRadFormat;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Used for files older than 1.4.0.3. It copies a fixed subset of fields into a fresh
        /// product-specific instance, so every field not listed, such as AssessmentCriteria or the
        /// render view settings, reverts to its default. The two lists are assigned by reference
        /// and stay shared. On failure it logs and returns a plain default instance.
        /// </summary>
        private ProjectDetails CloneProjectDetails()
        {
            try
            {
                var clone = GetInstance();
                clone.FileVersion = FileVersion;
                clone.TALDETECSettings = TALDETECSettings;
                clone.ApshWeatherData = ApshWeatherData;
                clone.Location = Location;
                clone.WeatherFilePath = WeatherFilePath;
                clone.AmenityIgnoreSunPosBelow = AmenityIgnoreSunPosBelow;
                clone.AmenityMinFactor = AmenityMinFactor;
                clone.AmenityMaxFactor = AmenityMaxFactor;
                clone.AmenityFactorStep = AmenityFactorStep;
                clone.AmenityColorBanding = AmenityColorBanding;
                clone.AmenityColorBandingMin = AmenityColorBandingMin;
                clone.AmenityColorBandingMax = AmenityColorBandingMax;
                clone.RolFactorMin = RolFactorMin;
                clone.RolFactorMax = RolFactorMax;
                clone.RolStep = RolStep;
                clone.ROLColorBanding = ROLColorBanding;
                clone.ROLColorBandingMin = ROLColorBandingMin;
                clone.ROLColorBandingMax = ROLColorBandingMax;
                clone.cubeSize = cubeSize;
                clone.AutoCubeSize = AutoCubeSize;
                clone.UseNestedGrid = UseNestedGrid;
                clone.RenderingGroups = RenderingGroups;
                clone.CurrentDate = CurrentDate;
                clone.SerializableROLPassValues = SerializableROLPassValues;
                clone.ProjectDetailTags = ProjectDetailTags;
                clone.SunpathDateStart = SunpathDateStart;
                clone.SunpathDateEnd = SunpathDateEnd;
                clone.SunpathMinutesInterval = SunpathMinutesInterval;
                clone.DefaultSunpathDates = DefaultSunpathDates;
                return clone;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "UpgradeProjectDetails failed");
                return GetInstance();
            }
        }

        /// <summary>
        /// Recomputed on every access through a new EntityBll. It is empty when the document has no
        /// file path, so Update then skips saving and Load falls back to the config files.
        /// </summary>
        private static string FilePath
        {
            get  {
                var filePath = string.Empty;

                EntityBll entityBll = new EntityBll(true);

                if (!string.IsNullOrWhiteSpace(entityBll.DocumentFilePath))
                {
                    filePath = Path.Combine(entityBll.DocumentJobFolder, "ProjectDetails.xml");
                }

                return filePath;
            }
        }
        private static ProjectDetails instance;

        /// <summary>
        /// The getter loads the settings on first access. The setter replaces the shared instance
        /// without saving it.
        /// </summary>
        public static ProjectDetails Instance
        {
            get
            {
                if (instance == null)
                {
                    Load();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Field initialisers have already run at this point. XmlSerializer builds the object
        /// through this constructor before setting fields, so a file without a ClimateDaylighting
        /// element still leaves a section for Load to initialise.
        /// </summary>
        public ProjectDetails()
        {
            if (ClimateDaylighting == null)
            {
                ClimateDaylighting = new ClimateDaylightingSection();
            }
        }

        /// <summary>
        /// Always written in the base class, and subclasses may override this.
        /// </summary>
        public virtual bool ShouldSerializeClimateDaylighting()
        {
            return true;
        }

        /// <summary>
        /// Resolves the settings file in this order: job folder, then the user config folder, then
        /// the global config folder. A file taken from a config folder marks the instance for
        /// saving back to the job folder and has its tag date reset. A read failure falls back to
        /// product defaults and keeps a versioned copy of the job file.
        /// </summary>
        public static void Load()
        {
            try
            {
                var update = false;
                bool xmlPathChanged = false;
                bool resetTagDate = true;

                // Despite its name, this path ends up pointing at a config file when the job file
                // is missing. File.Exists is false for an empty FilePath too.
                var xmlJobFolderPath = FilePath;
                XmlSerializer x = new XmlSerializer(typeof(ProjectDetails));
                // With the job file missing, the local resetTagDate becomes false but
                // xmlPathChanged becomes true, and it is xmlPathChanged that LoadProjectDetailTags
                // receives as its reset flag. Forcing update means the config-based result is
                // saved into the job folder.
                if (!File.Exists(xmlJobFolderPath))
                {
                    resetTagDate = false;
                    xmlJobFolderPath = Path.Combine(Helper.GetConfigFolder(), "ProjectDetails.xml");
                    if (!File.Exists(xmlJobFolderPath))
                    {
                        xmlJobFolderPath = Path.Combine(Helper.GetConfigGlobalFolder(), "ProjectDetails.xml");
                    }
                    update = xmlPathChanged = true;
                }
                try
                {
                    using (var sr = new StreamReader(xmlJobFolderPath))
                    {
                        instance = (ProjectDetails)x.Deserialize(sr);
                        if (resetTagDate && Helper.CompareVer(instance.FileVersion, "1.5.0.10") < 0)
                        {
                            instance.UseUniformGridPointsForRoom = false;
                        }

                        //Make sure project settings file version is not newer than current plugin FileVersion to prevent errors in reading file steam
                        var currentFileVersion = Helper.GetFileVersion();
                        if (Helper.CompareVer(instance.FileVersion, currentFileVersion) > 0)
                        {
                            var currentVersion = new Version(currentFileVersion);
                            var newVersion = new Version(instance.FileVersion);
                            if (newVersion.Major > currentVersion.Major || newVersion.Minor > currentVersion.Minor)
                            {
                                SaveCopyOfProjectSettings(FilePath); //Save copy of backup project details information on purge
                            }
                        }

                        if (Helper.CompareVer(instance.FileVersion, "1.4.0.3") < 0)
                        {
                            instance = instance.CloneProjectDetails();
                        }

                        if (Helper.CompareVer(instance.FileVersion, "1.5.0.0") < 0)
                        {
                            if (MaterialLibrary.Instance.Library.HasNoElement())
                            {
                                MaterialLibrary.Instance.LoadLibraryFromTemplate();
                            }
                            MaterialLibrary.Update();
                            instance.TALDETECLocationInfo = LocationDetails.CreateTALDETECLocation(instance.Location);
                            update = true;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any read or upgrade failure falls back to product defaults. The versioned
                    // copy is taken from the job-folder FilePath, not from the config path that
                    // was read.
                    instance = GetInstance();
                    //Save copy of backup project details information on purge
                    SaveCopyOfProjectSettings(FilePath);
                }


                // Each call sits left of "||" so it always runs. Written as "update || call", it
                // would be skipped once update was true. The order matters: criteria and tags come
                // before the exclusion-type hook, and weather comes before climate hours.
                update = instance.LoadROLPassValues() || update;
                update = instance.LoadAssessmentCriteria() || update;
                update = instance.LoadProjectDetailTags(x, xmlJobFolderPath, xmlPathChanged) || update;

                instance.InitialiseConversionExclusionTypes();
                update = instance.LoadWeatherInfo() || update;

                instance.ClimateDaylighting.InitializeClimateHours(instance.FileVersion);
                update = instance.ClimateDaylighting.InitializeRegulationOffsets()|| update;

                update = instance.LoadConvertOptions() || update;
                instance.AutoCubeSize = true;
                instance.UseNestedGrid = true;

                // Throws if TALDETECLocationInfo is null; the outer catch then returns defaults.
                if (string.IsNullOrWhiteSpace(instance.TALDETECLocationInfo.Location))
                {
                    instance.TALDETECLocationInfo = LocationDetails.CreateTALDETECLocation("london");
                }

                // Saves only when a step reported a change. Update then writes to the job-folder
                // FilePath.
                if (update)
                {
                    Update();
                }
            }
            catch(Exception ex)
            {
                Helper.Logger.Log("Project Settings Load Error: {0}, \nSource: {1}", ex.Message, ex.Source);
                instance = GetInstance();
            }
        }        

        /// <summary>
        /// Chooses the subclass from the host product reported by Helper.GetProductName. Any other
        /// product, including one needing GHProjectDetails, throws NotImplementedException. When
        /// this is called from a catch block in Load, that exception leaves Load.
        /// </summary>
        public static ProjectDetails GetInstance()
        {
            Helper.Product product = Helper.GetProductName();
            if (product == Helper.Product.Acad)
            {
                return new AcadProjectDetails();
            }
            else if (product == Helper.Product.Revit)
            {
                return new RevitProjectDetails();
            }
            else if (product == Helper.Product.Sketchup || product == Helper.Product.SketchUp21)
            {
                return new SketchupProjectDetails();
            }
            else
            {
                throw new NotImplementedException("ProjectDetails type is not implemented for: " + product.ToString());
            }
        }

        /// <summary>
        /// Writes the shared instance to the job folder, stamping the current plugin version first.
        /// The next Load then skips the version-based upgrades already applied. Errors are logged
        /// and not rethrown.
        /// </summary>
        public static void Update()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(FilePath))
                {
                    return;
                }

                XmlSerializer x = new XmlSerializer(typeof(ProjectDetails));
                instance.FileVersion = Helper.GetFileVersion();
                // File.Create truncates any existing file. The list mirrors are rebuilt from the
                // dictionaries inside this block so the XML reflects the current values.
                using (Stream s = File.Create(FilePath))
                {
                    //Update the serializeable values
                    instance.SerializableROLPassValues = new List<ROLValueEntry>(instance.ROLPassValues.Count);
                    foreach (var value in instance.ROLPassValues)
                    {
                        instance.SerializableROLPassValues.Add(new ROLValueEntry(value.Key, value.Value));
                    }
                    instance.SerializableAssessmentCriteriaNew = new List<AssessmentValueEntry>();
                    foreach (var values in instance.AssessmentCriteria)
                    {
                        var list = new List<AssessmentRegulationKeyValue>();
                        foreach (var value in values.Value)
                        {
                            list.Add(new AssessmentRegulationKeyValue(value.Key, value.Value));
                        }
                        instance.SerializableAssessmentCriteriaNew.Add(new AssessmentValueEntry(values.Key, list));
                    }
                    x.Serialize(s, instance);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Project Settings Update Error: {0}, \nSource: {1}", ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// Deletes the job file, then reloads, so Load falls back to the config files and saves the
        /// result into the job folder. With an empty FilePath, File.Delete throws, the error is
        /// logged and no reload happens.
        /// </summary>
        public static void Reset()
        {
            try
            {
                File.Delete(FilePath);
                Load();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Error occurred when reseting Project Settings", ex);
            }
        }

        private static void SaveCopyOfProjectSettings(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            var fileName = XDocument.Load(filePath).Root
                .Element("FileVersion")?.Value ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                var newName = string.Format("{0}-{1}{2}"
                        , Path.GetFileNameWithoutExtension(filePath), fileName, Path.GetExtension(filePath));
                var newPath = string.Format("{0}\\{1}", Path.GetDirectoryName(filePath), newName);

                File.Copy(filePath, newPath, overwrite: true);
                var message = string.Format("Failed to load Project Settings file version {0}. Default values will be loaded."
                    + "\n\nA copy of this file is saved in the Job Folder as {1}", fileName, newName);
                Helper.Logger.Log(message);
            }
        }
    }
}
