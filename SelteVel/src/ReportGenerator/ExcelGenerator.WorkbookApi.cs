/*
 * Declares the operations an Excel report writer has to provide. These cover creating a workbook,
 * either blank or from a template, with the new sheet's index returned through an out parameter.
 * They also cover writing tables, images, single cells, extra header columns and formulas into
 * named sheets, translating between column indexes, letters and row numbers, reading and setting
 * column widths and borders, and saving. Cols, Rows and Lengths can be read by any caller in the
 * assembly, but only this base class can assign them.
 */
using BridaNex;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace SelteVel.ReportGenerator
{
    internal abstract class ExcelGenerator
    {
        //abstract
        internal abstract void CreateBlankWorkBook(string fullFileName, string wbName, string WsName, out int WsIndex);
        /// <summary>
        /// Takes a template file name and a count as well as the names used by the blank variant,
        /// and hands back the index of the worksheet through WsIndex.
        /// </summary>
        internal abstract void CreateBlankWorkBook_OfTemplate(string fileName, string tempfileName, string wbName, string WsName, int psCnt, out int WsIndex);
        internal abstract int AddDataToSheet(string sheetname, DataTable dt, bool autoFit, int forceColWidths, List<int> excludecols, int rowIndexStart, int colIndexStart, bool withHeader, bool isData);
        internal abstract void AddImageToSheet(string sheetname, string filename, int colIndexStart, int rowIndexStart);
        internal abstract int AddCellsToSheet_FromDataTable(string sheetname, DataTable dt, bool autoFit, int forceColWidths, bool isHeaderColNames, List<int> exludeCols, int rowIndexStart, int colIndexStart);
        /// <summary>
        /// Receives one list of sources per column, together with a page count and a row distance
        /// that control how the columns are laid out.
        /// </summary>
        internal abstract int AddCellsToSheet_FromDataSourceArray(string sheetname, List<XSource>[] xsource_colarr, int totalPages, int rowDistance, bool autoFit, int forceColWidths, int rowIndexStart, int colIndexStart);
        internal abstract int AddCellToSheet_OfList_ExtraHeadersCol(string sheetName, Dictionary<string, Color> extraCols, int colCntToFill, int rowIndexStart, int colIndexStart);
        internal abstract string GetColNameFromIndex(int columnIndex);
        internal abstract string GetColIndexForSum(string sheetname, string startColName, string endColName, string rowName, List<dCell> cells_dcells);
        internal abstract string GetColIndexNameForLetters(string sheetname, string startColName, int inc);
        internal abstract string GetROWIndexNameForNumbers(string sheetname, string startRName, int inc);
        internal abstract int AddFormulaeToSheet(string sheetname, string columnLetters, int rowindexstarts, int rowindexstarte, string formula);
        internal abstract int SaveWorkbook();
        internal abstract void BufferWorkBookReserve(int cols, int rows, long lengths);
        internal abstract float GetColumnWidthInCharacters(string sheetname, string colname, out float colWidth, out float colPix);
        internal abstract int SetColumnWidthInCharacters(string sheetname, string colname, float width);
        internal abstract void SetCellBorders(CellBorderM cellBorderS);

        #region Property

        /// <summary>
        /// The setters are private to this abstract class, so derived generators can read these
        /// values but cannot assign them.
        /// </summary>
        internal int Cols { get; private set; }
        internal int Rows { get; private set; }
        internal long Lengths { get; private set; }

        #endregion
    }
}
