/*
 * Builds the BRADENO Excel workbooks from a template. InitialiseReport registers a delegate for
 * each enabled calculation type. Each delegate opens the template under its report name, fills
 * chosen sheets by index, deletes the rest and saves. The sheet methods collect RowM rows in a
 * list while a running count tracks the worksheet row each row will land on, so cell formulas can
 * refer to their own row and to rows on other sheets before CreateRows writes them. Sheets that
 * reference each other by row number must keep the same layout. calcTypeSummary picks the one
 * report that also builds the combined summary workbook.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelteVel.Reports
{
    /// <summary>
    /// Report generator for the BRADENO template. The members it relies on, such as excelGenerator,
    /// calcTypes, entitiesByCalcType, reportDelegatesDict, SelfTest, ReportPath and the BLL
    /// helpers, come from ExcelBase. This class decides which workbooks are produced and what rows
    /// and formulas go into each sheet.
    /// </summary>
    internal class BRADENOReport : ExcelBase
    {
        public override string TemplateName => $"{"BRADENO Template"}";

        /// <summary>
        /// Calculation type whose delegate also builds the combined summary after saving its own
        /// workbook. InitialiseReport sets it. CreateAPSH, CreateVSC and CreateDD each compare it
        /// with their own type, so at most one of them calls CreateSummary. When none of the three
        /// is enabled it keeps the enum's default value.
        /// </summary>
        CalculationType calcTypeSummary;

        #region ReportInterface

        /// <summary>
        /// Hands the whole run to ExcelBase.CreateAll but passes null for the group names, so
        /// grpNamesDict is not forwarded. An exception from the run is caught here and not thrown
        /// to the caller. The open workbook is closed and only the exception message is raised
        /// through OnReportError, so the stack trace is not reported.
        /// </summary>
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool SelfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {
            try
            {
                base.CreateAll(entitiesDict, SelfTest, reg, null);
            }
            catch (Exception e)
            {
                excelGenerator.CloseExcel();
                OnReportError(new ReportArgs(e.Message));
            }
        }

        /// <summary>
        /// Every workbook of this report goes into the job folder that entBll holds.
        /// </summary>
        public override void SetReportFolder() => ReportFolder = entBll.DocumentJobFolder;

        #endregion

        #region Create Reports Methods

        /// <summary>
        /// CalculationType.ADF always gets a report when VSC or ADF ran. With VSC only, the ADF
        /// report is built from the VSC entities. CalcTypeSummary ends up as the last enabled of
        /// APSH, VSC and DD, so only that one report also builds the combined summary.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();

            // calcTypes is indexed by the enum value cast to int. Each Add below uses a different
            // key, which matters because Dictionary.Add throws on a duplicate key. ADF is
            // registered in one branch or the other, never twice.
            if (calcTypes[(int)CalculationType.ADF])
                reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            else if (calcTypes[(int)CalculationType.VSC])
            {
                //construct a file report with ADF results
                entitiesByCalcType[CalculationType.ADF] = entitiesByCalcType[CalculationType.VSC];
                // The ADF entry now holds the same list object as the VSC entry. CreateADF
                // therefore receives the VSC entities, and a change made to that list through
                // either key shows under both.
                reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            }

            // The checks below overwrite calcTypeSummary in this order. Example: with APSH and DD
            // enabled and VSC off, it ends as DD, so CreateDD builds the summary and CreateAPSH
            // does not.
            if (calcTypes[(int)CalculationType.APSH])
            {
                calcTypeSummary = CalculationType.APSH;
                reportDelegatesDict.Add(CalculationType.APSH, CreateAPSH);
            }
            if (calcTypes[(int)CalculationType.VSC])
            {
                calcTypeSummary = CalculationType.VSC;
                reportDelegatesDict.Add(CalculationType.VSC, CreateVSC);
            }
            if (calcTypes[(int)CalculationType.DD])
            {
                calcTypeSummary = CalculationType.DD;
                reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            }
            // ROL and AMENITY leave calcTypeSummary alone, and their delegates never call
            // CreateSummary.
            if (calcTypes[(int)CalculationType.ROL])
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            if (calcTypes[(int)CalculationType.AMENITY])
                reportDelegatesDict.Add(CalculationType.AMENITY, CreateAmenity);
        }

        /// <summary>
        /// Builds the DD workbook. Template sheet 4 gets the room-by-room table. Sheet 7 gets a
        /// per-building summary whose formulas count rows of the sheet named 'DD'. OfType drops any
        /// entity that is not a Room.
        /// </summary>
        void CreateDD(List<ComputableEntity> rooms)
        {
            var rls = rooms.OfType<Room>().ToList();
            OpenReport("DD");
            excelGenerator.GetSheet(4);
            // Overload resolution picks CreateDD(List<Room>) because rls is a List<Room>, so this
            // is not a recursive call. The same holds for the calls in CreateROL, CreateAmenity
            // and CreateVSC.
            CreateDD(rls);

            excelGenerator.GetSheet(7);
            // CreateDDSummary reads rls[0] before its loop, so this step needs at least one room
            // in the list.
            CreateDDSummary(rls);

            // Receives the sheet indexes filled above, 4 and 7. The workbook is then saved to
            // ReportPath before anything else opens a report.
            excelGenerator.DeleteUnusedSheets(new[] { 4, 7 });
            excelGenerator.SaveReport(ReportPath);

            // CreateSummary calls OpenReport on the same excelGenerator, which opens the template
            // again under a new report name, so the DD workbook has to be saved before this call.
            // The original entity list is passed, not the filtered rooms.
            if (calcTypeSummary == CalculationType.DD)
                CreateSummary(rooms);
        }

        /// <summary>
        /// Builds the ROL workbook on template sheet 3 from the Room entities of the list. It never
        /// builds the combined summary.
        /// </summary>
        void CreateROL(List<ComputableEntity> rooms)
        {
            var rols = rooms.OfType<Room>().ToList();
            OpenReport("ROL");
            excelGenerator.GetSheet(3);
            CreateROL(rols);

            excelGenerator.DeleteUnusedSheets(new[] { 3 });
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Builds the APSH workbook. The list holds windows or, when room sunlight is calculated,
        /// rooms. For rooms, each room's windows are loaded, the rooms are sorted by the configured
        /// attribute order and each room's windows are sorted, so the flat window list comes out
        /// grouped room by room. The test sheets rely on that grouping to place room values on the
        /// last window row of each room.
        /// </summary>
        void CreateAPSH(List<ComputableEntity> wins)
        {
            var windows = wins.OfType<Window>().ToList();
            // The list is treated as rooms only when CalcRoomSunlights is set and it held no
            // Window objects. A window list is used as given.
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
            {
                var rls = wins.OfType<Room>().ToList();
                roomBll.GetWindows(rls);
                roomBll.Sort(rls, ReportSettings.Instance.SortByAttributeOrderIndex);
                foreach (var room in rls)
                {
                    winBll.Sort(room.Windows, 0);
                    windows.AddRange(room.Windows);
                }
            }

            OpenReport("APSH");
            excelGenerator.GetSheet(5);
            // SelfTest picks the layout for sheet 5. The self test writes only proposed values and
            // puts dashes in the existing columns. The neighbour test writes both and compares
            // them.
            if (SelfTest)
                CreateAPSHSelfTest(windows);
            else
                CreateAPSHNeighbourTest(windows);

            // Sheet 9 gets one row per building, counting the windows and rooms that pass.
            excelGenerator.GetSheet(9);
            CreateAPSHSummary(windows);

            excelGenerator.DeleteUnusedSheets(new[] { 5, 9 });
            excelGenerator.SaveReport(ReportPath);
            // wins is the original list of rooms or windows. CreateSummary turns it into rooms
            // through GetAllRoomsFromEntities.
            if (calcTypeSummary == CalculationType.APSH)
                CreateSummary(wins);
        }

        /// <summary>
        /// Builds the AMENITY workbook on template sheet 6 from the Amenity entities of the list.
        /// </summary>
        void CreateAmenity(List<ComputableEntity> amnts)
        {
            var amenities = amnts.OfType<Amenity>().ToList();
            OpenReport("AMENITY");
            excelGenerator.GetSheet(6);
            CreateAmenity(amenities);

            excelGenerator.DeleteUnusedSheets(new[] { 6 });
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Builds the VSC workbook on template sheet 11, one row per window with a link to its
        /// image.
        /// </summary>
        void CreateVSC(List<ComputableEntity> wins)
        {
            var windows = wins.OfType<Window>().ToList();
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report their windows.
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(wins.OfType<Room>().ToList());
            OpenReport("VSC");
            excelGenerator.GetSheet(11);
            CreateVSC(windows);

            excelGenerator.DeleteUnusedSheets(new[] { 11});
            excelGenerator.SaveReport(ReportPath);
            if (calcTypeSummary == CalculationType.VSC)
                CreateSummary(wins);
        }

        /// <summary>
        /// Builds the ADF workbook from three sheets: the wide details sheet (2), the test sheet
        /// (1), whose cells read the details sheet by row number, and the VSC summary (8). When no
        /// rooms are found nothing is opened and no workbook is saved.
        /// </summary>
        void CreateADF(List<ComputableEntity> entities)
        {
            // GetAllRoomsFromEntities reads entities[0], so an empty list throws before the check
            // below is reached.
            var rooms = GetAllRoomsFromEntities(entities);
            if (rooms.HasNoElement())
                return;
            OpenReport("VSC-ADF");
            // The window width and heights the ADF columns write come from the minimum bounding box, which the export fetches only for its own types.
            if (calcTypes[(int)CalculationType.ADF])
                rooms.ForEach(r => winBll.GetMinBoundingBox(r.Windows));
            // Sheets 2 and 1 are filled from the same room list and skip the same windowless
            // rooms, which keeps their rows aligned. Each formula on the test sheet reads the row
            // one above its own on the sheet named 'Details'.
            excelGenerator.GetSheet(2);
            CreateADFDetail(rooms);

            excelGenerator.GetSheet(1);
            if (SelfTest)
                CreateADFSelfTest(rooms);
            else
                CreateADFNeighbourTest(rooms);

            // The per-building counts on sheet 8 are taken from each room's Windows list.
            excelGenerator.GetSheet(8);
            CreateVSCSummary(rooms);

            excelGenerator.DeleteUnusedSheets(new[] { 1, 2, 8 });
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Builds the combined summary workbook on template sheet 10. It returns without opening
        /// anything when no rooms are found. When DD is enabled, the rooms' windows are reloaded
        /// and sorted before the sheet is filled, so each window is listed under its room.
        /// </summary>
        void CreateSummary(List<ComputableEntity> entities)
        {   
            var rooms = GetAllRoomsFromEntities(entities);
            if (rooms.HasNoElement())
                return;
            if (calcTypes[(int)CalculationType.DD])
            {
                //this is used by the summary for the RoomWindows PSH and VSC
                roomBll.GetWindows(rooms);
                foreach (var room in rooms)
                    winBll.Sort(room.Windows, 0);
            }

            OpenReport("D & S Summary");
            excelGenerator.GetSheet(10);
            CreateSummary(rooms);

            excelGenerator.DeleteUnusedSheets(new[] { 10 });
            excelGenerator.SaveReport(ReportPath);
        }

        #endregion

        #region Report Contents Methods

        /// <summary>
        /// Writes the amenity table. Each new building adds three rows: a header row whose first
        /// cell is flagged Merged, then the same bottom row object twice. Each amenity adds two
        /// rows, values and formulas on the first and percentages on the second. Example: with
        /// startingRowNum 5, a building's header takes rows 5 to 7 and its first amenity rows 8 and
        /// 9, so that amenity's formulas use E8, F8 and D8 and count moves on to 10.
        /// </summary>
        void CreateAmenity(List<Amenity> amnts)
        {
            // row stays 0 and is only passed to GetLetterFor to name the first column for
            // CreateRows. startingRowNum is what GetStartingRowNumber returns for column A.
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A");//first row
            // lastCol is the number of cells per row: eight, columns A to H.
            int count = startingRowNum, lastCol = 8;
            var rowsM = new List<RowM>();
            var buildingTag = string.Empty;
            var floorTag = string.Empty;
            var areaTag = string.Empty;
            // results supplies PassTarget and RatioTarget, which are written into the pass/fail
            // formula as literal numbers.
            var results = CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.BRADENO_575);
            for (var r = 0; r < amnts.Count; r++)
            {
                // buildingTag still holds the previous building here. It is updated only further
                // down, so the format check below sees the same change.
                if (!buildingTag.Equals(amnts[r].BuildingName))
                {
                    var rowTop = new RowM(lastCol);
                    rowTop.Cells[0].Content = amnts[r].BuildingName;
                    rowTop.Cells[0].Format = new CellFormatM()
                    {
                        Borders = new[] { true, true, false, false },
                        Font = "Calibri",
                        FontSize = 12,
                        Bold = true,
                        HorizontalAlign = HorizontalStyles.Center
                    };
                    // The merge loop after CreateRows looks for this flag and treats this row and
                    // the next two as one header block.
                    rowTop.Cells[0].Merged = true;
                 
                    // Cells 1 to 6 get only a border format, and the last cell gets its own border
                    // set, so the three header rows share one outline.
                    for (int c = 1; c < lastCol-1; c++)
                    {
                        rowTop.Cells[c].Format = new CellFormatM()
                        {
                            Borders = new[] { false, true, false, false },
                            HorizontalAlign = HorizontalStyles.Center
                        };
                    }
                        
                    rowTop.Cells[lastCol - 1].Format = new CellFormatM()
                    {
                        Borders = new[] { false, true, true, false },
                        HorizontalAlign = HorizontalStyles.Center
                    };
                    rowsM.Add(rowTop);

                   var rowBottom = new RowM(lastCol);
                    rowBottom.Cells[0] = new CellM(amnts[r].BuildingName, new CellFormatM()
                    {
                        Borders = new[] { true, false, false, false },
                        HorizontalAlign = HorizontalStyles.Center
                    });
            
                    rowBottom.Cells[lastCol - 1] = new CellM(amnts[r].BuildingName, new CellFormatM()
                    {
                        Borders = new[] { false, false, true, false },
                        HorizontalAlign = HorizontalStyles.Center
                    });

                    // The bottom row repeats the building name in its first and last cells and is
                    // added twice as the same object, giving three header rows. The merge loop
                    // later merges A to H over all three, so only the first row's content shows.
                    rowsM.Add(rowBottom);
                    rowsM.Add(rowBottom);
                    count += 3;
                }
                // First row of the amenity pair: floor, name, area and the two lit-area results,
                // followed by the ratio and pass formulas.
                var row1M = new RowM(lastCol);
                var cellsM = row1M.Cells;//rowM.Cells refers to CellM in RowM which is created each time in the for loop
                cellsM[0].Format = new CellFormatM() { Borders = new[] { true, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                cellsM[1].Format = new CellFormatM() { Borders = new[] { false, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                cellsM[3].Format = new CellFormatM() { Borders = new[] { false, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                cellsM[5].Format = new CellFormatM() { Borders = new[] { false, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                cellsM[7].Format = new CellFormatM() { Borders = new[] { false, false, true, false } ,HorizontalAlign = HorizontalStyles.Center };

                // When the building, floor or amenity name differs from the previous row, the
                // first row of the pair gets formats with the second border flag set, marking the
                // start of a new group. Otherwise the formats set just above stay. floorTag and
                // areaTag are updated here and buildingTag just after.
                if (!buildingTag.Equals(amnts[r].BuildingName) || !floorTag.Equals(amnts[r].FloorName) || !areaTag.Equals(amnts[r].Name))
                {
                    //it is differed at each level, and bulding diff is differed at each level as well hence this row format stuffs separted,
                    for (int c = 0; c <= lastCol - 1; c++)
                        cellsM[c].Format = new CellFormatM() { Borders = new[] { false, true, false, false }, HorizontalAlign = HorizontalStyles.Center };

                    cellsM[0].Format = new CellFormatM() { Borders = new[] { true, true, true, false } ,HorizontalAlign = HorizontalStyles.Center }; ;
                    cellsM[1].Format = new CellFormatM() { Borders = new[] { false, true, true, false },HorizontalAlign = HorizontalStyles.Center};
                    cellsM[3].Format = new CellFormatM() { Borders = new[] { false, true, true, false } ,HorizontalAlign = HorizontalStyles.Center };
                    cellsM[5].Format = new CellFormatM() { Borders = new[] { false, true, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, true, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[7].Format = new CellFormatM() { Borders = new[] { false, true, true, false } ,HorizontalAlign = HorizontalStyles.Center };

                    floorTag = amnts[r].FloorName;
                    areaTag = amnts[r].Name;
                }
                if (!buildingTag.Equals(amnts[r].BuildingName))
                {
                    buildingTag = amnts[r].BuildingName;
                }

                cellsM[0].Content = amnts[r].FloorName;
                cellsM[1].Content = amnts[r].Name;
                cellsM[2].Content = "Area m2";
                // The area is rounded to two places by formatting and parsing back. Both steps use
                // the current culture, so they agree. Example: 12.3456 becomes 12.35.
                cellsM[3].Content = Convert.ToDouble(string.Format("{0:F2}", amnts[r].Face.Area));
                cellsM[3].Format.NumberFormatId = 2;
                // E and F take Result[0] and Result[1] of the AMENITY lit area. Both are rounded
                // the same way and passed through CreateCellValue with 0 and "N/R".
                cellsM[4].Content = CreateCellValue(Convert.ToDouble(string.Format("{0:F2}", amnts[r].LitAreas[CalculationType.AMENITY].Result[0])), 0, "N/R");
                cellsM[4].Format.NumberFormatId = 2;
                cellsM[5].Content = CreateCellValue(Convert.ToDouble(string.Format("{0:F2}", amnts[r].LitAreas[CalculationType.AMENITY].Result[1])), 0, "N/R");
                cellsM[5].Format.NumberFormatId = 2;
                // G is F divided by E, or 0 when E is 0. A negative value in either result writes
                // N/A instead of a formula.
                cellsM[6].Content = amnts[r].LitAreas[CalculationType.AMENITY].Result[0] < 0 || amnts[r].LitAreas[CalculationType.AMENITY].Result[1] < 0 ? "N/A" : string.Format("=IF((E{0}=0), 0, F{0}/E{0})", count);
                cellsM[6].Format.NumberFormatId = 2;
                // H is YES when F reaches PassTarget times the area in D, or RatioTarget times E.
                // Otherwise it is NO. Example: with D 100, E 60, F 49, PassTarget 0.5 and
                // RatioTarget 0.8, F is below 50 but reaches 48, so YES.
                cellsM[7].Content = amnts[r].LitAreas[CalculationType.AMENITY].Result[0] < 0 || amnts[r].LitAreas[CalculationType.AMENITY].Result[1] < 0 ? "N/A" : string.Format("=IF(OR(F{0}>=D{0}*{1},F{0}>={2}*E{0}),\"YES\",\"NO\")", count, results.Criterion.PassTarget, results.Criterion.RatioTarget);

                rowsM.Add(row1M);

                // Second row of the pair: E and F of the first row as a share of the area in D.
                // count still holds the first row's number. Example: D 100 and E 60 give 0.6 in E
                // of this row.
                var row2M = new RowM(lastCol);
                cellsM = row2M.Cells;

                cellsM[0].Format = new CellFormatM() { Borders = new[] { true, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[1].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[3].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[5].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[7].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };

                cellsM[2].Content = "Percentage";
                cellsM[0].Content = "";
                cellsM[4].Content = amnts[r].LitAreas[CalculationType.AMENITY].Result[0] < 0 ? "N/A" : string.Format("=SUM(E{0}/D{0})", count);
                cellsM[4].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
                cellsM[4].Format.NumberFormatId = 9;
                cellsM[5].Content = amnts[r].LitAreas[CalculationType.AMENITY].Result[1] < 0 ? "N/A" : string.Format("=SUM(F{0}/D{0})", count);
                cellsM[5].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");
                cellsM[5].Format.NumberFormatId = 9;

                rowsM.Add(row2M);
                // Two rows per amenity. The header rows were counted when they were added.
                count += 2;
            }
            // An empty amenity list writes nothing, not even the conditional format or the print
            // settings. Otherwise the last row is always a percentage row. The loop and
            // assignments below rebuild its cell formats to close the table outline, and E and F
            // get their font and number format again because their Format objects are replaced.
            if (rowsM.Count > 0)
            {
                //to complete the bottom border ....
                for (int i = 0; i <= lastCol - 1; i++)
                    rowsM[rowsM.Count - 1].Cells[i].Format.Borders = new[] { true, false, true, true };

                //to complete the right border
                rowsM[rowsM.Count - 1].Cells[2].Format = new CellFormatM() { Borders = new[] { true, false, false, true } ,HorizontalAlign = HorizontalStyles.Center };
                rowsM[rowsM.Count - 1].Cells[3].Format = new CellFormatM() { Borders = new[] { false, false, false, true } ,HorizontalAlign = HorizontalStyles.Center };
                rowsM[rowsM.Count - 1].Cells[4].Format = new CellFormatM() { Borders = new[] { true, false, false, true },Font="Calibri",FontSize=11,Bold=false,Italic=false,TextColor="FF00B050",HorizontalAlign = HorizontalStyles.Center};
                rowsM[rowsM.Count - 1].Cells[4].Format.NumberFormatId = 9;
                rowsM[rowsM.Count - 1].Cells[5].Format = new CellFormatM() { Borders = new[] { false, false, true, true }, Font = "Calibri", FontSize = 11, Bold = false, Italic = false, TextColor = "FFFF0000",HorizontalAlign = HorizontalStyles.Center };
                rowsM[rowsM.Count - 1].Cells[5].Format.NumberFormatId = 9;


                // Writes all rows in one call, from column GetLetterFor(0) at startingRowNum. The
                // row numbers built into the formulas above hold only because they were counted
                // from this same start row.
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                // Walks the rows in the order and at the row numbers they were written. A header
                // block (first cell Merged) is merged from A to H over three rows. Every other
                // position is taken as an amenity pair, and columns A, B, G and H are merged over
                // its two rows. Example: startingRowNum 5 gives A5:H7 for the header, then A8:A9,
                // B8:B9, G8:G9 and H8:H9 for the first amenity.
                string colA = "", colB = "";
                int rowNum = startingRowNum;
                for (int i = 0; i < rowsM.Count; i++)
                {
                    // Progress is raised once per header block or amenity pair, not once per row.
                    OnReportProgress(ReportArgs);
                    if (rowsM[i].Cells[0].Merged)
                    {
                        excelGenerator.Merge($"A{rowNum}", $"H{rowNum + 2}");
                        i += 2;
                        rowNum += 2;
                    }
                    else
                    {
                        colA = $"H{rowNum}";
                        colB = $"H{rowNum + 1}";
                        excelGenerator.Merge($"{colA}", $"{colB}");
                        colA = $"G{rowNum}";
                        colB = $"G{rowNum + 1}";
                        excelGenerator.Merge($"{colA}", $"{colB}");
                        colA = $"B{rowNum}";
                        colB = $"B{rowNum + 1}";
                        excelGenerator.Merge($"{colA}", $"{colB}");
                        colA = $"A{rowNum}";
                        colB = $"A{rowNum + 1}";
                        excelGenerator.Merge($"{colA}", $"{colB}");
                        i += 1;
                        rowNum += 1;
                    }
                    rowNum++;
                }

                // The rule covers H from the row after startingRowNum down to MaxRowsCount. Its
                // formula names the first row of that range, and Excel shifts the relative row for
                // each cell, so every row is tested against its own H. Header and percentage rows
                // hold no YES or NO.
                string colSearch = $"H{startingRowNum + 1}:H{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false, 0, "General");
                string formula = $"$H{startingRowNum + 1}=\"NO\"";//type express for cell
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // count is one past the last written row, so the print area ends at count - 1.
                excelGenerator.SetPagePrintArea("$A$1", $"$H${count - 1}");
                // Rows 1 to startingRowNum - 1 repeat at the top of each printed page.
                excelGenerator.SetPagePrintTitles(1, startingRowNum - 1);
            }

        }

        /// <summary>
        /// Writes the wide details sheet, one row per window from column A to BN, starting at row
        /// 3. Each new building adds three rows under one merged cell. Each window adds a row, and
        /// the last window row of a room also holds the room totals. Rooms of the same building are
        /// split by a blank row. The ADF test sheets read this sheet by row number and use the same
        /// layout, so a change to the rows added here needs the same change there.
        /// </summary>
        void CreateADFDetail(List<Room> rooms)
        {
            // index counts the window rows of the current room, so the room totals can sum from
            // count - index to count - 1. It returns to 0 after each room.
            int row = 0, startingRowNum = 3, count = startingRowNum, lastCol = GetIndexFor("BN") + 1, index = 0;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            // eADFMethod is the project-wide setting. window.ADFCalcMethod(eADFMethod) gives the
            // method for one window, which decides whether the formula columns or the values from
            // the result object are used.
            var eADFMethod = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
            var results = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BRADENO_575);
            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                // A room without windows adds no rows at all, as on the test sheets, so the sheets
                // stay aligned.
                if (room.Windows.HasNoElement())
                    continue;
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);

                    // The same header row is added three times and merged across A to BM. Example:
                    // with count 3 the header uses rows 3 to 5, the merge is A3:BM5 and the first
                    // window lands on row 6.
                    rowsM.Add(rowM); rowsM.Add(rowM); rowsM.Add(rowM);
                    count += 3;
                    excelGenerator.Merge($"A{count - 3}", $"BM{count - 1}");
                    buildingTag = room.BuildingName;
                }
                for (int r = 0; r < room.Windows.Count; r++)
                {
                    var window = room.Windows[r];

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;

                    cellsM[0].Content = string.Format("{0}/{1}", room.Name, room.FloorName);
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    cellsM[1].Content = string.Format("{0}/{1}", window.Name, window.FloorName);
                    cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[1].Format.SetFonts("Calibri", 11, true);

                    // C and D take SkyComponents[0] and [1], and E subtracts D from C. The test
                    // sheets read C and D from here.
                    if (calcTypes[(int)CalculationType.VSC])
                    {
                        cellsM[2].Content = window.SkyComponents[0];
                        cellsM[2].Format.NumberFormatId = 0;
                        cellsM[3].Content = window.SkyComponents[1];
                        cellsM[3].Format.NumberFormatId = 0;
                        cellsM[4].Content = string.Format("=C{0}-D{0}", count, count);
                        cellsM[4].Format.NumberFormatId = 0;
                    }

                    cellsM[11].Content = room.RoomType;
                    cellsM[12].Content = room.Description;

                    if (calcTypes[(int)CalculationType.ADF])
                    {
                        // r3Objects holds the per-window ADF results. Its angles and glazed areas
                        // are used below, and for BS8206_2008 also its final values.
                        var r3Objects = results.GetResults(window) as ADFResultDetails;
                        #region RoomADF     
                        // F and H, the window totals, combine the part below (BH, BI) and the part
                        // above (BF, BG) according to BelowArea. With nothing below they use only
                        // BF and BG. When the whole area is below they use only BH and BI.
                        // Otherwise they add both.
                        if (window.BelowArea > 0)
                        {
                            if (Entity.IsEqual(window.Area, window.BelowArea))
                            {
                                cellsM[5].Content = string.Format("=BH{0}", count);
                                cellsM[7].Content = string.Format("=BI{0}", count);
                            }
                            else
                            {
                                cellsM[5].Content = string.Format("=BH{0}+BF{0}", count);
                                cellsM[7].Content = string.Format("=BI{0}+BG{0}", count);
                            }
                        }
                        else
                        {
                            cellsM[5].Content = string.Format("=BF{0}", count);
                            cellsM[7].Content = string.Format("=BG{0}", count);
                        }

                        cellsM[5].Format.NumberFormatId = 0;
                        cellsM[7].Format.NumberFormatId = 0;

                        // J is the window's drop from F to H, and K on the room's last window row
                        // sums it for the room.
                        cellsM[9].Content = string.Format("=F{0}-H{0}", count, count);
                        cellsM[9].Format.NumberFormatId = 0;

                        //CSC SC -------------------------------------------------------
                        cellsM[13].Content = window.SkyComponents[6];
                        cellsM[13].Format.NumberFormatId = 0;
                        cellsM[14].Content = window.SkyComponents[7];
                        cellsM[14].Format.NumberFormatId = 0;

                        //CSC AOI -------------------------------------------------------
                        cellsM[15].Content = r3Objects.ClearSkyAngleExisting;
                        cellsM[16].Content = r3Objects.ClearSkyAngleProposed;
                        cellsM[15].Format.NumberFormatId = 0;
                        cellsM[16].Format.NumberFormatId = 0;

                        //CSC COND -----------------------------------------------------   
                        cellsM[17].Content = "EXISTING$P";
                        cellsM[18].Content = "PROPOSED$P";

                        // Columns T to Y describe the window and room: width, height, face area,
                        // the room's ROL working plane height, then the window area below and
                        // above. The above area is |Area - BelowArea|, or the whole Area when
                        // nothing is below. Example: Area 3.0 and BelowArea 0.5 write 0.5 and 2.5.
                        cellsM[19].Content = window.Width;
                        cellsM[19].Format.NumberFormatId = 0;

                        cellsM[20].Content = window.Height;
                        cellsM[20].Format.NumberFormatId = 0;

                        cellsM[21].Content = window.Face.Area;
                        cellsM[21].Format.NumberFormatId = 0;

                        cellsM[22].Content = room.WorkingPlaneHeights[CalculationType.ROL];
                        cellsM[22].Format.NumberFormatId = 0;

                        cellsM[23].Content = window.BelowArea > 0 ? window.BelowArea : 0;
                        cellsM[23].Format.NumberFormatId = 0;

                        cellsM[24].Content = window.BelowArea > 0 ? Math.Abs(window.Area - window.BelowArea) : window.Area;//Above ground floor area          
                        cellsM[24].Format.NumberFormatId = 0;

                        cellsM[25].Content = "N/A";//Window Elevation (with respect to a local datum):

                        cellsM[26].Content = window.GlazingTransmitance;//'Glazing assumed properties                 
                        cellsM[26].Format.NumberFormatId = 0;

                        cellsM[27].Content = "Assumed value";//Glass Type

                        cellsM[28].Content = window.MaintenanceFactor;//Maintenance factor
                        cellsM[28].Format.NumberFormatId = 0;

                        cellsM[29].Content = "Urban Residential/Commercial";//Location of surroundings             
                        cellsM[30].Content = window.GlazeMulitplier;//Glazing bar multiplier
                        cellsM[30].Format.NumberFormatId = 0;

                        cellsM[31].Content = "Typical Value";//Window Permeability                 
                        // AG is AA times AC, the glazing transmittance times the maintenance
                        // factor. Every ADF formula below multiplies by it.
                        cellsM[32].Content = string.Format("=AA{0}*AC{0}", count);//Effective glass area        
                        cellsM[32].Format.NumberFormatId = 0;

                        cellsM[34].Content = window.British2DAngle;//'Angle of type curve to use
                        cellsM[34].Format.NumberFormatId = 0;

                        cellsM[35].Content = 0;//'Is the local ground level sloping or terraced?              
                        cellsM[35].Format.NumberFormatId = 0;

                        // AK and AL both hold the room's face area. AO is the perimeter in AM
                        // times the ceiling height in AN, and AP is the total from
                        // CalculateTotalSurfArea, which the ADF formulas divide by.
                        cellsM[36].Content = room.Face.Area;//'Above ground floor area
                        cellsM[36].Format.NumberFormatId = 0;

                        cellsM[37].Content = room.Face.Area;//Area of all inward facing room surfaces
                        cellsM[37].Format.NumberFormatId = 0;

                        cellsM[38].Content = room.Face.Primeter;
                        cellsM[38].Format.NumberFormatId = 0;

                        cellsM[39].Content = room.CeilingHeight;//'Height of ceiling
                        cellsM[39].Format.NumberFormatId = 0;

                        cellsM[40].Content = room.Face.Primeter * room.CeilingHeight;
                        cellsM[40].Format.NumberFormatId = 0;

                        cellsM[41].Content = room.CalculateTotalSurfArea();//'Total area of all wall, window, ceiling and floor surfaces               
                        cellsM[41].Format.NumberFormatId = 0;
                        // Separate wall, floor and ceiling reflectances are shown only for
                        // area-weighted reflectance or for the BS8206_2008 method. Otherwise the
                        // dashes show that only the average in column AW applies.
                        if (room.AreaWeightedAvgReflectance || window.ADFCalcMethod(eADFMethod) == ADFCalculationMethod.BS8206_2008)
                        {
                            cellsM[42].Content = room.WallReflectance;
                            cellsM[42].Format.NumberFormatId = 2;
                            cellsM[44].Content = room.FloorReflectance;
                            cellsM[44].Format.NumberFormatId = 2;
                            cellsM[46].Content = room.CeilingReflectance;
                            cellsM[46].Format.NumberFormatId = 2;
                            cellsM[49].Content = "Area Weighted Mean";
                        }
                        else
                        {
                            cellsM[42].Content = "-";
                            cellsM[44].Content = "-";
                            cellsM[46].Content = "-";
                            cellsM[49].Content = "-";
                        }
                        cellsM[43].Content = "-";
                        cellsM[45].Content = "-";
                        cellsM[47].Content = "-";
                        // The average the ADF is calculated with (area weighted where AX says so); the formulas in BF to BI divide by it.
                        cellsM[48].Content = r3Objects.AverageSurfaceReflectance;
                        cellsM[48].Format.NumberFormatId = 0;

                        cellsM[50].Content = 0.0;//'Is the window obstructed or the top of the window above a shallow angle of 5 deg? --External windows Only                
                        cellsM[50].Format.NumberFormatId = 0;

                        cellsM[51].Content = 0.0;// '=0 --External windows Only                
                        cellsM[51].Format.NumberFormatId = 0;

                        cellsM[52].Content = Math.Abs(window.Height);//'Height of glazed opening
                        cellsM[52].Format.NumberFormatId = 0;

                        // BB to BE are fixed method and flow texts. The flow text starts from
                        // BelowArea and is replaced when the window's area equals BelowArea.
                        // Example: BelowArea 0 on a window of area 2 writes "Double - zero area
                        // below", while area 2 with BelowArea 2 writes "Double - zero area above".
                        cellsM[53].Content = "TALDETEC2011";//ADF Calculation method
                        cellsM[54].Content = window.BelowArea > 0 ? "Double" : "Double - zero area below";//Flow from outside
                        cellsM[54].Content = Entity.IsEqual(window.Area, window.BelowArea) ? "Double - zero area above" : cellsM[54].Content;
                        cellsM[55].Content = "TALDETEC2011";
                        cellsM[56].Content = window.BelowArea > 0 ? "Double" : "Double - zero area below";
                        cellsM[56].Content = Entity.IsEqual(window.Area, window.BelowArea) ? "Double - zero area above" : cellsM[56].Content;
                        // A negative SkyComponents[6] leaves BF empty, so F reads a blank for the
                        // part above. Otherwise BS8206_2008 takes its values from r3Objects, and
                        // other methods get a formula.
                        if (window.SkyComponents[6] < 0)
                            cellsM[57].Content = "";
                        else if (window.ADFCalcMethod(eADFMethod) == ADFCalculationMethod.BS8206_2008)
                        {
                            // For BS8206_2008 the sky component and ADF come from the result object
                            // and replace the values written above, and the angle column becomes
                            // N/A. The summary sheet reads these cells.
                            cellsM[13].Content = r3Objects.SCExisting; //Used by the summary sheet
                            cellsM[15].Content = "N/A";
                            cellsM[57].Content = r3Objects.Existing; //Used by the summary sheet
                        }
                        else
                            cellsM[57].Content = string.Format("=(({1:F2}*AG{0}*{2:F2})/(AP{0}*(1-(AW{0}*AW{0}))))", count, r3Objects.GlazedArea, r3Objects.ClearSkyAngleExisting);

                        cellsM[57].Format.NumberFormatId = 0;

                        // A negative SkyComponents[7] leaves BG empty, in the same way as BF.
                        if (window.SkyComponents[7] < 0)
                        {
                            cellsM[58].Content = "";
                        }
                        else if (window.ADFCalcMethod(eADFMethod) == ADFCalculationMethod.BS8206_2008)
                        {
                            cellsM[14].Content = r3Objects.SCProposed; //Used by the summary sheet
                            cellsM[16].Content = "N/A";
                            cellsM[58].Content = r3Objects.Proposed;//Used by the summary sheet
                        }
                        else
                        {
                            // (GlazedArea × AG × angle) / (AP × (1 − AW²)), with GlazedArea and
                            // the angle written as two-decimal numbers. Example: glazed area 2.00,
                            // AG 0.63, angle 60, AP 50 and AW 0.5 give 2 × 0.63 × 60 / (50 × 0.75)
                            // = 2.016.
                            cellsM[58].Content = string.Format("=(({1:F2}*AG{0}*{2:F2})/(AP{0}*(1-(AW{0}*AW{0}))))", count, r3Objects.GlazedArea, r3Objects.ClearSkyAngleProposed);
                        }

                        // The below part. BS8206_2008 copies the ADF and sky components from
                        // r3Objects and marks the angle columns BL and BM N/A when something is
                        // below. With nothing below it writes blanks and zeros.
                        if (window.ADFCalcMethod(eADFMethod) == ADFCalculationMethod.BS8206_2008)
                        {
                            if (window.BelowArea > 0)
                            {
                                cellsM[59].Content = r3Objects.ADFExistingBelow;
                                cellsM[60].Content = r3Objects.ADFProposedBelow;
                                cellsM[61].Content = r3Objects.SCExistingBelow;
                                cellsM[62].Content = r3Objects.SCProposedBelow;
                                cellsM[63].Content = "N/A";
                                cellsM[64].Content = "N/A";
                            }
                            else
                            {
                                cellsM[59].Content = "";
                                cellsM[60].Content = "";
                                cellsM[61].Content = 0;
                                cellsM[62].Content = 0;
                                cellsM[63].Content = 0;
                                cellsM[64].Content = 0;
                            }
                        }
                        else
                        {
                            // Other methods use the BF formula with the below angle in BL or BM
                            // and GlazedAreaBelow, scaled by the room's BelowWPFactor. When
                            // BelowArea is 0 the angles written into BL and BM are 0, so BH and BI
                            // evaluate to 0. A negative SkyComponents[4] or [5] leaves the cell
                            // empty.
                            cellsM[59].Content = window.SkyComponents[4] < 0 ? "" : string.Format("={2}*((BL{0}*AG{0}*{1:F2})/(AP{0}*(1-(AW{0}*AW{0}))))", count, r3Objects.GlazedAreaBelow, room.BelowWPFactor);
                            cellsM[60].Content = window.SkyComponents[5] < 0 ? "" : string.Format("={2}*((BM{0}*AG{0}*{1:F2})/(AP{0}*(1-(AW{0}*AW{0}))))", count, r3Objects.GlazedAreaBelow, room.BelowWPFactor);
                            cellsM[61].Content = window.BelowArea > 0 ? window.SkyComponents[4] : 0;
                            cellsM[62].Content = window.BelowArea > 0 ? window.SkyComponents[5] : 0;
                            cellsM[63].Content = window.BelowArea > 0 ? r3Objects.ClearSkyAngleExistingBelow : 0;
                            cellsM[64].Content = window.BelowArea > 0 ? r3Objects.ClearSkyAngleProposedBelow : 0;
                        }
                        cellsM[58].Format.NumberFormatId = 0;
                        cellsM[59].Format.NumberFormatId = 0;
                        cellsM[60].Format.NumberFormatId = 0;
                        cellsM[61].Format.NumberFormatId = 0;
                        cellsM[62].Format.NumberFormatId = 0;
                        cellsM[63].Format.NumberFormatId = 0;
                        cellsM[64].Format.NumberFormatId = 0;
                        #endregion

                        // BN names the method used for this window.
                        cellsM[65].Content = window.ADFCalcMethod(eADFMethod).ToString();
                    }
                    index++;
                    rowsM.Add(rowM);
                    count++;

                    if (r == room.Windows.Count - 1)
                    {//ROOM
                        if (calcTypes[(int)CalculationType.ADF])
                        {
                            cellsM[6].Content = string.Format("=SUM(F{0}:F{1})", count - index, count - 1);
                            cellsM[6].Format.NumberFormatId = 0;
                            cellsM[8].Content = string.Format("=SUM(H{0}:H{1})", count - index, count - 1);
                            cellsM[8].Format.NumberFormatId = 0;
                            cellsM[10].Content = string.Format("=SUM(J{0}:J{1})", count - index, count - 1);
                            cellsM[10].Format.NumberFormatId = 0;
                        }
                        // A blank row follows the room when the next room is in the same building,
                        // even if that next room has no windows and is skipped. The test sheets
                        // apply the same test, which keeps the layouts matched.
                        if (i < rooms.Count - 1 && room.BuildingName.Equals(rooms[i + 1].BuildingName))
                        {
                            rowM = new RowM(lastCol);
                            cellsM = rowM.Cells;
                            rowsM.Add(rowM);
                            count += 1;
                        }
                        index = 0;
                    }
                }
            }
            if (rowsM.Count > 0)
            {
                // Rows always start at row 3 here. The test sheets read row count - 1, so their
                // own rows must start one row lower for the references to line up.
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");
                excelGenerator.SetPagePrintArea("$A$1", $"$BM${count - 1}");
            }
        }

        /// <summary>
        /// Writes the ADF neighbour test sheet: a VSC block in A to H and an ADF block in J to U,
        /// one row per window. Most cells are formulas that read the 'Details' sheet one row above
        /// the current row. Rooms without windows get no rows and are reported in an error message
        /// at the end, but the sheet is still written. Building headers and separators follow
        /// CreateADFDetail.
        /// </summary>
        void CreateADFNeighbourTest(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("V");
            // index stays 1, so each row reads row count - 1 on 'Details', which holds the same
            // window when this sheet starts one row lower.
            int index = 1;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var stBldr = new StringBuilder();
            // The VSC criterion supplies the targets for the VSC block's test. The ADF block
            // compares against each room's RequiredADF.
            var results = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BRADENO_575);
            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (room.Windows.HasNoElement())
                {
                    stBldr.AppendLine($"ADF- {room.UniqueId} has no window attached.");
                    continue;
                }
                // Three header rows per building, the middle one holding the name in A and again
                // in J over the ADF block. The same border format on E, G, P, R and T is set on
                // every row of this sheet, headers included.
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    cellsM[9].Content = room.BuildingName;
                    cellsM[9].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[9].Format.SetFonts("Calibri", 11, true);
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);
                    count += 3;
                    buildingTag = room.BuildingName;
                }

                for (int r = 0; r < room.Windows.Count; r++)
                {
                    var window = room.Windows[r];

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    // VSC block, written only when VSC ran. D and E round the existing and
                    // proposed values from 'Details' C and D to one place. F is their difference,
                    // or N/A when either is negative, and G is the loss as a percentage of D.
                    if (calcTypes[(int)CalculationType.VSC])
                    {
                        cellsM[0].Content = string.Format("='Details'!A{0}", count - index);
                        cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[0].Format.SetFonts("Calibri", 11, true);
                        cellsM[1].Content = string.Format("='Details'!B{0}", count - index);
                        cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[1].Format.SetFonts("Calibri", 11, true);
                        cellsM[2].Content = string.Format("='Details'!L{0}", count - index);
                        cellsM[3].Content = string.Format("=ROUND('Details'!C{0},1)", (count - index));
                        cellsM[3].Format.NumberFormatId = 164;
                        cellsM[4].Content = string.Format("=ROUND('Details'!D{0},1)", (count - index));
                        cellsM[5].Content = window.SkyComponents[0] < 0 || window.SkyComponents[1] < 0 ? "N/A" : string.Format("=ROUND(D{0}-E{0},1)", count);
                        cellsM[5].Format.NumberFormatId = 164;
                        cellsM[6].Content = string.Format("=IF(TRIM(F{0})<>\"N/A\",IF(D{0}<>\"\",IF(D{0}<>0,ROUND(F{0}/D{0}*100,1),0),\"\"),\"N/A\")", count);
                        // H fails a window only when its proposed value is below PassTarget and
                        // its loss is above (1 - RatioTarget) × 100. Example: with PassTarget 27
                        // and RatioTarget 0.8, D 30 and E 23 give a 23.3 loss. 23 is below 27 and
                        // 23.3 is above 20, so the window fails.
                        cellsM[7].Content = string.Format("=IF(TRIM(F{0})<>\"N/A\",IF(AND(A{0}<>\"\",B{0}<>\"\"),IF(AND(E{0}<{1},G{0}>{2}),\"FAIL\",\"PASS\"),\"\"),\"N/A\")", count, results.Criterion.PassTarget, (1-results.Criterion.RatioTarget)*100);
                    }
                    // E and G get their border format on every window row, whether or not the VSC
                    // block was filled.
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                    cellsM[4].Format.NumberFormatId = 164;
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },  HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format.NumberFormatId = 164;
                    // ADF block. N is the window area times its glazing bar multiplier, and O and
                    // Q are the window's existing and proposed values from 'Details' F and H.
                    if (calcTypes[(int)CalculationType.ADF])
                    {
                        cellsM[9].Content = string.Format("='Details'!A{0}", count - index);
                        cellsM[9].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[9].Format.SetFonts("Calibri", 11, true);
                        cellsM[10].Content = string.Format("='Details'!B{0}", count - index);
                        cellsM[10].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[10].Format.SetFonts("Calibri", 11, true);
                        cellsM[11].Content = string.Format("='Details'!L{0}", count - index);
                        cellsM[12].Content = string.Format("='Details'!M{0}", count - index);
                        cellsM[13].Content = window.Area * window.GlazeMulitplier;
                        cellsM[13].Format.NumberFormatId = 164;
                        cellsM[14].Content = string.Format("=ROUND('Details'!F{0},1)", (count - index));
                        cellsM[14].Format.NumberFormatId = 164;
                        cellsM[16].Content = string.Format("=ROUND('Details'!H{0},1)", count - index);
                        cellsM[16].Format.NumberFormatId = 164;
                        // Room figures go on the room's last window row, where 'Details' holds the
                        // room sums in G and I. P and R round them, S is the drop and T is the
                        // drop as a percentage of P, or "-" when P is 0.
                        if (r == room.Windows.Count - 1)
                        {
                            cellsM[15].Content = string.Format("=ROUND('Details'!G{0},1)", count - index);
                            cellsM[17].Content = string.Format("=ROUND('Details'!I{0},1)", count - index);
                            cellsM[18].Content = string.Format("=P{0}-R{0}", count);
                            cellsM[19].Content = $"=IF(TRIM(S{count})<>\"N/A\",IF(ISNUMBER(S{count}),IF(P{count}<>0,100*S{count}/P{count},\"-\"),\"\"),\"N/A\")";
                            // U is N/A when F on this row is N/A. With a positive drop, it fails
                            // when R is below both P and RequiredADF, compared at two decimals. A
                            // zero or negative drop passes. Example: P 2.4, R 1.8 and RequiredADF
                            // 2 give S 0.6 and a fail; with R 2.1 it passes.
                            cellsM[20].Content = $"=IF(TRIM(F{count})<>\"N/A\",IF(T{count}<>\"\",IF(S{count}>0,IF(AND(ROUND(R{count},2)<ROUND(P{count},2),ROUND(R{count},2)<{room.RequiredADF}),\"FAIL\",\"PASS\"),\"PASS\"),\"\"),\"N/A\")";
                        }
                    }
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};

                    cellsM[15].Format.NumberFormatId = 164;
                    cellsM[17].Format.NumberFormatId = 164;
                    cellsM[18].Format.NumberFormatId = 164;
                    cellsM[19].Format.NumberFormatId = 164;
                    rowsM.Add(rowM);
                    count++;
                    // Separator row after the last window of a room when the next room shares its
                    // building, matching the blank row CreateADFDetail adds.
                    if (r == room.Windows.Count - 1 && (i < rooms.Count - 1 && room.BuildingName.Equals(rooms[i + 1].BuildingName)))
                    {
                        rowM = new RowM(lastCol);
                        cellsM = rowM.Cells;
                        cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                        cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                        cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                        cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        rowsM.Add(rowM);
                        count += 1;
                    }
                }                
            }

            // Rooms missing windows are reported in one message after all rows are built, and the
            // sheet is still written.
            if (stBldr.Length > 0)
                OnReportError(new ReportArgs(stBldr.ToString()));

            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                // Both rules start one row below startingRowNum with a relative formula for the
                // first row, so each cell in H and U is tested against its own value.
                string colSearch = $"H{startingRowNum + 1}:H{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                string formula = $"$H{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                colSearch = $"U{startingRowNum + 1}:U{MaxRowsCount}";              
                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = $"$U{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$U${count - 1}");
            }
        }

        /// <summary>
        /// Self-test version of the ADF test sheet, with the same row layout and the same
        /// references into 'Details'. The existing-side columns hold dashes. The VSC test looks
        /// only at the proposed value, and the ADF test only at the room's proposed value against
        /// RequiredADF.
        /// </summary>
        void CreateADFSelfTest(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("W");
            int index = 1;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var results = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BRADENO_575);
            var stBldr = new StringBuilder();

            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (room.Windows.HasNoElement())
                {
                    stBldr.AppendLine($"ADF- {room.UniqueId} no window attached.");
                    continue;
                }
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    cellsM[9].Content = room.BuildingName;
                    cellsM[9].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[9].Format.SetFonts("Calibri", 11, true);
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM);
                    count += 3;
                    buildingTag = room.BuildingName;
                }

                for (int r = 0; r < room.Windows.Count; r++)
                {
                    var window = room.Windows[r];

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    if (calcTypes[(int)CalculationType.VSC])
                    {
                        cellsM[0].Content = string.Format("='Details'!A{0}", count - index);
                        cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[0].Format.SetFonts("Calibri", 11, true);
                        cellsM[1].Content = string.Format("='Details'!B{0}", count - index);
                        cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[1].Format.SetFonts("Calibri", 11, true);
                        cellsM[2].Content = string.Format("='Details'!L{0}", count - index);
                        cellsM[3].Content = "-";
                        cellsM[4].Content = string.Format("=ROUND('Details'!D{0},1)", (count - index));
                        cellsM[5].Content = "-";
                        cellsM[6].Content = "-";
                        // Fails when the proposed value in E is below PassTarget, and reads N/A
                        // when the proposed sky component is negative. It is blank when A or B is
                        // empty. Example: with PassTarget 27, a proposed 25.4 fails.
                        cellsM[7].Content = window.SkyComponents[1] < 0 ? "N/A" : string.Format("=IF(AND(A{0}<>\"\",B{0}<>\"\"),IF(E{0}<{1},\"FAIL\",\"PASS\"),\"\")", count, results.Criterion.PassTarget);
                    }
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                    cellsM[4].Format.NumberFormatId = 164;
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center};
                    if (calcTypes[(int)CalculationType.ADF])
                    {
                        cellsM[9].Content = string.Format("='Details'!A{0}", (count - index));
                        cellsM[9].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[9].Format.SetFonts("Calibri", 11, true);
                        cellsM[10].Content = string.Format("='Details'!B{0}", (count - index));
                        cellsM[10].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[10].Format.SetFonts("Calibri", 11, true);
                        cellsM[11].Content = string.Format("='Details'!L{0}", (count - index));
                        cellsM[12].Content = string.Format("='Details'!M{0}", (count - index));
                        cellsM[13].Content = window.Area * window.GlazeMulitplier;
                        cellsM[13].Format.NumberFormatId = 164;
                        cellsM[14].Content = "-";
                        cellsM[15].Content = "-";
                        cellsM[16].Content = string.Format("=ROUND('Details'!H{0},1)", (count - index));
                        cellsM[16].Format.NumberFormatId = 164;
                        
                        cellsM[18].Content = "-";
                        cellsM[19].Content = "-";
                        // On the room's last window row, R reads the room's proposed sum from
                        // 'Details' I. U fails when R is below RequiredADF at two decimals.
                        // Example: R 1.95 with RequiredADF 2 fails.
                        if (r == room.Windows.Count - 1)
                        {
                            cellsM[17].Content = string.Format("=ROUND('Details'!I{0},1)", (count - index));
                            cellsM[20].Content = string.Format("=IF(ROUND(R{0},2)<{1},\"FAIL\",\"PASS\")", count, room.RequiredADF);
                        }
                    }
                    cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };

                    cellsM[17].Format.NumberFormatId = 164;
                    cellsM[20].Format.NumberFormatId = 164;
                    rowsM.Add(rowM);
                    count++;
                    if (r == room.Windows.Count - 1 && (i < rooms.Count - 1 && room.BuildingName.Equals(rooms[i + 1].BuildingName)))
                    {
                        rowM = new RowM(lastCol);
                        cellsM = rowM.Cells;
                        cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[15].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[17].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[19].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                        rowsM.Add(rowM);
                        count += 1;
                    }
                }
            }

            if (stBldr.Length > 0)
                OnReportError(new ReportArgs(stBldr.ToString()));

            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                string colSearch = $"H{startingRowNum + 1}:H{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                string formula = $"$H{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                colSearch = $"U{startingRowNum + 1}:U{MaxRowsCount}";
                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = $"$U{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$U${count - 1}");
            }
        }


        /// <summary>
        /// Writes the APSH neighbour test sheet from a window list grouped by room. Each window
        /// gets a row with existing and proposed winter and annual values, their losses and a
        /// pass/fail in N. The last window row of each room also gets room values and a room
        /// pass/fail in O to U. Windows tagged "ignore" are left out.
        /// </summary>
        void CreateAPSHNeighbourTest(List<Window> wins)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("U")+1;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var roomNumber = string.Empty;

            var results = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BRADENO_575);
            var resultsWinter = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BRADENO_575);
            // apshCriterion supplies DifferenceTarget for the two fail formulas.
            var apshCriterion = results.Criterion as APSHBRECriterion;

            // Holds the configured ImageFormat, which GetImageFilePath uses to locate each
            // window's image.
            var calcType = Settings.Instance.ConfigSection.Calculation.ImageFormat;

            // With IgnoreNorthFace set, TagNorthFacingWindowsinRooms runs on the list before the
            // loop. The loop then skips every window whose Tag reads "ignore".
            if (ProjectDetails.Instance.IgnoreNorthFace)
                TagNorthFacingWindowsinRooms(wins);

            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                var room = win.Room;
                if (win.Tag != null && win.Tag.ToString() == "ignore")
                    continue;
                // A blank row comes before each window whose building or room differs from the one
                // before. A window with no room leaves roomNumber unchanged, so it starts a block
                // only on a building change.
                if (((!buildingTag.Equals(win.BuildingName) || room != null && !roomNumber.Equals(room.UniqueId))))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    roomNumber = room != null ? room.UniqueId : roomNumber;
                }
                // A new building adds two more rows, the name and a blank. Together with the blank
                // above, each building's first window follows three added rows.
                if (!buildingTag.Equals(win.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
                    cellsM[0].Content = win.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    rowsM.Add(rowM); count++;
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    buildingTag = win.BuildingName;
                }
                rowM = new RowM(lastCol);
                cellsM = rowM.Cells;
                cellsM[0].Content = room == null ? "NoRoomAttached" : string.Format("{0}/{1}", room.Name, room.FloorName);
                cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[0].Format.SetFonts("Calibri", 11, true);

                // Only the first path returned is linked, with window name and floor as the link
                // text.
                var link = winBll.GetImageFilePath(win, CalculationType.APSH, BriroliaImageFolder, calcType)[0];

                cellsM[1].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}/{2}\")", link, win.Name, win.FloorName);
                cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[2].Content = room == null ? "NoRoomAttached" : room.RoomType;
                cellsM[3].Content = room == null ? "NoRoomAttached" : room.Description;

                // E holds the window angle, with an R after it for rooflights, which makes the
                // cell text.
                cellsM[4].Content = win.IsRoofLight ? cellsM[4].Content = string.Format("{0}R", win.British2DAngle) : win.British2DAngle;
                cellsM[4].Format.NumberFormatId = 1;

                cellsM[5].Content = win.SunlightSummerExisting < 0 || win.SunlightWinterExisting < 0 ? cellsM[5].Content = "" : (int)win.SunlightWinterExisting;
                cellsM[5].Format.NumberFormatId = 1;
                cellsM[6].Content = win.SunlightSummerExisting < 0 || win.SunlightWinterExisting < 0 ? cellsM[6].Content = "" : (int)win.SunlightAnnualExisting;
                cellsM[6].Format.NumberFormatId = 1;
                cellsM[7].Content = win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0 ? cellsM[7].Content = "" : (int)win.SunlightWinterProposed;
                cellsM[7].Format.NumberFormatId = 1;
                cellsM[8].Content = win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0 ? cellsM[8].Content = "" : (int)win.SunlightAnnualProposed;
                cellsM[8].Format.NumberFormatId = 1;
                // J and K are the winter and annual drops, and L and M the same drops as a
                // percentage of the existing value. Each is 0 when the existing value is 0 and
                // blank when it is blank.
                cellsM[9].Content = string.Format("=IF(TRIM(F{0})<>\"\",IF(F{0}<>0,F{0}-H{0},0),\"\")", count);
                cellsM[9].Format.NumberFormatId = 1;
                cellsM[10].Content = string.Format("=IF(TRIM(G{0})<>\"\",IF(G{0}<>0,G{0}-I{0},0),\"\")", count);
                cellsM[10].Format.NumberFormatId = 1;
                cellsM[11].Content = string.Format("=IF(TRIM(F{0})<>\"\",IF(F{0}<>0,100*(F{0}-H{0})/F{0},0),\"\")", count);
                cellsM[12].Content = string.Format("=IF(TRIM(G{0})<>\"\",IF(G{0}<>0,100*(G{0}-I{0})/G{0},0),\"\")", count);

                cellsM[13].Content = $"=IF(TRIM($F{count})<>\"\",IF(AND(OR(AND($H{count}<{resultsWinter.Criterion.PassTarget},$H{count}<{results.Criterion.RatioTarget}*$F{count}),AND($I{count}<{results.Criterion.PassTarget},$I{count}<{results.Criterion.RatioTarget}*$G{count})),$G{count}-$I{count}>{apshCriterion.DifferenceTarget}),\"FAIL\",\"PASS\"),\"\")";
                cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };

                rowsM.Add(rowM); count++;
                if (rowsM.Count > 0)
                {
                    // The room columns go on a window row when the next window in the list is
                    // missing, has no room or belongs to another room. count - 1 is this row,
                    // because count was already moved on.
                    if ((win.Tag == null || win.Tag.ToString() != "ignore") && (room != null && (i == wins.Count - 1 || wins[i + 1].Room == null || room.IsUniqueIdNotSameAs(wins[i + 1].Room.UniqueId))))
                    {
                        // O to R hold the room's winter and annual values, existing then proposed,
                        // truncated to int and blanked as for the window columns. S and T are
                        // their percentage losses.
                        cellsM[14].Content = room.SunlightSummerEx < 0 || room.SunlightWinterEx < 0 ? "" : (object)(int)room.SunlightWinterEx;
                        cellsM[14].Format.NumberFormatId = 1;
                        cellsM[15].Content = room.SunlightSummerEx < 0 || room.SunlightWinterEx < 0 ? "" : (object)(int)room.SunlightAnnualEx;
                        cellsM[15].Format.NumberFormatId = 1;
                        cellsM[16].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightWinterPr;
                        cellsM[16].Format.NumberFormatId = 1;
                        cellsM[17].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightAnnualPr;
                        cellsM[17].Format.NumberFormatId = 1;
                        cellsM[18].Content = $"=IF(TRIM(O{count-1})<>\"\",IF(O{count-1}<>0,100*(O{count-1}-Q{count-1})/O{count-1},0),\"\")";
                        cellsM[18].Format.NumberFormatId = 164;
                        cellsM[19].Content = $"=IF(TRIM(P{count - 1})<>\"\",IF(P{count-1}<>0,100*(P{count-1}-R{count-1})/P{count-1},0),\"\")";
                        cellsM[19].Format.NumberFormatId = 1;

                        // U applies the test from N to the room values in O to R.
                        cellsM[20].Content = $"=IF(TRIM($O{count - 1})<>\"\",IF(AND(OR(AND($Q{count - 1}<{resultsWinter.Criterion.PassTarget},$Q{count - 1}<{results.Criterion.RatioTarget}*$O{count - 1}),AND($R{count - 1}<{results.Criterion.PassTarget},$R{count - 1}<{results.Criterion.RatioTarget}*$P{count - 1})),$P{count - 1}-$R{count - 1}>{apshCriterion.DifferenceTarget}),\"FAIL\",\"PASS\"),\"\")";
                    }
                }
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");
                string colSearch;
                colSearch = $"N{startingRowNum + 1}:N{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                string formula = $"$N{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                colSearch = $"U{startingRowNum + 1}:U{MaxRowsCount}";
                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = $"$U{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$U${count - 1}");
            }
        }

        /// <summary>
        /// Self-test version of the APSH sheet, with the same row layout. The existing and loss
        /// columns hold dashes, and the tests in N and U check only the proposed values against the
        /// winter and annual PassTarget.
        /// </summary>
        void CreateAPSHSelfTest(List<Window> wins)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("U") + 1;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var roomNumber = string.Empty;
            string calcType = Settings.Instance.ConfigSection.Calculation.ImageFormat;

            if (ProjectDetails.Instance.IgnoreNorthFace)
                TagNorthFacingWindowsinRooms(wins);

            var results = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BRADENO_575);
            var resultsWinter = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BRADENO_575);
            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                var room = win.Room;
                if (win.Tag != null && win.Tag.ToString() == "ignore")
                    continue;
                if (((!buildingTag.Equals(win.BuildingName) || room != null && !roomNumber.Equals(room.UniqueId))))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    roomNumber = room != null ? room.UniqueId : roomNumber;
                }
                if (!buildingTag.Equals(win.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[0].Content = win.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    rowsM.Add(rowM); count++;
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    buildingTag = win.BuildingName;
                }
                rowM = new RowM(lastCol);
                cellsM = rowM.Cells;
                cellsM[0].Content = room == null ? "NoRoomAttached" : string.Format("{0}/{1}", room.Name, room.FloorName);
                cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[0].Format.SetFonts("Calibri", 11, true);

                var link = winBll.GetImageFilePath(win, CalculationType.APSH, BriroliaImageFolder, calcType)[0];

                cellsM[1].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}/{2}\")", link, win.Name, win.FloorName);
                cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[2].Content = room == null ? "NoRoomAttached" : room.RoomType;
                cellsM[3].Content = room == null ? "NoRoomAttached" : room.Description;

                cellsM[5].Content = "-";
                cellsM[6].Content = "-";
                cellsM[7].Content = win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0 ? cellsM[7].Content = "" : (int)win.SunlightWinterProposed;
                cellsM[7].Format.NumberFormatId = 1;
                cellsM[8].Content = win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0 ? cellsM[8].Content = "" : (int)win.SunlightAnnualProposed;
                cellsM[8].Format.NumberFormatId = 1;
                cellsM[9].Content = "-";
                cellsM[10].Content = "-";
                cellsM[11].Content = "-";
                cellsM[12].Content = "-";
                // N fails when the proposed winter value is below the winter PassTarget or the
                // annual value is below the annual PassTarget. It reads N/A when either proposed
                // sunlight value is negative. Example: with targets 5 and 25, H 6 and I 22 fail on
                // the annual value.
                cellsM[13].Content = win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0 ? "N/A" : $"=IF(OR($H{count}<{resultsWinter.Criterion.PassTarget},$I{count}<{results.Criterion.PassTarget}),\"FAIL\",\"PASS\")";
                cellsM[13].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };

                rowsM.Add(rowM); count++;
                if (rowsM.Count > 0)
                {
                    if ((win.Tag == null || win.Tag.ToString() != "ignore") && (room != null && (i == wins.Count - 1 || wins[i + 1].Room == null || room.IsUniqueIdNotSameAs(wins[i + 1].Room.UniqueId))))
                    {
                        cellsM[14].Content = $"-";
                        cellsM[15].Content = $"-"; 
                        cellsM[16].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightWinterPr;
                        cellsM[16].Format.NumberFormatId = 1;
                        cellsM[17].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightAnnualPr;
                        cellsM[17].Format.NumberFormatId = 1;
                        cellsM[18].Content = $"-";
                        cellsM[19].Content = $"-";
                        // U is the same test on the room's proposed values in Q and R.
                        cellsM[20].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "N/A" : $"=IF(OR($Q{count-1}<{resultsWinter.Criterion.PassTarget},$R{count - 1}<{results.Criterion.PassTarget}),\"FAIL\",\"PASS\")";                        
                    }
                }
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                string colSearch = $"N{startingRowNum + 1}:N{MaxRowsCount}"; 
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                string formula =   $"$N{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                colSearch = $"U{startingRowNum + 1}:U{MaxRowsCount}";
                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = $"$U{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1",$"$U${count-1}");
            }
        }

        /// <summary>
        /// Writes one summary row per building: windows counted and passing, rooms counted and
        /// passing. Windows gather in selectedWins until the next window belongs to another
        /// building. The loop runs one step past the list so the last building is written too.
        /// </summary>
        void CreateAPSHSummary(List<Window> wins)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = 5;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;

            var ignoreNorth = ProjectDetails.Instance.IgnoreNorthFace;
            var buildingEnds = false;
            var selectedWins = new List<Window>();
            var results = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BRADENO_575);
            for (var i = 0; i <= wins.Count; i++)
            {
                if (i < wins.Count)
                {
                    var win = wins[i];
                    // buildingTag is taken from each window, so when a building is written it
                    // holds that building's name. On the extra step it still holds the last
                    // building's name.
                    buildingTag = win.BuildingName;
                    // buildingEnds is set on the last window of a building by looking at the next
                    // window. This assumes that wins is grouped by building name.
                    if (i<wins.Count-1 && !buildingTag.Equals(wins[i + 1].BuildingName))
                        buildingEnds = true;
                    selectedWins.Add(win);
                }
                else
                    buildingEnds = true;

                if (buildingEnds)
                {
                    buildingEnds = false;
                    var rooms = new List<Room>();

                    // With IgnoreNorthFace the rooms come from TagNorthFacingWindowsinRooms.
                    // Otherwise they are built from the windows, with their window lists loaded
                    // and sorted.
                    if (ignoreNorth)
                        rooms = TagNorthFacingWindowsinRooms(selectedWins);
                    else
                    {
                        rooms = GetAllRooms(selectedWins);
                        roomBll.GetWindows(rooms);
                        foreach (var rm in rooms)
                            winBll.Sort(rm.Windows, 0);
                    }

                    // The four counters start again for each building.
                    var totalRoomsHavingWindows = 0;
                    var roomsPassingApshTest = 0;
                    var totalWindows = 0;
                    var passingApshWindows = 0;

                    // When IgnoreNorthFace is set, rooms whose windows all face north are removed.
                    // m steps back after each RemoveAt, so the room that moves into the same index
                    // is not skipped.
                    for (int m=0;m< rooms.Count;m++)
                    {
                        var room = rooms[m];
                        if(ignoreNorth && AreAllWindowsInRoomNorthFacing(room))
                        {
                            rooms.RemoveAt(m);
                            m--;
                        }
                    }
                    // A building left with no rooms writes no row; its windows are dropped so the
                    // next building's row does not count them.
                    if (rooms.Count == 0)
                    {
                        selectedWins.Clear();
                        continue;
                    }

                    var rms = rooms.ToComputableEntity();
                    totalRoomsHavingWindows = rooms.Count;
                    // The passing room count is what GetResultCounts returns for the rooms, given
                    // as ComputableEntity, with the argument 1 and SelfTest.
                    roomsPassingApshTest = results.GetResultCounts(rms, 1, SelfTest);

                    var splWins = new List<ComputableEntity>();
                    // Windows are counted once per UniqueId, leaving out those tagged "ignore".
                    foreach (var win in selectedWins)
                    {
                        if (!splWins.Any(w=>w.UniqueId==win.UniqueId))
                        {
                            if (win.Tag == null || win.Tag.ToString() != "ignore")
                                splWins.Add(win);
                        }
                    }
                    totalWindows = splWins.Count;
                    passingApshWindows = results.GetResultCounts(splWins, 1, SelfTest);
                   
                    if (totalRoomsHavingWindows != 0 || totalWindows != 0)
                    {
                        rowM = new RowM(lastCol);
                        cellsM = rowM.Cells;
                        cellsM[0].Content = buildingTag;
                        cellsM[0].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[0].Format.SetFonts("Calibri", 11, true);
                        cellsM[1].Content = totalWindows;
                        cellsM[1].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[1].Format.NumberFormatId = 1;
                        // Shown as a count with a percentage; the 0.0% format multiplies by 100.
                        // Example: 7 passing out of 8 gives "7 (87.5%)". A zero total shows 0.0%.
                        cellsM[2].Content = string.Format("{0} ({1:0.0%})", passingApshWindows, (totalWindows != 0 ? (double)passingApshWindows / totalWindows : 0));
                        cellsM[2].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[3].Content = totalRoomsHavingWindows;
                        cellsM[3].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                        cellsM[3].Format.NumberFormatId = 1;
                        cellsM[4].Content = string.Format("{0} ({1:0.0%})", roomsPassingApshTest, (totalRoomsHavingWindows != 0 ? (double)roomsPassingApshTest / totalRoomsHavingWindows : 0));
                        cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };

                        rowsM.Add(rowM); count++;
                        // The window buffer is cleared after each building, so the next building
                        // starts empty.
                        selectedWins.Clear();
                    }
                }
               
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$E${count - 1}");
            }
        }
        /// <summary>
        /// Writes the DD sheet: three header rows per building, then one row per room with area,
        /// existing and proposed values, and formulas for the change and percentages. There is no
        /// separator between rooms, and CreateDDSummary's row arithmetic depends on that layout.
        /// </summary>
        void CreateDD(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("J")+1;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;

            // The DD result set is fetched with "feet", the same call CreateSummary makes.
            var results = CalculationResults.GetInstance(CalculationType.DD, Regulations.BRADENO_575, "feet");
            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    rowsM.Add(rowM);
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    rowsM.Add(rowM);
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    rowsM.Add(rowM);
                    count += 3;
                    buildingTag = room.BuildingName;
                }
                var r = results.GetResults(room) as DDResultDetails;
                rowM = new RowM(lastCol);
                cellsM = rowM.Cells;
                cellsM[0].Content = string.Format("{0}/{1}", room.Name, room.FloorName);
                cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[0].Format.SetFonts("Calibri", 11, true);
                cellsM[1].Content = room.RoomType;
                cellsM[2].Content = room.Description;
                cellsM[3].Content = r.RoomArea;
                // A negative existing or proposed value becomes a blank cell.
                if (r.Existing >= 0)
                    cellsM[4].Content = r.Existing;
                else
                    cellsM[4].Content = "";
                if (r.Proposed >= 0)
                    cellsM[5].Content = r.Proposed;
                else
                    cellsM[5].Content = "";

                // G is the change. It is blank when both values are blank, the one present value
                // when only one is, and E - F when both are.
                if (cellsM[4].Content.ToString() == "" && cellsM[5].Content.ToString() == "")
                {
                    cellsM[6].Content = "";
                }
                else if (cellsM[4].Content.ToString() == "" && cellsM[5].Content.ToString() != "")
                {
                    cellsM[6].Content = cellsM[5].Content;
                }
                else if (cellsM[4].Content.ToString() != "" && cellsM[5].Content.ToString() == "")
                {
                    cellsM[6].Content = cellsM[4].Content;
                }
                else if (cellsM[4].Content.ToString() != "" && cellsM[5].Content.ToString() != "")
                {
                    cellsM[6].Content = $"=E{count}-F{count}";
                }

                cellsM[7].Content = $"=IF(E{count}=0,0,IF(D{count}<>\"\", ROUND(G{count}/E{count}*100, 2),\"\"))";
                cellsM[8].Content = $"=IF(D{count}<>\"\", ROUND(E{count}/D{count}*100,2),\"\")";
                cellsM[9].Content = $"=IF(D{count}<>\"\", ROUND(F{count}/D{count}*100,2),\"\")";

                rowsM.Add(rowM); count++;
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                // Highlights H from startingRowNum + 3, below the first building's header, where
                // the change exceeds (1 - RatioTarget) × 100. With RatioTarget 0.8 that means
                // above 20.
                string colSearch = $"H{startingRowNum + 3}:H{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 2, "0.00");
                string formula = $"$H{startingRowNum + 3}>{(1-results.Criterion.RatioTarget)*100}";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$J${count}");
            }
        }

        /// <summary>
        /// Writes one row per building, with counts taken by COUNTIFS over the DD sheet using row
        /// numbers worked out from the DD layout. rooms must not be empty, because rooms[0] is read
        /// first. rowTag starts at 4, the building name row of a DD sheet whose rows begin at row
        /// 3: a blank row, the name, another blank, then the rooms from rowTag + 2.
        /// </summary>
        void CreateDDSummary(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = 7;
            int rowTag = 4, rowD, rowE = 0, rowTotal = 0;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var tag = rooms[0].BuildingName;

            // Loops one step past the end so the last building is written. room stays null on that
            // step and is not read.
            for (var r = 0; r <= rooms.Count; r++)
            {
                Room room = null; ;
                if (r < rooms.Count)
                {
                    room = rooms[r];
                }
                // A building ends when the name changes. rowTotal holds its room count, so its
                // rooms span rowD = rowTag + 2 to rowE = rowTag + 1 + rowTotal, and the next name
                // row is rowE + 2. Example: two rooms in the first building give rows 6 to 7, and
                // the next name row is 9.
                if (r == rooms.Count || !tag.Equals(room.BuildingName))
                {
                    rowD = rowTag + 2;
                    rowE = rowTag + 1 + rowTotal;
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;

                    // A shows the building name cell of the DD sheet, or a blank when that cell is
                    // empty.
                    cellsM[0].Content = string.Format("=IF('DD'!A{0}=\"\", \"\",'DD'!A{0})", rowTag);
                    cellsM[0].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    cellsM[1].Content = rowTotal;
                    cellsM[1].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[1].Format.NumberFormatId = 1;
                    // C counts rooms with H at or below 20 and shows their share of B. D to F
                    // count the bands above 20 and below 30, 30 to below 40, and 40 or more. G
                    // counts rooms with J at or above 50. B{count} is this row, because count
                    // moves only after the row is added.
                    cellsM[2].Content = string.Format("=CONCATENATE(COUNTIFS('DD'!H{0}:'DD'!H{1},\"<=20.0\"), \" (\" , ROUND(COUNTIFS('DD'!H{0}:'DD'!H{1},\"<=20.0\")/B{2} * 100.0, 1),  \"%)\" )", rowD, rowE, count);
                    cellsM[2].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[3].Content = string.Format("=COUNTIFS('DD'!H{0}:'DD'!H{1},\">20.0\", 'DD'!H{0}:'DD'!H{1},\"<30.0\")", rowD, rowE);
                    cellsM[3].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[3].Format.NumberFormatId = 1;
                    cellsM[4].Content = string.Format("=COUNTIFS('DD'!H{0}:'DD'!H{1},\">=30.0\", 'DD'!H{0}:'DD'!H{1},\"<40.0\")", rowD, rowE);
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[4].Format.NumberFormatId = 1;
                    cellsM[5].Content = string.Format("=COUNTIFS('DD'!H{0}:'DD'!H{1},\">=40.0\")", rowD, rowE);
                    cellsM[5].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[5].Format.NumberFormatId = 1;
                    cellsM[6].Content = string.Format("=CONCATENATE(COUNTIFS('DD'!J{0}:'DD'!J{1},\">=50.0\"), \" (\" , ROUND(COUNTIFS('DD'!J{0}:'DD'!J{1},\">=50.0\")/B{2} * 100.0, 1),  \"%)\" )", rowD, rowE, count);
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };

                    rowsM.Add(rowM); count++;
                    // rowTotal is reset here and incremented below for the room that opens the new
                    // building, so that building starts at 1.
                    rowTotal = 0;
                    rowTag = rowE + 2;
                    if (r < rooms.Count)
                    {
                        tag = room.BuildingName;
                    }
                }
                rowTotal++;
            }

            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$G${count-1}");
            }
        }

        //Vertical Sky Component Report Sheet
        void CreateVSC(List<Window> wins)
        {
            // Writes the VSC sheet, one row per window, grouped under building and room headers in
            // the same way as the APSH sheets. D and E hold the values inside ROUND formulas. F is
            // their difference, or N/A when either value is negative. G is the loss percentage and
            // H the pass/fail.
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("I");
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var roomNumber = string.Empty;
            var results = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BRADENO_575, "meter");
            var calcType = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            for (var i = 0; i < wins.Count; i++)
            {
                var win  = wins[i];
                var room   = win.Room;
                if ((!buildingTag.Equals(win.BuildingName) || room != null && !roomNumber.Equals(room.UniqueId)))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    roomNumber = room != null ? room.UniqueId : roomNumber;
                }
                if (!buildingTag.Equals(win.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = win.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    rowsM.Add(rowM); count++;
                    buildingTag = win.BuildingName;
                }
                rowM = new RowM(lastCol);
                cellsM = rowM.Cells;
                cellsM[0].Content = room == null ? "NoRoomAttached" : string.Format("{0}/{1}", room.Name, room.FloorName);
                cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[0].Format.SetFonts("Calibri", 11, true);

                var link = winBll.GetImageFilePath(win, CalculationType.VSC, BriroliaImageFolder, calcType)[0];

                cellsM[1].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}/{2}\")", link, win.Name, win.FloorName);
                cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[1].Format.SetFonts("Calibri", 11, true);
                // Rows without a room show "NoRoom" here and "NoRoomAttached" in A.
                cellsM[2].Content = room == null ? "NoRoom" : room.RoomType;

                cellsM[3].Content = string.Format("=ROUND({0},1)", win.SkyComponents[0]);
                cellsM[3].Format.NumberFormatId = 164;
                cellsM[4].Content = string.Format("=ROUND({0},1)", win.SkyComponents[1]);
                cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[4].Format.NumberFormatId = 164;
                cellsM[5].Content = win.SkyComponents[0] < 0 || win.SkyComponents[1] < 0 ? "N/A" : string.Format("=ROUND(D{0}-E{0},1)", count);
                cellsM[5].Format.NumberFormatId = 164;

                cellsM[6].Content = string.Format("=IF(TRIM(F{0})<>\"N/A\",IF(D{0}<>\"\",IF(D{0}<>0,ROUND(F{0}/D{0}*100,1),0),\"\"),\"N/A\")", count);
                cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                cellsM[6].Format.NumberFormatId = 164;

                // H fails when E is below PassTarget and G is above (1 - RatioTarget) × 100, as on
                // the ADF test sheet. It is blank when A or B is empty.
                cellsM[7].Content = string.Format("=IF(TRIM(F{0})<>\"N/A\",IF(AND(A{0}<>\"\",B{0}<>\"\"),IF(AND(E{0}<{1},G{0}>{2}),\"FAIL\",\"PASS\"),\"\"),\"N/A\")", count, results.Criterion.PassTarget, (1-results.Criterion.RatioTarget)*100);

                rowsM.Add(rowM); count++;
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                string colSearch = $"H{startingRowNum+1}:H{MaxRowsCount}";
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                string formula = $"$H{startingRowNum + 1}=\"FAIL\"";
                excelGenerator.SetConditionalFormatting(colSearch, ConditionalFormatValues.Expression, diffId, formula);
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$H${count - 1}");
            }
        }

        /// <summary>
        /// Writes one row per building: the window count, the passing count, counts in three loss
        /// bands and counts in four bands of proposed value. Windows are gathered from each room
        /// until the next room belongs to another building, and the loop runs one step past the end
        /// to write the last building. CreateADF returns before reaching here when it has no rooms.
        /// </summary>
        void CreateVSCSummary(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = 10;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            bool buildingEnds = false;
            var buildingName = string.Empty;

            var wins = new List<Window>();
            for (var i = 0; i <= rooms.Count; i++)
            {
                if (i < rooms.Count)
                {
                    var room = rooms[i ];
                    buildingName = room.BuildingName;
                    if (i < rooms.Count - 1 && !buildingName.Equals(rooms[i+1].BuildingName))
                        buildingEnds = true;
                    // A window listed under two rooms of the same building is counted once.
                    foreach (var win in room.Windows)
                    {
                        if (!wins.Any(w => w.UniqueId == win.UniqueId))
                            wins.Add(win);
                    }  
                }
                else
                    buildingEnds = true;

                if (buildingEnds)
                {
                    buildingEnds = false;
                    int total = wins.Count;

                    int loss20To30 = 0, loss30To40 = 0, loss40Plus = 0, below10 = 0;
                    int passCount = 0, from15To20 = 0, from10To15 = 0, above20 = 0;
                    foreach (var window in wins)
                    {
                        // Both values are rounded to one place before any comparison, as the VSC
                        // sheet shows them.
                        double exist = Math.Round(window.SkyComponents[0], 1);
                        double proposed = Math.Round(window.SkyComponents[1], 1);
                        var diff = Math.Round(exist - proposed, 1);
                        // A VSC never calculated (-1) is N/A on the test sheet: such a window has no
                        // loss and, outside a self test, is no pass; a proposed -1 is in no proposed-VSC band.
                        var diffPercent = Math.Round(exist <= 0 || proposed < 0 ? 0 : (diff / exist) * 100, 1);
                        // Passes unless proposed VSC is below 27 and the loss is above 20%.
                        // Example: 30 to 23 is a 23.3% loss below 27, so it fails. A self test (no
                        // existing VSC) passes on its proposed VSC alone, as its test sheet judges it.
                        if (SelfTest ? proposed >= 27 : exist >= 0 && proposed >= 0 && !(proposed < 27 && diffPercent > 20))
                            passCount++;
                        // The loss bands take diffPercent above 20 and below 30, 30 to below 40,
                        // and 40 or more; exactly 20 falls in none. Example: existing 25.0 and
                        // proposed 15.0 give a 40% loss, counted in the 40-plus band, and the
                        // proposed 15.0 falls in the 15 to 20 band.
                        if (diffPercent > 20 && diffPercent < 30)
                            loss20To30++;
                        else if (diffPercent >= 30 && diffPercent < 40)
                            loss30To40++;
                        else if (diffPercent >= 40)
                            loss40Plus++;

                        // Every window with a proposed VSC falls into exactly one proposed-VSC band.
                        if (proposed >= 0 && proposed < 10)
                            below10++;
                        else if (proposed >= 10 && proposed < 15)
                            from10To15++;
                        else if (proposed >= 15 && proposed < 20)
                            from15To20++;
                        else if (proposed >= 20)
                            above20++;
                    }
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = buildingName;
                    cellsM[0].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);

                    cellsM[1].Content = total;
                    cellsM[1].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[1].Format.NumberFormatId = 1;

                    // Same count-and-percentage text as the APSH summary. A building with no
                    // windows shows 0 (0.0%).
                    cellsM[2].Content = string.Format("{0} ({1:0.0%})", passCount, total != 0 ? (double)passCount / total : 0);
                    cellsM[2].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };

                    cellsM[3].Content = loss20To30;
                    cellsM[3].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[3].Format.NumberFormatId = 1;
                    cellsM[4].Content = loss30To40;
                    cellsM[4].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[4].Format.NumberFormatId = 1;
                    cellsM[5].Content = loss40Plus;
                    cellsM[5].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[5].Format.NumberFormatId = 1;
                    cellsM[6].Content = below10;
                    cellsM[6].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[6].Format.NumberFormatId = 1;
                    cellsM[7].Content = from10To15;
                    cellsM[7].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[7].Format.NumberFormatId = 1;
                    cellsM[8].Content = from15To20;
                    cellsM[8].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[8].Format.NumberFormatId = 1;
                    cellsM[9].Content = above20;
                    cellsM[9].Format = new CellFormatM() { Borders = new[] { false, false, true, false },HorizontalAlign = HorizontalStyles.Center };
                    cellsM[9].Format.NumberFormatId = 1;

                    rowsM.Add(rowM); count++;
                    // The buffer is emptied for the next building, so the duplicate check never
                    // spans buildings.
                    wins.Clear();
                }
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$J${count - 1}");
            }
        }

        /// <summary>
        /// Writes the combined summary, columns A to S, with one row per window under a three-row
        /// building header. The first window row of each room carries floor, room and type. Every
        /// window row has its VSC values, and the last window row of a room has the DD and APSH
        /// room values. Rooms without windows are skipped, and a blank row separates rooms of the
        /// same building.
        /// </summary>
        void CreateSummary(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = 19;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            var ignoreNorth = ProjectDetails.Instance.IgnoreNorthFace;
            // The DD result is read for each room whether or not DD ran. Its values are written
            // only when DD is enabled.
            var results = CalculationResults.GetInstance(CalculationType.DD, Regulations.BRADENO_575, "feet");
            for (var r = 0; r < rooms.Count; r++)
            {
                var room = rooms[r];
                if (room.Windows.HasNoElement())
                    continue;
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    // Every row of this sheet, headers and blanks included, goes through
                    // SetSummaryFormats.
                    SetSummaryFormats(cellsM);
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    SetSummaryFormats(cellsM);
                    rowsM.Add(rowM);

                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    SetSummaryFormats(cellsM);
                    rowsM.Add(rowM);
                    count += 3;
                    buildingTag = room.BuildingName;
                }

                for (int w = 0; w < room.Windows.Count; w++)
                {
                    var window = room.Windows[w];
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    if (w == 0)
                    {
                        cellsM[0].Content = room.FloorName;
                        cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[1].Content = room.Name;
                        cellsM[1].Format.SetFonts("Calibri", 11, true);
                        cellsM[2].Content = room.RoomType;
                        SetSummaryFormats(cellsM);
                    }
                    cellsM[3].Content = window.Name;
                    cellsM[3].Format.SetFonts("Calibri", 11, true);
                    if (calcTypes[(int)CalculationType.VSC])
                    {
                        // E and F hold the existing and proposed values rounded to one place, or
                        // N/A when negative. G is the difference or N/A, and H is the loss as a
                        // percentage of E.
                        if (window.SkyComponents[0] < 0)
                            cellsM[4].Content = "N/A";
                        else
                            cellsM[4].Content = Convert.ToDouble(string.Format("{0:F1}", window.SkyComponents[0]));
                        cellsM[4].Format.NumberFormatId = 164;
                        if (window.SkyComponents[1] < 0)
                            cellsM[5].Content = "N/A";
                        else
                            cellsM[5].Content = Convert.ToDouble(string.Format("{0:F1}", window.SkyComponents[1]));
                        cellsM[5].Format.NumberFormatId = 164;
                        cellsM[6].Content = string.Format("=IF(F{0}=\"\",\"\", IF(F{0} = \"N/A\", \"N/A\",E{0}-F{0}))", count);
                        cellsM[6].Format.NumberFormatId = 164;
                        cellsM[7].Content = string.Format("=IF(TRIM(G{0})<>\"N/A\",IF(E{0}<>\"\",IF(E{0}<>0,100*G{0}/E{0},0),\"\"),\"N/A\")", count);
                    }
                    SetSummaryFormats(cellsM);
                    rowsM.Add(rowM);
                    count++;

                    // count has already moved past this row, so count - 1 addresses it in the DD
                    // and APSH formulas.
                    if (w == room.Windows.Count - 1)
                    {
                        var ddResult = results.GetResults(room) as DDResultDetails;
                        if (calcTypes[(int)CalculationType.DD])
                        {
                            cellsM[8].Content = ddResult.RoomArea;
                            cellsM[8].Format.NumberFormatId = 164;
                            if (ddResult.Existing < 0)
                                cellsM[9].Content = "";
                            else
                                cellsM[9].Content = ddResult.Existing;
                            cellsM[9].Format.NumberFormatId = 164;
                            if (ddResult.Proposed < 0)
                                cellsM[10].Content = "";
                            else
                                cellsM[10].Content = ddResult.Proposed;
                            cellsM[10].Format.NumberFormatId = 164;

                            // L follows the DD sheet rule: blank, the single present value, or J -
                            // K. M is L as a percentage of J, or 0 when J is 0.
                            if (cellsM[9].Content.ToString() == "" && cellsM[10].Content.ToString() == "")
                                cellsM[11].Content = "";
                            else if (cellsM[9].Content.ToString() == "" && cellsM[10].Content.ToString() != "")
                                cellsM[11].Content = cellsM[10].Content;
                            else if (cellsM[9].Content.ToString() != "" && cellsM[10].Content.ToString() == "")
                                cellsM[11].Content = cellsM[9].Content;
                            else if (cellsM[9].Content.ToString() != "" && cellsM[10].Content.ToString() != "")
                                cellsM[11].Content = string.Format("=J{0}-K{0}", count - 1);
                            cellsM[11].Format.NumberFormatId = 164;
                            cellsM[12].Content = string.Format("=IF(J{0}=0,0,IF(I{0}<>\"\",100*L{0}/J{0},\"\"))", count - 1);
                            SetSummaryFormats(cellsM);
                        }
                        if (calcTypes[(int)CalculationType.APSH])
                        {
                            // When IgnoreNorthFace is set and all of the room's windows face
                            // north, N to S read N/F instead of values.
                            if (ignoreNorth && AreAllWindowsInRoomNorthFacing(room))
                            {
                                for (int c = 13; c <= 18; c++)
                                    cellsM[c].Content = "N/F";
                            }
                            else
                            {
                                // N to Q hold the room's winter and annual values, existing then
                                // proposed, truncated to int. R and S are the winter and annual
                                // losses as percentages.
                                cellsM[13].Content = room.SunlightSummerEx < 0 || room.SunlightWinterEx < 0 ? "" : (object)(int)room.SunlightWinterEx;
                                cellsM[13].Format.NumberFormatId = 1;
                                cellsM[14].Content = room.SunlightSummerEx < 0 || room.SunlightWinterEx < 0 ? "" : (object)(int)room.SunlightAnnualEx;
                                cellsM[14].Format.NumberFormatId = 1;
                                cellsM[15].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightWinterPr;
                                cellsM[15].Format.NumberFormatId = 1;
                                cellsM[16].Content = room.SunlightSummerPr < 0 || room.SunlightWinterPr < 0 ? "" : (object)(int)room.SunlightAnnualPr;
                                cellsM[16].Format.NumberFormatId = 1;
                                cellsM[17].Content = string.Format("=IF(TRIM(N{0})<>\"\",IF(N{0}<>0,100*(N{0}-P{0})/N{0},0),\"\")", count - 1);
                                cellsM[17].Format.NumberFormatId = 164;
                                cellsM[18].Content = string.Format("=IF(TRIM(O{0})<>\"\",IF(O{0}<>0,100*(O{0}-Q{0})/O{0},0),\"\")", count - 1);
                                cellsM[18].Format.NumberFormatId = 164;
                            }
                            SetSummaryFormats(cellsM);
                        }
                        if (r < rooms.Count - 1 && room.BuildingName.Equals(rooms[r + 1].BuildingName))
                        {
                            rowM = new RowM(lastCol);
                            cellsM = rowM.Cells;
                            SetSummaryFormats(cellsM);
                            rowsM.Add(rowM);
                            count++;
                        }
                    }
                }
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area stops at count - 1, the last written row.
                excelGenerator.SetPagePrintArea("$A$1", $"$S${count - 1}");
            }
        }

        /// <summary>
        /// Replaces the Format objects of C, H, M and S with a fresh bordered format, and sets a
        /// number format on H and M. Anything set on those four cells' Format before a call is
        /// lost, so their fonts and number formats have to be set after it.
        /// </summary>
        void SetSummaryFormats(List<CellM> cellsM)
        {
            foreach (var c in new[] { 2, 7, 12, 18 })
                cellsM[c].Format = new CellFormatM() { Borders = new[] { false, false, true, false }, HorizontalAlign = HorizontalStyles.Center };
            cellsM[7].Format.NumberFormatId = 164;
            cellsM[12].Format.NumberFormatId = 164;
        }

        /// <summary>
        /// Writes the ROL sheet: three header rows per building, one row per room with its four
        /// loss parts and weighted total, and a TOTALS row after the last room of each building.
        /// index marks the first room row of the current building for the TOTALS sums.
        /// </summary>
        void CreateROL(List<Room> rooms)
        {
            int row = 0, startingRowNum = excelGenerator.GetStartingRowNumber("A"), count = startingRowNum, lastCol = GetIndexFor("P")+1,index=0;
            var rowsM = new List<RowM>();
            RowM rowM = new RowM(lastCol);
            var cellsM = rowM.Cells;
            var buildingTag = string.Empty;
            // The ROL result set is fetched with "feet". Each room's area, existing and proposed
            // values and loss parts come from its ROLResultDetails.
            var results = CalculationResults.GetInstance(CalculationType.ROL, Regulations.BRADENO_575, "feet");
            for (var i = 0; i < rooms.Count; i++) 
            {
                var room = rooms[i];
                if (!buildingTag.Equals(room.BuildingName))
                {
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    rowsM.Add(rowM);
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    cellsM[0].Content = room.BuildingName;
                    cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    cellsM[0].Format.SetFonts("Calibri", 11, true);
                    rowsM.Add(rowM);
                    rowM = new RowM(lastCol);
                    cellsM = rowM.Cells;
                    rowsM.Add(rowM);
                    count += 3;
                    index = count;
                    buildingTag = room.BuildingName;
                }

                var r = results.GetResults(room) as ROLResultDetails;
                rowM = new RowM(lastCol);
                cellsM = rowM.Cells;

                cellsM[0].Content = string.Format("{0}/{1}", room.Name, room.FloorName);
                cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[0].Format.SetFonts("Calibri", 11, true);

                cellsM[1].Content = room.PropertyType;
                cellsM[1].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[2].Content = room.RoomType;
                cellsM[2].Format.HorizontalAlign = HorizontalStyles.Left;
                cellsM[3].Content = room.Description;
                cellsM[4].Content = r.roomArea;

                if (r.Existing >= 0)
                    cellsM[5].Content = r.Existing;
                else
                    cellsM[5].Content = "";
                if (r.Proposed >= 0)
                    cellsM[6].Content = r.Proposed;
                else
                    cellsM[6].Content = "";

                var FrontLoss = r.frontLoss;
                var FL1 = r.firstLoss;
                var FL2 = r.secondLoss;
                var FL3 = r.makeWeightLoss;

                // The second and third loss parts are merged according to the proposed value over
                // the room area. At or below half, with a change from existing, the third part
                // goes into the second. Above half, the second goes into the third. At or below
                // half with no change, both stay. Example: area 20 and proposed 8 give 0.4, so FL2
                // takes FL3; with proposed 12 (0.6), FL3 takes FL2.
                if (r.Proposed / r.roomArea <= 0.5 && r.Proposed != r.Existing)
                {
                    FL2 += FL3;
                    FL3 = 0.0;
                }
                else if (r.Proposed / r.roomArea > 0.5)
                {
                    FL3 += FL2;
                    FL2 = 0.0;
                }

                // H is the sum of the four parts, so the move above leaves it unchanged.
                cellsM[7].Content = FrontLoss + FL1 + FL2 + FL3;
                cellsM[8].Content = FrontLoss;
                cellsM[9].Content = FL1;
                cellsM[10].Content = FL2;
                cellsM[11].Content = FL3;
                // M weights the parts 1.5, 1, 0.5 and 0.25, with a floor of 0. Example: I 2, J 1,
                // K 4 and L 4 give 3 + 1 + 2 + 1 = 7. N is (I + J) as a share of the area, or "-"
                // when negative. O and P are the existing and proposed values over the area.
                cellsM[12].Content = $"=IF((I{count}*1.5)+J{count}+(K{count}*0.5)+(L{count}*0.25)>0,(I{count}*1.5)+J{count}+(K{count}*0.5)+(L{count}*0.25),0)";
                cellsM[13].Content = $"=IF((I{count}+J{count})/E{count}>=0,(I{count}+J{count})/E{count},\"-\")";
                cellsM[13].Format.NumberFormatId = 10;
                cellsM[14].Content = $"=IF(N{count}<>\"ERROR\",IF(ISBLANK(N{count})=FALSE,  F{count}/E{count},\"\"),\"ERROR\")";
                cellsM[14].Format.NumberFormatId = 10;
                cellsM[15].Content = $"=IF(N{count}<>\"ERROR\",IF(ISBLANK(N{count})=FALSE,  G{count}/E{count},\"\"),\"ERROR\")";
                cellsM[15].Format.NumberFormatId = 10;

                rowsM.Add(rowM); count++;

                if (rowsM.Count > 0)
                {
                    // A TOTALS row follows the last room of a building, and count - 1 is that
                    // room's row. Example: rooms on rows 8 to 10 leave count at 11, so row 11 gets
                    // SUM(E8:E10).
                    if (i == rooms.Count - 1 || !room.BuildingName.Equals(rooms[i + 1].BuildingName))
                    {
                        rowM = new RowM(lastCol);
                        cellsM = rowM.Cells;
                        cellsM[0].Content = "TOTALS";
                        cellsM[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cellsM[0].Format.SetFonts("Calibri", 11, true);
                        cellsM[4].Content = string.Format("=SUM(E{0}:E{1})", index, count - 1);
                        cellsM[5].Content = string.Format("=SUM(F{0}:F{1})", index, count - 1);
                        cellsM[6].Content = string.Format("=SUM(G{0}:G{1})", index, count - 1);
                        cellsM[7].Content = string.Format("=SUM(H{0}:H{1})", index, count - 1);
                        cellsM[8].Content = string.Format("=SUM(I{0}:I{1})", index, count - 1);
                        cellsM[9].Content = string.Format("=SUM(J{0}:J{1})", index, count - 1);
                        cellsM[10].Content = string.Format("=SUM(K{0}:K{1})", index, count - 1);
                        cellsM[11].Content = string.Format("=SUM(L{0}:L{1})", index, count - 1);
                        cellsM[12].Content = string.Format("=SUM(M{0}:M{1})", index, count - 1);

                        rowsM.Add(rowM); count++;
                    }
                }
            }
            if (rowsM.Count > 0)
            {
                excelGenerator.CreateRows(rowsM, $"{GetLetterFor(row)}{startingRowNum}");

                // The Residential pass value from the project details sets the upper bound of the
                // third rule on P. 0.5 is used when there is none.
                double resdenPass;
                if (!ProjectDetails.Instance.ROLPassValues.TryGetValue("Residential", out resdenPass))
                    resdenPass = 0.5;

                // The rules start at startingRowNum + 3, below the first building's header. N is
                // highlighted above 0.02 for rows whose B is not Commercial and above 0.05 for
                // Commercial rows. Cells holding "-" are not highlighted.
                uint diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 10, "0.00%");
                string formula = $"AND($B{startingRowNum + 3}<>\"Commercial\",$N{startingRowNum + 3}>{0.02}, $N{startingRowNum + 3}<>\"-\")";
                excelGenerator.SetConditionalFormatting($"N{startingRowNum + 3}:N{MaxRowsCount}", ConditionalFormatValues.Expression, diffId, formula);

                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 10, "0.00%");
                formula = $"AND($B{startingRowNum + 3}=\"Commercial\",$N{startingRowNum + 3}>{0.05}, $N{startingRowNum + 3}<>\"-\")";
                excelGenerator.SetConditionalFormatting($"N{startingRowNum + 3}:N{MaxRowsCount}", ConditionalFormatValues.Expression, diffId, formula);

                // Three rules on P: one when H over E is zero or less, one when H is positive and
                // P is below 50%, and one when H is positive and P lies from 50% up to the
                // Residential pass value on non-commercial rows. Excel text comparison ignores
                // case, so "commercial" matches "Commercial". Example: a pass value of 0.8 gives
                // the bound 80%.
                string fr = $"P{startingRowNum + 3}:P{MaxRowsCount}";

                diffId = excelGenerator.CreateDifferentialFormats("FF000000", "", false, false, 10, "0.00%");
                formula = $"($H{startingRowNum + 3}/$E{startingRowNum + 3})<=0";
                excelGenerator.SetConditionalFormatting(fr, ConditionalFormatValues.Expression, diffId, formula);

                diffId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 10, "0.00%");
                formula = $"AND($H{startingRowNum + 3}>0, $P{startingRowNum + 3}<50%)";
                excelGenerator.SetConditionalFormatting(fr, ConditionalFormatValues.Expression, diffId, formula);

                diffId = excelGenerator.CreateDifferentialFormats("FFFFA500", "", false, false, 10, "0.00%");
                formula = $"AND($H{startingRowNum + 3}>0, $P{startingRowNum + 3}>=50%, $P{startingRowNum + 3} < {resdenPass*100}%, $B{startingRowNum + 3}<>\"commercial\")";
                excelGenerator.SetConditionalFormatting(fr, ConditionalFormatValues.Expression, diffId, formula);
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", $"$P${count - 1}");
            }
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Turns an entity list into rooms with their windows. The first element decides the path.
        /// If it is a Room, every Room in the list is taken. Otherwise the windows' rooms are
        /// collected and each room's windows are loaded and sorted. entities must hold at least one
        /// element.
        /// </summary>
        List<Room> GetAllRoomsFromEntities(List<ComputableEntity> entities)
        {
            List<Room> rooms = null;
            if (entities[0] is Room)
                rooms = entities.OfType<Room>().ToList();
            else
            {

                // OfType drops any entity that is not a Window.
                var wins = entities.OfType<Window>().ToList();
                rooms = GetAllRooms(wins);
                roomBll.GetWindows(rooms);
                foreach (var room in rooms)
                    winBll.Sort(room.Windows, 0);
            }
            return rooms;
        }
        /// <summary>
        /// Every report delegate calls this before choosing a sheet. It names the report after the
        /// calculation type and ModelName, opens the template for ReportPath on the shared
        /// generator, sets thin borders and adds five fonts before any rows are written.
        /// </summary>
        void OpenReport(string calcType)
        {
            ReportName = $"{calcType}-{ModelName}";
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.InsertFont("Calibri", 10, false, false, "FF000000");
            excelGenerator.InsertFont("Calibri",11,true, false, "FF000000");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FFFF0000");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF00B050");
            excelGenerator.InsertFont("Calibri", 12, true, false, "FF000000");
        }

        #endregion
    }
}
