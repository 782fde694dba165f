/*
 * Constants and enums that map report headings to integer column ids and sheet names, split over
 * three namespace blocks of SelteVel.Reports. Some ids are literal numbers, such as 2 to 10, 51
 * and 200 to 208. The rest are aliased to BridaNex column-name constants, so a change there moves
 * every alias that refers to it. The enum members built from BridaNex values compile only because
 * those values are integral constants.
 */
using BridaNex;

namespace SelteVel.Reports
{
    // Column ids and sheet names the Excel reports write by name. Each id is the one the sheet's
    // header layout (CreateHeaderRow) gives that value, most of them the BridaNex *ColumnName ids.

    /// <summary>Sheet names of the default template (DefaultReport.DefineExcelSheetIndices).</summary>
    internal static class Report
    {
        /// <summary>
        /// Each constant is the literal tab name, and the identifier and the text differ in form;
        /// for example, SheetName_S holds "Summary". Renaming a template tab means changing the
        /// string here.
        /// </summary>
        public const string SheetName_VSCAPSH = "VSC-APSH", SheetName_DD = "DD", SheetName_DD_S = "DD-Summary", SheetName_ADF = "ADF",
            SheetName_ADF_S = "ADF-Summary", SheetName_AMENITY = "Amenity", SheetName_S = "Summary", SheetName_DI = "DI",
            SheetName_UDI_EFA = "UDI-EFA", SheetName_SE = "SE", SheetName_SE_S = "SE-Summary", SheetName_ASE = "ASE", SheetName_SGA = "SGA";
    }

    /// <summary>SDA sheet columns (DefaultReport SDA headers).</summary>
    internal static class Col
    {
        /// <summary>
        /// Only Floor to UseType and RoomArea are literal positions; the rest follow SDAColumnName,
        /// so Area and Percent take RequiredPercentOfSpace and RequiredPercentOfSpaceMin as they
        /// stand. In the CSV rows of CsvReport, column 3 holds room.Name and column 4
        /// room.Description.
        /// </summary>
        public const int Floor = 2, Name = 3, Room = 4, Type = 5, UseType = 6, RoomArea = 10, CalcArea = SDAColumnName.EffectiveArea,
            Proposed = SDAColumnName.Proposed, Percentage = SDAColumnName.PercentOfRoomPr, AvgLux = SDAColumnName.AverageLux,
            TargetLux = SDAColumnName.RequiredLux, Area = SDAColumnName.RequiredPercentOfSpace, Percent = SDAColumnName.RequiredPercentOfSpaceMin,
            PerYear = SDAColumnName.RequiredPercentOfHours, Occupied = SDAColumnName.OccupiedHours, Achieved = SDAColumnName.MeetsCriteria,
            CalcDate = SDAColumnName.CalculationDate, Version = SDAColumnName.CalculationVersion, CalcMethod = SDAColumnName.CalculationMethod,
            MedianLux = SDAColumnName.MedianLux;
    }

    /// <summary>SDA and UDI (EFA) sheet columns.</summary>
    internal enum ColumnKey
    {
        /// <summary>
        /// RoomArea is the literal 10, as in Col and Indicators. The SDA members mirror the Col
        /// constants one for one, so both must change together. As enum members, they need an
        /// explicit int cast wherever a column index is expected.
        /// </summary>
        RoomArea = 10, CalcArea = SDAColumnName.EffectiveArea, SDAProposed = SDAColumnName.Proposed, PercentOfAreaPr = SDAColumnName.PercentOfRoomPr,
        AvgLux = SDAColumnName.AverageLux, TargetLux = SDAColumnName.RequiredLux, AreaToComply = SDAColumnName.RequiredPercentOfSpace,
        HrPerYr = SDAColumnName.RequiredPercentOfHours, OccupiedHours = SDAColumnName.OccupiedHours, AchievedCreditText = SDAColumnName.MeetsCriteria,
        CalcDateTime = SDAColumnName.CalculationDate, Version = SDAColumnName.CalculationVersion, CalcMethod = SDAColumnName.CalculationMethod,
        /// <summary>
        /// These members come from UDIColumnName instead of SDAColumnName; the EFA and UDIe
        /// suffixes separate them from the SDA members of the same role.
        /// </summary>
        CalcArea_UDIeEFA = UDIColumnName.EffectiveArea, UDIaEFA = UDIColumnName.AverageUDIa, MinUDIaEFA = UDIColumnName.MinUDIa,
        SpacePercentBelowTargetUDIa = UDIColumnName.SpacePercentBelowRequiredHours, TargetLuxMinEFA = UDIColumnName.RequiredLuxMin,
        TargetLuxMaxEFA = UDIColumnName.RequiredLuxMax, TargetAvgUDIaEFA = UDIColumnName.RequiredAvgUDIa, HrPerYrEFA = UDIColumnName.RequiredPercentOfHours,
        OccupiedHours_UDIe = UDIColumnName.OccupiedHours, AchievedCreditYNText = UDIColumnName.MeetsCriteria, CalcDateTime_UDIeEFA = UDIColumnName.CalculationDate,
        Version_UDIeEFA = UDIColumnName.CalculationVersion, CalcMethod_UDIeEFA = UDIColumnName.CalculationMethod,
    }

