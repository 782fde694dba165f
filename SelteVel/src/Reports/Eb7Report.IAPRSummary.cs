/*
 * Builds a per-building summary block of Excel rows whose formulas count and rate the "Yes"
 * results on the 'Internal Daylight & Sunlight' sheet. Rooms are walked in list order and grouped
 * into runs of the same BuildingName. At each run boundary one formula row is emitted, followed by
 * a blank bordered spacer row, except after the last run. The sheet rows each group covers are
 * tracked by advancing adfStartRow. All rows are written at once, then tags are replaced and the
 * print area is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;

namespace SelteVel.Reports
{
    internal partial class Eb7Report : ExcelBase
    {

        /// <summary>
        /// adfStartRow must be the first row of the first room's data on the detail sheet, because
        /// each group's formula range is computed from it.
        /// </summary>
        private void CreateIAPRSummary(List<Room> rooms, int adfStartRow)
        {
            int letterIndex = 0;
            // pStart is the sheet row where the first summary row lands, and the anchor row passed
            // to CreateRows.
            int pStart = excelGenerator.GetStartingRowNumber("A");
            // compliantRowIndex tracks the sheet row of the summary row being built, so its ratio
            // formulas can refer to cells in the same row.
            int compliantRowIndex = pStart;
            int adfEndRowIndex = 0;
            string letter = GetLetterFor(letterIndex);

            int countIAPR = 0;
            int countCommercialIAPR = 0;
            int countRooms = 0;
            bool newLetter = false;
            int windowsCount = 0;
            int numberOfColumns = 15;
            List<RowM> reportRows = new List<RowM>();

            // Reading rooms[0] means the list must hold at least one room.
            string lastBuildingName = rooms[0].BuildingName;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            // The loop runs one step past the last room, and that extra pass flushes the final
            // group.
            for (int roomIndex = 0; roomIndex <= rooms.Count; roomIndex ++)
            {

                if (roomIndex < rooms.Count)
                {
                    Room roomRange1 = rooms[roomIndex];

                    // Used for commercial space calculation
                    if (roomRange1.RoomType != "Commercial")
                    {
                        // Only non-commercial rooms count here, and this total feeds column J, the
                        // denominator of the right-hand ratios.
                        countRooms++;
                    }

                    countIAPR ++;

                    // A window with BelowArea > 0 occupies two detail rows, any other window
                    // occupies one.
                    foreach (Window window in roomRange1.Windows)
                    {
                        if (window.BelowArea > 0)
                        {
                            windowsCount = windowsCount + 2;
                        }
                        else
                        {
                            windowsCount++;
                        }
                    }

                    // Groups break only when adjacent rooms differ in BuildingName, so
                    // non-adjacent rooms of one building form separate groups.
                    if (roomIndex < rooms.Count - 1 && !roomRange1.BuildingName.Equals(rooms[roomIndex + 1].BuildingName))
                    {
                        newLetter = true;
                    }
                }
                else // Last Row
                {
                    newLetter = true;
                }

                if (newLetter)
                {
                    newLetter = false;
                    // With adfStartRow 10, three rooms, and windows of 2+1+1 rows, the end is
                    // 10+3+4+1 = 18, so the formulas cover rows 10 to 18.
                    adfEndRowIndex = (adfStartRow + countIAPR + windowsCount + 1);

                    RowM row1 = new RowM(numberOfColumns);

                    List<CellM> cells1 = row1.Cells;
                    // Shows the detail sheet's column A value at the group's first row, or an
                    // empty string when that cell is blank.
                    cells1[0].Content = string.Format("=IF('Internal Daylight & Sunlight'!A{0}=\"\", \"\",'Internal Daylight & Sunlight'!A{0})", adfStartRow);
                    cells1[0].Format.SetFonts("Calibri", 11d, true, false, "FF000000");
                    cells1[0].Format.HorizontalAlign = HorizontalStyles.Left;

                    cells1[1].Content = countIAPR;
                    // Built-in number format 1 shows a whole number.
                    cells1[1].Format.NumberFormatId = 1;

                    // Counts "Yes" in detail column N across the group's row range.
                    cells1[2].Content = $"=COUNTIF('Internal Daylight & Sunlight'!N{adfStartRow}:'Internal Daylight & Sunlight'!N{adfEndRowIndex},\"Yes\")";
                    cells1[2].Format.NumberFormatId = 1;

                    // Divides column C by column B, and format 9 below shows the result as a whole
                    // percentage.
                    cells1[3].Content = $"=C{compliantRowIndex}/B{compliantRowIndex}";
                    cells1[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                    cells1[3].Format.NumberFormatId = 9;

                    cells1[4].Content = $"=COUNTIF('Internal Daylight & Sunlight'!X{adfStartRow}:'Internal Daylight & Sunlight'!X{adfEndRowIndex},\"Yes\")";
                    cells1[4].Format.NumberFormatId = 1;

                    cells1[5].Content = $"=E{compliantRowIndex}/B{compliantRowIndex}";
                    cells1[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                    cells1[5].Format.NumberFormatId = 9;

                    cells1[8].Content = $"=IF('Internal Daylight & Sunlight'!A{adfStartRow}=\"\", \"\",'Internal Daylight & Sunlight'!A{adfStartRow})";
                    cells1[8].Format.SetFonts("Calibri", 11d, true, false, "FF000000");
                    cells1[8].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Calibri", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left, false, 0d, 2);

                    cells1[9].Content = countRooms;
                    cells1[9].Format.NumberFormatId = 1;

                    // Same count as column C, but excludes rows whose column D is "COMMERCIAL".
                    cells1[10].Content = $"=COUNTIFS('Internal Daylight & Sunlight'!D{adfStartRow}:'Internal Daylight & Sunlight'!D{adfEndRowIndex},\"<>COMMERCIAL\",'Internal Daylight & Sunlight'!N{adfStartRow}:'Internal Daylight & Sunlight'!N{adfEndRowIndex},\"Yes\")";
                    cells1[10].Format.NumberFormatId = 1;

                    cells1[11].Content = $"=K{compliantRowIndex}/J{compliantRowIndex}";
                    cells1[11].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                    cells1[11].Format.NumberFormatId = 9;

                    cells1[12].Content = $"=COUNTIFS('Internal Daylight & Sunlight'!D{adfStartRow}:'Internal Daylight & Sunlight'!D{adfEndRowIndex},\"<>COMMERCIAL\",'Internal Daylight & Sunlight'!X{adfStartRow}:'Internal Daylight & Sunlight'!X{adfEndRowIndex},\"Yes\")";
                    cells1[12].Format.NumberFormatId = 1;

                    cells1[13].Content = $"=M{compliantRowIndex}/J{compliantRowIndex}";
                    cells1[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                    cells1[13].Format.NumberFormatId = 9;

                    reportRows.Add(row1);

                    // The spacer row is added only between groups, never after the final flush.
                    if (roomIndex < rooms.Count)
                    {
                        row1 = new RowM(numberOfColumns);

                        cells1 = row1.Cells;
                        // The spacer carries only borders on the ratio and label columns, so the
                        // bordered columns run unbroken through the block.
                        cells1[3].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                        cells1[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                        cells1[8].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                        cells1[11].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                        cells1[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

                        reportRows.Add(row1);
                    }

                    // Moves forward two rows per group, one summary row plus one spacer row.
                    compliantRowIndex += 2;

                    // Resets the counters so the next group starts counting from zero.
                    countRooms = countIAPR = windowsCount = 0;

                    // The next group's range begins directly after the current one, continuing the
                    // example at row 19.
                    adfStartRow = adfEndRowIndex + 1;
                }

            }

            if (reportRows.Count > 0)
            {
                // Writes all rows together, starting at the column from GetLetterFor(0) and row
                // pStart.
                excelGenerator.CreateRows(reportRows, $"{letter}{pStart}");

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

                // The print area spans A1 to column N, ending one row before the final
                // compliantRowIndex.
                excelGenerator.SetPagePrintArea("$A$1", $"$N${compliantRowIndex - 1}");

            }

        }

    }
}
