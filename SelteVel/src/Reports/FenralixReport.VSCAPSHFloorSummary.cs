/*
 * Writes a per-building, per-floor summary sheet that pairs VSC results with APSH window results.
 * For each building it reads both result sets grouped by floor and writes one row per VSC floor,
 * with averages and spreadsheet formulas for existing, proposed, difference and reduction. It then
 * writes a bold Total row built from the pooled details of all that building's floors. Cells are
 * staged on excelGenerator's current row and committed with AppendCurrentDataRow. The sheet is
 * created only after every building has been written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrasaVan.BusinessLayer;
using SelteVel.ReportGenerator;
using BridaNex;
using DrasaVan.BusinessLayer.Results;

namespace SelteVel.Reports
{ 
    internal partial class FenralixReport : ExcelBase
    {
        #region Private Methods

        private void Create_VSC_APSH_Floor_Summary(List<DrasaVan.BusinessLayer.Results.BuildingResult> buildingResults)
        {
            // headerRow maps the numeric column keys used below to sheet letters, so each formula
            // can name cells in the row being built.
            var headerRow = excelGenerator.HeaderRow;

            foreach (var bs in buildingResults)
            {
                var buildingName = bs.Name;
                // Recorded before any floor row is written so the building name cell can later be
                // merged down the building's rows.
                var startRow = excelGenerator.CurrentRowIndex;

                // These lists collect the details of every floor so the Total row averages the
                // pooled entries rather than the floor averages.
                var allResultDetailsOverheating = new List<ResultDetails>();
                var allResultDetailsOverhanging = new List<ResultDetails>();
                var vscResultsByFloorDict = bs.GetResultDetailsByFloor(Helper.CalculationType.VSC);
                var apshResultsByFloorDict = bs.GetResultDetailsByFloor(Helper.CalculationType.APSH_Window);
                
                // Rows come only from floors in the VSC dictionary, so an APSH floor with no VSC
                // entry produces no row of its own.
                foreach (var resultKeyValuePair in vscResultsByFloorDict) 
                {
                    var floorType = resultKeyValuePair.Key;
                    var resultDetails = resultKeyValuePair.Value;
                    // Null stands for a floor that has no APSH results.
                    var matchingApshResultDetails = apshResultsByFloorDict.ContainsKey(floorType) ? apshResultsByFloorDict[floorType] : null;
                    excelGenerator.StartCurrentDataRow(normalRowCF);
                    excelGenerator.AddDataToColumn(1, buildingName);
                    excelGenerator.AddDataToColumn(2, floorType);
                    //Add VSC
                    if(resultDetails.HasElement()) 
                    {
                        allResultDetailsOverheating.AddRange(resultDetails);
                        excelGenerator.AddDataToColumn(6010, CalculatedAverage(resultDetails.Select(rd => rd.Existing)), null, CellBorder.None, numberFormatId: 2);
                        excelGenerator.AddDataToColumn(6011, CalculatedAverage(resultDetails.Select(rd => rd.Proposed)), null, CellBorder.None, numberFormatId: 2);
                        // Cell formula for existing minus proposed on this row; for example,
                        // existing 20.00 and proposed 15.00 gives 5.00.
                        excelGenerator.AddDataToColumn(6012, $"=({headerRow[6010].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6011].Letter}{excelGenerator.CurrentRowIndex})", null, CellBorder.None, numberFormatId: 2);
                        var existingValueCellRef = $"{headerRow[6010].Letter}{excelGenerator.CurrentRowIndex}";
                        var differenceValueCellRef = $"{headerRow[6012].Letter}{excelGenerator.CurrentRowIndex}";
                        // The reduction cell gets a formula built from this row's difference and
                        // existing cells, so it recalculates if those cells change.
                        excelGenerator.AddDataToColumn(6013, GetReductionFormula100(differenceValueCellRef, existingValueCellRef), null, CellBorder.None, 1);
                    }

                    //Add Apsh
                    if (matchingApshResultDetails.HasElement())
                    {
                        // Added before the averages are written so these details also feed the
                        // building's Total row.
                        allResultDetailsOverhanging.AddRange(matchingApshResultDetails);
                        excelGenerator.AddDataToColumn(6060, CalculatedAverage(matchingApshResultDetails.Select(rd => rd.Existing)), null, CellBorder.None, numberFormatId: 2);
                        excelGenerator.AddDataToColumn(6061, CalculatedAverage(matchingApshResultDetails.Select(rd => rd.Proposed)), null, CellBorder.None, numberFormatId: 2);
                        excelGenerator.AddDataToColumn(6062, $"=({headerRow[6060].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6061].Letter}{excelGenerator.CurrentRowIndex})", null, CellBorder.None, numberFormatId: 2);
                        var existingValueCellRef = $"{headerRow[6060].Letter}{excelGenerator.CurrentRowIndex}";
                        var differenceValueCellRef = $"{headerRow[6062].Letter}{excelGenerator.CurrentRowIndex}";
                        excelGenerator.AddDataToColumn(6063, GetReductionFormula100(differenceValueCellRef, existingValueCellRef), null, CellBorder.None, 1);
                    }
                    else
                    {
                        // A floor without APSH details gets a label instead of numbers, merged
                        // across the four APSH columns 6060 to 6063.
                        excelGenerator.AddDataToColumn(6060, "North Facing", italicRowCF, CellBorder.None, 1);
                        excelGenerator.MergeCells(6060, excelGenerator.CurrentRowIndex, 6063, excelGenerator.CurrentRowIndex);
                    }
                    // Commits the staged cells; the next floor starts a new row.
                    excelGenerator.AppendCurrentDataRow();
                }

                // Merges column 1 from the building's first row to the current row index, so the
                // name spans the floor rows.
                excelGenerator.MergeCells(1, startRow, 1, excelGenerator.CurrentRowIndex);
                excelGenerator.StartCurrentDataRow(boldRowCF);
                excelGenerator.AddDataToColumn(2, "Total");
                // If no floor had VSC details, the VSC cells of the Total row stay empty.
                if (allResultDetailsOverheating.HasElement())
                {
                    excelGenerator.AddDataToColumn(6010, CalculatedAverage(allResultDetailsOverheating.Select(rd => rd.Existing)), null, CellBorder.None, numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6011, CalculatedAverage(allResultDetailsOverheating.Select(rd => rd.Proposed)), null, CellBorder.None, numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6012, $"=({headerRow[6010].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6011].Letter}{excelGenerator.CurrentRowIndex})", null, CellBorder.None, numberFormatId: 2);
                    var existingValueCellRef = $"{headerRow[6010].Letter}{excelGenerator.CurrentRowIndex}";
                    var differenceValueCellRef = $"{headerRow[6012].Letter}{excelGenerator.CurrentRowIndex}";
                    excelGenerator.AddDataToColumn(6013, GetReductionFormula100(differenceValueCellRef, existingValueCellRef), null, CellBorder.None, 1);
                }

                if (allResultDetailsOverhanging.HasElement())
                {
                    excelGenerator.AddDataToColumn(6060, CalculatedAverage(allResultDetailsOverhanging.Select(rd => rd.Existing)), null, CellBorder.None, numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6061, CalculatedAverage(allResultDetailsOverhanging.Select(rd => rd.Proposed)), null, CellBorder.None, numberFormatId: 2);
                    excelGenerator.AddDataToColumn(6062, $"=({headerRow[6060].Letter}{excelGenerator.CurrentRowIndex} - {headerRow[6061].Letter}{excelGenerator.CurrentRowIndex})", null, CellBorder.None, numberFormatId: 2);
                    var existingValueCellRefOverhang = $"{headerRow[6060].Letter}{excelGenerator.CurrentRowIndex}";
                    var differenceValueCellRefOverhang = $"{headerRow[6062].Letter}{excelGenerator.CurrentRowIndex}";
                    excelGenerator.AddDataToColumn(6063, GetReductionFormula100(differenceValueCellRefOverhang, existingValueCellRefOverhang), null, CellBorder.None, 1);
                }
                else
                {
                    excelGenerator.AddDataToColumn(6060, "North Facing", italicRowCF, CellBorder.None, 1);
                    excelGenerator.MergeCells(6060, excelGenerator.CurrentRowIndex, 6063, excelGenerator.CurrentRowIndex);
                }
                excelGenerator.AppendCurrentDataRow();
            }

            // Runs once, after every building's rows are staged, over the generator's start and
            // end columns.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Sets a height of 18 on rows from StartRowIndex up to CurrentRowIndex minus one; with
            // a start of 5 and a current index of 12 that is rows 5 through 11.
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex, excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex).ToList(), 18);
        }

        #endregion
    }
}
