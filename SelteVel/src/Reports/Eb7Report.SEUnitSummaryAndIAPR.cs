/*
 * Writes two worksheet sections of the Eb7 report through excelGenerator: a per-unit pass summary
 * and a room-by-room window table. Both methods start at the row excelGenerator gives for column
 * A. They build a list of RowM objects while tracking the sheet row each one will land on, then
 * hand the whole list to CreateRows. Their Excel formulas point at that tracked row number, so
 * every added row must move the row counter by one. The window table also gets conditional
 * formatting on its Yes/No columns and a print area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    partial class Eb7Report : ExcelBase
    {
        #region SE Pass Summary

        /// <summary>
        /// Builds one row per building unit from its list of (label, passed) tuples, then a Total
        /// row, across five columns. Units with an empty list are skipped and use no row, and
        /// nothing is written when every list is empty. Example: starting at row 10, units with 3
        /// rooms/2 passes and 4 rooms/4 passes fill rows 10 and 11, and the Total row 12 gets
        /// SUM(C10:C11) and SUM(D10:D11).
        /// </summary>
        private void CreateSEUnitSummary(Dictionary<string, List<Tuple<string, bool>>> sePassesByBuildingUnits)
        {
            int colIndex = 0;
            // rowIndex always holds the sheet row of the next row to be added, so each row's
            // formula can point at its own row.
            int rowIndex = excelGenerator.GetStartingRowNumber("A");
            int startingrow = rowIndex;
            int NUM_OF_COLS = 5;

            List<RowM> rows = new List<RowM>();
            string headerCellColor = GetHexColor(191, 191, 191);

            foreach (KeyValuePair<string, List<Tuple<string, bool>>> seSummary in sePassesByBuildingUnits)
            {
                int numOfRooms = seSummary.Value.Count;
                if (numOfRooms == 0) continue;

                // Item2 of each tuple is the pass flag; Item1 is not read here.
                int passes = seSummary.Value.Count((tuple) => tuple.Item2);
                RowM row = new RowM(NUM_OF_COLS);
                for (int i = 0; i < NUM_OF_COLS; i++)
                {
                    // A new CellFormatM for each cell keeps the NumberFormatId changes on cells 1
                    // and 4 from spreading to the other cells of the row.
                    row.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, "FF000000",
                        headerCellColor, VerticalStyles.Center, HorizontalStyles.Center);
                }

                row[0].Content = seSummary.Key;
                row[1].Content = sePassTarget;
                row.Cells[1].Format.NumberFormatId = 164; // since i don't want to decalre another cell format with just different number format and everything else it the same as its parent.
                row[2].Content = numOfRooms;
                row[3].Content = passes;
                // The pass rate is worked out in the sheet as passes over rooms on the same row;
                // the C=0 guard shows N/A instead of a divide error.
                row[4].Content = string.Format("=IF(C{0}=0,\"N/A\",D{0}/C{0})", rowIndex);
                row.Cells[4].Format.NumberFormatId = 9;// percentage
                rows.Add(row);
                rowIndex++;
            }

            if (rows.Count > 0)
            {
                // add summary row.
                RowM row = new RowM(NUM_OF_COLS);
                for (int i = 0; i < NUM_OF_COLS; i++)
                {
                    row.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, "FF000000",
                        headerCellColor, VerticalStyles.Center, HorizontalStyles.Center);
                }
                row[0].Content = "Total";
                row[1].Content = "";
                // The Total row reuses the unit-row style, so column B's format is set back to
                // General for its empty cell.
                row.Cells[1].Format.NumberFormatId = 0; // General
                // rowIndex - 1 is the last unit row because rowIndex was already advanced past it;
                // the Total row itself sits at rowIndex, which its percentage formula uses.
                row[2].Content = string.Format("=SUM(C{0}:C{1})", startingrow, rowIndex - 1);
                row[3].Content = string.Format("=SUM(D{0}:D{1})", startingrow, rowIndex - 1);
                row[4].Content = string.Format("=IF(C{0}=0,\"N/A\",D{0}/C{0})", rowIndex);
                row.Cells[4].Format.NumberFormatId = 9;// percentage
                rows.Add(row);

                // All rows, Total included, are written in one call starting at column colIndex of
                // the first unit row.
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(colIndex), startingrow));
                // The print area runs from A1 to the fifth column on the Total row.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", GetLetterFor(NUM_OF_COLS - 1), rowIndex));
            }
        }
        #endregion

        /// <summary>
        /// Writes the window table. Each room with windows gets one row per window, or two when the
        /// window has glazing below the work plane. Room totals go on the room's last window row,
        /// and a blank row separates rooms. A building name row plus a blank row appear whenever
        /// the building changes. adfStartRow returns the table's first sheet row. rooms must hold
        /// at least one entry, since rooms[0] is read before the loop.
        /// </summary>
        private void CreateIAPR(List<Room> rooms, out int adfStartRow)
        {
            int colIndex = 0;
            int rowIndex = excelGenerator.GetStartingRowNumber("A");
            adfStartRow = rowIndex;
            // xlsIndex keeps the first row while rowIndex advances. rowIndex equal to xlsIndex
            // means no row has been added yet, which forces a building header before the first
            // room that has windows.
            int xlsIndex = rowIndex;

            const int NUM_OF_COLS = 29;

            List<RowM> rows = new List<RowM>();
            string lastBuildingname = rooms[0].BuildingName;

            int totalNoOfWindows = 0;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
            bool reportSunLights = ReportSettings.Instance.CalcRoomSunlights;
            // calcTypes is indexed by the CalculationType value and tells which calculations are
            // reported.
            bool reportADF = calcTypes[(int)Helper.CalculationType.ADF];

            Helper.ADFCalculationMethod calcMethod = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
            string imageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;

            // Result sets are fetched once for DD, ADF and the two sunlight types; the sunlight
            // criteria supply the pass targets written into the Yes/No formulas.
            CalculationResults DDResults = CalculationResults.GetInstance(Helper.CalculationType.DD, Helper.Regulations.Australian, "meter");
            CalculationResults adfResults = CalculationResults.GetInstance(Helper.CalculationType.ADF, Helper.Regulations.Australian, "meter");
            CalculationResults summerSunlightResults = CalculationResults.GetInstance(Helper.CalculationType.APSH, Helper.Regulations.Australian, "meter");
            CalculationResults winterSunlightResults = CalculationResults.GetInstance(Helper.CalculationType.WPSH, Helper.Regulations.Australian, "meter");
            AssessmentCriterion summerCriterion = summerSunlightResults.Criterion;
            AssessmentCriterion winterCriterion = winterSunlightResults.Criterion;

            // Indexes 0 to 3 are text columns. Indexes 4, 12, 16, 20 and 23 (E, M, Q, U, X) start
            // column groups and get a border array with only its first side set. Every new row
            // must go through SetCellFormatsAction, because it changes that row's own cell
            // formats.
            List<int> cellsWithLeftAlign = new List<int> { 0, 1, 2, 3 };
            List<int> cellsWithLeftBorder = new List<int> { 4, 12, 16, 20, 23 };
            Action<RowM> SetCellFormatsAction = (RowM row) =>
            {
                foreach (int i in cellsWithLeftAlign)
                {
                    row.Cells[i].Format.HorizontalAlign = HorizontalStyles.Left;
                }
                foreach (int i in cellsWithLeftBorder)
                {
                    row.Cells[i].Format.Borders = new bool[] { true, false, false, false };
                }
            };

            for (int roomIndex = 0; roomIndex < rooms.Count; roomIndex++)
            {
                Room room = rooms[roomIndex];
                if (room.Windows.HasNoElement()) continue;

                // The header block adds two sheet rows, so rowIndex moves by 2 to stay in step.
                if (!lastBuildingname.Equals(room.BuildingName) || rowIndex == xlsIndex)
                {
                    RowM buildingNameRow = new RowM(NUM_OF_COLS);
                    buildingNameRow.Cells[0].Content = room.BuildingName;
                    buildingNameRow.Cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                    SetCellFormatsAction(buildingNameRow);
                    rows.Add(buildingNameRow);

                    RowM blankRow = new RowM(NUM_OF_COLS);
                    SetCellFormatsAction(blankRow);
                    rows.Add(blankRow);
                    rowIndex = rowIndex + 2;
                    lastBuildingname = room.BuildingName;
                }

                // This count is only taken while APSH is enabled. It is later compared with the
                // window count to mark the room N/F or S/F.
                int noOfNorthFacingwindow = 0;

                for (int windowIndex = 0; windowIndex < room.Windows.Count; windowIndex++)
                {
                    Window window = room.Windows[windowIndex];
                    RowM row = new RowM(NUM_OF_COLS);
                    List<CellM> cells = row.Cells;
                    SetCellFormatsAction(row);

                    // Floor and room names go only on the first window row of a room.
                    if (windowIndex == 0)
                    {
                        cells[0].Content = room.FloorName;
                        cells[1].Content = room.Name;
                    }

                    if (calcTypes[(int)Helper.CalculationType.APSH])
                    {
                        bool isNorhtFacingWindow = window.IsNorthFacing;
                        // When north faces are ignored, a north-facing window gets N/F in U, V and
                        // W instead of sunlight values.
                        bool skipSunlights = ignoreNorthFace && isNorhtFacingWindow;
                        if (isNorhtFacingWindow)
                        {
                            noOfNorthFacingwindow++;
                        }

                        if (skipSunlights)
                        {
                            cells[20].Content = cells[21].Content = cells[22].Content = "N/F";
                        }
                        else
                        {
                            cells[20].Content = window.SunlightSummerProposed < 0 ? "N/R" : (object)(int)window.SunlightAnnualProposed;
                            cells[20].Format.NumberFormatId = 1;
                            cells[21].Content = window.SunlightWinterProposed < 0 ? "N/R" : (object)(int)window.SunlightWinterProposed;
                            cells[21].Format.NumberFormatId = 1;
                            // Column W tests U and V on this row against the summer and winter
                            // targets; the empty and N/R checks stop text from being compared as
                            // numbers. rowIndex still points at the window's first row here, even
                            // when a lower row is split off below.
                            cells[22].Content = string.Format("=IF(U{0}=\"\",\"\",IF(U{0}=\"N/R\",\"N/A\",IF(AND(U{0}>={1},V{0}>={2}),\"Yes\",\"No\")))", rowIndex, summerCriterion.PassTarget, winterCriterion.PassTarget);
                            cells[26].Content = isNorhtFacingWindow ? "N/F" : "";  // if window is north facing. add n/f
                        }
                    }

                    ADFResultDetails adfResultDetails = adfResults.GetResults(window) as ADFResultDetails;
                    // A window with area below the work plane first gets a lower row with label
                    // suffix -L and the first image path. That row holds the below-work-plane
                    // values and factor. A second row with suffix -U and the second image path is
                    // then filled by the shared code below with the upper values. Otherwise a
                    // single row uses the plain window name and the first image.
                    if (window.BelowArea > 0)
                    {
                        string[] imagePaths = winBll.GetImageFilePath(window, Helper.CalculationType.ADF, BriroliaImageFolder, imageFormat);
                        cells[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}-L\")", imagePaths[0], window.Name);
                        cells[3].Content = room.RoomType;
                        cells[5].Content = window.GlazingTransmitance;
                        cells[6].Content = adfResultDetails.GlazedAreaBelow;
                        // A negative sky component marks a result that was not calculated, so SC,
                        // clear-sky angle and ADF show N/R.
                        if (window.SkyComponents[(int)ResultType.BelowCrit] < 0)
                        {
                            cells[4].Content = "N/R";
                            cells[7].Content = "N/R";
                            if (reportADF)
                                cells[11].Content = "N/R";
                        }
                        else
                        {
                            cells[4].Content = adfResultDetails.SCProposedBelow;
                            if (reportADF)
                                cells[11].Content = adfResultDetails.ADFProposedBelow;

                            // The clear-sky angle applies only when the window's effective ADF
                            // method is TALDETEC_1987; other methods show N/A.
                            if (window.ADFCalcMethod(calcMethod) == Helper.ADFCalculationMethod.TALDETEC_1987)
                            {
                                cells[7].Content = adfResultDetails.ClearSkyAngleProposedBelow;
                            }
                            else
                            {
                                cells[7].Content = "N/A";
                            }
                        }

                        cells[8].Content = adfResultDetails.TotalRoomSurfaceArea;
                        cells[9].Content = adfResultDetails.AverageSurfaceReflectance;
                        cells[10].Content = adfResultDetails.BelowWPFactor;
                        // Built-in format 2 shows two decimals; it is set even when column L stays
                        // empty because ADF is not reported.
                        cells[11].Format.NumberFormatId = 2;
                        if (reportADF)
                            cells[15].Content = window.ADFCalcMethod(calcMethod).ToString();

                        // The lower row is added and rowIndex advanced before row and cells are
                        // rebound to a fresh row, so the shared code that follows fills the upper
                        // row.
                        rows.Add(row);
                        rowIndex++;

                        // create another row.
                        row = new RowM(NUM_OF_COLS);
                        cells = row.Cells;
                        SetCellFormatsAction(row);
                        cells[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", imagePaths[1], window.Name);
                        cells[3].Content = room.RoomType;
                    }
                    else
                    {
                        string[] imagePaths = winBll.GetImageFilePath(window, Helper.CalculationType.ADF, BriroliaImageFolder, imageFormat);
                        cells[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}\")", imagePaths[0], window.Name);
                        cells[3].Content = room.RoomType;
                    }

                    cells[5].Content = window.GlazingTransmitance;
                    cells[6].Content = adfResultDetails.GlazedArea;
                    if (window.SkyComponents[(int)ResultType.AboveCrit] < 0)
                    {
                        cells[4].Content = "N/R";
                        cells[7].Content = "N/R";
                        if (reportADF)
                            cells[11].Content = "N/R";
                    }
                    else
                    {
                        cells[4].Content = adfResultDetails.SCProposed;
                        if (reportADF)
                            cells[11].Content = adfResultDetails.Proposed;

                        if (window.ADFCalcMethod(calcMethod) == Helper.ADFCalculationMethod.TALDETEC_1987)
                        {
                            cells[7].Content = adfResultDetails.ClearSkyAngleProposed;
                        }
                        else
                        {
                            cells[7].Content = "N/A";
                        }
                    }

                    cells[8].Content = adfResultDetails.TotalRoomSurfaceArea;
                    cells[9].Content = adfResultDetails.AverageSurfaceReflectance;
                    // The factor is fixed at 1.0 for the upper or whole-window row, where the
                    // lower row uses BelowWPFactor.
                    cells[10].Content = 1.0;
                    cells[11].Format.NumberFormatId = 2;
                    if (reportADF)
                        cells[15].Content = window.ADFCalcMethod(calcMethod).ToString();

                    rows.Add(row);
                    rowIndex = rowIndex + 1;

                    // totalNoOfWindows counts the sheet rows this room has used so far: 2 for a
                    // split window, 1 otherwise. It sets where the room's ADF SUM range starts.
                    if (window.BelowArea > 0)
                    {
                        totalNoOfWindows = totalNoOfWindows + 2;
                    }
                    else
                    {
                        totalNoOfWindows = totalNoOfWindows + 1;
                    }

                    // Room totals go on the last window's row. That row is already in rows, and
                    // cells still refers to its cell list, so these writes reach the sheet.
                    // Example: a split window on rows 20 and 21 plus a whole window on row 22
                    // leave rowIndex at 23 and totalNoOfWindows at 3, giving SUM(L20:L22) with the
                    // checks on row 22.
                    if (windowIndex == room.Windows.Count - 1)
                    {
                        DDResultDetails ddresults = DDResults.GetResults(room) as DDResultDetails;
                        if (calcTypes[(int)Helper.CalculationType.ADF])
                        {
                            // The inner Format fixes the rounding digits and turns doubled braces
                            // into placeholders. With RoundingPrecision 2 the template becomes
                            // =ROUND(SUM(L{0}:L{1}), 2) before the row numbers are filled in.
                            cells[12].Content = string.Format(string.Format("=ROUND(SUM(L{{0}}:L{{1}}), {0})", RoundingPrecision), (rowIndex - totalNoOfWindows), (rowIndex - 1));
                            cells[12].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                            cells[12].Format.NumberFormatId = 2;
                            cells[13].Content = string.Format("=IF(M{0}>=AC{0},\"Yes\",\"No\")", rowIndex - 1);
                            // Column O passes a room whose type in D is LKD at 1.5 or more.
                            // Otherwise it compares with the required ADF in AC, as column N does.
                            cells[14].Content = string.Format("=IF(AND(D{0}=\"LKD\",M{0}>=1.5),\"Yes\",IF(M{0}>=AC{0},\"Yes\",\"No\"))", rowIndex - 1);
                            cells[28].Content = room.RequiredADF;
                        }
                        if (calcTypes[(int)Helper.CalculationType.DD])
                        {
                            cells[16].Content = ddresults.RoomArea;
                            cells[16].Format.NumberFormatId = 164;
                            // A negative DD result means not calculated. R then shows N/R, and S
                            // and T get N/A instead of formulas.
                            if (ddresults.Proposed < 0)
                            {
                                cells[17].Content = "N/R";
                                cells[18].Content = "N/A";
                            }
                            else
                            {
                                cells[17].Content = ddresults.Proposed;

                                cells[17].Format.NumberFormatId = 164;
                                // S is R over Q, rounded and shown as a percentage; T passes at
                                // 50% or more.
                                cells[18].Content = string.Format(string.Format("=ROUND(R{{0}}/Q{{0}}, {0})", RoundingPrecision), rowIndex - 1);
                                cells[18].Format.NumberFormatId = 9;
                            }
                            cells[19].Content = ddresults.Proposed < 0 ? "N/A" : string.Format("=IF(S{0}=\"\",\"\",IF(S{0}>=50%,\"Yes\",\"No\"))", rowIndex - 1);
                        }

                        if (reportSunLights && calcTypes[(int)Helper.CalculationType.APSH])
                        {
                            // Room-level sunlight goes in X and Y. Z tests them against the same
                            // targets as W and yields N/F when AB holds N/F.
                            if (ignoreNorthFace && AreAllWindowsInRoomNorthFacing(room))
                            {
                                cells[23].Content = cells[24].Content = cells[25].Content = "N/F";
                            }
                            else
                            {
                                cells[23].Content = room.SunlightSummerPr < 0 ? "N/R" : (object)(int)room.SunlightAnnualPr;
                                cells[23].Format.NumberFormatId = 1;
                                cells[24].Content = room.SunlightWinterPr < 0 ? "N/R" : (object)(int)room.SunlightWinterPr;
                                cells[24].Format.NumberFormatId = 1;
                                cells[25].Content = string.Format("=IF(X{0}=\"\",\"\",IF(X{0}=\"N/R\",\"N/A\", IF(AB{0}=\"N/F\",\"N/F\", IF(AND(X{0}>={1},Y{0}>={2}),\"Yes\",\"No\"))))"
                                    , rowIndex - 1, summerCriterion.PassTarget, winterCriterion.PassTarget);
                                cells[27].Content = noOfNorthFacingwindow == room.Windows.Count ? "N/F" : "S/F"; //all windows are North facing, so add n/f, otherwise s/f
                            }
                        }

                        // No blank row follows the last room in the list, yet rowIndex still
                        // advances below. After the loop, rowIndex therefore sits two past the
                        // last table row.
                        if (roomIndex < rooms.Count - 1)
                        {
                            RowM blankRow = new RowM(NUM_OF_COLS);
                            SetCellFormatsAction(blankRow);
                            rows.Add(blankRow);
                        }

                        rowIndex = rowIndex + 1;
                        // Reset so the next room's SUM range starts at its own first row.
                        totalNoOfWindows = 0;

                    }

                }
            }


            // Conditional formats and the print area are only added when rows were written.
            if (rows.Count > 0)
            {
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(colIndex), xlsIndex));

                string greenColor = GetHexColor(197, 217, 241);
                string orangeColor = GetHexColor(252, 213, 180);
                string noSunlightChargeColor = GetHexColor(165, 165, 165);
                uint CFDF_RA = excelGenerator.CreateDifferentialFormats("FFFFFFFF", "FFA6A6A6", true, false, 0, "General");
                uint CFDF_Red = excelGenerator.CreateDifferentialFormats("FF000000", orangeColor, true, false, 0, "General");
                DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues format = DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression;

                // N, O, T, W and Z are the Yes/No columns. Each gets one style for No and another
                // for Yes, from the row after xlsIndex down to MaxRowsCount. The column is fixed
                // with $ and the row is relative, so each row tests its own cell.
                List<string> colNames = new List<string>() { "N", "O", "T", "W", "Z" };
                foreach (string charC in colNames)
                {
                    string CFStyles = string.Format("{0}{1}:{0}{2}", charC, xlsIndex + 1, MaxRowsCount);
                    string CFVlColorCharE = string.Format("${0}{1}=\"No\"", charC, xlsIndex + 1);
                    string CFVlCharE = string.Format("${0}{1}=\"Yes\"", charC, xlsIndex + 1);
                    excelGenerator.SetConditionalFormatting(CFStyles, format, CFDF_RA, CFVlColorCharE);
                    excelGenerator.SetConditionalFormatting(CFStyles, format, CFDF_Red, CFVlCharE);
                }

                // Z also gets a third style for N/F, shown by rooms whose sunlight is skipped for
                // north faces.
                uint CFDF_Green = excelGenerator.CreateDifferentialFormats("FFFFFFFF", greenColor, true, false, 0, "General");
                string CFStylesCharCZ = string.Format("{0}{1}:{0}{2}", "Z", xlsIndex + 1, MaxRowsCount);
                string CFVlCharCZ = string.Format("${0}{1}=\"N/F\"", "Z", xlsIndex + 1);
                excelGenerator.SetConditionalFormatting(CFStylesCharCZ, format, CFDF_Green, CFVlCharCZ);

                // TagsToReplaceByValue is passed on for the project information placeholders.
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // rowIndex - 2 is the last table row, because rowIndex ends two past it. The print
                // area stops at column Z, so columns AA to AC fall outside it. Those columns hold
                // the window N/F marks, the room N/F or S/F marks and the required ADF.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$Z${0}", rowIndex - 2));
            }
        }
    }
}
