/*
 * Defines the column layout of two spreadsheet tables through the shared excelGenerator field. The
 * first method builds a header row with 23 columns, each with a position, a numeric id and a
 * header text. It then reads the generated HeaderRow back, keyed by those ids, and binds data-set
 * properties to them by reflection into a single template row, which it returns. The second method
 * only builds a 52-column header row and returns nothing. In both, CreateHeaderRow has to run
 * before HeaderRow is read, because every template cell takes its ColumnInfo from that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using BridaNex;
using SelteVel.DataSets;

namespace SelteVel.Reports
{
    partial class FenralixReport : ExcelBase
    {
        /// <summary>
        /// Builds its result as a list holding one RowM of 23 TemplateCells, one cell for each
        /// header column defined below, each pointing at a property on one of five report
        /// data-field types.
        /// </summary>
        private List<ReportGenerator.RowM> Define_Internal_ADF_DD_APSH()
        {
            // Every cell below receives this constant, so none of them is asked to draw borders.
            const bool drawCellBorders = false;

            // Read once from the project settings singleton; within this method it only decides
            // wSCount.
            bool calculateSelected = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ApshWeatherData;

            //define column headers and widths
            List<ColumnInfo> LColumnWidthsHAR = new List<ColumnInfo>();
            // Starting at -1 makes the first ++iWC yield 0, so the 23 columns get positions 0 to
            // 22 in the order they are added. The second argument is the id that HeaderRow is
            // keyed by later.
            int iWC = -1;
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7, "Window Ref"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6, "Room Use"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 437, "Proposed ADF"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 403, "Target ADF"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 404, "MeetsTALDETEC ADF"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 210, "PercentOfRoomPr DD"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 204, "MeetsTALDETEC DD"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 701, "Proposed APSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 704, "MeetsTALDETEC APSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 1001, "Proposed WPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 1004, "MeetsTALDETEC WPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5001, "Proposed RoomAPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5004, "MeetsTALDETEC RoomAPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5101, "Proposed RoomWPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5104, "MeetsTALDETEC RoomWPSH"));
            // This header text repeats the one at id 701, as the next seven texts repeat those at
            // 704 to 5104. Only the distinct ids keep them apart as separate columns.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 751, "Proposed APSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 754, "MeetsTALDETEC APSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 1051, "Proposed WPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 1054, "MeetsTALDETEC WPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5051, "Proposed RoomAPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5054, "MeetsTALDETEC RoomAPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5151, "Proposed RoomWPSH"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 5154, "MeetsTALDETEC RoomWPSH"));

            // The second argument is 5154, the id of the last column added above; the summary
            // method follows the same pattern with 6254.
            excelGenerator.CreateHeaderRow(LColumnWidthsHAR, 5154);
            // The cells below index this dictionary by id. An id that was not added to
            // LColumnWidthsHAR makes the Dictionary indexer throw KeyNotFoundException, so a new
            // cell needs its header added above first.
            Dictionary<int, ColumnInfo> HeaderRow = excelGenerator.HeaderRow;

            //get table properties from here
            Type tVsc = typeof(VSCReportDataFields);
            Type tDD = typeof(DDReportDataFields);
            Type tADF = typeof(ADFReportDataFields);
            Type tPSH = typeof(PSHReportDataFields);
            Type tRPSH = typeof(RoomPSHReportDataFields);



            // For example, with ApshWeatherData on this is 2, otherwise 1. Only the eight Proposed
            // cells from the PSH and room PSH types receive it.
            int wSCount = calculateSelected ? 2 : 1;

            List<ReportGenerator.RowM> Rows_In_Table = new List<ReportGenerator.RowM>();

            // All cells are collected here and wrapped into one RowM at the end, so the returned
            // list always holds exactly one row.
            List<ReportGenerator.CellM> Cols_In_Row = new List<ReportGenerator.CellM>();
            // This is the only cell aligned left. The cells after it pass HorizontalStyles.None,
            // and this one and the PSH-type cells pass VerticalStyles.None instead of Top.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tVsc.GetProperty("FloorRoomWindowName"), HeaderRow[7], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.Left, ReportGenerator.VerticalStyles.None, normalRowCF));

            // RoomType comes from the DD fields type, while the window reference above comes from
            // the VSC type, so one row mixes properties of several data-set types.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tDD.GetProperty("RoomType"), HeaderRow[6], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tADF.GetProperty("RoomADFProposed"), HeaderRow[437], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tADF.GetProperty("RequiredADF"), HeaderRow[403], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            // The formula is a template: {0} becomes the sheet row number, so C and D must stay
            // the proposed and target ADF columns, which holds only while those two are the third
            // and fourth entries added above. A target of -1 means no target, and the cell then
            // shows "No" even if the proposed value is higher, as it does for a proposed ADF of "N/R".
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tADF.GetProperty("YesOrNoText"), HeaderRow[404], -1, "", drawCellBorders, "=IF(AND(D{0}<>-1,ISNUMBER(C{0}),C{0}>=D{0}),\"Yes\",\"No\")", ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            // In the slot where the Proposed sunlight cells pass wSCount and most others pass -1,
            // this cell passes a fixed 1.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tDD.GetProperty("PercentOfRoomPr100"), HeaderRow[210], 1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tDD.GetProperty("YesOrNoText2"), HeaderRow[204], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            // The same two PSH properties, Proposed and YesOrNoText2, are bound again for ids
            // 1001/1004, 751/754 and 1051/1054. Only the header entry differs between these four
            // pairs.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("Proposed"), HeaderRow[701], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("YesOrNoText2"), HeaderRow[704], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            // Cells are added in a different order from the header list: this 5001 pair comes
            // before the 1001 pair, while the header list adds 1001 first. Each cell still carries
            // its own ColumnInfo taken by id.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("Proposed"), HeaderRow[5001], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("YesOrNoText2"), HeaderRow[5004], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            // Same PSH properties as the 701/704 pair, now bound to ids 1001 and 1004.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("Proposed"), HeaderRow[1001], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("YesOrNoText2"), HeaderRow[1004], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("Proposed"), HeaderRow[5101], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("YesOrNoText2"), HeaderRow[5104], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            // The second set of four pairs repeats the first set's properties with ids raised by
            // 50, for example 751 beside 701 and 5051 beside 5001.
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("Proposed"), HeaderRow[751], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("YesOrNoText2"), HeaderRow[754], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("Proposed"), HeaderRow[5051], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("YesOrNoText2"), HeaderRow[5054], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("Proposed"), HeaderRow[1051], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tPSH.GetProperty("YesOrNoText2"), HeaderRow[1054], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.None, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("Proposed"), HeaderRow[5151], wSCount, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));
            Cols_In_Row.Add(new ReportGenerator.TemplateCell(tRPSH.GetProperty("YesOrNoText2"), HeaderRow[5154], -1, "", drawCellBorders, null, ReportGenerator.HorizontalStyles.None, ReportGenerator.VerticalStyles.Top, normalRowCF));

            // The whole cell list becomes a single template row; no further rows are added before
            // returning.
            Rows_In_Table.Add(new ReportGenerator.RowM(Cols_In_Row, false));

            return Rows_In_Table;
        }

      
        /// <summary>
        /// Only defines a header row on excelGenerator. No template cells are built and nothing is
        /// returned, and HeaderRow is not read here.
        /// </summary>
        private void Define_Internal_ADF_DD_APSH_Summary()
        {
            // Holds 52 columns with positions 0 to 51. Position follows the order of the calls
            // through iWC, not the id: 7101 comes after 7254, 7151 after 7754, and the 6000-range
            // block is last.
            List<ColumnInfo> LColumnWidthsHAR = new List<ColumnInfo>();
            int iWC = -1;
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 51, "No."));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 1, "Property"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7001, "No of rooms"));            
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7002, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7004, "ADF pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7051, "No of LKDs"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7052, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7054, "ADF pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7102, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7104, "ADF pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7152, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7154, "ADF pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7202, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7204, "ADF pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7252, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7254, "ADF pass rooms %"));

            // The bedroom count column sits between the 7254 pair and the 7302 pair, although its
            // id is 7101.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7101, "No of Bedrooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7302, "ADF pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7304, "ADF pass rooms %"));

            // These three pairs follow the count-and-percentage pattern of the ADF columns: an id
            // ending in 2 for a count and one ending in 4 for its percentage.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7352, "NSL pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7354, "NSL pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7402, "NSL pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7404, "NSL pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7452, "NSL pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7454, "NSL pass rooms %"));

            // Twelve sunlight columns in pairs, covering all rooms, LKD rooms and bedrooms, first
            // for APSH and then for WPSH.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7502, "APSH pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7504, "APSH pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7552, "APSH pass LKD rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7554, "APSH pass LKD rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7602, "APSH pass Bedrooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7604, "APSH pass Bedrooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7652, "WPSH pass rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7654, "WPSH pass rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7702, "WPSH pass LKD rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7704, "WPSH pass LKD rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7752, "WPSH pass Bedrooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7754, "WPSH pass Bedrooms %"));

            // Three single count columns with no percentage partner, placed after the 7000-range
            // pairs.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7151, "No of rooms with at least 1 south facing window"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7201, "No of LKD rooms with at least 1 south facing window"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 7251, "No of Bedrooms with at least 1 south facing window"));

            // This block repeats the APSH and WPSH labels of the 7502 to 7754 block under
            // 6000-range ids, so both blocks become separate columns.
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6002, "APSH pass Rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6004, "APSH pass Rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6052, "APSH pass LKD Rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6054, "APSH pass LKD Rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6102, "APSH pass BedRooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6104, "APSH pass BedRooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6152, "WPSH pass Rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6154, "WPSH pass Rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6202, "WPSH pass LKD Rooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6204, "WPSH pass LKD Rooms %"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6252, "WPSH pass BedRooms"));
            LColumnWidthsHAR.Add(new ColumnInfo(++iWC, 6254, "WPSH pass BedRooms %"));


            // As in the detail table, the second argument is the id of the last column added, 6254
            // here.
            excelGenerator.CreateHeaderRow(LColumnWidthsHAR, 6254);
        }
    }
}
