using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;

namespace DrasaVan.BusinessLayer.Results
{
    // The Ratio legend that LegendSettings.Load keeps with at least 11 bands.
    public class RatioResults : CalculationResults
    {
        /// <summary>
        /// Default legend has 11 bands for the ratios 0, 0.1 ... 1, from red up to green.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            LegendRange r = new LegendRange(0, 1);
            List<LegendColors> colors = Enumerable.Range(0, 11)
                .Select(i => new LegendColors(LegendSettings.GetMidColor(i / 10.0, Color.Red, Color.Green).ToArgb(), i / 10.0))
                .ToList();

            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = new List<string> { "" }, MinMaxRanges = new List<LegendRange> { r }, RatioMinMaxRange = r };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }
    }
}
