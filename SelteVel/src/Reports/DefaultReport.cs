/*
 * Builds the default Excel workbook for a set of calculation results, on top of ExcelBase.
 * CreateAll stores the caller's group names in a field, hands the entities to the base export, and
 * turns any exception into a closed workbook plus an error event. InitialiseReport runs the base
 * initialisation, registers one sheet-building delegate per selected calculation type in
 * reportDelegatesDict, numbers every worksheet key in ExcelSheetIndicesByCalcType, then caches the
 * floor-name merge setting. The column-header methods each lay out one sheet's columns as
 * ColumnInfo entries and pass them to excelGenerator.CreateHeaderRow with a key field id. In
 * self-test, some of them also mark the existing-condition columns as hidden.
 */
using System;
using System.Collections.Generic;

using DrasaVan.Notification;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;
using static BridaNex.Helper;


namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        #region Fields
        /// <summary>
        /// Holds the caller's dictionary by reference, as assigned in CreateAll, so later changes
        /// the caller makes to that dictionary are seen here. It stays null until CreateAll runs,
        /// and it is null if the caller passes null.
        /// </summary>
        private Dictionary<CalculationType, string> groupNamesByCalcTypes;
        /// <summary>
        /// False by default. It takes its real value only in InitialiseReport, so code that reads
        /// it before initialisation sees false whatever the settings say.
        /// </summary>
        protected bool mergeFloorNameRows;
        private string _existingColor;
        private string _proposedColor;
        private ReportGenerator.CellFormatM greyBackGroundCF0;
        protected ReportGenerator.CellFormatM greyBackGroundCF1;
        private ReportGenerator.CellFormatM greyBackGroundCF2;
        protected ReportGenerator.CellFormatM greyBackGroundCF9;
        private ReportGenerator.CellFormatM greyBackGroundCF10;
        protected string HeaderFillColor;
        protected string HeaderFontName;
        protected string HeaderFontColor;
        protected bool IsHeaderFontChanged;
        protected int rolStartRow;
        protected bool outlineTotalEfzCells;
        protected bool extraRowAfterTotalEfzCells;
        protected ReportGenerator.CellFormatM rolExistingRatioCF;
        protected ReportGenerator.CellFormatM rolProposedRatioCF;
        protected ReportGenerator.CellFormatM rolTotalEfzCF;
        protected ReportGenerator.CellFormatM rolNormalFieldCF;
        #endregion

        #region Overrides
        /// <summary>
        /// Returns the same constant on every access, so every DefaultReport and any subclass that
        /// does not override it names one template.
        /// </summary>
        public override string TemplateName
        {
            get
            {
                return "SELLARIO Excel Template";
            }
        }

        /// <summary>
        /// The group names are stored before the base call because the sheet builders read them
        /// from this field; the base method receives null for that argument.
        /// </summary>
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict,
            bool selfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {
            try
            {
                // This assignment sits inside the try, before the base call. If the base export
                // throws, the field still holds the new dictionary, and the error path below runs.
                this.groupNamesByCalcTypes = grpNamesDict;
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception ex)
            {
                // The workbook is closed before the event is raised, so error handlers run with
                // Excel already closed. If CloseExcel itself throws, that exception leaves this
                // catch block and OnReportError is not called.
                excelGenerator.CloseExcel();
                // Only the message text reaches the event; the exception type and stack trace are
                // dropped. The exception is not rethrown, so callers of CreateAll learn of the
                // failure only through this event.
                OnReportError(new ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// DefineDelegateMethods relies on calcTypes, so base.InitialiseReport must run first. The
        /// merge setting is read once per report, so later changes to ReportSettings do not affect
        /// a report in progress.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();

            DefineDelegateMethods();
            // Sheet indices are set through the indexer rather than Add, so running this step
            // again overwrites the same keys instead of throwing.
            DefineExcelSheetIndices();
            this.mergeFloorNameRows = ReportSettings.Instance.MergeFloorNameRows;
        }

        /// <summary>
        /// Registers a builder only for each calculation type flagged in calcTypes. The flags are
        /// indexed by the enum's integer value, so calcTypes must have an entry for every
        /// CalculationType used here.
        /// </summary>
        protected override void DefineDelegateMethods()
        {
            // VSC and APSH share one sheet builder, CreateVSCAPSH. Only one of
            // them is registered, VSC taking precedence, so the shared sheet is built
            // once even when both are selected; the APSH entities are then removed, so the
            // export's default pass does not build the same workbook again over this one.
            if (calcTypes[(int)CalculationType.VSC] || calcTypes[(int)CalculationType.APSH])
            {
                if (calcTypes[(int)CalculationType.VSC])
                {
                    // Dictionary.Add throws ArgumentException on a duplicate key, so this method
                    // must run only once against a given reportDelegatesDict unless the dictionary
                    // is cleared first.
                    reportDelegatesDict.Add(CalculationType.VSC, new CreateReport(CreateVSCAPSH));
                    // Remove returns false and does nothing if no APSH entry exists, so this line
                    // is harmless when only VSC entities were supplied.
                    entitiesByCalcType.Remove(CalculationType.APSH);
                }
                else
                    reportDelegatesDict.Add(CalculationType.APSH, new CreateReport(CreateVSCAPSH));
            }
            // Each remaining type is tested on its own, so any mix can be selected. For example,
            // with DD and ROL flagged true and all others false, exactly two entries are added: DD
            // mapped to CreateDD and ROL mapped to CreateROL.
            if (calcTypes[(int)CalculationType.DD])
                reportDelegatesDict.Add(CalculationType.DD, new CreateReport(CreateDD));
            if (calcTypes[(int)CalculationType.ADF])
                reportDelegatesDict.Add(CalculationType.ADF, new CreateReport(CreateADF));
            if (calcTypes[(int)CalculationType.DF])
                reportDelegatesDict.Add(CalculationType.DF, new CreateReport(CreateDF));
            if (calcTypes[(int)CalculationType.DI])
                reportDelegatesDict.Add(CalculationType.DI, new CreateReport(CreateDI));
            if (calcTypes[(int)CalculationType.SDA])
                reportDelegatesDict.Add(CalculationType.SDA, new CreateReport(CreateSDA));
            if (calcTypes[(int)CalculationType.ASE])
                reportDelegatesDict.Add(CalculationType.ASE, new CreateReport(CreateASE));
            if (calcTypes[(int)CalculationType.SE])
                reportDelegatesDict.Add(CalculationType.SE, new CreateReport(CreateSE));
            if (calcTypes[(int)CalculationType.View])
                reportDelegatesDict.Add(CalculationType.View, new CreateReport(CreateView));
            if (calcTypes[(int)CalculationType.UDI])
                reportDelegatesDict.Add(CalculationType.UDI, new CreateReport(CreateUDI));
            // ROL and ROLDF are separate flags with separate builders, CreateROL and CreateROL_DF,
            // so one can be produced without the other.
            if (calcTypes[(int)CalculationType.ROL])
                reportDelegatesDict.Add(CalculationType.ROL, new CreateReport(CreateROL));
            if (calcTypes[(int)CalculationType.AMENITY])
                reportDelegatesDict.Add(CalculationType.AMENITY, new CreateReport(CreateAmenity));
            if (calcTypes[(int)CalculationType.SGA])
                reportDelegatesDict.Add(CalculationType.SGA, new CreateReport(CreateSGA));
            // The key and builder names differ here: PartO maps to CreatePartO_SM, and further
            // down GlareCIE112004 maps to CreateGlareCIE.
            if (calcTypes[(int)CalculationType.PartO])
                reportDelegatesDict.Add(CalculationType.PartO, new CreateReport(CreatePartO_SM));
            if (calcTypes[(int)CalculationType.ROLDF])
                reportDelegatesDict.Add(CalculationType.ROLDF, new CreateReport(CreateROL_DF));
            if (calcTypes[(int)CalculationType.GlareCIE112004])
                reportDelegatesDict.Add(CalculationType.GlareCIE112004, new CreateReport(CreateGlareCIE));
        }

        protected override void DefineExcelSheetIndices()
        {
            int index = 0;
            // Indices are assigned in sequence with pre-increment, so the first sheet gets 1 and
            // each key below gets the next number. Inserting or reordering a line shifts every
            // later index.
            this.ExcelSheetIndicesByCalcType["VSC-APSH"] = ++index;
            // Worked numbers: VSC-APSH gets 1, VSC-Summary 2 and APSH-Summary 3. The keys are
            // plain strings, not CalculationType values, so a misspelt key silently creates a
            // separate entry instead of failing.
            this.ExcelSheetIndicesByCalcType["VSC-Summary"] = ++index;
            this.ExcelSheetIndicesByCalcType["APSH-Summary"] = ++index;

            // DD and DD-Summary take 4 and 5; ADF and its summary take 6 and 7 below.
            this.ExcelSheetIndicesByCalcType["DD"] = ++index;
            this.ExcelSheetIndicesByCalcType["DD-Summary"] = ++index;

            this.ExcelSheetIndicesByCalcType["ADF"] = ++index;
            this.ExcelSheetIndicesByCalcType["ADF-Summary"] = ++index;

            // ROL and ROL-Summary take 8 and 9, and Amenity takes 10.
            this.ExcelSheetIndicesByCalcType["ROL"] = ++index;
            this.ExcelSheetIndicesByCalcType["ROL-Summary"] = ++index;

            this.ExcelSheetIndicesByCalcType["Amenity"] = ++index;

            // The three DF variants take 11, 12 and 13, one per regulation-specific layout chosen
            // in DefineDF_ColumnHeaders.
            this.ExcelSheetIndicesByCalcType["DF-BREEAM"] = ++index;
            this.ExcelSheetIndicesByCalcType["DF-EN17037"] = ++index;
            this.ExcelSheetIndicesByCalcType["DF-BS_EN17037"] = ++index;

            // ASE gets 14, View-EN17037 15, SE 16 and DI 17.
            this.ExcelSheetIndicesByCalcType["ASE"] = ++index;

            this.ExcelSheetIndicesByCalcType["View-EN17037"] = ++index;

            this.ExcelSheetIndicesByCalcType["SE"] = ++index;
            this.ExcelSheetIndicesByCalcType["DI"] = ++index;

            // The four SDA variants take 18 to 21, UDI-EFA 22 and SGA 23.
            this.ExcelSheetIndicesByCalcType["SDA-EN17037"] = ++index;
            this.ExcelSheetIndicesByCalcType["SDA-BS_EN17037"] = ++index;
            this.ExcelSheetIndicesByCalcType["SDA-LEED"] = ++index;
            this.ExcelSheetIndicesByCalcType["SDA-EFA"] = ++index;

            this.ExcelSheetIndicesByCalcType["UDI-EFA"] = ++index;

            this.ExcelSheetIndicesByCalcType["SGA"] = ++index;

            // EN17037-Summary takes 24. The three keys that follow reuse 24, BREEAM-Summary takes
            // 25 and SE-Summary 26.
            this.ExcelSheetIndicesByCalcType["EN17037-Summary"] = ++index;
            // The standard-specific summary keys from here to EFA-Summary share one sheet index,
            // since only one regulation applies per run; BREEAM-Summary then moves on to the next
            // index.
            this.ExcelSheetIndicesByCalcType["BS_EN17037-Summary"] = index;
            this.ExcelSheetIndicesByCalcType["LEED-Summary"] = index;
            this.ExcelSheetIndicesByCalcType["EFA-Summary"] = index;
            this.ExcelSheetIndicesByCalcType["BREEAM-Summary"] = ++index;
            this.ExcelSheetIndicesByCalcType["SE-Summary"] = ++index;

            // The Part O sheets take 27, 28 and 29. Note the underscore in PartO_SM_Summary
            // against the hyphen in PartO-Target; lookups must use these exact strings.
            this.ExcelSheetIndicesByCalcType["PartO_SM"] = ++index;
            this.ExcelSheetIndicesByCalcType["PartO_SM_Summary"] = ++index;
            this.ExcelSheetIndicesByCalcType["PartO-Target"] = ++index;

            // The BREEAM View and SDA sheets take 30 and 31, even though their EN17037
            // counterparts sit much earlier in the sequence.
            this.ExcelSheetIndicesByCalcType["View-BREEAM"] = ++index;
            this.ExcelSheetIndicesByCalcType["SDA-BREEAM"] = ++index;

            // The glare sheets close the sequence at 32, 33 and 34, so the highest index is 34
            // while there are 37 keys, because of the three shared summary indices.
            this.ExcelSheetIndicesByCalcType["PotentialGlare"] = ++index;
            this.ExcelSheetIndicesByCalcType["VeilingLuminance"] = ++index;
            this.ExcelSheetIndicesByCalcType["PotentialGlareSummary"] = ++index;
        }
        #endregion

        #region DefineColumnHeaders Methods
        protected void DefineAmenityColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Each ColumnInfo takes a zero-based position, produced by pre-incrementing from -1,
            // plus a field id. The field id, not the position, is what CreateHeaderRow's second
            // argument and the hide list refer to.
            int col = -1;
            // Eleven columns occupy positions 0 to 10. Positions and ids diverge: "Meets TALDETEC
            // Criteria" sits at position 7 but has id 304. The first four ids are the same ones DD
            // uses for floor, reference, Area m2 and area.
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Amenity Ref"));
            headers.Add(new ColumnInfo(++col, 51, "Area m2"));
            headers.Add(new ColumnInfo(++col, 10, "Amenity Area"));
            headers.Add(new ColumnInfo(++col, 300, "Lit Area Existing"));
            headers.Add(new ColumnInfo(++col, 301, "Lit Area Proposed"));
            headers.Add(new ColumnInfo(++col, 302, "Pr/Ex"));
            headers.Add(new ColumnInfo(++col, 304, "Meets TALDETEC Criteria"));
            headers.Add(new ColumnInfo(++col, 306, "Calculation Date"));
            headers.Add(new ColumnInfo(++col, 307, "Version"));
            headers.Add(new ColumnInfo(++col, 308, "Method"));

            // 304 is the id of the "Meets TALDETEC Criteria" column and is passed as the header row's
            // key column.
            excelGenerator.CreateHeaderRow(headers, 304);

            // Self-test runs have no existing-condition values, so the existing lit area and the
            // Pr/Ex ratio derived from it are hidden. The columns stay in the sheet, so positions
            // are unchanged.
            if (SelfTest)
            {
                // A HashSet ignores a repeated id, so adding the same field twice hides it only
                // once. Hiding id 300 affects position 4 and hiding 302 affects position 6 in this
                // layout.
                HashSet<int> columnsToHide = new HashSet<int>();
                columnsToHide.Add(300);
                columnsToHide.Add(302);
                excelGenerator.AddColumnsToHide(columnsToHide);
            }
        }

        protected virtual void DefineADFColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Forty-two columns, positions 0 to 41. Ids are not in numeric order: 409 and 410 sit
            // at positions 11 and 12 ahead of 400, and Ratio (402) follows the required value
            // (403). Code that locates a column must use the id, not assume order.
            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 7, "Window Ref"));
            headers.Add(new ColumnInfo(++col, 429, "Glass Transmittance"));
            headers.Add(new ColumnInfo(++col, 430, "Maintenance Factor"));
            headers.Add(new ColumnInfo(++col, 431, "Glazed Area"));
            headers.Add(new ColumnInfo(++col, 432, "ClearSky Angle Existing"));
            headers.Add(new ColumnInfo(++col, 433, "ClearSky Angle Proposed"));
            headers.Add(new ColumnInfo(++col, 409, "Room Surface Area"));
            headers.Add(new ColumnInfo(++col, 410, "Avg Surface Refl"));
            headers.Add(new ColumnInfo(++col, 434, "Below WP Factor"));
            headers.Add(new ColumnInfo(++col, 400, "ADF Existing"));
            headers.Add(new ColumnInfo(++col, 401, "ADF Proposed"));
            headers.Add(new ColumnInfo(++col, 403, "ADF Required Value"));
            headers.Add(new ColumnInfo(++col, 402, "Ratio"));
            headers.Add(new ColumnInfo(++col, 404, "Meets Criteria"));
            // This column carries field 51 with an empty caption.
            headers.Add(new ColumnInfo(++col, 51, ""));
            headers.Add(new ColumnInfo(++col, 411, "Existing SC"));
            headers.Add(new ColumnInfo(++col, 412, "Proposed SC"));
            headers.Add(new ColumnInfo(++col, 413, "ADF Method"));
            headers.Add(new ColumnInfo(++col, 414, "Floor Reflectance"));
            headers.Add(new ColumnInfo(++col, 415, "Ceiling Reflectance"));
            headers.Add(new ColumnInfo(++col, 416, "Wall Reflectance"));
            headers.Add(new ColumnInfo(++col, 417, "Area Weighted Avg Reflectance"));
            headers.Add(new ColumnInfo(++col, 418, "Ceiling Height"));
            headers.Add(new ColumnInfo(++col, 419, "Floor Area"));
            headers.Add(new ColumnInfo(++col, 420, "Perimeter"));
            headers.Add(new ColumnInfo(++col, 425, "Wall Area Below Window"));
            headers.Add(new ColumnInfo(++col, 426, "Wall Area Above Window"));
            headers.Add(new ColumnInfo(++col, 427, "Floor-Wall Reflectance"));
            headers.Add(new ColumnInfo(++col, 428, "Ceiling-Wall Reflectance"));
            headers.Add(new ColumnInfo(++col, 421, "Exclude Window Area"));
            headers.Add(new ColumnInfo(++col, 422, "Structural Window Area"));
            headers.Add(new ColumnInfo(++col, 423, "Window Height"));
            headers.Add(new ColumnInfo(++col, 424, "Window Width"));
            headers.Add(new ColumnInfo(++col, 435, "Glazing Multiplier"));
            headers.Add(new ColumnInfo(++col, 406, "ADF Calculation Date"));
            headers.Add(new ColumnInfo(++col, 407, "ADF Version"));
            headers.Add(new ColumnInfo(++col, 408, "Method"));

            // 404 is the id of the "Meets Criteria" column.
            excelGenerator.CreateHeaderRow(headers, 404);

            // In self-test the existing-condition columns are hidden: clear-sky angle, ADF, sky
            // component, and the ratio that depends on the existing value.
            if (SelfTest)
            {
                HashSet<int> columnsToHide = new HashSet<int>();
                // In this layout the hidden ids sit at positions 9 (432), 14 (400), 20 (411) and
                // 17 (402). The proposed counterparts, such as 433, 401 and 412, stay visible.
                columnsToHide.Add(432);
                columnsToHide.Add(400);
                columnsToHide.Add(411);
                columnsToHide.Add(402);
                excelGenerator.AddColumnsToHide(columnsToHide);
            }
        }

        protected virtual void DefineDDColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Fourteen columns, positions 0 to 13. The first seven match the shared floor, room,
            // property, use and area fields; the DD results use ids in the 200s, where the Amenity
            // sheet uses the 300s for its equivalents.
            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 51, "Area m2"));
            headers.Add(new ColumnInfo(++col, 10, "Area"));
            headers.Add(new ColumnInfo(++col, 200, "Lit Area Existing"));
            headers.Add(new ColumnInfo(++col, 201, "Lit Area Proposed"));
            headers.Add(new ColumnInfo(++col, 202, "Ratio"));
            headers.Add(new ColumnInfo(++col, 204, "MeetsTALDETEC"));
            headers.Add(new ColumnInfo(++col, 206, "DD Calculation Date"));
            headers.Add(new ColumnInfo(++col, 207, "DD Version"));
            headers.Add(new ColumnInfo(++col, 208, "DD Method"));

            // 204 is the id of the "MeetsTALDETEC" column.
            excelGenerator.CreateHeaderRow(headers, 204);

            // Self-test hides the existing lit area and the ratio that depends on it.
            if (SelfTest)
            {
                HashSet<int> columnsToHide = new HashSet<int>();
                // Id 200 is at position 7 and id 202 at position 9; "Lit Area Proposed" (201)
                // between them remains visible.
                columnsToHide.Add(200);
                columnsToHide.Add(202);
                excelGenerator.AddColumnsToHide(columnsToHide);
            }
        }

        /// <summary>
        /// Only BREEAM, EN17037 and BS_EN17037 produce DF headers. Any other regulation leaves the
        /// sheet without a header row.
        /// </summary>
        private void DefineDF_ColumnHeaders()
        {
            // The switch has no default branch, so a regulation outside these three cases falls
            // through without error or log.
            switch (Regulation)
            {
                case Regulations.BREEAM:
                    DefineDF_BREEAMColumnHeaders();
                    break;
                case Regulations.EN17037:
                    DefineDF_EN17037ColumnHeaders();
                    break;
                case Regulations.BS_EN17037:
                    DefineDF_BS_EN17037ColumnHeaders();
                    break;
            }
        }

        private void DefineDF_BREEAMColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Thirty-seven columns, positions 0 to 36. The shared base fields use ids 2 to 6 and
            // 10, then the DF results use ids from 1100 upward. "Meets Criteria" (1104) lands at
            // position 24.
            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 10, "Room Area"));
            headers.Add(new ColumnInfo(++col, 1123, "Effective Area"));
            headers.Add(new ColumnInfo(++col, 1110, "Min DF Existing"));
            headers.Add(new ColumnInfo(++col, 1142, "Max DF Existing"));
            headers.Add(new ColumnInfo(++col, 1109, "Avg DF Existing"));
            headers.Add(new ColumnInfo(++col, 1100, "Ex Area that meets Target ADF"));
            headers.Add(new ColumnInfo(++col, 1133, "% of Ex Area that meets Target ADF"));
            headers.Add(new ColumnInfo(++col, 1111, "Uniformity Ex"));
            headers.Add(new ColumnInfo(++col, 1112, "Min DF Ex / ADF Req."));
            headers.Add(new ColumnInfo(++col, 1114, "Min DF Proposed"));
            headers.Add(new ColumnInfo(++col, 1143, "Max DF Proposed"));
            headers.Add(new ColumnInfo(++col, 1113, "Avg DF Proposed"));
            headers.Add(new ColumnInfo(++col, 1103, "Target ADF"));
            headers.Add(new ColumnInfo(++col, 1101, "Pr Area that meets Target ADF"));
            headers.Add(new ColumnInfo(++col, 1134, "% of Pr Area that meets Target ADF"));
            headers.Add(new ColumnInfo(++col, 1115, "Uniformity Pr"));
            headers.Add(new ColumnInfo(++col, 1116, "Min DF Pr / ADF Req."));
            headers.Add(new ColumnInfo(++col, 1118, "Meets View Of Sky"));
            headers.Add(new ColumnInfo(++col, 1117, "Meets Room Depth"));
            headers.Add(new ColumnInfo(++col, 1104, "Meets Criteria"));
            headers.Add(new ColumnInfo(++col, 1128, "Uniformity Factor"));
            headers.Add(new ColumnInfo(++col, 1119, "Max Room Depth"));
            // Ids 1124 and 1125 are both captioned "Room Depth", so the two columns appear with
            // the same heading.
            headers.Add(new ColumnInfo(++col, 1124, "Room Depth"));
            headers.Add(new ColumnInfo(++col, 1125, "Room Depth"));
            headers.Add(new ColumnInfo(++col, 1126, "Window Head Height"));
            headers.Add(new ColumnInfo(++col, 1127, "Avg Surface Reflection"));
            headers.Add(new ColumnInfo(++col, 1129, "Left Side Equation"));
            headers.Add(new ColumnInfo(++col, 1130, "Right Side Equation"));
            headers.Add(new ColumnInfo(++col, 1141, "Max Room Depth Comment"));
            headers.Add(new ColumnInfo(++col, 1106, "Calculation Date"));
            headers.Add(new ColumnInfo(++col, 1107, "Version"));
            headers.Add(new ColumnInfo(++col, 1108, "Method"));

            // 1104 is the id of the "Meets Criteria" column.
            excelGenerator.CreateHeaderRow(headers, 1104);

            // Self-test hides every existing-condition DF column, from Min DF Existing through Min
            // DF Ex / ADF Req.
            if (SelfTest)
            {
                // The seven hidden ids are the contiguous positions 7 to 13 in this layout. The
                // proposed block at positions 14 to 21 stays visible.
                HashSet<int> columnsToHide = new HashSet<int>();
                columnsToHide.Add(1110);
                columnsToHide.Add(1142);
                columnsToHide.Add(1109);
                columnsToHide.Add(1100);
                columnsToHide.Add(1133);
                columnsToHide.Add(1111);
                columnsToHide.Add(1112);
                excelGenerator.AddColumnsToHide(columnsToHide);
            }
        }

        /// <summary>
        /// The EN17037 layout has no existing or proposed split, so no columns are hidden in
        /// self-test.
        /// </summary>
        private void DefineDF_EN17037ColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Twenty-one columns, positions 0 to 20, with 1104 at position 17. Ids 1101 and 1134
            // are reused from the BREEAM layout under different captions, so the id identifies the
            // field while the caption belongs to the layout.
            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 10, "Room Area"));
            headers.Add(new ColumnInfo(++col, 1123, "Effective Area"));
            headers.Add(new ColumnInfo(++col, 1140, "Median DF"));
            headers.Add(new ColumnInfo(++col, 1101, "Area Meeting Req DF"));
            headers.Add(new ColumnInfo(++col, 1134, "% of Area Meeting Req DF"));
            // Ids 1138, 1136, 1121 and 1139 form the minimum-target group and appear only in this
            // layout.
            headers.Add(new ColumnInfo(++col, 1138, "Area Meeting Req DF Min"));
            headers.Add(new ColumnInfo(++col, 1136, "% of Area Meeting Req DF Min"));
            headers.Add(new ColumnInfo(++col, 1120, "ADF Req."));
            headers.Add(new ColumnInfo(++col, 1132, "Req % of Effective Area"));
            headers.Add(new ColumnInfo(++col, 1121, "ADF Req. Min"));
            headers.Add(new ColumnInfo(++col, 1139, "Req % of Effective Area Min"));
            headers.Add(new ColumnInfo(++col, 1122, "Median Diffuse Horizontal Illuminance "));
            headers.Add(new ColumnInfo(++col, 1104, "Meets Criteria"));
            headers.Add(new ColumnInfo(++col, 1106, "Calculation Date"));
            headers.Add(new ColumnInfo(++col, 1107, "Version"));
            headers.Add(new ColumnInfo(++col, 1108, "Method"));

            excelGenerator.CreateHeaderRow(headers, 1104);
        }

        /// <summary>
        /// Same as the EN17037 layout but without the minimum-target columns. Id 1132 keeps the
        /// required-percentage caption used there.
        /// </summary>
        private void DefineDF_BS_EN17037ColumnHeaders()
        {
            // Seventeen columns, positions 0 to 16. Dropping the four minimum-target columns moves
            // "Meets Criteria" (1104) from position 17 in the EN17037 layout to position 13 here.
            List<ColumnInfo> headers = new List<ColumnInfo>();

            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 10, "Room Area"));
            headers.Add(new ColumnInfo(++col, 1123, "Effective Area"));
            headers.Add(new ColumnInfo(++col, 1140, "Median DF"));
            headers.Add(new ColumnInfo(++col, 1101, "Area Meeting Req DF"));
            headers.Add(new ColumnInfo(++col, 1134, "% of Area Meeting Req DF"));
            headers.Add(new ColumnInfo(++col, 1120, "ADF Req."));
            headers.Add(new ColumnInfo(++col, 1132, "Req % of Effective Area"));
            headers.Add(new ColumnInfo(++col, 1122, "Median Diffuse Horizontal Illuminance "));
            headers.Add(new ColumnInfo(++col, 1104, "Meets Criteria"));
            headers.Add(new ColumnInfo(++col, 1106, "Calculation Date"));
            headers.Add(new ColumnInfo(++col, 1107, "Version"));
            headers.Add(new ColumnInfo(++col, 1108, "Method"));

            excelGenerator.CreateHeaderRow(headers, 1104);
        }

        /// <summary>
        /// SGA columns have no existing values, so nothing is hidden in self-test.
        /// </summary>
        protected virtual void DefineSGAColumnHeaders()
        {
            List<ColumnInfo> headers = new List<ColumnInfo>();

            // Fourteen columns, positions 0 to 13. Unlike the room-based sheets, there is no room
            // area column (id 10), so the SGA results start right after Room Use, at position 5.
            int col = -1;
            headers.Add(new ColumnInfo(++col, 2, "Floor Ref"));
            headers.Add(new ColumnInfo(++col, 3, "Room Ref"));
            headers.Add(new ColumnInfo(++col, 4, "Room Attribute"));
            headers.Add(new ColumnInfo(++col, 5, "Property Type"));
            headers.Add(new ColumnInfo(++col, 6, "Room Use"));
            headers.Add(new ColumnInfo(++col, 1810, "Total Views"));
            headers.Add(new ColumnInfo(++col, 1800, "SGA % of Views"));
            headers.Add(new ColumnInfo(++col, 1809, "Avg DGPs"));
            headers.Add(new ColumnInfo(++col, 1805, "Target DGP"));
            headers.Add(new ColumnInfo(++col, 1806, "Target Hours"));
            headers.Add(new ColumnInfo(++col, 1807, "Occupied Hours"));
            headers.Add(new ColumnInfo(++col, 1802, "SGA Calculation Date"));
            headers.Add(new ColumnInfo(++col, 1803, "SGA Version"));
            headers.Add(new ColumnInfo(++col, 1804, "SGA Method"));

            // Unlike the other sheets, the key column passed here is 1807, "Occupied Hours", not a
            // criteria column.
            excelGenerator.CreateHeaderRow(headers, 1807);
        }
        #endregion
    }
}
