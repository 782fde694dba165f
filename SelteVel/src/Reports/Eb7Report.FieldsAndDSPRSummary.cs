/*
 * Builds the per-building summary block of the Eb7 Excel report. Rooms are walked in order and
 * counted per building, and each building becomes one row of COUNTIF/COUNTIFS formulas over its
 * slice of the 'Daylight & Sunlight to Surround' sheet, followed by a bordered spacer row. Columns
 * A to M cover all rooms and windows, and columns P to AB repeat the counts for non-commercial
 * ones only. The source row ranges are computed from room and window counts rather than read from
 * that sheet, so they depend on that sheet listing each building's rows in the same order as the
 * rooms list.
 */
using BridaNex;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using static SelteVel.ReportGenerator.ExcelGenerator;

namespace SelteVel.Reports
{
    partial class Eb7Report : ExcelBase
    {
        /// <summary>
        /// These defaults are set when the report object is created, so projectDate holds the date
        /// of construction, not the date the report is written.
        /// </summary>
        private double sePassTarget = 1.5;
        private int ThreeRoundingPrecision = 3;
        private string projNo = string.Empty;
        private DateTime projectDate = System.DateTime.Today; //Default todays date
        private CalculationType taldetecCalcType = CalculationType.NOT_DEFINED;
        private CalculationType dsprCalcType = CalculationType.NOT_DEFINED;

