namespace SelteVel.Reports
{
    /// <summary>
    /// Column ids of the preview tables (PreviewReport), the same ids as the header layouts of
    /// ReportColumns; EntityID is the column the preview dialog reads the entity ID from.
    /// </summary>
    internal enum column
    {
        Building = 1, Floor = 2, Name = 3, RoomName = 3, RoomDescription = 4, PropertyType = 5, RoomType = 6,
        WindowName = 7, WindowDescription = 8, WindowOrientation = 9, RoomArea = 10, EntityID = 13,
        LitAreaPr = 51, AvgLuxPr = 52, Target = 53,
        WindowAPSHValue = 700, WindowReqAPSHValue = 701, WindowPerformance = 702, WindowCompliance = 704, WindowAnnualLoss = 705,
        WindowAPSHDate = 706, WindowBRESWVersion = 707, WindowCalcMethod = 708, CriteriaPassing = 709, WindowPasses = 710,
        WindowRefAPSHValue = 1000, WindowRefReqAPSHValue = 1001, WindowRefPerformance = 1002, WindowRefCompliance = 1004, WindowRefCriteriaPassing = 1009,
        WindowsAPSHValue = 5000, WindowsReqAPSHValue = 5001, WindowsPerformance = 5002, WindowsCompliance = 5004, WindowsAnnualLoss = 5005,
        WindowsRefCriteriaPassing = 5009, WindowsRefLoss = 5010,
        WindowsWinterValue = 5100, WindowsReqWinterValue = 5101, WindowRefWinterPerformance = 5102, WindowsRefWinterCompliance = 5104, WindowRefWinterLoss = 5109,
    }
}
