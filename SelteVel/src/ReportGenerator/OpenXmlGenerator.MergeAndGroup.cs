/*
 * Groups runs of equal rows in a worksheet range by merging each run's cells, and draws borders
 * around a range of cells. Both MergeAndGroupCellsBasedOn overloads read the range's first column
 * plus any extra key columns through GetCellsValue. They build a text key per row, and each time
 * the key changes they close the previous run with Merge and DrawBorderLine. MergeAndGroupCells
 * does a simpler single-column version that merges only the first column and draws no border.
 * DrawBorderLine gives each edge cell of a rectangle its own border style, so the border depends
 * on the cell's position in that rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BridaNex;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;
using System.Linq;
using Path = System.IO.Path;

namespace SelteVel.ReportGenerator
{
    partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// Walks the rows from startCell down to endCell's row and keeps a running group. When a
        /// row's key differs from the group's key, it merges and borders the finished group, from
        /// the start column to endCell's column. Addresses must have a one-letter column, such as
        /// B7, because the first character is taken as the column and the rest is parsed as the row
        /// number.
        /// </summary>
        public override void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn, bool sumOfCells)
        {
            startCell = startCell.ToUpper();
            endCell = endCell.ToUpper();

            string eCell = endCell.Substring(0, 1);
            string sCell = startCell.Substring(0, 1);
            // Row number of the first data row; row y of every value array maps to sheet row rowA
            // + y.
            int rowA = int.Parse(startCell.Substring(1, startCell.Length - 1));
            string rN = rowA.ToString();

            string eN = endCell.Substring(1, endCell.Length - 1);


            object[,] cellVals = null;
            // Values of the start column only, from startCell down to the end row; these decide
            // where groups break.
            cellVals = (object[,])GetCellsValue(startCell, $"{sCell + eN}");

            List<object[,]> allCellsValues = new List<object[,]>();
            List<string> columns;
            int y, x;

            // One value array per key column, each read over the same rows as cellVals so that
            // index y lines up across all arrays.
            foreach (string cnIndx in baseColumnsIndex)
            {
                allCellsValues.Add((object[,])GetCellsValue(cnIndx + rN, cnIndx + eN));
            }
            columns = new List<string>();
            foreach (object[,] ca in allCellsValues)
            {
                columns.Add(ca[0, 0]?.ToString() ?? "");
            }

            string lastCell = cellVals[0, 0].ToString();
            List<int> sameVals = new List<int>();

            //cur | starting cell | for function
            string curS = startCell;

            //cur | ending cell | for function
            string curE = startCell;

            string groupKey = "";

            // The first row's key: non-empty key-column values, each followed by a comma, then the
            // start column's value. Empty key values are dropped, so "x" in either of two key
            // columns with the other blank gives the same key.
            for (int z = 0; z < allCellsValues.Count; z++)
            {
                if (allCellsValues[z][0, 0] != null && allCellsValues[z][0, 0].ToString() != "")
                    groupKey = groupKey + allCellsValues[z][0, 0].ToString() + ",";
            }
            // The start cell must hold a value; a null first value throws here.
            groupKey = groupKey + cellVals[0, 0].ToString();

            // Row 0 rebuilds the same key as groupKey, so it never closes a group; the first break
            // can only come at y = 1 or later.
            for (y = 0; y < cellVals.GetLength(0); y++)
            {
                x = 0;
                string rowKey = "";
                for (int z = 0; z < allCellsValues.Count; z++)
                {
                    if (allCellsValues[z][y, x] != null && allCellsValues[z][y, x].ToString() != "")
                        rowKey = rowKey + allCellsValues[z][y, x].ToString() + ",";
                }

                // Rows with an empty start-column value never compare keys, so they are absorbed
                // into the running group whatever their key columns hold.
                if (cellVals[y, x] != null && cellVals[y, x].ToString() != "")
                {
                    rowKey = rowKey + cellVals[y, x].ToString();
                    if (rowKey != groupKey)
                    {
                        groupKey = rowKey;
                        // The finished group ends on the row just above the current one. Example:
                        // start A2, end D6, column A holding x,x,y,y,y. At y = 2 the key changes,
                        // so curE = D3, and A2:D3 is merged and bordered; curS moves to A4.
                        curE = string.Format("{0}{1}", eCell, rowA + y - 1);
                        // curS's row is never greater than curE's row here. A one-row group has
                        // equal rows: it is not merged or bordered, and curS simply moves to the
                        // new row.
                        if (int.Parse(curS.Substring(1, curS.Length - 1)) < int.Parse(curE.Substring(1, curE.Length - 1)))
                        {
                            Merge(curS, curE);
                            DrawBorderLine(curS, curE, BorderWeight);
                            curS = string.Format("{0}{1}", sCell, rowA + y);
                        }
                        else if (int.Parse(curS.Substring(1, curS.Length - 1)) == int.Parse(curE.Substring(1, curE.Length - 1)))
                            curS = string.Format("{0}{1}", sCell, rowA + y);
                    }
                }

            }


            // The last group still open after the loop runs from curS to endCell. In the example
            // above, A4:D6 is merged; a final group of a single row is left unmerged.
            cellVals = (object[,])GetCellsValue(curS, endCell);
            if (int.Parse(curS.Substring(1, curS.Length - 1)) < int.Parse(endCell.Substring(1, endCell.Length - 1)))
            {
                Merge(curS, endCell);
                DrawBorderLine(curS, endCell, BorderWeight);
            }
        }

        /// <summary>
        /// Same grouping as the overload above, with identical steps and the same one-letter-column
        /// rule for addresses.
        /// </summary>
        public override void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn)
        {
            startCell = startCell.ToUpper();
            endCell = endCell.ToUpper();

            string eCell = endCell.Substring(0, 1);
            string sCell = startCell.Substring(0, 1);
            int rowA = int.Parse(startCell.Substring(1, startCell.Length - 1));
            string rN = rowA.ToString();

            string eN = endCell.Substring(1, endCell.Length - 1);


            object[,] cellVals = null;
            cellVals = (object[,])GetCellsValue(startCell, $"{sCell + eN}");

            List<object[,]> allCellsValues = new List<object[,]>();
            List<string> columns;
            int y, x;

            foreach (string cnIndx in baseColumnsIndex)
            {
                allCellsValues.Add((object[,])GetCellsValue(cnIndx + rN, cnIndx + eN));
            }
            columns = new List<string>();
            foreach (object[,] ca in allCellsValues)
            {
                columns.Add(ca[0, 0]?.ToString() ?? "");
            }


            string lastCell = cellVals[0, 0].ToString();
            List<int> sameVals = new List<int>();

            //cur | starting cell | for function
            string curS = startCell;

            //cur | ending cell | for function
            string curE = startCell;

            string groupKey = "";

            for (int z = 0; z < allCellsValues.Count; z++)
            {
                if (allCellsValues[z][0, 0] != null && allCellsValues[z][0, 0].ToString() != "")
                    groupKey = groupKey + allCellsValues[z][0, 0].ToString() + ",";
            }
            // As above, the start cell must hold a value, or this throws.
            groupKey = groupKey + cellVals[0, 0].ToString();

            // Row 0 always matches groupKey, so breaks start from y = 1. Rows with an empty start
            // value stay in the running group.
            for (y = 0; y < cellVals.GetLength(0); y++)
            {
                x = 0;
                string rowKey = "";
                for (int z = 0; z < allCellsValues.Count; z++)
                {
                    if (allCellsValues[z][y, x] != null && allCellsValues[z][y, x].ToString() != "")
                        rowKey = rowKey + allCellsValues[z][y, x].ToString() + ",";
                }

                if (cellVals[y, x] != null && cellVals[y, x].ToString() != "")
                {
                    rowKey = rowKey + cellVals[y, x].ToString();
                    if (rowKey != groupKey)
                    {
                        groupKey = rowKey;
                        // Closes the group on the row above the change and merges it across to
                        // endCell's column if it spans more than one row.
                        curE = string.Format("{0}{1}", eCell, rowA + y - 1);
                        if (int.Parse(curS.Substring(1, curS.Length - 1)) < int.Parse(curE.Substring(1, curE.Length - 1)))
                        {
                            Merge(curS, curE);
                            DrawBorderLine(curS, curE, BorderWeight);
                            curS = string.Format("{0}{1}", sCell, rowA + y);
                        }
                        else if (int.Parse(curS.Substring(1, curS.Length - 1)) == int.Parse(curE.Substring(1, curE.Length - 1)))
                            curS = string.Format("{0}{1}", sCell, rowA + y);
                    }
                }

            }


            // Merges and borders the trailing group, only if it covers more than one row.
            cellVals = (object[,])GetCellsValue(curS, endCell);
            if (int.Parse(curS.Substring(1, curS.Length - 1)) < int.Parse(endCell.Substring(1, endCell.Length - 1)))
            {
                Merge(curS, endCell);
                DrawBorderLine(curS, endCell, BorderWeight);
            }

        }

        /// <summary>
        /// Merges runs of equal values in the first column of the range, one run at a time,
        /// touching only that column. mrgCounts counts how many rows after a run's first row repeat
        /// its value. No borders are drawn.
        /// </summary>
        public override void MergeAndGroupCells(string startCell, string endCell, string lastColumn)
        {
            startCell = startCell.ToUpper();
            endCell = endCell.ToUpper();

            int startRowIndx = ReportHelper.GetRowIndex(startCell);
            int endRowIndx = ReportHelper.GetRowIndex(endCell);
            string startColName = ReportHelper.GetColumnName(startCell);
            // Only column 0 of this array is read, even if endCell lies in a later column.
            object[,] cellVals = (object[,])GetCellsValue(startCell, endCell);

            // The first cell must hold a value, or this throws.
            string lastCell = cellVals[0, 0].ToString();

            string currentCell = "";

            int mrgCounts = 0;


            for (int i = 1; i < cellVals.GetLength(0); i++)
            {
                // A null cell is compared as this fixed text, so consecutive null cells count as
                // equal to each other.
                currentCell = "MONKEY";
                if (cellVals[i, 0] != null)
                    currentCell = cellVals[i, 0].ToString();

                // Example: rows 5 to 9 holding a,a,a,b,c. At i = 3, mrgCounts is 2, so A5:A7 is
                // merged and the next run starts at row 8. At i = 4 the run of b has mrgCounts 0,
                // so nothing is merged and the start moves to 9.
                if (currentCell != lastCell)
                {
                    endRowIndx = mrgCounts > 0 ? startRowIndx + mrgCounts : startRowIndx;
                    if (mrgCounts > 0)
                    {
                        endRowIndx = startRowIndx + mrgCounts;
                        Merge(startColName + startRowIndx.ToString(), startColName + endRowIndx.ToString());
                    }

                    // The next run begins on the row after the one just closed, whether or not it
                    // was merged.
                    startRowIndx = endRowIndx + 1;

                    lastCell = currentCell;
                    mrgCounts = 0;
                }
                else
                    mrgCounts++;
            }

            // The last run has no following change to close it, so it is merged here when it spans
            // more than one row.
            if (mrgCounts > 0)
            {
                Merge(startColName + startRowIndx.ToString(), startColName + (startRowIndx + mrgCounts).ToString());
            }
        }

        /// <summary>
        /// Gives each cell on the edge of the rectangle sCell:eCell a border matched to its
        /// position: corners, edges, a single row, a single column or a single cell. Inner cells
        /// are not touched. Each affected cell gets a copy of its current format with only BorderId
        /// changed, stored as a new style index.
        /// </summary>
        public override void DrawBorderLine(string sCell, string eCell, BorderStyles borderWeight, string borderColor = "FF000000")
        {
            // AddBorderStyles runs first with the color and the stored weight, and all the border
            // index fields are read only after it.
            BorderWeight = borderWeight;
            AddBorderStyles(borderColor);

            // Addresses are uppercased so the exact text comparisons with CellReference below
            // match.
            sCell = sCell.ToUpper();
            eCell = eCell.ToUpper();

            int startRow = ReportHelper.GetRowIndex(sCell), endRow = ReportHelper.GetRowIndex(eCell);
            string startCol = ReportHelper.GetColumnName(sCell), endCol = ReportHelper.GetColumnName(eCell);

            // Columns become numbers so a range can be walked column by column through
            // GetLetterFor.
            int start = ReportHelper.GetIndexFor(startCol);
            int end = ReportHelper.GetIndexFor(endCol);
            string address = "";

            Cell spreadCell = null;
            CellFormat cellFormat = null;

            // A one-cell range gets the border that closes on all four sides.
            if (startRow == endRow && start == end)
            {
                // Searches every cell in the sheet for an exact reference match; SingleOrDefault
                // throws if two cells share that reference. A missing cell is created so it can
                // carry a style.
                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals(c.CellReference));

                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(startRow, startCol);

                // The format is cloned because a style index can be shared by many cells, and
                // editing it in place would restyle all of them. A cell without a style starts
                // from an empty format.
                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = fullBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);
            }
            else if (endRow == startRow)
            {
                // A range within one row: the start cell gets the left-end border and the end cell
                // the right-end border. The cells between get top and bottom only.
                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals(c.CellReference));

                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(startRow, startCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = leftMostBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals(c.CellReference));
                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(endRow, endCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = rightMostBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                // With start and end columns adjacent, there are no middle cells. Example: B3:E3
                // gives C3 and D3 the top-and-bottom border.
                if (end - start > 1)
                {
                    for (int i = start + 1; i < end; i++)
                    {
                        address = $"{ReportHelper.GetLetterFor(i)}{startRow}";
                        spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                        if (spreadCell == null)
                            spreadCell = InsertCellInWorksheet(startRow, ReportHelper.GetLetterFor(i));

                        cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                        cellFormat.BorderId = topBottomBrdrIndx;
                        spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                    }
                }
            }
            else if (end == start)
            {
                // A range within one column: the start cell gets the top-end border and the end
                // cell the bottom-end border. The cells between get left and right only.
                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals(c.CellReference));

                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(startRow, startCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = topMostBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals(c.CellReference));
                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(endRow, endCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = bottomMostBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                // Example: C2:C5 gives C3 and C4 the left-and-right border.
                if (endRow - startRow > 1)
                {
                    for (int i = startRow + 1; i < endRow; i++)
                    {
                        address = $"{startCol}{i}";
                        spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                        if (spreadCell == null)
                            spreadCell = InsertCellInWorksheet(i, startCol);

                        cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                        cellFormat.BorderId = leftRightBrdrIndx;
                        spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                    }
                }
            }
            else if (endRow - startRow > 0 && end - start > 0)
            {
                //Set the border for the 4 corner
                address = $"{startCol}{endRow}";
                // Reached when both rows and columns differ. If either is given in reverse order,
                // this branch is skipped and nothing is drawn. Example: B2:D4 sets corners B4, B2,
                // D2 and D4, then C2 top, C4 bottom, B3 left and D3 right, leaving C3 unchanged.
                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));
                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(endRow, startCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = bottomLeftBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals(c.CellReference));

                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(startRow, startCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = topLeftBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                address = $"{endCol}{startRow}";
                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));
                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(startRow, endCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = topRightBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals(c.CellReference));
                if (spreadCell == null)
                    spreadCell = InsertCellInWorksheet(endRow, endCol);

                cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                cellFormat.BorderId = bottomRightBrdrIndx;
                spreadCell.StyleIndex = InsertCellFormat(cellFormat);

                //Add the edge borders
                for (int i = start + 1; i < end; i++)
                {
                    // Top edge, excluding the two corner columns already set above.
                    address = $"{ReportHelper.GetLetterFor(i)}{startRow}";
                    spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                    if (spreadCell == null)
                        spreadCell = InsertCellInWorksheet(startRow, ReportHelper.GetLetterFor(i));

                    cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    cellFormat.BorderId = topBrdrIndx;
                    spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                }

                for (int i = start + 1; i < end; i++)
                {
                    // Bottom edge, excluding the two corner columns.
                    address = $"{ReportHelper.GetLetterFor(i)}{endRow}";
                    spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                    if (spreadCell == null)
                        spreadCell = InsertCellInWorksheet(endRow, ReportHelper.GetLetterFor(i));

                    cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    cellFormat.BorderId = bottomBrdrIndx;
                    spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                }

                for (int i = startRow + 1; i < endRow; i++)
                {
                    // Left edge, excluding the top and bottom corner rows.
                    address = $"{startCol}{i}";
                    spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                    if (spreadCell == null)
                        spreadCell = InsertCellInWorksheet(i, startCol);

                    cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    cellFormat.BorderId = leftBrdrIndx;
                    spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                }

                for (int i = startRow + 1; i < endRow; i++)
                {
                    // Right edge, excluding the top and bottom corner rows.
                    address = $"{endCol}{i}";
                    spreadCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals(c.CellReference));

                    if (spreadCell == null)
                        spreadCell = InsertCellInWorksheet(i, endCol);

                    cellFormat = spreadCell.StyleIndex != null ? GetCellFormat((uint)spreadCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    cellFormat.BorderId = rightBrdrIndx;
                    spreadCell.StyleIndex = InsertCellFormat(cellFormat);
                }

            }
        }
    }
}
