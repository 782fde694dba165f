/*
 * Builds a spreadsheet report on top of ExcelBase that puts the VSC, DD, ADF and APSH result types
 * into one combined run. CreateAll stores the group names and hands the entities to the base,
 * catching any exception to close the workbook and raise a report error. InitialiseReport runs
 * base setup first and then DefineDelegateMethods. DefineDelegateMethods picks one of the four
 * calculation types by flag priority, binds Create_VSC_DD_ADF_APSH to it and drops the other three
 * from entitiesByCalcType. Each Define_ method numbers its columns from zero and calls
 * CreateHeaderRow with the ColumnOrder of its last column; Define_VSC_DD_ADF_APSH then binds every
 * header column to a data-field property to form one template row.
 */
using System;
using System.Collections.Generic;
using SelteVel.ReportGenerator;
using System.Reflection;
using DrasaVan.BusinessLayer.Settings;

namespace SelteVel.Reports
{
    internal partial class FenralixReport : ExcelBase
    {
        /// <summary>
        /// Set only in CreateAll, from grpNamesDict. The base CreateAll receives null in that
        /// argument, so the group names reach this report only through this field and are not
        /// handed to ExcelBase.
        /// </summary>
        private Dictionary<BridaNex.Helper.CalculationType, string> groupNamesByCalcTypes;
        public override int TemplateVersion { get => 3; }
        public override string TemplateName { get => "Fenralix Template"; }

        /// <summary>
        /// Entry point for a run. An exception thrown anywhere in base generation is caught here
        /// and not rethrown, so a caller learns of a failure only through the report-error
        /// notification, never through an exception.
        /// </summary>
        public override void CreateAll(Dictionary<BridaNex.Helper.CalculationType, List<DrasaVan.DataAccessLayer.Framework.ComputableEntity>> entitiesDict, 
            bool selfTest, BridaNex.Helper.Regulations reg, Dictionary<BridaNex.Helper.CalculationType, string> grpNamesDict)
        {
            try
            {
                // Stored before base.CreateAll runs, so any override the base calls during
                // generation already sees the group names for this run.
                groupNamesByCalcTypes = grpNamesDict;
                // Passes null as the last argument in place of grpNamesDict.
                base.CreateAll(entitiesDict, selfTest, reg, null);
            }
            catch (Exception ex)
            {
                // CloseExcel runs before the error is raised, so the partly written workbook is
                // closed first. Only ex.Message goes into ReportArgs; the exception type and stack
                // trace are not passed on.
                excelGenerator.CloseExcel();
                OnReportError(new DrasaVan.Notification.ReportArgs(ex.Message));
            }
        }

        /// <summary>
        /// Sets up the report in two steps whose order matters: base initialisation first, then the
        /// choice of calculation type, which reads and edits inherited state.
        /// </summary>
        protected override void InitialiseReport()
        {
            base.InitialiseReport();
            // DefineDelegateMethods reads calcTypes and changes reportDelegatesDict and
            // entitiesByCalcType, so it runs after base.InitialiseReport has done its own setup of
            // the report.
            DefineDelegateMethods();
        }

        /// <summary>
        /// Keeps at most one of the four calculation types DD, ADF, VSC and APSH in a run and binds
        /// that one to the combined creator Create_VSC_DD_ADF_APSH.
        /// </summary>
        protected override void DefineDelegateMethods()
        {
            // Zero stands for no type chosen; it stays zero when none of flags 2, 4, 6 and 7 is
            // set.
            BridaNex.Helper.CalculationType calculationType = 0;
            // The order is a priority. Flags 2, 4, 6 and 7 are tested in turn and the first one
            // set wins. For example, if flags 4 and 7 are both set, the ADF run is kept and
            // the APSH run is dropped.
            if (calcTypes[2])
                calculationType = BridaNex.Helper.CalculationType.DD;
            else if (calcTypes[4])
                calculationType = BridaNex.Helper.CalculationType.ADF;
            else if (calcTypes[6])
                calculationType = BridaNex.Helper.CalculationType.VSC;
            else if (calcTypes[7])
                calculationType = BridaNex.Helper.CalculationType.APSH;

            // When none of the four flags is set, no delegate is registered and entitiesByCalcType
            // is left as it was, so entities of all four types stay in it.
            if (calculationType != 0)
            {
                // A single delegate serves the combined output and is keyed by the chosen type
                // alone.
                reportDelegatesDict.Add(calculationType, new CreateReport(Create_VSC_DD_ADF_APSH));
                // The list holds all four combined types, the chosen one included. For example,
                // with only flag 6 set, VSC is chosen and the loop removes the DD, ADF and APSH
                // entries, leaving VSC and any other calculation types in entitiesByCalcType.
                List<BridaNex.Helper.CalculationType> calcTypesToRemove = new List<BridaNex.Helper.CalculationType>();
                calcTypesToRemove.Add(BridaNex.Helper.CalculationType.DD); calcTypesToRemove.Add(BridaNex.Helper.CalculationType.ADF);
                calcTypesToRemove.Add(BridaNex.Helper.CalculationType.APSH); calcTypesToRemove.Add(BridaNex.Helper.CalculationType.VSC);
                // The check keeps the chosen type's entities; removal touches only these four
                // keys, so entries for any other calculation type stay in place.
                foreach (BridaNex.Helper.CalculationType ct in calcTypesToRemove)
                    if (ct != calculationType) entitiesByCalcType.Remove(ct);
            }
        }

