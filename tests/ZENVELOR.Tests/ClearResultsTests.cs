using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace ZENVELOR.Tests
{
    public partial class ZENVELORTests
    {
        // Preparing a task (the work the calculation dialog and scripts start) clears, through the
        // calculation's writer, the earlier results of the entities it sends for the group it runs,
        // so a result the new run does not give back does not stay on the drawing: the window's SE,
        // APSH and VSC and an amenity's sunlit area, each for EXISTING.
        [Fact]
        public void Preparing_a_task_clears_the_earlier_results_of_the_entities_it_sends()
        {
            var ui = Ui();
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            ui.GroupBll.Add("RG_R1", new List<ID> { entity.SelectAllEntities()[0] }, false);
            ui.GroupBll.Add("WG_W1", new List<ID> { entity.SelectAllEntities()[1] }, false);
            var id = ui.EntityBll.InsertEntity(ui.EntityBll.CreatePolyline(new List<Point3D> { new Point3D(20, 0, 0), new Point3D(24, 0, 0), new Point3D(24, 4, 0), new Point3D(20, 4, 0) }), "Model");
            var amenity = new Amenity { Face = entity.SelectFaceBy(id, null), Name = "A2", FloorName = "L00", BuildingName = "B1" };
            Assert.True(AmenityRegisterBll.GetInstance().Add(amenity, ui.GetTranslationPoint(amenity.Face.Vertecies[0]), false));
            // Earlier results on the drawing.
            var w = ui.WindowBll.GetAll().Single(x => x.Name == "W1");
            var sky = w.SkyComponents.ToArray();
            w.SunlightExposure[0] = 90; w.SunlightSummerExisting = 25;
            foreach (var type in new[] { CalculationType.SE, CalculationType.APSH }) ui.WindowBll.WriteResults(new List<Window> { w }, type, Regulations.BRE, false);
            var a = ui.AmenityBll.GetAll().Single(x => x.Name == "A2");
            a.LitAreas[CalculationType.AMENITY].Result[0] = 8;
            ui.AmenityBll.WriteResults(new List<Room> { a }, CalculationType.AMENITY, Regulations.BRE);
            // R1's window is in no model group: the run's warning is answered "Ignore and Continue".
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { foreach (Form f in System.Windows.Forms.Application.OpenForms) if (f.Modal) { ((Button)f.AcceptButton).PerformClick(); break; } };
            timer.Start();
            foreach (var (type, group, regulation) in new[] { (CalculationType.SE, "RG_R1", Regulations.LEED), (CalculationType.APSH, "RG_R1", Regulations.BRE),
                (CalculationType.VSC, "WG_W1", Regulations.BR209), (CalculationType.AMENITY, "AG_ALL", Regulations.BRE) })
            {
                var service = new Service(ui);
                service.RunTasks(new List<TaskDetails> { service.CreateTaskDetails(type, GROUPS.EXISTING, group, true,
                    new CalculationInfo(type, regulation, true, false, true), RenderingMethod.CPU, false, regulation) });
            }
            timer.Dispose();

            w = ui.WindowBll.GetAll().Single(x => x.Name == "W1");
            Assert.Equal(new[] { -1d, -1d, -1d }, new[] { w.SunlightExposure[0], w.SunlightSummerExisting, w.SkyComponents[0] });
            a = ui.AmenityBll.GetAll().Single(x => x.Name == "A2");
            Assert.Equal(-1, a.LitAreas[CalculationType.AMENITY].Result[0]);
            // W1's VSC back and A2 gone for the other tests.
            w.SkyComponents = sky;
            ui.WindowBll.WriteResults(new List<Window> { w }, CalculationType.VSC, Regulations.BRE, false);
            Assert.True(AmenityRegisterBll.GetInstance().Delete(a));
        }
    }
}
