/*
 * Turns each window's two sky component values into VSC results. Index 0 holds the existing value
 * and index 1 the proposed value. A negative value means there is no result. A window passes when
 * its proposed value reaches the pass target or when the ratio of proposed to existing reaches the
 * ratio target. Both targets are read once from the BRE criterion and rounded. The public
 * overrides dispatch by entity type to private Window and Room overloads. Labels, counts, legend
 * indices and solid colours are all derived from those results. PassOrFail is 1 for pass, 0 for
 * fail and -1 for no result.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// VSC specific layer calculations. The class compares proposed and existing windows 
    /// by window to calculate passes and fails
    /// </summary>
    class VSCResults : CalculationResults, ISolidResults
    {
        /// <summary>
        /// The absolute proposed value a window must reach, rounded to RoundingPrecision in the
        /// constructor.
        /// </summary>
        private double passTarget;
        /// <summary>
        /// The threshold for the proposed-to-existing ratio, rounded in the same way.
        /// </summary>
        private double ratioTarget;
        private VSCBRECriterion criterion;

        public override Helper.Regulations Regulation { get { return Helper.Regulations.TALDETEC209; } }
        /// <summary>
        /// The criterion is looked up again on each access. The constructor copies its targets into
        /// fields, so later changes to the criterion do not reach this instance.
        /// </summary>
        public override AssessmentCriterion Criterion { get { return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.VSC, Helper.Regulations.BRE); } }
        public override int[] LabelRows
        {
            get { return new [] { 1, 1, 1 }; }
        }

        public VSCResults()
        {
            // Both targets are copied here as rounded doubles, and every later comparison uses
            // these copies.
            criterion = Criterion as VSCBRECriterion;
            passTarget = Helper.Round(criterion.PassTarget, RoundingPrecision);
            ratioTarget = Helper.Round(criterion.RatioTarget, RoundingPrecision);
        }

        /// <summary>
        /// Builds one of three label forms, depending on which of existing and proposed are
        /// requested. When neither flag is set the label is empty. Labels that fail are coloured
        /// red only when showFailures is set.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing;
            bool proposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            string txt = "";
            Window w = ent as Window;

            // Both values are formatted up front, although the single-value forms use only one of
            // them.
            string cExisting = CreateLabel(w.SkyComponents[0], 0, "F2", "N/R");
            string cProposed = CreateLabel(w.SkyComponents[1], 0, "F2", "N/R");
            bool isLabelFailed = false;
            string br = TextDal.NewLine;

            if (existing && !proposed)
            {
                txt = (hidePrefixes ? "" : "VSC: ") + cExisting + br;
                // The existing-only form fails on the rounded existing value against the pass
                // target alone; no ratio is involved.
                isLabelFailed = showFailures && Helper.Round(w.SkyComponents[0], RoundingPrecision) < passTarget;
            }
            else if (proposed && !existing)
            {
                ResultDetails selftestResults = GetSelftestResults(w);
                txt = (hidePrefixes ? "" : "VSC: ") + cProposed + br;
                // The proposed-only form uses the self test, which ignores the existing value.
                isLabelFailed = showFailures && selftestResults.PassOrFail != 1;
            }
            else if (existing && proposed)
            {
                ResultDetails result = GetResults(w);
                // The ratio shows N/R when both values are missing or the ratio is negative.
                // Otherwise it is printed with two decimals, so 0.8123 shows as "0.81".
                string ratio = result.Existing < 0 && result.Proposed < 0 || result.Ratio < 0 ? "N/R" : string.Format("{0:0.00}", result.Ratio);
                string existingPrefix = hidePrefixes ? "" : "VSC Ex: ";
                string proposedPrefix = hidePrefixes ? "" : "VSC Pr: ";
                string ratioPrefix = hidePrefixes ? "" : "P/E: ";

                txt = existingPrefix + cExisting + br + proposedPrefix + cProposed + br + ratioPrefix + ratio + br;
                isLabelFailed = showFailures && result.PassOrFail != 1;
            }

            if (isLabelFailed)
            {
                // Colouring happens after all lines are joined, so a failing combined label is red
                // in all three lines.
                txt = TextDal.ColourText(txt, (int)Helper.TextColourIndex.Red);
            }
            return txt;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            // The default legend covers 0 to 27 % and a ratio range of 0 to 0.8. The four bands
            // pair the values 0, 5, 15 and 27 with the ratio values 0, 0.6, 0.7 and 0.8, running
            // from red through orange and yellow to green.
            List<string> units = new List<string>() { "%" };

            LegendRange range = new LegendRange(0, 27);
            LegendRange ratioRange = new LegendRange(0, 0.8);
            LegendLossGainColors lossGainColors = new LegendLossGainColors(Color.Red, Color.Green);
            List<LegendColors> bandLegend = new List<LegendColors>()
            {
                new LegendColors(Color.Red.ToArgb(), range.Min, Color.Red.ToArgb(), 0),
                new LegendColors(Color.Orange.ToArgb(), 5, Color.Orange.ToArgb(), 0.6),
                new LegendColors(Color.Yellow.ToArgb(), 15, Color.Yellow.ToArgb(), 0.7),
                new LegendColors(Color.Green.ToArgb(), range.Max, Color.Green.ToArgb(), 0.8)
            };

            LegendInfo calcLegend = new LegendInfo(calcType, bandLegend);

            LegendMinMaxValues minMaxValues = new LegendMinMaxValues()
            {
                Units = units,
                MinMaxRanges = new List<LegendRange>() { range },
                RatioMinMaxRange = ratioRange,
                LossGainColors = lossGainColors
            };

            CalculationTypeLegend cLegend = new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = minMaxValues,
                BandLegendColors = calcLegend
            };

            return cLegend;
        }

        public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            // The pass/fail colours are built from the rounded targets and the criterion's
            // tolerance.
            return new LegendInfo()
            {
                Key = Helper.CalculationType.VSC,
                Values = GetPassFailColors(legendPassFailColors, passTarget, ratioTarget, criterion.PassTolerance)
            };
        }

        /// <summary>
        /// Returns a band index from 2 down to 0, taking the first threshold reached from the top.
        /// Rooms also pass a band when groupResultValue reaches RatioValue, or when
        /// extraResultValue1 reaches ExPrValue. Other groups compare groupResultValue with
        /// ExPrValue only. For example, with ExPrValue thresholds of 25 at index 2 and 20 at index
        /// 1, a value of 22 gives 1.
        /// </summary>
        public override int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, Helper.GROUPS group, Vector normal)
        {
            // When Values is null, the lifted comparison is false, so the guard passes. The
            // indexing below then throws, and the catch returns -1.
            if (passFailLegendInfo == null || passFailLegendInfo.Values?.Count < 3)
            {
                return -1;
            }

            try
            {
                int idx;
                if (group == Helper.GROUPS.ROOM)
                {
                    if (extraResultValue1 >= passFailLegendInfo.Values[2].ExPrValue || groupResultValue >= passFailLegendInfo.Values[2].RatioValue)
                    {
                        idx = 2;
                    }
                    else if (extraResultValue1 >= passFailLegendInfo.Values[1].ExPrValue || groupResultValue >= passFailLegendInfo.Values[1].RatioValue)
                    {
                        idx = 1;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
                else
                {
                    if (groupResultValue >= passFailLegendInfo.Values[2].ExPrValue)
                    {
                        idx = 2;
                    }
                    else if (groupResultValue >= passFailLegendInfo.Values[1].ExPrValue)
                    {
                        idx = 1;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
                return idx;
            }
            catch (System.Exception e)
            {
                // Any exception is only logged, and the method then falls through to -1.
                Helper.Logger.Log(e.Message);
            }

            return -1;
        }

        /// <summary>
        /// Only windows and rooms have results; any other entity gives null.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Window)
            {
                return GetResults(ent as Window);
            }
            if (ent is Room)
            {
                return GetResults(ent as Room);
            }
            return null;
        }

        /// <summary>
        /// A room has no separate self test, so its full result is returned.
        /// </summary>
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            if (ent is Window)
            {
                return GetSelftestResults(ent as Window);
            }
            if (ent is Room)
            {
                return GetResults(ent as Room);
            }
            return null;
        }

        /// <summary>
        /// The type of the first element chooses the overload. OfType then drops the others, so in
        /// a mixed list only entries of that first type are counted.
        /// </summary>
        public override int GetCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }
            if (ents[0] is Window)
            {
                return GetCount(ents.OfType<Window>().ToList(), passOrfail);
            }
            if (ents[0] is Room)
            {
                return GetCount(ents.OfType<Room>().ToList(), passOrfail);
            }
            return 0;
        }

        /// <summary>
        /// Only windows are counted; a room list gives 0.
        /// </summary>
        public override int GetSelftestCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }
            if (ents[0] is Window)
            {
                return GetSelftestCount(ents.OfType<Window>().ToList(), passOrfail);
            }
            return 0;
        }

        public override int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }
            if (ents[0] is Window)
            {
                return GetFailuresCount(ents.OfType<Window>().ToList(), minfactor, maxfactor);
            }
            if (ents[0] is Room)
            {
                return GetFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            }
            return 0;
        }

        private ResultDetails GetResults(Window w)
        {
            // Both values are rounded before the ratio and the pass test, so these use the same
            // figures the label shows.
            ResultDetails r = new ResultDetails();
            r.Existing = Helper.Round(w.SkyComponents[0], RoundingPrecision);
            r.Proposed = Helper.Round(w.SkyComponents[1], RoundingPrecision);
            // Both values missing give no ratio (-1), as the label shows N/R for them.
            r.Ratio = r.Existing < 0 && r.Proposed < 0 ? -1 : Helper.Ratio(r.Proposed, r.Existing, RoundingPrecision);
            // Either value missing makes the result -1, even when a ratio was computed. Otherwise
            // either test alone passes. With existing 20 and proposed 15, the window passes if 15
            // reaches passTarget or the ratio reaches ratioTarget.
            r.PassOrFail = r.Existing < 0 || r.Proposed < 0 ? -1 : r.Proposed >= passTarget || r.Ratio >= ratioTarget ? 1 : 0;
            r.WrapCalcInfo(w, Helper.CalculationType.VSC);
            return r;
        }

        /// <summary>
        /// Judges the proposed value alone against the pass target. Existing and Ratio stay at
        /// their defaults.
        /// </summary>
        private ResultDetails GetSelftestResults(Window w)
        {
            ResultDetails r = new ResultDetails();
            r.Proposed = Helper.Round(w.SkyComponents[1], RoundingPrecision);
            r.PassOrFail = r.Proposed < 0 ? -1 : r.Proposed >= passTarget ? 1 : 0;
            r.WrapCalcInfo(w, Helper.CalculationType.VSC);
            return r;
        }

        private int GetCount(List<Window> wins, int passOrfail)
        {
            int count = 0;
            foreach (Window w in wins)
            {
                if (GetResults(w).PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetSelftestCount(List<Window> wins, int passOrfail)
        {
            int count = 0;
            foreach (Window w in wins)
            {
                if (GetSelftestResults(w).PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetFailuresCount(List<Window> wins, double minfactor, double maxfactor)
        {
            int count = 0;
            foreach (Window w in wins)
            {
                ResultDetails r = GetResults(w);
                // The ratio is turned into a loss. A failing window with ratio 0.65 has loss 0.35
                // and is counted for the band minfactor 0.3, maxfactor 0.4. Upper bounds are
                // exclusive, so a loss of exactly 0.4 falls in the next band.
                r.Ratio = 1 - r.Ratio;
                if (r.PassOrFail == 0 && r.Ratio >= minfactor && r.Ratio < maxfactor)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A room result is the plain mean over windows with a positive existing value and a
        /// proposed value (0 included, a failure as for the window itself). Windows with a missing
        /// value or an existing value of 0 are skipped, and the room is -1 when none qualify.
        /// Existing is left unset.
        /// </summary>
        private ResultDetails GetResults(Room r)
        {
            ResultDetails results = new ResultDetails();
            if (r.Windows.HasNoElement())
            {
                results.PassOrFail = -1;
                return results;
            }

            int count = 0;
            foreach (Window w in r.Windows)
            {
                if (w.SkyComponents[0] > 0 && w.SkyComponents[1] >= 0)
                {
                    // The ratios are summed per window, and each proposed value is rounded before
                    // being summed.
                    results.Ratio += Helper.Ratio(w.SkyComponents[1], w.SkyComponents[0], RoundingPrecision);
                    results.Proposed += Helper.Round(w.SkyComponents[1], RoundingPrecision);
                    count++;
                }
            }

            if (count == 0)
            {
                results.PassOrFail = -1;
                return results;
            }

            // Two qualifying windows with proposed values 10 and 20 and ratios 0.5 and 1.0 give 15
            // and 0.75. The pass test uses these means, so a room can pass while one of its
            // windows fails.
            results.Proposed = results.Proposed / (double)count;
            results.Ratio = results.Ratio / (double)count;            
            results.PassOrFail = results.Proposed >= passTarget || results.Ratio >= ratioTarget ? 1 : 0;

            return results;
        }

        private int GetCount(List<Room> rooms, int passOrfail)
        {
            int count = 0;
            foreach (Room r in rooms)
            {
                if (GetResults(r).PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;
            foreach (Room r in rooms)
            {
                // A room with no qualifying window keeps Ratio 0, which becomes a loss of 1. Its
                // PassOrFail of -1 still keeps it out of the count.
                ResultDetails res = GetResults(r);
                res.Ratio = 1 - res.Ratio;
                if (res.PassOrFail == 0 && res.Ratio >= minfactor && res.Ratio < maxfactor)
                {
                    count++;
                }
            }
            return count;
        }

        #region solid
        double ISolidResults.GetPassTarget(Helper.GROUPS group)
        {
            // Rooms are judged against the ratio target, and every other group against the
            // absolute pass target.
            return group == Helper.GROUPS.ROOM ? ratioTarget : passTarget;
        }
        Helper.LegendMode ISolidResults.GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }
        SolidColour ISolidResults.GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            // A non-window, or a window with both values missing, is drawn transparent.
            Window window = entity as Window;
            if (window == null || (window.SkyComponents[0] < 0 && window.SkyComponents[1] < 0))
            {
                return SolidColour.Transparent;
            }

            double groupResultValue;
            bool isResultPass, isPassTarget;
            // The tolerance lowers the absolute target as is, and lowers the ratio target by one
            // hundredth of it. A tolerance of 2 lowers the ratio target by 0.02. isPassTarget
            // marks results that fail but fall within these lowered targets.
            double passTarget2 = passTarget - criterion.PassTolerance;
            double ratioTarget2 = ratioTarget - criterion.PassTolerance / 100;

            if (group == Helper.GROUPS.BOTH)
            {
                ResultDetails results = GetResults(window);
                groupResultValue = results.Ratio;
                isResultPass = results.PassOrFail == 1;
                isPassTarget = results.Proposed >= passTarget2 || results.Ratio >= ratioTarget2;
                // A passing window whose ratio is above 1 gets the gain colour at once, whatever
                // the legend mode.
                if (isResultPass && results.Ratio > 1)
                {
                    return GainSolidColor;
                }
            }
            else if (group == Helper.GROUPS.EXISTING)
            {
                // Existing alone is judged only on the rounded existing value against the absolute
                // target.
                double sky1Result = Helper.Round(window.SkyComponents[0], RoundingPrecision);
                groupResultValue = sky1Result;
                isResultPass = sky1Result >= passTarget;
                isPassTarget = sky1Result >= passTarget2;
            }
            else if (group == Helper.GROUPS.PROPOSED)
            {
                ResultDetails res = GetSelftestResults(window);
                groupResultValue = res.Proposed;
                isResultPass = res.Proposed >= passTarget;
                isPassTarget = res.Proposed >= passTarget2;
            }
            else
            {
                return SolidColour.Transparent;
            }

            // Outside the default pass/fail mode, failing results take their band colour from the
            // legend. Passing results, and every result in the default mode, take a pass/fail
            // colour.
            if (legendMode != Helper.LegendMode.PASS_FAIL_DEFAULT && !isResultPass)
            {
                int colourIndexNeeded = GetBandResultLegendIndex(calcTypeLegendInfo, groupResultValue, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[colourIndexNeeded].Key, true, calcTypeLegendInfo.LegendResults[colourIndexNeeded].Color);
            }

            return GetPassFailSolidColour(isResultPass, isPassTarget);
        }
        #endregion
    }
}