        /// <summary>
        /// Defines a 32-column header of window and room counts followed by pass counts, pass
        /// percentages and minor, moderate and major fail counts for VSC, NSL, ADF, APSH and WPSH.
        /// </summary>
        private void Define_VSC_DD_ADF_APSH_Building_Summary()
        {
            List<BridaNex.ColumnInfo> colInfos = new List<BridaNex.ColumnInfo>();
            // El starts at -1 so each ++El yields 0, 1, 2 and so on in the order the columns are
            // added. "No." gets position 0 and "WPSH pass rooms %" gets 31, so inserting or moving
            // a line shifts every later position.
            int El = -1;
            // The first argument is the running position, the second is the ColumnOrder id cast to
            // int, and the third is the header text.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.No, "No."));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.Property, "Property"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_NoOfWindows, "No of windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_NoOfSouthFacingWindows, "No of south-facing windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NoOfRooms, "No of rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NoOfSouthFacingRooms, "No of south-facing rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCPassWindows, "VSC pass windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCPassWindowsPct, "VSC pass windows %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCMinorFail, "VSC minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCModerateFail, "VSC moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCMajorFail, "VSC major fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NSLPassRooms, "NSL pass rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NSLPassRoomsPct, "NSL pass rooms %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NSLMinorFail, "NSL minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NSLModerateFail, "NSL moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_NSLMajorFail, "NSL major fail"));
            // ADF has only pass counts here, with no minor, moderate or major fail columns, unlike
            // VSC, NSL, APSH and WPSH.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_ADFPassRooms, "ADF pass rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_ADFPassRoomsPct, "ADF pass rooms %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHPassWindows, "APSH pass windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHPassWindowsPct, "APSH pass windows %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHMinorFail, "APSH minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHModerateFail, "APSH moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHMajorFail, "APSH major fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_WPSHPassWindows, "WPSH pass windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_WPSHPassWindowsPct, "WPSH pass windows %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_WPSHMinorFail, "WPSH minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_WPSHModerateFail, "WPSH moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_WPSHMajorFail, "WPSH major fail"));
            // After the window-based APSH and WPSH blocks come room-based APSH and WPSH pass
            // counts, again with pass figures only.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_APSHPassRooms, "APSH pass rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_APSHPassRoomsPct, "APSH pass rooms %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_WPSHPassRooms, "WPSH pass rooms"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_WPSHPassRoomsPct, "WPSH pass rooms %"));
            // Passes FloorSummary_WPSHPassRoomsPct, the ColumnOrder of the column added last at
            // position 31, as the closing column.
            excelGenerator.CreateHeaderRow(colInfos, (int)BridaNex.Helper.ColumnOrder.FloorSummary_WPSHPassRoomsPct);
        }

