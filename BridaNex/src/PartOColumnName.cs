/*
 * Holds integer codes 2001 to 2033 for one group of columns that mixes unit-level, room-level,
 * window-level and pane-level fields, with no range or repeating-column checks.
 */
namespace BridaNex
{
    public class PartOColumnName
    {
        public const int UnitArea = 2001;
        public const int WithCrossVentilation = 2002;
        public const int RiskLocation = 2003;
        public const int UnitGlazedArea = 2004;
        /// <summary>
        /// Each glazed-area percentage has a value, a target and a meets-criteria code: 2005, 2012
        /// and 2014 for the unit, and 2010, 2013 and 2015 for the most glazed room.
        /// </summary>
        public const int UnitGlazedAreaPercentOf = 2005;
        public const int WindowGlazedArea = 2006;
        public const int RoomGlazedArea = 2007;
        public const int MostGlazedRoom = 2008;
        public const int MostGlazedRoomGlazedArea = 2009;
        public const int MostGlazedRoomGlazedAreaPercentOf = 2010;
        public const int LargetFacadeOrientation = 2011;
        public const int UnitGlazedAreaPercentOfTarget = 2012;
        public const int MostGlazedRoomGlazedAreaPercentOfTarget = 2013;
        public const int UnitGlazedAreaPercentOfMeetsCriteria = 2014;
        public const int MostGlazedRoomGlazedAreaPercentOfMeetsCriteria = 2015;
        /// <summary>
        /// From WindowNumber onward the codes concern single windows and their panes, ending with
        /// the two opening angles.
        /// </summary>
        public const int WindowNumber = 2016; 
        public const int PaneNumber = 2017;
        public const int WindowClockFace = 2018;
        public const int WindowOrientationOnPlot = 2019;
        public const int PaneOpeningType = 2020;
        public const int PaneOpenable = 2021;
        public const int PaneGlazedArea = 2022;
        public const int PaneWidth = 2023;
        public const int PaneHeight = 2024;
        public const int PaneGlazingEntry = 2025;
        public const int PaneSashWidth = 2026;
        public const int PaneSashHeight = 2027;
        public const int WindowAccessible = 2028;
        public const int WindowRestricted = 2029;
        public const int RestrictionLimit = 2030;
        public const int InsideWallToFrameDistance = 2031;
        public const int DaytimeOpeningAngle = 2032;
        public const int NighttimeOpeningAngle = 2033;
    }
}
