/*
 * Keeps report options in one lazily created instance that is stored as XML in the config folder.
 * The first read of Instance calls Load, which either deserializes the file or, if the file is
 * missing or unreadable, builds defaults with an active "Default" provider and writes them out
 * through Update. Update stamps FileVersion and overwrites the file with the current instance.
 * CurrentReportProvider picks the active provider, adding or reactivating "Default" when none is
 * active, and TagDateFormat depends on that choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    public sealed class ReportSettings
    {
        /// <summary>
        /// An empty or whitespace value means the FilePath getter builds the default path; setting
        /// FilePath before the first Instance read redirects both Load and Update.
        /// </summary>
        private static string s_filePath = "";
        /// <summary>
        /// Stays null until Instance is first read or set; Update reads this field directly, so an
        /// instance must exist before Update is called.
        /// </summary>
        private static ReportSettings s_instance = null;

        /// <summary>
        /// Overwritten with Helper.GetFileVersion on every Update, so any value read from the file
        /// is replaced on the next save.
        /// </summary>
        public string FileVersion = "";
        public string HeaderImagePath = string.Empty;

        public bool CalcRoomSunlights = true;
        public bool ShowPalette = false;
        public string Company = string.Empty;

        public bool CsvReport = false;
        public bool TaldetecExcludeWindowArea;
        public string LastReportSettingsFilePath = string.Empty;

        public int decimalPlaces = 6;
        /// <summary>
        /// Colours are kept as ARGB integers, and Color.FromArgb turns them back into a Color.
        /// </summary>
        public int ExistingColour = Color.DarkGreen.ToArgb();
        public int ProposedColour = Color.Red.ToArgb();
        public bool AddGroupNameToFileName = false;
        public bool MergeFloorNameRows = false;
        public bool IsExportPDF = false;
        public bool IsAutoPreviewUpdate = false;
        public int SortByAttributeOrderIndex = 0;

        //Fonts
        public string HeaderFontName = "Tahoma";
        public string DataFontName = "Calibri";
        public int HeaderFillColorArgb = Color.FromArgb(83, 141, 213).ToArgb();
        public int HeaderFontColorArgb = Color.White.ToArgb();

        //Report Providers
        public List<ReportProvider> ReportProviders;
        public List<ReportColumnVisibility> ColumnsVisibility;

        //properties
        public static string FilePath
        {
            get {
                if (string.IsNullOrWhiteSpace(s_filePath))
                {
                    // The path is cached after the first get, so later gets return the same path
                    // without calling Helper again.
                    s_filePath= Path.Combine(Helper.GetConfigFolder(), "ReportSettings.xml");
                }

                return s_filePath;
            }
            set {
                s_filePath = value;
            } 
        }

        public static ReportSettings Instance
        {
            get {
                if (s_instance == null)
                {
                    // Load assigns the result through the Instance setter, so a non-null value is
                    // normally there by the return below.
                    Load();
                }

                return s_instance;
            }
            set => s_instance = value;
        }

        [XmlIgnore]
        public string TagDateFormat
        {
            get {
                // A provider named "BRADENO" in any case gives dates like "Mar 2024"; every other
                // provider gives "05/03/2024".
                if (CurrentReportProvider.IsSameAs("BRADENO"))
                {
                    return "MMM yyyy";
                }

                return "dd/MM/yyyy";
            } 
        }

        [XmlIgnore]
        public ReportProvider CurrentReportProvider
        {
            get {
                // When several providers are active, the first in list order wins.
                var provider = ReportProviders.Where(r => r.IsActive)?.FirstOrDefault();
                if (provider == null)
                {
                    // This match is exact and case-sensitive, unlike IsSameAs.
                    provider = ReportProviders.Where(r => r.Name == "Default")?.FirstOrDefault();
                    if (provider == null)
                    {

                        // Reading the property can add a provider to the list; the change reaches
                        // disk only when Update runs.
                        AddProvider("Default", true, false);
                        provider = ReportProviders.Where(r => r.Name == "Default")?.FirstOrDefault();
                    }
                    else
                    {
                        provider.IsActive = true;
                    }

                }

                return provider;
            }

            set {
                var provider = value;
                if (ReportProviders.HasElement() && provider != null)
                {
                    // Activation is exclusive: with providers A (active) and B, setting B leaves A
                    // inactive and B active. A name matching nothing leaves all inactive, so the
                    // next get falls back to "Default".
                    ReportProviders.ForEach(r => { r.IsActive = provider.Name.IsSameAs(r.Name); });
                }
                
            } 
        }

        public ReportSettings()
        {
            // Guarantees both lists are non-null for code that reads them right after
            // construction.
            if (ReportProviders == null)
            {
                ReportProviders = new List<ReportProvider>();
            }

            if (ColumnsVisibility == null)
            {
                ColumnsVisibility = new List<ReportColumnVisibility>();
            }
        }


        public static void Load()
        {
            bool save = false;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ReportSettings));
                if (!File.Exists(FilePath))
                {
                    InitializeDefault();
                    save = true;
                }
                else
                {
                    using (StreamReader reader = new StreamReader(FilePath))
                    {
                        // Any read or parse failure goes to the catch, which replaces the settings
                        // with defaults and overwrites the file.
                        Instance = (ReportSettings)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                InitializeDefault();
                save = true;
            }

            // Only newly created defaults are written; a file that loaded cleanly is not
            // rewritten.
            if (save)
            {
                Update();
            }
        }

        /// <summary>
        /// Does not check for duplicate names or deactivate other providers, so adding an active
        /// provider can leave two active.
        /// </summary>
        public void AddProvider(string name, bool isActive, bool isBasedOnSoftwareLicense)
        {
            if (ReportProviders.HasNoElement())
            {
                ReportProviders = new List<ReportProvider>();
            }

            ReportProviders.Add(new ReportProvider{ Name = name, IsActive = isActive, IsBasedOnSoftwareLicense = isBasedOnSoftwareLicense });
        }

        /// <summary>
        /// File.Create truncates an existing file; on failure the message goes only to the console
        /// and the caller is not told.
        /// </summary>
        public static void Update()
        {
            try
            {
                s_instance.FileVersion = Helper.GetFileVersion();
                var serializer = new XmlSerializer(typeof(ReportSettings));
                using (Stream stream = File.Create(FilePath))
                {
                    serializer.Serialize(stream, s_instance);
                }
            }
            catch (Exception er)
            {
                Console.WriteLine(er.Message);
            }
        }

        /// <summary>
        /// Goes through the Instance setter, so the new object replaces any earlier one.
        /// </summary>
        private static void InitializeDefault()
        {
            Instance = new ReportSettings();
            if (Instance.ReportProviders.HasNoElement())
            {
                Instance.AddProvider("Default", true, false);
            }
        }
    }

    [Serializable]
    public class ReportColumnVisibility
    {
        /// <summary>
        /// Each entry lists the columns to hide for one pairing of regulation and calculation type.
        /// </summary>
        public Helper.Regulations Regulations { get; set; }
        public Helper.CalculationType CalculationType { get; set; }
        public List<ColumnInfo> ColumnNamesToHide { get; set; }
    }

    [Serializable]
    public class ReportProvider
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool IsBasedOnSoftwareLicense { get; set; }
        /// <summary>
        /// Compares ordinally and ignores case, so "bradeno" matches "BRADENO".
        /// </summary>
        public bool IsSameAs(string providerName)
        {
            return Name.Equals(providerName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Prefix match with the same ordinal, case-insensitive rule as IsSameAs.
        /// </summary>
        public bool StartsWith(string providerName)
        {
            return Name.StartsWith(providerName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
