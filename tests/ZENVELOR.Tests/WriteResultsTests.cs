using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.BusinessLayer.Results;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace ZENVELOR.Tests
{
    public partial class ZENVELORTests
    {
        // The model converted to Radiance (and its groups' details saved, as SELLARIOConvert saves them), with the
        // Radiance stand-in on PATH and as the Radiance bin folder.
        static void ConvertToRadiance(UIBase.ZENVELORBase ui)
        {
            var radiance = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs"));
            Environment.SetEnvironmentVariable("PATH", radiance + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("RADIANCE_BIN", radiance);
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(true, false, ui.GetTranslationPoint()).ForEach(converter.SaveModelDetails);
        }

        // A one-day weather file (21 June, sun from 6 to 20 h) as the project's.
        static void UseOneDayWeatherFile()
        {
            var epw = Path.Combine(Path.GetTempPath(), "zenvelor_tests.epw");
            File.WriteAllLines(epw, new[] { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" }.Concat(Enumerable.Range(1, 7).Select(i => "HEADER" + i))
                .Concat(Enumerable.Range(1, 24).Select(h => $"2021,6,21,{h},60,?,15,10,80,100000,0,0,300,{(h > 5 && h < 21 ? 400 : 0)},{(h > 5 && h < 21 ? 300 : 0)},{(h > 5 && h < 21 ? 150 : 0)},0,0,{(h > 5 && h < 21 ? 30000 : 0)},0,1,2")));
            ProjectDetails.Instance.WeatherFilePath = epw;
            ProjectDetails.Instance.WeatherInfo = new DrasaVan.BusinessLayer.EpwImporter().Import(epw);
        }

        // A started timer that answers each modal message (a run's warnings) with its accept button.
        static Timer AcceptModalDialogs()
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { ((Button)f.AcceptButton).PerformClick(); break; } };
            timer.Start();
            return timer;
        }

        // A task of one type on RG_R1, prepared by the service as the calculation dialog hands it (a timer accepts its
        // messages), with the EXISTING scene's block as the PROPOSED scene too for the run only; engine gives the grid's
        // results, then the service writes them back (JobDone).
        static void RunOnTheExistingSceneAsProposed(UIBase.ZENVELORBase ui, CalculationType type, GROUPS group, Regulations regulation, Action<ServiceDetails> engine)
        {
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            var existing = ui.GroupBll.GetEntities("EXISTING").ToList();
            ui.GroupBll.Add("PROPOSED", existing, false);
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            UseOneDayWeatherFile();
            var timer = AcceptModalDialogs();
            var service = new Service(ui);
            service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, group, "RG_R1", true,
                new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
            var sd = service.Sent;
            engine(sd);
            ui.GroupBll.Delete("PROPOSED");
            ui.GroupBll.Update("EXISTING", existing, false);
            ConvertToRadiance(ui);
            service.JobDone(sd);
            timer.Dispose();
        }

        // The colours of R1's drawn result image in its northern (y 2.3) and southern (y 0.8) half, read as AutoCAD
        // shows the image: row 0 at its top edge (origin + v), the pixel under a model point.
        static (int, int) ResultImagePixels(UIBase.ZENVELORBase ui, CalculationType type, GROUPS group)
        {
            var room = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            var image = ui.EntityBll.GetEntitiesByLayer(ui.RoomBll.GetContourLayerName(room.LayerId, type, group)).Single();
            using (var tr = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var raster = (Autodesk.AutoCAD.DatabaseServices.RasterImage)tr.GetObject((Autodesk.AutoCAD.DatabaseServices.ObjectId)image.SessionId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                var def = (Autodesk.AutoCAD.DatabaseServices.RasterImageDef)tr.GetObject(raster.ImageDefId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                var toPixel = raster.PixelToModelTransform.Inverse();
                using (var png = new System.Drawing.Bitmap(def.ActiveFileName))
                {
                    int At(double y)
                    {
                        var p = new Autodesk.AutoCAD.Geometry.Point3d(2, y, room.CalculationHeight).TransformBy(toPixel);
                        return png.GetPixel((int)(p.X * png.Width / def.Size.X), (int)(p.Y * png.Height / def.Size.Y)).ToArgb();
                    }
                    return (At(2.3), At(0.8));
                }
            }
        }

        // Write-back of the room writers: CalculationService prepares an APSH task (rooms, as the
        // default CalcRoomSunlights setting sends them), BREEAM and EN 17037 DF tasks, an EN 17037 sDA
        // and a BREEAM daylight illuminance task, LEED ASE, EFA UDI, EN 17037 glare, view and
        // rights-of-light DF tasks (BraneNo's Climate and SGA writers) on the room group RG_R1,
        // the calculation service computes them with DravoVan (APSH from the project's weather file, the
        // others through the Radiance stand-in) and WriteResult puts them on the drawing's room.
        [Fact]
        public void WriteResult_puts_the_APSH_and_DF_DravoVan_computed_on_the_drawings_room()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            // DravoVan.exe from the installation folder, the Radiance stand-in on PATH and as the
            // Radiance bin folder (DF is raytracing-based, so its task needs epw2wea), the model
            // converted to Radiance (sDA reads its sky patches), a wall 10 m to the south in the
            // EXISTING scene and a one-day weather file for the sun positions.
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            UseOneDayWeatherFile();
            Directory.CreateDirectory(Helper.GetTempFolder()); // where the EN 17037 DF keeps the weather file's median (the updater makes it)
            ProjectDetails.Instance.ApshWeatherData = true;
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();

            var computed = new List<Room>();
            var sent = new List<ServiceDetails>();
            ProjectDetails.Instance.ROLDFBounces = 3;
            foreach (var (type, regulation) in new[] { (CalculationType.APSH, Regulations.BRE), (CalculationType.DF, Regulations.BREEAM), (CalculationType.DF, Regulations.EN17037), (CalculationType.SDA, Regulations.EN17037), (CalculationType.DI, Regulations.BREEAM),
                (CalculationType.ASE, Regulations.LEED), (CalculationType.UDI, Regulations.EFA), (CalculationType.SGA, Regulations.EN17037), (CalculationType.View, Regulations.EN17037), (CalculationType.ROLDF, Regulations.RightsOfLight), (CalculationType.DF, Regulations.BS_EN17037) })
            {
                // The glare task keeps its grid 0.5 m off the walls (the EN 17037 offset set to 0.5).
                ProjectDetails.Instance.ClimateDaylighting.SetRegulationOffset(Regulations.EN17037, type == CalculationType.SGA ? 0.5 : 0);
                ProjectDetails.Instance.ClimateDaylighting.SetRegulationOffset(Regulations.LEED, 0); // the LEED ASE over the whole room too
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                var output = CaptureConsole();
                var sd = CalculateOnTheService(service).Single();
                // The rights-of-light DF traces with the project's own bounce count (the engine prints it).
                if (type == CalculationType.ROLDF)
                    Assert.Contains($" Bounces: {ProjectDetails.Instance.ROLDFBounces} ", output());
                // A DF traces under the project's DF sky (CIE overcast by default), which the task carries to the engine.
                if (type == CalculationType.DF)
                    Assert.Contains($" Sky: {ProjectDetails.Instance.DaylightFactorSkyType}", output());
                computed.Add(sd.Rooms.Single());
                sent.Add(sd);
            }
            timer.Dispose();

            var room = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            Assert.InRange(computed[0].SunlightSummer[0], 1, 100);
            Assert.Equal(computed[0].SunlightSummer[0], room.SunlightSummer[0], 6);
            // The APSH of the room's window, computed with the room's (preparing cleared it), too.
            Assert.InRange(computed[0].Windows.Single().SunlightSummerExisting, 0, 100);
            Assert.Equal(computed[0].Windows.Single().SunlightSummerExisting, ui.WindowBll.GetAll().Single(w => w.Name == "W1").SunlightSummerExisting, 6);
            // The BREEAM DF post-process ran on the writer's sky: the Radiance stand-in's unobstructed sky gives 100 on a
            // level point, a DF of 1 (fraction), and the calculation area is the 4 x 3 m room less the 0.5 m BREEAM band from the walls.
            Assert.Equal(1, room.AverageDaylightFactor[Regulations.BREEAM].Result[0], 6);
            Assert.Equal(6, room.LitAreas[CalculationType.DF].Result[8], 6);
            Assert.Equal(computed[1].LitAreas[CalculationType.DF].Result[8], room.LitAreas[CalculationType.DF].Result[8], 6);
            // The EN 17037 DF goes through the EN post-process onto the room's EN slots, over the
            // room's area.
            Assert.Equal(1, room.AverageDaylightFactor[Regulations.EN17037].Result[0], 6);
            Assert.Equal(12, computed[2].ClimateCalcFactors[Regulations.EN17037][CalculationType.DF].Result[3], 6);
            // Each DF is judged by the target its criterion sets on the room: BREEAM's 2 % (R1, Residential with no room type,
            // takes the default entry), EN 17037's 300 lux and BS EN 17037's 200 lux (default room type) over the weather file's
            // median diffuse illuminance (30000 lux: its brightest 12 of 24 hours are all daylit ones): 1 % and 0.667 % (0.007 at 3 places).
            foreach (var (regulation, target) in new[] { (Regulations.BREEAM, 0.02), (Regulations.EN17037, 0.01), (Regulations.BS_EN17037, 0.007) })
                Assert.Equal(target, ((DFResultDetails)CalculationResults.GetInstance(CalculationType.DF, regulation).GetResults(room)).ReqADF);
            // The sDA (raytracing-based too) goes through the EN sDA post-process: a median lux and
            // the area meeting the target summed over the grid points of the whole room. The stand-in's
            // unobstructed sky puts the file's 150 W/m2 diffuse horizontal on every point at every daylit
            // hour: 179 lm/W x 150 = 26850 lux.
            Assert.Equal(26850, room.DaylightAutonomyResults[(int)Results.Median_lux], 6);
            Assert.Equal(12, room.LitAreas[CalculationType.SDA].Result[1], 6);
            // The BREEAM daylight illuminance (raytracing-based too) leaves the room's average annual
            // lux where DIBREEAMResults reads it (slot 12): 26850 lux at every occupied hour, as for sDA.
            Assert.Equal(26850, room.DaylightAutonomyResults[12], 6);
            // ASE and UDI (prepared as sDA is, on its mesh grid) go through the LEED ASE and EFA
            // UDI post-processes over the room's area; a one-day weather file gives no point 250 h
            // over 1000 lux. 26850 lux is over UDI's 3000 lux every hour: no point has the 80 % useful
            // hours, the whole area falls short (share 1).
            Assert.Equal(12, room.ClimateCalcFactors[Regulations.LEED][CalculationType.ASE].Result[2], 6);
            Assert.Equal(0, room.LitAreas[CalculationType.ASE].Result[0]);
            Assert.Equal(12, room.ClimateCalcFactors[Regulations.EFA][CalculationType.UDI].Result[3], 6);
            Assert.Equal(1, room.LitAreas[CalculationType.UDI].Result[3]);
            // The EN 17037 glare post-process counts the views of every grid point (six each) and
            // averages their DGP, on the mesh grid kept 0.5 m off the walls (3 x 2 m); the view's
            // effective area is the room's.
            Assert.Equal(computed[7].AreaGridPoints.Count * 6, room.LitAreas[CalculationType.SGA].Result[3]);
            Assert.Equal(6, computed[7].AreaGridPoints.Sum(g => g.Area), 6);
            Assert.InRange(room.LitAreas[CalculationType.SGA].Result[1], 0, 1);
            Assert.Equal(12, room.LitAreas[CalculationType.View].Result[20], 6);
            // The rights-of-light DF (a DF on the mesh grid, under the ROL post-process) gives the
            // room's area lit to the project's ROL DF target, which it keeps beside it.
            Assert.Equal(12, room.LitAreas[CalculationType.ROLDF].Result[0], 6);
            Assert.Equal(ProjectDetails.Instance.ROLDFTarget, room.LitAreas[CalculationType.ROLDF].Result[2]);
            // The report preview's window palette lists the APSH diagram DravoVan drew for the room's window.
            var palette = new ZENVELOR.WPFControls.ViewModel.WinResultViewModel();
            palette.InitializeData(ui.WindowBll.GetAll().Where(w => w.Name == "W1").ToList());
            Assert.Contains(palette.Images?.Values.AsEnumerable() ?? new string[0], p => Path.GetFileName(p).StartsWith("APSH-"));
            // The EN 17037 DF result and the sDA, daylight illuminance, ASE, UDI, glare, view and
            // rights-of-light DF results loaded again (as Load Results loads a single task) replace
            // the room's drawing of their type: the earlier one is cleared first.
            foreach (var sd in sent.Skip(2))
            {
                var load = new ZENVELOR.CommonForms.LoadResultFrm(ui, false);
                load.SetTaskDetails(new List<TaskDetails> { new TaskDetails { CalculationType = sd.Calc_Type, IsComplete = sd.IsComplete, ServiceDetails = sd } });
                Assert.Equal(1, load.LoadCalculatedResult(false));
                Assert.Single(ui.EntityBll.GetEntitiesByLayer(ui.RoomBll.GetContourLayerName(room.LayerId, sd.Calc_Type, GROUPS.EXISTING)));
            }
            // A proposed BREEAM DF written after the existing one (ADF 3 %, maximum 5 %), then the existing task (run with no
            // proposed DF) loaded again: its proposed maximum comes back with its proposed ADF, both N/R in the DF report.
            var later = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            (later.AverageDaylightFactor[Regulations.BREEAM].Result[1], later.MaxDaylightFactor[Regulations.BREEAM].Result[1]) = (0.03, 0.05);
            ui.RoomBll.WriteResults(new List<Room> { later }, CalculationType.DF, Regulations.BREEAM);
            var loadDf = new ZENVELOR.CommonForms.LoadResultFrm(ui, false);
            loadDf.SetTaskDetails(new List<TaskDetails> { new TaskDetails { CalculationType = CalculationType.DF, IsComplete = sent[1].IsComplete, ServiceDetails = sent[1] } });
            Assert.Equal(1, loadDf.LoadCalculatedResult(false));
            var export = new ZENVELOR.CommonForms.Service.ReportExportService(ui);
            Export(ui, export, true, (CalculationType.DF, Regulations.BREEAM));
            var rows = File.ReadAllLines(Path.Combine(export.reportDir, $"{ui.EntityBll.ModelName}-DF-BREEAM.csv")).Select(l => l.Split(',')).ToList();
            var (head, r1) = (rows[0], rows.Single(r => r.Length > 2 && r[2] == "R1"));
            Assert.Equal(("N/R", "N/R"), (r1[Array.IndexOf(head, "Avg DF Proposed")], r1[Array.IndexOf(head, "Max DF Proposed")]));
        }

        // Glare under EN 17037, then under BS EN 17037, on RG_R1 (the calculation service computes each, WriteResult puts it on the room):
        // each CSV report shows its own run (the BS EN 17037 post-process writes its own slots, which SGABS_EN17037Results
        // reads), and the second run keeps the first one's share.
        [Fact]
        public void Glare_runs_of_two_regulations_are_each_reported_under_their_own()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            UseOneDayWeatherFile();
            // R1's window in the SURROUNDING group (added after the conversion): the run does not warn of it.
            ui.GroupBll.Add("SURROUNDING", new List<ID> { ui.WindowBll.GetAll().Single(w => w.Name == "W1").Face.Id }, false);
            try
            {
                foreach (var regulation in new[] { Regulations.EN17037, Regulations.BS_EN17037 })
                {
                    var service = new Service(ui);
                    service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.SGA, GROUPS.EXISTING, "RG_R1", true,
                        new CalculationInfo(CalculationType.SGA, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                    CalculateOnTheService(service);
                }
            }
            finally { ui.GroupBll.Delete("SURROUNDING"); }
            // Every view is over the target in both; the occupied hours are each regulation's (its climate hours).
            foreach (var (regulation, hours) in new[] { (Regulations.EN17037, "18"), (Regulations.BS_EN17037, "12") })
            {
                var export = new ZENVELOR.CommonForms.Service.ReportExportService(ui);
                Export(ui, export, true, (CalculationType.SGA, regulation));
                var rows = File.ReadAllLines(Path.Combine(export.reportDir, $"{ui.EntityBll.ModelName}-SGA-{regulation}.csv")).Select(l => l.Split(',')).ToList();
                var r1 = rows.Single(r => r.Length > 2 && r[2] == "R1");
                Assert.Equal(("100 %", hours), (r1[Array.IndexOf(rows[0], "SGA % of Views")], r1[Array.IndexOf(rows[0], "Occupied Hours")]));
            }
        }

        // Write-back after a drawing switch: the BREEAM DF task of the drawing the service was opened on finishes
        // while a copy of that drawing (same handles, same registered room) is active. WriteResult refuses it ("Wrong
        // active document") rather than the writers, bound to the active drawing, drawing its result into the copy.
        [Fact]
        public void WriteResult_does_not_draw_a_drawings_results_into_the_active_other_drawing()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            UseOneDayWeatherFile();
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();
            var service = new Service(ui);
            service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.DF, GROUPS.EXISTING, "RG_R1", true,
                new CalculationInfo(CalculationType.DF, Regulations.BREEAM, true, false, true), RenderingMethod.CPU, false, Regulations.BREEAM) });
            timer.Dispose();
            var a = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The copy: the drawing as it stands saved under another name (the drawing saved back under its own).
            var (original, copy) = (a.Database.Filename, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg"));
            a.Database.SaveAs(copy, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
            a.Database.SaveAs(original, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Current);
            // The copy is made active before the service's result comes back. The plug-in's activation handler (and the
            // refusal's message box) name WPF, which is not here: the switch itself is done before it throws.
            CalculateOnTheService(service, sd =>
            {
                try { Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(copy); } catch (FileNotFoundException) { }
                try
                {
                    var before = ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities().Length;
                    try { service.JobDone(sd); } catch (FileNotFoundException) { }
                    Assert.Equal(before, ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities().Length);
                }
                finally { try { Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument = a; } catch (FileNotFoundException) { } }
            });
        }

        // Show results of a BREEAM DF and a rights-of-light DF task (AutoCAD, the default textured
        // image): the grid's DF, fractions after the post-process, is drawn against the legends'
        // percent bands, and the image, placed as AutoCAD places it (row 0 at its origin + v), has
        // the room's north where the room's north is: DF 3.5 % (BREEAM) or 0.3 % (ROL) in R1's
        // northern half, 0.5 % or 0.1 % in its southern.
        [Fact]
        public void WriteResult_draws_the_DF_images_in_percent_with_the_rooms_north_at_north()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            // The DF legend's 3 % and 0.1 % bands; the ROL DF legend's 0.2 % (its target) and 0 %.
            foreach (var (type, regulation, north, south, northColour, southColour) in new[] {
                (CalculationType.DF, Regulations.BREEAM, 3.5, 0.5, System.Drawing.Color.FromArgb(238, 240, 43), System.Drawing.Color.FromArgb(102, 102, 52)),
                (CalculationType.ROLDF, Regulations.RightsOfLight, 0.3, 0.1, System.Drawing.Color.FromArgb(242, 232, 104), System.Drawing.Color.Blue) })
            {
                var timer = AcceptModalDialogs();
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                var sd = service.Sent;
                // The engine's DF on the sky of 100 the post-process divides by.
                sd.Rooms.Single().AreaGridPoints.ForEach(gp => gp.Results[0] = gp.Point.Y > 1.5 ? north : south);
                service.JobDone(sd);
                timer.Dispose();

                Assert.Equal((northColour.ToArgb(), southColour.ToArgb()), ResultImagePixels(ui, type, GROUPS.EXISTING));
            }
        }


        // Show results of a LEED ASE task on the proposed scene: the grid's hours over 1000 lux
        // (slot 0 of the ASE grid, as the post-process reads them for either group; slot 1 holds
        // the mean lux) are drawn against the legend's 0 to 250 hours: 300 h in R1's northern half
        // above the 250 h band, 100 h (under 2000 lux) in its southern.
        [Fact]
        public void WriteResult_draws_the_proposed_ASE_image_in_hours()
        {
            var ui = Ui();
            RunOnTheExistingSceneAsProposed(ui, CalculationType.ASE, GROUPS.PROPOSED, Regulations.LEED, sd =>
                sd.Rooms.Single().AreaGridPoints.ForEach(gp => gp.Results = gp.Point.Y > 1.5 ? new double[] { 300, 100 } : new double[] { 100, 2000 }));

            Assert.Equal((System.Drawing.Color.Yellow.ToArgb(), System.Drawing.Color.Gray.ToArgb()), ResultImagePixels(ui, CalculationType.ASE, GROUPS.PROPOSED));
        }

        // Show results of an EN 17037 view task: the View legend's default band is the view-out
        // distance in metres (red under 6, green from 6, blue from 20, yellow from 50), which
        // DravoVan leaves in slot 7 (EXISTING) of each grid point; slot 0 holds the horizontal
        // sight angle in degrees. R1 looks out on the wall 10 m to the south (11 to 14 m from its
        // grid points): green in both halves. In the legends' gradient mode (as the legends dialog
        // saves it) the default SELLARIO colours run over the legend's 6 to 50 m: 50 m takes the
        // last colour (yellow), 6 m the first, (0, 51, 102); over its 0 to 3 with layers seen picked.
        [Fact]
        public void WriteResult_draws_the_view_image_in_the_view_out_distance()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ConvertToRadiance(ui);
            InstallDravoVanBehindAWall();
            // R1's window in the SURROUNDING group, so the run does not stop to warn that it is in no converted group.
            ui.GroupBll.Add("SURROUNDING", new List<ID> { ui.WindowBll.GetAll().Single(w => w.Name == "W1").Face.Id }, false);
            // The task calculated by the service, or written with the grid's results given as the engine leaves them.
            void Run(Action<ServiceDetails> results = null)
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.View, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(CalculationType.View, Regulations.EN17037, true, false, true), RenderingMethod.CPU, false, Regulations.EN17037) });
                if (results == null)
                    CalculateOnTheService(service);
                else
                {
                    results(service.Sent);
                    service.JobDone(service.Sent);
                }
            }
            try
            {
                Run();
                Assert.Equal((System.Drawing.Color.Green.ToArgb(), System.Drawing.Color.Green.ToArgb()), ResultImagePixels(ui, CalculationType.View, GROUPS.EXISTING));

                LegendSettings.Instance.LegendMode = LegendMode.Gradient;
                LegendSettings.Update();
                Run(sd => sd.Rooms.Single().AreaGridPoints.ForEach(gp => { gp.Results = new double[13]; gp.Results[7] = gp.Point.Y > 1.5 ? 50 : 6; }));
                Assert.Equal((System.Drawing.Color.Yellow.ToArgb(), System.Drawing.Color.FromArgb(0, 51, 102).ToArgb()), ResultImagePixels(ui, CalculationType.View, GROUPS.EXISTING));

                // "Layers Seen" picked for View on the dialog's gradient tab: the legend shows layers seen (0 to 3) and
                // the image the layers seen of slot 11 (3 north, 0 south), not the criteria met of slot 9 (0 and 3).
                var tab = new ZENVELOR.Controls.LegendsControls.GradientCtrl(ui);
                var list = (System.Windows.Forms.ListBox)tab.Controls.Find("listBox1", true).Single();
                list.SelectedIndex = Enumerable.Range(0, list.Items.Count).First(i => list.Items[i].ToString().StartsWith("[View,"));
                ((System.Windows.Forms.RadioButton)tab.Controls.Find("radioButton_LayersSeen", true).Single()).Checked = true;
                tab.SaveSettings();
                LegendSettings.Update();
                Run(sd => sd.Rooms.Single().AreaGridPoints.ForEach(gp => { gp.Results = new double[13]; gp.Results[11] = gp.Point.Y > 1.5 ? 3 : 0; gp.Results[9] = 3 - gp.Results[11]; }));
                Assert.Equal((System.Drawing.Color.Yellow.ToArgb(), System.Drawing.Color.FromArgb(0, 51, 102).ToArgb()), ResultImagePixels(ui, CalculationType.View, GROUPS.EXISTING));
                Assert.Equal("layers seen", LegendSettings.Instance.GetCalcTypeLegend(CalculationType.View).LegendValues.GetUnit(LegendMode.Gradient));
            }
            finally
            {
                ui.GroupBll.Delete("SURROUNDING");
                LegendSettings.Instance.LegendMode = LegendMode.Band;
                LegendSettings.Instance.GetCalcTypeLegend(CalculationType.View).LegendValues.ModeGradient = 0;
                LegendSettings.Update();
            }
        }

        // Show results of an EFA UDI, a BREEAM daylight illuminance and a BREEAM sDA task: the UDI legend's default
        // band is the in-range hours (slot 1, a fraction after the post-process) in percent, 90 % in
        // R1's northern half (red from 80) and 30 % in its southern (indigo from 20); the DI legend's
        // default band is the criteria met (slot 5; slot 0 holds the room's mean hours), 2 (cyan); the
        // sDA legend's default band is the hours at the target lux (slot 0) in percent of the occupied
        // hours, 75 % in the northern half (green from 50) and 25 % in the southern (gray).
        [Theory]
        [InlineData(CalculationType.UDI, Regulations.EFA, "Red", "Indigo")]
        [InlineData(CalculationType.DI, Regulations.BREEAM, "Cyan", "Cyan")]
        [InlineData(CalculationType.SDA, Regulations.BREEAM, "Green", "Gray")]
        public void WriteResult_draws_the_UDI_DI_and_sDA_images_in_their_legends_units(CalculationType type, Regulations regulation, string north, string south)
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ConvertToRadiance(ui);
            UseOneDayWeatherFile();
            InstallDravoVanBehindAWall();
            var timer = AcceptModalDialogs();
            var service = new Service(ui);
            service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_R1", true,
                new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
            var sd = service.Sent;
            // The engine's counts over 10 occupied hours (UDI), or its DI grid (mean hours 1800 and
            // 900, mean lux 250, annual hours 1800 and 900, the average criterion met).
            var room = sd.Rooms.Single();
            if (type == CalculationType.UDI)
                room.LitAreas[type].Result[2] = 10;
            if (type == CalculationType.SDA)
                room.DaylightAutonomyResults[(int)BridaNex.Helper.Results.BREEAM_Total_annual_hours] = 4000;
            room.AreaGridPoints.ForEach(gp => gp.Results = type == CalculationType.UDI ? (gp.Point.Y > 1.5 ? new double[] { 1, 9, 0 } : new double[] { 7, 3, 0 })
                : type == CalculationType.SDA ? new double[] { gp.Point.Y > 1.5 ? 3000 : 1000, 0, 250 } : new double[] { 1800, 900, 250, 1800, 900, 2, 0 });
            service.JobDone(sd);
            timer.Dispose();

            Assert.Equal((System.Drawing.Color.FromName(north).ToArgb(), System.Drawing.Color.FromName(south).ToArgb()), ResultImagePixels(ui, type, GROUPS.EXISTING));
        }

        // A run of both groups (the EXISTING scene's block as the PROPOSED scene too) stores the UDI and sDA of a run of one:
        // the grid's one set of values, which the post-process and the scaling change in place, was drawn again for the
        // proposed group after the existing one (UDI 600 % for 60 %, sDA 0 % of the area for 50 %).
        [Theory]
        [InlineData(CalculationType.UDI, Regulations.EFA, 0, 0.6)]
        [InlineData(CalculationType.SDA, Regulations.EN17037, 1, 6)]
        public void WriteResult_stores_the_UDI_and_sDA_of_a_run_of_both_groups_as_of_one(CalculationType type, Regulations regulation, int slot, double expected)
        {
            var ui = Ui();
            RunOnTheExistingSceneAsProposed(ui, type, GROUPS.BOTH, regulation, sd =>
            {
                // The engine's counts over 10 occupied hours (UDI: in range 9 and 3) or 4000 (sDA: at the target 3000 and 1000).
                var room = sd.Rooms.Single();
                if (type == CalculationType.UDI) room.LitAreas[type].Result[2] = 10;
                else room.DaylightAutonomyResults[(int)BridaNex.Helper.Results.Total_annual_hours] = 4000;
                room.AreaGridPoints.ForEach(gp => gp.Results = type == CalculationType.UDI ? (gp.Point.Y > 1.5 ? new double[] { 1, 9, 0 } : new double[] { 7, 3, 0 })
                    : new double[] { gp.Point.Y > 1.5 ? 3000 : 1000, 0, 250 });
            });

            Assert.Equal(expected, ui.RoomBll.GetAll().Single(r => r.Name == "R1").LitAreas[type].Result[slot], 6);
        }

        // Unregistered and registered again (SELLARIOModify, then SELLARIORegister or SOLMBS): a room drawn anew under
        // the reference of one that was unregistered gets its own grid for the DF/sDA/View/ROLDF calculations (GetDF and
        // its siblings read the room meshes cached under the room's reference): R8 4 x 3 m, then a 4 x 6 m R8, 24 m2.
        [Fact]
        public void A_room_registered_again_under_its_old_reference_is_calculated_on_its_new_outline()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ID Poly(double y, double z) => ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(80, 0, 0), new Point3D(84, 0, 0), new Point3D(84, y, z), new Point3D(80, y, z) }), "Model");
            var win = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(81, 0, 0.9), new Point3D(83, 0, 0.9), new Point3D(83, 0, 2.1), new Point3D(81, 0, 2.1) }), "Model");
            Console.SetIn(new StringReader(win.HandleId + "\n"));
            Assert.True(WindowRegisterBll.GetInstance().Add(new Window { Id = win, Face = entity.SelectFaceBy(win, null), Name = "W8", FloorName = "L05", BuildingName = "B1" }, false));
            double Area(double depth)
            {
                var id = Poly(depth, 0);
                var room = new Room { Id = id, Face = entity.SelectFaceBy(id, null), Name = "R8", FloorName = "L05", BuildingName = "B1" };
                room.Face.MakeClockWise();
                new ZENVELOR.WPFControls.ViewModel.RoomProperties.RoomWorkingPlaneVM(room).GetDetail(room);
                Console.SetIn(new StringReader(win.HandleId + "\n"));
                Assert.True(RoomRegisterBll.GetInstance().Add(room, ui.GetTranslationPoint(room.Face.Vertecies[0]), -1, true));
                ui.GroupBll.Delete("RG_R8");
                ui.GroupBll.Add("RG_R8", new List<ID> { id }, false);
                return ZENVELOR.GetEntity.GetEntityBase.GetInstance(CalculationType.DF).GetRooms("RG_R8", CalculationType.DF, Point3D.Zero, false, false).Single().AreaGridPoints.Sum(g => g.Area);
            }
            Assert.Equal(12, Area(3), 6);
            var r8 = ui.RoomBll.GetAll().Single(r => r.Name == "R8");
            ui.RoomBll.GetWindows(r8);
            Assert.True(RoomRegisterBll.GetInstance().Delete(r8, false, false));
            ui.EntityBll.DeleteEntity(r8.Face.Id);
            Assert.Equal(24, Area(6), 6);
            // R8 and RG_R8 gone for the other tests.
            Assert.True(RoomRegisterBll.GetInstance().Delete(ui.RoomBll.GetAll().Single(r => r.Name == "R8"), true, false));
            ui.GroupBll.Delete("RG_R8");
        }

        // Rights of light, existing only: CalculationService prepares the ROL task on RG_R1, the calculation service has DravoVan
        // trace it with the room logic it draws the contours with (the service gave the engine none: it traced nothing) and
        // WriteResult, as on JobDone, stores the existing lit area: all of the 4 x 3 m room (its back corner sees sky between
        // the 2 m wall 10 m away, 5 deg up, and W1's head, 25 deg up: far over 0.2 %), and the proposed slot as stored (5).
        [Fact]
        public void WriteResult_stores_an_existing_only_ROL_run_and_keeps_the_proposed_lit_area()
        {
            var ui = Ui();
            ConvertToRadiance(ui);
            ui.GroupBll.Add("RG_R1", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[0] }, false);
            InstallDravoVanBehindAWall();
            var r1 = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            r1.LitAreas[CalculationType.ROL].Result[1] = 5;
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.ROL, Regulations.BRE);
            var timer = AcceptModalDialogs();
            var service = new Service(ui);
            service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.ROL, GROUPS.EXISTING, "RG_R1", true,
                new CalculationInfo(CalculationType.ROL, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
            timer.Dispose();
            CalculateOnTheService(service);
            r1 = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            Assert.Equal(new[] { 12d, 5d }, r1.LitAreas[CalculationType.ROL].Result.Select(v => Math.Round(v, 6)));
            r1.LitAreas[CalculationType.ROL].Result = new double[] { -1, -1 };
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.ROL, Regulations.BRE);
        }

        // Rights of light on a room that keeps its contours (SELLARIOConvert registers rooms so): a run drawn, a run prepared
        // and cancelled (never written), then a run prepared again: that preparation deleted the drawn run's retained
        // contours and retained the cancelled run's cleared ones, none, in their place.
        [Fact]
        public void A_ROL_run_cancelled_after_preparing_leaves_the_retained_contours_of_the_last_drawn_run()
        {
            var ui = Ui();
            ConvertToRadiance(ui);
            ui.GroupBll.Add("RG_R1", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[0] }, false);
            InstallDravoVanBehindAWall();
            var r1 = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            r1.RetainContours = true;
            RoomRegisterBll.GetInstance().Update(r1);
            // R1's window in the SURROUNDING group: no warning that it is in no converted group.
            ui.GroupBll.Add("SURROUNDING", new List<ID> { ui.WindowBll.GetAll().Single(w => w.Name == "W1").Face.Id }, false);
            for (int run = 0; run < 3; run++)
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.ROL, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(CalculationType.ROL, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                if (run == 0)
                    CalculateOnTheService(service);
            }
            ui.GroupBll.Delete("SURROUNDING");
            r1 = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            r1.RetainContours = false;
            RoomRegisterBll.GetInstance().Update(r1);

            Assert.NotNull(ui.EntityBll.GetEntitiesByLayer("RetainedContours"));
        }

        // Write-back of the sun writers: CalculationService prepares a DD, an ADF and an SE task on the room
        // group RG_R1 and an AMENITY task on an amenity registered as the register palette registers
        // it (or picked in the dialog), the calculation service computes them with DravoVan (on the converted 2 m wall 10 m to
        // the south and R1's west wall) and WriteResult, as on the service's JobDone, puts the results on the drawing's room,
        // window and amenity; the report preview's palette lists the ADF diagram it drew for R1's window. SE and amenity
        // sunlight are computed as the Academic product computes them: it positions the sun itself (at the one-day weather
        // file's location) where the others ask the EvdeFen service, whose named pipe Mono does not carry.
        [Fact]
        public void WriteResult_puts_the_DD_SE_and_amenity_results_on_the_drawings_entities()
        {
            var ui = Ui();
            ConvertToRadiance(ui);
            UseOneDayWeatherFile();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            var id = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(0, -8, 0), new Point3D(4, -8, 0), new Point3D(4, -4, 0), new Point3D(0, -4, 0) }), "Model");
            var amenity = new Amenity { Face = entity.SelectFaceBy(id, null), Name = "A1", FloorName = "L00", BuildingName = "B1" };
            Assert.True(AmenityRegisterBll.GetInstance().Add(amenity, ui.GetTranslationPoint(amenity.Face.Vertecies[0]), false));
            InstallDravoVanBehindAWall(true);
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();
            // The amenity picked in the calculation dialog (Select) is the AMENITY task's on "Selected Items".
            var picking = new Service(ui);
            Console.SetIn(new StringReader(id.HandleId + "\n"));
            picking.GetEntitiesFromCommand("amenity", Regulations.BRE);
            Assert.Equal("A1", picking.CreateTaskDetails(CalculationType.AMENITY, GROUPS.EXISTING, "Selected Items", true,
                new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE).SelectedAmnts.Single().Name);
            // The task calculated by the service (as the given product, where one is given).
            ServiceDetails Run(CalculationType type, string group, Regulations regulation, Helper product = null)
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, group, true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                return CalculateOnTheService(service, null, product).Single();
            }

            var dd = Run(CalculationType.DD, "RG_R1", Regulations.BRE).Rooms.Single();
            var adfWindow = Run(CalculationType.ADF, "RG_R1", Regulations.BRE).Rooms.Single().Windows.Single();
            var adf = adfWindow.SkyComponents[6];
            var se = Run(CalculationType.SE, "RG_R1", Regulations.LEED, new AcademicAcad()).Rooms.Single().Windows.Single().SunlightExposure[0];
            var sent = Run(CalculationType.AMENITY, "AG_ALL", Regulations.BRE, new AcademicAcad());
            timer.Dispose();

            // The whole 4 x 3 m room sees the sky over the wall, also along its west wall (behind the window's
            // plane), whose perimeter points are traced from inside the room; the window's SE minutes; the
            // amenity's sunlit area.
            Assert.Equal(12, ui.RoomBll.GetAll().Single(r => r.Name == "R1").LitAreas[CalculationType.DD].Result[0], 6);
            var west = dd.PerimeterGridPoints.Where(p => p.Point.X == 0).ToList();
            Assert.NotEmpty(west);
            Assert.All(west, p => Assert.True(p.Results[0] > 0));
            // The window's sky component the ADF is made of (upper slot, existing), traced from the window's centre
            // (0.9 to 2.1 m) whatever its VSC height, is on the drawing's window: the CIE overcast sky over the wall
            // top 0.5 m above the centre, 10 m away, integrated over the window's half gives 38.51 % (as W2 from its centre).
            Assert.Equal(1.5, adfWindow.CalcPoint.Z, 6);
            Assert.Equal(38.51, adf, 0.3);
            var w1 = ui.WindowBll.GetAll().Single(w => w.Name == "W1");
            Assert.Equal(adf, w1.SkyComponents[6], 6);
            // The diagram (ADFVSC-<window>-C, the name the ADF reports link) is in BriroliaDiagrams/ADF, and the palette lists it.
            Assert.True(File.Exists(Path.Combine(ui.EntityBll.DocumentJobFolder, "BriroliaDiagrams", "ADF", $"ADFVSC-{w1.UniqueId}-C.Png")));
            var palette = new ZENVELOR.WPFControls.ViewModel.WinResultViewModel();
            palette.InitializeData(new List<Window> { w1 });
            Assert.Contains(palette.Images?.Values.AsEnumerable() ?? new string[0], p => Path.GetFileName(p) == $"ADFVSC-{w1.UniqueId}-C.Png");
            // The window's SE minutes on 21 March at 51.5 N: the sun is over the 12 deg minimum altitude for 4.7 h either side
            // of noon, 564 min, and the wall top 10 m away, at most 6 deg up from the window, takes none of them.
            Assert.Equal(se, w1.SunlightExposure[0], 6);
            Assert.InRange(se, 554, 574);
            // The amenity's sunlit area (2 h on 21 March): on the equinox the wall's shadow reaches 2.5 m north of it all day
            // (2 m x tan 51.5 deg), over the amenity's southern 0.5 m; the rest has the sun for hours: about 14 of its 16 m2.
            var lit = ui.AmenityBll.GetAll().Single().LitAreas[CalculationType.AMENITY].Result[0];
            Assert.Equal(sent.Amenities.Single().LitAreas[CalculationType.AMENITY].Result[0], lit, 6);
            Assert.InRange(lit, 13, 15);
        }

        // Write-back of an AMENITY task (texture images on, the default) on a sloped amenity: a 6 x 3 m garden rising 1.5 m to
        // the north (30 degrees), which has no working planes, gets its image laid out and placed in its own plane, 1 mm above it
        // as a level amenity's (the image's height was looked up among working planes, which threw: no image was placed). Sun minutes as
        // RayAmenityCalc leaves them, 300 on the upper half and the eastern half of the lower (x over 3 m) and 60 on the rest: the
        // legend's top band (yellow) 2.2 m up the slope at either end and 0.8 m up at the east end, its 60 min band (cyan) at the west.
        [Fact]
        public void WriteResult_places_a_sloped_amenitys_image_in_its_own_plane()
        {
            var ui = Ui();
            ConvertToRadiance(ui);
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            Point3D Slope(double x, double up) => new Point3D(500 + x, up * c, up * s);
            var id = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new Face(new List<Point3D> { Slope(0, 0), Slope(6, 0), Slope(6, 3), Slope(0, 3) }) { Normal = new Vector(0, -s, c), Closed = true }), "Model");
            var amenity = new Amenity { Face = entity.SelectFaceBy(id, null), Name = "A5", FloorName = "L50", BuildingName = "B1" };
            Assert.True(AmenityRegisterBll.GetInstance().Add(amenity, ui.GetTranslationPoint(amenity.Face.Vertecies[0]), false));
            var timer = AcceptModalDialogs();
            try
            {
                var service = new Service(ui);
                Console.SetIn(new StringReader(id.HandleId + "\n"));
                service.GetEntitiesFromCommand("amenity", Regulations.BRE);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.AMENITY, GROUPS.EXISTING, "Selected Items", true,
                    new CalculationInfo(CalculationType.AMENITY, Regulations.BRE, true, false, true), RenderingMethod.CPU, false, Regulations.BRE) });
                var sd = service.Sent;
                var bll = new AmenityBll();
                var a = sd.Amenities.Single();
                a.AreaGridPoints.Concat(a.PerimeterGridPoints).ToList().ForEach(gp => gp.Results[0] = gp.Point.Z > 1.5 * s || gp.Point.X > 503 ? 300 : 60);
                bll.CalculateContour(a, bll.GetCalculationFactor(CalculationType.AMENITY) - 0.001, CalculationType.AMENITY, GROUPS.EXISTING);
                service.JobDone(sd);

                var placed = ui.AmenityBll.GetAll().Single(x => x.Name == "A5");
                var image = ui.EntityBll.GetEntitiesByLayer(ui.RoomBll.GetContourLayerName(placed.LayerId, CalculationType.AMENITY, GROUPS.EXISTING)).Single();
                using (var tr = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var raster = (Autodesk.AutoCAD.DatabaseServices.RasterImage)tr.GetObject((Autodesk.AutoCAD.DatabaseServices.ObjectId)image.SessionId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    // Its lower edge along the garden's foot (x 500 to 506), its side up the slope (2.598 m north, 1.5 m up).
                    Assert.True(raster.Orientation.Origin.IsEqualTo(new Autodesk.AutoCAD.Geometry.Point3d(500, 0, 0.001)));
                    Assert.True(raster.Orientation.Xaxis.IsEqualTo(new Autodesk.AutoCAD.Geometry.Vector3d(6, 0, 0)));
                    Assert.True(raster.Orientation.Yaxis.IsEqualTo(new Autodesk.AutoCAD.Geometry.Vector3d(0, 3 * c, 3 * s)));
                    var def = (Autodesk.AutoCAD.DatabaseServices.RasterImageDef)tr.GetObject(raster.ImageDefId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    var toPixel = raster.PixelToModelTransform.Inverse();
                    using (var png = new System.Drawing.Bitmap(def.ActiveFileName))
                    {
                        int At(double x, double up)
                        {
                            var p = Slope(x, up);
                            var q = new Autodesk.AutoCAD.Geometry.Point3d(p.X, p.Y, p.Z + 0.001).TransformBy(toPixel);
                            return png.GetPixel((int)(q.X * png.Width / def.Size.X), (int)(q.Y * png.Height / def.Size.Y)).ToArgb();
                        }
                        Assert.Equal(new[] { System.Drawing.Color.Yellow.ToArgb(), System.Drawing.Color.Yellow.ToArgb(), System.Drawing.Color.Cyan.ToArgb(), System.Drawing.Color.Yellow.ToArgb() },
                            new[] { At(0.8, 2.2), At(5.2, 2.2), At(0.8, 0.8), At(5.2, 0.8) });
                    }
                }
            }
            finally
            {
                timer.Dispose();
                // A5 taken off again for the tests that run on every amenity.
                AmenityRegisterBll.GetInstance().Delete(ui.AmenityBll.GetAll().Single(x => x.Name == "A5"));
            }
        }

        // Preparing a task (the work the calculation dialog and scripts start) clears, through the
        // calculation's writer, the earlier results of the entities it sends for the group it runs,
        // so a result the new run does not give back does not stay on the drawing: the window's SE,
        // APSH, ADF and VSC, its room's APSH hours, DF and daylight illuminance and an amenity's sunlit area,
        // each for EXISTING, and the room's view self test for PROPOSED.
        [Fact]
        public void Preparing_a_task_clears_the_earlier_results_of_the_entities_it_sends()
        {
            var ui = Ui();
            // The EXISTING scene's block as the PROPOSED scene too (the view self test runs PROPOSED), for this test only.
            var existing = ui.GroupBll.GetEntities("EXISTING").ToList();
            ui.GroupBll.Add("PROPOSED", existing, false);
            ConvertToRadiance(ui);
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ui.GroupBll.Add("WG_W1", new List<ID> { entity.SelectAllEntities()[1] }, false);
            var id = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(20, 0, 0), new Point3D(24, 0, 0), new Point3D(24, 4, 0), new Point3D(20, 4, 0) }), "Model");
            var amenity = new Amenity { Face = entity.SelectFaceBy(id, null), Name = "A2", FloorName = "L00", BuildingName = "B1" };
            Assert.True(AmenityRegisterBll.GetInstance().Add(amenity, ui.GetTranslationPoint(amenity.Face.Vertecies[0]), false));
            // Earlier results on the drawing.
            var w = ui.WindowBll.GetAll().Single(x => x.Name == "W1");
            var sky = w.SkyComponents.ToArray();
            w.SunlightExposure[0] = 90; w.SunlightSummerExisting = 25; w.SkyComponents[6] = 35;
            foreach (var type in new[] { CalculationType.SE, CalculationType.APSH, CalculationType.ADF }) ui.WindowBll.WriteResults(new List<Window> { w }, type, Regulations.BRE, false);
            var a = ui.AmenityBll.GetAll().Single(x => x.Name == "A2");
            a.LitAreas[CalculationType.AMENITY].Result[0] = 8;
            ui.AmenityBll.WriteResults(new List<Room> { a }, CalculationType.AMENITY, Regulations.BRE);
            // R1's own APSH hours (a room whose trace then fails is written back with what preparing left).
            var r1 = ui.RoomBll.GetAll().Single(x => x.Name == "R1");
            r1.SunlightSummer[0] = 40; r1.SunlightWinter[0] = 10;
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.APSH, Regulations.BRE);
            // And its BREEAM average DF, which DFBREEAMResults takes as run.
            r1.AverageDaylightFactor[Regulations.BREEAM].Result[0] = 0.03;
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.DF, Regulations.BREEAM);
            // And a passing view self test (PROPOSED), whose mid criteria share (slot 16) ViewResults takes as run.
            r1.LitAreas[CalculationType.View].Result[1] = r1.LitAreas[CalculationType.View].Result[16] = r1.LitAreas[CalculationType.View].Result[18] = 1;
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.View, Regulations.EN17037);
            Assert.Equal(1, CalculationResults.GetInstance(CalculationType.View, Regulations.EN17037).GetResults(r1).PassOrFail);
            // And its BREEAM daylight illuminance hours, which DIBREEAMResults takes as run (a weather file is needed to prepare it).
            UseOneDayWeatherFile();
            r1.DaylightAutonomyResults[0] = 2700;
            ui.RoomBll.WriteResults(new List<Room> { r1 }, CalculationType.DI, Regulations.BREEAM);
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();
            foreach (var (type, group, regulation, run) in new[] { (CalculationType.SE, "RG_R1", Regulations.LEED, GROUPS.EXISTING), (CalculationType.APSH, "RG_R1", Regulations.BRE, GROUPS.EXISTING),
                (CalculationType.ADF, "RG_R1", Regulations.BRE, GROUPS.EXISTING), (CalculationType.DF, "RG_R1", Regulations.BREEAM, GROUPS.EXISTING), (CalculationType.View, "RG_R1", Regulations.EN17037, GROUPS.PROPOSED),
                (CalculationType.DI, "RG_R1", Regulations.BREEAM, GROUPS.EXISTING),
                (CalculationType.VSC, "WG_W1", Regulations.BR209, GROUPS.EXISTING), (CalculationType.AMENITY, "AG_ALL", Regulations.BRE, GROUPS.EXISTING) })
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, run, group, true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
            }
            timer.Dispose();

            w = ui.WindowBll.GetAll().Single(x => x.Name == "W1");
            Assert.Equal(new[] { -1d, -1d, -1d, -1d }, new[] { w.SunlightExposure[0], w.SunlightSummerExisting, w.SkyComponents[0], w.SkyComponents[6] });
            a = ui.AmenityBll.GetAll().Single(x => x.Name == "A2");
            Assert.Equal(-1, a.LitAreas[CalculationType.AMENITY].Result[0]);
            r1 = ui.RoomBll.GetAll().Single(x => x.Name == "R1");
            Assert.Equal(new[] { -1f, -1f }, new[] { r1.SunlightSummer[0], r1.SunlightWinter[0] });
            Assert.Equal(-1, r1.AverageDaylightFactor[Regulations.BREEAM].Result[0]);
            Assert.Equal(-1, CalculationResults.GetInstance(CalculationType.View, Regulations.EN17037).GetResults(r1).PassOrFail);
            Assert.False(((DIBREEAMResultDetails)CalculationResults.GetInstance(CalculationType.DI, Regulations.BREEAM).GetResults(r1)).HasBeenRun);
            // W1's VSC and ADF back and A2 gone for the other tests.
            w.SkyComponents = sky;
            foreach (var type in new[] { CalculationType.VSC, CalculationType.ADF }) ui.WindowBll.WriteResults(new List<Window> { w }, type, Regulations.BRE, false);
            Assert.True(AmenityRegisterBll.GetInstance().Delete(a));
            ui.GroupBll.Delete("PROPOSED");
            ui.GroupBll.Update("EXISTING", existing, false);
            ConvertToRadiance(ui);
        }

        // Calculation errors of two tasks of one type in a run (two VSC tasks on WG_W1, as a script may hold): the service
        // lists W1 as failed for the first task and nothing for the second; the type's error group, which the first
        // task's status names, still holds W1 (each write rebuilt it from its own task's errors, so it was gone).
        [Fact]
        public void The_error_group_keeps_the_errors_of_an_earlier_task_of_the_type_in_the_run()
        {
            var ui = Ui();
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            ui.GroupBll.Add("WG_W1", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[1] }, false);
            var w = ui.WindowBll.GetAll().Single(x => x.Name == "W1");
            var sky = w.SkyComponents.ToArray();
            var service = new Service(ui);
            var info = new CalculationInfo(CalculationType.VSC, Regulations.BR209, true, false, true);
            service.RunTasks(new[] { 0, 1 }.Select(i => service.CreateTaskDetails(CalculationType.VSC, GROUPS.EXISTING, "WG_W1", true, info, RenderingMethod.CPU, false, Regulations.BR209)).ToList());
            service.SentAll[0].EntityErrorList = service.SentAll[0].Windows.ToList<ComputableEntity>();
            foreach (var sd in service.SentAll.ToList()) { sd.Windows.Single().SkyComponents[0] = 31; service.JobDone(sd); }
            Assert.Equal(w.Face.Id.HandleId, Assert.Single(ui.GroupBll.GetEntities("VSC_CalculationErrors")).HandleId);
            // W1's VSC back for the other tests.
            w.SkyComponents = sky;
            ui.WindowBll.WriteResults(new List<Window> { w }, CalculationType.VSC, Regulations.BRE, false);
        }

        // The run's check that the rooms' windows are in a converted group (the conversion takes a window in either
        // the PROPOSED or the SURROUNDING group): an SE task on R1, whose window W1 is in the SURROUNDING group, runs
        // without the "not in Proposed or Surrounding group" warning.
        [Fact]
        public void A_rooms_window_in_the_SURROUNDING_group_is_not_warned_about()
        {
            var ui = Ui();
            ui.GroupBll.Add("RG_R1", new List<ID> { ((IEntityDal)DataLayerFactory.CreateDalInstance("Entity")).SelectAllEntities()[0] }, false);
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            ui.GroupBll.Add("SURROUNDING", new List<ID> { ui.WindowBll.GetAll().Single(w => w.Name == "W1").Face.Id }, false);
            var warnings = 0;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { warnings++; ((Button)f.AcceptButton).PerformClick(); break; } };
            timer.Start();
            try
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(CalculationType.SE, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(CalculationType.SE, Regulations.LEED, true, false, true), RenderingMethod.CPU, false, Regulations.LEED) });
                Assert.Equal("W1", service.Sent.Rooms.Single().Windows.Single().Name);
                Assert.Equal(0, warnings);
            }
            finally
            {
                timer.Dispose();
                ui.GroupBll.Delete("SURROUNDING");
            }
        }

        // Selection: the register palette makes RG_ALL with one room, and a task on RG_ALL gathers
        // every registered room (the calculations' preparation rebuilds the group from them): an SE
        // and an ADF task on RG_ALL send R1 and R2, a room registered (with its window W3) after the group. In
        // the calculation script (Select) the rooms or windows picked, rooms for the types the service
        // names room types, go to the task on "Selected Items": R2 to an SE task, W3 to a VSC task.
        [Fact]
        public void A_task_on_RG_ALL_gathers_every_registered_room()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            // R2 and W3: RoomA and WinA drawn again 30 m to the east.
            ID Copy(int i) { var f = entity.SelectFaceBy(entity.SelectAllEntities()[i], null); f.Transfer(30, 0, 0); return ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(f), "Model"); }
            var (winId, roomId) = (Copy(1), Copy(0));
            Console.SetIn(new StringReader(winId.HandleId + "\n"));
            Assert.True(WindowRegisterBll.GetInstance().Add(new Window { Id = winId, Face = entity.SelectFaceBy(winId, null), Name = "W3", FloorName = "L01", BuildingName = "B1" }, false));
            var room = new Room { Id = roomId, Face = entity.SelectFaceBy(roomId, null), Name = "R2", FloorName = "L01", BuildingName = "B1" };
            room.Face.MakeClockWise();
            new ZENVELOR.WPFControls.ViewModel.RoomProperties.RoomWorkingPlaneVM(room).GetDetail(room);
            Assert.True(RoomRegisterBll.GetInstance().Add(room, ui.GetTranslationPoint(room.Face.Vertecies[0]), -1, true));
            // The model converted (the task needs the EXISTING grid).
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(false, false, ui.GetTranslationPoint());
            // The rooms' windows are in no model group: the run's warning is answered "Ignore and Continue".
            var timer = AcceptModalDialogs();
            foreach (var (type, regulation) in new[] { (CalculationType.SE, Regulations.LEED), (CalculationType.ADF, Regulations.BRE) })
            {
                ui.GroupBll.Delete("RG_ALL");
                ui.GroupBll.Add("RG_ALL", new List<ID> { ui.RoomBll.GetAll().Single(r => r.Name == "R1").Face.Id }, false);
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_ALL", true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                Assert.Equal(new[] { "R1", "R2" }, service.Sent.Rooms.Select(r => r.Name).OrderBy(n => n));
            }
            foreach (var (type, regulation, id) in new[] { (CalculationType.SE, Regulations.LEED, roomId), (CalculationType.VSC, Regulations.BR209, winId) })
            {
                var picking = new Service(ui);
                Console.SetIn(new StringReader(id.HandleId + "\n"));
                picking.GetEntitiesFromCommand(picking.SupportsRoomGroup(type) ? "room" : "window", regulation);
                picking.RunTasks(new List<TaskDetails> { picking.CreateTaskDetails(type, GROUPS.EXISTING, "Selected Items", true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                Assert.Equal(type == CalculationType.SE ? "R2" : "W3", type == CalculationType.SE ? picking.Sent.Rooms.Single().Name : picking.Sent.Windows.Single().Name);
            }
            timer.Dispose();

            // R2, W3 and RG_ALL gone for the other tests.
            Assert.True(RoomRegisterBll.GetInstance().Delete(ui.RoomBll.GetAll().Single(r => r.Name == "R2"), true, false));
            ui.GroupBll.Delete("RG_ALL");
        }
    }
}
