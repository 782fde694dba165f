/*
 * Writes three kinds of result tables through excelGenerator: a window-based VSC/APSH table, a
 * room-based DD table and a room-based SGA table. The DD and SGA builders group rooms by building,
 * then by floor name or by room attribute. For each room they fill the current data row and append
 * it, and for each group they merge the label cells and draw outline borders. After the rows are
 * written, CreateSheet is called with StartRowIndex - 1, and only then are conditional formats
 * added or columns hidden; the VSC/APSH builder does this only when at least one row was written.
 * AddRoomColumn supplies one formula cell for the current row.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using DG = DocumentFormat.OpenXml.Drawing;
using DGS = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using OXPS = DocumentFormat.OpenXml.Spreadsheet;

namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {       
        #region Helper methods
        /// <summary>
        /// Picks the existing or proposed formula by isExistingRow and writes it into column 609,
        /// tinted with the matching existing/proposed color. The cell becomes the text "N/A" when
        /// the chosen formula is blank, a plain formula when there is no area formula, and
        /// otherwise a rounded ratio. For example, formula "A1+A2", area "B1" and RoundingPrecision
        /// 2 give "=ROUND((A1+A2) / (B1), 2)".
        /// </summary>
        private void AddRoomColumn(bool isExistingRow, string roomVSCExFormula, string roomVSCPrFormula, string roomVSCAreaFormula)
        {
            string roomVSCFormula = isExistingRow ? roomVSCExFormula : roomVSCPrFormula;

            // Whitespace-only input counts as blank, and a blank main formula wins even when an
            // area formula is given.
            if (string.IsNullOrWhiteSpace(roomVSCFormula))
            {
                roomVSCFormula = "N/A";
            }
            else if (string.IsNullOrWhiteSpace(roomVSCAreaFormula))
            {
                roomVSCFormula = "=" + roomVSCFormula;
            }
            else
            {
                // Both parts are wrapped in parentheses, so "A1+A2" over "B1" divides the whole
                // sum rather than producing A1 + A2/B1.
                roomVSCFormula = "=ROUND((" + roomVSCFormula + ") / (" + roomVSCAreaFormula + "), " + RoundingPrecision + ")";
            }
           
            excelGenerator.AddDataToColumn(609, roomVSCFormula, null, CellBorder.None, 2, isExistingRow ? _existingColor : _proposedColor);
        }
     
        /// <summary>
        /// Rows are written by FillVSCAPSHData before any layout is done. The sheet and the gray
        /// "NO" formats are created only if CurrentRowIndex has moved past StartRowIndex, so an
        /// empty fill returns buildingResults with no sheet created.
        /// </summary>
        protected virtual List<BuildingResult> CreateVSCAPSH(List<Window> wins, bool calcRoomVscApsh)
        {
            // The header row maps column ids to letters; it is read here and used for every range
            // below.
            var hConfigVscApsh = excelGenerator.HeaderRow;
            var buildingResults = FillVSCAPSHData(wins, calcRoomVscApsh);
            // startRow is both the emptiness threshold and the first row of every conditional
            // range.
            int startRow = excelGenerator.StartRowIndex;

            if (excelGenerator.CurrentRowIndex > startRow)
            {
                // CreateSheet runs before any SetConditionalFormatting call, the same order
                // CreateDD keeps.
                CreateSheet(excelGenerator.StartRowIndex - 1, 1);

                // Adjust the conditional format of the "no" columns => gray color
                var conditionalRange = hConfigVscApsh[VSCPResultColumns.VSC_ADEQUATE_COL].Letter;
                // With column letter "K", startRow 5 and MaxRowsCount 1000, the range is
                // "K5:K1000" and the condition is $K5="NO". The column is absolute and the row
                // relative, so each row tests its own cell.
                var formula = string.Format("{0}{1}:{0}{2}", conditionalRange, startRow, MaxRowsCount);
                var condition = string.Format("${0}{1}=\"NO\"", conditionalRange, startRow);
                // A new differential format is created for every rule, so each formatted column
                // gets its own id.
                var dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
                excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);

                // Same rule as above, applied to the APSH adequacy column.
                conditionalRange = hConfigVscApsh[VSCPResultColumns.APSH_ADEQUATE_COL].Letter;
                formula = string.Format("{0}{1}:{0}{2}", conditionalRange, startRow, MaxRowsCount);
                condition = string.Format("${0}{1}=\"NO\"", conditionalRange, startRow);
                dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
                excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);

                // Same rule again, for the overall compliance column.
                conditionalRange = hConfigVscApsh[VSCPResultColumns.COMPLIANCE_COL].Letter;
                formula = string.Format("{0}{1}:{0}{2}", conditionalRange, startRow, MaxRowsCount);
                condition = string.Format("${0}{1}=\"NO\"", conditionalRange, startRow);
                dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
                excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);

                // Room-level adequacy columns are formatted only when room values were calculated;
                // otherwise the whole set of room-level columns is hidden instead.
                if (calcRoomVscApsh)
                {
                    // Adjust the conditional format of the "no" columns => gray color
                    conditionalRange = hConfigVscApsh[RoomVSCPResultColumns.CRVSC_ADEQUATE_COL].Letter;
                    formula = string.Format("{0}{1}:{0}{2}", conditionalRange, startRow, MaxRowsCount);
                    condition = string.Format("${0}{1}=\"NO\"", conditionalRange, startRow);
                    dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
                    excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);

                    conditionalRange = hConfigVscApsh[RoomVSCPResultColumns.CRAPSH_ADEQUATE_COL].Letter;
                    formula = string.Format("{0}{1}:{0}{2}", conditionalRange, startRow, MaxRowsCount);
                    condition = string.Format("${0}{1}=\"NO\"", conditionalRange, startRow);
                    dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
                    excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);
                }
                else
                {
                    // Mixes literal column ids with the two room adequacy constants; as a HashSet,
                    // any id repeated between the literals and the constants is kept only once.
                    var hiddenColumns = new HashSet<int> {
                        609,
                        610,
                        611,
                        612,
                        5000,
                        5001,
                        5002,
                        5005,
                        RoomVSCPResultColumns.CRVSC_ADEQUATE_COL,
                        5009,
                        5010,
                        5100,
                        5101,
                        5102,
                        5105,
                        RoomVSCPResultColumns.CRAPSH_ADEQUATE_COL,
                        5109,
                    };

                    excelGenerator.HideColumnsByName(hiddenColumns, false);
                }
            }

            // Returned whether or not a sheet was created.
            return buildingResults;
        }     
       
        /// <summary>
        /// Writes two rows per room: the first holds area, existing, proposed, ratio, compliance
        /// and calculation metadata; the second holds the lit-area percentages. With three rooms in
        /// a floor group, the group spans six rows. Each room's DDResultDetails is also added to
        /// its building's BuildingResult, and the list of those results is returned.
        /// </summary>
        protected virtual List<BuildingResult> CreateDD(List<Room> rooms, CalculationResults ddResults)
        {
            var hConfigDD = excelGenerator.HeaderRow;
            var buildingResults = new List<BuildingResult>();
            // The value 0 groups by floor name without loading attributes, 1 groups by floor name
            // but still loads attributes, and 2 or more groups by room attribute and swaps the
            // roles of columns 2 and 4.
            var sortByRoomAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;

            if (sortByRoomAttributeOrderIndex > 0)
            {
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);
            }

            // Style index used for the two lit-area percentage cells: 9 in self test, otherwise
            // 10.
            var litExPrStyle = SelfTest ? 9 : 10;

            // GroupBy keeps buildings in order of their first room, and every group has at least
            // one room, so buildingRooms[0] always exists.
            foreach (var roomsPerBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = roomsPerBuilding.ToList();

                AddBuildingNameRows(buildingRooms[0].BuildingName);

                // Exactly one BuildingResult is created per building group, limited to the DD
                // calculation type.
                var br = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.DD });
                buildingResults.Add(br);

                // The cast gives the conditional operator a common delegate type for the two
                // grouping methods.
                foreach (var roomsPerFloor in buildingRooms.GroupBy(sortByRoomAttributeOrderIndex < 2 ? (Func<Room, string>)groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = roomsPerFloor.ToList();
                    // Taken before the group's first row starts; it marks the label row and the
                    // top of the merge and border ranges.
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;

                    foreach (var room in floorRooms)
                    {
                        // The generic result is cast with `as` to the DD detail type before being
                        // recorded and written.
                        var resDetails = ddResults.GetResultDetails(room, SelfTest) as DDResultDetails;

                        br.EntitiesResults[CalculationType.DD].Add(resDetails);
                        excelGenerator.StartCurrentDataRow(ExcelBase.SGA_ROW_HEIGHT);

                        // Only the group's first row receives the group label, so the merged cell
                        // shows a single value. With attribute grouping, the description is
                        // written here once and the floor name on every row.
                        if (floorStartRowIndex == excelGenerator.CurrentRowIndex)
                        {
                            if (sortByRoomAttributeOrderIndex < 2)
                            {
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(4, room.Description);
                            }
                        }

                        // This is the per-room column, the opposite of the label column chosen
                        // above.
                        if (sortByRoomAttributeOrderIndex < 2)
                        {
                            excelGenerator.AddDataToColumn(4, room.Description);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(2, room.FloorName);
                        }

                        // common data, independent of regulation
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.RESULTS_AREA_UNIT_COL, "Area m2");
                        // Room face area in the "Area m2" row.
                        excelGenerator.AddDataToColumn(10, room.Face.Area);

                        // data for Existing
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.EX_COL, CreateCellValue(resDetails.Existing, 0, "N/R"));

                        // data for Proposed
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.PR_COL, CreateCellValue(resDetails.Proposed, 0, "N/R"));
                        // Missing existing or proposed values fall back to "N/R", while a missing
                        // ratio falls back to "N/A".
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.RATIO_COL, CreateCellValue(resDetails.Ratio, 0, "N/A"));

                        // data for Compliance
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.COMPLIANCE_COL, resDetails.YesOrNoText);

                        excelGenerator.AddDataToColumn(DayLightResultsColumns.DATE_COL, resDetails.CalcDateTime);
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.VERSION_COL, resDetails.Version);
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.CALC_METHOD_COL, resDetails.CalcMethod);

                        // Ends the first row of the room; the next call starts its second row.
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ExcelBase.SGA_ROW_HEIGHT);

                        // The second row fills only the unit label and the two percentage cells,
                        // colored like their existing and proposed counterparts.
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.RESULTS_AREA_UNIT_COL, "% of room");
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.EX_COL, CreateCellValue(resDetails.litAreaExPercent, 0, "N/A"), null, CellBorder.None, litExPrStyle, _existingColor);
                        excelGenerator.AddDataToColumn(DayLightResultsColumns.PR_COL, CreateCellValue(resDetails.litAreaPrPercent, 0, "N/A"), null, CellBorder.None, litExPrStyle, _proposedColor);

                        excelGenerator.AppendCurrentDataRow();
                    }

                    // PreviousRowIndex is the last appended row, so the merge covers every row of
                    // the group, both rows of each room included.
                    if (mergeFloorNameRows)
                    {
                        // The merge column matches the label column written on the group's first
                        // row.
                        var floorColumnIndex = sortByRoomAttributeOrderIndex < 2 ? 2 : 4;

                        excelGenerator.MergeCells(floorColumnIndex, floorStartRowIndex, floorColumnIndex, excelGenerator.PreviousRowIndex);
                    }

                    // add outline border around the room data
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, floorStartRowIndex, hConfigDD[DayLightResultsColumns.RESULTS_AREA_UNIT_COL].Index, excelGenerator.PreviousRowIndex);

                    // add outline border around the Daylight results
                    excelGenerator.AddOutlineBorder(hConfigDD[10].Index, floorStartRowIndex, hConfigDD[DayLightResultsColumns.COMPLIANCE_COL].Index, excelGenerator.PreviousRowIndex);
                }
            }

            // If we don't create a new sheet, then the conditional formatting doesn't work
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            // In self test, the existing and ratio columns are hidden after the sheet is created.
            if (SelfTest)
            {
                excelGenerator.HideColumnsByName(new HashSet<int> { DayLightResultsColumns.EX_COL, DayLightResultsColumns.RATIO_COL }, false);
            }

            // Adjust the conditional format of the "no" columns => gray color
            var formula = string.Format("{0}{1}:{0}{2}", hConfigDD[DayLightResultsColumns.COMPLIANCE_COL].Letter, excelGenerator.StartRowIndex, MaxRowsCount);
            // Only the compliance column gets the gray "NO" rule here, from StartRowIndex down to
            // MaxRowsCount.
            var dfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
            var condition = string.Format("${0}{1}=\"NO\"", hConfigDD[DayLightResultsColumns.COMPLIANCE_COL].Letter, excelGenerator.StartRowIndex);
            excelGenerator.SetConditionalFormatting(formula, OXPS.ConditionalFormatValues.Expression, dfId, condition);

            return buildingResults;
        }

        /// <summary>
        /// Writes one row per room with SGA view counts, proposed and average DGP values, and
        /// target and occupied working data, using the same building and group layout as CreateDD.
        /// Unlike CreateDD, it returns nothing and adds no conditional format after CreateSheet.
        /// </summary>
        protected void CreateSGA(List<Room> rooms)
        {
            // Results come from an SGA instance built for the current Regulation and the "meter"
            // unit argument, then are read per room with GetResults.
            var sga = CalculationResults.GetInstance(CalculationType.SGA, Regulation, "meter");
            var hConfigSGA = excelGenerator.HeaderRow;
            var sortByRoomAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;

            // Attributes are loaded for any positive setting, under the same thresholds as
            // CreateDD.
            if (sortByRoomAttributeOrderIndex > 0)
            {
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute);
            }

            foreach (var roomsPerBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = roomsPerBuilding.ToList();

                AddBuildingNameRows(buildingRooms[0].BuildingName);

                foreach (var roomsPerFloor in buildingRooms.GroupBy(sortByRoomAttributeOrderIndex < 2 ? (Func<Room, string>)groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = roomsPerFloor.ToList();
                    // Row where the group starts; it is used for the label check, the merge and
                    // all three borders.
                    int firstRowIdx = excelGenerator.CurrentRowIndex;

                    foreach (var room in floorRooms)
                    {
                        // Cast with `as` to the SGA detail type before its fields are written.
                        var resDetails = sga.GetResults(room) as SGAResultDetails;                        

                        excelGenerator.StartCurrentDataRow(ExcelBase.SGA_ROW_HEIGHT);
                        // The group label is written only on the group's first row, as in
                        // CreateDD.
                        if (firstRowIdx == excelGenerator.CurrentRowIndex)
                        {
                            if (sortByRoomAttributeOrderIndex < 2)
                            {
                                excelGenerator.AddDataToColumn(SGAReportColumns.FLOOR_NAME_COL, room.FloorName);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(SGAReportColumns.ROOM_NAME_COL, room.Description);
                            }
                        }

                        if (sortByRoomAttributeOrderIndex < 2)
                        {
                            excelGenerator.AddDataToColumn(SGAReportColumns.ROOM_NAME_COL, room.Description);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(SGAReportColumns.FLOOR_NAME_COL, room.FloorName);
                        }
                            
                        excelGenerator.AddDataToColumn(SGAReportColumns.DESCRIPTION_COL, room.Name);
                        excelGenerator.AddDataToColumn(SGAReportColumns.TYPE_COL, room.PropertyType);
                        excelGenerator.AddDataToColumn(SGAReportColumns.ROOM_TYPE_COL, room.RoomType);

                        // Total views use style 1; the proposed and average DGP cells use style 9
                        // with "N/R" as the fallback text.
                        excelGenerator.AddDataToColumn(SGAReportColumns.TOTAL_VIEWS_COL, resDetails.TotalViews, null, CellBorder.None, 1);
                        excelGenerator.AddDataToColumn(SGAReportColumns.OVERALL_SGA_PROPOSED_COL, CreateCellValue(resDetails.Proposed, 0, "N/R"), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(SGAReportColumns.AVERAGE_DGP_COL, CreateCellValue(resDetails.AvgDGPs, 0, "N/R"), null, CellBorder.None, 9);

                        // The target and occupied-hours cells pass a grey-background argument in
                        // the slot other calls fill with null.
                        excelGenerator.AddDataToColumn(SGAReportColumns.TARGET_DGP_COL, resDetails.TargetDGP, greyBackGroundCF2);
                        excelGenerator.AddDataToColumn(SGAReportColumns.TARGET_HOURS_COL, resDetails.TargetHours, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(SGAReportColumns.OCCUPIED_HOURS_COL, resDetails.OccupiedHours, greyBackGroundCF1);

                        excelGenerator.AddDataToColumn(SGAReportColumns.DATE_COL, resDetails.CalcDateTime);
                        excelGenerator.AddDataToColumn(SGAReportColumns.VERSION_COL, resDetails.Version);
                        excelGenerator.AddDataToColumn(SGAReportColumns.CALC_METHOD_COL, resDetails.CalcMethod);

                        // Each room takes a single row here, unlike the two rows per room in
                        // CreateDD.
                        excelGenerator.AppendCurrentDataRow();
                    }

                    if (mergeFloorNameRows)
                    {
                        // The merge follows the grouping label column, as in CreateDD.
                        var labelColumn = sortByRoomAttributeOrderIndex < 2 ? SGAReportColumns.FLOOR_NAME_COL : SGAReportColumns.ROOM_NAME_COL;
                        // Merges the label column from the group's first row to its last appended
                        // row.
                        excelGenerator.MergeCells(labelColumn, firstRowIdx, labelColumn, excelGenerator.PreviousRowIndex);
                    }

                    // add outline border around the room data
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, firstRowIdx, hConfigSGA[SGAReportColumns.ROOM_TYPE_COL].Index, excelGenerator.PreviousRowIndex);

                    // add outline border around the SGA results
                    excelGenerator.AddOutlineBorder(hConfigSGA[SGAReportColumns.TOTAL_VIEWS_COL].Index, firstRowIdx, hConfigSGA[SGAReportColumns.AVERAGE_DGP_COL].Index, excelGenerator.PreviousRowIndex);

                    // add outline around working information
                    excelGenerator.AddOutlineBorder(hConfigSGA[SGAReportColumns.TARGET_DGP_COL].Index, firstRowIdx, hConfigSGA[SGAReportColumns.OCCUPIED_HOURS_COL].Index, excelGenerator.PreviousRowIndex);
                }
            }

            // Under the NSW regulation, the average DGP column is hidden.
            if (Regulation == Regulations.NSW)
            {
                excelGenerator.HideColumnsByName(new HashSet<int> { SGAReportColumns.AVERAGE_DGP_COL }, false);
            }

            // If we don't create a new sheet, then the conditional formatting doesn't work
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);
        }
        #endregion
    }
}
