/*
 * Works out spatial daylight autonomy (SDA) under BREEAM for a room and turns the result into a
 * credit, a label and a fill colour. GetResults reads the BREEAM target values and the room's
 * lit-area results, then turns the proposed areas into fractions of the calculation area. It finds
 * the matching EN17037 criterion by space type and level and awards a credit when the area
 * thresholds are met. GetResultLabel and GetSolidColor both call GetResults on every use, so they
 * always reflect the room's current stored values.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;

namespace DrasaVan.BusinessLayer.Results
{
    /// <summary>
    /// Adds the minimum-illuminance area, its percentage, the target minimum lux, the required
    /// minimum area and the assessed level to the base SDA details.
    /// </summary>
    public class SDABREEAMResultDetails : SDAResultDetails
    {
        public double Level;
        public double ProposedMin;
        public double PercentOfMinAreaPr;
        public double TargetMinLux;
        public double AreaToComplyMin;

        public override string AchievedCreditText
        {
            get
            {
                // Any credit of at least 1 is graded by target lux: 750 or more gives "Exemplary",
                // 300 to 749 gives "Standard", and a lower target still returns "None".
                if (AchievedCredit >= 1)
                {
                    if (TargetLux >= 750)
                        return "Exemplary";
                    else if (TargetLux >= 300)
                        return "Standard";
                }
                return "None";
            }
        }
    }

    class SDABREEAMResults : SDAResults, ISolidResults
    {
        /// <summary>
        /// Filled once in the constructor from Criterion, so every GetResults call uses the same
        /// EN17037 criterion set.
        /// </summary>
        private SDAEN17037Criterion criterion;

        public override Regulations Regulation => Regulations.BREEAM;
        /// <summary>
        /// Although Regulation is BREEAM, the criteria are read under EN17037. GetResults depends
        /// on this cast to SDAEN17037Criterion.
        /// </summary>
        public override AssessmentCriterion Criterion => ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SDA, Regulations.EN17037);
        public override int[] LabelRows
        {
            get
            {
                return new int[]
                {
                    0,3,0
                };
            }
        }

        public SDABREEAMResults()
        {
            criterion = Criterion as SDAEN17037Criterion;
        }

        /// <summary>
        /// Builds up to three lines: area percentage and minimum-area percentage when showDFSDAArea
        /// is set, and the median lux when showDFSDAMedian is set. Nothing is returned unless the
        /// proposed flag is set.
        /// </summary>
        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool showEx = ld.existing;
            bool showP = ld.proposed;
            bool showFailures = ld.showFailures;
            bool hidePrefixes = ld.hidePrefixes;
            bool showSDAMedian = ld.showDFSDAMedian;
            bool showSDAPercentArea = ld.showDFSDAArea;

            string str = "";
            Room room = ent as Room;


            if (showP)
            {
                var res = GetResults(room) as SDABREEAMResultDetails;
                bool formatTextRed = false;

                if (showSDAPercentArea)
                {
                    string lSDArea = CreateLabel(res.PercentOfAreaPr, 0, "P0", "N/R");
                    string lSDArea2 = CreateLabel(res.PercentOfMinAreaPr, 0, "P0", "N/R");

                    string pre0 = hidePrefixes ? "" : "SDA % of Area: ";
                    string pre1 = hidePrefixes ? "" : "SDA % of Area Min: ";

                    str = pre0 + lSDArea + TextDal.NewLine + pre1 + lSDArea2 + TextDal.NewLine;
                    // The two area lines turn red together when failures are shown and PassOrFail
                    // is anything but 1.
                    formatTextRed = showFailures && !(res.PassOrFail == 1);
                }

                string str2 = "";
                bool formatTextRed2 = false;


                if (showSDAMedian)
                {
                    str2 = (hidePrefixes ? "" : "MI ") + CreateLabel(res.MedianLux, 0, "F0", "N/R") + TextDal.NewLine;
                    // The median line is judged on its own, turning red when MedianLux is below
                    // TargetLux. For example, a median of 250 against a target of 300 is red even
                    // if the area check passed.
                    formatTextRed2 = showFailures && res.MedianLux < res.TargetLux;
                }

                if (formatTextRed)
                    str = TextDal.ColourText(str, 1);

                // Each part is coloured before they are joined, so only the part that failed is
                // red.
                if (formatTextRed2)
                    str2 = TextDal.ColourText(str2, 1);

                str += str2;
            }

            return str;
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            // PassOrFail starts at -1. If anything below throws, the message is logged and the
            // partly filled details are still returned, usually still at -1.
            SDABREEAMResultDetails data = new SDABREEAMResultDetails { PassOrFail = -1 };
            try
            {
                // Positions used below: [0] target lux, [1] target minimum lux, [2] hours per
                // year, [3] level, [4] calculation area.
                double[] targets = room.ClimateCalcFactors[Regulations.BREEAM][calcType].Result;

                data.RoomArea = room.Face.Area;
                data.CalculationArea = targets[4];

                data.Proposed = room.LitAreas[calcType].Result[6];
                // A negative proposed area stays as a -1 sentinel instead of being divided.
                // Otherwise Helper.Ratio compares it with the calculation area, rounded to
                // RoundingPrecision.
                data.PercentOfAreaPr = data.Proposed < 0 ? -1 : Helper.Ratio(data.Proposed, data.CalculationArea, RoundingPrecision);

                data.ProposedMin = room.LitAreas[calcType].Result[7];
                data.PercentOfMinAreaPr = data.ProposedMin < 0 ? -1 : Helper.Ratio(data.ProposedMin, data.CalculationArea, RoundingPrecision);

                data.TargetLux = targets[0];
                data.TargetMinLux = targets[1];
                data.HrPerYr = targets[2];
                data.Level = targets[3];
                data.AvgLux = room.DaylightAutonomyResults[(int)Helper.Results.BREEAM_Median_lux];
                data.OccupiedHours = room.DaylightAutonomyResults[(int)Helper.Results.BREEAM_Total_annual_hours];

                // A negative level is clamped to 0 before it is cast to int for the criterion
                // lookup.
                if (data.Level < 0)
                    data.Level = 0;

                string SpaceType = room.HasHorizontalWindow ? "Lit With Rooflights" : "Lit With Windows";
                // The criterion is looked up by space type, rooflights or windows, and integer
                // level. Its values then become the area thresholds below.
                var sedCrit = (SDAEN17037Criterion)criterion.GetCriterion(new SDAEN17037Criterion { SpaceType = SpaceType, IsSelected = false, Level = (int)data.Level });

                data.AreaToComply = Helper.Round(sedCrit.AreaToComply, RoundingPrecision);
                data.AreaToComplyMin = Helper.Round(sedCrit.AreaToComply2, RoundingPrecision);

                // Rooflit rooms take their minimum lux from the criterion and pass on the main
                // area alone. Window-lit rooms must meet both the main and the minimum area
                // thresholds. A pass sets the credit to Level + 1, so a level-0 criterion gives a
                // credit of 1.
                if (room.HasHorizontalWindow)
                {
                    data.TargetMinLux = sedCrit.TargetLuxMin;
                    data.AchievedCredit = data.PercentOfAreaPr >= data.AreaToComply ? sedCrit.Level + 1 : 0;
                }
                else
                    data.AchievedCredit = data.PercentOfAreaPr >= data.AreaToComply && data.PercentOfMinAreaPr >= data.AreaToComplyMin ? sedCrit.Level + 1 : 0;

                // PassOrFail is -1 when the area percentage is the -1 sentinel, 1 when a credit
                // was earned, and 0 otherwise.
                data.PassOrFail = data.PercentOfAreaPr < 0 ? -1 : data.AchievedCredit != 0 ? 1 : 0;
                
                data.WrapCalcInfo(room, calcType);

                if (Helper.CompareVer(data.Version, "6.0.0.8") >= 0)
                    data.MedianLux = room.DaylightAutonomyResults[(int)Helper.Results.BREEAM_Median_lux];
                else
                    data.MedianLux = -1;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }

            return data;
        }

        /// <summary>
        /// Always returns -1, whatever the group.
        /// </summary>
        public double GetPassTarget(GROUPS group)
        {
            return -1;
        }

        /// <summary>
        /// Passes the requested mode back unchanged.
        /// </summary>
        public Helper.LegendMode GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }

        /// <summary>
        /// Non-rooms and results with no pass state (PassOrFail below 0) are transparent. A pass
        /// always uses the pass/fail colour. A fail uses a legend colour when the legend is
        /// Gradient, or Band with more than two values; otherwise it also uses the pass/fail
        /// colour.
        /// </summary>
        public SolidColour GetSolidColor(GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            var room = entity as Room;
            if (room == null)
                return SolidColour.Transparent;

            // The incoming group is overwritten, so the legend lookup below always uses PROPOSED.
            group = GROUPS.PROPOSED; //Group Proposed (needed to evaluate proposed values)

            SDAResultDetails res = GetResults(room) as SDAResultDetails;
            if (res == null || res.PassOrFail < 0)
                return SolidColour.Transparent;

            bool resPass = res.PassOrFail == 1;

            if (!resPass && ((legendMode == Helper.LegendMode.Band && calcTypeLegendInfo != null && calcTypeLegendInfo.Values.Count > 2) || legendMode == Helper.LegendMode.Gradient))
            {
                double res2 = res.MedianLux;
                double res2_Multiplier = 100;
                // The value defaults to median lux. When the legend's first entry is in Band mode,
                // the area percentage times 100 is used instead, so 0.42 becomes 42.
                if (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.HasElement() && calcTypeLegendInfo.Values[0].Mode == (int)Helper.LegendMode.Band)
                    res2 = res.PercentOfAreaPr * res2_Multiplier;

                // In Gradient mode calcTypeLegendInfo is not checked for null before it is indexed
                // here.
                var n = GetBandResultLegendIndex(calcTypeLegendInfo, res2, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[n].Key, true, calcTypeLegendInfo.LegendResults[n].Color);
            }
            else
                return GetPassFailSolidColour(resPass, false);
        }
    }
}
