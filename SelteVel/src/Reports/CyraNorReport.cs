/*
 * Writes the CyraNor Excel workbooks for daylight and sunlight results. Each enabled calculation
 * type gets a delegate that opens a fresh workbook from the template, fills its sheets through the
 * shared excelGenerator, deletes the sheets it did not use and saves. To fill a sheet, the code
 * selects it with SetupNewSheet, defines its columns by numeric keys, then writes rows grouped by
 * building, floor and room. Formulas and later sheets find columns only through
 * excelGenerator.HeaderRow, so any column letter a later sheet needs is read before the next sheet
 * replaces that header. Most pass verdicts are written as Excel formulas against target values
 * rather than as stored results.
 */
using BridaNex;
using CalculationType = BridaNex.Helper.CalculationType;
using Regulations = BridaNex.Helper.Regulations;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Results;
using SelteVel.ReportGenerator;
using System;
using System.Collections.Generic;

using System.Linq;

namespace SelteVel.Reports
{
    /// <summary>
    /// Report variant built on DefaultReport. It keeps the base run and registers its own writers
    /// for VSC, APSH, DD, ADF and ROL. All writing goes through the inherited excelGenerator, which
    /// holds one current sheet, one current header row and a current row index. Because that state
    /// is shared, the methods below must run in the order each Create method calls them.
    /// </summary>
    class CyraNorReport : DefaultReport
    {
        /// <summary>
        /// Reported to the base report as the template this class expects. The sheet indices
        /// assigned in DefineExcelSheetIndices and the sheet copied by name in
        /// CreateRoomByRoomSummary are looked up in the workbook opened from TemplatePath.
        /// </summary>
        public override int TemplateVersion => 4;
        public override string TemplateName => "CyraNor Template";

        // [ROL] Formatting variables
        private CellFormatM rolTotalFailEfzCF;

        /// <summary>Field to store Meets Criteria column name in ROL sheet</summary>
        private string meetsCriteriaColumnName;

        #region Create Report Mehtods
        /// <summary>
        /// Wraps the base run so a failure in any report ends in an error notification instead of
        /// an exception. Only the exception message travels in ReportArgs, so the stack trace is
        /// not passed on. Whatever the base run wrote before the failure is not rolled back here;
        /// only the open workbook is closed.
        /// </summary>
        public override void CreateAll(
            Dictionary<CalculationType, List<ComputableEntity>> entitiesDict,
            bool selfTest,
            Regulations reg,
            Dictionary<CalculationType, string> grpNamesDict
        )
        {
            try
            {
                // The caller's selfTest flag is always overridden, so every CyraNor run takes the
                // non-self-test path of the base report.
                selfTest = false;
                base.CreateAll(entitiesDict, selfTest, reg, grpNamesDict);
            }
            catch (Exception ex)
            {
                // Runs before the notification, so listeners see the error only after the workbook
                // of the failing report has been closed by the generator.
                excelGenerator.CloseExcel();

                OnReportError(new DrasaVan.Notification.ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// calcTypes is indexed by the integer value of each CalculationType, and a type gets a
        /// writer only when its flag is set. Dictionary.Add throws on a key that is already
        /// present, so this runs once per fresh reportDelegatesDict. WPSH has no entry of its own:
        /// the APSH writer also computes and writes the winter results. VSC and APSH map to the
        /// private overloads taking entity lists; DD, ADF and ROL map to overrides of base methods.
        /// </summary>
        protected override void DefineDelegateMethods()
        {
            if (calcTypes[(int)CalculationType.VSC])
            {
                reportDelegatesDict.Add(CalculationType.VSC, CreateVSC);
            }
            if (calcTypes[(int)CalculationType.APSH])
            {
                reportDelegatesDict.Add(CalculationType.APSH, CreateAPSH);
            }
            if (calcTypes[(int)CalculationType.DD])
            {
                reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            }
            if (calcTypes[(int)CalculationType.ADF])
            {
                reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            }
            if (calcTypes[(int)CalculationType.ROL])
            {
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            }
        }
        /// <summary>
        /// Pre-increment makes the first key 1, so VSC is 1, PSH 2, DD 3, ADF 4, then the three
        /// sensitivity sheets 5 to 7, the four room-use summaries 8 to 11, RoomByRoomReport 12, ROL
        /// 13 and ROL-Summary 14. The keys are plain strings; the APSH writer looks up "PSH".
        /// Inserting or reordering a line shifts every later index, and so changes which sheet each
        /// writer fills and which it keeps when unused sheets are deleted.
        /// </summary>
        protected override void DefineExcelSheetIndices()
        {
            int sheetIndex = 0;
            ExcelSheetIndicesByCalcType["VSC"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["PSH"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["DD"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["ADF"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["VSC-Sensitivity"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["PSH-Sensitivity"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["DD-Sensitivity"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["VSC-RoomUseSummary"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["PSH-RoomUseSummary"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["DD-RoomUseSummary"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["ADF-RoomUseSummary"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["RoomByRoomReport"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["ROL"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["ROL-Summary"] = ++sheetIndex;
        }
        #region -- definition
        /// <summary>
        /// Each ColumnInfo gets three things: a running position from colIndex (0, 1, 2, ...), a
        /// numeric key by which every later call addresses the column through HeaderRow, and header
        /// text. Keys are not positions. For example, key 600 is the sixth column (position 5)
        /// because Floor, Room Ref., Room Use, Window Ref and spacer 51 come first. Keys 51 and 52
        /// carry empty text and serve as spacers between the window block and the room block.
        /// </summary>
        private void DefineVSCColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 2, "Floor"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 3, "Room Ref."));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7, "Window Ref"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 600, "Existing VSC %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 601, "Proposed VSC %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 602, "Times Former Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 604, "Window VSC TALDETEC Compliant?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 52, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 610, "Room VSC Pr"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 611, "Room VSC Ratio"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 612, "Room VSC Pass"));

            excelGenerator.CreateHeaderRow(columnInfoList, 604);
        }
        /// <summary>
        /// Winter values use the 1000 keys and annual values the 700 keys, in the same row. The
        /// room-level keys from 5000 to 5010 are filled only on the first window row of a room.
        /// CreateAPSH's formulas look up 700, 701, 702, 705, 1001, 1002, 5000, 5001, 5002, 5004,
        /// 5005, 5101, 5102 and 5104 here. Removing any of them makes the HeaderRow lookup fail
        /// when the rows are written.
        /// </summary>
        private void DefineAPSHColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 2, "Floor"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 3, "Room Ref."));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Most Likely Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7, "Window Ref"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1000, "Existing Winter PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 700, "Existing Annual PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1001, "Proposed Winter PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 701, "Proposed Annual PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1002, "Times Former Value Winter"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 702, "Times Former Value Annual"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 705, "Annual Reduction less than 4%"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 710, "Window PSH TALDETEC Compliant?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 52, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5101, "Room WPSH Pr"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5102, "Room WPSH Ratio"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5104, "Room WPSH Pass"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5000, "Room APSH Ex"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5001, "Room APSH Pr"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5002, "Room APSH Ratio"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5005, "Annual Reduction less than 4%"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5004, "Room APSH Pass"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5010, "Room PSH Pass"));

            excelGenerator.CreateHeaderRow(columnInfoList, 710);
        }
        /// <summary>
        /// One row per room, with no window column. Key 205 (loss) is defined before 204 (verdict),
        /// so the loss appears to the left of the verdict even though its key is larger. The DD
        /// summary and the room-by-room charts read the verdict column through key 204.
        /// </summary>
        private void DefineDDColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 2, "Floor"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 3, "Room Ref."));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 200, "Existing"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 201, "Proposed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 202, "Times Former Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 205, "Loss"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 204, "Room TALDETEC Compliant?"));

            excelGenerator.CreateHeaderRow(columnInfoList, 204);
        }
        /// <summary>
        /// Window columns 400 and 401 carry per-window values. Room columns 436, 437, 402, 403 and
        /// 404 are written on a room's first window row and then merged down over its other window
        /// rows. The ADF summary counts verdicts through key 404.
        /// </summary>
        private void DefineADFColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 2, "Floor"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 3, "Room Ref."));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7, "Window Ref"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 400, "Existing ADF %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 401, "Proposed ADF %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 436, "Room Existing ADF %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 437, "Room Proposed ADF %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 402, "Times Former Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 403, "Req. ADF Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 404, "Room ADF TALDETEC Compliant?"));

