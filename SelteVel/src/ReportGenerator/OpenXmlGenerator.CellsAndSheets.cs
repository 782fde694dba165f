/*
 * Writes values, styles, sizes and layout into an open spreadsheet package through state the
 * generator shares across its parts: the current worksheet and sheet entry, the workbook part, the
 * document, a text-to-index shared string cache, and the in-memory data rows. Cell writers look a
 * cell up by reference, create it with InsertCellInWorksheet when absent, and hand the value to
 * InsertCellValue. Workbook-level methods edit the sheet list, defined names and shared string
 * table directly. Sheet-level methods act on whichever sheet is current, so it must be selected
 * first, and SetEndColumnInfo must run before the end-column properties are read.
 */
using BridaNex;
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;

namespace SelteVel.ReportGenerator
{
    internal partial class OpenXmlGenerator : ExcelGenerator
    {
        // ==================== ==================== ==================== ==================== ==================== 
        public override void SetCellValue(object value, string cell)
        {
            // Scans every cell of the current sheet for an exact reference string such as "B5";
            // the first match wins.
            var ccelement = currentWkSheet.Descendants<Cell>().Where(c => c.CellReference == cell).FirstOrDefault();
            if (ccelement == null)
            {
                // When no cell element exists yet for the reference, one is created so the value
                // always has a target.
                ccelement = InsertCellInWorksheet(ReportHelper.GetRowIndex(cell), ReportHelper.GetColumnName(cell));
            }

            // InsertCellValue decides how the value is stored, based on its runtime type.
            InsertCellValue(ccelement, value);
        }

        public override void SetCellDropdownValue(string cellRef, string cellValue)
        {
            // Try to find cell
            var ccelement = currentWkSheet.Descendants<Cell>().Where(c => c.CellReference == cellRef).FirstOrDefault();

            // If not found try to create it
            if (ccelement == null)
            {
                ccelement = InsertCellInWorksheet(ReportHelper.GetRowIndex(cellRef), ReportHelper.GetColumnName(cellRef));
            }

            // Try to use the shared string to do the dropdown drop
            if (this.sharedStringcodes.ContainsKey(cellValue))
            {
                // The cache maps text to its position in the shared string table, so the cell
                // stores that position as text and the SharedString type tells readers to look it
                // up; for example, if "Yes" is cached as 3, the cell value becomes "3".
                ccelement.CellValue = new CellValue(this.sharedStringcodes[cellValue].ToString());
                ccelement.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                return;
            }

            // If not found write the string in the cell itself
            int position = 0;
            bool valueSet = false;

            // Only the first shared string table part of the workbook is consulted.
            var shareStringPart = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

            if (shareStringPart != null)
            {
                // Find all shared strings
                foreach (var shareStringItem in shareStringPart.SharedStringTable.Elements<SharedStringItem>())
                {
                    // Fills the cache while scanning: position counts items in table order, so
                    // each entry is the item's zero-based index, and for duplicate texts only the
                    // first index is kept. Items after a match are not cached on this call because
                    // of the break below.
                    if (!sharedStringcodes.ContainsKey(shareStringItem.InnerText))
                    {
                        sharedStringcodes[shareStringItem.InnerText] = position;
                    }

                    // The match ignores case, and the cell receives the caller's spelling as an
                    // inline string rather than a reference to the table entry.
                    if (cellValue.Equals(shareStringItem.InnerText, StringComparison.OrdinalIgnoreCase))
                    {
                        ccelement.InlineString = new InlineString(new Text(cellValue));
                        ccelement.DataType = new EnumValue<CellValues>(CellValues.InlineString);
                        valueSet = true;
                        break;
                    }

                    position++;
                }
            }

            // Save value as is
            if (!valueSet)
            {
                // Reached when neither the cache nor the table holds the text, including when the
                // workbook has no shared string part.
                InsertCellValue(ccelement, cellValue);
            }
        }

