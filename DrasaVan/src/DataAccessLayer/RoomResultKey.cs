/*
 * Two tables of integer constants and one helper. RoomResultKey gives each room result a fixed
 * slot from 0 to 87 with Size as the slot count, and RoomResultSizeKey gives array lengths that
 * GetDefaultArray fills with -1.0. Nothing here links a key to a length, so the caller pairs them;
 * a new result needs a new key value, a raised Size and, where it holds an array, a length
 * constant.
 */
using System.Linq;

namespace DrasaVan.DataAccessLayer
{
    /// <summary>
    /// Fields are static readonly rather than const, so their values are read at run time and
    /// cannot serve as switch case labels or attribute arguments; each value from 0 to 87 is used
    /// by exactly one field.
    /// </summary>
    public class RoomResultKey
    {
        //ROL Results
        public static readonly int ROLEx= 0;
        /// <summary>
        /// Most results come in pairs whose Ex and Pr members sit in adjacent slots, the Ex one
        /// first, as 0 and 1 here.
        /// </summary>
        public static readonly int ROLPr = 1;

        //DD Results
        public static readonly int DDEx = 2;
        public static readonly int DDPr = 3;


        //SPSH Results
        public static readonly int SPSHEx = 4;
        public static readonly int SPSHPr = 5;

        //WPSH Results
        public static readonly int WPSHEx = 6;
        public static readonly int WPSHPr = 7;


        //DF_BREEAM_LitArea Results
        public static readonly int DF_BREEAM_LitAreaEx = 8;
        public static readonly int DF_BREEAM_LitAreaPr = 9;

        // Annual Daylight Factor(B) Results
        public static readonly int ADF_BREEAM_Ex = 10;
        public static readonly int ADF_BREEAM_Pr = 11;
      
        // DI Lit Area Results
        public static readonly int DILitAreaBREEAM = 12;

       //   SDA Lit Area Results
        public static readonly int SDALitAreaLEED = 13;

        // Daylight Factor Min Requirements for the Calculated area, BREEAM
        public static readonly int DF_BREEAM_MinEx = 14;
        /// <summary>
        /// Single keys such as 12, 13, 16 and 17 sit between pairs, so the parity of a slot does
        /// not tell whether it is an Ex or a Pr key.
        /// </summary>
        public static readonly int DF_BREEAM_MinPr = 15;

        //DI ReqLumenHours Results
        public static readonly int DIReqLuxHrsBREEAM = 16;

        public static readonly int DIOffsetFromPerimeterBREEAM= 17;


        public static readonly int ASEEx = 18;
        public static readonly int ASEPr = 19;


        public static readonly int DIWlpHrBREEAM = 20;
        public static readonly int DIOccupiedHrBREEAM = 21;


        public static readonly int SDAAvgLuxLEED = 22;
        public static readonly int SDAOccupiedHrLEED = 23;

        public static readonly int SDALitAreaEN = 24;
        public static readonly int SDALitAreaMinEN = 25;
        public static readonly int SDAAvgLuxEN = 26;
        public static readonly int SDAOccupiedHrEN = 27;

        public static readonly int DIFactorsBREEAM = 28;
        public static readonly int SDAFactorsEN = 29;
        public static readonly int SDAFactorsLEED = 30;
        public static readonly int ASEFactorsLEED = 31;

        public static readonly int ViewResults = 32;

        /// <summary>
        /// Here the Ex key takes the odd slot 33 and its Pr partner 34.
        /// </summary>
        public static readonly int SEEx = 33;
        public static readonly int SEPr = 34;
        // EFA SDA Results
        public static readonly int SDALitAreaEFA = 35;
        public static readonly int SDAAvgLuxEFA = 36;
        public static readonly int SDAOccupiedHrEFA = 37;
        public static readonly int SDAFactorsEFA = 38;

        // EFA UDI Results
        public static readonly int UDILitAreaEFA = 39;
        public static readonly int UDIFactorsEFA = 40;

        // BSEN SDA Results
        public static readonly int SDAFactorsBSEN = 41;
        public static readonly int SDALitAreaBSEN = 42;
        public static readonly int SDAOccupiedHrBSEN = 43;
        public static readonly int SDAMedianLuxBSEN = 44;

        public static readonly int PointInTimeLitAreaPr = 45;
        public static readonly int PointInTimeAvgLuxPr = 46;

        public static readonly int DFFactorsEN = 47;
        public static readonly int DFFactorsBSEN = 48;

        public static readonly int DF_EN_LitAreaEx = 49;
        public static readonly int DF_EN_LitAreaPr = 50;

        public static readonly int ADF_EN_Existing = 51;
        public static readonly int ADF_EN_Proposed = 52;

        // Daylight Factor Min Requirements for required area
        public static readonly int DF_EN_MinEx = 53;
        public static readonly int DF_EN_MinPr = 54;

        // Daylight Factor BSEN Results
        public static readonly int DF_BSEN_LitAreaEx = 55;
        public static readonly int DF_BSEN_LitAreaPr = 56;

