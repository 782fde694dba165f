/*
 * Writes a self-test CSV summary that puts each room's daylight and sunlight results side by side,
 * as one or two rows per window followed by one row for the room. When SelfTest is set,
 * InitialiseReport registers the entity-list CreateSummary as the only report delegate. That
 * method gathers rooms, taking them from windows when no rooms were passed, and makes sure their
 * windows are loaded and sorted. It then opens the report, builds the headers, hands the rooms to
 * the room-list CreateSummary and saves the result. DefineSummaryColumnHeaders must run before any
 * row is written, because every value is placed by a column id that the header defines. The
 * room-list method reads results from several CalculationResults instances and sums the room's ADF
 * across its window rows.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;
using System;
using Helper = BridaNex.Helper;

namespace SelteVel.Reports
{
    /// <summary>
    /// Builds on CsvReport and uses its csvGenerator, calcTypes, reportDelegatesDict, SelfTest,
    /// format and pFormat members, along with its AddDataToColumn, CreateString and
    /// AddCalculationInfo helpers.
    /// </summary>
    class CsvBelrilinReport : CsvReport
    {
        /// <summary>
        /// Outside self-test mode nothing here changes what the base set-up left in place, so the
        /// normal report delegates stay as they were.
        /// </summary>
        protected override void InitialiseReport()
        {
            // The base runs first, so the Clear below discards anything it registered, and the
            // self-test summary becomes the only delegate.
            base.InitialiseReport();

            if (SelfTest)
            {
                // After this the dictionary holds at most one entry, so the summary is written
                // once and not once per selected calculation type.
                this.reportDelegatesDict.Clear();
                // The key is the first selected type in the fixed order ADF, DD, SDA, DF,
                // APSH, SE. If none of these is selected, nothing is registered and no report
                // is produced.
                var calcType = Helper.CalculationType.None;
                // calcTypes is indexed by each enum member's integer value, so it must be long
                // enough to hold the largest of the six values tested here.
                if (calcTypes[(int)Helper.CalculationType.ADF])
                    calcType = Helper.CalculationType.ADF;
                else if (calcTypes[(int)Helper.CalculationType.DD])
                    calcType = Helper.CalculationType.DD;
                else if (calcTypes[(int)Helper.CalculationType.SDA])
                    calcType = Helper.CalculationType.SDA;
                else if (calcTypes[(int)Helper.CalculationType.DF])
                    calcType = Helper.CalculationType.DF;
                else if (calcTypes[(int)Helper.CalculationType.APSH])
                    calcType = Helper.CalculationType.APSH;
                else if (calcTypes[(int)Helper.CalculationType.SE])
                    calcType = Helper.CalculationType.SE;
                else
                    return;
                // The key records only which selected type triggered the report. The summary
                // itself always reads ADF, DD, SDA, DF, APSH and SE results, whichever key was
                // chosen.
                this.reportDelegatesDict.Add(calcType, CreateSummary);
            }
        }

       

        /// <summary>
        /// Declares every column of the summary in its final left-to-right order, then adds a
        /// second header line holding a group title over the first column of each result block.
        /// </summary>
        private void DefineSummaryColumnHeaders()
        {
            var allColumns = new List<ColumnInfo>();
            int dcCounter = -1;
            // The second argument is the id that rows write to. Ids 1 to 7 and 12 are plain
            // numbers here, but CreateSummary writes those columns through Helper.ADFColumns, so
            // the numbers and the enum values must agree for cells to land under these headings.
            allColumns.Add(new ColumnInfo(++dcCounter, 1, "Building Ref"));
            allColumns.Add(new ColumnInfo(++dcCounter, 2, "Floor Ref"));
            allColumns.Add(new ColumnInfo(++dcCounter, 3, "Room Ref"));
            allColumns.Add(new ColumnInfo(++dcCounter, 4, "Room Attribute"));
            allColumns.Add(new ColumnInfo(++dcCounter, 5, "Property Type"));
            allColumns.Add(new ColumnInfo(++dcCounter, 6, "Room Use"));
            allColumns.Add(new ColumnInfo(++dcCounter, 7, "Window Ref"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DaylightLoss, "Daylight Loss (A3)"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ExposureFactor, "Exposure Factor (A4)"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SpecialExposure, "Special Exposure Factor (A5)"));
            allColumns.Add(new ColumnInfo(++dcCounter, 12, "Window Inclination"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.MaintenanceFactor, "Maintenance Factor"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.GlassTransmittance, "Glass Transmittance"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowArea, "Window Structural Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.GlazMult, "Glazing Multiplier"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.GlazPr, "Glazed Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SCPr, "SC Proposed"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFMethod, "Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ClearSkyPr, "Clear Sky Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.FloorArea, "Floor Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomPerimeter, "Room Perimeter"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ceilingHeight, "Ceiling Height"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.TotalRoomSurfaceArea, "Room Surface Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.FloorReflectance, "Floor Reflectance"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.CeilingReflectance, "Ceiling Reflectance"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WallReflectance, "Wall Reflectance"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.AreaWeighted, "Area Weighted"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ExcludeWindowForTALDETECAreaWeighted, "Exclude window for Area Weighted TALDETEC"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.AvgSuraceRefl, "Average Surface Reflectance"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WPF, "Below Working Plane Factor"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFPr, "ADF Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFReqd, "Reqd Val"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFMeetsTALDETEC, "Meets TALDETEC Criteria"));
            // Ids 51 to 57 with empty names are blank columns that space the result blocks apart.
            allColumns.Add(new ColumnInfo(++dcCounter, 51, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFCalculationDate, "ADF Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFCalculationVersion, "ADF Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.ADFCalculationMethod, "ADF Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 52, ""));
            // Headings such as Floor Area, Reqd Val and Meets TALDETEC Criteria repeat across
            // blocks, so only the id tells these columns apart.
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDRoomArea, "Floor Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDLitArea, "Proposed Lit Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDLitAreaPrPercent, "Percent Of Room Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDMeetsTALDETEC, "Meets TALDETEC Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDCalculationDate, "DD Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDCalculationVersion, "DD Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DDCalculationMethod, "DD Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 53, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDARoomArea, "Floor Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDACalcArea, "Effective Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDAPrPercent, "SDA % of Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDATargetLux, "Required Lux"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDAAreaToComply, "Required Percent Of Space"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDAHrPerYr, "Required Percent Of Hours"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDAOccupiedHrs, "Occupied Hours"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDAAchieves, "Meets TALDETEC Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDACalculationDate, "SDA Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDACalculationVersion, "SDA Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SDACalculationMethod, "SDA Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 54, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFRoomArea, "Floor Area"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFLitAreaPr, "Lit Area Proposed"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFADFPr, "ADF Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFMinDFPr, "Min DF Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFUniPr, "Uniformity Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFUni1Pr, "Min DF Pr / ADF Req."));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFMeetsRoomDepth, "Meets Room Depth"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFMeetsViewOfSky, "Meets View Of Sky"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFReqd, "Reqd Val"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFMeetsTALDETEC, "Meets TALDETEC Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFMaxRoomDepth, "Max Room Depth"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFCalculationDate, "DF Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFCalculationVersion, "DF Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.DFCalculationMethod, "DF Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 55, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowOrient, "Window Orientation"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowAnnPr, "Window Annual Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowAnnCriteria, "Window Annual Meets Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowWinPr, "Window Winter Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.WindowWinCriteria, "Window Winter Meets Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomAnnPr, "Room Annual Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomAnnCriteria, "Room Annual Meets Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomWinPr, "Room Winter Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomWinCriteria, "Room Winter Meets Criteria"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.PSHCalculationDate, "APSH Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.PSHCalculationVersion, "APSH Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.PSHCalculationMethod, "APSH Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 56, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SEPr, "SE Pr"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SERating, "SE Rating"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SECalculationDate, "SE Calculation Date"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SECalculationVersion, "SE Calculation Version"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.SECalculationMethod, "SE Calculation Method"));
            allColumns.Add(new ColumnInfo(++dcCounter, 57, ""));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.RoomAllNorth, "Room solely north facing"));
            allColumns.Add(new ColumnInfo(++dcCounter, (int)ColumnIdId.MedianLux, "Median Lux"));

            // Must run before the group-title lookups below, which find each column's position
            // through HeaderRow.
            allColumns.ForEach(ci => csvGenerator.HeaderRow.Add(ci.ColumnName, ci));

            // One empty slot per declared column, giving 94 blank entries that line up with the
            // headings.
            var extraHeaders = new List<string>();
            allColumns.ForEach(ci => extraHeaders.Add(""));
            // HeaderRow[1] is Building Ref, the first column added, so its Index is 0.
            // DaylightLoss was added eighth, so the ADF title lands at position 7.
            extraHeaders[csvGenerator.HeaderRow[1].Index] = "Room & window parameters";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.DaylightLoss].Index] = "ADF";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.DDRoomArea].Index] = "DD";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.SDARoomArea].Index] = "SDA";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.DFRoomArea].Index] = "DF/RDC";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.WindowOrient].Index] = "APSH";
            extraHeaders[csvGenerator.HeaderRow[(int)ColumnIdId.SEPr].Index] = "SE";
            // None of the titles contains a comma, so joining with commas keeps the line at 94
            // fields, aligned with the column headings.
            csvGenerator.AppendRowToHeader(string.Join(",", extraHeaders));
        }

        /// <summary>
        /// Entry point registered in InitialiseReport. Rooms are reported; windows (APSH hands its
        /// windows with room sunlight off) stand for their rooms.
        /// </summary>
        private void CreateSummary(List<ComputableEntity> entities)
        {
            // Rooms passed in directly take priority. Windows are used to find rooms only when the
            // list holds no Room at all, so a mixed list ignores its windows.
            var rooms = entities.OfType<Room>().ToList();
            if (rooms.HasNoElement())
                rooms = GetAllRooms(entities.OfType<Window>().ToList());

            // The room-list CreateSummary writes rows for each entry of r.Windows in list order.
            // Rooms with no windows yet therefore have them loaded and then sorted. A room that
            // still has none gets only its summary row.
            foreach (var r in rooms)
            {
                if (r.Windows.HasNoElement())
                {
                    roomBll.GetWindows(r);
                    winBll.Sort(r.Windows);
                }
            }

            // The name is set before the report is opened and saved.
            ReportName = $"DPR DSL ST-{ModelName}";
            csvGenerator.OpenReport();
            // Headers are defined after the report is opened and before any data row, because
            // every AddDataToColumn call finds its column through HeaderRow.
            DefineSummaryColumnHeaders();
            // rooms is a List<Room>, which C# does not convert to List<ComputableEntity>. This
            // call therefore binds to the overload below and does not recurse.
            CreateSummary(rooms);
            csvGenerator.SaveReport(ReportPath);
        }

        /// <summary>
        /// For each room, every window yields one row, or two when it has BelowArea. A room row
        /// follows with the summed ADF and the DD, SDA, DF, room APSH and SE results. That room row
        /// leaves the reference columns empty, so it belongs to the window rows just above it.
        /// </summary>
        private void CreateSummary(List<Room> rooms)
        {
            // Shared by all window rows of one room. Positive window ADF values are added to it,
            // it is written on the room row, and then it is reset.
            var totalProposedADF = 0.0;
            double reqADF = 0.0;
            ADFResultDetails roomAdfResult;
            DDResultDetails ddResult;
            DFResultDetails dfResult;
            SDABS_EN17037ResultsDetails sdaResult_old;
            SEResultDetails seres = null;
            PSHResultDetails pshResultA, pshResultW;
            // The ADF, DD and APSH results are always read under TALDETECEnhance2011Form1 and SDA under
            // BS82062023, whatever the report's Regulation. Only SE follows Regulation, and DF
            // is read under BREEAM, whose results fill the room depth and view of sky columns.
            var adfResults = CalculationResults.GetInstance(Helper.CalculationType.ADF, Helper.Regulations.TALDETECEnhance2011Form1);
            var ddResults = CalculationResults.GetInstance(Helper.CalculationType.DD, Helper.Regulations.TALDETECEnhance2011Form1);
            var sdaResults = CalculationResults.GetInstance(Helper.CalculationType.SDA, Helper.Regulations.BS82062023);
            var dfResults = CalculationResults.GetInstance(Helper.CalculationType.DF, Helper.Regulations.BREEAM);
            var annapshResults = CalculationResults.GetInstance(Helper.CalculationType.APSH, Helper.Regulations.TALDETECEnhance2011Form1);
            // WPSH results fill the winter columns that sit next to the annual APSH ones, both per
            // window and per room.
            var winapshResults = CalculationResults.GetInstance(Helper.CalculationType.WPSH, Helper.Regulations.TALDETECEnhance2011Form1);
            var seResults = CalculationResults.GetInstance(Helper.CalculationType.SE, Regulation);
            // Rooms are written in list order, each with its window rows first and its room row
            // after them.
            for (var i = 0; i < rooms.Count; i++)
            {
                var r = rooms[i];
                for (var j = 0; j < r.Windows.Count; j++)
                {
                    var w = r.Windows[j];
                    // One ADF result per window supplies both of its rows: the Below fields for
                    // the -L row and the plain fields for the main row.
                    roomAdfResult = adfResults.GetSelftestResults(w) as ADFResultDetails;

                    // When the method is not TALDETEC_1987, the Area Weighted column always shows True and
                    // the exclude-window column always shows False.
                    var useOnlyCieSky = roomAdfResult.AdfCalculationMethod == Helper.ADFCalculationMethod.TALDETEC_1987;
                    csvGenerator.StartCurrentDataRow();
                    // A window with BelowArea gets a -L row first, holding the below-plane glazed
                    // area, sky component, clear sky angle, BelowWPFactor and ADF. A -U row
                    // follows it. Any other window gets a single row under its own name.
                    if (w.BelowArea > 0)
                    {

                        AddDataToColumn((int)Helper.ADFColumns.BuildingRef, r.BuildingName);
                        AddDataToColumn((int)Helper.ADFColumns.FloorRef, r.FloorName);
                        AddDataToColumn((int)Helper.ADFColumns.RoomRef, r.Name);
                        AddDataToColumn((int)Helper.ADFColumns.Description, r.Description);
                        AddDataToColumn((int)Helper.ADFColumns.PropertyType, r.PropertyType);
                        AddDataToColumn((int)Helper.ADFColumns.RoomType, r.RoomType);
                        AddDataToColumn((int)Helper.ADFColumns.WindowRef, w.Name + "-L");
                        // P0 writes the fraction as a whole percentage, so 0.25 is written as 25
                        // with the culture's percent sign.
                        AddDataToColumn((int)ColumnIdId.DaylightLoss, w.DaylightLoss.ToString("P0"));
                        // #.## drops trailing zeros and needs no digit before the point. So 1.5 is
                        // written 1.5, 1.0 is written 1, 0.5 is written .5, and 0 leaves the cell
                        // empty.
                        AddDataToColumn((int)ColumnIdId.ExposureFactor, w.ExposureMultiplierValue.ToString("#.##"));
                        // F with no digit count uses the culture's default number of decimal
                        // places.
                        AddDataToColumn((int)ColumnIdId.SpecialExposure, w.SpecialExposureMultiplier.ToString("F"));
                        AddDataToColumn((int)Helper.ADFColumns.Orientation, w.GetOrientationInfo(false, false, true, "vert"));
                        AddDataToColumn((int)ColumnIdId.MaintenanceFactor, w.MaintenanceFactor.ToString("F2"));
                        AddDataToColumn((int)ColumnIdId.GlassTransmittance, w.GlazingTransmitance.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.GlazingArea, w.Area.ToString("F2"));
                        AddDataToColumn((int)ColumnIdId.GlazMult, w.GlazeMulitplier.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.GlazingAreaPr, roomAdfResult.GlazedAreaBelow.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.SCPr, CreateString(roomAdfResult.SCProposedBelow, 0f, "N/A", format));
                        AddDataToColumn((int)ColumnIdId.ADFMethod, roomAdfResult.AdfCalculationMethod.ToString());
                        AddDataToColumn((int)ColumnIdId.ClearSkyPr, CreateString(roomAdfResult.ClearSkyAngleProposedBelow, 0f, "N/A", format));
                        AddDataToColumn((int)Helper.ADFColumns.FloorArea, r.Face.Area.ToString("F2"));
                        AddDataToColumn((int)Helper.ADFColumns.RoomPerimeter, r.Face.Primeter.ToString("F2"));
                        AddDataToColumn((int)Helper.ADFColumns.ceilingHeight, r.CeilingHeight.ToString("F2"));
                        AddDataToColumn((int)Helper.ADFColumns.TotalRoomSurfaceArea, roomAdfResult.TotalRoomSurfaceArea.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.FloorReflectance, r.FloorReflectance.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.CeilingReflectance, r.CeilingReflectance.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.WallReflectance, r.WallReflectance.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.AreaWeighted, $"{(useOnlyCieSky ? r.AreaWeightedAvgReflectance : true)}");
                        AddDataToColumn((int)ColumnIdId.ExcludeWindowForTALDETECAreaWeighted, $"{useOnlyCieSky && ReportSettings.Instance.TaldetecExcludeWindowArea}");
                        AddDataToColumn((int)Helper.ADFColumns.AvgSuraceRefl, roomAdfResult.AverageSurfaceReflectance.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.WPF, roomAdfResult.BelowWPFactor.ToString(format));
                        AddDataToColumn((int)Helper.ADFColumns.ADFPr, CreateString(roomAdfResult.ADFProposedBelow, 0f, "N/R", format));
                        // Only a positive lower ADF adds to the room total, so a zero or negative
                        // result leaves it unchanged.
                        if (roomAdfResult.ADFProposedBelow > 0)
                        {
                            totalProposedADF += roomAdfResult.ADFProposedBelow;
                        }
                        // The lower row is complete here. A fresh row is started next, so the main
                        // row's cells go into a new row and not into the one just appended.
                        csvGenerator.AppendCurrentDataRow(true);

                        csvGenerator.StartCurrentDataRow();
                    }

                    AddDataToColumn((int)Helper.ADFColumns.BuildingRef, r.BuildingName);
                    AddDataToColumn((int)Helper.ADFColumns.FloorRef, r.FloorName);
                    AddDataToColumn((int)Helper.ADFColumns.RoomRef, r.Name);
                    AddDataToColumn((int)Helper.ADFColumns.Description, r.Description);
                    AddDataToColumn((int)Helper.ADFColumns.PropertyType, r.PropertyType);
                    AddDataToColumn((int)Helper.ADFColumns.RoomType, r.RoomType);
                    // The -U suffix pairs this row with the -L row written above when the window
                    // is split. An unsplit window keeps its plain name.
                    AddDataToColumn((int)Helper.ADFColumns.WindowRef, w.BelowArea > 0 ? w.Name + "-U" : w.Name);
                    AddDataToColumn((int)ColumnIdId.DaylightLoss, w.DaylightLoss.ToString("P0"));
                    AddDataToColumn((int)ColumnIdId.ExposureFactor, w.ExposureMultiplierValue.ToString("#.##"));
                    AddDataToColumn((int)ColumnIdId.SpecialExposure, w.SpecialExposureMultiplier.ToString("F"));
                    AddDataToColumn((int)Helper.ADFColumns.Orientation, w.GetOrientationInfo(false, false, true, "vert"));
                    AddDataToColumn((int)ColumnIdId.MaintenanceFactor, w.MaintenanceFactor.ToString("F2"));
                    AddDataToColumn((int)ColumnIdId.GlassTransmittance, w.GlazingTransmitance.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.GlazingArea, w.Area.ToString("F2"));
                    AddDataToColumn((int)ColumnIdId.GlazMult, w.GlazeMulitplier.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.GlazingAreaPr, roomAdfResult.GlazedArea.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.SCPr, CreateString(roomAdfResult.SCProposed, 0f, "N/A", format));
                    AddDataToColumn((int)ColumnIdId.ADFMethod, roomAdfResult.AdfCalculationMethod.ToString());
                    AddDataToColumn((int)ColumnIdId.ClearSkyPr, CreateString(roomAdfResult.ClearSkyAngleProposed, 0f, "N/A", format));
                    AddDataToColumn((int)Helper.ADFColumns.FloorArea, r.Face.Area.ToString("F2"));
                    AddDataToColumn((int)Helper.ADFColumns.RoomPerimeter, r.Face.Primeter.ToString("F2"));
                    AddDataToColumn((int)Helper.ADFColumns.ceilingHeight, r.CeilingHeight.ToString("F2"));
                    AddDataToColumn((int)Helper.ADFColumns.TotalRoomSurfaceArea, roomAdfResult.TotalRoomSurfaceArea.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.FloorReflectance, r.FloorReflectance.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.CeilingReflectance, r.CeilingReflectance.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.WallReflectance, r.WallReflectance.ToString(format));
                    AddDataToColumn((int)Helper.ADFColumns.AreaWeighted, $"{(useOnlyCieSky ? r.AreaWeightedAvgReflectance : true)}");
                    AddDataToColumn((int)ColumnIdId.ExcludeWindowForTALDETECAreaWeighted, $"{useOnlyCieSky && ReportSettings.Instance.TaldetecExcludeWindowArea}");
                    AddDataToColumn((int)Helper.ADFColumns.AvgSuraceRefl, roomAdfResult.AverageSurfaceReflectance.ToString(format));
                    // The main row's working-plane factor is fixed at 1.00, whereas the -L row
                    // shows BelowWPFactor.
                    AddDataToColumn((int)Helper.ADFColumns.WPF, "1.00");
                    AddDataToColumn((int)Helper.ADFColumns.ADFPr, CreateString(roomAdfResult.Proposed, 0f, "N/R", format));
                    // Example: a split window with a lower ADF of 0.4 and a main ADF of 1.1, plus
                    // a second window at 0.8, gives a room total of 2.3 before rounding.
                    if (roomAdfResult.Proposed > 0)
                    {
                        totalProposedADF += roomAdfResult.Proposed;
                    }
                    // Calculation date, version and method are written on the main row only. The
                    // -L row leaves those columns and all the APSH and SE columns empty.
                    AddCalculationInfo(roomAdfResult, (int)Helper.ADFColumns.CalculationDate, (int)Helper.ADFColumns.CalculationVersion, (int)Helper.ADFColumns.CalculationMethod);

                    // The same two variables are reused after the window loop for the room-level
                    // APSH results.
                    pshResultA = annapshResults.GetSelftestResults(w) as PSHResultDetails;
                    pshResultW = winapshResults.GetSelftestResults(w) as PSHResultDetails;
                    AddDataToColumn((int)Helper.APSHColumns.Orient, w.GetOrientationInfo(true, true, false, ""));
                    // F0 writes the hours as a whole number.
                    AddDataToColumn((int)ColumnIdId.WindowAnnPr, CreateString(pshResultA.Proposed, 0, "N/R", "F0"));
                    AddDataToColumn((int)ColumnIdId.WindowAnnCriteria, pshResultA.YesOrNoText);
                    AddDataToColumn((int)ColumnIdId.WindowWinPr, CreateString(pshResultW.Proposed, 0, "N/R", "F0"));
                    AddDataToColumn((int)ColumnIdId.WindowWinCriteria, pshResultW.YesOrNoText);
                    AddCalculationInfo(pshResultA, (int)ColumnIdId.PSHCalculationDate, (int)ColumnIdId.PSHCalculationVersion, (int)ColumnIdId.PSHCalculationMethod);
                    // SE is read with GetResults rather than GetSelftestResults. Only the proposed
                    // hours appear on the window row; the rating and calculation details go on the
                    // room row.
                    seres = seResults.GetResults(w) as SEResultDetails;
                    AddDataToColumn((int)ColumnIdId.SEPr, CreateString(seres.ProposedHours, 0, "N/R", ""));

                    csvGenerator.AppendCurrentDataRow(true);
                }


                csvGenerator.StartCurrentDataRow();
                // Read from the room, not from any result. The -1 case is handled when the
                // criterion is judged two lines below.
                reqADF = r.RequiredADF;
                // Rounded before it is written and judged, as the ADF report and the room's ADF result round it.
                totalProposedADF = Helper.Round(totalProposedADF, Settings.Instance.ConfigSection.Calculation.RoundingPrecision);
                AddDataToColumn((int)Helper.ADFColumns.ADFPr, totalProposedADF.ToString(format));
                AddDataToColumn((int)Helper.ADFColumns.ADFReqd, reqADF.ToString(format));
                // Continuing the example, a rounded total of 2.3 against a required 2.0 gives YES.
                // A required value of -1 always gives NO, however large the total.
                AddDataToColumn((int)Helper.ADFColumns.ADFMeetsTALDETEC, reqADF != -1 && totalProposedADF >= reqADF ? "YES" : "NO");

                // DD, DF and APSH are queried per room here, whereas ADF was read per window.
                ddResult = ddResults.GetSelftestResults(r) as DDResultDetails;
                AddDataToColumn((int)Helper.DDColumns.RoomArea, ddResult.RoomArea.ToString(format));
                AddDataToColumn((int)Helper.DDColumns.LitAreaPr, CreateString(ddResult.Proposed, 0, "N/R", format));
                // The lit-area share is formatted with pFormat, the percentage format, unlike the
                // area columns, which use format.
                AddDataToColumn((int)Helper.DDColumns.LitAreaPrPercent, CreateString(ddResult.litAreaPrPercent, 0f, "N/A", pFormat));
                AddDataToColumn((int)Helper.DDColumns.MeetsTALDETEC, ddResult.YesOrNoText);
                AddCalculationInfo(ddResult, (int)Helper.DDColumns.CalculationDate, (int)Helper.DDColumns.CalculationVersion, (int)Helper.DDColumns.CalculationMethod);

                // When the lookup does not return this result type, as yields null. In that case
                // the SDA columns of this row stay empty and Median Lux below shows N/R.
                sdaResult_old = sdaResults.GetResults(r) as SDABS_EN17037ResultsDetails;
                if (sdaResult_old != null)
                {
                    AddDataToColumn((int)ColumnIdId.SDARoomArea, CreateString(sdaResult_old.RoomArea, 0, "N/R", format));
                    AddDataToColumn((int)ColumnIdId.SDACalcArea, CreateString(sdaResult_old.CalculationArea, 0, "N/R", format));
                    AddDataToColumn((int)ColumnIdId.SDAPrPercent, CreateString(sdaResult_old.PercentOfAreaPr, 0, "N/R", pFormat));
                    AddDataToColumn((int)ColumnIdId.SDATargetLux, CreateString(sdaResult_old.TargetLux, 0, "N/A", format));
                    AddDataToColumn((int)ColumnIdId.SDAAreaToComply, CreateString(sdaResult_old.AreaToComply, 0, "N/A", "P0"));
                    AddDataToColumn((int)ColumnIdId.SDAHrPerYr, CreateString(sdaResult_old.HrPerYr, 0, "N/R", "P0"));
                    AddDataToColumn((int)ColumnIdId.SDAOccupiedHrs, CreateString(sdaResult_old.OccupiedHours, 0, "N/R", ""));
                    AddDataToColumn((int)ColumnIdId.SDAAchieves, sdaResult_old.AchievedCreditText);
                    AddCalculationInfo(sdaResult_old, (int)ColumnIdId.SDACalculationDate, (int)ColumnIdId.SDACalculationVersion, (int)ColumnIdId.SDACalculationMethod);
                }

                dfResult = dfResults.GetSelftestResults(r) as DFResultDetails;
                AddDataToColumn((int)ColumnIdId.DFRoomArea, dfResult.RoomArea.ToString(format));
                AddDataToColumn((int)ColumnIdId.DFLitAreaPr, CreateString(dfResult.LitAreaPr, 0, "N/R", format));
                AddDataToColumn((int)ColumnIdId.DFADFPr, CreateString(dfResult.ADFPr, 0, "N/R", pFormat));
                AddDataToColumn((int)ColumnIdId.DFMinDFPr, CreateString(dfResult.MinDFPr, 0, "N/R", pFormat));
                // Both uniformity columns show N/R when MinDFPr is negative. Otherwise P2 writes
                // them as percentages with two decimals, so 0.4 becomes 40.00 with the culture's
                // percent sign.
                AddDataToColumn((int)ColumnIdId.DFUniPr, dfResult.MinDFPr < 0 ? "N/R" : dfResult.UniPr.ToString("P2"));
                AddDataToColumn((int)ColumnIdId.DFUni1Pr, dfResult.MinDFPr < 0 ? "N/R" : dfResult.Uni1Pr.ToString("P2"));
                // Yes and No are mixed case here, unlike the YES and NO written in the ADF
                // criteria column.
                AddDataToColumn((int)ColumnIdId.DFMeetsRoomDepth, dfResult.MeetsRoomDepth ? "Yes" : "No");
                AddDataToColumn((int)ColumnIdId.DFMeetsViewOfSky, dfResult.MeetsViewOfSkyText);
                AddDataToColumn((int)ColumnIdId.DFReqd, CreateString(dfResult.ReqADF, 0, "N/R", pFormat));
                AddDataToColumn((int)ColumnIdId.DFMeetsTALDETEC, dfResult.YesOrNoText);
                // When the room depth is not available, the explanatory comment is written instead
                // of the number.
                AddDataToColumn((int)ColumnIdId.DFMaxRoomDepth, dfResult.RoomDepthIsNotAvailable ? dfResult.MaxRoomDepthComment : dfResult.MaxRoomDepth.ToString());
                AddCalculationInfo(dfResult, (int)ColumnIdId.DFCalculationDate, (int)ColumnIdId.DFCalculationVersion, (int)ColumnIdId.DFCalculationMethod);

                // These are the same APSH and WPSH instances used for the window rows, now asked
                // for the room's totals.
                pshResultA = annapshResults.GetSelftestResults(r) as PSHResultDetails;
                pshResultW = winapshResults.GetSelftestResults(r) as PSHResultDetails;
                AddDataToColumn((int)ColumnIdId.RoomAnnPr, CreateString(pshResultA.Proposed, 0, "N/R", "F0"));
                AddDataToColumn((int)ColumnIdId.RoomAnnCriteria, pshResultA.YesOrNoText);
                AddDataToColumn((int)ColumnIdId.RoomWinPr, CreateString(pshResultW.Proposed, 0, "N/R", "F0"));
                AddDataToColumn((int)ColumnIdId.RoomWinCriteria, pshResultW.YesOrNoText);

                // The room's SE row is the only place the rating and the SE calculation details
                // are written. The window rows carry only hours.
                seres = seResults.GetResults(r) as SEResultDetails;
                AddDataToColumn((int)ColumnIdId.SEPr, CreateString(seres.ProposedHours, 0, "N/R", ""));
                AddDataToColumn((int)ColumnIdId.SERating, seres.ProposedRating);
                AddCalculationInfo(seres, (int)ColumnIdId.SECalculationDate, (int)ColumnIdId.SECalculationVersion, (int)ColumnIdId.SECalculationMethod);

                // Yes is written only when AreAllWindowsInRoomNorthFacing holds for this room.
                AddDataToColumn((int)ColumnIdId.RoomAllNorth, AreAllWindowsInRoomNorthFacing(r) ? "Yes" : "No");
                // Uses this room's SDA result. sdaResult_old is assigned again for every room, so
                // a value never carries over from the previous room.
                AddDataToColumn((int)ColumnIdId.MedianLux, sdaResult_old != null ? CreateString(sdaResult_old.MedianLux, 0, "N/R", "") : "N/R");

                // Appending here places the room row directly after that room's window rows and
                // before the next room's.
                csvGenerator.AppendCurrentDataRow(true);
                // Resets the total so the next room starts from zero. Without the reset, one
                // room's ADF would run on into the next room's total and criterion.
                totalProposedADF = 0;
            }

        }
    }
}
