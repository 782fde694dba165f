/*
 * Writes a color-coded spreadsheet section for SDA results and returns one BuildingResult per
 * building, with the room results in the order they were written. Rooms are grouped by building
 * and then by floor. Each room gets one row per window, or a single row if it has no windows, then
 * a subtotal row and a spacer row. Each building ends with pass and fail count rows. All rows go
 * through the shared excelGenerator, whose row index moves forward with each appended row, so the
 * row numbers captured along the way are what the SUM and COUNTIFS formulas refer to. The sheet is
 * created only after every building is written, and then the summary formulas are set.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Writes one building section per building group and returns one BuildingResult per
        /// building, holding SDA_EN17037 results in room order. A room that has no windows gets
        /// one row of its own values, with no window columns.
        /// </summary>
        private List<BuildingResult> CreateSDA_ColorCoded(List<Room> rooms)
        {
            // Maps column ids to header column info; the letters below are used to build formulas
            // that point at cells in the current window row.
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            string windowMulColumn = headerRow[54].Letter;
            string heightColumn = headerRow[58].Letter;
            string widthColumn = headerRow[59].Letter;
            string areaPerWColumn = headerRow[60].Letter;
            string areaColumn = headerRow[61].Letter;

            List<BuildingResult> buildingResults = new List<BuildingResult>();
            CellFormatM bigTextCF = new CellFormatM();
            bigTextCF.ForeColor = GetHexColor(216, 216, 216);

            // One calculator instance, fetched once for the SDABS_EN17037 calculation and the
            // current Regulation in meters, supplies the results for every room.
            CalculationResults cr = CalculationResults.GetInstance(CalculationType.SDABS_EN17037, Regulation, "meter");

            // LINQ GroupBy keeps groups in order of first appearance and keeps the original room
            // order inside each group, so rows and results follow the input order.
            var groupedRooms = rooms.GroupBy(groupRoomsByBuildingName);

            // Formats for the spacer row written after each room, so the yellow and empty column
            // bands stay unbroken between rooms.
            Dictionary<int, CellFormatM> visibilityColumns = new Dictionary<int, CellFormatM>()
            {
                {1310, yellowBGCF},
                {1311, yellowBGCF},
                {1314, yellowBGCF},
                {1315, yellowBGCF},
                // windows
                {60, yellowBGCF },
                {61, yellowBGCF },
                {54, yellowBGCF},
                {55, yellowBGCF},
                {56, yellowBGCF},
                {57, yellowBGCF},
                {58, yellowBGCF},
                {59, yellowBGCF},
                {63, yellowBGCF},
                {64, yellowBGCF},
                {1317, yellowBGCF},
                {1319, yellowBGCF},
                {1318, yellowBGCF},
                {1316, emptyColCF },
                {51, emptyColCF},
                {52, emptyColCF},
                {62, emptyColCF},
                {65, emptyColCF},
            };


            foreach (var group in groupedRooms)
            {
                // Materialized so the first room can give the building name; a GroupBy group
                // always has at least one element.
                List<Room> groupedRoomsByBuildingName = group.ToList();

                // Create the room's building name header
                AddColorCodedBuildingNameRows(groupedRoomsByBuildingName[0].BuildingName);

                // Taken after the building header rows, so the pass and fail counts below start at
                // this building's first data row.
                int firstBDataRowIndex = excelGenerator.CurrentRowIndex;

                // Calculations
                BuildingResult bd_res = new BuildingResult(
                    groupedRoomsByBuildingName[0].BuildingName,
                    new List<CalculationType> { CalculationType.SDAEN17037 });

                // Added before it is filled; the room results appended to it in the loop below
                // land in the list that is returned.
                buildingResults.Add(bd_res);

                var gruopedRoomsByFloorName = groupedRoomsByBuildingName.GroupBy(groupRoomsByFloorName);

                foreach (var floor in gruopedRoomsByFloorName)
                {
                    List<Room> groupedRoomsByFloorName = floor.ToList();

                    // adding the room row
                    int roomRowIndex = excelGenerator.CurrentRowIndex;

                    // The index i tells whether a room is the first on its floor, which decides
                    // whether the floor name is written.
                    for (int i = 0; i < groupedRoomsByFloorName.Count; i++)
                    {
                        Room room = groupedRoomsByFloorName[i];
                        // The result is cast to the EN17037 details type, and its fields fill the
                        // room row.
                        SDABS_EN17037ResultsDetails cr_results = cr.GetResults(room) as SDABS_EN17037ResultsDetails;
                        bd_res.EntitiesResults[CalculationType.SDAEN17037].Add(cr_results);

                        // First row of this room's window block; it is the lower bound of the
                        // subtotal SUM ranges.
                        int firstWindowDataRowIndex = excelGenerator.CurrentRowIndex;

                        // loop through each window; a room without windows still gets its first row
                        for (int j = 0; j < Math.Max(room.Windows.Count, 1); j++)
                        {
                            // Returns null when j is past the end of the list, which only happens
                            // for the single row of a windowless room.
                            Window window = room.Windows.ElementAtOrDefault(j);

                            excelGenerator.StartCurrentDataRow(ge);
                            if (j == 0)
                            {
                                // The floor name goes only on the first row of the first room of
                                // each floor.
                                if (i == 0)
                                    excelGenerator.AddDataToColumn(2, ReplaceFloorName(room.FloorName), floorRefCF);

                                excelGenerator.AddDataToColumn(3, room.Name);
                                excelGenerator.AddDataToColumn(4, room.Description);
                                excelGenerator.AddDataToColumn(5, room.PropertyType);
                                excelGenerator.AddDataToColumn(6, room.RoomType);
                                excelGenerator.AddDataToColumn(10, cr_results.RoomArea, null, CellBorder.None, 2);

                                excelGenerator.AddDataToColumn(1302, cr_results.CalculationArea, null, CellBorder.None, 2);

                                excelGenerator.AddDataToColumn(1321, CreateCellValue(cr_results.MedianLux, 0), null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1303, CreateCellValue(cr_results.Proposed, 0), null, CellBorder.None, 2);
                                excelGenerator.AddDataToColumn(1304, CreateCellValue(cr_results.PercentOfAreaPr, 0), null, CellBorder.None, 9);
                                excelGenerator.AddDataToColumn(1316, cr_results.YesOrNoText, GetCriteriaCF(cr_results.YesOrNoText), CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1310, CreateCellValue(cr_results.TargetLux, 0), yellowBGCF, CellBorder.None, 1);
                                excelGenerator.AddDataToColumn(1311, cr_results.AreaToComply, yellowBGCF, CellBorder.None, 9);
                                excelGenerator.AddDataToColumn(1314, CreateCellValue(cr_results.HrPerYr, 0), yellowBGCF, CellBorder.None, 9);
                                excelGenerator.AddDataToColumn(1315, CreateCellValue(cr_results.OccupiedHours, 0), yellowBGCF, CellBorder.None, 1);
                                excelGenerator.AddDataToColumn(1317, cr_results.CalcDateTime, SELLARIODataCF);
                                excelGenerator.AddDataToColumn(1318, cr_results.Version, SELLARIODataCF);
                                excelGenerator.AddDataToColumn(1319, cr_results.CalcMethod, SELLARIODataCF);

                                excelGenerator.AddDataToColumn(63, ProjectDetails.Instance.WeatherInfo.LocationInfo.Location, yellowBGCF);
                                excelGenerator.AddDataToColumn(64, ProjectDetails.Instance.TALDETECLocationInfo.Location, yellowBGCF);
                            }
                            else
                            {
                                // Rows for the second and later windows leave the room columns
                                // blank but keep their formats, so the colored bands stay
                                // continuous down the window block.
                                Dictionary<int, CellFormatM> partialColumns = new Dictionary<int, CellFormatM>()
                                {
                                    {1310, yellowBGCF},
                                    {1311, yellowBGCF},
                                    {1314, yellowBGCF},
                                    {1315, yellowBGCF},
                                    {1317, yellowBGCF},
                                    {1318, yellowBGCF},
                                    {1319, yellowBGCF},
                                    {63, yellowBGCF},
                                    {64, yellowBGCF},
                                    {1316, emptyColCF }
                                };

                                SetEmptyPartialRow(partialColumns);
                            }

                            // A windowless room's row holds only room data; it is appended as it
                            // is, and the window columns are skipped.
                            if (window == null)
                            {
                                excelGenerator.AppendCurrentDataRow();
                                continue;
                            }

                            excelGenerator.AddDataToColumn(53, window.Name);

                            // glass multiplier
                            excelGenerator.AddDataToColumn(54, window.GlazeMulitplier,yellowBGCF);

                            // maintenance factor
                            excelGenerator.AddDataToColumn(55, window.MaintenanceFactor,yellowBGCF);

                            // glazing transmittance
                            excelGenerator.AddDataToColumn(56, window.GlazingTransmitance,yellowBGCF);
                            
                            // window z distance from the floor
                            excelGenerator.AddDataToColumn(57, Math.Abs(window.Face.BoundingBoxMin.BottomLeft.Z - room.Face.Elevation) * 1000,yellowBGCF, CellBorder.None, 1);

                            // window height
                            excelGenerator.AddDataToColumn(58, window.Height * 1000,yellowBGCF, CellBorder.None, 1);

                            // window width
                            excelGenerator.AddDataToColumn(59, room.Windows[j].Width * 1000,yellowBGCF, CellBorder.None, 1);

                            // calculate area per window ((width/1000)*(height/1000))
                            int currentWindowDataRow = excelGenerator.CurrentRowIndex;
                            // Height and width are written in millimetres, so each is divided by
                            // 1000 to give square metres. For example, 1500 × 800 gives 1.5 × 0.8
                            // = 1.2.
                            excelGenerator.AddDataToColumn(60, $"=({heightColumn}{currentWindowDataRow}/1000)*" +
                                $"({widthColumn}{currentWindowDataRow}/1000)",yellowBGCF);

                            // calculate area for all windows (((width/1000)*(height/1000))*windowMultipliers)
                            excelGenerator.AddDataToColumn(61, $"=({heightColumn}{currentWindowDataRow}/1000)*" +
                                $"({widthColumn}{currentWindowDataRow}/1000)*{windowMulColumn}{currentWindowDataRow}",yellowBGCF);

                            // Separator columns get an empty value with the empty-column format,
                            // so they show the same style on every window row.
                            excelGenerator.AddDataToColumn(51, "", emptyColCF);
                            excelGenerator.AddDataToColumn(52, "", emptyColCF);
                            excelGenerator.AddDataToColumn(62, "", emptyColCF);
                            excelGenerator.AddDataToColumn(65, "", emptyColCF);

                            // Appending moves the row index on, so PreviousRowIndex afterwards
                            // points at this window row.
                            excelGenerator.AppendCurrentDataRow();
                        }

                        // A subtotal row follows the window rows of each room.
                        excelGenerator.StartCurrentDataRow(ge);

                        excelGenerator.AddDataToColumn(1310, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1311, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1314, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1315, "", yellowBGCF);

                        // Columns 54 to 59 hold per-window inputs and are left blank on the
                        // subtotal row.
                        for (int k = 54; k <= 59; k++)
                            excelGenerator.AddDataToColumn(k, "", yellowBGCF);

                        // If the room has no windows, there are no window rows to sum, so the
                        // subtotal is written as zero.
                        excelGenerator.AddDataToColumn(60, room.Windows.Count == 0 ? "=0" : $"=SUM({areaPerWColumn}{firstWindowDataRowIndex}:{areaPerWColumn}{excelGenerator.PreviousRowIndex})", boldYellowBGCF);
                        // Same range as the row above, but it sums the multiplied areas. With
                        // windows in rows 10 to 12, PreviousRowIndex is 12 and the range is 10:12.
                        // A window of 1.2 m² with multiplier 2 adds 2.4 here.
                        excelGenerator.AddDataToColumn(61, room.Windows.Count == 0 ? "=0" : $"=SUM({areaColumn}{firstWindowDataRowIndex}:{areaColumn}{excelGenerator.PreviousRowIndex})", boldYellowBGCF);

                        excelGenerator.AddDataToColumn(63, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(64, "", yellowBGCF);

                        excelGenerator.AddDataToColumn(1317, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1319, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1318, "", yellowBGCF);

                        excelGenerator.AddDataToColumn(1316, "", emptyColCF);
                        excelGenerator.AddDataToColumn(51, "", emptyColCF);
                        excelGenerator.AddDataToColumn(52, "", emptyColCF);
                        excelGenerator.AddDataToColumn(62, "", emptyColCF);
                        excelGenerator.AddDataToColumn(65, "", emptyColCF);

                        excelGenerator.AppendCurrentDataRow();


                        // A spacer row separates each room from the next one.
                        InsertEmptyRow(visibilityColumns);
                    }

                }

                // This is the last row written for the building, which is the spacer after its
                // last room; it closes the COUNTIFS ranges.
                int lastRowIndex = excelGenerator.PreviousRowIndex;

                excelGenerator.StartCurrentDataRow(null);

                excelGenerator.AddDataToColumn(1304, "TOTAL - Passing", passFailBGCF);
                // Counts cells in column L equal to "yes" from the building's first data row to
                // its last. For example, rows 8 to 40 give COUNTIFS(L8:L40,"yes").
                excelGenerator.AddDataToColumn(1316, $"=COUNTIFS(L{firstBDataRowIndex}:L{lastRowIndex},\"yes\")", totalCFColorCoded, CellBorder.None, 1);
                excelGenerator.AppendCurrentDataRow();

                excelGenerator.StartCurrentDataRow(null);

                excelGenerator.AddDataToColumn(1304, "TOTAL - Failing", passFailBGCF);
                excelGenerator.AddDataToColumn(1316, $"=COUNTIFS(L{firstBDataRowIndex}:L{lastRowIndex},\"no\")", totalCFColorCoded, CellBorder.None, 1);
                excelGenerator.AppendCurrentDataRow();
            }

            // The sheet is built only after all buildings' rows are appended; the summary formulas
            // below are set after it.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            // N3 and N5 count "yes" and "no" cells over the whole of column L, across all
            // buildings.
            excelGenerator.SetCellFormula("=COUNTIFS(L:L,\"yes\")", "N3");
            excelGenerator.SetCellFormula("=COUNTIFS(L:L,\"no\")", "N5");
            // O3 is the passing share, for example 6 / (6 + 2) = 0.75. It stays blank when N3 is
            // 0, and O5 does the same for the failing share.
            excelGenerator.SetCellFormula("=IF($N$3=0,\"\", $N$3/SUM($N$3+$N$5))", "O3");
            excelGenerator.SetCellFormula("=IF($N$5=0,\"\", $N$5/SUM($N$3+$N$5))", "O5");

            // Holds one entry per building group, each with its rooms' results in the order they
            // were written.
            return buildingResults;
        }

    }
}
