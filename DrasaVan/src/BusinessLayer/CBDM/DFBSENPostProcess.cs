/*
 * Converts raw daylight-factor grid values into room results for four regulations;
 * DFPostProcess.GetInstance chooses the class, which runs once per room and group. Every variant
 * divides each point value in place by the shared sky maximum, which must equal 100, then sums the
 * area meeting a threshold. Most variants also compute an area-weighted mean and a minimum with
 * the worst point's index. The group picks the result slot: EXISTING uses 0 and any other group 1.
 * An optional Tuple<double> grid offset picks the mean's denominator: with offset 0 the room face
 * area replaces the summed grid-point area.
 */
using BridaNex;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using MathNet.Numerics.Statistics;
using System;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.CBDM
{    
    /// <summary>
    /// EN 17037 daylight factor: normalises point values to percent of a 100-unit sky, then fills
    /// mean, min and median, and the area meeting the target.
    /// </summary>
    internal class DFBSENPostProcess : DFPostProcess
    {
        
        public override Regulations Regulation
        {
            get { return Regulations.BS_EN17037_A; }
        }
        /// <summary>
        /// Results written: AverageDaylightFactor slots 0/1 hold the mean and slot 2 the median,
        /// MinDaylightFactor holds the minimum, LitAreas DF slot 4 or 5 the target area, and
        /// ClimateCalcFactors slot 1 the mean's denominator.
        /// </summary>
        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            int medianIndex = 2;
            int grIndex = gr == GROUPS.EXISTING ? 0 : 1;
            double[] result = room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.DF].Result;
            // Target is result[0] divided by result[2], rounded to 3 places.
            double targetMedian = Ratio(result[0], result[2], 3);

            double sdMax = SkyIlluminance.SkyDistribution.Max;
            // Dividing by sdMax turns sky units into a daylight-factor percentage; the check
            // guards against a sky not normalised to 100.
            if (!Entity.IsEqual(sdMax, 100d))
                throw new Exception("Max hr irrad is not 100.");
            double totalArea = 0d, pixAchievedTarget = 0d, totalTopLevelArea = 0d;
            double min = double.MaxValue;
            double offset = 0d;
            // Any options object other than a Tuple<double> leaves the offset at 0, which selects
            // the room face area below.
            if (options != null && options is Tuple<double>)
            {
                offset = ((Tuple<double>)options).Item1;
            }
            room.WorstLitPointGridIndex = -1;
            // Holds every point's rounded value, so the median is taken over the same values the
            // threshold and minimum use.
            double[] hourlyLit = new double[room.AreaGridPoints.Count];
            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var point = room.AreaGridPoints[i];
                // Divides the stored value in place, so running this twice on the same points
                // would scale it twice.
                point.Results[grIndex] /= sdMax;
                // Comparisons, the minimum and the median all use this 3-place rounded value,
                // which is also what stays stored on the point.
                point.Results[grIndex] = Round(point.Results[grIndex], 3);
                var rAvgLux = point.Results[grIndex];
                var area = point.Area;
                hourlyLit[i] = rAvgLux;
                // Accumulates value times area, the numerator of the area-weighted mean: values 2
                // and 4 on areas 1 and 3 give 14, and 14 / 4 = 3.5.
                totalTopLevelArea += rAvgLux * area;
                if (rAvgLux >= targetMedian)
                    pixAchievedTarget += area;
                // Strict less-than keeps the first of equal minima; with no points, min stays
                // double.MaxValue and the index stays -1.
                if (rAvgLux < min)
                {
                    min = rAvgLux;
                    room.WorstLitPointGridIndex = i;
                }
                totalArea += area;
            }

            //bugfix:3045
            if (offset == 0d)
            {
                //[2023.11.20] (1) do not use calculation area, use room area
                totalArea = room.Face.Area;
            }

            // With no points and a nonzero offset, both sums are 0, so the mean is NaN.
            room.AverageDaylightFactor[Regulations.BS_EN17037].Result[grIndex] = totalTopLevelArea / totalArea;
            room.MinDaylightFactor[Regulations.BS_EN17037].Result[grIndex] = min;

            // Median is over point values, not weighted by area.
            var median = hourlyLit.Median();
            room.AverageDaylightFactor[Regulations.BS_EN17037].Result[medianIndex]
                = BridaNex.Helper.Round(median, 3); //Median is calculated now.
            // Slots grIndex+4 hold the EN 17037 lit area, kept apart from the BREEAM (0–1) and EN
            // 15193 (2–3, 6–7) slots.
            room.LitAreas[CalculationType.DF].Result[grIndex + 4] = pixAchievedTarget;
            // Stores the denominator actually used, either the face area or the summed grid area.
            room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.DF].Result[1] = totalArea;
        }
    }
    /// <summary>
    /// BREEAM daylight factor: the threshold comes from LitAreas DF slot 9, a maximum is tracked,
    /// and points within the tolerance of the room outline are left out of the minimum.
    /// </summary>
    internal class DFBREEAMPostProcess : DFPostProcess
    {
        public override Regulations Regulation
        {
            get { return Regulations.BREEAM_2016_Part1; }
        }

        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            int grIndex = gr == GROUPS.EXISTING ? 0 : 1;
            //bugfix:2816
            double median = 0.01 * room.LitAreas[CalculationType.DF].Result[9];
            double sdMax = SkyIlluminance.SkyDistribution.Max;
            if (!Entity.IsEqual(sdMax, 100d))
                throw new Exception("Max hr irrad is not 100.");
            double totalArea = 0d, pixAchievedTarget = 0d, totalTopLevelArea = 0d;
            double min = double.MaxValue;
            double max = double.MinValue;
            double offset = 0d;
            if (options != null && options is Tuple<double>)
            {
                offset = ((Tuple<double>)options).Item1;
            }
            room.WorstLitPointGridIndex = -1;

            double tolerance = 0.5; //bugfix3236
            // With a grid offset of at least 0.5 every point counts toward the minimum; otherwise
            // points within 0.5 of the room outline are skipped.
            bool offsetIsAboveTolerance = offset >= tolerance;
            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var point = room.AreaGridPoints[i];
                // Unlike the EN variants, values are not rounded, so the threshold, minimum and
                // maximum compare unrounded numbers.
                point.Results[grIndex] /= sdMax;
                var area = point.Area;
                var rAvgLux = point.Results[grIndex];
                totalTopLevelArea += rAvgLux * area;

                if (rAvgLux >= median)
                    pixAchievedTarget += area;

                //bugfix3165 : only the grid points which distance from face, is bigger than 0.5 m, should be considered for the min.
                if (offsetIsAboveTolerance
                    || room.Face.IsFurtherThan(point.Point, tolerance))
                {
                    // If every point is skipped, min stays double.MaxValue and the worst point
                    // index stays -1.
                    if (rAvgLux < min)
                    {
                        min = rAvgLux;
                        room.WorstLitPointGridIndex = i;
                    }
                }

                // The maximum covers every point, including those left out of the minimum.
                if (rAvgLux > max)
                    max = rAvgLux;

                totalArea += area;
            }

            //bugfix:3045
            if (offset == 0d)
                totalArea = room.Face.Area;

            // Mean, min, max and lit area go to slot 0 or 1 by group; LitAreas DF slot 8 takes the
            // denominator.
            room.AverageDaylightFactor[Regulations.BREEAM].Result[grIndex] = totalTopLevelArea / totalArea;
            room.MinDaylightFactor[Regulations.BREEAM].Result[grIndex] = min;
            room.MaxDaylightFactor[Regulations.BREEAM].Result[grIndex] = max;
            room.LitAreas[CalculationType.DF].Result[grIndex] = pixAchievedTarget;
            room.LitAreas[CalculationType.DF].Result[8] = totalArea;
        }
    }
    /// <summary>
    /// EN 17037 daylight factor with two thresholds, a target and a minimum target, each a ratio
    /// over result[4], and a separate lit area for each.
    /// </summary>
    internal class DFENPostProcess : DFPostProcess
    {
        public override Regulations Regulation
        {
            get { return Regulations.EN_15193_A_1; }
        }

        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            int minIndex = 4;
            int medianIndex = 2;
            int grIndex = gr == GROUPS.EXISTING ? 0 : 1;
            double[] result = room.ClimateCalcFactors[Regulations.EN17037][CalculationType.DF].Result;
            // Both targets share the divisor result[4]. When result[1] or result[4] is negative,
            // the minimum target becomes -1, so every point with a value of at least -1 counts
            // toward the minimum-target area.
            double targetMedian = Ratio(result[0], result[minIndex], 3);
            // Bug 1232
            double targetMin = (result[1] < 0d || result[minIndex] < 0d) ? -1d : Ratio(result[1], result[minIndex], 3);

            double sdMax = SkyIlluminance.SkyDistribution.Max;
            if (!Entity.IsEqual(sdMax, 100d))
                throw new Exception("Max hr irrad is not 100.");
            double totalArea = 0d, pixAchievedTarget = 0d, pixAchievedTargetMin = 0d, totalTopLevelArea = 0d;
            double min = double.MaxValue;
            double offset = 0d;
            if (options != null && options is Tuple<double>)
            {
                offset = ((Tuple<double>)options).Item1;
            }
            room.WorstLitPointGridIndex = -1;
            double[] hourlyLit = new double[room.AreaGridPoints.Count];
            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var point = room.AreaGridPoints[i];
                point.Results[grIndex] /= sdMax;
                point.Results[grIndex] = Round(point.Results[grIndex], 3);
                var rAvgLux = point.Results[grIndex];
                var area = point.Area;
                hourlyLit[i] = rAvgLux;
                totalTopLevelArea += rAvgLux * area;
                if (rAvgLux >= targetMedian)
                    pixAchievedTarget += area;
                if (rAvgLux >= targetMin)
                    pixAchievedTargetMin += area;
                if (rAvgLux < min)
                {
                    min = rAvgLux;
                    room.WorstLitPointGridIndex = i;
                }
                totalArea += area;
            }

            //bugfix:3045
            if (offset == 0d)
            {
                //[2023.11.20] (1) do not use calculation area, use room area
                totalArea = room.Face.Area;
            }

            room.AverageDaylightFactor[Regulations.EN17037].Result[grIndex] = totalTopLevelArea / totalArea;
            room.MinDaylightFactor[Regulations.EN17037].Result[grIndex] = min;
            var median = hourlyLit.Median();
            room.AverageDaylightFactor[Regulations.EN17037].Result[medianIndex]
                = BridaNex.Helper.Round(median, 3); //Median is calculated now.
            // Slots by group: LitAreas DF 2/3 hold the target area and 6/7 the minimum-target
            // area; ClimateCalcFactors slot 3 takes the denominator.
            room.LitAreas[CalculationType.DF].Result[grIndex + 2] = pixAchievedTarget;
            room.LitAreas[CalculationType.DF].Result[grIndex + 6] = pixAchievedTargetMin;
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.DF].Result[3] = totalArea;
        }
    }
    /// <summary>
    /// Rights-of-light variant: it only sums the area meeting a threshold read from ROLDF slot 2,
    /// writing that area to slot 0 or 1 of the same table.
    /// </summary>
    internal class DFROLPostProcess : DFPostProcess
    {
        public override Regulations Regulation
        {
            get { return Regulations.RightsOfLight; }
        }

        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            int grIndex = gr == GROUPS.EXISTING ? 0 : 1;
            //bugfix:2816
            double sdMax = SkyIlluminance.SkyDistribution.Max;
            // Read only after the check below, but taken from the rights-of-light slot 2 as a
            // percentage.
            double median = 0.01 * room.LitAreas[CalculationType.ROLDF].Result[2];
            if (!Entity.IsEqual(sdMax, 100d))
                throw new Exception("Max hr irrad is not 100.");
            double pixAchievedTarget = 0d;
            double max = double.MinValue;
            // Nothing in the loop sets the worst point, so it stays -1 after this method.
            room.WorstLitPointGridIndex = -1;
            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var point = room.AreaGridPoints[i];
                // Values are divided in place but not rounded before the threshold test.
                point.Results[grIndex] /= sdMax;
                var area = point.Area;
                var rAvgLux = point.Results[grIndex];
                if (rAvgLux >= median)
                    pixAchievedTarget += area;

                if (rAvgLux > max)
                    max = rAvgLux;
            }
            room.LitAreas[CalculationType.ROLDF].Result[grIndex] = pixAchievedTarget;
        }
    }
}
