/*
 * Builds the SE (hours and rating) part of the default Excel report. CreateSE groups rooms by
 * building, then by floor or room attribute, and writes one row per window plus a closing room
 * row. It collects each room's SE result into one BuildingResult per building and, for rooms with
 * a description, into results named building###description (building###floor###description when
 * SortByAttributeOrderIndex is 1), and returns both lists. CreateSESummary turns such a list into
 * one row of rating counts per entry plus a total row. With unitSummary set, it splits the ###
 * name back apart, so both methods depend on the same SortByAttributeOrderIndex value.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        #region Properties


        #endregion Properties

        #region CreateSESummary

        /// <summary>
        /// Column layout per result row: A name, B attribute, C room count, D High, E Medium or
        /// Yes, F Minimum, G Failed or No, and H a formula summing D to F. rowIndex follows the
        /// sheet row each result will land on, so the formulas written here point at the right
        /// cells once CreateRows places allRows from startRowIndex down.
        /// </summary>
        protected void CreateSESummary(List<BuildingResult> buildingResults, bool unitSummary = false)
        {
            int iFirstCellIndex = 0;
            int startRowIndex = excelGenerator.GetStartingRowNumber("A");
            int rowIndex = startRowIndex;
            int columnsCount = 8;
            RowM row;
            List<CellM> cells;
            List<RowM> allRows = new List<RowM>();
            int SortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            int passingUnitsCount = 0;
            foreach (var br in buildingResults)
            {
                row = new RowM(columnsCount);
                cells = row.Cells;

                // Starts at 1 because cell 0 gets its own format once the name is known.
                for (int icell = 1; icell < columnsCount; icell++)
                {
                    cells[icell].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", summaryFontSize, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);
                }
                string attribute = "";
                var buildingName = br.Name;
                if (unitSummary)
                {
                    // For example, "Block A###Level 1###Flat 3" with SortByAttributeOrderIndex 1
                    // gives name "Block A" and attribute "Level 1 Flat 3". A name without "###"
                    // leaves groups with one element, and groups[1] throws.
                    var groups = br.Name.Split(new string[] { "###" }, StringSplitOptions.None).ToList();
                    buildingName = groups[0];
                    attribute = SortByAttributeOrderIndex == 1 ? groups[1] + " " + groups[2] : groups[1];
                }
                // Cast throws if any stored SE entry is not an SEResultDetails.
                List<SEResultDetails> bResults = br.EntitiesResults[CalculationType.SE].Cast<SEResultDetails>().ToList();
                cells[0].Content = buildingName;
                cells[0].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "", summaryFontSize, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
                cells[1].Content = attribute;
                cells[2].Content = bResults.Count;
                cells[3].Content = bResults.Count(rd => rd.ProposedRating == "High");
                // Medium and Yes share column E, and Failed and No share column G, so one layout
                // serves regulations using either rating set. Ratings outside these strings, such
                // as "N/R", count only in column C.
                cells[4].Content = bResults.Count(rd => rd.ProposedRating == "Medium" || rd.ProposedRating == "Yes");
                cells[5].Content = bResults.Count(rd => rd.ProposedRating == "Minimum");
                var failedUnits = bResults.Count(rd => rd.ProposedRating == "Failed" || rd.ProposedRating == "No");
                cells[6].Content = failedUnits;
                // Kept as a formula so the passing count follows any later edit of D to F; for
                // sheet row 5 it reads =SUM(D5, E5, F5).
                cells[7].Content = string.Format("=SUM(D{0}, E{0}, F{0})", rowIndex);
                // A unit passes when at least one of its rooms has a passing rating (the row's H),
                // for example 3 rooms with 2 failed counts as passing; rooms never calculated (N/R)
                // pass no unit.
                if (bResults.Count - failedUnits - bResults.Count(rd => rd.ProposedRating == "N/R") > 0)
                {
                    passingUnitsCount++;
                }
                allRows.Add(row);
                rowIndex++;
            }
            // With no results, no total row, hidden columns, header restyling, rows or print area
            // are produced.
            if (allRows.Count > 0)
            {
                var topRow = new RowM(columnsCount);
                for (int icell = 0; icell < columnsCount; icell++)
                {
                    topRow.Cells[icell].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);
                }

                topRow[0].Content = "Total";
                // Sums run from the first data row to rowIndex - 1, the last one; starting at row
                // 4 with three results gives =SUM(C4:C6), and the total row itself lands on row 7,
                // the current rowIndex.
                topRow[2].Content = string.Format("=SUM(C{0}:C{1})", startRowIndex, rowIndex - 1);
                topRow[3].Content = string.Format("=SUM(D{0}:D{1})", startRowIndex, rowIndex - 1);
                topRow[4].Content = string.Format("=SUM(E{0}:E{1})", startRowIndex, rowIndex - 1);
                topRow[5].Content = string.Format("=SUM(F{0}:F{1})", startRowIndex, rowIndex - 1);
                topRow[6].Content = string.Format("=SUM(G{0}:G{1})", startRowIndex, rowIndex - 1);
                topRow[7].Content = string.Format("=SUM(H{0}:H{1})", startRowIndex, rowIndex - 1);
                allRows.Add(topRow);

                if (unitSummary)
                {
                    //adding 3 empty rows
                    var emptyRow = new RowM(columnsCount);
                    // The same RowM instance is added three times, so the summary row falls on
                    // rowIndex + 4, the row merged below.
                    allRows.Add(emptyRow);
                    allRows.Add(emptyRow);
                    allRows.Add(emptyRow);

                    var summaryRow = new RowM(columnsCount);

                    var headerFillColor = GetHexColor(0x53, 0x8e, 0xd5);
                    excelGenerator.InsertFont(ExcelBase.FontName, summaryFontSize, true, false, "FFFFFFFF");

                    summaryRow[0].Content = "Total Units";
                    summaryRow[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FFFFFFFF", headerFillColor, VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 0);
                    // Each entry of buildingResults is one unit here, so the entry count is the
                    // unit total.
                    summaryRow[1].Content = buildingResults.Count;
                    summaryRow[1].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);

                    // The label moves to column C for BREEAM because columns E to H are hidden
                    // for that regulation below.
                    var column = 4;
                    if (Regulation == Regulations.BREEAM)
                    {
                        column = 2;
                    }
                    // Column 4 is E, the first cell of the E:G merge below; columns F and G only
                    // receive the matching fill so the merged block looks uniform.
                    summaryRow[column].Content = "Total Units With At Least 1 Room Passing";
                    summaryRow[column].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FFFFFFFF", headerFillColor, VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 0);
                    summaryRow[5].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FFFFFFFF", headerFillColor, VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 0);
                    summaryRow[6].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FFFFFFFF", headerFillColor, VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 0);
                    // Counted in the row loop, so it matches the per-row test rather than summing
                    // column H.
                    summaryRow[7].Content = passingUnitsCount;
                    summaryRow[7].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", summaryFontSize, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 1);
                    allRows.Add(summaryRow);

                    excelGenerator.Merge(string.Format("E{0}", rowIndex + 4), string.Format("G{0}", rowIndex + 4));
                }
                else
                {
                    excelGenerator.HideColumnsByIndex(new HashSet<int> { 2 });
                }
                if (Regulation == Regulations.BREEAM)
                {
                    excelGenerator.HideColumnsByIndex(new HashSet<int> { 4, 5, 6, 7 });
                }


                if (IsHeaderFontChanged)
                {
                    // Covers columns A to H (index 0 to 7) from row 2 to the row just above the
                    // data.
                    var start = ReportHelper.GetLetterFor(iFirstCellIndex);
                    var end = ReportHelper.GetLetterFor(iFirstCellIndex + columnsCount - 1);
                    excelGenerator.ChangeHeaderFontStyles(start + "2", string.Format("{0}{1}", end, startRowIndex - 1), HeaderFontName, HeaderFontColor, HeaderFillColor);
                }
                // Rows are written in allRows order from A{startRowIndex}, which is what makes the
                // row numbers used in the formulas correct.
                excelGenerator.CreateRows(allRows, string.Format("{0}{1}", GetLetterFor(iFirstCellIndex), startRowIndex));
                // The print area ends at column H on rowIndex, the total row, so the unit summary
                // rows below it fall outside.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", "H", rowIndex));
            }
        }


        #endregion CreateSESummary

        #region CreateSE


        /// <summary>
        /// Returns Item1 with one result per building and Item2 with one result per description
        /// name. A room enters either list only if it has an SE result and at least one window.
        /// </summary>
        private Tuple<List<BuildingResult>, List<BuildingResult>> CreateSE(List<Room> rooms)
        {
            SEResultDetails seData = null;
            List<BuildingResult> buildingResults = new List<BuildingResult>();
            Dictionary<string, BuildingResult> individualFloorResults = new Dictionary<string, BuildingResult>();

            var exportImageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            CalculationResults calculationResults = CalculationResults.GetInstance(CalculationType.SE, Regulation, "meter");
            Dictionary<int, ColumnInfo> header = excelGenerator.HeaderRow;
            var SortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            // Room attributes are loaded before grouping whenever any attribute sorting is
            // selected.
            if (SortByAttributeOrderIndex > 0)
            {
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.ROOMS);
            }
            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var roomsInBuilding = building.ToList();
                // GroupBy yields no empty groups, so the first room always exists and names the
                // building.
                AddBuildingNameRows(roomsInBuilding[0].BuildingName);
                BuildingResult buildingResult = new BuildingResult(roomsInBuilding[0].BuildingName, new List<CalculationType> { CalculationType.SE });
                // An index of 0 or 1 groups by floor name; 2 or more groups by room attribute.
                foreach (var floorBySelectFloor in roomsInBuilding.GroupBy(SortByAttributeOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var roomsInFloorBySelectFloor = floorBySelectFloor.ToList();
                    foreach (var room in roomsInFloorBySelectFloor)
                    {
                        seData = calculationResults.GetResults(room) as SEResultDetails;
                        // Checked before anything is added, so such a room gets no rows and is
                        // missing from both result lists.
                        if (seData == null || room.Windows.HasNoElement())
                        {
                            continue;
                        }
                        buildingResult.EntitiesResults[CalculationType.SE].Add(seData);

                        BuildingResult indiResult = null;
                        // Without the floor part, rooms with the same description on different
                        // floors of a building share one result.
                        var indiResultName = SortByAttributeOrderIndex == 1 ? room.BuildingName + "###" + room.FloorName + "###" + room.Description : room.BuildingName + "###" + room.Description;
                        // A blank description leaves indiResult null, and the null-conditional
                        // call below then adds nothing.
                        if (!string.IsNullOrWhiteSpace(room.Description))
                        {
                            if (individualFloorResults.ContainsKey(indiResultName))
                            {
                                indiResult = individualFloorResults[indiResultName];
                            }
                            else
                            {
                                indiResult = new BuildingResult(indiResultName, new List<CalculationType> { CalculationType.SE });
                                individualFloorResults[indiResultName] = indiResult;
                            }
                        }
                        indiResult?.EntitiesResults[CalculationType.SE].Add(seData);

                        // Remembers the room's first row so the outline border below spans its
                        // window rows and its room row.
                        var startRowIndex = excelGenerator.CurrentRowIndex;

                        for (int windex = 0; windex < room.Windows.Count; windex++)
                        {
                            var window = room.Windows[windex];
                            string[] imageFilePaths = winBll.GetImageFilePath(window, CalculationType.SE, BriroliaImageFolder, exportImageFormat);

                            imageFilePaths = GetBriroliaImageNames(window, imageFilePaths);
                            //for roof lights filePaths contains both glazing plan & glazing section images. but imageFilePath must be the glazing plan image
                            var imageIndex = window.IsRoofLight && imageFilePaths != null && imageFilePaths.Length > 1 ? 1 : 0;
                            // With no image paths the window name is plain text; otherwise it
                            // becomes an Excel HYPERLINK formula to the chosen image.
                            var docName = imageFilePaths == null ? window.Name : $"=HYPERLINK(\"{imageFilePaths[imageIndex]}\", \"{window.Name}\")";

                            excelGenerator.StartCurrentDataRow(contentStyles);
                            // Room details are written only on the first window row, so later
                            // window rows leave those columns empty.
                            if (windex == 0)
                            {
                                excelGenerator.AddDataToColumn(4, room.Description);
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                                excelGenerator.AddDataToColumn(3, room.Name);
                                excelGenerator.AddDataToColumn(5, room.PropertyType);
                                excelGenerator.AddDataToColumn(6, room.RoomType);
                            }
                            excelGenerator.AddDataToColumn(7, docName);
                            excelGenerator.AddDataToColumn(9, window.GetOrientationInfo(true, true, true, ""));

                            //SE Details
                            var seDetails = calculationResults.GetResults(window) as SEResultDetails;
                            // Only windows with their own SE result append a row. Numbers such as
                            // 1600 and 1601 are keys of excelGenerator.HeaderRow (header[1604]
                            // below reads one), not sheet positions.
                            if (seDetails != null)
                            {
                                excelGenerator.AddDataToColumn(1600, CreateCellValue(seDetails.ExistingHours, 0, "N/R"), null, CellBorder.None, 164);
                                excelGenerator.AddDataToColumn(1601, CreateCellValue(seDetails.ProposedHours, 0, "N/R"), null, CellBorder.None, 164);
                                excelGenerator.AppendCurrentDataRow();
                            }
                        }

                        #region Room
                        // The room row comes after its window rows and carries the room-level
                        // hours, the rating used by the summary, and calculation details.
                        excelGenerator.StartCurrentDataRow(contentStyles);
                        excelGenerator.AddDataToColumn(1600, CreateCellValue(seData.ExistingHours, 0, "N/R"), null, CellBorder.ALL, 164);
                        excelGenerator.AddDataToColumn(1601, CreateCellValue(seData.ProposedHours, 0, "N/R"), null, CellBorder.ALL, 164);
                        excelGenerator.AddDataToColumn(1604, seData.ProposedRating, cellBorder: CellBorder.ALL);

                        excelGenerator.AddDataToColumn(1606, seData.CalcDateTime);
                        excelGenerator.AddDataToColumn(1607, seData.Version);
                        excelGenerator.AddDataToColumn(1608, seData.CalcMethod);
                        excelGenerator.AppendCurrentDataRow();
                        #endregion

                        // add outline border to the rooms
                        excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, startRowIndex, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                    }
                }

                // Called once per building, after all of that building's rows are written.
                CreateSheet(excelGenerator.StartRowIndex - 1, 1);
                if (SelfTest)
                {
                    // In SelfTest mode the existing-hours column is hidden.
                    excelGenerator.HideColumnsByName(new HashSet<int> { 1600 });
                }

                #region Conditional Formatting
                var columnLetter = header[1604].Letter;
                // Covers the rating column from the first data row down to MaxRowsCount, so rows
                // written for later buildings are included too.
                var formatRange = $"{columnLetter}{excelGenerator.StartRowIndex + 1}:{columnLetter}{MaxRowsCount}";
                // Grey fill used to mark failing ratings.
                var dfIndex = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false, 0u, "General");
                // The relative row in the formula matches the first row of formatRange, so each
                // cell in the range tests its own row for Failed (No under BREEAM, its failing rating).
                var formula = $"${columnLetter}{excelGenerator.StartRowIndex + 1}=\"{(Regulation == Regulations.BREEAM ? "No" : "Failed")}\"";
                excelGenerator.SetConditionalFormatting(formatRange, ConditionalFormatValues.Expression, dfIndex, formulaText: formula);
                #endregion Conditional Formatting

                buildingResults.Add(buildingResult);
            }
            // Item1 follows the building grouping order; Item2 holds the description-level
            // results.
            return System.Tuple.Create(buildingResults, individualFloorResults.Select(kvp => kvp.Value).ToList());
        }


        #endregion
    }
}
