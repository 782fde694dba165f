/*
 * Holds fixed integer keys for window and amenity results; the window keys leave gaps (6 to 9, 12,
 * 13, 18 and 19 are unassigned), and the amenity keys reuse 0 to 2, so the two sets overlap.
 */
namespace DrasaVan.DataAccessLayer
{
    public class WindowResultKey
    {
        /// <summary>
        /// These are static readonly rather than const, so they are read at run time and cannot be
        /// used as case labels in a switch.
        /// </summary>
        public static readonly int VSCEx = 0;
        public static readonly int VSCPr = 1;
        public static readonly int SunlightSummerExisting = 2;
        public static readonly int SunlightWinterExisting = 3;
        public static readonly int SunlightSummerProposed = 4;
        public static readonly int SunlightWinterProposed = 5;

        public static readonly int HSCEx = 10;
        public static readonly int HSCPr = 11;

        public static readonly int ADFUpperEx = 14;
        public static readonly int ADFUpperPr = 15;
        public static readonly int ADFBelowEx = 16;
        public static readonly int ADFBelowPr = 17;

        public static readonly int SunlightExposureEx = 20;
        public static readonly int SunlightExposurePr = 21;
    }

    public class AmenityResultKey
    {
        public static readonly int LitAreaEx = 0;
        public static readonly int LitAreaPr = 1;
        public static readonly int EffectiveArea = 2;
    }
}
