namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>The factor fields of the window dialogs, as typed (or "*VARIES*").</summary>
    public class WindowFactor
    {
        public string DayLightLoss { get; set; }
        public string SpecialFactor { get; set; }
        public string MaintenanceFactor { get; set; }
    }
}
