/*
 * Builds the ordered column layouts for tabular reports, one method per report kind and per named
 * standard, each returning a new list of BridaNex.ColumnInfo entries. Each method that builds its
 * own list starts a counter at -1 and pre-increments it on every Add. The first argument therefore
 * runs 0, 1, 2 and matches the entry's place in the list, while the second is a fixed number
 * written by hand and the third is the label text. The class has no fields, so the methods share
 * no state and can be called in any order and any number of times. The EN17037 methods for sun
 * exposure, glare, view and point-in-time results forward to their BS EN17037 counterparts, so
 * each of those pairs yields equal layouts.
 */
using System;
using System.Collections.Generic;

namespace SelteVel.Reports.Columns
{
    /// <summary>
    /// Nothing is cached: every call rebuilds its list from scratch, so a caller may reorder, trim
    /// or extend a returned list without changing what the next call returns. Labels and numbers
    /// repeat across methods but do not line up one to one; for example, number 1 is labelled
    /// "Building Ref" in every method except GetPartOHeaders, where the same number is labelled
    /// "Unit".
    /// </summary>
    public class ReportColumns
    {
        /// <summary>
        /// Returns 22 columns at positions 0 to 21. The second number does not follow the position:
        /// "Room Area" lands at position 6 with number 10, and "Existing %" at position 9 carries
        /// 121 while "Total Area Lost" at position 11 carries 105. Code that reads cells must
        /// choose to key on the number or on the position, never assume one from the other.
        /// </summary>
        public List<BridaNex.ColumnInfo> GetROLHeader() 
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            // Starting at -1 with the pre-increment gives the first Add position 0. Starting at 0
            // would shift every position up by one, and switching to index++ would give the first
            // entry -1.
            int index = -1;

            // The first six entries, numbered 1 to 6, open most of the room layouts in this class
            // in this same order, which keeps positions 0 to 5 equal across them.
            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            // Numbered 10 but placed at position 6, because numbers 7 to 9, which other methods
            // label as window columns, are left out of this list.
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 100, "Lit Area Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 101, "Lit Area Pr"));
            // Numbers 121 and 122 sit between 101 and 105 in list order, so numbers inside this
            // block do not rise with position.
            headers.Add(new BridaNex.ColumnInfo(++index, 121, "Existing %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 122, "Proposed %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 105, "Total Area Lost"));
            headers.Add(new BridaNex.ColumnInfo(++index, 117, "Front Loss"));
            headers.Add(new BridaNex.ColumnInfo(++index, 118, "First Loss"));
            headers.Add(new BridaNex.ColumnInfo(++index, 119, "Second Loss"));
            headers.Add(new BridaNex.ColumnInfo(++index, 120, "MKWT Loss"));
            // The label contains a superscript two character, so any output that writes labels
            // needs an encoding able to represent it.
            headers.Add(new BridaNex.ColumnInfo(++index, 123, "EFZ m²"));
            headers.Add(new BridaNex.ColumnInfo(++index, 124, "EFZ SqFt"));
            headers.Add(new BridaNex.ColumnInfo(++index, 104, "Meets Criteria"));
            // The closing date, version and method columns use 106 to 108 here; the same three
            // labels end many other layouts, each with that layout's own numbers, such as 606 to
            // 608 or 1317 to 1319.
            headers.Add(new BridaNex.ColumnInfo(++index, 106, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 107, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 108, "Method"));
           
