/*
 * Gives integer codes in the 5000 block for one group of room columns, with checks for block
 * membership and for repeating columns.
 */
namespace BridaNex
{
    public class RoomAPSHColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int Existing = 5000;
        public const int Proposed = 5001;
        public const int Ratio = 5002;
        public const int PassValue = 5003;
        public const int MeetsCriteria = 5004;
        public const int Loss = 5005;
        public const int CalculationDate = 5006;
        public const int CalculationVersion = 5007;
        public const int CalculationMethod = 5008;
        public const int PassingCriteria = 5009;
        public const int MeetsBothCriteria = 5010;
        public const int PercentOfLoss = 5011;

        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= RoomAPSHColumnName.Existing && ColumnName <= 5099);
        }

        /// <summary>
        /// True from 5050, which is Existing plus RepeatingColumnOffset (5000 + 50), up to 5099;
        /// 5011, the last named code, is not repeating, while 5060 is.
        /// </summary>
        public static bool IsRepeatingColumn(int ColumnName)
        {
            return (ColumnName >= 5050 && ColumnName <= 5099);
        }
    }
}
