/*
 * Builds a worksheet that summarises daylight results with one row per building followed by a
 * totals row. For each building it reads the VSC details and the APSH_Window details. It writes
 * pass counts, counts of failed rows in three Ratio bands and, where there are rows, averages,
 * minima and Excel formulas for absolute and percentage reduction. Details are also pooled across
 * buildings so the totals row averages over every window, while count columns are totalled with
 * SUM formulas over the building rows. The sheet is created and row heights are set only after the
 * totals row is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;

namespace SelteVel.Reports
{
    partial class FenralixReport : ExcelBase
    {
        /// <summary>
        /// Each formula looks up a column letter through headerRow by the column ids used here, so
        /// those ids must exist in the header row. startRow is read before any row is written, so
        /// the SUM ranges in the totals row begin at the first building row.
        /// </summary>
        private void Create_VSC_APSH_Building_Summary(List<BuildingResult> buildingResults)
        {
            var headerRow = excelGenerator.HeaderRow;
            // Set once any building has north-facing details and never cleared, so the totals row
            // shows figures if at least one building had them.
            var northFacePresentFlag = false;
            var startRow = excelGenerator.StartRowIndex;
            // Pooled across buildings for the totals-row averages and minima.
            var detailsListForAllBuildings = new List<ResultDetails>();
            var detailsListForNorthFace = new List<ResultDetails>();

            foreach (var buildingResult in buildingResults)
            {
                // The all-window VSC list and the north-facing list are fetched separately. The
                // north-facing count and its totals are built only from the APSH_Window list, which
                // holds the windows not facing north. The APSH list is fetched but nothing writes it.
                var vscAllResultDetailsList = buildingResult.GetAllResultDetails(Helper.CalculationType.VSC);
                var northFaceVscAllResultDetailsList = buildingResult.GetAllResultDetails(Helper.CalculationType.APSH_Window);
                var apshAllResultDetailsList = buildingResult.GetAllResultDetails(Helper.CalculationType.APSH);

                excelGenerator.StartCurrentDataRow(normalRowCF);
                excelGenerator.AddDataToColumn(1, buildingResult.Name);

                // Total window count. A building with no VSC details still gets a row, with 0
                // here.
                excelGenerator.AddDataToColumn(6001, vscAllResultDetailsList.Count, numberFormatId: 1);

                //Calculate number of Rooms / Windows passed
                var vscWindowsPassed = vscAllResultDetailsList.Count(rd => rd.PassOrFail == 1);
                // Passed means PassOrFail == 1. The failure bands that follow take only PassOrFail
                // == 0 and split by Ratio: 0.75 goes to 6010, 0.65 to 6011 and 0.55 to 6012. A
                // failed row with Ratio 0.8 or above lands in none of them.
                excelGenerator.AddDataToColumn(6002, vscWindowsPassed, numberFormatId: 1);

                //Calculate Percentage Room/window Passed
                excelGenerator.AddDataToColumn(6004, Helper.GetExcelSafeRatio100(vscWindowsPassed, vscAllResultDetailsList.Count, -1), numberFormatId: 1);

                //Calculate Number of Rooms Failed Less Than 10 percent
                excelGenerator.AddDataToColumn(6010, vscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio >= 0.7 && rd.Ratio < 0.8), numberFormatId: 1);
                //Calculate Number of Rooms Failed Less Than 20 percent
                excelGenerator.AddDataToColumn(6011, vscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio >= 0.6 && rd.Ratio < 0.7), numberFormatId: 1);
                //Calculate Number of Rooms Failed More Than 20 percent
                excelGenerator.AddDataToColumn(6012, vscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio < 0.6), numberFormatId: 1);


                // The average, minimum, reduction and worsened columns are written only when the
                // building has VSC details; otherwise those cells stay empty on this row.
                if (vscAllResultDetailsList.Count > 0)
                {
                    // Only buildings that reach this point feed the pooled totals.
                    detailsListForAllBuildings.AddRange(vscAllResultDetailsList);
                    
                    //Average VSC Existing
                    excelGenerator.AddDataToColumn(6013, CalculatedAverage(vscAllResultDetailsList.Select(rd => rd.Existing)), numberFormatId: 2);
                    //Minimum VSC Existing
                    excelGenerator.AddDataToColumn(6014, CalculatedMin(vscAllResultDetailsList.Select(rd => rd.Existing)), numberFormatId: 2);

                    //Average VSC Proposed
                    excelGenerator.AddDataToColumn(6015, CalculatedAverage(vscAllResultDetailsList.Select(rd => rd.Proposed)), numberFormatId: 2);
                    //Minimum VSC Proposed
                    excelGenerator.AddDataToColumn(6016, CalculatedMin(vscAllResultDetailsList.Select(rd => rd.Proposed)), numberFormatId: 2);

                    //Absolute Reduction
                    excelGenerator.AddDataToColumn(6017, $"=({headerRow[6013].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6015].Letter}{excelGenerator.CurrentRowIndex})", numberFormatId: 2);
                    //% Readction
                    var existingCellReference = $"{headerRow[6013].Letter}{excelGenerator.CurrentRowIndex}";
                    // The reduction formulas point at cells in the row being built, taken from
                    // CurrentRowIndex. For example, with column letters M and O on row 7, the
                    // absolute reduction reads =(M7 - O7).
                    var absoulteReductionCellReference = $"{headerRow[6017].Letter}{excelGenerator.CurrentRowIndex}";
                    // Percentage reduction is a formula over the absolute-reduction cell and the
                    // existing-average cell, so Excel recomputes it from the averages written
                    // above rather than from a value worked out here.
                    excelGenerator.AddDataToColumn(6018, GetReductionFormula100(absoulteReductionCellReference, existingCellReference), numberFormatId: 1);
                    //Worsened VS
                    excelGenerator.AddDataToColumn(6019, vscAllResultDetailsList.Count(rd => rd.Existing >= 0 && rd.Proposed > rd.Existing), numberFormatId: 1);
                }

                // adding north facing VSC data
                excelGenerator.AddDataToColumn(6006, northFaceVscAllResultDetailsList.Count, numberFormatId: 1);
                // The north-facing count in 6006 is written even when it is zero; the other
                // north-facing columns need at least one row.
                if (northFaceVscAllResultDetailsList.Count > 0)
                {
                    northFacePresentFlag = true;
                    detailsListForNorthFace.AddRange(northFaceVscAllResultDetailsList);
                    //Add Total Facing north Window Passed
                    excelGenerator.AddDataToColumn(6052, northFaceVscAllResultDetailsList.Count(rd => rd.PassOrFail == 1), numberFormatId: 1);
                    //% building Passed
                    excelGenerator.AddDataToColumn(6054, Helper.GetExcelSafeRatio100(northFaceVscAllResultDetailsList.Count(rd => rd.PassOrFail == 1), northFaceVscAllResultDetailsList.Count, -1), numberFormatId: 1);

                    //Add Total Less than 10% Failed
                    excelGenerator.AddDataToColumn(6060, northFaceVscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio >= 0.7 && rd.Ratio < 0.8), numberFormatId: 1);
                    //Add Total More than 10% Failed
                    excelGenerator.AddDataToColumn(6061, northFaceVscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio >= 0.6 && rd.Ratio < 0.7), numberFormatId: 1);
                    //Add Total More than 20% Failed
                    excelGenerator.AddDataToColumn(6062, northFaceVscAllResultDetailsList.Count(rd => (rd.PassOrFail == 0) && rd.Ratio < 0.6), numberFormatId: 1);

                    // Unlike the VSC block, only averages are written here; no minimum columns are
                    // filled for the north-facing set.
                    excelGenerator.AddDataToColumn(6063, CalculatedAverage(northFaceVscAllResultDetailsList.Select(rd => rd.Existing)), numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6065, CalculatedAverage(northFaceVscAllResultDetailsList.Select(rd => rd.Proposed)), numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6067, $"=({headerRow[6063].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6065].Letter}{excelGenerator.CurrentRowIndex})", numberFormatId: 2);
                    var apheExistingCellReference = $"{headerRow[6063].Letter}{excelGenerator.CurrentRowIndex}";
                    var apheAbsoulteReductionCellReference = $"{headerRow[6067].Letter}{excelGenerator.CurrentRowIndex}";
                    excelGenerator.AddDataToColumn(6068, GetReductionFormula100(apheAbsoulteReductionCellReference, apheExistingCellReference), numberFormatId: 1);

                    // Counts rows whose Proposed exceeds a non-negative Existing, so a row with an
                    // Existing of -1 is left out even if its Proposed is higher.
                    excelGenerator.AddDataToColumn(6069, northFaceVscAllResultDetailsList.Count(rd => rd.Existing >= 0 && rd.Proposed > rd.Existing), numberFormatId: 1);
                }
                else
                {
                    // With no north-facing details, the label replaces the whole north-facing
                    // block: columns 6052 to 6069 are merged into one italic cell on this row.
                    excelGenerator.AddDataToColumn(6052, "North Facing", italicRowCF);
                    excelGenerator.MergeCells(6052, excelGenerator.CurrentRowIndex, 6069, excelGenerator.CurrentRowIndex);
                }
                // Commits the row; the next building starts a fresh row.
                excelGenerator.AppendCurrentDataRow();
            }

            //Add Total For Vsc
            excelGenerator.StartCurrentDataRow(boldRowCF);
            // Built as a function so PreviousRowIndex is read at call time, on the totals row. For
            // example, with startRow 5 and three building rows, the 6001 sum might read
            // =SUM(B5:B7).
            Func<int, string> getSumFormula = columnName => $"=SUM({headerRow[columnName].Letter}{startRow}:{headerRow[columnName].Letter}{excelGenerator.PreviousRowIndex})";


            excelGenerator.AddDataToColumn(1, "Total");
            excelGenerator.AddDataToColumn(6001, getSumFormula(6001), numberFormatId: 1);
            excelGenerator.AddDataToColumn(6002, getSumFormula(6002), numberFormatId: 1);
            // The total percentage is built from this row's summed passed cell and summed count
            // cell, not from the building percentages in 6004.
            excelGenerator.AddDataToColumn(6004, GetReductionFormula100($"{headerRow[6002].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[6001].Letter}{excelGenerator.CurrentRowIndex}"), numberFormatId: 1);
            excelGenerator.AddDataToColumn(6010, getSumFormula(6010), numberFormatId: 1);
            excelGenerator.AddDataToColumn(6011, getSumFormula(6011), numberFormatId: 1);
            excelGenerator.AddDataToColumn(6012, getSumFormula(6012), numberFormatId: 1);
            // Averages come from the pooled details, so each window weighs the same. Buildings of
            // 2 windows averaging 10 and 8 windows averaging 20 give 18, not 15. With no details
            // at all this writes N/R.
            excelGenerator.AddDataToColumn(6013, CalculatedAverage(detailsListForAllBuildings.Select(rd => rd.Existing)), numberFormatId: 2);
            excelGenerator.AddDataToColumn(6014, CalculatedMin(detailsListForAllBuildings.Select(rd => rd.Existing)), numberFormatId: 2);
            excelGenerator.AddDataToColumn(6015, CalculatedAverage(detailsListForAllBuildings.Select(rd => rd.Proposed)), numberFormatId: 2);
            excelGenerator.AddDataToColumn(6016, CalculatedMin(detailsListForAllBuildings.Select(rd => rd.Proposed)), numberFormatId: 2);
            excelGenerator.AddDataToColumn(6017, $"=({headerRow[6013].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6015].Letter}{excelGenerator.CurrentRowIndex})", numberFormatId: 2);
            var vscTotalExistingCellReference = $"{headerRow[6013].Letter}{excelGenerator.CurrentRowIndex}";
            var vscTotalAbsoulteReductionCellReference = $"{headerRow[6017].Letter}{excelGenerator.CurrentRowIndex}";
            excelGenerator.AddDataToColumn(6018, GetReductionFormula100(vscTotalAbsoulteReductionCellReference, vscTotalExistingCellReference), numberFormatId: 1);
            // Worsened rows are totalled with SUM like the other counts.
            excelGenerator.AddDataToColumn(6019, getSumFormula(6019), numberFormatId: 1);
            //Add Total for north facing
            excelGenerator.AddDataToColumn(6006, getSumFormula(6006), numberFormatId: 1);

            // Figures are written if any building had north-facing details; otherwise the label
            // and merge repeat the per-building empty case on the totals row.
            if (northFacePresentFlag)
            {
                excelGenerator.AddDataToColumn(6052, getSumFormula(6052), numberFormatId: 1);
                // The north-facing pass percentage is built from summed 6052 over summed 6006 on
                // this row.
                excelGenerator.AddDataToColumn(6054, GetReductionFormula100($"{headerRow[6052].Letter}{excelGenerator.CurrentRowIndex}", $"{headerRow[6006].Letter}{excelGenerator.CurrentRowIndex}"), numberFormatId: 1);

                excelGenerator.AddDataToColumn(6060, getSumFormula(6060), numberFormatId: 1);
                excelGenerator.AddDataToColumn(6061, getSumFormula(6061), numberFormatId: 1);
                excelGenerator.AddDataToColumn(6062, getSumFormula(6062), numberFormatId: 1);

                // Pooled over every north-facing row, with the same weighting as the VSC totals.
                excelGenerator.AddDataToColumn(6063, CalculatedAverage(detailsListForNorthFace.Select(rd => rd.Existing)), numberFormatId: 2);
                excelGenerator.AddDataToColumn(6065, CalculatedAverage(detailsListForNorthFace.Select(rd => rd.Proposed)), numberFormatId: 2);
                excelGenerator.AddDataToColumn(6067, $"=({headerRow[6063].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6065].Letter}{excelGenerator.CurrentRowIndex})", numberFormatId: 2);
                var apheTotalExistingCellReference1 = $"{headerRow[6063].Letter}{excelGenerator.CurrentRowIndex}";
                var apheTotalAbsoulteReductionCellReference1 = $"{headerRow[6067].Letter}{excelGenerator.CurrentRowIndex}";
                excelGenerator.AddDataToColumn(6068, GetReductionFormula100(apheTotalAbsoulteReductionCellReference1, apheTotalExistingCellReference1), numberFormatId: 1);
                excelGenerator.AddDataToColumn(6069, getSumFormula(6069), numberFormatId: 1);
            }
            else
            {
                //Cell General Data
                excelGenerator.AddDataToColumn(6052, "North Facing", italicRowCF);

                //Merge Visible Cell
                excelGenerator.MergeCells(6052, excelGenerator.CurrentRowIndex, 6069, excelGenerator.CurrentRowIndex);
            }
            // The totals row is appended before the sheet is created and row heights are set.
            excelGenerator.AppendCurrentDataRow();
            //Create Sheet
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Enumerable.Range takes a start and a count, so rows StartRowIndex through
            // CurrentRowIndex - 1 get height 18. With start 5 and current 10, that is rows 5 to 9.
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex, excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex).ToList(), 18);
        }

        // The mean and minimum of the values calculated: a -1 (never calculated, N/R on the window sheet, e.g. the
        // existing VSC of a window new in the proposal) is left out, as the room means leave it out; N/R if none was.
        private static object CalculatedAverage(IEnumerable<double> values) => values.Any(v => v >= 0) ? values.Where(v => v >= 0).Average() : "N/R";
        /// <summary>
        /// Min follows the same rule: for Existing values -1, 12.5 and 30 it gives 12.5, not -1.
        /// Both helpers return object, so the caller gets either a double or the text N/R.
        /// </summary>
        private static object CalculatedMin(IEnumerable<double> values) => values.Any(v => v >= 0) ? values.Where(v => v >= 0).Min() : "N/R";
    }
}
