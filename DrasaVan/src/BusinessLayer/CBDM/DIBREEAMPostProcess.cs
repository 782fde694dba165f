/*
 * Turns hourly lux readings into DI BREEAM results for a room in three steps. SetTragetsBy caches
 * the room's target array and the per-interval weight and writes the occupied-hours total.
 * ProcessGridPointResults then walks every hour across all sensors. It counts the hours in which
 * the mean lux, and the minimum lux over sensors not close to a wall, reach their targets, and it
 * fills each sensor's seven-slot Results. ProcessResults then aggregates the room's area grid
 * points into DaylightAutonomyResults, so SetTragetsBy must run first.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer.CBDM
{
    internal class DIBREEAMPostProcess : CBDMPostProcess
    {

        #region Result variables

        /// <summary>
        /// In a sensor's Results, slots 0 and 1 hold space-wide hour counts copied onto every
        /// sensor. Slot 2 is its own mean lux, slots 3 and 4 its own hours at or above each target
        /// lux, slot 5 the combined code and slot 6 the hours it was the worst-lit point.
        /// </summary>
        private const int achievedHoursIndex = 0;
        private const int achievedHoursWLPIndex = 1;
        private const int avgLuxIndex = 2;
        private const int annualAchievedHoursIndex = 3;
        private const int annualWLPAchievedHoursIndex = 4;
        private const int combinedAchievedHoursIndex = 5;

        /// <summary>
        /// This slot is in the room's ClimateCalcFactors result array, not in a sensor's Results.
        /// </summary>
        private const int totalAreaResultIndex = 3;

        #endregion

        #region CBDMPostProcess

        public override Helper.Regulations Regulation
        {
            get
            {
                return Helper.Regulations.BREEAM;
            }
        }

        protected override Helper.CalculationType CalcType
        {
            get
            {
                return Helper.CalculationType.DI;
            }
        }

        #region Room Level

        /// <summary>
        /// The combined code in slot 5 has no field here, so asking for it, or for any unlisted
        /// field, throws ArgumentException.
        /// </summary>
        public override int GetResultIndex(CBDMIndex field)
        {
            switch (field)
            {
                case CBDMIndex.AchievedTarget:
                    return achievedHoursIndex;
                case CBDMIndex.AchievedMinTarget:
                    return achievedHoursWLPIndex;
                case CBDMIndex.AvgLux:
                    return avgLuxIndex;

                case CBDMIndex.AnnualAchievedHour:
                    return annualAchievedHoursIndex;

                case CBDMIndex.AnnualWLPAchievedHour:
                    return annualWLPAchievedHoursIndex;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// With totalOccupiedHours of 0, the double division gives positive infinity instead of
        /// throwing. The stored total is totalOccupiedHours times HourFraction.
        /// </summary>
        public override void SetTragetsBy(DataAccessLayer.Framework.Room room, int totalOccupiedHours)
        {
            Targets = room.ClimateCalcFactors[Regulation][CalcType].Result;
            invTotalTimeIntervals =  (1.0 / totalOccupiedHours);
            room.DaylightAutonomyResults[(int)Helper.Results.Annual_occupation_hours_count] =
                totalOccupiedHours * HourFraction;
        }

        /// <summary>
        /// Left empty because ProcessGridPointResults accumulates every hourly value itself.
        /// </summary>
        public override void UpdateAchievedTargets(double lux, ref double[] achievedTargets)
        {
        }

        /// <summary>
        /// Only six slots are created, so slot 5 stays 0 here. Each of the five keys must be
        /// present, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public override void SetAchievedTargets(Dictionary<CBDMIndex, double> results, ref double[] achievedTargets)
        {
            if (achievedTargets == null)
            {
                achievedTargets = new double[6];
            }
            achievedTargets[achievedHoursIndex] = results[CBDMIndex.AchievedTarget];
            achievedTargets[achievedHoursWLPIndex] = results[CBDMIndex.AchievedMinTarget];
            achievedTargets[avgLuxIndex] = results[CBDMIndex.AvgLux];
            achievedTargets[annualAchievedHoursIndex] = results[CBDMIndex.AnnualAchievedHour];
            achievedTargets[annualWLPAchievedHoursIndex] = results[CBDMIndex.AnnualWLPAchievedHour];
        }

        #endregion

        #region Gridpoint level

        public override void ProcessGridPointResults(List<GridPoint> sensors, List<IterationInfo> iterationsInfo, bool ddsVersion)
        {
            //Reset the results
            sensors.ForEach(gp =>
            {
                // Zeroed arrays are needed because slots 2 and 6 are accumulated with += below.
                gp.Results = new double[7];
            });

            object lockObj = new object();
            double[][] allLuxValues = new double[sensors.Count][];

            int achievedHoursAverageReqLux = 0;
            int achievedHoursMinReqLux = 0;

            // The hour count comes from the second dimension of SkyVectors, and every lux vector
            // must be at least this long.
            int totalHours = SkyVectors.GetLength(1);

            for (int i = 0; i < sensors.Count; i++)
            {
                allLuxValues[i] = new double[totalHours];
            }

            for (int hour = 0; hour < totalHours; hour++)
            {
                double wlpIndex = -1;
                double hourlyAverageLuxOverTheSpace = 0;
                double hourlyMinLuxOverTheSpace = double.MaxValue;

                // Each worker keeps its own triple: the lux sum, the lowest lux among sensors not
                // close to a wall, and that sensor's index, starting at -1. The triples are merged
                // under the lock.
                Parallel.ForEach(iterationsInfo, () => new double[] { 0, double.MaxValue, -1 },
                (info, loop, partial_results) =>
                {
                    for (int j = 0; j < info.HourlyLuxValuesDc.Length; j++)
                    {
                        // Writes to sensors[total] are not locked, so the Start ranges in
                        // iterationsInfo must not overlap.
                        int total = j + info.Start;
                        double[] luxVector = info.HourlyLuxValuesDc[j];
                        double[] luxVectorDcd = info.HourlyLuxValuesDcd[j];
                        double[] luxVectorCds = info.HourlyLuxValuesCds[j];
                        double lux;
                        if (ddsVersion)
                        {
                            lux = luxVector[hour] - luxVectorDcd[hour] + luxVectorCds[hour];
                        }
                        else
                        {
                            lux = luxVector[hour];
                        }
                        partial_results[0] += lux;
                        if (!sensors[total].IsCloseToWall)
                        {
                            // Using <= means that a later sensor with an equal lux takes over as
                            // the minimum.
                            if (lux <= partial_results[1])
                            {
                                partial_results[2] = total;
                            }
                            partial_results[1] = Math.Min(partial_results[1], lux);
                        }

                        sensors[total].Results[achievedHoursIndex + 2] += lux * invTotalTimeIntervals;
                        allLuxValues[total][hour] = lux;
                    }

                    return partial_results;
                },
                (finalResult) =>
                {
                    lock (lockObj)
                    {
                        // A worker that saw only wall sensors reports double.MaxValue with index
                        // -1. Any real minimum merged before or after it wins.
                        if (wlpIndex == -1 || finalResult[1] <= hourlyMinLuxOverTheSpace) //the first or the min <
                        {
                            wlpIndex = finalResult[2];
                        }
                        hourlyAverageLuxOverTheSpace += finalResult[0];
                        hourlyMinLuxOverTheSpace = Math.Min(hourlyMinLuxOverTheSpace, finalResult[1]);
                    }
                });

                // The mean includes wall sensors. For sensors at 100, 200 and 300 lux, the hourly
                // mean is 200.
                hourlyAverageLuxOverTheSpace = hourlyAverageLuxOverTheSpace / sensors.Count;

                if (hourlyAverageLuxOverTheSpace >= Targets[targetLuxIndex])
                {
                    achievedHoursAverageReqLux++;
                }

                // If every sensor is close to a wall, the minimum stays double.MaxValue and the
                // hour counts as met, so index -1 is never used. A failed hour adds one to the
                // worst-lit sensor's slot 6.
                if (hourlyMinLuxOverTheSpace >= Targets[targetMinLuxIndex])
                {
                    achievedHoursMinReqLux++;
                }
                else
                {
                    sensors[(int)wlpIndex].Results[6]++;
                }
            }

            // The targets are truncated, so a target of 299.5 becomes 299 and a reading of 299.2
            // lux counts as reaching it.
            int targetLux = (int)Targets[targetLuxIndex];
            int targetMinLux = (int)Targets[targetMinLuxIndex];
            int targetUdi = (int)Targets[udi];

            for (int i = 0; i < sensors.Count; i++)
            {
                sensors[i].Results[achievedHoursIndex + 3] = allLuxValues[i].Count(l => l >= targetLux);
                sensors[i].Results[achievedHoursIndex + 4] = allLuxValues[i].Count(l => l >= targetMinLux);
            }

            //BREEAM and DIBREEAM combined results
            int combinedAchievedHoursResult = 0;
            // Both counts are compared with the same udi hour target. For a target of 2000, 2100
            // mean-met hours and 1500 minimum-met hours give code 2.
            if (achievedHoursAverageReqLux >= targetUdi && achievedHoursMinReqLux >= targetUdi)
            {
                combinedAchievedHoursResult = 3; //Met all criteria
            }
            else if (achievedHoursAverageReqLux >= targetUdi)
            {
                combinedAchievedHoursResult = 2; //Met only the average illuminance criterion
            }
            else if (achievedHoursMinReqLux >= targetUdi)
            {
                combinedAchievedHoursResult = 1; //Met only the minimum illuminance criterion
            }

            // Every sensor gets the same values, which lets ProcessResults read them from the
            // first area grid point.
            sensors.ForEach(gp =>
            {
                gp.Results[achievedHoursIndex] = achievedHoursAverageReqLux;
                gp.Results[achievedHoursWLPIndex] = achievedHoursMinReqLux;
                gp.Results[combinedAchievedHoursIndex] = combinedAchievedHoursResult;
            });
        }

        #endregion

        public override void ProcessResults(DataAccessLayer.Framework.Room room, Helper.GROUPS group, object options)
        {
            double achievedArea = 0;
            double targetLux = room.ClimateCalcFactors[Regulation][CalcType].Result[targetLuxIndex]; //Target UDI illuminance value
            double achievedHours = room.ClimateCalcFactors[Regulation][CalcType].Result[udi]; //Target UDI hours should be achieved
            double tureTotalArea = 0;
            // The total area comes from the second item of a Tuple<bool, double>. Any other
            // options leaves it 0.
            if (options != null && options is Tuple<bool, double>)
            {
                tureTotalArea = (options as Tuple<bool, double>).Item2;
            }

            room.WorstLitPointGridIndex = -1;

            double totalAvgLux = 0d;
            double totalAchievedAvgLuxArea = 0d;
            double totalAnnualHours = 0d;
            double totalAchievedAnnualHoursArea = 0d;
            double totalAnnualWLPHours = 0d;
            double totalAchievedAnnualWLPHoursArea = 0d;

            // The means below divide by the point count. The achieved fractions are area-weighted:
            // four 0.25 m² points, two meeting the target, over 1 m² give 0.5.
            foreach (GridPoint sensor in room.AreaGridPoints)
            {
                //Calculate average illuminance over the actual grid based area and 
                //add to the sum of all grid points average illuminance
                achievedArea += sensor.Area;
                totalAvgLux += sensor.Results[avgLuxIndex];
                totalAnnualHours += sensor.Results[annualAchievedHoursIndex];
                totalAnnualWLPHours += sensor.Results[annualWLPAchievedHoursIndex];

                if (sensor.Results[avgLuxIndex] >= targetLux)
                {
                    totalAchievedAvgLuxArea += sensor.Area;
                }
                if (sensor.Results[annualAchievedHoursIndex] >= achievedHours)
                {
                    totalAchievedAnnualHoursArea += sensor.Area;
                }
                // Slot 4 counts hours at the minimum lux but is tested against the same udi hour
                // target as slot 3.
                if (sensor.Results[annualWLPAchievedHoursIndex] >= achievedHours)
                {
                    totalAchievedAnnualWLPHoursArea += sensor.Area;
                }
            }

            // With no total area passed in, the face area replaces the summed grid area as the
            // divisor.
            if (tureTotalArea == 0)
            {
                achievedArea = room.Face.Area;
            }

            room.ClimateCalcFactors[Regulation][CalcType].Result[totalAreaResultIndex] = achievedArea;
            // This needs at least one area grid point; with none it throws before any division by
            // the count.
            room.DaylightAutonomyResults[(int)Helper.Results.Average_achieved_hours] = room.AreaGridPoints[0].Results[achievedHoursIndex];
            room.DaylightAutonomyResults[(int)Helper.Results.Calculation_Area_Total] = tureTotalArea;
            room.DaylightAutonomyResults[(int)Helper.Results.Minimum_achieved_hours] = room.AreaGridPoints[0].Results[achievedHoursWLPIndex];

            totalAvgLux = totalAvgLux / room.AreaGridPoints.Count;
            double averageAchievedArea = totalAchievedAvgLuxArea / achievedArea;
            double averageAnnualHours = totalAnnualHours / room.AreaGridPoints.Count;
            double annualHoursAchievedArea = totalAchievedAnnualHoursArea / achievedArea;
            double averageAnnualWLPHours = totalAnnualWLPHours / room.AreaGridPoints.Count;
            double annualWLPHoursAchievedArea = totalAchievedAnnualWLPHoursArea / achievedArea;

            room.DaylightAutonomyResults[(int)Helper.Results.Average_UDI] = totalAvgLux;
            room.DaylightAutonomyResults[(int)Helper.Results.Average_achieved_area_ratio] = averageAchievedArea;
            room.DaylightAutonomyResults[(int)Helper.Results.Minimum_UDI] = averageAnnualHours;
            room.DaylightAutonomyResults[(int)Helper.Results.Minimum_achieved_area_ratio] = annualHoursAchievedArea;
            room.DaylightAutonomyResults[(int)Helper.Results.Average_annual_occupation_hours_achieved] = averageAnnualWLPHours;
            room.DaylightAutonomyResults[(int)Helper.Results.Minimum_Annual_occupation_hours_achieved] = annualWLPHoursAchievedArea;
        }

        #endregion
    }
}
