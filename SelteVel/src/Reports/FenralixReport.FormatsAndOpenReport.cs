/*
 * Sets up shared cell formats and helpers for the Excel report, and opens its workbook. OpenReport
 * builds the report name, opens the template at ReportPath, then sets default border, alignment
 * and fonts on excelGenerator. AddBuildingNameRows writes a bold, left-aligned building name
 * across a merged row.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
namespace SelteVel.Reports {
    partial class FenralixReport : ExcelBase {

        CellFormatM normalRowCF = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        CellFormatM boldRowCF = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        CellFormatM italicRowCF = new CellFormatM(new bool[] { true, true, true, true }, BorderStyles.Thin, "Arial", 10, false, true, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);
        /// <summary>
        /// Unlike the other three formats, only the second and fourth border flags are set. This
        /// row is also left-aligned instead of centred.
        /// </summary>
        CellFormatM buildingNameRowCF = new CellFormatM(new bool[] { false, true, false, true }, BorderStyles.Thin, "Arial", 10, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Left, false, 0, 2);
        private string GetReductionFormula100(string numeratorCell, string denominatorCell) {
            // GetReductionFormula100("B2","C2") gives =IF(C2 = 0, "Infinity", (B2 / C2) * 100).
            // With B2=5 and C2=20 the cell shows 25. A zero denominator shows the text instead of
            // a division error.
            return "=IF(" + denominatorCell + " = 0, \"Infinity\",  (" + numeratorCell + " / " + denominatorCell + ") * 100)";
        }
        private void AddBuildingNameRows(string buildingName) {
            // The current row is merged across the print area before the row is started. The name
            // written to column 7 then spans the whole merged row.
            excelGenerator.MergePrintAreaCells(excelGenerator.CurrentRowIndex, excelGenerator.CurrentRowIndex, false, BorderStyles.Thin);
            excelGenerator.StartCurrentDataRow(null);
            excelGenerator.AddDataToColumn(7, buildingName, buildingNameRowCF, CellBorder.None, -1, "", VerticalStyles.None, HorizontalStyles.None);
            excelGenerator.AppendCurrentDataRow();
        }

        private void OpenReport(bool selfTest, string calcType) {
            // With ProjectNo "P1", an empty ProjectName, ModelName "M", selfTest true and calcType
            // "X", the name becomes "P1-M-Internal-X".
            ReportName = string.IsNullOrWhiteSpace(ProjectNo) ? "" : $"{ProjectNo}-";
            ReportName += $"{(string.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName)}-";
            ReportName += selfTest ? "Internal-" : "";
            ReportName += $"{calcType}";
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;
            // row style normal
            excelGenerator.InsertFont("Arial", 10, false, false, "FF000000");//FF000000 = black, FFFFFFFF = white
            // row style bold
            excelGenerator.InsertFont("Arial", 10, true, false, "FF000000");//FF000000 = black, FFFFFFFF = white
                                                                                                        // row style italic
            excelGenerator.InsertFont("Arial", 10, false, true, "FF000000");//FF000000 = black, FFFFFFFF = white
            // This registers the bold italic font alongside the three row styles above.
            excelGenerator.InsertFont("Arial", 10, true, true, "FF000000");//FF000000 = black, FFFFFFFF = white

        }


    }
}
