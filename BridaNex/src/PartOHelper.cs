namespace BridaNex
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates helper methods for the 2021 updates for PartO compliance for new homes
    /// </summary>
    public class PartOHelper
    {
        /// <summary>
        /// Dynamic room indexes for nameing rooms uniquely in room types
        /// </summary>
        int bedroomIndex, bathroomIndex, otherRoomIndex, enSuiteRoomIndex;

        /// <summary>
        /// Constructor to assign default initial values.
        /// </summary>
        public PartOHelper()
        {
            // set dynamic room indexes
            bedroomIndex = bathroomIndex = otherRoomIndex = enSuiteRoomIndex = 0;

            // define almost fixed room types that reset upon utilization
            DefineRoomTypes();

            // define window opening types along with window opening angles and other properties, termed as pane for better understanding.
            DefinePaneInfo();
        }

        /// <summary>
        /// All opening types with corresponding info of opening angle, inclusion in openable area etc
        /// </summary>
        public Dictionary<string, PartOPaneInfo> PaneOpeningTypes = new Dictionary<string, PartOPaneInfo>(StringComparer.OrdinalIgnoreCase); //Window openings

        /// <summary>
        /// Fixed room types (that resets upon utilization) as per the PartO 2021 Compliance method
        /// </summary>
        Dictionary<string, string> futureHomeRoomTypes;

        /// <summary>
        /// defines a selection of room types to be used.
        /// (uses only limited set of rooms, especially for those defined multiple times)
        /// (room type, show room type -> either show itself or <Bedroom 1> of <Bedroom>)
        /// </summary>
        private void DefineRoomTypes()
        {
            // (roomType, show)
            futureHomeRoomTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase){
                { "Hall", "Hall" },
                { "Living", "Living" },
                { "Living/ Dining", "Living/ Dining" },
                { "Living/ Kitchen/ Dining", "Living/ Kitchen/ Dining" },
                { "Kitchen", "Kitchen" },
                { "Kitchen/ Dining", "Kitchen/ Dining" },
                { "Dining", "Dining" },
                { "Family", "Family" },
                { "Family/ Dining", "Family/ Dining" },
                { "Utility", "Utility" },
                { "WC", "WC" },
                { "Landing", "Landing" },
                { "Study", "Study" },
                { "Bedroom 1", "Bedroom 1" },
                { "Bedroom 2", "Bedroom 2" },
                { "Bedroom 3", "Bedroom 3" },
                { "Bedroom 4", "Bedroom 4" },
                { "Bedroom 5", "Bedroom 5" },
                { "Bedroom 6", "Bedroom 6" },
                { "Bathroom 1", "Bathroom 1" },
                { "Bathroom 2", "Bathroom 2" },
                { "En-suite 1", "En-suite 1" },
                { "En-suite 2", "En-suite 2" },
                { "En-suite 3", "En-suite 3" },
                { "Dressing", "Dressing" },
                { "Other 1", "Other 1" },
                { "Other 2", "Other 2" },
                { "Other 3", "Other 3" },
                { "Other 4", "Other 4" },
            };
        }

        /// <summary>
        /// defining all window opening types along with window opening angles and other properties, termed as pane for better understanding.
        /// </summary>
        private void DefinePaneInfo()
        {
            // type / area? / angle ("90"=>90deg, "calc"=>typical, "input"=>user-defined angle)
            PaneOpeningTypes["Fixed pane"] = new PartOPaneInfo("Fixed pane", false, false, "0"); //Standardized Fixed panes and doors
            // Arguments are type, whether it counts towards openable area, whether the width is
            // flipped for equivalent area, and the opening angle code.
            PaneOpeningTypes["Front door"] = new PartOPaneInfo("Front door", false, false, "0");
            PaneOpeningTypes["Top hung"] = new PartOPaneInfo("Top hung", true, false, "calc"); //Openable Windows (as per Green Book)
            PaneOpeningTypes["Side hung"] = new PartOPaneInfo("Side hung", true, true, "calc");
            PaneOpeningTypes["Sash"] = new PartOPaneInfo("Sash", true, false, "90");
            PaneOpeningTypes["Sliding or bifold window"] = new PartOPaneInfo("Sliding or bifold window", true, false, "90");
            PaneOpeningTypes["Other door (hinged)"] = new PartOPaneInfo("Other door (hinged)", true, true, "90"); //Non-standardized Doors
            PaneOpeningTypes["Other door (sliding)"] = new PartOPaneInfo("Other door (sliding)", true, false, "90");
            PaneOpeningTypes["Other door (bifold)"] = new PartOPaneInfo("Other door (bifold)", true, false, "90");
            PaneOpeningTypes["Inward - Side hung"] = new PartOPaneInfo("Inward - Side hung", true, true, "input"); //Not categorised in Green Book
            PaneOpeningTypes["Inward - top/bottom hung"] = new PartOPaneInfo("Inward - top/bottom hung", true, false, "input");
            PaneOpeningTypes["Rooflight - centre pivot"] = new PartOPaneInfo("Rooflight - centre pivot", true, false, "input");
            PaneOpeningTypes["Rooflight - top pivot"] = new PartOPaneInfo("Rooflight - top pivot", true, false, "input");
        }

        /// <summary>
        /// Gets the finalized room type for a given room type.
        /// For the Living or Future Home method for PartO, room type could be able to specify room types with numbered room index (beside some by default ones)
        /// Some of the room types have a possibility to be numbered uniquely (specifically <bedroom 1 - bedroom 6> and <bath->, and so the process uses a counter to check the index)
        /// </summary>
        /// <param name="roomType">room type of the room</param>
        public string GetFutureHomeRoomType(string roomType)
        {
            // Exact matches use the case-insensitive dictionary; the keyword checks that follow
            // are ordered from most to least specific so combined rooms are not taken for a single
            // one.
            string roomTypeUpper = roomType.ToUpper();
            if (futureHomeRoomTypes.ContainsKey(roomType))
                return futureHomeRoomTypes[roomType];
            else if (roomTypeUpper.Contains("LIVING") && roomTypeUpper.Contains("KITCHEN") && roomTypeUpper.Contains("DINING"))//Living/Kitchen/Dining
                return futureHomeRoomTypes["Living/ Kitchen/ Dining"];
            else if (roomTypeUpper.Contains("LIVING") && roomTypeUpper.Contains("DINING"))//Living/Dining
                return futureHomeRoomTypes["Living/ Dining"];
            else if (roomTypeUpper.Contains("KITCHEN") && roomTypeUpper.Contains("DINING"))//Kitchen/Dining
                return futureHomeRoomTypes["Kitchen/ Dining"];
            else if (roomTypeUpper.Contains("FAMILY") && roomTypeUpper.Contains("DINING"))//Family/Dining
                return futureHomeRoomTypes["Family/ Dining"];

            else if (roomTypeUpper.StartsWith("LIVING")) //living in other name e.g living room, etc
                return futureHomeRoomTypes["Living"];

            else if (roomTypeUpper.StartsWith("BEDROOM")) //Bedrooms are unique
            {
                // Each call takes the next number, stopping at 6, so the seventh and later
                // bedrooms all map to Bedroom 6.
                if (bedroomIndex + 1 < 7) bedroomIndex++; //bedroom 1 - 6
                return futureHomeRoomTypes[string.Format("Bedroom {0}", bedroomIndex)];
            }
            else if (roomTypeUpper.StartsWith("BATHROOM")) //Bathrooms are unique
            {
                // Bathroom only ever reaches 1, so every bathroom maps to Bathroom 1.
                if (bathroomIndex + 1 < 2) bathroomIndex++; //bathroom 1
                return futureHomeRoomTypes[string.Format("Bathroom {0}", bathroomIndex)];
            }
            else if (roomTypeUpper.StartsWith("EN-SUITE")) //ensuites are unique
            {
                // The counter stops at 2, so later en-suites share En-suite 2; the lookup ignores
                // case, so "En-Suite" still matches.
                if (enSuiteRoomIndex + 1 < 3) enSuiteRoomIndex++; //en-suite 1 - 2
                return futureHomeRoomTypes[string.Format("En-Suite {0}", enSuiteRoomIndex)];
            }
            else //numbered as Other 1, other 2 and others unexpected return Other 3
            {
                // Unmatched rooms are numbered Other 1 to 3 and further ones stay at Other 3;
                // Other 4 is never produced here.
                if (otherRoomIndex + 1 < 4) otherRoomIndex++; //Other 1 - 3
                return futureHomeRoomTypes[string.Format("Other {0}", otherRoomIndex)];
            }
        }

        /// <summary>
        /// PartO pane area calucations
        /// gradient - m
        /// </summary>
        /// <param name="lengthRatio">for lowest of the pane's width / height and the other</param>
        public double GetGradientM(double lengthRatio)
        {
            // The ratio bands are under 0.5, 0.5 to under 1, 1 to under 2, and 2 or more; the
            // middle two bands give the same gradient.
            if (lengthRatio < 0.5)
                return 0.06;
            else if (lengthRatio >= 0.5 && lengthRatio < 1)
                return 0.048;
            else if (lengthRatio >= 1 && lengthRatio < 2)
                return 0.048;
            else
                return 0.038;
        }

        /// <summary>
        /// PartO pane area calucations
        /// CdMax
        /// </summary>
        /// <param name="lengthRatio">for lowest of the pane's width / height and the other</param>
        public double GetCoefficientCdMax(double lengthRatio)
        {
            // Uses the same bands as GetGradientM, with the coefficient falling as the ratio
            // grows.
            if (lengthRatio < 0.5)
                return 0.612;
            else if (lengthRatio >= 0.5 && lengthRatio < 1)
                return 0.589;
            else if (lengthRatio >= 1 && lengthRatio < 2)
                return 0.563;
            else
                return 0.548;
        }

        /// <summary>
        /// retrieves the optimum opening angle to allow for daylight window in the same direction (Green Book Method)
        /// (Common opening angles for windows from Green Book's Table 5.10)
        /// </summary>
        public double GetDaytimeOpeningAngle(string type, double width, double height, double distanceToInsideWall, double windowRestrictionLimit)
        {
            type = type.ToUpper();
            // Top-hung panes swing on their height; every other type uses the width.
            double upperLimit = type == "TOP HUNG" ? height : width;

            // get angle
            double defaultFloorOffsetLevel = 650; // const
            double daylightClearance = 20; // const, small delta
            // The limit is capped at the pane size, so the sine ratio is at most one; e.g.
            // distance 300 gives 370, and a height of 1000 gives asin(0.37), about 21.7 degrees.
            double limit = Math.Min((defaultFloorOffsetLevel - distanceToInsideWall) + daylightClearance, upperLimit); // 650 is the assumed floor level
            // A positive restriction limit replaces the computed one; a limit above the pane size
            // or a zero size makes Asin return NaN.
            double angle = Helper.ToDegree(Math.Asin(((windowRestrictionLimit > 0 ? windowRestrictionLimit : limit) / upperLimit)));

            return angle;
        }
    }

    /// <summary>
    /// Pane info for each opening type.
    /// </summary>
    public class PartOPaneInfo
    {
        /// <summary>
        /// One entry per opening type; the angle code is "0", "90", "calc" or "input".
        /// </summary>
        public string OpeningType;
        public bool Openable;
        public bool FlipWidthForEqvArea;
        public string OpeningAngleCode; //"90" -> 90deg;"calc" -> typical;"input" -> user-defined

        public PartOPaneInfo(string openingType, bool openable, bool flipWidth, string openingAngleCode)
        {
            this.OpeningType = openingType;
            this.Openable = openable;
            this.FlipWidthForEqvArea = flipWidth;
            this.OpeningAngleCode = openingAngleCode;
        }
    }
}
