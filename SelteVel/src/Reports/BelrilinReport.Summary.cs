/*
 * Builds the summary output of the report in two ways. CreateSummaryBreakdownBuildingRows walks
 * windows that arrive grouped by building and by room. It returns one BuildingRow per building,
 * with counts taken from CalculationResults or, for one calculation type, from COUNTIFS formulas
 * over the 'Breakdown' sheet. CreateSummary writes one sheet row per window into a 53-by-23 buffer
 * and flushes it through excelGenerator every 52 rows as a framed page with copied header rows,
 * merged room-level cells and borders. It then writes the last buffer, sets the print area and
 * passes project tags on. Both methods read wins[0] first, so an empty list throws.
 */
#region library

using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using static SelteVel.ReportGenerator.ExcelGenerator;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

#endregion

namespace SelteVel.Reports
{
    internal partial class BelrilinReport : ExcelBase
    {
        /// <summary>
        /// Produces one BuildingRow per run of consecutive windows with the same BuildingName, and
        /// only for the five calculation types tested below; any other calctype returns an empty
        /// list. Rooms are collected when the room id changes, and each collected room has its
        /// Windows list replaced by a copy of the windows gathered since the previous change.
        /// </summary>
        private List<BuildingRow> CreateSummaryBreakdownBuildingRows(CalculationType calctype,
            List<Window> wins)
        {
            // fromRow and toRow are 'Breakdown' sheet rows for the current building; data starts
            // at row 2 and each window takes one row, so the next building begins at toRow + 1.
            int fromRow = 2;
            // counttest counts windows and countroom counts rooms of the current building; both
            // are reset after each building row.
            int counttest = 0;
            int countroom = 0;
            int display = 0;
            List<BuildingRow> results = new List<BuildingRow>();
            // resultroom gathers the building's rooms, resultwin its windows, and wincounter the
            // windows of the room in progress.
            List<ComputableEntity> resultroom = new List<ComputableEntity>();
            List<Window> wincounter = new List<Window>();
            List<ComputableEntity> resultwin = new List<ComputableEntity>();
            // Grouping starts from the first window, so an empty list throws here; when that
            // window has no room the starting id is string.Empty.
            string building = wins[0].BuildingName;
            string room = wins[0].Room == null ? string.Empty : wins[0].Room.UniqueId;
            // Four result instances, for VSC, APSH, WPSH and DD, supply the counts below, and each
            // gets RoundingPrecision -1 before any count is taken.
            CalculationResults rslt = CalculationResults.GetInstance(CalculationType.VSC, Regulations.TALDETECGulianceReportGenerator, "meter");
            CalculationResults rsltBP1 = CalculationResults.GetInstance(CalculationType.APSH, Regulations.TALDETECGulianceReportGenerator, "meter");
            CalculationResults rsltBP2 = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.TALDETECGulianceReportGenerator, "meter");
            CalculationResults rsltBP3 = CalculationResults.GetInstance(CalculationType.DD, Regulations.TALDETECGulianceReportGenerator, "meter");
            rslt.RoundingPrecision = -1;
            rsltBP1.RoundingPrecision = -1;
            rsltBP2.RoundingPrecision = -1;
            rsltBP3.RoundingPrecision = -1;

