/*
 * Computes EN 17037 SGA results by scanning every stored value of every grid point rather than
 * accumulating per sample, which is why the per-sample update does nothing. ProcessResults1 and
 * SetTragetsBy1 hold the shared calculations and return their figures, and the public overrides
 * decide which slots of the room's SGA lit-area result receive them, so subclasses can keep the
 * maths and change only the regulation or slot layout.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.CBDM
{
    class SGAEN17037PostProcess : CBDMPostProcess
    {
        public override Regulations Regulation
        {
            get
            {
                return Regulations.EN17037;
            }
        }

        protected override CalculationType CalcType
        {
            get
            {
                return CalculationType.SGA;
            }
        }

        protected double[] ProcessResults1(Room room, GROUPS group, object options)
        {
            var target = room.ClimateCalcFactors[Regulation][CalcType].Result[1];

            double sumLux = 0;
            int timesOver = 0;

            // Options must be a boxed int giving how many leading Results entries each grid point
            // holds; any other value throws on the cast.
            var gridResultsCount = (int)options;
            // Example: 10 grid points with 3 values each give 30 samples; if 12 meet the target,
            // the fraction is 0.4.
            var totalCount = room.AreaGridPoints.Count * gridResultsCount;
            foreach (var gp in room.AreaGridPoints)
            {
                for (int i = 0; i < gridResultsCount; i++)
                {
                    var value = gp.Results[i];
                    if (value >= target)
                        timesOver++;

                    sumLux += value;
                }
            }

            // Returns fraction at or above target, mean value and sample count; the double cast
            // avoids integer division, and with no samples the ratios come out NaN.
            return new double[] { timesOver / (double)totalCount, sumLux / totalCount, totalCount };
        }

        protected double SetTragetsBy1(Room room, int totalOccupiedTime)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            invTotalTimeIntervals = 1.0 / totalOccupiedTime;

            // Total occupied time expressed in HourFraction units, as stored by the callers.
            return totalOccupiedTime * HourFraction;
        }

        public override void ProcessResults(Room room, GROUPS group, object options)
        {
            var results = ProcessResults1(room, group, options);

            room.LitAreas[CalcType].Result[0] = results[0];
            room.LitAreas[CalcType].Result[1] = results[1];
            room.LitAreas[CalcType].Result[3] = results[2];
        }

        public override void SetTragetsBy(Room room, int totalOccupiedTime)
        {
            room.LitAreas[CalcType].Result[2] = SetTragetsBy1(room, totalOccupiedTime);
        }

        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {

        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            throw new NotImplementedException();
        }

        public override int GetResultIndex(CBDMIndex field)
        {
            throw new NotImplementedException();
        }
    }
}
