using System.Collections.Generic;
using BridaNex;
using DocumentFormat.OpenXml.Spreadsheet;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SelteVel.ReportGenerator;

namespace SelteVel.Reports
{
    /// <summary>Joins a list of values into "a,b,c".</summary>
    internal delegate string OutputCommaSeparate(List<string> arr);

    internal partial class QualavikReport
    {
        /// <summary>Sheet row the ADF writers are at (shared by the ADF sheet and its summary): CreateADF steps it
        /// with every row from the sheet's first data row, 17, where CreateADFSummary counts from.</summary>
        private int xcl = 17;

        private readonly CellFormatM dataRowCF = new CellFormatM();
        private readonly CellFormatM RightAlignedCF = new CellFormatM { HorizontalAlign = HorizontalStyles.Right };
        private int grayeredRowCount;

        /// <summary>Criteria text to its cell format; other texts use emptyColCF.</summary>
        private Dictionary<string, CellFormatM> criteriaCF => new Dictionary<string, CellFormatM> { { "YES", yesCF }, { "NO", noCF } };

        /// <summary>Every second data row gets the light grey background.</summary>
        private CellFormatM GetGrayeredEvenRowStyle()
        {
            return ++grayeredRowCount % 2 == 0 ? new CellFormatM { ForeColor = GetHexColor(242, 242, 242) } : new CellFormatM();
        }

        /// <summary>Names the report and opens the template (as the other template reports do).</summary>
        private void OpenReport(string calcType, bool selfTest)
        {
            ReportName = selfTest ? "SelfTest-" : "";
            ReportName += string.IsNullOrWhiteSpace(ProjectNo) ? "" : ProjectNo + "-";
            ReportName += (string.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName) + "-" + calcType;
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
        }

        /// <summary>
        /// The existing-versus-proposed APSH sheet, laid out as its summaries read it (CreateAPSHWinSummary,
        /// CreateAPSHWinSummaryAbs, CreateAPSHColorCoded): per building a name row, two rows per floor and
        /// a row per window not tagged "ignore" (north facing), one empty row between buildings. A-E names,
        /// F-H annual existing, proposed and Pr/Ex, I-K the same for winter, U and X the window verdicts,
        /// AA and AD the room verdicts on the room's last window. Returns the rows for the colour-coded sheet.
        /// </summary>
        private List<RowM> CreateAPSH(List<Window> wins, out int startRow, out int lastRow)
        {
            const int width = 30;
            int firstRow = excelGenerator.GetStartingRowNumber("A");
            int currentRow = firstRow;
            startRow = firstRow;
            var apsh = apshResults.Criterion.PassTarget;
            var wpsh = wpshResults.Criterion.PassTarget;
            var apshRatio = apshResults.Criterion.RatioTarget;
            var wpshRatio = wpshResults.Criterion.RatioTarget;
            var rows = new List<RowM>();
            TagNorthFacingWindowsinRooms(wins);
            wins = wins.FindAll(w => w.Tag == null || w.Tag.ToString() != "ignore");
            string building = null, floor = null;
            for (int i = 0; i < wins.Count; i++)
            {
                Window window = wins[i];
                if (window.BuildingName != building)
                {
                    if (building != null)
                    {
                        rows.Add(new RowM(width));
                        currentRow++;
                    }
                    RowM buildingRow = new RowM(width);
                    buildingRow[0].Content = building = window.BuildingName;
                    rows.Add(buildingRow);
                    currentRow++;
                    floor = null;
                }
                if (window.FloorName != floor)
                {
                    RowM floorRow = new RowM(width);
                    floorRow[0].Content = floor = window.FloorName;
                    rows.Add(new RowM(width));
                    rows.Add(floorRow);
                    currentRow += 2;
                }
                RowM row = new RowM(width);
                var cells = row.Cells;
                cells[0].Content = window.Room == null ? "No room attached" : window.Room.Name;
                cells[1].Content = window.Room?.PropertyType ?? "";
                cells[2].Content = window.Room?.Description ?? "";
                cells[3].Content = window.Name;
                cells[4].Content = window.Room?.RoomType ?? "";
                cells[5].Content = CreateCellValue(window.SunlightAnnualExisting);
                cells[6].Content = CreateCellValue(window.SunlightAnnualProposed);
                cells[7].Content = window.SunlightAnnualExisting <= 0 || window.SunlightAnnualProposed < 0 ? "N/A" : (object)Helper.Ratio(window.SunlightAnnualProposed, window.SunlightAnnualExisting, RoundingPrecision);
                cells[8].Content = CreateCellValue(window.SunlightWinterExisting);
                cells[9].Content = CreateCellValue(window.SunlightWinterProposed);
                cells[10].Content = window.SunlightWinterExisting <= 0 || window.SunlightWinterProposed < 0 ? "N/A" : (object)Helper.Ratio(window.SunlightWinterProposed, window.SunlightWinterExisting, RoundingPrecision);
                cells[20].Content = window.SunlightAnnualProposed < 0 || window.SunlightAnnualExisting < 0 ? "N/A" : string.Format("=IF(OR(G{0}>={1},H{0}>={2}),\"YES\",\"NO\")", currentRow, apsh, apshRatio);
                cells[23].Content = window.SunlightWinterProposed < 0 || window.SunlightWinterExisting < 0 ? "N/A" : string.Format("=IF(OR(J{0}>={1},K{0}>={2}),\"YES\",\"NO\")", currentRow, wpsh, wpshRatio);
                Room room = window.Room;
                if (room != null && (i == wins.Count - 1 || wins[i + 1].Room == null || room.IsUniqueIdNotSameAs(wins[i + 1].Room.UniqueId)))
                {
                    // The room's Pr/Ex is rounded as H and K and the APSH/WPSH results round it (4.2 of 5.25 is 0.8, not under 0.8 * 5.25).
                    cells[26].Content = room.SunlightAnnualPr < 0 || room.SunlightAnnualEx < 0 ? "N/A" : (room.SunlightAnnualPr >= apsh || !(Helper.Ratio(room.SunlightAnnualPr, room.SunlightAnnualEx, RoundingPrecision) < apshRatio) ? "YES" : "NO");
                    cells[29].Content = room.SunlightWinterPr < 0 || room.SunlightWinterEx < 0 ? "N/A" : (room.SunlightWinterPr >= wpsh || !(Helper.Ratio(room.SunlightWinterPr, room.SunlightWinterEx, RoundingPrecision) < wpshRatio) ? "YES" : "NO");
                }
                rows.Add(row);
                currentRow++;
            }
            if (rows.Count > 0)
            {
                excelGenerator.CreateRows(rows, $"{GetLetterFor(0)}{firstRow}");
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            }
            lastRow = currentRow - 1;
            return rows;
        }
    }
}
