/*
 * Holds one row of window results, with every property tagged by a SELLARIOAttr display name. The
 * row covers building, floor and room references, the VSC value, existing and proposed annual
 * figures, winter figures with Pr/Ex and TALDETEC criteria columns, room-level figures, and
 * details of the VSC calculation.
 */
using BridaNex;

namespace ZENVELOR.CommonForms.ViewModel
{
    public class WindowView
    {
        /// <summary>
        /// CountID is the only numeric property; every other value, figures included, is held as a
        /// string.
        /// </summary>
        [SELLARIOAttr(DisplayName = "S/N")]
        public int CountID { get; set; }

        [SELLARIOAttr(DisplayName = "Building Ref")]
        public string BuildingRef { get; set; }
        [SELLARIOAttr(DisplayName = "Floor Ref")]
        public string FloorRef { get; set; }
        [SELLARIOAttr(DisplayName = "Room Ref")]
        public string RoomRef { get; set; }
        [SELLARIOAttr(DisplayName = "Id")]
        public string Id { get; set; }

        [SELLARIOAttr(DisplayName = "VSC")]
        public string VSC { get; set; }
        [SELLARIOAttr(DisplayName = "Annual Existing")]
        public string AnnualExisting { get; set; }
        [SELLARIOAttr(DisplayName = "Annual Proposed")]
        public string AnnualProposed { get; set; }
        /// <summary>
        /// AnnualDiff and WinterDiff share the "Pr/Ex" display name, so the two can be told apart
        /// only by position.
        /// </summary>
        [SELLARIOAttr(DisplayName = "Pr/Ex")]
        public string AnnualDiff { get; set; }
        /// <summary>
        /// The same "Meets TALDETEC Criteria" header follows each measure, so each pass/fail column only
        /// makes sense next to the value column before it.
        /// </summary>
        [SELLARIOAttr(DisplayName = "Meets TALDETEC Criteria")]
        public string AnnualTest { get; set; }
        /// <summary>
        /// WinterExisting is shown simply as "Winter", and unlike the annual group there is no
        /// winter proposed property.
        /// </summary>
        [SELLARIOAttr(DisplayName = "Winter")]
        public string WinterExisting { get; set; }
        [SELLARIOAttr(DisplayName = "Pr/Ex")]
        public string WinterDiff { get; set; }
        [SELLARIOAttr(DisplayName = "Meets TALDETEC Criteria")]
        public string WinterTest { get; set; }

        [SELLARIOAttr(DisplayName = "Room Annual")]
        public string RoomAnnualEX { get; set; }
        [SELLARIOAttr(DisplayName = "Meets TALDETEC Criteria")]
        public string RoomAnnualTest { get; set; }
        [SELLARIOAttr(DisplayName = "Room Winter")]
        public string RoomWinterEx { get; set; }
        [SELLARIOAttr(DisplayName = "Meets TALDETEC Criteria")]
        public string RoomWinterTest { get; set; }

        /// <summary>
        /// The last three properties describe the VSC calculation itself: when it ran, its version
        /// and its method.
        /// </summary>
        [SELLARIOAttr(DisplayName = "Datetime VSC")]
        public string CalcDatetimeVSC { get; set; }
        [SELLARIOAttr(DisplayName = "Version VSC")]
        public string VersionVSC { get; set; }
        [SELLARIOAttr(DisplayName = "Calc Method VSC")]
        public string CalcMethodVSC { get; set; }
    }
}
