/*
 * Writes the SE, view and SGA sections of the CSV report from per-room and per-window calculation
 * results. Each method gets a CalculationResults instance for its calculation type, the current
 * Regulation and "meter", then walks the rooms grouped by building and then by floor, in the
 * first-seen order that GroupBy keeps. Every row is built on the shared current-row state in a
 * fixed order: StartCurrentDataRow, AddEntityID with the room Id in column 13, column values, then
 * AppendCurrentDataRow. Building and floor counters go to GetName with the names and stay zero
 * until the first row of their building or floor is counted.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {

        /// <summary>
        /// Creates the SE rows
        /// </summary>
        private void CreateSE(List<Room> rooms, bool isBREEAM)
        {
            // Declared outside the loops because it is reused, first for each window's result and
            // then for the room summary.
            SEResultDetails result = null;
            CalculationResults results = CalculationResults.GetInstance(CalculationType.SE, Regulation, "meter");

            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // Reset once per building only, so it keeps counting across that building's
                // floors, while floorCounter restarts at zero on each floor.
                int buildingCounter = 0;
                foreach (var floor in building.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorCounter = 0;
                    var floorRooms = floor.ToList();
                    for (int i = 0; i < floorRooms.Count; i++)
                    {
                        Room room = floorRooms[i];
                        // A room with no windows writes no rows at all in the SE section.
                        foreach (Window window in room.Windows)
                        {
                            
                            // Creates info
                            StartCurrentDataRow();
                            AddEntityID(13, room.Id);
                            AddDataToColumn(1, GetName(buildingCounter, room.BuildingName));
                            AddDataToColumn(2, GetName(floorCounter, room.FloorName));
                            AddDataToColumn(3, room.Name);
                            AddDataToColumn(4, room.Description);
                            AddDataToColumn(5, room.PropertyType);
                            AddDataToColumn(6, room.RoomType);
                            AddDataToColumn(7, window.UniqueId);
                            AddDataToColumn(9, window.GetOrientationInfo(true, true, true, ""));

                            //GetResults
                            result = results.GetResults(window) as SEResultDetails;

                            // With no window result, AppendCurrentDataRow is not called for the
                            // started row and the counters do not move, so the next written row is
                            // still passed the earlier counter values.
                            if (result != null)
                            {
                                AddDataToColumn(1600, CreateString(result.ExistingHours, 0d, "N/R", ""));
                                AddDataToColumn(1601, CreateString(result.ProposedHours, 0d, "N/R", ""));
                                AppendCurrentDataRow();

                                // Adds a room summary row straight after the row of the room's
                                // final window; for windows A, B and C the rows come out as A, B,
                                // C, then the summary.
                                if (window == room.Windows.Last())
                                {
                                    StartCurrentDataRow();
                                    result = results.GetResults(room) as SEResultDetails;
                                    // Since this is the room's last window, continue leaves the
                                    // window loop, so the summary row that was started is not
                                    // appended and the counter increments below are skipped even
                                    // though the window row was appended.
                                    if (result == null) continue;
                                    // The summary row has no building, floor or room names; only
                                    // the entity ID ties it to the room.
                                    AddEntityID(13, room.Id);
                                    AddDataToColumn(1600, CreateString(result.ExistingHours, 0d, "N/R", ""));
                                    AddDataToColumn(1601, CreateString(result.ProposedHours, 0d, "N/R", ""));

                                    // BREEAM puts the fixed value "3" in 1603 and the rating in
                                    // 1609; otherwise the rating goes in 1604.
                                    if (isBREEAM)
                                    {
                                        AddDataToColumn(1603, "3");
                                        AddDataToColumn(1609, result.ProposedRating);
                                    }
                                    else
                                    {
                                        AddDataToColumn(1604, result.ProposedRating);
                                    }

                                    AddCalculationInfo(result, 1606, 1607, 1608);
                                    AppendCurrentDataRow();
                                }

                                // Counts written window rows, not rooms: a floor with two rooms of
                                // two windows each, all with results, ends with floorCounter at 4.
                                buildingCounter++;
                                floorCounter++;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the view rows with low, medium and high targets
        /// </summary>
        /// <param name="rooms">all the rooms</param>
        private void CreateView(List<Room> rooms)
        {
            CalculationResults results = CalculationResults.GetInstance(CalculationType.View, Regulation, "meter");

            // The criterion supplies the horizontal angle and outside distance thresholds shown
            // for the Min, Med and High targets.
            ViewEN17037Criterion criterion = results.Criterion as ViewEN17037Criterion;

            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingCounter = 0;
                foreach (var floor in building.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorCounter = 0;
                    var floorrooms = floor.ToList();
                    for (int i = 0; i < floorrooms.Count; i++)
                    {
                        Room room = floorrooms[i];
                        // The first of the room's three rows carries the identity columns and the
                        // room-wide values.
                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingCounter, room.BuildingName));
                        AddDataToColumn(2, GetName(floorCounter, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);

                        // Results for low Target columns
                        ViewResultDetails result = results.GetResults(room) as ViewResultDetails;

                        // Area and depth values use the shared format field, while the percentage
                        // columns below are passed "P0".
                        AddDataToColumn(10, result.RoomArea.ToString(format));
                        AddDataToColumn(1501, CreateString(result.EffectiveArea, 0d, "N/R", format));
                        AddDataToColumn(1503, result.RoomDepth.ToString(format));
                        AddDataToColumn(1504, result.WinsArea.ToString(format));

                        // Column 1502 labels the target, and the same columns 1505 to 1513 are
                        // reused on each of the three rows for that target's threshold and
                        // percentages.
                        AddDataToColumn(1502, "Min");
                        AddDataToColumn(1509, criterion.HzAngMin.ToString());
                        AddDataToColumn(1505, CreateString(result.HzAnglePercentMin, 0d, "N/R", "P0"));
                        AddDataToColumn(1510, criterion.OutsideDistMin.ToString());
                        AddDataToColumn(1506, CreateString(result.MinDistPrPercent, 0d, "N/R", "P0"));
                        AddDataToColumn(1512, "Landscape");
                        AddDataToColumn(1508, CreateString(result.PercentOfLayersSeenMin, 0d, "N/R", "P0"));
                        AddDataToColumn(1513, CreateString(result.PercentOfAreaMinCriteria, 0d, "N/R", "P0"));
                        // 1512 names the set of layers counted for the target, while 1511 names
                        // the one layer whose percentage goes in 1507.
                        AddDataToColumn(1511, "Landscape");
                        AddDataToColumn(1507, CreateString(result.LandscapeLayerPrPercent, 0d, "N/R", "P0"));
                        // Calculation info is written only on the Min row.
                        AddCalculationInfo(result, 1516, 1517, 1518);
                        AppendCurrentDataRow();

                        // Results for medium Target Columsn
                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1502, "Med");
                        AddDataToColumn(1509, criterion.HzAngMid.ToString());
                        AddDataToColumn(1505, CreateString(result.HzAnglePercentMid, 0d, "N/R", "P0"));
                        AddDataToColumn(1510, criterion.OutsideDistMid.ToString());
                        AddDataToColumn(1506, CreateString(result.MidDistPrPercent, 0d, "N/R", "P0"));
                        AddDataToColumn(1512, "Landscape + Sky/Ground");
                        AddDataToColumn(1508, CreateString(result.PercentOfLayersSeenMid, 0d, "N/R", "P0"));
                        AddDataToColumn(1513, CreateString(result.PercentOfAreaMidCriteria, 0d, "N/R", "P0"));
                        AddDataToColumn(1511, "Sky");
                        AddDataToColumn(1507, CreateString(result.SkyLayerPrPercent, 0d, "N/R", "P0"));
                        AppendCurrentDataRow();

                        // Results for high Target colums
                        StartCurrentDataRow();
                        // The High row uses the maximum thresholds and reports the ground layer in
                        // 1507.
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1502, "High");
                        AddDataToColumn(1509, criterion.HzAngMax.ToString());
                        AddDataToColumn(1505, CreateString(result.HzAnglePercentMax, 0d, "N/R", "P0"));
                        AddDataToColumn(1510, criterion.OutsideDistMax.ToString());
                        AddDataToColumn(1506, CreateString(result.MaxDistPrPercent, 0d, "N/R", "P0"));
                        AddDataToColumn(1512, "All");
                        AddDataToColumn(1508, CreateString(result.PercentOfLayersSeenMax, 0d, "N/R", "P0"));
                        AddDataToColumn(1513, CreateString(result.PercentOfAreaMaxCriteria, 0d, "N/R", "P0"));
                        AddDataToColumn(1511, "Ground");
                        AddDataToColumn(1507, CreateString(result.GroundLayerPrPercent, 0d, "N/R", "P0"));
                        AppendCurrentDataRow();
                        // Every room gets its three rows, so both counters rise once per room.
                        buildingCounter++;
                        floorCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the view rows for BREEAM
        /// </summary>
        /// <param name="rooms">all the rooms</param>
        private void CreateView_BREEAM(List<Room> rooms)
        {
            CalculationResults results = CalculationResults.GetInstance(CalculationType.View, Regulation, "meter");

            // Only the criterion's mid angle and pass target are used in this single-target form.
            ViewEN17037Criterion criterion = results.Criterion as ViewEN17037Criterion;
            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingCounter = 0;
                foreach (var floor in building.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorCounter = 0;
                    var floorrooms = floor.ToList();
                    for (int i = 0; i < floorrooms.Count; i++)
                    {
                        Room room = floorrooms[i];
                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingCounter, room.BuildingName));
                        AddDataToColumn(2, GetName(floorCounter, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);

                        // One row per room, built from the medium-target values of the same view
                        // results used by CreateView.
                        ViewResultDetails result = results.GetResults(room) as ViewResultDetails;

                        AddDataToColumn(10, result.RoomArea.ToString(format));
                        AddDataToColumn(1501, CreateString(result.EffectiveArea, 0d, "N/R", format));
                        AddDataToColumn(1503, result.RoomDepth.ToString(format));
                        AddDataToColumn(1504, result.WinsArea.ToString(format));

                        AddDataToColumn(1509, criterion.HzAngMid.ToString());
                        AddDataToColumn(1505, CreateString(result.HzAnglePercentMid, 0d, "N/R", "P0"));
                        AddDataToColumn(1512, "Landscape + Sky/Ground");
                        AddDataToColumn(1508, CreateString(result.PercentOfLayersSeenMid, 0d, "N/R", "P0"));
                        // Pass target comes from the criterion, not the room result, so it is the
                        // same on every row.
                        AddDataToColumn(1514, CreateString(criterion.PassTarget, 0d, "N/R", "P0"));
                        // MeetsCriteria is written as the result holds it, without formatting.
                        AddDataToColumn(1515, result.MeetsCriteria);

                        // Shares columns 1516 to 1518 for calculation info with the three-target
                        // view rows.
                        AddCalculationInfo(result, 1516, 1517, 1518);
                        AppendCurrentDataRow();

                        // Counters rise once per room, as every room writes its row.
                        buildingCounter++;
                        floorCounter++;

                    }
                }
            }
        }

        /// <summary>
        /// Creates the SGA rows
        /// </summary>
        private void CreateSGA(List<Room> rooms)
        {
            // Declared outside the loops and overwritten for each room.
            SGAResultDetails result = null;
            CalculationResults results = CalculationResults.GetInstance(CalculationType.SGA, Regulation, "meter");
            foreach (var building in rooms.GroupBy(groupRoomsByBuildingName))
            {
                int buildingCounter = 0;
                foreach (var floor in building.ToList().GroupBy(groupRoomsByFloorName))
                {
                    int floorCounter = 0;
                    var floorrooms = floor.ToList();
                    for (int i = 0; i < floorrooms.Count; i++)
                    {
                        Room room = floorrooms[i];

                        StartCurrentDataRow();
                        AddEntityID(13, room.Id);
                        AddDataToColumn(1, GetName(buildingCounter, room.BuildingName));
                        AddDataToColumn(2, GetName(floorCounter, room.FloorName));
                        AddDataToColumn(3, room.Name);
                        AddDataToColumn(4, room.Description);
                        AddDataToColumn(5, room.PropertyType);
                        AddDataToColumn(6, room.RoomType);



                        // The result is cast to SGAResultDetails, and a result of any other type
                        // is handled as missing.
                        result = results.GetResults(room) as SGAResultDetails;

                        // With no result the started row is not appended and the counters stay as
                        // they were, so the next room's row is passed the same counter values.
                        if (result != null)
                        {
                            // Columns are filled out of numeric order; their place in the output
                            // comes from the column numbers passed.
                            AddDataToColumn(1810, CreateString(result.TotalViews, 0d, "N/R", ""));
                            AddDataToColumn(1800, CreateString(result.Proposed, 0d, "N/R", "P0"));
                            AddDataToColumn(1809, CreateString(result.AvgDGPs, 0d, "N/R", "P0"));
                            AddDataToColumn(1805, CreateString(result.TargetDGP, 0d, "N/R", ""));
                            AddDataToColumn(1806, CreateString(result.TargetHours, 0d, "N/R", "P0"));
                            AddDataToColumn(1807, CreateString(result.OccupiedHours, 0d, "N/R", ""));

                            // Calculation info goes to 1802 to 1804, between the target and result
                            // columns.
                            AddCalculationInfo(result, 1802, 1803, 1804);
                            AppendCurrentDataRow();

                            // Counters count only rooms whose SGA row was written.
                            buildingCounter++;
                            floorCounter++;
                        }
                    }
                }
            }
        }

    }
}
