/*
 * Builds daylight factor results for rooms under the BS_EN17037 regulation and turns them into map
 * labels and solid colours. GetResults(Room) reads arrays already stored on the room, derives the
 * existing and proposed shares of lit area and a required ADF, takes the area target for the
 * room's type from the criterion captured in the constructor, and sets PassOrFail from the
 * proposed share. GetResultLabel and GetSolidColor both recompute those details, so every pass or
 * fail they show comes from that one comparison. The inherited calcType field picks the
 * calculation slot that is read, and GetSolidColor sets it to DF first.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.Results
{
    internal class DFBS_EN17037Results : DFResults, ISolidResults
    {
        /// <summary>
        /// Set once by an as-cast in the constructor, so it is null when the configured criterion
        /// is of another type. GetResults then throws at the lookup and logs it, leaving
        /// AreaToComply at its 0.50 default and PassOrFail unset.
        /// </summary>
        private AssessmentsCriterion.SDABS_EN17037Criterion criterion;

        public override Helper.Regulations Regulation => Helper.Regulations.BS_EN17037;

        public override AssessmentsCriterion.AssessmentCriterion Criterion =>
            ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.DF, Helper.Regulations.BS_EN17037);

        public DFBS_EN17037Results()
        {
            criterion = Criterion as AssessmentsCriterion.SDABS_EN17037Criterion;
        }

        public override int[] LabelRows => new[]
        {
            0, 2, 0
        };

        public override string ResultType => "% of Area";

        public override string GetResultToShow(DFResultDetails dfRD, Helper.GROUPS group)
        {
            if (group == Helper.GROUPS.GroupA) return CreateLabel(dfRD.PercentOfAreaEx) ?? "";
            if (group == Helper.GROUPS.GroupB) return CreateLabel(dfRD.PercentOfAreaPr) ?? "";

            return "";
        }
        /// <summary>
        /// Only the proposed result is labelled, so the label is empty when ld.proposed is false.
        /// The area line and the MDF line are coloured independently and then joined with the area
        /// line first, so a coloured MDF line can sit under an uncoloured area line.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, DataAccessLayer.Framework.LabelDetails ld)
        {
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
                bool shouldColourText = false;
                if (showDFArea)
                {
                    TextString = (!hidePrefixes ? $"DF {ResultType}: " : "") + resultToShow + TextDal.NewLine;
                    shouldColourText = (showFailures && pRD.PassOrFail != 1);
                }


                string mdfLabel = "";
                bool shouldColourMDFLabel = false;
                if (showDFMedian)
                {
                    mdfLabel = (!hidePrefixes ? "MDF " : "") + CreateLabel(pRD.MedianDf, 0, "P1", "N/R") + TextDal.NewLine;
                    // When ReqADF holds its -0.01 marker for missing inputs, the MDF line is
                    // coloured only if MedianDf is itself below -0.01.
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
        /// Runs no calculation, only reads results already stored on the room. Any exception from a
        /// missing key, a short array or a null criterion is logged, and the partly filled details
        /// are still returned: fields before the failing step are set, the rest keep their
        /// defaults.
        /// </summary>
        private DFResultDetails GetResults(Room room)
        {
            var resultDetails = new DFResultDetails();
            try
            {
                double[] assRes = room.ClimateCalcFactors[Regulation][calcType].Result;
                resultDetails.RoomArea = room.Face.Area;
                resultDetails.CalculationArea = assRes[1];
                resultDetails.LitAreaEx = room.LitAreas[calcType].Result[4];
                resultDetails.LitAreaPr = room.LitAreas[calcType].Result[5];

                // A negative lit area is carried through as -1, which fails against any target of
                // zero or more.
                resultDetails.PercentOfAreaEx = resultDetails.LitAreaEx < 0 ? -1 : Helper.Ratio(resultDetails.LitAreaEx, resultDetails.CalculationArea, this.RoundingPrecision);
                resultDetails.PercentOfAreaPr = resultDetails.LitAreaPr < 0 ? -1 : Helper.Ratio(resultDetails.LitAreaPr, resultDetails.CalculationArea, this.RoundingPrecision);
                resultDetails.ADFEx = room.AverageDaylightFactor[Regulation].Result[0];
                resultDetails.ADFPr = room.AverageDaylightFactor[Regulation].Result[1];
                resultDetails.MedianDf = room.AverageDaylightFactor[Regulation].Result[2];
                resultDetails.MinDFEx = room.MinDaylightFactor[Regulation].Result[0];
                resultDetails.MinDFPr = room.MinDaylightFactor[Regulation].Result[1];

                resultDetails.HasRoofLight = room.Windows.FindIndex(w => w.IsRoofLight) > -1;
                // Either input below zero gives the -0.01 marker; otherwise Helper.Ratio of slot 0
                // over the median diffuse value in slot 2, at precision 3.
                resultDetails.ReqADF = (assRes[0] < 0 || assRes[2] < 0) ? -0.01 : Helper.Ratio(assRes[0], assRes[2], 3);
                resultDetails.Median_Diffuse_Hr_Lux = assRes[2];

                var ret = criterion.GetCriterion(new AssessmentsCriterion.ClimateCriterion() { SpaceType = room.RoomType });
                resultDetails.AreaToComply = Helper.Round(ret.AreaToComply, RoundingPrecision);

                // Equality passes. With a target of 0.50, a proposed share of 0.50 gives 1 and
                // 0.49 gives 0.
                resultDetails.PassOrFail = resultDetails.PercentOfAreaPr >= resultDetails.AreaToComply ? 1 : 0;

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
        /// Always colours by the proposed results, whatever group is passed in. Non-room entities
        /// are transparent, and so are rooms whose proposed lit area is zero or negative.
        /// </summary>
        SolidColour ISolidResults.GetSolidColor(Helper.GROUPS group, ComputableEntity entity,
            LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            if (!(entity is Room room)) return SolidColour.Transparent;

            // Writing the shared calcType field also changes the slot that later label and result
            // calls on this instance read.
            calcType = Helper.CalculationType.DF;
            group = Helper.GROUPS.GroupB;

            DFResultDetails results = GetResults(room);

            if (results == null || results.LitAreaPr <= 0.0) return SolidColour.Transparent;

            double RatioTo100 = 100;
            // Uses the ADF tolerance from TALDETEC_2011 criteria, not from this regulation. "passed"
            // relaxes the area target by that tolerance.
            double PassTolerance = ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.ADF, Helper.Regulations.BRE).PassTolerance;

            bool passes = results.PassOrFail == 1;
            // With a target of 0.50 and a tolerance of 0.02, a share of 0.49 makes passed true
            // while passes stays false.
            bool passed = results.PercentOfAreaPr >= results.AreaToComply - PassTolerance;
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
