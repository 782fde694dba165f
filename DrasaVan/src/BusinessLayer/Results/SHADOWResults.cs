/*
 * Builds the default legend for shadow results: one scale in minutes from 60 to 600. Ten colour
 * stops, one every 60 minutes, run from yellow at 60 through reds and magentas to blue at 600.
 * Unlike the multi-scale legends, each LegendColors entry here is built with only a colour and a
 * value, with no scale index.
 */
using System.Collections.Generic;
using System.Drawing;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    public class SHADOWResults : CalculationResults
    {
        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>
            {
                "Minutes"
            };

            // The range starts at 60, not 0, so r.Min marks the first stop at 60 minutes.
            LegendRange r = new LegendRange(60, 600);
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Yellow.ToArgb(), r.Min),
                new LegendColors(Color.FromArgb(255, 255, 191, 0).ToArgb(), 120),
                new LegendColors(Color.FromArgb(255, 255, 127, 0).ToArgb(), 180),
                new LegendColors(Color.Red.ToArgb(), 240),
                new LegendColors(Color.FromArgb(255, 165, 0, 82).ToArgb(), 300),
                new LegendColors(Color.FromArgb(255, 255, 0, 127).ToArgb(), 360),
                new LegendColors(Color.FromArgb(255, 0, 165, 165).ToArgb(), 420),
                new LegendColors(Color.FromArgb(255, 0, 127, 255).ToArgb(), 480),
                new LegendColors(Color.FromArgb(255, 0, 41, 165).ToArgb(), 540),
                new LegendColors(Color.Blue.ToArgb(), r.Max)
            };

            List<LegendRange> minMaxRanges = new List<LegendRange>
            {
                r
            };

            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = units, MinMaxRanges = minMaxRanges };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }
    }
}
