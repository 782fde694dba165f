/*
 * Works out room lit-area results for ROL, splits lit area into quarter-room zones to weigh
 * losses, and supplies labels, legends and solid colours. The private GetResults reads lit areas
 * for the shared calcType and converts them to square feet when the shared unit field is "feet".
 * GetResultLabel switches unit to feet around that call and then restores it. GetSolidColor sets
 * calcType to ROLBRE first. Minimum proposed lit fractions come from ProjectDetails.ROLPassValues
 * by property type, and default to 0.5.
 */
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using BridaNex;
using static BridaNex.Helper;
using Color = System.Drawing.Color;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Represents a ROL specific result details class.
    /// </summary>
    public class ROLResultDetails : ResultDetails
    {
        /// <summary>
        /// In square metres, or square feet when unit is "feet", like the lit areas.
        /// </summary>
        public double roomArea;

        /// <summary>
        /// Lit area divided by room area, so 0.5 means half the room is lit.
        /// </summary>
        public double litAreaExPercent;

        public double litAreaPrPercent;

        /// <summary>
        /// Existing lit fraction minus proposed lit fraction, rounded to two places; a negative
        /// value is a gain.
        /// </summary>
        public double lossPercent;

        /// <summary>
        /// Each zone holds at most a quarter of the room area, filled in order front, first,
        /// second, then makeweight for the rest.
        /// </summary>
        public double frontZoneEx;

        public double firstZoneEx;

        public double secondZoneEx;

        public double makeWeightZoneEx;

        public double frontZonePr;

        public double firstZonePr;

        public double secondZonePr;

        public double makeWeightZonePr;

        /// <summary>
        /// Sum of the four zone losses after the second and makeweight losses have been merged.
        /// </summary>
        public double totalAreaLost;

        public double frontLoss;

        public double firstLoss;

        public double secondLoss;

        public double makeWeightLoss;
    }

    /// <summary>
    /// Represents ROL specific results class.
    /// </summary>
    class ROLResults : CalculationResults, ISolidResults
    {
        /// <summary>
        /// Cached from Criterion in the constructor; supplies PassTolerance, PassFactor and
        /// SolidPassTol.
        /// </summary>
        private ROLBRECriterion criterion;
        public override Regulations Regulation
        {
            get { return Regulations.BREEAM2018; }
        }

        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.ROL, Regulations.BRE);

        public override int[] LabelRows
        {
            get { return new[] {1, 1, 1}; }
        }

        #region InputsInvariableToResultTypes
        public ROLResults()
        {
            criterion = Criterion as ROLBRECriterion;
        }
        #endregion

        /// <summary>
        /// Builds one, or for both scenarios three, text lines, and colours them when failures are
        /// shown.
        /// </summary>
        public override String GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing;
            bool proposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;
            string ret = "";
            // The prefix depends on the shared calcType field, so calls after GetSolidColor label
            // as "ROL DF".
            string resultType = (calcType == CalculationType.ROL ? "ROL" : "ROL DF");
            var r = ent as Room;
            // Forces square feet for this call so the EFZ line is in sq ft, then restores the
            // caller's unit.
            var previousUnit = unit;
            unit = "feet";
            ROLResultDetails ROLRD = GetResults(r);
            unit = previousUnit;
            double passTolerance = criterion.PassTolerance;
            // "P0" shows fractions as whole percentages, so 0.634 shows as 63 %.
            string exSt = CreateLabel(ROLRD.litAreaExPercent, 0.0, "P0", "N/R");
            string prSt = CreateLabel(ROLRD.litAreaPrPercent, 0.0, "P0", "N/R");
            // A missing property type or one without a configured value falls back to 0.5.
            if(r.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(r.PropertyType, out var minimumPercentage))
            {
                minimumPercentage = 0.5;
            }
            string newLine = TextDal.NewLine;

            // If neither flag is set, the label stays empty.
            if (existing && !proposed)
            {
                ret = (hidePrefixes ? "" : resultType + ": ") + exSt + newLine;
            }
            else if (proposed && !existing)
            {
                ret = (hidePrefixes ? "" : resultType + ": ") + prSt + newLine;
            }
            else if (existing && proposed)
            {
                // Weights are 1.5, 1, 0.5 and 0.25 per zone. For example, losses of 0, 5, 15 and 0
                // sq ft give 0 + 5 + 7.5 + 0 = 12.5; a net gain is clamped to 0.
                double efz = 1.5 * ROLRD.frontLoss + ROLRD.firstLoss + ROLRD.secondLoss / 2.0 + ROLRD.makeWeightLoss / 4.0;
                if (efz < 0) efz = 0;
                string exTypePrefix = hidePrefixes ? "" : resultType + " Ex: ";
                string prTypePrefix = hidePrefixes ? "" : resultType + " Pr: ";
                string efzPrefix = hidePrefixes ? "" : "EFZ: ";
                ret = $"{exTypePrefix}{exSt}{newLine}{prTypePrefix}{prSt}{newLine}{efzPrefix}{efz:0.00} sq ft{newLine}";
            }

            // Marked as a failure only when both the proposed fraction is below the minimum and
            // the loss exceeds the tolerance.
            if (showFailures && ROLRD.litAreaPrPercent < minimumPercentage && ROLRD.lossPercent > passTolerance)
            {
                ret = TextDal.ColourText(ret, 1);
            }

            return ret;
        }

        /// <summary>
        /// One legend range from 0 to 0.2 in percent, band colours at its two ends, and red and
        /// green for loss and gain.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            var units = new System.Collections.Generic.List<string>() { "%" };

            // LegendRange = {0.0, 0.2}
            var resultPassRange = new LegendRange(0.0, 0.2);
            LegendLossGainColors lossGainCols =
                new LegendLossGainColors(
                    Color.Red,
                    Color.Green
                    );

            var colors = new System.Collections.Generic.List<LegendColors>
            {
                new LegendColors(
                    Color.Blue.ToArgb(),
                    resultPassRange.Min
                    ),
                new LegendColors(
                    -858008,
                    resultPassRange.Max
                    )
            };

            var minMaxRanges = new System.Collections.Generic.List<LegendRange>() { resultPassRange };

            var legendValues = new LegendMinMaxValues { Units = units, MinMaxRanges = minMaxRanges, LossGainColors = lossGainCols };

            return new CalculationTypeLegend { CalculationType = calcType, LegendValues = legendValues, BandLegendColors = new LegendInfo(calcType, colors) };

        }
        /// <summary>
        /// PassFactor is passed twice, along with SolidPassTol, under the ROLBRE key.
        /// </summary>
        public override LegendInfo GetPassFailLegend(LegendPassFailColors legendPassFailColors)
        {
            return new LegendInfo()
            {
                Key = CalculationType.ROLBRE,

                Values = GetPassFailColors(legendPassFailColors, criterion.PassFactor, criterion.PassFactor, criterion.SolidPassTol)
            };
        }
        /// <summary>
        /// A non-Room entity throws InvalidCastException here, outside the try block of the private
        /// overload.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            return GetResults((Room)ent);
        }

        private ROLResultDetails GetResults(Room room)
        {
            ROLResultDetails ROLRD = new ROLResultDetails();
            // Reads calcType once, so all lit areas come from the same calculation type.
            CalculationType cType = calcType;
            try
            {
                if (unit == "feet")
                {
                    // 10.76391 square feet per square metre.
                    ROLRD.roomArea = room.Face.Area * 10.76391;
                    ROLRD.Existing = room.LitAreas[cType].Result[0] * 10.76391;
                    ROLRD.Proposed = room.LitAreas[cType].Result[1] * 10.76391;
                }
                else
                {
                    ROLRD.roomArea = room.Face.Area;
                    ROLRD.Existing = room.LitAreas[cType].Result[0];
                    ROLRD.Proposed = room.LitAreas[cType].Result[1];
                }
                ROLRD.litAreaExPercent = Helper.Ratio(ROLRD.Existing, ROLRD.roomArea, RoundingPrecision);
                ROLRD.litAreaPrPercent = Helper.Ratio(ROLRD.Proposed, ROLRD.roomArea, RoundingPrecision);
                ROLRD.lossPercent = Helper.Round(ROLRD.litAreaExPercent - ROLRD.litAreaPrPercent, 2);
                // Example with room 40 and existing 35: the quarter is 10, so front 10, first 10,
                // second 10 and makeweight 5. A proposed 15 gives 10, 5, 0 and 0.
                ROLRD.frontZoneEx = (ROLRD.roomArea / 4.0 < ROLRD.Existing ? ROLRD.roomArea / 4.0 : ROLRD.Existing);
                ROLRD.firstZoneEx = (ROLRD.roomArea / 4.0 > ROLRD.Existing - ROLRD.frontZoneEx ? ROLRD.Existing - ROLRD.frontZoneEx : ROLRD.roomArea / 4.0);
                ROLRD.secondZoneEx = (ROLRD.roomArea / 4.0 > ROLRD.Existing - ROLRD.frontZoneEx - ROLRD.firstZoneEx ? ROLRD.Existing - ROLRD.frontZoneEx - ROLRD.firstZoneEx : ROLRD.roomArea / 4.0);
                ROLRD.makeWeightZoneEx = ROLRD.Existing - ROLRD.frontZoneEx - ROLRD.firstZoneEx - ROLRD.secondZoneEx;
                ROLRD.frontZonePr = (ROLRD.roomArea / 4.0 < ROLRD.Proposed ? ROLRD.roomArea / 4.0 : ROLRD.Proposed);
                ROLRD.firstZonePr = (ROLRD.roomArea / 4.0 > ROLRD.Proposed - ROLRD.frontZonePr ? ROLRD.Proposed - ROLRD.frontZonePr : ROLRD.roomArea / 4.0);
                ROLRD.secondZonePr = (ROLRD.roomArea / 4.0 > ROLRD.Proposed - ROLRD.frontZonePr - ROLRD.firstZonePr ? ROLRD.Proposed - ROLRD.frontZonePr - ROLRD.firstZonePr : ROLRD.roomArea / 4.0);
                ROLRD.makeWeightZonePr = ROLRD.Proposed - ROLRD.frontZonePr - ROLRD.firstZonePr - ROLRD.secondZonePr;
                ROLRD.frontLoss = ROLRD.frontZoneEx - ROLRD.frontZonePr;
                ROLRD.firstLoss = ROLRD.firstZoneEx - ROLRD.firstZonePr;
                ROLRD.secondLoss = ROLRD.secondZoneEx - ROLRD.secondZonePr;
                ROLRD.makeWeightLoss = ROLRD.makeWeightZoneEx - ROLRD.makeWeightZonePr;

                // Continuing that example, proposed is 15/40 = 0.375 and differs from existing, so
                // the losses 0, 5, 10 and 5 become 0, 5, 15 and 0. Above half, the second-zone
                // loss moves into makeweight instead.
                if (ROLRD.Proposed / ROLRD.roomArea <= 0.5 && ROLRD.Proposed != ROLRD.Existing)
                {
                    ROLRD.secondLoss += ROLRD.makeWeightLoss;
                    ROLRD.makeWeightLoss = 0;
                }
                else if (ROLRD.Proposed / ROLRD.roomArea > 0.5)
                {
                    ROLRD.makeWeightLoss += ROLRD.secondLoss;
                    ROLRD.secondLoss = 0;
                }
                ROLRD.totalAreaLost = ROLRD.frontLoss + ROLRD.firstLoss + ROLRD.secondLoss + ROLRD.makeWeightLoss;
                ROLRD.WrapCalcInfo(room, cType);
            }
            catch (Exception e)
            {
                // PassOrFail here records whether the calculation finished: 0 after an exception,
                // 1 otherwise.
                Helper.Logger.Log(e.Message);
                ROLRD.PassOrFail = 0;
                return ROLRD;
            }
            ROLRD.PassOrFail = 1;
            return ROLRD;
        }

        double ISolidResults.GetPassTarget(GROUPS group)
        {
            return -1;  
        }

        LegendMode ISolidResults.GetLegendMode(LegendMode legendMode)
        {
            // Always pass/fail mode, whatever the caller asks for.
            return LegendMode.PassFail;
        }

        SolidColour ISolidResults.GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, LegendMode legendMode)
        {
            var room = entity as Room;
            if (room == null)
                return SolidColour.Transparent;
            // Changes the shared calcType, which later GetResults and GetResultLabel calls also
            // use.
            calcType = CalculationType.ROLBRE;
            var result = GetResults(room);
            if (result.litAreaExPercent < 0 && result.litAreaPrPercent < 0)
                return SolidColour.Transparent;

            if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out var minimumPercentage))
            {
                minimumPercentage = 0.5;
            }
            // Example: a minimum of 0.5 with SolidPassTol 0.05 gives 0.45.
            var minimumPercentageWithTol = minimumPercentage - criterion.SolidPassTol;

            double tolerance = criterion.PassTolerance + criterion.SolidPassTol;
            if (result.litAreaExPercent <= 0 && result.litAreaPrPercent <= 0) return SolidColour.Transparent;
            // Passes when the proposed fraction reaches the minimum or the loss is within
            // PassTolerance; the tolerant check widens both limits by SolidPassTol.
            var canPass = result.litAreaPrPercent >= minimumPercentage || result.lossPercent <= criterion.PassTolerance;
            var canPassWithGoodTol = result.litAreaPrPercent >= minimumPercentageWithTol ||
                                     result.lossPercent <= tolerance;
            return GetPassFailSolidColour(canPass, canPassWithGoodTol);
        }
    }
}
