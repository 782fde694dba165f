/*
 * Turns calculation results into SelneVo-template Excel workbooks, with one report method for each
 * calculation type. CreateAll keeps the group names and runs the inherited export.
 * InitialiseReport fills the name-to-sheet index map, registers a delegate in reportDelegatesDict
 * for each enabled type and builds the shared cell formats. Each report method opens a workbook
 * named after its type and group, selects sheets by index with GetSheet, and writes detail,
 * colour-coded and summary sheets. It then passes the indices it used to DeleteUnusedSheets and
 * saves to ReportPath. The Define*Headers helpers lay out header rows as ColumnInfo lists numbered
 * from column 0.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.ReportGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Both are created together in DefineDelegateMethods, and only when calcTypes[7] is set;
        /// otherwise both stay null.
        /// </summary>
        private CalculationResults        apshResults;
        private CalculationResults        wpshResults;

        #region CellFormatM
        /// <summary>
        /// Cell formats are kept on the instance so the sheet writers can reuse one definition
        /// each; the ones assigned in InitialiseReport are null until it has run.
        /// </summary>
        private CellFormatM               floorRefCF;
        private CellFormatM               totalCF;
        private CellFormatM               totalCFColorCoded;
        private CellFormatM               summaryBuildingNameCF;

        private CellFormatM               yellowBGCF;
        private CellFormatM               boldYellowBGCF;
        private CellFormatM               emptyColCF;
        private CellFormatM               passFailBGCF;

        private CellFormatM               yesCF;
        private CellFormatM               noCF;

        private CellFormatM               highCF;
        private CellFormatM               mediumCF;
        private CellFormatM               minimumCF;
        private CellFormatM               failedCF;

        private CellFormatM               SELLARIODataCF;
        #endregion

        /// <summary>
        /// Because these are public constants, their values are compiled into any code that reads
        /// them, so changing one needs that code rebuilt.
        /// </summary>
        public const double InternalCeiling = 0.80;
        public const double InternalWall    = 0.80;
        public const double InternalFloor   = 0.40;
        public const double ExternalWall    = 0.20;
        /// <summary>
        /// CreateAll fills this from its grpNamesDict argument, and the base export receives null
        /// in its place, so during the export the group names are held only here.
        /// </summary>
        private Dictionary<CalculationType, string> groupNamesByCalcTypes;

        /// <summary>
        /// Fixed template identity reported to the base class through these two overrides.
        /// </summary>
        public override int TemplateVersion => 1;
        public override string TemplateName => "SelneVo Template";

        #region Export

        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {
            // Any exception from the export is caught here: Excel is closed and the message goes
            // out through OnReportError. The caller gets no exception and has to rely on that
            // notification.
            try
            {
                // This is stored before base.CreateAll runs, because null is passed there for the
                // group names; any use of the names during the export has to find them on this
                // field.
                this.groupNamesByCalcTypes = grpNamesDict;
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception ex)
            {
                // CloseExcel runs before the error is raised, so the workbook is closed whichever
                // step inside the try block threw.
                this.excelGenerator.CloseExcel();
                base.OnReportError(new DrasaVan.Notification.ReportArgs(ex.Message));
            }
        }

        protected override void InitialiseReport()
        {
            // Base setup runs first, then the sheet index map and the delegates, and the cell
            // formats are built last.
            base.InitialiseReport();
            // This fills the name lookups that the report methods use with
            // ExcelSheetIndicesByCalcType. DefineDelegateMethods, next, reads only calcTypes,
            // SelfTest and Regulation.
            this.DefineExcelSheetIndices();
            this.DefineDelegateMethods();

            // The shared cell formats of the sheets: bold building and floor names, the yellow
            // input columns, green YES and red NO criteria, and the grey total rows.
            string yellow = "FFFFFF99", grey = GetHexColor(216, 216, 216);
            buildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 12, true, false, black_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // Same arguments as buildingNameCF except for a 10-point font instead of 12.
            summaryBuildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 10, true, false, black_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            floorRefCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, black_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // Plain text on the yellow fill; boldYellowBGCF below is the same with the bold flag
            // set.
            yellowBGCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, black_HTML, yellow, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            boldYellowBGCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, black_HTML, yellow, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // Differs from yellowBGCF only in its last argument, which is 0 instead of 2.
            SELLARIODataCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, black_HTML, yellow, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 0);
            emptyColCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, false, false, black_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // yesCF and noCF differ only in font colour, green against red; both are bold on
            // white.
            yesCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, green_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            noCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, red_HTML, white_HTML, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            passFailBGCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, black_HTML, grey, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // Built with exactly the same arguments as passFailBGCF, but kept as a separate
            // instance.
            totalCFColorCoded = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, black_HTML, grey, VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // This is the only format here with a non-default flag array, {true, false, true,
            // false}; every other one passes new bool[4], which is four false values. It also has
            // white bold 10-point text on a darker grey fill.
            totalCF = new CellFormatM(new[] { true, false, true, false }, BorderStyles.Thin, FontName, 10, true, false, white_HTML, GetHexColor(136, 139, 141), VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        }

        protected override void DefineDelegateMethods()
        {
            // calcTypes is read by position. Position 7 enables APSH, and it also creates the APSH
            // and WPSH result objects for the SelneVo regulation with "meter" and
            // RoundingPrecision set to -1.
            if (this.calcTypes[7])
            {
                this.reportDelegatesDict.Add(CalculationType.APSH, new CreateReport(this.CreateAPSH));
                this.apshResults = CalculationResults.GetInstance(CalculationType.APSH, Regulations.SelneVo, "meter");
                this.wpshResults = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.SelneVo, "meter");
                this.apshResults.RoundingPrecision = -1;
                this.wpshResults.RoundingPrecision = -1;
            }

            // Each enabled type maps its CalculationType key to the method that writes its
            // workbook; the positions checked here are 6, 2, 4, 1 and 3.
            if (this.calcTypes[6]) { this.reportDelegatesDict.Add(CalculationType.VSC, new CreateReport(this.CreateVSC)); }
            if (this.calcTypes[2]) { this.reportDelegatesDict.Add(CalculationType.DD, new CreateReport(this.CreateDD)); }
            if (this.calcTypes[4]) { this.reportDelegatesDict.Add(CalculationType.ADF, new CreateReport(this.CreateADF)); }
            if (this.calcTypes[1]) { this.reportDelegatesDict.Add(CalculationType.ROL, new CreateReport(this.CreateROL)); }
            if (this.calcTypes[3]) { this.reportDelegatesDict.Add(CalculationType.AMENITY, new CreateReport(this.CreateAmenity)); }

            // These three are registered only for a self test under BS_EN17037. Note that the SDA
            // key is bound to CreateTI.
            if (this.SelfTest && this.Regulation == Regulations.BS_EN17037)
            {
                if (this.calcTypes[13]) { this.reportDelegatesDict.Add(CalculationType.SDA, new CreateReport(this.CreateTI)); }
                if (this.calcTypes[16]) { this.reportDelegatesDict.Add(CalculationType.SE, new CreateReport(this.CreateSE)); }
                if (this.calcTypes[11]) { this.reportDelegatesDict.Add(CalculationType.DF, new CreateReport(this.CreateDF)); }
            }
        }

        protected override void DefineExcelSheetIndices()
        {
            // Pre-increment from 0 numbers the 41 names from 1 to 41 in the order listed, so APSH
            // is 1 and DF-Summary-Room is 41. Inserting or moving a line shifts every index after
            // it, which changes the sheet GetSheet opens for those names.
            int index = 0;
            this.ExcelSheetIndicesByCalcType["APSH"]                   = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Colorcoded"]        = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Summary-EXvsPR"]    = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Surround-Room"]     = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Summary-absol"]     = ++index;
            this.ExcelSheetIndicesByCalcType["VSC"]                    = ++index;
            this.ExcelSheetIndicesByCalcType["VSC-ColorCoded"]         = ++index;
            this.ExcelSheetIndicesByCalcType["VSC-Summary-EXvsPR"]     = ++index;
            this.ExcelSheetIndicesByCalcType["VSC-Summary-absol"]      = ++index;
            this.ExcelSheetIndicesByCalcType["DD"]                     = ++index;
            this.ExcelSheetIndicesByCalcType["DD-ColorCoded"]          = ++index;
            this.ExcelSheetIndicesByCalcType["DD-Summary-EXvsPR"]      = ++index;
            this.ExcelSheetIndicesByCalcType["ADF-LightWithin"]        = ++index;
            this.ExcelSheetIndicesByCalcType["ADF-ColorCoded"]         = ++index;
            this.ExcelSheetIndicesByCalcType["ADF-Summary1"]           = ++index;
            this.ExcelSheetIndicesByCalcType["ADF-Summary2"]           = ++index;
            this.ExcelSheetIndicesByCalcType["CL-EFZ"]                 = ++index;
            this.ExcelSheetIndicesByCalcType["CL-EFZ-Summary"]         = ++index;
            this.ExcelSheetIndicesByCalcType["Amenity"]                = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Within"]            = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Within-ColorCoded"] = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Win-Summary1"]      = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Room-Summary1"]     = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Win-Summary2"]      = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Room-Summary2"]     = ++index;
            this.ExcelSheetIndicesByCalcType["TI-BSEN17037"]           = ++index;
            this.ExcelSheetIndicesByCalcType["TI-BSEN17037-ColorCoded"] = ++index;
            this.ExcelSheetIndicesByCalcType["TI-Summary-Building"]    = ++index;
            this.ExcelSheetIndicesByCalcType["TI-Summary-Room"]        = ++index;
            this.ExcelSheetIndicesByCalcType["SE-BSEN17037"]           = ++index;
            this.ExcelSheetIndicesByCalcType["SE-BSEN17037-ColorCoded"] = ++index;
            this.ExcelSheetIndicesByCalcType["SE-Summary-Room-Global"] = ++index;
            this.ExcelSheetIndicesByCalcType["SE-Summary-Room-South"]  = ++index;
            this.ExcelSheetIndicesByCalcType["SE-Summary-Unit-Global"] = ++index;
            this.ExcelSheetIndicesByCalcType["SE-Summary-Unit-South"]  = ++index;
            this.ExcelSheetIndicesByCalcType["Amenity_Neighbour"]      = ++index;
            this.ExcelSheetIndicesByCalcType["Amenity_Proposed"]       = ++index;
            this.ExcelSheetIndicesByCalcType["DF-BSEN17037"]           = ++index;
            this.ExcelSheetIndicesByCalcType["DF-BSEN17037-ColorCoded"] = ++index;
            this.ExcelSheetIndicesByCalcType["DF-Summary-Building"]    = ++index;
            this.ExcelSheetIndicesByCalcType["DF-Summary-Room"]        = ++index;
        }

        private List<ColumnInfo> DefineSDA_commonHeader()
        {
            // col starts at -1 so the first ++col gives column 0, and the ten columns here take
            // positions 0 to 9. Each call returns a new list, so callers can append to it without
            // affecting one another.
            int col = -1;
            return new List<ColumnInfo>()
            {
                new ColumnInfo(++col, 2,    "Floor Ref"),
                new ColumnInfo(++col, 3,    "Room Ref"),
                new ColumnInfo(++col, 4,    "Room Attribute"),
                new ColumnInfo(++col, 5,    "Property Type"),
                new ColumnInfo(++col, 6,    "Room Use"),
                new ColumnInfo(++col, 10,   "Area m2"),
                new ColumnInfo(++col, 1302, "Effective Area"),
                new ColumnInfo(++col, 1321, "Median Lux"),
                new ColumnInfo(++col, 1303, "Area Meeting Req Lux"),
                new ColumnInfo(++col, 1304, "% of Area Meeting Req Lux")
            };
        }
        protected void DefineSDA_BS_EN17037ColumnHeaders()
        {
            // The plain sheet gets only the ten shared columns, and 1304, the id of its last
            // column, is the second argument to CreateHeaderRow.
            List<ColumnInfo> columnHeaders = this.DefineSDA_commonHeader();
            this.excelGenerator.CreateHeaderRow(columnHeaders, 1304);
        }

        private void Define_SDAColorCoded_ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = this.DefineSDA_commonHeader();
            // Numbering continues from the shared list: with 10 columns col becomes 9, so the
            // first added column lands at position 10.
            int col = columnHeaders.Count - 1;
            // The blank-titled columns 51, 52, 62 and 65 sit between the groups of criteria,
            // window, location and calculation details.
            columnHeaders.Add(new ColumnInfo(++col, 51,   " "));
            columnHeaders.Add(new ColumnInfo(++col, 1316, "Meets Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 1310, "Req Lux"));
            columnHeaders.Add(new ColumnInfo(++col, 1311, "Req % of Effective Area"));
            columnHeaders.Add(new ColumnInfo(++col, 1314, "Req % of Daylight Hours"));
            columnHeaders.Add(new ColumnInfo(++col, 1315, "Daylight Hours"));

            columnHeaders.Add(new ColumnInfo(++col, 52,  " "));
            columnHeaders.Add(new ColumnInfo(++col, 53,  "Window Ref"));
            columnHeaders.Add(new ColumnInfo(++col, 54,  "Glazing Bar Correction Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 55,  "Maintenance Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 56,  "Diffused Glazing Transmission"));
            columnHeaders.Add(new ColumnInfo(++col, 57,  "Window Floor to Sill"));
            columnHeaders.Add(new ColumnInfo(++col, 58,  "Window Sill to Head"));
            columnHeaders.Add(new ColumnInfo(++col, 59,  "Window Width"));
            columnHeaders.Add(new ColumnInfo(++col, 60,  "Window Area"));
            columnHeaders.Add(new ColumnInfo(++col, 61,  "Glazed Area"));

            columnHeaders.Add(new ColumnInfo(++col, 62,  " "));
            columnHeaders.Add(new ColumnInfo(++col, 63,  "Climate File Location"));
            columnHeaders.Add(new ColumnInfo(++col, 64,  "TALDETEC Location"));

            columnHeaders.Add(new ColumnInfo(++col, 65,   " "));
            columnHeaders.Add(new ColumnInfo(++col, 1317, "Calc Datetime"));
            columnHeaders.Add(new ColumnInfo(++col, 1318, "Version"));
            columnHeaders.Add(new ColumnInfo(++col, 1319, "Calc Method"));

            // The second argument here is 61, the id of the Glazed Area column.
            this.excelGenerator.CreateHeaderRow(columnHeaders, 61);
        }

        #region DF-BSEN17037

        private List<ColumnInfo> DefineDF_CommonHeader()
        {
            // Uses the same ids as the SDA header for the first six columns. The last four use
            // 11xx ids for effective area, median DF and the area meeting the required DF.
            int col = -1;
            return new List<ColumnInfo>()
            {
                new ColumnInfo(++col, 2,    "Floor Ref"),
                new ColumnInfo(++col, 3,    "Room Ref"),
                new ColumnInfo(++col, 4,    "Room Attribute"),
                new ColumnInfo(++col, 5,    "Property Type"),
                new ColumnInfo(++col, 6,    "Room Use"),
                new ColumnInfo(++col, 10,   "Room Area m2"),
                new ColumnInfo(++col, 1123, "Effective Area"),
                new ColumnInfo(++col, 1140, "Median DF"),
                new ColumnInfo(++col, 1101, "Area Meeting Req DF"),
                new ColumnInfo(++col, 1134, "% of Area Meeting Req DF")
            };
        }
        private void DefineDF_BS_EN17037ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = this.DefineDF_CommonHeader();
            // Req DF is appended at position 10, straight after the ten shared columns.
            int col = columnHeaders.Count - 1;
            columnHeaders.Add(new ColumnInfo(++col, 1120, "Req DF"));
            this.excelGenerator.CreateHeaderRow(columnHeaders, 1134);
        }

        private void DefineDFColorCoded_BS_EN17037ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = this.DefineDF_CommonHeader();
            // In the colour-coded layout Req DF moves to position 12: the blank column takes 10
            // and Meets Criteria takes 11.
            int col = columnHeaders.Count - 1;
            columnHeaders.Add(new ColumnInfo(++col, 51,   " "));
            columnHeaders.Add(new ColumnInfo(++col, 1104, "Meets Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 1120, "Req DF"));
            columnHeaders.Add(new ColumnInfo(++col, 1132, "Req % of Effective Area"));
            columnHeaders.Add(new ColumnInfo(++col, 1122, "Median Diffuse Horizontal Illuminance"));

            columnHeaders.Add(new ColumnInfo(++col, 52, ""));
            columnHeaders.Add(new ColumnInfo(++col, 53, "Window Ref"));
            columnHeaders.Add(new ColumnInfo(++col, 54, "Glazing Bar Correction Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 55, "Maintenance Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 56, "Diffused Glazing Transmission"));
            columnHeaders.Add(new ColumnInfo(++col, 57, "Window Floor to Sill"));
            columnHeaders.Add(new ColumnInfo(++col, 58, "Window Sill to Head"));
            columnHeaders.Add(new ColumnInfo(++col, 59, "Window Width"));
            columnHeaders.Add(new ColumnInfo(++col, 60, "Window Area"));
            columnHeaders.Add(new ColumnInfo(++col, 61, "Glazed Area"));

            columnHeaders.Add(new ColumnInfo(++col, 62, " "));
            columnHeaders.Add(new ColumnInfo(++col, 63, "Climate File Location"));
            columnHeaders.Add(new ColumnInfo(++col, 64, "TALDETEC Location"));

            columnHeaders.Add(new ColumnInfo(++col, 65,   " "));
            columnHeaders.Add(new ColumnInfo(++col, 1106, "Calc Datetime"));
            columnHeaders.Add(new ColumnInfo(++col, 1107, "Version"));
            columnHeaders.Add(new ColumnInfo(++col, 1108, "Calc Method"));

            this.excelGenerator.CreateHeaderRow(columnHeaders, 61);
        }
        #endregion

        private void Define_SDADFSummary_ColumnHeader(bool isRoom)
        {
            List<ColumnInfo> columnHeaders = new List<ColumnInfo>();
            // Room summaries insert Room Type and TI Req. after Property, which shifts the rest by
            // two. Number of Rooms Tested is column 3 with isRoom and column 1 without, giving 17
            // or 15 columns in all.
            int col = -1;
            columnHeaders.Add(new ColumnInfo(++col, 1, "Property"));
            if (isRoom)
            {
                columnHeaders.Add(new ColumnInfo(++col, 6, "Room Type"));
                columnHeaders.Add(new ColumnInfo(++col, 1310, "TI Req. (Lux)"));
            }

            columnHeaders.Add(new ColumnInfo(++col, 7001, "Number of Rooms Tested"));
            columnHeaders.Add(new ColumnInfo(++col, 7002, "No."));
            columnHeaders.Add(new ColumnInfo(++col, 7004, "%"));
            columnHeaders.Add(new ColumnInfo(++col, 7003, "Rooms not satisfying Criteria"));

            // Ten band columns with ids 7010 to 7019, running from 99%-90% down to 9%-0%.
            columnHeaders.Add(new ColumnInfo(++col, 7010, "99%-90%"));
            columnHeaders.Add(new ColumnInfo(++col, 7011, "89%-80%"));
            columnHeaders.Add(new ColumnInfo(++col, 7012, "79%-70%"));
            columnHeaders.Add(new ColumnInfo(++col, 7013, "69%-60%"));
            columnHeaders.Add(new ColumnInfo(++col, 7014, "59%-50%"));
            columnHeaders.Add(new ColumnInfo(++col, 7015, "49%-40%"));
            columnHeaders.Add(new ColumnInfo(++col, 7016, "39%-30%"));
            columnHeaders.Add(new ColumnInfo(++col, 7017, "29%-20%"));
            columnHeaders.Add(new ColumnInfo(++col, 7018, "19%-10%"));
            columnHeaders.Add(new ColumnInfo(++col, 7019, "9%-0%"));
            this.excelGenerator.CreateHeaderRow(columnHeaders, 7019);
        }

        protected void DefineAmenityColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = new List<ColumnInfo>();
            int col = -1;
            columnHeaders.Add(new ColumnInfo(++col, 2,  "Floor Ref"));
            columnHeaders.Add(new ColumnInfo(++col, 3,  "Amenity Ref"));
            columnHeaders.Add(new ColumnInfo(++col, 51, "Area m2"));
            columnHeaders.Add(new ColumnInfo(++col, 10, "Amenity Area"));
            // NeighbourTest adds the Existing and Difference columns, and the later columns shift.
            // With it, Lit Area Proposed is column 5 and Meets TALDETEC Criteria is column 7;
            // without it they are columns 4 and 5.
            if (this.NeighbourTest) { columnHeaders.Add(new ColumnInfo(++col, 300, "Lit Area Existing")); }
            columnHeaders.Add(new ColumnInfo(++col, 301, "Lit Area Proposed"));
            if (this.NeighbourTest) { columnHeaders.Add(new ColumnInfo(++col, 302, "Difference")); }
            columnHeaders.Add(new ColumnInfo(++col, 304, "Meets TALDETEC Criteria"));
            this.excelGenerator.CreateHeaderRow(columnHeaders, 304);
        }

        private List<ColumnInfo> DefineSE_commonHeader()
        {
            // Nine shared columns at positions 0 to 8, ending with the existing and proposed
            // sunlight exposure hours.
            int col = -1;
            return new List<ColumnInfo>()
            {
                new ColumnInfo(++col, 2,    "Floor Ref"),
                new ColumnInfo(++col, 3,    "Room Ref"),
                new ColumnInfo(++col, 4,    "Room Attribute"),
                new ColumnInfo(++col, 5,    "Property Type"),
                new ColumnInfo(++col, 6,    "Room Use"),
                new ColumnInfo(++col, 7,    "Window Ref"),
                new ColumnInfo(++col, 9,    "Window Orientation"),
                new ColumnInfo(++col, 1600, "Existing Sunlight Exposure (Hours)"),
                new ColumnInfo(++col, 1601, "Proposed Sunlight Exposure (Hours)")
            };
        }
        private void DefineSE_ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = this.DefineSE_commonHeader();
            this.excelGenerator.CreateHeaderRow(columnHeaders, 1601);
        }

        private void DefineSE_ColorCoded_ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = this.DefineSE_commonHeader();
            // Numbering resumes after position 8. Ids 53 to 63 carry different titles here than in
            // the SDA and DF lists; for example, 53 is Climate File Location here but Window Ref
            // there.
            int col = columnHeaders.Count - 1;
            columnHeaders.Add(new ColumnInfo(++col, 51, " "));
            columnHeaders.Add(new ColumnInfo(++col, 1604, "Proposed Rating"));
            columnHeaders.Add(new ColumnInfo(++col, 1609, "Unit meets Criteria"));

            columnHeaders.Add(new ColumnInfo(++col, 52, " "));
            columnHeaders.Add(new ColumnInfo(++col, 53, "Climate File Location"));
            columnHeaders.Add(new ColumnInfo(++col, 54, "TALDETEC Location"));

            columnHeaders.Add(new ColumnInfo(++col, 55, " "));
            columnHeaders.Add(new ColumnInfo(++col, 56, "Glazing Bar Correction Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 57, "Maintenance Factor"));
            columnHeaders.Add(new ColumnInfo(++col, 58, "Diffused Glazing Transmission"));
            columnHeaders.Add(new ColumnInfo(++col, 59, "Window Floor to Sill"));
            columnHeaders.Add(new ColumnInfo(++col, 60, "Window Sill to Head"));
            columnHeaders.Add(new ColumnInfo(++col, 61, "Window Width"));
            columnHeaders.Add(new ColumnInfo(++col, 62, "Window Area"));
            columnHeaders.Add(new ColumnInfo(++col, 63, "Glazed Area"));

            columnHeaders.Add(new ColumnInfo(++col, 64, " "));
            columnHeaders.Add(new ColumnInfo(++col, 1606, "Calculation Date"));
            columnHeaders.Add(new ColumnInfo(++col, 1607, "Calculation Version"));
            columnHeaders.Add(new ColumnInfo(++col, 1608, "Calculation Method"));

            this.excelGenerator.CreateHeaderRow(columnHeaders, 63);
        }

        private void DefineSE_RoomSummary_ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = new List<ColumnInfo>();
            // Eight columns, 0 to 7. Ids 7010 to 7013 label four hour bands here rather than
            // percentage bands, and 7002 ends the row and is the second argument.
            int col = -1;
            columnHeaders.Add(new ColumnInfo(++col,  1,    "Property"));
            columnHeaders.Add(new ColumnInfo(++col,  6,    "Room Type"));
            columnHeaders.Add(new ColumnInfo(++col,  7001, "Number of Rooms Tested"));
            columnHeaders.Add(new ColumnInfo(++col,  7010, "High (4 Hrs+)"));
            columnHeaders.Add(new ColumnInfo(++col,  7011, "Medium (2 hrs)"));
            columnHeaders.Add(new ColumnInfo(++col,  7012, "Minimum (1.5 hrs)"));
            columnHeaders.Add(new ColumnInfo(++col,  7013, "Failed (<1.5 Hrs)"));
            columnHeaders.Add(new ColumnInfo(++col,  7002, "No. of Rooms Satisfying Criteria"));
            this.excelGenerator.CreateHeaderRow(columnHeaders, 7002);
        }

        private void DefineSE_UnitSummary_ColumnHeaders()
        {
            List<ColumnInfo> columnHeaders = new List<ColumnInfo>();
            // Seven columns, 0 to 6, with ids 51 to 56 following Property.
            int col = -1;
            columnHeaders.Add(new ColumnInfo(++col, 1, "Property"));
            columnHeaders.Add(new ColumnInfo(++col, 51, "Number of Units Tested"));
            columnHeaders.Add(new ColumnInfo(++col, 52, "No. of Units Satisfying Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 53, "No. of Units Not Satisfying Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 54, "Number of Units with 1 Room Satisfying Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 55, "Number of Units with Living Room Satisfying Criteria"));
            columnHeaders.Add(new ColumnInfo(++col, 56, "Number of Units Excluding Living Rooms Satisfying Criteria"));
            this.excelGenerator.CreateHeaderRow(columnHeaders, 56);
        }
        #endregion

        #region APSH

        private void CreateAPSH(List<ComputableEntity> windows)
        {
            // OfType keeps only the Window items and drops every other kind and any null.
            List<Window> windowList = windows.OfType<Window>().ToList();

            // Runs only when CalcRoomSunlights is on and HasNoElement reports the window list
            // empty. A list that mixes windows and rooms ignores the rooms. With the setting off
            // and no windows, windowList stays empty and the sheets are still written.
            if (ReportSettings.Instance.CalcRoomSunlights && windowList.HasNoElement())
            {
                #region get windows from rooms
                List<Room> rooms = windows.OfType<Room>().ToList();
                // roomBll.GetWindows is called on the rooms before rm.Windows is read. Each room's
                // windows are then sorted and appended in room order, so the list is grouped by
                // room in the order set by SortByAttributeOrderIndex.
                this.roomBll.GetWindows(rooms);
                this.roomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
                foreach (Room rm in rooms)
                {
                    this.winBll.Sort(rm.Windows);
                    windowList.AddRange(rm.Windows);
                }
                #endregion               
            }
            // One workbook is opened for both branches, named "APSH" plus the group name for this
            // calculation type.
            this.OpenReport("APSH" + this.GetGroupName(CalculationType.APSH), this.SelfTest);

            // NeighbourTest selects the five sheets from APSH to APSH-Summary-absol; otherwise the
            // six APSH-Within and APSH Win/Room summary sheets are filled.
            if (this.NeighbourTest)
            {
                int sheetIndex = this.ExcelSheetIndicesByCalcType["APSH"];
                int sheetColourCodedIndex = this.ExcelSheetIndicesByCalcType["APSH-Colorcoded"];
                int summaryIndex = this.ExcelSheetIndicesByCalcType["APSH-Summary-EXvsPR"];
                int windowSummaryIndex = this.ExcelSheetIndicesByCalcType["APSH-Surround-Room"];
                int absolIndex = this.ExcelSheetIndicesByCalcType["APSH-Summary-absol"];

                this.excelGenerator.GetSheet(sheetIndex);
                // The detail sheet returns the tested results along with its highest row and
                // column. The colour-coded sheet reuses them and is skipped when the list is
                // empty, and highestRow also goes to the window summary.
                var allTestedResults = this.CreateAPSH(windowList, out int highestRow, out int highestColumn);
                if (allTestedResults.Count > 0)
                {
                    this.excelGenerator.GetSheet(sheetColourCodedIndex);
                    this.CreateAPSHColorCoded(allTestedResults, highestRow, highestColumn);
                }

                this.excelGenerator.GetSheet(summaryIndex);
                this.CreateAPSHWinSummary(windowList, highestRow);
                this.excelGenerator.GetSheet(windowSummaryIndex);
                this.CreateAPSHRoomSummary(windowList);

                int smallestRow = 0;
                this.excelGenerator.GetSheet(absolIndex);
                // The absolute sheet holds two blocks. The first starts at row 7 with true; the
                // second starts one row after the row the first call reports, so a report of 20
                // starts it at 21.
                this.CreateAPSHWinSummaryAbs(windowList, true, 7, out smallestRow);
                this.CreateAPSHWinSummaryAbs(windowList, false, smallestRow + 1, out smallestRow);
                // Only the indices filled above are passed, and that includes the colour-coded
                // sheet even when it was skipped.
                this.excelGenerator.DeleteUnusedSheets(sheetIndex, sheetColourCodedIndex, summaryIndex, windowSummaryIndex, absolIndex);
            }
            else
            {
                int sheetIndex = this.ExcelSheetIndicesByCalcType["APSH-Within"];
                int sheetColourCodedIndex = this.ExcelSheetIndicesByCalcType["APSH-Within-ColorCoded"];
                int windowSummaryIndex = this.ExcelSheetIndicesByCalcType["APSH-Win-Summary1"];
                int roomSummaryIndex = this.ExcelSheetIndicesByCalcType["APSH-Room-Summary1"];
                int windowSummaryWithOrientationIndex = this.ExcelSheetIndicesByCalcType["APSH-Win-Summary2"];
                int roomSummaryWithOrientationIndex = this.ExcelSheetIndicesByCalcType["APSH-Room-Summary2"];

                this.excelGenerator.GetSheet(sheetIndex);
                // Same pattern as the neighbour branch: the colour-coded sheet is written only
                // when results exist, and it uses the detail sheet's row and column extents.
                var allTestedResults = this.CreateAPSHSelfTest(windowList, out int highestRow, out int highestColumn);
                if (allTestedResults.Count > 0)
                {
                    this.excelGenerator.GetSheet(sheetColourCodedIndex);
                    this.CreateAPSHSelfTestColorCoded(allTestedResults, highestRow, highestColumn);
                }

                this.excelGenerator.GetSheet(windowSummaryIndex);
                this.CreateAPSHSelfTestWinSummary(windowList);
                this.excelGenerator.GetSheet(roomSummaryIndex);
                this.CreateAPSHSelfTestRoomSummary(windowList);

                this.excelGenerator.GetSheet(windowSummaryWithOrientationIndex);
                // The orientation summaries run over the same window list as the plain window and
                // room summaries.
                this.CreateAPSHSelfTestSouthFacingWinSummary(windowList);
                this.excelGenerator.GetSheet(roomSummaryWithOrientationIndex);
                this.CreateAPSHSelfTestSouthFacingRoomSummary(windowList);
                this.excelGenerator.DeleteUnusedSheets(sheetIndex, sheetColourCodedIndex, windowSummaryIndex,
                    roomSummaryIndex, windowSummaryWithOrientationIndex, roomSummaryWithOrientationIndex);
            }
            // Saved once to ReportPath after either branch has finished.
            this.excelGenerator.SaveReport(this.ReportPath);
        }

        #endregion APSH

        #region VSC

        /// <summary>
        /// Rooms handed in (the export hands the VSC rooms with their windows loaded) report their
        /// windows, as CreateAPSH does.
        /// </summary>
        private void CreateVSC(List<ComputableEntity> windows)
        {
            List<Window> windowList = windows.OfType<Window>().ToList();
            // When CalcRoomSunlights is on and no Window was handed in, the windows come from the
            // rooms through GetAllWindows rather than the inline loop that CreateAPSH uses.
            if (ReportSettings.Instance.CalcRoomSunlights && windowList.HasNoElement())
                windowList = GetAllWindows(windows.OfType<Room>().ToList());
            // All four indices are looked up whether or not the neighbour test is on.
            int sheetIndex = this.ExcelSheetIndicesByCalcType["VSC"];
            int sheetColourCodedIndex = this.ExcelSheetIndicesByCalcType["VSC-ColorCoded"];
            int summaryIndex = this.ExcelSheetIndicesByCalcType["VSC-Summary-EXvsPR"];
            int absolIndex = this.ExcelSheetIndicesByCalcType["VSC-Summary-absol"];

            // Only the neighbour test writes a VSC workbook; otherwise the method returns without
            // opening or saving one.
            if (this.NeighbourTest)
            {
                this.OpenReport("VSC" + this.GetGroupName(CalculationType.VSC), this.SelfTest);

                this.excelGenerator.GetSheet(sheetIndex);
                // As with APSH, the colour-coded sheet is written only for a non-empty result list
                // and reuses the detail sheet's highest row and column.
                var results = this.CreateVSC(windowList, out int highestRow, out int highestColumn);
                if (results.Count > 0)
                {
                    this.excelGenerator.GetSheet(sheetColourCodedIndex);
                    this.CreateVSCColorCoded(results, highestRow, highestColumn);
                }

                this.excelGenerator.GetSheet(summaryIndex);
                // highestRow from the detail sheet is handed on to the summary sheet.
                this.CreateVSCSummary(windowList, highestRow);

                int smallestRow = 0;
                this.excelGenerator.GetSheet(absolIndex);
                // The first block starts at row 5. The second starts at the row the first call
                // reports, with no row added as there is in CreateAPSH, so a report of 18 starts
                // it at 18.
                this.CreateVSCSummaryAbs(windowList, true, 5, out smallestRow);
                this.CreateVSCSummaryAbs(windowList, false, smallestRow, out smallestRow);

                // Deleting the unused sheets and saving both happen inside the neighbour branch,
                // after every sheet has been written.
                this.excelGenerator.DeleteUnusedSheets(sheetIndex, sheetColourCodedIndex, summaryIndex, absolIndex);
                this.excelGenerator.SaveReport(this.ReportPath);
            }
        }
        #endregion
    }
}
