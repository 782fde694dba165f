/*
 * Holds the calculation tab's values as plain settable properties with no checks; an unset
 * instance has false, 0, null strings and DateTime.MinValue dates.
 */
using System;

namespace ZENVELOR.WPFControls.Model.ApplicationSettings
{
    /// <summary>
    /// Values of the application settings calculation tab; CalculationViewModel reads and writes them.
    /// </summary>
    public class CalculationModel
    {
        public bool CreateBriroliaVscAdf { get; set; }
        public bool CreateBriroliaApsh { get; set; }
        public bool ShadingRay { get; set; }
        public string RenderingMethod { get; set; }
        /// <summary>
        /// No range is enforced for TdrDelay, RaytracingIteration or IndirectBounces, so a negative
        /// value is stored unchanged.
        /// </summary>
        public int TdrDelay { get; set; }
        public int RaytracingIteration { get; set; }
        public int IndirectBounces { get; set; }
        public bool RaytracingDefault { get; set; }
        public bool UseDefaultLW { get; set; }
        public double CustomLW { get; set; }
        public double SkyDegStep { get; set; }
        public bool SunpathDefaultDates { get; set; }
        /// <summary>
        /// Nothing ties SunpathStartDate to SunpathEndDate, so an end before the start is kept as
        /// given.
        /// </summary>
        public DateTime SunpathStartDate { get; set; }
        public DateTime SunpathEndDate { get; set; }
        public int SunpathMinInterval { get; set; }
        public bool UpdateNotify { get; set; }
        public bool DisplayAmenityText { get; set; }
        public bool DisplayHighplot { get; set; }
        public bool DisplaySensorPointsText { get; set; }
        public bool ExportAmentiyColor { get; set; }
        public bool ShowDialogs { get; set; }
        public bool UpdateLabels { get; set; }
        public bool UpdateSolid { get; set; }
    }
}
