/*
 * Writes two spreadsheet summaries of SE room results, one covering every room and one covering
 * only rooms that are not north facing. Both methods follow the same layout. Each building gets a
 * spacer row, then one row per floor with a room count and a count per proposed rating, its name
 * merged down column 1, and a total row of SUM formulas over its floor rows. A grand total row
 * follows, built from the building total rows. All addresses come from excelGenerator's row
 * pointer, so each row must be started, filled and appended in that order before the next row's
 * indexes are read.
 */
namespace SelteVel.Reports
{
    using BridaNex;
    using SelteVel.ReportGenerator;
    using DrasaVan.BusinessLayer.Results;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    partial class QualavikReport : ExcelBase
    {
        private void CreateSE_GlobalRoomSummary( List<BuildingResult> results )
        {
            // totalRows collects spacer-row indexes, which are shrunk to height 6 at the end.
            // roomsRows collects each building's total row for the grand total formulas.
            List<int> totalRows = new List<int>();
            List<int> roomsRows = new List<int>();

            foreach (var result in results)
            {
                // Spacer row ahead of each building. Its index is kept so the row can be resized
                // once the sheet exists.
                totalRows.Add( InsertEmptyRow( null ) );

                int startRowIndex = 0;
                // Read before the first floor row is started, so this is that row's index. It
                // anchors the column 1 merge and the building SUM ranges.
                int rowIndex = excelGenerator.CurrentRowIndex;

                foreach (var floorResult in result.FloorsResults[Helper.CalculationType.SE])
                {
                    // Cast throws InvalidCastException if a room is not SEResultDetails, so every
                    // room in the SE results must be of that type.
                    var className = floorResult.Value.Cast<SEResultDetails>().ToList();

                    excelGenerator.StartCurrentDataRow( cellFormat : ge );

                    // startRowIndex stays 0 in this loop, so the name is written on every floor
                    // row. The merge below then shows it as one cell.
                    if (startRowIndex == 0) excelGenerator.AddDataToColumn( 1, result.Name, summaryBuildingNameCF, CellBorder.None );

                    excelGenerator.AddDataToColumn( 6, floorResult.Key );
                    // The room count uses the uncast list. Ratings below are matched with ==,
                    // which is exact and case-sensitive, so a room rated "high" or null adds to
                    // this count but to none of the rating columns.
                    excelGenerator.AddDataToColumn( 7001, floorResult.Value.Count, null, CellBorder.None, 1 );
                    excelGenerator.AddDataToColumn( 7010, className.Count( rd => rd.ProposedRating == "High" ) );
                    excelGenerator.AddDataToColumn( 7011, className.Count( rd => rd.ProposedRating == "Medium" ) );
                    excelGenerator.AddDataToColumn( 7012, className.Count( rd => rd.ProposedRating == "Minimum" ) );
                    excelGenerator.AddDataToColumn( 7013, className.Count( rd => rd.ProposedRating == "Failed" ) );
                    // CurrentRowIndex is read before AppendCurrentDataRow, so the formula points
                    // at the row being built. On row 12 it becomes =SUM(D12:F12).
                    excelGenerator.AddDataToColumn( 7002, $"=SUM(D{excelGenerator.CurrentRowIndex}:F{excelGenerator.CurrentRowIndex})", null, CellBorder.None, 1 );

                    excelGenerator.AppendCurrentDataRow();
                }

                // Spans column 1 from the first floor row to the last one just appended, giving
                // the building one name cell.
                excelGenerator.MergeCells( 1, rowIndex, 1, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin );

                excelGenerator.StartCurrentDataRow( cellFormat : totalCF );

                excelGenerator.AddDataToColumn( 1, "Total" );
                excelGenerator.AddDataToColumn( 6, "" );
                // PreviousRowIndex is read before the total row is appended, so each range ends at
                // the last floor row and leaves out the total row itself. With floors on rows 5 to
                // 7, this gives =SUM(C5:C7).
                excelGenerator.AddDataToColumn( 7001, $"=SUM(C{rowIndex}:C{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7010, $"=SUM(D{rowIndex}:D{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7011, $"=SUM(E{rowIndex}:E{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7012, $"=SUM(F{rowIndex}:F{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7013, $"=SUM(G{rowIndex}:G{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7002, $"=SUM(H{rowIndex}:H{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );

                // Taken before AppendCurrentDataRow, while CurrentRowIndex still names this total
                // row.
                roomsRows.Add( excelGenerator.CurrentRowIndex );

                excelGenerator.AppendCurrentDataRow();
            }

            // The spacer before the grand total is also recorded, so it gets the same height.
            totalRows.Add( InsertEmptyRow( null ) );

            excelGenerator.StartCurrentDataRow( cellFormat : totalCF );

            excelGenerator.AddDataToColumn( 1, "Grand Total" );
            excelGenerator.AddDataToColumn( 6, "" );
            // Only the building total rows are passed in, so floor rows, already summed there, are
            // not direct inputs to the grand total.
            excelGenerator.AddDataToColumn( 7001, GetGrandTotalFormula( roomsRows, "C" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7010, GetGrandTotalFormula( roomsRows, "D" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7011, GetGrandTotalFormula( roomsRows, "E" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7012, GetGrandTotalFormula( roomsRows, "F" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7013, GetGrandTotalFormula( roomsRows, "G" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7002, GetGrandTotalFormula( roomsRows, "H" ), null, CellBorder.None, 1 );

            excelGenerator.AppendCurrentDataRow();
            // Runs after every row is appended. The print area spans the generator's start and end
            // column letters.
            excelGenerator.CreateSheet( printAreaStartCol : excelGenerator.StartColumnLetter, printAreaEndCol : excelGenerator.EndColumnLetter, TagsToReplaceByValue );
            // The spacer rows from every building, plus the one before the grand total, are set to
            // height 6 after the sheet is created.
            excelGenerator.ChangeRowsHeight( rowIndexes : totalRows, rowHeight : 6 );
        }

        // * Same as the above method, but counts only the rooms that are not north facing.
        private void CreateSE_SouthRoomSummary( List<BuildingResult> results )
        {
            List<int> totalRows = new List<int>();
            List<int> roomsRows = new List<int>();

            foreach (var result in results)
            {
                totalRows.Add( InsertEmptyRow( null ) );

                int startRowIndex = 0;
                int rowIndex = excelGenerator.CurrentRowIndex;

                foreach (var floorResult in result.FloorsResults[Helper.CalculationType.SE])
                {
                    var className = floorResult.Value.Cast<SEResultDetails>().ToList();

                    excelGenerator.StartCurrentDataRow( cellFormat : ge );

                    if (startRowIndex == 0) excelGenerator.AddDataToColumn( 1, result.Name, summaryBuildingNameCF, CellBorder.None );

                    excelGenerator.AddDataToColumn( 6, floorResult.Key );
                    excelGenerator.AddDataToColumn( 7001, floorResult.Value.Count( rd => rd.NorthFacing == false ), null, CellBorder.None, 1 );
                    excelGenerator.AddDataToColumn( 7010, className.Count( rd => rd.ProposedRating == "High" && rd.NorthFacing == false ) );
                    excelGenerator.AddDataToColumn( 7011, className.Count( rd => rd.ProposedRating == "Medium" && rd.NorthFacing == false ) );
                    excelGenerator.AddDataToColumn( 7012, className.Count( rd => rd.ProposedRating == "Minimum" && rd.NorthFacing == false ) );
                    excelGenerator.AddDataToColumn( 7013, className.Count( rd => rd.ProposedRating == "Failed" && rd.NorthFacing == false ) );
                    // The formula adds cells already filtered above, so the row sum also covers
                    // only non-north-facing rooms.
                    excelGenerator.AddDataToColumn( 7002, $"=SUM(D{excelGenerator.CurrentRowIndex}:F{excelGenerator.CurrentRowIndex})", null, CellBorder.None, 1 );

                    excelGenerator.AppendCurrentDataRow();
                }

                // Same merge as in the global summary: column 1 from this building's first floor
                // row to its last.
                excelGenerator.MergeCells( 1, rowIndex, 1, excelGenerator.PreviousRowIndex, false, BorderStyles.Thin );

                excelGenerator.StartCurrentDataRow( cellFormat : totalCF );

                excelGenerator.AddDataToColumn( 1, "Total" );
                excelGenerator.AddDataToColumn( 6, "" );
                // Same range rule as the global summary. These totals add up only the filtered
                // floor counts.
                excelGenerator.AddDataToColumn( 7001, $"=SUM(C{rowIndex}:C{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7010, $"=SUM(D{rowIndex}:D{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7011, $"=SUM(E{rowIndex}:E{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7012, $"=SUM(F{rowIndex}:F{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7013, $"=SUM(G{rowIndex}:G{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );
                excelGenerator.AddDataToColumn( 7002, $"=SUM(H{rowIndex}:H{excelGenerator.PreviousRowIndex})", null, CellBorder.None, 1 );

                // The total row index is kept for the grand total before the row is appended.
                roomsRows.Add( excelGenerator.CurrentRowIndex );

                excelGenerator.AppendCurrentDataRow();
            }

            totalRows.Add( InsertEmptyRow( null ) );

            excelGenerator.StartCurrentDataRow( cellFormat : totalCF );

            excelGenerator.AddDataToColumn( 1, "Grand Total" );
            excelGenerator.AddDataToColumn( 6, "" );
            // Built from this sheet's building total rows, so the grand total also excludes
            // north-facing rooms.
            excelGenerator.AddDataToColumn( 7001, GetGrandTotalFormula( roomsRows, "C" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7010, GetGrandTotalFormula( roomsRows, "D" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7011, GetGrandTotalFormula( roomsRows, "E" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7012, GetGrandTotalFormula( roomsRows, "F" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7013, GetGrandTotalFormula( roomsRows, "G" ), null, CellBorder.None, 1 );
            excelGenerator.AddDataToColumn( 7002, GetGrandTotalFormula( roomsRows, "H" ), null, CellBorder.None, 1 );

            excelGenerator.AppendCurrentDataRow();
            // The sheet is created only after the grand total row is appended.
            excelGenerator.CreateSheet( printAreaStartCol : excelGenerator.StartColumnLetter, printAreaEndCol : excelGenerator.EndColumnLetter, TagsToReplaceByValue );
            excelGenerator.ChangeRowsHeight( rowIndexes : totalRows, rowHeight : 6 );
        }

    } // class
}