        /// <summary>
        /// Defines a 25-column header at positions 0 to 24. It holds window counts, VSC and APSH
        /// pass and fail counts, existing and proposed averages, VSC minima, average reductions and
        /// gains.
        /// </summary>
        private void Define_VSC_APSH_Building_Summary()
        {
            List<BridaNex.ColumnInfo> colInfos = new List<BridaNex.ColumnInfo>();
            // Uses the same numbering scheme, but with no "No." column, so "Property" takes
            // position 0 and "No of windows" position 1.
            int El = -1;
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.Property, "Property"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_NoOfWindows, "No of windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCPassWindows, "VSC pass windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCPassWindowsPct, "VSC pass windows %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCMinorFail, "VSC minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCModerateFail, "VSC moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCMajorFail, "VSC major fail"));
            // The VSC block has both averages and minima for existing and proposed values, while
            // the APSH block below has averages only.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageExistingVSC, "VSC Ex Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_MinimumExistingVSC, "VSC Ex Minimum"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageProposedVSC, "VSC Pr Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_MinimumProposedVSC, "VSC Pr Minimum"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageVSCReduction, "VSC Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageVSCReductionAsPercentage, "% VSC Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_VSCGains, "VSC Gains"));
            // The APSH block opens with its own south-facing window count, separate from the total
            // window count at position 1.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_NoOfApshSouthFacingWindows, "APSH south facing windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHPassWindows, "APSH pass windows"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHPassWindowsPct, "APSH pass windows %"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHMinorFail, "APSH minor fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHModerateFail, "APSH moderate fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHMajorFail, "APSH major fail"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageExistingAPSH, "APSH Ex Average"));            
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageProposedAPSH, "APSH Pr Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageAPSHReduction, "APSH Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_AverageAPSHReductionAsPercentage, "% APSH Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHGains, "APSH Gains"));
            // The closing column is APSH Gains, the last one added, at position 24.
            excelGenerator.CreateHeaderRow(colInfos, (int)BridaNex.Helper.ColumnOrder.WindowSummary_APSHGains);
        }

        /// <summary>
        /// Defines a 10-column header at positions 0 to 9. Property and floor come first, then the
        /// existing, proposed, reduction and reduction-percentage averages for VSC and then for
        /// APSH.
        /// </summary>
        private void Define_VSC_APSH_Floor_Summary()
        {
            List<BridaNex.ColumnInfo> colInfos = new List<BridaNex.ColumnInfo>();
            int El = -1;
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.Property, "Property"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.Floor, "Floor"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageExistingVSC, "VSC Ex Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageProposedVSC, "VSC Pr Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageVSCReduction, "VSC Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageVSCReductionAsPercentage, "% VSC Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageExistingAPSH, "APSH Ex Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageProposedAPSH, "APSH Pr Average"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageAPSHReduction, "APSH Average Reduction"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageAPSHReductionAsPercentage, "% APSH Average Reduction"));
            // Closes on the APSH reduction-percentage column, the last one added, at position 9.
            excelGenerator.CreateHeaderRow(colInfos, (int)BridaNex.Helper.ColumnOrder.FloorSummary_AverageAPSHReductionAsPercentage);
        }

