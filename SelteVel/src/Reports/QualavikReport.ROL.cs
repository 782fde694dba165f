/*
 * Builds two spreadsheet tables for a rights-of-light assessment through the shared
 * excelGenerator. CreateROL writes a detailed table with one block per building: a header row,
 * then a spacer row and a name row per floor, one data row per room, and a totals row. Most
 * derived columns are written as Excel formulas, and conditional formatting marks failing ratios.
 * CreateROLSummary then writes one row per building that points back into the sheet 'Table C1 (CL
 * EFZ)'. It rebuilds CreateROL's row positions from rolStartRow and the building and floor counts,
 * so both methods need the same room list in the same order. Grouping only compares neighbouring
 * rooms, so rooms must already be sorted by building and then by floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Results;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {

        /// <summary>
        /// Create RoL
        /// </summary>

        private void CreateROL(List<Room> rooms, out int rolStartRow)
        {
            // Used only as the column index for the CreateRows anchor, so the table always starts
            // in column A.
            int xPosition = 0;
            // The first free row in column A becomes the anchor for every row, formula and
            // conditional-format reference below, and it is returned to the caller through
            // rolStartRow.
            int rowNumber = excelGenerator.GetStartingRowNumber("A");
            rolStartRow = rowNumber;

            // Tracks the first data row of the current building and bounds that building's SUM
            // ranges. It is reset each time a building header is written.
            int rangeROLStartingRow = rowNumber;

            // Mirrors the sheet row that the next RowM added to rowMs will occupy, so formulas in
            // a row can reference their own row. Each rowMs.Add must be matched by an increment
            // here.
            int currentRow = rowNumber;

            // Covers columns A to U; the header only formats indices 0 to 18, and index 20 holds
            // the YES/NO formula.
            int cols = 21;

            List<RowM> rowMs = new List<RowM>();

            string buildingName = string.Empty;

            string floorName = string.Empty;

            // Doubles as the style template: after a building header is built, the floor, data and
            // totals rows are all copied from it with new RowM(row).
            RowM row = new RowM(cols);

            //Create font with style indices
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");    //0
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");   //1

            // Supplies the per-room ROLResultDetails (area, existing, proposed and zone losses)
            // read in the data section.
            var calculationResults = CalculationResults.GetInstance(CalculationType.ROL, Regulations.Qualavik, "feet");
            var assessmentCriteria = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.ROL, Regulations.BRE);

            //Pass tolerance as ROL does not need any pass tolerance vlaue
            var passTolerance = 0.0;
            // By the end of this block passTolerance is always 0. If the criteria are missing it
            // stays 0; if a non-zero value is stored, it is reset to 0 and persisted through
            // ProjectDetails.Update.
            if (assessmentCriteria != null)
            {
                passTolerance = (assessmentCriteria.PassTolerance * 100.0);
                if (passTolerance != 0.0)
                {
                    entBll.DisplayMessage("ROL Pass tolerance value is not set 0. It will be updated to 0 now!");
                    passTolerance = assessmentCriteria.PassTolerance = 0.0;
                    ProjectDetails.Update();
                }
            }

            // A new header or floor block is started only when the name differs from the previous
            // room's name, so unsorted input would repeat headers.
            for (var index = 0; index < rooms.Count; index++)
            {
                var room = rooms[index];
                //BuildingName and Floor name entry
                //Check for duplication
                if (!buildingName.Equals(room.BuildingName))
                {
                    // Column formats for the building header: indices 0 to 15 get the FFA6A6A6
                    // fill argument, 16 gets FFFFFFFF, and 17 to 18 get FFFFFF99. This header
                    // becomes the template for the rows that follow.
                    row = new RowM(cols);

                    row[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[0].Content = room.BuildingName;
                    row[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    row[0].Format.Bold = true;

                    row[1].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[2].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[3].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[4].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[5].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[6].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[7].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[8].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[9].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[10].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[11].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[12].Format = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[13].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[14].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[15].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFA6A6A6", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    // Index 16 has every border flag set to false, leaving a gap column Q between
                    // the loss columns and the highlighted columns R and S.
                    row[16].Format = new CellFormatM(new bool[] { false, false, false, false }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[17].Format = new CellFormatM(new bool[] { true, true, false, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                    row[18].Format = new CellFormatM(new bool[] { false, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFF99", VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);

                    rowMs.Add(row);

                    // The header sits at currentRow, followed by the spacer and floor rows, so the
                    // first data row is currentRow + 3. For a header at row 5: spacer 6, floor 7,
                    // data from 8.
                    rangeROLStartingRow = currentRow + 3;
                    currentRow = currentRow + 1;

                    floorName = string.Empty; // as we are using single sheet for multibuilding, reset floor name after every buildings

                    //As we already incremented the RowM for Data, we just want to increment it for Table Heading etc.
                    buildingName = room.BuildingName;
                }
                
                //Floor name entry
                //Check for duplication
                if (!floorName.Equals(room.FloorName))
                {
                    //Insert empty row before creating floor name
                    var emptyRow = new RowM(row);
                    // The spacer is cloned from the header template, so every column except 17 and
                    // 18 is recoloured, borders 1 and 3 are cleared, and the copied building name
                    // is blanked.
                    for (int j = 0; j < cols; j++)
                    {
                        if (j != 17 && j != 18) // highlighted column white forecolor not required
                            emptyRow[j].Format.ForeColor = "FFFFFFFF";
                        emptyRow[j].Format.Borders[1] = emptyRow[j].Format.Borders[3] = false;
                    }
                    emptyRow[0].Content = string.Empty;
                    rowMs.Add(emptyRow);

                    // Cloned and restyled like the spacer row, but it carries the floor name in
                    // bold in column A.
                    var floorRow = new RowM(row);
                    for (int j = 0; j < cols; j++)
                    {
                        if (j != 17 && j != 18) // highlighted column white forecolor not required
                            floorRow[j].Format.ForeColor = "FFFFFFFF";
                        floorRow[j].Format.Borders[1] = floorRow[j].Format.Borders[3] = false;
                    }

                    floorRow[0].Content = room.FloorName;
                    floorRow[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    floorRow[0].Format.Bold = true;
                    rowMs.Add(floorRow);

                    // Accounts for both the spacer row and the floor-name row.
                    currentRow = currentRow + 2;

                    floorName = room.FloorName;
                }

                //Data Section

                RowM dataRow = new RowM(row);
                // Each data row gets the same restyling as the floor rows. Columns 17 and 18 keep
                // their highlight colour.
                for (int j = 0; j < cols; j++)
                {
                    if (j != 17 && j != 18) // highlighted column white forecolor not required
                        dataRow[j].Format.ForeColor = "FFFFFFFF";
                    dataRow[j].Format.Borders[1] = dataRow[j].Format.Borders[3] = false;
                }

                //Name
                dataRow[0].Content = room.Name;
                dataRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                //Type
                dataRow[1].Content = room.PropertyType != null ? room.PropertyType.ToUpper() : "";
                dataRow[1].Format.HorizontalAlign = HorizontalStyles.Left;

                //Description
                dataRow[2].Content = room.Description != null ? room.Description : "";
                dataRow[2].Format.HorizontalAlign = HorizontalStyles.Left;

                //Use
                dataRow[3].Content = room.RoomType != null ? room.RoomType.ToUpper() : "";
                dataRow[3].Format.HorizontalAlign = HorizontalStyles.Left;

                //Data
                var resultDetails = calculationResults.GetResults(room) as ROLResultDetails;
                dataRow[4].Content = resultDetails.roomArea;
                dataRow[4].Format.NumberFormatId = 165;


                if (resultDetails.Existing >= 0)
                {
                    dataRow[5].Content = resultDetails.Existing;
                    dataRow[5].Format.NumberFormatId = 165;

                }
                else
                {
                    dataRow[5].Content = "N/A";
                }

                if (resultDetails.Proposed >= 0)
                {
                    dataRow[6].Content = resultDetails.Proposed;
                    dataRow[6].Format.NumberFormatId = 165;
                }
                else
                {
                    dataRow[6].Content = "N/A";
                }
                
                // H = existing / area and I = proposed / area, rounded to 3 places. For example,
                // F=45 and E=100 give 0.45, and G=30 gives 0.3.
                dataRow[7].Content = $"=IF(F{currentRow}<>\"\",IF(ISNUMBER(F{currentRow}), ROUND(F{currentRow}/E{currentRow}, 3),\"\"),\"\")";
                dataRow[7].Format.NumberFormatId = 164;

                dataRow[8].Content = $"=IF(G{currentRow}<>\"\",IF(ISNUMBER(G{currentRow}),ROUND(G{currentRow}/E{currentRow}, 3),\"\"),\"\")";
                dataRow[8].Format.NumberFormatId = 164;


                double frontLoss = resultDetails.frontLoss;
                double firstLoss = resultDetails.firstLoss;
                double secondLoss = resultDetails.secondLoss;
                double makeWeightLoss = resultDetails.makeWeightLoss;


                #region ZONE LOSS

                // J totals the four zone-loss columns K to N written just below.
                dataRow[9].Content = $"=SUM(K{currentRow}+L{currentRow}+M{currentRow}+N{currentRow})";
                dataRow[9].Format.NumberFormatId = 165;

                dataRow[10].Content = frontLoss;
                dataRow[10].Format.NumberFormatId = 165;

                dataRow[11].Content = firstLoss;
                dataRow[11].Format.NumberFormatId = 165;

                dataRow[12].Content = secondLoss;
                dataRow[12].Format.NumberFormatId = 165;

                dataRow[13].Content = makeWeightLoss;
                dataRow[13].Format.NumberFormatId = 165;

                // O and P copy R and S when these are positive and clamp them to 0 otherwise; they
                // stay blank while R or S is blank.
                dataRow[14].Content = $"=IF(R{currentRow}<>\"\",IF(R{currentRow}>0,R{currentRow},0),\"\")";
                dataRow[14].Format.NumberFormatId = 165;
                dataRow[15].Content = $"=IF(S{currentRow}<>\"\",IF(S{currentRow}>0,S{currentRow},0),\"\")";
                dataRow[15].Format.NumberFormatId = 165;

                #endregion

                // Weighted loss: K×1.5 + L + M×0.5 + N×0.25. For example, K=10, L=20, M=8 and N=4
                // give 15+20+4+1 = 40.
                dataRow[17].Content = $"=SUM((K{currentRow}*1.5)+L{currentRow}+(M{currentRow}*0.5)+(N{currentRow}*0.25))";
                dataRow[17].Format.NumberFormatId = 165;

                // Converts R with the square-foot-to-square-metre factor, so R=40 gives about
                // 3.716.
                dataRow[18].Content = $"=R{currentRow}*0.09290304";
                dataRow[18].Format.NumberFormatId = 165;

                double rolValue;
                // A property type that is null or has no entry in ROLPassValues falls back to a
                // pass value of 0.5.
                if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out rolValue))
                {
                    rolValue = 0.5;
                }

                // Scaled to a percentage because the formula below compares I×100 with it. For
                // example, 0.5 becomes 50, and I=0.42 gives 42 < 50.
                rolValue = rolValue * 100.0;

                // Column U is filled only when column A contains "/". It shows YES when O exceeds
                // 0.04999, the proposed ratio is below the existing ratio minus passTolerance, and
                // the proposed percentage is below rolValue; otherwise it shows NO.
                dataRow[20].Content = $"=IF(ISNUMBER(SEARCH(\"/\",A{currentRow})),IF(AND($O{currentRow}>0.04999, $I{currentRow} < ($H{currentRow} - {passTolerance}),($I{currentRow} * 100.0 )<{rolValue}),\"YES\",\"NO\"),\"\")";


                rowMs.Add(dataRow);

                // After this increment, currentRow points at the row a totals row would occupy,
                // which the totals formulas rely on.
                currentRow += 1;

                //Once the current loop is completed and still if we dont have any results generated for rooms, no need for totals header..hence having the below check
                if (rowMs.Count > 0)
                {
                    //Property values totals
                    if (index == rooms.Count - 1 || !room.BuildingName.Equals(rooms[index + 1].BuildingName))
                    {
                        // A totals row is written after the last room of each building. It is
                        // checked against the next room's name, or against the end of the list.
                        RowM cellTotalRow = new RowM(row);
                        for (int j = 0; j < cols - 2; j++)
                        {
                            cellTotalRow[j].Format.ForeColor = "FFFFFFFF";
                            cellTotalRow[j].Format.Borders[1] = cellTotalRow[j].Format.Borders[3] = true;
                        }
                        cellTotalRow[0].Content = "TOTALS";
                        cellTotalRow[0].Format.Bold = true;
                        cellTotalRow[0].Format.HorizontalAlign = HorizontalStyles.Left;

                        // Sums run from the building's first data row to the row just above the
                        // totals. The ranges also cover floor spacer and name rows, whose text or
                        // blank cells SUM ignores.
                        cellTotalRow[4].Content = $"=SUM(E{rangeROLStartingRow}:E{currentRow - 1})";
                        cellTotalRow[4].Format.NumberFormatId = 165;

                        cellTotalRow[5].Content = $"=SUM(F{rangeROLStartingRow}:F{currentRow - 1})";
                        cellTotalRow[5].Format.NumberFormatId = 165;

                        cellTotalRow[6].Content = $"=SUM(G{rangeROLStartingRow}:G{currentRow - 1})";
                        cellTotalRow[6].Format.NumberFormatId = 165;

                        cellTotalRow[7].Content = $"=IF(E{currentRow}<>\"\",IF(ISNUMBER(E{currentRow}), ROUND(F{currentRow}/E{currentRow}, 3),\"-\"),\"\")";
                        cellTotalRow[7].Format.NumberFormatId = 164;

                        cellTotalRow[8].Content = $"=IF(E{currentRow}<>\"\",IF(ISNUMBER(E{currentRow}), ROUND(G{currentRow}/E{currentRow}, 3),\"-\"),\"\")";
                        cellTotalRow[8].Format.NumberFormatId = 164;

                        cellTotalRow[9].Content = $"=SUM(J{rangeROLStartingRow}:J{currentRow - 1})";
                        cellTotalRow[9].Format.NumberFormatId = 165;

                        cellTotalRow[10].Content = $"=SUM(K{rangeROLStartingRow}:K{currentRow - 1})";
                        cellTotalRow[10].Format.NumberFormatId = 165;

                        cellTotalRow[11].Content = $"=SUM(L{rangeROLStartingRow}:L{currentRow - 1})";
                        cellTotalRow[11].Format.NumberFormatId = 165;

                        cellTotalRow[12].Content = $"=SUM(M{rangeROLStartingRow}:M{currentRow - 1})";
                        cellTotalRow[12].Format.NumberFormatId = 165;

                        cellTotalRow[13].Content = $"=SUM(N{rangeROLStartingRow}:N{currentRow - 1})";
                        cellTotalRow[13].Format.NumberFormatId = 165;

                        cellTotalRow[14].Content = $"=SUM(O{rangeROLStartingRow}:O{currentRow - 1})";
                        cellTotalRow[14].Format.NumberFormatId = 165;

                        cellTotalRow[15].Content = $"=SUM(P{rangeROLStartingRow}:P{currentRow - 1})";
                        cellTotalRow[15].Format.NumberFormatId = 165;

                        cellTotalRow[17].Content = $"=SUM(R{rangeROLStartingRow}:R{currentRow - 1})";
                        cellTotalRow[17].Format.NumberFormatId = 165;

                        cellTotalRow[18].Content = $"=SUM(S{rangeROLStartingRow}:S{currentRow - 1})";
                        cellTotalRow[18].Format.NumberFormatId = 165;

                        rowMs.Add(cellTotalRow);

                        // The blank row that follows the totals is the reason the next building's
                        // header falls two rows below the totals row.
                        RowM emptyTotalRow = new RowM(cols);
                        rowMs.Add(emptyTotalRow);

                        currentRow += 2;
                    }
                }
            }

            // The generated rows are written in one call, anchored at column A of the starting
            // row.
            if (rowMs.Count > 0)
            {
                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(xPosition)}{rowNumber}");

                foreach (var item in ProjectDetails.Instance.ROLPassValues)
                {
                    // The three differential formats are created again for every ROLPassValues
                    // entry. Each entry then adds its own rule to the same ranges.
                    var percentDXF = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 164u, "0.0%");
                    var numberDXF = excelGenerator.CreateDifferentialFormats("FFFF0000", "", false, false, 165u, "0.0");
                    var fillDXF = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", false, false, 165u, "0.0");

                    // The rule's references are anchored at rowNumber + 3, the first data row of
                    // the first building, so Excel shifts them relative to each row in the range.
                    // The rule matches rows whose type equals the key, whose proposed ratio is
                    // below the pass value, and whose proposed ratio is below the existing ratio
                    // minus the tolerance fraction. Invariant formatting keeps a '.' decimal
                    // separator in the formula.
                    string passRule = FormattableString.Invariant($"AND(B{rowNumber + 3}=\"{item.Key}\", I{rowNumber + 3}<{item.Value}, I{rowNumber + 3}< (H{rowNumber + 3} - {passTolerance/100.0}))");

                    excelGenerator.SetConditionalFormatting($"I{rowNumber + 3}:I{MaxRowsCount}", ConditionalFormatValues.Expression, percentDXF, passRule);
                    excelGenerator.SetConditionalFormatting($"O{rowNumber + 3}:O{MaxRowsCount}", ConditionalFormatValues.Expression, numberDXF, passRule);
                    excelGenerator.SetConditionalFormatting($"P{rowNumber + 3}:P{MaxRowsCount}", ConditionalFormatValues.Expression, numberDXF, passRule);

                    excelGenerator.SetConditionalFormatting($"R{rowNumber + 3}:R{MaxRowsCount}", ConditionalFormatValues.Expression, fillDXF, passRule);
                    excelGenerator.SetConditionalFormatting($"S{rowNumber + 3}:S{MaxRowsCount}", ConditionalFormatValues.Expression, fillDXF, passRule);
                }
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // currentRow - 1 is the blank row after the final totals, so the print area ends
                // just below the last table row.
                excelGenerator.SetPagePrintArea("$A$1", $"$S${currentRow - 1}");
            }
        }

        /// <summary>
        /// Summary for Rol
        /// </summary>

        private void CreateROLSummary(List<Room> rooms, int rolStartRow)
        {
            // Despite its name, this holds a row number: the summary's first row, which the SUM
            // ranges at the bottom reuse.
            int xPosition = excelGenerator.GetStartingRowNumber("A");
            // yRow is the sheet row of the summary row being built, so the formulas in columns L
            // and N reference their own row.
            int yRow = xPosition;
            // Starts at the detail table's first building header and is recomputed to point at
            // each building's totals row.
            int tabRowCalcReferenceRow = rolStartRow;

            int cols = 14;

            int redValuesCount = 0;
            List<RowM> rowMs = new List<RowM>();

            string floorName = string.Empty;
            int currentPropertyCount = 0;
            int currentFloorCount = 0;

            //Create font with style indices
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");    //0
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");   //1

            // ratioTolerance comes from this criterion and is used as a fraction of the ratio. It
            // is read without checking whether the cast returned null.
            var assessmentCriteria = CalculationResults.GetInstance(CalculationType.ROL, Regulations.Qualavik, "meter").Criterion as ROLBRECriterion;

            for (int i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];

                #region TryGetValue

                // Counts distinct floors per building the same way CreateROL inserts floor rows,
                // so the computed row offsets match.
                if (!floorName.Equals(room.FloorName))
                {
                    floorName = room.FloorName;
                    currentFloorCount++;
                }

                // The red count is recomputed from the room's lit-area results: index 0 is
                // existing and index 1 is proposed. It is not read back from the detail sheet.
                var lightResults = room.LitAreas[CalculationType.ROL].Result;

                var existingResult = lightResults[0];
                var proposedResult = lightResults[1];

                // Rooms with a negative proposed result, shown as "N/A" in the detail table, are
                // never counted as failing.
                if (proposedResult >= 0)
                {
                    double roomArea = room.Face.Area;//roomArea does not depend on Existing surface result

                    var ratioTolerance = assessmentCriteria.PassTolerance;

                    double rolValue;
                    if (room.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(room.PropertyType, out rolValue))
                    {
                        rolValue = 0.5;
                    }

                    // For example, existing 45 and proposed 30 on a face area of 100 give 0.45 and
                    // 0.3. With a pass value of 0.5 and a tolerance of 0, 0.3 < 0.5 and 0.3 <
                    // 0.45, so the room counts as red.
                    var existingRatioResult = Math.Round(existingResult / roomArea, 3);
                    var proposedRatioResult = Math.Round(proposedResult / roomArea, 3);

                    //Proposed ratio is less than rolValue and less than existing ratio minus ratioTolerance
                    if (proposedRatioResult < rolValue && proposedRatioResult < (existingRatioResult - ratioTolerance))
                    {
                        redValuesCount++;
                    }
                }

                #endregion

                currentPropertyCount++;

                // Emits one summary row per building, using the same end-of-building test as the
                // totals row in CreateROL.
                if (i == rooms.Count - 1 || !room.BuildingName.Equals(rooms[i + 1].BuildingName))
                {
                    // The detail totals row sits at header + 1 + 2 × floors + rooms. For 1 floor
                    // and 3 rooms: header r, spacer r+1, floor r+2, data r+3 to r+5, totals r+6.
                    tabRowCalcReferenceRow = rolStartRow + 2 * currentFloorCount + currentPropertyCount + 1;

                    RowM row = new RowM(cols);
                    row.Cells.ForEach(c => c.Format.SetFonts("Arial", 10, false, false, "FF000000"));

                    // Column A mirrors the building header cell, and column B mirrors the property
                    // type of the building's first data row (header + 3).
                    row[0].Content = $"=IF('Table C1 (CL EFZ)'!A{rolStartRow}=\"\", \"\",'Table C1 (CL EFZ)'!A{rolStartRow})";
                    row[0].Format.Borders[2] = true;
                    row[0].Format.HorizontalAlign = HorizontalStyles.Left;

                    row[1].Content = $"=IF('Table C1 (CL EFZ)'!B{rolStartRow + 3}=\"\", \"\",'Table C1 (CL EFZ)'!B{rolStartRow + 3})";

                    // Column C shows YES when at least one room in the building failed, and D
                    // holds the number of failing rooms.
                    row[2].Content = redValuesCount > 0 ? "YES" : "NO";

                    row[3].Content = redValuesCount;
                    row[3].Format.NumberFormatId = 1;
                    row[3].Format.Borders[2] = true;

                    // Columns E to J pull the building's totals for detail columns K to P.
                    row[4].Content = $"=IF('Table C1 (CL EFZ)'!K{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!K{tabRowCalcReferenceRow})";
                    row[4].Format.NumberFormatId = 165;

                    row[5].Content = $"=IF('Table C1 (CL EFZ)'!L{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!L{tabRowCalcReferenceRow})";
                    row[5].Format.NumberFormatId = 165;

                    row[6].Content = $"=IF('Table C1 (CL EFZ)'!M{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!M{tabRowCalcReferenceRow})";
                    row[6].Format.NumberFormatId = 165;

                    row[7].Content = $"=IF('Table C1 (CL EFZ)'!N{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!N{tabRowCalcReferenceRow})";
                    row[7].Format.NumberFormatId = 165;
                    row[7].Format.Borders[2] = true;

                    row[8].Content = $"=IF('Table C1 (CL EFZ)'!O{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!O{tabRowCalcReferenceRow})";
                    row[8].Format.NumberFormatId = 165;
                    
                    row[9].Content = $"=IF('Table C1 (CL EFZ)'!P{tabRowCalcReferenceRow}=\"\", \"\",'Table C1 (CL EFZ)'!P{tabRowCalcReferenceRow})";
                    row[9].Format.Borders[2] = true;

                    // K holds the fixed yield 6, and M holds the fixed factor 5 used in column N.
                    row[10].Content = 6;
                    row[10].Format.NumberFormatId = 1;
                    row[10].Format.Borders[2] = true;

                    // Book value = I × 5 × (100 / yield), rounded to the nearest 1000, as the
                    // notes below describe. For example, I=40 with yield 6 gives 3333.3, which
                    // rounds to 3000. Column N then gives 3000 × 5 = 15000. Both show "0" when no
                    // room failed.
                    row[11].Content = $"=IF(D{yRow}=0,\"0\",MROUND(I{yRow}*5*(100/K{yRow}),1000))";
                    row[11].Format.NumberFormatId = 3;
                    row[11].Format.Borders[2] = true;

                    row[12].Content = 5;
                    row[12].Format.NumberFormatId = 1;
                    row[12].Format.Borders[2] = true;

                    row[13].Content = $"=IF(D{yRow}=0,\"0\",L{yRow}*M{yRow})";
                    row[13].Format.NumberFormatId = 3;
                    row[13].Format.Borders[2] = true;

                    rowMs.Add(row);

                    // Resets the per-building counters. The next building header in the detail
                    // table lies two rows below this building's totals, past the blank spacer row.
                    redValuesCount = 0;
                    yRow += 1;
                    currentPropertyCount = currentFloorCount = 0;
                    rolStartRow = tabRowCalcReferenceRow + 2;

                    floorName = string.Empty; // as we are using single sheet for multibuilding, reset floor name after every buildings
                }
            }

            // Blank rows and totals rows are built only if there was at least one room. The column
            // border pattern of the data rows is repeated so the table edges continue.
            if (rooms.Count > 0)
            {
                RowM row = new RowM(cols);
                row.Cells.ForEach(c => c.Format.SetFonts("Arial", 10, false, false, "FF000000"));

                row[0].Format.Borders[2] = true;
                row[3].Format.Borders[2] = true;
                row[7].Format.Borders[2] = true;

                row[9].Format.Borders[2] = true;
                row[10].Format.Borders[2] = true;
                row[11].Format.Borders[2] = true;
                row[12].Format.Borders[2] = true;
                row[13].Format.Borders[2] = true;

                // A blank row separates the building rows from the totals. yRow is advanced past
                // it so the totals row's own row number is known.
                RowM emptyRow = new RowM(row);
                emptyRow.Cells.ForEach(c => c.Content = string.Empty);
                rowMs.Add(emptyRow);

                yRow += 1;

                // Each totals-row cell is blank and bold with border 3 set. Only the label and sum
                // cells in columns K to N get all four borders.
                RowM totalRow = new RowM(row);
                totalRow.Cells.ForEach(c => { c.Content = string.Empty; c.Format.Bold = true; c.Format.Borders[3] = true; });

                totalRow[10].Content = $"TOTAL";
                totalRow[10].Format.Borders = new bool[] { true, true, true, true };

                // Sums the book-value column L from the first summary row down to the blank row
                // above the totals, with the blank row included in the range.
                totalRow[11].Content = $"=SUM(L{xPosition}:L{yRow - 1})";
                totalRow[11].Format.Borders = new bool[] { true, true, true, true };
                totalRow[11].Format.NumberFormatId = 3;

                totalRow[12].Content = $"TOTAL";
                totalRow[12].Format.Borders = new bool[] { true, true, true, true };

                totalRow[13].Content = $"=SUM(N{xPosition}:N{yRow - 1})";
                totalRow[13].Format.Borders = new bool[] { true, true, true, true };
                totalRow[13].Format.NumberFormatId = 3;

                rowMs.Add(totalRow);

                yRow += 1;
            }

            if (rowMs.Count > 0)
            {
                excelGenerator.VerticalAlign = VerticalStyles.Center;
                excelGenerator.HorizontalAlign = HorizontalStyles.Center;

                // The rows are written starting at column A of the first summary row. Alignment is
                // set on the generator first.
                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(0)}{xPosition}");

                // The notes start a few rows below the totals row. yRow is one past the totals row
                // at this point.
                excelGenerator.SetCellValue("NOTES:", $"A{yRow + 3}");
                excelGenerator.SetCellValue("*The 'book value' for each property reflects the loss of amenity due to interference with rights of light. This uses the traditional method of taking the EFZ loss and multiplying a value for light (we have used £5 per sq ft) and an appropriate years", $"A{yRow + 5}");
                excelGenerator.SetCellValue("purchase for the building (i.e. 100 divided by the yield shown in the above table). The book value has then been rounded to the nearest £1,000.", $"A{yRow + 6}");
                excelGenerator.SetCellValue("One must also consider compensation based on a share of the net development profit from the part of the proposed building infringing the rights of light.", $"A{yRow + 7}");
                excelGenerator.SetCellValue("One must also consider compensation based on a share of the net development profit from the part of the proposed building infringing the rights of light.", $"A{yRow + 8}");
                excelGenerator.SetCellValue("These figures are for initial budgetary purposes only. One must also consider compensation based on a share of the net development profit from the part of the proposed building infringing the rights of light.", $"A{yRow + 9}");

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

                // yRow - 1 is the summary totals row, so the print area ends there and the notes
                // below fall outside it.
                excelGenerator.SetPagePrintArea("$A$1", $"$N${yRow - 1}");
            }
        }        
    }
}
