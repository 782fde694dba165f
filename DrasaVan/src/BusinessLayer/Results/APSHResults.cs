/*
 * Works out annual sunlight pass/fail results, labels, colours and counts for windows and rooms.
 * Two builders do the core work: GetResults compares existing with proposed through a ratio and an
 * annual loss against the pass, ratio and loss targets, which the constructor reads once from the
 * criterion. GetSelftestResults checks only the proposed value against the pass target. Labels,
 * solid colours and counts all go through these builders, and labels also ask a WPSH results
 * instance for the winter target and winter results. A negative sunlight value means there is no
 * data and gives PassOrFail -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Annual probable sunlight hours results for windows and rooms. Each result compares existing
    /// and proposed values against the TALDETEC pass, ratio and annual-loss targets. Winter values are
    /// labelled from the WPSH results.
    /// </summary>
    class APSHResults : CalculationResults, ISolidResults
    {
        #region ISolidResults
        /// <summary>
        /// The ratio group is judged against the ratio target; every other group uses the pass
        /// target.
        /// </summary>
        double ISolidResults.GetPassTarget(GROUPS group) { return group == GROUPS.EXTRA_RESULT2 ? ratioTarget : passTarget; }
        LegendMode ISolidResults.GetLegendMode(LegendMode legendMode) { return legendMode; }
        /// <summary>
        /// Returns one of these: transparent when there is no data, the pass colour for ignored
        /// north-facing windows, the gain colour for an improving combined result, a band colour
        /// for failures outside pass/fail mode, and otherwise the pass/fail colour.
        /// </summary>
        SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode)
        {
            Window win = entity as Window;
            // A window counts as having no data only when all four summer and winter values are
            // negative; the annual values are not checked here.
            if (win == null || (win.SunlightSummerExisting < 0 && win.SunlightWinterExisting < 0 && win.SunlightSummerProposed < 0 && win.SunlightWinterProposed < 0))
            {
                return SolidColour.Transparent;
            }
            // This local reads the project setting live and hides the field of the same name.
            var ignoreNorthFacing = ProjectDetails.Instance.IgnoreNorthFace && win.IsNorthFacing;
            if (ignoreNorthFacing)
                return PassSolidColor;

            double solidValue;
            bool passOrFail, proposedIsGreater;
            double exValue = win.SunlightAnnualExisting, prValue = win.SunlightAnnualProposed;
            // Tolerance relaxes each target. For example, with a pass target of 25, a ratio target
            // of 0.8 and tolerance 1, the relaxed values are 24, 0.79, and a loss target of 4
            // raised to 5.
            double passValue = passTarget - criterion.PassTolerance;
            double ratioPassValue = ratioTarget - criterion.PassTolerance / 100;
            double lossPassValue = annualLossTarget + criterion.PassTolerance;
            // The combined group is coloured by the ratio. proposedIsGreater is set when any one
            // of the three relaxed checks holds.
            if (group == GROUPS.BOTH)
            {
                ResultDetails result = GetResults(win);
                solidValue = result.Ratio;
                passOrFail = result.PassOrFail == 1;
                proposedIsGreater = prValue >= passValue || result.Ratio >= ratioPassValue || exValue - prValue <= lossPassValue;
                // A ratio above 1 means the proposed value beats the existing one, so the gain
                // colour wins before any band or pass/fail colour.
                if (proposedIsGreater && result.Ratio > 1)
                {
                    return GainSolidColor;
                }
            }
            else if (group == GROUPS.EXISTING)
            {
                solidValue = exValue;
                // passOrFail uses the strict target, while proposedIsGreater uses the
                // tolerance-relaxed one. The pair lets GetPassFailSolidColour tell a marginal
                // result apart.
                passOrFail = exValue >= passTarget;
                proposedIsGreater = exValue >= passValue;
            }
            else if (group == GROUPS.PROPOSED)
            {
                solidValue = prValue;
                passOrFail = prValue >= passTarget;
                proposedIsGreater = prValue >= passValue;
            }
            else
            {
                return SolidColour.Transparent;
            }

            // Band colours are used only for failing values when the legend is not in PassFail
            // mode. Passing values, and every value in PassFail mode, fall through to the
            // pass/fail colour.
            if (legendMode != LegendMode.PassFail && !passOrFail)
            {
                // GetBandResultLegendIndex maps the group's value to a band entry, and that entry
                // supplies both the key and the colour.
                int index = GetBandResultLegendIndex(calcTypeLegendInfo, solidValue, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[index].Key, true, calcTypeLegendInfo.LegendResults[index].Color);
            }

            return GetPassFailSolidColour(passOrFail, proposedIsGreater);
        }
        #endregion ISolidResults

        public override Regulations Regulation => Regulations.TALDETEC;
        /// <summary>
        /// The targets come from the project's APSH criterion registered under Regulations.BRE. The
        /// constructor needs it to be an APSHBRECriterion.
        /// </summary>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.APSH, Regulations.BRE);
        public override int[] LabelRows => new int[] { 1, 1, 1 };

        /// <summary>
        /// The pass and ratio targets are rounded to RoundingPrecision once, at construction.
        /// </summary>
        private double passTarget;
        private double ratioTarget;
        /// <summary>
        /// The loss target is stored unrounded, in the criterion's own units.
        /// </summary>
        private double annualLossTarget;
        /// <summary>
        /// Captured at construction, so the labels do not see later changes to the project setting,
        /// whereas GetSolidColor reads the setting live.
        /// </summary>
        private bool ignoreNorthFacing = ProjectDetails.Instance.IgnoreNorthFace;
        private FacadeBll facadeBll;
        private APSHBRECriterion criterion;

        public APSHResults()
        {
            // If the criterion is not an APSHBRECriterion, this cast yields null and the following
            // lines throw.
            criterion = Criterion as APSHBRECriterion;
            facadeBll = new FacadeBll();
            passTarget = Round(criterion.PassTarget, RoundingPrecision);
            ratioTarget = Round(criterion.RatioTarget, RoundingPrecision);
            annualLossTarget = criterion.DifferenceTarget;
        }

        /// <summary>
        /// Any entity that is neither a Window nor a Room gets an empty label.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            if (ent is Window)
                return GetResultLabel(ent as Window, ld);
            else if (ent is Room)
                return GetResultLabel(ent as Room, ld);
            return "";
        }

        /// <summary>
        /// The label shows annual / winter value pairs in one of three layouts chosen by the
        /// existing and proposed flags; with neither flag set it is empty.
        /// </summary>
        private string GetResultLabel(Window win, LabelDetails ld)
        {
            bool existing = ld.existing;
            bool proposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            StringBuilder sb = new StringBuilder();
            string nl = TextDal.NewLine;
            // The WPSH results instance supplies the winter pass target and the winter pass/fail
            // results used below.
            CalculationResults solarWheelResults = GetInstance(CalculationType.WPSH, Regulations.TALDETEC, "meter");
            double solarwheelpssTarget = Helper.Round(solarWheelResults.Criterion.PassTarget, RoundingPrecision);
            // Each value is formatted with "T2", and CreateLabel is given "N/R" as its fallback
            // text.
            string exAnStr = CreateLabel(win.SunlightAnnualExisting, 0, "T2", "N/R");
            string prAnStr = CreateLabel(win.SunlightAnnualProposed, 0, "T2", "N/R");
            string exWiStr = CreateLabel(win.SunlightWinterExisting, 0, "T2", "N/R");
            string prWiStr = CreateLabel(win.SunlightWinterProposed, 0, "T2", "N/R");
            // Existing-only mode marks failures by comparing the raw existing values with the
            // strict targets, with no tolerance and no north-facing exemption.
            if (existing && !proposed)
            {
                if (showFailures && win.SunlightAnnualExisting < passTarget)
                {
                    exAnStr = TextDal.ColourText(exAnStr, 1);
                }
                if (showFailures && win.SunlightWinterExisting < solarwheelpssTarget)
                {
                    exWiStr = TextDal.ColourText(exWiStr, 1);
                }
                string prefix = hidePrefixes ? "" : "APSH: ";
                sb.Append(prefix + exAnStr + " / " + exWiStr + nl);
            }
            else if (proposed && !existing)
            {
                // Proposed-only mode marks failures with the self-test results, which check only
                // the proposed value against the pass target; the winter value uses the WPSH
                // self-test.
                if (showFailures && GetSelftestResults(win).PassOrFail != 1)
                {
                    prAnStr = TextDal.ColourText(prAnStr, 1);
                }
                solarWheelResults.GetSelftestResults(win);
                if (showFailures && solarWheelResults.GetSelftestResults(win).PassOrFail != 1)
                {
                    prWiStr = TextDal.ColourText(prWiStr, 1);
                }
                string prefix = hidePrefixes ? "" : "APSH: ";
                sb.Append(prefix + prAnStr + " / " + prWiStr + nl);
            }
            else if (existing & proposed)
            {
                ResultDetails exDetails = GetResults(win);
                ResultDetails solarWheelExDetails = solarWheelResults.GetResults(win);
                // A window is exempt only when the setting captured at construction is on and the
                // window itself faces north.
                bool ignoreNorthFacing = this.ignoreNorthFacing && win.IsNorthFacing;
                // A negative ratio, which is -1 when data is missing, shows as "N/R"; otherwise it
                // gets two decimals, so 0.8333 becomes "0.83".
                string exRatioStr = exDetails.Ratio < 0 ? "N/R": string.Format("{0:0.00}", exDetails.Ratio);
                string prRatioStr = solarWheelExDetails.Ratio < 0 ? "N/R" : string.Format("{0:0.00}", solarWheelExDetails.Ratio);
                // The annual check is red-marked when the combined existing/proposed result fails.
                // The winter check uses the WPSH result. North-facing windows are never
                // red-marked when the project ignores them.
                if (showFailures && !ignoreNorthFacing && GetResults(win).PassOrFail != 1)
                {
                    exAnStr = TextDal.ColourText(exAnStr, 1);
                    prAnStr = TextDal.ColourText(prAnStr, 1);
                    exRatioStr = TextDal.ColourText(exRatioStr, 1);
                }
                if (showFailures && !ignoreNorthFacing && solarWheelResults.GetResults(win).PassOrFail != 1)
                {
                    exWiStr = TextDal.ColourText(exWiStr, 1);
                    prWiStr = TextDal.ColourText(prWiStr, 1);
                    prRatioStr = TextDal.ColourText(prRatioStr, 1);
                }

                string exPrefix = hidePrefixes ? "" : "APSH Ex: ";
                string prPrefix = hidePrefixes ? "" : "APSH Pr: ";
                string ratioPrefix = hidePrefixes ? "" : "P/E: ";
                sb.Append(exPrefix + exAnStr + " / " + exWiStr + nl +
                          prPrefix + prAnStr + " / " + prWiStr + nl +
                          ratioPrefix + exRatioStr + " / " + prRatioStr + nl);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Works the same way as the window label, except that the proposed-only prefix here is
        /// "APSH Pr: ".
        /// </summary>
        private string GetResultLabel(Room room, LabelDetails ld)
        {
            bool existing = ld.existing;
            bool proposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;

            StringBuilder sb = new StringBuilder();
            CalculationResults solarWheelResults = GetInstance(CalculationType.WPSH, Regulations.TALDETEC, "meter");
            double solarwheelpssTarget = Helper.Round(solarWheelResults.Criterion.PassTarget, RoundingPrecision);
            string exAnStr = CreateLabel(room.SunlightAnnualEx, 0, "T2", "N/R");
            string exWiStr = CreateLabel(room.SunlightWinterEx, 0, "T2", "N/R");
            string prAnStr = CreateLabel(room.SunlightAnnualPr, 0, "T2", "N/R");
            string prWiStr = CreateLabel(room.SunlightWinterPr, 0, "T2", "N/R");
            string nl = TextDal.NewLine;
            if (existing && !proposed)
            {
                if (showFailures && room.SunlightAnnualEx < passTarget)
                {
                    exAnStr = TextDal.ColourText(exAnStr, 1);
                }
                if (showFailures && room.SunlightWinterEx < solarwheelpssTarget)
                {
                    exWiStr = TextDal.ColourText(exWiStr, 1);
                }
                string prefix = hidePrefixes ? "" : "APSH: ";
                sb.Append(prefix + exAnStr + " / " + exWiStr + nl);
            }
            else if (proposed && !existing)
            {
                if (showFailures && GetSelftestResults(room).PassOrFail != 1)
                {
                    prAnStr = TextDal.ColourText(prAnStr, 1);
                }
                if (showFailures && solarWheelResults.GetSelftestResults(room).PassOrFail != 1)
                {
                    prWiStr = TextDal.ColourText(prWiStr, 1);
                }
                sb.Append((hidePrefixes ? "" : "APSH Pr: ") + prAnStr + " / " + prWiStr + nl);
            }
            else if (existing & proposed)
            {
                ResultDetails exDetails = GetResults(room);
                ResultDetails solarWheelExDetails = solarWheelResults.GetResults(room);
                // A room is exempt only if it has at least one window and every window faces
                // north. HasElement stops an empty window list from passing through All, which
                // returns true on an empty list.
                bool ignoreNorthFacing = this.ignoreNorthFacing && room.Windows.HasElement()
                                         && room.Windows.All(w => w.IsNorthFacing);
                // Ratios are formatted through CreateLabel with "F2" and the same "N/R" fallback.
                string exRatioStr = CreateLabel(exDetails.Ratio, 0, "F2", "N/R");
                string prRatioStr = CreateLabel(solarWheelExDetails.Ratio, 0, "F2", "N/R");
                if (showFailures && !ignoreNorthFacing && exDetails.PassOrFail != 1)
                {
                    exAnStr = TextDal.ColourText(exAnStr, 1);
                    prAnStr = TextDal.ColourText(prAnStr, 1);
                    exRatioStr = TextDal.ColourText(exRatioStr, 1);
                }
                if (showFailures && !ignoreNorthFacing && solarWheelExDetails.PassOrFail != 1)
                {
                    exWiStr = TextDal.ColourText(exWiStr, 1);
                    prWiStr = TextDal.ColourText(prWiStr, 1);
                    prRatioStr = TextDal.ColourText(prRatioStr, 1);
                }
                string exPrefix = hidePrefixes ? "" : "APSH Ex: ";
                string prPrefix = hidePrefixes ? "" : "APSH Pr: ";
                string ratioPrefix = hidePrefixes ? "" : "P/E: ";
                sb.Append(exPrefix + exAnStr + " / " + exWiStr + nl +
                          prPrefix + prAnStr + " / " + prWiStr + nl +
                          ratioPrefix + exRatioStr + " / " + prRatioStr + nl);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The default legend covers 0–25% for values and 0–0.8 for ratios. It has five bands, each
        /// pairing a value threshold with a ratio threshold, running from red at the minimums to
        /// green at the maximums.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string> { "%" };
            LegendRange legendPassRange = new LegendRange(0, 25);
            LegendRange legendRatioRange = new LegendRange(0.0, 0.8);
            LegendLossGainColors lossGainRange = new LegendLossGainColors(Color.Red, Color.Green);
            LegendMinMaxValues legendValues = new LegendMinMaxValues
            {
                Units = units,
                MinMaxRanges = new List<LegendRange> { legendPassRange },
                RatioMinMaxRange = legendRatioRange,
                LossGainColors = lossGainRange
            };

            List<LegendColors> legColorList = new List<LegendColors>();
            legColorList.Add(new LegendColors(Color.Red.ToArgb(), legendPassRange.Min, Color.Red.ToArgb(), legendRatioRange.Min));
            legColorList.Add(new LegendColors(Color.OrangeRed.ToArgb(), 10, Color.OrangeRed.ToArgb(), 0.2));
            legColorList.Add(new LegendColors(Color.Orange.ToArgb(), 15, Color.Orange.ToArgb(), 0.4));
            legColorList.Add(new LegendColors(Color.Yellow.ToArgb(), 20, Color.Yellow.ToArgb(), 0.6));
            legColorList.Add(new LegendColors(Color.Green.ToArgb(), legendPassRange.Max, Color.Green.ToArgb(), legendRatioRange.Max));

            return new CalculationTypeLegend
            {
                CalculationType = calcType,
                LegendValues = legendValues,
                BandLegendColors = new LegendInfo(calcType, legColorList)
            };
        }

        /// <summary>
        /// The pass/fail legend colours are derived from the rounded pass and ratio targets and the
        /// criterion's tolerance.
        /// </summary>
        public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            return new LegendInfo
            {
                Key = CalculationType.APSH,
                Values = GetPassFailColors(legendPassFailColors, passTarget, ratioTarget, criterion.PassTolerance)
            };
        }

        /// <summary>
        /// Returns (proposed, existing − proposed). For example, existing 30 and proposed 22 give
        /// (22, 8). This matches GetPassFailResultLegendIndex, which reads extraResultValue1 as the
        /// proposed value and extraResultValue2 as the loss.
        /// </summary>
        public override Tuple<double, double> GetFacadeExtraResult(double[] results)
        {
            double exValue = results[FacadeResultIndicesByGroup[GROUPS.EXISTING_RESULT]];
            double prValue = results[FacadeResultIndicesByGroup[GROUPS.PROPOSED_RESULT]];
            double lossValue = exValue - prValue;
            return Tuple.Create(prValue, lossValue);
            
        }

        public override int GetPassFailResultLegendIndex(LegendInfo passFailLegendInfo, double groupResultValue, double extraResultValue1, double extraResultValue2, GROUPS group, Vector normal)
        {
            // Both targets are scaled by 0.01 because the legend values here are fractions, while
            // the criterion gives the loss target and tolerance in percent. For example, a loss
            // target of 4 with a tolerance of 1 gives 0.04 for a full pass and 0.05 for the middle
            // band.
            double lossTargetVal = annualLossTarget * 0.01, tolPerc = criterion.PassTolerance * 0.01;
            // Entries 1 and 2 are read below, so a missing legend or fewer than three entries
            // gives -1.
            if (passFailLegendInfo == null || passFailLegendInfo.Values?.Count < 3)
            {
                return -1;
            }
            try
            {
                if (group == GROUPS.EXTRA_RESULT2)
                {
                    bool ignoreNorthFacing = false;
                    // Horizontal normals are never exempt. Otherwise, a 2D angle in [-Tolerance,
                    // 180 + Tolerance) degrees counts as north-facing, so 90 is exempt and -90 is
                    // not.
                    if (ProjectDetails.Instance.IgnoreNorthFace && !normal.IsHorizontal())
                    {
                        double degree = normal.Angle2D.ToDegree();
                        ignoreNorthFacing = degree >= -Entity.Tolerance && degree < (180 + Entity.Tolerance);
                    }
                    if (ignoreNorthFacing)
                    {
                        // Index 2 is the full-pass band, so exempt facades always show as passing.
                        return 2;
                    }
                    double proposedValue = extraResultValue1;
                    double lossValue = extraResultValue2;
                    // Any one of three checks gives band 2: proposed at least entry 2's ExPrValue,
                    // ratio at least entry 2's RatioValue, or loss within the target. The same
                    // checks against entry 1, with the loss target raised by the tolerance, give
                    // band 1; otherwise the band is 0. With target 4 and tolerance 1, a loss of
                    // 0.045 misses 0.04 but meets 0.05.
                    return (proposedValue >= passFailLegendInfo.Values[2].ExPrValue
                            || groupResultValue >= passFailLegendInfo.Values[2].RatioValue
                            || lossValue <= (lossTargetVal))
                           ? 2
                           : (proposedValue >= passFailLegendInfo.Values[1].ExPrValue
                              || groupResultValue >= passFailLegendInfo.Values[1].RatioValue
                              || lossValue <= (lossTargetVal + tolPerc))
                             ? 1
                             : 0;
                }
                else
                {
                    // Other groups compare the single group value against the ExPrValue of entries
                    // 2 and 1.
                    return groupResultValue >= passFailLegendInfo.Values[2].ExPrValue
                            ? 2
                            : groupResultValue >= passFailLegendInfo.Values[1].ExPrValue
                             ? 1
                             : 0;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the method then returns -1.
                Helper.Logger.Log(ex.Message);
            }
            return -1;
        }

        /// <summary>
        /// Returns null for entity types other than Window and Room.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Window)
                return GetResults(ent as Window);
            else if (ent is Room)
                return GetResults(ent as Room);
            return null;
        }

        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            if (ent is Window)
                return GetSelftestResults(ent as Window);
            else if (ent is Room)
                return GetSelftestResults(ent as Room);
            return null;
        }

        /// <summary>
        /// The first element decides the type for the whole list, and OfType drops the rest. For
        /// example, [Window, Room, Window] counts two windows.
        /// </summary>
        public override int GetCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement()) { return 0; }
            if (ents[0] is Window)
                return GetCount(ents.OfType<Window>().ToList(), GetResults, passOrfail);
            else if (ents[0] is Room)
                return GetCount(ents.OfType<Room>().ToList(), GetResults, passOrfail);
            return 0;
        }

        public override int GetSelftestCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement()) { return 0; }
            if (ents[0] is Window)
                return GetCount(ents.OfType<Window>().ToList(), GetSelftestResults, passOrfail);
            else if (ents[0] is Room)
                return GetCount(ents.OfType<Room>().ToList(), GetSelftestResults, passOrfail);
            return 0;
        }

        /// <summary>
        /// Only room lists are counted here; a window list gives 0, although the self-test version
        /// handles both.
        /// </summary>
        public override int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement()) { return 0; }
            if (ents[0] is Room)
                return GetFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            return 0;
        }

        public override int GetSelftestFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement()) { return 0; }
            if (ents[0] is Room)
                return GetSelftestFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            else if (ents[0] is Window)
                return GetSelftestFailuresCount(ents.OfType<Window>().ToList(), minfactor, maxfactor);
            return 0;
        }

        /// <summary>
        /// Ratio starts at -1 so that missing data keeps it negative, which the labels show as
        /// "N/R". Annual loss is existing minus proposed, so 30 and 24 give a loss of 6.
        /// </summary>
        private ResultDetails GetResults(Window w)
        {
            PSHResultDetails details = new PSHResultDetails()
            {
                Ratio = -1
            };
            details.WrapCalcInfo(w, CalculationType.APSH);
            details.Existing = w.SunlightAnnualExisting;
            details.Proposed = w.SunlightAnnualProposed;

            // Either value negative means no data. PassOrFail becomes -1, and ratio and loss are
            // left unset.
            if (details.Existing < 0 || details.Proposed < 0)
            {
                details.PassOrFail = -1;
                return details;
            }

            // The Ratio helper is given proposed first and existing second, rounded to
            // RoundingPrecision.
            details.Ratio = Ratio(details.Proposed, details.Existing, RoundingPrecision);
            details.AnnualLoss = details.Existing - details.Proposed;
            details.SetPassOrFailAndPassCriteria("Annual", passTarget, ratioTarget, annualLossTarget);
            return details;
        }

        private ResultDetails GetSelftestResults(Window w)
        {
            PSHResultDetails details = new PSHResultDetails();
            details.WrapCalcInfo(w, CalculationType.APSH);
            details.Proposed = w.SunlightAnnualProposed;

            if (details.Proposed < 0)
            {
                details.PassOrFail = -1;
                return details;
            }

            // The self-test is strict: with a target of 25, a value of 25 passes and 24.9 fails,
            // with no tolerance applied.
            details.PassOrFail = details.Proposed >= passTarget ? 1 : 0;
            return details;
        }

        /// <summary>
        /// Counts entries whose PassOrFail equals the requested code; passing -1 counts entries
        /// with no data.
        /// </summary>
        private int GetCount(List<Window> wins, Func<Window, ResultDetails> getResults, int passOrfail)
        {
            int count = 0;
            foreach (Window w in wins)
            {
                ResultDetails details = getResults(w);
                if (details.PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetSelftestFailuresCount(List<Window> wins, double minfactor, double maxfactor)
        {
            int count = 0;
            // The factors are scaled by the pass target. With a target of 25, a minimum of 0.5 and
            // a maximum of 1, failing proposed values in [12.5, 25) are counted.
            maxfactor = maxfactor * passTarget;
            minfactor = minfactor * passTarget;
            foreach (Window w in wins)
            {
                ResultDetails details = GetSelftestResults(w);
                if (details.PassOrFail == 0 && details.Proposed >= minfactor && details.Proposed < maxfactor)
                {
                    count++;
                }
            }
            return count;
        }

        private ResultDetails GetResults(Room r)
        {
            PSHResultDetails details = new PSHResultDetails()
            {
                Ratio = -1
            };
            details.WrapCalcInfo(r, CalculationType.APSH);
            details.Existing = r.SunlightAnnualEx;
            details.Proposed = r.SunlightAnnualPr;

            if (details.Existing < 0 || details.Proposed < 0)
            {
                details.PassOrFail = -1;
                return details;
            }

            details.Ratio = Ratio(details.Proposed, details.Existing, RoundingPrecision);
            details.AnnualLoss = details.Existing - details.Proposed;
            details.SetPassOrFailAndPassCriteria("Annual", passTarget, ratioTarget, annualLossTarget);
            return details;
        }

        private ResultDetails GetSelftestResults(Room r)
        {
            PSHResultDetails details = new PSHResultDetails();
            details.WrapCalcInfo(r, CalculationType.APSH);
            details.Proposed = r.SunlightAnnualPr;

            if (details.Proposed < 0)
            {
                details.PassOrFail = -1;
                return details;
            }

            details.PassOrFail = details.Proposed >= passTarget ? 1 : 0;
            return details;
        }

        private int GetCount(List<Room> rooms, Func<Room, ResultDetails> getResults, int passOrfail)
        {
            int count = 0;
            foreach (Room r in rooms)
            {
                ResultDetails details = getResults(r);
                if (details.PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Unlike the self-test count, this compares the unscaled ratio, so factors 0.6 and 0.8
        /// count failures with a ratio in [0.6, 0.8). Rooms with no data have PassOrFail -1 and are
        /// excluded.
        /// </summary>
        private int GetFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;
            foreach (Room r in rooms)
            {
                ResultDetails details = GetResults(r);
                if (details.PassOrFail == 0 && details.Ratio >= minfactor && details.Ratio < maxfactor)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetSelftestFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;
            maxfactor = maxfactor * passTarget;
            minfactor = minfactor * passTarget;
            foreach (Room r in rooms)
            {
                ResultDetails details = GetSelftestResults(r);
                // This reads the same value that GetSelftestResults stored as Proposed, so the
                // check matches the window version.
                double apshProposed = r.SunlightAnnualPr;
                if (details.PassOrFail == 0 && apshProposed >= minfactor && apshProposed < maxfactor)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
