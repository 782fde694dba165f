/*
 * Keeps the colour legends for calculation results in one lazily created instance that is saved as
 * XML next to the open document. Load reads that file, or a copy in the config folder when it is
 * missing, and rebuilds two runtime dictionaries from the serialized lists. The gradient
 * dictionary must be built before the legend dictionary, because every legend gets its gradient
 * colours from the entry for the current GradientColorMode. Update copies the dictionaries back
 * into the lists before writing. GradientColorsSource turns a few source colours into evenly
 * spaced legend steps, and InterpolateColor then picks a colour for a value from such steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Settings
{
    [Serializable]
    public sealed class LegendSettings
    {
        /// <summary>
        /// Each default array becomes one GradientColorsSource in LoadDefaults, with its colours
        /// named by index.
        /// </summary>
        public static readonly Color[] defaultTwoColors = { Color.Blue, Color.Yellow };
        public static readonly Color[] defaultThreeColors = { Color.Blue, Color.Red, Color.Yellow };
        public static readonly Color[] defaultRainbowColors = { Color.FromArgb(148, 0, 211), Color.FromArgb(75, 0, 130), Color.FromArgb(0, 0, 255), Color.FromArgb(0, 255, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 127, 0), Color.FromArgb(255, 255, 0) };
        public static readonly Color[] defaultMbsColors = { Color.FromArgb(0, 51, 102), Color.FromArgb(72, 61, 139), Color.FromArgb(153, 50, 204), Color.FromArgb(128, 0, 128), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 69, 0), Color.FromArgb(255, 140, 0), Color.FromArgb(255, 165, 0), Color.FromArgb(218, 165, 32), Color.FromArgb(255, 215, 0), Color.FromArgb(255, 255, 0) };
        /// <summary>
        /// The custom set starts with the same eleven colours as the SELLARIO set.
        /// </summary>
        public static readonly Color[] defaultCustomColors = { Color.FromArgb(0, 51, 102), Color.FromArgb(72, 61, 139), Color.FromArgb(153, 50, 204), Color.FromArgb(128, 0, 128), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 69, 0), Color.FromArgb(255, 140, 0), Color.FromArgb(255, 165, 0), Color.FromArgb(218, 165, 32), Color.FromArgb(255, 215, 0), Color.FromArgb(255, 255, 0) };
        /// <summary>
        /// Update overwrites this with Helper.GetFileVersion() on every save.
        /// </summary>
        public string FileVersion = "1.0.7.0";
        public LegendMode LegendMode = LegendMode.Band;
        public GradientColorMode GradientColorMode = GradientColorMode.SELLARIOColors;
        /// <summary>
        /// Stored as an ARGB integer; Color.FromArgb turns it back into a Color.
        /// </summary>
        public int LegendKeyTextColor = Color.Black.ToArgb();
        public bool ShowRatioWithSteps = true;
        public int BandCalcTypeSelectedIndex;
        public int GradientCalcTypeSelectedIndex;
        public LegendPassFailColors PassFailSourceColors = new LegendPassFailColors();
        /// <summary>
        /// The XML form of GradientSourceColorsByColorMode; it is only up to date right after Load
        /// or Update.
        /// </summary>
        public List<GradientColorsSource> GradientSourceColors = new List<GradientColorsSource>();
        /// <summary>
        /// The XML form of legendsByCalculationType, with the same timing as GradientSourceColors.
        /// </summary>
        public List<CalculationTypeLegend> CalculationTypeLegends = new List<CalculationTypeLegend>();
        /// <summary>
        /// 255 is the largest 8-bit alpha value.
        /// </summary>
        public int ResultImageTransparency = 255;
        public bool ApplyResultImageTransparency;
        [XmlIgnore]
        public Dictionary<GradientColorMode, GradientColorsSource> GradientSourceColorsByColorMode;
        [XmlIgnore]
        private Dictionary<CalculationType, CalculationTypeLegend> legendsByCalculationType;
        /// <summary>
        /// Stays null until Instance is first read or Load runs.
        /// </summary>
        private static LegendSettings instance = null;
        /// <summary>
        /// Gives an empty string when no document path is set; Load then falls back to the
        /// config-folder copy.
        /// </summary>
        public static string FilePath
        {
            get
            {
                string path = string.Empty;
                // A new EntityBll is created each time the property is read.
                var entityBll = new EntityBll(true);
                if (!string.IsNullOrWhiteSpace(entityBll.DocumentFilePath))
                {
                    path = Path.Combine(entityBll.DocumentSettingsFolder, "LegendSettings.xml");
                }
                return path;
            }
        }

        /// <summary>
        /// The first read triggers Load, so reading it may touch the disk and may write a file.
        /// </summary>
        public static LegendSettings Instance
        {
            get
            {
                if (instance == null)
                    Load();
                return instance;
            }
            set => instance = value;
        }

        /// <summary>
        /// Neither dictionary has an initializer, so both checks are true here; XmlSerializer also
        /// uses this constructor, so a deserialized object starts with empty dictionaries until
        /// Load rebuilds them.
        /// </summary>
        public LegendSettings()
        {
            if (legendsByCalculationType == null)
                legendsByCalculationType = new Dictionary<CalculationType, CalculationTypeLegend>();
            if (GradientSourceColorsByColorMode == null)
                GradientSourceColorsByColorMode = new Dictionary<GradientColorMode, GradientColorsSource>();
        }


        public static void Load()
        {
            // When set, the result is saved to FilePath at the end, which copies a config-folder
            // fallback into the document folder.
            var update = false;
            var path = FilePath;
            try
            {
                if (!File.Exists(path))
                {
                    path = Path.Combine(Helper.GetConfigFolder(), "LegendSettings.xml");
                    update = true;
                }
                var ser = new XmlSerializer(typeof(LegendSettings));
                using (var reader = new StreamReader(path))
                {
                    instance = (LegendSettings)ser.Deserialize(reader);
                    // This order matters: CreateDictionaryOfLegends indexes
                    // GradientSourceColorsByColorMode with GradientColorMode, and a missing key
                    // throws, which the catch below turns into a full reset to defaults.
                    instance.CreateDictionaryOfGradientColors();
                    instance.CreateDictionaryOfLegends();

                    // The Ratio legend is replaced when it is absent or has fewer than 11 band
                    // entries; for example, 8 entries trigger a replacement and a save. When
                    // BandLegendColors or its Values is null, the lifted comparison is false and
                    // the stored legend is kept.
                    if (!instance.legendsByCalculationType.ContainsKey(CalculationType.Ratio) ||
                        instance.legendsByCalculationType[CalculationType.Ratio].BandLegendColors?.Values?.Count < 11)
                    {
                        // A null result from GetCalcTypeDefaultLegend throws on the next line,
                        // which also ends in the catch.
                        var legendForRatio = instance.GetCalcTypeDefaultLegend(CalculationType.Ratio);
                        legendForRatio.CreateGradientLegendColors(instance.GradientSourceColorsByColorMode[instance.GradientColorMode]);
                        legendForRatio.CreatePassFailLegendColors(instance.PassFailSourceColors);
                        instance.legendsByCalculationType[CalculationType.Ratio] = legendForRatio;
                        update = true;
                    }
                }
            }
            catch (Exception)
            {
                instance = new LegendSettings();
                instance.LoadDefaults();
                update = true;
            }
            if (update)
                Update();
        }

        public static void Update()
        {
            try
            {
                // Only the lists are serialized, so the dictionaries are copied back into them
                // first.
                instance.CreateSerializableGradientColors();
                instance.CreateSerializableLegends();
                instance.FileVersion = Helper.GetFileVersion();
                // Creates the document settings folder if it does not exist.
                Directory.CreateDirectory(Directory.GetParent(FilePath).FullName);
                var ser = new XmlSerializer(typeof(LegendSettings));
                // File.Create replaces any existing file completely.
                using (var stream = File.Create(FilePath))
                {
                    ser.Serialize(stream, instance);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Legend Settings Update Error: {0}, \nSource: {1}", ex.Message, ex.Source);
            }
        }

        /// <summary>
        /// After the document file is deleted, Load reads the config-folder copy again, or the
        /// defaults if that also fails, and saves the result.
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
                Helper.Logger.Log("Error occurred when reseting Legend Settings", ex);
            }
        }

        /// <summary>
        /// Blends each channel linearly: minColor plus (max - min) × number, truncated toward zero.
        /// Number is capped at 1 but not at 0, and the result always has full alpha. Example: 0.5
        /// from blue (0,0,255) to yellow (255,255,0) gives red 127, green 127 and blue 255 +
        /// (int)(-127.5) = 128.
        /// </summary>
        public static Color GetMidColor(double number, Color minColor, Color maxColor)
        {
            number = Math.Min(number, 1);

            var red = minColor.R + (int)((maxColor.R - minColor.R) * number);
            var green = minColor.G + (int)((maxColor.G - minColor.G) * number);
            var blue = minColor.B + (int)((maxColor.B - minColor.B) * number);
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// For k source colours and n intervals the result has (k-1)(n+1)+1 colours. For example,
        /// two colours with 19 intervals give 21. One source colour gives just that colour, and an
        /// empty list gives an empty result.
        /// </summary>
        public static List<Color> GetGradientColors(int noOfIntervalColors, List<ColorInfo> sourceColors)
        {
            var result = new List<Color>();
            if (sourceColors.Count > 1)
            {
                for (var i = 0; i < sourceColors.Count - 1; i++)
                {
                    var color1 = sourceColors[i].Color;
                    var color2 = sourceColors[i + 1].Color;
                    result.Add(color1);
                    for (var j = 1; j <= noOfIntervalColors; j++)
                    {
                        // The fractions j/(n+1) lie strictly between 0 and 1, so neither end
                        // colour is repeated here.
                        var midColor = GetMidColor(((double)j) / (noOfIntervalColors + 1), color1, color2);
                        result.Add(midColor);
                    }
                }
            }
            if (sourceColors.Count > 0)
            {
                // The last colour is added once at the end, so an end shared by two pairs appears
                // only once.
                result.Add(sourceColors[sourceColors.Count - 1].Color);
            }

            return result;
        }

        /// <summary>
        /// Expects legendResults sorted by ascending Target. It takes the last entry whose Target
        /// is at or below value + Entity.Tolerance. A value below the first target gives black.
        /// </summary>
        public static Color InterpolateColor(List<LegendResult> legendResults, LegendMode legendMode, double value)
        {
            var index = legendResults.FindLastIndex(lr => lr.Target <= value + Entity.Tolerance);
            if (index < 0)
            {
                return Color.Black;
            }
            var legend = legendResults[index];
            var color1 = legend.Color;

            if (legendMode == LegendMode.Gradient)
            {
                if (index == legendResults.Count - 1)
                    return color1;
                var secondLegend = legendResults[index + 1];
                var color2 = secondLegend.Color;
                // The fraction is the value's position between the two targets: with targets 10
                // and 20, the value 15 gives 0.5. A value just inside the tolerance below a target
                // gives a small negative fraction, which GetMidColor does not clamp.
                return GetMidColor((value - legend.Target) / (secondLegend.Target - legend.Target), color1, color2);
            }
            return color1;
        }

        /// <summary>
        /// Works on the static instance rather than this. The first legend for each calculation
        /// type wins and later duplicates are dropped. Gradient and pass/fail colours are not
        /// serialized, so they are rebuilt here for each kept legend.
        /// </summary>
        private void CreateDictionaryOfLegends()
        {
            instance.legendsByCalculationType = new Dictionary<CalculationType, CalculationTypeLegend>();
            if (instance.CalculationTypeLegends.HasElement())
            {
                foreach (var calcTypeLegend in instance.CalculationTypeLegends)
                {
                    if (!instance.legendsByCalculationType.ContainsKey(calcTypeLegend.CalculationType))
                    {
                        calcTypeLegend.CreateGradientLegendColors(GradientSourceColorsByColorMode[instance.GradientColorMode]);
                        calcTypeLegend.CreatePassFailLegendColors(PassFailSourceColors);
                        instance.legendsByCalculationType[calcTypeLegend.CalculationType] = calcTypeLegend;
                    }
                }
            }
        }

        /// <summary>
        /// The list receives the same objects held in the dictionary, not copies, so edits to a
        /// list entry also show up in the dictionary.
        /// </summary>
        public void CreateSerializableLegends()
        {
            instance.CalculationTypeLegends = new List<CalculationTypeLegend>();
            if (instance.legendsByCalculationType.HasElement())
            {
                instance.CalculationTypeLegends = instance.legendsByCalculationType.Values.ToList();
            }
        }

        /// <summary>
        /// The first source for each colour mode wins and later duplicates are dropped.
        /// </summary>
        private void CreateDictionaryOfGradientColors()
        {
            instance.GradientSourceColorsByColorMode = new Dictionary<GradientColorMode, GradientColorsSource>();
            if (instance.GradientSourceColors.HasElement())
            {
                foreach (var gradientColorSource in instance.GradientSourceColors)
                {
                    if (!instance.GradientSourceColorsByColorMode.ContainsKey(gradientColorSource.ColorMode))
                    {
                        instance.GradientSourceColorsByColorMode[gradientColorSource.ColorMode] = gradientColorSource;
                    }
                }
            }
        }

        public void CreateSerializableGradientColors()
        {
            instance.GradientSourceColors = new List<GradientColorsSource>();
            if (instance.GradientSourceColorsByColorMode.HasElement())
            {
                instance.GradientSourceColors = instance.GradientSourceColorsByColorMode.Values.ToList();
            }
        }

        /// <summary>
        /// Builds a results object with a fixed regulation and the unit "meter" and asks it for its
        /// legend. Only an exception with exactly this message becomes null; any other exception
        /// propagates to the caller.
        /// </summary>
        private CalculationTypeLegend GetCalcTypeDefaultLegend(CalculationType calcType)
        {
            CalculationResults calcResult;
            // A calculation type without a results class has no legend.
            try { calcResult = CalculationResults.GetInstance(calcType, Regulations.EnergyPerformance_EMR, "meter"); }
            catch (Exception ex) when (ex.Message == $"Failed to create instance for {calcType}Results") { return null; }
            var calcTypeLegend = calcResult.GetDefaultLegend();
            return calcTypeLegend;
        }

        /// <summary>
        /// Rebuilds every default on the current instance. With the default SELLARIO mode, 11
        /// colours and 1 interval give (11-1)(1+1)+1 = 21 legend steps.
        /// </summary>
        public void LoadDefaults()
        {  // load default gradients
            var entityBll = new EntityBll(true);
            instance.LegendMode = LegendMode.Band;
            instance.GradientColorMode = GradientColorMode.SELLARIOColors;

            // The interval counts give 21 colours for the two-, three- and SELLARIO sets and 6×4+1
            // = 25 for the seven rainbow colours.
            var defaultColorsForTwoRange = new GradientColorsSource(GradientColorMode.TwoColors, 19, defaultTwoColors.ToList());
            var defaultColorsForThreeRange = new GradientColorsSource(GradientColorMode.ThreeColors, 9, defaultThreeColors.ToList());
            var defaultColorsForRainbowRange = new GradientColorsSource(GradientColorMode.RainbowColors, 3, defaultRainbowColors.ToList());
            var defaultColorsForMbsRange = new GradientColorsSource(GradientColorMode.SELLARIOColors, 1, defaultMbsColors.ToList());
            var defaultColorsForCustomRange = new GradientColorsSource(GradientColorMode.CustomColors, 1, defaultCustomColors.ToList());

            GradientSourceColors.Add(defaultColorsForTwoRange);
            GradientSourceColors.Add(defaultColorsForThreeRange);
            GradientSourceColors.Add(defaultColorsForRainbowRange);
            GradientSourceColors.Add(defaultColorsForMbsRange);
            GradientSourceColors.Add(defaultColorsForCustomRange);
            // Must run before the loop below, which looks up the gradient source for
            // GradientColorMode.
            CreateDictionaryOfGradientColors();
            PassFailSourceColors.LoadDefault();

            instance.legendsByCalculationType = new Dictionary<CalculationType, CalculationTypeLegend>();
            // A supported type without a default legend makes the next line throw, and the
            // caller's catch handles it.
            foreach (var calcType in entityBll.SupportedLegendCalcTypes)
            {
                var defaultLegend = GetCalcTypeDefaultLegend(calcType);
                defaultLegend.CreateGradientLegendColors(GradientSourceColorsByColorMode[instance.GradientColorMode]);
                defaultLegend.CreatePassFailLegendColors(PassFailSourceColors);
                instance.legendsByCalculationType[calcType] = defaultLegend;
            }
        }

        /// <summary>
        /// Falls back to a freshly built default that is not cached, so it may be null and lacks
        /// gradient and pass/fail colours.
        /// </summary>
        public CalculationTypeLegend GetCalcTypeLegend(CalculationType calcType)
        {
            if (legendsByCalculationType.ContainsKey(calcType))
            {
                return legendsByCalculationType[calcType];
            }
            return GetCalcTypeDefaultLegend(calcType);
        }

        /// <summary>
        /// Matches by calculation type in the serialized list. After Load, its entries are the same
        /// objects as the dictionary values, so assigning BandLegendColors also changes what
        /// GetCalcTypeLegend returns. A legend that is newly added goes into the list only.
        /// </summary>
        public void SetCalcTypeBandLegendColors(CalculationTypeLegend calcTypeLegend)
        {
            var settingsLegend = CalculationTypeLegends.Where(ct => ct.CalculationType == calcTypeLegend.CalculationType).FirstOrDefault();
            if (settingsLegend == null)
            {
                CalculationTypeLegends.Add(calcTypeLegend);
            }
            else
            {
                settingsLegend.BandLegendColors = calcTypeLegend.BandLegendColors;
            }
        }

        /// <summary>
        /// legendMode is passed by ref because a PassFail request with no pass/fail values is
        /// switched to Band, and the caller learns which mode was actually used. A null dictionary
        /// entry falls through to the default legend.
        /// </summary>
        public LegendInfo GetCalcTypeActiveLegendInfo(CalculationType calcType, ref LegendMode legendMode)
        {
            CalculationTypeLegend legend;
            LegendInfo activeLegend;
            if (legendsByCalculationType.ContainsKey(calcType))
            {
                legend = legendsByCalculationType[calcType];
                if (legend != null)
                {
                    activeLegend = legend.GetActiveLegendColors(legendMode);
                    if (legendMode == LegendMode.PassFail && activeLegend != null && activeLegend.Values.HasNoElement())
                    {
                        legendMode = LegendMode.Band;
                        activeLegend = legend.GetActiveLegendColors(legendMode);
                    }
                    return activeLegend;
                }
            }
            
            legend = GetCalcTypeDefaultLegend(calcType);
            if (legend == null)
                return null;
            // Only gradient colours are built for a default legend, so a PassFail request on this
            // path finds no values and switches to Band.
            legend.CreateGradientLegendColors(GradientSourceColorsByColorMode[GradientColorMode]);

            activeLegend = legend.GetActiveLegendColors(legendMode);
            if (legendMode == LegendMode.PassFail && activeLegend != null && activeLegend.Values.HasNoElement())
            {
                legendMode = LegendMode.Band;
                activeLegend = legend.GetActiveLegendColors(legendMode);
            }

            return activeLegend;
        }
    }


    [Serializable]
    [ProtoBuf.ProtoContract]
    public class CalculationTypeLegend
    {
        [ProtoBuf.ProtoMember(1)]
        public CalculationType CalculationType;
        [ProtoBuf.ProtoMember(2)]
        public LegendMinMaxValues LegendValues;
        [ProtoBuf.ProtoMember(3)]
        public LegendInfo BandLegendColors;
        [XmlIgnore]
        public LegendInfo GradientLegendColors;
        [XmlIgnore]
        public LegendInfo PassFailLegendColors;

        public CalculationTypeLegend()
        {

        }

        /// <summary>
        /// Copies into a new LegendInfo so callers do not change the stored legend. Band colours
        /// hold entries for several modes, and only those whose Mode equals LegendValues.ModeBand
        /// are kept. Gradient mode needs CreateGradientLegendColors to have run first.
        /// </summary>
        public LegendInfo GetActiveLegendColors(LegendMode legendMode)
        {
            var result = new LegendInfo
            {
                Key = CalculationType,
                Values = new List<LegendColors>()
            };
            if (legendMode == LegendMode.Gradient)
            {
                GradientLegendColors.Values.ForEach(lc =>
                {
                    result.Values.Add(lc);
                });
            }
            else if (legendMode == LegendMode.PassFail)
            {
                PassFailLegendColors?.Values.ForEach(lc =>
                {
                    result.Values.Add(lc);
                });
            }
            else if (legendMode == LegendMode.Band)
            {
                BandLegendColors.Values.ForEach(lc =>
                {
                    if (lc.Mode == LegendValues.ModeBand)
                        result.Values.Add(lc);
                });
            }
            return result;
        }

        public void CreateGradientLegendColors(GradientColorsSource colorsSource)
        {
            // Must be called again whenever the colour mode or LegendValues change, because the
            // result is not serialized.
            GradientLegendColors = colorsSource.CreateLegendInfo(CalculationType, LegendValues);
        }

        public void CreatePassFailLegendColors(LegendPassFailColors passFailSourceColors)
        {
            // A new results object is created on each call, using the same fixed regulation and
            // unit as GetCalcTypeDefaultLegend.
            var calcResult = CalculationResults.GetInstance(CalculationType, Regulations.EnergyPerformance_EMR, "meter");
            PassFailLegendColors = calcResult.GetPassFailLegend(passFailSourceColors);
        }
    }

    [Serializable]
    public class GradientColorsSource
    {
        public GradientColorMode ColorMode;
        public int NoOfIntervalColors;
        public List<ColorInfo> ColorInfos;

        public GradientColorsSource()
        {

        }

        /// <summary>
        /// Each colour is named after its index, "0", "1" and so on.
        /// </summary>
        public GradientColorsSource(GradientColorMode colorMode, int noOfIntervalColors, List<Color> colors)
        {
            ColorMode = colorMode;
            NoOfIntervalColors = noOfIntervalColors;
            ColorInfos = new List<ColorInfo>();
            if (colors != null)
            {
                for (var i = 0; i < colors.Count; i++)
                {
                    ColorInfos.Add(new ColorInfo(i.ToString(), colors[i]));
                }
            }
        }

        public GradientColorsSource(GradientColorMode colorMode, int noOfIntervalColors, List<int> argbColors)
        {
            ColorMode = colorMode;
            NoOfIntervalColors = noOfIntervalColors;
            ColorInfos = new List<ColorInfo>();
            if (argbColors != null)
            {
                for (var i = 0; i < argbColors.Count; i++)
                {
                    ColorInfos.Add(new ColorInfo(i.ToString(), argbColors[i]));
                }
            }
        }

        /// <summary>
        /// Spreads the gradient colours evenly over the range chosen by ModeGradient: step = (Max -
        /// Min)/(count - 1), so a range of 0–100 with 21 colours gives targets 0, 5, …, 100. If a
        /// ratio range is present, each step also gets a ratio of i × ratioStep, counted from 0
        /// rather than from the ratio minimum.
        /// </summary>
        public LegendInfo CreateLegendInfo(CalculationType calcType, LegendMinMaxValues legendMinMaxValues)
        {
            var colors = LegendSettings.GetGradientColors(NoOfIntervalColors, ColorInfos);
            // Indexes MinMaxRanges directly, without the clamping that GetMinMaxRange applies.
            var minMaxRange = legendMinMaxValues.MinMaxRanges[legendMinMaxValues.ModeGradient];
            var gradientStep = (minMaxRange.Max - minMaxRange.Min) / (colors.Count - 1);

            var ratioStep = 0.0;
            if (legendMinMaxValues.RatioMinMaxRange != null)
                ratioStep = (legendMinMaxValues.RatioMinMaxRange.Max - legendMinMaxValues.RatioMinMaxRange.Min) / (colors.Count - 1);

            var colorsInfo = new List<LegendColors>();
            for (var i = 0; i < colors.Count; i++)
            {
                var argb = colors[i].ToArgb();
                // A ratio range with zero width gives a zero step and is treated the same as
                // having no ratio.
                if (ratioStep == 0.0)
                    colorsInfo.Add(new LegendColors(argb, minMaxRange.Min + (i * gradientStep)));
                else
                    colorsInfo.Add(new LegendColors(argb, minMaxRange.Min + (i * gradientStep), argb, (i * ratioStep)));
            }
            return new LegendInfo(calcType, colorsInfo);
        }
    }

    [Serializable]
    [ProtoBuf.ProtoContract]
    public class LegendLossGainColors
    {
        [ProtoBuf.ProtoMember(1)]
        public ColorInfo LossColor;
        [ProtoBuf.ProtoMember(2)]
        public ColorInfo GainColor;

        public LegendLossGainColors()
        {
        }

        /// <summary>
        /// The two colours are named "Loss" and "Gain".
        /// </summary>
        public LegendLossGainColors(int lossArgbColor, int gainArgbColor)
        {
            LossColor = new ColorInfo("Loss", lossArgbColor);
            GainColor = new ColorInfo("Gain", gainArgbColor);
        }

        public LegendLossGainColors(Color lossColor, Color gainColor)
        {
            LossColor = new ColorInfo("Loss", lossColor);
            GainColor = new ColorInfo("Gain", gainColor);
        }
    }

    [Serializable]
    [ProtoBuf.ProtoContract]
    public class LegendPassFailColors
    {
        [ProtoBuf.ProtoMember(1)]
        public ColorInfo PassColor;
        [ProtoBuf.ProtoMember(2)]
        public ColorInfo FailColor;
        [ProtoBuf.ProtoMember(3)]
        public ColorInfo NearPassColor;
        [ProtoBuf.ProtoMember(4)]
        public ColorInfo LossColor;
        [ProtoBuf.ProtoMember(5)]
        public ColorInfo GainColor;

        public LegendPassFailColors()
        {
        }

        /// <summary>
        /// Replaces all five colours with fixed defaults and names each one after its role.
        /// </summary>
        public void LoadDefault()
        {
            PassColor = new ColorInfo("Pass", Color.Green);
            FailColor = new ColorInfo("Fail", Color.Red);
            NearPassColor = new ColorInfo("NearPass", Color.Orange);
            LossColor = new ColorInfo("Loss", Color.Magenta);
            GainColor = new ColorInfo("Gain", Color.Cyan);
        }
    }

    [Serializable]
    [ProtoBuf.ProtoContract]
    public class LegendMinMaxValues
    {
        //legend mode 0 = band, 1 = gradient
        [ProtoBuf.ProtoMember(1)]
        public int ModeBand;
        /// <summary>
        /// Both mode fields are indexes into Units and MinMaxRanges.
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public int ModeGradient;

        [ProtoBuf.ProtoMember(3)]
        public List<string> Units;
        [ProtoBuf.ProtoMember(4)]
        public List<LegendRange> MinMaxRanges;
        [ProtoBuf.ProtoMember(5)]
        public LegendRange RatioMinMaxRange;
        [ProtoBuf.ProtoMember(6)]
        public LegendLossGainColors LossGainColors;

        public LegendMinMaxValues()
        {

        }

        /// <summary>
        /// An out-of-range mode is clamped to the nearest valid unit index.
        /// </summary>
        public string GetUnit(LegendMode legendMode)
        {
            var mode = GetMode(legendMode);
            mode = Helper.Clamp(mode, 0, Units.Count - 1);
            return Units[mode];
        }

        public LegendRange GetMinMaxRange(int mode)
        {
            mode = Helper.Clamp(mode, 0, MinMaxRanges.Count - 1);
            return MinMaxRanges[mode];
        }

        /// <summary>
        /// PassFail and Band both use ModeBand.
        /// </summary>
        public int GetMode(LegendMode legendMode) => legendMode == LegendMode.Gradient ? ModeGradient : ModeBand;

        /// <summary>
        /// A mode of -1 leaves both fields unchanged; a PassFail request sets ModeBand.
        /// </summary>
        public void SetMode(LegendMode legendMode, int mode)
        {
            if (mode == -1)
                return;
            if (legendMode == LegendMode.Gradient)
            {
                ModeGradient = mode;
            }
            else
            {
                ModeBand = mode;
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so Units, MinMaxRanges and the range and colour objects are
        /// shared with the original.
        /// </summary>
        public LegendMinMaxValues Clone()
        {
            return (LegendMinMaxValues)this.MemberwiseClone();
        }
    }
}
