/*
 * Builds an in-memory preview of a calculation report rather than a CSV file. It reuses the
 * CsvReport machinery but sends header, row and cell calls to a PreviewGenerator, which holds a
 * header dictionary keyed by column number and a list of row dictionaries. InitialiseReport picks
 * the first calculation type present and binds its Create method and title. CreatePointInTime, for
 * example, then resets the generator through OpenReport, defines headers and appends one row per
 * entity. Each Define*ColumnHeaders override lets the base class add the full header set, then
 * removes the columns listed in the matching ReportColumnVisibility settings entry.
 */
using BridaNex;
using static BridaNex.Helper;
using SelteVel.Reports.Columns;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteVel.Reports
{
    /// <summary>
    /// A CsvReport variant flagged IsPreview that fills a PreviewGenerator in memory; SaveReport
    /// writes nothing.
    /// </summary>
    public class PreviewReport : CsvReport
    {
        /// <summary>
        /// Replaces the base class's start message so progress text says a preview is being
        /// created.
        /// </summary>
        protected override string StartMessage
        {
            get
            {
                return "Creating Report Preview";
            }
        }

        /// <summary>
        /// Holds the header dictionary and row list that make up the preview. The constructor
        /// stores the same instance in csvGenerator, so base-class code writing through
        /// csvGenerator and the overrides below writing through this field change one object.
        /// </summary>
        public ReportGenerator.PreviewGenerator previewGenerator;

        public PreviewReport() : base()
        {
            // The generator is created by reflection from its fully qualified type name, and the
            // result is cast with as, so the field is null if the created object is not a
            // PreviewGenerator.
            previewGenerator = Activator.CreateInstance(Type.GetType("SelteVel.ReportGenerator.PreviewGenerator")) as ReportGenerator.PreviewGenerator;

            // Format strings follow the configured rounding precision. With a precision of 2,
            // format is F2, so 3.14159 prints as 3.14. pFormat is P2, so 0.1234 prints as a
            // percentage with two decimals, about 12.34 %, with spacing and separators following
            // the current culture.
            format = string.Format("F{0}", Settings.Instance.ConfigSection.Calculation.RoundingPrecision);
            pFormat = string.Format("P{0}", Settings.Instance.ConfigSection.Calculation.RoundingPrecision);

            // Pointing csvGenerator at the preview generator means base CsvReport code that writes
            // through csvGenerator fills the preview too.
            csvGenerator = previewGenerator;
            FileType = "preview";
            // With RepeatNames false, CreatePointInTime prints building and floor names only on
            // the first row of each group.
            RepeatNames = false;
            this.IsPreview = true;
        }

        /// <summary>
        /// Prepares the report for one calculation type only, the first key of entitiesByCalcType;
        /// any later keys get no delegate or title here.
        /// </summary>
        protected override void InitialiseReport()
        {
            // With no entities there is nothing to preview, so the delegate table, title and
            // columns are left as they were.
            if (entitiesByCalcType.HasNoElement())
            {
                return;
            }

            // The emptiness check above means FirstOrDefault returns a real entry here, so Key is
            // a calculation type that is actually present.
            Helper.CalculationType calcType = entitiesByCalcType.FirstOrDefault().Key;

            // GetReportMethods throws KeyNotFoundException for a type missing from its table, so
            // an unlisted calculation type stops initialisation here, before the title is set.
            reportDelegatesDict[calcType] = GetReportMethods(calcType);

            previewGenerator.ReportTitle = GetReportTitle(calcType);

            // A fresh ReportColumns replaces any instance left from an earlier run.
            reportColumns = new ReportColumns();
        }

        /// <summary>
        /// Maps a calculation type to the method that writes its rows. The table is rebuilt on
        /// every call. PartO maps to CreatePartO_SM and ROLDF to CreateROL_DF.
        /// </summary>
        ReportBase.CreateReport GetReportMethods(Helper.CalculationType calculationType)
        {
            // CreatePointInTime is overloaded; the overload bound here is the one whose signature
            // matches ReportBase.CreateReport.
            var reportDelegates = new Dictionary<Helper.CalculationType, ReportBase.CreateReport>()
                    {
                        {Helper.CalculationType.ROL , CreateROL},
                        {Helper.CalculationType.DD , CreateDD},
                        {Helper.CalculationType.AMENITY , CreateAmenity},
                        {Helper.CalculationType.ADF , CreateADF},
                        {Helper.CalculationType.VSC , CreateVSC},
                        {Helper.CalculationType.APSH , CreateAPSH},
                        {Helper.CalculationType.DF , CreateDF},
                        {Helper.CalculationType.SDA , CreateSDA},
                        {Helper.CalculationType.ASE , CreateASE},
                        {Helper.CalculationType.View , CreateVIEW},
                        {Helper.CalculationType.SE , CreateSE},
                        {Helper.CalculationType.UDI , CreateUDI},
                        {Helper.CalculationType.PointInTime , CreatePointInTime},
                        {Helper.CalculationType.SGA , CreateSGA},
                        {Helper.CalculationType.DI , CreateDI},
                        {Helper.CalculationType.PartO , CreatePartO_SM},
                        {Helper.CalculationType.ROLDF , CreateROL_DF},
                    };

            // The indexer throws KeyNotFoundException for types not in the table, such as WPSH or
            // PartO_SolarMatrix.
            return reportDelegates[calculationType];

        }

        /// <summary>
        /// Gives the title shown for the previewed calculation type. It has the same keys as
        /// GetReportMethods, so a type that passes that lookup in InitialiseReport also finds a
        /// title here; any other type throws KeyNotFoundException.
        /// </summary>
        string GetReportTitle(Helper.CalculationType calculationType)
        {
            #region  Dictionary

            var reportDelegates = new Dictionary<Helper.CalculationType, string>()
                    {
                        {Helper.CalculationType.ROL , "Right of Light Analysis"},
                        {Helper.CalculationType.DD , "Daylight Distribution"},
                        {Helper.CalculationType.AMENITY , "Amenity"},
                        {Helper.CalculationType.ADF , "Average Daylight Factor"},
                        {Helper.CalculationType.VSC , "VSC"},
                        {Helper.CalculationType.APSH , "APSH"},
                        {Helper.CalculationType.DF , "Daylight Factor"},
                        {Helper.CalculationType.SDA , "Spatial Daylight Autonomy"},
                        {Helper.CalculationType.ASE , "Annual Sunlight Exposure"},
                        {Helper.CalculationType.View , "View"},
                        {Helper.CalculationType.SE , "Sunlight Exposure"},
                        {Helper.CalculationType.UDI , "Useful Daylight Illuminance"},
                        {Helper.CalculationType.PointInTime , "Point in Time"},
                        {Helper.CalculationType.SGA , "Spatial Glare Autonomy"},
                        {Helper.CalculationType.DI , "BREEAM DI"},
                        {Helper.CalculationType.PartO , "Part O Simplified"},
                        {Helper.CalculationType.ROLDF , "Right of Light Analysis (DF)"},
                    };

            return reportDelegates[calculationType];

            #endregion
        }

        /// <summary>
        /// The header overrides share one pattern: find the visibility entry for a regulation and
        /// calculation type, let the base method add the full header set, then hide the listed
        /// columns. Hiding must come after the base call, because HideColumns only removes keys
        /// already in HeaderRow.
        /// </summary>
        protected override void DefineROLColumnHeaders()
        {
            // The catch rethrows with throw;, which keeps the original stack trace, so callers see
            // the same exception as they would without the try.
            try
            {
                // ROL takes its visibility from the TALDETEC entry, while VSC, APSH, DD and Amenity use
                // TALDETEC Residential.
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.TALDETEC &&
                x.CalculationType == Helper.CalculationType.ROL).FirstOrDefault();
                // FirstOrDefault yields null when settings hold no ROL entry for TALDETEC.
                // HideColumns then does nothing and every base column stays.
                base.DefineROLColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the TALDETEC Residential entry for VSC; the base method adds the VSC headers
        /// before the listed ones are removed.
        /// </summary>
        protected override void DefineVSCColumnHeaders()
        {
            try
            {
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.TALDETEC_Residential &&
                x.CalculationType == Helper.CalculationType.VSC).FirstOrDefault();
                base.DefineVSCColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The visibility entry is keyed on TALDETEC Residential and APSH, the same regulation
        /// CreateAPSH111 uses for its results.
        /// </summary>
        protected override void DefineAPSHColumnHeaders()
        {
            try
            {
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.TALDETEC_Residential &&
                x.CalculationType == Helper.CalculationType.APSH).FirstOrDefault();
                base.DefineAPSHColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as VSC, reading the TALDETEC Residential entry for DD.
        /// </summary>
        protected override void DefineDDColumnHeaders()
        {
            try
            {
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.TALDETEC_Residential &&
                x.CalculationType == Helper.CalculationType.DD).FirstOrDefault();
                base.DefineDDColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// ADF is the only one of the try-wrapped overrides that reads the IESNA entry instead of a
        /// TALDETEC one.
        /// </summary>
        protected override void DefineADFColumnHeaders()
        {
            try
            {
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.IESNA &&
                x.CalculationType == Helper.CalculationType.ADF).FirstOrDefault();
                base.DefineADFColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        protected override void DefineAmenityColumnHeaders()
        {
            try
            {
                ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.TALDETEC_Residential &&
                x.CalculationType == Helper.CalculationType.AMENITY).FirstOrDefault();
                base.DefineAmenityColumnHeaders();
                HideColumns(curReportColumns);
            }
            catch (Exception e)
            {
                throw;
            }

        }

        /// <summary>
        /// From here on the overrides have no try block, so an exception from the settings lookup
        /// or the base method reaches the caller directly, as it does through the rethrow above.
        /// </summary>
        protected override void DefineDF_BS_EN17037ColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BS_EN17037 &&
                x.CalculationType == Helper.CalculationType.DF).FirstOrDefault();
            base.DefineDF_BS_EN17037ColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSDA_BS_ENColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BS_EN17037 &&
                x.CalculationType == Helper.CalculationType.SDA).FirstOrDefault();
            base.DefineSDA_BS_ENColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// Unlike the fixed-regulation overrides, this one matches the report's current Regulation,
        /// so the hidden columns follow whatever regulation the report runs under. SGA, VIEW and
        /// ASE do the same.
        /// </summary>
        protected override void DefineSEColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Regulation &&
                x.CalculationType == Helper.CalculationType.SE).FirstOrDefault();

            base.DefineSEColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSGAColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Regulation &&
                x.CalculationType == Helper.CalculationType.SGA).FirstOrDefault();

            base.DefineSGAColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineVIEWColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Regulation &&
                x.CalculationType == Helper.CalculationType.View).FirstOrDefault();

            base.DefineVIEWColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// The BREEAM view entry is separate from the one DefineVIEWColumnHeaders finds through
        /// Regulation, unless Regulation is BREEAM, in which case both read the same entry.
        /// </summary>
        protected override void DefineVIEW_BREEAMColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BREEAM &&
                x.CalculationType == Helper.CalculationType.View).FirstOrDefault();
            base.DefineVIEW_BREEAMColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// Not an override: within this class only CreatePointInTime calls it, after OpenReport has
        /// reset HeaderRow. It reads the IESNA point-in-time entry and adds the BS EN 17037
        /// point-in-time headers.
        /// </summary>
        private void DefinePointInTimeColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.IESNA &&
            x.CalculationType == Helper.CalculationType.PointInTime).FirstOrDefault();

            // This local instance is separate from the reportColumns field set in
            // InitialiseReport.
            ReportColumns reportColumns = new ReportColumns();
            AddHeader(reportColumns.GetPointInTimeHeaders_BS_EN17037());
            // HideColumns runs after AddHeader so that the keys it removes already exist in
            // HeaderRow.
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// EN17037 and BS_EN17037 are separate regulations, so DF and SDA each have two entries
        /// that can hide different columns.
        /// </summary>
        protected override void DefineDF_EN17037ColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.EN17037 &&
                x.CalculationType == Helper.CalculationType.DF).FirstOrDefault();
            base.DefineDF_EN17037ColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSDA_ENColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.EN17037 &&
                x.CalculationType == Helper.CalculationType.SDA).FirstOrDefault();
            base.DefineSDA_ENColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineDF_BREEAMColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BREEAM &&
                x.CalculationType == Helper.CalculationType.DF).FirstOrDefault();
            base.DefineDF_BREEAMColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// BREEAM entries are looked up per calculation type: DI, DF, SDA, SE and View each read
        /// their own.
        /// </summary>
        protected override void DefineDI_BREEAMColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BREEAM &&
               x.CalculationType == Helper.CalculationType.DI).FirstOrDefault();
            base.DefineDI_BREEAMColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSDA_BREEAMColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BREEAM &&
               x.CalculationType == Helper.CalculationType.SDA).FirstOrDefault();
            base.DefineSDA_BREEAMColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSE_BREEAMColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.BREEAM &&
                x.CalculationType == Helper.CalculationType.SE).FirstOrDefault();
            base.DefineSE_BREEAMColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// LEED SDA reads its own entry, independent of the BREEAM, EFA and EN17037 SDA entries.
        /// </summary>
        protected override void DefineSDA_LEEDColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.LEED &&
               x.CalculationType == Helper.CalculationType.SDA).FirstOrDefault();
            base.DefineSDA_LEEDColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineASEColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Regulation &&
                x.CalculationType == Helper.CalculationType.ASE).FirstOrDefault();

            base.DefineASEColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineSDA_EFAColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.EFA &&
               x.CalculationType == Helper.CalculationType.SDA).FirstOrDefault();
            base.DefineSDA_EFAColumnHeaders();
            HideColumns(curReportColumns);
        }

        protected override void DefineUDI_EFAColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.EFA &&
                x.CalculationType == Helper.CalculationType.UDI).FirstOrDefault();
            base.DefineUDI_EFAColumnHeaders();
            HideColumns(curReportColumns);
        }

        /// <summary>
        /// The lookup matches the entry whose regulation and calculation type are both
        /// PartO_SolarMatrix.
        /// </summary>
        protected override void DefinePartOColumnHeaders()
        {
            ReportColumnVisibility curReportColumns = ReportSettings.Instance.ColumnsVisibility.Where(x => x.Regulations == Helper.Regulations.PartO_SolarMatrix &&
                x.CalculationType == Helper.CalculationType.PartO_SolarMatrix).FirstOrDefault();
            base.DefinePartOColumnHeaders();
            HideColumns(curReportColumns);

        }

        /// <summary>
        /// The entry point bound for PointInTime. It keeps only Room entities (OfType drops other
        /// types and nulls), resets the generator, defines headers and then writes the rows.
        /// OpenReport must run first, because it replaces HeaderRow and would discard any headers
        /// added earlier.
        /// </summary>
        void CreatePointInTime(List<ComputableEntity> rooms)
        {
            List<Room> LayoutRoom = rooms.OfType<Room>().ToList();

            OpenReport(Helper.CalculationType.PointInTime.ToString(), false);

            DefinePointInTimeColumnHeaders();

            CreatePointInTime(LayoutRoom);
        }

        /// <summary>
        /// Writes one row per room, grouped by building and then by floor, using the PointInTime
        /// result set for the report's Regulation in meters.
        /// </summary>
        void CreatePointInTime(List<Room> rooms)
        {
            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.PointInTime, Regulation, "meter");

            foreach (var buildingGroup in rooms.GroupBy(groupRoomsByBuildingName))
            {
                // Counts rows across all floors of the building, so the building name is printed
                // only on the building's first row.
                int buildingRowCount = 0;

                // GroupBy keeps groups in order of first appearance, so buildings and floors come
                // out in the order of the input list.
                foreach (var floorGroup in buildingGroup.ToList().GroupBy(groupRoomsByFloorName))
                {
                    // Reset for each floor. For a floor with three rooms, the floor name shows on
                    // row 0 and rows 1 and 2 get an empty string, unless RepeatNames is true.
                    int floorRowCount = 0;

                    var roomList = floorGroup.ToList();

                    for (int i = 0; i < roomList.Count; i++)
                    {
                        var entity = roomList[i];

                        var results = calcResults.GetResults(entity) as PointInTimeResultsDetails;

                        // Goes through csvGenerator, which the constructor set to the same object
                        // as previewGenerator, so this has the same effect as the
                        // StartCurrentDataRow override.
                        csvGenerator.StartCurrentDataRow();
                        AddEntityID((int)column.EntityID, entity.Id);
                        AddDataToColumn((int)column.Building, buildingRowCount == 0 || RepeatNames ? entity.BuildingName : string.Empty);
                        AddDataToColumn((int)column.Floor, floorRowCount == 0 || RepeatNames ? entity.FloorName : string.Empty);
                        AddDataToColumn((int)column.Name, entity.Name);

                        AddDataToColumn((int)column.PropertyType, entity.PropertyType);

                        AddDataToColumn((int)column.RoomArea, results.RoomArea.ToString(format));

                        AddDataToColumn((int)column.LitAreaPr, results.LitAreaPr.ToString(format));
                        AddDataToColumn((int)column.AvgLuxPr, results.AvgLuxPr.ToString(format));

                        // The target comes from the criterion of the whole result set, so every
                        // row carries the same value.
                        AddDataToColumn((int)column.Target, calcResults.Criterion.PassTarget.ToString(format));

                        csvGenerator.AppendCurrentDataRow(true);

                        buildingRowCount++;
                        floorRowCount++;
                    }

                }

            }
        }

        /// <summary>
        /// Writes APSH rows per window and, when room sunlight is enabled, a summary row after the
        /// last window of each room. Each window row pairs the APSH result with the WPSH result in
        /// the Ref columns. Room columns are left empty on window rows and window columns empty on
        /// room rows, so every row fills the same column set.
        /// </summary>
        protected void CreateAPSH111(List<Window> wins)
        {
            // With IgnoreNorthFace set, north-facing windows and rooms show North or blanks in
            // place of compliance values.
            bool ignoreNorth = ProjectDetails.Instance.IgnoreNorthFace;
            bool calcRoomSunlight = ReportSettings.Instance.CalcRoomSunlights;

            // A local copy of the format field, passed to CreateString and CreateAPSHString.
            string format = this.format;

            PSHResultDetails PSHResults = null;
            PSHResultDetails PSHWResults = null;

            // Both result sets are fixed to the TALDETEC Residential regulation and meters, whatever
            // Regulation the report has.
            CalculationResults calcResults = CalculationResults.GetInstance(Helper.CalculationType.APSH, Helper.Regulations.TALDETEC_Residential, "meter");
            CalculationResults calcWResults = CalculationResults.GetInstance(Helper.CalculationType.WPSH, Helper.Regulations.TALDETEC_Residential, "meter");

            foreach (var buildingGroup in wins.GroupBy(groupWindowsByBuildingName))
            {
                int buildingRowCount = 0;

                foreach (var floorGroup in buildingGroup.ToList().GroupBy(groupWindowsByFloorName))
                {
                    int floorRowCount = 0;

                    var winList = floorGroup.ToList();

                    for (int i = 0; i < winList.Count; i++)
                    {
                        Window win = winList[i];

                        Room inRoom = win.Room;
                        // True only when the project ignores north faces and this window faces
                        // north.
                        bool isNorthFacing = ignoreNorth && win.IsNorthFacing;

                        StartCurrentDataRow();
                        // Rows are identified by the room when the window has one, and by the
                        // window otherwise; building and floor names come from the same source.
                        AddEntityID((int)column.EntityID, inRoom == null ? win.Id : inRoom.Id);
                        // No RepeatNames check here: building and floor names are printed only on
                        // the first window row of each group.
                        AddDataToColumn((int)column.Building, buildingRowCount == 0 ? inRoom == null ? win.BuildingName : inRoom.BuildingName : string.Empty);
                        AddDataToColumn((int)column.Floor, floorRowCount == 0 ? inRoom == null ? win.FloorName : inRoom.FloorName : string.Empty);

                        // A window without a room gets No Room in every room field.
                        AddDataToColumn((int)column.RoomName, inRoom == null ? "No Room" : inRoom.Name);
                        AddDataToColumn((int)column.RoomDescription, inRoom == null ? "No Room" : inRoom.Description);
                        AddDataToColumn((int)column.PropertyType, inRoom == null ? "No Room" : inRoom.PropertyType);
                        AddDataToColumn((int)column.RoomType, inRoom == null ? "No Room" : inRoom.RoomType);
                        AddDataToColumn((int)column.WindowName, win.Name);
                        AddDataToColumn((int)column.WindowDescription, win.Description);
                        AddDataToColumn((int)column.WindowOrientation, win.GetOrientationInfo(true, true, true));

                        // Details are fetched for this window with the report's SelfTest flag; the
                        // same call is made on the WPSH set below.
                        PSHResults = calcResults.GetResultDetails(win, SelfTest) as PSHResultDetails;

                        AddDataToColumn((int)column.WindowAPSHValue, CreateString(PSHResults.Existing, 0, "N/R", format));
                        AddDataToColumn((int)column.WindowReqAPSHValue, CreateString(PSHResults.Proposed, 0, "N/R", format));
                        AddDataToColumn((int)column.WindowPerformance, CreateAPSHString(isNorthFacing, PSHResults.Ratio, 0, "N/A"));
                        // For north-facing windows, compliance shows North in place of the result
                        // text.
                        AddDataToColumn((int)column.WindowCompliance, isNorthFacing ? "North" : PSHResults.YesOrNoText);

                        //========= Reference
                        PSHWResults = calcWResults.GetResultDetails(win, SelfTest) as PSHResultDetails;

                        AddDataToColumn((int)column.WindowRefAPSHValue, CreateString(PSHWResults.Existing, 0, "N/R", format));
                        AddDataToColumn((int)column.WindowRefReqAPSHValue, CreateString(PSHWResults.Proposed, 0, "N/R", format));
                        AddDataToColumn((int)column.WindowRefPerformance, CreateAPSHString(isNorthFacing, PSHWResults.Ratio, 0, "N/A"));
                        AddDataToColumn((int)column.WindowRefCompliance, isNorthFacing ? "North" : PSHWResults.YesOrNoText);

                        AddDataToColumn((int)column.WindowAPSHDate, $" {PSHResults.CalcDateTime}");
                        AddDataToColumn((int)column.WindowBRESWVersion, PSHResults.Version);
                        AddDataToColumn((int)column.WindowCalcMethod, PSHResults.CalcMethod);

                        AddDataToColumn((int)column.WindowAnnualLoss, CreateAPSHString(isNorthFacing, PSHResults.AnnualLoss, -100, "N/A"));

                        AddDataToColumn((int)column.CriteriaPassing, isNorthFacing ? "" : PSHResults.PassingCriteria);
                        AddDataToColumn((int)column.WindowRefCriteriaPassing, isNorthFacing ? "" : PSHWResults.PassingCriteria);
                        // YES needs both the APSH and the WPSH result to have PassOrFail equal to
                        // 1; any other value in either gives NO. North-facing windows get an empty
                        // cell.
                        AddDataToColumn((int)column.WindowPasses, isNorthFacing ? "" : PSHResults.PassOrFail == 1 && PSHWResults.PassOrFail == 1 ? "YES" : "NO");


                        // Room summary columns are blank on window rows; the summary row below
                        // fills them.
                        AddDataToColumn((int)column.WindowsAPSHValue, string.Empty);
                        AddDataToColumn((int)column.WindowsReqAPSHValue, string.Empty);
                        AddDataToColumn((int)column.WindowsCompliance, string.Empty);

                        AddDataToColumn((int)column.WindowsWinterValue, string.Empty);
                        AddDataToColumn((int)column.WindowsReqWinterValue, string.Empty);
                        AddDataToColumn((int)column.WindowsRefWinterCompliance, string.Empty);

                        AddDataToColumn((int)column.WindowsPerformance, string.Empty);
                        AddDataToColumn((int)column.WindowsAnnualLoss, string.Empty);
                        AddDataToColumn((int)column.WindowsRefCriteriaPassing, string.Empty);

                        AddDataToColumn((int)column.WindowRefWinterPerformance, string.Empty);
                        AddDataToColumn((int)column.WindowRefWinterLoss, string.Empty);
                        AddDataToColumn((int)column.WindowsRefLoss, string.Empty);

                        AppendCurrentDataRow();

                        // Summary rows need the windows of one room to sit next to each other in
                        // the floor list. The check only compares with the next window, so a room
                        // whose windows are split by another room's window gets two summary rows.
                        if (calcRoomSunlight)
                        {
                            // && binds tighter than ||, so a summary row follows when the window
                            // has a room and either it is the last in the floor list, or the next
                            // window has no room or a different UniqueId. For W1 and W2 in room R1
                            // followed by W3 in R2, rows come out as W1, W2, R1 summary, W3, R2
                            // summary.
                            if (i == winList.Count - 1 && inRoom != null || (inRoom != null && i < winList.Count - 1 && (winList[i + 1].Room == null || inRoom.IsUniqueIdNotSameAs(winList[i + 1].Room.UniqueId))))
                            {
                                StartCurrentDataRow();

                                // The room counts as north-only only when north faces are ignored
                                // and every window in the room faces north; a single window facing
                                // another way makes this false.
                                bool roomNorthOnly = ignoreNorth && AreAllWindowsInRoomNorthFacing(inRoom);

                                // Sunlight hours come from the room's own annual and winter
                                // properties, while compliance, ratio and loss come from the
                                // room's APSH and WPSH result details.
                                var ExSunHrs = inRoom.SunlightAnnualEx;
                                var PrSunHrs = inRoom.SunlightAnnualPr;

                                PSHResultDetails roomPSHResults = calcResults.GetResultDetails(inRoom, SelfTest) as PSHResultDetails;

                                // inRoom is non-null inside this branch, so the room's Id is
                                // always used here.
                                AddEntityID((int)column.EntityID, inRoom == null ? win.Id : inRoom.Id);
                                AddDataToColumn((int)column.Building, string.Empty);
                                AddDataToColumn((int)column.Floor, string.Empty);

                                AddDataToColumn((int)column.RoomName, string.Empty);
                                AddDataToColumn((int)column.RoomDescription, string.Empty);
                                AddDataToColumn((int)column.PropertyType, string.Empty);
                                AddDataToColumn((int)column.RoomType, string.Empty);
                                AddDataToColumn((int)column.WindowName, string.Empty);
                                AddDataToColumn((int)column.WindowDescription, string.Empty);
                                AddDataToColumn((int)column.WindowOrientation, string.Empty);

                                AddDataToColumn((int)column.WindowAPSHValue, string.Empty);
                                AddDataToColumn((int)column.WindowReqAPSHValue, string.Empty);
                                AddDataToColumn((int)column.WindowPerformance, string.Empty);
                                AddDataToColumn((int)column.WindowCompliance, string.Empty);

                                AddDataToColumn((int)column.WindowRefAPSHValue, string.Empty);
                                AddDataToColumn((int)column.WindowRefReqAPSHValue, string.Empty);
                                AddDataToColumn((int)column.WindowRefPerformance, string.Empty);
                                AddDataToColumn((int)column.WindowRefCompliance, string.Empty);

                                AddDataToColumn((int)column.WindowAPSHDate, string.Empty);
                                AddDataToColumn((int)column.WindowBRESWVersion, string.Empty);
                                AddDataToColumn((int)column.WindowCalcMethod, string.Empty);
                                AddDataToColumn((int)column.WindowAnnualLoss, string.Empty);

                                AddDataToColumn((int)column.CriteriaPassing, string.Empty);
                                AddDataToColumn((int)column.WindowRefCriteriaPassing, string.Empty);
                                AddDataToColumn((int)column.WindowPasses, string.Empty);
                                //========= ROOM
                                AddDataToColumn((int)column.WindowsAPSHValue, CreateAPSHString(roomNorthOnly, ExSunHrs, 0, "N/R", format));
                                AddDataToColumn((int)column.WindowsReqAPSHValue, CreateAPSHString(roomNorthOnly, PrSunHrs, 0, "N/R", format));
                                AddDataToColumn((int)column.WindowsCompliance, roomNorthOnly ? "" : roomPSHResults.YesOrNoText);

                                double ExSunHrsW = inRoom.SunlightWinterEx;
                                double PrSunHrsW = inRoom.SunlightWinterPr;

                                PSHResultDetails roomPSHWResults = calcWResults.GetResultDetails(inRoom, SelfTest) as PSHResultDetails;

                                AddDataToColumn((int)column.WindowsWinterValue, CreateAPSHString(roomNorthOnly, ExSunHrsW, 0, "N/R", format));
                                AddDataToColumn((int)column.WindowsReqWinterValue, CreateAPSHString(roomNorthOnly, PrSunHrsW, 0, "N/R", format));
                                AddDataToColumn((int)column.WindowsRefWinterCompliance, roomNorthOnly ? "" : roomPSHWResults.YesOrNoText);

                                AddDataToColumn((int)column.WindowsPerformance, CreateAPSHString(roomNorthOnly, roomPSHResults.Ratio, 0, "N/A"));
                                AddDataToColumn((int)column.WindowsAnnualLoss, CreateAPSHString(roomNorthOnly, roomPSHResults.AnnualLoss, -100, "N/A"));
                                AddDataToColumn((int)column.WindowsRefCriteriaPassing, roomNorthOnly ? "" : roomPSHResults.PassingCriteria);

                                AddDataToColumn((int)column.WindowRefWinterPerformance, CreateAPSHString(roomNorthOnly, roomPSHWResults.Ratio, 0, "N/A"));

                                AddDataToColumn((int)column.WindowRefWinterLoss, roomNorthOnly ? "" : roomPSHWResults.PassingCriteria);

                                // The combined YES needs both room result sets to pass, as on
                                // window rows.
                                AddDataToColumn((int)column.WindowsRefLoss, roomNorthOnly ? "" : roomPSHResults.PassOrFail == 1 && roomPSHWResults.PassOrFail == 1 ? "YES" : "NO");

                                AppendCurrentDataRow();
                            }
                        }

                        // Counters advance once per window, not per summary row; summary rows
                        // leave Building and Floor empty in any case.
                        buildingRowCount++;
                        floorRowCount++;
                    }
                }

            }
        }

        #region Report Abstract Method

        /// <summary>
        /// Keys each header by its ColumnName. Dictionary.Add throws ArgumentException if the same
        /// column number is added twice without OpenReport clearing HeaderRow in between.
        /// </summary>
        protected override void AddHeader(List<ColumnInfo> columnInfos)
        {
            columnInfos.ForEach(ci =>
            {
                previewGenerator.HeaderRow.Add(ci.ColumnName, ci);
            });
        }

        /// <summary>
        /// Dictionary.Remove returns false for an absent key, so removing a column that was never
        /// added does nothing.
        /// </summary>
        protected override void RemoveHeader(int[] headers)
        {
            foreach (int headerName in headers)
            {
                previewGenerator.HeaderRow.Remove(headerName);
            }
        }

        protected override void StartCurrentDataRow()
        {
            previewGenerator.StartCurrentDataRow();
        }

        /// <summary>
        /// Entity IDs go to the generator through their own call, keyed by column number like cell
        /// text.
        /// </summary>
        protected override void AddEntityID(int columnName, ID ID)
        {
            previewGenerator.AddEntityID(columnName, ID);
        }

        protected override void AddDataToColumn(int columnName, string data)
        {
            previewGenerator.AddDataToColumn(columnName, data, true);
        }

        protected override void AppendCurrentDataRow()
        {
            previewGenerator.AppendCurrentDataRow(true);
        }

        /// <summary>
        /// Ignores both arguments and opens no file. It gives the generator a new, empty header
        /// dictionary and row list, which drops any earlier preview.
        /// </summary>
        protected override void OpenReport(string calcType, bool selfTest)
        {
            previewGenerator.HeaderRow = new Dictionary<int, ColumnInfo>();
            previewGenerator.ReportData = new List<Dictionary<int, object>>();
        }

        /// <summary>
        /// Nothing is written out; the headers and rows stay in previewGenerator's HeaderRow and
        /// ReportData.
        /// </summary>
        protected override void SaveReport()
        {
        }

        #endregion

        /// <summary>
        /// Removes each column the entry lists as hidden from the header dictionary. A null entry,
        /// meaning settings had no match, leaves all headers in place. Values already added to rows
        /// are not touched here.
        /// </summary>
        protected void HideColumns(ReportColumnVisibility itemsToUpdate)
        {
            if (itemsToUpdate != null)
            {
                foreach (ColumnInfo ci in itemsToUpdate.ColumnNamesToHide)
                {
                    // csvGenerator and previewGenerator are the same object after construction, so
                    // this edits the preview's headers.
                    csvGenerator.HeaderRow.Remove(ci.ColumnName);
                }
            }
        }
    }
}
