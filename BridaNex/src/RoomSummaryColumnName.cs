/*
 * Numbers summary columns from 7000 upward. It covers the target, the counts and ratios of rooms
 * tested, passed and failed, and then ten loss-range codes.
 */
namespace BridaNex
{
    public class RoomSummaryColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int TargetValue = 7000;
        public const int NoOfRoomsTested = 7001;
        public const int NoOfRoomsPassed = 7002;
        public const int NoOfRoomsFailed = 7003;
        public const int RatioOfRoomsPassed = 7004;
        public const int RatioOfRoomsFailed = 7005;
        public const int NoOfSouthFacingRoomsTested = 7006;
        /// <summary>
        /// Codes 7007 to 7009 have no name, so LossRange1 to LossRange10 run from 7010 to 7019, and
        /// the n-th range is 7009 + n; for example LossRange4 is 7013.
        /// </summary>
        public const int LossRange1 = 7010;
        public const int LossRange2 = 7011;
        public const int LossRange3 = 7012;
        public const int LossRange4 = 7013;
        public const int LossRange5 = 7014;
        public const int LossRange6 = 7015;
        public const int LossRange7 = 7016;
        public const int LossRange8 = 7017;
        public const int LossRange9 = 7018;
        public const int LossRange10 = 7019;
    }
}
