/*
 * Builds spreadsheet report workbooks from calculation results: a ROL sheet with a per-building
 * summary sheet, a three-sheet glare workbook, and amenity rows with conditional formatting. The
 * ROL entry points first record the sheet name, start row and area-column letters of the ROL
 * sheet, then write the ROL rows, then fill the summary sheet with formulas that point back into
 * those ROL rows. The cell formats kept in the rol…CF fields are set before any rows are written,
 * because the summary reuses them. Each workbook flow opens the report, sets up its sheets,
 * deletes the unused template sheets and saves to ReportPath.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using System.IO;
using static BridaNex.ReportHelper;


namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Takes only the Room entries from the list, then fills the ROL sheet and its summary. The
        /// row index, sheet name and column letters are read before the overload writes any rows,
        /// so the summary formulas can point at where the ROL data begins.
        /// </summary>
        protected virtual void CreateROL(List<ComputableEntity> rooms)
        {
            var selectedRooms = rooms.OfType<Room>().ToList();

            string groupName = AddGroupName(CalculationType.ROL, "ROL");
            OpenReport(groupName, false);

            int rolSheetIndex = ExcelSheetIndicesByCalcType["ROL"];
            int rolEfzSheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];

            excelGenerator.SetupNewSheet(rolSheetIndex);

            DefineROLColumnHeaders();

            // These four formats live in fields, so they must be assigned before the ROL rows and
            // the summary are written; CreateROLEFZSummary uses rolNormalFieldCF for every
            // building row.
            rolExistingRatioCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, _existingColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolProposedRatioCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, _proposedColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolTotalEfzCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolNormalFieldCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            // This is the ROL sheet's first data row, passed on as rolStartRow;
            // GetTotalEfzRowInBuilding counts the first building's total row from it.
            int currentDataRowIndex = excelGenerator.CurrentRowIndex;

            string currentSheetName = excelGenerator.GetCurrentSheetName();

            string cellAddress = excelGenerator.HeaderRow[(int)PdfHeaders47p1.EfzSqM].Letter;

            string footCellAddress = excelGenerator.HeaderRow[(int)PdfHeaders47p1.EfzSqFt].Letter;

            // Create ROL sheet
            CreateROL(selectedRooms, true, false, CalculationType.ROL);

            // The summary rows are written after the summary sheet is selected by its index.
            excelGenerator.GetSheet(rolEfzSheetIndex);

            CreateROLEFZSummary(selectedRooms, currentSheetName, currentDataRowIndex, cellAddress, footCellAddress);

            excelGenerator.DeleteUnusedSheets(new[] { rolSheetIndex, rolEfzSheetIndex });

            SaveReport(ReportPath);
        }

        /// <summary>
        /// Same flow as CreateROL, but it registers the ROL_DF group and passes
        /// CalculationType.ROLDF; it uses the same ROL and ROL-Summary sheet indices.
        /// </summary>
        protected void CreateROL_DF(List<ComputableEntity> rooms)
        {
            var selectedRooms = rooms.OfType<Room>().ToList();

            string groupName = AddGroupName(CalculationType.ROLDF, "ROL_DF");
            OpenReport(groupName, false);

            int rolSheetIndex = ExcelSheetIndicesByCalcType["ROL"];
            int rolEfzSheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];


            excelGenerator.SetupNewSheet(rolSheetIndex);

            DefineROLColumnHeaders();

            rolExistingRatioCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, _existingColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolProposedRatioCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, _proposedColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolTotalEfzCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            rolNormalFieldCF = new ReportGenerator.CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);

            int currentDataRowIndex = excelGenerator.CurrentRowIndex;

            string currentSheetName = excelGenerator.GetCurrentSheetName();

            string cellAddress = excelGenerator.HeaderRow[(int)PdfHeaders47p1.EfzSqM].Letter;

            string footCellAddress = excelGenerator.HeaderRow[(int)PdfHeaders47p1.EfzSqFt].Letter;

            // Create ROL sheet
            CreateROL(selectedRooms, true, false, CalculationType.ROLDF);

            excelGenerator.GetSheet(rolEfzSheetIndex);

            CreateROLEFZSummary(selectedRooms, currentSheetName, currentDataRowIndex, cellAddress, footCellAddress);

            excelGenerator.DeleteUnusedSheets(new[] { rolSheetIndex, rolEfzSheetIndex });

            SaveReport(ReportPath);
        }
        /// <summary>
        /// Does nothing for an empty list. Otherwise the first room's Tag must hold the glare
        /// tuple; if it does not, the `as` cast yields null and the next line throws.
        /// </summary>
        private void CreateGlareCIE(List<ComputableEntity> rooms)
        {
            if (rooms.HasNoElement()) return;

            var details = rooms.First().Tag as Tuple<List<GlareDetail>, double[,], ImageDetails>;

            var glareDetails = details.Item1;
            var hourlySunlightWeights = details.Item2;
            var simulationSetting = details.Item3;
            // Glare from the sun is reported as Yes only when both settings flags are set.
            var isGlareFromSun = simulationSetting.GlareDirSun && simulationSetting.IncludeDirectGlareFromSun;
            // Fills the text placeholders with the simulation settings before the report is
            // opened.
            TagsToReplaceByValue["<Age>"] = $"{simulationSetting.GlareAge}";
            TagsToReplaceByValue["<GlareFromSun>"] = isGlareFromSun ? "Yes" : "No";
            TagsToReplaceByValue["<VeilingThreshold>"] = simulationSetting.GlareVeilingThreshold.ToString();
            TagsToReplaceByValue["<IgnoreAboveThirty>"] = simulationSetting.IgnoreGlareOutSide30Degrees ? "Yes" : "No";
            int potentialGlareSheetIndex = ExcelSheetIndicesByCalcType["PotentialGlare"];
            int veilingLuminanceSheetIndex = ExcelSheetIndicesByCalcType["VeilingLuminance"];
            int potentialGlareSummarySheetIndex = ExcelSheetIndicesByCalcType["PotentialGlareSummary"];

            ReportFolder = simulationSetting.Folder;

            // Projectinformation entfernt --> alle auf Default "" gesetzt
            ProjectName = ModelName = ProjectNo = "";

            OpenReport(simulationSetting.Name, false);

            //Potential Glare (Initial Glare)
            excelGenerator.SetupNewSheet(potentialGlareSheetIndex);
            DefinePotentialGlareColumnHeaders();
            // The summaries come from the potential glare sheet and feed the summary sheet, so the
            // potential glare sheet has to be built first.
            var summaries = CreatePotentialGlare(glareDetails, hourlySunlightWeights, isGlareFromSun);

            //Veiling Luminance
            excelGenerator.SetupNewSheet(veilingLuminanceSheetIndex);
            DefineVeilingLuminanceColumnHeaders();
            CreateVeilingLuminance(glareDetails, hourlySunlightWeights, simulationSetting, isGlareFromSun);

            //Glare Summary
            excelGenerator.SetupNewSheet(potentialGlareSummarySheetIndex);
            CreatePotentialGlareSummary(glareDetails, hourlySunlightWeights, simulationSetting, summaries);

            excelGenerator.DeleteUnusedSheets(new[] { potentialGlareSheetIndex, veilingLuminanceSheetIndex, potentialGlareSummarySheetIndex });

            // Check if file is open or in use
            bool reportNameChanged = false;
            // If the old report cannot be deleted with an IOException, for example because the
            // file is open elsewhere, ReportName gets a local-time suffix in the form
            // -yyyy-MM-dd-HH-mm-ss before saving. Only IOException is caught; any other exception
            // from File.Delete propagates.
            try
            {
                if (File.Exists(ReportPath))
                {
                    File.Delete(ReportPath);
                }
            }
            catch (IOException)
            {
                reportNameChanged = true;
            }

            if (reportNameChanged)
            {
                ReportName += DateTime.Now.ToString("-yyyy-MM-dd-HH-mm-ss");
            }

            SaveReport(ReportPath);
        }

        /// <summary>
        /// Merges the print-area cells from the current row through two rows below it. It then
        /// writes the building name in column key 2 and adds two empty rows, so the header fills
        /// the merged block.
        /// </summary>
        protected virtual void AddBuildingNameRows(string buildingName)
        {
            //merge building name area
            excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex + 2,
           true, BorderStyles.Thin);

            excelGenerator.StartCurrentDataRow();
            excelGenerator.AddDataToColumn(2, buildingName, buildingNameCF, CellBorder.ALL);
            excelGenerator.AppendCurrentDataRow();
            excelGenerator.InsertEmptyDataRow(2);
        }

        /// <summary>
        /// Writes amenity results grouped by building, then by floor. Each room with an
        /// AMENITYResultDetails result gets two rows: area values, then percentages. A room with no
        /// such result writes nothing. The numbers passed to AddDataToColumn are header keys, not
        /// sheet column positions.
        /// </summary>
        protected void CreateAmenity(List<Amenity> amnts)
        {
            var results = CalculationResults.GetInstance(CalculationType.AMENITY, Regulation, "meter");

            var headerRow = excelGenerator.HeaderRow;

            foreach (var rRoom in amnts.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = rRoom.Cast<Amenity>().ToList();

                #region Building Row

                AddBuildingNameRows(buildingRooms[0].BuildingName);

                #endregion

                #region Room Lines

                foreach (var room in buildingRooms.GroupBy(groupRoomsByFloorName))
                {
                    var floorRooms = room.Cast<Amenity>().ToList();

                    for (int rIndex = 0; rIndex < floorRooms.Count; rIndex++)
                    {
                        var selectedRoom = floorRooms[rIndex];

                        // A null result (or one of another type) skips the room, so that room adds
                        // no rows and no merges.
                        var amenityResult = results.GetResultDetails(selectedRoom, SelfTest) as AMENITYResultDetails;

                        if (amenityResult != null)
                        {
                            var startRowIndex = excelGenerator.CurrentRowIndex;

                            excelGenerator.StartCurrentDataRow(onlyDataPart);

                            // The floor name goes only on the floor's first room (rIndex 0). If
                            // that room has no result, the floor name is not written for that
                            // floor.
                            if (rIndex == 0) excelGenerator.AddDataToColumn(2, selectedRoom.FloorName);

                            excelGenerator.AddDataToColumn(3, selectedRoom.Name);

                            excelGenerator.AddDataToColumn(51, "Area m2");

                            excelGenerator.AddDataToColumn(10, amenityResult.amenityArea);

                            excelGenerator.AddDataToColumn(300, CreateCellValue(amenityResult.Existing, 0d, "N/R"));

                            excelGenerator.AddDataToColumn(301, CreateCellValue(amenityResult.Proposed, 0d, "N/R"));

                            excelGenerator.AddDataToColumn(302, CreateCellValue(amenityResult.Ratio, 0d, "N/A"));

                            excelGenerator.AddDataToColumn(304, amenityResult.YesOrNoText);

                            excelGenerator.AddDataToColumn(306, amenityResult.CalcDateTime);

                            excelGenerator.AddDataToColumn(307, amenityResult.Version);

                            excelGenerator.AddDataToColumn(308, amenityResult.CalcMethod);

                            excelGenerator.AppendCurrentDataRow();

                            //Second Line
                            excelGenerator.StartCurrentDataRow(onlyDataPart);
                            excelGenerator.AddDataToColumn(51, "Percentage");
                            excelGenerator.AddDataToColumn(
                                300,
                                CreateCellValue(amenityResult.litAreaExPercent, 0d, "N/A"),
                                null, CellBorder.None, 9, _existingColor);

                            excelGenerator.AddDataToColumn(
                                301,
                                CreateCellValue(amenityResult.litAreaPrPercent, 0d, "N/A"),
                                null, CellBorder.None, 9, _proposedColor);

                            excelGenerator.AppendCurrentDataRow();

                            // Merge floor and room names
                            excelGenerator.MergeCells(2, startRowIndex, 2, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(3, startRowIndex, 3, excelGenerator.PreviousRowIndex);

                            // Add borders around typology and value cells.
                            excelGenerator.AddOutlineBorder(headerRow[51].Index, startRowIndex,
                                headerRow[301].Index, excelGenerator.PreviousRowIndex);

                            // The ratio and the yes/no text are single values per room, so their
                            // cells are merged across both rows.
                            excelGenerator.MergeCells(302, startRowIndex, 302, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(304, startRowIndex, 304, excelGenerator.PreviousRowIndex);
                        }
                    }
                }
                #endregion

            }

            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            // The grey rule covers the yes/no column from the first data row down to MaxRowsCount.
            // With StartRowIndex 5 and letter H, the range is H6:H{MaxRowsCount} and the formula
            // is $H6="NO". The row is relative, so each row checks its own cell, and Excel's
            // case-insensitive comparison also matches "No".
            string letter = headerRow[304].Letter;
            string conditionalFormattingRange = $"{letter}{excelGenerator.StartRowIndex + 1}:{letter}{MaxRowsCount}";

            //Hintergrundfarbe der zu überprüfenden Region
            uint differentialFormatId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false, 0, "General");

            //die einzelne Zelle überprüfen, ob Wert gleich "No" ist
            string formulaText = $"${letter}{excelGenerator.StartRowIndex + 1}=\"NO\"";

            excelGenerator.SetConditionalFormatting(
                conditionalFormattingRange,
                DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression,
                differentialFormatId, formulaText);
        }

        /// <summary>
        /// Counts three rows before a building's rooms and five rows per room. For example, first
        /// row 10 with 4 rooms gives 10 + 3 + 20 = 33. It is virtual so a layout with other row
        /// counts can override it.
        /// </summary>
        protected virtual int GetTotalEfzRowInBuilding(int buildingFirstRow, int buildingRoomCount)
        {
            // Get the row containing total efz in each building
            return buildingFirstRow + 3 + 5 * buildingRoomCount;
        }

        /// <summary>
        /// Writes one summary row per run of consecutive rooms with the same building name, plus a
        /// Total row. Rooms must be grouped by building, because a building split into two runs
        /// yields two rows. An empty list throws at rooms[0].
        /// </summary>
        protected virtual void CreateROLEFZSummary(List<Room> rooms, string rolSheetName, int rolStartRow,
            string efzSqMColLetter, string efzSqFtColLetter)
        {
            int rolCellOrder = 0;

            int rowDataSize = 3;

            int startingRowNumber = excelGenerator.GetStartingRowNumber("A");
            int rolEFZRow = startingRowNumber;

            string buildingName = rooms[0].BuildingName;

            int buildingRoomCount = 0;

            int buildingFirstRow = rolStartRow;

            var rows = new List<RowM>();

            // The loop runs one past the end with a null room, so the last building's row is still
            // flushed.
            for (int rIndex = 0; rIndex <= rooms.Count; rIndex++)
            {
                var room = rIndex < rooms.Count ? rooms[rIndex] : null;

                // Worked example: with rolStartRow 10, building A with 2 rooms gets its total at
                // 10 + 3 + 10 = 23. The next building then starts at 23 + 3 = 26, and with 1 room
                // its total is at 26 + 3 + 5 = 34.
                if (rIndex == rooms.Count || !buildingName.Equals(room.BuildingName))
                {
                    int totalEfzRow = GetTotalEfzRowInBuilding(buildingFirstRow, buildingRoomCount);

                    var rEfzRow = new RowM(rowDataSize);
                    rEfzRow.Cells[rolCellOrder].Content = buildingName;
                    // The IF returns an empty string when the ROL total cell is blank, so an empty
                    // total does not show as 0. The sheet name is quoted so names with spaces
                    // still resolve.
                    rEfzRow.Cells[rolCellOrder + 1].Content =
                        $"=IF('{rolSheetName}'!{efzSqMColLetter}{totalEfzRow}=\"\", \"\",'{rolSheetName}'!{efzSqMColLetter}{totalEfzRow})";

                    rEfzRow.Cells[rolCellOrder + 2].Content =
                        $"=IF('{rolSheetName}'!{efzSqFtColLetter}{totalEfzRow}=\"\", \"\",'{rolSheetName}'!{efzSqFtColLetter}{totalEfzRow})";
                    rEfzRow.Cells[rolCellOrder].Format = rolNormalFieldCF;
                    rEfzRow.Cells[rolCellOrder + 1].Format = rolNormalFieldCF;
                    rEfzRow.Cells[rolCellOrder + 2].Format = rolNormalFieldCF;
                    rolEFZRow++;
                    buildingRoomCount = 0;
                    buildingFirstRow = totalEfzRow + 3;

                    rows.Add(rEfzRow);

                    if (rIndex < rooms.Count) buildingName = room.BuildingName;
                }

                // The count is reset inside the flush above and then raised here, so the room that
                // starts a new building counts as that building's first.
                if (room != null) buildingRoomCount++;
            }

            // This is true for any non-empty list, because the final pass always adds a row.
            if (rows.Count > 0)
            {
                // With data starting at row 4 and three buildings, rolEFZRow is 7. The sums are
                // B4:B6 and C4:C6, and after the increment below the print area ends at C7, the
                // Total row.
                int footStartRow = rolEFZRow - 1;

                var rFootRow = new RowM(rowDataSize);

                string fontName = FontName;

                excelGenerator.InsertFont(fontName, 11, true, false, "FFF79646");

                rFootRow.Cells[rolCellOrder].Content = "Total";
                rFootRow.Cells[rolCellOrder].Format.SetFonts(fontName, 11, true, false, "FFF79646");

                rFootRow.Cells[rolCellOrder + 1].Content = $"=SUM(B{startingRowNumber}:B{footStartRow})";
                rFootRow.Cells[rolCellOrder + 1].Format.SetFonts(fontName, 11, true, false, "FFF79646");

                rFootRow.Cells[rolCellOrder + 2].Content = $"=SUM(C{startingRowNumber}:C{footStartRow})";
                rFootRow.Cells[rolCellOrder + 2].Format.SetFonts(fontName, 11, true, false, "FFF79646");

                rows.Add(rFootRow);

                footStartRow++;

                // Restyles the header block from row 2 down to the row above the data, over the
                // three summary columns.
                if (IsHeaderFontChanged)
                {
                    string headerStartColumn = GetLetterFor(rolCellOrder);
                    string headerEndColumn = GetLetterFor(rolCellOrder + rowDataSize - 1);

                    excelGenerator.ChangeHeaderFontStyles($"{headerStartColumn}2", $"{headerEndColumn}{startingRowNumber - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                excelGenerator.CreateRows(rows, $"{GetLetterFor(rolCellOrder)}{startingRowNumber}");

                excelGenerator.SetPagePrintArea("$A$1", $"$C${footStartRow}");
            }
        }

        /// <summary>
        /// Returns NO when Result is below passValue and Proposed minus Result exceeds tolValue;
        /// otherwise it returns YES. Both cells are read four rows below the current row. For
        /// example, Result 0.7, Proposed 0.8, pass 0.8 and tol 0.05 give NO. The invariant culture
        /// keeps the decimal point, so numbers are written as 0.8 and not 0,8.
        /// </summary>
        protected virtual string GetRolMeetsCriteriaFormula(Dictionary<int, BridaNex.ColumnInfo> headerRow, double passValue, double tolValue)
        {
            return FormattableString.Invariant($"=IF(AND({headerRow[(int)PdfHeaders47p1.Result].Letter}{excelGenerator.CurrentRowIndex + 4}<{passValue},({headerRow[(int)PdfHeaders47p1.Proposed].Letter}{excelGenerator.CurrentRowIndex + 4}-{headerRow[(int)PdfHeaders47p1.Result].Letter}{excelGenerator.CurrentRowIndex + 4})>{tolValue}),\"NO\",\"YES\")");
        }

        /// <summary>
        /// Sets the font and fill from the start-corner column, three rows below StartRowIndex, to
        /// the end-corner column at the current row.
        /// </summary>
        protected virtual void SetFontsForInternalEFZ(Dictionary<int, BridaNex.ColumnInfo> headerRow)
        {
            excelGenerator.SetCellsFont($"{headerRow[(int)PdfHeaders47p1.WhiteStartCorner].Letter}{excelGenerator.StartRowIndex + 3}",
                $"{headerRow[(int)PdfHeaders47p1.WhiteEndCorner].Letter}{excelGenerator.CurrentRowIndex}",
                FontName, 11, false, false, "FF000000", "FFFFFF99");
        }
    }
}
