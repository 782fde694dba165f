/*
 * Lays out the DD worksheets of the report: a per-room detail table grouped by building and floor,
 * a colour-coded variant of that table, and a per-building summary. CreateDD walks the rooms,
 * pulls each room's DD results and emits rows whose cells are Excel formulas. It returns those
 * rows and their first and next-free row numbers. CreateDDColorCoded writes the same rows again
 * with extra conditional fills, while CreateDDSummary rebuilds the detail table's row positions
 * arithmetically and points formulas at it. All three write through the shared excelGenerator onto
 * whatever sheet it currently targets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.ReportGenerator;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Builds one RowM per sheet row for the detail table and writes them. The list of rooms
        /// must keep each building's rooms together and, within a building, each floor's rooms
        /// together; a building or floor name that reappears later gets a fresh header. ddStartRow
        /// receives the first written row and ddLastRow the row after the last one.
        /// </summary>
        private List<RowM> CreateDD(List<Room> rooms, out int ddStartRow, out int ddLastRow)
        {
            // Every formula row number below is this value plus the count of rows added so far, so
            // initialRow must be bumped exactly once per row appended to rows.
            int startingRow = excelGenerator.GetStartingRowNumber("A");
            ddStartRow = startingRow;
            int initialRow = startingRow;

            // Fifteen cells per row, mapping to columns A through O; index 8 (column I) is never
            // given content or a format in any row.
            int headerRowsCount = 15;
            List<RowM> rows = new List<RowM>();
            RowM previousRow = null;
            string previousBuildingName = string.Empty;
            string previousFloorName = string.Empty;

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            CalculationResults results = CalculationResults.GetInstance(BridaNex.Helper.CalculationType.DD, BridaNex.Helper.Regulations.SAUS7, "feet");

            // Layout per building: an optional separator row (not before the first building), one
            // header row, then per floor a blank row and a floor-name row, then one row per room.
            for (int roomId = 0; roomId < rooms.Count; roomId++) {
                Room room = rooms[roomId];
                if (!previousBuildingName.Equals(room.BuildingName)) {
                    // Between buildings a copy of the previous row with column A cleared is
                    // inserted as a gap; the first building gets none, so it starts directly at
                    // startingRow.
                    if (roomId > 0) {
                        previousRow = new RowM(previousRow);
                        previousRow[0].Content = string.Empty;
                        rows.Add(previousRow);
                        initialRow++;
                    }

                    // The building header carries only the name in column A; the other cells get a
                    // grey fill and borders but no content.
                    RowM headerRow = new RowM(headerRowsCount);
                    headerRow[0].Content = room.BuildingName;
                    headerRow[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Left);
                    headerRow[1].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[2].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[3].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    // In the E–G, J–L and M–N groups the flags between neighbouring cells are
                    // cleared, so each group draws as one outlined block rather than separate
                    // boxes.
                    headerRow[4].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[5].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[6].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[7].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[9].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[10].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[11].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[12].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[13].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    headerRow[14].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center);
                    rows.Add(headerRow);
                    initialRow++;
                    // Clearing the floor name forces a new floor header for the first room of
                    // every building, even when the floor name matches the last floor of the
                    // previous building.
                    previousFloorName = string.Empty;
                    previousBuildingName = room.BuildingName;
                }
                // A floor change emits two rows: a blank styled row, then a copy of it carrying
                // the bold, left-aligned floor name, hence the two-row increment below.
                if (!previousFloorName.Equals(room.FloorName)) {
                    previousRow = new RowM(headerRowsCount);
                    previousRow[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[1].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[2].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[3].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[4].Format.Font = "Arial";
                    previousRow[4].Format.FontSize = 10;
                    previousRow[5].Format.Font = "Arial";
                    previousRow[5].Format.FontSize = 10;
                    previousRow[6].Format.Font = "Arial";
                    previousRow[6].Format.FontSize = 10;
                    previousRow[7].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    // Columns J–N are filled light yellow for the floor rows and for every room
                    // row derived from them.
                    previousRow[9].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[10].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[11].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[12].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[13].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    previousRow[14].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center);
                    rows.Add(previousRow);

                    previousRow = new RowM(previousRow);
                    previousRow[0].Content = room.FloorName;
                    previousRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    previousRow[0].Format.Bold = true;
                    rows.Add(previousRow);

                    // Example: startingRow 4, the first room of the first building: header at 4,
                    // blank at 5, floor name at 6, so the room lands on row 7.
                    initialRow += 2;
                    previousFloorName = room.FloorName;
                }

                DDResultDetails result = results.GetResults(room) as DDResultDetails;

                // The room row takes the floor-name row as its template, so bold is switched off
                // on every cell to undo the floor-name styling.
                RowM row = new RowM(previousRow);
                row.Cells.ForEach(delegate(CellM c)
                {
                    c.Format.Bold = false;
                });
                row[0].Content = room.Name;
                row[0].Format.HorizontalAlign = HorizontalStyles.Left;
                row[1].Content = (room.PropertyType != null ? room.PropertyType.ToUpper() : "");
                row[1].Format.HorizontalAlign = HorizontalStyles.Left;
                row[2].Content = (room.Description != null ? room.Description.ToUpper() : "");
                row[2].Format.HorizontalAlign = HorizontalStyles.Left;
                row[3].Content = (room.RoomType != null ? room.RoomType.ToUpper() : "");
                row[3].Format.HorizontalAlign = HorizontalStyles.Left;
                // Columns E, F and G divide the J, K and L values of the same row by one shared
                // constant; they stay blank when the source cell is not a number.
                row[4].Content = string.Format(CultureInfo.InvariantCulture, "=IF(ISNUMBER(J{0}),J{0}/{1},\"\")", initialRow, 10.76391);
                row[5].Content = string.Format(CultureInfo.InvariantCulture, "=IF(ISNUMBER(K{0}),K{0}/{1},\"\")", initialRow, 10.76391);
                row[6].Content = string.Format(CultureInfo.InvariantCulture, "=IF(ISNUMBER(L{0}),L{0}/{1},\"\")", initialRow, 10.76391);
                // The inner Format puts the rounding digits in place and turns the doubled braces
                // into {0}, which the outer Format fills with the row. With precision 2 and row 7
                // this gives =IF(ISNUMBER(L7),IF(K7=0,1,(ROUND(L7/K7,2))),""). A zero K value
                // yields 1.
                row[7].Content = string.Format(string.Format("=IF(ISNUMBER(L{{0}}),IF(K{{0}}=0,1,(ROUND(L{{0}}/K{{0}},{0}))),\"\")", RoundingPrecision), initialRow);
                row[9].Content = result.RoomArea;
                row[10].Content = result.Existing;
                // A proposed lit area never calculated (-1) reads N/R, which the ISNUMBER(L) guards above leave blank.
                row[11].Content = CreateCellValue(result.Proposed, 0, "N/R");
                // Columns M and N express K and L as shares of J; format 9 is the built-in
                // percentage style.
                row[12].Content = string.Format("=IF(ISNUMBER(J{0}),K{0}/J{0},\"\")", initialRow);
                row[12].Format.NumberFormatId = 9;
                row[13].Content = string.Format("=IF(ISNUMBER(L{0}),L{0}/J{0},\"\")", initialRow);
                row[13].Format.NumberFormatId = 9;
                // Column O reads YES when the H ratio reaches the criterion's RatioTarget and NO
                // below it, or stays blank when H is empty or "-". The invariant culture keeps the
                // target's decimal point valid inside the formula.
                row[14].Content = string.Format
                    (
                        CultureInfo.InvariantCulture,
                        "=IF(OR(H{0}=\"\", H{0}=\"-\" ),\"\",IF(H{0}<{1},\"NO\",\"YES\"))",
                        initialRow,
                        results.Criterion.RatioTarget
                    );

                rows.Add(row);
                initialRow++;
            }

            // With no rooms nothing is written and ddLastRow stays at the starting row.
            if (rows.Count > 0) {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;

                // Sets the last flag of every cell in the final row so the table gets a closing
                // edge.
                rows[rows.Count - 1].Cells.ForEach(delegate(CellM c)
                {
                    c.Format.Borders[3] = true;
                });
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), startingRow));

                // Rows matching the rule get a differential format built from red and light-yellow
                // ARGB values. The rule is anchored at startingRow + 3, the first room row of the
                // first building, and stretches down to MaxRowsCount. Excel shifts the relative O
                // reference for each cell in that range.
                uint f = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
                string formulaFill = string.Format("O{0}=\"NO\"", startingRow + 3);
                excelGenerator.SetConditionalFormatting(string.Format("O{0}:O{1}", startingRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, f, formulaFill);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // initialRow now points one row past the last written row; that row closes the
                // print area.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$O${0}", initialRow));
            }

            ddLastRow = initialRow;

            return rows;
        }

        /// <summary>
        /// Writes rows produced by CreateDD starting at startRow, then layers fills on column H on
        /// top of the NO highlight in column O. The bands 0.7–0.8, 0.6–0.7 and below 0.6 match the
        /// COUNTIFS ranges in CreateDDSummary.
        /// </summary>
        private void CreateDDColorCoded(List<RowM> rows, int startRow, int lastRow)
        {
            string cellPatternFillEF = string.Empty;
            string cellPatternFillZE = string.Empty;
            string cellPatternFillZF = string.Empty;
            string cellPatternFillZG = string.Empty;

            // The four fills are read from cells E2–E5 of the current sheet, so the colours shown
            // there decide the band colours.
            cellPatternFillEF = excelGenerator.GetCellPatternFill("E2");
            cellPatternFillZE = excelGenerator.GetCellPatternFill("E3");
            cellPatternFillZF = excelGenerator.GetCellPatternFill("E4");
            cellPatternFillZG = excelGenerator.GetCellPatternFill("E5");

            excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), startRow));

            uint f = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
            string formulaFill = string.Format("O{0}=\"NO\"", startRow + 3);
            excelGenerator.SetConditionalFormatting(string.Format("O{0}:O{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, f, formulaFill);

            // The first rule fills H whenever the same row's column O reads YES, whatever its
            // band.
            uint g = excelGenerator.CreateDifferentialFormats("", cellPatternFillEF, false, false, 0, "0.00");
            excelGenerator.SetConditionalFormatting(string.Format("H{0}:H{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, g, string.Format("O{0}=\"YES\"", startRow + 3));

            uint h = excelGenerator.CreateDifferentialFormats("", cellPatternFillZE, false, false, 0, "0.00");
            excelGenerator.SetConditionalFormatting(string.Format("H{0}:H{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, h, string.Format("AND(H{0}>=0.7,H{0}<0.8)", startRow + 3));

            uint i = excelGenerator.CreateDifferentialFormats("", cellPatternFillZF, false, false, 0, "0.00");
            excelGenerator.SetConditionalFormatting(string.Format("H{0}:H{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, i, string.Format("AND(H{0}>=0.6,H{0}<0.7)", startRow + 3));

            uint j = excelGenerator.CreateDifferentialFormats("", cellPatternFillZG, false, false, 0, "0.00");
            // The extra test for a non-empty H keeps rows whose ratio formula returned "" from
            // matching the less-than-0.6 rule.
            excelGenerator.SetConditionalFormatting(string.Format("H{0}:H{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, j, string.Format("AND(H{0}<>\"\",H{0}<0.6)", startRow + 3));

            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$O${0}", lastRow));
        }

        /// <summary>
        /// Writes one row per building plus a TOTAL row, using formulas that refer to the detail
        /// table by sheet name, so the 'Table P2 (DD)' name must match that sheet. ddStartRow and
        /// the order of rooms must be the same ones CreateDD used, because the detail row ranges
        /// are recomputed here rather than taken from it.
        /// </summary>
        private void CreateDDSummary(List<Room> rooms, int ddStartRow)
        {
            int startingRow = excelGenerator.GetStartingRowNumber("A");
            int initialRow = startingRow;

            int startRow = ddStartRow;
            int endRow = 0;
            // Ten cells per row, mapping to columns A through J.
            int rowsCount = 10;
            List<RowM> rows = new List<RowM>();
            RowM row = null;
            string previousFloorName = string.Empty;
            int floorRoomsCount = 0;
            int floorsCount = 0;

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            for (int roomId = 0; roomId < rooms.Count; roomId++) {
                Room room = rooms[roomId];

                // Counts the floor changes in the current building; each costs two detail rows,
                // matching the blank and floor-name rows in CreateDD.
                if (!previousFloorName.Equals(room.FloorName)) {
                    previousFloorName = room.FloorName;
                    floorsCount++;
                }

                floorRoomsCount++;

                // A building closes at the last room or when the next room's building name
                // differs; short-circuiting keeps rooms[roomId + 1] from being read past the end.
                if ((roomId == rooms.Count - 1) || (!room.BuildingName.Equals(rooms[roomId + 1].BuildingName))) {
                    // Example: ddStartRow 4 and a building with 2 floors and 5 rooms gives endRow
                    // 4 + 4 + 5 = 13. Its header sits on row 4 and its rooms fill rows 5 to 13.
                    endRow = startRow + floorsCount * 2 + floorRoomsCount;
                    row = new RowM(rowsCount);
                    row.Cells.ForEach(delegate(CellM c)
                    {
                        c.Format.Font = "Arial";
                        c.Format.FontSize = 10;
                        c.Format.BorderStyle = BorderStyles.Thin;
                    });
                    // Shows the building name from the detail header row, or blank when that cell
                    // is empty.
                    row[0].Content = string.Format("=IF('Table P2 (DD)'!A{0}=\"\", \"\",'Table P2 (DD)'!A{0})", startRow);
                    row[0].Format.Borders = new bool[] { true, false, true, false };
                    row[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    row[1].Content = floorRoomsCount;
                    row[1].Format.Borders = new bool[] { true, false, true, false };
                    row[1].Format.NumberFormatId = 1;
                    // Columns C and D take the lowest and highest H ratio of the building's rows.
                    // Column E is the midpoint of those two, not the average over all rooms.
                    row[2].Content = string.Format("=MIN('Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1})", startRow + 1, endRow);
                    row[3].Content = string.Format("=MAX('Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1})", startRow + 1, endRow);
                    row[4].Content = string.Format("=(C{0}+D{0})/2", initialRow);
                    row[4].Format.Borders = new bool[] { true, false, true, false };
                    // Counts YES verdicts in the building's O range; column G then turns that
                    // count into a share of the rooms in column B.
                    row[5].Content = string.Format("=COUNTIF('Table P2 (DD)'!O{0}:'Table P2 (DD)'!O{1},\"YES\")", startRow, endRow);
                    row[5].Format.NumberFormatId = 1;
                    row[6].Content = string.Format("=F{0}/B{0}", initialRow);
                    row[6].Format.NumberFormatId = 9;
                    // Rows whose H cell holds the "" text result fall outside these numeric
                    // criteria, so blank ratios are not counted in any band.
                    row[7].Content = string.Format("=COUNTIFS('Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1},\">=0.7\", 'Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1},\"<0.8\")", startRow, endRow);
                    row[7].Format.Borders = new bool[] { true, false, true, false };
                    row[7].Format.NumberFormatId = 1;
                    row[8].Content = string.Format("=COUNTIFS('Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1},\">=0.6\", 'Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1},\"<0.7\")", startRow, endRow);
                    row[8].Format.NumberFormatId = 1;
                    row[9].Content = string.Format("=COUNTIFS('Table P2 (DD)'!H{0}:'Table P2 (DD)'!H{1},\"<0.6\")", startRow, endRow);
                    row[9].Format.Borders = new bool[] { true, false, true, false };
                    row[9].Format.NumberFormatId = 1;
                    rows.Add(row);

                    initialRow++;
                    floorRoomsCount = floorsCount = 0;
                    // Skips the one-row gap CreateDD inserts between buildings, so the next header
                    // is expected at endRow + 2 (row 15 in the example above).
                    startRow = endRow + 2;
                    previousFloorName = string.Empty;
                }
            }

            if (rooms.Count > 0) {
                row = new RowM(rowsCount);
                row.Cells.ForEach(delegate(CellM c)
                {
                    c.Format.Bold = true;
                    c.Format.Font = "Arial";
                    c.Format.FontSize = 10;
                    c.Format.BorderStyle = BorderStyles.Thin;
                });
                row[0].Content = string.Format("TOTAL", initialRow);
                row[0].Format.Borders = new bool[] { true, true, true, true };
                row[0].Format.HorizontalAlign = HorizontalStyles.Left;
                row[1].Content = string.Format("=SUM(B{0}:B{1})", startingRow, initialRow - 1);
                row[1].Format.Borders = new bool[] { true, true, true, true };
                row[1].Format.NumberFormatId = 1;
                // Columns C, D and E of the TOTAL row get borders and number formats but no
                // formula.
                row[2].Format.Borders = new bool[] { true, true, false, true };
                row[3].Format.Borders = new bool[] { false, true, true, true };
                row[3].Format.NumberFormatId = 2;
                row[4].Format.Borders = new bool[] { true, true, true, true };
                row[4].Format.NumberFormatId = 2;
                row[5].Content = string.Format("=SUM(F{0}:F{1})", startingRow, initialRow - 1);
                row[5].Format.Borders = new bool[] { true, true, false, true };
                row[5].Format.NumberFormatId = 1;
                row[6].Format.Borders = new bool[] { false, true, true, true };
                row[6].Format.NumberFormatId = 9;
                // The overall share is recomputed from the summed counts on this row rather than
                // summed from the per-building percentages.
                row[6].Content = string.Format("=F{0}/B{0}", initialRow);
                row[7].Content = string.Format("=SUM(H{0}:H{1})", startingRow, initialRow - 1);
                row[7].Format.Borders = new bool[] { true, true, true, true };
                row[7].Format.NumberFormatId = 1;
                row[8].Content = string.Format("=SUM(I{0}:I{1})", startingRow, initialRow - 1);
                row[8].Format.Borders = new bool[] { true, true, true, true };
                row[8].Format.NumberFormatId = 1;
                row[9].Content = string.Format("=SUM(J{0}:J{1})", startingRow, initialRow - 1);
                row[9].Format.Borders = new bool[] { true, true, true, true };
                row[9].Format.NumberFormatId = 1;
                rows.Add(row);
            }

            if (rows.Count > 0) {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), startingRow));
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area ends at initialRow, which is the TOTAL row here.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$J${0}", initialRow));
            }
        }
    }
}
