/*
 * Writes a daylight-factor summary block into the Excel report, with one row per building and a
 * closing total row. Each building row is preceded by an empty spacer row. The row shows the
 * building name, the number of DF results, the pass and fail counts, a pass-ratio formula, and ten
 * counts that group the results by PercentOfAreaPr. The total row sums each count column from row
 * 21 down to the row before it and repeats the ratio formula. The sheet is then created, and the
 * spacer rows are shrunk.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using BridaNex;
using System;

namespace SelteVel.Reports
{
    partial class QualavikReport : ExcelBase
    {
        private void CreateDFBuildingSummary(List<BuildingResult> buildingResults)
        {
            // Collects the values InsertEmptyRow returns, so that every spacer row can be resized
            // together at the end.
            var summarySheetIndex = new List<int>();
            foreach (var bildingResult in buildingResults)
            {
                // Each building gets a spacer row before its data row. An empty buildingResults
                // list still produces the final spacer and total rows.
                summarySheetIndex.Add(InsertEmptyRow());


                excelGenerator.StartCurrentDataRow(ge);
                excelGenerator.AddDataToColumn(1, bildingResult.Name, summaryBuildingNameCF);

                // Cast throws InvalidCastException if any DF entity is not a DFResultDetails.
                // ToList evaluates the cast once, so the counts below scan a list instead of
                // re-running the query.
                var dfResult = bildingResult.EntitiesResults[BridaNex.Helper.CalculationType.DF].Cast<DFResultDetails>().ToList();
                excelGenerator.AddDataToColumn(7001, dfResult.Count, null, CellBorder.None, 1);
                // Only PassOrFail values of exactly 1 count as a pass here, and only 0 counts as a
                // fail below. Any other value is in neither count, although it is still part of
                // the total.
                excelGenerator.AddDataToColumn(7002, dfResult.Count(rd => rd.PassOrFail == 1), null, CellBorder.None, 1);
                // Divides column C by column B of this same row, and returns 0 when B is 0 to
                // avoid a division-by-zero error in Excel.
                excelGenerator.AddDataToColumn(7004, string.Format("=IF(B{0}=0,0,C{0}/B{0})", excelGenerator.CurrentRowIndex), null, CellBorder.None, 9);
                excelGenerator.AddDataToColumn(7003, dfResult.Count(rd => rd.PassOrFail == 0), null, CellBorder.None, 1);
                // The ten bands are each 0.1 wide and include their lower bound. The top band also
                // includes 1, so 0.9 and 1.0 both land here, and 0.85 lands in the next band.
                // Values above 1 or below 0 fall into no band.
                excelGenerator.AddDataToColumn(7010, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.9 && rd.PercentOfAreaPr <= 1), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7011, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.8 && rd.PercentOfAreaPr < 0.9), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7012, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.7 && rd.PercentOfAreaPr < 0.8), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7013, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.6 && rd.PercentOfAreaPr < 0.7), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7014, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.5 && rd.PercentOfAreaPr < 0.6), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7015, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.4 && rd.PercentOfAreaPr < 0.5), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7016, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.3 && rd.PercentOfAreaPr < 0.4), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7017, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.2 && rd.PercentOfAreaPr < 0.3), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7018, dfResult.Count(rd => rd.PercentOfAreaPr >= 0.1 && rd.PercentOfAreaPr < 0.2), null, CellBorder.None, 1);
                excelGenerator.AddDataToColumn(7019, dfResult.Count(rd => rd.PercentOfAreaPr >= 0 && rd.PercentOfAreaPr < 0.1), null, CellBorder.None, 1);

                excelGenerator.AppendCurrentDataRow();
            }

            summarySheetIndex.Add(InsertEmptyRow());

            excelGenerator.StartCurrentDataRow(totalCF);
            excelGenerator.AddDataToColumn(1, "Total");

            // The SUM range starts at the fixed row 21 and runs to PreviousRowIndex, so the spacer
            // rows inside the range add nothing.
            excelGenerator.AddDataToColumn(7001, string.Format("=SUM(B21:B{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7002, string.Format("=SUM(C21:C{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            // The total ratio is recomputed from the summed B and C cells of the total row rather
            // than by averaging the per-building ratios.
            excelGenerator.AddDataToColumn(7004, string.Format("=IF(B{0}=0,0,C{0}/B{0})", excelGenerator.CurrentRowIndex),
                                  null, CellBorder.None, 9);
            excelGenerator.AddDataToColumn(7003, string.Format("=SUM(E21:E{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7010, string.Format("=SUM(F21:F{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7011, string.Format("=SUM(G21:G{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7012, string.Format("=SUM(H21:H{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7013, string.Format("=SUM(I21:I{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7014, string.Format("=SUM(J21:J{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7015, string.Format("=SUM(K21:K{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7016, string.Format("=SUM(L21:L{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7017, string.Format("=SUM(M21:M{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7018, string.Format("=SUM(N21:N{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);
            excelGenerator.AddDataToColumn(7019, string.Format("=SUM(O21:O{0})", excelGenerator.PreviousRowIndex),
                                  null, CellBorder.None, 1);

            excelGenerator.AppendCurrentDataRow();
            // Builds the sheet only after every row has been appended, so the total row is
            // included.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Sets each recorded spacer row to height 6.
            excelGenerator.ChangeRowsHeight(summarySheetIndex, 6);
        }
    }
}
