/*
 * Builds the Excel header rows for the Part O, glare, veiling luminance and Part O summary sheets,
 * and drives one workbook report per calculation type. Each report method filters the incoming
 * entities by type, builds a report name with AddGroupName, calls OpenReport, and looks up
 * template sheet positions in ExcelSheetIndicesByCalcType. It then selects a sheet with
 * SetupNewSheet or GetSheet, writes headers and rows through same-named overloads, passes the
 * sheets it filled to DeleteUnusedSheets and finally calls SaveReport(ReportPath). All writes go
 * through the shared excelGenerator, which acts on whichever sheet was selected last, so the
 * select-then-write order matters. DF and SDA also overwrite the shared Regulation field, which
 * changes the sheet names and keys used afterwards.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        #region 'Part O'

        /// <summary>
        /// Definition of part O columns
        /// </summary>
        private void DefinePartOColumnHeaders()
        {
            // Each ColumnInfo pairs a zero-based position with a column key and its header text.
            // Positions come only from list order, so inserting or removing a line shifts every
            // column after it.
            List<ColumnInfo> columns = new List<ColumnInfo>();
            // Starting at -1 makes the first ++columnIndex yield 0, so Unit sits at index 0 and
            // Nighttime Opening Angle at index 17.
            int columnIndex = -1;
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_UNIT, "Unit"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_ROOM_ID, "Room Id"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_ROOM_USE, "Room Use"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_ROOM_AREA, "Room Area m2"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_ROOM_GLAZED_AREA, "Room Glazed Area"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_WINDOW_ID, "Window Id"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_GLAZED_AREA, "Window Glazed Area m2"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_WINDOW_ORIENTATION, "Window Orientation"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_OPENING_TYPE, "Opening Type"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_OPEN_PANE_AREA, "Pane Openable for excess heat removal"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_WIDTH, "Window Sash Width (mm)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_HEIGHT, "Window Sash Height (mm)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_EASILY_ACCESSIBLE, "ground floor or Easily accessible"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_WINDOW_RESTRICTED, "Window Restricted"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_RESTRICTION_LIMIT, "Restriction Limit (mm)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_WALL_TO_FRAME, "Inside Wall To Frame Distance (mm)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_DAYTIME_OPENING_ANGLE, "Daytime Opening Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_NIGHTTIME_OPENING_ANGLE, "Nighttime Opening Angle"));

            // Count column 19 for unused col
             columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_ACNPV, "empty"));

            // After the placeholder at index 18, sash length inline lands on index 19, and the
            // columns that follow run up to equivalent area at index 32.
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_LENGTH_INLINE, "sash length inline"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_LENGTH_ADJACENT, "sash length adjacent"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING, "650 reach opening distance"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING_CHECK, "650 opening distance check"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING_EQUIVALENT_AREA, "window opening distance equivalent area calc"));
            // The header text seen in the sheet comes from the string, not the key name:
            // COLUMN_STATIC_CALCULATION_HEIGHT is labelled "Flip width & height" here.
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_CALCULATION_HEIGHT, "Flip width & height"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_LENGTH_RATIO, "length ratio (b/h)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SLOPE, "gradient (m)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_MAX_DISCHARGE_COEFF, "max discharge coeff (Cdmax)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_STROKE_LENGTH, "stroke length (d)"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_DISCHARGE_COEFF, "discharge coeff Cd"));
            // COLUMN_STATIC_OPEN_WIDTH and COLUMN_STATIC_OPEN_HEIGHT carry the Aeff and Aeq
            // labels. Callers reach a column by its key (as HeaderRow[key].Letter does in
            // CreateADF), so only the labels and positions show in the workbook.
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_OPEN_WIDTH, "effective area Aeff"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_OPEN_HEIGHT, "equivalent area Aeq"));
            // Unlike the glare and summary header methods, which pass their last key, this passes
            // the key at index 17 (nighttime opening angle) as the second argument.
            excelGenerator.CreateHeaderRow(columns, COLUMN_STATIC_NIGHTTIME_OPENING_ANGLE);
        }

        #endregion // 'Part O'

        /// <summary>
        /// Thirteen glare columns at indices 0 to 12; the last key, occurrence pixels, is passed to
        /// CreateHeaderRow.
        /// </summary>
        private void DefinePotentialGlareColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int columnIndex = -1;
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_DATE, "Glare Date"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_HOUR, "Glare Hour"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_DURATION_MIN, "Glare Duration Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_WEIGHT, "Weight Month 1"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_PROBABLE_GLARE_DURATION_MIN, "Probable Glare Duration Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_AVE_GLARE_ANGLE, "Average Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MIN_GLARE_ANGLE, "Min Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MAX_GLARE_ANGLE, "Max Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MIN_REFLECT_ANGLE, "Min Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MAX_REFLECT_ANGLE, "Max Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_AVE_REFLECT_ANGLE, "Average Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_OCCURRENCE_MIN, "Glare Occurrence Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_OCCURRENCE_PIXELS, "Glare Occurrence Pixels"));

            excelGenerator.CreateHeaderRow(columns, COLUMN_GLARE_OCCURRENCE_PIXELS);
        }

        /// <summary>
        /// Reuses many glare keys but in a different order, so a key's position depends on the
        /// sheet. For example, COLUMN_GLARE_DURATION_MIN is index 2 on the glare sheet but index 11
        /// here, out of 16 columns (0 to 15).
        /// </summary>
        private void DefineVeilingLuminanceColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int columnIndex = -1;
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_DATE, "Glare Date"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_HOUR, "Glare Hour"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_AVE_VEIL_LUMINANCE, "Average Veiling Luminance"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MIN_VEIL_LUMINANCE, "Min Veiling Luminance"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MAX_VEIL_LUMINANCE, "Max Veiling Luminance"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_AVE_GLARE_ANGLE, "Average Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MIN_GLARE_ANGLE, "Min Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MAX_GLARE_ANGLE, "Max Glare Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MIN_REFLECT_ANGLE, "Min Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_MAX_REFLECT_ANGLE, "Max Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_AVE_REFLECT_ANGLE, "Average Reflection Angle"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_DURATION_MIN, "Glare Duration Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_WEIGHT, "Weight Month 1"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_PROBABLE_GLARE_DURATION_MIN, "Probable Glare Duration Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_OCCURRENCE_MIN, "Glare Occurence Minutes"));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_GLARE_OCCURRENCE_PIXELS, "Glare Occurrence Pixels"));

            excelGenerator.CreateHeaderRow(columns, COLUMN_GLARE_OCCURRENCE_PIXELS);
        }

        /// <summary>
        /// Reuses the Part O keys from sash length inline through gradient, but places them at
        /// indices 1 to 8 instead of 19 to 26. Every column except Unit Name gets empty header
        /// text.
        /// </summary>
        private void DefinePartOSummaryColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int columnIndex = -1;

            //<-- 'Part O' Summary Headers -->
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_UNIT, "Unit Name"));

            // The empty string leaves this header cell blank, while the key still ties the column
            // to the Part O sash length inline value.
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_LENGTH_INLINE, ""));

            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SASH_LENGTH_ADJACENT, ""));

            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING, ""));

            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING_CHECK, ""));

            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_REACH_FOR_OPENING_EQUIVALENT_AREA, ""));

            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_CALCULATION_HEIGHT, ""));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_LENGTH_RATIO, ""));
            columns.Add(new ColumnInfo(++columnIndex, COLUMN_STATIC_SLOPE, ""));

            // Slope is the last key added (index 8), matching how the glare methods pass their
            // final column.
            excelGenerator.CreateHeaderRow(columns, COLUMN_STATIC_SLOPE);
        }

        #region '7m VSC & APSH'

        /// <summary>
        /// Produces the combined VSC/APSH workbook: a main sheet, a VSC summary and an APSH
        /// summary. When room sunlight is enabled it adds room-level copies of both summaries. One
        /// result set from the main sheet feeds all the summaries.
        /// </summary>
        virtual protected void CreateVSCAPSH(List<ComputableEntity> ents)
        {
            // Only Window entities are kept; rooms in the input are used only by the fallback
            // below.
            List<Window> wnds = ents.OfType<Window>().ToList();
            int vscRoomSummaryIndex = -1;
            int apshRoomSummaryIndex = -1;
            // Three template positions are read from the lookup. A missing key throws before
            // anything is opened.
            int vscSummaryIndex = ExcelSheetIndicesByCalcType[Report.SheetName_VSCAPSH];
            int vscPlusSummaryIndex = ExcelSheetIndicesByCalcType["VSC-Summary"];
            int apshVscAssessmentIndex = ExcelSheetIndicesByCalcType["APSH-Summary"];
            // Read once, so the room-summary decisions below all see the same setting.
            bool calcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;

            // With room sunlight on and no windows in the input, windows are collected from the
            // rooms. Rooms are sorted by the configured attribute order and each room's windows
            // are sorted and appended in room order. With the setting off, an input without
            // windows leaves wnds empty.
            if (calcRoomSunlights && wnds.HasNoElement())
            {// If we do not have windows to create joint sheet then create it locally
                List<Room> rooms = ents.OfType<Room>().ToList();
                // Loads each room's Windows collection, which the loop below reads.
                roomBll.GetWindows(rooms);
                roomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
                foreach (Room r in rooms)
                {
                    winBll.Sort(r.Windows);
                    wnds.AddRange(r.Windows);
                }
            }

            List<ComputableEntity> roomEnts = null;
            // Lists the sheets this report fills; it grows by two when room summaries are made and
            // is handed to DeleteUnusedSheets at the end.
            List<int> hideSheetIndexes = new List<int>() { vscSummaryIndex, vscPlusSummaryIndex, apshVscAssessmentIndex };
            string calcName = Report.SheetName_VSCAPSH;

            // The VSC group name wins when both VSC and APSH have delegates registered; with
            // neither, the plain sheet name is used.
            if (reportDelegatesDict.ContainsKey(Helper.CalculationType.VSC))
            {// VSC's Report name prefereable
                calcName = AddGroupName(Helper.CalculationType.VSC, Report.SheetName_VSCAPSH);
            }
            else if (reportDelegatesDict.ContainsKey(Helper.CalculationType.APSH))
            {// APSH's Report name prefereable
                calcName = AddGroupName(Helper.CalculationType.APSH, Report.SheetName_VSCAPSH);
            }
            // Runs before the excelGenerator calls below that read and copy this workbook's
            // sheets.
            OpenReport(calcName, SelfTest);

            if (calcRoomSunlights)
            {// Room summaries required
                // Rooms are derived from the window list, so they exist even when the input held
                // windows only.
                roomEnts = GetAllRooms(wnds).ToComputableEntity();
                string vscPlusRoomSheetName = excelGenerator.GetSheetName(vscPlusSummaryIndex);
                string apshVscAssessorRoomSheetName = excelGenerator.GetSheetName(apshVscAssessmentIndex);
                // Copies are taken before any sheet is written, so they start from template
                // content. A source sheet named "VSC-Summary" would yield "Room VSC-Summary".
                vscRoomSummaryIndex = excelGenerator.DuplicateSheet(vscPlusRoomSheetName, "Room " + vscPlusRoomSheetName);
                apshRoomSummaryIndex = excelGenerator.DuplicateSheet(apshVscAssessorRoomSheetName, "Room " + apshVscAssessorRoomSheetName);
                hideSheetIndexes.Add(vscRoomSummaryIndex);
                hideSheetIndexes.Add(apshRoomSummaryIndex);
            }

            //<-- 'VSC APSH' Sheet -->
            excelGenerator.SetupNewSheet(vscSummaryIndex);
            // In self-test mode a title is written to A5 of the main sheet.
            if (SelfTest)
            {
                excelGenerator.SetCellValue("Report Title: Daylight & Sunlight - Proposed Scheme", "A5");
            }
            DefineVSCAPSHColumnHeaders(calcRoomSunlights);
            // This overload fills the main sheet and returns the results that every summary below
            // reuses, so it must run first.
            var resultBRsVsc = CreateVSCAPSH(wnds, calcRoomSunlights);

            //<-- VSC Summary Sheet A-->
            excelGenerator.GetSheet(vscPlusSummaryIndex);
            // GetSheet switches the generator's current sheet, so CreateVSCSummary writes to the
            // VSC summary and not to the main sheet.
            CreateVSCSummary(resultBRsVsc);

            //<-- VSC APSH Sheet A-->
            excelGenerator.GetSheet(apshVscAssessmentIndex);
            // The window-level APSH summary uses the window list; the room-level call further down
            // uses roomEnts and passes true.
            CreateAPSHSummary(wnds.ToComputableEntity(), resultBRsVsc);

            // An index still at -1 means the room copies were never made because room sunlight was
            // off.
            if (vscRoomSummaryIndex != -1)
            {//<-- VSC Room Summary Sheet B-->
                excelGenerator.GetSheet(vscRoomSummaryIndex);
                CreateVSCRoomSummary(resultBRsVsc);
            }

            if (apshRoomSummaryIndex != -1)
            {//<-- APSH Room Summary Sheet B-->
                excelGenerator.GetSheet(apshRoomSummaryIndex);
                // roomEnts is non-null here because this branch is reached only when
                // calcRoomSunlights set both it and the room sheet index.
                CreateAPSHSummary(roomEnts, resultBRsVsc, true);
            }

            // The list is converted to an array for DeleteUnusedSheets, which also accepts loose
            // indices in the other methods.
            excelGenerator.DeleteUnusedSheets(hideSheetIndexes.ToArray());
            SaveReport(ReportPath);
        }

        #endregion

        #region 'SGA (All)'

        /// <summary>
        /// Do 'SGA' calculation and report the results
        /// </summary>
        /// <param name="rooms"></param>
        virtual protected void CreateSGA(List<ComputableEntity> rooms)
        {
            // The report name has the form "SGA-{Regulation}", grouped under the SGA type.
            List<Room> roms = rooms.OfType<Room>().ToList();
            string calcName = AddGroupName(Helper.CalculationType.SGA, string.Format("{0}-{1}", Helper.CalculationType.SGA.ToString(), Regulation));

            // Passing false means this report never receives a self-test title.
            OpenReport(calcName, false);

            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_SGA];
            //<-- 'SGA' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            DefineSGAColumnHeaders();
            // The room-list overload writes the rows onto the sheet selected just above.
            CreateSGA(roms);
            excelGenerator.DeleteUnusedSheets(sheetIndex);
            SaveReport(ReportPath);
        }

        #endregion // 'SGA (All)'

        #region '7n. PartO & PartO_SM'

        // Create 'PartO_SM'
        protected void CreatePartO_SM(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();
            // Runs before the report opens, on the filtered rooms.
            CheckRoomsWithoutWindows(roms);

            string calcName = AddGroupName(Helper.CalculationType.PartO, "PartO_SM");
            OpenReport(calcName, SelfTest);

            int sheetIndex = ExcelSheetIndicesByCalcType["PartO_SM"];
            // The PartO-Target sheet is kept in the DeleteUnusedSheets call below even though
            // nothing here writes to it.
            int partOTargetSheetIndex = ExcelSheetIndicesByCalcType["PartO-Target"];

            //<-- Part O Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            DefinePartOColumnHeaders();
            // Returns the rooms grouped under string keys; the summary sheet is built from this
            // grouping rather than from the raw room list.
            Dictionary<string, List<Room>> buildingRooms = CreatePartO(roms);

            int sheetSummaryIndex = ExcelSheetIndicesByCalcType["PartO_SM_Summary"];
            //<-- Part O Summary Sheet -->
            excelGenerator.SetupNewSheet(sheetSummaryIndex);
            // Must follow SetupNewSheet for the summary sheet, because headers go to the current
            // sheet.
            DefinePartOSummaryColumnHeaders();
            CreatePartOSummary(buildingRooms);

            // delete unused sheets
            excelGenerator.DeleteUnusedSheets(new int[] { sheetIndex, partOTargetSheetIndex, sheetSummaryIndex });

            SaveReport(ReportPath);
        }

        #endregion

        #region 'DD'

        // Create 'DD'
        virtual protected void CreateDD(List<ComputableEntity> rooms)
        {
            // Only Room entities take part; other entity types are silently dropped.
            List<Room> roms = rooms.OfType<Room>().ToList();

            string calcName = AddGroupName(Helper.CalculationType.DD, Report.SheetName_DD);
            OpenReport(calcName, SelfTest);

            // DD results always use the TALDETEC regulation and "meter" units, whatever the current
            // Regulation.
            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.DD, Helper.Regulations.TALDETEC, "meter");

            //<-- 'DD' Sheet -->
            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_DD];
            // Main sheets are prepared with SetupNewSheet while summary sheets are selected with
            // GetSheet, a split that recurs in every report here.
            int sheetDDSummaryIndex = ExcelSheetIndicesByCalcType[Report.SheetName_DD_S];
            excelGenerator.SetupNewSheet(sheetIndex);
            if (SelfTest)
            {// Title
                excelGenerator.SetCellValue("Report Title: Daylight Distribution Analysis - Proposed Scheme", "A5");
            }
            DefineDDColumnHeaders();
            // The building results from the DD sheet are passed, together with the rooms, to the
            // summary after the sheet switch.
            List<BuildingResult> building_results_taldetec = CreateDD(roms, calcResults);
            excelGenerator.GetSheet(sheetDDSummaryIndex);

            CreateDDSummary(roms, building_results_taldetec);

            excelGenerator.DeleteUnusedSheets(sheetIndex, sheetDDSummaryIndex);

            SaveReport(ReportPath);
        }

        #endregion

        #region 'ADF (EN only)'

        // Create 'ADF'
        virtual protected void CreateADF(List<ComputableEntity> rooms)
        {
            // Rooms are filtered as in DD, and the calculation results are fixed to TALDETEC in
            // meters below.
            List<Room> roms = rooms.OfType<Room>().ToList();

            string calcName = AddGroupName(Helper.CalculationType.ADF, Report.SheetName_ADF);
            OpenReport(calcName, SelfTest);

            // ADF results always use the TALDETEC regulation and "meter" units, whatever the current
            // Regulation.
            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.ADF, Helper.Regulations.TALDETEC, "meter");
            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_ADF];
            int sheetADFSummaryIndex = ExcelSheetIndicesByCalcType[Report.SheetName_ADF_S];

            //<-- 'ADF' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            if (SelfTest)
            {// Title
                excelGenerator.SetCellValue("Report Title: Average Daylight Analysis - Proposed Scheme", "A5");
            }
            DefineADFColumnHeaders();
            // Writes room rows using the COLUMN_ADF key for the result column.
            CreateADF(roms, COLUMN_ADF, calcResults);

            // The start row and sheet name must be captured before GetSheet switches away, because
            // both read the current sheet state.
            int startRowOfSheetADF = excelGenerator.StartRowIndex;
            string sheetNameADF = excelGenerator.GetCurrentSheetName();

            // SSE (Spatial Sunlight Exposure) column index
            string sseColumnIndex = excelGenerator.HeaderRow[COLUMN_STATIC_SPATIAL_SUNLIGHT_EXPOSURE].Letter;

            //<-- 'ADF Summary' Sheet -->
            excelGenerator.GetSheet(sheetADFSummaryIndex);
            // The summary receives the ADF sheet's name, the SSE column letter and the data start
            // row so it can refer back to that sheet. For example, if SSE sat in column K and rows
            // began at 9, it would get "K" and 9.
            CreateADFSummary(roms, sheetNameADF, sseColumnIndex, startRowOfSheetADF, 1);

            excelGenerator.DeleteUnusedSheets(sheetIndex, sheetADFSummaryIndex);

            SaveReport(ReportPath);
        }

        #endregion // 'ADF'

        #region 'Amenity (BREEAM only)'

        // Create 'Amenity'
        virtual protected void CreateAmenity(List<ComputableEntity> amnts)
        {
            // Only Amenity entities are kept; the report is titled "2Hr Sunlight to Amenity".
            List<Amenity> ams = amnts.OfType<Amenity>().ToList();

            string calcName = AddGroupName(Helper.CalculationType.AMENITY, "2Hr Sunlight to Amenity");
            OpenReport(calcName, SelfTest);

            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_AMENITY];

            //<-- 'Amenity' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            if (SelfTest)
            {// Title
                excelGenerator.SetCellValue("Report Title: Two hours Sunlight to Amenity Analysis - Proposed Scheme", "A5");
            }
            DefineAmenityColumnHeaders();
            // The amenity-list overload writes onto the sheet set up above.
            CreateAmenity(ams);

            excelGenerator.DeleteUnusedSheets(sheetIndex);
            SaveReport(ReportPath);
        }

        #endregion // 'Amenity'

        #region 'DF'

        // Create 'DF'
        virtual protected void CreateDF(List<ComputableEntity> rooms)
        {
            // Only Room entities are kept; rooms feed whichever DF variant the regulation selects.
            List<Room> roms = rooms.OfType<Room>().ToList();

            //<-- Calc DF -->
            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.DF,
                this.Regulation, "meter");
            // The shared Regulation field is replaced with the regulation the results resolved to,
            // and every name and sheet key below uses this value. For example, a value of BREEAM
            // gives "DF-BREEAM" and "BREEAM-{SheetName_S}".
            this.Regulation = calcResults.Regulation;

            string calcName = AddGroupName(Helper.CalculationType.DF, string.Format("DF-{0}", Regulation));
            // A self-test title is allowed only under BREEAM; every other regulation opens with
            // false.
            OpenReport(calcName, calcResults.Regulation == Helper.Regulations.BREEAM ? SelfTest : false);

            // Both keys are built from the updated Regulation, so a regulation without matching
            // template sheets throws here.
            int sheetIndex = ExcelSheetIndicesByCalcType[string.Format("DF-{0}", Regulation)];
            int sheetSummaryIndex = ExcelSheetIndicesByCalcType[string.Format("{0}-{1}", Regulation, Report.SheetName_S)];

            //<-- 'DF_EN17037' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            // Mirrors the OpenReport condition, so the A5 title appears only for BREEAM
            // self-tests.
            if (SelfTest && Regulation == Helper.Regulations.BREEAM)
            {// Title
                excelGenerator.SetCellValue("Report Title: Daylight Factor Analysis - Proposed Scheme", "A5");
            }
            DefineDF_ColumnHeaders();


            List<BuildingResult> building_results;
            // BREEAM gets its own calculation and summary. EN17037 has its own calculation, and
            // any other regulation falls to the BS_EN17037 path, with both sharing
            // CreateBuildingSummary.
            if (Regulation == Helper.Regulations.BREEAM)
            {
                //<-- Calc DF_BREEAM -->
                building_results = CreateDF_BREEAM(roms, calcResults);

                //<-- 'DF_BREEAM Summary' Sheet -->
                excelGenerator.GetSheet(sheetSummaryIndex);
                CreateBREEAMDFSummary(building_results);
            }
            else
            {
                if (Regulation == Helper.Regulations.EN17037)
                {
                    //<-- Calc DF_EN17037 -->
                    building_results = CreateDF_EN17037(roms, calcResults);
                }
                else
                {
                    //<-- Calc DF_BS_EN17037 -->
                    building_results =
                         CreateDF_BSEN17037(roms, calcResults);
                }

                //<-- 'DF_EN17037 Summary' Sheet -->
                excelGenerator.GetSheet(sheetSummaryIndex);
                // Passing CalculationType.DF tells the shared building summary which calculation
                // the results belong to.
                CreateBuildingSummary(building_results, Helper.CalculationType.DF);
            }

            excelGenerator.DeleteUnusedSheets(sheetIndex, sheetSummaryIndex);
            SaveReport(ReportPath);
        }
        #endregion // 'DF'

        #region 'SDA'

        /// <summary>
        /// Chooses one of five SDA variants from the resolved regulation and writes a shared
        /// building summary.
        /// </summary>
        virtual protected void CreateSDA(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();
            // Starts empty so that a regulation matching no branch still reaches the summary, with
            // an empty list and no main sheet set up.
            List<BuildingResult> buildingResults = new List<BuildingResult>();

            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.SDA,
                this.Regulation, "meter");
            // As in CreateDF, Regulation is overwritten before the sheet keys and report name are
            // built from it.
            this.Regulation = calcResults.Regulation;

            //<-- Calc SDA -->
            int sheetIndex = ExcelSheetIndicesByCalcType[string.Format("{0}-{1}", Helper.CalculationType.SDA, Regulation)];
            int sheetSummaryIndex = ExcelSheetIndicesByCalcType[string.Format("{0}-{1}", Regulation, Report.SheetName_S)];
            string calcName = AddGroupName(Helper.CalculationType.SDA, string.Format("{0}-{1}", Helper.CalculationType.SDA, Regulation));

            OpenReport(calcName, false);

            if (Regulation == Helper.Regulations.EN17037)
            {
                //<-- EN17037 'SDA' Sheet -->
                excelGenerator.SetupNewSheet(sheetIndex);
                DefineSDA_EN17037ColumnHeaders();
                buildingResults = CreateSDA_EN(roms);
            }
            else if (Regulation == Helper.Regulations.BS_EN17037)
            {
                //<-- 'SDA_BS' Sheet -->
                excelGenerator.SetupNewSheet(sheetIndex);
                DefineSDA_BS_EN17037ColumnHeaders();
                buildingResults = CreateSDA_BS_EN(roms);
            }
            else if (Regulation == Helper.Regulations.LEED)
            {
                //<-- 'SDA' Sheet -->
                excelGenerator.SetupNewSheet(sheetIndex);
                DefineSDA_LEEDColumnHeaders();
                buildingResults = CreateSDA_LEED(roms);
            }
            else if (Regulation == Helper.Regulations.EFA)
            {
                //<-- 'SDA' Sheet -->
                excelGenerator.SetupNewSheet(sheetIndex);
                DefineSDA_EFAColumnHeaders();
                buildingResults = CreateSDA_EFA(roms);
            }
            else if (Regulation == Helper.Regulations.BREEAM)
            {
                //<-- 'SDA' Sheet -->
                excelGenerator.SetupNewSheet(sheetIndex);
                // BREEAM reuses the EN17037 header layout but runs its own calculation.
                DefineSDA_EN17037ColumnHeaders();
                buildingResults = CreateSDA_BREEAM(roms);
            }

            //<-- 'SDA_EN Summary' Sheet -->
            excelGenerator.GetSheet(sheetSummaryIndex);
            CreateBuildingSummary(buildingResults, Helper.CalculationType.SDA);

            // After the summary is written, columns 4 to 10 of the current sheet, which is the
            // summary, are hidden for BREEAM. This differs from HideSEBREEAMCell, which covers 4
            // to 7 and omits the second argument.
            if (this.Regulation == Helper.Regulations.BREEAM)
            {
                HashSet<int> colsIndice = new HashSet<int>() { 4, 5, 6, 7, 8, 9, 10 };
                excelGenerator.HideColumnsByIndex(colsIndice, false);
            }

            excelGenerator.DeleteUnusedSheets(sheetIndex, sheetSummaryIndex);

            // Only BREEAM reorders the two sheets, after the unused ones are removed.
            if (Regulation == Helper.Regulations.BREEAM)
                excelGenerator.ReOrderSheets(sheetIndex, sheetSummaryIndex);

            SaveReport(ReportPath);
        }

        #endregion // 'SDA'

        #region 'DI'

        /// <summary>
        /// The report is always named and summarised as BREEAM, whatever the current Regulation.
        /// </summary>
        virtual protected void CreateDI(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();

            string calcName = AddGroupName(Helper.CalculationType.DI, string.Format("DI-{0}", Helper.Regulations.BREEAM));
            OpenReport(calcName, false);

            // Add column headers to DI
            DefineDI_BREEAMColumnHeaders();

            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_DI];
            // The summary key is fixed to "BREEAM-{SheetName_S}", the same one the BREEAM branch
            // of CreateView uses.
            int sheetSummaryIndex = ExcelSheetIndicesByCalcType[string.Format("{0}-{1}", Helper.Regulations.BREEAM, Report.SheetName_S)];

            //<-- 'DI' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            // The returned building results feed only the BREEAM DI summary.
            List<BuildingResult> building_results_taldetec = CreateDI_BREEAM(roms);

            //<-- 'Summary' Sheet -->
            excelGenerator.GetSheet(sheetSummaryIndex);
            CreateBREEAMDISummary(building_results_taldetec);

            excelGenerator.DeleteUnusedSheets(sheetIndex, sheetSummaryIndex);

            SaveReport(ReportPath);
        }

        #endregion // 'DI'

        #region 'UDI'

        // Create 'UDI'
        virtual protected void CreateUDI(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();

            // Uses the fixed name "UDI-EFA"; there is no summary sheet and no self-test title.
            string calcName = AddGroupName(Helper.CalculationType.UDI, "UDI-EFA");
            OpenReport(calcName, false);

            // Add column headers to UDI 
            DefineUDI_EFAColumnHeaders();
            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_UDI_EFA];

            //<-- 'UDI-EFA' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);

            // Writes the EFA UDI rows onto the sheet set up above.
            CreateUDI_Efa(roms);

            excelGenerator.DeleteUnusedSheets(sheetIndex);

            SaveReport(ReportPath);
        }

        /// <summary>
        /// Hides columns 4 to 7 on the current sheet when BREEAM is set and does nothing otherwise,
        /// so the caller must select the target sheet first.
        /// </summary>
        private void HideSEBREEAMCell(bool isBREEAM)
        {
            if (isBREEAM)
            {
                HashSet<int> colsIndice = new HashSet<int>() { 4, 5, 6, 7 };
                excelGenerator.HideColumnsByIndex(colsIndice);
            }

        }

        #endregion

        #region 'SE'

        virtual protected void CreateSE(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();
            // Runs on the filtered rooms before the report opens, as in Part O.
            CheckRoomsWithoutWindows(roms);

            string calcName = AddGroupName(Helper.CalculationType.SE, string.Format("SE-{0}", Regulation.ToString()));
            OpenReport(calcName, SelfTest);

            // Headers are defined here, before SetupNewSheet selects the SE sheet below.
            DefineSEColumnHeaders();

            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_SE];
            int summaryAllIndex = ExcelSheetIndicesByCalcType[Report.SheetName_SE_S];
            string summaryAllSrcName = excelGenerator.GetSheetName(summaryAllIndex);
            // The summary template is copied before anything is written, giving a blank second
            // sheet, "SE Unit Summary", for the unit-level summary.
            int summarySelectedIndex = excelGenerator.DuplicateSheet(summaryAllSrcName, "SE Unit Summary");

            //<-- 'SE' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);
            if (SelfTest)
            {// Title
                excelGenerator.SetCellValue("Report Title: Sunlight Exposure Analysis - Proposed Scheme", "A5");
            }

            // Under BREEAM, "Meets Criteria" is written to J8 of the SE sheet.
            if (Regulation == Helper.Regulations.BREEAM)
            {
                excelGenerator.SetCellValue("Meets Criteria", "J8");
            }

            // Returns a pair: Item1 feeds the room-level summary and Item2 feeds the unit-level
            // summary.
            var resultBRs = CreateSE(roms);

            //<-- Room SE Summary Sheet -->
            excelGenerator.GetSheet(summaryAllIndex);
            CreateSESummary(resultBRs.Item1);

            //<-- Unit SE Summary Sheet -->
            excelGenerator.GetSheet(summarySelectedIndex);
            if (Regulation == Helper.Regulations.BREEAM)
            {
                // Widens the unit summary column under BREEAM before the rows are written.
                excelGenerator.SetColumnWidth("C2", 38);
            }
            // The true flag marks this as the unit-level variant of the summary.
            CreateSESummary(resultBRs.Item2, true);

            // All three SE sheets, including the duplicate, are passed as in use.
            excelGenerator.DeleteUnusedSheets(sheetIndex, summaryAllIndex, summarySelectedIndex);

            SaveReport(ReportPath);
        }

        #endregion // 'SE'

        #region 'ASE'

        virtual protected void CreateASE(List<ComputableEntity> rooms)
        {
            List<Room> roms = rooms.OfType<Room>().ToList();

            // The name has the form "ASE-{Regulation}"; ASE has no summary sheet and no self-test
            // title.
            string calcName = AddGroupName(Helper.CalculationType.ASE, string.Format("ASE-{0}", Regulation.ToString()));
            OpenReport(calcName, false);

            DefineASEColumnHeaders();
            int sheetIndex = ExcelSheetIndicesByCalcType[Report.SheetName_ASE];

            //<-- 'ASE' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);

            // Rows go to the ASE sheet selected just above.
            CreateASE(roms);

            excelGenerator.DeleteUnusedSheets(sheetIndex);

            SaveReport(ReportPath);
        }

        #endregion // 'ASE'

        #region 'View' (BREEAM, EN17037)

        virtual protected void CreateView(List<ComputableEntity> rooms)
        {
            // EN17037 yields a single sheet; any other regulation takes the BREEAM path with a
            // summary.
            List<Room> roms = rooms.OfType<Room>().ToList();

            string calcName = AddGroupName(Helper.CalculationType.View, string.Format("VIEW-{0}", Regulation));
            OpenReport(calcName, SelfTest);

            // The sheet key uses "View-" while the report name above uses "VIEW-", so both
            // spellings must match their lookups.
            int sheetIndex = ExcelSheetIndicesByCalcType[string.Format("View-{0}", Regulation)];

            //<-- 'View' Sheet -->
            excelGenerator.SetupNewSheet(sheetIndex);

            // Only EN17037 takes this branch; every other regulation, not just BREEAM, goes to the
            // BREEAM branch.
            if (Regulation == Helper.Regulations.EN17037)
            {
                DefineViewColumnHeaders();
                CreateView(roms);
                excelGenerator.DeleteUnusedSheets(sheetIndex);
            }
            else
            {
                DefineView_BREEAMColumnHeaders();
                List<BuildingResult> building_results_brr = CreateView_BREEAM(roms);

                // The summary key is fixed to BREEAM, not built from Regulation.
                int sheetSummaryIndex = ExcelSheetIndicesByCalcType[string.Format("{0}-{1}", Helper.Regulations.BREEAM, Report.SheetName_S)];
                excelGenerator.GetSheet(sheetSummaryIndex);
                // J2 of the summary receives this header and a width of 27 before the summary rows
                // are written.
                excelGenerator.SetCellValue("% of Rooms Satisfying Criteria", "J2");
                excelGenerator.SetColumnWidth("J2", 27);
                CreateView_BREEAMSummary(building_results_brr);
                excelGenerator.DeleteUnusedSheets(sheetIndex, sheetSummaryIndex);
                // Reordering follows deletion, as in the BREEAM branch of CreateSDA.
                excelGenerator.ReOrderSheets(sheetIndex, sheetSummaryIndex);
            }
            SaveReport(ReportPath);
        }

        #endregion
    }
}