            for (int i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                // A room change closes the room held by the previous window. That room receives a
                // copy of wincounter, since wincounter is cleared and reused right after. This
                // runs before the building test, so the last room of a building is already in
                // resultroom when that building's row is built.
                if (win.Room != null && win.Room.UniqueId != room)
                {
                    wins[i - 1].Room.Windows = new List<Window>(wincounter);
                    resultroom.Add(wins[i - 1].Room);
                    wincounter.Clear();
                    room = win.Room.UniqueId;
                    ++countroom;
                }
                // newBuilding compares against the building of the windows gathered so far; the
                // last window of the list also closes a building, because no later change will
                // come.
                bool newBuilding = !building.Equals(win.BuildingName);
                if (newBuilding || i == wins.Count - 1)
                {
                    // Example: with fromRow 2, three windows gathered and a new building at i = 3,
                    // toRow is 4, covering rows 2 to 4. When the last window of the list stays in
                    // the same building, counttest has not counted it yet, so nothing is
                    // subtracted.
                    int toRow = i == wins.Count - 1 && !newBuilding ? fromRow + counttest : fromRow + counttest - 1; //minus one means pick up before this building change.
                    // The last window of an unchanged building would only be added at the end of
                    // the loop, after the row is built, so it and its room are added here first.
                    if (i == wins.Count - 1 && !newBuilding)
                    {
                        resultwin.Add(win);
                        ++counttest;
                        wincounter.Add(win);
                        wins[i].Room.Windows = new List<Window>(wincounter);
                        resultroom.Add(wins[i].Room);
                        wincounter.Clear();
                        ++countroom;
                    }
                    // Window-based counts with the VSC instance: passes via GetCount with 1, and
                    // failures in bands from 0.2 to 0.3, 0.3 to 0.4 and 0.4 upward, with 10 as the
                    // top bound.
                    if (calctype == CalculationType.BRENZ)
                    {
                        BuildingRow brAPSHBuildingSum = new BuildingRow
                        {
                            Address = building,
                            TotalTestedCount = counttest,
                            MeetingTALDETECCount = rslt.GetCount(resultwin, 1),
                            Between2030Loss = rslt.GetFailuresCount(resultwin, 0.2, 0.3),
                            Between3040Loss = rslt.GetFailuresCount(resultwin, 0.3, 0.4),
                            Greater40Loss = rslt.GetFailuresCount(resultwin, 0.4, 10d)
                        };
                        results.Add(brAPSHBuildingSum);
                    }
                    // Same VSC instance and bands as above, but counted over the collected rooms,
                    // with the room count as the tested total.
                    if (calctype == CalculationType.ADFNZ)
                    {
                        BuildingRow brAPSHBuildingSum = new BuildingRow
                        {
                            Address = building,
                            TotalTestedCount = countroom,
                            MeetingTALDETECCount = rslt.GetCount(resultroom, 1),
                            Between2030Loss = rslt.GetFailuresCount(resultroom, 0.2, 0.3),
                            Between3040Loss = rslt.GetFailuresCount(resultroom, 0.3, 0.4),
                            Greater40Loss = rslt.GetFailuresCount(resultroom, 0.4, 10d)
                        };
                        results.Add(brAPSHBuildingSum);
                    }
                    // Annual figures come from the APSH instance and winter figures from the WPSH
                    // instance, using GetCount with 1 for passes and 0 for failures.
                    if (calctype == CalculationType.Part1APSH)
                    {
                        BuildingRow brBP1BuildingSum = new BuildingRow
                        {
                            Address = building,
                            TotalTestedCount = counttest,
                            APSHAnnualPass = rsltBP1.GetCount(resultwin, 1),
                            APSHAnnualFail = rsltBP1.GetCount(resultwin, 0),
                            APSHWinterPass = rsltBP2.GetCount(resultwin, 1),
                            APSHWinterFail = rsltBP2.GetCount(resultwin, 0)
                        };
                        results.Add(brBP1BuildingSum);
                    }
                    // Counts are left to the spreadsheet: COUNTIFS over column H for PASS, and
                    // over column G bands combined with H being FAIL, on Breakdown rows fromRow to
                    // toRow. For fromRow 2 and toRow 4 the pass formula reads
                    // =COUNTIFS('Breakdown'!H2:'Breakdown'!H4, "PASS"). G values are compared as
                    // negatives, so -0.25 falls in the 20 to 30 band.
                    if (calctype == CalculationType.BREnvelopeNZ)
                    {
                        BuildingRow brBRENZBuildingSum = new BuildingRow
                        {
                            Address = building,
                            TotalTestedCount = countroom,
                            MeetingTALDETECFormula = $"=COUNTIFS('Breakdown'!H{fromRow}:'Breakdown'!H{toRow}, {"\"PASS\""})",
                            Between2030LossFormula = $"=COUNTIFS('Breakdown'!G{fromRow}:'Breakdown'!G{toRow}, {"\"<=-0.2\""}, 'Breakdown'!G{fromRow}:'Breakdown'!G{toRow}, {"\">-0.2999\""}," +
                            $"'Breakdown'!H{fromRow}:'Breakdown'!H{toRow}, {"\"FAIL\""})",
                            Between3040LossFormula = $"=COUNTIFS('Breakdown'!G{fromRow}:'Breakdown'!G{toRow}, {"\"<=-0.3\""}, 'Breakdown'!G{fromRow}:'Breakdown'!G{toRow}, {"\">-0.3999\""}," +
                            $"'Breakdown'!H{fromRow}:'Breakdown'!H{toRow}, {"\"FAIL\""})",
                            Greater40LossFormula = $"=COUNTIFS('Breakdown'!G{fromRow}:'Breakdown'!G{toRow}, {"\"<=-0.4\""}," +
                            $"'Breakdown'!H{fromRow}:'Breakdown'!H{toRow}, {"\"FAIL\""})"
                        };
                        results.Add(brBRENZBuildingSum);
                    }
                    // Room-based counts from the DD instance; the top band here uses 11 as its
                    // upper bound.
                    if (calctype == CalculationType.RWSR)
                    {
                        BuildingRow brRWSRBuildingSum = new BuildingRow
                        {
                            Address = building,
                            TotalTestedCount = countroom,
                            MeetingTALDETECCount = rsltBP3.GetCount(resultroom, 1),
                            Between2030Loss = rsltBP3.GetFailuresCount(resultroom, 0.2, 0.3),
                            Between3040Loss = rsltBP3.GetFailuresCount(resultroom, 0.3, 0.4),
                            Greater40Loss = rsltBP3.GetFailuresCount(resultroom, 0.4, 11d)
                        };
                        results.Add(brRWSRBuildingSum);
                    }
                    // Resets for the next building; fromRow moves past the rows just counted, so
                    // the ranges of consecutive buildings follow each other without overlap.
                    counttest = 0;
                    countroom = 0;
                    fromRow = toRow + 1;
                    building = win.BuildingName;
                    display++;
                    // resultroom and resultwin are cleared only after the building row has read
                    // them.
                    resultroom.Clear();
                    resultwin.Clear();
                    // A last window that starts a new building is taken again so that it gets
                    // its own row.
                    if (newBuilding && i == wins.Count - 1)
                    {
                        // i-- followed by the loop's i++ revisits the same index; building now
                        // matches, so the second pass takes the last-window branch and builds a
                        // one-window row for the new building.
                        i--;
                        continue;
                    }
                }
                // Adds the window to the gathering for the current building and room; this runs
                // after any row was built for the previous building, so a window that starts a
                // building is counted in that new building.
                resultwin.Add(win);
                ++counttest;
                wincounter.Add(win);
            }

            // Rows come out in the order in which buildings appear in wins.
            return results;
        }

        /// <summary>
        /// Writes the per-window summary sheet in pages of extendthis rows and formats each page,
        /// keeping room-level aggregates for the room in progress. Windows must come grouped by
        /// room, since every aggregate scan stops at the first window of another room.
        /// </summary>
        private void CreateSummary(List<Window> wins)
        {
            // Reused list of the columns that MergeAndGroupCellsBasedOn groups by; it is cleared
            // and refilled before each call.
            List<string> highlightColumns = new List<string>();
            int displaycount = 0;
            // extendthis is the number of data rows per page and accrows the first data row of the
            // current page (3 on the first page, after two header rows); startrow is the row just
            // after the page's data, 55 at first.
            int extendthis = 52;
            int tabel = 0;
            int excelrow = 0;
            int accrows = 3;
            int startrow = extendthis + accrows;
            // totalcol of 23 matches columns A to W.
            int totalcol = 23;
            int countroom = 0;
            // decendrow is the sheet row where the current room's rows begin on this page; the
            // room-level formulas in columns M and Q read K, L, N and O from that row.
            int decendrow = 3; //start at row 3
            int rs = 3;
            // ss marks where the current room's windows start on the two ADF calculation sheets,
            // offset by one from their row 2 start; it grows by the room's window count at each
            // room change.
            int ss = 3;
            // Room aggregates: totalaprop sums SkyComponents[0] and totalaexist sums
            // SkyComponents[1], each only where the value is not negative; totaldiff sums 1 -
            // [1]/[0] per window where [1] is not negative and [0] is positive.
            double totaldiff = 0;
            double totalaexist = 0;
            double totalaprop = 0;
            // The buffer has one spare row beyond extendthis; a page is flushed before that row is
            // reached, so it stays null and ends the filled-row scan on a full page.
            object[,] summaryWindows = new object[extendthis + 1, totalcol];
            Room previousRoom = null;
            Room room = null;
            int count = 0;
            // Aggregates for the first room are computed before the main loop, and later rooms are
            // recomputed when the room changes. room must not be null here, and each window this
            // loop reaches needs a Room.
            room = wins[0].Room;
            for (int i = 0; i < wins.Count; i++)
            {
                if (!room.IsUniqueIdSameAs(wins[i].Room.UniqueId))
                {
                    break;
                }
                if (wins[i].SkyComponents[0] >= 0)
                {
                    totalaprop += wins[i].SkyComponents[0];
                }
                if (wins[i].SkyComponents[1] >= 0)
                {
                    // The ratio is only taken when [0] is positive, so a zero or negative [0] adds
                    // nothing to totaldiff, while its window still counts in countroom.
                    if (wins[i].SkyComponents[0] > 0)
                    {
                        totaldiff += 1 - (wins[i].SkyComponents[1] / wins[i].SkyComponents[0]);
                    }
                    totalaexist += wins[i].SkyComponents[1];
                }
                // countroom counts every window of the room, including those whose values were
                // skipped, so the averages below divide by the full window count.
                ++countroom;
            }

            // count is the buffer row and advances with i even when a window is skipped, so a
            // window without a room leaves an empty buffer row.
            for (int i = 0; i < wins.Count; i++, count++)
            {
                room = wins[i].Room;
                if (room == null)
                {
                    continue;
                }
                // On a room change, the previous room's window count moves ss forward, decendrow
                // points at the current buffer row, and the aggregates are rebuilt from this
                // window onward. Example: a first room of 2 windows moves ss from 3 to 5, so the
                // next room's ADF sums start at row 4.
                if (i > 0)
                {
                    previousRoom = wins[i - 1].Room;
                    if (room != null && previousRoom != null && room.IsUniqueIdNotSameAs(previousRoom.UniqueId))
                    {
                        rs += countroom;
                        decendrow = accrows + count;
                        ss += countroom;
                        countroom = 0;
                        totaldiff = totalaexist = totalaprop = 0;

                        // Same rules as the first scan; only the order of the checks differs.
                        for (int k = i; k < wins.Count; k++)
                        {
                            if (!room.IsUniqueIdSameAs(wins[k].Room.UniqueId))
                            {
                                break;
                            }
                            if (wins[k].SkyComponents[1] >= 0 && wins[k].SkyComponents[0] > 0)
                            {
                                totaldiff += 1 - (wins[k].SkyComponents[1] / wins[k].SkyComponents[0]);
                            }
                            if (wins[k].SkyComponents[1] >= 0)
                            {
                                totalaexist += wins[k].SkyComponents[1];
                            }

                            if (wins[k].SkyComponents[0] >= 0)
                            {
                                totalaprop += wins[k].SkyComponents[0];
                            }
                            ++countroom;
                        }
                    }
                }

                // A page is full when count reaches extendthis; it is written and formatted before
                // the current window goes into a fresh buffer at row 0.
                if ((count % extendthis == 0) && count != 0)
                {
                    count = 0;
                    // Writes the whole buffer, null cells included, starting in row accrows at the
                    // column that GetLetterFor(tabel) returns.
                    excelGenerator.CreateRows(summaryWindows, $"{GetLetterFor(tabel)}{accrows}");

                    #region excel_summary_format

                    int filledRows = 0, cellIndex;
                    bool exitloop = false;
                    // Finds filledRows, the first buffer row with two consecutive empty cells, which is
                    // taken as the number of filled rows. Merge and border ranges end at that row.
                    for (filledRows = 0; filledRows < summaryWindows.GetLength(0); filledRows++)
                    {
                        for (cellIndex = 0; cellIndex < summaryWindows.GetLength(1); cellIndex++)
                        {
                            if (summaryWindows[filledRows, cellIndex] == null)
                            {
                                if (filledRows == summaryWindows.GetLength(0) - 1 && cellIndex == summaryWindows.GetLength(1) - 1)
                                {
                                    if (summaryWindows[filledRows, cellIndex] != null)
                                    {
                                        continue;
                                    }

                                    exitloop = true;
                                    break;
                                }

                                if (summaryWindows[filledRows, cellIndex + 1] == null)
                                {
                                    exitloop = true;
                                    break;
                                }
                            }
                        }

                        if (exitloop)
                        {
                            break;
                        }
                    }

                    // Columns H to Q are merged and grouped by A to C, C by A and B, B by A, and A
                    // on its own, each from accrows down to the last filled row.
                    highlightColumns.Clear();
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    // The last filled sheet row is startrow - (extendthis - filledRows) - 1. For example,
                    // with accrows 3 (so startrow 55) and filledRows 52, this is row 54. Columns H to Q
                    // hold room-level values, so they are merged across rows that share columns A
                    // to C.
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"H{accrows}", $"H{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"I{accrows}", $"I{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"J{accrows}", $"J{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"K{accrows}", $"K{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"L{accrows}", $"L{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"M{accrows}", $"M{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"N{accrows}", $"N{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"O{accrows}", $"O{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"P{accrows}", $"P{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    highlightColumns.Add("C");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"Q{accrows}", $"Q{startrow - (extendthis - filledRows) - 1}", "W", false);
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    highlightColumns.Add("B");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"C{accrows}", $"C{startrow - (extendthis - filledRows) - 1}", "W");
                    highlightColumns.Clear();
                    highlightColumns.Add("A");
                    excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"B{accrows}", $"B{startrow - (extendthis - filledRows) - 1}", "W");
                    excelGenerator.MergeAndGroupCells($"A{accrows}", $"A{startrow - (extendthis - filledRows) - 1}", "W");
                    // When the page is not full, the unused rows below the data are merged into
                    // one block across A to W. Example: filledRows 10 on the first page leaves
                    // rows 13 to 54 merged.
                    if (extendthis - filledRows > 0)
                    {
                        excelGenerator.Merge($"A{startrow - (extendthis - filledRows)}", $"W{startrow - 1}");
                    }

                    // Column borders run from accrows to the last filled row: hairline for E, F, P
                    // and R to V, thin for D, J and M, and medium for Q, all with the same flag
                    // pattern.
                    excelGenerator.DrawBorderLine(
                        $"E{accrows}",
                        $"E{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"F{accrows}",
                        $"F{startrow - (extendthis - filledRows) - 1}", BorderStyles.Hairline, false, false, true, false);

                    excelGenerator.DrawBorderLine(
                        $"D{accrows}",
                        $"D{startrow - (extendthis - filledRows) - 1}", BorderStyles.Thin, false, false, true, false);
                    excelGenerator.DrawBorderLine(
                        $"J{accrows}",
                        $"J{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Thin,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"M{accrows}",
                        $"M{startrow - (extendthis - filledRows) - 1}", BorderStyles.Thin, false, false, true, false);
                    excelGenerator.DrawBorderLine(
                        $"P{accrows}",
                        $"P{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"Q{accrows}",
                        $"Q{startrow - (extendthis - filledRows) - 1}", BorderStyles.Medium, false, false, true, false);
                    excelGenerator.DrawBorderLine(
                        $"R{accrows}",
                        $"R{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"S{accrows}",
                        $"S{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"T{accrows}",
                        $"T{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    excelGenerator.DrawBorderLine(
                        $"U{accrows}",
                        $"U{startrow - (extendthis - filledRows) - 1}", BorderStyles.Hairline, false, false, true, false);
                    excelGenerator.DrawBorderLine(
                        $"V{accrows}",
                        $"V{startrow - (extendthis - filledRows) - 1}",
                        BorderStyles.Hairline,
                        false,
                        false,
                        true, false);
                    // A medium line along row accrows across A to W, drawn with a different flag
                    // from the column borders.
                    excelGenerator.DrawBorderLine(
                        $"A{accrows}",
                        $"W{accrows}",
                        BorderStyles.Medium,
                        false,
                        false, false, true);
                    // Thick frame from the first header row, accrows - 2, to the page's last data
                    // row; on the first page this is A1:W54.
                    excelGenerator.DrawBorderLine($"A{accrows - 2}", $"W{extendthis + accrows - 1}", BorderStyles.Thick, "FF000000");

                    #endregion excel_summary_format

                    // For the next page, accrows moves by extendthis plus 2 header rows, so 3
                    // becomes 57, and startrow becomes 109; header rows A1:W2 are copied to rows
                    // 55 and 56, and a page break is set at 55.
                    displaycount++;
                    excelrow++;
                    accrows = accrows + extendthis + 2;
                    tabel = 0;
                    startrow = accrows + extendthis;
                    // decendrow restarts at the new page's first row, so a room that runs across
                    // the break reads its room-level values from the top of the new page.
                    decendrow = accrows;
                    excelGenerator.CopyRangeFromTo("A1", "W2", $"A{accrows - 2}");
                    excelGenerator.SetPageBreak(accrows - 2);
                    excelGenerator.SetRowHeight($"{GetLetterFor(tabel)}{accrows - 2}", 31);
                    // A new buffer replaces the flushed one, so each page's filled-row scan sees
                    // only that page's rows.
                    summaryWindows = new object[extendthis + 1, totalcol];
                }

                Window win = wins[i];

                #region excel_summary_filling

                // Columns A to D hold building, floor, room type and name, and window name; the
                // later merges group rows by these.
                summaryWindows[count, 0] = room.BuildingName;
                summaryWindows[count, 1] = room.FloorName;
                summaryWindows[count, 2] = (room == null ? "NoRoomAttached" : $"{room.RoomType}/{room.Name}");
                summaryWindows[count, 3] = win.Name;
                // When VSC is not selected, zeros are written, and the column G formula then
                // shows N/A.
                summaryWindows[count, 4] = calcTypes[(int)CalculationType.VSC] ? win.SkyComponents[0] : 0;
                summaryWindows[count, 5] = calcTypes[(int)CalculationType.VSC] ? win.SkyComponents[1] : 0;
                // This window's sheet row is accrows + count. G shows N/A when E is zero or N/A,
                // else -(1 - F/E). Example: E 0.5 and F 0.4 give -0.2.
                summaryWindows[count, 6] = $"=IF(OR(E{accrows + count}=0,E{accrows + count}=\"N/A\",F{accrows + count}=\"N/A\"),\"N/A\", -(1-(F{accrows + count}/E{accrows + count})))";

                if (calcTypes[(int)CalculationType.VSC])
                {
                    // A room whose [1] total is not positive gets N/A instead of a ratio.
                    if (totalaexist <= 0)
                    {
                        summaryWindows[count, 7] = "N/A";
                    }
                    else
                    {
                        summaryWindows[count, 7] = (totalaexist / totalaprop) - 1;
                    }

                    summaryWindows[count, 8] = -(totaldiff / countroom);
                    summaryWindows[count, 9] = totalaexist / countroom;
                }
                else
                {
                    summaryWindows[count, 7] = 0;
                    summaryWindows[count, 8] = 0;
                    summaryWindows[count, 9] = 0;
                }

                // K and L are the DD results Result[0] and Result[1] divided by the room's face
                // area; 0.0 is written when DD is not selected.
                if (win.Room == null || !calcTypes[(int)CalculationType.DD])
                {
                    summaryWindows[count, 10] = 0.0;
                    summaryWindows[count, 11] = 0.0;
                }
                else
                {
                    summaryWindows[count, 10] = win.Room.LitAreas[CalculationType.DD].Result[0] / win.Room.Face.Area;
                    summaryWindows[count, 11] = win.Room.LitAreas[CalculationType.DD].Result[1] / win.Room.Face.Area;
                }
                // M and Q read the room's first row, decendrow. N and O sum column W of the two
                // ADF calculation sheets over the room's rows ss - 1 to ss + countroom - 2, which
                // for ss 3 and two windows is W2:W3.
                summaryWindows[count, 12] = $"=IF(OR(K{decendrow}=0,K{decendrow}=\"N/A\",L{decendrow}=\"N/A\"),\"N/A\",-(1-(L{decendrow}/K{decendrow})))";
                summaryWindows[count, 13] = $"=SUM('ADF Existing Calculations'!W{ss - 1}:W{ss + countroom - 2})";
                summaryWindows[count, 14] = $"=SUM('ADF Proposed Calculations'!W{ss - 1}:W{ss + countroom - 2})";
                // P links to column X of the ADF Existing sheet at row i + 2, which gives one row
                // per window in list order, starting at row 2.
                summaryWindows[count, 15] = $"='ADF Existing Calculations'!X{i + 2}";
                summaryWindows[count, 16] = $"=IF(OR(N{decendrow}=0,O{decendrow}=\"N/A\",N{decendrow}=\"N/A\"),\"N/A\",-(1-(O{decendrow}/N{decendrow})))";

                // R, S and T hold annual values, and U, V and W winter values. Negatives become
                // N/A, and T or W is a plain 0 when both values are zero, otherwise a loss formula
                // built like G.
                double apshExist = win.SunlightAnnualExisting;
                double apshprop = win.SunlightAnnualProposed;
                if (apshExist < 0)
                {
                    summaryWindows[count, 17] = "N/A";
                }
                else
                {
                    summaryWindows[count, 17] = apshExist;
                }
                if (apshprop < 0)
                {
                    summaryWindows[count, 18] = "N/A";
                }
                else
                {
                    summaryWindows[count, 18] = apshprop;
                }
                if (apshExist == 0 && apshprop == 0)
                {
                    summaryWindows[count, 19] = 0;
                }
                else
                {
                    summaryWindows[count, 19] = $"=IF(OR(R{accrows + count}=0,R{accrows + count}=\"N/A\",S{accrows + count}=\"N/A\"),\"N/A\", -(1-(S{accrows + count}/R{accrows + count})))";
                }

                double winterExist = win.SunlightWinterExisting;
                double winterprop = win.SunlightWinterProposed;
                if (winterExist < 0)
                {
                    summaryWindows[count, 20] = "N/A";
                }
                else
                {
                    summaryWindows[count, 20] = winterExist;
                }
                if (winterprop < 0)
                {
                    summaryWindows[count, 21] = "N/A";
                }
                else
                {
                    summaryWindows[count, 21] = winterprop;
                }
                if (winterExist == 0 && winterprop == 0)
                {
                    summaryWindows[count, 22] = 0;
                }
                else
                {
                    summaryWindows[count, 22] = $"=IF(OR(U{accrows + count}=0,U{accrows + count}=\"N/A\",V{accrows + count}=\"N/A\"),\"N/A\",-(1-(V{accrows + count}/U{accrows + count})))";
                }

                #endregion excel_summary_filling

                // Each data row gets a hairline row border except the page's last data row,
                // startrow - 1.
                if (accrows + count != startrow - 1)
                {
                    excelGenerator.DrawBorderLine(
                        $"A{accrows + count}", $"W{accrows + count}",
                        BorderStyles.Hairline, false, true, false, false);
                }
            }

            #region excel_carry_on_print_with_0

            // Writes the buffer left after the last page flush, full or partial, starting at row
            // accrows; with exactly 52 windows no flush happens in the loop, and this writes all
            // of them.
            excelGenerator.CreateRows(summaryWindows, $"{GetLetterFor(tabel)}{accrows}");
            bool lastPageEndFound = false;
            int lastPageFilledRows = 0;
            // Same scan as for flushed pages: lastPageFilledRows stops at the first row with two
            // consecutive null cells.
            for (; lastPageFilledRows < summaryWindows.GetLength(0); lastPageFilledRows++)
            {
                for (int cellIndex = 0; cellIndex < summaryWindows.GetLength(1); cellIndex++)
                {
                    if (summaryWindows[lastPageFilledRows, cellIndex] == null)
                    {
                        if (lastPageFilledRows == summaryWindows.GetLength(0) - 1 && cellIndex == summaryWindows.GetLength(1) - 1)
                        {
                            if (summaryWindows[lastPageFilledRows, cellIndex] != null)
                            {
                                continue;
                            }

                            lastPageEndFound = true;
                            break;
                        }

                        if (summaryWindows[lastPageFilledRows, cellIndex + 1] == null)
                        {
                            lastPageEndFound = true;
                            break;
                        }
                    }
                }

                if (lastPageEndFound)
                {
                    break;
                }
            }

            // Merges for the last page follow the flushed-page pattern and end at row startrow -
            // (extendthis - lastPageFilledRows) - 1.
            highlightColumns.Clear();
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"H{accrows}", $"H{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"I{accrows}", $"I{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"J{accrows}", $"J{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"K{accrows}", $"K{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"L{accrows}", $"L{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"M{accrows}", $"M{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"N{accrows}", $"N{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"O{accrows}", $"O{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"P{accrows}", $"P{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            highlightColumns.Add("C");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"Q{accrows}", $"Q{startrow - (extendthis - lastPageFilledRows) - 1}", "W", false);
            highlightColumns.Clear();
            highlightColumns.Add("A");
            highlightColumns.Add("B");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"C{accrows}", $"C{startrow - (extendthis - lastPageFilledRows) - 1}", "W");
            highlightColumns.Clear();
            highlightColumns.Add("A");
            excelGenerator.MergeAndGroupCellsBasedOn(highlightColumns, $"B{accrows}", $"B{startrow - (extendthis - lastPageFilledRows) - 1}", "W");
            excelGenerator.MergeAndGroupCells($"A{accrows}", $"A{startrow - (extendthis - lastPageFilledRows) - 1}", "W");
            // Unused rows of the last page are merged into one block, as on earlier pages.
            if (extendthis - lastPageFilledRows > 0)
            {
                excelGenerator.Merge($"A{startrow - (extendthis - lastPageFilledRows)}", $"W{startrow - 1}");
            }
            // Column borders on the last page are hairline for E, F and R to V, thin for D, J and
            // M, and medium for Q.
            excelGenerator.DrawBorderLine(
                $"E{accrows}",
                $"E{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"F{accrows}",
                $"F{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"D{accrows}",
                $"D{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Thin,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"J{accrows}",
                $"J{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Thin,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"M{accrows}",
                $"M{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Thin,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"Q{accrows}",
                $"Q{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Medium,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"R{accrows}",
                $"R{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"S{accrows}",
                $"S{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"T{accrows}",
                $"T{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"U{accrows}",
                $"U{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"V{accrows}",
                $"V{startrow - (extendthis - lastPageFilledRows) - 1}",
                BorderStyles.Hairline,
                false,
                false, true, false);
            excelGenerator.DrawBorderLine(
                $"A{accrows}",
                $"W{accrows}",
                BorderStyles.Medium,
                false, false, false, true);
            excelGenerator.DrawBorderLine($"A{accrows - 2}", $"W{extendthis + accrows - 1}", BorderStyles.Thick, "FF000000");
            // A medium line along row accrows from X to AS, beyond the summary columns.
            excelGenerator.DrawBorderLine(
                $"X{accrows}",
                $"AS{accrows}",
                BorderStyles.Medium,
                false, false, false, true);
            // GetLetterFor(totalcol + 1) names the column for this row height call in header row
            // accrows - 1.
            excelGenerator.SetRowHeight($"{GetLetterFor(totalcol + 1)}{accrows - 1}", 31);
            // The final page break sits at startrow, after the last page's data rows.
            excelGenerator.SetPageBreak(startrow);

            #endregion excel_carry_on_print_with_0

            // The print area spans from A1 to AS on the last page's final row, so it covers every
            // page, including columns X to AS.
            excelGenerator.SetPagePrintArea("$A$1", $"$AS${startrow - 1}");

            #region setting_the_dictionary

            // Each project tag becomes a placeholder key "<key>" mapped to its value;
            // Dictionary.Add throws on a duplicate key, so two tags with the same key stop the
            // method here. SetProjectInformationTags is called only when at least one tag was
            // added.
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                foreach (TagKeyValue<string, string> tag in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string key = tag.Key;
                    string value = tag.Value;
                    values.Add($"<{key}>", value);
                }

                if (values.Count > 0)
                {
                    excelGenerator.SetProjectInformationTags(values);
                }
            }

            #endregion setting_the_dictionary
        }
    }
}
