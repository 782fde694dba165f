/*
 * Writes daylight-factor summary rows to a worksheet, one block per building, and provides helpers
 * for spacer rows, building-name rows and format or group-name lookups. CreateDFRoomSummary writes
 * one row of counts per floor, then a building Total row of SUM formulas over those floor rows. It
 * ends with a Grand Total row that sums only the building Total rows. Every write goes through
 * excelGenerator's start, add and append cycle, so CurrentRowIndex is the row being built and
 * PreviousRowIndex the one just appended. The name-row helpers change the shared buildingNameCF in
 * place, so its alignment and size carry over to later rows.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using SelteVel.ReportGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        private void CreateDFRoomSummary(List<BuildingResult> buildingResults)
        {
            // Holds the blank spacer rows; they are shrunk to height 6 once the sheet is created.
            var subTotalRowIndices = new List<int>();
            // Holds each building's Total row, so the Grand Total can sum these rows alone and not
            // count floor rows twice.
            var grandTotalRowIndices = new List<int>();
            CellFormatM totalCF;
            // Gray fill with bold white text; totalCF starts as a copy of it.
            CellFormatM emptyCF = new CellFormatM()
            {
                Borders = new[] { true, false, true, false },
                Font = ExcelBase.FontName,
                FontSize = 10,
                Bold = true,
                ForeColor = GetHexColor(136, 139, 141),
                TextColor = "FFFFFFFF",
                CellBorder = new CellBorderM() { Left = true, Right = true, BorderColor = "FFFFFFFF" },
            };

            totalCF = new CellFormatM(emptyCF);

            foreach (var buildingResult in buildingResults)
            {
                // A spacer row comes before each building.
                subTotalRowIndices.Add(InsertEmptyRow());

                // Only the first floor row of a building gets the building name; column 1 is
                // merged down the block afterwards.
                var count = 0;
                // The first floor row of this building, and the top of every SUM range and of the
                // name merge.
                var tempRowIndex = excelGenerator.CurrentRowIndex;
                foreach (var item in buildingResult.FloorsResults[CalculationType.DF])
                {
                    // Cast throws if any result of this floor is not a DFResultDetails.
                    var dfResults = item.Value.Cast<DFResultDetails>().ToList();
                    excelGenerator.StartCurrentDataRow(this.ge);
                    if (count == 0)
                    {
                        excelGenerator.AddDataToColumn(1, buildingResult.Name, this.summaryBuildingNameCF);
                    }

                    excelGenerator.AddDataToColumn(6, item.Key);
                    // The requirement is read from the first result only, so each floor list is
                    // expected to hold at least one entry.
                    excelGenerator.AddDataToColumn(1310, CreateCellValue(dfResults.FirstOrDefault().ReqADF, 0, "N/R"), numberFormatId: 10);
                    excelGenerator.AddDataToColumn(7001, dfResults.Count, numberFormatId: 1);
                    // Passes are PassOrFail == 1 and fails are PassOrFail == 0; any other value
                    // counts in neither column.
                    excelGenerator.AddDataToColumn(7002, item.Value.Count(rd => rd.PassOrFail == 1), numberFormatId: 1);
                    // The ratio is passes over rooms, and the IF avoids a division by zero when a
                    // floor has no rooms; 7 passes of 10 rooms gives 0.7.
                    excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", numberFormatId: 9);
                    excelGenerator.AddDataToColumn(7003, dfResults.Count(rd => rd.PassOrFail == 0), numberFormatId: 1);
                    // The top band includes both 0.9 and 1, and each lower band is closed at the
                    // bottom and open at the top, so 0.85 lands in the 0.8 band and 0.9 lands in
                    // the top band. Values above 1 or below 0 fall in no band.
                    excelGenerator.AddDataToColumn(7010, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.9 && rd.PercentOfAreaPr <= 1), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7011, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.8 && rd.PercentOfAreaPr < 0.9), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7012, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.7 && rd.PercentOfAreaPr < 0.8), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7013, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.6 && rd.PercentOfAreaPr < 0.7), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7014, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.5 && rd.PercentOfAreaPr < 0.6), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7015, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.4 && rd.PercentOfAreaPr < 0.5), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7016, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.3 && rd.PercentOfAreaPr < 0.4), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7017, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.2 && rd.PercentOfAreaPr < 0.3), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7018, dfResults.Count(rd => rd.PercentOfAreaPr >= 0.1 && rd.PercentOfAreaPr < 0.2), numberFormatId: 1);
                    excelGenerator.AddDataToColumn(7019, dfResults.Count(rd => rd.PercentOfAreaPr >= 0 && rd.PercentOfAreaPr < 0.1), numberFormatId: 1);
                    excelGenerator.AppendCurrentDataRow();
                    count++;
                }

                // Building Total row; the column letters in its formulas are fixed text and must
                // match where the keyed columns are placed.
                excelGenerator.StartCurrentDataRow(totalCF);
                excelGenerator.AddDataToColumn(6, "Total");
                // PreviousRowIndex is still the last floor row here; with floors on rows 5 to 8
                // this writes =SUM(D5:D8) in row 9.
                excelGenerator.AddDataToColumn(7001, $"=SUM(D{tempRowIndex}:D{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7002, $"=SUM(E{tempRowIndex}:E{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                // The total ratio is worked out again from the summed counts, not by adding the
                // floor ratios.
                excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", numberFormatId: 9);
                excelGenerator.AddDataToColumn(7003, $"=SUM(G{tempRowIndex}:G{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7010, $"=SUM(H{tempRowIndex}:H{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7011, $"=SUM(I{tempRowIndex}:I{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7012, $"=SUM(J{tempRowIndex}:J{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7013, $"=SUM(K{tempRowIndex}:K{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7014, $"=SUM(L{tempRowIndex}:L{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7015, $"=SUM(M{tempRowIndex}:M{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7016, $"=SUM(N{tempRowIndex}:N{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7017, $"=SUM(O{tempRowIndex}:O{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7018, $"=SUM(P{tempRowIndex}:P{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                excelGenerator.AddDataToColumn(7019, $"=SUM(Q{tempRowIndex}:Q{excelGenerator.PreviousRowIndex})", numberFormatId: 1);
                // Recorded before the append, while CurrentRowIndex still points at the Total row.
                grandTotalRowIndices.Add(excelGenerator.CurrentRowIndex);
                excelGenerator.AppendCurrentDataRow();

                // After the append, PreviousRowIndex is the Total row, so the name cell spans from
                // the first floor row down through the Total row.
                excelGenerator.MergeCells(1, tempRowIndex, 1, excelGenerator.PreviousRowIndex);
            }

            subTotalRowIndices.Add(InsertEmptyRow());

            excelGenerator.StartCurrentDataRow(this.totalCF);
            excelGenerator.AddDataToColumn(6, "Grand Total");
            // Each column adds up the listed building Total rows, for example =SUM(D9,D15) for two
            // buildings.
            excelGenerator.AddDataToColumn(7001, GetGrandTotalFormula(grandTotalRowIndices, "D"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7002, GetGrandTotalFormula(grandTotalRowIndices, "E"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7004, $"=IF(D{excelGenerator.CurrentRowIndex}=0,0,E{excelGenerator.CurrentRowIndex}/D{excelGenerator.CurrentRowIndex})", numberFormatId: 9);
            excelGenerator.AddDataToColumn(7003, GetGrandTotalFormula(grandTotalRowIndices, "G"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7010, GetGrandTotalFormula(grandTotalRowIndices, "H"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7011, GetGrandTotalFormula(grandTotalRowIndices, "I"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7012, GetGrandTotalFormula(grandTotalRowIndices, "J"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7013, GetGrandTotalFormula(grandTotalRowIndices, "K"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7014, GetGrandTotalFormula(grandTotalRowIndices, "L"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7015, GetGrandTotalFormula(grandTotalRowIndices, "M"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7016, GetGrandTotalFormula(grandTotalRowIndices, "N"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7017, GetGrandTotalFormula(grandTotalRowIndices, "O"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7018, GetGrandTotalFormula(grandTotalRowIndices, "P"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(7019, GetGrandTotalFormula(grandTotalRowIndices, "Q"), numberFormatId: 1);
            excelGenerator.AppendCurrentDataRow();

            // The row heights are changed only after the sheet is created.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, this.TagsToReplaceByValue);
            excelGenerator.ChangeRowsHeight(subTotalRowIndices, 6);
        }

        /// <summary>
        /// Builds a comma-separated SUM over single cells, not a range, so that rows between the
        /// totals are skipped. Rows [9, 15] with column "E" give "=SUM(E9,E15)", and an empty list
        /// gives "=SUM()".
        /// </summary>
        private string GetGrandTotalFormula(List<int> rows, string column)
        {
            var grandTotalFormula = "=SUM(";
            for (int i = 0; i < rows.Count; i++)
            {
                if (i > 0) grandTotalFormula += ",";
                grandTotalFormula += $"{column}{rows[i]}";
            }

            grandTotalFormula += ")";
            return grandTotalFormula;
        }

        /// <summary>
        /// Writes an empty string to each given column with its own format, which adds styled blank
        /// cells to the row that is open.
        /// </summary>
        private void SetEmptyPartialRow(Dictionary<int, CellFormatM> cols)
        {
            foreach (var item in cols)
            {
                excelGenerator.AddDataToColumn(item.Key, "", item.Value);
            }
        }

        /// <summary>
        /// Writes one building-name row across the current header. Header entries with blank Data
        /// act as separators: they get no cell, and they split the row into runs that are each
        /// merged. With header columns 2, 3, blank 4, 5 and 6, the merges are 2 to 3 and 5 to 6. A
        /// blank entry at the first or last position would make ElementAt read outside the header.
        /// </summary>
        private void AddColorCodedBuildingNameRows(string buildingName)
        {
            Dictionary<int, BridaNex.ColumnInfo> currentHeader = excelGenerator.HeaderRow;
            int mergingStart = currentHeader.ElementAt(0).Value.ColumnName;
            Dictionary<int, int> buildingNameCells = new Dictionary<int, int>();
            excelGenerator.StartCurrentDataRow(null);
            int buildingNameRow = excelGenerator.CurrentRowIndex;
            for (int i = 0; i < currentHeader.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(currentHeader.ElementAt(i).Value.Data))
                {
                    // Closes the run that ends just before the blank column, and starts the next
                    // run just after it.
                    int mergingEndBlank = currentHeader.ElementAt(i - 1).Value.ColumnName;
                    buildingNameCells.Add(mergingStart, mergingEndBlank);
                    mergingStart = currentHeader.ElementAt(i + 1).Value.ColumnName;
                }
                else if (i == 0)
                {
                    // Changes the shared buildingNameCF, so later users of that format also get
                    // left alignment at size 12.
                    this.buildingNameCF.HorizontalAlign = HorizontalStyles.Left;
                    this.buildingNameCF.FontSize = 12;
                    // The name always goes to column 2, whatever column the first header entry
                    // names.
                    excelGenerator.AddDataToColumn(columnName: 2, cellValue: buildingName, cellFormat: this.buildingNameCF);
                }
                else
                {
                    int columnNumber = currentHeader.ElementAt(i).Value.ColumnName;
                    excelGenerator.AddDataToColumn(columnNumber, "", cellFormat: this.buildingNameCF);
                }
            }

            // The last run always ends at the final header column.
            int mergingEnd = currentHeader.ElementAt(currentHeader.Count - 1).Value.ColumnName;
            buildingNameCells.Add(mergingStart, mergingEnd);
            excelGenerator.AppendCurrentDataRow();

            foreach (var item in buildingNameCells)
            {
                // The merges are added only after the row is appended, using the row index saved
                // before any cells were written.
                excelGenerator.MergeCells(item.Key, buildingNameRow, item.Value, buildingNameRow);
            }
        }

        /// <summary>
        /// Writes a building-name row and returns its row index. The merge is registered on
        /// CurrentRowIndex before the row is started, so it covers the row that is about to be
        /// written. The name is written with two leading spaces, and the alignment and size passed
        /// in are kept on buildingNameCF for later callers.
        /// </summary>
        private int AddBuildingNameRows(string buildingName, int startColumn, int endColumn, HorizontalStyles horizontalAlign = HorizontalStyles.Left, int fontSize = 12)
        {
            excelGenerator.MergeCells(startColumn, excelGenerator.CurrentRowIndex, endColumn, excelGenerator.CurrentRowIndex);
            excelGenerator.StartCurrentDataRow(null);
            this.buildingNameCF.HorizontalAlign = horizontalAlign;
            this.buildingNameCF.FontSize = fontSize;
            excelGenerator.AddDataToColumn(columnName: 2, cellValue: $"  {buildingName}", cellFormat: this.buildingNameCF);
            var buildingNameRow = excelGenerator.CurrentRowIndex;
            excelGenerator.AppendCurrentDataRow();
            return buildingNameRow;
        }

        /// <summary>
        /// Appends a row with the ge format, with optional styled blank cells, and returns its
        /// index so callers can resize it or sum around it.
        /// </summary>
        private int InsertEmptyRow(Dictionary<int, CellFormatM> columnNamesWithCustomFormat = null)
        {
            excelGenerator.StartCurrentDataRow(ge);
            if (columnNamesWithCustomFormat.HasElement())
            {
                foreach (var item in columnNamesWithCustomFormat)
                {
                    excelGenerator.AddDataToColumn(item.Key, "", item.Value);
                }
            }

            var totalRowIndex = excelGenerator.CurrentRowIndex;
            excelGenerator.AppendCurrentDataRow();

            return totalRowIndex;
        }

        /// <summary>
        /// Returns the format mapped to the criteria value, or emptyColCF when no mapping exists.
        /// </summary>
        private CellFormatM GetCriteriaCF(string criteriaValue)
        {
            if (this.criteriaCF.ContainsKey(criteriaValue))
            {
                return this.criteriaCF[criteriaValue];
            }
            else
            {
                return this.emptyColCF;
            }
        }

        /// <summary>
        /// Returns the group name for the calculation type with a leading hyphen, after dropping
        /// one leading RG_, WG_ or AG_ prefix. For example "RG_North" becomes "-North". A missing
        /// or blank name gives an empty string, so the result can be appended as a suffix either
        /// way.
        /// </summary>
        protected string GetGroupName(CalculationType calcType)
        {
            if (this.groupNamesByCalcTypes.HasElement() && groupNamesByCalcTypes.TryGetValue(calcType, out var groupName) && !string.IsNullOrWhiteSpace(groupName))
            {
                if (groupName.StartsWith("RG_"))
                {
                    // StartsWith has already matched, so replacing only the first match removes
                    // the leading prefix and keeps any later "RG_" in the name.
                    groupName = new Regex("RG_").Replace(groupName, "", 1);
                }
                else if (groupName.StartsWith("WG_"))
                {
                    groupName = new Regex("WG_").Replace(groupName, "", 1);
                }
                else if (groupName.StartsWith("AG_"))
                {
                    groupName = new Regex("AG_").Replace(groupName, "", 1);
                }

                return $"-{groupName}";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
