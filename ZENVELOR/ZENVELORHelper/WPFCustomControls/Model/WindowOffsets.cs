namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>The reference-point and offset fields of the window dialogs, as typed (or "*VARIES*").</summary>
    public class WindowOffsets
    {
        public bool IsVscApshCentre { get; set; }
        public string VscApshCentreName { get; set; }
        public bool IsSeCentre { get; set; }
        public string SeCentreName { get; set; }
        public string CalculationHeight { get; set; }
        public string VSCOffset { get; set; }
        public string APSHOffset { get; set; }
        public string SEOffset { get; set; }
        public string ADFOffset { get; set; }
        public bool ReCalculateOffsets { get; set; }
    }
}
