/*
 * Supplies the template-specific parts of a spreadsheet report built on DefaultReport: which
 * calculation types get a sheet builder, where each sheet sits in the template workbook, how the
 * workbook is opened and named, and how the ROL sheets are laid out. DefineDelegateMethods fills
 * reportDelegatesDict from the calcTypes flags, and the builders look up sheet positions in
 * ExcelSheetIndicesByCalcType. CreateROL opens the report through OpenReport, writes the ROL
 * sheet, then the summary sheet, and saves. rolStartRow is set just before the ROL rows are
 * written, and GetTotalEfzRowInBuilding compares against it to tell the first building from later
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using static BridaNex.Helper.CalculationType;
using Room = DrasaVan.DataAccessLayer.Framework.Room;

namespace SelteVel.Reports
{

    class AlrerixReport : DefaultReport
    {
        public override int TemplateVersion => 3;
        public override string TemplateName => "Alrerix Template";

        protected override void DefineDelegateMethods()
        {
           
            // When VSC and APSH are both selected, one VSC entry produces the combined sheet
            // and the APSH entities are dropped, so the same output is not built twice.
            if (calcTypes[(int)VSC] || calcTypes[(int)APSH])
            {
                // With only APSH selected, the combined builder is keyed by APSH so it still runs;
                // whenever VSC is selected the VSC key is used instead.
                if (!calcTypes[(int)VSC])
                {
                    reportDelegatesDict.Add(APSH, CreateVSCAPSH);
                }
                else
                {
                    reportDelegatesDict.Add(VSC, CreateVSCAPSH);
                    entitiesByCalcType.Remove(APSH);
                }
            }

            if (calcTypes[(int)DD])
            {
                reportDelegatesDict.Add(DD, CreateDD);
            }

            if (calcTypes[(int)ADF])
            {
                reportDelegatesDict.Add(ADF, CreateADF);
            }

            // The DF and SDA sheets are only registered for the EN 17037 and BS EN 17037
            // regulations, the only ones the template has DF and SDA sheets for.
            if (Regulation == Helper.Regulations.EN17037 || Regulation == Helper.Regulations.BS_EN17037)
            {
                if (calcTypes[(int)DF])
                {
                    reportDelegatesDict.Add(DF, CreateDF);
                }

                if (calcTypes[(int)SDA])
                {
                    reportDelegatesDict.Add(SDA, CreateSDA);
                }
            }

            if (calcTypes[(int)SE])
            {
                reportDelegatesDict.Add(SE, CreateSE);
            }

            if (calcTypes[(int)ROL])
            {
                reportDelegatesDict.Add(ROL, CreateROL);
            }

            if (calcTypes[(int)AMENITY])
            {
                reportDelegatesDict.Add(AMENITY, CreateAmenity);
            }
        }

        protected override void DefineExcelSheetIndices()
        {
            // Sheet positions are 1-based and follow the template's sheet order, so
            // pre-incrementing gives VSC-APSH 1, ROL 8, ROL-Summary 9 and so on.
            var i = 0;
            ExcelSheetIndicesByCalcType["VSC-APSH"] = ++i;
            ExcelSheetIndicesByCalcType["VSC-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["APSH-Summary"] = ++i;

            ExcelSheetIndicesByCalcType["DD"] = ++i;
            ExcelSheetIndicesByCalcType["DD-Summary"] = ++i;


            ExcelSheetIndicesByCalcType["ADF"] = ++i;
            ExcelSheetIndicesByCalcType["ADF-Summary"] = ++i;

            ExcelSheetIndicesByCalcType["ROL"] = ++i;
            ExcelSheetIndicesByCalcType["ROL-Summary"] = ++i;
            ExcelSheetIndicesByCalcType["Amenity"] = ++i;

            ExcelSheetIndicesByCalcType["DF-EN17037"] = ++i;
            ExcelSheetIndicesByCalcType["DF-BS_EN17037"] = ++i;

            ExcelSheetIndicesByCalcType["SE"] = ++i;

            ExcelSheetIndicesByCalcType["SDA-EN17037"] = ++i;
            ExcelSheetIndicesByCalcType["SDA-BS_EN17037"] = ++i;

            ExcelSheetIndicesByCalcType["EN17037-Summary"] = ++i;
            // Without an increment here the BS EN 17037 summary shares position 16 with the EN
            // 17037 summary, so SE-Summary becomes 17 rather than 18.
            ExcelSheetIndicesByCalcType["BS_EN17037-Summary"] = i;

            ExcelSheetIndicesByCalcType["SE-Summary"] = ++i;

        }

        protected override void OpenReport(string calcType, bool selfTest)
        {
            // The name is built from parts: with selfTest off, ProjectNo "P1", a blank
            // ProjectName, ModelName "M" and calcType "ROL", it becomes "P1-M-ROL"; the model name
            // is used only when the project name is blank or whitespace.
            ReportName = selfTest ? "Self Test-" : "";
            ReportName += string.IsNullOrWhiteSpace(ProjectNo) ? "" : $"{ProjectNo}-";
            ReportName += string.IsNullOrWhiteSpace(ProjectName) ? $"{ModelName}-" : $"{ProjectName}-";
            ReportName += calcType;
            // The same font name goes to ExcelBase and to the CellFormatM default before any
            // format is created, so the cell formats and the fonts inserted below agree.
            ExcelBase.FontName = "Inter Light";
            CellFormatM.DefaultFontName = ExcelBase.FontName;
            var red = GetHexColor(255, 43, 0);
            ge = new CellFormatM();
            // Building name cells get bold 12-point white text on the red fill computed above,
            // centred both ways with thin borders.
            buildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, ExcelBase.FontName, 12, true, false,
                "FFFFFFFF", red,
                VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
            // The template is opened before the alignment settings and fonts are applied, since
            // those act on the workbook that OpenReport loads.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            excelGenerator.InsertFont(ExcelBase.FontName, 12, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 12, true, false, "FFFFFFFF");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, false, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, false, false, "FF00B050");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, false, false, "FFFF0000");

            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FF00B050");
            excelGenerator.InsertFont(ExcelBase.FontName, 11, true, false, "FFFF0000");
            excelGenerator.InsertFont(ExcelBase.FontName, 10, true, false, "FF000000");
            excelGenerator.InsertFont(ExcelBase.FontName, 10, false, false, "FF000000");
        }


        protected override string GetRolMeetsCriteriaFormula(Dictionary<int, ColumnInfo> headerRow, double passValue,
            double tolValue)
        {
            // The tolerance is fixed at (100 - 90) / 100 = 0.1 and is written into the formula as
            // a literal.
            var tol = (100 - 90) / 100.0;
            // The formula yields "NO" only when the column-101 cell four rows below the current
            // row is under passValue and the column-124 cell on the current row, rounded to two
            // places, is at least 0.1; otherwise it yields "YES". At current row 10 with passValue
            // 0.8, it tests row 14 against 0.8 and row 10 against 0.1. Invariant formatting keeps
            // the decimal point a dot whatever the culture.
            return
                FormattableString.Invariant($"=IF(AND({headerRow[101].Letter}{excelGenerator.CurrentRowIndex + 4}<{passValue},ROUND({headerRow[124].Letter}{excelGenerator.CurrentRowIndex}, 2) >= {tol}),\"NO\",\"YES\")");
        }
        protected override int GetTotalEfzRowInBuilding(int buildingFirstRow, int buildingRoomCount)
        {
            // Every building after the first is offset by one extra row, recognised by a first row
            // other than rolStartRow.
            var extraRow = buildingFirstRow != rolStartRow ? 1 : 0;
            // Three rows come before the rooms and each room takes five: a first building starting
            // at row 10 with 4 rooms gives 10 + 3 + 20 = 33, while a later one starting at row 40
            // with 4 rooms gives 40 + 3 + 20 + 1 = 64.
            return buildingFirstRow + 3 + 5 * (buildingRoomCount) + extraRow;
        }

        protected override void CreateROL(List<ComputableEntity> rooms)
        {
            outlineTotalEfzCells = true;
            extraRowAfterTotalEfzCells = true;
            var cDate=DateTime.MinValue;
            // The date tag is parsed first with the configured tag date format, then with a
            // general parse; if the tag is absent or both parses fail, cDate stays
            // DateTime.MinValue and the current time is used.
            if (TagsToReplaceByValue.ContainsKey("<Date>"))
            {
                if (!DateTime.TryParseExact(TagsToReplaceByValue["<Date>"], DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.TagDateFormat, null, System.Globalization.DateTimeStyles.None, out cDate))
                    DateTime.TryParse(TagsToReplaceByValue["<Date>"], out cDate);
            }

            if (cDate == DateTime.MinValue)
            {
                cDate = DateTime.Now;
            }

            // The tag is rewritten as the full month name, a slash and the four-digit year, so the
            // report shows no day.
            TagsToReplaceByValue["<Date>"] = cDate.ToString("MMMM/yyyy");
            // Only Room entities are kept; any other ComputableEntity in the list is left out of
            // both sheets.
            var roomsCast = rooms.OfType<Room>().ToList();
            {
                var calcType = AddGroupName(ROL, "ROL");
                OpenReport(calcType, false);
                var rolSheetIndex = ExcelSheetIndicesByCalcType["ROL"];
                var summarySheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];
                // The ROL sheet at position 8 is made current before its headers are defined and
                // its rows written.
                excelGenerator.SetupNewSheet(rolSheetIndex, 0);
                DefineROLColumnHeaders();

                // Existing ratios are shown in green text, proposed ratios in red, totals in bold
                // black and other fields in regular black, all on white with thin borders.
                rolExistingRatioCF = new CellFormatM(new bool[4], BorderStyles.Thin, ExcelBase.FontName, 11, false,
                    false, "FF00B050",
                    "FFFFFFFF",
                    VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                rolProposedRatioCF = new CellFormatM(new bool[4], BorderStyles.Thin, ExcelBase.FontName, 11, false,
                    false, "FFFF0000",
                    "FFFFFFFF",
                    VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                rolTotalEfzCF = new CellFormatM(new bool[4], BorderStyles.Thin, ExcelBase.FontName, 11, true, false,
                    "FF000000",
                    "FFFFFFFF",
                    VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);
                rolNormalFieldCF = new CellFormatM(new bool[4], BorderStyles.Thin, ExcelBase.FontName, 11, false,
                    false, "FF000000",
                    "FFFFFFFF",
                    VerticalStyles.Center, HorizontalStyles.Center, false, 0.0, 2);

                // This is captured before the rows are written, so GetTotalEfzRowInBuilding can
                // tell that the first building starts here.
                rolStartRow = excelGenerator.CurrentRowIndex;
                // The sheet name and the letters of header columns 123 and 124 are read while the
                // ROL sheet is still current, before GetSheet switches to the summary sheet, and
                // are passed to the summary builder along with rolStartRow.
                var sheetName = excelGenerator.GetCurrentSheetName();
                CreateROL(roomsCast, true, false, ROL);

                var pass = excelGenerator.HeaderRow[123].Letter;
                var value = excelGenerator.HeaderRow[124].Letter;

                excelGenerator.GetSheet(summarySheetIndex);
                CreateROLEFZSummary(roomsCast, sheetName, rolStartRow, pass, value);


                // Sheets outside the ROL and ROL-Summary positions are deleted before the save, so
                // the saved ROL report keeps just these two.
                excelGenerator.DeleteUnusedSheets(new[] {rolSheetIndex, summarySheetIndex});

                excelGenerator.SaveReport(ReportPath);
            }
        }
    }
}
