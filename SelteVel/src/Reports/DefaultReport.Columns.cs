/*
 * Holds the column ids and shared cell formats for DefaultReport. The ids are plain int constants,
 * so renumbering an aliased id in PartOColumnName, ADFColumnName or GlareCIEColumnName changes the
 * value here as well.
 */
using BridaNex;
using SelteVel.ReportGenerator;

namespace SelteVel.Reports
{
    /// <summary>
    /// Column ids of the Part O and glare sheets (the BridaNex PartOColumnName / GlareCIEColumnName
    /// ids the writers use), and the plain row formats the sheets start their data rows with.
    /// </summary>
    internal partial class DefaultReport
    {
        /// <summary>
        /// Some ids are literals (1 to 10 and 50 to 63) and the rest come from PartOColumnName and
        /// ADFColumnName. COLUMN_ROOM_AREA is 10, the same id that CreateASE and CreateView pass
        /// for the room-area cell.
        /// </summary>
        protected const int COLUMN_UNIT = 1, COLUMN_ROOM_ID = 3, COLUMN_ROOM_USE = 6, COLUMN_WINDOW_ID = 7, COLUMN_WINDOW_ORIENTATION = 9, COLUMN_ROOM_AREA = 10,
            COLUMN_STATIC_ROOM_GLAZED_AREA = PartOColumnName.RoomGlazedArea, COLUMN_STATIC_OPENING_TYPE = PartOColumnName.PaneOpeningType,
            COLUMN_STATIC_OPEN_PANE_AREA = PartOColumnName.PaneOpenable, COLUMN_STATIC_GLAZED_AREA = PartOColumnName.PaneGlazedArea,
            COLUMN_STATIC_SASH_WIDTH = PartOColumnName.PaneSashWidth, COLUMN_STATIC_SASH_HEIGHT = PartOColumnName.PaneSashHeight,
            COLUMN_STATIC_EASILY_ACCESSIBLE = PartOColumnName.WindowAccessible, COLUMN_STATIC_WINDOW_RESTRICTED = PartOColumnName.WindowRestricted,
            COLUMN_STATIC_RESTRICTION_LIMIT = PartOColumnName.RestrictionLimit, COLUMN_STATIC_WALL_TO_FRAME = PartOColumnName.InsideWallToFrameDistance,
            COLUMN_STATIC_DAYTIME_OPENING_ANGLE = PartOColumnName.DaytimeOpeningAngle, COLUMN_STATIC_NIGHTTIME_OPENING_ANGLE = PartOColumnName.NighttimeOpeningAngle,
            COLUMN_STATIC_ACNPV = 50, COLUMN_STATIC_SASH_LENGTH_INLINE = 51, COLUMN_STATIC_SASH_LENGTH_ADJACENT = 52, COLUMN_STATIC_REACH_FOR_OPENING = 53,
            COLUMN_STATIC_REACH_FOR_OPENING_CHECK = 54, COLUMN_STATIC_REACH_FOR_OPENING_EQUIVALENT_AREA = 55, COLUMN_STATIC_CALCULATION_HEIGHT = 56,
            COLUMN_STATIC_LENGTH_RATIO = 57, COLUMN_STATIC_SLOPE = 58, COLUMN_STATIC_MAX_DISCHARGE_COEFF = 59, COLUMN_STATIC_STROKE_LENGTH = 60,
            COLUMN_STATIC_DISCHARGE_COEFF = 61, COLUMN_STATIC_OPEN_WIDTH = 62, COLUMN_STATIC_OPEN_HEIGHT = 63, COLUMN_STATIC_SPATIAL_SUNLIGHT_EXPOSURE = ADFColumnName.MeetsCriteria,
            COLUMN_ADF = ADFColumnName.Proposed;

        /// <summary>
        /// Every glare constant aliases a GlareCIEColumnName id. COLUMN_WEIGHT maps to WeightMonth1
        /// only.
        /// </summary>
        protected const int COLUMN_GLARE_DATE = GlareCIEColumnName.GlareDate, COLUMN_GLARE_HOUR = GlareCIEColumnName.GlareHour,
            COLUMN_AVE_VEIL_LUMINANCE = GlareCIEColumnName.AverageVeilingLuminance, COLUMN_MIN_VEIL_LUMINANCE = GlareCIEColumnName.MinVeilingLuminance,
            COLUMN_MAX_VEIL_LUMINANCE = GlareCIEColumnName.MaxVeilingLuminance, COLUMN_AVE_GLARE_ANGLE = GlareCIEColumnName.AverageGlareAngle,
            COLUMN_MIN_GLARE_ANGLE = GlareCIEColumnName.MinGlareAngle, COLUMN_MAX_GLARE_ANGLE = GlareCIEColumnName.MaxGlareAngle,
            COLUMN_AVE_REFLECT_ANGLE = GlareCIEColumnName.AverageSunAltitude, COLUMN_MIN_REFLECT_ANGLE = GlareCIEColumnName.MinReflectionAngle,
            COLUMN_MAX_REFLECT_ANGLE = GlareCIEColumnName.MaxReflectionAngle, COLUMN_GLARE_DURATION_MIN = GlareCIEColumnName.GlareDurationMinutes,
            COLUMN_PROBABLE_GLARE_DURATION_MIN = GlareCIEColumnName.ProbableGlareDurationMinutes, COLUMN_WEIGHT = GlareCIEColumnName.WeightMonth1,
            COLUMN_GLARE_OCCURRENCE_MIN = GlareCIEColumnName.GlareOccurrenceMinutes, COLUMN_GLARE_OCCURRENCE_PIXELS = GlareCIEColumnName.GlareOccurrencePixels;

        /// <summary>
        /// Each field is its own default-constructed CellFormatM. readonly stops the field from
        /// being reassigned but does not stop changes to the object. A change to rowHeightMultiple
        /// therefore affects every row that CreateASE and CreateView start with it.
        /// </summary>
        protected readonly CellFormatM defaultSmallRowHeight = new CellFormatM(), contentStyles = new CellFormatM(), rowHeightMultiple = new CellFormatM(),
            dataRowFormat = new CellFormatM(), REF_STYLE = new CellFormatM(), onlyDataPart = new CellFormatM();
    }

    /// <summary>ResultDetails.PassOrFail values.</summary>
    internal static class PassOrFailValue
    {
        /// <summary>
        /// CreateDDSummary compares PassOrFail with the literals 1 and 0 rather than this constant,
        /// so the two must keep the same value.
        /// </summary>
        public const int Pass = 1;
    }

    /// <summary>Percentage cell formats (built-in number formats 9 "0%" and 10 "0.00%").</summary>
    internal static class CellNumberFormat
    {
        /// <summary>
        /// The expression-bodied getter builds a new CellFormatM on every read, so changing the
        /// returned format never affects other callers. Format id 9 is the same one the ASE and
        /// View percentage cells pass directly.
        /// </summary>
        public static CellFormatM Percentage => new CellFormatM(9, null);
        /// <summary>
        /// This also returns a fresh instance on each read, using format id 10, which shows two
        /// decimal places.
        /// </summary>
        public static CellFormatM Percentage2 => new CellFormatM(10, null);
    }
}
