/*
 * Writes a per-room DI-BREEAM sheet and then a per-building summary table. CreateDI_BREEAM groups
 * rooms by building, then by floor name or a room attribute. It fetches each room's DI result,
 * writes one row per room in bordered blocks, and collects the results into one BuildingResult per
 * building. CreateBREEAMDISummary reads the BREEAMDI entries of those BuildingResults and writes
 * one 11-column row per building. Each row mixes computed counts and areas with Excel formulas
 * that point at cells of the same row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Room = DrasaVan.DataAccessLayer.Framework.Room;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Results;
using static BridaNex.Helper;


namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {

        // Cell Formats


        #region Graph/Table Methods


        protected void CreateBREEAMDISummary (List<BuildingResult> buildingResults)
        {
            // Column A; both the header-font range and the placement of the rows below are
            // computed from this index.
            var startColumnIndex = 0;
            // Rows go below whatever column A already holds, and the formulas assume rows are
            // written one after another from this row.
            var startRowIndex = excelGenerator.GetStartingRowNumber("A");

           
            var currentRowIndex = startRowIndex;
            

            // Columns A to K; the print area at the end hard-codes K, so changing this count or
            // the start column means changing that too.
            var totalColumns = 11;
            RowM row;
            List<CellM> rowCells;
            var rows = new List<RowM>();            

            foreach (BuildingResult buildingResult in buildingResults)
            {
                // Only results that have been run count; a building with none gets no row and does
                // not advance currentRowIndex.
                List<ResultDetails> resultDetailsOfCurrentBuilding = buildingResult.EntitiesResults[CalculationType.BREEAMDI].Where(rd => rd.HasBeenRun).ToList();
                if(resultDetailsOfCurrentBuilding.HasNoElement())
                    continue;

                row = new RowM(totalColumns);
                rowCells = row.Cells;

                //  Format cells
                foreach (CellM cell in rowCells)
                    cell.Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, "", 11);

                // The aggregates below see only DIBREEAMResultDetails; other result types in the
                // list are dropped here.
                List<DIBREEAMResultDetails> results = resultDetailsOfCurrentBuilding.OfType<DIBREEAMResultDetails>().ToList();

                var highestAreaToComply = results.Max(rd => rd.AreaToComply);
                var totalArea = results.Sum(rd => rd.CalculationArea);
                var averageArea = results.Average(rd => rd.CalculationArea);

                rowCells[0].Content = buildingResult.Name;
                rowCells[1].Content = results.Count;
                // Column C counts passing rooms; cells 3, 5 and 6 (D, F, G) are left without
                // content.
                rowCells[2].Content = results.Count(rd => rd.PassOrFail == PassOrFailValue.Pass);               
                rowCells[4].Content = totalArea;
                rowCells[4].Format.NumberFormatId = 2;
                // currentRowIndex equals the sheet row this row will land on, because CreateRows
                // writes from startRowIndex down and skipped buildings don't advance the index.
                rowCells[7].Content = $"=ROUND(E{currentRowIndex} * K{currentRowIndex}, 2)";
                rowCells[7].Format.NumberFormatId = 2;
                rowCells[8].Content = averageArea;
                rowCells[8].Format.NumberFormatId = 2;
                // Column J is the ceiling of H / I, with H = E × K rounded to 2 places. Example:
                // total area 200, K = 0.8 and average area 25 give H = 160 and J = CEILING(6.4, 1)
                // = 7.
                rowCells[9].Content = $"=CEILING(H{currentRowIndex}/I{currentRowIndex}, 1)";
                rowCells[10].Content = highestAreaToComply;
                rowCells[10].Format.NumberFormatId = 9;

                rows.Add(row);
                // Advanced only for rows actually added, so it stays one past the last written
                // row.
                currentRowIndex++;
            }


            //Hide the following columns: E, G, H
            excelGenerator.HideColumnsByIndex(new HashSet<int>() { 4, 6, 7 }, false);

            // With no building rows nothing is written, though the columns above are hidden
            // regardless.
            if (rows.Count > 0)
            {
                // The last row's cells get a different border array from the one every row
                // received in the loop.
                for (int i = 0; i < totalColumns; i++)
                    rows.Last().Cells[i].Format.Borders = new bool[] { true, false, true, true };


                // Header styling spans row 2 down to the row just above the data, across the same
                // columns as the table.
                if (IsHeaderFontChanged)
                {
                    var startValue = ReportHelper.GetLetterFor(startColumnIndex);
                    var endValue = ReportHelper.GetLetterFor(startColumnIndex + totalColumns - 1);
                    excelGenerator.ChangeHeaderFontStyles(startValue + "2", $"{endValue}{startRowIndex - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                // Cell index 0 lands in the start column, so index 4 is column E, 7 is H and 10 is
                // K, as the formulas expect.
                excelGenerator.CreateRows(rows, $"{GetLetterFor(startColumnIndex)}{startRowIndex}");
                // currentRowIndex has already moved one past the last row written, so 1 is taken
                // off.
                excelGenerator.SetPagePrintArea("$A$1", $"${"K"}${currentRowIndex - 1}");
            }
        }

        /// <summary>
        /// Create DI-BREEAM report
        /// </summary>
        /// <param name="rooms">Rooms to report on</param>
        private List<BuildingResult> CreateDI_BREEAM(List<Room> rooms)
        {
            // Header columns are keyed by numeric ids. The ids passed to AddDataToColumn below are
            // looked up here to find the column indexes for the outline borders.
            Dictionary<int, ColumnInfo> col = excelGenerator.HeaderRow;


            var buildingResults = new List<BuildingResult>();

            // Results come from the DI calculation instance, created with the "meter" argument,
            // and are then cast to the BREEAM detail type.
            var diCal = CalculationResults.GetInstance(CalculationType.DI, Regulation, "meter");
            //  Determine if data will be group by floor name or an attribute value
            int OrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            // Room attributes are loaded for any positive setting, but attribute grouping starts
            // only at 2; 0 and 1 both group by floor name.
            if (OrderIndex > 0)
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.ROOM);
           
            // Buildings come out in the order GroupBy first meets them in the input list.
            IEnumerable<IGrouping<string, Room>> buildingGroupRooms = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (IGrouping<String, Room> bg in buildingGroupRooms)
            {
                var roomsCurrentBuilding = bg.ToList();
                // Each building's name rows come before its room rows, and the first room's
                // BuildingName stands for the whole group.
                AddBuildingNameRows(roomsCurrentBuilding[0].BuildingName);

                BuildingResult buildingResult = new BuildingResult(roomsCurrentBuilding[0].BuildingName, new List<CalculationType> { CalculationType.BREEAMDI });                
                buildingResults.Add(buildingResult);

                // The grouping key decides which column (2 for floor name, 4 for description) is
                // written once per block and later merged.
                IEnumerable<IGrouping<String, Room>> storeyGroupRooms = roomsCurrentBuilding.GroupBy(OrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute);

                foreach (IGrouping<String, Room> sg in storeyGroupRooms)
                {
                    var roomsCurrentFloor = sg.ToList();
                    // Marks the block start, so the first row can be recognised and the merge and
                    // borders can span from here to the block's last row.
                    int storeyStartRowIndex = excelGenerator.CurrentRowIndex;
                    for (var i = 0; i < roomsCurrentFloor.Count; i++)
                    {
                        Room room = roomsCurrentFloor[i];

                        var diResultDetails = diCal.GetResults(room) as DIBREEAMResultDetails;
                        buildingResult.EntitiesResults[CalculationType.BREEAMDI].Add(diResultDetails);


                        excelGenerator.StartCurrentDataRow(ge);

                        // True only for the block's first room, since CurrentRowIndex has not
                        // moved yet; the grouping value goes here once, while the other column is
                        // filled on every row.
                        if (storeyStartRowIndex == excelGenerator.CurrentRowIndex)
                        {
                            if (OrderIndex < 2)
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                            else
                                excelGenerator.AddDataToColumn(4, room.Description);
                        }

                        if (OrderIndex < 2)
                            excelGenerator.AddDataToColumn(4, room.Description);
                        else
                            excelGenerator.AddDataToColumn(2, room.FloorName);

                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);

                        // Room area is written as is; the calculation area and achieved-hours
                        // values pass through CreateCellValue with "N/R" as its last argument.
                        excelGenerator.AddDataToColumn(10, diResultDetails.RoomArea, null, CellBorder.None, 2, "");
                        excelGenerator.AddDataToColumn(1902, CreateCellValue(diResultDetails.CalculationArea, 0, "N/R"), null, CellBorder.None, 2, "");
                        excelGenerator.AddDataToColumn(1904, CreateCellValue(diResultDetails.ReqLuxAchievedHours, 0, "N/R"), null, CellBorder.None, 1, "");
                        excelGenerator.AddDataToColumn(1905, CreateCellValue(diResultDetails.WLPAchievedHours, 0, "N/R"), null, CellBorder.None, 1, "");

                        // These four requirement and hours columns share greyBackGroundCF1, which
                        // no other column here uses.
                        excelGenerator.AddDataToColumn(1906, diResultDetails.ReqLuxBREEAM, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1907, diResultDetails.WLPReqLuxBREEAM, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1908, diResultDetails.HrPerYr, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1909, diResultDetails.OccupiedHours, greyBackGroundCF1);

                        excelGenerator.AddDataToColumn(1910, diResultDetails.AchievedCreditText, null, CellBorder.None, 0);

                        excelGenerator.AddDataToColumn(1915, diResultDetails.AvgAnnualLux, null, CellBorder.None, 1);
                        excelGenerator.AddDataToColumn(1916, diResultDetails.PercentOfAreaMeetingReqLux, null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(1917, diResultDetails.AvgAchievedHours, null, CellBorder.None, 1);
                        excelGenerator.AddDataToColumn(1918, diResultDetails.PercentOfAreaMeetingAchievedHours, null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(1919, diResultDetails.AvgWLPAchievedHours, null, CellBorder.None, 1);
                        excelGenerator.AddDataToColumn(1920, diResultDetails.PercentOfAreaMeetingWLPAchievedHours, null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1911, diResultDetails.CalcDateTime);
                        excelGenerator.AddDataToColumn(1912, diResultDetails.Version);
                        excelGenerator.AddDataToColumn(1913, diResultDetails.CalcMethod);

                        // Each room row is committed before the next starts, so PreviousRowIndex
                        // below refers to the block's last room.
                        excelGenerator.AppendCurrentDataRow();
                    }

                    
                    // Merging joins the grouping column over the whole block, matching the single
                    // value written on its first row.
                    if (mergeFloorNameRows)
                    {
                        var colIndex = OrderIndex < 2 ? 2 : 4;
                        excelGenerator.MergeCells(colIndex, storeyStartRowIndex, colIndex, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                    }

                    // Four separate outline boxes are drawn per block: start column to column 6,
                    // 10 to 1905, 1906 to 1909, and 1910 alone.
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, storeyStartRowIndex, col[6].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(col[10].Index, storeyStartRowIndex, col[1905].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(col[1906].Index, storeyStartRowIndex, col[1909].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(col[1910].Index, storeyStartRowIndex, col[1910].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                }
                
            }       

            // Runs once after every building is written; the returned list then holds each room's
            // result under BREEAMDI for the summary.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            return buildingResults;
        }

        #endregion
    }
}
