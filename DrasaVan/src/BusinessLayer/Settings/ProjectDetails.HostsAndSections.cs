/*
 * Host-specific ProjectDetails subclasses override serialization switches, default lists and
 * loading hooks of their base class. The remaining types are plain data records, and most of them
 * carry protobuf-net tags. ClimateDaylightingSection keeps climate and daylight options. Its
 * ClimateHours list is read by the position of a Regulations value, and its per-regulation offsets
 * are filled with defaults the first time a missing one is read. LegendInfo turns its stored
 * LegendColors into LegendColor entries or LegendResult rows, renames the three entries of a
 * pass/fail legend, and draws legend images to PNG files through ImageHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.DataAccessLayer;
using DrasaVan.Notification;
using ProtoBuf;

namespace DrasaVan.BusinessLayer.Settings
{
    /// <summary>
    /// Opts this host in to writing SerializableROLPassValues and ProjectDetailTags. XmlSerializer
    /// calls a public ShouldSerializeX method to decide whether member X is written, so returning
    /// true keeps both in the saved XML.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class AcadProjectDetails : ProjectDetails
    {
        public override bool ShouldSerializeSerializableROLPassValues()
        {
            return true;
        }

        public override bool ShouldSerializeProjectDetailTags()
        {
            return true;
        }
    }

    /// <summary>
    /// Besides the pass values and tags, this host also writes ConversionExclusionTypes and seeds
    /// that list with default category names.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class RevitProjectDetails : ProjectDetails
    {
        #region Constructors

        public override bool ShouldSerializeSerializableROLPassValues()
        {
            return true;
        }


        public override bool ShouldSerializeProjectDetailTags()
        {
            return true;
        }

        public override bool ShouldSerializeConversionExclusionTypes()
        {
            return true;
        }

        /// <summary>
        /// Turns AmenityColorBanding on at every call. It replaces ConversionExclusionTypes only
        /// when that list has no elements, so a list already loaded from a project file is kept as
        /// it is.
        /// </summary>
        protected override void InitialiseConversionExclusionTypes()
        {
            AmenityColorBanding = true;
            if (ConversionExclusionTypes.HasNoElement())
                ConversionExclusionTypes = new List<string>
                    {
                        "PLUMBING FIXTURES", "FURNITURE", "FURNITURE SYSTEMS", "MECHANICAL EQUIPMENT",
                        "ELECTRICAL EQUIPMENT", "Specialty Equipment", "PIPES", "PIPE SEGMENTS", "HVAC ZONES", "SHEETS",
                        "LINES", "PARKING", "LIGHTING FIXTURES", "LIGHTING DEVICES", "CASEWORK", "DETAIL ITEMS"
                    };
        }

        public override string MaterialSourceName => "Revit Material Name";

        #endregion
    }

    /// <summary>
    /// Writes ClimateDaylighting, turns off the loading of ROL pass values and project detail tags,
    /// and carries one host-only protobuf field.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class SketchupProjectDetails : ProjectDetails
    {
        #region Constructors

        public override bool ShouldSerializeClimateDaylighting()
        {
            return true;
        }

        /// <summary>
        /// Returns false without reading anything, so no ROL pass values are loaded for this host.
        /// </summary>
        public override bool LoadROLPassValues()
        {
            return false;
        }

        /// <summary>
        /// A new list is built on every read, so a caller that adds to or removes from it cannot
        /// change what the next read returns.
        /// </summary>
        protected override List<CalculationType> calcTypesForCriteria => new List<CalculationType>
            {
                CalculationType.AveragesSunHoursCalculation, CalculationType.DirectSunHoursCalculation,
                CalculationType.SupplementaryCalculation, CalculationType.SunlightHoursCalculation,
                CalculationType.DaylightHoursCalculation, CalculationType.EnergyUseCalculation,
                CalculationType.SunlightAccessCalculation, CalculationType.EnergyUsePerUnitAreaCalculation,
                CalculationType.GlareDisabilityCalculation, CalculationType.DaylightProbability, CalculationType.SDA3
            };

        /// <summary>
        /// Ignores the serializer, folder path and reset flag and returns false, so project detail
        /// tags are never loaded for this host.
        /// </summary>
        protected override bool LoadProjectDetailTags(XmlSerializer x, string xmlJobFolderPath, bool resetTagDate)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// IsRequired makes protobuf-net write the flag even when it is false, the default value it
        /// would otherwise leave out.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public bool AutoExportDAE;
    }

    /// <summary>
    /// Unlike the other hosts it keeps ClimateDaylighting out of the XML, and it limits criteria to
    /// three sun-hour calculation types.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class GHProjectDetails : ProjectDetails
    {
        #region Constructors

        public override bool ShouldSerializeClimateDaylighting()
        {
            return false;
        }

        public override bool LoadROLPassValues()
        {
            return false;
        }

        protected override List<CalculationType> calcTypesForCriteria => new List<CalculationType>
        {
            CalculationType.AveragesSunHoursCalculation, CalculationType.DirectSunHoursCalculation,
            CalculationType.SupplementaryCalculation
        };

        protected override bool LoadProjectDetailTags(XmlSerializer x, string xmlJobFolderPath, bool resetTagDate)
        {
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Holds the climate and daylight options of a project. The field initializers supply every
    /// value that is absent from the stored data, because both serializers create the object
    /// through its parameterless constructor before filling fields.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public sealed class ClimateDaylightingSection
    {
        #region Instance Fields / Properties

        [ProtoMember(1)] public int TregenzaSkySubDivision = 2;

        [ProtoMember(2)] public Regulations Regulation = Regulations.LEED;

        /// <summary>
        /// This is a positional list: entry n belongs to the n-th value of the Regulations enum, so
        /// entries must not be reordered or removed. See GetClimateHour.
        /// </summary>
        [ProtoMember(3)] public List<ClimateHour> ClimateHours = new List<ClimateHour>();

        [ProtoMember(4)] public DateTime SolarTestStartTime = new DateTime(2020, 1, 1, 1, 0, 0);

        [ProtoMember(5)] public DateTime SolarTestEndTime = new DateTime(2020, 12, 31, 23, 0, 0);


        [ProtoMember(6)]
        public double GridpointsMinDistanceFromRoomWall = 0.5; //Gridpoint Min Distance From Room Wall

        [ProtoMember(7)] public DateTime SE_Date = new DateTime(2020, 3, 21);

        [ProtoMember(8)] public int GlareViewsPerPoint = 6;

        /// <summary>
        /// IsRequired keeps a stored false from being lost. protobuf-net skips writing false, and
        /// on reading the initializer would then turn it back to true.
        /// </summary>
        [ProtoMember(9, IsRequired = true)] public bool IgnoreBelowMinSolarAltitude = true;

        /// <summary>
        /// SetRegulationOffset and InitializeRegulationOffsets each look for an existing entry
        /// before adding one, so they add no duplicate regulations. Every lookup uses the first
        /// match.
        /// </summary>
        [ProtoMember(10)] public List<SerializableRegulationOffset> RegulationOffsets = new List<SerializableRegulationOffset>();


        [ProtoMember(11)] public DateTime SDATreeSummerStartDate = new DateTime(2020, 3, 21, 1, 0, 0);

        [ProtoMember(12)] public DateTime SDATreeWinterStartDate = new DateTime(2020, 9, 21, 1, 0, 0);

        [ProtoMember(13, IsRequired = true)] public bool UseClimateFileCustomDate;

        [ProtoMember(14)] public DateTime ClimateFileCustomStartDate = new DateTime(2020, 1, 1, 1, 0, 0);

        [ProtoMember(15)] public DateTime ClimateFileCustomEndDate = new DateTime(2020, 12, 31, 23, 0, 0);

        #endregion

        #region Constructors


        /// <summary>
        /// Internal, so code outside this assembly cannot create a section directly.
        /// </summary>
        internal ClimateDaylightingSection()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the regulation to its position in Enum.GetValues order, which follows the
        /// underlying enum values, and reads the ClimateHours entry at that position. For example,
        /// the third enum value reads ClimateHours[2], and a list of only two entries returns null
        /// for it.
        /// </summary>
        public ClimateHour GetClimateHour(Regulations regulation)
        {
            var index = Enum.GetValues(typeof(Regulations)).OfType<Regulations>().ToList().IndexOf(regulation);
            if (index >= 0 && index < ClimateHours.Count)
            {
                var ch = ClimateHours[index];
                // This changes the stored entry itself rather than a copy, so PickHighestHours
                // stays set on the section and is saved with it.
                if (ch.SunriseToSunset && (regulation == Regulations.BREEAM || regulation == Regulations.LEED))
                    ch.PickHighestHours = true;
                return ch;
            }

            return null;
        }

        /// <summary>
        /// Reading can change the section: when no entry matches, the default offsets are added
        /// first and the lookup is repeated. With an empty list, asking for LEED adds all six
        /// defaults and returns 0.3. A regulation outside the defaults still returns 0.0.
        /// </summary>
        public double GetRegulationOffset(Regulations regulation)
        {
            var item = RegulationOffsets.Where(ro => ro.Regulation == regulation).FirstOrDefault();
            if (item != null) return item.Offset;
            InitializeRegulationOffsets();

            item = RegulationOffsets.Where(ro => ro.Regulation == regulation).FirstOrDefault();
            return item == null ? 0.0 : item.Offset;
        }

        /// <summary>
        /// Overwrites the first matching entry or appends a new one, so a value set here is what
        /// GetRegulationOffset returns next.
        /// </summary>
        public void SetRegulationOffset(Regulations regulation, double offset)
        {
            var item = RegulationOffsets.Where(ro => ro.Regulation == regulation).FirstOrDefault();
            if (item != null)
                item.Offset = offset;
            else
                RegulationOffsets.Add(new SerializableRegulationOffset(regulation, offset));
        }

        /// <summary>
        /// Adds each default regulation that has no entry yet and never overwrites an existing one,
        /// so offsets the user changed survive. Returns true only when at least one default was
        /// added.
        /// </summary>
        public bool InitializeRegulationOffsets()
        {
            var IsChanged = false;
            var defRegulationOffsets = new List<SerializableRegulationOffset>
            {
                new SerializableRegulationOffset(Regulations.CBSRA, 0),
                new SerializableRegulationOffset(Regulations.LEED, 0.3),
                new SerializableRegulationOffset(Regulations.BREEAM, 0.5),
                new SerializableRegulationOffset(Regulations.EN17037_Spring, 0.5),
                new SerializableRegulationOffset(Regulations.EN17037_Autumn, 0.5),
                new SerializableRegulationOffset(Regulations.BREEAM_PassAssessment_CSM, 0)
            };
            foreach (var dro in defRegulationOffsets)
            {
                var item = RegulationOffsets.Where(ro => ro.Regulation == dro.Regulation).FirstOrDefault();
                if (item == null)
                {
                    RegulationOffsets.Add(dro);
                    IsChanged = true;
                }
            }

            return IsChanged;
        }

        public void InitializeClimateHours(string fileVersion)
        {
            if (ClimateHours.HasNoElement())
            {
                // Order matters here, because the five entries are matched to Regulations values
                // by position.
                var climateHourBREEAM1 = new ClimateHour
                {
                    HrMin = 0,
                    HrMax = 24,
                    ExcludeWeekends = false,
                    FilterHours = false,
                    SunriseToSunset = true
                };
                var climateHourBREEAM2 = new ClimateHour
                {
                    HrMin = 0,
                    HrMax = 24,
                    ExcludeWeekends = false,
                    FilterHours = false,
                    SunriseToSunset = true,
                    PickHighestHours = true
                };
                var climateHourRegSun = new ClimateHour
                {
                    HrMin = 0,
                    HrMax = 24,
                    ExcludeWeekends = false,
                    FilterHours = false,
                    SunriseToSunset = true
                };
                // This is the only default entry with FilterHours on, SunriseToSunset off and a
                // MinutesStep other than the 60 default.
                var climateHourRegLeis = new ClimateHour
                {
                    HrMin = 8,
                    HrMax = 16,
                    MinuteMin = 30,
                    MinutesStep = 5,
                    ExcludeWeekends = false,
                    FilterHours = true,
                    SunriseToSunset = false
                };
                var climateHourBREEAM4 = new ClimateHour
                {
                    HrMin = 0,
                    HrMax = 24,
                    ExcludeWeekends = false,
                    FilterHours = false,
                    SunriseToSunset = true,
                    PickHighestHours = true
                };
                ClimateHours = new List<ClimateHour>
                {
                    climateHourBREEAM1,
                    climateHourBREEAM2,
                    climateHourRegSun,
                    climateHourRegLeis,
                    climateHourBREEAM4
                };
            }

            // This check also runs right after the defaults above, but by then the count is
            // already five and nothing is added.
            if (ClimateHours.Count < 5)
            {
                var climateHourRegLeis = new ClimateHour
                {
                    HrMin = 8,
                    HrMax = 16,
                    MinuteMin = 30,
                    MinutesStep = 5,
                    ExcludeWeekends = false,
                    FilterHours = true,
                    SunriseToSunset = false
                };
                ClimateHours.Add(climateHourRegLeis);
                ClimateHours.Add(new ClimateHour
                {
                    HrMin = 0,
                    HrMax = 24,
                    ExcludeWeekends = false,
                    FilterHours = false,
                    SunriseToSunset = true,
                    PickHighestHours = true
                });
            }

            //~v1.4.0.3
            if (Helper.CompareVer(fileVersion, "1.4.0.3") < 0)
                for (var n = 0; n < ClimateHours.Count - 2; n++)
                    if (ClimateHours[n].HrMax < 24)
                        ClimateHours[n].HrMax += 1;
            if (Helper.CompareVer(fileVersion, "1.5.0.0") < 0)
                if (ClimateHours.Count > 2)
                    ClimateHours[2].SunriseToSunset = true;
        }

        #endregion
    }

    /// <summary>
    /// One time-window filter for climate hours, stored positionally in
    /// ClimateDaylightingSection.ClimateHours.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class ClimateHour
    {
        #region Instance Fields / Properties

        [ProtoMember(1)] public int HrMin;

        /// <summary>
        /// HrMax, SunriseToSunset and MinutesStep start from non-zero defaults. IsRequired makes
        /// protobuf-net write 0 or false as well, so a stored zero is not replaced by the
        /// initializer when the data is read back.
        /// </summary>
        [ProtoMember(2, IsRequired = true)] public int HrMax = 24;

        /// <summary>
        /// Protobuf tags 8 and 9 come after tag 7 even though these fields sit earlier in the
        /// class. The tag number, not the field order, identifies a value in stored data, so
        /// existing numbers must not change.
        /// </summary>
        [ProtoMember(8)] public int MinuteMin;

        [ProtoMember(9)] public int MinuteMax;

        [ProtoMember(3)] public bool ExcludeWeekends;

        [ProtoMember(4)] public bool FilterHours;

        [ProtoMember(5, IsRequired = true)] public bool SunriseToSunset = true;

        [ProtoMember(6)] public bool PickHighestHours;

        [ProtoMember(7, IsRequired = true)] public int MinutesStep = 60;

        #endregion

        #region Constructors

        public ClimateHour()
        {
        }

        #endregion
    }

    /// <summary>
    /// A string-to-number pair in a shape XmlSerializer can write. Unlike its neighbours, it
    /// carries no ProtoContract attribute.
    /// </summary>
    [Serializable]
    public class ROLValueEntry
    {
        #region Instance Fields / Properties

        public string Key;

        public double Value;

        #endregion

        #region Constructors

        public ROLValueEntry()
        {
        }

        public ROLValueEntry(string key, double value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }

    /// <summary>
    /// Pairs one regulation with its offset. The public parameterless constructor lets both
    /// serializers create it before filling the fields.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class SerializableRegulationOffset
    {
        #region Instance Fields / Properties

        [ProtoMember(1)] public Regulations Regulation;

        [ProtoMember(2)] public double Offset;

        #endregion

        #region Constructors

        public SerializableRegulationOffset()
        {
        }

        public SerializableRegulationOffset(Regulations regulation, double offset)
        {
            Regulation = regulation;
            Offset = offset;
        }

        #endregion
    }

    /// <summary>
    /// Generic key/value pair used where a keyed collection has to be stored as a list.
    /// Settings.Update fills one per registered file location.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class TagKeyValue<TKey, TValue>
    {
        #region Instance Fields / Properties

        [ProtoMember(1)] public TKey Key;

        [ProtoMember(2)] public TValue Value;

        #endregion

        #region Constructors

        public TagKeyValue()
        {
        }

        public TagKeyValue(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }

    /// <summary>
    /// Groups regulation-to-criterion pairs under one calculation type.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class AssessmentValueEntry
    {
        #region Instance Fields / Properties

        public CalculationType Key;

        public List<AssessmentRegulationKeyValue> Value;

        #endregion

        #region Constructors

        public AssessmentValueEntry()
        {
        }

        public AssessmentValueEntry(CalculationType key, List<AssessmentRegulationKeyValue> value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }

    [Serializable]
    [ProtoContract]
    public class AssessmentRegulationKeyValue
    {
        #region Instance Fields / Properties

        public Regulations Key;

        public AssessmentCriterion Value;

        #endregion

        #region Constructors

        public AssessmentRegulationKeyValue()
        {
        }

        public AssessmentRegulationKeyValue(Regulations key, AssessmentCriterion value)
        {
            Key = key;
            Value = value;
        }

        #endregion
    }

    /// <summary>
    /// Legend for one calculation type. Values holds the persisted color stops, and LegendResults
    /// is built from them at run time.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class LegendInfo
    {
        /// <summary>Indices of the fail, near-pass and pass entries of a pass/fail legend.</summary>
        public const int DEFAULT_FAIL_INDEX = 0, DEFAULT_TOLERANCE_INDEX = 1, DEFAULT_PASS_INDEX = 2;

        #region Instance Fields / Properties

        [ProtoMember(1)] public CalculationType Key;

        [ProtoMember(2)] public List<LegendColors> Values;

        /// <summary>
        /// XmlSerializer does not write this field and it has no protobuf tag, so it is null after
        /// loading until InitializeLegendResults runs.
        /// </summary>
        [XmlIgnore] public List<LegendResult> LegendResults;

        #endregion

        #region Constructors

        public LegendInfo()
        {
        }

        public LegendInfo(CalculationType key, List<LegendColors> values)
        {
            Key = key;
            Values = values;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one entry per color stop, labelled with the default text form of ExPrValue, and
        /// returns a legend with no entries when Values is empty. A pass/fail legend is relabelled
        /// only when it has exactly three stops, so stops 0, 1 and 2 must be ordered fail, nearly
        /// pass, pass. Any other count keeps the numeric labels.
        /// </summary>
        public LegendColor GetLegendColor(string legendFilePath, string legendTitle, int legendKeyTextColor, LegendMode legendMode)
        {
            var legendColor = new LegendColor(legendKeyTextColor, VerticalAlignStyle.None) { LegendFilePath = legendFilePath, LegendTitle = legendTitle };
            if (Values.HasElement())
            {
                foreach (var legendColors in Values)
                {
                    var value = $"{legendColors.ExPrValue}";
                    legendColor.AddEntry(value, legendColors.ExPrColor);
                }

                if (legendMode == LegendMode.PassFail && Values.Count == 3)
                {
                    legendColor.Entries[DEFAULT_FAIL_INDEX].Key = "Fail";
                    legendColor.Entries[DEFAULT_TOLERANCE_INDEX].Key = "Nearly Pass";
                    legendColor.Entries[DEFAULT_PASS_INDEX].Key = "Pass";
                }
            }

            return legendColor;
        }

        /// <summary>
        /// Takes only the first and last ExPrValue from Values and spreads labels evenly across the
        /// colors of the gradient source, rounding each label to one decimal. With first 0, last
        /// 100 and five colors, step is 25 and the labels read 0, 25, 50, 75 and 100. The colors
        /// themselves come from gcs, not from Values.
        /// </summary>
        public LegendColor GetGradientSourceLegendColor(string legendFilePath, string legendTitle, int legendKeyTextColor, GradientColorsSource gcs)
        {
            var legendColor = new LegendColor(legendKeyTextColor, VerticalAlignStyle.None) { LegendFilePath = legendFilePath, LegendTitle = legendTitle };
            if (Values.HasElement())
            {
                var start = Values.First().ExPrValue;
                var step = (Values.Last().ExPrValue - start) / (gcs.ColorInfos.Count - 1);
                for (var n = 0; n < gcs.ColorInfos.Count; n++)
                {
                    var c = gcs.ColorInfos[n];
                    
                    var value = $"{Helper.Round(start + step * n, 1)}";
                    legendColor.AddEntry(value, c.ArgbColor);
                }
            }

            return legendColor;
        }
    
        /// <summary>
        /// Produces the same entries as GetLegendColor, but labels use at most two decimals, so 2.0
        /// shows as 2 and 1.256 as 1.26. When Values is empty, no image is written at all.
        /// </summary>
        public void CreateLegendImage(string legendFilePath, string legendTitle, int legendKeyTextColor, LegendMode legendMode)
        {
            var legendColor = new LegendColor(legendKeyTextColor, VerticalAlignStyle.None) { LegendFilePath = legendFilePath, LegendTitle = legendTitle };
            if (Values.HasElement())
            {
                foreach (var legendColors in Values)
                {
                    var value = $"{legendColors.ExPrValue:0.##}";
                    legendColor.AddEntry(value, legendColors.ExPrColor);
                }

                if (legendMode == LegendMode.PassFail && Values.Count == 3)
                {
                    legendColor.Entries[DEFAULT_FAIL_INDEX].Key = "Fail";
                    legendColor.Entries[DEFAULT_TOLERANCE_INDEX].Key = "Nearly Pass";
                    legendColor.Entries[DEFAULT_PASS_INDEX].Key = "Pass";
                }

                SaveLegendImage(legendColor);
            }
        }

        /// <summary>
        /// Draws LegendResults, so InitializeLegendResults has to run first. With showResult, each
        /// label gets its percentage appended, for example Pass (42.5%). With no results, nothing
        /// is written.
        /// </summary>
        public void CreateLegendResultImage(string legendFilePath, string legendTitle, int legendKeyTextColor, bool showResult = true)
        {
            var legendColor = new LegendColor(legendKeyTextColor, VerticalAlignStyle.None) { LegendFilePath = legendFilePath, LegendTitle = legendTitle };
            if (LegendResults.HasElement())
            {
                foreach (var legendResult in LegendResults)
                {
                    var value = legendResult.Key;
                    if (showResult)
                        value += $" ({legendResult.ResultPercent:0.##}%)";
                    legendColor.AddEntry(value, legendResult.ArgbColor);
                }

                SaveLegendImage(legendColor);
            }
        }

        /// <summary>
        /// Rebuilds LegendResults from Values on every call, dropping any earlier results.
        /// Energy-group legends outside pass/fail mode use the ratio value and ratio color, and
        /// .Value throws InvalidOperationException when either of those is null. Every other case
        /// uses ExPrValue and ExPrColor.
        /// </summary>
        public void InitializeLegendResults(LegendMode legendMode, GROUPS group)
        {
            LegendResults = new List<LegendResult>();
            if (Values.HasElement())
            {
                foreach (var legendColors in Values)
                {
                    LegendResult legendResult;
                    if (legendMode != LegendMode.PassFail && group == GROUPS.ENERGY)
                        legendResult = new LegendResult(legendColors.RatioValue.ToString(), legendColors.RatioValue.Value, legendColors.RatioColor.Value);
                    else
                        legendResult = new LegendResult(legendColors.ExPrValue.ToString(), legendColors.ExPrValue, legendColors.ExPrColor);

                    LegendResults.Add(legendResult);
                }

                // Renames the three rows the same way as the legend images do, so labels match
                // between results and drawn legends.
                if (legendMode == LegendMode.PassFail && LegendResults.Count == 3)
                {
                    LegendResults[DEFAULT_FAIL_INDEX].Key = "Fail";
                    LegendResults[DEFAULT_TOLERANCE_INDEX].Key = "Nearly Pass";
                    LegendResults[DEFAULT_PASS_INDEX].Key = "Pass";
                }
            }
        }

        /// <summary>
        /// Draws the legend on an 800 by 640 canvas and writes it as PNG to LegendFilePath.
        /// Failures are logged rather than rethrown, so callers get no sign that the image is
        /// missing.
        /// </summary>
        public void SaveLegendImage(LegendColor legendColor)
        {
            try
            {
                var imgHelper = new ImageHelper(800, 640, legendColor.LegendKeyTextColour);
                using (var bitmap = imgHelper.DrawLegendImage(legendColor, 3f, true))
                {
                    bitmap.Save(legendColor.LegendFilePath, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error occurred when saving legend image to " + legendColor.LegendFilePath,
                    LogCategory.General);
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain holder for a legend's range together with either gradient colors or discrete color
    /// stops. It has no serialization attributes.
    /// </summary>
    public class LegendColorDetails
    {
        #region Instance Fields / Properties

        public double min;
        public double max;
        public bool isGradient;
        public System.Drawing.Color[] grad_colors;
        public List<LegendColors> nongrad_colors;

        #endregion

        #region Constructors

        public LegendColorDetails(bool isgrad, System.Drawing.Color[] grad, List<LegendColors> nongrad, double min,
            double max)
        {
            this.min = min;
            this.max = max;
            isGradient = isgrad;
            grad_colors = grad;
            nongrad_colors = nongrad;
        }

        #endregion
    }
}
