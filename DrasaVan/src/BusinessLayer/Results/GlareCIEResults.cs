/*
 * Builds the default legend for CIE glare results, which holds three separate scales inside a
 * single colour list. Each LegendColors entry carries a third argument, 0, 1 or 2, that matches
 * the position of its range in minMaxRanges and its unit in units. Scale 0 is luminance in cd/m2
 * from 0 to 500. Scale 1 has six sun-path month colours, and scale 2 has twenty-four hour colours,
 * both from private helpers.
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
    public class GlareCIEResults : CalculationResults
    {
        public override CalculationTypeLegend GetDefaultLegend()
        {
            // There is one unit per range and in the same order. The two sun-path scales have
            // empty units because their values are indices, not measurements.
            List<string> units = new List<string>
            {
                "cd/m2",
                "",
                "",
            };

            LegendRange r = new LegendRange(0, 500);
            List<Color> monthColors = GetDefaultSunpathMonthColors();
            List<Color> hourColors = GetDefaultSunpathHourColors();

            // Eleven stops, 50 cd/m2 apart, from r.Min (0) to r.Max (500). They run from blue
            // through magenta and red to yellow, all tagged with scale 0.
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Blue.ToArgb(),r.Min,0),
                new LegendColors(Color.FromArgb(0, 41, 165).ToArgb(),50,0),
                new LegendColors(Color.FromArgb(0, 127, 255).ToArgb(),100,0),
                new LegendColors(Color.FromArgb(0, 165, 165).ToArgb(),150,0),
                new LegendColors(Color.FromArgb(0, 165, 124).ToArgb(),200,0),
                new LegendColors(Color.FromArgb(255, 0, 127).ToArgb(),250,0),
                new LegendColors(Color.FromArgb(165, 0, 82).ToArgb(),300,0),
                new LegendColors(Color.Red.ToArgb(),350,0),
                new LegendColors(Color.FromArgb(255, 127, 0).ToArgb(),400,0),
                new LegendColors(Color.FromArgb(255, 191, 0).ToArgb(),450,0),
                new LegendColors(Color.Yellow.ToArgb(),r.Max,0)
            };

            // Range 0 to 5 matches the six month colours, which are added below with indices 0
            // through 5.
            LegendRange rSunPath1 = new LegendRange(0, 5);

            for (int i = 0; i < monthColors.Count; i++)
                colors.Add(new LegendColors(monthColors[i].ToArgb(), i, 1));

            // Range 0 to 23 matches the 24 hour colours: 3 + 19 + 2 entries from
            // GetDefaultSunpathHourColors.
            LegendRange rSunPath2 = new LegendRange(0, 23);

            for (int i = 0; i < hourColors.Count; i++)
                colors.Add(new LegendColors(hourColors[i].ToArgb(), i, 2));

            List<LegendRange> minMaxRanges = new List<LegendRange>
            {
                r,
                rSunPath1,
                rSunPath2
            };

            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = units, MinMaxRanges = minMaxRanges };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }

        /// <summary>
        /// Six colours, one per index 0 to 5 on the month scale. The count must stay in step with
        /// rSunPath1.
        /// </summary>
        private List<Color> GetDefaultSunpathMonthColors()
        {
            return new List<Color>
            {
                Color.FromArgb(75, 0, 130),
                Color.FromArgb(0, 0, 255),
                Color.FromArgb(0, 255, 0),
                Color.FromArgb(255, 0, 0),
                Color.FromArgb(255, 127, 0),
                Color.FromArgb(255,255,0)
            };
        }

        private List<Color> GetDefaultSunpathHourColors()
        {
            // Hours 0, 1 and 2 are black.
            List<Color> hourColors = new List<Color> { Color.Black, Color.Black, Color.Black };
            // These 19 colours cover hours 3 through 21 in order.
            hourColors.AddRange(new List<Color>
            {
                Color.FromArgb(0, 0, 255),
                Color.FromArgb(0, 41, 165),
                Color.FromArgb(0, 127, 255),
                Color.FromArgb(0, 165, 165),
                Color.FromArgb(255, 0, 127),
                Color.FromArgb(165, 0, 82),
                Color.FromArgb(255, 0, 0),
                Color.FromArgb(255, 127, 0),
                Color.FromArgb(255, 191, 0),
                Color.FromArgb(255, 255, 0),
                Color.FromArgb(59, 82, 164),
                Color.FromArgb(0, 165, 82),
                Color.FromArgb(49, 106, 178),
                Color.FromArgb(169, 207, 56),
                Color.FromArgb(191, 0, 255),
                Color.FromArgb(0, 255, 127),
                Color.FromArgb(47, 76, 38),
                Color.FromArgb(255, 0, 255),
                Color.FromArgb(0, 255, 0)
            });
            // Hours 22 and 23 are black, which brings the list to exactly 24 entries for the 0 to
            // 23 range.
            hourColors.AddRange(new List<Color> { Color.Black, Color.Black });
            return hourColors;
        }
    }
}
