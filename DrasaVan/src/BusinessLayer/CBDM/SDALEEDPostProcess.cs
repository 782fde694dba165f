/*
 * Accumulates per-grid-point results for the LEED sDA daylight check and rolls them up into
 * room-level area figures. SetTragetsBy loads Targets from the room's LEED/SDA factor result, sets
 * invTotalTimeIntervals and stores the total occupied time in DaylightAutonomyResults[7];
 * UpdateAchievedTargets relies on the first two. UpdateAchievedTargets is called once per lux
 * sample to fill a two-slot array of hours at or above the lux target and running mean lux, and
 * SetAchievedTargets fills the same array from a result dictionary instead. ProcessResults later
 * reads each grid point's Results in that layout and writes lit area, total area and area-weighted
 * mean lux back to the room.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.CBDM
{
    class SDALEEDPostProcess : CBDMPostProcess
    {
        /// <summary>
        /// Slot positions in the two-element achieved-targets array, also used as indexes into each
        /// GridPoint's Results.
        /// </summary>
        private const int achievedHoursIndex = 0;
        private const int avgLuxIndex = 1;

        public override Regulations Regulation
        {
            get
            {
                return Regulations.LEED;
            }
        }

        protected override CalculationType CalcType
        {
            get
            {
                return CalculationType.SDA;
            }
        }

        /// <summary>
        /// Maps a result field to its slot in the achieved-targets array; any field other than
        /// AchievedTarget or AvgLux throws ArgumentException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return achievedHoursIndex;
                case CBDMIndex.AvgLux:
                    return avgLuxIndex;
            }
            throw new ArgumentException();
        }

        public override void SetTragetsBy(Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            // With 2000 occupied hours this is 0.0005, so each of the 2000 lux samples adds
            // lux/2000 and the avg-lux slot ends up as the plain mean.
            invTotalTimeIntervals = 1.0 / totalOccupiedHours;
            room.DaylightAutonomyResults[7] = totalOccupiedHours * HourFraction;
        }

        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[2];

            // A sample counts toward achieved hours when it meets or exceeds the lux threshold in
            // Targets[0].
            if (lux >= Targets[0])
                achievedTargets[achievedHoursIndex] += HourFraction;

            achievedTargets[avgLuxIndex] += lux * invTotalTimeIntervals;
        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[2];

            achievedTargets[achievedHoursIndex] = results[CBDMIndex.AchievedTarget];
            achievedTargets[avgLuxIndex] = results[CBDMIndex.AvgLux];
        }

        public override void ProcessResults(Room room, GROUPS group, object options)
        {
            double litArea = 0;
            double totalArea = 0;
            double sumLux = 0;

            // Result[1] is the required fraction of occupied time, compared below against each
            // point's achieved-hours fraction.
            var target = room.ClimateCalcFactors[Regulation][CalcType].Result[1]; // same with Targets[1]
            // Reciprocal of the total occupied time stored by SetTragetsBy; a point with 1500 of
            // 2000 hours gives 0.75.
            var invTotal = 1 / room.DaylightAutonomyResults[7];

            var useNetArea = false;
            var netAreaPercent = 0.0;
            // Options are read only when they are a Tuple<bool, double>; otherwise net-area use
            // stays off and the percent stays 0.
            if (options != null && options is Tuple<bool, double>)
            {
                var _options = options as Tuple<bool, double>;
                useNetArea = _options.Item1;
                netAreaPercent = _options.Item2;
            }

            var Ave20lux = 0.0;
            var AvgResult = room.ClimateCalcFactors[Regulation][CalcType].Result[0];
            room.WorstLitPointGridIndex = -1;
            for (int g = 0; g < room.AreaGridPoints.Count; g++)
            {
                GridPoint gp = room.AreaGridPoints[g];
                var area = gp.Area;
                var lux = gp.Results[avgLuxIndex];
                var hoursAchieved = gp.Results[achievedHoursIndex] * invTotal;

                if (hoursAchieved >= target)
                    litArea += area;

                // for LEED showing lux hours.
                if (useNetArea)
                    gp.Results[achievedHoursIndex] = hoursAchieved;

                totalArea += area;
                sumLux += lux * area;
                if (lux > AvgResult)
                    Ave20lux += area;
            }

            // When the percent is 0, including when no options were given, the room face area
            // replaces the summed grid-point area as the divisor.
            if (netAreaPercent == 0)
                totalArea = room.Face.Area;

            Ave20lux = Ave20lux / totalArea;

            // Stores total area on the factor result, lit area on the SDA lit-area result and
            // area-weighted mean lux in DaylightAutonomyResults[6].
            room.ClimateCalcFactors[Regulation][CalcType].Result[2] = totalArea;
            room.LitAreas[CalcType].Result[3] = litArea;
            room.DaylightAutonomyResults[6] = sumLux / totalArea;
        }
    }
}
