using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HorizontalAlignment = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues;
using VerticalAlignment = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues;

namespace SelteVel.ReportGenerator
{
    partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// Imports a source sheet as an entire duplicated sheet in another workbook in the worker application.
        /// </summary>
        /// <param name="sheetName">Sheet name</param>
        /// <param name="duplicateSheetName">Name of Sheet to duplicate</param>
        /// <returns>Sheet count</returns>
        public override int DuplicateSheet(string sheetName, string duplicateSheetName)
        {
            try
            {
                Sheets sheets = wbPart.Workbook.GetFirstChild<Sheets>();


                // The sheet name match ignores case, so "Summary" and "SUMMARY" find the same
                // sheet.
                DocumentFormat.OpenXml.Spreadsheet.Sheet sourceSheet = wbPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Where(s => s.Name.Value.Equals(sheetName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (sourceSheet == null)
                {
                    throw new Exception("Sheet name is not valid");
                }

                WorksheetPart sourceSheetPart = (WorksheetPart)wbPart.GetPartById(sourceSheet.Id);

                // The part goes through a throwaway package first. Adding a part that belongs to
                // another package makes a copy of it and its child parts. The second AddPart then
                // copies that copy back into this workbook as a new, separate part, so the source
                // sheet stays unchanged.
                WorksheetPart clonedSheetPart;
                using (MemoryStream tempStream = new MemoryStream())
                using (SpreadsheetDocument tempDocument = SpreadsheetDocument.Create(tempStream, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart tempWorkbookPart = tempDocument.AddWorkbookPart();
                    WorksheetPart tempWorksheetPart = tempWorkbookPart.AddPart(sourceSheetPart);

                    clonedSheetPart = wbPart.AddPart(tempWorksheetPart);
                }

                // The new sheet's Id is the relationship id of the cloned part. Without it the
                // workbook cannot find the sheet's content.
                DocumentFormat.OpenXml.Spreadsheet.Sheet duplicatedSheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet //Add sheet information to Workbook element
                {
                    Name = duplicateSheetName,
                    Id = wbPart.GetIdOfPart(clonedSheetPart)
                };

                // Get a unique ID for the new sheet.
                uint sheetId = 1;
                // Each time a clash is found, sheetId goes up and the whole list is scanned again.
                // The loop stops only after a full pass with no clash. For example, with existing
                // ids 1, 2 and 4 the result is 3; with ids 1, 2 and 3 it is 4.
                bool pass = false;
                while (pass == false)
                {
                    uint originalSheetId = sheetId;
                    foreach (var item in sheets.ChildElements)
                    {
                        // Every child of Sheets is taken to be a Sheet element.
                        DocumentFormat.OpenXml.Spreadsheet.Sheet sheet = item as DocumentFormat.OpenXml.Spreadsheet.Sheet;
                        if (sheetId == sheet.SheetId.Value)
                        {
                            sheetId++;
                            break;
                        }
                    }

                    if (originalSheetId == sheetId)
                    {
                        pass = true;
                    }
                }

                duplicatedSheet.SheetId = sheetId;
                
                sheets.Append(duplicatedSheet); //Append Sheet info to the bottom of parent element

                // The count includes the sheet just appended. Any failure is logged and returns -1
                // instead of throwing.
                return sheets.Count();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error occurred when trying to duplicate sheet " + sheetName + " to " + duplicateSheetName);
                return -1;
            }
        }

        /// <summary>
        /// Merges Cells from the start column and row to the end column and row.
        /// </summary>
        /// <param name="startColumnName">Starting column name.</param>
        /// <param name="startRowIndex">Starting row.</param>
        /// <param name="endColumnName">Ending column name.</param>
        /// <param name="endRowIndex">Ending row.</param>
        /// <param name="drawOutline"> Whether or not to draw outline around the cells.</param>
        /// <param name="borderStyles"> Style of the outline. Not needed if drawOutline is false.</param> 
        public override void MergeCells(int startColumnName, int startRowIndex, int endColumnName, int endRowIndex, bool drawOutline, BorderStyles borderStyles)
        {
            // The keys are column names from the header row, not positions. An unknown column or a
            // reversed row range leaves the sheet unchanged.
            if (endRowIndex < startRowIndex 
                || !headerRow.ContainsKey(startColumnName) || !headerRow.ContainsKey(endColumnName)) return;

            var startColumnInfo = headerRow[startColumnName];
            var endColumnInfo = headerRow[endColumnName];

            // A merge range is built from letters, for example "C5" to "F7". The outline, by
            // contrast, is queued using the columns' Index values.
            Merge(string.Format("{0}{1}", startColumnInfo.Letter, startRowIndex), string.Format("{0}{1}", endColumnInfo.Letter, endRowIndex));

            if(drawOutline)
                AddOutlineBorder(startColumnInfo.Index, startRowIndex, endColumnInfo.Index, endRowIndex, borderStyles);
        }

        /// <summary>
        /// Merges the cells of the print area columns from the start row to the end row.
        /// </summary>
        /// <param name="startRowIndex">Starting row.</param>
        /// <param name="endRowIndex">Ending row.</param>
        /// <param name="drawOutline"> Whether or not to draw outline around the cells.</param>
        /// <param name="borderStyles"> Style of the outline. Not needed if drawOutline is false. Default = Thin</param> 
        public override void MergePrintAreaCells(int startRowIndex, int endRowIndex, bool drawOutline = false, BorderStyles borderStyles = BorderStyles.Thin)
        {
            // These fields are set by CreateHeaderRow. Before a header row exists, nothing is
            // merged.
            if (startColumnInfo == null || endColumnInfo == null) return;

            Merge(string.Format("{0}{1}", startColumnInfo.Letter, startRowIndex), string.Format("{0}{1}", endColumnInfo.Letter, endRowIndex));

            if (drawOutline)
                AddOutlineBorder(startColumnInfo.Index, startRowIndex, endColumnInfo.Index, endRowIndex, borderStyles);
        }

        /// <summary>
        /// Draws bordered lines to the left or top of each cell to give the perception of a border on the top of the worksheet, comparable to Horizontal lines, draws the border
        /// to Rows above the Starting cell, comparable to vertical lines, draws the border to the Columns to the left(Doesn't alter highlights, allows for full row highlighting)
        /// </summary>
        /// <param name="stCell">Starting cell</param>
        /// <param name="endCell">Ending cell</param>
        /// <param name="borderWeight">Style of the border</param>
        /// <param name="left">Draw a left border</param>
        /// <param name="right">Draw a right border</param>
        /// <param name="bottom">Draw a bottom border</param>
        /// <param name="top">Draw a top border</param>
        public override void DrawBorderLineRowOrColumn(string stCell, string endCell, BorderStyles borderWeight, bool left, bool right, bool bottom, bool top)
        {
            int stCellIndex = ReportHelper.GetRowIndex(stCell);
            int endCellIndex = ReportHelper.GetRowIndex(endCell);

            // Use thisstCell to determine if we are to draw a border on the right or left of the current cell(ex: B23 has a letter of "B")
            string stCellLetter = ReportHelper.GetColumnName(stCell);
            string endCellLetter = ReportHelper.GetColumnName(endCell);

            int stCellIndexLetter = ReportHelper.GetIndexFor(stCellLetter);
            int endCellIndexLetter = ReportHelper.GetIndexFor(endCellLetter);

            // Only a single row or a single column is handled. A range covering several rows and
            // several columns changes no cells, and the sheet is only saved.
            if (stCellIndex == endCellIndex)
            {
                for (int x = stCellIndexLetter; x <= endCellIndexLetter; x++)
                {
                    string currentCell = ReportHelper.GetLetterFor(x) + stCellIndex.ToString();
                    var xCell = currentWkSheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Where(c => currentCell.Equals((string)c.CellReference)).SingleOrDefault();
                    //Setup an empty Cell if no cell reference exists
                    if (xCell == null)
                        xCell = InsertCellInWorksheet(stCellIndex, ReportHelper.GetLetterFor(x));

                    // The cell's format is cloned rather than edited in place. Other cells that
                    // share the same style index therefore keep their borders.
                    var clonedCellFormat = xCell.StyleIndex != null ? GetCellFormat(xCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    // Attaches the format that reprsents our desired border.
                    clonedCellFormat.BorderId = AddBorder(left, right, bottom, top, ConvertBorderStylesTo(borderWeight), "FF000000");

                    // The cloned CellFormat gets inserted back into the stylesheet.
                    uint idx = InsertCellFormat(clonedCellFormat);

                    // The index of the cloned CellFormat gets set to the Cell.
                    xCell.StyleIndex = idx;
                }
            }
            else if (stCellIndexLetter == endCellIndexLetter) // 1 Dimensional Columns, interchanging the indecies
            {
                // This is the single-column case. The row number changes and the column letter
                // stays fixed.
                for (int x = stCellIndex; x <= endCellIndex; x++)
                {
                    string currentCell = ReportHelper.GetLetterFor(stCellIndexLetter) + x.ToString();
                    var xCell = currentWkSheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().Where(c => currentCell.Equals((string)c.CellReference)).SingleOrDefault();
                    //Setup an empty Cell if no cell reference exists
                    if (xCell == null)
                        xCell = InsertCellInWorksheet(x, ReportHelper.GetLetterFor(stCellIndexLetter));

                    var clonedCellFormat = xCell.StyleIndex != null ? GetCellFormat(xCell.StyleIndex).CloneNode(true) as CellFormat : new CellFormat();

                    // Attaches the format that reprsents our desired border.
                    clonedCellFormat.BorderId = AddBorder(left, right, bottom, top, ConvertBorderStylesTo(borderWeight), "FF000000");
                    // ApplyBorder is set on the cloned format in this branch.
                    clonedCellFormat.ApplyBorder = true;
                    // The cloned CellFormat gets inserted back into the stylesheet.
                    uint idx = InsertCellFormat(clonedCellFormat);

                    // The index of the cloned CellFormat gets set to the Cell.
                    xCell.StyleIndex = idx;
                }
            }

            currentWkSheet.Save();
        }

        /// <summary>
        /// Returns the Hex Pattern Fill from the given cell reference.
        /// </summary>
        /// <param name="cellRef">Cell reference</param>
        /// <returns> "" if this cell doesn't have a pattern fill, or Pattern Fill Hex as string otherwise. </returns>
        public override string GetCellPatternFill(string cellRef)
        {
            // The method returns "" when the fill has neither a theme colour nor an RGB colour.
            string patternFillHex = "";
            // Retrieve a reference to the workbook part.
            WorkbookStylesPart wbsPart = wbPart.WorkbookStylesPart;

            //Get StyleIndex
            var cell = currentWkSheet.Descendants<Cell>().Where(c => c.CellReference == cellRef).FirstOrDefault();
            // A cell with no StyleIndex uses the first cell format, at index 0.
            var styleIdx = cell.StyleIndex == null ? 0 : cell.StyleIndex.Value;
            // The style index is a position among the CellFormats children, so it is read by
            // position.
            var cellFormat = (CellFormat)wbsPart.Stylesheet.CellFormats.ChildElements[(int)styleIdx];
            var patternFill = ((Fill)wbsPart.Stylesheet.Fills.ChildElements[(int)cellFormat.FillId.Value]).PatternFill;
            if (patternFill == null || patternFill.ForegroundColor == null) return patternFillHex;
            var foregroundColor = patternFill.ForegroundColor;
            if (foregroundColor.Theme != null)
            {
                // The theme value is used as a position among the colour scheme's children.
                patternFillHex = ((DocumentFormat.OpenXml.Drawing.Color2Type)wbPart.ThemePart.Theme.ThemeElements.ColorScheme.ChildElements[(int)foregroundColor.Theme.Value]).RgbColorModelHex.Val;
            }

            // An explicit RGB is checked after the theme colour, so it wins when both are present.
            if (foregroundColor.Rgb != null)
            {
                patternFillHex = foregroundColor.Rgb.Value;
            }
            return patternFillHex;
        }

        /// <summary>
        /// Takes rows of Data, and fills the cells from left to right starting with the provided Cell reference.
        /// </summary>
        /// <param name="rows">Rows of data to insert</param>
        /// <param name="startCell">Starting Cell</param>
        public override void CreateRows(List<RowM> rows, string startCell)
        {
            // An empty or missing list writes nothing and does not save.
            if (rows.HasNoElement()) return;

            int firstRowNo = ReportHelper.GetRowIndex(startCell);
            // There is one sheet row per list entry. For example, 4 rows starting at row 5 fill
            // rows 5 to 8.
            int lastRowNo = firstRowNo + rows.Count - 1;

            int currentColNo = ReportHelper.GetIndexFor(ReportHelper.GetColumnName(startCell));
            // The column span comes from the first row's cell count. For example, with startCell
            // "C5" and 3 cells, columns 3 to 5 are written. Cells beyond that width in later rows
            // are dropped, and shorter rows stop at their own count.
            int maxColNo = ReportHelper.GetIndexFor(ReportHelper.GetLetterFor(currentColNo + rows[0].Cells.Count - 1));

            int rowIndex = 0;
            int cellIndex = 0;

            try
            {
                for (int r = firstRowNo; r <= lastRowNo; r++)
                {
                    cellIndex = 0;
                    for (int c = currentColNo; c <= maxColNo && cellIndex < rows[rowIndex].Cells.Count; c++)
                    {
                        var cellNameLetter = ReportHelper.GetLetterFor(c);
                        var cell = InsertCellInWorksheet(r, cellNameLetter);
                        CellM actualCell = rows[rowIndex].Cells[cellIndex];
                        InsertCellValue(cell, actualCell.Content);
                        // Each cell gets a style index taken from the format that InsertCellFormat
                        // adds.
                        cell.StyleIndex = InsertCellFormat(actualCell.Format);
                        cellIndex++;
                    }
                    rowIndex++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            currentWkSheet.Save();
        }

        /// <summary>
        /// Inserts a custom Font into the Fonts element.
        /// </summary>
        /// <param name="name"> Font Name. </param>
        /// <param name="size">Size of the font.</param>
        /// <param name="bold">Bold or not.</param>
        /// <param name="italic">Italic or not.</param>
        /// <param name="hexColor">Font color as hex.</param>
        public override void InsertFont(string name, int size, bool bold, bool italic, string hexColor = "")
        {
            // Append a new Font and specify the set the properties.
            // Make sure to match the order required by the Open XML schema
            // since Fonts.CountAttribute is not adjusted.
            foreach (Font font in fonts)
            {
                // A font is treated as a duplicate only when every property, including colour, is
                // present and equal. A font that lacks any of them never matches, so a new one
                // gets appended.
                if (font.FontName.Val != null && font.FontName.Val == name
                    && font.FontSize.Val != null && font.FontSize.Val == size
                    && font.Bold != null && font.Bold.Val != null && font.Bold.Val == bold
                    && font.Italic != null && font.Italic.Val != null && font.Italic.Val == italic
                    && font.Color != null && font.Color.Rgb != null && font.Color.Rgb.Value != null && font.Color.Rgb.Value == hexColor)
                {
                    return;
                }
            }

            // The properties keep the order the Open XML schema requires for Font children.
            fonts.Append(
                new Font
                {
                    FontName = new FontName { Val = name },
                    FontSize = new FontSize { Val = size },
                    Bold = new Bold { Val = bold },
                    Italic = new Italic { Val = italic },
                    Color = new Color() { Rgb = new HexBinaryValue(hexColor) }
                }
             );
        }

        /// <summary>
        /// Takes the Fonts element and searches it for a Font with the matching properties, if one exists, it returns that Font's Id
        /// </summary>
        /// <param name="name">The custom Font Name.</param>
        /// <param name="size">The Size of the Font.</param>
        /// <param name="bold">True if Font is bolded, false if not.</param>
        /// <param name="italic">True if Font is italicized, False if not.</param>
        /// <returns>The Id of the matching font(based on it's position as a child element of the font).</returns>
        private int GetFontId(string name, double? size, bool? bold, bool? italic, string fontColor = "")
        {
            // The id is the zero-based position among the fonts. It is -1 when there is no match.
            int id = -1;
            foreach (Font font in fonts)
            {
                id++;
                if (font.FontName.Val != null && font.FontName.Val == name
                    && font.FontSize.Val != null && (double)font.FontSize.Val == size
                    && font.Bold != null && font.Bold.Val != null && font.Bold.Val.Value == bold
                    && font.Italic != null && font.Italic.Val != null && font.Italic.Val.Value == italic
                    && font.Color != null && font.Color.Rgb != null && font.Color.Rgb.Value != null && font.Color.Rgb.Value == fontColor)
                {
                    return id;
                }
            }

            return -1;
        }

        /// <summary>
        /// Attempts to get a custom Font from the Fonts Element via an Id, first Child is 0
        /// </summary>
        /// <param name="fontId">The ID of the Font you wish to get</param>
        /// <returns>This font or Null if no font with the given ID exists.</returns>
        private Font GetFont(int fontId)
        {
            // The position is zero-based, so fontId 0 is the first font.
            int id = -1;
            foreach (Font font in fonts)
            {
                id++;
                if (fontId == id)
                {
                    return font;
                }
            }
            return null;
        }

        public override void AddOutlineBorder(int startColNo, int startRowNo, int endColNo, int endRowNo, BorderStyles borderStyles)
        {
            // Outlines are only queued here. CreateSheet applies them to the buffered rows before
            // they are written.
            cellsToDrawBorderOutline.Add(new Tuple<int, int, int, int, BorderStyles>(startColNo, startRowNo, endColNo, endRowNo, borderStyles));
        }



        public override void CreateHeaderRow(List<ColumnInfo> columnInfos, int endColumnName) // In Excel, Starting with A = 1
        {
            // This resets the hidden columns. AddColumnsToHide must therefore be called after the
            // header row is created.
            columnNamesToHide = new HashSet<int>();
            headerRow = new Dictionary<int, ColumnInfo>();

            if (columnInfos.HasElement())
            {
                columnInfos.ForEach(ci =>
                {
                    // Index is zero-based and relative to startColumnIndex, so SetupNewSheet must
                    // run first. The column with Index 0 becomes the print-area start column.
                    ci.Letter = ReportHelper.GetLetterFor(startColumnIndex + ci.Index);
                    headerRow.Add(ci.ColumnName, ci);
                    if(ci.Index == 0)
                    {
                        startColumnInfo = ci;
                    }
                });
            }
            
            SetEndColumnInfo(endColumnName);
        }

        public override void AddColumnsToHide(HashSet<int> columnsToHide)
        {
            columnNamesToHide.UnionWith(columnsToHide);
        }

        public override void SetupNewSheet(int sheetNo, int startColumnIndex)
        {
            GetSheet(sheetNo);

            // Buffers are cleared for each sheet, so rows and outlines from the previous sheet are
            // not carried over.
            allDataRows = new List<RowM>();
            cellsToDrawBorderOutline = new List<Tuple<int, int, int, int, BorderStyles>>();

            this.startColumnIndex = startColumnIndex;
            
            string column = ReportHelper.GetLetterFor(startColumnIndex);
            // Data starts at the first free row in the start column. currentRowIndex then moves
            // forward with each appended row.
            currentRowIndex = startRowIndex = GetStartingRowNumber(column);
        }


        public override void StartCurrentDataRow(CellFormatM cellFormat)
        {
            dataRow = new RowM(headerRow, cellFormat);
        }

        public override void StartDataRowWithOutCellFormat()
        {
            dataRow = new RowM(headerRow);
        }

        public override void AddDataToColumn(int columnName, object cellValue, CellFormatM cellFormat, CellBorder cellBorder, int numberFormatId, 
                                            string textColor, VerticalStyles verticalAlign,
                                            HorizontalStyles horizontalAlign)
        {
            // A hidden column keeps its default content and format.
            if (columnNamesToHide.Contains(columnName)) return;

            var cell = dataRow.Cells.Where(c => c.Name == columnName).FirstOrDefault();

            if (cell != null)
            {
                cell.Content = cellValue;

                if (cellFormat != null)
                {
                    cell.Format = cellFormat;
                }

                if (numberFormatId != -1)
                {
                    // When the number format differs, the shared format object is copied first.
                    // Cells that share cellFormat then keep their own number format.
                    if (cellFormat != null && cell.Format.NumberFormatId != numberFormatId)
                    {
                        cell.Format = new CellFormatM(cellFormat);
                    }
                    cell.Format.NumberFormatId = numberFormatId;
                }

                if (textColor != "")
                {
                    cell.Format.TextColor = textColor;
                }

                if (cellBorder != CellBorder.None)
                {
                    // Border flags are stored in the order Left, Top, Right, Bottom. The outline
                    // code in CreateSheet relies on indices 0 to 3 in this same order.
                    bool[] borders = new bool[]
                    {
                        cellBorder.HasFlag(CellBorder.Left),
                        cellBorder.HasFlag(CellBorder.Top),
                        cellBorder.HasFlag(CellBorder.Right),
                        cellBorder.HasFlag(CellBorder.Bottom)
                    };
                    cell.Format.Borders = borders;
                }

                if (verticalAlign != VerticalStyles.None) cell.Format.VerticalAlign = verticalAlign;
                if(horizontalAlign != HorizontalStyles.None) cell.Format.HorizontalAlign = horizontalAlign;
            }
        }

        public override void AppendCurrentDataRow()
        {
            allDataRows.Add(dataRow);
            // currentRowIndex ends one past the last appended row. The print area uses it minus
            // one.
            currentRowIndex++;
        }

        public override void InsertEmptyDataRow(int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {                
                // Empty rows still get cells from the header row, with no cell format.
                StartCurrentDataRow(null);
                AppendCurrentDataRow();
            }
        }
        
        public override void CreateSheet(string printAreaStartCol, string printAreaEndCol, Dictionary<string, string> tagsToReplaceByValue)
        {
            // Without buffered rows there is no write, save, tag replacement or print setup.
            if(allDataRows.HasNoElement()) return;

            int rowCount = startRowIndex + allDataRows.Count - 1;
            int firstDataRowIndex = 0;
            try
            {
                if(cellsToDrawBorderOutline.HasElement())
                {
                    foreach (var outlineInfo in cellsToDrawBorderOutline)
                    {
                        int firstColToOutline = outlineInfo.Item1;
                        int firstRowToOutline = outlineInfo.Item2;
                        int lastColToOutline = outlineInfo.Item3;
                        int lastRowToOutline = outlineInfo.Item4;

                        for (int rowIndex = firstRowToOutline; rowIndex <= lastRowToOutline; rowIndex++)
                        {
                            // Outline rows are turned into positions in the row buffer. Rows past
                            // the buffered data are skipped. For example, with startRowIndex 5,
                            // sheet row 7 is buffer entry 2.
                            if (rowIndex >= startRowIndex && rowIndex - startRowIndex < allDataRows.Count)
                            {
                                var cellsToOutline = allDataRows[rowIndex - startRowIndex].Cells.Where(c => c.Index >= firstColToOutline && c.Index <= lastColToOutline).ToList();
                                if (cellsToOutline.HasNoElement()) continue;

                                foreach (CellM cell in cellsToOutline)
                                {
                                    // Top border on the first outline row.
                                    if (rowIndex == firstRowToOutline) cell.Format.Borders[1] = true;
                                    // Bottom border on the last outline row.
                                    if (rowIndex == lastRowToOutline) cell.Format.Borders[3] = true;
                                    // Left border on the first column.
                                    if (cell.Index == firstColToOutline) cell.Format.Borders[0] = true;
                                    // Right border on the last column.
                                    if (cell.Index == lastColToOutline) cell.Format.Borders[2] = true;                                    
                                }
                            }
                        }
                    }
                }
                

                for (int rowIndex = startRowIndex; rowIndex <= rowCount; rowIndex++)
                {
                    foreach (CellM cell in allDataRows[firstDataRowIndex].Cells)
                    {
                        // cell.Index is relative to the start column, so the two are added to give
                        // the sheet column.
                        string cellName = ReportHelper.GetLetterFor(cell.Index + startColumnIndex);
                        var nestedCell = InsertCellInWorksheet(rowIndex, cellName);
                        InsertCellValue(nestedCell, cell.Content);

                        // A cell without a format keeps whatever style it already had in the
                        // sheet.
                        if (cell.Format != null)
                        {
                            nestedCell.StyleIndex = InsertCellFormat(cell.Format);
                        }                        
                    }
                    firstDataRowIndex++;
                }

                if (columnNamesToHide.HasElement())
                {                
                    HideColumnsByName(columnNamesToHide, false, startRowIndex);                
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The sheet is saved before tags and print settings are applied to the workbook.
            currentWkSheet.Save();

            SetProjectInformationTags(tagsToReplaceByValue);
            // The print area runs from row 1 of the start column to the last data row.
            SetPagePrintArea(printAreaStartCol + "$1", string.Format("{0}{1}", printAreaEndCol, currentRowIndex - 1));
            // The rows above the data, from 1 to startRowIndex - 1, repeat on each printed page.
            SetPagePrintTitles(1, startRowIndex - 1);
        }

        public override void HideColumnsByName(HashSet<int> columnNamesToHide, bool clearCellContents, int startRow)
        {
            if (columnNamesToHide.HasNoElement()) return;

            HashSet<int> columnIndexesToHide = new HashSet<int>();
            foreach (var columnName in columnNamesToHide)
            {
                if(headerRow.ContainsKey(columnName))
                {
                    // For example, startColumnIndex 2 with header Index 1 hides Excel column 4.
                    // Names that are not in the header row are ignored.
                    columnIndexesToHide.Add(startColumnIndex + headerRow[columnName].Index + 1);  //add one to get the Excel column index instead of 0 based.
                }
            }
            HideColumnsByIndex(columnIndexesToHide, clearCellContents, startRow);
        }
    }
}
