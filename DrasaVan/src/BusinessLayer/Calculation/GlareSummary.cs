/*
 * Holds one named set of glare totals, two for the clear case and two for the climate case, all
 * set to zero when the summary is created.
 */
namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// GlareSummary Class
    /// </summary>
    public class GlareSummary
    {
        public string Name;
        public int TotalGlareMinutesClear;
        public int UniqueGlareHoursClear;
        /// <summary>
        /// The clear totals are whole numbers, while the climate totals are doubles and can hold
        /// fractional minutes and hours.
        /// </summary>
        public double TotalGlareMinutesClimate;
        public double UniqueGlareHoursClimate;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="name"></param>
        public GlareSummary(string name)
        {
            Name = name;
            TotalGlareMinutesClear = 0;
            UniqueGlareHoursClear = 0;
            TotalGlareMinutesClimate = 0;
            UniqueGlareHoursClimate = 0;
        }
    }
}
