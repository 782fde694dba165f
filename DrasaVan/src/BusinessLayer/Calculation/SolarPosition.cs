using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// Sub class of ClimateFile. It holds a day of the month, an hour of the day, along with a sun vector calculated by sunpos().
    /// </summary>
    public class SolarPosition
    {
        /// <summary>
        /// 525600 is 365 × 1440 minutes, the number of minutes in a non-leap year.
        /// </summary>
        public int MinuteIndex; //between 1 to 525600
        public DateTime DateTime;   //uses a default non leap year 
        /// <summary>
        /// Not set by the constructor, so it stays default until the caller assigns it.
        /// </summary>
        public DateTime AltDateTime;    //At a given timezone
        public LightVector SunVector;

        public SolarPosition(int minuteIndex, DateTime dateTime, LightVector sunVector)
        {
            MinuteIndex = minuteIndex;
            DateTime = dateTime;
            SunVector = sunVector;
        }
    }
}
