/*
 * Builds the report workbooks for several calculation types (DD, ADF, ROL, amenity, TI, DF and SE)
 * from computed rooms or amenities. Each entry method keeps only entities of the type it needs and
 * looks up its template sheet indices by key in ExcelSheetIndicesByCalcType. It then opens a
 * report file named from a prefix plus the group name, and selects or sets up each sheet before
 * the method that fills it. The fill methods take no sheet argument, so they write to whichever
 * sheet was selected just before them. The call order therefore pairs each sheet with its content,
 * and results from a detail sheet (start rows, building results, reflectance strings) are passed
 * on to the sheets that follow. Finally it deletes the sheets it did not list, saves to ReportPath
 * and, for some reports, exports a PDF.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        #region Protected Methods
        /// <summary>
        /// Does nothing unless NeighbourTest is set: no file is opened and nothing is saved. The
        /// sheet index lookups above the check still run in every case.
        /// </summary>
        protected void CreateDD(List<ComputableEntity> rooms)
        {
            // OfType drops every entity that is not a Room, and it also drops null entries, so rms
            // can be shorter than rooms.
            List<Room> rms = rooms.OfType<Room>().ToList();
            int ddsheetIndex = ExcelSheetIndicesByCalcType["DD"];
            int ddcolorcodedsheetIndex = ExcelSheetIndicesByCalcType["DD-ColorCoded"];
            int ddsummarysheetIndex = ExcelSheetIndicesByCalcType["DD-Summary-EXvsPR"];

            if (NeighbourTest)
            {
                OpenReport("DD" + GetGroupName(CalculationType.DD), SelfTest);

                excelGenerator.GetSheet(ddsheetIndex);
                // The detail builder returns its rows and reports the first and last sheet rows it
                // used. startRow is handed on to the summary sheet.
                List<RowM> dDRows = CreateDD(rms, out int startRow, out int lastRow);
                // The colour-coded sheet is filled only when the detail sheet produced rows, but
                // the summary below is written either way.
                if (dDRows.Count > 0)
                {
                    excelGenerator.GetSheet(ddcolorcodedsheetIndex);
                    CreateDDColorCoded(dDRows, startRow, lastRow);
                }

                excelGenerator.GetSheet(ddsummarysheetIndex);
                CreateDDSummary(rms, startRow);

                // Only the sheets listed here, the ones this method filled, are passed; the rest
                // of the template's sheets are treated as unused.
                excelGenerator.DeleteUnusedSheets(new[] { ddsheetIndex, ddcolorcodedsheetIndex, ddsummarysheetIndex });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Unlike DD and ROL, this report is gated by SelfTest rather than NeighbourTest.
        /// </summary>
        protected void CreateADF(List<ComputableEntity> rooms)
        {
            List<Room> rms = rooms.OfType<Room>().ToList();
            int adfsheetIndex = ExcelSheetIndicesByCalcType["ADF-LightWithin"];
            int adfcolorcodedsheetIndex = ExcelSheetIndicesByCalcType["ADF-ColorCoded"];
            int adfsummary1sheetIndex = ExcelSheetIndicesByCalcType["ADF-Summary1"];
            int adfsummary2sheetIndex = ExcelSheetIndicesByCalcType["ADF-Summary2"];

            if (SelfTest)
            {
                OpenReport("ADF" + GetGroupName(CalculationType.ADF), SelfTest);

                excelGenerator.GetSheet(adfsheetIndex);
                // reflectanceVals returns six comma-joined strings in a fixed order from the
                // detail builder. The colour-coded sheet receives them in that order.
                List<RowM> adfRows = CreateADF(rms, out int startRow, out int lastRow, out List<string> reflectanceVals);
                if (adfRows.Count > 0)
                {
                    excelGenerator.GetSheet(adfcolorcodedsheetIndex);
                    CreateADFColorCoded(adfRows, startRow, lastRow, reflectanceVals);
                }

                excelGenerator.GetSheet(adfsummary1sheetIndex);
                CreateADFSummary(rms, startRow);

                excelGenerator.GetSheet(adfsummary2sheetIndex);
                // The building summary takes only the rooms; unlike the first summary it needs no
                // start row.
                CreateAdfBuildingSummary(rms);

                excelGenerator.DeleteUnusedSheets(new[] { adfsheetIndex, adfcolorcodedsheetIndex, adfsummary1sheetIndex, adfsummary2sheetIndex });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Writes a detail sheet and its summary, also gated by NeighbourTest. There is no
        /// colour-coded step, and the detail builder's start row feeds the summary.
        /// </summary>
        protected void CreateROL(List<ComputableEntity> rooms)
        {
            List<Room> rms = rooms.OfType<Room>().ToList();
            int rolsheetIndex = ExcelSheetIndicesByCalcType["CL-EFZ"];
            int rolsummarysheetIndex = ExcelSheetIndicesByCalcType["CL-EFZ-Summary"];

            if (NeighbourTest)
            {
                OpenReport("ROL" + GetGroupName(CalculationType.ROL), SelfTest);
                excelGenerator.GetSheet(rolsheetIndex);
                CreateROL(rms, out int startRow);
                excelGenerator.GetSheet(rolsummarysheetIndex);
                CreateROLSummary(rms, startRow);
                excelGenerator.DeleteUnusedSheets(new[] { rolsheetIndex, rolsummarysheetIndex });
                excelGenerator.SaveReport(ReportPath);
            }
        }

        /// <summary>
        /// Not gated by either flag, so a report file is always opened and saved. SelfTest only
        /// chooses between the Proposed and Neighbour template sheets.
        /// </summary>
        protected void CreateAmenity(List<ComputableEntity> amenities)
        {
            List<Amenity> amens = amenities.OfType<Amenity>().ToList();
            string fileName = string.Format("AMENITY{0}", GetGroupName(CalculationType.AMENITY));

            OpenReport(fileName, SelfTest);

            int amenitysheetIndex = ExcelSheetIndicesByCalcType["Amenity_Neighbour"];
            if (SelfTest) 
                amenitysheetIndex = ExcelSheetIndicesByCalcType["Amenity_Proposed"];

            // SetupNewSheet is followed by code-defined column headers before the rows are filled;
            // the DD/ADF/ROL paths select sheets with GetSheet instead.
            excelGenerator.SetupNewSheet(amenitysheetIndex);
            DefineAmenityColumnHeaders();
            CreateAmenity(amens);

            excelGenerator.DeleteUnusedSheets(new[] { amenitysheetIndex });
            excelGenerator.SaveReport(ReportPath);

            if (ReportSettings.Instance.IsExportPDF)
            {
                // SaveExcelAsPDF is evaluated before the OR, so the export always runs. Once
                // ErrorOnExportPDF is true it stays true across later reports.
                ErrorOnExportPDF = InteropGenerator.SaveExcelAsPDF(ReportPath) || ErrorOnExportPDF;
                GC.Collect();
            }
        }

        /// <summary>
        /// Results and the group name come from CalculationType.SDA. The Regulation field is
        /// overwritten with the regulation held by those results, so anything that reads Regulation
        /// afterwards sees that value.
        /// </summary>
        private void CreateTI(List<ComputableEntity> rooms)
        {
            List<Room> rms = rooms.OfType<Room>().ToList();
            // This empty list is replaced by the detail builder's return value, which both summary
            // sheets then consume.
            List<BuildingResult> brs = new List<BuildingResult>();
            CalculationResults results = CalculationResults.GetInstance(CalculationType.SDA, Regulation, "meter");
            Regulation = results.Regulation;
            int tisheetIndex = ExcelSheetIndicesByCalcType["TI-BSEN17037"];
            int ticolorcodedsheetIndex = ExcelSheetIndicesByCalcType["TI-BSEN17037-ColorCoded"];
            int tisummary1sheetIndex = ExcelSheetIndicesByCalcType["TI-Summary-Building"];
            int tisummary2sheetIndex = ExcelSheetIndicesByCalcType["TI-Summary-Room"];
            string fileName = string.Format("TI{0}", GetGroupName(CalculationType.SDA));

            OpenReport(fileName, false);

            excelGenerator.SetupNewSheet(tisheetIndex);
            DefineSDA_BS_EN17037ColumnHeaders();
            // The detail sheet must be built first because the building and room summaries below
            // reuse its BuildingResult list.
            brs = CreateSDA_BS_EN(rms);

            excelGenerator.SetupNewSheet(ticolorcodedsheetIndex);
            Define_SDAColorCoded_ColumnHeaders();
            CreateSDA_ColorCoded(rms);

            excelGenerator.SetupNewSheet(tisummary1sheetIndex);
            // The same header routine serves both summaries: false for the building sheet and true
            // for the room sheet.
            Define_SDADFSummary_ColumnHeader(false);
            CreateSDABuildingSummary(brs);

            excelGenerator.SetupNewSheet(tisummary2sheetIndex);
            Define_SDADFSummary_ColumnHeader(true);
            CreateSDARoomSummary(brs);

            excelGenerator.DeleteUnusedSheets(new[] { tisheetIndex, ticolorcodedsheetIndex, tisummary1sheetIndex, tisummary2sheetIndex });
            excelGenerator.SaveReport(ReportPath);
            if (ReportSettings.Instance.IsExportPDF)
            {
                // Maps sheet names (keys compared ignoring case) to the names passed to the PDF
                // export along with the report path.
                Dictionary<string, string> sheetConversionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "TI", "Report" }, { "TI COLOR_CODED", "COLOR_CODED" }, { "TI Summary (Building)", "Summary (Building)" }, { "TI Summary (Room)", "Summary (Room)" } };

                ErrorOnExportPDF = InteropGenerator.SaveExcelAsPDF(ReportPath, sheetConversionDict) || ErrorOnExportPDF;
                GC.Collect();
            }
        }

        /// <summary>
        /// Follows the same sheet order as the TI report: detail, colour-coded, building summary,
        /// room summary. Its BuildingResult list comes from the detail sheet.
        /// </summary>
        protected void CreateDF(List<ComputableEntity> rooms)
        {
            List<Room> rms = rooms.OfType<Room>().ToList();
            string fileName = string.Format("DF{0}", GetGroupName(CalculationType.DF));

            OpenReport(fileName, false);

            int dfsheetIndex = ExcelSheetIndicesByCalcType["DF-BSEN17037"];
            int dfcolorcodedsheetIndex = ExcelSheetIndicesByCalcType["DF-BSEN17037-ColorCoded"];
            int dfsummary1sheetIndex = ExcelSheetIndicesByCalcType["DF-Summary-Building"];
            int dfsummary2sheetIndex = ExcelSheetIndicesByCalcType["DF-Summary-Room"];

            excelGenerator.SetupNewSheet(dfsheetIndex);
            DefineDF_BS_EN17037ColumnHeaders();
            List<BuildingResult> buildingresults = CreateDF(rms);

            excelGenerator.SetupNewSheet(dfcolorcodedsheetIndex);
            DefineDFColorCoded_BS_EN17037ColumnHeaders();
            CreateDF_ColorCoded(rms);

            excelGenerator.SetupNewSheet(dfsummary1sheetIndex);
            Define_SDADFSummary_ColumnHeader(false);
            CreateDFBuildingSummary(buildingresults);

            excelGenerator.SetupNewSheet(dfsummary2sheetIndex);
            Define_SDADFSummary_ColumnHeader(true);
            CreateDFRoomSummary(buildingresults);

            excelGenerator.DeleteUnusedSheets(new[] { dfsheetIndex, dfcolorcodedsheetIndex, dfsummary1sheetIndex, dfsummary2sheetIndex });
            excelGenerator.SaveReport(ReportPath);
            if (ReportSettings.Instance.IsExportPDF)
            {
                Dictionary<string, string> sheetConversionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "DF", "Report" }, { "DF COLOR_CODED", "COLOR_CODED" }, { "DF Summary (Building)", "Summary (Building)" }, { "DF Summary (Room)", "Summary (Room)" } };

                ErrorOnExportPDF = InteropGenerator.SaveExcelAsPDF(ReportPath, sheetConversionDict) || ErrorOnExportPDF;
                GC.Collect();
            }
        }

        /// <summary>
        /// Item1 of the detail result feeds the two room summaries and Item2 the two unit
        /// summaries. The colour-coded sheet is filled last because it needs the dictionary
        /// returned by the global unit summary.
        /// </summary>
        protected void CreateSE(List<ComputableEntity> rooms)
        {
            List<Room> rms = rooms.OfType<Room>().ToList();
            string fileName = string.Format("SE{0}", GetGroupName(CalculationType.SE));

            OpenReport(fileName, false);

            int sesheetIndex = ExcelSheetIndicesByCalcType["SE-BSEN17037"];
            int secolorcodedsheetIndex = ExcelSheetIndicesByCalcType["SE-BSEN17037-ColorCoded"];
            int sesummary1sheetIndex = ExcelSheetIndicesByCalcType["SE-Summary-Room-Global"];
            int sesummary2sheetIndex = ExcelSheetIndicesByCalcType["SE-Summary-Room-South"];
            int sesummary3sheetIndex = ExcelSheetIndicesByCalcType["SE-Summary-Unit-Global"];
            int sesummary4sheetIndex = ExcelSheetIndicesByCalcType["SE-Summary-Unit-South"];

            excelGenerator.SetupNewSheet(sesheetIndex);
            DefineSE_ColumnHeaders();
            // Running the detail sheet first is required because every later sheet depends on its
            // BuildingResult tuple.
            Tuple<List<BuildingResult>, List<BuildingResult>> brs = CreateSE(rms);

            excelGenerator.SetupNewSheet(sesummary1sheetIndex);
            DefineSE_RoomSummary_ColumnHeaders();
            CreateSE_GlobalRoomSummary(brs.Item1);

            excelGenerator.SetupNewSheet(sesummary2sheetIndex);
            DefineSE_RoomSummary_ColumnHeaders();
            CreateSE_SouthRoomSummary(brs.Item1);

            excelGenerator.SetupNewSheet(sesummary3sheetIndex);
            DefineSE_UnitSummary_ColumnHeaders();
            // Only this call's dictionary is kept. The south unit summary below calls the same
            // method with true and its return value is discarded.
            Dictionary<string, string> results = CreateSE_GlobalUnitSummary(brs.Item2);

            excelGenerator.SetupNewSheet(sesummary4sheetIndex);
            DefineSE_UnitSummary_ColumnHeaders();
            CreateSE_GlobalUnitSummary(brs.Item2, true);

            excelGenerator.SetupNewSheet(secolorcodedsheetIndex);
            DefineSE_ColorCoded_ColumnHeaders();
            // Filled after the summaries even though its sheet index is listed second, because it
            // needs results from the global unit summary.
            CreateSE_ColorCoded(rms, results);

            excelGenerator.DeleteUnusedSheets(new[] { sesheetIndex, secolorcodedsheetIndex, sesummary1sheetIndex, sesummary2sheetIndex, sesummary3sheetIndex, sesummary4sheetIndex });
            excelGenerator.SaveReport(ReportPath);
            if (ReportSettings.Instance.IsExportPDF)
            {
                Dictionary<string, string> sheetConversionDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "SE", "Report" }, { "SE COLOR_CODED", "COLOR_CODED" }, { "SE Summary (Room-Global)", "Summary (Room-Global)" }, { "SE Summary (Room-South)", "Summary (Room-South)" }, { "SE Summary (Unit-Global)", "Summary (Unit-Global)" }, { "SE Summary (Unit-South)", "Summary (Unit-South)" } };

                ErrorOnExportPDF = InteropGenerator.SaveExcelAsPDF(ReportPath, sheetConversionDict) || ErrorOnExportPDF;
                GC.Collect();
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Builds the ADF detail sheet in two passes. First it gathers distinct input values into
        /// header cells; then it emits building, floor and per-window data rows with Excel
        /// formulas. All rows are written in one block, followed by conditional formatting. The out
        /// values give the first sheet row and the row after the last one written.
        /// </summary>
        private List<RowM> CreateADF(List<Room> rooms, out int adfStartRow, out int adfLastRow, out List<string> reflectanceVals)
        {
            int col = 0;
            // The table starts at the row reported for column A of the currently selected sheet;
            // every formula row number below is counted from it.
            int startRow = excelGenerator.GetStartingRowNumber("A");
            adfStartRow = startRow;
            int currentRow = startRow;
            // Twelve columns, A to L. Indices 8–11 are the I–L columns that share the extra fore
            // colour.
            int numberCol = 12;
            // j counts the data rows of the current room so its SUM range can be built. justOnce
            // counts rooms with windows already processed; it stays zero for the first one, so no
            // blank separator is written before the first building.
            int j = 0, justOnce = 0;
            List<RowM> rows = new List<RowM>();
            string building = string.Empty, floor = string.Empty;
            List<string> globalT = new List<string>(), mF = new List<string>(), fiF = new List<string>(),
                ow = new List<string>(), fo = new List<string>(), ceiling = new List<string>();
            // Base format for ordinary rows. Each row cell gets its own copy via new
            // CellFormatM(cellFormat), so per-cell edits do not change this template.
            CellFormatM cellFormat = new CellFormatM(new[] { true, false, true, false }, BorderStyles.Thin, "Arial", 10, false, false,
                    "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            // First pass: collects distinct string forms of the window values and the room
            // reflectances in first-seen order. Reflectances are taken from every room, including
            // rooms without windows, which the second pass skips.
            for (int i = 0; i < rooms.Count; i++)
            {
                foreach (Window window in rooms[i].Windows)
                {
                    if (!globalT.Contains(window.GlazingTransmitance.ToString()))
                        globalT.Add(window.GlazingTransmitance.ToString());

                    if (!mF.Contains(window.GlazeMulitplier.ToString()))
                        mF.Add(window.GlazeMulitplier.ToString());

                    if (!fiF.Contains(window.MaintenanceFactor.ToString()))
                        fiF.Add(window.MaintenanceFactor.ToString());
                }

                if (!ow.Contains(rooms[i].WallReflectance.ToString()))
                    ow.Add(rooms[i].WallReflectance.ToString());

                if (!fo.Contains(rooms[i].FloorReflectance.ToString()))
                    fo.Add(rooms[i].FloorReflectance.ToString());

                if (!ceiling.Contains(rooms[i].CeilingReflectance.ToString()))
                    ceiling.Add(rooms[i].CeilingReflectance.ToString());
            }

            List<string> reflectanceValues = new List<string>();
            // Joins a list with commas and strips the trailing comma; for example ["0.7","0.8"]
            // gives "0.7,0.8," and then "0.7,0.8". An empty list yields an empty string. Every
            // call also appends its result to reflectanceValues, so the order of the calls below
            // fixes the order of that list.
            OutputCommaSeparate CombineVals = (List<string> arr) =>
            {
                string content = string.Empty;
                if (arr.Count > 0)
                {
                    foreach (string val in arr)
                        content += (val + ",");

                    content = content.Remove(content.Length - 1);
                }

                reflectanceValues.Add(content);

                return content;
            };

            // Call order (transmittance, maintenance factor, multiplier, wall, floor, ceiling) is
            // the order reflectanceVals is returned in.
            excelGenerator.SetCellValue(CombineVals(globalT), "B10");
            excelGenerator.SetCellValue(CombineVals(fiF), "B11");
            excelGenerator.SetCellValue(CombineVals(mF), "B12");
            excelGenerator.SetCellValue(CombineVals(ow), "F10");
            excelGenerator.SetCellValue(CombineVals(fo), "F11");
            excelGenerator.SetCellValue(CombineVals(ceiling), "F12");
            // Assigned only after all six CombineVals calls have filled the list.
            reflectanceVals = reflectanceValues;

            ADFCalculationMethod method = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
            // This lookup always uses Regulations.MEWR, not the Regulation field.
            CalculationResults results = CalculationResults.GetInstance(CalculationType.ADF, Regulations.MEWR, "meter");
            string ifFmt = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            for (int i = 0; i < rooms.Count; i++)
            {
                Room room = rooms[i];
                // Rooms without windows get no building, floor or data rows, and they do not
                // advance justOnce.
                if (room.Windows.HasNoElement())
                    continue;

                // Grouping compares only with the previous room. Rooms are therefore expected to
                // arrive grouped by building and then floor; interleaved input would repeat the
                // headers.
                if (!building.Equals(room.BuildingName))
                {
                    CellFormatM cellFormatBuilding = new CellFormatM(new[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false,
                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                    //blank row between buildings
                    if (justOnce > 0)
                    {
                        // Separator row before every building after the first, styled like a data
                        // row with the same fore colour on columns I–L.
                        RowM rowTotal = new RowM(numberCol);
                        rowTotal.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });
                        rowTotal[8].Format.ForeColor = "FFFFFF99";
                        rowTotal[9].Format.ForeColor = "FFFFFF99";
                        rowTotal[10].Format.ForeColor = "FFFFFF99";
                        rowTotal[11].Format.ForeColor = "FFFFFF99";
                        rows.Add(rowTotal);
                        // currentRow tracks the sheet row the next appended row will land on, so
                        // the formulas below point at the right rows. xcl advances once with every
                        // row appended.
                        currentRow += 1;
                        xcl = xcl + 1;
                    }

                    //building row
                    RowM buildingrow = new RowM(numberCol);
                    buildingrow.Cells.ForEach((c) => { c.Format = cellFormatBuilding; c.Format.ForeColor = "FFA6A6A6"; });
                    buildingrow[0].Content = room.BuildingName;
                    buildingrow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    buildingrow[0].Format.Bold = true;
                    rows.Add(buildingrow);
                    currentRow += 1;
                    xcl = xcl + 1;

                    //row above header
                    buildingrow = new RowM(numberCol);
                    buildingrow.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });
                    buildingrow[8].Format.ForeColor = "FFFFFF99";
                    buildingrow[9].Format.ForeColor = "FFFFFF99";
                    buildingrow[10].Format.ForeColor = "FFFFFF99";
                    buildingrow[11].Format.ForeColor = "FFFFFF99";
                    rows.Add(buildingrow);
                    currentRow += 1;
                    xcl = xcl + 1;

                    // Resetting floor forces a floor header for the first floor of each building,
                    // even when its name matches the previous building's last floor.
                    floor = string.Empty;
                    building = room.BuildingName;
                }

                if (!floor.Equals(room.FloorName))
                {
                    //floor row
                    RowM floorrow = new RowM(numberCol);
                    // A floor change emits three rows: a spacer, the floor-name row and another
                    // spacer.
                    floorrow.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });
                    floorrow[8].Format.ForeColor = "FFFFFF99";
                    floorrow[9].Format.ForeColor = "FFFFFF99";
                    floorrow[10].Format.ForeColor = "FFFFFF99";
                    floorrow[11].Format.ForeColor = "FFFFFF99";
                    rows.Add(floorrow);
                    currentRow += 1;
                    xcl = xcl + 1;

                    floorrow = new RowM(numberCol);
                    floorrow.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });
                    floorrow[0].Content = room.FloorName;
                    floorrow[0].Format.Bold = true;
                    floorrow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floorrow[8].Format.ForeColor = "FFFFFF99";
                    floorrow[9].Format.ForeColor = "FFFFFF99";
                    floorrow[10].Format.ForeColor = "FFFFFF99";
                    floorrow[11].Format.ForeColor = "FFFFFF99";
                    rows.Add(floorrow);
                    currentRow += 1;
                    xcl = xcl + 1;

                    floorrow = new RowM(numberCol);
                    floorrow.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });
                    floorrow[8].Format.ForeColor = "FFFFFF99";
                    floorrow[9].Format.ForeColor = "FFFFFF99";
                    floorrow[10].Format.ForeColor = "FFFFFF99";
                    floorrow[11].Format.ForeColor = "FFFFFF99";
                    rows.Add(floorrow);
                    currentRow += 1;
                    xcl = xcl + 1;

                    floor = room.FloorName;
                }

                for (int p = 0; p < room.Windows.Count; p++)
                {
                    Window win = room.Windows[p];
                    // The as-cast leaves r null when the result is not ADFResultDetails. r is read
                    // only in the branch where the sky-component check passes.
                    ADFResultDetails r = results.GetResults(win) as ADFResultDetails;

                    //data row
                    RowM datarow = new RowM(numberCol);
                    datarow.Cells.ForEach((c) => { c.Format = new CellFormatM(cellFormat); });

                    //A - Room name
                    datarow[0].Content = win.Room.Name;
                    datarow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                    //B - Room type
                    datarow[1].Content = win.Room.PropertyType != null ? win.Room.PropertyType.ToUpper() : "";
                    datarow[1].Format.HorizontalAlign = HorizontalStyles.Left;

                    //C - Room function
                    datarow[2].Content = win.Room.Description != null ? win.Room.Description : "";
                    datarow[2].Format.HorizontalAlign = HorizontalStyles.Left;

                    //D - Room use
                    datarow[3].Content = win.Room.RoomType != null ? win.Room.RoomType.ToUpper() : "";
                    datarow[3].Format.HorizontalAlign = HorizontalStyles.Left;

                    //E - Calculation point within each space as assessed
                    string imageName = winBll.GetImageFilePath(win, CalculationType.ADF, BriroliaImageFolder, ifFmt)[0];
                    // The hyperlink points at the first path returned for this window's ADF image
                    // and shows the window name. It is replaced by the plain name when BelowArea
                    // is positive.
                    datarow[4].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}\")", imageName, win.Name);

                    //F - ADF value
                    if (win.SkyComponents[5] < 0 && win.SkyComponents[7] < 0)
                    {
                        datarow[5].Content = "N/A";
                        datarow[8].Content = "N/R";
                    }
                    else
                    {
                        double adfValue = 0;
                        if (win.BelowArea > 0)
                        {
                            adfValue = r.ADFProposedBelow + r.Proposed;
                            datarow[4].Content = win.Name;
                            datarow[8].Content = string.Format("{0:0.00}, {1:0.00}", r.SCProposed, r.SCProposedBelow);
                        }
                        else
                        {
                            adfValue = r.Proposed;
                            datarow[8].Content = r.SCProposed;
                        }
                        datarow[5].Content = adfValue;
                    }

                    datarow[8].Format.ForeColor = "FFFFFF99";

                    //J - Defaulted, hidden value
                    datarow[9].Content = rooms[i].RequiredADF;
                    // Number format id 2 is the built-in "0.00" spreadsheet format.
                    datarow[9].Format.NumberFormatId = 2;
                    datarow[9].Format.ForeColor = "FFFFFF99";

                    //K - Compliance status (YES, NO, CHECK)
                    datarow[10].Content = string.Format("=IF(ISNUMBER(G{0})=TRUE,IF(G{0}<2,IF(ISNUMBER(J{0})=TRUE,IF(G{0}<J{0},\"NO\",\"YES\"),\"CHECK\"),\"YES\"),\"\")", currentRow);
                    // The K formula above returns "" unless G is numeric. A G of 2 or more gives
                    // YES; below 2 it gives NO when G < J, YES when G >= J and CHECK when J is not
                    // a number. G is filled only on a room's last window, so K stays blank on the
                    // room's other rows. For example, G=1.5 and J=2 give NO.
                    datarow[10].Format.ForeColor = "FFFFFF99";

                    //L - Calculation
                    datarow[11].Content = win.ADFCalcMethod(method).ToString();
                    datarow[11].Format.ForeColor = "FFFFFF99";

                    rows.Add(datarow);
                    j++;
                    currentRow++;
                    xcl = xcl + 1;

                    if (p == room.Windows.Count - 1)
                    {
                        //G - Total () summation
                        rows[rows.Count - 1][6].Content = string.Format(string.Format("=ROUND(SUM(F{{0}}:F{{1}}), {0})", RoundingPrecision), currentRow - j, currentRow - 1);
                        // On the room's last window, G gets a rounded SUM over the room's F cells.
                        // The inner format's doubled braces survive as placeholders, so with
                        // precision 2 it becomes "=ROUND(SUM(F{0}:F{1}), 2)". For three windows on
                        // rows 20–22, currentRow is 23 and j is 3, giving F20:F22. j is then reset
                        // for the next room.
                        j = 0;

                        // On the last window of the last room that has windows, border index 3 is
                        // set on every cell, closing the table.
                        if (rooms.Skip(i + 1).All(rm => rm.Windows.HasNoElement()))
                            rows[rows.Count - 1].Cells.ForEach((c) => { c.Format.Borders[3] = true; });
                    }
                }
                // Counts only rooms that reached this point, that is, rooms with windows.
                justOnce++;
            }

            // With no rows, nothing is written, and neither the conditional format nor the print
            // area is set; adfLastRow then equals the start row.
            if (rows.Count > 0)
            {
                // All rows are written in one block starting at column A (col 0) on the start row.
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(col), startRow));

                //Conditional formatting (YELLOW*,RED)
                uint prohibitedDXFid = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
                // The expression's row must match the first row of the range below, because Excel
                // evaluates relative references from the range's top-left cell and shifts them for
                // each cell down to MaxRowsCount.
                string prohibitedConditionFormula = string.Format("SEARCH(\"NO\",K{0})>0", startRow + 3);
                excelGenerator.SetConditionalFormatting(string.Format("K{0}:K{1}", startRow + 3, MaxRowsCount), ConditionalFormatValues.Expression, prohibitedDXFid, prohibitedConditionFormula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // currentRow is one past the last written row, so the print area also takes in one
                // trailing row.
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$L${0}", currentRow));
            }

            // Like the print area, this is the row after the last one written. Callers receive it
            // together with the rows themselves.
            adfLastRow = currentRow;
            return rows;
        }
        #endregion
    }
}