    /// <summary>DF sheet columns (DefaultReport DF headers).</summary>
    internal static class Indicators
    {
        /// <summary>
        /// CommonRight and RoomAreaSqM are literal positions, 6 and 10. Every other id comes from
        /// DFColumnName and mostly pairs an existing figure with a proposed one.
        /// </summary>
        public const int CommonRight = 6, RoomAreaSqM = 10, DFCalculationArea = DFColumnName.EffectiveArea,
            DFExMinDFPC = DFColumnName.MinDFExisting, DFExMaxDFPC = DFColumnName.MaxDFExisting, DFExAreaWeightedADFPC = DFColumnName.AverageDFExisting,
            DFExAreaWithDFGreaterThanMinADF = DFColumnName.Existing, EX1PercentOfArea = DFColumnName.PercentOfRoomEx, DFExUF = DFColumnName.UniformityExisting,
            DFExUF1 = DFColumnName.Uniformity1Existing, DFPrMinDFPC = DFColumnName.MinDFProposed, DFPrMaxDFPC = DFColumnName.MaxDFProposed,
            DFPrAreaWeightedADFPC = DFColumnName.AverageDFProposed, DFPrReqADFPC = DFColumnName.PassValue, DFPrAreaWithDFGreaterThanMinADF = DFColumnName.Proposed,
            DFPr2PercentOfArea = DFColumnName.PercentOfRoomPr, DFPrUF = DFColumnName.UniformityProposed, DFPrUF1 = DFColumnName.Uniformity1Proposed,
            MeetsWAC = DFColumnName.MeetsRoomViewOfSky, MeetsDepth = DFColumnName.MeetsRoomDepth, MeetsCriteria = DFColumnName.MeetsCriteria,
            MindDistribution = DFColumnName.UniformityFactor, RoomDepthCalc = DFColumnName.MaxRoomDepth, RoomDepth = DFColumnName.RoomDepth,
            RoomDepthWidth = DFColumnName.RoomWidth, RoomDepthHeadHeight = DFColumnName.WindowHeadHeight, RoomDepthRefl = DFColumnName.AvgSurfaceReflection,
            RoomDepthRatio1 = DFColumnName.LeftSideEquation, RoomDepthRatio2 = DFColumnName.RightSideEquation, RoomDepthComment = DFColumnName.MaxRoomDepthComment,
            DateTime = DFColumnName.CalculationDate, Version = DFColumnName.CalculationVersion, Method = DFColumnName.CalculationMethod;
    }

    /// <summary>DD sheet columns.</summary>
    internal static class DayLightResultsColumns
    {
        /// <summary>
        /// CsvReport.CreateDD writes existing, proposed, ratio and verdict to 200, 201, 202 and
        /// 204, and its calculation info to 206, 207 and 208, the same numbers as here. Its
        /// lit-area columns 209 and 210 have no constant. The value 51 also appears as
        /// column.LitAreaPr and CellPosition.ROResultH0.
        /// </summary>
        public const int RESULTS_AREA_UNIT_COL = 51, EX_COL = 200, PR_COL = 201, RATIO_COL = 202, COMPLIANCE_COL = 204, DATE_COL = 206, VERSION_COL = 207, CALC_METHOD_COL = 208;
    }

    /// <summary>VSC-APSH sheet columns that get the grey "NO" formatting.</summary>
    internal static class VSCPResultColumns
    {
        /// <summary>
        /// The three ids come from three BridaNex classes: VSC, APSH and WPSH. COMPLIANCE_COL is
        /// therefore the WPSH meets-criteria column.
        /// </summary>
        public const int VSC_ADEQUATE_COL = VSCColumnName.MeetsCriteria, APSH_ADEQUATE_COL = APSHColumnName.MeetsCriteria, COMPLIANCE_COL = WPSHColumnName.MeetsCriteria;
    }

    /// <summary>
    /// Room-level counterpart of VSCPResultColumns. CRVSC_ADEQUATE_COL takes its id from
    /// RoomAPSHColumnName and CRAPSH_ADEQUATE_COL from RoomWPSHColumnName.
    /// </summary>
    internal static class RoomVSCPResultColumns
    {
        public const int CRVSC_ADEQUATE_COL = RoomAPSHColumnName.MeetsCriteria, CRAPSH_ADEQUATE_COL = RoomWPSHColumnName.MeetsCriteria;
    }

