/*
 * Builds the workbook's shared style tables (borders, fills and cell formats). Each adder reuses
 * an entry that already matches, or appends a new one, and returns its zero-based index, which
 * cells and formats use to refer to it. InsertCellFormat(CellFormatM) ties these together: it
 * resolves a model format to a font, fill and border index, stores the resulting CellFormat, and
 * caches the model with its new Id so equal models reuse it. The other methods write a value into
 * a cell as a number, shared string or formula, add manual row page breaks to the current
 * worksheet, and substitute tags in header text. Indices stay right only while the Count of
 * borders, fills and cellFormats equals their number of children, since each append returns Count
 * and then increments it.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.ReportGenerator
{
    partial class OpenXmlGenerator : ExcelGenerator
    {
        /// <summary>
        /// Returns the index of a border whose four sides match the request, adding one if none
        /// does. A side matches when it is requested and has the same style and RGB colour, or when
        /// it is not requested and has no style at all. So a border with extra sides never stands
        /// in for a narrower one.
        /// </summary>
        UInt32Value AddBorder(bool left, bool right, bool bottom, bool top, BorderStyleValues borderStyle, string borderColor = "FF000000")
        {
            var borderLineColor = new HexBinaryValue() { Value = borderColor };

            var matchingBorder = borders.Elements<Border>().Where(
                                b =>
                                {
                                    if (left)
                                    {
                                        if (b.LeftBorder.Style == null || b.LeftBorder.Style.Value != borderStyle || b.LeftBorder.Color?.Rgb?.Value != borderLineColor.Value)
                                            return false;
                                    }
                                    else
                                    {
                                        if (b.LeftBorder.Style != null)
                                            return false;
                                    }

                                    if (right)
                                    {
                                        if (b.RightBorder.Style == null || b.RightBorder.Style.Value != borderStyle || b.RightBorder.Color?.Rgb?.Value != borderLineColor.Value)
                                            return false;
                                    }
                                    else
                                    {
                                        if (b.RightBorder.Style != null)
                                            return false;
                                    }


                                    if (top)
                                    {
                                        if (b.TopBorder.Style == null || b.TopBorder.Style.Value != borderStyle || b.TopBorder.Color?.Rgb?.Value != borderLineColor.Value)
                                            return false;
                                    }
                                    else
                                    {
                                        if (b.TopBorder.Style != null)
                                            return false;
                                    }

                                    if (bottom)
                                    {
                                        if (b.BottomBorder.Style == null || b.BottomBorder.Style.Value != borderStyle || b.BottomBorder.Color?.Rgb?.Value != borderLineColor.Value)
                                            return false;
                                    }
                                    else
                                    {
                                        if (b.BottomBorder.Style != null)
                                            return false;
                                    }

                                    return true;

                                }).FirstOrDefault();

            // The index is the number of borders ahead of the first match, so a match on the first
            // border gives 0.
            if (matchingBorder != null)
                return System.Convert.ToUInt32(borders.Elements<Border>().TakeWhile(b => b != matchingBorder).Count());

            // Every side element is created even when unset, because the matching lambda above
            // reads all four sides of each existing border. They are appended left, right, top,
            // bottom as the schema orders them, which differs from the parameter order.
            var border = new Border();
            LeftBorder leftBorder = new LeftBorder();
            if (left)
            {
                leftBorder.Style = borderStyle;
                var leftColor = new Color() { Rgb = borderLineColor };
                leftBorder.Append(leftColor);
            }

            RightBorder rightBorder = new RightBorder();
            if (right)
            {
                rightBorder.Style = borderStyle;
                var rightColor = new Color() { Rgb = borderLineColor };
                rightBorder.Append(rightColor);
            }

            TopBorder topBorder = new TopBorder();
            if (top)
            {
                topBorder.Style = borderStyle;
                var topColor = new Color() { Rgb = borderLineColor };
                topBorder.Append(topColor);
            }

            BottomBorder bottomBorder = new BottomBorder();
            if (bottom)
            {
                bottomBorder.Style = borderStyle;
                var bottomColor = new Color() { Rgb = borderLineColor };
                bottomBorder.Append(bottomColor);
            }

            border.Append(leftBorder);
            border.Append(rightBorder);
            border.Append(topBorder);
            border.Append(bottomBorder);

            borders.Append(border);

            // Post-increment returns the count before the append, which is the new border's index;
            // with 3 borders already present it returns 3 and Count becomes 4.
            return borders.Count++;

        }

        /// <summary>
        /// Reads the format at styleIndex from the first CellFormats of the workbook stylesheet; an
        /// index past the end makes ElementAt throw.
        /// </summary>
        CellFormat GetCellFormat(UInt32 styleIndex) { return wbPart.WorkbookStylesPart.Stylesheet.Elements<CellFormats>().First().Elements<CellFormat>().ElementAt((int)styleIndex); }
        /// <summary>
        /// Appends a ready-made CellFormat without checking for duplicates and returns its index by
        /// post-increment, as AddBorder does.
        /// </summary>
        UInt32 InsertCellFormat(CellFormat cellFormat) { cellFormats.Append(cellFormat); return cellFormats.Count++; }
        /// <summary>
        /// Resolves a model format to a style index. A model whose Id is above -1 returns it at
        /// once; otherwise an equal model in cellFormatMs lends its Id, and only a new one builds a
        /// CellFormat. The passed model is changed: its Id is set and it joins the cache, so
        /// passing it again returns straight away.
        /// </summary>
        UInt32 InsertCellFormat(CellFormatM cellFormat)
        {
            if (cellFormat.Id > -1) return (UInt32)cellFormat.Id;

            var foundEqualFormat = false;
            int i = 0;
            // Linear scan by CompareTo; after the break, i still holds the position of the equal
            // model.
            for (; cellFormatMs != null && i < cellFormatMs.Count; i++)
            {
                if (cellFormat.CompareTo(cellFormatMs[i]) == 0)
                {
                    foundEqualFormat = true;
                    break;
                }
            }

            if (foundEqualFormat) return (UInt32)cellFormatMs[i].Id;

            var theCellFormat = new CellFormat();

            theCellFormat.Alignment = new Alignment();
            theCellFormat.Alignment.Vertical = ConvertVAlignmentTo(cellFormat.VerticalAlign);
            theCellFormat.Alignment.Horizontal = ConvertHAlignmentTo(cellFormat.HorizontalAlign);
            theCellFormat.Alignment.WrapText = cellFormat.WrapText;
            theCellFormat.Alignment.TextRotation = Convert.ToUInt32(cellFormat.RotationAngle);

            // numberFormatMap translates a model number format id to the id registered in the
            // workbook; ids not in the map are used as they are.
            theCellFormat.NumberFormatId = numberFormatMap.ContainsKey(cellFormat.NumberFormatId) ? Convert.ToUInt32(numberFormatMap[cellFormat.NumberFormatId]) : Convert.ToUInt32(cellFormat.NumberFormatId);

            var fontIndex = -1;

            var fontFound = false;
            // A font matches only if name, size, bold, italic and RGB colour all equal the model's
            // and none of them is unset. A font with no Bold element, for instance, never matches
            // even when the model is not bold. When no font matches, FontId is left unset.
            foreach (Font font in fonts)
            {
                fontIndex++;
                if (font.FontName.Val != null && (string)font.FontName.Val == cellFormat.Font &&
                    font.FontSize.Val != null && (double)font.FontSize.Val == cellFormat.FontSize &&
                    font.Bold != null && font.Bold.Val != null && (bool)font.Bold.Val == cellFormat.Bold &&
                    font.Italic != null && font.Italic.Val != null && (bool)font.Italic.Val == cellFormat.Italic &&
                    font.Color != null && font.Color.Rgb != null && font.Color.Rgb.Value != null && font.Color.Rgb.Value == cellFormat.TextColor)
                {
                    fontFound = true;
                    break;
                }
            }

            // fontIndex counts every font visited, so after a break it is the zero-based position of
            // the matching font.
            if (fontFound) theCellFormat.FontId = new UInt32Value((uint)fontIndex);

            // White and null fore colours get no fill and leave FillId unset; any other colour
            // reuses or adds a solid fill.
            if (cellFormat.ForeColor != "FFFFFFFF" && cellFormat.ForeColor != null)
            {
                theCellFormat.FillId = (UInt32Value)AddFill(cellFormat.ForeColor);
            }

            // A CellBorder on the model goes to another AddBorder overload. Otherwise Borders is
            // read as left, top, right, bottom flags (indices 0 to 3) and reordered into
            // AddBorder's left, right, bottom, top parameters.
            if (cellFormat.CellBorder != null)
            {
                theCellFormat.BorderId = AddBorder(cellFormat.CellBorder);
            }
            else
            {
                theCellFormat.BorderId = AddBorder(cellFormat.Borders[0],
                                                   cellFormat.Borders[2],
                                                   cellFormat.Borders[3],
                                                   cellFormat.Borders[1],
                                                   ConvertBorderStylesTo(cellFormat.BorderStyle));
            }


            // The Id is written only after the format is inserted, so a cached model always
            // carries the index of a stored format.
            var cellFormatIndex = InsertCellFormat(theCellFormat);

            cellFormat.Id = System.Convert.ToInt32(cellFormatIndex);
            cellFormatMs.Add(cellFormat);

            return cellFormatIndex;

        }

        /// <summary>
        /// Adds a manual page break at rowIndex to the current worksheet. The RowBreaks element is
        /// created on first use, and both of its counts are kept equal to the number of breaks
        /// appended.
        /// </summary>
        void InsertHorizontalPageBreak(UInt32 rowIndex)
        {
            var rowBreakItem = new Break() { Id = rowIndex, Max = 16383U, ManualPageBreak = true };

            var rowBreaks = currentWkSheet.GetFirstChild<RowBreaks>();
            if (rowBreaks == null)
            {
                rowBreaks = new RowBreaks();
                rowBreaks.ManualBreakCount = 0;
                rowBreaks.Count = 0;

                // RowBreaks must follow HeaderFooter in the worksheet's element order, so it goes
                // straight after one when present and is appended at the end otherwise.
                var rowBreaksElements = currentWkSheet.Elements<HeaderFooter>();
                if (rowBreaksElements.Count() > 0)
                {
                    currentWkSheet.InsertAfter(rowBreaks, currentWkSheet.Elements<HeaderFooter>().First());
                }
                else
                {
                    currentWkSheet.Append(rowBreaks);
                }
            }

            rowBreaks.Append(rowBreakItem);
            rowBreaks.ManualBreakCount++;
            rowBreaks.Count++;
        }

        /// <summary>
        /// Writes val into theCell by its runtime type. Null clears the value and type, and Int32
        /// and Double become numbers. Everything else, DateTime included, becomes text through
        /// ToString, so a date is stored as a shared string in the current culture's format rather
        /// than as a number.
        /// </summary>
        void InsertCellValue(Cell theCell, object val)
        {
            if (val == null)
            {
                theCell.CellValue = new CellValue();
                theCell.DataType = null;
                return;
            }

            // The type is compared by full name, so only exact Int32 and Double take the number
            // paths; long, decimal or float fall through to the text branch.
            string theType = val.GetType().FullName;

            if (theType == "System.DateTime" ||
                theType == "System.String")
            {
                var theStr = val.ToString();
                // Strings and dates that begin with "=" are written as formulas, stored without
                // the "=" as the file format wants. Anything else goes into the shared string
                // table and the cell stores its index.
                if (val.ToString().StartsWith("="))
                {
                    theCell.CellFormula = new CellFormula(theStr.Substring(1));
                }
                else
                {
                    var sharedStringId = InsertSharedStringItem(theStr);
                    theCell.CellValue = new CellValue(sharedStringId.ToString());
                    theCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                }
            }
            else if (theType == "System.Int32")
            {
                theCell.CellValue = new CellValue(val.ToString());
                theCell.DataType = new EnumValue<CellValues>(CellValues.Number);
            }
            else if (theType == "System.Double")
            {
                // A cell cannot hold NaN (a ratio of 0 over 0): it reads "N/A", as Helper.GetExcelSafeRatio gives.
                if (double.IsNaN((double)val))
                {
                    InsertCellValue(theCell, "N/A");
                    return;
                }
                // The invariant culture keeps "." as the decimal separator: 1.5 is written "1.5"
                // even under a culture that would print "1,5".
                theCell.CellValue = new CellValue(((double)val).ToString(System.Globalization.CultureInfo.InvariantCulture));
                theCell.DataType = new EnumValue<CellValues>(CellValues.Number);
            }
            else
            {
                // Any other type goes through ToString and follows the same
                // formula-or-shared-string rule as strings.
                var theStr = val.ToString();
                if (val.ToString().StartsWith("="))
                {
                    theCell.CellFormula = new CellFormula(val.ToString().Substring(1));
                }
                else
                {
                    var sharedStringId = InsertSharedStringItem(theStr);
                    theCell.CellValue = new CellValue(sharedStringId.ToString());
                    theCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
                }
            }

        }

        /// <summary>
        /// Registers the yellow fill and keeps its index in yellowFill for later use.
        /// </summary>
        void AddFills()
        {
            yellowFill = AddFill("FFFFFF00");

        }

        /// <summary>
        /// Returns the index of the first fill whose pattern foreground RGB equals hexForeColor.
        /// Only that colour is compared, so an existing fill with that foreground is reused
        /// whatever its pattern type. Otherwise it appends a solid fill with that foreground and
        /// indexed background 64, and returns its index by post-increment, as AddBorder does.
        /// </summary>
        uint AddFill(string hexForeColor)
        {
            var fill = fills.Elements<Fill>().Where(
                   f =>
                   {
                       if (f.PatternFill != null && f.PatternFill.ForegroundColor != null && f.PatternFill.ForegroundColor.Rgb != null && f.PatternFill.ForegroundColor.Rgb == hexForeColor) return true;
                       return false;
                   }).FirstOrDefault();

            if (fill != null) return System.Convert.ToUInt32(fills.Elements<Fill>().TakeWhile(f => f != fill).Count());

            fill = new Fill();

            var patternFill = new PatternFill() { PatternType = PatternValues.Solid };

            var foregroundColor = new ForegroundColor() { Rgb = hexForeColor };
            var backgroundColor = new BackgroundColor() { Indexed = 64 };

            patternFill.Append(foregroundColor);
            patternFill.Append(backgroundColor);

            fill.Append(patternFill);

            fills.Append(fill);

            return fills.Count++;

        }

        /// <summary>
        /// Registers every non-empty combination of the four sides with borderStyleVal, fifteen in
        /// all, and keeps each index in a field. The combinations are all sides, four three-sided
        /// borders, single sides, the top-bottom and left-right pairs, and four corners. Each
        /// three-sided "Most" border leaves out the side opposite its name; leftMostBrdrIndx, for
        /// example, has left, top and bottom but no right.
        /// </summary>
        void AddBorderStyles(string borderColor = "FF000000")
        {
            fullBrdrIndx = AddBorder(left: true, right: true, bottom: true, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            leftMostBrdrIndx = AddBorder(left: true, right: false, bottom: true, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            rightMostBrdrIndx = AddBorder(left: false, right: true, bottom: true, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            topMostBrdrIndx = AddBorder(left: true, right: true, bottom: false, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            bottomMostBrdrIndx = AddBorder(left: true, right: true, bottom: true, top: false, borderStyle: borderStyleVal, borderColor: borderColor);


            topBrdrIndx = AddBorder(left: false, right: false, bottom: false, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            bottomBrdrIndx = AddBorder(left: false, right: false, bottom: true, top: false, borderStyle: borderStyleVal, borderColor: borderColor);

            rightBrdrIndx = AddBorder(left: false, right: true, bottom: false, top: false, borderStyle: borderStyleVal, borderColor: borderColor);

            leftBrdrIndx = AddBorder(left: true, right: false, bottom: false, top: false, borderStyle: borderStyleVal, borderColor: borderColor);


            topBottomBrdrIndx = AddBorder(left: false, right: false, bottom: true, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            leftRightBrdrIndx = AddBorder(left: true, right: true, bottom: false, top: false, borderStyle: borderStyleVal, borderColor: "FF000000");


            topLeftBrdrIndx = AddBorder(left: true, right: false, bottom: false, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            topRightBrdrIndx = AddBorder(left: false, right: true, bottom: false, top: true, borderStyle: borderStyleVal, borderColor: borderColor);

            bottomLeftBrdrIndx = AddBorder(left: true, right: false, bottom: true, top: false, borderStyle: borderStyleVal, borderColor: borderColor);

            bottomRightBrdrIndx = AddBorder(left: false, right: true, bottom: true, top: false, borderStyle: borderStyleVal, borderColor: borderColor);

        }

        /// <summary>
        /// Runs ReplaceTags on a single string by wrapping it in a temporary Text element and
        /// reading the edited text back.
        /// </summary>
        string ReplaceTagsinHeader(string text, Dictionary<string, string> tagsToReplace)
        {
            List<Text> header = new List<Text>();
            Text t = new Text(text);
            header.Add(t);

            ReplaceTags(header, tagsToReplace);

            return header.ElementAt(0).Text;

        }
        /// <summary>
        /// Replaces every occurrence of every tag key with its value, editing the Text elements in
        /// place. Keys are applied one after another, so text inserted by one value can itself be
        /// replaced by a later key.
        /// </summary>
        void ReplaceTags(IEnumerable<Text> textElements, Dictionary<string, string> tagsToReplace)
        {
            foreach (Text text in textElements)
            {
                // The Any check only skips texts that hold no tag; the inner loop tests each key
                // again before replacing it.
                if (tagsToReplace.Keys.Any(key => text.Text.Contains(key)))
                {
                    foreach (string item in tagsToReplace.Keys.ToList())
                    {
                        if (text.Text.Contains(item))
                        {
                            string val = tagsToReplace[item];
                            // A value starting with a digit gets a leading space, so key "{n}"
                            // with value "5" turns "Page{n}" into "Page 5". An empty value simply
                            // removes the tag.
                            if (val.Length > 0 && Char.IsDigit(val[0]))
                            {
                                val = " " + val;
                            }

                            text.Text = text.Text.Replace(item, val);
                        }
                    }
                }
            }
        }

    }
}
