/*
 * Builds the SDA building summary sheet, with one data row per building holding counts of its SDA
 * result details, then a total row of SUM formulas and a pass ratio. Each row is opened with
 * StartCurrentDataRow, filled column by column, and closed with AppendCurrentDataRow.
 * CurrentRowIndex therefore points at the row being filled while its formulas are built. An empty
 * row comes before every building row and before the total row, and their indices are resized
 * after CreateSheet.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static BridaNex.Helper;
using Font = System.Drawing.Font;

namespace SelteVel.Reports
{
    #region QualavikReport

    internal partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// With an empty list, only one empty row and the total row are written.
        /// </summary>
        private void CreateSDABuildingSummary(List<BuildingResult> buildingResults)
        {
            // Collects the row indices returned by InsertEmptyRow so the empty rows can all be
            // resized together at the end.
            List<int> rowsToChangeHeight = [];

            foreach (var buildingResult in buildingResults)
            {
                rowsToChangeHeight.Add(InsertEmptyRow());

                excelGenerator.StartCurrentDataRow(ge);
                excelGenerator.AddDataToColumn(1, buildingResult.Name, summaryBuildingNameCF, CellBorder.None, -1);

                // Cast throws InvalidCastException if any SDA entry is not an SDAResultDetails.
                var rds = buildingResult.EntitiesResults[CalculationType.SDA]
                    .Cast<SDAResultDetails>().ToList();

                excelGenerator.AddDataToColumn(7001, rds.Count);
                // Only PassOrFail values of exactly 1 or 0 are counted here and in the fail
                // column; any other value is included in the overall count but in neither of
                // these.
                excelGenerator.AddDataToColumn(7002, rds.Count(x => x.PassOrFail == 1));
                // Divides C by B in the same row, guarded so that a building with no results shows
                // 0 instead of a division error; for example, 3 passes out of 4 gives 0.75.
                excelGenerator.AddDataToColumn(7004, $"=IF(B{excelGenerator.CurrentRowIndex}=0,0,C{excelGenerator.CurrentRowIndex}/B{excelGenerator.CurrentRowIndex})", 
                    null, CellBorder.None, 9);
                excelGenerator.AddDataToColumn(7003, rds.Count(x => x.PassOrFail == 0));
                // Ten bins over PercentOfAreaPr: this top bin includes both 0.9 and 1.0, and the
                // rest are half-open, so 0.85 lands only in the 0.8 to 0.9 bin. Values below 0 or
                // above 1.0 fall in no bin, and then the bins add up to less than the count.
                excelGenerator.AddDataToColumn(7010, rds.Count(x => x.PercentOfAreaPr >= 0.9 && x.PercentOfAreaPr <= 1.0));
                excelGenerator.AddDataToColumn(7011, rds.Count(x => x.PercentOfAreaPr >= 0.8 && x.PercentOfAreaPr < 0.9));
                excelGenerator.AddDataToColumn(7012, rds.Count(x => x.PercentOfAreaPr >= 0.7 && x.PercentOfAreaPr < 0.8));
                excelGenerator.AddDataToColumn(7013, rds.Count(x => x.PercentOfAreaPr >= 0.6 && x.PercentOfAreaPr < 0.7));
                excelGenerator.AddDataToColumn(7014, rds.Count(x => x.PercentOfAreaPr >= 0.5 && x.PercentOfAreaPr < 0.6));
                excelGenerator.AddDataToColumn(7015, rds.Count(x => x.PercentOfAreaPr >= 0.4 && x.PercentOfAreaPr < 0.5));
                excelGenerator.AddDataToColumn(7016, rds.Count(x => x.PercentOfAreaPr >= 0.3 && x.PercentOfAreaPr < 0.4));
                excelGenerator.AddDataToColumn(7017, rds.Count(x => x.PercentOfAreaPr >= 0.2 && x.PercentOfAreaPr < 0.3));
                excelGenerator.AddDataToColumn(7018, rds.Count(x => x.PercentOfAreaPr >= 0.1 && x.PercentOfAreaPr < 0.2));
                excelGenerator.AddDataToColumn(7019, rds.Count(x => x.PercentOfAreaPr >= 0 && x.PercentOfAreaPr < 0.1));

                excelGenerator.AppendCurrentDataRow();
            }

            rowsToChangeHeight.Add(InsertEmptyRow());

            // Sums each column from row 21 down to PreviousRowIndex. The ratio is computed again
            // from the summed cells, not by adding up the per-building ratios.
            excelGenerator.StartCurrentDataRow(totalCF);
            excelGenerator.AddDataToColumn(1, "Total", null, CellBorder.None, -1);
            excelGenerator.AddDataToColumn(7001, $"=SUM(B21:B{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7002, $"=SUM(C21:C{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7004, $"=IF(B{excelGenerator.CurrentRowIndex}=0,0,C{excelGenerator.CurrentRowIndex}/B{excelGenerator.CurrentRowIndex})", 
                null, CellBorder.None, 9);
            excelGenerator.AddDataToColumn(7003, $"=SUM(E21:E{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7010, $"=SUM(F21:F{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7011, $"=SUM(G21:G{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7012, $"=SUM(H21:H{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7013, $"=SUM(I21:I{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7014, $"=SUM(J21:J{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7015, $"=SUM(K21:K{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7016, $"=SUM(L21:L{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7017, $"=SUM(M21:M{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7018, $"=SUM(N21:N{excelGenerator.PreviousRowIndex})");
            excelGenerator.AddDataToColumn(7019, $"=SUM(O21:O{excelGenerator.PreviousRowIndex})");
            excelGenerator.AppendCurrentDataRow();

            // Creates the sheet only after every row has been appended, and changes the collected
            // empty rows' heights afterwards.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);

            excelGenerator.ChangeRowsHeight(rowsToChangeHeight, 6);
        }
    }
    #endregion
}
