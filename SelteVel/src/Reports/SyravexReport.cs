/*
 * Builds the client's Excel workbooks by overriding the default report's per-calculation hooks.
 * CreateAll forces non-self-test mode and hands off to the base, which works from the builder map
 * that DefineDelegateMethods fills; VSC and APSH share one builder. Every builder follows the same
 * order: OpenReport names the report, registers fonts and opens the template; then SetupNewSheet,
 * header definition, row filling, DeleteUnusedSheets and SaveReport. The VSC/APSH builder walks
 * windows by building, floor and room, writes window rows and room rows, and returns one
 * BuildingResult per building. The VSC/APSH, DD and ADF builders read results under BREEAM2014
 * whatever regulation the caller passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;

using Settings = DrasaVan.BusinessLayer.Settings.Settings;

namespace SelteVel.Reports
{
    /// <summary>
    /// Builds the client-specific workbooks from the "Syravex Template": combined VSC/APSH/WPSH,
    /// DD, ADF, sky view and amenity sheets. It always reads results under BREEAM2014 rules.
    /// </summary>
    class SyravexReport : DefaultReport
    {
        public override string TemplateName => "Syravex Template";

        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict,
            Boolean selfTest, Regulations reg, Dictionary<CalculationType, String> grpNamesDict)
        {
            try
            {
                selfTest = false; //We don't do self tests for Syravex.
                // The caller's group-name dictionary is not used; null is passed to the base in
                // its place.
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception e)
            {
                // On any failure the workbook is closed before the error is raised, and the
                // exception is not rethrown, so callers see the failure only through OnReportError
                // with the message text.
                excelGenerator.CloseExcel();
                OnReportError(new ReportArgs(e.Message));
            }
        }

         /// <summary>
         /// Maps each selected calculation type, read from calcTypes by enum value, to its sheet
         /// builder. If both VSC and APSH are selected, one entry is added under VSC. If only APSH
         /// is selected, the same combined builder is registered under APSH. DD, ADF, ROL and
         /// AMENITY each get their own builder when selected.
         /// </summary>
         protected override void DefineDelegateMethods()
        {
            //For Syravex, VSC and APSH are to be grouped together.
            if (calcTypes[(int)CalculationType.VSC] || calcTypes[(int)CalculationType.APSH])
            {
                if (!calcTypes[(int)CalculationType.VSC]) //Only if there is no VSC to calculate, we will handle APSH alone.
                {
                    reportDelegatesDict.Add(CalculationType.APSH, CreateVSCAPSH);
                }
                else
                {
                    reportDelegatesDict.Add(CalculationType.VSC, CreateVSCAPSH);
                    // With VSC present, the APSH entity list is dropped from entitiesByCalcType,
                    // so the combined sheet is fed by the VSC entities alone.
                    entitiesByCalcType.Remove(CalculationType.APSH);
                }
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
            if (calcTypes[(int)CalculationType.AMENITY])
            {
                reportDelegatesDict.Add(CalculationType.AMENITY, CreateAmenity);
            }
        }

        protected override void DefineVSCAPSHColumnHeaders(bool showRoomApsh)
        {
            // The base headers are defined first; the list below then defines this template's own
            // columns in display order.
            base.DefineVSCAPSHColumnHeaders(showRoomApsh);
            List<ColumnInfo> headerColumns = new List<ColumnInfo>();
            // Starting at -1 makes the pre-increment give the first column index 0, so the 21
            // columns get indices 0 to 20 in the order added.
            int index = -1;
            headerColumns.Add(new ColumnInfo(++index, CellPosition.FloorRef, "Floor Ref"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.RoomRef, "Room Ref"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.RoomAttribute, "Room Attribute"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.PropertyType, "Property Type"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.RoomUse, "Room Use"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.WindowRef, "Window Ref"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.WindowAttribute, "Window Attribute"));
            // ROResultH0 holds the scenario label and ROResultH1 the VSC value; the two columns
            // after "Scenario" carry no header text.
            headerColumns.Add(new ColumnInfo(++index, CellPosition.ROResultH0, "Scenario"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.ROResultH1, ""));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.ROResultH2, ""));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.ROResultH3, "Pr/Ex"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.ROResultH4, "Meets TALDETEC Criteria"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.WindowOrientation, "Window Orientation"));

            headerColumns.Add(new ColumnInfo(++index, CellPosition.APSHResultH0, "Win APSH"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.APSHResultH3, "Pr/Ex"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.APSHResultH4, "Meets TALDETEC Criteria"));

            headerColumns.Add(new ColumnInfo(++index, CellPosition.WPSHResultH0, "Win WPSH"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.WPSHResultH3, "Pr/Ex"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.WPSHResultH4, "Meets TALDETEC Criteria"));

            headerColumns.Add(new ColumnInfo(++index, CellPosition.RoomAPSHResult, "Room APSH"));
            headerColumns.Add(new ColumnInfo(++index, CellPosition.RoomWPSHResult, "Room WPSH"));
            // The end position decides where the header row stops: RoomWPSHResult when room
            // sunlight results are shown, otherwise WPSHResultH4, which leaves the two room
            // columns out.
            excelGenerator.CreateHeaderRow(headerColumns, showRoomApsh ? CellPosition.RoomWPSHResult : CellPosition.WPSHResultH4);

            // Self-test rows write no ratios and need no scenario column, so the scenario column
            // and the three Pr/Ex columns are hidden.
            if (SelfTest)
            {
                var columnIdsToHide = new HashSet<int> { CellPosition.ROResultH0, CellPosition.ROResultH3, CellPosition.APSHResultH3, CellPosition.WPSHResultH3 };
                excelGenerator.AddColumnsToHide(columnIdsToHide);
            }
        }

        /// <summary>
        /// Entry point for the VSC/APSH report. Rooms handed in (the export hands the VSC rooms with
        /// their windows loaded) report their windows. The headers must
        /// be defined before the rows, because row filling looks up columns in the header row.
        /// </summary>
        protected override void CreateVSCAPSH(List<ComputableEntity> wins)
        {
            // The list may hold windows or rooms. If room sunlight is on and no windows were
            // passed, the windows are gathered from the rooms. If room sunlight is off and no
            // windows were passed, the list stays empty and no data rows are written.
            var windows = wins.OfType<Window>().ToList();
            bool calcRoomApsh = ReportSettings.Instance.CalcRoomSunlights;
            if (calcRoomApsh && windows.HasNoElement())
                windows = GetAllWindows(wins.OfType<Room>().ToList());
            OpenReport("VSC-APSH", SelfTest);
            excelGenerator.SetupNewSheet(SheetNumber.VSC_APSH);
            DefineVSCAPSHColumnHeaders(calcRoomApsh);
            // The header row must exist before this call, because every cell write looks up its
            // column in it.
            CreateVSCAPSH(windows, calcRoomApsh);
            excelGenerator.DeleteUnusedSheets(SheetNumber.VSC_APSH);
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Prepares a results spreadsheet for VSCAPSH analysis 
        /// </summary>
        /// <param name="wins"> The results to present</param>

        protected override List<BuildingResult> CreateVSCAPSH(List<Window> wins, bool calcRoomApsh)
        {
            // Fills the rows first. Sheet creation and formatting happen only if at least one data
            // row was written, that is, if CurrentRowIndex moved past StartRowIndex; otherwise the
            // building results are returned with nothing applied.
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            List<BuildingResult> buildingResults = FillVSCAPSHData(wins, calcRoomApsh);

            int startRowIndex = excelGenerator.StartRowIndex;
            if (excelGenerator.CurrentRowIndex > startRowIndex)
            {
                excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
                string column = headerRow[CellPosition.ROResultH4].Letter;
                // Example: criteria column "L", start row 5 and MaxRowsCount 1000 give area
                // "L5:L1000" and formula $L5="NO". The fixed column with a relative row makes
                // Excel test each row's own cell.
                var areaToApply = string.Format("{0}{1}:{0}{2}", column, startRowIndex, MaxRowsCount);
                var formula = string.Format("${0}{1}=\"NO\"", column, startRowIndex);
                // A grey solid fill marks cells whose "Meets TALDETEC Criteria" value is NO.
                const string FAILED_COLOR_AS_HTML = "FFA6A6A6";

                // A new differential format is created for each of the three rules, although all
                // three use the same grey fill.
                uint differential = excelGenerator.CreateDifferentialFormats(FAILED_COLOR_AS_HTML, "");

                excelGenerator.SetConditionalFormatting(areaToApply, ConditionalFormatValues.Expression,
                    differential, formula);//one formula to be applied to each row

                // The APSH and WPSH criteria columns get the same grey rule, one range each.
                column = headerRow[CellPosition.APSHResultH4].Letter;
                var wpshColumn = headerRow[CellPosition.WPSHResultH4].Letter;
                areaToApply = string.Format("{0}{1}:{0}{2}", column, startRowIndex, MaxRowsCount);
                formula = string.Format("${0}{1}=\"NO\"", column, startRowIndex);
                differential = excelGenerator.CreateDifferentialFormats(FAILED_COLOR_AS_HTML, "");

                excelGenerator.SetConditionalFormatting(areaToApply, ConditionalFormatValues.Expression,
                    differential, formula);//one formula to be applied to each row

                areaToApply = string.Format("{0}{1}:{0}{2}", wpshColumn, startRowIndex, MaxRowsCount);
                formula = string.Format("${0}{1}=\"NO\"", wpshColumn, startRowIndex);
                differential = excelGenerator.CreateDifferentialFormats(FAILED_COLOR_AS_HTML, "");

                excelGenerator.SetConditionalFormatting(areaToApply, ConditionalFormatValues.Expression,
                    differential, formula);//one formula to be applied to each row

                // When room sunlight results are off, the two room result columns are hidden by ID
                // together with the other listed IDs.
                if (!calcRoomApsh)
                {
                    var columnIdsToHide = new HashSet<int>
                        { CellPosition.RoomAPSHResult, 5001, 5002, 5005, 5004, 5009, 5010,
                          CellPosition.RoomWPSHResult, 5101, 5102, 5105, 5104, 5109 };
                    excelGenerator.HideColumnsByName(columnIdsToHide);
                }
            }
            return buildingResults;
        }

        /// <summary>
        /// Fills the VSCAPSH Data in the worksheet.
        /// </summary>
        /// <returns>The data of VSC, APSH, & WPSH results for each building.</returns>
        private List<BuildingResult> FillVSCAPSHData(List<Window> wins, bool calcRoomApsh)
        {
            // The APSH results are held in wpshResults and the WPSH results in eswpshResults; all
            // three instances use BREEAM2014.
            CalculationResults vscResults = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BREEAM2014);
            CalculationResults wpshResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BREEAM2014);
            CalculationResults eswpshResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.BREEAM2014);

            // Fixed at true, so the borders and merges below depend only on mergeFloorNameRows.
            const bool addSpecOuter = true;
            bool ignoreNorthFacingWindows = ProjectDetails.Instance.IgnoreNorthFace;
            string imageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            var headerRow = excelGenerator.HeaderRow;

            // Check if the Room is constructed then we set for the floor and building name of the Room to the window.
            foreach (var window in wins)
            {
                // Before grouping, a window that belongs to a room takes that room's floor and
                // building names, so it is grouped under its room. Windows without a room keep
                // their own names. This changes the passed Window objects in place.
                if (window.Room != null)
                {
                    if (window.FloorName != window.Room.FloorName)
                    {
                        window.FloorName = window.Room.FloorName;
                    }
                    if (window.BuildingName != window.Room.BuildingName)
                    {
                        window.BuildingName = window.Room.BuildingName;
                    }
                }
            }

            // Each building group opens with building-name rows and gets its own BuildingResult
            // with five result lists. The VSC, APSH and WPSH window values and the two room annual
            // values are collected there for later use.
            var buildingsWins = wins.GroupBy(groupWindowsByBuildingName);
            var buildingResults = new List<BuildingResult>();
            foreach (var buildingGrp in buildingsWins)
            {
                var buildingWins = buildingGrp.ToList();
                AddBuildingNameRows(buildingWins[0].BuildingName);

                // Reset for each building. It stops a window that appears more than once, matched
                // by id ignoring case, from adding its results twice, although each appearance
                // still gets its own sheet rows.
                HashSet<string> AddedWindows = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                var buildingResult = new BuildingResult(buildingWins[0].BuildingName, new List<CalculationType> {
                            CalculationType.VSCValue, CalculationType.APSHValue, CalculationType.ESWPSH,
                            CalculationType.APSHRoomAnnual, CalculationType.WPSHRoomAnnual });
                buildingResults.Add(buildingResult);

                // The first row is recorded before any floor is written. LastRowIndex is
                // overwritten after each floor, so it ends on the last row of the last floor.
                buildingResult.FirstRowIndex = excelGenerator.CurrentRowIndex;

                foreach (var floorsGrp in buildingWins.GroupBy(groupWindowsByFloorName))
                {
                    var floorWins = floorsGrp.ToList();
                    int curFloorRowStart = excelGenerator.CurrentRowIndex;

                    foreach (var roomGrp in floorWins.GroupBy(groupWindowsByRoomName))
                    {
                        var roomWins = roomGrp.ToList();
                        var room = roomWins[0].Room;
                        // A room counts as north-only only when the ignore-north project setting
                        // is on and every window in the room faces north.
                        bool hasOnlyNorthWindows = ignoreNorthFacingWindows && AreAllWindowsInRoomNorthFacing(room);
                        int curRoomRowStart = excelGenerator.CurrentRowIndex;

                        for (int j = 0; j < roomWins.Count; j++)
                        {
                            Window win = roomWins[j];

                            string[] imageFiles = winBll.GetImageFilePath(win, CalculationType.VSC, BriroliaImageFolder, imageFormat);
                            bool isWinNorthfacing = ignoreNorthFacingWindows && win.IsNorthFacing;
                            // Window APSH/WPSH values are blanked only when the window is
                            // north-facing and hideResults is true. Example: with ignore-north on
                            // and room sunlight on, a north window in a room that also has a south
                            // window still shows its values, but its ratio and criteria cells read
                            // "*North".
                            bool hideResults = hasOnlyNorthWindows || !calcRoomApsh;
                            // Neighbour testing reads the full results; otherwise only the
                            // self-test results are read.
                            var vscDetails = NeighbourTest ? vscResults.GetResults(win) : vscResults.GetSelftestResults(win);
                            var wpshDetails = NeighbourTest ? wpshResults.GetResults(win) as PSHResultDetails : wpshResults.GetSelftestResults(win) as PSHResultDetails;
                            var eswpshDetails = NeighbourTest ? eswpshResults.GetResults(win) as PSHResultDetails : eswpshResults.GetSelftestResults(win) as PSHResultDetails;

                            // The window id is HandleId, or the SerializableId as text when
                            // HandleId is blank or whitespace.
                            string winId = string.IsNullOrWhiteSpace(win.Id.HandleId) ? win.Id.SerializableId.ToString() : win.Id.HandleId;
                            if (!AddedWindows.Contains(winId))
                            {
                                buildingResult.EntitiesResults[CalculationType.VSCValue].Add(vscDetails);
                                // North-facing windows, when the ignore-north setting is on, add
                                // only their VSC result to the building lists, not APSH or WPSH.
                                if (!isWinNorthfacing)
                                {
                                    buildingResult.EntitiesResults[CalculationType.APSHValue].Add(wpshDetails);
                                    buildingResult.EntitiesResults[CalculationType.ESWPSH].Add(eswpshDetails);
                                }
                                AddedWindows.Add(winId);
                            }

                            excelGenerator.StartCurrentDataRow(null);
                            excelGenerator.AddDataToColumn(CellPosition.FloorRef, win.FloorName);
                            excelGenerator.AddDataToColumn(CellPosition.RoomRef, win.RoomName);
                            if (win.Room != null)
                            {
                                excelGenerator.AddDataToColumn(CellPosition.RoomAttribute, win.Room.Description);
                                excelGenerator.AddDataToColumn(CellPosition.PropertyType, win.Room.PropertyType);
                                excelGenerator.AddDataToColumn(CellPosition.RoomUse, win.Room.RoomType);
                            }
                            // With image files the cell becomes an Excel formula. For example, a
                            // first file "img/W1.png" and window "W1" give
                            // =HYPERLINK("img/W1.png", "W1"), a link showing the window name.
                            excelGenerator.AddDataToColumn(CellPosition.WindowRef, imageFiles == null ? win.Name
                                : $"=HYPERLINK(\"{imageFiles[0]}\", \"{win.Name}\")");//image hyperlink
                            
                            // Self test writes only the proposed VSC value. Otherwise the existing
                            // value goes here, and the proposed value goes on the following
                            // neighbour row.
                            if (SelfTest)
                            {
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH0, "Proposed");//Scenario
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH1, CreateCellValue(vscDetails.Proposed, 0, "N/R"), textColor: red_HTML);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH0, "Existing", textColor: ExcelBase.green2_HTML);//Scenario
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH1, CreateCellValue(vscDetails.Existing, 0, "N/R"),
                                       textColor: ExcelBase.green2_HTML);
                                // A negative ratio is written as "N/A", an infinite one as its
                                // text form, and any other value as a number. For example, -1
                                // gives "N/A" and 0.85 gives the number 0.85.
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH3, vscDetails.Ratio < 0
                                            ? "N/A" : (double.IsInfinity(vscDetails.Ratio)
                                                ? vscDetails.Ratio.ToString() : (Object)vscDetails.Ratio));//Ratio
                            }
                            // This text is what the grey conditional rule tests, so a "NO" here
                            // shades the cell.
                            excelGenerator.AddDataToColumn(CellPosition.ROResultH4, vscDetails.YesOrNoText);//Meets TALDETEC Criteria

                            excelGenerator.AddDataToColumn(CellPosition.WindowOrientation, win.GetOrientationInfo(true, true, true), null, CellBorder.None, 0);

                            if (SelfTest)//When self testing we only save the proposed data (in addition to the existing/desired info) in each column.
                            {
                                //'WinAPSH' and 'WPSH'
                                excelGenerator.AddDataToColumn(CellPosition.APSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(wpshDetails.Proposed), textColor: orange_HTML);
                                excelGenerator.AddDataToColumn(CellPosition.WPSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(eswpshDetails.Proposed), textColor: "FF8DB4E2");
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(CellPosition.APSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(wpshDetails.Existing),
                                    textColor: red_HTML);
                                // A north-facing window gets "*North" in place of a ratio; other
                                // windows follow the same N/A, infinity and number rule as the VSC
                                // ratio.
                                excelGenerator.AddDataToColumn(CellPosition.APSHResultH3, !isWinNorthfacing ? (wpshDetails.Ratio < 0
                                            ? "N/A" : (double.IsInfinity(wpshDetails.Ratio)
                                                ? wpshDetails.Ratio.ToString() : (Object)wpshDetails.Ratio)) : "*North");//Ratio
                                excelGenerator.AddDataToColumn(CellPosition.WPSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(eswpshDetails.Existing),
                                    textColor: "FF0000FF");
                                excelGenerator.AddDataToColumn(CellPosition.WPSHResultH3, !isWinNorthfacing ? (eswpshDetails.Ratio < 0
                                            ? "N/A" : (double.IsInfinity(eswpshDetails.Ratio)
                                                ? eswpshDetails.Ratio.ToString() : (Object)eswpshDetails.Ratio)) : "*North");//Ratio
                            }
                            // "*North" in the criteria cells keeps north windows out of the grey
                            // rule, which matches only "NO".
                            excelGenerator.AddDataToColumn(CellPosition.APSHResultH4, isWinNorthfacing ? "*North" : wpshDetails.YesOrNoText);//Meets TALDETEC Criteria
                            excelGenerator.AddDataToColumn(CellPosition.WPSHResultH4, isWinNorthfacing ? "*North" : eswpshDetails.YesOrNoText);//Meets TALDETEC Criteria

                            // Treat row as complete
                            excelGenerator.AppendCurrentDataRow();

                            // if neighbour-testing add a new row for the proposed results
                            if (NeighbourTest)
                            {
                                // The proposed row fills only the scenario, VSC and window
                                // APSH/WPSH cells. Its room and floor cells stay empty and are
                                // covered by the merges below.
                                excelGenerator.StartCurrentDataRow(null);
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH0, "Proposed", textColor: red_HTML);//Scenario
                                // We also fill in the desired values.
                                excelGenerator.AddDataToColumn(CellPosition.ROResultH1, CreateCellValue(vscDetails.Proposed, 0, "N/R"), textColor: red_HTML);
                                //'WinAPSH' and 'WPSH'
                                excelGenerator.AddDataToColumn(CellPosition.APSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(wpshDetails.Proposed), textColor: orange_HTML);
                                excelGenerator.AddDataToColumn(CellPosition.WPSHResultH0, isWinNorthfacing & hideResults ? "" : CreateCellValue(eswpshDetails.Proposed), textColor: "FF8DB4E2");
                                excelGenerator.AppendCurrentDataRow();//add data to list and prepare for next row
                            }
                        }
                        // After all of a room's window rows, one row (two under neighbour testing)
                        // carries the room's annual APSH and WPSH values. These rows are skipped
                        // when the window group has no room.
                        if (room != null)
                        {
                            var wpshRmDetails = NeighbourTest ? wpshResults.GetResults(room) as PSHResultDetails : wpshResults.GetSelftestResults(room) as PSHResultDetails;
                            var eswpshRmDetails = NeighbourTest ? eswpshResults.GetResults(room) as PSHResultDetails : eswpshResults.GetSelftestResults(room) as PSHResultDetails;

                            // Rooms whose windows all face north add no room results to the
                            // building lists, and their room cells are written empty.
                            if (!hasOnlyNorthWindows)
                            {
                                buildingResult.EntitiesResults[CalculationType.APSHRoomAnnual].Add(wpshRmDetails);
                                buildingResult.EntitiesResults[CalculationType.WPSHRoomAnnual].Add(eswpshRmDetails);
                            }

                            excelGenerator.StartCurrentDataRow(null);
                            if (SelfTest)
                            {
                                excelGenerator.AddDataToColumn(CellPosition.RoomAPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(wpshRmDetails.Proposed), textColor: orange_HTML);
                                excelGenerator.AddDataToColumn(CellPosition.RoomWPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(eswpshRmDetails.Proposed), textColor: "FF8DB4E2");
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(CellPosition.RoomAPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(wpshRmDetails.Existing),
                                         textColor: red_HTML);
                                excelGenerator.AddDataToColumn(CellPosition.RoomWPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(eswpshRmDetails.Existing),
                                         textColor: "FF0000FF");
                            }
                            excelGenerator.AppendCurrentDataRow();//add data to list and prepare for next row
                             // if neighbour-testing add a new row for the proposed results
                            if (NeighbourTest)//Add a new line for the desired values
                            {
                                excelGenerator.StartCurrentDataRow(null);
                                excelGenerator.AddDataToColumn(CellPosition.RoomAPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(wpshRmDetails.Proposed),
                                        textColor: orange_HTML);
                                excelGenerator.AddDataToColumn(CellPosition.RoomWPSHResult, hasOnlyNorthWindows ? "" : CreateCellValue(eswpshRmDetails.Proposed),
                                        textColor: "FF8DB4E2");
                                excelGenerator.AppendCurrentDataRow();//add data to list and prepare for next row
                            }
                        }
                        // Merges run from the room's first row to PreviousRowIndex, the last row
                        // written, so they cover the proposed rows and the room summary rows too.
                        // Outline borders frame the window block and the window APSH/WPSH block
                        // for the room.
                        if (addSpecOuter && mergeFloorNameRows)
                        {
                            excelGenerator.MergeCells(CellPosition.RoomRef, curRoomRowStart, CellPosition.RoomRef, excelGenerator.PreviousRowIndex, true);
                            excelGenerator.MergeCells(CellPosition.RoomAttribute, curRoomRowStart, CellPosition.RoomAttribute, excelGenerator.PreviousRowIndex, true);
                            excelGenerator.MergeCells(CellPosition.PropertyType, curRoomRowStart, CellPosition.PropertyType, excelGenerator.PreviousRowIndex, true);
                            excelGenerator.MergeCells(CellPosition.RoomUse, curRoomRowStart, CellPosition.RoomUse, excelGenerator.PreviousRowIndex, true);
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.WindowRef].Index, curRoomRowStart, headerRow[CellPosition.WindowOrientation].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.APSHResultH0].Index, curRoomRowStart, headerRow[CellPosition.WPSHResultH4].Index, excelGenerator.PreviousRowIndex);
                        }
                    }
                    // With merging, only the floor reference is merged across the floor's rows.
                    // Without it, each floor gets outline borders around the window block, the
                    // window sunlight block and the room result columns up to the last column.
                    if (addSpecOuter && mergeFloorNameRows)
                    {
                        excelGenerator.MergeCells(CellPosition.FloorRef, curFloorRowStart, CellPosition.FloorRef, excelGenerator.PreviousRowIndex, true);
                    }
                    else
                        if (addSpecOuter)
                        {
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.FloorRef].Index, curFloorRowStart, headerRow[CellPosition.WindowOrientation].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.APSHResultH0].Index, curFloorRowStart, headerRow[CellPosition.WPSHResultH4].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.RoomAPSHResult].Index, curFloorRowStart, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                        }
                        else
                        {
                            excelGenerator.AddOutlineBorder(headerRow[CellPosition.FloorRef].Index, curFloorRowStart, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                        }
                    buildingResult.LastRowIndex = excelGenerator.PreviousRowIndex;
                }
            }
            return buildingResults;
        }

        /// <summary>
        /// Prepares a results spreadsheet for DD analysis 
        /// </summary>
        /// <param name="rooms"> The results to present</param>
        protected override void CreateDD(List<ComputableEntity> rooms)
        {
            // Non-room entities are dropped. The headers are defined before the results instance
            // is fetched and the rows are filled.
            var droomDD = rooms.OfType<Room>().ToList();
            OpenReport("DD", SelfTest);
            excelGenerator.SetupNewSheet(SheetNumber.DD);
            DefineDDColumnHeaders();
            CalculationResults calcRes = CalculationResults.GetInstance(CalculationType.DD, Regulations.BREEAM2014);
            CreateDD(droomDD, calcRes);
            excelGenerator.DeleteUnusedSheets(SheetNumber.DD);//we add sheets when needed
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Creates an results spreadsheet for ADF  analysis from a set of floors
        /// </summary>
        /// <param name="rooms"> The results to add to the spreadsheet</param>
        protected override void CreateADF(List<ComputableEntity> rooms)
        {
            var droomADF = rooms.OfType<Room>().ToList();
            OpenReport("ADF", SelfTest);
            CalculationResults calcRes = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BREEAM2014);
            excelGenerator.SetupNewSheet(SheetNumber.ADF);
            DefineADFColumnHeaders();
            // Works on rooms only, with BREEAM2014 ADF results. The header row must already exist,
            // since the row filling looks up columns in it.
            CreateADF(droomADF, 401, calcRes);
            // Enumerable.Range(20, 23) yields 23 indices, 20 through 42, and those columns are
            // hidden after filling.
            excelGenerator.HideColumnsByIndex(new HashSet<int>(Enumerable.Range(20, 23)));
            excelGenerator.DeleteUnusedSheets(SheetNumber.ADF);
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Prepares a results spreadsheet for Sky View analysis 
        /// </summary>
        /// <param name="rooms"> The results to present</param>
        protected override void CreateROL(List<ComputableEntity> rooms)
        {
            var roomROL = rooms.OfType<Room>().ToList();
            // The sky view report is always named and opened as a non-self-test report, whatever
            // SelfTest holds.
            OpenReport("ROL", false);
            excelGenerator.SetupNewSheet(SheetNumber.OBS);
            DefineROLColumnHeaders();
            // Square feet are turned off for this call, and the calculation type passed is ROL.
            CreateROL(roomROL, true, useSqFeet: false, CalculationType.ROL);

            excelGenerator.DeleteUnusedSheets(SheetNumber.OBS);
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Prepares a results spreadsheet for amenity analysis 
        /// </summary>
        /// <param name="amnts"> The results to present</param>
        protected override void CreateAmenity(List<ComputableEntity> amnts)
        {
            // Only Amenity entities are kept; any other entity in the list is ignored.
            var damenAdf = amnts.OfType<Amenity>().ToList();
            OpenReport("AMENITY", SelfTest);
            excelGenerator.SetupNewSheet(SheetNumber.ADF_CALC); //using the sheet already in the template instead.
            DefineAmenityColumnHeaders();
            CreateAmenity(damenAdf);
            excelGenerator.DeleteUnusedSheets(SheetNumber.ADF_CALC);
            excelGenerator.SaveReport(ReportPath);
        }



        //Overriden to account for the fact that SyravexTemplate needs special formatting.
        protected override void OpenReport(String calcType, bool selfTest) //This is used only on Syravex 
        {
            // The report name is built from the self-test prefix, the calculation type and the
            // model name. Example: self test on, "DD" and model "Tower" give "Self Test-DD-Tower".
            string reportName = string.Format("{0}{1}", selfTest ? "Self Test-" : "", calcType);
            ReportName = string.Format("{0}-{1}", reportName, ModelName);
            //initialize collection to hold common cell format properties for reuse in many cells
            ge = new CellFormatM();

            // The building-name format is rebuilt on every open, so each report gets fresh cell
            // formats.
            buildingNameCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, 12, true,
                 false, black_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            // The template is opened only after the name and formats are set. The default border
            // and alignment settings apply to the cells written afterwards.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;

            //Insert formats to have access to all cells & fonts used in this spreadsheet
            excelGenerator.InsertFont("Calibri", 10, false, false, black_HTML);
            // The colours passed as textColor during row filling (red, green2, orange and the blue
            // shades) are registered here as 11pt fonts before any row is written.
            excelGenerator.InsertFont("Calibri", 11, true, false, black_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, black_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, red_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, green_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, ExcelBase.green2_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, orange_HTML);
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF8DB4E2");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF140BC5");
            excelGenerator.InsertFont("Calibri", 12, true, false, black_HTML);//spcOuterTitleCF - Used for the building name.
        }
    }
}
