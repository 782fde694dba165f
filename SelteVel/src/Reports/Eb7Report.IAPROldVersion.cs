/*
 * Builds the worksheet rows for a daylight and sunlight results table, with one or two rows per
 * window and a per-room summary. CreateIAPR_OldVersion walks the rooms in list order and appends
 * RowM objects to a local list. A header pair is emitted whenever the building changes, and a
 * bordered spacer row follows each room. While it does this, it keeps rowNumber equal to the sheet
 * row each RowM will land on, so that the Excel formulas it writes point at the right cells. It
 * then hands the list to excelGenerator in a single CreateRows call and adds red FAIL conditional
 * formatting and the print area.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using static BridaNex.Helper;

namespace SelteVel.Reports
{
    partial class Eb7Report : ExcelBase
    {
        /// <summary>
        /// The rooms list must hold at least one room, because its first element is read before the
        /// loop. adfStartRow is always set to the table's first row, even when no rows end up being
        /// written.
        /// </summary>
        private void CreateIAPR_OldVersion(List<Room> rooms, out int adfStartRow)
        {
            int buildingCounter = 0;
            // Every row reference in the formulas below is counted from this value, so the rows
            // must be written starting at this same row.
            int firstRowNumber = excelGenerator.GetStartingRowNumber("A");
            int rowNumber = firstRowNumber;
            adfStartRow = firstRowNumber;
            // Cell index k is written into the k-th column counting from A: index 11 is L, 12 is
            // M, 13 is N, 17 is R, 20 is U, 23 is X and 24 is Y. The formulas depend on this
            // mapping and on the table starting in column A.
            int maxColumns = 25;
            List<RowM> rows = new List<RowM>();
            RowM row = new RowM(maxColumns);
            List<CellM> cells = row.Cells;
            // This is seeded with the first room's building name, so the first header relies on
            // the rowNumber == firstRowNumber test rather than on a name change.
            string buildingPreviousName = rooms[0].BuildingName;
            // Counts the sheet rows the current room's windows have produced: 2 for a split window
            // and 1 otherwise. It is reset after the room's last window and sizes the SUM range
            // for column M.
            int below = 0;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            // When set, north-facing windows, and rooms whose windows are all north-facing, show
            // "N/F" instead of sunlight values and a pass/fail result.
            bool Required_FASColor = ProjectDetails.Instance.IgnoreNorthFace;
            bool CalcRoomSunlights = ReportSettings.Instance.CalcRoomSunlights;
            // Gates the per-window values in column L and the method name in column O. Column M
            // sums L, so with this off the room sum has no values to add.
            bool showADFInExSancCalcs = calcTypes[4];
            string format = Settings.Instance.ConfigSection.Calculation.ImageFormat;
            // These result sets are all requested for the same regulation and for metres. The
            // sunlight and direct-sunlight criteria supply the two thresholds embedded in the S/T
            // and V/W pass formulas.
            CalculationResults DDCalc = CalculationResults.GetInstance(CalculationType.DD, Regulations.BR_209_BS_EN, Units.meter.ToString());
            CalculationResults ADFCalc = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BR_209_BS_EN, Units.meter.ToString());
            CalculationResults SunlightCalc = CalculationResults.GetInstance(CalculationType.ASPECT, Regulations.BR_209_BS_EN, Units.meter.ToString());
            CalculationResults DirectSunLightCalc = CalculationResults.GetInstance(CalculationType.DIRECT_SUNLIGHT, Regulations.BR_209_BS_EN, Units.meter.ToString());
            AssessmentCriterion SunlightCriterion = SunlightCalc.Criterion;
            AssessmentCriterion DirectSunLightCriterion = DirectSunLightCalc.Criterion;
            for (int r = 0; r < rooms.Count; r++)
            {
                Room room = rooms[r];
                // A room without windows produces no rows at all, no header and no spacer, and it
                // does not advance rowNumber.
                if (!room.Windows.HasNoElement())
                {
                    // Example: for rooms in buildings B1, B1, B2, the first room gets a header
                    // because rowNumber is still at the start row. The second room gets none, and
                    // the third gets one because the name differs.
                    if (!buildingPreviousName.Equals(room.BuildingName) || rowNumber == firstRowNumber)
                    {
                        row = new RowM(maxColumns);
                        cells = row.Cells;
                        cells[0].Content = room.BuildingName;
                        cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");

                        // Columns K, N, R, U and X receive the same thin-bordered, centred format
                        // on every row of the table, so those borders run unbroken through header,
                        // spacer and data rows.
                        cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                        cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        rows.Add(row);

                        // The second header row carries only the column borders. It gives a blank
                        // line between the building name and the first room.
                        row = new RowM(maxColumns);
                        cells = row.Cells;
                        cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                        cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        rows.Add(row);

                        // Accounts for the two header rows just added, keeping rowNumber in step
                        // with the sheet.
                        rowNumber += 2;
                        buildingPreviousName = room.BuildingName;
                    }

                    for (int i = 0; i < room.Windows.Count; i++)
                    {
                        Window window = room.Windows[i];
                        row = new RowM(maxColumns);
                        cells = row.Cells;

                        // The floor and room names appear only on the first row of the room's
                        // first window. Later rows leave columns A and B empty.
                        if (i == 0)
                        {
                            cells[0].Content = room.FloorName;
                            cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                            cells[1].Content = room.Name;
                            cells[1].Format.HorizontalAlign = HorizontalStyles.Left;
                        }

                        // These sunlight cells are written into the current row before any split.
                        // For a window with a lower area they end up on its "-L" row, and its "-U"
                        // row stays blank in S to U.
                        if (calcTypes[(int)CalculationType.ASPECT])
                        {
                            if (Required_FASColor && window.IsNorthFacing)
                            {
                                cells[18].Content = cells[19].Content = cells[20].Content = "N/F";
                            }
                            else
                            {
                                // A negative summer value yields "N/R". Otherwise the value is
                                // truncated to a whole number and shown with built-in format 1.
                                cells[18].Content = window.SunlightSummerProposed < 0 ? (cells[18].Content = "N/R") : (object)(int)window.SunlightAnnualProposed;
                                cells[18].Format.NumberFormatId = 1;

                                cells[19].Content = window.SunlightWinterProposed < 0 ? (cells[19].Content = "N/R") : (object)(int)window.SunlightWinterProposed;
                                cells[19].Format.NumberFormatId = 1;

                                // The formula points at this window's own row. For example, with
                                // rowNumber 12 and targets of 25 and 5, U12 shows blank if T12 is
                                // empty and "N/A" if T12 is "N/R". Otherwise it shows PASS only
                                // when S12>=25 and T12>=5.
                                cells[20].Content = string.Format("=IF(T{0}=\"\",\"\",IF(T{0}=\"N/R\",\"N/A\",IF(AND(S{0}>={1},T{0}>={2}),\"PASS\",\"FAIL\")))",
                                    rowNumber, SunlightCriterion.PassTarget, DirectSunLightCriterion.PassTarget);
                            }

                            cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                           "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        }

                        // The window rows assume this result is an ADFResultDetails. The "as" cast
                        // gives null for any other type, and the reads of adf below would then
                        // throw.
                        ADFResultDetails adf = ADFCalc.GetResults(window) as ADFResultDetails;

                        // A window with a positive BelowArea is split into a lower "-L" row,
                        // written here, and an upper "-U" row, written after this block. Each row
                        // links to its own image path.
                        if (window.BelowArea > 0)
                        {
                            string imageFolder = winBll.GetImageFilePath(window, CalculationType.ADF, BriroliaImageFolder, format)[0];
                            cells[2].Content = string.Format("=HYPERLINK(\"{0}\", \"{1}-L\")", imageFolder, window.Name);
                            cells[2].Format.HorizontalAlign = HorizontalStyles.Left;
                            cells[3].Content = room.RoomType;
                            cells[3].Format.HorizontalAlign = HorizontalStyles.Left;
                            cells[4].Format.HorizontalAlign = HorizontalStyles.Left;

                            cells[5].Content = window.GlazingTransmitance;
                            cells[5].Format.HorizontalAlign = HorizontalStyles.Left;

                            cells[6].Content = adf.GlazedAreaBelow;
                            cells[6].Format.HorizontalAlign = HorizontalStyles.Left;
                            // A negative value at this SkyComponents index marks the lower part as
                            // not relevant. Its sky component, angle and ADF then show "N/R" in
                            // place of numbers.
                            if (window.SkyComponents[5] < 0)
                            {
                                cells[4].Content = "N/R";
                                cells[7].Content = "N/R";

                                if (showADFInExSancCalcs)
                                {
                                    cells[11].Content = "N/R";
                                }
                            }
                            else
                            {
                                cells[4].Content = adf.SCProposedBelow;
                                if (showADFInExSancCalcs)
                                {
                                    cells[11].Content = adf.ADFProposedBelow;
                                }

                                // The angle is reported only for the TALDETEC_1987 method. Every
                                // other method shows "N/A" in column H.
                                cells[7].Content = adf.AdfCalculationMethod == ADFCalculationMethod.TALDETEC_1987 ? (object)adf.ClearSkyAngleProposedBelow : "N/A";
                            }
                            cells[7].Format.HorizontalAlign = HorizontalStyles.Left;

                            cells[8].Content = adf.TotalRoomSurfaceArea;
                            cells[8].Format.HorizontalAlign = HorizontalStyles.Left;

                            cells[9].Content = adf.AverageSurfaceReflectance;
                            cells[9].Format.HorizontalAlign = HorizontalStyles.Left;
                            // The lower row carries its own working-plane factor from the ADF
                            // result, while the upper or single row uses a fixed 1.00.
                            cells[10].Content = adf.BelowWPFactor;
                            cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            cells[10].Format.HorizontalAlign = HorizontalStyles.Left;
                            // Format ids from 164 upward are custom number formats in
                            // SpreadsheetML, so 164 here, and 165 for column R, must already exist
                            // in the workbook's stylesheet.
                            cells[11].Format.NumberFormatId = 164;

                            if (showADFInExSancCalcs)
                            {
                                cells[14].Content = adf.AdfCalculationMethod.ToString();
                            }

                            cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                            cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            // The lower row is committed and counted, and a fresh row is started.
                            // From here on, the code fills the upper row, or the only row when the
                            // window is not split.
                            rows.Add(row);
                            rowNumber++;
                            row = new RowM(maxColumns);
                            cells = row.Cells;
                        }

                        // Index 1 is the upper-part image and index 0 is the lower or whole-window
                        // image. The "-U" suffix is used only when the window was split above.
                        string[] imgFolder = winBll.GetImageFilePath(window, CalculationType.ADF, BriroliaImageFolder, format);
                        cells[2].Content = window.BelowArea > 0 ? string.Format("=HYPERLINK(\"{0}\", \"{1}-U\")", imgFolder[1], window.Name) : string.Format("=HYPERLINK(\"{0}\", \"{1}\")", imgFolder[0], window.Name);
                        cells[2].Format.HorizontalAlign = HorizontalStyles.Left;

                        cells[3].Content = room.RoomType;
                        cells[3].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[4].Format.HorizontalAlign = HorizontalStyles.Left;

                        cells[5].Content = window.GlazingTransmitance;
                        cells[5].Format.HorizontalAlign = HorizontalStyles.Left;

                        // This checks a different SkyComponents index from the lower part. The
                        // upper or single row can therefore be "N/R" independently of the "-L"
                        // row.
                        if (window.SkyComponents[7] < 0)
                        {
                            cells[4].Content = "N/R";
                            cells[7].Content = "N/R";

                            if (showADFInExSancCalcs)
                            {
                                cells[11].Content = "N/R";
                            }
                        }
                        else
                        {
                            cells[4].Content = adf.SCProposed;
                            if (showADFInExSancCalcs)
                            {
                                cells[11].Content = adf.Proposed;
                            }

                            cells[7].Content = adf.AdfCalculationMethod == ADFCalculationMethod.TALDETEC_1987 ? (object)adf.ClearSkyAngleProposed : "N/A";
                        }

                        cells[6].Content = adf.GlazedArea;
                        cells[6].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[7].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[8].Content = adf.TotalRoomSurfaceArea;
                        cells[8].Format.HorizontalAlign = HorizontalStyles.Left;

                        cells[9].Content = adf.AverageSurfaceReflectance;
                        cells[9].Format.HorizontalAlign = HorizontalStyles.Left;

                        cells[10].Content = 1.00d;
                        cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                        "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[10].Format.HorizontalAlign = HorizontalStyles.Left;
                        cells[11].Format.NumberFormatId = 164;

                        if (showADFInExSancCalcs)
                        {
                            cells[14].Content = adf.AdfCalculationMethod.ToString();
                        }
                        cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                       "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                       "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                       "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                       "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                        rows.Add(row);

                        // rowNumber now points at the row after this window's last row. The room
                        // summary below subtracts 1 to address the row just added.
                        rowNumber++;

                        // Example: a split window adds 2 and a plain window adds 1, so a room with
                        // one of each reaches 3 by its last window.
                        if (window.BelowArea > 0)
                        {
                            below += 2;
                        }
                        else
                        {
                            below += 1;
                        }

                        // The room summary is placed in the existing cells of the room's last
                        // window row, not in a new row. Every summary formula therefore uses
                        // rowNumber - 1.
                        if (i == room.Windows.Count - 1)
                        {
                            DDResultDetails dd = DDCalc.GetResults(room) as DDResultDetails;

                            if (calcTypes[(int)CalculationType.ADF])
                            {
                                // Example: a room starting at row 10 with a split window (rows 10
                                // and 11) and a plain window (row 12) has rowNumber 13 and below
                                // 3. This gives =SUM(L10:L12) in M12.
                                cells[12].Content = $"=SUM(L{rowNumber - below}:L{rowNumber - 1})";
                                cells[12].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                                cells[12].Format.NumberFormatId = 164;
                                cells[24].Content = room.RequiredADF;

                                // This compares the summed ADF in M with the room's required value
                                // written to Y on the same row. The result is PASS when M is at
                                // least Y.
                                cells[13].Content = string.Format("=IF(M{0}>=Y{0},\"PASS\",\"FAIL\")", rowNumber - 1);
                                cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            }

                            // The DD result is fetched for every room but used only in this
                            // branch. A negative Proposed value shows "N/R" and skips the ratio,
                            // so column R never divides by a missing value.
                            if (calcTypes[(int)CalculationType.DD])
                            {
                                cells[15].Content = dd.RoomArea;
                                cells[15].Format.NumberFormatId = 164;

                                if (dd.Proposed < 0)
                                {
                                    cells[16].Content = "N/R";
                                    cells[17].Content = "N/A";
                                }
                                else
                                {
                                    cells[16].Content = dd.Proposed;
                                    // Column R is Q divided by P on the summary row. For example,
                                    // Q12 = 6 and P12 = 20 give 0.3, shown with custom format 165.
                                    cells[17].Content = $"=Q{rowNumber - 1}/P{rowNumber - 1}";
                                }

                                cells[16].Format.NumberFormatId = 164;
                                cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                         "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                                cells[17].Format.NumberFormatId = 165;
                            }

                            // Room-level sunlight needs both the room-sunlight setting and the
                            // aspect calculation. It fills V to X and follows the same N/R and
                            // PASS/FAIL rules as the window columns S to U.
                            if (CalcRoomSunlights && calcTypes[(int)CalculationType.ASPECT])
                            {
                                if (Required_FASColor && AreAllWindowsInRoomNorthFacing(room))
                                {
                                    cells[21].Content = cells[22].Content = cells[23].Content = "N/F";
                                }
                                else
                                {
                                    cells[21].Content = room.SunlightSummerPr < 0 ? (cells[21].Content = "N/R") : (object)(int)room.SunlightAnnualPr;
                                    cells[21].Format.NumberFormatId = 1;
                                    cells[22].Content = room.SunlightWinterPr < 0 ? (cells[22].Content = "N/R") : (object)(int)room.SunlightWinterPr;
                                    cells[22].Format.NumberFormatId = 1;

                                    // This uses the same nested test as column U but reads V and W
                                    // on the summary row, so X shows blank, "N/A", PASS or FAIL
                                    // for the room as a whole.
                                    cells[23].Content = string.Format("=IF(W{0}=\"\",\"\",IF(W{0}=\"N/R\",\"N/A\",IF(AND(V{0}>={1},W{0}>={2}),\"PASS\",\"FAIL\")))",
                                        rowNumber - 1, SunlightCriterion.PassTarget, DirectSunLightCriterion.PassTarget);
                                }

                                cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                           "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                            }

                            // A bordered spacer row separates rooms. It is omitted after the last
                            // room in the list, but it is still added when all later rooms have no
                            // windows.
                            if (r < rooms.Count - 1)
                            {
                                row = new RowM(maxColumns);
                                cells = row.Cells;
                                cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                                cells[13].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

                                cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                                cells[20].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                                cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11, false, false,
                                          "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
                                rows.Add(row);
                            }

                            // This increment counts the spacer row. It also runs after the final
                            // room, where no spacer is added, which leaves rowNumber two past the
                            // last data row either way.
                            rowNumber++;
                            below = 0;
                        }
                    }
                }
            }

            // If no room had any windows, the list is empty and nothing is written, formatted or
            // given a print area.
            if (rows.Count > 0)
            {
                // All rows are written in one call starting at the table's first row, so their
                // sheet positions match the rowNumber values baked into the formulas.
                excelGenerator.CreateRows(rows, $"{GetLetterFor(buildingCounter)}{firstRowNumber}");
                // The N, U and X pass/fail columns each get an expression rule from the row after
                // the first table row down to MaxRowsCount. Each rule uses its own differential
                // format built with the colour FFFF0000.
                string refrectRange = string.Format("N{0}:N{1}", firstRowNumber + 1, MaxRowsCount);
                uint differentialId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                // The row in this expression is relative, so Excel shifts it for each cell in the
                // range: the rule tests N11 in row 11, N12 in row 12, and so on, turning only
                // cells containing "FAIL" to the differential format.
                string formula = string.Format("$N{0}=\"FAIL\"", firstRowNumber + 1);
                excelGenerator.SetConditionalFormatting(refrectRange, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialId, formula);
                refrectRange = string.Format("U{0}:U{1}", firstRowNumber + 1, MaxRowsCount);
                differentialId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = string.Format("$U{0}=\"FAIL\"", firstRowNumber + 1);
                excelGenerator.SetConditionalFormatting(refrectRange, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialId, formula);
                refrectRange = string.Format("X{0}:X{1}", firstRowNumber + 1, MaxRowsCount);
                differentialId = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 0, "General");
                formula = string.Format("$X{0}=\"FAIL\"", firstRowNumber + 1);
                excelGenerator.SetConditionalFormatting(refrectRange, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, differentialId, formula);

                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                // Because rowNumber ends two past the last data row, rowNumber - 2 limits the
                // print area to that row. For example, a table ending at row 40 prints $A$1:$X$40.
                excelGenerator.SetPagePrintArea("$A$1", $"$X${rowNumber - 2}");
            }
        }
    }
}
