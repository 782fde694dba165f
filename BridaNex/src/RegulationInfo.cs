namespace BridaNex
{
    using System.Collections.Generic;

    /// <summary>
    /// The regulation info.
    /// </summary>
    public class RegulationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegulationInfo"/> class.
        /// </summary>
        /// <param name="regulation">The regulation.</param>
        public RegulationInfo(Helper.Regulations regulation)
        {
            // Calculations is left null until set; CalculationsCount copes with that by reporting
            // zero.
            this.Regulation = regulation;
        }

        /// <summary>
        /// Gets or sets the Regulation.
        /// </summary>
        public Helper.Regulations Regulation { get; set; }

        /// <summary>
        /// Gets or sets the calculations.
        /// </summary>
        public List<CalculationInfo> Calculations { get; set; }

        /// <summary>
        /// Gets the number of calculations.
        /// </summary>
        public int CalculationsCount => this.Calculations.HasElement() ? this.Calculations.Count : 0;

        /// <summary>
        /// Gets the name of the regulation.
        /// </summary>
        public string RegulationName => GetDisplayName(this.Regulation);

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="regulation">The regulation.</param>
        public static string GetDisplayName(Helper.Regulations regulation)
        {
            // Only BS_EN17037 gets a spaced display form; every other regulation shows its enum
            // name unchanged.
            return regulation == Helper.Regulations.BS_EN17037 ? "BS EN17037" : regulation.ToString();
        }
    }
}