        /// <summary>
        /// Builds the header for the combined per-window table and one template row. The row's
        /// cells bind each column, by name, to a property of a report data-field type, and the
        /// method returns a list that holds just that row.
        /// </summary>
        private List<RowM> Define_VSC_DD_ADF_APSH()
        {
            List<BridaNex.ColumnInfo> colInfos = new List<BridaNex.ColumnInfo>();
            // The 32 columns are numbered 0 to 31, from "Window Ref" to "MeetsTALDETEC RoomWPSH",
            // in groups for VSC, DD, ADF, window APSH and WPSH, and room APSH and WPSH.
            int El = -1;
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WindowRef, "Window Ref"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomUse, "Room Use"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.VSC_Existing, "VSC Existing"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.VSC_Proposed, "VSC Proposed"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.VSC_Loss, "Loss VSC"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.VSC_LossPercentage, "Loss% VSC"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.VSC_MeetsTALDETEC, "MeetsTALDETEC VSC"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.DD_PercentageOfRoomEx, "PercentOfRoomEx DD"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.DD_PercentageOfRoomPr, "PercentOfRoomPr DD"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.DD_LossPercentage, "Loss % DD"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.DD_MeetsTALDETEC, "MeetsTALDETEC DD"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.ADF_Existing, "Existing ADF"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.ADF_Proposed, "Proposed ADF"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.ADF_Loss, "Loss ADF"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.ADF_LossPercentage, "Loss% ADF"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.ADF_MeetsTALDETEC, "MeetsTALDETEC ADF"));
            // The four APSH and WPSH groups each have existing, proposed, loss percentage and
            // TALDETEC columns, with no plain loss column such as VSC and ADF have.
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.APSH_Existing, "Existing APSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.APSH_Proposed, "Proposed APSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.APSH_LossPercentage, "Loss% APSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.APSH_TALDETECNorm, "MeetsTALDETEC APSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WPSH_Existing, "Existing WPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WPSH_Proposed, "Proposed WPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WPSH_LossPercentage, "Loss% WPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.WPSH_TALDETECNorm, "MeetsTALDETEC WPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomPSH_Existing, "Existing RoomAPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomPSH_Proposed, "Proposed RoomAPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomPSH_LossPercentage, "Loss% RoomAPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomPSH_TALDETECNorm, "MeetsTALDETEC RoomAPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomWPSH_Existing, "Existing RoomWPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomWPSH_Proposed, "Proposed RoomWPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomWPSH_LossPercentage, "Loss% RoomWPSH"));
            colInfos.Add(new BridaNex.ColumnInfo(++El, (int)BridaNex.Helper.ColumnOrder.RoomWPSH_TALDETECNorm, "MeetsTALDETEC RoomWPSH"));
            // The closing ColumnOrder must be the last column added, RoomWPSH_TALDETECNorm.
            excelGenerator.CreateHeaderRow(colInfos, (int)BridaNex.Helper.ColumnOrder.RoomWPSH_TALDETECNorm);
            // The cells below index HeaderRow by (int)ColumnOrder, so a cell may name only a
            // column added above. A Dictionary indexer throws KeyNotFoundException for a missing
            // key.
            Dictionary<int, BridaNex.ColumnInfo> header = excelGenerator.HeaderRow;
            // Properties are found by their names as strings through Type.GetProperty, which
            // returns null when the type has no public property of that name. Renaming a property
            // on these data-field types therefore does not fail at compile time here.
            Type vscType = typeof(SelteVel.DataSets.VSCReportDataFields);
            Type ddType = typeof(SelteVel.DataSets.DDReportDataFields);
            Type adfType = typeof(SelteVel.DataSets.ADFReportDataFields);
            Type pshType = typeof(SelteVel.DataSets.PSHReportDataFields);
            Type roomPSHType = typeof(SelteVel.DataSets.RoomPSHReportDataFields);
            // rows ends with exactly one entry, while rowCells collects that row's 32 cells in the
            // same order as the header columns.
            List<RowM> rows = new List<RowM>();
            List<CellM> rowCells = new List<CellM>();
            // This is 2 when ApshWeatherData is on and 1 otherwise. It goes only to the Existing
            // and Proposed cells of the four PSH groups, where the other cells pass -1 or 1 in the
            // same argument.
            int numWeatherTypes = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ApshWeatherData ? 2 : 1;
            // The window reference comes from the VSC type and room use on the next line comes
            // from the DD type, so one row draws on several data-field types. This is the only
            // cell aligned left.
            rowCells.Add(new TemplateCell(vscType.GetProperty("FloorRoomWindowName"), header[(int)BridaNex.Helper.ColumnOrder.WindowRef], -1, "", false, null, HorizontalStyles.Left, VerticalStyles.None, normalRowCF));
            // Room-level columns use VerticalStyles.Top: room use, DD, ADF and the room PSH
            // groups. Window-level columns use VerticalStyles.None: window reference, VSC and the
            // window PSH groups.
            rowCells.Add(new TemplateCell(ddType.GetProperty("RoomType"), header[(int)BridaNex.Helper.ColumnOrder.RoomUse], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(vscType.GetProperty("Existing"), header[(int)BridaNex.Helper.ColumnOrder.VSC_Existing], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(vscType.GetProperty("Proposed"), header[(int)BridaNex.Helper.ColumnOrder.VSC_Proposed], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(vscType.GetProperty("Loss"), header[(int)BridaNex.Helper.ColumnOrder.VSC_Loss], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // Each cell bound to a property ending in 100 passes 1 in the third argument, while
            // plain value and yes-or-no cells pass -1.
            rowCells.Add(new TemplateCell(vscType.GetProperty("LossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.VSC_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(vscType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.VSC_MeetsTALDETEC], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // The DD existing, proposed and loss percentages all read from DDReportDataFields and,
            // like every DD cell, align to the top.
            rowCells.Add(new TemplateCell(ddType.GetProperty("PercentOfRoomEx100"), header[(int)BridaNex.Helper.ColumnOrder.DD_PercentageOfRoomEx], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(ddType.GetProperty("PercentOfRoomPr100"), header[(int)BridaNex.Helper.ColumnOrder.DD_PercentageOfRoomPr], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(ddType.GetProperty("PercentOfRoomLoss100"), header[(int)BridaNex.Helper.ColumnOrder.DD_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(ddType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.DD_MeetsTALDETEC], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(adfType.GetProperty("RoomADFExisting"), header[(int)BridaNex.Helper.ColumnOrder.ADF_Existing], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(adfType.GetProperty("RoomADFProposed"), header[(int)BridaNex.Helper.ColumnOrder.ADF_Proposed], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(adfType.GetProperty("RoomLoss"), header[(int)BridaNex.Helper.ColumnOrder.ADF_Loss], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(adfType.GetProperty("RoomLossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.ADF_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // ADF is the only group bound to YesOrNoText3; the VSC, DD and PSH groups read
            // YesOrNoText2.
            rowCells.Add(new TemplateCell(adfType.GetProperty("YesOrNoText3"), header[(int)BridaNex.Helper.ColumnOrder.ADF_MeetsTALDETEC], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // Window Results
            rowCells.Add(new TemplateCell(pshType.GetProperty("Existing"), header[(int)BridaNex.Helper.ColumnOrder.APSH_Existing], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // APSH existing and proposed both take numWeatherTypes. For example, with
            // ApshWeatherData on they pass 2, otherwise 1, while the loss percentage cell keeps 1
            // either way.
            rowCells.Add(new TemplateCell(pshType.GetProperty("Proposed"), header[(int)BridaNex.Helper.ColumnOrder.APSH_Proposed], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(pshType.GetProperty("LossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.APSH_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // The APSH cells bind the same four PSHReportDataFields properties that the WPSH cells
            // bind further down; only the header column differs between the two groups.
            rowCells.Add(new TemplateCell(pshType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.APSH_TALDETECNorm], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // Room results
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("Existing"), header[(int)BridaNex.Helper.ColumnOrder.RoomPSH_Existing], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // Room APSH cells read RoomPSHReportDataFields with the same property names as the
            // window cells above, and they align to the top because they are room-level.
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("Proposed"), header[(int)BridaNex.Helper.ColumnOrder.RoomPSH_Proposed], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("LossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.RoomPSH_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // This closes the room APSH group, whose four properties are read again under the
            // RoomWPSH columns below.
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.RoomPSH_TALDETECNorm], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // Window Results
            rowCells.Add(new TemplateCell(pshType.GetProperty("Existing"), header[(int)BridaNex.Helper.ColumnOrder.WPSH_Existing], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // Reuses pshType's Existing, Proposed, LossPercentage100 and YesOrNoText2 under the
            // WPSH columns, with numWeatherTypes again on existing and proposed.
            rowCells.Add(new TemplateCell(pshType.GetProperty("Proposed"), header[(int)BridaNex.Helper.ColumnOrder.WPSH_Proposed], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(pshType.GetProperty("LossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.WPSH_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            rowCells.Add(new TemplateCell(pshType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.WPSH_TALDETECNorm], -1, "", false, null, HorizontalStyles.None, VerticalStyles.None, normalRowCF));
            // Room results
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("Existing"), header[(int)BridaNex.Helper.ColumnOrder.RoomWPSH_Existing], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // These are the same four RoomPSHReportDataFields properties as the room APSH cells,
            // now placed under the RoomWPSH columns.
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("Proposed"), header[(int)BridaNex.Helper.ColumnOrder.RoomWPSH_Proposed], numWeatherTypes, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("LossPercentage100"), header[(int)BridaNex.Helper.ColumnOrder.RoomWPSH_LossPercentage], 1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            rowCells.Add(new TemplateCell(roomPSHType.GetProperty("YesOrNoText2"), header[(int)BridaNex.Helper.ColumnOrder.RoomWPSH_TALDETECNorm], -1, "", false, null, HorizontalStyles.None, VerticalStyles.Top, normalRowCF));
            // All 32 cells form one RowM, with cell order matching column order; the second
            // argument is false.
            rows.Add(new RowM(rowCells, false));
            // Callers always receive a list of length one.
            return rows;
        }
    }
}
