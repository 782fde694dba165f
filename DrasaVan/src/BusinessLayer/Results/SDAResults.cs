/*
 * Shared base for spatial daylight autonomy (SDA) results. SDAResultDetails holds the per-room
 * values, and SDAResults supplies the default label and legend. The label shows the proposed area
 * percentage alone and turns red when the result did not pass. The legend carries two scales in
 * one colour list: hour percentage (index 0) and lux (index 1). Subclasses such as the BREEAM one
 * fill the details and may replace the label.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Drawing;

namespace DrasaVan.BusinessLayer.Results
{
    public class SDAResultDetails : ResultDetails
    {
        public double RoomArea;
        public double CalculationArea;
        public double OccupiedHours;
        public int AchievedCredit;
        public double PercentOfAreaPr;
        public double TargetLux;
        public double AvgLux;
        public double HrPerYr;
        public double AreaToComply;
        public double MedianLux;

        /// <summary>
        /// A negative area percentage marks a result that was not computed and reads "N/R".
        /// Otherwise any non-zero credit reads "Yes".
        /// </summary>
        public virtual string AchievedCreditText
        {
            get
            {
                if (PercentOfAreaPr < 0)
                    return "N/R";
                return AchievedCredit == 0 ? "No" : "Yes";
            }
        }
    }

    abstract class SDAResults : CalculationResults
    {
        public override int[] LabelRows
        {
            get
            {
                return new int[]
                {
                    0,1,0
                };
            }
        }

        /// <summary>
        /// Only the proposed flag matters. The existing flag is read but not used, and the text is
        /// one line formatted with "P0", the .NET percent format with no decimals.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool showEx = ld.existing;
            bool showP = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            string str = "";
            Room room = ent as Room;

            if (showP)
            {
                var res = GetResults(room) as SDAResultDetails;
                string l = CreateLabel(res.PercentOfAreaPr, 0, "P0","N/R");
                str = (hidePrefixes ? "" : "SDA: ") + l + TextDal.NewLine;

                // Any PassOrFail other than 1, including the -1 not-computed state, colours the
                // line red when failures are shown.
                if (showFailures && !(res.PassOrFail == 1))
                    str = TextDal.ColourText(str, 1);
            }

            return str;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>
            {
                "Hour %",
                "Lux"
            };

            // Hour-% scale from 0 to 50 and lux scale from 0 to 300, in the same order as units.
            LegendRange rHour = new LegendRange(0, 50);
            LegendRange rLux = new LegendRange(0, 300);
            // Index 0 is a plain grey-to-green gradient across 0 to 50. Index 1 has eight lux
            // stops up to 750, so the stops at 500 and 750 sit above the 300 range maximum.
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Gray.ToArgb(),rHour.Min,0),
                new LegendColors(Color.Green.ToArgb(),rHour.Max,0),

                new LegendColors(Color.Gray.ToArgb(),0,1),
                new LegendColors(Color.FromArgb(0, 136, 136).ToArgb(),50,1),
                new LegendColors(Color.FromArgb(0, 183, 183).ToArgb(),100,1),
                new LegendColors(Color.FromArgb(0, 217, 217).ToArgb(),150,1),
                new LegendColors(Color.FromArgb(0, 253, 253).ToArgb(),200,1),
                new LegendColors(Color.FromArgb(66, 255, 255).ToArgb(),300,1),
                new LegendColors(Color.FromArgb(111, 255, 255).ToArgb(),500,1),
                new LegendColors(Color.FromArgb(196, 255, 255).ToArgb(),750,1)
            };

            List<LegendRange> minMaxRanges = new List<LegendRange>
            {
                rHour,
                rLux,
            };

            // Both ModeBand and ModeGradient are set to 0 here, while the other legends in these
            // files leave them unset.
            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = units, ModeBand = 0, ModeGradient = 0, MinMaxRanges = minMaxRanges };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }
    }
}
