using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Glare result record; TargetDGP and TargetHours come from the climate factors of the
    /// regulation that produced it.
    /// </summary>
    public class SGAResultDetails : ResultDetails
    {
        /// <summary>
        /// the number of exterior views
        /// </summary>
        public int TotalViews { get; set; }

        /// <summary>
        /// the number of occupied hours
        /// </summary>
        public double OccupiedHours { get; set; }

        public double TargetDGP { get; set; }

        /// <summary>
        /// Rounded in the EN 17037 results but stored unrounded in the BS EN 17037 results.
        /// </summary>
        public double TargetHours { get; set; }

        public double AvgDGPs { get; set; }


        // regulation value for which credit was achieved
        public string Regulation { get; set; }

        /// <summary>
        /// the protection level achived for au criterion
        /// </summary>
        public string ProtectionLevel { get; set; }

    }
}
