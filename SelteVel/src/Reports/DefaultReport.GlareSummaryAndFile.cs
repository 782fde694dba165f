/*
 * Builds an Excel report through the shared excelGenerator. OpenReport loads header, data-font and
 * colour settings into fields, registers fonts and opens the template. CreatePotentialGlareSummary
 * writes the glare summary table, and CreateSheet restyles header rows and builds the sheet.
 * SaveReport writes the workbook and can export a PDF. OpenReport sets IsHeaderFontChanged, which
 * decides whether the two sheet-building methods restyle headers, so it must run before them.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        protected int summaryFontSize = 11;


        /// <summary>
        /// Adds one row per qualifying summary, holding clear-sky and climate glare figures and,
        /// when direct-sun glare is shown, the summary name in the fifth column.
        /// </summary>
        private void CreatePotentialGlareSummary(
                   List<GlareDetail> glareDetails,
                   double[,] hourlySunlightWeights,
                   ImageDetails imageDetails,
                   List<GlareSummary> glareSummaries)
        {
            // Only the first summary's clear-sky minutes are checked: if they are zero, A13 gets
            // the text and no table is written, even when later summaries report glare.
            if (glareSummaries.HasNoElement() || glareSummaries.First().TotalGlareMinutesClear == 0)
            {
                // no reflection
                excelGenerator.SetCellValue("No potential glare", "A13");
                return;
            }

            int startColumn = 0;
            int columnNumber = 5;
            // Data rows start at this row, and the header restyling below ends on the row just
            // above it.
            int rowNumber = excelGenerator.GetStartingRowNumber("A");

            var rows = new List<RowM>();
            foreach (var glareSummary in glareSummaries)
            {
                // With direct-sun glare both included and enabled, every summary gets a row;
                // otherwise only the summary named "Reflected Only" does.
                if ((imageDetails.IncludeDirectGlareFromSun && imageDetails.GlareDirSun) || glareSummary.Name == "Reflected Only")
                {
                    // add new row
                    RowM row = new RowM(columnNumber);
                    // The four formats differ only in their last argument (1, 1, 167, 2); the
                    // fifth cell keeps the format RowM gives it.
                    row.Cells[0].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    row.Cells[1].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 1);
                    row.Cells[2].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 167);
                    row.Cells[3].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "", 11, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                    row.Cells[0].Content = glareSummary.TotalGlareMinutesClear;
                    row.Cells[1].Content = glareSummary.UniqueGlareHoursClear;
                    row.Cells[2].Content = glareSummary.TotalGlareMinutesClimate;
                    row.Cells[3].Content = glareSummary.UniqueGlareHoursClimate;
                    // Without direct-sun glare only "Reflected Only" rows are written, so the name
                    // column is left empty.
                    if (imageDetails.IncludeDirectGlareFromSun && imageDetails.GlareDirSun)
                    {
                        row.Cells[4].Content = glareSummary.Name;
                    }

                    // end new row
                    rows.Add(row);
                }
            }

            if (IsHeaderFontChanged)
            {
                var startColumnLetter = ReportHelper.GetLetterFor(startColumn);
                // With startColumn 0 and five columns, the header range runs from the letter for 0
                // to the letter for 4, starting at row 2.
                var endColumnLetter = ReportHelper.GetLetterFor(startColumn + columnNumber - 1);
                // Rows run from 2 to rowNumber - 1, so with rowNumber 5 the restyled header block
                // covers rows 2 to 4.
                excelGenerator.ChangeHeaderFontStyles(startColumnLetter + 2, string.Format("{0}{1}", endColumnLetter, rowNumber - 1), HeaderFontName, HeaderFontColor, HeaderFillColor);
            }

            excelGenerator.CreateRows(rows, string.Format("{0}{1}", GetLetterFor(startColumn), rowNumber));
            // Widens column E, which holds the summary names.
            excelGenerator.SetColumnWidth("E", 20);
        }

        /// <summary>
        /// Prefixes the name with its group, so group "G1" and name "Glare" give "G1_Glare"; with
        /// an empty map, no entry or a blank group name, the name comes back unchanged.
        /// </summary>
        protected string AddGroupName(CalculationType calcType, string calcTypeName)
        {
            if (groupNamesByCalcTypes.HasElement() && groupNamesByCalcTypes.TryGetValue(calcType, out string groupName) && !string.IsNullOrWhiteSpace(groupName))
            {
                calcTypeName = string.Format("{0}_{1}", groupName, calcTypeName);
            }
            return calcTypeName;
        }

        protected virtual void OpenReport(string calcType, bool selfTest)
        {
            // The project name is preferred and the model name is used only when the project name
            // is blank.
            var name = string.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName;
            ReportName = selfTest ? "SelfTest-" : "";
            ReportName = ReportName + (string.IsNullOrWhiteSpace(ProjectNo) ? "" : ProjectNo + "-");
            ReportName = ReportName + (string.IsNullOrWhiteSpace(name) ? "" : name + "-");
            // Blank parts are dropped along with their hyphen: self-test on, project number "P1",
            // name "Site" and calcType "Glare" give "SelfTest-P1-Site-Glare".
            ReportName = ReportName + calcType;

            var tempHeaderFontColor = Color.FromArgb(ReportSettings.Instance.HeaderFontColorArgb);
            var tempHeaderFillColor = Color.FromArgb(ReportSettings.Instance.HeaderFillColorArgb);

            // Reset on every open, so a header change detected for an earlier report does not
            // carry over.
            IsHeaderFontChanged = false;
            HeaderFontName = ReportSettings.Instance.HeaderFontName;
            // Only the red, green and blue channels go into the hex string; the alpha of the
            // stored setting is dropped.
            HeaderFontColor = GetHexColor(tempHeaderFontColor.R, tempHeaderFontColor.G, tempHeaderFontColor.B);
            HeaderFillColor = GetHexColor(tempHeaderFillColor.R, tempHeaderFillColor.G, tempHeaderFillColor.B);

            FontName = ReportSettings.Instance.DataFontName;
            // DefaultFontName is static, so this value is shared by every report rather than held
            // per instance.
            CellFormatM.DefaultFontName = FontName;

            ge = new CellFormatM();
            buildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 12, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
            // for the grey background fields 
            var greybackgroundcolor = GetHexColor(216, 216, 216);
            // The five grey formats share one colour and differ only in the first argument (0, 1,
            // 2, 9, 10).
            greyBackGroundCF0 = new CellFormatM(0, greybackgroundcolor);
            greyBackGroundCF1 = new CellFormatM(1, greybackgroundcolor);
            greyBackGroundCF2 = new CellFormatM(2, greybackgroundcolor);
            greyBackGroundCF9 = new CellFormatM(9, greybackgroundcolor);
            greyBackGroundCF10 = new CellFormatM(10, greybackgroundcolor);

            var existingColor = Color.FromArgb(ReportSettings.Instance.ExistingColour);
            var proposedColor = Color.FromArgb(ReportSettings.Instance.ProposedColour);

            _existingColor = GetHexColor(existingColor.R, existingColor.G, existingColor.B);
            _proposedColor = GetHexColor(proposedColor.R, proposedColor.G, proposedColor.B);

            // The default font is set before the template is opened.
            excelGenerator.SetDefaultFont(FontName);
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            // Fonts are registered in a fixed sequence, ending with the existing and proposed
            // colours taken from settings.
            excelGenerator.InsertFont(FontName, 10, false, false, "FF000000");
            excelGenerator.InsertFont(FontName, 11, true, false, "FF000000");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF000000");
            excelGenerator.InsertFont(FontName, 11, false, false, "FFFF0000");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF00FF00");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF0000FF");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF00B050");
            excelGenerator.InsertFont(FontName, 11, false, false, "FFF79646");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF8DB4E2");
            excelGenerator.InsertFont(FontName, 11, false, false, "FF140BC5");
            excelGenerator.InsertFont(FontName, 12, true, false, "FF000000");
            excelGenerator.InsertFont(FontName, 11, false, false, _existingColor);
            excelGenerator.InsertFont(FontName, 11, false, false, _proposedColor);

            var whiteColor = GetHexColor(255, 255, 255);
            var lightBlueColor = GetHexColor(83, 141, 213);
            // Headers count as changed when the font name, font colour or fill differs from
            // Tahoma, white or RGB(83, 141, 213); any one difference is enough.
            if (HeaderFontName != "Tahoma" || HeaderFontColor != whiteColor || HeaderFillColor != lightBlueColor)
            {
                IsHeaderFontChanged = true;

                // Adds the header colour at 11 and 10 point, plain and bold, so restyled headers
                // have matching fonts.
                excelGenerator.InsertFont(FontName, 11, false, false, HeaderFontColor);
                excelGenerator.InsertFont(FontName, 11, true, false, HeaderFontColor);
                excelGenerator.InsertFont(FontName, 10, false, false, HeaderFontColor);
                excelGenerator.InsertFont(FontName, 10, true, false, HeaderFontColor);
            }
        }

        /// <summary>
        /// Header rows default to starting at row 1; the restyled block spans the generator's start
        /// and end columns, and the sheet is then built with the tag replacements.
        /// </summary>
        private void CreateSheet(int lastHeaderRow, int firstHeaderRow = 1)
        {
            if (IsHeaderFontChanged)
            {
                excelGenerator.ChangeHeaderFontStyles(string.Format("{0}{1}", excelGenerator.StartColumnLetter, firstHeaderRow), string.Format("{0}{1}", excelGenerator.EndColumnLetter, lastHeaderRow), HeaderFontName, HeaderFontColor, HeaderFillColor);
            }
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
        }

        protected virtual void SaveReport(string reportPath)
        {
            excelGenerator.SaveReport(ReportPath);
            if (ReportSettings.Instance.IsExportPDF)
            {
                // The result is ORed with the previous value, so once the flag is true it stays
                // true on later saves.
                ErrorOnExportPDF = InteropGenerator.SaveExcelAsPDF(ReportPath) || ErrorOnExportPDF;
                GC.Collect();
            }
        }
    }
}
