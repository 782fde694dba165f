using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

// The test classes share the stand-in's open drawing: they must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrameRoDataAccess.Tests
{
    // A room the AutoCAD data layer hands out takes the climate targets the criteria set, under the keys the engines read.
    public class ClimateTargetTests
    {
        public ClimateTargetTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

        [Fact]
        public void RegisteredRoom_TakesTheCriteriaTargets_AndKeepsThemThroughWriteResults()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "Polyline Rooms closed 0,0,0 5,0,0 5,4,0 0,4,0" });
            Application.DocumentManager.CloseAll();
            Application.DocumentManager.Open(file);
            var entity = (IEntityDal)DataLayerFactory.CreateDalInstance("Entity");
            var dal = (IRoomDal)DataLayerFactory.CreateDalInstance("Room");
            var id = entity.SelectAllEntities()[0];
            var room = new Room { Face = entity.SelectFaceBy(id, null), BuildingName = "B1", FloorName = "F1", Name = "R1", RoomType = "Bedroom", PropertyType = "Residential" };
            foreach (var c in new[] { CalculationType.ROL, CalculationType.DD, CalculationType.View })
                room.WorkingPlaneHeights[c] = 0.85;
            var bll = new RoomBll();
            bll.CreateGridPoints(room);
            bll.CreateTriangles(room);
            Assert.True(dal.Insert(room, null));

            room = Assert.Single(dal.SelectAll());
            foreach (var (c, r) in new[] { (CalculationType.SDA, Regulations.LEED), (CalculationType.ASE, Regulations.LEED), (CalculationType.SDA, Regulations.EN17037),
                (CalculationType.DF, Regulations.EN17037), (CalculationType.SDA, Regulations.BS_EN17037), (CalculationType.DF, Regulations.BS_EN17037) })
                bll.SetClimateDaylightCriteria(room, c, r);
            Assert.Equal(20, room.ClimateCalcFactors[Regulations.LEED][CalculationType.ASE].Result[2]);
            Assert.Equal(20, room.ClimateCalcFactors[Regulations.EN17037][CalculationType.DF].Result[3]);
            Assert.Equal(20, room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.DF].Result[1]);

            room.ClimateCalcFactors[Regulations.LEED][CalculationType.SDA].Result[1] = 0.75;
            room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.SDA].Result[1] = 0.25;
            dal.WriteResults(new List<Room> { room }, CalculationType.SDA, Regulations.LEED);
            dal.WriteResults(new List<Room> { room }, CalculationType.SDA, Regulations.BS_EN17037);
            var back = Assert.Single(dal.SelectAll()).ClimateCalcFactors;
            Assert.Equal((0.75, 0.25), (back[Regulations.LEED][CalculationType.SDA].Result[1], back[Regulations.BS_EN17037][CalculationType.SDA].Result[1]));
        }
    }
}
