/*
 * Writes the daylight-factor worksheet of the default Excel report in two variants, which differ
 * in that the first also writes the ProposedMin, PercentOfRoomMinPr, ReqMinADF and AreaToComplyMin
 * columns. Both methods walk the rooms grouped by building, then by floor name or room attribute.
 * For each room they fetch its DF result details, append one row through the shared
 * excelGenerator, and collect the details into one BuildingResult per building. After each group
 * they merge its label cells and box its rows with outline borders. After all buildings they
 * create the sheet, hide columns in self-test mode and add a conditional format on column 1104.
 * The row, merge and border calls all read the generator's current and previous row indices, so
 * they must run in the order shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Results;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using SelteVel.DataSets;
using DocumentFormat.OpenXml.Spreadsheet;
using DrasaVan.BusinessLayer.Settings;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {

        #region Daylight

        /// <summary>
        /// Returns one BuildingResult per building group, in grouping order, each holding the DF
        /// result details of that building's rooms in the order their rows were written. The rows
        /// go to the shared excelGenerator as a side effect.
        /// </summary>
        private List<BuildingResult>CreateDF_EN17037(List<Room> rooms, CalculationResults dfResults)
        {
            var columns = excelGenerator.HeaderRow;
            var buildingsResults = new List<BuildingResult>();

            // sortBy picks the inner grouping: 0 groups by floor name without loading attributes,
            // 1 loads room attributes but still groups by floor name, and 2 or above groups by
            // room attribute.
            var sortBy = ReportSettings.Instance.SortByAttributeOrderIndex;
            if (sortBy > 0)
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute2); // Room attributes are used for sorting

            foreach (var buildings in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = buildings.ToList();
                // Building name rows are written before any room row of the building. Reading
                // buildingRooms[0] works because GroupBy never yields an empty group.
                AddBuildingNameRows(buildingRooms[0].BuildingName);
                var buildingResult = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.DF });
                buildingsResults.Add(buildingResult);
                foreach (var floor in buildingRooms.GroupBy(sortBy < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var rs = floor.ToList();
                    // Remembers the group's first row; the label check, the merge and the outline
                    // borders all span from here to PreviousRowIndex after the loop.
                    int floorRowStart = excelGenerator.CurrentRowIndex;
                    foreach (var room in rs)
                    {
                        // The same details object feeds both the row fields and the building
                        // result, and SelfTest is passed through to the lookup.
                        var dfResult = dfResults.GetResultDetails(room, SelfTest) as DFResultDetails;
                        var roomResult = new DFReportDataFields(dfResult, room, excelGenerator.CurrentRowIndex);
                        buildingResult.EntitiesResults[CalculationType.DF].Add(dfResult);
                        // Only the group's first row gets the group label, so merged cells show it
                        // once: the floor name in column 2 when sortBy < 2, otherwise the
                        // description in column 4.
                        excelGenerator.StartCurrentDataRow(null);
                        // write row
                        if (floorRowStart == excelGenerator.CurrentRowIndex)
                        {
                            if (sortBy < 2)
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                            else
                                excelGenerator.AddDataToColumn(4, room.Description);
                        }

                        // The column that is not the group label is filled on every row; for
                        // example with sortBy 2 a three-room group writes its description once and
                        // the floor name three times.
                        if (sortBy < 2)
                            excelGenerator.AddDataToColumn(4, room.Description);
                        else
                            excelGenerator.AddDataToColumn(2, room.FloorName);

                        // Keys such as 3 or 1123 identify header columns; the border calls below
                        // look up the same keys in HeaderRow and use their Index as the sheet
                        // position.
                        excelGenerator.AddDataToColumn(3, roomResult.Name);
                        excelGenerator.AddDataToColumn(5, roomResult.PropertyType);
                        excelGenerator.AddDataToColumn(6, roomResult.RoomType);
                        excelGenerator.AddDataToColumn(10, roomResult.RoomArea, null);
                        excelGenerator.AddDataToColumn(1123, roomResult.CalculationArea, null);
                        excelGenerator.AddDataToColumn(1140, roomResult.MedianDF, null, CellBorder.None, 10);
                        excelGenerator.AddDataToColumn(1101, roomResult.Proposed);
                        excelGenerator.AddDataToColumn(1134, roomResult.PercentOfRoomPr, null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(1138, roomResult.ProposedMin);
                        excelGenerator.AddDataToColumn(1136, roomResult.PercentOfRoomMinPr, null, CellBorder.None, 9);

                        // Required values and areas to comply are written with the grey background
                        // styles, setting them apart from the computed columns written above.
                        excelGenerator.AddDataToColumn(1120, roomResult.ReqADF, greyBackGroundCF10);
                        excelGenerator.AddDataToColumn(1132, roomResult.AreaToComply, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(1121, roomResult.ReqMinADF, greyBackGroundCF10);
                        excelGenerator.AddDataToColumn(1139, roomResult.AreaToComplyMin, greyBackGroundCF9);

                        excelGenerator.AddDataToColumn(1122, roomResult.Median_Diffuse_Hr_Lux, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1104, roomResult.YesOrNoText);
                        excelGenerator.AddDataToColumn(1106, roomResult.CalcDateTime);
                        excelGenerator.AddDataToColumn(1107, roomResult.Version);
                        excelGenerator.AddDataToColumn(1108, roomResult.CalcMethod);

                        // After appending, PreviousRowIndex is what the merge and borders below
                        // take as the group's last row.
                        excelGenerator.AppendCurrentDataRow();

                    }

                    // Merges the same column that received the group label, so the group's rows
                    // share one label cell; a one-room group merges a single cell.
                    if (mergeFloorNameRows)
                    {
                        int columnFloor = sortBy < 2 ? 2 : 4;
                        excelGenerator.MergeCells(columnFloor, floorRowStart, columnFloor, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                    }
                    
                    // Four separate boxes are drawn around the group's rows: columns from the
                    // start up to 6, the area and percentage block from 10 to 1136, the
                    // requirement block 1120 to 1122, and column 1104 alone.
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, floorRowStart, columns[6].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(columns[10].Index, floorRowStart, columns[1136].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(columns[1120].Index, floorRowStart, columns[1122].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(columns[1104].Index, floorRowStart, columns[1104].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                }
            }
            // The sheet is created only after every building has been written, with the row just
            // above StartRowIndex as the first argument.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            // In self-test mode columns 1100, 1109 and 1110 are hidden, and 1111, 1112 and 1133 as
            // well when the regulation is EN17037.
            if (SelfTest)
            {
                var columnNames = new HashSet<int>() { 1100, 1109, 1110 };
                if (Regulation == Regulations.EN17037)
                {
                    columnNames.Add(1111);
                    columnNames.Add(1112);
                    columnNames.Add(1133);
                }
                excelGenerator.HideColumnsByName(columnNames);
            }


            // Covers column 1104 from the first data row down to MaxRowsCount, so rows beyond the
            // written ones are included too.
            string columnRange = string.Format("{0}{1}:{0}{2}", columns[1104].Letter, excelGenerator.StartRowIndex, MaxRowsCount); // column range used for conditional formatting
            uint dxfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
            // The column is absolute and the row relative, so Excel shifts the row per cell: with
            // letter P and StartRowIndex 5 the rule is $P5="NO", and cell P7 is tested as
            // $P7="NO".
            string formula = string.Format("${0}{1}=\"NO\"", columns[1104].Letter, excelGenerator.StartRowIndex);
            // Cells whose value is NO get the differential format created just above, referenced
            // by its id.
            excelGenerator.SetConditionalFormatting(columnRange, ConditionalFormatValues.Expression, dxfId, formula);

            return buildingsResults;
        }

        /// <summary>
        /// Same flow as CreateDF_EN17037 but without the minimum columns, and RoomArea and
        /// CalculationArea use the shorter AddDataToColumn call without the trailing null.
        /// </summary>
        private List<BuildingResult> CreateDF_BSEN17037(List<Room> rooms, CalculationResults dfResults)
        {
            var columns = excelGenerator.HeaderRow;
            var buildingsResults = new List<BuildingResult>();

            var sortBy = ReportSettings.Instance.SortByAttributeOrderIndex;
            if (sortBy > 0)
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute2); // Room attributes are used for sorting

            foreach (var buildings in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = buildings.ToList();
                AddBuildingNameRows(buildingRooms[0].BuildingName);
                var buildingResult = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.DF });
                buildingsResults.Add(buildingResult);
                // Groups by floor name when sortBy < 2 and by room attribute otherwise, matching
                // the label columns chosen below.
                foreach (var floor in buildingRooms.GroupBy(sortBy < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var rs = floor.ToList();
                    int floorRowStart = excelGenerator.CurrentRowIndex;
                    foreach (var room in rs)
                    {
                        var dfResult = dfResults.GetResultDetails(room, SelfTest) as DFResultDetails;
                        var roomResult = new DFReportDataFields(dfResult, room, excelGenerator.CurrentRowIndex);
                        buildingResult.EntitiesResults[CalculationType.DF].Add(dfResult);
                        // As in the other variant, the group label is written only on the group's
                        // first row so that the merge below leaves one visible label.
                        excelGenerator.StartCurrentDataRow(null);
                        // write row
                        if (floorRowStart == excelGenerator.CurrentRowIndex)
                        {
                            if (sortBy < 2)
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                            else
                                excelGenerator.AddDataToColumn(4, room.Description);
                        }

                        if (sortBy < 2)
                            excelGenerator.AddDataToColumn(4, room.Description);
                        else
                            excelGenerator.AddDataToColumn(2, room.FloorName);

                        excelGenerator.AddDataToColumn(3, roomResult.Name);
                        excelGenerator.AddDataToColumn(5, roomResult.PropertyType);
                        excelGenerator.AddDataToColumn(6, roomResult.RoomType);
                        excelGenerator.AddDataToColumn(10, roomResult.RoomArea);
                        excelGenerator.AddDataToColumn(1123, roomResult.CalculationArea);
                        excelGenerator.AddDataToColumn(1140, roomResult.MedianDF, null, CellBorder.None, 10);
                        excelGenerator.AddDataToColumn(1101, roomResult.Proposed);
                        excelGenerator.AddDataToColumn(1134, roomResult.PercentOfRoomPr, null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(1120, roomResult.ReqADF, greyBackGroundCF10);
                        excelGenerator.AddDataToColumn(1132, roomResult.AreaToComply, greyBackGroundCF9);

                        excelGenerator.AddDataToColumn(1122, roomResult.Median_Diffuse_Hr_Lux, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(1104, roomResult.YesOrNoText);
                        excelGenerator.AddDataToColumn(1106, roomResult.CalcDateTime);
                        excelGenerator.AddDataToColumn(1107, roomResult.Version);
                        excelGenerator.AddDataToColumn(1108, roomResult.CalcMethod);

                        excelGenerator.AppendCurrentDataRow();
                    }

                    // The merged column is the label column, 2 for floor grouping and 4 for
                    // attribute grouping.
                    if (mergeFloorNameRows)
                    {
                        int columnFloor = sortBy < 2 ? 2 : 4;
                        excelGenerator.MergeCells(columnFloor, floorRowStart, columnFloor, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                    }

                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, floorRowStart, columns[6].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    // The area block ends at 1134 here because this variant writes no column after
                    // PercentOfRoomPr in that block.
                    excelGenerator.AddOutlineBorder(columns[10].Index, floorRowStart, columns[1134].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(columns[1120].Index, floorRowStart, columns[1122].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(columns[1104].Index, floorRowStart, columns[1104].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                }
            }
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            if (SelfTest)
            {
                var columnNames = new HashSet<int>() { 1100, 1109, 1110 };
                // The Regulation check is repeated here, so the extra columns are hidden whenever
                // the regulation is EN17037, whichever variant runs.
                if (Regulation == Regulations.EN17037)
                {
                    columnNames.Add(1111);
                    columnNames.Add(1112);
                    columnNames.Add(1133);
                }
                excelGenerator.HideColumnsByName(columnNames);
            }

            // Same range as the other variant: column 1104 from StartRowIndex to MaxRowsCount,
            // tested per row against NO.
            string columnRange = string.Format("{0}{1}:{0}{2}", columns[1104].Letter, excelGenerator.StartRowIndex, MaxRowsCount); // column range used for conditional formatting
            uint dxfId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
            string formula = string.Format("${0}{1}=\"NO\"", columns[1104].Letter, excelGenerator.StartRowIndex);
            excelGenerator.SetConditionalFormatting(columnRange, ConditionalFormatValues.Expression, dxfId, formula);

            return buildingsResults;
        }

        #endregion
    }
}
