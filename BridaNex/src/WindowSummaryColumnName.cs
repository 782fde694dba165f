/*
 * Numbers summary columns from 6000 upward. It covers the target, the counts and ratios of windows
 * tested, passed and failed, and then ten loss-range codes.
 */
namespace BridaNex
{
    public class WindowSummaryColumnName
    {
        public const int RepeatingColumnOffset = 50;
        public const int TargetValue = 6000;
        public const int NoOfWindowsTested = 6001;
        public const int NoOfWindowsPassed = 6002;
        public const int NoOfWindowsFailed = 6003;
        public const int RatioOfWindowsPassed = 6004;
        public const int RatioOfWindowsFailed = 6005;
        public const int NoOfSouthFacingWindowsTested = 6006;
        /// <summary>
        /// Codes 6007 to 6009 have no name, so LossRange1 to LossRange10 run from 6010 to 6019, and
        /// the n-th range is 6009 + n; for example LossRange7 is 6016.
        /// </summary>
        public const int LossRange1 = 6010;
        public const int LossRange2 = 6011;
        public const int LossRange3 = 6012;
        public const int LossRange4 = 6013;
        public const int LossRange5 = 6014;
        public const int LossRange6 = 6015;
        public const int LossRange7 = 6016;
        public const int LossRange8 = 6017;
        public const int LossRange9 = 6018;
        public const int LossRange10 = 6019;
    }
}
