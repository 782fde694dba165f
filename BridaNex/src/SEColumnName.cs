/*
 * Lists codes 1600 to 1609. They follow the shared leading order, except that 1604 holds Rating
 * and MeetsCriteria moves to 1609.
 */
namespace BridaNex
{
    public class SEColumnName
    {
        public const int Existing = 1600;
        public const int Proposed = 1601;
        public const int Ratio = 1602;
        public const int PassValue = 1603;
        public const int Rating = 1604;
        public const int Loss = 1605;
        public const int CalculationDate = 1606;
        public const int CalculationVersion = 1607;
        public const int CalculationMethod = 1608;
        public const int MeetsCriteria = 1609;
    }
}
