/*
 * Builds the default colour legend for ROL daylight factor results; all other behaviour comes from
 * ROLResults.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using System.Collections.Generic;
using System.Drawing;

namespace DrasaVan.BusinessLayer.Results
{
    class ROLDFResults : ROLResults
    {
        /// <summary>
        /// Default legend is a gradient from blue at 0 to yellow at 0.2 percent.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>
            {
                "%"
            };

            // Both colour stops below read r.Min and r.Max, so changing this range also moves the
            // gradient ends.
            LegendRange r = new LegendRange(0, 0.2);
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Blue.ToArgb(), r.Min),
                new LegendColors(Color.FromArgb(242, 232, 104).ToArgb(), r.Max)
            };

            // One range lines up with the single "%" unit above.
            List<LegendRange> minMaxRanges = new List<LegendRange> { r };
            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = units, MinMaxRanges = minMaxRanges };

            // Both the legend values and the band colours are keyed by the inherited calcType.
            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }
    }
}
