/*
 * Builds Excel workbooks of daylight and sunlight results from a template. CreateAll reads the
 * project number and date from the project tags and keeps the group names, then hands over to the
 * base class; any exception closes the workbook and is reported as an error. InitialiseReport
 * picks at most one TALDETEC type and, in a BS_EN17037 self-test, one residential type. It
 * registers a writer delegate for each of these and for ROL, and drops the other types' entities.
 * Each writer names the file from the group name, model name, project number, a report code and
 * the date, then fills its sheets, deletes the rest and saves.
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
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using SelteVel.Reports;

namespace SelteVel.Reports
{
    partial class Eb7Report : ExcelBase
    {
        /// <summary>
        /// Set in CreateAll from the caller's dictionary and read only by AddGroupName to build
        /// file-name prefixes.
        /// </summary>
        private Dictionary<CalculationType, string> groupNamesByCalcTypes;


        public override string TemplateName => "Eb7 Template";


        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {
            try
            {
                // GetProjectDetails and the group-name assignment come before base.CreateAll, so
                // their values are in place for anything the base run calls; null goes to the base
                // in place of the group names.
                GetProjectDetails();
                this.groupNamesByCalcTypes = grpNamesDict;
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception ex)
            {
                // On any failure the open workbook is closed and only the exception message is
                // passed on; the exception is not rethrown.
                excelGenerator.CloseExcel();
                OnReportError(new ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// Matching is on lower-cased substrings, so any tag whose key contains "project no" or
        /// "date" counts, and the last matching tag wins (for the date, the last one that parses).
        /// </summary>
        private void GetProjectDetails()
        {
            // Get Project Number and Date
            if (ProjectDetails.Instance.ProjectDetailTags.Count > 0)
            {
                foreach (TagKeyValue<string, string> tagKeyValue in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string key = tagKeyValue.Key.ToLower();
                    string value = tagKeyValue.Value;
                    if (key.Contains("project no"))
                    {
                        this.projNo = value;
                    }
                    // The configured tag format is tried first, then a general parse under the
                    // current culture. A value that neither accepts leaves projectDate as it was,
                    // and the shared out variable carries whichever parse succeeded.
                    if (key.Contains("date") && (DateTime.TryParseExact(value, ReportSettings.Instance.TagDateFormat, null, System.Globalization.DateTimeStyles.None, out var date) || DateTime.TryParse(value, out date)))
                    {
                        this.projectDate = date;
                    }
                }
            }
        }

        /// <summary>
        /// Gives the file-name prefix for a calculation type, e.g. a stored "Block A" becomes
        /// "Block A-". When HasElement fails, name keeps its empty start value; when the lookup
        /// fails, TryGetValue leaves name null, which the callers' string interpolation renders as
        /// nothing. A name of only white space comes back unchanged, without the dash.
        /// </summary>
        protected string AddGroupName(CalculationType calcType)
        {
            string name = "";
            if (this.groupNamesByCalcTypes.HasElement() &&
                this.groupNamesByCalcTypes.TryGetValue(calcType, out name) &&
                !string.IsNullOrWhiteSpace(name))
            {
                name = $"{name}-";
            }

            return name;
        }




        /// <summary>
        /// Runs after the base initialisation and decides which writers this export runs, trimming
        /// entitiesByCalcType to match; each chosen TALDETEC or residential writer adds four to
        /// ReportArgs.TotalJobs.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            // Picked afresh for each export: the export hands one instance every regulation in turn.
            taldetecCalcType = dsprCalcType = CalculationType.NOT_DEFINED;

            // The checks run in priority order, so the first enabled type wins. SDA
            // outranks DF, and DF outranks SE.
            if (SelfTest && Regulation == Regulations.BS_EN17037)
            {
                // Local Residential
                if (calcTypes[(int)CalculationType.SDA])
                {
                    dsprCalcType = CalculationType.SDA;
                }
                // International Residential
                else if (calcTypes[(int)CalculationType.DF])
                {
                    dsprCalcType = CalculationType.DF;
                }
                // Local General
                else if (calcTypes[(int)CalculationType.SE])
                {
                    dsprCalcType = CalculationType.SE;
                }
            }

            // DD outranks ADF, which outranks VSC and APSH.
            if (calcTypes[(int)CalculationType.DD])
            {
                taldetecCalcType = CalculationType.DD;
            }
            else if (calcTypes[(int)CalculationType.ADF])
            {
                taldetecCalcType = CalculationType.ADF;
            }
            else if (calcTypes[(int)CalculationType.VSC])
            {
                taldetecCalcType = CalculationType.VSC;
            }
            else if (calcTypes[(int)CalculationType.APSH])
            {
                taldetecCalcType = CalculationType.APSH;
            }

            // Example: outside a self-test, with ADF and VSC enabled, ADF is chosen and the APSH,
            // VSC and DD entries are removed, so only ADF's entities stay among these four. In a
            // self-test the VSC entry would stay as well.
            if (taldetecCalcType != CalculationType.NOT_DEFINED)
            {
                reportDelegatesDict.Add(taldetecCalcType, CreateTALDETECReports);
                ReportArgs.TotalJobs += 4;

                // In a self-test VSC is absent from this list, so its entities are kept even
                // when another TALDETEC type was chosen.
                List<CalculationType> calcTypesToRemove = SelfTest ?
                    new List<CalculationType>()
                    {
                        CalculationType.APSH,
                        CalculationType.ADF,
                        CalculationType.DD
                    } :
                    new List<CalculationType>()
                        {
                            CalculationType.APSH,
                            CalculationType.VSC,
                            CalculationType.ADF,
                            CalculationType.DD
                        };

                foreach (var calcType in calcTypesToRemove)
                {
                    if (calcType != taldetecCalcType)
                    {
                        entitiesByCalcType.Remove(calcType);
                    }
                }
            }

            // Reachable only in a BS_EN17037 self-test, since dsprCalcType stays NOT_DEFINED
            // otherwise; of SDA, DF and SE only the chosen type's entities are kept.
            if (dsprCalcType != CalculationType.NOT_DEFINED)
            {
                reportDelegatesDict.Add(dsprCalcType, CreateBSEn17037Reports);
                ReportArgs.TotalJobs += 4;

                List<CalculationType> calcTypesToRemove = new List<CalculationType>
                {
                    CalculationType.SDA,
                    CalculationType.DF,
                    CalculationType.SE
                };

                foreach (var calcType in calcTypesToRemove)
                {
                    if (calcType != dsprCalcType)
                    {
                        entitiesByCalcType.Remove(calcType);
                    }
                }
            }

            // ROL (the CPR workbook) is registered on its own and removes nothing from entitiesByCalcType.
            if (calcTypes[(int)CalculationType.ROL])
            {
                // Unlike the other two registrations this adds nothing to TotalJobs, and the CPR
                // writer reports no progress.
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            }
        }



        /// <summary>
        /// Writes one workbook for the chosen TALDETEC type. When the entity list holds no rooms,
        /// rooms are rebuilt from its windows, given their windows and sorted. NeighbourTest then
        /// selects the DSPR sheet (2) or the IAPR sheet (9), and the index passed to
        /// DeleteUnusedSheets matches the sheet that was written.
        /// </summary>
        private void CreateTALDETECReports(List<ComputableEntity> rooms)
        {
            List<Room> allRooms = rooms.OfType<Room>().ToList();
            if (allRooms.HasNoElement())
            {
                var windows = rooms.OfType<Window>().ToList();
                allRooms = GetAllRooms(windows);
                roomBll.GetWindows(allRooms);
                roomBll.Sort(allRooms, 0);
            }

            // Still empty after the window fallback: no workbook is opened or saved.
            if (allRooms.HasNoElement())
                return;

            var dirDaylightGroupName = AddGroupName(taldetecCalcType);
            // yyMMdd writes two digits each for year, month and day, so every report name ends in
            // six date digits.
            var date = projectDate.ToString("yyMMdd");

            if (NeighbourTest)
            {
                // With group "Block A", model "M1" and project number "123", the name is "Block
                // A-M1-123-DSPR" followed by the six date digits.
                this.ReportName = $"{dirDaylightGroupName}{ModelName}-{projNo}-DSPR{date}";
                excelGenerator.OpenReport(TemplatePath, ReportPath);

                excelGenerator.GetSheet(2);
                // The out value is discarded; progress is reported once per workbook, after its
                // sheet is filled.
                CreateDSPR(allRooms, out _);
                OnReportProgress(this.ReportArgs);
                excelGenerator.DeleteUnusedSheets(2);
                excelGenerator.SaveReport(ReportPath);
            }
            else
            {
                this.ReportName = $"{dirDaylightGroupName}{ModelName}-{projNo}-IAPR{date}";
                excelGenerator.OpenReport(TemplatePath, ReportPath);

                excelGenerator.GetSheet(9);
                CreateIAPR(allRooms, out _);
                OnReportProgress(this.ReportArgs);
                excelGenerator.DeleteUnusedSheets(9);
                excelGenerator.SaveReport(ReportPath);
            }
        }



        /// <summary>
        /// Unlike CreateTALDETECReports, windows are loaded and rooms sorted whether or not rooms were
        /// rebuilt from windows.
        /// </summary>
        private void CreateBSEn17037Reports(List<ComputableEntity> rooms)
        {
            List<Room> allRooms = rooms.OfType<Room>().ToList();

            if (allRooms.HasNoElement())
            {
                var windows = rooms.OfType<Window>().ToList();
                allRooms = GetAllRooms(windows);
            }
            roomBll.GetWindows(allRooms);
            roomBll.Sort(allRooms, 0);

            // No rooms even after the window fallback: nothing is written.
            if (allRooms.HasNoElement())
                return;

            var residentialGroupName = AddGroupName(dsprCalcType);
            var date = projectDate.ToString("yyMMdd");

            // Unlike the other report names, a dash separates SDAPR from the date.
            this.ReportName = $"{residentialGroupName}{ModelName}-{projNo}-SDAPR-{date}";
            excelGenerator.OpenReport(TemplatePath, ReportPath);

            // The font is inserted before any sheet is set up. Sheet 4 must be filled first,
            // because its per-room results feed the three room-type summaries that follow.
            excelGenerator.InsertFont(name: "Calibri", size: 11, true, false, "FF000000");
            excelGenerator.SetupNewSheet(4);
            DefineInternalDaylightSunlightColumnHeaders();
            var results = CreateInternalDaylightSunlight(allRooms, out var seUnits);

            excelGenerator.SetupNewSheet(5);
            // SDABS_EN17037 rather than SDA selects the SDA summary; sheets 5, 6 and 7 each
            // summarise the same results for one criterion.
            CreateRoomTypeSummary(results, CalculationType.SDABS_EN17037);

            excelGenerator.SetupNewSheet(6);
            CreateRoomTypeSummary(results, CalculationType.DF);

            excelGenerator.SetupNewSheet(7);
            CreateRoomTypeSummary(results, CalculationType.SE);

            excelGenerator.SetupNewSheet(8);
            // seUnits comes out of the per-room pass on sheet 4 and feeds the unit summary here.
            CreateSEUnitSummary(seUnits);
            OnReportProgress(this.ReportArgs);

            // All five written sheet indexes are passed together.
            excelGenerator.DeleteUnusedSheets(4, 5, 6, 7, 8);
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Lays out the per-room header row on sheet 4. Because index starts at -1 and is
        /// pre-incremented, the 25 columns run from 0 to 24 in list order, so inserting or removing
        /// a header shifts every column after it. The second ColumnInfo argument is passed on as
        /// given, as is the value handed with the list to CreateHeaderRow.
        /// </summary>
        private void DefineInternalDaylightSunlightColumnHeaders()
        {
            var headers = new List<ColumnInfo>();

            // Declare a variable to hold the incremented value
            int index = -1;

            headers.Add(new ColumnInfo(++index, 1, "Building"));
            headers.Add(new ColumnInfo(++index, 4, "Unit"));
            headers.Add(new ColumnInfo(++index, 2, "Floor"));
            headers.Add(new ColumnInfo(++index, 3, "Room"));
            headers.Add(new ColumnInfo(++index, 7, "Window"));
            headers.Add(new ColumnInfo(++index, 6, "Room Use"));

            headers.Add(new ColumnInfo(++index, 1310, "Target Lux"));
            headers.Add(new ColumnInfo(++index, 1304, "% of Room Meeting Req Lux"));
            headers.Add(new ColumnInfo(++index, 1321, "Median Lux"));
            headers.Add(new ColumnInfo(++index, 1316, "SDA Meets Critetia"));
            headers.Add(new ColumnInfo(++index, 51, "SDA Grading"));
            headers.Add(new ColumnInfo(++index, 55, "SDA Median as % of Target"));

            headers.Add(new ColumnInfo(++index, 1120, "ADF Req."));
            headers.Add(new ColumnInfo(++index, 1134, "% of Area Meeting Req DF"));
            headers.Add(new ColumnInfo(++index, 1140, "Median DF"));
            headers.Add(new ColumnInfo(++index, 1104, "DF Meets Criteria"));
            headers.Add(new ColumnInfo(++index, 52, "DF Grading"));
            headers.Add(new ColumnInfo(++index, 56, "DF Median as % of Target"));

            headers.Add(new ColumnInfo(++index, 1603, "Target (Hrs)"));
            headers.Add(new ColumnInfo(++index, 1601, "SE Proposed (Hrs)"));
            headers.Add(new ColumnInfo(++index, 1609, "SE Meets Criteria"));
            headers.Add(new ColumnInfo(++index, 53, "SE Unit Meets Criteria"));

            headers.Add(new ColumnInfo(++index, 9, "Window Orientation"));
            headers.Add(new ColumnInfo(++index, 54, "North Facing"));

            headers.Add(new ColumnInfo(++index, 1604, "Grading"));

            // Call the function to generate headers and populate them
            excelGenerator.CreateHeaderRow(headers, 1604);
        }



        /// <summary>
        /// Writes the CPR workbook on sheet 1. Only Room entities are used, with no window fallback
        /// and no empty check, so a workbook is saved even with no rooms. The inner call passes a
        /// List&lt;Room&gt;, so it resolves to the overload below rather than to this method.
        /// </summary>
        private void CreateROL(List<ComputableEntity> rooms)
        {
            List<Room> allRooms = rooms.OfType<Room>().ToList();
            roomBll.GetWindows(allRooms);

            var cibseGroupName = AddGroupName(CalculationType.ROL);
            var date = projectDate.ToString("yyMMdd");

            this.ReportName = $"{cibseGroupName}{ModelName}-{projNo}-CPR{date}";
            excelGenerator.OpenReport(TemplatePath, ReportPath);

            excelGenerator.GetSheet(1);
            CreateROL(allRooms);
            excelGenerator.DeleteUnusedSheets(1);
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Builds every row in memory, grouping runs of consecutive rooms that share a building
        /// name, then writes them in one call and adds the conditional formats, project tags and
        /// print area. Each RowM has 19 cells, and the formulas treat cell 4 as column E, so cell n
        /// is the nth letter from A. Rows are not re-sorted here, so a building that appears in two
        /// separate runs gets two sections.
        /// </summary>
        private void CreateROL(List<Room> rooms)
        {
            // Create a row counter, all rooms start from this.rows
            int rooms_column = 0;
            int rows = excelGenerator.GetStartingRowNumber("A");
            int ctRows = rows; // this is the row count for each section. These rows will be grouped
            // tempRow keeps the first row; it anchors CreateRows and both the ranges and the
            // formulas of the conditional formatting.
            int tempRow = rows;

            const string TOTAL_WINDOW_AREA_COLUMN = "Q";
            const string TOTAL_GLAZING_COLUMN = "R";
            const string GRADING_COLUMN = "S";

            // One past the index of S, so each row spans columns A to S.
            int lastColumn = ReportHelper.GetIndexFor("S") + 1;
            var rowsM = new List<RowM>();

            string lastBuildingName = string.Empty;

            // GetHexColor turns the RGB components into the colour strings used by the cell
            // formats.
            var oliveGreen80Percent = GetHexColor(234, 241, 221);
            var lightBlue80Percent = GetHexColor(219, 229, 241);
            var darkWhite5Percent = GetHexColor(242, 242, 242);

            excelGenerator.InsertFont(name: "Calibri", size: 11, true, false, "FF000000");
            var results = CalculationResults.GetInstance(CalculationType.ROL,
                                                     Regulations.TALDETEC, "feet");

            // Cells 0 to 3 and 17 are left-aligned; cells 3, 10 and 15 (D, K and P) get the third
            // of the four border flags.
            var cellsWithLeftAlign = new List<int> { 0, 1, 2, 3, 17 };
            var cellsWithRightBorder = new List<int> { 3, 10, 15 };

            Action<RowM> formatRow = row =>
            {
                foreach (var itemIndex in cellsWithLeftAlign)
                {
                    row.Cells[itemIndex].Format.HorizontalAlign = HorizontalStyles.Left;
                }

                row.Cells[5].Format.ForeColor = oliveGreen80Percent;
                row.Cells[6].Format.ForeColor = oliveGreen80Percent;

                row.Cells[7].Format.ForeColor = lightBlue80Percent;
                row.Cells[8].Format.ForeColor = lightBlue80Percent;

                for (int c = 11; c <= 15; c++)
                {
                    row.Cells[c].Format.ForeColor = darkWhite5Percent;
                }

                foreach (var itemIndex in cellsWithRightBorder)
                {
                    row.Cells[itemIndex].Format.Borders = new bool[] { false, false, true, false };
                }
            };

            // Add results
            for (int i = 0; i < rooms.Count; i++)
            {
                Room room = rooms[i];
                room.Tag = true; // To know which rooms are not tested by windows
                var result = results.GetResults(room) as ROLResultDetails;

                #region Building Name separation

                // lastBuildingName starts empty, so the first room with a non-empty building name
                // opens a section. Example: with a start row of 5, the blank row lands on 5, the
                // name row on 6 and the first room on 7, and ctRows becomes 7 for the subtotal
                // sums.
                if (!lastBuildingName.Equals(room.BuildingName))
                {
                    var rm1 = new RowM(lastColumn);
                    formatRow(rm1);
                    rowsM.Add(rm1);

                    var rm2 = new RowM(lastColumn);
                    rm2.Cells[0].Content = room.BuildingName;
                    rm2.Cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                    formatRow(rm2);
                    rowsM.Add(rm2);

                    rows += 2;
                    lastBuildingName = room.BuildingName;

                    ctRows = rows;
                }
                #endregion

                int rooms_cell = -1;
                var row = new RowM(lastColumn);
                var cells = row.Cells; //Define once

                cells[++rooms_cell].Content = room.FloorName;
                cells[++rooms_cell].Content = room.Name;
                cells[++rooms_cell].Content = room.PropertyType;
                cells[++rooms_cell].Content = room.RoomType;

                cells[++rooms_cell].Content = result.roomArea;
                cells[rooms_cell].Format.NumberFormatId = 164;
                cells[++rooms_cell].Content = result.Existing < 0 ? "N/R" : (object)result.Existing;
                cells [rooms_cell].Format.NumberFormatId = 164;
                cells[++rooms_cell].Content = $"=IF(F{rows}=\"N/R\",\"N/A\",F{rows}/E{rows})";
                cells[rooms_cell].Format.NumberFormatId = 9;
                cells[++rooms_cell].Content = result.Proposed < 0 ? "N/R" : (object)result.Proposed;
                cells[rooms_cell].Format.NumberFormatId = 164;
                cells[++rooms_cell].Content = $"=IF(H{rows}=\"N/R\",\"N/A\",H{rows}/E{rows})";
                cells[rooms_cell].Format.NumberFormatId = 9;

                var strWindows = string.Empty;
                // Window names are joined with "/"; with no windows the string stays empty.
                if (room.Windows.HasElement())
                    strWindows = String.Join("/",
                                             room.Windows.Select(w => w.Name).
                                             ToArray());

                // When either value is not reported, cells 9 to 18 are filled with "N/A" up to
                // column S, except cell 16, which gets the window names.
                if (result.Existing < 0 || result.Proposed < 0)
                {
                    // rooms_cell is 8 on entry, so the loop fills cells 9 to 18 and the row
                    // reaches full width; none of these cells gets a number format.
                    do
                    {
                        var cell = cells[++rooms_cell];
                        cell.Content = rooms_cell == 16 ? strWindows : "N/A";
                    } while (rooms_cell < 18);
                }
                else
                {
                    cells[++rooms_cell].Content = $"=IF(I{rows}=\"\",\"\",F{rows}-H{rows})";
                    cells[rooms_cell].Format.NumberFormatId = 164;
                    cells[++rooms_cell].Content = $"=IF(J{rows}=\"\",\"\",J{rows}/E{rows})";
                    cells[rooms_cell].Format.NumberFormatId = 9;

                    // Total Window Area
                    cells[++rooms_cell].Content = $"=IF(K{rows}=\"\",\"\",IF(H{rows}>F{rows},0,IF(I{rows}>25%,0,IF(I{rows}-G{rows}>0,0,IF(G{rows}<25%,F{rows}-H{rows},(E{rows}/4)-H{rows})))))";
                    // Total Glazing Area
                    cells[++rooms_cell].Content = $"=IF(L{rows}=\"\",\"\",IF(H{rows}>F{rows},0,IF(I{rows}>=50%,0,IF(G{rows}<=25%,0,IF(G{rows}-I{rows}<0,0,IF(AND(G{rows}>50%,I{rows}<=50%),(F{rows}-(F{rows}-(E{rows}/2))-(H{rows}+L{rows})),IF(G{rows}<=50%,F{rows}-(H{rows}+L{rows}),E{rows}*0.25)))))))";
                    // Average Window Area
                    cells[++rooms_cell].Content = $"=IF(M{rows}=\"\",\"\",IF(H{rows}>F{rows},0,IF(L{rows}+M{rows}<=0,0,IF(G{rows}<=50%,0,IF(G{rows}-I{rows}<0,0,IF(AND(G{rows}>50%,I{rows}<=50%),J{rows}-(L{rows}+M{rows}),J{rows}))))))";
                    // Average Glazing Area
                    cells[++rooms_cell].Content = $"=IF(N{rows}=\"\",\"\",IF(H{rows}>F{rows},0,IF(L{rows}+M{rows}>0,0,J{rows})))";
                    // Weighted Glazing
                    cells[++rooms_cell].Content = $"=IF(O{rows}=\"\",\"\",(L{rows}*1.5)+(M{rows})+(N{rows}*0.5)+(O{rows}*0.25))";

                    // Window Data
                    cells[++rooms_cell].Content = strWindows;
                    // Glazing ratio
                    cells[++rooms_cell].Content = $"=IF(P{rows}=\"\",\"\",((L{rows}+M{rows})/E{rows}))";
                    cells[rooms_cell].Format.NumberFormatId = 9;
                    // Grading
                    cells[++rooms_cell].Content = $"=IF(C{rows}=\"\",\"\",(IF(AND(C{rows}<>\"residential\", I{rows}<50%, J{rows}>5), \"Actionable\", IF(AND(C{rows}<>\"residential\", I{rows}<50%, J{rows}<5, J{rows}>0.5), \"Minor\", IF(AND(C{rows}=\"residential\", I{rows}<55%, J{rows}>2), \"Actionable\", IF(AND(C{rows}=\"residential\", I{rows}<55%, J{rows}<2, J{rows}>0.5), \"Minor\", (IF(AND(C{rows}<>\"residential\", I{rows}>50%,I{rows}<55%,J{rows}>5),\"Sensitive\", IF(AND(C{rows}=\"residential\",I{rows}>55%,I{rows}<60%,J{rows}>2),\"Sensitive\", \"No Injury\")))))))))";
                    // Cells 11 to 15 (L to P) get the same format id as the area cells; R keeps
                    // its own format and S holds text.
                    for (int j = 11; j <= 15; j++)
                    {
                        cells[j].Format.NumberFormatId = 164;
                    }
                }

                // rows advances once per row added, and only after this row is built, so every
                // formula in it used this row's number.
                formatRow(row);
                rowsM.Add(row);
                rows++;


                // A run ends when the next room's building name differs or this is the last room.
                // Example: rooms on rows 7 to 9 leave rows at 10, so the sums cover E7:E9 and the
                // subtotal sits on row 10.
                if (i == rooms.Count - 1 || !room.BuildingName.Equals(rooms[i + 1].BuildingName))
                {
                    var rm2 = new RowM(lastColumn);
                    var cells2 = rm2.Cells;
                    for (int j = 4; j <= 15; j++)
                    {
                        cells2[j].Format = new CellFormatM(
                            new bool[] { false, false, false, false },
                                                                   BorderStyles.Thin, "Calibri", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center,
                                                                   HorizontalStyles.Center, false, 0, 164);
                    }

                    // A SUMIF with ">0" adds only positive numbers, so "N/R", "N/A" and
                    // empty-string cells stay out of the totals.
                    cells2[4].Content = $"=SUMIF(E{ctRows}:E{rows - 1}, \">0\")";
                    cells2[5].Content = $"=SUMIF(F{ctRows}:F{rows - 1}, \">0\")";
                    cells2[7].Content = $"=SUMIF(H{ctRows}:H{rows - 1}, \">0\")";
                    cells2[9].Content = $"=SUMIF(J{ctRows}:J{rows - 1}, \">0\")";
                    cells2[15].Content = $"=SUMIF(P{ctRows}:P{rows - 1}, \">0\")";

                    formatRow(rm2);
                    rowsM.Add(rm2);
                    rows++;

                    // The next room belongs to a new building, and its separator resets ctRows to
                    // that building's first data row.
                    ctRows = rows + 2;
                }
            }

            //Add rows
            excelGenerator.CreateRows(rowsM, $"{GetLetterFor(rooms_column)}{tempRow}");

            // Glazing ratio Red
            string range = $"{TOTAL_GLAZING_COLUMN}{tempRow}:{TOTAL_GLAZING_COLUMN}{MaxRowsCount}";
            uint styleGlazingIndexRed = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 164, "0.0%");

            string styleGlazingRed = $"AND(ISNUMBER(${TOTAL_GLAZING_COLUMN}{tempRow}), ${TOTAL_GLAZING_COLUMN}{tempRow}>0.02, $I{tempRow}<55%, $C{tempRow}=\"residential\")";
            excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, styleGlazingIndexRed, styleGlazingRed);

            string styleGlazingOthersRed = $"AND(ISNUMBER(${TOTAL_GLAZING_COLUMN}{tempRow}), ${TOTAL_GLAZING_COLUMN}{tempRow}>0.05, $I{tempRow}<50%, $C{tempRow}<>\"residential\")";
            excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, styleGlazingIndexRed, styleGlazingOthersRed);

            // Grading colours: "Minor" is orange, "Actionable" is red through a second red format,
            // and "Sensitive" is green; "No Injury" matches no rule and keeps the row's own
            // format.
            range = $"{GRADING_COLUMN}{tempRow}:{GRADING_COLUMN}{MaxRowsCount}";
            // Grading Orange
            uint styleGlazingIndexOrange = excelGenerator.CreateDifferentialFormats("FFFFA500", "", true, false, 164, "0.0%");

            string styleGlazingOrange = $"AND(ISTEXT(${GRADING_COLUMN}{tempRow}),${GRADING_COLUMN}{tempRow}=\"Minor\")";
            excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, styleGlazingIndexOrange, styleGlazingOrange);

            // Grading Red
            styleGlazingIndexRed = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 164, "0.0%");

            string styleGlazingIndexRedStr = $"AND(ISTEXT(${GRADING_COLUMN}{tempRow}),${GRADING_COLUMN}{tempRow}=\"Actionable\")";
            excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, styleGlazingIndexRed, styleGlazingIndexRedStr);

            // Grading Green
            string lightGreen = GetHexColor(00, 176, 80);
            uint styleCenterGreen = excelGenerator.CreateDifferentialFormats(lightGreen, "", true, false, 164, "0.0%");
            string styleCenterGreenStr = $"AND(ISTEXT(${GRADING_COLUMN}{tempRow}),${GRADING_COLUMN}{tempRow}=\"Sensitive\")";
            excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, styleCenterGreen, styleCenterGreenStr);

            // The last row written is always a subtotal, so the print area ends on it.
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // The print area runs from A1 to column S of the last written row.
            excelGenerator.SetPagePrintArea("$A$1", $"${GRADING_COLUMN}${rows - 1}");
        }
    }
}
