using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Settings;
using ZENVELOR.WPFControls.ViewModel.RoomProperties;
using SelreVel.Events;
using SelreVel.Service;
using System.Collections.Generic;
using BridaNex;
using static BridaNex.Helper;
using Xunit;
using Room = DrasaVan.DataAccessLayer.Framework.Room;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelreVel.Tests
{
    /// <summary>
    /// The Revit host example's start (OnStartup, the sample house opened, one idle turn), then the
    /// ribbon commands as their buttons run them; WPF panes do not show here, so registration takes
    /// the pane's own business layer and view model.
    /// </summary>
    public class RibbonCommandTests
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "selrevel-tests");
        static readonly UIApplication App;
        static readonly ZENVELOR.UIBase.ZENVELORBase Ui;

        static RibbonCommandTests()
        {
            // The install folder is $ProgramData/Autodesk/ApplicationPlugins/ZallaRiaBrirolia.bundle/Contents/Brirolia.
            var bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            var bundle = Path.Combine(Dir, "ProgramData", "Autodesk", "ApplicationPlugins", "ZallaRiaBrirolia.bundle", "Contents");
            var job = Path.Combine(Dir, "house_Brirolia");
            if (Directory.Exists(job)) Directory.Delete(job, true);
            Directory.CreateDirectory(job);
            Directory.CreateDirectory(bundle);
            Process.Start("ln", $"-sfn \"{bin}\" \"{Path.Combine(bundle, "Brirolia")}\"").WaitForExit();
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Dir, "ProgramData"));
            // The settings templates where the installer leaves them (the plug-in copies them to the user's settings).
            var lists = Directory.CreateDirectory(Path.Combine(Dir, "ProgramData", "SELLARIO Software", "DaylightForRevit", "Model Lists")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(bin, "Settings", "Model Lists"))) File.Copy(file, Path.Combine(lists, Path.GetFileName(file)), true);
            var tags = Directory.CreateDirectory(Path.Combine(Dir, "ProgramData", "SELLARIO Software", "DaylightForRevit", "References", "Parameters")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(bin, "References", "Parameters"))) File.Copy(file, Path.Combine(tags, Path.GetFileName(file)), true);
            // The sample house, with a level name and a door mark the plug-in does not accept; its job folder holds the project details.
            var samples = Path.Combine(bin, "..", "stubs", "Revit", "samples");
            File.WriteAllText(Path.Combine(Dir, "house.txt"), File.ReadAllText(Path.Combine(samples, "house.txt")).Replace("\"Level 2\"", "\"Level|2\"") + "\nDoor 42 level=1 host=13 mark=\"D|1\"\n");
            File.Copy(Path.Combine(samples, "house_Brirolia", "ProjectDetails.xml"), Path.Combine(job, "ProjectDetails.xml"));
            App = RevitHost.Program.Start(Path.Combine(Dir, "house.txt"));

            // As the Register command: the UI base, then the pane's register business layers (internal to the plug-in).
            var plugin = typeof(EventHandlerObject).Assembly;
            var ui = Ui = (ZENVELOR.UIBase.ZENVELORBase)plugin.GetType("SelreVel.Revit.RevitCommand").GetMethod("InitilizeUiBase").Invoke(null, new object[] { new ExternalCommandData(App) });
            var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            transaction.StartTransaction();
            RegisterAll(ui, transaction);
            // The register pane makes RG_ALL of its (one) room; the group form makes the EXISTING group of the model picked
            // through its filter, which refuses the room: the walls, floor, windows and the neighbouring block.
            ui.GroupBll.Add("RG_ALL", ui.RoomBll.GetAll().Select(r => r.Id).ToList(), false);
            Console.SetIn(new StringReader("10 11 12 13 20 30 40 41 50\n"));
            ui.GroupBll.Add("EXISTING", ui.EntityBll.GetEntitiesFromCommand("Select entities for group EXISTING", FilterType.Group, new HashSet<string> { "Rooms" }).ToList(), false);
            transaction.CommitTransaction();
        }

        static (Result, string) Run(string command, string input = "")
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            var message = "";
            try { return (RevitHost.Program.Run(App, command, ref message), output + message); }
            finally { Console.SetOut(stdout); }
        }

        // Start-up: OnStartup defers the ribbon to the host's first idle turn, which makes the plug-in's tab and panel
        // (its buttons stop at the first icon, a WPF image, here).
        [Fact]
        public void Startup_BuildsThePluginsRibbonPanelOnTheFirstIdleTurn()
        {
            Assert.Single(App.GetRibbonPanels());
        }

        // Model tools: Highlight Registered Windows Not in Groups selects the registered windows that neither the
        // PROPOSED nor the SURROUNDING group holds (W1 is proposed, W2 in EXISTING only). The PROPOSED group other
        // tests make (of the EXISTING group's members) is put back after.
        [Fact]
        public void HighlightWindowsNotInGroups_SelectsTheRegisteredWindowOutsideTheProposedGroup()
        {
            var ui = InitilizeUiBase();
            var proposed = ui.GroupBll.GetEntities("PROPOSED");
            var w1 = ui.WindowBll.GetAll().Single(w => w.Name == "W1").Id;
            new EventHandlerObject().Raise(() => { if (proposed != null) ui.GroupBll.Delete("PROPOSED"); ui.GroupBll.Add("PROPOSED", new List<ID> { w1 }, false); }, true);
            App.RaiseIdling();
            try
            {
                Assert.Equal(Result.Succeeded, Run("HighlightWindwowsNotInGroupsCommand").Item1);
                Assert.Equal(new[] { 41L }, App.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
            }
            finally
            {
                App.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
                new EventHandlerObject().Raise(() => { ui.GroupBll.Delete("PROPOSED"); if (proposed != null) ui.GroupBll.Add("PROPOSED", proposed.ToList(), false); }, true);
                App.RaiseIdling();
            }
        }

        // The same with a linked building: its windows are grouped through their link instance, as the calculation's
        // check counts them (GroupBll.GetMissingWindowsCount). PROPOSED holds the house's W1 and the link; only the
        // house's W2 is highlighted, not the link's W2 (element 41 too).
        [Fact]
        public void HighlightWindowsNotInGroups_TakesTheLinkedWindowsOfAGroupedLinkAsGrouped()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "groupblock.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "groupblock.rvt").Replace("number=101", "number=201"));
            File.WriteAllText(Path.Combine(Dir, "grouplink.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "grouplink.rvt") + "\nLink 60 file=groupblock.txt origin=0,40,0\n");
            NewJobFolder("grouplink");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "grouplink.txt"));
                var ui = InitilizeUiBase();
                ProjectDetails.Instance.IncludeEntitiesFromLinks = ProjectDetails.Instance.SelectEntitiesFromLinks = true;
                ui.EntityBll.SetLinkedModelOptions();
                var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                foreach (var id in ui.EntityBll.GetEntitiesByLayer("Windows"))
                {
                    var w = (Window)id.NativeObject;
                    Assert.True(windowBll.Add(new Window { Id = id, Name = w.Name, FloorName = w.FloorName, BuildingName = w.IsFromLinkedModel ? "Block" : "Current", IsFromLinkedModel = w.IsFromLinkedModel, LinkedModelId = w.LinkedModelId }, false, transaction));
                }
                Console.SetIn(new StringReader("40 60\n"));
                ui.GroupBll.Add("PROPOSED", ui.EntityBll.GetEntitiesFromCommand("Select entities for group PROPOSED", FilterType.Group, new HashSet<string> { "Rooms" }).ToList(), false);
                transaction.CommitTransaction();
                Assert.Equal(4, ui.WindowBll.GetAll().Count);

                var (result, output) = Run("HighlightWindwowsNotInGroupsCommand");
                Assert.Equal(Result.Succeeded, result);
                Assert.Contains("1 Windows are not in Proposed or Surrounding Group", output);
                Assert.Equal(new[] { 41L }, App.ActiveUIDocument.Selection.GetElementIds().Select(id => id.Value));
            }
            finally
            {
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
                // The plug-in's window cache filled again from the house.
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                Ui.WindowBll.GetAll();
            }
        }

        // Model tools: Purge Orphaned Linked Model Registrations deletes the registration data a linked model leaves
        // behind once its link is deleted (the room registered in the block linked as 60).
        [Fact]
        public void PurgeLinkedModelRegs_DeletesTheRegistrationsOfADeletedLink()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "purgeblock.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "purgeblock.rvt").Replace("number=101", "number=201"));
            File.WriteAllText(Path.Combine(Dir, "purge.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "purge.rvt") + "\nLink 60 file=purgeblock.txt origin=0,40,0\n");
            NewJobFolder("purge");
            try
            {
                var doc = App.OpenAndActivateDocument(Path.Combine(Dir, "purge.txt")).Document;
                var ui = InitilizeUiBase();
                ProjectDetails.Instance.IncludeEntitiesFromLinks = ProjectDetails.Instance.SelectEntitiesFromLinks = true;
                ui.EntityBll.SetLinkedModelOptions();
                var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var id = ui.EntityBll.GetEntitiesByLayer("Rooms").Single(i => ((Room)i.NativeObject).IsFromLinkedModel);
                var linked = (Room)id.NativeObject;
                var room = new Room { Id = id, Name = linked.Name, FloorName = linked.FloorName, BuildingName = "Current", IsFromLinkedModel = true, LinkedModelId = linked.LinkedModelId };
                new RoomWorkingPlaneVM(new Room()).GetDetail(room);
                Assert.True(roomBll.Add(room, null, -1, false, transaction));
                transaction.CommitTransaction();
                Func<bool> stored = () => new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ExtensibleStorage.DataStorage)).Any(d => d.Name == "60");
                Assert.True(stored());
                using (var t = new Transaction(doc, "Delete link")) { t.Start(); doc.Delete(new ElementId(60)); t.Commit(); }

                Assert.Equal(Result.Succeeded, Run("PurgeLinkedModelRegs").Item1);
                Assert.False(stored());
            }
            finally
            {
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        [Fact]
        public void RegisteredRoomsAndWindows_AreExported()
        {
            var (result, output) = Run("ExportRoomsWindows");
            Assert.Equal(Result.Succeeded, result);
            var exported = SerializationHelper.ProtoBufHelper.DeSerialize<ServiceDetails>(Path.Combine(Dir, "house_Brirolia", "registeredEntities.ent"));
            Assert.Equal(new[] { "101" }, exported.Rooms.Select(r => r.Name));
            // Room 101's floor inside the walls: 19 ft x 14 ft.
            Assert.Equal(19 * 14 * 0.3048 * 0.3048, exported.Rooms.Single().Face.Area, 6);
            Assert.Equal(2, exported.Windows.Count);
            Assert.Contains("1 Rooms and 2 Windows have been exported", output);
            // W2 deleted in the model (as the user deletes it): the next export leaves it out.
            var doc = App.ActiveUIDocument.Document;
            var w2 = doc.GetElement(new ElementId(41));
            using (var t = new Transaction(doc, "Delete")) { t.Start(); doc.Delete(w2.Id); t.Commit(); }
            try { Assert.Contains("1 Rooms and 1 Windows have been exported", Run("ExportRoomsWindows").Item2); }
            finally
            {
                // W2 back, and the plug-in's window cache filled again from the house.
                typeof(Element).GetField("deleted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(w2, false);
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                Ui.WindowBll.GetAll();
            }
        }

        [Fact]
        public void OpenHostLevelFloorPlanView_ActivatesThePickedRoomsLevelPlan()
        {
            var (result, _) = Run("OpenHostLevelFloorPlanView", "1\n30\n");
            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("Level 1", App.ActiveUIDocument.ActiveView.Name);
        }

        // Window names are the marks of windows, doors, curtain panels and generic models (the window listing's
        // categories): the door's mark is cleaned with the level name.
        [Fact]
        public void ReplaceUnSupportedCharacters_RenamesTheLevelAndTheDoorMark()
        {
            var (result, output) = Run("ReplaceUnSupportedCharacters");
            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("2 names changed", output);
            var levels = new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(Level)).Select(l => l.Name);
            Assert.Equal(new[] { "Level 1", "Level2" }, levels.OrderBy(n => n));
            Assert.Equal("D1", App.ActiveUIDocument.Document.GetElement(new ElementId(42)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString());
        }

        // Reports: the export dialog's service writes the CSV report of the RG_ALL group's rooms (its
        // generator runs on a worker thread, the rest on the host's message loop); W1's row carries the
        // building, level, room number and window mark read back from the model and the VSC results the VSC
        // writer put on the window (38.886 existing, 15.599 proposed; rounded to 2 places, written with 6), facing south.
        [Fact]
        public void ReportExportService_WritesTheGroupsCsvReport()
        {
            var w1 = Ui.WindowBll.GetAll().Single(w => w.Name == "W1");
            w1.SkyComponents = new[] { 38.886, 15.599, -1, -1, -1, -1, -1, -1 };
            new EventHandlerObject().Raise(() => ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(CalculationType.VSC).WriteResults(
                new ServiceDetails { Calc_Type = CalculationType.VSC, Regulation = Regulations.BR209, Windows = new List<Window> { w1 }, RenderingGroups = new List<GROUPS> { GROUPS.EXISTING } }), true);
            App.RaiseIdling();
            var service = new ZENVELOR.CommonForms.Service.ReportExportService(Ui);
            service.ExportReport(false, true, false, new List<CalculationInfo> { new CalculationInfo(CalculationType.VSC, Regulations.BR209, true, false, true, true) { GroupName = "RG_ALL" } });
            var file = Path.Combine(service.reportDir, "house-VSC.csv");
            for (int i = 0; i < 50 && !(File.Exists(file) && File.ReadAllText(file).Contains("Window Ref")); i++) { System.Threading.Thread.Sleep(200); System.Windows.Forms.Application.DoEvents(); }
            Assert.Contains("Room Ref,Room Attribute,Property Type,Room Use,Window Ref,Window Attribute,VSC Existing,VSC Proposed", File.ReadAllText(file));
            Assert.Contains("\nCurrent,Level 1,101,,,,W1,,38.890000,15.600000,0.4,NO,180° ,", File.ReadAllText(file));
        }

        // Export after a run on picked entities: a VSC task on the picked window W1 and a DD task on the picked room of a
        // second flat (one regulation, one run, report export on), both calculated by the calculation service, are each
        // reported on their own picks: the VSC report holds W1 (its VSC written back) in room 101 (the export kept the VSC
        // task's windows under the key of the DD task's rooms, which replaced them, so the VSC report showed room 102's
        // window W3, not calculated, for W1).
        [Fact]
        public void ReportExport_AfterARunOnPickedWindowsAndRooms_ReportsEachTasksOwnPicks()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "flats.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "flats.rvt") +
                "\nWall 14 level=1 box=30,0,0,50,0.5,10 material=4 orientation=0,-1,0\nWall 15 level=1 box=49.5,0,0,50,15,10 material=4 orientation=1,0,0\n" +
                "Wall 16 level=1 box=30,14.5,0,50,15,10 material=4 orientation=0,1,0\nWall 17 level=1 box=30,0,0,30.5,15,10 material=4 orientation=-1,0,0\n" +
                "Room 31 name=\"Bed\" number=102 level=1 poly=30.5,0.5;49.5,0.5;49.5,14.5;30.5,14.5 height=9 bounds=14,15,16,17\n" +
                "Window 43 level=1 host=14 to=31 family=\"Fixed\" type=\"1200x1200\" box=36,0,3,40,0.5,7 material=3 mark=W3\n");
            var job = NewJobFolder("flats");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "flats.txt"));
                var ui = InitilizeUiBase();
                DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ExportReport = ReportSettings.Instance.CsvReport = true;
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                RegisterAll(ui, transaction);
                Console.SetIn(new StringReader("10 11 12 13 14 15 16 17 20 40 41 43 50\n"));
                ui.GroupBll.Add("EXISTING", ui.EntityBll.GetEntitiesFromCommand("Select entities for group EXISTING", FilterType.Group, new HashSet<string> { "Rooms" }).ToList(), false);
                transaction.CommitTransaction();
                Convert(false);
                var service = new Service(ui);
                Console.SetIn(new StringReader("40\n"));
                Assert.Equal(1, service.GetEntitiesFromCommand("window", Regulations.BRE));
                Console.SetIn(new StringReader("31\n"));
                Assert.Equal(1, service.GetEntitiesFromCommand("room", Regulations.BRE));
                var tasks = new[] { CalculationType.VSC, CalculationType.DD }.Select(type => service.CreateTaskDetails(type, GROUPS.EXISTING, "Selected Items", false,
                    new CalculationInfo(type, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE)).ToList();
                tasks[1].Id = 1;
                var file = Path.Combine(job, "Reports", "flats-VSC.csv");
                service.RunTasks(tasks);
                App.RaiseIdling();
                var vsc = service.AllSent.ToList().Select(sent => Calculate(service, sent)).ToList()[0].Windows.Single().SkyComponents[0];
                for (int i = 0; i < 50 && !(File.Exists(file) && File.ReadAllText(file).Contains("Window Ref")); i++) { System.Threading.Thread.Sleep(200); System.Windows.Forms.Application.DoEvents(); }
                Assert.Contains("\nCurrent,Level 1,101,,,,W1,," + Math.Round(vsc, 2).ToString("F6", System.Globalization.CultureInfo.InvariantCulture) + ",", File.ReadAllText(file));
                Assert.DoesNotContain("W3", File.ReadAllText(file));
            }
            finally
            {
                DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ExportReport = ReportSettings.Instance.CsvReport = false;
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                // The plug-in's window cache filled again from the house.
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        // Report export of a room group: room 102, deleted from its plan (Revit keeps it, not placed: no location, no
        // boundary), is left out of RG_ALL's VSC report, as the room lists leave it out; reading the group stopped at it
        // ("Could not determine face for room"), so no report was written, not even room 101's windows.
        [Fact]
        public void ReportExport_OfARoomGroupLeavesOutARoomDeletedFromItsPlan()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "pair.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "pair.rvt") +
                "\nRoom 31 name=\"Bed\" number=102 level=1 poly=30.5,0.5;49.5,0.5;49.5,14.5;30.5,14.5 height=9\n");
            var job = NewJobFolder("pair");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "pair.txt"));
                var ui = InitilizeUiBase();
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                RegisterAll(ui, transaction);
                ui.GroupBll.Add("RG_ALL", ui.RoomBll.GetAll().Select(r => r.Id).ToList(), false);
                transaction.CommitTransaction();
                var room = App.ActiveUIDocument.Document.GetElement(new ElementId(31));
                typeof(Element).GetProperty("Location").SetValue(room, null);
                ((System.Collections.IList)typeof(SpatialElement).GetField("polygon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(room)).Clear();
                var service = new ZENVELOR.CommonForms.Service.ReportExportService(ui);
                service.ExportReport(true, true, false, new List<CalculationInfo> { new CalculationInfo(CalculationType.VSC, Regulations.BR209, true, false, true, true) { GroupName = "RG_ALL" } });
                var file = Path.Combine(job, "Reports", "pair-VSC.csv");
                for (int i = 0; i < 50 && !(File.Exists(file) && File.ReadAllText(file).Contains("Window Ref")); i++) { System.Threading.Thread.Sleep(200); System.Windows.Forms.Application.DoEvents(); }
                Assert.Contains("\nCurrent,Level 1,101,,,,W1,", File.Exists(file) ? File.ReadAllText(file) : "no report");
            }
            finally
            {
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        // A new job folder for the model, with the house's project details.
        static string NewJobFolder(string model)
        {
            var job = Path.Combine(Dir, model + "_Brirolia");
            if (Directory.Exists(job)) Directory.Delete(job, true);
            Directory.CreateDirectory(job);
            File.Copy(Path.Combine(Dir, "house_Brirolia", "ProjectDetails.xml"), Path.Combine(job, "ProjectDetails.xml"));
            return job;
        }

        // As the register pane: every room of the active document with the pane's room settings (its working plane
        // control), and every window.
        static void RegisterAll(ZENVELOR.UIBase.ZENVELORBase ui, IConnectionDal transaction)
        {
            var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
            var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
            foreach (var id in ui.EntityBll.GetEntitiesByLayer("Rooms"))
            {
                var room = new Room { Id = id, Name = ((Room)id.NativeObject).Name, FloorName = ((Room)id.NativeObject).FloorName, BuildingName = "Current" };
                new RoomWorkingPlaneVM(new Room()).GetDetail(room);
                Assert.True(roomBll.Add(room, null, -1, false, transaction));
            }
            foreach (var id in ui.EntityBll.GetEntitiesByLayer("Windows"))
                Assert.True(windowBll.Add(new Window { Id = id, Name = ((Window)id.NativeObject).Name, FloorName = ((Window)id.NativeObject).FloorName, BuildingName = "Current" }, false, transaction));
        }

        class Service : CalculationServiceRevit
        {
            public Service(ZENVELOR.UIBase.ZENVELORBase ui = null) : base(ui ?? Ui) { }
            public ServiceDetails Sent => serviceDetailsList.Single();
            public List<ServiceDetails> AllSent => serviceDetailsList;
            public void JobDone(ServiceDetails returned) => WriteResult(returned);
        }

        // The calculation dialog's Convert: the model groups converted on the host's idle turn, before tasks are added
        // (a task is refused while its groups' converted grids, content/<GROUP>.grd, are missing).
        static List<ModelDetails> Convert(bool radiance)
        {
            List<ModelDetails> models = null;
            new EventHandlerObject().Raise(() =>
            {
                var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
                converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
                models = converter.ConvertModel(radiance, false, Ui.GetTranslationPoint());
                models.ForEach(converter.SaveModelDetails);
            }, true);
            App.RaiseIdling();
            return models;
        }

        // The project's weather file: one midsummer day at 51.5 N, the sun out from 6:00 to 21:00.
        static void UseOneDayWeatherFile()
        {
            var epw = Path.Combine(Dir, "house.epw");
            File.WriteAllLines(epw, new[] { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" }.Concat(Enumerable.Range(1, 7).Select(i => "HEADER" + i))
                .Concat(Enumerable.Range(1, 24).Select(h => $"2021,6,21,{h},60,?,15,10,80,100000,0,0,300,{(h > 5 && h < 21 ? 400 : 0)},{(h > 5 && h < 21 ? 300 : 0)},{(h > 5 && h < 21 ? 150 : 0)},0,0,0,0,1,2")));
            ProjectDetails.Instance.WeatherFilePath = epw;
            ProjectDetails.Instance.WeatherInfo = new DrasaVan.BusinessLayer.EpwImporter().Import(epw);
        }

        // As LocalTask runs the sent task: the calculation service (as the given product, where one is given) is given the
        // models RunTasks loads for the task's groups and the run's settings, then calculates the task; the details it
        // returns, complete, go to JobDone, which the next idle turn writes back.
        static ServiceDetails Calculate(Service service, ServiceDetails sent, Helper product = null)
        {
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            var calculation = new BriroliaService.RasterizeService();
            calculation.BeginModelCalc(sent.RenderingGroups.ToDictionary(g => g, g => converter.LoadModelDetails(g, true)), ProjectDetails.Instance, DrasaVan.BusinessLayer.Settings.Settings.Instance, MaterialLibrary.Instance);
            var current = typeof(Helper).GetField("current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var host = current.GetValue(null);
            ServiceDetails returned;
            try
            {
                current.SetValue(null, product ?? host);
                returned = calculation.EndEntityCalc(calculation.BeginEntityCalc(sent, null, null));
            }
            finally { current.SetValue(null, host); }
            Assert.True(returned.IsComplete, returned.Tag);
            service.JobDone(returned);
            App.RaiseIdling();
            return returned;
        }

        // Calculation: with the EXISTING group made (as the group form makes it) and the translation point
        // recorded (as the calculation dialog does on opening), CalculationServiceRevit hands a VSC task and
        // an APSH task (windows chosen over rooms in the report settings) to the host's next idle turn, where
        // the group's registered windows are prepared for it. The calculation service computes them (VSC: at
        // most 40 for a vertical window; APSH: the existing annual hours' share, in per cent) and the next idle
        // turn writes what it computed onto the window elements.
        [Fact]
        public void CalculationServiceRevit_PreparesTheGroupsWindowsAndWritesTheirResultsBack()
        {
            ReportSettings.Instance.CalcRoomSunlights = false;
            UseOneDayWeatherFile();
            ProjectDetails.Instance.ApshWeatherData = true;
            Convert(false);
            foreach (var (type, regulation, read, max) in new (CalculationType, Regulations, Func<Window, double>, double)[] {
                (CalculationType.VSC, Regulations.BR209, w => w.SkyComponents[0], 40),
                (CalculationType.APSH, Regulations.BRE, w => w.SunlightSummerExisting, 100) })
            {
                var service = new Service();
                var info = new CalculationInfo(type, regulation, true, false, true);
                var task = service.CreateTaskDetails(type, GROUPS.EXISTING, "EXISTING", false, info, RenderingMethod.CPU, false, regulation);
                new EventHandlerObject().Raise(() => { Ui.GetTranslationPoint(); }, true);
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { task });
                Assert.Equal(0, task.Count);
                App.RaiseIdling();
                Assert.Equal(2, task.Count);
                var returned = Calculate(service, service.Sent);
                var written = read(Ui.WindowBll.GetAll().Single(w => w.Name == returned.Windows[0].Name));
                Assert.InRange(written, 1, max);
                Assert.Equal(read(returned.Windows[0]), written);
            }
            ReportSettings.Instance.CalcRoomSunlights = true;
            ProjectDetails.Instance.ApshWeatherData = false;
        }

        // Convert: the glass of a registered window in the Radiance model (winsmaterial.rad, which oconv and the engines read)
        // is its transmittance back to the normal one (/ 0.91), times its frame factor and its maintenance factor: W1 with
        // T 0.68, frame 0.8 and loss 0.1 (exposure 0.5, vertical) is 0.68 / 0.91 x 0.8 x 0.95 = 0.567912, Radiance glass
        // transmissivity 0.619119. Dropping the / 0.91 or the maintenance factor passed every test.
        [Fact]
        public void Convert_GivesARegisteredWindowsGlassItsTransmittanceFrameFactorAndLoss()
        {
            var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
            void Set(double t, double gm, double loss, int type)
            {
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var w1 = Ui.WindowBll.GetAll().Single(w => w.Name == "W1");
                (w1.GlazingTransmitance, w1.GlazeMulitplier, w1.DaylightLoss, w1.ExposureMultiplierType) = (t, gm, loss, type);
                windowBll.Update(w1, w1.UniqueId, false, transaction);
                transaction.CommitTransaction();
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            }
            var before = Ui.WindowBll.GetAll().Single(w => w.Name == "W1");
            var (t0, gm0, loss0, type0) = (before.GlazingTransmitance, before.GlazeMulitplier, before.DaylightLoss, before.ExposureMultiplierType);
            Set(0.68, 0.8, 0.1, 1);
            try
            {
                Convert(true);
                var glass = File.ReadAllText(Directory.GetFiles(Path.Combine(Dir, "house_Brirolia"), "winsmaterial.rad", SearchOption.AllDirectories).Single());
                Assert.Contains("void glass m200001\n0\n0\n4 0.619119 0.619119 0.619119 1.520000", glass.Replace("\r", ""));
            }
            finally { Set(t0, gm0, loss0, type0); }
        }

        // Query Revit Material For Face: the picked face's material, its element's category and the reflectance the
        // conversion gives it (the colour 150, 80, 60 decoded by gamma 1 / 0.45: 0.308, 0.076, 0.04); no test ran the command.
        [Fact]
        public void QueryMaterialCommand_ShowsThePickedFacesMaterialCategoryAndReflectance()
        {
            var (result, output) = Run("QueryMaterialCommand", "10/0\n");
            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("Material: Brick\nCategory: Walls\nReflectance: 0.308, 0.076, 0.04", output.Replace("\r", ""));
        }

        // Room results: BREEAM DF, EN 17037 sDA, BREEAM daylight illuminance and view tasks on the RG_ALL rooms
        // in the EXISTING model, computed by the calculation service's DravoVan engines through the Radiance stand-in (on
        // PATH and as the Radiance bin folder; DF tasks need epw2wea) on the model as the calculation dialog's Convert leaves
        // it (the Radiance sky patches sDA and DI read, the grid scene the view engine traces) and a one-day weather file,
        // are written back by the next idle turn: each result goes on the room and its result image becomes the texture of
        // the room's result face (the Default material's appearance asset duplicated, as in a Revit template); preparing
        // the task again clears that result face.
        [Fact]
        public void CalculationServiceRevit_WritesTheRoomsResultsAndResultImagesBack()
        {
            var radiance = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs"));
            Environment.SetEnvironmentVariable("PATH", radiance + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("RADIANCE_BIN", radiance);
            // The sample project's DF sky (the settings test's save leaves a CIE sky the writer's sky factory has no branch for).
            ProjectDetails.Instance.DaylightFactorSkyType = SkyType.Overcast;
            UseOneDayWeatherFile();
            Convert(true);
            foreach (var (type, regulation, result, min, max) in new (CalculationType, Regulations, Func<Room, double>, double, double)[] {
                (CalculationType.DF, Regulations.BREEAM, r => r.AverageDaylightFactor[Regulations.BREEAM].Result[0], 0.5, 1),
                (CalculationType.SDA, Regulations.EN17037, r => r.DaylightAutonomyResults[(int)Results.Median_lux], 1, 100000),
                (CalculationType.DI, Regulations.BREEAM, r => r.DaylightAutonomyResults[12], 1, 100000), // the average annual lux DIBREEAMResults reads
                (CalculationType.View, Regulations.BRE, r => r.LitAreas[CalculationType.View].Result[5], 0.01, 1) }) // the existing share with a view out
            {
                var service = new Service();
                var info = new CalculationInfo(type, regulation, true, false, true);
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_ALL", false, info, RenderingMethod.CPU, false, regulation) });
                App.RaiseIdling();
                var sent = Calculate(service, service.Sent);
                var room = Ui.RoomBll.GetAll().Single();
                Assert.InRange(result(room), min, max);
                var image = Ui.RoomBll.GetResultTextureImageFilename(room.UniqueId, type, GROUPS.EXISTING, false);
                var doc = App.ActiveUIDocument.Document;
                var material = new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>().Single(m => m.Name == Path.GetFileNameWithoutExtension(image));
                var asset = Assert.IsType<AppearanceAssetElement>(doc.GetElement(material.AppearanceAssetId));
                var diffuse = asset.GetRenderingAsset().FindByName("generic_diffuse");
                Assert.Equal(image, ((Autodesk.Revit.DB.Visual.AssetPropertyString)((Autodesk.Revit.DB.Visual.Asset)diffuse.GetConnectedProperty(0)).FindByName("unifiedbitmap_Bitmap")).Value);
                // The image is as large as the face and its corner lies on the face's corner: half its size off the
                // face's centre, where the face's texture coordinates start.
                Func<string, double> texture = n => ((Autodesk.Revit.DB.Visual.AssetPropertyDouble)((Autodesk.Revit.DB.Visual.Asset)diffuse.GetConnectedProperty(0)).FindByName(n)).Value;
                Assert.Equal(-texture("texture_RealWorldScaleX") / 2, texture("texture_RealWorldOffsetX"), 3);
                Assert.Equal(-texture("texture_RealWorldScaleY") / 2, texture("texture_RealWorldOffsetY"), 3);
                // It covers the 19 ft (228 in) room less the regulation's perimeter offset each side (DF, DI: 0.5 m, 188.63 in).
                Assert.Equal(228 - 2 * sent.GridpointMinDistFromRoomPerimeter / 0.0254, texture("texture_RealWorldScaleX"), 2);
                new Service().RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_ALL", false, info, RenderingMethod.CPU, false, regulation) });
                App.RaiseIdling();
                Assert.DoesNotContain(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements(), e => e.Name == material.Name);
            }
            // With texture results off in the settings, a DF task (computed as above) is drawn
            // as an analysis mesh on the room's floor face in its level's plan view under the DF_EXISTING result
            // schema; preparing the task again takes the drawing off.
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = false;
            try
            {
                var service = new Service();
                var info = new CalculationInfo(CalculationType.DF, Regulations.BREEAM, true, false, true);
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.DF, GROUPS.EXISTING, "RG_ALL", false, info, RenderingMethod.CPU, false, Regulations.BREEAM) });
                App.RaiseIdling();
                var sent = Calculate(service, service.Sent);
                var doc = App.ActiveUIDocument.Document;
                var sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Single(v => v.Name == "Level 1"));
                var drawn = sfm.GetSpatialFieldPrimitives().Select(sfm.GetPrimitiveData).Where(p => sfm.GetResultSchema(p.ResultIndex).Name == "DF_EXISTING").ToList();
                Assert.Equal(sent.Rooms.Single().AreaGridPoints.Count, drawn.Single().Values.Count);
                new Service().RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.DF, GROUPS.EXISTING, "RG_ALL", false, info, RenderingMethod.CPU, false, Regulations.BREEAM) });
                App.RaiseIdling();
                Assert.DoesNotContain(sfm.GetSpatialFieldPrimitives().Select(sfm.GetPrimitiveData), p => sfm.GetResultSchema(p.ResultIndex).Name == "DF_EXISTING");
            }
            finally { DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = true; }
        }

        // Analysis results (texture results off) of a DF and a rights-of-light DF result on the room, drawn by their
        // writers: clearing the DF results of the annex (a copy of the house: the same element ids), as a DF task's
        // preparation there does, leaves the house's drawing (the drawn primitives were kept by element id and layer
        // alone, across documents); clearing the house's DF results takes off its DF drawing only (the ROLDF drawing
        // went too: its display style's name, ROLDF_EXISTING, holds DF_EXISTING).
        [Fact]
        public void ClearingDfAnalysisResults_KeepsTheRolDfAndTheOtherDocumentsResults()
        {
            DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = false;
            try
            {
                var room = Ui.RoomBll.GetAll().Single();
                room.AreaGridPoints = new List<GridPoint> { new GridPoint(new LightVector(room.Face.Centre.X, room.Face.Centre.Y, room.CalculationHeight), new LightVector(0, 0, 1), new[] { 2.0, 0 }) };
                Func<CalculationType, ServiceDetails> details = type => new ServiceDetails { Calc_Type = type, SkyDistrib = SkyType.NoSky, Rooms = new List<Room> { room }, RenderingGroups = new List<GROUPS> { GROUPS.EXISTING } };
                Action<bool, CalculationType[]> draw = (clear, types) =>
                {
                    new EventHandlerObject().Raise(() =>
                    {
                        foreach (var type in types)
                            ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(type).WriteResults(details(type));
                        if (clear) ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(CalculationType.DF).ClearResults(details(CalculationType.DF));
                    }, true);
                    App.RaiseIdling();
                };
                Func<IEnumerable<string>> drawn = () =>
                {
                    var sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Single(v => v.Name == "Level 1"));
                    return sfm.GetSpatialFieldPrimitives().Select(sfm.GetPrimitiveData).Select(p => sfm.GetResultSchema(p.ResultIndex).Name).OrderBy(n => n).ToList();
                };
                draw(false, new[] { CalculationType.DF, CalculationType.ROLDF });
                InTheAnnex(() =>
                {
                    // The annex's command start loads the settings again.
                    InitilizeUiBase();
                    DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = false;
                    draw(true, new[] { CalculationType.DF });
                    Assert.DoesNotContain("DF_EXISTING", drawn());
                });
                Assert.Equal(new[] { "DF_EXISTING", "ROLDF_EXISTING" }, drawn());
                // Each legend drawn since takes the one legend text type, found again by its type name.
                Assert.Single(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).ToElements(), e => e.Name == "SELLARIO_Legend_Text");
                draw(true, new CalculationType[0]);
                Assert.Equal(new[] { "ROLDF_EXISTING" }, drawn());
            }
            finally { DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = true; }
        }

        // Analysis results (texture results off) of a room and of a linked room with the same element id (a link is
        // another document, whose ids repeat the host's): clearing the host room's DF results, as a DF task's
        // preparation on it does, leaves the linked room's drawing (the drawn primitives were kept by element id,
        // layer and document, not by link, so the linked room's went too).
        [Fact]
        public void ClearingDfAnalysisResults_KeepsTheLinkedRoomWithTheSameElementId()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "twinblock.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "twinblock.rvt").Replace("number=101", "number=201"));
            File.WriteAllText(Path.Combine(Dir, "twin.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "twin.rvt") + "\nLink 60 file=twinblock.txt origin=0,40,0\n");
            var job = NewJobFolder("twin");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "twin.txt"));
                var ui = InitilizeUiBase();
                DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = false;
                ProjectDetails.Instance.IncludeEntitiesFromLinks = ProjectDetails.Instance.SelectEntitiesFromLinks = true;
                ui.EntityBll.SetLinkedModelOptions();
                var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                foreach (var id in ui.EntityBll.GetEntitiesByLayer("Rooms"))
                {
                    var detected = (Room)id.NativeObject;
                    var room = new Room { Id = id, Name = detected.Name, FloorName = detected.FloorName, BuildingName = "Current", IsFromLinkedModel = detected.IsFromLinkedModel, LinkedModelId = detected.LinkedModelId };
                    new RoomWorkingPlaneVM(new Room()).GetDetail(room);
                    Assert.True(roomBll.Add(room, null, -1, false, transaction));
                }
                transaction.CommitTransaction();
                var rooms = ui.RoomBll.GetAll().OrderBy(r => r.Name).ToList();
                Assert.Equal(new[] { ("101", 30L), ("201", 30L) }, rooms.Select(r => (r.Name, r.Id.SerializableId)));
                // One grid point at each floor's middle: (10, 7.5) ft in the host, (10, 47.5) ft for the link placed 40 ft north.
                rooms.ForEach(r => r.AreaGridPoints = new List<GridPoint> { new GridPoint(new LightVector(r.Face.Centre.X, r.Face.Centre.Y, r.CalculationHeight), new LightVector(0, 0, 1), new[] { 2.0, 0 }) });
                Func<List<Room>, ServiceDetails> details = list => new ServiceDetails { Calc_Type = CalculationType.DF, SkyDistrib = SkyType.NoSky, Rooms = list, RenderingGroups = new List<GROUPS> { GROUPS.EXISTING } };
                new EventHandlerObject().Raise(() =>
                {
                    ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(CalculationType.DF).WriteResults(details(rooms));
                    ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(CalculationType.DF).ClearResults(details(rooms.Take(1).ToList()));
                }, true);
                App.RaiseIdling();
                var sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Single(v => v.Name == "Level 1"));
                var drawn = sfm.GetSpatialFieldPrimitives().Select(sfm.GetPrimitiveData).Where(p => sfm.GetResultSchema(p.ResultIndex).Name == "DF_EXISTING").ToList();
                var point = Assert.Single(Assert.Single(drawn).Points);
                Assert.Equal((10.0, 47.5), (Math.Round(point.X, 3), Math.Round(point.Y, 3)));
            }
            finally
            {
                DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage = true;
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        // ADF report of an upper storey: the house's room and its south window W1 on Level 2 (10 ft up), the window's
        // proposed sky component written back by the ADF writer (30), then the export service's ADF CSV. The split-flux ADF
        // measures the window's centre from the room's floor (1.524 m), as on the ground floor; from the project's zero
        // (4.572 m, above the 2.743 m ceiling) the wall above it went negative and W1 read 0.497 for 0.783.
        [Fact]
        public void AdfReport_MeasuresAnUpperStoreyWindowFromItsRoomsFloor()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "upper.txt"), string.Join("\n", "Document title=\"upper.rvt\"", "Level 1 name=\"Level 1\" elevation=0", "Level 2 name=\"Level 2\" elevation=10",
                "Material 3 name=\"Glass\" color=200,220,255 transparency=80", "Material 4 name=\"Brick\" color=150,80,60", "View 7 name=\"{3D}\" type=ThreeD active=1",
                "Wall 10 level=2 box=0,0,10,20,0.5,20 material=4 orientation=0,-1,0", "Wall 11 level=2 box=19.5,0,10,20,15,20 material=4 orientation=1,0,0",
                "Wall 12 level=2 box=0,14.5,10,20,15,20 material=4 orientation=0,1,0", "Wall 13 level=2 box=0,0,10,0.5,15,20 material=4 orientation=-1,0,0",
                "Room 30 number=201 level=2 poly=0.5,0.5;19.5,0.5;19.5,14.5;0.5,14.5 height=9 bounds=10,11,12,13",
                "Window 40 level=2 host=10 to=30 family=\"Fixed\" type=\"1200x1200\" box=6,0,13,10,0.5,17 material=3 mark=W1") + "\n");
            var job = NewJobFolder("upper");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "upper.txt"));
                var ui = InitilizeUiBase();
                var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
                var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                var id = ui.EntityBll.GetEntitiesByLayer("Rooms").Single();
                var room = new Room { Id = id, Name = ((Room)id.NativeObject).Name, FloorName = ((Room)id.NativeObject).FloorName, BuildingName = "Current" };
                new RoomWorkingPlaneVM(new Room()).GetDetail(room);
                Assert.True(roomBll.Add(room, null, -1, false, transaction));
                // The register pane's glazing defaults (transmittance 0.68, frame factor 0.8).
                id = ui.EntityBll.GetEntitiesByLayer("Windows").Single();
                Assert.True(windowBll.Add(new Window { Id = id, Name = "W1", FloorName = "Level 2", BuildingName = "Current", GlazingTransmitance = 0.68, GlazeMulitplier = 0.8 }, false, transaction));
                ui.GroupBll.Add("RG_ALL", ui.RoomBll.GetAll().Select(r => r.Id).ToList(), false);
                transaction.CommitTransaction();
                var rooms = ui.RoomBll.GetAll().ToList();
                ui.RoomBll.GetWindows(rooms);
                rooms.Single().Windows.Single().SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, -1, 30 };
                new EventHandlerObject().Raise(() => ZENVELOR.WriteResults.WriteResultsFactory.CreateInstance(CalculationType.ADF).WriteResults(
                    new ServiceDetails { Calc_Type = CalculationType.ADF, Regulation = Regulations.BRE, Rooms = rooms, RenderingGroups = new List<GROUPS> { GROUPS.PROPOSED } }), true);
                App.RaiseIdling();
                var service = new ZENVELOR.CommonForms.Service.ReportExportService(ui);
                var file = Path.Combine(service.reportDir, "upper-ADF.csv");
                File.Delete(file);
                service.ExportReport(false, true, false, new List<CalculationInfo> { new CalculationInfo(CalculationType.ADF, Regulations.BRE, true, false, true, true) { GroupName = "RG_ALL" } });
                for (int i = 0; i < 50 && !(File.Exists(file) && File.ReadAllText(file).Contains(",W1,")); i++) { System.Threading.Thread.Sleep(200); System.Windows.Forms.Application.DoEvents(); }
                var row = File.ReadAllLines(file).Single(l => l.Contains(",W1,")).Split(',');
                // W1 4 x 4 ft glazed 0.8 (1.1892 m2), T 0.68; room 19 x 14 ft, 9 ft high: floor 24.712 m2, surfaces 104.608 m2
                // (reflectance 0.5), walls off W1's wall 14.326 m long, 21.832 m2 below W1's centre and 17.466 m2 above it;
                // floor/walls 0.394, ceiling/walls 0.617; SC 30 raised for the glass to 31.35:
                // 1.1892 x 0.68 x (31.35 / 46.544 + (31.35 x 0.394 + 5 x 0.617) / 52.304) = 0.783.
                Assert.Equal(0.783, double.Parse(row[15], System.Globalization.CultureInfo.InvariantCulture), 3);
            }
            finally
            {
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
                // The house's windows again (the window cache is kept across documents).
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                Ui.WindowBll.GetAll();
            }
        }

        // Load Results of an amenity task on a floor and on a linked floor with the same element id (a link is another
        // document, whose ids repeat the host's), after a later task coloured their solids the other way round: each solid
        // takes its own amenity's colour again (the host's floor fails, 60 of the 120 minutes the pass/fail legend asks;
        // the linked floor passes with 180). The reloaded amenities were paired with the task's by element id alone, so
        // the linked floor's solid took the host's colour and the host's solid kept the later task's.
        [Fact]
        public void LoadResults_ColoursEachAmenitysSolidWhenALinkedFloorHasTheSameElementId()
        {
            var house = App.ActiveUIDocument;
            File.WriteAllText(Path.Combine(Dir, "twinblock.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "twinblock.rvt"));
            File.WriteAllText(Path.Combine(Dir, "twin.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "twin.rvt") + "\nLink 60 file=twinblock.txt origin=0,40,0\n");
            var job = NewJobFolder("twin");
            var labels = Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "AmenityLbl.UIN");
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "twin.txt"));
                var ui = InitilizeUiBase();
                ProjectDetails.Instance.IncludeEntitiesFromLinks = true;
                ui.EntityBll.SetLinkedModelOptions();
                var plugin = typeof(EventHandlerObject).Assembly;
                var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(plugin.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
                Console.SetIn(new StringReader("20\n"));
                var picked = ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                Assert.True(amenityBll.Add(new Amenity { Id = picked, Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false, transaction));
                Assert.True(amenityBll.Add(new Amenity { Id = new ID(new ElementId(20)) { NativeObject = 60L }, IsFromLinkedModel = true, LinkedModelId = 60, Name = "A2", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false, transaction));
                ui.GroupBll.Add("AG_1", ui.AmenityBll.GetAll().Select(a => a.Id).ToList(), false);
                Console.SetIn(new StringReader("10 11 12 13 40 41 50\n"));
                ui.GroupBll.Add("EXISTING", ui.EntityBll.GetEntitiesFromCommand("Select entities for group EXISTING", FilterType.Group, new HashSet<string> { "Rooms" }).ToList(), false);
                transaction.CommitTransaction();
                Convert(false);
                LegendSettings.Instance.LegendMode = LegendMode.PassFail;
                LegendSettings.Update();
                Func<double, double, ServiceDetails> run = (host, link) =>
                {
                    var service = new Service();
                    service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.EXISTING, "AG_1", false, new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                    App.RaiseIdling();
                    foreach (var a in service.Sent.Amenities) a.AreaGridPoints.ForEach(p => p.Results[0] = a.IsFromLinkedModel ? link : host);
                    service.JobDone(service.Sent);
                    App.RaiseIdling();
                    return service.Sent;
                };
                var first = run(60, 180);
                // The label form's amenity solids (Existing, AMENITY), coloured as the results stand.
                var form = (System.Windows.Forms.Form)Activator.CreateInstance(plugin.GetType("SelreVel.Controls.RevitLabelFrm"), ui);
                void Raise(object control, string on, EventArgs args) => control.GetType().GetMethod(on, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
                Raise(form, "OnLoad", EventArgs.Empty);
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Name == "rdbtn_Amnt")).Checked = true;
                ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Name == "checkBox_Existing")).Checked = true;
                ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Text == "AMENITY")).Checked = true;
                Raise(Controls(form).Single(c => c.Name == "button_SelectAll"), "OnClick", EventArgs.Empty);
                Raise(Controls(form).Single(c => c.Name == "button_AddSolids"), "OnClick", EventArgs.Empty);
                Raise(form, "OnFormClosing", new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.UserClosing, false));
                form.Dispose();
                var doc = App.ActiveUIDocument.Document;
                Func<string[]> colours = () => ui.AmenityBll.GetAll().OrderBy(a => a.Name).Select(a => doc.GetElement(new ElementId((int)a.SolidId["AMN"].SerializableId)).GetMaterialIds(true).Select(m => doc.GetElement(m).Name).SingleOrDefault()).ToArray();
                run(180, 60);
                Assert.Equal(new[] { "SELLARIO_ff008000_Material", "SELLARIO_ffffff_Material" }, colours());
                // As the calculation dialog's Load Results runs it: in the Revit context, on a transaction the tasks share, with
                // the task as the run saved it, complete (the amenity writer gives it its Rooms only when it writes).
                var load = new ZENVELOR.CommonForms.LoadResultFrm(ui, false);
                first.Rooms = null;
                load.SetTaskDetails(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { new DrasaVan.DataAccessLayer.Framework.TaskDetails { CalculationType = CalculationType.AMENITY, IsComplete = true, ServiceDetails = first } });
                new EventHandlerObject().Raise(new ServiceDetails { Tag = "PiggyBackConnection" }, sd => { first.ConnectionDal = ((ServiceDetails)sd).ConnectionDal; Assert.Equal(1, load.LoadCalculatedResult(false)); }, true);
                App.RaiseIdling();
                Assert.Equal(new[] { "SELLARIO_ffffff_Material", "SELLARIO_ff008000_Material" }, colours());
            }
            finally
            {
                File.Delete(labels + "X"); // the form saves to <Type>Lbl.UINX
                LegendSettings.Instance.LegendMode = LegendMode.Band;
                LegendSettings.Update();
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        // Amenity results: the floor picked in the register form's manual selection is registered as an
        // amenity of the group AG_1, and an AMENITY task on it prepares its grid points. The write-back is given
        // them with sun hours chosen by hand (the pitched amenity test below runs an amenity through the calculation
        // service; existing: 3 hours on every other point, 1 hour on the rest; proposed the same on the first half of the points
        // and 1 hour on the rest; the BRE target is 2); the next idle turn puts the area meeting the target,
        // and the whole area, on the amenity, colours its result images in the legends' band colours, in pass/fail
        // mode too (as on AutoCAD), and gives its face the loss image of the two groups' result images (passing
        // in both groups in the legend's pass colour, failing in both in its fail colour, passing in the existing group
        // alone in the loss colour); preparing the task again clears both
        // groups' result images and the loss image of each of the amenity's faces; an amenity the engine failed on
        // keeps its lit areas not calculated.
        [Fact]
        public void CalculationServiceRevit_WritesTheAmenitysLitAreaBack()
        {
            var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
            Console.SetIn(new StringReader("20\n"));
            var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
            var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            transaction.StartTransaction();
            Assert.True(amenityBll.Add(new Amenity { Id = picked, Name = ((Amenity)picked.NativeObject).Name, FloorName = ((Amenity)picked.NativeObject).FloorName, BuildingName = "Current", GridSpacing = 1 }, null, false, transaction));
            Ui.GroupBll.Add("AG_1", Ui.AmenityBll.GetAll().Select(a => a.Id).ToList(), false);
            // The group form makes the PROPOSED group as well; both groups are converted for a BOTH task.
            if (!Ui.GroupBll.Exist("PROPOSED")) Ui.GroupBll.Add("PROPOSED", Ui.GroupBll.GetEntities("EXISTING").ToList(), false);
            transaction.CommitTransaction();
            Convert(false);
            var service = new Service();
            var info = new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true);
            var task = service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.BOTH, "AG_1", false, info, RenderingMethod.CPU, false, Regulations.BRE);
            new EventHandlerObject().Raise(() => { Ui.GetTranslationPoint(); }, true);
            service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { task });
            App.RaiseIdling();
            var points = service.Sent.Amenities.Single().AreaGridPoints;
            for (int i = 0; i < points.Count; i++) { points[i].Results[0] = i % 2 == 0 ? 180 : 60; points[i].Results[1] = i < points.Count / 2 ? points[i].Results[0] : 60; }
            // The legends dialog's pass/fail mode draws the result images in the band colours.
            LegendSettings.Instance.LegendMode = LegendMode.PassFail;
            LegendSettings.Update();
            service.JobDone(service.Sent);
            App.RaiseIdling();
            LegendSettings.Instance.LegendMode = LegendMode.Band;
            LegendSettings.Update();
            // The band legend: 0, 30, 60, 90 and 120 minutes (the 2 hour target); the points' 60 and 180 minutes and
            // between them take the 60, 90 and 120 minute colours.
            var band = LegendMode.Band;
            var legend = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(CalculationType.AMENITY, ref band).Values;
            Func<bool, IEnumerable<int>> colours = loss =>
            {
                using (var bmp = new System.Drawing.Bitmap(Ui.AmenityBll.GetResultTextureImageFilename(Ui.AmenityBll.GetAll().Single().UniqueId, CalculationType.AMENITY, GROUPS.EXISTING, loss, "0")))
                    return Enumerable.Range(0, bmp.Width * bmp.Height).Select(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width).ToArgb()).Distinct().OrderBy(c => c).ToList();
            };
            Assert.Equal(legend.Skip(2).Select(v => v.ExPrColor).OrderBy(c => c), colours(false));
            var lossColour = LegendSettings.Instance.GetCalcTypeLegend(CalculationType.AMENITY).LegendValues.LossGainColors?.LossColor.ArgbColor ?? System.Drawing.Color.Red.ToArgb();
            Assert.Equal(new[] { legend.First().ExPrColor, legend.Last().ExPrColor, lossColour }.OrderBy(c => c), colours(true));
            var lit = Ui.AmenityBll.GetAll().Single().LitAreas[CalculationType.AMENITY].Result;
            Assert.InRange(lit[2], 1, 1000);
            Assert.Equal(lit[2] * ((points.Count + 1) / 2) / points.Count, lit[0], 6);
            var loss = Path.GetFileNameWithoutExtension(Ui.AmenityBll.GetResultTextureImageFilename(Ui.AmenityBll.GetAll().Single().UniqueId, CalculationType.AMENITY, GROUPS.EXISTING, true, "0"));
            Assert.Contains(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(Material)).Cast<Material>(), m => m.Name == loss);
            var images = new[] { GROUPS.EXISTING, GROUPS.PROPOSED }.Select(g => Path.GetFileNameWithoutExtension(Ui.AmenityBll.GetResultTextureImageFilename(Ui.AmenityBll.GetAll().Single().UniqueId, CalculationType.AMENITY, g, false, "0"))).ToList();
            Assert.Equal(2, new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(DirectShape)).ToElements().Count(e => images.Contains(e.Name)));
            // Preparing a task of the proposed group alone clears the loss image too (kept under the existing group's name,
            // it compared the proposed result the task replaces) and keeps the existing group's image.
            Assert.Contains(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(DirectShape)).ToElements(), e => e.Name == loss);
            new Service().RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.PROPOSED, "AG_1", false, info, RenderingMethod.CPU, false, Regulations.BRE) });
            App.RaiseIdling();
            Assert.Equal(new[] { images[0] }, new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(DirectShape)).ToElements().Select(e => e.Name).Where(n => images.Contains(n) || n == loss));
            var failed = new Service();
            failed.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.BOTH, "AG_1", false, info, RenderingMethod.CPU, false, Regulations.BRE) });
            App.RaiseIdling();
            Assert.DoesNotContain(new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(DirectShape)).ToElements(), e => images.Contains(e.Name) || e.Name == loss);
            // Written with its points as prepared (-1) and listed as failed, as the engine returns an amenity it fails on: its
            // lit areas stay not calculated (N/R), as on AutoCAD, not 0 m2 (a fail).
            failed.Sent.EntityErrorList = new List<DrasaVan.DataAccessLayer.Framework.ComputableEntity> { failed.Sent.Amenities.Single() };
            failed.JobDone(failed.Sent);
            App.RaiseIdling();
            Assert.Equal(new[] { -1d, -1d }, Ui.AmenityBll.GetAll().Single().LitAreas[CalculationType.AMENITY].Result.Take(2));
        }

        // A pitched mass (its ridge east-west, a 45 degree south slope and a steeper, smaller north one, away from the model) as a Revit
        // amenity: on 21 March 11:00-12:59 at 51.5 N, 0 E, GMT the sun stands 37 to 38.5 degrees up, no more than 20 degrees off south,
        // above the south slope's plane and below the north slope's: the calculation service's amenity engine (on the program's
        // sun positions, as the Academic product) gives each point of the south slope 120 minutes and each of the north slope none;
        // a point without its face's normal counted every sun. The lit area is the south slope's: the whole area shared out over
        // both slopes' points gave less.
        [Fact]
        public void AmenityEngine_OnAPitchedRevitAmenityLightsOnlyTheSouthSlope()
        {
            var doc = App.ActiveUIDocument.Document;
            DirectShape mass;
            using (var t = new Transaction(doc, "Mass"))
            {
                t.Start();
                var (a, b, c) = (new XYZ(0, 40, 0), new XYZ(0, 55, 0), new XYZ(0, 50, 10));
                mass = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Mass));
                mass.SetShape(new List<GeometryObject> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(new List<Autodesk.Revit.DB.Curve> { Autodesk.Revit.DB.Line.CreateBound(a, b), Autodesk.Revit.DB.Line.CreateBound(b, c), Autodesk.Revit.DB.Line.CreateBound(c, a) }) }, XYZ.BasisX, 20) });
                t.Commit();
            }
            var crit = ProjectDetails.Instance.GetAssessmentCriteria(CalculationType.AMENITY, Regulations.BRE);
            try
            {
                var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
                Console.SetIn(new StringReader(mass.Id + "\n"));
                var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                Assert.True(amenityBll.Add(new Amenity { Id = picked, Name = "Pitch", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false, transaction));
                Ui.GroupBll.Add("AG_P", new List<ID> { picked }, false);
                transaction.CommitTransaction();
                Convert(false);
                var service = new Service();
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.EXISTING, "AG_P", false, new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                App.RaiseIdling();
                crit.GetType().GetField("CalcDateMin").SetValue(crit, new DateTime(2010, 3, 21, 11, 0, 0));
                crit.GetType().GetField("CalcDateMax").SetValue(crit, new DateTime(2010, 3, 21, 12, 59, 0));
                var amenity = Calculate(service, service.Sent, new Academic()).Amenities.Single();
                Assert.All(amenity.AreaGridPoints, p => Assert.Equal(p.Normal.Y < 0 ? 120 : 0, p.Results[0]));
                // The next idle turn put each slope's passing share of its area on the amenity: the south slope, 20 ft by 10 ft x sqrt 2.
                Assert.Equal(200 * Math.Sqrt(2) * 0.3048 * 0.3048, Ui.AmenityBll.GetAll().Single(x => x.Id.SerializableId == picked.SerializableId).LitAreas[CalculationType.AMENITY].Result[0], 6);
            }
            finally
            {
                crit.LoadDefaults();
                using (var t = new Transaction(doc, "Delete")) { t.Start(); Ui.GroupBll.Delete("AG_P"); doc.Delete(mass.Id); t.Commit(); }
            }
        }

        // A mass with a courtyard (a 20 ft square with a 10 ft square hole) as a Revit amenity: the task prepares its grid
        // round the hole, and with the same sun hours (set by hand) on every point of both groups the next idle turn puts the
        // face's 300 sq ft, not the 400 sq ft outline, in both groups' lit areas and as the whole area.
        [Fact]
        public void CalculationServiceRevit_ACourtyardsHoleIsLeftOutOfBothGroupsAreas()
        {
            var doc = App.ActiveUIDocument.Document;
            DirectShape mass;
            using (var t = new Transaction(doc, "Mass"))
            {
                t.Start();
                Func<double, double, double, CurveLoop> square = (x, y, d) => CurveLoop.Create(new List<Autodesk.Revit.DB.Curve> { Autodesk.Revit.DB.Line.CreateBound(new XYZ(x, y, 0), new XYZ(x + d, y, 0)), Autodesk.Revit.DB.Line.CreateBound(new XYZ(x + d, y, 0), new XYZ(x + d, y + d, 0)), Autodesk.Revit.DB.Line.CreateBound(new XYZ(x + d, y + d, 0), new XYZ(x, y + d, 0)), Autodesk.Revit.DB.Line.CreateBound(new XYZ(x, y + d, 0), new XYZ(x, y, 0)) });
                mass = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_Mass));
                mass.SetShape(new List<GeometryObject> { GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { square(0, 40, 20), square(5, 45, 10) }, XYZ.BasisZ, 1) });
                t.Commit();
            }
            var madeProposed = false;
            try
            {
                var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
                Console.SetIn(new StringReader(mass.Id + "\n"));
                var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                Assert.True(amenityBll.Add(new Amenity { Id = picked, Name = "Court", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false, transaction));
                Ui.GroupBll.Add("AG_H", new List<ID> { picked }, false);
                if (!Ui.GroupBll.Exist("PROPOSED")) { Ui.GroupBll.Add("PROPOSED", Ui.GroupBll.GetEntities("EXISTING").ToList(), false); madeProposed = true; }
                transaction.CommitTransaction();
                Convert(false);
                var service = new Service();
                new EventHandlerObject().Raise(() => { Ui.GetTranslationPoint(); }, true);
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.BOTH, "AG_H", false, new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                App.RaiseIdling();
                service.Sent.Amenities.Single().AreaGridPoints.ForEach(p => { p.Results[0] = 180; p.Results[1] = 180; });
                service.JobDone(service.Sent);
                App.RaiseIdling();
                var lit = Ui.AmenityBll.GetAll().Single(x => x.Id.SerializableId == picked.SerializableId).LitAreas[CalculationType.AMENITY].Result;
                Assert.Equal(new[] { 300, 300, 300 }.Select(a => Math.Round(a * 0.3048 * 0.3048, 6)), lit.Select(a => Math.Round(a, 6)));
            }
            finally
            {
                using (var t = new Transaction(doc, "Delete")) { t.Start(); Ui.GroupBll.Delete("AG_H"); if (madeProposed) Ui.GroupBll.Delete("PROPOSED"); doc.Delete(mass.Id); t.Commit(); }
            }
        }

        /// <summary>The Revit helper as the Academic product, which positions the sun itself where the Revit product asks EvdeFen's pipe.</summary>
        class Academic : Helper
        {
            protected override string ProviderConfigFolder => "DaylightForRevit";
            protected override string GetDalProvider1() => "Revit";
            protected override Product GetProductName1() => Product.Academic;
            protected override string GetProductNameStr() => "Revit";
            protected override string GetInstallationFolder1() => Path.Combine(ProgramDataFolder, "Autodesk", "ApplicationPlugins", "ZallaRiaBrirolia.bundle", "Contents", "Brirolia");
        }

        // Rights of light and daylight distribution: the ROL and DD tasks carry no sky; the next idle turn draws the room's
        // existing sky visibility (set by hand: lit in the room's northern half, away from its south windows) as the
        // room's result image, the room's north in the image's top rows, coloured as the task's legend colours lit and unlit.
        // The legends' pass/fail mode draws them in the band colours, as on AutoCAD (DD's pass/fail legend has its fail and
        // near pass both at 0, so the unlit half was "Nearly Pass" orange).
        [Fact]
        public void CalculationServiceRevit_DrawsTheRoomsRolImageWithItsNorthAtTheTop()
        {
            Convert(false);
            LegendSettings.Instance.LegendMode = LegendMode.PassFail;
            LegendSettings.Update();
            try
            {
            foreach (var type in new[] { CalculationType.ROL, CalculationType.DD })
            {
                var service = new Service();
                var info = new CalculationInfo(type, Regulations.BRE, true, false, true);
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_ALL", false, info, RenderingMethod.CPU, false, Regulations.BRE) });
                App.RaiseIdling();
                var room = service.Sent.Rooms.Single();
                room.AreaGridPoints.Concat(room.PerimeterGridPoints).ToList().ForEach(gp => gp.Results[0] = gp.Point.Y > 2.2 ? 1 : 0);
                service.JobDone(service.Sent);
                App.RaiseIdling();
                var mode = LegendMode.Band;
                var legend = LegendSettings.Instance.GetCalcTypeActiveLegendInfo(type, ref mode);
                legend.InitializeLegendResults(mode, GROUPS.EXISTING);
                using (var bmp = new System.Drawing.Bitmap(Ui.RoomBll.GetResultTextureImageFilename(room.UniqueId, type, GROUPS.EXISTING, false)))
                {
                    Assert.Equal(LegendSettings.InterpolateColor(legend.LegendResults, mode, 1).ToArgb(), bmp.GetPixel(bmp.Width / 2, bmp.Height / 10).ToArgb());
                    Assert.Equal(LegendSettings.InterpolateColor(legend.LegendResults, mode, 0).ToArgb(), bmp.GetPixel(bmp.Width / 2, bmp.Height * 9 / 10).ToArgb());
                }
            }
            }
            finally { LegendSettings.Instance.LegendMode = LegendMode.Band; LegendSettings.Update(); }
        }

        // Rights of light and daylight distribution: the calculation service's engine traces a Revit room's ROL and DD lit
        // areas over its grid (on sky diagrams of the settings' size, 90 x 90 for DD here) and the write-back stores both
        // groups' areas; the room as read for the task carries the slots the trace fills.
        [Fact]
        public void CalculationServiceRevit_WritesTheRolAndDdLitAreasTheEngineTracedOverTheRoom()
        {
            // The group form makes the PROPOSED group as well; both groups are converted for a BOTH task.
            var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            transaction.StartTransaction();
            if (!Ui.GroupBll.Exist("PROPOSED")) Ui.GroupBll.Add("PROPOSED", Ui.GroupBll.GetEntities("EXISTING").ToList(), false);
            transaction.CommitTransaction();
            Convert(false);
            var calculation = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            var size = (calculation.DiagramWidth, calculation.DiagramHeight);
            (calculation.DiagramWidth, calculation.DiagramHeight) = (90, 90);
            foreach (var type in new[] { CalculationType.ROL, CalculationType.DD })
            {
                var service = new Service();
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(type, GROUPS.BOTH, "RG_ALL", false, new CalculationInfo(type, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                App.RaiseIdling();
                var room = Calculate(service, service.Sent).Rooms.Single();
                // Room 101 is 19 x 14 ft: 266 ft2 x 0.09290304 m2/ft2 = 24.7122 m2, part of it lit in each scheme.
                var lit = Ui.RoomBll.GetAll().Single(r => r.Name == room.Name).LitAreas[type].Result;
                Assert.All(lit.Take(2), a => Assert.InRange(a, 0.1, 24.7122));
                Assert.Equal(room.LitAreas[type].Result.Take(2), lit.Take(2));
            }
            (calculation.DiagramWidth, calculation.DiagramHeight) = size;
        }

        // Model tools: TriCommand draws the converted EXISTING model's triangles. In a project placed at large shared
        // coordinates, raised 1000 ft (the stand-in has no file key for it), the conversion moves the model near the origin by
        // the translation point; the triangles are drawn back where the walls stand.
        [Fact]
        public void TriCommand_DrawsTheConvertedModelWhereItStandsInLargeCoordinates()
        {
            var doc = App.ActiveUIDocument.Document;
            var transform = typeof(ProjectLocation).GetField("transform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            transform.SetValue(doc.ActiveProjectLocation, Transform.CreateTranslation(new XYZ(50000, 0, 1000)));
            try
            {
                ZallaRia.DataAccessLayer.PointVectorExtensions.SetProjectTransformation(doc);
                Convert(false);
                // The calculation dialog keeps the groups' conversion details (<GROUP>.MDS) that the command loads.
                new EventHandlerObject().Raise(() => new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis).SaveConvertDetails(true), true);
                App.RaiseIdling();
                Assert.Equal(Result.Succeeded, Run("TriCommand", "1\n1\n").Item1);
                var drawn = new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements().Where(e => e.Name == "SELLARIO_Triangles").Select(e => e.get_BoundingBox(null)).ToList();
                Assert.NotEmpty(drawn);
                // The group's extent in feet: the west wall's outer face and the neighbouring block start at x = 0, the block ends at x = 30.
                Assert.Equal((0.0, 30.0), (Math.Round(drawn.Min(b => b.Min.X), 3), Math.Round(drawn.Max(b => b.Max.X), 3)));
                // Up, from the floor's underside (z = -1) to the block's top (30): the translation point (W1's corner) keeps its 1003 ft height.
                Assert.Equal((-1.0, 30.0), (Math.Round(drawn.Min(b => b.Min.Z), 3), Math.Round(drawn.Max(b => b.Max.Z), 3)));
                Run("TriCommand", "2\n");
            }
            finally
            {
                transform.SetValue(doc.ActiveProjectLocation, Transform.Identity);
                ZallaRia.DataAccessLayer.PointVectorExtensions.SetProjectTransformation(doc);
                new EventHandlerObject().Raise(() => { Ui.GetTranslationPoint(); }, true);
                App.RaiseIdling();
            }
        }

        // Labels in two views: an amenity labelled in the 3D view, then in the Level 1 plan, has one label in each view (the
        // 3D view's stored label was loaded as one to add, so each later label run or run's label update copied it again),
        // its result in it: the dialog's first use (nothing saved yet) kept its hidden Annotative box unticked, so the result
        // went to a note of its own under one key for every view, in the 3D view.
        [Fact]
        public void LabelForm_LabelsTheAmenityInASecondViewWithoutCopyingTheFirstViewsLabel()
        {
            var doc = App.ActiveUIDocument.Document;
            var v3d = App.ActiveUIDocument.ActiveView;
            var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
            Console.SetIn(new StringReader("20\n"));
            var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
            // The floor, unless the amenity results test has registered it already.
            Func<Amenity> amenity = () => Ui.AmenityBll.GetAll().SingleOrDefault(a => a.Id.SerializableId == picked.SerializableId);
            var mine = amenity() == null;
            if (mine)
                using (var t = new Transaction(doc, "Amenity")) { t.Start(); Assert.True(amenityBll.Add(new Amenity { Id = picked, FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false)); t.Commit(); }
            void Raise(object o, string on) => o.GetType().GetMethod(on, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null).Invoke(o, new object[] { EventArgs.Empty });
            foreach (var saved in new[] { "RoomLbl.UINX", "AmenityLbl.UINX" }) // the dialog's first use: neither tab it opens saved
                File.Delete(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", saved));
            try
            {
                foreach (var view in new[] { v3d, (Autodesk.Revit.DB.View)doc.GetElement(new ElementId(6)) })
                {
                    App.ActiveUIDocument.ActiveView = view;
                    var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitLabelFrm"), Ui);
                    Raise(form, "OnLoad");
                    ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Name == "rdbtn_Amnt")).Checked = true;
                    ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Name == "checkBox_EntityRef")).Checked = ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Name == "checkBox_Proposed")).Checked = ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Text == "AMENITY")).Checked = true;
                    Raise(Controls(form).Single(c => c.Name == "button_SelectAll"), "OnClick");
                    Raise(Controls(form).Single(c => c.Name == "button_AddLabels"), "OnClick");
                    App.RaiseIdling();
                    form.Dispose();
                }
                Assert.Equal(new[] { 6L, 7L }, new FilteredElementCollector(doc).OfClass(typeof(TextNote)).Cast<TextNote>().Where(n => n.Text.StartsWith(amenity().Name + "\u000BAmn: ")).Select(n => (long)n.OwnerViewId.Value).OrderBy(v => v));
            }
            finally
            {
                App.ActiveUIDocument.ActiveView = v3d;
                if (mine)
                    using (var t = new Transaction(doc, "Unregister")) { t.Start(); amenityBll.Delete(amenity()); t.Commit(); }
            }
        }

        static IEnumerable<System.Windows.Forms.Control> Controls(System.Windows.Forms.Control control) =>
            control.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        // Settings: the settings dialog as its button opens it (with a climate file where the installer
        // leaves them). Its OK saves the application tab too, whose Save names the WPF register settings
        // control (no WPF under Mono), so the project tab's control saves: the Revit link option is
        // kept in the job folder's project details and loads back.
        [Fact]
        public void OpenSettingsDialogCommand_SavesTheProjectSettingsThatLoadBack()
        {
            var climate = Path.Combine(GetConfigFolder(), "Climate Files", "GBR_London.epw");
            Directory.CreateDirectory(Path.GetDirectoryName(climate));
            File.WriteAllText(climate, "");
            var (result, _) = Run("OpenSettingsDialogCommand");
            Assert.Equal(Result.Succeeded, result);
            var form = System.Windows.Forms.Application.OpenForms["ProjectAndAppSettingsForm"];
            var settings = Controls(form).OfType<ZENVELOR.Controls.ProjectSettingsBaseControl>().Single();
            var links = (System.Windows.Forms.CheckBox)Controls(settings).Single(c => c.Name == "checkBox_AllowEntitiesFromLinks");
            var select = (System.Windows.Forms.CheckBox)Controls(settings).Single(c => c.Name == "checkBox_EnableSelectEntitiesFromLinks");
            Assert.True(links.Checked);
            (links.Checked, select.Checked) = (false, true); // each option is saved from its own box
            Assert.True(settings.Save());
            form.Close();
            ProjectDetails.Load();
            Assert.Equal((false, true), (ProjectDetails.Instance.IncludeEntitiesFromLinks, ProjectDetails.Instance.SelectEntitiesFromLinks));
            ProjectDetails.Instance.SelectEntitiesFromLinks = false;
            ProjectDetails.Update();
        }

        // A model in large coordinates: the shift its first conversion stores against the document (the translation
        // history the project settings show, one text in the Revit data storage) is read back by the next one. In a
        // culture writing decimal commas the point's commas split the stored text, so the next read threw and every
        // later conversion and calculation of the document failed (AutoCAD keeps each value apart).
        [Fact]
        public void TranslationPoint_StoredInACommaDecimalCulture_ReadsBack()
        {
            var (culture, kept) = (System.Globalization.CultureInfo.CurrentCulture, Ui.EntityBll.DocumentUserData);
            var sample = new Point3D(512000.5, 186000.25, 3);
            Point3D stored = null, readBack = null;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                new EventHandlerObject().Raise(() => { stored = Ui.GetTranslationPoint(sample); readBack = Ui.GetTranslationPoint(sample); }, true);
                App.RaiseIdling();
                Assert.Equal((512000.5, 186000.25, stored.Z), (readBack.X, readBack.Y, readBack.Z));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
                new EventHandlerObject().Raise(() => { Ui.EntityBll.DocumentUserData = kept ?? new ModelUserData(); }, true);
                App.RaiseIdling();
            }
        }

        // A settings colour button (report colours, legend text colour) whose colour dialog is cancelled keeps its
        // colour, the one the settings' OK saves: a Revit button holds it as its back colour, which the cancelled
        // dialog's Empty colour turned to the default grey.
        [Fact]
        public void ColourDialog_Cancelled_KeepsTheSettingsButtonsColour()
        {
            var button = new System.Windows.Forms.Button();
            Ui.SetButtonColor(button, System.Drawing.Color.Red.ToArgb());
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => { foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { f.Close(); break; } };
                timer.Start();
                Ui.SetButtonColorFromDialog(button);
            }
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), Ui.GetButtonColor(button));
        }

        static readonly Type Command = typeof(EventHandlerObject).Assembly.GetType("SelreVel.Revit.RevitCommand");
        static ZENVELOR.UIBase.ZENVELORBase InitilizeUiBase() => (ZENVELOR.UIBase.ZENVELORBase)Command.GetMethod("InitilizeUiBase").Invoke(null, new object[] { new ExternalCommandData(App) });

        // A second document opened and made active (annex.rvt, the house with a linked block of its own level; its project
        // settings leave linked models out, the house's take them in); then the house is made active again.
        static void InTheAnnex(Action work)
        {
            var house = App.ActiveUIDocument;
            ProjectDetails.Instance.IncludeEntitiesFromLinks = true;
            ProjectDetails.Update();
            File.WriteAllText(Path.Combine(Dir, "block.txt"), "Document title=\"block.rvt\"\nLevel 1 name=\"Block L1\" elevation=20\n");
            File.WriteAllText(Path.Combine(Dir, "annex.txt"), File.ReadAllText(Path.Combine(Dir, "house.txt")).Replace("house.rvt", "annex.rvt") + "\nLink 60 file=block.txt\n");
            var job = Path.Combine(Dir, "annex_Brirolia");
            if (Directory.Exists(job)) Directory.Delete(job, true);
            Directory.CreateDirectory(job);
            File.WriteAllText(Path.Combine(job, "ProjectDetails.xml"), File.ReadAllText(Path.Combine(Dir, "house_Brirolia", "ProjectDetails.xml")).Replace("<IncludeEntitiesFromLinks>true<", "<IncludeEntitiesFromLinks>false<"));
            try
            {
                App.OpenAndActivateDocument(Path.Combine(Dir, "annex.txt"));
                work();
            }
            finally
            {
                typeof(UIApplication).GetField("active", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(App, house);
                house.ActiveView = house.ActiveView;
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { InitilizeUiBase() });
            }
        }

        // Register after a document switch (behind the licence check): the annex's floor list leaves the linked block's
        // level out, as the annex's project settings ask.
        [Fact]
        public void Register_InAnotherDocument_TakesThatDocumentsLinkedModelOption()
        {
            InTheAnnex(() =>
            {
                var ui = InitilizeUiBase();
                Command.GetMethod("LoadProjectParameters").Invoke(null, new object[] { ui });
                Assert.Contains("Level 1", ui.EntityBll.FloorIdsSortRef);
                Assert.DoesNotContain("Block L1", ui.EntityBll.FloorIdsSortRef);
            });
        }

        // Remove Shared Parameters (in the annex, so the house keeps its registrations): each user-data parameter a
        // window's registration binds (the ones its load reads back) is taken off the model; the result label the
        // tags show stays.
        [Fact]
        public void RemoveSharedParameters_TakesOffEachUserDataParameterAWindowRegistrationBinds()
        {
            InTheAnnex(() =>
            {
                InitilizeUiBase();
                var conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                conn.StartTransaction();
                Assert.True((DataLayerFactory.CreateDalInstance("Window") as IWindowDal).Insert(new Window { Id = new ID(new ElementId(40)) }, conn));
                conn.CommitTransaction();
                Func<List<string>> bound = () => { var names = new List<string>(); var it = App.ActiveUIDocument.Document.ParameterBindings.ForwardIterator(); while (it.MoveNext()) names.Add(it.Key.Name); return names; };
                Assert.Contains("SELLARIO_SeOffset", bound());
                Assert.Equal(Result.Succeeded, Run("RemoveSharedParameters").Item1);
                Assert.Equal(new[] { "SELLARIO_ResultLabel" }, bound());
            });
        }

        // Settings after a document switch: the dialog's OK saves the annex's own material library, not the house's
        // (whose user materials map is chosen).
        [Fact]
        public void OpenSettingsDialogCommand_InAnotherDocument_SavesThatDocumentsMaterials()
        {
            var climate = Path.Combine(GetConfigFolder(), "Climate Files", "GBR_London.epw");
            Directory.CreateDirectory(Path.GetDirectoryName(climate));
            File.WriteAllText(climate, "");
            MaterialLibrary.Instance.UseUserMaterialsMap = true;
            MaterialLibrary.Update();
            try
            {
                InTheAnnex(() =>
                {
                    Assert.Equal(Result.Succeeded, Run("OpenSettingsDialogCommand").Item1);
                    var form = System.Windows.Forms.Application.OpenForms["ProjectAndAppSettingsForm"];
                    Assert.True(Controls(form).OfType<ZENVELOR.Controls.ProjectSettingsBaseControl>().Single().Save());
                    form.Close();
                    MaterialLibrary.Load();
                    Assert.False(MaterialLibrary.Instance.UseUserMaterialsMap);
                });
            }
            finally
            {
                MaterialLibrary.Instance.UseUserMaterialsMap = false;
                MaterialLibrary.Update();
            }
        }

        // A command's start (the UI base each ribbon command sets up) after a document switch to a job whose project
        // settings predate 1.5 (their upgrade saves the material library): the annex keeps its own material library,
        // not the house's (whose user materials map is chosen).
        [Fact]
        public void Command_InAnotherDocumentWithOldProjectSettings_KeepsThatDocumentsMaterials()
        {
            MaterialLibrary.Instance.UseUserMaterialsMap = true;
            MaterialLibrary.Update();
            try
            {
                InTheAnnex(() =>
                {
                    var job = Path.Combine(Dir, "annex_Brirolia");
                    var details = Path.Combine(job, "ProjectDetails.xml");
                    File.WriteAllText(details, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(details), "<FileVersion>[^<]*<", "<FileVersion>1.4.5.0<"));
                    Directory.CreateDirectory(Path.Combine(job, "Assets", "Materials"));
                    File.WriteAllText(Path.Combine(job, "Assets", "Materials", "MaterialLibrary.xml"), File.ReadAllText(MaterialLibrary.FilePath).Replace("<UseUserMaterialsMap>true<", "<UseUserMaterialsMap>false<"));
                    Assert.False(InitilizeUiBase().InitializationError);
                    MaterialLibrary.Load();
                    Assert.False(MaterialLibrary.Instance.UseUserMaterialsMap);
                });
            }
            finally
            {
                MaterialLibrary.Instance.UseUserMaterialsMap = false;
                MaterialLibrary.Update();
            }
        }

        // Register (behind the licence check): the command loads the lists the register pane shows - the
        // building list the pane saves after registering, the model's levels, the registered rooms and windows,
        // the room and window descriptions stored in the model, and the amenity marks "Detect All" looks for
        // (the data layer's starter list); Detect All then finds the mass whose Mark holds one of them.
        [Fact]
        public void Register_LoadsThePanesListsAndDetectsTheMarkedAmenity()
        {
            Ui.UpdateParameterList(ParameterMapName.BuildingName, new List<string> { "Current", "Annex" });
            new EventHandlerObject().Raise(() => { Ui.EntityBll.UpdateParameterList(ParameterMapName.RoomDescription, new List<string> { "Bedroom" }); Ui.EntityBll.UpdateParameterList(ParameterMapName.WindowDescription, new List<string> { "Bay" }); }, true);
            App.RaiseIdling();
            Ui.EntityBll.BuildingIdsSortRef = new List<string>();
            typeof(EventHandlerObject).Assembly.GetType("SelreVel.Revit.RevitCommand").GetMethod("LoadProjectParameters").Invoke(null, new object[] { Ui });
            Assert.Equal(new[] { "Current", "Annex" }, Ui.EntityBll.BuildingIdsSortRef);
            Assert.Contains("Level 1", Ui.EntityBll.FloorIdsSortRef);
            Assert.Equal(new[] { "101" }, Ui.RoomBll.RoomIdsSortRef);
            Assert.Equal(new[] { "W1", "W2" }, Ui.WindowBll.WinIdsSortRef);
            Assert.Equal(new[] { "Bedroom" }, Ui.RoomBll.RoomAttributes);
            Assert.Equal(new[] { "Bay" }, Ui.WindowBll.WindowAttributes);
            Assert.Equal(new[] { "Amenity", "Garden" }, Ui.AmenityBll.AmenityAttributes);
            var doc = App.ActiveUIDocument.Document;
            using (var t = new Transaction(doc, "Mark"))
            {
                t.Start();
                doc.GetElement(new ElementId(50)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set("Roof garden");
                var detected = Ui.EntityBll.GetEntitiesByLayer("Amenities");
                t.RollBack();
                Assert.Equal("Roof garden", ((Amenity)Assert.Single(detected).NativeObject).Name);
            }
        }

        // Room types: the required ADFs the modify pane's room type list saves (under the name the list gives them)
        // are the room types the register command loads, and the ADF a room of that type (its department) is
        // registered with.
        [Fact]
        public void RoomTypes_SavedByTheModifyPane_AreLoadedAndGiveTheRegisteredRoomItsAdf()
        {
            Ui.UpdateParameterMap(ParameterMapName.RoomType, new Dictionary<string, double> { { "Bedroom", 2 } });
            App.RaiseIdling();
            var plugin = typeof(EventHandlerObject).Assembly;
            var ui = (ZENVELOR.UIBase.ZENVELORBase)plugin.GetType("SelreVel.Revit.RevitCommand").GetMethod("InitilizeUiBase").Invoke(null, new object[] { new ExternalCommandData(App) });
            plugin.GetType("SelreVel.Revit.RevitCommand").GetMethod("LoadProjectParameters").Invoke(null, new object[] { ui });
            Assert.Equal(2, ui.RoomBll.RoomTypeIdsSortRef["Bedroom"]);
            var doc = App.ActiveUIDocument.Document;
            using (var t = new Transaction(doc, "Department"))
            {
                t.Start();
                doc.GetElement(new ElementId(30)).get_Parameter(BuiltInParameter.ROOM_DEPARTMENT).Set("Bedroom");
                var room = ui.RoomBll.GetAll().Single();
                Assert.True(((RoomRegisterBll)Activator.CreateInstance(plugin.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true)).Add(room, null, -1));
                t.RollBack();
                Assert.Equal(2, room.RequiredADF);
            }
        }

        // Room types edited in the modify pane between two registrations in the open register pane (no command runs
        // between them): the room registered after the edit takes the ADF the list now gives its type.
        [Fact]
        public void RoomTypes_EditedBetweenTwoRegistrations_GiveTheNextRegisteredRoomItsAdf()
        {
            var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
            var doc = App.ActiveUIDocument.Document;
            Func<double> register = () =>
            {
                using (var t = new Transaction(doc, "Register"))
                {
                    t.Start();
                    doc.GetElement(new ElementId(30)).get_Parameter(BuiltInParameter.ROOM_DEPARTMENT).Set("Kitchen");
                    var room = Ui.RoomBll.GetAll().Single();
                    Assert.True(roomBll.Add(room, null, -1));
                    t.RollBack();
                    return room.RequiredADF;
                }
            };
            register();
            Ui.UpdateParameterMap(ParameterMapName.RoomType, new Dictionary<string, double> { { "Kitchen", 3 } });
            App.RaiseIdling();
            Assert.Equal(3, register());
        }

        // Property types: the pass values the register pane's and the modify pane's property type lists save (under
        // the names the lists give them) are kept in the project details.
        [Fact]
        public void PropertyTypes_SavedByTheRegisterAndModifyPanes_AreKeptInTheProjectDetails()
        {
            foreach (var (list, type) in new[] { (ParameterMapName.RoomPropertyType, "Studio"), (ParameterMapName.PropType, "Hotel") })
            {
                Ui.UpdateParameterMap(list, new Dictionary<string, double>(ProjectDetails.Instance.ROLPassValues) { [type] = 0.4 });
                ProjectDetails.Load();
                Assert.Equal(0.4, ProjectDetails.Instance.ROLPassValues[type]);
            }
        }

        // Project settings: a project with no ROL pass values takes them (percentages as fractions) from the
        // property type file the register settings name.
        [Fact]
        public void ProjectDetails_FillsEmptyPassValuesFromThePropertyTypeFile()
        {
            var file = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Property Type");
            File.WriteAllLines(file, new[] { "Flat,20" });
            try
            {
                Ui.UpdateParameterMap(ParameterMapName.PropType, new Dictionary<string, double>());
                ProjectDetails.Load();
                Assert.Equal(0.2, ProjectDetails.Instance.ROLPassValues["Flat"], 10);
            }
            finally { File.Delete(file); }
        }

        // Glazing: the window panes' diffuse transmittance list (read as the panes read it) holds the glass
        // transmittances of the file the register settings name, and those the list saves.
        [Fact]
        public void RegisterWindowPane_ListsTheGlassTransmittancesOfTheRegisterSettingsFile()
        {
            var file = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Register.GetFileLocation("Glass Transmittance");
            File.WriteAllLines(file, new[] { "0.7 Clear" });
            try
            {
                Assert.Equal(0.7, Ui.EntityBll.GetParameterMap(ParameterMapName.GlassTransmittance).Values.Single());
                Ui.UpdateParameterMap(ParameterMapName.GlassTransmittance, new Dictionary<string, double> { ["Tinted"] = 0.5 });
                App.RaiseIdling();
                Assert.Equal(0.5, Ui.EntityBll.GetParameterMap(ParameterMapName.GlassTransmittance)["Tinted"]);
            }
            finally { File.Delete(file); }
        }

        // Filter results (the form the command shows once the licence check lets it stay): the room's
        // image results of two calculation types, placed as the room writer places them, are shown one
        // calculation type at a time in the active view (the images of the types it has no option for stay).
        [Fact]
        public void FilterResults_ShowsTheRoomImageResultsOfTheChosenCalculationType()
        {
            var doc = App.ActiveUIDocument.Document;
            new EventHandlerObject().Raise(() =>
            {
                foreach (var calc in new[] { CalculationType.ILLUMINANCE, CalculationType.VIEW_FACTOR })
                {
                    var room = Ui.RoomBll.GetAll().Single();
                    room.OffsetFace = Ui.RoomBll.GetRoomOffsetFace(room, 0.1);
                    Ui.RoomBll.AddImageAndCrop(room, null, Ui.RoomBll.GetResultTextureImageFilename(room.UniqueId, calc, GROUPS.PROPOSED, false), 0);
                }
            }, true);
            App.RaiseIdling();
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitFilterFrm"), Ui, "RealisticWithEdges", doc);
            form.Show();
            ((System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Name == "checkBox_ImageTextureResults")).Checked = true;
            ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Name == "radioButton_AnalysisProposed")).Checked = true;
            Func<string, string> show = calc =>
            {
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Text == calc)).Checked = true;
                App.RaiseIdling();
                return Assert.Single(new FilteredElementCollector(doc, doc.ActiveView.Id).OfCategory(BuiltInCategory.OST_GenericModel).ToElements(), e => e.Name.Contains("_ILLUMINANCE_") || e.Name.Contains("_VIEW_FACTOR_")).Name;
            };
            Assert.EndsWith("_ILLUMINANCE_PROPOSED", show("ILLUMINANCE"));
            Assert.EndsWith("_VIEW_FACTOR_PROPOSED", show("VIEW_FACTOR"));
            form.Close();
        }

        // Filter results in the active view: a room image result shown, then image results unticked and another
        // calculation type chosen (its analysis results): the image shown before is hidden in the view. Image
        // results ticked again and the Existing group chosen: the chosen type's existing image is shown.
        [Fact]
        public void FilterResults_SwitchedToAnalysisResults_HidesTheImageShownBefore()
        {
            var doc = App.ActiveUIDocument.Document;
            new EventHandlerObject().Raise(() =>
            {
                var room = Ui.RoomBll.GetAll().Single();
                room.OffsetFace = Ui.RoomBll.GetRoomOffsetFace(room, 0.1);
                Ui.RoomBll.AddImageAndCrop(room, null, Ui.RoomBll.GetResultTextureImageFilename(room.UniqueId, CalculationType.ILLUMINANCE, GROUPS.PROPOSED, false), 0);
                room.OffsetFace = Ui.RoomBll.GetRoomOffsetFace(room, 0.1);
                Ui.RoomBll.AddImageAndCrop(room, null, Ui.RoomBll.GetResultTextureImageFilename(room.UniqueId, CalculationType.VIEW_FACTOR, GROUPS.EXISTING, false), 0);
            }, true);
            App.RaiseIdling();
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitFilterFrm"), Ui, "RealisticWithEdges", doc);
            form.Show();
            var images = (System.Windows.Forms.CheckBox)Controls(form).Single(c => c.Name == "checkBox_ImageTextureResults");
            try
            {
                images.Checked = true;
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Name == "radioButton_AnalysisProposed")).Checked = true;
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Text == "ILLUMINANCE")).Checked = true;
                App.RaiseIdling();
                images.Checked = false;
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Text == "VIEW_FACTOR")).Checked = true;
                App.RaiseIdling();
                Assert.DoesNotContain(new FilteredElementCollector(doc, doc.ActiveView.Id).OfCategory(BuiltInCategory.OST_GenericModel).ToElements(), e => e.Name.EndsWith("_ILLUMINANCE_PROPOSED"));
                images.Checked = true;
                ((System.Windows.Forms.RadioButton)Controls(form).Single(c => c.Name == "radioButton_AnalysisExisting")).Checked = true;
                App.RaiseIdling();
                Assert.EndsWith("_VIEW_FACTOR_EXISTING", Assert.Single(new FilteredElementCollector(doc, doc.ActiveView.Id).OfCategory(BuiltInCategory.OST_GenericModel).ToElements(), e => e.Name.Contains("_ILLUMINANCE_") || e.Name.Contains("_VIEW_FACTOR_")).Name);
            }
            finally
            {
                images.Checked = true;
                form.Close();
                var t = new Transaction(doc, "Clean");
                t.Start();
                foreach (var e in new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements().Where(e => e.Name.EndsWith("_ILLUMINANCE_PROPOSED") || e.Name.EndsWith("_VIEW_FACTOR_EXISTING")).ToList()) doc.Delete(e.Id);
                t.Commit();
            }
        }

        // Groups (the form the command shows once the licence check lets it stay): with the window group
        // type chosen, Create takes the picked registered windows into the named group, which reads back; a wall
        // picked with them (10) is no registered window and stays out.
        [Fact]
        public void GroupForm_CreatesTheWindowGroupOfThePickedWindow()
        {
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitGroupFrm"), Ui, App.ActiveUIDocument.Document);
            form.Show();
            ((System.Windows.Forms.ComboBox)Controls(form).Single(c => c.Name == "groupNameComboBox")).SelectedItem = "New Window Group";
            Controls(form).Single(c => c.Name == "textBox_GroupName").Text = "WG_South";
            Console.SetIn(new StringReader("40 10\n"));
            ((System.Windows.Forms.Button)Controls(form).Single(c => c.Name == "button_CreateGroup")).PerformClick();
            App.RaiseIdling();
            var member = Assert.Single(Ui.GroupBll.GetEntities("WG_South"));
            Assert.Equal("W1", Ui.WindowBll.GetAll().Single(w => w.Id.SerializableId == member.SerializableId).Name);
            // Add takes the next picked window into the chosen group.
            var grid = (System.Windows.Forms.DataGridView)Controls(form).Single(c => c.Name == "dataGridView_RevitGroups");
            grid.ClearSelection();
            grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "WG_South").Selected = true;
            Console.SetIn(new StringReader("41\n"));
            ((System.Windows.Forms.Button)Controls(form).Single(c => c.Name == "button_Add")).PerformClick();
            App.RaiseIdling();
            form.Close();
            Assert.Equal(2, Ui.GroupBll.GetEntitiesCount("WG_South"));
        }

        // Groups: a row clicked while a group type is chosen (the name box holding its prefix) stays the chosen group;
        // resetting the type cleared the grid's selection, so Add, Remove and Purge found no group.
        [Fact]
        public void GroupForm_RowClickedWithAGroupTypeChosenStaysSelected()
        {
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitGroupFrm"), Ui, App.ActiveUIDocument.Document);
            form.Show();
            try
            {
                ((System.Windows.Forms.ComboBox)Controls(form).Single(c => c.Name == "groupNameComboBox")).SelectedItem = "New Window Group";
                var grid = (System.Windows.Forms.DataGridView)Controls(form).Single(c => c.Name == "dataGridView_RevitGroups");
                grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "RG_ALL").Selected = true;
                Assert.Equal("RG_ALL", Assert.Single(grid.SelectedRows.Cast<System.Windows.Forms.DataGridViewRow>()).Cells[0].Value);
                Assert.Equal("RG_ALL", Controls(form).Single(c => c.Name == "textBox_GroupName").Text);
            }
            finally { form.Close(); }
        }

        // Groups: Purge takes the objects deleted from the model out of the chosen group and keeps the model
        // objects it holds (a wall and a mass, which are never registered).
        [Fact]
        public void GroupForm_PurgesTheDeletedObjectsAndKeepsTheModelObjects()
        {
            var doc = App.ActiveUIDocument.Document;
            var t = new Transaction(doc, "Shape");
            t.Start();
            var shape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel)).Id;
            t.Commit();
            Console.SetIn(new StringReader($"10 50 {shape.IntegerValue}\n"));
            new EventHandlerObject().Raise(() => Ui.GroupBll.Add("SURROUNDING", Ui.EntityBll.GetEntitiesFromCommand("Pick", FilterType.Group, new HashSet<string>()).ToList(), false), true);
            App.RaiseIdling();
            t = new Transaction(doc, "Delete");
            t.Start();
            doc.Delete(shape);
            t.Commit();
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitGroupFrm"), Ui, doc);
            form.Show();
            try
            {
                Assert.Equal(3, Ui.GroupBll.GetEntitiesCount("SURROUNDING"));
                var grid = (System.Windows.Forms.DataGridView)Controls(form).Single(c => c.Name == "dataGridView_RevitGroups");
                grid.ClearSelection();
                grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "SURROUNDING").Selected = true;
                ((System.Windows.Forms.Button)Controls(form).Single(c => c.Name == "button_PurgeGroup")).PerformClick();
                App.RaiseIdling();
                Assert.Equal(2, Ui.GroupBll.GetEntitiesCount("SURROUNDING"));
            }
            finally
            {
                form.Close();
                new EventHandlerObject().Raise(() => Ui.GroupBll.Delete("SURROUNDING"), true);
                App.RaiseIdling();
            }
        }

        // Model tools: Window ADF Glazing Faces inserts each picked window's glazing as a face of its own, and
        // its delete option takes them out again.
        [Fact]
        public void WindowBelowAreaFace_InsertsTheGlazingFacesOfThePickedWindowsAndDeletesThem()
        {
            Func<int> faces = () => new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(DirectShape)).Count(e => e.Name.EndsWith("GlazingFace"));
            // W1 and W2 each give one face (wholly above the working plane) and its area label, a text note of the type SELLARIO_GlazingArea.
            Func<int> labels = () => new FilteredElementCollector(App.ActiveUIDocument.Document).OfClass(typeof(TextNote)).Cast<TextNote>().Count(t => t.Symbol.Name.EndsWith("GlazingArea"));
            Assert.Equal(Result.Succeeded, Run("WindowBelowAreaFace", "1\n2\n40 41\n").Item1);
            Assert.Equal(new[] { 2, 2 }, new[] { faces(), labels() });
            Assert.Equal(Result.Succeeded, Run("WindowBelowAreaFace", "2\n").Item1);
            Assert.Equal(new[] { 0, 0 }, new[] { faces(), labels() });
        }

        // The same on windows registered before 1.2.8.0 (WindowBll.SetRoom finds their room by the window's name, through
        // RevitRoomDal.SelectByWindowID): the window is read without its room, which was taken as no room, so no faces.
        [Fact]
        public void WindowBelowAreaFace_FindsTheRoomOfWindowsRegisteredByAnOldVersion()
        {
            var doc = App.ActiveUIDocument.Document;
            Func<int> faces = () => new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).Count(e => e.Name.EndsWith("GlazingFace"));
            Func<string, string> setVersion = version =>
            {
                var old = "";
                using (var t = new Transaction(doc, "Version"))
                {
                    t.Start();
                    foreach (var element in new[] { 40, 41 }.Select(id => doc.GetElement(new ElementId(id))))
                        foreach (var schema in element.GetEntitySchemaGuids().Select(Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup).Where(s => s.GetField("StringMap") != null))
                        {
                            var entity = element.GetEntity(schema);
                            var map = entity.Get<IDictionary<string, string>>("StringMap");
                            old = map["FileVersion"];
                            map["FileVersion"] = version;
                            entity.Set("StringMap", map);
                            element.SetEntity(entity);
                        }
                    t.Commit();
                }
                return old;
            };
            var current = setVersion("1.2.0.0");
            try
            {
                Assert.Equal(Result.Succeeded, Run("WindowBelowAreaFace", "1\n2\n40 41\n").Item1);
                Assert.Equal(2, faces());
            }
            finally
            {
                setVersion(current);
                Run("WindowBelowAreaFace", "2\n");
            }
        }

        // Modify window pane: the window normals shown twice (each show replaces the last) are all taken out
        // again by the pane's remove.
        [Fact]
        public void ModifyWindowPane_RemovesTheWindowNormalsShownTwice()
        {
            var doc = App.ActiveUIDocument.Document;
            Func<int> lines = () => new FilteredElementCollector(doc).OfClass(typeof(ModelCurve)).ToElements().Count;
            var before = lines();
            var vm = new SelreVel.ViewModel.ModifyWindowRevitVM(Ui);
            for (var i = 0; i < 2; i++)
            {
                vm.ShowWindowOrientation(new List<DrasaVan.DataAccessLayer.Framework.Line> { new DrasaVan.DataAccessLayer.Framework.Line(new Point3D(0, 0, 1), new Point3D(0, 1, 1)) });
                App.RaiseIdling();
            }
            Assert.Equal(before + 1, lines());
            vm.RemoveNormalAndCalculationPoints();
            App.RaiseIdling();
            Assert.Equal(before, lines());
        }

        // Modify room pane's unit names (its view model's attribute update): the picked rooms come without their windows;
        // a room whose attached windows and floor name were overridden keeps them after its unit name is stored.
        [Fact]
        public void ModifyRoomUnitNames_KeepsThePickedRoomsOverriddenWindowsAndFloorName()
        {
            var roomBll = (RoomRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitRoomRegisterBll"), true);
            Func<Room> room = () => { var r = Ui.RoomBll.GetAll().Single(); Ui.RoomBll.GetWindows(r); return r; };
            Action<Room> update = r => { using (var t = new Transaction(App.ActiveUIDocument.Document, "Room")) { t.Start(); roomBll.Update(r); t.Commit(); } };
            var overridden = room();
            var description = overridden.Description;
            overridden.OverrideAttachedWindows = overridden.OverrideFloorName = true;
            overridden.FloorName = "Mezzanine";
            overridden.Windows.RemoveAll(w => w.Name != "W1");
            update(overridden);
            try
            {
                Console.SetIn(new StringReader("30\n"));
                var picked = Ui.RoomBll.GetFromCommand("Select Rooms to Assign to Unit 1");
                picked.ForEach(r => r.Description = "Unit 1");
                new SelreVel.ViewModel.ModifyRoomRevitVM(Ui).UpdateRoomAttribute(picked);
                App.RaiseIdling();
                var updated = room();
                Assert.Equal("Unit 1", updated.Description);
                Assert.Equal(new[] { "W1" }, updated.Windows.Select(w => w.Name));
                Assert.Equal("Mezzanine", updated.FloorName);
            }
            finally
            {
                var restored = room();
                restored.Description = description;
                restored.OverrideFloorName = false;
                update(restored);
            }
        }

        // Modify room pane (its Update, through the register business layer as its view model calls it): a room whose
        // attached windows were overridden (W1 only) is listed with them, its override box showing the override; its
        // description changed and updated, it keeps W1 alone (the load did not mark the stored ids as an override, so
        // the update stored none and the room took W1 and W2 again).
        [Fact]
        public void ModifyRoom_UpdatedKeepsItsOverriddenWindows()
        {
            Func<Room> room = () => { var r = Ui.RoomBll.GetAll().Single(); Ui.RoomBll.GetWindows(r); return r; };
            void Update(Room r)
            {
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                RoomRegisterBll.GetInstance().Update(r, r.UniqueId, Ui.GetTranslationPoint(r.Face.Vertecies[0]), false, false, transaction);
                transaction.CommitTransaction();
                App.RaiseIdling();
            }
            var overridden = room();
            var description = overridden.Description;
            overridden.OverrideAttachedWindows = true;
            overridden.Windows.RemoveAll(w => w.Name != "W1");
            Update(overridden);
            try
            {
                var listed = room();
                listed.Description = "Unit 2";
                Update(listed);
                var updated = room();
                Assert.Equal("Unit 2", updated.Description);
                Assert.Equal(new[] { "W1" }, updated.Windows.Select(w => w.Name));
            }
            finally
            {
                var restored = room();
                restored.Description = description;
                restored.OverrideAttachedWindows = false;
                Update(restored);
            }
        }

        // Modify room pane (opened, which stops at the licence check; then the register business layer's update its view model
        // calls, as the view model names WPF types): room 101 moved from building Current to Annex takes its windows W1 and W2
        // with it, as the export of the registered entities lists them.
        [Fact]
        public void ModifyRoom_MovedToAnotherBuildingTakesItsWindowsWithIt()
        {
            void Move(string building)
            {
                var room = Ui.RoomBll.GetAll().Single();
                Ui.RoomBll.GetWindows(room);
                var old = room.UniqueId;
                room.BuildingName = building;
                var transaction = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                transaction.StartTransaction();
                RoomRegisterBll.GetInstance().Update(room, old, Ui.GetTranslationPoint(room.Face.Vertecies[0]), false, false, transaction);
                transaction.CommitTransaction();
            }
            Run("OpenModifyDialogCommand");
            Move("Annex");
            try
            {
                Run("ExportRoomsWindows");
                var exported = SerializationHelper.ProtoBufHelper.DeSerialize<ServiceDetails>(Path.Combine(Dir, "house_Brirolia", "registeredEntities.ent"));
                Assert.Equal(new[] { "Annex", "Annex", "Annex" }, exported.Rooms.Select(r => r.BuildingName).Concat(exported.Windows.Select(w => w.BuildingName)));
            }
            finally { Move("Current"); }
        }

        // Modify window pane: a window without a room link (as a curtain panel's: its room finds it by its level) whose floor
        // name the pane overrode is still its room's window in the room's ADF task, prepared after the next command's start.
        [Fact]
        public void ModifyWindowFloorName_KeepsTheUnlinkedWindowInItsRoomsAdfTask()
        {
            var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
            var doc = App.ActiveUIDocument.Document;
            var toRoom = typeof(FamilyInstance).GetField("toRoomId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Func<Window> window = () => Ui.WindowBll.GetAll().Single(w => w.Name == "W2");
            Action<Window> update = w => { using (var t = new Transaction(doc, "Window")) { t.Start(); windowBll.Update(w); t.Commit(); } };
            toRoom.SetValue(doc.GetElement(new ElementId(41)), ElementId.InvalidElementId);
            var overridden = window();
            overridden.FloorName = "Mezzanine";
            overridden.OverrideFloorName = true;
            update(overridden);
            try
            {
                Convert(false);
                InitilizeUiBase();
                var service = new Service();
                service.RunTasks(new List<DrasaVan.DataAccessLayer.Framework.TaskDetails> { service.CreateTaskDetails(CalculationType.ADF, GROUPS.EXISTING, "RG_ALL", false, new CalculationInfo(CalculationType.ADF, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                App.RaiseIdling();
                Assert.Equal(new[] { "W1", "W2" }, service.Sent.Rooms.Single().Windows.Select(w => w.Name).OrderBy(n => n));
            }
            finally
            {
                toRoom.SetValue(doc.GetElement(new ElementId(41)), new ElementId(30));
                var restored = window();
                restored.OverrideFloorName = false;
                update(restored);
                InitilizeUiBase();
            }
        }

        // Copy APSH Offset From VSC or SE: the picked window is stored again with its new offset; a floor name the modify
        // pane overrode stays its floor name (it is stored only while overridden).
        [Fact]
        public void CopyAPSHOffsetCommand_KeepsThePickedWindowsOverriddenFloorName()
        {
            var windowBll = (WindowRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitWindowRegisterBll"), true);
            Func<Window> window = () => Ui.WindowBll.GetAll().Single(w => w.Name == "W1");
            Action<Window> update = w => { using (var t = new Transaction(App.ActiveUIDocument.Document, "Window")) { t.Start(); windowBll.Update(w); t.Commit(); } };
            var overridden = window();
            var sunOffset = overridden.SunOffset;
            overridden.FloorName = "Mezzanine";
            overridden.OverrideFloorName = true;
            update(overridden);
            try
            {
                Assert.Equal("Mezzanine", window().FloorName);
                Assert.Equal(Result.Succeeded, Run("CopyAPSHOffsetCommand", "1\n40\n").Item1);
                Assert.Equal("Mezzanine", window().FloorName);
            }
            finally
            {
                var restored = window();
                restored.SunOffset = sunOffset;
                restored.OverrideFloorName = false;
                update(restored);
            }
        }

        // Copy APSH Offset and Window Faces (Insert): Esc at the window pick stops the command as an empty pick does, with
        // no error reported.
        [Theory]
        [InlineData("CopyAPSHOffsetCommand")]
        [InlineData("WindowFaceCommand")]
        public void WindowPickCommands_EscAtTheWindowPickStopsQuietly(string command)
        {
            var (result, output) = Run(command, "1\nesc\n");
            Assert.Equal(Result.Succeeded, result);
            Assert.DoesNotContain("Error occurred", output);
        }

        // Modify amenity pane (its register business layer's update): an amenity whose reference is changed to the
        // building, floor and name a registered amenity holds is refused, as rooms and windows are.
        [Fact]
        public void ModifyAmenity_RefusesTheReferenceAnotherAmenityHolds()
        {
            var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
            Console.SetIn(new StringReader("20\n"));
            var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
            using (var t = new Transaction(App.ActiveUIDocument.Document, "Amenity"))
            {
                t.Start();
                Assert.True(amenityBll.Add(new Amenity { Id = picked, FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false));
                var refused = Record.Exception(() => amenityBll.Update(Ui.AmenityBll.GetAll().Single(), null, "Current_Level 1_Terrace"));
                t.RollBack();
                Assert.Contains("reserved", refused?.Message);
            }
        }

        // Modify amenity pane (its register business layer's delete): an amenity given its labels-job solid, then
        // unregistered, leaves no solid on the model, as a window's unregistering takes its solids off (a registration
        // and labels job again would add a second solid beside the orphan, which no later job clears).
        [Fact]
        public void ModifyAmenity_UnregisterTakesTheAmenitysSolidOff()
        {
            var amenityBll = (AmenityRegisterBll)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.BusinessLayer.RegisterBlls.RevitAmenityRegisterBll"), true);
            Console.SetIn(new StringReader("20\n"));
            var picked = Ui.EntityBll.GetEntitiesFromCommand("Select Floor or Mass for Amenity Registration.", FilterType.Amenity).Single();
            var doc = App.ActiveUIDocument.Document;
            using (var t = new Transaction(doc, "Amenity"))
            {
                t.Start();
                Assert.True(amenityBll.Add(new Amenity { Id = picked, FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, null, false));
                Func<Amenity> amenity = () => Ui.AmenityBll.GetAll().Single(a => a.Id.SerializableId == picked.SerializableId);
                new DrasaVan.BusinessLayer.SolidBll().AddAmenitySolid(new List<Amenity> { amenity() }, new LabelDetails { existing = true, SelectedCalcTypes = new HashSet<CalculationType> { CalculationType.AMENITY } }, null);
                var solid = (ElementId)Assert.Single(amenity().SolidId.Values).SessionId;
                Assert.True(amenityBll.Delete(amenity()));
                var left = doc.GetElement(solid);
                t.RollBack();
                Assert.Null(left);
            }
        }

        // Render: the render dialogs' cameras are made from the document's 3D views; the default 3D view looks down on
        // the model (a view's direction points back toward the viewer).
        [Fact]
        public void GetAllCameras_MakesACameraOfThe3DView()
        {
            var camera = Assert.Single(Ui.EntityBll.GetAllCameras(64, 48));
            Assert.Equal("{3D}", camera.Name);
            Assert.True(camera.LookAt.Z < camera.Position.Z);
        }

        // Labels (the dialog the command shows once the licence check lets it stay): Add Labels with the rooms of Select
        // All and their windows tags room 101 and W1 with the SELLARIO tag families (this Revit's copies of the shipped
        // References/Parameters files; without them nothing was placed, yet the dialog said the labels were added).
        [Fact]
        public void LabelForm_AddLabelsTagsTheRoomAndItsWindows()
        {
            var doc = App.ActiveUIDocument.Document;
            var form = (System.Windows.Forms.Form)Activator.CreateInstance(typeof(EventHandlerObject).Assembly.GetType("SelreVel.Controls.RevitLabelFrm"), Ui);
            void Raise(object o, string on) => o.GetType().GetMethod(on, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null).Invoke(o, new object[] { EventArgs.Empty });
            T Find<T>(string name) => (T)(object)Controls(form).Single(c => c.Name == name);
            Raise(form, "OnLoad");
            try
            {
                Find<System.Windows.Forms.CheckBox>("checkBox_EntityRef").Checked = true;
                Find<System.Windows.Forms.CheckBox>("checkBox_AddWindowLabels").Checked = true;
                Raise(Find<System.Windows.Forms.Button>("button_SelectAll"), "OnClick");
                Raise(Find<System.Windows.Forms.Button>("button_AddLabels"), "OnClick");
                App.RaiseIdling();
            }
            finally { form.Dispose(); }
            string Family(Element tag) => ((FamilySymbol)doc.GetElement(tag.GetTypeId())).FamilyName;
            var room = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Architecture.RoomTag)).Cast<Autodesk.Revit.DB.Architecture.RoomTag>());
            Assert.Equal(("101", "SELLARIO_RoomTag2024"), (room.Room.Number, Family(room)));
            Assert.True(new XYZ(10, 7.5, 0).IsAlmostEqualTo(((LocationPoint)room.Location).Point)); // the middle of the room's 0.5..19.5 x 0.5..14.5 ft floor
            var w1 = new FilteredElementCollector(doc).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().Single(t => t.GetTaggedLocalElementIds().Contains(new ElementId(40)));
            Assert.Equal("SELLARIO_WindowTag2024", Family(w1));
            // W1's middle on the wall's outer face (x 6..10, y 0, z 3..7), then 2.5 ft and the dialog's 0.5 m (1.6404 ft) out to the south.
            Assert.True(new XYZ(8, -2.5 - 0.5 / 0.3048, 5).IsAlmostEqualTo(w1.TagHeadPosition));
            // Register room with Add Labels then gives the rooms it registered their reference labels (AddRoomRefOnly): room
            // 101's stays, under its view's own key ("Ref-<view>" on Revit, which it deleted as not "Ref").
            using (var t = new Transaction(doc, "Register")) { t.Start(); new DrasaVan.BusinessLayer.TextBll().AddRoomRefOnly(Ui.RoomBll.GetAll().ToList()); t.Commit(); }
            Assert.Equal("101", Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Architecture.RoomTag)).Cast<Autodesk.Revit.DB.Architecture.RoomTag>()).Room.Number);
            // Clear Labels' window and room items take the tags off again (they find them by their tag types' names).
            form = (System.Windows.Forms.Form)Activator.CreateInstance(form.GetType(), Ui);
            Raise(form, "OnLoad");
            foreach (var item in new[] { "tsmItem_ClearWinLabels_Click", "tsmItem_ClearRoomLabels_Click" })
                form.GetType().GetMethod(item, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            App.RaiseIdling();
            form.Dispose();
            Assert.Empty(new[] { typeof(IndependentTag), typeof(Autodesk.Revit.DB.Architecture.RoomTag) }.SelectMany(t => new FilteredElementCollector(doc).OfClass(t).ToElements()));
        }
    }
}
