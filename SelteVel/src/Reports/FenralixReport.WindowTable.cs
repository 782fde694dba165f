/*
 * Builds the window-by-window table of the report and collects the results behind it. Rooms are
 * grouped by building and then by floor. For each room, DD, ADF and room PSH results are fetched
 * through the getResults delegates, and for each of its windows, VSC and window PSH results. Every
 * window writes one Excel row per template row, and cells are filled from whichever result object
 * owns their column. The shared excelGenerator row cursor drives everything: each room's start row
 * is captured before writing so its columns can be merged afterwards, and each building's first
 * and last rows are stored on its BuildingResult. Only after all rows are appended are the sheet
 * created and the row heights set.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using SelteVel.DataSets;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class FenralixReport : ExcelBase
    {
        /// <summary>
        /// This section adds VSC and DD and ADF and APSH values
        /// </summary>
        private List<BuildingResult> Create_VSC_DD_ADF_APSH(List<Room> rooms, List<RowM> templateRows, Dictionary<CalculationType, Func<ComputableEntity, ResultDetails>> getResults)
        {
            // VSC is optional and is fetched only when its key exists. The DD, ADF, APSH_Window
            // and WPSH_Window delegates are read with the dictionary indexer, which throws
            // KeyNotFoundException if the key is missing.
            bool getVSC = getResults.ContainsKey(CalculationType.VSC);
            List<BuildingResult> buildingResults = new();
            // The project flag on its own excludes nothing. It takes effect only when combined
            // with a room's or a window's north-facing state below.
            bool ignoreNorthFaceAreaInVSCCalc = ProjectDetails.Instance.IgnoreNorthFace;
            _ = ReportSettings.Instance.TaldetecExcludeWindowArea;
            _ = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;
            // Holds the row index of each building name row, so those rows can be given a taller
            // height at the end.
            List<int> allRowIndex = new();

            _ = excelGenerator.HeaderRow;

            // GroupBy keeps the order in which each key first appears, so buildings are written in
            // the order of their first room in the list.
            var groupedRoomsByBuilding = rooms.GroupBy(groupRoomsByBuildingName);

            foreach (var roomGroup in groupedRoomsByBuilding)
            {
                var roomsInCurrentBuilding = roomGroup.ToList();
                // A group produced by GroupBy is never empty, so the first room's building name
                // labels the whole group.
                string currentBuildingName = roomsInCurrentBuilding[0].BuildingName;
                // Captured before AddBuildingNameRows so that it is the index of the name row
                // itself.
                allRowIndex.Add(excelGenerator.CurrentRowIndex);

                AddBuildingNameRows(currentBuildingName); // building name row

                var groupedRoomsByFloor = roomsInCurrentBuilding.GroupBy(groupRoomsByFloorName);

                // used to check if we have to process rooms of a floor twice because they are anchored to
                // more than one floor
                HashSet<string> roomIds = new(StringComparer.OrdinalIgnoreCase);

                // FirstRowIndex is read after the name rows are added, so it points at the
                // building's first data row.
                BuildingResult buildingResult = new BuildingResult(currentBuildingName, new List<CalculationType>
                { CalculationType.DD, CalculationType.ADF, CalculationType.VSC, CalculationType.APSH_Window,
                CalculationType.WPSH_Window, CalculationType.APSH_ROOM, CalculationType.WPSH_Room })
                {
                    FirstRowIndex = excelGenerator.CurrentRowIndex
                };
                buildingResults.Add(buildingResult);

                foreach (var floorGroup in groupedRoomsByFloor)
                {
                    var roomsInCurrentFloor = floorGroup.ToList();
                    string currentFloorName = roomsInCurrentFloor[0].FloorName;

                    foreach (var room in roomsInCurrentFloor)
                    {
                        // Room-level merges at the end span from this row to PreviousRowIndex,
                        // covering every row the room's windows produce.
                        int beforeAddingRow = excelGenerator.CurrentRowIndex; // used to create merged float cells with right borders
                        bool skipRoom = room.Tag is not null && (string)room.Tag == "No Room"; // skip results if room is a 'no room'
                        bool isRoomNorthFacing = AreAllWindowsInRoomNorthFacing(room);
                        // True only when the project flag is on and AreAllWindowsInRoomNorthFacing
                        // reports the room as north facing. It then excludes the room's PSH totals
                        // and switches the room PSH columns to a merged label.
                        bool ignoreNorthFaceArea = ignoreNorthFaceAreaInVSCCalc && isRoomNorthFacing;
                        ResultDetails? ddResults = null, adfResults = null, aPSHRoomResults = null, wPSHRoomResults = null;
                        DDReportDataFields? roomDD = null;
                        ADFReportDataFields? roomADF = null;
                        RoomPSHReportDataFields? roomAPSH = null, roomWPSH = null;
                        if (!skipRoom)
                        {
                            // The room-level PSH results come from the APSH_Window and WPSH_Window
                            // delegates called with the room. The delegates take a
                            // ComputableEntity, so the same delegate serves both rooms and
                            // windows.
                            ddResults = getResults[CalculationType.DD](room);
                            adfResults = getResults[CalculationType.ADF](room);
                            aPSHRoomResults = getResults[CalculationType.APSH_Window](room);
                            wPSHRoomResults = getResults[CalculationType.WPSH_Window](room);
                            ddResults.RoomType = room.RoomType;
                            adfResults.RoomType = room.RoomType;
                            aPSHRoomResults.RoomType = room.RoomType;
                            wPSHRoomResults.RoomType = room.RoomType;
                            aPSHRoomResults.NorthFacing = isRoomNorthFacing;
                            wPSHRoomResults.NorthFacing = isRoomNorthFacing;

                            // No row has been appended since beforeAddingRow was read, so the DD
                            // and ADF objects get the same row index.
                            roomDD = new DDReportDataFields((DDResultDetails)ddResults, room, beforeAddingRow);

                            roomADF = new ADFReportDataFields((ADFResultDetails)adfResults, room, excelGenerator.CurrentRowIndex);
                            roomAPSH = new RoomPSHReportDataFields(aPSHRoomResults, room, ignoreNorthFaceArea, beforeAddingRow);
                            roomWPSH = new RoomPSHReportDataFields(wPSHRoomResults, room, ignoreNorthFaceArea, beforeAddingRow);

                            // Results are filed by floor name. When several floor groups share a
                            // name, their rooms land in the same floor bucket.
                            buildingResult.AddResults(currentFloorName, CalculationType.DD, ddResults); // add dd result
                            buildingResult.AddResults(currentFloorName, CalculationType.ADF, adfResults); // add adf result
                            // add only if ignoring NorthFaceArea is false
                            if (!ignoreNorthFaceArea)
                            {
                                buildingResult.AddResults(currentFloorName, CalculationType.APSH_ROOM, aPSHRoomResults); // add aPSH result
                                buildingResult.AddResults(currentFloorName, CalculationType.WPSH_Room, wPSHRoomResults); // add wPSH result
                            }
                        }

                        // A room without windows writes no rows. Otherwise it writes windows ×
                        // templateRows rows, for example 2 windows × 3 template rows = 6 rows.
                        for (int i = 0; i < room.Windows.Count; i++)
                        {
                            Window window = room.Windows[i];
                            // True only when the project flag is on. A north-facing window in a
                            // project without the flag counts as not north facing here.
                            bool isCurrentWindowNorthFacing = ignoreNorthFaceAreaInVSCCalc && window.IsNorthFacing;
                            if (!skipRoom)
                            {
                                // Reset for every window because the repeating room PSH columns
                                // below overwrite this flag with the raw room north-facing value.
                                // That overwrite stays in place for the rest of that window's
                                // rows.
                                roomAPSH!.IsNorthFacing = ignoreNorthFaceArea;
                                roomWPSH!.IsNorthFacing = ignoreNorthFaceArea;
                            }

                            // When VSC is not requested, VSCReportDataFields receives null.
                            ResultDetails? vscResults = getVSC ? getResults[CalculationType.VSC](window) : null;
                            ResultDetails aPSHWindowResults = getResults[CalculationType.APSH_Window](window);
                            ResultDetails wPSHWindowResults = getResults[CalculationType.WPSH_Window](window);

                            VSCReportDataFields windowVSC = new VSCReportDataFields(vscResults, window);
                            PSHReportDataFields winAPSH = new PSHReportDataFields(aPSHWindowResults, window, isCurrentWindowNorthFacing, beforeAddingRow);
                            PSHReportDataFields WinWPSH = new PSHReportDataFields(wPSHWindowResults, window, isCurrentWindowNorthFacing, beforeAddingRow);

                            // avoid repeating window values if two floors from the same building contains the
                            // same room; a window without a handle (Revit) is keyed by its element id, with its link
                            var windowKey = string.IsNullOrWhiteSpace(window.Id.HandleId) ? (window.IsFromLinkedModel ? window.LinkedModelId + ":" : "") + window.Id.SerializableId : window.Id.HandleId;
                            // Only the first occurrence of a window in a building adds its
                            // results. Its rows are still written every time the window appears.
                            if (!roomIds.Contains(windowKey))
                            {
                                if (getVSC)
                                {
                                    buildingResult.AddResults(currentFloorName, CalculationType.VSC, vscResults!);
                                }

                                // add only if windows are not NorthFacing. NorthFacing windows results are
                                // displayed separately
                                if (!isCurrentWindowNorthFacing)
                                {
                                    buildingResult.AddResults(currentFloorName, CalculationType.APSH_Window, aPSHWindowResults);
                                    buildingResult.AddResults(currentFloorName, CalculationType.WPSH_Window, wPSHWindowResults);
                                }
                                roomIds.Add(windowKey);
                            }

                            // Each template row becomes its own Excel row for the current window,
                            // so the same result objects feed several rows.
                            foreach (var currentRow in templateRows)
                            {

                                excelGenerator.StartCurrentDataRow(normalRowCF);

                                foreach (var cellM in currentRow.Cells)
                                {
                                    // decide which report data field does current cell needs
                                    ReportDataFields? reportDataFields = null;

                                    // The first matching branch wins, so a column inside two
                                    // ranges is served by the earlier branch. A column that
                                    // matches no range leaves reportDataFields null, and
                                    // GetContent receives null.
                                    if (DDColumnName.IsInRange(cellM.ColumnInfo.ColumnName) || cellM.ColumnInfo.ColumnName == 6)
                                    {
                                        reportDataFields = roomDD!;
                                    }
                                    else if (VSCColumnName.IsInRange(cellM.ColumnInfo.ColumnName) || EntityColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = windowVSC!;
                                    }
                                    else if (ADFColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = roomADF;
                                    }
                                    else if (APSHColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = winAPSH;
                                        if (APSHColumnName.IsRepeatingColumn(cellM.ColumnInfo.ColumnName))
                                        {
                                            // The object is created per window, so this switch to
                                            // the window's own north-facing state, regardless of
                                            // the project flag, also holds for later cells of the
                                            // same window.
                                            winAPSH.IsNorthFacing = window.IsNorthFacing;
                                        }
                                    }
                                    else if (WPSHColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = WinWPSH;
                                        if (WPSHColumnName.IsRepeatingColumn(cellM.ColumnInfo.ColumnName))
                                        {
                                            WinWPSH.IsNorthFacing = window.IsNorthFacing;
                                        }
                                    }
                                    else if (RoomAPSHColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = roomAPSH;
                                        if (!skipRoom && RoomAPSHColumnName.IsRepeatingColumn(cellM.ColumnInfo.ColumnName))
                                        {
                                            roomAPSH.IsNorthFacing = isRoomNorthFacing;
                                        }
                                    }
                                    else if (RoomWPSHColumnName.IsInRange(cellM.ColumnInfo.ColumnName))
                                    {
                                        reportDataFields = roomWPSH;
                                        if (!skipRoom && RoomWPSHColumnName.IsRepeatingColumn(cellM.ColumnInfo.ColumnName))
                                        {
                                            roomWPSH.IsNorthFacing = isRoomNorthFacing;
                                        }
                                    }
                                    // dont add room data if its a 'No Room'
                                    if (skipRoom && !(reportDataFields is VSCReportDataFields ||
                                        reportDataFields is PSHReportDataFields))
                                    {
                                        continue;
                                    }
                                    // write this column only on the room's first window row
                                    if (cellM.ColumnInfo.ColumnName == 404 && i > 0)
                                    {
                                        continue;
                                    }

                                    excelGenerator.AddDataToColumn(cellM.ColumnInfo.ColumnName, cellM.GetContent(reportDataFields), cellM.Format);
                                }
                                // Rows of excluded north-facing windows get a label in column 700,
                                // merged across to column 1004 within the same row.
                                if (isCurrentWindowNorthFacing)
                                {
                                    excelGenerator.AddDataToColumn(700, $"North Facing", italicRowCF);
                                    excelGenerator.MergeCells(700, excelGenerator.CurrentRowIndex,
                                        1004, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
                                }

                                // The room label is written on every row. The merge below,
                                // spanning 5000 to 5104 over the whole block, keeps a single
                                // visible label.
                                if (ignoreNorthFaceArea)
                                {
                                    excelGenerator.AddDataToColumn(5000, $"North Facing", italicRowCF);
                                }

                                // Self-test labels follow the raw north-facing states and ignore
                                // the project flag.
                                if (SelfTest)
                                {
                                    if (window.IsNorthFacing)
                                    {
                                        excelGenerator.AddDataToColumn(751, $"North Facing", italicRowCF);
                                        excelGenerator.MergeCells(751, excelGenerator.CurrentRowIndex,
                                            1054, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
                                    }

                                    if (isRoomNorthFacing)
                                    {
                                        excelGenerator.AddDataToColumn(5051, $"North Facing", italicRowCF);
                                    }
                                }
                                // Every row ends with an empty cell carrying a left border in
                                // column 51.
                                excelGenerator.AddDataToColumn(51, "", null, CellBorder.Left);
                                // Appending advances CurrentRowIndex, so afterwards
                                // PreviousRowIndex is the row just written.
                                excelGenerator.AppendCurrentDataRow();
                            }
                        }
                        // merge room columns but not NF
                        excelGenerator.MergeCells(6, beforeAddingRow, 6, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        // Each room column is merged vertically over the room's rows. For example,
                        // a room starting at row 10 with 6 rows merges rows 10 to 15 in each
                        // listed column.
                        excelGenerator.MergeCells(403, beforeAddingRow, 403, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(209, beforeAddingRow, 209, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(210, beforeAddingRow, 210, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(212, beforeAddingRow, 212, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(204, beforeAddingRow, 204, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(436, beforeAddingRow, 436, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(437, beforeAddingRow, 437, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(405, beforeAddingRow, 405, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(439, beforeAddingRow, 439, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        excelGenerator.MergeCells(404, beforeAddingRow, 404, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);

                        // NF merges
                        if (ignoreNorthFaceArea)
                        {
                            // For an excluded room, the whole 5000–5104 block becomes one merged
                            // area holding the label. Otherwise each room PSH column is merged on
                            // its own.
                            excelGenerator.MergeCells(5000, beforeAddingRow, 5104, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        }
                        else
                        {
                            excelGenerator.MergeCells(5000, beforeAddingRow, 5000, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5001, beforeAddingRow, 5001, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5011, beforeAddingRow, 5011, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5004, beforeAddingRow, 5004, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5100, beforeAddingRow, 5100, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5101, beforeAddingRow, 5101, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5110, beforeAddingRow, 5110, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            excelGenerator.MergeCells(5104, beforeAddingRow, 5104, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                        }
                        if (SelfTest)
                        {
                            if (isRoomNorthFacing)
                            {
                                // Mirrors the north-facing merge above for the self-test columns,
                                // but is keyed on the raw room state.
                                excelGenerator.MergeCells(5051, beforeAddingRow, 5154, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            }
                            else
                            {
                                excelGenerator.MergeCells(5051, beforeAddingRow, 5051, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                                excelGenerator.MergeCells(5054, beforeAddingRow, 5054, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                                excelGenerator.MergeCells(5151, beforeAddingRow, 5151, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                                excelGenerator.MergeCells(5154, beforeAddingRow, 5154, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                            }
                        }
                    }
                }
                // Set after the building's last room, so it is the final data row of that
                // building.
                buildingResult.LastRowIndex = excelGenerator.PreviousRowIndex;
            }

            // Called only after every row has been appended, so the sheet is built from the
            // complete row set.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
            // Sets rows StartRowIndex through CurrentRowIndex − 1 to height 18. For example, with
            // a start of 5 and a current index of 20, the range has 15 rows, 5 to 19.
            excelGenerator.ChangeRowsHeight(Enumerable.Range(excelGenerator.StartRowIndex,
                excelGenerator.CurrentRowIndex - excelGenerator.StartRowIndex).ToList(), 18);
            // Runs after the general resize, so the building name rows inside that range end up at
            // height 30 instead of 18.
            excelGenerator.ChangeRowsHeight(allRowIndex, 30);

            // One BuildingResult per building group, in the same order as the buildings were
            // written.
            return buildingResults;
        }
    }
}