        // ==================== ==================== ==================== ==================== ==================== 
        public override void SetTableRange(string tableName, string tableRange)
        {
            // Resolves the current sheet's part by relationship id; anything that is not a
            // worksheet part ends the call without change.
            WorksheetPart targetWorksheetPart = (wbPart.GetPartById(currentSheet.Id) as WorksheetPart);

            if (targetWorksheetPart == null)
            {
                return;
            }

            // The table is found by exact name, and the first match is used.
            var targetTable = targetWorksheetPart.TableDefinitionParts.FirstOrDefault(t => t.Table.Name == tableName)?.Table;
            if (targetTable == null)
            {
                return;
            }

            // Only the table's reference range is replaced; no other table element is touched
            // here.
            targetTable.Reference = tableRange;
        }

        public override void SetCellsFont(string startCell, string endCell, string font, int size, bool bold, bool italic, string hexFontColor, string hexForeColor)
        {
            // Works on the in-memory row models, not the XML. The row number is taken from each
            // reference and removed from it to leave the column letters; for example, "C12" gives
            // row 12 and "C".
            var startRow = startCell.ExtractNumber();
            var endRow = endCell.ExtractNumber();
            int firstColToSetFont = ReportHelper.GetIndexFor(startCell.Replace(startRow.ToString(), ""));
            int lastColToSetFont = ReportHelper.GetIndexFor(endCell.Replace(endRow.ToString(), ""));
            for (int rowIndex = startRow; rowIndex <= endRow; rowIndex++)
            {
                // Converts a sheet row number into an offset within allDataRows; with
                // startRowIndex 10, row 12 reads element 2. Rows past the end of the list are
                // skipped.
                if ((rowIndex - this.startRowIndex) < allDataRows.Count)
                {
                    // Keeps only cells whose Index lies in the inclusive column range.
                    var fontRows = allDataRows[(rowIndex - this.startRowIndex)].Cells.Where(c => c.Index >= firstColToSetFont && c.Index <= lastColToSetFont).ToList();
                    if (fontRows.HasNoElement())
                    {

                        continue;
                    }

                    foreach (var rowToSetFont in fontRows)
                    {
                        rowToSetFont.Format.Font = font;
                        rowToSetFont.Format.FontSize = size;
                        rowToSetFont.Format.Italic = italic;
                        rowToSetFont.Format.Bold = bold;
                        rowToSetFont.Format.TextColor = hexFontColor;
                        rowToSetFont.Format.ForeColor = hexForeColor;
                    }
                }
            }
        }

