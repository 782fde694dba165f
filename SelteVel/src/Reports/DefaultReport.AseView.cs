/*
 * Builds two report sheets, one for annual sunlight exposure (ASE) results and one for View
 * results. Both walk the rooms grouped by building name, then by floor name or room attribute, and
 * fetch each room's details from a CalculationResults instance. They write rows through the shared
 * excelGenerator, using its current and previous row indexes to find where each group or room
 * starts and ends, so borders can be drawn after the rows are appended. ASE writes one row per
 * room and View writes three. Each method ends with CreateSheet, and ASE then adds conditional
 * formatting on its yes/no column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Writes one row per room that has ASE results. The group label sits in column 2 (floor)
        /// or column 4 (description), depending on the report's attribute sort setting. After each
        /// group's rows it optionally merges the label cells, outlines four column blocks, and
        /// after the sheet is created highlights rows whose yes/no cell reads NO.
        /// </summary>
        private void CreateASE(List<Room> rooms)
        {
            ASEResultDetails resultDetails = null;
            CalculationResults results = CalculationResults.GetInstance(CalculationType.ASE, Regulation, "meter");
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            // A value of 0 or 1 groups by floor name, and 2 or more groups by room attribute. Room
            // attribute parameters are loaded into roomBll for any value above 0, before any
            // grouping runs.
            var attributeOrderIndex = DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.SortByAttributeOrderIndex;
            if (attributeOrderIndex > 0)
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);

            // GroupBy keeps the order in which each building first appears, and every group has at
            // least one room, so buildingRooms[0] always exists.
            foreach (var buildingRoomsGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = buildingRoomsGroup.ToList();
                AddBuildingNameRows(buildingRooms[0].BuildingName);

                // The cast gives the conditional expression a delegate type, since two bare method
                // groups have none. The chosen key decides what each inner group represents.
                foreach (var floorRoomsGroup in buildingRooms.GroupBy(attributeOrderIndex < 2 ? (Func<Room, string>)groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = floorRoomsGroup.ToList();
                    // Captured before any row is written so the merge and the outline borders
                    // below span exactly this group's rows.
                    var startRowIndex = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        var room = floorRooms[i];
                        // The as cast yields null when the result is not ASE detail, and such
                        // rooms add no row to the sheet.
                        resultDetails = results.GetResults(room) as ASEResultDetails;

                        if (resultDetails != null)
                        {
                            excelGenerator.StartCurrentDataRow(rowHeightMultiple);

                            // The group label goes only on the first room's row, so a merged label
                            // cell holds a single value.
                            if (i == 0)
                            {
                                if (attributeOrderIndex < 2)
                                    excelGenerator.AddDataToColumn(2, room.FloorName);
                                else
                                    excelGenerator.AddDataToColumn(4, room.Description);
                            }

                            // The column that is not the group label is filled on every row. For
                            // example, with floor grouping, column 2 shows the floor once and
                            // column 4 shows each room's description.
                            if (attributeOrderIndex < 2)
                                excelGenerator.AddDataToColumn(4, room.Description);
                            else
                                excelGenerator.AddDataToColumn(2, room.FloorName);

                            excelGenerator.AddDataToColumn(3, room.Name);
                            excelGenerator.AddDataToColumn(5, room.PropertyType);
                            excelGenerator.AddDataToColumn(6, room.RoomType);
                            excelGenerator.AddDataToColumn(10, resultDetails.RoomArea);
                            // The integer keys are the same header ids looked up in headerRow for
                            // borders and cell letters below.
                            excelGenerator.AddDataToColumn(1411, CreateCellValue(resultDetails.CalculationArea, 0));
                            excelGenerator.AddDataToColumn(1412, CreateCellValue(resultDetails.AsePrPercent, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1409, resultDetails.AseReqLux, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1410, resultDetails.AseHourPerYear, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1413, resultDetails.AreaToComply, greyBackGroundCF9);
                            excelGenerator.AddDataToColumn(1404, resultDetails.YesOrNoText);
                            excelGenerator.AddDataToColumn(1406, resultDetails.CalcDateTime);
                            excelGenerator.AddDataToColumn(1407, resultDetails.Version);
                            excelGenerator.AddDataToColumn(1408, resultDetails.CalcMethod);
                            excelGenerator.AppendCurrentDataRow();
                        }
                    }

                    // Merges the same column that received the group label: column 2 for floor
                    // grouping, column 4 for attribute grouping.
                    if (mergeFloorNameRows)
                    {
                        int columnIndex = attributeOrderIndex < 2 ? 2 : 4;
                        excelGenerator.MergeCells(columnIndex, startRowIndex, columnIndex, excelGenerator.PreviousRowIndex, false);
                    }

                    // Outlines four blocks over the group's rows: room identity columns up to
                    // header 6, header 10 to 1412, 1409 to 1413, and the single yes/no column
                    // 1404.
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, startRowIndex, headerRow[6].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[10].Index, startRowIndex, headerRow[1412].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[1409].Index, startRowIndex, headerRow[1413].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(headerRow[1404].Index, startRowIndex, headerRow[1404].Index, excelGenerator.PreviousRowIndex);
                }
            }

            // The sheet is created from the row just above the first data row, and the conditional
            // formatting that follows is applied after it.
            CreateSheet(excelGenerator.StartRowIndex - 1);
            var ieCellref = headerRow[1404].Letter;
            // Covers the yes/no column from the first data row down to MaxRowsCount. For example,
            // with letter M, StartRowIndex 5 and MaxRowsCount 1000, this gives "M6:M1000".
            string sqref = string.Format("{0}{1}:{0}{2}", ieCellref, excelGenerator.StartRowIndex + 1, MaxRowsCount);
            uint differentialStyle1 = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false);
            // The formula names the top-left cell of the range with a relative row. Excel
            // therefore checks each row's own cell, and the differential format applies wherever
            // that cell equals "NO".
            string formula1 = string.Format("${0}{1}=\"NO\"", ieCellref, excelGenerator.StartRowIndex + 1);
            excelGenerator.SetConditionalFormatting(sqref, ConditionalFormatValues.Expression, differentialStyle1, formula1);
        }

        /// <summary>
        /// Writes three rows per room with View results, labelled Min, Med and High. Each row pairs
        /// criterion thresholds with the room's percentages, and each room gets its own set of
        /// outline borders. Unlike the ASE sheet, it does no label merging and no conditional
        /// formatting.
        /// </summary>
        private void CreateView(List<Room> rooms)
        {
            ViewResultDetails resultDetails = null;
            CalculationResults results = CalculationResults.GetInstance(CalculationType.View, Regulation, "meter");
            // Thresholds for every level come from this criterion object, shared by all rooms,
            // while the percentages come from each room's result details.
            var criterion = results.Criterion as ViewEN17037Criterion;
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            var attributeOrderIndex = DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.SortByAttributeOrderIndex;
            if (attributeOrderIndex > 0)
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);

            var buildingGroups = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var buildingRoomsGroup in buildingGroups)
            {
                var buildingRooms = buildingRoomsGroup.ToList();
                AddBuildingNameRows(buildingRooms[0].BuildingName);

                foreach (var floorRoomsGroup in buildingRooms.GroupBy(attributeOrderIndex < 2 ? (Func<Room, string>)groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = floorRoomsGroup.ToList();
                    var startRowIndex = excelGenerator.CurrentRowIndex;

                    foreach (var room in floorRooms)
                    {
                        // View details come from GetSelftestResults rather than GetResults. Rooms
                        // whose result is not ViewResultDetails are skipped.
                        resultDetails = results.GetSelftestResults(room) as ViewResultDetails;

                        if (resultDetails != null)
                        {
                            // Marks the room's first row so the borders after its three rows
                            // enclose only that room.
                            var roomStartRowIndex = excelGenerator.CurrentRowIndex;
                            excelGenerator.StartCurrentDataRow(rowHeightMultiple);

                            // The label decision uses the row position rather than a loop counter.
                            // The label is written only when this row starts at the group's first
                            // row index.
                            if (startRowIndex == excelGenerator.CurrentRowIndex)
                            {
                                if (attributeOrderIndex < 2)
                                    excelGenerator.AddDataToColumn(2, room.FloorName);
                                else
                                    excelGenerator.AddDataToColumn(4, room.Description);
                            }

                            if (attributeOrderIndex < 2)
                                excelGenerator.AddDataToColumn(4, room.Description);
                            else
                                excelGenerator.AddDataToColumn(2, room.FloorName);

                            excelGenerator.AddDataToColumn(3, room.Name);
                            excelGenerator.AddDataToColumn(5, room.PropertyType);
                            excelGenerator.AddDataToColumn(6, room.RoomType);
                            excelGenerator.AddDataToColumn(10, resultDetails.RoomArea);
                            excelGenerator.AddDataToColumn(1501, CreateCellValue(resultDetails.EffectiveArea, 0));

                            // Min
                            excelGenerator.AddDataToColumn(1502, "Min");
                            // Grey-styled cells hold the criterion limits, and the next cell holds
                            // the room's achieved percentage for that limit.
                            excelGenerator.AddDataToColumn(1509, criterion.HzAngMin, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1505, CreateCellValue(resultDetails.HzAnglePercentMin, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1510, criterion.OutsideDistMin, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1506, CreateCellValue(resultDetails.MinDistPrPercent, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1512, "Landscape", greyBackGroundCF0);
                            excelGenerator.AddDataToColumn(1508, CreateCellValue(resultDetails.PercentOfLayersSeenMin, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1513, CreateCellValue(resultDetails.PercentOfAreaMinCriteria, 0), null, CellBorder.None, 9);
                            // Calculation date, version and method are written only on the Min
                            // row.
                            excelGenerator.AddDataToColumn(1516, resultDetails.CalcDateTime);
                            excelGenerator.AddDataToColumn(1517, resultDetails.Version);
                            excelGenerator.AddDataToColumn(1518, resultDetails.CalcMethod);
                            excelGenerator.AppendCurrentDataRow();

                            // med
                            excelGenerator.StartCurrentDataRow(rowHeightMultiple);
                            excelGenerator.AddDataToColumn(1502, "Med");
                            excelGenerator.AddDataToColumn(1509, criterion.HzAngMid, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1505, CreateCellValue(resultDetails.HzAnglePercentMid, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1510, criterion.OutsideDistMid, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1506, CreateCellValue(resultDetails.MidDistPrPercent, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1512, "Landscape + Sky/Ground", greyBackGroundCF0);
                            excelGenerator.AddDataToColumn(1508, CreateCellValue(resultDetails.PercentOfLayersSeenMid, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1513, CreateCellValue(resultDetails.PercentOfAreaMidCriteria, 0), null, CellBorder.None, 9);
                            excelGenerator.AppendCurrentDataRow();

                            // max
                            excelGenerator.StartCurrentDataRow(rowHeightMultiple);
                            excelGenerator.AddDataToColumn(1502, "High");
                            excelGenerator.AddDataToColumn(1509, criterion.HzAngMax, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1505, CreateCellValue(resultDetails.HzAnglePercentMax, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1510, criterion.OutsideDistMax, greyBackGroundCF1);
                            excelGenerator.AddDataToColumn(1506, CreateCellValue(resultDetails.MaxDistPrPercent, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1512, "All", greyBackGroundCF0);
                            excelGenerator.AddDataToColumn(1508, CreateCellValue(resultDetails.PercentOfLayersSeenMax, 0), null, CellBorder.None, 9);
                            excelGenerator.AddDataToColumn(1513, CreateCellValue(resultDetails.PercentOfAreaMaxCriteria, 0), null, CellBorder.None, 9);
                            excelGenerator.AppendCurrentDataRow();

                            // Outlines the identity columns through the level column, then three
                            // column pairs. Each pair runs from a limit cell (1509, 1510, 1512) to
                            // its matching percentage cell (1505, 1506, 1508), and every block
                            // spans the room's three rows.
                            excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, roomStartRowIndex, headerRow[1502].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[1509].Index, roomStartRowIndex, headerRow[1505].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[1510].Index, roomStartRowIndex, headerRow[1506].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[1512].Index, roomStartRowIndex, headerRow[1508].Index, excelGenerator.PreviousRowIndex);
                            // The last column gets its own outline over the same three rows.
                            excelGenerator.AddOutlineBorder(excelGenerator.EndColumnIndex, roomStartRowIndex, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                        }
                    }
                }
            }

            // Called with the row above the first data row, the same argument the ASE sheet uses.
            CreateSheet(excelGenerator.StartRowIndex - 1);
        }
    }
}
