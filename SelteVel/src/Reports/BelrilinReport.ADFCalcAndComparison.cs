/*
 * Writes three worksheet layouts for an ADF report through the shared excelGenerator: a per-window
 * calculation table, a per-room breakdown and a paged comparison laid out as two side-by-side
 * tables. CreateADFCalc fills one row per window from sky components, glazing and room data, and
 * leaves most of the ADF arithmetic to Excel formulas built from each row's sheet number. Its
 * column W holds each window's total. The other two methods do no arithmetic of their own. They
 * emit formulas that sum column W of the sheets named 'ADF Existing Calculations' and 'ADF
 * Proposed Calculations' over each room's run of windows. Those sums are correct only if windows
 * of one room sit next to each other and the calculation sheets list the same windows in the same
 * order from row 2.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    internal partial class BelrilinReport : ExcelBase
    {
        #region Methods

        /// <summary>
        /// Builds one data row per window for the existing scheme or, when proposed is true, for
        /// the proposed one. Row 1 is left for the header, so row i of the array lands on sheet row
        /// i + 2, and every formula string uses that number. The array is sized from the rowsCount
        /// field, so rowsCount must be at least wins.Count. Reading wins[0].Room also requires a
        /// non-empty list whose first window has a room.
        /// </summary>
        private void CreateADFCalc(List<Window> wins, bool proposed)
        {
            int count = this.rowsCount;
            // Sheet row of the first data row; the rows are written at "A2". For i = 3 the
            // formulas reference row 5.
            int index = 2;
            int cellsCount = 25;
            object[,] rows = new object[count, cellsCount];
            string previousRoomId = wins[0].Room.UniqueId;

            // The results object is created for this regulation and unit. Only the BS8206_2008
            // branch below reads adfDetails.
            CalculationResults adfResults = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BS8206_PART2_2008_UK, "meter");
            adfResults.RoundingPrecision = -1;

            // This is the configured default. win.ADFCalcMethod(adfCalcMethod) is asked per window
            // and decides which branch each row takes.
            ADFCalculationMethod adfCalcMethod = Settings.Instance.ConfigSection.Calculation.ADFCalcMethod;

            for (int i = 0; i < wins.Count; i++)
            {
                Window win = wins[i];

                var adfDetails = adfResults.GetResults(win) as ADFResultDetails;

                rows[i, 0] = win.BuildingName;
                rows[i, 1] = win.FloorName;
                rows[i, 2] = win.Room == null ? "NoRoomAttached" : string.Format("{0}/{1}", win.Room.RoomType, win.Room.Name);
                rows[i, 3] = win.Name;

                if (proposed)
                {
                    // Formatting with F2 and parsing back rounds to two decimals, so 12.3456
                    // becomes 12.35. A negative value is shown as "N/A" in column E. The proposed
                    // branch uses sky component indices 1, 7 and 5, and the existing branch uses
                    // 0, 6 and 4.
                    var val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[1]));
                    rows[i, 4] = val;
                    if (val < 0)
                    {
                        rows[i, 4] = "N/A";
                    }

                    // Column F, unlike E, clamps a negative value to 0 so it can still be fed to
                    // the lookup in column R.
                    val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[7]));
                    if (val < 0)
                    {
                        rows[i, 5] = 0.00;
                    }
                    else
                    {
                        rows[i, 5] = val;
                    }

                    // Column G is clamped the same way and feeds column S.
                    val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[5]));
                    if (val < 0)
                    {
                        rows[i, 6] = 0.00;
                    }
                    else
                    {
                        rows[i, 6] = val;
                    }
                }
                else
                {
                    var val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[0]));
                    rows[i, 4] = val;
                    if (val < 0)
                    {
                        rows[i, 4] = "N/A";
                    }

                    val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[6]));
                    if (val < 0)
                    {
                        rows[i, 5] = 0.00;
                    }
                    else
                    {
                        rows[i, 5] = val;
                    }

                    val = Convert.ToDouble(string.Format("{0:F2}", win.SkyComponents[4]));
                    if (val < 0)
                    {
                        rows[i, 6] = 0.00;
                    }
                    else
                    {
                        rows[i, 6] = val;
                    }
                }

                rows[i, 7] = win.GlazingTransmitance;
                rows[i, 8] = win.DaylightLoss * 100;
                rows[i, 9] = win.ExposureMultiplierValue;
                rows[i, 10] = win.SpecialExposureMultiplier;
                rows[i, 11] = win.GlazeMulitplier;
                // Column M is the effective transmittance factor. With H = 0.7, I = 10, J = 1, K =
                // 1 and L = 1 it gives (1 - 0.1) * 0.7 = 0.63.
                rows[i, 12] = string.Format("=(1-(I{0}*J{0}*K{0}/100))*H{0}*L{0}", (index + i));
                // Column N is the window area, written as a two-decimal string. Column O subtracts
                // column P from it, leaving the part of the window above the level used for column
                // P.
                rows[i, 13] = string.Format("{0:F2}", Convert.ToDouble(win.Area));
                rows[i, 14] = string.Format("=N{0}-P{0}", (index + i));

                // A window with no room gets 0 below-area and 0 total surface area, so columns O
                // and Q still have values to reference.
                if (win.Room == null)
                {
                    rows[i, 15] = 0.00;
                    rows[i, 16] = 0.00;
                }
                else
                {
                    // Column P is the below area and column Q the room's total surface area, both
                    // rounded to two decimals.
                    rows[i, 15] = string.Format("{0:F2}", Convert.ToDouble(win.BelowArea));
                    rows[i, 16] = Convert.ToDouble(string.Format("{0:F2}", win.Room.CalculateTotalSurfArea()));
                }

                if (win.Room == null)
                {
                    // Column T holds the room's average surface reflectance. It is squared in the
                    // ADF formulas as (1 - T^2).
                    rows[i, 19] = "0.0";
                }
                else
                {
                    // Under the TALDETEC method with window area excluded, the room's average
                    // reflectance is recomputed. The window area and the reflectance of glass with
                    // index 1.52 at this transmittance are passed in, instead of using the stored
                    // average.
                    if (win.ADFCalcMethod(adfCalcMethod) == ADFCalculationMethod.TALDETEC_1987 && ReportSettings.Instance.TaldetecExcludeWindowArea)
                    {
                        double[] surface = new double[2];
                        surface[0] = win.Area;
                        surface[1] = ThinGlass.CalcReflectance(1.52, win.GlazingTransmitance);
                        rows[i, 19] = win.Room.CalculateAvgSurfReflectance(false, surface);
                    }
                    else
                    {
                        rows[i, 19] = win.Room.AvgSurfaceReflectance;
                    }
                }

                // Under BS8206_2008, the ADF values come from the calculator in percent and are scaled
                // by 0.01 to fractions. The conversion columns R and S do not apply here.
                if (win.ADFCalcMethod(adfCalcMethod) == ADFCalculationMethod.BS8206_2008)
                {
                    rows[i, 17] = string.Format("N/A", (index + i));
                    rows[i, 18] = string.Format("N/A", (index + i));
                    rows[i, 20] = proposed == true ? adfDetails.Proposed * 0.01 : adfDetails.Existing * 0.01;
                    rows[i, 21] = proposed == true ? adfDetails.ADFProposedBelow * 0.01 : adfDetails.ADFExistingBelow * 0.01;
                    rows[i, 24] = ADFCalculationMethod.CIBSE.ToString();
                }
                else
                {
                    // Roof lights bypass the conversion table and compute the value directly as
                    // 2*sc + 0.2*(100 - sc) from the raw sky component. With sc = 10 that is 20 +
                    // 18 = 38. A negative sky component gives 0.
                    if (win.IsRoofLight)
                    {
                        if (proposed)
                        {
                            rows[i, 17] = win.SkyComponents[7] < 0 ? 0 : (2 * win.SkyComponents[7]) + (0.2 * (100 - win.SkyComponents[7]));
                            rows[i, 18] = win.SkyComponents[5] < 0 ? 0 : (2 * win.SkyComponents[5]) + (0.2 * (100 - win.SkyComponents[5]));
                        }
                        else
                        {
                            rows[i, 17] = win.SkyComponents[6] < 0 ? 0 : (2 * win.SkyComponents[6]) + (0.2 * (100 - win.SkyComponents[6]));
                            rows[i, 18] = win.SkyComponents[4] < 0 ? 0 : (2 * win.SkyComponents[4]) + (0.2 * (100 - win.SkyComponents[4]));
                        }
                    }
                    else
                    {
                        // Vertical windows look up columns F and G in the 'VSC - ADF Conversion'
                        // sheet, rows 2 to 4002, as exact matches. The lookup therefore finds a
                        // row only if the two-decimal value written to F or G appears in that
                        // sheet's column A.
                        rows[i, 17] = string.Format("=VLOOKUP(F{0},'VSC - ADF Conversion'!$A$2:$B$4002,2,FALSE)", (index + i));
                        rows[i, 18] = string.Format("=VLOOKUP(G{0},'VSC - ADF Conversion'!$A$2:$B$4002,2,FALSE)", (index + i));
                    }

                    // Column U is the ADF from the area above. With M = 0.63, O = 5, R = 20, Q =
                    // 100 and T = 0.5 it gives 63 / 75 / 100 = 0.0084. Column V has the same form
                    // but uses the below area in P and the converted value in S, then scales the
                    // result by 0.15.
                    rows[i, 20] = string.Format("=(M{0}*O{0}*R{0}/(Q{0}*(1-T{0}^2))/100)", (index + i));
                    rows[i, 21] = string.Format("=(M{0}*P{0}*S{0}/(Q{0}*(1-T{0}^2))/100)*0.15", (index + i));
                    // Column Y records a label for the branch the row took: "CIBSE" for the
                    // BS8206_2008 branch and "TALDETEC" otherwise.
                    rows[i, 24] = ADFCalculationMethod.TALDETEC.ToString();
                }

                // Column W is the window's total ADF, U + V. The breakdown and comparison methods
                // sum this column per room.
                rows[i, 22] = string.Format("=SUM(U{0}:V{0})", index + i);
                // Column X is the room's required ADF divided by 100, the same scaling applied to
                // the ADF values above. The breakdown sheet compares the proposed room total
                // against column X of the proposed sheet.
                rows[i, 23] = win.Room == null ? 0.00 : win.Room.RequiredADF / 100;
            }

            excelGenerator.CreateRows(rows, "A2");

            List<string> headerCells = new List<string>();
            headerCells.Add("A");
            headerCells.Add("B");

            // The last data row is rowsCount + 1 because data starts at row 2. Column C is passed
            // with A and B as key columns, then B with A, then A alone, going from the innermost
            // grouping to the outermost.
            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, "C2", string.Format("C{0}", rowsCount + 1), "U");

            headerCells.Clear();

            headerCells.Add("A");

            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, "B2", string.Format("B{0}", rowsCount + 1), "U");
            excelGenerator.MergeAndGroupCells("A2", string.Format("A{0}", rowsCount + 1), "U");

            //// Below command is used to border the table header
            excelGenerator.DrawBorderLine("A1", string.Format("{0}{1}", GetLetterFor(cellsCount - 2), rowsCount + 1), ReportGenerator.BorderStyles.Thick, "FF000000");

            ////Set Tags
            Dictionary<string, string> tags = new Dictionary<string, string>();
            // Each project tag becomes a "<key>" to value pair for the header placeholders.
            // Dictionary.Add throws if two tags share a key. SetProjectInformationTags is called
            // only when at least one tag exists.
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                foreach (TagKeyValue<string, string> tag in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string tagKey = tag.Key;
                    string tagValue = tag.Value;
                    tags.Add("<" + tagKey + ">", tagValue);
                }
            }

            if (tags.Count > 0)
            {
                //// call the SetProjectInformationTags method to set the headers
                excelGenerator.SetProjectInformationTags(tags);
            }
        }

        /// <summary>
        /// Writes building, floor, room and window in columns A to D for every window. Only the
        /// last window of each room's run also gets the room totals and the verdict in columns E to
        /// H. The array is sized from rowsCount, and wins[0].Room is read, so the list must be
        /// non-empty and its first window must have a room.
        /// </summary>
        private void CreateADFBreakdownColumns(List<Window> wins)
        {
            int count = this.rowsCount;
            int index = 2;
            int cellsCount = 17;
            object[,] row = new object[count, cellsCount];
            // previousRoomId holds the room of the current run, and headerIndex holds the sheet
            // row where that run starts.
            string previousRoomId = wins[0].Room.UniqueId;
            int headerIndex = index;

            for (int i = 0; i < wins.Count; i++)
            {
                row[i, 0] = wins[i].BuildingName;
                row[i, 1] = wins[i].FloorName;
                row[i, 2] = wins[i].Room == null ? "NoRoomAttached" : string.Format("{0}/{1}", wins[i].Room.RoomType, wins[i].Room.Name);
                row[i, 3] = wins[i].Name;

                if (wins[i].Room != null)
                {
                    // The end of a run is detected by comparing the next window's room with the
                    // run's room, or by reaching the last window. With rooms R1, R1, R2, row 3
                    // gets SUM(W2:W3) and row 4 gets SUM(W4:W4). This requires the windows of a
                    // room to be adjacent and the window after any roomed window to have a room.
                    if ((i + 1 < wins.Count && previousRoomId != (wins[i + 1].Room).UniqueId) || i == wins.Count - 1)
                    {
                        row[i, 4] = string.Format("=SUM('ADF Existing Calculations'!W{0}:'ADF Existing Calculations'!W{1})", headerIndex, index + i);
                        row[i, 5] = string.Format("=SUM('ADF Proposed Calculations'!W{0}:'ADF Proposed Calculations'!W{1})", headerIndex, index + i);
                        // G is the relative change in ADF. With E = 2 and F = 1.5, G = -0.25. It
                        // shows "N/A" when the existing value is 0 or either side is "N/A".
                        row[i, 6] = string.Format("=IF(OR(E{0}=0,F{0}=\"N/A\",E{0}=\"N/A\"),\"N/A\",-(1-(F{0}/E{0})))", (index + i));
                        // Column H shows PASS if the proposed total reaches the required ADF in
                        // column X of the proposed sheet on the same row, or if the loss is no
                        // worse than 20% (G >= -0.2). For example, G = -0.25 with F below that X
                        // gives FAIL.
                        row[i, 7] = string.Format("=IF(OR(F{0}>='ADF Proposed Calculations'!X{0}, G{0}>=-0.2),\"PASS\",\"FAIL\")", (index + i));

                        if (i + 1 < wins.Count)
                        {
                            // The next run starts at the following window, so its sums begin at
                            // the next sheet row.
                            previousRoomId = (wins[i + 1].Room).UniqueId;
                            headerIndex = index + i + 1;
                        }
                    }
                }
            }

            excelGenerator.CreateRows(row, "A2");
        }

        /// <summary>
        /// Lays the windows out in blocks of 52 rows. Even-numbered blocks go on the left in
        /// columns A to I, and odd-numbered blocks go on the right in columns K to S. After each
        /// left/right pair the position moves down a page. Every window row shows its room's
        /// existing and proposed totals, the relative change and a Pass/Fail verdict. Each block is
        /// written, merged and framed only once it is full, or after the loop ends for the last
        /// one.
        /// </summary>
        private void CreateADFComparsion(List<Window> wins)
        {
            List<string> headerCells = new List<string>();
            int currentRange = 0;
            // range is the number of data rows per block. rowGap is the blank row between pages
            // and the blank column between the two tables. lastIndex is the number of columns per
            // table.
            int range = 52;
            int rowGap = 1;
            int cellSetIndex = 0;
            int letterIndex = 0;
            int startINdex = 0;
            int index = 2;
            int rowIndex2 = range + index;
            int lastIndex = 9;
            // The array has range + 1 rows, but at most range of them are filled before a flush.
            // The spare row is always empty at flush time, so the empty-row scan below finds a
            // stop.
            object[,] row = new object[range + 1, lastIndex];
            int previousCount = 0;
            // sequenceIndex is the sheet row in the calculation sheets where the current room's
            // run begins. previousCount is the length of that run.
            int sequenceIndex = index;
            int cellCounter = 0;

            Room previousRoom = null;
            Room currentRoom = wins[0].Room;

            // This counts the windows at the start of the list that share the first window's room,
            // giving the length of the first run before the main loop.
            for (int i = 0; i < wins.Count; i++)
            {
                if (currentRoom.IsUniqueIdSameAs((wins[i].Room).UniqueId) == false)
                {
                    break;
                }

                previousCount++;
            }

            for (int i = 0; i < wins.Count; i++)
            {
                currentRoom = wins[i].Room;

                if (currentRoom != null)
                {
                    if (i > 0)
                    {
                        previousRoom = wins[i - 1].Room;

                        if (currentRoom != null && previousRoom != null)
                        {
                            // When the room changes, the start row moves past the previous run and
                            // the new run is counted. With runs of 3 and 2, the second room sums
                            // W5:W6.
                            if (currentRoom.IsUniqueIdNotSameAs(previousRoom.UniqueId))
                            {
                                sequenceIndex += previousCount;
                                previousCount = 0;

                                for (int j = i; j < wins.Count; j++)
                                {
                                    if (currentRoom.IsUniqueIdSameAs((wins[j].Room).UniqueId) == false)
                                    {
                                        break;
                                    }

                                    previousCount++;
                                }
                            }
                        }
                    }

                    // This fires when cellCounter reaches range, meaning the block is full.
                    // Because cellCounter advances for every window, a window without a room
                    // leaves its row in the block empty.
                    if (cellCounter % range == 0 && cellCounter != 0)
                    {
                        cellCounter = 0;
                        excelGenerator.CreateRows(row, string.Format("{0}{1}", GetLetterFor(letterIndex), index));

                        int k = 0;
                        int m = 0;
                        bool found = false;

                        // The scan looks for the first array row that has two adjacent empty
                        // cells, or whose last cell is empty. That row's number k equals the count
                        // of filled rows, provided no filled row has two adjacent nulls.
                        for (k = 0; k < row.GetLength(0); k++)
                        {
                            for (m = 0; m < row.GetLength(1); m++)
                            {
                                if (row[k, m] == null)
                                {
                                    if ((k == row.GetLength(0) - 1) && (m == row.GetLength(1) - 1))
                                    {
                                        if (row[k, m] != null)
                                        {
                                            continue;
                                        }

                                        found = true;
                                        break;
                                    }
                                    else if (row[k, m + 1] == null)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (found)
                            {
                                break;
                            }
                        }

                        headerCells.Clear();

                        if (cellSetIndex % 2 == 0)
                        {
                            headerCells.Add("B");
                            headerCells.Add("C");
                            headerCells.Add("D");

                            // rowIndex2 - (range - k) - 1 equals index + k - 1, the last filled
                            // row. With index = 2 and k = 52 that is row 53. Columns I, H, G and F
                            // are keyed on B, C and D, column D on B and C, column C on B, and
                            // column B alone.
                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("I{0}", index), string.Format("I{0}", rowIndex2 - (range - k) - 1), "I", false);

                            headerCells.Clear();

                            headerCells.Add("B");
                            headerCells.Add("C");
                            headerCells.Add("D");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("H{0}", index), string.Format("H{0}", rowIndex2 - (range - k) - 1), "I", false);

                            headerCells.Clear();

                            headerCells.Add("B");
                            headerCells.Add("C");
                            headerCells.Add("D");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("G{0}", index), string.Format("G{0}", rowIndex2 - (range - k) - 1), "I");

                            headerCells.Clear();

                            headerCells.Add("B");
                            headerCells.Add("C");
                            headerCells.Add("D");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("F{0}", index), string.Format("F{0}", rowIndex2 - (range - k) - 1), "I");

                            headerCells.Clear();

                            headerCells.Add("B");
                            headerCells.Add("C");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("D{0}", index), string.Format("D{0}", rowIndex2 - (range - k) - 1), "I");

                            headerCells.Clear();

                            headerCells.Add("B");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("C{0}", index), string.Format("C{0}", rowIndex2 - (range - k) - 1), "I");

                            excelGenerator.MergeAndGroupCells(string.Format("B{0}", index), string.Format("B{0}", rowIndex2 - (range - k) - 1), "I");

                            // If the block was not full, the unused rows below it, from index + k
                            // to index + range - 1, are merged into one cell.
                            if ((range - k) > 0)
                            {
                                excelGenerator.Merge(string.Format("A{0}", (rowIndex2 - (range - k))), string.Format("I{0}", (rowIndex2 - 1)));
                            }

                            excelGenerator.DrawBorderLine(string.Format("A{0}", (index)), string.Format("I{0}", index), ReportGenerator.BorderStyles.Medium, false, false, false, true);

                            ////Below command is used to border the table header
                            excelGenerator.DrawBorderLine(string.Format("A{0}", (index - 1)), string.Format("I{0}", (range + index - 1)), ReportGenerator.BorderStyles.Thick, "FF000000");
                        }
                        else
                        {
                            headerCells.Add("L");
                            headerCells.Add("M");
                            headerCells.Add("N");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("S{0}", index), string.Format("S{0}", rowIndex2 - (range - k) - 1), "S", false);

                            headerCells.Clear();

                            headerCells.Add("L");
                            headerCells.Add("M");
                            headerCells.Add("N");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("R{0}", index), string.Format("R{0}", rowIndex2 - (range - k) - 1), "S", false);

                            headerCells.Clear();

                            headerCells.Add("L");
                            headerCells.Add("M");
                            headerCells.Add("N");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("Q{0}", index), string.Format("Q{0}", rowIndex2 - (range - k) - 1), "S");

                            headerCells.Clear();

                            headerCells.Add("L");
                            headerCells.Add("M");
                            headerCells.Add("N");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("P{0}", index), string.Format("P{0}", rowIndex2 - (range - k) - 1), "S");

                            headerCells.Clear();

                            headerCells.Add("L");
                            headerCells.Add("M");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("N{0}", index), string.Format("N{0}", rowIndex2 - (range - k) - 1), "S");

                            headerCells.Clear();

                            headerCells.Add("L");

                            excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("M{0}", index), string.Format("M{0}", rowIndex2 - (range - k) - 1), "S");

                            excelGenerator.MergeAndGroupCells(string.Format("L{0}", index), string.Format("L{0}", rowIndex2 - (range - k) - 1), "S");

                            if ((range - k) > 0)
                            {
                                excelGenerator.Merge(string.Format("K{0}", (rowIndex2 - (range - k))), string.Format("S{0}", (rowIndex2 - 1)));
                            }

                            excelGenerator.DrawBorderLine(string.Format("K{0}", (index)), string.Format("S{0}", index), ReportGenerator.BorderStyles.Medium, false, false, false, true);

                            ////Below command is used to border the table header
                            excelGenerator.DrawBorderLine(string.Format("K{0}", (index - 1)), string.Format("S{0}", (range + index - 1)), ReportGenerator.BorderStyles.Thick, "FF000000");
                        }

                        cellSetIndex += 1;
                        // currentRange counts completed left/right pairs. The row only moves down
                        // when a new pair starts. With currentRange = 1, index becomes 53 * 1 + 2
                        // = 55, one blank row below the first page. letterIndex switches between 0
                        // for the left table and 10 for the right one.
                        currentRange = cellSetIndex % 2 == 0 && cellSetIndex != 0 ? currentRange + 1 : currentRange;

                        index = cellSetIndex % 2 == 0 ? (range + rowGap) * currentRange + 2 : index;
                        letterIndex = cellSetIndex % 2 == 0 ? startINdex : lastIndex + rowGap;
                        rowIndex2 = index + range;

                        // The header in A1:I1 is copied to the row above the next block, so each
                        // table on each page has its own header.
                        excelGenerator.CopyRangeFromTo("A1", "I1", string.Format("{0}{1}", GetLetterFor(letterIndex), index - 1));

                        if (cellSetIndex % 2 == 0 && cellSetIndex != 0)
                        {
                            // A page break goes above each new pair of blocks, so every printed
                            // page holds one left table and one right table.
                            excelGenerator.SetPageBreak(index - 1);
                        }

                        excelGenerator.SetRowHeight(string.Format("{0}{1}", GetLetterFor(letterIndex), index - 1), 31);

                        // A fresh array is used, so leftover values from the flushed block cannot
                        // reappear.
                        row = new object[range + 1, lastIndex];
                    }

                    row[cellCounter, 0] = "-";
                    row[cellCounter, 1] = wins[i].BuildingName;
                    row[cellCounter, 2] = wins[i].FloorName;
                    row[cellCounter, 3] = wins[i].Room == null ? "NoRoomAttached" : string.Format("{0}/{1}", wins[i].Room.RoomType, wins[i].Room.Name);
                    row[cellCounter, 4] = wins[i].Name;
                    // Every window of a room gets the same total, summed over that room's run in
                    // column W of the calculation sheets.
                    row[cellCounter, 5] = string.Format("=SUM('ADF Existing Calculations'!W{0}:W{1})", sequenceIndex, sequenceIndex + previousCount - 1);
                    row[cellCounter, 6] = string.Format("=SUM('ADF Proposed Calculations'!W{0}:W{1})", sequenceIndex, sequenceIndex + previousCount - 1);
                    row[cellCounter, 7] = cellSetIndex % 2 == 0 ? string.Format("=-(1-(G{0}/F{0}))", index + cellCounter) : string.Format("=-(1-(Q{0}/P{0}))", index + cellCounter);
                    row[cellCounter, 8] = cellSetIndex % 2 == 0 ? string.Format("=IF(H{0}>=-20%,\"Pass\",\"Fail\")", index + cellCounter) : string.Format("=IF(R{0}>=-20%,\"Pass\",\"Fail\")", index + cellCounter);

                    if (cellSetIndex % 2 == 0)
                    {
                        excelGenerator.DrawBorderLine(string.Format("A{0}", (index + cellCounter)), string.Format("I{0}", (index + cellCounter)), excelGenerator.BorderWeight, false, true, false, false);
                    }
                    else
                    {
                        excelGenerator.DrawBorderLine(string.Format("K{0}", (index + cellCounter)), string.Format("S{0}", (index + cellCounter)), excelGenerator.BorderWeight, false, true, false, false);
                    }
                }

                cellCounter++;
            }

            // The last block is written wherever the loop left off, whether left or right and
            // whether full or partial. The same empty-row scan then finds how many rows it filled.
            excelGenerator.CreateRows(row, string.Format("{0}{1}", GetLetterFor(letterIndex), index));

            int rowCount = 0;
            int colCount = 0;
            bool isCellEmpty = false;

            for (rowCount = 0; rowCount < row.GetLength(0); rowCount++)
            {
                for (colCount = 0; colCount < row.GetLength(1); colCount++)
                {
                    if (row[rowCount, colCount] == null)
                    {
                        if ((rowCount == row.GetLength(0) - 1) && (colCount == row.GetLength(1) - 1))
                        {
                            if (row[rowCount, colCount] != null)
                            {
                                continue;
                            }

                            isCellEmpty = true;
                            break;
                        }
                        else if (row[rowCount, colCount + 1] == null)
                        {
                            isCellEmpty = true;
                            break;
                        }
                    }
                }

                if (isCellEmpty)
                {
                    break;
                }
            }

            headerCells.Clear();

            if (cellSetIndex % 2 == 0)
            {
                headerCells.Add("B");
                headerCells.Add("C");
                headerCells.Add("D");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("I{0}", index), string.Format("I{0}", rowIndex2 - (range - rowCount) - 1), "I", false);

                headerCells.Clear();

                headerCells.Add("B");
                headerCells.Add("C");
                headerCells.Add("D");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("H{0}", index), string.Format("H{0}", rowIndex2 - (range - rowCount) - 1), "I", false);

                headerCells.Clear();

                headerCells.Add("B");
                headerCells.Add("C");
                headerCells.Add("D");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("G{0}", index), string.Format("G{0}", rowIndex2 - (range - rowCount) - 1), "I");

                headerCells.Clear();

                headerCells.Add("B");
                headerCells.Add("C");
                headerCells.Add("D");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("F{0}", index), string.Format("F{0}", rowIndex2 - (range - rowCount) - 1), "I");

                headerCells.Clear();

                headerCells.Add("B");
                headerCells.Add("C");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("D{0}", index), string.Format("D{0}", rowIndex2 - (range - rowCount) - 1), "I");

                headerCells.Clear();

                headerCells.Add("B");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("C{0}", index), string.Format("C{0}", rowIndex2 - (range - rowCount) - 1), "I");

                excelGenerator.MergeAndGroupCells(string.Format("B{0}", index), string.Format("B{0}", rowIndex2 - (range - rowCount) - 1), "I");

                if ((range - rowCount) > 0)
                {
                    excelGenerator.Merge(string.Format("A{0}", (rowIndex2 - (range - rowCount))), string.Format("I{0}", (rowIndex2 - 1)));
                }

                excelGenerator.DrawBorderLine(string.Format("A{0}", index), string.Format("I{0}", index), ReportGenerator.BorderStyles.Medium, false, false, false, true);
                // The final block also gets a hairline line along its last filled row.
                excelGenerator.DrawBorderLine(string.Format("B{0}", rowIndex2 - (range - rowCount) - 1), string.Format("I{0}", rowIndex2 - (range - rowCount) - 1), ReportGenerator.BorderStyles.Hairline, false, true, false, false);

                ////Below command is used to border the table header
                excelGenerator.DrawBorderLine(string.Format("A{0}", (index - 1)), string.Format("I{0}", (range + index - 1)), ReportGenerator.BorderStyles.Thick, "FF000000");
            }
            else
            {
                headerCells.Add("L");
                headerCells.Add("M");
                headerCells.Add("N");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("S{0}", index), string.Format("S{0}", rowIndex2 - (range - rowCount) - 1), "S", false);

                headerCells.Clear();

                headerCells.Add("L");
                headerCells.Add("M");
                headerCells.Add("N");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("R{0}", index), string.Format("R{0}", rowIndex2 - (range - rowCount) - 1), "S", false);

                headerCells.Clear();

                headerCells.Add("L");
                headerCells.Add("M");
                headerCells.Add("N");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("Q{0}", index), string.Format("Q{0}", rowIndex2 - (range - rowCount) - 1), "S");

                headerCells.Clear();

                headerCells.Add("L");
                headerCells.Add("M");
                headerCells.Add("N");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("P{0}", index), string.Format("P{0}", rowIndex2 - (range - rowCount) - 1), "S");

                headerCells.Clear();

                headerCells.Add("L");
                headerCells.Add("M");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("N{0}", index), string.Format("N{0}", rowIndex2 - (range - rowCount) - 1), "S");

                headerCells.Clear();

                headerCells.Add("L");

                excelGenerator.MergeAndGroupCellsBasedOn(headerCells, string.Format("M{0}", index), string.Format("M{0}", rowIndex2 - (range - rowCount) - 1), "S");

                excelGenerator.MergeAndGroupCells(string.Format("L{0}", index), string.Format("L{0}", rowIndex2 - (range - rowCount) - 1), "S");

                if ((range - rowCount) > 0)
                {
                    excelGenerator.Merge(string.Format("K{0}", (rowIndex2 - (range - rowCount))), string.Format("S{0}", (rowIndex2 - 1)));
                }

                excelGenerator.DrawBorderLine(string.Format("L{0}", index), string.Format("S{0}", index), ReportGenerator.BorderStyles.Medium, false, false, false, true);
                excelGenerator.DrawBorderLine(string.Format("M{0}", rowIndex2 - (range - rowCount) - 1), string.Format("S{0}", rowIndex2 - (range - rowCount) - 1), ReportGenerator.BorderStyles.Hairline, false, true, false, false);

                ////Below command is used to border the table header
                excelGenerator.DrawBorderLine(string.Format("K{0}", (index - 1)), string.Format("S{0}", (range + index - 1)), ReportGenerator.BorderStyles.Thick, "FF000000");
            }

            // The right-hand header and frame are drawn for the last page whether or not a right
            // block was filled there.
            excelGenerator.CopyRangeFromTo("A1", "I1", string.Format("{0}{1}", GetLetterFor(lastIndex + rowGap), index - 1));

            ////Below command is used to border the table header
            excelGenerator.DrawBorderLine(string.Format("K{0}", (index - 1)), string.Format("S{0}", (range + index - 1)), ReportGenerator.BorderStyles.Thick, "FF000000");

            excelGenerator.DrawBorderLine(string.Format("K{0}", (index)), string.Format("S{0}", index), ReportGenerator.BorderStyles.Medium, false, false, false, true);

            excelGenerator.SetRowHeight(string.Format("{0}{1}", GetLetterFor(letterIndex), index - 1), 31);
            // The page break and print area end at rowIndex2 - 1, the last row of the final page's
            // blocks, and span both tables out to column S.
            excelGenerator.SetPageBreak(rowIndex2);

            excelGenerator.SetPagePrintArea("$A$1", string.Format("$S${0}", rowIndex2 - 1));

            ////Set Tags
            Dictionary<string, string> tags = new Dictionary<string, string>();
            // The tags are built the same way as in CreateADFCalc. Duplicate keys make
            // Dictionary.Add throw.
            if (ProjectDetails.Instance.ProjectDetailTags != null)
            {
                foreach (TagKeyValue<string, string> tag in ProjectDetails.Instance.ProjectDetailTags)
                {
                    string tagKey = tag.Key;
                    string tagValue = tag.Value;
                    tags.Add("<" + tagKey + ">", tagValue);
                }
            }

            if (tags.Count > 0)
            {
                //// call the SetProjectInformationTags method to set the headers
                excelGenerator.SetProjectInformationTags(tags);
            }
        }

        #endregion
    }
}
