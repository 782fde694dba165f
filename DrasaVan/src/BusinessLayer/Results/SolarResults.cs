/*
 * Builds the default legend for solar results: one Kwh/m2 scale from 0 to 1000. It has only two
 * stops, grey at the minimum and green at the maximum, so the colour runs straight between them.
 * Each entry carries only a colour and a value, with no scale index.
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
    public class SolarResults : CalculationResults
    {
        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>{"Kwh/m2"};

            LegendRange r = new LegendRange(0, 1000);
            // With only two stops, values between 0 and 1000 fall between grey and green.
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Gray.ToArgb(), r.Min),
                new LegendColors(Color.Green.ToArgb(), r.Max)
            };

            List<LegendRange> minMaxRanges = new List<LegendRange>{ r };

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
