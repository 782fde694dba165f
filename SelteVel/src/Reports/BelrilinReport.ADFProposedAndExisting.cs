/*
 * Turns a window list into a paginated Excel summary, once against the 'ADF Proposed Calculations'
 * sheet and once against the 'ADF Existing Calculations' sheet, through the inherited
 * excelGenerator. Each method walks the windows in order and fills a 53×8 buffer with one row per
 * window: building, floor, room, window name, a SUM over the room's W cells, the room's first X
 * cell, and a Pass/Fail formula. Alongside, it tracks where the current room's run of windows
 * starts on the calculations sheet. Every 52 windows the buffer is written out as a block, merged
 * and grouped, framed and given a header copied from A1:H1. Blocks alternate between columns A–H
 * and J–Q, so each 53-row band holds two blocks side by side, with page breaks between bands.
 * After the loop the last block is finished the same way, the right-hand header and frame are
 * drawn, the print area is set, and project tags go to the generator.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.VariantTypes;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    partial class BelrilinReport : ExcelBase
    {
        /// <summary>
        /// Lays out one row per window in 52-row blocks that alternate between columns A–H and J–Q,
        /// with formulas that point at the 'ADF Proposed Calculations' sheet. wins must hold at
        /// least one window, because wins[0] is read before the loop and throws on an empty list.
        /// Each room's windows must also be adjacent and in the same order as that sheet's rows
        /// from row 2, since calculation rows are found by counting windows, not by looking them
        /// up.
        /// </summary>
        private void CreateADFProposed(List<Window> wins)
        {
            /// workout number of rows required to render all rooms present in 
            /// windows list
            /// 
            /// each page will render upto 52 rows
            /// 
            /// so basically, total windows present is studied, measured with 52 page row size and 
            /// new excel pages will be started for each 52 rows
            /// 
            /// if room is missing, put string "NoRoomAttached"
            /// 
            /// each page will have one header
            /// 
            /// 
            /// inputs
            /// ------
            /// (1)# of windows, window list is supplied in parameter, so this can be loaded from that list
            /// (2)# of rooms, rooms will be loaded from window list
            int pageCounter = 0;
            // Shared by every merge call below; it is cleared and refilled before each call so one
            // call's grouping columns never carry into the next.
            List<string> groupingColumns = new List<string>();

            // Added to pageSize when a new band starts, so each band takes 53 sheet rows: one
            // header row plus 52 data rows.
            int extraRowNeededEvery = 1;
            // row 52 is end, but since we need an extra row as header,
            // count must be exceeded by one, so 52 + 1
            int pageSize = 52;
            // Column offset handed to GetLetterFor for CreateRows, header copies and row heights.
            // It is 0 while the left block is filled and maxCols + 1 = 9 while the right block is
            // filled, matching the hard-coded A–H and J–Q letters used with each.
            int letterCounterSetTo = 0;
            // Number of finished bands, where a band is a left block plus a right block. It grows
            // only when pageCounter turns even, and it alone decides how far down rowStart moves.
            int pagesPrinted = 0;
            // Sheet row of the first data row in the current block; the block's header sits one
            // row above, so the first header is row 1 and data begins at row 2.
            int rowStart = 2;
            // One past the last data row of the block, 2 + 52 = 54 for the first band, so data
            // fills rows 2–53 there.
            int rowEnd = pageSize + rowStart;
            // Width of one block: buffer columns 0–7 land in A–H (or J–Q). It is also the base of
            // the right-block offset maxCols + 1.
            int maxCols = 8;
            // 53 rows for 52 windows: when a full block is flushed, rows 0–51 are filled and row
            // 52 is still null. That null row is where the empty-row scan stops, at index 52.
            object[,] sheetData = new object[pageSize + 1, maxCols];

            // count how many windows are attached to same room
            int roomWindowsCounter = 0;

            // we'll need to start datasetter row from row 2, which is 2
            int dataRowStart = rowStart;

            // Buffer row for the next window, and also the offset from rowStart whenever a formula
            // names a report row; it goes back to 0 at each flush.
            int windowCounter = 0;

            // Only used to compare a window's room with the room of the window directly before it
            // in the list.
            Room prevRoom = null;
            Room currRoom = wins[0].Room;

            // Counts the leading run of windows that share the first window's room, so the first
            // room's SUM range is known before any row is written. Example: rooms R1, R1, R1, R2
            // give a count of 3.
            for (int roomCount = 0; roomCount < wins.Count; roomCount++)
            {
                if (!currRoom.IsUniqueIdSameAs(wins[roomCount].Room.UniqueId))
                {
                    break;
                }
                ++roomWindowsCounter;
            }

            // Walks the windows in list order. Each pass may first flush a full buffer and then
            // writes the current window into the buffer row given by windowCounter.
            for (int roomCounter = 0; roomCounter < wins.Count; roomCounter++)
            {
                currRoom = wins[roomCounter].Room;
                // A window without a room writes nothing, but windowCounter still advances at the
                // end of the pass, so its buffer row stays empty.
                if (currRoom != null)
                {
                    if (roomCounter > 0)
                    {
                        {
                            // The previous room is taken from the list neighbour, not from the
                            // last value of currRoom, so the comparison is always between adjacent
                            // windows.
                            prevRoom = wins[roomCounter - 1].Room;
                        }
                        if (currRoom != null && prevRoom != null)
                        {
                            // A room change moves the calculations-sheet start row past the
                            // previous room's windows and recounts for the new room. This is why
                            // rooms must be contiguous: a room that reappears later would be
                            // counted as a new run.
                            if (currRoom.IsUniqueIdNotSameAs(prevRoom.UniqueId))
                            {
                                // Example: dataRowStart 2 and a first room of 3 windows gives 5,
                                // the calculations row of the new room's first window.
                                dataRowStart += roomWindowsCounter;
                                roomWindowsCounter = 0;
                                // Counts forward from the current window until the room changes;
                                // the reset to 0 just above keeps this count from adding onto the
                                // previous room's total.
                                for (int roomIdx = roomCounter; roomIdx < wins.Count; roomIdx++)
                                {
                                    if (!currRoom.IsUniqueIdSameAs(wins[roomIdx].Room.UniqueId))
                                    {
                                        break;
                                    }
                                    roomWindowsCounter++;
                                }
                            }
                        }
                    }

                    // Fires when 52 windows sit in the buffer and another window with a room
                    // arrives. The != 0 test stops a flush on the very first window. The flush
                    // runs before the current window is written, so that window becomes row 0 of
                    // the next block.
                    if (windowCounter % pageSize == 0 && windowCounter != 0)
                    {
                        //create pages
                        windowCounter = 0;
                        //close old pages
                        //turn on borders fo rooms
                        //adjust grouping for new page
                        int i, j;
                        // The scan leaves i at the index of the first buffer row that has two null
                        // cells side by side, which for a written row means the first unused row.
                        // A full block gives 52. i then sets where the merges end and where the
                        // blank tail starts.
                        bool isBreak = false;
                        for (i = 0; i < sheetData.GetLength(0); i++)
                        {
                            for (j = 0; j < sheetData.GetLength(1); j++)
                            {
                                if (sheetData[i, j] == null)
                                {
                                    // The bottom-right cell has no right-hand neighbour, so it is
                                    // tested on its own and ends the inner loop.
                                    if (i == sheetData.GetLength(0) - 1 && j == sheetData.GetLength(1) - 1)
                                    {
                                        if (sheetData[i, j] == null)
                                        {
                                            isBreak = true;
                                        }
                                        break;
                                    }
                                    else if (sheetData[i, j + 1] == null)
                                    {
                                        isBreak = true;
                                        break;
                                    }
                                }
                            }
                            // Once a row is found the outer loop stops as well, so i keeps that
                            // row index rather than running on to the buffer length.
                            if (isBreak)
                            {
                                break;
                            }
                        }

                        // Writes the whole buffer with its top-left cell at the block's first data
                        // row, at column offset letterCounterSetTo.
                        excelGenerator.CreateRows(
                            sheetData,
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart)
                        );

                        // grouping
                        groupingColumns.Clear();

                        // Even page numbers are left blocks in A–H; odd page numbers are the right
                        // blocks in J–Q of the same band.
                        if (pageCounter % 2 == 0)
                        {
                            // Columns are handled from right to left. H, G and F use B, C and D as
                            // grouping columns, then D uses B and C, C uses B, and B is merged on
                            // its own. Each column is therefore worked against the columns to its
                            // left among B–D.
                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            // The end row rowEnd - (pageSize - i) - 1 reduces to rowStart + i - 1,
                            // the last filled row. Example: rowStart 2 and i 52 give 54 - 0 - 1 =
                            // 53.
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "H" + rowStart,
                                "H" + (rowEnd - (pageSize - i) - 1),
                                "H",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "G" + rowStart,
                                "G" + (rowEnd - (pageSize - i) - 1),
                                "H",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "F" + rowStart,
                                "F" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "D" + rowStart,
                                "D" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "C" + rowStart,
                                "C" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            // B has no column to its left in the hierarchy, so it goes through the
                            // plain merge-and-group call.
                            excelGenerator.MergeAndGroupCells(
                                "B" + rowStart,
                                "B" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            // Rows after the last filled row up to rowEnd - 1 are merged across
                            // the block into one blank area. A full block (i = 52) has no such
                            // rows and skips this. Example: rowStart 2 and i 10 merge A12:H53.
                            if (pageSize - i > 0)
                            {
                                excelGenerator.Merge(
                                    "A" + (rowEnd - (pageSize - i)),
                                    "H" + (rowEnd - 1)
                                );
                            }

                            // Medium line along the bottom edge of the block's first data row,
                            // across all eight columns.
                            excelGenerator.DrawBorderLine("A" + rowStart, "H" + rowStart,
                            BorderStyles.Medium,
                            left: false, top: false, right: false, bottom: true);

                            // draw thick border from begginning of top, til the end of data
                            excelGenerator.DrawBorderLine("A" + (rowStart - 1), "H" + (pageSize + rowStart - 1),
                                BorderStyles.Thick,
                                "FF000000");
                        }
                        else
                        {
                            // Same steps as the left branch with every column shifted nine
                            // letters: A becomes J, B–D become K–M, and F–H become O–Q.
                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "Q" + rowStart,
                                "Q" + (rowEnd - (pageSize - i) - 1),
                                "Q",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "P" + rowStart,
                                "P" + (rowEnd - (pageSize - i) - 1),
                                "Q",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "O" + rowStart,
                                "O" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "M" + rowStart,
                                "M" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "L" + rowStart,
                                "L" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            excelGenerator.MergeAndGroupCells(
                                "K" + rowStart,
                                "K" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            // Same blank-tail merge for the right block, from J to Q.
                            if (pageSize - i > 0)
                            {
                                excelGenerator.Merge(
                                    "J" + (rowEnd - (pageSize - i)),
                                    "Q" + (rowEnd - 1)
                                );
                            }

                            excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                            BorderStyles.Medium,
                            left: false, top: false, right: false, bottom: true);

                            // draw thick border from begginning of top, til the end of data
                            excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                                BorderStyles.Thick,
                                "FF000000");
                        }

                        //  set counter to next page
                        pageCounter++;
                        // The band count grows only when the block that just closed was a right
                        // block, which is when pageCounter becomes even.
                        pagesPrinted = pageCounter % 2 == 0 && pageCounter != 0 ? pagesPrinted + 1 : pagesPrinted;
                        // Trace: after page 0 closes, pageCounter 1 keeps rowStart 2 for the right
                        // block. After page 1, pageCounter 2 gives pagesPrinted 1 and rowStart 53
                        // × 1 + 2 = 55. After page 3, rowStart becomes 53 × 2 + 2 = 108.
                        rowStart = pageCounter % 2 == 0 ? (pageSize + extraRowNeededEvery) * pagesPrinted + 2 : rowStart;
                        // Left blocks go back to offset 0 and right blocks use offset 9, so a new
                        // band always starts on the left.
                        letterCounterSetTo = pageCounter % 2 == 0 ? 0 : maxCols + 1;
                        // Next, the header row A1:H1 is copied to the row above rowStart at the
                        // new block's column offset: row 1 for the first right block, row 54 for
                        // the second band.
                        rowEnd = rowStart + pageSize;
                        // set new header for this page
                        excelGenerator.CopyRangeFromTo(
                            "A1",
                            "H1",
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart - 1)
                        );

                        // A break is added only when a new band begins, above its header row (54,
                        // 107, …), so both blocks of a band print on one page.
                        if (pageCounter % 2 == 0 && pageCounter != 0)
                        {
                            excelGenerator.SetPageBreak(rowStart - 1);
                        }
                        // The new block's header row gets a height of 31, set through a cell
                        // address at the block's column offset.
                        excelGenerator.SetRowHeight(
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart - 1),
                            31);
                        // set for new page

                        sheetData = new object[pageSize + 1, maxCols];
                    }

                    // set extra + default values

                    // building name
                    // floor name
                    sheetData[windowCounter, 0] = "-";
                    // Buffer columns 0–4 hold, in order, the dash, building, floor, room and
                    // window name, landing in A–E or J–N.
                    sheetData[windowCounter, 1] = wins[roomCounter].BuildingName;
                    sheetData[windowCounter, 2] = wins[roomCounter].FloorName;
                    // The room text is RoomType and Name joined by a slash.
                    sheetData[windowCounter, 3] = wins[roomCounter].Room == null ?
                        "NoRoomAttached" : string.Format("{0}/{1}", wins[roomCounter].Room.RoomType, wins[roomCounter].Room.Name);
                    sheetData[windowCounter, 4] = wins[roomCounter].Name;

                    // Every window of one room gets the same SUM over that room's W cells.
                    // Example: dataRowStart 5 and a room of 3 windows give =SUM('ADF Proposed
                    // Calculations'!W5:W7).
                    sheetData[windowCounter, 5] = string.Format("=SUM('ADF Proposed Calculations'!W{0}:W{1})", dataRowStart, dataRowStart + roomWindowsCounter - 1);

                    // The room's first calculations row supplies the X value, so with dataRowStart
                    // 5 every window of that room points at X5.
                    sheetData[windowCounter, 6] = string.Format("='ADF Proposed Calculations'!X{0}", dataRowStart);

                    // Compares the sum with the X value on the same report row: F and G in a left
                    // block, O and P (nine columns further right) in a right block. Example:
                    // rowStart 2 and windowCounter 3 give =IF(F5>=G5,"Pass","Fail").
                    sheetData[windowCounter, 7] = pageCounter % 2 == 0 ?
                        string.Format("=IF(F{0}>=G{0},\"Pass\",\"Fail\")", rowStart + windowCounter) :
                        string.Format("=IF(O{0}>=P{0},\"Pass\",\"Fail\")", rowStart + windowCounter);

                    // Each window's report row gets a hairline along its top edge, across the
                    // eight columns of its block.
                    if (pageCounter % 2 == 0)
                    {
                        excelGenerator.DrawBorderLine("A" + (rowStart + windowCounter), "H" + (rowStart + windowCounter),
                        BorderStyles.Hairline,
                        left: false, top: true, right: false, bottom: false);
                    }
                    else
                    {
                        excelGenerator.DrawBorderLine("J" + (rowStart + windowCounter), "Q" + (rowStart + windowCounter),
                        BorderStyles.Hairline,
                        left: false, top: true, right: false, bottom: false);
                    }
                }

                // Advances for every window, with or without a room, so the flush condition counts
                // buffer rows used, including empty ones.
                windowCounter++;
            }

            // create last page
            excelGenerator.CreateRows(
                sheetData,
                string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart)
            );

            //close rooms
            //turn on borders fo rooms
            //adjust grouping for new page
            bool isLastBreak = false;
            // After the loop, the last block is still in the buffer. It is written just above and
            // then scanned the same way as a flushed block, so lastI ends at its first empty row.
            // Example: 60 windows leave 8 rows in the right block, so lastI is 8.
            int lastI, lastJ;
            for (lastI = 0; lastI < sheetData.GetLength(0); lastI++)
            {
                for (lastJ = 0; lastJ < sheetData.GetLength(1); lastJ++)
                {
                    if (sheetData[lastI, lastJ] == null)
                    {
                        if (lastI == sheetData.GetLength(0) - 1 && lastJ == sheetData.GetLength(1) - 1)
                        {
                            if (sheetData[lastI, lastJ] == null)
                            {
                                isLastBreak = true;
                            }
                            break;
                        }
                        else if (sheetData[lastI, lastJ + 1] == null)
                        {
                            isLastBreak = true;
                            break;
                        }
                    }
                }
                if (isLastBreak)
                {
                    break;
                }
            }

            // The final page gets the same merges as a flushed page, its trailing empty rows
            // included, and a hairline closes the table at the last data row.
            groupingColumns.Clear();
            // pageCounter still tells which side the last block is on: even means the left block
            // of the final band.
            if (pageCounter % 2 == 0)
            {
                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                // Same end-row formula as a flushed block. Example: rowStart 2 and lastI 8 end the
                // merges at row 9.
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "H" + rowStart,
                    "H" + (rowEnd - (pageSize - lastI) - 1),
                    "H",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "G" + rowStart,
                    "G" + (rowEnd - (pageSize - lastI) - 1),
                    "H",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "F" + rowStart,
                    "F" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "D" + rowStart,
                    "D" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                groupingColumns.Clear();
                groupingColumns.Add("B");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "C" + rowStart,
                    "C" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                excelGenerator.MergeAndGroupCells(
                    "B" + rowStart,
                    "B" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                // The blank tail is merged as on a flushed block. Example: rowStart 2 and lastI 8
                // merge A10:H53, so the final band keeps its full 52-row height.
                if (pageSize - lastI > 0)
                {
                    excelGenerator.Merge(
                        "A" + (rowEnd - (pageSize - lastI)),
                        "H" + (rowEnd - 1)
                    );
                }

                excelGenerator.DrawBorderLine("A" + rowStart, "H" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);

                // Starts at B, not A, on row rowStart + lastI - 1. Example: rowStart 2 and lastI 8
                // draw it on row 9.
                excelGenerator.DrawBorderLine("B" + (rowEnd - (pageSize - lastI) - 1), "H" + (rowEnd - (pageSize - lastI) - 1),
                BorderStyles.Hairline,
                left: false, top: true, right: false, bottom: false);

                // draw thick border from begginning of top, til the end of data
                excelGenerator.DrawBorderLine("A" + (rowStart - 1), "H" + (pageSize + rowStart - 1),
                    BorderStyles.Thick,
                    "FF000000");
            }
            else
            {
                // Right-side version of the final-block merges, with the same nine-column shift
                // (K–M as grouping columns, O–Q merged).
                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "Q" + rowStart,
                    "Q" + (rowEnd - (pageSize - lastI) - 1),
                    "Q",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "P" + rowStart,
                    "P" + (rowEnd - (pageSize - lastI) - 1),
                    "Q",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "O" + rowStart,
                    "O" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "M" + rowStart,
                    "M" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                groupingColumns.Clear();
                groupingColumns.Add("K");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "L" + rowStart,
                    "L" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                excelGenerator.MergeAndGroupCells(
                    "K" + rowStart,
                    "K" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                if (pageSize - lastI > 0)
                {
                    excelGenerator.Merge(
                        "J" + (rowEnd - (pageSize - lastI)),
                        "Q" + (rowEnd - 1)
                    );
                }

                excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);

                // The right block's closing hairline likewise skips the first column, running from
                // K to Q on the last data row.
                excelGenerator.DrawBorderLine("K" + (rowEnd - (pageSize - lastI) - 1), "Q" + (rowEnd - (pageSize - lastI) - 1),
                BorderStyles.Hairline,
                left: false, top: true, right: false, bottom: false);

                // draw thick border from begginning of top, til the end of data
                excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                    BorderStyles.Thick,
                    "FF000000");
            }

            // cope last header for this page
            excelGenerator.CopyRangeFromTo(
                "A1",
                "H1",
                string.Format("{0}{1}", GetLetterFor(maxCols + 1), rowStart - 1)
            );

            // spacing will always be needed for second page because its second column to render data
            excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                BorderStyles.Thick,
                "FF000000");

            // Drawn whichever side the last block is on. A final band that ends on a left block
            // therefore still shows a headed, framed right block with no data.
            excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);

            // The header row of the current block (rowStart - 1) gets height 31, addressed at the
            // current column offset.
            excelGenerator.SetRowHeight(
                string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart - 1),
                31);

            // Break after the last band. rowEnd is one past that band's last data row, e.g. 54
            // when everything fits in the first band.
            excelGenerator.SetPageBreak(rowEnd);

            // The print area runs from A1 through column Q to the last data row of the final band,
            // e.g. $A$1:$Q$53 for a single band, so both blocks are covered.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$Q${0}", rowEnd - 1));

            //set tags
            Dictionary<string, string> tags = new Dictionary<string, string>();

            //set tags
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                // Each project tag key is wrapped in angle brackets, so key Project becomes
                // "<Project>". Two tags with the same key make Dictionary.Add throw
                // ArgumentException.
                foreach (TagKeyValue<string, string> keyValuePair in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string tagKey = keyValuePair.Key;
                    string tagValue = keyValuePair.Value;

                    tags.Add($"<{tagKey}>", tagValue);
                }
                // The generator is called only when at least one tag was collected; a null tag
                // list skips the whole step.
                if (tags.Count > 0)
                {
                    excelGenerator.SetProjectInformationTags(tags);
                }
            }
        }

        /// <summary>
        /// Same layout and flow as CreateADFProposed, but every formula points at 'ADF Existing
        /// Calculations'. It has the same preconditions: wins is not empty, and each room's windows
        /// are adjacent and in that sheet's row order from row 2.
        /// </summary>
        private void CreateADFExisting(List<Window> wins)
        {
            /// workout number of rows required to render all rooms present in 
            /// windows list
            /// 
            /// each page will render upto 52 rows
            /// 
            /// so basically, total windows present is studied, measured with 52 page row size and 
            /// new excel pages will be started for each 52 rows
            /// 
            /// if room is missing, put string "NoRoomAttached"
            /// 
            /// each page will have one header
            /// 
            /// 
            /// inputs
            /// ------
            /// (1)# of windows, window list is supplied in parameter, so this can be loaded from that list
            /// (2)# of rooms, rooms will be loaded from window list
            int pageCounter = 0;
            List<string> groupingColumns = new List<string>();

            int extraRowNeededEvery = 1;
            // row 52 is end, but since we need an extra row as header,
            // count must be exceeded by one, so 52 + 1
            int pageSize = 52;
            int letterCounterSetTo = 0;
            int pagesPrinted = 0;
            int rowStart = 2;
            int rowEnd = pageSize + rowStart;
            int maxCols = 8;
            // 53 rows for 52 windows: the row left null in a full block is where the empty-row
            // scan stops.
            object[,] sheetData = new object[pageSize + 1, maxCols];

            // count how many windows are attached to same room
            int roomWindowsCounter = 0;

            // we'll need to start datasetter row from row 2, which is 2
            int dataRowStart = rowStart;

            int windowCounter = 0;

            Room prevRoom = null;
            Room currRoom = wins[0].Room;

            // Counts the first room's leading run so its SUM range is ready before the first row
            // is written. Example: R1, R1, R2 give 2.
            for (int roomCount = 0; roomCount < wins.Count; roomCount++)
            {
                if (!currRoom.IsUniqueIdSameAs(wins[roomCount].Room.UniqueId))
                {
                    break;
                }
                ++roomWindowsCounter;
            }

            // Walks windows in order, flushing a full buffer before writing the current window
            // into it.
            for (int roomCounter = 0; roomCounter < wins.Count; roomCounter++)
            {
                currRoom = wins[roomCounter].Room;
                // A window without a room leaves its buffer row empty, though windowCounter still
                // advances below.
                if (currRoom != null)
                {
                    if (roomCounter > 0)
                    {
                        {
                            prevRoom = wins[roomCounter - 1].Room;
                        }
                        if (currRoom != null && prevRoom != null)
                        {
                            // A new room starts: the calculations start row jumps past the
                            // previous room's windows, and the new room's run is recounted from
                            // here.
                            if (currRoom.IsUniqueIdNotSameAs(prevRoom.UniqueId))
                            {
                                // Example: dataRowStart 2 after a room of 4 windows becomes 6.
                                dataRowStart += roomWindowsCounter;
                                roomWindowsCounter = 0;
                                for (int roomIdx = roomCounter; roomIdx < wins.Count; roomIdx++)
                                {
                                    if (!currRoom.IsUniqueIdSameAs(wins[roomIdx].Room.UniqueId))
                                    {
                                        break;
                                    }
                                    roomWindowsCounter++;
                                }
                            }
                        }
                    }

                    // Fires when 52 windows are buffered and another window with a room arrives.
                    // The current window then starts the next block at row 0.
                    if (windowCounter % pageSize == 0 && windowCounter != 0)
                    {
                        //create pages
                        windowCounter = 0;
                        //close old pages
                        //turn on borders fo rooms
                        //adjust grouping for new page
                        excelGenerator.CreateRows(
                            sheetData,
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart)
                        );
                        // Here the buffer is written before the scan; the scan only reads the
                        // buffer, so the order does not change i.
                        int i, j;
                        bool isBreak = false;
                        // i ends at the first row holding two adjacent nulls, the first unused
                        // row, which is 52 for a full block.
                        for (i = 0; i < sheetData.GetLength(0); i++)
                        {
                            for (j = 0; j < sheetData.GetLength(1); j++)
                            {
                                if (sheetData[i, j] == null)
                                {
                                    if (i == sheetData.GetLength(0) - 1 && j == sheetData.GetLength(1) - 1)
                                    {
                                        if (sheetData[i, j] == null)
                                        {
                                            isBreak = true;
                                        }
                                        break;
                                    }
                                    else if (sheetData[i, j + 1] == null)
                                    {
                                        isBreak = true;
                                        break;
                                    }
                                }
                            }
                            if (isBreak)
                            {
                                break;
                            }
                        }
                        groupingColumns.Clear();
                        // Even pages fill the left block (A–H), odd pages the right block (J–Q) of
                        // the same band.
                        if (pageCounter % 2 == 0)
                        {
                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            // The merge end row is rowEnd - (pageSize - i) - 1 = rowStart + i - 1.
                            // Example: rowStart 55 and i 52 give 106.
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "H" + rowStart,
                                "H" + (rowEnd - (pageSize - i) - 1),
                                "H",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "G" + rowStart,
                                "G" + (rowEnd - (pageSize - i) - 1),
                                "H",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            groupingColumns.Add("D");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "F" + rowStart,
                                "F" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            groupingColumns.Add("C");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "D" + rowStart,
                                "D" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            groupingColumns.Clear();
                            groupingColumns.Add("B");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "C" + rowStart,
                                "C" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            excelGenerator.MergeAndGroupCells(
                                "B" + rowStart,
                                "B" + (rowEnd - (pageSize - i) - 1),
                                "H");

                            // Merges any unused rows of the block into one blank area; skipped
                            // when i is 52.
                            if (pageSize - i > 0)
                            {
                                excelGenerator.Merge(
                                    "A" + (rowEnd - (pageSize - i)),
                                    "H" + (rowEnd - 1)
                                );
                            }

                            excelGenerator.DrawBorderLine("A" + rowStart, "H" + rowStart,
                            BorderStyles.Medium,
                            left: false, top: false, right: false, bottom: true);

                            // draw thick border from begginning of top, til the end of data
                            excelGenerator.DrawBorderLine("A" + (rowStart - 1), "H" + (pageSize + rowStart - 1),
                                BorderStyles.Thick,
                                "FF000000");
                        }
                        else
                        {
                            // Right-block mirror of the calls above, shifted nine columns (K–M
                            // group, O–Q merged, J–Q framed).
                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "Q" + rowStart,
                                "Q" + (rowEnd - (pageSize - i) - 1),
                                "Q",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "P" + rowStart,
                                "P" + (rowEnd - (pageSize - i) - 1),
                                "Q",
                                false);

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            groupingColumns.Add("M");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "O" + rowStart,
                                "O" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            groupingColumns.Add("L");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "M" + rowStart,
                                "M" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            groupingColumns.Clear();
                            groupingColumns.Add("K");
                            excelGenerator.MergeAndGroupCellsBasedOn(
                                groupingColumns, "L" + rowStart,
                                "L" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            excelGenerator.MergeAndGroupCells(
                                "K" + rowStart,
                                "K" + (rowEnd - (pageSize - i) - 1),
                                "Q");

                            if (pageSize - i > 0)
                            {
                                excelGenerator.Merge(
                                    "J" + (rowEnd - (pageSize - i)),
                                    "Q" + (rowEnd - 1)
                                );
                            }

                            excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                            BorderStyles.Medium,
                            left: false, top: false, right: false, bottom: true);

                            // draw thick border from begginning of top, til the end of data
                            excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                                BorderStyles.Thick,
                                "FF000000");
                        }

                        //  set counter to next page
                        pageCounter++;
                        // Only a closed right block completes a band.
                        pagesPrinted = pageCounter % 2 == 0 && pageCounter != 0 ? pagesPrinted + 1 : pagesPrinted;
                        // With 53 rows per band, the third band starts at 53 × 2 + 2 = 108, with
                        // its header on row 107.
                        rowStart = pageCounter % 2 == 0 ? (pageSize + extraRowNeededEvery) * pagesPrinted + 2 : rowStart;
                        letterCounterSetTo = pageCounter % 2 == 0 ? 0 : maxCols + 1;
                        // rowEnd stays one past the new block's last data row, so rowEnd - 1 is
                        // the last row of its frame.
                        rowEnd = rowStart + pageSize;
                        // set new header for this page
                        excelGenerator.CopyRangeFromTo(
                            "A1",
                            "H1",
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart - 1)
                        );

                        // Page breaks go above each new band's header row, never between the left
                        // and right blocks of one band.
                        if (pageCounter % 2 == 0 && pageCounter != 0)
                        {
                            excelGenerator.SetPageBreak(rowStart - 1);
                        }
                        // The new block's header row gets height 31, addressed at its column
                        // offset.
                        excelGenerator.SetRowHeight(
                            string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart - 1),
                            31);
                        // set for new page

                        sheetData = new object[pageSize + 1, maxCols];
                    }

                    // set extra + default values

                    // building name
                    // floor name
                    sheetData[windowCounter, 0] = "-";
                    sheetData[windowCounter, 1] = wins[roomCounter].BuildingName;
                    sheetData[windowCounter, 2] = wins[roomCounter].FloorName;
                    sheetData[windowCounter, 3] = wins[roomCounter].Room == null ?
                        "NoRoomAttached" : string.Format("{0}/{1}", wins[roomCounter].Room.RoomType, wins[roomCounter].Room.Name);
                    sheetData[windowCounter, 4] = wins[roomCounter].Name;

                    // All windows of one room share the SUM over the room's W rows. Example:
                    // dataRowStart 6 and 2 windows give W6:W7.
                    sheetData[windowCounter, 5] = string.Format("=SUM('ADF Existing Calculations'!W{0}:W{1})", dataRowStart, dataRowStart + roomWindowsCounter - 1);

                    // Every window of the room points at the X cell of the room's first
                    // calculations row.
                    sheetData[windowCounter, 6] = string.Format("='ADF Existing Calculations'!X{0}", dataRowStart);

                    // The test compares columns F and G, or O and P in a right block, on the
                    // window's own report row, rowStart + windowCounter.
                    sheetData[windowCounter, 7] = pageCounter % 2 == 0 ?
                        string.Format("=IF(F{0}>=G{0},\"Pass\",\"Fail\")", rowStart + windowCounter) :
                        string.Format("=IF(O{0}>=P{0},\"Pass\",\"Fail\")", rowStart + windowCounter);

                    if (pageCounter % 2 == 0)
                    {
                        excelGenerator.DrawBorderLine("A" + (rowStart + windowCounter), "H" + (rowStart + windowCounter),
                        BorderStyles.Hairline,
                        left: false, top: true, right: false, bottom: false);
                    }
                    else
                    {
                        excelGenerator.DrawBorderLine("J" + (rowStart + windowCounter), "Q" + (rowStart + windowCounter),
                        BorderStyles.Hairline,
                        left: false, top: true, right: false, bottom: false);
                    }
                }

                // Counts every window, with or without a room, toward the 52-row block limit.
                windowCounter++;
            }

            // create last page
            excelGenerator.CreateRows(
                sheetData,
                string.Format("{0}{1}", GetLetterFor(letterCounterSetTo), rowStart)
            );
            //close rooms
            //turn on borders fo rooms
            //adjust grouping for new page
            bool isLastBreak = false;
            int lastI, lastJ;
            // Scans the last block for its first empty row, so the final merges stop at the last
            // filled row.
            for (lastI = 0; lastI < sheetData.GetLength(0); lastI++)
            {
                for (lastJ = 0; lastJ < sheetData.GetLength(1); lastJ++)
                {
                    if (sheetData[lastI, lastJ] == null)
                    {
                        if (lastI == sheetData.GetLength(0) - 1 && lastJ == sheetData.GetLength(1) - 1)
                        {
                            if (sheetData[lastI, lastJ] == null)
                            {
                                isLastBreak = true;
                            }
                            break;
                        }
                        else if (sheetData[lastI, lastJ + 1] == null)
                        {
                            isLastBreak = true;
                            break;
                        }
                    }
                }
                if (isLastBreak)
                {
                    break;
                }
            }

            groupingColumns.Clear();
            // An even pageCounter means the last block is on the left, an odd one on the right.
            if (pageCounter % 2 == 0)
            {
                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "H" + rowStart,
                    "H" + (rowEnd - (pageSize - lastI) - 1),
                    "H",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "G" + rowStart,
                    "G" + (rowEnd - (pageSize - lastI) - 1),
                    "H",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                groupingColumns.Add("D");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "F" + rowStart,
                    "F" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                groupingColumns.Clear();
                groupingColumns.Add("B");
                groupingColumns.Add("C");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "D" + rowStart,
                    "D" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                groupingColumns.Clear();
                groupingColumns.Add("B");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "C" + rowStart,
                    "C" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                excelGenerator.MergeAndGroupCells(
                    "B" + rowStart,
                    "B" + (rowEnd - (pageSize - lastI) - 1),
                    "H");

                // Merges the final block's unused rows into one blank area; skipped when lastI is
                // 52.
                if (pageSize - lastI > 0)
                {
                    excelGenerator.Merge(
                        "A" + (rowEnd - (pageSize - lastI)),
                        "H" + (rowEnd - 1)
                    );
                }

                excelGenerator.DrawBorderLine("A" + rowStart, "H" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);

                // Closing hairline on the final block's last data row, from B to H. Example:
                // rowStart 2 and lastI 8 draw it on row 9.
                excelGenerator.DrawBorderLine("B" + (rowEnd - (pageSize - lastI) - 1), "H" + (rowEnd - (pageSize - lastI) - 1),
                BorderStyles.Hairline,
                left: false, top: true, right: false, bottom: false);

                // draw thick border from begginning of top, til the end of data
                excelGenerator.DrawBorderLine("A" + (rowStart - 1), "H" + (pageSize + rowStart - 1),
                    BorderStyles.Thick,
                    "FF000000");
            }
            else
            {
                // Right-side version of the final merges, shifted nine columns.
                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "Q" + rowStart,
                    "Q" + (rowEnd - (pageSize - lastI) - 1),
                    "Q",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "P" + rowStart,
                    "P" + (rowEnd - (pageSize - lastI) - 1),
                    "Q",
                    false);

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                groupingColumns.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "O" + rowStart,
                    "O" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                groupingColumns.Clear();
                groupingColumns.Add("K");
                groupingColumns.Add("L");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "M" + rowStart,
                    "M" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                groupingColumns.Clear();
                groupingColumns.Add("K");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    groupingColumns, "L" + rowStart,
                    "L" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                excelGenerator.MergeAndGroupCells(
                    "K" + rowStart,
                    "K" + (rowEnd - (pageSize - lastI) - 1),
                    "Q");

                if (pageSize - lastI > 0)
                {
                    excelGenerator.Merge(
                        "J" + (rowEnd - (pageSize - lastI)),
                        "Q" + (rowEnd - 1)
                    );
                }

                excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);

                // The right block's closing hairline spans K to Q on its last data row.
                excelGenerator.DrawBorderLine("K" + (rowEnd - (pageSize - lastI) - 1), "Q" + (rowEnd - (pageSize - lastI) - 1),
                BorderStyles.Hairline,
                left: false, top: true, right: false, bottom: false);

                // draw thick border from begginning of top, til the end of data
                excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                    BorderStyles.Thick,
                    "FF000000");
            }

            // cope last header for this page
            excelGenerator.CopyRangeFromTo(
                "A1",
                "H1",
                string.Format("{0}{1}", GetLetterFor(maxCols + 1), rowStart - 1)
            );

            // spacing will always be needed for second page because its second column to render data
            excelGenerator.DrawBorderLine("J" + (rowStart - 1), "Q" + (pageSize + rowStart - 1),
                BorderStyles.Thick,
                "FF000000");

            // Drawn whichever side the last block is on, so the final band's right block always
            // has a header and frame, even when empty.
            excelGenerator.DrawBorderLine("J" + rowStart, "Q" + rowStart,
                BorderStyles.Medium,
                left: false, top: false, right: false, bottom: true);
            // The row height here is set through the right-block column offset.
            excelGenerator.SetRowHeight(
                string.Format("{0}{1}", GetLetterFor(maxCols + 1), rowStart - 1),
                31);

            // Break placed after the last band, at one past its final data row.
            excelGenerator.SetPageBreak(rowEnd);

            // Prints from A1 across both blocks to the last data row of the final band.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$Q${0}", rowEnd - 1));

            //set tags
            Dictionary<string, string> tags = new Dictionary<string, string>();

            //set tags
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                // Tag keys are wrapped in angle brackets; a duplicate key makes Dictionary.Add
                // throw.
                foreach (TagKeyValue<string, string> keyValuePair in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string tagKey = keyValuePair.Key;
                    string tagValue = keyValuePair.Value;

                    tags.Add($"<{tagKey}>", tagValue);
                }
                // Tags go to the generator only when the project has at least one.
                if (tags.Count > 0)
                {
                    excelGenerator.SetProjectInformationTags(tags);
                }
            }

        }
    }
}
