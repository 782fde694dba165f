using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace ZENVELOR.Tests
{
    public partial class ZENVELORTests
    {
        // Write-back of the room writers: CalculationService prepares an APSH task (rooms, as the
        // default CalcRoomSunlights setting sends them), BREEAM and EN 17037 DF tasks, an EN 17037 sDA
        // and a BREEAM daylight illuminance task (BraneNo's Climate writer) on the room group RG_R1,
        // DravoVan computes them (APSH from the project's weather file, DF, sDA and DI through the
        // Radiance stand-in) and WriteResult puts them on the drawing's room.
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
            var pf = Path.Combine(Path.GetTempPath(), "zenvelor_pf");
            Directory.CreateDirectory(Path.Combine(pf, "Autodesk", "ApplicationPlugins", "Brirolia.bundle"));
            System.Diagnostics.Process.Start("ln", $"-sfn {AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')} {pf}/Autodesk/ApplicationPlugins/Brirolia.bundle/Contents").WaitForExit();
            Environment.SetEnvironmentVariable("ProgramFiles", pf);
            var radiance = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs"));
            Environment.SetEnvironmentVariable("PATH", radiance + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("RADIANCE_BIN", radiance);
            var converter = new ZENVELOR.Client.ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
            converter.ConvertDetailsList.ForEach(cd => cd.Convert = true);
            converter.ConvertModel(true, false, ui.GetTranslationPoint());
            var mesh = new LightMesh();
            mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(new LightVector(0.2)));
            foreach (var (x, z) in new[] { (-50, 0), (50, 0), (50, 2), (-50, 2) }) mesh.Vertices.Add(new LightVector(x, -10, z));
            AccelerateBll.AssignSceneToCalculationObj(AccelerateBll.CreateModelGrid(null, new Dictionary<string, List<LEntity>> { { "existing", new List<LEntity> { new LightTriangle(0, 1, 2, mesh), new LightTriangle(0, 2, 3, mesh) } } }, GROUPS.EXISTING, null), GROUPS.EXISTING, 0.2);
            var epw = Path.Combine(Path.GetTempPath(), "zenvelor_tests.epw");
            File.WriteAllLines(epw, new[] { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" }.Concat(Enumerable.Range(1, 7).Select(i => "HEADER" + i))
                .Concat(Enumerable.Range(1, 24).Select(h => $"2021,6,21,{h},60,?,15,10,80,100000,0,0,300,{(h > 5 && h < 21 ? 400 : 0)},{(h > 5 && h < 21 ? 300 : 0)},{(h > 5 && h < 21 ? 150 : 0)},0,0,0,0,1,2")));
            ProjectDetails.Instance.WeatherFilePath = epw;
            ProjectDetails.Instance.WeatherInfo = new DrasaVan.BusinessLayer.EpwImporter().Import(epw);
            ProjectDetails.Instance.ApshWeatherData = true;
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { ((Button)f.AcceptButton).PerformClick(); break; } };
            timer.Start();

            var computed = new List<Room>();
            var sent = new List<ServiceDetails>();
            foreach (var (type, regulation) in new[] { (CalculationType.APSH, Regulations.BRE), (CalculationType.DF, Regulations.BREEAM), (CalculationType.DF, Regulations.EN17037), (CalculationType.SDA, Regulations.EN17037), (CalculationType.DI, Regulations.BREEAM) })
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, "RG_R1", true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
                var sd = service.Sent;
                var calc = CalculationFactory.CreateCalculation(RenderingMethod.CPU, type, sd.Regulation, 90, 90);
                calc.JobFolder = sd.BriroliaDir;
                calc.CalcRooms(sd.Rooms, sd.RenderingGroups);
                sd.IsComplete = true;
                service.JobDone(sd);
                computed.Add(sd.Rooms.Single());
                sent.Add(sd);
            }
            timer.Dispose();

            var room = ui.RoomBll.GetAll().Single(r => r.Name == "R1");
            Assert.InRange(computed[0].SunlightSummer[0], 1, 100);
            Assert.Equal(computed[0].SunlightSummer[0], room.SunlightSummer[0], 6);
            // The BREEAM DF post-process ran on the writer's sky: the room's DF is a number and its
            // calculation area is the 4 x 3 m room less the 0.5 m BREEAM band from the walls.
            Assert.InRange(room.AverageDaylightFactor[Regulations.BREEAM].Result[0], 0.5, 1);
            Assert.Equal(6, room.LitAreas[CalculationType.DF].Result[8], 6);
            Assert.Equal(computed[1].LitAreas[CalculationType.DF].Result[8], room.LitAreas[CalculationType.DF].Result[8], 6);
            // The EN 17037 DF goes through the EN post-process onto the room's EN slots, over the
            // room's area.
            Assert.InRange(room.AverageDaylightFactor[Regulations.EN17037].Result[0], 0.5, 1);
            Assert.Equal(12, computed[2].ClimateCalcFactors[Regulations.EN17037][CalculationType.DF].Result[3], 6);
            // The sDA (raytracing-based too) goes through the EN sDA post-process: a median lux and
            // the area meeting the target summed over the grid points of the whole room.
            Assert.InRange(room.DaylightAutonomyResults[(int)Results.Median_lux], 1, 100000);
            Assert.Equal(12, room.LitAreas[CalculationType.SDA].Result[1], 6);
            // The BREEAM daylight illuminance (raytracing-based too) leaves the room's average annual
            // lux where DIBREEAMResults reads it (slot 12).
            Assert.InRange(room.DaylightAutonomyResults[12], 1, 100000);
            // The EN 17037 DF result loaded again (as Load Results loads a single task) replaces
            // the room's DF drawing: the earlier one is cleared first.
            var load = new ZENVELOR.CommonForms.LoadResultFrm(ui, false);
            load.SetTaskDetails(new List<TaskDetails> { new TaskDetails { CalculationType = CalculationType.DF, IsComplete = true, ServiceDetails = sent[2] } });
            Assert.Equal(1, load.LoadCalculatedResult(false));
            Assert.Single(ui.EntityBll.GetEntitiesByLayer(ui.RoomBll.GetContourLayerName(room.LayerId, CalculationType.DF, GROUPS.EXISTING)));
        }
    }
}
