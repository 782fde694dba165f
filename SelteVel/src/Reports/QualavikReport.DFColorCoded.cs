/*
 * Lays out a colour-coded daylight-factor sheet room by room and gathers each room's calculated
 * result per building for the caller. Rooms are grouped by building and then by floor. For each
 * room the code fetches its result, writes one row per window with Excel formulas for window and
 * glazed area, then a subtotal row and a formatted blank row. After each building it adds two rows
 * counting passes and failures. All writing goes through the shared excelGenerator, whose current
 * and previous row indexes feed the formula ranges, so rows must be started, filled and appended
 * in exactly this order.
 */
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Linq;
using System.Collections.Generic;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        #region Variables

        /// <summary>
        /// The readonly modifier fixes only the array reference; any code that reaches this public
        /// field can still reassign its four elements.
        /// </summary>
        public static readonly double[] MaintenanceFactor =new double[] { 0.7, 0.8, 0.9, 1.0 };

        #region Methods

        /// <summary>
        /// Writes one block per building, then one block per floor, then one row per window for
        /// each room (one row for a room without windows), followed by a room total row and a
        /// blank spacer row. Returns one BuildingResult per building, holding each room's
        /// rule-of-thumb result in row order.
        /// </summary>
        private List<BuildingResult> CreateDF_ColorCoded(List<Room> rooms)
        {
            // These header entries give the column letters that the per-window formulas and the
            // room subtotals use to point back at cells. They pair by number with the ids passed
            // to AddDataToColumn for glazing multiplier (54), height (58), width (59), window area
            // (60) and glazed area (61), so a change to one of those ids must be matched here.
            var headerColumns = excelGenerator.HeaderRow;
            var glazingBarColumn = headerColumns[54].Letter;
            var sillToHeadColumn = headerColumns[58].Letter;
            var widthColumn = headerColumns[59].Letter;
            var windowAreaColumn = headerColumns[60].Letter;
            var glazedAreaColumn = headerColumns[61].Letter;

            var buildingsResults = new List<BuildingResult>();

            new CellFormatM
            {
                ForeColor = GetHexColor(216, 216, 216)
            };

            // One calculator, in metres, serves every room. Each result is cast to DFResultDetails
            // and dereferenced at once when the room row is written, so every room passed in must
            // yield that type.
            var calc = CalculationResults.GetInstance(CalculationType.DF, Regulation, "meter");

            // GroupBy keeps buildings in the order their first room appears and keeps rooms in
            // input order, which is the order rows are written and results stored. A null list
            // throws before anything is written. An empty list writes no blocks but still creates
            // the sheet and returns an empty list.
            var result = rooms.GroupBy(groupRoomsByBuildingName);
            var borderLandR = new CellFormatM(new CellFormatM()
            { CellBorder = new CellBorderM()
              {
                  Left = true,
                  Right = true,
                  BorderColor = "FFFFFFFF"
              } });

            // These are the formats for the blank spacer row after every room, so the yellow input
            // columns and the white side borders run unbroken down the sheet.
            var mapCellFormat = new Dictionary<int, CellFormatM>() {
                                { 1120, yellowBGCF },
                                { 1132, yellowBGCF },
                                { 1122, yellowBGCF },
                                { 54, yellowBGCF },
                                { 55, yellowBGCF },
                                { 56, yellowBGCF },
                                { 57, yellowBGCF },
                                { 58, yellowBGCF },
                                { 59, yellowBGCF },
                                { 60, yellowBGCF },
                                { 61, yellowBGCF },
                                { 63, yellowBGCF },
                                { 64, yellowBGCF },
                                { 1106, yellowBGCF },
                                { 1108, yellowBGCF },
                                { 1107, yellowBGCF },
                                { 51, borderLandR },
                                { 52, borderLandR },
                                { 62, borderLandR },
                                { 65, borderLandR },
                                { 1104, borderLandR },
                            };

            foreach (var buildingGroup in result)
            {
                // The group is materialised so the first room can name the building and the floor
                // grouping can run over the same rooms; a group is never empty, so index 0 exists.
                var roomsInBuilding = buildingGroup.ToList();

                AddColorCodedBuildingNameRows(roomsInBuilding[0].BuildingName);
                // This is read after the building heading rows, so the pass and fail counts below
                // start at the building's first data row and leave the heading out.
                var startIndex = excelGenerator.CurrentRowIndex;

                // The room results come from a DF calculation but are stored under the RuleOfThumb
                // key, the only type this BuildingResult is given, so callers must read them from
                // that key.
                var buildingResult = new BuildingResult(roomsInBuilding[0].BuildingName, new List<CalculationType>() { CalculationType.RuleOfThumb});
                buildingsResults.Add(buildingResult);

                foreach (var floorGroup in roomsInBuilding.GroupBy(groupRoomsByFloorName))
                {
                    var roomsOnFloor = floorGroup.ToList();

                    var startIndexRoomFirstRow = excelGenerator.CurrentRowIndex;

                    for (int i = 0; i < roomsOnFloor.Count; i++)
                    {
                        var room = roomsOnFloor[i];
                        var result_df = calc.GetResults(room) as DFResultDetails;

                        // Each result is added before any of the room's rows are written, one
                        // entry per room, so the list order follows the row order even for
                        // windowless rooms.
                        buildingResult.EntitiesResults[CalculationType.RuleOfThumb].Add(result_df);

                        // This index, captured before the first window row, is the start of the
                        // subtotal SUM range written after the loop.
                        var startIndexForFirstWindow = excelGenerator.CurrentRowIndex;

                        // Math.Max gives a room with no windows one row for its room data. On that
                        // pass ElementAtOrDefault returns null and the window columns are skipped.
                        for (int w_i = 0; w_i < Math.Max(room.Windows.Count, 1); w_i++)
                        {
                            var w = room.Windows.ElementAtOrDefault(w_i);

                            excelGenerator.StartCurrentDataRow(RightAlignedCF);

                            #region Room Data
                            // Room values go only on the first window row. Later window rows get
                            // blank cells in the yellow and bordered room columns, so the colour
                            // bands carry on through the room's block.
                            if (w_i == 0)
                            {
                                // The floor label appears once, on the first row of the floor's
                                // first room.
                                if (i == 0)
                                    excelGenerator.AddDataToColumn(2, ReplaceFloorName(room.FloorName), floorRefCF);

                                excelGenerator.AddDataToColumn(3, room.Name);
                                excelGenerator.AddDataToColumn(4, room.Description);
                                excelGenerator.AddDataToColumn(5, room.PropertyType);
                                excelGenerator.AddDataToColumn(6, room.RoomType);
                                excelGenerator.AddDataToColumn(10, result_df.RoomArea, numberFormatId: 2);
                                excelGenerator.AddDataToColumn(1123, result_df.CalculationArea, numberFormatId: 2);
                                excelGenerator.AddDataToColumn(1140, CreateCellValue(result_df.MedianDf, 0), numberFormatId: 10);
                                excelGenerator.AddDataToColumn(1101, CreateCellValue(result_df.LitAreaPr, 0), numberFormatId: 2);
                                excelGenerator.AddDataToColumn(1134, CreateCellValue(result_df.PercentOfAreaPr, 0), numberFormatId: 9);
                                // The yes/no text also picks the cell format through
                                // GetCriteriaCF. The total rows count "yes" and "no" with
                                // COUNTIFS, which ignores case.
                                excelGenerator.AddDataToColumn(1104, result_df.YesOrNoText, GetCriteriaCF(result_df.YesOrNoText), numberFormatId: 0);
                                excelGenerator.AddDataToColumn(1120, CreateCellValue(result_df.ReqADF, 0), yellowBGCF, numberFormatId: 10);
                                excelGenerator.AddDataToColumn(1132, result_df.AreaToComply, yellowBGCF, numberFormatId: 9);
                                excelGenerator.AddDataToColumn(1122, CreateCellValue(result_df.Median_Diffuse_Hr_Lux, 0), yellowBGCF, numberFormatId: 1);
                                excelGenerator.AddDataToColumn(1106, result_df.CalcDateTime, SELLARIODataCF);
                                excelGenerator.AddDataToColumn(1107, result_df.Version, SELLARIODataCF);
                                excelGenerator.AddDataToColumn(1108, result_df.CalcMethod, SELLARIODataCF);

                                // Both site locations come from the project singleton, so every
                                // room in the sheet shows the same values.
                                excelGenerator.AddDataToColumn(63, ProjectDetails.Instance.WeatherInfo.LocationInfo.Location, yellowBGCF);
                                excelGenerator.AddDataToColumn(64, ProjectDetails.Instance.TALDETECLocationInfo.Location, yellowBGCF);
                            }
                            else
                            {
                                // This map is rebuilt on each extra window row, and
                                // SetEmptyPartialRow fills these ids with blank cells in the given
                                // formats.
                                var mapCF = new Dictionary<int, CellFormatM>() {
                                { 1120, yellowBGCF },
                                { 1132, yellowBGCF },
                                { 1122, yellowBGCF },
                                { 1106, yellowBGCF },
                                { 1107, yellowBGCF },
                                { 1108, yellowBGCF },
                                { 63, yellowBGCF },
                                { 64, yellowBGCF },
                                { 1104, borderLandR },
                            };

                                SetEmptyPartialRow(mapCF);
                            }
                            #endregion

                            // This branch is reached only for a windowless room. Its single row is
                            // appended with room data alone, and continue then ends the loop,
                            // which Math.Max capped at one pass.
                            if (w == null)
                            {
                                excelGenerator.AppendCurrentDataRow();
                                continue;
                            }

                            #region Wall Data

                            excelGenerator.AddDataToColumn(53, w.Name);
                            excelGenerator.AddDataToColumn(54, w.GlazeMulitplier, yellowBGCF);
                            excelGenerator.AddDataToColumn(55, w.MaintenanceFactor, yellowBGCF);
                            excelGenerator.AddDataToColumn(56, w.GlazingTransmitance, yellowBGCF);
                            // The sill height is the absolute vertical gap between the bottom of
                            // the window's bounding box and the room face elevation, converted
                            // from metres to millimetres; Z 3.85 and elevation 3.0 give 850.
                            excelGenerator.AddDataToColumn(57, Math.Abs(w.Face.BoundingBoxMin.BottomLeft.Z - room.Face.Elevation) * 1000, yellowBGCF, numberFormatId: 1);
                            excelGenerator.AddDataToColumn(58, w.Height * 1000, yellowBGCF, numberFormatId: 1);
                            excelGenerator.AddDataToColumn(59, room.Windows[w_i].Width * 1000, yellowBGCF, numberFormatId: 1);
                            // The row index is read while this row is open, so both formulas point
                            // at their own row. They convert this row's millimetre height and
                            // width back to metres and multiply them: a window 1200 high and 900
                            // wide gives 1.08, and a glazing multiplier of 0.8 makes the glazed
                            // area 0.864.
                            var currentRowIndex = excelGenerator.CurrentRowIndex;
                            excelGenerator.AddDataToColumn(60, $"=({sillToHeadColumn}{currentRowIndex}/1000)*({widthColumn}{currentRowIndex}/1000)", yellowBGCF);
                            excelGenerator.AddDataToColumn(61, $"=({sillToHeadColumn}{currentRowIndex}/1000)*({widthColumn}{currentRowIndex}/1000)*{glazingBarColumn}{currentRowIndex}",  yellowBGCF);

                            // These blank cells only carry the white side borders on the separator
                            // columns.
                            excelGenerator.AddDataToColumn(51, "", borderLandR);
                            excelGenerator.AddDataToColumn(52, "", borderLandR);
                            excelGenerator.AddDataToColumn(62, "", borderLandR);
                            excelGenerator.AddDataToColumn(65, "", borderLandR);

                            #endregion

                            #region Data Append

                            excelGenerator.AppendCurrentDataRow();

                            #endregion
                        }

                        // The subtotal row closes the room's block. Apart from its two SUM cells
                        // it holds only blank formatted cells, which keep the colour bands and
                        // borders continuous.
                        excelGenerator.StartCurrentDataRow(RightAlignedCF);
                        #region Room Data part The room part when has multiple walls, it should span

                        excelGenerator.AddDataToColumn(1120, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1132, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1122, "", yellowBGCF);

                        #endregion

                        #region Wall Data Part

                        excelGenerator.AddDataToColumn(54, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(55, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(56, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(57, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(58, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(59, "", yellowBGCF);
                        // The sum runs from the room's first window row to the row just before
                        // this one. With no windows, there are no window rows to sum, so the
                        // subtotal is written as zero.
                        excelGenerator.AddDataToColumn(60, room.Windows.Count == 0 ? "=0" : $"=SUM({windowAreaColumn}{startIndexForFirstWindow}:{windowAreaColumn}{excelGenerator.PreviousRowIndex})", boldYellowBGCF);
                        // For a room whose windows sit on rows 20 and 21, this subtotal row is 22
                        // and the formula sums rows 20 to 21 of the glazed-area column.
                        excelGenerator.AddDataToColumn(61, room.Windows.Count == 0 ? "=0" : $"=SUM({glazedAreaColumn}{startIndexForFirstWindow}:{glazedAreaColumn}{excelGenerator.PreviousRowIndex})", boldYellowBGCF);

                        #endregion

                        #region Site Settings

                        excelGenerator.AddDataToColumn(63, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(64, "", yellowBGCF);

                        #endregion

                        #region SELLARIO Data
                        excelGenerator.AddDataToColumn(1106, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1108, "", yellowBGCF);
                        excelGenerator.AddDataToColumn(1107, "", yellowBGCF);

                        #endregion

                        #region Empty Cells
                        excelGenerator.AddDataToColumn(51, "", borderLandR);
                        excelGenerator.AddDataToColumn(52, "", borderLandR);
                        excelGenerator.AddDataToColumn(62, "", borderLandR);
                        excelGenerator.AddDataToColumn(65, "", borderLandR);
                        excelGenerator.AddDataToColumn(1104, "", borderLandR);
                        #endregion
                        excelGenerator.AppendCurrentDataRow();

                        // The spacer follows the subtotal, so the next room's first row starts one
                        // row further down.
                        InsertEmptyRow(mapCellFormat);
                    }
                }

                // The range ends at the building's last spacer row, so it also takes in subtotal
                // and spacer rows. Those rows hold no yes or no text, so COUNTIFS skips them.
                var endRowIndex = excelGenerator.PreviousRowIndex;

                excelGenerator.StartCurrentDataRow();

                excelGenerator.AddDataToColumn(1134, "TOTAL - Passing", passFailBGCF);
                // The letter L is written into the formula directly rather than taken from the
                // header row like the window columns.
                excelGenerator.AddDataToColumn(1104, $"=COUNTIFS(L{startIndex}:L{endRowIndex},\"yes\")", totalCFColorCoded, numberFormatId: 1);
                excelGenerator.AppendCurrentDataRow();

                excelGenerator.StartCurrentDataRow();
                excelGenerator.AddDataToColumn(1134, "TOTAL - Failing", passFailBGCF);
                excelGenerator.AddDataToColumn(1104, $"=COUNTIFS(L{startIndex}:L{endRowIndex},\"no\")", totalCFColorCoded, numberFormatId: 1);
                excelGenerator.AppendCurrentDataRow();
            }

            // The sheet is built once, after every building block has been appended, spanning the
            // generator's start and end columns and replacing the tags in TagsToReplaceByValue.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            // Whole-column counts cover every building at once. Each share divides by the sum of
            // both counts and returns 0 when its own count is zero, which also avoids dividing by
            // zero when no room has a result; 6 passing and 2 failing give 0.75 and 0.25.
            excelGenerator.SetCellFormula("=COUNTIFS(L:L,\"yes\")","N3");
            excelGenerator.SetCellFormula("=COUNTIFS(L:L,\"no\")", "N5");
            excelGenerator.SetCellFormula("=IF($N$3=0,0, $N$3/SUM($N$3+$N$5))", "O3");
            excelGenerator.SetCellFormula("=IF($N$5=0,0, $N$5/SUM($N$3+$N$5))", "O5");

            // The list holds one entry per building, in the order its block was written.
            return buildingsResults;
        }

        #endregion
        #endregion
    }
}
