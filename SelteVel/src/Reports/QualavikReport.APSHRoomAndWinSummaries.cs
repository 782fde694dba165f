/*
 * Builds three per-building summary tables in a spreadsheet report from a list of windows, where
 * every building is one consecutive run of windows with the same BuildingName. The two room
 * summaries gather each building's rooms, count them with the apshResults and wpshResults objects
 * and write the numbers in as values. The window summary writes COUNTIF/COUNTIFS formulas that
 * point at rows of the 'Table P3 (APSH)' sheet, so its row offsets must follow that sheet's
 * layout. Each table is collected in a list of 12-cell RowM objects, closed with a bold TOTAL row
 * of SUM formulas, and handed to excelGenerator.CreateRows in one call. The project tags and the
 * print area are set only when at least one row was produced.
 */
using System;
using System.Collections.Generic;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using System.Linq;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer;

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Writes one row per building with room counts and self-test failure counts for the apsh
        /// and wpsh results. Failures are split into three ratio bands, and a TOTAL row follows the
        /// building rows. Windows must arrive grouped by building: if a building appears in two
        /// separate runs, it gets two rows.
        /// </summary>
        private void CreateAPSHSelfTestRoomSummary(List<Window> wins)
        {
            int col = 0;

            // The block starts at the row returned for column "A". lastRowLastItem begins there
            // and grows by one per building row, so after the loop it holds the row number where
            // the TOTAL row lands.
            int lastRowBeforeItems = excelGenerator.GetStartingRowNumber("A");
            int lastRowLastItem = lastRowBeforeItems;
            int colLength = 12;
            List<RowM> rows = new List<RowM>();
            RowM row = new RowM(colLength);
            List<CellM> cells = row.Cells;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");


            // roomWindows collects the windows of the current building run and is emptied after
            // that building's row is built.
            List<Window> roomWindows = new List<Window>();
            for (int i = 0; i < wins.Count; i++)
            {
                Window window = wins[i];
                roomWindows.Add(window);
                // A run ends at the last window or when the next window's BuildingName differs.
                // BuildingName must be non-null here, because Equals is called on it.
                if (i == wins.Count - 1 || !window.BuildingName.Equals(wins[i + 1].BuildingName))
                {
                    // Rooms are taken from the windows gathered for this building only, and the
                    // same roomsList is passed to every count below.
                    List<ComputableEntity> roomsList = GetAllRooms(roomWindows).ToComputableEntity();
                    int rooms = roomsList.Count();
                    int apshSelftestRooms = apshResults.GetSelftestCount(roomsList, 1);
                    int wpshSelftestRooms = wpshResults.GetSelftestCount(roomsList, 1);
                    // The failure counts use three bands, 0.8 to 1, 0.6 to 0.8 and 0 to 0.6,
                    // passed as lower and upper bounds. The wpsh counts below repeat the same
                    // bands.
                    int apshFailure13Rooms = apshResults.GetSelftestFailuresCount(roomsList, 0.8, 1);
                    int apshFailure12Rooms = apshResults.GetSelftestFailuresCount(roomsList, 0.6, 0.8);
                    int apshFailure11Rooms = apshResults.GetSelftestFailuresCount(roomsList, 0, 0.6);
                    int wpshFailure13Rooms = wpshResults.GetSelftestFailuresCount(roomsList, 0.8, 1);
                    int wpshFailure12Rooms = wpshResults.GetSelftestFailuresCount(roomsList, 0.6, 0.8);
                    int wpshFailure11Rooms = wpshResults.GetSelftestFailuresCount(roomsList, 0, 0.6);

                    // A new RowM is made for every building because the previous one is already
                    // held in rows; reusing it would overwrite that building's cells.
                    row = new RowM(colLength);
                    cells = row.Cells;
                    cells[0].Content = window.BuildingName;
                    cells[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin);
                    cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");

                    cells[1].Content = rooms;
                    cells[1].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    // Number format 1 is the built-in whole-number format, and 9 (used for the
                    // ratio columns) is the built-in percentage format.
                    cells[1].Format.NumberFormatId = 1;
                    cells[2].Content = apshSelftestRooms;
                    cells[2].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[2].Format.NumberFormatId = 1;
                    // The share of self-tested rooms. With 10 rooms and 7 self-tested it stores
                    // 0.7, shown as 70%, and the zero check stores 0 for a building with no rooms
                    // instead of dividing by zero.
                    cells[3].Content = rooms != 0 ? (double)apshSelftestRooms / rooms : 0d;
                    cells[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[3].Format.NumberFormatId = 9;
                    cells[4].Content = apshFailure13Rooms;
                    cells[4].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[4].Format.NumberFormatId = 1;
                    cells[5].Content = apshFailure12Rooms;
                    cells[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[5].Format.NumberFormatId = 1;
                    cells[6].Content = apshFailure11Rooms;
                    cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[6].Format.NumberFormatId = 1;
                    cells[7].Content = wpshSelftestRooms;
                    cells[7].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[7].Format.NumberFormatId = 1;
                    cells[8].Content = rooms != 0 ? (double)wpshSelftestRooms / rooms : 0d;
                    cells[8].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[8].Format.NumberFormatId = 9;
                    cells[9].Content = wpshFailure13Rooms;
                    cells[9].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[9].Format.NumberFormatId = 1;
                    cells[10].Content = wpshFailure12Rooms;
                    cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[10].Format.NumberFormatId = 1;
                    cells[11].Content = wpshFailure11Rooms;
                    cells[11].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                    cells[11].Format.NumberFormatId = 1;
                    // lastRowLastItem moves only when a row is actually added, which keeps it in
                    // step with the number of rows that will be written.
                    rows.Add(row);
                    lastRowLastItem++;
                    roomWindows.Clear();
                }
            }
            // With no buildings, nothing is written: no TOTAL row, no project tags and no print
            // area.
            if (rows.Count > 0)
            {
                RowM rowEnd = new RowM(colLength);
                // Every TOTAL cell starts as bold Arial 10 with all four borders and the
                // whole-number format, and single cells override this below.
                rowEnd.Cells.ForEach(c => { c.Format.NumberFormatId = 1; c.Format.Bold = true; c.Format.Borders = new bool[] { true, true, true, true }; c.Format.Font = "Arial"; c.Format.FontSize = 10; });
                rowEnd[0].Content = string.Format("TOTAL", lastRowLastItem);
                rowEnd[0].Format.HorizontalAlign = HorizontalStyles.Left;
                // The building rows occupy lastRowBeforeItems through lastRowLastItem - 1.
                // Starting at row 5 with three buildings, these are rows 5 to 7, the TOTAL row is
                // row 8 and this cell becomes =SUM(B5:B7).
                rowEnd[1].Content = string.Format("=SUM(B{0}:B{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[2].Content = string.Format("=SUM(C{0}:C{1})", lastRowBeforeItems, lastRowLastItem - 1);
                // One border side is removed on the count column and one on its percentage column,
                // so that pair is styled differently from the other TOTAL cells.
                rowEnd[2].Format.Borders[2] = false;
                // The total percentage divides the summed counts in the TOTAL row itself (=C8/B8
                // in the example) rather than averaging the per-building percentages.
                rowEnd[3].Content = string.Format("=C{0}/B{0}", lastRowLastItem);
                rowEnd[3].Format.NumberFormatId = 9;
                rowEnd[3].Format.Borders[0] = false;
                rowEnd[4].Content = string.Format("=SUM(E{0}:E{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[5].Content = string.Format("=SUM(F{0}:F{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[6].Content = string.Format("=SUM(G{0}:G{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[7].Content = string.Format("=SUM(H{0}:H{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[7].Format.Borders[2] = false;
                rowEnd[8].Content = string.Format("=H{0}/B{0}", lastRowLastItem);
                rowEnd[8].Format.NumberFormatId = 9;
                rowEnd[8].Format.Borders[0] = false;
                rowEnd[9].Content = string.Format("=SUM(J{0}:J{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[10].Content = string.Format("=SUM(K{0}:K{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[11].Content = string.Format("=SUM(L{0}:L{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rows.Add(rowEnd);
                // col stays 0, so the whole block, TOTAL included, is placed at GetLetterFor(0) in
                // the starting row.
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(col), lastRowBeforeItems));

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area runs from A1 to column L, the twelfth column matching colLength,
                // down to the TOTAL row.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$L${0}", lastRowLastItem));
            }
        }
        /// <summary>
        /// Builds the same 12-column building table as the self-test summary, but first drops rooms
        /// whose windows all face north. It counts with GetCount and GetFailuresCount, using bands
        /// that end at 0.8 rather than 1. A building left with no rooms gets no row, and the TOTAL
        /// formulas still cover only the rows written.
        /// </summary>
        private void CreateAPSHRoomSummary(List<Window> wins)
        {
            int col = 0;

            int lastRowBeforeItems = excelGenerator.GetStartingRowNumber("A");
            int lastRowLastItem = lastRowBeforeItems;
            int colLength = 12;
            List<RowM> rows = new List<RowM>();
            RowM row = new RowM(colLength);
            List<CellM> cells = row.Cells;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            List<Window> roomWindows = new List<Window>();
            for (int i = 0; i < wins.Count; i++)
            {
                Window window = wins[i];
                roomWindows.Add(window);
                if (i == wins.Count - 1 || !window.BuildingName.Equals(wins[i + 1].BuildingName))
                {
                    List<ComputableEntity> roomsList = GetAllRooms(roomWindows).ToComputableEntity();

                    // Removing at j and then stepping j back keeps the next room from being
                    // skipped once the list shifts left.
                    for (int j = 0; j < roomsList.Count; j++)
                    {
                        // Every entry in roomsList must be a Room, or the cast throws.
                        Room room = (Room)roomsList[j];
                        if (AreAllWindowsInRoomNorthFacing(room))
                        {
                            roomsList.RemoveAt(j);
                            j--;
                        }
                    }
                    // When every room was dropped, no row is written and lastRowLastItem does not
                    // move, so the SUM ranges below stay contiguous.
                    if (roomsList.Count > 0)
                    {
                        int rooms = roomsList.Count();
                        int apshSelftestRooms = apshResults.GetCount(roomsList, 1);
                        int wpshSelftestRooms = wpshResults.GetCount(roomsList, 1);
                        // The bands here are 0.7 to 0.8, 0.6 to 0.7 and 0 to 0.6, matching the
                        // thresholds the window summary's formulas use.
                        int apshFailure13Rooms = apshResults.GetFailuresCount(roomsList, 0.7, 0.8);
                        int apshFailure12Rooms = apshResults.GetFailuresCount(roomsList, 0.6, 0.7);
                        int apshFailure11Rooms = apshResults.GetFailuresCount(roomsList, 0, 0.6);
                        int wpshFailure13Rooms = wpshResults.GetFailuresCount(roomsList, 0.7, 0.8);
                        int wpshFailure12Rooms = wpshResults.GetFailuresCount(roomsList, 0.6, 0.7);
                        int wpshFailure11Rooms = wpshResults.GetFailuresCount(roomsList, 0, 0.6);

                        row = new RowM(colLength);
                        cells = row.Cells;
                        cells[0].Content = window.BuildingName;
                        cells[0].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");

                        cells[1].Content = rooms;
                        cells[1].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[1].Format.NumberFormatId = 1;
                        cells[2].Content = apshSelftestRooms;
                        cells[2].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[2].Format.NumberFormatId = 1;
                        cells[3].Content = rooms != 0 ? (double)apshSelftestRooms / rooms : 0d;
                        cells[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[3].Format.NumberFormatId = 9;
                        cells[4].Content = apshFailure13Rooms;
                        cells[4].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[4].Format.NumberFormatId = 1;
                        cells[5].Content = apshFailure12Rooms;
                        cells[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[5].Format.NumberFormatId = 1;
                        cells[6].Content = apshFailure11Rooms;
                        cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[6].Format.NumberFormatId = 1;
                        cells[7].Content = wpshSelftestRooms;
                        cells[7].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[7].Format.NumberFormatId = 1;
                        cells[8].Content = rooms != 0 ? (double)wpshSelftestRooms / rooms : 0d;
                        cells[8].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[8].Format.NumberFormatId = 9;
                        cells[9].Content = wpshFailure13Rooms;
                        cells[9].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[9].Format.NumberFormatId = 1;
                        cells[10].Content = wpshFailure12Rooms;
                        cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[10].Format.NumberFormatId = 1;
                        cells[11].Content = wpshFailure11Rooms;
                        cells[11].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin);
                        cells[11].Format.NumberFormatId = 1;
                        rows.Add(row);
                        lastRowLastItem++;
                    }
                    // Clearing happens outside the Count check, so a building that produced no row
                    // still does not pass its windows on to the next building.
                    roomWindows.Clear();
                }
            }

            if (rows.Count > 0)
            {
                RowM rowEnd = new RowM(colLength);
                rowEnd.Cells.ForEach(c => { c.Format.NumberFormatId = 1; c.Format.Bold = true; c.Format.Borders = new bool[] { true, true, true, true }; c.Format.Font = "Arial"; c.Format.FontSize = 10; });
                rowEnd[0].Content = string.Format("TOTAL", lastRowLastItem);
                rowEnd[0].Format.HorizontalAlign = HorizontalStyles.Left;
                rowEnd[1].Content = string.Format("=SUM(B{0}:B{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[2].Content = string.Format("=SUM(C{0}:C{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[2].Format.Borders[2] = false;
                rowEnd[3].Content = string.Format("=C{0}/B{0}", lastRowLastItem);
                rowEnd[3].Format.NumberFormatId = 9;
                rowEnd[3].Format.Borders[0] = false;
                rowEnd[4].Content = string.Format("=SUM(E{0}:E{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[5].Content = string.Format("=SUM(F{0}:F{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[6].Content = string.Format("=SUM(G{0}:G{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[7].Content = string.Format("=SUM(H{0}:H{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[7].Format.Borders[2] = false;
                rowEnd[8].Content = string.Format("=H{0}/B{0}", lastRowLastItem);
                rowEnd[8].Format.NumberFormatId = 9;
                rowEnd[8].Format.Borders[0] = false;
                rowEnd[9].Content = string.Format("=SUM(J{0}:J{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[10].Content = string.Format("=SUM(K{0}:K{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rowEnd[11].Content = string.Format("=SUM(L{0}:L{1})", lastRowBeforeItems, lastRowLastItem - 1);
                rows.Add(rowEnd);
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(col), lastRowBeforeItems));

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$L${0}", lastRowLastItem));
            }
        }
        /// <summary>
        /// Writes one row per building whose cells mostly hold formulas over the 'Table P3 (APSH)'
        /// sheet, which starts at apshStartRow. It walks that sheet's rows in step with the
        /// windows: each building block has a header row, two extra rows per floor and one row per
        /// counted window. A TOTAL row sums the building rows.
        /// </summary>
        private void CreateAPSHWinSummary(List<Window> wins, int apshStartRow)
        {
            // Despite its name, col holds the starting row number. It stays fixed as the top of
            // the SUM ranges, while rowIndex moves down one row per building.
            int col = excelGenerator.GetStartingRowNumber("A");
            int rowIndex = col;
            int apshRowIndex = apshStartRow;

            int lastRow = 0;
            int colLength = 12;
            string lastfloorName = string.Empty;

            int windowsCountIgnore = 0;
            int differentFloorsCount = 0;
            List<RowM> rows = new List<RowM>();
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");
            // This runs before the loop, which reads win.Tag to decide which windows to count.
            TagNorthFacingWindowsinRooms(wins);

            for (int i = 0; i < wins.Count; i++)
            {
                Window win = wins[i];
                // Windows with a null Tag or a Tag other than "ignore" are counted. Ignored
                // windows still take part in detecting the end of a building.
                if (win.Tag == null || !win.Tag.ToString().Equals("ignore"))
                {
                    windowsCountIgnore++;
                    // A floor is counted each time FloorName changes among the counted windows, so
                    // windows must also be grouped by floor inside a building. lastfloorName is
                    // cleared per building, so the first floor of every building is counted.
                    if (!lastfloorName.Equals(win.FloorName))
                    {
                        lastfloorName = win.FloorName;
                        differentFloorsCount++;
                    }
                }

                // A building whose windows are all ignored keeps the count at 0. It gets no row
                // and does not move apshRowIndex, and the counters are still zero for the next
                // building.
                if (windowsCountIgnore > 0)
                {
                    if (i == wins.Count - 1 || !win.BuildingName.Equals(wins[i + 1].BuildingName))
                    {
                        // This is the last source row of the building. With apshRowIndex 10, two
                        // floors and five counted windows, lastRow = 10 + 4 + 5 = 19, so the
                        // formulas scan rows 11 to 19.
                        lastRow = apshRowIndex + 2 * differentFloorsCount + windowsCountIgnore;

                        RowM row = new RowM(colLength);
                        row.Cells.ForEach(c => { c.Format.NumberFormatId = 1; c.Format.Font = "Arial";
                        c.Format.FontSize = 10;
                    });
                        // Shows column A of the building's header row in 'Table P3 (APSH)', or an
                        // empty string when that cell is blank.
                        row[0].Content = string.Format("=IF('Table P3 (APSH)'!A{0}=\"\", \"\",'Table P3 (APSH)'!A{0})", apshRowIndex);
                        row[0].Format.Borders = new bool[] { true, false, true, false };
                        row[0].Format.HorizontalAlign = HorizontalStyles.Left;

                        row[1].Content = windowsCountIgnore;
                        row[1].Format.Borders = new bool[] { true, false, true, false };
                        // The "YES*" wildcard counts every U cell that starts with YES, so longer
                        // YES values are counted too.
                        row[2].Content = string.Format("=COUNTIF('Table P3 (APSH)'!U{0}:U{1},\"YES*\")", apshRowIndex + 1, lastRow);
                        // The percentage divides this row's own C and B cells, with rowIndex as
                        // the sheet row the row is written to.
                        row[3].Content = string.Format("=C{0}/B{0}", rowIndex);
                        row[3].Format.NumberFormatId = 9;
                        // The three failure bands need column U to be exactly NO and the H value
                        // to be in [0.7, 0.8), [0.6, 0.7) or below 0.6. Columns J to L repeat this
                        // with K and X.
                        row[4].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!H{0}:H{1},\">=0.7\", 'Table P3 (APSH)'!H{0}:H{1},\"<0.8\", 'Table P3 (APSH)'!U{0}:U{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[4].Format.Borders = new bool[] { true, false, true, false };
                        row[5].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!H{0}:'Table P3 (APSH)'!H{1},\">=0.6\", 'Table P3 (APSH)'!H{0}:H{1},\"<0.7\", 'Table P3 (APSH)'!U{0}:U{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[5].Format.Borders = new bool[] { true, false, true, false };
                        row[6].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!H{0}:'Table P3 (APSH)'!H{1},\"<0.6\", 'Table P3 (APSH)'!U{0}:U{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[6].Format.Borders = new bool[] { true, false, true, false };
                        row[7].Content = string.Format("=COUNTIF('Table P3 (APSH)'!X{0}:X{1},\"YES*\")", apshRowIndex + 1, lastRow);
                        row[8].Content = string.Format("=H{0}/B{0}", rowIndex);
                        row[8].Format.NumberFormatId = 9;
                        row[9].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!K{0}:K{1},\">=0.7\", 'Table P3 (APSH)'!K{0}:K{1},\"<0.8\", 'Table P3 (APSH)'!X{0}:X{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[9].Format.Borders = new bool[] { true, false, true, false };
                        row[10].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!K{0}:K{1},\">=0.6\", 'Table P3 (APSH)'!K{0}:K{1},\"<0.7\", 'Table P3 (APSH)'!X{0}:X{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[10].Format.Borders = new bool[] { true, false, true, false };
                        row[11].Content = string.Format("=COUNTIFS('Table P3 (APSH)'!K{0}:K{1},\"<0.6\", 'Table P3 (APSH)'!X{0}:X{1},\"=NO\")", apshRowIndex + 1, lastRow);
                        row[11].Format.Borders = new bool[] { true, false, true, false };
                        rows.Add(row);
                        // The next building's header row is lastRow + 2, which is 21 in the
                        // example, and the per-building counters start again from zero.
                        rowIndex++;
                        windowsCountIgnore = 0;
                        differentFloorsCount = 0;
                        apshRowIndex = lastRow + 2;
                        lastfloorName = string.Empty;
                    }
                }
            }


            if (rows.Count > 0)
            {
                RowM rowEnd = new RowM(colLength);
                // The TOTAL row is styled the same way as in the room summaries.
                rowEnd.Cells.ForEach(c => { c.Format.NumberFormatId = 1; c.Format.Bold = true; c.Format.Borders = new bool[] { true, true, true, true }; c.Format.Font = "Arial"; c.Format.FontSize = 10; });
                rowEnd[0].Content = string.Format("TOTAL", rowIndex);
                rowEnd[0].Format.HorizontalAlign = HorizontalStyles.Left;
                // The building rows run from col to rowIndex - 1, and the TOTAL row sits at
                // rowIndex, which is the row the percentage formulas below refer to.
                rowEnd[1].Content = string.Format("=SUM(B{0}:B{1})", col, rowIndex - 1);
                rowEnd[2].Content = string.Format("=SUM(C{0}:C{1})", col, rowIndex - 1);
                rowEnd[2].Format.Borders[2] = false;
                rowEnd[3].Content = string.Format("=C{0}/B{0}", rowIndex);
                rowEnd[3].Format.NumberFormatId = 9;
                rowEnd[3].Format.Borders[0] = false;
                rowEnd[4].Content = string.Format("=SUM(E{0}:E{1})", col, rowIndex - 1);
                rowEnd[5].Content = string.Format("=SUM(F{0}:F{1})", col, rowIndex - 1);
                rowEnd[6].Content = string.Format("=SUM(G{0}:G{1})", col, rowIndex - 1);
                rowEnd[7].Content = string.Format("=SUM(H{0}:H{1})", col, rowIndex - 1);
                rowEnd[7].Format.Borders[2] = false;
                rowEnd[8].Content = string.Format("=H{0}/B{0}", rowIndex);
                rowEnd[8].Format.NumberFormatId = 9;
                rowEnd[8].Format.Borders[0] = false;
                rowEnd[9].Content = string.Format("=SUM(J{0}:J{1})", col, rowIndex - 1);
                rowEnd[10].Content = string.Format("=SUM(K{0}:K{1})", col, rowIndex - 1);
                rowEnd[11].Content = string.Format("=SUM(L{0}:L{1})", col, rowIndex - 1);
                rows.Add(rowEnd);
                // rowIndex moves past the TOTAL row, which is why the print area below uses
                // rowIndex - 1.
                rowIndex++;
            }

            if (rows.Count > 0)
            {
                // Both alignments are set on the generator before CreateRows writes the rows.
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), col));

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$L${0}", rowIndex - 1));
            }
        }
    }
}
