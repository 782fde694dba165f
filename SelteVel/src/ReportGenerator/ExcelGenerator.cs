/*
 * Defines the Excel side of IReportGenerator as an abstract base that concrete generators
 * subclass, separate from the CSV path. Members marked abstract must be supplied by every
 * subclass, while the virtual ones have empty bodies or fixed default returns, so a subclass
 * overrides only the features it supports and other calls do nothing. Every construction first
 * runs a shared column-name setup in ReportHelper. The class derives from MarshalByRefObject with
 * an infinite lease, so an instance can be used by reference across an AppDomain boundary without
 * expiring.
 */
using System;
using System.Collections.Generic;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// MarshalByRefObject lets callers in another AppDomain hold a proxy to one shared instance
    /// rather than a copy.
    /// </summary>
    public abstract class ExcelGenerator : MarshalByRefObject, IReportGenerator
    {
        public abstract string
            FileType
        { get; }

        public abstract void SaveReport(string ReportPath);

        public abstract void OpenReport(string TemplatePath, string ReportPath);

        protected ExcelGenerator()
        {
            // Runs before any subclass constructor body, so column-name lookups in ReportHelper
            // are populated before the subclass uses them; the argument is passed as given.
            BridaNex.ReportHelper.PopulateColumnNameDictionaries(701);
        }

        /// <summary>
        /// Alignment and border properties are abstract, so each subclass decides where these
        /// styles are stored.
        /// </summary>
        public abstract VerticalStyles VerticalAlign { get; set; }
        public abstract HorizontalStyles HorizontalAlign { get; set; }
        public abstract BorderStyles BorderWeight { get; set; }

        public abstract void CloseExcel();

        public abstract void GetSheet(int index);

        public abstract string GetCurrentSheetName();

        public abstract int GetSheetColumnNumber();

        public abstract void Merge(string startCell, string endCell);

        /// <summary>
        /// The sumOfCells flag is the only difference from the overload below.
        /// </summary>
        public abstract void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn, bool sumOfCells);

        public abstract void MergeAndGroupCellsBasedOn(List<string> baseColumnsIndex, string startCell, string endCell, string lastColumn);

        public abstract void MergeAndGroupCells(string startCell, string endCell, string lastColumn);

        /// <summary>
        /// The colour defaults to the hex string "FF000000" when the caller passes none.
        /// </summary>
        public abstract void DrawBorderLine(string sCell, string eCell, BorderStyles borderWeight, string borderColor = "FF000000");

        /// <summary>
        /// The flags come in the order left, bottom, right, top, which differs from
        /// DrawBorderLineRowOrColumn's left, right, bottom, top, so positional arguments are not
        /// interchangeable.
        /// </summary>
        public abstract void DrawBorderLine(string sCell, string eCell, BorderStyles borderWeight, bool left, bool bottom, bool right = false, bool top = false);

        /// <summary>
        /// Returns object, so callers must cast to whatever shape the subclass produces for a
        /// single cell or a range.
        /// </summary>
        public abstract object GetCellsValue(string stCell, string endCell);

        public override object InitializeLifetimeService()
        {
            // A null lease tells .NET Remoting the remote object never expires, so a proxy stays
            // valid for the life of the AppDomain.
            return null;
        }

        /// <summary>
        /// set the border outline colour
        /// </summary>
        public virtual void SetBorderColor(uint borderColorIndex)
        {
        }

        /// <summary>
        /// These get-only auto-properties are never assigned in this class, so unless a subclass
        /// overrides them, integers read 0 and letters read null.
        /// </summary>
        public virtual int StartRowIndex
        {
            get;
        }

        public virtual int CurrentRowIndex
        {
            get;
        }

        public virtual int StartColumnIndex
        {
            get;
        }

        public virtual string StartColumnLetter
        { get; }

        public virtual int PreviousRowIndex
        {
            get;
        }

        public virtual void SetEndColumnInfo(int columnName)
        {
        }

        public virtual int EndColumnIndex
        {
            get;
        }

        public virtual string EndColumnLetter
        { get; }

        /// <summary>
        /// Unlike the position properties this has a setter, but it starts as null until set by a
        /// caller or subclass.
        /// </summary>
        public virtual Dictionary<int, BridaNex.ColumnInfo> HeaderRow
        {
            get; set;
        }   // header row data with cell formats for Excel

        public virtual void CreateHeaderRow(List<BridaNex.ColumnInfo> columnInfos, int endColumnName)
        {
        }

        public virtual void AddColumnsToHide(HashSet<int> columnsToHide)
        {
        }

        public virtual void SetupNewSheet(int sheetNo, int startColumnIndex = 0)
        {
        }

        /// <summary>
        /// The base returns an empty string for any index, so callers should treat empty as "no
        /// name available".
        /// </summary>
        public virtual string GetSheetName(int index)
        {
            return string.Empty;
        }

        public virtual void StartCurrentDataRow(CellFormatM cellFormat = null)
        {
        }

        /// <summary>
        /// The defaults of -1 for numberFormatId, an empty text colour and None alignments signal
        /// "not specified" to overriding implementations; the base ignores all arguments.
        /// </summary>
        public virtual void AddDataToColumn(int columnName, Object cellValue, CellFormatM cellFormat = null, CellBorder cellBorder = CellBorder.None, int numberFormatId = -1, string textColor = "", VerticalStyles verticalAlign = VerticalStyles.None, HorizontalStyles horizontalAlign = HorizontalStyles.None)
        {
        }

        public virtual void AppendCurrentDataRow()
        {
        }

        public virtual void InsertEmptyDataRow(int rowCount = 1)
        {
        }

        public virtual void StartDataRowWithOutCellFormat()
        {
        }

        /// <summary>
        /// Create a new sheet
        /// </summary>
        /// <param name="printAreaStartCol">start column</param>
        /// <param name="printAreaEndCol">end column</param>
        /// <param name="tagsToReplaceByValue">If we have any tag found, we'll need it's key and value. in dictionary.<m>For example</m> 
        /// key = {{PROJECT_NAME}}, value = ProjectName
        /// </param>

        public virtual void CreateSheet(string printAreaStartCol, string printAreaEndCol, Dictionary<string, string> tagsToReplaceByValue = null)
        {
        }

        /// <summary>
        /// This list-based overload is optional, while the two-dimensional array overload further
        /// down is abstract and must exist in every subclass.
        /// </summary>
        public virtual void CreateRows(List<RowM> rows, string startCell)
        {
        }

        public virtual void AddOutlineBorder(int startColNo, int startRowNo, int endColNo, int endRowNo, BorderStyles borderStyles = BorderStyles.Thin)
        {
        }

        public virtual void DeleteUnusedSheets(params int[] indexesOfUsedSheets)
        {
        }

        public virtual void ReOrderSheets(params int[] indexesOfSheets)
        {
        }

        /// <summary>
        /// A result of -1 means no sheet was created, which is all a subclass that does not
        /// override this can return.
        /// </summary>
        public virtual int DuplicateSheet(string sheetName, string duplicateSheetName)
        {
            return -1;
        }

        /// <summary>
        /// The border style only matters when drawOutline is true in implementations that honour
        /// it; it defaults to Thin.
        /// </summary>
        public virtual void MergeCells(int startColumnName, int startRowIndex, int endColumnName, int endRowIndex, bool drawOutline = false, BorderStyles borderStyles = BorderStyles.Thin)
        {
        }

        public virtual void MergePrintAreaCells(int startRowIndex, int endRowIndex, bool drawOutline = false, BorderStyles borderStyles = BorderStyles.Thin)
        {
        }

        public virtual void DrawBorderLineRowOrColumn(string stCell, string endCell, BorderStyles borderWeight, bool left, bool right, bool bottom, bool top)
        {
        }

        public virtual string GetCellPatternFill(string cell)
        {
            return "";
        }

        public virtual void InsertFont(string name, int size, bool bold, bool italic, string hexColor = "")
        {
        }

        public virtual void HideColumnsByName(HashSet<int> columnNamesToHide, bool clearCellContents = false, int startRow = 0)
        {
        }

        public virtual void HideColumnsByIndex(HashSet<int> columnsToHide, bool clearCellContents = false, int startRow = 0)
        {
        }

        /// <summary>
        /// The base returns format ID 0 whatever the arguments; the uint result is meant to be
        /// passed as formatID to SetConditionalFormatting.
        /// </summary>
        public virtual uint CreateDifferentialFormats(string fontHexColor = "", string hexForeColor = "", bool bold = false, bool italic = false, uint noFormatID = 0, string formatCode = "General")
        {
            return 0;
        }

        /// <summary>
        /// The rule type comes from the Open XML SDK's ConditionalFormatValues enumeration, and the
        /// rule applies to the cell range given in sqRef.
        /// </summary>
        public virtual void SetConditionalFormatting(string sqRef, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues type, uint formatID, string formulaText)
        {
        }

        public abstract void CopyRangeFromTo(string fromStartCell, string fromEndCell, string toStartCell);

        public abstract void SetRowHeight(string cell, int height);

        public abstract void SetColumnWidth(string cell, int width);

        public virtual void SetPagePrintTitles(int startRowIndex, int endRowIndex)
        {
        }

        /// <summary>
        /// Values are given as a row-by-column array written from startCell onward.
        /// </summary>
        public abstract void CreateRows(object[,] values, string startCell);

        /// <summary>
        /// Defaults to 1 for any column letter, so a subclass that does not override this starts
        /// writing at the first row.
        /// </summary>
        public virtual int GetStartingRowNumber(string startColLetter = "A")
        {
            return 1;
        }

        /// <summary>
        /// Returns 0 for any path unless overridden.
        /// </summary>
        public virtual int GetTemplateVersion(string templatePath)
        {
            return 0;
        }

        public abstract void SetPageBreak(int rowIndex);

        public abstract void SetProjectInformationTags(Dictionary<string, string> tagsToReplace);

        public abstract void SetPagePrintArea(string startCell, string endCell);

        /// <summary>
        /// Create pie chart at provided sheet
        /// </summary>

        public virtual void CreatePieChart(string chartTitle, bool isFormula, Dictionary<string, string> dataByLegendKey, int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
        }

        public virtual void ChangeRowsHeight(List<int> rowIndexes, int rowHeight)
        {
        }

        public abstract void ChangeHeaderFontStyles(string startCell, string endCell, string fontName, string textColour, string foreColour);

        /// <summary>
        /// Change default font style
        /// </summary>
        /// <param name="fontName">Font name</param>
        public virtual void SetDefaultFont(string fontName)
        {
        }

        /// <summary>
        /// The value is passed as object, so each subclass decides how to store numbers, text and
        /// other types in the cell.
        /// </summary>
        public abstract void SetCellValue(Object value, string cell);

        public abstract void SetCellFormula(string formula, string cell);

        public abstract void SetCellsFont(string startCell, string endCell, string font, int size, bool bold, bool italic, string hexFontColor = "FF000000", string hexForeColor = "");

        public abstract void SetCellDropdownValue(string cell, string value);

        public abstract void SetTableRange(string tableName, string tableRange);
    }
}
