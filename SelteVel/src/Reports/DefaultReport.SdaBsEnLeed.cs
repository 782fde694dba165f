/*
 * Builds the sDA report sheets for two calculation regimes, BS EN 17037 and LEED, writing one
 * spreadsheet row per room and collecting the per-room results by building. Both methods follow
 * the same path: fetch the results source for their calculation type, group rooms by building and
 * then by floor name or room attribute, write the building name rows, write each group's rooms,
 * then merge and border that group's block and finally call CreateSheet. They share the
 * excelGenerator row cursor: the row index read before a group's first row and PreviousRowIndex
 * after its last row bound the merge and borders, so rows must be appended strictly in order. Each
 * method returns one BuildingResult per building, holding its results under CalculationType.SDA.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {
        #region CreateSDA
        /// <summary>
        /// Creates the sDA rows for the BS EN 17037 calculation.
        /// </summary>
        /// <param name="rooms">The rooms to calculate results for.</param>
        /// <returns>List of <see cref="BuildingResult"/>s, that represent the calculated results.</returns>
        protected List<BuildingResult> CreateSDA_BS_EN(List<Room> rooms)
        {
            var header = excelGenerator.HeaderRow;
            List<BuildingResult> buildingResults = new List<BuildingResult>();

            // The results source is requested for the BS EN 17037 calculation under the current
            // Regulation with the unit "meter"; each room's details are looked up from it per row.
            var sdaResults =
                CalculationResults.GetInstance(CalculationType.SDABS_EN17037, Regulation,
                    "meter");

            int sortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            // Any sort index of 1 or more reloads the room attribute list from the RoomAttribute2
            // parameter map before grouping. Grouping by attribute only starts at 2, so at 1 the
            // list is loaded but rooms are still grouped by floor name.
            if (sortByAttributeOrderIndex > 0)
            {
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute2);
            }


            // GroupBy yields groups in the order their keys first appear and keeps the input order
            // of rooms inside each group. So buildings, floors and rooms appear in the order the
            // caller passed them.
            foreach (var buildingsGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = buildingsGroup.ToList();

                // GroupBy never yields an empty group, so the first room always exists and
                // supplies the building name.
                AddBuildingNameRows(buildingRooms[0].BuildingName);

                //Get Results for building
                var b = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.SDA });
                buildingResults.Add(b);

                // The grouping key is chosen from the sort index: below 2 rooms are grouped by
                // floor name, otherwise by room attribute.
                foreach (var floorGroup in buildingRooms.GroupBy(sortByAttributeOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = floorGroup.ToList();

                    // This records the row cursor before the group's first row. It decides which
                    // row gets the group label, and it anchors the merge and the borders drawn
                    // after the loop.
                    int beginIndex = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        Room r = floorRooms[i];
                        SDABS_EN17037ResultsDetails res = sdaResults.GetResults(r) as SDABS_EN17037ResultsDetails;

                        // Each room's details are added to the building's SDA list in row order,
                        // even though the sheet itself is for BS EN 17037.
                        b.EntitiesResults[CalculationType.SDA].Add(res);

                        excelGenerator.StartCurrentDataRow(defaultSmallRowHeight);

                        // The cursor still equals beginIndex only on the group's first row, so the
                        // grouping column gets its label once per group. When grouping by floor,
                        // the label is the floor name and every row shows the room description.
                        // When grouping by attribute, the first room's description is the label
                        // and every row shows its floor name.
                        if (beginIndex == excelGenerator.CurrentRowIndex)
                        {
                            if (sortByAttributeOrderIndex < 2)
                            {
                                excelGenerator.AddDataToColumn(Col.Floor, r.FloorName);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(Col.Room, r.Description);
                            }
                        }

                        if (sortByAttributeOrderIndex < 2)
                        {
                            excelGenerator.AddDataToColumn(Col.Room, r.Description);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(Col.Floor, r.FloorName);
                        }

                        excelGenerator.AddDataToColumn(Col.Name, r.Name);
                        excelGenerator.AddDataToColumn(Col.Type, r.PropertyType);
                        excelGenerator.AddDataToColumn(Col.UseType, r.RoomType);

                        excelGenerator.AddDataToColumn(Col.RoomArea, res.RoomArea, numberFormatId: 2);
                        // Every value from here on passes through CreateCellValue with 0 and
                        // "N/R", except RoomArea, AreaToComply and the text and date columns,
                        // which are written as they are.
                        excelGenerator.AddDataToColumn(Col.CalcArea, CreateCellValue(res.CalculationArea, 0d, "N/R"), numberFormatId: 2);
                        excelGenerator.AddDataToColumn(Col.MedianLux, CreateCellValue(res.MedianLux, 0d, "N/R"), numberFormatId: 0);
                        excelGenerator.AddDataToColumn(Col.Proposed, CreateCellValue(res.Proposed, 0d, "N/R"), numberFormatId: 2);
                        // Under Excel's built-in number format ids, 2 is two decimals and 9 is a
                        // whole percent, so a share of 0.45 would show as 45%.
                        excelGenerator.AddDataToColumn(Col.Percentage, CreateCellValue(res.PercentOfAreaPr, 0d, "N/R"), numberFormatId: 9);
                        // The target and requirement columns take one of two shared style values
                        // as the third argument, in place of a numberFormatId.
                        excelGenerator.AddDataToColumn(Col.TargetLux, CreateCellValue(res.TargetLux, 0d, "N/R"), greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(Col.Area, res.AreaToComply, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(Col.PerYear, CreateCellValue(res.HrPerYr, 0d, "N/R"), greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(Col.Occupied, CreateCellValue(res.OccupiedHours, 0d, "N/R"), greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(Col.Achieved, res.AchievedCreditText, numberFormatId: 0);
                        excelGenerator.AddDataToColumn(Col.CalcDate, res.CalcDateTime);
                        excelGenerator.AddDataToColumn(Col.Version, res.Version);
                        excelGenerator.AddDataToColumn(Col.CalcMethod, res.CalcMethod);

                        // Appending commits the row. After the last room, PreviousRowIndex points
                        // at this group's final row.
                        excelGenerator.AppendCurrentDataRow();
                    }

                    // The merge runs down the grouping column from the group's first row to its
                    // last. A one-room group merges a single cell.
                    if (mergeFloorNameRows)
                    {
                        int colIndex = sortByAttributeOrderIndex < 2 ? Col.Floor : Col.Room;
                        excelGenerator.MergeCells(colIndex, beginIndex, colIndex, excelGenerator.PreviousRowIndex);
                    }
                    // Four outline blocks are drawn per group, each from the first to the last row
                    // of the group. They cover the room identity columns up to UseType in the
                    // default style, then thin borders around RoomArea to Percentage, TargetLux to
                    // Occupied, and Achieved alone. Each band's span depends on the column order
                    // in the header row.
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, beginIndex, header[Col.UseType].Index, excelGenerator.PreviousRowIndex);
                    excelGenerator.AddOutlineBorder(header[Col.RoomArea].Index, beginIndex, header[Col.Percentage].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(header[Col.TargetLux].Index, beginIndex, header[Col.Occupied].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(header[Col.Achieved].Index, beginIndex, header[Col.Achieved].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                }
            }

            // CreateSheet is called once, after every building's rows and borders have been
            // written.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            return buildingResults;
        }

        /// <summary>
        /// Fills the LEED sheet with the same grouping, merging and border layout as the BS EN
        /// 17037 sheet, but writes average lux and a second area figure; only the areas and the
        /// share take "N/R" for a room not run, the other values are written raw.
        /// </summary>
        private List<BuildingResult> CreateSDA_LEED(List<Room> rooms)
        {
            var header = excelGenerator.HeaderRow;
            List<BuildingResult> buildingResults = new List<BuildingResult>();

            // The results source is the LEED one, so each lookup below is cast to the LEED details
            // type.
            var sdaResults =
                CalculationResults.GetInstance(CalculationType.SDALEED, Regulation,
                    "meter");

            int sortByAttributeOrderIndex = ReportSettings.Instance.SortByAttributeOrderIndex;
            if (sortByAttributeOrderIndex > 0)
            {
                roomBll.RoomAttributes = roomBll.GetParameterList(ParameterMapName.RoomAttribute2);
            }

            foreach (var buildingsGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = buildingsGroup.ToList();

                AddBuildingNameRows(buildingRooms[0].BuildingName);

                //Get Results for building
                var b = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.SDA });
                buildingResults.Add(b);

                // Same grouping rule as the BS EN sheet: floor name below 2, room attribute from 2
                // up.
                foreach (var floorGroup in buildingRooms.GroupBy(sortByAttributeOrderIndex < 2 ? groupRoomsByFloorName : groupRoomsByRoomAttribute))
                {
                    var floorRooms = floorGroup.ToList();

                    int beginIndex = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        Room r = floorRooms[i];
                        SDALEEDResultDetails res = sdaResults.GetResults(r) as SDALEEDResultDetails;

                        // Results are stored under the SDA key, where the summary reads them.
                        b.EntitiesResults[CalculationType.SDA].Add(res);

                        excelGenerator.StartCurrentDataRow(defaultSmallRowHeight);

                        // The group label logic matches the BS EN sheet: the grouping column is
                        // filled on the first row only, and the other column on every row.
                        if (beginIndex == excelGenerator.CurrentRowIndex)
                        {
                            if (sortByAttributeOrderIndex < 2)
                            {
                                excelGenerator.AddDataToColumn(Col.Floor, r.FloorName);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(Col.Room, r.Description);
                            }
                        }

                        if (sortByAttributeOrderIndex < 2)
                        {
                            excelGenerator.AddDataToColumn(Col.Room, r.Description);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(Col.Floor, r.FloorName);
                        }
                        excelGenerator.AddDataToColumn(Col.Name, r.Name);
                        excelGenerator.AddDataToColumn(Col.Type, r.PropertyType);
                        excelGenerator.AddDataToColumn(Col.UseType, r.RoomType);

                        excelGenerator.AddDataToColumn(Col.RoomArea, res.RoomArea, numberFormatId: 2);
                        // Only CalculationArea, Proposed and PercentOfAreaPr go through the "N/R"
                        // substitution here.
                        excelGenerator.AddDataToColumn(Col.CalcArea, CreateCellValue(res.CalculationArea, 0d, "N/R"), numberFormatId: 2);
                        excelGenerator.AddDataToColumn(Col.Proposed, CreateCellValue(res.Proposed, 0d, "N/R"), numberFormatId: 2);
                        excelGenerator.AddDataToColumn(Col.Percentage, CreateCellValue(res.PercentOfAreaPr, 0d, "N/R"), numberFormatId: 9);
                        // Average lux uses number format id 1 and fills a column the BS EN sheet
                        // does not write.
                        excelGenerator.AddDataToColumn(Col.AvgLux, res.AvgLux, numberFormatId: 1);
                        excelGenerator.AddDataToColumn(Col.TargetLux, res.TargetLux, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(Col.Area, res.AreaToComply, greyBackGroundCF9);
                        // The Percent column holds AreaToComply2, placed right after the
                        // AreaToComply column.
                        excelGenerator.AddDataToColumn(Col.Percent, res.AreaToComply2, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(Col.PerYear, res.HrPerYr, greyBackGroundCF9);
                        excelGenerator.AddDataToColumn(Col.Occupied, res.OccupiedHours, greyBackGroundCF1);
                        excelGenerator.AddDataToColumn(Col.Achieved, res.AchievedCreditText, numberFormatId: 0);
                        excelGenerator.AddDataToColumn(Col.CalcDate, res.CalcDateTime);
                        excelGenerator.AddDataToColumn(Col.Version, res.Version);
                        excelGenerator.AddDataToColumn(Col.CalcMethod, res.CalcMethod);

                        excelGenerator.AppendCurrentDataRow();
                    }

                    if (mergeFloorNameRows)
                    {
                        int colIndex = sortByAttributeOrderIndex < 2 ? Col.Floor : Col.Room;
                        excelGenerator.MergeCells(colIndex, beginIndex, colIndex, excelGenerator.PreviousRowIndex);
                    }
                    excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, beginIndex, header[Col.UseType].Index, excelGenerator.PreviousRowIndex);
                    // The second band here ends at AvgLux rather than Percentage, so it also
                    // encloses the average lux column. The other three bands match the BS EN
                    // sheet.
                    excelGenerator.AddOutlineBorder(header[Col.RoomArea].Index, beginIndex, header[Col.AvgLux].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(header[Col.TargetLux].Index, beginIndex, header[Col.Occupied].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                    excelGenerator.AddOutlineBorder(header[Col.Achieved].Index, beginIndex, header[Col.Achieved].Index, excelGenerator.PreviousRowIndex, SelteVel.ReportGenerator.BorderStyles.Thin);
                }
            }

            // As on the BS EN sheet, the sheet is created only after all groups have been written.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);

            return buildingResults;
        }
        #endregion
    }
}
