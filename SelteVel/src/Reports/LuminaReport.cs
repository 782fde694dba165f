/*
 * Builds Excel reports from a template workbook, one per calculation type: VSC, APSH, DD, ADF and
 * ROL. InitialiseReport adds a builder for each enabled type to reportDelegatesDict. CreateAll
 * wraps the base generation so that a failure closes the workbook and is raised through
 * OnReportError. Each builder filters the entities it is given, opens the template with
 * OpenReport, selects one template sheet, fills it, deletes the other sheets and saves to
 * ReportPath. The fill methods walk entities in list order, add building and floor header rows
 * when names change, and keep a row counter in step with sheet rows so that each formula points at
 * the right cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using SelteVel.ReportGenerator;

namespace SelteVel.Reports
{
    /// <summary>
    /// Fills template sheets row by row through the shared excelGenerator. Each builder here keeps
    /// exactly one sheet of the template, deleting the others before it saves.
    /// </summary>
    internal class LuminaReport : ExcelBase
    {
        #region ExcelBase confriguration

        /// <summary>
        /// Declared template version. The sheet numbers the builders pass to GetSheet and
        /// DeleteUnusedSheets (1 to 6) depend on this template's sheet layout.
        /// </summary>
        public override int TemplateVersion => 1;

        /// <summary>
        /// Fixed template name, not derived from the model or the calculation type.
        /// </summary>
        public override string TemplateName => "Lumina Template";

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs the base generation with the caller's entities, self-test flag and regulation, but
        /// passes null where grpNamesDict would go, so the caller's group names are not forwarded.
        /// </summary>
        public override void CreateAll(
            Dictionary<Helper.CalculationType, List<ComputableEntity>> entitiesDict,
            bool selfTest,
            Helper.Regulations reg,
            Dictionary<Helper.CalculationType, string> grpNamesDict)
        {
            // An exception from the base run is caught here and not rethrown, so the caller learns
            // of a failure only through the error event raised below.
            try
            {
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception generatorException)
            {
                // Closes the workbook a failed builder may have left open before the error is
                // reported to listeners.
                excelGenerator.CloseExcel();
                // Only the exception message goes into ReportArgs; the exception object and its
                // stack trace are not passed on.
                OnReportError(new ReportArgs(generatorException.Message));
            }
        }

        #endregion
        
        #region ExcelBase overrides

        /// <summary>
        /// Runs the base initialisation, then registers one builder per calculation type whose flag
        /// in calcTypes is true. Dictionary.Add throws if that type already has a key, so each type
        /// can be registered only once.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            // calcTypes is indexed by the integer value of the CalculationType enum, so each enum
            // value used here must be a valid index into it.
            if (calcTypes[(int)Helper.CalculationType.VSC])
            {
                reportDelegatesDict.Add(Helper.CalculationType.VSC, CreateVSC);
            }
            if (calcTypes[(int)Helper.CalculationType.APSH])
            {
                reportDelegatesDict.Add(Helper.CalculationType.APSH, CreateAPSH);
            }
            if (calcTypes[(int)Helper.CalculationType.DD])
            {
                reportDelegatesDict.Add(Helper.CalculationType.DD, CreateDD);
            }
            if (calcTypes[(int)Helper.CalculationType.ADF])
            {
                reportDelegatesDict.Add(Helper.CalculationType.ADF, CreateADF);
            }
            if (calcTypes[(int)Helper.CalculationType.ROL])
            {
                reportDelegatesDict.Add(Helper.CalculationType.ROL, CreateROL);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the VSC workbook from the windows it is given. Nothing is written or saved unless
        /// NeighbourTest is set, and SelfTest changes only the report name passed to OpenReport.
        /// </summary>
        private void CreateVSC(List<ComputableEntity> wins)
        {
            // We don't care about self tests for VSC
            // because there is no other source of VSC state available
            var windows = wins.OfType<Window>().ToList();
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report
            // their windows, as CreateAPSH does.
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
                windows = GetAllWindows(wins.OfType<Room>().ToList());

            // OpenReport must come first, since it opens the template that GetSheet selects from.
            // The sheet is filled, every sheet but index 1 is deleted, and the result is saved.
            if (NeighbourTest)
            {
                OpenReport("VSC", SelfTest);
                excelGenerator.GetSheet(1);
                CreateVSCNeighbourTest(windows);
                excelGenerator.DeleteUnusedSheets(new[] { 1 });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Works like CreateVSC, but when room sunlight is enabled and no windows were given, it
        /// builds the window list itself from the rooms, in sorted room order.
        /// </summary>
        private void CreateAPSH(List<ComputableEntity> wins)
        {
            var windows = wins.OfType<Window>().ToList();
            if (ReportSettings.Instance.CalcRoomSunlights && windows.HasNoElement())
            {
                var rooms = wins.OfType<Room>().ToList();
                // Loads each room's windows; the loop below reads room.Windows and depends on this
                // call having filled them.
                roomBll.GetWindows(rooms);
                // Sorting rooms fixes the order in which building and floor headers appear.
                // CreateAPSHNeighbourTest starts a new header block whenever consecutive windows
                // differ in building or floor.
                roomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
                foreach (var room in rooms)
                {
                    // Each room's windows are sorted in place before being appended, so the report
                    // lists them grouped by room in sorted order.
                    winBll.Sort(room.Windows);
                    windows.AddRange(room.Windows);
                }
            }

            // As for VSC, nothing is written unless NeighbourTest is set. The APSH layout is sheet
            // 2 of the template.
            if (NeighbourTest)
            {
                OpenReport("APSH", SelfTest);
                excelGenerator.GetSheet(2);
                CreateAPSHNeighbourTest(windows);
                excelGenerator.DeleteUnusedSheets(new[] { 2 });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Unlike the VSC, APSH and DD builders, this one always writes and saves. With SelfTest it
        /// fills sheet 6 under the label "VSC-ADF"; otherwise it fills sheet 3 under "ADF".
        /// </summary>
        private void CreateADF(List<ComputableEntity> rooms)
        {
            // OfType keeps only Room entries; any other entity kinds in the list are dropped
            // without notice.
            IEnumerable<Room> convRooms = rooms.OfType<Room>().ToList();
            if (SelfTest)
            {
                OpenReport("VSC-ADF", SelfTest);
                excelGenerator.GetSheet(6);
                CreateADFSelfTest(convRooms.ToList());
                excelGenerator.DeleteUnusedSheets(new[] { 6 });
            }
            else
            {
                OpenReport("ADF", SelfTest);
                excelGenerator.GetSheet(3);
                CreateADFNeighbourTest(convRooms.ToList());
                excelGenerator.DeleteUnusedSheets(new[] { 3 });
            }
            // Saving follows either branch, once the unused sheets have been removed.
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes sheet 4 only when NeighbourTest is set; otherwise the rooms are ignored and no
        /// file is saved.
        /// </summary>
        private void CreateDD(List<ComputableEntity> rooms)
        {
            var convRooms = rooms.OfType<Room>().ToList();
            if (NeighbourTest)
            {
                OpenReport("DD", SelfTest);
                excelGenerator.GetSheet(4);
                CreateDDNeighbourTest(convRooms);
                excelGenerator.DeleteUnusedSheets(new[] { 4 });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Always writes sheet 5 and passes false to OpenReport, so the ROL report name never
        /// carries the self-test prefix, whatever SelfTest is.
        /// </summary>
        private void CreateROL(List<ComputableEntity> rooms)
        {
            var convRooms = rooms.OfType<Room>().ToList();
            OpenReport("ROL", false);
            excelGenerator.GetSheet(5);
            // Calls the CreateROL(List<Room>) overload, not this method. Overload resolution picks
            // it because convRooms is a List<Room>.
            CreateROL(convRooms);
            excelGenerator.DeleteUnusedSheets(new[] { 5 });
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Fills the VSC sheet with one row per window, grouped under building and floor header
        /// rows. currentRow always equals the sheet row the next added row will occupy, starting
        /// from the first data row the template reports for column A, so formulas can refer to
        /// their own row. With initialFormatRow 8, the first window's building block takes rows 8
        /// and 9, its floor block rows 10 and 11, and the window lands on row 12.
        /// </summary>
        private void CreateVSCNeighbourTest(List<Window> wins)
        {
            // range is the column index handed to GetLetterFor to build the start cell for
            // CreateRows; it stays 0 here.
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            // Seven columns, A to G: room, window, room type, existing, proposed, difference and
            // ratio. The print area set below ends at column G to match.
            const int columns = 7;
            var rows = new List<RowM>();
            // Rows built later use new RowM(header), so header must already be a row of the right
            // width before the first window is reached.
            var header = new RowM(columns);

            // Both trackers start empty, so the first window opens a building and a floor block
            // unless its building name is itself an empty string.
            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;

            // Results are looked up with the ACT regulation and meter units as fixed arguments.
            var calcResults = CalculationResults.GetInstance(Helper.CalculationType.VSC, Helper.Regulations.ACT, "meter");

            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                // A building change adds two rows: an empty separator and a bold, left-aligned row
                // holding the building name.
                if (!lastBuilding.Equals(win.BuildingName))
                { // change building, we need to add (some) headers
                    // add empty row as separator
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);

                    // add building header
                    header = new RowM(columns);
                    header[0].Content = win.BuildingName;
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] {true, true, true, true}, BorderStyles.Thin, "", 11,
                            false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    header[0].Format.Bold = true;
                    rows.Add(header);
                    // Two rows were added, so currentRow advances by two to stay aligned with the
                    // sheet.
                    currentRow += 2;
                }
                // A floor block is written on a floor change and on every building change, because
                // lastBuilding still holds the previous building here. It is updated only after
                // this check; updating it earlier would drop the floor header when two buildings
                // share a floor name.
                if (!lastBuilding.Equals(win.BuildingName) || !lastFloor.Equals(win.FloorName))
                {
                    // change Floor, add floor header
                    var border = new RowM(header);
                    border[0].Content = string.Empty;
                    for (var j = 0; j < columns; j++)
                    {
                        border[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(border);

                    var floor = new RowM(header);
                    floor[0].Content = win.FloorName;
                    for (var j = 0; j < columns; j++)
                    {
                        floor[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    floor[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floor[0].Format.Bold = true;
                    rows.Add(floor);
                    // The separator and the floor row are two sheet rows.
                    currentRow += 2;
                    lastFloor = win.FloorName;
                }
                if (!lastBuilding.Equals(win.BuildingName))
                {
                    lastBuilding = win.BuildingName;
                }

                // GetResults supplies Existing and Proposed; a negative value marks a result that
                // was not produced and is shown as N/R.
                var results = calcResults.GetResults(win);

                var row = new RowM(header);
                // A window without a room shows "No Room" in both the room name and room type
                // columns.
                row[0].Content = win.Room == null ? "No Room" : win.Room.Name;
                row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, 
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                row[1].Content = win.Name;
                row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false,                     
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[2].Content = win.Room == null ? "No Room" : win.Room.RoomType;
                row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                // The cast to object lets the conditional combine the "N/R" string and the numeric
                // result in one expression.
                row[3].Content = results.Existing < 0 ? "N/R" :  (object)results.Existing;                    
                row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[4].Content = results.Proposed < 0 ? "N/R" : (object)results.Proposed;
                row[4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                    "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                // The difference and ratio formulas are written only when both values are present;
                // otherwise both cells read N/A.
                if (results.Existing < 0 || results.Proposed < 0)
                {
                    row[5].Content = row[6].Content = "N/A";
                }
                else
                {
                    // F is existing minus proposed, and G is that loss as a share of existing,
                    // with "-" instead of a division error when existing is zero. For example, D12
                    // = 20 and E12 = 15 give F12 = 5 and G12 = 0.25.
                    row[5].Content = $"=D{currentRow}-E{currentRow}";
                    row[6].Content = $"=IF(D{currentRow}<>0, F{currentRow}/D{currentRow}, \"-\")";
                }
                row[5].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[6].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                // Number format 10 is the built-in spreadsheet format for percentages with two
                // decimals, so 0.25 displays as 25.00%.
                row[6].Format.NumberFormatId = 10;

                rows.Add(row);
                currentRow++;
            }

            // All rows are written in one call, starting at the cell built from
            // GetLetterFor(range) and initialFormatRow, which is also where currentRow began. The
            // self-referencing formulas line up only if the rows are placed one after another from
            // there.
            excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // currentRow is one past the last written row, hence currentRow - 1 as the last row of
            // the print area. With no windows this is initialFormatRow - 1.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$G${0}", currentRow - 1));
            // Rows 1 to initialFormatRow - 1, the template rows above the data, are set as print
            // titles that repeat on each printed page.
            excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
        }

        /// <summary>
        /// Fills the APSH sheet with ten columns per window: window, room type, summer, winter and
        /// total hours existing, the same three proposed, then the winter and total loss ratios.
        /// Header and row bookkeeping follow CreateVSCNeighbourTest, except that windows tagged
        /// "ignore" are left out completely and do not advance currentRow.
        /// </summary>
        private void CreateAPSHNeighbourTest(List<Window> wins)
        {
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            const int columns = 10;
            var rows = new List<RowM>();
            var header = new RowM(columns);

            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;
            
            // Runs before the loop, which skips any window whose Tag reads "ignore" after this
            // call.
            TagNorthFacingWindows(wins);
            for (var i = 0; i < wins.Count; i++)
            {
                var win = wins[i];
                // A null Tag counts as included. Only a Tag whose ToString is exactly "ignore"
                // (case-sensitive) excludes the window, and an excluded window adds no rows and
                // does not update lastBuilding or lastFloor.
                if ((win.Tag == null) ||
                    (win.Tag.ToString() != "ignore"))
                {
                    if (!lastBuilding.Equals(win.BuildingName))
                    { // change building, we need to add (some) headers
                        // add empty row as separator
                        header = new RowM(columns);
                        for (var j = 0; j < columns; j++)
                        {
                            header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "",
                                11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        }
                        rows.Add(header);

                        // add building header
                        header = new RowM(columns);
                        for (var j = 0; j < columns; j++)
                        {
                            header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "",
                                11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        }
                        header[0].Content = win.BuildingName;
                        header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        header[0].Format.Bold = true;
                        rows.Add(header);
                        currentRow += 2;
                    }
                    if (!lastBuilding.Equals(win.BuildingName) || !lastFloor.Equals(win.FloorName))
                    {
                        // change Floor, add floor header
                        var border = new RowM(header);                        
                        for (var j = 0; j < columns; j++)
                        {
                            border[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "",
                                11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        }
                        border[0].Content = string.Empty;
                        rows.Add(border);

                        var floor = new RowM(header);
                        for (var j = 0; j < columns; j++)
                        {
                            floor[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "",
                                11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        }
                        floor[0].Content = win.FloorName;
                        floor[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        floor[0].Format.Bold = true;
                        rows.Add(floor);
                        currentRow += 2;
                        lastFloor = win.FloorName;
                    }
                    if (!lastBuilding.Equals(win.BuildingName))
                    {
                        lastBuilding = win.BuildingName;
                    }

                    var row = new RowM(header);
                    row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true,
                        false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                    row[0].Content = win.Name;
                    row[1].Content = win.Room == null ? "No Room" : win.Room.RoomType;
                    row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                    //hours of summer existing
                    if (win.SunlightSummerExisting < 0)
                        row[2].Content = "N/R";
                    else
                        row[2].Content = Convert.ToInt32(win.SunlightSummerExisting);
                    // Existing hour cells use the same font colour as the existing columns of the
                    // other sheets; proposed cells use the proposed colour.
                    row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    //hours of winter existing
                    if (win.SunlightWinterExisting < 0)
                        row[3].Content = "N/R";
                    else
                        row[3].Content = Convert.ToInt32(win.SunlightWinterExisting);
                    row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                        "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);

                    // Both totals start at -1 as a "not computed" marker. Each stays negative
                    // unless both of its seasons are present, which the total-ratio test in column
                    // J relies on.
                    var existTotals = -1.0;
                    var propTotals = -1.0;                    

                    //hours of summer + winter existing
                    if (win.SunlightSummerExisting < 0 || win.SunlightWinterExisting < 0)
                        row[4].Content = "N/R";
                    else
                    {
                        // The total is the raw sum of both seasons, not the sum of the rounded
                        // cells. For example, 10.6 and 3.6 show as 11 and 4 in C and D, but E
                        // shows 14.2.
                        existTotals = win.SunlightSummerExisting + win.SunlightWinterExisting;
                        row[4].Content = existTotals;
                    }
                    row[4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    //hours of summer proposed
                    if (win.SunlightSummerProposed < 0)
                        row[5].Content = "N/R";
                    else
                        row[5].Content = Convert.ToInt32(win.SunlightSummerProposed);
                    row[5].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    //hours of winter proposed
                    if (win.SunlightWinterProposed < 0)
                        row[6].Content = "N/R";
                    else
                        row[6].Content = Convert.ToInt32(win.SunlightWinterProposed);
                    row[6].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    //hours of summer + winter proposed
                    if (win.SunlightSummerProposed < 0 || win.SunlightWinterProposed < 0)
                        row[7].Content = "N/R";
                    else
                    {
                        propTotals = win.SunlightSummerProposed + win.SunlightWinterProposed;
                        row[7].Content = propTotals;
                    }
                    row[7].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);

                    if (win.SunlightWinterExisting < 0 || win.SunlightWinterProposed < 0)
                        row[8].Content = "N/A";
                    else
                        row[8].Content = $"=IF(D{currentRow}<>0, (D{currentRow}-G{currentRow})/D{currentRow}, \"-\")";
                    row[8].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);

                    // Because the totals fall back to -1, this test catches a missing summer or
                    // winter value on either side, and column J then reads N/A.
                    if (existTotals < 0 || propTotals < 0)
                        row[9].Content = "N/A";
                    else
                        row[9].Content = $"=IF(E{currentRow}<>0, (E{currentRow}-H{currentRow})/E{currentRow}, \"-\")";
                    row[9].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);

                    rows.Add(row);
                    // Only included windows reach this point, so skipped windows leave no gap in
                    // the row numbering.
                    currentRow++;
                }
            }
            
            excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area spans columns A to J, the ten columns written.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$J${0}", currentRow - 1));
            excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
        }

        /// <summary>
        /// Fills the ADF sheet with one row per window, grouped by room, and puts room-level sums
        /// on the row of each room's last window. A building change adds three rows (blank, name,
        /// blank), and a floor change adds only the floor row, with no separator before it.
        /// </summary>
        private void CreateADFNeighbourTest(List<Room> rooms)
        {
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            // Nine columns, A to I: room, window, room type, existing per window, existing room
            // sum, proposed per window, proposed room sum, loss and loss ratio.
            const int columns = 9;
            var rows = new List<RowM>();
            var header = new RowM(columns);
            // startingCalcRow serves only as an offset into SkyComponents: the existing check
            // reads indices 4 and 6, the proposed check indices 5 and 7.
            const int startingCalcRow = 5;

            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;

            var calcResults = CalculationResults.GetInstance(Helper.CalculationType.ADF, Helper.Regulations.ACT, "meter");

            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                // Rooms without windows are skipped before any header logic, so they neither open
                // a building or floor block nor update the trackers.
                if (room.Windows.HasNoElement()) continue;
                if (!lastBuilding.Equals(room.BuildingName))
                { // change building, we need to add (some) headers
                    // add empty row as separator
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);

                    // add building header
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    header[0].Content = room.BuildingName;
                    header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    header[0].Format.Bold = true;
                    rows.Add(header);

                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);
                    // The building block added three rows, so currentRow moves by three.
                    currentRow += 3;
                }
                if (!lastBuilding.Equals(room.BuildingName) || !lastFloor.Equals(room.FloorName))
                {
                    // No separator precedes this floor row. On a building change it follows
                    // directly after the blank row just added.
                    var floor = new RowM(header);
                    for (var j = 0; j < columns; j++)
                    {
                        floor[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    floor[0].Content = room.FloorName;
                    floor[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floor[0].Format.Bold = true;
                    rows.Add(floor);
                    currentRow++;
                    lastFloor = room.FloorName;
                }
                if (!lastBuilding.Equals(room.BuildingName))
                {
                    lastBuilding = room.BuildingName;
                }
                // insertedWindows counts the current room's data rows, so that the sum formulas
                // can reach back to the room's first row.
                var insertedWindows = 0;
                // ReSharper disable once LoopCanBePartlyConvertedToQuery
                foreach (var win in room.Windows)
                {
                    // The result is cast to ADFResultDetails to reach the below-area components
                    // used when BelowArea is positive.
                    var winResult = calcResults.GetResults(win) as ADFResultDetails;
                    var row = new RowM(header);
                    // win.Room is read here, so each window in room.Windows is expected to refer
                    // back to its room.
                    row[0].Content = win.Room.Name;
                    row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true,
                        false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                    row[1].Content = win.Name;
                    row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    row[2].Content = win.Room.RoomType;
                    row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                    // Existing shows N/A when the sky-component entries at indices 4 and 6 are
                    // both negative. If either is present, the ADF value is used, and it can still
                    // read N/A if that value itself is negative.
                    if (win.SkyComponents[startingCalcRow - 1] < 0 && win.SkyComponents[startingCalcRow + 1] < 0)
                    {
                        row[3].Content = "N/A"; 
                    }
                    else
                    {
                        var adfValue = 0.0;
                        if (win.BelowArea > 0)
                        { // it's a premises with a non-residential dwelling below
                            // With a positive BelowArea, the window's value is ADFExistingBelow
                            // plus its own existing value; for example, 0.3 and 1.2 give 1.5.
                            adfValue = winResult.ADFExistingBelow + winResult.Existing;
                        }
                        else
                        {
                            adfValue = winResult.Existing;
                        }

                        row[3].Content = adfValue < 0 ? "N/A" : (object)adfValue;
                    }
                    
                    row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                    // The proposed side mirrors the existing one, using indices 5 and 7 and the
                    // proposed values.
                    if (win.SkyComponents[startingCalcRow] < 0 && win.SkyComponents[startingCalcRow + 2] < 0)
                    {
                        row[5].Content = "N/A";
                    }
                    else
                    {
                        var adfValue = 0.0;
                        if (win.BelowArea > 0)
                        { // it's a premises with a non-residential dwelling below
                            adfValue = winResult.ADFProposedBelow + winResult.Proposed;
                        }
                        else
                        {
                            adfValue = winResult.Proposed;
                        }

                        row[5].Content = adfValue < 0 ? "N/A" : (object)adfValue;
                    }
                    
                    row[5].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    rows.Add(row);
                    insertedWindows++;
                    currentRow++;
                    
                    // Room totals go on the row of the room's last window, found by its position
                    // in room.Windows; that row is the one just added, rows[rows.Count - 1].
                    if (room.Windows.IndexOf(win) == room.Windows.Count - 1)
                    {
                        // currentRow has already moved past this row, so the room's rows run from
                        // currentRow - insertedWindows to currentRow - 1. For three windows on
                        // rows 12 to 14, currentRow is 15 and E14 becomes =ROUND(SUM(D12:D14),
                        // RoundingPrecision).
                        rows[rows.Count - 1][4].Content = $"=ROUND(SUM(D{currentRow - insertedWindows}:D{currentRow - 1}), {RoundingPrecision})";
                        rows[rows.Count - 1][4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                                                 
                            "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                        rows[rows.Count - 1][6].Content = $"=ROUND(SUM(F{currentRow - insertedWindows}:F{currentRow - 1}), {RoundingPrecision})";
                        rows[rows.Count - 1][6].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                                                 
                            "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        rows[rows.Count - 1][7].Content = $"=E{currentRow - 1}-G{currentRow - 1}";
                        rows[rows.Count - 1][7].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                                                 
                            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                        rows[rows.Count - 1][8].Content = $"=IF(E{currentRow - 1}<>0, H{currentRow - 1}/E{currentRow - 1}, \"-\")";
                        rows[rows.Count - 1][8].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                                                 
                            "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);

                        // Whether a separator follows depends only on the room's position in
                        // rooms, not on whether a later room has windows.
                        if (i < rooms.Count - 1)
                        { // insert border
                            // The separator is a new RowM(columns), not built from header.
                            row = new RowM(columns);
                            for (var j = 0; j < columns; j++)
                            {
                                row[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                            }
                            rows.Add(row);
                            currentRow++;
                        }

                        insertedWindows = 0;
                    }
                }
            }

            excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area runs to column I, the last of the nine columns.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$I${0}", currentRow - 1));
            excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
        }

        /// <summary>
        /// Self-test form of the ADF sheet, with six columns: room, room type, window, the sky
        /// component at index 1, the proposed ADF per window, and the room's proposed sum on its
        /// last window row. It uses the same header and room-grouping rules as
        /// CreateADFNeighbourTest but has no existing, loss or ratio columns.
        /// </summary>
        private void CreateADFSelfTest(List<Room> rooms)
        {
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            const int columns = 6;
            var rows = new List<RowM>();
            var header = new RowM(columns);
            const int startingCalcRow = 5;

            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;

            var calcResults = CalculationResults.GetInstance(Helper.CalculationType.ADF, Helper.Regulations.ACT, "meter");

            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (room.Windows.HasNoElement()) continue;
                if (!lastBuilding.Equals(room.BuildingName))
                { // change building, we need to add (some) headers
                    // add empty row as separator
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);

                    // add building header
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    header[0].Content = room.BuildingName;
                    header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    header[0].Format.Bold = true;
                    rows.Add(header);

                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);
                    // Three rows were added for the building block: blank, name and blank.
                    currentRow += 3;
                }
                if (!lastBuilding.Equals(room.BuildingName) || !lastFloor.Equals(room.FloorName))
                {
                    var floor = new RowM(header);
                    for (var j = 0; j < columns; j++)
                    {
                        floor[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    floor[0].Content = room.FloorName;
                    floor[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floor[0].Format.Bold = true;
                    rows.Add(floor);
                    currentRow++;
                    lastFloor = room.FloorName;
                }
                if (!lastBuilding.Equals(room.BuildingName))
                {
                    lastBuilding = room.BuildingName;
                }
                var insertedWindows = 0;
                // ReSharper disable once LoopCanBePartlyConvertedToQuery
                foreach (var win in room.Windows)
                {
                    var winResult = calcResults.GetResults(win) as ADFResultDetails;
                    var row = new RowM(header);
                    row[0].Content = win.Room.Name;
                    row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true,
                        false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                    // Room type comes before the window name here, the reverse of the
                    // neighbour-test sheet.
                    row[1].Content = win.Room.RoomType;
                    row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    row[2].Content = win.Name;
                    row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                    // A negative SkyComponents[1] is shown as N/R.
                    row[3].Content = win.SkyComponents[1] < 0 ? "N/R" : (object)win.SkyComponents[1];
                    row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                    // Proposed ADF uses the same indices, 5 and 7, and the same BelowArea rule as
                    // the neighbour test.
                    if (win.SkyComponents[startingCalcRow] < 0 && win.SkyComponents[startingCalcRow + 2] < 0)
                    {
                        row[4].Content = "N/A";
                    }
                    else
                    {
                        var adfValue = 0.0;
                        if (win.BelowArea > 0)
                        { // it's a premises with a non-residential dwelling below
                            adfValue = winResult.ADFProposedBelow + winResult.Proposed;
                        }
                        else
                        {
                            adfValue = winResult.Proposed;
                        }

                        row[4].Content = adfValue < 0 ? "N/A" : (object)adfValue;
                    }

                    row[4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                        "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    rows.Add(row);
                    insertedWindows++;
                    currentRow++;

                    if (room.Windows.IndexOf(win) == room.Windows.Count - 1)
                    {
                        // Column F gets the rounded sum of E over the room's rows; for example,
                        // two windows on rows 20 and 21 give =ROUND(SUM(E20:E21),
                        // RoundingPrecision).
                        rows[rows.Count - 1][5].Content = $"=ROUND(SUM(E{currentRow - insertedWindows}:E{currentRow - 1}), {RoundingPrecision})";

                        if (i < rooms.Count - 1)
                        { // insert border
                            row = new RowM(columns);
                            for (var j = 0; j < columns; j++)
                            {
                                row[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                            }
                            rows.Add(row);
                            currentRow++;
                        }

                        insertedWindows = 0;
                    }
                }
            }

            excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area ends at column F.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$F${0}", currentRow - 1));
            excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
        }

        /// <summary>
        /// Fills the DD sheet with one row per room, not per window. Building and floor headers are
        /// laid out as in the VSC sheet, two rows for each kind of change. Results come from the DD
        /// calculation with the ACT regulation and feet units.
        /// </summary>
        private void CreateDDNeighbourTest(List<Room> rooms)
        {
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            // Seven columns: room, room type, room area, existing, proposed, difference and ratio.
            const int columns = 7;
            var rows = new List<RowM>();
            var header = new RowM(columns);

            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;

            var calcResults = CalculationResults.GetInstance(Helper.CalculationType.DD, Helper.Regulations.ACT, "feet");

            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (!lastBuilding.Equals(room.BuildingName))
                { // change building, we need to add (some) headers
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);

                    // add building header
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    header[0].Content = room.BuildingName;
                    header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    header[0].Format.Bold = true;
                    rows.Add(header);
                    currentRow += 2;
                }
                // Results are fetched before the header logic; only the data row below uses them.
                var results = calcResults.GetResults(room) as DDResultDetails;
                if (!lastBuilding.Equals(room.BuildingName) || !lastFloor.Equals(room.FloorName))
                {
                    // change Floor, add floor header
                    var border = new RowM(header);
                    for (var j = 0; j < columns; j++)
                    {
                        border[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    border[0].Content = string.Empty;
                    rows.Add(border);

                    var floor = new RowM(header);
                    // Only the first cell of the floor row gets a new format here; the other cells
                    // are not reformatted in this block.
                    floor[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true,
                        false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                    floor[0].Content = room.FloorName;
                    rows.Add(floor);
                    currentRow += 2;
                    lastFloor = room.FloorName;
                }
                if (!lastBuilding.Equals(room.BuildingName))
                {
                    lastBuilding = room.BuildingName;
                }

                var row = new RowM(header);
                row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true,
                    false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                row[0].Content = room.Name;
                row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[1].Content = room.RoomType;
                row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,                     
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                // Room area comes from the results object rather than the room, and is written
                // without an N/R check.
                row[2].Content = results.RoomArea;
                row[3].Content = results.Existing < 0 ? "N/R" : (object)results.Existing; 
                row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                row[4].Content = results.Proposed < 0 ? "N/R" : (object)results.Proposed; 
                row[4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,                     
                    "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);

                // Same rule as VSC: the difference and ratio formulas are written only when both
                // values are present.
                if (results.Existing < 0 || results.Proposed < 0)
                {
                    row[5].Content = row[6].Content = "N/A";
                }
                else
                {
                    row[5].Content = $"=D{currentRow}-E{currentRow}";
                    row[6].Content = $"=IF(D{currentRow}<>0, F{currentRow}/D{currentRow}, \"-\")";
                    
                }
                row[5].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[6].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);
                rows.Add(row);
                currentRow++;
            }

            excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area ends at column G.
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$G${0}", currentRow - 1));
            excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
        }

        /// <summary>
        /// Fills the ROL sheet with one row per room: area, lit areas and their ratios, four loss
        /// values and derived scores. A TOTALS row closes each building. sheetRow holds the first
        /// data row of the current building, so each TOTALS row sums just that building. Unlike the
        /// other fill methods, this one writes nothing to the sheet when rooms is empty.
        /// </summary>
        private void CreateROL(List<Room> rooms)
        {
            int range = 0;
            int initialFormatRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = initialFormatRow;
            // sheetRow is overwritten on the first building change, before any TOTALS row reads
            // it.
            int sheetRow = initialFormatRow;
            // Fourteen columns, A to N. TOTALS rows fill A and C to M and leave B and N empty.
            const int columns = 14;
            var rows = new List<RowM>();
            var header = new RowM(columns);

            var lastBuilding = string.Empty;
            var lastFloor = string.Empty;

            var calcResults = CalculationResults.GetInstance(Helper.CalculationType.ROL, Helper.Regulations.ACT, "feet");

            for (var i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                if (!lastBuilding.Equals(room.BuildingName))
                { // change building, we need to add (some) headers

                    #region Close existing header

                    // A TOTALS row for the previous building is added only once rows exist, so
                    // none appears before the first building.
                    if (rows.Count > 0)
                    {
                        var rowCl = new RowM(header);

                        for (var j = 0; j < columns; j++)
                        {
                            rowCl[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                        }
                        rowCl[3].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
                        rowCl[4].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
                        rowCl[5].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");
                        rowCl[6].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");

                        rowCl[0].Content = "TOTALS";
                        rowCl[0].Format.Bold = true;
                        rowCl[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        // The sums run from sheetRow to the row before the TOTALS row, so they
                        // also cover the separator and floor header rows between that building's
                        // floors. SUM ignores text cells in a range.
                        rowCl[2].Content = $"=SUM(C{sheetRow}:C{currentRow - 1})";
                        rowCl[3].Content = $"=SUM(D{sheetRow}:D{currentRow - 1})";
                        // The TOTALS ratio divides the building's summed lit area by its summed
                        // room area on the same row, rather than averaging the per-room ratios;
                        // for example, 30 over 120 gives 25.00%.
                        rowCl[4].Content = $"=D{currentRow}/C{currentRow}";
                        rowCl[4].Format.NumberFormatId = 10;
                        rowCl[5].Content = $"=SUM(F{sheetRow}:F{currentRow - 1})";
                        rowCl[6].Content = $"=F{currentRow}/C{currentRow}";
                        rowCl[6].Format.NumberFormatId = 10;
                        rowCl[7].Content = $"=SUM(H{sheetRow}:H{currentRow - 1})";
                        rowCl[8].Content = $"=SUM(I{sheetRow}:I{currentRow - 1})";
                        rowCl[9].Content = $"=SUM(J{sheetRow}:J{currentRow - 1})";
                        rowCl[10].Content = $"=SUM(K{sheetRow}:K{currentRow - 1})";
                        rowCl[11].Content = $"=SUM(L{sheetRow}:L{currentRow - 1})";
                        rowCl[12].Content = $"=SUM(M{sheetRow}:M{currentRow - 1})";
                        rows.Add(rowCl);
                        // One row was added for TOTALS.
                        currentRow++;
                    }

                    #endregion

                    #region Write building headers
                    // add empty row as separator
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    rows.Add(header);

                    // add building header
                    header = new RowM(columns);
                    for (var j = 0; j < columns; j++)
                    {
                        header[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    header[0].Content = room.BuildingName;
                    header[0].Format.Bold = true;
                    header[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    rows.Add(header);
                    #endregion

                    // The new building's first data row is four rows on: the blank and name rows
                    // here, then the separator and floor rows that a building change always adds
                    // below. For example, with currentRow at 17, sheetRow becomes 21 and the first
                    // room lands on row 21.
                    sheetRow = currentRow + 4;
                    currentRow += 2;
                }
                // The condition is written in a different order from the other methods but means
                // the same thing. It is true on any building change, because lastBuilding is
                // updated only afterwards.
                if (!lastFloor.Equals(room.FloorName) || !lastBuilding.Equals(room.BuildingName))
                {
                    // change Floor, add floor header
                    var border = new RowM(header);
                    for (var j = 0; j < columns; j++)
                    {
                        border[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    border[0].Content = string.Empty;
                    rows.Add(border);
                    var floor = new RowM(header);
                    for (var j = 0; j < columns; j++)
                    {
                        floor[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                    }
                    floor[0].Content = room.FloorName;
                    floor[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floor[0].Format.Bold = true;
                    rows.Add(floor);
                    currentRow += 2;
                    lastFloor = room.FloorName;
                }
                if (!lastBuilding.Equals(room.BuildingName))
                {
                    lastBuilding = room.BuildingName;
                }
                // The result is cast to ROLResultDetails to reach roomArea and the four loss
                // values.
                var results = calcResults.GetResults(room) as ROLResultDetails;

                var row = new RowM(header);
                row[0].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                row[0].Content = room.Name;
                row[1].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left);
                row[1].Content = room.RoomType;
                row[2].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                row[2].Content = results.roomArea;
                // Negative lit areas show N/A; the ratio cells in E and G use the same test.
                if (results.Existing >= 0)
                {
                    row[3].Content = results.Existing;
                }
                else
                {
                    row[3].Content = "N/A";
                }
                row[3].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                if (results.Proposed >= 0)
                {
                    row[5].Content = results.Proposed;
                }
                else
                {
                    row[5].Content = "N/A";
                }
                row[5].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                // Columns E and G divide the lit area by the room area (N/A for a lit area not
                // calculated). A zero area in C yields a spreadsheet error in the cell, not an
                // exception here.
                row[4].Content = results.Existing < 0 ? "N/A" : $"=D{currentRow}/C{currentRow}";
                row[4].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FF00B050", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);
                row[6].Content = results.Proposed < 0 ? "N/A" : $"=F{currentRow}/C{currentRow}";
                row[6].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Calibri", 11, false, false,
                    "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);
                // Columns H to M share one plain format; N gets its own format below.
                for (int j = 7; j < 13; j++)
                {
                    row[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                }
                row[7].Content = $"=SUM(I{currentRow}+J{currentRow}+K{currentRow}+L{currentRow})";
                row[8].Content = results.frontLoss;
                row[9].Content = results.firstLoss;
                row[10].Content = results.secondLoss;
                row[11].Content = results.makeWeightLoss;
                row[12].Content = $"=MAX(0,SUM((I{currentRow}*1.5)+J{currentRow}+(K{currentRow}*0.5)+(L{currentRow}*0.25)))";
                row[13].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 10);
                // N is (I + J) over the room area, not below zero, and blank when M is blank. For
                // example, 2 and 4 over an area of 60 give 0.1. A zero area in C gives a
                // spreadsheet error in this cell too.
                row[13].Content = $"=IF(M{currentRow}=\"\",\"\",MAX(0,((I{currentRow}+J{currentRow})/C{currentRow})))";
                rows.Add(row);
                currentRow++;
            }

            #region Close last header
            // Closes the final building the same way as in the loop. With no rooms nothing is
            // added, and the sheet writing and print setup below are skipped as well.
            if (rows.Count > 0)
            {
                var rowCl = new RowM(header);
                for (var j = 0; j < columns; j++)
                {
                    rowCl[j].Format = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center);
                }
                rowCl[3].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
                rowCl[4].Format.SetFonts("Calibri", 11, false, false, "FF00B050");
                rowCl[5].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");
                rowCl[6].Format.SetFonts("Calibri", 11, false, false, "FFFF0000");

                rowCl[0].Content = "TOTALS";
                rowCl[0].Format.HorizontalAlign = HorizontalStyles.Left;
                rowCl[0].Format.Bold = true;
                rowCl[2].Content = $"=SUM(C{sheetRow}:C{currentRow - 1})";
                rowCl[3].Content = $"=SUM(D{sheetRow}:D{currentRow - 1})";
                rowCl[4].Content = $"=D{currentRow}/C{currentRow}";
                rowCl[4].Format.NumberFormatId = 10;
                rowCl[5].Content = $"=SUM(F{sheetRow}:F{currentRow - 1})";
                rowCl[6].Content = $"=F{currentRow}/C{currentRow}";
                rowCl[6].Format.NumberFormatId = 10;
                rowCl[7].Content = $"=SUM(H{sheetRow}:H{currentRow - 1})";
                rowCl[8].Content = $"=SUM(I{sheetRow}:I{currentRow - 1})";
                rowCl[9].Content = $"=SUM(J{sheetRow}:J{currentRow - 1})";
                rowCl[10].Content = $"=SUM(K{sheetRow}:K{currentRow - 1})";
                rowCl[11].Content = $"=SUM(L{sheetRow}:L{currentRow - 1})";
                rowCl[12].Content = $"=SUM(M{sheetRow}:M{currentRow - 1})";
                rows.Add(rowCl);
                currentRow++;

                // Rows are written only inside this block, so an empty room list leaves the sheet
                // as the template had it when CreateROL saves.
                excelGenerator.CreateRows(rows, $"{GetLetterFor(range)}{initialFormatRow}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // The print area ends at column N.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$N${0}", currentRow - 1));
                excelGenerator.SetPagePrintTitles(1, initialFormatRow - 1);
            }
            #endregion
        }

        /// <summary>
        /// Sets ReportName from an optional "Self Test-" prefix, the calculation label and the
        /// model name; for the ADF self test this is "Self Test-VSC-ADF-" followed by ModelName. It
        /// then opens the template from TemplatePath at ReportPath and sets the generator's default
        /// border and alignment.
        /// </summary>
        private void OpenReport(string calcType, bool selfTest)
        {
            var subTitle = $"{(selfTest ? "Self Test-" : "")}{calcType}";
            ReportName = $"{subTitle}-{ModelName}";
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            // Registers eleven Calibri fonts at 10, 11 and 12 points. They include the bold and
            // plain black fonts and the two colours that the cell formats in this class use for
            // existing and proposed values.
            excelGenerator.InsertFont("Calibri", 10, false, false, "FF000000");
            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF000000");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FFFF0000");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF00FF00");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF0000FF");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF00B050");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FFF79646");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF8DB4E2");
            excelGenerator.InsertFont("Calibri", 11, false, false, "FF140BC5");
            excelGenerator.InsertFont("Calibri", 12, true, false, "FF000000");
        }

        #endregion
    }
}
