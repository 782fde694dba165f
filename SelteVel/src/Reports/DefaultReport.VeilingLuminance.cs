/*
 * Builds the veiling-luminance section of the Excel report from glare records. Records below the
 * threshold are dropped, and the rest are grouped by calendar hour. When requested, each hour is
 * split into direct-from-sun records (infinite distance) and reflected records. Each non-empty
 * split gets one data row of aggregates, and the hour's minutes are added to clear-sky and
 * climate-weighted totals in three summaries. The shared excelGenerator must see
 * StartCurrentDataRow, then AddDataToColumn calls, then AppendCurrentDataRow for each row, and
 * CreateSheet only after every row is written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    using CellBorder = ReportGenerator.CellBorder;

    internal partial class DefaultReport : ExcelBase
    {
         /// <summary>
         /// Returns the reflected, direct-sun and combined summaries in that order, or null when no
         /// record passes the threshold. hourlySunlightWeights is read at [month - 1, hour], so it
         /// needs 12 rows and 24 columns.
         /// </summary>
         private List<GlareSummary> CreateVeilingLuminance(List<GlareDetail> glareDetails,
                                                           double[,] hourlySunlightWeights,
                                                           ImageDetails imageDetails,
                                                           bool includeDirectGlareFromSunInReport)
         {
            var _glareDetails = glareDetails;
            var veilingThreshold = imageDetails.GlareVeilingThreshold;

            // A threshold of zero or less disables filtering, and every record is kept.
            if (veilingThreshold > 0)
            {
                _glareDetails = glareDetails.Where(gd => gd.L_veil >= veilingThreshold).ToList();
            }

            // On an empty result only the message in A15 is written and CreateSheet is never
            // reached, so callers must handle the null.
            if (_glareDetails.HasNoElement())
            {
                excelGenerator.SetCellValue($"No potential glare with veiling luminance >= {veilingThreshold}", "A15");
                return null;
            }

            // Guards the empty-row insertion below so it happens at most once per report.
            var isHorizontalInserted = false;
            // The key ignores the year, so records from the same month, day and hour of different
            // years fall into one group.
            var groupedGlareDetails = _glareDetails.GroupBy(g => new { g.Date.Month, g.Date.Day, g.Date.Hour })
                                                   .Select(g => g);

            // The combined summary counts every hour group, whether or not the direct/reflected
            // split is applied.
            var combinedGlareSummary = new GlareSummary("Combined");
            var reflectedGlareSummary = new GlareSummary("Reflected Only");
            var directSunGlareSummary = new GlareSummary("Direct From Sun Only");

            foreach (var group in groupedGlareDetails)
            {
                var parts = group.ToList();

                var first = parts.First();
                // Only the first record of each group is checked; the first group whose lead
                // record has an AltDate of DateTime.MinValue inserts one empty data row.
                if (!isHorizontalInserted && first.AltDate == DateTime.MinValue)
                {
                    isHorizontalInserted = true;
                    excelGenerator.InsertEmptyDataRow(1);
                }

                var date = first.Date;
                // Month is 1–12, so it is shifted to a zero-based row; for 14 Jul at 3 PM the
                // weight is read from [6, 15].
                var hourlyWeight = hourlySunlightWeights[date.Month - 1, date.Hour];

                // Without the split, directFromSunList stays null and every record in the hour
                // counts as reflected.
                List<GlareDetail> directFromSunList = null;
                var reflectedList = parts;

                // Several receptors at the same minute count once; records at minutes 5, 5 and 12
                // give 2.
                var minutesClear = parts.Select(g => g.Date.Minute).Distinct().Count();
                if (minutesClear > 0)
                {
                    combinedGlareSummary.TotalGlareMinutesClear += minutesClear;
                    combinedGlareSummary.UniqueGlareHoursClear++;

                    // Climate minutes scale the clear-sky minutes by the hour's weight, so 12
                    // minutes × 0.6 gives 7.2; the climate hour total adds the weight instead of
                    // 1.
                    var minutesClimate = minutesClear * hourlyWeight;
                    combinedGlareSummary.TotalGlareMinutesClimate += minutesClimate;
                    combinedGlareSummary.UniqueGlareHoursClimate += hourlyWeight;
                }

                if (includeDirectGlareFromSunInReport)
                {
                    // An infinite Distance marks glare seen directly from the sun, and the two
                    // filters partition the hour's records between the lists.
                    directFromSunList = parts.Where(gd => double.IsInfinity(gd.Distance)).ToList();
                    reflectedList = parts.Where(gd => !double.IsInfinity(gd.Distance)).ToList();
                }

                if (reflectedList.HasElement())
                {
                    // These aggregates span every record in the list, not one value per minute.
                    var avgVeiling = reflectedList.Average(g => g.L_veil);
                    var minVeiling = reflectedList.Min(g => g.L_veil);
                    var maxVeiling = reflectedList.Max(g => g.L_veil);
                    var avgTheta = reflectedList.Average(g => g.Theta);
                    var minThetaR = reflectedList.Min(g => g.Theta);
                    var maxThetaR = reflectedList.Max(g => g.Theta);
                    var minReflectionAngle = reflectedList.Min(g => g.ReflectionAngle);
                    var maxReflectionAngle = reflectedList.Max(g => g.ReflectionAngle);

                    // A NaN from the min or max is written as 0 in the angle columns.
                    if (double.IsNaN(minReflectionAngle)) minReflectionAngle = 0;
                    if (double.IsNaN(maxReflectionAngle)) maxReflectionAngle = 0;

                    // SunAngle
                    var avgSunAngleR = reflectedList.Average(g => g.SunAltitude);

                    var formattedMinutes = "";

                    // ### Create the map of veiling luminance by minute
                    var allVeilingsByMinuteR = new ConcurrentDictionary<int, double>();
                    // Only the first record seen at each minute is stored, so later receptors at
                    // that minute do not affect the per-minute text or the minute count.
                    foreach (var item in reflectedList)
                    {
                        if (!allVeilingsByMinuteR.ContainsKey(item.Date.Minute))
                        {
                            allVeilingsByMinuteR[item.Date.Minute] = item.L_veil;
                        }
                    }

                    if (imageDetails.ShowVeilingByMinute)
                    {
                        // Replaces each stored value with its whole-number rounding; Math.Round
                        // uses banker's rounding, so 2.5 becomes 2.
                        Parallel.ForEach(allVeilingsByMinuteR, kvp =>
                        {
                            allVeilingsByMinuteR[kvp.Key] = Math.Round(kvp.Value, 0);
                        });

                        // Lists minutes from highest to lowest luminance, each followed by "; ",
                        // so {5: 1200, 12: 3400} gives "12 [3400]; 5 [1200]; ".
                        var sortedResults = allVeilingsByMinuteR.OrderByDescending(kvp => kvp.Value);
                        var formattedMinutesBuilder = new StringBuilder();

                        foreach (var pair in sortedResults)
                        {
                            formattedMinutesBuilder.Append(pair.Key).Append(" [").Append(pair.Value).Append("]; ");
                        }

                        formattedMinutes = formattedMinutesBuilder.ToString();
                    }
                    else
                    {
                        // Only the minute numbers are joined here, in the dictionary's enumeration
                        // order, which is not guaranteed to be sorted.
                        formattedMinutes = string.Join("; ", allVeilingsByMinuteR.Keys);
                    }

                    // This equals the number of distinct minutes in the reflected list.
                    var minutesClearReflected = allVeilingsByMinuteR.Count;
                    if (minutesClearReflected > 0)
                    {
                        // Opens the row that the AddDataToColumn calls below fill and that
                        // AppendCurrentDataRow commits.
                        excelGenerator.StartCurrentDataRow();

                        // ### Reflection Summary
                        reflectedGlareSummary.TotalGlareMinutesClear += minutesClearReflected;
                        // Each hour with reflected glare adds one clear-sky hour and its weight as
                        // climate hours.
                        reflectedGlareSummary.UniqueGlareHoursClear++;

                        var minutesClimate = minutesClearReflected * hourlyWeight;
                        reflectedGlareSummary.TotalGlareMinutesClimate += minutesClimate;
                        reflectedGlareSummary.UniqueGlareHoursClimate += hourlyWeight;

                        // ### Reflection Details
                        excelGenerator.AddDataToColumn(2101, $"{date.ToString("dd-MMM")}", null, CellBorder.None, -1); // Date
                        excelGenerator.AddDataToColumn(2102, $"{date.ToString("h tt")}", null, CellBorder.None, -1); // Time
                        excelGenerator.AddDataToColumn(2103, Helper.Round(avgVeiling, 0), null, CellBorder.None, 1); // Avg Veiling Luminance
                        excelGenerator.AddDataToColumn(2104, Helper.Round(minVeiling, 0), null, CellBorder.None, 1); // Min Veiling Luminance
                        excelGenerator.AddDataToColumn(2105, Helper.Round(maxVeiling, 0), null, CellBorder.None, 1); // Max Veiling Luminance
                        excelGenerator.AddDataToColumn(2106, Helper.Round(avgTheta, 3), null, CellBorder.None, 2); // Avg Theta
                        excelGenerator.AddDataToColumn(2107, Helper.Round(minThetaR, 3), null, CellBorder.None, 2); // Min Theta
                        excelGenerator.AddDataToColumn(2108, Helper.Round(maxThetaR, 3), null, CellBorder.None, 2); // Max Theta
                        excelGenerator.AddDataToColumn(2110, Helper.Round(minReflectionAngle, 1), null, CellBorder.None, 167); // Min Reflection Angle
                        excelGenerator.AddDataToColumn(2111, Helper.Round(maxReflectionAngle, 1), null, CellBorder.None, 167); // Max Reflection Angle
                        excelGenerator.AddDataToColumn(2109, Helper.Round(avgSunAngleR, 2), null, CellBorder.None, -1); // Avg Sun Angle
                        excelGenerator.AddDataToColumn(2112, minutesClearReflected, null, CellBorder.None, 1); // Total Glare Minutes (clear sky)
                        excelGenerator.AddDataToColumn(2114, hourlyWeight, null, CellBorder.None, -1); // Climate Weight
                        excelGenerator.AddDataToColumn(2113, minutesClimate, null, CellBorder.None, -1); // Total Glare Minutes (climate)
                        excelGenerator.AddDataToColumn(2116, formattedMinutes, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left); // Formatted Minutes

                        // Counts records rather than minutes, so three receptors at one minute
                        // contribute 3 here but 1 to the minute total.
                        excelGenerator.AddDataToColumn(2117, reflectedList.Count, null, CellBorder.None, 1); // Total receptors involved in veiling luminance calculations

                        excelGenerator.AppendCurrentDataRow();
                    }
                }

                // The flag is tested first because directFromSunList is only assigned when the
                // split is on.
                if (includeDirectGlareFromSunInReport && directFromSunList.HasElement())
                {
                    var avgVeiling = directFromSunList.Average(g => g.L_veil);
                    var minVeiling = directFromSunList.Min(g => g.L_veil);
                    var maxVeiling = directFromSunList.Max(g => g.L_veil);
                    var avgTheta = directFromSunList.Average(g => g.Theta);
                    var minThetaS = directFromSunList.Min(g => g.Theta);
                    var maxThetaS = directFromSunList.Max(g => g.Theta);
                    var minReflectionAngle = directFromSunList.Min(g => g.ReflectionAngle);
                    var maxReflectionAngle = directFromSunList.Max(g => g.ReflectionAngle);

                    // NaN angles become 0, as in the reflected block.
                    if (double.IsNaN(minReflectionAngle)) minReflectionAngle = 0;
                    if (double.IsNaN(maxReflectionAngle)) maxReflectionAngle = 0;

                    // SunAngle
                    var avgSunAngleS = directFromSunList.Average(g => g.SunAltitude);

                    var formattedMinutes = "";

                    // ### Create the map of veiling luminance by minute
                    var allVeilingsByMinuteS = new ConcurrentDictionary<int, double>();
                    // Keeps the first direct-sun record per minute, matching the reflected map's
                    // rule.
                    foreach (var item in directFromSunList)
                    {
                        if (!allVeilingsByMinuteS.ContainsKey(item.Date.Minute))
                        {
                            allVeilingsByMinuteS[item.Date.Minute] = item.L_veil;
                        }
                    }

                    if (imageDetails.ShowVeilingByMinute)
                    {
                        // Rounds the stored direct-sun values to whole numbers before they are
                        // sorted and formatted.
                        Parallel.ForEach(allVeilingsByMinuteS, kvp =>
                        {
                            allVeilingsByMinuteS[kvp.Key] = Math.Round(kvp.Value, 0);
                        });

                        var sortedResults = allVeilingsByMinuteS.OrderByDescending(kvp => kvp.Value);
                        var formattedMinutesBuilder = new StringBuilder();

                        foreach (var pair in sortedResults)
                        {
                            formattedMinutesBuilder.Append(pair.Key).Append(" [").Append(pair.Value).Append("]; ");
                        }

                        formattedMinutes = formattedMinutesBuilder.ToString();
                    }
                    else
                    {
                        // Joins only the minute numbers when per-minute values are not shown.
                        formattedMinutes = string.Join("; ", allVeilingsByMinuteS.Keys);
                    }

                    // This is the number of distinct minutes with direct-sun glare in this hour.
                    var minutesClearDirectFromSun = allVeilingsByMinuteS.Count;
                    if (minutesClearDirectFromSun > 0)
                    {
                        excelGenerator.StartCurrentDataRow();

                        // ### Direct From Sun Summary
                        directSunGlareSummary.TotalGlareMinutesClear += minutesClearDirectFromSun;
                        // Direct-sun totals grow only for hours containing infinite-distance
                        // records, so without the split this summary keeps its initial totals.
                        directSunGlareSummary.UniqueGlareHoursClear++;

                        // Uses the same hourly weight as the reflected row for this hour.
                        var minutesClimate = minutesClearDirectFromSun * hourlyWeight;
                        directSunGlareSummary.TotalGlareMinutesClimate += minutesClimate;
                        directSunGlareSummary.UniqueGlareHoursClimate += hourlyWeight;

                        // ### Direct From Sun Details
                        excelGenerator.AddDataToColumn(2101, $"{date.ToString("dd-MMM")}", null, CellBorder.None, -1); // Date
                        excelGenerator.AddDataToColumn(2102, $"{date.ToString("h tt")}", null, CellBorder.None, -1); // Time
                        excelGenerator.AddDataToColumn(2103, Helper.Round(avgVeiling, 0), null, CellBorder.None, 1); // Avg Veiling Luminance
                        excelGenerator.AddDataToColumn(2104, Helper.Round(minVeiling, 0), null, CellBorder.None, 1); // Min Veiling Luminance
                        excelGenerator.AddDataToColumn(2105, Helper.Round(maxVeiling, 0), null, CellBorder.None, 1); // Max Veiling Luminance
                        excelGenerator.AddDataToColumn(2106, Helper.Round(avgTheta, 3), null, CellBorder.None, 2); // Avg Theta
                        excelGenerator.AddDataToColumn(2107, Helper.Round(minThetaS, 3), null, CellBorder.None, 2); // Min Theta
                        excelGenerator.AddDataToColumn(2108, Helper.Round(maxThetaS, 3), null, CellBorder.None, 2); // Max Theta
                        excelGenerator.AddDataToColumn(2110, Helper.Round(minReflectionAngle, 1), null, CellBorder.None, 167); // Min Reflection Angle
                        excelGenerator.AddDataToColumn(2111, Helper.Round(maxReflectionAngle, 1), null, CellBorder.None, 167); // Max Reflection Angle
                        excelGenerator.AddDataToColumn(2109, Helper.Round(avgSunAngleS, 2), null, CellBorder.None, -1); // Avg Sun Angle
                        excelGenerator.AddDataToColumn(2112, minutesClearDirectFromSun, null, CellBorder.None, 1); // Total Glare Minutes (clear sky)
                        excelGenerator.AddDataToColumn(2114, hourlyWeight, null, CellBorder.None, -1); // Climate Weight
                        excelGenerator.AddDataToColumn(2113, minutesClimate, null, CellBorder.None, -1); // Total Glare Minutes (climate)
                        excelGenerator.AddDataToColumn(2116, formattedMinutes, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left); // Formatted Minutes

                        // The record count, not the minute count, as in the reflected row.
                        excelGenerator.AddDataToColumn(2117, directFromSunList.Count, null, CellBorder.None, 1); // "Total in Veiling Luminance Calc"

                        excelGenerator.AppendCurrentDataRow();
                    }
                }
            }

            // Relabels the header cell O11 only when the minute column carries luminance values in
            // brackets.
            if (imageDetails.ShowVeilingByMinute)
            {
                excelGenerator.SetCellValue("Glare Occurrence Minutes [Veiling Luminance]", "O11");
            }

            // Runs once after all hour groups, using the generator's current StartRowIndex minus
            // one as its first argument.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            // Callers receive the summaries in the order reflected, direct from sun, combined.
            return
                new List<GlareSummary>
                {
                    reflectedGlareSummary,
                    directSunGlareSummary,
                    combinedGlareSummary
                };
        }
    }
}
