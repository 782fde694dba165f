/*
 * Builds a one-sheet Excel summary. Rows are grouped by building, then floor, room and window, and
 * each result group shows existing, proposed and percentage reduction values for VSC, daylight
 * distribution, APSH and the WPSH results headed as view out. InitialiseReport registers
 * CreateSummary under the DD key. The entity-list CreateSummary opens the template, writes the
 * header through DefineSummaryColumns, fills the rows through the room-list overload, then saves.
 * Column ids such as 600 or 1002 are shared between the header definition and every
 * AddDataToColumn call, so they must stay in step. Room and floor cells that span several window
 * rows are merged after those rows are appended.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    class ValranoReport : ExcelBase
    {
        public override int TemplateVersion
        {
            get { return 1; }
        }

        public override string TemplateName
        {
            get { return "Valrano Template"; }
        }

        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            // All three calculation types must be selected, because CreateSummary reads VSC,
            // daylight distribution and APSH results for each room and window. The report is
            // registered under the DD key only.
            if (calcTypes[(int)Helper.CalculationType.VSC] &&
                calcTypes[(int)Helper.CalculationType.APSH] &&
                calcTypes[(int)Helper.CalculationType.DD])

                reportDelegatesDict.Add(Helper.CalculationType.DD, CreateSummary);
            else
                throw new Exception("Please select VSC, DD and APSH calculations");
        }

        /// <summary>
        /// Declares 17 header columns. The first argument is the position in list order, from 0 to
        /// 16. The second is the column id that AddDataToColumn uses later, so a matching id ties a
        /// header to its data cells. The VSC (600s), DD (200s), APSH (700s) and view out (1000s)
        /// groups each hold Existing, Proposed and % Reduction.
        /// </summary>
        private void DefineSummaryColumns()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            // Starts at -1 so the first ++index gives 0.
            int index = -1;
            columns.Add(new ColumnInfo(++index, 2, "Floor"));
            columns.Add(new ColumnInfo(++index, 3, "Room"));

            columns.Add(new ColumnInfo(++index, 7, "Window"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 600, "Existing"));
            columns.Add(new ColumnInfo(++index, 601, "Proposed"));
            columns.Add(new ColumnInfo(++index, 602, "% Reduction"));

            columns.Add(new ColumnInfo(++index, 10, "Whole Room Sqm"));
            columns.Add(new ColumnInfo(++index, 200, "Previous Sqm"));
            columns.Add(new ColumnInfo(++index, 201, "Proposed Sqm"));
            columns.Add(new ColumnInfo(++index, 202, "% Reduction"));

            columns.Add(new ColumnInfo(++index, 700, "Existing"));
            columns.Add(new ColumnInfo(++index, 701, "Proposed"));
            columns.Add(new ColumnInfo(++index, 702, "% Reduction"));

            columns.Add(new ColumnInfo(++index, 1000, "Existing"));
            columns.Add(new ColumnInfo(++index, 1001, "Proposed"));
            columns.Add(new ColumnInfo(++index, 1002, "% Reduction"));


            // 1002 is the id of the last column declared above.
            excelGenerator.CreateHeaderRow(columns, 1002);

        }


        /// <summary>
        /// Entry point registered in InitialiseReport. The steps run in order: open the template,
        /// set the border style, set up sheet 1, write the header, write the data rows, remove the
        /// other sheets and save.
        /// </summary>
        private void CreateSummary(List<ComputableEntity> rooms)
        {
            // Keeps only Room entities, so anything else in the list is left out of the report.
            // List<Room> does not convert to List<ComputableEntity>, so the call below binds to
            // the room-list overload instead of calling this method again.
            var roomsCollection = rooms.OfType<DrasaVan.DataAccessLayer.Framework.Room>().ToList();
            ReportName = $"VSC-DD-APSH-{ModelName}";

            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.SetupNewSheet(1, 0);

            DefineSummaryColumns();

            CreateSummary(roomsCollection);

            // Keeps only sheet 1, the one set up above.
            excelGenerator.DeleteUnusedSheets(new int[] { 1 });
            excelGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes one row per window, grouped by building and then floor. Room-level and
        /// floor-level cells are merged after their rows are written.
        /// </summary>
        private void CreateSummary(List<Room> rooms)
        {
            var vscResults = CalculationResults.GetInstance(Helper.CalculationType.VSC, Helper.Regulations.TALDETEC2022, "meter");
            var ddResults = CalculationResults.GetInstance(Helper.CalculationType.DD, Helper.Regulations.TALDETEC2022, "meter");
            var apshResults = CalculationResults.GetInstance(Helper.CalculationType.APSH, Helper.Regulations.TALDETEC2022, "meter");
            // Feeds the view out columns (1000 to 1002).
            var viewOutResults = CalculationResults.GetInstance(Helper.CalculationType.WPSH, Helper.Regulations.TALDETEC2022, "meter");
            var ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
            var rBll = roomBll;
            // Runs once for the whole room list, before any room.Windows access below.
            rBll.GetWindows(rooms, null);

            var bldgs = rooms.GroupBy(groupRoomsByBuildingName);
            foreach(var building in bldgs)
            {
                List<Room> bldgRooms = building.ToList();
                // Building title row: the name goes in column id 2 and is merged across the print
                // area, above that building's floors.
                excelGenerator.StartCurrentDataRow();
                excelGenerator.AddDataToColumn(2, bldgRooms[0].BuildingName, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, true, BorderStyles.Thin);
                excelGenerator.AppendCurrentDataRow();
                var floors = bldgRooms.GroupBy(groupRoomsByFloorName);
                foreach (var floor in floors)
                {
                    // Row index before this floor's first window row, used for the column A merge
                    // further down.
                    int start = excelGenerator.CurrentRowIndex;
                    List<Room> floorRooms = floor.ToList();
                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        Room room = floorRooms[i];
                        // Rooms without windows produce no rows, so a floor made up only of such
                        // rooms adds nothing.
                        if (room.Windows.HasNoElement()) continue;
                        // When the project ignores north faces and AreAllWindowsInRoomNorthFacing
                        // holds, every APSH and view out cell of this room shows "North" instead
                        // of a result.
                        bool isIgnoringNorthFace = ignoreNorthFace && AreAllWindowsInRoomNorthFacing(room);
                        int windowCount = room.Windows.Count;
                        for(int w=0; w< windowCount; w++)
                        {
                            Window window = room.Windows[w];

                            excelGenerator.StartCurrentDataRow();
                            excelGenerator.AddDataToColumn(2, room.FloorName, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(3, room.Name, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(7, window.Name, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(6, room.RoomType, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);

                            // VSC
                            var vscResult = vscResults.GetResults(window);
                            // VSC is read per window, so each window row gets its own values.
                            excelGenerator.AddDataToColumn(600, CreateCellValue(vscResult.Existing, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(601, CreateCellValue(vscResult.Proposed, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(602, CreateCellValue(vscResult.Ratio, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);

                            // DD is a room-level result, so it is written only on the room's first
                            // window row. The other rows are blank so that merging keeps a single
                            // value.
                            if(w == 0)
                            {
                                // DD
                                var ddResult = ddResults.GetResults(room) as DDResultDetails;
                                // The as-cast yields null when the result is not a
                                // DDResultDetails, and reading RoomArea then throws.
                                excelGenerator.AddDataToColumn(10, ddResult.RoomArea, null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(200, CreateCellValue(ddResult.Existing, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(201, CreateCellValue(ddResult.Proposed, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(202, CreateCellValue(ddResult.Ratio, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            }
                            else
                            {
                                // Blank cells keep the bordered grid intact on the rows that are
                                // merged into the first one.
                                excelGenerator.AddDataToColumn(10, "", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(200, "", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(201, "", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(202, "", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            }


                            // A room is either all North or all results, because the flag is
                            // computed once per room.
                            if (isIgnoringNorthFace)
                            {
                                // APSH

                                excelGenerator.AddDataToColumn(700, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(701, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(702, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);

                                // view Out
                                excelGenerator.AddDataToColumn(1000, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(1001, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(1002, "North", null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            }
                            else
                            {

                                // APSH
                                var apshResult = apshResults.GetResults(window);
                                // APSH and view out values come per window, as VSC does.
                                excelGenerator.AddDataToColumn(700, CreateCellValue(apshResult.Existing, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(701, CreateCellValue(apshResult.Proposed, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(702, CreateCellValue(apshResult.Ratio, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);

                                // view Out
                                var viewOutResult = viewOutResults.GetResults(window);
                                excelGenerator.AddDataToColumn(1000, CreateCellValue(viewOutResult.Existing, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(1001, CreateCellValue(viewOutResult.Proposed, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);
                                excelGenerator.AddDataToColumn(1002, CreateCellValue(viewOutResult.Ratio, 0, "N/R"), null, CellBorder.ALL, -1, "", VerticalStyles.None, HorizontalStyles.None);



                            }

                            // Closes this window's row. start_ below is computed from
                            // CurrentRowIndex after these appends.
                            excelGenerator.AppendCurrentDataRow();
                        }
                        if(windowCount > 1)
                        {
                            // Counts back one row per window from the current index. For example,
                            // an index of 13 after three windows gives start_ = 10.
                            int start_ = excelGenerator.CurrentRowIndex - windowCount;
                            int end_ = excelGenerator.PreviousRowIndex;
                            // If header index 0 maps to column A, then B, D and H to K are Room,
                            // Room Use and the four whole-room DD columns. The per-window columns
                            // stay unmerged.
                            excelGenerator.Merge($"B{start_}", $"B{end_}");
                            excelGenerator.Merge($"D{start_}", $"D{end_}");
                            excelGenerator.Merge($"H{start_}", $"H{end_}");
                            excelGenerator.Merge($"I{start_}", $"I{end_}");
                            excelGenerator.Merge($"J{start_}", $"J{end_}");
                            excelGenerator.Merge($"K{start_}", $"K{end_}");   
                        }
                    }
                    // A merge is only needed when the floor produced more than one row. A floor
                    // with a single row, or none, keeps column A as it is.
                    if (start < excelGenerator.PreviousRowIndex)
                    {
                        excelGenerator.Merge($"A{start}", $"A{excelGenerator.PreviousRowIndex}");
                    }
                }
            }
            // Fills the <ClientName> tag from the company in ReportSettings, and CreateSheet below
            // applies it.
            TagsToReplaceByValue["<ClientName>"] = ReportSettings.Instance.Company;
            // A to Q spans 17 columns, one for each header column defined in DefineSummaryColumns.
            excelGenerator.CreateSheet("A", "Q", TagsToReplaceByValue);
        }




    }
}
