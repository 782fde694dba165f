/*
 * Holds the report tab's values as plain settable properties with no checks.
 */
using System.Collections.Generic;

namespace ZENVELOR.WPFControls.Model.ApplicationSettings
{
    /// <summary>
    /// Values of the application settings report tab; ReportViewModel reads and writes them.
    /// </summary>
    public class ReportModel
    {
        public string Regulation { get; set; }
        public string Calculation { get; set; }
        public string ComapnyName { get; set; }
        public string ImagePath { get; set; }
        public string ReportProvider { get; set; }
        public bool IsCSVReport { get; set; }
        /// <summary>
        /// Any int is accepted here, negatives included.
        /// </summary>
        public int DecimalPlace { get; set; }
        public bool IsCalculateRoomAPSH { get; set; }
        public string ADFCalculationFormula { get; set; }
        public bool IsADFCorrection { get; set; }
        /// <summary>
        /// Null until assigned, since nothing here creates the list; readers must handle a missing
        /// one.
        /// </summary>
        public List<int> ColumnVisibility { get; set; }
    }
}
