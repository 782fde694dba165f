/*
 * Builds two self-test sheets of the Qualavik report through excelGenerator.
 * CreateAPSHSelfTestColorCoded writes rows the caller has already built. It then adds Excel
 * conditional-formatting rules that shade columns G to J in four bands relative to the APSH or
 * WPSH pass target, using fills read from the template, and it highlights "NO" in columns L to O.
 * CreateAPSHSelfTestWinSummary groups windows by consecutive building name, counts unique windows
 * and self-test results per building, and emits one row per building plus a TOTAL row of SUM
 * formulas. Both methods finish by replacing the project information tags and setting the print
 * area down to their last row.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {

        /// <summary>
        /// Writes the given rows starting at startRow, then layers conditional formatting over the
        /// sheet. The rules cover from startRow + 3 down to MaxRowsCount whatever the number of
        /// rows, so they also apply to empty cells below the data. lastRow only bounds the print
        /// area.
        /// </summary>
        private void CreateAPSHSelfTestColorCoded(List<RowM> rows, int startRow, int lastRow)
        {
            string gray1;
            string gray2;
            string gray3;
            string lowestGrade;
            // The four band fills come from template cells E2 to E5, so the colours are set in the
            // workbook rather than here. They are ordered from the at-or-above-target band down to
            // the lowest band.
            gray1 = excelGenerator.GetCellPatternFill("E2");
            gray2 = excelGenerator.GetCellPatternFill("E3");
            gray3 = excelGenerator.GetCellPatternFill("E4");
            lowestGrade = excelGenerator.GetCellPatternFill("E5");
            APSHBRECriterion apshCriterion;
            WPSHBRECriterion wpshCriterion;
            // Both criteria must have these concrete types: the `as` casts give null otherwise,
            // and the first PassTarget read in the formulas below would then throw.
            apshCriterion = apshResults.Criterion as APSHBRECriterion;
            wpshCriterion = wpshResults.Criterion as WPSHBRECriterion;

            // The rows are placed in the column GetLetterFor returns for index 0, at startRow.
            excelGenerator.CreateRows(rows, $"{GetLetterFor(0)}{startRow}");

            uint grayFormatWhenPrecentageForAPSHIsLessThenTarget;
            uint grayFormatWhenPrecentageForWPSHIsLessThenTarget;
            uint grayFormatWhenPrecentageForWPSHIsLessThenTarget1;
            // Differential format for the "NO" rule, built from the two ARGB colours and the
            // "General" number format.
            grayFormatWhenPrecentageForAPSHIsLessThenTarget = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
            // In an Excel conditional-format formula, a relative reference is written for the
            // top-left cell of the range and shifts row by row. So each cell in L from startRow +
            // 3 downward tests its own value against "NO".
            excelGenerator.SetConditionalFormatting($"L{startRow + 3}:L{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"L{startRow + 3}=\"NO\"");
            excelGenerator.SetConditionalFormatting($"M{startRow + 3}:M{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"M{startRow + 3}=\"NO\"");
            excelGenerator.SetConditionalFormatting($"N{startRow + 3}:N{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"N{startRow + 3}=\"NO\"");
            excelGenerator.SetConditionalFormatting($"O{startRow + 3}:O{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"O{startRow + 3}=\"NO\"");

            // Top band: a value at or above the pass target. "N/R" is excluded explicitly because
            // Excel ranks any text above every number, so "N/R" would otherwise satisfy the >=
            // test. Blank cells are excluded so that empty rows stay unshaded.
            grayFormatWhenPrecentageForWPSHIsLessThenTarget = excelGenerator.CreateDifferentialFormats("", gray1, false, false, 0, "0");
            excelGenerator.SetConditionalFormatting($"G{startRow + 3}:G{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(G{startRow + 3}<>\"N/R\", G{startRow + 3}<>\"\", G{startRow + 3}>={apshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(H{startRow + 3}<>\"N/R\", H{startRow + 3}<>\"\", H{startRow + 3}>={wpshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"I{startRow + 3}:I{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(I{startRow + 3}<>\"N/R\", I{startRow + 3}<>\"\", I{startRow + 3}>={apshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"J{startRow + 3}:J{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(J{startRow + 3}<>\"N/R\", J{startRow + 3}<>\"\", J{startRow + 3}>={wpshCriterion.PassTarget})");

            // The variable is reused to hold the second band's format id. This band covers values
            // from 80% of the target up to, but not including, the target; for a target of 90 that
            // is 72 up to below 90.
            grayFormatWhenPrecentageForAPSHIsLessThenTarget = excelGenerator.CreateDifferentialFormats("", gray2, false, false, 0, "0");
            excelGenerator.SetConditionalFormatting($"G{startRow + 3}:G{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"AND(G{startRow + 3}<>\"\", G{startRow + 3}>={apshCriterion.PassTarget}*0.8,G{startRow + 3}<{apshCriterion.PassTarget}*1)");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"AND(H{startRow + 3}<>\"\", H{startRow + 3}>={wpshCriterion.PassTarget}*0.8,H{startRow + 3}<{wpshCriterion.PassTarget}*1)");
            excelGenerator.SetConditionalFormatting($"I{startRow + 3}:I{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"AND(I{startRow + 3}<>\"\", I{startRow + 3}>={apshCriterion.PassTarget}*0.8,I{startRow + 3}<{apshCriterion.PassTarget}*1)");
            excelGenerator.SetConditionalFormatting($"J{startRow + 3}:J{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForAPSHIsLessThenTarget, $"AND(J{startRow + 3}<>\"\", J{startRow + 3}>={wpshCriterion.PassTarget}*0.8,J{startRow + 3}<{wpshCriterion.PassTarget}*1)");

            // Third band: 60% to below 80% of the target; for a target of 90 that is 54 up to
            // below 72. Text such as "N/R" never matches this band or the lower ones, because
            // Excel ranks text above any number and the upper-bound test fails.
            grayFormatWhenPrecentageForWPSHIsLessThenTarget1 = excelGenerator.CreateDifferentialFormats("", gray3, false, false, 0, "0");
            excelGenerator.SetConditionalFormatting($"G{startRow + 3}:G{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget1, $"AND(G{startRow + 3}<>\"\", G{startRow + 3}>={apshCriterion.PassTarget}*0.6,G{startRow + 3}<{apshCriterion.PassTarget}*0.8)");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget1, $"AND(H{startRow + 3}<>\"\", H{startRow + 3}>={wpshCriterion.PassTarget}*0.6,H{startRow + 3}<{wpshCriterion.PassTarget}*0.8)");
            excelGenerator.SetConditionalFormatting($"I{startRow + 3}:I{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget1, $"AND(I{startRow + 3}<>\"\", I{startRow + 3}>={apshCriterion.PassTarget}*0.6,I{startRow + 3}<{apshCriterion.PassTarget}*0.8)");
            excelGenerator.SetConditionalFormatting($"J{startRow + 3}:J{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget1, $"AND(J{startRow + 3}<>\"\", J{startRow + 3}>={wpshCriterion.PassTarget}*0.6,J{startRow + 3}<{wpshCriterion.PassTarget}*0.8)");

            // Lowest band: below 60% of the target, so below 54 for a target of 90. For a positive
            // target the four bands are contiguous and do not overlap, so each numeric cell gets
            // exactly one shade.
            grayFormatWhenPrecentageForWPSHIsLessThenTarget = excelGenerator.CreateDifferentialFormats("", lowestGrade, false, false, 0, "0");
            excelGenerator.SetConditionalFormatting($"G{startRow + 3}:G{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(G{startRow + 3}<>\"\", G{startRow + 3}<0.6*{apshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(H{startRow + 3}<>\"\", H{startRow + 3}<0.6*{wpshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"I{startRow + 3}:I{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(I{startRow + 3}<>\"\", I{startRow + 3}<0.6*{apshCriterion.PassTarget})");
            excelGenerator.SetConditionalFormatting($"J{startRow + 3}:J{MaxRowsCount}", ConditionalFormatValues.Expression, grayFormatWhenPrecentageForWPSHIsLessThenTarget, $"AND(J{startRow + 3}<>\"\", J{startRow + 3}<0.6*{wpshCriterion.PassTarget})");

            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area runs from A1 to column O at lastRow, so it covers the "NO" columns L
            // to O.
            excelGenerator.SetPagePrintArea("$A$1", $"$O${lastRow}");
        }

        /// <summary>
        /// Writes one summary row per building and then a TOTAL row, all in a single CreateRows
        /// call at the table's starting row. wins must list each building's windows next to each
        /// other: grouping only looks at neighbouring entries, so a building split across the list
        /// yields several rows. If wins is empty, nothing is written.
        /// </summary>
        private void CreateAPSHSelfTestWinSummary(List<Window> wins)
        {
            int firstColumn;
            firstColumn = 0;
            int firstRow;
            int lastRow;
            firstRow = excelGenerator.GetStartingRowNumber("A");   // first row of the table in excel file
            // lastRow starts at firstRow and advances once per building row. After the loop it is
            // the row index where the TOTAL row will land, and every formula below relies on that.
            lastRow = firstRow;
            // The table is 12 columns wide, A to L, matching the L bound of the print area.
            int tableColmn = 12;

            List<RowM> rows = new List<RowM>();
            RowM row = new RowM(tableColmn);
            List<CellM> cells = row.Cells;
            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            List<Window> windowList = new List<Window>();
            for (int i = 0; i < wins.Count; i++)
            {
                Window crtWin = wins[i];
                windowList.Add(crtWin);
                // A group closes at the last window or when the next window's building name
                // differs. The index check comes first so that wins[i + 1] is never read past the
                // end. A null BuildingName would make Equals throw.
                if (i == wins.Count - 1 || !crtWin.BuildingName.Equals(wins[i + 1].BuildingName))
                {
                    List<ComputableEntity> uniqueWindows = new List<ComputableEntity>();
                    // Duplicate entries for the same UniqueId are dropped, so a window listed
                    // twice counts once. For example, entries A1, A1 and A2 for one building give
                    // a buildingSize of 2.
                    foreach (Window bWin in windowList)
                    {
                        if (!uniqueWindows.Any(w => w.UniqueId == bWin.UniqueId))
                        {
                            uniqueWindows.Add(bWin);
                        }
                    }
                    int buildingSize = uniqueWindows.Count;
                    // The counts are computed over the deduplicated list, so repeated windows are
                    // not counted twice in the self-test totals either.
                    int APSHSelfTestCount = apshResults.GetSelftestCount(uniqueWindows, 1);
                    int WPSHSelfTestCount = wpshResults.GetSelftestCount(uniqueWindows, 1);
                    // The failure bands are given as fractions (0.8 to 1, 0.6 to 0.8, 0 to 0.6),
                    // mirroring the 80% and 60% thresholds in the colour-coded sheet.
                    int APSHSelftestFailures80To100 = apshResults.GetSelftestFailuresCount(uniqueWindows, 0.8, 1);
                    int APSHSelftestFailure60To80 = apshResults.GetSelftestFailuresCount(uniqueWindows, 0.6, 0.8);
                    int APSHSelftestFailures0To60 = apshResults.GetSelftestFailuresCount(uniqueWindows, 0, 0.6);
                    int WPSHSelftestFailures80To100 = wpshResults.GetSelftestFailuresCount(uniqueWindows, 0.8, 1);
                    int WPSHSelftestFailure60To80 = wpshResults.GetSelftestFailuresCount(uniqueWindows, 0.6, 0.8);
                    int WPSHSelftestFailures0To60 = wpshResults.GetSelftestFailuresCount(uniqueWindows, 0, 0.6);

                    row = new RowM(tableColmn);
                    cells = row.Cells;

                    // create a row for every building
                    cells[0].Content = crtWin.BuildingName;
                    cells[0].Format = new CellFormatM(new bool[4] { true, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    // The building name cell is the only cell in the row that is left-aligned and
                    // given an explicit bold Calibri font; the other cells keep the centred format
                    // from the constructor.
                    cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");

                    cells[1].Content = buildingSize;
                    cells[1].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    // Number format id 1 is the built-in Excel integer format "0".
                    cells[1].Format.NumberFormatId = 1;
                    
                    cells[2].Content = APSHSelfTestCount;
                    cells[2].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[2].Format.NumberFormatId = 1;
                    
                    // This is the share of unique windows with an APSH self-test, for example 3 of
                    // 4 giving 0.75. Id 9, the built-in "0%" format, displays it as 75%. The guard
                    // returns 0 instead of dividing by zero.
                    cells[3].Content = buildingSize != 0 ? (double)APSHSelfTestCount / buildingSize : 0;
                    cells[3].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[3].Format.NumberFormatId = 9;
                    
                    cells[4].Content = APSHSelftestFailures80To100;
                    cells[4].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[4].Format.NumberFormatId = 1;
                    
                    cells[5].Content = APSHSelftestFailure60To80;
                    cells[5].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[5].Format.NumberFormatId = 1;

                    cells[6].Content = APSHSelftestFailures0To60;
                    cells[6].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[6].Format.NumberFormatId = 1;

                    cells[7].Content = WPSHSelfTestCount;
                    cells[7].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[7].Format.NumberFormatId = 1;

                    cells[8].Content = buildingSize != 0 ? (double)WPSHSelfTestCount / buildingSize : 0;
                    cells[8].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[8].Format.NumberFormatId = 9;

                    cells[9].Content = WPSHSelftestFailures80To100;
                    cells[9].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[9].Format.NumberFormatId = 1;

                    cells[10].Content = WPSHSelftestFailure60To80;
                    cells[10].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[10].Format.NumberFormatId = 1;

                    cells[11].Content = WPSHSelftestFailures0To60;
                    cells[11].Format = new CellFormatM(new bool[4] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                    cells[11].Format.NumberFormatId = 1;

                    // After the row is added, lastRow is incremented and the window buffer is
                    // cleared, so the next building starts with an empty group.
                    rows.Add(row);
                    lastRow++;
                    windowList.Clear();
                }
            }

            // The TOTAL row is only built when at least one building row exists. Otherwise nothing
            // is written and the print area is left unchanged.
            if (rows.Count > 0)
            {
                RowM totalRow = new RowM(tableColmn);
                // Shared total-row style: integer format, bold, all four borders on, Arial 10. The
                // per-cell lines below override it. Each cell gets its own Borders array, so
                // clearing one flag on one cell does not affect the others.
                totalRow.Cells.ForEach(c =>
                {
                    c.Format.NumberFormatId = 1;
                    c.Format.Bold = true;
                    c.Format.Borders = new bool[] { true, true, true, true };
                    c.Format.Font = "Arial";
                    c.Format.FontSize = 10;
                });

                totalRow[0].Content = string.Format("TOTAL", lastRow);
                totalRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                // The SUM ranges cover only the building rows. For example, with firstRow 5 and
                // three buildings, the building rows are 5 to 7, the TOTAL row is 8, and this
                // gives =SUM(B5:B7).
                totalRow[1].Content = $"=SUM(B{firstRow}:B{lastRow - 1})";
                totalRow[2].Content = $"=SUM(C{firstRow}:C{lastRow - 1})";
                // Border flag 2 is cleared on the count cell here, and flag 0 on the percentage
                // cell next to it, for both the C/D and H/I pairs.
                totalRow[2].Format.Borders[2] = false;
                // The total percentage divides the totals in the same row, for example =C8/B8, so
                // it is a share of all windows and not an average of the per-building percentages.
                totalRow[3].Content = $"=C{lastRow}/B{lastRow}";
                totalRow[3].Format.NumberFormatId = 9;
                totalRow[3].Format.Borders[0] = false;
                totalRow[4].Content = $"=SUM(E{firstRow}:E{lastRow - 1})";
                totalRow[5].Content = $"=SUM(F{firstRow}:F{lastRow - 1})";
                totalRow[6].Content = $"=SUM(G{firstRow}:G{lastRow - 1})";
                totalRow[7].Content = $"=SUM(H{firstRow}:H{lastRow - 1})";
                totalRow[7].Format.Borders[2] = false;
                totalRow[8].Content = $"=H{lastRow}/B{lastRow}";
                totalRow[8].Format.NumberFormatId = 9;
                totalRow[8].Format.Borders[0] = false;
                totalRow[9].Content = $"=SUM(J{firstRow}:J{lastRow - 1})";
                totalRow[10].Content = $"=SUM(K{firstRow}:K{lastRow - 1})";
                totalRow[11].Content = $"=SUM(L{firstRow}:L{lastRow - 1})";
                
               
                rows.Add(totalRow);

                // All rows, including the TOTAL row, are written in one call starting at firstRow.
                // This places the TOTAL row exactly on lastRow, where its formulas expect it.
                excelGenerator.CreateRows(rows, $"{GetLetterFor(firstColumn)}{firstRow}");

                // setting ProjectInformationTags
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area ends at column L of the TOTAL row.
                excelGenerator.SetPagePrintArea("$A$1", $"$L${lastRow}");
            }
        }
    }
}
