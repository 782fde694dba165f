/*
 * Turns window and room calculation results into TALDETEC spreadsheet workbooks, one workbook for
 * each selected calculation type. DefineDelegateMethods maps each calculation type to a builder.
 * Each builder opens the shared template through OpenReport, fills one data sheet and one or more
 * summary sheets, passes the sheets it filled to DeleteUnusedSheets, and saves. Data rows are
 * nested by building, floor, room and window, and many cells hold spreadsheet formulas built from
 * header column letters, so the sheet recalculates after edits. The data builders hand
 * per-building results or row positions to the summary builders, which count passes, failures and
 * loss bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using OpenXmlSS = DocumentFormat.OpenXml.Spreadsheet;

namespace SelteVel.Reports
{
    /// <summary>
    /// Builds the TALDETEC daylight and sunlight workbooks. Each calculation type gets its own file,
    /// made from one shared template. Data sheets are grouped by building, floor, room and window,
    /// and summary sheets count passes and failures for each building.
    /// </summary>
    class SolrarenReport : ExcelBase
    {
        #region Fields

        /// <summary>
        /// Summary cell formats in Lato 10 that take the shared summaryRowColor as their text
        /// colour; the second differs from the first only in its bold flag. CreateROLEFZSummary
        /// gives the normal one to its building name and EFZ cells.
        /// </summary>
        CellFormatM summaryNormalFieldCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        CellFormatM summaryTotalFieldCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

        /// <summary>
        /// Text formats for existing and proposed values, coloured like the "Existing" and
        /// "Proposed" scenario labels. They are used for the lit-area percentage cells on the ROL
        /// and DD sheets and for the ratio cells of the ROL summary. The ROL summary's total row
        /// also reads their TextColor, so changing a colour here changes it there too.
        /// </summary>
        CellFormatM existingRatioCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, false, false, "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        CellFormatM proposedRatioCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, false, false, "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        /// <summary>
        /// Bold format that CreateROL starts each building's Total EFZ row with.
        /// </summary>
        CellFormatM totalRowCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        #endregion

        #region overridding Properties
        /// <summary>
        /// These identify the one template that every builder here opens. The fixed sheet indexes
        /// used below (1 to 3 for VSC-APSH, 4 and 5 for ROL, 6 and 7 for DD) refer to that
        /// template's sheets, so a template with another sheet layout needs those indexes changed
        /// with it.
        /// </summary>
        public override int TemplateVersion => 2;
        public override string TemplateName => "Solraren Template";
        #endregion

        #region overriding Methods
        /// <summary>
        /// The base setup runs first, then the builders are registered, then two formats are set.
        /// ge is the row format given to StartCurrentDataRow for ROL and DD rows. buildingNameCF
        /// styles the 12pt bold building heading written by AddBuildingNameRows.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            DefineDelegateMethods();
            ge = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            buildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, "Lato", 12, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        }
        /// <summary>
        /// VSC and APSH share one workbook, so CreateVSCAPSH is registered only once. It goes under
        /// APSH when VSC is not selected. Otherwise it goes under VSC, and APSH's entity list is
        /// removed so VSC is the single key for the combined workbook. ROL and DD are registered
        /// independently below, and each adds its own workbook.
        /// </summary>
        protected override void DefineDelegateMethods()
        {
            if (calcTypes[(int)CalculationType.VSC] || calcTypes[(int)CalculationType.APSH])
            {
                if (!calcTypes[(int)CalculationType.VSC])
                {
                    reportDelegatesDict.Add(CalculationType.APSH, CreateVSCAPSH);
                }
                else
                {
                    reportDelegatesDict.Add(CalculationType.VSC, CreateVSCAPSH);
                    entitiesByCalcType.Remove(CalculationType.APSH);
                }
            }

            if (calcTypes[(int)CalculationType.ROL])
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);

            if (calcTypes[(int)CalculationType.DD])
                reportDelegatesDict.Add(CalculationType.DD, CreateDD);
        }
        /// <summary>
        /// Sets the VSC-APSH data sheet columns. Each ColumnInfo pairs a position with a numeric
        /// key. The position is the running index, so list order is column order. Every later
        /// AddDataToColumn, MergeCells and headerRow lookup uses the key, not the position. The
        /// room columns (617, 609, 611, 612 and 5000 to 5104) are declared whether or not
        /// showRoomApsh is set. Only the key handed to CreateHeaderRow changes: 5104 with room
        /// sunlight, 1004 without.
        /// </summary>
        protected void DefineVSCAPSHColumnHeaders(bool showRoomApsh)
        {
            var columnInfoList = new List<ColumnInfo>();
            var index = -1;
            columnInfoList.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columnInfoList.Add(new ColumnInfo(++index, 5, "Property Type"));
            columnInfoList.Add(new ColumnInfo(++index, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++index, 7, "Window Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 8, "Window Attribute"));
            columnInfoList.Add(new ColumnInfo(++index, 51, "Scenario"));

            // VSC             
            columnInfoList.Add(new ColumnInfo(++index, 600, "VSC Existing/Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 602, "Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 604, "Meets TALDETEC Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 9, "Window Orientation"));
            columnInfoList.Add(new ColumnInfo(++index, 11, "Window Area"));
            columnInfoList.Add(new ColumnInfo(++index, 617, "Use for Room VSC"));
            columnInfoList.Add(new ColumnInfo(++index, 609, "Room VSC Existing"));
            columnInfoList.Add(new ColumnInfo(++index, 611, "Room Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 612, "Room Meets TALDETEC Criteria"));

            // APSH
            columnInfoList.Add(new ColumnInfo(++index, 700, "Window APSH Existing/Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 702, "Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 704, "Meets TALDETEC Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 1000, "Window WPSH Existing/Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 1002, "Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 1004, "Meets TALDETEC Criteria"));

            columnInfoList.Add(new ColumnInfo(++index, 5000, "Room APSH Existing/Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 5002, "Room Annual Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 5004, "Meets TALDETEC Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 5100, "Room WPSH Existing/Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 5102, "Room Winter Pr/Ex"));
            columnInfoList.Add(new ColumnInfo(++index, 5104, "Meets TALDETEC Criteria"));

            columnInfoList.Add(new ColumnInfo(++index, 705, "Win APSH Loss"));
            columnInfoList.Add(new ColumnInfo(++index, 709, "Win APSH Passing Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 1009, "Win WPSH Passing Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 710, "Win Meets Both Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 5005, "Room Annual Lost"));
            columnInfoList.Add(new ColumnInfo(++index, 5009, "Room WPSH Passing Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 5109, "Room WPSH Passing Criteria"));
            columnInfoList.Add(new ColumnInfo(++index, 5010, "Room Meets Both Criteria"));

            // Calculation date, version and method for VSC and for APSH, filled from each window's
            // results.
            columnInfoList.Add(new ColumnInfo(++index, 606, "VSC Calculation Date"));
            columnInfoList.Add(new ColumnInfo(++index, 607, "VSC Version"));
            columnInfoList.Add(new ColumnInfo(++index, 608, "VSC Method"));

            columnInfoList.Add(new ColumnInfo(++index, 706, "APSH Calculation Date"));
            columnInfoList.Add(new ColumnInfo(++index, 707, "APSH Version"));
            columnInfoList.Add(new ColumnInfo(++index, 708, "APSH Method"));

            excelGenerator.CreateHeaderRow(columnInfoList, showRoomApsh ? 5104 : 1004);

            // With SelfTest set, hides the scenario, ratio, loss and passing-criteria columns,
            // chosen by key.
            if (SelfTest)
            {
                var columnIndexes = new HashSet<int>() { 51, 602, 611, 702, 705, 709, 1002, 1009, 5002, 5005, 5009, 5102, 5109 };
                excelGenerator.AddColumnsToHide(columnIndexes);
            }
        }
        /// <summary>
        /// ROL data sheet columns. They hold the room details and area, the existing lit area split
        /// into four quarter-area zones, and the proposed lit area with each zone's value and loss.
        /// Then come the EFZ totals, the verdict, a blank-titled spacer column (key 52) and a
        /// second EFZ pair. CreateROL puts the EFZ clamped at zero in 123/124 and the unclamped sum
        /// in 125/126.
        /// </summary>
        void DefineROLColumnHeaders()
        {
            var columnInfoList = new List<ColumnInfo>();
            var index = -1;
            columnInfoList.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columnInfoList.Add(new ColumnInfo(++index, 5, "Property Type"));
            columnInfoList.Add(new ColumnInfo(++index, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++index, 51, "Scenario"));
            columnInfoList.Add(new ColumnInfo(++index, 10, "Room Area"));
            columnInfoList.Add(new ColumnInfo(++index, 100, "Lit Area Existing of Room"));
            columnInfoList.Add(new ColumnInfo(++index, 121, "Lit Area Ex % of Room"));
            columnInfoList.Add(new ColumnInfo(++index, 109, "Front Zone Existing"));
            columnInfoList.Add(new ColumnInfo(++index, 110, "First Zone Existing"));
            columnInfoList.Add(new ColumnInfo(++index, 111, "Second Zone Existing"));
            columnInfoList.Add(new ColumnInfo(++index, 112, "Make Weight Zone Existing"));

            columnInfoList.Add(new ColumnInfo(++index, 101, "Lit Area Proposed of Room"));
            columnInfoList.Add(new ColumnInfo(++index, 122, "Lit Area Pr % of Room"));

            columnInfoList.Add(new ColumnInfo(++index, 105, "Lit Area Lost"));

            columnInfoList.Add(new ColumnInfo(++index, 113, "Front Zone Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 117, "Front Zone Loss"));
            columnInfoList.Add(new ColumnInfo(++index, 114, "First Zone Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 118, "First Zone Loss"));
            columnInfoList.Add(new ColumnInfo(++index, 115, "Second Zone Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 119, "Second Zone Loss"));
            columnInfoList.Add(new ColumnInfo(++index, 116, "Make Weight Zone Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 120, "Make Weight Zone Loss"));
            columnInfoList.Add(new ColumnInfo(++index, 123, "EFZ Sq M"));
            columnInfoList.Add(new ColumnInfo(++index, 124, "EFZ Sq Ft"));

            columnInfoList.Add(new ColumnInfo(++index, 104, "Meets Criteria"));

            columnInfoList.Add(new ColumnInfo(++index, 52, ""));

            columnInfoList.Add(new ColumnInfo(++index, 125, "EFZ Sq M"));
            columnInfoList.Add(new ColumnInfo(++index, 126, "EFZ Sq Ft"));

            columnInfoList.Add(new ColumnInfo(++index, 106, "Calculation Date"));
            columnInfoList.Add(new ColumnInfo(++index, 107, "Calculation Version"));
            columnInfoList.Add(new ColumnInfo(++index, 108, "Calculation Method"));

            columnInfoList.Add(new ColumnInfo(++index, 127, "FrontZoneLossFactored"));
            columnInfoList.Add(new ColumnInfo(++index, 128, "FirstZoneLossFactored"));
            columnInfoList.Add(new ColumnInfo(++index, 129, "SecondZoneLossFactored"));
            columnInfoList.Add(new ColumnInfo(++index, 130, "MakeWeightZoneLossFactored"));

            excelGenerator.CreateHeaderRow(columnInfoList, 104);
        }
        /// <summary>
        /// DD data sheet columns: one row per room with area, existing and proposed lit area and
        /// their percentages, the ratio, the verdict and the calculation details.
        /// </summary>
        void DefineDDColumnHeaders()
        {
            var columnInfoList = new List<ColumnInfo>();
            var index = -1;
            columnInfoList.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columnInfoList.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columnInfoList.Add(new ColumnInfo(++index, 5, "Property Type"));
            columnInfoList.Add(new ColumnInfo(++index, 6, "Room Use"));

            columnInfoList.Add(new ColumnInfo(++index, 10, "Area"));
            columnInfoList.Add(new ColumnInfo(++index, 200, "Lit Area Existing"));
            columnInfoList.Add(new ColumnInfo(++index, 209, "Lit Area Existing %"));
            columnInfoList.Add(new ColumnInfo(++index, 201, "Lit Area Proposed"));
            columnInfoList.Add(new ColumnInfo(++index, 210, "Lit Area Proposed %"));
            columnInfoList.Add(new ColumnInfo(++index, 202, "Ratio"));
            columnInfoList.Add(new ColumnInfo(++index, 204, "MeetsTALDETEC"));
            columnInfoList.Add(new ColumnInfo(++index, 206, "DD Calculation Date"));
            columnInfoList.Add(new ColumnInfo(++index, 207, "DD Version"));
            columnInfoList.Add(new ColumnInfo(++index, 208, "DD Method"));

            excelGenerator.CreateHeaderRow(columnInfoList, 204);
        }
        /// <summary>
        /// Sets ReportName, opens the template and registers fonts. The name is built from an
        /// optional "Self Test-" prefix, then ProjectNo and a dash when ProjectNo is not blank,
        /// then ProjectName (or ModelName when ProjectName is blank), a dash, and calcType. For
        /// example, ProjectNo "P1", a blank ProjectName, ModelName "Tower" and calcType "DD" give
        /// "P1-Tower-DD".
        /// </summary>
        protected void OpenReport(string calcType, bool selfTest)
        {
            ReportName = selfTest ? "Self Test-" : "";
            ReportName += string.IsNullOrWhiteSpace(ProjectNo) ? "" : $"{ProjectNo}-";
            ReportName += $"{(string.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName)}-";
            ReportName += calcType;

            // The same ReportPath is later passed to SaveReport by each builder.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            // Default border and alignment for cells written after this point. The fonts that
            // follow are Lato at 10 to 12pt, plain and bold, in the colours the cell formats of
            // this class use, including summaryRowColor.
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            excelGenerator.InsertFont("Lato", 12, true, false, "FF000000");
            excelGenerator.InsertFont("Lato", 11, true, false, "FF000000");
            excelGenerator.InsertFont("Lato", 11, false, false, "FF000000");
            excelGenerator.InsertFont("Lato", 10, false, false, "FF00B050");
            excelGenerator.InsertFont("Lato", 10, false, false, "FFFF0000");
            excelGenerator.InsertFont("Lato", 10, true, false, "FF00B050");
            excelGenerator.InsertFont("Lato", 10, true, false, "FFFF0000");
            excelGenerator.InsertFont("Lato", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Lato", 10, false, false, "FF000000");

            excelGenerator.InsertFont("Lato", 10, false, false, summaryRowColor);
            excelGenerator.InsertFont("Lato", 10, true, false, summaryRowColor);
        }
        #endregion

        /// <summary>
        /// ARGB colour string shared by the summary fonts registered in OpenReport and by every
        /// summary cell format. Because it is static, it is set before the instance field
        /// initialisers above read it.
        /// </summary>
        private static string summaryRowColor = "FF00124B";

        /// <summary>
        /// Writes the building heading block. Three rows starting at the current one are merged
        /// across the print area, the name goes in the first of them with all borders, and two
        /// empty rows follow, so the block is three rows high. CreateROLEFZSummary's row arithmetic
        /// counts on this height.
        /// </summary>
        protected void AddBuildingNameRows(string buildingName)
        {
            excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex + 2, true);
            excelGenerator.StartCurrentDataRow();
            excelGenerator.AddDataToColumn(2, buildingName, buildingNameCF, CellBorder.ALL);
            excelGenerator.AppendCurrentDataRow();
            excelGenerator.InsertEmptyDataRow(2);
        }
        /// <summary>
        /// Builds the VSC-APSH workbook. Windows come from ents. With room sunlight on and no
        /// windows passed, they come from the windows of the rooms passed instead. Sheet 1 takes
        /// the window rows, sheet 2 the VSC summary and sheet 3 the APSH summary. With room
        /// sunlight on, two more sheets take the room VSC and room APSH summaries.
        /// </summary>
        void CreateVSCAPSH(List<ComputableEntity> ents)
        {
            var selfTest = SelfTest;
            SelfTest = false; // ignore selftest for VSC Windows report

            var vscSheetIndex = -1;
            var apshSheetIndex = -1;
            List<ComputableEntity> allRooms = null;
            var allWindows = ents.OfType<Window>().ToList();
            var calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report their windows.
            if (calcRoomSunlights && allWindows.HasNoElement())
                allWindows = GetAllWindows(ents.OfType<Room>().ToList());
            OpenReport("VSC-APSH", SelfTest);

            // The room summary sheets are copies of template sheets 2 and 3. The copies are taken
            // before those sheets are filled, so they start from the untouched template layout.
            // The returned indexes are kept for GetSheet and for the sheet list passed at the end.
            if (calcRoomSunlights)
            {
                var vscSheetName = excelGenerator.GetSheetName(2);
                vscSheetIndex = excelGenerator.DuplicateSheet(vscSheetName, $"Room {vscSheetName}");
                var apshSheetName = excelGenerator.GetSheetName(3);
                apshSheetIndex = excelGenerator.DuplicateSheet(apshSheetName, $"Room {apshSheetName}");
                // The room list is derived from the same windows the data rows are grouped from,
                // so the room APSH summary covers those rooms.
                allRooms = GetAllRooms(allWindows).ToComputableEntity();
            }
            excelGenerator.SetupNewSheet(1);
            DefineVSCAPSHColumnHeaders(calcRoomSunlights);
            // Writes the data rows and returns per-building results with their row ranges. Every
            // summary below reads them, so the summaries must run after this call.
            var building_results = CreateVSCAPSH(allWindows);

            excelGenerator.GetSheet(2); // VSCSummary
            CreateVSCSummary(building_results);
            excelGenerator.GetSheet(3); // APSH Summary
            // The APSH summary is handed ents as it came in. An empty list makes it write nothing,
            // and a list starting with a Room makes it relabel its headings for rooms.
            CreateAPSHSummary(ents, building_results, false);
            // Indexes of every sheet filled in this method, including the room summary copies when
            // they exist. They go to DeleteUnusedSheets once all the sheets are written.
            var deleteSheetIndexes = new List<int>() { 1, 2, 3 };
            if (calcRoomSunlights)
            {
                excelGenerator.GetSheet(vscSheetIndex); // Room VSC Summary
                CreateVSCRoomSummary(building_results);
                excelGenerator.GetSheet(apshSheetIndex); // Room APSH Summary
                CreateAPSHSummary(allRooms, building_results, true);
                deleteSheetIndexes.Add(vscSheetIndex);
                deleteSheetIndexes.Add(apshSheetIndex);
            }

            excelGenerator.DeleteUnusedSheets(deleteSheetIndexes.ToArray());
            excelGenerator.SaveReport(ReportPath);
            SelfTest = selfTest;
        }
        /// <summary>
        /// Builds the ROL workbook in square metres from the Room entries of the list, on template
        /// sheets 4 (data) and 5 (summary). OpenReport is passed false, so the "Self Test-" prefix
        /// is not added to its name.
        /// </summary>
        void CreateROL(List<ComputableEntity> rooms)
        {
            var allRooms = rooms.OfType<Room>().ToList();
            var calcType = "ROL";
            OpenReport(calcType, false);
            excelGenerator.SetupNewSheet(4); // ROL
            DefineROLColumnHeaders();

            // The first data row, the sheet name and a copy of the header map are captured before
            // any ROL rows are written. The EFZ summary is written later on sheet 5 and builds
            // cross-sheet formulas from them. Copying into a new Dictionary keeps the ROL keys and
            // letters apart from whatever HeaderRow holds after GetSheet moves to sheet 5.
            var beginRowIndex = excelGenerator.CurrentRowIndex;
            var sheetName = excelGenerator.GetCurrentSheetName();
            var headerRow = new Dictionary<int, ColumnInfo>(excelGenerator.HeaderRow);
            CreateROL(allRooms, false);

            excelGenerator.GetSheet(5); // ROLSummary
            CreateROLEFZSummary(allRooms, sheetName, beginRowIndex, headerRow);
            // Keeps the two ROL sheets passed here, then saves.
            excelGenerator.DeleteUnusedSheets(4, 5);
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// Builds the DD workbook with metre results, on template sheets 6 (data) and 7 (summary).
        /// SelfTest is held false while it runs and restored at the end, as in the VSC-APSH build.
        /// </summary>
        void CreateDD(List<ComputableEntity> rooms)
        {
            var selfTest = SelfTest;
            SelfTest = false; // ignore selftest for DD report
            var allRooms = rooms.OfType<Room>().ToList();
            OpenReport("DD", SelfTest);
            var ddResults = CalculationResults.GetInstance(CalculationType.DD, Regulations.TALDETEC, "meter");
            excelGenerator.SetupNewSheet(6); //DNC & DF
            if (SelfTest)
            {
                excelGenerator.SetCellValue("Report Title: Daylight Distribution Analysis - Proposed Scheme <Report Title>", "A5");
            }

            DefineDDColumnHeaders();
            // The per-building results returned here are the only input CreateDDSummary counts
            // from.
            var building_results = CreateDD(allRooms, ddResults);

            excelGenerator.GetSheet(7); // DDSummary
            CreateDDSummary(allRooms, building_results);
            excelGenerator.DeleteUnusedSheets(6, 7);
            excelGenerator.SaveReport(ReportPath);
            SelfTest = selfTest;
        }

        #region VSC AND APSH

        /// <summary>
        /// Writes the VSC-APSH data rows. Windows are grouped by building, floor and room, and each
        /// window takes two rows, existing then proposed, so a room with n windows spans 2n rows.
        /// Window results go into the BuildingResult lists once per window id, and room sunlight
        /// results once per room. When IgnoreNorthFace is set, north-facing windows, and rooms
        /// whose windows all face north, show "*North" and stay out of the sunlight counts.
        /// </summary>
        List<BuildingResult> CreateVSCAPSH(List<Window> windows)
        {
            var vscResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.TALDETEC, "meter");
            var apshResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.TALDETEC, "meter");
            var winAPSHResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.TALDETEC, "meter");
            var headerRow = excelGenerator.HeaderRow;

            var group_byBuilding = windows.GroupBy(groupWindowsByBuildingName);
            var building_results = new List<BuildingResult>();
            var exludeNorthFacing = ProjectDetails.Instance.IgnoreNorthFace;
            var calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            // numberFormat has no border. fontBoldCF carries hairline borders and is the starting
            // format of every data row here.
            var numberFormat = new CellFormatM()
            {
                Font = "Lato",
                FontSize = 10,
            };
            var fontBoldCF = new CellFormatM()
            {
                Font = "Lato",
                FontSize = 10,
                CellBorder = new CellBorderM(true, BorderStyles.Hairline, "FF000000"),
            };
            // Column keys that end a section get a thin right border to separate the blocks:
            // window ref, window VSC verdict, room VSC verdict, winter window verdict and winter
            // room verdict. The bottom variants add a thin bottom edge, which closes the last
            // window of a room. Each variant is built with the copy constructor from the one
            // before it.
            var bordersIndexes = new List<int>() { 7, 604, 612, 1004, 5104 };
            var rightBorderCFs = new Dictionary<int, CellFormatM>();
            var bottomBorderCFs = new Dictionary<int, CellFormatM>();
            foreach (var index in bordersIndexes)
            {
                var cf = new CellFormatM(fontBoldCF);
                cf.CellBorder.RightStyle = BorderStyles.Thin;
                rightBorderCFs[index] = cf;

                var cf2 = new CellFormatM(cf);
                cf2.CellBorder.BottomStyle = BorderStyles.Thin;
                bottomBorderCFs[index] = cf2;
            }
            // Each building group is processed in full before the next one starts: heading rows
            // first, then its floors, rooms and windows, filling its own BuildingResult.
            foreach (var building_grp in group_byBuilding)
            {
                var buildingWindows = building_grp.ToList();
                // The heading uses the first window's BuildingName; a group from GroupBy is never
                // empty.
                AddBuildingNameRows(buildingWindows[0].BuildingName);
                // Window id keys seen in this building, compared case-insensitively. A second
                // window with the same key still gets its two rows but adds nothing more to the
                // summary lists. The set is recreated for each building.
                var winIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var cRes = new BuildingResult(buildingWindows[0].BuildingName, new List<CalculationType>() { CalculationType.VSC, CalculationType.APSH, CalculationType.WinAPSH, CalculationType.RoomAPSH, CalculationType.RoomAPSH_WP });
                building_results.Add(cRes);
                // FirstRowIndex is the first row after the heading. LastRowIndex is moved to the
                // end of each floor, so together they give the room VSC summary's COUNTIF range
                // over all of this building's rows.
                cRes.FirstRowIndex = excelGenerator.CurrentRowIndex;
                foreach (var floor_grp in buildingWindows.GroupBy(groupWindowsByFloorName))
                {
                    var floorWindows = floor_grp.ToList();
                    var beginFloorRowIndex = excelGenerator.CurrentRowIndex;
                    foreach (var room_grp in floorWindows.GroupBy(groupWindowsByRoomName))
                    {
                        var winsByRoomDict = room_grp.ToList();
                        var room = winsByRoomDict[0].Room;
                        // The whole room's sunlight is set aside only when IgnoreNorthFace is set
                        // and every window in it faces north. Single north-facing windows are
                        // handled per window further down.
                        var ignoreApsh = exludeNorthFacing && AreAllWindowsInRoomNorthFacing(room);
                        var beginRowIndex = excelGenerator.CurrentRowIndex;
                        string roomApsxExConcat = "";
                        string roomApsxPrConcat = "";
                        string apshClac = "";
                        string apshExClac = "";
                        // Room sunlight results are fetched for the room, not for a window: the
                        // annual one from the APSH set and the winter one from the WPSH set. Each
                        // carries Existing and Proposed values, which are written to key 5000
                        // (annual) and key 5100 (winter).
                        var existingWinHrRes = apshResults.GetResults(room) as PSHResultDetails;
                        var proposedWinHrRes = winAPSHResults.GetResults(room) as PSHResultDetails;

                        // Both are added together so the two room lists grow in step;
                        // CreateAPSHSummary pairs them by index.
                        if (!ignoreApsh)
                        {
                            cRes.EntitiesResults[CalculationType.RoomAPSH].Add(existingWinHrRes);
                            cRes.EntitiesResults[CalculationType.RoomAPSH_WP].Add(proposedWinHrRes);
                        }

                        // roomRowOffset counts the room rows written so far. The room proposed VSC
                        // and sunlight values go on the row where it equals the window count,
                        // which is row beginRowIndex + n, the top of the lower half of the room.
                        var roomRowOffset = 0;
                        // exRowIndex and prRowIndex follow each window's existing and proposed
                        // rows, stepping by 2, so the first loop can write cell references before
                        // those rows exist. Area (key 11) and the use flag (617) are filled only
                        // on the existing row, so both weighted sums read them from exRowIndex.
                        var exRowIndex = excelGenerator.CurrentRowIndex;
                        var prRowIndex = excelGenerator.CurrentRowIndex + 1;
                        var roomWinExorPrIndex = headerRow[600].Letter;
                        var winApshExIndex = headerRow[11].Letter;
                        var roomUserForRoomVSCIndex = headerRow[617].Letter;
                        // First pass, which only builds formula text. With one window, the room
                        // value is a plain reference to that window's VSC cell. With several, it
                        // is an area-weighted sum of VSC × area × --(flag="yes"), where -- turns
                        // TRUE/FALSE into 1/0 and the text comparison ignores case, so the written
                        // "YES" counts. Two windows at 30 and 20 with areas 2 and 1 give (60 + 20)
                        // / (2 + 1) = 26.666…, which is then rounded to RoundingPrecision.
                        for (int i = 0; i < winsByRoomDict.Count; i++)
                        {
                            if (winsByRoomDict.Count == 1)
                            {
                                // A window whose existing or proposed VSC is -1 (N/R) is left out, as in the room sum below.
                                roomApsxExConcat = winsByRoomDict[i].SkyComponents[0] != -1 ? $"{roomWinExorPrIndex}{exRowIndex}" : "";
                                roomApsxPrConcat = winsByRoomDict[i].SkyComponents[1] != -1 ? $"{roomWinExorPrIndex}{prRowIndex}" : "";
                            }
                            else
                            {
                                var tmpWin = winsByRoomDict.ElementAt(i);
                                // A sky component of -1 leaves that window out of the existing sum
                                // (index 0) or the proposed sum (index 1). Each sum has its own weight
                                // denominator: apshExClac the existing one, apshClac the proposed one.
                                if (tmpWin.SkyComponents[0] != -1)
                                {
                                    if (i > 0)
                                    {
                                        roomApsxExConcat += "+";
                                        apshExClac += "+";
                                    }
                                    roomApsxExConcat += $"({roomWinExorPrIndex}{exRowIndex} * {winApshExIndex}{exRowIndex} * --({roomUserForRoomVSCIndex}{exRowIndex}=\"yes\"))";
                                    // The existing sum's own weight denominator, as apshClac is the proposed one.
                                    apshExClac += $"({winApshExIndex}{exRowIndex} * --({roomUserForRoomVSCIndex}{exRowIndex}=\"yes\"))";
                                }
                                if (tmpWin.SkyComponents[1] != -1)
                                {
                                    if (i > 0)
                                    {
                                        roomApsxPrConcat += "+";
                                        apshClac += "+";
                                    }
                                    roomApsxPrConcat += $"({roomWinExorPrIndex}{prRowIndex} * {winApshExIndex}{exRowIndex} * --({roomUserForRoomVSCIndex}{exRowIndex}=\"yes\"))";
                                    apshClac += $"({winApshExIndex}{exRowIndex} * --({roomUserForRoomVSCIndex}{exRowIndex}=\"yes\"))";
                                }
                            }
                            exRowIndex += 2;
                            prRowIndex += 2;
                        }

                        // Second pass, which writes the rows: window i's existing row, then its
                        // proposed row.
                        for (int i = 0; i < winsByRoomDict.Count; i++)
                        {
                            var currWin = winsByRoomDict[i];
                            var currRowIndex = excelGenerator.CurrentRowIndex;
                            var ignoreWinAPSH = exludeNorthFacing && currWin.IsNorthFacing;

                            // Existing row. Floor, window name and description go on every
                            // window's row; the window name takes the right-border format that
                            // closes the identity block.
                            excelGenerator.StartCurrentDataRow(fontBoldCF);
                            excelGenerator.AddDataToColumn(2, currWin.FloorName);
                            excelGenerator.AddDataToColumn(7, currWin.Name, rightBorderCFs[7]);
                            excelGenerator.AddDataToColumn(8, currWin.Description);
                            // Room fields go on the first window's row only. Columns 3 and 6 are
                            // merged over the room's rows after the loop.
                            if (i == 0)
                            {
                                excelGenerator.AddDataToColumn(3, currWin.RoomName);
                                excelGenerator.AddDataToColumn(4, currWin.Room == null ? "No Room" : currWin.Room.Description);
                                excelGenerator.AddDataToColumn(5, currWin.Room == null ? "No Room" : currWin.Room.PropertyType.ToString());
                                excelGenerator.AddDataToColumn(6, currWin.Room == null ? "No Room" : currWin.Room.RoomType);
                            }

                            // Window results. The APSH and WPSH results are cast to
                            // PSHResultDetails so their AnnualLoss and PassingCriteria can be
                            // read.
                            var vscResD = vscResults.GetResults(currWin);
                            var apshResD = apshResults.GetResults(currWin) as PSHResultDetails;
                            var winApshResD = winAPSHResults.GetResults(currWin) as PSHResultDetails;

                            // HandleId is the duplicate key. When it is blank, SerializableId is
                            // used instead, taken with the link for a linked window (ids are per document).
                            var windowIdKey = string.IsNullOrWhiteSpace(currWin.Id.HandleId) ? (currWin.IsFromLinkedModel ? currWin.LinkedModelId + ":" : "") + currWin.Id.SerializableId : currWin.Id.HandleId;
                            if (!winIds.Contains(windowIdKey))
                            {
                                // VSC is counted for every first-seen window. Annual and winter
                                // sunlight are counted only when the window is not set aside as
                                // north-facing, and always as a pair, which keeps the two lists
                                // index-aligned.
                                cRes.EntitiesResults[CalculationType.VSC].Add(vscResD);
                                if (!ignoreWinAPSH)
                                {
                                    cRes.EntitiesResults[CalculationType.APSH].Add(apshResD);
                                    cRes.EntitiesResults[CalculationType.WinAPSH].Add(winApshResD);
                                }
                                winIds.Add(windowIdKey);
                            }

                            // The scenario label and the existing VSC use the existing colour.
                            // Ratio and verdict are written once per window because these columns
                            // are merged over its two rows.
                            excelGenerator.AddDataToColumn(51, "Existing", null, CellBorder.None, -1, "FFFF0000");

                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResD.Existing), null, CellBorder.None, -1, "FFFF0000");
                            excelGenerator.AddDataToColumn(602, CreateCellValue(vscResD.Ratio));
                            excelGenerator.AddDataToColumn(604, vscResD.YesOrNoText, rightBorderCFs[604]);

                            // A north-facing window with IgnoreNorthFace set gets "*North" in its
                            // sunlight value, ratio and verdict cells and blank passing-criteria
                            // and both-criteria cells.
                            if (ignoreWinAPSH)
                            {
                                excelGenerator.AddDataToColumn(700, "*North", null, CellBorder.None, 0, "FFFF0000");
                                excelGenerator.AddDataToColumn(702, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(704, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1000, "*North", null, CellBorder.None, 0, "FFFF0000");
                                excelGenerator.AddDataToColumn(1002, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1004, "*North", rightBorderCFs[1004], CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(705, "*North", numberFormat, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(709, "", numberFormat);
                                excelGenerator.AddDataToColumn(1009, "", numberFormat);
                                excelGenerator.AddDataToColumn(710, "", numberFormat);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshResD.Existing), null, CellBorder.None, -1, "FFFF0000");
                                excelGenerator.AddDataToColumn(702, CreateCellValue(apshResD.Ratio));
                                excelGenerator.AddDataToColumn(704, apshResD.YesOrNoText);
                                excelGenerator.AddDataToColumn(1000, CreateCellValue(winApshResD.Existing), null, CellBorder.None, -1, "FFFF0000");
                                excelGenerator.AddDataToColumn(1002, CreateCellValue(winApshResD.Ratio));
                                excelGenerator.AddDataToColumn(1004, winApshResD.YesOrNoText, rightBorderCFs[1004]);

                                // Annual loss is "N/A" when either the existing or the proposed
                                // APSH is negative; otherwise it is the AnnualLoss number. The
                                // cast to object lets both branches of the conditional share one
                                // type.
                                excelGenerator.AddDataToColumn(705, apshResD.Existing < 0 || apshResD.Proposed < 0 ? "N/A" : (object)apshResD.AnnualLoss, numberFormat);
                                excelGenerator.AddDataToColumn(709, apshResD.PassingCriteria, numberFormat);
                                excelGenerator.AddDataToColumn(1009, winApshResD.PassingCriteria, numberFormat);
                                // Both-criteria formula: YES only when the annual verdict (704)
                                // and the winter verdict (1004) on this row both read YES. Those
                                // cells are merged over the window's two rows, and the formula
                                // points at the top cell, which holds the value.
                                var apsh_winApshFormula = $"=IF(AND({headerRow[704].Letter}{excelGenerator.CurrentRowIndex}=\"YES\",{headerRow[1004].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"),\"YES\",\"NO\")";
                                excelGenerator.AddDataToColumn(710, apsh_winApshFormula, numberFormat);
                            }
                            excelGenerator.AddDataToColumn(9, currWin.GetOrientationInfo(true, true, true));
                            excelGenerator.AddDataToColumn(11, currWin.Area);
                            // Each window starts with YES in Use for Room VSC. Changing it in the
                            // workbook to anything other than yes drops that window from both
                            // weighted room sums and from their weights.
                            excelGenerator.AddDataToColumn(617, "YES");
                            excelGenerator.AddDataToColumn(606, vscResD.CalcDateTime, numberFormat);
                            excelGenerator.AddDataToColumn(607, vscResD.Version, numberFormat);
                            excelGenerator.AddDataToColumn(608, vscResD.CalcMethod, numberFormat);
                            excelGenerator.AddDataToColumn(706, apshResD.CalcDateTime, numberFormat);
                            excelGenerator.AddDataToColumn(707, apshResD.Version, numberFormat);
                            excelGenerator.AddDataToColumn(708, apshResD.CalcMethod, numberFormat);

                            // Room VSC and room sunlight results go on the first window's row.
                            // Later windows' rows only carry the right-border cells, since those
                            // columns are merged over the room.
                            if (calcRoomSunlights)
                            {
                                if (i == 0)
                                {
                                    // Three cases for the room existing VSC. No contributing
                                    // window gives "N/A". One window gives "=" plus the plain
                                    // reference, because apshExClac stays empty in the
                                    // single-window branch. Several windows give the rounded
                                    // weighted average.
                                    var roomVSCEx = roomApsxExConcat;
                                    if (string.IsNullOrWhiteSpace(roomVSCEx))
                                        roomVSCEx = "N/A";
                                    else if (string.IsNullOrWhiteSpace(apshExClac))
                                        roomVSCEx = $"={roomVSCEx}";
                                    else
                                        roomVSCEx = $"=ROUND(({roomVSCEx}) / ({apshExClac}), {RoundingPrecision})";
                                    excelGenerator.AddDataToColumn(609, roomVSCEx, null, CellBorder.None, 2, "FFFF0000");
                                    // Room Pr/Ex divides the room proposed VSC (key 609 at row
                                    // beginRowIndex + n) by the room existing VSC on this row. The
                                    // result is 0 when either is "N/A", 1 when the existing value
                                    // is 0, and otherwise the rounded ratio, for example 20 / 25 =
                                    // 0.8.
                                    var aboveRowRatioConcat = $"{headerRow[609].Letter}{excelGenerator.CurrentRowIndex}";
                                    var passCriteria = $"{headerRow[609].Letter}{beginRowIndex + winsByRoomDict.Count}";
                                    var roomPrEx = $"=IF(OR({passCriteria}=\"N/A\", {aboveRowRatioConcat}=\"N/A\"), 0, IF({aboveRowRatioConcat}=0, 1, ROUND({passCriteria}/{aboveRowRatioConcat}, {RoundingPrecision})))";

                                    // Room verdict is YES when the room proposed VSC reaches the
                                    // VSC criterion's PassTarget, or when Room Pr/Ex reaches its
                                    // RatioTarget.
                                    var pass = $"=IF(OR({headerRow[609].Letter}{beginRowIndex + winsByRoomDict.Count} >={vscResults.Criterion.PassTarget}, {headerRow[611].Letter}{excelGenerator.CurrentRowIndex} >= {vscResults.Criterion.RatioTarget}), \"YES\", \"NO\")";
                                    excelGenerator.AddDataToColumn(611, roomPrEx, null, CellBorder.None, 2);
                                    // With no proposed window VSC the room's proposed 609 is "N/A", which ">=" reads as
                                    // above any number; such a room gets no verdict, as the VSC results give.
                                    excelGenerator.AddDataToColumn(612, string.IsNullOrWhiteSpace(roomApsxPrConcat) ? "N/A" : pass, rightBorderCFs[612], CellBorder.None, 0);

                                    // When the whole room's sunlight is set aside, its sunlight
                                    // block shows "*North" placeholders. Otherwise it shows the
                                    // annual and winter existing values, ratios and verdicts, the
                                    // annual loss ("N/A" when either value is negative), the
                                    // passing criteria and a formula giving YES only when both
                                    // room verdicts are YES.
                                    if (ignoreApsh)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, 0, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5002, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5004, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, 0, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5102, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5104, "*North", rightBorderCFs[5104], CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5005, "*North", numberFormat, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5009, "", numberFormat);
                                        excelGenerator.AddDataToColumn(5109, "", numberFormat);
                                        excelGenerator.AddDataToColumn(5010, "", numberFormat);
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000, CreateCellValue(existingWinHrRes.Existing), null, CellBorder.None, -1, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5002, CreateCellValue(existingWinHrRes.Ratio));
                                        excelGenerator.AddDataToColumn(5004, existingWinHrRes.YesOrNoText);
                                        excelGenerator.AddDataToColumn(5100, CreateCellValue(proposedWinHrRes.Existing), null, CellBorder.None, -1, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5102, CreateCellValue(proposedWinHrRes.Ratio));
                                        excelGenerator.AddDataToColumn(5104, proposedWinHrRes.YesOrNoText, rightBorderCFs[5104]);

                                        excelGenerator.AddDataToColumn(5005, existingWinHrRes.Existing < 0 || existingWinHrRes.Proposed < 0 ? "N/A" : (object)existingWinHrRes.AnnualLoss, numberFormat);
                                        excelGenerator.AddDataToColumn(5009, existingWinHrRes.PassingCriteria, numberFormat);
                                        excelGenerator.AddDataToColumn(5109, proposedWinHrRes.PassingCriteria, numberFormat);
                                        var apshExEx_PrEx = $"=IF(AND({headerRow[5004].Letter}{excelGenerator.CurrentRowIndex}=\"YES\",{headerRow[5104].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"),\"YES\",\"NO\")";
                                        excelGenerator.AddDataToColumn(5010, apshExEx_PrEx, numberFormat);
                                    }
                                }
                                else
                                {
                                    // These two cells sit inside the room-wide merges. Writing
                                    // them empty with the right-border format keeps the section
                                    // edge drawn on every row.
                                    excelGenerator.AddDataToColumn(612, "", rightBorderCFs[612]);
                                    excelGenerator.AddDataToColumn(5104, "", rightBorderCFs[5104]);
                                }

                                // This branch is reached when the room has an even window count n:
                                // offset 2i equals n on the existing row of window n/2. The room
                                // proposed VSC and proposed sunlight values are written here; odd
                                // counts are handled in the proposed-row branch below. With 2
                                // windows from row 20 (rows 20 to 23), they land on row 22.
                                if (roomRowOffset == winsByRoomDict.Count)
                                {
                                    var roomVSCPr = roomApsxPrConcat;
                                    if (string.IsNullOrWhiteSpace(roomVSCPr))
                                        roomVSCPr = "N/A";
                                    else if (string.IsNullOrWhiteSpace(apshClac))
                                        roomVSCPr = $"={roomVSCPr}";
                                    else
                                        roomVSCPr = $"=ROUND(({roomVSCPr}) / ({apshClac}), {RoundingPrecision})";
                                    excelGenerator.AddDataToColumn(609, roomVSCPr, null, CellBorder.None, 2, "FF00B050");

                                    if (ignoreApsh)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, -1, "FF00B050");
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000, CreateCellValue(existingWinHrRes.Proposed), null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, CreateCellValue(proposedWinHrRes.Proposed), null, CellBorder.None, -1, "FF00B050");
                                    }
                                }
                            }
                            roomRowOffset++;
                            excelGenerator.AppendCurrentDataRow();

                            // Proposed row. It starts from a copy of fontBoldCF, and the room's
                            // last window gets a thin bottom border that closes off the room.
                            var fcAll = new CellFormatM(fontBoldCF);
                            if (i == winsByRoomDict.Count - 1)
                                fcAll.CellBorder.BottomStyle = BorderStyles.Thin;
                            excelGenerator.StartCurrentDataRow(fcAll);

                            // Section-end columns take the bottom-and-right format on the last
                            // window and the right-only format otherwise.
                            if (i == winsByRoomDict.Count - 1)
                            {
                                excelGenerator.AddDataToColumn(7, "", bottomBorderCFs[7]);
                                excelGenerator.AddDataToColumn(604, "", bottomBorderCFs[604]);
                                excelGenerator.AddDataToColumn(612, "", bottomBorderCFs[612]);
                                excelGenerator.AddDataToColumn(1004, "", bottomBorderCFs[1004]);
                                excelGenerator.AddDataToColumn(5104, "", bottomBorderCFs[5104]);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(7, "", rightBorderCFs[7]);
                                excelGenerator.AddDataToColumn(604, "", rightBorderCFs[604]);
                                excelGenerator.AddDataToColumn(612, "", rightBorderCFs[612]);
                                excelGenerator.AddDataToColumn(1004, "", rightBorderCFs[1004]);
                                excelGenerator.AddDataToColumn(5104, "", rightBorderCFs[5104]);
                            }
                            // The scenario label and the proposed VSC and sunlight values use the
                            // proposed colour. A north-facing window set aside shows "*North"
                            // instead of its sunlight values.
                            excelGenerator.AddDataToColumn(51, "Proposed", null, CellBorder.None, -1, "FF00B050");
                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResD.Proposed), null, CellBorder.None, -1, "FF00B050");
                            if (ignoreWinAPSH)
                            {
                                excelGenerator.AddDataToColumn(700, "*North", null, CellBorder.None, 0, "FF00B050");
                                excelGenerator.AddDataToColumn(1000, "*North", null, CellBorder.None, 0, "FF00B050");
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshResD.Proposed), null, CellBorder.None, -1, "FF00B050");
                                excelGenerator.AddDataToColumn(1000, CreateCellValue(winApshResD.Proposed), null, CellBorder.None, -1, "FF00B050");
                            }

                            // The odd-count case: offset 2i+1 equals n on the proposed row of
                            // window (n-1)/2. With 3 windows from row 20 (rows 20 to 25), the room
                            // proposed values land on row 23, right after the three rows merged
                            // for the existing value. With n = 1 this is the window's own proposed
                            // row.
                            if (roomRowOffset == winsByRoomDict.Count)
                            {
                                if (calcRoomSunlights)
                                {
                                    var roomVSCPr = roomApsxPrConcat;
                                    if (string.IsNullOrWhiteSpace(roomVSCPr))
                                        roomVSCPr = "N/A";
                                    else if (string.IsNullOrWhiteSpace(apshClac))
                                        roomVSCPr = $"={roomVSCPr}";
                                    else
                                        roomVSCPr = $"=ROUND(({roomVSCPr}) / ({apshClac}), {RoundingPrecision})";
                                    excelGenerator.AddDataToColumn(609, roomVSCPr, null, CellBorder.None, 2, "FF00B050");

                                    if (ignoreApsh)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, 0, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, 0, "FF00B050");
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000, CreateCellValue(existingWinHrRes.Proposed), null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, CreateCellValue(proposedWinHrRes.Proposed), null, CellBorder.None, -1, "FF00B050");
                                    }
                                }
                            }
                            roomRowOffset++;
                            excelGenerator.AppendCurrentDataRow();
                            // Per-window merges over its two rows: window ref and the VSC, annual
                            // and winter ratios and verdicts, so each shows once per window.
                            excelGenerator.MergeCells(7, currRowIndex, 7, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(602, currRowIndex, 602, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(604, currRowIndex, 604, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(702, currRowIndex, 702, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(704, currRowIndex, 704, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(1002, currRowIndex, 1002, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(1004, currRowIndex, 1004, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        }
                        // Per-room merges over all 2n rows: room ref, room use, and the room VSC
                        // and room sunlight ratios and verdicts.
                        excelGenerator.MergeCells(3, beginRowIndex, 3, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(6, beginRowIndex, 6, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(611, beginRowIndex, 611, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(612, beginRowIndex, 612, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(5002, beginRowIndex, 5002, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(5004, beginRowIndex, 5004, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(5102, beginRowIndex, 5102, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(5104, beginRowIndex, 5104, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        // With several windows, the room existing values are merged over the top n
                        // rows and the proposed values over the bottom n. With one window, each
                        // value already fills its own row.
                        if (winsByRoomDict.Count > 1)
                        {
                            excelGenerator.MergeCells(609, beginRowIndex, 609, beginRowIndex + winsByRoomDict.Count - 1, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(609, beginRowIndex + winsByRoomDict.Count, 609, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);

                            excelGenerator.MergeCells(5000, beginRowIndex, 5000, beginRowIndex + winsByRoomDict.Count - 1, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5000, beginRowIndex + winsByRoomDict.Count, 5000, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);

                            excelGenerator.MergeCells(5100, beginRowIndex, 5100, beginRowIndex + winsByRoomDict.Count - 1, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5100, beginRowIndex + winsByRoomDict.Count, 5100, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        }
                        excelGenerator.AddOutlineBorder(51, beginRowIndex, 604, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    }
                    // Floor ref is merged over all the floor's rows. LastRowIndex is updated after
                    // each floor, so it ends on the building's last row.
                    excelGenerator.MergeCells(2, beginFloorRowIndex, 2, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                    cRes.LastRowIndex = excelGenerator.PreviousRowIndex;
                }
            }

            // Writes the rows built above to the sheet between the generator's start and end
            // column letters, passing TagsToReplaceByValue.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            return building_results;
        }
        /// <summary>
        /// Writes one summary row per building that has results, then a total row. The columns are:
        /// name, number tested, annual passes, annual pass share and annual fails; winter passes,
        /// share and fails; both passing and its share; and fails in either. isRoomApsh selects the
        /// room lists (RoomAPSH, RoomAPSH_WP) instead of the window lists (APSH, WinAPSH). An empty
        /// ents list writes nothing.
        /// </summary>
        void CreateAPSHSummary(List<ComputableEntity> ents, List<BuildingResult> buildingResults, bool isRoomApsh)
        {
            if (ents.HasNoElement())
                return;
            var beginColumnIndex = 0;
            // The first row number is taken from the template's column A. startRowIndex moves down
            // one for each written row and ends on the total row's index.
            var beginRowIndex = excelGenerator.GetStartingRowNumber("A");
            var startRowIndex = beginRowIndex;
            var columns = 11;
            var rowList = new List<RowM>();
            // Zero-based columns that close a group get Thick in the third border-style position;
            // the rest get Thin.
            var borderedColumns = new List<int>() { 0, 1, 4, 7, 10 };
            foreach (var building_res in buildingResults)
            {
                var calcResults = building_res.EntitiesResults[isRoomApsh ? CalculationType.RoomAPSH : CalculationType.APSH];
                var wpCalcResults = building_res.EntitiesResults[isRoomApsh ? CalculationType.RoomAPSH_WP : CalculationType.WinAPSH];
                // A building with no results, for example one whose windows are all north-facing
                // and set aside, writes no row. startRowIndex does not move for it, so the rows
                // stay contiguous.
                if (calcResults.Count == 0)
                    continue;
                var name = building_res.Name;
                var row = new RowM(columns);
                var row_cells = row.Cells;
                for (int i = 0; i < columns; ++i)
                {
                    row_cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                    row_cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, bs, BorderStyles.Hairline);
                }
                row.AddCellContent(0, name, 0);
                row.AddCellContent(1, calcResults.Count);
                row.AddCellContent(2, calcResults.Count(rd => rd.PassOrFail == 1));
                // Shares guard against a zero count with IF(B=0,0,C/B): with 8 tested and 6
                // passing the cell gives 0.75. A PassOrFail other than 1 or 0 counts in neither
                // the pass nor the fail column.
                row.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                row.AddCellContent(4, calcResults.Count(rd => rd.PassOrFail == 0));
                row.AddCellContent(5, wpCalcResults.Count(rd => rd.PassOrFail == 1));
                row.AddCellContent(6, $"=IF(B{startRowIndex}=0,0,F{startRowIndex}/B{startRowIndex})", 9);
                row.AddCellContent(7, wpCalcResults.Count(rd => rd.PassOrFail == 0));
                var bothYes = 0;
                // The both-pass count pairs the two lists by index. That works because
                // CreateVSCAPSH adds to both lists together, in the same order.
                for (int i = 0; i < calcResults.Count; ++i)
                {
                    if (calcResults[i].PassOrFail == 1 && wpCalcResults[i].PassOrFail == 1)
                        ++bothYes;
                }
                row.AddCellContent(8, bothYes);
                row.AddCellContent(9, $"=IF(B{startRowIndex}=0,0,I{startRowIndex}/B{startRowIndex})", 9);
                // Fails-either counts the windows failing (== 0) annual or winter, as E and H do: one with no
                // verdict (N/A) is no fail.
                row.AddCellContent(10, calcResults.Where((rd, i) => rd.PassOrFail == 0 || wpCalcResults[i].PassOrFail == 0).Count());
                rowList.Add(row);
                ++startRowIndex;
            }
            // The total row holds SUMs over the building rows, and its shares are recomputed from
            // the totals on its own row rather than averaged. With building rows 5 and 6, the
            // total is row 7, B7 = SUM(B5:B6) and D7 = C7/B7.
            if (rowList.Count > 0)
            {
                var totalRow = new RowM(columns);
                for (int i = 0; i < columns; ++i)
                {
                    totalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                    totalRow.Cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, bs, BorderStyles.Thin);
                }
                totalRow.AddCellContent(0, "Total", 0);
                totalRow.AddCellContent(1, $"=SUM(B{beginRowIndex}:B{startRowIndex - 1})");
                totalRow.AddCellContent(2, $"=SUM(C{beginRowIndex}:C{startRowIndex - 1})");
                totalRow.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                totalRow.AddCellContent(4, $"=SUM(E{beginRowIndex}:E{startRowIndex - 1})");
                totalRow.AddCellContent(5, $"=SUM(F{beginRowIndex}:F{startRowIndex - 1})");
                totalRow.AddCellContent(6, $"=IF(B{startRowIndex}=0,0,F{startRowIndex}/B{startRowIndex})", 9);
                totalRow.AddCellContent(7, $"=SUM(H{beginRowIndex}:H{startRowIndex - 1})");
                totalRow.AddCellContent(8, $"=SUM(I{beginRowIndex}:I{startRowIndex - 1})");
                totalRow.AddCellContent(9, $"=IF(B{startRowIndex}=0,0,I{startRowIndex}/B{startRowIndex})", 9);
                totalRow.AddCellContent(10, $"=SUM(K{beginRowIndex}:K{startRowIndex - 1})");
                rowList.Add(totalRow);
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(beginColumnIndex)}{beginRowIndex}");

                // When the list handed in starts with a Room, the template headings are relabelled
                // for rooms.
                if (ents[0] is Room)
                {
                    excelGenerator.SetCellValue("Number of Rooms Tested", $"B2");
                    excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", $"C3");
                    excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", $"F3");
                    excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", $"E3");
                    excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", $"H3");
                }

                var col = "K";
                // The print area runs from A1 to column K of the total row.
                excelGenerator.SetPagePrintArea("$A$1", $"${col}${startRowIndex}");
            }
        }
        /// <summary>
        /// VSC summary per building: windows tested, passes and pass share. With NeighbourTest it
        /// adds failing windows in three loss bands, where loss is 1 - Ratio: [0.2, 0.3), [0.3,
        /// 0.4) and [0.4, 1.001). The top bound is above 1 so that a ratio of 0 (loss 1) still
        /// falls in the last band. A ratio of 0.65 gives a loss of 0.35, counted in column F.
        /// </summary>
        void CreateVSCSummary(List<BuildingResult> buildingResults)
        {
            var beginColumnIndex = 0;
            var beginRowIndex = excelGenerator.GetStartingRowNumber("A");
            var startRowIndex = beginRowIndex;
            var columns = 7;
            var rowList = new List<RowM>();
            var neigbourhoodFactors = new double[] { 0.2, 0.3, 0.4, 1.001 };
            // skippedColumns are one-based, checked with i + 1. In self test, zero-based cells 4
            // to 6 (band columns E to G) get no format and are hidden at the end.
            var skippedColumns = SelfTest ? new HashSet<int>() { 5, 6, 7 } : new HashSet<int>();
            var borderedColumns = new List<int>() { 0, 1, 3, 6 };
            foreach (var ctRes in buildingResults)
            {
                var row = new RowM(columns);
                var row_cells = row.Cells;
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                    {
                        row_cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                        row_cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, bs, BorderStyles.Hairline);
                    }
                }
                var vscResults = ctRes.EntitiesResults[CalculationType.VSC];
                row.AddCellContent(0, ctRes.Name, 0);
                row.AddCellContent(1, vscResults.Count);
                row.AddCellContent(2, vscResults.Count(rd => rd.PassOrFail == 1));
                row.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);

                if (NeighbourTest)
                {
                    for (int neigI = 0; neigI < neigbourhoodFactors.Length - 1; ++neigI)
                    {
                        var minFactor = neigbourhoodFactors[neigI];
                        var maxFactor = neigbourhoodFactors[neigI + 1];
                        row.AddCellContent(4 + neigI, vscResults.Count(rd => rd.PassOrFail == 0 && (1 - rd.Ratio) >= minFactor && (1 - rd.Ratio) < maxFactor));
                    }
                }

                rowList.Add(row);
                ++startRowIndex;
            }
            if (rowList.Count > 0)
            {
                var totalRow = new RowM(columns);
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                    {
                        totalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                        totalRow.Cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, bs, BorderStyles.Thin);
                    }
                }
                totalRow.AddCellContent(0, "Total", 0);
                totalRow.AddCellContent(1, $"=SUM(B{beginRowIndex}:B{startRowIndex - 1})");
                totalRow.AddCellContent(2, $"=SUM(C{beginRowIndex}:C{startRowIndex - 1})");
                totalRow.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                if (NeighbourTest)
                {
                    totalRow.AddCellContent(4, $"=SUM(E{beginRowIndex}:E{startRowIndex - 1})");
                    totalRow.AddCellContent(5, $"=SUM(F{beginRowIndex}:F{startRowIndex - 1})");
                    totalRow.AddCellContent(6, $"=SUM(G{beginRowIndex}:G{startRowIndex - 1})");
                }
                rowList.Add(totalRow);

                // In self test the print area stops at D, before the hidden band columns.
                var col = SelfTest ? "D" : "G";
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(beginColumnIndex)}{beginRowIndex}");
                excelGenerator.SetPagePrintArea("$A$1", $"${col}${startRowIndex}");
                excelGenerator.HideColumnsByIndex(skippedColumns);
            }
        }

        /// <summary>
        /// Room VSC summary. Instead of counting results in memory, it writes COUNTIF and COUNTIFS
        /// formulas over the building's row range (FirstRowIndex to LastRowIndex) on the 'Daylight
        /// &amp; Sunlight' sheet, so the counts follow edits made there. The fixed letters AH, Q
        /// and P depend on the column order set in DefineVSCAPSHColumnHeaders and must change with
        /// it.
        /// </summary>
        void CreateVSCRoomSummary(List<BuildingResult> buildingResults)
        {
            var beginColumnIndex = 0;
            var beginRowIndex = excelGenerator.GetStartingRowNumber("A");
            var startRowIndex = beginRowIndex;

            var columns = 7;
            var rowList = new List<RowM>();
            var skippedColumns = SelfTest ? new HashSet<int>() { 5, 6, 7 } : new HashSet<int>();
            var borderedColumns = new List<int>() { 0, 1, 3, 6 };
            foreach (var building_res in buildingResults)
            {
                var row = new RowM(columns);
                var row_cells = row.Cells;
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                    {
                        row_cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                        row_cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, bs, BorderStyles.Hairline);
                    }
                }
                row.AddCellContent(0, building_res.Name, 0);
                // Tested counts the non-blank cells in column AH, since "<>"&"" is the non-blank
                // criterion. Passing counts the cells in column Q that equal YES.
                row.AddCellContent(1, $"=COUNTIF('Daylight & Sunlight'!AH{building_res.FirstRowIndex}:'Daylight & Sunlight'!AH{building_res.LastRowIndex},\"<>\"&\"\")");
                row.AddCellContent(2, $"=COUNTIF('Daylight & Sunlight'!Q{building_res.FirstRowIndex}:'Daylight & Sunlight'!Q{building_res.LastRowIndex},\"YES\")");
                row.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                if (NeighbourTest)
                {
                    // Rows that read NO in column Q are split by the value in column P into [0.7,
                    // 0.8), [0.6, 0.7) and below 0.6.
                    row.AddCellContent(4, $"=COUNTIFS('Daylight & Sunlight'!Q{building_res.FirstRowIndex}:'Daylight & Sunlight'!Q{building_res.LastRowIndex},\"NO\", 'Daylight & Sunlight'!P{building_res.FirstRowIndex}:'Daylight & Sunlight'!P{building_res.LastRowIndex}, \"< 0.8\", 'Daylight & Sunlight'!P{building_res.FirstRowIndex}:'Daylight & Sunlight'!P{building_res.LastRowIndex}, \">= 0.7\")");
                    row.AddCellContent(5, $"=COUNTIFS('Daylight & Sunlight'!Q{building_res.FirstRowIndex}:'Daylight & Sunlight'!Q{building_res.LastRowIndex},\"NO\", 'Daylight & Sunlight'!P{building_res.FirstRowIndex}:'Daylight & Sunlight'!P{building_res.LastRowIndex}, \"< 0.7\", 'Daylight & Sunlight'!P{building_res.FirstRowIndex}:'Daylight & Sunlight'!P{building_res.LastRowIndex}, \">= 0.6\")");
                    row.AddCellContent(6, $"=COUNTIFS('Daylight & Sunlight'!Q{building_res.FirstRowIndex}:'Daylight & Sunlight'!Q{building_res.LastRowIndex},\"NO\", 'Daylight & Sunlight'!P{building_res.FirstRowIndex}:'Daylight & Sunlight'!P{building_res.LastRowIndex}, \"< 0.6\")");
                }
                rowList.Add(row);
                ++startRowIndex;
            }

            if (rowList.Count > 0)
            {
                var totalRow = new RowM(columns);
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                    {
                        totalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        var bs = (borderedColumns.Contains(i) ? BorderStyles.Thick : BorderStyles.Thin);
                        totalRow.Cells[i].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, bs, BorderStyles.Thin);
                    }
                }

                totalRow.AddCellContent(0, "Total", 0);
                totalRow.AddCellContent(1, $"=SUM(B{beginRowIndex}:B{startRowIndex - 1})");
                totalRow.AddCellContent(2, $"=SUM(C{beginRowIndex}:C{startRowIndex - 1})");
                totalRow.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                if (NeighbourTest)
                {
                    totalRow.AddCellContent(4, $"=SUM(E{beginRowIndex}:E{startRowIndex - 1})");
                    totalRow.AddCellContent(5, $"=SUM(F{beginRowIndex}:F{startRowIndex - 1})");
                    totalRow.AddCellContent(6, $"=SUM(G{beginRowIndex}:G{startRowIndex - 1})");
                }
                rowList.Add(totalRow);


                // The room headings are set on the sheet before the rows are written.
                excelGenerator.SetCellValue("Number of Rooms Tested", $"B2");
                excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", $"C2");
                excelGenerator.SetCellValue("VSC Rooms", $"E2");
                excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", $"E3");

                var col = SelfTest ? "D" : "G";
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(beginColumnIndex)}{beginRowIndex}");
                excelGenerator.SetPagePrintArea("$A$1", $"${col}${startRowIndex}");
                excelGenerator.HideColumnsByIndex(skippedColumns);
            }
        }
        #endregion

        #region ROL
        /// <summary>
        /// Writes the ROL data rows. Each room takes three rows: values and formulas, then two "%
        /// of sector" rows. Each building ends with a Total EFZ row and two empty rows merged with
        /// it. Together with the three-row heading, this is the layout CreateROLEFZSummary counts
        /// on. useSqFeet picks the result units and which EFZ columns hold the sums.
        /// </summary>
        void CreateROL(List<Room> rooms, bool useSqFeet)
        {
            var evenRow = true;
            var roundingPrecision = 2;
            var calcResults = CalculationResults.GetInstance(CalculationType.ROL, Regulations.TALDETEC, useSqFeet ? "feet" : "meter");
            var tol = calcResults.Criterion.PassTolerance;
            var headerRow = excelGenerator.HeaderRow;

            // Factor for the other unit's EFZ: square feet to square metres (about 0.0929) when
            // working in feet, square metres to square feet (10.76391) otherwise.
            var sqMConversionFactor = useSqFeet ? 0.09290304359661128 : 10.76391;

            foreach (var building_grp in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = building_grp.ToList();
                AddBuildingNameRows(buildingRooms[0].BuildingName);
                var beginRowIndex = excelGenerator.CurrentRowIndex;
                foreach (var floor_grp in buildingRooms.GroupBy(groupRoomsByFloorName))
                {
                    var floorRooms = floor_grp.ToList();
                    for (int i = 0; i < floorRooms.Count; ++i)
                    {
                        var room = floorRooms[i];
                        // The pass value comes from the project's ROLPassValues for the room's
                        // PropertyType. A null type or a missing entry falls back to 0.5.
                        if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out var passValue))
                            passValue = 0.5;
                        var roomResult = calcResults.GetResults(room) as ROLResultDetails;
                        var currRowIndex = excelGenerator.CurrentRowIndex;
                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(2, room.FloorName);
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);

                        excelGenerator.AddDataToColumn(51, useSqFeet ? "Area Sq Ft" : "Area m2");

                        excelGenerator.AddDataToColumn(10, roomResult.roomArea, null, CellBorder.None, roundingPrecision);
                        // A negative lit area is shown as "N/R" and a negative percentage as
                        // "N/A". An infinite percentage is written as its text form instead of a
                        // number.
                        var exLitAreaAbove2 = roomResult.Existing < 0 ? "N/R" : (object)roomResult.Existing;
                        excelGenerator.AddDataToColumn(100, exLitAreaAbove2, null, CellBorder.None, roundingPrecision);

                        var lrExValue = roomResult.litAreaExPercent < 0 ? "N/A" : double.IsInfinity(roomResult.litAreaExPercent) ? $"{roomResult.litAreaExPercent}" : (object)roomResult.litAreaExPercent;
                        excelGenerator.AddDataToColumn(121, lrExValue, existingRatioCF, CellBorder.None, 9);

                        // Existing lit area is filled into four zones of a quarter of the room
                        // area each, front first. Front = MIN(area/4, lit), first = MIN(area/4,
                        // lit - front), second likewise, and make weight takes what is left. Area
                        // 40 and lit area 25 give 10, 10, 5 and 0.
                        var litAreaAdd1Concat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)<{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}, ({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4),{headerRow[100].Letter}{excelGenerator.CurrentRowIndex})";
                        excelGenerator.AddDataToColumn(109, litAreaAdd1Concat, null, CellBorder.None, roundingPrecision);

                        var litAreaAdd2Concat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)>{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[109].Letter}{excelGenerator.CurrentRowIndex},{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[109].Letter}{excelGenerator.CurrentRowIndex},{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)";
                        excelGenerator.AddDataToColumn(110, litAreaAdd2Concat, null, CellBorder.None, roundingPrecision);

                        var litAreaAdd3Concat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)>{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[109].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[110].Letter}{excelGenerator.CurrentRowIndex},{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[109].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[110].Letter}{excelGenerator.CurrentRowIndex},{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)";
                        excelGenerator.AddDataToColumn(111, litAreaAdd3Concat, null, CellBorder.None, roundingPrecision);

                        var litAreaAdd4Concat = $"={headerRow[100].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[109].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[110].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[111].Letter}{excelGenerator.CurrentRowIndex}";
                        excelGenerator.AddDataToColumn(112, litAreaAdd4Concat, null, CellBorder.None, roundingPrecision);

                        var prLitAreaAbove2 = roomResult.Proposed < 0 ? "N/R" : (object)roomResult.Proposed;
                        excelGenerator.AddDataToColumn(101, prLitAreaAbove2, null, CellBorder.None, roundingPrecision);

                        var lrPrValue = roomResult.litAreaPrPercent < 0 ? "N/A" : double.IsInfinity(roomResult.litAreaPrPercent) ? $"{roomResult.litAreaPrPercent}" : (object)roomResult.litAreaPrPercent;
                        excelGenerator.AddDataToColumn(122, lrPrValue, proposedRatioCF, CellBorder.None, 9);

                        // Lit Area Lost sums the four weighted zone losses written further along
                        // the same row.
                        var litAreaLostConcat = $"=SUM({headerRow[117].Letter}{excelGenerator.CurrentRowIndex}+{headerRow[118].Letter}{excelGenerator.CurrentRowIndex}+{headerRow[119].Letter}{excelGenerator.CurrentRowIndex}+{headerRow[120].Letter}{excelGenerator.CurrentRowIndex})";
                        excelGenerator.AddDataToColumn(105, litAreaLostConcat, null, CellBorder.None, roundingPrecision);

                        // Proposed lit area is split into zones the same way. Each zone's loss is
                        // (existing - proposed), weighted 1.5 for front, 1.0 for first, 0.5 for
                        // second and 0.25 for make weight.
                        var prZoneAcalConcat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)<{headerRow[101].Letter}{excelGenerator.CurrentRowIndex}, ({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4),{headerRow[101].Letter}{excelGenerator.CurrentRowIndex})";
                        excelGenerator.AddDataToColumn(113, prZoneAcalConcat, null, CellBorder.None, roundingPrecision);

                        var zoneLossConcat = $"=({headerRow[109].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex}) * 1.5";
                        excelGenerator.AddDataToColumn(117, zoneLossConcat, null, CellBorder.None, roundingPrecision);

                        var prZoneBcalConcat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)>{headerRow[101].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex},{headerRow[101].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex},{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)";
                        excelGenerator.AddDataToColumn(114, prZoneBcalConcat, null, CellBorder.None, roundingPrecision);

                        var zone2LossConcat = $"=({headerRow[110].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[114].Letter}{excelGenerator.CurrentRowIndex}) * 1.0";
                        excelGenerator.AddDataToColumn(118, zone2LossConcat, null, CellBorder.None, roundingPrecision);

                        var prZoneCcalConcat = $"=IF(({headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)>{headerRow[101].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[114].Letter}{excelGenerator.CurrentRowIndex},{headerRow[101].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[114].Letter}{excelGenerator.CurrentRowIndex},{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}/4)";
                        excelGenerator.AddDataToColumn(115, prZoneCcalConcat, null, CellBorder.None, roundingPrecision);

                        // The second-zone and make-weight losses hand over at half the room. If
                        // proposed lit area is under half the room and differs from existing, the
                        // make-weight loss joins the second zone's (×0.5) and make weight shows 0.
                        // At half or more, the second zone's loss joins make weight (×0.25) and
                        // second shows 0. Otherwise each keeps its own. Example: area 40, existing
                        // 30, proposed 15 give zones 10/10/10/0 and 10/5/0/0, so the losses are 0,
                        // 5, 5 and 0.
                        var zone3LossConcat = $"=(IF(AND({headerRow[101].Letter}{excelGenerator.CurrentRowIndex}/{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}<0.5, {headerRow[101].Letter}{excelGenerator.CurrentRowIndex}<>{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}), ({headerRow[111].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[115].Letter}{excelGenerator.CurrentRowIndex}+{headerRow[112].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[116].Letter}{excelGenerator.CurrentRowIndex}), IF({headerRow[101].Letter}{excelGenerator.CurrentRowIndex}/{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}>=0.5, 0, {headerRow[111].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[115].Letter}{excelGenerator.CurrentRowIndex}))) * 0.5";
                        excelGenerator.AddDataToColumn(119, zone3LossConcat, null, CellBorder.None, roundingPrecision);

                        var prZoneDcalConcat = $"={headerRow[101].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[113].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[114].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[115].Letter}{excelGenerator.CurrentRowIndex}";
                        excelGenerator.AddDataToColumn(116, prZoneDcalConcat, null, CellBorder.None, roundingPrecision);

                        var zone4LossConcat = $"=(IF(AND({headerRow[101].Letter}{excelGenerator.CurrentRowIndex}/{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}<0.5, {headerRow[101].Letter}{excelGenerator.CurrentRowIndex}<>{headerRow[100].Letter}{excelGenerator.CurrentRowIndex}), 0, IF({headerRow[101].Letter}{excelGenerator.CurrentRowIndex}/{headerRow[10].Letter}{excelGenerator.CurrentRowIndex}>=0.5, ({headerRow[112].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[116].Letter}{excelGenerator.CurrentRowIndex}+{headerRow[111].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[115].Letter}{excelGenerator.CurrentRowIndex}), {headerRow[112].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[116].Letter}{excelGenerator.CurrentRowIndex}))) * 0.25";
                        excelGenerator.AddDataToColumn(120, zone4LossConcat, null, CellBorder.None, roundingPrecision);

                        // EFZ is the sum of the four weighted losses. zone5 clamps it at zero for
                        // the first EFZ pair, and zone6 keeps it unclamped for the pair after the
                        // blank column. In the example above, an EFZ of 10 m² becomes 107.64 sq
                        // ft.
                        var zone5LossConcat = $"=IF(SUM({headerRow[117].Letter}{excelGenerator.CurrentRowIndex},{headerRow[118].Letter}{excelGenerator.CurrentRowIndex},{headerRow[119].Letter}{excelGenerator.CurrentRowIndex},{headerRow[120].Letter}{excelGenerator.CurrentRowIndex})>0,SUM({headerRow[117].Letter}{excelGenerator.CurrentRowIndex},{headerRow[118].Letter}{excelGenerator.CurrentRowIndex},{headerRow[119].Letter}{excelGenerator.CurrentRowIndex},{headerRow[120].Letter}{excelGenerator.CurrentRowIndex}),0)";

                        var zone6LossConcat = $"=SUM({headerRow[117].Letter}{excelGenerator.CurrentRowIndex},{headerRow[118].Letter}{excelGenerator.CurrentRowIndex},{headerRow[119].Letter}{excelGenerator.CurrentRowIndex},{headerRow[120].Letter}{excelGenerator.CurrentRowIndex})";

                        // The column for the results' own unit gets the sum, and the other column
                        // converts it by sqMConversionFactor.
                        if (useSqFeet)
                        {
                            excelGenerator.AddDataToColumn(124, zone5LossConcat, null, CellBorder.None, roundingPrecision);
                            var zone5SqmLossConcat = $"={headerRow[124].Letter}{excelGenerator.CurrentRowIndex}* {sqMConversionFactor}";
                            excelGenerator.AddDataToColumn(123, zone5SqmLossConcat, null, CellBorder.None, roundingPrecision);
                            excelGenerator.AddDataToColumn(126, zone6LossConcat, null, CellBorder.None, roundingPrecision);
                            var zone6SqmLossConcat = $"={headerRow[126].Letter}{excelGenerator.CurrentRowIndex}* {sqMConversionFactor}";
                            excelGenerator.AddDataToColumn(125, zone6SqmLossConcat, null, CellBorder.None, roundingPrecision);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(123, zone5LossConcat, null, CellBorder.None, roundingPrecision);
                            var zone5SqLossConcat = $"={headerRow[123].Letter}{excelGenerator.CurrentRowIndex}* {sqMConversionFactor}";
                            excelGenerator.AddDataToColumn(124, zone5SqLossConcat, null, CellBorder.None, roundingPrecision);
                            excelGenerator.AddDataToColumn(125, zone6LossConcat, null, CellBorder.None, roundingPrecision);
                            var zone6SqLossConcat = $"={headerRow[125].Letter}{excelGenerator.CurrentRowIndex}* {sqMConversionFactor}";
                            excelGenerator.AddDataToColumn(126, zone6SqLossConcat, null, CellBorder.None, roundingPrecision);
                        }

                        // The verdict is NO only when the proposed share (122) is below passValue
                        // and the share lost (121 - 122) exceeds the criterion's PassTolerance;
                        // otherwise it is YES. With passValue 0.5, an existing share of 0.75 and a
                        // proposed share of 0.375, the loss of 0.375 gives NO when the tolerance
                        // is smaller.
                        var area1LossConcat = $"=IF(AND({headerRow[122].Letter}{excelGenerator.CurrentRowIndex}<{passValue},({headerRow[121].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[122].Letter}{excelGenerator.CurrentRowIndex})>{tol}),\"NO\",\"YES\")";
                        excelGenerator.AddDataToColumn(104, area1LossConcat, null, CellBorder.None);

                        excelGenerator.AddDataToColumn(106, roomResult.CalcDateTime);
                        excelGenerator.AddDataToColumn(107, roomResult.Version);
                        excelGenerator.AddDataToColumn(108, roomResult.CalcMethod);
                        excelGenerator.AppendCurrentDataRow();


                        // The two "% of sector" rows. The first divides each zone by the quarter
                        // area, which gives how full its own sector is. The second divides that by
                        // 4, which gives its share of the whole room. A zone of 5 in a room of 40
                        // gives 0.5 and 0.125.
                        if (evenRow)
                        {
                            excelGenerator.StartCurrentDataRow(ge);
                            excelGenerator.AddDataToColumn(51, "% of sector");
                            excelGenerator.AddDataToColumn(109, $"={headerRow[109].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(110, $"={headerRow[110].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(111, $"={headerRow[111].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(112, $"={headerRow[112].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(113, $"={headerRow[113].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(114, $"={headerRow[114].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(115, $"={headerRow[115].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(116, $"={headerRow[116].Letter}{currRowIndex}/({headerRow[10].Letter}{currRowIndex}/4)", null, CellBorder.None, 10);
                            excelGenerator.AppendCurrentDataRow();

                            excelGenerator.StartCurrentDataRow(ge);
                            var prevRowIndex = excelGenerator.PreviousRowIndex;
                            excelGenerator.AddDataToColumn(51, "% of sector");
                            excelGenerator.AddDataToColumn(109, $"={headerRow[109].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(110, $"={headerRow[110].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(111, $"={headerRow[111].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(112, $"={headerRow[112].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(113, $"={headerRow[113].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(114, $"={headerRow[114].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(115, $"={headerRow[115].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(116, $"={headerRow[116].Letter}{prevRowIndex}/4", null, CellBorder.None, 10);
                            excelGenerator.AppendCurrentDataRow();
                        }

                        // Room details, area, lit areas, percentages, losses, EFZ and verdict are
                        // merged over the room's three rows, so each value shows once.
                        excelGenerator.MergeCells(2, currRowIndex, 2, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(3, currRowIndex, 3, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(4, currRowIndex, 4, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(5, currRowIndex, 5, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(6, currRowIndex, 6, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(10, currRowIndex, 10, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(100, currRowIndex, 100, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(101, currRowIndex, 101, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(121, currRowIndex, 121, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(122, currRowIndex, 122, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(105, currRowIndex, 105, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(117, currRowIndex, 117, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(118, currRowIndex, 118, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(119, currRowIndex, 119, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(120, currRowIndex, 120, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(123, currRowIndex, 123, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(124, currRowIndex, 124, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(104, currRowIndex, 104, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(125, currRowIndex, 125, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(126, currRowIndex, 126, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, currRowIndex, headerRow[120].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    }

                }
                // Building total row. Total EFZ sums each EFZ column from the first room row to
                // the last; the "% of sector" rows leave those columns empty. The merge with the
                // two empty rows makes this block three rows high.
                var totalRowIndex = excelGenerator.CurrentRowIndex;
                excelGenerator.StartCurrentDataRow(totalRowCF);
                excelGenerator.AddDataToColumn(119, "Total EFZ");
                excelGenerator.AddDataToColumn(123, $"=SUM({headerRow[123].Letter}{beginRowIndex}:{headerRow[123].Letter}{excelGenerator.PreviousRowIndex})", null, CellBorder.None, roundingPrecision);
                excelGenerator.AddDataToColumn(124, $"=SUM({headerRow[124].Letter}{beginRowIndex}:{headerRow[124].Letter}{excelGenerator.PreviousRowIndex})", null, CellBorder.None, roundingPrecision);
                excelGenerator.AddDataToColumn(125, $"=SUM({headerRow[125].Letter}{beginRowIndex}:{headerRow[125].Letter}{excelGenerator.PreviousRowIndex})", null, CellBorder.None, roundingPrecision);
                excelGenerator.AddDataToColumn(126, $"=SUM({headerRow[126].Letter}{beginRowIndex}:{headerRow[126].Letter}{excelGenerator.PreviousRowIndex})", null, CellBorder.None, roundingPrecision);
                excelGenerator.AppendCurrentDataRow();
                excelGenerator.InsertEmptyDataRow(2);

                excelGenerator.MergeCells(119, totalRowIndex, 119, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                excelGenerator.MergeCells(123, totalRowIndex, 123, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                excelGenerator.MergeCells(124, totalRowIndex, 124, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                excelGenerator.MergeCells(125, totalRowIndex, 125, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                excelGenerator.MergeCells(126, totalRowIndex, 126, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
            }

            // This runs only when rows were written. It writes them to the sheet and adds a rule
            // that formats a Meets Criteria cell reading NO, from the row after StartRowIndex down
            // to MaxRowsCount.
            if (excelGenerator.CurrentRowIndex > excelGenerator.StartRowIndex)
            {
                excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
                var reference = $"{headerRow[104].Letter}{excelGenerator.StartRowIndex + 1}:{headerRow[104].Letter}{MaxRowsCount}";
                var index = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFF0B27A", true, false, 0);
                var formula1 = $"${headerRow[104].Letter}{excelGenerator.StartRowIndex + 1}=\"NO\"";
                excelGenerator.SetConditionalFormatting(reference, OpenXmlSS.ConditionalFormatValues.Expression, index, formula1);
            }
        }

        /// <summary>
        /// EFZ summary per building on sheet 5, written as cross-sheet formulas into the ROL sheet.
        /// It walks the rooms counting per building and writes a row when BuildingName changes or
        /// the list ends. i is the building heading's first row, and j = i + 3 + 3 × rooms is its
        /// Total EFZ row. With rolStartRow 10 and 2 rooms, j is 19.
        /// </summary>
        void CreateROLEFZSummary(List<Room> rooms, string rolSheetName, int rolStartRow, Dictionary<int, ColumnInfo> rolSheetHeaderRow)
        {
            var currColumnIndex = 0;
            var columns = 8;
            var beginRowIndex = excelGenerator.GetStartingRowNumber("A");
            var startRowIndex = beginRowIndex;
            // currBuildingName starts from the first room, so the first pass never closes an empty
            // block.
            var currBuildingName = rooms[0].BuildingName;
            var currCount = 0;
            // do it for every building, create the formula =SUM(AVA11:AVA13)/SUM(AUU11:AUU13)
            // start formula with leading 11 will be the previous value of i in the for loop, ending at 13 will be the number in 'currCount'
            var i = rolStartRow;
            var firstLetter = rolSheetHeaderRow[123].Letter;
            var secondLetter = rolSheetHeaderRow[124].Letter;
            var existingLetter = rolSheetHeaderRow[100].Letter;
            var propLetter = rolSheetHeaderRow[101].Letter;
            var lrLetter = rolSheetHeaderRow[10].Letter;
            var rowList = new List<RowM>();
            // The loop runs to rooms.Count inclusive. The last pass has r null and only writes the
            // final building's row.
            for (int rI = 0; rI <= rooms.Count; ++rI)
            {
                var r = rI < rooms.Count ? rooms[rI] : null;
                // A new block starts whenever BuildingName differs from the previous room's. The
                // rooms of one building must therefore be consecutive in the list for the blocks
                // to match the ROL sheet.
                if (rI == rooms.Count || !currBuildingName.Equals(r.BuildingName))
                {
                    var j = i + 3 + 3 * currCount;
                    var row = new RowM(columns);
                    row.Cells[currColumnIndex + 0].Content = currBuildingName;
                    // EFZ in square metres and square feet, taken from the building's Total EFZ
                    // row; the result is empty text when that cell is blank.
                    row.Cells[currColumnIndex + 1].Content = $"=IF('{rolSheetName}'!{firstLetter}{j}=\"\", \"\",'{rolSheetName}'!{firstLetter}{j})";
                    row.Cells[currColumnIndex + 2].Content = $"=IF('{rolSheetName}'!{secondLetter}{j}=\"\", \"\",'{rolSheetName}'!{secondLetter}{j})";
                    // Existing and proposed shares are area-weighted: the SUM of lit area over the
                    // SUM of room area across rows i to j - 1. Heading and "% of sector" rows
                    // leave these columns empty, so only room values enter the sums.
                    row.Cells[currColumnIndex + 3].Content = $"=SUM('{rolSheetName}'!{existingLetter}{i}:'{rolSheetName}'!{existingLetter}{j - 1})/SUM('{rolSheetName}'!{lrLetter}{i}:'{rolSheetName}'!{lrLetter}{j - 1})";
                    row.Cells[currColumnIndex + 4].Content = $"=SUM('{rolSheetName}'!{propLetter}{i}:'{rolSheetName}'!{propLetter}{j - 1})/SUM('{rolSheetName}'!{lrLetter}{i}:'{rolSheetName}'!{lrLetter}{j - 1})";
                    row.Cells[currColumnIndex + 5].Content = $"=SUM('{rolSheetName}'!{lrLetter}{i}:'{rolSheetName}'!{lrLetter}{j - 1})";
                    row.Cells[currColumnIndex + 6].Content = $"=SUM('{rolSheetName}'!{existingLetter}{i}:'{rolSheetName}'!{existingLetter}{j - 1})";
                    row.Cells[currColumnIndex + 7].Content = $"=SUM('{rolSheetName}'!{propLetter}{i}:'{rolSheetName}'!{propLetter}{j - 1})";
                    row.Cells[currColumnIndex + 0].Format = summaryNormalFieldCF;
                    row.Cells[currColumnIndex + 1].Format = summaryNormalFieldCF;
                    row.Cells[currColumnIndex + 2].Format = summaryNormalFieldCF;
                    row.Cells[currColumnIndex + 3].Format = existingRatioCF;
                    // NumberFormatId 9 is the spreadsheet standard's built-in whole-number
                    // percentage format.
                    row.Cells[currColumnIndex + 3].Format.NumberFormatId = 9;
                    row.Cells[currColumnIndex + 4].Format = proposedRatioCF;
                    row.Cells[currColumnIndex + 4].Format.NumberFormatId = 9;
                    ++startRowIndex;
                    currCount = 0;
                    // Skips the Total EFZ row and its two merged empty rows, landing on the next
                    // building's heading; after 19, the next heading is row 22.
                    i = j + 3;
                    rowList.Add(row);
                    if (rI < rooms.Count)
                        currBuildingName = r.BuildingName;
                }
                if (r != null)
                    ++currCount;
            }
            if (rowList.Count > 0)
            {
                // The total row holds the EFZ and area sums over the building rows. Its overall
                // shares are recomputed from the totals on the same row (G/F and H/F) rather than
                // averaged across buildings.
                var endRow = startRowIndex - 1;
                var totalRow = new RowM(columns);
                totalRow.Cells[currColumnIndex + 0].Content = "Total";
                totalRow.Cells[currColumnIndex + 0].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                totalRow.Cells[currColumnIndex + 1].Content = $"=SUM(B{beginRowIndex}:B{endRow})";
                totalRow.Cells[currColumnIndex + 1].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                totalRow.Cells[currColumnIndex + 2].Content = $"=SUM(C{beginRowIndex}:C{endRow})";
                totalRow.Cells[currColumnIndex + 2].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                totalRow.Cells[currColumnIndex + 3].Content = $"=(G{startRowIndex} / F{startRowIndex})";
                totalRow.Cells[currColumnIndex + 3].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "Lato", 10, true, false, existingRatioCF.TextColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 9);
                totalRow.Cells[currColumnIndex + 4].Content = $"=(H{startRowIndex} / F{startRowIndex})";
                totalRow.Cells[currColumnIndex + 4].Format = new CellFormatM(new bool[] { false, true, false, false }, BorderStyles.Thin, "Lato", 10, true, false, proposedRatioCF.TextColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 9);
                totalRow.Cells[currColumnIndex + 5].Content = $"=SUM(F{beginRowIndex}:F{endRow})";
                totalRow.Cells[currColumnIndex + 6].Content = $"=SUM(G{beginRowIndex}:G{endRow})";
                totalRow.Cells[currColumnIndex + 7].Content = $"=SUM(H{beginRowIndex}:H{endRow})";
                rowList.Add(totalRow);
                ++endRow;
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(currColumnIndex)}{beginRowIndex}");
                // The print area ends at column C of the total row.
                excelGenerator.SetPagePrintArea("$A$1", $"$C${endRow}");
            }
        }
        #endregion

        #region DD
        /// <summary>
        /// Writes the DD data sheet: one row per room, grouped by building and floor. Each room's
        /// result is added to its building's BuildingResult for the summary. Results come from
        /// GetResultDetails with the current SelfTest flag.
        /// </summary>
        List<BuildingResult> CreateDD(List<Room> rooms, CalculationResults ddResults)
        {
            var headerRow = excelGenerator.HeaderRow;
            var buildingResults = new List<BuildingResult>();
            foreach (var bd_grp in rooms.GroupBy(groupRoomsByBuildingName))
            {
                var buildingRooms = bd_grp.ToList();
                AddBuildingNameRows(buildingRooms[0].BuildingName);
                var res = new BuildingResult(buildingRooms[0].BuildingName, new List<CalculationType>() { CalculationType.DD });
                buildingResults.Add(res);
                foreach (var floor_grp in buildingRooms.GroupBy(groupRoomsByFloorName))
                {
                    var floorRooms = floor_grp.ToList();
                    var beginFloorRowIndex = excelGenerator.CurrentRowIndex;
                    foreach (var room in floorRooms)
                    {
                        var beginRowIndex = excelGenerator.CurrentRowIndex;
                        var rD = ddResults.GetResultDetails(room, SelfTest) as DDResultDetails;
                        res.EntitiesResults[CalculationType.DD].Add(rD);
                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(1, room.BuildingName);
                        excelGenerator.AddDataToColumn(2, room.FloorName);
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);

                        excelGenerator.AddDataToColumn(10, rD.RoomArea);

                        excelGenerator.AddDataToColumn(200, CreateCellValue(rD.Existing));
                        excelGenerator.AddDataToColumn(201, CreateCellValue(rD.Proposed));

                        // The existing and proposed percentages take the existing and proposed
                        // ratio formats, so they match the colours of the scenario values
                        // elsewhere.
                        excelGenerator.AddDataToColumn(209, CreateCellValue(rD.litAreaExPercent, 0, "N/A"), existingRatioCF, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(210, CreateCellValue(rD.litAreaPrPercent, 0, "N/A"), proposedRatioCF, CellBorder.None, 9);

                        excelGenerator.AddDataToColumn(202, CreateCellValue(rD.Ratio, 0, "N/A"));

                        excelGenerator.AddDataToColumn(204, rD.YesOrNoText);
                        excelGenerator.AddDataToColumn(206, rD.CalcDateTime);
                        excelGenerator.AddDataToColumn(207, rD.Version);
                        excelGenerator.AddDataToColumn(208, rD.CalcMethod);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.MergeCells(3, beginRowIndex, 3, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(4, beginRowIndex, 4, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(5, beginRowIndex, 5, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(6, beginRowIndex, 6, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(10, beginRowIndex, 10, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(202, beginRowIndex, 202, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(204, beginRowIndex, 204, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        // Outlines the room's detail columns (3 to 6), and the results block from
                        // area to verdict starting at the floor's first row.
                        excelGenerator.AddOutlineBorder(headerRow[3].Index, beginRowIndex, headerRow[6].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                        excelGenerator.AddOutlineBorder(headerRow[10].Index, beginFloorRowIndex, headerRow[204].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
                    }
                    // Floor ref is merged over all the floor's rows.
                    excelGenerator.MergeCells(2, beginFloorRowIndex, 2, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                }
            }
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            // In self test, the Lit Area Existing and Ratio columns are hidden by key.
            if (SelfTest)
                excelGenerator.HideColumnsByName(new HashSet<int>() { 200, 202 });

            // Like the ROL rule, only the column is anchored, so every row checks its own MeetsTALDETEC
            // cell.
            var reference = $"{headerRow[204].Letter}{excelGenerator.StartRowIndex}:{headerRow[204].Letter}{MaxRowsCount}";
            // A NO in MeetsTALDETEC gets the differential format created here, from StartRowIndex
            // down to MaxRowsCount.
            var index = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "", true, false, 0);
            var formula1 = $"${headerRow[204].Letter}{excelGenerator.StartRowIndex}=\"NO\"";
            excelGenerator.SetConditionalFormatting(reference, OpenXmlSS.ConditionalFormatValues.Expression, index, formula1);
            return buildingResults;
        }
        /// <summary>
        /// DD summary per building: rooms tested, passes and pass share. With NeighbourTest it adds
        /// passing rooms whose Ratio is above 1 and their share, then failing rooms in three loss
        /// bands on 1 - Ratio: [0.2, 0.3), [0.3, 0.4) and [0.4, 1.001). Self test leaves the
        /// one-based columns 5 to 9 unformatted, hides them and ends the print area at D.
        /// </summary>
        void CreateDDSummary(List<Room> rooms, List<BuildingResult> buildingResults)
        {
            var beginColumnIndex = 0;
            var beginRowIndex = excelGenerator.GetStartingRowNumber("A");
            var startRowIndex = beginRowIndex;
            var columns = 9;
            var rowList = new List<RowM>();
            var neigbourhoodFactors = new double[] { 0.2, 0.3, 0.4, 1.001 };
            var skippedColumns = SelfTest ? new HashSet<int>() { 5, 6, 7, 8, 9 } : new HashSet<int>();
            foreach (var res in buildingResults)
            {
                var row = new RowM(columns);
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                        row.Cells[i].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "Lato", 10, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }
                row.AddCellContent(0, res.Name);
                var ddResults = res.EntitiesResults[CalculationType.DD];
                row.AddCellContent(1, ddResults.Count);
                row.AddCellContent(2, ddResults.Count(rd => rd.PassOrFail == 1));
                row.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                if (NeighbourTest)
                {
                    // Counts passing rooms with a Ratio above 1, for example 1.2.
                    row.AddCellContent(4, ddResults.Count(rd => rd.PassOrFail == 1 && rd.Ratio > 1));
                    row.AddCellContent(5, $"=IF(B{startRowIndex}=0,0,E{startRowIndex}/B{startRowIndex})", 9);

                    for (int neigI = 0; neigI < neigbourhoodFactors.Length - 1; ++neigI)
                    {
                        var minFactor = neigbourhoodFactors[neigI];
                        var maxFactor = neigbourhoodFactors[neigI + 1];
                        // A failing room with a Ratio of 0.75 has a loss of 0.25 and is counted in
                        // column G, the first band.
                        var t = ddResults.Count(rd => rd.PassOrFail == 0 && (1 - rd.Ratio) >= minFactor && (1 - rd.Ratio) < maxFactor);
                        row.AddCellContent(6 + neigI, t);
                    }
                }
                rowList.Add(row);
                ++startRowIndex;
            }
            if (rowList.Count > 0)
            {
                var totalRow = new RowM(columns);
                for (int i = 0; i < columns; ++i)
                {
                    if (!skippedColumns.Contains(i + 1))
                        totalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Lato", 10, true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }
                // As in the other summaries, the total row sums the building rows and recomputes
                // its shares from its own totals.
                totalRow.AddCellContent(0, "Total");
                totalRow.AddCellContent(1, $"=SUM(B{beginRowIndex}:B{startRowIndex - 1})");
                totalRow.AddCellContent(2, $"=SUM(C{beginRowIndex}:C{startRowIndex - 1})");
                totalRow.AddCellContent(3, $"=IF(B{startRowIndex}=0,0,C{startRowIndex}/B{startRowIndex})", 9);
                if (NeighbourTest)
                {
                    totalRow.AddCellContent(4, $"=SUM(E{beginRowIndex}:E{startRowIndex - 1})");
                    totalRow.AddCellContent(5, $"=IF(B{startRowIndex}=0,0,E{startRowIndex}/B{startRowIndex})", 9);
                    totalRow.AddCellContent(6, $"=SUM(G{beginRowIndex}:G{startRowIndex - 1})");
                    totalRow.AddCellContent(7, $"=SUM(H{beginRowIndex}:H{startRowIndex - 1})");
                    totalRow.AddCellContent(8, $"=SUM(I{beginRowIndex}:I{startRowIndex - 1})");
                }
                rowList.Add(totalRow);

                var col = SelfTest ? "D" : "I";
                excelGenerator.CreateRows(rowList, $"{GetLetterFor(beginColumnIndex)}{beginRowIndex}");
                excelGenerator.SetPagePrintArea("$A$1", $"${col}${startRowIndex}");
                excelGenerator.HideColumnsByIndex(skippedColumns);
            }
        }
        #endregion
    }
}
