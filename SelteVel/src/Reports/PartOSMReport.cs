/*
 * Builds a Part O Excel workbook from a template, with one section builder that runs only when the
 * Part O calculation type is enabled. CreateAll stores the group names and hands off to the base
 * pipeline. InitialiseReport registers CreatePartO_SM as that builder and maps sheet names to
 * workbook indices. CreatePartO_SM opens the template, writes one Data-Input row per window pane
 * of the first room group, sets fixed cells on the Results sheet, deletes template sheets and
 * saves. All writes go through the shared excelGenerator, whose current sheet, header row and
 * current row must be set up before cells are added.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.ReportGenerator;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    class PartOSMReport : ExcelBase
    {
        #region constructor 

        #endregion

        #region Public Properties
        public override string TemplateName
        {
            get { return "FHH_Part_O_SM_V2"; }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Group names are stored before the base pipeline runs because AddGroupName reads them
        /// while the section builder is building the file name. Any exception, including the
        /// missing unit-information one thrown by CreateDataInput, is caught here. It closes Excel
        /// and is raised through OnReportError with only its message, so callers learn of failure
        /// from that event rather than from a thrown exception.
        /// </summary>
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations reg, Dictionary<Helper.CalculationType, string> grpNamesDict)
        {
            try
            {
                groupNamesByCalcTypes = grpNamesDict;
                base.CreateAll(entitiesDict, selfTest, reg);
            }
            catch (Exception ex)
            {
                excelGenerator.CloseExcel();
                this.OnReportError(new ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// Base initialisation runs first, then the builder registration and the sheet index map
        /// this report adds on top of it.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            DefineDelegateMethods();
            DefineExcelSheetIndices();
        }
        #endregion

        #region Protected Methods

        protected override void DefineDelegateMethods()
        {
            // calcTypes is indexed by the enum's integer value; when Part O is not enabled no
            // builder is registered for it.
            if (calcTypes[(int)CalculationType.PartO])
            {
                reportDelegatesDict.Add(CalculationType.PartO, CreatePartO_SM);
            }
        }

        /// <summary>
        /// Pre-increment from 3 gives Data-Input 4, Results 5, Summary 6, Compliance 7, Criteria 8
        /// and Calculations 9; only the first two are looked up in this class.
        /// </summary>
        protected override void DefineExcelSheetIndices()
        {
            // The sheet index is the index after the calcular summary/ detailed  - excluding hidden calcTypes
            var sheetIndex = 3;
            ExcelSheetIndicesByCalcType["Data-Input"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["Results"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["Summary"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["Compliance"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["Criteria"] = ++sheetIndex;
            ExcelSheetIndicesByCalcType["Calculations"] = ++sheetIndex;
        }

        /// <summary>
        /// Each header pairs a zero-based sheet position with a ColumnName id, and the data rows in
        /// CreateDataInput address their cells by that id. colIndex starts at -1 so the first
        /// pre-increment places Room at position 0 and PaneAccessed ends at 16.
        /// </summary>
        private void DefineDataInputColumnHeaders()
        {
            List<ColumnInfo> headerInfoList = new List<ColumnInfo>();

            int colIndex = -1;
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.RoomTypeId, "Room")); //Room                       A
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Description, "Room Description"));//Room Description        C
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Area, "Room Area m2"));//Room Area m2                D

            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.WindowNumber, "Window #"));//Window #               G
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.PaneNumber, "Pane #"));//Pane #                         H
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Position, "Window Id"));//Window Id                        I
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.ClockFace, "Clock Face Orientation"));//Clock Face       J
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Orientation, "Orientation on Plot"));//Orientation on Plot     K
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.OpeningType, "Opening Type"));//Opening Type                       L
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.PaneOpenable, "Pane Openable for excess heat removal"));//Pane Openable for excess heat removal   M
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.StandardDim, "Glazing Entry (Dimension or Area)"));//Standard Dim                       N
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Width, "Pane Width (mm)"));//Pane Width (mm)         O
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.Height, "Pane Height (mm)"));//Pane Height (mm)        P
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.GlazedArea, "Window Glazed Area m2"));//Window Glazed Area m2  N

            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.WindowWidth, "Window Sash Width (mm)"));//Window Sash Width (mm)                                  Q
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.WindowHeight, "Window Sash Height (mm)"));//Window Sash Height (mm)                               R

            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.PaneAccessed, "ground floor or Easily accessible"));//ground floor or Easily accessible by foot       S
            // Jumps five positions, so after PaneAccessed at 16 the next header lands at 22,
            // leaving positions 17 to 21 without a header.
            colIndex += 5;
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.WindowRestricted, "Window Restricted"));//Window Restricted                                             W
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.RestrictionLimit, "Restriction Limit (mm)"));//Restriction Limit (mm)                                X
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.WallFrameDistance, "Inside Wall To Frame Distance (mm)"));//Inside Wall To Frame Distance (mm)      Y
            // Leaves position 25 empty, so the two opening-angle headers take 26 and 27.
            colIndex++;
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.DayOpeningAngle, "Daytime Opening Angle"));//Daytime Opening Angle                                 AD
            headerInfoList.Add(new ColumnInfo(++colIndex, (int)ColumnName.NightOpeningAngle, "Nighttime Opening Angle"));//Nighttime Opening Angle                              AE

            // The header row must exist before any data row is started, because CreateDataInput
            // reads excelGenerator.HeaderRow and writes by column id.
            excelGenerator.CreateHeaderRow(headerInfoList, (int)ColumnName.NightOpeningAngle);
        }

        #endregion

        #region create section of the report

        #region Data Input
        /// <summary>
        /// Order matters: the template is opened before any sheet is set up, and the Data-Input
        /// headers are defined before its rows. The Results sheet is filled after Data-Input, and
        /// sheets are deleted by index only after both are written. Saving comes last.
        /// </summary>
        protected void CreatePartO_SM(List<ComputableEntity> rooms)
        {
            var roomEntities = rooms.OfType<Room>().ToList();
            CheckRoomsWithoutWindows(roomEntities);
            // With a group name such as "Block A" registered for PartO, this yields "Block
            // A_PartO_SM_FHHV2"; otherwise the name is used unchanged.
            string calcTypeName = AddGroupName(CalculationType.PartO, "PartO_SM_FHHV2");

            OpenReport(calcTypeName, SelfTest);
            #region Data-Input
            int selectedSheetIndex = ExcelSheetIndicesByCalcType["Data-Input"];
            excelGenerator.SetupNewSheet(selectedSheetIndex, 1);

            DefineDataInputColumnHeaders();
            CreateDataInput(roomEntities);
            #endregion

            #region Results Tab
            selectedSheetIndex = ExcelSheetIndicesByCalcType["Results"];
            excelGenerator.SetupNewSheet(selectedSheetIndex, 0);

            CreateResults(roomEntities);
            #endregion

            excelGenerator.DeleteUnusedSheets(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
            SaveReport(ReportPath);
        }

        /// <summary>
        /// Writes one row per pane for every window of every room in the first room group only,
        /// then puts that unit's floor area and cross-ventilation flag into fixed cells. It throws
        /// if Part O unit information is not configured, which stops the whole report through
        /// CreateAll's handler.
        /// </summary>
        private void CreateDataInput(List<Room> rooms)
        {
            var headerRow = excelGenerator.HeaderRow;
            IEnumerable<IGrouping<string, Room>> roomsGroup;
            // A single room with an empty Description switches every room to building-name
            // grouping.
            if (rooms.All(r => !string.IsNullOrEmpty(r.Description)))
                roomsGroup = rooms.GroupBy(groupRoomsByRoomAttribute);
            else
                roomsGroup = rooms.GroupBy(groupRoomsByBuildingName);

            Product product = BridaNex.Helper.GetProductName();
            PartOHelper partOHelper = new PartOHelper();

            PartOCriterion criterion = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO, Regulations.PartO) as PartOCriterion;
            if (criterion == null || criterion.UnitInfo.HasNoElement())
                throw new Exception("Please set the Unit Information on Project settings Part O first!");

            string location = criterion.RiskLocation;

            // Only the first group is written; its key is also what the unit information is
            // matched against further down.
            var unitGroup = roomsGroup.FirstOrDefault();
            int row = excelGenerator.CurrentRowIndex;
            List<Room> groupedRooms = unitGroup.ToList();
            for (int i = 0; i < groupedRooms.Count; i++)
            {
                Room r = groupedRooms[i];
                var roomType = partOHelper.GetFutureHomeRoomType(r.RoomType);

                for (int j = 0; j < r.Windows.Count; j++)
                {
                    Window w = r.Windows[j];

                    string clockFace;
                    // Angles from 45 up to but not including 135 give "3", then "6" and "9" in
                    // 90-degree steps. Everything else, including values below 45 or at 315 and
                    // above, gives "12"; for example 300 gives "9" and 330 gives "12".
                    double angle = w.British2DAngle;
                    if (angle >= 45 && angle < 135)
                        clockFace = "3";
                    else if (angle >= 135 && angle < 225)
                        clockFace = "6";
                    else if (angle >= 225 && angle < 315)
                        clockFace = "9";
                    else
                        clockFace = "12";

                    // A window with no inner faces is treated as a single pane, its own face, so
                    // it still produces one row. The list is stored on the window's face, so it
                    // stays set after this report.
                    if (w.Face.InnerFaces == null) w.Face.InnerFaces = new List<Face> { w.Face };

                    for (int k = 0; k < w.Face.InnerFaces.Count; k++)
                    {
                        // Each pane is one row, bracketed by StartDataRowWithOutCellFormat and
                        // AppendCurrentDataRow.
                        excelGenerator.StartDataRowWithOutCellFormat();

                        Face face = w.Face.InnerFaces[k];
                        excelGenerator.AddDataToColumn((int)ColumnName.RoomTypeId, roomType); // Room/Calc space type

                        // The Room Description column receives the room's UniqueId, not its
                        // Description.
                        excelGenerator.AddDataToColumn((int)ColumnName.Description, r.UniqueId); //A/A Room
                        excelGenerator.AddDataToColumn((int)ColumnName.Area, r.Face.Area); //C/Floor Area - m2

                        // Window and pane numbers are 1-based positions within the room and the
                        // window.
                        excelGenerator.AddDataToColumn((int)ColumnName.WindowNumber, string.Format("{0}", j + 1)); //E/Window # on wall or roof
                        excelGenerator.AddDataToColumn((int)ColumnName.PaneNumber, string.Format("{0}", k + 1)); //F/Window # on wall or roof
                        excelGenerator.AddDataToColumn((int)ColumnName.Position, w.UniqueId); //E/Window # on wall or roof
                        excelGenerator.AddDataToColumn((int)ColumnName.ClockFace, clockFace);// Clock Face

                        bool paneOpenable = false;
                        // For the FHF product every pane of a window takes the window's
                        // description; otherwise each pane's GroupName is used. A blank value or
                        // one missing from PaneOpeningTypes is reported as "Fixed pane" and left
                        // not openable.
                        string openingType = product == Product.FHF ? w.Description : face.GroupName;
                        if (!string.IsNullOrWhiteSpace(openingType) && partOHelper.PaneOpeningTypes.ContainsKey(openingType))
                        {
                            paneOpenable = partOHelper.PaneOpeningTypes[openingType].Openable;
                        }
                        else
                        {
                            openingType = "Fixed pane";
                        }

                        // Without tagged dimensions the pane is taken as square, so an area of
                        // 1.44 gives 1.2 by 1.2. The window frame allowances default to 10.
                        double glazedArea = face.Area;
                        double paneWidth = Math.Sqrt(glazedArea);
                        double paneHeight = Math.Sqrt(glazedArea);

                        //face additional properties
                        double windowWidth = 10;
                        double windowHeight = 10;
                        // A four-double tuple in Tag supplies pane width, pane height, window
                        // width and window height, and the glazed area is recomputed from them.
                        // For example, a tuple of 0.9, 1.2, 50 and 60 gives an area of 1.08.
                        Tuple<double, double, double, double> property = face.Tag as Tuple<double, double, double, double>;
                        if (property != null)
                        {
                            paneWidth = property.Item1;
                            paneHeight = property.Item2;
                            windowWidth = property.Item3;
                            windowHeight = property.Item4;
                            glazedArea = paneWidth * paneHeight;
                        }

                        excelGenerator.AddDataToColumn((int)ColumnName.OpeningType, openingType);
                        excelGenerator.AddDataToColumn((int)ColumnName.PaneOpenable, paneOpenable ? "Yes" : "");
                        excelGenerator.AddDataToColumn((int)ColumnName.StandardDim, "Area");
                        excelGenerator.AddDataToColumn((int)ColumnName.GlazedArea, Round(glazedArea, 3)); //Window Glazed Area m2

                        // Sash sizes are written only for openable panes: the pane size times 1000
                        // plus the frame allowance, so a 1.2 pane with the default 10 gives
                        // 1210.0.
                        if (paneOpenable) excelGenerator.AddDataToColumn((int)ColumnName.WindowWidth, Round((paneWidth * 1000 + windowWidth), 1)); //X Window Sash Width m
                        if (paneOpenable) excelGenerator.AddDataToColumn((int)ColumnName.WindowHeight, Round((paneHeight * 1000 + windowHeight), 1)); //Y Window Sash Height m

                        string paneAccessed = "";
                        // Only openable panes in rooms whose mapped type starts with "Bedroom" get
                        // "No"; the comparison is case-sensitive.
                        if (paneOpenable && roomType.StartsWith("Bedroom")) paneAccessed = "No"; //Y
                        excelGenerator.AddDataToColumn((int)ColumnName.PaneAccessed, paneAccessed);

                        string windowRestricted = "";
                        string windowFrameDistance = "";
                        // Openable panes default to unrestricted with a 100 wall-to-frame
                        // distance; non-openable panes leave both blank.
                        if (paneOpenable)
                        {
                            windowRestricted = "No";
                            windowFrameDistance = "100";
                        }
                        excelGenerator.AddDataToColumn((int)ColumnName.WindowRestricted, windowRestricted);

                        // Restriction distance must verify that: (Restriction Limit) + (Inside Wall to Frame Distance) <= 125mm
                        // alllowed values: 100, 25
                        excelGenerator.AddDataToColumn((int)ColumnName.RestrictionLimit, "");

                        excelGenerator.AddDataToColumn((int)ColumnName.WallFrameDistance, windowFrameDistance);

                        // Opening angles are always left blank.
                        excelGenerator.AddDataToColumn((int)ColumnName.DayOpeningAngle, "");
                        excelGenerator.AddDataToColumn((int)ColumnName.NightOpeningAngle, "");

                        excelGenerator.AppendCurrentDataRow();
                    }
                }
            }

            var gw = groupedRooms.SelectMany(r => r.Windows).ToList();
            var cardinalWindows = gw.GroupBy(w => w.CardinalDirection);
            var openingWindow = cardinalWindows.OrderByDescending(ig => ig.ToList().Sum(w => w.Area * w.GlazeMulitplier)).First();
            string mainWindowCardinalDir = openingWindow.Key;

            // The unit is matched by name ignoring case; with no match D5 and D6 keep whatever the
            // template holds.
            PartOUnitInfo uInfo = criterion.UnitInfo.Where(u => u.UnitName.Equals(unitGroup.Key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (uInfo != null)
            {
                //set unit floor area and unit cross ventilation in Pass Fail adn Summary table cell D5/D6
                double unitFloorArea = Round(uInfo.UnitArea, 2);
                excelGenerator.SetCellValue(unitFloorArea, "D5"); //Summary /floor area
                excelGenerator.SetCellValue(uInfo.WithCrossVentilation ? "Yes" : "No", "D6"); //Summary / cross ventilation
            }

            // Called once, after every row and fixed cell for this sheet has been written.
            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
        }
        #endregion

        #region Results

        /// <summary>
        /// Fills fixed cells on the Results sheet for the same first room group, found with the
        /// same grouping rule so it matches the unit written to Data-Input. It reads the criterion
        /// without a null check, relying on CreateDataInput having run first and thrown if it was
        /// missing.
        /// </summary>
        private void CreateResults(List<Room> rooms)
        {
            var headerRow = excelGenerator.HeaderRow;
            IEnumerable<IGrouping<string, Room>> roomsGroup;
            if (rooms.All(r => !string.IsNullOrEmpty(r.Description)))
                roomsGroup = rooms.GroupBy(groupRoomsByRoomAttribute);
            else
                roomsGroup = rooms.GroupBy(groupRoomsByBuildingName);

            PartOCriterion criterion = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PartO, Regulations.PartO) as PartOCriterion;
            // The stored risk location text gets " Risk" appended before it is written to D14.
            string location = criterion.RiskLocation + " Risk";

            // The fixed cells describe the unit Data-Input holds, its first group.
            foreach (IGrouping<string, Room> unitGroup in roomsGroup.Take(1))
            {
                int row = excelGenerator.CurrentRowIndex;

                List<Room> groupedRooms = unitGroup.ToList();
                var gw = groupedRooms.SelectMany(r => r.Windows).ToList();
                var cardinalWindows = gw.GroupBy(w => w.CardinalDirection);
                // Groups are ranked by total Area times GlazeMulitplier. For example, north
                // windows of 2.0 and 1.0 at multiplier 1 total 3.0 and beat a single 2.5 south
                // window. OrderByDescending is stable, so on a tie the direction met first wins.
                var openingWindow = cardinalWindows.OrderByDescending(ig => ig.ToList().Sum(w => w.Area * w.GlazeMulitplier)).First();
                string mainWindowCardinalDir = openingWindow.Key;

                PartOUnitInfo uInfo = criterion.UnitInfo.Where(u => u.UnitName.Equals(unitGroup.Key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                // With no matching unit none of the Results cells are written; when one matches,
                // H3 and H4 are always "No".
                if (uInfo != null)
                {
                    double unitFloorArea = uInfo.UnitArea;
                    excelGenerator.SetCellValue("No", "H3"); //Results /Roof Window Exemption
                    excelGenerator.SetCellValue("No", "H4");  //Results /Cocentric Exemption
                    // The nearest orientation is that of the unit's most glazed facade.
                    excelGenerator.SetCellValue(mainWindowCardinalDir, "H5"); //Results /Nearest Orientation
                    excelGenerator.SetCellValue(location, "D14"); //Results / Risk Locat
                    excelGenerator.SetCellValue(uInfo.ShadingProvided ? "Provided" : "None", "D15"); // Results / Shading
                }
            }

            excelGenerator.CreateSheet(excelGenerator.StartColumnLetter, excelGenerator.EndColumnLetter, TagsToReplaceByValue);
        }

        #endregion
        #endregion

        #region helpers
        #region private methods
        /// <summary>
        /// ReportName becomes "ProjectNo-ProjectName-calcType", for example
        /// "P12-Tower-PartO_SM_FHHV2". A blank project number drops the first part, and a blank
        /// project name falls back to ModelName.
        /// </summary>
        private void OpenReport(string calcType, bool selfTest)
        {
            ReportName = String.IsNullOrWhiteSpace(ProjectNo) ? "" : string.Format("{0}-", ProjectNo);
            ReportName += string.Format("{0}-", String.IsNullOrWhiteSpace(ProjectName) ? ModelName : ProjectName);
            ReportName += calcType;

            // FontName is static on ExcelBase, so this assignment is shared by every report
            // instance. It is set before the cell formats below are created.
            ExcelBase.FontName = "Calibri";
            CellFormatM.DefaultFontName = ExcelBase.FontName;
            ge = new CellFormatM();

            this.buildingNameCF = new CellFormatM(new bool[4], BorderStyles.Thin, FontName, 12, true, false, "FF000000", "FFFFFFFF", VerticalStyles.Center, HorizontalStyles.Center, false, 0, 2);

            // The template is opened into ReportPath before the generator's border and alignment
            // defaults are set.
            excelGenerator.OpenReport(TemplatePath, ReportPath);
            excelGenerator.BorderWeight = BorderStyles.Thin;
            excelGenerator.VerticalAlign = VerticalStyles.Center;
            excelGenerator.HorizontalAlign = HorizontalStyles.Center;

        }

        private void SaveReport(String reportPath)
        {
            excelGenerator.SaveReport(reportPath);
        }

        /// <summary>
        /// Set by CreateAll; maps calculation types to the group prefix used in the report name.
        /// </summary>
        private Dictionary<CalculationType, string> groupNamesByCalcTypes;
        /// <summary>
        /// The group is prefixed with an underscore only when the map has a non-blank entry for
        /// calcType; otherwise the name passes through unchanged.
        /// </summary>
        private string AddGroupName(CalculationType calcType, string calcTypeName)
        {
            string group;
            if (groupNamesByCalcTypes.HasElement() && groupNamesByCalcTypes.TryGetValue(calcType, out group) && !String.IsNullOrWhiteSpace(group))
                calcTypeName = string.Format("{0}_{1}", group, calcTypeName);
            return calcTypeName;
        }
        #endregion

        #endregion

        

    }
}
