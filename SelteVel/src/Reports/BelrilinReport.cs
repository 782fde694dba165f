/*
 * Builds an Excel report from a template by writing one group of worksheets for each enabled
 * calculation type, plus a per-building summary breakdown. InitialiseReport registers a
 * sheet-writing delegate in reportDelegatesDict for each enabled type, opens the workbook and sets
 * shared cell formatting. CreateAll hands the work to the base class. Each Create method selects a
 * sheet with GetSheet before writing, because every write goes to whichever sheet excelGenerator
 * has active. The window-based methods also add per-building rows to summaryDict, and only the
 * first of them to run fills sheet 1, gated by summaryCreated. FinaliseReport writes the
 * summaryDict breakdown to sheet 2, then saves.
 */
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SelteVel.Reports
{
    // Use this class for creating reports for Belrilin
    // Follows almost exactly the same format as the Excel Output
    // But with the new addition of a special summary Window table                  
    internal partial class BelrilinReport : ExcelBase
    {

        // Requested by Belrilin
        // Adds a summary window table on top of the Excel summary sheet
        // Summary window table contains APSH and VSC pass/fail count by basecase


        // Save memory by keeping only one copy of the summary window table on the sheet
        private bool summaryCreated = false;

        // Save the summary window count and pass/fail value in a dictionary
        Dictionary<CalculationType, List<BuildingRow>> summaryDict = new Dictionary<CalculationType, List<BuildingRow>>();




        /// <summary>
        /// Returns the same provider string for every instance, whatever the settings.
        /// </summary>
        protected override string ReportGeneratorProvider
        {
            get
            {
                return "InteropGenerator";

            }
        }


        // Force the system to generate the report from populated template. 
        public override int TemplateVersion => 1;


        public override string TemplateName => "BelrilinMitadex Template";


        protected override void InitialiseReport()
        {
            // Reinitialise parent class
            base.InitialiseReport();

            // Setup up a dictionary of which work sheet to activate when creating the appropriate calc outputs
            if (calcTypes[(int)CalculationType.ADF]) reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            // Each delegate is added only if its calcTypes flag is set. VSC and APSH filter their
            // entity list with OfType<Window>, while ADF and DD use OfType<Room>, so any entity of
            // the other kind is dropped silently rather than raising an error.
            if (calcTypes[(int)CalculationType.VSC]) reportDelegatesDict.Add(CalculationType.VSC, CreateVSC);
            if (calcTypes[(int)CalculationType.DD]) reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            if (calcTypes[(int)CalculationType.APSH]) reportDelegatesDict.Add(CalculationType.APSH, CreateAPSH);

            // Progress is raised after the delegates are registered and before the workbook is
            // opened.
            OnReportProgress(ReportArgs);


            //solar access sheet doesn't have pass all not pass BCA requirement check box
            if (!calcTypes[(int)CalculationType.ROL])
                ReportName = string.Format("{0}", ModelName);
            else
                reportDelegatesDict[CalculationType.ROL] = CreateROL;

            // Connect Excel report generator
            excelGenerator.OpenReport(TemplatePath, ReportPath);

            // Set the borders, vertical and horizonal alignment to a single set of format that can be used throughout the report
            excelGenerator.BorderWeight = BorderStyles.Hairline;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;

        }


        protected override void FinaliseReport()
        {
            // A key is added only when its row list is non-empty, so if no calculation produced
            // summary rows, sheet 2 is left as the template has it.
            if (summaryDict.Count > 0)
            {
                // Goto the hidden worksheet to create the window table for the summary sheet
                excelGenerator.GetSheet(2);

                // Create the window table

                CreateSummaryBreakDown(summaryDict);

                OnReportProgress(ReportArgs);

            }

            // Save
            excelGenerator.SaveReport(ReportPath);

            // Discounts the finished report from parent class
            base.FinaliseReport();
        }



        // For creating all reports
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations reg, Dictionary<CalculationType, string> grpNamesDict)
        {


            // The group names dictionary is not forwarded here; null is passed to the base in its
            // place.
            try
            {

                // Initialise reports

                base.CreateAll(entitiesDict, selfTest, reg, null);


            }
            catch (Exception ex)
            {
                // Excel is closed before the error is raised. The exception is not rethrown, so
                // callers learn of the failure only through OnReportError, which gets the message
                // text alone.
                excelGenerator.CloseExcel();
                OnReportError(new ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// Writes six sheets (10, 9, 8, 7, 6, 12) from one sorted window list, then records
        /// Daylight summary rows.
        /// </summary>
        private void CreateADF(List<ComputableEntity> rooms)
        {
            // Get all of the windows
            // Create a list then sort it in proper building, floor and room name order
            List<Window> windows = GetAllWindows(rooms.OfType<Room>().ToList());

            winBll.Sort(windows, 0);

            // rowsCount is taken before RemoveNullRoomFromWindows runs, so it reflects the sorted
            // list and not the filtered one.
            rowsCount = windows.Count;

            RemoveNullRoomFromWindows(windows);


            // Goto sheet 10
            excelGenerator.GetSheet(10);

            // Create Daylight Sun
            CreateADFCalc(windows, true);


            //goto sheet 9
            excelGenerator.GetSheet(9);

            // Create Daylight Sky
            CreateADFCalc(windows, false);


            //goto sheet 8
            excelGenerator.GetSheet(8);

            // Create ADF Comparison
            CreateADFComparsion(windows);



            //goto sheet 7
            excelGenerator.GetSheet(7);

            // Create ADF for NEW
            CreateADFProposed( windows);


            //goto sheet 6
            excelGenerator.GetSheet(6);

            // Create ADF for EXISTING
            CreateADFExisting( windows);


            //goto sheet 12
            excelGenerator.GetSheet(12);

            // Create ADF Breakdown
            CreateADFBreakdownColumns( windows);




            // Create summary window list
            List<BuildingRow> summaryWindowList = CreateSummaryBreakdownBuildingRows(CalculationType.Daylight, windows);
            // Stored under Daylight rather than ADF. CreateSummaryBreakDown places this key in
            // columns V–AA and reads its Formula fields there. Dictionary.Add throws if the key
            // already exists, so this method may run only once per report instance.
            if (summaryWindowList.Count > 0)
            {
                // Add it to the summary dictionary
                summaryDict.Add(CalculationType.Daylight, summaryWindowList);
            }


            //goto sheet 1
            //populate summary
            if (!summaryCreated)
            {
                // Only the first of ADF, VSC, DD or APSH to run fills sheet 1; the ones that
                // follow skip it because summaryCreated is already true.
                excelGenerator.GetSheet(1);
                CreateSummary(windows);
                summaryCreated = true;
            }
        }


        /// <summary>
        /// Calls the List&lt;Window&gt; overload of CreateVSC for sheet 4, then builds two summary
        /// sets from the same windows.
        /// </summary>
        private void CreateVSC(List<ComputableEntity> windows)
        {

            // Created pass fail window counts
            List<Window> tmpWindow = windows.OfType<Window>().ToList();
            RemoveNullRoomFromWindows(tmpWindow);

            //goto sheet 4
            excelGenerator.GetSheet(4);

            // Create VSC
            CreateVSC(tmpWindow);



            // WindowVSC rows go to breakdown columns A–F and ESD rows to H–M. Each is added only
            // when it has at least one row.
            List<BuildingRow> summaryWindowList = CreateSummaryBreakdownBuildingRows(CalculationType.WindowVSC, tmpWindow);
            if (summaryWindowList.Count > 0)
            {
                summaryDict.Add(CalculationType.WindowVSC, summaryWindowList);
            }


            summaryWindowList = CreateSummaryBreakdownBuildingRows(CalculationType.ESD, tmpWindow);
            if (summaryWindowList.Count > 0)
            {
                summaryDict.Add(CalculationType.ESD, summaryWindowList);
            }



            //goto sheet 1
            //populate summary

            excelGenerator.GetSheet(1);

            // Unlike the other methods, sheet 1 is selected here even when the summary already
            // exists, so sheet 1 is left active after this call.
            if (!summaryCreated)
            {
                CreateSummary(tmpWindow);
                summaryCreated = true;
            }



        }


        /// <summary>
        /// Collects the windows of the given rooms, sorts them, writes sheet 5 and records
        /// DaylightDistribution summary rows.
        /// </summary>
        private void CreateDD(List<ComputableEntity> rooms)
        {


            // Get all windows
            // Create a list and sort them in proper building, floor, room name order
            List<Room> tmpRoom = rooms.OfType<Room>().ToList();
            // Called on the room list before GetAllWindows collects windows from those same rooms.
            roomBll.GetWindows(tmpRoom, null);

            List<Window> allWindows = GetAllWindows(tmpRoom);
            winBll.Sort(allWindows, 0);

            RemoveNullRoomFromWindows(allWindows);

            //Goto the 5th worksheet
            excelGenerator.GetSheet(5);

            // Commence writing to excel
            CreateDD(allWindows);

            // Create the summary rows from the windows
            List<BuildingRow> summaryWindowList = CreateSummaryBreakdownBuildingRows(CalculationType.DaylightDistribution, allWindows);
            // Add it to the summary dictionary
            if (summaryWindowList.Count > 0)
            {
                // Placed by the breakdown in columns AC–AH.
                summaryDict.Add(CalculationType.DaylightDistribution, summaryWindowList);
            }


            //goto the 1st worksheet
            // Create summary
            if (!summaryCreated)
            {
                excelGenerator.GetSheet(1);
                CreateSummary(allWindows);
                summaryCreated = true;
            }

        }


        /// <summary>
        /// Writes sheet 3 and records APSH summary rows for breakdown columns O–T.
        /// </summary>
        private void CreateAPSH(List<ComputableEntity> windows)
        {

            List<Window> tmpWindow = windows.OfType<Window>().ToList();
            RemoveNullRoomFromWindows(tmpWindow);


            // Goto 3rd worksheet
            excelGenerator.GetSheet(3);

            // Commence writing to excel            
            CreateAPSH(tmpWindow);

            // Create the summary rows from the windows
            List<BuildingRow> summaryWindowList = CreateSummaryBreakdownBuildingRows(CalculationType.APSH, tmpWindow);
            // APSH rows supply annual and winter pass/fail counts instead of the loss bands the
            // other types use.
            if (summaryWindowList.Count > 0)
            {
                // Add it to the summary dictionary
                summaryDict.Add(CalculationType.APSH, summaryWindowList);
            }

            // goto the 1st worksheet
            // Create the first summary sheet            
            if (!summaryCreated)
            {
                excelGenerator.GetSheet(1);
                CreateSummary(tmpWindow);
                summaryCreated = true;
            }

        }

        private void CreateROL(List<ComputableEntity> rooms)
        {
            // Only Room entities are kept. CreateEFZ reads rooms[0], so an empty list would throw
            // there.
            List<Room> solarRooms = rooms.OfType<Room>().ToList();
            
            // ReportName is only reset to ModelName in InitialiseReport when ROL is off.
            // This method is only registered when it is on, so the null test depends on the base
            // class leaving ReportName null.
            if (ReportName == null)
                return;
            //goto 1st worksheet, presum there is only 1 sheet in template
            roomBll.Sort(solarRooms, 0); //sort the room

            // The workbook is opened again with the same template and report paths that
            // InitialiseReport already used, and sheet 1 is then selected for the table.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.GetSheet(1);

            // Commence writing to excel
            CreateEFZ(solarRooms);
        }
        /// <summary>
        /// Writes rooms in pages of 40 rows. Each page has a header row, and the first data row is
        /// 5. A totals row follows the last page. Columns A–C and E, G hold values; the others hold
        /// Excel formulas that refer to the row the room lands on.
        /// </summary>
        private void CreateEFZ(List<Room> rooms)
        {
            int parts = 0;        //say the room number is 230, then parts = 5, serve as the index of the interval
            int interval = 40;   //interval of room
            int red = 5;         //the distance between interval
            // start is the row just after a full page: 45 for the first page. It becomes the
            // totals row.
            int start = interval + red;
            int column = excelGenerator.GetSheetColumnNumber();
            // The table has one more row than a page holds; only indexes 0–39 are ever filled.
            object[,] table = new object[interval + 1, column];

            object[,] value = new object[1, 1];
            // Only the first room's building name is written, to A2, so it assumes all rooms share
            // one building.
            value[0, 0] = rooms[0].BuildingName;
            excelGenerator.CreateRows(value, "A2"); 
            excelGenerator.SetRowHeight(GetLetterFor(0) + 2, 31);


            int multiple = 0;         //when the room number goes beyond 40, multiple serve to be the content distance of rooms

            for (int n = 0; n < rooms.Count; n++)
            {
                // Runs at n = 40, 80, and so on, flushing the finished page before the next room
                // is placed.
                if (n % interval == 0 && n != 0)
                {
                    // Writes the finished page starting at row red, which is its first data row.
                    excelGenerator.CreateRows(table, GetLetterFor(0) + red);

                    // Draw border line for the table excluding the header
                    excelGenerator.DrawBorderLine("A" + (red - 1), "P" + ((interval + red - 1)), SelteVel.ReportGenerator.BorderStyles.Thin, "FF000000");


                    // Trace for the first page break: red goes 5 → 45 and start becomes 85. Header
                    // row 4 is copied to row 45 with a page break there. Then red = 46 (the new
                    // first data row) and start = 86.
                    red = red + interval;
                    start = red + interval;
                    parts = parts + 1;
                    excelGenerator.CopyRangeFromTo("A4", "P4", GetLetterFor(0) + red);
                    excelGenerator.SetPageBreak(red);
                    excelGenerator.SetRowHeight(GetLetterFor(0) + red, 21);
                    red = red + 1;
                    start = start + 1;
                    excelGenerator.DrawBorderLine("A" + (interval + red), "P" + (interval + red), SelteVel.ReportGenerator.BorderStyles.Thin, false, true, false, false);

                    // A fresh array means cells from the previous page are not written a second
                    // time.
                    table = new object[interval + 1, column];

                    // multiple = 40 × parts, so index = n − multiple restarts at 0 on each page;
                    // for example n = 41 gives index 1, which is row 47.
                    multiple = interval * parts;
                }

                int index = n - multiple;
                // Column A joins the room type and the room name with a backslash.
                table[index, 0] = rooms[n].RoomType + "\\"+rooms[n].Name;

                table[index, 1] = rooms[n].FloorName;

                // Column C is the face area multiplied by 10.76391. Columns E and G use the same
                // factor, and column P divides by it again.
                table[index, 2] = (rooms[n].Face.Area) * 10.76391;

                table[index, 3] = "=C" + (red + index) + "/2";

                // Reads the ROL lit-area results: Result[0] goes to E and Result[1] to G. This
                // throws if a room has no ROL entry in LitAreas.
                table[index, 4] = (rooms[n].LitAreas[CalculationType.ROL].Result[0]) * 10.76391;

                table[index, 5] = "=E" + (red + index) + "/C" + (red + index);

                table[index, 6] = (rooms[n].LitAreas[CalculationType.ROL].Result[1]) * 10.76391;

                table[index, 7] = "=G" + (red + index) + "/C" + (red + index);

                table[index, 8] = "=F" + (red + index) + "-H" + (red + index);

                // Column J is E − G, floored at 0. Worked example: C=100, E=60, G=10 gives D=50,
                // F=0.6, H=0.1, I=0.5 and J=50.
                table[index, 9] = "=IF(E" + (red + index) + "-G" + (red + index) + "<0,0,E" + (red + index) + "-G" + (red + index) + ")";
                // Column K is the part of the E−G gap lying below C/4. With the example values, E
                // is not below 25, so K = 25 − 10 = 15.
                table[index, 10] = "=IF(AND(G" + (red + index) + "<C" + (red + index) + "/4,E" + (red + index) + ">G" + (red + index) + "),IF(E"
                    + (red + index) + "<C" + (red + index) + "/4,E" + (red + index) + "-G" + (red + index) + ",(C" + (red + index) + "/4)-G"
                    + (red + index) + "),0)";

                // Column L is the part of the gap between C/4 and C/2, less K. In the example, E ≥
                // 50, so L = 50 − 10 − 15 = 25.
                table[index, 11] = "=IF(AND(G" + (red + index) + "<C" + (red + index) + "/2,E" + (red + index) + ">G" + (red + index) + "),IF(E"
                    + (red + index) + "<C" + (red + index) + "/2,E" + (red + index) + "-G" + (red + index) + "-K" + (red + index) + ",C" + (red + index) + "/2-G"
                    + (red + index) + "-K" + (red + index) + "),0)";

                // Column M is the rest of the gap when G is below C/2: 60 − 10 − 15 − 25 = 10.
                // When G ≥ C/2, K, L and M are all 0.
                table[index, 12] = "=IF(AND(G" + (red + index) + "<C" + (red + index) + "/2,E" + (red + index) + ">G" + (red + index) + "),IF(G"
                    + (red + index) + "<C" + (red + index) + "/2,E" + (red + index) + "-G" + (red + index) + "-K" + (red + index) + "-L"
                    + (red + index) + "),0)";

                // Column N is whatever J leaves after K, L and M. In the example that is 50 − 15 −
                // 25 − 10 = 0; when G ≥ C/2, N equals J.
                table[index, 13] = "=+J" + (red + index) + "-K" + (red + index) + "-L" + (red + index) + "-M" + (red + index) + "";

                // Column O weights the bands 1.5, 1, 1/2 and 1/4. In the example that gives 22.5 +
                // 25 + 5 + 0 = 52.5.
                table[index, 14] = "=1.5*K" + (red + index) + "+L" + (red + index) + "+M" + (red + index)
                   + "/2+N" + (red + index) + "/4";

                // Column P divides O back by the scaling factor: 52.5 / 10.76391 ≈ 4.88.
                table[index, 15] = "=O" + (red + index) + "/" + 10.76391;

                // Each data row gets a hairline border as it is filled.
                excelGenerator.DrawBorderLine("A" + (red + index), "P" + (red + index), SelteVel.ReportGenerator.BorderStyles.Hairline, false, true, false, false);

            }

            // The last page, whether partial or full, is written here. For 45 rooms, rooms 40–44
            // land on rows 46–50.
            excelGenerator.CreateRows(table, GetLetterFor(0) + red);
            // The frame covers the last page's header through the row before start, including any
            // empty slots on a partial page.
            excelGenerator.DrawBorderLine("A" + (red - 1), "P" + (start - 1), SelteVel.ReportGenerator.BorderStyles.Thin, "FF000000");

            excelGenerator.DrawBorderLine("O5", "O" + start, SelteVel.ReportGenerator.BorderStyles.Thin, true, false, false, false);
            excelGenerator.DrawBorderLine("A" + start, "P" + start, SelteVel.ReportGenerator.BorderStyles.Thin, "FF000000");
            // The totals row sits at start, after all 40 slots of the last page, not directly
            // under the last room; for 45 rooms it is row 86.
            excelGenerator.SetPageBreak(start + 1);
            excelGenerator.SetPagePrintArea("$A$1", "$P$" + start);

            // Count the totals

            excelGenerator.SetCellFormula("=SUM(O5:O" + (start - 1) + ")", "O" + start);
            // The sums span from row 5 to the row above the totals, so the rows of every page are
            // included. SUM ignores the text in the copied header rows.
            excelGenerator.SetCellFormula("=SUM(P5:P" + (start - 1) + ")", "P" + start);
            excelGenerator.SetCellValue("Total", "N" + start);


        }


        /// <summary>
        /// Writes up to five side-by-side blocks of six columns each, one block per summary key,
        /// with a blank column between blocks. Below them come a totals row and a percentage row.
        /// </summary>
        private void CreateSummaryBreakDown(Dictionary<CalculationType, List<BuildingRow>> summaryDic)
        {
            // Data starts at row 9. With three building rows, data fills rows 9–11, totals go on
            // row 12 and percentages on row 13.
            int startRow = 9;

            // Each row array has this many cells. Indexes up to 33 (column AH) are written, so the
            // sheet must report at least 34 columns.
            int column = excelGenerator.GetSheetColumnNumber();


            object[] temp = null;
            List<object[]> table = new List<object[]>();


            int maxRowCount = 0;
            foreach (KeyValuePair<CalculationType, List<BuildingRow>> entry in summaryDic)
            {
                // The longest list sets the row count, and shorter lists leave blank cells in
                // their block below their last building.
                maxRowCount = Math.Max(maxRowCount, entry.Value.Count);
            }
            // Because FinaliseReport adds only non-empty lists, this return is reached only if
            // summaryDic itself is empty.
            if (maxRowCount == 0)
                return;


            for (int i = 0; i < maxRowCount; i++)
            {

                // A new array for each row, since the table list keeps references to these arrays.
                temp = new object[column];



                // Window VSC
                if (summaryDic.ContainsKey(CalculationType.WindowVSC))
                {
                    List<BuildingRow> buildings = summaryDic[CalculationType.WindowVSC];
                    if (i < buildings.Count)
                    {
                        BuildingRow summary = buildings[i];
                        // Block A–F: the building address, tested count, pass count and three loss
                        // bands.
                        temp[0] = summary.Address;
                        temp[1] = summary.TotalTestedCount;
                        temp[2] = summary.MeetingTALDETECCount;
                        temp[3] = summary.Between2030Loss;
                        temp[4] = summary.Between3040Loss;
                        temp[5] = summary.Greater40Loss;
                    }
                }

                // Window ESD
                if (summaryDic.ContainsKey(CalculationType.ESD))
                {
                    List<BuildingRow> buildings = summaryDic[CalculationType.ESD];
                    if (i < buildings.Count)
                    {
                        BuildingRow summary = buildings[i];
                        temp[7] = summary.Address;
                        temp[8] = summary.TotalTestedCount;
                        temp[9] = summary.MeetingTALDETECCount;
                        temp[10] = summary.Between2030Loss;
                        temp[11] = summary.Between3040Loss;
                        temp[12] = summary.Greater40Loss;
                    }
                }


                // APSH
                if (summaryDic.ContainsKey(CalculationType.APSH))
                {
                    List<BuildingRow> buildings = summaryDic[CalculationType.APSH];
                    if (i < buildings.Count)
                    {
                        BuildingRow summary = buildings[i];
                        temp[14] = summary.Address;
                        temp[15] = summary.TotalTestedCount;
                        temp[16] = summary.APSHAnnualPass;
                        temp[17] = summary.APSHAnnualFail;
                        temp[18] = summary.APSHWinterPass;
                        temp[19] = summary.APSHWinterFail;
                    }
                }


                // Daylight ADF
                if (summaryDic.ContainsKey(CalculationType.Daylight))
                {
                    List<BuildingRow> buildings = summaryDic[CalculationType.Daylight];
                    if (i < buildings.Count)
                    {
                        BuildingRow summary = buildings[i];
                        temp[21] = summary.Address;
                        temp[22] = summary.TotalTestedCount;
                        // Daylight uses the Formula properties instead of the counts used by the
                        // other blocks.
                        temp[23] = summary.MeetingTALDETECFormula;
                        temp[24] = summary.Between2030LossFormula;
                        temp[25] = summary.Between3040LossFormula;
                        temp[26] = summary.Greater40LossFormula;
                    }
                }


                // Daylight ADD
                if (summaryDic.ContainsKey(CalculationType.DaylightDistribution))
                {
                    List<BuildingRow> buildings = summaryDic[CalculationType.DaylightDistribution];
                    if (i < buildings.Count)
                    {
                        BuildingRow summary = buildings[i];
                        temp[28] = summary.Address;
                        temp[29] = summary.TotalTestedCount;
                        temp[30] = summary.MeetingTALDETECCount;
                        temp[31] = summary.Between2030Loss;
                        temp[32] = summary.Between3040Loss;
                        temp[33] = summary.Greater40Loss;
                    }
                }
                // A row is added even if every key is absent for this index, so each block keeps
                // the same row numbers.
                table.Add(temp);
            }

            if (table.Count > 0)
            {
                temp = new object[column];

                temp[0] = "Total";
                // Each total sums rows 9 to 9 + maxRowCount − 1. With three buildings that is
                // B9:B11, placed in row 12.
                temp[1] = "=SUM(B" + startRow + ":B" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[2] = "=SUM(C" + startRow + ":C" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[3] = "=SUM(D" + startRow + ":D" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[4] = "=SUM(E" + startRow + ":E" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[5] = "=SUM(F" + startRow + ":F" +
                    ((startRow + maxRowCount) - 1) + ")";

                temp[7] = "Total";
                temp[8] = "=SUM(I" + startRow + ":I" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[9] = "=SUM(J" + startRow + ":J" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[10] = "=SUM(K" + startRow + ":K" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[11] = "=SUM(L" + startRow + ":L" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[12] = "=SUM(M" + startRow + ":M" +
                    ((startRow + maxRowCount) - 1) + ")";


                temp[14] = "Total";
                temp[15] = "=SUM(P" + startRow + ":P" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[16] = "=SUM(Q" + startRow + ":Q" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[17] = "=SUM(R" + startRow + ":R" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[18] = "=SUM(S" + startRow + ":S" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[19] = "=SUM(T" + startRow + ":T" +
                    ((startRow + maxRowCount) - 1) + ")";



                temp[21] = "Total";
                temp[22] = "=SUM(W" + startRow + ":W" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[23] = "=SUM(X" + startRow + ":X" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[24] = "=SUM(Y" + startRow + ":Y" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[25] = "=SUM(Z" + startRow + ":Z" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[26] = "=SUM(AA" + startRow + ":AA" +
                    ((startRow + maxRowCount) - 1) + ")";


                temp[28] = "Total";
                temp[29] = "=SUM(AD" + startRow + ":AD" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[30] = "=SUM(AE" + startRow + ":AE" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[31] = "=SUM(AF" + startRow + ":AF" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[32] = "=SUM(AG" + startRow + ":AG" +
                    ((startRow + maxRowCount) - 1) + ")";
                temp[33] = "=SUM(AH" + startRow + ":AH" +
                    ((startRow + maxRowCount) - 1) + ")";
                table.Add(temp);


                // percentageRow is the totals row, the one row that the percentage formulas refer
                // to.
                int percentageRow = startRow + maxRowCount;
                temp = new object[column];

                // Each percentage is 100 × band total / tested total; for example, 40 passes of 50
                // tested gives 80. A zero tested total gives Excel's #DIV/0!.
                temp[2] = "=100*C" + percentageRow + "/B" + percentageRow + "";
                temp[3] = "=100*D" + percentageRow + "/B" + percentageRow + "";
                temp[4] = "=100*E" + percentageRow + "/B" + percentageRow + "";
                temp[5] = "=100*F" + percentageRow + "/B" + percentageRow + "";

                temp[9] = "=100*J" + percentageRow + "/I" + percentageRow + "";
                temp[10] = "=100*K" + percentageRow + "/I" + percentageRow + "";
                temp[11] = "=100*L" + percentageRow + "/I" + percentageRow + "";
                temp[12] = "=100*M" + percentageRow + "/I" + percentageRow + "";

                temp[16] = "=100*Q" + percentageRow + "/P" + percentageRow + "";
                temp[17] = "=100*R" + percentageRow + "/P" + percentageRow + "";
                temp[18] = "=100*S" + percentageRow + "/P" + percentageRow + "";
                temp[19] = "=100*T" + percentageRow + "/P" + percentageRow + "";


                temp[23] = "=100*X" + percentageRow + "/W" + percentageRow + "";
                temp[24] = "=100*Y" + percentageRow + "/W" + percentageRow + "";
                temp[25] = "=100*Z" + percentageRow + "/W" + percentageRow + "";
                temp[26] = "=100*AA" + percentageRow + "/W" + percentageRow + "";


                temp[30] = "=100*AE" + percentageRow + "/AD" + percentageRow + "";
                temp[31] = "=100*AF" + percentageRow + "/AD" + percentageRow + "";
                temp[32] = "=100*AG" + percentageRow + "/AD" + percentageRow + "";
                temp[33] = "=100*AH" + percentageRow + "/AD" + percentageRow + "";

                table.Add(temp);

                // Converts the jagged list into the rectangular array that CreateRows takes. All
                // rows have the same length, so temp.Length serves as the width.
                object[,] arrays = new object[table.Count, column];

                for (int outer = 0; outer < table.Count; outer++)
                {
                    for (int inner = 0; inner < temp.Length; inner++)
                    {
                        arrays[outer, inner] = table[outer][inner];
                    }
                }
                // The whole block is written in one call, starting at A9.
                excelGenerator.CreateRows(arrays, "A" + startRow);
                // Each block gets two medium frames: one around the data rows, and one from row 9
                // down through the percentage row.
                excelGenerator.DrawBorderLine("A" + startRow, "F" + ((startRow + maxRowCount) - 1),
                    BorderStyles.Medium, true, true, true, true);
                excelGenerator.DrawBorderLine("A" + startRow, "F" + (percentageRow + 1),
                    BorderStyles.Medium, true, true, true, true);

                excelGenerator.DrawBorderLine("H" + startRow, "M" + ((startRow + maxRowCount) - 1),
                    BorderStyles.Medium, true, true, true, true);
                excelGenerator.DrawBorderLine("H" + startRow, "M" + (percentageRow + 1),
                    BorderStyles.Medium, true, true, true, true);

                excelGenerator.DrawBorderLine("O" + startRow, "T" + ((startRow + maxRowCount) - 1),
                     BorderStyles.Medium, true, true, true, true);
                excelGenerator.DrawBorderLine("O" + startRow, "T" + (percentageRow + 1),
                     BorderStyles.Medium, true, true, true, true);

                excelGenerator.DrawBorderLine("V" + startRow, "AA" + ((startRow + maxRowCount) - 1),
                    BorderStyles.Medium, true, true, true, true);
                excelGenerator.DrawBorderLine("V" + startRow, "AA" + (percentageRow + 1),
                    BorderStyles.Medium, true, true, true, true);


                excelGenerator.DrawBorderLine("AC" + startRow, "AH" + ((startRow + maxRowCount) - 1),
                    BorderStyles.Medium, true, true, true, true);
                excelGenerator.DrawBorderLine("AC" + startRow, "AH" + (percentageRow + 1),
                    BorderStyles.Medium, true, true, true, true);
            }




        }





    }
}
