using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZENVELOR.CommonForms;

namespace ZENVELOR.Tests
{
    public partial class ZENVELORTests
    {
        // View test (the work SELLARIOViewTest's form does once the licence check lets it open):
        // the translation point is shown, and the sight angles of the picked view (60 degrees in
        // 10 degree steps) are drawn as 7 lines of the view group, replaced on the next draw.
        [Fact]
        public void View_test_shows_the_translation_point_and_draws_the_sight_angles_of_the_picked_view()
        {
            var ui = Ui();
            using (var frm = new ViewFrm(ui))
            {
                frm.Show();
                var controls = frm.Controls[0].Controls.Cast<Control>().ToList();
                controls.OfType<Button>().Single(b => b.Text == "Get Translation Point").PerformClick();
                Assert.Equal(ui.GetTranslationPoint().ToString(), controls[1].Text);
                for (int i = 0; i < 2; i++)
                {
                    Console.SetIn(new StringReader("2,2,0\n2,10,0\n"));
                    controls.OfType<Button>().Single(b => b.Text == "Draw Sight Angles").PerformClick();
                }
                Assert.Equal(7, ui.GroupBll.GetEntities("viewHrSightAng").Count());
                // The field's east edge, 30 degrees off the view north: 20 m from 2,2 at 60 degrees from east, at (12, 2 + 20 sin 60).
                var db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                    Assert.Contains(ui.GroupBll.GetEntities("viewHrSightAng"), id => ((Autodesk.AutoCAD.DatabaseServices.Line)tr.GetObject(db.GetObjectId(false,
                        new Autodesk.AutoCAD.DatabaseServices.Handle(Convert.ToInt64(id.HandleId, 16)), 0), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)).EndPoint
                        .DistanceTo(new Autodesk.AutoCAD.Geometry.Point3d(12, 2 + 20 * Math.Sqrt(3) / 2, 0)) < 1e-6);
            }
        }
    }
}
