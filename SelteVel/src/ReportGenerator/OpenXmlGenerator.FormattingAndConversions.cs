/*
 * Applies formatting, layout and chart changes to an Excel report through the Open XML SDK. It
 * works on the current worksheet, its sheet entry and the workbook part, all held in shared fields
 * (currentWkSheet, currentSheet, wbPart). Column hiding edits the cols element and can remove
 * cells. CreateDifferentialFormats returns the index of a new differential format, which
 * SetConditionalFormatting takes as the formatID of its rule. Print titles are stored as a
 * sheet-scoped defined name, and pie charts are added through the worksheet's drawings part.
 * Private helpers map the report's alignment and border enums to SDK values and read cells, merge
 * ranges and A1 references.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.ReportGenerator
{
    internal partial class OpenXmlGenerator : ExcelGenerator
    {
        // Public
        public override void HideColumnsByIndex(HashSet<int> columnsToHide, bool clearCellContents, int startRow)
        {
            // Does nothing when there is no current worksheet or no column to hide.
            if (currentWkSheet == null || columnsToHide.HasNoElement()) { return; }

            // Copy of the full set, taken before the loop below removes entries from
            // columnsToHide, so the cell clearing at the end still sees every requested column.
            HashSet<int> newColumnsToHide = new HashSet<int>(columnsToHide.OrderByDescending(c => c));

            bool createCols = false;
            // The worksheet may have no cols element yet. In that case a detached one is built and
            // attached only after it has children.
            Columns cols = currentWkSheet.GetFirstChild<Columns>();
            if (cols == null)
            {
                cols = new Columns();
                createCols = true;
            }

            if (!createCols)
            {
                // An existing Column whose range starts at a requested index is hidden in place
                // and narrowed to that single column. The index is then removed from the caller's
                // set so no duplicate Column is created for it.
                foreach (Column col in cols)
                {
                    int indx = (int)col.Min.Value;
                    if (columnsToHide.Contains(indx))
                    {
                        col.Hidden = true;
                        col.Max.Value = (uint)indx;

                        columnsToHide.Remove(indx);
                    }
                }
            }

            // Only indexes that did not start an existing Column reach this point.
            if (columnsToHide.Count > 0)
            {
                foreach (int indx in columnsToHide)
                {

                    // Width 0 with CustomWidth makes the column collapse even where Hidden is
                    // ignored.
                    Column col = new Column { Min = (uint)indx, Max = (uint)indx, Width = 0, Hidden = true, CustomWidth = true };
                    // Looks for an existing Column whose range contains the index without starting
                    // at it, such as 2..6 for index 4.
                    Column cover = cols.Elements<Column>().FirstOrDefault(c => c.Min.Value < indx && indx <= c.Max.Value);
                    if (cover != null)
                    {
                        // Splits the covering range around the index. For cover 2..6 and index 4,
                        // the copy becomes 5..6, cover shrinks to 2..3, and the new 4..4 column
                        // goes between them, so min values stay in ascending order.
                        if (indx < cover.Max.Value)
                        {
                            Column rest = (Column)cover.CloneNode(true);
                            rest.Min = (uint)(indx + 1);
                            cols.InsertAfter(rest, cover);
                        }
                        cover.Max = (uint)(indx - 1);
                        cols.InsertAfter(col, cover);
                    }
                    else
                    {
                        // With no covering range, the new Column goes at the end of the cols
                        // element.
                        cols.Append(col);
                    }
                }

                if (createCols)
                {
                    // The schema requires cols to come directly before sheetData. The new Columns element is
                    // attached only here, after it has children.
                    currentWkSheet.InsertBefore(cols, currentWkSheet.GetFirstChild<SheetData>());
                }
            }

            // Clearing removes the cells themselves rather than blanking their values.
            if (clearCellContents)
            {
                SheetData sheetData = currentWkSheet.GetFirstChild<SheetData>();
                if (sheetData == null)
                { 
                    return; 
                }

                // Rows are taken by their position in sheetData, not by their row index attribute,
                // so startRow counts stored row elements from 0.
                IEnumerable<Row> rows = sheetData.Elements<Row>();
                int rowCount = rows.Count();
                if (rowCount == 0) { return; }

                for (int rwIndx = startRow; rwIndx < rowCount; rwIndx++)
                {
                    // 0-based
                    if (0 <= rwIndx && rwIndx <= rowCount)
                    {
                        // ElementAt walks the row sequence again on each pass, so the cost grows
                        // with the row count.
                        IEnumerable<Cell> cells = rows.ElementAt(rwIndx).Elements<Cell>();
                        int colCount = cells.Count();
                        // Rows that store no cells are skipped.
                        if (colCount == 0) { continue; }

                        foreach (int colIndx in newColumnsToHide)
                        {
                            if (0 < colIndx)
                            {
                                // colIndx is 1-based. Cells are found by the column of their cell
                                // reference. For example, column 3 is the cell in column C.
                                Cell cell = cells.FirstOrDefault(c => c.CellReference != null && CellPosition(c.CellReference.Value)[0] == colIndx);
                                // Only the first cell matching the column is removed from the row.
                                if (cell != null)
                                {
                                    cell.Remove();
                                }
                            }
                        }
                    }
                }
            }
        }

        public override uint CreateDifferentialFormats(string fontHexColor, string hexForeColor,
                                       bool bold, bool italic, uint noFormatID, string formatCode)
        {
            // First requires the stylesheet to already contain a DifferentialFormats element.
            DifferentialFormats dfs = wbPart.WorkbookStylesPart.Stylesheet.Elements<DifferentialFormats>().First();

            DifferentialFormat df = new DifferentialFormat();

            // The count before the append is the zero-based index the new format will have. With 3
            // existing formats the new one is index 3, which is returned as its format ID.
            uint oldDFCount = (uint)dfs.Count;

            Font font = new Font
            {
                Bold = new Bold { Val = bold },
                Italic = new Italic { Val = italic },
                Color = new Color { Rgb = fontHexColor },
            };

            // noFormatID and formatCode together define a custom number format carried inside this
            // differential format.
            NumberingFormat numFormatDecimal = new NumberingFormat { NumberFormatId = noFormatID, FormatCode = formatCode };

            Fill fill = new Fill();
            PatternFill patternFill = new PatternFill();
            BackgroundColor backgroundColor = new BackgroundColor { Rgb = hexForeColor };
            // An empty color leaves the PatternFill without a background color, but the fill
            // element is still added.
            if (hexForeColor != "")
            {
                patternFill.Append(backgroundColor);
            }
            fill.Append(patternFill);

            // Font, number format and fill are appended in the order the dxf schema sequence
            // expects.
            df.Append(font);
            df.Append(numFormatDecimal);
            df.Append(fill);

            dfs.Append(df);
            // The count attribute is kept in step with the children so the next call returns the
            // next index.
            dfs.Count++;

            wbPart.WorkbookStylesPart.Stylesheet.Save();

            return oldDFCount;
        }

        public override void SetConditionalFormatting(string sqRef, ConditionalFormatValues type, uint formatID, string formulaText)
        {
            // Priority grows with each conditional formatting block already on the sheet. With
            // none it is 2, and with one it is 3.
            int priority = currentWkSheet.Elements<ConditionalFormatting>().Count() + 2;
            ConditionalFormatting cond = new ConditionalFormatting
            {
                SequenceOfReferences = new ListValue<StringValue>() { InnerText = sqRef }
            };
            ConditionalFormattingRule rule = new ConditionalFormattingRule
            {
                Type = type,
                FormatId = formatID,
                Priority = priority
            };
            Formula formula = new Formula()
            {
                Text = formulaText
            };
            rule.Append(formula);
            cond.Append(rule);

            // Schema order puts conditionalFormatting before printOptions, pageMargins and
            // pageSetup, so the block is inserted before the first of these that exists, or else
            // after the last element that precedes it in schema order.
            PrintOptions printOpts = currentWkSheet.GetFirstChild<PrintOptions>();
            if (printOpts != null)
            {
                currentWkSheet.InsertBefore(cond, printOpts);
            }
            else
            {
                PageMargins pageMargins = currentWkSheet.GetFirstChild<PageMargins>();
                if (pageMargins != null)
                {
                    currentWkSheet.InsertBefore(cond, pageMargins);
                }
                else
                {
                    PageSetup pageSetup = currentWkSheet.GetFirstChild<PageSetup>();
                    if (pageSetup != null)
                    {
                        currentWkSheet.InsertBefore(cond, pageSetup);
                    }
                    else
                    {
                        // Falls back to the last element that may precede conditionalFormatting,
                        // including earlier conditional blocks, so the new block lands after them.
                        OpenXmlElement anchor = currentWkSheet.ChildElements.LastOrDefault(e => e is SheetData || e is SheetCalculationProperties || e is SheetProtection || e is ProtectedRanges || e is Scenarios || e is AutoFilter || e is SortState || e is DataConsolidate || e is CustomSheetViews || e is MergeCells || e is PhoneticProperties || e is ConditionalFormatting);
                        currentWkSheet.InsertAfter(cond, anchor);
                    }
                }
            }

            // Writes the changed worksheet back to its part.
            currentWkSheet.Save();
        }

        public override void SetPagePrintTitles(int startRowIndex, int endRowIndex)
        {
            // LocalSheetId is the zero-based position of the sheet in the workbook's sheet list.
            // For example, the third sheet gives 2.
            uint localSheetId = (uint)wbPart.Workbook.Sheets.Elements<Sheet>().TakeWhile(s => s.Id.Value != currentSheet.Id.Value).Count();
            DefinedName definedName = new DefinedName
            {
                Name = "_xlnm.Print_Titles",
                Text = string.Format("'{0}'!${1}:${2}", currentSheet.Name.Value.Replace("'", "''"), startRowIndex, endRowIndex),
                LocalSheetId = localSheetId
            };

            DefinedNames definedNames = wbPart.Workbook.Descendants<DefinedNames>().FirstOrDefault();
            if (definedNames == null)
            {
                definedNames = new DefinedNames();

                definedNames.Append(definedName);
                // A new DefinedNames element is placed directly after the sheets list.
                wbPart.Workbook.InsertAfter(definedNames, wbPart.Workbook.Sheets);
            }
            else
            {
                DefinedName existingDefinedName = definedNames.Descendants<DefinedName>()
                .Where(item =>
                {
                    // The sheet name is the part before '!', with every quote stripped, then
                    // compared with the current sheet's name. An existing print-title name for
                    // this sheet is updated rather than duplicated.
                    string sheetName = item.Text.Split('!').First();
                    sheetName = sheetName.Replace("'", "");
                    return item.Name == "_xlnm.Print_Titles" &&
                           sheetName.Equals(string.Format(@"{0}", currentSheet.Name));
                }).FirstOrDefault();
                if (existingDefinedName != null)
                {
                    // Only the formula text is replaced. The existing LocalSheetId is kept.
                    existingDefinedName.Text = definedName.Text;
                }
                else
                {
                    definedNames.Append(definedName);
                }
            }
        }

        public override int GetStartingRowNumber(string startColLetter)
        {
            // Scans the given column from row 2 to row 50, counting consecutive empty cells.
            int rowCounter = 1;
            int rowStart = 0;
            while(rowCounter < 50)
            {
                rowCounter++;
                object val = GetCellValue(string.Format("{0}{1}", startColLetter, rowCounter));
                if (val == null || val.ToString() == "")
                {
                    // An empty cell inside a merge range counts as content and resets the run of
                    // empty rows.
                    if (IsCellMerged(string.Format("{0}{1}", startColLetter, rowCounter)))
                    {
                        rowStart = 0;
                    }
                    else
                    {
                        rowStart++;
                    }
                }
                else
                {
                    rowStart = 0;
                }

                // Five empty, unmerged rows in a row end the scan.
                if (rowStart == 5)
                {
                    break;
                }
            }

            // Returns the first row of the five-row gap. With data in rows 2–7, the run reaches 5
            // at row 12 and the result is 8. If no gap is found, the loop stops at row 50 and the
            // result is 46.
            return rowCounter - 4;
        }

        public override void CreatePieChart(string chartTitle, 
                                            bool isFormula, 
                                            Dictionary<string, string> dataByLegendKey, 
                                            int startRowIndex,
                                            int startColIndex,
                                            int endRowIndex,
                                            int endColIndex)
        {
            // currentSheet.Id is the relationship ID that links the workbook part to this
            // worksheet part.
            WorksheetPart wsPart = (WorksheetPart)wbPart.GetPartById(currentSheet.Id);
            DrawingsPart drawingsPart = wsPart.GetPartsOfType<DrawingsPart>().FirstOrDefault();
            // A sheet holds one drawings part, shared by all charts. The first chart creates it
            // and links it to the sheet with a Drawing element appended at the end of the
            // worksheet.
            if (drawingsPart == null)
            {
                drawingsPart = wsPart.AddNewPart<DrawingsPart>();
                currentWkSheet.Append(new OpenXmlElement[]
                {
                    new Drawing
                    {
                        Id = wsPart.GetIdOfPart(drawingsPart)
                    }
                });
            }

            // Each call adds a new chart part, so repeated calls add more charts rather than
            // replacing one.
            ChartPart chartPart = drawingsPart.AddNewPart<ChartPart>();
            ChartPartGenerator.GenerateChartPartContent(chartPart, chartTitle, isFormula, dataByLegendKey);
            ChartPartGenerator.GenerateDrawingPartContent(drawingsPart, chartPart, chartTitle,
                                                          startRowIndex, startColIndex, endRowIndex, endColIndex);
        }

        // Private
        private HorizontalAlignmentValues ConvertHAlignmentTo(HorizontalStyles hs)
        {
            switch (hs)
            {
                case HorizontalStyles.Left:
                    return HorizontalAlignmentValues.Left;

                case HorizontalStyles.Right:
                    return HorizontalAlignmentValues.Right;

                case HorizontalStyles.Center:
                    return HorizontalAlignmentValues.Center;

                case HorizontalStyles.Justify:
                    return HorizontalAlignmentValues.Justify;

                // Any other value falls back to Center.
                default:
                    return HorizontalAlignmentValues.Center;
            }
        }

        private VerticalAlignmentValues ConvertVAlignmentTo(VerticalStyles vs)
        {
            switch (vs)
            {
                case VerticalStyles.Bottom:
                    return VerticalAlignmentValues.Bottom;

                case VerticalStyles.Center:
                    return VerticalAlignmentValues.Center;

                case VerticalStyles.Justify:
                    return VerticalAlignmentValues.Justify;

                case VerticalStyles.Top:
                    return VerticalAlignmentValues.Top;

                // Any other value falls back to Center.
                default:
                    return VerticalAlignmentValues.Center;
            }
        }

        private BorderStyleValues ConvertBorderStylesTo(BorderStyles bs)
        {
            switch (bs)
            {
                case BorderStyles.Hairline:
                    return BorderStyleValues.Hair;

                case BorderStyles.Medium:
                    return BorderStyleValues.Medium;

                case BorderStyles.Thick:
                    return BorderStyleValues.Thick;

                case BorderStyles.Thin:
                    return BorderStyleValues.Thin;

                // Any other value falls back to Thin, the same as the explicit Thin case.
                default:
                    return BorderStyleValues.Thin;
            }
        }

        private bool IsCellMerged(string cellRef)
        {
            // A sheet without merge ranges has no merged cells.
            MergeCells mergeCells = currentWkSheet.Descendants<MergeCells>().FirstOrDefault();
            if (mergeCells == null)
            {
                return false;
            }

            int[] pos = CellPosition(cellRef);
            foreach (OpenXmlElement ele in mergeCells.ChildElements.ToList())
            {
                // The cell counts as merged when its column and row lie within the merge range.
                string[] ends = ((MergeCell)ele).Reference.Value.Split(':');
                int[] first = CellPosition(ends[0]);
                // A single-cell reference without ':' gives the same first and last corner. For
                // range B2:D4 and cell C3, column 3 and row 3 both lie within 2..4, so the result
                // is true.
                int[] last = CellPosition(ends[ends.Length - 1]);
                if (first[0] <= pos[0] && pos[0] <= last[0] && first[1] <= pos[1] && pos[1] <= last[1])
                {
                    return true;
                }
            }
            return false;
        }

        private static int[] CellPosition(string cellRef)
        {
            // Returns the 1-based column and row of a reference such as "C12" as { 3, 12 }.
            int col = 0;
            int row = 0;
            foreach (char ch in cellRef.ToUpperInvariant())
            {
                // Letters build a base-26 column number, and digits build the row. Other
                // characters such as '$' are skipped, so "AB7" gives column 28 and row 7.
                if (ch >= 'A' && ch <= 'Z') { col = col * 26 + (ch - 'A' + 1); }
                else if (ch >= '0' && ch <= '9') { row = row * 10 + (ch - '0'); }
            }
            return new[] { col, row };
        }

        private object GetCellValue(string cellRef)
        {
            // The reference must match the stored CellReference exactly, for example "B5". A
            // missing cell is passed on as null and read as an empty string.
            Cell cell = currentWkSheet.Descendants<Cell>()
                                .Where(c => c.CellReference == cellRef)
                                .FirstOrDefault();
            return GetCellValue(cell);
        }

        private object GetCellValue(Cell cell)
        {
            // An empty string is returned when the cell is missing.
            string value = "";
            if (cell != null)
            {
                value = cell.InnerText;
                if (cell.DataType != null)
                {
                    if (cell.DataType.Value == CellValues.SharedString)
                    {
                        SharedStringTablePart sharedStringTablePart = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                        if (sharedStringTablePart != null)
                        {
                            // For shared strings, the cell text is an index into the shared string
                            // table. The cell reads as that entry's text.
                            value = sharedStringTablePart.SharedStringTable.ElementAt(int.Parse(value)).InnerText;
                        }
                    }
                    else if (cell.DataType.Value == CellValues.Boolean)
                    {
                        // Boolean cells store "0" or "1". "0" reads as FALSE and any other stored
                        // value as TRUE.
                        if (value == "0")
                        {
                            value = "FALSE";
                        }
                        else
                        {
                            value = "TRUE";
                        }
                    }
                }
            }

            // Other data types keep the cell's raw inner text.
            return value;
        }
    }
}
