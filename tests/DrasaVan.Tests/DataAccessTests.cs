using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using SerializationHelper;
using Xunit;

namespace DrasaVan.Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void FacadeMesh_SurvivesTheMshFileFormat()
        {
            var m = new Mesh { Name = "F1", SurfaceArea = 4, SubFaceIdExist = true, QuadLength = 2, Id = new ID("2A") };
            m.Vertices.Add(new Vertex(new Point3D(0, 0, 0), new LightVector(0, 0, 1)) { Results = new[] { 0.5 } });
            m.Quads.Add(new Quad(new[] { 0 }) { Results = new[] { 7.0 } });
            var back = ProtoBufHelper.DeSerialize<List<Mesh>>(ProtoBufHelper.Serialize(new List<Mesh> { m }))[0];
            Assert.Equal("F1", back.Name);
            Assert.Equal("2A", back.Id.HandleId);
            Assert.True(back.SubFaceIdExist);
            Assert.Equal(0.5, back.Vertices[0].Results[0]);
            Assert.Equal(1, back.Vertices[0].Normal.Z);
            Assert.Equal(7.0, back.Quads[0].Results[0]);
        }

        [Fact]
        public void LabelOptions_UntickedDefaultsSurviveTheLblFile()
        {
            // LabelFrm.SaveDetails writes the ticked options to <Type>Lbl.UIN; TextBll and FloorFilter read them back.
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DrasaVanTests-" + Guid.NewGuid() + "-RoomLbl.UIN");
            ProtoBufHelper.SerializeX(new LabelDetails { idRef = false, showDFSDAMedian = false, showDFSDAArea = false, showAmenityArea = false, existing = true }, file);
            var ld = ProtoBufHelper.DeSerializeX<LabelDetails>(file);
            System.IO.File.Delete(file + "X");
            Assert.True(ld.existing);
            Assert.False(ld.idRef || ld.showDFSDAMedian || ld.showDFSDAArea || ld.showAmenityArea);
        }

        [Fact]
        public void RenderGlareOptions_UntickedDefaultsSurviveTheRenderFile()
        {
            // RenderFrm.SaveUIData writes the glare tab's boxes to Render.UIN and LoadUIData ticks them from it again;
            // the glare image draws the five degree visor line when ShowFiveDegreeVisorLine is set (ImageHelper).
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DrasaVanTests-" + Guid.NewGuid() + "-Render.UIN");
            ProtoBufHelper.SerializeX(new ImageDetails { DisplayGlareHours = false, ShowFiveDegreeVisorLine = false, GlareDirSun = true }, file);
            var back = ProtoBufHelper.DeSerializeX<ImageDetails>(file);
            System.IO.File.Delete(file + "X");
            Assert.True(back.GlareDirSun);
            Assert.False(back.DisplayGlareHours || back.ShowFiveDegreeVisorLine);
        }

        [Fact]
        public void MaterialStrings_ParseBackToTheirMaterials()
        {
            int i = 0;
            var metal = MaterialHelper.Parse(new Metal(new LightVector(0.5), 0.1, 0.2).ToString().Split(' '), ref i);
            Assert.IsType<Metal>(metal);
            Assert.Equal(0.5, metal.Reflectivity.X, 6);
            i = 0;
            var p = MaterialHelper.ParseParams(new Dielectric(new LightVector(0.9), LightVector.One, 1.5, 0).ToString(), ref i);
            Assert.Equal(1.5, p.RefractiveIndex, 6);
            var glass = MaterialHelper.CreateMaterial(new MaterialParameters { Name = "GLASS", Transmittance = new LightVector(0.8) });
            Assert.IsType<ThinGlass>(glass);
            Assert.Throws<ArgumentException>(() => { int j = 0; MaterialHelper.Parse(new[] { "Unknown" }, ref j); });
        }

        [Fact]
        public void RoughGlass_KeepsItsIndexThroughTheGridFile()
        {
            // A grid file holds the mesh materials; a rough glass loaded from it weighs its layers by its own index.
            var back = ProtoBufHelper.DeSerialize<Material>(ProtoBufHelper.Serialize(new Dielectric(new LightVector(0.9), LightVector.One, 1.5, 0.2)));
            Assert.Equal(1.5, ((MicrofacetReflection)back.Materials[0]).rindex2);
            Assert.Equal(1.5, ((MicrofacetTransmission)back.Materials[1]).rindex2);
        }

        [Fact]
        public void DataLayerFactory_FindsTheHostDataAccessClasses()
        {
            // A stand-in BrameRoDataAccess assembly declaring the names the AutoCAD DAL declares,
            // used where the real one is not beside the tests.
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("BrameRoDataAccess"), AssemblyBuilderAccess.Run);
            var mod = asm.DefineDynamicModule("BrameRoDataAccess");
            foreach (var name in new[] { "AcadRoomDal", "AcadTaskManager" })
                mod.DefineType("BrameRo.DataAccessLayer." + name, TypeAttributes.Public).CreateType();
            ResolveEventHandler resolve = (s, e) => e.Name.StartsWith("BrameRoDataAccess") ? asm : null;
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            try
            {
                Assert.Equal("Acad", DataLayerFactory.ProviderName);
                Assert.Equal("BrameRo.DataAccessLayer.AcadTaskManager", DataLayerFactory.CreateDalInstance("TaskManager").GetType().FullName);
                // Found, whether the stand-in type or the real AcadRoomDal (whose constructor needs an open drawing).
                object room;
                try { room = DataLayerFactory.CreateDalInstance("Room"); }
                catch (TargetInvocationException e) { room = e.InnerException; }
                Assert.NotNull(room);
                Assert.Null(DataLayerFactory.CreateDalInstance("Nothing"));
            }
            finally { AppDomain.CurrentDomain.AssemblyResolve -= resolve; }
        }

        // The host's register class (AcadRoomRegisterBll); only the room type step of the base runs here.
        class RoomRegister : RoomRegisterBll
        {
            public override bool Add(Room r, Point3D s, double t, bool f = false, IConnectionDal c = null) => throw new NotSupportedException();
            public override void Update(Room r, IConnectionDal c = null) => throw new NotSupportedException();
            public override bool Delete(Room r, IConnectionDal c = null) => throw new NotSupportedException();
            public override List<Mesh> DeserializeMesh(string id, bool hp, double o, bool u) => throw new NotSupportedException();
            public override List<Mesh> CreateMeshFromRoom(Room r, IConnectionDal c, Point3D s, double o, bool u) => throw new NotSupportedException();
        }

        [Fact]
        public void RegisterByModel_TypesTheRoomFromTheStoredRoomTypes()
        {
            // The plug-in loads the stored room types into its RoomBll (AcadUI.LoadParametersList); register by model
            // (AcadModelRegisterBll.RegisterRoomsInBuilding) makes its own RoomBll and types each room on a room type layer
            // from that RoomBll's list, adding and saving only the types the list lacks.
            new RoomBll(false).RoomTypeIdsSortRef = new Dictionary<string, double> { ["Bedroom"] = 2 };
            var room = new Room { Face = new Face { LayerName = "Room_Polylines_Bedroom" } };
            var register = (RoomRegister)FormatterServices.GetUninitializedObject(typeof(RoomRegister));
            Assert.False(register.SetRoomAdfForRoomTypeLayer(room, "Room_Polylines", new RoomBll(false).RoomTypeIdsSortRef));
            Assert.Equal("Bedroom", room.RoomType);
            Assert.Equal(2, room.RequiredADF);
        }
    }
}
