/*
 * Writes one spreadsheet row per room with BREEAM daylight factor details through the shared
 * excelGenerator, grouped by building and then by floor, and returns one BuildingResult per
 * building holding those rooms' result details. The two summary builders take such a list and each
 * write one row per building starting at the row reported for column A. The building summary adds
 * a bold total row; the DF summary does not. Detail rows depend on the generator's current row
 * index and header row, and cell formulas are built from the same row numbers the rows are written
 * to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Writes the BREEAM Daylight Factor detail rows and collects the building results.
        /// </summary>
        /// <param name="rooms"></param>
        /// <param name="dfResults"></param>
        /// <returns>Building results</returns>
        private List<BuildingResult> CreateDF_BREEAM(List<Room> rooms, CalculationResults dfResults)
        {
            // Maps indicator keys to header columns; their letters build the formulas below and
            // their indexes bound the outline borders.
            var headers = this.excelGenerator.HeaderRow;
            var buildingResults = new List<BuildingResult>();

            // GroupBy never yields an empty group, so buildingRooms[0] below always exists and
            // supplies the building name.
            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = building.ToList();

                AddBuildingNameRows(buildingRooms[0].BuildingName);

                // Added to the list before its rooms are processed; the loop fills the same
                // object, so a building whose rooms all lack details is still returned, with no
                // entries.
                var result = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType> { CalculationType.DF_BREEAM });
                buildingResults.Add(result);

                //start for each Floor and push it all to building result
                var floorsGroup = buildingRooms.GroupBy(groupRoomsByFloorName);

                // Taken before any room row is written, so the outline borders after the floor
                // loop span exactly this building's rows.
                int startingRow = this.excelGenerator.CurrentRowIndex;

                foreach (var floor in floorsGroup)
                {
                    var floorRooms = floor.ToList();
                    for (var i = 0; i < floorRooms.Count; i++)
                    {
                        var room = floorRooms[i];
                        // The 'as' cast yields null both when no details exist and when they are
                        // another type; such rooms get no row and are not counted in the building
                        // result.
                        var rd = dfResults.GetResultDetails(room, this.SelfTest) as DFResultDetails;
                        if (rd == null) continue;
                        result.EntitiesResults[CalculationType.DF_BREEAM].Add(rd);

                        // Every AddDataToColumn call up to AppendCurrentDataRow fills this same
                        // row, so CurrentRowIndex stays the row number used in the formulas below.
                        this.excelGenerator.StartCurrentDataRow();
                        this.excelGenerator.AddDataToColumn(2, room.FloorName);
                        this.excelGenerator.AddDataToColumn(3, room.Name);
                        this.excelGenerator.AddDataToColumn(4, room.Description);
                        this.excelGenerator.AddDataToColumn(5, room.PropertyType);
                        this.excelGenerator.AddDataToColumn(6, room.RoomType);
                        this.excelGenerator.AddDataToColumn(Indicators.RoomAreaSqM, rd.RoomArea);
                        this.excelGenerator.AddDataToColumn(Indicators.DFCalculationArea, rd.CalculationArea);
                        this.excelGenerator.AddDataToColumn(Indicators.DFExMinDFPC, CreateCellValue(rd.MinDFEx, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFExMaxDFPC, CreateCellValue(rd.MaxDFEx, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFExAreaWeightedADFPC, CreateCellValue(rd.ADFEx, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFExAreaWithDFGreaterThanMinADF, CreateCellValue(rd.LitAreaEx, 0, "N/R"));
                        this.excelGenerator.AddDataToColumn(Indicators.EX1PercentOfArea, CreateCellValue(rd.PercentOfAreaEx, 0, "N/R"), CellNumberFormat.Percentage);
                        // A negative minimum DF is shown as "N/R" for both uniformity columns; the
                        // cast to object gives both branches of the conditional a common type.
                        this.excelGenerator.AddDataToColumn(Indicators.DFExUF, rd.MinDFEx < 0 ? "N/R" : (object)rd.UniEx);
                        this.excelGenerator.AddDataToColumn(Indicators.DFExUF1, rd.MinDFEx < 0 ? "N/R" : (object)rd.Uni1Ex);

                        this.excelGenerator.AddDataToColumn(Indicators.DFPrMinDFPC, CreateCellValue(rd.MinDFPr, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrMaxDFPC, CreateCellValue(rd.MaxDFPr, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrAreaWeightedADFPC, CreateCellValue(rd.ADFPr, 0, "N/R"), CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrReqADFPC, rd.ReqADF, CellNumberFormat.Percentage2);
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrAreaWithDFGreaterThanMinADF, CreateCellValue(rd.LitAreaPr, 0, "N/R"));
                        this.excelGenerator.AddDataToColumn(Indicators.DFPr2PercentOfArea, CreateCellValue(rd.PercentOfAreaPr, 0, "N/R"), CellNumberFormat.Percentage);
                        // Same negative-minimum check as the existing columns, applied to the
                        // proposed values.
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrUF, rd.MinDFPr < 0 ? "N/R" : (object)rd.UniPr);
                        this.excelGenerator.AddDataToColumn(Indicators.DFPrUF1, rd.MinDFPr < 0 ? "N/R" : (object)rd.Uni1Pr);
                        this.excelGenerator.AddDataToColumn(Indicators.MeetsWAC, rd.MeetsViewOfSkyText);
                        this.excelGenerator.AddDataToColumn(Indicators.MeetsDepth, rd.MeetsRoomDepth ? "Yes" : "No");
                        this.excelGenerator.AddDataToColumn(Indicators.MeetsCriteria, rd.YesOrNoText);
                        this.excelGenerator.AddDataToColumn(Indicators.MindDistribution, rd.UniformityFactor);

                        // Letters are read from the header rather than fixed, so the formulas
                        // follow any change in column order.
                        var roomDepthCellA = headers[Indicators.RoomDepth].Letter;
                        var roomDepthCellB = headers[Indicators.RoomDepthWidth].Letter;
                        var roomDepthCellC = headers[Indicators.RoomDepthHeadHeight].Letter;
                        var roomDepthCellD = headers[Indicators.RoomDepthRefl].Letter;
                        // Template where {0} is the row number and {1} the side multiplier, giving
                        // 2·W·H / ((W + H)(1 − R)) × 1 or 2. For width 4, head height 2 and
                        // reflectance 0.5: 16 / (6 × 0.5) ≈ 5.33, or ≈ 10.67 when lit from
                        // opposite sides.
                        var roomDepthFormula = "=((2 * " + roomDepthCellB + "{0} * " + roomDepthCellC + "{0}) / ((" + roomDepthCellB + "{0} + " + roomDepthCellC + "{0}) * (1 - " + roomDepthCellD + "{0})) * {1})";

                        // The formula refers to the width, head height and reflectance cells
                        // written on this same row just below; all room depth cells are left empty
                        // when depth is not available.
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthCalc, rd.RoomDepthIsNotAvailable ? string.Empty : string.Format(roomDepthFormula, this.excelGenerator.CurrentRowIndex, rd.RoomDepthLitFromOppositeSides ? 2 : 1));
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepth, rd.RoomDepthIsNotAvailable ? string.Empty : (object)rd.RoomDepth);
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthWidth, rd.RoomDepthIsNotAvailable ? string.Empty : (object)rd.RoomWidth);
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthHeadHeight, rd.RoomDepthIsNotAvailable ? string.Empty : (object)rd.WindowHeadHeight);
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthRefl, rd.RoomDepthIsNotAvailable ? string.Empty : (object)rd.avgSurfaceReflection);
                        // Depth/width plus depth/head height; for depth 6, width 4 and head height
                        // 2 this is 1.5 + 3 = 4.5.
                        var roomDepthRatioFormula12 = "=((" + roomDepthCellA + "{0} / " + roomDepthCellB + "{0}) + (" + roomDepthCellA + "{0} / " + roomDepthCellC + "{0}))";
                        // 2 / (1 − reflectance); a reflectance of 0.5 gives 4.
                        var roomDepthRatioFormula3 = "=(2 / (1 - " + roomDepthCellD + "{0}))";
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthRatio1, rd.RoomDepthIsNotAvailable ? string.Empty : string.Format(roomDepthRatioFormula12, this.excelGenerator.CurrentRowIndex));
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthRatio2, rd.RoomDepthIsNotAvailable ? string.Empty : string.Format(roomDepthRatioFormula3, this.excelGenerator.CurrentRowIndex));
                        this.excelGenerator.AddDataToColumn(Indicators.RoomDepthComment, rd.MaxRoomDepthComment);

                        this.excelGenerator.AddDataToColumn(Indicators.DateTime, rd.CalcDateTime);
                        this.excelGenerator.AddDataToColumn(Indicators.Version, rd.Version);
                        this.excelGenerator.AddDataToColumn(Indicators.Method, rd.CalcMethod);
                        this.excelGenerator.AppendCurrentDataRow();
                    }
                }

                //Add borders around the common columns
                this.excelGenerator.AddOutlineBorder(this.excelGenerator.StartColumnIndex, startingRow, headers[Indicators.CommonRight].Index, this.excelGenerator.PreviousRowIndex);

                //Add borders around the area columns
                this.excelGenerator.AddOutlineBorder(headers[Indicators.RoomAreaSqM].Index, startingRow, headers[Indicators.DFCalculationArea].Index, this.excelGenerator.PreviousRowIndex);

                //Add borders around the existing and proposed columns
                this.excelGenerator.AddOutlineBorder(headers[Indicators.DFExMinDFPC].Index, startingRow, headers[Indicators.DFExUF1].Index, this.excelGenerator.PreviousRowIndex);
                // The proposed block stops before DFPrUF; the proposed uniformity columns through
                // MeetsDepth get their own outline below.
                this.excelGenerator.AddOutlineBorder(headers[Indicators.DFPrMinDFPC].Index, startingRow, headers[Indicators.DFPr2PercentOfArea].Index, this.excelGenerator.PreviousRowIndex);

                this.excelGenerator.AddOutlineBorder(headers[Indicators.DFPrUF].Index, startingRow, headers[Indicators.MeetsDepth].Index, this.excelGenerator.PreviousRowIndex);

                // Start and end column are the same, so this outlines the MeetsCriteria column
                // alone.
                this.excelGenerator.AddOutlineBorder(headers[Indicators.MeetsCriteria].Index, startingRow, headers[Indicators.MeetsCriteria].Index, this.excelGenerator.PreviousRowIndex);
            }

            // Called once, after every building's rows have been written.
            CreateSheet(this.excelGenerator.StartRowIndex - 1, 1);
            return buildingResults;
        }


        /// <summary>
        /// Builds Building Summary List for the specified calculation type
        /// </summary>
        /// <param name="buildingResults">Building Results</param>
        /// <param name="calcType">Calculation type</param>
        protected void CreateBuildingSummary(List<BuildingResult> buildingResults, CalculationType calcType)
        {
            var startingColumnIndex = 0;
            // currentRowNumber tracks the sheet row each building row will land on, so formulas
            // can refer to their own row.
            var startingRowNumber = this.excelGenerator.GetStartingRowNumber("A");
            var currentRowNumber = startingRowNumber;
            const int NumberOfColumns = 5;
            RowM row;
            List<CellM> cells;
            var outRows = new List<RowM>();
            foreach (var buildingResult in buildingResults)
            {
                row = new RowM(NumberOfColumns);
                cells = row.Cells;
                // Column 0 is skipped here because it gets its own format just below.
                for (int cell = 1; cell < NumberOfColumns; cell++)
                {
                    cells[cell].Format = new CellFormatM(new[] { false, false, true, false }, size: this.summaryFontSize);
                }

                cells[0].Content = buildingResult.Name;
                cells[0].Format = new CellFormatM(new[] { true, false, true, false }, BorderStyles.Thin, string.Empty, this.summaryFontSize, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                var entities = buildingResult.EntitiesResults[calcType];
                cells[1].Content = entities.Count;
                // Only PassOrFail values 1 and 0 are counted as pass and fail, so any other value
                // counts as a room but neither a pass nor a fail.
                cells[2].Content = entities.Count(rd => rd.PassOrFail == 1);
                // Pass ratio guarded against zero rooms; NumberFormatId 9 is the built-in Excel
                // whole-percentage format.
                cells[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", currentRowNumber);
                cells[3].Format.NumberFormatId = 9;
                cells[4].Content = entities.Count(rd => rd.PassOrFail == 0);

                outRows.Add(row);
                currentRowNumber++;
            }

            // No total row is written when there are no buildings.
            if (outRows.Count > 0)
            {
                // Total
                var row2 = new RowM(NumberOfColumns);
                for (int cell = 0; cell < NumberOfColumns; cell++)
                {
                    row2.Cells[cell].Format = new CellFormatM(borders: new[] { true, true, true, true }, size: this.summaryFontSize, bold: true);
                }

                row2[0].Content = "Total";
                // Sums cover only the building rows; the total row sits at currentRowNumber. For a
                // start at row 5 with three buildings, it sums B5:B7 and lands on row 8.
                row2[1].Content = string.Format("=SUM(B{0}:B{1})", startingRowNumber, currentRowNumber - 1);
                row2[2].Content = string.Format("=SUM(C{0}:C{1})", startingRowNumber, currentRowNumber - 1);
                // The total ratio is taken from the summed counts on the total row itself, not as
                // an average of the per-building ratios.
                row2[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", currentRowNumber);
                row2.Cells[3].Format.NumberFormatId = 9;
                row2[4].Content = string.Format("=SUM(E{0}:E{1})", startingRowNumber, currentRowNumber - 1);
                outRows.Add(row2);
                // Restyles the header area from row 2 down to the row just above the first data
                // row, across the five summary columns.
                if (this.IsHeaderFontChanged)
                {
                    var from = ReportHelper.GetLetterFor(startingColumnIndex);
                    var to = ReportHelper.GetLetterFor(startingColumnIndex + NumberOfColumns - 1);
                    this.excelGenerator.ChangeHeaderFontStyles(from + "2", to + (startingRowNumber - 1), HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                this.excelGenerator.CreateRows(outRows, string.Format("{0}{1}", GetLetterFor(startingColumnIndex), startingRowNumber));
                // The print area runs to currentRowNumber so it includes the total row.
                this.excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", "E", currentRowNumber));
            }
        }

        /// <summary>
        ///     Builds the BREEAM DF summary list based on Building results.
        /// </summary>
        /// <param name="buildingResults"></param>
        protected void CreateBREEAMDFSummary(List<BuildingResult> buildingResults)
        {
            var startingColumnIndex = 0;
            var startingRowNumber = this.excelGenerator.GetStartingRowNumber("A");
            var currentRowNumber = startingRowNumber;
            const int NumberOfColumns = 11;
            RowM row;
            List<CellM> cells;
            var outRows = new List<RowM>();
            foreach (var buildingResult in buildingResults)
            {
                // Only details that have been run count; a building with none is skipped entirely
                // and does not advance currentRowNumber.
                var rows = buildingResult.EntitiesResults[CalculationType.DF_BREEAM].Where(rd => rd.HasBeenRun).ToList();
                if (rows.HasNoElement())
                {
                    continue; // We should not add
                }

                row = new RowM(NumberOfColumns);
                cells = row.Cells;
                for (int cell = 0; cell < NumberOfColumns; cell++)
                {
                    cells[cell].Format = new CellFormatM(borders: new[] { true, false, true, false }, size: 11);
                }

                //column for building name, number of room, total room
                var dfResults = rows.OfType<DFResultDetails>().ToList();

                // The largest area-to-comply fraction among the rooms becomes the building's
                // target in column K.
                var maxAreaToComply = dfResults.Max(rd => rd.AreaToComply);
                var totalRoomArea = dfResults.Sum(rd => rd.CalculationArea);
                var averageRoomArea = dfResults.Average(rd => rd.CalculationArea);

                cells[0].Content = buildingResult.Name;
                cells[1].Content = dfResults.Count;
                cells[2].Content = dfResults.Count(rd => rd.PassOrFail == 1);
                // PercentOfAreaPr is compared as a fraction, so 0.8 means 80% of the room area.
                cells[3].Content = dfResults.Count(rd => rd.PercentOfAreaPr >= 0.8);
                cells[4].Content = totalRoomArea;
                cells[4].Format.NumberFormatId = 2;
                cells[5].Content = dfResults.Sum(rd => rd.LitAreaPr);
                cells[5].Format.NumberFormatId = 2;
                cells[6].Content = string.Format("=ROUND(F{0}/E{1}, 2)", currentRowNumber, currentRowNumber);
                cells[6].Format.NumberFormatId = 9;
                // Area that must comply is total area times the target fraction. For example, 200
                // × 0.8 = 160.
                cells[7].Content = string.Format("=ROUND(E{0} * K{1}, 2)", currentRowNumber, currentRowNumber);
                cells[7].Format.NumberFormatId = 2;
                cells[8].Content = averageRoomArea;
                cells[8].Format.NumberFormatId = 2;
                // Rounds up the number of average-sized rooms that area represents. For example,
                // 160 / 40 = 4 and 170 / 40 = 4.25, which becomes 5.
                cells[9].Content = string.Format("=CEILING(H{0}/I{1}, 1)", currentRowNumber, currentRowNumber);
                cells[10].Content = maxAreaToComply;
                cells[10].Format.NumberFormatId = 9;
                outRows.Add(row);

                currentRowNumber++;
            }

            // There is no total row here; the final building row gets changed border flags to
            // close the list.
            if (outRows.Count > 0)
            {
                //Add final touches
                for (int cell = 0; cell < NumberOfColumns; cell++)
                {
                    outRows.Last().Cells[cell].Format.Borders = new[] { true, false, true, true };
                }

                if (this.IsHeaderFontChanged)
                {
                    var from = ReportHelper.GetLetterFor(startingColumnIndex);
                    var to = ReportHelper.GetLetterFor(startingColumnIndex + NumberOfColumns - 1);
                    this.excelGenerator.ChangeHeaderFontStyles(from + "2", to + (startingRowNumber - 1), HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                this.excelGenerator.CreateRows(outRows, string.Format("{0}{1}", GetLetterFor(startingColumnIndex), startingRowNumber));
                // Ends at currentRowNumber − 1, the last building row, because no total row
                // follows.
                this.excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", "K", currentRowNumber - 1));
            }
        }
    }
}