        /// <summary>
        /// Expects rooms to be non-empty, since rooms[0] is read. Each building's rooms must also
        /// be adjacent, because a building change is only detected between neighbours. dsStartRow
        /// is the first source row of the first building.
        /// </summary>
        void CreateDSPRSummary(List<Room> rooms, int dsStartRow)
        {
            int outputColIndex = 0;
            // rowNum is the sheet row of the summary row being built, so the ratio formulas can
            // refer to cells of their own row; it starts where the generator reports column A
            // begins.
            int rowStart = excelGenerator.GetStartingRowNumber("A");
            int rowNum = rowStart;

            int startdsRow = dsStartRow; //d&s data row start index
            int endDSRow = 0;// d&s data totals row index
            // Every RowM gets 30 cells, enough for columns A to AB (indices 0 to 27).
            int RoomsPerRow = 30;// count of cells per row

            List<RowM> globalRows = new List<RowM>();

            RowM row = new RowM(RoomsPerRow);
            List<CellM> cells = row.Cells;
            string buildingName = rooms[0].BuildingName;
            int baseRoomsCount = 0;
            int baseWindowsCount = 0;
            int windowsCount = 0;
            int calcrowcount = 0;
            int roomCount = 0;
            // Registers bold black Calibri 11, with the same arguments the name cells later pass
            // to SetFonts.
            excelGenerator.InsertFont("Calibri", 11, true, false, "FF000000");
            bool isBuildingNChanged = false;
            // The loop runs one step past the last room (i == rooms.Count), so the final building
            // is flushed by the same code path as the others.
            for (int i = 0; i <= rooms.Count; i++)
            {
                if (i < rooms.Count)
                {
                    Room room = rooms[i];
                    if (room.RoomType != "Commercial")
                    {
                        baseRoomsCount++;
                    }
                    roomCount++;
                    foreach (Window w in room.Windows)
                    {
                        // calcrowcount counts each window once, whereas windowsCount, used only
                        // for the source row range, adds a second row for a window with below area
                        // when calcTypes[4] is set.
                        calcrowcount++;
                        // if user has selected below calctype and window is below in orientation 
                        if (calcTypes[4] && w.BelowArea > 0)
                            windowsCount += 2;
                        else
                            windowsCount++;
                        if (room.RoomType != "Commercial")
                        {
                            baseWindowsCount++;
                        }
                    }

                    // A building ends when the next room has a different building name;
                    // string.Equals compares case-sensitively here.
                    if (i < rooms.Count - 1 && !room.BuildingName.Equals(rooms[i + 1].BuildingName))
                    {
                        isBuildingNChanged = true;
                    }
                }
                else // last element
                {
                    // Past the end there is no room to read, so the flag alone triggers the flush
                    // of the last building.
                    isBuildingNChanged = true;
                }
                if (isBuildingNChanged)
                {
                    isBuildingNChanged = false;
                    // Worked example: startdsRow 10 with two rooms and three windows, one of them
                    // with below area while calcTypes[4] is set, gives windowsCount 4 and endDSRow
                    // 10 + 2 + 4 + 1 = 17. The formulas then cover rows 10 to 17, and the next
                    // building starts at row 18.
                    endDSRow = startdsRow + roomCount + windowsCount + 1;
                    row = new RowM(RoomsPerRow);
                    cells = row.Cells;
                    // Copies column A of the row after startdsRow on the source sheet, or shows an
                    // empty string when that cell is blank.
                    cells[0].Content = string.Format("=IF('Daylight & Sunlight to Surround'!A{0}=\"\", \"\",'Daylight & Sunlight to Surround'!A{0})", startdsRow + 1);
                    cells[0].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                    cells[0].Format.HorizontalAlign = HorizontalStyles.Left;
                    // B holds the window count and C the room count as plain numbers (built-in
                    // format 1, "0"). E divides by B, while G, I, K and M divide by C; a zero
                    // count makes Excel show #DIV/0!.
                    cells[1].Content = calcrowcount;
                    cells[1].Format.NumberFormatId = 1;
                    cells[2].Content = roomCount;
                    // Assigning a new CellFormatM replaces the whole format, so NumberFormatId
                    // must be set after it or it is lost; every bordered cell below keeps this
                    // order.
                    cells[2].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[2].Format.NumberFormatId = 1;

                    // Columns D, F, H, J and L count "Yes" answers in source columns J, T, AA, AB
                    // and AS over rows startdsRow to endDSRow. The column after each one divides
                    // that count by B or C of the same row and shows a whole percentage (built-in
                    // format 9), e.g. D = 3 and B = 4 gives 75%.
                    cells[3].Content = string.Format("=COUNTIF('Daylight & Sunlight to Surround'!J{0}:'Daylight & Sunlight to Surround'!J{1},\"Yes\")", startdsRow, endDSRow);
                    cells[3].Format.NumberFormatId = 1;
                    cells[4].Content = string.Format("=D{0}/B{0}", rowNum);
                    cells[4].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[4].Format.NumberFormatId = 9;
                    cells[5].Content = string.Format("=COUNTIF('Daylight & Sunlight to Surround'!T{0}:'Daylight & Sunlight to Surround'!T{1},\"Yes\")", startdsRow, endDSRow);
                    cells[5].Format.NumberFormatId = 1;
                    cells[6].Content = string.Format("=F{0}/C{0}", rowNum);
                    cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[6].Format.NumberFormatId = 9;
                    cells[7].Content = string.Format("=COUNTIF('Daylight & Sunlight to Surround'!AA{0}:'Daylight & Sunlight to Surround'!AA{1},\"Yes\")", startdsRow, endDSRow);
                    cells[7].Format.NumberFormatId = 1;
                    cells[8].Content = string.Format("=H{0}/C{0}", rowNum);
                    cells[8].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[8].Format.NumberFormatId = 9;
                    cells[9].Content = string.Format("=COUNTIF('Daylight & Sunlight to Surround'!AB{0}:'Daylight & Sunlight to Surround'!AB{1},\"Yes\")", startdsRow, endDSRow);
                    cells[9].Format.NumberFormatId = 1;
                    cells[10].Content = string.Format("=J{0}/C{0}", rowNum);
                    cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[10].Format.NumberFormatId = 9;
                    cells[11].Content = string.Format("=COUNTIF('Daylight & Sunlight to Surround'!AS{0}:'Daylight & Sunlight to Surround'!AS{1},\"Yes\")", startdsRow, endDSRow);
                    cells[11].Format.NumberFormatId = 1;
                    cells[12].Content = string.Format("=L{0}/C{0}", rowNum);
                    cells[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[12].Format.NumberFormatId = 9;
                    // resi
                    cells[15].Content = string.Format("=IF('Daylight & Sunlight to Surround'!A{0}=\"\", \"\",'Daylight & Sunlight to Surround'!A{0})", startdsRow + 1);
                    cells[15].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "", 11);
                    cells[15].Format.SetFonts("Calibri", 11, true, false, "FF000000");
                    cells[15].Format.HorizontalAlign = HorizontalStyles.Left;
                    cells[16].Content = baseWindowsCount;
                    cells[16].Format.NumberFormatId = 1;
                    cells[17].Content = baseRoomsCount;
                    cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[17].Format.NumberFormatId = 1;

                    // COUNTIFS adds a second condition that source column AC is not COMMERCIAL;
                    // Excel criteria ignore case, so any casing of that word is excluded.
                    cells[18].Content = string.Format("=COUNTIFS('Daylight & Sunlight to Surround'!AC{0}:'Daylight & Sunlight to Surround'!AC{1},\"<>COMMERCIAL\",'Daylight & Sunlight to Surround'!J{0}:'Daylight & Sunlight to Surround'!J{1},\"Yes\")",
                        startdsRow, endDSRow);
                    cells[18].Format.NumberFormatId = 1;
                    // S is divided by Q (windows), while U, W, Y and AA are divided by R (rooms),
                    // mirroring the B/C split of the left block.
                    cells[19].Content = string.Format("=S{0}/Q{0}", rowNum);
                    cells[19].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[19].Format.NumberFormatId = 9;
                    cells[20].Content = string.Format("=COUNTIFS('Daylight & Sunlight to Surround'!AC{0}:'Daylight & Sunlight to Surround'!AC{1},\"<>COMMERCIAL\",'Daylight & Sunlight to Surround'!T{0}:'Daylight & Sunlight to Surround'!T{1},\"Yes\")",
                        startdsRow, endDSRow);
                    cells[20].Format.NumberFormatId = 1;
                    cells[21].Content = string.Format("=U{0}/R{0}", rowNum);
                    cells[21].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[21].Format.NumberFormatId = 9;
                    cells[22].Content = string.Format("=COUNTIFS('Daylight & Sunlight to Surround'!AC{0}:'Daylight & Sunlight to Surround'!AC{1},\"<>COMMERCIAL\",'Daylight & Sunlight to Surround'!AA{0}:'Daylight & Sunlight to Surround'!AA{1},\"Yes\")", startdsRow, endDSRow);
                    cells[22].Format.NumberFormatId = 1;
                    cells[23].Content = string.Format("=W{0}/R{0}", rowNum);
                    cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[23].Format.NumberFormatId = 9;
                    cells[24].Content = string.Format("=COUNTIFS('Daylight & Sunlight to Surround'!AC{0}:'Daylight & Sunlight to Surround'!AC{1},\"<>COMMERCIAL\",'Daylight & Sunlight to Surround'!AB{0}:'Daylight & Sunlight to Surround'!AB{1},\"Yes\")", startdsRow, endDSRow);
                    cells[24].Format.NumberFormatId = 1;
                    cells[25].Content = string.Format("=Y{0}/R{0}", rowNum);
                    cells[25].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[25].Format.NumberFormatId = 9;
                    cells[26].Content = string.Format("=COUNTIFS('Daylight & Sunlight to Surround'!AC{0}:'Daylight & Sunlight to Surround'!AC{1},\"<>COMMERCIAL\",'Daylight & Sunlight to Surround'!AS{0}:'Daylight & Sunlight to Surround'!AS{1},\"Yes\")", startdsRow, endDSRow);
                    cells[26].Format.NumberFormatId = 1;
                    cells[27].Content = string.Format("=AA{0}/R{0}", rowNum);
                    cells[27].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                    cells[27].Format.NumberFormatId = 9;
                    // Each building adds its summary row; a spacer row follows it for every
                    // building except the one flushed at the end.
                    globalRows.Add(row);
                    if (i < rooms.Count)
                    {
                        // The spacer row has no content but gets the same bordered formats as the
                        // summary row, so the borders carry on through the gap.
                        row = new RowM(RoomsPerRow);
                        cells = row.Cells;
                        //formatting
                        cells[2].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[4].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[6].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[8].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[10].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[12].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);

                        cells[15].Format = new CellFormatM(new bool[] { true, false, false, false }, BorderStyles.Thin, "", 11);
                        cells[17].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[19].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[21].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[23].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[25].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        cells[27].Format = new CellFormatM(new bool[] { false, false, true, false }, BorderStyles.Thin, "", 11);
                        globalRows.Add(row);
                    }
                    // rowNum advances by two because each building takes a summary row plus a
                    // spacer row.
                    rowNum = rowNum + 2;
                    // Counters restart for the next building, whose source rows begin right after
                    // this building's endDSRow.
                    windowsCount = roomCount = calcrowcount = baseRoomsCount = baseWindowsCount = 0;
                    startdsRow = endDSRow + 1;
                }
            }

            // Rows are written as one block from column GetLetterFor(0) of rowStart. Project tags
            // are then filled in, and the print area is set from A1 to column AB of row rowNum -
            // 1.
            if (globalRows.Count > 0)
            {
                excelGenerator.CreateRows(globalRows, GetLetterFor(outputColIndex) + rowStart);
                excelGenerator.SetProjectInformationTags(TagsToReplaceByValue);
                excelGenerator.SetPagePrintArea("$A$1", "$AB$" + (rowNum - 1));
            }
        }

    }
}
