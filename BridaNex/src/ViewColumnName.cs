/*
 * Numbers the columns of one group from 1501 to 1518. The codes cover room measures, required
 * thresholds, the share of area meeting them and the pass flag, with the calculation codes last.
 */
namespace BridaNex
{
    public class ViewColumnName
    {
        public const int EffectiveArea = 1501;
        public const int LevelOfRecommendation = 1502;
        public const int RoomDepth = 1503;
        public const int SumOfWindowDimensions = 1504;
        public const int RoomPercentwithHzAngle = 1505;
        public const int RoomPercentWithDistance = 1506;
        public const int RoomPercentWithLayerSeen = 1507;
        public const int RoomPercentWithLayerSeenMixed = 1508;
        /// <summary>
        /// Each RoomPercentWith code from 1505 to 1508 has a required counterpart four codes
        /// higher, at 1509 to 1512, in the same order.
        /// </summary>
        public const int ReqHorizontalSightAngle = 1509;
        public const int ReqOutsideDistOfView = 1510;
        public const int ReqLayersSeen = 1511;
        public const int ReqLayersSeenMixed = 1512;
        public const int PercentOfAreaMeetingCriteria = 1513;
        public const int ReqPrecentOfViewArea = 1514;
        public const int MeetsCriteria = 1515;
        public const int CalculationDate = 1516;
        public const int CalculationVersion = 1517;
        public const int CalculationMethod = 1518;
    }
}
