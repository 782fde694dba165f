using System.Collections.Generic;
using BridaNex;
using System.Linq;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.ReportGenerator;

namespace SelteVel.Reports
{
    internal partial class DefaultReport
    {
        /// <summary>
        /// Writes the 'ADF' sheet rows for the header set by DefineADFColumnHeaders: one row per
        /// window (two, "-L" and "-U", for a window partly below the working plane), then a room row
        /// with the room's ADF, required value, ratio and verdict, as CreateADFSummary counts the
        /// rows; the proposed ADF in adfColumn. The sheet is written from the row after the template header.
        /// </summary>
        protected void CreateADF(List<Room> rooms, int adfColumn, CalculationResults calcResults)
        {
            roomBll.GetWindows(rooms.Where(r => r.Windows.HasNoElement()).ToList());

            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                AddBuildingNameRows(building.First().BuildingName);
                foreach (var floor in building.GroupBy(groupRoomsByFloorName))
                {
                    int floorStartRow = excelGenerator.CurrentRowIndex;
                    foreach (var room in floor)
                    {
                        var roomResult = (ADFResultDetails)calcResults.GetResultDetails(room, SelfTest);
                        int roomFirstRow = excelGenerator.CurrentRowIndex;
                        var windows = room.Windows ?? new List<Window>();
                        for (int i = 0; i < windows.Count; i++)
                        {
                            var win = windows[i];
                            var rd = calcResults.GetResults(win) as ADFResultDetails ?? new ADFResultDetails();
                            bool split = win.BelowArea > 0 && !win.BelowArea.IsEqual(win.Area);
                            // A window wholly below the working plane has its one row for its below part, the only part ADFResults counts.
                            bool below = win.BelowArea > 0 && !split;
                            if (split)
                            {
                                excelGenerator.StartCurrentDataRow(null);
                                if (excelGenerator.CurrentRowIndex == floorStartRow)
                                    excelGenerator.AddDataToColumn(2, room.FloorName);
                                // The room cells are merged down from the room's first row (this -L row for a split first window), which the merged cell shows.
                                if (i == 0)
                                {
                                    excelGenerator.AddDataToColumn(3, room.Name);
                                    excelGenerator.AddDataToColumn(4, room.Description);
                                    excelGenerator.AddDataToColumn(5, room.PropertyType);
                                    excelGenerator.AddDataToColumn(6, room.RoomType);
                                }
                                excelGenerator.AddDataToColumn(7, win.Name + "-L");
                                excelGenerator.AddDataToColumn(431, rd.GlazedAreaBelow);
                                excelGenerator.AddDataToColumn(432, CreateCellValue(rd.ClearSkyAngleExistingBelow, 0, "N/A"));
                                excelGenerator.AddDataToColumn(433, CreateCellValue(rd.ClearSkyAngleProposedBelow, 0, "N/A"));
                                excelGenerator.AddDataToColumn(434, rd.BelowWPFactor);
                                excelGenerator.AddDataToColumn(400, CreateCellValue(rd.ADFExistingBelow));
                                excelGenerator.AddDataToColumn(adfColumn, CreateCellValue(rd.ADFProposedBelow));
                                excelGenerator.AppendCurrentDataRow();
                            }
                            excelGenerator.StartCurrentDataRow(null);
                            if (excelGenerator.CurrentRowIndex == floorStartRow)
                                excelGenerator.AddDataToColumn(2, room.FloorName);
                            if (i == 0)
                            {
                                excelGenerator.AddDataToColumn(3, room.Name);
                                excelGenerator.AddDataToColumn(4, room.Description);
                                excelGenerator.AddDataToColumn(5, room.PropertyType);
                                excelGenerator.AddDataToColumn(6, room.RoomType);
                                excelGenerator.AddDataToColumn(414, room.FloorReflectance);
                                excelGenerator.AddDataToColumn(415, room.CeilingReflectance);
                                excelGenerator.AddDataToColumn(416, room.WallReflectance);
                                excelGenerator.AddDataToColumn(417, rd.AreaWeightedReflectance ? "Yes" : "No");
                                excelGenerator.AddDataToColumn(418, room.CeilingHeight);
                                excelGenerator.AddDataToColumn(419, room.Face.Area);
                                excelGenerator.AddDataToColumn(420, room.Face.Primeter);
                            }
                            excelGenerator.AddDataToColumn(7, split ? win.Name + "-U" : win.Name);
                            excelGenerator.AddDataToColumn(429, win.GlazingTransmitance);
                            excelGenerator.AddDataToColumn(430, win.MaintenanceFactor);
                            excelGenerator.AddDataToColumn(431, below ? rd.GlazedAreaBelow : rd.GlazedArea);
                            excelGenerator.AddDataToColumn(432, CreateCellValue(below ? rd.ClearSkyAngleExistingBelow : rd.ClearSkyAngleExisting, 0, "N/A"));
                            excelGenerator.AddDataToColumn(433, CreateCellValue(below ? rd.ClearSkyAngleProposedBelow : rd.ClearSkyAngleProposed, 0, "N/A"));
                            excelGenerator.AddDataToColumn(409, rd.TotalRoomSurfaceArea);
                            excelGenerator.AddDataToColumn(410, rd.AverageSurfaceReflectance);
                            excelGenerator.AddDataToColumn(434, below ? rd.BelowWPFactor : 1.0);
                            excelGenerator.AddDataToColumn(400, CreateCellValue(below ? rd.ADFExistingBelow : rd.Existing));
                            excelGenerator.AddDataToColumn(adfColumn, CreateCellValue(below ? rd.ADFProposedBelow : rd.Proposed));
                            excelGenerator.AddDataToColumn(411, CreateCellValue(below ? rd.SCExistingBelow : rd.SCExisting, 0, "N/A"));
                            excelGenerator.AddDataToColumn(412, CreateCellValue(below ? rd.SCProposedBelow : rd.SCProposed, 0, "N/A"));
                            excelGenerator.AddDataToColumn(413, rd.AdfCalculationMethod.ToString());
                            excelGenerator.AddDataToColumn(406, rd.CalcDateTime);
                            excelGenerator.AddDataToColumn(407, rd.Version);
                            excelGenerator.AddDataToColumn(408, rd.CalcMethod);
                            excelGenerator.AppendCurrentDataRow();
                        }
                        if (excelGenerator.PreviousRowIndex > roomFirstRow)
                        {
                            foreach (var column in new[] { 3, 4, 5, 6 })
                                excelGenerator.MergeCells(column, roomFirstRow, column, excelGenerator.PreviousRowIndex);
                        }
                        excelGenerator.StartCurrentDataRow(null);
                        // A room with no window is named on its room row, the floor's first row when it comes first.
                        if (excelGenerator.CurrentRowIndex == floorStartRow)
                            excelGenerator.AddDataToColumn(2, room.FloorName);
                        if (windows.Count == 0)
                            excelGenerator.AddDataToColumn(3, room.Name);
                        // The room's ADF is the sum ADFResults keeps for a room; the ratio is taken from it as the CSV takes it.
                        // A room none of whose windows was calculated (a negative sum, N/R) is judged N/A, as Fenralix judges it.
                        excelGenerator.AddDataToColumn(400, CreateCellValue(roomResult.RoomADFExisting));
                        excelGenerator.AddDataToColumn(adfColumn, CreateCellValue(roomResult.RoomADFProposed));
                        excelGenerator.AddDataToColumn(403, room.RequiredADF);
                        excelGenerator.AddDataToColumn(402, CreateCellValue(roomResult.RoomADFProposed.Ratio(roomResult.RoomADFExisting, calcResults.RoundingPrecision), 0, "N/A"));
                        excelGenerator.AddDataToColumn(404, roomResult.RoomADFProposed < 0 ? "N/A" : roomResult.YesOrNoText);
                        excelGenerator.AppendCurrentDataRow();
                    }
                    if (mergeFloorNameRows && excelGenerator.PreviousRowIndex > floorStartRow)
                        excelGenerator.MergeCells(2, floorStartRow, 2, excelGenerator.PreviousRowIndex);
                }
            }
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);
        }
    }
}
