/*
 * Builds the ADF sheets through the shared excelGenerator. These are a per-room results table with
 * color-banded conditional formatting, a per-type summary made of COUNTIFS formulas over the
 * 'Table P7 (ADF LightWithin)' sheet, and a per-building summary whose type counts are computed in
 * code. All three use the same four bands for a value against its required value R: at or above R,
 * from 0.8R up to R, from 0.6R up to 0.8R, and below 0.6R. Each method collects RowM objects and
 * tracks the worksheet row each one will land on, so formulas can point at their own row. It
 * writes them in one CreateRows call from the sheet's starting row, then sets project tags and the
 * print area.
 */
#region USINGS
using DocumentFormat.OpenXml.Spreadsheet;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

#endregion

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        #region PRIVATE METHODS

        /// <summary>
        /// Draws the table of results for all the individual rooms.
        /// </summary>
        /// <param name="rows">Rows to be drawn.</param>
        private void CreateADFColorCoded(List<RowM> rows, int startRow, int lastRow, List<string> reflectanceValues)
        {
            //Construct colorCodes for psi conditional formatting
            String aqua = "";
            String blue = "";
            String orange = "";
            String red = "";
            // The fills of cells E2 to E5 are read from the template, so the four bands below
            // reuse whatever colors those cells already have: aqua for G at or above J, then blue,
            // orange and red for the lower bands.
            aqua = excelGenerator.GetCellPatternFill("E2");
            blue = excelGenerator.GetCellPatternFill("E3");
            orange = excelGenerator.GetCellPatternFill("E4");
            red = excelGenerator.GetCellPatternFill("E5");

            // reflectanceValues must hold at least six entries. The first three go to B10–B12 and
            // the next three to F10–F12. A shorter list throws here, before any row is written.
            excelGenerator.SetCellValue(reflectanceValues[0], "B10");
            excelGenerator.SetCellValue(reflectanceValues[1], "B11");
            excelGenerator.SetCellValue(reflectanceValues[2], "B12");
            excelGenerator.SetCellValue(reflectanceValues[3], "F10");
            excelGenerator.SetCellValue(reflectanceValues[4], "F11");
            excelGenerator.SetCellValue(reflectanceValues[5], "F12");

            //write calculation rows
            excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(0), startRow));

            //apply conditional formatting
            uint formatId = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFFFFF99", true, false, 0, "General");
            // The formula is written for the first formatted row (startRow + 3), and Excel shifts
            // the relative K reference for each later row in the range. SEARCH ignores case and
            // returns an error when the text is absent, which a rule treats as false. So any cell
            // containing "no" in any case anywhere in its text is highlighted.
            string formula = String.Format("SEARCH(\"NO\",K{0})>0", startRow + 3);
            // Highlighting covers rows startRow + 3 to MaxRowsCount only, so rows written past
            // MaxRowsCount stay unformatted.
            excelGenerator.SetConditionalFormatting(string.Format("K{0}:K{1}", startRow + 3, this.MaxRowsCount)
                                                        , DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression
                                                        , formatId
                                                        , formula);
            // comparison color coding
            uint ADFColDifFormat0 = excelGenerator.CreateDifferentialFormats("", aqua, false, false, 0, "0.00");
            // The G<>"" guard matters because an empty cell compares as zero. Without it, blank G
            // cells beside a positive J would fall into the red band below.
            excelGenerator.SetConditionalFormatting(string.Format("G{0}:G{1}", startRow + 3, this.MaxRowsCount)
                                                        , DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression
                                                        , ADFColDifFormat0
                                                        , String.Format("AND(G{0}<>\"\",G{0}>=J{0})", startRow + 3));
            uint ADFColDifFormat1 = excelGenerator.CreateDifferentialFormats("", blue, false, false, 0, "0.00");
            // Blue band, from 0.8 of J up to but not including J. For example, with J = 2.00 and G
            // = 1.70, 1.70 is at least 1.60 and below 2.00, so the cell turns blue.
            excelGenerator.SetConditionalFormatting(string.Format("G{0}:G{1}", startRow + 3, this.MaxRowsCount)
                                                        , DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression
                                                        , ADFColDifFormat1
                                                        , String.Format("AND(G{0}<>\"\",G{0}>=J{0}*0.8,G{0}<J{0}*1)", startRow + 3));
            uint ADFColDifFormat2 = excelGenerator.CreateDifferentialFormats("", orange, false, false, 0, "0.00");
            // Orange band, from 0.6 of J up to but not including 0.8 of J; with J = 2.00 that is
            // 1.20 up to below 1.60.
            excelGenerator.SetConditionalFormatting(string.Format("G{0}:G{1}", startRow + 3, this.MaxRowsCount)
                                                        , DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression
                                                        , ADFColDifFormat2
                                                        , String.Format("AND(G{0}<>\"\",G{0}>=J{0}*0.6,G{0}<J{0}*0.8)", startRow + 3));
            uint ADFColDifFormat3 = excelGenerator.CreateDifferentialFormats("", red, false, false, 0, "0.00");
            // Red band, below 0.6 of J. For a positive J the four bands do not overlap, so a
            // non-empty value matches exactly one of the four rules.
            excelGenerator.SetConditionalFormatting(string.Format("G{0}:G{1}", startRow + 3, this.MaxRowsCount)
                                                        , DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression
                                                        , ADFColDifFormat3
                                                        , String.Format("AND(G{0}<>\"\",G{0}<0.6*J{0})", startRow + 3));

            //add project information
            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

            //set print area to first column -> row count
            excelGenerator.SetPagePrintArea("$A$1", string.Format("$L${0}", lastRow));
        }

        /// <summary>
        /// Draws the table of results for all the individual rooms.
        /// </summary>
        /// <param name="rooms">Rooms to be drawn.</param>
        private void CreateADFSummary(List<Room> rooms, int adfStartRow)
        {
            int worksheetIndex = 0;
            // currentRow starts at the first row the table is written to and advances once per
            // RowM added. Each formula can then name the row its own RowM will occupy when
            // CreateRows writes the list from startRow.
            int startRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = startRow;
            int summaryColCount = 9;
            // The COUNTIFS formulas read the source sheet from row 17 down to row xcl - 1,
            // comparing column D with the room type and column G with RequiredADF.
            int summaryStartRow = 17;
            List<RowM> rows = new List<RowM>();
            string type = string.Empty;
            // Sorting puts rooms of one type next to each other. The loop relies on this, because
            // it opens a new summary row only when a room's type differs from the previous room's.
            rooms = rooms.OrderBy(r => r.RoomType).ToList();
            // cf is the bordered Arial 10 template that every type-row cell is built from.
            CellFormatM cf = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");
            for (int i = 0; i < rooms.Count; i++)
            {
                Room r = rooms[i];

                // type starts empty, so the first room opens the first row. Later rooms of the
                // same type, compared ignoring case, add nothing, so each row takes RequiredADF
                // from the first room of its type.
                if (!r.RoomType.Equals(type, StringComparison.OrdinalIgnoreCase))
                {
                    RowM row = new RowM(summaryColCount);
                    row.Cells.ForEach(c =>
                    {
                        // Each cell gets a new format object built from cf, so the later alignment
                        // and number-format changes on single cells apply to that cell alone.
                        // Number format 0 is the built-in General format.
                        c.Format = new CellFormatM(cf);
                        c.Format.NumberFormatId = 0;// No need for fancy
                    });
                    // The upper-cased type is both the displayed label and the COUNTIFS criterion.
                    // COUNTIFS text matching ignores case, so it still matches the source sheet's
                    // type text.
                    string ty = r.RoomType != null ? r.RoomType.ToUpper() : "";
                    row[1].Content = ty; //room type
                    row[1].Format.HorizontalAlign = HorizontalStyles.Left;
                    row[2].Content = r.RequiredADF; //required ADF
                    // Column D adds up the four band counts in E, G, H and I. It counts matching
                    // source rows that fall in some band rather than counting rooms directly.
                    row[3].Content = $"=SUM(E{currentRow}+G{currentRow}+H{currentRow}+I{currentRow}+J{currentRow})"; //number of results 
                    // Column E counts source rows whose type matches and whose value is at least
                    // RequiredADF; RequiredADF 2 gives the criterion ">=2".
                    row[4].Content = $"=COUNTIFS('Table P7 (ADF LightWithin)'!D{summaryStartRow}:'Table P7 (ADF LightWithin)'!D{xcl-1},\"{ty}\",'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\">={r.RequiredADF}\")"; //number of MEETS

                    // Number format 9 is the built-in whole-percent format.
                    row[5].Content = $"=E{currentRow}/D{currentRow}"; //percentage
                    row[5].Format.NumberFormatId = 9;
                    // Column G counts the 0.8 to 1 band; with RequiredADF 2 the criteria are
                    // ">=1.6" and "<2", the same band the blue rule colors.
                    row[6].Content = $"=COUNTIFS('Table P7 (ADF LightWithin)'!D{summaryStartRow}:'Table P7 (ADF LightWithin)'!D{xcl-1},\"{ty}\",'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\">={r.RequiredADF * 0.8 }\", 'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\"<{r.RequiredADF * 1}\")"; //MARGINAL
                    // Column H counts the 0.6 to 0.8 band; with RequiredADF 2 the criteria are
                    // ">=1.2" and "<1.6".
                    row[7].Content = $"=COUNTIFS('Table P7 (ADF LightWithin)'!D{summaryStartRow}:'Table P7 (ADF LightWithin)'!D{xcl-1},\"{ty}\",'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\">={r.RequiredADF * 0.6 }\", 'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\"<{r.RequiredADF * 0.8}\")"; //BORDERLINE
                    row[8].Content = $"=COUNTIFS('Table P7 (ADF LightWithin)'!D{summaryStartRow}:'Table P7 (ADF LightWithin)'!D{xcl-1},\"{ty}\",'Table P7 (ADF LightWithin)'!G{summaryStartRow}:'Table P7 (ADF LightWithin)'!G{xcl-1},\"<{r.RequiredADF * 0.6}\")";

                    rows.Add(row);
                    // Remembering the type makes the next room of a different type start a new
                    // row. currentRow keeps pace with the rows added.
                    type = r.RoomType;
                    currentRow++;
                }
            }
            // With no rooms nothing is written at all, including the project tags and the print
            // area.
            if (rooms.Count > 0)
            {
                // Every total cell gets its own new bordered format. Cells A and C get a format
                // but no content, so the border runs along the whole row.
                RowM row = new RowM(summaryColCount);
                row[0].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[1].Content = $"TOTAL"; //room type
                row[1].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[1].Format.Bold = true;
                row[1].Format.HorizontalAlign = HorizontalStyles.Left;
                row[2].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                // At this point currentRow is the total row's own row. Three types written from
                // row 20 fill rows 20–22, so the totals sum D20:D22 and sit on row 23.
                row[3].Content = $"=SUM(D{startRow}:D{currentRow - 1})"; //number of results 
                row[3].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[3].Format.NumberFormatId = 0;
                row[3].Format.Bold = true;
                row[4].Content = $"=SUM(E{startRow}:E{currentRow - 1})"; //number of MEETS
                row[4].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[4].Format.NumberFormatId = 0;
                row[4].Format.Bold = true;
                // The total percentage divides the summed E by the summed D on this same row
                // rather than averaging the type percentages.
                row[5].Content = $"=E{currentRow}/D{currentRow}"; //percentage
                row[5].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[5].Format.NumberFormatId = 9;
                row[5].Format.Bold = true;
                row[6].Content = $"=SUM(G{startRow}:G{currentRow - 1})"; //MARGINAL
                row[6].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[6].Format.NumberFormatId = 0;
                row[6].Format.Bold = true;
                row[7].Content = $"=SUM(H{startRow}:H{currentRow - 1})"; //BORDERLINE
                row[7].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[7].Format.NumberFormatId = 0;
                row[7].Format.Bold = true;
                row[8].Content = $"=SUM(I{startRow}:I{currentRow - 1})";
                row[8].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                row[8].Format.NumberFormatId = 0;
                row[8].Format.Bold = true;
                rows.Add(row);
                // All type rows and the total row are written in one call, starting in the column
                // for index 0 at startRow.
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(worksheetIndex), startRow));

                //add project information
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

                //set print area to first column -> row count
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$I${0}", currentRow));
            }
        }

        /// <summary>
        /// Draws the table of results for each building and its rooms.
        /// </summary>
        /// <param name="rooms">Rooms to be drawn.</param>
        private void CreateAdfBuildingSummary(List<Room> rooms)
        {
            int worksheetIndex = 0;
            // startRow is where the first building block is written, and currentRow tracks the row
            // of the next RowM from there.
            int startRow = excelGenerator.GetStartingRowNumber("A");
            int summaryColCount = 9;
            int currentRow = startRow;
            List<Room> buildingRooms = new List<Room>();
            List<RowM> rows = new List<RowM>();
            RowM toolRow = new RowM(summaryColCount);
            List<CellM> toolCells = toolRow.Cells;
            // rooms[0] is read before the loop, so the list must not be empty. A building ends
            // whenever the name changes, so rooms are expected to be grouped by building; a
            // building split into separate runs gets separate blocks.
            string currentBuilding = rooms[0].BuildingName;
            // typeRooms holds the rooms of the current type run and is passed whole to the
            // summaryCalc counting methods.
            List<ComputableEntity> typeRooms = new List<ComputableEntity>();
            // worksheetRow counts the type rows written for the current building. It is used to
            // find where the building's block starts for the total sums and the merge.
            int worksheetRow = 0;

            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");
            // One calculator instance is obtained once and reused for every type run.
            var summaryCalc = CalculationResults.GetInstance(CalculationType.ADF, Regulations.RECOMMENDATION, "meter");

            // The loop runs one step past the end. On that last pass r is null and serves as a
            // sentinel that flushes the final building.
            for (int i = 0; i <=rooms.Count; i++)
            {
                Room r = i<rooms.Count?rooms[i]:null;

                // i == rooms.Count is tested first, so the sentinel pass never reads
                // r.BuildingName. Building names are compared case-sensitively, unlike room types.
                if (i == rooms.Count || !currentBuilding.Equals(r.BuildingName))
                {
                    // buildingRooms holds one building's rooms. They are sorted by type so each type forms
                    // one run, and a subtotal row is written each time the type changes.
                    buildingRooms = buildingRooms.OrderBy(r1 => r1.RoomType).ToList();
                    // buildingRooms is never empty here: the first room matches currentBuilding,
                    // and every flush follows at least one add.
                    string type = buildingRooms[0].RoomType;

                    for (int j = 0; j < buildingRooms.Count; j++)
                    {
                        Room room = buildingRooms[j];
                        // A change of type closes the run held in typeRooms. That row is
                        // written from the previous type's rooms before the current room starts
                        // the new run.
                        if (!room.RoomType.Equals(type, StringComparison.OrdinalIgnoreCase))
                        {
                            toolRow = new RowM(summaryColCount);
                            toolCells = toolRow.Cells;
                            for (int h = 0; h < summaryColCount; h++)
                            {
                                toolCells[h].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                            }
                            // Building name, type and RequiredADF come from the first room in the
                            // run.
                            Room firstRoom = ((Room)typeRooms[0]);
                            toolCells[0].Content = firstRoom.BuildingName;
                            toolCells[1].Content = firstRoom.RoomType.ToUpper();
                            toolCells[2].Content = firstRoom.RequiredADF;
                            toolCells[2].Format.NumberFormatId = 2;
                            // D and E hold computed numbers, not formulas, so they don't update if
                            // the sheet is edited; only the percentage and total cells are
                            // formulas.
                            toolCells[3].Content = typeRooms.Count;
                            int count = summaryCalc.GetCount(typeRooms, 0);
                            toolCells[4].Content = count;
                            // The IF returns 0 instead of dividing when D is 0.
                            toolCells[5].Content = $"=IF(D{currentRow}=0,0,E{currentRow}/D{currentRow})";
                            toolCells[5].Format.NumberFormatId = 9;
                            // The three failure counts take the same 0.8–1, 0.6–0.8 and 0–0.6
                            // fractions that the color rules and the type summary use.
                            toolCells[6].Content = summaryCalc.GetFailuresCount(typeRooms, 0.8, 1);// MARGINAL
                            toolCells[7].Content = summaryCalc.GetFailuresCount(typeRooms, 0.6, 0.8);// BORDER
                            toolCells[8].Content = summaryCalc.GetFailuresCount(typeRooms, 0, 0.6);

                            //add it to the subtotal row list
                            rows.Add(toolRow);
                            currentRow++;
                            type = room.RoomType;
                            // Only runs closed inside the loop are counted here; the last run's
                            // row is counted after the loop, before the total is built.
                            worksheetRow++;
                            // After clearing, the current room, added just below, becomes the
                            // first room of the new run.
                            typeRooms.Clear();
                        }
                        typeRooms.Add(room);
                    }
                    
                    // This flushes the building's last type run, then adds its total row and a
                    // blank separator row.
                    if (typeRooms.Count > 0)
                    {
                        toolRow = new RowM(summaryColCount);
                        toolCells = toolRow.Cells;
                        for (int j = 0; j < summaryColCount; j++)
                        {
                            toolCells[j].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        }
                        Room firstRoom = ((Room)typeRooms[0]);
                        toolCells[0].Content = firstRoom.BuildingName;
                        toolCells[1].Content = firstRoom.RoomType.ToUpper();
                        toolCells[2].Content = firstRoom.RequiredADF;
                        toolCells[2].Format.NumberFormatId = 2;
                        toolCells[3].Content = typeRooms.Count;
                        int count = summaryCalc.GetCount(typeRooms, 0);
                        toolCells[4].Content = count;
                        toolCells[5].Content = $"=IF(D{currentRow}=0,0,E{currentRow}/D{currentRow})";
                        toolCells[5].Format.NumberFormatId = 9;
                        toolCells[6].Content = summaryCalc.GetFailuresCount(typeRooms, 0.8, 1);// MARGINAL
                        toolCells[7].Content = summaryCalc.GetFailuresCount(typeRooms, 0.6, 0.8);// BORDER
                        toolCells[8].Content = summaryCalc.GetFailuresCount(typeRooms, 0, 0.6);

                        //add it to the subtotal row list
                        rows.Add(toolRow);

                        currentRow++;

                        //building total row
                        RowM totalRow = new RowM(summaryColCount);
                        for (int k = 0; k < summaryColCount; k++)
                        {
                            totalRow.Cells[k].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                        }
                        worksheetRow++;
                        // Worked example: a building with types A and B starting at row 20. A is
                        // written on row 20 (worksheetRow 1, currentRow 21) and B on row 21
                        // (currentRow 22). The increment gives 2, so buildingStartRow is 20, the
                        // totals sum rows 20–21, and the total sits on row 22.
                        int buildingStartRow = currentRow - worksheetRow;
                        totalRow[0].Content = "Total";
                        totalRow[3].Content = $"=SUM(D{buildingStartRow}:D{currentRow - 1})";
                        totalRow[4].Content = $"=SUM(E{buildingStartRow}:E{currentRow - 1})";
                        totalRow[5].Content = $"=IF(D{currentRow}=0,0,E{currentRow}/D{currentRow})";
                        totalRow.Cells[5].Format.NumberFormatId = 9;
                        totalRow[6].Content = $"=SUM(G{buildingStartRow}:G{currentRow - 1})";
                        totalRow[7].Content = $"=SUM(H{buildingStartRow}:H{currentRow - 1})";
                        totalRow[8].Content = $"=SUM(I{buildingStartRow}:I{currentRow - 1})";
                        // Column A of the building's type rows is merged so the building name
                        // shows once; the "Total" label on the next row stays outside the merge.
                        excelGenerator.Merge(string.Format("A{0}", buildingStartRow), string.Format("A{0}", currentRow - 1));
                        rows.Add(totalRow);
                        currentRow++;

                        //empty row that separates subtotal from table summary of results list 
                        toolRow = new RowM(summaryColCount);
                        // The blank row separates buildings. worksheetRow is reset so the next
                        // building counts its rows from zero.
                        rows.Add(toolRow);
                        currentRow++;
                        worksheetRow = 0;
                    }
                    // Both lists are emptied so the next building starts with no rooms carried
                    // over.
                    buildingRooms.Clear();
                    typeRooms.Clear();
                    // On the sentinel pass there is no next building. Otherwise the room that
                    // triggered the change becomes the first room of the new building through the
                    // add below.
                    if(i<rooms.Count)
                        {
                        currentBuilding = r.BuildingName;
                    }
                }
                // On the sentinel pass this adds null, but the loop ends right after, so it is
                // never read.
                buildingRooms.Add(r);
            }
            if (rows.Count > 0)
            {
                // The print area set next ends at currentRow - 1, the blank separator row after
                // the last building.
                excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(worksheetIndex), startRow));

                //add project information
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);

                //set print area to first column -> row count
                excelGenerator.SetPagePrintArea("$A$1", string.Format("$I${0}", currentRow - 1));
            }
        }
        #endregion
    }
}
