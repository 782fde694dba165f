/*
 * Writes the per-window and per-room rows for the VSC, PSH and APSH results to the report sheet,
 * and collects each building's result objects for later use. FillVSCAPSHData first aligns every
 * window's floor and building names with its room's and attaches its image names. It then groups
 * the windows by building, floor and room and writes rows through the shared excelGenerator,
 * reading CurrentRowIndex back so that Excel formulas can point at cells it has just written. With
 * NeighbourTest each window and each room gets an existing row followed by a proposed row;
 * otherwise each gets one row. Cell merges and borders are added once each room and each floor is
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Results;

namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {



        /// <summary>
        /// Returns one BuildingResult per building group, in group order, each holding the
        /// deduplicated window and room results and the sheet rows the building spans.
        /// calcRoomVscApsh turns on the room summary rows; when it is false, north-facing windows
        /// also have their PSH and APSH values blanked.
        /// </summary>
        private List<BuildingResult> FillVSCAPSHData(List<Window> wins, bool calcRoomVscApsh)
        {
            // Three result sources: pshResults reads the APSH calculation type and apshResults the
            // WPSH type. The psh and apsh values used below come from these two respectively.
            CalculationResults vscResults = CalculationResults.GetInstance(BridaNex.Helper.CalculationType.VSC, BridaNex.Helper.Regulations.LAZ, "meter");
            CalculationResults pshResults = CalculationResults.GetInstance(BridaNex.Helper.CalculationType.APSH, BridaNex.Helper.Regulations.LAZ, "meter");
            CalculationResults apshResults = CalculationResults.GetInstance(BridaNex.Helper.CalculationType.WPSH, BridaNex.Helper.Regulations.LAZ, "meter");
            // Fixed to true here, so only mergeFloorNameRows decides between merging and outlining
            // below.
            bool hasHeatingPeriod = true;
            // When false, winIsNorthFacing and allWindowsInRoomAreNorthFacing are false for every
            // window, so no "*North" markers are written and every window's PSH and APSH results
            // are counted.
            bool ignoreNorthFace = ProjectDetails.Instance.IgnoreNorthFace;
            string rFormat = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            // Columns are keyed by numeric column id: Letter builds A1-style references for
            // formulas and Index places borders. Only 616 is checked with ContainsKey; every other
            // id is looked up directly.
            var columns = excelGenerator.HeaderRow;

            // This pass must finish before the GroupBy calls below, which work from the names set
            // here.
            foreach (Window win in wins)
            {
                string[] imgNames = winBll.GetImageFilePath(win, win.CalculationType, BriroliaImageFolder, rFormat);
                // Tag holds what GetBriroliaImageNames returned. It is tested later: only a
                // string[] turns the window name into a hyperlink.
                win.Tag = GetBriroliaImageNames(win, imgNames);
                // Windows without a room keep their own floor and building names.
                if (win.Room != null)
                {
                    if (win.FloorName != win.Room.FloorName)
                    {
                        win.FloorName = win.Room.FloorName;
                    }
                    if (win.BuildingName != win.Room.BuildingName)
                    {
                        win.BuildingName = win.Room.BuildingName;
                    }
                }
            }
            var windowsByBuildings = wins.GroupBy(groupWindowsByBuildingName);


            // Not reset per building or room, so the numbers in column 616 run across the whole
            // sheet. A window's existing and proposed rows share one number.
            int rowCounter = 0;
            List<BuildingResult> buildingResults1 = new List<BuildingResult>();
            foreach (var building in windowsByBuildings)
            {
                var buildingWindows = building.ToList();
                // Groups are never empty, so the first window's building name stands for the
                // group. It is written before FirstRowIndex is taken, so FirstRowIndex points
                // below the name rows.
                AddBuildingNameRows(buildingWindows[0].BuildingName);
                // Scoped to one building and case-insensitive. It only keeps a repeated window
                // from being counted twice in the results; its sheet rows are still written each
                // time.
                var doubleCheck = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // One result list per calculation type. The window types are filled in the window
                // loop and the two room types in the room block.
                BuildingResult buildingResult = new BuildingResult(buildingWindows[0].BuildingName, new List<BridaNex.Helper.CalculationType>()
                {
                    BridaNex.Helper.CalculationType.VSC,
                    BridaNex.Helper.CalculationType.PSH,
                    BridaNex.Helper.CalculationType.APSH,
                    BridaNex.Helper.CalculationType.Room_PSH,
                    BridaNex.Helper.CalculationType.RoomAPSH,
                });
                buildingResults1.Add(buildingResult);
                buildingResult.FirstRowIndex = excelGenerator.CurrentRowIndex;
                foreach (var floor in buildingWindows.GroupBy(groupWindowsByFloorName))
                {
                    var floorWindows = floor.ToList();
                    // Start row of the floor, used later to merge or outline its floor-name
                    // column.
                    int firstFloorRowIndex = excelGenerator.CurrentRowIndex;
                    foreach (var room in floorWindows.GroupBy(groupWindowsByRoomName))
                    {
                        var roomWindows = room.ToList();
                        // A room of null, taken from the first window, skips the room summary rows
                        // but still writes the window rows.
                        Room winRoom = roomWindows[0].Room;
                        bool allWindowsInRoomAreNorthFacing = ignoreNorthFace && AreAllWindowsInRoomNorthFacing(winRoom);
                        int firstRoomRowIndex = excelGenerator.CurrentRowIndex;
                        // Formula fragments gathered across the room's windows and passed to
                        // AddRoomColumn. vscConnectStr sums existing VSC cells and pshConnectStr
                        // sums proposed VSC cells (column 600 on the proposed row); the two
                        // NoNorth strings sum the matching window areas.
                        string vscConnectStr = "";
                        string pshConnectStr = "";
                        string pshNoNorthConnectStr = "";
                        string vscNoNorthConnectStr = "";
                        for (int windowIndex = 0; windowIndex < roomWindows.Count; windowIndex++)
                        {
                            Window window = roomWindows[windowIndex];
                            string rName;
                            // A window named W1 whose first image path is P gets the cell formula
                            // =HYPERLINK("P", "W1"); without image names the plain name is
                            // written.
                            if (!(window.Tag is string[] imgPaths))
                            {
                                rName = window.Name;
                            }
                            else
                            {
                                rName = String.Format("=HYPERLINK(\"{0}\", \"{1}\")", imgPaths[0], window.Name);
                            }
                            bool winIsNorthFacing = ignoreNorthFace && window.IsNorthFacing;
                            // PSH and APSH cells are blanked only when the window is north-facing
                            // and either every window in the room is north-facing or room rows are
                            // off. A north window in a mixed room still shows its value, but with
                            // "*North" in place of its ratio and verdict.
                            bool allWinsInRoomNortFacing = allWindowsInRoomAreNorthFacing || !calcRoomVscApsh;
                            // NeighbourTest picks the full results; otherwise the self-test
                            // results are used. Each of the three is read once and reused for
                            // every cell of this window.
                            var vsc = NeighbourTest ? vscResults.GetResults(window) : vscResults.GetSelftestResults(window);
                            var psh = NeighbourTest ? pshResults.GetResults(window) as PSHResultDetails : pshResults.GetSelftestResults(window) as PSHResultDetails;
                            var apsh = NeighbourTest ? apshResults.GetResults(window) as PSHResultDetails : apshResults.GetSelftestResults(window) as PSHResultDetails;

                            string id;
                            // HandleId is the key when present. Otherwise SerializableId is used,
                            // so windows without a handle still get an id for the duplicate check;
                            // a linked window's is taken with its link, as ids are per document.
                            if (String.IsNullOrWhiteSpace(window.Id.HandleId))
                            {
                                id = (window.IsFromLinkedModel ? window.LinkedModelId + ":" : "") + window.Id.SerializableId;
                            }
                            else
                            {
                                id = window.Id.HandleId;
                            }
                            // VSC is counted for every unique window, while PSH and APSH are
                            // counted only for windows not flagged north-facing.
                            if (!doubleCheck.Contains(id))
                            {
                                buildingResult.EntitiesResults[BridaNex.Helper.CalculationType.VSC].Add(vsc);
                                if (!winIsNorthFacing)
                                {
                                    buildingResult.EntitiesResults[BridaNex.Helper.CalculationType.PSH].Add(psh);
                                    buildingResult.EntitiesResults[BridaNex.Helper.CalculationType.APSH].Add(apsh);
                                }
                                doubleCheck.Add(id);
                            }

                            // Starting the row fixes CurrentRowIndex to the row being filled, so
                            // currentExcelRow is this window's own row, as the 710 formula needs.
                            excelGenerator.StartCurrentDataRow();

                            int currentExcelRow = excelGenerator.CurrentRowIndex;
                            excelGenerator.AddDataToColumn(2, window.FloorName);
                            excelGenerator.AddDataToColumn(3, window.RoomName);
                            if (window.Room != null)
                            {
                                excelGenerator.AddDataToColumn(4, window.Room.Description);
                                excelGenerator.AddDataToColumn(5, window.Room.PropertyType);
                                excelGenerator.AddDataToColumn(6, window.Room.RoomType);
                            }
                            excelGenerator.AddDataToColumn(7, rName);
                            excelGenerator.AddDataToColumn(8, window.Description);
                            if (SelfTest)
                            {
                                // Under SelfTest this single row carries the proposed values and
                                // there is no ratio column.
                                excelGenerator.AddDataToColumn(51, "Proposed");
                                excelGenerator.AddDataToColumn(600, CreateCellValue(vsc.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(51, "Existing", textColor: _existingColor);
                                excelGenerator.AddDataToColumn(600, CreateCellValue(vsc.Existing, 0.0, "N/R"), textColor: _existingColor);
                                // A negative ratio is shown as "N/A"; an infinite ratio is written
                                // as its text; any other ratio is written as a number.
                                excelGenerator.AddDataToColumn(602, vsc.Ratio < 0.0 ? (object)"N/A" : (double.IsInfinity(vsc.Ratio) ? vsc.Ratio.ToString() : (object)vsc.Ratio));
                            }
                            excelGenerator.AddDataToColumn(604, vsc.YesOrNoText);
                            excelGenerator.AddDataToColumn(9, window.GetOrientationInfo(true, true, true), numberFormatId: 0);
                            excelGenerator.AddDataToColumn(11, window.Area, numberFormatId: 2);
                            // Every window row marks 617 as "YES". The room formulas test it with
                            // --(cell="yes"); Excel compares text without regard to case, so the
                            // test gives TRUE and the double minus turns it into 1.
                            excelGenerator.AddDataToColumn(617, "YES", numberFormatId: 0);
                            // Column 616 is optional in the header. Without it, no row number is
                            // written.
                            if (columns.ContainsKey(616))
                            {
                                excelGenerator.AddDataToColumn(616, rowCounter, numberFormatId: 1);
                            }

                            if (SelfTest)
                            {
                                excelGenerator.AddDataToColumn(700, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(psh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(1000, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(apsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                            }
                            else
                            {
                                excelGenerator.AddDataToColumn(700, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(psh.Existing, 0.0, "N/R"), textColor: _existingColor);
                                // North windows show "*North" in the ratio column even when their
                                // PSH value above is kept.
                                excelGenerator.AddDataToColumn(702, winIsNorthFacing ? "*North" : psh.Ratio < 0.0 ? (object)"N/A" : (double.IsInfinity(psh.Ratio) ? psh.Ratio.ToString() : (object)psh.Ratio));
                                excelGenerator.AddDataToColumn(1000, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(apsh.Existing, 0.0, "N/R"), textColor: _existingColor);
                                excelGenerator.AddDataToColumn(1002, winIsNorthFacing ? "*North" : apsh.Ratio < 0.0 ? (object)"N/A" : (double.IsInfinity(apsh.Ratio) ? apsh.Ratio.ToString() : (object)apsh.Ratio));
                            }

                            excelGenerator.AddDataToColumn(704, winIsNorthFacing ? "*North" : psh.YesOrNoText);
                            excelGenerator.AddDataToColumn(1004, winIsNorthFacing ? "*North" : apsh.YesOrNoText);

                            //VSC calculation date and time, version, calculation method
                            excelGenerator.AddDataToColumn(606, vsc.CalcDateTime);
                            excelGenerator.AddDataToColumn(607, vsc.Version);
                            excelGenerator.AddDataToColumn(608, vsc.CalcMethod);

                            //PSH calculation date and time, version, calculation method
                            excelGenerator.AddDataToColumn(706, psh.CalcDateTime);
                            excelGenerator.AddDataToColumn(707, psh.Version);
                            excelGenerator.AddDataToColumn(708, psh.CalcMethod);
                            // The PSH difference is existing minus proposed, for example 40 and 30
                            // give 10. It becomes "N/A" if either value is negative.
                            excelGenerator.AddDataToColumn(705, winIsNorthFacing ? "*North" : psh.Existing < 0.0 || psh.Proposed < 0.0 ? (object)"N/A" : (double)(psh.Existing - psh.Proposed));

                            excelGenerator.AddDataToColumn(709, winIsNorthFacing ? "" : psh.PassingCriteria);
                            excelGenerator.AddDataToColumn(1009, winIsNorthFacing ? "" : apsh.PassingCriteria);
                            // Gives YES only when both the PSH verdict (704) and the APSH verdict
                            // (1004) on this same row are "YES". North windows get an empty cell
                            // instead.
                            string passCritFormula = string.Format("=IF(AND({0}{1}=\"YES\",{2}{3}=\"YES\"),\"YES\",\"NO\")"
                                    , columns[704].Letter, currentExcelRow
                                    , columns[1004].Letter, currentExcelRow);
                            excelGenerator.AddDataToColumn(710, winIsNorthFacing ? "" : passCritFormula);
                            excelGenerator.AppendCurrentDataRow();
                            // Second row for the same window, holding only the proposed values.
                            // Its floor, room, area and 617 cells stay empty.
                            if (NeighbourTest)
                            {
                                excelGenerator.StartCurrentDataRow();
                                excelGenerator.AddDataToColumn(51, "Proposed", textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(600, CreateCellValue(vsc.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(700, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(psh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(1000, winIsNorthFacing && allWinsInRoomNortFacing ? "" : CreateCellValue(apsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                if (columns.ContainsKey(616))
                                {
                                    excelGenerator.AddDataToColumn(616, rowCounter, numberFormatId: 1);
                                }
                                excelGenerator.AppendCurrentDataRow();
                            }
                            // After the window's rows are appended, CurrentRowIndex - 1 is its
                            // last row. With NeighbourTest, -2 is the existing row and -1 the
                            // proposed row; otherwise both indexes name the single row.
                            int firstRoomTestRowIndex = NeighbourTest ? excelGenerator.CurrentRowIndex - 2 : excelGenerator.CurrentRowIndex - 1;
                            int secondRoomTestRowIndex = excelGenerator.CurrentRowIndex - 1;
                            string vscLetter = columns[600].Letter;
                            string areaLetter = columns[11].Letter;
                            string northLetter = columns[617].Letter;
                            // A single window is referenced directly, with no area weighting, and
                            // the NoNorth strings stay empty.
                            if (roomWindows.Count == 1)
                            {
                                // A window whose VSC is -1 (N/R) is left out, as in the room sum below.
                                if (NeighbourTest)
                                {
                                    vscConnectStr = vsc.Existing != -1 ? $"{vscLetter}{firstRoomTestRowIndex}" : "";
                                }
                                // Under SelfTest, secondRoomTestRowIndex is the window's only row,
                                // so this references its proposed VSC.
                                pshConnectStr = vsc.Proposed != -1 ? $"{vscLetter}{secondRoomTestRowIndex}" : "";

                            }
                            else
                            {
                                // Each term is VSC × area × north flag. With a neighbour test, a
                                // window on rows 10 and 11 and another on rows 12 and 13 give
                                // existing terms on rows 10 and 12 and proposed terms on rows 11
                                // and 13, joined by "+".
                                if (NeighbourTest && vsc.Existing != -1)
                                {
                                    if (windowIndex > 0)
                                    {
                                        vscConnectStr += "+";
                                        vscNoNorthConnectStr += "+";
                                    }
                                    vscConnectStr += $"({vscLetter}{firstRoomTestRowIndex} * {areaLetter}{firstRoomTestRowIndex} * --({northLetter}{firstRoomTestRowIndex}=\"yes\"))";
                                    // The existing sum's own area total, its divisor, as the proposed one below.
                                    vscNoNorthConnectStr += $"({areaLetter}{firstRoomTestRowIndex} * --({northLetter}{firstRoomTestRowIndex}=\"yes\"))";
                                }
                                if (vsc.Proposed != -1)
                                {
                                    if (windowIndex > 0)
                                    {
                                        pshConnectStr += "+";
                                        pshNoNorthConnectStr += "+";
                                    }
                                    // Area and the 617 flag are read from the first row even for
                                    // the proposed term, because only that row holds them.
                                    pshConnectStr += $"({vscLetter}{secondRoomTestRowIndex} * {areaLetter}{firstRoomTestRowIndex} * --({northLetter}{firstRoomTestRowIndex}=\"yes\"))";
                                    pshNoNorthConnectStr += $"({areaLetter}{firstRoomTestRowIndex} * --({northLetter}{firstRoomTestRowIndex}=\"yes\"))";
                                }

                            }

                            // Counted once per window, after both of its rows.
                            rowCounter++;

                        }
                        // vsc APSH
                        if (calcRoomVscApsh && winRoom != null)
                        {
                            var roomPsh = NeighbourTest ? pshResults.GetResults(winRoom) as PSHResultDetails : pshResults.GetSelftestResults(winRoom) as PSHResultDetails;
                            var roomApsh = NeighbourTest ? apshResults.GetResults(winRoom) as PSHResultDetails : apshResults.GetSelftestResults(winRoom) as PSHResultDetails;

                            // Room results are collected only if at least one window in the room
                            // is not flagged north-facing.
                            if (!allWindowsInRoomAreNorthFacing)
                            {
                                buildingResult.EntitiesResults[BridaNex.Helper.CalculationType.Room_PSH].Add(roomPsh);
                                buildingResult.EntitiesResults[BridaNex.Helper.CalculationType.RoomAPSH].Add(roomApsh);
                            }
                            excelGenerator.StartCurrentDataRow();

                            // With a neighbour test the room passes if its proposed 609 (the next
                            // row) reaches PassTarget or its 611 factor on this row reaches
                            // RatioTarget. The targets come from the VSC criterion.
                            string vscCriticalFactor = string.Format("=IF(OR({0}{1} >={2}, {3}{4} >= {5}), \"YES\", \"NO\")"
                                , columns[609].Letter, excelGenerator.CurrentRowIndex + 1, vscResults.Criterion.PassTarget
                                , columns[611].Letter, excelGenerator.CurrentRowIndex, vscResults.Criterion.RatioTarget);

                            if (SelfTest)
                            {
                                // Under SelfTest only the room's own 609 on this row is tested
                                // against PassTarget.
                                vscCriticalFactor = string.Format("=IF({0}{1} >= {2}, \"YES\", \"NO\")"
                                    , columns[609].Letter, excelGenerator.CurrentRowIndex
                                    , vscResults.Criterion.PassTarget);
                                int currentExcelRow = excelGenerator.CurrentRowIndex;
                                excelGenerator.AddDataToColumn(5000, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomPsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(5100, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomApsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);

                                excelGenerator.AddDataToColumn(5004, allWindowsInRoomAreNorthFacing ? "*North" : roomPsh.YesOrNoText);
                                excelGenerator.AddDataToColumn(5104, allWindowsInRoomAreNorthFacing ? "*North" : roomApsh.YesOrNoText);

                                excelGenerator.AddDataToColumn(5009, allWindowsInRoomAreNorthFacing ? "" : roomPsh.PassingCriteria);
                                excelGenerator.AddDataToColumn(5109, allWindowsInRoomAreNorthFacing ? "" : roomApsh.PassingCriteria);
                                string passCritFormula = string.Format("=IF(AND({0}{1}=\"YES\",{2}{3}=\"YES\"),\"YES\",\"NO\")"
                                        , columns[5004].Letter, currentExcelRow
                                        , columns[5104].Letter, currentExcelRow);

                                excelGenerator.AddDataToColumn(5010, allWindowsInRoomAreNorthFacing ? "" : passCritFormula);
                            }
                            else
                            {
                                // Without SelfTest this first room row holds the existing room
                                // values; their ratios and verdicts go on the proposed row written
                                // below.
                                excelGenerator.AddDataToColumn(5000, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomPsh.Existing, 0.0, "N/R"), textColor: _existingColor);
                                excelGenerator.AddDataToColumn(5100, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomApsh.Existing, 0.0, "N/R"), textColor: _existingColor);
                            }
                            // The NoNorth area sum passed matches the test mode: existing areas
                            // with a neighbour test, proposed areas otherwise.
                            AddRoomColumn(NeighbourTest, vscConnectStr, pshConnectStr, NeighbourTest ? vscNoNorthConnectStr : pshNoNorthConnectStr);
                            // 609 on this room row is the base value and 609 on the next row is
                            // the proposed value.
                            string roomVscBaseRatio = $"{columns[609].Letter}{excelGenerator.CurrentRowIndex}";
                            string roomVscProposedRatio = $"{columns[609].Letter}{excelGenerator.CurrentRowIndex + 1}";

                            // Gives 0 if either cell is "N/A", 1 if the base is 0, and otherwise
                            // proposed/base rounded to RoundingPrecision. For example, a base of
                            // 0.20 and a proposed value of 0.16 give 0.8.
                            string vscCriticalTargetFactor = string.Format("=IF(OR({0}=\"N/A\", {1}=\"N/A\"), 0, IF({2}=0, 1, ROUND({3}/{4}, {5})))"
                                , roomVscProposedRatio, roomVscBaseRatio, roomVscBaseRatio, roomVscProposedRatio, roomVscBaseRatio
                                , RoundingPrecision);
                            excelGenerator.AddDataToColumn(611, vscCriticalTargetFactor, numberFormatId: 2);

                            // With no proposed window VSC the room's proposed 609 is "N/A" (AddRoomColumn), which
                            // ">=" reads as above any number; such a room gets no verdict, as the VSC results give.
                            excelGenerator.AddDataToColumn(612, string.IsNullOrWhiteSpace(pshConnectStr) ? "N/A" : vscCriticalFactor, numberFormatId: 0);
                            excelGenerator.AppendCurrentDataRow();

                            // Second room row: proposed room values with their ratios, difference,
                            // verdicts and combined pass formula, like the window rows.
                            if (NeighbourTest)
                            {
                                excelGenerator.StartCurrentDataRow();
                                int currentExcelRow = excelGenerator.CurrentRowIndex;
                                excelGenerator.AddDataToColumn(5000, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomPsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);
                                excelGenerator.AddDataToColumn(5100, allWindowsInRoomAreNorthFacing ? "" : CreateCellValue(roomApsh.Proposed, 0.0, "N/R"), textColor: _proposedColor);

                                excelGenerator.AddDataToColumn(5004, allWindowsInRoomAreNorthFacing ? "*North" : roomPsh.YesOrNoText);
                                excelGenerator.AddDataToColumn(5104, allWindowsInRoomAreNorthFacing ? "*North" : roomApsh.YesOrNoText);
                                excelGenerator.AddDataToColumn(5002, allWindowsInRoomAreNorthFacing ? "*North" : roomPsh.Ratio < 0.0 ? (object)"N/A" : (double.IsInfinity(roomPsh.Ratio) ? roomPsh.Ratio.ToString() : (object)roomPsh.Ratio));
                                excelGenerator.AddDataToColumn(5005, allWindowsInRoomAreNorthFacing ? "*North" : roomPsh.Existing < 0.0 || roomPsh.Proposed < 0.0 ? (object)"N/A" : (double)(roomPsh.Existing - roomPsh.Proposed));
                                excelGenerator.AddDataToColumn(5009, allWindowsInRoomAreNorthFacing ? "" : roomPsh.PassingCriteria);

                                excelGenerator.AddDataToColumn(5102, allWindowsInRoomAreNorthFacing ? "*North" : roomApsh.Ratio < 0.0 ? (object)"N/A" : (double.IsInfinity(roomApsh.Ratio) ? roomApsh.Ratio.ToString() : (object)roomApsh.Ratio));
                                excelGenerator.AddDataToColumn(5109, allWindowsInRoomAreNorthFacing ? "" : roomApsh.PassingCriteria);
                                string passCritFormula = string.Format("=IF(AND({0}{1}=\"YES\",{2}{3}=\"YES\"),\"YES\",\"NO\")"
                                        , columns[5004].Letter, currentExcelRow
                                        , columns[5104].Letter, currentExcelRow);

                                excelGenerator.AddDataToColumn(5010, allWindowsInRoomAreNorthFacing ? "" : passCritFormula);
                                // false makes AddRoomColumn use the proposed VSC sum on this row,
                                // divided by the proposed-area sum.
                                AddRoomColumn(false, vscConnectStr, pshConnectStr, pshNoNorthConnectStr);
                                excelGenerator.AppendCurrentDataRow();
                            }
                        }
                        // Runs after all of the room's rows, so PreviousRowIndex is the room's
                        // last row. The room's text columns 3 to 6 are merged and each result
                        // block is outlined.
                        if (hasHeatingPeriod && mergeFloorNameRows)
                        {
                            excelGenerator.MergeCells(3, firstRoomRowIndex, 3, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(4, firstRoomRowIndex, 4, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(5, firstRoomRowIndex, 5, excelGenerator.PreviousRowIndex);
                            excelGenerator.MergeCells(6, firstRoomRowIndex, 6, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(columns[7].Index, firstRoomRowIndex, columns[9].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(columns[609].Index, firstRoomRowIndex, columns[612].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(columns[700].Index, firstRoomRowIndex, columns[1004].Index, excelGenerator.PreviousRowIndex);
                            excelGenerator.AddOutlineBorder(columns[5000].Index, firstRoomRowIndex, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                        }
                    }

                    // END for excel rows for one room


                    if (hasHeatingPeriod && mergeFloorNameRows)
                    {
                        // Merges the floor-name column over every row of the floor, including its
                        // room summary rows.
                        excelGenerator.MergeCells(2, firstFloorRowIndex, 2, excelGenerator.PreviousRowIndex);
                    

                    }

                    else if (hasHeatingPeriod)
                    {
                        // Without merging, the floor's column groups are outlined instead.
                        excelGenerator.AddOutlineBorder(columns[2].Index, firstFloorRowIndex, columns[9].Index, excelGenerator.PreviousRowIndex);
                        excelGenerator.AddOutlineBorder(columns[11].Index, firstFloorRowIndex, columns[612].Index, excelGenerator.PreviousRowIndex);
                        excelGenerator.AddOutlineBorder(columns[700].Index, firstFloorRowIndex, columns[1004].Index, excelGenerator.PreviousRowIndex);
                        excelGenerator.AddOutlineBorder(columns[5000].Index, firstFloorRowIndex, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                    }
                    else
                    {
                        excelGenerator.AddOutlineBorder(columns[2].Index, firstFloorRowIndex, excelGenerator.EndColumnIndex, excelGenerator.PreviousRowIndex);
                    }
                    // Set after each floor, so it ends as the last row of the building's final
                    // floor.
                    buildingResult.LastRowIndex = excelGenerator.PreviousRowIndex;

                }


            }
            // Buildings appear in the order the grouping produced them, matching their order on
            // the sheet.
            return buildingResults1;
        }




    }
}
