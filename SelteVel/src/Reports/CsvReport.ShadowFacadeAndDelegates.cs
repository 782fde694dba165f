/*
 * Writes the CSV reports for facade shadow and for room, window and amenity calculations. The
 * shadow report builds a two-row header from the shadow legend bands. It then writes one row per
 * facade group, with the mean minutes and the percentage of area in each band. The remaining
 * methods follow one order: filter the entities to the right type, name the report with
 * AddGroupName, OpenReport, define the column headers, fill the rows through the typed overload,
 * then SaveReport. GetResultsArea sums the area of the sample points that meet the pass, ratio or
 * loss targets.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static BridaNex.Helper;
using Settings = DrasaVan.BusinessLayer.Settings.Settings;

namespace SelteVel.Reports
{
    public partial class CsvReport : CsvBase
    {
        /// <summary>
        /// Each ServiceDetails with meshes becomes one row. Cells are keyed by the ids given to
        /// HeaderRow, so the header keys and the row keys must stay in step.
        /// </summary>
        private void CreateShadowFacadeReport(List<ServiceDetails> ServiceDetailMeshesForReport)
        {
            // Incremented before each header column, so the first column gets position 0 and
            // positions stay contiguous even when the Existing column is left out.
            var startCol = -1;

            var legendMode = LegendSettings.Instance.LegendMode;
            // legendMode is passed by ref, so this call can change it. The returned layout
            // supplies the band thresholds for every band column below.
            var layout = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(CalculationType.SHADOW, ref legendMode);
            var facadeBll = new FacadeBll();
            // With no legend bands, the configured facade shadow minimum and maximum become a
            // two-band fallback.
            if (layout.Values.HasNoElement())
            {
                layout.Values = new List<LegendColors>
                    { new LegendColors { ExPrValue = Settings.Instance.ConfigSection.Facade.ShadowMinValue }, new LegendColors { ExPrValue = Settings.Instance.ConfigSection.Facade.ShadowMaxValue } };
            }

            // Holds Count - 1 commas, one empty cell per extra band; three values give ",,". It
            // pads the banner row after each area caption. It is computed before the white band
            // below may be inserted.
            var diffCount = string.Join("", Enumerable.Repeat(",", layout.Values.Count - 1).ToArray());
            if (NeighbourTest)
            {
                csvGenerator.AppendRowToHeader(
                    $",, Mean Shadow (Minutes), , , % of Existing Area with Shadow Minutes, {diffCount} , , % of Proposed Area with Shadow Minutes, {diffCount}");
            }
            else
            {
                csvGenerator.AppendRowToHeader(
                    $",, Mean Shadow (Minutes) , , % of Proposed Area with Shadow Minutes, {diffCount}");
            }

            // Fixed keys 51–55 identify the columns, while startCol gives their position. Without
            // NeighbourTest, key 53 is never added and Proposed takes position 2.
            csvGenerator.HeaderRow.Add(51, new ColumnInfo(++startCol, 51, "Facade Name"));
            csvGenerator.HeaderRow.Add(52, new ColumnInfo(++startCol, 52, "Facade Area"));
            if (NeighbourTest)
            {
                csvGenerator.HeaderRow.Add(53, new ColumnInfo(++startCol, 53, "Existing"));
            }

            csvGenerator.HeaderRow.Add(54, new ColumnInfo(++startCol, 54, "Proposed"));
            csvGenerator.HeaderRow.Add(55, new ColumnInfo(++startCol, 55, ""));

            // A band starting at 0 is added when the first threshold is above zero, so low values
            // still fall in a band. For example, [10, 60, 120] becomes [0, 10, 60, 120], giving "0
            // to 10", "10 to 60", "60 to 120" and ">= 120".
            if (layout.Values[0].ExPrValue > 0)
            {
                var col = Color.White.ToArgb();
                var l = new LegendColors(col, 0);
                layout.Values.Insert(0, l);
            }

            // Band keys start at 56. With NeighbourTest and four bands, the existing bands take
            // 56–59, a blank takes 60 and the proposed bands take 61–64; otherwise the proposed
            // bands take 56–59.
            var columnKey = 55;
            if (NeighbourTest)
            {
                for (var i = 0; i < layout.Values.Count; i++)
                {
                    var v = layout.Values[i];

                    // Each band runs from its own value to the next one; the last band is
                    // open-ended.
                    var name = i < layout.Values.Count - 1
                        ? $"{v.ExPrValue} to {layout.Values[i + 1].ExPrValue}"
                        : $">= {v.ExPrValue}";
                    csvGenerator.HeaderRow.Add(++columnKey, new ColumnInfo(++startCol, columnKey, name));
                }

                csvGenerator.HeaderRow.Add(++columnKey, new ColumnInfo(++startCol, columnKey, ""));
            }

            for (var i = 0; i < layout.Values.Count; i++)
            {
                var v = layout.Values[i];

                var name = i < layout.Values.Count - 1
                    ? $"{v.ExPrValue} to {layout.Values[i + 1].ExPrValue}"
                    : $">= {v.ExPrValue}";
                csvGenerator.HeaderRow.Add(++columnKey, new ColumnInfo(++startCol, columnKey, name));
            }

            // One object is handed as applyRatioLock to every quad call while this report is
            // written.
            object input = new object();

            ServiceDetailMeshesForReport =
                ServiceDetailMeshesForReport.OrderBy(sd => Helper.PadNumbers(sd.ModelGroup)).ToList();
            foreach (var serviceDetails in ServiceDetailMeshesForReport)
            {
                var meshes = serviceDetails.Meshes;
                // Groups with no meshes produce no row at all.
                if (meshes.HasNoElement()) continue;

                // The area is the summed SurfaceArea. The two means are plain averages of result
                // slots 0 and 1 over every vertex or every quad, so each point counts equally
                // whatever its size.
                var ps = meshes.Sum(m => m.SurfaceArea);
                var results = new double[2];
                if (serviceDetails.VertexCalculation)
                {
                    results[0] = meshes.SelectMany(m => m.Vertices).Average(v => v.Results[0]);
                    results[1] = meshes.SelectMany(m => m.Vertices).Average(v => v.Results[1]);
                }
                else
                {
                    results[0] = meshes.SelectMany(m => m.Quads).Average(q => q.Results[0]);
                    results[1] = meshes.SelectMany(m => m.Quads).Average(q => q.Results[1]);
                }


                StartCurrentDataRow();

                AddDataToColumn(51, serviceDetails.ModelGroup);
                // ps and the means go through CreateString with "N/R" and format; pFormat is used
                // for the band percentages.
                AddDataToColumn(52, CreateString(ps, 0.0, "N/R", format));
                AddDataToColumn(53, CreateString(results[0], 0.0, "N/R", format));
                AddDataToColumn(54, CreateString(results[1], 0.0, "N/R", format));
                AddDataToColumn(55, "");

                // Resetting columnKey to 55 lines each row's band cells up with the header keys starting
                // at 56.
                columnKey = 55;

                if (NeighbourTest)
                {
                    if (serviceDetails.VertexCalculation)
                    {
                        // Fills ResultPercent on each legend band from result slot 0 for the
                        // existing columns.
                        facadeBll.GetResultPercentNonGradientVertices(serviceDetails.Meshes, layout.Values, false, 0);
                    }
                    else
                    {
                        facadeBll.GetResultPercentNonGradientQuads(serviceDetails.Meshes, layout.Values, false, resultIndex: 0,
                            applyRatioLock: input);
                    }

                    for (var i = 0; i < layout.Values.Count; i++)
                    {
                        AddDataToColumn(++columnKey, CreateString(layout.Values[i].ResultPercent, 0.0, "N/R", pFormat));
                    }

                    AddDataToColumn(++columnKey, "");
                    // Clears the existing percentages so the proposed pass starts from zero.
                    for (var i = 0; i < layout.Values.Count; i++)
                    {
                        layout.Values[i] = layout.Values[i].SetResult(0);
                    }
                }

                if (serviceDetails.VertexCalculation)
                {
                    // Fills the bands again from result slot 1 for the proposed columns. This runs
                    // whether or not NeighbourTest is set.
                    facadeBll.GetResultPercentNonGradientVertices(serviceDetails.Meshes, layout.Values, false, 1);
                }
                else
                {
                    facadeBll.GetResultPercentNonGradientQuads(serviceDetails.Meshes, layout.Values, false, resultIndex: 1,
                        applyRatioLock: input);
                }

                for (var i = 0; i < layout.Values.Count; i++)
                {
                    AddDataToColumn(++columnKey, CreateString(layout.Values[i].ResultPercent, 0.0, "N/R", pFormat));
                }

                AppendCurrentDataRow();

                // Resets the bands after each row so the next facade's percentages do not start
                // from this facade's values.
                for (var i = 0; i < layout.Values.Count; i++)
                {
                    layout.Values[i] = layout.Values[i].SetResult(0);
                }
            }
        }

        /// <summary>
        /// Builds one list per sample: the point's results followed by its area, so Last() is the
        /// area and the index arguments pick result slots. Vertices share totalArea evenly, while
        /// quads use their own face area. The default annualLossTarget of -1 turns off the loss
        /// test.
        /// </summary>
        private ResultDetails GetResultsArea(List<Mesh> meshes, bool vertexCalculation, double totalArea,
            double passTarget, double ratioTarget, int exIndex, int prIndex, int ratioIndex, int annualLossTarget = -1)
        {
            var area = new ResultDetails();

            // Stored as a double so that areaPerPoint is a floating point division. For example, 100 m²
            // over 400 vertices gives 0.25 m² each.
            double totalCount = vertexCalculation ? meshes.Sum(m => m.Vertices.Count) : meshes.Sum(m => m.Quads.Count);
            // With no points, this divides by zero, but then no lists are built, so every total
            // stays zero.
            var areaPerPoint = totalArea / totalCount;
            var results = new List<List<double>>();

            foreach (var mesh in meshes)
            {
                if (vertexCalculation)
                {
                    results.AddRange(from v in mesh.Vertices
                                     let rs = new List<double>(v.Results) { areaPerPoint }
                                     select rs);
                }
                else
                {
                    results.AddRange(from q in mesh.Quads
                                     let rs = new List<double>(q.Results) { q.Face.Area }
                                     select rs);
                }
            }

            foreach (var list in results)
            {
                // r is the area weight that gets added to each total the sample meets.
                var r = list.Last();
                var pr = list[prIndex];


                // Existing, Ratio and TALDETECProposedOrRatio are only filled under NeighbourTest;
                // Proposed is summed in every case.
                if (NeighbourTest)
                {
                    var ex = list[exIndex];
                    var ra = list[ratioIndex];
                    if (ex >= passTarget)
                    {
                        area.Existing += r;
                    }

                    if (ra >= ratioTarget)
                    {
                        area.Ratio += r;
                    }

                    // A sample counts toward TALDETECProposedOrRatio when the proposed result or the
                    // ratio meets its target. Failing both, it still counts if the existing minus
                    // proposed loss is no more than annualLossTarget.
                    if (pr >= passTarget || ra >= ratioTarget)
                    {
                        area.TALDETECProposedOrRatio += r;
                    }
                    else if (annualLossTarget >= 0 && list[exIndex] - list[prIndex] <= annualLossTarget)
                    {
                        // For example, with ex = 150, pr = 100, passTarget = 120 and the ratio
                        // below its target, a loss of 50 counts when annualLossTarget is 60 and
                        // does not count at 40.
                        area.TALDETECProposedOrRatio += r;
                    }
                }

                if (pr >= passTarget)
                {
                    area.Proposed += r;
                }
            }

            return area;
        }


        /// <summary>
        /// Takes the windows as given, or collects them from the rooms when room sunlight is on and
        /// no windows were passed.
        /// </summary>
        protected void CreateVSC(List<ComputableEntity> wins)
        {
            var wWins = wins.OfType<Window>().ToList();
            // Rooms handed in (the export hands the VSC rooms with their windows loaded) report
            // their windows, as CreateAPSH does.
            if (ReportSettings.Instance.CalcRoomSunlights && wWins.HasNoElement())
                wWins = GetAllWindows(wins.OfType<Room>().ToList());

            var srName = AddGroupName(CalculationType.VSC, "VSC");
            OpenReport(srName, SelfTest);
            DefineVSCColumnHeaders();
            // wWins is a List<Window>, which cannot convert to List<ComputableEntity>, so this
            // calls the typed overload rather than recursing.
            CreateVSC(wWins);
            SaveReport();
        }

        protected void CreateAPSH(List<ComputableEntity> wins)
        {
            var wWins = wins.OfType<Window>().ToList();

            // When no windows were passed, each room's windows are loaded, the rooms are sorted by
            // the chosen attribute order, and the windows are sorted within each room before they
            // are appended.
            if (ReportSettings.Instance.CalcRoomSunlights && wWins.HasNoElement())
            {
                var rooms = wins.OfType<Room>().ToList();
                roomBll.GetWindows(rooms);
                roomBll.Sort(rooms, ReportSettings.Instance.SortByAttributeOrderIndex);
                foreach (var room in rooms)
                {
                    winBll.Sort(room.Windows);
                    wWins.AddRange(room.Windows);
                }
            }
            var srName = AddGroupName(CalculationType.APSH, "APSH");
            OpenReport(srName, SelfTest);
            DefineAPSHColumnHeaders();
            CreateAPSH(wWins);
            SaveReport();
        }

        /// <summary>
        /// Writes the DD report. Under NeighbourTest with Summary set, it also writes a second
        /// Summary report, opened only after the first has been saved.
        /// </summary>
        protected void CreateDD(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var ddName = AddGroupName(CalculationType.DD, "DD");
            OpenReport(ddName, SelfTest);
            DefineDDColumnHeaders();
            CreateDD(wRooms);
            SaveReport();

            if (NeighbourTest && Summary)
            {
                ddName = AddGroupName(CalculationType.DD, "Summary");
                OpenReport(ddName, SelfTest);
                DefineSummaryColumnHeaders(wRooms);
                CreateSummary(wRooms);
                SaveReport();
            }
        }

        /// <summary>
        /// Writes the ADF report for the rooms in the list.
        /// </summary>
        protected void CreateADF(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var adfName = AddGroupName(CalculationType.ADF, "ADF");
            OpenReport(adfName, SelfTest);
            DefineADFColumnHeaders();
            CreateADF(wRooms);
            SaveReport();
        }

        /// <summary>
        /// Only Amenity entities are kept; everything else in the list is dropped.
        /// </summary>
        protected void CreateAmenity(List<ComputableEntity> amnts)
        {
            var wAmnts = amnts.OfType<Amenity>().ToList();

            var amntName = AddGroupName(CalculationType.AMENITY, "AMENITY");
            OpenReport(amntName, SelfTest);
            DefineAmenityColumnHeaders();
            CreateAmenity(wAmnts);
            SaveReport();
        }

        /// <summary>
        /// The file name carries the current Regulation.
        /// </summary>
        protected void CreateDF(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var dfName = AddGroupName(CalculationType.DF, $"DF-{Regulation}");
            // SelfTest reaches OpenReport only for BREEAM; every other regulation opens with
            // false.
            OpenReport(dfName, Regulation == Regulations.BREEAM ? SelfTest : false);
            switch (Regulation)
            {
                case Regulations.BREEAM:
                    DefineDF_BREEAMColumnHeaders();
                    CreateDF_BREEAM(wRooms);
                    break;
                case Regulations.EN17037:
                    DefineDF_EN17037ColumnHeaders();
                    CreateDF_EN17037(wRooms);
                    break;
                case Regulations.BS_EN17037:
                    DefineDF_BS_EN17037ColumnHeaders();
                    CreateDF_BS_EN17037(wRooms);
                    break;
                case Regulations.LEED:
                case Regulations.EFA:
                // For LEED, EFA and any other regulation, the report is opened but the method
                // returns without headers, rows or SaveReport.
                default:
                    return;
            }

            SaveReport();
        }

        protected void CreateSDA(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            // Regulation is overwritten with the regulation from the SDA results instance before
            // naming. The file name, the branch below and later reads of Regulation all see the
            // new value.
            var thr = CalculationResults.GetInstance(CalculationType.SDA, Regulation, "meter");
            Regulation = thr.Regulation;

            var sdaName = AddGroupName(CalculationType.SDA, $"SDA-{Regulation}");
            OpenReport(sdaName, false);
            DefineSDAColumnHeaders();
            // A regulation matching no branch still gets headers and a saved report, but no rows.
            if (Regulation == Regulations.EN17037)
            {
                CreateSDA_EN(wRooms);
            }
            else if (Regulation == Regulations.BS_EN17037)
            {
                CreateSDA_BS_EN(wRooms);
            }
            else if (Regulation == Regulations.LEED)
            {
                CreateSDA_LEED(wRooms);
            }
            else if (Regulation == Regulations.EFA)
            {
                CreateSDA_EFA(wRooms);
            }
            else if (Regulation == Regulations.BREEAM)
            {
                CreateSDA_BREEAM(wRooms);
            }

            SaveReport();
        }

        protected void CreateDI(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            // The name is always DI-BREEAM, and only the BREEAM layout is written, whatever
            // Regulation holds.
            var diName = AddGroupName(CalculationType.DI, $"DI-{Regulations.BREEAM}");
            OpenReport(diName, false);
            DefineDI_BREEAMColumnHeaders();
            CreateDI_BREEAM(wRooms);
            SaveReport();
        }

        protected void CreateUDI(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            // The name is always UDI-EFA, with only the EFA layout.
            var diName = AddGroupName(CalculationType.UDI, "UDI-EFA");
            OpenReport(diName, false);
            DefineUDI_EFAColumnHeaders();
            CreateUDI_EFA(wRooms);
            SaveReport();
        }

        /// <summary>
        /// Writes the ASE report named after the current Regulation; the report is opened with
        /// false rather than SelfTest.
        /// </summary>
        protected void CreateASE(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var aseName = AddGroupName(CalculationType.ASE, $"ASE-{Regulation}");
            OpenReport(aseName, false);
            DefineASEColumnHeaders();
            CreateASE(wRooms);
            SaveReport();
        }

        protected void CreateSE(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();
            // Rooms are checked for missing windows before the report is opened.
            CheckRoomsWithoutWindows(wRooms);

            var seName = AddGroupName(CalculationType.SE, $"SE-{Regulation}");
            OpenReport(seName, SelfTest);
            if (Regulation == Regulations.BREEAM)
            {
                DefineSE_BREEAMColumnHeaders();
                // The flag tells the row writer to use the BREEAM layout that matches the headers
                // just defined.
                CreateSE(wRooms, true);
            }
            else
            {
                DefineSEColumnHeaders();
                CreateSE(wRooms, false);
            }

            SaveReport();
        }

        /// <summary>
        /// BREEAM uses its own header and row layout; every other regulation shares the general
        /// VIEW layout.
        /// </summary>
        protected void CreateVIEW(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var viewName = AddGroupName(CalculationType.View, $"VIEW-{Regulation}");
            OpenReport(viewName, SelfTest);

            if (Regulation == Regulations.BREEAM)
            {
                DefineVIEW_BREEAMColumnHeaders();
                CreateView_BREEAM(wRooms);
            }
            else
            {
                DefineVIEWColumnHeaders();
                CreateView(wRooms);
            }

            SaveReport();
        }

        protected void CreateROL(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var roName = AddGroupName(CalculationType.ROL, "ROL");
            OpenReport(roName, false);
            DefineROLColumnHeaders();
            // ROL and ROL_DF share one header layout and differ only in the calculation type
            // handed to the row writer.
            CreateROL(wRooms, CalculationType.ROL);
            SaveReport();
        }

        protected void CreateROL_DF(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var roName = AddGroupName(CalculationType.ROLDF, "ROL_DF");
            OpenReport(roName, false);
            DefineROLColumnHeaders();
            CreateROL(wRooms, CalculationType.ROLDF);
            SaveReport();
        }

        /// <summary>
        /// Writes the SGA report named after the current Regulation, opened with SelfTest.
        /// </summary>
        protected void CreateSGA(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();

            var sgaName = AddGroupName(CalculationType.SGA, $"SGA-{Regulation}");
            OpenReport(sgaName, SelfTest);
            DefineSGAColumnHeaders();
            CreateSGA(wRooms);
            SaveReport();
        }

        protected void CreatePartO_SM(List<ComputableEntity> rooms)
        {
            var wRooms = rooms.OfType<Room>().ToList();
            // As with SE, rooms are checked for missing windows before the Part O report is
            // opened.
            CheckRoomsWithoutWindows(wRooms);

            var partOName = AddGroupName(CalculationType.PartO, "PartO_SM");
            OpenReport(partOName, SelfTest);
            DefinePartOColumnHeaders();
            CreatePartO(wRooms);
            SaveReport();
        }
    }
}
