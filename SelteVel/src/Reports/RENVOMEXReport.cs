/*
 * Builds a two-sheet spreadsheet report from a list of rooms. CreateROL fills the ROL sheet with
 * each building's name row and its room rows, then switches to the summary sheet and calls
 * CreateROLEFZSummary, which writes one formula row per building and then a totals row. The
 * summary formulas find the ROL sheet by its name and reach its rows through numbers computed by
 * GetTotalEfzRowInBuilding, which assumes one name row and five rows per room. Before the workbook
 * is saved to ReportPath, every sheet except these two is deleted.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    /// <summary>
    /// Report variant for the "RENVOMEX Template": it writes a room-by-room ROL sheet and a
    /// per-building EFZ summary sheet, then deletes every other sheet in the workbook.
    /// </summary>
    class RENVOMEXReport : DefaultReport
    {

        public override int TemplateVersion { 
            get
            {
                return 2;
            }        
        }
        public override string TemplateName { 
            get
            {
                return "RENVOMEX Template";
            }        
        }

        /// <summary>
        /// Writes one row per building: it merges the print-area cells of the current row with a
        /// thin border, places the name in column 2 and appends the row.
        /// GetFirstRoomAdfRowInBuilding and GetTotalEfzRowInBuilding count this as exactly one row,
        /// so adding rows here means changing both.
        /// </summary>
        protected override void AddBuildingNameRows(string buildingName)
        {
            excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, ReportGenerator.BorderStyles.Thin);
            excelGenerator.StartCurrentDataRow();
            excelGenerator.AddDataToColumn(2, buildingName, buildingNameCF, ReportGenerator.CellBorder.ALL);
            excelGenerator.AppendCurrentDataRow();
        }

        /// <summary>
        /// Per-room check. It returns "NO" when the header 101 value four rows below the current
        /// row is under passValue and the header 124 value on the current row, rounded to two
        /// places, is at least minRoomArea; otherwise it returns "YES". With the current row at 12,
        /// the two references point at rows 12 and 16.
        /// </summary>
        protected override string GetRolMeetsCriteriaFormula(Dictionary<int, ColumnInfo> headerRow, double passValue, double tolValue)
        {
            double minRoomArea = 1;
            // InvariantCulture keeps the decimal point in passValue, so a value such as 0.8 is
            // written as 0.8 on any machine culture and the formula stays valid.
            string cellFormula = string.Format(CultureInfo.InvariantCulture, "=IF(AND({1}{5}<{2},ROUND({0}{4}, 2) >= {3}),\"NO\",\"YES\")",
                headerRow[124].Letter, headerRow[101].Letter, passValue, minRoomArea, excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex + 4);
                       
            return cellFormula;
        }

        protected override int GetTotalEfzRowInBuilding(int buildingFirstRow, int buildingRoomCount)
        {
            // Adds one building-name row plus five rows per room, which lands on the total EFZ
            // row. For example, first row 10 with 3 rooms gives 10 + 1 + 15 = 26.
            // CreateROLEFZSummary takes every ROL row reference it uses from this value.
            return buildingFirstRow + 1 + ((5)*buildingRoomCount); //standard
        }

        protected override int GetFirstRoomAdfRowInBuilding(int buildingFirstRow)
        {
            // The building name takes 1 row here, so a building's first ADF row follows it.
            return buildingFirstRow + 1;
        }

        protected override void CreateROL(List<ComputableEntity> rooms)
        {
            //Report Assumptions
            outlineTotalEfzCells = true;
            // These flags are set before the row-writing CreateROL overload is called further
            // down.
            extraRowAfterTotalEfzCells = true; //for summary sheet
            
            // MinValue marks that no date was found. The exact parse uses the configured tag date
            // format and the general TryParse is the fallback. A failed parse also leaves
            // MinValue, so a missing or unreadable tag falls through to the current time.
            System.DateTime selectedCreationDate = System.DateTime.MinValue;
            if (TagsToReplaceByValue.ContainsKey("<Date>"))
            {
                if (!System.DateTime.TryParseExact(TagsToReplaceByValue["<Date>"], DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.TagDateFormat, null, System.Globalization.DateTimeStyles.None, out selectedCreationDate))
                    System.DateTime.TryParse(TagsToReplaceByValue["<Date>"], out selectedCreationDate);
            }

            if (selectedCreationDate == System.DateTime.MinValue)
            {
                selectedCreationDate = System.DateTime.Now;
            }
            
            // The tag is rewritten as the full month name and four-digit year separated by a
            // slash. No culture is passed, so the current culture is used.
            TagsToReplaceByValue["<Date>"] = selectedCreationDate.ToString("MMMM/yyyy");

            List<Room> roomsByBuilding = rooms.OfType<Room>().ToList();
            string rolSheetName = AddGroupName(Helper.CalculationType.ROL, "ROL");

            OpenReport(rolSheetName, false);

            // Both keys must exist in ExcelSheetIndicesByCalcType or the indexer throws. These two
            // indices are also the only sheets kept when unused sheets are deleted.
            int rolExcelSheetIndex = ExcelSheetIndicesByCalcType["ROL"];
            int rolSummaryExcelSheetIndex = ExcelSheetIndicesByCalcType["ROL-Summary"];

            excelGenerator.SetupNewSheet(rolExcelSheetIndex, 0);

            DefineROLColumnHeaders();

            // The four formats differ only in the first colour argument and, for rolTotalEfzCF,
            // the bold flag. They are fields, so the summary method reuses rolNormalFieldCF
            // afterwards.
            rolExistingRatioCF = new CellFormatM(new bool[] { false, false, false, false },
            ReportGenerator.BorderStyles.Thin, ExcelBase.FontName, 11, false, false,
            "FF00B050", "FFFFFFFF", ReportGenerator.VerticalStyles.Center, ReportGenerator.HorizontalStyles.Center, false);

            rolProposedRatioCF = new CellFormatM(new bool[] { false, false, false, false },
                ReportGenerator.BorderStyles.Thin, ExcelBase.FontName, 11, false, false,
                "FFFF0000", "FFFFFFFF", ReportGenerator.VerticalStyles.Center, ReportGenerator.HorizontalStyles.Center, false);

            rolTotalEfzCF = new CellFormatM(new bool[] { false, false, false, false },
                ReportGenerator.BorderStyles.Thin, ExcelBase.FontName, 11, true, false,
                "FF000000", "FFFFFFFF", ReportGenerator.VerticalStyles.Center, ReportGenerator.HorizontalStyles.Center, false);

            rolNormalFieldCF = new CellFormatM(new bool[] { false, false, false, false },
                ReportGenerator.BorderStyles.Thin, ExcelBase.FontName, 11, false, false,
                "FF000000", "FFFFFFFF", ReportGenerator.VerticalStyles.Center, ReportGenerator.HorizontalStyles.Center, false);

            // Captured before any room rows are written. The summary uses it as the first
            // building's starting row on the ROL sheet.
            rolStartRow = excelGenerator.CurrentRowIndex;

            // The sheet name is read while ROL is still the current sheet, because the summary
            // formulas refer to it by name after the switch below.
            string rolName = excelGenerator.GetCurrentSheetName();
            CreateROL(roomsByBuilding, ratioInNewRows: true, useSqFeet: false, Helper.CalculationType.ROL);

            // Read after the rows are written and before switching sheets. Header 123 is the
            // column echoed in summary column B, and header 124 is the column used for C and for
            // the worst-room lookups.
            string efzCellLetter = excelGenerator.HeaderRow[123].Letter;
            string efzCellAfterImprovementLetter = excelGenerator.HeaderRow[124].Letter;

            excelGenerator.GetSheet(rolSummaryExcelSheetIndex);

            CreateROLEFZSummary(roomsByBuilding, rolName, rolStartRow, efzCellLetter, efzCellAfterImprovementLetter);

            // Every other template sheet is removed before saving, so the report holds only these
            // two.
            excelGenerator.DeleteUnusedSheets(new int[] { rolExcelSheetIndex, rolSummaryExcelSheetIndex });

            excelGenerator.SaveReport(ReportPath);
        }

        protected override void CreateROLEFZSummary(List<Room> rooms, string rolSheetName, int rolStartRow, string efzSqMColLetter, string efzSqFtColLetter)
        {
            #region ##TABLE TEMPLATE##
            //ORIGINAL TABLE STRUCTURE/TEMPLATE
            //| Row | Col A| Col B      | Col C      | Col D | Col E | Col F | Col G     | Col H    | Col J    |       Col K |
            // -------------------------------------------------------- 
            // |  1  | Room |	Ex EFZ    | Pr EFZ     | Pr R?	| No. People | Tot Ventil| Opt1    | Opt2     | Opt3    | Opt4 |
            // |  2  | Room |	Ex EFZ    | Pr EFZ     | Pr R?	| No. People | Tot Ventil| Opt1    | Opt2     | Opt3    | Opt4 |
            // |  3  |TOTALS|	SUM(A1:A2)| SUM(B1:B2) | 	
            #endregion

            int removeStartCellsOffset = 0;
            // Twenty cells per row map to columns A through T, so cell index 12 is column M, 18 is
            // S and 19 is T.
            int colLength = 20;

            // Summary rows start here, and the totals row sums columns B and C from this row down.
            int firstRow = excelGenerator.GetStartingRowNumber("A"); //start of the summary table
            int currentRow = firstRow; //this is the current row value
            // Rooms must arrive grouped by building. A summary row is written each time the name
            // changes, so a building whose rooms are split apart gets more than one row.
            string buildingName = rooms[0].BuildingName;
            int buildingRoomCount = 0;
            // Holds each building's first row on the ROL sheet. It starts at rolStartRow and moves
            // past each building once that building's row is written.
            int sourcePageFirstRow = rolStartRow;

            CellFormatM labelFor5xSumValuesCF;
            // Built as a new object from rolNormalFieldCF, so setting format id 9 (percentage)
            // affects only this copy.
            labelFor5xSumValuesCF = new CellFormatM(rolNormalFieldCF);
            labelFor5xSumValuesCF.NumberFormatId = 9; //Percentage

            List<RowM> resultRows = new List<RowM>();

            //16/10/2018 - rule change - calculations will take worst case in the building instead of EFZ on sqm
            excelGenerator.SetCellValue("Worst Affected Room Loss %", "M2");
            excelGenerator.SetCellValue("Worst EFZ Sq. Ft", "N2");
            excelGenerator.SetCellValue("Worst Affected Room Type", "O2");
            excelGenerator.SetCellValue("Worst Affected Room Name", "P2");

            excelGenerator.SetCellValue("Ex Value", "Q2");
            excelGenerator.SetCellValue("Pr Value", "R2");

            //16/10/2018 - rule change - calculations will take worst case in the building instead of EFZ on sqm
            for (int i = 0; i <= rooms.Count; i++) //loop all BuildingRoomsResult
            {
                // The loop runs one step past the end. On that step bResult is null, which writes
                // the last building's row.
                Room bResult = (i < rooms.Count) ? rooms[i] : null;

                // The previous building's row is written when the name changes or the list ends,
                // before the current room is counted.
                if ((i == rooms.Count) || !buildingName.Equals(bResult.BuildingName)) //case end of file
                {
                    int totalEfzRowInBuilding = GetTotalEfzRowInBuilding(sourcePageFirstRow, buildingRoomCount);

                    RowM row = new RowM(colLength);
                    row.Cells[0].Content = buildingName;
                    // Column B echoes the building's total from the header 123 column and shows an
                    // empty string when that cell is empty. Column C does the same for header 124.
                    row.Cells[1].Content = string.Format(@"=IF({0}!{1}{2}="""", """",{0}!{1}{2})", rolSheetName, efzSqMColLetter, totalEfzRowInBuilding);
                    row.Cells[2].Content = string.Format(@"=IF({0}!{1}{2}="""", """",{0}!{1}{2})", rolSheetName, efzSqFtColLetter, totalEfzRowInBuilding);
                    // Column D is YES when any ROL row from the building's first row + 1 to the
                    // row above the total has "NO" in column Y, the value
                    // GetRolMeetsCriteriaFormula gives a failing room.
                    row.Cells[3].Content = string.Format(@"=IF(COUNTIF('{0}'!{1}{2}:'{0}'!{1}{3},  ""NO"") > 0, ""YES"", ""NO"")",
                        rolSheetName, "Y", sourcePageFirstRow + 1, (totalEfzRowInBuilding - 1) );
                    row.Cells[4].Content = 5;//newNrOFPeople
                    row.Cells[5].Content = 5;//totalVentNeeded

                    // Columns E and F both hold 5, so option one equals C × 5 × (100 / 5) = C ×
                    // 100. The later options multiply G by 3 to 6: for C = 2, G = 200 and K =
                    // 1200.
                    row.Cells[6].Content = string.Format(@"=IF(C{0} = """","""", C{1}*E{2}*(100 / F{3}))", currentRow, currentRow, currentRow, currentRow); //Option One
                    row.Cells[7].Content = string.Format(@"=IF(C{0} = """","""",G{1}*3)", currentRow, currentRow); //Option Two
                    row.Cells[8].Content = string.Format(@"=IF(C{0} = """","""",G{1}*4)", currentRow, currentRow); //Option Three
                    row.Cells[9].Content = string.Format(@"=IF(C{0} = """","""",G{1}*5)", currentRow, currentRow); //Option Four
                    row.Cells[10].Content = string.Format(@"=IF(C{0} = """","""",G{1}*6)", currentRow, currentRow); //Option Five

                    // Column M joins Q and R, each scaled by 100, into one text value. For
                    // example, 0.2 and 0.35 give "20% to 35%".
                    row.Cells[12].Content = string.Format(@"=CONCATENATE(Q{0} * 100, ""% to "", R{0} * 100, ""%"" )", currentRow); //Original % for Vent 

                    //16/10/2018 - rule change - calculations will take worst case in the building instead of EFZ on sqm
                    row.Cells[13].Content = string.Format(@"=MAX({0}!{1}{2}:{0}!{1}{3})",
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding -1);//WORST AFFECTED ROOM EFZ
                    // Columns O, Q, R, S and T find the worst room the same way. MATCH gives the
                    // first position of the header 124 maximum within the building's rows, and
                    // adding sourcePageFirstRow - 1 turns that into a sheet row. For first row 10
                    // and position 7 this is row 16. O then reads column 5 of that row through
                    // ADDRESS and INDIRECT.
                    row.Cells[14].Content = string.Format("=INDIRECT(\"{0}!\"&ADDRESS(MATCH(MAX({0}!{1}{2}:{0}!{1}{3}), {0}!{1}{2}:{0}!{1}{3}, 0) + {4}, 5))",
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding - 1, sourcePageFirstRow - 1);//WORST AFFECTED ROOM TYPE
                    // Column P joins the row number and name fetched into S and T, with a space
                    // between them.
                    row.Cells[15].Content = string.Format("=CONCATENATE(S{0}, \" \", T{0})", currentRow); //WORST AFFECTED ROOM DESCRIPTION

                    // Q and R read four rows below the matched row, in columns 8 and 13. For
                    // matched row 16 they read row 20.
                    row.Cells[16].Content = string.Format("=INDIRECT(\"{0}!\"&ADDRESS((MATCH(MAX({0}!{1}{2}:{0}!{1}{3}), {0}!{1}{2}:{0}!{1}{3}, 0) + {4}) + 4, 8))", 
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding - 1 , sourcePageFirstRow - 1);//WORST_EX_TEMP
                    row.Cells[17].Content = string.Format("=INDIRECT(\"{0}!\"&ADDRESS((MATCH(MAX({0}!{1}{2}:{0}!{1}{3}), {0}!{1}{2}:{0}!{1}{3}, 0) + {4}) + 4, 13))",
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding - 1, sourcePageFirstRow - 1);//WORST_PR_TEMP

                    // S and T read columns 1 and 2 of the matched row itself.
                    row.Cells[18].Content = string.Format("=INDIRECT(\"{0}!\"&ADDRESS(MATCH(MAX({0}!{1}{2}:{0}!{1}{3}), {0}!{1}{2}:{0}!{1}{3}, 0) + {4}, 1))",
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding - 1, sourcePageFirstRow - 1);//WORST_AFFECTED_ROW_NO
                    row.Cells[19].Content = string.Format("=INDIRECT(\"{0}!\"&ADDRESS(MATCH(MAX({0}!{1}{2}:{0}!{1}{3}), {0}!{1}{2}:{0}!{1}{3}, 0) + {4}, 2))",
                        rolSheetName, efzSqFtColLetter, sourcePageFirstRow, totalEfzRowInBuilding - 1, sourcePageFirstRow - 1);//WORST_AFFECTED_ROW_NAME
                    
                    // Every cell first gets the shared normal format, and then Q and R are
                    // switched to the percentage copy.
                    for (int c = 0; c < colLength; c++)
                    {
                        row.Cells[c].Format = rolNormalFieldCF;
                    }

                    row.Cells[16].Format = labelFor5xSumValuesCF;
                    row.Cells[17].Format = labelFor5xSumValuesCF;

                    currentRow = currentRow + 1;
                    buildingRoomCount = 0;
                    // The next building starts four rows past this building's total row. For
                    // example, total row 26 gives 30.
                    sourcePageFirstRow = totalEfzRowInBuilding + 4; //next building first row

                    resultRows.Add(row);

                    // On the final pass there is no room to take a name from, so the name advances
                    // only while rooms remain.
                    if (i < rooms.Count)
                    {
                        buildingName = bResult.BuildingName;
                    }
                }

                // Counting after the row is written makes the room that triggered the change the
                // first room of the new building.
                if ((bResult != null))
                {
                    buildingRoomCount += 1;
                }

            }
            // END LOOP

            if (resultRows.Count > 0)
            {
                //Add total row
                int lastRow = currentRow - 1; //last row of the results

                RowM totalsRow = new RowM(colLength);
                string totalsRowFontName = ExcelBase.FontName;
                const double TOTALS_ROW_FONT_SIZE = 11;
                const bool TOTALS_ROW_BOLD = true;
                const bool TOTALS_ROW_ITALIC = false;
                const string TOTALS_ROW_COLOR = "FFF79646";
                // InsertFont gets the same name, size, bold, italic and colour values that
                // SetFonts then applies to the three total cells.
                excelGenerator.InsertFont(totalsRowFontName, (int)TOTALS_ROW_FONT_SIZE, TOTALS_ROW_BOLD, TOTALS_ROW_ITALIC, TOTALS_ROW_COLOR);

                totalsRow.Cells[0].Content = "Total";
                totalsRow.Cells[0].Format.SetFonts(totalsRowFontName, TOTALS_ROW_FONT_SIZE, TOTALS_ROW_BOLD, TOTALS_ROW_ITALIC, TOTALS_ROW_COLOR);
                // Totals cover only columns B and C, from firstRow to the last building row.
                // lastRow is raised afterwards so the print area includes the totals row.
                totalsRow.Cells[1].Content = string.Format("=SUM(B{0}:B{1})", firstRow, lastRow);
                totalsRow.Cells[1].Format.SetFonts(totalsRowFontName, TOTALS_ROW_FONT_SIZE, TOTALS_ROW_BOLD, TOTALS_ROW_ITALIC, TOTALS_ROW_COLOR);
                totalsRow.Cells[2].Content = string.Format("=SUM(C{0}:C{1})", firstRow, lastRow);
                totalsRow.Cells[2].Format.SetFonts(totalsRowFontName, TOTALS_ROW_FONT_SIZE, TOTALS_ROW_BOLD, TOTALS_ROW_ITALIC, TOTALS_ROW_COLOR);

                resultRows.Add(totalsRow);
                lastRow = lastRow + 1;
                //---------------------
                excelGenerator.CreateRows(resultRows, string.Format("{0}{1}", GetLetterFor(removeStartCellsOffset), firstRow));
                excelGenerator.HideColumnsByIndex(new HashSet<int>() { 19, 20 }, false);

                // Conditional formatting covers columns G to K from the first summary row down to
                // MaxRowsCount, not only the rows written. The G reference in the formula is
                // relative, so it moves with each cell of the range.
                string conditionRefRange = string.Format(@"G{0}:K{1}", firstRow, MaxRowsCount);

                uint differentialFormatId = excelGenerator.CreateDifferentialFormats("FF000000", "", false, false, 2, "£0.00");
                string conditionFormula = string.Format(@"G{0}<>"" """, firstRow);
                excelGenerator.SetConditionalFormatting(conditionRefRange, ConditionalFormatValues.Expression, differentialFormatId, conditionFormula);

                // The print area runs from A1 to column K of the totals row, so columns L onward,
                // including the worst-room columns M to T, fall outside it.
                excelGenerator.SetPagePrintArea(@"$A$1", string.Format(@"$K${0}", lastRow));
            }
        }
    }
}
