/*
 * Builds SDA results under BS EN 17037. Each sensor gets its hours at the target lux and a median
 * lux. The room gets the area whose hour fraction reaches the target, the grid or face area, and
 * the median of the point medians. SetTragetsBy must run first, since UpdateAchievedTargets reads
 * Targets and ProcessResults divides by the EN17037 hour total it writes. No minimum-lux count is
 * kept and no worst-lit point is searched for, so WorstLitPointGridIndex stays -1.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class SDABS_EN17037PostProcess : CBDMPostProcess
    {
        #region Resulut Variables

        private const int achievedHoursIndex = 0;
        /// <summary>
        /// Slot 1 of each sensor's array is allocated but never written, so it stays 0.
        /// </summary>
        private const int unusedIndex = 1;
        private const int medianLuxIndex = 2;

        /// <summary>
        /// totalAreaResultIndex addresses ClimateCalcFactors, and labelledAreaResultIndex addresses
        /// LitAreas.
        /// </summary>
        private const int totalAreaResultIndex = 2;
        private const int labelledAreaResultIndex = 5;

        #endregion

        #region CBDMPostProcess

        public override Helper.Regulations Regulation
        {
            get
            {
                return Helper.Regulations.BS_EN17037;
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
        /// Only these two fields exist, so AchievedMinTarget throws ArgumentException like any
        /// unlisted field.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return achievedHoursIndex;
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

            room.DaylightAutonomyResults[(int)Helper.Results.EN17037_Total_annual_hours] = totalOccupiedHours * HourFraction;
        }

        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achieved_hours
                //1 index means unused
                //2 index median_lux
                achievedTargets = new double[3];
            }

            // Slot 0 is written by its literal index, which matches achievedHoursIndex.
            if (lux >= Targets[targetLuxIndex])
            {
                achievedTargets[0] += HourFraction;
            }
        }

        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                //0 index achieved_hours
                //1 index means unused
                //2 index medianLux
                achievedTargets = new double[3];
            }
            // Both keys must be present, and slot 1 is left untouched.
            achievedTargets[achievedHoursIndex] = results[CBDMIndex.AchievedTarget];
            achievedTargets[medianLuxIndex] = results[CBDMIndex.AvgLux];
        }

        #endregion

        #region Gridpoint level

        public override void ProcessGridPointResults(List<GridPoint> sensors, List<IterationInfo> iterationsInfo, bool ddsVersion)
        {
            // Each block writes only its own sensors from info.Start, so the ranges must not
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
                            lux = luxVector[hour] - luxVectorDcd[hour] + luxVectorCds[hour];
                        }
                        else
                        {
                            lux = luxVector[hour];
                        }
                        // Rounding comes before the threshold check and the median. An empty lux
                        // vector leaves gpResult null, and the median assignment then throws.
                        lux = lux.Round();
                        luxVectorRounded[hour] = lux;
                        UpdateAchievedTargets(lux, ref gpResult);
                    }

                    var median = MathNet.Numerics.Statistics.Statistics.Median(luxVectorRounded);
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
            // The value in the targetMinLuxIndex slot is compared with an hour fraction, not with
            // lux. With 3000 of 4000 intervals met, the ratio 0.75 must reach it.
            double targetLux = room.ClimateCalcFactors[Regulation][CalcType].Result[targetMinLuxIndex]; //Target achieved hours ratio
            double inverseTotalTimeIntervals = 1.0 / room.DaylightAutonomyResults[(int)Helper.Results.EN17037_Total_annual_hours];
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
                double achievedHoursRatio = gridPoint.Results[achievedHoursIndex] * inverseTotalTimeIntervals;

                medianLuxValues[i] = medianLux;

                if (achievedHoursRatio >= targetLux)
                {
                    labelledArea += gridArea;
                }
                if (isSpaceGrouping)
                {
                    // The ratio replaces the stored hours, so repeating this with space grouping
                    // divides again.
                    gridPoint.Results[achievedHoursIndex] = achievedHoursRatio;
                }

                totalArea += gridArea;
            }

            double median = MathNet.Numerics.Statistics.Statistics.Median(medianLuxValues);

            if (ferfAreaValue == 0)
            {
                // A zero or absent options area replaces the summed grid area with the face area.
                totalArea = room.Face.Area;
            }

            room.ClimateCalcFactors[Regulation][CalcType].Result[totalAreaResultIndex] = totalArea;
            room.LitAreas[CalcType].Result[labelledAreaResultIndex] = labelledArea;
            room.DaylightAutonomyResults[(int)Helper.Results.EN17037_Median_lux] = median.Round();
        }

        #endregion
    }
}
