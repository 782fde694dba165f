/*
 * Builds an Excel report by driving a new Excel instance through COM. OpenReport starts Excel and
 * opens a template read-only. GetSheet then picks the worksheet that every cell, merge, border and
 * page method works on, and SaveReport writes the workbook to a new path in xls format before
 * shutting Excel down. The COM references live in instance fields and are released from sheet up
 * to application, which sets them back to null so a later OpenReport starts a fresh instance.
 * Alignment and border choices are kept as report enums and mirrored into Excel's own enums, which
 * the merge methods apply. A separate static helper opens any workbook in its own hidden Excel
 * instance and exports each worksheet to a PDF next to it.
 */
using Microsoft.Office.Interop.Excel;
using BridaNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _excel = Microsoft.Office.Interop.Excel;
using Marshal = System.Runtime.InteropServices.Marshal;
using Microsoft.CSharp.RuntimeBinder;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// Every instance method works through the fields below. A caller must therefore call
    /// OpenReport and then GetSheet before any cell, range or page method, and must end with
    /// SaveReport or CloseExcel so Excel is released.
    /// </summary>
    internal class InteropGenerator : ExcelGenerator
    {

        #region Excel Generator - Properties
        /// <summary>
        /// COM references shared by the instance methods. OpenReport fills the application,
        /// workbook collection, workbook and sheet collection, and GetSheet fills the current
        /// worksheet. ReleaseComObjects releases all five and clears them.
        /// </summary>
        Application objApp;
        _Workbook objBook;
        Workbooks objBooks;
        Sheets objSheets;
        _Worksheet objSheet;
        private Microsoft.Office.Interop.Excel.Style Style { get; set; }
        /// <summary>
        /// Matches the xlWorkbookNormal format that SaveReport writes.
        /// </summary>
        public override string FileType => "xls";

        #endregion
        #region Excel Generator - Methods
        public override void SaveReport(string ReportPath)
        {
            // Type.Missing tells COM to use Excel's default for each optional SaveAs argument that
            // is not set here.
            var missing = Type.Missing;
            try
            {
                // Writes the report to ReportPath in the legacy xls format with exclusive access.
                // DisplayAlerts was turned off in OpenReport, so Excel does not prompt before
                // replacing an existing file.
                objBook.SaveAs(ReportPath, _excel.XlFileFormat.xlWorkbookNormal, missing, missing, missing, missing, _excel.XlSaveAsAccessMode.xlExclusive, missing, missing, missing, missing, missing);
                // Excel is shut down right after the save, so another OpenReport call is needed
                // before this generator can work on a workbook again.
                CloseExcel();
            }
            catch (Exception)
            {
                // Excel is shut down on failure as well, so no process is left running. A failure
                // during this cleanup is swallowed so that the rethrow below reports the save
                // error.
                try
                {
                    CloseExcel();
                }
                catch { }
                // A bare throw passes on the original exception with its stack trace.
                throw;
            }
        }
        /// <summary>
        /// Starts Excel and opens the template only when no instance is held, so repeated calls
        /// before SaveReport or CloseExcel reuse the workbook already open. The report file itself
        /// is written later by SaveReport.
        /// </summary>
        public override void OpenReport(string TemplatePath, string ReportPath)
        {
            if (objApp == null || objBooks == null)
            {
                // Creates the COM object registered under this class id and casts it to Excel's
                // Application interface.
                Type type = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                objApp = (Application)Activator.CreateInstance(type);
                objBooks = objApp.Workbooks;
                // Suppresses Excel's dialogs so automation is not blocked by prompts, for example
                // when merging cells that hold several values or when a save replaces a file.
                objApp.DisplayAlerts = false;
                // Opens the template read-only, so the template file is not changed. Edits stay in
                // memory until SaveAs writes them to a new path.
                objBook = objBooks.Open(TemplatePath, 0, true, 5, "", "", true, XlPlatform.xlWindows, "\t", false, false, 0, true, 1, 0);
                objSheets = objBook.Worksheets;
            }
        }

        /// <summary>
        /// Opens the workbook at excelLocation in a private, hidden Excel instance and exports each
        /// worksheet to its own PDF in the same folder. Returns true when an exception was caught
        /// and logged, and false when the loop finished. The workbook is closed without saving
        /// either way.
        /// </summary>
        public static bool SaveExcelAsPDF(string excelLocation, Dictionary<string, string> textsToReplace = null)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            Microsoft.Office.Interop.Excel.Workbooks workbooks = null;
            Workbook workbook = null;

            bool hasError = false;
            try
            {
                // Initialize a new instance of the Excel Application
                Type type = Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));

                excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(type);
                // Dialogs, screen redraw and user input are switched off so the export runs
                // unattended.
                excelApp.DisplayAlerts = false;
                excelApp.ScreenUpdating = false;
                excelApp.Interactive = false;

                string fileName = Path.GetFileNameWithoutExtension(excelLocation);
                string directoryName = Path.GetDirectoryName(excelLocation);

                workbooks = excelApp.Workbooks;
                // Pass in the Excel file name and path 
                workbook = workbooks.Open(excelLocation, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                if (workbook != null)
                {
                    foreach (var ws in workbook.Sheets)
                    {
                        // Each sheet entry is cast to a worksheet. A sheet of another kind makes
                        // the cast throw, which ends the loop and is logged below.
                        var worksheet = (Microsoft.Office.Interop.Excel._Worksheet)(Microsoft.Office.Interop.Excel.Worksheet)ws;

                        // The trimmed name is both the lookup key in textsToReplace and the PDF
                        // suffix. For example, workbook Sales.xlsx with sheet "Q1 " mapped to
                        // "First" gives Sales-First.pdf, while an unmapped sheet keeps its own
                        // trimmed name and gives Sales-Q1.pdf.
                        string fileWorksheetName = worksheet.Name.Trim();
                        if (textsToReplace.HasElement() && textsToReplace.ContainsKey(fileWorksheetName))
                        {
                            fileWorksheetName = textsToReplace[fileWorksheetName];
                        }

                        string pdfPath = Path.Combine(directoryName, fileName + "-" + fileWorksheetName + ".pdf");
                        // An earlier PDF with the same name is deleted first. If that file is
                        // locked, Delete throws, which stops the export and is logged.
                        if (File.Exists(pdfPath))
                        {
                            File.Delete(pdfPath);
                        }

                        // Exports only this sheet, at standard quality, honouring its print areas
                        // and leaving out document properties. The remaining optional arguments
                        // keep Excel's defaults.
                        worksheet.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF,
                                                      pdfPath,
                                                      Microsoft.Office.Interop.Excel.XlFixedFormatQuality.xlQualityStandard,
                                                      IncludeDocProperties: false,
                                                      IgnorePrintAreas: false,
                                                      From: Type.Missing,
                                                      To: Type.Missing,
                                                      OpenAfterPublish: Type.Missing,
                                                      FixedFormatExtClassPtr: Type.Missing);
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are logged rather than rethrown, so callers learn of a failure only
                // through the returned flag.
                hasError = true;
                Helper.Logger.Log(err, "Error Occurred when exporting the excel sheet as PDF", LogCategory.Error);
            }
            finally
            {
                // Clean up COM objects
                if (workbook != null)
                {
                    ((_Workbook)workbook).Close(0);
                    // The workbook was closed just above with 0 for SaveChanges, so the source
                    // file is left as it was. Each COM object is released child before parent and
                    // its variable cleared.
                    Marshal.ReleaseComObject(workbook);
                    workbook = null;
                }
                if (workbooks != null)
                {
                    workbooks.Close();
                    Marshal.ReleaseComObject(workbooks);
                    workbooks = null;
                }
                if (excelApp != null)
                {
                    // Quit ends the private instance started above. Releasing the last reference
                    // afterwards lets the Excel process exit.
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                    excelApp = null;
                }
            }

            return hasError;
        }

        /// <summary>
        /// Returns fileName when no such file exists. Otherwise it appends _1, _2 and so on before
        /// the extension until a free name is found; for example, if report.xls and report_1.xls
        /// both exist, the result is report_2.xls in the same folder.
        /// </summary>
        private static string CheckFile(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!fileInfo.Exists)
            {
                return fileName;
            }
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            int suffix = 1;
            // suffix starts at 1 and only grows, so the loop ends through the break once a free
            // name turns up.
            while (suffix >= 0)
            {
                fileName = Path.Combine(fileInfo.DirectoryName, fileNameWithoutExtension + "_" + suffix + fileInfo.Extension);
                if (!File.Exists(fileName))
                {
                    break;
                }
                suffix++;
            }
            return fileName;
        }

        #endregion

        #region Excel Generator - Functions

        //Styles
        VerticalStyles vs = VerticalStyles.Center;
        /// <summary>
        /// The report enums (vs, hs, bs) are paired with the Excel enum values that the merge
        /// methods apply. Both start at centred alignment and thin borders, and the property
        /// setters below keep each pair in step.
        /// </summary>
        HorizontalStyles hs = HorizontalStyles.Center;
        BorderStyles bs = BorderStyles.Thin;
        XlHAlign horizontalAlign = XlHAlign.xlHAlignCenter;
        XlVAlign verticalAlign = XlVAlign.xlVAlignCenter;
        XlBorderWeight borderWeight = XlBorderWeight.xlThin;
        /// <summary>
        /// The setter stores the report enum and translates it to XlVAlign for later merges. A
        /// value outside the four handled cases changes the stored enum but leaves the previous
        /// Excel alignment in place.
        /// </summary>
        public override VerticalStyles VerticalAlign
        {
            get => vs;
            set
            {
                vs = value;
                switch (vs)
                {
                    case VerticalStyles.Bottom:
                        verticalAlign = XlVAlign.xlVAlignBottom;
                        break;
                    case VerticalStyles.Center:
                        verticalAlign = XlVAlign.xlVAlignCenter;
                        break;
                    case VerticalStyles.Justify:
                        verticalAlign = XlVAlign.xlVAlignJustify;
                        break;
                    case VerticalStyles.Top:
                        verticalAlign = XlVAlign.xlVAlignTop;
                        break;
                }
            }
        }
        /// <summary>
        /// Horizontal alignment is translated the same way: Left, Right, Center and Justify map to
        /// their XlHAlign values, and any other value leaves horizontalAlign as it was.
        /// </summary>
        public override HorizontalStyles HorizontalAlign
        {
            get => hs;
            set
            {
                hs = value;
                switch (hs)
                {
                    case HorizontalStyles.Left:
                        horizontalAlign = XlHAlign.xlHAlignLeft;
                        break;
                    case HorizontalStyles.Right:
                        horizontalAlign = XlHAlign.xlHAlignRight;
                        break;
                    case HorizontalStyles.Center:
                        horizontalAlign = XlHAlign.xlHAlignCenter;
                        break;
                    case HorizontalStyles.Justify:
                        horizontalAlign = XlHAlign.xlHAlignJustify;
                        break;
                }
            }
        }
        /// <summary>
        /// Translates to the XlBorderWeight that the merge methods use. DrawBorderLine converts its
        /// own argument through GetBorderWight instead.
        /// </summary>
        public override BorderStyles BorderWeight
        {
            get => bs;
            set
            {
                bs = value;
                switch (bs)
                {
                    case BorderStyles.Hairline:
                        borderWeight = XlBorderWeight.xlHairline;
                        break;
                    case BorderStyles.Medium:
                        borderWeight = XlBorderWeight.xlMedium;
                        break;
                    case BorderStyles.Thick:
                        borderWeight = XlBorderWeight.xlThick;
                        break;
                    case BorderStyles.Thin:
                        borderWeight = XlBorderWeight.xlThin;
                        break;
                }
            }
        }

        /// <summary>
        /// Quits Excel before releasing the references. ReleaseComObjects then clears every field,
        /// so the next OpenReport starts a new instance.
        /// </summary>
        public override void CloseExcel()
        {
            objApp.Quit();
            ReleaseComObjects();
        }

        public override void GetSheet(int index)
        {
            // Excel's Sheets collection is 1-based, so index 1 selects the first sheet. The chosen
            // sheet becomes the target of all later cell and page calls.
            objSheet = (_Worksheet)objSheets[index];
        }

        public override string GetCurrentSheetName()
        {

            return string.Empty;
        }

        public override int GetSheetColumnNumber()
        {
            // A backward search by columns for any value wraps from the default start to the end
            // of the sheet. The first hit therefore lies in the rightmost column that holds a
            // value, and that column number is returned. At least one cell must hold a value, or
            // Find returns no range to read.
            return objSheet.Cells.Find("*", Type.Missing,
                                   XlFindLookIn.xlValues, XlLookAt.xlWhole,
                                   XlSearchOrder.xlByColumns, XlSearchDirection.xlPrevious,
                                   false, false, Type.Missing).Column;
        }

        public override void Merge(string startCell, string endCell)
        {
            // Merges the block into one cell and applies the current verticalAlign and
            // horizontalAlign to it.
            var objRange = objSheet.Range[startCell, endCell];
            objRange.MergeCells = true;
            objRange.VerticalAlignment = verticalAlign;
            objRange.HorizontalAlignment = horizontalAlign;
        }

        /// <summary>
        /// Merges runs of rows in the startCell column. A new run starts whenever any base column
        /// value changes on a row whose group cell is not blank, and each run can be replaced by
        /// the sum of its cells. Each run gets left, right and bottom edges, plus a bottom edge
        /// carried from its last row across to lastColumn. The base column arrays have one column,
        /// so the scan works when startCell and endCell lie in the same column.
        /// </summary>
        public override void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn, bool sumOfCells)
        {
            // Splits startCell at its first non-letter; for example, "C12" gives initColumn "C"
            // and startRow 12.
            int i = 0; i = 0;
            for (; i < startCell.Length; i++)
            {
                if (!char.IsLetter(startCell[i]))
                    break;
            }

            var initColumn = startCell.Substring(0, i);
            int startRow = int.Parse(startCell.Substring(i, startCell.Length - i));
            var baseColumnsStartRow = startRow.ToString();
            i = 0;
            for (; i < endCell.Length; i++)
            {
                if (!char.IsLetter(endCell[i]))
                    break;
            }
            // Only the row number of endCell is kept. It bounds each base column range, so base
            // column "A" with rows 12 to 20 reads A12:A20.
            var baseColumnsEndRow = endCell.Substring(i, endCell.Length - i);

            _excel::Range rangeToGroupBy = objSheet.Range[startCell, endCell];
            List<_excel::Range> baseColumnsRangeValue = new List<_excel::Range>();

            foreach (var item in baseColumnsIndex)
            {
                baseColumnsRangeValue.Add(objSheet.Range[item + baseColumnsStartRow, item + baseColumnsEndRow]);
            }

            object[,] rangeToGroupByArr = null;
            // Value2 of a single cell is a scalar, not an array. It is therefore wrapped into a
            // 2x2 array at [1,1] to match the 1-based indexing Excel uses for multi-cell results.
            if (rangeToGroupBy.Cells.Count == 1)
            {
                rangeToGroupByArr = new object[2, 2];
                rangeToGroupByArr[1, 1] = rangeToGroupBy.Value2;
            }
            else
                rangeToGroupByArr = rangeToGroupBy.Value2;

            object[,] baseColumnArr = null;
            List<object[,]> baseColumnsArray = new List<object[,]>();
            foreach (var baseColumn in baseColumnsRangeValue)
            {
                if (baseColumn.Cells.Count == 1)
                {
                    baseColumnArr = new object[2, 2];
                    baseColumnArr[1, 1] = baseColumn.Value2;
                    baseColumnsArray.Add(baseColumnArr);
                }
                else
                    baseColumnsArray.Add(baseColumn.Value2);
            }

            List<string> previousBaseColumns = new List<string>();

            foreach (var item in baseColumnsArray)
            {
                // Seeded with the first row's base values. That row must not be blank, since
                // ToString on a null entry throws.
                previousBaseColumns.Add(item[1, 1].ToString());
            }

            List<int> baseColumnChangedIndex = new List<int>();

            bool baseColumnChanged = false;
            string currentStartCell = startCell, currentEndCell = startCell;

            // Worked example: startCell B5 and endCell B9, with base column A holding x, x, y, y,
            // y. At r = 2, A7 differs from x, so B5:B6 is merged and a new run starts at B7. After
            // the loop, B7:B9 is merged as the final run.
            for (int r = 0; r < rangeToGroupBy.Rows.Count; r++)
            {
                for (int c = 0; c < rangeToGroupBy.Columns.Count; c++)
                {
                    for (int b = 0; b < baseColumnsArray.Count; b++)
                    {
                        // A blank base cell never counts as a change, so a blank row joins the
                        // current run.
                        if (baseColumnsArray[b][r + 1, c + 1] != null && baseColumnsArray[b][r + 1, c + 1].ToString() != previousBaseColumns[b])
                        {
                            baseColumnChangedIndex.Add(b);
                            baseColumnChanged = true;
                        }
                    }

                    // A run is closed only when the group cell on the changing row is not blank.
                    // Either way, the changed base values become the new reference further below.
                    if (rangeToGroupByArr[r + 1, c + 1] != null)
                    {
                        if (baseColumnChanged)
                        {
                            // The run ends on the row above the current one, because the current
                            // row starts the next run.
                            currentEndCell = string.Format("{0}{1}", initColumn, (startRow + r - 1));

                            _excel::Range range = objSheet.Range[currentStartCell, currentEndCell];

                            double sumOfGroup = 0.0;

                            // In sum mode, a non-numeric or blank cell sets the run's total to
                            // -0.01. A blank cell counts as invalid because unboxing null to
                            // double throws.
                            if (sumOfCells)
                            {
                                if (currentEndCell == currentStartCell)
                                {
                                    try
                                    {
                                        sumOfGroup = (double)range.Value2;
                                    }
                                    catch
                                    {
                                        sumOfGroup = -0.01;
                                    }
                                }
                                else
                                {
                                    object[,] getValueArray = range.Value2;
                                    bool invalidValue = false;

                                    // The loops use the array's own bounds, which are 1-based for
                                    // Value2 results, and stop at the first invalid value. For
                                    // example, 2, 3 and 4 give 9, while 2 followed by "n/a" gives
                                    // -0.01.
                                    int upperN = getValueArray.GetUpperBound(0);
                                    int upperM = getValueArray.GetUpperBound(1);
                                    for (int n = getValueArray.GetLowerBound(0); n <= upperN; n++)
                                    {
                                        for (int m = getValueArray.GetLowerBound(1); m <= upperM; m++)
                                        {
                                            object valueGet = getValueArray[n, m];
                                            try
                                            {
                                                sumOfGroup += (double)valueGet;
                                            }
                                            catch
                                            {
                                                sumOfGroup = -0.01;
                                                invalidValue = true;
                                                break;
                                            }
                                        }
                                        if (invalidValue)
                                            break;
                                    }
                                }
                            }
                            // Merging keeps only the upper-left value, which is why the total,
                            // when asked for, is written into the merged cell afterwards.
                            range.MergeCells = true;

                            if (sumOfCells)
                                range.Value2 = sumOfGroup;
                            range.VerticalAlignment = verticalAlign;
                            range.HorizontalAlignment = horizontalAlign;


                            range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                            range.Borders[XlBordersIndex.xlEdgeRight].Weight = borderWeight;
                            range.Borders[XlBordersIndex.xlEdgeLeft].Weight = borderWeight;

                            // A bottom edge from the run's last group cell across to lastColumn
                            // underlines the whole report row that ends the run.
                            range = objSheet.Range[currentEndCell, string.Format("{0}{1}", lastColumn, (startRow + r - 1))];
                            range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;

                            // The next run begins on the current row.
                            currentStartCell = string.Format("{0}{1}", initColumn, (startRow + r));
                        }
                    }

                    // Only the base columns that changed take their new value as the reference for
                    // later rows. The change list is then emptied for the next cell.
                    if (baseColumnChanged)
                    {
                        for (int i1 = 0; i1 < baseColumnChangedIndex.Count; i1++)
                        {
                            if (baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1] != null && baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1].ToString() != previousBaseColumns[baseColumnChangedIndex[i1]])
                            {
                                previousBaseColumns[baseColumnChangedIndex[i1]] = baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1].ToString();
                            }
                        }
                        baseColumnChangedIndex.Clear();
                        baseColumnChanged = false;
                    }
                }
            }
            //Merge final row

            _excel::Range lastRange = objSheet.Range[currentStartCell, endCell];
            // The final run reaches from the last start cell to endCell, since no later change
            // closes it. Its sum follows the same rules, including the -0.01 marker, as the runs
            // inside the loop.
            double lastsumOfGroup = 0.0;

            if (sumOfCells)
            {
                if (endCell == currentStartCell)
                {
                    try
                    {
                        lastsumOfGroup = (double)lastRange.Value2;
                    }
                    catch
                    {
                        lastsumOfGroup = -0.01;
                    }
                }
                else
                {
                    object[,] getValueArray = lastRange.Value2;
                    bool invalidValue = false;

                    int upperN = getValueArray.GetUpperBound(0);
                    int upperM = getValueArray.GetUpperBound(1);
                    for (int n = getValueArray.GetLowerBound(0); n <= upperN; n++)
                    {
                        for (int m = getValueArray.GetLowerBound(1); m <= upperM; m++)
                        {
                            object valueGet = getValueArray[n, m];
                            try
                            {
                                lastsumOfGroup += (double)valueGet;
                            }
                            catch
                            {
                                lastsumOfGroup = -0.01;
                                invalidValue = true;
                                break;
                            }
                        }
                        if (invalidValue)
                            break;
                    }
                }
            }

            // The final run is merged and filled like the inner runs, then framed on all four
            // sides by DrawBorderLine using the current BorderWeight setting.
            lastRange.MergeCells = true;
            if (sumOfCells)
                lastRange.Value2 = lastsumOfGroup;

            lastRange.MergeCells = true;
            lastRange.VerticalAlignment = verticalAlign;
            lastRange.HorizontalAlignment = horizontalAlign;
            DrawBorderLine(currentStartCell, endCell, BorderWeight);
        }

        /// <summary>
        /// This variant does not sum. Runs are tracked in the startCell column, but each merge
        /// spans from that column to the column of endCell. A run closes when the group value
        /// changes or when any base column value changes, with base values compared
        /// case-insensitively. A block is merged only when the non-blank values in its first column
        /// all match its first row.
        /// </summary>
        public override void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn)
        {
            int i = 0; i = 0;
            for (; i < startCell.Length; i++)
            {
                if (!char.IsLetter(startCell[i]))
                    break;
            }

            var initColumn = startCell.Substring(0, i);
            int startRow = int.Parse(startCell.Substring(i, startCell.Length - i));
            var baseColumnsStartRow = startRow.ToString();
            i = 0;
            for (; i < endCell.Length; i++)
            {
                if (!char.IsLetter(endCell[i]))
                    break;
            }
            // The column letters of endCell set the right edge of each merged block. For example,
            // startCell "B3" and endCell "D10" scan B3:B10 and merge blocks such as B3:D5.
            var baseColumnsEndColumn = endCell.Substring(0, i);
            var baseColumnsEndRow = endCell.Substring(i, endCell.Length - i);

            // Only the first column is read for group values.
            _excel::Range rangeToGroupBy = objSheet.Range[startCell, string.Format("{0}{1}", initColumn, baseColumnsEndRow)];
            List<_excel::Range> baseColumnsRangeValue = new List<_excel::Range>();

            foreach (var item in baseColumnsIndex)
            {
                baseColumnsRangeValue.Add(objSheet.Range[item + baseColumnsStartRow, item + baseColumnsEndRow]);
            }

            _excel::Range range = null;
            object[,] rangeToGroupByArr = null;
            if (rangeToGroupBy.Cells.Count == 1)
            {
                rangeToGroupByArr = new object[2, 2];
                rangeToGroupByArr[1, 1] = rangeToGroupBy.Value2;
            }
            else
                rangeToGroupByArr = rangeToGroupBy.Value2;

            object[,] baseColumnArr = null;
            List<object[,]> baseColumnsArray = new List<object[,]>();
            foreach (var baseColumn in baseColumnsRangeValue)
            {
                if (baseColumn.Cells.Count == 1)
                {
                    baseColumnArr = new object[2, 2];
                    baseColumnArr[1, 1] = baseColumn.Value2;
                    baseColumnsArray.Add(baseColumnArr);
                }
                else
                    baseColumnsArray.Add(baseColumn.Value2);
            }

            List<string> previousBaseColumns = new List<string>();

            foreach (var item in baseColumnsArray)
            {
                previousBaseColumns.Add(item[1, 1].ToString());
            }

            // The group value of the first row. A run continues while later non-blank values equal
            // it.
            string compareWith = rangeToGroupByArr[1, 1].ToString();

            List<int> baseColumnChangedIndex = new List<int>();

            bool baseColumnChanged = false;
            string currentStartCell = startCell, currentEndCell = startCell;

            for (int r = 0; r < rangeToGroupBy.Rows.Count; r++)
            {
                int c = 0;
                for (int b = 0; b < baseColumnsArray.Count; b++)
                {
                    if (baseColumnsArray[b][r + 1, c + 1] != null && baseColumnsArray[b][r + 1, c + 1].ToString().ToLower() != previousBaseColumns[b].ToLower())
                    {
                        baseColumnChangedIndex.Add(b);
                        baseColumnChanged = true;
                    }
                }

                // A blank group cell never closes a run, so its row stays in the current block.
                if (rangeToGroupByArr[r + 1, c + 1] != null && (rangeToGroupByArr[r + 1, c + 1].ToString() != compareWith || baseColumnChanged))
                {
                    // The block ends on the previous row, in endCell's column, so it covers every
                    // column from startCell to endCell.
                    currentEndCell = string.Format("{0}{1}", baseColumnsEndColumn, startRow + r - 1);

                    // A block of one row counts as uniform. For a longer block, the first column
                    // is read, and the block is left unmerged if any non-blank value differs from
                    // the first row's value; a blank first row also fails this check.
                    bool isAllReadyMerged = true;
                    range = objSheet.Range[currentStartCell, currentEndCell];
                    if (int.Parse(currentStartCell.Substring(initColumn.Length)) < int.Parse(currentEndCell.Substring(baseColumnsEndColumn.Length)))
                    {
                        object[,] getValueArray = range.Value2;
                        string baseItem = string.Empty;
                        if (getValueArray[1, 1] != null)
                            baseItem = getValueArray[1, 1].ToString();

                        for (int item = 1; item <= getValueArray.GetLength(0); item++)
                        {
                            if (getValueArray[item, 1] != null && getValueArray[item, 1].ToString() != baseItem)
                            {
                                isAllReadyMerged = false;
                                break;
                            }
                            if (!isAllReadyMerged)
                                break;
                        }
                    }
                    else if (int.Parse(currentStartCell.Substring(initColumn.Length)) == int.Parse(currentEndCell.Substring(baseColumnsEndColumn.Length)))
                    {
                        isAllReadyMerged = true;
                    }
                    // Only blocks that pass the check are merged, aligned and given left, right
                    // and bottom edges. A bottom edge is also drawn from the block's last row
                    // across to lastColumn.
                    if (isAllReadyMerged)
                    {
                        range.MergeCells = true;
                        range.VerticalAlignment = verticalAlign;
                        range.HorizontalAlignment = horizontalAlign;
                        range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                        range.Borders[XlBordersIndex.xlEdgeRight].Weight = borderWeight;
                        range.Borders[XlBordersIndex.xlEdgeLeft].Weight = borderWeight;
                        range = objSheet.Range[currentEndCell, string.Format("{0}{1}", lastColumn, currentEndCell.Substring(baseColumnsEndColumn.Length))];
                        range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                    }
                    // The new run starts at the current row with that row's group value as the
                    // reference. These two updates happen even when the block was left unmerged.
                    compareWith = rangeToGroupByArr[r + 1, c + 1].ToString();
                    currentStartCell = string.Format("{0}{1}", initColumn, startRow + r);

                }

                // Reference values move only for the base columns that changed, and the change
                // list is emptied for the next row.
                if (baseColumnChanged)
                {
                    for (int i1 = 0; i1 < baseColumnChangedIndex.Count; i1++)
                    {
                        if (baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1] != null && baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1].ToString() != previousBaseColumns[baseColumnChangedIndex[i1]])
                        {
                            previousBaseColumns[baseColumnChangedIndex[i1]] = baseColumnsArray[baseColumnChangedIndex[i1]][r + 1, c + 1].ToString();
                        }
                    }
                    baseColumnChangedIndex.Clear();
                    baseColumnChanged = false;
                }
            }
            //Merge final row

            _excel::Range lastRange = objSheet.Range[currentStartCell, endCell];

            // The last block goes through the same uniformity check, and a block of one row always
            // passes.
            bool isAllReadyMergedF = true;
            if (lastRange.Rows.Count == 1)
            {
                object[,] getValueArrayF = new object[2, 2];
                getValueArrayF[1, 1] = lastRange.Value2;
            }
            else
            {
                object[,] getValueArrayF = new object[2, 2];
                getValueArrayF = lastRange.Value2;

                string baseItem = string.Empty;
                if (getValueArrayF[1, 1] != null)
                    baseItem = getValueArrayF[1, 1].ToString();

                for (int row = 1; row <= getValueArrayF.GetLength(0); row++)
                {
                    if (getValueArrayF[row, 1] != null && getValueArrayF[row, 1].ToString() != baseItem)
                    {
                        isAllReadyMergedF = false;
                        break;
                    }
                }
            }

            if (isAllReadyMergedF)
            {
                lastRange.MergeCells = true;
                lastRange.VerticalAlignment = verticalAlign;
                lastRange.HorizontalAlignment = horizontalAlign;
                lastRange.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                lastRange.Borders[XlBordersIndex.xlEdgeRight].Weight = borderWeight;
                lastRange.Borders[XlBordersIndex.xlEdgeLeft].Weight = borderWeight;
            }
            // An outer frame is drawn around the last block whether or not it was merged.
            DrawBorderLine(currentStartCell, endCell, BorderWeight);
        }

        /// <summary>
        /// Merges runs of equal consecutive values in the range, where a blank cell joins the run
        /// above it. Each run is then framed and underlined across to lastColumn. startCell must
        /// have a one-letter column, since its first character is taken as the column and the rest
        /// is parsed as the row; for example, "C4" gives column C and row 4.
        /// </summary>
        public override void MergeAndGroupCells(string startCell, string endCell, string lastColumn)
        {
            var initColumn = startCell.Substring(0, 1);
            int startRow = int.Parse(startCell.Substring(1, startCell.Length - 1));
            _excel::Range rangeToGroupBy = objSheet.Range[startCell, endCell];

            object[,] rangeToGroupByArr = null;
            if (rangeToGroupBy.Cells.Count == 1)
            {
                rangeToGroupByArr = new object[2, 2];
                rangeToGroupByArr[1, 1] = rangeToGroupBy.Value2;
            }
            else
                rangeToGroupByArr = rangeToGroupBy.Value2;

            // The first value is the run reference, so the range must not start on a blank cell.
            string compareWith = rangeToGroupByArr[1, 1].ToString();
            string currentStartCell = startCell, currentEndCell = startCell;
            for (int r = 0; r < rangeToGroupBy.Rows.Count; r++)
            {
                // When the range is several columns wide, cells are compared row by row and then
                // left to right, but runs are always merged in the first column.
                for (int c = 0; c < rangeToGroupBy.Columns.Count; c++)
                {
                    // Example: C4:C8 holding a, a, b, blank, b gives C4:C5 merged and a second run
                    // C6:C8, because the blank C7 and the matching C8 stay in that run.
                    if (rangeToGroupByArr[r + 1, c + 1] != null && rangeToGroupByArr[r + 1, c + 1].ToString() != compareWith)
                    {
                        currentEndCell = string.Format("{0}{1}", initColumn, (startRow + r - 1));

                        _excel::Range range = objSheet.Range[currentStartCell, currentEndCell];
                        range.MergeCells = true;
                        range.VerticalAlignment = verticalAlign;
                        range.HorizontalAlignment = horizontalAlign;


                        range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;
                        range.Borders[XlBordersIndex.xlEdgeRight].Weight = borderWeight;
                        range.Borders[XlBordersIndex.xlEdgeLeft].Weight = borderWeight;

                        range = objSheet.Range[currentEndCell, string.Format("{0}{1}", lastColumn, (startRow + r - 1))];
                        range.Borders[XlBordersIndex.xlEdgeBottom].Weight = borderWeight;

                        compareWith = rangeToGroupByArr[r + 1, c + 1].ToString();

                        currentStartCell = string.Format("{0}{1}", initColumn, (startRow + r));
                    }
                }
            }

            // The last run closes at endCell, and DrawBorderLine then frames it with the current
            // border style.
            _excel::Range lastRange = objSheet.Range[currentStartCell, endCell];
            lastRange.MergeCells = true;

            lastRange.VerticalAlignment = verticalAlign;
            lastRange.HorizontalAlignment = horizontalAlign;
            DrawBorderLine(currentStartCell, endCell, bs);
        }

        public override void DrawBorderLine(string sCell, string eCell, BorderStyles borderWeight, string borderColor = "FF000000")
        {
            // Converts the style through GetBorderWight and sets the four outer edges of the
            // block. Inner cell borders are not touched.
            XlBorderWeight BorderWeight = GetBorderWight(borderWeight);
            Microsoft.Office.Interop.Excel.Range objRange = objSheet.Range[sCell, eCell];
            objRange.Borders[XlBordersIndex.xlEdgeBottom].Weight = BorderWeight;
            objRange.Borders[XlBordersIndex.xlEdgeRight].Weight = BorderWeight;
            objRange.Borders[XlBordersIndex.xlEdgeTop].Weight = BorderWeight;
            objRange.Borders[XlBordersIndex.xlEdgeLeft].Weight = BorderWeight;
        }

        /// <summary>
        /// Works like the overload above, but each flag chooses whether its outer edge is drawn.
        /// Edges whose flag is false keep whatever border they already had.
        /// </summary>
        public override void DrawBorderLine(string sCell, string eCell, BorderStyles borderWeight, bool left, bool bottom, bool right, bool top)
        {
            XlBorderWeight BorderWeight = GetBorderWight(borderWeight);
            Microsoft.Office.Interop.Excel.Range objRange = objSheet.Range[sCell, eCell];
            if (bottom)
            {
                objRange.Borders[XlBordersIndex.xlEdgeBottom].Weight = BorderWeight;
            }
            if (right)
            {
                objRange.Borders[XlBordersIndex.xlEdgeRight].Weight = BorderWeight;
            }
            if (top)
            {
                objRange.Borders[XlBordersIndex.xlEdgeTop].Weight = BorderWeight;
            }
            if (left)
            {
                objRange.Borders[XlBordersIndex.xlEdgeLeft].Weight = BorderWeight;
            }
        }

        public override object GetCellsValue(string stCell, string endCell)
        {
            // Returns a scalar for a single cell and a 1-based object[,] for a larger block, so
            // callers must handle both shapes.
            return objSheet.Range[stCell, endCell].Value2;
        }

        public override void SetCellValue(object value, string cell)
        {
            // Sets the raw value of the addressed cell. A multi-cell address would put the same
            // value in every cell.
            objSheet.Range[cell].Value2 = value;
        }

        public override void SetCellFormula(string formula, string cell)
        {
            // Formula takes English A1-style syntax, for example "=SUM(B2:B9)".
            objSheet.Range[cell].Formula = formula;
        }

        public override void SetCellsFont(string startCell, string endCell, string font, int size, bool bold, bool italic, string hexFontColor, string hexForeColor)
        {
            // Applies the font name, size, bold and italic settings to every cell in the block.
            _excel::Range objFont = objSheet.Range[startCell, endCell];
            objFont.Font.Name = font;
            objFont.Font.Size = size;
            objFont.Font.Bold = bold;
            objFont.Font.Italic = italic;
        }

        public override void CopyRangeFromTo(string fromStartCell, string fromEndCell, string toStartCell)
        {
            // Works through the clipboard. Pasting at the single target cell fills a block the
            // size of the source, keeping values, formats and the source theme.
            objSheet.Range[fromStartCell, fromEndCell].Copy();
            objSheet.Range[toStartCell].PasteSpecial(XlPasteType.xlPasteAllUsingSourceTheme, XlPasteSpecialOperation.xlPasteSpecialOperationNone, Type.Missing, Type.Missing);
        }

        public override void SetRowHeight(string cell, int height)
        {
            objSheet.Range[cell].RowHeight = height;
        }

        public override void SetColumnWidth(string cell, int width)
        {
            objSheet.Range[cell].ColumnWidth = width;
        }

        public override void CreateRows(object[,] rowsColumns, string startCell)
        {
            // Resizes from startCell to the array's shape, so a 3x4 array at "A2" fills A2:D4.
            // Values land by position, so the array's first element goes to startCell.
            _excel::Range rgColumns = objSheet.Range[startCell].Resize[rowsColumns.GetLength(0), rowsColumns.GetLength(1)];

            // Every written row is set to 13 points high before the values are filled in.
            rgColumns.RowHeight = 13;
            rgColumns.Value = rowsColumns;
        }

        /// <summary>
        /// Sets a manual page break at the given 1-based row, using that row's cell in column A.
        /// </summary>
        public override void SetPageBreak(int rowIndex)
        {
            ((_excel::Range)objSheet.Cells[rowIndex, 1]).PageBreak = (int)Microsoft.Office.Interop.Excel.XlPageBreak.xlPageBreakManual;
        }

        public override void SetProjectInformationTags(Dictionary<string, string> tagsToReplace)
        {
            // Each of the six header and footer sections of the current sheet goes through
            // ReplaceTags, so a placeholder is filled wherever it appears.
            objSheet.PageSetup.LeftHeader = ReplaceTags(objSheet.PageSetup.LeftHeader, tagsToReplace);
            objSheet.PageSetup.CenterHeader = ReplaceTags(objSheet.PageSetup.CenterHeader, tagsToReplace);
            objSheet.PageSetup.RightHeader = ReplaceTags(objSheet.PageSetup.RightHeader, tagsToReplace);
            objSheet.PageSetup.LeftFooter = ReplaceTags(objSheet.PageSetup.LeftFooter, tagsToReplace);
            objSheet.PageSetup.CenterFooter = ReplaceTags(objSheet.PageSetup.CenterFooter, tagsToReplace);
            objSheet.PageSetup.RightFooter = ReplaceTags(objSheet.PageSetup.RightFooter, tagsToReplace);
        }

        public override void SetPagePrintArea(string startCell, string endCell)
        {
            // Builds an A1-style range; for example, "A1" and "H40" give "A1:H40".
            string endPrintArea = startCell + ":" + endCell;
            objSheet.PageSetup.PrintArea = endPrintArea;
        }
        #endregion
        #region private methods
        /// <summary>
        /// Releases from the innermost object outwards: sheet, sheet collection, workbook, workbook
        /// collection, then application. Each field is cleared, so OpenReport's null check starts
        /// over.
        /// </summary>
        void ReleaseComObjects()
        {
            Style = null;

            ReleaseObject(objSheet);
            objSheet = null;

            ReleaseObject(objSheets);
            objSheets = null;

            ReleaseObject(objBook);
            objBook = null;

            ReleaseObject(objBooks);
            objBooks = null;

            ReleaseObject(objApp);
            objApp = null;
        }

        /// <summary>
        /// A forced garbage collection runs after every release, whether it succeeded or not, so
        /// unreachable COM wrappers can be finalised. A release error propagates to the caller of
        /// CloseExcel.
        /// </summary>
        void ReleaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                throw ex;
            }
            finally
            {
                GC.Collect();
            }
        }

        string ReplaceTags(string Text, Dictionary<string, string> tagsToReplace)
        {
            // The Any check skips all work when no key occurs in the text. Keys are replaced in
            // dictionary order on the updated text, so a replacement containing a later key is
            // replaced too. For example, "{P} report" with {P} mapped to "Alpha" gives "Alpha
            // report".
            if (tagsToReplace.Keys.Any(key => Text.Contains(key)))
            {
                foreach (string key in tagsToReplace.Keys.ToList())
                {
                    if (Text.Contains(key))
                    {
                        string newText = tagsToReplace[key];
                        Text = Text.Replace(key, newText);
                    }
                }
            }

            return Text;
        }

        Microsoft.Office.Interop.Excel.XlBorderWeight GetBorderWight(BorderStyles bs)
        {
            // Any style outside the four handled cases falls back to a thin border.
            switch (bs)
            {
                case BorderStyles.Hairline:
                    return Microsoft.Office.Interop.Excel.XlBorderWeight.xlHairline;
                case BorderStyles.Medium:
                    return Microsoft.Office.Interop.Excel.XlBorderWeight.xlMedium;
                case BorderStyles.Thick:
                    return Microsoft.Office.Interop.Excel.XlBorderWeight.xlThick;
                case BorderStyles.Thin:
                    return Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin;
            }
            return Microsoft.Office.Interop.Excel.XlBorderWeight.xlThin;
        }

        /// <summary>
        /// Dropdowns, tables and header font changes are not offered by this generator; these three
        /// calls always throw NotSupportedException.
        /// </summary>
        public override void SetCellDropdownValue(string cell, string value) => throw new NotSupportedException();

        public override void SetTableRange(string tableName, string tableRange)
        {
            throw new NotSupportedException();
        }

        public override void ChangeHeaderFontStyles(string startCell, string endCell, string fontName, string textColour, string foreColour)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
