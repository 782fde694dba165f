/*
 * Builds string grids for three report tables: rooms under the ROL and DD calculation types, and
 * amenities with pass/fail checks. Each builder reads Result from the item's LitAreas entry for
 * its calculation type, uses index 0 as the before value and index 1 as the after value, and
 * compares them with Face.Area. A cell holds either literal text or an AcExpr field string. Field
 * strings use column letters A, B, C and so on for array columns 0, 1, 2, and use 1-based row
 * numbers, so array row r is referenced as row r+1. Every builder returns null for an empty list,
 * so callers must handle null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using DrasaVan.DataAccessLayer.Framework;
using BridaNex;

namespace SelteVel.Reports
{
    partial class BelrilinReport : ExcelBase
    {
        public BelrilinReport() : base() { }


        /// <summary>
        /// Row 0 is the floor title, rows 1–2 are headers, each room takes a row, and one total row
        /// comes last, which gives rooms.Count + 4 rows.
        /// </summary>
        private string[,] CreateROLDataTable(List<Room> rooms)
        {
            var data = new string[rooms.Count + 4, 14];

            // The array is allocated before this check, so an empty list still allocates a 4×14
            // grid that is then discarded.
            if (rooms.Count == 0)
            {
                return null;
            }

            // The title uses only the first room's floor, which assumes every room in the list
            // shares that floor.
            data[0, 0] = rooms[0].FloorName + " Floor";

            data[1, 0] = "ROOM INFORMATION:";
            data[1, 2] = "ROOM AREA:";
            data[1, 4] = "BEFORE CONTOUR:";
            data[1, 7] = "AFTER CONTOUR:";
            data[1, 10] = "LOSS:";
            data[1, 12] = "EFZ:";

            data[2, 0] = "LEVEL";
            data[2, 1] = "ROOM NAME";
            data[2, 2] = "SQ M.";
            data[2, 3] = "SQ FT.";
            data[2, 4] = "SQ M.";
            data[2, 5] = "SQ FT.";
            data[2, 6] = "%";
            data[2, 7] = "SQ M.";
            data[2, 8] = "SQ FT.";
            data[2, 9] = "%";
            data[2, 10] = "SQ M.";
            data[2, 11] = "SQ FT.";
            data[2, 12] = "EFZ M.";
            data[2, 13] = "EFZ FT.";

            // Running sum of the per-room EFZ values, written as a literal into the total row.
            double totaln = 0;
            for (int i = 0; i <= rooms.Count; i++)
            {
                // The extra pass at i == rooms.Count writes the total row at array index Count+3,
                // which is table row Count+4.
                if (i == rooms.Count)
                {
                    //add running Total
                    data[i + 3, 11] = "Total";
                    data[i + 3, 12] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", totaln);
                    // Converts the total EFZ into square feet by referencing column M on the total
                    // row itself; 10.76391 is the square-metre to square-foot factor used
                    // throughout.
                    data[i + 3, 13] = string.Format("%<\\AcExpr (M{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                    break;
                }
                // area[0] is the before-contour area and area[1] is the after-contour area.
                var area = rooms[i].LitAreas[Helper.CalculationType.ROL].Result;

                data[i + 3, 0] = rooms[i].FloorName;
                // Name and room type are joined by two literal backslash characters, since the
                // verbatim source has four escaped ones.
                data[i + 3, 1] = string.Format("{0}\\\\{1}", rooms[i].Name, rooms[i].RoomType);
                data[i + 3, 2] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", rooms[i].Face.Area);
                // Room i sits at array row i+3, so its formulas reference table row i+4. The first
                // room uses C4, for example.
                data[i + 3, 3] = string.Format("%<\\AcExpr (C{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                data[i + 3, 4] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", area[0]);
                data[i + 3, 5] = string.Format("%<\\AcExpr (E{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                // Before-contour area as a percentage of room area (E/C × 100); column 9 does the
                // same with the after-contour area.
                data[i + 3, 6] = string.Format("%<\\AcExpr ((E{0} / C{0}) * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 100);
                data[i + 3, 7] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", area[1]);
                data[i + 3, 8] = string.Format("%<\\AcExpr (H{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                data[i + 3, 9] = string.Format("%<\\AcExpr ((H{0} / C{0}) * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 100);
                // A non-negative loss stays live as E − H. A gain is written as literal text with
                // a leading "+" and two decimals, so those cells are not recalculated from the
                // row.
                var loss = area[0] - area[1];
                if (loss >= 0)
                {
                    data[i + 3, 10] = string.Format("%<\\AcExpr (E{0} - H{0}) \\f  \"%lu2%pr2\">%", (i + 4));
                    data[i + 3, 11] = string.Format("%<\\AcExpr (K{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                }
                else
                {
                    data[i + 3, 10] = string.Format("+{0:F2}", -1 * loss);
                    data[i + 3, 11] = string.Format("+{0:F2}", -1 * loss * 10.76391);


                }

                // EFZ weights the loss by band. The part of the loss below a quarter of the room
                // area counts ×1.5, the part between a quarter and a half counts ×1, the part
                // above a half counts ×0.5, and a loss entirely above a half counts ×0.25.
                double quarterAreaLoss = 0;

                // Counts the lost area that lies below Face.Area/4, capped at before-area when
                // before-area is under that mark.
                if ((area[1] < rooms[i].Face.Area / 4) && (area[0] > area[1]))
                {
                    if (area[0] < rooms[i].Face.Area / 4)
                    {
                        quarterAreaLoss = area[0] - area[1];
                    }
                    else
                    {
                        quarterAreaLoss = rooms[i].Face.Area / 4 - area[1];
                    }
                }

                // Counts the lost area between the quarter and half marks, excluding what the
                // quarter band already took.
                double halfAreaLoss = 0;
                if ((area[1] < rooms[i].Face.Area / 2) && (area[0] > area[1]))
                {
                    if (area[0] < rooms[i].Face.Area / 2)
                    {
                        halfAreaLoss = area[0] - area[1] - quarterAreaLoss;
                    }
                    else
                    {
                        halfAreaLoss = rooms[i].Face.Area / 2 - area[1] - quarterAreaLoss;
                    }
                }

                // Counts the lost area above the half mark when the after-area dropped below half.
                // When this applies, restOfAreaLoss becomes 0.
                double restAreaLoss = 0;

                if (area[1] < rooms[i].Face.Area / 2 && area[0] > area[1] && (area[1] < rooms[i].Face.Area / 2))
                {
                    restAreaLoss = area[0] - area[1] - quarterAreaLoss - halfAreaLoss;
                }

                // Non-zero only when the after-area is at least half the room. Then the whole loss
                // lands here and counts at a quarter.
                double restOfAreaLoss = area[0] - area[1] - quarterAreaLoss - halfAreaLoss - restAreaLoss;

                // With room 100, before 80 and after 10, the bands are quarter 15, half 25 and
                // rest 30, so EFZ = 22.5 + 25 + 15 = 62.5. With before 90 and after 60, the whole
                // loss of 30 is restOf, so EFZ = 7.5.
                var efz = 1.5 * quarterAreaLoss + halfAreaLoss + restAreaLoss / 2 + restOfAreaLoss / 4;
                // When after ≥ before, all bands are 0 and restOf is ≤ 0, so this clamps any gain
                // to an EFZ of 0.
                if (efz < 0)
                {
                    efz = 0;
                }

                totaln = totaln + efz;

                data[i + 3, 12] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", efz);
                data[i + 3, 13] = string.Format("%<\\AcExpr (M{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
            }

            return data;
        }

        private string[,] CreateDDDataTable(List<Room> rooms)
        {
            // Three header rows plus one row per room; unlike the ROL table there is no total row.
            var data = new string[rooms.Count + 3, 9];

            if (rooms.Count == 0)
            {
                return null;
            }

            data[0, 0] = rooms[0].FloorName + " Floor";

            data[1, 0] = "ROOM INFORMATION:";
            data[1, 2] = "ROOM AREA:";
            data[1, 4] = "BEFORE CONTOUR:";
            data[1, 6] = "AFTER CONTOUR:";
            data[1, 8] = "%AGE DIFFERENCE\n";

            data[2, 0] = "LEVEL";
            data[2, 1] = "ROOM NAME";
            data[2, 2] = "SQ M.";
            data[2, 3] = "SQ FT.";
            data[2, 4] = "SQ M.";
            data[2, 5] = "SQ FT.";
            data[2, 6] = "SQ M.";
            data[2, 7] = "SQ FT.";
            data[2, 8] = "%";

            // The i == rooms.Count pass only breaks, so each room fills array row i+3, referenced
            // as table row i+4.
            for (int i = 0; i <= rooms.Count; i++)
            {
                if (i == rooms.Count)
                {
                    break;
                }
                var area = rooms[i].LitAreas[Helper.CalculationType.DD].Result;

                data[i + 3, 0] = rooms[i].FloorName;
                data[i + 3, 1] = string.Format("{0}\\\\{1}", rooms[i].Name, rooms[i].RoomType);
                data[i + 3, 2] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", rooms[i].Face.Area);
                data[i + 3, 3] = string.Format("%<\\AcExpr (C{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                data[i + 3, 4] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", area[0]);
                data[i + 3, 5] = string.Format("%<\\AcExpr (E{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                data[i + 3, 6] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", area[1]);
                data[i + 3, 7] = string.Format("%<\\AcExpr (G{0} * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 10.76391);
                // The last column is the after-contour area as a percentage of the before-contour
                // area (G/E × 100).
                data[i + 3, 8] = string.Format("%<\\AcExpr ((G{0} / E{0}) * {1}) \\f  \"%lu2%pr2\">%", (i + 4), 100);
            }

            return data;
        }



        private string[,] CreateAmenityDataTable(List<Amenity> amenities)
        {
            // Row 0 is the header, each amenity takes one row, and one total row comes last.
            var data = new string[amenities.Count + 2, 9];

            if (amenities.Count == 0)
            {
                return null;
            }

            data[0, 0] = "Amenity Area (m²)";
            data[0, 1] = "";
            // Column C shows half the amenity area, which is the threshold the per-row Pass test
            // checks against.
            data[0, 2] = "\nTALDETEC Recommendations\n(At least 50% of Amenity Area)";
            data[0, 3] = "Existing Area";
            data[0, 4] = "Existing %age of Area";
            data[0, 5] = "Proposed Area";
            data[0, 6] = "Proposed %age of Area";
            data[0, 7] = "%age Change";
            data[0, 8] = "Condition";

            // Holds the 1-based table row of the amenity being written: array row i+1 equals table
            // row i+2.
            int row = 2;
            string condition = "";
            string overAllCondition = "";

            double sum = 0;
            double preSum = 0;
            double halfSum = 0;

            // The extra pass at i == amenities.Count writes totals. By then row equals Count+2, so
            // the sums cover rows 2 through Count+1.
            for (int i = 0; i <= amenities.Count; i++)
            {
                if (i == amenities.Count)
                {
                    //add running Total
                    data[i + 1, 0] = "Total";
                    data[i + 1, 1] = string.Format("%<\\AcExpr (Sum(B2:B{0})) \\f  \"%lu2%pr2\">%", (row - 1));
                    data[i + 1, 2] = string.Format("%<\\AcExpr (Sum(C2:C{0})) \\f  \"%lu2%pr2\">%", (row - 1));
                    data[i + 1, 3] = string.Format("%<\\AcExpr (Sum(D2:D{0})) \\f  \"%lu2%pr2\">%", (row - 1));
                    // The percentage columns in the total row divide the total row's own summed
                    // cells.
                    data[i + 1, 4] = string.Format("%<\\AcExpr ((D{0} / B{0})* {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                    data[i + 1, 5] = string.Format("%<\\AcExpr (Sum(F2:F{0})) \\f  \"%lu2%pr2\">%", (row - 1));
                    data[i + 1, 6] = string.Format("%<\\AcExpr ((F{0} / B{0})* {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                    data[i + 1, 7] = string.Format("%<\\AcExpr ((F{0} / D{0})* {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                    // The overall result comes from the last iteration, whose cumulative sums
                    // cover every amenity.
                    data[i + 1, 8] = string.Format("{0}", overAllCondition);
                    break;
                }

                // space[0] is the existing area and space[1] is the proposed area.
                var space = amenities[i].LitAreas[Helper.CalculationType.AMENITY].Result;


                preSum += space[1];
                sum += space[0];

                // Accumulates half of each amenity area so the overall test mirrors the per-row
                // test on totals.
                halfSum += amenities[i].Face.Area / 2;

                data[i + 1, 0] = string.Format("{0}\\\\{1}\\\\{2}", amenities[i].BuildingName, amenities[i].FloorName, amenities[i].Name);

                data[i + 1, 1] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", amenities[i].Face.Area);
                data[i + 1, 2] = string.Format("%<\\AcExpr ({0} / {1}) \\f  \"%lu2%pr2\">%", amenities[i].Face.Area, 2);
                data[i + 1, 3] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", space[0]);
                data[i + 1, 4] = string.Format("%<\\AcExpr ((D{0} / B{0}) * {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                data[i + 1, 5] = string.Format("%<\\AcExpr ({0}) \\f  \"%lu2%pr2\">%", space[1]);
                data[i + 1, 6] = string.Format("%<\\AcExpr ((F{0} / B{0}) * {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                data[i + 1, 7] = string.Format("%<\\AcExpr ((F{0} / D{0}) * {1}) \\f  \"%lu2%pr0%ps[,%]\">%", row, 100);
                // A row passes when the proposed area is at least half the amenity area, or at
                // least 80% of the existing area. With area 100, existing 40 and proposed 35, 35 <
                // 50 but 35 ≥ 32, so the row passes.
                if ((space[1] >= amenities[i].Face.Area / 2) || (space[1] >= 0.8 * space[0]))
                {
                    condition = "Pass";
                }
                else
                {
                    condition = "Fail";
                }

                data[i + 1, 8] = string.Format("{0}", condition);
                // Same test on running totals; it is re-evaluated every iteration and overwritten
                // each time.
                if ((preSum >= halfSum) || (preSum >= 0.8 * sum))
                {
                    overAllCondition = "Pass";
                }
                else
                {
                    overAllCondition = "Fail";
                }

                // Keeps row in step with i so the next amenity's formulas point at its own row.
                row++;
            }

            return data;
        }
    }
}
