// Stand-in for Microsoft.Office.Interop.Excel (the Excel primary interop assembly, not served):
// the interfaces, members and enums that SelteVel's InteropGenerator calls. Interfaces only, as in
// the real assembly; an Application object can only come from an installed Excel through COM.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }
        bool DisplayAlerts { get; set; }
        bool ScreenUpdating { get; set; }
        bool Interactive { get; set; }
        void Quit();
    }

    public interface Workbooks : IEnumerable
    {
        Workbook Open(object Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null);
        void Close();
    }

    public interface _Workbook
    {
        Sheets Worksheets { get; }
        Sheets Sheets { get; }
        void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null);
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    public interface Workbook : _Workbook
    {
    }

    public interface Sheets : IEnumerable
    {
        /// <summary>A sheet by its 1-based position or its name.</summary>
        object this[object Index] { get; }
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        /// <summary>The cells between two corners: Range["A1"] or Range["A1", "C3"].</summary>
        Range Range { get; }
        Range Cells { get; }
        PageSetup PageSetup { get; }
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null);
    }

    public interface Worksheet : _Worksheet
    {
    }

    public interface Range : IEnumerable
    {
        /// <summary>A cell or block: [cell] or [first, last], or [row, column] of Cells.</summary>
        Range this[object Cell1, object Cell2 = null] { get; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        /// <summary>The block of the given rows and columns that starts at this range: Resize[rows, columns].</summary>
        Range Resize { get; }
        int Count { get; }
        int Column { get; }
        dynamic Value { get; set; }
        dynamic Value2 { get; set; }
        object Formula { get; set; }
        object MergeCells { get; set; }
        object HorizontalAlignment { get; set; }
        object VerticalAlignment { get; set; }
        object RowHeight { get; set; }
        object ColumnWidth { get; set; }
        object PageBreak { get; set; }
        Borders Borders { get; }
        Style Style { get; set; }
        Font Font { get; }
        object Copy(object Destination = null);
        object PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone,
            object SkipBlanks = null, object Transpose = null);
        Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null);
    }

    public interface Borders : IEnumerable
    {
        Border this[XlBordersIndex Index] { get; }
    }

    public interface Border
    {
        object Weight { get; set; }
    }

    public interface Style
    {
        Font Font { get; }
    }

    public interface Font
    {
        object Name { get; set; }
        object Size { get; set; }
        object Bold { get; set; }
        object Italic { get; set; }
    }

    public interface PageSetup
    {
        string LeftHeader { get; set; }
        string CenterHeader { get; set; }
        string RightHeader { get; set; }
        string LeftFooter { get; set; }
        string CenterFooter { get; set; }
        string RightFooter { get; set; }
        string PrintArea { get; set; }
    }

    /// <summary>
    /// These enums carry only some of the members of Excel's real enumerations, such as just the
    /// four outer edges in XlBordersIndex, though each value given matches Excel's constant.
    /// </summary>
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlOpenXMLWorkbook = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }
    public enum XlFixedFormatQuality { xlQualityStandard = 0, xlQualityMinimum = 1 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignJustify = -4130, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignJustify = -4130, xlVAlignTop = -4160 }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlThick = 4, xlMedium = -4138 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10 }
    public enum XlFindLookIn { xlFormulas = -4123, xlComments = -4144, xlValues = -4163 }
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }
    public enum XlPasteType { xlPasteAll = -4104, xlPasteAllUsingSourceTheme = 13 }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
    public enum XlPageBreak { xlPageBreakManual = -4135, xlPageBreakNone = -4142 }
}
