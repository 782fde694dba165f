/*
 * Reports point-in-time lit area for rooms, read straight from the room's stored LitAreas results
 * for this calculation type. GetResults and GetSelftestResults return the same freshly built
 * details, so labels and other callers see identical values. Regulation is Undefined, yet
 * Criterion looks up the PointInTime criteria under BREEAM. The label shows only the proposed lit
 * area, and the legend is a two-colour lux scale from 0 to 500.
 */
using System.Collections.Generic;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using System.Drawing;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Holds the room face area plus the proposed lit-area and average-lux values taken from
    /// positions 0 and 1 of the room's LitAreas result.
    /// </summary>
    public class PointInTimeResultsDetails : ResultDetails
    {
        public double RoomArea;
        public double LitAreaPr, AvgLuxPr;
    }

    class PointInTimeResults : CalculationResults
    {
        public override Regulations Regulation => Regulations.Undefined;
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM);
        public override int[] LabelRows
        {
            get
            {
                return new int[]
                {
                    0,1,0
                };
            }
        }

        /// <summary>
        /// Existing values and the failure flag are ignored. Only the proposed flag decides whether
        /// any text comes back; otherwise the result is an empty string.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool showP = ld.proposed;
            bool hidePrefixes = ld.hidePrefixes;

            string str = "";
            if (showP)
            {
                var r = GetResults(ent) as PointInTimeResultsDetails;
                // "P2" is the .NET percent format with two decimals, and "N/R" is handed to
                // CreateLabel as its alternative text.
                string l2 = CreateLabel(r.LitAreaPr, 0, "P2", "N/R");

                str = (hidePrefixes ? "" : "PIT Area: ") + l2 + TextDal.NewLine;
            }
            return str;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            List<string> units = new List<string>
            {
                "Lux",
            };

            // A single lux scale, grey at 0 and yellow at 500, with no intermediate stops.
            LegendRange r = new LegendRange(0, 500);
            List<LegendRange> minMaxRanges = new List<LegendRange>
            {
                r
            };

            LegendMinMaxValues lmv = new LegendMinMaxValues() { Units = units, MinMaxRanges = minMaxRanges };

            List<LegendColors> colors = new List<LegendColors>
            {
                new LegendColors(Color.Gray.ToArgb(),r.Min,0),
                new LegendColors(Color.Yellow.ToArgb(),r.Max,0)
            };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = lmv,
                BandLegendColors = new LegendInfo(calcType, colors)
            };
        }

        /// <summary>
        /// Regular and self-test results are the same here, so both paths build identical details.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            return GetSelftestResults(ent);
        }

        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            // A direct cast, so an entity that is not a Room throws InvalidCastException instead
            // of returning null.
            Room r = (Room)ent;
            PointInTimeResultsDetails res = new PointInTimeResultsDetails
            {
                RoomArea = r.Face.Area,
                LitAreaPr = r.LitAreas[calcType].Result[0],
                AvgLuxPr = r.LitAreas[calcType].Result[1],
            };
            // Attaches this room's calculation info for calcType to the details before they are
            // returned.
            res.WrapCalcInfo(r, calcType);
            
            return res;
        }
    }
}
