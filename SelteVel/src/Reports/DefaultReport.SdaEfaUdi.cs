/*
 * Builds two worksheet sections from a list of rooms: SDA/EFA results and UDI/EFA results. Both
 * methods take per-room result details from a CalculationResults instance and group rooms by
 * building, then by floor or room attribute depending on the sort setting. They write one row per
 * room through the shared excelGenerator, whose current and previous row indexes bound each
 * group's merged label cells and outline borders. Each method calls CreateSheet once, after all
 * rows are written. The SDA method also returns the collected results per building, and the UDI
 * method adds conditional formatting to its credit column once the sheet exists.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using static DrasaVan.BusinessLayer.Settings.ReportSettings;

namespace SelteVel.Reports
{

    internal partial class DefaultReport : ExcelBase
    {

        /// <summary>
        /// Returns one BuildingResult per building group, in first-appearance order. Each holds the
        /// SDAEFA result details of its rooms, stored under the SDA key, in the same order as the
        /// sheet rows.
        /// </summary>
        private List<BuildingResult> CreateSDA_EFA(List<Room> rooms)
        {

            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            List<BuildingResult> buildingResults = new List<BuildingResult>();
            CalculationResults calculationResults = CalculationResults.GetInstance(CalculationType.SDAEFA, Regulation, "meter");

            // Below 2 groups rooms by floor and puts the floor name in column 2 as the group
            // label. 2 or more groups by room attribute and uses the description in column 4
            // instead. Any value above 0 loads room attribute values into roomBll first, so 1
            // loads them but still groups by floor.
            int sortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            //get rooms attribute values
            if (sortByAttributeOrderIndex >0) roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);

            // GroupBy keeps each key's first-appearance order, and every group has at least one
            // room, so bRooms[0] always exists.
            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> bRooms = building.ToList();
                // The building heading rows are written before any room row of that building, so
                // they sit above its groups.
                AddBuildingNameRows(bRooms[0].BuildingName);

                BuildingResult buildingResult = new BuildingResult(bRooms[0].BuildingName, new List<CalculationType>() { CalculationType.SDA });
                buildingResults.Add(buildingResult);

                foreach (var floor in bRooms.GroupBy(sortByAttributeOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    List<Room> floorRooms = floor.ToList();

                    // The row index before the group's first room is used to detect the first row
                    // and as the top of the merge and border ranges.
                    int startIndexOfFloor = excelGenerator.CurrentRowIndex;

                    for (int roomIndex = 0; roomIndex < floorRooms.Count; roomIndex++)
                    {
                        var room = floorRooms[roomIndex];
                        var results = calculationResults.GetResults(room) as SDAEFAResultDetails;
                        // The details are recorded for the returned building result before the row
                        // is written, independent of what the sheet shows.
                        buildingResult.EntitiesResults[CalculationType.SDA].Add(results);


                        excelGenerator.StartCurrentDataRow(new CellFormatM { VerticalAlign = VerticalStyles.Middle });

                        // This holds only for the group's first room, since no row has been
                        // appended yet. The group label is written once, so the later merge over
                        // that column keeps a single visible value.
                        if (startIndexOfFloor == excelGenerator.CurrentRowIndex)
                        {
                            if(sortByAttributeOrderIndex<2) excelGenerator.AddDataToColumn(2, room.FloorName);
                            else excelGenerator.AddDataToColumn(4, room.Description);
                        }

                        // Whichever of columns 2 and 4 is not the group label is filled on every
                        // row.
                        if (sortByAttributeOrderIndex < 2) excelGenerator.AddDataToColumn(4, room.Description); 
                        else excelGenerator.AddDataToColumn(2, room.FloorName);
                        
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        excelGenerator.AddDataToColumn((int)ColumnKey.RoomArea, results.RoomArea, null, CellBorder.None, 2);
                        // Calculation area, proposed value and percent go through CreateCellValue
                        // with 0 and "N/R", unlike room area and average lux, which are written
                        // directly.
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcArea, CreateCellValue(results.CalculationArea, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn((int)ColumnKey.SDAProposed, CreateCellValue(results.Proposed, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn((int)ColumnKey.PercentOfAreaPr, CreateCellValue(results.PercentOfAreaPr, 0, "N/R"), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.AvgLux, results.AvgLux, null, CellBorder.None, 1);
                        // TargetLux through OccupiedHours use the grey-background formats and form
                        // one border block below.
                        excelGenerator.AddDataToColumn((int)ColumnKey.TargetLux, results.TargetLux, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn((int)ColumnKey.AreaToComply, results.AreaToComply, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.HrPerYr, results.HrPerYr, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.OccupiedHours, results.OccupiedHours, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn((int)ColumnKey.AchievedCreditText, results.AchievedCreditText, null, CellBorder.None, 0);
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcDateTime, results.CalcDateTime);
                        excelGenerator.AddDataToColumn((int)ColumnKey.Version, results.Version);
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcMethod, results.CalcMethod);
                        excelGenerator.AppendCurrentDataRow();
                    }

                    //merge floors name for the group.
                    if (mergeFloorNameRows)
                    {
                        // The merged column is the same one that received the group label, 2 for
                        // floor grouping and 4 for attribute grouping.
                        int columnIndex = sortByAttributeOrderIndex < 2 ? 2 : 4;
                        excelGenerator.MergeCells(columnIndex, startIndexOfFloor, columnIndex, excelGenerator.PreviousRowIndex);
                    }


                    // Four separate outlines per group, each from the group's first row to
                    // PreviousRowIndex, its last row. They cover room details from the start
                    // column to header 6, measured results from RoomArea to AvgLux, targets from
                    // TargetLux to OccupiedHours, and the credit column alone.
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, startIndexOfFloor, headerRow[6].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[(int)ColumnKey.RoomArea].Index, startIndexOfFloor, headerRow[(int)ColumnKey.AvgLux].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[(int)ColumnKey.TargetLux].Index, startIndexOfFloor, headerRow[(int)ColumnKey.OccupiedHours].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[(int)ColumnKey.AchievedCreditText].Index, startIndexOfFloor, headerRow[(int)ColumnKey.AchievedCreditText].Index, excelGenerator.PreviousRowIndex);
                }
            }

            // The sheet is created only after every building and group has been written.
            CreateSheet(excelGenerator.StartRowIndex - 1);
            return buildingResults;
        }

        /// <summary>
        /// Follows the same building and group layout as CreateSDA_EFA but uses UDI column keys and
        /// collects nothing for the caller.
        /// </summary>
        private void CreateUDI_Efa(List<Room> rooms)
        {

            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            // The instance is requested for CalculationType.UDI, and each result is cast to
            // UDIEFAResultDetails.
            CalculationResults calculationResults = CalculationResults.GetInstance(CalculationType.UDI, Regulation, "meter");

            int sortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            //get rooms attribute values
            if (sortByAttributeOrderIndex > 0) roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);

            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> bRooms = building.ToList();
                AddBuildingNameRows(bRooms[0].BuildingName);

                // As in the SDA sheet, sortByAttributeOrderIndex picks both the grouping and which
                // of columns 2 and 4 carries the group label.
                foreach (var floor in bRooms.GroupBy(sortByAttributeOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    List<Room> floorRooms = floor.ToList();

                    int startIndexOfFloor = excelGenerator.CurrentRowIndex;

                    for (int roomIndex = 0; roomIndex < floorRooms.Count; roomIndex++)
                    {
                        var room = floorRooms[roomIndex];
                        UDIEFAResultDetails results = calculationResults.GetResults(room) as UDIEFAResultDetails;

                        excelGenerator.StartCurrentDataRow(new CellFormatM { VerticalAlign = VerticalStyles.Middle });

                        if (startIndexOfFloor == excelGenerator.CurrentRowIndex)
                        {
                            if (sortByAttributeOrderIndex < 2) excelGenerator.AddDataToColumn(2, room.FloorName);
                            else excelGenerator.AddDataToColumn(4, room.Description);
                        }

                        if (sortByAttributeOrderIndex < 2) excelGenerator.AddDataToColumn(4, room.Description);
                        else excelGenerator.AddDataToColumn(2, room.FloorName);

                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        // Room area goes to column key 10 as a literal, and the second border
                        // block below starts at the header entry for that same key.
                        excelGenerator.AddDataToColumn(10, results.RoomArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcArea_UDIeEFA, CreateCellValue(results.CalculationArea, 0, "N/R"), null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn((int)ColumnKey.UDIaEFA, CreateCellValue(results.UDIaEFA, 0, "N/R"), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.MinUDIaEFA, CreateCellValue(results.MinUDIaEFA, 0, "N/R"), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.SpacePercentBelowTargetUDIa, CreateCellValue(results.SpacePercentBelowTargetUDIa, 0, "N/R"), null, CellBorder.None, 9);
                        // The grey-background columns from TargetLuxMinEFA to OccupiedHours_UDIe
                        // form the third border block.
                        excelGenerator.AddDataToColumn((int)ColumnKey.TargetLuxMinEFA, results.TargetLuxMinEFA, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn((int)ColumnKey.TargetLuxMaxEFA, results.TargetLuxMaxEFA, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn((int)ColumnKey.TargetAvgUDIaEFA, results.TargetAvgUDIaEFA, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.HrPerYrEFA, results.HrPerYrEFA, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn((int)ColumnKey.OccupiedHours_UDIe, results.OccupiedHours, greyBackGroundCF1);

                        // The yes/no text written here is the value the conditional formatting
                        // after CreateSheet compares with "NO".
                        excelGenerator.AddDataToColumn((int)ColumnKey.AchievedCreditYNText, results.YesOrNoText, null, CellBorder.None);
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcDateTime_UDIeEFA, results.CalcDateTime);
                        excelGenerator.AddDataToColumn((int)ColumnKey.Version_UDIeEFA, results.Version);
                        excelGenerator.AddDataToColumn((int)ColumnKey.CalcMethod_UDIeEFA, results.CalcMethod);
                        excelGenerator.AppendCurrentDataRow();
                    }

                    //merge floors name for the group.
                    if (mergeFloorNameRows)
                    {
                        int columnIndex = sortByAttributeOrderIndex < 2 ? 2 : 4;
                        excelGenerator.MergeCells(columnIndex, startIndexOfFloor, columnIndex, excelGenerator.PreviousRowIndex);
                    }  

                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, startIndexOfFloor, headerRow[6].Index, excelGenerator.PreviousRowIndex);
                    // The second block runs from room area through SpacePercentBelowTargetUDIa,
                    // covering the calculated UDI values.
                    excelGenerator.AddOutlineBorder(headerRow[10].Index, startIndexOfFloor, headerRow[(int)ColumnKey.SpacePercentBelowTargetUDIa].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[(int)ColumnKey.TargetLuxMinEFA].Index, startIndexOfFloor, headerRow[(int)ColumnKey.OccupiedHours_UDIe].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[(int)ColumnKey.AchievedCreditYNText].Index, startIndexOfFloor, headerRow[(int)ColumnKey.AchievedCreditYNText].Index, excelGenerator.PreviousRowIndex);
                }
            }

            // Conditional formatting is added after CreateSheet, using the same StartRowIndex to
            // locate the first data row.
            CreateSheet(excelGenerator.StartRowIndex - 1);


            // Letter is the spreadsheet column letter of the credit column, used to build cell
            // references.
            string colLetter = headerRow[(int)ColumnKey.AchievedCreditYNText].Letter;
            // The range runs from the first data row to MaxRowsCount in the credit column. For
            // example, letter P, StartRowIndex 5 and MaxRowsCount 200 give "P6:P200".
            string range = string.Format($"{colLetter}{excelGenerator.StartRowIndex + 1}:{colLetter}{this.MaxRowsCount}");
            // The differential format is registered first, and its returned id links the rule to
            // that format.
            uint dxfID = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
            // The column is absolute and the row is relative to the range's first cell, so each
            // row tests its own credit cell. With the example above, the formula is $P6="NO".
            string formula = $"${colLetter}{ excelGenerator.StartRowIndex + 1 }=\"NO\"";

            // Apply conditional formatting.
            excelGenerator.SetConditionalFormatting(range, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, dxfID, formula);

        }



    }
}
