/*
 * Builds the text label and default colour legend for daylight-factor results on a room.
 * GetResultLabel reads the label flags, picks self-test or regular results, and asks the subclass
 * for the existing and proposed text through GetResultToShow. It then joins that text with
 * optional "DF <ResultType>" prefixes. GetDefaultLegend returns one percentage scale from 0 to 5,
 * which each subclass inherits unchanged.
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
    /// <summary>
    /// Subclasses must supply GetResultToShow, which formats one group's value, and ResultType,
    /// which is used inside every prefix.
    /// </summary>
    abstract class DFResults : CalculationResults
    {
        /// <summary>
        /// A new array is built on every read, so a caller that changes it does not affect later
        /// reads.
        /// </summary>
        public override int[] LabelRows
        {
            get
            {
                return new int[]
                {
                    1,1,0
                };
            }
        }

        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool showExisting = ld.existing;
            bool showProposed = ld.proposed;
            bool showFailiures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            string str = "";
            DFResultDetails resPr;
            string pre = hidePrefixes ? "" : "DF " + ResultType + ": ";
            Room room = ent as Room;

            // Once a regulation is set, existing values are never shown. A request for both groups
            // becomes proposed-only, and a request for existing-only falls through every branch
            // below and returns an empty string.
            if (Regulation != Regulations.Undefined)
                showExisting = false;

            // Only the proposed-only case reads self-test results. Every other combination,
            // including one with no group shown, reads GetResults.
            if (showProposed && !showExisting)
                resPr = GetSelftestResults(room) as DFResultDetails;
            else
                resPr = GetResults(room) as DFResultDetails;

            // Both texts are built before the flags are checked, so GetResultToShow runs for both
            // groups even when only one is displayed.
            string txtEx = GetResultToShow(resPr, GROUPS.EXISTING);
            string txtPr = GetResultToShow(resPr, GROUPS.PROPOSED);
            bool formatTextRed = false;
            string nl = TextDal.NewLine;

            if (showExisting && !showProposed)
            {
                str = pre + txtEx + nl;
            }
            else if (showProposed && !showExisting)
            {
                str = pre + txtPr + nl;
                // Any PassOrFail other than 1, whether 0 or -1, counts as a failure and turns the
                // label red.
                formatTextRed = showFailiures && !(resPr.PassOrFail == 1);
            }
            else if (showExisting & showProposed)
            {
                string pre2 = hidePrefixes ? "" : "DF " + ResultType + " Ex: ";
                string pre3 = hidePrefixes ? "" : "DF " + ResultType + " Pr: ";

                str = pre2 + txtEx + nl + pre3 + txtPr + nl;
                // In the combined case the pass state comes from one result object, so the
                // existing and proposed lines share a single red-or-not decision.
                formatTextRed = showFailiures && !(resPr.PassOrFail == 1);
            }

            if (formatTextRed)
                str = TextDal.ColourText(str, 1);

            return str;
        }

        /// <summary>
        /// A single "%" scale from 0 to 5. Black sits at 0 and the next stop at 0.1, so only values
        /// very near zero draw black, and whole-percent stops from 1 to 5 lighten step by step.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>
            {
                "%",
            };

            LegendRange r = new LegendRange(0, 5);
            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Black.ToArgb(), 0),
                new LegendColors(Color.FromArgb(102, 102, 52).ToArgb(), 0.1),
                new LegendColors(Color.FromArgb(152, 153, 51).ToArgb(), 1),
                new LegendColors(Color.FromArgb(197, 203, 55).ToArgb(), 2),
                new LegendColors(Color.FromArgb(238, 240, 43).ToArgb(), 3),
                new LegendColors(Color.FromArgb(253, 254, 149).ToArgb(), 4),
                new LegendColors(Color.FromArgb(255, 254, 223).ToArgb(), 5)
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

        /// <summary>
        /// Returns the display text for one group, EXISTING or PROPOSED, from the details that
        /// GetResultLabel already fetched.
        /// </summary>
        public abstract string GetResultToShow(DFResultDetails dfRD, GROUPS group);
        public abstract string ResultType { get; }
    }
}
