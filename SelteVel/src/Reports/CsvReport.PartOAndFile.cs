/*
 * Writes the Part O section of a CSV report and handles opening and saving the report file.
 * CreatePartO groups rooms into units and emits one row per window, with room details on each
 * room's first window row. It then adds a summary row per unit that compares glazing ratios with
 * the matching Part O criterion. Rows are built through the shared current-row state: each
 * StartCurrentDataRow is followed by column writes, then AppendCurrentDataRow. The number formats
 * below are built once per instance from the report settings.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {
        /// <summary>
        /// Fixed-point format string; for example, decimalPlaces 2 gives "F2", so 12.345 is written
        /// as "12.35".
        /// </summary>
        protected string format = "F" + DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.decimalPlaces;
        /// <summary>
        /// Percent format built the same way, for example "P2".
        /// </summary>
        protected string pFormat = "P" + DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.decimalPlaces;
        /// <summary>
        /// When true, every room row repeats the unit name; when false, GetName returns it only for
        /// the first room of each unit.
        /// </summary>
        protected bool RepeatNames = true;

        private void CreatePartO(List<Room> rooms)
        {
            var hasNotSetBuildingName = false;
            IEnumerable<IGrouping<string, Room>> roomGroups;
            // A single room without a Description switches all rooms to the building-name
            // grouping, and the name column then uses BuildingName.
            if (rooms.Any(r => string.IsNullOrEmpty(r.Description)))
            {
                hasNotSetBuildingName = true;
                roomGroups = rooms.GroupBy(this.groupRoomsByBuildingName);
            }
            else
            {
                roomGroups = rooms.GroupBy(this.groupRoomsByRoomAttribute);
            }

            // The Part O criterion is kept under the PartO regulation; reporting stops with
            // an exception when no unit information is set.
            var partOCriterion = (PartOCriterion)DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO, Regulations.PartO);
            if (partOCriterion.UnitInfo.HasNoElement())
            {
                throw new Exception("Please set the Unit Information on Project settings Part O first!");
            }

            var riskLocation = partOCriterion.RiskLocation;

            foreach (var unitGroup in roomGroups)
            {
                var largestArea = 0;

                var roomList = unitGroup.ToList();

                for (var i = 0; i < roomList.Count; ++i)
                {
                    var room = roomList[i];

                    for (var j = 0; j < room.Windows.Count; ++j)
                    {
                        // Each window gets its own row, so rooms without windows produce no detail
                        // rows.
                        this.StartCurrentDataRow();

                        var window = room.Windows[j];

                        this.AddEntityID(13, window.Id);

                        // Effective glazed area; for example, Area 2.0 with multiplier 0.8 gives
                        // 1.6. The same product is used for every glazing sum below.
                        var area = window.Area * window.GlazeMulitplier;
                        this.AddDataToColumn(7, window.UniqueId);
                        this.AddDataToColumn(2006, this.CreateString(area, 0, "N/A", this.format));
                        var cardinalDirection = window.CardinalDirection;
                        var orientationDirection = window.GetOrientationInfo(true, false, false);
                        // Combines the orientation text with the first element of
                        // CardinalDirection.
                        this.AddDataToColumn(9, $"{orientationDirection} {cardinalDirection[0]}");

                        // Room-level columns are filled only on the room's first window row, so
                        // later window rows leave them blank.
                        if (j == 0)
                        {
                            // The label is taken from the group's first room, so every row in the
                            // unit gets the same name.
                            this.AddDataToColumn(1,
                                this.GetName(i, hasNotSetBuildingName ? roomList.First().BuildingName : roomList.First().Description));
                            this.AddDataToColumn(3, room.UniqueId);
                            this.AddDataToColumn(6, room.RoomType);
                            this.AddDataToColumn(10, this.CreateString(room.Face.Area, 0, "N/A", this.format));
                            var glazedArea =
                                    room.Windows.Sum(w => w.Area * w.GlazeMulitplier);
                            this.AddDataToColumn(2007,
                                this.CreateString(glazedArea, 0, "N/A", this.format));
                        }

                        this.AppendCurrentDataRow();
                    }
                }

                this.StartCurrentDataRow();

                // Sums effective glazed area per cardinal direction across the whole unit and
                // keeps the largest. OrderByDescending is stable, so on a tie the direction met
                // first wins. If the unit has no windows at all, First throws.
                var largestCardinalDirectionWindowGroup =
                    roomList.SelectMany(r => r.Windows).ToList()
                .GroupBy(w => w.CardinalDirection)
                .OrderByDescending(ig => ig.ToList().Sum(w => w.Area * w.GlazeMulitplier))
                .First();

                var largestGlazedFacadeOrientation = largestCardinalDirectionWindowGroup.Key;

                // The unit's settings are matched to the group key by name, ignoring case.
                var unitInfo = partOCriterion.UnitInfo.Where(u => u.UnitName.Equals(unitGroup.Key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                // A criterion must match the dominant orientation, the risk location (ignoring
                // case) and the unit's cross-ventilation flag. If no unit info was found, nothing
                // matches.
                var csv = partOCriterion.Criteria.Where(c => c.FacadeOrientation == largestGlazedFacadeOrientation && c.RiskLocation.Equals(riskLocation, StringComparison.OrdinalIgnoreCase) && unitInfo != null && c.WithCrossVentilation == unitInfo.WithCrossVentilation).FirstOrDefault();

                // Without both the unit info and a criterion, the summary row is never appended
                // for this unit.
                if (unitInfo != null && csv != null)
                {
                    var unitArea = unitInfo.UnitArea;
                    var glazedArea = roomList.Sum(r => r.Windows.Sum(w => w.Area * w.GlazeMulitplier));

                    // Picks the room with the largest glazed area; on a tie it keeps the earliest
                    // room in the list.
                    var largestAreaWithMostGlazedRoom = roomList.Select(r => r).OrderByDescending(r => r.Windows.Sum(w => w.Area * w.GlazeMulitplier)).FirstOrDefault();

                    var facadeGlazedArea = largestAreaWithMostGlazedRoom.Windows.Sum(w => w.Area * w.GlazeMulitplier);

                    this.AddDataToColumn(2001, this.CreateString(unitArea, 0, "N/A", this.format));
                    this.AddDataToColumn(2002, unitInfo.WithCrossVentilation ? "Yes" : "No");
                    this.AddDataToColumn(2003, riskLocation);

                    // Ratio results are multiplied by 100 for display; for example, a ratio of
                    // 0.25 is written as "25%".
                    var unitRatio = Helper.Ratio(glazedArea, unitArea, 4) * 100;
                    var gazedRoomRatio = Helper.Ratio(facadeGlazedArea, largestAreaWithMostGlazedRoom.Face.Area, 4) * 100;

                    this.AddDataToColumn(2004, this.CreateString(glazedArea, 0, "N/A", this.format));
                    this.AddDataToColumn(2005, $"{unitRatio}%");
                    this.AddDataToColumn(2008, largestAreaWithMostGlazedRoom.UniqueId);
                    this.AddDataToColumn(2010, $"{gazedRoomRatio}%");
                    this.AddDataToColumn(2011, largestGlazedFacadeOrientation);

                    this.AddDataToColumn(2012, $"{csv.TargetPercentMaxAreaOfGlazing}%");
                    this.AddDataToColumn(2013, $"{csv.TargetPercentMaxAreaOfGlazingInMostGazedRoom}%");

                    // A unit complies when its ratio is at or below the target percentage.
                    this.AddDataToColumn(2014, unitRatio <= csv.TargetPercentMaxAreaOfGlazing ? "Yes" : "No");
                    this.AddDataToColumn(2015, gazedRoomRatio <= csv.TargetPercentMaxAreaOfGlazingInMostGazedRoom ? "Yes" : "No");

                    this.AppendCurrentDataRow();

                    ++largestArea;
                }
            }
        }

        protected virtual string AddGroupName(CalculationType calcType, string calcTypeName)
        {
            // Prefixes the group name when one is set for this calculation type; for example,
            // group "A" and "PartO" give "A_PartO".
            if (this.groupNamesByCalcTypes.HasElement() && this.groupNamesByCalcTypes.TryGetValue(calcType, out var groupName) && !string.IsNullOrWhiteSpace(groupName))
            {
                calcTypeName = $"{groupName}_{calcTypeName}";
            }

            return calcTypeName;
        }

        protected virtual void OpenReport(string calcType, bool selfTest)
        {
            var selfTestName = selfTest ? "SelfTest-" : "";
            // For example, a self test of model "M" for "PartO" is named "SelfTest-M-PartO".
            ReportName = $"{selfTestName}{ModelName}-{calcType}";
            csvGenerator.OpenReport();
        }

        protected virtual void SaveReport()
        {
            try
            {
                csvGenerator.SaveReport(ReportPath);
            }
            catch (IOException)
            {
                // When the normal path cannot be written, the report is saved beside it under a
                // timestamped name. A second IOException is not caught.
                var newSavePath = Path.Combine(ReportFolder, $"{ReportName}_{DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")}.{FileType}");
                csvGenerator.HeaderRow.Clear();
                csvGenerator.SaveReport(newSavePath);
            }
        }

        /// <summary>
        /// Does nothing here; subclasses may override it to record entity IDs.
        /// </summary>
        protected virtual void AddEntityID(int columnName, ID ID)
        {
        }

        private string GetName(int nameCount, string name)
        {
            // nameCount is the room's index within its unit.
            if (nameCount == 0 || this.RepeatNames)
            {
                return name;
            }

            return string.Empty;
        }
    }
}
