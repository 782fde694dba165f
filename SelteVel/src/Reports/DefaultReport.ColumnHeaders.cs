/*
 * Builds the header row for each kind of report sheet. Each method fills an ordered list of
 * ColumnInfo entries and hands it to the shared excelGenerator in a single CreateHeaderRow call. A
 * counter starts at -1 and is pre-incremented, so the first ColumnInfo argument runs 0, 1, 2 in
 * the order of the Add calls, while the numeric keys jump around freely. The second argument of
 * each CreateHeaderRow call is the key of one column in that same list, usually the criteria or
 * result column. Only the VSC/APSH method takes a parameter, and only that method can mark columns
 * as hidden, which it does when SelfTest is set.
 */
using BridaNex;
using System;
using System.Collections.Generic;

namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Builds 44 columns, indexed 0 to 43, covering window and room VSC, APSH and WPSH results.
        /// showRoomApsh does not change which columns are added, because the room APSH and WPSH
        /// columns keyed 5000 to 5104 are always in the list. The flag only picks the key passed to
        /// CreateHeaderRow: 5104 when true and 1004 when false. The method is protected virtual, so
        /// a derived report can replace this layout.
        /// </summary>
        protected virtual void DefineVSCAPSHColumnHeaders(bool showRoomApsh)
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            // Starting at -1 makes the first ++index give 0, and each later Add gets one more.
            // Moving an Add line therefore changes its index and the index of every column after
            // it, while the keys stay the same.
            int index = -1;

            // Each ColumnInfo pairs a sheet position with a data key and a heading. The key, not
            // the heading, ties the column to its values, so several columns can share the heading
            // "Pr/Ex" or "Meets TALDETEC Criteria" as long as their keys differ.
            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 7, "Window Ref"));
            columns.Add(new ColumnInfo(++index, 8, "Window Attribute"));
            // Scenario is the eighth Add, so it gets index 7 even though its key is 51. Index
            // follows list order, not key size.
            columns.Add(new ColumnInfo(++index, 51, "Scenario"));
            columns.Add(new ColumnInfo(++index, 600, "VSC Existing"));
            columns.Add(new ColumnInfo(++index, 616, "Unique Window Index"));
            columns.Add(new ColumnInfo(++index, 602, "Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 604, "Meets TALDETEC Criteria"));
            // Window Orientation (key 9) and Window Area (key 11) come after the 600-series VSC
            // columns, at indexes 12 and 13. This again shows that list order, not key value,
            // decides placement.
            columns.Add(new ColumnInfo(++index, 9, "Window Orientation"));
            columns.Add(new ColumnInfo(++index, 11, "Window Area"));
            columns.Add(new ColumnInfo(++index, 617, "Use for Room VSC"));

            // The room-level VSC block takes indexes 15 to 17, straight after "Use for Room VSC"
            // at index 14.
            columns.Add(new ColumnInfo(++index, 609, "Room VSC Existing"));
            columns.Add(new ColumnInfo(++index, 611, "Room Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 612, "Room Meets TALDETEC Criteria"));

            // The window APSH and WPSH results each form a value, Pr/Ex and criteria triple whose
            // keys step by 2 (700, 702, 704 and 1000, 1002, 1004). 1004 is the key passed to
            // CreateHeaderRow when showRoomApsh is false.
            columns.Add(new ColumnInfo(++index, 700, "Win APSH"));
            columns.Add(new ColumnInfo(++index, 702, "Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 704, "Meets TALDETEC Criteria"));
            columns.Add(new ColumnInfo(++index, 1000, "Win WPSH"));
            columns.Add(new ColumnInfo(++index, 1002, "Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 1004, "Meets TALDETEC Criteria"));

            // The room triples (5000 and 5100 series) are added whatever showRoomApsh holds. 5104,
            // the last key of this block, is the key passed when the flag is true.
            columns.Add(new ColumnInfo(++index, 5000, "Room APSH"));
            columns.Add(new ColumnInfo(++index, 5002, "Room Annual Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 5004, "Meets TALDETEC Criteria"));
            columns.Add(new ColumnInfo(++index, 5100, "Room WPSH"));
            columns.Add(new ColumnInfo(++index, 5102, "Room Winter Pr/Ex"));
            columns.Add(new ColumnInfo(++index, 5104, "Meets TALDETEC Criteria"));

            // These are derived loss and pass/fail summaries. The window ones use 7xx and 10xx
            // keys, and the room block after them uses the matching 50xx and 51xx keys.
            columns.Add(new ColumnInfo(++index, 705, "Win APSH Loss"));
            columns.Add(new ColumnInfo(++index, 709, "Win APSH Passing Criteria"));
            columns.Add(new ColumnInfo(++index, 1009, "Win WPSH Passing Criteria"));
            columns.Add(new ColumnInfo(++index, 710, "Win Meets Both Criteria"));

            columns.Add(new ColumnInfo(++index, 5005, "Room Annual Lost"));
            columns.Add(new ColumnInfo(++index, 5009, "Room APSH Passing Criteria"));
            columns.Add(new ColumnInfo(++index, 5109, "Room WPSH Passing Criteria"));
            columns.Add(new ColumnInfo(++index, 5010, "Room Meets Both Criteria"));

            // The calculation metadata comes last: indexes 38 to 40 for VSC and 41 to 43 for APSH.
            columns.Add(new ColumnInfo(++index, 606, "VSC Calculation Date"));
            columns.Add(new ColumnInfo(++index, 607, "VSC Version"));
            columns.Add(new ColumnInfo(++index, 608, "VSC Method"));


            columns.Add(new ColumnInfo(++index, 706, "APSH Calculation Date"));
            columns.Add(new ColumnInfo(++index, 707, "APSH Version"));
            columns.Add(new ColumnInfo(++index, 708, "APSH Method"));
            // The ternary is the only place showRoomApsh is read. Both choices are keys already
            // present in the list.
            excelGenerator.CreateHeaderRow(columns, showRoomApsh ? 5104 : 1004);
            // When SelfTest is false, no columns are hidden here.
            if (SelfTest)
            {
                // The set holds data keys, not indexes; 51 is Scenario's key, while its index is
                // 7. It covers Scenario, every Pr/Ex ratio (602, 611, 702, 1002, 5002, 5102) and
                // the loss and passing-criteria columns (705, 709, 1009, 5005, 5009, 5109). The
                // criteria and "Meets Both Criteria" columns (710, 5010) are not listed, so they
                // stay visible.
                HashSet<int> columnsToHide = new HashSet<int>
                {
                    51,
                    602,
                    611,
                    702,
                    705, 709,
                    1002, 1009,
                    5002, 5005, 5009,
                    5102, 5109
                };
                excelGenerator.AddColumnsToHide(columnsToHide);
            }
        }

        /// <summary>
        /// Builds 37 columns, indexed 0 to 36, for the room-level zone results, and passes key 104,
        /// the "Meets Criteria" column at index 24. It takes no parameter and hides nothing, and
        /// because it is protected virtual a derived report can override it.
        /// </summary>
        protected virtual void DefineROLColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 51, "Scenario"));

            // Each zone first has an existing column (109 to 112), then a proposed and loss pair
            // added next to each other. Within each pair the loss key is the proposed key plus 4;
            // for example, Front Zone Proposed is 113 and Front Zone Loss is 117.
            columns.Add(new ColumnInfo(++index, 10, "Room Area"));
            columns.Add(new ColumnInfo(++index, 100, "Lit Area Existing/% of Room"));
            columns.Add(new ColumnInfo(++index, 109, "Front Zone Existing"));
            columns.Add(new ColumnInfo(++index, 110, "First Zone Existing"));
            columns.Add(new ColumnInfo(++index, 111, "Second Zone Existing"));
            columns.Add(new ColumnInfo(++index, 112, "Make Weight Zone Existing"));
            columns.Add(new ColumnInfo(++index, 101, "Lit Area Proposed/% of Room"));
            columns.Add(new ColumnInfo(++index, 105, "Lit Area Lost"));
            columns.Add(new ColumnInfo(++index, 113, "Front Zone Proposed"));
            columns.Add(new ColumnInfo(++index, 117, "Front Zone Loss"));
            columns.Add(new ColumnInfo(++index, 114, "First Zone Proposed"));
            columns.Add(new ColumnInfo(++index, 118, "First Zone Loss"));
            columns.Add(new ColumnInfo(++index, 115, "Second Zone Proposed"));
            columns.Add(new ColumnInfo(++index, 119, "Second Zone Loss"));
            columns.Add(new ColumnInfo(++index, 116, "Make Weight Zone Proposed"));
            columns.Add(new ColumnInfo(++index, 120, "Make Weight Zone Loss"));

            // The two EFZ Sq M / Sq Ft pairs share headings but have different keys (123/124 and
            // 125/126). Between them sit Meets Criteria (104) and key 52, at indexes 24 and 25.
            columns.Add(new ColumnInfo(++index, 123, "EFZ Sq M"));
            columns.Add(new ColumnInfo(++index, 124, "EFZ Sq Ft"));
            columns.Add(new ColumnInfo(++index, 104, "Meets Criteria"));
            columns.Add(new ColumnInfo(++index, 52, ""));
            columns.Add(new ColumnInfo(++index, 125, "EFZ Sq M"));
            columns.Add(new ColumnInfo(++index, 126, "EFZ Sq Ft"));
            columns.Add(new ColumnInfo(++index, 106, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 107, "Calculation Version"));
            columns.Add(new ColumnInfo(++index, 108, "Calculation Method"));

            // The percentage-of-room columns, keys 121 and 122, are placed after the calculation
            // metadata, at indexes 31 and 32.
            columns.Add(new ColumnInfo(++index, 121, "% of Room Existing"));
            columns.Add(new ColumnInfo(++index, 122, "% of Room Proposed"));

            // The four factored-loss columns, keys 127 to 130, take the last indexes, 33 to 36.
            columns.Add(new ColumnInfo(++index, 127, "FrontZoneLossFactored"));
            columns.Add(new ColumnInfo(++index, 128, "FirstZoneLossFactored"));
            columns.Add(new ColumnInfo(++index, 129, "SecondZoneLossFactored"));
            columns.Add(new ColumnInfo(++index, 130, "MakeWeightZoneLossFactored"));

            // 104 is the key of the Meets Criteria column added above at index 24.
            excelGenerator.CreateHeaderRow(columns, 104);
        }

        /// <summary>
        /// Builds 13 window-level columns. It includes Window Ref and Window Orientation but not
        /// Window Attribute, and it passes key 1604, "Proposed Rating", at index 9.
        /// </summary>
        private void DefineSEColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 7, "Window Ref"));
            columns.Add(new ColumnInfo(++index, 9, "Window Orientation"));

            columns.Add(new ColumnInfo(++index, 1600, "SE Existing"));
            columns.Add(new ColumnInfo(++index, 1601, "SE Proposed"));
            columns.Add(new ColumnInfo(++index, 1604, "Proposed Rating"));
            columns.Add(new ColumnInfo(++index, 1606, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1607, "Calculation Version"));
            columns.Add(new ColumnInfo(++index, 1608, "Calculation Method"));

            excelGenerator.CreateHeaderRow(columns, 1604);
        }

        /// <summary>
        /// Builds 23 columns and passes key 1910, the "Meets Critetia" column at index 13.
        /// </summary>
        private void DefineDI_BREEAMColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            // Key 10 is headed "Area m2" here but "Room Area" or "Room Area m2" in other methods.
            // The same key therefore carries different headings across sheets.
            columns.Add(new ColumnInfo(++index, 10, "Area m2"));

            // Keys run from 1902 to 1920, but the metadata keys 1911 to 1913 are added after 1915
            // to 1920. This puts them at the last three indexes, 20 to 22.
            columns.Add(new ColumnInfo(++index, 1902, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1904, "Req Lux Achieved Hours"));
            columns.Add(new ColumnInfo(++index, 1905, "WLP Achieved Hours"));
            columns.Add(new ColumnInfo(++index, 1906, "Req Lux"));
            columns.Add(new ColumnInfo(++index, 1907, "Req Lux Min"));
            columns.Add(new ColumnInfo(++index, 1908, "Req % of Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1909, "Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1910, "Meets Critetia"));
            columns.Add(new ColumnInfo(++index, 1915, "Avg Annual Lux"));
            columns.Add(new ColumnInfo(++index, 1916, "Percent Of Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1917, "Avg Achieved Hour"));
            columns.Add(new ColumnInfo(++index, 1918, "Percent Of Area Meeting Achieved Hour"));
            columns.Add(new ColumnInfo(++index, 1919, "Avg WLP Achieved Hour"));
            columns.Add(new ColumnInfo(++index, 1920, "Percent Of Area Meeting WLP Achieved Hour"));

            columns.Add(new ColumnInfo(++index, 1911, "DI Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1912, "DI Version"));
            columns.Add(new ColumnInfo(++index, 1913, "DI Method"));

            excelGenerator.CreateHeaderRow(columns, 1910);
        }

        /// <summary>
        /// Builds 18 columns and passes 1316 at index 14. Compared with
        /// DefineSDA_EN17037ColumnHeaders it leaves out the Lux Min columns 1306, 1307, 1312 and
        /// 1313. Unlike that method it is protected rather than private, though not virtual.
        /// </summary>
        protected void DefineSDA_BS_EN17037ColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Area m2"));

            columns.Add(new ColumnInfo(++index, 1302, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1321, "Median Lux"));
            columns.Add(new ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1310, "Req Lux"));
            columns.Add(new ColumnInfo(++index, 1311, "Req % of Effective Area"));
            columns.Add(new ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1315, "Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1316, "Meets Critetia"));

            columns.Add(new ColumnInfo(++index, 1317, "SDA Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1318, "SDA Version"));
            columns.Add(new ColumnInfo(++index, 1319, "SDA Method"));


            excelGenerator.CreateHeaderRow(columns, 1316);
        }

        /// <summary>
        /// Builds 22 columns, which are those of the BS variant plus the four Lux Min columns 1306,
        /// 1307, 1312 and 1313 placed after their plain counterparts. This shifts key 1316 to index
        /// 18.
        /// </summary>
        private void DefineSDA_EN17037ColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Area m2"));

            columns.Add(new ColumnInfo(++index, 1302, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1321, "Median Lux"));
            columns.Add(new ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1306, "Area Meeting Req Lux Min"));
            columns.Add(new ColumnInfo(++index, 1307, "% of Area Meeting Req Lux Min"));
            columns.Add(new ColumnInfo(++index, 1310, "Req Lux"));
            columns.Add(new ColumnInfo(++index, 1311, "Req % of Effective Area"));
            columns.Add(new ColumnInfo(++index, 1312, "Req Lux Min"));
            columns.Add(new ColumnInfo(++index, 1313, "Req % of Effective Area Min"));
            columns.Add(new ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1315, "Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1316, "Meets Critetia"));

            columns.Add(new ColumnInfo(++index, 1317, "SDA Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1318, "SDA Version"));
            columns.Add(new ColumnInfo(++index, 1319, "SDA Method"));


            excelGenerator.CreateHeaderRow(columns, 1316);
        }

        /// <summary>
        /// Builds 19 columns. It adds Avg Lux (1309) and 1313 but has no Median Lux or 1312. Key
        /// 1316 is headed "Achieved Credit" here instead of a criteria heading, and it is passed at
        /// index 15.
        /// </summary>
        private void DefineSDA_LEEDColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Area m2"));

            columns.Add(new ColumnInfo(++index, 1302, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1309, "Avg Lux"));
            columns.Add(new ColumnInfo(++index, 1310, "Req Lux"));
            columns.Add(new ColumnInfo(++index, 1311, "Req % of Effective Area"));
            columns.Add(new ColumnInfo(++index, 1313, "Req % of Effective Area Min"));
            columns.Add(new ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1315, "Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1316, "Achieved Credit"));

            columns.Add(new ColumnInfo(++index, 1317, "SDA Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1318, "SDA Version"));
            columns.Add(new ColumnInfo(++index, 1319, "SDA Method"));


            excelGenerator.CreateHeaderRow(columns, 1316);
        }

        /// <summary>
        /// Builds the same column set as the LEED layout minus 1313, for 18 columns. Key 1316 is
        /// back under a criteria heading and is passed at index 14.
        /// </summary>
        private void DefineSDA_EFAColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Area m2"));

            columns.Add(new ColumnInfo(++index, 1302, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            columns.Add(new ColumnInfo(++index, 1309, "Avg Lux"));
            columns.Add(new ColumnInfo(++index, 1310, "Req Lux"));
            columns.Add(new ColumnInfo(++index, 1311, "Req % of Effective Area"));
            columns.Add(new ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1315, "Daylight Hours"));
            columns.Add(new ColumnInfo(++index, 1316, "Meets Criteria"));

            columns.Add(new ColumnInfo(++index, 1317, "SDA Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1318, "SDA Version"));
            columns.Add(new ColumnInfo(++index, 1319, "SDA Method"));


            excelGenerator.CreateHeaderRow(columns, 1316);
        }

        /// <summary>
        /// Builds 15 columns and passes key 1404 at index 11. The effective-area keys 1411 and 1412
        /// are added before the requirement keys 1409, 1410 and 1413, so index order does not
        /// follow key order.
        /// </summary>
        private void DefineASEColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Room Area m2"));

            columns.Add(new ColumnInfo(++index, 1411, "Effective Area"));
            // 1413 follows the two requirement columns, so its requirement sits next to Meets
            // Criteria rather than next to the 1412 value it relates to by heading.
            columns.Add(new ColumnInfo(++index, 1412, "ASE Pr % of Area"));

            columns.Add(new ColumnInfo(++index, 1409, "ASE Req Lux"));
            columns.Add(new ColumnInfo(++index, 1410, "ASE Hour Per Year"));        
            columns.Add(new ColumnInfo(++index, 1413, "Req % of Effective Area (<=)"));
            columns.Add(new ColumnInfo(++index, 1404, "Meets Criteria"));

            columns.Add(new ColumnInfo(++index, 1406, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1407, "Calculation Version"));
            columns.Add(new ColumnInfo(++index, 1408, "Calculation Method"));

            excelGenerator.CreateHeaderRow(columns, 1404);
        }

        /// <summary>
        /// Builds 19 columns and passes key 1704, "Meets Criteria", at index 15. The result keys
        /// are added out of numeric order: 1717 and 1713 come before 1718, then 1712 and 1710.
        /// </summary>
        private void DefineUDI_EFAColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 10, "Room Area"));

            columns.Add(new ColumnInfo(++index, 1709, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1717, "Avg UDIa"));
            columns.Add(new ColumnInfo(++index, 1713, "Min UDIa"));   
            columns.Add(new ColumnInfo(++index, 1718, "Space % below Req % of Hours"));
            columns.Add(new ColumnInfo(++index, 1712, "Req Lux Min"));
            columns.Add(new ColumnInfo(++index, 1710, "Req Lux Max"));
            columns.Add(new ColumnInfo(++index, 1715, "Req Avg UDIa"));
            columns.Add(new ColumnInfo(++index, 1716, "Req % of Hours"));
            columns.Add(new ColumnInfo(++index, 1714, "Daylight Hours"));          
            columns.Add(new ColumnInfo(++index, 1704, "Meets Criteria"));         

            columns.Add(new ColumnInfo(++index, 1706, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1707, "Version"));
            columns.Add(new ColumnInfo(++index, 1708, "Method"));

            excelGenerator.CreateHeaderRow(columns, 1704);
        }

        /// <summary>
        /// Builds 18 columns and passes key 1513 at index 14. Here Property Type and Room Use come
        /// before Room Attribute, so Room Attribute has index 4 instead of the index 2 it has in
        /// the other layouts.
        /// </summary>
        private void DefineViewColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 10, "Room Area"));

            // Each requirement column is followed by its achieved value: 1509 with 1505, 1510 with
            // 1506, and 1512 with 1508.
            columns.Add(new ColumnInfo(++index, 1501, "Effective Area"));
            columns.Add(new ColumnInfo(++index, 1502, "Level Of Recommendation"));
            columns.Add(new ColumnInfo(++index, 1509, "Req Horizontal Sight Angle"));
            columns.Add(new ColumnInfo(++index, 1505, "% Achieved Hz Angle"));
            columns.Add(new ColumnInfo(++index, 1510, "Req Outside Dist Of View"));
            columns.Add(new ColumnInfo(++index, 1506, "% Achieved Distance"));
            columns.Add(new ColumnInfo(++index, 1512, "Req Layers Seen"));
            columns.Add(new ColumnInfo(++index, 1508, "Layer Seen %"));
            columns.Add(new ColumnInfo(++index, 1513, "Percent Of Area Meeting Criteria"));
            columns.Add(new ColumnInfo(++index, 1516, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1517, "Calculation Version"));
            columns.Add(new ColumnInfo(++index, 1518, "Calculation Method"));

            excelGenerator.CreateHeaderRow(columns, 1513);
        }

        /// <summary>
        /// Builds 16 columns with the same first six as DefineViewColumnHeaders. It drops Level Of
        /// Recommendation and the distance pair, and adds 1514 and 1515. It passes 1515, "Meets
        /// Criteria", at index 12 instead of 1513.
        /// </summary>
        private void DefineView_BREEAMColumnHeaders()
        {
            List<ColumnInfo> columns = new List<ColumnInfo>();
            int index = -1;

            columns.Add(new ColumnInfo(++index, 2, "Floor Ref"));
            columns.Add(new ColumnInfo(++index, 3, "Room Ref"));
            columns.Add(new ColumnInfo(++index, 5, "Property Type"));
            columns.Add(new ColumnInfo(++index, 6, "Room Use"));
            columns.Add(new ColumnInfo(++index, 4, "Room Attribute"));
            columns.Add(new ColumnInfo(++index, 10, "Room Area"));

            columns.Add(new ColumnInfo(++index, 1501, "Effective Area"));            
            columns.Add(new ColumnInfo(++index, 1509, "Req Horizontal Sight Angle"));
            columns.Add(new ColumnInfo(++index, 1505, "% Achieved Hz Angle"));            
            columns.Add(new ColumnInfo(++index, 1512, "Req Layers Seen"));
            columns.Add(new ColumnInfo(++index, 1508, "Layer Seen %"));
            columns.Add(new ColumnInfo(++index, 1514, "Req % of Area Meeting Criteria"));
            columns.Add(new ColumnInfo(++index, 1515, "Meets Criteria"));
            columns.Add(new ColumnInfo(++index, 1516, "Calculation Date"));
            columns.Add(new ColumnInfo(++index, 1517, "Calculation Version"));
            columns.Add(new ColumnInfo(++index, 1518, "Calculation Method"));

            excelGenerator.CreateHeaderRow(columns, 1515);
        }
    }
}
