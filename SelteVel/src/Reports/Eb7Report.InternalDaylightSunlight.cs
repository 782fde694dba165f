/*
 * Builds the internal daylight and sunlight worksheet of the report. Rooms are grouped by
 * building, then floor, then room attribute, and each room's sDA, daylight factor and sunlight
 * exposure results are written as one spreadsheet row per window, followed by a blank row.
 * Room-level numbers are written as values, while target checks, area-ratio bands and sun-hour
 * bands are written as Excel formulas that refer to columns found through the header row, so they
 * recalculate in the workbook. The same results are collected into one BuildingResult per
 * building, and a sunlight pass flag per floor and attribute group is returned through the out
 * parameter. After all rows exist, the sheet is created and Yes/No conditional formatting is
 * applied to four result columns.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class Eb7Report : ExcelBase
    {
        /// <summary>
        /// Returns one BuildingResult per building group, each holding the SDABS_EN17037, DF and SE
        /// results of its rooms. The out dictionary maps each building name to a list of
        /// (floor_attribute, passes) pairs, where passes is true when any room of that group
        /// reaches sePassTarget possible sun hours. Every room must yield results of the matching
        /// details types, because the as casts give null otherwise and the property reads below
        /// would throw.
        /// </summary>
        private List<BuildingResult> CreateInternalDaylightSunlight(List<Room> rooms, out Dictionary<string, List<Tuple<string, bool>>> sePassesByBuildingUnits)
        {
            // Placeholders are {0} the achieved-median column letter, {1} the target column letter
            // and {2} the row. For example, target 300 and median 320 gives "Yes", while a
            // non-numeric median gives "No". It is used for both the sDA and the daylight factor
            // checks.
            const string sdaTargetFmla = "=IF(AND(ISNUMBER({0}{2}), {0}{2} >= {1}{2}), \"Yes\", \"No\")";
            // Ratio of achieved median to target on the same row, blank when the median is not a
            // number; for example, 150 against 300 gives 0.5.
            const string sdaApplicableAreaRatioFmla = "=IF(ISNUMBER({0}{2}), {0}{2}/{1}{2}, \"\")";
            // Bands the achieved median as a share of the target. With a target of 300, a median
            // of 60 gives "<25", 150 gives "50-75" and 240 gives ">=75". A median at or above the
            // target, such as 300, matches no branch and gives an empty string, as does an empty
            // median cell.
            const string sdaApplicableAreaRatioRangeFmla = "=IF({0}{2}=\"\", \"\", IF({0}{2}<{1}{2} * 0.25, \"<25\", IF(AND({0}{2}>={1}{2}*0.25,{0}{2}<{1}{2}*0.5),\"25-50\",IF(AND({0}{2}>={1}{2}*0.5,{0}{2}<{1}{2}*0.75),\"50-75\",IF(AND({0}{2}>={1}{2}*0.75,{0}{2}<{1}{2}),\">=75\",\"\")))))";
            // {0} is the column letter of the per-room sun-hours Yes/No cells, and {1}:{2} are the
            // first and last rows of one attribute group. The result is "Yes" when any cell in
            // that span holds yes, which COUNTIF matches without regard to case.
            const string seWindowShadingRequiredFmla = "=IF(COUNTIF({0}{1}:{0}{2}, \"yes\") > 0, \"Yes\", \"No\")";
            // Bands possible sun hours in the given cell: 0.3 gives "< 0.5", 0.7 gives "0.5-0.99"
            // and 1.2 gives "1-1.49". A value of 1.5 or more, or an empty cell, gives an empty
            // string.
            const string sePossibleSunHoursRangeFmla = "=IF({0}{1}=\"\",\"\",IF({0}{1}<0.5,\"< 0.5\",IF(AND({0}{1}>=0.5, {0}{1}<1),\"0.5-0.99\",IF(AND({0}{1}>=1, {0}{1}<1.5),\"1-1.49\",\"\"))))";

            var headerRow = excelGenerator.HeaderRow;
            List<BuildingResult> buildingResults = new List<BuildingResult>();

            // Header letters are looked up by the same numeric column ids passed to
            // AddDataToColumn below, so each formula points at the cell written under that id.
            // Changing an id in one place needs the same change in the other.
            var sdaProposedMedianIlluminanceCL = headerRow[1310].Letter;
            var sdaMedianIlluminanceCL = headerRow[1321].Letter;
            var adfProposedMedianAchievedCL = headerRow[1120].Letter;
            var adfMedianAchievedCL = headerRow[1140].Letter;

            var sePossibleSunHoursCL = headerRow[1601].Letter;
            // Letter of the column with id 1609, which holds the per-room sunlight Yes/No; both
            // the shading COUNTIF and its conditional formatting read it.
            var sePossibleSunHoursLEQColumn = excelGenerator.HeaderRow[1609].Letter;

            // Each of these three letters marks a column that receives a Yes/No result and later
            // gets conditional formatting: 1316 is the sDA target check, 1104 the daylight factor
            // target check and 53 the shading formula.
            string seWindowShadingRequiredCL = headerRow[1316].Letter;
            string adfRoomsMeetTargetCL = headerRow[1104].Letter;
            var sdaRoomsMeetTargetCL = headerRow[53].Letter;

            // Each instance supplies per-room results for one calculation type, under the same
            // regulation set and unit string.
            CalculationResults sdaResults = CalculationResults.GetInstance(CalculationType.SDABS_EN17037, Regulations.EcoHomes_BREEAM_2025, "meter");
            CalculationResults dfResults = CalculationResults.GetInstance(CalculationType.DF, Regulations.EcoHomes_BREEAM_2025, "meter");
            CalculationResults seResults = CalculationResults.GetInstance(CalculationType.SE, Regulations.EcoHomes_BREEAM_2025, "meter");

            // Grouping keys come from the selector methods, but the building names written to the
            // sheet and the out dictionary are taken from the first room of each group.
            var roomsOfBuildings = rooms.GroupBy(groupRoomsByBuildingName);
            var roomsTypes = rooms.Select(r => r.RoomType).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // Results are collected per room type. String keys use the dictionary's default
            // ordinal, case-sensitive comparison, so room types differing only in case get
            // separate lists.
            var sdaTargetResultsByRoomType = new Dictionary<string, List<ResultDetails>>();
            var adfResultsByRoomType = new Dictionary<string, List<ResultDetails>>();
            var seResultsByRoomType = new Dictionary<string, List<ResultDetails>>();
            // Assigned before the loop so the out parameter is set even when rooms is empty, in
            // which case both it and the returned list stay empty.
            sePassesByBuildingUnits = new Dictionary<string, List<Tuple<string, bool>>>();

            foreach (var roomsOfBuilding in roomsOfBuildings)
            {
                // Column id that receives the building name.
                const int unitColumn = 1;
                // Counts the rooms with windows written so far in this building. The building name
                // is written only while it is zero, so it appears once, on the first window row of
                // the first room that has windows.
                int unitWithinBuildingCount = 0;

                var roomsList = roomsOfBuilding.ToList();
                // Null descriptions become empty strings before being written to column 4.
                roomsList.ForEach(r => r.Description = r.Description ?? "");
                // The group holds at least one room, so roomsList[0] exists; its building name
                // labels both the result and the out dictionary entry.
                var buildingResult = new BuildingResult(roomsList[0].BuildingName, new List<CalculationType> { CalculationType.SDABS_EN17037, CalculationType.DF, CalculationType.SE });
                buildingResults.Add(buildingResult);

                // The indexer replaces any list already stored under the same building name.
                sePassesByBuildingUnits[roomsList[0].BuildingName] = new List<Tuple<string, bool>>();

                foreach (var roomsOfFloor in roomsList.GroupBy(groupRoomsByFloorName))
                {
                    var roomsOfFloorList = roomsOfFloor.ToList();
                    // Attribute groups are written in the order of their keys after
                    // Helper.PadNumbers, so the row order of units within a floor follows that
                    // transformed key.
                    foreach (var roomsOfRoomAttributes in roomsOfFloorList.GroupBy(groupRoomsByRoomAttribute).OrderBy(kvp => Helper.PadNumbers(kvp.Key)))
                    {
                        // Reset for each attribute group and set once any room in it reaches the
                        // target; it never goes back to false within the group.
                        bool sePassesForRoom = false;

                        int unitWithinRoomCount = 0;
                        // Row index before any row of this group is written; together with
                        // totalRowsForUnit it bounds the shading COUNTIF range.
                        int unitStartRowIndex = excelGenerator.CurrentRowIndex;

                        var roomsList2 = roomsOfRoomAttributes.ToList();
                        // Each room produces one row per window plus one blank row, so the group
                        // spans rooms plus windows rows. For example, two rooms with 3 and 1
                        // windows give 2 + 4 = 6 rows, and a start row of 10 gives the range
                        // 10:15.
                        var totalRowsForUnit = roomsList2.Count;
                        roomsList2.ForEach(r => totalRowsForUnit += r.Windows.Count);

                        for (var i = 0; i < roomsList2.Count; i++)
                        {
                            Room room = roomsList2[i];

                            SDABS_EN17037ResultsDetails sdaResultsObject = sdaResults.GetResults(room) as SDABS_EN17037ResultsDetails;
                            DFResultDetails dfResultsObject = dfResults.GetResults(room) as DFResultDetails;
                            SEResultDetails seResultsObject = seResults.GetResults(room) as SEResultDetails;

                            // Uses the same comparison as the Yes/No written to column 1609, so
                            // the flag agrees with those cells.
                            sePassesForRoom = sePassesForRoom || (seResultsObject.ProposedHours >= sePassTarget);

                            if (!sdaTargetResultsByRoomType.ContainsKey(room.RoomType))
                            {
                                sdaTargetResultsByRoomType[room.RoomType] = new List<ResultDetails>();
                            }
                            sdaTargetResultsByRoomType[room.RoomType].Add(sdaResultsObject);

                            if (!adfResultsByRoomType.ContainsKey(room.RoomType))
                            {
                                adfResultsByRoomType[room.RoomType] = new List<ResultDetails>();
                            }
                            adfResultsByRoomType[room.RoomType].Add(dfResultsObject);

                            if (!seResultsByRoomType.ContainsKey(room.RoomType))
                            {
                                seResultsByRoomType[room.RoomType] = new List<ResultDetails>();
                            }
                            seResultsByRoomType[room.RoomType].Add(seResultsObject);

                            // Every room adds to the building result, including rooms with no
                            // windows, which write no detail row.
                            buildingResult.AddResults(CalculationType.SDABS_EN17037, sdaResultsObject, "", room.RoomType);
                            buildingResult.AddResults(CalculationType.DF, dfResultsObject, "", room.RoomType);
                            buildingResult.AddResults(CalculationType.SE, seResultsObject, "", room.RoomType);

                            // Rows are written per window; a room without windows gets no row
                            // here, only the blank row below.
                            for (int windowIndex = 0; windowIndex < room.Windows.Count; windowIndex++)
                            {
                                Window window = room.Windows[windowIndex];
                                excelGenerator.StartCurrentDataRow();
                                // The first window row carries all room-level values and formulas.
                                // Later windows of the same room get only their name, angle and
                                // north-facing flag, plus empty bordered cells.
                                if (windowIndex == 0)
                                {
                                    if (unitWithinBuildingCount == 0)
                                    {
                                        excelGenerator.AddDataToColumn(unitColumn, room.BuildingName, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);
                                    }
                                    // Description and floor name are written only for the first
                                    // room with windows in the attribute group, leaving the later
                                    // rooms' cells blank.
                                    if (unitWithinRoomCount == 0)
                                    {
                                        excelGenerator.AddDataToColumn(4, room.Description, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);
                                    }
                                    if (unitWithinRoomCount == 0)
                                    {
                                        excelGenerator.AddDataToColumn(2, room.FloorName, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                    }
                                    // Room name, first window name and room type appear on the
                                    // first row of every room.
                                    excelGenerator.AddDataToColumn(3, room.Name, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);
                                    excelGenerator.AddDataToColumn(7, window.Name, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);
                                    excelGenerator.AddDataToColumn(6, room.RoomType, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);

                                    excelGenerator.AddDataToColumn(1310, CreateCellValue(sdaResultsObject.TargetLux, 0, "N/R"), null, CellBorder.Left, 1, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1304, CreateCellValue(sdaResultsObject.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1321, CreateCellValue(sdaResultsObject.MedianLux, 0, "N/R"), null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);
                                    // Compares the achieved median lux (id 1321) with the target
                                    // lux (id 1310) on this row, writing the Yes/No into column
                                    // 1316.
                                    string allWindowDetailsTargetsFmla = String.Format(sdaTargetFmla, sdaMedianIlluminanceCL, sdaProposedMedianIlluminanceCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(1316, allWindowDetailsTargetsFmla, null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);

                                    // The sDA area-ratio band and plain ratio go to columns 51 and
                                    // 55, both computed from the same pair of cells.
                                    string sdaApplicableAreaRatioRangeFmla2 = String.Format(sdaApplicableAreaRatioRangeFmla, sdaMedianIlluminanceCL, sdaProposedMedianIlluminanceCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(51, sdaApplicableAreaRatioRangeFmla2, null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);

                                    string sdaApplicableAreaRatioFmla2 = String.Format(sdaApplicableAreaRatioFmla, sdaMedianIlluminanceCL, sdaProposedMedianIlluminanceCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(55, sdaApplicableAreaRatioFmla2, null, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);

                                    // Same layout as the sDA block, using the required (1120) and
                                    // median (1140) daylight factor cells, with the check in 1104
                                    // and the band and ratio in 52 and 56.
                                    excelGenerator.AddDataToColumn(1120, CreateCellValue(dfResultsObject.ReqADF, 0, "N/R"), null, CellBorder.Left, 165, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1134, CreateCellValue(dfResultsObject.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1140, CreateCellValue(dfResultsObject.MedianDf, 0, "N/R"), null, CellBorder.None, 165, "", VerticalStyles.None, HorizontalStyles.None);

                                    string medianDFTargetsFormula = String.Format(sdaTargetFmla, adfMedianAchievedCL, adfProposedMedianAchievedCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(1104, medianDFTargetsFormula, null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);

                                    string medianDFApplicableAreaRatioRangeFmla = String.Format(sdaApplicableAreaRatioRangeFmla, adfMedianAchievedCL, adfProposedMedianAchievedCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(52, medianDFApplicableAreaRatioRangeFmla, null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);

                                    string medianDFApplicableAreaRatioFmla = String.Format(sdaApplicableAreaRatioFmla, adfMedianAchievedCL, adfProposedMedianAchievedCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(56, medianDFApplicableAreaRatioFmla, null, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);

                                    excelGenerator.AddDataToColumn(1603, sePassTarget, null, CellBorder.Left, 164, "", VerticalStyles.None, HorizontalStyles.None); // Target

                                    excelGenerator.AddDataToColumn(1601, CreateCellValue(seResultsObject.ProposedHours, 0, "N/R"), null, CellBorder.None, 164, "", VerticalStyles.None, HorizontalStyles.None);  //SE Possible Sun Hours
                                    // Computed in code rather than by formula, so this cell holds
                                    // a fixed Yes/No string that the COUNTIF below and the
                                    // conditional formatting read.
                                    excelGenerator.AddDataToColumn(1609, (seResultsObject.ProposedHours >= sePassTarget) ? "Yes" : "No", null, CellBorder.None, 164, "", VerticalStyles.None, HorizontalStyles.None); //SE Possible Sun hours. Target

                                    // Every room in the group gets the same range, covering all
                                    // rows of the group, so each room's cell shows Yes when any
                                    // room in its attribute group reaches the target.
                                    string sunHoursFmla = String.Format(seWindowShadingRequiredFmla, sePossibleSunHoursLEQColumn, unitStartRowIndex, unitStartRowIndex + totalRowsForUnit - 1);
                                    excelGenerator.AddDataToColumn(53, sunHoursFmla, null, CellBorder.None, 164, "", VerticalStyles.None, HorizontalStyles.None);

                                    // Angle and north-facing flag are written on every window row,
                                    // in both branches.
                                    excelGenerator.AddDataToColumn(9, window.British2DAngle, null, CellBorder.None, 1, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(54, window.IsNorthFacing ? "N/F" : "", null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);

                                    // Bands the sun-hours value written to column 1601 on this
                                    // same row.
                                    var possibleSunHoursRangeFmla = String.Format(sePossibleSunHoursRangeFmla, sePossibleSunHoursCL, excelGenerator.CurrentRowIndex);
                                    excelGenerator.AddDataToColumn(1604, possibleSunHoursRangeFmla, null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);
                                }
                                else
                                {
                                    // Empty cells carry the same left border as the first row's
                                    // 1310, 1120 and 1603 cells, so the border runs down every row
                                    // of the room.
                                    excelGenerator.AddDataToColumn(7, window.Name, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.Left);
                                    excelGenerator.AddDataToColumn(1310, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1120, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(1603, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);

                                    excelGenerator.AddDataToColumn(9, window.British2DAngle, null, CellBorder.None, 1, "", VerticalStyles.None, HorizontalStyles.None);
                                    excelGenerator.AddDataToColumn(54, window.IsNorthFacing ? "N/F" : "", null, CellBorder.None, 0, "", VerticalStyles.None, HorizontalStyles.None);
                                }
                                // The row-relative formulas above use CurrentRowIndex while the
                                // row is open, so they must be built between StartCurrentDataRow
                                // and this call.
                                excelGenerator.AppendCurrentDataRow();
                            }

                            // add an empty row after 
                            excelGenerator.StartCurrentDataRow();
                            // This blank row is the extra row counted per room in
                            // totalRowsForUnit; dropping it would shift the COUNTIF range.
                            excelGenerator.AddDataToColumn(1310, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(1120, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(1603, "", null, CellBorder.Left, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AppendCurrentDataRow();

                            // Counters advance only for rooms with windows, so a windowless room
                            // does not take the first-room slot that writes the building,
                            // description and floor names.
                            if (room.Windows.Count > 0)
                            {
                                unitWithinRoomCount++;
                                unitWithinBuildingCount++;
                            }
                        }

                        // Groups with a blank attribute key are left out of the out dictionary.
                        // Others are keyed as floor name, underscore, key (for example, floor "L1"
                        // and key "A3" give "L1_A3"), taking the floor name from the group's first
                        // room.
                        if (!String.IsNullOrWhiteSpace(roomsOfRoomAttributes.Key))
                        {
                            sePassesByBuildingUnits[roomsList[0].BuildingName].Add(
                                System.Tuple.Create(roomsOfFloorList[0].FloorName + '_' + roomsOfRoomAttributes.Key, sePassesForRoom));
                        }
                    }
                }

            }
            // Conditional formatting is added after the sheet is created and uses the header
            // letters found at the start.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            // Create Conditional Formatting

            var sdaRoomsMeetTargetCellRange = $"{seWindowShadingRequiredCL}{excelGenerator.StartRowIndex}:{seWindowShadingRequiredCL}{MaxRowsCount}";
            // Each rule spans the column from StartRowIndex to MaxRowsCount. The condition fixes
            // the column with $ but not the row, so Excel shifts it per cell; for example, with a
            // start row of 5, the cell in row 6 is tested against its own row-6 value. The range
            // here is the column with id 1316, which holds the sDA target check.
            var sdaRoomsMeetTargetConditionNo = $"${seWindowShadingRequiredCL}{excelGenerator.StartRowIndex}=\"No\"";
            var sdaRoomsMeetTargetConditionYes = $"${seWindowShadingRequiredCL}{excelGenerator.StartRowIndex}=\"Yes\"";
            // The two styles are created once and shared by the "No" and "Yes" rules of all four
            // columns.
            var passNormalFormatStyle = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFA6A6A6", true, false, 0, "General");
            excelGenerator.SetConditionalFormatting(sdaRoomsMeetTargetCellRange, ConditionalFormatValues.Expression, passNormalFormatStyle, sdaRoomsMeetTargetConditionNo);
            var passGoodFormatStyle = excelGenerator.CreateDifferentialFormats("FF000000", "FFF0B27A", true, false, 0, "General");
            excelGenerator.SetConditionalFormatting(sdaRoomsMeetTargetCellRange, ConditionalFormatValues.Expression, passGoodFormatStyle, sdaRoomsMeetTargetConditionYes);

            // Daylight factor target check column (id 1104).
            var adfApplicableAreaCellRange = $"{adfRoomsMeetTargetCL}{excelGenerator.StartRowIndex}:{adfRoomsMeetTargetCL}{MaxRowsCount}";
            var adfApplicableAreaCellRange1 = $"${adfRoomsMeetTargetCL}{excelGenerator.StartRowIndex}=\"No\"";
            var adfApplicableAreaCellRange2 = $"${adfRoomsMeetTargetCL}{excelGenerator.StartRowIndex}=\"Yes\"";
            excelGenerator.SetConditionalFormatting(adfApplicableAreaCellRange, ConditionalFormatValues.Expression, passNormalFormatStyle, adfApplicableAreaCellRange1);
            excelGenerator.SetConditionalFormatting(adfApplicableAreaCellRange, ConditionalFormatValues.Expression, passGoodFormatStyle, adfApplicableAreaCellRange2);

            // Per-room sun-hours Yes/No column (id 1609).
            var seRoomeMeetTargetCellRange = $"{sePossibleSunHoursLEQColumn}{excelGenerator.StartRowIndex}:{sePossibleSunHoursLEQColumn}{MaxRowsCount}";
            var seRoomMeetTargetCellRange1 = $"${sePossibleSunHoursLEQColumn}{excelGenerator.StartRowIndex}=\"No\"";
            var seRoomMeetTargetCellRange2 = $"${sePossibleSunHoursLEQColumn}{excelGenerator.StartRowIndex}=\"Yes\"";
            excelGenerator.SetConditionalFormatting(seRoomeMeetTargetCellRange, ConditionalFormatValues.Expression, passNormalFormatStyle, seRoomMeetTargetCellRange1);
            excelGenerator.SetConditionalFormatting(seRoomeMeetTargetCellRange, ConditionalFormatValues.Expression, passGoodFormatStyle, seRoomMeetTargetCellRange2);

            // Column with id 53, which holds the group-wide COUNTIF result.
            var sdadnCellRange = $"{sdaRoomsMeetTargetCL}{excelGenerator.StartRowIndex}:{sdaRoomsMeetTargetCL}{MaxRowsCount}";
            var sdadnCellRange1 = $"${sdaRoomsMeetTargetCL}{excelGenerator.StartRowIndex}=\"No\"";
            var sdadnCellRange2 = $"${sdaRoomsMeetTargetCL}{excelGenerator.StartRowIndex}=\"Yes\"";
            excelGenerator.SetConditionalFormatting(sdadnCellRange, ConditionalFormatValues.Expression, passNormalFormatStyle, sdadnCellRange1);
            excelGenerator.SetConditionalFormatting(sdadnCellRange, ConditionalFormatValues.Expression, passGoodFormatStyle, sdadnCellRange2);

            // One entry per building group, in the order in which GroupBy first met each building.
            return buildingResults;
        }
    }
}
