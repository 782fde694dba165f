/*
 * Computes SDA results under EFA. UpdateAchievedTargets accumulates, per point, the hours at the
 * target lux and a time-averaged lux. ProcessResults turns the hours into fractions of the EFA
 * hour total and sums the area of points whose fraction reaches the target. It also writes an
 * area-weighted mean lux for the room. SetTragetsBy must run first, since it sets Targets,
 * invTotalTimeIntervals and the hour total that both methods use.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class SDAEFAPostProcess : CBDMPostProcess
    {
        #region Result variables

        private const int achievedHoursIndex = 0;
        private const int avgLuxIndex = 1;

        private const int totalAreaResultIndex = 2;
        private const int labelledAreaResultIndex = 4;

        #endregion

        #region CBDMPostProcess

        public override Helper.Regulations Regulation
        {
            get
            {
                return Helper.Regulations.EFA;
            }
        }

        protected override Helper.CalculationType CalcType
        {
            get
            {
                return Helper.CalculationType.SDA;
            }
        }

        #region Room Level

        /// <summary>
        /// Only two fields are mapped, so AchievedMinTarget and any other field throw
        /// ArgumentException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return achievedHoursIndex;
                case CBDMIndex.AvgLux:
                    return avgLuxIndex;
                default:
                    throw new ArgumentException();
            }
        }

        public override void SetTragetsBy(DataAccessLayer.Framework.Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            invTotalTimeIntervals = 1.0 / totalOccupiedHours;

            room.DaylightAutonomyResults[(int)Helper.Results.EFA_Total_annual_hours] = totalOccupiedHours * HourFraction;
        }

        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achivedHour
                //1 index avgIncident_Lux
                achievedTargets = new double[2];
            }

            if (lux >= Targets[targetLuxIndex])
            {
                achievedTargets[achievedHoursIndex] += HourFraction;
            }
            // Slot 1 becomes the mean lux over the occupied intervals. With invTotalTimeIntervals
            // of 1/3 and readings of 300, 600 and 900 lux, it ends at 600.
            achievedTargets[avgLuxIndex] += lux * invTotalTimeIntervals;
        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achieved_hours
                //1 index avgIncident_Lux
                achievedTargets = new double[2];
            }

            // Both keys must be present, or the dictionary indexer throws.
            achievedTargets[achievedHoursIndex] = results[CBDMIndex.AchievedTarget];
            achievedTargets[avgLuxIndex] = results[CBDMIndex.AvgLux];
        }

        #endregion

        public override void ProcessResults(DataAccessLayer.Framework.Room room, Helper.GROUPS group, object options)
        {
            double totalArea = 0;
            double labelledArea = 0;
            double totalLabelledArea = 0;
            // This value is compared with a fraction of hours, not with a lux level.
            double targetLux = room.ClimateCalcFactors[Regulation][CalcType].Result[targetMinLuxIndex]; //Target achieved hours ratio
            double inverseTotalTimeIntervals = 1.0 / room.DaylightAutonomyResults[(int)Helper.Results.EFA_Total_annual_hours];
            bool isSpaceGrouping = false;
            double ferfAreaValue = 0;

            //Parameter options can be non list depending on spaceGrouping
            if (options != null && options is Tuple<bool, double>)
            {
                isSpaceGrouping = (options as Tuple<bool, double>).Item1;
                ferfAreaValue = (options as Tuple<bool, double>).Item2;
            }


            room.WorstLitPointGridIndex = -1;

            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                GridPoint gridPoint = room.AreaGridPoints[i];
                double gridArea = gridPoint.Area;
                double gridAvgLux = gridPoint.Results[avgLuxIndex];
                double achievedHoursRatio = gridPoint.Results[achievedHoursIndex] * inverseTotalTimeIntervals;

                if (achievedHoursRatio >= targetLux)
                {
                    labelledArea += gridArea;
                }
                if (isSpaceGrouping)
                {
                    // The ratio replaces the stored hours, so a repeated call with space grouping
                    // divides again.
                    gridPoint.Results[achievedHoursIndex] = achievedHoursRatio;
                }
                // Accumulates lux times area for the weighted mean below.
                totalLabelledArea += gridAvgLux * gridArea;
                totalArea += gridArea;
            }

            // The divisor of the mean becomes the face area. For example, 2 m² at 500 lux and 2 m²
            // at 300 lux over a 5 m² face give 1600 / 5 = 320. A zero face area yields a
            // non-finite value.
            if (ferfAreaValue == 0)
            {
                totalArea = room.Face.Area;
            }

            room.ClimateCalcFactors[Regulation][CalcType].Result[totalAreaResultIndex] = totalArea;
            room.LitAreas[CalcType].Result[labelledAreaResultIndex] = labelledArea;
            room.DaylightAutonomyResults[(int)Helper.Results.EFA_Average_lux_achieved] = totalLabelledArea / totalArea;
        }

        #endregion
    }
}
