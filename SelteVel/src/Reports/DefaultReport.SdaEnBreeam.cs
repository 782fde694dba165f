using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Writes one SDA_EN row per room, grouped by building and then by floor or room attribute,
        /// and returns one BuildingResult per building with the room results in the same order as
        /// the rows.
        /// </summary>
        private List<BuildingResult> CreateSDA_EN(List<Room> rooms)
        {
            var headerRow = excelGenerator.HeaderRow;
            var buildingResults = new List<BuildingResult>();
            var calResults = CalculationResults.GetInstance(Helper.CalculationType.SDA, Regulation, "meter");

            //Collect and arrange the room attributes if sorting by a room attribute is to be done            
            var roomAttributeBy = ReportSettings.Instance.SortByAttributeOrderIndex;
            if (roomAttributeBy > 0)
            {
                // Attributes load whenever the sort index is above 0, but grouping by attribute
                // starts only at 2, so an index of 1 loads them and still groups by floor.
                roomBll.RoomAttributes = roomBll.GetParameterList(Helper.ParameterMapName.SDA_EN_RoomAttributes);
            }

            foreach (var buildingRooms in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // GroupBy never yields an empty group, so building[0] always exists.
                var building = buildingRooms.ToList();

                // The building name rows go in before any group start index is read, so they fall
                // outside every group's merge and borders.
                AddBuildingNameRows(building[0].BuildingName);

                var buildingResult = new BuildingResult(building[0].BuildingName, new List<Helper.CalculationType>() { Helper.CalculationType.SDA });
                buildingResults.Add(buildingResult);
                // Sort indexes 0 and 1 both group by floor name; 2 and above group by room
                // attribute. The same test picks the label and merge column below, so all three
                // must change together.
                foreach (var floorRooms in building.GroupBy(roomAttributeBy < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floor = floorRooms.ToList();

                    //starting row index of each floor's data
                    var currentFloorStartRowIndex = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < floor.Count; i++)
                    {
                        var room = floor[i];
                        // The "as" cast gives null for any other result type, and the lines below
                        // read result without a check, so GetResults must return
                        // SDAEN17037ResultDetails here.
                        var result = calResults.GetResults(room) as SDAEN17037ResultDetails;

                        // Results are added in row order, so list position matches sheet order
                        // within the building.
                        buildingResult.EntitiesResults[Helper.CalculationType.SDA].Add(result);

                        excelGenerator.StartCurrentDataRow(greyBackGroundCF0);

                        // This holds only for a group's first row, because CurrentRowIndex moves
                        // only on append. The group label is written once so the merged cell keeps
                        // a single value.
                        if (currentFloorStartRowIndex == excelGenerator.CurrentRowIndex)
                        {
                            // building name, floor name and actual room list start at the 3th column
                            // if sorting by floor name
                            if (roomAttributeBy < 2) excelGenerator.AddDataToColumn(2, room.FloorName);
                            // if sorting by room attribute
                            else excelGenerator.AddDataToColumn(4, room.Description);
                        }
                        //when sorting by room attribute, the col B or
                        //the first column will have the attribute name which will be grouped later
                        //if sorted by floorname, col B will be floor name
                        if (roomAttributeBy < 2) excelGenerator.AddDataToColumn(4, room.Description);
                        //if sorted by room attribute, col B will have floor name
                        //this will be the starting column of each sorted room attribute row
                        else excelGenerator.AddDataToColumn(2, room.FloorName);

                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);

                        excelGenerator.AddDataToColumn(10, result.RoomArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1302, CreateCellValue(result.CalculationArea, 0, "N/R"), null, CellBorder.None, 2);

                        // CreateCellValue puts the given text in place of a missing value. Its
                        // second argument is 0 on every call here, while the trailing argument
                        // sets the number format.
                        excelGenerator.AddDataToColumn(1321, CreateCellValue(result.MedianLux, 0, "N/R"), null, CellBorder.None, 0);
                        excelGenerator.AddDataToColumn(1303, CreateCellValue(result.Proposed, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1304, CreateCellValue(result.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1306, CreateCellValue(result.ProposedMin, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1307, CreateCellValue(result.PercentOfMinAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1310, CreateCellValue(result.TargetLux, 0, "N/R"), greyBackGroundCF1);
                        // AreaToComply is written as is, without the fallback text used by its
                        // neighbours.
                        excelGenerator.AddDataToColumn(1311, result.AreaToComply, greyBackGroundCF9);

                        // The minimum-target columns fall back to "N/A" rather than "N/R".
                        excelGenerator.AddDataToColumn(1312, CreateCellValue(result.TargetMinLux, 0, "N/A"), greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1313, CreateCellValue(result.AreaToComplyMin, 0, "N/A"), greyBackGroundCF9);

                        excelGenerator.AddDataToColumn(1314, CreateCellValue(result.HrPerYr, 0, "N/R"), greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(1315, CreateCellValue(result.OccupiedHours, 0, "N/R"), greyBackGroundCF1);

                        excelGenerator.AddDataToColumn(1316, result.AchievedCreditText, null, CellBorder.None, 0);

                        excelGenerator.AddDataToColumn(1317, result.CalcDateTime);
                        excelGenerator.AddDataToColumn(1318, result.Version);
                        excelGenerator.AddDataToColumn(1319, result.CalcMethod);

                        // Appending moves the row on, so after the loop PreviousRowIndex is the
                        // group's last room row.
                        excelGenerator.AppendCurrentDataRow();
                    }
                    // building and floor name columns are merged at the center.
                    if (mergeFloorNameRows)
                    {
                        //if sorted by floorname, col 2 is the address of column B, else it is column D
                        int col = roomAttributeBy < 2 ? 2 : 4;
                        // The merge runs from the group's first row to its last. A group of one
                        // room merges a single cell.
                        excelGenerator.MergeCells(col, currentFloorStartRowIndex, col, excelGenerator.PreviousRowIndex, false);
                    }
                    // Border is added to each room section or floor
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, currentFloorStartRowIndex, headerRow[6].Index, excelGenerator.PreviousRowIndex);

                    // Borders are placed by header positions, not fixed letters, so they follow
                    // any change in header layout. This box and the next share columns 1310 to
                    // 1313.
                    excelGenerator.AddOutlineBorder(headerRow[10].Index, currentFloorStartRowIndex, headerRow[1313].Index, excelGenerator.PreviousRowIndex);

                    excelGenerator.AddOutlineBorder(headerRow[1310].Index, currentFloorStartRowIndex, headerRow[1315].Index, excelGenerator.PreviousRowIndex);

                    // A single-column box gives the achieved credit column its own outline.
                    excelGenerator.AddOutlineBorder(headerRow[1316].Index, currentFloorStartRowIndex, headerRow[1316].Index, excelGenerator.PreviousRowIndex);
                }
            }
            // The Header is not included in the nubmer of rows where borders are required.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            return buildingResults;
        }

        /// <summary>
        /// Same layout as CreateSDA_EN, but each result is read as SDABREEAMResultDetails. Results
        /// are gathered under CalculationType.SDA, which the summary reads.
        /// </summary>
        private List<BuildingResult> CreateSDA_BREEAM(List<Room> rooms)
        {
            var headerRow = excelGenerator.HeaderRow;
            var buildingResults = new List<BuildingResult>();
            var calResults = CalculationResults.GetInstance(Helper.CalculationType.SDA, Regulation, "meter");

            //Collect and arrange the room attributes if sorting by a room attribute is to be done            
            var roomAttributeBy = ReportSettings.Instance.SortByAttributeOrderIndex;
            if (roomAttributeBy > 0)
            {
                // As in CreateSDA_EN, an index of 1 loads attributes while grouping stays by
                // floor.
                roomBll.RoomAttributes = roomBll.GetParameterList(Helper.ParameterMapName.SDA_EN_RoomAttributes);
            }

            foreach (var buildingRooms in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // GroupBy groups are never empty, so building[0] is always present.
                var building = buildingRooms.ToList();

                AddBuildingNameRows(building[0].BuildingName);

                var buildingResult = new BuildingResult(building[0].BuildingName, new List<Helper.CalculationType>() { Helper.CalculationType.SDA });
                buildingResults.Add(buildingResult);
                // Indexes below 2 group by floor. The same test chooses the label column and the
                // merged column.
                foreach (var floorRooms in building.GroupBy(roomAttributeBy < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floor = floorRooms.ToList();

                    //starting row index of each floor's data
                    var currentFloorStartRowIndex = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < floor.Count; i++)
                    {
                        var room = floor[i];
                        // A result of any other type becomes null here, and the row writes below
                        // dereference it.
                        var result = calResults.GetResults(room) as SDABREEAMResultDetails;

                        buildingResult.EntitiesResults[Helper.CalculationType.SDA].Add(result);

                        excelGenerator.StartCurrentDataRow(greyBackGroundCF0);

                        // True only before the group's first append, so the group label goes into
                        // its first row alone.
                        if (currentFloorStartRowIndex == excelGenerator.CurrentRowIndex)
                        {
                            // building name, floor name and actual room list start at the 3th column
                            // if sorting by floor name
                            if (roomAttributeBy < 2) excelGenerator.AddDataToColumn(2, room.FloorName);
                            // if sorting by room attribute
                            else excelGenerator.AddDataToColumn(4, room.Description);
                        }
                        //when sorting by room attribute, the col B or
                        //the first column will have the attribute name which will be grouped later
                        //if sorted by floorname, col B will be floor name
                        if (roomAttributeBy < 2) excelGenerator.AddDataToColumn(4, room.Description);
                        //if sorted by room attribute, col B will have floor name
                        //this will be the starting column of each sorted room attribute row
                        else excelGenerator.AddDataToColumn(2, room.FloorName);
                        
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);

                        excelGenerator.AddDataToColumn(10, result.RoomArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1302, CreateCellValue(result.CalculationArea, 0, "N/R"), null, CellBorder.None, 2);

                        excelGenerator.AddDataToColumn(1321, CreateCellValue(result.MedianLux, 0, "N/R"), null, CellBorder.None, 0);
                        excelGenerator.AddDataToColumn(1303, CreateCellValue(result.Proposed, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1304, CreateCellValue(result.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1306, CreateCellValue(result.ProposedMin, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1307, CreateCellValue(result.PercentOfMinAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(1310, CreateCellValue(result.TargetLux, 0, "N/R"), greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1311, result.AreaToComply, greyBackGroundCF9);

                        excelGenerator.AddDataToColumn(1312, CreateCellValue(result.TargetMinLux, 0, "N/A"), greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1313, CreateCellValue(result.AreaToComplyMin, 0, "N/A"), greyBackGroundCF9);

                        excelGenerator.AddDataToColumn(1314, CreateCellValue(result.HrPerYr, 0, "N/R"), greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(1315, CreateCellValue(result.OccupiedHours, 0, "N/R"), greyBackGroundCF1);

                        excelGenerator.AddDataToColumn(1316, result.AchievedCreditText, null, CellBorder.None, 0);

                        excelGenerator.AddDataToColumn(1317, result.CalcDateTime);
                        excelGenerator.AddDataToColumn(1318, result.Version);
                        excelGenerator.AddDataToColumn(1319, result.CalcMethod);

                        // After appending, PreviousRowIndex points at this row, which the merge
                        // and borders use as the group's end.
                        excelGenerator.AppendCurrentDataRow();
                    }
                    // building and floor name columns are merged at the center.
                    if (mergeFloorNameRows)
                    {
                        //if sorted by floorname, col 2 is the address of column B, else it is column D
                        int col = roomAttributeBy < 2 ? 2 : 4;
                        // A single-room group merges one cell onto itself.
                        excelGenerator.MergeCells(col, currentFloorStartRowIndex, col, excelGenerator.PreviousRowIndex, false);
                    }
                    // Border is added to each room section or floor
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, currentFloorStartRowIndex, headerRow[6].Index, excelGenerator.PreviousRowIndex);

                    // Border columns come from the header lookup, and the next box overlaps this
                    // one at 1310 to 1313.
                    excelGenerator.AddOutlineBorder(headerRow[10].Index, currentFloorStartRowIndex, headerRow[1313].Index, excelGenerator.PreviousRowIndex);

                    excelGenerator.AddOutlineBorder(headerRow[1310].Index, currentFloorStartRowIndex, headerRow[1315].Index, excelGenerator.PreviousRowIndex);

                    excelGenerator.AddOutlineBorder(headerRow[1316].Index, currentFloorStartRowIndex, headerRow[1316].Index, excelGenerator.PreviousRowIndex);
                }
            }
            // The Header is not included in the nubmer of rows where borders are required.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            return buildingResults;
        }
    }
}
