/*
 * Builds one worksheet section that lists windows grouped by building and then by floor, one row
 * per window, across fifteen columns A to O. The row list is assembled in memory while a running
 * row counter tracks the sheet row each entry will land on, so that the YES/NO formulas can point
 * at their own row. The list is then written in one call starting at the generator's first free
 * row in column A. After that come the conditional formatting for "NO" results, the project tag
 * replacement and the print area. The method reads the class's apshResults, wpshResults, winBll
 * and excelGenerator state and changes the generator's state.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Returns the rows it wrote. startRow is the first sheet row used and lastRow is the last
        /// one. With an empty list nothing is written and lastRow ends as startRow - 1. Windows
        /// must already be sorted by building, then floor, then room, because each grouping step
        /// only compares a window with the one before it.
        /// </summary>
        private List<RowM> CreateAPSHSelfTest(List<Window> wins, out int startRow, out int lastRow)
        {
            // currentRow always holds the sheet row number that the next row added to the list
            // will take. The formulas built below depend on it staying in step with rows.Add.
            int firstRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = firstRow;
            startRow = firstRow;
            // Column layout, A to O: room, property type, description, image link, room type,
            // orientation, window annual, window winter, room annual, room winter, an unbordered
            // spacer (K), then the four YES/NO tests in L to O.
            int width = 15;
            List<RowM> rows = new List<RowM>();
            RowM floorRow = new RowM(width);
            // Both start empty, so the first window always opens a building header and a floor
            // header, unless its building or floor name is itself empty.
            string currentBuilding = string.Empty;
            string currentFloor = string.Empty;
            // Registers the bold and regular black Arial 10 fonts that the header and data cell
            // formats below use.
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");
            // These criteria give the PassTarget thresholds that are written into the YES/NO
            // formulas. With an "as" cast, a criterion of another type becomes null here.
            APSHBRECriterion apshCriterion = apshResults.Criterion as APSHBRECriterion;
            WPSHBRECriterion wpshCriterion = wpshResults.Criterion as WPSHBRECriterion;
            // Image format setting passed on to the image path lookup for every window's
            // hyperlink.
            string imageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            for (int i = 0; i < wins.Count; i++)
            {
                Window window = wins[i];
                if (!currentBuilding.Equals(window.BuildingName))
                {
                    // This is true once any row has been added, which means a building has already
                    // been written. A spacer row with the last floor row's formats is added to
                    // close that building off before the next header.
                    if (currentRow > firstRow)
                    {
                        floorRow = new RowM(floorRow);
                        rows.Add(floorRow);
                        currentRow++;
                    }
                    // Building header row on a grey fill. Most cells have the second and fourth
                    // border flags set. The first and third flags mark where each bordered block
                    // starts and ends (A–F, G–H, I–J, L–O), and column K has none.
                    RowM buildingRow = new RowM(width);
                    buildingRow[0].Content = window.BuildingName;
                    buildingRow[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    buildingRow[1].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[2].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[3].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[4].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[5].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[6].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[7].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[8].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[9].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    // Column K stays borderless and white in header rows, which keeps a gap
                    // between the results block and the pass/fail block.
                    buildingRow[10].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[11].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[12].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[13].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    buildingRow[14].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    rows.Add(buildingRow);
                    currentRow++;
                    // The floor is reset so the first window of a new building always starts a
                    // floor header, even when its floor name matches the last floor of the
                    // previous building.
                    currentFloor = string.Empty;
                    currentBuilding = window.BuildingName;
                }
                // The floor comes from the attached room when there is one, and falls back to the
                // window's own floor when there is not.
                string floorName = ((window.Room == null) ? window.FloorName : window.Room.FloorName);
                // A floor change adds two rows: a blank formatted row, then a title row with the
                // floor name. That is why currentRow moves by 2 below.
                if (!currentFloor.Equals(floorName))
                {
                    // floorRow is kept after this block. The building-change branch copies it as
                    // the spacer row that closes a building.
                    floorRow = new RowM(width);
                    floorRow[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[6].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[7].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[8].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[9].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[10].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    // Columns L to O use a light yellow fill, which marks the pass/fail block here
                    // and in every window row.
                    floorRow[11].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[13].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    floorRow[14].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    rows.Add(floorRow);
                    // The title row is built from the blank floor row so that it carries the same
                    // column formats. Only column A then gets the floor name, left aligned and
                    // bold.
                    RowM floorTitleRow = new RowM(floorRow);
                    floorTitleRow[0].Content = floorName;
                    floorTitleRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floorTitleRow[0].Format.Bold = true;
                    rows.Add(floorTitleRow);
                    // The two rows added above are counted, so that the next window row's number
                    // matches its formulas.
                    currentRow += 2;
                    currentFloor = floorName;
                }
                // Columns I, J, M and O of this row stay empty unless this window turns out to be
                // the last one of its room, as checked further down.
                RowM windowRow = new RowM(width);
                List<CellM> cells = windowRow.Cells;
                // Windows without a room show "No room attached" in A, B, C and E. Null room text
                // fields show as empty strings, and non-null ones are upper-cased.
                cells[0].Content = ((window.Room == null) ? "No room attached" : window.Room.Name);
                cells[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cells[1].Content = ((window.Room == null) ? "No room attached" : ((window.Room.PropertyType == null) ? "" : window.Room.PropertyType.ToUpper()));
                cells[1].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[1].Format.HorizontalAlign = HorizontalStyles.Left;
                cells[2].Content = ((window.Room == null) ? "No room attached" : ((window.Room.Description == null) ? "" : window.Room.Description.ToUpper()));
                cells[2].Format.HorizontalAlign = HorizontalStyles.Left;
                // Takes the first path returned for this window's APSH image. The link formula in
                // column D shows the window name and opens that file.
                string filePath = winBll.GetImageFilePath(window, CalculationType.APSH, base.BriroliaImageFolder, imageFormat)[0];
                cells[3].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}\")", filePath, window.Name);
                cells[2].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[3].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[3].Format.HorizontalAlign = HorizontalStyles.Left;
                cells[4].Content = ((window.Room == null) ? "No room attached" : ((window.Room.RoomType == null) ? "" : window.Room.RoomType.ToUpper()));
                cells[4].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[4].Format.HorizontalAlign = HorizontalStyles.Left;
                // Column F is decided only by IsNorthFacing, so any window that is not north
                // facing reads "Southerly".
                cells[5].Content = (window.IsNorthFacing ? "Northerly" : "Southerly");
                cells[5].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                // A negative proposed value shows "N/R". Otherwise the value is truncated to an
                // int, so 12.9 becomes 12, and shown with number format 1.
                cells[6].Content = ((!(window.SunlightAnnualProposed < 0f)) ? ((object)(int)window.SunlightAnnualProposed) : (cells[6].Content = "N/R"));
                cells[6].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[6].Format.NumberFormatId = 1;
                cells[7].Content = ((!(window.SunlightWinterProposed < 0f)) ? ((object)(int)window.SunlightWinterProposed) : (cells[7].Content = "N/R"));
                cells[7].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[7].Format.NumberFormatId = 1;
                cells[8].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[9].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                // The test formula refers to this same row, because currentRow has not been
                // incremented yet. Example: with the first data row at 8 and a target of 25, L8
                // becomes =IF(G8>=25,"YES","NO"). A negative value shows "N/A" in place of a
                // formula.
                cells[11].Content = ((window.SunlightAnnualProposed < 0f) ? "N/A" : string.Format("=IF(G{0}>={1},\"YES\",\"NO\")", currentRow, apshCriterion.PassTarget));
                cells[11].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                // Same as column L, but checks the winter value in H against the WPSH target.
                cells[13].Content = ((window.SunlightWinterProposed < 0f) ? "N/A" : string.Format("=IF(H{0}>={1},\"YES\",\"NO\")", currentRow, wpshCriterion.PassTarget));
                cells[13].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                cells[14].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                rows.Add(windowRow);
                currentRow++;
                // Room-level values go only on the last window of each run of consecutive windows
                // in the same room. That is the last window in the list, or one whose next window
                // has no room or a different room id. Example: W1 and W2 in room R, then W3 in
                // room S: the room columns fill on the W2 and W3 rows only.
                if (window.Room != null && (i == wins.Count - 1 || wins[i + 1].Room == null || window.Room.IsUniqueIdNotSameAs(wins[i + 1].Room.UniqueId)))
                {
                    Room room = window.Room;
                    cells[8].Content = ((!(room.SunlightAnnualPr < 0f)) ? ((object)(int)room.SunlightAnnualPr) : (cells[8].Content = "N/R"));
                    cells[8].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    cells[8].Format.NumberFormatId = 1;
                    cells[9].Content = ((!(room.SunlightWinterPr < 0f)) ? ((object)(int)room.SunlightWinterPr) : (cells[9].Content = "N/R"));
                    cells[9].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    cells[9].Format.NumberFormatId = 1;
                    // currentRow was already incremented for this row, so currentRow - 1 is this
                    // row's number. Example: row 8 gives =IF(I8>=target,"YES","NO").
                    cells[12].Content = ((room.SunlightAnnualPr < 0f) ? "N/A" : string.Format("=IF(I{0}>={1},\"YES\",\"NO\")", currentRow - 1, apshCriterion.PassTarget));
                    cells[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    cells[14].Content = ((room.SunlightWinterPr < 0f) ? "N/A" : string.Format("=IF(J{0}>={1},\"YES\",\"NO\")", currentRow - 1, wpshCriterion.PassTarget));
                    cells[14].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                }
            }
            // If no window was given, nothing is written to the sheet and no formatting or print
            // area is set.
            if (rows.Count > 0)
            {
                // Sets the fourth border flag on every cell of the final row, so the table ends
                // with a closing border.
                rows[rows.Count - 1].Cells.ForEach(delegate (CellM c)
                {
                    c.Format.Borders[3] = true;
                });
                // Column K stays borderless even on the final row, which keeps the gap between the
                // two blocks.
                rows[rows.Count - 1].Cells[10].Format.Borders[3] = false;
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;
                // Writes all rows in one pass, starting from the starting row in the first column.
                excelGenerator.CreateRows(rows, $"{GetLetterFor(0)}{firstRow}");
                // Creates a differential format with bold red text on the same yellow fill, for
                // use by the conditional rules.
                uint fontColor = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0u, "General");
                // firstRow + 3 is the first possible window row, after the building header, blank
                // floor row and floor title. The rule's reference is relative to the top cell of
                // the range, so each cell in L through to MaxRowsCount is tested against its own
                // "NO" value. The next three lines do the same for M, N and O.
                excelGenerator.SetConditionalFormatting($"L{firstRow + 3}:L{MaxRowsCount}", ConditionalFormatValues.Expression, fontColor, $"L{firstRow + 3}=\"NO\"");
                excelGenerator.SetConditionalFormatting($"M{firstRow + 3}:M{MaxRowsCount}", ConditionalFormatValues.Expression, fontColor, $"M{firstRow + 3}=\"NO\"");
                excelGenerator.SetConditionalFormatting($"N{firstRow + 3}:N{MaxRowsCount}", ConditionalFormatValues.Expression, fontColor, $"N{firstRow + 3}=\"NO\"");
                excelGenerator.SetConditionalFormatting($"O{firstRow + 3}:O{MaxRowsCount}", ConditionalFormatValues.Expression, fontColor, $"O{firstRow + 3}=\"NO\"");
                // Replaces the project information tags in the sheet with the values in
                // TagsToReplaceByValue.
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area runs from A1 to column O on the last row written, which is
                // currentRow - 1.
                excelGenerator.SetPagePrintArea("$A$1", $"$O${currentRow - 1}");
            }
            // This is the last row used, or firstRow - 1 when no rows were written.
            lastRow = currentRow - 1;
            return rows;
        }
    }
}
