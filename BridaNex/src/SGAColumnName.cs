/*
 * Provides codes in the 1800 block that start directly with Proposed, plus a check for membership
 * in that block.
 */
namespace BridaNex
{
    public class SGAColumnName
    {
        public const int Proposed = 1800;
        public const int PassValue = 1801;
        public const int CalculationDate = 1802;
        public const int CalculationVersion = 1803;
        public const int CalculationMethod = 1804;
        public const int TargetDGP = 1805;
        public const int TargetHours = 1806;
        public const int OccupiedHours = 1807;
        public const int Regulation = 1808;
        public const int AvgDGPs = 1809;
        public const int TotalViews = 1810;

        /// <summary>
        /// Accepts 1800 through 1899; for example 1810 passes, while 1799 and 1900 do not.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= SGAColumnName.Proposed && ColumnName <= 1899);
        }
    }
}