            // The caller gets the list object itself and this class keeps no reference to it, so
            // edits made by the caller affect only that list.
            return headers; 

        }
        /// <summary>
        /// Returns 16 window-level columns. "Window Ref" (7) and "Window Attribute" (8) follow the
        /// room columns at positions 6 and 7, but "Window Orientation" (9) is placed at position
        /// 12, after the criteria column. GetAPSHHeader puts it at position 8, so the two window
        /// layouts share positions only up to 7.
        /// </summary>
        public List<BridaNex.ColumnInfo> GetVSCHeader()
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 8, "Window Attribute"));
            // The numbers here are 600, 601, 602 and 604, followed by 606 to 608 for the closing
            // columns; no entry uses 603 or 605.
            headers.Add(new BridaNex.ColumnInfo(++index, 600, "VSC Existing"));
            headers.Add(new BridaNex.ColumnInfo(++index, 601, "VSC Proposed"));
            // The "Pr/Ex" label also appears in the APSH, DD, ADF and amenity layouts with other
            // numbers, so the label alone does not identify a column across layouts.
            headers.Add(new BridaNex.ColumnInfo(++index, 602, "Pr/Ex"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 604, "Meets TALDETEC Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 9, "Window Orientation"));
            headers.Add(new BridaNex.ColumnInfo(++index, 606, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 607, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 608, "Method"));

            return headers;

        }
        /// <summary>
        /// Returns 36 columns at positions 0 to 35, the longest list here. Window identity fills
        /// positions 0 to 8, window annual results 9 to 12, window winter results 13 to 16, room
        /// annual 17 to 19 and room winter 20 to 22. Date, version and method sit at 23 to 25, and
        /// ten summary columns follow at 26 to 35, so code that takes the last three entries as
        /// date, version and method would read room criteria instead.
        /// </summary>
        public List<BridaNex.ColumnInfo> GetAPSHHeader()
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 8, "Window Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 9, "Window Orientation"));
            // Window annual results use 700, 701, 702 and 704 at positions 9 to 12.
            headers.Add(new BridaNex.ColumnInfo(++index, 700, "Annual Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 701, "Annual Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 702, "Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 704, "Meets TALDETEC Criteria"));
            // Window winter results use 1000 and 1001 at positions 13 and 14, and their ratio and
            // criteria follow as 1002 and 1004.
            headers.Add(new BridaNex.ColumnInfo(++index, 1000, "Winter Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1001, "Winter Pr"));
            // The heading "Pr/Ex" and "Meets TALDETEC Criteria" appear more than once in this layout.
            // Each occurrence is told apart by its field code, not by its label, so lookups by
            // label alone cannot single out one column.
            headers.Add(new BridaNex.ColumnInfo(++index, 1002, "Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1004, "Meets TALDETEC Criteria"));
            // Room annual results take positions 17 to 19 with 5000, 5001 and 5004. The room
            // annual ratio is not in this group; it appears later as "Room Annual Pr/Ex" with
            // number 5002 at position 30.
            headers.Add(new BridaNex.ColumnInfo(++index, 5000, "Room Ann Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5001, "Room Ann Pr"));
            // This is the third of four entries labelled "Meets TALDETEC Criteria" in this list,
            // numbered 704, 1004, 5004 and 5104.
            headers.Add(new BridaNex.ColumnInfo(++index, 5004, "Meets TALDETEC Criteria"));
            // Room winter results use 5100, 5101 and 5104 at positions 20 to 22, and their ratio,
            // 5102, appears later at position 33.
            headers.Add(new BridaNex.ColumnInfo(++index, 5100, "Room Win Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5101, "Room Win Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5104, "Meets TALDETEC Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 706, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 707, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 708, "Method"));
            
            // These four window summary columns, at positions 26 to 29, mix numbers from the
            // annual block (705, 709, 710) and the winter block (1009).
            headers.Add(new BridaNex.ColumnInfo(++index, 705, "Window Annual Loss"));
            headers.Add(new BridaNex.ColumnInfo(++index, 709, "Window Annual Passing Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1009, "Window Winter Passing Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 710, "Meets Both Window Criteria"));

            // Room summary columns fill positions 30 to 35, ending with "Meets Both Room Criteria"
            // (5010), so the list ends on a criteria column rather than on "Method".
            headers.Add(new BridaNex.ColumnInfo(++index, 5002, "Room Annual Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5005, "Room Annual Loss"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5009, "Room Annual Passing Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5102, "Room Winter Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5109, "Room Winter Passing Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5010, "Meets Both Room Criteria"));
            
            return headers;

        }
        /// <summary>
        /// Returns 16 columns. Positions 0 to 6 match GetROLHeader, then results come from the 200
        /// block: "Existing %" (209) and "Proposed %" (210) at positions 9 and 10 come before
        /// "Pr/Ex" (202) at 11. The labels "Lit Area Ex", "Lit Area Pr", "Existing %" and "Proposed
        /// %" also occur in GetROLHeader and GetAMENITYHeader, but with numbers from the 100 and
        /// 300 blocks, so only the number tells these columns apart across layouts.
        /// </summary>
        public List<BridaNex.ColumnInfo> GetDDHeader()
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 200, "Lit Area Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 201, "Lit Area Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 209, "Existing %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 210, "Proposed %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 202, "Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 204, "Meets TALDETEC Criteria"));

            headers.Add(new BridaNex.ColumnInfo(++index, 206, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 207, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 208, "Method"));
            

            return headers;

        }
        /// <summary>
        /// Returns 33 columns. Of the window columns it has only "Window Ref" (7), at position 6,
        /// and the label "Method" appears twice: 413 at position 22 and 408 at position 32. A
        /// lookup by label finds two candidates, and only the number separates them. "Ceiling
        /// Height" (418) sits between "Version" and the final "Method".
        /// </summary>
        public List<BridaNex.ColumnInfo> GetADFHeader()
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Ref"));
            // The values at positions 7 to 13 carry 429, 431, 432, 433, 409, 410 and 434, so their
            // numbers do not rise with position.
            headers.Add(new BridaNex.ColumnInfo(++index, 429, "Glass Transmittance"));
            headers.Add(new BridaNex.ColumnInfo(++index, 431, "Glazed Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 432, "Clear Sky Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 433, "Clear Sky Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 409, "Room Surface Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 410, "Average Surface Reflectance"));
            headers.Add(new BridaNex.ColumnInfo(++index, 434, "Below Working Plane Factor"));

            // The results at positions 14 to 18 run 400, 401, 403, 402, 404, so "Reqd Val" (403)
            // comes before "Pr/Ex" (402).
            headers.Add(new BridaNex.ColumnInfo(++index, 400, "ADF Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 401, "ADF Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 403, "Reqd Val"));
            headers.Add(new BridaNex.ColumnInfo(++index, 402, "Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 404, "Meets TALDETEC Criteria"));
            // Number 51 at position 19 also appears in GetPointInTimeHeaders_BS_EN17037 with the
            // label "% of area > Target Lux", so a number is unique only inside one list, not
            // across the class.
            headers.Add(new BridaNex.ColumnInfo(++index, 51, ""));
            headers.Add(new BridaNex.ColumnInfo(++index, 411, "SC Existing"));
            headers.Add(new BridaNex.ColumnInfo(++index, 412, "SC Proposed"));
            headers.Add(new BridaNex.ColumnInfo(++index, 413, "Method"));
            headers.Add(new BridaNex.ColumnInfo(++index, 414, "Floor Reflectance"));
            headers.Add(new BridaNex.ColumnInfo(++index, 415, "Ceiling Reflectance"));
            headers.Add(new BridaNex.ColumnInfo(++index, 416, "Wall Reflectance"));
            headers.Add(new BridaNex.ColumnInfo(++index, 417, "Area Weighted"));
            headers.Add(new BridaNex.ColumnInfo(++index, 421, "Exclude window for Area Weighted TALDETEC"));
            headers.Add(new BridaNex.ColumnInfo(++index, 430, "Maintenance Factor"));
            headers.Add(new BridaNex.ColumnInfo(++index, 406, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 407, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 418, "Ceiling Height"));
            headers.Add(new BridaNex.ColumnInfo(++index, 408, "Method"));

            return headers;

        }
        /// <summary>
        /// Returns 13 columns and has no "Room Attribute", "Property Type" or "Room Use" entries.
        /// "Amenity Ref" reuses number 3 and "Amenity Area" reuses number 10, which carry room
        /// labels elsewhere, and the area lands at position 3 instead of the position 6 used by the
        /// room layouts. Results from the 300 block take positions 4 to 9, and date, version and
        /// method take 10 to 12.
        /// </summary>
        public List<BridaNex.ColumnInfo> GetAMENITYHeader()
        {
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Amenity Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Amenity Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 300, "Lit Area Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 301, "Lit Area Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 309, "Existing %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 310, "Proposed %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 302, "Pr/Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 304, "Meets TALDETEC Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 306, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 307, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 308, "Method"));

            return headers;

        }

        // BS EN 17037 headers
        
        public List<BridaNex.ColumnInfo> GetDFHeaders_BS_EN17037()
        {
            // Returns 18 columns: the seven room columns, then results from the 1100 block.
            // GetDFHeaders_EN17037 has the same 18 entries in the same order plus four more, so
            // shared numbers sit at other positions there. For example, "ADF Req." (1120) is at
            // position 11 here and at 13 in that list.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1123, "Effective Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1140, "Median DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1101, "Area Meeting Req DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1134, "% of Area Meeting Req DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1120, "ADF Req."));
            headers.Add(new BridaNex.ColumnInfo(++index, 1132, "Req % of Effective Area"));
            // This label ends with a space, here and in the EN17037 list, so any exact comparison
            // of label text must include that space.
            headers.Add(new BridaNex.ColumnInfo(++index, 1122, "Median Diffuse Horizontal Illuminance "));

            // Number 1104, "Meets Criteria", is at position 14 here; GetDFHeaders_BREEAM uses the
            // same number and label at position 25.
            headers.Add(new BridaNex.ColumnInfo(++index, 1104, "Meets Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1106, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1107, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1108, "Method"));
           
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetSDAHeaders_BS_EN17037()
        {
            // Returns 19 columns from the 1300 block after the room columns and "Effective Area"
            // (1302).
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1302, "Effective Area"));

            // "Median Lux" (1321) sits at position 8, ahead of 1303 to 1319, because list order is
            // set by the Add calls and not by the numbers.
            headers.Add(new BridaNex.ColumnInfo(++index, 1321, "Median Lux"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1310, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1311, "Req % of Space"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1314, "Req % of Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1315, "Occupied Hours"));
            // Number 1316 is labelled "Test" here, "Meets Criteria" in GetSDAHeaders_EN17037 and
            // GetSDAHeaders_EFA, and "Achieved Credit" in GetSDAHeaders_LEED. The text shown for
            // that number depends on which method built the list.
            headers.Add(new BridaNex.ColumnInfo(++index, 1316, "Test"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1317, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1318, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1319, "Method"));
            
            return headers;

        }
        public List<BridaNex.ColumnInfo> GetSEHeaders_BS_EN17037()
        {
            // Returns 14 window-level columns and is also what GetSEHeaders_EN17037 returns. It
            // has "Window Ref" (7) and "Window Orientation" (9) but no "Window Attribute" (8), so
            // results start at position 8.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 9, "Window Orientation"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1600, "Existing SE (Hours)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1601, "Proposed SE (Hours)"));
            // "Rating" (1604) at position 10 has no counterpart in GetSEHeaders_BREEAM, which
            // instead adds "Target Hours" (1603) and "Meets Criteria" (1609). That pushes the date
            // columns from positions 11 to 13 here to 12 to 14 there.
            headers.Add(new BridaNex.ColumnInfo(++index, 1604, "Rating"));                                    
            headers.Add(new BridaNex.ColumnInfo(++index, 1606, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1607, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1608, "Method"));

            return headers;

        }
        public List<BridaNex.ColumnInfo> GetSGAHeaders_BS_EN17037()
        {
            // Returns 15 room-level columns and is also what GetSGAHeaders_EN17037 returns.
            // Results start with "Total Views" (1810) at position 6, and the date, version and
            // method columns carry 1802 to 1804, lower numbers than the results at positions 6 to
            // 11 before them.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1810, "Total Views"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1800, "SGA % of Views"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1809, "Avg % of Hours > Target DGP"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1805, "Target DGP"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1806, "Target Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1807, "Occupied Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1802, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1803, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1804, "Method"));
            
            return headers;
        }

        public List<BridaNex.ColumnInfo> GetViewHeaders_BS_EN17037()
        {
            // Returns 23 columns and is also what GetViewHeaders_EN17037 returns. The closing
            // labels are "Calculation Version" and "Calculation Method", not the "Version" and
            // "Method" used by most other layouts, so matching those columns by label needs the
            // longer text.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));            
            // "Property Type" (5) is placed at position 3 and "Room Attribute" (4) at position 4,
            // the reverse of most room layouts here. Code that reads room columns at fixed offsets
            // cannot reuse those offsets for this list or for GetViewHeaders_BREEAM.
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));            

            headers.Add(new BridaNex.ColumnInfo(++index, 1501, "Effective Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1503, "Room Depth"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1504, "Sum of Window Dimensions"));
            // "Level Of Recommendation" (1502) at position 10 has no entry in
            // GetViewHeaders_BREEAM, so every later shared column sits one or more places further
            // along here.
            headers.Add(new BridaNex.ColumnInfo(++index, 1502, "Level Of Recommendation"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1509, "Req Horizontal Sight Angle"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1505, "% Achieved Hz Angle"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1510, "Req Outside Dist Of View"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1506, "% Achieved Distance"));
            // "Req Layers Seen" appears twice in this list, as 1512 at position 15 and 1511 at
            // position 18, and "Layer Seen %" likewise as 1508 at 16 and 1507 at 19. Only the
            // number tells each pair apart.
            headers.Add(new BridaNex.ColumnInfo(++index, 1512, "Req Layers Seen"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1508, "Layer Seen %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1513, "% Achieving all Three Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1511, "Req Layers Seen"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1507, "Layer Seen %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1516, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1517, "Calculation Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1518, "Calculation Method"));
            
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetPointInTimeHeaders_BS_EN17037()
        {
            // Returns 8 columns, the shortest list here, and is also what
            // GetPointInTimeHeaders_EN17037 returns. It has no "Room Attribute" or "Room Use",
            // labels number 10 "Area", uses 51 to 53 for its results and has no date, version or
            // method columns.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;


            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 51, "% of area > Target Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 52, "Avg Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 53, "Req Lux"));
            
            return headers;

        }

        // EN17037 headers

        public List<BridaNex.ColumnInfo> GetDFHeaders_EN17037()
        {
            // Returns 22 columns: the 18 entries of GetDFHeaders_BS_EN17037 in the same order,
            // with two pairs inserted. 1138 and 1136 go in at positions 11 and 12, and 1121 and
            // 1139 at 15 and 16. Shared entries after the first insert move by two and after the
            // second by four: "Median Diffuse Horizontal Illuminance " is at position 13 in the BS
            // list and at 17 here.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1123, "Effective Area"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1140, "Median DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1101, "Area Meeting Req DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1134, "% of Area Meeting Req DF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1138, "Area Meeting Req DF Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1136, "% of Area Meeting Req DF Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1120, "ADF Req."));
            headers.Add(new BridaNex.ColumnInfo(++index, 1132, "Req % of Effective Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1121, "ADF Req. Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1139, "Req % of Effective Area Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1122, "Median Diffuse Horizontal Illuminance "));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1104, "Meets Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1106, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1107, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1108, "Method"));

            return headers;

        }
        
        public List<BridaNex.ColumnInfo> GetSDAHeaders_EN17037()
        {
            // Returns 23 columns: the 19 entries of GetSDAHeaders_BS_EN17037 with 1306 and 1307
            // inserted at positions 11 and 12 and 1312 and 1313 at 15 and 16, and with 1316
            // labelled "Meets Criteria". GetSDAHeaders_BREEAM matches this list position by
            // position except at 19, where it has 1322.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1302, "Effective Area"));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1321, "Median Lux"));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1306, "Area Meeting Req Lux Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1307, "% of Area Meeting Req Lux Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1310, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1311, "Req % of Space"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1312, "Min Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1313, "Req % of Space Min Lux"));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1314, "Req % of Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1315, "Occupied Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1316, "Meets Criteria"));
            
            headers.Add(new BridaNex.ColumnInfo(++index, 1317, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1318, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1319, "Method"));
            
            return headers;

        }
        
        public List<BridaNex.ColumnInfo> GetSEHeaders_EN17037()
        {
            // The list returned is the one the BS EN17037 method builds on this call, so any edit
            // there changes both layouts; for the two to differ, this method needs its own list.
            return GetSEHeaders_BS_EN17037(); // Same as BS EN 17037
        }
        
        public List<BridaNex.ColumnInfo> GetSGAHeaders_EN17037()
        {
            // Each call still gets a separate list, since the called method builds a new one every
            // time, even though both names produce the same entries.
            return GetSGAHeaders_BS_EN17037(); // Same as BS EN 17037
        }
        
        public List<BridaNex.ColumnInfo> GetViewHeaders_EN17037()
        {
            // The layout returned keeps the BS EN17037 view quirks: "Property Type" before "Room
            // Attribute", two "Req Layers Seen" entries and the "Calculation Version" and
            // "Calculation Method" labels.
            return GetViewHeaders_BS_EN17037(); // Same as BS EN 17037
        }
        
        public List<BridaNex.ColumnInfo> GetPointInTimeHeaders_EN17037()
        {
            // The point-in-time layout returned has 8 columns and no date, version or method
            // columns.
            return GetPointInTimeHeaders_BS_EN17037(); // Same as BS EN 17037
        }
        // TALDETEC headers

        public List<BridaNex.ColumnInfo> GetDFHeaders_BREEAM()
        {
            // Returns 32 columns. Existing results at positions 8 to 14 and proposed results at 15
            // to 21 follow the same order: min, max, average, area meeting the target, percent of
            // area, uniformity, and min over required. The numbers are not a fixed offset apart:
            // the existing min, 1110, pairs with 1114, while the max, 1142, pairs with 1143, so
            // one number cannot be derived from the other.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1123, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1110, "Min DF Existing"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1142, "Max DF Existing"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1109, "Avg DF Existing"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1100, "Ex Area that meets Target ADF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1133, "% of Ex Area that meets Target ADF"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1111, "Uniformity Ex"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1112, "Min DF Ex / ADF Req."));

            headers.Add(new BridaNex.ColumnInfo(++index, 1114, "Min DF Proposed"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1143, "Max DF Proposed"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1113, "Avg DF Proposed"));

            // Numbers 1101 and 1134 are labelled "Area Meeting Req DF" and "% of Area Meeting Req
            // DF" in the BS EN17037 and EN17037 lists; here the same numbers carry proposed-area
            // labels.
            headers.Add(new BridaNex.ColumnInfo(++index, 1101, "Pr Area that meets Target ADF"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1134, "% of Pr Area that meets Target ADF"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1115, "Uniformity Pr"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1116, "Min DF Pr / ADF Req."));
            
            // 1118 is placed before 1117 at positions 22 and 23.
            headers.Add(new BridaNex.ColumnInfo(++index, 1118, "Meets View Of Sky"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1117, "Meets Room Depth"));
            
            // "ADF Req." here is number 1103 at position 24, while the BS EN17037 and EN17037 DF
            // lists use 1120 for the same label.
            headers.Add(new BridaNex.ColumnInfo(++index, 1103, "ADF Req."));
            headers.Add(new BridaNex.ColumnInfo(++index, 1104, "Meets Criteria"));

            // The three room depth entries, 1124, 1119 and 1141, take positions 26 to 28, just
            // before the closing date, version and method columns at 29 to 31.
            headers.Add(new BridaNex.ColumnInfo(++index, 1124, "Current Room Depth"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1119, "Max Room Depth"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1141, "Max Room Depth Comment"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1106, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1107, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1108, "Method"));
            
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetDIHeaders_BREEAM()
        {
            // Returns 25 columns. "Effective Area" is numbered 1902 here, while the other families
            // use 1123, 1302, 1411, 1501 and 1709 for that label. The list does not end with
            // "Method": "Offset From Perimeter" (1914) follows it at position 24.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1902, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1904, "Req Lux Achieved Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1905, "WLP Achieved Hours"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1906, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1907, "WLP Req Lux"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1908, "Req Hours Per Year"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1909, "Daylight Hours"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1910, "Meets Criteria"));

            // The six summary columns, 1915 to 1920 at positions 15 to 20, come after "Meets
            // Criteria" (1910) at position 14.
            headers.Add(new BridaNex.ColumnInfo(++index, 1915, "Avg Annual Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1916, "Percent Of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1917, "Avg Achieved Hour"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1918, "Percent Of Area Meeting Achieved Hour"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1919, "Avg WLP Achieved Hour"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1920, "Percent Of Area Meeting WLP Achieved Hour"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1911, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1912, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1913, "Method"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1914, "Offset From Perimeter"));
            
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetSDAHeaders_BREEAM()
        {
            // Returns 23 columns with the same numbers and labels at the same positions as
            // GetSDAHeaders_EN17037, except at position 19.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;
                        
            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1302, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1321, "Median Lux"));


            headers.Add(new BridaNex.ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1306, "Area Meeting Req Lux Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1307, "% of Area Meeting Req Lux Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1310, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1311, "Req % of Space"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1312, "Min Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1313, "Req % of Space Min Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1314, "Req % of Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1315, "Occupied Hours"));
            // Position 19 holds 1322, "Achieved Credit"; the EN17037 list has 1316 there.
            headers.Add(new BridaNex.ColumnInfo(++index, 1322, "Achieved Credit"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1317, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1318, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1319, "Method"));
            
            return headers;

        }
        public List<BridaNex.ColumnInfo> GetSEHeaders_BREEAM()
        {
            // Returns 15 window-level columns. Positions 0 to 9 match GetSEHeaders_BS_EN17037, and
            // positions 10 and 11 hold "Target Hours" (1603) and "Meets Criteria" (1609).
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 9, "Window Orientation"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1600, "Existing SE (Hours)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1601, "Proposed SE (Hours)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1603, "Target Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1609, "Meets Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1606, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1607, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1608, "Method"));

            return headers;

        }
        public List<BridaNex.ColumnInfo> GetViewHeaders_BREEAM()
        {
            // Returns 19 columns. Positions 0 to 9 match GetViewHeaders_BS_EN17037, including
            // "Property Type" before "Room Attribute". Entries 1502, 1510, 1506, 1513, 1511 and
            // 1507 are absent, and 1514 and 1515 are added at positions 14 and 15, so "Req
            // Horizontal Sight Angle" is at position 10 here and 11 in the BS list.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));            

            headers.Add(new BridaNex.ColumnInfo(++index, 1501, "Effective Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1503, "Room Depth"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1504, "Sum of Window Dimensions"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1509, "Req Horizontal Sight Angle"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1505, "% Achieved Hz Angle"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1512, "Req Layers Seen"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1508, "Layer Seen %"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1514, "Req % of Area Meeting Criteria"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1515, "Meets Criteria"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1516, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1517, "Calculation Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1518, "Calculation Method"));

            return headers;

        }

        // LEED headers

        public List<BridaNex.ColumnInfo> GetSDAHeaders_LEED()
        {
            // Returns 20 columns. There is no "Median Lux" (1321); "Avg Lux" (1309) sits at
            // position 10. Numbers 1311, 1313, 1314 and 1315 are labelled in terms of effective
            // area and daylight hours, while the other SDA lists label the same numbers with space
            // and occupied hours. Number 1312 is absent, and 1316 at position 16 is labelled
            // "Achieved Credit".
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1302, "Effective Area"));
                        
            headers.Add(new BridaNex.ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1309, "Avg Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1310, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1311, "Req % of Effective Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1313, "Req % of Effective Area Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1315, "Daylight Hours"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1316, "Achieved Credit"));            

            headers.Add(new BridaNex.ColumnInfo(++index, 1317, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1318, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1319, "Method"));
           
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetASEHeaders_LEED()
        {
            // Returns 16 columns from the 1400 block. "Effective Area" is 1411 at position 7, and
            // the results carry 1412, 1409, 1410, 1413 and 1404 in that order at positions 8 to
            // 12. Date, version and method take 1406 to 1408 at positions 13 to 15.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1411, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1412, "ASE Pr% of area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1409, "Req. Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1410, "Hour Per Year"));

            // The label includes "(<=)" as text; it is passed through as part of the label and
            // carries no meaning here.
            headers.Add(new BridaNex.ColumnInfo(++index, 1413, "Req % of Effective Area (<=)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1404, "Meets Criteria"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1406, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1407, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1408, "Method"));
            
            return headers;

        }

        public List<BridaNex.ColumnInfo> GetSDAHeaders_EFA()
        {
            // Returns 19 columns: GetSDAHeaders_LEED without the 1313 entry, and with 1316
            // labelled "Meets Criteria". Every entry after position 12 moves up by one, so 1316 is
            // at position 15 here and at 16 in the LEED list.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1302, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1303, "Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1304, "% of Area Meeting Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1309, "Avg Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1310, "Req Lux"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1311, "Req % of Effective Area"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1314, "Req % of Daylight Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1315, "Daylight Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1316, "Meets Criteria"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1317, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1318, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1319, "Method"));
            
            return headers;

        }
    
        public List<BridaNex.ColumnInfo> GetUDIHeaders_EFA()
        {
            // Returns 20 columns from the 1700 block, with "Effective Area" at 1709. "Req Lux Min"
            // (1712) at position 11 comes before "Req Lux Max" (1710) at 12. Date, version and
            // method sit at positions 17 to 19.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Building Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2, "Floor Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Ref"));
            headers.Add(new BridaNex.ColumnInfo(++index, 4, "Room Attribute"));
            headers.Add(new BridaNex.ColumnInfo(++index, 5, "Property Type"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1709, "Effective Area"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1717, "Avg UDIa"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1713, "Min UDIa"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1718, "Space % below Req % of Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1712, "Req Lux Min"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1710, "Req Lux Max"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 1715, "Req Avg UDIa"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1716, "Req % of Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1714, "Daylight Hours"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1704, "Meets Criteria"));

            headers.Add(new BridaNex.ColumnInfo(++index, 1706, "Calculation Date"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1707, "Version"));
            headers.Add(new BridaNex.ColumnInfo(++index, 1708, "Method"));
            
            return headers;

        }
        
        public List<BridaNex.ColumnInfo> GetPartOHeaders()
        {
            // Returns 20 columns with their own labels for reused numbers: 1 is "Unit", 3 "Room
            // Id", 10 "Room Area m2" and 7 "Window Id". Numbers 2, 4 and 5 are absent, window
            // columns fill positions 4 to 7 between the room and unit columns, and there are no
            // date, version or method columns.
            List<BridaNex.ColumnInfo> headers = new List<BridaNex.ColumnInfo>();
            int index = -1;

            headers.Add(new BridaNex.ColumnInfo(++index, 1, "Unit"));
            headers.Add(new BridaNex.ColumnInfo(++index, 3, "Room Id"));
            headers.Add(new BridaNex.ColumnInfo(++index, 6, "Room Use"));
            headers.Add(new BridaNex.ColumnInfo(++index, 10, "Room Area m2"));
            headers.Add(new BridaNex.ColumnInfo(++index, 7, "Window Id"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2006, "Window Glazed Area m2"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2007, "Room Glazed Area"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 9, "Window Orientation"));
            // Unit-level results use the 2000 block from position 8 on; 2009 is not used, and 2006
            // and 2007 appear earlier among the window columns.
            headers.Add(new BridaNex.ColumnInfo(++index, 2001, "Unit Area"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2002, "Cross Ventilation"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2003, "Risk Location"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2004, "Total Glazed Area in Unit"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2005, "Glazed Area (% of Floor Area)"));            
            headers.Add(new BridaNex.ColumnInfo(++index, 2008, "Room with the most glazing"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2010, "Glazed Area in the most Glazed Room (% Floor Area of Room)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2011, "Largest Glazed Facade Orientation"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2012, "Target Glazed Area (% of Floor Area)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2013, "Target Glazed Area in the most Glazed Room (% Floor Area of Room)"));
            // The two criteria results, 2014 and 2015 at positions 18 and 19, follow their
            // targets, 2012 and 2013 at 16 and 17. The achieved values those targets are set
            // against sit earlier, at 2005 (position 12) and 2010 (position 14).
            headers.Add(new BridaNex.ColumnInfo(++index, 2014, "Meets Criteria Glazed Area (% of Floor Area)"));
            headers.Add(new BridaNex.ColumnInfo(++index, 2015, "Meets Criteria Glazed Area in the most Glazed Room (% Floor Area of Room)"));            

            return headers;

        }

    }
}
