/*
 * Builds three spreadsheet layouts for VSC results through the shared excelGenerator: a detail
 * table, the same table with colour-coded ratios, and a summary per building. CreateVSC walks the
 * windows in list order. It writes a building header, a blank and a named floor row whenever the
 * building or floor changes, and one formula row per window. It returns those rows and hands back
 * the first row and the row after the last one. CreateVSCColorCoded writes the same rows again and
 * adds fill rules on column H. CreateVSCSummary needs the same window list, in the same order, and
 * the start row from CreateVSC, because it works out each building's row span on the 'Table P1
 * (VSC)' sheet from window and floor counts.
 */
namespace SelteVel.Reports
{
    using System;
    using System.Collections.Generic;

    using DocumentFormat.OpenXml.Spreadsheet;

    using static BridaNex.Helper;

    using DrasaVan.DataAccessLayer.Framework;
    using DrasaVan.BusinessLayer.AssessmentsCriterion;
    using DrasaVan.BusinessLayer.Results;
    using DrasaVan.BusinessLayer.Settings;

    using ReportGenerator;

    /// <summary>
    /// A class with methods for creating the Qualavik reports (for VSC calculations).
    /// </summary>
    internal partial class QualavikReport
    {
        /// <summary>
        /// Creates a VSC row for each window provided.
        /// </summary>
        /// <param name="wins">List of windows to create rows for.</param>
        /// <returns>A list of rows created for a VSC worksheet.</returns>
        private List<RowM> CreateVSC(List<Window> wins, out int vscStartRow, out int vscLastRow)
        {
            // get the row number of first window, the row number of the first window which is also the ormula row is just one row after the header
            int formulaRow = excelGenerator.GetStartingRowNumber("A");
            // The summary treats this row as the first building header on the detail sheet, so it
            // must match the row where CreateRows starts writing.
            vscStartRow = formulaRow;
            // Must go up by exactly one for every row added to rows, because the cell formulas in
            // H, K, L and M use this number to point at columns F and G of their own row; if a row
            // is added without a matching increment, every later formula reads the wrong row.
            int windowRowNumber = formulaRow;   // the number of the row currently being written
            // Thirteen cells cover columns A to M; the fixed indices 0 to 12 below and the column
            // letters in the formulas both depend on this count.
            int colsCount = 13;                  // variabled created to make it easier to change the number of columns

            List<RowM> rows = new List<RowM>();

            // keep track of the last created building and floor in order to write their headers only when building or floors change
            string lastCreatedBuilding = string.Empty;
            // Both trackers start empty, so the first window always differs unless its name is
            // itself empty; such a window would get no header row.
            string lastCreatedFloor = string.Empty;

            try
            {
                // A bold and a regular Arial 10 black font are registered with the generator
                // before any cell format that uses them is built.
                excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
                excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

                // The criterion gives PassTarget and RatioTarget, which are written into the
                // column H and column M formulas as literal numbers.
                CalculationResults results = CalculationResults.GetInstance(CalculationType.VSC, Regulations.VSCQualavik, "meter");
                AssessmentCriterion criteria = results.Criterion;

                string winImageFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;

                for (int i = 0; i < wins.Count; i++)
                {
                    var window = wins[i];
                    // details supplies the existing and proposed values and PassOrFail; a negative
                    // PassOrFail turns the formula columns into the text N/A.
                    ResultDetails details = results.GetResults(window);

                    if (!lastCreatedBuilding.Equals(window.BuildingName))
                    {
                        // No separator comes before the first building; every later building
                        // starts with one empty row, and CreateVSCSummary skips over that row with
                        // its +2 step.
                        if (i > 0)
                        {
                            // add an empty row at the end of each building
                            RowM rowEmpty = new RowM(colsCount);
                            // Columns A to E of the separator keep only some border flags, so the
                            // table's side lines carry on through the blank row.
                            for (int j = 0; j < 5; j++)
                            {
                                rowEmpty[j].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin,
                                    "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            }
                            rowEmpty[5].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[6].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                               "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[7].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[8].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            // Columns J to M keep the yellow fill used by floor and window rows,
                            // so the separator does not break that coloured band.
                            rowEmpty[9].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin,
                               "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[10].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[11].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rowEmpty[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            rows.Add(rowEmpty);
                            windowRowNumber++;
                        }

                        // create a row for the building name
                        RowM row = new RowM(colsCount);
                        for (int j = 0; j < 5; j++)
                        {
                            // The header row is grey with full borders in A to E; F and G, and
                            // then J to M, drop their inner borders so each group reads as one
                            // block.
                            row[j].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        }
                        row[5].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[6].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[7].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[8].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[9].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[10].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[11].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[12].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[0].Content = window.BuildingName;
                        // Only the building name is left-aligned; the other header cells stay
                        // empty and centred.
                        row[0].Format.HorizontalAlign = HorizontalStyles.Left;

                        rows.Add(row);
                        windowRowNumber++;

                        // Clearing the floor makes the first floor of every building get its own
                        // floor rows, even when its name matches the last floor of the previous
                        // building; CreateVSCSummary's floor count relies on the same reset.
                        lastCreatedFloor = string.Empty;
                        lastCreatedBuilding = window.BuildingName;
                    }

                    // A floor change adds two rows: a blank one with formats only, then one that
                    // holds the floor name.
                    if (!lastCreatedFloor.Equals(window.FloorName))
                    {
                        // create a row for the floor name
                        RowM row = new RowM(colsCount);
                        for (int j = 0; j < 5; j++)
                        {
                            row[j].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        }
                        row[5].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[7].Format = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[8].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[9].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[10].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[11].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        row[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin,
                            "Arial", 10, true, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                        // The blank floor row goes in first, so that the named row after it
                        // becomes the last row in the list for the window rows to copy.
                        rows.Add(row);

                        // create a copy of the floor row in order to add to it the floor name
                        RowM floorNameRow = new RowM(colsCount);
                        for (int j = 0; j < colsCount; j++)
                        {
                            // Each cell format is built from the blank row's format, so both floor
                            // rows share the same borders and fills; only the name cell is then
                            // changed.
                            floorNameRow[j].Format = new CellFormatM(row[j].Format);
                        }
                        floorNameRow[0].Content = window.FloorName;
                        floorNameRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        // Bold is set on the floor name; window rows that copy this format turn
                        // bold off again.
                        floorNameRow[0].Format.Bold = true;

                        rows.Add(floorNameRow);
                        // Two rows were added, the blank floor row and the named floor row, so the
                        // counter moves by two.
                        windowRowNumber += 2;

                        lastCreatedFloor = window.FloorName;
                    }

                    // create the window row
                    RowM rowWin = new RowM(colsCount);

                    for (int j = 0; j < colsCount; j++)
                    {
                        // Each window row copies its cell formats from the last row in the list
                        // and then turns bold off. That row is either the floor-name row or the
                        // previous window row, which was itself copied from a floor-name row.
                        // Window rows therefore share the floor rows' borders and yellow fill in
                        // columns J to M.
                        rowWin[j].Format = new CellFormatM(rows[rows.Count - 1][j].Format);
                        rowWin[j].Format.Bold = false;
                    }
                    // Columns A to D come from the room; without a room, each of them shows the
                    // same placeholder text, and a room field that is null gives an empty string,
                    // while other fields are shown in upper case.
                    rowWin[0].Content = (window.Room == null) ? "No room attached" : window.Room.Name;
                    rowWin[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    rowWin[1].Content = (window.Room == null) ? "No room attached" : ((window.Room.PropertyType == null) ? "" : window.Room.PropertyType.ToUpper());
                    rowWin[1].Format.HorizontalAlign = HorizontalStyles.Left;
                    rowWin[2].Content = (window.Room == null) ? "No room attached" : ((window.Room.Description == null) ? "" : window.Room.Description.ToUpper());
                    rowWin[2].Format.HorizontalAlign = HorizontalStyles.Left;
                    rowWin[3].Content = (window.Room == null) ? "No room attached" : ((window.Room.RoomType == null) ? "" : window.Room.RoomType.ToUpper());
                    rowWin[3].Format.HorizontalAlign = HorizontalStyles.Left;

                    // Only the first path returned for the window's VSC image is used as the
                    // hyperlink target.
                    string link = this.winBll.GetImageFilePath(window, CalculationType.VSC, this.BriroliaImageFolder, winImageFormat)[0];
                    // This writes an Excel HYPERLINK formula to the window's image. A double quote
                    // inside the path or window name is doubled so that it stays inside the string literal.
                    rowWin[4].Content = $"=HYPERLINK(\"{link?.Replace("\"", "\"\"")}\", \"{window.Name?.Replace("\"", "\"\"")}\")";
                    rowWin[4].Format.HorizontalAlign = HorizontalStyles.Left;

                    // F holds the existing value and G the proposed value; every formula in H, K,
                    // L and M reads from these two cells.
                    rowWin[5].Content = CreateCellValue(details.Existing);
                    rowWin[6].Content = CreateCellValue(details.Proposed);
                    // The inner Format puts RoundingPrecision into the text and turns each doubled
                    // brace into a placeholder for the outer Format. With precision 2, row 10 and
                    // PassTarget 27, the result is
                    // =IF(ISNUMBER(F10),IF(OR(G10<27,G10>1.005*F10),IF(F10<>0,ROUND(G10/F10,2),"N/A"),"N/A"),"").
                    // The ratio therefore appears only when the proposed value is under the target
                    // or more than 0.5% above the existing value.
                    rowWin[7].Content = details.PassOrFail < 0 ? "N/A" : string.Format(string.Format(@"=IF(ISNUMBER(F{{0}}),IF(OR(G{{0}}<{{1}},G{{0}}>1.005*F{{0}}), IF(F{{0}}<>0,ROUND(G{{0}}/F{{0}},{0}),""N/A""),""N/A""),"""")", this.RoundingPrecision), windowRowNumber, criteria.PassTarget);
                    // Number format id 2 is the built-in 0.00 format, so ratios show two decimals.
                    rowWin[7].Format.NumberFormatId = 2;
                    // Abs makes the order of the corners irrelevant; for example, a top Z of 2.4
                    // and a bottom Z of 0.9 give 1500.
                    rowWin[9].Content = Math.Abs(window.Face.BoundingBox.TopRight.Z - window.Face.BoundingBox.BottomLeft.Z) * 1000;   // The height is stored in meters this is why it is multiplied by 1000
                    // Column K is the loss F minus G; for example, an existing 30 and a proposed
                    // 24 give 6, and the cell is empty when F is not a number.
                    rowWin[10].Content = details.PassOrFail < 0 ? "N/A" : string.Format("=IF(ISNUMBER(F{0}),F{0}-G{0},\"\")", windowRowNumber);
                    // Column L is G/F rounded to RoundingPrecision, but it becomes 1 when F is
                    // zero, so an existing value of 0 never divides by zero; for example, 24/30
                    // with precision 2 gives 0.8.
                    rowWin[11].Content = details.PassOrFail < 0 ? "N/A" : string.Format(string.Format("=IF(ISNUMBER(F{{0}}),IF(F{{0}}<>0,ROUND(G{{0}}/F{{0}}, {0}),1),\"\")", this.RoundingPrecision), windowRowNumber);
                    rowWin[11].Format.NumberFormatId = 2;

                    // Invariant culture keeps a decimal point in the targets inside the formula.
                    // The result is NO only when the proposed value is below PassTarget and the
                    // ratio in L is below RatioTarget; for example, with targets 27 and 0.8, G=24
                    // and L=0.8 give YES. When E is empty, the cell is empty.
                    rowWin[12].Content = details.PassOrFail < 0 ? "N/A" : string.Format(System.Globalization.CultureInfo.InvariantCulture, "=IF(E{0}<>\"\",IF(AND(G{0}<{1}, L{0} < {2}),\"NO\",\"YES\"),\"\")", windowRowNumber, criteria.PassTarget, criteria.RatioTarget);

                    rows.Add(rowWin);

                    windowRowNumber++;
                }

                // With no windows nothing is written, but the conditional formats and the print
                // area below are still set.
                if (rows.Count > 0)
                {
                    excelGenerator.VerticalAlign = VerticalStyles.Center;
                    excelGenerator.HorizontalAlign = HorizontalStyles.Center;

                    // Last row gets a bottom border
                    rows[rows.Count - 1].Cells.ForEach(c => { c.Format.Borders[3] = true; });

                    // Rows are written in order from column A of the starting row, so list
                    // position n ends up on sheet row formulaRow + n.
                    excelGenerator.CreateRows(rows, $"{this.GetLetterFor(0)}{formulaRow}");
                }

                // The quality calculated need to be handled with a conditional formatting
                uint diffiferentFormat = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 2, "0.00");
                uint diffiferentFormatRowMmark = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
                // Window rows begin three rows below the start, after the first building header
                // and its two floor rows. The row in this formula is relative, so each cell in the
                // range checks column M of its own row.
                string conditionalFormulaForFailureResult = string.Format("M{0}=\"NO\"", formulaRow + 3);
                // L and M are shown with the differential formats made above wherever M says NO.
                // The two formats differ only in their number format, 0.00 for the ratio and
                // General for the text, and the range runs to MaxRowsCount, not to the last row
                // written.
                excelGenerator.SetConditionalFormatting($"L{formulaRow + 3}:L{MaxRowsCount}", ConditionalFormatValues.Expression, diffiferentFormat, conditionalFormulaForFailureResult);
                excelGenerator.SetConditionalFormatting($"M{formulaRow + 3}:M{MaxRowsCount}", ConditionalFormatValues.Expression, diffiferentFormatRowMmark, conditionalFormulaForFailureResult);

                // Add this section in order to have the Report tags working
                excelGenerator.SetProjectInformationTags(this.TagsToReplaceByValue);

                // windowRowNumber is now one past the last row written, so the print area also
                // takes in one trailing row.
                excelGenerator.SetPagePrintArea("$A$1", $"$M${windowRowNumber}");
            }
            catch (Exception)
            {
                throw;
            }

            // The same one-past-last value is handed to the caller, who uses it as the print limit
            // in CreateVSCColorCoded.
            vscLastRow = windowRowNumber;

            // The same RowM objects are returned so the colour-coded sheet can write the identical
            // layout without building it again.
            return rows;
        }

        /// <summary>
        /// Creates the VSC Color coded worksheet.
        /// </summary>
        private void CreateVSCColorCoded(List<RowM> rows, int startRow, int lastRow)
        {
            string fillFail = string.Empty;
            string fill1 = string.Empty;
            string fill2 = string.Empty;
            string fill3 = string.Empty;

            // The four legend fills are read from E2 to E5 of the current sheet before any rows
            // are written, and each becomes the fill of one rule on column H.
            fillFail = excelGenerator.GetCellPatternFill("E2");
            fill1 = excelGenerator.GetCellPatternFill("E3");
            fill2 = excelGenerator.GetCellPatternFill("E4");
            fill3 = excelGenerator.GetCellPatternFill("E5");

            // The rows from CreateVSC are written again at startRow, so every formula's row number
            // still matches its position as long as startRow equals the row CreateVSC started at.
            excelGenerator.CreateRows(rows, $"{this.GetLetterFor(0)}{startRow}");

            // The quality calculated need to be handled with a conditional formatting
            uint diffiferentFormat = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 2, "0.00");
            uint diffiferentFormatRowMmark = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
            // Same failure rule as the detail sheet: L and M are shown with the differential
            // formats made above when M says NO, starting three rows below the first header.
            string conditionalFormulaForFailureResult = string.Format("M{0}=\"NO\"", startRow + 3);
            excelGenerator.SetConditionalFormatting($"L{startRow + 3}:L{MaxRowsCount}", ConditionalFormatValues.Expression, diffiferentFormat, conditionalFormulaForFailureResult);
            excelGenerator.SetConditionalFormatting($"M{startRow + 3}:M{MaxRowsCount}", ConditionalFormatValues.Expression, diffiferentFormatRowMmark, conditionalFormulaForFailureResult);

            // Colour the ratio column according to the legend fills
            uint conditionalColor1 = excelGenerator.CreateDifferentialFormats("", fillFail, false, false, 0, "0.00");
            // Ratio cells in rows that column M marks YES get the E2 legend fill.
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, conditionalColor1, $"M{startRow + 3}=\"YES\"");
            uint conditionalColor2 = excelGenerator.CreateDifferentialFormats("", fill1, false, false, 0, "0.00");
            // The remaining rules split column H into bands: 0.7 up to 0.8 takes the E3 fill, 0.6
            // up to 0.7 takes E4, and any value below 0.6 that is not empty takes E5; for example,
            // 0.65 falls in the E4 band.
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, conditionalColor2, $"AND(H{startRow + 3}>=0.7,H{startRow + 3}<0.8)");
            uint conditionalColor3 = excelGenerator.CreateDifferentialFormats("", fill2, false, false, 0, "0.00");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, conditionalColor3, $"AND(H{startRow + 3}>=0.6,H{startRow + 3}<0.7)");
            uint conditionalColor4 = excelGenerator.CreateDifferentialFormats("", fill3, false, false, 0, "0.00");
            excelGenerator.SetConditionalFormatting($"H{startRow + 3}:H{MaxRowsCount}", ConditionalFormatValues.Expression, conditionalColor4, $"AND(H{startRow + 3}<>\"\",H{startRow + 3}<0.6)");

            // Add this section in order to have the Report tags working
            excelGenerator.SetProjectInformationTags(this.TagsToReplaceByValue);
            // lastRow is the value after the last row that CreateVSC handed back.
            excelGenerator.SetPagePrintArea("$A$1", $"$M${lastRow}");
        }

        /// <summary>
        /// Creates the VSC summary using a VSC report for a list of windows that are selected.
        /// </summary>
        /// <param name="wins">The list of selected windows.</param>
        /// <param name="vscStartRow">The starting row.</param>
        private void CreateVSCSummary(List<Window> wins, int vscStartRow)
        {
            // formulaRow is the first data row of the summary sheet, and also where the TOTAL sums
            // begin.
            int formulaRow = excelGenerator.GetStartingRowNumber("A");
            int summaryRow = formulaRow;                // the row that will be used for formulas
            // currentRow is the row of the current building's header on the detail sheet; it
            // starts at the first header that CreateVSC wrote.
            int currentRow = vscStartRow;               // the row from the vsc worksheet
            int endRow = 0;
            int colsCount = 10;                         // variable defined in order to make it easier to change the number of columns
            List<RowM> rows = new List<RowM>();         // list of rows that will be created

            // Floors are counted each time the name changes between consecutive windows, the same
            // test CreateVSC uses to write floor rows, so the counts match the rows written there.
            string lastFloor = string.Empty;            // the last floor seen, used to count the floors of each building

            int winCount = 0;                           // the total number of windows created
            int floorCount = 0;

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");

            // Base format for summary cells: regular weight with some border flags set; several
            // columns below replace its borders or number format.
            CellFormatM format1 = new CellFormatM(new bool[] { true, false, true, false }, BorderStyles.Thin,
                                    "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            for (int i = 0; i < wins.Count; i++)
            {
                var win = wins[i];

                winCount++;
                if (!lastFloor.Equals(win.FloorName))
                {
                    lastFloor = win.FloorName;
                    floorCount++;
                }

                if (winCount > 0)
                {
                    // A summary row is written after the last window of each building, which is
                    // either the final window in the list or one whose next window belongs to
                    // another building.
                    if (i == wins.Count - 1 || !win.BuildingName.Equals(wins[i + 1].BuildingName)) {
                        RowM row = new RowM(colsCount);
                        var cells = row.Cells;

                        for (int j = 0; j < colsCount; j++)
                        {
                            cells[j].Format = new CellFormatM(format1);
                        }
                        // A building block is its header, two rows per floor and one row per
                        // window. For example, a header at row 8 with 2 floors and 5 windows ends
                        // at 8 + 4 + 5 = 17.
                        endRow = currentRow + 2 * floorCount + winCount;
                        // The building name is read back from the header cell in column A of the
                        // detail sheet; a blank cell gives an empty string, not 0.
                        cells[0].Content = $"=IF('Table P1 (VSC)'!A{currentRow}=\"\", \"\",'Table P1 (VSC)'!A{currentRow})";
                        cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[1].Content = winCount;
                        cells[1].Format.NumberFormatId = 0;
                        cells[2].Format.Borders = new bool[] { false, false, false, false };
                        // Ranges start one row below the header. The floor rows inside them hold
                        // no value in H or M, so MIN, MAX and the counts only pick up window rows.
                        cells[2].Content = $"=MIN('Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow})";
                        cells[3].Format.Borders = new bool[] { false, false, false, false };
                        cells[3].Content = $"=MAX('Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow})";
                        // Column E is the midpoint of the smallest and largest ratio, not their
                        // average over all windows.
                        cells[4].Content = $"=(C{summaryRow}+D{summaryRow})/2";
                        cells[5].Format.Borders = new bool[] { false, false, false, false };
                        cells[5].Format.NumberFormatId = 0;
                        // Column F counts the windows marked YES in column M of the detail sheet.
                        cells[5].Content = $"=COUNTIF('Table P1 (VSC)'!M{currentRow + 1}:'Table P1 (VSC)'!M{endRow},\"YES\")";
                        cells[6].Format.Borders = new bool[] { false, false, false, false };
                        cells[6].Format.NumberFormatId = 9;
                        // Column G is the share of YES windows; number format id 9 is the built-in
                        // whole-number percent format, so 3 of 4 shows as 75%.
                        cells[6].Content = $"=F{summaryRow}/B{summaryRow}";
                        // Columns H to J count ratios in the same bands as the colour-coded sheet:
                        // 0.7 up to 0.8, 0.6 up to 0.7, and below 0.6.
                        cells[7].Content = $"=COUNTIFS('Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow},\">=0.7\", 'Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow},\"<0.8\")";
                        cells[7].Format.NumberFormatId = 1;
                        cells[8].Content = $"=COUNTIFS('Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow},\">=0.6\", 'Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow},\"<0.7\")";
                        cells[8].Format.NumberFormatId = 1;
                        cells[9].Content = $"=COUNTIFS('Table P1 (VSC)'!H{currentRow + 1}:'Table P1 (VSC)'!H{endRow},\"<0.6\")";
                        cells[9].Format.NumberFormatId = 1;

                        rows.Add(row);

                        summaryRow++;
                        // After the counts are reset, the next header is two rows past endRow,
                        // skipping the empty separator row; in the example above, the next block
                        // starts at row 19.
                        winCount = floorCount = 0;
                        currentRow = endRow + 2;
                        lastFloor = string.Empty;
                    }
                }
            }

            // The TOTAL row is written only when there is at least one window, so an empty list
            // writes nothing.
            if (wins.Count > 0)
            {
                // Add the TOTAL row at the end of table
                RowM row = new RowM(colsCount);
                for (int j = 0; j < colsCount; j++)
                {
                    row.Cells[j].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin,
                                "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                }
                row.Cells[0].Content = string.Format("TOTAL", summaryRow);
                row.Cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                row.Cells[1].Format.NumberFormatId = 0;
                // The sums run from the first building row to the row before TOTAL; C, D and E get
                // no total.
                row.Cells[1].Content = $"=SUM(B{formulaRow}:B{summaryRow - 1})";
                row.Cells[2].Format.Borders = new bool[] { false, true, false, true };
                row.Cells[3].Format.Borders = new bool[] { false, true, false, true };
                row.Cells[5].Format.Borders = new bool[] { false, true, false, true };
                row.Cells[5].Format.NumberFormatId = 0;
                row.Cells[5].Content = $"=SUM(F{formulaRow}:F{summaryRow - 1})";
                row.Cells[6].Format.Borders = new bool[] { false, true, false, true };
                row.Cells[6].Format.NumberFormatId = 9;
                // The total share is recomputed from the summed F and B, not averaged from the
                // percentages above.
                row.Cells[6].Content = $"=F{summaryRow}/B{summaryRow}";
                row.Cells[7].Content = $"=SUM(H{formulaRow}:H{summaryRow - 1})";
                row.Cells[7].Format.NumberFormatId = 1;
                row.Cells[8].Content = $"=SUM(I{formulaRow}:I{summaryRow - 1})";
                row.Cells[8].Format.NumberFormatId = 1;
                row.Cells[9].Content = $"=SUM(J{formulaRow}:J{summaryRow - 1})";
                row.Cells[9].Format.NumberFormatId = 1;
                rows.Add(row);
            }

            if (rows.Count > 0)
            {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;
                excelGenerator.CreateRows(rows, $"{this.GetLetterFor(0)}{formulaRow}");

                excelGenerator.SetProjectInformationTags(this.TagsToReplaceByValue);
                // summaryRow now points at the TOTAL row, so the print area ends exactly there.
                excelGenerator.SetPagePrintArea("$A$1", $"$J${summaryRow}");
            }
        }
    }
}
