/*
 * Builds the room list sheet of the Eb7 report from a list of rooms. Rooms are grouped by
 * building, and each building gets a name row, then one row per room, then a SUMIF totals row and
 * a blank spacer. Each room row holds area, existing and proposed values plus spreadsheet formulas
 * derived from them. limitRow tracks the sheet row each new RowM will land on, so every formula
 * can point at its own row. All rows are collected in a list and written in one CreateRows call,
 * after which column P gets a conditional format, project tags are replaced and the print area is
 * set.
 */
namespace SelteVel.Reports
{
    using ReportGenerator;
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Spreadsheet;
    using DocumentFormat.OpenXml.Drawing;
    using DocumentFormat.OpenXml.Packaging;
    using Shape = DocumentFormat.OpenXml.Drawing.Shape;
    using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties;
    using ShapeProperties = DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties;
    using DrasaVan.DataAccessLayer.Framework;
    using DrasaVan.BusinessLayer.Results;
    using BridaNex;

    internal partial class Eb7Report : ExcelBase
    {
        private void CreateROL_OldVersion(List<Room> rooms)
        {
            var letterStart = 0;
            var rowNumberStart = excelGenerator.GetStartingRowNumber("A");

            // currentBuilding and currentBuildingLimit start equal to limitRow, and the
            // building-change test below relies on that equality to give the first building no
            // totals row above it.
            var currentBuilding = rowNumberStart;

            var currentBuildingLimit = rowNumberStart;

            // limitRow is the sheet row the next RowM added to rows will occupy; it must advance
            // once per added row, or every formula reference drifts off its cells.
            var limitRow = currentBuilding;
            // 17 cells span columns A to Q.
            var numberOfCellsInHeader = 17;

            var rows = new List<RowM>();

            string buildingName = string.Empty;

            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");

            var calculationResults = CalculationResults.GetInstance(Helper.CalculationType.ROL, Helper.Regulations.IBC, "feet");

            for (int i = 0; i < rooms.Count; i++)
            {
                Room room = rooms[i];

                // A totals block is written only when the building changes after at least one row
                // of the previous building. With rowNumberStart 5, building X takes header row 5
                // and rooms 6 and 7, so limitRow is 8; at building Y the totals go to row 8 as
                // SUMIF over rows 6 to 7, and the spacer goes to row 9.
                if (!buildingName.Equals(room.BuildingName) && limitRow != currentBuilding)
                {
                    if (!buildingName.Equals(room.BuildingName) && limitRow != currentBuildingLimit)
                    {
                        var fillRow = new RowM(numberOfCellsInHeader);
                        var fillCells = fillRow.Cells;

                        for (var col = 3; col < 15; col++)
                        {
                            fillCells[col].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Calibri", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 164);
                        }

                        // The ">0" criterion adds only positive numbers, so "N/R" and "N/A" text
                        // cells and zero or negative values are left out of the totals.
                        fillCells[3].Content = $"=SUMIF(D{currentBuildingLimit}:D{(limitRow - 1)}, \">0\")";
                        fillCells[4].Content = $"=SUMIF(E{currentBuildingLimit}:E{(limitRow - 1)}, \">0\")";
                        fillCells[5].Content = $"=SUMIF(F{currentBuildingLimit}:F{(limitRow - 1)}, \">0\")";
                        fillCells[6].Content = $"=SUMIF(G{currentBuildingLimit}:G{(limitRow - 1)}, \">0\")";
                        fillCells[7].Content = $"=SUMIF(H{currentBuildingLimit}:H{(limitRow - 1)}, \">0\")";
                        fillCells[8].Content = $"=SUMIF(I{currentBuildingLimit}:I{(limitRow - 1)}, \">0\")";
                        fillCells[9].Content = $"=SUMIF(J{currentBuildingLimit}:J{(limitRow - 1)}, \">0\")";
                        fillCells[10].Content = $"=SUMIF(K{currentBuildingLimit}:K{(limitRow - 1)}, \">0\")";
                        fillCells[11].Content = $"=SUMIF(L{currentBuildingLimit}:L{(limitRow - 1)}, \">0\")";
                        fillCells[12].Content = $"=SUMIF(M{currentBuildingLimit}:M{(limitRow - 1)}, \">0\")";
                        fillCells[13].Content = $"=SUMIF(N{currentBuildingLimit}:N{(limitRow - 1)}, \">0\")";
                        fillCells[14].Content = $"=SUMIF(O{currentBuildingLimit}:O{(limitRow - 1)}, \">0\")";

                        rows.Add(fillRow);

                        fillRow = new RowM(numberOfCellsInHeader);
                        var cells = fillRow.Cells;

                        cells[0].Content = "";

                        rows.Add(fillRow);
                        // Two rows were added, the totals and the spacer.
                        limitRow += 2;
                    }

                    currentBuilding = limitRow;
                }

                // A building name that shows up again after another building gets a fresh header
                // and its own totals block. currentBuildingLimit is set to the row after the
                // header, so totals start at the first room row.
                if (!buildingName.Equals(room.BuildingName))
                {
                    RowM headRow = new RowM(numberOfCellsInHeader);
                    var cells = headRow.Cells;
                    cells[0].Content = room.BuildingName;
                    cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                    cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    rows.Add(headRow);
                    limitRow++;
                    buildingName = room.BuildingName;
                    currentBuilding = limitRow;
                    currentBuildingLimit = limitRow;
                }

                var details = calculationResults.GetResults(room) as ROLResultDetails;

                var row = new RowM(numberOfCellsInHeader);
                var roomCells = row.Cells;
                var windowsName = "";

                roomCells[0].Content = room.FloorName;
                roomCells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                roomCells[1].Content = room.Name;
                roomCells[2].Content = room.RoomType;
                roomCells[3].Content = details.roomArea;
                roomCells[3].Format.NumberFormatId = 164;

                // A negative value is shown as "N/R" instead of a number.
                if (details.Existing < 0)
                {
                    roomCells[4].Content = "N/R";
                }
                else
                {
                    roomCells[4].Content = details.Existing;
                }

                roomCells[4].Format.NumberFormatId = 164;

                // Column F is E as a percent of area D, or "N/A" when E holds "N/R"; column H does
                // the same for G.
                roomCells[5].Content = $"=IF(E{limitRow}=\"N/R\",\"N/A\",E{limitRow}/D{limitRow}*100)";
                roomCells[5].Format.NumberFormatId = 164;

                if (details.Proposed < 0)
                {
                    roomCells[6].Content = "N/R";
                }
                else
                {
                    roomCells[6].Content = details.Proposed;
                }

                roomCells[6].Format.NumberFormatId = 164;

                roomCells[7].Content = $"=IF(G{limitRow}=\"N/R\",\"N/A\",G{limitRow}/D{limitRow}*100)";
                roomCells[7].Format.NumberFormatId = 164;

                if (details.Existing < 0 || details.Proposed < 0)
                {
                    roomCells[8].Content = roomCells[9].Content = roomCells[10].Content = roomCells[11].Content = roomCells[12].Content = roomCells[13].Content = roomCells[14].Content = roomCells[15].Content = "N/A";
                }
                else
                {
                    roomCells[8].Content = $"=IF(H{limitRow}=\"\",\"\",E{limitRow}-G{limitRow})";
                    roomCells[9].Content = $"=IF(I{limitRow}=\"\",\"\",I{limitRow}/D{limitRow}*100)";
                    // Column K, for example with D=100, E=40 (F=40) and G=20 (H=20): H is not over
                    // 25, H-F is negative, and F is not under 25, so the result is D/4-G = 5.
                    roomCells[10].Content = $"=IF(J{limitRow}=\"\",\"\",IF(H{limitRow}>25,0,IF(H{limitRow}-F{limitRow}>0,0,IF(F{limitRow}<25,E{limitRow}-G{limitRow},(D{limitRow}/4)-G{limitRow}))))";
                    // Column L with the same numbers: H<50, F>25 and F-H>=0 pass through, F is not
                    // over 50, and F<=50 gives E-(G+K) = 40-25 = 15.
                    roomCells[11].Content = $"=IF(K{limitRow}=\"\",\"\",IF(H{limitRow}>=50,0,IF(F{limitRow}<=25,0,IF(F{limitRow}-H{limitRow}<0,0,IF(AND(F{limitRow}>50,H{limitRow}<=50),(E{limitRow}-(E{limitRow}-(D{limitRow}/2))-(G{limitRow}+K{limitRow})),IF(F{limitRow}<=50,E{limitRow}-(G{limitRow}+K{limitRow}),D{limitRow}*0.25))))))";
                    roomCells[12].Content = $"=IF(L{limitRow}=\"\",\"\",IF(K{limitRow}+L{limitRow}<=0,0,IF(F{limitRow}<=50,0,IF(F{limitRow}-H{limitRow}<0,0,IF(AND(F{limitRow}>50,H{limitRow}<=50),I{limitRow}-(K{limitRow}+L{limitRow}),I{limitRow})))))";
                    // Columns M and N give 0 here because K+L=20 is positive, and M also because
                    // F<=50.
                    roomCells[13].Content = $"=IF(M{limitRow}=\"\",\"\",IF(K{limitRow}+L{limitRow}>0,0,I{limitRow}))";
                    // Column O weights K, L, M and N by 1.5, 1, 0.5 and 0.25; the example gives
                    // 7.5+15 = 22.5.
                    roomCells[14].Content = $"=IF(N{limitRow}=\"\",\"\",(K{limitRow}*1.5)+(L{limitRow})+(M{limitRow}*0.5)+(N{limitRow}*0.25))";
                    // Column P is (K+L) as a percent of D: (5+15)/100*100 = 20.
                    roomCells[15].Content = $"=IF(O{limitRow}=\"\",\"\",((K{limitRow}+L{limitRow})/D{limitRow}*100))";
                }

                roomCells[8].Format.NumberFormatId = roomCells[9].Format.NumberFormatId = roomCells[10].Format.NumberFormatId = roomCells[11].Format.NumberFormatId = roomCells[12].Format.NumberFormatId = roomCells[13].Format.NumberFormatId = roomCells[14].Format.NumberFormatId = roomCells[15].Format.NumberFormatId = 164;

                // Windows are joined with "/" and the trailing slash is cut, so W1 and W2 become
                // "W1/W2". A room without windows leaves column Q empty.
                if (room.Windows.HasElement())
                {
                    room.Windows.ForEach(w => windowsName += $"{w.Name}/");
                    windowsName = windowsName.Remove(windowsName.Length - 1);
                    roomCells[16].Content = windowsName;
                    roomCells[16].Format.HorizontalAlign = HorizontalStyles.Left;
                }

                rows.Add(row);
                limitRow++;
            }

            // The last building's totals row is added after the loop. With an empty room list
            // there is no header, and this row lands at rowNumberStart with ranges ending one row
            // above it.
            var lastRow = new RowM(numberOfCellsInHeader);
            var lastRowCells = lastRow.Cells;

            for (var col = 3; col < 15; col++)
            {
                lastRowCells[col].Format = new CellFormatM(new bool[4], BorderStyles.Thin, "Calibri", 11, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0d, 164);
            }

            lastRowCells[3].Content = $"=SUMIF(D{currentBuildingLimit}:D{(limitRow - 1)}, \">0\")";
            lastRowCells[4].Content = $"=SUMIF(E{currentBuildingLimit}:E{(limitRow - 1)}, \">0\")";
            lastRowCells[5].Content = $"=SUMIF(F{currentBuildingLimit}:F{(limitRow - 1)}, \">0\")";
            lastRowCells[6].Content = $"=SUMIF(G{currentBuildingLimit}:G{(limitRow - 1)}, \">0\")";
            lastRowCells[7].Content = $"=SUMIF(H{currentBuildingLimit}:H{(limitRow - 1)}, \">0\")";
            lastRowCells[8].Content = $"=SUMIF(I{currentBuildingLimit}:I{(limitRow - 1)}, \">0\")";
            lastRowCells[9].Content = $"=SUMIF(J{currentBuildingLimit}:J{(limitRow - 1)}, \">0\")";
            lastRowCells[10].Content = $"=SUMIF(K{currentBuildingLimit}:K{(limitRow - 1)}, \">0\")";
            lastRowCells[11].Content = $"=SUMIF(L{currentBuildingLimit}:L{(limitRow - 1)}, \">0\")";
            lastRowCells[12].Content = $"=SUMIF(M{currentBuildingLimit}:M{(limitRow - 1)}, \">0\")";
            lastRowCells[13].Content = $"=SUMIF(N{currentBuildingLimit}:N{(limitRow - 1)}, \">0\")";
            lastRowCells[14].Content = $"=SUMIF(O{currentBuildingLimit}:O{(limitRow - 1)}, \">0\")";

            rows.Add(lastRow);
            limitRow++;

            // Every row is written from the first column given by GetLetterFor(letterStart) at
            // rowNumberStart, so limitRow arithmetic and sheet rows agree.
            excelGenerator.CreateRows(rows, $"{GetLetterFor(letterStart)}{rowNumberStart}");

            string reference = $"P{rowNumberStart}:P{MaxRowsCount}";
            uint dxfIdLast = excelGenerator.CreateDifferentialFormats("FFFF0000", "", true, false, 164, "#0.0");
            // The formula is relative to the first row of the range, so each cell in column P is
            // tested against 2 in its own row; matches get the red "#0.0" differential format.
            string formula = $"$P{rowNumberStart}>2";
            excelGenerator.SetConditionalFormatting(reference, DocumentFormat.OpenXml.Spreadsheet.ConditionalFormatValues.Expression, dxfIdLast, formula);

            excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
            // limitRow was advanced past the final totals row, so limitRow - 1 ends the print area
            // on that row.
            excelGenerator.SetPagePrintArea("$A$1", $"$Q${limitRow - 1}");   //set area to print and preview
        }
    }
}
