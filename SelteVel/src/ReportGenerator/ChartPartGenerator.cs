/*
 * Builds the XML for a single-series pie chart into a ChartPart, and places that chart on a
 * worksheet by adding a cell-anchored graphic frame to a DrawingsPart. GenerateChartPartContent
 * fills in the chart itself, either from cell-range formulas or from literal cached categories and
 * values. GenerateDrawingPartContent only points at the chart part through its relationship id, so
 * the chart part must already be a child of the drawings part before it is called. Both methods
 * are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Drawing.Spreadsheet;
using DocumentFormat.OpenXml.Packaging;
using C = DocumentFormat.OpenXml.Drawing.Charts;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace SelteVel.ReportGenerator
{
    /// <summary>
    /// Stateless helper class; both methods write into Open XML parts that the caller supplies.
    /// </summary>
    class ChartPartGenerator
    {
        /// <summary>
        /// Replaces the chart part's root with a complete pie chart. When isFormula is true, only
        /// the first dictionary entry is read: its key is the category range formula and its value
        /// is the data range formula, and an empty dictionary makes ElementAt(0) throw. Otherwise
        /// each key becomes a cached category and each value becomes a cached number, in dictionary
        /// order.
        /// </summary>
        public static void GenerateChartPartContent(ChartPart chartPart, string chartTitle, bool isFormula, Dictionary<string, string> dataByLegendKey)
        {
            var chartSpace = new ChartSpace();
            // These declarations give the chart, drawing and relationship namespaces the usual c,
            // a and r prefixes in the saved XML.
            chartSpace.AddNamespaceDeclaration("c", "http://schemas.openxmlformats.org/drawingml/2006/chart");
            chartSpace.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            chartSpace.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            var editingLanguage1 = new EditingLanguage() { Val = "en-GB" };

            var chart1 = new C.Chart();

            var title1 = new Title();

            var chartText1 = new ChartText();

            var richText1 = new RichText();
            var bodyProperties1 = new BodyProperties();
            var listStyle1 = new ListStyle();

            var paragraph1 = new Paragraph();

            var paragraphProperties1 = new ParagraphProperties();
            var defaultRunProperties1 = new DefaultRunProperties();

            paragraphProperties1.Append(defaultRunProperties1);

            var run1 = new Run();
            var runProperties1 = new RunProperties() { Language = "en-GB" };
            run1.Append(runProperties1);
            // The caller's title becomes the single run of the title paragraph, marked en-GB like
            // the rest of the chart.
            var text1 = new Text(chartTitle);

            run1.Append(text1);
            var endParagraphRunProperties1 = new EndParagraphRunProperties() { Language = "en-GB", Baseline = 0 };

            paragraph1.Append(paragraphProperties1);
            paragraph1.Append(run1);
            paragraph1.Append(endParagraphRunProperties1);

            richText1.Append(bodyProperties1);
            richText1.Append(listStyle1);
            richText1.Append(paragraph1);

            chartText1.Append(richText1);

            title1.Append(chartText1);
            // An empty Layout leaves the title's position to the rendering application.
            title1.Append(new Layout());

            var plotArea1 = new PlotArea();
            var pieChart1 = new PieChart();
            // With VaryColors on, each slice gets its own colour instead of one colour for the
            // whole series.
            var varyColors1 = new VaryColors() { Val = true };

            var pieChartSeries1 = new PieChartSeries();
            // Both index and order are 0 because this chart holds exactly one series.
            var index1 = new Index() { Val = 0U };
            var order2 = new Order() { Val = 0U };

            var categoryAxisData1 = new CategoryAxisData();

            var stringReference1 = new StringReference();
            var formula1 = new Formula();
            if (isFormula)
            {
                // Formula mode: the categories come from the range written in the first key, and
                // no cache is written.
                formula1.Text = dataByLegendKey.ElementAt(0).Key;
                stringReference1.Append(formula1);
            }
            else
            {
                // The point count must equal the number of points added below; both come from the
                // same key collection.
                var pointCount1 = new PointCount() { Val = (UInt32Value)(uint)dataByLegendKey.Keys.Count };

                var stringCache1 = new StringCache();

                stringCache1.Append(pointCount1);
                // Point indexes start at 0 and rise by one per key, so three keys give indexes 0,
                // 1 and 2 with a point count of 3.
                UInt32Value stringPointIndex1 = 0U;
                foreach (string legendKey in dataByLegendKey.Keys)
                {
                    // Category points carry their text in a c:v element, which the SDK models as
                    // NumericValue even for strings.
                    var stringPoint1 = new StringPoint() { Index = stringPointIndex1 };
                    var numericValue1 = new NumericValue();
                    numericValue1.Text = legendKey;

                    stringPoint1.Append(numericValue1);

                    stringCache1.Append(stringPoint1);

                    stringPointIndex1++;
                }
                stringReference1.Append(stringCache1);
            }
            categoryAxisData1.Append(stringReference1);

            var values1 = new Values();

            var numberReference1 = new NumberReference();
            var formula2 = new Formula();
            if (isFormula)
            {
                // Formula mode: the slice values come from the range written in the first entry's
                // value.
                formula2.Text = dataByLegendKey.ElementAt(0).Value;
                numberReference1.Append(formula2);
            }
            else
            {
                var numberingCache1 = new NumberingCache();
                // The General format code lets the consuming application show the cached numbers
                // without a fixed number format.
                var formatCode1 = new FormatCode("General");
                var pointCount2 = new PointCount() { Val = (UInt32Value)(uint)dataByLegendKey.Values.Count };

                numberingCache1.Append(formatCode1);
                numberingCache1.Append(pointCount2);
                UInt32Value stringPointIndex2 = 0U;
                // Values enumerate in the same order as Keys for a Dictionary, so point i pairs
                // with category i.
                foreach (string value in dataByLegendKey.Values)
                {
                    var numericPoint1 = new NumericPoint() { Index = stringPointIndex2 };
                    var numericValue2 = new NumericValue();
                    // The string is written exactly as given and is not parsed, so it must already
                    // be a number in the form the file format expects.
                    numericValue2.Text = (value);

                    numericPoint1.Append(numericValue2);

                    numberingCache1.Append(numericPoint1);

                    stringPointIndex2++;
                }
                numberReference1.Append(numberingCache1);
            }
            values1.Append(numberReference1);

            // Append does not reorder children, so these calls follow the schema's sequence (idx,
            // order, cat, val). A different order gives a file that strict readers reject.
            pieChartSeries1.Append(index1);
            pieChartSeries1.Append(order2);
            pieChartSeries1.Append(categoryAxisData1);
            pieChartSeries1.Append(values1);

            // Each slice label shows its legend key, value and percentage, with the parts
            // separated by a line break. Category and series names are left off because the legend
            // already shows them.
            var dataLabels1 = new DataLabels(
                new DataLabelPosition() { Val = DataLabelPositionValues.InsideEnd },
                new ShowLegendKey() { Val = true },
                new ShowValue() { Val = true },
                new ShowCategoryName() { Val = false },
                new ShowSeriesName() { Val = false },
                new ShowPercent() { Val = true },
                new ShowBubbleSize() { Val = false },
                new Separator(Environment.NewLine),
                new ShowLeaderLines() { Val = false });
            // A first-slice angle of 0 starts the first slice at the top of the pie.
            var firstSliceAngle1 = new FirstSliceAngle() { Val = (UInt16Value)(ushort)0 };

            pieChart1.Append(varyColors1);
            pieChart1.Append(pieChartSeries1);
            pieChart1.Append(dataLabels1);
            pieChart1.Append(firstSliceAngle1);

            plotArea1.Append(new Layout());
            plotArea1.Append(pieChart1);

            var legend1 = new Legend();
            // The legend sits to the right of the plot area.
            var legendPosition1 = new LegendPosition() { Val = LegendPositionValues.Right };

            legend1.Append(legendPosition1);
            legend1.Append(new Layout());
            // Only cells that are visible on the sheet are plotted, so hidden rows or columns in a
            // referenced range drop out.
            var plotVisibleOnly1 = new PlotVisibleOnly() { Val = true };

            chart1.Append(title1);
            chart1.Append(plotArea1);
            chart1.Append(legend1);
            chart1.Append(plotVisibleOnly1);

            var printSettings1 = new PrintSettings();
            var headerFooter1 = new HeaderFooter();
            // Margins are in inches: 0.7 left and right, 0.75 top and bottom, 0.3 for header and
            // footer.
            var pageMargins1 = new PageMargins() { Left = 0.7000000000000001D, Right = 0.7000000000000001D, Top = 0.7500000000000001D, Bottom = 0.7500000000000001D, Header = 0.30000000000000004D, Footer = 0.30000000000000004D };
            var pageSetup1 = new PageSetup();

            printSettings1.Append(headerFooter1);
            printSettings1.Append(pageMargins1);
            printSettings1.Append(pageSetup1);

            chartSpace.Append(editingLanguage1);
            chartSpace.Append(chart1);
            chartSpace.Append(printSettings1);

            // Assigning the root replaces any content the chart part already had.
            chartPart.ChartSpace = chartSpace;
        }
        
        /// <summary>
        /// Adds one anchor to the worksheet drawing, creating the drawing root on the first call so
        /// that later calls stack more charts in the same part. Row and column indexes are
        /// zero-based cell positions for the top-left and bottom-right corners. GetIdOfPart throws
        /// if chartPart is not related to drawingsPart.
        /// </summary>
        public static void GenerateDrawingPartContent(DrawingsPart drawingsPart, ChartPart chartPart, string chartTitle, int startRowIndex, int startColIndex, int endRowIndex, int endColIndex)
        {
            if (drawingsPart.WorksheetDrawing == null)
            {
                drawingsPart.WorksheetDrawing = new WorksheetDrawing();
                drawingsPart.WorksheetDrawing.AddNamespaceDeclaration("xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
                drawingsPart.WorksheetDrawing.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            }

            var twoCellAnchor1 = new TwoCellAnchor();

            var fromMarker1 = new FromMarker();
            var columnId1 = new ColumnId();
            // Offsets are in EMUs, at 914400 per inch: 28575 puts the top-left corner 2.25 points
            // inside the start cell.
            columnId1.Text = startColIndex.ToString();
            var columnOffset1 = new ColumnOffset();
            columnOffset1.Text = "28575";
            var rowId1 = new RowId();
            rowId1.Text = startRowIndex.ToString();
            var rowOffset1 = new RowOffset();
            rowOffset1.Text = "28575";

            fromMarker1.Append(columnId1);
            fromMarker1.Append(columnOffset1);
            fromMarker1.Append(rowId1);
            fromMarker1.Append(rowOffset1);

            var toMarker1 = new ToMarker();
            var columnId2 = new ColumnId();
            columnId2.Text = endColIndex.ToString();
            var columnOffset2 = new ColumnOffset();
            // The bottom-right corner reaches 838200 EMUs (66 points) into the end column and
            // 171450 EMUs (13.5 points) into the end row.
            columnOffset2.Text = "838200";
            var rowId2 = new RowId();
            rowId2.Text = endRowIndex.ToString();
            var rowOffset2 = new RowOffset();
            rowOffset2.Text = "171450";

            toMarker1.Append(columnId2);
            toMarker1.Append(columnOffset2);
            toMarker1.Append(rowId2);
            toMarker1.Append(rowOffset2);

            var graphicFrame1 = new Xdr.GraphicFrame() { Macro = "" };

            var nonVisualGraphicFrameProperties1 = new Xdr.NonVisualGraphicFrameProperties();
            // The chart title is reused as the frame's name.
            var nonVisualDrawingProperties1 = new Xdr.NonVisualDrawingProperties() { Id = (UInt32Value)4U, Name = chartTitle };
            var nonVisualGraphicFrameDrawingProperties1 = new Xdr.NonVisualGraphicFrameDrawingProperties();

            nonVisualGraphicFrameProperties1.Append(nonVisualDrawingProperties1);
            nonVisualGraphicFrameProperties1.Append(nonVisualGraphicFrameDrawingProperties1);

            // With a two-cell anchor, the markers decide where the frame goes and how big it is,
            // so the transform is left at zero.
            var transform1 = new Xdr.Transform();
            var offset1 = new Offset() { X = 0L, Y = 0L };
            var extents1 = new Extents() { Cx = 0L, Cy = 0L };

            transform1.Append(offset1);
            transform1.Append(extents1);

            var graphic1 = new Graphic();

            var graphicData1 = new GraphicData() { Uri = "http://schemas.openxmlformats.org/drawingml/2006/chart" };

            // The relationship id links this frame to the chart part built by
            // GenerateChartPartContent.
            var chartReference1 = new ChartReference() { Id = drawingsPart.GetIdOfPart(chartPart) };
            chartReference1.AddNamespaceDeclaration("c", "http://schemas.openxmlformats.org/drawingml/2006/chart");
            chartReference1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

            graphicData1.Append(chartReference1);

            graphic1.Append(graphicData1);

            graphicFrame1.Append(nonVisualGraphicFrameProperties1);
            graphicFrame1.Append(transform1);
            graphicFrame1.Append(graphic1);
            // ClientData must be the anchor's last child, after the frame.
            var clientData1 = new ClientData();

            twoCellAnchor1.Append(fromMarker1);
            twoCellAnchor1.Append(toMarker1);
            twoCellAnchor1.Append(graphicFrame1);
            twoCellAnchor1.Append(clientData1);

            // The new anchor goes at the end, so anchors from earlier calls keep their place.
            drawingsPart.WorksheetDrawing.Append(twoCellAnchor1);
        }
    }
}
