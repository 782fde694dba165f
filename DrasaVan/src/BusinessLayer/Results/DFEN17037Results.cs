/*
 * Computes EN17037 daylight factor results for rooms and renders them as labels and solid colours.
 * There are two area tests: a target share and a minimum share of lit area. GetResults(Room) reads
 * arrays stored on the room and turns the lit area and the minimum lit area into shares of one
 * calculation area. It picks the criterion row by whether the room has a rooflight, then sets
 * PassOrFail: window-lit rooms must meet both shares, rooflit rooms only the first. GetResultLabel
 * and GetSolidColor both recompute these details, and GetSolidColor sets the inherited calcType to
 * DF first.
 */
using System;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Results
{
    internal class DFEN17037Results : DFResults, ISolidResults
    {
        /// <summary>
        /// Set once by an as-cast, so it is null if the configured criterion is of another type.
        /// The lookup in GetResults then throws and is logged, leaving the 0.50 and 0.95 defaults
        /// in place and PassOrFail unset.
        /// </summary>
        private AssessmentsCriterion.DFEN17037Criterion criterion;

        public override Helper.Regulations Regulation => Helper.Regulations.EN17037;

        public override AssessmentsCriterion.AssessmentCriterion Criterion =>
            ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.DF, Helper.Regulations.EN17037);

        public DFEN17037Results()
        {
            criterion = Criterion as AssessmentsCriterion.DFEN17037Criterion;
        }

        public override int[] LabelRows => new[]
        {
            0, 3, 0
        };

        public override string ResultType => "% of Area";

        public override string GetResultToShow(DFResultDetails dfRD, Helper.GROUPS group)
        {
            if (@group == Helper.GROUPS.GroupA) return CreateLabel(dfRD.PercentOfAreaEx) ?? "";
            if (@group == Helper.GROUPS.GroupB) return CreateLabel(dfRD.PercentOfAreaPr) ?? "";

            return "";
        }

        /// <summary>
        /// Uses the same group mapping as GetResultToShow, applied to the minimum-area shares.
        /// </summary>
        private string GetMinResultToShow(DFResultDetails dfRD, Helper.GROUPS group)
        {
            if (group == Helper.GROUPS.GroupA) return CreateLabel(dfRD.PercentOfMinAreaEx) ?? "";
            if (group == Helper.GROUPS.GroupB) return CreateLabel(dfRD.PercentOfMinAreaPr) ?? "";

            return "";
        }
        public override string GetResultLabel(ComputableEntity ent, DataAccessLayer.Framework.LabelDetails ld)
        {
            bool showExisting = ld.existing;
            bool showProposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;
            bool showDFMedian = ld.showDFSDAMedian;
            bool showDFArea = ld.showDFSDAArea;

            var TextString = "";
            Room room = ent as Room;
            if (showProposed)
            {
                var pRD = GetSelftestResults(room) as DFResultDetails;

                string resultToShow = GetResultToShow(pRD, Helper.GROUPS.GroupB);
                string minResultToShow = GetMinResultToShow(pRD, Helper.GROUPS.GroupB);
                bool shouldColourText = false;
                if (showDFArea)
                {
                    string prefix = !hidePrefixes ? $"DF {ResultType}: " : "";
                    string minPrefix = !hidePrefixes ? $"DF {ResultType} Min: " : "";
                    TextString = prefix + resultToShow + TextDal.NewLine + minPrefix + minResultToShow + TextDal.NewLine;
                    // Both area lines are coloured as one block from PassOrFail, so a room that
                    // fails only the minimum test has both lines coloured.
                    shouldColourText = (showFailures && pRD.PassOrFail != 1);
                }


                string mdfLabel = "";
                bool shouldColourMDFLabel = false;
                if (showDFMedian)
                {
                    mdfLabel = (!hidePrefixes ? "MDF " : "") + CreateLabel(pRD.MedianDf, 0, "P1", "N/R") + TextDal.NewLine;

                    // Compares with ReqADF, not ReqMinADF, so the minimum requirement never
                    // colours the MDF line.
                    shouldColourMDFLabel = (showFailures && pRD.MedianDf < pRD.ReqADF);
                }

                if (shouldColourText) TextString = TextDal.ColourText(TextString, 1);
                if (shouldColourMDFLabel) mdfLabel = TextDal.ColourText(mdfLabel, 1);
                TextString = TextString + mdfLabel;
            }

            return TextString;
        }
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Room room) return GetResults(room);
            return null;
        }
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            if (ent is Room room) return GetResults(room);
            return null;
        }


        /// <summary>
        /// Reads only stored results. Any exception is logged, and the details are returned with
        /// the fields set up to the failing step and defaults after it.
        /// </summary>
        private DFResultDetails GetResults(Room room)
        {
            var resultDetails = new DFResultDetails();
            try
            {
                double[] assRes = room.ClimateCalcFactors[Regulation][calcType].Result;
                resultDetails.RoomArea = room.Face.Area;
                // Slot 3 is the single denominator for both the target share and the minimum
                // share.
                resultDetails.CalculationArea = assRes[3];
                resultDetails.LitAreaEx = room.LitAreas[calcType].Result[2];
                resultDetails.LitAreaPr = room.LitAreas[calcType].Result[3];

                resultDetails.PercentOfAreaEx = resultDetails.LitAreaEx < 0 ? -1 : Helper.Ratio(resultDetails.LitAreaEx, resultDetails.CalculationArea, this.RoundingPrecision);
                resultDetails.PercentOfAreaPr = resultDetails.LitAreaPr < 0 ? -1 : Helper.Ratio(resultDetails.LitAreaPr, resultDetails.CalculationArea, this.RoundingPrecision);

                // Reads the DF entry whatever calcType holds, while the lit areas above follow
                // calcType; the two agree once GetSolidColor has set calcType to DF.
                resultDetails.MinLitAreaEx = room.LitAreas[Helper.CalculationType.DF].Result[6];
                resultDetails.MinLitAreaPr = room.LitAreas[Helper.CalculationType.DF].Result[7];

                resultDetails.PercentOfMinAreaEx = resultDetails.MinLitAreaEx < 0 ? -1 : Helper.Ratio(resultDetails.MinLitAreaEx, resultDetails.CalculationArea, this.RoundingPrecision);
                resultDetails.PercentOfMinAreaPr = resultDetails.MinLitAreaPr < 0 ? -1 : Helper.Ratio(resultDetails.MinLitAreaPr, resultDetails.CalculationArea, this.RoundingPrecision);

                resultDetails.ADFEx = room.AverageDaylightFactor[Regulation].Result[0];
                resultDetails.ADFPr = room.AverageDaylightFactor[Regulation].Result[1];
                resultDetails.MedianDf = room.AverageDaylightFactor[Regulation].Result[2];
                resultDetails.MinDFEx = room.MinDaylightFactor[Regulation].Result[0];
                resultDetails.MinDFPr = room.MinDaylightFactor[Regulation].Result[1];

                resultDetails.HasRoofLight = room.Windows.FindIndex(w => w.IsRoofLight) > -1;
                // Both requirements share the divisor in slot 4, and a negative value in either
                // input gives the -0.01 marker.
                resultDetails.ReqADF = (assRes[0] < 0 || assRes[4] < 0) ? -0.01 : Helper.Ratio(assRes[0], assRes[4], 3);
                resultDetails.ReqMinADF = (assRes[1] < 0 || assRes[4] < 0) ? -0.01 : Helper.Ratio(assRes[1], assRes[4], 3);
                resultDetails.Median_Diffuse_Hr_Lux = assRes[4];

                // The criterion row is chosen by lighting type, not by the room's RoomType.
                var assessmentCrit = new AssessmentsCriterion.SDAEN17037Criterion()
                {
                    SpaceType = resultDetails.HasRoofLight ? "Lit With Rooflights" : "Lit With Windows",
                    IsSelected = true,
                    Level = 0
                };

                // If the returned row is not an SDAEN17037Criterion, the cast throws and the
                // exception is logged.
                var ret = (AssessmentsCriterion.SDAEN17037Criterion)criterion.GetCriterion(assessmentCrit);

                resultDetails.AreaToComply = Helper.Round(ret.AreaToComply, RoundingPrecision);
                // The row's second area value is the target for the minimum share.
                resultDetails.AreaToComplyMin = Helper.Round(ret.AreaToComply2, RoundingPrecision);
                // Rooflit rooms are judged on one threshold, the area share of their criterion row
                // (which has no minimum area), so the minimum-area value takes it too.
                if (resultDetails.HasRoofLight)
                {
                    resultDetails.AreaToComplyMin = resultDetails.AreaToComply;
                    // With a target of 0.50, a rooflit room with a proposed share of 0.50 passes,
                    // whatever its minimum share.
                    resultDetails.PassOrFail = resultDetails.PercentOfAreaPr >= resultDetails.AreaToComply ? 1 : 0;
                }
                else
                {
                    // Both tests must hold. With targets of 0.50 and 0.95, shares of 0.60 and 0.90
                    // give 0, and shares of 0.60 and 0.95 give 1.
                    resultDetails.PassOrFail = (resultDetails.PercentOfAreaPr >= resultDetails.AreaToComply
                                                && resultDetails.PercentOfMinAreaPr >= resultDetails.AreaToComplyMin)
                        ? 1
                        : 0;
                }

                resultDetails.WrapCalcInfo(room, calcType);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error occurred when getting DF results for " + room.UniqueId);
            }
            return resultDetails;
        }

        #region resultsdal
        double ISolidResults.GetPassTarget(Helper.GROUPS group)
        {
            return -1;
        }
        Helper.LegendMode ISolidResults.GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }

        /// <summary>
        /// No null check is needed, because GetResults(Room) always returns details. A room with
        /// zero or negative proposed lit area is transparent.
        /// </summary>
        SolidColour ISolidResults.GetSolidColor(Helper.GROUPS group, ComputableEntity entity,
            LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            if (!(entity is Room room)) return SolidColour.Transparent;

            // Sets the shared calcType for later calls on this instance, and colours by the
            // proposed results whatever group is passed in.
            calcType = Helper.CalculationType.DF;
            group = Helper.GROUPS.GroupB;

            DFResultDetails results = GetResults(room);

            if (results.LitAreaPr <= 0.0) return SolidColour.Transparent;

            double RatioTo100 = 100;
            double PassTolerance = ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.ADF, Helper.Regulations.BRE).PassTolerance;

            bool passes = results.PassOrFail == 1;
            // Both thresholds are relaxed by the TALDETEC_2011 ADF tolerance, even for rooflit rooms,
            // whose AreaToComply already equals AreaToComplyMin.
            var passed = (results.PercentOfAreaPr >= results.AreaToComply - PassTolerance) && (results.PercentOfMinAreaPr >= results.AreaToComplyMin - PassTolerance);
            // Outside Failures mode, a failing room takes the legend band of its median DF times
            // 100. Passing rooms, and every room in Failures mode, get the pass/fail colour.
            if (legendMode != Helper.LegendMode.Failures && !passes)
            {
                var lrIdx = GetBandResultLegendIndex(calcTypeLegendInfo, results.MedianDf * RatioTo100, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[lrIdx].Key, true, calcTypeLegendInfo.LegendResults[lrIdx].Color);
            }
            return GetPassFailSolidColour(passes, passed);
        }
        #endregion resultsdal
    }
}
