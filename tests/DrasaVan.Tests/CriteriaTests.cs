using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

// The settings are one instance per process (ProjectDetails.Instance): test classes that load them must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrasaVan.Tests
{
    // Assessment criteria as the project settings load them, and the pass/fail the results draw from them.
    public class CriteriaTests
    {
        public CriteriaTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

        static readonly ProjectDetails Project;

        static CriteriaTests()
        {
            var root = Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
            Environment.SetEnvironmentVariable("ProgramData", root);
            // ProjectDetails.Load reads its file through the host's data layer; the criteria step it runs is the same.
            Project = new AcadProjectDetails();
            ProjectDetails.Instance = Project;
            typeof(ProjectDetails).GetMethod("LoadAssessmentCriteria", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Project, null);
        }

        static T Crit<T>(CalculationType c, Regulations r) where T : AssessmentCriterion => Assert.IsType<T>(Project.GetAssessmentCriteria(c, r));

        static Room NewRoom(string type = "Bedroom", string property = "Residential", string desc = null, string building = "B1", double size = 4)
        {
            var room = new Room { RoomType = type, PropertyType = property, Description = desc, BuildingName = building, DaylightAutonomyResults = new double[20] };
            room.Face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(size, 0, 0), new Point3D(size, size, 0), new Point3D(0, size, 0) });
            room.Face.CalculateArea();
            foreach (Regulations r in new[] { Regulations.BREEAM, Regulations.EN17037, Regulations.LEED, Regulations.EFA }) // as the data layer lays them
                room.ClimateCalcFactors[r] = new Dictionary<CalculationType, DoubleArrayWrapper>();
            return room;
        }

        static Window Win(double ex, double pr) => new Window { SkyComponents = new[] { ex, pr, -1, -1, -1, -1, -1, -1 } };

        [Fact]
        public void DefaultsAreMadeForEachCriterionClassUnderItsPair()
        {
            // With no host loaded the AutoCAD flavour of the settings is used.
            Assert.IsType<AcadProjectDetails>(ProjectDetails.GetInstance());
            Assert.IsType<AcadCalculationSection>(Settings.Instance.ConfigSection.Calculation);
            Assert.Equal(27, Crit<VSCBRECriterion>(CalculationType.VSC, Regulations.BRE).PassTarget);
            Crit<DIBREEAMCriterion>(CalculationType.DI, Regulations.BREEAM);
            Crit<SDAEN17037Criterion>(CalculationType.SDA, Regulations.EN17037);
            Crit<SDALEEDCriterion>(CalculationType.SDA, Regulations.LEED);
            Crit<SDAEFACriterion>(CalculationType.SDA, Regulations.EFA);
            Crit<ASELEEDCriterion>(CalculationType.ASE, Regulations.LEED);
            Assert.Equal(16, Crit<PartOCriterion>(CalculationType.PartO, Regulations.PartO).Criteria.Count);
            Assert.Null(Project.GetAssessmentCriteria(CalculationType.PartO, Regulations.BREEAM));
        }

        [Fact]
        public void BreVsc_PassesOnTargetOrRatio_AndCountsRoll()
        {
            // On a target is a pass: 27 of 40 (ratio 0.68), and 20 of 25 (0.8).
            var vsc = CalculationResults.GetInstance(CalculationType.VSC);
            var wins = new List<ComputableEntity> { Win(40, 27), Win(25, 20), Win(30, 20), Win(-1, 20) };
            Assert.Equal(new[] { 1, 1, 0, -1 }, wins.Select(w => vsc.GetResults(w).PassOrFail));
            Assert.Equal("NO", vsc.GetResults(wins[2]).YesOrNoText);
            Assert.Equal(2, vsc.GetResultCounts(wins, 1, false));
            // Self test: the proposed value alone against 27.
            Assert.Equal(1, vsc.GetResultCounts(wins, 1, true));
        }

        [Fact]
        public void BreVsc_ARoomCountsAWindowTheProposalBlocksFully()
        {
            // A window whose proposed VSC is 0 fails on its own; the room mean takes it with the other window.
            var room = NewRoom();
            room.Windows.Add(Win(30, 29));
            room.Windows.Add(Win(25, 0));
            var result = CalculationResults.GetInstance(CalculationType.VSC).GetResults(room);
            Assert.Equal(14.5, result.Proposed, 6);
            Assert.Equal(0, result.PassOrFail);
        }

        [Fact]
        public void Breeam_DailyIlluminanceRowAndCredit()
        {
            var di = Crit<DIBREEAMCriterion>(CalculationType.DI, Regulations.BREEAM);
            var rows = new ClimateCriterion { PropertyType = "healthcare", SpaceType = "Staff Area" };
            rows.IsSelected = true; Assert.Equal(2000, di.GetCriterion(rows).TargetHours);
            rows.IsSelected = false; rows.TargetHours = 2650; Assert.Equal(2, di.GetCriterion(rows).CreditForAreaToComply);
            Assert.Equal(DIBREEAMCriterion.DefaultPropertyType, di.GetCriterion(new ClimateCriterion { PropertyType = "Unknown", SpaceType = "x", IsSelected = true }).PropertyType);

            var room = NewRoom("Kitchen");
            di.SetRoomCriterion(room);
            room.DaylightAutonomyResults[0] = 3500; room.DaylightAutonomyResults[2] = 3500;
            var res = CalculationResults.GetInstance(CalculationType.DI, Regulations.BREEAM);
            Assert.Equal(1, res.GetResults(room).PassOrFail);
            room.DaylightAutonomyResults[2] = 3000; // WLP hours short of 3450
            Assert.Equal(0, res.GetResults(room).PassOrFail);
            // The CSV DI rows print the calculation info the room keeps under its task's type.
            room.CalculationsInfo[CalculationType.DI] = new[] { "date", "6.0.0.8", "CPU" };
            Assert.Equal("6.0.0.8", res.GetResults(room).Version);
        }

        [Fact]
        public void BreeamDi_ARoomIsJudgedByItsSelectedRowWhereTwoRowsShareTheHours()
        {
            // Higher education has a 60 % / 1 credit and an 80 % / 2 credit row, both 2000 h; the 80 % one is selected.
            // The DI report (CsvReport/DefaultReport CreateDI_BREEAM) finds the row again by the hours the room stores;
            // a room of another space type takes its property's Occupied Space rows.
            foreach (var type in new[] { "Lecture Room", ClimateCriterion.DefaultSpaceType })
            {
                var room = NewRoom(type, "Higher Education");
                new DrasaVan.BusinessLayer.RoomBll(false).SetClimateDaylightCriteria(room, CalculationType.DI, Regulations.BREEAM);
                room.DaylightAutonomyResults[0] = room.DaylightAutonomyResults[2] = 2500;
                var rd = Assert.IsType<DIBREEAMResultDetails>(CalculationResults.GetInstance(CalculationType.DI, Regulations.BREEAM).GetResults(room));
                Assert.Equal(new[] { 0.8, 2 }, new[] { rd.AreaToComply, rd.AchievedCredit });
            }
        }

        [Fact]
        public void En17037_LevelsAndUnknownSpace()
        {
            var sda = Crit<SDAEN17037Criterion>(CalculationType.SDA, Regulations.EN17037);
            var level2 = (SDAEN17037Criterion)sda.GetCriterion(new SDAEN17037Criterion { SpaceType = "lit with windows", Level = 2 });
            Assert.Equal(750, level2.TargetLux);
            Assert.Equal(500, level2.TargetLuxMin);
            Assert.Equal(300, sda.GetCriterion(new SDAEN17037Criterion { SpaceType = "Lit With Windows", IsSelected = true, Level = 2 }).TargetLux);
            Assert.Throws<Exception>(() => sda.GetCriterion(new SDAEN17037Criterion { SpaceType = "Cellar", Level = 0 }));

            var room = NewRoom();
            sda.SetRoomCriterion(room);
            Assert.Equal(new[] { 300, 100, 0.5, 0, 16 }, room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SDA].Result);
        }

        [Fact]
        public void LeedAse_LitShareAtMostTenPercentPasses()
        {
            var ase = CalculationResults.GetInstance(CalculationType.ASE, Regulations.LEED);
            var room = NewRoom(size: 10);
            Crit<ASELEEDCriterion>(CalculationType.ASE, Regulations.LEED).SetRoomCriterion(room);
            room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[] { 20, 10 });
            Assert.Equal(1, ase.GetResults(room).PassOrFail);
            room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[] { 5, 11 });
            Assert.Equal(0, ase.GetResults(room).PassOrFail);
            room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[] { 5, -1 });
            Assert.Equal(-1, ase.GetResults(room).PassOrFail);
            // A room never run reads -1 for its lit areas and its LEED ASE factors: its share is N/R (-1), not 100 %.
            room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[] { -1, -1 });
            room.ClimateCalcFactors[Regulations.LEED][CalculationType.ASE] = new DoubleArrayWrapper(new double[] { -1, -1, -1 });
            Assert.Equal(-1, ((ASEResultDetails)ase.GetResults(room)).AsePrPercent);
        }

        [Fact]
        public void BreeamAse_LitShareIsTakenOfTheGridInsideThePerimeterOffset()
        {
            // A BREEAM ASE run grids the 5 x 5 m room 0.5 m in from its walls: eight points of 2 m2 (16 m2). One sees
            // 1200 lux for 300 of 300 hours, so 2 of the 16 m2 get ASE: 12.5 %, over the 10 % allowed.
            var room = NewRoom(size: 5);
            room.AreaGridPoints = Enumerable.Range(0, 8).Select(i => new GridPoint(new LightVector(1 + i % 4, 1 + i / 4 * 3, 0), new LightVector(0, 0, 1), null) { Area = 2 }).ToList();
            room.LitAreas[CalculationType.ASE] = new DoubleArrayWrapper(new double[] { -1, -1 });
            new DrasaVan.BusinessLayer.RoomBll(false).SetClimateDaylightCriteria(room, CalculationType.ASE, Regulations.BREEAM);
            var post = DrasaVan.BusinessLayer.CBDM.CBDMPostProcess.GetInstance(CalculationType.ASE, Regulations.BREEAM);
            post.SetTragetsBy(room, 300);
            for (int g = 0; g < 8; g++)
            {
                double[] achieved = null;
                for (int h = 0; h < 300; h++) post.UpdateAchievedTargets(g == 0 ? 1200 : 200, ref achieved);
                room.AreaGridPoints[g].Results = achieved;
            }
            post.ProcessResults(room, GROUPS.PROPOSED, Tuple.Create(false, 0.5));
            var rd = Assert.IsType<ASEResultDetails>(CalculationResults.GetInstance(CalculationType.ASE, Regulations.BREEAM).GetResults(room));
            Assert.Equal(2, rd.LitAreaPr, 6);
            Assert.Equal(16, rd.CalculationArea, 6);
            Assert.Equal(0, rd.PassOrFail);
        }

        [Fact]
        public void EfaSda_HalfTheAreaPasses()
        {
            var efa = CalculationResults.GetInstance(CalculationType.SDA, Regulations.EFA);
            var room = NewRoom();
            Crit<SDAEFACriterion>(CalculationType.SDA, Regulations.EFA).SetRoomCriterion(room);
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 0, 0, 0, 0, 8, 0 });
            Assert.Equal(1, efa.GetResults(room).PassOrFail);
            room.LitAreas[CalculationType.SDA].Result[4] = 7.9;
            Assert.Equal(0, efa.GetResults(room).PassOrFail);
        }

        [Fact]
        public void En17037AndLeedSda_ANotRunRoomsCreditTextReadsNotRun()
        {
            // The default EN 17037 and LEED sDA sheets (DefaultReport.CreateSDA_EN / CreateSDA_LEED), the CSV report and Belrilin's
            // CSV print AchievedCreditText; a room whose sDA lit areas are -1 was never run and reads "N/R" as the base and EFA texts
            // do (not NO, nor LEED's 0 credits), a run room keeps its text.
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 300, 100, 0.5, 0, 16 });
            room.ClimateCalcFactors[Regulations.BS_EN17037] = new Dictionary<CalculationType, DoubleArrayWrapper> { { CalculationType.SDA, new DoubleArrayWrapper(new double[] { 300, 50, 16 }) } };
            room.ClimateCalcFactors[Regulations.LEED][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 300, 0.5, 16 });
            var results = new[] { CalculationResults.GetInstance(CalculationType.SDA, Regulations.EN17037), CalculationResults.GetInstance(CalculationType.SDA, Regulations.BS_EN17037),
                CalculationResults.GetInstance(CalculationType.SDALEED, Regulations.LEED) };
            string[] Texts() => results.Select(r => ((SDAResultDetails)r.GetResults(room)).AchievedCreditText).ToArray();
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { -1, -1, -1, -1, -1, -1 });
            Assert.Equal(new[] { "N/R", "N/R", "N/R" }, Texts());
            // EN 17037's targets met exactly (300 lux over 8 of 16 m2, 100 lux over 15.2, 95 %) pass.
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 0, 8, 15.2, 0, 0, 0 });
            Assert.Equal(new[] { "YES", "NO" }, Texts().Take(2));
            // 100 lux over 15.1 m2 (94 %) misses the minimum target: NO though the 300 lux target is met.
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 0, 8, 15.1, 0, 0, 0 });
            Assert.Equal("NO", Texts()[0]);
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 0, 0, 0, 0, 0, 0 });
            Assert.Equal("0", Texts()[2]);
        }

        [Fact]
        public void SdaAndDfRunsClearOnlyTheirOwnRegulationsLitArea()
        {
            // Preparing a run (WriteResultsRoomBase.ClearResultsRoom: RoomBll.ClearResult, then the rooms are written back)
            // clears the lit area of the regulation run; another regulation's result, in its own slots, still reads as run.
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 300, 100, 0.5, 0, 16 });
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { -1, 16, 16, -1, -1, 8, -1, -1 });
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 8, 8, 4, 4, 0, 0, 0, 0, 16, 2 });
            new DrasaVan.BusinessLayer.RoomBll(false).ClearResult(new List<Room> { room }, CalculationType.SDA, GROUPS.PROPOSED, Regulations.BS_EN17037, true, false);
            new DrasaVan.BusinessLayer.RoomBll(false).ClearResult(new List<Room> { room }, CalculationType.DF, GROUPS.PROPOSED, Regulations.EN17037, true, false);
            Assert.Equal("YES", ((SDAResultDetails)CalculationResults.GetInstance(CalculationType.SDA, Regulations.EN17037).GetResults(room)).AchievedCreditText);
            Assert.Equal(-1, room.LitAreas[CalculationType.SDA].Result[5]);
            Assert.Equal(new double[] { 8, 8, 4, -1 }, room.LitAreas[CalculationType.DF].Result.Take(4));
        }

        [Fact]
        public void SdaAndDfRunsClearTheMinimumTargetsLitAreaToo()
        {
            // The EN 17037 sDA and DF post-processes and BREEAM's sDA write the lit area over the minimum target beside the
            // lit area over the target, and the DF ones the minimum DF beside the average (and the median DF, whatever the
            // group), and the sDA ones the median lux into the daylight autonomy results (EN 17037 4, BREEAM 18), where DI
            // writes its WLP hours (2) beside its lux hours (0). Preparing their run clears both: a room whose run then fails
            // reads N/R for both, not the earlier run's minimum share, minimum or median DF, median lux or WLP hours (label,
            // CSV) beside an N/R.
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 300, 100, 0.5, 0, 16 });
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { -1, 16, 15, -1, -1, -1, 12, 10 });
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { -1, -1, 8, 8, -1, -1, 6, 6, 16, 2 });
            room.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 1, 1 }) };
            room.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 2, 2, 1.5 }) };
            room.DaylightAutonomyResults[2] = 2600; room.DaylightAutonomyResults[4] = 250; room.DaylightAutonomyResults[18] = 230;
            var bll = new DrasaVan.BusinessLayer.RoomBll(false);
            bll.ClearResult(new List<Room> { room }, CalculationType.SDA, GROUPS.PROPOSED, Regulations.EN17037, true, false);
            bll.ClearResult(new List<Room> { room }, CalculationType.SDA, GROUPS.PROPOSED, Regulations.BREEAM, true, false);
            bll.ClearResult(new List<Room> { room }, CalculationType.DF, GROUPS.BOTH, Regulations.EN17037, true, false);
            bll.ClearResult(new List<Room> { room }, CalculationType.DI, GROUPS.EXISTING, Regulations.BREEAM, true, false);
            Assert.Equal(-1, ((SDAEN17037ResultDetails)CalculationResults.GetInstance(CalculationType.SDA, Regulations.EN17037).GetResults(room)).PercentOfMinAreaPr);
            Assert.Equal(new double[] { -1, -1, -1 }, new[] { 2, 4, 18 }.Select(i => room.DaylightAutonomyResults[i]));
            Assert.Equal(new double[] { -1, -1 }, room.LitAreas[CalculationType.SDA].Result.Skip(6));
            Assert.Equal(new double[] { -1, -1 }, room.LitAreas[CalculationType.DF].Result.Skip(6).Take(2));
            Assert.Equal(new double[] { -1, -1 }, room.MinDaylightFactor[Regulations.EN17037].Result);
            Assert.Equal(new double[] { -1, -1, -1 }, room.AverageDaylightFactor[Regulations.EN17037].Result);
        }

        [Fact]
        public void SelfTestUdiPointInTimeAndGlareRunsClearTheirResult()
        {
            // A self test runs PROPOSED alone. Preparing its UDI, point-in-time or glare run (WriteResultsRoomBase.ClearResultsRoom)
            // clears the result these keep in slot 0 whatever the group, as a run of both groups does (and UDI's share below the
            // target beside it); its view self test the horizontal angle shares and the proposed shares: a room whose trace then
            // fails reads N/R, not the earlier run's result.
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.EFA][CalculationType.UDI] = new DoubleArrayWrapper(new double[] { 100, 3000, 2000, 16 });
            room.LitAreas[CalculationType.UDI] = new DoubleArrayWrapper(new double[] { 0.8, 0.5, 2000, 0.1 });
            room.LitAreas[CalculationType.PointInTime] = new DoubleArrayWrapper(new double[] { 12, 300 });
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SGA] = new DoubleArrayWrapper(new double[] { 0.4, 0.05 });
            room.LitAreas[CalculationType.SGA] = new DoubleArrayWrapper(new double[] { 0.02, 0.3, 2000, 8 });
            room.LitAreas[CalculationType.View] = new DoubleArrayWrapper(Enumerable.Range(1, 21).Select(i => i / 100.0).ToArray());
            foreach (var (type, reg) in new[] { (CalculationType.UDI, Regulations.EFA), (CalculationType.PointInTime, Regulations.NONE), (CalculationType.SGA, Regulations.EN17037), (CalculationType.View, Regulations.EN17037) })
                new DrasaVan.BusinessLayer.RoomBll(false).ClearResult(new List<Room> { room }, type, GROUPS.PROPOSED, reg, true, false);
            var udi = (UDIEFAResultDetails)CalculationResults.GetInstance(CalculationType.UDI, Regulations.EFA).GetResults(room);
            Assert.Equal(new double[] { -1, -1 }, new double[] { udi.PassOrFail, udi.SpacePercentBelowTargetUDIa });
            Assert.Equal(-1, ((PointInTimeResultsDetails)CalculationResults.GetInstance(CalculationType.PointInTime).GetResults(room)).LitAreaPr);
            Assert.Equal(-1, ((SGAResultDetails)CalculationResults.GetInstance(CalculationType.SGA, Regulations.EN17037).GetResults(room)).Proposed);
            var view = CalculationResults.GetInstance(CalculationType.View);
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, new Text().GetTransparentProxy());
            Assert.Equal("View HZA: Min:N/R Mid:N/R Max:N/R|OD: Min:N/R Mid:N/R Max:N/R|LS: Ground:N/R Landscape:N/R Sky:N/R|", view.GetResultLabel(room, new LabelDetails { proposed = true }));
        }

        [Fact]
        public void ExistingUdiAndGlareRunsClearTheValueBesideTheirResult()
        {
            // The UDI and glare post-processes write the minimum UDI and the mean DGP beside the result whatever the group
            // (slot 1). Preparing a run of the existing group alone cleared the result but not these (slot 1 is the proposed
            // group's): a room whose run then fails read the earlier run's Min UDI and Avg DGP beside N/R (CSV, Excel).
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.EFA][CalculationType.UDI] = new DoubleArrayWrapper(new double[] { 100, 3000, 2000, 16 });
            room.LitAreas[CalculationType.UDI] = new DoubleArrayWrapper(new double[] { 0.8, 0.5, 2000, 0.1 });
            room.ClimateCalcFactors[Regulations.EN17037][CalculationType.SGA] = new DoubleArrayWrapper(new double[] { 0.4, 0.05 });
            room.LitAreas[CalculationType.SGA] = new DoubleArrayWrapper(new double[] { 0.02, 0.3, 2000, 8 });
            foreach (var (type, reg) in new[] { (CalculationType.UDI, Regulations.EFA), (CalculationType.SGA, Regulations.EN17037) })
                new DrasaVan.BusinessLayer.RoomBll(false).ClearResult(new List<Room> { room }, type, GROUPS.EXISTING, reg, true, false);
            Assert.Equal(-1, ((UDIEFAResultDetails)CalculationResults.GetInstance(CalculationType.UDI, Regulations.EFA).GetResults(room)).MinUDIaEFA);
            Assert.Equal(-1, ((SGAResultDetails)CalculationResults.GetInstance(CalculationType.SGA, Regulations.EN17037).GetResults(room)).AvgDGPs);
        }

        [Fact]
        public void En17037Df_RooflitRoomNeedsItsAreaShare()
        {
            // The DF EN 17037 report sheet (DefaultReport.CreateDF) reads each room through these results.
            var df = CalculationResults.GetInstance(CalculationType.DF, Regulations.EN17037);
            var room = NewRoom(size: 10);
            Crit<DFEN17037Criterion>(CalculationType.DF, Regulations.EN17037).SetRoomCriterion(room);
            room.Windows.Add(new Window { Face = new Face(new List<Point3D>()) { Normal = new Vector(0, 0, 1) } });
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 0, 0, 50, 50, 0, 0, 100, 100 });
            room.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 2, 2, 2 }) };
            room.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 1, 1 }) };
            // A rooflit room takes the "Lit With Rooflights" row: the target over 95 % of the plane, met exactly here.
            Assert.Equal(0, df.GetResults(room).PassOrFail);
            room.LitAreas[CalculationType.DF].Result[3] = 95;
            Assert.Equal(1, df.GetResults(room).PassOrFail);
        }

        [Fact]
        public void En17037DfLabel_AFailingRoomsAreaLinesAreMarkedWithTheMedianHidden()
        {
            // TextBll's DF label under EN 17037 with the label dialog's median box unticked: a side-lit room
            // with half its plane over the minimum target (95 % needed) fails, and its area lines are marked,
            // as the BS EN 17037 DF and the sDA labels mark theirs.
            var df = CalculationResults.GetInstance(CalculationType.DF, Regulations.EN17037);
            var room = NewRoom();
            Crit<DFEN17037Criterion>(CalculationType.DF, Regulations.EN17037).SetRoomCriterion(room);
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 0, 0, 16, 16, 0, 0, 8, 8 });
            room.AverageDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 2, 2, 2 }) };
            room.MinDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.EN17037] = new DoubleArrayWrapper(new double[] { 1, 1 }) };
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(df, new Text().GetTransparentProxy());
            Assert.Equal("[DF % of Area: 100 %|DF % of Area Min: 50 %|]",
                df.GetResultLabel(room, new LabelDetails { proposed = true, showFailures = true, showDFSDAMedian = false }));
        }

        [Fact]
        public void BreeamDf_RoomDepthFallsBackToTheLastWindow()
        {
            // The DF BREEAM report sheet (CsvReport.CreateDF_BREEAM) reads each room through these results.
            var df = CalculationResults.GetInstance(CalculationType.DF, Regulations.BREEAM);
            var room = NewRoom(property: "School");
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 8, 8, 0, 0, 0, 0, 0, 0, 16, 2 });
            room.AverageDaylightFactor = room.MinDaylightFactor = room.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.BREEAM] = new DoubleArrayWrapper(new double[] { 0.02, 0.02 }) };
            // The first window's inward ray misses the floor (width 0); only the last one measures the room.
            foreach (var x in new[] { 10.0, 1.5 })
                room.Windows.Add(new Window { Face = new Face(new List<Point3D> { new Point3D(x, -0.1, 0), new Point3D(x + 1, -0.1, 0), new Point3D(x + 1, -0.1, 2), new Point3D(x, -0.1, 2) }) { Normal = new Vector(0, -1, 0) } });
            var rd = Assert.IsType<DFResultDetails>(df.GetResults(room));
            Assert.Equal(new[] { 4.0, 4.0 }, new[] { rd.RoomWidth, rd.RoomDepth }.Select(v => Math.Round(v, 6)));
        }

        [Fact]
        public void BreeamDf_ARoomSavedBefore1230MeasuresItsWindowHeadFromTheFloor()
        {
            // A drawing saved before 1.2.3.0 keeps the room face at its ROL working plane (0.85 above the floor); the
            // limiting depth 2WH / ((W + H)(1 - R)) takes the window head above the floor, as for the same room after its
            // update: W 4, H 2.1, R 0.5 give 5.51 (the head measured from the face, 1.25, gave 3.81 and failed the 4 m depth).
            var df = CalculationResults.GetInstance(CalculationType.DF, Regulations.BREEAM);
            var room = NewRoom(property: "School");
            room.FileVersion = "1.2.2.0";
            room.Face = new Face(new List<Point3D> { new Point3D(0, 0, 0.85), new Point3D(4, 0, 0.85), new Point3D(4, 4, 0.85), new Point3D(0, 4, 0.85) }) { Elevation = 0.85 };
            room.Face.CalculateArea();
            room.WorkingPlaneHeights[CalculationType.ROL] = room.WorkingPlaneHeights[CalculationType.DD] = 0.85;
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 8, 8, 0, 0, 0, 0, 0, 0, 16, 2 });
            room.AverageDaylightFactor = room.MinDaylightFactor = room.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.BREEAM] = new DoubleArrayWrapper(new double[] { 0.02, 0.02 }) };
            room.Windows.Add(new Window { Face = new Face(new List<Point3D> { new Point3D(1.5, -0.1, 0.5), new Point3D(2.5, -0.1, 0.5), new Point3D(2.5, -0.1, 2.1), new Point3D(1.5, -0.1, 2.1) }) { Normal = new Vector(0, -1, 0) } });
            var rd = Assert.IsType<DFResultDetails>(df.GetResults(room));
            Assert.Equal((2.1, 5.51, true), (Math.Round(rd.WindowHeadHeight, 6), Math.Round(rd.MaxRoomDepth, 2), rd.MeetsRoomDepth));
        }

        [Fact]
        public void DdSelfTest_ARoomWithNoDdResultIsNeitherPassNorFail()
        {
            // The Belrilin CSV report writes the DD self-test verdict of every room; a room the DD run never reached has
            // no lit area and reads "N/A", as a room with no proposed result does, not "NO".
            var dd = CalculationResults.GetInstance(CalculationType.DD, Regulations.TALDETECEnhance2011Form1);
            var room = NewRoom();
            Assert.Equal("N/A", dd.GetSelftestResults(room).YesOrNoText);
        }

        [Fact]
        public void DdLabel_ExistingOnlyIsMarkedAgainstThePassTarget()
        {
            // TextBll's DD room label with only existing results shown: a project whose DD pass target is 50 % (its
            // P/E ratio target stays 0.8) does not mark a room with 62.5 % of its plane lit, as the existing group's
            // solid colour and the proposed-only label judge a share of the plane against the pass target.
            var crit = Crit<DDBRECriterion>(CalculationType.DD, Regulations.BRE);
            var passTarget = crit.PassTarget;
            crit.PassTarget = 0.5;
            try
            {
                var dd = CalculationResults.GetInstance(CalculationType.DD, Regulations.TALDETECEnhance2011Form1);
                typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dd, new Text().GetTransparentProxy());
                var room = NewRoom();
                room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[] { 10, 10 });
                Assert.Equal("DD: 62.50 %|", dd.GetResultLabel(room, new LabelDetails { existing = true, showFailures = true }));
            }
            finally { crit.PassTarget = passTarget; }
        }

        [Fact]
        public void DdLabel_ProposedOnlyIsMarkedAsTheSelfTestJudges()
        {
            // TextBll's DD room label with only proposed results shown: 12.79 of 16 m2 lit reads 80 % and the CSV report's
            // self-test passes it on the share rounded to the calculation precision; it is not marked.
            var dd = CalculationResults.GetInstance(CalculationType.DD, Regulations.TALDETECEnhance2011Form1);
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dd, new Text().GetTransparentProxy());
            var room = NewRoom();
            room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[] { -1, 12.79 });
            Assert.Equal("YES", dd.GetSelftestResults(room).YesOrNoText);
            Assert.Equal("DD: 80 %|", dd.GetResultLabel(room, new LabelDetails { proposed = true, showFailures = true }));
        }

        [Fact]
        public void VscLabel_ExistingOnlyIsMarkedOnTheRoundedValue()
        {
            // TextBll's VSC window label with only existing results shown: an existing VSC of 26.996 reads 27.00 and
            // is not marked, as the existing group's solid colour and the proposed-only label judge values rounded to
            // the calculation precision against the 27 target.
            var vsc = CalculationResults.GetInstance(CalculationType.VSC);
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vsc, new Text().GetTransparentProxy());
            Assert.Equal("VSC: 27.00|", vsc.GetResultLabel(Win(26.996, 26.996), new LabelDetails { existing = true, showFailures = true }));
        }

        [Fact]
        public void BreeamDf_AnAdfOnItsTargetPasses()
        {
            // CsvReport.CreateDF_BREEAM prints ADF, target and verdict; slot 9 holds the row's target ADF in percent (here 1.8).
            var df = CalculationResults.GetInstance(CalculationType.DF, Regulations.BREEAM);
            var room = NewRoom(property: "School");
            room.LitAreas[CalculationType.DF] = new DoubleArrayWrapper(new double[] { 8, 8, 0, 0, 0, 0, 0, 0, 16, 1.8 });
            room.AverageDaylightFactor = room.MinDaylightFactor = room.MaxDaylightFactor = new Dictionary<Regulations, DoubleArrayWrapper> { [Regulations.BREEAM] = new DoubleArrayWrapper(new double[] { 0.018, 0.018 }) };
            Assert.Equal(1, df.GetResults(room).PassOrFail);
            // The room's label after the run (TextBll) gives its proposed ADF.
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(df, new Text().GetTransparentProxy());
            Assert.Equal("DF ADF: 1.80 %|", df.GetResultLabel(room, new LabelDetails { proposed = true }));
        }

        [Fact]
        public void Adf_SummaryBandsTakeASumOnTheirLimit()
        {
            // The Qualavik ADF building summary (CreateAdfBuildingSummary) counts failing rooms in bands of the required ADF.
            var adf = CalculationResults.GetInstance(CalculationType.ADF, Regulations.RECOMMENDATION, "meter");
            var room = NewRoom(); // required ADF 1.5
            room.Windows.Add(new Window { AdfPr = 0.7 });
            room.Windows.Add(new Window { AdfPr = 0.5 });
            var rooms = new List<ComputableEntity> { room };
            // 1.2 is 0.8 x 1.5: marginal (0.8 to 1), not border (0.6 to 0.8).
            Assert.Equal(new[] { 1, 0 }, new[] { adf.GetFailuresCount(rooms, 0.8, 1), adf.GetFailuresCount(rooms, 0.6, 0.8) });
        }

        [Fact]
        public void RegisterSettings_AutoCadKeepsTheFloorHeightToleranceItSaved()
        {
            // The register settings pane sets the tolerance and calls Update; register by model reads it on the next start.
            RegisterSettings.FilePath = Path.Combine(Path.GetTempPath(), "DrasaVanTests-" + Guid.NewGuid() + ".xml");
            RegisterSettings.Instance = null;
            RegisterSettings.Instance.FloorHeightTolerance = 1.7;
            RegisterSettings.Update();
            RegisterSettings.Instance = null;
            Assert.Equal(1.7, RegisterSettings.Instance.FloorHeightTolerance);
        }

        [Fact]
        public void Adf_ARoomGetsItsWindowsAdfUnderEachMethodTheSettingsStore()
        {
            // A room's ADF after a run (labels, reports) under the settings dialog's two choices: TALDETEC, where VSC 40
            // is a 90 degree clear-sky angle (1.6 m2 glazed x 0.7 x maintenance (1 - loss 0.5) x 90 / (72 m2 x 0.75) = 0.93),
            // and split flux (1.92 with maintenance 1, so 0.96).
            var adf = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BRE, "meter");
            var room = NewRoom(); // 4 x 4 m, 2.5 m high
            room.FileVersion = "1.5.0.0"; // its floor at its face, as the data layers store rooms now
            var face = new Face(new List<Point3D> { new Point3D(1, 0, 1), new Point3D(3, 0, 1), new Point3D(3, 0, 2), new Point3D(1, 0, 2) }) { Normal = new Vector(0, -1, 0) };
            room.Windows.Add(new Window { Room = room, Face = face, Area = 2, GlazingTransmitance = 0.7, FileVersion = "1.5.0.0", DaylightLoss = 0.5, SkyComponents = new double[] { 0, 0, 0, 0, 0, 0, 40, 40 } });
            var calc = Settings.Instance.ConfigSection.Calculation;
            var stored = calc.ADFCalcMethod;
            try
            {
                calc.ADFCalcMethod = ADFCalculationMethod.SELLARIOCalculations;
                var taldetec = ((ADFResultDetails)adf.GetResults(room)).RoomADFProposed;
                calc.ADFCalcMethod = ADFCalculationMethod.Brirolia;
                Assert.Equal((0.93, 0.96), (taldetec, ((ADFResultDetails)adf.GetResults(room)).RoomADFProposed));
            }
            finally { calc.ADFCalcMethod = stored; }
        }

        [Fact]
        public void Adf_SplitFlux_ARoomSavedBefore1230CountsTheGlazingBelowItsWorkingPlane()
        {
            // A drawing saved before 1.2.3.0 keeps the room face at its working plane (ROL height, WrapRoom slot 15);
            // the report export's split-flux ADF measures its windows from the floor.
            var adf = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BRE, "meter");
            var room = NewRoom();
            room.FileVersion = "1.2.2.0";
            room.WorkingPlaneHeights[CalculationType.ROL] = room.Face.Elevation = 0.85;
            var face = new Face(new List<Point3D> { new Point3D(1, 0, 0.5), new Point3D(3, 0, 0.5), new Point3D(3, 0, 1.5), new Point3D(1, 0, 1.5) }) { Normal = new Vector(0, -1, 0) };
            room.Windows.Add(new Window { Room = room, Face = face, Area = 2, BelowArea = 0.7, GlazingTransmitance = 0.7, BelowCenter = new Point3D(2, 0, 0.675),
                UpperCenter = new Point3D(2, 0, 1.175), SkyComponents = new double[] { 0, 0, 0, 0, 40, 40, 40, 40 } });
            var calc = Settings.Instance.ConfigSection.Calculation;
            var stored = calc.ADFCalcMethod;
            try
            {
                calc.ADFCalcMethod = ADFCalculationMethod.Brirolia;
                adf.GetResults(room);
                // The upper and the below part, each centre measured from the floor (0.85 below the face): walls 12 m long
                // off the window's wall, 2.5 m high, ceiling/floor 16 m2, R 0.5 over 72 m2, SC 40 (over the sky's 39.62: no
                // boost). Below (centre 0.675, glazed 0.56): Rcw = (11.2 + 0.5 x 21.9) / 37.9, Rfw = (4.8 + 0.5 x 8.1) / 24.1,
                // ADF = 0.56 x 0.7 x (Rfw Rcw 40 / 24.1 + (Rfw Rcw 40 Rfw + 5 Rcw) / 36) = 0.2058; upper (centre 1.175, glazed
                // 1.04, walls 14.1 below and 15.9 above): 1.04 x 0.7 x (40 / 30.1 + (40 Rfw + 5 Rcw) / 36) = 1.3466, with
                // Rcw = (11.2 + 0.5 x 15.9) / 31.9, Rfw = (4.8 + 0.5 x 14.1) / 30.1. The sum is 1.5524 (the upper part measured from
                // the working plane instead gave 2.0017, and the same room after its update to the floor gives 1.5524).
                Assert.Equal((1.5524, 1.5524), (Math.Round(room.Windows[0].AdfEx, 4), Math.Round(room.Windows[0].AdfPr, 4)));
                // A whole window 1 to 2 m above the floor: its centre 1.5 m up, as in a room saved now (1.92, not the
                // 2.43 of a centre 0.65 m above the working plane).
                room.Windows[0] = new Window { Room = room, Face = new Face(new List<Point3D> { new Point3D(1, 0, 1), new Point3D(3, 0, 1), new Point3D(3, 0, 2), new Point3D(1, 0, 2) }) { Normal = new Vector(0, -1, 0) },
                    Area = 2, GlazingTransmitance = 0.7, SkyComponents = new double[] { 0, 0, 0, 0, 0, 0, 40, 40 } };
                adf.GetResults(room);
                Assert.Equal(1.92, room.Windows[0].AdfPr, 2);
            }
            finally { calc.ADFCalcMethod = stored; }
        }

        [Fact]
        public void En17037Se_FourHoursRateHigh()
        {
            // The SE report sheet (DefaultReport.CreateSE) counts the rooms' ratings; minutes as the room keeps them.
            var room = NewRoom();
            room.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new double[] { 180, 240 });
            var rd = Assert.IsType<SEResultDetails>(CalculationResults.GetInstance(CalculationType.SE).GetResults(room));
            Assert.Equal(new[] { "Medium", "High" }, new[] { rd.ExistingRating, rd.ProposedRating });
        }

        [Fact]
        public void SeRoomRun_PutsTheRoomsSunMinutesInItsSeSlotsAndKeepsItsApsh()
        {
            // An SE task runs on the rooms GetSE sends; RayAPSHCalc.CalcRoom ends each room with the helper's
            // SetRoomResults over the sun dots its windows saw (one a minute on the SE test day).
            var room = NewRoom();
            room.SunlightSummer = new[] { 30f, 28f };
            room.SunlightWinter = new[] { 6f, 5f };
            room.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new double[] { -1, -1 });
            var dots = Enumerable.Range(0, 150).Select(i => new SunDot { Season = "SummerDot", weightSummer = 1f }).ToList();
            new SECalcHelper(null).SetRoomResults(dots, room, GROUPS.EXISTING);
            // The SE sheet reads 2.5 hours for the room; its APSH stays as the APSH run left it.
            Assert.Equal(2.5, Assert.IsType<SEResultDetails>(CalculationResults.GetInstance(CalculationType.SE).GetResults(room)).ExistingHours);
            Assert.Equal(36, room.SunlightAnnualEx);
        }

        [Fact]
        public void View_ExistingLabelReadsTheEngineOddSlots()
        {
            // The room label written back after a View run; the engine keeps existing shares at odd slots 3 to 13.
            var room = NewRoom();
            room.LitAreas[CalculationType.View] = new DoubleArrayWrapper(Enumerable.Range(0, 21).Select(i => i / 100.0).ToArray());
            var view = CalculationResults.GetInstance(CalculationType.View);
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, new Text().GetTransparentProxy());
            Assert.Equal("View HZA: Min:0 % Mid:1 % Max:2 %|OD: Min:9 % Mid:11 % Max:13 %|LS: Ground:7 % Landscape:5 % Sky:3 %|",
                view.GetResultLabel(room, new LabelDetails { existing = true }));
        }

        [Fact]
        public void Rol_LabelNamesRolAndWeighsTheLostZones()
        {
            // TextBll's label after a ROL run: a 4 x 4 m room lit whole, 4 m2 left lit. In sq ft (quarter 43.06):
            // first and second zones lost whole, the remainder folded into the second (half or less lit): 43.06 + 86.11 / 2.
            var room = NewRoom();
            room.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[] { 16, 4 });
            var rol = CalculationResults.GetInstance(CalculationType.ROL);
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rol, new Text().GetTransparentProxy());
            Assert.Equal("ROL Ex: 100 %|ROL Pr: 25 %|EFZ: 86.11 sq ft|", rol.GetResultLabel(room, new LabelDetails { existing = true, proposed = true }));
        }

        [Fact]
        public void View_RoomDepthIsMeasuredFromAWallWindowWhenARoofLightComesFirst()
        {
            // The CSV View report's Room Depth column (CsvReport.CreateView); a roof light has no depth (Room.GetRoomDepth).
            var room = NewRoom(); // 4 x 4 m
            room.LitAreas[CalculationType.View] = new DoubleArrayWrapper(new double[21]);
            room.Windows.Add(new Window { Face = new Face(new List<Point3D> { new Point3D(1, 1, 2.5), new Point3D(2, 1, 2.5), new Point3D(2, 2, 2.5), new Point3D(1, 2, 2.5) }) { Normal = new Vector(0, 0, 1) } });
            room.Windows.Add(new Window { Face = new Face(new List<Point3D> { new Point3D(1, -0.1, 1), new Point3D(3, -0.1, 1), new Point3D(3, -0.1, 2), new Point3D(1, -0.1, 2) }) { Normal = new Vector(0, -1, 0) } });
            var rd = Assert.IsType<ViewResultDetails>(CalculationResults.GetInstance(CalculationType.View).GetResults(room));
            Assert.Equal(4.0, Math.Round(rd.RoomDepth, 6));
        }

        [Fact]
        public void PartO_UnitsGroupByFlatElseByBuilding()
        {
            var partO = Crit<PartOCriterion>(CalculationType.PartO, Regulations.PartO);
            Assert.Equal(11, partO.Criteria.Single(c => c.FacadeOrientation == "South" && c.RiskLocation == "High" && !c.WithCrossVentilation).TargetPercentMaxAreaOfGlazing);

            partO.LoadDefaultUnitInfo(new List<Room> { NewRoom(desc: "Flat 1"), NewRoom(desc: "flat 1", size: 3), NewRoom(desc: "Flat 2") });
            Assert.Equal(new[] { "Flat 1:25", "Flat 2:16" }, partO.UnitInfo.Select(u => u.UnitName + ":" + u.UnitArea));
            partO.LoadDefaultUnitInfo(new List<Room> { NewRoom(desc: "Flat 1"), NewRoom(building: "B2") });
            Assert.Equal(new[] { "B1", "B2" }, partO.UnitInfo.Select(u => u.UnitName));
        }

        [Fact]
        public void PartO_CrossVentilatedWestTakesTheTighterLimitsAtHighRisk()
        {
            var partO = Crit<PartOCriterion>(CalculationType.PartO, Regulations.PartO);
            var west = partO.Criteria.Where(c => c.FacadeOrientation == "West" && c.WithCrossVentilation)
                .ToDictionary(c => c.RiskLocation, c => (c.TargetPercentMaxAreaOfGlazing, c.TargetPercentMaxAreaOfGlazingInMostGazedRoom));
            Assert.Equal((11d, 22d), west["High"]);
            Assert.Equal((18d, 37d), west["Moderate"]);
        }

        [Fact]
        public void RolDfLegend_IsBuiltByItsResultsClass()
        {
            // WriteResultsROL asks the legend of a ROLDF room; the "{calcType}Results" lookup found no class.
            var legend = new LegendSettings().GetCalcTypeLegend(CalculationType.ROLDF);
            Assert.Equal(CalculationType.ROLDF, legend.CalculationType);
            Assert.Equal(0.2, legend.LegendValues.MinMaxRanges[0].Max);
        }

        [Fact]
        public void PassFailLegend_NamesItsBands()
        {
            // Pass/fail mode as LegendSettings hands it to the room/facade legends.
            var s = new LegendSettings();
            s.PassFailSourceColors.LoadDefault();
            var legend = s.GetCalcTypeLegend(CalculationType.VSC);
            legend.CreatePassFailLegendColors(s.PassFailSourceColors);
            var mode = LegendMode.PassFail;
            var info = legend.GetActiveLegendColors(mode);
            info.InitializeLegendResults(mode, GROUPS.PROPOSED);
            Assert.Equal(new[] { "Fail", "Nearly Pass", "Pass" }, info.LegendResults.Select(r => r.Key));
        }

        [Fact]
        public void GradientLegend_OfATypeTheSettingsDoNotHold_HasItsColours()
        {
            // A type the settings hold no legend for gets a fresh default legend, with gradient colours as the stored ones have.
            var s = new LegendSettings();
            s.GradientSourceColorsByColorMode[GradientColorMode.SELLARIOColors] = new GradientColorsSource(GradientColorMode.SELLARIOColors, 1, LegendSettings.defaultMbsColors.ToList());
            var mode = LegendMode.Gradient;
            Assert.NotEmpty(s.GetCalcTypeActiveLegendInfo(CalculationType.VSC, ref mode).Values);
        }

        [Fact]
        public void FailingValueWithALossUnder20Percent_TakesTheFailColour()
        {
            ColourSettings.Instance = new ColourSettings();
            ColourSettings.Instance.LoadDefaults();
            // 20 misses the target 27 but keeps 0.9 of its former value: no loss band, not "Loss (>=40%)".
            Assert.Equal("Fail", ColourSettings.Instance.SolidColours.GetPassGainFailBandColour(20, 0.9, 27).DisplayName);
        }

        class Text : System.Runtime.Remoting.Proxies.RealProxy
        {
            public Text() : base(typeof(DrasaVan.DataAccessLayer.ITextDal)) { }
            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
                object ret = call.MethodName == "get_NewLine" ? "|" : "[" + call.Args[0] + "]";
                return new System.Runtime.Remoting.Messaging.ReturnMessage(ret, null, 0, null, call);
            }
        }

        [Fact]
        public void ApshRoomLabel_MarksWinterAgainstTheWpshTarget()
        {
            // APSHResults' constructor opens the host's facade data layer (a drawing): made bare, its own annual target is 0.
            var apsh = (CalculationResults)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CalculationResults).Assembly.GetType("DrasaVan.BusinessLayer.Results.APSHResults"));
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(apsh, new Text().GetTransparentProxy());
            var room = NewRoom();
            room.SunlightSummer = new float[] { 27, 27 };
            room.SunlightWinter = new float[] { 3, 3 }; // winter 3 fails WPSH's target 5
            var ld = new LabelDetails { existing = true, showFailures = true };
            Assert.Equal("APSH: 30.00 / [3.00]|", apsh.GetResultLabel(room, ld));
        }

        [Fact]
        public void ApshRoomLabel_ProposedOnlyWithPrefixesHidden_ShowsNoPrefix()
        {
            // The label dialog's hide-prefixes box: the proposed-only room label drops its prefix, as the window
            // and existing-only labels do.
            var apsh = (CalculationResults)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CalculationResults).Assembly.GetType("DrasaVan.BusinessLayer.Results.APSHResults"));
            typeof(CalculationResults).GetField("textDal", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(apsh, new Text().GetTransparentProxy());
            var room = NewRoom();
            room.SunlightSummer = new float[] { 27, 27 };
            room.SunlightWinter = new float[] { 3, 3 };
            Assert.Equal("30.00 / 3.00|", apsh.GetResultLabel(room, new LabelDetails { proposed = true, hidePrefixes = true }));
            room.SunlightSummer = new float[] { 22.3f, 22.3f }; // 25.3 a year, held as the float 25.2999992
            Assert.Equal("25.30 / 3.00|", apsh.GetResultLabel(room, new LabelDetails { proposed = true, hidePrefixes = true }));
        }

        [Fact]
        public void AmenitySolid_WithBothGroupsShown_TakesThePassFailColour()
        {
            // SELLARIOLabel: the label dialog's SolidBll.AddAmenitySolid asks for BOTH when existing and proposed are shown.
            var legends = new LegendSettings();
            legends.PassFailSourceColors.LoadDefault();
            LegendSettings.Instance = legends;
            var amenity = new Amenity { Face = NewRoom(size: 10).Face };
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] { 60, 55, 100 });
            Assert.Equal("Pass", SolidResultsFactory.GetInstance(CalculationType.AMENITY, Regulations.NOREG).GetSolidColor(GROUPS.BOTH, amenity, null, LegendMode.PassFail).DisplayName);
            // 49 of 100 m2 lit (under half) keeps 0.82 of the existing 60: the ratio alone passes.
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] { 60, 49, 100 });
            Assert.Equal(1, CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.SELLARIO).GetResultDetails(amenity, false).PassOrFail);
            // An amenity never run reads -1 for both lit areas: its P/E ratio (the reports' ratio cell) is N/A (-1), not 1.
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] { -1, -1, 100 });
            Assert.Equal(-1, CalculationResults.GetInstance(CalculationType.AMENITY, Regulations.SELLARIO).GetResultDetails(amenity, false).Ratio);
            // Not rated before (a negative existing lit area), it takes no colour.
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[] { -1, 55, 100 });
            Assert.Equal("Transparent", SolidResultsFactory.GetInstance(CalculationType.AMENITY, Regulations.NOREG).GetSolidColor(GROUPS.BOTH, amenity, null, LegendMode.PassFail).DisplayName);
        }

        [Fact]
        public void WindowAndRoomSolids_WithBothGroupsShown_TakeThePassFailColour()
        {
            // The write-back's SolidBll asks the VSC and APSH window solids and the DD room solid for BOTH when existing
            // and proposed are shown; each passes. The APSH window faces south, as north faces are passed unseen by default.
            var legends = new LegendSettings();
            legends.PassFailSourceColors.LoadDefault();
            LegendSettings.Instance = legends;
            Assert.Equal("Pass", SolidResultsFactory.GetInstance(CalculationType.VSC, Regulations.BRE).GetSolidColor(GROUPS.BOTH, Win(30, 30), null, LegendMode.PassFail).DisplayName);
            // Its constructor's FacadeBll needs the host's facade data layer, so the targets are set as the constructor sets them.
            var apsh = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CalculationResults).Assembly.GetType("DrasaVan.BusinessLayer.Results.APSHResults"));
            var crit = Crit<APSHBRECriterion>(CalculationType.APSH, Regulations.BRE);
            foreach (var (name, value) in new (string, object)[] { ("criterion", crit), ("passTarget", crit.PassTarget), ("ratioTarget", crit.RatioTarget), ("annualLossTarget", crit.DifferenceTarget) })
                apsh.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(apsh, value);
            var win = new Window { Face = new Face { Normal = new Vector(0, -1, 0) }, SunlightSummerExisting = 25, SunlightWinterExisting = 5, SunlightSummerProposed = 25, SunlightWinterProposed = 5 };
            Assert.Equal("Pass", ((ISolidResults)apsh).GetSolidColor(GROUPS.BOTH, win, null, LegendMode.PassFail).DisplayName);
            // Annual 20 to 15.5: a loss of 4.5 misses the target 4 within its tolerance of 1.
            (win.SunlightSummerExisting, win.SunlightSummerProposed, ((CalculationResults)apsh).RoundingPrecision) = (15, 10.5f, 2);
            Assert.Equal("NearPass", ((ISolidResults)apsh).GetSolidColor(GROUPS.BOTH, win, null, LegendMode.PassFail).DisplayName);
            var room = NewRoom();
            room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[] { 16, 16 });
            Assert.Equal("Pass", SolidResultsFactory.GetInstance(CalculationType.DD, Regulations.BRE).GetSolidColor(GROUPS.BOTH, room, null, LegendMode.PassFail).DisplayName);
        }

        [Fact]
        public void DdRoomSolid_WithBothGroupsShown_TakesItsNearPassFromTheRatioTarget()
        {
            // SolidBll's DD room solid for BOTH under a P/E ratio target of 0.9 (the pass target stays 0.8): a room
            // keeping 0.85 of its lit area is not within the 0.01 tolerance of its ratio target, so it fails.
            var legends = new LegendSettings();
            legends.PassFailSourceColors.LoadDefault();
            LegendSettings.Instance = legends;
            var crit = Crit<DDBRECriterion>(CalculationType.DD, Regulations.BRE);
            var ratioTarget = crit.RatioTarget;
            crit.RatioTarget = 0.9;
            try
            {
                var room = NewRoom();
                room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[] { 16, 13.6 });
                Assert.Equal("Fail", SolidResultsFactory.GetInstance(CalculationType.DD, Regulations.BRE).GetSolidColor(GROUPS.BOTH, room, null, LegendMode.PassFail).DisplayName);
            }
            finally { crit.RatioTarget = ratioTarget; }
        }

        [Fact]
        public void SdaLeedRoomSolid_InBandMode_TakesTheBandOfAFailingRoom()
        {
            // SolidBll colours an sDA room under the project's LEED regulation in the legends dialog's band mode (lux bands):
            // a room short of LEED's area share takes the band of its average lux, as the other regulations' sDA rooms do.
            var legends = new LegendSettings();
            legends.PassFailSourceColors.LoadDefault();
            LegendSettings.Instance = legends;
            var room = NewRoom();
            room.ClimateCalcFactors[Regulations.LEED][CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 300, 0.5, 16 });
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[] { 0, 0, 0, 4, 0, 0 }); // 4 of 16 m2
            room.DaylightAutonomyResults[6] = 120; // average lux
            var sda = legends.GetCalcTypeLegend(CalculationType.SDA);
            sda.LegendValues.ModeBand = 1;
            var legend = sda.GetActiveLegendColors(LegendMode.Band);
            legend.InitializeLegendResults(LegendMode.Band, GROUPS.PROPOSED);
            Assert.Equal("100", SolidResultsFactory.GetInstance(CalculationType.SDA, Regulations.LEED).GetSolidColor(GROUPS.PROPOSED, room, legend, LegendMode.Band).DisplayName);
        }

        [Fact]
        public void BreAdfRoom_AWindowWithNoSkyComponentAddsNothing()
        {
            // A room's ADF (its pass or fail, solid colour and counts) sums its windows' ADFs; a window whose sky component
            // is missing (-1) counts as zero, as the room label takes it, and does not lower the sum by 1.
            var room = NewRoom();
            room.RequiredADF = 1; room.WorkingPlaneHeights[CalculationType.ROL] = 0.85;
            Window Wall(string name, double[] sky) => new Window { Name = name, SkyComponents = sky, Area = 2, GlazingTransmitance = 0.7, Room = room,
                Face = new Face(new List<Point3D> { new Point3D(1, 0, 1), new Point3D(3, 0, 1), new Point3D(3, 0, 2), new Point3D(1, 0, 2) }) { Normal = new Vector(0, -1, 0) } };
            room.Windows.Add(Wall("W1", new[] { 30.0, 30, 30, 30, -1, -1, 30, 30 }));
            var adf = CalculationResults.GetInstance(CalculationType.ADF, Regulations.BRE);
            var alone = (ADFResultDetails)adf.GetResults(room);
            Assert.True(alone.RoomADFProposed > 0);
            room.Windows.Add(Wall("W2", new[] { 30.0, -1, 30, -1, -1, -1, 30, -1 }));
            var both = (ADFResultDetails)adf.GetResults(room);
            Assert.Equal((alone.RoomADFProposed, alone.PassOrFail), (both.RoomADFProposed, both.PassOrFail));
        }
    }
}
