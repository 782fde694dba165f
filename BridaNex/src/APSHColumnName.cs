/*
 * Lists integer codes for a column group in the 700 block. It provides one check for block
 * membership and another that marks codes in the upper half of the block as repeating columns.
 */
namespace BridaNex
{
    public class APSHColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int Existing = 700;
        public const int Proposed = 701;
        public const int Ratio = 702;
        public const int PassValue = 703;
        public const int MeetsCriteria = 704;
        public const int Loss = 705;
        public const int CalculationDate = 706;
        public const int CalculationVersion = 707;
        public const int CalculationMethod = 708;
        public const int PassingCriteria = 709;
        public const int MeetsBothCriteria = 710;
        public const int PercentOfLoss = 711;
        public const int PercentOfEx = 712;
        public const int PercentOfPr = 713;

        /// <summary>
        /// Covers 700 to 799, so the repeating codes also pass this check.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= APSHColumnName.Existing && ColumnName <= 799);
        }

        /// <summary>
        /// Accepts 750 through 799, which is Existing plus RepeatingColumnOffset (700 + 50) up to
        /// the end of the block; for example 752 counts as repeating, while 713, the highest named
        /// code, does not.
        /// </summary>
        public static bool IsRepeatingColumn(int ColumnName)
        {
            return (ColumnName >= 750 && ColumnName <= 799);
        }
    }
}
