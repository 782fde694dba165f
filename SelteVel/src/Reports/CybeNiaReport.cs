/*
 * Turns VSC, APSH/WPSH, ROL and DD calculation results into Excel workbooks opened from a
 * template, with a detail sheet plus summary sheets per report. DefineDelegateMethods maps each
 * requested calculation type to a builder. Each builder calls OpenReport, sets up the detail
 * sheet, defines its column map and writes rows grouped by building, floor and room; it then
 * switches to each summary sheet, deletes unused sheets and saves. Columns are addressed by
 * ColumnInfo ids, which HeaderRow turns into letters for formulas. Summaries read the
 * BuildingResult lists and row ranges the detail writers return, so they must run after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    /// <summary>
    /// Template-specific report built on DefaultReport. It supplies the template name and version,
    /// the sheet order, the column layouts and the builder for each calculation type, and shares
    /// the generator's current sheet and row with the base class.
    /// </summary>
    class CybeNiaReport : DefaultReport
    {
        /// <summary>
        /// Point size used by every cell format built in OpenReport and by the sized fonts inserted
        /// there. It is also copied into summaryFontSize, so changing it resizes detail and summary
        /// text together.
        /// </summary>
        private readonly int fontSize = 9;
        /// <summary>
        /// Hex text colour of summary cells. It sits in the argument position whose value
        /// existingRatioCF.TextColor later returns, and it is also inserted as the last two fonts
        /// in OpenReport.
        /// </summary>
        private readonly string summaryRowColor = "FF0F3028";

        /// <summary>
        /// These four formats are only built in OpenReport, so they are null until a report is
        /// opened; every builder calls OpenReport before writing any row. summaryNormalFieldCF
        /// serves the ROL EFZ summary, the two ratio formats mark existing and proposed lit
        /// percentages, and totalRowCF formats the ROL "Total EFZ" row.
        /// </summary>
        private CellFormatM summaryNormalFieldCF;
        private CellFormatM existingRatioCF;
        private CellFormatM proposedRatioCF;
        private CellFormatM totalRowCF;

        /// <summary>
        /// Version number handed to the base report for this template; it is fixed at 1.
        /// </summary>
        public override int TemplateVersion { get { return 1; } }

        public override string TemplateName
        {
            get { return "CybeNia Template"; }
        }

        /// <summary>
        /// Fills reportDelegatesDict with one builder per requested calculation type, reading
        /// calcTypes by the enum value cast to int. Each key is added at most once in this method.
        /// </summary>
        protected override void DefineDelegateMethods()
        {
            // When both VSC and APSH are requested, a single combined report covers both. The APSH
            // entities are removed so that the combined sheet is not produced twice.
            if (calcTypes[(int)CalculationType.VSC] || calcTypes[(int)CalculationType.APSH])
            {
                // Only APSH was requested, so the combined builder is registered under APSH and no
                // VSC entry exists. CreateVSCAPSH later checks which of the two keys is present to
                // pick the group name for the report.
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
            {
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            }
            if (calcTypes[(int)CalculationType.DD])
            {
                reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            }
            if (calcTypes[(int)CalculationType.AMENITY])
            {
                reportDelegatesDict.Add(CalculationType.AMENITY, CreateAmenity);
            }
            // Sunlight duration and sun exposure reports are only registered under the BS EN 17037
            // regulation.
            if (Regulation == Regulations.BS_EN17037)
            {
                if (calcTypes[(int)CalculationType.SDA])
                {
                    reportDelegatesDict.Add(CalculationType.SDA, CreateSDA);
                }
                if (calcTypes[(int)CalculationType.SE])
                {
                    reportDelegatesDict.Add(CalculationType.SE, CreateSE);
                }
            }
        }

        protected override void DefineExcelSheetIndices()
        {
            // Sheet indices count from 1 in this order. Inserting a key in the middle shifts every
            // key after it to a different sheet.
            int i = 0;
            // The combined detail sheet is sheet 1, and the VSC and APSH summaries are 2 and 3.
            // CreateVSCAPSH duplicates 2 and 3 for the room summaries, so these two must stay
            // summary layouts.
            ExcelSheetIndicesByCalcType["VSC-APSH"] = ++i;
            ExcelSheetIndicesByCalcType["VSC-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["APSH-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["ROL"] = ++i;
            ExcelSheetIndicesByCalcType["ROL-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["DD"] = ++i;
            ExcelSheetIndicesByCalcType["DD-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["Amenity"] = ++i;
            ExcelSheetIndicesByCalcType["SDA-BS_EN17037"] = ++i;
            ExcelSheetIndicesByCalcType["BS_EN17037-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["SE"] = ++i;
            ExcelSheetIndicesByCalcType["SE-Summary"] = ++i;
        }

        /// <summary>
        /// Lays out the combined window VSC, APSH and WPSH detail columns. showRoomApsh only moves
        /// the last printed column. The room sunlight columns are always defined, so their ids can
        /// be looked up in HeaderRow whether or not they print.
        /// </summary>
        protected override void DefineVSCAPSHColumnHeaders(bool showRoomApsh)
        {
            List<ColumnInfo> colHeaders = new List<ColumnInfo>();
            // Starts at -1 so that the first ++colIndex gives position 0, and each later column
            // takes the next position in adding order.
            int colIndex = -1;


            // The second argument is the column id used everywhere else. Positions follow the
            // order of adding, so ids can be reordered without changing any lookup.
            colHeaders.Add(new ColumnInfo(++colIndex, 2, "Floor Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 3, "Room Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 4, "Room Attribute"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5, "Property Type"));
            colHeaders.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            colHeaders.Add(new ColumnInfo(++colIndex, 7, "Window Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 8, "Window Attribute"));
            // Scenario column. Each window writes "Existing" on its first row and "Proposed" on
            // its second, so every window reads as a pair of rows.
            colHeaders.Add(new ColumnInfo(++colIndex, 51, "Scenario"));
            colHeaders.Add(new ColumnInfo(++colIndex, 600, "VSC Existing/Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 602, "Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 604, "Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 9, "Window Orientation"));
            colHeaders.Add(new ColumnInfo(++colIndex, 11, "Window Area"));
            // Use for Room VSC flag. Each window writes "YES" here on its existing row, and the
            // room VSC formulas weight a window only while this cell equals yes, so editing it in
            // the workbook drops that window from its room's VSC.
            colHeaders.Add(new ColumnInfo(++colIndex, 617, "Use for Room VSC"));
            // Room-level VSC. The upper merged block of the room holds the existing room value and
            // the lower block holds the proposed value, both written as formulas over the window
            // VSC column 600.
            colHeaders.Add(new ColumnInfo(++colIndex, 609, "Room VSC Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 611, "Room Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 612, "Room Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 700, "Window APSH Existing/Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 702, "Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 704, "Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 1000, "Window WPSH Existing/Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 1002, "Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 1004, "Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5000, "Room APSH Existing/Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5002, "Room Annual Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5004, "Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5100, "Room WPSH Existing/Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5102, "Room Winter Pr/Ex"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5104, "Meets TALDETEC Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 705, "Win APSH Loss"));
            colHeaders.Add(new ColumnInfo(++colIndex, 709, "Win APSH Passing Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 1009, "Win WPSH Passing Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 710, "Win Meets Both Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5005, "Room Annual Lost"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5009, "Room WPSH Passing Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5109, "Room WPSH Passing Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5010, "Room Meets Both Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 606, "VSC Calculation Date"));
            colHeaders.Add(new ColumnInfo(++colIndex, 607, "VSC Version"));
            colHeaders.Add(new ColumnInfo(++colIndex, 608, "VSC Method"));
            colHeaders.Add(new ColumnInfo(++colIndex, 706, "APSH Calculation Date"));
            colHeaders.Add(new ColumnInfo(++colIndex, 707, "APSH Version"));
            colHeaders.Add(new ColumnInfo(++colIndex, 708, "APSH Method"));

            // The last printed column is 5104 when room sunlight columns are shown, and 1004
            // otherwise.
            excelGenerator.CreateHeaderRow(colHeaders, showRoomApsh ? 5104 : 1004);
            if (SelfTest)
            {
                // These are column ids, not sheet positions.
                HashSet<int> colIndices = new HashSet<int>() { 51, 602, 611, 702, 705, 709, 1002, 1009, 5002, 5005, 5009, 5102, 5109 };
                excelGenerator.AddColumnsToHide(colIndices);
            }

            var colHeaderDict = excelGenerator.HeaderRow;
        }

        protected override void DefineROLColumnHeaders()
        {
            List<ColumnInfo> colHeaders = new List<ColumnInfo>();

            int colIndex = -1;

            colHeaders.Add(new ColumnInfo(++colIndex, 2, "Floor Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 3, "Room Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 4, "Room Attribute"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5, "Property Type"));
            colHeaders.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            // Scenario column. The room data row shows the area unit label, and both calculation
            // rows under it show "% of sector".
            colHeaders.Add(new ColumnInfo(++colIndex, 51, "Scenario"));
            colHeaders.Add(new ColumnInfo(++colIndex, 10, "Room Area"));
            colHeaders.Add(new ColumnInfo(++colIndex, 100, "Lit Area Existing of Room"));
            colHeaders.Add(new ColumnInfo(++colIndex, 121, "Lit Area Ex % of Room"));
            colHeaders.Add(new ColumnInfo(++colIndex, 109, "Front Zone Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 110, "First Zone Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 111, "Second Zone Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 112, "Make Weight Zone Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 101, "Lit Area Proposed of Room"));
            colHeaders.Add(new ColumnInfo(++colIndex, 122, "Lit Area Pr % of Room"));
            colHeaders.Add(new ColumnInfo(++colIndex, 105, "Lit Area Lost"));
            colHeaders.Add(new ColumnInfo(++colIndex, 113, "Front Zone Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 117, "Front Zone Loss"));
            colHeaders.Add(new ColumnInfo(++colIndex, 114, "First Zone Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 118, "First Zone Loss"));
            colHeaders.Add(new ColumnInfo(++colIndex, 115, "Second Zone Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 119, "Second Zone Loss"));
            colHeaders.Add(new ColumnInfo(++colIndex, 116, "Make Weight Zone Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 120, "Make Weight Zone Loss"));
            // Columns 123 and 124 hold the EFZ floored at 0, in square metres and square feet.
            // Columns 125 and 126 hold the signed EFZ in the same two units.
            colHeaders.Add(new ColumnInfo(++colIndex, 123, "EFZ Sq M"));
            colHeaders.Add(new ColumnInfo(++colIndex, 124, "EFZ Sq Ft"));
            colHeaders.Add(new ColumnInfo(++colIndex, 104, "Meets Criteria"));
            colHeaders.Add(new ColumnInfo(++colIndex, 52, ""));
            colHeaders.Add(new ColumnInfo(++colIndex, 125, "EFZ Sq M"));
            colHeaders.Add(new ColumnInfo(++colIndex, 126, "EFZ Sq Ft"));
            colHeaders.Add(new ColumnInfo(++colIndex, 106, "Calculation Date"));
            colHeaders.Add(new ColumnInfo(++colIndex, 107, "Calculation Version"));
            colHeaders.Add(new ColumnInfo(++colIndex, 108, "Calculation Method"));
            colHeaders.Add(new ColumnInfo(++colIndex, 127, "FrontZoneLossFactored"));
            colHeaders.Add(new ColumnInfo(++colIndex, 128, "FirstZoneLossFactored"));
            colHeaders.Add(new ColumnInfo(++colIndex, 129, "SecondZoneLossFactored"));
            colHeaders.Add(new ColumnInfo(++colIndex, 130, "MakeWeightZoneLossFactored"));

            // Meets Criteria (104) is passed as the last printed column, so the columns listed
            // after it are defined and written but fall outside the printed range.
            excelGenerator.CreateHeaderRow(colHeaders, 104);
        }

        protected override void DefineDDColumnHeaders()
        {
            List<ColumnInfo> colHeaders = new List<ColumnInfo>();

            int colIndex = -1;
            colHeaders.Add(new ColumnInfo(++colIndex, 2, "Floor Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 3, "Room Ref"));
            colHeaders.Add(new ColumnInfo(++colIndex, 4, "Room Attribute"));
            colHeaders.Add(new ColumnInfo(++colIndex, 5, "Property Type"));
            colHeaders.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            colHeaders.Add(new ColumnInfo(++colIndex, 10, "Area"));
            colHeaders.Add(new ColumnInfo(++colIndex, 200, "Lit Area Existing"));
            colHeaders.Add(new ColumnInfo(++colIndex, 209, "Lit Area Existing %"));
            colHeaders.Add(new ColumnInfo(++colIndex, 201, "Lit Area Proposed"));
            colHeaders.Add(new ColumnInfo(++colIndex, 210, "Lit Area Proposed %"));
            colHeaders.Add(new ColumnInfo(++colIndex, 202, "Ratio"));
            colHeaders.Add(new ColumnInfo(++colIndex, 204, "MeetsTALDETEC"));
            colHeaders.Add(new ColumnInfo(++colIndex, 206, "DD Calculation Date"));
            colHeaders.Add(new ColumnInfo(++colIndex, 207, "DD Version"));
            colHeaders.Add(new ColumnInfo(++colIndex, 208, "DD Method"));

            // Printing stops at MeetsTALDETEC (204), leaving the date, version and method columns
            // off the page.
            excelGenerator.CreateHeaderRow(colHeaders, 204);
        }

        /// <summary>
        /// Names the report, builds the shared cell formats, opens the template and registers the
        /// fonts. It must run before any sheet is set up, because the writers use ge,
        /// buildingNameCF and the ratio formats created here.
        /// </summary>
        protected override void OpenReport(string calcType, bool selfTest)
        {
            ReportName = selfTest ? "Self Test-" : "";
            // Example: ProjectNo "P1", a blank ProjectName, ModelName "M" and calcType "DD" give
            // "P1-M-DD". With selfTest set, the name becomes "Self Test-P1-M-DD".
            ReportName = ReportName + (string.IsNullOrWhiteSpace(ProjectNo) ? "" : string.Format("{0}-", ProjectNo));
            ReportName = ReportName + string.Format("{0}-", string.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName);
            ReportName += calcType;
            // The font name is fixed first, because every format below and every inserted font
            // reads ExcelBase.FontName.
            ExcelBase.FontName = "Arial";
            CellFormatM.DefaultFontName = ExcelBase.FontName;
            summaryFontSize = fontSize;

            // ge is the plain detail-row format. buildingNameCF and totalRowCF differ from it only
            // in the first flag after the font size.
            ge = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FF000000", "FFFFFFFF",
                VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            buildingNameCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false, "FF000000", "FFFFFFFF",
                VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // Unlike the detail formats, whose border flags are all false, summaryNormalFieldCF
            // sets two of its four flags and takes summaryRowColor as its text colour.
            summaryNormalFieldCF = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center,
                false, 0, 2);
            // The two ratio formats differ only in text colour. They mark existing and proposed
            // lit percentages in the ROL and DD sheets, and CreateROLEFZSummary copies them and
            // reads their TextColor.
            existingRatioCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center,
                false, 0, 2);
            proposedRatioCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center,
                false, 0, 2);
            totalRowCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center,
                false, 0, 2);

            // RGB 216, 216, 216 grey, shared by the two grey background formats built with 1 and 9
            // as their first argument.
            string greyBackGroundWarningColor = GetHexColor(216, 216, 216);
            greyBackGroundCF1 = new CellFormatM(1, greyBackGroundWarningColor, fontSize);
            greyBackGroundCF9 = new CellFormatM(9, greyBackGroundWarningColor, fontSize);
            // The template is opened only after all formats exist. The generator defaults and the
            // fonts below are set once the workbook is open.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;

            // Fonts are added to the stylesheet in this order and are referred to by their
            // position, so reordering them changes which font formats pick up.
            excelGenerator.InsertFont(ExcelBase.FontName, 12, true, false, "FF000000"); //ge
            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FF000000"); //proposal title
            excelGenerator.InsertFont(ExcelBase.FontName, 11, false, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, "FF00B050");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, "FFFF0000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, false, "FF00B050");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, false, "FFFF0000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, "FF000000");

            // The two summary fonts come last, plain and bold, in summaryRowColor.
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, summaryRowColor);
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, false, summaryRowColor);
        }

        /// <summary>
        /// Writes the building heading block and leaves CurrentRowIndex three rows further down, on
        /// the first data row of the building.
        /// </summary>
        protected override void AddBuildingNameRows(string buildingName)
        {

            // The building name spans three merged rows (the name row plus the two blank rows
            // after it). The ROL summary's row arithmetic counts on these 3 rows.
            excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex + 2, true);

            // The building name goes in column id 2, with all borders drawn.
            excelGenerator.StartCurrentDataRow();
            excelGenerator.AddDataToColumn(2, buildingName, buildingNameCF, CellBorder.ALL);
            excelGenerator.AppendCurrentDataRow();
            excelGenerator.InsertEmptyDataRow(2);
        }

        /// <summary>
        /// Entry point for the combined VSC/APSH report. It takes windows, or rooms when room
        /// sunlight is on and no window is given, and writes the detail sheet plus two or four
        /// summary sheets before saving.
        /// </summary>
        protected override void CreateVSCAPSH(List<ComputableEntity> ents)
        {
            // SelfTest is forced off while this report is built and restored at the end, so every
            // SelfTest check reached from here sees false.
            bool tempSelfTest = SelfTest;
            SelfTest = false;
            // These stay -1 unless room summaries are requested. They are only read inside the
            // calcRoomSunlights branches.
            int roomVscSheetIndex = -1;
            int roomApshSheetIndex = -1;
            int vscSheetIndex = ExcelSheetIndicesByCalcType["VSC-APSH"];
            int vscSummarySheetIndex = ExcelSheetIndicesByCalcType["VSC-Summary"];
            int apshSummarySheetIndex = ExcelSheetIndicesByCalcType["APSH-Summary"];
            List<ComputableEntity> roomEnts = null;
            // Non-window entities are dropped here. With room sunlight off, a list of rooms
            // therefore gives an empty window list.
            List<Window> windows = ents.OfType<Window>().ToList();

            bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report their windows.
            if (calcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(ents.OfType<Room>().ToList());

            // SelfTest is already false here, so the name never gets the Self Test prefix. The
            // group name is taken from whichever key DefineDelegateMethods registered.
            OpenReport(AddGroupName(reportDelegatesDict.ContainsKey(CalculationType.VSC) ? CalculationType.VSC : CalculationType.APSH, "VSC-APSH"), SelfTest);

            // The room summary sheets are copied from the summary templates before any sheet is
            // filled, so the copies start from the untouched layout.
            if (calcRoomSunlights)
            {
                string vscSheetName = excelGenerator.GetSheetName(vscSummarySheetIndex);
                string apshSheetName = excelGenerator.GetSheetName(apshSummarySheetIndex);
                // DuplicateSheet returns the index of the copy. That index is kept for GetSheet
                // and for the list of sheets to keep.
                roomVscSheetIndex = excelGenerator.DuplicateSheet(vscSheetName, $"Room {vscSheetName}");
                roomApshSheetIndex = excelGenerator.DuplicateSheet(apshSheetName, $"Room {apshSheetName}");
                // The room list for the room APSH summary is built from the windows, not from
                // ents.
                roomEnts = GetAllRooms(windows).ToComputableEntity();
            }

            // The detail sheet is set up and its headers defined before any row is written, since
            // every row and formula looks columns up in HeaderRow.
            excelGenerator.SetupNewSheet(vscSheetIndex);
            DefineVSCAPSHColumnHeaders(calcRoomSunlights);

            // The detail sheet must be built first. The summaries read the BuildingResult lists
            // and row ranges that it fills in.
            List<BuildingResult> buildingResults = CreateVSCAPSH(windows);

            // Each summary writer fills whatever sheet is current, so a GetSheet call must come
            // before each one.
            excelGenerator.GetSheet(vscSummarySheetIndex);
            CreateVSCSummary(buildingResults);
            excelGenerator.GetSheet(apshSummarySheetIndex);
            // ents is the list handed in, not the window list. CreateAPSHSummary picks room or
            // window header wording from its first element, so rooms handed in give room wording
            // here too.
            CreateAPSHSummary(ents, buildingResults, false);

            // Sheets to keep: the detail sheet and both summaries, plus the two room copies when
            // they were made.
            List<int> sheetIndices = new List<int>() { vscSheetIndex, vscSummarySheetIndex, apshSummarySheetIndex };

            if (calcRoomSunlights)
            {
                excelGenerator.GetSheet(roomVscSheetIndex);
                CreateVSCRoomSummary(buildingResults);
                excelGenerator.GetSheet(roomApshSheetIndex);
                CreateAPSHSummary(roomEnts, buildingResults, true);
                sheetIndices.Add(roomVscSheetIndex);
                sheetIndices.Add(roomApshSheetIndex);
            }
            // Sheets not in this list are deleted, so an index left out here loses its sheet.
            excelGenerator.DeleteUnusedSheets(sheetIndices.ToArray());
            excelGenerator.SaveReport(ReportPath);
            // Restores the caller's SelfTest value only after the workbook has been saved.
            SelfTest = tempSelfTest;
        }

        /// <summary>
        /// Entry point for the ROL report. It writes the room detail sheet in square metres, then
        /// the EFZ summary, then deletes the other sheets and saves.
        /// </summary>
        protected override void CreateROL(List<ComputableEntity> rooms)
        {
            List<Room> roomEnts = rooms.OfType<Room>().ToList();


            string name = AddGroupName(CalculationType.ROL, "ROL");
            OpenReport(name, false);
            int sheetIndex = ExcelSheetIndicesByCalcType["ROL"];
            int summarySheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];

            // The ROL sheet becomes current before its headers are defined and its start row is
            // read.
            excelGenerator.SetupNewSheet(sheetIndex);
            DefineROLColumnHeaders();

            // Captured before any building is written. The EFZ summary starts its row arithmetic
            // from this row, where the first building name block begins.
            int rolStartRow = excelGenerator.CurrentRowIndex;
            string rolSheetName = excelGenerator.GetCurrentSheetName();
            // A copy of the ROL sheet's column map is taken while that sheet is current. The
            // summary reads column letters from it after GetSheet has switched to the summary
            // sheet.
            Dictionary<int, ColumnInfo> rolSheetHeaderRow = new Dictionary<int, ColumnInfo>(excelGenerator.HeaderRow);


            // false selects metres, so the direct EFZ sums go into 123 and 125 and the converted
            // ones into 124 and 126.
            CreateROL(roomEnts, false);
            excelGenerator.GetSheet(summarySheetIndex);
            CreateROLEFZSummary(roomEnts, rolSheetName, rolStartRow, rolSheetHeaderRow);

            // Only the ROL and ROL summary sheets survive. Every other template sheet is deleted
            // before saving.
            excelGenerator.DeleteUnusedSheets(sheetIndex, summarySheetIndex);
            excelGenerator.SaveReport(ReportPath);

        }

        /// <summary>
        /// Entry point for the DD report. As in the combined report, SelfTest is false while the
        /// sheets are built and is restored after saving.
        /// </summary>
        protected override void CreateDD(List<ComputableEntity> rooms)
        {
            bool tempSelfTest = SelfTest;
            SelfTest = false;
            List<Room> roomEnts = rooms.OfType<Room>().ToList();
            OpenReport(AddGroupName(CalculationType.DD, "DD"), SelfTest);

            // DD results are read for the BREEAMTRA regulation in metres, whatever Regulation the
            // report has, and are passed to the writer.
            var ddResults = CalculationResults.GetInstance(CalculationType.DD, Regulations.BREEAMTRA, "meter");

            int ddSheetIndex = ExcelSheetIndicesByCalcType["DD"];
            int summarySheetIndex = ExcelSheetIndicesByCalcType["DD-Summary"];

            excelGenerator.SetupNewSheet(ddSheetIndex);
            if (SelfTest)
            {
                excelGenerator.SetCellValue($"Report Title: Daylight Distribution Analysis - Proposed Scheme <Report Title>", "A5");
            }
            DefineDDColumnHeaders();

            // Detail rows are written first. The summary counts the per-building result lists that
            // this call returns.
            List<BuildingResult> bldResults = CreateDD(roomEnts, ddResults);

            excelGenerator.GetSheet(summarySheetIndex);
            CreateDDSummary(roomEnts, bldResults);

            excelGenerator.DeleteUnusedSheets(ddSheetIndex, summarySheetIndex);
            excelGenerator.SaveReport(ReportPath);
            SelfTest = tempSelfTest;
        }

        /// <summary>
        /// Writes the combined detail sheet and returns one BuildingResult per building, holding
        /// its VSC, APSH, WPSH and room lists and its first and last sheet rows. Each window takes
        /// an existing row and a proposed row, so a room with n windows spans 2n rows.
        /// </summary>
        private List<BuildingResult> CreateVSCAPSH(List<Window> windows)
        {
            // All three result sets are read for the BREEAMTRA regulation in metres, whatever
            // Regulation the report has.
            CalculationResults vscResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BREEAMTRA, "meter");
            CalculationResults winAPSHResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BREEAMTRA, "meter");
            CalculationResults winWPSHResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BREEAMTRA, "meter");
            var colHeaderDict = excelGenerator.HeaderRow;

            // GroupBy keeps the order in which groups first appear. Buildings, floors and rooms
            // are therefore written in the order of their first window in the list.
            var bldgWindowGroup = windows.GroupBy(groupWindowsByBuildingName);

            List<BuildingResult> bldResults = new List<BuildingResult>();

            // With IgnoreNorthFace set, north-facing windows show "*North" instead of sunlight
            // values and are left out of the sunlight counts.
            bool setNorthFacingInvisible = ProjectDetails.Instance.IgnoreNorthFace;
            bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;

            // roomNameFormat has no border and is used for the informational columns. resultCF
            // below has hairline borders and is the base format of every result row.
            CellFormatM roomNameFormat = new CellFormatM()
            {
                Font = ExcelBase.FontName,
                FontSize = fontSize,
            };
            CellFormatM resultCF = new CellFormatM()
            {
                Font = ExcelBase.FontName,
                FontSize = fontSize,
                CellBorder = new CellBorderM(true, BorderStyles.Hairline, "FF000000"),
            };
            // These column ids get a thin right edge, so that the groups of columns read as boxes.
            List<int> columnNumsToOutline = new List<int>();
            columnNumsToOutline.Add(7);
            columnNumsToOutline.Add(604);
            columnNumsToOutline.Add(612);
            columnNumsToOutline.Add(1004);
            columnNumsToOutline.Add(5104);

            Dictionary<int, CellFormatM> borderCFDict = new Dictionary<int, CellFormatM>();
            Dictionary<int, CellFormatM> borderCFDict2 = new Dictionary<int, CellFormatM>();
            foreach (int colNum in columnNumsToOutline)
            {
                // Each outlined column id gets its own format. borderCFDict gives the right edge
                // on ordinary rows, and borderCFDict2 adds the bottom edge for a room's last row.
                CellFormatM newCF = new CellFormatM(resultCF);
                newCF.CellBorder.RightStyle = BorderStyles.Thin;
                borderCFDict[colNum] = newCF;

                // borderCFDict2 adds a bottom edge as well. It is used on the last row of a room.
                CellFormatM newCF2 = new CellFormatM(newCF);
                newCF2.CellBorder.BottomStyle = BorderStyles.Thin;
                borderCFDict2[colNum] = newCF2;
            }

            foreach (var bldgGroup in bldgWindowGroup)
            {
                List<Window> bldgWindows = bldgGroup.ToList();
                // Every group holds at least one window, so index 0 is always present.
                AddBuildingNameRows(bldgWindows[0].BuildingName);

                // A window that shows up more than once in a building is added to the summary
                // results only once. The id falls back to SerializableId when there is no handle
                // id, taken with the link for a linked window, as ids are per document.
                HashSet<string> processedWindowIdSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // The summaries read these five lists. VSC gets one entry per distinct window,
                // APSH and WPSH one per distinct window not skipped as north-facing, and the room
                // keys one per room group not skipped as all-north.
                BuildingResult windowResults = new BuildingResult(bldgWindows[0].BuildingName, new List<CalculationType>() {
                    CalculationType.VerticalSkyComponent,
                    CalculationType.AnnualProbableSunlightHour,
                    CalculationType.WinterProbableSunlightHour,
                    CalculationType.RoomAPSH,
                    CalculationType.RoomWPSH
                });

                bldResults.Add(windowResults);
                // First data row of the building, right after its three name rows. The room VSC
                // summary counts from here.
                windowResults.FirstRowIndex = excelGenerator.CurrentRowIndex;

                foreach (var floorGroup in bldgWindows.GroupBy(groupWindowsByFloorName))
                {
                    List<Window> floorWindows = floorGroup.ToList();

                    // Start of the floor block. It is used to merge the floor column once every
                    // room of the floor is written.
                    int floorStartIndex = excelGenerator.CurrentRowIndex;
                    foreach (var roomGroup in floorWindows.GroupBy(groupWindowsByRoomName))
                    {
                        List<Window> roomWindows = roomGroup.ToList();
                        var firstWindow = roomWindows[0];

                        Room room = firstWindow.Room;
                        // True only when IgnoreNorthFace is set and every window of the room faces
                        // north. It switches the room sunlight columns to "*North".
                        bool wasLightRoomNorth = setNorthFacingInvisible && AreAllWindowsInRoomNorthFacing(room);

                        // First row of this room. The room-level merges and the split of column
                        // 609 are measured from it.
                        int calcRowStart = excelGenerator.CurrentRowIndex;

                        // Formula fragments: the existing numerator and denominator
                        // (vscEx_CalcStr, wsex_CalcStr) and the proposed ones (aspp_CalcStr,
                        // wspp_CalcStr). They are built in full before the first row is written,
                        // because the room values go on rows whose window cells are written later.
                        string vscEx_CalcStr = "";
                        string aspp_CalcStr = "";
                        string wspp_CalcStr = "";
                        string wsex_CalcStr = "";

                        // Room-level sunlight results are fetched once per room group. They enter
                        // the summary lists whether or not room sunlight is on, unless the room is
                        // all-north.
                        PSHResultDetails roomApshResult = winAPSHResults.GetResults(room) as PSHResultDetails;
                        PSHResultDetails roomWpshResult = winWPSHResults.GetResults(room) as PSHResultDetails;

                        // Rooms whose windows all face north are left out of the room APSH and
                        // WPSH summaries, but they still appear in the detail sheet.
                        if (!wasLightRoomNorth)
                        {
                            windowResults.EntitiesResults[CalculationType.RoomAPSH].Add(roomApshResult);
                            windowResults.EntitiesResults[CalculationType.RoomWPSH].Add(roomWpshResult);
                        }
                        // Counts the rows already written for this room. It finds the row where
                        // the proposed room values go.
                        int vscCalcDependentCount = 0;
                        // Existing row of the window being processed; its proposed row is one
                        // below, in winAPSH_WPSH_StartRow. Example: a room starting on row 10 with
                        // two windows has existing rows 10 and 12 and proposed rows 11 and 13.
                        int calcStartRow = excelGenerator.CurrentRowIndex;
                        int winAPSH_WPSH_StartRow = excelGenerator.CurrentRowIndex + 1;

                        // Column letters of window VSC, window area and the Use for Room VSC flag,
                        // looked up once per room.
                        string vscCol = colHeaderDict[600].Letter;
                        string aaCol = colHeaderDict[11].Letter;
                        string calcUseCol = colHeaderDict[617].Letter;

                        // Builds the room VSC formulas before any row is written. Each window
                        // takes two rows, existing then proposed, so the row offsets step by 2.
                        // Windows with a sky component of -1 are left out of the sum.
                        for (int j = 0; j < roomWindows.Count; j++)
                        {
                            // With a single window, the room VSC refers straight to that window's
                            // cells. The denominator stays empty, so the value is written as a
                            // plain reference.
                            if (roomWindows.Count == 1)
                            {
                                // A window whose existing or proposed VSC is -1 (N/R) is left out, as in the room sum below.
                                vscEx_CalcStr = roomWindows[j].SkyComponents[(int)RoomSegment.Existing] != -1 ? string.Format("{0}{1}", vscCol, calcStartRow) : "";
                                aspp_CalcStr = roomWindows[j].SkyComponents[(int)RoomSegment.Proposed] != -1 ? string.Format("{0}{1}", vscCol, winAPSH_WPSH_StartRow) : "";
                            }
                            else
                            {
                                // The flag test compares with lowercase "yes" while column 617 is
                                // written as "YES". Excel's = comparison of text ignores case, so
                                // the written value passes.
                                if (roomWindows[j].SkyComponents[(int)RoomSegment.Existing] != -1)
                                {
                                    if (j > 0)
                                    {
                                        vscEx_CalcStr += "+";
                                        wsex_CalcStr += "+";
                                    }
                                    // Area-weighted VSC term. It only counts when the window's
                                    // "Use for Room VSC" cell is "yes". For example, VSC 20 on 2
                                    // m² plus VSC 30 on 1 m² gives (40 + 30) / 3 = 23.33.
                                    vscEx_CalcStr += string.Format("({0}{1} * {2}{3} * --({4}{5}=\"yes\"))", vscCol,
                                        calcStartRow, aaCol, calcStartRow, calcUseCol, calcStartRow);
                                    // The existing sum's own weighted-area denominator.
                                    wsex_CalcStr += string.Format("({0}{1} * --({2}{3}=\"yes\"))", aaCol, calcStartRow, calcUseCol, calcStartRow);
                                }
                                if (roomWindows[j].SkyComponents[(int)RoomSegment.Proposed] != -1)
                                {
                                    if (j > 0)
                                    {
                                        aspp_CalcStr += "+";
                                        wspp_CalcStr += "+";
                                    }
                                    // The proposed term takes VSC from the proposed row, but area
                                    // and flag from the existing row. Window area and the flag are
                                    // only written on each window's existing row.
                                    aspp_CalcStr += string.Format("({0}{1} * {2}{3} * --({4}{5}=\"yes\"))", vscCol,
                                        winAPSH_WPSH_StartRow, aaCol, calcStartRow, calcUseCol, calcStartRow);

                                    // Weighted-area denominator of the proposed room VSC. It is
                                    // only built for rooms with more than one window.
                                    wspp_CalcStr += string.Format("({0}{1} * --({2}{3}=\"yes\"))", aaCol, calcStartRow, calcUseCol, calcStartRow);
                                }

                            }
                            calcStartRow += 2;
                            winAPSH_WPSH_StartRow += 2;
                        }

                        // Second pass: writes the two rows of each window, the existing row first.
                        for (int j = 0; j < roomWindows.Count; j++)
                        {
                            Window window = roomWindows[j];
                            // First of the window's two rows. The per-window merges at the end
                            // span from here to the proposed row.
                            int currentWindowRow = excelGenerator.CurrentRowIndex;
                            bool thisWindowIsNorth = setNorthFacingInvisible && window.IsNorthFacing;

                            // Rows default to resultCF, so cells added without their own format
                            // get hairline borders.
                            excelGenerator.StartCurrentDataRow(resultCF);
                            excelGenerator.AddDataToColumn(2, window.FloorName);
                            excelGenerator.AddDataToColumn(7, window.Name, borderCFDict[7]);
                            excelGenerator.AddDataToColumn(8, window.Description);
                            // Room details go only on the room's first row. Columns 3 and 6 are
                            // merged over the whole room block afterwards.
                            if (j == 0)
                            {
                                excelGenerator.AddDataToColumn(3, window.RoomName);
                                excelGenerator.AddDataToColumn(4, window.Room == null ? "No Room" : window.Room.Description);
                                excelGenerator.AddDataToColumn(5, window.Room == null ? "No Room" : window.Room.PropertyType);
                                excelGenerator.AddDataToColumn(6, window.Room == null ? "No Room" : window.Room.RoomType);
                            }

                            ResultDetails vscResult = vscResults.GetResults(window);
                            PSHResultDetails apshResult = winAPSHResults.GetResults(window) as PSHResultDetails;
                            PSHResultDetails wpshResult = winWPSHResults.GetResults(window) as PSHResultDetails;
                            // Example: a linked window with no HandleId, LinkedModelId "L" and
                            // SerializableId "S" gets the key "L:S". A window with a HandleId uses
                            // the HandleId as it is.
                            var windowEntId = string.IsNullOrWhiteSpace(window.Id.HandleId) ? (window.IsFromLinkedModel ? window.LinkedModelId + ":" : "") + window.Id.SerializableId : window.Id.HandleId;
                            if (!processedWindowIdSet.Contains(windowEntId))
                            {
                                // Only the first occurrence of a key adds results. A repeated
                                // window is printed each time it appears but is counted once in
                                // the summaries.
                                windowResults.EntitiesResults[CalculationType.VerticalSkyComponent].Add(vscResult);

                                // North-facing windows still count toward VSC, but are left out of
                                // the APSH and WPSH counts when IgnoreNorthFace is set.
                                if (!thisWindowIsNorth)
                                {
                                    windowResults.EntitiesResults[CalculationType.AnnualProbableSunlightHour].Add(apshResult);
                                    windowResults.EntitiesResults[CalculationType.WinterProbableSunlightHour].Add(wpshResult);
                                }
                                processedWindowIdSet.Add(windowEntId);
                            }


                            // Existing row: scenario label and existing VSC, then the ratio and
                            // verdict, which sit on this row and are merged down over the proposed
                            // row.
                            excelGenerator.AddDataToColumn(51, "Existing", null, CellBorder.None, -1, "FFFF0000");
                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResult.Existing, 0, "N/R"), null, CellBorder.None, -1, "FFFF0000");
                            excelGenerator.AddDataToColumn(602, CreateCellValue(vscResult.Ratio, 0, "N/R"));
                            excelGenerator.AddDataToColumn(604, vscResult.YesOrNoText, borderCFDict[604]);

                            // North-facing windows under IgnoreNorthFace get "*North" in every
                            // window sunlight column and blanks in the passing-criteria columns.
                            if (thisWindowIsNorth)
                            {
                                excelGenerator.AddDataToColumn(700, "*North", null, CellBorder.None, 0, "FFFF0000");
                                excelGenerator.AddDataToColumn(702, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(704, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1000, "*North", null, CellBorder.None, 0, "FFFF0000");
                                excelGenerator.AddDataToColumn(1002, "*North", null, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(1004, "*North", borderCFDict[1004], CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(705, "*North", roomNameFormat, CellBorder.None, 0);
                                excelGenerator.AddDataToColumn(709, "", roomNameFormat, CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(1009, "", roomNameFormat, CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(710, "", roomNameFormat, CellBorder.None, -1);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshResult.Existing, 0, "N/R"), null, CellBorder.None, -1, "FFFF0000");
                                excelGenerator.AddDataToColumn(702, CreateCellValue(apshResult.Ratio, 0, "N/R"));
                                excelGenerator.AddDataToColumn(704, apshResult.YesOrNoText);
                                excelGenerator.AddDataToColumn(1000, CreateCellValue(wpshResult.Existing, 0, "N/R"), null, CellBorder.None, -1, "FFFF0000");
                                excelGenerator.AddDataToColumn(1002, CreateCellValue(wpshResult.Ratio, 0, "N/R"));
                                excelGenerator.AddDataToColumn(1004, wpshResult.YesOrNoText, borderCFDict[1004]);
                                // Annual loss is "N/A" when either the existing or the proposed
                                // APSH is negative. Otherwise the result's AnnualLoss is written.
                                excelGenerator.AddDataToColumn(705, apshResult.Existing < 0 || apshResult.Proposed < 0 ? "N/A" : (object)apshResult.AnnualLoss, roomNameFormat);
                                excelGenerator.AddDataToColumn(709, apshResult.PassingCriteria, roomNameFormat);
                                excelGenerator.AddDataToColumn(1009, wpshResult.PassingCriteria, roomNameFormat);

                                // Example on row 20, with 704 in column X and 1004 in column Y:
                                // =IF(AND(X20="YES",Y20="YES"),"YES","NO").
                                string bothPassFormula = string.Format("=IF(AND({0}{1}=\"YES\",{2}{3}=\"YES\"),\"YES\",\"NO\")",
                                        colHeaderDict[704].Letter, excelGenerator.CurrentRowIndex, colHeaderDict[1004].Letter, excelGenerator.CurrentRowIndex);
                                excelGenerator.AddDataToColumn(710, bothPassFormula, roomNameFormat);
                            }

                            excelGenerator.AddDataToColumn(9, window.GetOrientationInfo(true, true, true, ""));
                            excelGenerator.AddDataToColumn(11, window.Area);
                            // Every window is flagged YES here, so by default all windows count
                            // toward their room's VSC.
                            excelGenerator.AddDataToColumn(617, "YES");
                            // Calculation date, version and method come from the VSC and APSH
                            // results only; WPSH has no such columns.
                            excelGenerator.AddDataToColumn(606, vscResult.CalcDateTime, roomNameFormat);
                            excelGenerator.AddDataToColumn(607, vscResult.Version, roomNameFormat);
                            excelGenerator.AddDataToColumn(608, vscResult.CalcMethod, roomNameFormat);
                            excelGenerator.AddDataToColumn(706, apshResult.CalcDateTime, roomNameFormat);
                            excelGenerator.AddDataToColumn(707, apshResult.Version, roomNameFormat);
                            excelGenerator.AddDataToColumn(708, apshResult.CalcMethod, roomNameFormat);

                            //for room apsh calculations
                            if (calcRoomSunlights)
                            {
                                // The room VSC, its ratio and verdict, and the existing room
                                // sunlight values go on the room's first row only.
                                if (j == 0)
                                {
                                    // A room with no usable window gets "N/A"; with a denominator,
                                    // the sum is divided and rounded to RoundingPrecision.
                                    string vscVal = vscEx_CalcStr;

                                    if (string.IsNullOrWhiteSpace(vscVal))
                                    {
                                        vscVal = "N/A";
                                    }
                                    else if (string.IsNullOrWhiteSpace(wsex_CalcStr))
                                    {
                                        vscVal = "=" + vscVal;
                                    }
                                    else
                                    {
                                        vscVal = string.Format("=ROUND(({0}) / ({1}), {2})", vscVal, wsex_CalcStr, RoundingPrecision);
                                    }

                                    excelGenerator.AddDataToColumn(609, vscVal, null, CellBorder.None, 2, "FFFF0000");

                                    // Cell holding the existing room VSC, on this first row of the
                                    // room.
                                    string vscRoundCF = string.Format("{0}{1}", colHeaderDict[609].Letter, excelGenerator.CurrentRowIndex);
                                    // The proposed room VSC sits on row calcRowStart + window
                                    // count, the first row of the lower merged block in column
                                    // 609.
                                    string vscErrorCF = string.Format("{0}{1}", colHeaderDict[609].Letter, calcRowStart + roomWindows.Count);

                                    // Room Pr/Ex is proposed over existing. It is 0 if either
                                    // value is "N/A", and 1 when the existing value is 0, which
                                    // avoids dividing by zero.
                                    string calcPassCF = string.Format("=IF(OR({0}=\"N/A\", {1}=\"N/A\"), 0, IF({2}=0, 1, ROUND({3}/{4}, {5})))", vscErrorCF, vscRoundCF,
                                        vscRoundCF, vscErrorCF, vscRoundCF, RoundingPrecision);
                                    // The room passes if the proposed VSC reaches the pass target,
                                    // or if the ratio reaches the ratio target.
                                    string resultPassCF = string.Format("=IF(OR({0}{1} >={2}, {3}{4} >= {5}), \"YES\", \"NO\")",
                                        colHeaderDict[609].Letter, calcRowStart + roomWindows.Count, vscResults.Criterion.PassTarget,
                                        colHeaderDict[611].Letter, excelGenerator.CurrentRowIndex, vscResults.Criterion.RatioTarget);

                                    // Example: an existing room VSC of 20 and a proposed one of 16
                                    // give ROUND(16/20) = 0.8. An existing value of 0 gives 1.
                                    excelGenerator.AddDataToColumn(611, calcPassCF, null, CellBorder.None, 2);
                                    // With no proposed window VSC the room's proposed 609 is "N/A", which ">=" reads as
                                    // above any number; such a room gets no verdict, as the VSC results give.
                                    excelGenerator.AddDataToColumn(612, string.IsNullOrWhiteSpace(aspp_CalcStr) ? "N/A" : resultPassCF, borderCFDict[612], CellBorder.None, 0);

                                    //room apsh data
                                    if (wasLightRoomNorth)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, 0, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5002, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5004, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, 0, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5102, "*North", null, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5104, "*North", borderCFDict[5104], CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5005, "*North", roomNameFormat, CellBorder.None, 0);
                                        excelGenerator.AddDataToColumn(5009, "", roomNameFormat, CellBorder.None, -1);
                                        excelGenerator.AddDataToColumn(5109, "", roomNameFormat, CellBorder.None, -1);
                                        excelGenerator.AddDataToColumn(5010, "", roomNameFormat, CellBorder.None, -1);
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000,
                                            CreateCellValue(roomApshResult.Existing, 0, "N/R"), null, CellBorder.None, -1, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5002,
                                            CreateCellValue(roomApshResult.Ratio, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5004, roomApshResult.YesOrNoText);
                                        excelGenerator.AddDataToColumn(5100,
                                            CreateCellValue(roomWpshResult.Existing, 0, "N/R"), null, CellBorder.None, -1, "FFFF0000");
                                        excelGenerator.AddDataToColumn(5102,
                                            CreateCellValue(roomWpshResult.Ratio, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5104, roomWpshResult.YesOrNoText, borderCFDict[5104]);
                                        // Same rule as the window column 705: "N/A" when either
                                        // room APSH value is negative.
                                        excelGenerator.AddDataToColumn(5005, roomApshResult.Existing < 0 || roomApshResult.Proposed < 0 ? "N/A" : (object)roomApshResult.AnnualLoss, roomNameFormat);
                                        excelGenerator.AddDataToColumn(5009, roomApshResult.PassingCriteria, roomNameFormat);
                                        excelGenerator.AddDataToColumn(5109, roomWpshResult.PassingCriteria, roomNameFormat);

                                        string apshWpshPassFormula = string.Format("=IF(AND({0}{1}=\"YES\",{2}{3}=\"YES\"),\"YES\",\"NO\")",
                                            colHeaderDict[5004].Letter, excelGenerator.CurrentRowIndex, colHeaderDict[5104].Letter,
                                            excelGenerator.CurrentRowIndex);
                                        excelGenerator.AddDataToColumn(5010, apshWpshPassFormula, roomNameFormat);
                                    }
                                }
                                else
                                {
                                    // Rows after the first still need the right-edge format in 612
                                    // and 5104, so the column outline runs down the whole room.
                                    excelGenerator.AddDataToColumn(612, "", borderCFDict[612]);
                                    excelGenerator.AddDataToColumn(5104, "", borderCFDict[5104]);
                                }
                                // vscCalcDependentCount counts the rows written for the room. It
                                // equals the window count on row calcRowStart + count, which can
                                // be either an existing or a proposed row. For example, with 2
                                // windows it is the second window's existing row; with 3 windows
                                // it is the second window's proposed row. That is why the same
                                // block appears in both places.
                                if (vscCalcDependentCount == roomWindows.Count)
                                {
                                    string vscVal = aspp_CalcStr;
                                    if (string.IsNullOrWhiteSpace(vscVal))
                                    {
                                        vscVal = "N/A";
                                    }
                                    else if (string.IsNullOrWhiteSpace(wspp_CalcStr))
                                    {
                                        vscVal = "=" + vscVal;
                                    }
                                    else
                                    {
                                        vscVal = string.Format("=ROUND(({0}) / ({1}), {2})", vscVal, wspp_CalcStr, RoundingPrecision);
                                    }

                                    // The proposed room VSC goes into the first cell of the lower
                                    // block of 609, where the merge below starts at calcRowStart
                                    // plus the window count.
                                    excelGenerator.AddDataToColumn(609, vscVal, null, CellBorder.None, 2, "FF00B050");

                                    if (wasLightRoomNorth)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, -1, "FF00B050");
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000,
                                            CreateCellValue(roomApshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100,
                                            CreateCellValue(roomWpshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");
                                    }
                                }
                            }

                            // Counted after the existing row, so on the next row it equals the
                            // number of rows written so far.
                            vscCalcDependentCount++;
                            excelGenerator.AppendCurrentDataRow();

                            // A fresh copy for each proposed row, so setting the bottom border
                            // leaves resultCF unchanged.
                            CellFormatM newResultCF = new CellFormatM(resultCF);
                            // Only the room's last proposed row gets the thin bottom border.
                            if (j == roomWindows.Count - 1)
                            {
                                newResultCF.CellBorder.BottomStyle = BorderStyles.Thin;
                            }

                            excelGenerator.StartCurrentDataRow(newResultCF);
                            if (j == roomWindows.Count - 1)
                            {
                                excelGenerator.AddDataToColumn(7, "", borderCFDict2[7], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(604, "", borderCFDict2[604], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(612, "", borderCFDict2[612], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(1004, "", borderCFDict2[1004], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(5104, "", borderCFDict2[5104], CellBorder.None, -1);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(7, "", borderCFDict[7], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(604, "", borderCFDict[604], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(612, "", borderCFDict[612], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(1004, "", borderCFDict[1004], CellBorder.None, -1);
                                excelGenerator.AddDataToColumn(5104, "", borderCFDict[5104], CellBorder.None, -1);
                            }

                            excelGenerator.AddDataToColumn(51, "Proposed", null, CellBorder.None, -1, "FF00B050");

                            // Proposed window VSC. The room proposed formula refers to this cell
                            // through winAPSH_WPSH_StartRow.
                            excelGenerator.AddDataToColumn(600,
                                    CreateCellValue(vscResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");

                            // North windows show "*North" on the proposed row too, in both window
                            // sunlight columns.
                            if (thisWindowIsNorth)
                            {
                                excelGenerator.AddDataToColumn(700, "*North", null, CellBorder.None, 0, "FF00B050");
                                excelGenerator.AddDataToColumn(1000, "*North", null, CellBorder.None, 0, "FF00B050");
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(700,
                                     CreateCellValue(apshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");
                                excelGenerator.AddDataToColumn(1000,
                                    CreateCellValue(wpshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");
                            }


                            // Same check as the existing-row branch, for when the split row falls
                            // on a proposed row.
                            if (vscCalcDependentCount == roomWindows.Count)
                            {
                                if (calcRoomSunlights)
                                {
                                    string vscVal = aspp_CalcStr;
                                    if (string.IsNullOrWhiteSpace(vscVal))
                                    {
                                        vscVal = "N/A";
                                    }
                                    else if (string.IsNullOrWhiteSpace(wspp_CalcStr))
                                    {
                                        vscVal = "=" + vscVal;
                                    }
                                    else
                                    {
                                        vscVal = string.Format("=ROUND(({0}) / ({1}), {2})", vscVal, wspp_CalcStr, RoundingPrecision);
                                    }

                                    excelGenerator.AddDataToColumn(609, vscVal, null, CellBorder.None, 2, "FF00B050");

                                    if (wasLightRoomNorth)
                                    {
                                        excelGenerator.AddDataToColumn(5000, "*North", null, CellBorder.None, 0, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100, "*North", null, CellBorder.None, 0, "FF00B050");
                                    }
                                    else
                                    {
                                        excelGenerator.AddDataToColumn(5000,
                                            CreateCellValue(roomApshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");
                                        excelGenerator.AddDataToColumn(5100,
                                            CreateCellValue(roomWpshResult.Proposed, 0, "N/R"), null, CellBorder.None, -1, "FF00B050");

                                    }
                                }
                            }

                            vscCalcDependentCount++;
                            excelGenerator.AppendCurrentDataRow();

                            // Each window's existing and proposed rows are merged in the columns
                            // that hold a single value per window.
                            excelGenerator.MergeCells(7, currentWindowRow, 7, excelGenerator.PreviousRowIndex);
                            // The VSC, APSH and WPSH ratio and verdict columns are merged per
                            // window, so each shows once over its two rows.
                            excelGenerator.MergeCells(602, currentWindowRow, 602, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(604, currentWindowRow, 604, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(702, currentWindowRow, 702, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(704, currentWindowRow, 704, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(1002, currentWindowRow, 1002, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(1004, currentWindowRow, 1004, excelGenerator.PreviousRowIndex);

                        }
                        // Room-wide merges over all 2n rows: room name, room use, room VSC ratio
                        // and verdict, and the room sunlight ratio and verdict columns.
                        excelGenerator.MergeCells(3, calcRowStart, 3, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(6, calcRowStart, 6, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(611, calcRowStart, 611, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(612, calcRowStart, 612, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(5002, calcRowStart, 5002, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(5004, calcRowStart, 5004, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(5102, calcRowStart, 5102, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(5104, calcRowStart, 5104, excelGenerator.PreviousRowIndex);

                        // Column 609 and the room sunlight columns are split into an upper
                        // existing block and a lower proposed block. A single window already has
                        // one cell per scenario, so it needs no merge.
                        if (roomWindows.Count > 1)
                        {
                            // Example: two windows from row 10 merge rows 10 to 11 (existing) and
                            // 12 to 13 (proposed) in 609, 5000 and 5100.
                            excelGenerator.MergeCells(609, calcRowStart, 609, calcRowStart + roomWindows.Count - 1);
                            excelGenerator.MergeCells(609, calcRowStart + roomWindows.Count, 609, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(5000, calcRowStart, 5000, calcRowStart + roomWindows.Count - 1);
                            excelGenerator.MergeCells(5000, calcRowStart + roomWindows.Count, 5000, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(5100, calcRowStart, 5100, calcRowStart + roomWindows.Count - 1);
                            excelGenerator.MergeCells(5100, calcRowStart + roomWindows.Count, 5100, excelGenerator.PreviousRowIndex);
                        }

                        // Draws an outline from Scenario (51) to the VSC verdict (604) around the
                        // room's block.
                        excelGenerator.AddOutlineBorder(51, calcRowStart, 604, excelGenerator.PreviousRowIndex);
                    }

                    excelGenerator.MergeCells(2, floorStartIndex, 2, excelGenerator.PreviousRowIndex);
                    // Updated after every floor, so it ends on the building's last row. The room
                    // VSC summary counts rows up to it.
                    windowResults.LastRowIndex = excelGenerator.PreviousRowIndex;
                }
            }
            // CreateSheet is called once, after every building, with the generator's start and end
            // column letters and the report's tag values.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            return bldResults;

        }

        /// <summary>
        /// Builds one row per building with room or window counts for APSH, WPSH and both, followed
        /// by a total row.
        /// </summary>
        private void CreateAPSHSummary(List<ComputableEntity> ents, List<BuildingResult> buildingResults, bool isRoomApsh)
        {
            // Nothing is written for an empty entity list. This also keeps the later ents[0] check
            // in range.
            if (ents.HasNoElement()) return;

            int startingCol = 0;
            // First free row in column A of the summary template. Building rows start here, and
            // the formulas use these row numbers directly.
            int i = excelGenerator.GetStartingRowNumber("A");
            int summarySheetRow = i;
            // Eleven columns, A to K: name, tested count, APSH passes, APSH ratio, APSH fails,
            // WPSH passes, WPSH ratio, WPSH fails, both passing, both ratio and fails either.
            int headerColCountMax = 11;
            List<RowM> rows = new List<RowM>();

            // Zero-based columns whose third border style is Medium instead of None, marking the
            // start of each column group.
            List<int> groupTitleBorderIndexList = new List<int>() { 0, 1, 4, 7, 10 };

            for (int j = 0; j < buildingResults.Count; j++)
            {
                BuildingResult bldgResult = buildingResults[j];
                // isRoomApsh switches between the room lists and the window lists of the same
                // BuildingResult.
                List<ResultDetails> passResults =
                    bldgResult.EntitiesResults[isRoomApsh ? CalculationType.RoomAPSH : CalculationType.AnnualProbableSunlightHour];
                List<ResultDetails> wintPassResults =
                    bldgResult.EntitiesResults[isRoomApsh ? CalculationType.RoomWPSH : CalculationType.WinterProbableSunlightHour];
                // Buildings with no APSH results get no row. summarySheetRow only advances for
                // rows actually added, so the row references stay aligned.
                if (passResults.Count == 0)
                {
                    continue;
                }

                string name = bldgResult.Name;

                RowM rm = new RowM(headerColCountMax);
                List<CellM> cells = rm.Cells;
                for (int k = 0; k < headerColCountMax; k++)
                {
                    // Each cell gets its own format object, so the border set on the next line
                    // affects only that cell.
                    cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false,
                        summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                    cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, borderStyle, BorderStyles.Hairline, "FF000000");
                }

                rm.AddCellContent(0, name, 0);
                rm.AddCellContent(1, passResults.Count);
                // PassOrFail 1 counts as a pass and 0 as a fail. Any other value is in the tested
                // count in B but in neither count.
                rm.AddCellContent(2, passResults.Count(rd => rd.PassOrFail == 1));
                //6.	Ratio of number of rooms that meet the TALDETEC criteria for loss of daylight over the total number of project rooms
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);
                rm.AddCellContent(4, passResults.Count(rd => rd.PassOrFail == 0));
                rm.AddCellContent(5, wintPassResults.Count(rd => rd.PassOrFail == 1));
                // Example: 4 tested and 3 passing WPSH give F/B = 0.75. The IF returns 0 instead
                // of dividing when B is 0.
                rm.AddCellContent(6, string.Format("=IF(B{0}=0,0,F{0}/B{0})", summarySheetRow), 9);
                rm.AddCellContent(7, wintPassResults.Count(rd => rd.PassOrFail == 0));

                int apshWpshPassCount = 0;
                for (int k = 0; k < passResults.Count; k++)
                {
                    // APSH and WPSH results are added in pairs, so index k refers to the same
                    // window or room in both lists.
                    if (passResults[k].PassOrFail == 1 && wintPassResults[k].PassOrFail == 1) { apshWpshPassCount++; }
                }

                // Count of windows or rooms passing both APSH and WPSH, from the pairwise loop
                // above.
                rm.AddCellContent(8, apshWpshPassCount);
                //6.	Ratio of number of rooms that meet the TALDETEC criteria for loss of daylight over the total number of project rooms
                rm.AddCellContent(9, string.Format("=IF(B{0}=0,0,I{0}/B{0})", summarySheetRow), 9);
                // Fails either, as E and H count fails (== 0): a window or room with no verdict (N/A) is no fail.
                rm.AddCellContent(10, passResults.Where((rd, k) => rd.PassOrFail == 0 || wintPassResults[k].PassOrFail == 0).Count());

                rows.Add(rm);
                summarySheetRow++;
            }

            if (rows.Count > 0)
            {
                RowM rm = new RowM(headerColCountMax);
                for (int k = 0; k < headerColCountMax; k++)
                {
                    rm.Cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false,
                        summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                    rm.Cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, borderStyle, BorderStyles.Thin, "FF000000");
                }

                rm.AddCellContent(0, "Total", 0);
                // Totals sum the building rows from the first row i to summarySheetRow - 1. The
                // total row itself sits on summarySheetRow.
                rm.AddCellContent(1, string.Format("=SUM(B{0}:B{1})", i, summarySheetRow - 1));
                rm.AddCellContent(2, string.Format("=SUM(C{0}:C{1})", i, summarySheetRow - 1));
                // Ratios on the total row divide the summed counts rather than averaging the
                // building ratios. For example, 2 of 4 and 6 of 6 give 8/10 = 0.8.
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);
                rm.AddCellContent(4, string.Format("=SUM(E{0}:E{1})", i, summarySheetRow - 1));
                rm.AddCellContent(5, string.Format("=SUM(F{0}:F{1})", i, summarySheetRow - 1));
                rm.AddCellContent(6, string.Format("=IF(B{0}=0,0,F{0}/B{0})", summarySheetRow), 9);
                rm.AddCellContent(7, string.Format("=SUM(H{0}:H{1})", i, summarySheetRow - 1));
                rm.AddCellContent(8, string.Format("=SUM(I{0}:I{1})", i, summarySheetRow - 1));
                rm.AddCellContent(9, string.Format("=IF(B{0}=0,0,I{0}/B{0})", summarySheetRow), 9);
                rm.AddCellContent(10, string.Format("=SUM(K{0}:K{1})", i, summarySheetRow - 1));

                rows.Add(rm);
                // Example: a start row of 5 with two building rows puts them on rows 5 and 6 and
                // the total on row 7, whose sums read =SUM(B5:B6).
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startingCol), i));


                // Header labels are swapped to room wording when the entities are rooms.
                if (ents[0] is Room)
                {
                    excelGenerator.SetCellValue("Number of Rooms Tested", "B2");
                    excelGenerator.SetCellValue(string.Format("Rooms that meet TALDETEC Guidelines"), string.Format("C3"));
                    excelGenerator.SetCellValue(string.Format("Rooms that meet TALDETEC Guidelines"), string.Format("F3"));
                    excelGenerator.SetCellValue(string.Format("No. of Rooms Experiencing Adverse Impacts"), string.Format("E3"));
                    excelGenerator.SetCellValue(string.Format("No. of Rooms Experiencing Adverse Impacts"), string.Format("H3"));
                }
                string endCol = "H";
                // Print area runs from A1 down to the total row.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", endCol, summarySheetRow));

            }
        }

        /// <summary>
        /// Window VSC summary: one row per building with the window count, passes and pass ratio,
        /// plus three loss-band counts of failing windows when NeighbourTest is set, then a total
        /// row. Every building gets a row, even one with no windows.
        /// </summary>
        private void CreateVSCSummary(List<BuildingResult> buildingResults)
        {
            int startingCol = 0;
            int i = excelGenerator.GetStartingRowNumber("A");
            int summarySheetRow = i;
            int headerColCountMax = 7;
            // Failing windows are banded by loss, 1 - ratio: [0.2, 0.3), [0.3, 0.4) and [0.4,
            // 1.001). The top edge above 1 lets a ratio of 0 (a loss of 1) fall into the last
            // band. For example, a ratio of 0.65 is a loss of 0.35, which lands in the middle
            // band.
            double[] taldetecRatios = new double[] { 0.2, 0.3, 0.4, 1.001 };
            // colsToSkip holds 1-based column numbers, while k counts from 0, hence the k + 1
            // lookups.
            HashSet<int> colsToSkip = SelfTest ? new HashSet<int>() { 5, 6, 7 } : new HashSet<int>();
            // Zero-based columns that get the Medium border style.
            List<int> groupTitleBorderIndexList = new List<int>() { 0, 1, 3, 6 };
            List<RowM> rows = new List<RowM>();


            foreach (BuildingResult bldgResult in buildingResults)
            {
                RowM rm = new RowM(headerColCountMax);
                List<CellM> cells = rm.Cells;
                for (int k = 0; k < headerColCountMax; k++)
                {
                    // Skipped columns keep the default format of a new RowM cell.
                    if (!colsToSkip.Contains(k + 1))
                    {
                        cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                        cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, borderStyle, BorderStyles.Hairline, "FF000000");
                    }
                }

                // One entry per distinct window, as collected by the detail writer, including
                // north-facing windows.
                List<ResultDetails> windowResults = bldgResult.EntitiesResults[CalculationType.VerticalSkyComponent];
                rm.AddCellContent(0, bldgResult.Name, 0);
                rm.AddCellContent(1, windowResults.Count);
                rm.AddCellContent(2, windowResults.Count(rd => rd.PassOrFail == 1));
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                //3 ranges, 0.2-0.3, 0.3-0.4, >0.4, we dont need to do anything about the case 0.0xx-0.1xx since it is taken care off by the criteria range
                if (NeighbourTest)
                {
                    for (int k = 0; k < taldetecRatios.Length - 1; k++)
                    {
                        double minFactor = taldetecRatios[k];
                        double maxFactor = taldetecRatios[k + 1];
                        // Example: a failing window with ratio 0.65 has a loss of 0.35 and lands
                        // in k = 1, column F. A ratio of 0.85 (loss 0.15) falls in no band.
                        rm.AddCellContent(4 + k, windowResults.Count(rd =>
                        rd.PassOrFail == 0 && 1 - rd.Ratio >= minFactor && 1 - rd.Ratio < maxFactor));
                    }
                }

                rows.Add(rm);
                summarySheetRow++;
            }

            if (rows.Count > 0)
            {
                RowM rm = new RowM(headerColCountMax);
                for (int k = 0; k < headerColCountMax; k++)
                {
                    if (!colsToSkip.Contains(k + 1))
                    {
                        rm.Cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                        rm.Cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, borderStyle, BorderStyles.Thin, "FF000000");
                    }
                }

                rm.AddCellContent(0, "Total", 0);
                rm.AddCellContent(1, string.Format("=SUM(B{0}:B{1})", i, summarySheetRow - 1));
                rm.AddCellContent(2, string.Format("=SUM(C{0}:C{1})", i, summarySheetRow - 1));
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                // Without NeighbourTest, the band columns stay empty on every row, including the
                // total.
                if (NeighbourTest)
                {
                    rm.AddCellContent(4, string.Format("=SUM(E{0}:E{1})", i, summarySheetRow - 1));
                    rm.AddCellContent(5, string.Format("=SUM(F{0}:F{1})", i, summarySheetRow - 1));
                    rm.AddCellContent(6, string.Format("=SUM(G{0}:G{1})", i, summarySheetRow - 1));
                }

                rows.Add(rm);

                // Under SelfTest, the band columns are hidden and printing stops at D.
                string lastPrintCol = SelfTest ? "D" : "G";
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startingCol), i));
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", lastPrintCol, summarySheetRow));

                excelGenerator.HideColumnsByIndex(colsToSkip);
            }
        }

        /// <summary>
        /// Room VSC summary on the duplicated sheet. Instead of counting result lists, each
        /// building row holds COUNTIF formulas over that building's rows on the detail sheet, from
        /// FirstRowIndex to LastRowIndex.
        /// </summary>
        private void CreateVSCRoomSummary(List<BuildingResult> buildingResults)
        {
            int startingCol = 0;
            int i = excelGenerator.GetStartingRowNumber("A");
            int summarySheetRow = i;
            int headerColCountMax = 7;
            HashSet<int> colsToSkip = SelfTest ? new HashSet<int>() { 5, 6, 7 } : new HashSet<int>();
            List<int> groupTitleBorderIndexList = new List<int>() { 0, 1, 3, 6 };
            List<RowM> rows = new List<RowM>();


            foreach (BuildingResult bldgResult in buildingResults)
            {
                RowM rm = new RowM(headerColCountMax);
                List<CellM> cells = rm.Cells;
                for (int k = 0; k < headerColCountMax; k++)
                {
                    if (!colsToSkip.Contains(k + 1))
                    {
                        cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                        cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Hairline, borderStyle, BorderStyles.Hairline, "FF000000");
                    }
                }

                rm.AddCellContent(0, bldgResult.Name, 0);
                // Counts rooms from the detail sheet by sheet name and fixed column letters over
                // the building's row range. Moving columns on the detail sheet, or renaming it,
                // changes what these count. The "<>" criterion counts non-empty cells.
                rm.AddCellContent(1, string.Format("=COUNTIF('Daylight & Sunlight'!AH{0}:'Daylight & Sunlight'!AH{1},\"<>\"&\"\")", bldgResult.FirstRowIndex, bldgResult.LastRowIndex));
                // Passes are the cells equal to YES in column Q over the same rows.
                rm.AddCellContent(2, string.Format("=COUNTIF('Daylight & Sunlight'!Q{0}:'Daylight & Sunlight'!Q{1},\"YES\")", bldgResult.FirstRowIndex, bldgResult.LastRowIndex));
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                //3 ranges, 0.2-0.3, 0.3-0.4, >0.4, we dont need to do anything about the case 0.0xx-0.1xx since it is taken care off by the criteria range
                if (NeighbourTest)
                {
                    // Failing rooms are banded by Pr/Ex: [0.7, 0.8), [0.6, 0.7) and below 0.6.
                    rm.AddCellContent(4, string.Format("=COUNTIFS('Daylight & Sunlight'!Q{0}:'Daylight & Sunlight'!Q{1},\"NO\", 'Daylight & Sunlight'!P{0}:'Daylight & Sunlight'!P{1}, \"< 0.8\", 'Daylight & Sunlight'!P{0}:'Daylight & Sunlight'!P{1}, \">= 0.7\")", bldgResult.FirstRowIndex, bldgResult.LastRowIndex));
                    rm.AddCellContent(5, string.Format("=COUNTIFS('Daylight & Sunlight'!Q{0}:'Daylight & Sunlight'!Q{1},\"NO\", 'Daylight & Sunlight'!P{0}:'Daylight & Sunlight'!P{1}, \"< 0.7\", 'Daylight & Sunlight'!P{0}:'Daylight & Sunlight'!P{1}, \">= 0.6\")", bldgResult.FirstRowIndex, bldgResult.LastRowIndex));
                    rm.AddCellContent(6, string.Format("=COUNTIFS('Daylight & Sunlight'!Q{0}:'Daylight & Sunlight'!Q{1},\"NO\", 'Daylight & Sunlight'!P{0}:'Daylight & Sunlight'!P{1}, \"< 0.6\")", bldgResult.FirstRowIndex, bldgResult.LastRowIndex));
                }

                rows.Add(rm);
                summarySheetRow++;
            }

            if (rows.Count > 0)
            {
                RowM rm = new RowM(headerColCountMax);
                for (int k = 0; k < headerColCountMax; k++)
                {
                    if (!colsToSkip.Contains(k + 1))
                    {
                        rm.Cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        BorderStyles borderStyle = groupTitleBorderIndexList.Contains(k) ? BorderStyles.Medium : BorderStyles.None;
                        rm.Cells[k].Format.CellBorder = new CellBorderM(true, true, true, true, BorderStyles.Hairline, BorderStyles.Thin, borderStyle, BorderStyles.Thin, "FF000000");
                    }
                }

                rm.AddCellContent(0, "Total", 0);
                rm.AddCellContent(1, string.Format("=SUM(B{0}:B{1})", i, summarySheetRow - 1));
                rm.AddCellContent(2, string.Format("=SUM(C{0}:C{1})", i, summarySheetRow - 1));
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                if (NeighbourTest)
                {
                    rm.AddCellContent(4, string.Format("=SUM(E{0}:E{1})", i, summarySheetRow - 1));
                    rm.AddCellContent(5, string.Format("=SUM(F{0}:F{1})", i, summarySheetRow - 1));
                    rm.AddCellContent(6, string.Format("=SUM(G{0}:G{1})", i, summarySheetRow - 1));
                }

                rows.Add(rm);

                // The template headings are replaced with room wording on this copy of the VSC
                // summary.
                excelGenerator.SetCellValue(string.Format("Number of Rooms Tested"), string.Format("B2"));
                excelGenerator.SetCellValue(string.Format("Rooms that meet TALDETEC Guidelines"), string.Format("C2"));
                excelGenerator.SetCellValue(string.Format("VSC Rooms"), string.Format("E2"));
                excelGenerator.SetCellValue(string.Format("No. of Rooms Experiencing Adverse Impacts"), string.Format("E3"));

                string lastPrintCol = SelfTest ? "D" : "G";
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startingCol), i));
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", lastPrintCol, summarySheetRow));

                excelGenerator.HideColumnsByIndex(colsToSkip);
            }
        }

        /// <summary>
        /// Writes the ROL detail sheet. Each room gets a data row of lit areas and zone formulas
        /// plus two calculation rows, and each building ends with a "Total EFZ" row. useSqFeet
        /// selects the results' unit and which EFZ columns hold the direct figures.
        /// </summary>
        private void CreateROL(List<Room> rooms, bool useSqFeet)
        {
            // Always true, so each room takes three rows. Turning it off would change the rows per
            // room that the EFZ summary's row arithmetic assumes.
            bool showCalcColumns = true;
            string rolFormula;
            double rolCriterion;
            CalculationResults rolResults = CalculationResults.GetInstance(CalculationType.ROL, Regulations.BREEAMTRA, useSqFeet ? "feet" : "meter");
            // The tolerance is taken once from the results' criterion. The per-room threshold
            // comes from ROLPassValues below.
            double rolPassTolerance = rolResults.Criterion.PassTolerance;

            var colHeaderDict = excelGenerator.HeaderRow;

            // The factor multiplies an area to give the other unit.
            double sqFtConversion = useSqFeet ? 0.09290304359661128 : 10.76391;

            foreach (var bldgGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> bldgRooms = bldgGroup.ToList();
                AddBuildingNameRows(bldgRooms[0].BuildingName);

                // First row after the building's name rows. The "Total EFZ" sums start here.
                int startRowIndex = excelGenerator.CurrentRowIndex;
                // Floor groups come straight from bldgGroup. The bldgRooms list is only used for
                // the building name.
                foreach (var floorGroup in bldgGroup.GroupBy(groupRoomsByFloorName))
                {
                    List<Room> floorRooms = floorGroup.ToList();

                    for (int j = 0; j < floorRooms.Count; j++)
                    {
                        Room room = floorRooms[j];
                        // Property types with no configured value fall back to a 0.5 criterion.
                        if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out rolCriterion)) { rolCriterion = 0.5; }
                        // ROL details for the room. Its roomArea, lit areas and lit percentages
                        // feed the data row.
                        ROLResultDetails rolRD = rolResults.GetResults(room) as ROLResultDetails;

                        int roomStartRow = excelGenerator.CurrentRowIndex;

                        // The data row uses ge, the plain detail format.
                        excelGenerator.StartCurrentDataRow(ge);

                        excelGenerator.AddDataToColumn(2, room.FloorName);
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        // The scenario column carries the unit label on the data row.
                        excelGenerator.AddDataToColumn(51, useSqFeet ? "Area Sq Ft" : "Area m2");
                        // Room area goes in column 10. Every zone formula divides it by 4.
                        excelGenerator.AddDataToColumn(10, rolRD.roomArea, null, CellBorder.None, 2);

                        var existing = rolRD.Existing < 0 ? "N/R" : (object)rolRD.Existing;
                        excelGenerator.AddDataToColumn(100, existing, null, CellBorder.None, 2);
                        // A negative value means there is no result and is shown as "N/A". An
                        // infinite ratio is written as its text form, because a numeric cell
                        // cannot hold infinity.
                        object roomLitExPercent = rolRD.litAreaExPercent < 0 ? "N/A" : (double.IsInfinity(rolRD.litAreaExPercent) ? rolRD.litAreaExPercent.ToString() : (object)rolRD.litAreaExPercent);
                        excelGenerator.AddDataToColumn(121, roomLitExPercent, existingRatioCF, CellBorder.None, 9);

                        // Front zone is the lit area capped at a quarter of the room. For example,
                        // area 40 and lit area 25 give min(10, 25) = 10.
                        rolFormula = string.Format("=IF(({0}{2}/4)<{1}{2}, ({0}{2}/4),{1}{2})", colHeaderDict[10].Letter, colHeaderDict[100].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(109, rolFormula, null, CellBorder.None, 2);

                        // First zone is the lit area left after the front zone, capped at a
                        // quarter: 25 - 10 = 15, so it takes 10.
                        rolFormula = string.Format("=IF(({0}{3}/4)>{1}{3}-{2}{3},{1}{3}-{2}{3},{0}{3}/4)",
                                        colHeaderDict[10].Letter, colHeaderDict[100].Letter, colHeaderDict[109].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(110, rolFormula, null, CellBorder.None, 2);

                        // Second zone uses the same cap on what is left: 25 - 10 - 10 = 5.
                        rolFormula = string.Format("=IF(({0}{4}/4)>{1}{4}-{2}{4}-{3}{4},{1}{4}-{2}{4}-{3}{4},{0}{4}/4)",
                                        colHeaderDict[10].Letter, colHeaderDict[100].Letter, colHeaderDict[109].Letter, colHeaderDict[110].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(111, rolFormula, null, CellBorder.None, 2);

                        // Make-weight is whatever remains after the three capped zones, 0 in the
                        // example. The four zones always add up to the lit area.
                        rolFormula = string.Format("={0}{4}-{1}{4}-{2}{4}-{3}{4}", colHeaderDict[100].Letter, colHeaderDict[109].Letter, colHeaderDict[110].Letter, colHeaderDict[111].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(112, rolFormula, null, CellBorder.None, 2);

                        var proposed = rolRD.Proposed < 0 ? "N/R" : (object)rolRD.Proposed;
                        excelGenerator.AddDataToColumn(101, proposed, null, CellBorder.None, 2);
                        object roomLitPrPercent = rolRD.litAreaPrPercent < 0 ? "N/A" : (double.IsInfinity(rolRD.litAreaPrPercent) ? rolRD.litAreaPrPercent.ToString()
                        : (object)rolRD.litAreaPrPercent);
                        excelGenerator.AddDataToColumn(122, roomLitPrPercent, proposedRatioCF, CellBorder.None, 9);

                        // Total lit-area loss is the sum of the four weighted zone losses, not the
                        // raw change in lit area.
                        rolFormula = string.Format("=SUM({0}{4}+{1}{4}+{2}{4}+{3}{4})", colHeaderDict[117].Letter, colHeaderDict[118].Letter, colHeaderDict[119].Letter,
                            colHeaderDict[120].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(105, rolFormula, null, CellBorder.None, 2);

                        rolFormula = string.Format("=IF(({0}{2}/4)<{1}{2}, ({0}{2}/4),{1}{2})", colHeaderDict[10].Letter, colHeaderDict[101].Letter, excelGenerator.CurrentRowIndex);
                        // The proposed zones repeat the existing zone rules, applied to the
                        // proposed lit area in column 101.
                        excelGenerator.AddDataToColumn(113, rolFormula, null, CellBorder.None, 2);

                        // Front zone loss carries the 1.5 weight, the first zone 1.0, the second
                        // 0.5 and the make-weight 0.25.
                        rolFormula = string.Format("=({0}{2}-{1}{2}) * 1.5", colHeaderDict[109].Letter, colHeaderDict[113].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(117, rolFormula, null, CellBorder.None, 2);

                        rolFormula = string.Format("=IF(({0}{3}/4)>{1}{3}-{2}{3},{1}{3}-{2}{3},{0}{3}/4)",
                                        colHeaderDict[10].Letter, colHeaderDict[101].Letter, colHeaderDict[113].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(114, rolFormula, null, CellBorder.None, 2);

                        rolFormula = string.Format("=({0}{2}-{1}{2}) * 1.0", colHeaderDict[110].Letter, colHeaderDict[114].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(118, rolFormula, null, CellBorder.None, 2);

                        rolFormula = string.Format("=IF(({0}{4}/4)>{1}{4}-{2}{4}-{3}{4},{1}{4}-{2}{4}-{3}{4},{0}{4}/4)",
                                        colHeaderDict[10].Letter, colHeaderDict[101].Letter, colHeaderDict[113].Letter, colHeaderDict[114].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(115, rolFormula, null, CellBorder.None, 2);

                        // Second zone loss, weighted by 0.5. When the proposed lit area is under
                        // half the room and differs from the existing lit area, the make-weight
                        // loss is folded in here. At half the room or more it is 0, because that
                        // loss is then carried by the make-weight column. For example, with area
                        // 40, existing lit area 40 and proposed 16: zones go 10/10/10/10 to
                        // 10/6/0/0, so the loss is (10 + 10) * 0.5 = 10.
                        rolFormula = string.Format("=(IF(AND({2}{7}/{0}{7}<0.5, {2}{7}<>{1}{7}), ({3}{7}-{4}{7}+{5}{7}-{6}{7}), IF({2}{7}/{0}{7}>=0.5, 0, {3}{7}-{4}{7}))) * 0.5",
                            colHeaderDict[10].Letter, colHeaderDict[100].Letter, colHeaderDict[101].Letter, colHeaderDict[111].Letter, colHeaderDict[115].Letter,
                            colHeaderDict[112].Letter, colHeaderDict[116].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(119, rolFormula, null, CellBorder.None, 2);

                        rolFormula = string.Format("={0}{4}-{1}{4}-{2}{4}-{3}{4}", colHeaderDict[101].Letter, colHeaderDict[113].Letter, colHeaderDict[114].Letter,
                            colHeaderDict[115].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(116, rolFormula, null, CellBorder.None, 2);

                        // Make-weight loss, weighted by 0.25. It is the mirror of the second zone
                        // rule: 0 when the second zone already took it, and second zone plus
                        // make-weight when the proposed lit area is at least half the room.
                        rolFormula = string.Format("=(IF(AND({2}{7}/{0}{7}<0.5, {2}{7}<>{1}{7}), 0, IF({2}{7}/{0}{7}>=0.5, ({5}{7}-{6}{7}+{3}{7}-{4}{7}), {5}{7}-{6}{7}))) * 0.25",
                            colHeaderDict[10].Letter, colHeaderDict[100].Letter, colHeaderDict[101].Letter, colHeaderDict[111].Letter, colHeaderDict[115].Letter,
                            colHeaderDict[112].Letter, colHeaderDict[116].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(120, rolFormula, null, CellBorder.None, 2);

                        // The main EFZ column is floored at 0, so a net gain shows as 0. The
                        // second EFZ formula keeps the signed sum.
                        string efz_sqm_formula = string.Format("=IF(SUM({0}{4},{1}{4},{2}{4},{3}{4})>0,SUM({0}{4},{1}{4},{2}{4},{3}{4}),0)",
                            colHeaderDict[117].Letter, colHeaderDict[118].Letter, colHeaderDict[119].Letter, colHeaderDict[120].Letter, excelGenerator.CurrentRowIndex);
                        // Example from the zone comments: losses of 0, 4, 10 and 0 give an EFZ of
                        // 14. If the lit area grew, the losses are negative, so the signed sum
                        // keeps a negative value while the floored column shows 0.
                        string efz_sqft_formula = string.Format("=SUM({0}{4},{1}{4},{2}{4},{3}{4})",
                            colHeaderDict[117].Letter, colHeaderDict[118].Letter, colHeaderDict[119].Letter, colHeaderDict[120].Letter, excelGenerator.CurrentRowIndex);
                        string efz_val_convertion_formula;

                        // In feet mode, the square-foot columns (124 and 126) hold the direct sums
                        // and the metre columns are derived from them. In metre mode it is the
                        // other way round.
                        if (useSqFeet)
                        {
                            excelGenerator.AddDataToColumn(124, efz_sqm_formula, null, CellBorder.None, 2);

                            // In feet mode the factor turns the square-foot figures into the
                            // metric columns. In metre mode the factor is square feet per square
                            // metre.
                            efz_val_convertion_formula = string.Format("={0}{2}* {1}", colHeaderDict[124].Letter, sqFtConversion, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(123, efz_val_convertion_formula, null, CellBorder.None, 2);

                            excelGenerator.AddDataToColumn(126, efz_sqft_formula, null, CellBorder.None, 2);

                            efz_val_convertion_formula = string.Format("={0}{2}* {1}", colHeaderDict[126].Letter, sqFtConversion, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(125, efz_val_convertion_formula, null, CellBorder.None, 2);
                        }
                        else
                        {
                            excelGenerator.AddDataToColumn(123, efz_sqm_formula, null, CellBorder.None, 2);

                            efz_val_convertion_formula = string.Format("={0}{2}* {1}", colHeaderDict[123].Letter, sqFtConversion, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(124, efz_val_convertion_formula, null, CellBorder.None, 2);

                            excelGenerator.AddDataToColumn(125, efz_sqft_formula, null, CellBorder.None, 2);

                            efz_val_convertion_formula = string.Format("={0}{2}* {1}", colHeaderDict[125].Letter, sqFtConversion, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(126, efz_val_convertion_formula, null, CellBorder.None, 2);

                        }

                        // A room fails only when both hold: the proposed lit percentage is below
                        // the criterion, and the drop from existing exceeds the tolerance. For
                        // example, with criterion 0.5 and tolerance 0.2, going from 0.6 to 0.45 is
                        // a drop of 0.15 and still passes.
                        rolFormula = string.Format("=IF(AND({1}{4}<{2},({0}{4}-{1}{4})>{3}),\"NO\",\"YES\")", colHeaderDict[121].Letter, colHeaderDict[122].Letter,
                            rolCriterion, rolPassTolerance, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(104, rolFormula);

                        excelGenerator.AddDataToColumn(106, rolRD.CalcDateTime);
                        excelGenerator.AddDataToColumn(107, rolRD.Version);
                        excelGenerator.AddDataToColumn(108, rolRD.CalcMethod);

                        excelGenerator.AppendCurrentDataRow();

                        if (showCalcColumns)
                        {
                            // First calculation row: each zone as a fraction of a quarter of the
                            // room, read from the data row. Example: a front zone of 10 in a room
                            // of 40 gives 10/(40/4) = 1.
                            excelGenerator.StartCurrentDataRow(ge);

                            excelGenerator.AddDataToColumn(51, "% of sector");


                            // The first calculation row shows each zone as a fraction of a quarter
                            // of the room, taken from the room's data row.
                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[109].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(109, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[110].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(110, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[111].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(111, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[112].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(112, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[113].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(113, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[114].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(114, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[115].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(115, rolFormula, null, CellBorder.None, 10);

                            rolFormula = string.Format("={0}{1}/({2}{3}/4)", colHeaderDict[116].Letter, roomStartRow, colHeaderDict[10].Letter, roomStartRow);
                            excelGenerator.AddDataToColumn(116, rolFormula, null, CellBorder.None, 10);

                            excelGenerator.AppendCurrentDataRow();

                            excelGenerator.StartCurrentDataRow(ge);
                            // roomEFZRow is the previous calculation row, so each value here is
                            // that fraction divided again by 4.
                            int roomEFZRow = excelGenerator.PreviousRowIndex;

                            excelGenerator.AddDataToColumn(51, "% of sector");
                            // Example: the 1 from the row above becomes 0.25.
                            excelGenerator.AddDataToColumn(109, string.Format("={0}{1}/4", colHeaderDict[109].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(110, string.Format("={0}{1}/4", colHeaderDict[110].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(111, string.Format("={0}{1}/4", colHeaderDict[111].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(112, string.Format("={0}{1}/4", colHeaderDict[112].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(113, string.Format("={0}{1}/4", colHeaderDict[113].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(114, string.Format("={0}{1}/4", colHeaderDict[114].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(115, string.Format("={0}{1}/4", colHeaderDict[115].Letter, roomEFZRow), null, CellBorder.None, 10);
                            excelGenerator.AddDataToColumn(116, string.Format("={0}{1}/4", colHeaderDict[116].Letter, roomEFZRow), null, CellBorder.None, 10);

                            excelGenerator.AppendCurrentDataRow();

                        }
                        // The room columns are merged down over the data row and both calculation
                        // rows, so each room reads as one block.
                        excelGenerator.MergeCells(2, roomStartRow, 2, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(3, roomStartRow, 3, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(4, roomStartRow, 4, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(5, roomStartRow, 5, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(6, roomStartRow, 6, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(10, roomStartRow, 10, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(100, roomStartRow, 100, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(101, roomStartRow, 101, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(121, roomStartRow, 121, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(122, roomStartRow, 122, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(105, roomStartRow, 105, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(117, roomStartRow, 117, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(118, roomStartRow, 118, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(119, roomStartRow, 119, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(120, roomStartRow, 120, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(123, roomStartRow, 123, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(124, roomStartRow, 124, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(104, roomStartRow, 104, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(125, roomStartRow, 125, excelGenerator.PreviousRowIndex, true);
                        excelGenerator.MergeCells(126, roomStartRow, 126, excelGenerator.PreviousRowIndex, true);

                        // Draws an outline from the first sheet column to the make-weight loss
                        // column (120) around the room's three rows.
                        excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, roomStartRow, colHeaderDict[120].Index, excelGenerator.PreviousRowIndex);
                    }
                }
                // The EFZ totals sum from startRowIndex, the first row after the building name
                // rows, down to the building's last calculation row.
                int totalFootRow = excelGenerator.CurrentRowIndex;

                excelGenerator.StartCurrentDataRow(totalRowCF);
                excelGenerator.AddDataToColumn(119, "Total EFZ");

                // The calculation rows write nothing to columns 123 to 126, so the sum picks up
                // only the room data rows. PreviousRowIndex is the last calculation row of the
                // building's last room.
                rolFormula = string.Format("=SUM({0}{1}:{2}{3})", colHeaderDict[123].Letter, startRowIndex, colHeaderDict[123].Letter, excelGenerator.PreviousRowIndex);
                excelGenerator.AddDataToColumn(123, rolFormula, null, CellBorder.None, 2);

                rolFormula = string.Format("=SUM({0}{1}:{2}{3})", colHeaderDict[124].Letter, startRowIndex, colHeaderDict[124].Letter, excelGenerator.PreviousRowIndex);
                excelGenerator.AddDataToColumn(124, rolFormula, null, CellBorder.None, 2);

                rolFormula = string.Format("=SUM({0}{1}:{2}{3})", colHeaderDict[125].Letter, startRowIndex, colHeaderDict[125].Letter, excelGenerator.PreviousRowIndex);
                excelGenerator.AddDataToColumn(125, rolFormula, null, CellBorder.None, 2);

                rolFormula = string.Format("=SUM({0}{1}:{2}{3})", colHeaderDict[126].Letter, startRowIndex, colHeaderDict[126].Letter, excelGenerator.PreviousRowIndex);
                excelGenerator.AddDataToColumn(126, rolFormula, null, CellBorder.None, 2);

                excelGenerator.AppendCurrentDataRow();
                // Two blank rows follow the total; the EFZ summary relies on this 3-row gap.
                excelGenerator.InsertEmptyDataRow(2);

                // The total cells are merged down over the total row and the two blank rows.
                excelGenerator.MergeCells(119, totalFootRow, 119, excelGenerator.PreviousRowIndex);
                excelGenerator.MergeCells(123, totalFootRow, 123, excelGenerator.PreviousRowIndex);
                excelGenerator.MergeCells(124, totalFootRow, 124, excelGenerator.PreviousRowIndex);
                excelGenerator.MergeCells(125, totalFootRow, 125, excelGenerator.PreviousRowIndex);
                excelGenerator.MergeCells(126, totalFootRow, 126, excelGenerator.PreviousRowIndex);
            }


            // The sheet and its highlighting are only written when at least one row was added.
            if (excelGenerator.CurrentRowIndex > excelGenerator.StartRowIndex)
            {
                excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

                // Highlights every row from the first data row down to MaxRowsCount whose "Meets
                // Criteria" cell is "NO". The condition uses a column-absolute, row-relative
                // reference so that each row tests itself.
                string diffFormatDataRange = string.Format("{0}{1}:{0}{2}", colHeaderDict[104].Letter, excelGenerator.StartRowIndex + 1, MaxRowsCount);
                // Differential format with two colours, applied by the conditional rule that
                // follows.
                uint differentialYesFormatIndex = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFF0B27A");
                string rolFailCondition = string.Format("${0}{1}=\"NO\"", colHeaderDict[104].Letter, excelGenerator.StartRowIndex + 1);
                excelGenerator.SetConditionalFormatting(diffFormatDataRange, ConditionalFormatValues.Expression, differentialYesFormatIndex, rolFailCondition);
            }
        }

        /// <summary>
        /// Builds the EFZ summary. It writes one row per run of rooms with the same building name,
        /// each referring to that building's cells on the ROL sheet by sheet name and copied column
        /// letters, then a total row.
        /// </summary>
        private void CreateROLEFZSummary(List<Room> rooms, string rolSheetName, int rolStartRow, Dictionary<int, ColumnInfo> rolSheetHeaderRow)
        {
            int startingCol = 0;
            int headerColCountMax = 8;
            int i = excelGenerator.GetStartingRowNumber("A");
            int summarySheetRow = i;
            // Needs at least one room; the first building name seeds the grouping.
            string bldg = rooms[0].BuildingName;
            // Number of rooms counted in the current building run.
            int rolForSector = 0;
            int lastRolEndRow = rolStartRow;
            // roomCountLetter is the metric EFZ column (123) and roomEFZCountLetter the
            // square-foot one (124). The other three letters are existing lit area, proposed lit
            // area and room area.
            string roomCountLetter = rolSheetHeaderRow[123].Letter;
            string roomEFZCountLetter = rolSheetHeaderRow[124].Letter;
            string roomLitCountLetter = rolSheetHeaderRow[100].Letter;
            string roomLitPrCountLetter = rolSheetHeaderRow[101].Letter;
            string roomAreaLetter = rolSheetHeaderRow[10].Letter;
            // Copies, so the border change leaves the detail formats untouched. NumberFormatId is
            // later set on these copies, which every building row shares.
            var cellFormatRatio = new CellFormatM(existingRatioCF);
            var cellFormatRatio2 = new CellFormatM(proposedRatioCF);
            cellFormatRatio.Borders = new bool[] { true, false, true, false };
            cellFormatRatio2.Borders = new bool[] { true, false, true, false };

            List<RowM> rows = new List<RowM>();

            // Runs one step past the end of the list, so that k == rooms.Count flushes the last
            // building's row.
            for (int k = 0; k <= rooms.Count; k++)
            {
                Room room = k < rooms.Count ? rooms[k] : null;
                // A run ends at the end of the list or when the building name changes. The row for
                // the finished run is built here.
                if (k == rooms.Count || !(bldg).Equals(room.BuildingName))
                {
                    // Row in the ROL sheet that holds this building's "Total EFZ" row. Each
                    // building starts with 3 name rows (the name plus two blank rows) and each
                    // room takes 3 rows (the data row plus two "% of sector" rows). For example,
                    // with lastRolEndRow 5 and 2 rooms, the total row is 5 + 3 + 6 = 14. This only
                    // lines up while CreateROL writes both calculation rows per room and rooms of
                    // one building sit next to each other in the list.
                    int row = lastRolEndRow + 3 + (3 * rolForSector);

                    var rm = new RowM(headerColCountMax);
                    rm.Cells[0].Content = bldg;
                    // Reads the building's EFZ totals from the ROL sheet, and shows blank rather
                    // than 0 when the total cell is empty.
                    rm.Cells[1].Content = string.Format("=IF('{0}'!{1}{2}=\"\", \"\",'{0}'!{1}{2})", rolSheetName, roomCountLetter, row);
                    rm.Cells[2].Content = string.Format("=IF('{0}'!{1}{2}=\"\", \"\",'{0}'!{1}{2})", rolSheetName, roomEFZCountLetter, row);
                    // Lit percentage for the building is summed lit area over summed room area
                    // across its block of rows. The range also takes in the name rows and
                    // calculation rows that fall inside it.
                    rm.Cells[3].Content = string.Format("=SUM('{0}'!{1}{3}:'{0}'!{1}{4})/SUM('{0}'!{2}{3}:'{0}'!{2}{4})", rolSheetName, roomLitCountLetter, roomAreaLetter,
                        lastRolEndRow, row - 1);
                    rm.Cells[4].Content = string.Format("=SUM('{0}'!{1}{3}:'{0}'!{1}{4})/SUM('{0}'!{2}{3}:'{0}'!{2}{4})", rolSheetName, roomLitPrCountLetter, roomAreaLetter,
                        lastRolEndRow, row - 1);
                    // F, G and H hold the summed room area, existing lit area and proposed lit
                    // area over the same block. The total row divides G and H by F.
                    rm.Cells[5].Content = string.Format("=SUM('{0}'!{1}{2}:'{0}'!{1}{3})", rolSheetName, roomAreaLetter, lastRolEndRow, row - 1);
                    rm.Cells[6].Content = string.Format("=SUM('{0}'!{1}{2}:'{0}'!{1}{3})", rolSheetName, roomLitCountLetter, lastRolEndRow, row - 1);
                    rm.Cells[7].Content = string.Format("=SUM('{0}'!{1}{2}:'{0}'!{1}{3})", rolSheetName, roomLitPrCountLetter, lastRolEndRow, row - 1);

                    rm.Cells[0].Format = summaryNormalFieldCF;
                    rm.Cells[1].Format = summaryNormalFieldCF;
                    rm.Cells[2].Format = summaryNormalFieldCF;
                    rm.Cells[3].Format = cellFormatRatio;
                    rm.Cells[3].Format.NumberFormatId = 9;
                    rm.Cells[4].Format = cellFormatRatio2;
                    rm.Cells[4].Format.NumberFormatId = 9;

                    summarySheetRow++;
                    rolForSector = 0;
                    // The total row is followed by two blank rows, so the next building's name
                    // rows start 3 rows further down, at 17 in the example above.
                    lastRolEndRow = row + 3;
                    rows.Add(rm);

                    // On the extra pass at k == rooms.Count there is no next building, so bldg is
                    // left as it is.
                    if (k < rooms.Count)
                    {
                        bldg = room.BuildingName;
                    }
                }
                // The room that opened a new run is counted after the reset, so it belongs to the
                // new building.
                if (room != null) { rolForSector++; }
            }

            if (rows.Count > 0)
            {
                // Last building row. The total row goes one below it.
                int roolEndRow = summarySheetRow - 1;
                var rm = new RowM(headerColCountMax);
                rm.Cells[0].Content = "Total";
                rm.Cells[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, summaryFontSize,
                    true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                rm.Cells[1].Content = string.Format("=SUM(B{0}:B{1})", i, roolEndRow);
                rm.Cells[1].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, summaryFontSize,
                    true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                rm.Cells[2].Content = string.Format("=SUM(C{0}:C{1})", i, roolEndRow);
                rm.Cells[2].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, summaryFontSize,
                    true, false, summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                // The total ratios divide the summed lit area by the summed room area (G/F and
                // H/F). Averaging the per-building ratios would weight small buildings too
                // heavily.
                rm.Cells[3].Content = string.Format("=(G{0} / F{0})", summarySheetRow);
                rm.Cells[3].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, summaryFontSize,
                    true, false, existingRatioCF.TextColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 9);
                // Example: a building with area 100 and 50 lit and one with area 300 and 60 lit
                // give 110/400 = 0.275, where the mean of 0.5 and 0.2 would be 0.35.
                rm.Cells[4].Content = string.Format("=(H{0} / F{0})", summarySheetRow);
                rm.Cells[4].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, summaryFontSize, true,
                    false, proposedRatioCF.TextColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 9);
                rm.Cells[5].Content = string.Format("=SUM(F{0}:F{1})", i, roolEndRow);
                rm.Cells[6].Content = string.Format("=SUM(G{0}:G{1})", i, roolEndRow);
                rm.Cells[7].Content = string.Format("=SUM(H{0}:H{1})", i, roolEndRow);

                rows.Add(rm);
                // Now points to the total row, where the print area ends.
                roolEndRow++;

                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startingCol), i));

                // The print area stops at column C, so the ratio and area columns are left off the
                // printed page.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$C${0}", roolEndRow));
            }
        }

        /// <summary>
        /// Writes the DD detail sheet, one row per room grouped by building and floor. It returns
        /// one BuildingResult per building, holding each room's DD details in sheet order.
        /// </summary>
        private List<BuildingResult> CreateDD(List<Room> rooms, CalculationResults ddResults)
        {
            var colHeaderDict = excelGenerator.HeaderRow;
            List<BuildingResult> bldResults = new List<BuildingResult>();

            foreach (var bldgGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> bldgRooms = bldgGroup.ToList();
                AddBuildingNameRows(bldgRooms[0].BuildingName);

                BuildingResult dayDlRes = new BuildingResult(bldgRooms[0].BuildingName, new List<CalculationType>() { CalculationType.DaylightDistribution });

                bldResults.Add(dayDlRes);

                // Copy of ge with all four border flags set, used for every room row.
                CellFormatM roomRowCF = new CellFormatM(ge);
                roomRowCF.Borders = new bool[] { true, true, true, true };
                foreach (var floorGroup in bldgGroup.GroupBy(groupRoomsByFloorName))
                {
                    List<Room> floorRooms = floorGroup.ToList();
                    int floorStartRow = excelGenerator.CurrentRowIndex;

                    foreach (Room room in floorRooms)
                    {
                        int roomStartRow = excelGenerator.CurrentRowIndex;
                        // Each room takes a single row, so the merges below only cover that row.
                        var detail = ddResults.GetResultDetails(room, SelfTest) as DDResultDetails;
                        // Every room adds its details, so the summary counts every room written.
                        dayDlRes.EntitiesResults[CalculationType.DaylightDistribution].Add(detail);

                        excelGenerator.StartCurrentDataRow(roomRowCF);

                        excelGenerator.AddDataToColumn(1, room.BuildingName);
                        excelGenerator.AddDataToColumn(2, room.FloorName);
                        excelGenerator.AddDataToColumn(3, room.Name);
                        excelGenerator.AddDataToColumn(4, room.Description);
                        excelGenerator.AddDataToColumn(5, room.PropertyType);
                        excelGenerator.AddDataToColumn(6, room.RoomType);
                        excelGenerator.AddDataToColumn(10, detail.RoomArea);
                        excelGenerator.AddDataToColumn(200, CreateCellValue(detail.Existing, 0, "N/R"));
                        excelGenerator.AddDataToColumn(201, CreateCellValue(detail.Proposed, 0, "N/R"));
                        excelGenerator.AddDataToColumn(209, CreateCellValue(detail.litAreaExPercent, 0, "N/A"),
                            existingRatioCF, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(210, CreateCellValue(detail.litAreaPrPercent, 0, "N/A"),
                            proposedRatioCF, CellBorder.None, 9);
                        // Ratio and verdict come straight from the results, not from sheet
                        // formulas.
                        excelGenerator.AddDataToColumn(202, CreateCellValue(detail.Ratio, 0, "N/A"));
                        excelGenerator.AddDataToColumn(204, detail.YesOrNoText);
                        excelGenerator.AddDataToColumn(206, detail.CalcDateTime);
                        excelGenerator.AddDataToColumn(207, detail.Version);
                        excelGenerator.AddDataToColumn(208, detail.CalcMethod);

                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.MergeCells(3, roomStartRow, 3, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(4, roomStartRow, 4, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(5, roomStartRow, 5, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(6, roomStartRow, 6, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(10, roomStartRow, 10, excelGenerator.PreviousRowIndex);

                        excelGenerator.MergeCells(202, roomStartRow, 202, excelGenerator.PreviousRowIndex);
                        excelGenerator.MergeCells(204, roomStartRow, 204, excelGenerator.PreviousRowIndex);

                        // Room columns 3 to 6 are outlined per room. The result block from column
                        // 10 to 204 is redrawn after every room from the floor's start row, so the
                        // last call covers the whole floor.
                        excelGenerator.AddOutlineBorder(colHeaderDict[3].Index, roomStartRow, colHeaderDict[6].Index, excelGenerator.PreviousRowIndex);
                        excelGenerator.AddOutlineBorder(colHeaderDict[10].Index, floorStartRow, colHeaderDict[204].Index, excelGenerator.PreviousRowIndex);
                    }
                    excelGenerator.MergeCells(2, floorStartRow, 2, excelGenerator.PreviousRowIndex, true);
                }

            }
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            if (SelfTest)
            {
                excelGenerator.HideColumnsByName(new HashSet<int>() { 200, 202 });
            }

            // Greys out each row whose "MeetsTALDETEC" cell is "NO", from the first data row down to
            // MaxRowsCount.
            string diffFormatDataRange = string.Format("{0}{1}:{0}{2}", colHeaderDict[204].Letter, excelGenerator.StartRowIndex, MaxRowsCount);
            uint differentialYesFormatIndex = excelGenerator.CreateDifferentialFormats("FFA6A6A6", "");
            string ddPassCondition = string.Format("${0}{1}=\"NO\"", colHeaderDict[204].Letter, excelGenerator.StartRowIndex);
            excelGenerator.SetConditionalFormatting(diffFormatDataRange, ConditionalFormatValues.Expression, differentialYesFormatIndex, ddPassCondition);
            return bldResults;

        }

        /// <summary>
        /// DD summary: per building, the room count, passes and pass ratio. When NeighbourTest is
        /// set, it also writes rooms that gained lit area with their ratio and three loss bands of
        /// failing rooms, then a total row.
        /// </summary>
        private void CreateDDSummary(List<Room> rooms, List<BuildingResult> buildingResults)
        {
            int startingCol = 0;
            int i = excelGenerator.GetStartingRowNumber("A");
            int summarySheetRow = i;
            // Nine columns, A to I: name, tested, passes, pass ratio, gains, gain ratio and the
            // three bands.
            int headerColCountMax = 9;
            // Loss bands for failing rooms, [0.2, 0.3), [0.3, 0.4) and [0.4, 1.001), as in the VSC
            // summary: a room with a ratio of 0 (a loss of 1) falls into the last band.
            double[] taldetecRatios = new double[] { 0.2, 0.3, 0.4, 1.001 };

            // Under SelfTest the gain and band columns are hidden, and the print area stops at D.
            HashSet<int> colsToSkip = SelfTest ? new HashSet<int>() { 5, 6, 7, 8, 9 } : new HashSet<int>();
            List<RowM> rows = new List<RowM>();


            foreach (BuildingResult bldgResult in buildingResults)
            {
                RowM rm = new RowM(headerColCountMax);
                List<CellM> cells = rm.Cells;
                for (int k = 0; k < headerColCountMax; k++)
                {
                    if (!colsToSkip.Contains(k + 1))
                    {
                        // Building rows set one border flag, the third; the total row sets all
                        // four.
                        cells[k].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                rm.AddCellContent(0, bldgResult.Name);
                List<ResultDetails> ddPassResults = bldgResult.EntitiesResults[CalculationType.DaylightDistribution];

                rm.AddCellContent(1, ddPassResults.Count);
                rm.AddCellContent(2, ddPassResults.Count(rd => rd.PassOrFail == 1));
                //6.	Ratio of number of rooms that meet the TALDETEC criteria for loss of daylight over the total number of project rooms
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                if (NeighbourTest)
                {
                    // Rooms that pass with a ratio above 1, meaning their lit area increased.
                    rm.AddCellContent(4, ddPassResults.Count(rd => rd.PassOrFail == 1 && rd.Ratio > 1));
                    rm.AddCellContent(5, string.Format("=IF(B{0}=0,0,E{0}/B{0})", summarySheetRow), 9);
                    //3 ranges, 0.2-0.3, 0.3-0.4, >0.4
                    for (int k = 0; k < taldetecRatios.Length - 1; k++)
                    {
                        double minFactor = taldetecRatios[k];
                        double maxFactor = taldetecRatios[k + 1];
                        // Example: a failing room with ratio 0.72 has a loss of 0.28 and counts in
                        // column G. A ratio of 0.5 (loss 0.5) counts in column I.
                        int count = ddPassResults.Count(rd => rd.PassOrFail == 0 && 1 - rd.Ratio >= minFactor && 1 - rd.Ratio < maxFactor);
                        rm.AddCellContent(6 + k, count);
                    }
                }

                rows.Add(rm);
                summarySheetRow++;
            }

            if (rows.Count > 0)
            {
                RowM rm = new RowM(headerColCountMax);
                for (int k = 0; k < headerColCountMax; k++)
                {
                    if (!colsToSkip.Contains(k + 1))
                    {
                        rm.Cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, ExcelBase.FontName, fontSize, true, false,
                            summaryRowColor, "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                rm.AddCellContent(0, "Total");
                rm.AddCellContent(1, string.Format("=SUM(B{0}:B{1})", i, summarySheetRow - 1));
                rm.AddCellContent(2, string.Format("=SUM(C{0}:C{1})", i, summarySheetRow - 1));
                rm.AddCellContent(3, string.Format("=IF(B{0}=0,0,C{0}/B{0})", summarySheetRow), 9);

                if (NeighbourTest)
                {
                    rm.AddCellContent(4, string.Format("=SUM(E{0}:E{1})", i, summarySheetRow - 1));
                    rm.AddCellContent(5, string.Format("=IF(B{0}=0,0,E{0}/B{0})", summarySheetRow), 9);
                    rm.AddCellContent(6, string.Format("=SUM({2}{0}:{2}{1})", i, summarySheetRow - 1, "G"));
                    rm.AddCellContent(7, string.Format("=SUM({2}{0}:{2}{1})", i, summarySheetRow - 1, "H"));
                    rm.AddCellContent(8, string.Format("=SUM({2}{0}:{2}{1})", i, summarySheetRow - 1, "I"));
                }

                rows.Add(rm);
                string lastPrintCol = SelfTest ? "D" : "I";
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startingCol), i));
                excelGenerator.SetPagePrintArea("$A$1", string.Format("${0}${1}", lastPrintCol, summarySheetRow));

                excelGenerator.HideColumnsByIndex(colsToSkip);

            }
        }
    }
}
