/*
 * Keeps one process-wide Settings object, read from an XML user config file on first use, with a
 * global UserConfig.xml and then built-in defaults as fallbacks. After reading, Load upgrades data
 * written by older file versions and initialises each config section in a fixed order. When it had
 * to fall back or reset anything, it writes the result back through Update. Update stamps the
 * current file version and copies file locations and messages into serializable lists before
 * writing the XML. SettingsEvents is a shared event hub that Event_SettingsUpdated forwards
 * notifications to.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ProtoBuf;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.Notification;


namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    [ProtoContract]
    public sealed class Settings
    {
        #region Static readonly

        /// <summary>
        /// The session wide property change event.
        /// </summary>
        public static Events SettingsEvents = new Events();
   
        #endregion

        #region Instance Fields / Properties

        /// <summary>
        /// A new object, or an XML file without this element, keeps this old value. Load then
        /// treats it as older than every version check and runs all upgrades on it, and Update
        /// later replaces it with the running file version.
        /// </summary>
        [ProtoMember(2)] public string FileVersion = "1.0.7.0";

        [ProtoMember(3)] public ConfigSection ConfigSection;

        [ProtoMember(4)] public MessageSection MessageSection;

        /// <summary>
        /// Not stored, so every loaded or new instance gets a fresh one from the constructor.
        /// </summary>
        [XmlIgnore] public LayerSection LayerSection;

        #endregion

        #region Constructors

        /// <summary>
        /// XmlSerializer also runs this constructor before filling the fields, so sections missing
        /// from the file still exist afterwards. The null checks always pass here because the
        /// fields have no initializers.
        /// </summary>
        private Settings()
        {
            if (ConfigSection == null) ConfigSection = new ConfigSection();
            if (MessageSection == null) MessageSection = new MessageSection();
            LayerSection = new LayerSection();
        }

        #endregion

        #region Static Methods

        public static void Event_SettingsUpdated(object sender, JobArgs args)
        {
            SettingsEvents.OnNotify(sender, args);
        }

        /// <summary>
        /// Tries the user file at FilePath first. Any failure, such as a missing file or unreadable
        /// XML, falls back to the global UserConfig.xml and then to defaults, and marks the config
        /// as reset so it is saved at the end. If both reads fail while an earlier instance exists,
        /// that instance is kept. The finally block runs in every case, so upgrades and section
        /// setup apply to freshly read data and fallback data alike.
        /// </summary>
        public static void Load()
        {
            var hasResetConfig = false;
            try
            {
                var x = new XmlSerializer(typeof(Settings));
                using (var sr = new StreamReader(FilePath))
                {
                    instance = (Settings)x.Deserialize(sr);
                }
            }
            catch (Exception)
            {
                try
                {
                    var globalConfigFile = Path.Combine(Helper.GetConfigGlobalFolder(), "UserConfig.xml");
                    var globalSerializer = new XmlSerializer(typeof(Settings));
                    using (var sr = new StreamReader(globalConfigFile))
                    {
                        instance = (Settings)globalSerializer.Deserialize(sr);
                    }
                }
                catch (Exception)
                {
                }

                if (instance == null) instance = new Settings();
                hasResetConfig = true;
            }
            finally
            {
                try
                {
                        // An invalid calculation type resets the type and the facade values and
                        // forces a save.
                        if (instance.ConfigSection.Calculation.CheckType() == false)
                        {
                            instance.ConfigSection.Calculation.CreateProposedFromLayer = false;
                            instance.ConfigSection.Facade.FixOldValues();
                            instance.ConfigSection.Calculation.ResetType();
                            hasResetConfig = true;
                        }

                        var hasIssue = "1.5.0.14";

                        if (Helper.CompareVer(instance.FileVersion, hasIssue) < 0)
                        {
                            if (Helper.CompareVer(instance.FileVersion, "1.5.0.14") < 0)
                            {
                                instance.ConfigSection.Calculation.ClimateResultAsTextureImage =
                                    instance.ConfigSection.Calculation.ResultAsTextureImage;
                            }

                            if (Helper.CompareVer(instance.FileVersion, "1.5.0.9") < 0)
                            {
                                try
                                {
                                    //mbsband files changed, need to update LegendInfo
                                    var defribbon = new Dictionary<CalculationType, int>
                                {
                                    {CalculationType.DaylightHoursCalculation, 100},
                                    {CalculationType.VerticalSkyComponentCalculation, 100},
                                    {CalculationType.AveragesSunHoursCalculation, 100},
                                    {CalculationType.SunlightAccessCalculation, 100},
                                    {CalculationType.DirectSunHoursCalculation, 100},
                                    {CalculationType.SupplementaryCalculation, 100},
                                    {CalculationType.EnergyUsePerUnitAreaCalculation, 100},
                                    {CalculationType.BlockCoverage, 100},
                                    {CalculationType.CBSRA_LotSize, 100}
                                };
                                    var legendInfos = new List<LegendInfo>();
                                    foreach (var info in instance.ConfigSection.Facade.LegendInfo)
                                    {
                                        var key = info.Key;
                                        // Listed calculation types scale ExPrValue by 100 and all
                                        // others by 1. RatioValue, when present, is always scaled
                                        // by 100.
                                        var multiplier = defribbon.ContainsKey(key) ? defribbon[key] : 1;
                                        var legendColors = new List<LegendColors>();
                                        if (info.Values.HasElement())
                                            foreach (var value in info.Values)
                                            {
                                                var colorsBefore = value;
                                                var ratio = multiplier;
                                                // Mode -1 is treated as 0 before the per-type
                                                // remapping below.
                                                var mode = colorsBefore.Mode == -1 ? 0 : colorsBefore.Mode;
                                                // For EnergyUsePerUnitArea, mode 0 stops are
                                                // dropped, mode 2 becomes 0, and mode 1 keeps its
                                                // unscaled value. A mode 2 stop with ExPrValue 0.5
                                                // becomes mode 0 with 50. A mode -1 stop is dropped
                                                // too, since it reads as 0 by this point.
                                                if (key == CalculationType.EnergyUsePerUnitAreaCalculation)
                                                {
                                                    if (mode == 2)
                                                        mode = 0;
                                                    else if (mode == 0)
                                                        continue;
                                                    if (mode == 1)
                                                        ratio = 1;
                                                }
                                                else if (key == CalculationType.DaylightProbability)
                                                {
                                                    // DaylightProbability modes shift down: 5 becomes 0,
                                                    // and 2, 3 and 4 become 1, 2 and 3. Its values are
                                                    // not scaled because it is not in the multiplier
                                                    // table.
                                                    if (mode == 5)
                                                        mode = 0;
                                                    else if (mode == 2)
                                                        mode = 1;
                                                    else if (mode == 3)
                                                        mode = 2;
                                                    else if (mode == 4)
                                                        mode = 3;
                                                }
                                                var ratioValue = colorsBefore.RatioValue.HasValue
                                                    ? colorsBefore.RatioValue * 100
                                                    : colorsBefore.RatioValue;
                                                var after = new LegendColors(colorsBefore.ExPrColor,
                                                    colorsBefore.ExPrValue * ratio, colorsBefore.RatioColor, ratioValue,
                                                    mode);
                                                legendColors.Add(after);
                                            }

                                        var infoAfter = new LegendInfo(key, legendColors);
                                        legendInfos.Add(infoAfter);
                                    }

                                    var LegendInfoFile = Path.Combine(Helper.GetConfigFolder(), "sellarioBandLegendInfo.uin");
                                    SerializationHelper.ProtoBufHelper.SerializeX(legendInfos, LegendInfoFile);
                                }
                                catch
                                {
                                }

                                if (instance.ConfigSection.Calculation.ProductName == Product.Sketchup)
                                {
                                    instance.ConfigSection.Raytracing.ConvertToRadFormat = true;
                                }
                            }
                        }

                        // ReportSettings must be loaded before the calculation section reads the
                        // current report provider's name just below.
                        ReportSettings.Load();
                        instance.ConfigSection.Color.Initialize();
                        instance.ConfigSection.Calculation.SetFixedValues(ReportSettings.Instance.CurrentReportProvider.Name);
                        instance.ConfigSection.Raytracing.SetFixedValues();
                        instance.ConfigSection.Register.SetFileLocations();
                        instance.MessageSection.SetSerializedField();

                        // Copies the tolerance into a shared static, so later changes to the
                        // setting reach Vector only on the next Load.
                        DataAccessLayer.Framework.Vector.InclinationTol = instance.ConfigSection.Calculation.SurfaceInclinationTol;

                        // Upgrades alone don't save, so the stored FileVersion stays old and the
                        // upgrades run again on the next Load until Update is called.
                        if (hasResetConfig) Update();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Saving stamps the running version, so the next Load skips upgrades meant for older
        /// versions. On each save, file locations are copied into a new list of pairs and messages
        /// into a list, replacing what was there before. Errors are logged, not rethrown.
        /// </summary>
        public static void Update()
        {
            try
            {
                instance.FileVersion = Helper.GetFileVersion();
                var xSer = new XmlSerializer(instance.GetType());
                using (var ms = File.Create(FilePath))
                {
                    instance.ConfigSection.Register.FileLocationsSerialisable =
                        new List<TagKeyValue<string, string>>();
                    foreach (var fl in instance.ConfigSection.Register.FileLocations)
                        instance.ConfigSection.Register.FileLocationsSerialisable.Add(
                            new TagKeyValue<string, string>(fl.Key, fl.Value));
                    instance.MessageSection.DisplayMessages_Serializable = instance.MessageSection.ToList();
                    xSer.Serialize(ms, instance);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Settings Update Error: {0}, \nSource: {1}", ex.Message, ex.Source);
            }
        }

        #endregion

        #region Static Fields / Properties

        /// <summary>
        /// Backing field for Instance. It stays null until Load succeeds or falls back, or until
        /// the setter assigns it.
        /// </summary>
        [ProtoMember(1)] private static Settings instance;

        private static string filePath = "";

        /// <summary>
        /// Resolved from the user config path on first read, and again whenever it is set to blank.
        /// Set it before the first Load to read and write a different file.
        /// </summary>
        public static string FilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(filePath)) filePath = Helper.GetUserConfigPath();
                return filePath;
            }
            set => filePath = value;
        }

        /// <summary>
        /// The first read triggers Load. The setter swaps the object without saving it.
        /// </summary>
        public static Settings Instance
        {
            get
            {
                if (instance == null) Load();
                return instance;
            }
            set => instance = value;
        }

        #endregion
    }
}
