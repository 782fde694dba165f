using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

// The Revit stand-in document and the data access caches are process-wide: test classes take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZallaRiaDataAccess.Tests
{
    /// <summary>A room registered through DataLayerFactory keeps the working-plane heights the engine reads and the room type a modify saves.</summary>
    public class RoomRegistrationTests
    {
        [Fact]
        public void ARegisteredRoomIsReadBackWithItsWorkingPlaneHeights()
        {
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            var uiApp = new UIApplication(new Application());
            uiApp.OpenAndActivateDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            (DataLayerFactory.CreateDalInstance("Entity") as IDALBase).SetApplicationObject(new ExternalCommandData(uiApp));
            var conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            var roomDal = DataLayerFactory.CreateDalInstance("Room") as IRoomDal;
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            room.WorkingPlaneHeights[CalculationType.DD] = 0.7;

            conn.StartTransaction();
            Assert.True(roomDal.Insert(room, conn));
            conn.CommitTransaction();

            var read = roomDal.SelectAll().Single();
            Assert.Equal("101", read.Name);
            Assert.Equal(new[] { 0.8382, 0.7, 1.2 }, new[] { CalculationType.ROL, CalculationType.DD, CalculationType.View }.Select(t => read.WorkingPlaneHeights[t]));
            read.CalculationType = CalculationType.DD;
            Assert.Equal(read.Face.Vertecies[0].Z + 0.7, read.CalculationHeight, 6);

            // Modify saves the room type on the room's Department, and its ADF values; the room is read back with them.
            read.RoomType = "Bedroom";
            (read.CeilingReflectance, read.WallReflectance, read.FloorReflectance, read.BelowWPFactor, read.CeilingHeight) = (0.81, 0.57, 0.22, 0.18, 2.77);
            conn.StartTransaction();
            roomDal.Update(read, conn);
            conn.CommitTransaction();
            var back = roomDal.SelectAll().Single();
            Assert.Equal(("Bedroom", 0.81, 0.57, 0.22, 0.18, 2.77), (back.RoomType, back.CeilingReflectance, back.WallReflectance, back.FloorReflectance, back.BelowWPFactor, back.CeilingHeight));
        }
    }
}
