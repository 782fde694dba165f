/*
 * Builds a color-coded solar energy sheet. Rooms are grouped by building, then by room attribute.
 * Each window of a room that has a result gets a data row with its inputs and spreadsheet formulas
 * for area and gain, and a room summary row follows with room results and sums over those window
 * rows. Each building ends with two rows counting passes and failures. All row positions come from
 * the shared `excelGenerator` cursor: each row is started, filled and appended before the next.
 * The sheet is created only after every row is written, and fixed summary cells are set last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;

namespace SelteVel.Reports
{
    /// <summary>
    /// Represents an Qualavik Report.
    /// </summary>
    internal partial class QualavikReport : ExcelBase
    {
        private void CreateSE_ColorCoded(
            List<DrasaVan.DataAccessLayer.Framework.Room> rooms,
            Dictionary<string, string> unitResult)
        {
            // Declared outside the loops and reassigned for every room, so it holds the current
            // room's result when the summary row is written.
            SEResultDetails res = null;

            // One calculator serves both room and window results; the `as` casts below yield null
            // when a result is missing or of another type.
            var SECalculator = DrasaVan.BusinessLayer.Results.CalculationResults.GetInstance(CalculationType.SE, Regulation, "meter");

            // Header entries are indexed by column number; their letters become cell references
            // inside the formulas built below.
            var dicColumns = excelGenerator.HeaderRow;

            // Unit in window
            string UnitInWnW = dicColumns[56].Letter;

            // Size of the window
            string windowHeightLtr = dicColumns[60].Letter;
            // Height and width letters are referenced by the area and gain formulas on each window
            // row.
            string windowWidthLtr = dicColumns[61].Letter;

            // Column for Area and solar energy gain
            string totalAreaLtr = dicColumns[62].Letter;
            // Area and gain letters are referenced by the SUM formulas on each room summary row.
            string totalSEGLtr = dicColumns[63].Letter;

            // Groups of rooms by building name 
            foreach (var buildingNameRooms in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // `GroupBy` never yields an empty group, so `tempRms[0]` always exists and
                // supplies the building name.
                var tempRms = buildingNameRooms.ToList();

                AddColorCodedBuildingNameRows(tempRms[0].BuildingName);
                // Taken after the building name rows are added, this is the first row of the
                // building's COUNTIFS ranges at the end of the loop.
                var buildingStartRowIdex = excelGenerator.CurrentRowIndex;

                var buildingResult = new BuildingResult(
                    tempRms[0].BuildingName,
                    new List<CalculationType>() { CalculationType.SolarEnergyCalculation });

                // Groups of Rooms by Room Attribute
                foreach (var rmTypeGroup in tempRms.GroupBy(groupRoomsByRoomAttribute))
                {
                    var roomList = rmTypeGroup.ToList();

                    // `roomRowCounter` counts every room visited, including ones without a result.
                    // Reaching `totalRows` marks the group's last room; with 3 rooms that happens
                    // on the third.
                    int totalRows = roomList.Count;
                    int groupStartRowIndex = excelGenerator.CurrentRowIndex;
                    int roomRowCounter = 0;

                    for (int roomIdx = 0; roomIdx < roomList.Count; roomIdx++)
                    {
                        var rm = roomList[roomIdx];
                        roomRowCounter++;

                        // Get solar energy gain results for room 
                        res = SECalculator.GetResults(rm) as SEResultDetails;
                        // A room without a result produces no rows at all.
                        if (res != null)
                        {
                            // Add Room in the building result
                            buildingResult.EntitiesResults[CalculationType.SolarEnergyCalculation].Add(res);

                            // This is the row index before any window row is appended. It tells
                            // the first window row apart from later ones and starts the summary
                            // SUM ranges.
                            int roomStartRowNumber = excelGenerator.CurrentRowIndex;

                            for (int roomWinIdx = 0; roomWinIdx < rm.Windows.Count; roomWinIdx++)
                            {
                                var win = rm.Windows[roomWinIdx];

                                excelGenerator.StartCurrentDataRow(dataRowCF);

                                // Floor name and Rommm info are only filled for the first window row
                                if (excelGenerator.CurrentRowIndex == roomStartRowNumber)
                                {
                                    // Floor name appears once per room type group, on the group's
                                    // first window row. Room details appear once per room, on its
                                    // first window row.
                                    if (excelGenerator.CurrentRowIndex == groupStartRowIndex)
                                    {
                                        excelGenerator.AddDataToColumn(
                                               2, // col number
                                               ReplaceFloorName(rm.FloorName), // value
                                               floorRefCF); // cell formating
                                    }

                                    excelGenerator.AddDataToColumn(3, rm.Name);
                                    excelGenerator.AddDataToColumn(4, rm.Description);
                                    excelGenerator.AddDataToColumn(5, rm.PropertyType);
                                    excelGenerator.AddDataToColumn(6, rm.RoomType);
                                }

                                excelGenerator.AddDataToColumn(7, win.Name);
                                excelGenerator.AddDataToColumn(9, win.GetOrientationInfo(true, true, true, ""));

                                var winRes = SECalculator.GetResults(win) as SEResultDetails;

                                if (winRes != null)
                                {
                                    excelGenerator.AddDataToColumn(1600, CreateCellValue(winRes.ExistingHours, 0, "N/R"), null, CellBorder.None, 165, "", VerticalStyles.None, HorizontalStyles.None);                              // AE5: Existing Hours
                                    excelGenerator.AddDataToColumn(1601, CreateCellValue(winRes.ProposedHours, 0, "N/R"), null, CellBorder.None, 165, "", VerticalStyles.None, HorizontalStyles.None);                              // AF5: Proposed Hours

                                    excelGenerator.AddDataToColumn(56, win.GlazeMulitplier, yellowBGCF);                                      // Q5: Glaze multiplier
                                    excelGenerator.AddDataToColumn(57, win.MaintenanceFactor, yellowBGCF);                                       // R5: Maintenance factor
                                    excelGenerator.AddDataToColumn(58, win.GlazingTransmitance, yellowBGCF);                                 // S5: Glazing transmittance
                                    // The cill height is the absolute vertical gap between the
                                    // window's lowest corner and the room face elevation, scaled
                                    // by 1000. For example, Z 10.9 and elevation 10.0 give 900.
                                    // The area formulas divide by 1000 again.
                                    excelGenerator.AddDataToColumn(59, Math.Abs(win.Face.BoundingBoxMin.BottomLeft.Z - rm.Face.Elevation) * 1000, yellowBGCF, CellBorder.None, 1);  // T5: Cill height
                                    excelGenerator.AddDataToColumn(60, win.Height * 1000, yellowBGCF, CellBorder.None, 1);                          // U5: Height of window
                                    excelGenerator.AddDataToColumn(61, rm.Windows[roomWinIdx].Width * 1000, yellowBGCF, CellBorder.None, 1);          // V5: Width of window

                                    // Despite the name, this holds the current row number, so each
                                    // formula refers to cells on its own row.
                                    var totalArea = excelGenerator.CurrentRowIndex;

                                    // On row 12, with height and width letters U and V, this
                                    // writes `=(U12/1000)*(V12/1000)`; 1200 and 900 yield 1.08.
                                    excelGenerator.AddDataToColumn(62, String.Format("=({0}{1}/1000)*({2}{3}/1000)", windowHeightLtr, totalArea, windowWidthLtr, totalArea), yellowBGCF); // W5: Total area
                                    // Gain multiplies the same area by the cell in column 56 on
                                    // this row, which was just filled with the glaze multiplier.
                                    excelGenerator.AddDataToColumn(63, String.Format("=({0}{1}/1000)*({2}{3}/1000)*{4}{5}", windowHeightLtr, totalArea, windowWidthLtr, totalArea, UnitInWnW, totalArea), yellowBGCF); // X5: Solar energy gain of window

                                    // Columns with no window data still get empty cells, so the
                                    // row carries its fill formatting across every column.
                                    excelGenerator.AddDataToColumn(53, "", yellowBGCF);
                                    excelGenerator.AddDataToColumn(54, "", yellowBGCF);
                                    excelGenerator.AddDataToColumn(1606, "", yellowBGCF);
                                    excelGenerator.AddDataToColumn(1607, "", yellowBGCF);
                                    excelGenerator.AddDataToColumn(1608, "", yellowBGCF);

                                    excelGenerator.AddDataToColumn(51, "", emptyColCF);
                                    excelGenerator.AddDataToColumn(52, "", emptyColCF);
                                    excelGenerator.AddDataToColumn(55, "", emptyColCF);
                                    excelGenerator.AddDataToColumn(64, "", emptyColCF);
                                    excelGenerator.AddDataToColumn(1604, "", emptyColCF);
                                    excelGenerator.AddDataToColumn(1609, "", emptyColCF);

                                    excelGenerator.AppendCurrentDataRow();
                                }
                            }

                            // Form room, get its result and display it in the last cell (AF)
                            excelGenerator.StartCurrentDataRow(dataRowCF);
                            // The summary row carries the room-level proposed hours in the same
                            // column that window rows use for window hours.
                            excelGenerator.AddDataToColumn(1601, CreateCellValue(res.ProposedHours, 0, "N/R"), null, CellBorder.None, 165, "", VerticalStyles.None, HorizontalStyles.None); // AF

                            // The formatting is chosen from the rating value itself through
                            // `GetCriteriaCF`.
                            excelGenerator.AddDataToColumn(1604, res.ProposedRating, GetCriteriaCF(res.ProposedRating));

                            if (roomRowCounter == totalRows)
                            {
                                // Unit values are keyed by building name and room description
                                // joined with "###". A missing key leaves an empty string, which
                                // is still passed to `GetCriteriaCF`.
                                var unitKey = rm.BuildingName + "###" + rm.Description;
                                var unit = "";
                                if (unitResult.ContainsKey(unitKey))
                                    unit = unitResult.GetValueOrDefault(unitKey, null);

                                excelGenerator.AddDataToColumn(1609, unit, GetCriteriaCF(unit)); // Σ Kr WOT
                            }
                            else
                            {
                                // Rooms other than the group's last one get an empty styled cell
                                // here. The unit value is written only when the last room has a
                                // result, since rooms without one write no row.
                                excelGenerator.AddDataToColumn(1609, "", emptyColCF);
                            }

                            // Both locations are read from the project settings instance, so every
                            // summary row repeats the same values.
                            excelGenerator.AddDataToColumn(53, DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.WeatherInfo.LocationInfo.Location, yellowBGCF);
                            excelGenerator.AddDataToColumn(54, DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.TALDETECLocationInfo.Location, yellowBGCF);
                            // Window input columns are blanked on the summary row but keep their
                            // yellow fill.
                            excelGenerator.AddDataToColumn(56, "", yellowBGCF);
                            excelGenerator.AddDataToColumn(57, "", yellowBGCF);
                            excelGenerator.AddDataToColumn(58, "", yellowBGCF);
                            excelGenerator.AddDataToColumn(59, "", yellowBGCF);
                            excelGenerator.AddDataToColumn(60, "", yellowBGCF);
                            excelGenerator.AddDataToColumn(61, "", yellowBGCF);

                            // The room summary row sums the area and gain cells from the room's
                            // first window row up to the row just before this one. This covers
                            // only the window rows appended for this room; with none, the cells stay empty.
                            bool hasWindowRows = excelGenerator.CurrentRowIndex > roomStartRowNumber;
                            // With window rows 12 to 14 and this summary on row 15, the area cell
                            // becomes `=SUM(W12:W14)` when the area letter is W.
                            excelGenerator.AddDataToColumn(62, hasWindowRows ? String.Format("=SUM({0}{1}:{2}{3})", totalAreaLtr, roomStartRowNumber, totalAreaLtr, excelGenerator.PreviousRowIndex) : "", boldYellowBGCF); // W
                            excelGenerator.AddDataToColumn(63, hasWindowRows ? String.Format("=SUM({0}{1}:{2}{3})", totalSEGLtr, roomStartRowNumber, totalSEGLtr, excelGenerator.PreviousRowIndex) : "", boldYellowBGCF); // X

                            // Calculation date, version and method come from the room result, not
                            // from its windows.
                            excelGenerator.AddDataToColumn(1606, res.CalcDateTime, SELLARIODataCF);
                            excelGenerator.AddDataToColumn(1607, res.Version, SELLARIODataCF);
                            excelGenerator.AddDataToColumn(1608, res.CalcMethod, SELLARIODataCF);

                            excelGenerator.AddDataToColumn(51, "", emptyColCF);
                            excelGenerator.AddDataToColumn(52, "", emptyColCF);
                            excelGenerator.AddDataToColumn(55, "", emptyColCF);
                            excelGenerator.AddDataToColumn(64, "", emptyColCF);

                            excelGenerator.AppendCurrentDataRow();
                        }
                    }
                }

                // Captured before the total rows are appended, so both COUNTIFS ranges end on the
                // building's last data row rather than on a total row.
                var previousRowIndex = excelGenerator.PreviousRowIndex;

                excelGenerator.StartCurrentDataRow(null);

                // With a building start of 10 and last data row 25, the count below becomes
                // `=COUNTIFS(L10:L25,"yes")`. Column L is fixed here rather than looked up from
                // the header row.
                excelGenerator.AddDataToColumn(
                    1604,
                    "TOTAL - Passing",
                    passFailBGCF);

                // Counting number of pass on roomResult
                excelGenerator.AddDataToColumn(
                    1609,
                    String.Format("=COUNTIFS(L{0}:L{1},\"yes\")", buildingStartRowIdex, previousRowIndex),
                    totalCFColorCoded,
                    CellBorder.None,
                    1);
                excelGenerator.AppendCurrentDataRow();

                // The failing row mirrors the passing row, counting "no" over the same range.
                excelGenerator.StartCurrentDataRow(null);
                excelGenerator.AddDataToColumn(
                    1604,
                    "Total - Failing",
                    passFailBGCF);

                // Counting number of fail on roomResult
                excelGenerator.AddDataToColumn(
                    1609,
                    String.Format("=COUNTIFS(L{0}:L{1},\"no\")", buildingStartRowIdex, previousRowIndex),
                    totalCFColorCoded,
                    CellBorder.None,
                    1);
                excelGenerator.AppendCurrentDataRow();
            }

            // The sheet is created once, after every building's rows are written; the fixed-cell
            // formulas below are set afterwards.
            excelGenerator.CreateSheet(
                excelGenerator.StartColumnLetter,
                excelGenerator.EndColumnLetter,
                TagsToReplaceByValue);

            // N5-8 Count 'yes', 'no', 'not assessed'
            excelGenerator.SetCellFormula("=COUNTIFS($K:$K,L$5)", "N5");
            // Each count compares column K of the whole sheet against the label in L on the same
            // summary row.
            excelGenerator.SetCellFormula("=COUNTIFS($K:$K,L$6)", "N6");
            excelGenerator.SetCellFormula("=COUNTIFS($K:$K,L$7)", "N7");
            excelGenerator.SetCellFormula("=COUNTIFS($K:$K,L$8)", "N8");

            // Total percentage
            excelGenerator.SetCellFormula("=IF($N$5=0, 0, $N$5/SUM($N$5:$N$8))", "O5");
            // Each share is 0 when its own count is 0. Otherwise the sum of N5 to N8 is at least
            // that count, so the division is defined. For example, counts 6, 2, 1 and 1 give O5 =
            // 0.6.
            excelGenerator.SetCellFormula("=IF($N$6=0, 0 , $N$6/SUM($N$5:$N$8))", "O6");
            excelGenerator.SetCellFormula("=IF($N$7=0, 0, $N$7/SUM($N$5:$N$8))", "O7");
            excelGenerator.SetCellFormula("=IF($N$8=0, 0, $N$8/SUM($N$5:$N$8))", "O8");
        }
    }
}
