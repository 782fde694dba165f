/*
 * Post-processes ASE results for daylight grid points in two stages. During the hourly pass,
 * CreateSkyDistributions sets HourFraction and SetTragetsBy sets Targets and the averaging factor.
 * Both must run before UpdateAchievedTargets, which adds into a two-slot array per point: slot 0
 * holds hours at or above the lux threshold and slot 1 holds average lux. SetAchievedTargets
 * refills the same array from stored results instead. ProcessResults then sums the area of grid
 * points whose Results[0] reaches the second climate factor, and records that area with the room's
 * total grid area.
 */
using BridaNex;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class ASELEEDPostProcess : CBDMPostProcess
    {
        public override Regulations Regulation
        {
            get { return Regulations.LEED; }
        }
        protected override CalculationType CalcType
        {
            get { return CalculationType.ASE; }
        }

        const int achievedHoursIndx = 0;
        const int avgLuxIndex = 1;

        /// <summary>
        /// Ignores the requested subdivision, direct flag and DDS flag; always builds direct-only
        /// vectors at subdivision 6 with 0.533. HourFraction is set from the step, as the base does.
        /// </summary>
        public override WeatherData CreateSkyDistributions(ClimateHour climatehours, string weatherFilepath, int tregenzaSkySubDivision, ClimateFileDateFilter dateFilter, bool directOnly, bool ddsVersion, bool reLoad = false)
        {
            // The step length is converted to hours, so a 30-minute step gives 0.5 and each
            // qualifying step later adds half an hour.
            HourFraction = climatehours.MinutesStep / 60.0;
            return SkyIlluminance.CreateSkyDistributionsFromWeatherFile
                (ref skyVectorsDirect6, weatherFilepath, 6, true, climatehours, dateFilter, 0.533, reLoad);
        }
        #region Override methods
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return 0;
                case CBDMIndex.AvgLux:
                    return 1;
                default:
                    throw new ArgumentException();
            }
        }
        public override void SetTragetsBy(Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            // The factor turns the slot-1 sum into a mean. A zero count gives positive infinity
            // here, not an exception.
            invTotalTimeIntervals = 1d / totalOccupiedHours;
            // The count of steps is converted to hours, so 200 occupied half-hour steps store 100.
            room.DaylightAutonomyResults[7] = totalOccupiedHours * HourFraction;
        }
        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[2];
            // Slot 0 gains the step length in hours, not a count, whenever the lux reaches the
            // first target.
            if (lux >= Targets[0])
                achievedTargets[0] += HourFraction;
            // Each step adds lux/N, so after all N steps slot 1 holds the mean. For example, 300
            // and 500 lux with N = 2 give 150 + 250 = 400.
            achievedTargets[1] += lux * invTotalTimeIntervals;

        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[2];
            // The dictionary indexer throws KeyNotFoundException if either key is absent.
            achievedTargets[0] = results[CBDMIndex.AchievedTarget];
            achievedTargets[1] = results[CBDMIndex.AvgLux];
        }
        public override void ProcessResults(Room room, GROUPS group, object options)
        {
            double pixAchievedTarget = 0d; double totalTopLevelArea = 0d;
            double target = room.ClimateCalcFactors[Regulation][CalcType].Result[1];
            room.WorstLitPointGridIndex = -1;
            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var point = room.AreaGridPoints[i];
                var rAvgLux = point.Results[0];
                // A point's whole area counts once its Results[0] reaches the target taken from
                // Result[1] of the climate factors.
                if (rAvgLux >= target)
                    pixAchievedTarget += point.Area;
                totalTopLevelArea += point.Area;
            }
            // EXISTING maps to slot 0, and every other group maps to slot 1.
            int grpIndx = group == GROUPS.EXISTING ? 0 : 1;
            room.LitAreas[CalcType].Result[grpIndx] = pixAchievedTarget;
            // Total grid area is written to Result[2] for later percentage calculations, in the LEED
            // slot that ASEResults reads under either regulation.
            room.ClimateCalcFactors[Regulations.LEED][CalcType].Result[2] = totalTopLevelArea;
        }
        #endregion
    }
}
