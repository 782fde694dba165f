using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelectionMode = ZENVELOR.GetEntity.SelectionMode;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using BraneNo.Autocad;
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using Xunit;
using ZENVELOR.CommonForms;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.Controls;
using ZENVELOR.UIBase;
using ZENVELOR.GetEntity;
using ZENVELOR.Info;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELOR.WPFControls.ViewModel.RoomProperties;
using ZENVELOR.WriteResults;
using static BridaNex.Helper;

namespace ZENVELOR.Tests
{
    // The rules the register, modify, calculation and settings jobs of the common UI rest on.
    public partial class ZENVELORTests
    {
        // A shared settings folder (ProgramData, /usr/share under Mono) of its own: the report templates copied there are kept by later runs.
        static ZENVELORTests() => Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        public ZENVELORTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

        [Fact]
        public void Only_the_group_name_select_prepares_the_preloaded_entities()
        {
            var entity = GetEntityBase.GetInstance(CalculationType.VSC);
            Assert.Equal(SelectionMode.SelectedObjects, entity.GetSelectionMode("Select"));
            Assert.Equal(SelectionMode.AllObjects, entity.GetSelectionMode("WG_North"));
            // The calculation classes read the two modes under their other names.
            Assert.Equal(SelectionMode.All, entity.GetSelectionMode("select"));
            Assert.Equal(SelectionMode.ALL, entity.GetSelectionMode("RG_ALL"));
            Assert.Throws<Exception>(() => entity.GetSelectionMode(null));
        }

        // Conversion for the GPU: with the GPU creator among the conversion's creators (ConverterClient.ConvertModelGroups),
        // the converter hands the PROPOSED and EXISTING triangles to it for the combined model, which spans both groups.
        [Fact]
        public void Gpu_conversion_makes_the_combined_model_of_the_proposed_and_existing_groups()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ZENVELORTests-" + Guid.NewGuid());
            var proposed = new ModelDetails(dir, GROUPS.PROPOSED) { DetectCubeSize = true };
            var existing = new ModelDetails(dir, GROUPS.EXISTING) { DetectCubeSize = true };
            Directory.CreateDirectory(proposed.AssetDir);
            File.WriteAllLines(proposed.AssetFilePath, new[] { "0 0 0 1 0 0 0 1 1 0 1 Diffuse 0.5 0.5 0.5" });
            File.WriteAllLines(existing.AssetFilePath, new[] { "10 10 0 11 10 0 10 11 2 0 2 Diffuse 0.2 0.2 0.2" });
            var groups = new Dictionary<GROUPS, ModelDetails> { { GROUPS.PROPOSED, proposed }, { GROUPS.EXISTING, existing } };
            try
            {
                new DrasaVan.Converter.Converter().ConvertModel(new List<DrasaVan.Converter.IAcceleraterCreater> { new DrasaVan.Converter.GridAcceleraterCreater(), new Client.BVHAcceleraterCreater() }, groups, true);
                Assert.Equal(11, groups[GROUPS.COMBINED].BoundingBox.TopRight.X, 2);
            }
            finally { Directory.Delete(dir, true); }
        }

        // The calculation dialog's proposed group layers are the layers the drawing's conversion makes
        // the PROPOSED group from, also after another drawing's layers were loaded.
        [Fact]
        public void Layer_settings_view_model_saves_the_layers_the_conversion_makes_the_proposed_group_from()
        {
            var ui = Ui();
            LayerGroupSettings.FileDir = "";
            LayerGroupSettings.Instance = null;
            var vm = new LayerSettingsViewModel(ui, "ProposedGroupLayer", "Proposed Group Layer Setting");
            Assert.Equal(new[] { "3D_PROPOSED_BUILDINGS" }, vm.Layers);
            vm.AddLayer(" Block ");
            vm.AddLayer("Block");
            vm.AddLayer(" ");
            vm.SelectedLayer = "3D_PROPOSED_BUILDINGS";
            vm.RemoveSelectedLayer();
            vm.Save();

            // Another drawing's layers loaded since (its own settings folder).
            LayerGroupSettings.FileDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            LayerGroupSettings.Load();
            Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer = true;
            var entities = ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities();
            ui.GroupBll.Add("PROPOSED", new List<ID> { entities[2] }, false);
            try
            {
                var converter = new Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
                converter.ConvertDetailsList.ForEach(cd => { cd.Convert = cd.Group == GROUPS.PROPOSED; cd.Auto = false; });
                converter.ConvertModel(false, false, ui.GetTranslationPoint());
                Assert.Equal(new[] { entities[3].HandleId }, ui.GroupBll.GetEntities("PROPOSED").Select(id => id.HandleId));
            }
            finally
            {
                Settings.Instance.ConfigSection.Calculation.CreateProposedFromLayer = false;
                ui.GroupBll.Delete("PROPOSED");
            }
        }

