/*
 * Draws box and line borders over cell ranges, reads a rectangle of cell values, writes formulas
 * and restyles header fonts and fills on the worksheet held in currentWkSheet. Every style change
 * follows the same path: find the cell by its reference or create it with InsertCellInWorksheet,
 * clone its current CellFormat (or start from an empty one), change one id, then store the result
 * through InsertCellFormat and put the returned index in StyleIndex. Because the format is cloned,
 * the shared format node is not edited in place, and the cell keeps its other style parts.
 * DrawBorderLine calls AddBorderStyles before it reads any of the border id fields it assigns.
 */
using System;
using System.Linq;

using BridaNex;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SelteVel.ReportGenerator 
{
    internal partial class OpenXmlGenerator: ExcelGenerator {
        /// <summary>
        /// Picks one of four layouts from the two corner cells: a single cell, a horizontal run, a
        /// vertical run, or a box whose start is above and left of its end. Each cell in the layout
        /// gets its own border id. If the end lies above or to the left of the start in both
        /// directions, no branch matches and only the style setup runs.
        /// </summary>
        public override void DrawBorderLine(
            string sCell, 
            string eCell, 
            BorderStyles borderWeight, 
            bool left, 
            bool bottom,
            bool right, 
            bool top) 
        {
            // Equals below is an ordinal, case-sensitive match, so upper-casing lets input such as
            // "b3" match a reference stored as "B3".
            sCell = sCell.ToUpper(); eCell = eCell.ToUpper();
            // Splits each reference into its row number and column letters, e.g. "C5" gives row 5
            // and column "C"; GetLetterFor is used later to turn a column index back into letters.
            var sCellLine = ReportHelper.GetRowIndex(sCell); var eCellLine = ReportHelper.GetRowIndex(eCell);
            string sCellCol = ReportHelper.GetColumnName(sCell); string eCellCol = ReportHelper.GetColumnName(eCell);
            int sCellColIndx = ReportHelper.GetIndexFor(sCellCol); int eCellColIndx = ReportHelper.GetIndexFor(eCellCol);
            string address = ""; 
            Cell currentCell = null; CellFormat curCellFormat = null; 

            // The weight is stored before AddBorderStyles runs, and the border ids used in every
            // branch are read only after that call.
            BorderWeight = borderWeight;
            this.AddBorderStyles("FF000000");

            // A one-cell range gets the full border id on that cell alone.
            if (sCellLine == eCellLine && sCellColIndx == eCellColIndx) {
                // SingleOrDefault returns null when no cell has this reference, and the cell is
                // then created; it throws if two cells share the reference.
                currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals((string)c.CellReference));
                if (currentCell == null) {
                    currentCell = InsertCellInWorksheet(sCellLine, sCellCol);
                }
                // Cloning keeps the cell's existing font, fill and number format, so only BorderId
                // differs in the format stored back.
                curCellFormat = currentCell.StyleIndex != null 
                    ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                    : new CellFormat();
                curCellFormat.BorderId = fullBrdrIndx;
                currentCell.StyleIndex = InsertCellFormat(curCellFormat);
            } else {
                // Horizontal run on one row: the start cell gets the left-end id, the end cell the
                // right-end id, and each cell between them the top-and-bottom id. For B2:E2, B2 is
                // the left end, E2 the right end, and C2 and D2 are the middle cells.
                if (eCellLine == sCellLine) {
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(sCellLine, sCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                        : new CellFormat();
                    curCellFormat.BorderId = leftMostBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(eCellLine, eCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                        : new CellFormat();
                    curCellFormat.BorderId = rightMostBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    // Adjacent columns, such as B2:C2, have no middle cells; if the end column
                    // lies left of the start column, the difference is negative and the loop is
                    // skipped too.
                    if (eCellColIndx - sCellColIndx > 1) {
                        for(var i = sCellColIndx + 1; i < eCellColIndx; ++i) {
                            // Rebuilds the address from the column index and the shared row, e.g.
                            // the index of "D" with row 2 gives "D2".
                            address = ReportHelper.GetLetterFor(i) + sCellLine;
                            currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                            if (currentCell == null) {
                                currentCell = InsertCellInWorksheet(sCellLine, ReportHelper.GetLetterFor(i));
                            }
                            curCellFormat = currentCell.StyleIndex != null 
                                ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                                : new CellFormat();
                            curCellFormat.BorderId = topBottomBrdrIndx;
                            currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                        }
                    }
                } else if (eCellColIndx == sCellColIndx) {
                    // Vertical run in one column: the start cell gets the top-end id, the end cell
                    // the bottom-end id, and each row between them the left-and-right id. For
                    // C3:C6, C3 is the top end, C6 the bottom end, and C4 and C5 are the middle
                    // cells.
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(sCellLine, sCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                        : new CellFormat();
                    curCellFormat.BorderId = topMostBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(eCellLine, eCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat 
                        : new CellFormat();
                    curCellFormat.BorderId = bottomMostBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    
                    if (eCellLine - sCellLine > 1) {
                        for(var i = sCellLine + 1; i < eCellLine; ++i) {
                            // The column letters stay fixed and only the row number changes, e.g.
                            // "C" + 4 gives "C4".
                            address = sCellCol + i.ToString();
                            currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                            if (currentCell == null) {
                                currentCell = InsertCellInWorksheet(i, sCellCol);
                            }
                            curCellFormat = currentCell.StyleIndex != null 
                                ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                                : new CellFormat();
                            curCellFormat.BorderId = leftRightBrdrIndx;
                            currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                        }
                    }
                } else if (eCellLine-sCellLine > 0 && eCellColIndx-sCellColIndx > 0) {
                    // Bottom left corner
                    address = sCellCol + eCellLine;
                    // Box case: the four corners are styled first, then the four edges, with each
                    // edge loop leaving out the corner cells. For B2:D4 the corners are B4, B2, D2
                    // and D4; C2 gets the top id, C4 the bottom id, B3 the left id and D3 the
                    // right id.
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(eCellLine, sCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? (GetCellFormat(currentCell.StyleIndex).CloneNode(true)) as CellFormat
                        : new CellFormat();
                    curCellFormat.BorderId = bottomLeftBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    // Starting point
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => sCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(sCellLine, sCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                        : new CellFormat();
                    curCellFormat.BorderId = topLeftBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    // Top right corner
                    address = eCellCol + sCellLine;
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(sCellLine, eCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                        : new CellFormat();
                    curCellFormat.BorderId = topRightBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    // Ending point
                    currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => eCell.Equals((string)c.CellReference));
                    if (currentCell == null) {
                        currentCell = InsertCellInWorksheet(eCellLine, eCellCol);
                    }
                    curCellFormat = currentCell.StyleIndex != null 
                        ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                        : new CellFormat();
                    curCellFormat.BorderId = bottomRightBrdrIndx;
                    currentCell.StyleIndex = InsertCellFormat(curCellFormat);

                    // Top edge runs along the start row over the columns strictly between the two
                    // corner columns.
                    for(var i = sCellColIndx + 1; i < eCellColIndx; ++i) {
                        // Top Border
                        address = ReportHelper.GetLetterFor(i) + sCellLine; 
                        currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                        if (currentCell == null) {
                            currentCell = InsertCellInWorksheet(sCellLine, ReportHelper.GetLetterFor(i));
                        }
                        curCellFormat = currentCell.StyleIndex != null 
                            ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                            : new CellFormat();
                        curCellFormat.BorderId = topBrdrIndx;
                        currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    }

                    // For the bottom line starting from sCell.ColumnName
                    for(var i = sCellColIndx + 1; i < eCellColIndx; ++i) {
                        // Bottom edge uses the same columns as the top edge, but on the end row.
                        address = ReportHelper.GetLetterFor(i) + eCellLine; 
                        currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                        if (currentCell == null) {
                            currentCell = InsertCellInWorksheet(eCellLine, ReportHelper.GetLetterFor(i));
                        }
                        curCellFormat = currentCell.StyleIndex != null 
                            ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                            : new CellFormat();
                        curCellFormat.BorderId = bottomBrdrIndx;
                        currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    }

                    // For the left vertical line starting from (sCellLine + 1)
                    for(var i = sCellLine + 1; i < eCellLine; ++i) {
                        address = sCellCol + i.ToString();
                        currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                        if (currentCell == null) {
                            currentCell = InsertCellInWorksheet(i, sCellCol);
                        }
                        curCellFormat = currentCell.StyleIndex != null 
                            ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                            : new CellFormat();
                        curCellFormat.BorderId = leftBrdrIndx;
                        currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    }

                    // For the right vertical line starting from (sCellLine + 1)
                    for(var i = sCellLine + 1; i < eCellLine; ++i) {
                        // Right edge goes down the end column over the same rows as the left edge.
                        address = eCellCol + i.ToString();
                        currentCell = currentWkSheet.Descendants<Cell>().SingleOrDefault(c => address.Equals((string)c.CellReference));
                        if (currentCell == null) {
                            currentCell = InsertCellInWorksheet(i, eCellCol);
                        }
                        curCellFormat = currentCell.StyleIndex != null
                            ? GetCellFormat(currentCell.StyleIndex).CloneNode(true) as CellFormat
                            : new CellFormat();
                        curCellFormat.BorderId = rightBrdrIndx;
                        currentCell.StyleIndex = InsertCellFormat(curCellFormat);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Returns an object[rows, columns] array covering the range, e.g. A1:C2 gives a 2 by 3
        /// array. Slots for cells that are absent stay null.
        /// </summary>
        public override object GetCellsValue(string stCell, string endCell) {
            SheetData sheetData = this.currentWkSheet.GetFirstChild<SheetData>();
            int stIndex = ReportHelper.GetRowIndex(stCell);
            int endIndex = ReportHelper.GetRowIndex(endCell);
            string stCellCol = ReportHelper.GetColumnName(stCell);
            string endCellCol = ReportHelper.GetColumnName(endCell);
            int stCellColIndx = ReportHelper.GetIndexFor(stCellCol);
            int endCellColIndx = ReportHelper.GetIndexFor(endCellCol);
            // Both dimensions come from the inclusive spans, so a single-cell range gives a 1 by 1
            // array.
            var table = new object[endIndex-stIndex+1, endCellColIndx-stCellColIndx+1];
            var rows = GetRows(sheetData, stIndex, endIndex);
            var i = 0; var j = 0;
            // i counts the rows GetRows yields, not their RowIndex, so table row i holds the i-th
            // row returned.
            foreach(var row in rows) {
                j = 0;
                for(int col = stCellColIndx; col <= endCellColIndx; ++col) {
                    // The reference is rebuilt from the column index and the row's own RowIndex,
                    // e.g. the index of "B" with row 7 gives "B7".
                    string cellRef = ReportHelper.GetLetterFor(col) + row.RowIndex;
                    // The StringValue CellReference is converted to a string for the == match, so
                    // the match is exact and case-sensitive.
                    Cell cell = row.Elements<Cell>().Where(cl => cl.CellReference == cellRef).FirstOrDefault();
                    if (null != cell) {
                        string val = cell.InnerText;
                        // Cells with no DataType, and cell types not listed below, keep their raw
                        // text unchanged.
                        if (cell.DataType != null) {
                            switch (cell.DataType.Value) {
                                case CellValues.SharedString:
                                    // For shared strings, look up the value in the shared strings table.
                                    var stringTable = this.wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                                    // If the shared string table is missing, something's wrong.
                                    // Just return the index that is in the cell.
                                    // Otherwise, look up the correct text in the table.
                                    if (stringTable != null) {
                                        // A shared-string cell stores a position in the table;
                                        // ElementAt picks that child, so the text "3" reads the
                                        // fourth entry. int.Parse throws if the stored text is not
                                        // a number.
                                        val = stringTable.SharedStringTable.ElementAt(int.Parse(val)).InnerText;
                                    }
                                    break;
                                case CellValues.Boolean:
                                    // Only "0" maps to FALSE; "1", or any other text, becomes
                                    // TRUE.
                                    val = (val == "0") ? "FALSE" : "TRUE";
                                    break;
                            }
                        }
                        table[i,j] = val;
                    }
                    ++j;
                }
                ++i;
            }
            return table;
        }

        /// <summary>
        /// Text that does not start with "=" is ignored with no change. Otherwise the cell is
        /// looked up by an exact, case-sensitive match against its stored reference, and the
        /// formula is handed to InsertCellValue.
        /// </summary>
        public override void SetCellFormula(string formula, string cell)
        {
            if (!formula.ToString().StartsWith("=")) return;
            Cell newCell = (Cell) this.currentWkSheet.Descendants<Cell>().Where(c => c.CellReference==cell).FirstOrDefault();
            InsertCellValue(newCell, formula);
        }

        /// <summary>
        /// Replaces the font name and colour of each styled cell in the range, keeps its size, bold
        /// and italic, and gives every changed cell the same fill.
        /// </summary>
        public override void ChangeHeaderFontStyles(string startCell, string endCell, string fontName, string fontColour, string foreColour)
        {
            SheetData sheetData = this.currentWkSheet.GetFirstChild<SheetData>();
            // startColIndex and endColIndex hold row numbers parsed from the references; they
            // bound the rows GetRows returns.
            int startColIndex = ReportHelper.GetRowIndex(startCell);
            int endColIndex = ReportHelper.GetRowIndex(endCell);
            string startCellCol = ReportHelper.GetColumnName(startCell);
            string endCellCol = ReportHelper.GetColumnName(endCell);
            int startCellColIndx = ReportHelper.GetIndexFor(startCellCol);
            int endCellColIndx = ReportHelper.GetIndexFor(endCellCol);
            var rows = GetRows(sheetData, startColIndex, endColIndex);

            // The fill is added once, before the loop, and its id is reused for every cell changed
            // below.
            var fillId = this.AddFill(foreColour);
            foreach(var row in rows) {
                for(int i = startCellColIndx; i <= endCellColIndx; ++i) {
                    try {
                        string cellRef = ReportHelper.GetLetterFor(i) + row.RowIndex;
                        Cell cell = row.Elements<Cell>().Where(cl => cl.CellReference == cellRef).FirstOrDefault();
                        // Cells that are missing or have no StyleIndex are skipped, so they get
                        // neither the new font nor the fill.
                        if(cell != null && cell.StyleIndex != null)
                        {
                            CellFormat cellFormatClone = GetCellFormat(cell.StyleIndex).CloneNode(true) as CellFormat;
                            // A null font also skips the cell, leaving both its font and its fill
                            // unchanged.
                            Font font = GetFont((int)cellFormatClone.FontId.Value);
                            if (font == null) continue;
                            
                            // These defaults apply when the font has no size, bold or italic
                            // element.
                            int fontSize = 11; bool bold = false, italic = false;
                            // The cast truncates the size, so a 10.5 point font becomes 10.
                            if (font.FontSize != null && font.FontSize.Val != null) {
                                fontSize = (int) font.FontSize.Val.Value;
                            }
                            // A Bold or Italic element with no Val counts as on; one with Val
                            // false counts as off.
                            if(font.Bold != null) {
                                if(font.Bold.Val != null) {
                                    bold = font.Bold.Val.Value;
                                } else {
                                    bold = true;
                                }
                            }
                            if(font.Italic != null) {
                                if(font.Italic.Val != null) {
                                    italic = font.Italic.Val.Value;
                                } else {
                                    italic = true;
                                }
                            }

                            // A negative id means no font matches all five values, so the font is
                            // inserted and the lookup is run again to get its id.
                            int changedFontId = this.GetFontId(fontName, fontSize, bold, italic, fontColour);
                            if(changedFontId < 0) {
                                // Insert new font
                                this.InsertFont(fontName, fontSize, bold, italic, fontColour);
                                changedFontId = this.GetFontId(fontName, fontSize, bold, italic, fontColour);
                            }

                            // Both the font and the fill change on the clone, and the stored
                            // result replaces this cell's style index only.
                            cellFormatClone.FontId = new UInt32Value((uint)changedFontId);
                            cellFormatClone.FillId = fillId;
                            cell.StyleIndex = InsertCellFormat(cellFormatClone);
                        }
                    } catch (Exception ex)
                    {
                        // Any exception while restyling a cell skips just that cell, and the loop
                        // goes on with the next column.
                        continue;
                    }
                }
            }
        }
    }
}
