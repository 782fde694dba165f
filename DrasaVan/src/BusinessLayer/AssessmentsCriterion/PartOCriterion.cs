/*
 * Holds PartOCriterion settings: glazing limits keyed by facade orientation, risk location and
 * cross ventilation, free-area limits keyed by risk location and cross ventilation, and one
 * PartOUnitInfo per dwelling unit. LoadDefaults fills both limit tables, while LoadDefaultUnitInfo
 * must be called separately with the rooms to build the unit list. PartOCriterion also serves as
 * the row type of its own Criteria list.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    /// <summary>
    /// One dwelling unit as built by LoadDefaultUnitInfo: its name, its summed and rounded room
    /// area, and two flags that start false.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class PartOUnitInfo
    {
        [ProtoBuf.ProtoMember(1)]
        public string UnitName { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public double UnitArea { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public bool WithCrossVentilation { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public bool ShadingProvided { get; set; }

    }
    /// <summary>
    /// One row of free-area percentage limits, matched by risk location and whether cross
    /// ventilation is present.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class PartOFreeArea
    {
        [ProtoBuf.ProtoMember(1)]
        public string RiskLocation { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public bool WithCrossVentilation { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public double TargetPercentMaxOfFloorArea { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public double TargetPercentMaxOfGlazingArea { get; set; }
        [ProtoBuf.ProtoMember(5)]
        public double TargetPercentMaxOfBedroomArea { get; set; }

        public PartOFreeArea(string riskLocation, bool withCrossVentilation, double targetPercentMaxOfFloorArea,
            double targetPercentMaxOfGlazingArea, double targetPercentMaxOfBedroomArea)
        {
            RiskLocation = riskLocation;
            WithCrossVentilation = withCrossVentilation;
            TargetPercentMaxOfFloorArea = targetPercentMaxOfFloorArea;
            TargetPercentMaxOfGlazingArea = targetPercentMaxOfGlazingArea;
            TargetPercentMaxOfBedroomArea = targetPercentMaxOfBedroomArea;
        }

        public PartOFreeArea()
        {

        }
    }

    /// <summary>
    /// Rows inside Criteria are instances of this same class that set only the five constructor
    /// values and leave the three lists null.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class PartOCriterion : AssessmentCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public string FacadeOrientation { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public string RiskLocation { get; set; }
        [ProtoBuf.ProtoMember(3)]
        public bool WithCrossVentilation { get; set; }
        [ProtoBuf.ProtoMember(4)]
        public double TargetPercentMaxAreaOfGlazing { get; set; }
        [ProtoBuf.ProtoMember(5)]
        public double TargetPercentMaxAreaOfGlazingInMostGazedRoom { get; set; }
        /// <summary>
        /// Glazing-limit rows, each with an orientation, risk location, cross-ventilation flag and
        /// two percentages; filled by LoadDefaults.
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public List<PartOCriterion> Criteria;
        [ProtoBuf.ProtoMember(7)]
        public List<PartOUnitInfo> UnitInfo;
        [ProtoBuf.ProtoMember(8)]
        public string ExcelReportType { get; set; }
        [ProtoBuf.ProtoMember(9)]
        public double DefaultFrameWidth { get; set; } = 10;
        [ProtoBuf.ProtoMember(10)]
        public double DefaultFrameHeight { get; set; } = 10;
        [ProtoBuf.ProtoMember(11)]
        public List<PartOFreeArea> FreeAreaCriteria;

        /// <summary>
        /// Leaves all three lists null until LoadDefaults, LoadDefaultUnitInfo or deserialisation
        /// fills them.
        /// </summary>
        public PartOCriterion()
        {

        }

        public PartOCriterion(string facadeOrientation, string riskLocation, bool withCrossVentilation, double targetPercentMaxAreaOfGlazing, double targetPercentMaxAreaOfGlazingInMostGazedRoom)
        {
            FacadeOrientation = facadeOrientation;
            RiskLocation = riskLocation;
            WithCrossVentilation = withCrossVentilation;
            TargetPercentMaxAreaOfGlazing = targetPercentMaxAreaOfGlazing;
            TargetPercentMaxAreaOfGlazingInMostGazedRoom = targetPercentMaxAreaOfGlazingInMostGazedRoom;

        }
        public override void LoadDefaults()
        {
            // Only RiskLocation is defaulted at this level; FacadeOrientation and
            // WithCrossVentilation keep their type defaults.
            ExcelReportType = "FutureHomes";
            RiskLocation = "Moderate";
            // Sixteen rows cover every mix of four orientations, two risk locations and cross
            // ventilation on or off; for example South, High, without cross ventilation allows 11
            // for both percentages.
            Criteria = new List<PartOCriterion>() {
                    new PartOCriterion("North", "High", true, 15, 37),
                    new PartOCriterion("East", "High", true, 18, 37),
                    new PartOCriterion("South", "High", true, 15, 22),
                    new PartOCriterion("West", "High", true, 11, 22),

                    new PartOCriterion("North", "Moderate", true, 18, 37),
                    new PartOCriterion("East", "Moderate", true, 18, 37),
                    new PartOCriterion("South", "Moderate", true, 15, 30),
                    new PartOCriterion("West", "Moderate", true, 18, 37),

                    new PartOCriterion("North", "High", false, 15, 26),
                    new PartOCriterion("East", "High", false, 11, 18),
                    new PartOCriterion("South", "High", false, 11, 11),
                    new PartOCriterion("West", "High", false, 11, 18),

                    new PartOCriterion("North", "Moderate", false, 18, 26),
                    new PartOCriterion("East", "Moderate", false, 18, 26),
                    new PartOCriterion("South", "Moderate", false, 15, 15),
                    new PartOCriterion("West", "Moderate", false, 11, 11),
            };

            // Four rows, one for each risk location and cross-ventilation pair; for example
            // Moderate with cross ventilation gives 9, 55 and 4.
            FreeAreaCriteria = new List<PartOFreeArea>() {
                new PartOFreeArea("High", true, 6, 70, 13),
                new PartOFreeArea("Moderate", true, 9, 55, 4),
                new PartOFreeArea("High", false, 10, 95, 13),
                new PartOFreeArea("Moderate", false, 12, 80, 4)
     
            };
        }
        public void LoadDefaultUnitInfo(List<Room> rooms)
        {
            // An empty room list returns at once and leaves any existing UnitInfo untouched.
            if ((rooms as IList<Room>).HasNoElement())
                return;

            IEnumerable<IGrouping<string, Room>> roomsByFlatName;
            bool buildingNamePriority = false;
            // A single room with an empty description switches every room to grouping by building
            // name, so the two keys are never mixed; keys are lower-cased, so "Flat 1" and "flat
            // 1" form one unit.
            if (rooms.Any(r => string.IsNullOrEmpty(r.Description)))
            {
                buildingNamePriority = true;
                roomsByFlatName = rooms.GroupBy(r => r.BuildingName.ToLower());
            }
            else
                roomsByFlatName = rooms.GroupBy(r => r.Description.ToLower());

            // Replaces the previous list, so flags set on earlier entries are lost.
            UnitInfo = new List<PartOUnitInfo>();
            foreach (var grouped in roomsByFlatName)
            {
                // Groups with an empty or blank key are skipped and their rooms belong to no unit.
                if (!string.IsNullOrWhiteSpace(grouped.Key))
                {
                    var rs = grouped.ToList();
                    // Face areas of the unit's rooms are summed and rounded to two decimals, e.g.
                    // 12.341 + 20.2 = 32.541 becomes 32.54.
                    var unitArea = Helper.Round(rs.Sum(r => r.Face.Area), 2);
                    // The name keeps the original casing of the group's first room, not the
                    // lower-cased key.
                    var unitName = buildingNamePriority ? rs.First().BuildingName : rs.First().Description;
                    UnitInfo.Add(new PartOUnitInfo { UnitName = unitName, UnitArea = unitArea, WithCrossVentilation = false, ShadingProvided=false });
                }
            }
        }
    }
}
