/*
 * Lists codes in the 1700 block: the nine shared leading codes, then the thresholds and results
 * for this group.
 */
namespace BridaNex
{
    public class UDIColumnName
    {
        public const int Existing = 1700;
        public const int Proposed = 1701;
        public const int Ratio = 1702;
        public const int PassValue = 1703;
        public const int MeetsCriteria = 1704;
        public const int Loss = 1705;
        public const int CalculationDate = 1706;
        public const int CalculationVersion = 1707;
        public const int CalculationMethod = 1708;
        public const int EffectiveArea = 1709;
        /// <summary>
        /// RequiredLuxMax is 1710 and RequiredLuxMin is 1712, and 1711 has no name, so code that
        /// steps through these constants cannot treat them as contiguous.
        /// </summary>
        public const int RequiredLuxMax = 1710;
        public const int RequiredLuxMin = 1712;
        public const int MinUDIa = 1713;
        public const int OccupiedHours = 1714;
        public const int RequiredAvgUDIa = 1715;
        public const int RequiredPercentOfHours = 1716;
        public const int AverageUDIa = 1717;
        public const int SpacePercentBelowRequiredHours = 1718;
    }
}
