/*
 * Writes two parts of a spreadsheet report through the shared excelGenerator. CreateDDSummary
 * builds one formatted row per building with DD pass counts and pass ratios as formulas. When
 * NeighbourTest is set, it also counts failing rooms by shortfall band. It then adds a total row
 * of SUM formulas and sets the print area and hidden columns. CreatePotentialGlare groups glare
 * details by calendar hour and writes one data row per hour for finite-distance glare, plus one
 * for infinite-distance glare when asked. It accumulates plain and sunlight-weighted minute and
 * hour totals into three GlareSummary objects, which it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.ReportGenerator;

namespace SelteVel.Reports;

internal partial class DefaultReport : ExcelBase
{
    /// <summary>
    /// Rows are laid out from the generator's starting row for column A, and rowIndex tracks the
    /// worksheet row each building lands on so the formulas can name their own row. With no
    /// buildings nothing is written at all: no total row, no print area, no hidden columns.
    /// </summary>
    protected virtual void CreateDDSummary(List<Room> rooms, List<BuildingResult> buildingResults)
    {
        var colIndex = 0;
        var startRowIndex = excelGenerator.GetStartingRowNumber("A");
        var rowIndex = startRowIndex;
        var numberOfColumns = 9;
        double[] bandRatios = [0.2, 0.3, 0.4, 1.001];
        // The set holds 1-based column numbers, so 5 to 9 are columns E to I. In SelfTest mode
        // only A to D stay visible; otherwise nothing is hidden.
        var hiddenColumns = SelfTest 
                ? [5, 6, 7, 8, 9]
                : new HashSet<int>();

        var rows = new List<RowM>();
        foreach (var building in buildingResults)
        {
            var rowM = new RowM(numberOfColumns);
            var cells = rowM.Cells;
            // Index 0 is skipped because the building name cell gets its own format below. The
            // index is 0-based, hence the i + 1 check against the 1-based hidden set.
            for (var i = 1; i < numberOfColumns; i++)
            {
                if (hiddenColumns.Contains(i + 1)) continue;
                
                cells[i].Format = new CellFormatM([false, false, true, false],
                    BorderStyles.Thin, FontName, 11, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center,
                    HorizontalStyles.Center, false, 0d, 1);
            }
            rowM.AddCellContent(0, building.Name, new CellFormatM([true, false, true, false],
                BorderStyles.Thin, FontName, 11, false, false,
                "FF000000", "FFFFFFFF", VerticalStyles.Center,
                HorizontalStyles.Center, false, 0d, 2));

            var entities = building.EntitiesResults[Helper.CalculationType.DD];
            // Column B counts every DD entity of the building, and column C counts those with
            // PassOrFail equal to 1.
            rowM.AddCellContent(1, entities.Count);
            rowM.AddCellContent(2, entities.Count(rd => rd.PassOrFail == 1));
            // Divides passes by total on the same row and yields 0 instead of a division error for
            // a building with no entities; for example B=8 and C=6 give 0.75.
            rowM.AddCellContent(3, $"=IF(B{rowIndex}=0,0,C{rowIndex}/B{rowIndex})", 9);

            if (NeighbourTest)
            {
                // Column E counts passing entities whose Ratio is above 1, and column F gives that
                // count as a share of column B.
                rowM.AddCellContent(4, entities.Count(rd => rd.PassOrFail == 1 && rd.Ratio > 1));
                rowM.AddCellContent(5, $"=IF(B{rowIndex}=0,0,E{rowIndex}/B{rowIndex})", 9);

                // Failing rooms are bucketed by shortfall, 1 - Ratio, into the ranges [0.2,0.3),
                // [0.3,0.4) and [0.4,1.001), so a room that loses all its lit area (Ratio 0) is in
                // the last. These go to columns 6, 7 and 8. For example, Ratio 0.65 gives a
                // shortfall of 0.35, which is counted in column 7. A shortfall below 0.2 is counted
                // in none of them.
                for (var i = 0; i < bandRatios.Length - 1; i++)
                {
                    var minFactor = bandRatios[i];
                    var maxFactor = bandRatios[i + 1];
                    var count = entities.Count(rd => rd.PassOrFail == 0 && 1 - rd.Ratio >= minFactor && 1 - rd.Ratio < maxFactor);
                    rowM.AddCellContent(6 + i, count);
                }
            }
            rows.Add(rowM);
            // After the last building, rowIndex is the row the total lands on, which the total
            // formulas rely on.
            rowIndex++;
        }

        if (rows.Count > 0)
        {
            //Add total row
            var totalM = new RowM(numberOfColumns);
            for (var i = 0; i < numberOfColumns; i++)
            {
                if (hiddenColumns.Contains(i + 1)) continue;
                
                totalM.Cells[i].Format = new CellFormatM([true, true, true, true],
                    BorderStyles.Thin, FontName, 11, true, false, 
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, 
                    HorizontalStyles.Center, false, 0d, 1);
            }
            
            totalM.AddCellContent(0, "Total");
            // Sums cover only the building rows: with startRowIndex 5 and three buildings they
            // span B5:B7 while the total sits on row 8.
            totalM.AddCellContent(1, $"=SUM(B{startRowIndex}:B{rowIndex - 1})");
            totalM.AddCellContent(2, $"=SUM(C{startRowIndex}:C{rowIndex - 1})");
            // Here rowIndex is the total row itself, so the ratio is recomputed from the summed B
            // and C rather than averaged from the building ratios.
            totalM.AddCellContent(3, $"=IF(B{rowIndex}=0,0,C{rowIndex}/B{rowIndex})", 9);

            if (NeighbourTest)
            {
                totalM.AddCellContent(4, $"=SUM(E{startRowIndex}:E{rowIndex - 1})");
                totalM.AddCellContent(5, $"=IF(B{rowIndex}=0,0,E{rowIndex}/B{rowIndex})", 9);
                
                totalM.AddCellContent(6, $"=SUM({"G"}{startRowIndex}:{"G"}{rowIndex - 1})");
                totalM.AddCellContent(7, $"=SUM({"H"}{startRowIndex}:{"H"}{rowIndex - 1})");
                totalM.AddCellContent(8, $"=SUM({"I"}{startRowIndex}:{"I"}{rowIndex - 1})");
            }
            rows.Add(totalM);
            
            var colLetter = SelfTest ? "D" : "I";

            if (this.IsHeaderFontChanged)
            {
                var headerStartCol = ReportHelper.GetLetterFor(colIndex);
                var headerEndCol = ReportHelper.GetLetterFor(colIndex + numberOfColumns - 1);
                // Header styling spans row 2 down to the row above the data, across
                // numberOfColumns columns from colIndex, which is A to I.
                excelGenerator.ChangeHeaderFontStyles($"{headerStartCol}2", $"{headerEndCol}{startRowIndex - 1}",  this.HeaderFontName, this.HeaderFontColor, this.HeaderFillColor);
            }

            excelGenerator.CreateRows(rows, $"{GetLetterFor(colIndex)}{startRowIndex}");
            excelGenerator.SetPagePrintArea("$A$1", $"${colLetter}${rowIndex}");
            // The hidden set is empty unless SelfTest is set, so normally no column is hidden.
            excelGenerator.HideColumnsByIndex(hiddenColumns);
        }
    }

    
    /// <summary>
    /// With no details, it writes a message to A13 and returns null; otherwise it returns
    /// reflectedSummary, directFromSunOnlySummary and combinedGlareSummary in that order.
    /// </summary>
    private List<GlareSummary> CreatePotentialGlare(List<GlareDetail> glareDetails, double[,] hourlySunlightWeights, bool includeDirectGlareFromSunInReport)
    {
        if (glareDetails.HasNoElement())
        {
            excelGenerator.SetCellValue("No potential glare", "A13");
            return null;
        }
        var blankRowAdded = false;
        // Details are grouped by month, day and hour, ignoring year and minute, so each group is
        // one hour of one day; groups keep the order in which their first detail appears.
        var groups = glareDetails
            .GroupBy(g => new { g.Date.Month, g.Date.Day, g.Date.Hour })
            .Select(g => g)
            .ToList();
        var combinedGlareSummary = new GlareSummary("Combined");
        var reflectedSummary = new GlareSummary("Reflected Only");
        var directFromSunOnlySummary = new GlareSummary("Direct From Sun Only");

        foreach (var group in groups)
        {
            var glareList = group.ToList();
            var first = glareList.First();
            // Only one empty data row is ever inserted, before the first hour whose first detail
            // has an unset AltDate; later such hours add none.
            if (!blankRowAdded && first.AltDate == DateTime.MinValue)
            {
                blankRowAdded = true;
                excelGenerator.InsertEmptyDataRow(1);
            }
            
            var date = first.Date;
            // The weight is looked up by zero-based month and hour of day, and it scales minutes
            // and hours into the climate totals.
            var sunlightWeights = hourlySunlightWeights[date.Month - 1, date.Hour];
            
            List<GlareDetail> reflectedGlareList = null;
            var combinedGlareList = glareList;
            
            // Distinct minutes are counted, so several details in the same minute count once.
            var count = glareList.Select(g => g.Date.Minute).Distinct().Count();
            // The combined summary takes every detail regardless of distance; for example, 12
            // distinct minutes with weight 0.4 add 12 clear minutes, 1 clear hour, 4.8 climate
            // minutes and 0.4 climate hours.
            if (count > 0)
            {
                combinedGlareSummary.TotalGlareMinutesClear += count;
                combinedGlareSummary.UniqueGlareHoursClear += 1;

                var allGlareImpactMinutes = count * sunlightWeights;
                combinedGlareSummary.TotalGlareMinutesClimate += allGlareImpactMinutes;
                combinedGlareSummary.UniqueGlareHoursClimate += sunlightWeights;
            }
            
            // Details with infinite Distance go to reflectedGlareList and finite ones to
            // combinedGlareList. Without the flag, combinedGlareList is the whole hour and
            // reflectedGlareList stays null, which the flag check on the second block guards.
            if (includeDirectGlareFromSunInReport)
            {
                //Direct
                reflectedGlareList = glareList
                    .Where(gd => double.IsInfinity(gd.Distance))
                    .ToList();
                    
                //Reflected
                combinedGlareList = glareList
                    .Where(gd => !double.IsInfinity(gd.Distance))
                    .ToList();
                
            }

            if (combinedGlareList.HasElement())
            {
                var neThetaAngle = combinedGlareList.Average(g => g.Theta);
                var minThetaAngle = combinedGlareList.Min(g => g.Theta);
                var maxThetaAngle = combinedGlareList.Max(g => g.Theta);
    
                var minReflectionAngle = combinedGlareList.Min(g => g.ReflectionAngle);
                var maxReflectionAngle = combinedGlareList.Max(g => g.ReflectionAngle);
                
                // A NaN minimum or maximum reflection angle is written as 0 rather than left as
                // NaN.
                if (double.IsNaN(minReflectionAngle)) minReflectionAngle = 0;
                if (double.IsNaN(maxReflectionAngle)) maxReflectionAngle = 0;
    
                var avgSunAltitude = combinedGlareList.Average(g => g.SunAltitude);
                var glareMins = combinedGlareList.Select(g => g.Date.Minute).Distinct();
                var totalGlareMins = glareMins.Count();
                // The distinct minutes are written as one text cell joined by "; ", for example
                // "5; 6; 7".
                var glareMinsArr = string.Join("; ", glareMins.ToArray());
    
                if (totalGlareMins > 0)
                {
                    // Each row is opened, filled column by column by id, then appended; this
                    // finite-distance row adds to reflectedSummary with the same weighting as the
                    // combined totals.
                    excelGenerator.StartCurrentDataRow();
                    reflectedSummary.TotalGlareMinutesClear += totalGlareMins;
                    reflectedSummary.UniqueGlareHoursClear += 1;

                    var reflectedMinutes = totalGlareMins * sunlightWeights;
                    reflectedSummary.TotalGlareMinutesClimate += reflectedMinutes;
                    reflectedSummary.UniqueGlareHoursClimate += sunlightWeights;
                    
                    // The date cells show only day, month and hour, taken from the hour's first
                    // detail.
                    excelGenerator.AddDataToColumn(2101, date.ToString("dd-MMM"));
                    excelGenerator.AddDataToColumn(2102, date.ToString("h tt"));
                    excelGenerator.AddDataToColumn(2112, totalGlareMins, numberFormatId: 1);
                    excelGenerator.AddDataToColumn(2114, sunlightWeights);
                    excelGenerator.AddDataToColumn(2113, reflectedMinutes);
                    excelGenerator.AddDataToColumn(2106, Helper.Round(neThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2107, Helper.Round(minThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2108, Helper.Round(maxThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2110, Helper.Round(minReflectionAngle, 1), 
                        numberFormatId: 167);
                    excelGenerator.AddDataToColumn(2111, Helper.Round(maxReflectionAngle, 1), 
                        numberFormatId: 167);
                    excelGenerator.AddDataToColumn(2109, Helper.Round(avgSunAltitude, 2));
                    excelGenerator.AddDataToColumn(2116, glareMinsArr,
                        horizontalAlign: HorizontalStyles.Left);
                    // This is the raw detail count, which can exceed the distinct-minute count
                    // when several details share a minute.
                    excelGenerator.AddDataToColumn(2117, combinedGlareList.Count, 
                        numberFormatId: 1);
                    excelGenerator.AppendCurrentDataRow();
                }
            }

            // Infinite-distance details get the same row layout and feed directFromSunOnlySummary.
            // Within an hour, the finite-distance row comes first and the infinite-distance row
            // second.
            if (includeDirectGlareFromSunInReport && reflectedGlareList.HasElement())
            {
                var neThetaAngle = reflectedGlareList.Average(g => g.Theta);
                var minThetaAngle = reflectedGlareList.Min(g => g.Theta);
                var maxThetaAngle = reflectedGlareList.Max(g => g.Theta);
    
                var minReflectionAngle = reflectedGlareList.Min(g => g.ReflectionAngle);
                var maxReflectionAngle = reflectedGlareList.Max(g => g.ReflectionAngle);
                
                if (double.IsNaN(minReflectionAngle)) minReflectionAngle = 0;
                if (double.IsNaN(maxReflectionAngle)) maxReflectionAngle = 0;
    
                var avgSunAltitude = reflectedGlareList.Average(g => g.SunAltitude);
                var glareMins = reflectedGlareList.Select(g => g.Date.Minute).Distinct();
                var totalGlareMins = glareMins.Count();
                var glareMinsArr = string.Join("; ", glareMins.ToArray());
    
                if (totalGlareMins > 0)
                {
                    excelGenerator.StartCurrentDataRow();
                    directFromSunOnlySummary.TotalGlareMinutesClear += totalGlareMins;
                    directFromSunOnlySummary.UniqueGlareHoursClear += 1;

                    var reflectedMinutes = totalGlareMins * sunlightWeights;
                    directFromSunOnlySummary.TotalGlareMinutesClimate += reflectedMinutes;
                    directFromSunOnlySummary.UniqueGlareHoursClimate += sunlightWeights;
                    
                    excelGenerator.AddDataToColumn(2101, date.ToString("dd-MMM"));
                    excelGenerator.AddDataToColumn(2102, date.ToString("h tt"));
                    excelGenerator.AddDataToColumn(2112, totalGlareMins, numberFormatId: 1);
                    excelGenerator.AddDataToColumn(2114, sunlightWeights);
                    excelGenerator.AddDataToColumn(2113, reflectedMinutes);
                    excelGenerator.AddDataToColumn(2106, Helper.Round(neThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2107, Helper.Round(minThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2108, Helper.Round(maxThetaAngle, 3), 
                        numberFormatId: 2);
                    excelGenerator.AddDataToColumn(2110, Helper.Round(minReflectionAngle, 1), 
                        numberFormatId: 167);
                    excelGenerator.AddDataToColumn(2111, Helper.Round(maxReflectionAngle, 1), 
                        numberFormatId: 167);
                    excelGenerator.AddDataToColumn(2109, Helper.Round(avgSunAltitude, 2));
                    excelGenerator.AddDataToColumn(2116, glareMinsArr,
                        horizontalAlign: HorizontalStyles.Left);
                    excelGenerator.AddDataToColumn(2117, reflectedGlareList.Count,
                        numberFormatId: 1);
                    excelGenerator.AppendCurrentDataRow();
                }
            }
        }
        // The sheet is finished only after every hour's rows, passing the generator's
        // StartRowIndex minus one.
        CreateSheet(excelGenerator.StartRowIndex - 1, 1);
        return 
        [
            reflectedSummary,
            directFromSunOnlySummary,
            combinedGlareSummary
        ];
    }
}
