/*
 * Turns a list of rooms into CSV rows, one per room, for seven daylight and sunlight result
 * schemes (several sDA variants, UDI and ASE). Each method gets a CalculationResults instance for
 * its calculation type, the class's Regulation and a "meter" unit string. It then groups the rooms
 * by building and then by floor, and fetches each room's result details cast to the scheme's own
 * type. Every row is framed by StartCurrentDataRow and AppendCurrentDataRow, so all AddEntityID,
 * AddDataToColumn and AddCalculationInfo calls must fall between them. Columns 1–6 and 10 hold the
 * same room identity and area fields in every scheme; the rest are scheme-specific numbered
 * columns.
 */
using System.Collections.Generic;
using System.Linq;

using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {
        /// <summary>
        /// Area and measured lux columns use this shared format string, so one setting changes them
        /// across every scheme. Percentages, whole-lux targets and hour counts keep their own fixed
        /// formats in each method.
        /// </summary>
        /// <summary>
        /// Writes one EN 17037 row per room, in grouped order, with both the main and the minimum
        /// target pair. Each Start/Append pair frames exactly one row.
        /// </summary>
        private void CreateSDA_EN(List<Room> rooms)
        {
            // Declared outside the loops but reassigned for every room, so no value carries over
            // from the previous room; the `as` cast yields null when GetResults returns some other
            // type.
            SDAEN17037ResultDetails results = null;
            // One CalculationResults instance is fetched before the loops and then serves every
            // room in the list.
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.SDAEN17037, Regulation, "meter");

            // LINQ GroupBy keeps buildings in the order they first appear and keeps each
            // building's rooms in their input order. For example, input A1, B1, A2 is written as
            // A1, A2, B1.
            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // Reset once per building but not per floor, so it counts every row written for
                // the building. With two floors of three rooms each, the second floor's rooms get
                // 3, 4, 5 here while floorIndex restarts at 0. GetName receives this index
                // together with the building name.
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    // Zero for the first room of each floor group, and increased once per row
                    // written on that floor.
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        // Results are looked up per room through the single calcResults instance
                        // fetched above.
                        results = calcResults.GetResults(room) as SDAEN17037ResultDetails;

                        // Opens the row that the following Add calls fill; the first argument of
                        // each call is a numeric column id, not the order of writing.
                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        // CreateString is passed the value, a zero, a placeholder and a format.
                        // Measured or computed values use "N/R" as the placeholder, while the
                        // target columns below use "N/A".
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        AddDataToColumn(1302, CreateString(results.CalculationArea, 0, "N/R", format));
                        AddDataToColumn(1321, CreateString(results.MedianLux, 0, "N/R", "F0"));
                        AddDataToColumn(1303, CreateString(results.Proposed, 0, "N/R", format));
                        // "P0" is the standard percent format, which multiplies by 100 and rounds
                        // to no decimals, so 0.456 prints as about "46 %", depending on culture.
                        AddDataToColumn(1304, CreateString(results.PercentOfAreaPr, 0, "N/R", "P0"));
                        AddDataToColumn(1306, CreateString(results.ProposedMin, 0, "N/R", format));
                        AddDataToColumn(1307, CreateString(results.PercentOfMinAreaPr, 0, "N/R", "P0"));
                        // Target lux values use "F0" (fixed point, no decimals), so 299.6 would
                        // print as "300".
                        AddDataToColumn(1310, CreateString(results.TargetLux, 0, "N/A", "F0"));
                        AddDataToColumn(1311, CreateString(results.AreaToComply, 0, "N/A", "P0"));
                        AddDataToColumn(1312, CreateString(results.TargetMinLux, 0, "N/A", "F0"));
                        AddDataToColumn(1313, CreateString(results.AreaToComplyMin, 0, "N/A", "P0"));
                        AddDataToColumn(1314, CreateString(results.HrPerYr, 0, "N/R", "P0"));
                        // Occupied hours are passed an empty format string here, unlike the EFA
                        // scheme, which passes "F0".
                        AddDataToColumn(1315, CreateString(results.OccupiedHours, 0, "N/R", ""));
                        // The credit text is written as it stands, with no placeholder handling.
                        AddDataToColumn(1316, results.AchievedCreditText);
                        // Gets the whole results object and three column ids. The sDA schemes all
                        // use 1317–1319, UDI uses 1706–1708 and ASE uses 1406–1408.
                        AddCalculationInfo(results, 1317, 1318, 1319);

                        // Closes the row; it must run before the next room's StartCurrentDataRow.
                        AppendCurrentDataRow();

                        // Both counters rise only after the row is appended, so the first row of a
                        // building or floor is written with index 0.
                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Same grouping, lookup and row framing as CreateSDA_EN, but for the BS EN 17037
        /// calculation type. It writes only the main target pair: columns 1306, 1307, 1312 and 1313
        /// are left out.
        /// </summary>
        private void CreateSDA_BS_EN(List<Room> rooms)
        {
            SDABS_EN17037ResultsDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.SDABS_EN17037, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        // The result type here is SDABS_EN17037ResultsDetails, with "Results" in
                        // its name, unlike the other sDA detail types.
                        results = calcResults.GetResults(room) as SDABS_EN17037ResultsDetails;

                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        AddDataToColumn(1302, CreateString(results.CalculationArea, 0, "N/R", format));
                        AddDataToColumn(1321, CreateString(results.MedianLux, 0, "N/R", "F0"));
                        AddDataToColumn(1303, CreateString(results.Proposed, 0, "N/R", format));
                        AddDataToColumn(1304, CreateString(results.PercentOfAreaPr, 0, "N/R", "P0"));
                        AddDataToColumn(1310, CreateString(results.TargetLux, 0, "N/A", "F0"));
                        AddDataToColumn(1311, CreateString(results.AreaToComply, 0, "N/A", "P0"));
                        // Hours per year uses the percent format, so it is written as a fraction
                        // of the year rather than an hour count.
                        AddDataToColumn(1314, CreateString(results.HrPerYr, 0, "N/R", "P0"));
                        AddDataToColumn(1315, CreateString(results.OccupiedHours, 0, "N/R", ""));
                        AddDataToColumn(1316, results.AchievedCreditText);
                        AddCalculationInfo(results, 1317, 1318, 1319);

                        AppendCurrentDataRow();

                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Uses CalculationType.SDA, not a BREEAM-specific type. It writes both the main and
        /// minimum target pairs like the EN scheme, but puts the credit text in column 1322 instead
        /// of 1316.
        /// </summary>
        private void CreateSDA_BREEAM(List<Room> rooms)
        {
            SDABREEAMResultDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.SDA, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        results = calcResults.GetResults(room) as SDABREEAMResultDetails;

                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        AddDataToColumn(1302, CreateString(results.CalculationArea, 0, "N/R", format));
                        AddDataToColumn(1321, CreateString(results.MedianLux, 0, "N/R", "F0"));

                        AddDataToColumn(1303, CreateString(results.Proposed, 0, "N/R", format));
                        AddDataToColumn(1304, CreateString(results.PercentOfAreaPr, 0, "N/R", "P0"));
                        AddDataToColumn(1306, CreateString(results.ProposedMin, 0, "N/R", format));
                        AddDataToColumn(1307, CreateString(results.PercentOfMinAreaPr, 0, "N/R", "P0"));
                        AddDataToColumn(1310, CreateString(results.TargetLux, 0, "N/A", "F0"));
                        AddDataToColumn(1311, CreateString(results.AreaToComply, 0, "N/A", "P0"));
                        AddDataToColumn(1312, CreateString(results.TargetMinLux, 0, "N/A", "F0"));
                        AddDataToColumn(1313, CreateString(results.AreaToComplyMin, 0, "N/A", "P0"));

                        AddDataToColumn(1314, CreateString(results.HrPerYr, 0, "N/R", "P0"));
                        AddDataToColumn(1315, CreateString(results.OccupiedHours, 0, "N/R", ""));
                        // Column 1322 is used only by this scheme; the other sDA methods write
                        // their credit text to 1316.
                        AddDataToColumn(1322, results.AchievedCreditText);
                        AddCalculationInfo(results, 1317, 1318, 1319);

                        AppendCurrentDataRow();

                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// LEED rows have no median lux (1321) and no minimum pair. Instead they carry average lux
        /// in 1309 and a second compliance area, AreaToComply2, in column 1313.
        /// </summary>
        private void CreateSDA_LEED(List<Room> rooms)
        {
            SDALEEDResultDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.SDALEED, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        results = calcResults.GetResults(room) as SDALEEDResultDetails;

                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        AddDataToColumn(1302, CreateString(results.CalculationArea, 0, "N/R", format));
                        AddDataToColumn(1303, CreateString(results.Proposed, 0, "N/R", format));
                        AddDataToColumn(1304, CreateString(results.PercentOfAreaPr, 0, "N/R", "P0"));
                        // Average lux uses the shared area/lux format with an "N/A" placeholder.
                        AddDataToColumn(1309, CreateString(results.AvgLux, 0, "N/A", format));
                        // The target lux uses the shared format here rather than "F0", so it
                        // follows that setting and may show decimals.
                        AddDataToColumn(1310, CreateString(results.TargetLux, 0, "N/A", format));
                        AddDataToColumn(1311, CreateString(results.AreaToComply, 0, "N/A", "P0"));
                        // Column 1313 is used for the minimum-target compliance area in the EN and
                        // BREEAM schemes, but holds AreaToComply2 here.
                        AddDataToColumn(1313, CreateString(results.AreaToComply2, 0, "N/A", "P0"));
                        AddDataToColumn(1314, CreateString(results.HrPerYr, 0, "N/R", "P0"));
                        AddDataToColumn(1315, CreateString(results.OccupiedHours, 0, "N/R", ""));
                        AddDataToColumn(1316, results.AchievedCreditText);
                        AddCalculationInfo(results, 1317, 1318, 1319);

                        AppendCurrentDataRow();

                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// The EFA sDA variant writes average lux to 1309 like LEED, keeps the target lux in "F0",
        /// and has no minimum pair or median lux column.
        /// </summary>
        private void CreateSDA_EFA(List<Room> rooms)
        {
            SDAEFAResultDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.SDAEFA, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        results = calcResults.GetResults(room) as SDAEFAResultDetails;

                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        AddDataToColumn(1302, CreateString(results.CalculationArea, 0, "N/R", format));
                        AddDataToColumn(1303, CreateString(results.Proposed, 0, "N/R", format));
                        AddDataToColumn(1304, CreateString(results.PercentOfAreaPr, 0, "N/R", "P0"));
                        AddDataToColumn(1309, CreateString(results.AvgLux, 0, "N/A", format));
                        AddDataToColumn(1310, CreateString(results.TargetLux, 0, "N/A", "F0"));
                        AddDataToColumn(1311, CreateString(results.AreaToComply, 0, "N/A", "P0"));
                        AddDataToColumn(1314, CreateString(results.HrPerYr, 0, "N/R", "P0"));
                        // This is the only scheme that formats occupied hours with "F0"; every
                        // other method passes an empty format string.
                        AddDataToColumn(1315, CreateString(results.OccupiedHours, 0, "N/R", "F0"));
                        AddDataToColumn(1316, results.AchievedCreditText);
                        AddCalculationInfo(results, 1317, 1318, 1319);

                        AppendCurrentDataRow();

                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Uses CalculationType.UDI with UDIEFAResultDetails, and its own 17xx column block apart
        /// from the shared room columns 1–6 and 10. The pass/fail text goes to 1704.
        /// </summary>
        private void CreateUDI_EFA(List<Room> rooms)
        {
            UDIEFAResultDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.UDI, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        results = calcResults.GetResults(room) as UDIEFAResultDetails;

                        StartCurrentDataRow();

                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                        AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);
                        AddDataToColumn(10, CreateString(results.RoomArea, 0, "N/R", format));
                        // The calculation area goes to 1709 here, not the 1302 used by the sDA
                        // schemes.
                        AddDataToColumn(1709, CreateString(results.CalculationArea, 0, "N/R", format));
                        // The UDI-a result, its minimum and the share of space below target are
                        // written as percentages, with "N/R" as the placeholder.
                        AddDataToColumn(1717, CreateString(results.UDIaEFA, 0, "N/R", "P0"));
                        AddDataToColumn(1713, CreateString(results.MinUDIaEFA, 0, "N/R", "P0"));
                        AddDataToColumn(1718, CreateString(results.SpacePercentBelowTargetUDIa, 0, "N/R", "P0"));
                        // The minimum and maximum target lux (1712, 1710) form the band that the
                        // UDI-a figures are reported against; both use "F0" with "N/A".
                        AddDataToColumn(1712, CreateString(results.TargetLuxMinEFA, 0, "N/A", "F0"));
                        AddDataToColumn(1710, CreateString(results.TargetLuxMaxEFA, 0, "N/A", "F0"));
                        AddDataToColumn(1715, CreateString(results.TargetAvgUDIaEFA, 0, "N/A", "P0"));
                        AddDataToColumn(1716, CreateString(results.HrPerYrEFA, 0, "N/A", "P0"));
                        // Occupied hours go to 1714 with an empty format string.
                        AddDataToColumn(1714, CreateString(results.OccupiedHours, 0, "N/R", ""));
                        AddDataToColumn(1704, results.YesOrNoText);
                        AddCalculationInfo(results, 1706, 1707, 1708);

                        AppendCurrentDataRow();

                        buildingIndex++;
                        floorIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike the other six methods, this one checks the cast result. A room whose results are
        /// not ASEResultDetails produces no row at all.
        /// </summary>
        private void CreateASE(List<Room> rooms)
        {
            ASEResultDetails results = null;
            CalculationResults calcResults = CalculationResults.GetInstance(CalculationType.ASE, Regulation, "meter");

            foreach (var byBuilding in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingIndex = 0;
                foreach (var byFloor in byBuilding.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorIndex = 0;
                    var byFloorList = byFloor.ToList();
                    for (var i = 0; i < byFloorList.Count; i++)
                    {
                        var room = byFloorList[i];

                        results = calcResults.GetResults(room) as ASEResultDetails;

                        // A skipped room leaves no partial row, because StartCurrentDataRow is
                        // never called for it. It also leaves both counters unchanged, so the next
                        // written room receives the index the skipped room would have had.
                        if (results != null)
                        {
                            StartCurrentDataRow();

                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(buildingIndex, room.BuildingName));
                            AddDataToColumn(2, GetName(floorIndex, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            // The room area is formatted directly, with no placeholder text, so a
                            // zero area is written as a number rather than "N/R".
                            AddDataToColumn(10, results.RoomArea.ToString(format));
                            // The calculation area goes to 1411, in the ASE column block 14xx.
                            AddDataToColumn(1411, CreateString(results.CalculationArea, 0, "N/R", format));
                            AddDataToColumn(1412, CreateString(results.AsePrPercent, 0, "N/R", "P0"));
                            // The required lux and the hours-per-year threshold are passed an
                            // empty format string and "N/A", so they are not written as
                            // percentages.
                            AddDataToColumn(1409, CreateString(results.AseReqLux, 0, "N/A", ""));
                            AddDataToColumn(1410, CreateString(results.AseHourPerYear, 0, "N/A", ""));
                            // Formatted directly with no placeholder, so a zero is written as "0
                            // %"; 0.5 would print as about "50 %", depending on culture.
                            AddDataToColumn(1413, results.AreaToComply.ToString("P0"));
                            // The pass/fail text goes to 1404, as in UDI where it goes to 1704.
                            AddDataToColumn(1404, results.YesOrNoText);
                            AddCalculationInfo(results, 1406, 1407, 1408);

                            AppendCurrentDataRow();

                            // These increments sit inside the null check, so only rooms that were
                            // actually written advance the indexes.
                            buildingIndex++;
                            floorIndex++;
                        }
                    }
                }
            }
        }
    }
}
