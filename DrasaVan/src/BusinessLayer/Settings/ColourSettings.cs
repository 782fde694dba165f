/*
 * Keeps the colours used to show pass, gain, near-pass and loss results, as one shared settings
 * object stored in ColourSettings.xml. Instance loads it on first use. Load reads the file; on any
 * failure it logs, builds defaults and writes them back only when no file exists, so an unreadable
 * file is left on disk. Update stamps FileVersion and writes the shared object out.
 * SolidColoursSection holds the colours and picks one for a result, and SolidColour keeps each
 * colour as an ARGB integer for XML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    public sealed class ColourSettings
    {
        public ColourSettings()
        {
            // Fields start null, so every new object gets an empty section, including one that
            // XmlSerializer makes while loading. Its colours stay null until LoadDefaults or the
            // file fills them.
            if (this.SolidColours == null)
            {
                this.SolidColours = new SolidColoursSection();
            }
        }

        public SolidColoursSection SolidColours;
        private static ColourSettings instance = null;
        /// <summary>
        /// Empty until the FilePath getter first builds the default path in the config folder;
        /// setting it to blank makes the getter build that path again.
        /// </summary>
        static private string filePath = "";
        public string FileVersion = "1.0.7.0";

        static public string FilePath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    filePath = Path.Combine(BridaNex.Helper.GetConfigFolder(), "ColourSettings.xml");
                }
                return filePath;
            }

            set
            {
                filePath = value;
            }
        }

        public static ColourSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    // Load sets instance either from the file or with defaults, so the getter
                    // returns an object even when loading fails.
                    Load();
                }
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        public static void Load()
        {
            bool isDefaultLoading = false;

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ColourSettings));

                using (var s = new StreamReader(FilePath))
                {
                    instance = (ColourSettings)xs.Deserialize(s);
                }

            }
            catch (Exception e)
            {
                BridaNex.Helper.Logger.Log("Colour Settings Load Error: {0}, \nSource: {1}", e.Message, e.Source);
                instance = new ColourSettings();
                instance.LoadDefaults();
                // Defaults are written only when the file is missing; a file that exists but fails
                // to load stays as it is, and the defaults live only in memory.
                isDefaultLoading = !File.Exists(FilePath);
            }

            if (isDefaultLoading)
                Update();
        }

        public void LoadDefaults()
        {
            // Acts on the shared instance, not on this object; Load calls it right after assigning
            // instance, so in that call the two are the same.
            instance.SolidColours.LoadDefaults();
        }

        static public void Update()
        {
            try
            {
                // Needs instance to be set; any failure here, including a null instance or a file
                // error, is logged and not thrown.
                instance.FileVersion = BridaNex.Helper.GetFileVersion();
                XmlSerializer ser = new XmlSerializer(typeof(ColourSettings));

                // File.Create replaces any existing file.
                using (Stream s = File.Create(FilePath))
                {
                    ser.Serialize(s, instance);
                }
            }
            catch (Exception e)
            {
                BridaNex.Helper.Logger.Log("Colour Settings Update Error: {0}, \nSource: {1}", e.Message, e.Source);
            }
        }
    }

    [Serializable]
    public sealed class SolidColoursSection
    {
        public SolidColour PassColour;
        public SolidColour GainColour;
        public SolidColour NearPassColour;
        public SolidColour FailColour;
        public SolidColour FailBand1Colour;
        public SolidColour FailBand2Colour;
        public SolidColour FailBand3Colour;
        public bool ShowFailBand;
        public bool UseLegendBandForLoss;

        public SolidColoursSection()
        {
            
        }

        public void LoadDefaults()
        {
            this.PassColour = new SolidColour("Pass", true, Color.Green);
            this.GainColour = new SolidColour("Gain", true, Color.Cyan);
            this.NearPassColour = new SolidColour("Near Pass", false, Color.Orange);
            this.FailColour = new SolidColour("Fail", false, Color.Red);
            // The loss labels match the ratio bands in GetPassGainFailBandColour; for example, a
            // ratio of 0.75 is a 25% loss and takes band 1.
            this.FailBand1Colour = new SolidColour("Loss (>=20% - <30%)", false, Color.Yellow);
            this.FailBand2Colour = new SolidColour("Loss (>=30% - <40%)", false, Color.Orange);
            this.FailBand3Colour = new SolidColour("Loss (>=40%)", false, Color.Red);
            // UseLegendBandForLoss is not set here and keeps its current value, which is false on
            // a new section.
            this.ShowFailBand = true;
        }

        /// <summary>
        /// Copies every field, giving the clone its own SolidColour objects.
        /// </summary>
        public SolidColoursSection Clone()
        {
            SolidColoursSection clonedData = new SolidColoursSection()
            {
                PassColour = CopyColour(this.PassColour),
                GainColour = CopyColour(this.GainColour),
                NearPassColour = CopyColour(this.NearPassColour),
                FailBand1Colour = CopyColour(this.FailBand1Colour),
                FailBand2Colour = CopyColour(this.FailBand2Colour),
                FailBand3Colour = CopyColour(this.FailBand3Colour),
                ShowFailBand = this.ShowFailBand,
                UseLegendBandForLoss = this.UseLegendBandForLoss,
                FailColour = CopyColour(this.FailColour)
            };
            return clonedData;
        }

        private static SolidColour CopyColour(SolidColour source)
        {
            if (source == null)
            {
                return null;
            }
            // A new object, so editing a clone leaves the source untouched; a null colour stays
            // null.
            return new SolidColour { DisplayName = source.DisplayName, InUse = source.InUse, ArgbColour = source.ArgbColour };
        }

        public SolidColour GetPassFailNearPassColour(bool meetsPassCondition, bool meetsNearPassCondition)
        {
            // Pass is checked first, so when both conditions hold the pass colour wins.
            if (meetsPassCondition)
            {
                return PassColour;
            }
            else if (meetsNearPassCondition)
            {
                return NearPassColour;
            }
            else
            {
                return FailColour;
            }
        }

        /// <summary>
        /// Colours are always read from the global instance, never from this section. On a pass, a
        /// ratio above 1 shows as gain. On a fail, a ratio in (0.7, 0.8] uses band 1, (0.6, 0.7]
        /// uses band 2 and 0.6 or less band 3; a loss under 20% (ratio above 0.8) takes the fail colour.
        /// </summary>
        public SolidColour GetPassGainFailBandColour(double proposedValue, double ratioValue, double passTarget)
        {
            // For example, a proposed value of 1.5 against a target of 2 with a ratio of 0.65
            // gives band 2. A ratio of exactly 1 on a pass gives the pass colour, not gain.
            if (proposedValue >= passTarget)
            {
                if (ratioValue > 1)
                {
                    return ColourSettings.Instance.SolidColours.GainColour;
                }
                else
                {
                    return ColourSettings.Instance.SolidColours.PassColour;
                }
            }
            else
            {
                if (ratioValue > 0.7 && ratioValue <= 0.8)
                {
                    return ColourSettings.Instance.SolidColours.FailBand1Colour;
                }
                else if (ratioValue > 0.6 && ratioValue <= 0.7)
                {
                    return ColourSettings.Instance.SolidColours.FailBand2Colour;
                }
                else if (ratioValue <= 0.6)
                {
                    return ColourSettings.Instance.SolidColours.FailBand3Colour;
                }
                else
                {
                    return ColourSettings.Instance.SolidColours.FailColour;
                }
            }

        }

        public SolidColour GetPassGainOrTransparentColour(double proposedValue, double ratioValue, double passTarget)
        {
            if (proposedValue >= passTarget)
            {
                if (ratioValue > 1)
                {
                    return ColourSettings.Instance.SolidColours.GainColour;
                }
                else
                {
                    return ColourSettings.Instance.SolidColours.PassColour;
                }
            }
            else
            {
                // Every fail returns the same shared Transparent object.
                return SolidColour.Transparent;
            }
        }
    }

    [Serializable]
    public class SolidColour
    {
        public string DisplayName { get; set; }
        public bool InUse { get; set; }
        /// <summary>
        /// The colour is kept as an int so that XmlSerializer can write it; Colour is ignored in
        /// XML and rebuilt from this value.
        /// </summary>
        public int ArgbColour { get; set; }

        [XmlIgnore]
        public Color Colour => Color.FromArgb(ArgbColour);

        public SolidColour()
        {
            
        }

        public SolidColour(string displayName, bool inUse, Color color)
        {
            DisplayName = displayName;
            InUse = inUse;
            ArgbColour = color.ToArgb();
        }

        public static SolidColour Transparent = new SolidColour("Transparent", false, Color.Transparent);
    }
}
