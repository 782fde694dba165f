/*
 * Builds the ROL section of the report by writing one block of rows per room through the shared
 * excelGenerator, with rooms grouped by building and then by floor. Each room's existing and
 * proposed lit areas are split by Excel formulas into four zones, each capped at a quarter of the
 * room area. The per-zone losses are weighted 1.5, 1.0, 0.5 and 0.25 into a total, and a YES/NO
 * verdict is written. ratioInNewRows chooses whether the ratios sit in extra rows under the room
 * or in extra columns of the same row. Every building ends with a merged Total EFZ block, and
 * conditional formatting on the verdict column is added last.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace SelteVel.Reports
{
    partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// The main report method for ROL
        /// </summary>
        protected void CreateROL(List<Room> rooms, bool ratioInNewRows, bool useSqFeet, CalculationType calcType)
        {
            // Set once per building before its first room row, so the Total EFZ sums cover only
            // that building's rows.
            int buildingStartRow;
            // passValue is looked up again for every room; passTolerance comes once from the
            // criterion and is shared by all rooms.
            double passValue, passTolerance;
            // The unit string passed here ties the results instance to square feet or square
            // metres, matching the useSqFeet columns written below.
            CalculationResults sessionResults = CalculationResults.GetInstance(calcType, Regulations.ROL, useSqFeet ? "feet" : "meter");
            passTolerance = sessionResults.Criterion.PassTolerance;
            // The numbers passed as columns (2, 10, 100, 123 and so on) are keys into this header
            // row. h[key].Letter turns a key into the sheet letter used inside the formulas, and
            // h[key].Index gives its position.
            var h = excelGenerator.HeaderRow;
            // Multiplies the total in the measured unit to get the other unit. For example, 10 m²
            // times 10.76391 gives 107.6391 sq ft, and 107.6391 sq ft times 1/10.76391 gives 10
            // m².
            double factor = useSqFeet ? 1.0 / 10.76391 : 10.76391;

            // Rooms are grouped by building and then by floor, so each building's rows are
            // contiguous and its Total EFZ range is a single block.
            var buildingGroups = rooms.GroupBy(groupRoomsByBuildingName);
            foreach (var building in buildingGroups)
            {
                var buildingRooms = building.ToList();
                // GroupBy never yields an empty group, so the first room always exists and
                // supplies the building name.
                AddBuildingNameRows(buildingRooms[0].BuildingName);

                buildingStartRow = excelGenerator.CurrentRowIndex; //used later for the total EFZ sums of the building
                var floorGroups = buildingRooms.GroupBy(groupRoomsByFloorName);
                foreach (var floor in floorGroups)
                {
                    var floorRooms = floor.ToList();
                    // Each pass writes one room block: a single row in column mode, or five rows
                    // when ratioInNewRows is set.
                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        Room computableEntity = floorRooms[i];
                        // A room with no property type, or a type missing from ROLPassValues,
                        // falls back to a pass value of 0.5.
                        if (computableEntity.PropertyType == null || !ProjectDetails.Instance.ROLPassValues.TryGetValue(computableEntity.PropertyType, out passValue))
                            passValue = 0.5;
                        // Per-room results give the area, the existing and proposed lit areas, the
                        // lit percentages and the calculation metadata used below.
                        ROLResultDetails oResults = sessionResults.GetResults(computableEntity) as ROLResultDetails;

                        //get important column info
                        int roomStartRow = excelGenerator.CurrentRowIndex;

                        //insert the cell data
                        excelGenerator.StartCurrentDataRow(rolNormalFieldCF);
                        excelGenerator.AddDataToColumn(2, computableEntity.FloorName, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(3, computableEntity.Name, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(4, computableEntity.Description, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(5, computableEntity.PropertyType, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(6, computableEntity.RoomType, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(51, useSqFeet ? "Area Sq Ft" : "Area m2", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(10, oResults.roomArea, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                        // A negative Existing value is written as the text "N/R" instead of a
                        // number.
                        var existingLit = oResults.Existing < 0 ? "N/R" : (object)oResults.Existing;
                        excelGenerator.AddDataToColumn(100, existingLit, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                        // Negative percentages become "N/A". Infinite values are written as their
                        // string form, so the cell holds text rather than an infinite number.
                        // Otherwise the boxed double is written.
                        var existingK = oResults.litAreaExPercent < 0 ? "N/A" : double.IsInfinity(oResults.litAreaExPercent) ? oResults.litAreaExPercent.ToString() : (object)oResults.litAreaExPercent;
                        var proposedK = oResults.litAreaPrPercent < 0 ? "N/A" : double.IsInfinity(oResults.litAreaPrPercent) ? oResults.litAreaPrPercent.ToString() : (object)oResults.litAreaPrPercent;

                        // Column 109 holds MIN(area/4, existing), the existing lit area that falls
                        // in the first quarter-area zone. For area 100 and existing 60, this gives
                        // 25.
                        string vertTIEFZ = string.Format("=IF(({0}{2}/4)<{1}{2}, ({0}{2}/4),{1}{2})", h[10].Letter, h[100].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(109, vertTIEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 110 holds MIN(area/4, existing − zone 1). With area 100 and
                        // existing 60, this gives MIN(25, 35) = 25.
                        string EZ = string.Format("=IF(({0}{3}/4)>{1}{3}-{2}{3},{1}{3}-{2}{3},{0}{3}/4)",
                            h[10].Letter, h[100].Letter, h[109].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(110, EZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 111 holds MIN(area/4, existing − zones 1 and 2). With area 100
                        // and existing 60, this gives MIN(25, 10) = 10.
                        string FZ = string.Format("=IF(({0}{4}/4)>{1}{4}-{2}{4}-{3}{4},{1}{4}-{2}{4}-{3}{4},{0}{4}/4)",
                            h[10].Letter, h[100].Letter, h[109].Letter, h[110].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(111, FZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 112 holds whatever existing lit area is left after the three
                        // capped zones, with no cap. With area 100 and existing 60, this gives 60
                        // − 25 − 25 − 10 = 0.
                        string CZ = string.Format("={0}{4}-{1}{4}-{2}{4}-{3}{4}",
                            h[100].Letter, h[109].Letter, h[110].Letter, h[111].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(112, CZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        var proposedLit = oResults.Proposed < 0 ? "N/R" : (object)oResults.Proposed;
                        excelGenerator.AddDataToColumn(101, proposedLit, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 105 adds the four unweighted zone losses (117–120) of this row.
                        // It references cells written further down, which works because Excel
                        // resolves formulas after the whole sheet is written.
                        string vertTPEFZ = String.Format("=SUM({0}{4}+{1}{4}+{2}{4}+{3}{4})",
                            h[117].Letter, h[118].Letter, h[119].Letter, h[120].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(105, vertTPEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Zones 113–116 repeat the 109–112 split, but for the proposed lit area in
                        // column 101.
                        string AZ = String.Format("=IF(({0}{2}/4)<{1}{2}, ({0}{2}/4),{1}{2})", h[10].Letter, h[101].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(113, AZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 117 is the loss in zone 1: existing zone 1 minus proposed zone 1.
                        // For existing 60 and proposed 20 in a room of area 100, this gives 25 −
                        // 20 = 5.
                        string PBZ = String.Format("={0}{2}-{1}{2}", h[109].Letter, h[113].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(117, PBZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 114 holds MIN(area/4, proposed − proposed zone 1).
                        string BZ = String.Format("=IF(({0}{3}/4)>{1}{3}-{2}{3},{1}{3}-{2}{3},{0}{3}/4)",
                            h[10].Letter, h[101].Letter, h[113].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(114, BZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 118 is the zone 2 loss. For existing 60 and proposed 20 in a room
                        // of area 100, this gives 25 − 0 = 25.
                        string PCZ = String.Format("={0}{2}-{1}{2}", h[110].Letter, h[114].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(118, PCZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 115 holds MIN(area/4, proposed − proposed zones 1 and 2).
                        string CZP = String.Format("=IF(({0}{4}/4)>{1}{4}-{2}{4}-{3}{4},{1}{4}-{2}{4}-{3}{4},{0}{4}/4)",
                            h[10].Letter, h[101].Letter, h[113].Letter, h[114].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(115, CZP, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 119 depends on the proposed/area ratio. If the ratio is at most
                        // 0.5 and proposed differs from existing, it holds the zone 3 and zone 4
                        // losses together. If the ratio is above 0.5, it holds 0. Otherwise it
                        // holds only the zone 3 loss. For existing 60 and proposed 20 in a room of
                        // area 100, the ratio is 0.2, so it gives (10 − 0) + (0 − 0) = 10.
                        string PDZ = String.Format("=IF(AND({2}{7}/{0}{7}<=0.5, {2}{7}<>{1}{7}), ({3}{7}-{4}{7}+{5}{7}-{6}{7}), IF({2}{7}/{0}{7}>0.5, 0, {3}{7}-{4}{7}))",
                                        h[10].Letter, h[100].Letter, h[101].Letter, h[111].Letter, h[115].Letter, h[112].Letter, h[116].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(119, PDZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 116 is the proposed remainder after the three capped zones,
                        // mirroring column 112.
                        string CZP2 = string.Format("={0}{4}-{1}{4}-{2}{4}-{3}{4}",
                            h[101].Letter, h[113].Letter, h[114].Letter, h[115].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(116, CZP2, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // Column 120 is the counterpart of 119. It holds 0 when 119 already took
                        // both losses, holds both losses when the ratio is above 0.5, and
                        // otherwise holds only the zone 4 loss. This way each loss is counted once
                        // across 119 and 120.
                        string PEZ = String.Format("=IF(AND({2}{7}/{0}{7}<=0.5, {2}{7}<>{1}{7}), 0, IF({2}{7}/{0}{7}>0.5, ({5}{7}-{6}{7}+{3}{7}-{4}{7}), {5}{7}-{6}{7}))",
                                        h[10].Letter, h[100].Letter, h[101].Letter, h[111].Letter, h[115].Letter, h[112].Letter, h[116].Letter, excelGenerator.CurrentRowIndex);
                        excelGenerator.AddDataToColumn(120, PEZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                        // By default the totals read row +3, which is the "Factored Area" row
                        // added below in row mode. The vertical total is clamped at 0, so a net
                        // gain gives 0.
                        string vertTEFZ = string.Format("=IF(SUM({0}{4},{1}{4},{2}{4},{3}{4})>0,SUM({0}{4},{1}{4},{2}{4},{3}{4}),0)",
                            h[117].Letter, h[118].Letter, h[119].Letter, h[120].Letter, excelGenerator.CurrentRowIndex + 3);
                        // The horizontal total keeps the raw sum, so a net gain shows as a
                        // negative value.
                        string horTEFZ = string.Format("=SUM({0}{4},{1}{4},{2}{4},{3}{4})",
                            h[117].Letter, h[118].Letter, h[119].Letter, h[120].Letter, excelGenerator.CurrentRowIndex + 3);
                        // In column mode no extra rows exist, so both totals point at the weighted
                        // columns 127–130 of the room row itself.
                        if (!ratioInNewRows)
                        {
                            vertTEFZ = string.Format("=IF(SUM({0}{4},{1}{4},{2}{4},{3}{4})>0,SUM({0}{4},{1}{4},{2}{4},{3}{4}),0)",
                            h[127].Letter, h[128].Letter, h[129].Letter, h[130].Letter, excelGenerator.CurrentRowIndex);
                            horTEFZ = string.Format("=SUM({0}{4},{1}{4},{2}{4},{3}{4})",
                            h[127].Letter, h[128].Letter, h[129].Letter, h[130].Letter, excelGenerator.CurrentRowIndex);
                        }
                        // The total in the measured unit goes into its own column, and the paired
                        // column converts it with factor. Square feet fill 124 and 126 and derive
                        // 123 and 125; metres fill 123 and 125 and derive 124 and 126.
                        if (useSqFeet)
                        {
                            excelGenerator.AddDataToColumn(124, vertTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            // InvariantCulture keeps the decimal point in the factor, so the
                            // formula text stays the same on any locale.
                            string metHorzTEFZ = string.Format(CultureInfo.InvariantCulture, "={0}{2}* {1}", h[124].Letter, factor, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(123, metHorzTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(126, horTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            string metVertTEFZ = string.Format(CultureInfo.InvariantCulture, "={0}{2}* {1}", h[126].Letter, factor, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(125, metVertTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                        }
                        else
                        {
                            // For metric input the metre totals are the source cells, and 124 and
                            // 126 are multiplied by 10.76391.
                            excelGenerator.AddDataToColumn(123, vertTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            string metVertTEFZ = string.Format(CultureInfo.InvariantCulture, "={0}{2}* {1}", h[123].Letter, factor, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(124, metVertTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(125, horTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            string metHorzTEFZ = string.Format(CultureInfo.InvariantCulture, "={0}{2}* {1}", h[125].Letter, factor, excelGenerator.CurrentRowIndex);
                            excelGenerator.AddDataToColumn(126, metHorzTEFZ, null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                        }
                        // Holds either a formula or, through the N/A rule below, a plain text
                        // verdict for column 104.
                        string meetsCriteria;
                        if (ratioInNewRows)
                        {
                            //the ratios are added to their own rows below the room row
                            meetsCriteria = GetRolMeetsCriteriaFormula(h, passValue, passTolerance);
                        }
                        else
                        {
                            //here the existing and proposed are in the columns and `meetsCriteria` relies on them
                            excelGenerator.AddDataToColumn(121, existingK, rolExistingRatioCF, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(122, proposedK, rolProposedRatioCF, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);

                            excelGenerator.AddDataToColumn(127, $"={h[117].Letter}{excelGenerator.CurrentRowIndex}*1.50", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(128, $"={h[118].Letter}{excelGenerator.CurrentRowIndex}*1.0", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(129, $"={h[119].Letter}{excelGenerator.CurrentRowIndex}*0.50", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(130, $"={h[120].Letter}{excelGenerator.CurrentRowIndex}*0.25", null, CellBorder.ALL, 2, "", VerticalStyles.None, HorizontalStyles.None);

                            // The formula gives "NO" only when the proposed ratio is below
                            // passValue and the drop from existing exceeds passTolerance. For
                            // example, with passValue 0.5 and tolerance 0.2, existing 0.8 and
                            // proposed 0.4 give NO, while proposed 0.55 gives YES.
                            meetsCriteria = string.Format(CultureInfo.InvariantCulture, "=IF(AND({1}{4}<{2},({0}{4}-{1}{4})>{3}),\"NO\",\"YES\")",
                                h[121].Letter, h[122].Letter, passValue, passTolerance, excelGenerator.CurrentRowIndex);
                        }
                        // A room without an existing or a proposed lit area has no verdict (N/A), as the CSV gives it.
                        excelGenerator.AddDataToColumn(104, oResults.Existing < 0 || oResults.Proposed < 0 ? "N/A" : meetsCriteria, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);

                        // Columns 106–108 record when, with which version and by which method the
                        // result was calculated.
                        excelGenerator.AddDataToColumn(106, oResults.CalcDateTime, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(107, oResults.Version, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        excelGenerator.AddDataToColumn(108, oResults.CalcMethod, null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                        #region create and add ratios rows
                        /*
                         * The ratios are shown either:
                         * 1) as columns in the room row, or
                         * 2) in rows: 1 row for room details and then 4 other rows for sector ratios, factored area and room ratios
                         */
                        excelGenerator.AppendCurrentDataRow();
                        // The room row has already been appended, so roomStartRow now points at
                        // it, and the rows below refer back to its cells.
                        if (ratioInNewRows)
                        {
                            //first new row - ratios

                            excelGenerator.StartCurrentDataRow(rolNormalFieldCF);
                            // The first ratio row divides each zone by area/4, giving how full
                            // each quarter is. With area 100, zone 1 = 25 gives 1.
                            excelGenerator.AddDataToColumn(51, "% of sector", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 109
                            excelGenerator.AddDataToColumn(109, $"={h[109].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 110
                            excelGenerator.AddDataToColumn(110, $"={h[110].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 111
                            excelGenerator.AddDataToColumn(111, $"={h[111].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 112
                            excelGenerator.AddDataToColumn(112, $"={h[112].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 113
                            excelGenerator.AddDataToColumn(113, $"={h[113].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 114
                            excelGenerator.AddDataToColumn(114, $"={h[114].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 115
                            excelGenerator.AddDataToColumn(115, $"={h[115].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 116
                            excelGenerator.AddDataToColumn(116, $"={h[116].Letter}{roomStartRow}/({h[10].Letter}{roomStartRow}/4)",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);

                            // This row must be appended before the next one starts, because the
                            // next row reads PreviousRowIndex to find it.
                            excelGenerator.AppendCurrentDataRow();


                            //second new row - ratios

                            excelGenerator.StartCurrentDataRow(rolNormalFieldCF);
                            // Read after the first ratio row was appended, so the formulas below
                            // point at that row's per-sector fractions.
                            int secondNewRowNum = excelGenerator.PreviousRowIndex;
                            // Dividing each sector fraction by 4 gives its share of the whole
                            // room. With the example above, 1 / 4 = 0.25.
                            excelGenerator.AddDataToColumn(51, "% of sector", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 109
                            excelGenerator.AddDataToColumn(109, $"={h[109].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 110
                            excelGenerator.AddDataToColumn(110, $"={h[110].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 111
                            excelGenerator.AddDataToColumn(111, $"={h[111].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 112
                            excelGenerator.AddDataToColumn(112, $"={h[112].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 113
                            excelGenerator.AddDataToColumn(113, $"={h[113].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 114
                            excelGenerator.AddDataToColumn(114, $"={h[114].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 115
                            excelGenerator.AddDataToColumn(115, $"={h[115].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 116
                            excelGenerator.AddDataToColumn(116, $"={h[116].Letter}{secondNewRowNum}/4",
                                null, CellBorder.None, 10, "", VerticalStyles.None, HorizontalStyles.None);

                            excelGenerator.AppendCurrentDataRow();

                            //third new row - factored area

                            excelGenerator.StartCurrentDataRow(rolNormalFieldCF);
                            // This row holds the weighted losses. It is the row +3 that the
                            // default vertTEFZ and horTEFZ formulas sum.
                            excelGenerator.AddDataToColumn(51, "Factored Area", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 117
                            excelGenerator.AddDataToColumn(117, $"={h[117].Letter}{roomStartRow}*1.50", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 118
                            excelGenerator.AddDataToColumn(118, $"={h[118].Letter}{roomStartRow}*1.0", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 119
                            excelGenerator.AddDataToColumn(119, $"={h[119].Letter}{roomStartRow}*0.50", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                            //col: 120
                            excelGenerator.AddDataToColumn(120, $"={h[120].Letter}{roomStartRow}*0.25", null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);

                            excelGenerator.AppendCurrentDataRow();


                            //fourth new row - ratios

                            excelGenerator.StartCurrentDataRow(rolNormalFieldCF);
                            // The room-level percentages go under the existing and proposed
                            // columns 100 and 101, not in separate ratio columns.
                            excelGenerator.AddDataToColumn(51, "% of room", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(100, existingK, rolExistingRatioCF, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);
                            excelGenerator.AddDataToColumn(101, proposedK, rolProposedRatioCF, CellBorder.None, 9, "", VerticalStyles.None, HorizontalStyles.None);

                            excelGenerator.AppendCurrentDataRow();

                        }
                        #endregion

                        // The total and verdict columns span from the room row to its last row.
                        // This is five rows in row mode and a single cell in column mode. It must
                        // run after all of the room's rows are appended.
                        excelGenerator.MergeCells(123, roomStartRow, 123, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(124, roomStartRow, 124, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(104, roomStartRow, 104, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(125, roomStartRow, 125, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        excelGenerator.MergeCells(126, roomStartRow, 126, excelGenerator.PreviousRowIndex, true, BorderStyles.Thin);
                        // The outline encloses the room block from the first sheet column through
                        // the column of key 120.
                        excelGenerator.AddOutlineBorder(excelGenerator.StartColumnIndex, roomStartRow, h[120].Index, excelGenerator.PreviousRowIndex);
                    }
                }

                // Marks the Total EFZ row as the top of the merged total block.
                var totalEfzStartRow = excelGenerator.CurrentRowIndex;     //used later for outlining

                //Adding the total EFZ calcs after all building calcs are complete
                excelGenerator.StartCurrentDataRow(rolTotalEfzCF);
                // The label is written in column 119, which is later merged down with the totals.
                excelGenerator.AddDataToColumn(119, "Total EFZ", null, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
                // The SUM runs from the first room row to the last appended row of the building.
                // Ratio rows leave columns 123–126 empty because those cells are merged, so each
                // room is counted once.
                excelGenerator.AddDataToColumn(123, $"=SUM({h[123].Letter}{buildingStartRow}:{h[123].Letter}{excelGenerator.PreviousRowIndex})",
                    null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                excelGenerator.AddDataToColumn(124, $"=SUM({h[124].Letter}{buildingStartRow}:{h[124].Letter}{excelGenerator.PreviousRowIndex})",
                    null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                excelGenerator.AddDataToColumn(125, $"=SUM({h[125].Letter}{buildingStartRow}:{h[125].Letter}{excelGenerator.PreviousRowIndex})",
                    null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                excelGenerator.AddDataToColumn(126, $"=SUM({h[126].Letter}{buildingStartRow}:{h[126].Letter}{excelGenerator.PreviousRowIndex})",
                    null, CellBorder.None, 2, "", VerticalStyles.None, HorizontalStyles.None);
                excelGenerator.AppendCurrentDataRow();

                // The two empty rows give the merged total cells a three-row height and separate
                // the building from the next one.
                excelGenerator.InsertEmptyDataRow(2);
                #region outlining
                // Merges the label and the four totals over the total row and the two empty rows.
                // outlineTotalEfzCells decides the outline.
                excelGenerator.MergeCells(119, totalEfzStartRow, 119, excelGenerator.PreviousRowIndex, outlineTotalEfzCells, BorderStyles.Thin);
                excelGenerator.MergeCells(123, totalEfzStartRow, 123, excelGenerator.PreviousRowIndex, outlineTotalEfzCells, BorderStyles.Thin);
                excelGenerator.MergeCells(124, totalEfzStartRow, 124, excelGenerator.PreviousRowIndex, outlineTotalEfzCells, BorderStyles.Thin);
                excelGenerator.MergeCells(125, totalEfzStartRow, 125, excelGenerator.PreviousRowIndex, outlineTotalEfzCells, BorderStyles.Thin);
                excelGenerator.MergeCells(126, totalEfzStartRow, 126, excelGenerator.PreviousRowIndex, outlineTotalEfzCells, BorderStyles.Thin);
                #endregion

                // An optional extra blank row goes after each building's totals.
                if (extraRowAfterTotalEfzCells)
                    excelGenerator.InsertEmptyDataRow(1);
            }



            // create conditional formatting for Meets Criteria

            if (excelGenerator.CurrentRowIndex > excelGenerator.StartRowIndex)
            {
                // Formatting and sheet creation run only when at least one row was written past
                // the start row.
                SetFontsForInternalEFZ(h);

                // The sheet is created from the row above the start row, after all data rows
                // exist.
                CreateSheet(excelGenerator.StartRowIndex - 1, 1);

                // The range covers the verdict column from the first data row down to
                // MaxRowsCount, so it includes rows that are blank or non-room.
                string range = $"{h[104].Letter}{excelGenerator.StartRowIndex + 1}:{h[104].Letter}{MaxRowsCount}";
                // Builds a differential format from the two ARGB colour strings. Its id links the
                // style to the rule below.
                uint diffid = excelGenerator.CreateDifferentialFormats("FFFF0000", "FFF0B27A", true, false, 0);
                // The column is absolute and the row is relative, so each cell in the range tests
                // its own row's verdict for "NO".
                string formula = $"${h[104].Letter}{excelGenerator.StartRowIndex + 1}=\"NO\"";
                excelGenerator.SetConditionalFormatting(range, ConditionalFormatValues.Expression, diffid, formula);
            }
        }
    }
}
