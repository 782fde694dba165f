/*
 * Holds the calculation settings kept in the program's settings file, written by both
 * XmlSerializer and protobuf-net, with one subclass for each host application. GetInstance builds
 * the subclass for the host reported by Helper.GetProductName. CheckType tells whether a section
 * matches that host, and ResetType swaps the stored section for a fresh one, carrying the shared
 * fields across through Copy. SetFixedValues goes through a virtual hook that each host subclass
 * overrides to force its own values. The licence address lookups read Settings.Instance rather
 * than the object they are called on; when the stored address is blank they write a default, save
 * the settings, and split the address at ':' into host and port.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// The protobuf include tags 134 to 137 and the member numbers below are written into stored
    /// settings. Changing or reusing any of them breaks reading existing files.
    /// </summary>
    [XmlInclude(typeof(AcadCalculationSection))]
    [XmlInclude(typeof(RevitCalculationSection))]
    [XmlInclude(typeof(SketchupCalculationSection))]
    [XmlInclude(typeof(GHCalculationSection))]
    [ProtoInclude(134, typeof(AcadCalculationSection))]
    [ProtoInclude(135, typeof(RevitCalculationSection))]
    [ProtoInclude(136, typeof(SketchupCalculationSection))]
    [ProtoInclude(137, typeof(GHCalculationSection))]
    [Serializable]
    [ProtoContract]
    public class CalculationSection
    {
        [ProtoMember(1)] public Helper.RenderingMethod RenderingMethod;
        [ProtoMember(3)] public Helper.ServiceNode ServiceNode;

        /// <summary>
        /// IsRequired makes protobuf write the value even when it is false. Without it, a false
        /// value would be left out and read back as the field initializer's default, true for
        /// several fields here.
        /// </summary>
        [ProtoMember(19, IsRequired = true)] public bool DisplayFacadeResultTexts;

        [ProtoMember(24)] public Helper.ADFCalculationMethod ADFCalcMethod;
        [ProtoMember(25, IsRequired = true)] public bool CreateProposedFromLayer;
        /// <summary>
        /// Not IsRequired, but the field starts as false, so leaving a false value out still reads
        /// back as false.
        /// </summary>
        [ProtoMember(28)] public bool DisplayRoomResultTexts; //Room Results

        /// <summary>
        /// The member number, not the field's position in the source, decides the wire format, so
        /// member 53 here is as valid as any other.
        /// </summary>
        [ProtoMember(53)] public bool ExportReport;
        [ProtoMember(37, IsRequired = true)] public bool HighPlotContour;
        [ProtoMember(38, IsRequired = true)] public bool AlwaysOnTop;

        [ProtoMember(44, IsRequired = true)] public bool CreateModelPlanviewImage;

        /// <summary>
        /// The Acad override of GetLicenseServerAddress branches on this flag. The Revit and
        /// Sketchup sections set it to true in SetFixedValuesForApp and ignore it when picking an
        /// address.
        /// </summary>
        [ProtoMember(47)] public bool UseSoftwareLicense;
        /// <summary>
        /// Written only when ShouldSerializeDongleServerAddress returns true, which only
        /// AcadCalculationSection does.
        /// </summary>
        [ProtoMember(48)] public string DongleServerAddress { get; set; }

        [ProtoMember(50)] public bool ConvertToGPU;
        /// <summary>
        /// protobuf-net recognises the ShouldSerialize-plus-member-name pattern and calls this
        /// method before writing DongleServerAddress.
        /// </summary>
        public virtual bool ShouldSerializeDongleServerAddress()
        {
            return false;
        }
        /// <summary>
        /// The base returns the type's default value. CheckType only compares ProductName when the
        /// object is a subclass, so this default never decides a match.
        /// </summary>
        public virtual Helper.Product ProductName => new Helper.Product();
         
        #region Properties

        [ProtoMember(4)] public string ImageFormat = "Png";
        [ProtoMember(6)] public string WorkingDirectory = string.Empty;
        [ProtoMember(7)] public int DiagramWidth = 800;
        [ProtoMember(8)] public int DiagramHeight = 640;
        [ProtoMember(9)] public int ROLWidth = 180;
        [ProtoMember(10)] public int ROLHeight = 640;
        /// <summary>
        /// Acad forces this back to true, and Revit and Sketchup force it to false, whenever
        /// SetFixedValues runs.
        /// </summary>
        [ProtoMember(14, IsRequired = true)] public bool RenderBackface = true;
        [ProtoMember(15, IsRequired = true)] public bool AutomaticUpdateChecking = true;
        [ProtoMember(16, IsRequired = true)] public bool AutomaticUpdateSolids = true;
        [ProtoMember(17, IsRequired = true)] public bool AutomaticUpdateLabels = true;
        [ProtoMember(18)] public string LastTaskSettingsFilePath = string.Empty;



        [ProtoMember(20, IsRequired = true)] public bool ExportColourbandingResults = true;
        [ProtoMember(21, IsRequired = true)] public bool CreateImage = true;

        [ProtoMember(23)] public string ScriptsSharedFolder = string.Empty;

        [ProtoMember(26)] public double SkyDegreeStep = 5;
        [ProtoMember(27, IsRequired = true)] public bool ShadingForRaycasting = true;

        /// <summary>
        /// IsRequired matters for an int as well: without it a precision of 0 would be left out and
        /// read back as 2.
        /// </summary>
        [ProtoMember(36, IsRequired = true)] public int RoundingPrecision = 2;

        [ProtoMember(39)] public string FeatureListFormsAdded = string.Empty;
        /// <summary>
        /// An empty or blank value makes GetLicenseServerAddress(string) write the host's default
        /// here and save it. Copy does not carry this field.
        /// </summary>
        [ProtoMember(40)] public string LicenseServerAddress = "";
        [ProtoMember(41, IsRequired = true)] public bool CreateAPSHImage = true;

        [ProtoMember(42)] public Helper.AssetsFormat AssetsTrianglesFormat = Helper.AssetsFormat.rad;

        /// <summary>
        /// Above this triangle count, nested grids are used.
        /// </summary>
        [ProtoMember(43)] public int TriangleLimitToUseNestedGrid = 20000000; //20,000,000;

        /// <summary>
        /// IsRequired makes sure the filter value is always written, even when it equals the enum's
        /// default value.
        /// </summary>
        [ProtoMember(45, IsRequired = true)] public Helper.FilterMode Filter = Helper.FilterMode.All;

        /// <summary>
        /// Only the Sketchup section replaces this tolerance in SetFixedValuesForApp.
        /// </summary>
        [ProtoMember(46)] public double SurfaceInclinationTol = 0.000001;

        [ProtoMember(49, IsRequired = true)] public bool IgnoreSecondaryGlazing = true;

        /// <summary>
        /// Per the existing note, this value excludes soft landscaping and water.
        /// </summary>
        [ProtoMember(51)] public int EntityTypeToIgnore = -7; //ignore soft landscaping and Water

        [ProtoMember(52, IsRequired = true)] public bool ResultAsTextureImage = true;
        [ProtoMember(54, IsRequired = true)] public bool ClimateResultAsTextureImage = true;

        #endregion Properties
        /// <summary>
        /// Internal so that sections are created through GetInstance, which chooses the subclass
        /// for the current host.
        /// </summary>
        internal CalculationSection()
        {

        }
        /// <summary>
        /// True when the class name starts with the current product name, ignoring case, or when a
        /// subclass's ProductName equals the current product. Example: "AcadCalculationSection"
        /// matches Acad.
        /// </summary>
        public bool CheckType()
        {
            // The name test works only for classes named with the product's text as a prefix. A
            // class whose name begins differently matches only through the ProductName comparison
            // in the second clause.
            return GetType().Name.ToLower().StartsWith(Helper.GetProductName().ToString().ToLower())
                || (GetType() != typeof(CalculationSection) && ProductName == Helper.GetProductName());
        }
        /// <summary>
        /// Replaces the stored section with the correct subclass and copies the shared fields
        /// across. Fields that Copy does not list, such as licensing and export options, return to
        /// their defaults.
        /// </summary>
        public void ResetType()
        {
            var newSection = GetInstance();
            newSection.Copy(Settings.Instance.ConfigSection.Calculation);
            Settings.Instance.ConfigSection.Calculation = newSection;
        }
        public void SetFixedValues(string currentReportProvider)
        {
            // The base hook does nothing, so a plain CalculationSection keeps every value it
            // already has.
            SetFixedValuesForApp(currentReportProvider);
        }

        protected virtual void SetFixedValuesForApp(string currentReportProvider)
        {
        }
        /// <summary>
        /// Only the fields assigned here survive ResetType. Any field added later must be listed
        /// here too, or it resets to its default.
        /// </summary>
        private void Copy(CalculationSection calcCopy)
        {
            RenderingMethod = calcCopy.RenderingMethod;
            ServiceNode = calcCopy.ServiceNode;
            ImageFormat = calcCopy.ImageFormat;
            WorkingDirectory = calcCopy.WorkingDirectory;
            DiagramWidth = calcCopy.DiagramWidth;
            DiagramHeight = calcCopy.DiagramHeight;
            ROLWidth = calcCopy.ROLWidth;
            ROLHeight = calcCopy.ROLHeight;
            RenderBackface = calcCopy.RenderBackface;
            AutomaticUpdateChecking = calcCopy.AutomaticUpdateChecking;
            AutomaticUpdateSolids = calcCopy.AutomaticUpdateSolids;
            AutomaticUpdateLabels = calcCopy.AutomaticUpdateLabels;
            LastTaskSettingsFilePath = calcCopy.LastTaskSettingsFilePath;
            DisplayFacadeResultTexts = calcCopy.DisplayFacadeResultTexts;
            CreateImage = calcCopy.CreateImage;
            CreateAPSHImage = calcCopy.CreateAPSHImage;
            ScriptsSharedFolder = calcCopy.ScriptsSharedFolder;
            ADFCalcMethod = calcCopy.ADFCalcMethod;
            CreateProposedFromLayer = calcCopy.CreateProposedFromLayer;
            SkyDegreeStep = calcCopy.SkyDegreeStep;
            ShadingForRaycasting = calcCopy.ShadingForRaycasting;
            DisplayRoomResultTexts = calcCopy.DisplayRoomResultTexts;
            RoundingPrecision = calcCopy.RoundingPrecision;
            HighPlotContour = calcCopy.HighPlotContour;
            AlwaysOnTop = calcCopy.AlwaysOnTop;
        }
        [XmlIgnore]
        public virtual HashSet<BridaNex.Helper.CalculationType> SupportedLegendCalcTypes => new HashSet<BridaNex.Helper.CalculationType>();
        #region LicensingServersAddress
        public virtual List<string> GetLicenseServerAddress()
        {
            // The base returns null rather than an empty list, so callers have to allow for null.
            return null;
        }
        /// <summary>
        /// An empty setting is first replaced with the default and saved. The setting is read from
        /// the global Settings instance, not from this object. The result is [host, port]. A value
        /// without ':' yields the same text twice.
        /// </summary>
        protected List<string> GetLicenseServerAddress(string defaultServerAddress)
        {
            List<string> licenseServerAddress = new List<string>();
            // Blank includes whitespace only. The settings are saved only when the default is
            // actually written.
            if (string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Calculation.LicenseServerAddress))
            {
                Settings.Instance.ConfigSection.Calculation.LicenseServerAddress = defaultServerAddress;
                Settings.Update();
            }
            // This check repeats the first one in case the default given was itself blank, which
            // would return an empty list.
            if (!string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Calculation.LicenseServerAddress))
            {
                // First and Last of the split text give host and port. Example: "srv:443" gives
                // ["srv", "443"], and "a:b:c" gives ["a", "c"], so any middle part is dropped.
                licenseServerAddress.Add(Settings.Instance.ConfigSection.Calculation.LicenseServerAddress.Split(':').First());
                licenseServerAddress.Add(Settings.Instance.ConfigSection.Calculation.LicenseServerAddress.Split(':').Last());
            }
            return licenseServerAddress;
        }
        #endregion
        #region Instantiate
        public static CalculationSection GetInstance()
        {
            // The product is read once, and the checks below compare against that value in order.
            var prod = Helper.GetProductName();
            if (prod == Helper.Product.Acad)
            {
                return new AcadCalculationSection();
            }

            if (prod == Helper.Product.Grasshopper)
            {
                return new GHCalculationSection();
            }

            if (prod == Helper.Product.Revit)
            {
                return new RevitCalculationSection();
            }

            if (prod == Helper.Product.Sketchup)
            {
                return new SketchupCalculationSection();
            }

            // Any unsupported host stops here rather than falling back to a base section.
            throw new NotImplementedException("CalculationSection type is not implemented for: " + prod.ToString());
        }

        #endregion

    }
    [Serializable]
    [ProtoContract]
    public class AcadCalculationSection : CalculationSection
    {
        public override Helper.Product ProductName => Helper.Product.Acad;

        /// <summary>
        /// Of the sections in this file, only this one returns true, so only Acad settings keep
        /// DongleServerAddress in protobuf output.
        /// </summary>
        public override bool ShouldSerializeDongleServerAddress()
        {
            return true;
        }

        protected override void SetFixedValuesForApp(string currentReportProvider)
        {
            // These assignments run on every SetFixedValues call and overwrite whatever the user
            // stored for these fields.
            RenderBackface = true;
            AssetsTrianglesFormat = Helper.AssetsFormat.rad;
            EntityTypeToIgnore = -7; //ignore soft landscaping and Water
            // When the provider is "BRADENO", the user's raycasting shading choice is left unchanged.
            if (!currentReportProvider.Equals("BRADENO", StringComparison.OrdinalIgnoreCase))
                ShadingForRaycasting = true;
        }
        /// <summary>
        /// Of the lists in this file, only this one includes Insolation and Ground.
        /// </summary>
        [XmlIgnore]
        public override HashSet<BridaNex.Helper.CalculationType> SupportedLegendCalcTypes => new HashSet<BridaNex.Helper.CalculationType>()
            {
                BridaNex.Helper.CalculationType.Insolation,
                BridaNex.Helper.CalculationType.Daylight,
                BridaNex.Helper.CalculationType.WindSpeed,
                BridaNex.Helper.CalculationType.WindAcceleration,
                BridaNex.Helper.CalculationType.SolarGlare,
                BridaNex.Helper.CalculationType.SolarGlareHours,
                BridaNex.Helper.CalculationType.Ventilation,
                BridaNex.Helper.CalculationType.NaturalVentilation,
                BridaNex.Helper.CalculationType.ADFVisualisation,
                BridaNex.Helper.CalculationType.ADFAutomatedGlazing,
                BridaNex.Helper.CalculationType.ADFDesignIterations,
                BridaNex.Helper.CalculationType.PDFAutomatedGlazing,
                BridaNex.Helper.CalculationType.EnergyBalance,
                BridaNex.Helper.CalculationType.Allergens,
                BridaNex.Helper.CalculationType.WDSCProposedObstructions,
                BridaNex.Helper.CalculationType.APSH,
                BridaNex.Helper.CalculationType.Ground
            };
        public override List<string> GetLicenseServerAddress()
        {
            // A software license goes to the licensing server. Otherwise the dongle server address
            // is used, each with its own default port.
            if(UseSoftwareLicense)
            {
                return GetLicenseServerAddress("licensing.example:443");
            }
            return GetDongleServerAddress("licensing.example:80");
        }
        /// <summary>
        /// This works like GetLicenseServerAddress(string) but for DongleServerAddress. It also
        /// reads and writes the section held in Settings.Instance, not this object, and saves the
        /// settings only when it fills in the default.
        /// </summary>
        private List<string> GetDongleServerAddress(string defaultServerAddress)
        {
            List<string> dongleServerAddress = new List<string>();
            if (string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Calculation.DongleServerAddress))
            {
                Settings.Instance.ConfigSection.Calculation.DongleServerAddress = defaultServerAddress;
                Settings.Update();
            }
            if (!string.IsNullOrWhiteSpace(Settings.Instance.ConfigSection.Calculation.DongleServerAddress))
            {
                // Example: "srv:80" becomes ["srv", "80"], and a value with no ':' gives the same
                // text twice.
                dongleServerAddress.Add(Settings.Instance.ConfigSection.Calculation.DongleServerAddress.Split(':').First());
                dongleServerAddress.Add(Settings.Instance.ConfigSection.Calculation.DongleServerAddress.Split(':').Last());
            }
            return dongleServerAddress;
        }
    }
    [Serializable]
    [ProtoContract]
    public class RevitCalculationSection : CalculationSection
    {
        /// <summary>
        /// Member numbers in a derived protobuf contract have their own numbering, carried under
        /// the include tag, so 1 here does not clash with RenderingMethod in the base.
        /// </summary>
        [ProtoMember(1)] public bool ResultInDuplicateView;

        public override Helper.Product ProductName => Helper.Product.Revit;

        protected override void SetFixedValuesForApp(string currentReportProvider)
        {
            // Every value set here replaces the stored one each time SetFixedValues runs for
            // Revit.
            HighPlotContour = false;
            RenderBackface = false;
            AssetsTrianglesFormat = Helper.AssetsFormat.rad;
            // A very large limit means nested grids are effectively never used, which is slow
            // here.
            TriangleLimitToUseNestedGrid = 1000000000; //something really big to avoid nested grids since that is very slow                                                           
            // Setting this to true matches the override below, which uses the software licence
            // address no matter what this flag holds.
            UseSoftwareLicense = true;
            EntityTypeToIgnore = -4;
            // Filter is forced to All, so a stored filter choice does not last for this host.
            Filter = Helper.FilterMode.All;
        }
        [XmlIgnore]
        public override HashSet<BridaNex.Helper.CalculationType> SupportedLegendCalcTypes => new HashSet<BridaNex.Helper.CalculationType>()
            {
                BridaNex.Helper.CalculationType.WindSpeed,
                BridaNex.Helper.CalculationType.WindAcceleration,
                BridaNex.Helper.CalculationType.Daylight,
                BridaNex.Helper.CalculationType.SolarGlare,
                BridaNex.Helper.CalculationType.SolarGlareHours,
                BridaNex.Helper.CalculationType.Ventilation,
                BridaNex.Helper.CalculationType.NaturalVentilation,
                BridaNex.Helper.CalculationType.ADFVisualisation,
                BridaNex.Helper.CalculationType.ADFAutomatedGlazing,
                BridaNex.Helper.CalculationType.ADFDesignIterations,
                BridaNex.Helper.CalculationType.PDFAutomatedGlazing,
                BridaNex.Helper.CalculationType.EnergyBalance,
                BridaNex.Helper.CalculationType.Allergens,
                BridaNex.Helper.CalculationType.WDSCProposedObstructions,
                BridaNex.Helper.CalculationType.APSH
            };
        public override List<string> GetLicenseServerAddress()
        {
            // Revit has no dongle path and always uses the licensing-server address.
            return GetLicenseServerAddress("licensing.example:443");
        }
    }
    [Serializable]
    [ProtoContract]
    public class SketchupCalculationSection : CalculationSection
    {
        /// <summary>
        /// These numbers are local to the Sketchup contract, in the same way as the Revit section's
        /// member 1.
        /// </summary>
        [ProtoMember(1)] public double TextOffset = 0.2;
        [ProtoMember(2)] public double TextHeight = 0.2;
        /// <summary>
        /// IsRequired makes a false value get written, as for the base section's flags.
        /// </summary>
        [ProtoMember(3, IsRequired = true)] public bool AutoExportDAE;//Use DAE file on the current operation

        public override Helper.Product ProductName => Helper.Product.Sketchup;

        protected override void SetFixedValuesForApp(string currentReportProvider)
        {
            // Like Revit, Sketchup always uses the software licence path, so this value is set to
            // match.
            UseSoftwareLicense = true;
            RenderBackface = false;
            AssetsTrianglesFormat = Helper.AssetsFormat.rad;
            HighPlotContour = false;
            // The tolerance becomes the sine of 1.5 degrees, about 0.026.
            SurfaceInclinationTol = Math.Sin(Helper.ToRadian(1.5));
            // Filter and EntityTypeToIgnore are forced to fixed values here, so values stored for
            // this host are replaced on each call.
            Filter = Helper.FilterMode.All;
            EntityTypeToIgnore = -7;
        }
        [XmlIgnore]
        public override HashSet<BridaNex.Helper.CalculationType> SupportedLegendCalcTypes => new HashSet<BridaNex.Helper.CalculationType>()
        {
               BridaNex.Helper.CalculationType.WindSpeed,
                BridaNex.Helper.CalculationType.WindAcceleration,
                BridaNex.Helper.CalculationType.Daylight,
                BridaNex.Helper.CalculationType.SolarGlare,
                BridaNex.Helper.CalculationType.DViewCrop,
                BridaNex.Helper.CalculationType.SolarGlareHours,
                BridaNex.Helper.CalculationType.Ventilation,
                BridaNex.Helper.CalculationType.NaturalVentilation,
                BridaNex.Helper.CalculationType.ADFAutomatedGlazing,
                BridaNex.Helper.CalculationType.ADFDesignIterations,
                BridaNex.Helper.CalculationType.APSH
            };
        public override List<string> GetLicenseServerAddress()
        {
            // This is the same default and the same Settings-based lookup as in the Revit section.
            return GetLicenseServerAddress("licensing.example:443");
        }
    }
}
