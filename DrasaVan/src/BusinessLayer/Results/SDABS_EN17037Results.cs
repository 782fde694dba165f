/*
 * Produces BS EN 17037 spatial daylight results for a room: the details record, a two-part map
 * label and a solid colour for the model view. GetResults combines the factors cached under
 * BS_EN17037 and SDA, a lit-area slot, daylight autonomy slots and a criterion matched on space
 * type. The label and the colour both recompute through GetResults, and the criterion field is
 * captured once in the constructor.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Xml.Serialization;
using DrasaVan.BusinessLayer.Results;

namespace DrasaVan.BusinessLayer.Results
{
    class SDABS_EN17037Results : SDAResults, ISolidResults
    {
        SDABS_EN17037Criterion criterion;
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.BS_EN17037;

        public override AssessmentCriterion Criterion
        {
            get
            {
                return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SDA, Helper.Regulations.BS_EN17037);
            }
        }

        public override int[] LabelRows { get { return new int[] { 0, 2, 0 }; } }


        public SDABS_EN17037Results()
        {
            // Uses an as cast, so a criterion of another type leaves the field null and GetResults
            // ends in its catch.
            criterion = Criterion as DrasaVan.BusinessLayer.AssessmentsCriterion.SDABS_EN17037Criterion;
        }

        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing,
                proposed = ld.proposed,
                failures = ld.showFailures,
                hidden = ld.hidePrefixes,
                showDFSDAMedian = ld.showDFSDAMedian,
                showDFSDAArea = ld.showDFSDAArea;

            string l = "";
            Room room = ent as Room;
            if (proposed)
            {
                SDABS_EN17037ResultsDetails ds = GetResults(room) as SDABS_EN17037ResultsDetails;

                // The area and median lines are built separately and coloured before being joined,
                // so each carries its own failure colour.
                bool areaTextHighlightFail = false;
                if (showDFSDAArea)
                {
                    string areaTitle = (hidden ? "" : "SDA % of Area: ");
                    string p = CreateLabel(ds.PercentOfAreaPr, 0, "P0", NORESULT);
                    l = areaTitle + p + TextDal.NewLine;
                    // Highlights on any PassOrFail other than 1, including the -1 of a room that
                    // has not been run.
                    areaTextHighlightFail = failures && ds.PassOrFail != 1;
                }

                string medianTxt = "";
                bool medianTextHighlightFail = false;
                if (showDFSDAMedian)
                {
                    medianTxt = (hidden ? "" : "MI ") + CreateLabel(ds.MedianLux, 0, "F0", NORESULT) + TextDal.NewLine;
                    // The median line fails on its own rule, a median below the target lux,
                    // regardless of the area result.
                    medianTextHighlightFail = failures && ds.MedianLux < ds.TargetLux;
                }
                if (areaTextHighlightFail) l = TextDal.ColourText(l, 1);
                if (medianTextHighlightFail) medianTxt = TextDal.ColourText(medianTxt, 1);

                // The area line comes first, then the median; either may be empty when its flag is
                // off.
                l += medianTxt;
            }
            return l;
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            SDABS_EN17037ResultsDetails ad = new SDABS_EN17037ResultsDetails();
            try
            {
                // Factor slots: 0 is target lux, 1 is hours per year and 2 is calculation area.
                double[] data = room.ClimateCalcFactors[Helper.Regulations.BS_EN17037][Helper.CalculationType.SDA].Result;
                ad.RoomArea = room.Face.Area;
                ad.CalculationArea = data[2];
                // Slot 5 of the SDA lit-area result is the proposed area here; a negative value
                // means the room was not run and makes the percentage -1.
                ad.Proposed = room.LitAreas[Helper.CalculationType.SDA].Result[5];
                ad.PercentOfAreaPr = ad.Proposed < 0 ? -1 : Helper.Ratio(ad.Proposed, ad.CalculationArea, RoundingPrecision);
                ad.TargetLux = data[0];
                ad.HrPerYr = data[1];
                ad.OccupiedHours = room.DaylightAutonomyResults[10];
                // Matched on space type only.
                ClimateCriterion d = criterion.GetCriterion(new ClimateCriterion { SpaceType = room.RoomType });
                ad.AreaToComply = Helper.Round(d.AreaToComply, RoundingPrecision);

                // A not-run room gets AchievedCredit 0 here; PassOrFail below and the credit text keep it not run.
                ad.AchievedCredit = ad.PercentOfAreaPr >= ad.AreaToComply ? 1 : 0;
                // For example, a percentage of 0.6 against an AreaToComply of 0.5 gives credit 1
                // and pass 1, 0.4 gives 0 and 0, and -1 gives credit 0 and PassOrFail -1.
                ad.PassOrFail = ad.PercentOfAreaPr < 0 ? -1 : (ad.AchievedCredit == 0 ? 0 : 1);
                ad.WrapCalcInfo(room, Helper.CalculationType.SDA);

                // Median added in v6.0.0.8
                if (Helper.CompareVer(ad.Version, "6.0.0.8") >=0)
                {
                    ad.MedianLux = room.DaylightAutonomyResults[11];
                }
                else
                {
                    ad.MedianLux = -1;
                }
            }
            catch (Exception e)
            {
                // Logs the message and returns whatever was filled in before the failure.
                Helper.Logger.Log(e.Message);
            }
            return ad;
        }

        public double GetPassTarget(Helper.GROUPS group)
        {
            return -1; // not support pass bar in Dashboard
        }

        public Helper.LegendMode GetLegendMode(Helper.LegendMode legendMode)
        {
            return legendMode;
        }

        /// <summary>
        /// Entities that are not rooms, and rooms not run, stay transparent, and passing rooms take
        /// the pass colour. Failing rooms take a legend colour in Gradient mode or in Band mode
        /// with more than two legend values; otherwise they take the fail colour.
        /// </summary>
        public SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            Room room = entity as Room;
            if (room == null)
            {
                return SolidColour.Transparent;
            }

            // The caller's group is replaced, so the legend lookup below always uses BOTH.
            group = Helper.GROUPS.BOTH;
            SDAResultDetails ds = GetResults(room) as SDAResultDetails;
            if (ds == null || ds.PassOrFail < 0)
            {
                return SolidColour.Transparent;
            }

            bool pass = ds.PassOrFail == 1;

            if (!pass && ((legendMode == Helper.LegendMode.Band && calcTypeLegendInfo != null && calcTypeLegendInfo.Values.Count > 2) || legendMode == Helper.LegendMode.Gradient))
            {
                double value = ds.MedianLux;
                double multy = 100;
                // When the legend's first value is in Band mode, the area fraction is scaled to a
                // percentage (0.42 becomes 42); otherwise the median lux is used as it is.
                if (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.HasElement() && calcTypeLegendInfo.Values[0].Mode == (int)Helper.LegendMode.Band)
                {
                    value = ds.PercentOfAreaPr * multy;
                }

                int idx = GetBandResultLegendIndex(calcTypeLegendInfo, value, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[idx].Key, true, calcTypeLegendInfo.LegendResults[idx].Color);
            }
            else
            {
                return GetPassFailSolidColour(pass, false);
            }
        }

    }
}
