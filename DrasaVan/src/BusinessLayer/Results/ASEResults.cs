namespace DrasaVan.BusinessLayer.Results
{
    using BridaNex;
    using DrasaVan.BusinessLayer.AssessmentsCriterion;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer.Framework;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using static BridaNex.Helper;
    #region ASE Results

    /// <summary>
    /// Details of results for ASE.
    /// </summary>
    public class ASEResultDetails : ResultDetails
    {
        #region Durable interior measures results

        /// <summary>
        /// Area of the room.
        /// </summary>
        public double RoomArea;

        /// <summary>
        /// Calculation area which is equal to area m2 if area > 60m2 else its area * 1.5m away from the window or glazing.
        /// </summary>
        public double CalculationArea;

        /// <summary>
        /// Area of area exceeding threshold value with existing model.
        /// </summary>
        public double LitAreaEx;

        /// <summary>
        /// Area of area exceeding threshold value with answer model.
        /// </summary>
        public double LitAreaPr;

        /// <summary>
        /// Percentage area existing = LitAreaEx/ CalculationArea.
        /// </summary>
        public double AseExPercent;

        /// <summary>
        /// Percentage area existing = LitAreaPr/ CalculationArea.
        /// </summary>
        public double AsePrPercent;

        /// <summary>
        /// Illuminance level from EN 15232.
        /// </summary>
        public double AseReqLux;

        /// <summary>
        /// Hour per year to exceed, for BREEAM ASE by default is 250 but can vary from the EN stds.
        /// </summary>
        public double AseHourPerYear;

        /// <summary>
        /// Max percentage area to comply given by user for full LEED credit compilance.
        /// </summary>
        public double AreaToComply;

        #endregion Durable interior measures results
    }

    #endregion ASE Results

    /// <summary>
    /// ASE Assessment results <see cref="ASEResultDetails"/> based on <see cref="CalculationType.ASE"/> <see cref="ASELEEDCriterion"/>.
    /// </summary>
    internal class ASEResults : CalculationResults
    {
        #region Members

        /// <summary>
        /// ASE LEED assessment criteria.
        /// </summary>
        private ASELEEDCriterion criterion;

        #endregion Members

        #region Results interface

        /// <summary>
        /// Gets the regulation.
        /// </summary>
        /// <value>
        /// The regulation.
        /// </value>
        public override Regulations Regulation => Regulations.LEED;

        /// <summary>
        /// Gets the criterion.
        /// </summary>
        /// <value>
        /// The criterion.
        /// </value>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.ASE, Regulations.LEED);

        /// <summary>
        /// Gets the legend row row distribution for labels, results, credits and legends respectively.
        /// </summary>
        /// <value>
        /// The label row.
        /// </value>
        public override int[] LabelRows => new int[] { 0, 1, 0 };

        #endregion Results interface

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ASEResults"/> class.
        /// </summary>

        public ASEResults()
        : base()
        {
            // This cast assumes the LEED ASE criterion is an ASELEEDCriterion. Otherwise criterion
            // is null, and GetResults then catches the resulting exception and returns -1.
            criterion = Criterion as ASELEEDCriterion;
        }

        #endregion Constructor

        #region Public interface

        /// <summary>
        /// Gets the label for entity based on settings for existing. proposed and show fail details.
        /// </summary>
        /// <param name="ent">The ent.</param>
        /// <param name="ld">The labeldetails.</param>
        /// <returns>String label for this entity.</returns>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            var ex = ld.existing;
            var pr = ld.proposed;
            var showFail = ld.showFailures;
            var hidePrefix = ld.hidePrefixes;
            var label = "";

            // Only the proposed result is labelled. The existing flag is read but produces no
            // text.
            if (pr)
            {
                var prResult = GetResults(ent) as ASEResultDetails;
                // The value is formatted as a whole-number percentage with P0. N/R is shown for
                // the missing-value case handled by CreateLabel.
                var prStr = CreateLabel(prResult.AsePrPercent, 0, "P0", "N/R");

                label = (hidePrefix ? "" : "ASE: ") + prStr + TextDal.NewLine;

                // Failed and missing (-1) results are both coloured when failures are shown, since
                // the test is "not pass".
                if (showFail && prResult.PassOrFail != Constants.DEFAULT_PASS_INDEX)
                    label = TextDal.ColourText(label, 1);
            }

            return label;
        }

        /// <summary>
        /// Gets the default legend spec for ASE LEED.
        /// </summary>
        /// <returns>Legend for ASE LEED.</returns>
        public override CalculationTypeLegend GetDefaultLegend()
        {
            //Process for results
            var hoursUnit = new List<string>() { "Hours" };
            var rangeOfHours = new LegendRange(0, 250); //Default colours color legend 0 to 250
            var passFailColors = new List<BridaNex.LegendColors>() //LEED Pass fail pallete
            {
                new LegendColors(Color.Gray.ToArgb(), rangeOfHours.Min),
                new LegendColors(Color.Yellow.ToArgb(), rangeOfHours.Max),
            };

            var rangeLegend = new List<LegendRange>() { rangeOfHours };
            var minMaxRange = new LegendMinMaxValues() { Units = hoursUnit, MinMaxRanges = rangeLegend };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = minMaxRange,
                BandLegendColors = new LegendInfo(calcType, passFailColors)
            };
        }

        /// <summary>
        /// Gets the ASE results object for given entity like room.
        /// </summary>
        /// <param name="ent">The ent, entity to calculate for.</param>
        /// <returns>ASE result object for entity.</returns>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            ASEResultDetails r = new ASEResultDetails();

            try
            {
                Room room = (Room)ent;
                // The layout of ports is index 0 for illuminance, index 1 for hours per year and
                // index 2 for the calculation area.
                double[] ports = room.ClimateCalcFactors[Regulations.LEED][CalculationType.ASE].Result;

                r.RoomArea = room.Face.Area;
                r.CalculationArea = ports[2]; /// Area 15 feet away from window * width of window.
                // LitAreas[ASE].Result holds the existing value at index 0 and the proposed value
                // at index 1.
                r.LitAreaEx = room.LitAreas[CalculationType.ASE].Result[0];
                r.LitAreaPr = room.LitAreas[CalculationType.ASE].Result[1];
                // Lit area is divided by calculation area. For example, 12 m2 lit out of 40 m2
                // gives 0.3, compared with AreaToComply as a fraction.
                r.AseExPercent = r.LitAreaEx < 0 ? -1 : Ratio(r.LitAreaEx, r.CalculationArea, RoundingPrecision);
                r.AsePrPercent = r.LitAreaPr < 0 ? -1 : Ratio(r.LitAreaPr, r.CalculationArea, RoundingPrecision);
                r.AseReqLux = ports[0];             // Illuminance level
                r.AseHourPerYear = ports[1];        // Exceeds for number of hours
                r.AreaToComply = Round(criterion.AreaToComply, RoundingPrecision);

                r.WrapCalcInfo(room, CalculationType.ASE);

                // A negative proposed lit area marks missing data and gives -1. Otherwise the room
                // passes when its lit share is at or below the allowed area, because ASE limits
                // overexposure.
                r.PassOrFail = r.LitAreaPr < 0 ? -1 : r.AsePrPercent <= r.AreaToComply ? Constants.DEFAULT_PASS_INDEX : Constants.DEFAULT_FAIL_INDEX;
            }
            catch (Exception e)
            {
                Helper.Logger.Log(e.Message);   //log exception
                // Any failure, such as a non-room entity or missing climate factors, gives a -1
                // result instead of throwing.
                r.PassOrFail = -1;
            }

            return r;
        }

        #endregion Public interface
    }

    /// <summary>
    /// ASE Assessment results <see cref="ASEResultDetails"/> based on <see cref="CalculationType.ASE"/> <see cref="ASELEEDCriterion"/>.
    /// </summary>
    internal class ASEBREEAMResults : ASEResults
    {
        /// <summary>
        /// Gets the regulation.
        /// </summary>
        /// <value>
        /// The regulation.
        /// </value>
        public override Regulations Regulation => Regulations.BREEAM;
    }
}
