/*
 * Supplies integer codes 2101 to 2117 for one group of columns that has no Existing/Proposed pair.
 * Instead they hold date and hour, averaged, minimum and maximum readings, durations and
 * occurrence counts.
 */
namespace BridaNex
{
    public class GlareCIEColumnName
    {
        public const int GlareDate = 2101;
        public const int GlareHour = 2102;
        public const int AverageVeilingLuminance = 2103;
        public const int MinVeilingLuminance = 2104;
        public const int MaxVeilingLuminance = 2105;
        public const int AverageGlareAngle = 2106;
        public const int MinGlareAngle = 2107;
        public const int MaxGlareAngle = 2108;
        public const int AverageSunAltitude = 2109;
        public const int MinReflectionAngle = 2110;
        public const int MaxReflectionAngle = 2111;
        public const int GlareDurationMinutes = 2112;
        public const int ProbableGlareDurationMinutes = 2113;
        /// <summary>
        /// The two monthly weights take consecutive codes, 2114 and 2115.
        /// </summary>
        public const int WeightMonth1 = 2114;
        public const int WeightMonth2 = 2115;
        public const int GlareOccurrenceMinutes = 2116;
        public const int GlareOccurrencePixels = 2117;
    }
}
