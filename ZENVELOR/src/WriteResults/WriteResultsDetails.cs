using static BridaNex.Helper;

namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// What the result writers read while they write one calculation's results: which slot of
    /// the grid-point results to show, how to scale and label it, and how to build the images.
    /// Filled by IWriteResultsState.InitCalcState.
    /// </summary>
    public class WriteResultsDetails
    {
        public int ResultIndex { get; set; }
        public double ResultMultiplier { get; set; } = 1;
        public int GroupIndex { get; set; }
        public bool IsHighMap { get; set; }
        public double FontSize { get; set; }
        public string LayerNameSuffix { get; set; } = string.Empty;
        public FilterMode InterpolationFilterMode { get; set; }
        /// <summary>Handed to CalculationBll.ProcessResult (the regulation post-processing).</summary>
        public object Options { get; set; }
    }
}
