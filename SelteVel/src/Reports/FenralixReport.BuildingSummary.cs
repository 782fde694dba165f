/*
 * Builds one summary sheet with a row per building and a closing total row through the shared
 * excelGenerator. For each building it asks the BuildingResult for seven lists of ResultDetails,
 * one per calculation type. It writes pass counts, pass ratios and failure-band counts into
 * columns keyed by numeric ids. The total row uses SUM and ratio formulas over the data rows, and
 * is then written out with CreateSheet. A column block is replaced by a merged "North Facing"
 * label when its driving result list is empty, both per building and, using running counts, in the
 * total row.
 */
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    internal partial class FenralixReport : ExcelBase
    {
        private void Create_VSC_DD_ADF_APSH_Building_Summary(List<BuildingResult> buildingResults)
        {
            // The values are ColumnInfo entries keyed by the same numeric column ids passed to
            // AddDataToColumn; their Letter builds the cell references in the total-row formulas.
            Dictionary<int, ColumnInfo> headerRow = excelGenerator.HeaderRow;
            // currentRowIndex is captured before any row is added, so it stays the first data row
            // and becomes the top of every SUM range. totalRowIndex is the running serial number,
            // and the two totals decide the total row's layout.
            int totalRowIndex = 0, adTotalCount = 0, apshTotalCount = 0, currentRowIndex = excelGenerator.StartRowIndex;
            foreach (BuildingResult buildingResult in buildingResults)
            {
                // The list names don't follow the calculation types: vscNd45Results holds DD,
                // ddResults ADF, adResults APSH_Window, adfResults WPSH_Window, apshResults
                // APSH_ROOM and apshNd45Results WPSH_Room.
                List<ResultDetails> vscResults = buildingResult.GetAllResultDetails(Helper.CalculationType.VSC);
                List<ResultDetails> vscNd45Results = buildingResult.GetAllResultDetails(Helper.CalculationType.DD);
                List<ResultDetails> ddResults = buildingResult.GetAllResultDetails(Helper.CalculationType.ADF);
                List<ResultDetails> adResults = buildingResult.GetAllResultDetails(Helper.CalculationType.APSH_Window);
                List<ResultDetails> adfResults = buildingResult.GetAllResultDetails(Helper.CalculationType.WPSH_Window);
                List<ResultDetails> apshResults = buildingResult.GetAllResultDetails(Helper.CalculationType.APSH_ROOM);
                List<ResultDetails> apshNd45Results = buildingResult.GetAllResultDetails(Helper.CalculationType.WPSH_Room);

                // Only the APSH_Window and APSH_ROOM counts are accumulated, because they alone
                // choose between figures and the merged label, here and in the total row.
                int adResultsCount = adResults.Count, apshResultsCount = apshResults.Count;
                adTotalCount += adResultsCount;
                apshTotalCount += apshResultsCount;

                // Every AddDataToColumn until AppendCurrentDataRow fills this pending row, so the
                // start, fill, append order must hold for each building.
                excelGenerator.StartCurrentDataRow(this.normalRowCF);

                // Pre-increment makes the serial 1-based: the first building gets 1.
                excelGenerator.AddDataToColumn(51, ++totalRowIndex);
                excelGenerator.AddDataToColumn(1, buildingResult.Name, null, CellBorder.None, -1);
                excelGenerator.AddDataToColumn(6001, vscResults.Count);
                excelGenerator.AddDataToColumn(6006, adResultsCount);
                excelGenerator.AddDataToColumn(7001, vscNd45Results.Count);
                excelGenerator.AddDataToColumn(7006, apshResultsCount);

                // Only PassOrFail == 1 counts as a pass; the ratio column divides it by the list's
                // full count.
                int lessThanND10NorthFacingFirstColumnSum = vscResults.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(6002, lessThanND10NorthFacingFirstColumnSum);
                excelGenerator.AddDataToColumn(6004, GetExcelSafeRatio100(lessThanND10NorthFacingFirstColumnSum, vscResults.Count, -1));

                // Failing results (PassOrFail == 0) go into three half-open bands by Ratio. A fail
                // with Ratio 0.65 lands only in 6011, one with 0.7 only in 6010. A fail with Ratio
                // 0.8 or above, or any other PassOrFail value, is counted in none of the three.
                excelGenerator.AddDataToColumn(6010, vscResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.7 && rd.Ratio < 0.8));
                excelGenerator.AddDataToColumn(6011, vscResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.6 && rd.Ratio < 0.7));
                excelGenerator.AddDataToColumn(6012, vscResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio < 0.6));

                int lessThanNd10NorthFacingDdSum = vscNd45Results.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(7002, lessThanNd10NorthFacingDdSum);
                excelGenerator.AddDataToColumn(7004, GetExcelSafeRatio100(lessThanNd10NorthFacingDdSum, vscNd45Results.Count, -1));

                excelGenerator.AddDataToColumn(7010, vscNd45Results.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.7 && rd.Ratio < 0.8));
                excelGenerator.AddDataToColumn(7011, vscNd45Results.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.6 && rd.Ratio < 0.7));
                excelGenerator.AddDataToColumn(7012, vscNd45Results.Count(rd => rd.PassOrFail == 0 && rd.Ratio < 0.6));

                int lessThanNd10_1_1_NorthFacingDd = ddResults.Count(rd => rd.PassOrFail == 1);
                excelGenerator.AddDataToColumn(7052, lessThanNd10_1_1_NorthFacingDd);
                excelGenerator.AddDataToColumn(7054, GetExcelSafeRatio100(lessThanNd10_1_1_NorthFacingDd, ddResults.Count, -1));

                // WPSH_Window figures are written only when the building has APSH_Window results;
                // with none, the whole 6052 to 6112 span becomes one merged label, even if
                // WPSH_Window results exist.
                if (adResultsCount > 0)
                {
                    int lessThanND10NorthFacingAdCount = adResults.Count(rd => rd.PassOrFail == 1);
                    excelGenerator.AddDataToColumn(6052, lessThanND10NorthFacingAdCount);
                    excelGenerator.AddDataToColumn(6054, GetExcelSafeRatio100(lessThanND10NorthFacingAdCount, adResults.Count, -1));

                    excelGenerator.AddDataToColumn(6060, adResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.7 && rd.Ratio < 0.8));
                    excelGenerator.AddDataToColumn(6061, adResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.6 && rd.Ratio < 0.7));
                    excelGenerator.AddDataToColumn(6062, adResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio < 0.6));

                    int lessThanNd10NorthFacingAdfSum = adfResults.Count(rd => rd.PassOrFail == 1);
                    excelGenerator.AddDataToColumn(6102, lessThanNd10NorthFacingAdfSum);
                    excelGenerator.AddDataToColumn(6104, GetExcelSafeRatio100(lessThanNd10NorthFacingAdfSum, adfResults.Count, -1));

                    excelGenerator.AddDataToColumn(6110, adfResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.7 && rd.Ratio < 0.8));
                    excelGenerator.AddDataToColumn(6111, adfResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio >= 0.6 && rd.Ratio < 0.7));
                    excelGenerator.AddDataToColumn(6112, adfResults.Count(rd => rd.PassOrFail == 0 && rd.Ratio < 0.6));
                }
                else
                {
                    excelGenerator.AddDataToColumn(6052, "North Facing", this.italicRowCF);
                    // The merge uses CurrentRowIndex, the pending row, so it must happen before
                    // AppendCurrentDataRow.
                    excelGenerator.MergeCells(6052, excelGenerator.CurrentRowIndex, 6112, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
                }

                // As above, WPSH_Room figures depend on the APSH_ROOM count, and the label spans
                // 7102 to 7154.
                if (apshResultsCount > 0)
                {
                    int apshPassCount = apshResults.Count(rd => rd.PassOrFail == 1);
                    excelGenerator.AddDataToColumn(7102, apshPassCount);
                    excelGenerator.AddDataToColumn(7104, GetExcelSafeRatio100(apshPassCount, apshResults.Count, -1));

                    int apshNd45PassCount = apshNd45Results.Count(rd => rd.PassOrFail == 1);
                    excelGenerator.AddDataToColumn(7152, apshNd45PassCount);
                    excelGenerator.AddDataToColumn(7154, GetExcelSafeRatio100(apshNd45PassCount, apshNd45Results.Count, -1));
                }
                else
                {
                    excelGenerator.AddDataToColumn(7102, "North Facing", this.italicRowCF);
                    excelGenerator.MergeCells(7102, excelGenerator.CurrentRowIndex, 7154, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
                }

                excelGenerator.AppendCurrentDataRow();
            }
            // The bold total row starts after the last building row, so the SUM ranges below can
            // end at PreviousRowIndex.
            excelGenerator.StartCurrentDataRow(this.boldRowCF);

            // Each call builds a vertical SUM over one column from the first data row to
            // PreviousRowIndex. For example, with column letter C, a start row of 5 and a
            // PreviousRowIndex of 7, it gives =SUM(C5:C7).
            string sumFormulaOp(int columnName) => string.Format("=SUM({0}{1}:{2}{3})", headerRow[columnName].Letter, currentRowIndex, headerRow[columnName].Letter, excelGenerator.PreviousRowIndex);

            excelGenerator.AddDataToColumn(51, "", null, CellBorder.None, -1);
            excelGenerator.AddDataToColumn(1, "Total", null, CellBorder.None, -1);
            excelGenerator.AddDataToColumn(6001, sumFormulaOp(6001));
            excelGenerator.AddDataToColumn(6006, sumFormulaOp(6006));
            excelGenerator.AddDataToColumn(7001, sumFormulaOp(7001));
            excelGenerator.AddDataToColumn(7006, sumFormulaOp(7006));
            excelGenerator.AddDataToColumn(6002, sumFormulaOp(6002));
            // The total ratio is a formula over the total row's own cells, passes sum over count
            // sum, not a sum of per-building percentages. Both references point at
            // CurrentRowIndex, the total row itself.
            excelGenerator.AddDataToColumn(6004, GetReductionFormula100($"{headerRow[6002].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[6001].Letter}{excelGenerator.CurrentRowIndex}"));
            excelGenerator.AddDataToColumn(6010, sumFormulaOp(6010));
            excelGenerator.AddDataToColumn(6011, sumFormulaOp(6011));
            excelGenerator.AddDataToColumn(6012, sumFormulaOp(6012));

            excelGenerator.AddDataToColumn(7002, sumFormulaOp(7002));
            excelGenerator.AddDataToColumn(7004, GetReductionFormula100($"{headerRow[7002].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[7001].Letter}{excelGenerator.CurrentRowIndex}"));
            excelGenerator.AddDataToColumn(7010, sumFormulaOp(7010));
            excelGenerator.AddDataToColumn(7011, sumFormulaOp(7011));
            excelGenerator.AddDataToColumn(7012, sumFormulaOp(7012));

            excelGenerator.AddDataToColumn(7052, sumFormulaOp(7052));
            excelGenerator.AddDataToColumn(7054, GetReductionFormula100($"{headerRow[7052].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[7001].Letter}{excelGenerator.CurrentRowIndex}"));

            // The running totals, not any single building, decide the layout. One building with
            // APSH_Window results is enough to get real SUM formulas, while other buildings' rows
            // in that range may hold the merged label text.
            if (adTotalCount > 0)
            {
                excelGenerator.AddDataToColumn(6052, sumFormulaOp(6052));
                excelGenerator.AddDataToColumn(6054, GetReductionFormula100($"{headerRow[6052].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[6006].Letter}{excelGenerator.CurrentRowIndex}"));
                excelGenerator.AddDataToColumn(6060, sumFormulaOp(6060));
                excelGenerator.AddDataToColumn(6061, sumFormulaOp(6061));
                excelGenerator.AddDataToColumn(6062, sumFormulaOp(6062));

                excelGenerator.AddDataToColumn(6102, sumFormulaOp(6102));
                excelGenerator.AddDataToColumn(6104, GetReductionFormula100($"{headerRow[6102].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[6006].Letter}{excelGenerator.CurrentRowIndex}"));
                excelGenerator.AddDataToColumn(6110, sumFormulaOp(6110));
                excelGenerator.AddDataToColumn(6111, sumFormulaOp(6111));
                excelGenerator.AddDataToColumn(6112, sumFormulaOp(6112));
            }
            else
            {
                // With no APSH_Window results anywhere, the total row repeats the same merged
                // label as the data rows, so the block reads consistently down the sheet.
                excelGenerator.AddDataToColumn(6052, "North Facing", this.italicRowCF);
                excelGenerator.MergeCells(6052, excelGenerator.CurrentRowIndex, 6112, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
            }

            if (apshTotalCount > 0)
            {
                excelGenerator.AddDataToColumn(7102, sumFormulaOp(7102));
                // Both APSH_ROOM and WPSH_Room ratio formulas use the 7006 count column from the
                // total row as their second reference.
                excelGenerator.AddDataToColumn(7104, GetReductionFormula100($"{headerRow[7102].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[7006].Letter}{excelGenerator.CurrentRowIndex}"));
                excelGenerator.AddDataToColumn(7152, sumFormulaOp(7152));
                excelGenerator.AddDataToColumn(7154, GetReductionFormula100($"{headerRow[7152].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[7006].Letter}{excelGenerator.CurrentRowIndex}"));
            }
            else
            {
                excelGenerator.AddDataToColumn(7102, "North Facing", this.italicRowCF);
                excelGenerator.MergeCells(7102, excelGenerator.CurrentRowIndex, 7154, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
            }

            // The total row must be appended before CreateSheet, or it would be left out of the
            // sheet.
            excelGenerator.AppendCurrentDataRow();
            // CreateSheet runs after all rows are built, using the generator's start and end
            // column letters and the class's TagsToReplaceByValue.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Row heights are set to 18 from StartRowIndex on, with CurrentRowIndex minus
            // StartRowIndex as the row count. With a start of 5 and a CurrentRowIndex of 9, that
            // covers rows 5 to 8.
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex, (excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex)).ToList(), 18);
        }
    }
}
