/*
 * Sorts each lux sample into three useful-daylight-illuminance bands bounded by Targets[0] and
 * Targets[1], adding HourFraction to the matching slot of a three-element array. SetTragetsBy must
 * run before sampling, because it loads Targets and stores the total occupied time in the room's
 * UDI lit-area result slot 2. ProcessResults divides every grid point's three bands by that total
 * and then derives area-weighted mean, minimum and below-target area share from the middle band.
 */
using System;
using System.Collections.Generic;
using DrasaVan.BusinessLayer.CBDM;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.CBDM
{
    class UDIEFAPostProcess : CBDMPostProcess
    {
        /// <summary>
        /// Slot order of the three bands in both the achieved-targets array and each GridPoint's
        /// Results.
        /// </summary>
        private const int udiSIndex = 0;
        private const int udiAIndex = 1;
        private const int udiEIndex = 2;

        public override Regulations Regulation
        {
            get { return Regulations.EFA; }
        }

        protected override CalculationType CalcType
        {
            get { return CalculationType.UDI; }
        }

        /// <summary>
        /// Maps each UDI band field to its slot; any other field throws ArgumentException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.UDIs:
                    return udiSIndex;
                case CBDMIndex.UDIa:
                    return udiAIndex;
                case CBDMIndex.UDIe:
                    return udiEIndex;
            }
            throw new ArgumentException();
        }

        public override void SetTragetsBy(Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            room.LitAreas[CalcType].Result[2] = totalOccupiedHours * HourFraction;
        }

        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[3];

            // With Targets of 100 and 3000, a lux of 50 goes to slot 0, 100 to slot 1, and 3000 or
            // more to slot 2; each sample lands in exactly one band.
            if (lux < Targets[0])
                achievedTargets[udiSIndex] += HourFraction;
            else if (Targets[0] <= lux && lux < Targets[1])
                achievedTargets[udiAIndex] += HourFraction;
            else
                achievedTargets[udiEIndex] += HourFraction;
        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
                achievedTargets = new double[3];

            achievedTargets[udiSIndex] = results[CBDMIndex.UDIs];
            achievedTargets[udiAIndex] = results[CBDMIndex.UDIa];
            achievedTargets[udiEIndex] = results[CBDMIndex.UDIe];
        }

        public override void ProcessResults(Room room, GROUPS group, object options)
        {
            var minLux = double.MaxValue;
            double avgLux = 0;
            double UDIA = 0;

            // Result[2] is the minimum acceptable fraction of time in the middle band.
            var target = room.ClimateCalcFactors[Regulation][CalcType].Result[2]; // same with Targets[2]
            var invTotal = 1 / room.LitAreas[CalcType].Result[2];

            double totalArea = 0;
            room.WorstLitPointGridIndex = -1;
            for (int g = 0; g < room.AreaGridPoints.Count; g++)
            {
                GridPoint gp = room.AreaGridPoints[g];
                // Converts accumulated time into fractions in place, so running ProcessResults
                // again would divide the stored values a second time.
                gp.Results[udiSIndex] *= invTotal;
                gp.Results[udiAIndex] *= invTotal;
                gp.Results[udiEIndex] *= invTotal;

                var area = gp.Area;
                var result = gp.Results[udiAIndex];

                // MIN UDIA lux
                if (result < target)
                    UDIA += area;

                avgLux += result * area;
                totalArea += area;

                // Tracks the lowest middle-band fraction and its point index; with no grid points
                // the index stays -1 and the minimum stays double.MaxValue.
                if (result < minLux)
                {
                    minLux = result;
                    room.WorstLitPointGridIndex = g;
                }
            }

            // Writes total area, area-weighted mean middle-band fraction, that minimum, and the
            // share of area below target.
            room.ClimateCalcFactors[Regulation][CalcType].Result[3] = totalArea;
            room.LitAreas[CalcType].Result[0] = avgLux / totalArea;
            room.LitAreas[CalcType].Result[1] = minLux;
            room.LitAreas[CalcType].Result[3] = UDIA / totalArea;
        }
    }
}
