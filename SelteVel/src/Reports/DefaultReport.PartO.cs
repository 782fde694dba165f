/*
 * Writes the ventilation rows of the default report into the current sheet: one row per window
 * pane, grouped by unit, for every room. CreatePartO groups the rooms into units, looks up each
 * unit's settings in the project's assessment criteria, and skips units without them. For each
 * remaining unit it writes plain values for the room and pane, plus Excel formulas that refer to
 * other cells in the same row by column letter. After the loop it merges and outlines each unit's
 * block, builds the sheet, and returns the room lists keyed by unit name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.Reports;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.AssessmentsCriterion;

namespace SelteVel.Reports
{
    /// <summary>
    /// Class to generate Default Report
    /// </summary>
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Rows are written through the shared excelGenerator, starting at its current row index,
        /// so the caller must have set up the header row first. The returned dictionary holds every
        /// group, including those skipped for lacking unit settings.
        /// </summary>
        private Dictionary<string, List<Room>> CreatePartO(List<Room> rooms)
        {
            // Stays false only when every room has a description. When it turns true, units are
            // keyed by building name instead of by description.
            bool isSectionEDataEntered = false;
            // The integer keys are the column keys passed to AddDataToColumn, such as 1 and 2033,
            // which are used for the outline border.
            Dictionary<int, ColumnInfo> columnInfo = excelGenerator.HeaderRow;
            var partOCriterion = (PartOCriterion)ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.PartO,
                Helper.Regulations.PartO);
            // For SmartOMat, areas are scaled by the window's glaze multiplier and the pane type
            // comes from the window description. For every other product the pane's group name is
            // used and the multiplier is 1.
            Helper.Product productName = Helper.GetProductName();
            PartOHelper partOHelper = new PartOHelper();
            IEnumerable<IGrouping<string, Room>> roomsGroupedByBuilding;
            // An empty room list passes All, yields no groups, and only reaches CreateSheet.
            if (rooms.All(r => !string.IsNullOrEmpty(r.Description)))
            {
                roomsGroupedByBuilding = rooms.GroupBy(groupRoomsByRoomAttribute);
            }
            else
            {
                isSectionEDataEntered = true;
                roomsGroupedByBuilding = rooms.GroupBy(groupRoomsByBuildingName);
            }

            Dictionary<string, List<Room>> partORooms = new Dictionary<string, List<Room>>();
            
            foreach (IGrouping<string, Room> room in roomsGroupedByBuilding) // Unit
            {
                // Kept so that, after the unit's rows are written, its block can be merged and
                // outlined from here to the last appended row.
                int spaceGroupStartRow = excelGenerator.CurrentRowIndex;
                List<Room> spaces = room.ToList();
                string unitName = isSectionEDataEntered ? spaces.First().BuildingName : spaces.First().Description;
                // A later group with the same unit name overwrites the earlier entry in the
                // returned map.
                partORooms[unitName] = spaces;
                PartOUnitInfo partOUnitInfo =
                    partOCriterion.UnitInfo.Where(u => u.UnitName.Equals(unitName, StringComparison.OrdinalIgnoreCase))
                        .FirstOrDefault();
                if (partOUnitInfo == null)
                {
                    continue;
                }

                for (int roomCount = 0; roomCount < spaces.Count; roomCount++)
                {
                    var roomItem = spaces[roomCount];
                    var futureBuildingRoomType = partOHelper.GetFutureHomeRoomType(roomItem.RoomType);
                    // The room's glazed area sums every pane of every window. For example, panes
                    // of 1.2 and 0.8 with a multiplier of 0.9 give 1.8.
                    double totalGlazingArea = 0;
                    bool isBedroom = futureBuildingRoomType.StartsWith("Bedroom");

                    foreach (var window in roomItem.Windows)
                    {
                        // A window with no inner faces is treated as a single pane made of its own
                        // face, so it counts in the total and still produces one row below.
                        if (window.Face.InnerFaces == null)
                        {
                            window.Face.InnerFaces = new List<Face>() { window.Face };
                        }
                        foreach (var face in window.Face.InnerFaces)
                        {
                            double multiplier = productName == Helper.Product.SmartOMat ? window.GlazeMulitplier : 1;
                            totalGlazingArea += face.Area * multiplier;
                        }
                    }

                    // A room with no windows, or with windows that have no panes, writes no rows.
                    for (int windowCount = 0; windowCount < roomItem.Windows.Count; windowCount++)
                    {
                        var window = roomItem.Windows[windowCount];

                        for (int paneCount = 0; paneCount < window.Face.InnerFaces.Count; paneCount++)
                        {
                            excelGenerator.StartCurrentDataRow(REF_STYLE);
                            // The unit name goes only on the first row of the unit, because column
                            // 1 is merged over the whole block afterwards.
                            if (roomCount == 0 && windowCount == 0 && paneCount == 0)
                            {
                                excelGenerator.AddDataToColumn(COLUMN_UNIT,
                                    isSectionEDataEntered
                                        ? spaces.First().BuildingName
                                        : spaces.First().Description);
                            }

                            // Room details appear once, on the room's first pane row.
                            if (windowCount == 0 && paneCount == 0)
                            {
                                excelGenerator.AddDataToColumn(COLUMN_ROOM_ID, roomItem.UniqueId);
                                excelGenerator.AddDataToColumn(COLUMN_ROOM_USE, roomItem.RoomType);
                                excelGenerator.AddDataToColumn(COLUMN_ROOM_AREA, roomItem.Face.Area);
                                excelGenerator.AddDataToColumn(COLUMN_STATIC_ROOM_GLAZED_AREA, totalGlazingArea);
                            }

                            DrasaVan.DataAccessLayer.Framework.Face innerface = window.Face.InnerFaces[paneCount];
                            // Panes are numbered from 1, for example "W1 / Pane 2".
                            string windowName = string.Format("{0} / Pane {1}", window.Name, paneCount + 1);
                            excelGenerator.AddDataToColumn(COLUMN_WINDOW_ID, windowName);
                            string orientationText = window.CardinalDirection;
                            string orientationDegreeText = window.GetOrientationInfo(true, false, false);
                            // Only the first character of the cardinal direction follows the
                            // degree text.
                            excelGenerator.AddDataToColumn(COLUMN_WINDOW_ORIENTATION, string.Format("{0} {1}", orientationDegreeText, orientationText[0]));

                            bool isOpenable = false;
                            string paneType = productName == Helper.Product.SmartOMat
                                ? window.Description
                                : innerface.GroupName;

                            // A blank pane type, or one not in PaneOpeningTypes, is shown as
                            // "Fixed pane". The unchecked lookup further down needs "Fixed pane"
                            // to be a key.
                            if (!string.IsNullOrWhiteSpace(paneType) && partOHelper.PaneOpeningTypes.ContainsKey(paneType))
                            {
                                isOpenable = partOHelper.PaneOpeningTypes[paneType].Openable;
                            }
                            else
                            {
                                paneType = "Fixed pane";
                            }

                            string angleState = "";
                            string perpendicularAngle = "";
                            // The angle state is filled only for openable panes in rooms whose
                            // future type starts with "Bedroom"; otherwise it stays blank.
                            if (isOpenable && futureBuildingRoomType.StartsWith("Bedroom"))
                            {
                                angleState = "No";
                            }

                            string tsAvailableText = "";
                            double tsAvailable = 0;
                            // Non-openable panes keep 0, which is written as an empty cell rather
                            // than a zero.
                            if (isOpenable)
                            {
                                tsAvailableText = "No";
                                tsAvailable = 100;
                            }

                            PartOPaneInfo paneInfo = partOHelper.PaneOpeningTypes[paneType];
                            string angleCode = paneInfo.OpeningAngleCode;

                            // Without a size tag the pane is assumed square. An area of 2.25 gives
                            // a height and width of 1.5, with both offsets at 10.
                            double area = innerface.Area;
                            double height = Math.Sqrt(area);
                            double width = Math.Sqrt(area);
                            double verticalOffset = 10;
                            double lateralClearance = 10;

                            Tuple<double, double, double, double> tag = innerface.Tag as Tuple<double, double, double, double>;
                            if (tag != null)
                            {
                                height = tag.Item1;
                                width = tag.Item2;
                                verticalOffset = tag.Item3;
                                lateralClearance = tag.Item4;

                                // When a tag is present, its height and width replace the face
                                // area. A tag of (1.2, 0.6, 15, 20) gives an area of 0.72.
                                area = height * width;
                            }


                            excelGenerator.AddDataToColumn(COLUMN_STATIC_OPENING_TYPE, paneType);
                            excelGenerator.AddDataToColumn(COLUMN_STATIC_OPEN_PANE_AREA, isOpenable ? "Yes" : "");
                            double multiplier1 = productName == Helper.Product.SmartOMat ? window.GlazeMulitplier : 1;
                            double glazedArea = area * multiplier1;
                            excelGenerator.AddDataToColumn(COLUMN_STATIC_GLAZED_AREA, Helper.Round(glazedArea, 3));
                            // Height in metres is converted to millimetres and the offset is
                            // added. With the tag above, this gives 1.2 × 1000 + 15 = 1215.0.
                            excelGenerator.AddDataToColumn(2026, Helper.Round(height * 1000 + verticalOffset, 1), null, CellBorder.None, 1);
                            excelGenerator.AddDataToColumn(2027, Helper.Round(width * 1000 + lateralClearance, 1), null, CellBorder.None, 1);

                            excelGenerator.AddDataToColumn(2028, angleState);

                            // The current row number is inserted into every formula so that
                            // letters such as J, U and X point at this row's own cells. Reordering
                            // the columns would break these references.
                            int out1 = excelGenerator.CurrentRowIndex;

                            // "calc" becomes a formula on this row, for example
                            // Degrees(Asin(X12/U12)) on row 12. Any other code is quoted as
                            // literal text.
                            if (angleCode == "calc")
                            {
                                angleCode = string.Format("Degrees(Asin(X{0}/U{0}))", out1);
                            }
                            else
                            {
                                angleCode = string.Format("\"{0}\"", angleCode);
                            }

                            // Only bedroom rows get the perpendicular-angle formula; it matches
                            // the formula written to column key 2032.
                            if (isBedroom)
                            {
                                perpendicularAngle = string.Format("=IF(J{0}=\"yes\", {1}, \"\")", out1, angleCode);
                            }

                            excelGenerator.AddDataToColumn(2029, tsAvailableText);
                            excelGenerator.AddDataToColumn(2030, "");
                            excelGenerator.AddDataToColumn(2031, tsAvailable == 0 ? "" : (object)tsAvailable);
                            excelGenerator.AddDataToColumn(2032, string.Format("=IF(J{0}=\"yes\", {1}, \"\")", out1, angleCode));
                            excelGenerator.AddDataToColumn(2033, perpendicularAngle);

                            bool swapHeightAndWidth = paneInfo.FlipWidthForEqvArea;

                            // Each formula yields an empty string unless J is "yes", and Excel
                            // ignores case when comparing text. K and L are divided by 1000 here,
                            // and their order swaps when Y is "yes".
                            excelGenerator.AddDataToColumn(51, string.Format("=IF(J{0}=\"yes\", IF(Y{0}=\"yes\", L{0} / 1000, K{0} / 1000), \"\")", out1), null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(52, string.Format("=IF(J{0}=\"yes\", IF(Y{0}=\"yes\", K{0} / 1000, L{0} / 1000), \"\")", out1), null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(53, string.Format("=IF(J{0}=\"yes\", ($W$5 - P{0} + $V$5)/1000, \"\")", out1), null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(54, string.Format("=IF(J{0}=\"yes\", Min(U{0}, V{0}), \"\")", out1), null, CellBorder.None, 169);
                            
                            excelGenerator.AddDataToColumn(55, string.Format("=IF(J{0}=\"yes\", IF(N{0}=\"yes\", O{0} / 1000, W{0}), \"\")", out1), null, CellBorder.None, 169);
                            // Writes "Yes" when the pane type's FlipWidthForEqvArea is set, and
                            // leaves the cell blank otherwise.
                            excelGenerator.AddDataToColumn(56, swapHeightAndWidth ? "Yes" : "");

                            // For "Rooflight - centre pivot", U is halved before dividing, so T=1
                            // and U=2 give 1 instead of 0.5.
                            string eqvArea = string.Format("=IF(J{0}=\"yes\", IF(I{0} =\"Rooflight - centre pivot\", T{0} / (U{0} / 2), T{0} / U{0}), \"\")", out1);
                            // Z is banded against the row-3 cells AA to AD. For example, Z=1.5
                            // fails <0.5 and <1 but passes <2, so it picks $AC$3. Row 4 is used
                            // the same way for rt.
                            string ucPf = string.Format("=IF(J{0}=\"yes\", IF(Z{0} <0.5, $AA$3, IF(Z{0} <1, $AB$3, IF(Z{0} <2, $AC$3, $AD$3))), \"\")", out1);
                            string rt = string.Format("=IF(J{0}=\"yes\", IF(Z{0} <0.5, $AA$4, IF(Z{0} <1, $AB$4, IF(Z{0} <2, $AC$4, $AD$4))), \"\")", out1);
                            // Computes 2·U·sin(Q/2), with Q taken in degrees, and with U halved
                            // for the centre-pivot rooflight.
                            string b58 = string.Format("=IF(J{0}=\"yes\", IF(I{0} =\"Rooflight - centre pivot\", (2 * (U{0}/2) * SIN(RADIANS(Q{0}/2))), (2 * U{0} * SIN(RADIANS(Q{0}/2)))), \"\")", out1);
                            // Computes AB·(1 − e^(−AA·Q)).
                            string c58 = string.Format("=IF(J{0}=\"yes\", AB{0} * (1-EXP(-AA{0} * Q{0})), \"\")", out1);
                            string rho58 = string.Format("=IF(J{0}=\"yes\", IF(I{0} =\"Rooflight - centre pivot\", (AD{0} * T{0} * U{0} / 2) , (AD{0} * T{0} * U{0})), \"\")", out1);
                            string angle58 = string.Format("=IF(J{0}=\"yes\", IF(I{0} =\"Rooflight - centre pivot\", (AE{0} * 2 / $Y$5) , (AE{0} / $Y$5)), \"\")", out1);

                            excelGenerator.AddDataToColumn(57, eqvArea);
                            excelGenerator.AddDataToColumn(58, ucPf, null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(59, rt, null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(60, b58, null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(61, c58, null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(62, rho58, null, CellBorder.None, 169);
                            excelGenerator.AddDataToColumn(63, angle58, null, CellBorder.None, 169);

                            // Commits the row opened by StartCurrentDataRow. Each pane pairs one
                            // start with one append.
                            excelGenerator.AppendCurrentDataRow();
                        }
                    }
                }

                // Merges column 1 across the unit's rows and outlines the block from column key 1
                // to 2033.
                excelGenerator.MergeCells(1, spaceGroupStartRow, 1, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin);
                excelGenerator.AddOutlineBorder(columnInfo[1].Index, spaceGroupStartRow, columnInfo[2033].Index, excelGenerator.PreviousRowIndex, BorderStyles.Thin);
            }
            // Runs once, after every unit has been written, starting from the row above the
            // generator's start row.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);
            return partORooms;
        }


    }
}
