/*
 * Computes SDA results under EN 17037. SetTragetsBy caches the targets and writes the hour total.
 * ProcessGridPointResults gives each sensor three slots: hours at the target lux, hours at the
 * minimum lux, and the median lux. ProcessResults converts both hour counts to fractions of the
 * total and sums the areas that reach the udi fraction. It also picks the point with the lowest
 * median as the worst-lit one and stores the median of medians. SetTragetsBy must run before both
 * other steps, because they read Targets and the stored total.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class SDAEN17037PostProcess : CBDMPostProcess
    {
        #region Result variables

        private const int achievedHoursIndex = 0;
        private const int achievedHoursMinIndex = 1;
        private const int medianLuxIndex = 2;

        /// <summary>
        /// These slots index the room-level arrays, ClimateCalcFactors for the total area and
        /// LitAreas for the two labelled areas, not a sensor's Results.
        /// </summary>
        private const int totalAreaResultIndex = 4;
        private const int labelledAreaResultIndex = 1;
        private const int labelledAreaMinResultIndex = 2;

        #endregion

        #region CBDMPostProcess

        public override Helper.Regulations Regulation
        {
            get
            {
                return Helper.Regulations.EN17037;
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
        /// Any field other than these three throws ArgumentException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return achievedHoursIndex;
                case CBDMIndex.AchievedMinTarget:
                    return achievedHoursMinIndex;
                case CBDMIndex.AvgLux:
                    return medianLuxIndex;
                default:
                    throw new ArgumentException();

            }
        }

        public override void SetTragetsBy(DataAccessLayer.Framework.Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            invTotalTimeIntervals = 1.0 / totalOccupiedHours;
            room.DaylightAutonomyResults[(int)Helper.Results.Total_annual_hours] =
                totalOccupiedHours * HourFraction;
        }

        /// <summary>
        /// The array is allocated on a sensor's first hour. One HourFraction is added for each
        /// target that the lux reaches, and the median slot is left to the caller.
        /// </summary>
        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achieved_hours
                //1 index achieved_hours_W50
                //2 index medianLux
                achievedTargets = new double[3];
            }

            if (lux >= Targets[targetLuxIndex])
            {
                achievedTargets[achievedHoursIndex] += HourFraction;
            }
            if (lux >= Targets[targetMinLuxIndex])
            {
                achievedTargets[achievedHoursMinIndex] += HourFraction;
            }
        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achieved_hours
                //1 index achieved_hours_W50
                //2 index median_lux
                achievedTargets = new double[3];
            }
            // All three keys must be present, or the dictionary indexer throws.
            achievedTargets[achievedHoursIndex] = results[CBDMIndex.AchievedTarget];
            achievedTargets[achievedHoursMinIndex] = results[CBDMIndex.AchievedMinTarget];
            achievedTargets[medianLuxIndex] = results[CBDMIndex.AvgLux];
        }

        #endregion

        #region Gridpoint level

        public override void ProcessGridPointResults(List<GridPoint> sensors, List<IterationInfo> iterationsInfo, bool ddsVersion)
        {
            // Each block writes only the sensors from info.Start onward, so the ranges must not
            // overlap.
            Parallel.ForEach(iterationsInfo, info =>
            {
                for (int j = 0; j < info.HourlyLuxValuesDc.Length; j++)
                {
                    double[] gpResult = null;
                    double[] luxVector = info.HourlyLuxValuesDc[j];
                    double[] luxVectorDcd = info.HourlyLuxValuesDcd[j];
                    double[] luxVectorCds = info.HourlyLuxValuesCds[j];
                    double[] luxVectorRounded = new double[luxVector.Length];

                    for (int hour = 0; hour < luxVector.Length; hour++)
                    {
                        double lux;
                        if (ddsVersion)
                        {
                            lux = luxVector[hour] - luxVectorDcd[hour] + luxVectorCds[hour]; //DDS
                        }
                        else
                        {
                            lux = luxVector[hour];
                        }
                        // Rounded values feed both the threshold checks and the median.
                        lux = lux.Round();
                        luxVectorRounded[hour] = lux;
                        UpdateAchievedTargets(lux, ref gpResult);
                    }

                    var median = MathNet.Numerics.Statistics.Statistics.Median(luxVectorRounded);
                    // An empty lux vector leaves gpResult null, so this line would throw.
                    gpResult[2] = median.Round();//medianLuxIndex 2.

                    sensors[j + info.Start].Results = gpResult;
                }
            });
        }

        #endregion

        public override void ProcessResults(DataAccessLayer.Framework.Room room, Helper.GROUPS group, object options)
        {
            double totalArea = 0;
            double labelledArea = 0;
            double labelledArea_MinTarget = 0;
            double lowestAreaValue = double.MaxValue;
            double targetLux = room.ClimateCalcFactors[Regulation][CalcType].Result[udi]; //Target W50 point percentage
            // Both hour counts and this total scale with HourFraction, so 1000 of 4000 intervals
            // gives a ratio of 0.25.
            double inverseTotalTimeIntervals = 1.0 / room.DaylightAutonomyResults[(int)Helper.Results.Total_annual_hours];

            bool isSpaceGrouping = false;
            double ferfAreaValue = 0;

            //Parameter options can be non list depending on spaceGrouping
            if (options != null && options is Tuple<bool, double>)
            {
                isSpaceGrouping = (options as Tuple<bool, double>).Item1;
                ferfAreaValue = (options as Tuple<bool, double>).Item2;
            }
            room.WorstLitPointGridIndex = -1;

            double[] medianLuxValues = new double[room.AreaGridPoints.Count];

            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                GridPoint gridPoint = room.AreaGridPoints[i];
                double gridArea = gridPoint.Area;
                double medianLux = gridPoint.Results[medianLuxIndex];
                double achievedHoursRatio = gridPoint.Results[achievedHoursIndex] * inverseTotalTimeIntervals;//i.e. percentage
                double achievedHoursMinRatio = gridPoint.Results[achievedHoursMinIndex] * inverseTotalTimeIntervals;//i.e. percentage

                medianLuxValues[i] = medianLux;

                if (achievedHoursRatio >= targetLux) //Target W50 point percentage
                {
                    labelledArea += gridArea;
                }
                // The minimum-lux hours are tested against the same udi fraction as the target
                // hours.
                if (achievedHoursMinRatio >= targetLux) //Target W50 point percentage
                {
                    labelledArea_MinTarget += gridArea;
                }
                if (isSpaceGrouping)
                {
                    // The ratio replaces the stored hours, so a repeated call with space grouping
                    // divides again.
                    gridPoint.Results[achievedHoursIndex] = achievedHoursRatio;
                }

                totalArea += gridArea;

                // Strict < keeps the first of equal medians as the worst-lit point.
                if (medianLux < lowestAreaValue)
                {
                    lowestAreaValue = medianLux;
                    room.WorstLitPointGridIndex = i;
                }
            }

            double median = MathNet.Numerics.Statistics.Statistics.Median(medianLuxValues);

            // A zero or absent options area replaces the summed grid area with the face area.
            if (ferfAreaValue == 0)
            {
                totalArea = room.Face.Area;
            }

            room.ClimateCalcFactors[Regulation][CalcType].Result[totalAreaResultIndex] = totalArea;
            room.LitAreas[CalcType].Result[labelledAreaResultIndex] = labelledArea;
            room.LitAreas[CalcType].Result[labelledAreaMinResultIndex] = labelledArea_MinTarget;
            room.DaylightAutonomyResults[(int)Helper.Results.Median_lux] = median.Round();
        }

        #endregion
    }
}
