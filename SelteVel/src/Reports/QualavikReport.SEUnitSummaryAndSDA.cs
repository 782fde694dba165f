/*
 * Writes two sheets of the report through the shared excelGenerator. CreateSE_GlobalUnitSummary
 * walks SE building results in order and tallies each unit from its grouped room ratings. It
 * writes a subtotal row whenever the part of the name before "###" changes, then a final subtotal
 * row and a SUM-formula total row, builds the sheet and shrinks the spacer rows, returning a
 * Yes/No flag per unit name. CreateSDA_BS_EN groups rooms by building and floor, computes an SDA
 * result per room, writes a data row and a spacer per room, builds the sheet and returns the
 * gathered BuildingResult list. In both, every row is appended before CreateSheet is called.
 */
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer;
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
        /// Results must arrive ordered by name root, because only the previous root is compared: a
        /// root that reappears after another one gets a second subtotal row. Each BuildingResult is
        /// one unit. The returned dictionary maps its full name to "No" when every counted room is
        /// rated "Failed" and to "Yes" otherwise, and Add throws if a full name repeats. An empty
        /// list still yields one subtotal row with an empty name and zero counts.
        /// </summary>
        private Dictionary<string, string> CreateSE_GlobalUnitSummary(List<BuildingResult> results, bool soutFacingOnly = false)
        {
            Dictionary<string, string> buildingList = new Dictionary<string, string>();
            // Collects the indices of the spacer rows, which are shrunk to height 6 once the sheet
            // exists.
            List<int> rowsToChange = new List<int>();
            string currentBuildingName = string.Empty;
            int totalUnits = 0;
            int totalDwellings = 0;
            int totalSuDwelling = 0;
            int totalNonSuDwelling = 0;
            int totalSuUnitsWithNonSouth = 0;
            int totalSuUnitsWithSouth = 0;
            // The set is case-insensitive, so "lkd" also counts as living room; any key outside
            // the set that is not "studio" counts toward the bedroom flag.
            HashSet<string> roomTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Living Room",
                "LKD",
                "LD"
            };
            foreach (BuildingResult buildingResult in results)
            {
                // The name is split on the whole "###" string, so "A###Flat 1" gives "A" as the
                // root and "Flat 1" as the last part.
                string buildingNameRoot = buildingResult.Name.Split(new[] { "###" }, StringSplitOptions.None).First();
                string buildingName = buildingResult.Name.Split(new[] { "###" }, StringSplitOptions.None).Last();
                List<SEResultDetails> buildingResultDetails = buildingResult.EntitiesResults[CalculationType.SE]
                    .Cast<SEResultDetails>().ToList();
                Dictionary<string, List<ResultDetails>> floorResults = buildingResult.FloorsResults[CalculationType.SE];
                // A change of root writes the running totals as a subtotal row for the previous
                // root and then resets them; the empty-name check stops a write before the first
                // unit.
                if (!String.IsNullOrEmpty(currentBuildingName) && buildingNameRoot != currentBuildingName)
                {
                    rowsToChange.Add(InsertEmptyRow());
                    excelGenerator.StartCurrentDataRow(ge);
                    excelGenerator.AddDataToColumn(1, currentBuildingName, summaryBuildingNameCF);
                    excelGenerator.AddDataToColumn(51, totalUnits);
                    excelGenerator.AddDataToColumn(52, totalDwellings, null, CellBorder.None, 1);
                    excelGenerator.AddDataToColumn(53, totalSuDwelling, null, CellBorder.None, 1);
                    excelGenerator.AddDataToColumn(54, totalSuUnitsWithSouth, null, CellBorder.None, 1);
                    excelGenerator.AddDataToColumn(55, totalNonSuDwelling);
                    excelGenerator.AddDataToColumn(56, totalSuUnitsWithNonSouth);
                    excelGenerator.AppendCurrentDataRow();
                    totalUnits = 0;
                    totalSuDwelling = 0;
                    totalDwellings = 0;
                    totalSuUnitsWithSouth = 0;
                    totalNonSuDwelling = 0;
                    totalSuUnitsWithNonSouth = 0;
                }

                // These flags and counts are reset for each BuildingResult, so each unit is judged
                // on its own rooms.
                bool unitFailed = false;
                bool livingRoomFailed = false;
                bool bedroomFailed = false;

                int totalPassed = 0;
                int totalRooms = 0;
                foreach (KeyValuePair<string, List<ResultDetails>> keyValuePair in floorResults)
                {
                    List<SEResultDetails> roomResultDetails = keyValuePair.Value.Cast<SEResultDetails>().ToList();
                    if (soutFacingOnly)
                    {
                        // With soutFacingOnly set, rooms marked NorthFacing drop out before any
                        // counting.
                        roomResultDetails = roomResultDetails.Where(rd => !rd.NorthFacing).ToList();
                    }

                    // Counts rooms rated exactly "Failed"; a group where fewer than all its rooms
                    // have that rating sets unitFailed. Example: 3 rooms with 2 "Failed" gives 2 <
                    // 3, so the flag is set and totalPassed grows by 2.
                    int passedRooms = roomResultDetails.Count(x => x.ProposedRating == "Failed");
                    if (passedRooms < roomResultDetails.Count)
                    {
                        unitFailed = true;
                    }
                    totalPassed += passedRooms;
                    totalRooms += roomResultDetails.Count;
                    if (passedRooms < roomResultDetails.Count)
                    {
                        // The group key picks the flag: "studio" in any case sets both flags, a
                        // living-room name sets livingRoomFailed, and anything else sets
                        // bedroomFailed.
                        if (keyValuePair.Key.ToLower() == "studio")
                        {
                            livingRoomFailed = true;
                            bedroomFailed = true;
                        }
                        else if (roomTypes.Contains(keyValuePair.Key))
                        {
                            livingRoomFailed = true;
                        }
                        else
                        {
                            bedroomFailed = true;
                        }
                    }
                }
                // A unit whose groups are all empty, such as one with only north-facing rooms
                // under soutFacingOnly, is neither counted nor added to the returned dictionary.
                if (totalRooms > 0)
                {
                    totalUnits++;
                    if (unitFailed)
                        totalSuUnitsWithSouth++;
                    if (livingRoomFailed)
                        totalNonSuDwelling++;
                    if (bedroomFailed)
                        totalSuUnitsWithNonSouth++;
                    // Equality means every counted room was rated "Failed". Example: 4 of 4 gives
                    // "No", while 3 of 4 gives "Yes".
                    if (totalPassed == totalRooms)
                    {
                        totalSuDwelling++;
                        buildingList.Add(buildingResult.Name, "No");
                    }
                    else
                    {
                        totalDwellings++;
                        buildingList.Add(buildingResult.Name, "Yes");
                    }
                }

                currentBuildingName = buildingNameRoot;
            }
            // The loop writes totals only on a change of root, so the last root's totals are
            // written here.
            rowsToChange.Add(InsertEmptyRow());
            excelGenerator.StartCurrentDataRow(ge);
            excelGenerator.AddDataToColumn(1, currentBuildingName, summaryBuildingNameCF);
            excelGenerator.AddDataToColumn(51, totalUnits);
            excelGenerator.AddDataToColumn(52, totalDwellings, null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(53, totalSuDwelling, null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(54, totalSuUnitsWithSouth, null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(55, totalNonSuDwelling);
            excelGenerator.AddDataToColumn(56, totalSuUnitsWithNonSouth);
            excelGenerator.AppendCurrentDataRow();
            // The total row sums each column from row 17 down to the row just before it, which
            // takes in every subtotal row written above.
            rowsToChange.Add(InsertEmptyRow());
            excelGenerator.StartCurrentDataRow(totalCF);
            excelGenerator.AddDataToColumn(1, "Global Total");
            excelGenerator.AddDataToColumn(51, $"=SUM(B17:B{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(52, $"=SUM(C17:C{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(53, $"=SUM(D17:D{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(54, $"=SUM(E17:E{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(55, $"=SUM(F17:F{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(56, $"=SUM(G17:G{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1);
            excelGenerator.AppendCurrentDataRow();
            // The sheet is built only after all rows are appended; row heights are changed
            // afterwards, using the indices InsertEmptyRow returned.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            excelGenerator.ChangeRowsHeight(rowsToChange, 6);
            return buildingList;

        }

        /// <summary>
        /// Groups rooms with groupRoomsByBuildingName and then with groupRoomsByFloorName; GroupBy
        /// keeps the order in which each group first appears. Each building gets a heading row and
        /// a BuildingResult under CalculationType.SDA, and each room gets a data row followed by a
        /// spacer row.
        /// </summary>
        private List<BuildingResult> CreateSDA_BS_EN(List<Room> rooms)
        {
            var columnIndex = excelGenerator.HeaderRow;

            List<BuildingResult> results = new List<BuildingResult>();

            string colour = GetHexColor(216, 216, 216);

            CellFormatM formatBuildingName = new CellFormatM() { ForeColor = colour };
            // One results instance, fetched for the EN 17037 SDA type with the current Regulation
            // and metre units, serves every room.
            CalculationResults calculationResults = CalculationResults.GetInstance(CalculationType.SDABS_EN17037, Regulation, "meter");
            foreach (IGrouping<string, Room> buildingGrouping in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> roomsInBuilding = buildingGrouping.ToList();
                // The heading uses the first room's building name; GroupBy never yields an empty
                // group, so index 0 exists.
                AddBuildingNameRows(roomsInBuilding[0].BuildingName, 2, 1304, HorizontalStyles.Left, 12);

                BuildingResult buildingResult = new BuildingResult(roomsInBuilding[0].BuildingName, new List<CalculationType>() { CalculationType.SDA });
                results.Add(buildingResult);

                foreach (IGrouping<string, Room> floorGrouping in roomsInBuilding.GroupBy(groupRoomsByFloorName))
                {
                    List<Room> roomsOnFloor = floorGrouping.ToList();
                    int rowIndex = excelGenerator.CurrentRowIndex;
                    for (int i = 0; i < roomsOnFloor.Count; i++)
                    {
                        Room room = roomsOnFloor[i];
                        SDABS_EN17037ResultsDetails resultDetails = calculationResults.GetResults(room) as SDABS_EN17037ResultsDetails;
                        // Each room's result is stored in the building's results under its room
                        // type before its row is written.
                        buildingResult.AddResults(CalculationType.SDA, resultDetails, "", room.RoomType);

                        excelGenerator.StartCurrentDataRow(ge);

                        // The floor name goes only on a floor group's first row, after
                        // ReplaceFloorName, so later rows leave that cell blank.
                        if (i == 0)
                        {
                            excelGenerator.AddDataToColumn(2, ReplaceFloorName(room.FloorName), floorRefCF);
                        }

                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        excelGenerator.AddDataToColumn(10, resultDetails.RoomArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1302, resultDetails.CalculationArea, null, CellBorder.None, 2);
                        // Computed values go through CreateCellValue with "N/R" passed alongside;
                        // the trailing argument differs per column.
                        excelGenerator.AddDataToColumn(1321, CreateCellValue(resultDetails.MedianLux, 0, "N/R"), null, CellBorder.None, 0);
                        excelGenerator.AddDataToColumn(1303, CreateCellValue(resultDetails.Proposed, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(1304, CreateCellValue(resultDetails.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9);

                        excelGenerator.AppendCurrentDataRow();
                        InsertEmptyRow();
                    }
                }
            }

            // The sheet is built once, after the rows for every building are appended.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            return results;
        }
    }
}
