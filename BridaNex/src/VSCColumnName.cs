/*
 * Gives codes 600 to 617 for one column group, with window-level values first and their room-level
 * counterparts after 608. A check covers the whole 600 block.
 */
namespace BridaNex
{
    public class VSCColumnName
    {
        public const int Existing = 600;
        public const int Proposed = 601;
        public const int Ratio = 602;
        public const int PassValue = 603;
        public const int MeetsCriteria = 604;
        public const int Loss = 605;
        public const int CalculationDate = 606;
        public const int CalculationVersion = 607;
        public const int CalculationMethod = 608;
        /// <summary>
        /// Codes 609 to 612 repeat Existing, Proposed, Ratio and MeetsCriteria at room level.
        /// </summary>
        public const int RoomExisting = 609;
        public const int RoomProposed = 610;
        public const int RoomRatio = 611;
        public const int RoomMeetsCriteria = 612;
        public const int PercentOfLoss = 613;
        public const int PercentOfEx = 614;
        public const int PercentOfPr = 615;
        public const int WindowIndex = 616;
        public const int UseForRoomVSC = 617;

        /// <summary>
        /// True for 600 through 699, so unnamed codes up to 699 also count as members.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= VSCColumnName.Existing && ColumnName <= 699);
        }
    }
}
