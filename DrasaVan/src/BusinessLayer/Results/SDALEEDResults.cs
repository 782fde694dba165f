/*
 * Computes LEED spatial daylight autonomy results for a room and colours the room in the model
 * view from them. GetResults reads the room's precomputed target values and lit area and turns the
 * lit area into a share of the calculation area. It then awards one of two credit levels, using
 * thresholds picked by the room's property type. GetSolidColor calls GetResults afresh for each
 * room it colours and maps the verdict to a legend band or a pass/fail colour. The criterion is
 * cached once in the constructor, and both methods rely on it being the LEED SDA type at that
 * point.
 */
using System;
using System.Drawing;
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Helper = BridaNex.Helper;
namespace DrasaVan.BusinessLayer.Results
{
    internal class SDALEEDResults : SDAResults, ISolidResults
    {
        /// <summary>
        /// Set only in the constructor through an as cast, so it holds null if the project returns
        /// a criterion of another type.
        /// </summary>
        private SDALEEDCriterion criterion;

        public override Helper.Regulations Regulation => Helper.Regulations.LEED;

        /// <summary>
        /// Looked up from the project singleton on every access; the constructor keeps its own copy
        /// in the criterion field.
        /// </summary>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SDA, Helper.Regulations.LEED);

        public override int[] LabelRows => new int[3] { 0, 1, 0 };

        public SDALEEDResults()
        {
            criterion = Criterion as SDALEEDCriterion;
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            SDALEEDResultDetails resultDetails = new SDALEEDResultDetails();
            try
            {
                // Slot 0 holds the target lux, slot 1 the hours per year and slot 2 the
                // calculation area.
                double[] targetValues = room.ClimateCalcFactors[Helper.Regulations.LEED][Helper.CalculationType.SDA].Result;
                resultDetails.RoomArea = room.Face.Area;
                resultDetails.CalculationArea = targetValues[2];
                resultDetails.Proposed = room.LitAreas[Helper.CalculationType.SDA].Result[3]; // [3]
                // A negative lit area marks the room as not rated and gives a ratio of -1, which
                // later yields a PassOrFail of -1.
                resultDetails.PercentOfAreaPr = resultDetails.Proposed < 0.0 ? -1 : Helper.Ratio(resultDetails.Proposed, resultDetails.CalculationArea, RoundingPrecision);
                resultDetails.TargetLux = targetValues[0];
                resultDetails.HrPerYr = targetValues[1];
                resultDetails.AvgLux = room.DaylightAutonomyResults[6];
                resultDetails.OccupiedHours = room.DaylightAutonomyResults[7];
                // Thresholds and credits come from the sub-criterion chosen by the room's property
                // type, so rooms of different types can be scored differently.
                SDALEEDCriterion crit = (SDALEEDCriterion)criterion.GetCriterion(new ClimateCriterion() { PropertyType = room.PropertyType });
                int creditForAreaToComply = (int)crit.CreditForAreaToComply;
                int creditForAreaToComply2 = (int)crit.CreditForAreaToComply2;
                resultDetails.AreaToComply = Helper.Round(crit.AreaToComply, RoundingPrecision);
                resultDetails.AreaToComply2 = Helper.Round(crit.AreaToComply2, RoundingPrecision);
                // The higher threshold is tested first. With AreaToComply 0.4 and AreaToComply2
                // 0.55, a ratio of 0.6 earns CreditForAreaToComply2, 0.5 earns
                // CreditForAreaToComply and 0.3 earns 0.
                resultDetails.AchievedCredit = resultDetails.PercentOfAreaPr >= resultDetails.AreaToComply2 ? creditForAreaToComply2 : (resultDetails.PercentOfAreaPr >= resultDetails.AreaToComply ? creditForAreaToComply : 0);
                resultDetails.PassOrFail = resultDetails.PercentOfAreaPr < 0 ? -1 : (resultDetails.AchievedCredit == 0 ? 0 : 1);
                resultDetails.WrapCalcInfo(room, Helper.CalculationType.SDA);
            }
            catch (Exception ex)
            {
                // Only the message is logged; the details are returned with whatever fields were
                // set before the failure and defaults for the rest.
                Helper.Logger.Log(ex.Message);
            }
            return resultDetails;
        }

        #region ISolidResults Members

        public double GetPassTarget(Helper.GROUPS group)
        {
            return -1;
        }

        public Helper.LegendMode GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }

        public SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            Room room = entity as Room;
            if (room == null)
                return SolidColour.Transparent;

            // The caller's group is replaced, so band lookup always uses the proposed group.
            group = Helper.GROUPS.PROPOSED;

            SDAResultDetails result = GetResults(room) as SDAResultDetails;
            if (result == null || result.PassOrFail < 0)
                return SolidColour.Transparent;

            bool passFail = result.PassOrFail == 1;

            if (!passFail)
            {
                // Only failing rooms are banded, and only in gradient mode or when a band legend
                // has more than two values; passing rooms always take the pass colour.
                if (((legendMode == Helper.LegendMode.Band) && (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.Count > 2)) || (legendMode == Helper.LegendMode.Gradient))
                {
                    // Mode 0 legends band by area share scaled to a percentage, so a ratio of 0.35
                    // is looked up as 35; other modes band by average lux.
                    var resultVal = result.AvgLux;
                    var maxAvgArea = 100.0;
                    if (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.HasElement() && calcTypeLegendInfo.Values[0].Mode == 0)
                    {
                        resultVal = result.PercentOfAreaPr * maxAvgArea;
                    }

                    int resultBandIndex = GetBandResultLegendIndex(calcTypeLegendInfo, resultVal, group);
                    SolidColour colour = new SolidColour(calcTypeLegendInfo.LegendResults[resultBandIndex].Key, true, calcTypeLegendInfo.LegendResults[resultBandIndex].Color);
                    return colour;
                }
            }
            // Passing rooms, and failing rooms that are not banded, get the plain pass or fail
            // colour.
            SolidColour sc = GetPassFailSolidColour(passFail, false);

            return sc;
        }
        #endregion
    }
}
