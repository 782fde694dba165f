/*
 * Writes two worksheet sections through the shared excelGenerator. Both use the same pattern:
 * start a data row, fill columns by id, append the row, and call CreateSheet once all rows are in
 * place. CreateDF walks rooms grouped by building and then by floor, writes one row per room from
 * its daylight factor result, and returns those results gathered into BuildingResult objects.
 * CreateSDARoomSummary reads BuildingResult objects whose SDA floor results are already filled. It
 * writes one count row per floor, a subtotal row per building and a grand total row built from the
 * subtotal row positions.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Emits, per building, a spacer row, one row per floor and a subtotal row, then a final
        /// grand total row, and shrinks the spacer rows to height 6 once the sheet exists.
        /// </summary>
        private void CreateSDARoomSummary(List<BuildingResult> buildingResults)
        {
            // Holds the row indices returned by InsertEmptyRow so ChangeRowsHeight can shrink
            // those spacer rows after CreateSheet.
            List<int> FirstEmptyLineToResizes = new List<int>();
            // Row index of each building subtotal row, used later to build the grand total
            // formulas.
            List<int> grandTotalRowIndices = new List<int>();

            // Subtotal row format: bold 10-point white text on a grey fill with white left and
            // right cell borders, set up on cf and handed to the CellFormatM constructor.
            CellFormatM totalRowCF;
            {
                CellFormatM cf = new CellFormatM();
                {
                    cf.Borders = new bool[] { true, false, true, false };
                    cf.Font = FontName;
                    cf.FontSize = 10;
                    cf.Bold = true;
                    cf.ForeColor = GetHexColor(136, 139, 141);
                    cf.TextColor = "FFFFFFFF";

                    cf.CellBorder = new CellBorderM()
                    {
                        Left = true,
                        Right = true,
                        BorderColor = "FFFFFFFF"
                    };
                }
                totalRowCF = new CellFormatM(cf);
            }

            foreach (var buildingResult in buildingResults)
            {
                // firstRowOfBuilding is read after the spacer is inserted, so the spacer stays
                // outside this building's SUM ranges and its merged name cell.
                FirstEmptyLineToResizes.Add(InsertEmptyRow());
                // Counts the floor rows written for this building; only the zero case matters, so
                // the building name goes into column 1 once and the merge below spreads it down.
                var isFirstRoomOfBuilding = 0;
                var firstRowOfBuilding = excelGenerator.CurrentRowIndex;
                // Each entry pairs a floor name (Key) with that floor's SDA room results and
                // becomes one row.
                foreach (var results in buildingResult.FloorsResults[CalculationType.SDA])
                {
                    var sdaResults = results.Value.Cast<SDAResultDetails>().ToList();
                    excelGenerator.StartCurrentDataRow(GetGrayeredEvenRowStyle());

                    if (isFirstRoomOfBuilding == 0) //handle building name
                    {
                        excelGenerator.AddDataToColumn(1, buildingResult.Name, summaryBuildingNameCF);
                    }

                    excelGenerator.AddDataToColumn(6, results.Key, null);//add the floor name

                    // Target lux is taken from the first room of the floor only and goes through
                    // CreateCellValue with the "N/R" fallback.
                    excelGenerator.AddDataToColumn(1310, CreateCellValue(sdaResults.FirstOrDefault().TargetLux, 0, "N/R"), null, CellBorder.None, 1);//l ux
                    excelGenerator.AddDataToColumn(7001, sdaResults.Count(), null, CellBorder.None, 1);//number of room 

                    // A room passes when PassOrFail is 1 and fails when it is 0; any other value
                    // counts in neither, so passing plus failing can be less than the room count.
                    var listPassingcolumn = sdaResults.Count(rd => rd.PassOrFail == 1);   // passing count column "e"
                    excelGenerator.AddDataToColumn(7002, listPassingcolumn, null, CellBorder.None, 1);

                    // Pass ratio for this row, set to 0 when the room count in D is 0; for
                    // example, D=8 and E=6 gives 0.75. The formula uses letters, so D and E must
                    // stay the columns filled by ids 7001 and 7002.
                    excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", null, CellBorder.None, 9);

                    excelGenerator.AddDataToColumn(7003, sdaResults.Count(rd => rd.PassOrFail == 0), null, CellBorder.None, 1);// failing count

                    // Ten bands of PercentOfAreaPr in steps of 0.1. The top band includes both 0.9
                    // and 1, and the others run from their lower bound up to but not including the
                    // next one. For example, 0.85 lands in 7011 and exactly 0.9 in 7010. Values
                    // above 1 or below 0 fall in no band.
                    excelGenerator.AddDataToColumn(7010, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.9 && rd.PercentOfAreaPr <= 1), null, CellBorder.None, 1);// 90% and more
                    excelGenerator.AddDataToColumn(7011, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.8 && rd.PercentOfAreaPr < 0.9), null, CellBorder.None, 1);// 80 - 
                    excelGenerator.AddDataToColumn(7012, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.7 && rd.PercentOfAreaPr < 0.8), null, CellBorder.None, 1);// 70 - 
                    excelGenerator.AddDataToColumn(7013, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.6 && rd.PercentOfAreaPr < 0.7), null, CellBorder.None, 1);// 60 - 
                    excelGenerator.AddDataToColumn(7014, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.5 && rd.PercentOfAreaPr < 0.6), null, CellBorder.None, 1);// 50 - 
                    excelGenerator.AddDataToColumn(7015, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.4 && rd.PercentOfAreaPr < 0.5), null, CellBorder.None, 1);// 40 - 
                    excelGenerator.AddDataToColumn(7016, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.3 && rd.PercentOfAreaPr < 0.4), null, CellBorder.None, 1);// 30 - 
                    excelGenerator.AddDataToColumn(7017, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.2 && rd.PercentOfAreaPr < 0.3), null, CellBorder.None, 1);// 20 - 
                    excelGenerator.AddDataToColumn(7018, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0.1 && rd.PercentOfAreaPr < 0.2), null, CellBorder.None, 1);// 10 - 
                    excelGenerator.AddDataToColumn(7019, sdaResults.Count(rd => rd.PercentOfAreaPr >= 0 && rd.PercentOfAreaPr < 0.1), null, CellBorder.None, 1);// less than 10 - 

                    excelGenerator.AppendCurrentDataRow();
                    isFirstRoomOfBuilding++;
                }

                // Each SUM runs from the building's first floor row to PreviousRowIndex, read
                // before this row is appended, so the range ends at the last floor row.
                excelGenerator.StartCurrentDataRow(totalRowCF);
                excelGenerator.AddDataToColumn(6, "Total");
                excelGenerator.AddDataToColumn(7001, $"=SUM(D{firstRowOfBuilding}:D{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7002, $"=SUM(E{firstRowOfBuilding}:E{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                // Recomputed from the subtotal's own D and E rather than summing floor ratios, so
                // it is weighted by room count: floors with 3 of 4 and 1 of 6 passing give 4/10 =
                // 0.4, not the average of 0.75 and 0.17.
                excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", null, CellBorder.None, 9);

                excelGenerator.AddDataToColumn(7003, $"=SUM(G{firstRowOfBuilding}:G{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                //percentages................
                excelGenerator.AddDataToColumn(7010, $"=SUM(H{firstRowOfBuilding}:H{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7011, $"=SUM(I{firstRowOfBuilding}:I{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7012, $"=SUM(J{firstRowOfBuilding}:J{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                excelGenerator.AddDataToColumn(7013, $"=SUM(K{firstRowOfBuilding}:K{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7014, $"=SUM(L{firstRowOfBuilding}:L{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                excelGenerator.AddDataToColumn(7015, $"=SUM(M{firstRowOfBuilding}:M{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                excelGenerator.AddDataToColumn(7016, $"=SUM(N{firstRowOfBuilding}:N{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7017, $"=SUM(O{firstRowOfBuilding}:O{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7018, $"=SUM(P{firstRowOfBuilding}:P{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);

                excelGenerator.AddDataToColumn(7019, $"=SUM(Q{firstRowOfBuilding}:Q{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);//less than 10

                // Recorded before AppendCurrentDataRow, while CurrentRowIndex still points at the
                // subtotal row.
                grandTotalRowIndices.Add(excelGenerator.CurrentRowIndex);
                excelGenerator.AppendCurrentDataRow();
                // Runs after the append, so PreviousRowIndex is the latest appended row; column 1
                // is merged from the first floor row so the single building name spans the block.
                excelGenerator.MergeCells(1, firstRowOfBuilding, 1, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
            }

            // The spacer before the grand total is recorded too and is shrunk with the others.
            FirstEmptyLineToResizes.Add(InsertEmptyRow());
            excelGenerator.StartCurrentDataRow(totalCF); //TOTALS
            excelGenerator.AddDataToColumn(6, "Grand Total");
            // GetGrandTotalFormula receives only the subtotal row indices collected above, not the
            // floor rows.
            excelGenerator.AddDataToColumn(7001, GetGrandTotalFormula(grandTotalRowIndices, "D"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7002, GetGrandTotalFormula(grandTotalRowIndices, "E"), null, CellBorder.None, 1);

            // Same count-weighted ratio as the subtotal rows, taken from the grand total's own D
            // and E.
            excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", null, CellBorder.None, 9);

            excelGenerator.AddDataToColumn(7003, GetGrandTotalFormula(grandTotalRowIndices, "G"), null, CellBorder.None, 1);

            excelGenerator.AddDataToColumn(7010, GetGrandTotalFormula(grandTotalRowIndices, "H"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7011, GetGrandTotalFormula(grandTotalRowIndices, "I"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7012, GetGrandTotalFormula(grandTotalRowIndices, "J"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7013, GetGrandTotalFormula(grandTotalRowIndices, "K"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7014, GetGrandTotalFormula(grandTotalRowIndices, "L"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7015, GetGrandTotalFormula(grandTotalRowIndices, "M"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7016, GetGrandTotalFormula(grandTotalRowIndices, "N"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7017, GetGrandTotalFormula(grandTotalRowIndices, "O"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7018, GetGrandTotalFormula(grandTotalRowIndices, "P"), null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7019, GetGrandTotalFormula(grandTotalRowIndices, "Q"), null, CellBorder.None, 1);

            excelGenerator.AppendCurrentDataRow();
            // The sheet is built only after every row is appended; the spacer heights are changed
            // afterwards.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            excelGenerator.ChangeRowsHeight(FirstEmptyLineToResizes, 6);
        }

        /// <summary>
        /// Rooms are grouped by building and then by floor, with groups in order of first
        /// appearance. Each room gets one data row followed by an empty row, and the method returns
        /// one BuildingResult per building holding every room's DF result.
        /// </summary>
        private List<BuildingResult> CreateDF(List<Room> rooms)
        {
            var headerRow = excelGenerator.HeaderRow;

            var buildingFloorRoomList = new List<BuildingResult>();
            var greyHeadingColor = GetHexColor(216, 216, 216); //D8D8D8
            CellFormatM srgbClrND1A20 = new CellFormatM();
            {
                srgbClrND1A20.ForeColor = greyHeadingColor;
            }

            // One DF calculation object, for the current Regulation and "meter", serves every
            // room.
            var calculationResult = CalculationResults.GetInstance(CalculationType.DF, Regulation, "meter");

            var groupByBuildingName = rooms.GroupBy(groupRoomsByBuildingName);
            foreach (var groupByBuilding in groupByBuildingName)
            {
                var groupByBuildingList = groupByBuilding.ToList();
                // A group is never empty, so element 0 exists; the building name rows are written
                // before any of its rooms.
                AddBuildingNameRows(groupByBuildingList[0].BuildingName, 2, 1120, HorizontalStyles.Left, 12);
                // The BuildingResult is added to the returned list before its rooms are processed
                // and is filled in place by the loop below.
                var buildingResult = new BuildingResult(groupByBuildingList[0].BuildingName, new List<CalculationType>() { CalculationType.DF });
                buildingFloorRoomList.Add(buildingResult);

                var groupByFloor = groupByBuildingList.GroupBy(groupRoomsByFloorName);
                foreach (var groupByFR in groupByFloor)
                {
                    var groupByFloorList = groupByFR.ToList();
                    var firstRowOfFloor = excelGenerator.CurrentRowIndex;
                    for (int idx = 0; idx < groupByFloorList.Count; idx++)
                    {
                        var room = groupByFloorList[idx];
                        // The result is recorded in buildingResult, with an empty string and the
                        // room type, before the row is written, so the returned data covers the
                        // same rooms as the sheet.
                        var drfr = calculationResult.GetResults(room) as DFResultDetails;
                        buildingResult.AddResults(CalculationType.DF, drfr, "", room.RoomType);

                        excelGenerator.StartCurrentDataRow(GetGrayeredEvenRowStyle());
                        // The floor label goes only on the first room row of each floor.
                        if (idx == 0)
                        {
                            excelGenerator.AddDataToColumn(2, ReplaceFloorName(room.FloorName), floorRefCF);
                        }
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        excelGenerator.AddDataToColumn(10, drfr.RoomArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1123, drfr.CalculationArea, null, CellBorder.None, 2);

                        // Median DF, lit area, percentage and required ADF go through
                        // CreateCellValue with the "N/R" fallback, while both areas are written as
                        // they come.
                        excelGenerator.AddDataToColumn(1140, CreateCellValue(drfr.MedianDf, 0, "N/R"), null, CellBorder.None, 10);

                        excelGenerator.AddDataToColumn(1101, CreateCellValue(drfr.LitAreaPr, 0, "N/R"), null, CellBorder.None, 2);

                        excelGenerator.AddDataToColumn(1134, CreateCellValue(drfr.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1120, CreateCellValue(drfr.ReqADF, 0, "N/R"), null, CellBorder.None, 10);

                        excelGenerator.AppendCurrentDataRow();
                        // Every room row is followed by an empty row; unlike in the summary, these
                        // rows are not collected for resizing.
                        InsertEmptyRow();
                    }
                }
            }
            // Called once, after all buildings and floors have been written.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            return buildingFloorRoomList;
        }
    }
}