        // Project setup: the one-time setup starts on the London climate file of the config folder
        // (as the settings' location tab does), also when its name starts with "London".
        [Fact]
        public void Project_setup_starts_on_the_London_climate_file()
        {
            var ui = Ui();
            // A config folder of its own, holding only that file (Mono reads XDG_CONFIG_HOME on each call).
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var own = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", own);
            try
            {
                var climate = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "London_LHR.epw");
                Directory.CreateDirectory(Path.GetDirectoryName(climate));
                File.WriteAllText(climate, "");
                Assert.Equal(climate, new ProjectSetupVM(ui).SelectedClimateFile);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
                Directory.Delete(own, true);
            }
        }

        // Project setup reopened (SELLARIOSetup on a set-up project, to rename it): the location and climate file
        // the project keeps are shown and saved again, as its rendering method, analysis type and TALDETEC tick are; the
        // APSH, amenity and sun path calculations read them. The dialog showed the first location and the London file
        // and saved those over the project's Manchester and Paris.
        [Fact]
        public void Project_setup_reopened_keeps_the_projects_location_and_climate_file()
        {
            var ui = Ui();
            var paris = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "FRA_Paris.epw");
            Directory.CreateDirectory(Path.GetDirectoryName(paris));
            File.WriteAllText(paris, "");
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(paris), "GBR_London.epw"), "");
            var file = Path.Combine(ui.EntityBll.DocumentJobFolder, "ProjectDetails.xml");
            var (kept, saved) = (ProjectDetails.Instance, File.ReadAllText(file));
            var (location, weather) = (kept.TALDETECLocationInfo, kept.WeatherFilePath);
            ProjectDetails.Instance.TALDETECLocationInfo = LocationDetails.CreateTALDETECLocation("MANCHESTER");
            ProjectDetails.Instance.WeatherFilePath = paris;
            ProjectDetails.Update();
            try
            {
                var setup = new ProjectSetupVM(ui) { ProjectName = "Renamed" };
                setup.SaveCommand.Execute(null);
                ProjectDetails.Load();
                Assert.Equal(("MANCHESTER", paris), (ProjectDetails.Instance.TALDETECLocationInfo.Location.ToUpperInvariant(), ProjectDetails.Instance.WeatherFilePath));
            }
            finally
            {
                File.WriteAllText(file, saved);
                File.Delete(paris);
                (kept.TALDETECLocationInfo, kept.WeatherFilePath) = (location, weather);
                ProjectDetails.Instance = kept;
            }
        }

        // Project setup saved after an import (another project's details loaded, ground reflectance 0.7) with its
        // "Import project settings" box cleared keeps the project's own details in its file.
        [Fact]
        public void Project_setup_import_without_project_settings_keeps_the_projects_details()
        {
            var ui = Ui();
            var file = Path.Combine(ui.EntityBll.DocumentJobFolder, "ProjectDetails.xml");
            var (saved, reflectance) = (File.ReadAllText(file), ProjectDetails.Instance.GroundReflectivity);
            var setup = new ProjectSetupVM(ui);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(ProjectSetupVM).GetField("IsValidProject", flags).SetValue(setup, true);
            var imported = SerializationHelper.XMLSerializeHelper.Deserialize<ProjectDetails>(file);
            imported.GroundReflectivity = 0.7;
            typeof(ProjectSetupVM).GetField("_projectDetails", flags).SetValue(setup, imported);
            try
            {
                setup.SaveCommand.Execute(null);
                ProjectDetails.Load();
                Assert.Equal(reflectance, ProjectDetails.Instance.GroundReflectivity);
            }
            finally
            {
                File.WriteAllText(file, saved);
                ProjectDetails.Load();
            }
        }

        [Fact]
        public void The_register_and_modify_views_find_their_XAML_under_the_URIs_they_load()
        {
            // Application.LoadComponent looks the URI's part up, lower case and as .baml, in ZENVELOR.g.resources.
            var resources = new System.Resources.ResourceManager("ZENVELOR.g", typeof(ZENVELORBase).Assembly);
            foreach (var uri in new[] { "/ZENVELOR;component/commonforms/view/registerdialogbase.xaml", "/ZENVELOR;component/commonforms/view/ModifyDialogBase.xaml" })
                Assert.NotNull(resources.GetStream(Path.ChangeExtension(uri.Substring("/ZENVELOR;component/".Length), ".baml").ToLowerInvariant()));
        }

        [Fact]
        public void Default_result_state_reads_the_existing_group_from_slot_0_and_carries_the_perimeter_offset()
        {
            var state = new WriteResultsStateDefault();
            var details = new ServiceDetails { GridpointMinDistFromRoomPerimeter = 0.5 };
            state.InitCalcState(details, GROUPS.EXISTING, "", 0);
            Assert.Equal(0, state.State.ResultIndex);
            Assert.Equal(0.5, ((Tuple<bool, double>)state.State.Options).Item2);
            state.InitCalcState(details, GROUPS.PROPOSED, "", 0);
            Assert.Equal(1, state.State.ResultIndex);
            Assert.Equal("0.13", state.ResultToText(new[] { 9, 0.126 }, 1));
        }

        // The BREEAM sDA written back (the sDA writer's state, as the export form takes it, hands its
        // options to the post-process): R1's grid 0.5 m off the walls (3 x 2 of its 4 x 3 m), lit
        // every hour, is 100 % of the calculation area.
        [Fact]
        public void SDA_result_state_gives_the_BREEAM_sDA_post_process_the_perimeter_offset()
        {
            Ui();
            InstallDravoVanBehindAWall();
            var state = WriteResultsFactory.CreateInstance(CalculationType.SDA).ResultsState;
            state.InitCalcState(new ServiceDetails { GridpointMinDistFromRoomPerimeter = 0.5 }, GROUPS.EXISTING, "", 0);
            var room = new Room { Face = new Face { Area = 12 }, DaylightAutonomyResults = new double[20] };
            room.AreaGridPoints = Enumerable.Range(0, 6).Select(i => new GridPoint { Area = 1, Results = new double[] { 100, 100, 500 } }).ToList();
            room.ClimateCalcFactors[Regulations.BREEAM] = new Dictionary<CalculationType, DoubleArrayWrapper>();
            room.ClimateCalcFactors[Regulations.EN17037] = new Dictionary<CalculationType, DoubleArrayWrapper>();
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[8]);
            room.DaylightAutonomyResults[(int)Results.BREEAM_Total_annual_hours] = 100;
            new DrasaVan.BusinessLayer.RoomBll().SetClimateDaylightCriteria(room, CalculationType.SDA, Regulations.BREEAM);
            CalculationFactory.CreateCalculation(RenderingMethod.CPU, CalculationType.SDA, Regulations.BREEAM, 90, 90).ProcessResult(room, GROUPS.EXISTING, state.State.Options);
            Assert.Equal(1, room.LitAreas[CalculationType.SDA].Result[6] / room.ClimateCalcFactors[Regulations.BREEAM][CalculationType.SDA].Result[4], 6);
        }

        // Licence: the check a calculation run and every licensed dialog make refuses when the machine has no licence
        // (the trial key, which the licence server does not confirm: the stand-in refuses it, or none listens).
        [Fact]
        public void The_licence_check_refuses_without_a_licence()
        {
            Assert.False(ZENVELOR.Client.LicenseValidationClient.ValidateLicense(null));
        }

        [Fact]
        public void A_message_turned_off_by_the_user_is_not_shown_again()
        {
            Settings.Instance.MessageSection.DisplayMessages[MessageSection.Functions.Report_MissingNamesFromList] = false;
            // Would block on a dialog if it were shown.
            Assert.Equal(DialogResult.OK, MessageFrm.Show("names missing", "Report", MessageBoxButtons.OK, MessageSection.Functions.Report_MissingNamesFromList));
        }

        [Fact]
        public void Filter_categories_start_unfiltered_and_filter_on_the_names_left_checked()
        {
            var floors = new FilterInfo(1, "Floor");
            floors.AddFilterItem("L1");
            floors.AddFilterItem("L2");
            floors.AddFilterItem("L1");
            Assert.True(floors.FilterNotApplied);
            Assert.Equal(2, floors.FilterItems[0].Count);
            floors.FilterItems[0].IsSelected = false;
            Assert.False(floors.FilterNotApplied);
            Assert.Equal(new[] { "L2" }, floors.FilteredItemNames);
        }

        // The AutoCAD UI base on a drawing opened in the stand-in, after the one-time project setup
        // that its (WPF) dialog's view model saves, with a room and its window registered.
        static ZENVELORBase ui;
        static ZENVELORBase Ui()
        {
            if (ui != null) return ui;
            new Initialization().Initialize();
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Polyline RoomA closed 0,0,0 4,0,0 4,3,0 0,3,0", "Polyline WinA closed 1,0,0.9 3,0,0.9 3,0,2.1 1,0,2.1",
                "Polyline WinB closed 5,0,0.9 7,0,0.9 7,0,2.1 5,0,2.1", "Solid3d Block box 10,10,0 14,13,6", "Group EXISTING 3 4" });
            Application.DocumentManager.Open(file);
            new ProjectSetupVM(new AutocadCommand().InitializeUIBase()).SaveCommand.Execute(null);
            ui = new AutocadCommand().InitializeUIBase();
            // RoomA and WinA registered as R1 and its window W1 (with an existing VSC of 30).
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            var ids = entity.SelectAllEntities();
            Console.SetIn(new StringReader(ids[1].HandleId + "\n"));
            Assert.True(WindowRegisterBll.GetInstance().Add(new Window { Id = ids[1], Face = entity.SelectFaceBy(ids[1], null), Name = "W1", FloorName = "L01", BuildingName = "B1", SkyComponents = new double[] { 30, 20, 0, 0, 0, 0, 0, 0 } }, false));
            var room = new Room { Id = ids[0], Face = entity.SelectFaceBy(ids[0], null), Name = "R1", FloorName = "L01", BuildingName = "B1" };
            room.Face.MakeClockWise();
            new RoomWorkingPlaneVM(room).GetDetail(room);
            Assert.True(RoomRegisterBll.GetInstance().Add(room, ui.GetTranslationPoint(room.Face.Vertecies[0]), -1, true));
            return ui;
        }

        // Export (the work behind the export dialog): the rooms picked with Select go to the
        // service, which reads their registered windows (with the VSC results they hold) from the
        // drawing and has SelteVel write the default Excel VSC/APSH report into the job's Reports; Lumina's,
        // Qualavik's, CybeNia's, CyraNor's, Solraren's, Syravex's and Sketchup's VSC writers read the rooms' windows too
        // (their sheets had no window rows). An APSH export of the rooms reads their windows as well: CybeNia's, CyraNor's
        // and Sketchup's APSH workbooks list W1 (the service loaded windows for the VSC alone). Galvevio's DD workbook (DSPR)
        // lists the rooms by their windows: R1's row was missing (the service loaded no windows for a DD export).
        [Theory]
        [InlineData("default")]
        [InlineData("lumina")]
        [InlineData("qualavik solsaren")]
        [InlineData("cybenia")]
        [InlineData("cyranor")]
        [InlineData("solraren")]
        [InlineData("syravex partnership llp")]
        [InlineData("sketchup")]
        [InlineData("cybenia", CalculationType.APSH, "W1")]
        [InlineData("cyranor", CalculationType.APSH, "W1")]
        [InlineData("sketchup", CalculationType.APSH, "W1")]
        [InlineData("galvevio", CalculationType.DD, "R1<", "*DSPR*")]
        public void Export_service_writes_the_report_of_the_selected_rooms(string provider, CalculationType type = CalculationType.VSC, string cell = "<x:v>30</x:v>", string file = null)
        {
            var ui = Ui();
            var sw = CaptureConsole();

            // The report templates, where the installer leaves them.
            Helper.CopyFilesRecursively(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemplates")), new DirectoryInfo(Helper.GetReportTemplatesFolder()));
            // Names missing from the sort lists are warned about, unless the user turned that off.
            Settings.Instance.MessageSection.DisplayMessages[MessageSection.Functions.Report_MissingNamesFromList] = false;
            var service = new ReportExportService(ui) { CurrentReportProvider = provider };
            Array.ForEach(Directory.GetFiles(service.reportDir), File.Delete);
            service.AddEntitiesToDictionary(service.GetKey(type, Regulations.BRE, service.SelectedItem), ui.RoomBll.GetAll().ToComputableEntity());
            // Started off the test's synchronisation context, as from the dialog's command, so the
            // export's continuations run while the test waits for its closing message.
            System.Threading.Tasks.Task.Run(() => service.ExportReport(true, false, false, new List<CalculationInfo> { new CalculationInfo(type, Regulations.BRE) { GroupName = service.SelectedItem } }));
            for (int i = 0; i < 200 && !sw().Contains("Report exported"); i++) System.Threading.Thread.Sleep(100);
            var report = Directory.GetFiles(service.reportDir, (file ?? $"*{type}*") + ".xlsx").Single();
            // The window's existing VSC (30), or its name, is on the report's sheets.
            using (var zip = System.IO.Compression.ZipFile.OpenRead(report))
                Assert.Contains(zip.Entries, e => (e.FullName.StartsWith("xl/worksheets/") || e.FullName.StartsWith("xl/sharedStrings")) && new StreamReader(e.Open()).ReadToEnd().Contains(cell));
        }

        // Export after a calculation: a VSC task on the picked window ("Selected Items", recorded as a
        // window selection) or on a window group (the groups the calculation dialog offers VSC) is
        // written back, SaveTask records it and, with report export on, the service reports it on the
        // window's room (it stored the window under the room key and the cast to Room failed; the
        // group's rooms were read, a window group has none: "No window or room to create report";
        // each then printed "Report exported successfully"). A task on Existing and one on Proposed in the run are
        // one report (both were handed to the export, which takes one calculation per type: none was written).
        [Theory]
        [InlineData("Selected Items")]
        [InlineData("WG_W1")]
        public void A_VSC_calculation_on_picked_windows_is_exported_after_it_is_written(string group)
        {
            var ui = Ui();
            var sw = CaptureConsole();
            Helper.CopyFilesRecursively(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReportTemplates")), new DirectoryInfo(Helper.GetReportTemplatesFolder()));
            Settings.Instance.MessageSection.DisplayMessages[MessageSection.Functions.Report_MissingNamesFromList] = false;
            Settings.Instance.ConfigSection.Calculation.ExportReport = true;
            var report = Path.Combine(ui.EntityBll.DocumentJobFolder, "Reports", ui.EntityBll.ModelName + "-VSC-APSH.xlsx");
            File.Delete(report);
            ui.GroupBll.Add("PROPOSED", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[3] }, false);
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            var service = new Service(ui);
            var w1 = ui.WindowBll.GetAll().Single(w => w.Name == "W1").Id;
            Console.SetIn(new StringReader(w1.HandleId + "\n"));
            if (group == "Selected Items")
                Assert.Equal(1, service.GetEntitiesFromCommand("window", Regulations.BRE));
            else
                ui.GroupBll.Add(group, new List<ID> { w1 }, false);
            var tasks = new[] { GROUPS.EXISTING, GROUPS.PROPOSED }.Select(g => service.CreateTaskDetails(CalculationType.VSC, g, group, true,
                new CalculationInfo(CalculationType.VSC, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE)).ToList();
            // The task list counts the picked window; a group's windows are counted when the task runs.
            Assert.Equal(group == "Selected Items" ? 1 : 0, tasks[0].Count);
            tasks[1].Id = 1;
            service.RunTasks(tasks);
            // The results come as from a calculation service that took the run: its tasks still running (with the
            // groups' models saved, the client's licence check, which refuses here, has failed them).
            tasks.ForEach(t => t.IsFinished = false);
            ui.GroupBll.Delete("PROPOSED");
            // The window keeps the VSC it was registered with (30 / 20), which the export test reads too.
            foreach (var sd in service.SentAll.ToList())
            {
                sd.Windows.Single().SkyComponents = new double[] { 30, 20, 0, 0, 0, 0, 0, 0 };
                service.JobDone(sd);
            }
            // The export's continuations come back through the service's WinForms context.
            for (int i = 0; i < 200 && !sw().Contains("Report exported"); i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            Settings.Instance.ConfigSection.Calculation.ExportReport = false;
            Assert.True(File.Exists(report), sw());
            using (var zip = System.IO.Compression.ZipFile.OpenRead(report))
                Assert.Contains(zip.Entries, e => e.FullName.StartsWith("xl/worksheets/") && new StreamReader(e.Open()).ReadToEnd().Contains("<x:v>30</x:v>"));
        }

        // With room sunlight off in the report settings, VSC and APSH run on the picked window (as the
        // calculation dialog and GetAPSH prepare them) and the export hands the CSV writers that window,
        // which they take as given (they gather a room's windows only with room sunlight on, so the room
        // the export handed them left the report with its headers only): W1's existing VSC (30) and
        // annual APSH (40 summer + 7 winter hours = 47), on its room R1 as a window group's row gives it
        // (the picked window was linked to its room only with room sunlight on: "No Room"). A DD run on a picked room (R1, 4 x 3 = 12 m2) in the same run
        // and regulation keeps its own pick: stored under the room key as the windows were, it replaced them, the
        // window export cast R1 to a window and threw, and neither report was written.
        [Theory]
        [InlineData(CalculationType.VSC, "VSC", "30.000000")]
        [InlineData(CalculationType.APSH, "APSH", "47.000000")]
        public void Without_room_sunlight_a_calculation_on_picked_windows_is_exported_on_them(CalculationType type, string name, string expected)
        {
            var ui = Ui();
            var sw = CaptureConsole();
            ReportSettings.Instance.CalcRoomSunlights = false;
            ReportSettings.Instance.CsvReport = true;
            Settings.Instance.MessageSection.DisplayMessages[MessageSection.Functions.Report_MissingNamesFromList] = false;
            Settings.Instance.ConfigSection.Calculation.ExportReport = true;
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            var service = new Service(ui);
            Console.SetIn(new StringReader(ui.WindowBll.GetAll().Single(w => w.Name == "W1").Id.HandleId + "\n"));
            Assert.Equal(1, service.GetEntitiesFromCommand("window", Regulations.BRE));
            Console.SetIn(new StringReader(ui.RoomBll.GetAll().Single(r => r.Name == "R1").Id.HandleId + "\n"));
            Assert.Equal(1, service.GetEntitiesFromCommand("room", Regulations.BRE));
            var dd = Path.Combine(ui.EntityBll.DocumentJobFolder, "Reports", $"{ui.EntityBll.ModelName}-DD.csv");
            File.Delete(dd);
            // The run's warning that R1's window is in no converted group is answered Ignore and Continue.
            var timer = AcceptModalDialogs();
            var tasks = new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "Selected Items", true,
                new CalculationInfo(type, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE),
                service.CreateTaskDetails(CalculationType.DD, GROUPS.EXISTING, "Selected Items", true,
                new CalculationInfo(CalculationType.DD, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) };
            service.RunTasks(tasks);
            timer.Dispose();
            // As from a service that took the run (see the test above).
            tasks.ForEach(t => t.IsFinished = false);
            var sd = service.SentAll[0];
            sd.Windows.Single().SkyComponents[0] = 30;
            sd.Windows.Single().SunlightSummerExisting = 40;
            sd.Windows.Single().SunlightWinterExisting = 7;
            service.JobDone(sd);
            service.JobDone(service.SentAll[1]);
            for (int i = 0; i < 200 && !sw().Contains("Report exported"); i++) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(100); }
            Settings.Instance.ConfigSection.Calculation.ExportReport = false;
            ReportSettings.Instance.CsvReport = false;
            ReportSettings.Instance.CalcRoomSunlights = true;
            var csv = File.ReadAllText(Path.Combine(ui.EntityBll.DocumentJobFolder, "Reports", $"{ui.EntityBll.ModelName}-{name}.csv"));
            Assert.Matches($",R1,,Residential,,W1,[^\\n]*,{expected},", csv);
            Assert.Contains(",R1,,Residential,,12.000000,", File.ReadAllText(dd));
        }

        // DravoVan.exe is loaded from the installation folder (a link there to the test output); the
        // converted EXISTING model (its grid in the drawing's Assets/content, which the calculation
        // service loads) is a 2 m high wall 10 m to the south of the rooms.
        // westWall: R1's west wall (x 0, y 0 to 3, 2.7 m high) as well.
        static void InstallDravoVanBehindAWall(bool westWall = false)
        {
            var pf = Path.Combine(Path.GetTempPath(), "zenvelor_pf");
            Directory.CreateDirectory(Path.Combine(pf, "Autodesk", "ApplicationPlugins", "Brirolia.bundle"));
            System.Diagnostics.Process.Start("ln", $"-sfn {AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')} {pf}/Autodesk/ApplicationPlugins/Brirolia.bundle/Contents").WaitForExit();
            Environment.SetEnvironmentVariable("ProgramFiles", pf);
            var mesh = new LightMesh();
            mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(new LightVector(0.2)));
            foreach (var (x, z) in new[] { (-50, 0), (50, 0), (50, 2), (-50, 2) }) mesh.Vertices.Add(new LightVector(x, -10, z));
            foreach (var (y, z) in new[] { (0, 0.0), (3, 0), (3, 2.7), (0, 2.7) }) mesh.Vertices.Add(new LightVector(0, y, z));
            var triangles = new List<LEntity> { new LightTriangle(0, 1, 2, mesh), new LightTriangle(0, 2, 3, mesh) };
            if (westWall) triangles.AddRange(new[] { new LightTriangle(4, 5, 6, mesh), new LightTriangle(4, 6, 7, mesh) });
            AccelerateBll.CreateModelGrid(Ui().EntityBll.DocumentAssetsFolder, new Dictionary<string, List<LEntity>> { { "existing", triangles } }, GROUPS.EXISTING, null);
        }

        class Service : CalculationService
        {
            public Service(ZENVELORBase ui) : base(ui, true) { }
            public ServiceDetails Sent => serviceDetailsList.Single();
            public List<ServiceDetails> SentAll => serviceDetailsList;
            public void JobDone(ServiceDetails sd) => WriteResult(sd);
            // The task's result as the client hands it on (LocalTask's Events.OnJobDone), to the run's TaskEvents_JobDone.
            public void RaiseJobDone(ServiceDetails sd) => ((Client.TaskHelper)typeof(CalculationService).GetField("taskHelper", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(this)).Events.OnJobDone(null, new DrasaVan.Notification.JobArgs { Data = sd });
        }

        // The run's tasks calculated as the client has the calculation service calculate them: the service is sent the
        // models of the tasks' groups (loaded as RunTasks loads them) and the settings, then each task (as the given product,
        // where one is given); what it gives back goes to JobDone (the written result, or jobDone).
        static List<ServiceDetails> CalculateOnTheService(Service service, Action<ServiceDetails> jobDone = null, Helper product = null)
        {
            var converter = new Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            var models = new Dictionary<GROUPS, ModelDetails>();
            foreach (var group in service.SentAll.SelectMany(sd => sd.RenderingGroups).Distinct())
                if (converter.LoadModelDetails(group, true) is ModelDetails md) models.Add(group, md);
            var calculation = new BriroliaService.RasterizeService();
            calculation.BeginModelCalc(models, ProjectDetails.Instance, Settings.Instance, MaterialLibrary.Instance);
            var current = typeof(Helper).GetField("current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var host = current.GetValue(null);
            current.SetValue(null, product ?? host);
            List<ServiceDetails> done;
            try { done = service.SentAll.Select(sd => calculation.EndEntityCalc(calculation.BeginEntityCalc(sd, null, null))).ToList(); }
            finally { current.SetValue(null, host); }
            done.ForEach(jobDone ?? service.JobDone);
            return done;
        }

        /// <summary>The AutoCAD host's settings, as the Academic product, which positions the sun itself where the others ask EvdeFen's pipe.</summary>
        class AcademicAcad : Helper
        {
            protected override string ProviderConfigFolder => "DaylightForAutocad";
            protected override string GetDalProvider1() => "Acad";
            protected override Product GetProductName1() => Product.Academic;
            protected override string GetProductNameStr() => "Autocad";
            protected override string GetInstallationFolder1() => Path.Combine(ProgramFilesFolder, "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents");
        }

        // Write-back: on the converted model (a task needs its groups' grids), CalculationService prepares
        // a VSC task on the EXISTING group (as the calculation script does; the run stops at the licence
        // check before sending it), the calculation service computes the window's sky component (DravoVan)
        // behind the converted 2 m high wall 10 m away, and WriteResult, as on the service's JobDone, puts it
        // on the drawing's window.
        [Fact]
        public void WriteResult_puts_the_VSC_DravoVan_computed_on_the_drawings_window()
        {
            var ui = Ui();
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint()).ForEach(converter.SaveModelDetails);
            InstallDravoVanBehindAWall();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            var id = entity.SelectAllEntities()[2];
            Console.SetIn(new StringReader(id.HandleId + "\n"));
            Assert.True(WindowRegisterBll.GetInstance().Add(new Window { Id = id, Face = entity.SelectFaceBy(id, null), Name = "W2", FloorName = "L01", BuildingName = "B1" }, false));
            // And a roof light (W4, 1 m square, 3 m up) in the group for this task.
            var roofId = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(40, 1, 3), new Point3D(41, 1, 3), new Point3D(41, 2, 3), new Point3D(40, 2, 3) }), "Model");
            Console.SetIn(new StringReader(roofId.HandleId + "\n"));
            Assert.True(WindowRegisterBll.GetInstance().Add(new Window { Id = roofId, Face = entity.SelectFaceBy(roofId, null), Name = "W4", FloorName = "L01", BuildingName = "B1" }, false));
            var existing = ui.GroupBll.GetEntities("EXISTING").ToList();
            ui.GroupBll.Update("EXISTING", existing.Concat(new[] { roofId }).ToList(), false);
            var service = new Service(ui);
            service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.VSC, GROUPS.EXISTING, "EXISTING", true,
                new CalculationInfo(CalculationType.VSC, Regulations.BR209, true, false, true), RenderingMethod.CPU, false, Regulations.BR209) });
            ui.GroupBll.Update("EXISTING", existing, false);
            var sd = CalculateOnTheService(service).Single();

            var vsc = ui.WindowBll.GetAll().Single(w => w.Name == "W2").SkyComponents[0];
            Assert.Equal(sd.Windows.Single(w => w.Name == "W2").SkyComponents[0], vsc, 6);
            // W2 (registered without the pane's defaults: VSC height 0 above its sill, not centred) is traced from its
            // sill, 0.9 m at x 6; the wall top 1.1 m above it 10 m away: the CIE overcast sky integrated over the open
            // part of the window's half gives 37.06 % (39.62 % unobstructed; 38.51 % from its centre).
            Assert.Equal(37.06, vsc, 0.3);
            // The report preview's window palette lists W2's diagram (VSC-<id>, DravoVan's name) and, with a window that
            // nothing calculated picked next (W3: no results, no diagram), lists none of W2's.
            var w2 = ui.WindowBll.GetAll().Single(w => w.Name == "W2");
            var palette = new WinResultViewModel();
            palette.InitializeData(new List<Window> { w2, new Window { Name = "W3", FloorName = "L01", BuildingName = "B1", SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, -1, -1 } } });
            Assert.Contains(palette.Images.Values, p => Path.GetFileName(p) == $"VSC-{w2.UniqueId}.Png");
            palette.SelectedWindow = palette.Windows[1];
            Assert.Empty(palette.Images);
            // It lists the roof light's VSC diagrams: DravoVan draws its two halves (ROL-<window>-North/South, the names the
            // VSC reports link) into BriroliaDiagrams/VSC; the palette looked only for <type>-<window>.<ext> there and listed none.
            var w4 = ui.WindowBll.GetAll().Single(w => w.Name == "W4");
            palette.InitializeData(new List<Window> { w4 });
            Assert.Equal(new[] { $"ROL-{w4.UniqueId}-North.Png", $"ROL-{w4.UniqueId}-South.Png" }, palette.Images.Values.Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(WindowRegisterBll.GetInstance().Delete(w4, false));
        }

        // A task whose engine fails (the group's converted grid it loads gone since the run was prepared) comes back from
        // the calculation service cancelled with the engine's error, and the run's JobDone (TaskEvents_JobDone) shows that
        // error on the task and writes no result (a written one would mark the task Success).
        [Fact]
        public void A_task_whose_engine_fails_comes_back_cancelled_with_its_error_and_is_not_written()
        {
            var ui = Ui();
            ConvertToRadiance(ui);
            ui.GroupBll.Add("RG_R1", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[0] }, false);
            InstallDravoVanBehindAWall();
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();
            var service = new Service(ui);
            var tasks = new List<TaskDetails> { service.CreateTaskDetails(CalculationType.DD, GROUPS.EXISTING, "RG_R1", true,
                new CalculationInfo(CalculationType.DD, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) };
            service.RunTasks(tasks);
            timer.Dispose();
            var grid = Path.Combine(ui.EntityBll.DocumentAssetsFolder, "content", "EXISTING.grd");
            File.Move(grid, grid + ".gone");
            try
            {
                var sd = CalculateOnTheService(service, service.RaiseJobDone).Single();
                Assert.Equal((true, $"Cannot load the EXISTING grid from {grid}."), (sd.IsCanceled, sd.Tag));
                Assert.Equal(("Failed", "Error occurred on Calculation service side. " + sd.Tag), (tasks[0].Status, tasks[0].StatusImageToolTip));
            }
            finally { File.Move(grid + ".gone", grid); }
        }

        // The calculation script's rights-of-light task is sized as TaskFrm sizes it: the settings' ROL image
        // (ROLWidth x ROLHeight, the sky grid the ROL engine renders per grid point); a DD task the diagram size.
        [Fact]
        public void A_ROL_task_takes_the_ROL_image_size()
        {
            var ui = Ui();
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            var size = Settings.Instance.ConfigSection.Calculation;
            foreach (var (type, width, height) in new[] { (CalculationType.ROL, size.ROLWidth, size.ROLHeight), (CalculationType.DD, size.DiagramWidth, size.DiagramHeight) })
            {
                var task = new Service(ui).CreateTaskDetails(type, GROUPS.EXISTING, "EXISTING", true,
                    new CalculationInfo(type, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE);
                Assert.Equal((width, height), (task.Width, task.Height));
            }
        }

        // Settings: the project settings read and save the criteria where the project stores them
        // (they read them under other names before): the BREEAM DI property types join the ROL pass
        // values, the point-in-time target round-trips, the EN 17037 sDA criteria are copied to DF.
        [Fact]
        public void Project_settings_save_the_criteria_where_the_project_keeps_them()
        {
            var ui = Ui();
            var di = (ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DI, Regulations.BREEAM);
            di.Criteria.Add(new DIBREEAMCriterion { PropertyType = "Hotel", SpaceType = "Bedroom" });
            ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget = 321;
            // The climate file the location tab lists, where the installer leaves them.
            var climate = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "GBR_London.epw");
            Directory.CreateDirectory(Path.GetDirectoryName(climate));
            File.WriteAllText(climate, "");
            ProjectDetails.Instance.WeatherFilePath = climate;
            // The settings show their errors in message boxes: each is noted and closed.
            var boxes = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { boxes.Add(f.Text); f.Close(); break; } };
            timer.Start();
            var ctrl = new ProjectSettingsCtrl(ui);
            ctrl.Populate();
            Assert.Equal(0.5, ProjectDetails.Instance.ROLPassValues["Hotel"]);
            Assert.True(new ClimateAssesmentsCriteriaCtrl(ui).Save());
            Assert.True(ctrl.Save());
            Assert.DoesNotContain("Load Project Settings", boxes);
            Assert.Equal(321, ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget);
            Assert.Same(((ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SDA, Regulations.EN17037)).Criteria[0],
                ((ClimateCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.DF, Regulations.EN17037)).Criteria[0]);
        }

        // Settings: the project's daylight factor sky (overcast, the one sky the DF write-back's sky
        // factory and the converter's Radiance sky file both build) is kept when the settings are
        // opened and saved; the DF write-back then builds its sky from it. The point-in-time target lux typed
        // into its box is the one saved (the criteria tab, saved after it, wrote back the value it showed when opened).
        [Fact]
        public void Project_settings_keep_the_overcast_daylight_factor_sky()
        {
            var ui = Ui();
            ProjectDetails.Instance.DaylightFactorSkyType = SkyType.Overcast;
            ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget = 321;
            var climate = Path.Combine(Helper.GetConfigFolder(), "Climate Files", "GBR_London.epw");
            Directory.CreateDirectory(Path.GetDirectoryName(climate));
            File.WriteAllText(climate, "");
            ProjectDetails.Instance.WeatherFilePath = climate;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { f.Close(); break; } };
            timer.Start();
            var ctrl = new ProjectSettingsCtrl(ui);
            ctrl.Populate();
            ctrl.Controls.Find("textBox_PointInTimeTargetLux", true)[0].Text = "400";
            Assert.True(ctrl.Save());
            timer.Dispose();
            Assert.Equal(SkyType.Overcast, ProjectDetails.Instance.DaylightFactorSkyType);
            Assert.Equal(400, ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.PointInTime, Regulations.BREEAM).PassTarget);
            Assert.NotNull(DrasaVan.BusinessLayer.DiagramType.SkyIlluminanceFactory.CreateBySkyType(ProjectDetails.Instance.DaylightFactorSkyType, 0, 51.5, 0, new DateTime(2026, 3, 21, 12, 0, 0)));
        }

        // Settings, LEED sDA criteria (the climate tab's LEED table): the Healthcare row added again with
        // the new-row boxes keeps the Credit For Area 2 typed, the credit the LEED sDA results award
        // above Area To Comply 2 (it was left 0, so a room over 90 % earned no credit).
        [Fact]
        public void LEED_sDA_row_added_keeps_the_second_credit_typed()
        {
            var ui = Ui();
            var sda = (SDALEEDCriterion)ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.SDA, Regulations.LEED);
            var before = sda.Criteria.ToList();
            sda.Criteria.RemoveAll(c => c.PropertyType == "Healthcare");
            var listed = ProjectDetails.Instance.ROLPassValues.ContainsKey("Healthcare");
            ProjectDetails.Instance.ROLPassValues["Healthcare"] = 0.5;
            var ctrl = new ClimateAssesmentsCriteriaCtrl(ui);
            ctrl.SetActiveRegulation(Regulations.LEED);
            using (var form = new Form())
            {
                try
                {
                    form.Controls.Add(ctrl);
                    form.Show();
                    T Find<T>(string name) where T : Control => (T)ctrl.Controls.Find(name, true).Single();
                    Find<ComboBox>("cmb_CBDMProperty").SelectedItem = "Healthcare";
                    foreach (var (box, text) in new[] { ("txt_TargetLux", "300"), ("txt_TargetHrs", "0.5"), ("txt_AreaToComply", "0.75"),
                        ("txt_CreditForAreaToComply", "1"), ("txt_AreaToComply2", "0.9"), ("txt_CreditForAreaToComply2", "2") })
                        Find<TextBox>(box).Text = text;
                    // The Add button's handler (under Mono the table's column autosizing throws as the
                    // table loads, which leaves the new-row box hidden).
                    ctrl.GetType().GetMethod("btn_AddCBDMCriterion_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ctrl, new object[] { null, EventArgs.Empty });
                    var healthcare = (SDALEEDCriterion)sda.GetCriterion(new ClimateCriterion { PropertyType = "Healthcare" });
                    Assert.Equal((0.9, 2.0), (healthcare.AreaToComply2, healthcare.CreditForAreaToComply2));
                }
                finally
                {
                    sda.Criteria = before;
                    if (!listed) ProjectDetails.Instance.ROLPassValues.Remove("Healthcare");
                }
            }
        }

        // Render (the work RenderFrm's Render button starts once the licence check lets the form
        // open): the converted EXISTING group, a 6 m block, is rendered as the form asks Render for
        // it (LoadModelInfo, then GetImageDetails' details and header, LoadModel, InitializeRender,
        // RenderImage, which saves the png). The path tracer and the uniform sky stand in for the
        // form's method and sky lists, which the integrator and sky factories have no case for.
        [Fact]
        public void Render_saves_the_image_of_the_converted_block_from_the_camera()
        {
            var ui = Ui();
            // The model converted as SELLARIOConvert converts it.
            var converter = new Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint()).ForEach(converter.SaveModelDetails);

            var render = Client.Render.GetInstance(ImageMode.Image, ui);
            var md = render.LoadModelInfo(RaytracingMethod.Path, GROUPS.EXISTING, SkyType.UNIFORM);
            var image = new ImageDetails(md.ImageFolder, "2-re", ".png", ImageMode.Image, true, false, 1, false, 0.5, false)
            {
                Method = RaytracingMethod.Path, Iterations = 2, LocalDatetime = new DateTime(2026, 6, 21, 12, 0, 0), Skytype = SkyType.UNIFORM,
                ShadingMode = ShadingMode.LOCAL, Cameratype = CameraType.Perspective, FOV = 40, LensApertureRadius = 0,
                Viewpoint = new LightVector(12, -20, 3), LookAt = new LightVector(12, 11.5, 3),
            };
            int width = 96, height = 64;
            render.InitialiseHeaderImage(image, ref width, ref height);
            image.Width = width; image.Height = height;
            var scene = render.LoadModel(image, md, GROUPS.EXISTING, out bool octRecreated);
            render.InitializeRender(scene, image, md, ui.GetTranslationPoint(), octRecreated);
            render.RenderImage(image, -1);

            // The requested size (header included), upright: beside the block the sky above the eye
            // (3 m) is white and what lies below the horizon is dark; the block's face, lit by the sky,
            // stands out darker than the sky beside it (after two passes a share of its pixels, from
            // about a tenth to a half, is still unlit; with no block there the share is nought).
            double Contrast()
            {
                using (var png = new System.Drawing.Bitmap(image.ImagePath))
                {
                    Assert.Equal((96, 64), (png.Width, png.Height));
                    double Mean(int x0, int x1, int y0 = 26) => Enumerable.Range(x0, x1 - x0).SelectMany(x => Enumerable.Range(y0, 8).Select(y => (double)png.GetPixel(x, y).GetBrightness())).Average();
                    Assert.Equal((1.0, 0.0), (Math.Round(Mean(2, 30, 10), 1), Math.Round(Mean(2, 30, 56), 1)));
                    return Mean(2, 30) - Mean(44, 54);
                }
            }
            Assert.InRange(Contrast(), 0.02, 1);
            var (tonemapping, exposure) = (image.Tonemapping, image.Exposure);

            // Stopped after its first pass (the form's Stop cancels the token the render reads),
            // a render (again with the renderer, as for each camera) saves that pass as it showed
            // it, below the header: the sky, untonemapped, not averaged over one pass more.
            var stop = new System.Threading.CancellationTokenSource();
            System.Drawing.Bitmap frame = null;
            render.Events.ReportProgress += (s, e) => { frame = (System.Drawing.Bitmap)((object[])e.Data)[2]; stop.Cancel(); };
            render.InitializeRender(scene, image, md, ui.GetTranslationPoint(), octRecreated);
            image.Tonemapping = false; image.Exposure = 0.01;
            Client.Render.CancellationToken = stop.Token;
            try { Assert.Throws<OperationCanceledException>(() => render.RenderImage(image, 1)); }
            finally { Client.Render.CancellationToken = default; }
            using (var png = new System.Drawing.Bitmap(image.ImagePath))
                Assert.Equal(frame.GetPixel(48, 48).ToArgb(), png.GetPixel(48, 48 + png.Height - frame.Height).ToArgb());

            // Large coordinates: the form converts the model moved by the translation point and hands the point in the
            // image details (GetImageDetails); the camera typed in drawing coordinates moves with the model.
            var translation = new Point3D(-50000, 0, 0);
            converter.ConvertModel(false, false, translation).ForEach(converter.SaveModelDetails);
            try
            {
                (image.TranslationPoint, image.Tonemapping, image.Exposure) = (translation, tonemapping, exposure);
                scene = render.LoadModel(image, md, GROUPS.EXISTING, out octRecreated);
                render.InitializeRender(scene, image, md, translation, octRecreated);
                render.RenderImage(image, -1);
                Assert.InRange(Contrast(), 0.02, 1);
            }
            finally { converter.ConvertModel(false, false, ui.GetTranslationPoint()).ForEach(converter.SaveModelDetails); }

            // Each camera type the render form lists is one the render can make its camera of.
            using (var frm = LoadRenderForm(ui))
            {
                var cameraTypes = (ComboBox)frm.Controls.Find("cmb_CameraType", true).Single();
                for (int i = 0; i < cameraTypes.Items.Count; i++)
                {
                    cameraTypes.SelectedIndex = i;
                    var cam = new ImageDetails(md.ImageFolder, "cam", ".png", ImageMode.Image, true, false, 1, false, 0.5, false)
                        { Width = 8, Height = 6, FOV = 40, Cameratype = (CameraType)cameraTypes.SelectedValue, Viewpoint = new LightVector(12, -20, 3), LookAt = new LightVector(12, 11.5, 3) };
                    Assert.Equal(cam.Cameratype, render.LoadModel(cam, md, GROUPS.EXISTING, out _).Camera.CameraType);
                }

                // The form's image for its parallel camera is square, the picture's height both ways (no header; the parallel camera
                // spans the same 2 units across the width and the height, so 96 x 64 pixels would stretch its view 1.5
                // times); the perspective camera takes the picture's width and height.
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                frm.GetType().GetField("_width", flags).SetValue(frm, 96);
                frm.GetType().GetField("_height", flags).SetValue(frm, 64);
                ((CheckBox)frm.Controls.Find("chk_AddHeader", true).Single()).Checked = false;
                foreach (var (type, size) in new[] { (CameraType.Orthogonal, (64, 64)), (CameraType.Perspective, (96, 64)) })
                {
                    cameraTypes.SelectedValue = type;
                    var formImage = (ImageDetails)frm.GetType().GetMethod("GetImageDetails", flags).Invoke(frm, new object[] { RaytracingMethod.Path, ImageMode.Image, GROUPS.EXISTING, md.ImageFolder, ui.GetTranslationPoint() });
                    Assert.Equal(size, (formImage.Width, formImage.Height));
                }
            }
        }

        // The render form of a drawing at large coordinates (a 4 x 3 x 6 m block at 500010,200010): the camera
        // picked from the model views ("Current View", the stand-in's plan view of the extents, target at their
        // centre 500012,200011.5,3 and the eye 1 above it) is shown in the typed view boxes, in drawing
        // coordinates as the form reads them, so the engine gets the view's eye moved by the translation point
        // (the block's first corner, its Z under 200 kept at 0: 500010,200010,0): 2,1.5,4 (eye 0.001 toward the
        // target, rounded). It was moved twice, to -500008,-200008.5,4, a camera far off the model.
        [Fact]
        public void Render_form_camera_picked_from_the_model_views_reaches_the_engine_where_the_view_is()
        {
            Ui();
            var manager = Application.DocumentManager;
            var handlers = typeof(Autodesk.AutoCAD.ApplicationServices.DocumentCollection).GetField("DocumentActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            T Activate<T>(Func<T> open) { var saved = handlers.GetValue(manager); handlers.SetValue(manager, null); try { return open(); } finally { handlers.SetValue(manager, saved); } }
            var first = manager.MdiActiveDocument;
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            File.WriteAllLines(file, new[] { "Solid3d Block box 500010,200010,0 500014,200013,6", "Group EXISTING 1" });
            Activate(() => manager.Open(file));
            try
            {
                new ProjectSetupVM(new AutocadCommand().InitializeUIBase()).SaveCommand.Execute(null);
                var far = new AutocadCommand().InitializeUIBase();
                Directory.CreateDirectory(far.EntityBll.DocumentAssetsFolder);
                var converter = new Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
                converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
                converter.ConvertModel(false, false, far.GetTranslationPoint()).ForEach(converter.SaveModelDetails);
                using (var frm = LoadRenderForm(far))
                {
                    T Find<T>(string name) where T : Control => (T)frm.Controls.Find(name, true).Single();
                    Find<ComboBox>("cmb_CameraType").SelectedValue = CameraType.Perspective;
                    Find<CheckBox>("chk_PickCamFromModel").Checked = true;
                    var cams = Find<ComboBox>("cmb_cadCams");
                    cams.SelectedIndex = -1;
                    cams.SelectedIndex = 0;
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    var translation = (Point3D)frm.GetType().GetField("_translationP", flags).GetValue(frm);
                    var render = (Client.Render)frm.GetType().GetField("renderer", flags).GetValue(frm);
                    var md = render.LoadModelInfo(RaytracingMethod.Path, GROUPS.EXISTING, SkyType.UNIFORM);
                    // What the Render button's RenderImage does: the form's image details, then the scene with its camera.
                    var image = (ImageDetails)frm.GetType().GetMethod("GetImageDetails", flags).Invoke(frm, new object[] { RaytracingMethod.Path, ImageMode.Image, GROUPS.EXISTING, md.ImageFolder, translation });
                    var eye = render.LoadModel(image, md, GROUPS.EXISTING, out _).Camera.Position;
                    Assert.Equal((2.0, 1.5, 4.0), (Math.Round(eye.X, 2), Math.Round(eye.Y, 2), Math.Round(eye.Z, 2)));
                }
            }
            finally
            {
                Activate(() => manager.MdiActiveDocument = first);
                ProjectDetails.Load();
            }
        }

        // The render form with its shadow image type ticked: the shadow settings open and the render gets the shadow
        // study renderer, also for proposed only and combined shadows.
        [Fact]
        public void Render_form_shadow_image_type_gets_the_shadow_renderer()
        {
            var ui = Ui();
            using (var frm = LoadRenderForm(ui))
            {
                ((RadioButton)frm.Controls.Find("radioButton_FullShadow", true).Single()).Checked = true;
                Assert.Equal("tabShadow", ((TabControl)frm.Controls.Find("tabControl_settings", true).Single()).SelectedTab.Name);
                Assert.IsType<Client.RenderShadow>(Client.Render.GetInstance(frm.ImageType, ui));
                ((CheckBox)frm.Controls.Find("chk_NewShadowOnly", true).Single()).Checked = true;
                ((CheckBox)frm.Controls.Find("chk_combinedShadows", true).Single()).Checked = true;
                Assert.IsType<Client.RenderShadow>(Client.Render.GetInstance(frm.ImageType, ui));
            }
        }

        // The render form with a glare image type ticked opens that type's settings tab, and the potential glare image
        // goes beside the image folder, under GlareTest\Potential, where the form's glare folder button looks.
        [Fact]
        public void Render_form_glare_image_types_open_their_settings_and_folder()
        {
            var ui = Ui();
            using (var frm = LoadRenderForm(ui))
            {
                T Find<T>(string name) where T : Control => (T)frm.Controls.Find(name, true).Single();
                Find<RadioButton>("radioButton_GlareDGP").Checked = true;
                Assert.Equal("tabGlareDGP", Find<TabControl>("tabControl_settings").SelectedTab.Name);
                Find<RadioButton>("radioButton_PotenialGlare").Checked = true;
                Assert.Equal("tabPotentialGlare", Find<TabControl>("tabControl_settings").SelectedTab.Name);
                Find<ComboBox>("cmb_CameraType").SelectedValue = CameraType.Perspective;
                var folder = Path.Combine(Path.GetTempPath(), "P", "Images");
                var image = (ImageDetails)frm.GetType().GetMethod("GetImageDetails", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(frm, new object[] { RaytracingMethod.Irradiance, frm.ImageType, GROUPS.EXISTING, folder, new Point3D(0, 0, 0) });
                Assert.Equal(Path.Combine(Path.GetTempPath(), "P", "GlareTest", "Potential"), image.Folder);
            }
        }

        // The render form's resize with a resolution that is not a number keeps the resolution it had (800 x 600): the
        // failed parse set it to 0 x 600, the size the next render and the saved inputs took.
        [Fact]
        public void Render_form_resize_with_bad_resolution_text_keeps_the_resolution()
        {
            using (var frm = LoadRenderForm(Ui()))
            {
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                void Resize(string text)
                {
                    ((TextBox)frm.Controls.Find("txt_Res", true).Single()).Text = text;
                    frm.GetType().GetMethod("button_Resize_Click", flags).Invoke(frm, new object[] { frm, EventArgs.Empty });
                }
                Resize("800, 600");
                Resize("wide, 600");
                Assert.Equal((800, 600), ((int)frm.GetType().GetField("_width", flags).GetValue(frm), (int)frm.GetType().GetField("_height", flags).GetValue(frm)));
            }
        }

        // The view legend's options stacked in a control placed away from its parent's origin (10,40) start at 3,3
        // inside it, as the designer puts them (they started at 13,43, moved by the control's own place).
        [Fact]
        public void View_legend_options_stack_inside_the_control_wherever_it_is_placed()
        {
            using (var ctrl = (UserControl)Activator.CreateInstance(typeof(ZENVELORBase).Assembly.GetType("ZENVELOR.Controls.ViewGradientCtrl")))
            {
                ctrl.Location = new System.Drawing.Point(10, 40);
                ctrl.GetType().GetMethod("ArrangeControlsVertically").Invoke(ctrl, null);
                Assert.Equal(new System.Drawing.Point(3, 3), ctrl.Controls.Find("radioButton_Dist", true).Single().Location);
            }
        }

        // The render form opens where it was closed (BaseFrm: FormHelper's dialogue locations), also against the
        // screen's left edge, where a window's X is negative (-7: Windows keeps the border of a window snapped there
        // outside the screen; a monitor left of the main one is all negative); only a location never stored (-1 in
        // every component) leaves the form where it is.
        [Fact]
        public void Render_form_opens_where_it_was_closed_against_the_left_edge_of_the_screen()
        {
            var ui = Ui();
            using (var frm = LoadRenderForm(ui))
            {
                frm.Location = new System.Drawing.Point(-7, 40);
                typeof(Form).GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(frm, new object[] { new FormClosingEventArgs(CloseReason.UserClosing, false) });
            }
            using (var frm = LoadRenderForm(ui))
                Assert.Equal(new System.Drawing.Point(-7, 40), frm.Location);
        }

        // The render form closed with no camera type picked (a new project's type is none the form
        // lists) keeps a perspective camera, the one its next render can make.
        [Fact]
        public void Render_form_closed_without_a_camera_type_opens_with_a_perspective_camera()
        {
            var ui = Ui();
            using (var frm = LoadRenderForm(ui))
            {
                ((ComboBox)frm.Controls.Find("comboBox_RenderGroup", true).Single()).SelectedIndex = 0;
                ((ComboBox)frm.Controls.Find("cmb_CameraType", true).Single()).SelectedIndex = -1;
                frm.GetType().GetMethod("OnFormClosed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { new FormClosedEventArgs(CloseReason.UserClosing) });
            }
            using (var frm = LoadRenderForm(ui))
                Assert.Equal(CameraType.Perspective, ((ComboBox)frm.Controls.Find("cmb_CameraType", true).Single()).SelectedValue);
        }

        // The render form reopened on a neighbour study shows the group it was closed on (Proposed, the second of
        // Existing, Proposed), the one its Render button renders: closing stores it, the form read it nowhere.
        [Fact]
        public void Render_form_reopened_keeps_the_render_group()
        {
            var ui = Ui();
            var existing = ui.GroupBll.GetEntities("EXISTING").ToList();
            ui.GroupBll.Add("PROPOSED", existing, false);
            try
            {
                using (var frm = LoadRenderForm(ui))
                {
                    ((ComboBox)frm.Controls.Find("comboBox_RenderGroup", true).Single()).SelectedItem = GROUPS.PROPOSED;
                    frm.GetType().GetMethod("OnFormClosed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { new FormClosedEventArgs(CloseReason.UserClosing) });
                }
                using (var frm = LoadRenderForm(ui))
                    Assert.Equal(GROUPS.PROPOSED, ((ComboBox)frm.Controls.Find("comboBox_RenderGroup", true).Single()).SelectedItem);
            }
            finally
            {
                ui.GroupBll.Delete("PROPOSED");
                ui.GroupBll.Update("EXISTING", existing, false);
            }
        }

        // The GPU render's general pane on a neighbour study of a drawing with existing and proposed groups lists Both,
        // Existing and Proposed and shows the saved Both, on which the shadow study renders each group in turn (the list
        // looked for a NEIGHBOURHOOD group nothing makes and named Proposed and Both otherwise than the render and the
        // calculation service read them, so it offered the existing model alone).
        [Fact]
        public void Gpu_render_pane_of_a_neighbour_study_offers_both_groups()
        {
            var ui = Ui();
            var existing = ui.GroupBll.GetEntities("EXISTING").ToList();
            ui.GroupBll.Add("PROPOSED", existing, false);
            try
            {
                using (var pane = new ZENVELOR.Controls.GPUControls.GPUGeneralCtrl(null, ui))
                {
                    pane.LoadUI(new ImageDetails { RenderingGroup = GROUPS.BOTH, Bounces = 2 });
                    var groups = (ComboBox)pane.Controls.Find("cmb_group", true).Single();
                    Assert.Equal(new[] { GROUPS.BOTH, GROUPS.EXISTING, GROUPS.PROPOSED }, groups.Items.Cast<GROUPS>().ToArray());
                    Assert.Equal(GROUPS.BOTH, groups.SelectedItem);
                }
            }
            finally
            {
                ui.GroupBll.Delete("PROPOSED");
                ui.GroupBll.Update("EXISTING", existing, false);
            }
        }

        // The render form reopened keeps the shadow study dates picked under the "21 March" option (10 April): the
        // option restored with them no longer puts its 21 March over them, which the shadow render then took (a method
        // and camera type picked, as closing saves the inputs only with both). Its shadow image type, saved with the
        // combined shadows box ticked, is ticked again (the combined mode's flags picked the plain image).
        [Fact]
        public void Render_form_reopened_keeps_the_picked_shadow_dates()
        {
            var ui = Ui();
            T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true).Single();
            var picked = new DateTime(2026, 4, 10);
            using (var frm = LoadRenderForm(ui))
            {
                Find<RadioButton>(frm, "radioButton_FullShadow").Checked = Find<CheckBox>(frm, "chk_combinedShadows").Checked = true;
                Find<ComboBox>(frm, "comboBox_RaytracingMethod").SelectedIndex = Find<ComboBox>(frm, "cmb_CameraType").SelectedIndex = 0;
                Find<ComboBox>(frm, "comboBox_ShadowDates").SelectedIndex = 0;
                Find<DateTimePicker>(frm, "datetime_SolarSt").Value = Find<DateTimePicker>(frm, "datetime_SolarEnd").Value = picked;
                frm.GetType().GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { new FormClosingEventArgs(CloseReason.UserClosing, false) });
            }
            using (var frm = LoadRenderForm(ui))
            {
                Assert.Equal(new[] { picked, picked }, new[] { Find<DateTimePicker>(frm, "datetime_SolarSt").Value.Date, Find<DateTimePicker>(frm, "datetime_SolarEnd").Value.Date });
                Assert.True(Find<RadioButton>(frm, "radioButton_FullShadow").Checked);
            }
        }

        // The render form reopened keeps the DGP factor picked with its default box unticked (3): the box's handler, run
        // again once the factor is restored, put the default 7 over it, which the next close saved.
        [Fact]
        public void Render_form_reopened_keeps_the_DGP_factor()
        {
            var ui = Ui();
            T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true).Single();
            using (var frm = LoadRenderForm(ui))
            {
                Find<ComboBox>(frm, "comboBox_RaytracingMethod").SelectedIndex = Find<ComboBox>(frm, "cmb_CameraType").SelectedIndex = 0;
                Find<CheckBox>(frm, "chk_DGPDefault").Checked = false;
                Find<TextBox>(frm, "txt_DGPFact").Text = "3";
                frm.GetType().GetMethod("OnFormClosing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { new FormClosingEventArgs(CloseReason.UserClosing, false) });
            }
            using (var frm = LoadRenderForm(ui))
                Assert.Equal(("3", false), (Find<TextBox>(frm, "txt_DGPFact").Text, Find<CheckBox>(frm, "chk_DGPDefault").Checked));
        }

        // The material library offers the types it makes and shows: a stored diffuse material picked in the tree shows as
        // Diffuse, and added again under a new name it is a diffuse material (the list held only Radiance, which Add refused
        // as a wrong material type, and Dielectric: the picked diffuse material showed as Radiance).
        [Fact]
        public void Material_library_shows_and_adds_a_diffuse_material()
        {
            var ui = Ui();
            Directory.CreateDirectory(Helper.GetResourceFolder()); // the preview's checker image goes there (the installer makes it)
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var (lib, diffuse) = (MaterialLibrary.Instance, new Diffuse(new LightVector(0.2)).ToString());
            var groups = lib.MaterialGroups;
            lib.MaterialGroups = new List<string> { "Walls" };
            var wall = new MaterialDetails("Wall 0.2", Material_Types.Diffuse, diffuse, "Walls");
            lib.AddToLibrary(wall);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { f.Close(); break; } };
            timer.Start();
            try
            {
                using (var ctrl = new MaterialLibraryCtrl(ui) { ActiveMaterialID = wall.ID })
                {
                    T Find<T>(string name) where T : Control => (T)ctrl.Controls.Find(name, true).Single();
                    ctrl.Populate();
                    typeof(MaterialLibraryCtrl).GetField("RenderPreview", flags).SetValue(ctrl, false); // no preview render
                    typeof(UserControl).GetMethod("OnLoad", flags).Invoke(ctrl, new object[] { EventArgs.Empty });
                    Find<TreeView>("treeView1").SelectedNode = Find<TreeView>("treeView1").Nodes.Find(wall.Name, true).Single();
                    Assert.Equal("Diffuse", Find<ComboBox>("comboBox_MaterialTypes").Text);
                    Find<TextBox>("textBox_Name").Text = "Wall copy";
                    Find<Button>("button_AddMaterial").PerformClick();
                    var copy = lib.FindBy("wall copy");
                    Assert.Equal((Material_Types.Diffuse, diffuse), (copy?.Type, copy?.MaterialString));
                }
            }
            finally
            {
                timer.Dispose();
                lib.Remove(wall.ID);
                if (lib.FindBy("wall copy") is MaterialDetails copy) lib.Remove(copy.ID);
                lib.MaterialGroups = groups;
            }
        }

        // A task's job done with no service details leaves the task's row as it was (the details were read for a message,
        // and the null reference marked the row failed: "BeginOnTaskCompleted ex: Object reference ...").
        [Fact]
        public void Task_form_job_done_without_service_details_leaves_the_task_row()
        {
            Ui();
            using (var frm = new TaskFrm())
            {
                frm.BindingContext = new BindingContext();
                ((BindingSource)typeof(TaskFrm).GetField("taskDetailsBindingSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(frm)).DataSource = new List<TaskDetails> { new TaskDetails() };
                frm.OnAsyncTaskCompleted(null, null);
                Assert.Equal("", ((DataGridView)frm.Controls.Find("dgvTasks", true).Single()).Rows[0].Cells["imgStatus"].ToolTipText);
            }
        }

        // Settings (SELLARIOSettings): a climate file picked on the project tab and then cancelled
        // leaves the project on the climate file it had (the one the climate calculations read).
        [Fact]
        public void Settings_cancelled_keep_the_project_climate_file()
        {
            WithClimateFiles(() =>
            {
                new AutocadCommand().SELLARIOSettings();
                PickClimateFileAndCancel(System.Windows.Forms.Application.OpenForms["ProjectAndAppSettingsForm"]);
                Assert.EndsWith("AAA_Kept.epw", ProjectDetails.Instance.WeatherFilePath);
            });
        }

        // Two climate files in the settings folder, the project on the first; the settings' message boxes closed.
        private static void WithClimateFiles(Action test)
        {
            Ui();
            var folder = Path.Combine(Helper.GetConfigFolder(), "Climate Files");
            Directory.CreateDirectory(folder);
            var epws = new[] { "AAA_Kept.epw", "ZZZ_Cancelled.epw" }.Select(n => Path.Combine(folder, n)).ToArray();
            foreach (var epw in epws)
                File.WriteAllLines(epw, new[] { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" });
            var old = ProjectDetails.Instance.WeatherFilePath;
            ProjectDetails.Instance.WeatherFilePath = epws[0];
            ProjectDetails.Update();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { f.Close(); break; } };
            timer.Start();
            try
            {
                test();
            }
            finally
            {
                timer.Dispose();
                foreach (var epw in epws) File.Delete(epw);
                ProjectDetails.Instance.WeatherFilePath = old;
                ProjectDetails.Update();
            }
        }

        private static void PickClimateFileAndCancel(Form frm)
        {
            var combo = (ComboBox)frm.Controls.Find("comboBox_ClimateFiles", true).Single();
            combo.SelectedIndex = combo.FindString("ZZZ_Cancelled");
            frm.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
        }

        // The render form loaded as the host shows it (Mono's null render group message closed).
        private static RenderFrm LoadRenderForm(ZENVELORBase ui)
        {
            var frm = new RenderFrm(ui);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { f.Close(); break; } };
            timer.Start();
            frm.GetType().GetMethod("OnLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, new object[] { EventArgs.Empty });
            timer.Dispose();
            return frm;
        }
    }
}
