/*
 * Helpers for the OpenXmlGenerator partial class that edit a spreadsheet package through the
 * OpenXML SDK. They work on state held by the class: wbPart is the workbook part, currentWkSheet
 * is the worksheet receiving cells, and borders is the stylesheet's Borders element. These must be
 * set before any helper runs. Deleting sheets also removes what depends on them: pivot caches and
 * tables, defined names and calculation chain entries. It then renumbers local sheet ids, resets
 * the book view and saves the workbook. The remaining helpers find or create rows and cells in
 * sheet order, reuse or append shared strings, and reuse or append border records, returning their
 * indexes.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SelteVel.ReportGenerator
{
    internal partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// sheetindxs are 1-based positions in workbook order. They are turned into names before
        /// anything is removed, because each removal shifts the positions of later sheets.
        /// </summary>
        private void DeleteSheet(int[] sheetindxs)
        {
            List<string> sheetToDeleteList = new List<string>();
            foreach (var sheetindx in sheetindxs)
            {
                //GetSheet by Order Index
                var sheet = wbPart.Workbook.Descendants<Sheet>().ElementAt(sheetindx - 1);
                if (sheet != null) sheetToDeleteList.Add(sheet.Name);
            }
            foreach (string sheetToDelete in sheetToDeleteList)
            {
                var sheet = wbPart.Workbook.Descendants<Sheet>().Where(s => s.Name == sheetToDelete)
                    .FirstOrDefault();
                if (sheet != null)
                {
                    string sheetId = "";
                    var pvtTables = wbPart.PivotTableCacheDefinitionParts;
                    Dictionary<PivotTableCacheDefinitionPart, string> cachePartsToDelete = new Dictionary<PivotTableCacheDefinitionPart, string>();
                    foreach (PivotTableCacheDefinitionPart pvtTable in pvtTables)
                    {
                        // A pivot cache is collected when any of its cache sources names the sheet
                        // being deleted as its worksheet source.
                        if (pvtTable.PivotCacheDefinition.Descendants<CacheSource>().Where(s => s.WorksheetSource.Sheet == sheetToDelete).Count() > 0)
                            cachePartsToDelete.Add(pvtTable, pvtTable.ToString());
                    }

                    //PIVOTTABLE DEL
                    foreach (var d in cachePartsToDelete)
                    {
                        // The workbook's entry for the cache and the pivot tables built on it go with
                        // the cache, so that none of them points at the removed part.
                        string cacheRelId = wbPart.GetIdOfPart(d.Key);
                        // The PivotCache entry is matched by the relationship id of the cache
                        // part, and pivot table parts are matched by their link to that same cache
                        // part. Both are removed before the cache part itself.
                        wbPart.Workbook.PivotCaches?.Elements<PivotCache>().Where(c => c.Id == cacheRelId).ToList().ForEach(c => c.Remove());
                        foreach (var ws in wbPart.WorksheetParts)
                            foreach (var pt in ws.PivotTableParts.Where(p => p.PivotTableCacheDefinitionPart == d.Key).ToList())
                                ws.DeletePart(pt);
                        wbPart.DeletePart(d.Key);
                    }
                    // An empty PivotCaches element is removed once its last cache is gone.
                    if (wbPart.Workbook.PivotCaches != null && !wbPart.Workbook.PivotCaches.HasChildren)
                        wbPart.Workbook.PivotCaches.Remove();

                    // The SheetId is kept so the calculation chain cells of this sheet can be
                    // matched after the Sheet element has been removed.
                    sheetId = sheet.SheetId;
                    // The worksheet part has to be resolved through the Sheet's relationship id
                    // before the Sheet element is detached.
                    WorksheetPart wsPart = (WorksheetPart)wbPart.GetPartById(sheet.Id);
                    sheet.Remove();

                    wbPart.DeletePart(wsPart);
                    //DEFINED DEL ATTENTION! Excel file is need to LocalSheetId Property IN DefinedName
                    var defineNames = wbPart.Workbook.Descendants<DefinedNames>().FirstOrDefault();
                    if (defineNames != null)
                    {
                        var namesToDelete = new List<DefinedName>();
                        foreach (DefinedName definedName in defineNames)
                        {                            
                            // The text before '!' is compared with quotes stripped. For example,
                            // "'Sales Data'!$A$1" yields Sales Data, which matches a sheet of that
                            // name. Matches are gathered first and removed afterwards, so the
                            // collection is not changed while it is being enumerated.
                            if (definedName.Text.Split('!').First().Replace("'", "") == sheetToDelete)
                                namesToDelete.Add(definedName);
                        }
                        foreach (var nameToDelete in namesToDelete)
                        {
                            nameToDelete.Remove();
                        }
                    }
                    //CALCULATION DEL
                    var calcPart = wbPart.CalculationChainPart;
                    if (calcPart != null)
                    {
                        var calcCells = calcPart.CalculationChain
                            .Descendants<CalculationCell>()
                            .Where(c => c.SheetId == sheetId);

                        // The query is copied into a list before anything is removed, because
                        // removing elements while enumerating a live Descendants query would
                        // disturb the iteration.
                        List<CalculationCell> calcCellsToDelete = new List<CalculationCell>();
                        foreach (var c in calcCells)
                        {
                            calcCellsToDelete.Add(c);
                        }
                        foreach (var ccell in calcCellsToDelete)
                        {
                            ccell.Remove();
                        }

                        // A calculation chain left with no cells is dropped as a whole part.
                        if (calcPart.CalculationChain.Count() == 0)
                            wbPart.DeletePart(calcPart);
                    }
                }
            }

            // Each remaining sheet gets its 0-based position, and defined names that point at it
            // receive that value as LocalSheetId. For example, with sheets A, B and C where B is
            // deleted, C's names go from 2 to 1.
            uint newLocalSheetId = 0;
            foreach (Sheet remainingSheet in wbPart.Workbook.Sheets)
            {
                if (remainingSheet!=null)
                {
                    var defineNames = wbPart.Workbook.Descendants<DefinedNames>().FirstOrDefault();
                    if (defineNames != null)
                    {
                        foreach (DefinedName definedName in defineNames)
                        {
                            if (definedName.Text.Split('!').First().Replace("'", "") == remainingSheet.Name.ToString().Replace("'", ""))
                                definedName.LocalSheetId = newLocalSheetId;
                        }
                    }
                    newLocalSheetId++;
                }
            }
            //YOU NEED TO RENEW ACTIVE SHEET BOOKVIEW
            var bookView = wbPart.Workbook.BookViews.ChildElements.First<WorkbookView>();
            if (bookView != null)
            {
                uint wsIndex = 0;
                foreach (var sheet in wbPart.Workbook.Sheets.Descendants<Sheet>())
                {
                    if (sheet.State == null)
                    {
                        break;
                    }
                    if (sheet.State.Value == SheetStateValues.Visible)
                    {
                        break;  //Foreach upward
                    }
                    wsIndex += 1;
                }
                bookView.ActiveTab = wsIndex;
                bookView.FirstSheet = wsIndex;
            }

            // Saves the workbook XML only after every removal and renumbering is done.
            wbPart.Workbook.Save();
        }
        /// <summary>
        /// Returns one row for each index from sRowIndex through eRowIndex inclusive, creating any
        /// row that is missing.
        /// </summary>
        private List<Row> GetRows(SheetData wsData, int sRowIndex, int eRowIndex)
        {
            List<Row > rows = new List<Row>();
            for (int index = sRowIndex; index <= eRowIndex; index++)
            {
                rows.Add(GetRow(wsData, index));
            }
            return rows;
        }
        /// <summary>
        /// A missing row is created with the requested index and appended at the end of the sheet
        /// data.
        /// </summary>
        private Row GetRow(SheetData wsData, int rowIndex)
        {
            var row = wsData.Elements<Row>().Where(r => r.RowIndex.Value == rowIndex).FirstOrDefault();
            if (row == null)
            {
                row = new Row();
                row.RowIndex = Convert.ToUInt32(rowIndex);
                wsData.Append(row);
            }
            return row;
        }
        /// <summary>
        /// Finds or creates the cell at colName plus rowNumber in currentWkSheet, for example "C5".
        /// </summary>
        private Cell InsertCellInWorksheet(int rowNumber, string colName)
        {
            SheetData sheetData = currentWkSheet.GetFirstChild<SheetData>();
            string cellReference = colName + rowNumber.ToString();

            Cell cell = null;
            Row row = sheetData.Elements<Row>().Where(r => r.RowIndex.Value == rowNumber).FirstOrDefault();



            // When the row does not exist, empty rows are first appended from one past the last
            // row up to rowNumber minus one. For example, with a last row of 3 and rowNumber 6,
            // rows 4 and 5 are added and then row 6. With no rows at all, the filling starts at 1.
            if (row == null)
            {
                Row lastRow = sheetData.Elements<Row>().LastOrDefault();
                int lastIndex = (lastRow == null ? 0 : (int)lastRow.RowIndex.Value) + 1; //Attention!
                if (lastIndex < rowNumber)
                {
                    for (int index = lastIndex; index < rowNumber; index++)
                    {
                        row = new Row { RowIndex = Convert.ToUInt32(index) };
                        sheetData.Append(row);
                    }
                }
                row = new Row();
                row.RowIndex = Convert.ToUInt32(rowNumber);
                sheetData.Append(row);
            }

            if (row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).FirstOrDefault() != null)
            {
                cell = row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).FirstOrDefault();
            }
            else
            {
                // Cells must stay in column order, so the new cell goes before the first cell that
                // sorts after it. References of equal length are compared case-insensitively, and
                // a longer reference always means a later column. For example, "C5" goes before
                // "AA5". If no such cell exists, refCell stays null and the cell is added after
                // the existing ones.
                Cell refCell = null;
                foreach (Cell c in row.Elements<Cell>())
                {
                    if (c.CellReference.Value.Length == cellReference.Length)
                    {
                        if (string.Compare(c.CellReference.Value, cellReference, true) > 0)
                        {
                            refCell = c;
                            break;
                        }
                    }
                    else if (cellReference.Length < c.CellReference.Value.Length)
                    {
                        refCell = c;
                        break;
                    }
                }
                cell = new Cell() { CellReference = cellReference };
                row.InsertBefore(cell, refCell);
            }
            return cell;
        }

        /// <summary>
        /// Returns the 0-based position of value in the shared string table, creating the part and
        /// the table if they are absent.
        /// </summary>
        private int InsertSharedStringItem(string value)
        {
            int index = 0;
            bool found = false;

            SharedStringTablePart shareStringPart = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            if (shareStringPart == null)
            {
                shareStringPart = wbPart.AddNewPart<SharedStringTablePart>();
            }

            SharedStringTable sharedStringTable = shareStringPart.SharedStringTable;

            if (sharedStringTable == null)
            {
                sharedStringTable = new SharedStringTable();
                shareStringPart.SharedStringTable = sharedStringTable;
            }
            //DOUBLED CHECK!
            foreach (SharedStringItem item in sharedStringTable.Elements<SharedStringItem>())
            {
                if (item.InnerText == value)
                {
                    found = true;
                    break;
                }
                index++;
            }
            //If not found then create a NEW SharedStringItem

            if (!found)
            {
                sharedStringTable.AppendChild(new SharedStringItem(new DocumentFormat.OpenXml.Spreadsheet.Text(value)));
                sharedStringTable.Save();
            }
            return index;
        }
        /// <summary>
        /// Returns the index of a border in the stylesheet's Borders element that has the requested
        /// sides, first reusing an identical one and otherwise appending a new one.
        /// </summary>
        private UInt32Value AddBorder(CellBorderM cellBorderM)
        {
            var leftBSV = ConvertBorderStylesTo(cellBorderM.LeftStyle);
            var topBSV = ConvertBorderStylesTo(cellBorderM.TopStyle);
            var rightBSV = ConvertBorderStylesTo(cellBorderM.RightStyle);
            var bottomBSV = ConvertBorderStylesTo(cellBorderM.BottomStyle);
            var borderColor = new HexBinaryValue() { Value = cellBorderM.BorderColor };

            // A border is reused only if every requested side has the converted style and the same
            // RGB color, and every side that is not requested has no style at all.
            var border = borders.Elements<Border>().Where(b =>
            {
                if (cellBorderM.Left)
                {
                    if (b.LeftBorder.Style == null || b.LeftBorder.Style.Value != leftBSV || b.LeftBorder.Color?.Rgb?.Value != borderColor.Value)
                    { return false; }
                }
                else
                {
                    if (b.LeftBorder.Style != null)
                    { return false; }
                }

                if (cellBorderM.Right)
                {
                    if (b.RightBorder.Style == null || b.RightBorder.Style.Value != rightBSV || b.RightBorder.Color?.Rgb?.Value != borderColor.Value)
                    { return false; }
                }
                else
                {
                    if (b.RightBorder.Style != null)
                    { return false; }
                }

                if (cellBorderM.Top)
                {
                    if (b.TopBorder.Style == null || b.TopBorder.Style.Value != topBSV || b.TopBorder.Color?.Rgb?.Value != borderColor.Value)
                    { return false; }
                }
                else
                {
                    if (b.TopBorder.Style != null)
                    { return false; }
                }

                if (cellBorderM.Bottom)
                {
                    if (b.BottomBorder.Style == null || b.BottomBorder.Style.Value != bottomBSV || b.BottomBorder.Color?.Rgb?.Value != borderColor.Value)
                    { return false; }
                }
                else
                {
                    if (b.BottomBorder.Style != null)
                    { return false; }
                }

                return true;
            }).FirstOrDefault();

            if (border != null)
            {
                // The index is the number of borders in front of the match.
                return (Convert.ToUInt32(borders.Elements<Border>().TakeWhile(b => b != border).Count()));
            }

            // All four sides are always written in the order left, right, top, bottom. A side that
            // is not requested stays an empty element with no style or color.
            border = new Border();  //Create a new Border element
            LeftBorder leftBorder = new LeftBorder(); //!!!!!!DEFAULT
            if (cellBorderM.Left)
            {
                leftBorder.Style = leftBSV;
                var leftBorderColor = new Color() { Rgb = borderColor };
                leftBorder.Append(leftBorderColor);
            }

            RightBorder rightBorder = new RightBorder(); //!!!!!!DEFAULT
            if (cellBorderM.Right)
            {
                rightBorder.Style = rightBSV;
                var rightBorderColor = new Color() { Rgb = borderColor };
                rightBorder.Append(rightBorderColor);
            }

            TopBorder topBorder = new TopBorder();       //!!!DEFAULT
            if (cellBorderM.Top)
            {
                topBorder.Style = topBSV;
                var topBorderColor = new Color() { Rgb = borderColor };
                topBorder.Append(topBorderColor);
            }

            BottomBorder bottomBorder = new BottomBorder();   //!!!!DEFAULT
            if (cellBorderM.Bottom)
            {
                bottomBorder.Style = bottomBSV;
                var bottomBorderColor = new Color() { Rgb = borderColor };
                bottomBorder.Append(bottomBorderColor);
            }

            border.Append(leftBorder);
            border.Append(rightBorder);
            border.Append(topBorder);
            border.Append(bottomBorder);
            borders.Append(border);

            // The Count attribute is returned before being incremented, which is the 0-based index
            // of the border just appended. For example, with Count at 3 the new border sits at
            // index 3 and Count becomes 4. This holds only while Count equals the number of Border
            // elements.
            return borders.Count++;
        }
    }
}
