/*
 * Gives integer codes in the 1000 block for one column group, with checks for block membership and
 * for repeating columns.
 */
namespace BridaNex
{
    public class WPSHColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int Existing = 1000;
        public const int Proposed = 1001;
        public const int Ratio = 1002;
        public const int PassValue = 1003;
        public const int MeetsCriteria = 1004;
        public const int Loss = 1005;
        public const int CalculationDate = 1006;
        public const int CalculationVersion = 1007;
        public const int CalculationMethod = 1008;
        public const int PassingCriteria = 1009;
        public const int PercentOfLoss = 1010;
        public const int PercentOfEx = 1011;
        public const int PercentOfPr = 1012;

        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= WPSHColumnName.Existing && ColumnName <= 1099);
        }

        /// <summary>
        /// True from 1050, which is Existing plus RepeatingColumnOffset (1000 + 50), up to 1099;
        /// 1012, the last named code, is not repeating, while 1075 is.
        /// </summary>
        public static bool IsRepeatingColumn(int ColumnName)
        {
            return (ColumnName >= 1050 && ColumnName <= 1099);
        }
    }
}
