/*
 * Assigns integer codes 1100 to 1143 to one column group, with no range check of its own. After
 * the nine shared leading codes, the Existing and Proposed values are split into average, minimum,
 * uniformity and maximum variants, alongside room geometry and percent-of-room measures.
 */
namespace BridaNex
{
    public class DFColumnName
    {
        public const int Existing = 1100;
        public const int Proposed = 1101;
        public const int Ratio = 1102;
        public const int PassValue = 1103;
        public const int MeetsCriteria = 1104;
        public const int Loss = 1105;
        public const int CalculationDate = 1106;
        public const int CalculationVersion = 1107;
        public const int CalculationMethod = 1108;
        /// <summary>
        /// Codes 1109 to 1112 hold the Existing-side set, and 1113 to 1116 repeat the same order
        /// for the Proposed side.
        /// </summary>
        public const int AverageDFExisting = 1109;
        public const int MinDFExisting = 1110;
        public const int UniformityExisting = 1111;
        public const int Uniformity1Existing = 1112;
        public const int AverageDFProposed = 1113;
        public const int MinDFProposed = 1114;
        public const int UniformityProposed = 1115;
        public const int Uniformity1Proposed = 1116;
        public const int MeetsRoomDepth = 1117;
        public const int MeetsRoomViewOfSky = 1118;
        public const int MaxRoomDepth = 1119;
        public const int ADFReq = 1120;
        public const int ADFReqMin = 1121;
        public const int MedianDiffuseHrIllum = 1122;
        public const int EffectiveArea = 1123;
        public const int RoomDepth = 1124;
        public const int RoomWidth = 1125;
        public const int WindowHeadHeight = 1126;
        public const int AvgSurfaceReflection = 1127;
        public const int UniformityFactor = 1128;
        public const int LeftSideEquation = 1129;
        public const int RightSideEquation = 1130;
        public const int Area = 1131;
        public const int RequiredPercentOfSpace = 1132;
        public const int PercentOfRoomEx = 1133;
        public const int PercentOfRoomPr = 1134;
        public const int PercentOfRoomMinEx = 1135;
        public const int PercentOfRoomMinPr = 1136;
        public const int ExistingMin = 1137;
        public const int ProposedMin = 1138;
        public const int RequiredPercentOfSpaceMin = 1139;
        public const int MedianDF = 1140;
        public const int MaxRoomDepthComment = 1141;
        /// <summary>
        /// MaxDFExisting and MaxDFProposed sit at the end, apart from 1109 to 1116, so the per-side
        /// codes do not form one contiguous run.
        /// </summary>
        public const int MaxDFExisting = 1142;
        public const int MaxDFProposed = 1143;
    }
}
