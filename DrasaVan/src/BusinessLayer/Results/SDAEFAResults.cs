/*
 * Produces EFA spatial daylight results for a room and its solid colour in the model view.
 * GetResults reads the factors cached under EFA and SDA, lit-area slot 4 and daylight autonomy
 * slots 8 and 9, and sets PassOrFail directly. AchievedCredit is not set here, which is why the
 * EFA credit text reads PassOrFail. GetSolidColor recomputes through GetResults for each call.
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
    class SDAEFAResults : SDAResults, ISolidResults
    {
        SDAEFACriterion criterion;
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.EFA;

        public override AssessmentCriterion Criterion
        {
            get
            {
                return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.SDA, Helper.Regulations.EFA);
            }
        }

        public override int[] LabelRows { get { return new int[] { 0, 1, 0 }; } }

        public SDAEFAResults()
        {
            criterion = Criterion as DrasaVan.BusinessLayer.AssessmentsCriterion.SDAEFACriterion;
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            SDAEFAResultDetails ad = new SDAEFAResultDetails();
            try
            {
                double[] data = room.ClimateCalcFactors[Helper.Regulations.EFA][Helper.CalculationType.SDA].Result;
                ad.RoomArea = room.Face.Area;
                ad.CalculationArea = data[2];
                // Slot 4 holds the EFA proposed area; a negative value means the room was not run
                // and gives a percentage of -1.
                ad.Proposed = room.LitAreas[Helper.CalculationType.SDA].Result[4];
                ad.PercentOfAreaPr = ad.Proposed < 0 ? -1 : Helper.Ratio(ad.Proposed, ad.CalculationArea, RoundingPrecision);
                ad.TargetLux = data[0];
                ad.HrPerYr = data[1];
                ad.AvgLux = room.DaylightAutonomyResults[8];
                ad.OccupiedHours = room.DaylightAutonomyResults[9];
                // Matched on property type, whereas the BS EN 17037 results match on space type.
                ClimateCriterion d = criterion.GetCriterion(new ClimateCriterion { PropertyType = room.PropertyType });
                ad.AreaToComply = Helper.Round(d.AreaToComply, RoundingPrecision);

                // Meeting AreaToComply exactly counts as a pass: 0.5 against 0.5 gives 1, 0.49
                // gives 0, and -1 gives -1.
                ad.PassOrFail = ad.PercentOfAreaPr < 0 ? -1 : (ad.PercentOfAreaPr < ad.AreaToComply ? 0 : 1);
                ad.WrapCalcInfo(room, Helper.CalculationType.SDA);
            }
            catch (Exception e)
            {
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

        public SolidColour GetSolidColor(Helper.GROUPS group, ComputableEntity entity, LegendInfo calcTypeLegendInfo, Helper.LegendMode legendMode)
        {
            Room room = entity as Room;
            if (room == null)
            {
                return SolidColour.Transparent;
            }

            group = Helper.GROUPS.BOTH;
            // Rooms with PassOrFail -1, which have not been run, get no colour.
            SDAResultDetails ds = GetResults(room) as SDAResultDetails;
            if (ds == null || ds.PassOrFail < 0)
            {
                return SolidColour.Transparent;
            }

            bool pass = ds.PassOrFail == 1;

            if (!pass && ((legendMode == Helper.LegendMode.Band && calcTypeLegendInfo != null && calcTypeLegendInfo.Values.Count > 2) || legendMode == Helper.LegendMode.Gradient))
            {
                // Average lux is the gradient value; a legend whose first value is in Band mode
                // uses the area fraction times 100 instead.
                double value = ds.AvgLux;
                double multy = 100;
                if (calcTypeLegendInfo != null && calcTypeLegendInfo.Values.HasElement() && calcTypeLegendInfo.Values[0].Mode == (int)Helper.LegendMode.Band)
                {
                    value = ds.PercentOfAreaPr * multy;
                }

                int idx = GetBandResultLegendIndex(calcTypeLegendInfo, value, group);
                return new SolidColour(calcTypeLegendInfo.LegendResults[idx].Key, true, calcTypeLegendInfo.LegendResults[idx].Color);
            }
            else
            {
                // Passing rooms, and failing rooms under a Band legend with two or fewer values,
                // get the plain pass or fail colour.
                return GetPassFailSolidColour(pass, false);
            }
        }

    }
}
