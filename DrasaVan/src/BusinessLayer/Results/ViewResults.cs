/*
 * Builds the EN 17037 view results for rooms, formats them as labels and supplies the default
 * legend for view results. The private GetSelftestResults reads a fixed-slot result array from the
 * room's lit areas and rounds each share. It then decides pass or fail against a pass target that
 * the constructor reads and rounds once, and adds window area and room depth. Both public result
 * methods route to that private method, and GetResultLabel formats its output into lines for the
 * existing case, the proposed case or both. GetDefaultLegend builds four unit modes whose ranges
 * and colour stops are matched by index.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Helper = BridaNex.Helper;
using BridaNex;
#endregion using directives

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Contains the procedures which generate the result outputs for View
    /// </summary>
    internal class ViewResults : CalculationResults
    {
        /// <summary>
        /// Rounded once in the constructor; serves as the single threshold for both the mid
        /// horizontal angle share and the mid layers-seen share.
        /// </summary>
        private double passTarget;
        private ViewEN17037Criterion criterion;

        public override Helper.Regulations Regulation => Helper.Regulations.View_EN17037;

        /// <summary>
        /// The criterion is looked up under EN17037, while Regulation reports View_EN17037.
        /// </summary>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.View, Helper.Regulations.EN17037);

        public override int[] LabelRows => new int[3] { 2,3, 0 };

        public ViewResults()
        {
            criterion = Criterion as ViewEN17037Criterion;
            passTarget = Helper.Round(criterion.PassTarget, RoundingPrecision);
        }

        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing;
            bool proposed = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;            

            string lb = "";
            var resultDetails = GetResults(ent) as ViewResultDetails;

            // All fifteen shares are passed with the same threshold, P0 pattern and N/R fallback,
            // so they are formatted alike.
            string hzaMin = CreateLabel(resultDetails.HzAnglePercentMin, 0.0, "P0", "N/R");
            string hzaMid = CreateLabel(resultDetails.HzAnglePercentMid, 0.0, "P0", "N/R");
            string hzaMax = CreateLabel(resultDetails.HzAnglePercentMax, 0.0, "P0", "N/R");

            string dstMinEx = CreateLabel(resultDetails.MinDistExPercent, 0.0, "P0", "N/R");
            string dstMidEx = CreateLabel(resultDetails.MidDistExPercent, 0.0, "P0", "N/R");
            string dstMaxEx = CreateLabel(resultDetails.MaxDistExPercent, 0.0, "P0", "N/R");

            string lsGroundEx = CreateLabel(resultDetails.GroundLayerExPercent, 0.0, "P0", "N/R");
            string lsLandscapeEx = CreateLabel(resultDetails.LandscapeLayerExPercent, 0.0, "P0", "N/R");
            string lsSkyEx = CreateLabel(resultDetails.SkyLayerExPercent, 0.0, "P0", "N/R");

            string dstMinPr = CreateLabel(resultDetails.MinDistPrPercent, 0.0, "P0", "N/R");
            string dstMidPr = CreateLabel(resultDetails.MidDistPrPercent, 0.0, "P0", "N/R");
            string dstMaxPr = CreateLabel(resultDetails.MaxDistPrPercent, 0.0, "P0", "N/R");

            string lsGroundPr = CreateLabel(resultDetails.GroundLayerPrPercent, 0.0, "P0", "N/R");
            string lsLandscapePr = CreateLabel(resultDetails.LandscapeLayerPrPercent, 0.0, "P0", "N/R");
            string lsSkyPr = CreateLabel(resultDetails.SkyLayerPrPercent, 0.0, "P0", "N/R");

            string nl = TextDal.NewLine;
            string hzapfx = hidePrefixes ? "" : "View HZA: ";
            // The horizontal angle line is always written first; if neither existing nor proposed
            // is set, it is the whole label.
            lb = hzapfx + "Min:" + hzaMin + " Mid:" + hzaMid + " Max:" + hzaMax + nl;

            if (existing && !proposed)
            {
                string odexpfx = hidePrefixes ? "" : "OD: ";
                string lsexpfx = hidePrefixes ? "" : "LS: ";
                lb += odexpfx + "Min:" + dstMinEx + " Mid:" + dstMidEx + " Max:" + dstMaxEx + nl;
                lb += lsexpfx + "Ground:" + lsGroundEx + " Landscape:" + lsLandscapeEx + " Sky:" + lsSkyEx + nl;
            }
            else if (!existing && proposed)
            {
                string ododppfx = hidePrefixes ? "" : "OD: ";
                string lsdrppfx = hidePrefixes ? "" : "LS: ";
                lb += ododppfx + "Min:" + dstMinPr + " Mid:" + dstMidPr + " Max:" + dstMaxPr + nl;
                lb += lsdrppfx + "Ground:" + lsGroundPr + " Landscape:" + lsLandscapePr + " Sky:" + lsSkyPr + nl;
            }
            else if (existing && proposed)
            {
                // Ex and Pr prefixes keep the four rows apart in the combined case; distance rows
                // come before layer rows.
                string odexfx = hidePrefixes ? "" : "OD Ex: ";
                string lsexfx = hidePrefixes ? "" : "LS Ex: ";
                string odprfx = hidePrefixes ? "" : "OD Pr: ";
                string lsprfx = hidePrefixes ? "" : "LS Pr: ";
                
                lb += odexfx + "Min:" + dstMinEx + " Mid:" + dstMidEx + " Max:" + dstMaxEx + nl;
                lb += odprfx + "Min:" + dstMinPr + " Mid:" + dstMidPr + " Max:" + dstMaxPr + nl;
                lb += lsexfx + "Ground:" + lsGroundEx + " Landscape:" + lsLandscapeEx + " Sky:" + lsSkyEx + nl;
                lb += lsprfx + "Ground:" + lsGroundPr + " Landscape:" + lsLandscapePr + " Sky:" + lsSkyPr + nl;
            }
            return lb;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            // The order of these units sets the mode indices 0 to 3 that the colour stops and
            // ranges below refer to.
            List<string> units = new List<string>(4) { "meter", "degrees", "layers seen", "all" };
            LegendRange rangeMetric = new LegendRange(6, 50);
            LegendRange rangeImperial = new LegendRange(14, 54);
            LegendRange rangeAll = new LegendRange(0, 3);

            // The third argument of each colour stop is its mode index, and each mode has four
            // stops. Mode 0 steps at 0, 6, 20 and 50, mode 1 at 0, 14, 28 and 54, and modes 2 and
            // 3 at 0, 1, 2 and 3.
            var clrs = new List<LegendColors>()
            {
                new LegendColors(Color.Red.ToArgb() ,0.0 ,0),
                new LegendColors(Color.Green.ToArgb() ,6.0 ,0),
                new LegendColors(Color.LightSkyBlue.ToArgb() ,20.0 ,0),
                new LegendColors(Color.Yellow.ToArgb() ,50.0 ,0),

                new LegendColors(Color.Red.ToArgb(), 0.0, 1),
                new LegendColors(Color.Green.ToArgb(), 14.0, 1),
                new LegendColors(Color.LightSkyBlue.ToArgb(), 28.0, 1),
                new LegendColors(Color.Yellow.ToArgb(), 54.0, 1),

                new LegendColors(Color.Red.ToArgb() ,0.0 ,2),
                new LegendColors(Color.Green.ToArgb() ,1.0 ,2),
                new LegendColors(Color.LightSkyBlue.ToArgb() ,2.0 ,2),
                new LegendColors(Color.Yellow.ToArgb() ,3.0 ,2),

                new LegendColors(Color.Red.ToArgb() ,0.0 ,3),
                new LegendColors(Color.Green.ToArgb() ,1.0 ,3),
                new LegendColors(Color.LightSkyBlue.ToArgb() ,2.0 ,3),
                new LegendColors(Color.Yellow.ToArgb() ,3.0 ,3),
            };

            // Listed in mode order; the two layer-based modes share the 0 to 3 range.
            var ranges = new List<LegendRange>() { rangeMetric ,rangeImperial ,rangeAll ,rangeAll };
            // Both band and gradient modes start on mode 0, the metric distance.
            LegendMinMaxValues minMaxValues = new LegendMinMaxValues()
            {
                Units = units,
                ModeBand = 0,
                ModeGradient = 0,
                MinMaxRanges = ranges
            };

            return new CalculationTypeLegend()
            {
                CalculationType = calcType,
                LegendValues = minMaxValues,
                BandLegendColors = new LegendInfo(calcType, clrs)
            };
        }

        /// <summary>
        /// Non-room entities get null, and rooms are evaluated afresh on each call rather than
        /// cached.
        /// </summary>
        public override ResultDetails GetResults(ComputableEntity ent)
        {
            if (ent is Room)
            {
                return GetSelftestResults((Room)ent) as ViewResultDetails;
            }
            return null;
        }
        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            if (ent is Room)
            {
                return GetSelftestResults((Room)ent) as ViewResultDetails;
            }
            return null;
        }

        /// <summary>
        /// Reads the view result array by fixed slot. 0 to 2 for the angle, odd slots 3 to 13
        /// (existing) and even slots 4 to 14 (proposed) for layers and distance, 15 to 17 for the share
        /// of area meeting all criteria, 18 and 19 for the layers-seen shares, and 20 for the
        /// effective area.
        /// </summary>
        private ViewResultDetails GetSelftestResults(Room r)
        {
            ViewResultDetails rd = new ViewResultDetails();
            // Set only after PassOrFail is assigned. A failure in GetRoomDepth or WrapCalcInfo
            // therefore keeps the verdict, while a failure while reading slots resets the room to
            // N/R and -1.
            bool decided = false;
            try
            {
                rd.RoomArea = r.Face.Area;
                rd.EffectiveArea = r.LitAreas[Helper.CalculationType.View].Result[20];

                // HzAngle
                rd.HzAnglePercentMin = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[0], RoundingPrecision);
                rd.HzAnglePercentMid = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[1], RoundingPrecision);
                rd.HzAnglePercentMax = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[2], RoundingPrecision);

                // Layers
                rd.SkyLayerPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[4], RoundingPrecision);
                rd.LandscapeLayerPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[6], RoundingPrecision);
                rd.GroundLayerPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[8], RoundingPrecision);

                // Distance
                rd.MinDistPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[10], RoundingPrecision);
                rd.MidDistPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[12], RoundingPrecision);
                rd.MaxDistPrPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[14], RoundingPrecision);

                // The existing case sits one slot before each proposed value (odd slots 3 to 13).
                rd.SkyLayerExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[3], RoundingPrecision);
                rd.LandscapeLayerExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[5], RoundingPrecision);
                rd.GroundLayerExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[7], RoundingPrecision);
                rd.MinDistExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[9], RoundingPrecision);
                rd.MidDistExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[11], RoundingPrecision);
                rd.MaxDistExPercent = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[13], RoundingPrecision);

                // The minimum layers-seen share has no slot of its own and takes the proposed
                // landscape layer share.
                rd.PercentOfLayersSeenMin = rd.LandscapeLayerPrPercent;
                rd.PercentOfLayersSeenMid = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[18], RoundingPrecision);
                rd.PercentOfLayersSeenMax = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[19], RoundingPrecision);

                // percent of area which meets the criteria
                rd.PercentOfAreaMinCriteria = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[15], RoundingPrecision);
                rd.PercentOfAreaMidCriteria = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[16], RoundingPrecision);
                rd.PercentOfAreaMaxCriteria = Helper.Round(r.LitAreas[Helper.CalculationType.View].Result[17], RoundingPrecision);
                
                // A negative mid-criteria share marks the room as not rated, whatever the other
                // shares hold.
                if (rd.PercentOfAreaMidCriteria < 0)
                {
                    rd.MeetsCriteria = "N/R";
                    rd.PassOrFail = -1;
                }
                else
                {
                    // Both mid shares must reach the target. With a pass target of 0.5, an angle
                    // share of 0.6 and a layers-seen share of 0.4 give "No" and 0.
                    if (rd.HzAnglePercentMid >= passTarget && rd.PercentOfLayersSeenMid >= passTarget)
                    {
                        rd.MeetsCriteria = "Yes";
                        rd.PassOrFail = 1;
                    }
                    else
                    {
                        rd.MeetsCriteria = "No";
                        rd.PassOrFail = 0;
                    }
                }

                decided = true;

                // Runs after the verdict, so depth and window area do not affect pass or fail.
                GetRoomDepth(r, rd);
                rd.WrapCalcInfo(r, Helper.CalculationType.View);
            }
            catch(Exception ex)
            {
                Helper.Logger.Log(ex.Message);
                if (!decided)
                {
                    rd.MeetsCriteria = "N/R";
                    rd.PassOrFail = -1;
                }
            }            
            return rd;
        }
        /// <summary>
        /// Maps a count of one, two or three layers to a rating; zero, negatives and counts above
        /// three all give "Doesn't Meet".
        /// </summary>
        private string GetLayerSeenRating(int numberOfLayersSeen)
        {
            switch (numberOfLayersSeen)
            {
                case 1:
                    return "Minimum";
                case 2:
                    return "Medium";
                case 3:
                    return "High";
                default:
                    return "Doesn't Meet";
            }
        }

        /// <summary>
        /// Sums the areas of all windows, but measures depth only from the first window that is not
        /// a roof light (a roof light has no depth; Room.GetAlignedCoordinateSystem picks the same
        /// window). With no windows, RoomDepth keeps its default value.
        /// </summary>
        private void GetRoomDepth(Room r, ViewResultDetails rd)
        {
            // Zeroed first so the sum below starts from nothing, and a room without windows
            // reports zero window area.
            rd.WinsArea = 0.0;
            if (r.Windows.HasElement())
            {
                foreach (DataAccessLayer.Framework.Window w in r.Windows)
                {
                    rd.WinsArea += w.Face.Area;
                }
                // If every window is a roof light, the first window is used.
                rd.RoomDepth = r.GetRoomDepth(r.Windows.Find(w => !w.IsRoofLight) ?? r.Windows[0]);
            }
        }

    }
}
