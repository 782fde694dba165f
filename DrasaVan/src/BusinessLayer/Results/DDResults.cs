/*
 * Computes room DD results from each room's existing and proposed lit areas: their shares of the
 * room's floor area, and the proposed-to-existing ratio that decides pass or fail.
 * GetResults(Room) and GetSelfTestResults(Room) are the sources the label, count, failure-range
 * and colour methods draw on, and they recompute per room with nothing cached. The pass and ratio
 * targets are read from the BRE criterion once, when the instance is built, and reused by scoring,
 * labelling and colouring. The pass/fail legend reads PassFactor and PassTolerance from the
 * criterion each time it is built.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Adds the room area and the existing and proposed lit-area shares to the common fields; in
    /// feet mode the areas are in square feet, but the shares stay the same.
    /// </summary>
    public class DDResultDetails : ResultDetails
    {
        public double RoomArea { get; set; }
        public double litAreaExPercent { get; set; }
        public double litAreaPrPercent { get; set; }

        public DDResultDetails()
        {
        }
    }

    class DDResults : CalculationResults, ISolidResults
    {
        double passTarget; // a-priori for existing result colour factor calculation
        double ratioTarget;
        DDBRECriterion criterion;

        public override Regulations Regulation => Regulations.Wtag;

        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DD, Regulations.BRE);

        public override int[] LabelRows => new int[] { 1, 1, 1 }; // Ex, Pr, P/E

        /// <summary>
        /// Targets are rounded to RoundingPrecision once here and cached, so a criterion changed
        /// later is not seen by this instance; CalculationResults.GetInstance builds a new instance
        /// on each call.
        /// </summary>
        public DDResults()
        {
            criterion = this.Criterion as DDBRECriterion;
            passTarget = Helper.Round(criterion.PassTarget, RoundingPrecision);
            ratioTarget = Helper.Round(criterion.RatioTarget, RoundingPrecision);
        }

        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            var existing = ld.existing;
            var proposed = ld.proposed;
            var showFailures = ld.showFailures;
            var hidePrefixes = ld.hidePrefixes;

            // When neither existing nor proposed is set, the label stays empty and is never
            // coloured.
            string labeltext = "";
            var room = ent as Room;
            var results = GetResults(room);
            var df = results.litAreaExPercent;
            bool showFail = false;
            string textNewLine = TextDal.NewLine;
            // Proposed-only labels print whole percents, other modes two decimals; a negative
            // share, such as a missing lit area, prints N/R because CreateLabel is given a
            // threshold of 0.
            string format = proposed && !existing ? "P0" : "P2";
            string litArePrStr = CreateLabel(results.litAreaPrPercent, 0, format);
            string litAreExStr = CreateLabel(results.litAreaExPercent, 0, format);
            const string NA = "N/R";

            if (existing && !proposed)
            {
                labeltext = (hidePrefixes ? "" : "DD: ") + litAreExStr + textNewLine;
                // Existing-only labels are flagged when the existing share is below passTarget;
                // the ratio plays no part here.
                showFail = showFailures && df < this.passTarget;
            }
            else if (proposed && !existing)
            {
                labeltext = (hidePrefixes ? "" : "DD: ") + litArePrStr + textNewLine;
                // Proposed-only labels use the self-test result, which compares the proposed share
                // with passTarget; -1 (missing data or an error) is flagged too, because only 1
                // counts as a pass.
                showFail = showFailures && GetSelfTestResults(room).PassOrFail != 1;
            }
            else if (existing & proposed)
            {
                string TP = hidePrefixes ? "" : "DD Ex: ";
                string TPP = hidePrefixes ? "" : "DD Pr: ";
                string TF = hidePrefixes ? "" : "P/E: ";

                // The ratio prints as N/R when both lit areas are missing or the ratio is
                // negative; otherwise it prints with two decimals, not as a percent.
                string indexPE = ((results.Existing < 0.0 && results.Proposed < 0.0) || results.Ratio < 0) ?
                    NA : $"{results.Ratio:0.00}";

                labeltext = TP + litAreExStr + textNewLine +
                            TPP + litArePrStr + textNewLine +
                            TF + indexPE + textNewLine;
                showFail = showFailures && results.PassOrFail != 1;
            }

            if (showFail)
            {
                labeltext = TextDal.ColourText(labeltext, 1);
            }

            return labeltext;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            var unit = new List<string> { "%" };
            // The default legend has one range from 0 to 0.01, with one band colour at each end of
            // it.
            var range = new LegendRange(0, 0.01);

            var lossGainColors = new LegendLossGainColors(Color.Red, Color.Green);
            var bandColors = new List<LegendColors>
            {
                new LegendColors(-16776961, range.Min),
                new LegendColors(-858008, range.Max)
            };

            var ranges = new List<LegendRange> { range };

            var legendValues = new LegendMinMaxValues { Units = unit, MinMaxRanges = ranges, LossGainColors = lossGainColors };
            return new CalculationTypeLegend
            {
                CalculationType = this.calcType,
                LegendValues = legendValues,
                BandLegendColors = new LegendInfo(this.calcType, bandColors)
            };
        }

        public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            // PassFactor serves as both the share target and the ratio target, so with PassFactor
            // 0.8 and PassTolerance 0.05 the near-pass bounds become 0.75 for shares and 0.7995
            // for the ratio.
            return new LegendInfo
            {
                Key = CalculationType.DD,
                Values = GetPassFailColors(legendPassFailColors, criterion.PassFactor, criterion.PassFactor, criterion.PassTolerance)
            };
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            // The direct cast throws InvalidCastException for an entity that is not a Room, before
            // the private overload's try block is reached.
            return GetResults((Room)ent);
        }

        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            return GetSelfTestResults((Room)ent);
        }

        public override int GetCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }

            // Only the first element's type is checked; OfType then drops any non-Room entries,
            // and the argument's List<Room> type binds the call to the private overload.
            if (ents[0] is Room) // all elements of list will be of same type
            {
                return GetCount(ents.OfType<Room>().ToList(), passOrfail);
            }
            else
            {
                return 0;
            }
        }

        public override int GetFailuresCount(List<ComputableEntity> ents, double minfactor, double maxfactor)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }

            if (ents[0] is Room) // all elements of list will be of same type
            {
                return GetFailuresCount(ents.OfType<Room>().ToList(), minfactor, maxfactor);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Self-test failure-range counts are not overridden, so GetFailureRangeCounts with
        /// selfTest set returns the base value 0.
        /// </summary>
        public override int GetSelftestCount(List<ComputableEntity> ents, int passOrfail)
        {
            if (ents.HasNoElement())
            {
                return 0;
            }

            if (ents[0] is Room) // all elements of list will be of same type
            {
                return GetSelftestCount(ents.OfType<Room>().ToList(), passOrfail);
            }
            else
            {
                return 0;
            }
        }

        DDResultDetails GetResults(Room room)
        {
            DDResultDetails result = new DDResultDetails();

            try
            {
                // DD is in metre no matter what, convert it to feet now.
                if (unit == "feet")
                {
                    // Multiplying by 10.76391 converts square metres to square feet; since the
                    // area and both lit areas are scaled alike, the shares and the ratio do not
                    // change.
                    result.RoomArea = room.Face.Area * 10.76391;
                    // Result index 0 holds the existing lit area and index 1 the proposed; a room
                    // without a DD entry in LitAreas throws here and ends in the catch.
                    result.Existing = room.LitAreas[CalculationType.DD].Result[0] * 10.76391;
                    result.Proposed = room.LitAreas[CalculationType.DD].Result[1] * 10.76391;
                }
                else
                {
                    result.RoomArea = room.Face.Area;
                    result.Existing = room.LitAreas[CalculationType.DD].Result[0];
                    result.Proposed = room.LitAreas[CalculationType.DD].Result[1];
                }
                result.litAreaExPercent = Ratio(result.Existing, result.RoomArea, -1);
                result.litAreaPrPercent = Ratio(result.Proposed, result.RoomArea, -1);
                // Both lit areas missing give no ratio (-1), as the label shows N/R for them.
                result.Ratio = result.Existing < 0 && result.Proposed < 0 ? -1 : Ratio(result.Proposed, result.Existing, RoundingPrecision);

                // A negative lit area on either side gives -1 before the ratio is checked;
                // otherwise, with ratioTarget 0.8, a ratio of 0.79 gives 0 and 0.8 gives 1.
                result.PassOrFail = (result.Proposed < 0 || result.Existing < 0) ? -1 : (result.Ratio >= ratioTarget) ? 1 : 0;
                result.WrapCalcInfo(room, CalculationType.DD);
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                // After an exception, the fields already set keep their values and only PassOrFail
                // is forced to -1, so callers must check it before using the numbers.
                result.PassOrFail = -1;
            }
            return result;
        }

        /// <summary>
        /// The self-test ignores the existing lit area: Existing stays 0, and Ratio holds the
        /// proposed share of room area, judged against passTarget rather than ratioTarget.
        /// </summary>
        DDResultDetails GetSelfTestResults(Room room)
        {
            DDResultDetails result = new DDResultDetails();

            try
            {
                // DD is in metre no matter what, convert it to feet now.
                if (unit == "feet")
                {
                    result.RoomArea = room.Face.Area * 10.76391;
                    result.Proposed = room.LitAreas[CalculationType.DD].Result[1] * 10.76391;
                }
                else
                {
                    result.RoomArea = room.Face.Area;
                    result.Proposed = room.LitAreas[CalculationType.DD].Result[1];
                }

                result.WrapCalcInfo(room, CalculationType.DD);

                result.Ratio = Ratio(result.Proposed, result.RoomArea, RoundingPrecision);
                // The proposed share is copied from Ratio, so labels and colours read the same
                // rounded value that decided PassOrFail.
                result.litAreaPrPercent = result.Ratio;

                result.PassOrFail = result.Proposed < 0 ? -1 : (result.Ratio >= passTarget) ? 1 : 0;
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                result.PassOrFail = -1;
            }
            return result;
        }

        /// <summary>
        /// condition must equal PassOrFail exactly, so passing -1 counts rooms with missing data or
        /// a failed calculation; an exception while iterating, such as a null list, returns -1
        /// instead of a count.
        /// </summary>
        int GetCount(List<Room> rooms, int condition)
        {
            int count = 0;
            try
            {
                foreach (Room rm in rooms)
                {
                    ResultDetails rd = GetResults(rm);
                    if (rd.PassOrFail == condition)
                    {
                        count++;
                    }
                }

                return count;
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                return -1;
            }
        }

        int GetFailuresCount(List<Room> rooms, double minfactor, double maxfactor)
        {
            int count = 0;
            foreach (Room rm in rooms)
            {
                ResultDetails rd = GetResults(rm);
                // Ratio is turned into its shortfall from 1 on a detail built only for this check,
                // so a failing ratio of 0.93 becomes 0.07 and falls in a 0.05 to 0.10 range, lower
                // bound inclusive and upper exclusive.
                rd.Ratio = (1.0 - rd.Ratio);
                if (rd.PassOrFail == 0 && rd.Ratio >= minfactor && rd.Ratio < maxfactor)
                {
                    count += 1;
                }
            }
            return count;
        }

        int GetSelftestCount(List<Room> rooms, int passOrfail)
        {
            int count = 0;
            foreach (Room rm in rooms)
            {
                // This calls the ComputableEntity override, which forwards to GetSelfTestResults;
                // unlike GetCount, there is no try block here.
                ResultDetails rd = GetSelftestResults(rm);
                if (rd.PassOrFail == passOrfail)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// No single pass target is reported, and the legend mode is always Optimum, whatever mode
        /// is passed in.
        /// </summary>
        double ISolidResults.GetPassTarget(GROUPS group) => -1;

        LegendMode ISolidResults.GetLegendMode(LegendMode legendMode) => LegendMode.Optimum;  // outputs fixed (E/P values) legends

        SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode)
        {
            var room = entity as Room;
            if (room == null)
            {
                return SolidColour.Transparent;
            }

            var results = GetResults(room);
            // A room with both lit areas missing is left uncoloured; with only one missing, that
            // share is negative and gets the fail colour in its own group.
            if (results.Existing < 0 && results.Proposed < 0)
            {
                return SolidColour.Transparent;
            }

            var meetsPassCommdition = false;
            var meetsNearPassCondition = false;
            // The near-pass threshold of the lit shares comes from passTarget; the ratio group
            // takes its own from ratioTarget.
            var nearPassTarget = this.passTarget - criterion.PassTolerance;

            if (group == GROUPS.BOTH) // ratio
            {
                // Pass follows PassOrFail from GetResults, so a room with one missing side is
                // never a pass, while near-pass depends only on its Ratio clearing ratioTarget
                // minus PassTolerance.
                meetsPassCommdition = results.PassOrFail == 1;
                meetsNearPassCondition = results.Ratio >= this.ratioTarget - criterion.PassTolerance;
            }
            else if (group == GROUPS.EXISTING) // experienced
            {
                // With passTarget 0.8 and PassTolerance 0.05, a share of 0.77 is near-pass and
                // 0.74 fails.
                meetsPassCommdition = results.litAreaExPercent >= passTarget;
                meetsNearPassCondition = results.litAreaExPercent >= nearPassTarget;
            }
            else if (group == GROUPS.PROPOSED) // proposed
            {
                meetsPassCommdition = results.litAreaPrPercent >= passTarget;
                meetsNearPassCondition = results.litAreaPrPercent >= nearPassTarget;
            }

            // Any other group leaves both conditions false and so gets the fail colour.
            return GetPassFailSolidColour(meetsPassCommdition, meetsNearPassCondition);
        }
    }
}
