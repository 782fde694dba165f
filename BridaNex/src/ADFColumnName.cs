/*
 * Defines integer codes for one group of result columns, one constant per column, numbered upward
 * from 400, plus a check that tells whether a code falls in this group's block. The codes are
 * plain ints, so callers can compare or switch on them. IsInRange can sort a code into this group
 * before its exact value is examined.
 */
namespace BridaNex
{
    public class ADFColumnName
    {
        /// <summary>
        /// Existing is the lowest code in the block and also serves as the lower bound in
        /// IsInRange.
        /// </summary>
        public const int Existing = 400;
        public const int Proposed = 401;
        public const int Ratio = 402;
        public const int PassValue = 403;
        public const int MeetsCriteria = 404;
        public const int Loss = 405;
        public const int CalculationDate = 406;
        public const int CalculationVersion = 407;
        public const int CalculationMethod = 408;
        public const int RoomSurfaceArea = 409;
        public const int AvgSurfaceRefl = 410;
        public const int ExistingSC = 411;
        public const int ProposedSC = 412;
        public const int ADFMethod = 413;
        public const int FloorReflectance = 414;
        public const int CeilingReflectance = 415;
        public const int WallReflectance = 416;
        public const int AreaWeightedAvgReflectance = 417;
        public const int CeilingHeight = 418;
        public const int FloorArea = 419;
        public const int Perimeter = 420;
        public const int TALDETECExcludeWindowArea = 421;
        public const int StructuralWindowArea = 422;
        public const int WindowHeight = 423;
        public const int WindowWidth = 424;
        public const int WallAreaBelowCentreOfWindow = 425;
        public const int WallAreaAboveCentreOfWindow = 426;
        public const int FloorWallReflectance = 427;
        public const int CeilingWallReflectance = 428;
        public const int GlassTransmittance = 429;
        public const int MaintenanceFactor = 430;
        public const int GlazedArea = 431;
        public const int ClearSkyAngleExisting = 432;
        public const int ClearSkyAngleProposed = 433;
        public const int BelowWPFactor = 434;
        public const int GlazingMultiplier = 435;
        public const int RoomADFExisting = 436;
        public const int RoomADFProposed = 437;
        public const int GlazedAreaBelow = 438;
        public const int PercentOfLoss = 439;
        public const int DaylightLoss = 440;
        public const int ExposureFactor = 441;
        public const int SpecialExposureFactor = 442;

        /// <summary>
        /// True for 400 through 499 inclusive, so the test covers the whole block and not just the
        /// 43 codes declared here; for example 442 and 480 both pass, while 399 and 500 fail.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return (ColumnName >= ADFColumnName.Existing && ColumnName <= 499);
        }
    }
}
