/*
 * Builds an Excel sheet with one row per window, comparing existing and proposed sunlight values,
 * and redraws hatching on room contours in the drawing. CreateAPSH fills a 53-by-13 object buffer
 * one window per row. Every 52 windows it flushes the buffer as a block. Blocks are laid out in
 * pairs, left half A–M then right half O–AA, before moving down a page; each flush merges grouped
 * cells, draws borders and copies the A1:M2 header. The public RemoveHatch loads rooms and
 * amenities, clears two named layers and re-hatches four contour sets per room through its private
 * overload. DrawDataTable picks a table builder by calculation type, and the UpdateLoopCounter
 * overloads walk back over consecutive windows of one room to blank their buffer rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System.Linq;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace SelteVel.Reports
{
    partial class BelrilinReport : ExcelBase
    {
        /// <summary>
        /// Windows are written in the order given. A window whose Room is null still gets a row:
        /// building and floor come from the window itself, and column D reads NoRoomAttached. Block
        /// k goes in the left half when k is even and in the right half when k is odd, and both
        /// blocks of a pair start on the same sheet row.
        /// </summary>
        private void CreateAPSH(List<Window> wins)
        {
            // Reusable list of key columns handed to the merge calls; it is cleared before each
            // new set.
            List<string> groupHeader = new List<string>();
            // totalrow is the number of data rows per block. rowCount is the two header rows above
            // each block, so page pairs start 54 rows apart. rowCounter counts blocks already
            // flushed, and rowPre counts completed left/right pairs.
            int rowPre = 0, totalrow = 52, rowCount = 2, rowCounter = 0;
            // rowCntr is the first data row of the current block (3, below the header in rows
            // 1–2). totlPreRow is one past the block's last row (55 for the first block). colCnt
            // is the 13 columns of one half.
            int rowCntr = 3, totlPreRow = totalrow + rowCntr, colCnt = 13;
            int colPre = 0;
            // One extra row beyond totalrow: rCounter is reset at 52, so index 52 is never written
            // and stays null, which gives the end-of-data scan a guaranteed stop.
            object[,] values = new object[totalrow + 1, colCnt];
            // Row index inside the current buffer, 0 to 51.
            int rCounter = 0;

            // Only the Criterion targets of these two result objects are used below, to build the
            // pass/fail formulas.
            CalculationResults calcResApshExisting = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BelrilinBerlin, EDistanceUnits.meter.ToString());
            CalculationResults calcResApshProposed = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BelrilinBerlin, EDistanceUnits.meter.ToString());

            calcResApshExisting.RoundingPrecision = -1;
            calcResApshProposed.RoundingPrecision = -1;

            // `as` yields null if the criterion is not an APSHBRECriterion, and then the first
            // formula that reads pc.DifferenceTarget throws.
            APSHBRECriterion pc = (calcResApshExisting.Criterion as APSHBRECriterion);

            for (int row = 0; row < wins.Count; row++)
            {
                Window w = wins[row];

                // The check runs at the start of the next window, so a full buffer is flushed only
                // when another window follows. With exactly 52 windows nothing is flushed here;
                // with 53 the flush happens when row is 52.
                if ((rCounter % totalrow) == 0 && rCounter != 0)
                {
                    rCounter = 0;
                    // Writes the whole buffer at the block's top-left cell. colPre is 0 for the
                    // left half and 14 for the right half, which matches the 14-column shift seen
                    // in the formulas (F/G become T/U).
                    excelGenerator.CreateRows(values, string.Format("{0}{1}", GetLetterFor(colPre), rowCntr));

                    // Finds the first null cell that is followed by another null, or a null in the
                    // very last cell. Every filled row has all 13 columns set, so rc_length ends
                    // as the number of filled rows, which is always 52 inside this branch.
                    int rc_length = 0, rc_width = 0;
                    bool p_loop_quit = false;
                    for (rc_length = 0; rc_length < values.GetLength(0); rc_length++)
                    {
                        for (rc_width = 0; rc_width < values.GetLength(1); rc_width++)
                        {
                            if (values[rc_length, rc_width] != null)
                                continue;

                            if (rc_length == values.GetLength(0) - 1 && rc_width == values.GetLength(1) - 1)
                            {
                                if (values[rc_length, rc_width] == null)
                                    p_loop_quit = true;
                            }
                            else if (values[rc_length, rc_width + 1] == null)
                            {
                                p_loop_quit = true;
                            }

                            if (p_loop_quit)
                                break;
                        }
                        if (p_loop_quit)
                            break;
                    }

                    // The merge and border ranges below all end at totlPreRow - (totalrow -
                    // rc_length) - 1, which equals rowCntr + rc_length - 1, the last filled row;
                    // for the first block that is 55 - 0 - 1 = 54.
                    groupHeader.Clear();

                    // Even block counts go in the left half, columns A–M.
                    if (rowCounter % 2 == 0)
                    {
                        groupHeader.Add("B");
                        groupHeader.Add("C");
                        // Column D is grouped with B and C as the header list, then C with B, then
                        // B alone, working from the innermost column outward over the filled rows
                        // only.
                        excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("D{0}", rowCntr), string.Format("D{0}", totlPreRow - (totalrow - rc_length) - 1), "M");
                        groupHeader.Clear();
                        groupHeader.Add("B");
                        excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("C{0}", rowCntr), string.Format("C{0}", totlPreRow - (totalrow - rc_length) - 1), "M");
                        excelGenerator.MergeAndGroupCells(string.Format("B{0}", rowCntr), string.Format("B{0}", totlPreRow - (totalrow - rc_length) - 1), "M");

                        // Only when the block is short are the unused rows merged into one area;
                        // for example, 10 rows starting at row 3 would merge A13:M54. A full block
                        // skips this.
                        if ((totalrow - rc_length) > 0)
                            excelGenerator.Merge(
                                string.Format("A{0}",
                                              (totlPreRow - (
                                                                totalrow - rc_length))),
                                string.Format("M{0}", (totlPreRow - 1)));
                        // Thick line on the single column-B cell at the block's first data row.
                        excelGenerator.DrawBorderLine(string.Format("B{0}", rowCntr),
                            string.Format("B{0}", rowCntr), BorderStyles.Thick, false,
                            false, false, true);
                        // Hairlines on columns E through L down the filled rows separate the data
                        // columns.
                        excelGenerator.DrawBorderLine(string.Format("E{0}", rowCntr),
                            string.Format("E{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("F{0}", rowCntr),
                            string.Format("F{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("G{0}", rowCntr),
                            string.Format("G{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("H{0}", rowCntr),
                            string.Format("H{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("I{0}", rowCntr),
                            string.Format("I{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("J{0}", rowCntr),
                            string.Format("J{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("K{0}", rowCntr),
                            string.Format("K{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("L{0}", rowCntr),
                            string.Format("L{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);


                        // Thick black frame (ARGB FF000000) around the full 52-row block,
                        // regardless of how many rows were filled.
                        excelGenerator.DrawBorderLine(string.Format("A{0}", rowCntr),
                            string.Format("M{0}", totalrow + rowCntr - 1), BorderStyles.Thick,
                            "FF000000");


                    }
                    else
                    {
                        // Same layout for the right half, with every column shifted by 14 (B→P,
                        // D→R, M→AA).
                        groupHeader.Add("P");
                        groupHeader.Add("Q");
                        excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("R{0}", rowCntr), string.Format("R{0}", totlPreRow - (totalrow - rc_length) - 1), "AA");
                        groupHeader.Clear();
                        groupHeader.Add("P");
                        excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("Q{0}", rowCntr), string.Format("Q{0}", totlPreRow - (totalrow - rc_length) - 1), "AA");
                        excelGenerator.MergeAndGroupCells(string.Format("P{0}", rowCntr), string.Format("P{0}", totlPreRow - (totalrow - rc_length) - 1), "AA");

                        if ((totalrow - rc_length) > 0)
                            excelGenerator.Merge(
                                string.Format("O{0}",
                                              (totlPreRow - (
                                                                totalrow - rc_length))),
                                string.Format("AA{0}", (totlPreRow - 1)));

                        excelGenerator.DrawBorderLine(string.Format("S{0}", rowCntr),
                            string.Format("S{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("T{0}", rowCntr),
                            string.Format("T{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("U{0}", rowCntr),
                            string.Format("U{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("V{0}", rowCntr),
                            string.Format("V{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("W{0}", rowCntr),
                            string.Format("W{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("X{0}", rowCntr),
                            string.Format("X{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("Y{0}", rowCntr),
                            string.Format("Y{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);
                        excelGenerator.DrawBorderLine(string.Format("Z{0}", rowCntr),
                            string.Format("Z{0}", totlPreRow - (totalrow - rc_length) - 1),
                            BorderStyles.Hairline, false, false, true, false);


                        excelGenerator.DrawBorderLine(string.Format("O{0}", rowCntr),
                            string.Format("AA{0}", totalrow + rowCntr - 1), BorderStyles.Thick,
                            "FF000000");

                    }

                    // Counts this block as flushed, then works out where the next one goes.
                    rowCounter++;

                    // Trace: after block 0, rowCounter is 1, so the next block takes the right
                    // half with colPre 14 and keeps rowCntr 3. After block 1, rowCounter is 2,
                    // rowPre becomes 1, rowCntr becomes 54*1+3=57 and colPre goes back to 0.
                    rowPre = ((rowCounter % 2) == 0 && rowCounter != 0) ? rowPre + 1 : rowPre;
                    rowCntr = ((rowCounter % 2) == 0) ? (((totalrow + rowCount) * rowPre) + 3) : rowCntr;
                    colPre = ((rowCounter % 2) == 0) ? 0 : colCnt + 1;

                    // Keeps totlPreRow at one past the new block's last row, e.g. 57+52=109.
                    totlPreRow = rowCntr + totalrow;

                    // Copies the header into the two rows just above the next block, in whichever
                    // half it uses.
                    excelGenerator.CopyRangeFromTo("A1", "M2", string.Format("{0}{1}", GetLetterFor(colPre), rowCntr - 2));
                    // A page break is inserted only when a new pair starts, at its header row (55
                    // for the second pair).
                    if (rowCounter % 2 == 0 && rowCounter != 0)
                        excelGenerator.SetPageBreak(rowCntr - 2);

                    // Sets the height of the copied header's first row to 31.
                    excelGenerator.SetRowHeight(string.Format("{0}{1}", GetLetterFor(colPre), rowCntr - 2), 31);

                    // A fresh buffer restores the all-null sentinel row and the scan's starting
                    // state for the next block.
                    values = new object[totalrow + 1, colCnt];
                }

                // Column A holds a fixed "-" so every filled row has a non-null first cell.
                values[rCounter, 0] = "-";

                values[rCounter, 1] = w.Room == null ? w.BuildingName : w.Room.BuildingName;
                values[rCounter, 2] = w.Room == null ? w.FloorName : w.Room.FloorName;
                // Column D reads "type/name" from the room.
                values[rCounter, 3] = w.Room == null ? "NoRoomAttached" : string.Format("{0}/{1}", w.Room.RoomType, w.Room.Name);
                values[rCounter, 4] = w.Name;
                // Columns F and G take the annual existing and proposed values; a negative value
                // is written as the text N/A instead of a number.
                double existWinterSunlight = w.SunlightAnnualExisting;
                double proposedWinterSunlight = w.SunlightAnnualProposed;

                if (existWinterSunlight < 0)
                    values[rCounter, 5] = "N/A";
                else
                    values[rCounter, 5] = existWinterSunlight;
                if (proposedWinterSunlight < 0)
                    values[rCounter, 6] = "N/A";
                else
                    values[rCounter, 6] = proposedWinterSunlight;

                // Column H is G/F - 1 as a formula; for F=40 and G=30 it gives -0.25. When both
                // values are 0 a plain 0 is written instead.
                if (existWinterSunlight == 0 &&
                    proposedWinterSunlight == 0)
                    values[rCounter, 7] = 0;
                else
                {
                    // The row number is rowCntr + rCounter, the sheet row this buffer row lands
                    // on. Right-half blocks reference T/U because the block is shifted 14 columns.
                    values[rCounter, 7] = rowCounter % 2 == 0
                        ? string.Format("=-(1-(G{0}/F{0}))",
                            (rowCntr + rCounter))
                        : string.Format("=-(1-(U{0}/T{0}))",
                            (rowCntr + rCounter));
                }
                values[rCounter, 8] = rowCounter % 2 == 0
                    ? string.Format(CultureInfo.InvariantCulture, "=IF(OR(G{0}>={1},G{0}>=F{0}*{2},F{0}-G{0}<={3}),\"Pass\",\"Fail\")",
                        rowCntr + rCounter, calcResApshExisting.Criterion.PassTarget,
                        calcResApshExisting.Criterion.RatioTarget, pc.DifferenceTarget)
                    : string.Format(CultureInfo.InvariantCulture, "=IF(OR(U{0}>={1},U{0}>=T{0}*{2},T{0}-U{0}<={3}),\"Pass\",\"Fail\")",
                        rowCntr + rCounter, calcResApshExisting.Criterion.PassTarget,
                        calcResApshExisting.Criterion.RatioTarget, pc.DifferenceTarget);

                // Columns J and K take the winter existing and proposed values, with the same N/A
                // rule for negatives.
                double existAnnualSunlight = w.SunlightWinterExisting;
                double proposedAnnualSunlight = w.SunlightWinterProposed;



                if (existAnnualSunlight < 0)
                    values[rCounter, 9] = "N/A";
                else
                    values[rCounter, 9] = existAnnualSunlight;
                if (proposedAnnualSunlight < 0)
                    values[rCounter, 10] = "N/A";
                else
                    values[rCounter, 10] = proposedAnnualSunlight;

                // Column L is K/J - 1, or 0 when both values are 0.
                if (existAnnualSunlight == 0 &&
                    proposedAnnualSunlight == 0)
                    values[rCounter, 11] = 0;
                else
                {
                    values[rCounter, 11] = rowCounter % 2 == 0
                        ? string.Format("=-(1-(K{0}/J{0}))", (rowCntr + rCounter))
                        : string.Format("=-(1-(Y{0}/X{0}))", (rowCntr + rCounter));
                }

                // Column M takes its pass target from the WPSH result object and its ratio and
                // difference targets from the APSH criterion.
                values[rCounter, 12] = rowCounter % 2 == 0
                    ? string.Format(CultureInfo.InvariantCulture, "=IF(OR(K{0}>={1},K{0}>=J{0}*{2},F{0}-G{0}<={3}),\"Pass\",\"Fail\")",
                        rowCntr + rCounter, calcResApshProposed.Criterion.PassTarget,
                        calcResApshExisting.Criterion.RatioTarget, pc.DifferenceTarget)
                    : string.Format(CultureInfo.InvariantCulture, "=IF(OR(Y{0}>={1},Y{0}>=X{0}*{2},T{0}-U{0}<={3}),\"Pass\",\"Fail\")",
                        rowCntr + rCounter, calcResApshProposed.Criterion.PassTarget,
                        calcResApshExisting.Criterion.RatioTarget, pc.DifferenceTarget);


                // Draws a hairline across the 13 columns of this data row in the current half.
                if (rowCounter % 2 == 0)
                    excelGenerator.DrawBorderLine(string.Format("A{0}", rowCntr + rCounter),
                                                string.Format("M{0}", rowCntr + rCounter),
                                                BorderStyles.Hairline, false, true, false,
                                                false);
                else
                    excelGenerator.DrawBorderLine(string.Format("O{0}", rowCntr + rCounter),
                                                    string.Format("AA{0}", rowCntr + rCounter),
                                                    BorderStyles.Hairline, false, true, false,
                                                    false);
                rCounter++;
            }
            // Flushes the last buffer, full or partial; this also runs when wins is empty, writing
            // an all-null block at A3.
            excelGenerator.CreateRows(values, string.Format("{0}{1}", GetLetterFor(colPre), rowCntr));

            // Same scan as at the in-loop flush: r_length becomes the number of filled rows in the
            // last block.
            bool loop_quit = false;
            int r_length = 0, r_width = 0;
            for (r_length = 0; r_length < values.GetLength(0); r_length++)
            {
                for (r_width = 0; r_width < values.GetLength(1); r_width++)
                {
                    if (values[r_length, r_width] != null)
                        continue;

                    if (r_length == values.GetLength(0) - 1 && r_width == values.GetLength(1) - 1)
                    {
                        if (values[r_length, r_width] == null)
                            loop_quit = true;
                    }
                    else if (values[r_length, r_width + 1] == null)
                    {
                        loop_quit = true;
                    }

                    if (loop_quit)
                        break;
                }
                if (loop_quit)
                    break;
            }

            groupHeader.Clear();

            // rowCounter's parity tells which half the final block occupies.
            if (rowCounter % 2 == 0)
            {
                groupHeader.Add("B");
                groupHeader.Add("C");
                excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("D{0}", rowCntr), string.Format("D{0}", totlPreRow - (totalrow - r_length) - 1), "M");
                groupHeader.Clear();
                groupHeader.Add("B");
                excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("C{0}", rowCntr), string.Format("C{0}", totlPreRow - (totalrow - r_length) - 1), "M");
                excelGenerator.MergeAndGroupCells(string.Format("B{0}", rowCntr), string.Format("B{0}", totlPreRow - (totalrow - r_length) - 1), "M");

                // Merges the empty tail of a partial final block into one area, just as at the
                // in-loop flush.
                if ((totalrow - r_length) > 0)
                    excelGenerator.Merge(string.Format("A{0}", (totlPreRow - (totalrow - r_length))), string.Format("M{0}", (totlPreRow - 1)));

                excelGenerator.DrawBorderLine(string.Format("E{0}", rowCntr),
                    string.Format("E{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("F{0}", rowCntr),
                    string.Format("F{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("G{0}", rowCntr),
                    string.Format("G{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("H{0}", rowCntr),
                    string.Format("H{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("I{0}", rowCntr),
                    string.Format("I{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("J{0}", rowCntr),
                    string.Format("J{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("K{0}", rowCntr),
                    string.Format("K{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("L{0}", rowCntr),
                    string.Format("L{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);

                excelGenerator.DrawBorderLine(string.Format("A{0}", rowCntr),
                    string.Format("M{0}", totalrow + rowCntr - 1), BorderStyles.Thick, "FF000000");

            }
            else
            {
                groupHeader.Add("P");
                groupHeader.Add("Q");
                excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("R{0}", rowCntr), string.Format("R{0}", totlPreRow - (totalrow - r_length) - 1), "AA");
                groupHeader.Clear();
                groupHeader.Add("P");
                excelGenerator.MergeAndGroupCellsBasedOn(groupHeader, string.Format("Q{0}", rowCntr), string.Format("Q{0}", totlPreRow - (totalrow - r_length) - 1), "AA");
                excelGenerator.MergeAndGroupCells(string.Format("P{0}", rowCntr), string.Format("P{0}", totlPreRow - (totalrow - r_length) - 1), "AA");

                if ((totalrow - r_length) > 0)
                    excelGenerator.Merge(string.Format("O{0}", (totlPreRow - (totalrow - r_length))), string.Format("AA{0}", (totlPreRow - 1)));

                excelGenerator.DrawBorderLine(string.Format("S{0}", rowCntr),
                    string.Format("S{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("T{0}", rowCntr),
                    string.Format("T{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("U{0}", rowCntr),
                    string.Format("U{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("V{0}", rowCntr),
                    string.Format("V{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("W{0}", rowCntr),
                    string.Format("W{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("X{0}", rowCntr),
                    string.Format("X{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("Y{0}", rowCntr),
                    string.Format("Y{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);
                excelGenerator.DrawBorderLine(string.Format("Z{0}", rowCntr),
                    string.Format("Z{0}", totlPreRow - (totalrow - r_length) - 1),
                    BorderStyles.Hairline, false, false, true, false);


                excelGenerator.DrawBorderLine(string.Format("O{0}", rowCntr),
                    string.Format("AA{0}", totalrow + rowCntr - 1), BorderStyles.Thick, "FF000000");

            }

            // Whichever half the final block used, the header is also copied to the right half and
            // the right frame is drawn. A final pair holding only a left block therefore still
            // shows an empty right frame.
            excelGenerator.CopyRangeFromTo("A1", "M2", string.Format("{0}{1}", GetLetterFor(colCnt + 1), rowCntr - 2));

            excelGenerator.DrawBorderLine(string.Format("O{0}", rowCntr),
                string.Format("AA{0}", totalrow + rowCntr - 1), BorderStyles.Thick, "FF000000");

            // Ends the page after the final pair and sets the print area from A1 to column AA of
            // its last row.
            excelGenerator.SetPageBreak(totlPreRow);
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$AA${0}", totlPreRow - 1));

            // Each tag key is wrapped in angle brackets as a placeholder name. Dictionary.Add
            // throws if two tags produce the same wrapped key.
            Dictionary<string, string> list = new Dictionary<string, string>();

            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                foreach (var tv in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string k = tv.Key;
                    string v = tv.Value;

                    list.Add(string.Format("<{0}>", k), v);
                }
                // The tags are passed to the sheet only when at least one was collected.
                if (list.Count > 0)
                    excelGenerator.SetProjectInformationTags(list);
            }
        }

        /// <summary>
        /// Returns 0 on a null or empty buffer or an empty window list.
        /// </summary>
        private int UpdateLoopCounter(List<Window> wins, ref object[,] values, int loop_Counter, int ar_Counter, int colCount)
        {
            if (values == null)
                return 0;
            if (values.Length == 0)
                return 0;
            if (wins.Count == 0)
                return 0;

            // The first call is a dry run that only computes the index.
            int org_Loop_Counter = loop_Counter;
            int val = UpdateLoopCounter(wins, ref values, loop_Counter, ar_Counter, colCount, false);
            // Both calls compute the same index because nulling buffer rows does not affect the
            // window comparisons. The second call just adds the clearing, and is made only when
            // the index is positive.
            return val <= 0 ? org_Loop_Counter : UpdateLoopCounter(wins, ref values, loop_Counter, ar_Counter, colCount, true);
        }

        /// <summary>
        /// When setvalueToNull is false nothing is changed and only the index is returned.
        /// </summary>
        private int UpdateLoopCounter(List<Window> wins, ref object[,] values, int loop_Counter, int ar_Counter, int colCount, bool setvalueToNull)
        {
            if (values == null)
                return 0;
            if (values.Length == 0)
                return 0;
            if (wins.Count == 0)
                return 0;

            int curr_Looop_Counter = loop_Counter;
            try
            {
                // The walk happens only when the next window has the same building, floor and room
                // name as the current one. A null Room throws here, and the catch turns that into
                // 0.
                if (loop_Counter + 1 < wins.Count &&
                    (wins[loop_Counter].BuildingName == wins[loop_Counter + 1].BuildingName &&
                     wins[loop_Counter].FloorName == wins[loop_Counter + 1].FloorName &&
                     wins[loop_Counter].Room.Name == wins[loop_Counter + 1].Room.Name)
                    )
                {
                    // loop_Counter never changes inside the loop, so each step compares the window
                    // at curr_Looop_Counter with the starting window. The loop_Counter - 1 >= 0
                    // test means a start at index 0 never walks.
                    while (loop_Counter - 1 >= 0 && ((wins[loop_Counter].BuildingName == wins[curr_Looop_Counter].BuildingName &&
                                                        wins[loop_Counter].FloorName == wins[curr_Looop_Counter].FloorName &&
                                                        wins[loop_Counter].Room.Name == wins[curr_Looop_Counter].Room.Name)))
                    {

                        if (setvalueToNull)
                            for (int c = 0; c < colCount; c++)
                                values[ar_Counter, c] = null;

                        // Trace: windows 5–8 in one room, loop_Counter 7, ar_Counter 51. Rows 51,
                        // 50 and 49 are cleared for windows 7, 6 and 5. Window 4 differs, so the
                        // loop stops and 4 is returned.
                        ar_Counter--;
                        curr_Looop_Counter--;
                        // Stops at the first buffer row or the first window instead of indexing
                        // below zero.
                        if (ar_Counter < 0 || curr_Looop_Counter < 0)
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception yields 0, the same result as "nothing to walk".
                return 0;
            }
            // Zero or negative results are reported as 0.
            return curr_Looop_Counter <= 0 ? 0 : curr_Looop_Counter;
        }

        /// <summary>
        /// Removes in place every window with no attached room.
        /// </summary>
        private void RemoveNullRoomFromWindows(List<Window> wins)
        {
            if (wins != null)
                for (int i = 0; i < wins.Count; i++)
                    if (wins[i].Room == null)
                    {
                        // Stepping i back rechecks the element that shifted into the removed slot.
                        wins.RemoveAt(i);
                        i--;
                    }
            // Throws when no window is left, including when the list was empty to begin with.
            if (wins.Count == 0)
                throw new ArgumentNullException("No window to create report.");
        }

        /// <summary>
        /// Builds a table for ROL, DD or AMENITY; any other calculation type inserts nothing.
        /// </summary>
        public override void DrawDataTable(CalculationType calcType, List<Room> rooms)
        {
            string[,] tableValue = null;
            TableBll tableBll = new TableBll();
            switch (calcType)
            {
                case CalculationType.ROL:
                    tableValue = CreateROLDataTable(rooms);
                    tableBll.InsertTable(tableValue);
                    break;
                case CalculationType.DD:
                    tableValue = CreateDDDataTable(rooms);
                    tableBll.InsertTable(tableValue);
                    break;
                case CalculationType.AMENITY:
                    // Only the rooms that are Amenity instances are passed on, and they are
                    // inserted through InsertTable1 instead of InsertTable.
                    List<Amenity> amenities = rooms.OfType<Amenity>().ToList();
                    tableValue = CreateAmenityDataTable(amenities);
                    tableBll.InsertTable1(tableValue);
                    break;
            }
            if (tableValue != null)
            {
                int col = tableValue.GetLength(0);
            }
        }

        /// <summary>
        /// Redraws the hatches on every room and amenity contour.
        /// </summary>
        public override void RemoveHatch()
        {
            AmenityBll amenityBll = new AmenityBll(true);
            List<Room> rooms = roomBll.GetFromCommand("Select rooms", true, false);
            List<Amenity> amenities = amenityBll.GetAll();
            // Nothing is done when there are neither rooms nor amenities.
            if (rooms.HasNoElement() && amenities.HasNoElement()) return;

            // Windows are loaded for the rooms before the loop below reads each room's first
            // window.
            if (rooms.HasElement())
                roomBll.GetWindows(rooms);

            if (amenities.HasElement())
            {
                // rooms can be null when only amenities exist, so a list is created to receive
                // them.
                if (rooms == null)
                    rooms = new List<Room>();

                // Amenities are appended as Room so one loop handles both.
                rooms.AddRange(amenities.Cast<Room>().ToList());
            }

            // Every entity on layers whose names contain these two strings is deleted before
            // re-hatching.
            entBll.DeleteEntity(entBll.GetEntitiesContainingLayerName("LossGainLitArea"));
            entBll.DeleteEntity(entBll.GetEntitiesContainingLayerName("LossGainNoSkyArea"));

            double windowAngle = 0.0;
            foreach (Room r in rooms)
            {
                // Only the first window's angle is used, converted from degrees to radians. A room
                // without windows uses 0, and the value is reset on every iteration.
                if (r.Windows.HasNoElement())
                    windowAngle = 0;
                else
                    windowAngle = Helper.ToRadian(r.Windows[0].British2DAngle);
                // A failure in any of the four calls skips the rest for that room, shows a message
                // naming its UniqueId, and continues with the next room.
                try
                {
                    RemoveHatch(entBll, roomBll, r, CalculationType.ROL, GROUPS.EXISTING, windowAngle);
                    RemoveHatch(entBll, roomBll, r, CalculationType.ROL, GROUPS.PROPOSED, windowAngle);
                    RemoveHatch(entBll, roomBll, r, CalculationType.DD, GROUPS.EXISTING, windowAngle);
                    RemoveHatch(entBll, roomBll, r, CalculationType.DD, GROUPS.PROPOSED, windowAngle);
                }
                catch (Exception)
                {
                    entBll.DisplayMessage("Cannot update hatch for room " + r.UniqueId);
                }
            }
        }

        /// <summary>
        /// Hatches one contour set of a room, selected by calculation type and group.
        /// </summary>
        private void RemoveHatch(EntityBll entBll, RoomBll roomBll, Room r, CalculationType calcType, GROUPS gr, double angle)
        {
            // From the array returned for this type and group, element 1 selects the contour slot
            // and element 4 the hatch direction.
            var layerData = Room.GetContourArrayIndex(calcType, gr);
            int contourSlot = layerData[1];
            int hatchAngle = layerData[4];

            // The offset is 135° unless element 4 is 0, in which case it is 45°.
            double hatchAngleOffset = Helper.ToRadian(135.0);
            if (hatchAngle == 0)
                hatchAngleOffset = Helper.ToRadian(45.0);

            List<ID> hatchIds = new List<ID>();
            // (-1).ToString("X") is "FFFFFFFF". When the slot's first handle equals it, the
            // entities are looked up by the contour layer name instead. An empty Ids list throws
            // here, and the public RemoveHatch reports that.
            if (r.ContourIds[contourSlot].Ids[0].HandleId == ((-1).ToString("X")))
            {
                string layerName = roomBll.GetContourLayerName(r.UniqueId, calcType, gr, false);

                // With no layer name there is nothing to hatch, so the method returns.
                if (string.IsNullOrWhiteSpace(layerName))
                    return;

                ID[] contourID = entBll.GetEntitiesByLayer(layerName);

                if (contourID != null)
                    hatchIds.AddRange(contourID);
            }
            else
            {
                // Otherwise the stored IDs are used, skipping null entries.
                for (int i = 0; i < r.ContourIds[contourSlot].Ids.Count; i++)
                {
                    ID id = r.ContourIds[contourSlot].Ids[i];
                    if (id != null)
                        hatchIds.Add(id);
                }
            }

            // Hatching happens only when at least one ID was found. The angle is the window angle
            // plus the offset; for a window at 30° with the 45° offset it is 75°, about 1.309
            // radians.
            if (hatchIds.Count > 0)
            {
                entBll.HatchEntity(hatchIds.ToArray(), "", "LINE", 256, 0.1, angle + hatchAngleOffset, -1);
            }
        }
    }
}
