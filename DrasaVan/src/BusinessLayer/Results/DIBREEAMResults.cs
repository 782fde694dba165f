/*
 * Builds the BREEAM daylight-hours (DI) results for a room, along with its map label and its
 * default legend. GetResults combines three sources: the factors cached on the room under BREEAM
 * and DI, the room's daylight autonomy array, and a criterion matched to the room. From these it
 * builds a DIBREEAMResultDetails with credit and pass state, and GetResultLabel and
 * GetSelftestResults both go through it. GetResults uses the criterion captured in the
 * constructor, not a fresh lookup through Criterion.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace DrasaVan.BusinessLayer.Results
{
    class DIBREEAMResults : CalculationResults
    {
        /// <summary>
        /// Set by an as cast in the constructor, so it is null when the project's DI/BREEAM
        /// criterion is not a DIBREEAMCriterion. GetResults then throws at GetCriterion and returns
        /// details filled only up to that step.
        /// </summary>
        DIBREEAMCriterion criterion;
        /// <summary>Legend mode numbers of the DI legend; they index the units and ranges lists.</summary>
        static class LegendMode { public const int Band = 0, Gradient = 1, LumenAUF = 2, LumenMLI = 3; }
        public override int[] LabelRows { get { return new int[] { 0, 2, 0 }; } }
        public override Helper.Regulations Regulation { get; } = Helper.Regulations.BREEAM;
        public override AssessmentCriterion Criterion
        {
            get
            {
                // Looked up on every access; the constructor reads it once into the criterion
                // field.
                return ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.DI, Helper.Regulations.BREEAM);
            }
        }

        public override string GetResultLabel(ComputableEntity ent, LabelDetails ld)
        {
            bool existing = ld.existing,
                proposed = ld.proposed,
                failures = ld.showFailures,
                hidden = ld.hidePrefixes;

            string l = "";
            Room room = ent as Room;
            // Only the proposed case produces text; with proposed off the label is empty.
            if (proposed)
            {
                // Runs the full GetResults for the room, so each label recomputes the credit from
                // the cached arrays.
                DIBREEAMResultDetails ds = GetResults(room) as DIBREEAMResultDetails;
                string s = CreateLabel(ds.ReqLuxAchievedHours, 0, "F0", NORESULT);
                string w = CreateLabel(ds.WLPAchievedHours, 0, "F0", NORESULT);
                // hidePrefixes drops both captions, leaving just the two numbers, each ended by
                // TextDal.NewLine.
                string h1 = hidden ? "" : "DI Req Lux Hrs: ";
                string h2 = hidden ? "" : "DI WLP Hrs: ";
                l = h1 + s + TextDal.NewLine + h2 + w + TextDal.NewLine;
            }
            return l;
        }

        public override CalculationTypeLegend GetDefaultLegend()
        {
            
            
            // One unit per legend mode, in LegendMode order: Band shows whether the criteria are
            // met, Gradient shows lux, and both lumen modes show hours.
            List<string> units = new List<string> { "Meets Criteria", "Lux", "Hours", "Hours" };

            // Band runs 0 to 3, Gradient 0 to 300 lux, and a single 0 to 2000 range serves both
            // lumen modes.
            LegendRange rb = new LegendRange(0, 3);
            LegendRange rm = new LegendRange(0, 300);
            LegendRange rp = new LegendRange(0, 2000);

           
            // Each mode gets four stops from gray to green, and each number is the stop's value
            // within that mode's range; for example, the Gradient stops sit at 0, 100, 200 and 300
            // lux.
            List<LegendColors> legend = new List<LegendColors>
            {
                new LegendColors(System.Drawing.Color.Gray.ToArgb(), 0, LegendMode.Band),
                new LegendColors(System.Drawing.Color.DarkCyan.ToArgb(), 1, LegendMode.Band),
                new LegendColors(System.Drawing.Color.Cyan.ToArgb(), 2, LegendMode.Band),
                new LegendColors(System.Drawing.Color.Green.ToArgb(), 3, LegendMode.Band),
                new LegendColors(System.Drawing.Color.Gray.ToArgb(), 0, LegendMode.Gradient),
                new LegendColors(System.Drawing.Color.DarkCyan.ToArgb(), 100, LegendMode.Gradient),
                new LegendColors(System.Drawing.Color.Cyan.ToArgb(), 200, LegendMode.Gradient),
                new LegendColors(System.Drawing.Color.Green.ToArgb(), 300, LegendMode.Gradient),
                new LegendColors(System.Drawing.Color.Gray.ToArgb(), 0, LegendMode.LumenAUF),
                new LegendColors(System.Drawing.Color.DarkCyan.ToArgb(), 1000, LegendMode.LumenAUF),
                new LegendColors(System.Drawing.Color.Cyan.ToArgb(), 1500, LegendMode.LumenAUF),
                new LegendColors(System.Drawing.Color.Green.ToArgb(), 2000, LegendMode.LumenAUF),
                new LegendColors(System.Drawing.Color.Gray.ToArgb(), 0, LegendMode.LumenMLI),
                new LegendColors(System.Drawing.Color.DarkCyan.ToArgb(), 1000, LegendMode.LumenMLI),
                new LegendColors(System.Drawing.Color.Cyan.ToArgb(), 1500, LegendMode.LumenMLI),
                new LegendColors(System.Drawing.Color.Green.ToArgb(), 2000, LegendMode.LumenMLI),
                
            };

            List<LegendRange> legendh = new List<LegendRange>
            {
                rb, rm, rp, rp
            };

            // ModeBand and ModeGradient repeat LegendMode.Band and LegendMode.Gradient, which are
            // also the positions of their entries in units and ranges.
            LegendMinMaxValues legendVal = new LegendMinMaxValues
            {
                Units = units,
                ModeBand = 0,
                ModeGradient = 1,
                MinMaxRanges = legendh
            };

            return new CalculationTypeLegend
            {
                CalculationType = calcType,
                LegendValues = legendVal,
                BandLegendColors = new LegendInfo(calcType, legend)
            };
        }

        public DIBREEAMResults()
        {
            criterion = Criterion as DrasaVan.BusinessLayer.AssessmentsCriterion.DIBREEAMCriterion;
        }

        public override ResultDetails GetResults(ComputableEntity ent)
        {
            Room room = ent as Room;
            DIBREEAMResultDetails ad = new DIBREEAMResultDetails();
            try
            {
                // Cached factor slots: 0 is required lux, 1 is WLP required lux, 2 is target hours
                // per year and 3 is calculation area. A missing BREEAM or DI entry throws, and the
                // catch logs it.
                double[] data = room.ClimateCalcFactors[Helper.Regulations.BREEAM][Helper.CalculationType.DI].Result;
                ad.RoomArea = room.Face.Area;
                ad.CalculationArea = data[3];
                ad.ReqLuxBREEAM = data[0];
                ad.WLPReqLuxBREEAM = data[1];
                ad.HrPerYr = data[2];

                // Matched on the room's property type and space type together with the target
                // hours, with IsSelected false. The result is cast directly, so a criterion of
                // another type throws into the catch.
                DIBREEAMCriterion d = (DIBREEAMCriterion)criterion.GetCriterion(new ClimateCriterion 
                                                                                { 
                                                                                    PropertyType = room.PropertyType, 
                                                                                    SpaceType = room.RoomType, 
                                                                                    IsSelected = false ,
                                                                                    TargetHours = ad.HrPerYr,
                                                                                });

                // The cast truncates: 2.0 gives 2 and 1.9 gives 1.
                int twoCredit = (int)d.CreditForAreaToComply; 

                // Daylight autonomy slots 0 to 3 hold achieved hours, perimeter offset, WLP hours
                // and occupied hours; slots 12 to 17 hold the averages and area shares.
                ad.ReqLuxAchievedHours = room.DaylightAutonomyResults[0];
                ad.OffsetFromPerimeter = room.DaylightAutonomyResults[1];
                ad.WLPAchievedHours = room.DaylightAutonomyResults[2];
                ad.OccupiedHours = room.DaylightAutonomyResults[3];

                ad.AvgAnnualLux = room.DaylightAutonomyResults[12];
                ad.PercentOfAreaMeetingReqLux = room.DaylightAutonomyResults[13];
                ad.AvgAchievedHours = room.DaylightAutonomyResults[14];
                ad.PercentOfAreaMeetingAchievedHours = room.DaylightAutonomyResults[15];
                ad.AvgWLPAchievedHours = room.DaylightAutonomyResults[16];
                ad.PercentOfAreaMeetingWLPAchievedHours = room.DaylightAutonomyResults[17];

                // A value of -1 in the required-lux slot marks a room that has not been run.
                ad.HasBeenRun = ad.ReqLuxAchievedHours != -1;

                // Credit needs both hour counts to reach the target. For example, with HrPerYr
                // 2650, req lux hours 2700 and WLP hours 2600 the credit is 0 because WLP falls
                // short; with WLP at 2650 it becomes twoCredit. A not-run room at -1 gets 0
                // whenever the target is not negative.
                ad.AchievedCredit = ad.ReqLuxAchievedHours >= ad.HrPerYr && ad.WLPAchievedHours >= ad.HrPerYr ? twoCredit : 0;
                ad.AreaToComply = d.AreaToComply;
                // Only 0 or 1 is set here, never -1, so a not-run room counts as a fail while its
                // credit text still reads "N/R".
                ad.PassOrFail = ad.AchievedCredit == 0 ? 0 : 1;

                ad.WrapCalcInfo(room, Helper.CalculationType.DI);
            }
            catch (Exception e)
            {
                // Only the message is logged; the partly filled details are still returned, and
                // fields not yet reached keep their default values.
                Helper.Logger.Log(e.Message);
            }
            return ad;
        }

        public override ResultDetails GetSelftestResults(ComputableEntity ent)
        {
            // Self-test results use the same calculation as normal results.
            return GetResults(ent);
        }


    }
}
