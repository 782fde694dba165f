/*
 * A data holder with no logic. The numeric fields are strings so that a field can keep text that
 * is not a number, and each boolean option sits beside a string property with a matching name.
 */
namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>The ADF fields of the room dialogs, as typed (or "*VARIES*").</summary>
    public class RoomADFTaldetec
    {
        public string TargetADF { get; set; }
        public string CeilingHeight { get; set; }
        public string FloorReflectance { get; set; }
        public string WallReflectance { get; set; }
        public string CeilingReflectance { get; set; }
        public string AverageReflectance { get; set; }
        public string BelowWPFactor { get; set; }
        public bool IsBelowFactorEnabled { get; set; }
        public bool CalculateUsingArea { get; set; }
        public string CalculateUsingAreaName { get; set; }
        public bool UseFloorReflectance { get; set; }
        public string UseFloorReflectanceName { get; set; }
    }
}
