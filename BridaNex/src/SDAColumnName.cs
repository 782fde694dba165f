/*
 * Assigns codes 1301 to 1322 to one group of columns that has no Existing value and no range
 * check. Proposed results and their minimum variants come first, followed by the required
 * thresholds, the calculation codes and further results.
 */
namespace BridaNex
{
    public class SDAColumnName
    {
        public const int Area = 1301;
        public const int EffectiveArea = 1302;
        public const int Proposed = 1303;
        public const int PercentOfRoomPr = 1304;
        public const int ProposedHours = 1305;
        /// <summary>
        /// ProposedMin, PercentOfRoomMinPr and ProposedMinHours form the minimum set, which sits
        /// beside the main Proposed, PercentOfRoomPr and ProposedHours codes.
        /// </summary>
        public const int ProposedMin = 1306;
        public const int PercentOfRoomMinPr = 1307;
        public const int ProposedMinHours = 1308;
        public const int AverageLux = 1309;
        public const int RequiredLux = 1310;
        public const int RequiredPercentOfSpace = 1311;
        public const int RequiredLuxMin = 1312;
        public const int RequiredPercentOfSpaceMin = 1313;
        public const int RequiredPercentOfHours = 1314;
        public const int OccupiedHours = 1315;
        public const int MeetsCriteria = 1316;
        public const int CalculationDate = 1317;
        public const int CalculationVersion = 1318;
        public const int CalculationMethod = 1319;
        public const int OffsetFromPerimeter = 1320;
        public const int MedianLux = 1321;
        public const int AchievedCredit = 1322;
    }
}
