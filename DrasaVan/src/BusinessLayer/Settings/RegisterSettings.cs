/*
 * Stores the tolerances and options for room, window and stair registration in an XML file in the
 * config folder, behind a lazily loaded static instance. Load deserializes the file or creates
 * product-specific defaults, then forces a floor tolerance for one report provider and saves when
 * anything changed. The XmlInclude attributes let the file store and return the AutoCAD or Revit
 * subclass. The ShouldSerialize methods leave three fields out of the XML except for the AutoCAD
 * subclass, so elsewhere those fields return to their initial values on every load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    [XmlInclude(typeof(AcadRegisterSettings))]
    [XmlInclude(typeof(RevitRegisterSettings))]
    public class RegisterSettings
    {
        public string FileVersion = "";
        /// <summary>
        /// Not written to XML unless the object is an AcadRegisterSettings, so elsewhere it reads
        /// back as 0.5.
        /// </summary>
        public double FloorHeightTolerance = 0.5; // m
        public double WindowDetectionTolerance = 1.0; // m

        public string FacadeNamePrefix = "Facade";
        public bool FacadeAutoNaming = true;

        // Selective 3D stair grid registration
        public double StairWorkingPlaneHeight = 0.005; // m, the height at which the plane check is applied
        public double StairGridSpacing = 0.1; // m, the spacing of the calculation grid
        /// <summary>
        /// The entries are split on commas without trimming, so a space after a comma becomes part
        /// of the next name.
        /// </summary>
        public string StairRoomTypes = "Stair Tread,Half Landing"; // Comma separated list of stair room types
        public int ActiveTabIndex;
        public bool AddLabels;
        public bool AutoUnRegisterRoomWindows;
        public bool RetainRoomContours;
        public bool AutoUpdateWindowsFloorName;
        /// <summary>
        /// A blank value makes FilePath fall back to the config-folder default on its next read.
        /// </summary>
        private static string s_filePath = "";
        private static RegisterSettings s_instance = null;

        public static string FilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(s_filePath))
                {
                    s_filePath = Path.Combine(Helper.GetConfigFolder(), "RegisterSettings.xml");
                }
                return s_filePath;
            }
            set
            {
                s_filePath = value;
            }
        }

        public static RegisterSettings Instance
        {
            get
            {
                if (s_instance == null)
                    Load();
                return s_instance;
            }
            set => s_instance = value;
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerializeX to decide whether to write field X; returning false
        /// omits it.
        /// </summary>
        public virtual bool ShouldSerializeRetainRoomContours() => false;

        public virtual bool ShouldSerializeFloorHeightTolerance() => false;

        public virtual bool ShouldSerializeWindowDetectionTolerance() => false;

        public RegisterSettings()
        {

        }

        public static void Load()
        {
            var update = false;
            try
            {
                // The XmlInclude attributes let this base-type serializer read records written for
                // either subclass.
                var s_serializer = new XmlSerializer(typeof(RegisterSettings));
                if (!File.Exists(FilePath))
                {
                    InitializeDefault();
                    update = true;
                }
                else
                {
                    using (var reader = new StreamReader(FilePath))
                    {
                        Instance = (RegisterSettings)s_serializer.Deserialize(reader);
                    }
                }
                try
                {
                    // For the BRADENO report provider, the floor height tolerance is forced to 2.0 m
                    // on every load and saved. Any failure while reading the provider keeps the
                    // loaded value.
                    if (ReportSettings.Instance.CurrentReportProvider.IsSameAs("BRADENO"))
                    {
                        // Saved straight away, so the file keeps 2.0 until the next load applies
                        // the rule again.
                        Instance.FloorHeightTolerance = 2.0;
                        update = true;
                    }
                }
                catch (Exception)
                {

                } // Do nothing, silent fail!
            }
            catch (Exception)
            {
                InitializeDefault();
                update = true;
            }
            if (update)
                Update();
        }

        public static void Update()
        {
            try
            {
                // If no instance exists yet, this throws, and the catch below only prints the
                // message.
                s_instance.FileVersion = Helper.GetFileVersion();
                var s_serializer = new XmlSerializer(typeof(RegisterSettings));
                using (var stream = File.Create(FilePath))
                {
                    s_serializer.Serialize(stream, s_instance);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Load the default values for settings
        /// </summary>
        private static void InitializeDefault()
        {
            var prod = Helper.GetProductName();
            // AutoCAD gets the subclass that writes all fields, Revit gets its own subclass, and
            // any other product gets the base class.
            Instance = prod == Helper.Product.Acad ? new AcadRegisterSettings() : prod == Helper.Product.Revit ? new RevitRegisterSettings() : new RegisterSettings();
        }

        public static bool IsAStairRoomType(string roomType)
        {
            if (string.IsNullOrWhiteSpace(roomType))
            {
                return false;
            }
            try
            {
                // The set is rebuilt from StairRoomTypes on every call and compares names without
                // regard to case, so "stair tread" matches.
                var stairRoomTypes = new HashSet<string>(Instance.StairRoomTypes.Split(','), StringComparer.OrdinalIgnoreCase);
                return stairRoomTypes.Contains(roomType);
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

    public class AcadRegisterSettings : RegisterSettings
    {
        public override bool ShouldSerializeRetainRoomContours() => true;

        public override bool ShouldSerializeFloorHeightTolerance() => true;

        public override bool ShouldSerializeWindowDetectionTolerance() => true;
    }

    public class RevitRegisterSettings : RegisterSettings
    {

    }
}
