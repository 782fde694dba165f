/*
 * Holds integer codes for one group of result columns in the block starting at 300. The first nine
 * follow the same Existing to CalculationMethod order used by several sibling groups.
 */
namespace BridaNex
{
    public class AMENITYColumnName
    {
        public const int Existing = 300;
        public const int Proposed = 301;
        public const int Ratio = 302;
        public const int PassValue = 303;
        public const int MeetsCriteria = 304;
        public const int Loss = 305;
        public const int CalculationDate = 306;
        public const int CalculationVersion = 307;
        public const int CalculationMethod = 308;
        public const int PercentOfRoomEx = 309;
        public const int PercentOfRoomPr = 310;
        public const int PercentOfRoomLoss = 311;
    }
}