            excelGenerator.CreateHeaderRow(columnInfoList, 404);
        }

        /// <summary>
        /// Two tables sit side by side in the same rows: the absolute target block (6000 keys) on
        /// the left and the ratio target block (6100 keys) on the right, separated by spacer 51.
        /// CreateVSCSensitivityTable fills both blocks in one pass per row.
        /// </summary>
        private void DefineVSCSensitivityColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6000, "VSC Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6001, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6002, "VSC Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6003, "VSC Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6004, "VSC Target % Compliant"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6100, "Times Former Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6101, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6102, "Times Former Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6103, "Times Former Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6104, "Times Former Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 6104);
        }
        /// <summary>
        /// Four blocks share each row: annual absolute target (6000 keys), annual ratio (6100),
        /// winter absolute target (6200) and winter ratio (6300). The spacers 51, 52 and 253
        /// separate them. CreateAPSHSensitivityTable writes the 6000 and 6100 blocks from the
        /// annual results and the 6200 and 6300 blocks from the winter results.
        /// </summary>
        private void DefineAPSHSensitivityColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6000, "APSH Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6001, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6002, "APSH Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6003, "APSH Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6004, "APSH Target % Compliant"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6100, "Times Former Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6101, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6102, "Times Former Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6103, "Times Former Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6104, "Times Former Target % Compliant"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 52, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6200, "WPSH Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6201, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6202, "WPSH Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6203, "WPSH Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6204, "WPSH Target % Compliant"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 253, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6300, "Times Former Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6301, "No. of Windows Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6302, "Times Former Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6303, "Times Former Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6304, "Times Former Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 6304);
        }
        /// <summary>
        /// Single table. Each row is one ratio threshold, followed by the room count, the counts at
        /// or above and below that threshold, and the share that passes.
        /// </summary>
        private void DefineDDSensitivityColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 7000, "Times Former Value Target"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7001, "No. of Rooms Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7002, "Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7003, "No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7004, "Total % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 7004);
        }

        /// <summary>
        /// Room-use summaries reuse key 6 and the 7001 to 7004 keys on each of their own sheets.
        /// CreateVSCSummary's percentage formula names columns B and C directly. It therefore
        /// relies on the room count and the yes count being the second and third columns, as this
        /// order makes them when the sheet starts at column A.
        /// </summary>
        private void DefineVSCSummaryColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7001, "No. of Rooms Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7002, "VSC Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7003, "VSC Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7004, "VSC Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 7004);
        }
        private void DefineAPSHSummaryColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7001, "No. of Rooms Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7002, "Room APSH Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7003, "Room APSH Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7004, "Room APSH Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 7004);
        }
        private void DefineDDSummaryColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7001, "No. of Rooms Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7002, "Room DD Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7003, "Room DD Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7004, "Room DD Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 7004);
        }
        private void DefineADFSummaryColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7001, "No. of Rooms Analyzed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7002, "Room ADF Target Yes"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7003, "Room ADF Target No"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7004, "Room ADF Target % Compliant"));

            excelGenerator.CreateHeaderRow(columnInfoList, 7004);
        }

        /// <summary>
        /// Combines, in one row per window, the VSC window columns, the DD room columns and the PSH
        /// window columns. These are followed by the room summary keys 55 to 62 and the room
        /// verdict keys 610 to 5010. CreatePieChartForProperty reuses several of these keys (602,
        /// 604, 202, 204, 1001, 701, 705, 710) as cells for its chart labels and counts, so it
        /// depends on these same keys being defined here.
        /// </summary>
        private void DefineRoomByRoomSummaryColumns()
        {
            List<ColumnInfo> columnInfoList = new();
            int colIndex = -1;

            columnInfoList.Add(new ColumnInfo(++colIndex, 2, "Floor"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 3, "Room Ref."));
            columnInfoList.Add(new ColumnInfo(++colIndex, 6, "Room Use"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 7, "Window Ref"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 51, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 600, "Existing VSC %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 601, "Proposed VSC %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 602, "Times Former Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 604, "Window VSC TALDETEC Compliant?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 52, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 200, "Existing"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 201, "Proposed"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 202, "Times Former Value"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 205, "Loss"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 204, "Room TALDETEC Compliant?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 53, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1000, "Existing Winter PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 700, "Existing Annual PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1001, "Proposed Winter PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 701, "Proposed Annual PSH %"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 1002, "Times Former Value Winter"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 702, "Times Former Value Annual"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 705, "Annual Reduction less than 4%"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 710, "Window PSH TALDETEC Compliant?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 54, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 55, "Room Daylight OK?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 56, "Room Sunlight OK?"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 57, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 58, "Number of Relevant Metric Targets satisfied for the Room"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 59, ""));
            columnInfoList.Add(new ColumnInfo(++colIndex, 60, "Room Daylight Points"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 61, "Room Sunlight Points"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 62, "Total Points"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 610, "Room VSC Total"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 611, "Room VSC Ratio"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 612, "Room VSC Total"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5104, "Room WPSH Pass"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5004, "Room APSH Pass"));
            columnInfoList.Add(new ColumnInfo(++colIndex, 5010, "Room APSH Pass"));

            excelGenerator.CreateHeaderRow(columnInfoList, 58);
        }
        #endregion
        #region -- cyraNor
        /// <summary>
        /// Entry point for the VSC workbook. Windows handed in directly are used as they are. The
        /// workbook ends up with three sheets: the window table, a sensitivity table and a room-use
        /// summary, each filled after selecting its template sheet.
        /// </summary>
        private void CreateVSC(List<ComputableEntity> wins)
        {
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report their windows.
            List<Window> windows = wins.OfType<Window>().ToList();
            // Only when room sunlight is enabled and no window entities came in are the windows
            // gathered from the rooms. With the flag off, a room-only input leaves the list empty,
            // and the sheets get their header rows but no data.
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(wins.OfType<Room>().ToList());
            OpenReport("VSC");

            int vscSheetIndex = ExcelSheetIndicesByCalcType["VSC"];
            int vscSensitivitySheetIndex = ExcelSheetIndicesByCalcType["VSC-Sensitivity"];
            int vscRoomUseSummarySheetIndex = ExcelSheetIndicesByCalcType["VSC-RoomUseSummary"];

            excelGenerator.SetupNewSheet(vscSheetIndex);
            DefineVSCColumns();
            // The calculator is fixed to BR209 2022 version 3 in meters. The reg argument given to
            // CreateAll plays no part in these results, and the same fixed instance is requested
            // again in every writer below.
            CalculationResults vscResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BR209_2022_Version_3, "meter");

            List<ResultDetails> vscResultDetailsList = CreateVSC(windows, vscResults);

            // Letters must be read while the VSC header is current. The next SetupNewSheet and
            // column definition replace HeaderRow, but the summary formulas must still address the
            // Room Use column and the room verdict column (key 612) of the VSC sheet.
            string roomUseColLetter = excelGenerator.HeaderRow[6].Letter;
            string roomVSCPassColLetter = excelGenerator.HeaderRow[612].Letter;

            excelGenerator.SetupNewSheet(vscSensitivitySheetIndex);
            DefineVSCSensitivityColumns();
            // A window with no verdict (N/A on the VSC sheet: a VSC never calculated) is counted neither as a pass nor as a fail.
            CreateVSCSensitivityTable(vscResultDetailsList.Where(rd => rd.PassOrFail >= 0).ToList(), vscResults);

            excelGenerator.SetupNewSheet(vscRoomUseSummarySheetIndex);
            DefineVSCSummaryColumns();
            // The summary rows hold only COUNTIF formulas that read the VSC sheet by name, so
            // their numbers are computed when the workbook is opened, not here.
            CreateVSCSummary(windows, roomUseColLetter, roomVSCPassColLetter);

            // The three filled sheet indices are the ones passed as sheets to keep; the other
            // template sheets are not among them.
            excelGenerator.DeleteUnusedSheets(vscSheetIndex, vscSensitivitySheetIndex, vscRoomUseSummarySheetIndex);
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// Entry point for the annual and winter probable sunlight hours workbook. It follows the
        /// VSC flow with the PSH sheets, and it gets two calculators because each window row shows
        /// both the annual and the winter results.
        /// </summary>
        private void CreateAPSH(List<ComputableEntity> wins)
        {
            List<Window> windows = wins.OfType<Window>().ToList();
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(wins.OfType<Room>().ToList());
            OpenReport("APSH");

            int pshSheetIndex = ExcelSheetIndicesByCalcType["PSH"];
            int pshSensitivitySheetIndex = ExcelSheetIndicesByCalcType["PSH-Sensitivity"];
            int pshRoomUseSummarySheetIndex = ExcelSheetIndicesByCalcType["PSH-RoomUseSummary"];

            excelGenerator.SetupNewSheet(pshSheetIndex);
            DefineAPSHColumns();
            CalculationResults apshResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BR209_2022_Version_3, "meter");
            CalculationResults wpshResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BR209_2022_Version_3, "meter");

            // Item1 holds the winter details and Item2 the annual details, in window row order.
            // North-facing windows skipped under the ignore setting add to neither list.
            Tuple<List<ResultDetails>, List<ResultDetails>> resultDetails = CreateAPSH(windows, apshResults, wpshResults);

            string roomUseColLetter = excelGenerator.HeaderRow[6].Letter;
            // The summary counts by the room PSH verdict (key 5010), which combines the winter and
            // annual verdicts. The single window verdict column is not used.
            string roomPSHPassColLetter = excelGenerator.HeaderRow[5010].Letter;

            excelGenerator.SetupNewSheet(pshSensitivitySheetIndex);
            DefineAPSHSensitivityColumns();
            // As for VSC: a window with no annual or winter verdict (its sunlight never calculated) is left out of that season's counts.
            CreateAPSHSensitivityTable(Tuple.Create(resultDetails.Item1.Where(rd => rd.PassOrFail >= 0).ToList(), resultDetails.Item2.Where(rd => rd.PassOrFail >= 0).ToList()), apshResults, wpshResults);

            excelGenerator.SetupNewSheet(pshRoomUseSummarySheetIndex);
            DefineAPSHSummaryColumns();
            CreateAPSHSummary(windows, roomUseColLetter, roomPSHPassColLetter);

            excelGenerator.DeleteUnusedSheets(pshSheetIndex, pshSensitivitySheetIndex, pshRoomUseSummarySheetIndex);
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// Writes two workbooks from the same rooms. The DD workbook (window-free table,
        /// sensitivity table and room-use summary) is saved first. Then a second workbook named
        /// "Room By Room" is opened from the template, and each building gets its own sheet.
        /// </summary>
        protected override void CreateDD(List<ComputableEntity> rooms)
        {
            // Non-room entities are dropped silently, so a list holding only windows produces
            // headers with no data rows.
            List<Room> dayRooms = rooms.OfType<Room>().ToList();

            OpenReport("DD");

            int ddSheetIndex = ExcelSheetIndicesByCalcType["DD"];
            int ddSensitivitySheetIndex = ExcelSheetIndicesByCalcType["DD-Sensitivity"];
            int ddRoomUseSummarySheetIndex = ExcelSheetIndicesByCalcType["DD-RoomUseSummary"];
            int roomByRoomSheetIndex = ExcelSheetIndicesByCalcType["RoomByRoomReport"];

            excelGenerator.SetupNewSheet(ddSheetIndex);
            DefineDDColumns();
            CalculationResults ddResults = CalculationResults.GetInstance(CalculationType.DD, Regulations.BR209_2022_Version_3, "meter");
            List<ResultDetails> ddResultDetailsList = CreateDD(dayRooms, ddResults);

            string roomUseColLetter = excelGenerator.HeaderRow[6].Letter;
            // Key 204 is the room verdict. The DD summary counts "Yes" and "No" in this column, on
            // rows whose Room Use cell matches.
            string roomDDPassColLetter = excelGenerator.HeaderRow[204].Letter;

            excelGenerator.SetupNewSheet(ddSensitivitySheetIndex);
            DefineDDSensitivityColumns();
            // As for VSC: a room with no verdict (N/A on the DD sheet) is left out of the counts.
            CreateDDSensitivityTable(ddResultDetailsList.Where(rd => rd.PassOrFail >= 0).ToList(), ddResults);

            excelGenerator.SetupNewSheet(ddRoomUseSummarySheetIndex);
            DefineDDSummaryColumns();
            CreateDDSummary(dayRooms, roomUseColLetter, roomDDPassColLetter);

            excelGenerator.DeleteUnusedSheets(ddSheetIndex, ddSensitivitySheetIndex, ddRoomUseSummarySheetIndex);
            // Must be saved before the next OpenReport, which opens the template again for the
            // room-by-room workbook.
            excelGenerator.SaveReport(ReportPath);

            #region -- Pretty
            OpenReport("Room By Room");
            excelGenerator.SetupNewSheet(roomByRoomSheetIndex, 1);
            DefineRoomByRoomSummaryColumns();
            // Returns the indices of the per-building copies. Only these are then kept, so each
            // building appears as its own sheet.
            List<int> validSheetIndexList = CreateRoomByRoomSummary(dayRooms);

            excelGenerator.DeleteUnusedSheets(validSheetIndexList.ToArray());
            excelGenerator.SaveReport(ReportPath);
            #endregion
        }
        /// <summary>
        /// ADF writes only a window table and a room-use summary; no sensitivity sheet is produced.
        /// The list returned by the inner CreateADF is not used.
        /// </summary>
        protected override void CreateADF(List<ComputableEntity> rooms)
        {
            List<Room> adfRooms = rooms.OfType<Room>().ToList();

            OpenReport("ADF");

            int adfSheetIndex = ExcelSheetIndicesByCalcType["ADF"];
            int adfRoomUseSummarySheetIndex = ExcelSheetIndicesByCalcType["ADF-RoomUseSummary"];

            excelGenerator.SetupNewSheet(adfSheetIndex);
            DefineADFColumns();
            CreateADF(adfRooms);

            string roomUseColLetter = excelGenerator.HeaderRow[6].Letter;
            string roomADFPassColLetter = excelGenerator.HeaderRow[404].Letter;

            excelGenerator.SetupNewSheet(adfRoomUseSummarySheetIndex);
            DefineADFSummaryColumns();
            CreateADFSummary(adfRooms, roomUseColLetter, roomADFPassColLetter);

            excelGenerator.DeleteUnusedSheets(adfSheetIndex, adfRoomUseSummarySheetIndex);
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// ROL flow. It builds the cell formats, writes the ROL table through the base CreateROL,
        /// repeats the header row on printed pages, and then writes the per-building summary that
        /// points back into the ROL sheet.
        /// </summary>
        protected override void CreateROL(List<ComputableEntity> rooms)
        {
            List<Room> EFZRooms = rooms.OfType<Room>().ToList();

            OpenReport("ROL");

            int rolSheetIndex = ExcelSheetIndicesByCalcType["ROL"];
            int rolSummarySheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];

            excelGenerator.SetupNewSheet(rolSheetIndex);
            DefineROLColumnHeaders();

            // All five formats must exist before the base CreateROL and CreateROLEFZSummary run,
            // since both read these fields. The flags after the font size differ only for the two
            // total formats, which are bold. The first two also use different colour codes from
            // the plain format.
            rolExistingRatioCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, false, false, "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            rolProposedRatioCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, false, false, "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            rolTotalEfzCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            rolNormalFieldCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            rolTotalFailEfzCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, true, false, "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            // Captured after the header rows. The header row sits just above it, which is why the
            // print titles use rolStartRow - 1, and the summary uses rolStartRow as the first ROL
            // row of the first building.
            rolStartRow = excelGenerator.CurrentRowIndex;
            string rolSheetName = excelGenerator.GetCurrentSheetName();
            // Keys 123 and 124 are the square-metre and square-foot columns, and key 104 holds the
            // meets-criteria verdict. All three are read while the ROL header is current, because
            // the summary sheet gets no header of its own from this code.
            string sqMColLetter = excelGenerator.HeaderRow[123].Letter;
            string sqFtColLetter = excelGenerator.HeaderRow[124].Letter;
            meetsCriteriaColumnName = excelGenerator.HeaderRow[104].Letter;
            // Named arguments select ratio values on new rows, metric units only, and the ROL
            // calculation type. The base method writes the rows that CreateROLEFZSummary later
            // locates by row arithmetic.
            CreateROL(EFZRooms, ratioInNewRows: true, useSqFeet: false, CalculationType.ROL);

            excelGenerator.SetPagePrintTitles(rolStartRow - 1, rolStartRow - 1);

            excelGenerator.SetupNewSheet(rolSummarySheetIndex);
            CreateROLEFZSummary(EFZRooms, rolSheetName, rolStartRow, sqMColLetter, sqFtColLetter);

            excelGenerator.DeleteUnusedSheets(rolSheetIndex, rolSummarySheetIndex);
            excelGenerator.SaveReport(ReportPath);
        }
        #endregion
        #endregion
        #region -- cyraNor
        #region VSC
        /// <summary>
        /// Fills the VSC window sheet. The absolute target goes to B3 and the ratio target to B4,
        /// and every verdict formula refers to them as $B$3 and $B$4. Editing either cell in the
        /// workbook therefore re-evaluates all verdicts on the sheet. Returns one ResultDetails per
        /// window, in row order, including windows without a verdict.
        /// </summary>
        private List<ResultDetails> CreateVSC(List<Window> windows, CalculationResults vscResults)
        {
            excelGenerator.SetCellValue(vscResults.Criterion.PassTarget, "B3");
            excelGenerator.SetCellValue(vscResults.Criterion.RatioTarget, "B4");
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            // The grouping delegates are shared with the other writers. Groups keep the order in
            // which each key first appears in the list, so buildings, floors and rooms appear in
            // input order, not sorted.
            IEnumerable<IGrouping<string, Window>> buildingNameGroups = windows.GroupBy(groupWindowsByBuildingName);

            List<ResultDetails> resultDetailsList = new();
            foreach (IGrouping<string, Window> buildingWindows in buildingNameGroups)
            {
                List<Window> buildingWindowList = buildingWindows.ToList();

                #region -- Layout Name Rows
                // Building heading row. The name goes into the Floor column and is then merged
                // across the print area, so it spans the whole table width.
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(2, buildingWindowList[0].BuildingName);

                excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, BorderStyles.Thin);
                excelGenerator.AppendCurrentDataRow();
                #endregion

                IEnumerable<IGrouping<string, Window>> floorNameGroups = buildingWindowList.GroupBy(groupWindowsByFloorName);

                foreach (IGrouping<string, Window> floorWindows in floorNameGroups)
                {
                    List<Window> floorWindowList = floorWindows.ToList();
                    // Remembered so the Floor column can be merged from the first row of the floor
                    // down to its last row once all its rooms are written.
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;

                    IEnumerable<IGrouping<string, Window>> roomWindowsGroup = floorWindowList.GroupBy(groupWindowsByRoomName);

                    foreach (IGrouping<string, Window> rmGroup in roomWindowsGroup)
                    {
                        List<Window> roomWindows = rmGroup.ToList();
                        // Start of the room's rows. The per-room formulas below use the range
                        // roomStartRowIndex to roomStartRowIndex + windowCount - 1; for example,
                        // three windows starting at row 10 cover rows 10 to 12.
                        int roomStartRowIndex = excelGenerator.CurrentRowIndex;
                        for (int windIdx = 0; windIdx < roomWindows.Count; windIdx++)
                        {
                            #region -- Layouts and Names
                            Window win = roomWindows[windIdx];
                            excelGenerator.StartCurrentDataRow(cyraNorCF);

                            excelGenerator.AddDataToColumn(2, win.FloorName);
                            excelGenerator.AddDataToColumn(7, win.Name);

                            // Room name and use are written only on the room's first window row.
                            // Later rows get empty strings, and the cells are merged afterwards,
                            // so COUNTIF on Room Use counts each room once rather than once per
                            // window.
                            if (windIdx == 0)
                            {
                                excelGenerator.AddDataToColumn(3, win.RoomName);
                                excelGenerator.AddDataToColumn(6, win.Room == null ? "No Room" : win.Room.RoomType);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(3, "");
                                excelGenerator.AddDataToColumn(6, "");
                            }
                            #endregion

                            #region -- Calculation Results
                            ResultDetails vscResultDetails = vscResults.GetResults(win);
                            // Added even when the window has no verdict. The caller filters on
                            // PassOrFail before building the sensitivity table, so the list
                            // returned here matches the rows on the sheet one for one.
                            resultDetailsList.Add(vscResultDetails);
                            // Missing values are written as "N/R" through CreateCellValue; such a
                            // window gets no verdict ("N/A"), as the VSC results give.
                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResultDetails.Existing, 0, "N/R"));
                            excelGenerator.AddDataToColumn(601, CreateCellValue(vscResultDetails.Proposed, 0, "N/R"));
                            excelGenerator.AddDataToColumn(602, CreateCellValue(vscResultDetails.Ratio, 0, "N/R"));
                            // A window passes when either test holds. For example, with 27 in B3
                            // and 0.8 in B4, a proposed value of 22 with a ratio of 0.85 passes on
                            // the ratio, and 28 with 0.6 passes on the absolute value. An N/R text
                            // cell never counts as meeting either test.
                            string passMarkFormular = $"=IF(OR({headerRow[601].Letter}{excelGenerator.CurrentRowIndex}>=$B$3,{headerRow[602].Letter}{excelGenerator.CurrentRowIndex}>=$B$4),\"YES\",\"NO\")";
                            excelGenerator.AddDataToColumn(604, vscResultDetails.PassOrFail < 0 ? "N/A" : passMarkFormular);

                            if (windIdx == 0)
                            {
                                // Despite the name, this is the mean of the room's proposed window
                                // values over its contiguous rows. For example, three windows at
                                // 20, 25 and 30 give (20+25+30)/3 = 25. The range relies on every
                                // window of the room being written on consecutive rows. A window's
                                // N/R, which SUM skips, is left out of the count too (MAX keeps a
                                // room with no value at 0).
                                string maxProposedFormular = $"=SUM({headerRow[601].Letter}{roomStartRowIndex}:{headerRow[601].Letter}{roomStartRowIndex + roomWindows.Count - 1})/MAX(COUNT({headerRow[601].Letter}{roomStartRowIndex}:{headerRow[601].Letter}{roomStartRowIndex + roomWindows.Count - 1}),1)";
                                string minRatioFormular = $"=SUM({headerRow[602].Letter}{roomStartRowIndex}:{headerRow[602].Letter}{roomStartRowIndex + roomWindows.Count - 1})/MAX(COUNT({headerRow[602].Letter}{roomStartRowIndex}:{headerRow[602].Letter}{roomStartRowIndex + roomWindows.Count - 1}),1)";
                                // The room verdict is placed on the same first row as the averages
                                // it reads from keys 610 and 611, so it refers to the current row
                                // rather than a fixed one.
                                string roomVSCPasssFormular = $"=IF(OR({headerRow[610].Letter}{excelGenerator.CurrentRowIndex}>=$B$3,{headerRow[611].Letter}{excelGenerator.CurrentRowIndex}>=$B$4),\"YES\",\"NO\")";

                                excelGenerator.AddDataToColumn(610, maxProposedFormular);
                                excelGenerator.AddDataToColumn(611, minRatioFormular);
                                // A room none of whose windows has a proposed VSC gets no verdict, as the VSC results give.
                                excelGenerator.AddDataToColumn(612, roomWindows.All(w => w.SkyComponents[1] < 0) ? "N/A" : roomVSCPasssFormular, numberFormatId: 0);
                            }
                            #endregion

                            excelGenerator.AppendCurrentDataRow();
                        }

                        // PreviousRowIndex is the last row just appended, so the merge covers
                        // exactly this room's window rows. A single-window room merges one cell.
                        excelGenerator.MergeCells(3, roomStartRowIndex, 3, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(6, roomStartRowIndex, 6, excelGenerator.PreviousRowIndex, false);
                    }

                    excelGenerator.MergeCells(2, floorStartRowIndex, 2, excelGenerator.PreviousRowIndex, false);
                }
            }

            // Closes the sheet over the column span from the header. All row data for this sheet
            // must be written before this call.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
            return resultDetailsList;
        }
        #endregion
        #region APSH
        /// <summary>
        /// Fills the PSH window sheet. B2 holds the annual target, B3 the winter target and B4 the
        /// annual ratio target. Both the winter and the annual ratio are tested against B4. Returns
        /// winter details as Item1 and annual details as Item2, leaving out north-facing windows
        /// when the project ignores them.
        /// </summary>
        private Tuple<List<ResultDetails>, List<ResultDetails>> CreateAPSH(List<Window> windows, CalculationResults apshResults, CalculationResults wpshResults)
        {
            excelGenerator.SetCellValue(apshResults.Criterion.PassTarget, "B2");
            excelGenerator.SetCellValue(wpshResults.Criterion.PassTarget, "B3");
            excelGenerator.SetCellValue(apshResults.Criterion.RatioTarget, "B4");
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            IEnumerable<IGrouping<string, Window>> buildingWindowsGroup = windows.GroupBy(groupWindowsByBuildingName);

            Tuple<List<ResultDetails>, List<ResultDetails>> resultDetailsList = Tuple.Create(new List<ResultDetails>(), new List<ResultDetails>());
            // Read once for the whole sheet. With it set, north-facing windows show "#" in place
            // of results, and a room whose windows all face north shows "#" in every room column.
            bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
            foreach (IGrouping<string, Window> buildingWindows in buildingWindowsGroup)
            {
                List<Window> buildingWindowList = buildingWindows.ToList();

                #region -- Layout Name Rows
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(2, buildingWindowList[0].BuildingName);

                excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, BorderStyles.Thin);
                excelGenerator.AppendCurrentDataRow();
                #endregion

                IEnumerable<IGrouping<string, Window>> floorNameGroups = buildingWindowList.GroupBy(groupWindowsByFloorName);

                foreach (IGrouping<string, Window> floorWindows in floorNameGroups)
                {
                    List<Window> floorWindowList = floorWindows.ToList();
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;

                    IEnumerable<IGrouping<string, Window>> roomWindowsGroup = floorWindowList.GroupBy(groupWindowsByRoomName);

                    foreach (IGrouping<string, Window> rmGroup in roomWindowsGroup)
                    {
                        List<Window> roomWindows = rmGroup.ToList();
                        int roomStartRowIndex = excelGenerator.CurrentRowIndex;
                        for (int windIdx = 0; windIdx < roomWindows.Count; windIdx++)
                        {
                            #region -- Layouts and Names
                            Window win = roomWindows[windIdx];
                            excelGenerator.StartCurrentDataRow(cyraNorCF);

                            excelGenerator.AddDataToColumn(2, win.FloorName);
                            excelGenerator.AddDataToColumn(7, win.Name);
                            if (windIdx == 0)
                            {
                                excelGenerator.AddDataToColumn(3, win.RoomName);
                                excelGenerator.AddDataToColumn(6, win.Room == null ? "No Room" : win.Room.RoomType);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(3, "");
                                excelGenerator.AddDataToColumn(6, "");
                            }
                            #endregion

                            #region -- Calculation Results
                            // "#" marks a value that was not assessed. The window verdict becomes
                            // "N/A" rather than "#" on this sheet, and such windows never reach
                            // the returned lists.
                            if (ignoreNorthFace && win.IsNorthFacing)
                            {
                                excelGenerator.AddDataToColumn(1000, "#");
                                excelGenerator.AddDataToColumn(1001, "#");
                                excelGenerator.AddDataToColumn(1002, "#");
                                excelGenerator.AddDataToColumn(700, "#");
                                excelGenerator.AddDataToColumn(701, "#");
                                excelGenerator.AddDataToColumn(702, "#");
                                excelGenerator.AddDataToColumn(705, "#");
                                excelGenerator.AddDataToColumn(710, "N/A");
                            }
                            else
                            {
                                ResultDetails wpshReslutDetails = wpshResults.GetResults(win);
                                ResultDetails apshReslutDetails = apshResults.GetResults(win);
                                resultDetailsList.Item1.Add(wpshReslutDetails);
                                resultDetailsList.Item2.Add(apshReslutDetails);

                                excelGenerator.AddDataToColumn(1000, CreateCellValue(wpshReslutDetails.Existing, 0, "N/R"));
                                excelGenerator.AddDataToColumn(1001, CreateCellValue(wpshReslutDetails.Proposed, 0, "N/R"));
                                excelGenerator.AddDataToColumn(1002, CreateCellValue(wpshReslutDetails.Ratio, 0, "N/R"));
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshReslutDetails.Existing, 0, "N/R"));
                                excelGenerator.AddDataToColumn(701, CreateCellValue(apshReslutDetails.Proposed, 0, "N/R"));
                                excelGenerator.AddDataToColumn(702, CreateCellValue(apshReslutDetails.Ratio, 0, "N/R"));
                                // The annual reduction test is existing minus proposed, in
                                // percentage points. For example, 30 and 27 give 3, which is
                                // within 4 and so "YES"; 30 and 25 give 5, which is "NO".
                                string AnnualReductionMarkFormula = $"=IF({headerRow[700].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[701].Letter}{excelGenerator.CurrentRowIndex} <= 4,\"YES\",\"NO\")";
                                excelGenerator.AddDataToColumn(705, apshReslutDetails.PassOrFail < 0 ? "N/A" : AnnualReductionMarkFormula);
                                // YES when the annual reduction test passes, or when both seasons
                                // pass: winter (proposed at least B3 or winter ratio at least B4)
                                // and annual (proposed at least B2 or annual ratio at least B4).
                                // For example, a window that fails winter but shows a reduction of
                                // 3 still passes on the reduction.
                                string passMarkFormular = $"=IF(OR(AND(OR({headerRow[1001].Letter}{excelGenerator.CurrentRowIndex}>=$B$3,{headerRow[1002].Letter}{excelGenerator.CurrentRowIndex}>=$B$4), OR({headerRow[701].Letter}{excelGenerator.CurrentRowIndex}>=$B$2,{headerRow[702].Letter}{excelGenerator.CurrentRowIndex}>=$B$4)), {headerRow[705].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"),\"YES\",\"NO\")";
                                // Both the reduction mark and the verdict depend only on the
                                // annual PassOrFail. A window with an annual result but no winter
                                // result still gets formulas, which then read the winter N/R
                                // cells.
                                excelGenerator.AddDataToColumn(710, apshReslutDetails.PassOrFail < 0 ? "N/A" : passMarkFormular);
                            }

                            // Room-level columns are filled on the first row of each room only,
                            // and only for windows linked to a room. Windows without a room leave
                            // these columns empty.
                            if (windIdx == 0 && win.Room is not null)
                            {
                                #region -- Multiwindow calc
                                Room room = win.Room;

                                // Called before room.Windows is read; its return value is not
                                // used. When Windows is still null afterwards, the room columns
                                // for this room stay empty.
                                roomBll.GetWindows(room, null);

                                if (room.Windows != null)
                                {
                                    // All windows facing north, with the ignore setting on, puts
                                    // "#" in all nine room columns. The APSH room-use summary then
                                    // counts this "#" as a pass.
                                    if (ignoreNorthFace && AreAllWindowsInRoomNorthFacing(room))
                                    {
                                        excelGenerator.AddDataToColumn(5101, "#");
                                        excelGenerator.AddDataToColumn(5102, "#");
                                        excelGenerator.AddDataToColumn(5104, "#", numberFormatId: 0);
                                        excelGenerator.AddDataToColumn(5000, "#");
                                        excelGenerator.AddDataToColumn(5001, "#");
                                        excelGenerator.AddDataToColumn(5002, "#");
                                        excelGenerator.AddDataToColumn(5005, "#");
                                        excelGenerator.AddDataToColumn(5004, "#", numberFormatId: 0);
                                        excelGenerator.AddDataToColumn(5010, "#", numberFormatId: 0);
                                    }
                                    else
                                    {
                                        // Room results come straight from the calculators. The
                                        // room percentages are written as values, not averaged by
                                        // formula as the VSC room columns are.
                                        ResultDetails roomAPSHDetails = apshResults.GetResults(room);
                                        ResultDetails roomWPSHDetails = wpshResults.GetResults(room);

                                        string roomWPSHPasssFormular = $"=IF(OR({headerRow[5101].Letter}{excelGenerator.CurrentRowIndex}>=$B$3,{headerRow[5102].Letter}{excelGenerator.CurrentRowIndex}>=$B$4),\"YES\",\"NO\")";
                                        string roomAPSHPasssFormular = $"=IF(OR({headerRow[5001].Letter}{excelGenerator.CurrentRowIndex}>=$B$2,{headerRow[5002].Letter}{excelGenerator.CurrentRowIndex}>=$B$4),\"YES\",\"NO\")";
                                        string roomAnnualReductionMarkFormula = $"=IF({headerRow[5000].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[5001].Letter}{excelGenerator.CurrentRowIndex} <= 4,\"YES\",\"NO\")";

                                        excelGenerator.AddDataToColumn(5101, CreateCellValue(roomWPSHDetails.Proposed, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5102, CreateCellValue(roomWPSHDetails.Ratio, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5104, roomWPSHDetails.PassOrFail < 0 ? "N/A" : roomWPSHPasssFormular, numberFormatId: 0);
                                        excelGenerator.AddDataToColumn(5000, CreateCellValue(roomAPSHDetails.Existing, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5001, CreateCellValue(roomAPSHDetails.Proposed, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5002, CreateCellValue(roomAPSHDetails.Ratio, 0, "N/R"));
                                        excelGenerator.AddDataToColumn(5005, roomAPSHDetails.PassOrFail < 0 ? "N/A" : roomAnnualReductionMarkFormula);
                                        excelGenerator.AddDataToColumn(5004, roomAPSHDetails.PassOrFail < 0 ? "N/A" : roomAPSHPasssFormular, numberFormatId: 0);

                                        // Room PSH is YES when both room verdicts read YES, or
                                        // when the room's annual reduction reads YES. A room
                                        // verdict of "N/A" is not "YES", so it counts as a failed
                                        // season here.
                                        string roomPSHPasssFormular = $"=IF(OR(AND({headerRow[5104].Letter}{excelGenerator.CurrentRowIndex}=\"YES\", {headerRow[5004].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"), {headerRow[5005].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"),\"YES\",\"NO\")";

                                        // Gated only on the annual room result. A room whose
                                        // winter result alone is missing still gets this formula.
                                        excelGenerator.AddDataToColumn(5010, roomAPSHDetails.PassOrFail < 0 ? "N/A" : roomPSHPasssFormular);
                                    }
                                }
                                #endregion
                            }
                            #endregion
                            excelGenerator.AppendCurrentDataRow();
                        }
                        excelGenerator.MergeCells(3, roomStartRowIndex, 3, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(6, roomStartRowIndex, 6, excelGenerator.PreviousRowIndex, false);
                    }
                    excelGenerator.MergeCells(2, floorStartRowIndex, 2, excelGenerator.PreviousRowIndex, false);
                }
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
            return resultDetailsList;
        }
        #endregion
        #region DD
        /// <summary>
        /// Fills the DD sheet with one row per room, without a window column. Returns the details
        /// in row order for the sensitivity table. The per-room merges each cover a single row.
        /// </summary>
        private List<ResultDetails> CreateDD(List<Room> rooms, CalculationResults ddResults)
        {
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            IEnumerable<IGrouping<string, Room>> buildingNameGroups = rooms.GroupBy(groupRoomsByBuildingName);

            List<ResultDetails> resultDetailsList = new();
            foreach (IGrouping<string, Room> buildingRooms in buildingNameGroups)
            {
                List<Room> buildingRoomList = buildingRooms.ToList();

                #region -- Layout Name Rows
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(2, buildingRoomList[0].BuildingName);

                excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, BorderStyles.Thin);
                excelGenerator.AppendCurrentDataRow();
                #endregion

                IEnumerable<IGrouping<string, Room>> floorNameGroups = buildingRoomList.GroupBy(groupRoomsByFloorName);

                foreach (IGrouping<string, Room> floorRooms in floorNameGroups)
                {
                    List<Room> floorRoomsList = floorRooms.ToList();
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;
                    for (int rmIdx = 0; rmIdx < floorRoomsList.Count; rmIdx++)
                    {
                        Room rm = floorRoomsList[rmIdx];
                        int roomFirstRow = excelGenerator.CurrentRowIndex;
                        excelGenerator.StartCurrentDataRow(cyraNorCF);

                        #region -- Layouts and Names

                        excelGenerator.AddDataToColumn(2, rm.FloorName);
                        excelGenerator.AddDataToColumn(3, rm.Name);
                        excelGenerator.AddDataToColumn(6, rm.RoomType);

                        #endregion

                        #region -- Calculation Results
                        // The cast assumes the DD calculator returns DDResultDetails for rooms.
                        // Any other result type throws InvalidCastException, which ends in
                        // CreateAll's error notification.
                        DDResultDetails ddReslutDetails = (DDResultDetails)ddResults.GetResults(rm);
                        resultDetailsList.Add(ddReslutDetails);

                        excelGenerator.AddDataToColumn(200, CreateCellValue(ddReslutDetails.Existing, 0, "N/R"));
                        excelGenerator.AddDataToColumn(201, CreateCellValue(ddReslutDetails.Proposed, 0, "N/R"));
                        // Number format 2 applies to the ratio only. Existing and proposed use the
                        // default format for the column.
                        excelGenerator.AddDataToColumn(202, CreateCellValue(ddReslutDetails.Ratio, 0, "N/R"), numberFormatId: 2);
                        // The loss is the drop in lit area, scaled by 100. For example, 0.80
                        // existing and 0.72 proposed give (0.80 - 0.72) * 100 = 8. A negative
                        // value on either side means it was not calculated, and the cell shows
                        // "N/A".
                        excelGenerator.AddDataToColumn(205, ddReslutDetails.litAreaExPercent < 0 || ddReslutDetails.litAreaPrPercent < 0 ? "N/A" : (object)((ddReslutDetails.litAreaExPercent - ddReslutDetails.litAreaPrPercent) * 100), numberFormatId: 1);
                        // The room verdict uses only the ratio against the DD ratio target (as the DD
                        // results and the sensitivity table take it; nothing writes a target into this
                        // sheet's B4). Neither the absolute value nor the loss column affects it.
                        string roomPassMarkFormular = $"=IF({headerRow[202].Letter}{excelGenerator.CurrentRowIndex}>={ddResults.Criterion.RatioTarget},\"YES\",\"NO\")";
                        excelGenerator.AddDataToColumn(204, ddReslutDetails.PassOrFail < 0 ? "N/A" : roomPassMarkFormular);

                        #endregion
                        excelGenerator.AppendCurrentDataRow();

                        // roomFirstRow is taken before the row is started, so each merge spans
                        // only this room's single row.
                        excelGenerator.MergeCells(3, roomFirstRow, 3, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(6, roomFirstRow, 6, excelGenerator.PreviousRowIndex, false);
                    }

                    excelGenerator.MergeCells(2, floorStartRowIndex, 2, excelGenerator.PreviousRowIndex, false);
                }
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
            return resultDetailsList;
        }
        #endregion
        #region ADF
        /// <summary>
        /// Fills the ADF sheet with one row per window and room values on the first window row. The
        /// calculator is obtained here rather than passed in, so the caller has no handle to its
        /// criterion.
        /// </summary>
        private List<ResultDetails> CreateADF(List<Room> rooms)
        {
            CalculationResults adfResults = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BR209_2022_Version_3, "meter");
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            IEnumerable<IGrouping<string, Room>> buildingNameGroups = rooms.GroupBy(groupRoomsByBuildingName);

            List<ResultDetails> resultDetailsList = new();
            foreach (IGrouping<string, Room> buildingRooms in buildingNameGroups)
            {
                List<Room> buildingRoomList = buildingRooms.ToList();

                #region -- Layout Name Rows
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(2, buildingRoomList[0].BuildingName);

                excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, BorderStyles.Thin);
                excelGenerator.AppendCurrentDataRow();
                #endregion

                IEnumerable<IGrouping<string, Room>> floorNameGroups = buildingRoomList.GroupBy(groupRoomsByFloorName);

                foreach (IGrouping<string, Room> floorRooms in floorNameGroups)
                {
                    List<Room> floorRoomsList = floorRooms.ToList();
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;

                    foreach (Room rm in floorRoomsList)
                    {
                        int roomFirstRow = excelGenerator.CurrentRowIndex;
                        // The last row is known in advance from the window count. For example,
                        // three windows starting at row 20 end at row 22, and the room sum
                        // formulas below cover that range before its rows exist.
                        int roomLastRow = roomFirstRow + rm.Windows.Count - 1;

                        for (int windIdx = 0; windIdx < rm.Windows.Count; windIdx++)
                        {
                            Window win = rm.Windows[windIdx];
                            excelGenerator.StartCurrentDataRow(cyraNorCF);

                            #region -- Layouts and Names
                            if (windIdx == 0)
                            {
                                excelGenerator.AddDataToColumn(2, rm.FloorName);
                                excelGenerator.AddDataToColumn(3, rm.Name);
                                excelGenerator.AddDataToColumn(6, rm.RoomType);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(2, "");
                                excelGenerator.AddDataToColumn(3, "");
                                excelGenerator.AddDataToColumn(6, "");
                            }
                            excelGenerator.AddDataToColumn(7, win.Name);
                            #endregion

                            #region -- Calculation Results
                            ADFResultDetails adfResultDetails = (ADFResultDetails)adfResults.GetResults(win);
                            resultDetailsList.Add(adfResultDetails);
                            // A window with an area below (BelowArea above zero) gets its below
                            // component added. For example, 1.2 plus 0.3 shows 1.5. Otherwise only
                            // the main value is shown.
                            double existingADF = win.BelowArea > 0 ? adfResultDetails.Existing + adfResultDetails.ADFExistingBelow : adfResultDetails.Existing;
                            double proposedADF = win.BelowArea > 0 ? adfResultDetails.Proposed + adfResultDetails.ADFProposedBelow : adfResultDetails.Proposed;
                            excelGenerator.AddDataToColumn(400, CreateCellValue(existingADF, 0, "N/R"));
                            excelGenerator.AddDataToColumn(401, CreateCellValue(proposedADF, 0, "N/R"));

                            if (windIdx == 0)
                            {
                                // Room totals are the rounded sums of the window values above
                                // them. Key 436 sums the existing column (400) and key 437 the
                                // proposed column (401); for example, 1.5 plus 0.9 gives 2.4.
                                string maxProposedFormular = $"=ROUND(SUM({headerRow[400].Letter}{roomFirstRow}:{headerRow[400].Letter}{roomLastRow}), {RoundingPrecision})";
                                string minRatioFormular = $"=ROUND(SUM({headerRow[401].Letter}{roomFirstRow}:{headerRow[401].Letter}{roomLastRow}), {RoundingPrecision})";
                                // Ratio of the room's proposed total to its existing total, with
                                // an existing total of zero giving 0 instead of a division error.
                                // For example, 1.8 over 2.4 gives 0.75.
                                string ratioFormular = $"=IF(({headerRow[436].Letter}{roomFirstRow}=0), 0, ROUND({headerRow[437].Letter}{roomFirstRow}/{headerRow[436].Letter}{roomFirstRow}, {RoundingPrecision}))";
                                // The room passes when its proposed total is at least the required
                                // value the room carries in key 403. The ratio in key 402 plays no
                                // part in this verdict.
                                string passMarkFormular = $"=IF({headerRow[437].Letter}{roomFirstRow}>={headerRow[403].Letter}{roomFirstRow},\"YES\",\"NO\")";

                                excelGenerator.AddDataToColumn(436, maxProposedFormular);
                                excelGenerator.AddDataToColumn(437, minRatioFormular);
                                excelGenerator.AddDataToColumn(402, ratioFormular);
                                excelGenerator.AddDataToColumn(403, rm.RequiredADF);
                                excelGenerator.AddDataToColumn(404, passMarkFormular);
                            }
                            else
                            {
                                // Later window rows get empty strings in the room columns, and
                                // those cells are merged into the first row's cell after the loop.
                                excelGenerator.AddDataToColumn(436, "");
                                excelGenerator.AddDataToColumn(437, "");
                                excelGenerator.AddDataToColumn(402, "");
                                excelGenerator.AddDataToColumn(403, "");
                                excelGenerator.AddDataToColumn(404, "");
                            }
                            #endregion
                            excelGenerator.AppendCurrentDataRow();
                        }
                        // Room columns merge over the room's window rows, and Floor merges over
                        // the floor once all its rooms are done.
                        excelGenerator.MergeCells(3, roomFirstRow, 3, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(6, roomFirstRow, 6, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(436, roomFirstRow, 436, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(437, roomFirstRow, 437, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(402, roomFirstRow, 402, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(403, roomFirstRow, 403, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(404, roomFirstRow, 404, excelGenerator.PreviousRowIndex, false);
                    }

                    excelGenerator.MergeCells(2, floorStartRowIndex, 2, excelGenerator.PreviousRowIndex, false);
                }
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
            return resultDetailsList;
        }
        #endregion
        /// <summary>
        /// Writes one sheet per building by copying the template's "Room by Room Report" sheet.
        /// Each copy is filled with window, DD and PSH columns plus the room summary columns, then
        /// charts and property figures are added. Returns the index of every copy so the caller can
        /// keep those sheets and drop the rest.
        /// </summary>
        private List<int> CreateRoomByRoomSummary(List<Room> rooms)
        {
            int tableFirstRow = 1;
            CalculationResults vscResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BR209_2022_Version_3, "meter");
            CalculationResults apshResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BR209_2022_Version_3, "meter");
            CalculationResults wpshResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BR209_2022_Version_3, "meter");

            CalculationResults ddResults = CalculationResults.GetInstance(CalculationType.DD, Regulations.BR209_2022_Version_3, "meter");
            bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;

            List<int> validSheetIndex = new();

            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;

            // Called once for all rooms before the loop, which reads rm.Windows for every room. A
            // room with no windows gets no rows at all on its building's sheet.
            roomBll.GetWindows(rooms, null);

            IEnumerable<IGrouping<string, Room>> buildingNameGroups = rooms.GroupBy(groupRoomsByBuildingName);
            foreach (IGrouping<string, Room> buildingRooms in buildingNameGroups)
            {
                List<Room> buildingRoomList = buildingRooms.ToList();

                string buildingName = new string(buildingRoomList[0].BuildingName.Take(31).ToArray());

                // The copy is named after the building, cut to the 31 characters a sheet name holds.
                // The chart ranges later quote this name as the sheet name.
                int sheetIndex = excelGenerator.DuplicateSheet("Room by Room Report", buildingName);
                excelGenerator.SetupNewSheet(sheetIndex, 1);
                validSheetIndex.Add(sheetIndex);

                // Reset per building because each building starts on a fresh copied sheet.
                tableFirstRow = 1;

                // Keeps the building's rooms and the starting row 1 for
                // AddPropertyInfoToRoomSummary. That call runs after tableFirstRow has moved to
                // the first data row.
                Tuple<List<Room>, int> tupleContainer = Tuple.Create(buildingRoomList, tableFirstRow);

                #region -- Vertical Information
                // After the empty rows are inserted, CurrentRowIndex marks the first data row. The
                // chart counts later start from this row.
                excelGenerator.InsertEmptyDataRow(tableFirstRow);
                tableFirstRow = excelGenerator.CurrentRowIndex;
                #endregion

                IEnumerable<IGrouping<string, Room>> floorNameGroups = buildingRoomList.GroupBy(groupRoomsByFloorName);

                foreach (IGrouping<string, Room> floorRooms in floorNameGroups)
                {
                    List<Room> floorRoomsList = floorRooms.ToList();
                    int floorStartRowIndex = excelGenerator.CurrentRowIndex;
                    foreach (Room rm in floorRoomsList)
                    {
                        List<Window> windows = rm.Windows;
                        int roomFirstRow = excelGenerator.CurrentRowIndex;
                        for (int windIdx = 0; windIdx < windows.Count; windIdx++)
                        {
                            #region -- Ratios and Compliance Rows

                            #region -- Layout Information

                            Window win = windows[windIdx];
                            excelGenerator.StartCurrentDataRow(cyraNorCF);

                            excelGenerator.AddDataToColumn(2, win.FloorName); // --> floor Name
                            excelGenerator.AddDataToColumn(7, win.Name);

                            if (windIdx == 0)
                            {
                                excelGenerator.AddDataToColumn(3, win.RoomName); //--> Room Name
                                excelGenerator.AddDataToColumn(6, win.Room == null ? "No Room" : win.Room.RoomType); //--> Room Use
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(3, "");
                                excelGenerator.AddDataToColumn(6, "");
                            }
                            #endregion

                            #region -- VSC Ratio and Compliance
                            // The same per-window values as the VSC sheet. This sheet has no
                            // target cells of its own, so the verdict formula embeds the targets
                            // as numbers. Changing a target in the workbook has no effect here.
                            ResultDetails vscResultDetails = vscResults.GetResults(win);
                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResultDetails.Existing, 0, "N/R"));
                            excelGenerator.AddDataToColumn(601, CreateCellValue(vscResultDetails.Proposed, 0, "N/R"));
                            excelGenerator.AddDataToColumn(602, CreateCellValue(vscResultDetails.Ratio, 0, "N/R"));
                            string passMarkFormular = $"=IF(OR({headerRow[601].Letter}{excelGenerator.CurrentRowIndex}>={vscResults.Criterion.PassTarget},{headerRow[602].Letter}{excelGenerator.CurrentRowIndex}>={vscResults.Criterion.RatioTarget}),\"YES\",\"NO\")";
                            excelGenerator.AddDataToColumn(604, vscResultDetails.PassOrFail < 0 ? "N/A" : passMarkFormular);
                            #endregion

                            // DD is a room value, so it is written only on the room's first window
                            // row, and later rows of the room leave the DD columns empty.
                            if (windIdx == 0)
                            {
                                #region -- DD Ratio and Compliance
                                DDResultDetails ddReslutDetails = (DDResultDetails)ddResults.GetResults(rm);
                                excelGenerator.AddDataToColumn(200, CreateCellValue(ddReslutDetails.Existing, 0, "N/R"));
                                excelGenerator.AddDataToColumn(201, CreateCellValue(ddReslutDetails.Proposed, 0, "N/R"));
                                excelGenerator.AddDataToColumn(202, CreateCellValue(ddReslutDetails.Ratio, 0, "N/R"), numberFormatId: 2);
                                excelGenerator.AddDataToColumn(205, ddReslutDetails.litAreaExPercent < 0 || ddReslutDetails.litAreaPrPercent < 0 ? "N/A" : (object)((ddReslutDetails.litAreaExPercent - ddReslutDetails.litAreaPrPercent) * 100), numberFormatId: 1);
                                // The DD verdict compares the ratio with the criterion's RatioTarget,
                                // as the DD results and the DD sheet do.
                                string roomPassMarkFormular = $"=IF({headerRow[202].Letter}{excelGenerator.CurrentRowIndex}>={ddResults.Criterion.RatioTarget},\"YES\",\"NO\")";
                                excelGenerator.AddDataToColumn(204, ddReslutDetails.PassOrFail < 0 ? "N/A" : roomPassMarkFormular);
                                #endregion
                            }

                            #region PSH Ratio and compliance
                            // Unlike the PSH sheet, an ignored north-facing window shows "#" in
                            // the verdict column too, not "N/A".
                            if (ignoreNorthFace && win.IsNorthFacing)
                            {
                                excelGenerator.AddDataToColumn(1000, "#");
                                excelGenerator.AddDataToColumn(1001, "#");
                                excelGenerator.AddDataToColumn(1002, "#");
                                excelGenerator.AddDataToColumn(700, "#");
                                excelGenerator.AddDataToColumn(701, "#");
                                excelGenerator.AddDataToColumn(702, "#");
                                excelGenerator.AddDataToColumn(705, "#");
                                excelGenerator.AddDataToColumn(710, "#");
                            }
                            else
                            {
                                ResultDetails wpshResultDetails = wpshResults.GetResults(win);
                                ResultDetails apshResultDetails = apshResults.GetResults(win);

                                excelGenerator.AddDataToColumn(1000, CreateCellValue(wpshResultDetails.Existing, 0, "N/R"));
                                excelGenerator.AddDataToColumn(1001, CreateCellValue(wpshResultDetails.Proposed, 0, "N/R"));
                                excelGenerator.AddDataToColumn(1002, CreateCellValue(wpshResultDetails.Ratio, 0, "N/R"));
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshResultDetails.Existing, 0, "N/R"));
                                excelGenerator.AddDataToColumn(701, CreateCellValue(apshResultDetails.Proposed, 0, "N/R"));
                                excelGenerator.AddDataToColumn(702, CreateCellValue(apshResultDetails.Ratio, 0, "N/R"));
                                string AnnualReductionMarkFormula = $"=IF({headerRow[700].Letter}{excelGenerator.CurrentRowIndex}-{headerRow[701].Letter}{excelGenerator.CurrentRowIndex} <= 4,\"YES\",\"NO\")";
                                excelGenerator.AddDataToColumn(705, apshResultDetails.PassOrFail < 0 ? "N/A" : AnnualReductionMarkFormula);
                                // The targets the PSH sheet holds in B2, B3 and B4 (this sheet's B2 and B3
                                // hold the building and floor names), written in as the VSC and DD verdicts are.
                                string passMarkFormulaShort = $"=IF(OR(AND(OR({headerRow[1001].Letter}{excelGenerator.CurrentRowIndex}>={wpshResults.Criterion.PassTarget},{headerRow[1002].Letter}{excelGenerator.CurrentRowIndex}>={apshResults.Criterion.RatioTarget}), OR({headerRow[701].Letter}{excelGenerator.CurrentRowIndex}>={apshResults.Criterion.PassTarget},{headerRow[702].Letter}{excelGenerator.CurrentRowIndex}>={apshResults.Criterion.RatioTarget})), {headerRow[705].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"),\"YES\",\"NO\")";
                                excelGenerator.AddDataToColumn(710, apshResultDetails.PassOrFail < 0 ? "N/A" : passMarkFormulaShort);
                            }
                            #endregion

                            #endregion

                            #region -- Ratios and Compliance Summary
                            if (windIdx == 0)
                            {
                                // Room Daylight OK is YES only when both the window VSC verdict on
                                // this row, which is the room's first window, and the room DD
                                // verdict read YES. The room-level VSC verdict in key 612 is not
                                // used here.
                                string califyRoomRow = $"=IF(AND({headerRow[604].Letter}{excelGenerator.CurrentRowIndex}=\"YES\", {headerRow[204].Letter}{excelGenerator.CurrentRowIndex}=\"YES\"), \"YES\", \"NO\")";
                                excelGenerator.AddDataToColumn(55, califyRoomRow);

                                // Room Sunlight OK follows the room PSH verdict: YES stays YES,
                                // "#" becomes "N/A", and anything else, including "N/A", becomes
                                // NO.
                                string daylightMarkFormula = $"=IF({headerRow[5010].Letter}{excelGenerator.CurrentRowIndex}=\"YES\",\"YES\", IF({headerRow[5010].Letter}{excelGenerator.CurrentRowIndex}=\"#\",\"N/A\",\"NO\"))";
                                excelGenerator.AddDataToColumn(56, daylightMarkFormula);

                                // Daylight is worth 2 points and sunlight 1, giving at most 3. For
                                // example, daylight YES with sunlight NO scores 2 + 0.
                                string roomSatisfiedVSCCountFormular = $"=IF({headerRow[55].Letter}{excelGenerator.CurrentRowIndex}=\"YES\", 2, 0)";
                                excelGenerator.AddDataToColumn(60, roomSatisfiedVSCCountFormular, numberFormatId: 1);

                                string roomSatisfiedDDCountFormular = $"=IF({headerRow[56].Letter}{excelGenerator.CurrentRowIndex}=\"YES\", 1, 0)";
                                excelGenerator.AddDataToColumn(61, roomSatisfiedDDCountFormular, numberFormatId: 1);

                                // The available total is 3. It drops to 2 when the room's PSH
                                // verdict is "#", so an ignored sunlight check is not counted
                                // against the room.
                                string roomSatisfiedRelevantMetricCountFormular = $"=IF({headerRow[5010].Letter}{excelGenerator.CurrentRowIndex}=\"#\", 2, 3)";
                                excelGenerator.AddDataToColumn(62, roomSatisfiedRelevantMetricCountFormular, numberFormatId: 1);

                                // Joins the points into text. For example, 2 daylight points and 0
                                // sunlight points out of an available 3 show "2 out of 3
                                // Satisfied"; a room whose PSH verdict is "#" shows "out of 2".
                                string felevantMetricTargetSatisfiedForRoomFormular = $"=\"\"&SUM({headerRow[60].Letter}{excelGenerator.CurrentRowIndex}, {headerRow[61].Letter}{excelGenerator.CurrentRowIndex})&\" out of \"&({headerRow[62].Letter}{excelGenerator.CurrentRowIndex})&\" Satisfied\"";
                                excelGenerator.AddDataToColumn(58, felevantMetricTargetSatisfiedForRoomFormular);
                            }
                            #endregion

                            #region -- Calculation Results details
                            if (windIdx == 0)
                            {
                                #region -- Multiwindow summary calculation
                                // Mean of the room's proposed window VSC over its consecutive
                                // rows. For example, 18 and 24 give 21; an N/R window is left
                                // out, as on the VSC sheet.
                                string maxProposedFormular = $"=SUM({headerRow[601].Letter}{roomFirstRow}:{headerRow[601].Letter}{roomFirstRow + windows.Count - 1})/MAX(COUNT({headerRow[601].Letter}{roomFirstRow}:{headerRow[601].Letter}{roomFirstRow + windows.Count - 1}),1)";
                                string minRatioFormular = $"=SUM({headerRow[602].Letter}{roomFirstRow}:{headerRow[602].Letter}{roomFirstRow + windows.Count - 1})/MAX(COUNT({headerRow[602].Letter}{roomFirstRow}:{headerRow[602].Letter}{roomFirstRow + windows.Count - 1}),1)";
                                string roomVSCPasssFormular = $"=IF(OR({headerRow[610].Letter}{excelGenerator.CurrentRowIndex}>={vscResults.Criterion.PassTarget},{headerRow[611].Letter}{excelGenerator.CurrentRowIndex}>={vscResults.Criterion.RatioTarget}),\"YES\",\"NO\")";

                                excelGenerator.AddDataToColumn(610, maxProposedFormular);
                                excelGenerator.AddDataToColumn(611, minRatioFormular);
                                // Same rule as the VSC sheet: a room none of whose windows has a
                                // proposed sky component gets "N/A" in place of the formula.
                                excelGenerator.AddDataToColumn(612, windows.All(w => w.SkyComponents[1] < 0) ? "N/A" : roomVSCPasssFormular, numberFormatId: 0);

                                string roomWPSHPasssFormular = string.Empty;
                                string roomAPSHPasssFormular = string.Empty;
                                string roomPSHPasssFormular = string.Empty;

                                // Unlike the PSH sheet, these room sunlight verdicts are written
                                // as fixed text from the results, not as formulas, so they do not
                                // follow changes to the numbers in the workbook.
                                if (ignoreNorthFace && AreAllWindowsInRoomNorthFacing(rm))
                                {
                                    roomWPSHPasssFormular = "#";
                                    roomAPSHPasssFormular = "#";
                                    roomPSHPasssFormular = "#";
                                }
                                else
                                {
                                    ResultDetails roomWPSHDetails = wpshResults.GetResults(rm);
                                    ResultDetails roomAPSHDetails = apshResults.GetResults(rm);

                                    roomWPSHPasssFormular = roomWPSHDetails.YesOrNoText;
                                    roomAPSHPasssFormular = roomAPSHDetails.YesOrNoText;

                                    // The room PSH is YES only when both the annual and winter
                                    // results report PassOrFail equal to 1, NO when either fails
                                    // (0), and N/A when neither fails but one has no verdict.
                                    roomPSHPasssFormular = roomAPSHDetails.PassOrFail == 1 && roomWPSHDetails.PassOrFail == 1 ? "YES" : roomAPSHDetails.PassOrFail == 0 || roomWPSHDetails.PassOrFail == 0 ? "NO" : "N/A";
                                }
                                // Keys 5104, 5004 and 5010 feed both the sunlight mark above and
                                // the chart counts below. Their text must therefore be exactly
                                // "YES", "NO", "N/A" or "#" for those formulas to match.
                                excelGenerator.AddDataToColumn(5104, roomWPSHPasssFormular, numberFormatId: 0);
                                excelGenerator.AddDataToColumn(5004, roomAPSHPasssFormular, numberFormatId: 0);
                                excelGenerator.AddDataToColumn(5010, roomPSHPasssFormular, numberFormatId: 0);
                                #endregion
                            }
                            #endregion

                            excelGenerator.AppendCurrentDataRow();
                        }
                        // Only Room Ref. and Room Use merge per room here. The DD cells stay on
                        // the first row without merging.
                        excelGenerator.MergeCells(3, roomFirstRow, 3, excelGenerator.PreviousRowIndex, false);
                        excelGenerator.MergeCells(6, roomFirstRow, 6, excelGenerator.PreviousRowIndex, false);
                    }

                    excelGenerator.MergeCells(2, floorStartRowIndex, 2, excelGenerator.PreviousRowIndex, false);
                }

                // The charts count verdicts between the first table row and the current row, so
                // they must be added after all of the building's rows are written. A quote in the
                // sheet name is doubled inside the quoted chart references.
                CreatePieChartForProperty(buildingName.Replace("'", "''"), tableFirstRow, excelGenerator.CurrentRowIndex, headerRow);
                // Closes the sheet only after the charts, whose value rows extend below the data.
                excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);

                // Writes the building name and counts into fixed template cells, using the
                // starting row captured before the data rows were added.
                AddPropertyInfoToRoomSummary(tupleContainer.Item1, tupleContainer.Item2);
            }

            // One index per building, in the order the buildings first appear.
            return validSheetIndex;
        }
        /// <summary>
        /// Puts the building's figures into fixed cells. With a starting row of 1, the name goes to
        /// B2, a blank to G4, the floor count to G5, the room count to G6 and the window count to
        /// G7.
        /// </summary>
        private void AddPropertyInfoToRoomSummary(List<Room> buildingRooms, int buildingNameStartRow)
        {
            // Floors are counted by distinct lower-cased name, so "Level 1" and "level 1" count as
            // one floor.
            int floorCount = buildingRooms.Select(r => r.FloorName.ToLower()).Distinct().Count();

            // Windows are counted by distinct UniqueId, ignoring case. A window listed under two
            // rooms is counted once, while the room count below counts every room in the list,
            // including rooms without windows.
            HashSet<string> buildingWindows = new(StringComparer.OrdinalIgnoreCase);
            buildingRooms.ForEach(r =>
            {
                if (r.Windows.HasElement())
                {
                    r.Windows.ForEach(w => buildingWindows.Add(w.UniqueId));
                }
            });

            excelGenerator.SetCellValue(buildingRooms[0].BuildingName, $"B{buildingNameStartRow + 1}");
            excelGenerator.SetCellValue(" ", $"G{buildingNameStartRow + 3}");
            excelGenerator.SetCellValue(floorCount, $"G{buildingNameStartRow + 4}");
            excelGenerator.SetCellValue(buildingRooms.Count, $"G{buildingNameStartRow + 5}");
            excelGenerator.SetCellValue(buildingWindows.Count, $"G{buildingNameStartRow + 6}");
        }
        /// <summary>
        /// Adds two bands of pie charts under the building's table. Each band writes two rows of a
        /// label and a count into cells of existing columns, then anchors a chart on each label and
        /// count pair. The column letters are taken from header keys and used only as places for
        /// these small tables; the counts come from COUNTIF over the building's rows from
        /// buildingFirstRow to buildingLastRow.
        /// </summary>
        private void CreatePieChartForProperty(string sheetname, int buildingFirstRow, int buildingLastRow, Dictionary<int, ColumnInfo> headerRow)
        {
            string roomUseColLetter = headerRow[602].Letter;
            string vscPassColLetter = headerRow[604].Letter;
            string vscComboColLetter = headerRow[612].Letter;

            string ddPassColLetter = headerRow[202].Letter;
            string ddRoomPassColLetter = headerRow[204].Letter;

            string dayCompliancePassColLetter = headerRow[55].Letter;

            string apshPassColLetter = headerRow[1001].Letter;
            string APSHRoomUsePassColLetter = headerRow[701].Letter;
            string roomWPSHPassColLetter = headerRow[5104].Letter;

            string aPSHAnnualReductionPassColLetter = headerRow[705].Letter;
            string roomAPSHAnnualReductionPassColLetter = headerRow[710].Letter;
            string roomAPSHPassColLetter = headerRow[5004].Letter;
            string roomPSHPassColLetter = headerRow[5010].Letter;

            #region -- Pie Charts loading
            // valueRow is read after the empty rows are inserted, so the first band's labels and
            // counts go on the row the generator reaches next.
            excelGenerator.InsertEmptyDataRow(3);
            // chartsTopOffset (3) is added to the column index for a chart's far corner, and
            // chartHeightOffset (8) to the row. Each chart therefore spans from the row above
            // valueRow to valueRow + 8.
            int chartsTopOffset = 3;
            int chartHeightOffset = 8;
            int valueRow = excelGenerator.CurrentRowIndex;
            excelGenerator.StartCurrentDataRow(cyraNorCF);
            excelGenerator.AddDataToColumn(602, "Both Pass", null, CellBorder.None);
            // First band, first chart: rooms whose Room Daylight OK (key 55) reads YES and rooms
            // where it reads NO. For example, 12 YES and 4 NO give a 12 to 4 pie.
            excelGenerator.AddDataToColumn(604, $"=COUNTIF({dayCompliancePassColLetter}{buildingFirstRow}:{dayCompliancePassColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(202, "Pass", null, CellBorder.None);
            // DD room verdicts YES and NO. Rows after a room's first window are empty in this
            // column and count as neither.
            excelGenerator.AddDataToColumn(204, $"=COUNTIF({ddRoomPassColLetter}{buildingFirstRow}:{ddRoomPassColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(1001, "Both Pass", null, CellBorder.None);
            // Room PSH verdict (key 5010) YES and NO. Rooms marked "#" or "N/A" are left out of
            // both slices.
            excelGenerator.AddDataToColumn(701, $"=COUNTIF({roomPSHPassColLetter}{buildingFirstRow}:{roomPSHPassColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(705, "Pass", null, CellBorder.None);
            // Room annual verdict (key 5004) YES and NO, for the APSH chart.
            excelGenerator.AddDataToColumn(710, $"=COUNTIF({roomAPSHPassColLetter}{buildingFirstRow}:{roomAPSHPassColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AppendCurrentDataRow();

            excelGenerator.StartCurrentDataRow(cyraNorCF);
            excelGenerator.AddDataToColumn(602, "Either or Both Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(604, $"=COUNTIF({dayCompliancePassColLetter}{buildingFirstRow}:{dayCompliancePassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(202, "Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(204, $"=COUNTIF({ddRoomPassColLetter}{buildingFirstRow}:{ddRoomPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(1001, "Either or Both Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(701, $"=COUNTIF({roomPSHPassColLetter}{buildingFirstRow}:{roomPSHPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(705, "Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(710, $"=COUNTIF({roomAPSHPassColLetter}{buildingFirstRow}:{roomAPSHPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AppendCurrentDataRow();

            // Category and value ranges quote the sheet name, which the caller has already escaped
            // by doubling any single quote. Absolute references keep the chart fixed to these two
            // rows.
            string vscAndddCategoryRange = $"'{sheetname}'!${roomUseColLetter}${valueRow}:${roomUseColLetter}${valueRow + 1}";
            string vscAndddValueRange = $"'{sheetname}'!${vscPassColLetter}${valueRow}:${vscPassColLetter}${valueRow + 1}";
            Dictionary<string, string> vscAndddLineMapping = new() { { vscAndddCategoryRange, vscAndddValueRange } };
            excelGenerator.CreatePieChart("VSC & DD", true, vscAndddLineMapping, valueRow - 1, headerRow[601].Index, valueRow + chartHeightOffset, headerRow[601].Index + chartsTopOffset);

            string ddCategoryRange = $"'{sheetname}'!${ddPassColLetter}${valueRow}:${ddPassColLetter}${valueRow + 1}";
            string ddValueRange = $"'{sheetname}'!${ddRoomPassColLetter}${valueRow}:${ddRoomPassColLetter}${valueRow + 1}";
            Dictionary<string, string> ddLineMapping = new() { { ddCategoryRange, ddValueRange } };
            excelGenerator.CreatePieChart("DD", true, ddLineMapping, valueRow - 1, headerRow[202].Index, valueRow + chartHeightOffset, headerRow[202].Index + chartsTopOffset);

            string wpshApshCategoryRange = $"'{sheetname}'!${apshPassColLetter}${valueRow}:${apshPassColLetter}${valueRow + 1}";
            string wpshApshValueRange = $"'{sheetname}'!${APSHRoomUsePassColLetter}${valueRow}:${APSHRoomUsePassColLetter}${valueRow + 1}";
            Dictionary<string, string> wpshApshLineMapping = new() { { wpshApshCategoryRange, wpshApshValueRange } };
            excelGenerator.CreatePieChart("WPSH & APSH", true, wpshApshLineMapping, valueRow - 1, headerRow[700].Index, valueRow + chartHeightOffset, headerRow[700].Index + chartsTopOffset);

            string apshCategoryRange = $"'{sheetname}'!${aPSHAnnualReductionPassColLetter}${valueRow}:${aPSHAnnualReductionPassColLetter}${valueRow + 1}";
            string apshValueRange = $"'{sheetname}'!${roomAPSHAnnualReductionPassColLetter}${valueRow}:${roomAPSHAnnualReductionPassColLetter}${valueRow + 1}";
            Dictionary<string, string> apshLineMapping = new() { { apshCategoryRange, apshValueRange } };
            excelGenerator.CreatePieChart("APSH", true, apshLineMapping, valueRow - 1, headerRow[702].Index, valueRow + chartHeightOffset, headerRow[702].Index + chartsTopOffset);

            // Moves down by chartHeightOffset + 3, that is 11 rows, so the second band starts
            // below the first band's charts, which reach valueRow + 8.
            excelGenerator.InsertEmptyDataRow(chartHeightOffset + 3);
            valueRow = excelGenerator.CurrentRowIndex;
            excelGenerator.StartCurrentDataRow(cyraNorCF);
            excelGenerator.AddDataToColumn(602, "Pass", null, CellBorder.None);
            // Second band, VSC chart: room-level VSC verdict (key 612) YES and NO.
            excelGenerator.AddDataToColumn(604, $"=COUNTIF({vscComboColLetter}{buildingFirstRow}:{vscComboColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(202, "Both Fail", null, CellBorder.None);
            // Rooms failing both the room VSC verdict and the DD verdict. COUNTIFS requires both
            // conditions on the same row, which holds because both verdicts sit on the room's
            // first window row.
            excelGenerator.AddDataToColumn(204, $"=COUNTIFS({vscComboColLetter}{buildingFirstRow}:{vscComboColLetter}{buildingLastRow}, \"NO\", {ddRoomPassColLetter}{buildingFirstRow}:{ddRoomPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(1001, "Pass", null, CellBorder.None);
            // Room winter verdict (key 5104) YES and NO, for the WPSH chart.
            excelGenerator.AddDataToColumn(701, $"=COUNTIF({roomWPSHPassColLetter}{buildingFirstRow}:{roomWPSHPassColLetter}{buildingLastRow}, \"YES\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(705, "Both Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(710, $"=COUNTIFS({roomWPSHPassColLetter}{buildingFirstRow}:{roomWPSHPassColLetter}{buildingLastRow}, \"NO\", {roomAPSHPassColLetter}{buildingFirstRow}:{roomAPSHPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AppendCurrentDataRow();

            excelGenerator.StartCurrentDataRow(cyraNorCF);
            excelGenerator.AddDataToColumn(602, "Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(604, $"=COUNTIF({vscComboColLetter}{buildingFirstRow}:{vscComboColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(202, "Either or Both Pass", null, CellBorder.None);
            // Either or both pass is every non-empty DD verdict cell minus the both-fail count.
            // For example, 10 DD verdicts with 3 failing both give 7. COUNTA also counts "N/A"
            // text, so rooms without a verdict fall into this slice.
            excelGenerator.AddDataToColumn(204, $"=COUNTA({ddRoomPassColLetter}{buildingFirstRow}:{ddRoomPassColLetter}{buildingLastRow})-{ddRoomPassColLetter}{valueRow}", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(1001, "Fail", null, CellBorder.None);
            excelGenerator.AddDataToColumn(701, $"=COUNTIF({roomWPSHPassColLetter}{buildingFirstRow}:{roomWPSHPassColLetter}{buildingLastRow}, \"NO\")", null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(705, "Either or Both Pass", null, CellBorder.None);
            // The array constant, written with doubled braces in the C# string, counts YES and NO
            // in the room PSH column, and the sum of both counts is taken. For example, 8 YES plus
            // 4 NO minus 3 both-fail gives 9.
            excelGenerator.AddDataToColumn(710, $"=SUM(COUNTIF({roomPSHPassColLetter}{buildingFirstRow}:{roomPSHPassColLetter}{buildingLastRow}, {{\"YES\", \"NO\"}}))-{roomAPSHAnnualReductionPassColLetter}{valueRow}", null, CellBorder.None, 1);
            excelGenerator.AppendCurrentDataRow();


            string vscCategoryRange = $"'{sheetname}'!${roomUseColLetter}${valueRow}:${roomUseColLetter}${valueRow + 1}";
            string vscValueRange = $"'{sheetname}'!${vscPassColLetter}${valueRow}:${vscPassColLetter}${valueRow + 1}";
            Dictionary<string, string> vscLineMapping = new() { { vscCategoryRange, vscValueRange } };
            excelGenerator.CreatePieChart("VSC", true, vscLineMapping, valueRow - 1, headerRow[601].Index, valueRow + chartHeightOffset, headerRow[601].Index + chartsTopOffset);

            string vscAndDDCategoryRange = $"'{sheetname}'!${ddPassColLetter}${valueRow}:${ddPassColLetter}${valueRow + 1}";
            string vscAndDDValueRange = $"'{sheetname}'!${ddRoomPassColLetter}${valueRow}:${ddRoomPassColLetter}${valueRow + 1}";
            Dictionary<string, string> vscAndDDLineMapping = new() { { vscAndDDCategoryRange, vscAndDDValueRange } };
            excelGenerator.CreatePieChart("VSC & DD", true, vscAndDDLineMapping, valueRow - 1, headerRow[202].Index, valueRow + chartHeightOffset, headerRow[202].Index + chartsTopOffset);

            string wPSHCategoryRange = $"'{sheetname}'!${apshPassColLetter}${valueRow}:${apshPassColLetter}${valueRow + 1}";
            string wPSHValueRange = $"'{sheetname}'!${APSHRoomUsePassColLetter}${valueRow}:${APSHRoomUsePassColLetter}${valueRow + 1}";
            Dictionary<string, string> wPSHLineMapping = new() { { wPSHCategoryRange, wPSHValueRange } };
            excelGenerator.CreatePieChart("WPSH", true, wPSHLineMapping, valueRow - 1, headerRow[700].Index, valueRow + chartHeightOffset, headerRow[700].Index + chartsTopOffset);

            string wPSHAndAPSHCategoryRange = $"'{sheetname}'!${aPSHAnnualReductionPassColLetter}${valueRow}:${aPSHAnnualReductionPassColLetter}${valueRow + 1}";
            string wPSHAndAPSHValueRange = $"'{sheetname}'!${roomAPSHAnnualReductionPassColLetter}${valueRow}:${roomAPSHAnnualReductionPassColLetter}${valueRow + 1}";
            Dictionary<string, string> wPSHAndAPSHLineMapping = new() { { wPSHAndAPSHCategoryRange, wPSHAndAPSHValueRange } };
            excelGenerator.CreatePieChart("WPSH & APSH", true, wPSHAndAPSHLineMapping, valueRow - 1, headerRow[702].Index, valueRow + chartHeightOffset, headerRow[702].Index + chartsTopOffset);

            // Leaves space under the second band's charts before CreateSheet closes the sheet.
            excelGenerator.InsertEmptyDataRow(chartHeightOffset + 3);
            #endregion
        }

        #region -- cyraNor-Sensitivity
        /// <summary>
        /// Builds the VSC sensitivity rows. The absolute target starts at the criterion's
        /// PassTarget, truncated to an integer (27.5 becomes 27), and drops by 1 each row down to
        /// 15. For example, 27 gives 13 rows. Proposed values are compared with the whole number,
        /// while the target cell shows it divided by 100, so 27 is shown as 0.27.
        /// </summary>
        private void CreateVSCSensitivityTable(List<ResultDetails> resultDetails, CalculationResults vscResults)
        {
            int passValue = (int)vscResults.Criterion.PassTarget;
            double factor = vscResults.Criterion.RatioTarget;

            // A target below 15 would produce no rows at all, so it is replaced by 27.
            if (passValue < 15)
            {
                passValue = 27;
            }

            // A ratio target below 0.5 is replaced by 0.8.
            if (factor < 0.5)
            {
                factor = 0.8;
            }

            while (passValue >= 15)
            {
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(6000, passValue / 100.0, null, CellBorder.ALL, 9);
                excelGenerator.AddDataToColumn(6001, resultDetails.Count, null, CellBorder.ALL, 1);
                int count = resultDetails.Count(rd => rd.Proposed >= passValue);
                excelGenerator.AddDataToColumn(6002, count, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(6003, resultDetails.Count - count, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(6004, (double)count / resultDetails.Count, null, CellBorder.ALL, 10);

                // The ratio block steps down by 0.05 on each row while the factor stays above
                // 0.45. On later rows it is left empty, so the table can have more absolute rows
                // than ratio rows.
                if (factor > 0.45)
                {
                    excelGenerator.AddDataToColumn(6100, factor, null, CellBorder.ALL, 2);
                    excelGenerator.AddDataToColumn(6101, resultDetails.Count, null, CellBorder.ALL, 1);
                    count = resultDetails.Count(rd => rd.Ratio >= factor);
                    excelGenerator.AddDataToColumn(6102, count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6103, resultDetails.Count - count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6104, (double)count / resultDetails.Count, null, CellBorder.ALL, 10);
                    factor -= 0.05;
                }
                excelGenerator.AppendCurrentDataRow();
                passValue--;
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        /// <summary>
        /// Builds the four APSH sensitivity blocks. When either the winter or the annual list is
        /// empty, the method returns before writing any row and before CreateSheet, leaving the
        /// sheet as the template and header made it.
        /// </summary>
        private void CreateAPSHSensitivityTable(Tuple<List<ResultDetails>, List<ResultDetails>> resultDetails, CalculationResults apshResults, CalculationResults wpshResults)
        {
            if (resultDetails.Item1.HasNoElement() || resultDetails.Item2.HasNoElement())
            {
                return;
            }

            int wpshPassValue = (int)wpshResults.Criterion.PassTarget;
            int apshPassValue = (int)apshResults.Criterion.PassTarget;
            double apshFactor = apshResults.Criterion.RatioTarget;

            // Defaults apply when a target is below its floor: winter below 1 becomes 5, annual
            // below 15 becomes 25, and an annual ratio below 0.5 becomes 0.8.
            if (wpshPassValue < 1)
            {
                wpshPassValue = 5;
            }

            if (apshPassValue < 15)
            {
                apshPassValue = 25;
            }

            if (apshFactor < 0.5)
            {
                apshFactor = 0.8;
            }

            // One row per annual target, from the annual target down to 15. For example, 25 gives
            // 11 rows, and the winter and ratio blocks fill as many of those rows as their own
            // ranges allow.
            for (int passValue = apshPassValue; passValue >= 15; passValue--)
            {
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(6000, passValue / 100.0, null, CellBorder.ALL, 9);
                excelGenerator.AddDataToColumn(6001, resultDetails.Item2.Count, null, CellBorder.ALL, 1);
                int count = resultDetails.Item2.Count(rd => rd.Proposed >= passValue);
                excelGenerator.AddDataToColumn(6002, count, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(6003, resultDetails.Item2.Count - count, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(6004, (double)count / resultDetails.Item2.Count, null, CellBorder.ALL, 10);

                if (apshFactor > 0.45)
                {
                    excelGenerator.AddDataToColumn(6100, apshFactor, null, CellBorder.ALL, 2);
                    excelGenerator.AddDataToColumn(6101, resultDetails.Item2.Count, null, CellBorder.ALL, 1);
                    count = resultDetails.Item2.Count(rd => rd.Ratio >= apshFactor);
                    excelGenerator.AddDataToColumn(6102, count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6103, resultDetails.Item2.Count - count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6104, (double)count / resultDetails.Item2.Count, null, CellBorder.ALL, 10);
                }

                // The winter target falls by 1 each row while it is above zero. For example, 5
                // fills five rows with 5, 4, 3, 2 and 1, and the block is empty after that.
                if (wpshPassValue > 0)
                {
                    excelGenerator.AddDataToColumn(6200, wpshPassValue / 100.0, null, CellBorder.ALL, 9);
                    excelGenerator.AddDataToColumn(6201, resultDetails.Item1.Count, null, CellBorder.ALL, 1);
                    count = resultDetails.Item1.Count(rd => rd.Proposed >= wpshPassValue);
                    excelGenerator.AddDataToColumn(6202, count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6203, resultDetails.Item1.Count - count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6204, (double)count / resultDetails.Item1.Count, null, CellBorder.ALL, 10);
                    wpshPassValue--;
                }

                // Uses the same apshFactor as the annual ratio block on this row, because the
                // factor is reduced only at the end of this block. Both ratio blocks on a row
                // therefore show the same threshold, applied to the annual and the winter results
                // respectively.
                if (apshFactor > 0.45)
                {
                    excelGenerator.AddDataToColumn(6300, apshFactor, null, CellBorder.ALL, 2);
                    excelGenerator.AddDataToColumn(6301, resultDetails.Item1.Count, null, CellBorder.ALL, 1);
                    count = resultDetails.Item1.Count(rd => rd.Ratio >= apshFactor);
                    excelGenerator.AddDataToColumn(6302, count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6303, resultDetails.Item1.Count - count, null, CellBorder.ALL, 1);
                    excelGenerator.AddDataToColumn(6304, (double)count / resultDetails.Item1.Count, null, CellBorder.ALL, 10);
                    apshFactor -= 0.05;
                }
                excelGenerator.AppendCurrentDataRow();
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        /// <summary>
        /// Builds the DD sensitivity rows from the ratio target down by 0.1 while the ratio stays
        /// at or above zero. A negative target writes no rows.
        /// </summary>
        private void CreateDDSensitivityTable(List<ResultDetails> resultDetails, CalculationResults ddResults)
        {
            double ratio = ddResults.Criterion.RatioTarget;

            while (ratio >= 0.0)
            {
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                excelGenerator.AddDataToColumn(7000, ratio, null, CellBorder.ALL, 10);
                excelGenerator.AddDataToColumn(7001, resultDetails.Count, null, CellBorder.ALL, 1);
                // Repeated subtraction of 0.1 leaves small floating errors, so a step meant to be
                // 0.7 can sit just above 0.7. Rounding the threshold to the calculator's precision
                // before comparing stops such a step from failing rooms that are exactly at 0.7.
                // The threshold cell itself shows the unrounded value.
                int cnt = resultDetails.Count(rd => rd.Ratio >= Helper.Round(ratio, ddResults.RoundingPrecision));
                excelGenerator.AddDataToColumn(7002, cnt, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7003, resultDetails.Count - cnt, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7004, (double)cnt / resultDetails.Count, null, CellBorder.ALL, 10);
                excelGenerator.AppendCurrentDataRow();

                ratio -= 0.1;
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        #endregion

        #region -- Summary sheet
        #region -- VSC
        /// <summary>
        /// One row per room use among the rooms of the given windows. Every count is a live COUNTIF
        /// over whole columns of the sheet named VSC, so these figures depend on that sheet's name
        /// and on the letters passed in.
        /// </summary>
        private void CreateVSCSummary(List<Window> windows, string roomUseColLetter, string roomVSCPassColLetter)
        {
            IEnumerable<IGrouping<string, Room>> roomUseGroups = GetAllRooms(windows).GroupBy(groupRoomsByRoomUse);

            foreach (IGrouping<string, Room> roomUseGroup in roomUseGroups)
            {
                List<Room> roomUseList = roomUseGroup.ToList();
                string roomUse = roomUseList.First().RoomType;
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                // Room Use is written only on a room's first window row, so this counts rooms, not
                // windows. COUNTIF ignores case, so "Yes" matches the "YES" the verdict formulas
                // produce.
                string roomUseCountFormular = $"=COUNTIF('VSC'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\")";
                string maxValueCountFormular = $"=COUNTIFS('VSC'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'VSC'!{roomVSCPassColLetter}:{roomVSCPassColLetter},\"Yes\")";
                string minValueCountFormular = $"=COUNTIFS('VSC'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'VSC'!{roomVSCPassColLetter}:{roomVSCPassColLetter},\"No\")";
                // Pass share is the yes count over the room count. For example, 6 of 8 rooms give
                // 0.75, shown in number format 10.
                string passPctFormular = $"=$C{excelGenerator.CurrentRowIndex}/$B{excelGenerator.CurrentRowIndex}";

                excelGenerator.AddDataToColumn(6, roomUse, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7001, roomUseCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7002, maxValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7003, minValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7004, passPctFormular, null, CellBorder.ALL, 10);

                excelGenerator.AppendCurrentDataRow();
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        #endregion

        #region -- APSH
        /// <summary>
        /// Same layout as the VSC summary, reading the sheet named PSH and the room PSH verdict
        /// column.
        /// </summary>
        private void CreateAPSHSummary(List<Window> windows, string roomUseColLetter, string roomPSHPassColLetter)
        {
            IEnumerable<IGrouping<string, Room>> roomUseGroups = GetAllRooms(windows).GroupBy(groupRoomsByRoomUse);

            foreach (IGrouping<string, Room> roomUseGroup in roomUseGroups)
            {
                List<Room> roomUseList = roomUseGroup.ToList();
                string roomUse = roomUseList.First().RoomType;
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                string roomUseCountFormular = $"=COUNTIF('PSH'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\")";
                // A room marked "#" (all windows north-facing and ignored) is added to the yes
                // count, so it counts as a pass in both the count and the share.
                string maxValueCountFormular = $"=COUNTIFS('PSH'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'PSH'!{roomPSHPassColLetter}:{roomPSHPassColLetter},\"Yes\") + COUNTIFS('PSH'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'PSH'!{roomPSHPassColLetter}:{roomPSHPassColLetter},\"#\")";
                string minValueCountFormular = $"=COUNTIFS('PSH'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'PSH'!{roomPSHPassColLetter}:{roomPSHPassColLetter},\"No\")";
                string passPctFormular = $"=$C{excelGenerator.CurrentRowIndex}/$B{excelGenerator.CurrentRowIndex}";

                excelGenerator.AddDataToColumn(6, roomUse, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7001, roomUseCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7002, maxValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7003, minValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7004, passPctFormular, null, CellBorder.ALL, 10);

                excelGenerator.AppendCurrentDataRow();
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        #endregion

        #region -- DD
        /// <summary>
        /// Same layout, reading the sheet named DD. Each room has one row there, so the count is
        /// the number of rooms of that use.
        /// </summary>
        private void CreateDDSummary(List<Room> rooms, string roomUseColLetter, string roomDDPassColLetter)
        {
            IEnumerable<IGrouping<string, Room>> roomUseGroups = rooms.GroupBy(groupRoomsByRoomUse);

            foreach (IGrouping<string, Room> roomUseGroup in roomUseGroups)
            {
                List<Room> roomUseList = roomUseGroup.ToList();
                string roomUse = roomUseList.First().RoomType;
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                string roomUseCountFormular = $"=COUNTIF('DD'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\")";
                string maxValueCountFormular = $"=COUNTIFS('DD'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'DD'!{roomDDPassColLetter}:{roomDDPassColLetter},\"Yes\")";
                string minValueCountFormular = $"=COUNTIFS('DD'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'DD'!{roomDDPassColLetter}:{roomDDPassColLetter},\"No\")";
                string passPctFormular = $"=$C{excelGenerator.CurrentRowIndex}/$B{excelGenerator.CurrentRowIndex}";

                excelGenerator.AddDataToColumn(6, roomUse, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7001, roomUseCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7002, maxValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7003, minValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7004, passPctFormular, null, CellBorder.ALL, 10);

                excelGenerator.AppendCurrentDataRow();
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        #endregion

        #region -- ADF
        /// <summary>
        /// Same layout, reading the sheet named ADF. The verdict sits on the room's first window
        /// row, alongside the Room Use cell it is matched with.
        /// </summary>
        private void CreateADFSummary(List<Room> rooms, string roomUseColLetter, string roomADFPassColLetter)
        {
            IEnumerable<IGrouping<string, Room>> roomUseGroups = rooms.GroupBy(groupRoomsByRoomUse);

            foreach (IGrouping<string, Room> roomUseGroup in roomUseGroups)
            {
                List<Room> roomUseList = roomUseGroup.ToList();
                string roomUse = roomUseList.First().RoomType;
                excelGenerator.StartCurrentDataRow(cyraNorCF);

                string roomUseCountFormular = $"=COUNTIF('ADF'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\")";
                string maxValueCountFormular = $"=COUNTIFS('ADF'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'ADF'!{roomADFPassColLetter}:{roomADFPassColLetter},\"Yes\")";
                string minValueCountFormular = $"=COUNTIFS('ADF'!{roomUseColLetter}:{roomUseColLetter},\"{roomUse}\", 'ADF'!{roomADFPassColLetter}:{roomADFPassColLetter},\"No\")";
                string passPctFormular = $"=$C{excelGenerator.CurrentRowIndex}/$B{excelGenerator.CurrentRowIndex}";

                excelGenerator.AddDataToColumn(6, roomUse, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7001, roomUseCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7002, maxValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7003, minValueCountFormular, null, CellBorder.ALL, 1);
                excelGenerator.AddDataToColumn(7004, passPctFormular, null, CellBorder.ALL, 10);

                excelGenerator.AppendCurrentDataRow();
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter);
        }
        #endregion
        #endregion

        #region -- ROL
        /// <summary>
        /// Writes one summary row per building, then a Total (All) row and a Total (Fails) row. The
        /// rooms must be grouped by building in the order the ROL sheet lists them, because the ROL
        /// rows are found by counting rooms. rooms[0] is read first, so the list must not be empty.
        /// </summary>
        protected override void CreateROLEFZSummary(List<Room> rooms, string rolSheetName, int rolStartRow, string efzSqMColLetter, string efzSqFtColLetter)
        {
            const int firstCol = 0;
            const int colCount = 11;
            int summaryFirstRow = excelGenerator.GetStartingRowNumber("A");
            int summaryCurRow = summaryFirstRow;
            string lastBuildingName = rooms[0].BuildingName;
            int roomCountInBuilding = 0;
            int curRolRow = rolStartRow;
            int newRow;
            RowM row;
            List<RowM> resultRows = new();

            // Runs one step past the end, with a null room, so that the last building's row is
            // flushed by the same code that handles a change of building.
            for (int roomIdx = 0; roomIdx <= rooms.Count; roomIdx++)
            {
                Room room = roomIdx < rooms.Count ? rooms[roomIdx] : null;
                if (roomIdx == rooms.Count || !lastBuildingName.Equals(room.BuildingName))
                {
                    // Finds the building's total row on the ROL sheet from the building's first
                    // ROL row and its room count. The next building's first ROL row is then taken
                    // as that row plus 3.
                    newRow = GetTotalEfzRowInBuilding(curRolRow, roomCountInBuilding);

                    row = new RowM(colCount);
                    row.Cells[0].Content = lastBuildingName;
                    // Copies the building's square-metre total, or shows an empty string when the
                    // ROL cell is blank.
                    row.Cells[1].Content = $"=IF('{rolSheetName}'!{efzSqMColLetter}{newRow}=\"\", \"\",'{rolSheetName}'!{efzSqMColLetter}{newRow})";
                    row.Cells[2].Content = $"=IF('{rolSheetName}'!{efzSqFtColLetter}{newRow}=\"\", \"\",'{rolSheetName}'!{efzSqFtColLetter}{newRow})";
                    // Columns D, E and F multiply the square-foot value (C) by I (5) and J (20),
                    // then by 1, 3 and 5. For example, 100 gives 10000, 30000 and 50000.
                    row.Cells[3].Content = $"=SUM(C{summaryCurRow} * I{summaryCurRow} * J{summaryCurRow})";
                    row.Cells[4].Content = $"=SUM(C{summaryCurRow} * I{summaryCurRow} * J{summaryCurRow} * 3)";
                    row.Cells[5].Content = $"=SUM(C{summaryCurRow} * I{summaryCurRow} * J{summaryCurRow} * 5)";
                    // A building meets the criterion ("Yes") only when K, its count of "NO"
                    // verdicts, is zero.
                    row.Cells[6].Content = $"=IF(K{summaryCurRow}>0, \"No\", \"Yes\" )";
                    row.Cells[8].Content = 5;
                    row.Cells[9].Content = 20;
                    // Counts "NO" in the meets-criteria column from three rows below the
                    // building's first ROL row down to the row above its total row.
                    row.Cells[10].Content = $"=COUNTIF('{rolSheetName}'!{meetsCriteriaColumnName}{curRolRow + 3}:'{rolSheetName}'!{meetsCriteriaColumnName}{newRow - 1},\"NO\")";

                    row.Cells[0].Format = rolNormalFieldCF;
                    row.Cells[1].Format = rolNormalFieldCF;
                    row.Cells[2].Format = rolNormalFieldCF;
                    row.Cells[3].Format = rolNormalFieldCF;
                    row.Cells[4].Format = rolNormalFieldCF;
                    row.Cells[5].Format = rolNormalFieldCF;
                    // Cells 6 to 10 keep their existing Format object and only get a number
                    // format; cell 7 is left empty.
                    row.Cells[6].Format.NumberFormatId = 0;
                    row.Cells[8].Format.NumberFormatId = 0;
                    row.Cells[9].Format.NumberFormatId = 0;
                    row.Cells[10].Format.NumberFormatId = 1;
                    summaryCurRow++;
                    roomCountInBuilding = 0;
                    curRolRow = newRow + 3;
                    resultRows.Add(row);

                    if (roomIdx < rooms.Count)
                    {
                        lastBuildingName = room.BuildingName;
                    }
                }

                if (room is not null)
                {
                    roomCountInBuilding++;
                }
            }

            if (resultRows.Count > 0)
            {
                // Despite its name, buildingTotalFirstRow is the Total (All) row, placed just
                // after the last building row, buildingTotalLastRow.
                int buildingTotalFirstRow = summaryCurRow;
                int buildingTotalLastRow = summaryCurRow - 1;

                #region -- Total (All) row
                row = new RowM(colCount);
                row.Cells[0].Content = "Total (All)";
                row.Cells[1].Content = $"=SUM(B{summaryFirstRow}:B{buildingTotalLastRow})";
                row.Cells[2].Content = $"=SUM(C{summaryFirstRow}:C{buildingTotalLastRow})";
                row.Cells[3].Content = $"=SUM(D{summaryFirstRow}:D{buildingTotalLastRow})";
                row.Cells[4].Content = $"=SUM(E{summaryFirstRow}:E{buildingTotalLastRow})";
                row.Cells[5].Content = $"=SUM(F{summaryFirstRow}:F{buildingTotalLastRow})";

                row.Cells[0].Format = rolTotalEfzCF;
                row.Cells[1].Format = rolTotalEfzCF;
                row.Cells[2].Format = rolTotalEfzCF;
                row.Cells[3].Format = rolTotalEfzCF;
                row.Cells[4].Format = rolTotalEfzCF;
                row.Cells[5].Format = rolTotalEfzCF;
                resultRows.Add(row);
                summaryCurRow++;
                #endregion

                int buildingTotalFailFirstRow = summaryCurRow;
                #region -- Total (Failed) row
                row = new RowM(colCount);
                row.Cells[0].Content = "Total (Fails)";
                // SUMIF with "=No" matches "No" regardless of case, so only buildings marked as
                // failing in column G are added up.
                row.Cells[1].Content = $"=SUMIF(G{summaryFirstRow}:G{buildingTotalLastRow}, \"=No\", B{summaryFirstRow}:B{buildingTotalLastRow})";
                row.Cells[2].Content = $"=SUMIF(G{summaryFirstRow}:G{buildingTotalLastRow}, \"=No\", C{summaryFirstRow}:C{buildingTotalLastRow})";
                row.Cells[3].Content = $"=SUMIF(G{summaryFirstRow}:G{buildingTotalLastRow}, \"=No\", D{summaryFirstRow}:D{buildingTotalLastRow})";
                row.Cells[4].Content = $"=SUMIF(G{summaryFirstRow}:G{buildingTotalLastRow}, \"=No\", E{summaryFirstRow}:E{buildingTotalLastRow})";
                row.Cells[5].Content = $"=SUMIF(G{summaryFirstRow}:G{buildingTotalLastRow}, \"=No\", F{summaryFirstRow}:F{buildingTotalLastRow})";

                row.Cells[0].Format = rolTotalFailEfzCF;
                row.Cells[1].Format = rolTotalFailEfzCF;
                row.Cells[2].Format = rolTotalFailEfzCF;
                row.Cells[3].Format = rolTotalFailEfzCF;
                row.Cells[4].Format = rolTotalFailEfzCF;
                row.Cells[5].Format = rolTotalFailEfzCF;
                resultRows.Add(row);
                #endregion

                // All rows are written in one call, starting at column A of the first summary row.
                // Cell indices 0 to 10 therefore map to columns A to K, which is what the formula
                // letters above assume.
                excelGenerator.CreateRows(resultRows, $"{GetLetterFor(firstCol)}{summaryFirstRow}");

                #region -- Conditional formattings
                // In a conditional format the reference D{first} is relative, so each cell in the
                // range tests itself. Any cell not equal to a single space gets the currency
                // format.
                string buildingTotalRange = $"D{summaryFirstRow}:F{buildingTotalLastRow}";
                uint differentialFormatIdx = excelGenerator.CreateDifferentialFormats("FF000000", hexForeColor: "", false, false, 2U, "£#,###");
                string formula = $"D{summaryFirstRow}<>\" \"";
                excelGenerator.SetConditionalFormatting(buildingTotalRange, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialFormatIdx, formula);

                string buildingGrandTotalRange = $"D{buildingTotalFirstRow}:F{buildingTotalFirstRow}";
                uint differentialGrandTotalFormatIdx = excelGenerator.CreateDifferentialFormats("FF000000", hexForeColor: "", true, false, 2U, "£#,###");
                string formularGrandTotal = $"D{buildingTotalFirstRow}<>\" \"";
                excelGenerator.SetConditionalFormatting(buildingGrandTotalRange, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialGrandTotalFormatIdx, formularGrandTotal);

                string buildingGrandTotal1Range = $"D{buildingTotalFailFirstRow}:F{buildingTotalFailFirstRow}";
                uint differentialGrandTotal1FormatIdx = excelGenerator.CreateDifferentialFormats("FFFF0000", hexForeColor: "", true, false, 2U, "£#,###");
                string formularGrandTotal1 = $"D{buildingTotalFailFirstRow}<>\" \"";
                excelGenerator.SetConditionalFormatting(buildingGrandTotal1Range, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialGrandTotal1FormatIdx, formularGrandTotal1);

                // Colours the Yes/No column red on "NO"; Excel's comparison ignores case, so the
                // "No" values written above match.
                excelGenerator.SetConditionalFormatting($"G{summaryFirstRow}:G{buildingTotalLastRow}",
                                                      DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression,
                                                      excelGenerator.CreateDifferentialFormats("FFFF0000", hexForeColor: "", false, false, 0U, "General"),
                                                      $"$G{summaryFirstRow}=\"NO\"");
                #endregion

                excelGenerator.SetPagePrintArea("$A$1", $"$G${buildingTotalFailFirstRow}");
            }
        }
        #endregion
        #endregion
        #region Text Utilities
        /// <summary>
        /// Prepares a fresh workbook. The report name becomes calcType, a hyphen and the model
        /// name, for example "DD-" followed by the model name. The font name is set on two static
        /// values, so every format created afterwards in the process uses it. buildingNameCF is
        /// rebuilt after the workbook is opened, and the four fonts are added to the opened
        /// workbook.
        /// </summary>
        private void OpenReport(string calcType)
        {
            ReportName = $"{calcType}-{ModelName}";
            ExcelBase.FontName = "Sofia Pro";
            CellFormatM.DefaultFontName = ExcelBase.FontName;
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            buildingNameCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            excelGenerator.InsertFont(ExcelBase.FontName, 10, false, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, false, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FFFF0000");
        }

        /// <summary>
        /// Shared format for every data row written by this class. It is built when the report
        /// object is created and names the font directly, so it does not follow later changes to
        /// ExcelBase.FontName.
        /// </summary>
        private CellFormatM cyraNorCF = new(new bool[] { false, false, false, false }, BorderStyles.Thin, "Sofia Pro", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        #endregion
    }
}