        public override void CopyRangeFromTo(string fromStartCell, string fromEndCell, string toStartCell) //toEndCell no need to pass
        {
            // This is a lazy query, so each later Where re-reads the sheet and sees rows that
            // InsertCellInWorksheet added in earlier iterations.
            var sheetData = currentWkSheet.Descendants<Row>();

            var fromStartRow = ReportHelper.GetRowIndex(fromStartCell);
            var fromEndRow = ReportHelper.GetRowIndex(fromEndCell);
            int fromstartColIndex = ReportHelper.GetIndexFor(fromStartCell.Replace(fromStartRow.ToString(), ""));
            int fromEndColIndex = ReportHelper.GetIndexFor(fromEndCell.Replace(fromEndRow.ToString(), ""));

            // Only the row of the target reference is used; copied cells keep their source column
            // letters. Copying A3:C4 to A10 writes rows 3 and 4 into rows 10 and 11, columns A to
            // C.
            int copiedCellRow = ReportHelper.GetRowIndex(toStartCell);

            for (var rowIndex = fromStartRow; rowIndex <= fromEndRow; rowIndex++)
            {
                var rowToCopy = sheetData.Where(r => r.RowIndex.Value == rowIndex).FirstOrDefault();

                if (rowToCopy == null)
                {
                    // A missing source row still advances the target row, so vertical spacing is
                    // kept.
                    copiedCellRow++;
                    continue;
                }


                for (var colIndex = fromstartColIndex; colIndex <= fromEndColIndex; colIndex++)
                {
                    var colLetter = ReportHelper.GetLetterFor(colIndex);

                    var currentCellRef = string.Format("{0}{1}", colLetter, rowIndex);

                    // The reference comparison ignores case.
                    var cellToCopy = rowToCopy.Elements<Cell>().Where(c => currentCellRef.Equals(c.CellReference, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    //copy only if the cell is present; otherwise its a blank.
                    if (cellToCopy != null)
                    {
                        var cell = InsertCellInWorksheet(copiedCellRow, colLetter);
                        // Formula text and style index come from the source unchanged; formula
                        // references are not shifted to the new row.
                        cell.CellFormula = cellToCopy.CellFormula;
                        cell.StyleIndex = cellToCopy.StyleIndex;
                        InsertCellValue(cell, GetCellValue(cellToCopy));
                    }
                }

                // The target row exists here when a cell was inserted into it or it was already
                // present; otherwise its row properties are not copied.
                var targetRow = sheetData.Where(r => r.RowIndex.Value == copiedCellRow).FirstOrDefault();

                if (targetRow != null)
                {
                    targetRow.StyleIndex = rowToCopy.StyleIndex;
                    targetRow.Height = rowToCopy.Height;
                    // CustomHeight is set so the copied height is kept instead of being
                    // recalculated from content.
                    targetRow.CustomHeight = true;
                }
                copiedCellRow++;
            }
        }

        public override void SetRowHeight(string cell, int height)
        {
            var sheetData = currentWkSheet.Descendants<Row>();

            // Only the row part of the reference matters; the column is ignored.
            var cellRowNo = ReportHelper.GetRowIndex(cell);

            var rowFound = sheetData.Where(r => r.RowIndex.Value == cellRowNo).FirstOrDefault();

            if (rowFound == null)
            {
                // Rows with no element in the sheet are left alone, because no row is created
                // here.
                return;
            }

            rowFound.Height = height;
            rowFound.CustomHeight = true;
        }

        public override void SetColumnWidth(string cell, int width)
        {
            bool newColumns = false;

            var columns = currentWkSheet.GetFirstChild<Columns>();
            if (columns == null)
            {
                columns = new Columns();
                newColumns = true;
            }

            // Column Min and Max are 1-based in the spreadsheet schema, so the helper's index is
            // shifted by one.
            var columnIndex = ReportHelper.GetIndexFor(ReportHelper.GetColumnName(cell)) + 1;

            Column column = null;
            if (!newColumns)
            {
                bool foundColumn = false;
                foreach (Column col in columns)
                {
                    uint colInfoColStart = (uint)col.Min;
                    uint colInfoColEnd = (uint)col.Max;

                    // A span that starts at the target column gets the new width as a whole, so
                    // any further columns in that span change too.
                    if (colInfoColStart == columnIndex)
                    {
                        col.Width = width;
                        col.CustomWidth = true;
                        return;
                    }
                    else if (columnIndex > colInfoColStart && columnIndex <= colInfoColEnd)
                    {
                        foundColumn = true;
                        column = col;
                        break;
                    }
                }

                if (foundColumn && column != null)
                {
                    uint colInfoColStart = (uint)column.Min;
                    uint colInfoColEnd = (uint)column.Max;

                    //Change the old span to what it should be before the column I am changing
                    column.Max = colInfoColStart;

                    //Then insert new columns between them for all the columns in the old span            
                    Column previousColumn = column;
                    // Each remaining column of the old span gets its own single-column element in
                    // order, the target with the new width and the others with the old width cast
                    // to int. For example, span 2–5 with target 4 becomes 2–2, 3–3, 4–4 and 5–5,
                    // with only 4 resized.
                    for (var newColumnIndex = colInfoColStart + 1; newColumnIndex <= colInfoColEnd; newColumnIndex++)
                    {
                        int thissWidth = (newColumnIndex == columnIndex) ? width : (int)column.Width;
                        var newColumn = new Column { Min = newColumnIndex, Max = newColumnIndex, Width = thissWidth, CustomWidth = true };
                        columns.InsertAfter(newColumn, previousColumn);
                        previousColumn = newColumn;
                    }

                    return;
                }
            }

            if (column == null)
            {
                // No existing span covers the column, so a single-column element is appended after
                // the existing ones.
                column = new Column { Min = (uint)columnIndex, Max = (uint)columnIndex, Width = width, CustomWidth = true };
                columns.Append(column);

                if (newColumns)
                {
                    // A new cols element is placed right before sheetData because the worksheet
                    // schema fixes the order of child elements.
                    currentWkSheet.InsertBefore(columns, currentWkSheet.GetFirstChild<SheetData>());
                }
            }
        }

        public override void CreateRows(object[,] values, string startCell)
        {
            string startCellValue = startCell;
            int rowStartIndex = ReportHelper.GetRowIndex(startCellValue);

            // The first array dimension is rows and the second is columns; a 2 by 3 array at "B4"
            // fills B4 through D5.
            var lastRowIndex = rowStartIndex + values.GetLength(0) - 1;
            var startColIndex = ReportHelper.GetColumnName(startCellValue);
            var endColIndex = ReportHelper.GetLetterFor(ReportHelper.GetIndexFor(startColIndex) + values.GetLength(1) - 1);
            int scolindex = ReportHelper.GetIndexFor(startColIndex);
            int ecolindex = ReportHelper.GetIndexFor(endColIndex);

            CellFormat centerCellVerticalFormat = new CellFormat();
            centerCellVerticalFormat.Alignment = new Alignment();
            centerCellVerticalFormat.Alignment.Vertical = verticalStyleVal;
            centerCellVerticalFormat.Alignment.Horizontal = horizontalStyleVal;
            // One alignment format is registered once, and its index is applied to every written
            // cell, replacing any style those cells had.
            uint centerCellVerticalFormatNumber = InsertCellFormat(centerCellVerticalFormat);

            int i = 0, j = 0;
            for (var rowIndex = rowStartIndex; rowIndex <= lastRowIndex; rowIndex++)
            {
                j = 0;
                for (var colIndex = scolindex; colIndex <= ecolindex; colIndex++)
                {
                    var colLetter = ReportHelper.GetLetterFor(colIndex);
                    Cell rtFromCell = InsertCellInWorksheet(rowIndex, colLetter);
                    object cellValue = values[i, j];

                    InsertCellValue(rtFromCell, cellValue);
                    rtFromCell.StyleIndex = centerCellVerticalFormatNumber;

                    j++;
                }
                i++;
            }

            // The worksheet is saved after every call, even when the array has no rows and the
            // loops do not run.
            currentWkSheet.Save();
        }

        public override void SetPageBreak(int rowIndex)
        {
            uint rowIndexVal = (uint)rowIndex;
            // The int row is cast to uint and handed to InsertHorizontalPageBreak.
            InsertHorizontalPageBreak(rowIndexVal);
        }

        public override void SetProjectInformationTags(Dictionary<string, string> tagsToReplace)
        {
            // Check
            if (tagsToReplace.HasNoElement())
            {
                // Returns before touching the workbook when HasNoElement reports the dictionary
                // empty.
                return;
            }

            // Set data on shared strings
            var valuesToSet = wbPart.SharedStringTablePart.SharedStringTable.Descendants<Text>();
            // Tags are replaced first in shared strings, which many cells point to, then in text
            // elements inside every worksheet.
            ReplaceTags(valuesToSet, tagsToReplace);

            // Set on every sheets as well
            foreach (WorksheetPart wsPart in document.GetPartsOfType<WorksheetPart>())
            {
                var rowDataToSet = wsPart.Worksheet.Descendants<Text>();
                ReplaceTags(rowDataToSet, tagsToReplace);
            }

            // Refresh Header
            var header = currentWkSheet.Descendants<HeaderFooter>().FirstOrDefault();
            if (header != null)
            {
                // Even Header
                if (header.EvenHeader != null)
                {
                    header.EvenHeader.Text = this.ReplaceTagsinHeader(header.EvenHeader.Text, tagsToReplace);
                }

                // Odd Header
                if (header.OddHeader != null)
                {
                    header.OddHeader.Text = this.ReplaceTagsinHeader(header.OddHeader.Text, tagsToReplace);
                }

                // First Header
                if (header.FirstHeader != null)
                {
                    header.FirstHeader.Text = this.ReplaceTagsinHeader(header.FirstHeader.Text, tagsToReplace);
                }

                // Odd Footer
                if (header.OddFooter != null)
                {
                    header.OddFooter.Text = this.ReplaceTagsinHeader(header.OddFooter.Text, tagsToReplace);
                }

                // Even Footer
                if (header.EvenFooter != null)
                {
                    header.EvenFooter.Text = this.ReplaceTagsinHeader(header.EvenFooter.Text, tagsToReplace);
                }

                // First Footer
                if (header.FirstFooter != null)
                {
                    header.FirstFooter.Text = this.ReplaceTagsinHeader(header.FirstFooter.Text, tagsToReplace);
                }
            }
        }
        public override void SetPagePrintArea(string startCell, string endCell)
        {
            try
            {
                // LocalSheetId is the zero-based position of the sheet in the workbook's sheet
                // list. For example, the third sheet gives 2.
                var sheetIndexVal = (uint)wbPart.Workbook.Sheets.Elements<Sheet>().TakeWhile(s => s.Id.Value != currentSheet.Id.Value).Count();
                // The sheet name is quoted, with inner single quotes doubled, so a sheet named
                // Plan's with A1 to F40 gives 'Plan''s'!A1:F40.
                var definedName = new DefinedName { Name = "_xlnm.Print_Area", LocalSheetId = sheetIndexVal, Text = string.Format("'{0}'!{1}:{2}", currentSheet.Name.Value.Replace("'", "''"), startCell, endCell) };

                var definedNames = wbPart.Workbook.Descendants<DefinedNames>().FirstOrDefault();
                if (definedNames == null)
                {
                    definedNames = new DefinedNames();
                    definedNames.Append(definedName);
                    // A new DefinedNames element is placed right after Sheets.
                    wbPart.Workbook.InsertAfter(definedNames, wbPart.Workbook.Sheets);
                }
                else
                {
                    // An existing print area is matched by its name and by the sheet part of its
                    // text with all quotes removed, compared with the current sheet's name
                    // case-sensitively; for example, 'Summary'!A1:F40 yields Summary. LocalSheetId
                    // is not compared.
                    var areaItem = definedNames.Descendants<DefinedName>().Where(item =>
                    {
                        var itemName = item.Text.Split('!').First();
                        itemName = itemName.Replace("'", "");

                        return item.Name == "_xlnm.Print_Area" && itemName.Equals(string.Format("{0}", currentSheet.Name));

                    }).FirstOrDefault();

                    if (areaItem != null)
                    {
                        // Only the range text of the existing entry is updated.
                        areaItem.Text = definedName.Text;
                    }
                    else
                    {
                        definedNames.Append(definedName);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so callers get no exception.
                Helper.Logger.Log(e, "Error occurred when setting print area");
            }
        }

        /// <summary>
        /// Sets the height of the rows passed in. 
        /// </summary>
        /// <param name="rowIndexes">Index of the rows to change the height of</param>
        /// <param name="rowHeight">Height for the rows</param>
        public override void ChangeRowsHeight(List<int> rowIndexes, int rowHeight)
        {
            foreach (var rowIndex in rowIndexes)
            {
                // StartColumnLetter only makes a valid reference; SetRowHeight reads just the row
                // part.
                SetRowHeight(string.Format("{0}{1}", StartColumnLetter, rowIndex), rowHeight);
            }
        }

        // Properties
        public override Dictionary<int, ColumnInfo> HeaderRow { get { return this.headerRow; } set { this.headerRow = value; } }
        public override int StartRowIndex { get { return this.startRowIndex; } }
        public override int CurrentRowIndex { get { return this.currentRowIndex; } }
        /// <summary>
        /// Derived from the current row, so it is one less than CurrentRowIndex.
        /// </summary>
        public override int PreviousRowIndex { get { return this.currentRowIndex - 1; } }
        public override int StartColumnIndex { get { return this.startColumnIndex; } }
        public override string StartColumnLetter { get { return ReportHelper.GetLetterFor(startColumnIndex); } }
        public override void SetEndColumnInfo(int columnName)
        {
            if (this.headerRow.ContainsKey(columnName))
            {
                // Stores the header column whose key matches; an unknown key throws instead.
                this.endColumnInfo = this.headerRow[columnName];
            }
            else
            {
                throw new Exception(columnName.ToString() + " is not a valid Column Name");
            }
        }
        /// <summary>
        /// The header column's Index is treated as an offset from the start column; start 2 with
        /// Index 3 gives 5.
        /// </summary>
        public override int EndColumnIndex { get { return this.startColumnIndex + endColumnInfo.Index; } }
        public override string EndColumnLetter { get { return this.endColumnInfo.Letter; } }

        /// <summary>
        /// Reads the template version from the name of the version sheet
        /// of the template. If there is no template version, 0 is returned.
        /// </summary>
        /// <param name="templatePath">The FS path to the template</param>
        /// <returns>An integer representing the template version</returns>
        public override int GetTemplateVersion(string templatePath)
        {
            SpreadsheetDocument srcDoc = null;
            int templateVersion = 0;
            try
            {
                // Opens the template read-only; errors from opening propagate to the caller after
                // the finally block runs.
                srcDoc = SpreadsheetDocument.Open(templatePath, false);

                var sheets = srcDoc.WorkbookPart.Workbook.Descendants<Sheet>();

                foreach (var sheet in sheets)
                {
                    var name = sheet.Name.Value;

                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        name = name.ToUpper();
                        // Sheet names are upper-cased first, so the marker prefix matches in any
                        // case; the first such sheet in workbook order decides.
                        if (name.StartsWith("$VERSION$"))
                        {
                            templateVersion = name.ExtractNumber();
                            return templateVersion;
                        }
                    }
                }
            }
            finally
            {
                if (srcDoc != null)
                {
                    try
                    {
                        // Errors while disposing are swallowed so they cannot hide a result or an
                        // earlier exception.
                        srcDoc.Dispose();
                    }
                    catch { }
                }
            }
            return templateVersion;
        }

        public override void DeleteUnusedSheets(int[] indexesOfUsedSheets)
        {
            var sheetCount = wbPart.Workbook.Descendants<Sheet>().Count();

            //preprocess indexes
            var indexesToDelete = new List<int>();
            // Sheet indexes are 1-based; with 4 sheets and used indexes 1 and 3, indexes 2 and 4
            // go to DeleteSheet.
            for (int i = 1; i <= sheetCount; i++)
            {
                if (!indexesOfUsedSheets.Contains(i))
                {
                    indexesToDelete.Add(i);
                }
            }

            //use that list to delete
            DeleteSheet(indexesToDelete.ToArray());
        }

        public override void ReOrderSheets(int[] indexesOfSheets)
        {
            try
            {
                var sheetCount = wbPart.Workbook.Descendants<Sheet>().Count();

                // A single entry, or more entries than sheets, leaves the order unchanged.
                if (indexesOfSheets.Length == 1 || indexesOfSheets.Length > sheetCount)
                {
                    return;
                }

                var newOrderDictionary = new Dictionary<int, int>();

                //preprocess indexes
                List<int> tempIndexesOfSheets = indexesOfSheets.OrderBy((i) => i).ToList();

                int indexctr = 0;
                foreach (var indexToTranslate in tempIndexesOfSheets)
                {
                    // A repeated value makes Add throw before any sheet is moved, and the catch
                    // below leaves the workbook unchanged.
                    newOrderDictionary.Add(indexToTranslate, indexctr);
                    indexctr++;
                }

                var newOrderSheets = new List<Sheet>();

                for (int entryIndex = 0; entryIndex < indexesOfSheets.Length; entryIndex++)
                {
                    var entry = indexesOfSheets[entryIndex];
                    var sheetPosition = newOrderDictionary[entry];

                    // The query is re-run before any removal, so positions refer to the current
                    // order.
                    Sheet entrySheet = wbPart.Workbook.Descendants<Sheet>().ElementAt(sheetPosition);
                    newOrderSheets.Add(entrySheet);
                }

                //use that list to rebuild the sheets in the new order
                var sheets = wbPart.Workbook.GetFirstChild<Sheets>();
                // Sheets is rebuilt from the collected entries only, so sheets not picked by the
                // array are no longer listed in Sheets.
                sheets.RemoveAllChildren();

                foreach (var item in newOrderSheets)
                {
                    sheets.Append(item);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
