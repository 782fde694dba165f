namespace BridaNex
{
    /// <summary>
    /// The calculation info.
    /// </summary>
    public class CalculationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalculationInfo"/> class.
        /// </summary>
        /// <param name="calculationType">The calculationType.</param>
        /// <param name="regulation">The regulation.</param>
        /// <param name="isSupportedForCPU">if set to <c>true</c> [is supported for CPU].</param>
        /// <param name="isSupportedForGPU">if set to <c>true</c> [is supported for GPU].</param>
        /// <param name="isSupportedForReport">if set to <c>true</c> [is supported for report].</param>
        /// <param name="isSelected">if set to <c>true</c> [is selected].</param>
        public CalculationInfo(
            Helper.CalculationType calculationType,
            Helper.Regulations regulation,
            bool isSupportedForCPU = false,
            bool isSupportedForGPU = false,
            bool isSupportedForReport = false,
            bool isSelected = false)
        {
            this.CalculationType = calculationType;
            this.Regulation = regulation;
            this.IsSupportedForCPUCalculation = isSupportedForCPU;
            this.IsSupportedForGPUCalculation = isSupportedForGPU;
            this.IsSupportedForReport = isSupportedForReport;
            this.IsSelected = isSelected;
        }

        /// <summary>
        /// Gets or sets the CalculationType.
        /// </summary>
        public Helper.CalculationType CalculationType { get; set; }

        /// <summary>
        /// Gets or sets the regulation.
        /// </summary>
        public Helper.Regulations Regulation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is supported for cPU.
        /// </summary>
        public bool IsSupportedForCPUCalculation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is supported for gPU.
        /// </summary>
        public bool IsSupportedForGPUCalculation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is supported for report.
        /// </summary>
        public bool IsSupportedForReport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the entities count.
        /// </summary>
        public int EntitiesCount { get; set; }

        /// <summary>
        /// Gets the name of the calculation.
        /// </summary>
        public string CalculationName => this.GetDisplayName();

        /// <summary>
        /// Gets the name of the regulation.
        /// </summary>
        public string RegulationName
        {
            get
            {
                // These calculation types are not tied to a regulation, so the grid shows a dash
                // instead of the stored Regulation value.
                switch (this.CalculationType)
                {
                    case Helper.CalculationType.ROL:
                    case Helper.CalculationType.Spot:
                    case Helper.CalculationType.PointInTime:
                    case Helper.CalculationType.Solar:
                        return "-";
                    default:
                        return RegulationInfo.GetDisplayName(this.Regulation);
                }
            }
        }

        /// <summary>
        /// Display names for the report and selection lists; types without a case show their enum
        /// name as is.
        /// </summary>
        private string GetDisplayName()
        {
            switch (this.CalculationType)
            {
                case Helper.CalculationType.Spot:
                    return "ROL Spot";
                case Helper.CalculationType.PointInTime:
                    return "Point In Time";
                case Helper.CalculationType.Solar:
                    return "Solar Radiation";
                case Helper.CalculationType.PartO:
                    return "PartO SM";
                case Helper.CalculationType.ALL:
                case Helper.CalculationType.AMENITY:
                case Helper.CalculationType.SUNPATH:
                    // ALL, AMENITY and SUNPATH are upper-case enum names, so only these are passed
                    // through FirstLetterToUpperCase.
                    return Helper.FirstLetterToUpperCase(this.CalculationType.ToString());
                default:
                    return this.CalculationType.ToString();
            }
        }
    }
}
