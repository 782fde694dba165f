/*
 * Builds two Excel summary registers from calculation results, each with one row per building, and
 * saves them as report files. CreateAll hands control to the base class, which calls the delegates
 * registered in DefineDelegateMethods; each delegate opens the template through OpenReport,
 * defines the header columns, and then writes the building rows. After the rows, each delegate
 * writes total formulas, table ranges and conditional formatting. Column identifiers passed to
 * AddDataToColumn are keys into excelGenerator.HeaderRow, so a column must be defined in the
 * matching Define_ method before the Create_ method writes to it. The cell formats and fonts are
 * set up by OpenReport, so OpenReport must run before any row is written.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    /// <summary>
    /// Report generator for the daylight/sunlight/amenity summary and the ROL value-of-light
    /// summary, driven by the ExcelBase pipeline.
    /// </summary>
    class LansaBexReport : ExcelBase
    {
        #region Fields Definition

        /// <summary>
        /// Font size used for every cell format and inserted font; OpenReport sets it to 11 before
        /// any format is built.
        /// </summary>
        private int fontSize;

        /// <summary>
        /// Stays null until OpenReport runs. Create_ROL_Building_Summary uses it to fill the empty
        /// placeholder columns.
        /// </summary>
        private CellFormatM yellowFillCF;
        /// <summary>
        /// Red-text format, null until OpenReport runs; used for the "Alternative Target" labels
        /// under the summary table.
        /// </summary>
        private CellFormatM redTextCF;

        #endregion

        #region Properties Definition

        public override int TemplateVersion => 1;

        public override string TemplateName => "LANSABEX Template";

        #endregion

        #region Constructors Definition

        public LansaBexReport()
        {
        }

        #endregion

        #region Methods Definition

        /*
         * Create report.
         */ 
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {
            // Any failure during generation is caught here and not rethrown. The workbook is
            // closed and the message is raised through OnReportError, so callers learn of failures
            // from the event, not from an exception.
            try
            {
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception ex)
            {
                excelGenerator.CloseExcel();
                OnReportError(new ReportArgs(ex.Message));
            }
        }

        protected override void InitialiseReport()
        {
            // The base initialisation runs first, and only then are this report's delegates and
            // sheet indices registered.
            base.InitialiseReport();

            DefineDelegateMethods();
            DefineExcelSheetIndices();
        }

        /*
         * Define delegate methods individually for each type of calculation.
         */
        protected override void DefineDelegateMethods()
        {
            // VSC_AMENITY_150_PERCENT is a sentinel meaning "no summary type found". The first
            // enabled type, in the order DD, VSC, APSH, registers the single summary delegate,
            // so that sheet is built once even when several of these types are enabled.
            CalculationType summaryType = CalculationType.VSC_AMENITY_150_PERCENT;

            // calcTypes is indexed by the enum's integer value, so it must have an entry for every
            // CalculationType checked here.
            if (calcTypes[(int)CalculationType.DD])
                summaryType = CalculationType.DD;
            else if (calcTypes[(int)CalculationType.VSC])
                summaryType = CalculationType.VSC;
            else if (calcTypes[(int)CalculationType.APSH])
                summaryType = CalculationType.APSH;

            if (summaryType != CalculationType.VSC_AMENITY_150_PERCENT)
                reportDelegatesDict.Add(summaryType, Create_VSC_DD_APSH_Amenity);

            // ROL gets its own delegate whatever summary type was chosen. Dictionary.Add throws on
            // a duplicate key, so this method must run only once for a given reportDelegatesDict.
            if (calcTypes[(int)CalculationType.ROL])
                reportDelegatesDict.Add(CalculationType.ROL, Create_ROL);
        }

        /*
         * Define the column headers for VSC_DD_APSH_Amenity_Building_Summary sheet.
         */
        void Define_VSC_DD_APSH_Amenity_Building_Summary()
        {
            // Each ColumnInfo pairs a zero-based position with a column identifier and a header
            // text; AddDataToColumn and the formula lambdas look columns up by that identifier.
            List<ColumnInfo> headerRow = new List<ColumnInfo>();
            // w starts at -1 so that the first ++w gives position 0, and each following column
            // takes the next position with no gaps.
            int w = -1;

            headerRow.Add(new ColumnInfo(++w, 51, "Ref"));
            headerRow.Add(new ColumnInfo(++w, 1, "Address"));
            headerRow.Add(new ColumnInfo(++w, 52, "Use"));
            headerRow.Add(new ColumnInfo(++w, 6001, "No of windows"));
            headerRow.Add(new ColumnInfo(++w, 7001, "No of rooms"));
            headerRow.Add(new ColumnInfo(++w, 53, "Empty"));
            headerRow.Add(new ColumnInfo(++w, 6002, "VSC pass windows"));
            headerRow.Add(new ColumnInfo(++w, 6004, "VSC pass windows %"));
            headerRow.Add(new ColumnInfo(++w, 6052, "VSC 15% windows"));
            headerRow.Add(new ColumnInfo(++w, 6054, "VSC 15% windows %"));
            headerRow.Add(new ColumnInfo(++w, 7002, "VSC pass rooms"));
            headerRow.Add(new ColumnInfo(++w, 7004, "VSC pass rooms %"));
            headerRow.Add(new ColumnInfo(++w, 7052, "DD pass rooms"));
            headerRow.Add(new ColumnInfo(++w, 7054, "DD pass rooms %"));
            headerRow.Add(new ColumnInfo(++w, 54, "TALDETEC Daylight Classification"));
            headerRow.Add(new ColumnInfo(++w, 55, "Empty"));
            headerRow.Add(new ColumnInfo(++w, 7101, "No of rooms APSH"));
            headerRow.Add(new ColumnInfo(++w, 7102, "APSH pass rooms"));
            headerRow.Add(new ColumnInfo(++w, 7104, "APSH pass rooms %"));
            headerRow.Add(new ColumnInfo(++w, 56, "TALDETEC Sunlight Classification"));
            headerRow.Add(new ColumnInfo(++w, 7151, "No of Amenities"));
            headerRow.Add(new ColumnInfo(++w, 7152, "21.03 Amenity pass"));
            headerRow.Add(new ColumnInfo(++w, 7154, "21.03 Amenity pass %"));
            headerRow.Add(new ColumnInfo(++w, 7202, "21.06 Amenity pass"));
            headerRow.Add(new ColumnInfo(++w, 7204, "21.06 Amenity pass %"));
            headerRow.Add(new ColumnInfo(++w, 57, "TALDETEC Amenity Classification"));
            excelGenerator.CreateHeaderRow(headerRow, 7154);
        }

        /*
         * Define the column headers for ROL_Building_Summary sheet.
         */
        void Define_ROL_Building_Summary()
        {
            // The fixed cell letters used in the ROL formulas (H, M, S, T, U, V, W, Z) depend on
            // this exact order, counted from column B where the table starts. Inserting or moving
            // a header shifts those columns and breaks the formulas.
            List<ColumnInfo> headerRow = new List<ColumnInfo>();
            int w = -1;
            headerRow.Add(new ColumnInfo(++w, 51, "Ref"));

            headerRow.Add(new ColumnInfo(++w, 52, "Sub Ref"));
            headerRow.Add(new ColumnInfo(++w, 1, "Address"));

            headerRow.Add(new ColumnInfo(++w, 53, "Title No."));
            headerRow.Add(new ColumnInfo(++w, 54, "Freeholder"));
            headerRow.Add(new ColumnInfo(++w, 55, "No. Leaseholder"));
            headerRow.Add(new ColumnInfo(++w, 56, "Use"));
            headerRow.Add(new ColumnInfo(++w, 57, "Age"));
            headerRow.Add(new ColumnInfo(++w, 58, "Light Recorded on Title"));

            headerRow.Add(new ColumnInfo(++w, 59, "NM Required"));

            headerRow.Add(new ColumnInfo(++w, 7001, "No of rooms"));

            headerRow.Add(new ColumnInfo(++w, 60, "No. Material Losses"));
            headerRow.Add(new ColumnInfo(++w, 117, "No. Front Zone Losses"));
            headerRow.Add(new ColumnInfo(++w, 118, "No. First Losses"));
            headerRow.Add(new ColumnInfo(++w, 119, "No. Second Losses"));
            headerRow.Add(new ColumnInfo(++w, 120, "No. MakeWeight Losses"));

            headerRow.Add(new ColumnInfo(++w, 61, "Empty"));
            headerRow.Add(new ColumnInfo(++w, 124, "EFZ Ft2"));
            headerRow.Add(new ColumnInfo(++w, 62, "Value of Light"));
            headerRow.Add(new ColumnInfo(++w, 63, "Inverted Yield"));
            headerRow.Add(new ColumnInfo(++w, 64, "Book Value"));
            headerRow.Add(new ColumnInfo(++w, 65, "Book Value (Rounded)"));
            headerRow.Add(new ColumnInfo(++w, 66, "BV X 3"));
            headerRow.Add(new ColumnInfo(++w, 67, "BV X 5"));
            headerRow.Add(new ColumnInfo(++w, 68, "Risk Score"));
            headerRow.Add(new ColumnInfo(++w, 69, "Risk Level"));
            headerRow.Add(new ColumnInfo(++w, 70, "Revised Budget"));
            excelGenerator.CreateHeaderRow(headerRow, 70);
        }

        /*
         * Creates (VSC, DD, APSH and Amenity) Building Summary sheet
         */
        void Create_VSC_DD_APSH_Amenity(List<ComputableEntity> _rooms)
        {
            // Only Room entities are kept at first; Window entities in the same list are used only
            // when no rooms were supplied.
            List<Room> rooms = _rooms.OfType<Room>().ToList();

            if (rooms.HasNoElement())
            {
                // With no rooms, rooms are rebuilt from the windows. Each window's Room and the
                // room's Windows list are changed in place, so the windows handed in are altered.
                List<Window> windows = _rooms.OfType<Window>().ToList();

                if (windows.HasElement())
                {
                    foreach (var window in windows)
                    {
                        if (window.Room == null)
                        {
                            // A window with no room gets its own placeholder room named "-" and
                            // tagged "No Room". Two such windows on the same floor therefore give
                            // two separate rooms, not one.
                            var room = new Room { BuildingName = window.BuildingName, FloorName = window.FloorName, Name = "-", Tag = "No Room" };
                            window.Room = room;
                            room.Windows = new List<Window>() { window };
                            rooms.Add(room);
                        }
                        else
                        {
                            // Windows that share a room are grouped by UniqueId. The first window
                            // seen replaces the room's Windows list with a new list holding only
                            // itself, so only windows from the input list are counted.
                            var existingRoom = rooms.Where(r => r.UniqueId == window.Room.UniqueId).FirstOrDefault();

                            if (existingRoom != null)
                                existingRoom.Windows.Add(window);
                            else
                            {
                                window.Room.Windows = new List<Window>() { window };
                                rooms.Add(window.Room);
                            }
                        }
                    }
                }
            }

            List<Amenity> amenities = null;

            // Amenities come from entitiesByCalcType rather than from the list passed in, so this
            // sheet can show amenity results even though it is registered under DD, VSC or APSH.
            if (entitiesByCalcType.ContainsKey(CalculationType.AMENITY))
            {
                entitiesByCalcType.TryGetValue(CalculationType.AMENITY, out List<ComputableEntity> amenityEntities);

                // Cast<Amenity> throws InvalidCastException if any AMENITY entity is not an
                // Amenity. An empty list leaves amenities null, which the summary method treats as
                // "no amenities".
                if (amenityEntities.HasElement())
                    amenities = amenityEntities.Cast<Amenity>().ToList();
            }

            OpenReport(SelfTest, "DLSL - Summary Register - All Amenity");

            List<int> processedSheets = new List<int>();

            //Generate sheets
            int currSheet = 1;

            // Only sheet 1 is filled; DeleteUnusedSheets then removes every template sheet not
            // listed in processedSheets.
            excelGenerator.SetupNewSheet(currSheet, 1);
            Define_VSC_DD_APSH_Amenity_Building_Summary();
            Create_VSC_DD__APSH_Amenity_Building_Summary(rooms, amenities);
            processedSheets.Add(currSheet);

            excelGenerator.DeleteUnusedSheets(processedSheets.ToArray());
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// Collects per-building results in a first pass, then writes one row per building and the
        /// sheet-level formulas in a second pass. The building rows appear in the order in which
        /// each building name first appears in rooms, because GroupBy keeps first-appearance order.
        /// </summary>
        void Create_VSC_DD__APSH_Amenity_Building_Summary(List<Room> rooms, List<Amenity> amenities)
        {
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            int nBuilding = 0;

            int startRow = excelGenerator.StartRowIndex;

            // When this project setting is on, a room whose windows AreAllWindowsInRoomNorthFacing
            // reports as all north-facing is left out of the APSH counts only; it still counts
            // towards VSC and DD.
            bool ignoreNFRooms = ProjectDetails.Instance.IgnoreNorthFace;

            //Results
            CalculationResults resultVSC = CalculationResults.GetInstance(CalculationType.VSC, Regulations.BREEAM, "meter");
            // Every result set is fetched with BREEAM and "meter", whatever reg argument CreateAll
            // received.
            CalculationResults resultAPSH = CalculationResults.GetInstance(CalculationType.APSH, Regulations.BREEAM, "meter");
            CalculationResults resultDD = CalculationResults.GetInstance(CalculationType.DD, Regulations.BREEAM, "meter");
            CalculationResults resultAmenity = CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.BREEAM, "meter");

            List<BuildingResult> buildingResults = new List<BuildingResult>();

            Dictionary<string, List<Amenity>> groupedAmenities = new Dictionary<string, List<Amenity>>();

            if (amenities != null)
            {
                // Amenities are indexed by the BuildingName of each group's first item, so they
                // can be matched to room groups by name. If two groups share a name, the later one
                // replaces the earlier.
                foreach (var groupedByBuildingName in amenities.GroupBy(groupAmenityByBuildingName))
                {
                    List<Amenity> amenitiesGrpByBuilding = groupedByBuildingName.ToList();
                    string key = amenitiesGrpByBuilding[0].BuildingName;
                    groupedAmenities[key] = amenitiesGrpByBuilding;
                }
            }

            foreach (var groupedByBuildingName in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> roomsGrpByBuilding = groupedByBuildingName.ToList();
                string buildingName = roomsGrpByBuilding[0].BuildingName;

                // The list of calculation types declares the result lists that EntitiesResults
                // must hold. The Add calls below index EntitiesResults with these same keys.
                BuildingResult buildingResult = new BuildingResult(buildingName, new List<CalculationType>{ CalculationType.VSC, CalculationType.VSC_WINDOW, CalculationType.DD_ADF, CalculationType.APSH_ROOM, CalculationType.AMENITY});
                buildingResults.Add(buildingResult);

                foreach (Room room in roomsGrpByBuilding)
                {
                    bool ignoreRoom = ignoreNFRooms && AreAllWindowsInRoomNorthFacing(room);

                    ResultDetails resultDetailsVSC = resultVSC.GetResultDetails(room, SelfTest);
                    ResultDetails resultDetailsAPSH = resultAPSH.GetResultDetails(room, SelfTest);
                    ResultDetails resultDetailsDD = resultDD.GetResultDetails(room, SelfTest);

                    foreach (Window window in room.Windows)
                    {
                        // Each window is evaluated on its own with the VSC result set, which gives
                        // the window counts in the "No of windows" and window pass columns.
                        var resultWindows = resultVSC.GetResultDetails(window, SelfTest);
                        buildingResult.EntitiesResults[CalculationType.VSC_WINDOW].Add(resultWindows);
                    }

                    // Every room adds exactly one VSC and one DD entry, so the DD list count
                    // written as "No of rooms" equals the number of rooms in the building.
                    buildingResult.EntitiesResults[CalculationType.VSC].Add(resultDetailsVSC);
                    buildingResult.EntitiesResults[CalculationType.DD_ADF].Add(resultDetailsDD);

                    if (!ignoreRoom)
                        buildingResult.EntitiesResults[CalculationType.APSH_ROOM].Add(resultDetailsAPSH);
                }

                // Amenities in a building with no rooms have no row to join and are not reported.
                if (groupedAmenities.ContainsKey(buildingName))
                {
                    foreach (var amenity in groupedAmenities[buildingName])
                    {
                        var resultAmenities = resultAmenity.GetResultDetails(amenity, SelfTest);
                        buildingResult.EntitiesResults[CalculationType.AMENITY].Add(resultAmenities);
                    }
                }
            }

            foreach (var buildingResult in buildingResults)
            {
                List<ResultDetails> windowRowResult = buildingResult.GetAllResultDetails(CalculationType.VSC_WINDOW);
                List<ResultDetails> roomsVscRowResult = buildingResult.GetAllResultDetails(CalculationType.VSC);
                List<ResultDetails> roomsDDRowResult = buildingResult.GetAllResultDetails(CalculationType.DD_ADF);
                List<ResultDetails> roomsAPSHRowResult = buildingResult.GetAllResultDetails(CalculationType.APSH_ROOM);
                List<ResultDetails> amenitiessRowResult = buildingResult.GetAllResultDetails(CalculationType.AMENITY);

                // ge is the general cell format built in OpenReport and used as the default style
                // of the row.
                excelGenerator.StartCurrentDataRow(ge);

                // Ref runs 1, 2, 3 and so on, so the Ref in the last row equals the number of
                // buildings, which N4 relies on.
                excelGenerator.AddDataToColumn(51, ++nBuilding);
                excelGenerator.AddDataToColumn(1, buildingResult.Name);
                excelGenerator.AddDataToColumn(6001, windowRowResult.Count);
                excelGenerator.AddDataToColumn(7001, roomsDDRowResult.Count);

                // Counts the windows whose PassOrFail is 1. For example, 6 passing windows out of
                // 8 writes 6 to column 6002 and the ratio of 6 to 8 to column 6004.
                var p27 = windowRowResult.Count(rd => rd.PassOrFail == 1);

                excelGenerator.AddDataToColumn(6002, p27);
                excelGenerator.AddDataToColumn(6004, Helper.GetExcelSafeRatio100(p27, windowRowResult.Count));
                // Counts windows against the alternative target: a window counts when its Proposed
                // value is 15 or more, whether or not it passed.
                var p15 = windowRowResult.Count(rd => rd.Proposed >= 15);
                excelGenerator.AddDataToColumn(6052, p15);
                excelGenerator.AddDataToColumn(6054, Helper.GetExcelSafeRatio(p15, windowRowResult.Count), null, CellBorder.None, 9);

                var pvsc = roomsVscRowResult.Count(rd => rd.PassOrFail == 1);

                excelGenerator.AddDataToColumn(7002, pvsc);
                excelGenerator.AddDataToColumn(7004, Helper.GetExcelSafeRatio100(pvsc, roomsVscRowResult.Count));
                var pdd = roomsDDRowResult.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(7052, pdd);
                excelGenerator.AddDataToColumn(7054, Helper.GetExcelSafeRatio(pdd, roomsDDRowResult.Count), null, CellBorder.None, 9);

                var papsh = roomsAPSHRowResult.Count(rd => rd.PassOrFail == 1);

                // When no APSH rooms remain (none computed, or all ignored as north-facing), the
                // APSH cells stay empty instead of showing 0. The COUNTIF "<>" in U4 counts only
                // buildings that have APSH data, so it needs these cells empty.
                if (roomsAPSHRowResult.Count > 0)
                {
                    excelGenerator.AddDataToColumn(7101, roomsAPSHRowResult.Count);
                    excelGenerator.AddDataToColumn(7102, papsh);
                    excelGenerator.AddDataToColumn(7104, Helper.GetExcelSafeRatio(papsh, roomsAPSHRowResult.Count), null, CellBorder.None, 9);
                }

                var pAmenity = amenitiessRowResult.Count(rd => rd.PassOrFail == 1);

                // Amenity cells are likewise left empty for buildings with no amenities.
                if (amenitiessRowResult.Count > 0)
                {
                    excelGenerator.AddDataToColumn(7151, amenitiessRowResult.Count);
                    excelGenerator.AddDataToColumn(7152, pAmenity);
                    excelGenerator.AddDataToColumn(7154, Helper.GetExcelSafeRatio(pAmenity, amenitiessRowResult.Count), null, CellBorder.None, 9);
                }

                excelGenerator.AppendCurrentDataRow();
            }

            // PreviousRowIndex after the last AppendCurrentDataRow is the last building row; every
            // total formula and the table range end there.
            int lastRow = excelGenerator.PreviousRowIndex;
            // The table name and its B12 origin must match the table in the template, and B to AA
            // covers exactly the 26 header columns defined for this sheet.
            excelGenerator.SetTableRange("Table25", $"B12:AA{lastRow}");

            // Builds a column total over the data rows. For example, if column 6001 is at letter E
            // with rows 13 to 20, this gives "=SUM(E13:E20)".
            Func<int, string> sum = (columnName) => $"=SUM({headerRow[columnName].Letter}{startRow}:{headerRow[columnName].Letter}{lastRow})";
            Func<int, string, string> countif = (columnName, category) => $"=COUNTIF({headerRow[columnName].Letter}{startRow}:{headerRow[columnName].Letter}{lastRow}, \"{category}\")";

            excelGenerator.SetCellValue(sum(6001), "H4");
            excelGenerator.SetCellValue(sum(7001), "I4");
            excelGenerator.SetCellValue(sum(6002), "J4");
            // The cells written here hold totals and ratios above the table, for example the share
            // of passing windows across all buildings in K4.
            excelGenerator.SetCellValue("=J4/H4", "K4");
            excelGenerator.SetCellValue(sum(7052), "L4");
            excelGenerator.SetCellValue("=L4/I4", "M4");
            // This reads the Ref of the last row, which equals the number of buildings.
            excelGenerator.SetCellValue($"=B{excelGenerator.PreviousRowIndex}", "N4");
            excelGenerator.SetCellValue(sum(6052), "J7");
            excelGenerator.SetCellValue("=J7/H4", "K7");
            excelGenerator.SetCellValue(countif(54, "Negligible"), "P4");
            excelGenerator.SetCellValue(countif(54, "Minor Adverse"), "P5");
            excelGenerator.SetCellValue(countif(54, "Moderate Adverse"), "P6");
            excelGenerator.SetCellValue(countif(54, "Major Adverse"), "P7");
            excelGenerator.SetCellValue(sum(7101), "R4");
            excelGenerator.SetCellValue(sum(7102), "S4");
            excelGenerator.SetCellValue("=S4/R4", "T4");
            // Counts the non-blank "No of rooms APSH" cells, which is the number of buildings with
            // at least one APSH room.
            excelGenerator.SetCellValue(countif(7101, "<>"), "U4");
            excelGenerator.SetCellValue(countif(56, "Negligible"), "W4");
            excelGenerator.SetCellValue(countif(56, "Minor Adverse"), "W5");
            excelGenerator.SetCellValue(countif(56, "Moderate Adverse"), "W6");
            excelGenerator.SetCellValue(countif(56, "Major Adverse"), "W7");
            excelGenerator.SetCellValue(sum(7151), "X4");
            excelGenerator.SetCellValue(sum(7152), "Y4");
            excelGenerator.SetCellValue(countif(57, "Negligible"), "AA4");
            excelGenerator.SetCellValue(countif(57, "Minor Adverse"), "AA5");
            excelGenerator.SetCellValue(countif(57, "Moderate Adverse"), "AA6");
            excelGenerator.SetCellValue(countif(57, "Major Adverse"), "AA7");

            // Two blank rows put the "Alternative Target" row at lastRow + 3, which is the row the
            // MergeCells calls below refer to.
            excelGenerator.InsertEmptyDataRow();
            excelGenerator.InsertEmptyDataRow();
            excelGenerator.StartCurrentDataRow();

            excelGenerator.AddDataToColumn(6052, "Alternative Target", redTextCF);
            excelGenerator.AddDataToColumn(7202, "Alternative Target", redTextCF);
            excelGenerator.AppendCurrentDataRow();
            // Each label is merged across its pass-count and percentage columns so that it spans
            // the alternative-target column pair.
            excelGenerator.MergeCells(6052, lastRow + 3, 6054, lastRow + 3, false, BorderStyles.Thin);
            excelGenerator.MergeCells(7202, lastRow + 3, 7204, lastRow + 3, false, BorderStyles.Thin);

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Sets the height of every row from the first data row up to the row before
            // CurrentRowIndex, which includes the blank rows and the label row.
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex, excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex).ToList(), 18);

            // Red boxes enclose the two alternative-target column pairs (J:K and Y:Z), from the
            // first data row down to the second row after the data.
            excelGenerator.DrawBorderLine($"J{startRow}", $"K{lastRow + 2}", BorderStyles.Thin, "FFFF0000");
            excelGenerator.DrawBorderLine($"Y{startRow}", $"Z{lastRow + 2}", BorderStyles.Thin, "FFFF0000");

            // Create formatting rule
            string sqRefTemplate = $"{{0}}{startRow}:{{0}}{lastRow}";
            // The reference in the rule is relative, so Excel moves it row by row across the
            // range. With rows 13 to 20 in column P, the range is "P13:P20" with formula P13<>"",
            // and each non-empty cell gets the fill.
            string formulaTemplate = $"{{0}}{startRow}<>\"\"";

            uint dxFmtId = excelGenerator.CreateDifferentialFormats("", "FFFEDDCD", false);
            Action<int, uint> setFormat = (int ColumnName, uint formatId) =>
            {
                string sqRef = String.Format(sqRefTemplate, headerRow[ColumnName].Letter);
                string formula = String.Format(formulaTemplate, headerRow[ColumnName].Letter);
                excelGenerator.SetConditionalFormatting(sqRef, ConditionalFormatValues.Expression,
                    formatId, formula);
            };
            // The rule is applied to the three classification columns, so they are shaded only
            // once a value is entered.
            setFormat(54, dxFmtId);
            setFormat(56, dxFmtId);
            setFormat(57, dxFmtId);
        }

        /*
         * Creates ROL Building Summary sheet
         */
        void Create_ROL(List<ComputableEntity> _rooms)
        {
            // Only Room entities are used. Unlike the summary sheet, windows are not turned into
            // rooms here.
            List<Room> rooms = _rooms.OfType<Room>().ToList();

            OpenReport(false, "ROL - Summary Register");

            List<int> processedSheets = new List<int>();

            int currSheet = (int)ExcelSheetsIndex.Building_Summary_Value_Of_Light;

            excelGenerator.SetupNewSheet(currSheet, 1);
            processedSheets.Add(currSheet);

            Define_ROL_Building_Summary();
            Create_ROL_Building_Summary(rooms);
            excelGenerator.DeleteUnusedSheets(processedSheets.ToArray());
            excelGenerator.SaveReport(ReportPath);
        }
        /// <summary>
        /// Writes one value-of-light row per building. It counts room losses in C# and puts the
        /// money calculations in Excel formulas that refer to the template's rate cells.
        /// </summary>
        void Create_ROL_Building_Summary(List<Room> rooms)
        {
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            int nBuilding = 0;

            int startRow = excelGenerator.StartRowIndex;
            // ROL results are taken in feet, unlike the metre-based summary sheet.
            CalculationResults result = CalculationResults.GetInstance(CalculationType.ROL, Regulations.BREEAM, "feet");

            foreach (var groupedByBuildingName in rooms.GroupBy(groupRoomsByBuildingName))
            {
                List<Room> roomsGrpByBuilding = groupedByBuildingName.ToList();
                string buildingName = roomsGrpByBuilding[0].BuildingName;

                excelGenerator.StartCurrentDataRow(ge);
                excelGenerator.AddDataToColumn(51, ++nBuilding);
                excelGenerator.AddDataToColumn(1, buildingName);
                // The room count includes rooms whose result is not an ROLResultDetails, even
                // though those rooms add nothing to the loss counts.
                excelGenerator.AddDataToColumn(7001, roomsGrpByBuilding.Count);
                // These columns are written empty with the yellow fill, so the cells exist with
                // that format even though they hold no values.
                excelGenerator.AddDataToColumn(53, "", yellowFillCF);
                excelGenerator.AddDataToColumn(54, "", yellowFillCF);
                excelGenerator.AddDataToColumn(55, "", yellowFillCF);
                excelGenerator.AddDataToColumn(56, "", yellowFillCF);
                excelGenerator.AddDataToColumn(57, "", yellowFillCF);
                excelGenerator.AddDataToColumn(58, "", yellowFillCF);
                excelGenerator.AddDataToColumn(59, "", yellowFillCF);

                int noMaterialloss = 0;
                int noFrontZonelosses = 0;
                int noFirstlosses = 0;
                int noSecondlosses = 0;
                int noMakeWeightlosses = 0;

                double totalLosses = 0;

                foreach (Room room in roomsGrpByBuilding)
                {
                    // The "as" cast gives null for any other result type, and such a room is
                    // skipped in the loss counts and totals.
                    ROLResultDetails resultDetails = result.GetResultDetails(room, SelfTest) as ROLResultDetails;

                    if (resultDetails != null)
                    {
                        // Each zone loss is weighted to give a first-zone equivalent. For example,
                        // front 10, first 8, second 6 and make-weight 4 give 15 + 8 + 3 + 1 = 27.
                        double frontZoneEquivalentLoss = resultDetails.frontLoss * 1.5;
                        double firstZoneEquivalentLoss = resultDetails.firstLoss;
                        double secondZoneEquivalentLoss = resultDetails.secondLoss * 0.5;
                        double makeWeightZoneEquivalentLoss = resultDetails.makeWeightLoss * 0.25;

                        double totalRowLoss = frontZoneEquivalentLoss + firstZoneEquivalentLoss + secondZoneEquivalentLoss + makeWeightZoneEquivalentLoss;

                        // A negative total is clamped to 0 so that it cannot reduce the building's
                        // EFZ total.
                        if (totalRowLoss < 0)
                            totalRowLoss = 0;

                        totalLosses += totalRowLoss;

                        double passValue = 0.5; // Percentage

                        // TryGetValue sets passValue to 0 when the key is missing, so the default
                        // must be set again afterwards. The null check is needed because
                        // Dictionary throws on a null key.
                        if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out passValue))
                            passValue = 0.5;

                        // A material loss requires both conditions. For example, a lit-area value
                        // of 0.4 against a pass value of 0.5 counts only if lossPercent is also
                        // above the criterion's PassTolerance.
                        if (resultDetails.litAreaPrPercent < passValue && resultDetails.lossPercent > result.Criterion.PassTolerance)
                            noMaterialloss += 1;

                        // Each zone counter counts rooms with a positive weighted loss in that
                        // zone, not the size of the loss.
                        if (frontZoneEquivalentLoss > 0)
                            noFrontZonelosses += 1;

                        if (firstZoneEquivalentLoss > 0)
                            noFirstlosses += 1;

                        if (secondZoneEquivalentLoss > 0)
                            noSecondlosses += 1;

                        if (makeWeightZoneEquivalentLoss > 0)
                            noMakeWeightlosses += 1;
                    }
                }

                excelGenerator.AddDataToColumn(60, noMaterialloss);
                excelGenerator.AddDataToColumn(117, noFrontZonelosses);
                excelGenerator.AddDataToColumn(118, noFirstlosses);
                excelGenerator.AddDataToColumn(119, noSecondlosses);
                excelGenerator.AddDataToColumn(120, noMakeWeightlosses);

                // r is the row being built; the formulas below refer to other cells in the same
                // row by this number.
                int r = excelGenerator.CurrentRowIndex;

                excelGenerator.AddDataToColumn(124, totalLosses, null, CellBorder.None, 2);
                // Every row refers to the same absolute template cell for the value of light.
                excelGenerator.AddDataToColumn(62, "=$P$5", null, CellBorder.None, 2);
                // Picks the yield from L5 to L8 by searching the Use text in column H. Exactly
                // "C3" or "C4" gives L5; text containing both "C3" and a comma gives L7; any of
                // the listed codes gives L6; anything else gives L8.
                excelGenerator.AddDataToColumn(63, $"=IF(OR(H{r}=\"C3\", H{r}=\"C4\"), $L$5, IF(AND(ISNUMBER(SEARCH(\"C3\", H{r})), ISNUMBER(SEARCH(\",\", H{r}))), $L$7, IF(OR(ISNUMBER(SEARCH(\"B2\", H{r})), ISNUMBER(SEARCH(\"B8\", H{r})), ISNUMBER(SEARCH(\"C1\", H{r})), ISNUMBER(SEARCH(\"C2\", H{r})), ISNUMBER(SEARCH(\"C2A\", H{r})), ISNUMBER(SEARCH(\"C5\", H{r})), ISNUMBER(SEARCH(\"E\", H{r})), ISNUMBER(SEARCH(\"F1\", H{r})), ISNUMBER(SEARCH(\"SG\", H{r}))), $L$6, $L$8)))", null, CellBorder.None, 2);
                // Book value is EFZ times value of light times inverted yield (S, T and U in this
                // row).
                excelGenerator.AddDataToColumn(64, $"=S{r} * T{r} * U{r}", null, CellBorder.None, 1);
                // Rounds up to the next 500, so 1234 becomes 1500. The cell is blank when M, the
                // number of material losses, is 0; X, Y and AB use the same test.
                excelGenerator.AddDataToColumn(65, $"=IF(M{r} = 0, \"\", ROUNDUP(V{r} / 500, 0 ) * 500)", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(66, $"=IF(M{r} = 0, \"\", W{r} * 3)", null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(67, $"=IF(M{r} = 0, \"\", W{r} * 5)", null, CellBorder.None, 1);
                // Multiplies the rounded book value by a template rate chosen by risk score: below
                // 4 uses O5, below 7 uses O6, below 13 uses O7, and anything else uses O8. For
                // example, a score of 5 uses $O$6.
                excelGenerator.AddDataToColumn(70, $"=IF(OR(M{r} = 0, Z{r} = \"\"), \"\", IF(Z{r} < 4, W{r} * $O$5, IF(Z{r} < 7, W{r} * $O$6, IF(Z{r} < 13, W{r} * $O$7, W{r} * $O$8))))", null, CellBorder.None, 1);

                excelGenerator.AppendCurrentDataRow();
            }

            int lastRow = excelGenerator.PreviousRowIndex;
            // The table range runs from B to AB, which covers the 27 ROL header columns and must
            // match the template table "Table252".
            excelGenerator.SetTableRange("Table252", $"B12:AB{lastRow}");

            Func<int, string> sum = (columnName) => $"=SUM({headerRow[columnName].Letter}{startRow}:{headerRow[columnName].Letter}{lastRow})";
            Func<int, string, string> countif = (columnName, category) => $"=COUNTIF({headerRow[columnName].Letter}{startRow}:{headerRow[columnName].Letter}{lastRow}, \"{category}\")";

            excelGenerator.SetCellValue(sum(65), "U5");
            excelGenerator.SetCellValue(sum(66), "V5");
            excelGenerator.SetCellValue(sum(67), "W5");
            excelGenerator.SetCellValue(sum(70), "X5");
            // This reads the Ref of the last row, which equals the number of buildings.
            excelGenerator.SetCellValue($"=B{excelGenerator.PreviousRowIndex}", "Y5");

            // Counts the buildings at each risk level in the Risk Level column.
            excelGenerator.SetCellValue(countif(69, "Low"), "AA5");
            excelGenerator.SetCellValue(countif(69, "Moderate"), "AA6");
            excelGenerator.SetCellValue(countif(69, "High"), "AA7");
            excelGenerator.SetCellValue(countif(69, "Very High"), "AA8");

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex, excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex).ToList(), 18);

            //ConditionalFormatting
            string sqRefTemplateBV = $"{{0}}{startRow}:{{0}}{lastRow}";
            string formulaTemplateBV = $"{{0}}{startRow}<>\"\"";

            // Gives non-empty book-value cells a currency number format ("£0").
            uint dxFmtIdBV = excelGenerator.CreateDifferentialFormats("FF000000", "", false, false, 2, "£0");
            Action<int, uint> setFormatBV = (int ColumnName, uint formatId) =>
            {
                string sqRef = String.Format(sqRefTemplateBV, headerRow[ColumnName].Letter);
                string formula = String.Format(formulaTemplateBV, headerRow[ColumnName].Letter);
                excelGenerator.SetConditionalFormatting(sqRef, ConditionalFormatValues.Expression,
                    formatId, formula);
            };
            // The rule applies to the book value, the rounded value, the two multiples and the
            // revised budget.
            setFormatBV(64, dxFmtIdBV);
            setFormatBV(65, dxFmtIdBV);
            setFormatBV(66, dxFmtIdBV);
            setFormatBV(67, dxFmtIdBV);
            setFormatBV(70, dxFmtIdBV);

            string sqRefTemplate = $"{{0}}{startRow}:{{0}}{lastRow}";
            string formulaTemplate = $"{{0}}{startRow}<>\"\"";

            // Revised Budget is listed with both rules, so its cells receive the currency format
            // and the fill.
            uint dxFmtId = excelGenerator.CreateDifferentialFormats("", "FFFEDDCD", false);
            Action<int, uint> setFormat = (int ColumnName, uint formatId) =>
            {
                string sqRef = String.Format(sqRefTemplate, headerRow[ColumnName].Letter);
                string formula = String.Format(formulaTemplate, headerRow[ColumnName].Letter);
                excelGenerator.SetConditionalFormatting(sqRef, ConditionalFormatValues.Expression,
                    formatId, formula);
            };
            setFormat(68, dxFmtId);
            setFormat(69, dxFmtId);
            setFormat(70, dxFmtId);
        }

        /*
         * Open Excel Report and set common styles
         */
        void OpenReport(bool selfTest, string calcType)
        {
            // Builds the output name. For example, ProjectNo "P1" with a blank ProjectName and
            // ModelName "M" gives "P1-M-ROL - Summary Register"; with a blank ProjectNo the "P1-"
            // part is dropped.
            ReportName = String.IsNullOrWhiteSpace(ProjectNo) ? "" : $"{ProjectNo}-";
            ReportName += $"{(String.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName)}-";
            ReportName += calcType;

            //Init styles
            fontSize = 11;
            // FontName and DefaultFontName are static, so setting them here changes the font for
            // every other report in the same process.
            ExcelBase.FontName = "Open Sans";
            CellFormatM.DefaultFontName = ExcelBase.FontName;
            // ge is inherited and is assigned here, so the Create_ methods must call OpenReport
            // before StartCurrentDataRow(ge).
            ge = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            yellowFillCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FF000000", "FFFFFFCC", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            redTextCF = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, ExcelBase.FontName, fontSize, false, false, "FFFF0000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            //Generate File
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;

            //Init Default styles
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            // Adds the four combinations of the two boolean font flags in black, followed by a red
            // font that matches redTextCF's text colour.
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, "FF000000");     //ge
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, true, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, true, true, "FF000000");


            excelGenerator.InsertFont(ExcelBase.FontName, fontSize, false, false, "FFFF0000");
        }
        #endregion
    }
}
