/*
 * Builds Excel reports with the Open XML SDK by copying a template workbook to the report path and
 * reopening the copy for editing. OpenReport must run first: it binds wbPart, the stylesheet
 * collections and the number-format map that the other members use. GetSheet then selects a
 * worksheet and binds mergeCells, which Merge appends to. SaveReport saves the stylesheet and
 * hands off to CloseExcel, which disposes the package and clears the workbook and sheet fields.
 * The alignment and border-weight properties keep this generator's own enums and the matching Open
 * XML values in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BridaNex;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// This class is responsible for creating Excel documents.
    /// </summary>
    internal partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// Set by OpenReport and cleared by CloseExcel, so sheet and save members work only between
        /// those two calls.
        /// </summary>
        private WorkbookPart wbPart = null;
        private Worksheet currentWkSheet = null;
        private Sheet currentSheet = null;
        private SpreadsheetDocument document = null;
        /// <summary>
        /// Belongs to the worksheet chosen by the last GetSheet call, so Merge writes into
        /// whichever sheet was selected most recently.
        /// </summary>
        private MergeCells mergeCells;
        private Stylesheet styleSheet = null;
        private RowM dataRow;
        private List<RowM> allDataRows;
        private BorderStyles bs = BorderStyles.Thin;
        Borders borders;
        private Fonts fonts;
        private Fills fills;
        private CellStyleFormats cellStyleFormats;
        private List<CellFormatM> cellFormatMs;
        private CellFormats cellFormats;
        private CellStyles cellStyles;
        private DifferentialFormats differentialFormats;
        private TableStyles tableStyles;
        private VerticalStyles vs;
        private HorizontalStyles hs;
        private uint yellowFill;
        private uint fullBrdrIndx;
        private uint leftMostBrdrIndx;
        private uint rightMostBrdrIndx;
        private uint topMostBrdrIndx;
        private uint bottomMostBrdrIndx;
        private uint topBrdrIndx;
        private uint bottomBrdrIndx;
        private uint rightBrdrIndx;
        private uint leftBrdrIndx;
        private uint topBottomBrdrIndx;
        private uint leftRightBrdrIndx;
        private uint topLeftBrdrIndx;
        private uint topRightBrdrIndx;
        private uint bottomLeftBrdrIndx;
        private uint bottomRightBrdrIndx;
        private int startRowIndex;
        private int currentRowIndex;
        private ColumnInfo startColumnInfo;
        private int startColumnIndex;
        private ColumnInfo endColumnInfo;
        /// <summary>
        /// Maps each custom format code to the id this generator uses for it. Ids from 164 upward
        /// are the custom range in SpreadsheetML, because lower ids are built-in formats.
        /// </summary>
        Dictionary<string, int> numberFormats =
                    new Dictionary<string, int>
                {
                    { "0.0", 167},
                    { "0.0%", 168},
                    { "0.000", 169},
                    { "£#,###", 170}
                };
        /// <summary>
        /// Maps a generator id from numberFormats to the id the format really has in the open
        /// workbook's stylesheet. It is rebuilt by each OpenReport call and stays empty when the
        /// template's NumberingFormats element exists but has no children.
        /// </summary>
        Dictionary<int, int> numberFormatMap = new Dictionary<int, int>();
        /// <summary>
        /// Compares keys without regard to case, so "Total" and "TOTAL" share one entry. It is
        /// cleared on each OpenReport.
        /// </summary>
        private Dictionary<string, int> sharedStringcodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        public override string FileType
        {
            get
            {
                // The extension is given without a leading dot.
                return "xlsx";
            }
        }

        public override void SaveReport(string ReportPath)
        {
            // Requires a prior OpenReport, since wbPart is dereferenced here. Any extension list
            // in the stylesheet is removed before the save.
            if (wbPart.WorkbookStylesPart.Stylesheet.Descendants<StylesheetExtensionList>().Any())
            {
                wbPart.WorkbookStylesPart.Stylesheet.RemoveAllChildren<StylesheetExtensionList>();
            }

            // The stylesheet is saved before CloseExcel disposes the package, so style changes are
            // written back with the rest of the workbook.
            styleSheet.Save();
            CloseExcel();
        }

        public override void OpenReport(string TemplatePath, string ReportPath)
        {
            try
            {
                // A missing template is reported by file name only, not by full path.
                if (!System.IO.File.Exists(TemplatePath))
                {
                    throw new Exception("Report template " + System.IO.Path.GetFileName(TemplatePath) + " could not be found");
                }
                    // The template is opened read-only, so it is never changed. A new package of
                    // the same document type is created at ReportPath, and its parts are replaced
                    // by the template's parts.
                    SpreadsheetDocument templateDocument = SpreadsheetDocument.Open(TemplatePath, false);

                    try
                    {
                        document = SpreadsheetDocument.Create(ReportPath, templateDocument.DocumentType);
                    }
                    catch (Exception)
                    {
                        // The template is disposed before rethrowing, so a failed Create does not
                        // leave the template file open.
                        templateDocument.Dispose();
                        throw;
                    }

                    // The new package's own parts are deleted first, so only the template's parts
                    // remain in the copy.
                    document.DeleteParts<OpenXmlPart>(document.GetPartsOfType<OpenXmlPart>());

                    foreach (OpenXmlPart openXmlPart in templateDocument.GetPartsOfType<OpenXmlPart>())
                    {
                        document.AddPart<OpenXmlPart>(openXmlPart);
                    }

                    // The copy is saved and closed, then reopened in editable mode. From here on,
                    // every change goes to the report file, not the template.
                    document.WorkbookPart.Workbook.Save();
                    document.Dispose();

                    templateDocument.Dispose();

                    this.document = SpreadsheetDocument.Open(ReportPath, true);
                    this.sharedStringcodes.Clear();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            this.wbPart = this.document.WorkbookPart;
            // Per-report state is reset here, so formats mapped for an earlier report do not carry
            // over.
            cellFormatMs.Clear();
            numberFormatMap.Clear();
            if (this.wbPart != null)
            {
                // if the style sheet doesn't exist create one else reuse
                #region if (this.wbPart.WorkbookStylesPart.Stylesheet == null)

                if (this.wbPart.WorkbookStylesPart.Stylesheet == null)
                {
                    borders = new Borders();
                    styleSheet = new Stylesheet();
                    styleSheet.Append(fonts);
                    styleSheet.Append(fills);
                    styleSheet.Append(this.borders);
                    styleSheet.Append(cellStyleFormats);
                    styleSheet.Append(cellFormats);
                    styleSheet.Append(cellStyles);
                    styleSheet.Append(differentialFormats);
                    styleSheet.Append(tableStyles);

                    this.wbPart.WorkbookStylesPart.Stylesheet = styleSheet;
                }
                else
                {
                    // An existing stylesheet is reused as it stands. The checks below fill in only
                    // the sections it lacks.
                    styleSheet = this.wbPart.WorkbookStylesPart.Stylesheet;
                }

                #endregion
                //Get the number format if it exists
                if (styleSheet.NumberingFormats == null)
                {
                    // With no NumberingFormats element, each code is added under its own generator
                    // id, so the map is identity, for example 167 to 167.
                    styleSheet.NumberingFormats = new NumberingFormats();
                    foreach (KeyValuePair<string, int> kv in numberFormats)
                    {
                        NumberingFormat numFormat = new NumberingFormat()
                        {
                            NumberFormatId = Convert.ToUInt32(kv.Value),
                            FormatCode = kv.Key
                        };
                        styleSheet.NumberingFormats.Append(numFormat);
                        numberFormatMap[kv.Value] = kv.Value;
                    }
                }
                else if(styleSheet.NumberingFormats.HasChildren)
                {
                    // The search starts at 164 so new ids stay in the custom range even when the
                    // template has no custom format above it.
                    int maxId = 164;
                    // A copy, so the generator's own list stays whole for its next report.
                    var formatsToAdd = new Dictionary<string, int>(numberFormats);
                    foreach (NumberingFormat numFormat in styleSheet.NumberingFormats.ChildElements.Cast<NumberingFormat>().ToList())
                    {
                        // The highest id in the template is tracked so new formats get ids after
                        // it. For example, a template with 164 "0.0" and 165 "#,##0.00" ends with
                        // maxId 165 and maps 167 to 164.
                        int val = System.Convert.ToInt32(numFormat.NumberFormatId.Value);
                        if (val > maxId)
                        {
                            maxId = val;
                        }

                        if (formatsToAdd.ContainsKey(numFormat.FormatCode))
                        {
                            // The template's first format with this code is used, and the code is
                            // not added again.
                            numberFormatMap.Add(formatsToAdd[numFormat.FormatCode], val);
                            formatsToAdd.Remove(numFormat.FormatCode);
                        }
                       
                    }

                    // Only codes not found in the template remain in formatsToAdd at this point,
                    // because matched codes were removed in the loop above.
                    foreach (KeyValuePair<string, int> kv in formatsToAdd)
                    {
                        // Continuing that example, the three codes left in formatsToAdd get 166,
                        // 167 and 168, and each generator id maps to its new id.
                        int numID = ++maxId;
                        NumberingFormat numFormat = new NumberingFormat()
                        {
                            NumberFormatId = Convert.ToUInt32(numID),
                            FormatCode = kv.Key
                        };
                        styleSheet.NumberingFormats.Append(numFormat);
                        numberFormatMap[kv.Value] = numID;
                    }
                }

                #region if (this.styleSheet.Fonts== null)

                // Each section below is taken from the stylesheet when present, or created and
                // appended when absent. Either way, the field points at the element inside the
                // stylesheet, so later appends through the field change the saved styles.
                if (styleSheet.Fonts == null)
                {
                    fonts = new Fonts();
                    styleSheet.Append(fonts);
                }
                else
                {
                    fonts = styleSheet.Fonts;
                }

                #endregion

                #region if (this.styleSheet.Fills == null)

                if (styleSheet.Fills == null)
                {
                    fills = new Fills();
                    styleSheet.Append(fills);
                }
                else
                {
                    fills = styleSheet.Fills;
                }

                #endregion

                #region if (this.styleSheet.Borders== null)

                if (styleSheet.Borders == null)
                {
                    borders = new Borders();
                    styleSheet.Append(borders);
                }
                else
                {
                    borders = styleSheet.Borders;
                }

                #endregion

                #region if (this.styleSheet.CellStyleFormats == null)

                if (styleSheet.CellStyleFormats == null)
                {
                    cellStyleFormats = new CellStyleFormats();
                    styleSheet.Append(cellStyleFormats);
                }
                else
                {
                    cellStyleFormats = styleSheet.CellStyleFormats;
                }

                #endregion

                #region if (this.styleSheet.CellFormats== null)

                if (styleSheet.CellFormats == null)
                {
                    cellFormats = new CellFormats();
                    styleSheet.Append(cellFormats);
                }
                else
                {
                    cellFormats = styleSheet.CellFormats;
                }

                #endregion

                #region if (this.styleSheet.CellStyles == null)

                if (styleSheet.CellStyles == null)
                {
                    cellStyles = new CellStyles();
                    styleSheet.Append(cellStyles);
                }
                else
                {
                    cellStyles = styleSheet.CellStyles;
                }

                #endregion

                #region if (this.styleSheet.DifferentialFormats == null)

                if (styleSheet.DifferentialFormats == null)
                {
                    differentialFormats = new DifferentialFormats();
                    styleSheet.Append(differentialFormats);
                }
                else
                {
                    differentialFormats = styleSheet.DifferentialFormats;
                }

                #endregion

                #region if (this.styleSheet.TableStyles == null)

                if (styleSheet.TableStyles == null)
                {
                    tableStyles = new TableStyles();
                    styleSheet.Append(tableStyles);
                }
                else
                {
                    tableStyles = styleSheet.TableStyles;
                }

                #endregion

                // BorderWeight is set before AddBorderStyles runs, so borderStyleVal is Medium
                // during that call and stays Medium afterwards.
                BorderWeight = BorderStyles.Medium;
                AddBorderStyles("FF000000");
                AddFills();

            }
        }

        /// <summary>
        /// Close the currently opened excel(s)
        /// </summary>
        public override void CloseExcel()
        {
            try
            {
                // Disposing the package writes an editable document back to disk. Any exception
                // from the dispose is swallowed.
                if (document != null)
                {
                    document.Dispose();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // These fields are cleared even when the dispose fails, so a new OpenReport is
                // needed before sheet or save members are used again.
                this.wbPart = null;
                this.currentSheet = null;
                this.currentWkSheet = null;
            }
        }


        #region Border Helper members

        UInt32Value bColorIndex = 64U;
        #endregion
        private List<Tuple<int, int, int, int, BorderStyles>> cellsToDrawBorderOutline = new List<Tuple<int, int, int, int, BorderStyles>>();
        HashSet<int> columnNamesToHide = new HashSet<int>();
        /// <summary>
        /// The default border weight is Thin and both alignments default to Center. The style
        /// collections created here are replaced by the ones bound in OpenReport.
        /// </summary>
        public OpenXmlGenerator() : base()
        {
            borders = new Borders();
            fonts = new Fonts();
            fills = new Fills();
            cellFormats = new CellFormats();
            cellStyleFormats = new CellStyleFormats();
            differentialFormats = new DifferentialFormats();
            tableStyles = new TableStyles();
            borderStyleVal = BorderStyleValues.Thin;
            verticalStyleVal = VerticalAlignmentValues.Center;
            horizontalStyleVal = HorizontalAlignmentValues.Center;
            vs = VerticalStyles.Center;
            hs = HorizontalStyles.Center;
            cellFormatMs = new List<CellFormatM>();
        }

        #region Enums as Properties

        VerticalAlignmentValues verticalStyleVal;
        public override VerticalStyles VerticalAlign
        {
            get
            {
                return vs;
            }
            set
            {
                vs = value;
                // Values outside the four cases update vs but leave verticalStyleVal at its
                // previous value.
                switch (vs)
                {
                    case VerticalStyles.Bottom:
                        verticalStyleVal = VerticalAlignmentValues.Bottom;
                        break;
                    case VerticalStyles.Center:
                        verticalStyleVal = VerticalAlignmentValues.Center;
                        break;
                    case VerticalStyles.Justify:
                        verticalStyleVal = VerticalAlignmentValues.Justify;
                        break;
                    case VerticalStyles.Top:
                        verticalStyleVal = VerticalAlignmentValues.Top;
                        break;
                }
            }
        }
        HorizontalAlignmentValues horizontalStyleVal;
        public override HorizontalStyles HorizontalAlign
        {
            get
            {
                return hs;
            }
            set
            {
                hs = value;
                // Values outside the four cases update hs but leave horizontalStyleVal at its
                // previous value.
                switch (hs)
                {
                    case HorizontalStyles.Left:
                        horizontalStyleVal = HorizontalAlignmentValues.Left;
                        break;
                    case HorizontalStyles.Right:
                        horizontalStyleVal = HorizontalAlignmentValues.Right;
                        break;
                    case HorizontalStyles.Center:
                        horizontalStyleVal = HorizontalAlignmentValues.Center;
                        break;
                    case HorizontalStyles.Justify:
                        horizontalStyleVal = HorizontalAlignmentValues.Justify;
                        break;
                }
            }
        }
        public override BorderStyles BorderWeight
        {
            get
            {
                return this.bs;
            }
            set
            {
                this.bs = value;
                // Values outside the four cases update bs but leave borderStyleVal at its previous
                // value.
                switch (this.bs)
                {
                    case BorderStyles.Hairline:
                        this.borderStyleVal = BorderStyleValues.Hair;
                        break;
                    case BorderStyles.Medium:
                        this.borderStyleVal = BorderStyleValues.Medium;
                        break;
                    case BorderStyles.Thick:
                        this.borderStyleVal = BorderStyleValues.Thick;
                        break;
                    case BorderStyles.Thin:
                        this.borderStyleVal = BorderStyleValues.Thin;
                        break;
                }
            }
        }
        BorderStyleValues borderStyleVal;

        #endregion
        /// <summary>
        /// Sets the default font name.
        /// </summary>
        /// <param name="fontName"></param>
        public override void SetDefaultFont(string fontName)
        {
            // DefaultFontName is set on the CellFormatM type rather than on this instance, so the
            // change is shared by all generators.
            CellFormatM.DefaultFontName = fontName;
        }

        /// <summary>
        /// Open the sheet at specified index.
        /// </summary>
        /// <param name="index"></param>
        public override void GetSheet(int index)
        {
            // An index below 1 returns silently and keeps the previously selected sheet. The index
            // is one-based, so 1 selects the first sheet in workbook order.
            if (index < 1)
            {
                return;
            }
            try
            {
                // The current sheet is cleared before the lookup, so a failed lookup leaves no
                // sheet selected.
                currentWkSheet = null;
                currentSheet = null;

                // ElementAt throws when the index is past the last sheet. That exception is caught
                // below and turned into the template message.
                Sheet sheet = this.wbPart.Workbook.Descendants<Sheet>().ElementAt(index - 1);
                if (sheet != null)
                {
                    this.currentSheet = sheet;
                    this.currentWkSheet = ((WorksheetPart)this.wbPart.GetPartById(this.currentSheet.Id)).Worksheet;
                    //Get the merge cells object from the sheet
                    if (this.currentWkSheet.Elements<MergeCells>().Count() > 0)
                    {
                        // The sheet's existing MergeCells element is reused, so merges already in
                        // the template are kept.
                        mergeCells = this.currentWkSheet.Elements<MergeCells>().First();
                    }
                    else
                    {
                        mergeCells = new MergeCells();
                        // A new MergeCells element starts with this one entry. Any sheet that gets
                        // a fresh element therefore also has cells BA1 and BB1 merged.
                        MergeCell tempMergeCell1 = new MergeCell() { Reference = "BA1:BB1" };
                        mergeCells.Append(tempMergeCell1);

                        ///find what it can go after 
                        /// CT_CustomSheetViews 
                        /// CT_DataConsolidate
                        /// CT_SortState
                        /// CT_AutoFilter
                        /// CT_Scenarios
                        /// CT_ProtectedRanges
                        /// CT_SheetProtection 
                        /// CT_SheetCalcPr
                        /// CT_SheetData
                        if (this.currentWkSheet.Elements<CustomSheetViews>().Count() > 0)
                        {
                            // SpreadsheetML fixes the order of worksheet children. The element is
                            // placed after the latest-ordered of these predecessors that is
                            // present, falling back to SheetData, so the result keeps that order.
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<CustomSheetViews>().First());
                        }
                        else if (this.currentWkSheet.Elements<DataConsolidate>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<DataConsolidate>().First());
                        }
                        else if (this.currentWkSheet.Elements<SortState>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<SortState>().First());
                        }
                        else if (this.currentWkSheet.Elements<AutoFilter>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<AutoFilter>().First());
                        }
                        else if (this.currentWkSheet.Elements<Scenarios>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<Scenarios>().First());
                        }
                        else if (this.currentWkSheet.Elements<ProtectedRanges>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<ProtectedRanges>().First());
                        }
                        else if (this.currentWkSheet.Elements<SheetProtection>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<SheetProtection>().First());
                        }
                        else if (this.currentWkSheet.Elements<SheetCalculationProperties>().Count() > 0)
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<SheetCalculationProperties>().First());
                        }
                        else
                        {
                            this.currentWkSheet.InsertAfter(mergeCells, this.currentWkSheet.Elements<SheetData>().First());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while selecting or preparing the sheet, including a bad index or a
                // missing SheetData, is reported with this one message.
                throw new Exception("The template doesn't have the required sheet. Please check the template is latest");
            }
        }

        /// <summary>
        /// Returns the Current Sheet Name
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentSheetName()
        {
            // Returns an empty string when no sheet is selected, for example before GetSheet or
            // after CloseExcel.
            if (currentSheet == null)
            {
                return string.Empty;
            }
            return currentSheet.Name.ToString();
        }

        /// <summary>
        /// Returns the Name of the sheet
        /// </summary>
        /// <returns></returns>
        public override string GetSheetName(int index)
        {
            string sheetName = string.Empty;
            // Unlike GetSheet, an out-of-range index here is not caught, so ElementAt's exception
            // reaches the caller.
            Sheet sheet = this.wbPart.Workbook.Descendants<Sheet>().ElementAt(index - 1);
            if (sheet != null)
            {
                sheetName = sheet.Name;
            }
            return sheetName;
        }

        /// <summary>
        /// Returns the total number of columns
        /// </summary>
        /// <returns></returns>
        public override int GetSheetColumnNumber()
        {
            // Returns -1 when the current worksheet has no SheetData.
            int columnCount = -1;
            SheetData sheetData = this.currentWkSheet.GetFirstChild<SheetData>();

            if (sheetData != null)
            {
                // Counts only the cell elements stored in the first row, so gaps are not counted.
                // A row with cells in A and D gives 2, and a SheetData with no rows throws.
                columnCount = sheetData.Elements<Row>().First().Elements<Cell>().Count();
            }
            return columnCount;
        }
        #region Header

        private Dictionary<int, ColumnInfo> headerRow;
        #endregion Header

        #region Merge

        /// <summary>
        /// Merge the Starting cell to Ending Cell
        /// </summary>
        /// <param name="startCell"></param>
        /// <param name="endCell"></param>
        public override void Merge(string startCell, string endCell)
        {
            // Builds a range reference from the two cell names, so Merge("A1", "C1") adds "A1:C1".
            // GetSheet must have run first to bind mergeCells.
            MergeCell cell = new MergeCell() { Reference = string.Format("{0}:{1}", startCell, endCell) };
            mergeCells.Append(cell);

        }
        #endregion
    }
}
