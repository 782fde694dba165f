/*
 * Builds three APSH summary tables on the current worksheet from a list of windows walked in
 * order, where a building ends wherever the next window's BuildingName differs. The two self-test
 * summaries write one row per building and then a TOTAL row of SUM formulas. Each row holds pass
 * counts and failure bands from apshResults and wpshResults, taken over the building's
 * non-north-facing windows or over its rooms not wholly north-facing. The absolute summary writes
 * COUNTIF formulas over each building's block of rows on the 'Table P3 (APSH)' sheet, with
 * optional header rows, and returns the row after its output through endRow. Each method registers
 * its fonts on excelGenerator first, collects RowM objects in a list and writes them with one
 * CreateRows call.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {

        #region APSH

        /// <summary>
        /// Writes one row per building over its distinct non-north-facing windows, starting at the
        /// first row number reported for column A. A building's windows must be adjacent in wins: a
        /// building split into two separate runs gets two rows. With an empty list only the fonts
        /// are registered and nothing is written.
        /// </summary>
        private void CreateAPSHSelfTestSouthFacingWinSummary(List<Window> wins)
        {
            //Initialize the row index number
            var row = excelGenerator.GetStartingRowNumber("A");
            // atRow is the sheet row the next built row will land on, so each row's ratio formulas
            // can point at its own B, C and H cells.
            var atRow = row;
            var colCount = 12;

            var winList = new List<Window>();
            var rowList = new List<RowM>();

            // Registers bold and regular black Arial 10, the styles the building rows and the bold
            // TOTAL row use.
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            for (int i = 0; i < wins.Count; i++)
            {
                var winM = wins[i];

                winList.Add(winM);

                // The last window, or a different BuildingName in the next window, closes the
                // current building; the short-circuit keeps wins[i+1] from being read past the
                // end.
                if (i == wins.Count - 1 || !winM.BuildingName.Equals(wins[i+1].BuildingName))
                {
                    //Building summary
                    var roomList = new List<ComputableEntity>();

                    foreach (var bWin in winList)
                    {
                        if (!bWin.IsNorthFacing)
                        {
                            // A window that appears twice with the same UniqueId is counted once
                            // in column B.
                            if (!roomList.Any(w => w.UniqueId == bWin.UniqueId))
                            {
                                roomList.Add(bWin);
                            }
                        }
                    }

                    // A building whose windows all face north gets no row and does not advance
                    // atRow.
                    if (roomList.Count > 0)
                    {
                        RowM aRow = new RowM(colCount);

                        aRow.Cells.ForEach(c =>
                        {
                            c.Format.NumberFormatId = 1;
                            c.Format.Font = "Arial";
                            c.Format.FontSize = 10;
                        });

                        aRow[0].Content = winM.BuildingName;
                        aRow[0].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                        aRow[1].Content = roomList.Count;
                        aRow[1].Format.Borders = new bool[4] { true, false, true, false };

                        // C holds the apshResults self-test count with argument 1, and D divides
                        // it by B in the sheet; e.g. on row 10 with 8 windows and 6 passes,
                        // =C10/B10 gives 0.75, shown with format 9 instead of the count format 1.
                        aRow[2].Content = apshResults.GetSelftestCount(roomList, 1);
                        aRow[3].Content = $"=C{atRow}/B{atRow}";
                        aRow[3].Format.NumberFormatId = 9;

                        // E, F and G take the failure counts for the ranges 0.8 to 1, 0.6 to 0.8
                        // and 0 to 0.6 passed to GetSelftestFailuresCount; how each edge is
                        // treated is decided inside that call.
                        aRow[4].Content = apshResults.GetSelftestFailuresCount(roomList, 0.8, 1);
                        aRow[4].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[5].Content = apshResults.GetSelftestFailuresCount(roomList, 0.6, 0.8);
                        aRow[5].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[6].Content = apshResults.GetSelftestFailuresCount(roomList, 0, 0.6);
                        aRow[6].Format.Borders = new bool[4] { true, false, true, false };

                        aRow[7].Content = wpshResults.GetSelftestCount(roomList, 1);
                        aRow[8].Content = $"=H{atRow}/B{atRow}";
                        aRow[8].Format.NumberFormatId = 9;

                        aRow[9].Content = wpshResults.GetSelftestFailuresCount(roomList, 0.8, 1);
                        aRow[9].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[10].Content = wpshResults.GetSelftestFailuresCount(roomList, 0.6, 0.8);
                        aRow[10].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[11].Content = wpshResults.GetSelftestFailuresCount(roomList, 0, 0.6);
                        aRow[11].Format.Borders = new bool[4] { true, false, true, false };

                        rowList.Add(aRow);

                        atRow++;
                    }

                    // Emptying winList starts the next building's collection fresh.
                    winList.Clear();
                }
            }

            // The TOTAL row lands on atRow, just after the last building row, so its SUMs run from
            // row to atRow - 1 and its ratios divide its own sums; e.g. buildings on rows 10 to 12
            // give SUM(B10:B12) on row 13 with =C13/B13.
            if (rowList.Count > 0)
            {
                //total
                RowM aRow = new RowM(colCount);
                aRow.Cells.ForEach(c =>
                {
                    c.Format.NumberFormatId = 1;
                    c.Format.Bold = true;
                    c.Format.Borders = new bool[4] { true, true, true, true };
                    c.Format.Font = "Arial";
                    c.Format.FontSize = 10;
                });

                aRow[0].Content = $"TOTAL";
                aRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                aRow[1].Content = $"=SUM(B{row}:B{atRow - 1})";

                aRow[2].Content = $"=SUM(C{row}:C{atRow - 1})";
                aRow[2].Format.Borders[2] = false;

                aRow[3].Content = $"=C{atRow}/B{atRow}";
                aRow[3].Format.NumberFormatId = 9;
                aRow[3].Format.Borders[0] = false;

                aRow[4].Content = $"=SUM(E{row}:E{atRow - 1})";
                aRow[5].Content = $"=SUM(F{row}:F{atRow - 1})";
                aRow[6].Content = $"=SUM(G{row}:G{atRow - 1})";

                aRow[7].Content = $"=SUM(H{row}:H{atRow - 1})";
                aRow[7].Format.Borders[2] = false;

                aRow[8].Content = $"=H{atRow}/B{atRow}";
                aRow[8].Format.NumberFormatId = 9;
                aRow[8].Format.Borders[0] = false;

                aRow[9].Content = $"=SUM(J{row}:J{atRow - 1})";
                aRow[10].Content = $"=SUM(K{row}:K{atRow - 1})";
                aRow[11].Content = $"=SUM(L{row}:L{atRow - 1})";

                rowList.Add(aRow);
                // Moving atRow past the total makes atRow - 1 the total row for the print area
                // below.
                atRow++;
            }

            if (rowList.Count > 0)
            {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;

                // Everything is written in one call from column A at the starting row, so the
                // sheet is left untouched when no building had a south-facing window.
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(0)}{row}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area runs from A1 to column L of the TOTAL row.
                excelGenerator.SetPagePrintArea("$A$1", $"$L${atRow - 1}");
            }
        }

        /// <summary>
        /// Same table as the window summary, but counts rooms: each building's windows are turned
        /// into rooms, rooms whose windows all face north are dropped, and column B holds the
        /// number of rooms left.
        /// </summary>
        private void CreateAPSHSelfTestSouthFacingRoomSummary(List<Window> wins)
        {
            //Initialize the row index number
            var row = excelGenerator.GetStartingRowNumber("A");
            var atRow = row;
            var colCount = 12;

            var winList = new List<Window>();
            var rowList = new List<RowM>();

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            for (int i = 0; i < wins.Count; i++)
            {
                var winM = wins[i];

                winList.Add(winM);

                if (i == wins.Count - 1 || !winM.BuildingName.Equals(wins[i+1].BuildingName))
                {
                    //Building summary
                    var tempRoomList = GetAllRooms(winList);
                    // GetWindows is run on the rooms from GetAllRooms before
                    // AreAllWindowsInRoomNorthFacing inspects each of them below.
                    roomBll.GetWindows(tempRoomList, null);

                    for (int j = 0; j < tempRoomList.Count; j++)
                    {
                        var room = tempRoomList[j];

                        if (AreAllWindowsInRoomNorthFacing(room))
                        {
                            // Stepping j back after RemoveAt keeps the loop on the room that slid
                            // into slot j; without it the room after each removed one would be
                            // skipped.
                            tempRoomList.RemoveAt(j);
                            j--;
                        }
                    }

                    if (tempRoomList.Count > 0)
                    {
                        // The result calls take the rooms converted to ComputableEntity, while
                        // column B counts the rooms in tempRoomList.
                        var roomList = tempRoomList.ToComputableEntity();

                        RowM aRow = new RowM(colCount);

                        aRow.Cells.ForEach(c =>
                        {
                            c.Format.NumberFormatId = 1;
                            c.Format.Font = "Arial";
                            c.Format.FontSize = 10;
                        });

                        aRow[0].Content = winM.BuildingName;
                        aRow[0].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                        aRow[1].Content = tempRoomList.Count;
                        aRow[1].Format.Borders = new bool[4] { true, false, true, false };

                        aRow[2].Content = apshResults.GetSelftestCount(roomList, 1);
                        aRow[3].Content = $"=C{atRow}/B{atRow}";
                        aRow[3].Format.NumberFormatId = 9;

                        aRow[4].Content = apshResults.GetSelftestFailuresCount(roomList, 0.8, 1);
                        aRow[4].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[5].Content = apshResults.GetSelftestFailuresCount(roomList, 0.6, 0.8);
                        aRow[5].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[6].Content = apshResults.GetSelftestFailuresCount(roomList, 0, 0.6);
                        aRow[6].Format.Borders = new bool[4] { true, false, true, false };

                        aRow[7].Content = wpshResults.GetSelftestCount(roomList, 1);
                        aRow[8].Content = $"=H{atRow}/B{atRow}";
                        aRow[8].Format.NumberFormatId = 9;

                        aRow[9].Content = wpshResults.GetSelftestFailuresCount(roomList, 0.8, 1);
                        aRow[9].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[10].Content = wpshResults.GetSelftestFailuresCount(roomList, 0.6, 0.8);
                        aRow[10].Format.Borders = new bool[4] { true, false, true, false };
                        aRow[11].Content = wpshResults.GetSelftestFailuresCount(roomList, 0, 0.6);
                        aRow[11].Format.Borders = new bool[4] { true, false, true, false };

                        rowList.Add(aRow);

                        atRow++;
                    }

                    winList.Clear();
                }
            }

            // As in the window summary, the TOTAL row sits right after the last building row and
            // its ratios divide its own sums.
            if (rowList.Count > 0)
            {
                //total
                RowM aRow = new RowM(colCount);
                aRow.Cells.ForEach(c =>
                {
                    c.Format.NumberFormatId = 1;
                    c.Format.Bold = true;
                    c.Format.Borders = new bool[4] { true, true, true, true };
                    c.Format.Font = "Arial";
                    c.Format.FontSize = 10;
                });

                aRow[0].Content = $"TOTAL";
                aRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                aRow[1].Content = $"=SUM(B{row}:B{atRow - 1})";

                aRow[2].Content = $"=SUM(C{row}:C{atRow - 1})";
                aRow[2].Format.Borders[2] = false;

                aRow[3].Content = $"=C{atRow}/B{atRow}";
                aRow[3].Format.NumberFormatId = 9;
                aRow[3].Format.Borders[0] = false;

                aRow[4].Content = $"=SUM(E{row}:E{atRow - 1})";
                aRow[5].Content = $"=SUM(F{row}:F{atRow - 1})";
                aRow[6].Content = $"=SUM(G{row}:G{atRow - 1})";

                aRow[7].Content = $"=SUM(H{row}:H{atRow - 1})";
                aRow[7].Format.Borders[2] = false;

                aRow[8].Content = $"=H{atRow}/B{atRow}";
                aRow[8].Format.NumberFormatId = 9;
                aRow[8].Format.Borders[0] = false;

                aRow[9].Content = $"=SUM(J{row}:J{atRow - 1})";
                aRow[10].Content = $"=SUM(K{row}:K{atRow - 1})";
                aRow[11].Content = $"=SUM(L{row}:L{atRow - 1})";

                rowList.Add(aRow);
                atRow++;
            }

            if (rowList.Count > 0)
            {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;

                excelGenerator.CreateRows(rowList, $"{GetLetterFor(0)}{row}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // Print area ends on the TOTAL row, which is atRow - 1 after the increment above.
                excelGenerator.SetPagePrintArea("$A$1", $"$L${atRow - 1}");
            }
        }

        /// <summary>
        /// Writes per-building rows with absolute targets, 25 annual and 5 winter, whose formulas
        /// count the building's values on the 'Table P3 (APSH)' sheet, then a TOTAL row and a blank
        /// row. When existing is false it first writes five header rows, merges and borders them,
        /// and sets tags and print area. endRow returns the row after the blank row.
        /// </summary>
        private void CreateAPSHWinSummaryAbs(List<Window> wins, bool existing, int startRow, out int endRow)
        {
            endRow = startRow;

            //Initialize the row index number
            var row = startRow;
            var colCount = 12;
            // currentRow is the row on 'Table P3 (APSH)' holding the current building's name,
            // starting at 11; that building's values are read from the row below it through
            // nextRow.
            int currentRow = 11;
            int nextRow = 0;
            var rowList = new List<RowM>();
            string lastFloor = string.Empty;

            int winCount = 0;
            int floorCount = 0; 

            string annotationName = existing ? "F" : "G";
            string winterAnnotationName = existing ? "I" : "J";

            // The bold green and red fonts serve the Existing and Proposed label in column A.
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000"); //header font
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000"); //common font
            excelGenerator.InsertFont("Arial", 10, true, false, "FF00FF00"); //green font
            excelGenerator.InsertFont("Arial", 10, true, false, "FFFF0000"); //red font

            // Five header rows fill the original startRow to startRow + 4: two empty rows, the
            // section titles, the target and window-count captions, then the band captions. Each
            // one moves row and startRow down, so afterwards startRow is the first building row
            // used by the TOTAL sums.
            if (!existing)
            {
                CellFormatM cfHeader = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2) { WrapText = true };

                //row0
                RowM aRow0 = new RowM(colCount);
                rowList.Add(aRow0);
                row++;
                startRow++;

                //row0a
                RowM aRow0a = new RowM(aRow0);
                rowList.Add(aRow0a);
                row++;
                startRow++;

                //row1
                RowM aRow1 = new RowM(colCount);
                // Each header cell gets its own CellFormatM built from cfHeader rather than one
                // shared object.
                aRow1.Cells.ForEach(c => c.Format = new CellFormatM(cfHeader));

                aRow1[1].Content = "Property";
                aRow1[1].Format.HorizontalAlign = HorizontalStyles.Left;

                aRow1[2].Content = "ANNUAL SUNLIGHT";
                aRow1[7].Content = "WINTER SUNLIGHT";

                rowList.Add(aRow1);
                row++;
                startRow++;

                //row2
                RowM aRow2 = new RowM(colCount);
                aRow2.Cells.ForEach(c => c.Format = new CellFormatM(cfHeader));

                aRow2[2].Content = "Standard APSH target (absolute)";
                aRow2[3].Content = "Number of Windows";
                aRow2[7].Content = "Standard APSH target (absolute)";
                aRow2[8].Content = "Number of Windows";

                rowList.Add(aRow2);
                row++;
                startRow++;

                //row3
                RowM aRow3 = new RowM(colCount);
                aRow3.Cells.ForEach(c => c.Format = new CellFormatM(cfHeader));

                aRow3[3].Content = ">= APSH target";
                aRow3[3].Format.ForeColor = "9BBB59";
                aRow3[4].Content = "0.99 - 0.8x target";
                aRow3[4].Format.ForeColor = "FFFFFF00";
                aRow3[5].Content = "0.79 - 0.6x target";
                aRow3[5].Format.ForeColor = "F79646";
                aRow3[6].Content = "<0.6x target";
                aRow3[6].Format.ForeColor = "FFFF0000";

                aRow3[8].Content = ">= APSH target";
                aRow3[8].Format.NumberFormatId = 1;
                aRow3[8].Format.ForeColor = "9BBB59";
                aRow3[9].Content = "0.99 - 0.8x target";
                aRow3[9].Format.Borders = new bool[4];
                aRow3[9].Format.ForeColor = "FFFFFF00";
                aRow3[10].Content = "0.79 - 0.6x target";
                aRow3[10].Format.Borders = new bool[4];
                aRow3[10].Format.ForeColor = "F79646";
                aRow3[11].Content = "<0.6x target";
                aRow3[11].Format.Borders = new bool[4];
                aRow3[11].Format.ForeColor = "FFFF0000";

                rowList.Add(aRow3);
                row++;
                startRow++;
            }

            // Windows whose Tag reads "ignore" after this call are left out of the window and
            // floor counts that size each building's block.
            TagNorthFacingWindowsinRooms(wins);

            //Wins
            for (int i = 0; i < wins.Count; i++)
            {
                var winM = wins[i];

                if (winM.Tag == null || winM.Tag.ToString() != "ignore")
                {
                    winCount++;

                    // floorCount rises on each change of FloorName between counted windows, so a
                    // floor that comes back after another floor is counted again.
                    if (!lastFloor.Equals(winM.FloorName))
                    {
                        lastFloor = winM.FloorName;
                        floorCount++;
                    }
                }

                // A building boundary is acted on only if the building had a counted window; a
                // building with every window ignored gets no row and leaves currentRow where it
                // was.
                if (winCount > 0)
                {
                    //New building
                    if (i == wins.Count - 1 || !winM.BuildingName.Equals(wins[i + 1].BuildingName))
                    { 
                        // nextRow is taken as the last row of the building's block: two rows per
                        // floor plus one per counted window after the name row. E.g. currentRow 11
                        // with 2 floors and 5 windows gives 11 + 4 + 5 = 20, so the formulas read
                        // rows 12 to 20.
                        nextRow = currentRow + 2 * floorCount + winCount;

                        //building rows
                        RowM aRow = new RowM(colCount);
                        aRow.Cells.ForEach(c =>
                        {
                            c.Format.Borders = new bool[4] { true, false, true, false };
                            c.Format.Font = "Arial";
                            c.Format.FontSize = 10;
                            c.Format.NumberFormatId = 1;
                        });

                        aRow[0].Content = existing ? "Existing" : "Proposed";
                        aRow[0].Format.RotationAngle = 90;
                        aRow[0].Format.WrapText = true;
                        aRow[0].Format.Bold = true;
                        aRow[0].Format.TextColor = existing ? "FF00FF00" : "FFFF0000";

                        
                        // B shows the name from column A of the block's name row, or an empty
                        // string when that cell is empty.
                        aRow[1].Content = $"=IF('Table P3 (APSH)'!A{currentRow}=\"\", \"\",'Table P3 (APSH)'!A{currentRow})";
                        aRow[1].Format.HorizontalAlign = HorizontalStyles.Left;

                        // D counts annual values of at least 25.0 written as a constant, while E
                        // to G scale C of this row: E from 0.8×C to under C, F from 0.6×C to under
                        // 0.8×C, G under 0.6×C. With C = 25 that is 20 to under 25, 15 to under
                        // 20, under 15.
                        aRow[2].Content = 25;
                        aRow[3].Content = $"=COUNTIF('Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\">=25.0\")";
                        aRow[4].Content = $"=COUNTIFS('Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\">=\" &C{row}*0.8, 'Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\"<\"&C{row})";
                        aRow[5].Content = $"=COUNTIFS('Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\">=\" &C{row}*0.6, 'Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\"<\"&C{row}*0.8)";
                        aRow[6].Content = $"=COUNTIFS('Table P3 (APSH)'!{annotationName}{currentRow + 1}:'Table P3 (APSH)'!{annotationName}{nextRow},\"<\" &C{row}*0.6)";
                        
                        aRow[7].Content = 5;
                        aRow[8].Content = $"=COUNTIF('Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\">=5.0\")";
                        aRow[9].Content = $"=COUNTIFS('Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\">=\" &H{row}*0.8, 'Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\"<\"&H{row})";
                        aRow[10].Content = $"=COUNTIFS('Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\">=\" &H{row}*0.6, 'Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\"<\"&H{row}*0.8)";
                        aRow[11].Content = $"=COUNTIFS('Table P3 (APSH)'!{winterAnnotationName}{currentRow + 1}:'Table P3 (APSH)'!{winterAnnotationName}{nextRow},\"<\" &H{row}*0.6)";

                        rowList.Add(aRow);
                        
                        row++;
                        // Counters and lastFloor reset for the next building; currentRow moves two
                        // past nextRow, e.g. from 20 to 22, to the next building's name row.
                        winCount = floorCount = 0;
                        currentRow = nextRow + 2;
                        lastFloor = string.Empty;
                    }
                }
            }

            //total
            if (row > 0)
            {
                // The TOTAL sums run from startRow, the first building row, to row - 1, the last
                // building row.
                RowM aRow = new RowM(colCount);
                aRow.Cells.ForEach(c =>
                {
                    c.Format.Borders = new bool[4] { true, true, true, true };
                    c.Format.Font = "Arial";
                    c.Format.FontSize = 10;
                    c.Format.Bold = true;
                    c.Format.NumberFormatId = 1;
                });

                aRow[1].Content = $"TOTAL";
                aRow[1].Format.HorizontalAlign = HorizontalStyles.Left;

                aRow[3].Content = $"=SUM(D{startRow}:D{row - 1})";
                aRow[4].Content = $"=SUM(E{startRow}:E{row - 1})";
                aRow[5].Content = $"=SUM(F{startRow}:F{row - 1})";
                aRow[6].Content = $"=SUM(G{startRow}:G{row - 1})";

                aRow[8].Content = $"=SUM(I{startRow}:I{row - 1})";
                aRow[9].Content = $"=SUM(J{startRow}:J{row - 1})";
                aRow[10].Content = $"=SUM(K{startRow}:K{row - 1})";
                aRow[11].Content = $"=SUM(L{startRow}:L{row - 1})";

                rowList.Add(aRow);
                
                // A blank row follows the total, so row ends two rows past it.
                row++;
                RowM aRow1 = new RowM(colCount);

                rowList.Add(aRow1);
                
                row++;
            }

            // Proposed output is written from the original start five rows up, so the headers land
            // above the buildings; e.g. start 3 puts headers on 3 to 7 and buildings from 8.
            startRow = !existing ? startRow - 5 : startRow;

            excelGenerator.CreateRows(rowList, $"{GetLetterFor(0)}{startRow}");

            // This restores startRow to the first data row, so the merge of column A covers only
            // the building rows. It runs from the first data row down to the last building row,
            // which is row - 3 because of the total row and the blank row after it.
            startRow = !existing ? startRow + 5 : startRow;

            //Merge
            excelGenerator.Merge($"A{startRow}", $"A{Math.Max(startRow, row - 3)}"); //Existing Proposed
            
            if (!existing)
            {
                // startRow goes back to the first header row, so +2 to +4 address the title,
                // caption and band rows; e.g. start 3 merges A5:A7 and B5:B7.
                startRow -= 5;
                
                excelGenerator.Merge($"A{startRow + 2}", $"A{startRow + 4}");
                excelGenerator.Merge($"B{startRow + 2}", $"B{startRow + 4}");

                //main headers
                excelGenerator.Merge($"C{startRow + 2}", $"G{startRow + 2}");
                excelGenerator.Merge($"H{startRow + 2}", $"L{startRow + 2}");

                excelGenerator.Merge($"C{startRow + 3}", $"C{startRow + 4}");
                excelGenerator.Merge($"D{startRow + 3}", $"G{startRow + 3}");
                excelGenerator.Merge($"H{startRow + 3}", $"H{startRow + 4}");
                excelGenerator.Merge($"I{startRow + 3}", $"L{startRow + 3}");

                //lines
                excelGenerator.DrawBorderLine($"A{startRow + 2}", $"L{startRow + 4}", BorderStyles.Medium, "FF000000");
                // Medium black lines are drawn on the header block, column B, each section title
                // and each "Number of Windows" caption.
                excelGenerator.DrawBorderLine($"B{startRow + 2}", $"B{startRow + 4}", BorderStyles.Medium, "FF000000");

                //main headers
                excelGenerator.DrawBorderLine($"C{startRow + 2}", $"G{startRow + 2}", BorderStyles.Medium, "FF000000");
                excelGenerator.DrawBorderLine($"H{startRow + 2}", $"L{startRow + 2}", BorderStyles.Medium, "FF000000");
                
                excelGenerator.DrawBorderLine($"D{startRow + 3}", $"G{startRow + 3}", BorderStyles.Medium, "FF000000");
                excelGenerator.DrawBorderLine($"I{startRow + 3}", $"L{startRow + 3}", BorderStyles.Medium, "FF000000");

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area ends on row - 1, the blank row after the TOTAL; it and the
                // project tags are set only for proposed output.
                excelGenerator.SetPagePrintArea("$A$1", $"$L${row - 1}");
            }

            // endRow is the first row after the blank row.
            endRow = row;
        }
        #endregion
    }
}