    /// <summary>SGA sheet columns.</summary>
    internal static class SGAReportColumns
    {
        /// <summary>
        /// The label columns are literal: floor 2, description 3 and room name 4. The result and
        /// calculation-info columns follow SGAColumnName.
        /// </summary>
        public const int FLOOR_NAME_COL = 2, DESCRIPTION_COL = 3, ROOM_NAME_COL = 4, TYPE_COL = 5, ROOM_TYPE_COL = 6,
            TOTAL_VIEWS_COL = SGAColumnName.TotalViews, OVERALL_SGA_PROPOSED_COL = SGAColumnName.Proposed, AVERAGE_DGP_COL = SGAColumnName.AvgDGPs,
            TARGET_DGP_COL = SGAColumnName.TargetDGP, TARGET_HOURS_COL = SGAColumnName.TargetHours, OCCUPIED_HOURS_COL = SGAColumnName.OccupiedHours,
            DATE_COL = SGAColumnName.CalculationDate, VERSION_COL = SGAColumnName.CalculationVersion, CALC_METHOD_COL = SGAColumnName.CalculationMethod;
    }

    /// <summary>Part O simplified-method sheet columns, in the template's order.</summary>
    internal enum ColumnName
    {
        /// <summary>
        /// Only RoomTypeId is given a value, so each later member is one more than the one before
        /// it: Description is 2, PaneOpenable 10 and NightOpeningAngle 22. Inserting or reordering
        /// a member shifts every column after it.
        /// </summary>
        RoomTypeId = 1, Description, Area, WindowNumber, PaneNumber, Position, ClockFace, Orientation, OpeningType, PaneOpenable, StandardDim,
        Width, Height, GlazedArea, WindowWidth, WindowHeight, PaneAccessed, WindowRestricted, RestrictionLimit, WallFrameDistance,
        DayOpeningAngle, NightOpeningAngle,
    }

    /// <summary>Columns of the Syravex VSC-APSH sheet.</summary>
    internal static class CellPosition
    {
        /// <summary>
        /// ROResultH0 is the literal 51, and H1 to H4 come from VSCColumnName. APSH and WPSH have
        /// only H0, H3 and H4, and the room results use the Existing ids of their classes.
        /// </summary>
        public const int FloorRef = 2, RoomRef = 3, RoomAttribute = 4, PropertyType = 5, RoomUse = 6, WindowRef = 7, WindowAttribute = 8,
            WindowOrientation = 9, ROResultH0 = 51, ROResultH1 = VSCColumnName.Existing, ROResultH2 = VSCColumnName.Proposed,
            ROResultH3 = VSCColumnName.Ratio, ROResultH4 = VSCColumnName.MeetsCriteria,
            APSHResultH0 = APSHColumnName.Existing, APSHResultH3 = APSHColumnName.Ratio, APSHResultH4 = APSHColumnName.MeetsCriteria,
            WPSHResultH0 = WPSHColumnName.Existing, WPSHResultH3 = WPSHColumnName.Ratio, WPSHResultH4 = WPSHColumnName.MeetsCriteria,
            RoomAPSHResult = RoomAPSHColumnName.Existing, RoomWPSHResult = RoomWPSHColumnName.Existing;
    }

    /// <summary>Sheet positions of the Syravex template.</summary>
    internal static class SheetNumber
    {
        /// <summary>
        /// Positions count from 1, VSC_APSH being the first sheet.
        /// </summary>
        public const int VSC_APSH = 1, DD = 2, ADF = 3, ADF_CALC = 4, OBS = 5;
    }
}

namespace SelteVel.Reports
{
    /// <summary>ROL sheet columns (DefaultReport ROL headers) the EFZ formulas and fonts refer to.</summary>
    internal enum PdfHeaders47p1
    {
        /// <summary>
        /// The members are not in numeric order: WhiteEndCorner (107) lies between Result (101) and
        /// EfzSqM (123). CreateROL writes the weighted loss to 123 and its square-feet copy to 124.
        /// </summary>
        WhiteStartCorner = 2, Proposed = 100, Result = 101, EfzSqM = 123, EfzSqFt = 124, WhiteEndCorner = 107,
    }
}

namespace SelteVel.Reports
{
    /// <summary>Length units CalculationResults.GetInstance takes by name.</summary>
    internal enum EDistanceUnits { meter }

    /// <summary>
    /// Without explicit values, meter is 0 and feet is 1. The CSV writers pass "meter" to
    /// CalculationResults.GetInstance as a string, which matches the member name.
    /// </summary>
    internal enum Units { meter, feet }

    /// <summary>Window.SkyComponents slots of the existing and proposed VSC.</summary>
    internal enum RoomSegment { Existing = 0, Proposed = 1 }

    /// <summary>Sheet positions of the LansaBex template.</summary>
    internal enum ExcelSheetsIndex { Building_Summary_Value_Of_Light = 1 }
}
