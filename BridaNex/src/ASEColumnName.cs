/*
 * Gives integer codes for a column group numbered from 1400. Codes 1400 to 1408 keep the Existing,
 * Proposed, Ratio, PassValue, MeetsCriteria, Loss and calculation order shared with other groups,
 * and 1409 to 1413 are specific to this one.
 */
namespace BridaNex
{
    public class ASEColumnName
    {
        public const int Existing = 1400;
        public const int Proposed = 1401;
        public const int Ratio = 1402;
        public const int PassValue = 1403;
        public const int MeetsCriteria = 1404;
        public const int Loss = 1405;
        public const int CalculationDate = 1406;
        public const int CalculationVersion = 1407;
        public const int CalculationMethod = 1408;
        public const int RequiredLux = 1409;
        public const int HoursPerYear = 1410;
        public const int EffectiveArea = 1411;
        public const int PercentOfRoomPr = 1412;
        public const int AreaToComply = 1413;
    }
}
