/*
 * Numbers the columns of one group from 1901 to 1920. Unlike most groups, it starts one past a
 * round value and puts Proposed third rather than second, so the shared leading order used
 * elsewhere does not apply here.
 */
namespace BridaNex
{
    public class DIColumnName
    {
        public const int Area = 1901;
        public const int EffectiveArea = 1902;
        public const int Proposed = 1903;
        public const int ProposedHours = 1904;
        public const int ProposedMinHours = 1905;
        public const int RequiredLux = 1906;
        public const int RequiredLuxMin = 1907;
        public const int RequiredHoursPerYear = 1908;
        public const int OccupiedHours = 1909;
        public const int MeetsCriteria = 1910;
        public const int CalculationDate = 1911;
        public const int CalculationVersion = 1912;
        public const int CalculationMethod = 1913;
        /// <summary>
        /// The codes from OffsetFromPerimeter onward follow the calculation codes at 1911 to 1913
        /// instead of coming before them.
        /// </summary>
        public const int OffsetFromPerimeter = 1914;
        public const int AvgAnnualLux = 1915;
        public const int PercentOfAreaMeetingReqLux = 1916;
        public const int AvgAchievedHour = 1917;
        public const int PercentOfAreaMeetingAchievedHour = 1918;
        public const int AvgWLPAchievedHour = 1919;
        public const int PercentOfAreaMeetingWLPAchievedHour = 1920;
    }
}
