namespace SelteVel.Reports
{
    /// <summary>
    /// One building's line of a summary breakdown: the tested count and either counts taken from
    /// the results or the formulas that let the spreadsheet count them.
    /// </summary>
    public class BuildingRow
    {
        public string Address { get; set; }
        public int TotalTestedCount { get; set; }
        public int MeetingTALDETECCount { get; set; }
        public int Between2030Loss { get; set; }
        public int Between3040Loss { get; set; }
        public int Greater40Loss { get; set; }
        public int APSHAnnualPass { get; set; }
        public int APSHAnnualFail { get; set; }
        public int APSHWinterPass { get; set; }
        public int APSHWinterFail { get; set; }
        public string MeetingTALDETECFormula { get; set; }
        public string Between2030LossFormula { get; set; }
        public string Between3040LossFormula { get; set; }
        public string Greater40LossFormula { get; set; }
    }
}
