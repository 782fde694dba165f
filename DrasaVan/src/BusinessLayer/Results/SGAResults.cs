/*
 * Gives glare (SGA) results for rooms under EN 17037, BS EN 17037 and BREEAM. The abstract base
 * supplies the label and the default legend. Each subclass reads the room's SGA lit-area result
 * and the climate factors keyed by its own Regulation. SGABREEAMResults changes only its
 * Regulation, so it reuses the EN 17037 reading with BREEAM factors. None of these GetResults
 * methods catch exceptions, so a missing dictionary entry reaches the caller.
 */
using System.Collections.Generic;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    abstract class SGAResults : CalculationResults
    {
        public override int[] LabelRows { get { return new int[] { 0, 1, 0 }; } }

        /// <summary>
        /// Only the proposed share is shown, as a whole percentage; with proposed off the label is
        /// empty.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing,
                proposed = ld.proposed,
                failures = ld.showFailures,
                hidden = ld.hidePrefixes;

            string l = "";
            
            if (proposed)
            {
                SGAResultDetails ac = GetResults(ent) as SGAResultDetails;
                string pr = CreateLabel(ac.Proposed, 0, "P0", NORESULT);
                l = (hidden ? "" : "SGA % of views: ") + pr + TextDal.NewLine;
            }
            return l;
        }

        /// <summary>
        /// One range from 0 to 15 under the unit "Hour %", with stops of white at 0, yellow at 5,
        /// orange at 10 and red at 15.
        /// </summary>
        public override CalculationTypeLegend GetDefaultLegend()
        {
           
            List<string> units = new List<string> { "Hour %" };

            LegendRange r = new LegendRange(0, 15);

            List<LegendColors> legend = new List<LegendColors>
            {
                new LegendColors(System.Drawing.Color.White.ToArgb(), 0),
                new LegendColors(System.Drawing.Color.Yellow.ToArgb(), 5),
                new LegendColors(System.Drawing.Color.Orange.ToArgb(), 10),
                new LegendColors(System.Drawing.Color.Red.ToArgb(), 15),
            };

            List<LegendRange> legendh = new List<LegendRange>
            {
                r, 
            };

            LegendMinMaxValues legendVal = new LegendMinMaxValues
            {
                Units = units,
                MinMaxRanges = legendh
            };

            return new CalculationTypeLegend
            {
                CalculationType = calcType,
                LegendValues = legendVal,
                BandLegendColors = new LegendInfo(calcType, legend)
            };
        }

    }

    class SGAEN17037Results : SGAResults
    {
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.EN17037;

        public override AssessmentCriterion Criterion
        {
            get
            {
                // The criterion is looked up under Regulations.EN17037, so every glare regulation
                // subclass shares it.
                return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SGA, Helper.Regulations.EN17037);
            }
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            // Lit-area slots 0 to 3 hold the share, average DGP, occupied hours and view count,
            // and the view count is truncated to an int. Regulation resolves to the overriding
            // property, so SGABREEAMResults reads BREEAM factors here.
            SGAResultDetails ad = new SGAResultDetails()
            {
                Proposed = Helper.Round(room.LitAreas[Helper.CalculationType.SGA].Result[0], RoundingPrecision),
                AvgDGPs = Helper.Round(room.LitAreas[Helper.CalculationType.SGA].Result[1], RoundingPrecision),
                OccupiedHours = room.LitAreas[Helper.CalculationType.SGA].Result[2],
                TotalViews = (int)room.LitAreas[Helper.CalculationType.SGA].Result[3],

                TargetDGP = room.ClimateCalcFactors[Regulation][Helper.CalculationType.SGA].Result[0],
                TargetHours = Helper.Round(room.ClimateCalcFactors[Regulation][Helper.CalculationType.SGA].Result[1], RoundingPrecision),

                Regulation = Regulation.ToString(),
            };
            ad.WrapCalcInfo(ent, Helper.CalculationType.SGA);
            return ad;
        }
    }

    class SGABS_EN17037Results : SGAEN17037Results
    {
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.BS_EN17037;

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            // Reads slots 4 to 7 of the same lit-area result and, unlike the EN 17037 version,
            // leaves every value unrounded.
            SGAResultDetails ad = new SGAResultDetails()
            {
                Proposed = room.LitAreas[Helper.CalculationType.SGA].Result[4],
                AvgDGPs = room.LitAreas[Helper.CalculationType.SGA].Result[5],
                OccupiedHours = room.LitAreas[Helper.CalculationType.SGA].Result[6],
                TotalViews = (int)room.LitAreas[Helper.CalculationType.SGA].Result[7],

                TargetDGP = room.ClimateCalcFactors[Regulation][Helper.CalculationType.SGA].Result[0],
                TargetHours = room.ClimateCalcFactors[Regulation][Helper.CalculationType.SGA].Result[1],
                Regulation = Regulation.ToString(),
            };
            ad.WrapCalcInfo(ent, Helper.CalculationType.SGA);
            return ad;
        }

    }

    class SGABREEAMResults : SGAEN17037Results
    {
        /// <summary>
        /// Only the regulation changes, so the inherited GetResults reads BREEAM factors and stores
        /// "BREEAM" as the Regulation text.
        /// </summary>
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.BREEAM;
    }
}
