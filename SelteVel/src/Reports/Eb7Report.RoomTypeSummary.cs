/*
 * Builds the room-type summary section of the EB7 Excel sheet from per-building results for one
 * calculation type. For each building it writes one row per room type, then a shaded sub-total
 * row, while pooling every room type's results across buildings. It then writes a grand total over
 * the sub-totals, one "All Blocks" row per pooled room type, and a second total over those rows.
 * Cells mix computed counts with Excel formulas that point at sheet rows, so a running row number
 * is kept in step with each row added. All rows are collected first and written in one call, after
 * which the print area is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;

namespace SelteVel.Reports
{
    internal partial class Eb7Report : ExcelBase
    {
        /// <summary>
        /// EB7 Report
        /// </summary>
        private void CreateRoomTypeSummary(List<BuildingResult> buildingResults, CalculationType calcType)
        {
            int sectionColumnIndex = 0;
            // First sheet row of the section, as reported by the generator for column A.
            int topRow = excelGenerator.GetStartingRowNumber("A");

            // Sheet row number of the row currently being built; every formula that refers to its
            // own row reads it, so it must rise by exactly one for each row added to allRows.
            int lastRow = topRow;

            // Column layout is A block, B room type, C target, D units, E count meeting target, F
            // share, then G onward band counts; SE stops at J, the other types run to N.
            int numberOfcolumns = calcType == CalculationType.SE ? 10 : 14;

            List<RowM> allRows = new List<RowM>();
            // Sheet rows of each building's sub-total row, later summed by the grand total.
            List<int> overAllSubTotalIndexs = new List<int>();
            // First sheet row of the current building, used as the start of its sub-total ranges.
            int rowIndex = topRow;

            // The lambda captures lastRow, so the K formula reads it at call time and points at
            // the row being built. G to J count rooms below target in quarter bands, and L to N
            // split the top 30% below target into tenths. Example: target 300, median 250 is under
            // 300 and at least 225, so it counts in G; it is also within [240, 270), so it counts
            // in M.
            Action<List<CellM>, List<SDABS_EN17037ResultsDetails>> ComputeSdaValues = (rowCells, sdaResultDetails) =>
            {
                // The target shown is taken from the first detail only; an empty list leaves C
                // null and every count zero.
                rowCells[2].Content = sdaResultDetails.FirstOrDefault()?.TargetLux; // Target Lux
                rowCells[4].Content = sdaResultDetails.Count(rd => rd.MedianLux >= rd.TargetLux); //Target Meet?

                rowCells[6].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux && rd.MedianLux >= rd.TargetLux * 0.75);
                rowCells[7].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux * 0.75 && rd.MedianLux >= rd.TargetLux * 0.50);
                rowCells[8].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux * 0.50 && rd.MedianLux >= rd.TargetLux * 0.25);
                rowCells[9].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux * 0.25);
                // G to J together cover every room below target, so K is the number failing.
                rowCells[10].Content = $"=SUM(G{lastRow}: J{lastRow})";

                // These finer bands overlap G, which is why they stay outside the K sum.
                rowCells[11].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux && rd.MedianLux >= (rd.TargetLux * 0.9));
                rowCells[12].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux * 0.9 && rd.MedianLux >= (rd.TargetLux * 0.8));
                rowCells[13].Content = sdaResultDetails.Count(rd => rd.MedianLux < rd.TargetLux * 0.8 && rd.MedianLux >= (rd.TargetLux * 0.7));
                return;
            };

            // Same banding as the SDA lambda, applied to MedianDf against ReqADF; C gets the
            // custom number format 165.
            Action<List<CellM>, List<DFResultDetails>> ComputeDfValues = (rowCells, dfResultDetails) =>
            {
                rowCells[2].Content = dfResultDetails.FirstOrDefault()?.ReqADF; // Target ADF %
                rowCells[2].Format.NumberFormatId = 165;

                rowCells[4].Content = dfResultDetails.Count(rd => rd.MedianDf >= rd.ReqADF); //Target Meet?

                rowCells[6].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF && rd.MedianDf >= rd.ReqADF * 0.75);
                rowCells[7].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF * 0.75 && rd.MedianDf >= rd.ReqADF * 0.50);
                rowCells[8].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF * 0.50 && rd.MedianDf >= rd.ReqADF * 0.25);
                rowCells[9].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF * 0.25);
                rowCells[10].Content = $"=SUM(G{lastRow}: J{lastRow})";

                rowCells[11].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF && rd.MedianDf >= (rd.ReqADF * 0.9));
                rowCells[12].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF * 0.9 && rd.MedianDf >= (rd.ReqADF * 0.8));
                rowCells[13].Content = dfResultDetails.Count(rd => rd.MedianDf < rd.ReqADF * 0.8 && rd.MedianDf >= (rd.ReqADF * 0.7));

                return;
            };

            // The target comes from the sePassTarget field, but the bands use fixed hour limits
            // rather than fractions of it. Example: 0.75 hours counts in H. With only ten columns,
            // the row sum lands in J over G to I.
            Action<List<CellM>, List<SEResultDetails>> ComputeSeValues = (rowCells, seResultDetails) =>
            {
                rowCells[2].Content = sePassTarget; // Target Hours
                rowCells[2].Format.NumberFormatId = 164;

                rowCells[4].Content = seResultDetails.Count(rd => rd.ProposedHours >= sePassTarget); //Target Meet?

                rowCells[6].Content = seResultDetails.Count(rd => rd.ProposedHours < 1.5 && rd.ProposedHours >= 1);
                rowCells[7].Content = seResultDetails.Count(rd => rd.ProposedHours < 1.0 && rd.ProposedHours >= 0.50);
                rowCells[8].Content = seResultDetails.Count(rd => rd.ProposedHours < 0.5 && rd.ProposedHours >= 0);
                rowCells[9].Content = $"=SUM(G{lastRow}: I{lastRow})";

                return;
            };

            // Case-insensitive keys make room types that differ only in case pool into a single
            // All Blocks row.
            Dictionary<string, List<ResultDetails>> aggregatedResults = new Dictionary<string, List<ResultDetails>>(StringComparer.OrdinalIgnoreCase);

            //Create Building-wise results
            foreach (BuildingResult buildingResult in buildingResults)
            {
                // Reset per building, so the name is written only on the building's first row; the
                // later merge spans it over the rest.
                string blockName = "";
                foreach (KeyValuePair<string, List<ResultDetails>> rowM in buildingResult.FloorsResults[calcType])
                {
                    RowM row = new RowM(numberOfcolumns);
                    List<CellM> rowCells = row.Cells;

                    for (int i = 0; i < numberOfcolumns; i++)
                    {
                        // Each cell gets its own format object, so the per-cell NumberFormatId
                        // changes below affect only that cell.
                        rowCells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }

                    if (blockName != buildingResult.Name)
                    {
                        rowCells[0].Content = buildingResult.Name;
                        rowCells[0].Format.NumberFormatId = 0;
                        blockName = buildingResult.Name;
                    }

                    var overallResults = rowM.Value;

                    if (aggregatedResults.ContainsKey(rowM.Key))
                    {
                        aggregatedResults[rowM.Key].AddRange(overallResults);
                    }
                    else
                    {
                        // A copy is stored so that later AddRange calls from other buildings do
                        // not grow this building's own list.
                        aggregatedResults[rowM.Key] = new List<ResultDetails>(overallResults);
                    }

                    rowCells[1].Content = rowM.Key; //Room Type
                    rowCells[1].Format.NumberFormatId = 0;

                    //No. units
                    rowCells[3].Content = overallResults.Count;
                    // The unit count uses the unfiltered list, while the met and band counts use
                    // the type-filtered lists below.
                    rowCells[3].Format.NumberFormatId = 1;

                    // F is the share meeting target in percent format 9; "N/A" stands in when
                    // there are no units, avoiding a division by zero.
                    rowCells[5].Content = $"=IF(D{lastRow}=0,\"N/A\",E{lastRow}/D{lastRow})";
                    rowCells[5].Format.NumberFormatId = 9;

                    switch (calcType)
                    {
                        case CalculationType.SDABS_EN17037:
                            // OfType keeps only details of the class matching the calculation
                            // type.
                            var sdaResults = overallResults.OfType<SDABS_EN17037ResultsDetails>().ToList();
                            ComputeSdaValues(rowCells, sdaResults);
                            break;
                        case CalculationType.DF:
                            var dfResults = overallResults.OfType<DFResultDetails>().ToList();
                            ComputeDfValues(rowCells, dfResults);
                            break;
                        case CalculationType.SE:
                            var seResults = overallResults.OfType<SEResultDetails>().ToList();
                            ComputeSeValues(rowCells, seResults);
                            break;
                    }

                    allRows.Add(row);
                    // The lambdas above must run before this increment, or their self-referencing
                    // formulas would point one row down.
                    lastRow++;
                }

                //Add a subtotal
                RowM subTotalRow = new RowM(numberOfcolumns);
                for (int i = 0; i < numberOfcolumns; i++)
                {
                    // Grey fill (RGB 217) marks sub-totals; the format otherwise differs from data
                    // rows only in the fifth argument.
                    subTotalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, true, false, "FF000000", GetHexColor(217, 217, 217), VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                }

                subTotalRow.Cells[1].Content = "Sub-Total";

                // Example: a building whose rows are 5 and 6 gets SUM(D5:D6), with the sub-total
                // itself on row 7.
                subTotalRow.Cells[3].Content = $"=SUM(D{rowIndex}:D{lastRow - 1})";
                subTotalRow.Cells[4].Content = $"=SUM(E{rowIndex}:E{lastRow - 1})";
                // The ratio is recomputed from the sub-total's own D and E rather than summed, and
                // shows 0 instead of "N/A".
                subTotalRow.Cells[5].Content = $"=IF(D{lastRow}=0,0,E{lastRow}/D{lastRow})";
                subTotalRow.Cells[5].Format.NumberFormatId = 9;

                // For SE, J holds each row's band sum, so this sums those sums.
                subTotalRow.Cells[6].Content = $"=SUM(G{rowIndex}:G{lastRow - 1})";
                subTotalRow.Cells[7].Content = $"=SUM(H{rowIndex}:H{lastRow - 1})";
                subTotalRow.Cells[8].Content = $"=SUM(I{rowIndex}:I{lastRow - 1})";
                subTotalRow.Cells[9].Content = $"=SUM(J{rowIndex}:J{lastRow - 1})";

                if (calcType == CalculationType.SDABS_EN17037 || calcType == CalculationType.DF)
                {
                    subTotalRow.Cells[10].Content = $"=SUM(K{rowIndex}:K{lastRow - 1})";
                    subTotalRow.Cells[11].Content = $"=SUM(L{rowIndex}:L{lastRow - 1})";
                    subTotalRow.Cells[12].Content = $"=SUM(M{rowIndex}:M{lastRow - 1})";
                    subTotalRow.Cells[13].Content = $"=SUM(N{rowIndex}:N{lastRow - 1})";
                }

                allRows.Add(subTotalRow);
                // Recorded before the increment, so it is the sub-total's own row.
                overAllSubTotalIndexs.Add(lastRow);
                lastRow++;
                // After the increment, lastRow - 1 is the sub-total row, so the merge spans the
                // building's first row through it.
                excelGenerator.MergeCells(1, rowIndex, 1, lastRow - 1, false, BorderStyles.Thin);
                // The next building's ranges start at the row after this sub-total.
                rowIndex = lastRow;
            }

            // With no rows, nothing is written and the print area is left unchanged.
            if (allRows.Count > 0)
            {
                // The grand total sums only the sub-total rows, so data rows are not counted
                // twice.
                allRows.Add(CreateTotalRowForSummary(numberOfcolumns, overAllSubTotalIndexs, lastRow, calcType));
                lastRow++;

                // Despite its name, this holds the first All Blocks row.
                int blocksLastRow = lastRow;

                List<int> subTotalIndexs = new List<int>();

                // Counts here are recomputed from the pooled details, not from sheet cells.
                foreach (var rsTypeResult in aggregatedResults)
                {
                    RowM row = new RowM(numberOfcolumns);
                    List<CellM> rowCells = row.Cells;

                    for (int i = 0; i < numberOfcolumns; i++)
                    {
                        rowCells[i].Format = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    }

                    string rsType = rsTypeResult.Key;
                    List<ResultDetails> overallResults = rsTypeResult.Value;

                    rowCells[0].Content = "All Blocks";
                    rowCells[0].Format.NumberFormatId = 0;

                    rowCells[1].Content = rsType; //Room Type
                    rowCells[1].Format.NumberFormatId = 0;

                    //No. units
                    rowCells[3].Content = overallResults.Count;
                    rowCells[3].Format.NumberFormatId = 1;

                    rowCells[5].Content = $"=IF(D{lastRow}=0,\"N/A\",E{lastRow}/D{lastRow})";
                    rowCells[5].Format.NumberFormatId = 9;

                    switch (calcType)
                    {
                        case CalculationType.SDABS_EN17037:
                            var SdaResults = overallResults.OfType<SDABS_EN17037ResultsDetails>().ToList();
                            ComputeSdaValues(rowCells, SdaResults);
                            break;
                        case CalculationType.DF:
                            var DfResults = overallResults.OfType<DFResultDetails>().ToList();
                            ComputeDfValues(rowCells, DfResults);
                            break;
                        case CalculationType.SE:
                            var SeResults = overallResults.OfType<SEResultDetails>().ToList();
                            ComputeSeValues(rowCells, SeResults);
                            break;
                    }
                    
                    allRows.Add(row);
                    // Here every All Blocks row is listed, since there are no sub-totals in this
                    // part.
                    subTotalIndexs.Add(lastRow);
                    lastRow++;
                }

                excelGenerator.MergeCells(1, blocksLastRow, 1, lastRow - 1, false, BorderStyles.Thin);
                
                // No increment follows, so lastRow stays on this final total's row for the print
                // area.
                allRows.Add(CreateTotalRowForSummary(numberOfcolumns, subTotalIndexs, lastRow, calcType));

                // Everything is written in one call, starting at column A of topRow.
                excelGenerator.CreateRows(allRows, $"{GetLetterFor(sectionColumnIndex)}{topRow}");

                // The print area runs from A1 to the last column (J or N) at the final total row.
                excelGenerator.SetPagePrintArea("$A$1", $"${GetLetterFor(numberOfcolumns - 1)}${lastRow}");
            }
        }

        /// <summary>
        /// Builds a darker-grey row (RGB 191) labelled "Total" whose D to N cells sum the listed
        /// rows one by one. lastRow must be the row it will occupy, because F divides its own E by
        /// its own D and shows 0 when D is zero.
        /// </summary>
        private RowM CreateTotalRowForSummary(int totalCols, List<int> subTotalRowsIndexs, int lastRow, CalculationType calcType)
        {
            var hex1 = GetHexColor(191, 191, 191);

            RowM totalRow = new RowM(totalCols);
            for (int i = 0; i < totalCols; i++)
            {
                totalRow.Cells[i].Format = new CellFormatM(new bool[] { true, true, true, true },
                                                                          BorderStyles.Thin,
                                                                          "",
                                                                          11,
                                                                          true,
                                                                          false,
                                                                          "FF000000",
                                                                          hex1,
                                                                          VerticalStyles.Center,
                                                                          HorizontalStyles.Center,
                                                                          false,
                                                                          0,
                                                                          1);
            }

            //Name 
            totalRow.Cells[0].Content = "Total";

            totalRow.Cells[3].Content = GetTotalSumFormula(subTotalRowsIndexs, "D");
            totalRow.Cells[4].Content = GetTotalSumFormula(subTotalRowsIndexs, "E");
            totalRow.Cells[5].Content = $"=IF(D{lastRow}=0,0,E{lastRow}/D{lastRow})";
            totalRow.Cells[5].Format.NumberFormatId = 9;

            totalRow.Cells[6].Content = GetTotalSumFormula(subTotalRowsIndexs, "G");
            totalRow.Cells[7].Content = GetTotalSumFormula(subTotalRowsIndexs, "H");
            totalRow.Cells[8].Content = GetTotalSumFormula(subTotalRowsIndexs, "I");
            totalRow.Cells[9].Content = GetTotalSumFormula(subTotalRowsIndexs, "J");

            if (calcType == CalculationType.SDABS_EN17037 || calcType == CalculationType.DF)
            {
                totalRow.Cells[10].Content = GetTotalSumFormula(subTotalRowsIndexs, "K");
                totalRow.Cells[11].Content = GetTotalSumFormula(subTotalRowsIndexs, "L");
                totalRow.Cells[12].Content = GetTotalSumFormula(subTotalRowsIndexs, "M");
                totalRow.Cells[13].Content = GetTotalSumFormula(subTotalRowsIndexs, "N");
            }

            return totalRow;
        }

        /// <summary>
        /// Builds a SUM over individual cells of one column, because the rows being totalled are
        /// not contiguous and cannot be written as a single range.
        /// </summary>
        private string GetTotalSumFormula(List<int> SubTotalIndexs, string ColumnLetter)
        {
            var sumFormula = "=SUM(";

            foreach (var item in SubTotalIndexs)
            {
                sumFormula = sumFormula + $"{ColumnLetter}{item},";
            }
            sumFormula = sumFormula + ")";
            return sumFormula;
        }

    }
}