        // Annual Daylight Factor(EN) Results
        public static readonly int ADF_BSEN_Existing = 57;
        public static readonly int ADF_BSEN_Proposed = 58;

        // Daylight Factor Min Requirements for the  area
        public static readonly int DF_BSEN_MinEx = 59;
        public static readonly int DF_BSEN_MinPr = 60;

        // SGA BSEN and EN
        public static readonly int SGALitArea = 61;
        public static readonly int SGAFactorsEN = 62;
        public static readonly int SGAFactorsBSEN = 63;

        
        public static readonly int DF_EN_MinLitAreaEx = 64;
        public static readonly int DF_EN_MinLitAreaPr = 65;

        public static readonly int DF_BREEAMCalculationArea = 66;

        // Daylight Factor BSEN Results
        public static readonly int DF_BSEN_MedianPr = 67;
        public static readonly int DF_EN_MedianPr = 68;
        public static readonly int DF_BREEAM_MaxEx = 69;
        public static readonly int DF_BREEAM_MaxPr = 70;

        // Background Illuminance using BREEAM method
        public static readonly int DI_BREEAM_AvgLux = 71;
        public static readonly int DI_BREEAM_LitAreaAvgLux = 72;
        

        // Background Illuminance assessment for ratio of working plane hours
        public static readonly int DI_BREEAM_AvgAchievedHours = 73;
        public static readonly int DI_BREEAM_LitAreaAchievedHours = 74;
        public static readonly int DI_BREEAM_AvgWLPAchievedHours = 75; // Working Light Plane
        public static readonly int DI_BREEAM_LitAreaWLPAchievedHours = 76; // Working Light Plane
        public static readonly int ROLDFLitAreaEx = 77;
        public static readonly int ROLDFLitAreaPr = 78;
        public static readonly int ROLDFTarget = 79;
        public static readonly int DF_BREEAMTargetAdf = 80;

        // Required first assesed lit_area for new task 
        public static readonly int SDALitAreaBREEAM = 81;
        public static readonly int SDALitAreaMinBREEAM = 82;
        public static readonly int SDAAvgLuxBREEAM = 83;
        public static readonly int SDAOccupiedHrBREEAM = 84;
        public static readonly int SDAFactorsBREEAM = 85;

        // Required first assesed lit_area for new SGA task 
        public static readonly int SGALitAreaBREEAM = 86;
        public static readonly int SGAFactorsBREEAM = 87;

        /// <summary>
        /// One more than the highest key, 87, so an array of Size entries has a slot for every key;
        /// a key added at 88 must raise this to 89, or indexing by it runs past such an array.
        /// </summary>
        public static readonly int Size = 88;
    }

    /// <summary>
    /// Plain const ints, unlike RoomResultKey, so their values are copied into calling assemblies
    /// at compile time; a changed value takes effect there only after those assemblies are rebuilt.
    /// </summary>
    public static class RoomResultSizeKey
    {
        /// <summary>
        /// Lengths are independent of the slot numbers in RoomResultKey; they range from 2 to 21
        /// and several share the same value.
        /// </summary>
        public const int DF_LitArea_Size = 10;
        public const int SDA_LitArea_Size = 8;
        public const int SGA_LitArea_Size = 12;
        /// <summary>
        /// Written as the product 4 * 1, which the compiler folds to 4.
        /// </summary>
        public const int UDI_LitArea_Size = 4 * 1;
        public const int View_LitArea_Size = 21;
        public const int DaylightAutonomyResults_Size = 20;

        public const int BREEAM_DI_ClimateFactors_Size = 4;
        public const int LEED_SDA_ClimateFactors_Size = 3;
        public const int LEED_ASE_ClimateFactors_Size = 3;
        public const int EN_SDA_ClimateFactors_Size = 5;
        public const int BREEAM_SDA_ClimateFactors_Size = 5;
        public const int EFA_SDA_ClimateFactors_Size = 3;
        public const int EFA_UDI_ClimateFactors_Size = 4;
        public const int BSEN_SDA_ClimateFactors_Size = 3;
        public const int BSEN_DF_ClimateFactors_Size = 3;
        public const int EN_DF_ClimateFactors_Size = 5;
        public const int EN_SGA_ClimateFactors_Size = 3;
        public const int BSEN_SGA_ClimateFactors_Size = 3;
        public const int BREEAM_SGA_ClimateFactors_Size = 3;

        public const int ROL_DF_LitArea_Size = 3;
        public const int ROL_LitArea_Size = 2;
        public const int DD_LitArea_Size = 2;
        public const int SE_LitArea_Size = 2;
        public const int PIT_LitArea_Size = 2;
        public const int ASE_LitArea_Size = 2;

        public static Framework.DoubleArrayWrapper GetDefaultArray(int arraySize)
        {
            // Every entry starts at -1.0. For example,
            // GetDefaultArray(RoomResultSizeKey.DF_LitArea_Size) gives ten entries of -1.0; zero
            // gives an empty array, and a negative size makes Enumerable.Repeat throw
            // ArgumentOutOfRangeException.
            return new Framework.DoubleArrayWrapper(Enumerable.Repeat(-1.0,arraySize).ToArray());
        }


    }
}
