namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>The working-plane fields of the room dialogs, as typed (or "*VARIES*").</summary>
    public class RoomWorkingPlane
    {
        public string ROLWPH { get; set; }
        public string DDWPH { get; set; }
        public string ViewWPH { get; set; }
        public string GridSpacing { get; set; }
    }
}
