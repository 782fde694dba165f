/*
 * Writes a block of report rows and then attaches Excel conditional-formatting rules that colour
 * four value columns (H, K, N, Q) and four status columns (U, X, AA, AD), before filling project
 * tags and setting the print area. The only method, CreateAPSHColorCoded, runs one fixed sequence.
 * It reads five fill colours, writes the rows, registers one differential format per colour, and
 * binds each format to column ranges through expression rules. Each value column is paired with
 * two columns twelve and thirteen letters to its right: H with T and U, K with W and X, N with Z
 * and AA, Q with AC and AD.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SelteVel.ReportGenerator;
using System.Collections.Generic;

namespace SelteVel.Reports
{
    internal partial class QualavikReport : ExcelBase
    {
        /// <summary>
        /// Rows are written at startRow, but every formatting range begins at startRow + 3 and runs
        /// to MaxRowsCount rather than lastRow, so blank rows below the data also carry the rules.
        /// For example, with startRow 5 the ranges start at row 8. lastRow is used only for the
        /// print area.
        /// </summary>
        private void CreateAPSHColorCoded(List<RowM> rows, int startRow, int lastRow)
        {
            string blackYellowFill = string.Empty;
            string greyFill = string.Empty;
            string greenFill = string.Empty;
            string orangeFill = string.Empty;
            string redFill = string.Empty;

            // The strings returned for cells E2 to E6 become the fore colours of the value-column
            // formats below, so the five shading colours follow whatever those cells hold.
            blackYellowFill = this.excelGenerator.GetCellPatternFill("E2");
            greyFill = this.excelGenerator.GetCellPatternFill("E3");
            greenFill = this.excelGenerator.GetCellPatternFill("E4");
            orangeFill = this.excelGenerator.GetCellPatternFill("E5");
            redFill = this.excelGenerator.GetCellPatternFill("E6");

            //--------------------------------
            //Rows
            this.excelGenerator.CreateRows(rows, $"{this.GetLetterFor(0)}{startRow}");


            //U="NO"OR X="NO" OR AA="NO" OR AD="NO"
            uint yellowDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                fontHexColor: "FFFF0000",
                hexForeColor: "FFFFFF99",
                bold: true
            );

            // Each formula is written for the first cell of its range with relative references, so
            // Excel shifts it per row. U8="NO" at the top becomes U9="NO" on the next row. All
            // four status columns share the same red-bold-on-pale-yellow format id.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"U{startRow + 3}:U{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: yellowDifferentialId,
                formulaText: $"U{startRow + 3}=\"NO\""
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"X{startRow + 3}:X{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: yellowDifferentialId,
                formulaText: $"X{startRow + 3}=\"NO\""
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"AA{startRow + 3}:AA{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: yellowDifferentialId,
                formulaText: $"AA{startRow + 3}=\"NO\""
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"AD{startRow + 3}:AD{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: yellowDifferentialId,
                formulaText: $"AD{startRow + 3}=\"NO\""
            );

            //Values circle green yellow
            uint blackYellowDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                hexForeColor: blackYellowFill,
                formatCode: "0.00"
            );

            // The "-" checks come before the >1 test because Excel ranks any text above every
            // number, so a "-" in T would otherwise count as greater than 1. As an example, H8 is
            // shaded when H8 is not "-" and T8 is a number such as 1.2.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"H{startRow + 3}:H{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: blackYellowDifferentialId,
                formulaText: $"AND(H{startRow + 3}<>\"-\",T{startRow + 3}<>\"-\",T{startRow + 3}>1)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"K{startRow + 3}:K{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: blackYellowDifferentialId,
                formulaText: $"AND(K{startRow + 3}<>\"-\",W{startRow + 3}<>\"-\",W{startRow + 3}>1)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"N{startRow + 3}:N{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: blackYellowDifferentialId,
                formulaText: $"AND(N{startRow + 3}<>\"-\",Z{startRow + 3}<>\"-\",Z{startRow + 3}>1)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"Q{startRow + 3}:Q{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: blackYellowDifferentialId,
                formulaText: $"AND(Q{startRow + 3}<>\"-\",AC{startRow + 3}<>\"-\",AC{startRow + 3}>1)"
            );


            //Values circle grey
            uint greyDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                hexForeColor: greyFill,
                formatCode: "0.00"
            );

            // A value column turns grey when its paired status column reads exactly "YES" or
            // "YES*". Any other text, including blank, does not match. These rules, the threshold
            // bands and the rule above can all match the same cell, and Excel then applies them by
            // rule priority.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"H{startRow + 3}:H{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greyDifferentialId,
                formulaText: $"OR(U{startRow + 3}=\"YES\",U{startRow + 3}=\"YES*\")"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"K{startRow + 3}:K{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greyDifferentialId,
                formulaText: $"OR(X{startRow + 3}=\"YES\",X{startRow + 3}=\"YES*\")"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"N{startRow + 3}:N{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greyDifferentialId,
                formulaText: $"OR(AA{startRow + 3}=\"YES\",AA{startRow + 3}=\"YES*\")"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"Q{startRow + 3}:Q{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greyDifferentialId,
                formulaText: $"OR(AD{startRow + 3}=\"YES\",AD{startRow + 3}=\"YES*\")"
            );

            //GREEN
            uint greenDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                hexForeColor: greenFill,
                formatCode: "0.00"
            );

            // The green band is 0.7 inclusive to 0.8 exclusive. 0.75 is green, while 0.8 and above
            // match none of the green, orange or red bands. A "-" fails here too, since text
            // passes >=0.7 but never passes <0.8.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"H{startRow + 3}:H{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greenDifferentialId,
                formulaText: $"AND(H{startRow + 3}>=0.7,H{startRow + 3}<0.8)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"K{startRow + 3}:K{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greenDifferentialId,
                formulaText: $"AND(K{startRow + 3}>=0.7,K{startRow + 3}<0.8)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"N{startRow + 3}:N{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greenDifferentialId,
                formulaText: $"AND(N{startRow + 3}>=0.7,N{startRow + 3}<0.8)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"Q{startRow + 3}:Q{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: greenDifferentialId,
                formulaText: $"AND(Q{startRow + 3}>=0.7,Q{startRow + 3}<0.8)"
            );

            //ORANGE
            uint orangeDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                hexForeColor: orangeFill,
                formatCode: "0.00"
            );

            // The orange band covers 0.6 up to but not including 0.7, so 0.7 falls into green and
            // 0.65 lands here. The lower bound meets the red rule exactly, leaving no gap between
            // the bands.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"H{startRow + 3}:H{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: orangeDifferentialId,
                formulaText: $"AND(H{startRow + 3}>=0.6,H{startRow + 3}<0.7)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"K{startRow + 3}:K{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: orangeDifferentialId,
                formulaText: $"AND(K{startRow + 3}>=0.6,K{startRow + 3}<0.7)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"N{startRow + 3}:N{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: orangeDifferentialId,
                formulaText: $"AND(N{startRow + 3}>=0.6,N{startRow + 3}<0.7)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"Q{startRow + 3}:Q{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: orangeDifferentialId,
                formulaText: $"AND(Q{startRow + 3}>=0.6,Q{startRow + 3}<0.7)"
            );

            //RED
            uint redDifferentialId = this.excelGenerator.CreateDifferentialFormats(
                hexForeColor: redFill,
                formatCode: "0.00"
            );

            // Red covers everything below 0.6. The <>"" test is needed because Excel treats a
            // blank cell as 0 in comparisons, and without it every empty row down to MaxRowsCount
            // would turn red. A value of 0.59 is red, and "-" is not, because text never compares
            // below a number.
            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"H{startRow + 3}:H{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: redDifferentialId,
                formulaText: $"AND(H{startRow + 3}<>\"\",H{startRow + 3}<0.6)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"K{startRow + 3}:K{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: redDifferentialId,
                formulaText: $"AND(K{startRow + 3}<>\"\",K{startRow + 3}<0.6)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"N{startRow + 3}:N{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: redDifferentialId,
                formulaText: $"AND(N{startRow + 3}<>\"\",N{startRow + 3}<0.6)"
            );

            this.excelGenerator.SetConditionalFormatting(
                sqRef: $"Q{startRow + 3}:Q{MaxRowsCount}",
                type: ConditionalFormatValues.Expression,
                formatID: redDifferentialId,
                formulaText: $"AND(Q{startRow + 3}<>\"\",Q{startRow + 3}<0.6)"
            );

            // Runs after the rows and formats exist and passes this report's tag map to the
            // generator.
            this.excelGenerator.SetProjectInformationTags(this.TagsToReplaceByValue);

            // The print area is fixed from A1 to column AD, the rightmost column formatted above,
            // and down to lastRow. Formatted rows past lastRow stay outside the printed page.
            this.excelGenerator.SetPagePrintArea(
                startCell: "$A$1",
                endCell: $"$AD${lastRow}"
            );
        }
    }
}
