/*
 * Maps each CSV column of the summary and facade reports to a numeric id. Most ids alias constants
 * in the BridaNex column-name types. C# requires a const initialiser to be a constant, so those
 * members are constants too, and their values are copied into every use at build time. Renumbering
 * one of them therefore changes the matching id here with no edit to this file.
 */
namespace SelteVel.Reports
{
    /// <summary>
    /// Column ids of the CSV summary and facade reports (CsvReport). Ids shared with the other
    /// reports take the same numbers as the header layouts (ReportColumns, BridaNex *ColumnName).
    /// </summary>
    public static class ColNum
    {
        public const int BuildingRef = 1, FloorRef = 2, RoomRef = 3, RoomAttribute = 4, PropertyType = 5, RoomUse = 6, WindowRef = 7;
        /// <summary>
        /// Id 8 is not defined here; the SketchUp export uses 8 for its TrafficLightId8ID column.
        /// </summary>
        public const int WindowOrientation = 9, RoomArea = 10;
        /// <summary>
        /// The facade ids reuse 1 and 10, the values of BuildingRef and RoomArea, so an id only has
        /// meaning together with the report that reads it.
        /// </summary>
        public const int Facade_Group_Name = 1, Vertex_Area = 10;
        /// <summary>
        /// 200 and 201 are literals, and they equal LitAreaExisting200ID and LitAreaProposed201ID
        /// in DrasaVanAttributes.
        /// </summary>
        public const int DD_Existing = 200, DD_Proposed = 201;
        public const int DAcase_Existing = BridaNex.ADFColumnName.Existing, ADF_Existing = BridaNex.ADFColumnName.Proposed;
        public const int ADF_Existing_Mirror = BridaNex.ADFColumnName.ClearSkyAngleExisting, ADFW_Mirror = BridaNex.ADFColumnName.ClearSkyAngleProposed;
        public const int AreaAboveWP_Existing = BridaNex.ADFColumnName.GlazedArea, AreaBelowWP_Existing = BridaNex.ADFColumnName.GlazedAreaBelow;
        public const int RoomPerimeter = BridaNex.ADFColumnName.Perimeter, WallHeight = BridaNex.ADFColumnName.CeilingHeight;
        /// <summary>
        /// VSCRatioPercentage and VSCCriteriaPercentage are literals, unlike the rest of this
        /// declaration, so they stay fixed if VSCColumnName is renumbered; the same holds for the
        /// last two ids of the APSH and WPSH groups below.
        /// </summary>
        public const int VSCExisting = BridaNex.VSCColumnName.Existing, VSCProposed = BridaNex.VSCColumnName.Proposed, VSCRatio = BridaNex.VSCColumnName.Ratio,
            VSCCriteria = BridaNex.VSCColumnName.MeetsCriteria, VSCExistingPercentage = BridaNex.VSCColumnName.PercentOfEx,
            VSCProposedPercentage = BridaNex.VSCColumnName.PercentOfPr, VSCRatioPercentage = 618, VSCCriteriaPercentage = 619;
        public const int APSH_Existing = BridaNex.APSHColumnName.Existing, APSH_Proposed = BridaNex.APSHColumnName.Proposed, APSH_Ratio = BridaNex.APSHColumnName.Ratio,
            APSH_Criteria = BridaNex.APSHColumnName.MeetsCriteria, APSH_Existing_Percent = BridaNex.APSHColumnName.PercentOfEx,
            APSH_Proposed_Percent = BridaNex.APSHColumnName.PercentOfPr, APSH_Ratio_Percent = 714, APSH_Criteria_Percentage = 715;
        public const int WPSH_Existing = BridaNex.WPSHColumnName.Existing, WPSH_Proposed = BridaNex.WPSHColumnName.Proposed, WPSH_Ratio = BridaNex.WPSHColumnName.Ratio,
            WPSH_Criteria = BridaNex.WPSHColumnName.MeetsCriteria, WPSH_Existing_Percent = BridaNex.WPSHColumnName.PercentOfEx,
            WPSH_Proposed_Percent = BridaNex.WPSHColumnName.PercentOfPr, WPSH_Ratio_Percent = 1013, WPSH_Criteria_Percentage = 1014;
        public const int APSH_Existing_Room = BridaNex.RoomAPSHColumnName.Existing, APSH_Proposed_Room = BridaNex.RoomAPSHColumnName.Proposed;
        public const int WPSH_Existing_Room = BridaNex.RoomWPSHColumnName.Existing, WPSH_Proposed_Room = BridaNex.RoomWPSHColumnName.Proposed;
    }
}
