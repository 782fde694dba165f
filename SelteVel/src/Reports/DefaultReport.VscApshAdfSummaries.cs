/*
 * Builds the per-building summary tables of an Excel report: window VSC, VSC per room read from
 * the 'Daylight & Sunlight' sheet, APSH/PSH pairs and ADF. Each method asks excelGenerator for the
 * first free row and fills one RowM per building. A running row counter keeps each row's
 * self-referencing formulas pointing at the sheet row that row will occupy. A bold Total row then
 * sums the data rows and recomputes its ratios from those sums. Only then are header styling,
 * rows, print area and hidden columns handed to excelGenerator, and with no rows none of it is
 * written.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using Helper = BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Number format id set on every ratio cell (C/B, E/B and the like) so fractions such as
        /// 0.75 show as percentages; 9 is the spreadsheet built-in whole-percent format.
        /// </summary>
        private const int PercentNumberFormatId = 9;

        protected virtual void CreateVSCSummary(List<BuildingResult> buildingResults)
        {
            int sheetIndex = 0;
            // Sheet row the first building row lands on; rows are written downward from here.
            int rowNumberStartFrom = excelGenerator.GetStartingRowNumber("A");
            // Advances by one per building row so each row's formulas refer to their own row;
            // after the loop it equals the Total row's number.
            int startingSummaryDataRow = rowNumberStartFrom;

            int headerColCount = 9;

            // Descending band edges for failing results: consecutive pairs give [0.7, 0.8), [0.6,
            // 0.7) and [0, 0.6), each shifted down by Entity.Tolerance, for columns G, H and I.
            double[] avsThresholds = { .8, .7, .6, 0 };

            var notDisplayColumns = SelfTest ? new HashSet<int>() { 5, 6, 7, 8, 9 } : new HashSet<int>() { };

            List<RowM> rowMs = [];

            foreach (BuildingResult buildingResult in buildingResults)
            {
                RowM rowM = new(headerColCount);
                List<CellM> cellMs = rowM.Cells;

                // Column A is skipped here and styled separately below; i + 1 turns the 0-based
                // cell index into the 1-based column number used by notDisplayColumns.
                for (int i = 1; i < headerColCount; i++)
                {
                    if (!notDisplayColumns.Contains(i + 1))
                    {
                        cellMs[i].Format = new CellFormatM(new bool[] { false, false, true, false },
                            BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                cellMs[0].Content = buildingResult.Name;
                cellMs[0].Format = new CellFormatM(new bool[] { true, false, true, false },
                    BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                List<ResultDetails> windowResult = buildingResult.EntitiesResults[CalculationType.VSC];

                cellMs[1].Content = windowResult.Count;

                // Only PassOrFail == 1 counts as a pass; entries with other values are still
                // counted in B.
                cellMs[2].Content = windowResult.Where(rd => rd.PassOrFail == 1).Count();
                // Ratio guarded against division by zero: on row 4 this reads =IF(B4=0,0,C4/B4),
                // giving 0 for a building with no results.
                cellMs[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                cellMs[3].Format.NumberFormatId = PercentNumberFormatId;

                if (NeighbourTest)
                {
                    cellMs[4].Content = windowResult.Where(rd => rd.PassOrFail == 1 && rd.Ratio > 1.0).Count();
                    cellMs[5].Content = string.Format("=IF(B{0}=0,0,E{0}/B{0})", startingSummaryDataRow);
                    cellMs[5].Format.NumberFormatId = PercentNumberFormatId;

                    // Three passes, one band each, with tolerance t. i = 0 puts fails with 0.7 - t
                    // <= Ratio < 0.8 - t in G. i = 1 puts fails in [0.6 - t, 0.7 - t) in H, and i
                    // = 2 puts fails in [-t, 0.6 - t) in I. Fails at or above 0.8 - t land in no
                    // band.
                    for (int i = 0; i < avsThresholds.Length - 1; i++)
                    {
                        double minFactor = avsThresholds[i + 1] - Entity.Tolerance;
                        double maxFactor = avsThresholds[i] - Entity.Tolerance;
                        cellMs[6 + i].Content = windowResult.Where(rd => rd.PassOrFail == 0 && rd.Ratio >= minFactor && rd.Ratio < maxFactor).Count();
                    }
                }


                rowMs.Add(rowM);
                startingSummaryDataRow++;
            }

            // With an empty building list nothing is written: no Total row, header styling, print
            // area or hidden columns.
            if (rowMs.Count > 0)
            {
                RowM rowM = new(headerColCount);

                for (int i = 0; i < headerColCount; i++)
                {
                    if (!notDisplayColumns.Contains(i + 1))
                    {
                        rowM.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true },
                            BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                rowM[0].Content = "Total";
                // Example: data rows 4 to 6 give =SUM(B4:B6) here, and the Total row sits on row
                // 7.
                rowM[1].Content = string.Format("=SUM(B{0}:B{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[2].Content = string.Format("=SUM(C{0}:C{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                // The total ratio is recomputed from this row's summed columns, not added up from
                // the building percentages.
                rowM[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                rowM.Cells[3].Format.NumberFormatId = PercentNumberFormatId;

                if (NeighbourTest)
                {
                    rowM[4].Content = string.Format("=SUM(E{0}:E{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[5].Content = string.Format("=IF(B{0}=0,0,E{0}/B{0})", startingSummaryDataRow);
                    rowM.Cells[5].Format.NumberFormatId = PercentNumberFormatId;


                    rowM[6].Content = string.Format("=SUM(G{0}:G{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[7].Content = string.Format("=SUM(H{0}:H{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[8].Content = string.Format("=SUM(I{0}:I{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                }
                rowMs.Add(rowM);

                string finalColumnLetter = SelfTest ? "D" : "I";

                if (IsHeaderFontChanged)
                {
                    // Header block spans headerColCount columns from the sheet's first column,
                    // from row 2 down to the row just above the data.
                    string startColumnLetter = ReportHelper.GetLetterFor(sheetIndex);
                    string finishFinalColumnLetter = ReportHelper.GetLetterFor(sheetIndex + headerColCount - 1);
                    excelGenerator.ChangeHeaderFontStyles($"{startColumnLetter}2", $"{finishFinalColumnLetter}{rowNumberStartFrom - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }
                // All rows, Total included, are written as one block from the starting cell; their
                // order in rowMs is their row order.
                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(sheetIndex)}{rowNumberStartFrom}");
                // Print area ends on the Total row, because startingSummaryDataRow was not
                // advanced after that row was added.
                excelGenerator.SetPagePrintArea("$A$1", $"${finalColumnLetter}${startingSummaryDataRow}");

                // Uses the same 1-based numbering as the format loops above.
                excelGenerator.HideColumnsByIndex(notDisplayColumns);
            }
        }


        /// <summary>
        /// Same layout as CreateVSCSummary, but every count is an Excel formula over the building's
        /// rows FirstRowIndex to LastRowIndex of the 'Daylight &amp; Sunlight' sheet. Column R is
        /// matched against YES and NO and column Q against numeric ratios, so the figures follow
        /// later edits to that sheet.
        /// </summary>
        protected virtual void CreateVSCRoomSummary(List<BuildingResult> buildingResults)
        {
            int sheetIndex = 0;
            int rowNumberStartFrom = excelGenerator.GetStartingRowNumber("A");
            int startingSummaryDataRow = rowNumberStartFrom;

            int headerColCount = 9;

            var notDisplayColumns = SelfTest ? new HashSet<int>() { 5, 6, 7, 8, 9 } : new HashSet<int>() { };

            List<RowM> rowMs = [];

            foreach (BuildingResult buildingResult in buildingResults)
            {
                RowM rowM = new(headerColCount);
                List<CellM> cellMs = rowM.Cells;

                for (int i = 1; i < headerColCount; i++)
                {
                    if (!notDisplayColumns.Contains(i + 1))
                    {
                        cellMs[i].Format = new CellFormatM(new bool[] { false, false, true, false },
                            BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                cellMs[0].Content = buildingResult.Name;
                cellMs[0].Format = new CellFormatM(new bool[] { true, false, true, false },
                    BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                // Counts non-blank cells in R (criterion "<>" joined to an empty string), so a row
                // holding any text there, YES, NO or other, counts as tested.
                cellMs[1].Content = $"=COUNTIF('Daylight & Sunlight'!R{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!R{buildingResult.LastRowIndex},\"<>\"&\"\")";
                // Only YES matches count as meeting; COUNTIF compares text without regard to case.
                cellMs[2].Content = $"=COUNTIF('Daylight & Sunlight'!R{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!R{buildingResult.LastRowIndex},\"YES\")";
                cellMs[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                cellMs[3].Format.NumberFormatId = PercentNumberFormatId;

                if (NeighbourTest)
                {
                    // Counts every Q value above 1.0 in the range, whatever R holds; unlike the
                    // window summary, no pass condition is applied.
                    cellMs[4].Content = $"=COUNTIF('Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \"> 1.0\")";
                    cellMs[5].Content = string.Format("=IF(B{0}=0,0,E{0}/B{0})", startingSummaryDataRow);
                    cellMs[5].Format.NumberFormatId = PercentNumberFormatId;
                    cellMs[6].Content = $"=COUNTIFS('Daylight & Sunlight'!R{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!R{buildingResult.LastRowIndex},\"NO\", 'Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \"< 0.8\", 'Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \">= 0.7\")";
                    cellMs[7].Content = $"=COUNTIFS('Daylight & Sunlight'!R{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!R{buildingResult.LastRowIndex},\"NO\", 'Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \"< 0.7\", 'Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \">= 0.6\")";
                    cellMs[8].Content = $"=COUNTIFS('Daylight & Sunlight'!R{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!R{buildingResult.LastRowIndex},\"NO\", 'Daylight & Sunlight'!Q{buildingResult.FirstRowIndex}:'Daylight & Sunlight'!Q{buildingResult.LastRowIndex}, \"< 0.6\")";
                }

                rowMs.Add(rowM);
                startingSummaryDataRow++;
            }

            if (rowMs.Count > 0)
            {
                RowM rowM = new(headerColCount);

                for (int i = 0; i < headerColCount; i++)
                {
                    if (!notDisplayColumns.Contains(i + 1))
                    {
                        rowM.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true },
                            BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }
                }

                rowM[0].Content = "Total";
                rowM[1].Content = string.Format("=SUM(B{0}:B{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[2].Content = string.Format("=SUM(C{0}:C{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                rowM.Cells[3].Format.NumberFormatId = PercentNumberFormatId;

                if (NeighbourTest)
                {
                    rowM[4].Content = string.Format("=SUM(E{0}:E{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[5].Content = string.Format("=IF(B{0}=0,0,E{0}/B{0})", startingSummaryDataRow);
                    rowM.Cells[5].Format.NumberFormatId = PercentNumberFormatId;
                    rowM[6].Content = string.Format("=SUM(G{0}:G{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[7].Content = string.Format("=SUM(H{0}:H{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                    rowM[8].Content = string.Format("=SUM(I{0}:I{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                }

                rowMs.Add(rowM);
                // Header labels are written only when at least one building row exists, and before
                // the header styling below is applied from row 2 on.
                excelGenerator.SetCellValue("Number of Rooms Tested", "B2");
                excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", "C2");
                excelGenerator.SetCellValue("Rooms that experience gains beyond the consented baseline", "E2");
                excelGenerator.SetCellValue("VSC Rooms", "G2");
                excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", "G3");

                string finalColumnLetter = SelfTest ? "D" : "I";

                if (IsHeaderFontChanged)
                {
                    string startColumnLetter = ReportHelper.GetLetterFor(sheetIndex);
                    string finishFinalColumnLetter = ReportHelper.GetLetterFor(sheetIndex + headerColCount - 1);
                    excelGenerator.ChangeHeaderFontStyles($"{startColumnLetter}2", $"{finishFinalColumnLetter}{rowNumberStartFrom - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }


                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(sheetIndex)}{rowNumberStartFrom}");
                excelGenerator.SetPagePrintArea("$A$1", $"${finalColumnLetter}${startingSummaryDataRow}");

                excelGenerator.HideColumnsByIndex(notDisplayColumns);
            }

        }

        /// <summary>
        /// Writes a 17-column table (A to Q) per building. Each entry of the window list (PSH or
        /// Room_PSH) is paired with the entry at the same index in the room list (APSH or
        /// RoomAPSH); isRoomApsh chooses which pair. Returns at once when ents is empty; otherwise
        /// ents is only read to decide whether the Room labels are written.
        /// </summary>
        protected virtual void CreateAPSHSummary(List<ComputableEntity> ents, List<BuildingResult> buildingResults, bool isRoomApsh = false)
        {
            if (ents.HasNoElement()) return;

            int sheetIndex = 0;
            int rowNumberStartFrom = excelGenerator.GetStartingRowNumber("A");
            int startingSummaryDataRow = rowNumberStartFrom;

            int headerColCount = 17;

            List<RowM> rowMs = [];

            // In SelfTest mode this hides E to G, J to L and O to Q (1-based 5 to 7, 10 to 12 and
            // 15 to 17), leaving B and the pass counts with their ratios.
            var notDisplayColumns = !SelfTest
                ? new HashSet<int>()
                : [5, 6, 7, 10, 11, 12, 15, 16, 17];

            // 0-based cell indexes of the ratio columns D, G, I, L, N and Q, formatted as
            // percentages in both data and Total rows.
            List<int> percentageColumnIndexes = new() { 3, 6, 8, 11, 13, 16 };

            bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;


            for (int i = 0; i < buildingResults.Count; i++)
            {
                BuildingResult buildingResult = buildingResults[i];

                var windowResult = buildingResult.EntitiesResults[isRoomApsh ? CalculationType.Room_PSH : CalculationType.PSH];
                var roomResult = buildingResult.EntitiesResults[isRoomApsh ? CalculationType.RoomAPSH : CalculationType.APSH];


                // Buildings with no window entries get no row, and startingSummaryDataRow is not
                // advanced either, so later rows' formulas still point at their own rows.
                if (windowResult.Count == 0) continue;

                string buildingName = buildingResult.Name;
                RowM rowM = new(headerColCount);
                List<CellM> cellMs = rowM.Cells;

                // Unlike the VSC tables, every column is formatted here, hidden ones included.
                for (int k = 1; k < headerColCount; k++)
                {
                    cellMs[k].Format = new CellFormatM(new bool[] { false, false, true, false },
                        BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }

                cellMs[0].Content = buildingName;
                cellMs[0].Format = new CellFormatM(new bool[] { true, false, true, false },
                    BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                cellMs[1].Content = windowResult.Count;
                // B counts all entries, C those with PassOrFail == 1 and E those with 0, so C + E
                // can be less than B.
                cellMs[2].Content = windowResult.Where(rd => rd.PassOrFail == 1).Count();
                cellMs[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);

                cellMs[4].Content = windowResult.Where(rd => rd.PassOrFail == 0).Count();
                cellMs[5].Content = windowResult.Where(rd => rd.PassOrFail == 1 && rd.Ratio > 1.0).Count();
                cellMs[6].Content = string.Format("=IF(B{0}=0,0,F{0}/B{0})", startingSummaryDataRow);

                // Room-list counts in H, J and K are still divided by the window-list count in B.
                cellMs[7].Content = roomResult.Where(rd => rd.PassOrFail == 1).Count();
                cellMs[8].Content = string.Format("=IF(B{0}=0,0,H{0}/B{0})", startingSummaryDataRow);

                cellMs[9].Content = roomResult.Where(rd => rd.PassOrFail == 0).Count();
                cellMs[10].Content = roomResult.Where(rd => rd.PassOrFail == 1 && rd.Ratio > 1.0).Count();
                cellMs[11].Content = string.Format("=IF(B{0}=0,0,K{0}/B{0})", startingSummaryDataRow);

                // Counted position by position: roomResult[j] is read for each window index j, so
                // the room list must hold at least as many entries as the window list.
                int passEitherTotal = 0;
                int passBothTotal = 0;
                for (int j = 0; j < windowResult.Count; j++)
                {
                    // Both lists pass at index j; this goes into passEitherTotal, shown in M.
                    if (windowResult[j].PassOrFail == 1 && roomResult[j].PassOrFail == 1)
                    {
                        passEitherTotal++;
                    }
                    // Both pass with Ratio above 1.0 in each list; this goes into passBothTotal,
                    // shown in P. Example: a window (1, 1.2) paired with a room (1, 0.9) adds to M
                    // but not to P.
                    if (windowResult[j].PassOrFail == 1 && windowResult[j].Ratio > 1.0 && roomResult[j].PassOrFail == 1 && roomResult[j].Ratio > 1.0)
                    {
                        passBothTotal++;
                    }
                }
                cellMs[12].Content = passEitherTotal;
                cellMs[13].Content = string.Format("=IF(B{0}=0,0,M{0}/B{0})", startingSummaryDataRow);

                // Entries failing in either list (as E and J count fails, == 0): one with no verdict (-1, N/A on
                // its sheet) is counted neither as a pass nor as a fail.
                cellMs[14].Content = windowResult.Where((rd, j) => rd.PassOrFail == 0 || roomResult[j].PassOrFail == 0).Count();

                cellMs[15].Content = passBothTotal;
                cellMs[16].Content = string.Format("=IF(B{0}=0,0,P{0}/B{0})", startingSummaryDataRow);

                // Set after the cell formats are assigned above, since it changes a property of
                // each cell's Format.
                foreach (int c in percentageColumnIndexes)
                {
                    cellMs[c].Format.NumberFormatId = PercentNumberFormatId;

                }





                rowMs.Add(rowM);
                startingSummaryDataRow++;
            }

            if (rowMs.Count > 0)
            {
                RowM rowM = new(headerColCount);

                // Total row formats all 17 columns, hidden ones too.
                for (int i = 0; i < headerColCount; i++)
                {
                    rowM.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true },
                        BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }

                rowM[0].Content = "Total";
                // Counts in B, C, E, F, H, J, K, M, O and P are summed over the data rows; D, G,
                // I, L, N and Q divide this row's sums by its own B.
                rowM[1].Content = string.Format("=SUM(B{0}:B{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[2].Content = string.Format("=SUM(C{0}:C{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                rowM[4].Content = string.Format("=SUM(E{0}:E{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[5].Content = string.Format("=SUM(F{0}:F{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[6].Content = string.Format("=IF(B{0}=0,0,F{0}/B{0})", startingSummaryDataRow);

                rowM[7].Content = string.Format("=SUM(H{0}:H{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[8].Content = string.Format("=IF(B{0}=0,0,H{0}/B{0})", startingSummaryDataRow);
                rowM[9].Content = string.Format("=SUM(J{0}:J{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[10].Content = string.Format("=SUM(K{0}:K{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[11].Content = string.Format("=IF(B{0}=0,0,K{0}/B{0})", startingSummaryDataRow);

                rowM[12].Content = string.Format("=SUM(M{0}:M{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[13].Content = string.Format("=IF(B{0}=0,0,M{0}/B{0})", startingSummaryDataRow);

                rowM[14].Content = string.Format("=SUM(O{0}:O{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[15].Content = string.Format("=SUM(P{0}:P{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[16].Content = string.Format("=IF(B{0}=0,0,P{0}/B{0})", startingSummaryDataRow);

                foreach (int c in percentageColumnIndexes)
                {
                    rowM.Cells[c].Format.NumberFormatId = PercentNumberFormatId;
                }

                rowMs.Add(rowM);

                if (IsHeaderFontChanged)
                {
                    string startColumnLetter = ReportHelper.GetLetterFor(sheetIndex);
                    string finishFinalColumnLetter = ReportHelper.GetLetterFor(sheetIndex + headerColCount - 1);
                    excelGenerator.ChangeHeaderFontStyles($"{startColumnLetter}2", $"{finishFinalColumnLetter}{rowNumberStartFrom - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                // Rows are written first; the Room labels below target header rows 2 and 3.
                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(sheetIndex)}{rowNumberStartFrom}");
                // Only the first entity's type is checked; Room labels go into B2 and into the
                // row-3 headers of C, E, F, H, J, K, M, O and P.
                if (ents[0] is Room)
                {

                    excelGenerator.SetCellValue("Number of Rooms Tested", "B2");
                    excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", "C3");
                    excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", "H3");
                    excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", "E3");
                    excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", "J3");
                    excelGenerator.SetCellValue("Rooms that experience gains beyond the consented baseline", "F3");
                    excelGenerator.SetCellValue("Rooms that experience gains beyond the consented baseline", "K3");
                    excelGenerator.SetCellValue("Rooms that meet TALDETEC Guidelines", "M3");
                    excelGenerator.SetCellValue("No. of Rooms Experiencing Adverse Impacts", "O3");
                    excelGenerator.SetCellValue("Rooms that experience gains beyond the consented baseline", "P3");
                }

                // Print area always runs to Q, even when SelfTest hides columns.
                string finalColumnLetter = "Q";

                excelGenerator.SetPagePrintArea("$A$1", $"${finalColumnLetter}${startingSummaryDataRow}");

                excelGenerator.HideColumnsByIndex(notDisplayColumns);
            }
        }
        /// <summary>
        /// Sheet row of a building's first room ADF row, three below the building's first row: a
        /// block starting at row 10 gives 13. Being virtual, it lets a subclass change the row
        /// arithmetic CreateADFSummary relies on.
        /// </summary>
        protected virtual int GetFirstRoomAdfRowInBuilding(int buildingFirstRow)
        {
            return buildingFirstRow + 3;
        }

        /// <summary>
        /// Last ADF row of a building, with one row per room plus the window rows: first row 13
        /// with 2 rooms and 5 window rows gives 13 + 2 + 5 - 1 = 19.
        /// </summary>
        protected virtual int GetLastRoomAdfRowInBuilding(int firstRoomAdfRow, int totalRoomsInBuilding, int totalWindowsInBuilding)
        {
            return firstRoomAdfRow + totalRoomsInBuilding + totalWindowsInBuilding - 1;
        }

        /// <summary>
        /// Writes one ADF row per building by walking rooms in order and closing a building
        /// whenever BuildingName changes. Each building's rooms must therefore be contiguous; a
        /// building split into two runs gets two rows. The ADF sheet's row layout is rebuilt from
        /// room and window counts, so COUNTIFS can target column adfMeetsCriteriaColLetter of
        /// adfSheetName.
        /// </summary>
        protected void CreateADFSummary(List<Room> rooms, string adfSheetName, string adfMeetsCriteriaColLetter, int adfSheetStartRow, int totalRoomRows)
        {
            int sheetIndex = 0;
            int rowNumberStartFrom = excelGenerator.GetStartingRowNumber("A");
            int startingSummaryDataRow = rowNumberStartFrom;
            // Row on the ADF sheet where the current building's block starts; moved past each
            // building as it is closed.
            int adfStartRow = adfSheetStartRow;
            int roomCount = 0;
            int adfEndRow = 0;
            // rooms must hold at least one room: rooms[0] is read before the loop and throws on an
            // empty list.
            string currentBuilding = rooms[0].BuildingName;
            int headerColCount = 5;

            List<RowM> rowMs = [];

            int totalWindowInRoom = 0;
            // Runs one step past the end, with i == rooms.Count and room null, so the last
            // building is closed and written like the others.
            for (int i = 0; i <= rooms.Count; i++)
            {
                Room room = i < rooms.Count ? rooms[i] : null;

                // The building change is handled before the current room is counted, so the row
                // written here holds only the previous building's rooms and windows.
                if (i == rooms.Count || !currentBuilding.Equals(room.BuildingName))
                {
                    int adfStartRowInBuilding = GetFirstRoomAdfRowInBuilding(adfStartRow);
                    // Example: adfSheetStartRow 5, and the first building has 2 rooms and 3 window
                    // rows. Rows 8 to 12 are counted, the next block starts at 13, and its rooms
                    // start at 16.
                    adfEndRow = GetLastRoomAdfRowInBuilding(adfStartRowInBuilding, roomCount, totalWindowInRoom);
                    RowM rowM = new(headerColCount);
                    List<CellM> cellMs = rowM.Cells;

                    for (int j = 1; j < headerColCount; j++)
                    {
                        cellMs[j].Format = new CellFormatM(new bool[] { false, false, true, false },
                                BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }

                    // Building name comes from column A of the ADF sheet at the block's first row,
                    // and shows blank when that cell is empty.
                    cellMs[0].Content = $"=IF('{adfSheetName}'!A{adfStartRow}=\"\", \"\",'{adfSheetName}'!A{adfStartRow})";
                    cellMs[0].Format = new CellFormatM(new bool[] { true, false, true, false },
                        BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                    // Room count comes from the list, while C and E count YES and NO on the sheet
                    // over room and window rows alike.
                    cellMs[1].Content = roomCount;
                    cellMs[2].Content = string.Format("=COUNTIFS('{0}'!{3}{1}:'{0}'!{3}{2}, \"YES\")", adfSheetName, adfStartRowInBuilding, adfEndRow, adfMeetsCriteriaColLetter);
                    cellMs[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                    cellMs[3].Format.NumberFormatId = PercentNumberFormatId;

                    cellMs[4].Content = string.Format("=COUNTIFS('{0}'!{3}{1}:'{0}'!{3}{2}, \"NO\")", adfSheetName, adfStartRowInBuilding, adfEndRow, adfMeetsCriteriaColLetter);

                    rowMs.Add(rowM);
                    startingSummaryDataRow++;

                    //Reset the number of counted rooms/windows for a new building
                    roomCount = totalWindowInRoom = 0;
                    // Next building's block starts on the row after this building's last ADF row.
                    adfStartRow = adfEndRow + 1;

                    // On the final pass room is null, so no building name is read.
                    if (i < rooms.Count)
                    {
                        currentBuilding = room.BuildingName;
                    }
                }

                if (room != null)
                {
                    roomCount++;
                    foreach (Window window in room.Windows)
                    {
                        // A window with a positive BelowArea that differs from Area takes two ADF
                        // rows, and any other window takes one. This count must match the ADF
                        // sheet's layout, or the COUNTIFS ranges shift.
                        if (window.BelowArea > 0 && !window.BelowArea.IsEqual(window.Area))
                        {
                            totalWindowInRoom += 2;
                        }
                        else
                        {
                            totalWindowInRoom += 1;
                        }
                    }
                }
            }

            // Always true when rooms is non-empty, since the final pass writes at least one row.
            if (rowMs.Count > 0)
            {
                RowM rowM = new(headerColCount);

                for (int i = 0; i < headerColCount; i++)
                {
                    rowM.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true },
                            BorderStyles.Thin, "", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }

                rowM[0].Content = "Total";
                rowM[1].Content = string.Format("=SUM(B{0}:B{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[2].Content = string.Format("=SUM(C{0}:C{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowM[3].Content = string.Format("=IF(B{0}=0,0,C{0}/B{0})", startingSummaryDataRow);
                rowM.Cells[3].Format.NumberFormatId = PercentNumberFormatId;
                rowM[4].Content = string.Format("=SUM(E{0}:E{1})", rowNumberStartFrom, startingSummaryDataRow - 1);
                rowMs.Add(rowM);

                if (IsHeaderFontChanged)
                {
                    string startColumnLetter = ReportHelper.GetLetterFor(sheetIndex);
                    string finishFinalColumnLetter = ReportHelper.GetLetterFor(sheetIndex + headerColCount - 1);
                    excelGenerator.ChangeHeaderFontStyles($"{startColumnLetter}2", $"{finishFinalColumnLetter}{rowNumberStartFrom - 1}", HeaderFontName, HeaderFontColor, HeaderFillColor);
                }

                excelGenerator.CreateRows(rowMs, $"{GetLetterFor(sheetIndex)}{rowNumberStartFrom}");
                // Print area ends at column E on the Total row.
                excelGenerator.SetPagePrintArea("$A$1", $"$E${startingSummaryDataRow}");
            }
        }


    }
}
