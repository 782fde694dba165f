/*
 * Writes a per-unit Part O summary block into the current Excel sheet, where most values are Excel
 * formulas that point back at rows of the 'Part O' sheet rather than computed numbers.
 * CreatePartOSummary walks the units in dictionary order and picks Part O criteria for each unit
 * from its largest glazed orientation, the risk location and the unit's cross ventilation flag.
 * For each unit it writes a fixed nine-row block followed by one row per bedroom. Two counters
 * carry state between units: offset is where the unit's window-face rows start on the Part O
 * sheet, and rowIndexShift is the summary row the block starts on. Cell references stay correct
 * only if rows are appended in exactly this order.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelteVel.Reports
{
    // This Report class is a default 
    // Part O report to fill up partially
    // the summary. After that, the sheet
    // will look exactly the same as
    // the original Part O templates.
    internal partial class DefaultReport : ExcelBase
    {
       
        /// <summary>
        /// Throws if no unit information is configured. A unit with no matching unit info or
        /// criteria is skipped, leaving only its spacer row.
        /// </summary>
        private void CreatePartOSummary(Dictionary<string, List<Room>> roomsByUnitName)
        {
            var header = excelGenerator.HeaderRow;
            // The direct cast throws InvalidCastException if the returned criterion is not a
            // PartOCriterion.
            var partOCriterion = (PartOCriterion)ProjectDetails.Instance.GetAssessmentCriteria(Helper.CalculationType.PartO, Helper.Regulations.PartO);

            if (partOCriterion.UnitInfo.HasNoElement())
            {
                throw new Exception("Please set the Unit Information on Project settings Part O first!");
            }

            // Prefix for cross-sheet references such as 'Part O'!G9:G13; the quotes are needed
            // because the sheet name contains a space.
            var partOSheetFormula = "'Part O'!";
            var riskLocation = partOCriterion.RiskLocation;
            // Shared format for the two section header cells, "Limiting Solar gains:" and "Removal
            // of excess heat:".
            var editedCellFormat = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 2);
            // First Part O sheet row for the first unit's window faces. The formulas assume that
            // sheet has one row per window inner face, unit by unit and room by room, in the same
            // order as roomsByUnitName and each room's Windows.
            var offset = 9;
            int rowIndexShift = 8;

            // Each unit block starts with one empty spacer row, so the unit's title row is
            // rowIndexShift after the increment. For the first unit that is row 9, its glazing row
            // is 10 and its BRADENO row is 11.
            foreach (var roomByUnit in roomsByUnitName)
            {
                excelGenerator.InsertEmptyDataRow(1);
                rowIndexShift++;

                var unitName = roomByUnit.Key;
                var bedrooms = roomByUnit.Value;


                // Pools all the unit's windows, groups them by cardinal direction and keeps the
                // direction with the largest summed Area * GlazeMulitplier; north windows of 4 and
                // 3 (total 7) beat a single south window of 6. OrderByDescending is stable, so on
                // a tie the direction met first wins, and First throws if the unit has no windows
                // at all.
                var roomLargestGlaze = bedrooms
                                        .SelectMany(r => r.Windows)
                                        .ToList()
                                        .GroupBy(w => w.CardinalDirection)
                                        .OrderByDescending(ig => ig.ToList().Sum(w => w.Area * w.GlazeMulitplier))
                                        .First();

                var largestGlazedFacadeOrientation = roomLargestGlaze.Key;
                // Unit names match case-insensitively; the first match is used.
                var unitInfo = partOCriterion.UnitInfo.Where(u => u.UnitName.Equals(unitName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                if (unitInfo != null)
                {
                    // The glazing limits must match orientation, risk location (case-insensitive)
                    // and the cross ventilation flag. The first matching entry is used.
                    var currentMinCriteria = partOCriterion.Criteria.Where(
                                        c =>
                                        c.FacadeOrientation == largestGlazedFacadeOrientation
                                        && c.RiskLocation.Equals(riskLocation, StringComparison.OrdinalIgnoreCase)
                                        && c.WithCrossVentilation == unitInfo.WithCrossVentilation).FirstOrDefault();

                    // The free area limits match only risk location and cross ventilation, not
                    // orientation.
                    var freeAreaCriteria = partOCriterion.FreeAreaCriteria.Where(c =>
                                        c.RiskLocation.Equals(riskLocation, StringComparison.OrdinalIgnoreCase)
                                        && c.WithCrossVentilation == unitInfo.WithCrossVentilation).FirstOrDefault();

                    if (currentMinCriteria != null && freeAreaCriteria != null)
                    {
                        var nextOffset = offset;
                        var brs = new List<Room>();

                        // Walks every room, not only bedrooms, and advances nextOffset by one Part
                        // O row per window inner face, so each room keeps its place in the unit's
                        // row range. With offset 9, a kitchen with two faces uses rows 9–10, and a
                        // following bedroom with three faces gets Tag (11, 13). nextOffset ends at
                        // 14, so the unit range is 9 to 13.
                        foreach (var room in bedrooms)
                        {
                            var prevOffset = nextOffset;
                            foreach (var w in room.Windows)
                            {
                                foreach (var f in w.Face.InnerFaces)
                                {
                                    nextOffset++;
                                }
                            }

                            // StartsWith without a comparison argument is case- and
                            // culture-sensitive, so a room type starting with lower-case "bedroom"
                            // is not picked.
                            if (room.RoomType.StartsWith("Bedroom"))
                            {
                                // Holds the inclusive first and last Part O rows of this bedroom;
                                // the bedroom rows below read them back.
                                room.Tag = Tuple.Create(prevOffset, nextOffset - 1);
                                brs.Add(room);
                            }
                        }

                        var unitArea = unitInfo.UnitArea;
                        // area of glazing in unit f
                        var areaGlazingInUnitFormula = string.Format("=SUM({0}{1}{2}:{0}{1}{3})", partOSheetFormula, "G", offset, nextOffset - 1);
                        // Proportion of glazing in unit 
                        var proportionOfGlazingInUnitFormula = string.Format("=ROUND(F{0}/C{1}, 4)", rowIndexShift + 1, rowIndexShift + 2);
                        // Total walking surface area in unit b 
                        var totalWalkingSurfaceAreaFormula = string.Format("=SUM({0}{1}{2}:{0}{1}{3})", partOSheetFormula, "AF", offset, nextOffset - 1);
                        // Proportion of walking surface floor area
                        var proportionFloorAreaFormula = string.Format("=ROUND(F{0}/C{1}, 4)", rowIndexShift + 7, rowIndexShift + 2);
                        // Proportion of walking surface glazed area
                        var proportionGlazedAreaFormula = string.Format("=ROUND(F{0}/F{1}, 4)", rowIndexShift + 8, rowIndexShift + 1);
                        // get name of most glazed room, use indirect match of the rank of the max  
                        var mostGlazedRoom = bedrooms.Select(r => r).OrderByDescending(r => r.Windows.Sum(w => w.Area * w.GlazeMulitplier)).Select(r => r).FirstOrDefault();
                        // MATCH gives the position of the largest column E value within the unit's
                        // range, and offset - 1 turns it into an absolute row. With offset 9 and
                        // the maximum in position 3, ADDRESS points at row 11. {{0}} survives this
                        // Format as {0}, and the next Format fills it with the column: 2 for the
                        // name (Room Id), 4 for the area, 5 for the aperture.
                        var formulaMostGlazedRoomFormat = string.Format("INDIRECT(CONCATENATE(\"{0}\", ADDRESS(MATCH(MAX({0}{1}{2}:{0}{1}{3}), {0}{1}{2}:{0}{1}{3}, 0) + {4}, {{0}})))", partOSheetFormula, "E", offset, nextOffset - 1, offset - 1);
                        // These INDIRECT expressions have no leading "=", so they can be nested
                        // inside the aperture ratio. "=" is added where one stands alone in a
                        // cell. MATCH with type 0 returns the first position of the maximum, so a
                        // tie picks the earliest row.
                        var mostGlazedRoomNameFormula = string.Format(formulaMostGlazedRoomFormat, 2);
                        var mostGlazedRoomAreaFormula = string.Format(formulaMostGlazedRoomFormat, 4);
                        var mostGlazedRoomAreaApertureFormula = string.Format(formulaMostGlazedRoomFormat, 5);
                        // Divides the most glazed room's aperture by its area, rounded to four
                        // places.
                        var proportionApertureFormula = string.Format("=ROUND({0}/{1}, 4)", mostGlazedRoomAreaApertureFormula, mostGlazedRoomAreaFormula);

                        // Block rows relative to rowIndexShift r: r header, r+1 total glazing, r+2
                        // unit area and most glazed room, r+3 cross ventilation and room name, r+4
                        // risk location and shading, r+5 orientation, r+6 second header, r+7 and
                        // r+8 equivalent area, then bedrooms from r+9. The formulas above
                        // hard-code these offsets, so adding or reordering a row shifts every
                        // reference.
                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(1, unitName);
                        excelGenerator.AddDataToColumn(54, "Limiting Solar gains:", editedCellFormat);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        var isTrueFormula = string.Format("=IF(G{0} <= H{0}, \"YES\", \"NO\")", rowIndexShift + 1);

                        // Columns 54 to 58 hold label, value, proportion, target and check. The
                        // formulas address 52 as C, 55 as F, 56 as G and 57 as H. Here the check
                        // passes when the proportion in G does not exceed the maximum in H.
                        excelGenerator.AddDataToColumn(54, "Total glazing area for home");
                        excelGenerator.AddDataToColumn(55, areaGlazingInUnitFormula, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(56, proportionOfGlazingInUnitFormula, null, CellBorder.None, 10);
                        // Percent targets are divided by 100 to compare with the ratios, so 25
                        // becomes 0.25.
                        excelGenerator.AddDataToColumn(57, (currentMinCriteria.TargetPercentMaxAreaOfGlazing / 100d), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(58, isTrueFormula);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        isTrueFormula = string.Format("=IF(G{0} <= H{0}, \"YES\", \"NO\")", rowIndexShift + 2);
                        excelGenerator.AddDataToColumn(51, "Total BRADENO of Unit (m2)");
                        // This C(r+2) value is the denominator for the glazing proportion at r+1
                        // and the floor-area proportion at r+7.
                        excelGenerator.AddDataToColumn(52, unitArea, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(54, "Glazing area for most glazed room:");
                        excelGenerator.AddDataToColumn(55, "=" + mostGlazedRoomAreaApertureFormula, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(56, proportionApertureFormula, null, CellBorder.None, 10);
                        excelGenerator.AddDataToColumn(57, (currentMinCriteria.TargetPercentMaxAreaOfGlazingInMostGazedRoom / 100d), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(58, isTrueFormula);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(51, "Cross Ventilation");
                        excelGenerator.AddDataToColumn(52, unitInfo.WithCrossVentilation ? "Yes" : "No");
                        // Shows the name that the INDIRECT lookup returns from column 2 of the
                        // most glazed room's Part O row.
                        excelGenerator.AddDataToColumn(54, "=" + mostGlazedRoomNameFormula);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(51, "Risk Location");
                        excelGenerator.AddDataToColumn(52, riskLocation);
                        excelGenerator.AddDataToColumn(54, "Shading");
                        excelGenerator.AddDataToColumn(55, unitInfo.ShadingProvided ? "Provided" : "None");
                        var requiredCondition2 =
                            string.Format("=IF(C{0}=\"High\", \"Required\",IF(AND(C{0}=\"Moderate\",F{1}=\"Provided\",C{2}=\"west\"), \"Required\", \"Not required\"))",
                                    rowIndexShift + 4, rowIndexShift + 4, rowIndexShift + 5);
                        // Shading counts as required when the risk location in C(r+4) is High, or
                        // when it is Moderate, shading is Provided and the orientation in C(r+5)
                        // is west. Excel's text comparison ignores case. The check is NO only when
                        // shading is required and none is provided.
                        var isTrueCondition2 = string.Format("=IF(AND(H{0}=\"Required\", F{0}=\"None\"), \"NO\", \"YES\")", rowIndexShift + 4);
                        excelGenerator.AddDataToColumn(57, requiredCondition2);
                        excelGenerator.AddDataToColumn(58, isTrueCondition2);
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(51, "Largest Glazed Facade Orientation");
                        // This is C(r+5), which the shading requirement formula reads.
                        excelGenerator.AddDataToColumn(52, largestGlazedFacadeOrientation);
                        excelGenerator.AppendCurrentDataRow();


                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(54, "Removal of excess heat:", editedCellFormat);
                        excelGenerator.AppendCurrentDataRow();

                        // Format with no arguments only turns {{0}} into {0}, leaving a template
                        // that each row below fills with its own row number. Unlike the glazing
                        // checks, these pass when G is at least H, because the targets here are
                        // minimums.
                        var isTrueFormulaFormat = string.Format("=IF(G{{0}} < H{{0}}, \"NO\", \"YES\")");
                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(54, "Total equivalent area ( % of floor area)"); 
                        // F(r+7) sums Part O column AF over the unit range, and G divides it by
                        // the unit area in C(r+2).
                        excelGenerator.AddDataToColumn(55, totalWalkingSurfaceAreaFormula, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(56, proportionFloorAreaFormula, null, CellBorder.None, 10);
                        excelGenerator.AddDataToColumn(57, (freeAreaCriteria.TargetPercentMaxOfFloorArea / 100d), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(58, string.Format(isTrueFormulaFormat, rowIndexShift + 7));
                        excelGenerator.AppendCurrentDataRow();

                        excelGenerator.StartCurrentDataRow(ge);
                        excelGenerator.AddDataToColumn(54, "Total equivalent area ( % of glazed area)");
                        // The same AF sum, with G dividing it by the total glazing in F(r+1).
                        excelGenerator.AddDataToColumn(55, totalWalkingSurfaceAreaFormula, null, CellBorder.None, 2);
                        excelGenerator.AddDataToColumn(56, proportionGlazedAreaFormula, null, CellBorder.None, 10);
                        excelGenerator.AddDataToColumn(57, (freeAreaCriteria.TargetPercentMaxOfGlazingArea / 100d), null, CellBorder.None, 9);
                        excelGenerator.AddDataToColumn(58, string.Format(isTrueFormulaFormat, rowIndexShift + 8));
                        excelGenerator.AppendCurrentDataRow();

                        var i = 0;

                        // sort by room type first
                        brs = brs.OrderBy(r => r.RoomType).ToList();

                        // Bedrooms are ordered by RoomType first. i counts the rows written, so
                        // the check for each bedroom reads row r+9+i.
                        foreach (var bedroom in brs)
                        {
                            excelGenerator.StartCurrentDataRow(ge);

                            var tag = bedroom.Tag as Tuple<int, int>;
                            if (tag != null)
                            {
                                var areaOfRoomFormula = string.Format("=SUM({0}{1}{2}:{0}{1}{3})", partOSheetFormula, "AF", tag.Item1, tag.Item2);
                                // Divides the room's equivalent area, in F of the current row, by
                                // Part O column D at the bedroom's first row. CurrentRowIndex is
                                // expected to equal r+9+i, the row the check reads.
                                var proportionFloorAreaOfRoomFormula = string.Format("=ROUND(F{3}/{0}{1}{2}, 4)", partOSheetFormula, "D", tag.Item1, excelGenerator.CurrentRowIndex);
                                excelGenerator.AddDataToColumn(54, bedroom.RoomType + " equivalent area");
                                excelGenerator.AddDataToColumn(55, areaOfRoomFormula);
                                excelGenerator.AddDataToColumn(56, proportionFloorAreaOfRoomFormula, null, CellBorder.None, 10);
                                excelGenerator.AddDataToColumn(57, (freeAreaCriteria.TargetPercentMaxOfBedroomArea / 100d), null, CellBorder.None, 9);
                                excelGenerator.AddDataToColumn(58, string.Format(isTrueFormulaFormat, rowIndexShift + 9 + i));
                                excelGenerator.AppendCurrentDataRow();

                                i++;

                            }
                        }

                        // Last row of the block: r+8 plus one per bedroom. For example, r = 9 with
                        // two bedrooms gives 19.
                        var rowIndexRowShift = rowIndexShift + i + 8;
                        // Outlines the unit details from r+2 to r+7, and the whole block from r to
                        // its last row.
                        excelGenerator.AddOutlineBorder(1, rowIndexShift + 2, 2, rowIndexShift + 7);
                        excelGenerator.AddOutlineBorder(4, rowIndexShift, 8, rowIndexRowShift);

                        // Merges column 1 down the block so the unit name spans it.
                        excelGenerator.MergeCells(1, rowIndexShift, 1, rowIndexRowShift, false);

                        // The next unit's Part O rows start right after this unit's rows.
                        // rowIndexShift moves past the block, so the next spacer lands on last+1
                        // and the next header on last+2.
                        offset = nextOffset;
                        rowIndexShift = rowIndexRowShift + 1;

                    }
                }
            }

            // Format the sheet so it looks like original template.
            CreateSheet(excelGenerator.StartRowIndex - 1, 1);
        }
    }
   
    
}
