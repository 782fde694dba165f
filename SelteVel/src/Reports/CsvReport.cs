/*
 * Builds CSV reports of calculation results, either per room and window through the base CreateAll
 * flow or per facade group through CreateFacadeReport. InitialiseReport creates the ReportColumns
 * source, lets the base set up, then registers one creator delegate for each calculation type
 * enabled in calcTypes. The Define...ColumnHeaders methods add a prepared column set and, in self
 * test mode, strip named and literal column keys from csvGenerator.HeaderRow afterwards. The
 * facade path opens a report, builds its header with sequential positions, writes one row per
 * non-empty facade group in sorted order and saves the report, logging any exception instead of
 * rethrowing it.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports.Columns;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {
        #region Data Members
        /// <summary>
        /// True only when DD, VSC and APSH are all enabled in calcTypes; DefineDelegateMethods sets
        /// it on every initialisation.
        /// </summary>
        protected bool Summary;
        /// <summary>
        /// Source of the prepared header lists; InitialiseReport creates a new instance before the
        /// base initialisation, so each report starts with fresh column definitions.
        /// </summary>
        protected ReportColumns reportColumns;
        /// <summary>
        /// Group names keyed by calculation type, stored by CreateAll from its grpNamesDict
        /// argument before the base report run starts.
        /// </summary>
        private Dictionary<CalculationType, string> groupNamesByCalcTypes;

        /// <summary>
        /// Text the base class reports when report creation begins.
        /// </summary>
        protected override string StartMessage => "Creating CSV Report";
        #endregion 

        #region Public Methods
        /// <summary>
        /// Entry point for a full report; regulaion and the other arguments go to the base
        /// unchanged, except the group-name dictionary.
        /// </summary>
        public override void CreateAll(Dictionary<CalculationType, List<ComputableEntity>> entitiesDict, bool selfTest, Regulations regulaion,
            Dictionary<CalculationType, string> grpNamesDict)
        {
            // Any exception from the base run is turned into a report error event carrying only
            // the message, so callers get no exception.
            try
            {
                // The dictionary is kept on this instance and the base call gets null in its
                // place, so the names reach the report only through this field.
                groupNamesByCalcTypes = grpNamesDict;
                base.CreateAll(entitiesDict, selfTest, regulaion, null);
            }
            catch (Exception e)
            {
                // The stack trace and exception type are not passed on; only e.Message reaches
                // ReportArgs.
                OnReportError(new ReportArgs(e.Message));
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Order matters: reportColumns exists before base.InitialiseReport runs and before any
        /// creator or header override can read it, and delegates are registered last.
        /// </summary>
        protected override void InitialiseReport()
        {
            reportColumns = new ReportColumns();

            base.InitialiseReport();

            DefineDelegateMethods();
        }

        /// <summary>
        /// Maps each enabled calculation type to its creator; calcTypes is indexed by the enum's
        /// integer value, so a type missing from that array cannot be looked up here.
        /// </summary>
        protected virtual void DefineDelegateMethods()
        {
            // Each type is added at most once per call; a second call on the same
            // reportDelegatesDict would repeat the Add for the same key.
            if (calcTypes[(int)CalculationType.VSC])
                reportDelegatesDict.Add(CalculationType.VSC, CreateVSC);
            if (calcTypes[(int)CalculationType.APSH])
                reportDelegatesDict.Add(CalculationType.APSH, CreateAPSH);
            if (calcTypes[(int)CalculationType.DD])
                reportDelegatesDict.Add(CalculationType.DD, CreateDD);
            if (calcTypes[(int)CalculationType.ADF])
                reportDelegatesDict.Add(CalculationType.ADF, CreateADF);
            // Example: with DD and VSC enabled but APSH off, Summary is false even though two
            // creators are registered.
            Summary = calcTypes[(int)CalculationType.DD] && calcTypes[(int)CalculationType.VSC] && calcTypes[(int)CalculationType.APSH];

            if (calcTypes[(int)CalculationType.DF])
                reportDelegatesDict.Add(CalculationType.DF, CreateDF);
            if (calcTypes[(int)CalculationType.SDA])
                reportDelegatesDict.Add(CalculationType.SDA, CreateSDA);
            if (calcTypes[(int)CalculationType.DI])
                reportDelegatesDict.Add(CalculationType.DI, CreateDI);
            if (calcTypes[(int)CalculationType.ASE])
                reportDelegatesDict.Add(CalculationType.ASE, CreateASE);
            if (calcTypes[(int)CalculationType.SE])
                reportDelegatesDict.Add(CalculationType.SE, CreateSE);
            if (calcTypes[(int)CalculationType.View])
                reportDelegatesDict.Add(CalculationType.View, CreateVIEW);
            if (calcTypes[(int)CalculationType.UDI])
                reportDelegatesDict.Add(CalculationType.UDI, CreateUDI);
            if (calcTypes[(int)CalculationType.ROL])
                reportDelegatesDict.Add(CalculationType.ROL, CreateROL);
            if (calcTypes[(int)CalculationType.SGA])
                reportDelegatesDict.Add(CalculationType.SGA, CreateSGA);
            if (calcTypes[(int)CalculationType.AMENITY])
                reportDelegatesDict.Add(CalculationType.AMENITY, CreateAmenity);
            // PartO is registered under its own key but handled by CreatePartO_SM.
            if (calcTypes[(int)CalculationType.PartO])
                reportDelegatesDict.Add(CalculationType.PartO, CreatePartO_SM);
            // ROLDF uses its own creator, separate from the plain ROL one.
            if (calcTypes[(int)CalculationType.ROLDF])
                reportDelegatesDict.Add(CalculationType.ROLDF, CreateROL_DF);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the full VSC header, then trims it for self test runs.
        /// </summary>
        protected virtual void DefineVSCColumnHeaders()
        {
            AddHeader(reportColumns.GetVSCHeader());

            // Removal has to follow AddHeader, since the keys only exist in HeaderRow once the
            // prepared list has been added.
            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(ColNum.VSCExisting);
                // A literal column key, removed together with the named existing column.
                csvGenerator.HeaderRow.Remove(602);
            }
        }

        /// <summary>
        /// In self test mode the existing-case and ratio columns for APSH and WPSH, both per window
        /// and per room, are removed, mixing named ColNum members with literal keys.
        /// </summary>
        protected virtual void DefineAPSHColumnHeaders()
        {
            AddHeader(reportColumns.GetAPSHHeader());

            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(ColNum.APSH_Existing);
                csvGenerator.HeaderRow.Remove(702);
                csvGenerator.HeaderRow.Remove(705);
                csvGenerator.HeaderRow.Remove(709);
                // The ratio column goes too, together with the existing values.
                csvGenerator.HeaderRow.Remove(ColNum.APSH_Ratio);
                csvGenerator.HeaderRow.Remove(ColNum.WPSH_Existing);
                csvGenerator.HeaderRow.Remove(1002);
                csvGenerator.HeaderRow.Remove(1009);
                // The per-room existing columns follow the same pattern as the per-window ones
                // above.
                csvGenerator.HeaderRow.Remove(ColNum.APSH_Existing_Room);
                csvGenerator.HeaderRow.Remove(5002);
                csvGenerator.HeaderRow.Remove(5005);
                csvGenerator.HeaderRow.Remove(5009);
                csvGenerator.HeaderRow.Remove(ColNum.WPSH_Existing_Room);
                csvGenerator.HeaderRow.Remove(5102);
                csvGenerator.HeaderRow.Remove(5109);
            }
        }

        /// <summary>
        /// DD header; self test drops the existing column and two literal keys.
        /// </summary>
        protected virtual void DefineDDColumnHeaders()
        {
            AddHeader(reportColumns.GetDDHeader());

            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(ColNum.DD_Existing);
                csvGenerator.HeaderRow.Remove(209);

                // Removed separately after the other two; removal order does not change which keys
                // remain.
                csvGenerator.HeaderRow.Remove(202);
            }
        }

        /// <summary>
        /// ADF header; self test drops two named existing columns and two literal keys.
        /// </summary>
        protected virtual void DefineADFColumnHeaders()
        {
            AddHeader(reportColumns.GetADFHeader());

            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(402);
                csvGenerator.HeaderRow.Remove(ColNum.DAcase_Existing);
                csvGenerator.HeaderRow.Remove(411);
                csvGenerator.HeaderRow.Remove(ColNum.ADF_Existing_Mirror);
            }
        }

        /// <summary>
        /// Amenity header; self test removes three literal keys only.
        /// </summary>
        protected virtual void DefineAmenityColumnHeaders()
        {
            AddHeader(reportColumns.GetAMENITYHeader());

            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(302);
                csvGenerator.HeaderRow.Remove(300);
                csvGenerator.HeaderRow.Remove(309);
            }
        }

        /// <summary>
        /// BREEAM daylight factor header with seven literal keys removed in self test mode.
        /// </summary>
        protected virtual void DefineDF_BREEAMColumnHeaders()
        {
            AddHeader(reportColumns.GetDFHeaders_BREEAM());
     
            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(1110);
                csvGenerator.HeaderRow.Remove(1142);
                csvGenerator.HeaderRow.Remove(1109);
                csvGenerator.HeaderRow.Remove(1100);
                csvGenerator.HeaderRow.Remove(1133);
                csvGenerator.HeaderRow.Remove(1111);
                csvGenerator.HeaderRow.Remove(1112);
            }
        }

        /// <summary>
        /// The EN17037 and BS_EN17037 daylight factor headers are added as prepared, with no self
        /// test trimming.
        /// </summary>
        protected virtual void DefineDF_EN17037ColumnHeaders()
        {
            AddHeader(reportColumns.GetDFHeaders_EN17037());
        }

        protected virtual void DefineDF_BS_EN17037ColumnHeaders()
        {
            AddHeader(reportColumns.GetDFHeaders_BS_EN17037());
        }

        /// <summary>
        /// Picks the SDA header set from Regulation; for any regulation not listed here no SDA
        /// columns are added at all.
        /// </summary>
        private void DefineSDAColumnHeaders()
        {
            if (Regulation == Regulations.EN17037)
                DefineSDA_ENColumnHeaders();
            else if (Regulation == Regulations.BS_EN17037)
                DefineSDA_BS_ENColumnHeaders();
            else if (Regulation == Regulations.BREEAM)
                DefineSDA_BREEAMColumnHeaders();
            else if (Regulation == Regulations.LEED)
                DefineSDA_LEEDColumnHeaders();
            else if (Regulation == Regulations.EFA)
                DefineSDA_EFAColumnHeaders();
        }

        /// <summary>
        /// DI header for BREEAM, added without trimming.
        /// </summary>
        protected virtual void DefineDI_BREEAMColumnHeaders()
        {
            AddHeader(reportColumns.GetDIHeaders_BREEAM());
        }

        protected virtual void DefineSDA_ENColumnHeaders()
        {
            AddHeader(reportColumns.GetSDAHeaders_EN17037());
        }

        protected virtual void DefineSDA_BS_ENColumnHeaders()
        {
            AddHeader(reportColumns.GetSDAHeaders_BS_EN17037());
        }

        protected virtual void DefineSDA_BREEAMColumnHeaders()
        {
            AddHeader(reportColumns.GetSDAHeaders_BREEAM());
        }

        protected virtual void DefineSDA_LEEDColumnHeaders()
        {
            AddHeader(reportColumns.GetSDAHeaders_LEED());
        }

        protected virtual void DefineSDA_EFAColumnHeaders()
        {
            AddHeader(reportColumns.GetSDAHeaders_EFA());
        }

        /// <summary>
        /// UDI header for EFA, added without trimming.
        /// </summary>
        protected virtual void DefineUDI_EFAColumnHeaders()
        {
            AddHeader(reportColumns.GetUDIHeaders_EFA());
        }

        /// <summary>
        /// ASE uses the LEED header set.
        /// </summary>
        protected virtual void DefineASEColumnHeaders()
        {
            AddHeader(reportColumns.GetASEHeaders_LEED());
        }

        /// <summary>
        /// SE header for BS_EN17037; self test removes the same literal key as the BREEAM variant
        /// below.
        /// </summary>
        protected virtual void DefineSEColumnHeaders()
        {
            AddHeader(reportColumns.GetSEHeaders_BS_EN17037());
            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(1600);
            }
        }

        /// <summary>
        /// Same trimming as DefineSEColumnHeaders, but starting from the BREEAM header set.
        /// </summary>
        protected virtual void DefineSE_BREEAMColumnHeaders()
        {
            AddHeader(reportColumns.GetSEHeaders_BREEAM());
            if (SelfTest)
            {
                csvGenerator.HeaderRow.Remove(1600);
            }
        }

        /// <summary>
        /// View header for BS_EN17037; the BREEAM variant follows.
        /// </summary>
        protected virtual void DefineVIEWColumnHeaders()
        {
            AddHeader(reportColumns.GetViewHeaders_BS_EN17037());

        }
        protected virtual void DefineVIEW_BREEAMColumnHeaders()
        {
            AddHeader(reportColumns.GetViewHeaders_BREEAM());
        }

        /// <summary>
        /// ROL header, added without trimming.
        /// </summary>
        protected virtual void DefineROLColumnHeaders()
        {
            AddHeader(reportColumns.GetROLHeader());
        }
        /// <summary>
        /// Writes two summary lines above the column header and then a fixed set of 29 columns;
        /// rooms must not be null because its Count is read first.
        /// </summary>
        private void DefineSummaryColumnHeaders(List<Room> rooms)
        {
            csvGenerator.AppendRowToHeader($@"Total Rooms : {rooms.Count}");
            // Example: three rooms with 2 windows, null Windows and 4 windows give "Total Rooms :
            // 3" and "Total Windows : 6".
            int total_win = 0;

            rooms.ForEach(r =>
            {
                // Rooms with a null Windows list add nothing to the count instead of throwing.
                if (r.Windows != null)
                    total_win += r.Windows.Count;
            });

            csvGenerator.AppendRowToHeader($@"Total Windows : {total_win}");
            var headers = new List<ColumnInfo>();
            // Starting at -1 with pre-increment numbers the columns 0 to 28 in the order they are
            // listed, so inserting a line shifts every later position.
            var index = -1;

            headers.Add(new ColumnInfo(++index, ColNum.BuildingRef, "Building Ref"));
            headers.Add(new ColumnInfo(++index, ColNum.FloorRef, "Floor Ref"));
            headers.Add(new ColumnInfo(++index, ColNum.RoomRef, "Room Ref"));
            headers.Add(new ColumnInfo(++index, ColNum.RoomAttribute, "Room Attribute"));
            headers.Add(new ColumnInfo(++index, ColNum.PropertyType, "Property Type"));
            headers.Add(new ColumnInfo(++index, ColNum.RoomUse, "Room Use"));
            headers.Add(new ColumnInfo(++index, ColNum.WindowRef, "Window Ref"));
            headers.Add(new ColumnInfo(++index, ColNum.VSCExisting, "VSC Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.VSCProposed, "VSC Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.DD_Existing, "DD Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.DD_Proposed, "DD Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.APSH_Existing, "APSH Win Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.APSH_Proposed, "APSH Win Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.WPSH_Existing, "WPSH Win Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.WPSH_Proposed, "WPSH Win Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.APSH_Existing_Room, "APSH Room Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.APSH_Proposed_Room, "APSH Room Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.WPSH_Existing_Room, "WPSH Room Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.WPSH_Proposed_Room, "WPSH Room Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.DAcase_Existing, "ADF Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.ADF_Existing, "ADF Pr"));
            // Labels come from this list, not from the ColNum names, so the two can be changed
            // independently.
            headers.Add(new ColumnInfo(++index, ColNum.ADF_Existing_Mirror, "Clear Sky Ex"));
            headers.Add(new ColumnInfo(++index, ColNum.ADFW_Mirror, "Clear Sky Pr"));
            headers.Add(new ColumnInfo(++index, ColNum.AreaAboveWP_Existing, "Win Area Above WP"));
            headers.Add(new ColumnInfo(++index, ColNum.AreaBelowWP_Existing, "Win Area Below WP"));
            headers.Add(new ColumnInfo(++index, ColNum.WindowOrientation, "Window Orientation"));
            headers.Add(new ColumnInfo(++index, ColNum.RoomPerimeter, "Room Perimeter"));
            headers.Add(new ColumnInfo(++index, ColNum.RoomArea, "Room Area"));
            headers.Add(new ColumnInfo(++index, ColNum.WallHeight, "Wall Height"));

            AddHeader(headers);
        }

        /// <summary>
        /// Adds the BS_EN17037 SGA header; under BREEAM one literal key is removed whether or not
        /// this is a self test run.
        /// </summary>
        protected virtual void DefineSGAColumnHeaders()
        {
            AddHeader(reportColumns.GetSGAHeaders_BS_EN17037());
            if (Regulation == Regulations.BREEAM)
            {
                csvGenerator.HeaderRow.Remove(1809);
            }
        }

        protected virtual void DefinePartOColumnHeaders()
        {
            AddHeader(reportColumns.GetPartOHeaders());
        }
        #endregion

        /// <summary>
        /// Produces one facade report for a single calculation type from the grouped meshes.
        /// </summary>
        public override void CreateFacadeReport(CalculationType calcType, List<ServiceDetails> ServiceDetailMeshesForReport)
        {
            #region TRY
            try
            {
                // With no element there is nothing to open or save.
                if (ServiceDetailMeshesForReport.HasNoElement()) //Has no Element!
                    return;

                // The self test flag is taken from the first rendering group of the first entry
                // only; an empty RenderingGroups list throws here and ends in the catch below.
                SelfTest = ServiceDetailMeshesForReport[0].RenderingGroups[0] == Helper.GROUPS.SELF_SERVICE;
                // The report name carries the type, for example "Facade-VSC".
                OpenReport($"Facade-{calcType}", SelfTest);

                // Only six types have a facade layout; any other type returns after OpenReport
                // without calling SaveReport.
                if (calcType == CalculationType.VSC)
                    CreateVSCFacadeReport(ServiceDetailMeshesForReport);
                else if (calcType == CalculationType.APSH)
                    CreateAPSHFacadeReport(ServiceDetailMeshesForReport);
                else if (calcType == CalculationType.SE)
                    CreateSEFacadeReport(ServiceDetailMeshesForReport);
                else if (calcType == CalculationType.AMENITY)
                    CreateAmenityFacadeReport(ServiceDetailMeshesForReport);
                else if (calcType == CalculationType.Solar)
                    CreateSolarFacadeReport(ServiceDetailMeshesForReport);
                else if (calcType == CalculationType.SHADOW)
                    CreateShadowFacadeReport(ServiceDetailMeshesForReport);
                else
                    return;
                // Saving is reached only after one of the branches above has written its rows.
                SaveReport();
            }
            #endregion

            #region CATCH
            catch (Exception e)
            {
                // Failures are logged and not rethrown, so the caller cannot tell whether a report
                // was written.
                Logger.Log(e, "Error occurred when saving facade report");
            }
            #endregion

        }

        /// <summary>
        /// Writes one VSC row per facade group, with areas and their share of the group area.
        /// </summary>
        private void CreateVSCFacadeReport(List<ServiceDetails> ServiceDetailMeshesForReport)
        {
            // Positions are numbered in the order columns are added. With NeighbourTest off the
            // header is name 0, area 1, proposed 2 and proposed % 3; with it on, the existing,
            // ratio and criteria columns fill positions 0 to 9.
            int index = -1;
            // One result instance is created before the loop, so every group is measured against
            // the same targets.
            CalculationResults vsc_calc = CalculationResults.GetInstance(CalculationType.VSC, Regulations.NONE, "meter");
            csvGenerator.HeaderRow.Add(ColNum.Facade_Group_Name, new ColumnInfo(++index, ColNum.Facade_Group_Name, "Facade Name"));
            csvGenerator.HeaderRow.Add(ColNum.Vertex_Area, new ColumnInfo(++index, ColNum.Vertex_Area, "Facade Area"));
            // Existing values only exist when neighbours are tested, so their headers are
            // conditional.
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.VSCExisting, new ColumnInfo(++index, ColNum.VSCExisting, "VSC Existing"));
                csvGenerator.HeaderRow.Add(ColNum.VSCExistingPercentage, new ColumnInfo(++index, ColNum.VSCExistingPercentage, "VSC Existing %"));
            }
            csvGenerator.HeaderRow.Add(ColNum.VSCProposed, new ColumnInfo(++index, ColNum.VSCProposed, "VSC Proposed"));
            csvGenerator.HeaderRow.Add(ColNum.VSCProposedPercentage, new ColumnInfo(++index, ColNum.VSCProposedPercentage, "VSC Proposed %"));
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.VSCRatio, new ColumnInfo(++index, ColNum.VSCRatio, "VSC Ratio"));
                csvGenerator.HeaderRow.Add(ColNum.VSCRatioPercentage, new ColumnInfo(++index, ColNum.VSCRatioPercentage, "VSC Ratio %"));
                csvGenerator.HeaderRow.Add(ColNum.VSCCriteria, new ColumnInfo(++index, ColNum.VSCCriteria, "VSC Meets TALDETEC Criteria"));
                csvGenerator.HeaderRow.Add(ColNum.VSCCriteriaPercentage, new ColumnInfo(++index, ColNum.VSCCriteriaPercentage, "VSC Meets TALDETEC Criteria %"));
            }

            // Groups are ordered by the PadNumbers form of ModelGroup, not by the raw name, which
            // sets the row order.
            var sortedSDMesh = ServiceDetailMeshesForReport.OrderBy(sd => (sd.ModelGroup.PadNumbers())).ToList();

            foreach (var SDM in sortedSDMesh)
            {
                var meshList = SDM.Meshes;
                // Groups without meshes produce no row at all.
                if (meshList.HasNoElement())
                    continue;
                var passTarget = vsc_calc.Criterion.PassTarget;
                var ratioTarget = vsc_calc.Criterion.RatioTarget;

                // The facade area is the total surface area of the group's meshes and is the base
                // for every percentage column below.
                var area = meshList.Sum(m => m.SurfaceArea);

                // Positions 0, 1 and 2 select the VSC values out of VertexCalculation; the APSH
                // report reads its WPSH values from 3, 4 and 5 of the same calculation.
                var resultArea = GetResultsArea(meshList, SDM.VertexCalculation, area, passTarget, ratioTarget, 0, 1, 2);

                // Each row is started, filled by column key and appended; the keys must match
                // those added to HeaderRow above.
                StartCurrentDataRow();
                AddDataToColumn(ColNum.Facade_Group_Name, SDM.ModelGroup);
                AddDataToColumn(ColNum.Vertex_Area, CreateString(area, 0.0, "N/R", format));
                // Data is written to the existing and ratio columns even when NeighbourTest left
                // them out of the header.
                AddDataToColumn(ColNum.VSCExisting, CreateString(resultArea.Existing, 0.0, "N/R", format));
                // P2 is the standard percent format with two decimals, so a value of 0.25 is
                // printed as 25.00 % in the current culture.
                AddDataToColumn(ColNum.VSCExistingPercentage, CreateString(resultArea.Existing.Ratio(area), 0.0, "N/R", "P2"));
                AddDataToColumn(ColNum.VSCProposed, CreateString(resultArea.Proposed, 0.0, "N/R", format));
                AddDataToColumn(ColNum.VSCProposedPercentage, CreateString(resultArea.Proposed.Ratio(area), 0.0, "N/R", "P2"));
                // Ratio and criteria columns pass "N/A" as their alternative text, while the area
                // columns pass "N/R".
                AddDataToColumn(ColNum.VSCRatio, CreateString(resultArea.Ratio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.VSCRatioPercentage, CreateString(resultArea.Ratio.Ratio(area), 0.0, "N/A", "P2"));
                AddDataToColumn(ColNum.VSCCriteria, CreateString(resultArea.TALDETECProposedOrRatio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.VSCCriteriaPercentage, CreateString(resultArea.TALDETECProposedOrRatio.Ratio(area), 0.0, "N/A", "P2"));
                AppendCurrentDataRow();
            }
        }

        /// <summary>
        /// Same layout as the VSC facade report but with an APSH block followed by a WPSH block in
        /// each row.
        /// </summary>
        private void CreateAPSHFacadeReport(List<ServiceDetails> ServiceDetailMeshesForReport)
        {
            int index = -1;
            // Both result instances are created once; the WPSH instance supplies only its pass
            // target.
            CalculationResults apsh_calc = CalculationResults.GetInstance(CalculationType.APSH, Regulations.NONE, "meter");
            CalculationResults wpsh_calc = CalculationResults.GetInstance(CalculationType.WPSH, Regulations.NONE, "meter");

            csvGenerator.HeaderRow.Add(ColNum.Facade_Group_Name, new ColumnInfo(++index, ColNum.Facade_Group_Name, "Facade Name"));
            csvGenerator.HeaderRow.Add(ColNum.Vertex_Area, new ColumnInfo(++index, ColNum.Vertex_Area, "Facade Area"));
            // Header positions keep counting across both blocks, so with NeighbourTest on the WPSH
            // columns start at position 10, and with it off at position 4.
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.APSH_Existing, new ColumnInfo(++index, ColNum.APSH_Existing, "APSH Existing"));
                csvGenerator.HeaderRow.Add(ColNum.APSH_Existing_Percent, new ColumnInfo(++index, ColNum.APSH_Existing_Percent, "APSH Existing %"));
            }
            csvGenerator.HeaderRow.Add(ColNum.APSH_Proposed, new ColumnInfo(++index, ColNum.APSH_Proposed, "APSH Proposed"));
            csvGenerator.HeaderRow.Add(ColNum.APSH_Proposed_Percent, new ColumnInfo(++index, ColNum.APSH_Proposed_Percent, "APSH Proposed %"));
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.APSH_Ratio, new ColumnInfo(++index, ColNum.APSH_Ratio, "APSH Ratio"));
                csvGenerator.HeaderRow.Add(ColNum.APSH_Ratio_Percent, new ColumnInfo(++index, ColNum.APSH_Ratio_Percent, "APSH Ratio %"));
                csvGenerator.HeaderRow.Add(ColNum.APSH_Criteria, new ColumnInfo(++index, ColNum.APSH_Criteria, "APSH Meets TALDETEC Criteria"));
                csvGenerator.HeaderRow.Add(ColNum.APSH_Criteria_Percentage, new ColumnInfo(++index, ColNum.APSH_Criteria_Percentage, "APSH Meets TALDETEC Criteria %"));
            }
            // A second NeighbourTest block, separate from the first, so the WPSH existing columns
            // follow the APSH criteria columns.
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Existing, new ColumnInfo(++index, ColNum.WPSH_Existing, "WPSH Existing"));
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Existing_Percent, new ColumnInfo(++index, ColNum.WPSH_Existing_Percent, "WPSH Existing %"));
            }
            csvGenerator.HeaderRow.Add(ColNum.WPSH_Proposed, new ColumnInfo(++index, ColNum.WPSH_Proposed, "WPSH Proposed"));
            csvGenerator.HeaderRow.Add(ColNum.WPSH_Proposed_Percent, new ColumnInfo(++index, ColNum.WPSH_Proposed_Percent, "WPSH Proposed %"));
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Ratio, new ColumnInfo(++index, ColNum.WPSH_Ratio, "WPSH Ratio"));
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Ratio_Percent, new ColumnInfo(++index, ColNum.WPSH_Ratio_Percent, "WPSH Ratio %"));
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Criteria, new ColumnInfo(++index, ColNum.WPSH_Criteria, "WPSH Meets TALDETEC Criteria"));
                csvGenerator.HeaderRow.Add(ColNum.WPSH_Criteria_Percentage, new ColumnInfo(++index, ColNum.WPSH_Criteria_Percentage, "WPSH Meets TALDETEC Criteria %"));
            }

            var sortedSDMesh = ServiceDetailMeshesForReport.OrderBy(sd => (sd.ModelGroup.PadNumbers())).ToList();

            foreach (var SDM in sortedSDMesh)
            {
                var meshList = SDM.Meshes;
                if (meshList.HasNoElement())
                    continue;

                var passTarget = apsh_calc.Criterion.PassTarget;
                var passTarget_wpsh = wpsh_calc.Criterion.PassTarget;
                // The ratio target comes from the APSH criterion and is used for both APSH and
                // WPSH.
                var ratioTarget = apsh_calc.Criterion.RatioTarget;
                var area = meshList.Sum(m => m.SurfaceArea);
                // The as cast yields null when the criterion is not an APSHBRECriterion; reading
                // DifferenceTarget then throws, and CreateFacadeReport logs the exception.
                var diffTarget = (apsh_calc.Criterion as APSHBRECriterion).DifferenceTarget;

                var resultArea = GetResultsArea(meshList, SDM.VertexCalculation, area, passTarget, ratioTarget, 0, 1, 2, diffTarget);
                // Same meshes, area and ratio and difference targets as the APSH call; only the
                // pass target and positions 3, 4 and 5 differ.
                var resultArea_wpsh = GetResultsArea(meshList, SDM.VertexCalculation, area, passTarget_wpsh, ratioTarget, 3, 4, 5, diffTarget);

                StartCurrentDataRow();
                AddDataToColumn(ColNum.Facade_Group_Name, SDM.ModelGroup);
                AddDataToColumn(ColNum.Vertex_Area, CreateString(area, 0.0, "N/R", format));
                AddDataToColumn(ColNum.APSH_Existing, CreateString(resultArea.Existing, 0.0, "N/R", format));
                AddDataToColumn(ColNum.APSH_Existing_Percent, CreateString(resultArea.Existing.Ratio(area), 0.0, "N/R", "P2"));
                AddDataToColumn(ColNum.APSH_Proposed, CreateString(resultArea.Proposed, 0.0, "N/R", format));
                AddDataToColumn(ColNum.APSH_Proposed_Percent, CreateString(resultArea.Proposed.Ratio(area), 0.0, "N/R", "P2"));
                AddDataToColumn(ColNum.APSH_Ratio, CreateString(resultArea.Ratio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.APSH_Ratio_Percent, CreateString(resultArea.Ratio.Ratio(area), 0.0, "N/A", "P2"));
                AddDataToColumn(ColNum.APSH_Criteria, CreateString(resultArea.TALDETECProposedOrRatio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.APSH_Criteria_Percentage, CreateString(resultArea.TALDETECProposedOrRatio.Ratio(area), 0.0, "N/A", "P2"));

                // The WPSH block uses the same text and formats as the APSH block, so both halves
                // of a row read alike.
                AddDataToColumn(ColNum.WPSH_Existing, CreateString(resultArea_wpsh.Existing, 0.0, "N/R", format));
                AddDataToColumn(ColNum.WPSH_Existing_Percent, CreateString(resultArea_wpsh.Existing.Ratio(area), 0.0, "N/R", "P2"));
                AddDataToColumn(ColNum.WPSH_Proposed, CreateString(resultArea_wpsh.Proposed, 0.0, "N/R", format));
                AddDataToColumn(ColNum.WPSH_Proposed_Percent, CreateString(resultArea_wpsh.Proposed.Ratio(area), 0.0, "N/R", "P2"));
                AddDataToColumn(ColNum.WPSH_Ratio, CreateString(resultArea_wpsh.Ratio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.WPSH_Ratio_Percent, CreateString(resultArea_wpsh.Ratio.Ratio(area), 0.0, "N/A", "P2"));
                AddDataToColumn(ColNum.WPSH_Criteria, CreateString(resultArea_wpsh.TALDETECProposedOrRatio, 0.0, "N/A", format));
                AddDataToColumn(ColNum.WPSH_Criteria_Percentage, CreateString(resultArea_wpsh.TALDETECProposedOrRatio.Ratio(area), 0.0, "N/A", "P2"));
                // One row per facade group holds both the APSH and the WPSH results.
                AppendCurrentDataRow();
            }
        }

    }
}
