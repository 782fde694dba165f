using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports
{
    // ReSharper disable once UnusedType.Global
    internal partial class BelrilinReport : ExcelBase
    {
        /// <summary>
        /// Reads SkyComponents[0] as the outside value and SkyComponents[1] as the inside value of
        /// every window. The layout counters below are shared by the loop and the closing block, so
        /// the closing formatting works on whichever table the loop left open.
        /// </summary>
        private void CreateVSC(List<Window> wins)
        {
            // Reused list of key columns passed to MergeAndGroupCellsBasedOn; it is cleared before
            // each use.
            List<string> mergeAndGroupList = new List<string>();
            // Counts completed left/right table pairs; it is only raised after a right table is
            // finished.
            int numberOfPads = 0;
            const int RECORDS_PER_TABLE = 52; // Rows per table
            // Added to RECORDS_PER_TABLE to get the height of one pair, 53 rows: the 52 body rows
            // plus the header row above them.
            const int P4P_INTERVAL = 1; // Keep this many rows between two consecutive blocks
            // Column offset passed to GetLetterFor for the current table's first column: 0 for the
            // left table, COLUMN_RIGHT_WIDTH + 1 = 10 for the right one.
            int rowAlphabet = 0;
            // Number of finished tables; an even count means the open table is on the left (A–I),
            // an odd count means the right (K–S), and formulas and borders pick their column
            // letters from this.
            int tableCounter = 0;
            int currentTableStartsRow = 2; // Table starts after 2 rows
            // For the first table this is 2 + 52 = 54, so its body rows are 2 to 53.
            int currentPointer = currentTableStartsRow + RECORDS_PER_TABLE; // Row after the table
            // Only used as COLUMN_RIGHT_WIDTH + 1, the offset of the right table, whose formatting
            // uses columns K–S.
            const int COLUMN_RIGHT_WIDTH = 9; // Columns per table
            object[,] outputObjectArray = new object[RECORDS_PER_TABLE + 1, 9];
            // Next free row in outputObjectArray; it is reset to 0 after each flush.
            int rowSequence = 0;

            // Only calc.Criterion.PassTarget and RatioTarget are used below, written as numbers
            // into the result formula.
            var calc = DrasaVan.BusinessLayer.Results.CalculationResults.GetInstance(Helper.CalculationType.VSC, Helper.Regulations.ENG, "meter");
            calc.RoundingPrecision = -1; // No rounding

            // One row per window. A table is flushed only when another record arrives after 52
            // rows, so exactly 52 windows leave their single full table for the flush after the
            // loop.
            for (int i = 0; i < wins.Count; i++)
            {
                // Header repeat every <n> records
                if (rowSequence % RECORDS_PER_TABLE == 0 && rowSequence != 0)
                {
                    // Reached when the buffer already holds 52 rows, i.e. for the 53rd, 105th, ...
                    // window.
                    rowSequence = 0;

                    // Writes the whole buffer with its top-left cell at the first body row of the
                    // open table, e.g. A2 for the first table.
                    excelGenerator.CreateRows(outputObjectArray, $"{GetLetterFor(rowAlphabet)}{currentTableStartsRow.ToString()}");

                    // Determining exact ending of table
                    int lFirstBreakRowY = 0;
                    // The scan stops at the first row with a null cell followed by another null
                    // cell, or a null in the very last cell; lFirstBreakRowY is then the number of
                    // rows in use. The buffer is full here, so the scan ends on the spare row and
                    // lFirstBreakRowY is 52.
                    bool lBreakOpen11 = false;
                    for (lFirstBreakRowY = 0; lFirstBreakRowY < outputObjectArray.GetLength(0); lFirstBreakRowY++)
                    {
                        for (int x = 0; x < outputObjectArray.GetLength(1); x++)
                        {
                            if (outputObjectArray[lFirstBreakRowY, x] == null)
                            {
                                if (lFirstBreakRowY == outputObjectArray.GetLength(0) - 1 && x == outputObjectArray.GetLength(1) - 1)
                                {
                                    // Last Row-Last Cell
                                    if (outputObjectArray[lFirstBreakRowY, x] != null)
                                    {
                                        //data in last cell
                                        continue;
                                    }
                                    lBreakOpen11 = true;
                                    break;
                                }
                                // A single null, such as one empty name cell, does not end the
                                // scan; two adjacent nulls do.
                                if (outputObjectArray[lFirstBreakRowY, x + 1] == null)
                                {
                                    lBreakOpen11 = true;
                                    break;
                                }
                            }
                        }
                        if (lBreakOpen11) break;
                    }

                    //EXCEL Formatting
                    mergeAndGroupList.Clear();
                    // Even count: format the left table in columns A–I.
                    if (tableCounter % 2 == 0)
                    {
                        //Left Table
                        //Merge Data Columns
                        mergeAndGroupList.Add("B");
                        mergeAndGroupList.Add("C");
                        // Column D is grouped with B and C as key columns, then C with B, then B
                        // alone. Each range ends at currentPointer - (52 - lFirstBreakRowY) - 1,
                        // the last used row; for a full first table that is 54 - 0 - 1 = 53.
                        excelGenerator.MergeAndGroupCellsBasedOn(
                                            mergeAndGroupList,
                                            $"D{currentTableStartsRow}",
                                            $"D{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                                            "I");
                        //Merge Project/Reference columns
                        mergeAndGroupList.Clear();
                        mergeAndGroupList.Add("B");
                        excelGenerator.MergeAndGroupCellsBasedOn(
                            mergeAndGroupList,
                            $"C{currentTableStartsRow}",
                            $"C{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            "I");
                        //Merge Project/Reference columns
                        excelGenerator.MergeAndGroupCells($"B{currentTableStartsRow}", $"B{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}", "I");
                        //Merge the unused rows till end of table
                        if (RECORDS_PER_TABLE - lFirstBreakRowY > 0)
                        {
                            // Only reached when fewer than 52 rows were used; a full table gives 0
                            // here and nothing is merged.
                            excelGenerator.Merge($"A{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY)}", $"I{currentPointer - 1}");
                        }

                        // Medium line under the first body row, A to I.
                        excelGenerator.DrawBorderLine(
                                    $"A{currentTableStartsRow}",
                                    $"I{currentTableStartsRow}",
                                    ReportGenerator.BorderStyles.Medium,
                                    left: false, top: false, right: false, bottom: true);
                        // Hairline left and right edges on each of columns E to H over the used
                        // rows.
                        excelGenerator.DrawBorderLine(
                                    $"E{currentTableStartsRow}",
                                    $"E{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                                    ReportGenerator.BorderStyles.Hairline,
                                    left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"F{currentTableStartsRow}",
                            $"F{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"G{currentTableStartsRow}",
                            $"G{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"H{currentTableStartsRow}",
                            $"H{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        // Thick outline from the header row down to the last possible body row, so
                        // the frame covers all 52 body rows even when some are unused.
                        excelGenerator.DrawBorderLine(
                            $"A{currentTableStartsRow - 1}",
                            $"I{RECORDS_PER_TABLE + currentTableStartsRow - 1}",
                            ReportGenerator.BorderStyles.Thick,
                            borderColor: "FF000000");
                    }
                    else
                    {
                        //Right Table
                        //Merge Data Columns
                        mergeAndGroupList.Add("L");
                        mergeAndGroupList.Add("M");
                        // Same steps as the left table, shifted ten columns: N keyed on L and M,
                        // then M on L, then L alone.
                        excelGenerator.MergeAndGroupCellsBasedOn(
                            mergeAndGroupList,
                            $"N{currentTableStartsRow}",
                            $"N{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            "S");
                        //Merge Project/Reference columns
                        mergeAndGroupList.Clear();
                        mergeAndGroupList.Add("L");
                        excelGenerator.MergeAndGroupCellsBasedOn(
                            mergeAndGroupList,
                            $"M{currentTableStartsRow}",
                            $"M{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            "S");
                        //Merge Project/Reference columns
                        excelGenerator.MergeAndGroupCells($"L{currentTableStartsRow}", $"L{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}", "S");
                        //Merge the unused rows till end of table
                        if (RECORDS_PER_TABLE - lFirstBreakRowY > 0)
                        {
                            // Merges the unused rows of the right table, K to S.
                            excelGenerator.Merge($"K{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY)}", $"S{currentPointer - 1}");
                        }

                        excelGenerator.DrawBorderLine(
                            $"K{currentTableStartsRow}",
                            $"S{currentTableStartsRow}",
                            ReportGenerator.BorderStyles.Medium,
                            left: false, top: false, right: false, bottom: true);
                        excelGenerator.DrawBorderLine(
                            $"O{currentTableStartsRow}",
                            $"O{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"P{currentTableStartsRow}",
                            $"P{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"Q{currentTableStartsRow}",
                            $"Q{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"R{currentTableStartsRow}",
                            $"R{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRowY) - 1}",
                            ReportGenerator.BorderStyles.Hairline,
                            left: true, top: false, right: true, bottom: false);
                        excelGenerator.DrawBorderLine(
                            $"K{currentTableStartsRow - 1}",
                            $"S{RECORDS_PER_TABLE + currentTableStartsRow - 1}",
                            ReportGenerator.BorderStyles.Thick,
                            borderColor: "FF000000");
                    }
                    // Flipping the parity sends the next rows to the other side. After a right
                    // table numberOfPads rises and the start row moves down by 53 rows per pad:
                    // after the second table it becomes 53 × 1 + 2 = 55, with the header in row
                    // 54. After a left table the start row is kept, so the right table shares its
                    // rows.
                    tableCounter++;
                    numberOfPads = tableCounter % 2 == 0 && tableCounter != 0 ? numberOfPads + 1 : numberOfPads;
                    currentTableStartsRow = tableCounter % 2 == 0 ? ((RECORDS_PER_TABLE + P4P_INTERVAL) * numberOfPads) + 2 : currentTableStartsRow;

                    //Re-align missing header spaces
                    rowAlphabet = tableCounter % 2 == 0 ? 0 : (COLUMN_RIGHT_WIDTH + 1);

                    // E.g. 55 + 52 = 107 for the third table.
                    currentPointer = currentTableStartsRow + RECORDS_PER_TABLE;

                    // Copies the header A1:I1 into the row above the new table, starting at the
                    // column given by rowAlphabet.
                    excelGenerator.CopyRangeFromTo("A1", "I1", $"{GetLetterFor(rowAlphabet)}{currentTableStartsRow - 1}");

                    if (tableCounter % 2 == 0 && tableCounter != 0) //Add page break
                    {
                        // Each new pair starts on a new printed page, breaking at its header row.
                        excelGenerator.SetPageBreak(currentTableStartsRow - 1);
                    }

                    excelGenerator.SetRowHeight($"{GetLetterFor(rowAlphabet)}{currentTableStartsRow - 1}", 31);
                    // A fresh buffer, so the next scan sees only the next table's rows.
                    outputObjectArray = new object[RECORDS_PER_TABLE + 1, 9];
                }

                //Row Count
                outputObjectArray[rowSequence, 0] = "-";
                //Project
                outputObjectArray[rowSequence, 1] = wins[i].BuildingName;
                //Reference
                outputObjectArray[rowSequence, 2] = wins[i].FloorName;
                //Room
                outputObjectArray[rowSequence, 3] = wins[i].Room == null ? "NoRoomAttached" : $"{wins[i].Room.RoomType}/{wins[i].Room.Name}";
                //Window
                outputObjectArray[rowSequence, 4] = wins[i].Name;
                // The sheet row of this record is currentTableStartsRow + rowSequence. Only
                // indexes 0 and 1 are read, and a negative value in either is written as the text
                // N/A instead of the number.
                double val1 = wins[i].SkyComponents[0];
                double val2 = wins[i].SkyComponents[1];

                //Outside sky component
                if (val1 < 0)
                {
                    outputObjectArray[rowSequence, 5] = "N/A";
                }
                else
                {
                    outputObjectArray[rowSequence, 5] = val1;
                }

                // Inside SC 
                if (val2 < 0)
                {
                    outputObjectArray[rowSequence, 6] = "N/A";
                }
                else
                {
                    // This value lands in G (left) or Q (right). The ratio formula that follows,
                    // =-(1-(G/F)), equals inside/outside - 1, so outside 0.4 and inside 0.3 give
                    // -0.25.
                    outputObjectArray[rowSequence, 6] = val2;
                }

                //Ratio
                outputObjectArray[rowSequence, 7] = tableCounter % 2 == 0 ? $"=-(1-(G{currentTableStartsRow + rowSequence}/F{currentTableStartsRow + rowSequence}))" : $"=-(1-(Q{currentTableStartsRow + rowSequence}/P{currentTableStartsRow + rowSequence}))";

                //Result
                outputObjectArray[rowSequence, 8] = tableCounter % 2 == 0 ? FormattableString.Invariant($"=IF(OR(G{currentTableStartsRow + rowSequence}>={calc.Criterion.PassTarget},G{currentTableStartsRow + rowSequence}>=F{currentTableStartsRow + rowSequence}*{calc.Criterion.RatioTarget}),\"Pass\",\"Fail\")") : FormattableString.Invariant($"=IF(OR(Q{currentTableStartsRow + rowSequence}>={calc.Criterion.PassTarget},Q{currentTableStartsRow + rowSequence}>=P{currentTableStartsRow + rowSequence}*{calc.Criterion.RatioTarget}),\"Pass\",\"Fail\")");

                //Add Falls Breaks Style

                if (tableCounter % 2 == 0)
                {
                    // The result formula above gives Pass when the inside value reaches PassTarget
                    // or reaches outside × RatioTarget. FormattableString.Invariant writes both
                    // targets the same way whatever the current culture's decimal separator. Each
                    // row also gets a hairline top border across A to I.
                    excelGenerator.DrawBorderLine($"A{currentTableStartsRow + rowSequence}", $"I{currentTableStartsRow + rowSequence}", ReportGenerator.BorderStyles.Hairline, false, true, false, false);
                }
                else
                {
                    // Same hairline top border across the right table's columns.
                    excelGenerator.DrawBorderLine($"k{currentTableStartsRow + rowSequence}", $"S{currentTableStartsRow + rowSequence}", ReportGenerator.BorderStyles.Hairline, false, true, false, false);
                }

                rowSequence++;
            }

            // Writes the last, usually partial, buffer. This also runs when wins is empty, and the
            // buffer is then all null.
            excelGenerator.CreateRows(outputObjectArray, $"{GetLetterFor(rowAlphabet)}{currentTableStartsRow}");

            // Same scan as in the loop: 10 filled rows give lFirstBreakRow = 10, and an empty
            // buffer stops it at 0.
            bool lBreakOpen = false;
            int lFirstBreakRow;
            for (lFirstBreakRow = 0; lFirstBreakRow < outputObjectArray.GetLength(0); lFirstBreakRow++)
            {
                for (int x = 0; x < outputObjectArray.GetLength(1); x++)
                {
                    if (outputObjectArray[lFirstBreakRow, x] == null)
                    {
                        if (lFirstBreakRow == outputObjectArray.GetLength(0) - 1 && x == outputObjectArray.GetLength(1) - 1)
                        {
                            // Last Row-Last Cell
                            if (outputObjectArray[lFirstBreakRow, x] != null)
                            {
                                //data in last cell
                                continue;
                            }
                            lBreakOpen = true;
                            break;
                        }
                        if (outputObjectArray[lFirstBreakRow, x + 1] == null)
                        {
                            lBreakOpen = true;
                            break;
                        }
                    }
                }
                if (lBreakOpen) break;
            }

            //EXCEL Formatting
            mergeAndGroupList.Clear();
            // The parity of the open table decides which side is formatted.
            if (tableCounter % 2 == 0)
            {
                //Left Table
                //Merge Data Columns
                mergeAndGroupList.Add("B");
                mergeAndGroupList.Add("C");
                // Same merge and grouping steps as for a full table. With 10 rows in the first
                // table, the last used row is 54 - 42 - 1 = 11.
                excelGenerator.MergeAndGroupCellsBasedOn(
                    mergeAndGroupList,
                    $"D{currentTableStartsRow}",
                    $"D{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    "I");
                //Merge Project/Reference columns
                mergeAndGroupList.Clear();
                mergeAndGroupList.Add("B");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    mergeAndGroupList,
                    $"C{currentTableStartsRow}",
                    $"C{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    "I");
                //Merge Project/Reference columns
                excelGenerator.MergeAndGroupCells($"B{currentTableStartsRow}", $"B{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}", "I");
                //Merge the unused rows till end of table
                if (RECORDS_PER_TABLE - lFirstBreakRow > 0)
                {
                    // Merges the blank rest of the body. With 10 rows used in the first table this
                    // is A12:I53; with no windows it is A2:I53.
                    excelGenerator.Merge($"A{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow)}", $"I{currentPointer - 1}");
                }
                //Add lines till end of table
                excelGenerator.DrawBorderLine(
                    $"A{currentTableStartsRow}",
                    $"I{currentTableStartsRow}",
                    ReportGenerator.BorderStyles.Medium,
                    left: false, top: false, right: false, bottom: true);
                // Unlike in the loop, these column hairlines are drawn on the right edge only.
                excelGenerator.DrawBorderLine(
                    $"E{currentTableStartsRow}",
                    $"E{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"F{currentTableStartsRow}",
                    $"F{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"G{currentTableStartsRow}",
                    $"G{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"H{currentTableStartsRow}",
                    $"H{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                // Hairline above the last used row, B to I.
                excelGenerator.DrawBorderLine(
                    $"B{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    $"I{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: true, right: false, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"A{currentTableStartsRow - 1}",
                    $"I{RECORDS_PER_TABLE + currentTableStartsRow - 1}",
                    ReportGenerator.BorderStyles.Thick,
                    borderColor: "FF000000");
            }
            else
            {
                //Right Table
                //Merge Data Columns
                mergeAndGroupList.Add("L");
                mergeAndGroupList.Add("M");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    mergeAndGroupList,
                    $"N{currentTableStartsRow}",
                    $"N{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    "S");
                //Merge Project/Reference columns
                mergeAndGroupList.Clear();
                mergeAndGroupList.Add("L");
                excelGenerator.MergeAndGroupCellsBasedOn(
                    mergeAndGroupList,
                    $"M{currentTableStartsRow}",
                    $"M{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    "S");
                //Merge Project/Reference columns
                excelGenerator.MergeAndGroupCells($"L{currentTableStartsRow}", $"L{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}", "S");
                //Merge the unused rows till end of table
                if (RECORDS_PER_TABLE - lFirstBreakRow > 0)
                {
                    excelGenerator.Merge($"K{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow)}", $"S{currentPointer - 1}");
                }
                //Add lines till end of table
                excelGenerator.DrawBorderLine(
                    $"K{currentTableStartsRow}",
                    $"S{currentTableStartsRow}",
                    ReportGenerator.BorderStyles.Medium,
                    left: false, top: false, right: false, bottom: true);
                excelGenerator.DrawBorderLine(
                    $"O{currentTableStartsRow}",
                    $"O{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"P{currentTableStartsRow}",
                    $"P{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"Q{currentTableStartsRow}",
                    $"Q{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline,
                    left: false, top: false, right: true, bottom: false);
                excelGenerator.DrawBorderLine(
                    $"R{currentTableStartsRow}",
                    $"R{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline, false, false, true, false);
                // Hairline above the last used row of the right table, L to S.
                excelGenerator.DrawBorderLine(
                    $"L{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    $"S{currentPointer - (RECORDS_PER_TABLE - lFirstBreakRow) - 1}",
                    ReportGenerator.BorderStyles.Hairline, false, true, false, false);
                excelGenerator.DrawBorderLine(
                    $"K{currentTableStartsRow - 1}",
                    $"S{RECORDS_PER_TABLE + currentTableStartsRow - 1}",
                    ReportGenerator.BorderStyles.Thick,
                    borderColor: "FF000000");
            }

            //Re-align missing header because of uneven last numbers
            excelGenerator.CopyRangeFromTo("A1", "I1", $"{GetLetterFor(COLUMN_RIGHT_WIDTH + 1)}{currentTableStartsRow - 1}");
            //Cover the gaps by applying right border correctly
            excelGenerator.DrawBorderLine($"K{currentTableStartsRow - 1}", $"S{RECORDS_PER_TABLE + currentTableStartsRow - 1}", ReportGenerator.BorderStyles.Thick, borderColor: "FF000000");
            // The header copy, thick outline and this medium line are always drawn for the right
            // side at the current start row. A final left table therefore still gets a framed
            // right table beside it, with no rows in it.
            excelGenerator.DrawBorderLine(
                    $"K{currentTableStartsRow}",
                    $"S{currentTableStartsRow}",
                    ReportGenerator.BorderStyles.Medium,
                    left: false, top: false, right: false, bottom: true);

            // Sets the header row height for the open table. After it, the last page break falls
            // on currentPointer and the print area runs from A1 to column S on the row before it,
            // e.g. A1:S53 when every window fits in the first pair.
            excelGenerator.SetRowHeight($"{GetLetterFor(rowAlphabet)}{currentTableStartsRow - 1}", 31);
            //End of all task without errors, set pagebreak for print
            excelGenerator.SetPageBreak(currentPointer); //ending of table last
            //Set print area
            excelGenerator.SetPagePrintArea("$A$1", $"$S${currentPointer - 1}");

            //Set Tags
            Dictionary<string, string> replaceTags = new Dictionary<string, string>();

            // Tags are only gathered when ProjectDetailTags is set, and only handed on when there
            // is at least one.
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                foreach (var tag in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string replaceTag = tag.Key;
                    string byValue = tag.Value;
                    // Each key is wrapped in angle brackets to form its placeholder, so a key
                    // Project becomes <Project>. Dictionary.Add throws if two keys give the same
                    // placeholder.
                    replaceTags.Add($"<{replaceTag}>", byValue);
                }

                if (replaceTags.Count > 0)
                {
                    excelGenerator.SetProjectInformationTags(replaceTags);
                }
            }
        }
    }
}
