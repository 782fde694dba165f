/*
 * Gives integer codes in the 5100 block for one group of room columns, with checks for block
 * membership and for repeating columns.
 */
namespace BridaNex
{
    public class RoomWPSHColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int Existing = 5100;
        public const int Proposed = 5101;
        public const int Ratio = 5102;
        public const int PassValue = 5103;
        public const int MeetsCriteria = 5104;
        public const int Loss = 5105;
        public const int CalculationDate = 5106;
        public const int CalculationVersion = 5107;
        public const int CalculationMethod = 5108;
        public const int PassingCriteria = 5109;
        public const int PercentOfLoss = 5110;

        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= RoomWPSHColumnName.Existing && ColumnName <= 5199);
        }

        /// <summary>
        /// True from 5150, which is Existing plus RepeatingColumnOffset (5100 + 50), up to 5199;
        /// 5110, the last named code, is not repeating, while 5155 is.
        /// </summary>
        public static bool IsRepeatingColumn(int ColumnName)
        {
            return (ColumnName >= 5150 && ColumnName <= 5199);
        }
    }
}
