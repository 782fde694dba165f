/*
 * Defines integer codes for report columns, grouped in bands of one hundred: entity description
 * columns from 1 and general columns from 51, ROL result columns from 100, and DD result columns
 * from 200. ColumnInfo pairs one such code with a column index, a letter and the cell data. The
 * IsInRange checks let a caller tell which band a code falls in. ROLColumnName has no range check
 * of its own.
 */
using System;

namespace BridaNex
{
    [Serializable]
    public class ColumnInfo
    {
        public int Index { get; set; }
        public string Letter { get; set; }
        /// <summary>
        /// Holds one of the integer codes defined below, not text; for example 101 is
        /// ROLColumnName.Proposed.
        /// </summary>
        public int ColumnName { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// Letter is not assigned here and stays null until it is set through its property.
        /// </summary>
        public ColumnInfo(int index, int columnName, string data)
        {
            this.Index = index;
            this.ColumnName = columnName;
            this.Data = data;
        }

        /// <summary>
        /// Allows creation with every property at its default, to be filled afterwards through the
        /// setters.
        /// </summary>
        public ColumnInfo() { }
    }

    public class EntityColumnName
    {
        public const int BuildingRef = 1;
        public const int FloorRef = 2;
        public const int RoomRef = 3;
        public const int RoomAttribute = 4;
        public const int PropertyType = 5;
        public const int RoomUse = 6;
        public const int WindowRef = 7;
        public const int WindowAttribute = 8;
        public const int WindowOrientation = 9;
        public const int RoomArea = 10;
        public const int WindowArea = 11;
        public const int WindowInclination = 12;
        public const int EntityID = 13;

        /// <summary>
        /// General columns start at 51, so 14 to 50 have no name but still sit inside the entity
        /// band checked by IsInRange.
        /// </summary>
        public const int General1 = 51;
        public const int General2 = 52;
        public const int General3 = 53;
        public const int General4 = 54;
        public const int General5 = 55;
        public const int General6 = 56;
        public const int General7 = 57;
        public const int General8 = 58;
        public const int General9 = 59;
        public const int General10 = 60;
        public const int General11 = 61;
        public const int General12 = 62;
        public const int General13 = 63;
        public const int General14 = 64;
        public const int General15 = 65;
        public const int General16 = 66;
        public const int General17 = 67;
        public const int General18 = 68;
        public const int General19 = 69;
        public const int General20 = 70;

        /// <summary>
        /// Accepts every code from 1 to 99 inclusive, whether named or not: 13 and 70 pass, 0
        /// fails, and 100 fails because it opens the ROL band.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return ColumnName >= EntityColumnName.BuildingRef && ColumnName <= 99;
        }
    }

    public class ROLColumnName
    {
        /// <summary>
        /// ROL codes run from 100 to 130, and no range check is defined for this band.
        /// </summary>
        public const int Existing = 100;
        public const int Proposed = 101;
        public const int Ratio = 102;
        public const int PassValue = 103;
        public const int MeetsCriteria = 104;
        public const int Loss = 105;
        public const int CalculationDate = 106;
        public const int CalculationVersion = 107;
        public const int CalculationMethod = 108;
        public const int FrontZoneEx = 109;
        public const int FirstZoneEx = 110;
        public const int SecondZoneEx = 111;
        public const int MakeWeightZoneEx = 112;
        public const int FrontZonePr = 113;
        public const int FirstZonePr = 114;
        public const int SecondZonePr = 115;
        public const int MakeWeightZonePr = 116;
        public const int FrontZoneLoss = 117;
        public const int FirstZoneLoss = 118;
        public const int SecondZoneLoss = 119;
        public const int MakeWeightZoneLoss = 120;
        public const int PercentOfRoomEx = 121;
        public const int PercentOfRoomPr = 122;

        public const int EFZSqMeter = 123;
        public const int EFZSqFeet = 124;
        public const int EFZSqMeterInternal = 125;
        public const int EFZSqFeetInternal = 126;
        public const int FrontZoneLossFactored = 127;
        public const int FirstZoneLossFactored = 128;
        public const int SecondZoneLossFactored = 129;
        public const int MakeWeightZoneLossFactored = 130;
    }

    public class DDColumnName
    {
        public const int Existing = 200;
        public const int Proposed = 201;
        public const int Ratio = 202;
        public const int PassValue = 203;
        public const int MeetsCriteria = 204;
        public const int Loss = 205;
        public const int CalculationDate = 206;
        public const int CalculationVersion = 207;
        public const int CalculationMethod = 208;
        public const int PercentOfRoomEx = 209;
        public const int PercentOfRoomPr = 210;
        public const int Area = 211;
        public const int PercentOfRoomLoss = 212;

        /// <summary>
        /// Accepts 200 to 299 inclusive, and 212 is the last named code, so an unnamed 250 also
        /// passes while 130 from the ROL band fails.
        /// </summary>
        public static bool IsInRange(int ColumnName)
        {
            return ColumnName >= DDColumnName.Existing && ColumnName <= 299;
        }
    }
}
