using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using RevitVersionHandler;
using Xunit;
using static BridaNex.Helper;
using Entity = Autodesk.Revit.DB.ExtensibleStorage.Entity;

namespace ZallaRiaDataAccess.Tests
{
    /// <summary>The Revit data access as DataLayerFactory hands it out, on the stand-in's sample house.</summary>
    public class ZallaRiaDataAccessTests
    {
        readonly Document doc;
        readonly IConnectionDal conn;
        readonly UIApplication uiApp;

        public ZallaRiaDataAccessTests()
        {
            // As the plug-in does when another document's view is activated.
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            uiApp = new UIApplication(new Application());
            doc = uiApp.OpenAndActivateDocument(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt")).Document;
            (DataLayerFactory.CreateDalInstance("Entity") as IDALBase).SetApplicationObject(new ExternalCommandData(uiApp));
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
        }

        static T Dal<T>(string type) where T : class => DataLayerFactory.CreateDalInstance(type) as T;

        List<Window> RegisterWindows(IWindowDal winDal)
        {
            conn.StartTransaction();
            foreach (var id in new[] { 40, 41 })
                Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(id)) }, conn));
            conn.CommitTransaction();
            return winDal.SelectAll();
        }

        [Fact]
        public void RegisteredWindowsAreStoredOnTheirElementsAndReadBack()
        {
            var windows = RegisterWindows(Dal<IWindowDal>("Window")).OrderBy(w => w.Name).ToList();

            Assert.Equal(new[] { "W1", "W2" }, windows.Select(w => w.Name));
            // 4 ft x 4 ft of glazing, in square metres: the face and the glazed area the ADF takes.
            Assert.Equal(4 * 4 * 0.3048 * 0.3048, windows[0].Face.Area, 6);
            Assert.Equal(4 * 4 * 0.3048 * 0.3048, windows[0].Area, 6);
            Assert.NotEmpty(doc.GetElement(new ElementId(40)).GetEntitySchemaGuids());
            Assert.Empty(doc.GetElement(new ElementId(30)).GetEntitySchemaGuids());

            // The glazing, factors and offsets the modify pane sets are stored on W1 and read back.
            (windows[0].GlazingTransmitance, windows[0].ADFOffset, windows[0].VSCHeightAboveFL, windows[0].SpecialExposureMultiplier, windows[0].DaylightLoss) = (0.61, 0.234, 1.37, 1.9, 0.07);
            conn.StartTransaction();
            Dal<IWindowDal>("Window").Update(windows[0], conn);
            conn.CommitTransaction();
            var w1 = Dal<IWindowDal>("Window").SelectAll().Single(w => w.Name == "W1");
            Assert.Equal((0.61, 0.234, 1.37, 1.9, 0.07), (w1.GlazingTransmitance, w1.ADFOffset, w1.VSCHeightAboveFL, w1.SpecialExposureMultiplier, w1.DaylightLoss));
        }

        [Fact]
        public void WindowResultsWrittenBackAreReadAgain()
        {
            var winDal = Dal<IWindowDal>("Window");
            var w1 = RegisterWindows(winDal).Single(w => w.Name == "W1");
            w1.SkyComponents[0] = 12.5;
            w1.SkyComponents[1] = 20.25;
            w1.SunlightExposure = new[] { 7.5, 2.5 };

            conn.StartTransaction();
            foreach (var type in new[] { CalculationType.VSC, CalculationType.SE })
                winDal.WriteResults(new List<Window> { w1 }, type, Regulations.NONE, false);
            conn.CommitTransaction();

            var read = winDal.SelectAll().Single(w => w.Name == "W1");
            Assert.Equal(new[] { 12.5, 20.25 }, read.SkyComponents.Take(2));
            Assert.Equal(new[] { 7.5, 2.5 }, read.SunlightExposure);
        }

        // A modify pane's update after the results were written (the whole window, room and amenity written again): each keeps
        // its calculation's date and version, which the reports' date and version columns read.
        [Fact]
        public void TheCalculationInfoOfResultsWrittenBackOutlivesAnUpdate()
        {
            var winDal = Dal<IWindowDal>("Window");
            var roomDal = Dal<IRoomDal>("Room");
            var amenityDal = Dal<IAmenityDal>("Amenity");
            var w1 = RegisterWindows(winDal).Single(w => w.Name == "W1");
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(roomDal.Insert(room, conn));
            Assert.True(amenityDal.Insert(new Amenity { Id = new ID(new ElementId(20)), Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            room = roomDal.SelectAll().Single();
            var amenity = amenityDal.SelectAll().Single();
            // As a task's preparation clears the results, then the write-back writes them.
            w1.CalculationsInfo[CalculationType.VSC] = room.CalculationsInfo[CalculationType.DF] = amenity.CalculationsInfo[CalculationType.AMENITY] = new[] { "15/12/2026 10:00:00", "1.5.0.0", "" };
            winDal.WriteResults(new List<Window> { w1 }, CalculationType.VSC, Regulations.NONE, false);
            roomDal.WriteResults(new List<Room> { room }, CalculationType.DF, Regulations.BREEAM);
            amenityDal.WriteResult(new List<Amenity> { amenity }, Regulations.BRE);
            winDal.Update(winDal.SelectAll().Single(w => w.Name == "W1"), conn);
            roomDal.Update(roomDal.SelectAll().Single(), conn);
            amenityDal.Update(amenityDal.SelectAll().Single(), conn);
            conn.CommitTransaction();

            Assert.Equal("15/12/2026 10:00:00", winDal.SelectAll().Single(w => w.Name == "W1").CalculationsInfo[CalculationType.VSC][0]);
            Assert.Equal("1.5.0.0", roomDal.SelectAll().Single().CalculationsInfo[CalculationType.DF][1]);
            Assert.Equal("1.5.0.0", amenityDal.SelectAll().Single().CalculationsInfo[CalculationType.AMENITY][1]);
        }

        // A room's DF and sDA results to EN 17037 written back (kept on the room element) and read again: each lit area
        // comes back in its own slot (DF minimum-target existing/proposed 6/7, sDA target/minimum-target 1/2); so do DF to
        // BS EN 17037's existing lit area (4), BREEAM's calculation area (8) and ASE's existing (0), and all 12 glare slots.
        [Fact]
        public void RoomLitAreaResultsWrittenBackAreReadInTheirOwnSlots()
        {
            var roomDal = Dal<IRoomDal>("Room");
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(roomDal.Insert(room, conn));
            room = roomDal.SelectAll().Single();
            foreach (var (type, regulation) in new[] { (CalculationType.DF, Regulations.EN17037), (CalculationType.SDA, Regulations.EN17037),
                (CalculationType.DF, Regulations.BS_EN17037), (CalculationType.DF, Regulations.BREEAM), (CalculationType.ASE, Regulations.LEED), (CalculationType.SGA, Regulations.EN17037) })
            {
                for (int i = 0; i < room.LitAreas[type].Result.Length; i++) room.LitAreas[type].Result[i] = i;
                roomDal.WriteResults(new List<Room> { room }, type, regulation);
            }
            conn.CommitTransaction();

            var read = roomDal.SelectAll().Single().LitAreas;
            Assert.Equal((6.0, 7.0, 1.0, 2.0), (read[CalculationType.DF].Result[6], read[CalculationType.DF].Result[7], read[CalculationType.SDA].Result[1], read[CalculationType.SDA].Result[2]));
            Assert.Equal((4.0, 8.0, 0.0), (read[CalculationType.DF].Result[4], read[CalculationType.DF].Result[8], read[CalculationType.ASE].Result[0]));
            Assert.Equal(Enumerable.Range(0, 12).Select(i => (double)i), read[CalculationType.SGA].Result);
        }

        [Fact]
        public void ATransactionLeftUncommittedTakesItsRegistrationsBack()
        {
            var winDal = Dal<IWindowDal>("Window");
            conn.StartTransaction();
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(40)) }, conn));
            conn.Dispose(true);

            Assert.Empty(winDal.SelectAll());
            Assert.Empty(doc.GetElement(new ElementId(40)).GetEntitySchemaGuids());
        }

        // A command's transaction committed and released, then a level nested in the next one (write-results inside a
        // command) released before the outer commit: the outer work stays (the inner level rolled the shared one back).
        [Fact]
        public void ANestedLevelReleasedBeforeTheOuterCommitKeepsTheOuterWork()
        {
            var winDal = Dal<IWindowDal>("Window");
            conn.StartTransaction(); conn.CommitTransaction(); conn.Dispose();
            conn.StartTransaction();
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(40)) }, conn));
            conn.StartTransaction(); conn.CommitTransaction(); conn.Dispose();
            conn.CommitTransaction(); conn.Dispose();

            Assert.Single(winDal.SelectAll());
        }

        // SELLARIOLabel's amenity solids (SolidBll.AddAmenitySolid, as the label dialog calls it on the registered
        // amenities): the solid's id is kept on the amenity, so adding the solids again recolours it.
        [Fact]
        public void AnAmenitySolidAddedAgainIsRecolouredNotDoubled()
        {
            var amenityDal = Dal<IAmenityDal>("Amenity");
            conn.StartTransaction();
            Assert.True(amenityDal.Insert(new Amenity { Id = new ID(new ElementId(20)), Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            conn.CommitTransaction();
            var ld = new LabelDetails { proposed = true, SelectedCalcTypes = { CalculationType.AMENITY } };

            for (var i = 0; i < 2; i++)
            {
                conn.StartTransaction();
                new DrasaVan.BusinessLayer.SolidBll().AddAmenitySolid(amenityDal.SelectAll(), ld, conn);
                conn.CommitTransaction();
            }

            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(DirectShape)).ToElements());
            Assert.Contains("AMN", amenityDal.SelectAll().Single().SolidId.Keys);
        }

        // An amenity registered on a floor (20 x 15 ft, 1 ft thick) is its upward face only: the underside is not a
        // second face of the same area (the amenity writer's images and the lit-area report are per face and area).
        // So too on a slab sloped 30 degrees (6 x 3 m in plan rising to the north, 1 ft thick): its top, tilted 30 degrees
        // to the south, is 18 / cos 30 = 20.78 m2, and its sloped underside does not count.
        [Theory]
        [InlineData(0)]
        [InlineData(30)]
        public void AnAmenityOnAFloorIsItsTopFaceOnly(double slope)
        {
            if (slope > 0)
            {
                double a = 6 / 0.3048, b = 3 / 0.3048, rise = b * Math.Tan(slope * Math.PI / 180);
                var floor = doc.GetElement(new ElementId(20));
                var extrude = typeof(Solid).GetMethod("Extrude", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                typeof(Element).GetField("solid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(floor,
                    extrude.Invoke(null, new object[] { new List<XYZ> { new XYZ(0, 0, 0), new XYZ(a, 0, 0), new XYZ(a, b, rise), new XYZ(0, b, rise) }, XYZ.BasisZ, 1.0, floor, new ElementId(5) }));
            }
            var amenityDal = Dal<IAmenityDal>("Amenity");
            conn.StartTransaction();
            Assert.True(amenityDal.Insert(new Amenity { Id = new ID(new ElementId(20)), Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            conn.CommitTransaction();

            var face = amenityDal.SelectAll().Single().Face;
            var top = Assert.Single(face.InnerFaces);
            if (slope > 0)
            {
                Assert.Equal(-0.5, top.Normal.Y, 6);
                Assert.Equal(18 / Math.Cos(Math.PI / 6), face.Area, 6);
                return;
            }
            Assert.Equal(0.0, top.Vertecies[0].Z, 6);
            Assert.Equal(20 * 15 * 0.3048 * 0.3048, face.Area, 6);
        }

        // SELLARIOLabel's amenity labels (LabelFrm.AddAmenityLabels -> TextBll.CreateAmenityLabel, no view type set):
        // the data layer keys the reference label "Ref-<view id>", and that label is drawn and its id kept.
        [Fact]
        public void AnAmenityLabelIsDrawnAndItsIdKept()
        {
            var amenityDal = Dal<IAmenityDal>("Amenity");
            conn.StartTransaction();
            Assert.True(amenityDal.Insert(new Amenity { Id = new ID(new ElementId(20)), Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            var ld = new LabelDetails { idRef = true, proposed = true, SelectedCalcTypes = { CalculationType.AMENITY } };
            var txtBll = new DrasaVan.BusinessLayer.TextBll();
            txtBll.CreateAmenityLabel(amenityDal.SelectAll().Single(), ld, txtBll.GetRefRowsHeight(ld), conn);
            conn.CommitTransaction();

            var refId = amenityDal.SelectAll().Single().TextsId.SingleOrDefault(t => t.Key.StartsWith("Ref")).Value;
            Assert.IsType<TextNote>(doc.GetElement(ZallaRia.DataAccessLayer.RevitHelper.ReloadId(refId)));
        }

        // An amenity task's write-back (WriteResultsRoomBase -> AmenityBll.WriteResults): an amenity of the group whose
        // floor was deleted while the calculation ran is skipped, and the group's next amenity still gets its lit area.
        [Fact]
        public void AnAmenityDeletedDuringTheRunDoesNotStopTheNextOnesResults()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Concat(new[] { "Floor 21 name=\"Terrace\" level=1 poly=30,0;40,0;40,10;30,10 z=-1 height=1 material=5" }));
            var house = uiApp.OpenAndActivateDocument(file).Document;
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var amenityDal = Dal<IAmenityDal>("Amenity");
            conn.StartTransaction();
            foreach (var id in new[] { 20, 21 })
                Assert.True(amenityDal.Insert(new Amenity { Id = new ID(new ElementId(id)), FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            conn.CommitTransaction();
            var amenities = amenityDal.SelectAll().OrderBy(a => a.Id.SerializableId).ToList();
            amenities.ForEach(a => a.LitAreas[CalculationType.AMENITY].Result[0] = 12.5);

            conn.StartTransaction();
            house.Delete(new ElementId(20));
            new DrasaVan.BusinessLayer.AmenityBll().WriteResults(amenities.Cast<Room>().ToList(), CalculationType.AMENITY, Regulations.BRE);
            conn.CommitTransaction();

            Assert.Equal(12.5, amenityDal.SelectAll().Single().LitAreas[CalculationType.AMENITY].Result[0]);
        }

        [Fact]
        public void TriangulationGivesTheFacesOfWallsAndFloors()
        {
            OpenHouseWithASlidingWindowInAWallAt30Degrees();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);
            var ids = new[] { 10, 14, 20 }.Select(i => new ID(new ElementId(i))).ToArray();

            var tris = triDal.Triangulate(ids, false).Cast<LightTriangle>().ToList();

            // The outside of the box wall (facing -y) and of the wall turned 30 degrees (facing sin 30, -cos 30): each 20 x 10 ft
            // and 8 x 10 ft face less the 4 x 4 ft opening its window (W1, W3) cuts through it; the rectangular floor slab (1 ft
            // thick under z 0) has its underside and four sides below z 0.
            double m2 = 0.3048 * 0.3048, c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            double Outside(double x, double y) => tris.Where(t => t.Normal.X * x + t.Normal.Y * y > 0.999 && new[] { t.P0, t.P1, t.P2 }.All(p => p.Z >= 0)).Sum(t => t.Area());
            Assert.Equal((20 * 10 - 4 * 4) * m2, Outside(0, -1), 4);
            Assert.Equal((8 * 10 - 4 * 4) * m2, Outside(s, -c), 4);
            Assert.Equal((20 * 15 + 2 * (20 * 1 + 15 * 1)) * m2, tris.Where(t => new[] { t.P0, t.P1, t.P2 }.All(p => p.Z <= 0) && new[] { t.P0, t.P1, t.P2 }.Any(p => p.Z < 0)).Sum(t => t.Area()), 4);
        }

        // The calculation's model conversion of an element whose geometry comes as meshes (an IFC link's or another
        // add-in's DirectShape: a frame mesh, a glass mesh and a part with no material): each mesh takes its own material,
        // as each face does, so the glass lets light through and the frame does not; the part with no material takes the
        // category's opaque layer, as a face with none does, not the glass met before it.
        [Fact]
        public void EachMeshOfAnElementTakesItsOwnMaterial()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "Document title=\"meshes.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Material 3 name=\"Glass\" color=200,220,255 transparency=80", "Material 4 name=\"Frame\" color=150,80,60", "View 7 name=\"{3D}\" type=ThreeD active=1" });
            var meshDoc = uiApp.OpenAndActivateDocument(file).Document;
            File.Delete(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            Autodesk.Revit.DB.Mesh Square(double x, int material)
            {
                var m = new Autodesk.Revit.DB.Mesh();
                foreach (var p in new[] { new XYZ(x, 0, 0), new XYZ(x + 5, 0, 0), new XYZ(x + 5, 0, 5), new XYZ(x, 0, 5) }) m.Vertices.Add(p);
                var triangles = (List<int[]>)typeof(Autodesk.Revit.DB.Mesh).GetField("triangles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);
                triangles.Add(new[] { 0, 1, 2 });
                triangles.Add(new[] { 0, 2, 3 });
                typeof(Autodesk.Revit.DB.Mesh).GetField("materialId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(m, new ElementId(material));
                return m;
            }
            conn.StartTransaction();
            var shape = DirectShape.CreateElement(meshDoc, new ElementId(BuiltInCategory.OST_GenericModel));
            shape.SetShape(new List<GeometryObject> { Square(0, 4), Square(10, 3), Square(20, -1) });
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new List<ID> { new ID(shape.Id) });
            conn.CommitTransaction();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);

            var tris = triDal.Triangulate("EXISTING", null, false).Cast<LightTriangle>().ToList();

            Assert.Equal(6, tris.Count);
            Assert.All(tris.Where(t => t.P0.X < 2), t => Assert.IsType<DrasaVan.DataAccessLayer.Framework.Materials.Diffuse>(t.Material));
            Assert.All(tris.Where(t => t.P0.X > 2 && t.P0.X < 5), t => Assert.IsType<DrasaVan.DataAccessLayer.Framework.Materials.ThinGlass>(t.Material));
            Assert.All(tris.Where(t => t.P0.X > 5), t => Assert.IsType<DrasaVan.DataAccessLayer.Framework.Materials.Diffuse>(t.Material));
        }

        // A rectangle's outline (x0..x1 by y0..y1 ft) turned 30 degrees about the origin and moved dx east, in the document's poly= form.
        static string Turned30(double x0, double y0, double x1, double y1, double dx = 0)
        {
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            string at(double x, double y) => FormattableString.Invariant($"{x * c - y * s + dx},{x * s + y * c}");
            return at(x0, y0) + ";" + at(x1, y0) + ";" + at(x1, y1) + ";" + at(x0, y1);
        }

        // The calculation's model conversion with interior surfaces detected: each wall's probes go its own width
        // through the wall, so a thin wall triangulated after a thick one still finds the room behind its outer
        // face's twin and keeps that face's own material (not the interior one); so too with the walls and room
        // turned 30 degrees (walls drawn by their outlines: a wall's width is its thickness, not its outline's extent).
        [Fact]
        public void EachWallProbesForRoomsWithItsOwnWidth()
        {
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            var head = new[] { "Document title=\"walls.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Material 4 name=\"Brick\" color=150,80,60", "View 7 name=\"{3D}\" type=ThreeD active=1" };
            var models = new (string[] Lines, Func<LightVector, bool> OnThinSide)[] {
                (head.Concat(new[] { "Wall 10 name=\"Thick\" level=1 box=0,50,0,20,54,10 material=4 orientation=0,1,0",
                    "Wall 11 name=\"Thin\" level=1 box=0,0,0,20,0.5,10 material=4 orientation=0,-1,0",
                    "Room 30 name=\"Behind\" number=101 level=1 poly=0,-5;20,-5;20,-4;0,-4 height=9" }).ToArray(), p => p.Y < 1),
                (head.Concat(new[] { "Wall 10 name=\"Thick\" level=1 z=0 height=10 material=4 poly=" + Turned30(0, 50, 20, 54) + FormattableString.Invariant($" orientation={-s},{c},0"),
                    "Wall 11 name=\"Thin\" level=1 z=0 height=10 material=4 poly=" + Turned30(0, 0, 20, 0.5) + FormattableString.Invariant($" orientation={s},{-c},0"),
                    "Room 30 name=\"Behind\" number=101 level=1 poly=" + Turned30(0, -5, 20, -4) + " height=9" }).ToArray(), p => p.Y * c - p.X * s < 1) };
            foreach (var model in models)
            {
                var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
                File.WriteAllLines(file, model.Lines);
                uiApp.OpenAndActivateDocument(file);
                File.Delete(file);
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
                (DataLayerFactory.CreateDalInstance("Entity") as IDALBase).SetApplicationObject(new ExternalCommandData(uiApp));
                var triDal = Dal<ITriangulateDal>("Triangulate");
                triDal.Initialize(Point3D.Zero, null, false, true, false, 0);

                var thin = triDal.Triangulate(new[] { 10, 11 }.Select(i => new ID(new ElementId(i))).ToArray(), false).Cast<LightTriangle>()
                    .Where(t => new[] { t.P0, t.P1, t.P2 }.All(model.OnThinSide) && Math.Abs(t.Normal.Z) < 0.5).ToList();

                Assert.Single(thin.Select(t => t.MaterialIndex).Distinct());
            }
        }


        // The calculation's model conversion with interior surfaces detected and the material table in use: a level
        // structural floor's top and underside take the interior floor (0.2) and ceiling (0.7) reflectances; a structural
        // slab sloped 30 degrees is no floor or ceiling (level within 1.5 degrees), so its top and underside keep the
        // concrete's own reflectance, as its sides do.
        [Fact]
        public void OnlyLevelFacesOfAStructuralFloorTakeTheInteriorFloorAndCeiling()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "Document title=\"slabs.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Material 5 name=\"Concrete\" color=180,180,180", "View 7 name=\"{3D}\" type=ThreeD active=1",
                "Floor 20 name=\"Level\" level=1 poly=0,0;20,0;20,10;0,10 z=-1 height=1 material=5 p.Structural=1",
                "Floor 21 name=\"Sloped\" level=1 poly=30,0;50,0;50,10;30,10 z=-1 height=1 material=5 p.Structural=1" });
            var slabs = uiApp.OpenAndActivateDocument(file).Document;
            File.Delete(file);
            // Floor 21 rises 30 degrees to the north over its 10 ft.
            var sloped = slabs.GetElement(new ElementId(21));
            var rise = 10 * Math.Tan(Math.PI / 6);
            typeof(Element).GetField("solid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(sloped,
                typeof(Solid).GetMethod("Extrude", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] {
                    new List<XYZ> { new XYZ(30, 0, 0), new XYZ(50, 0, 0), new XYZ(50, 10, rise), new XYZ(30, 10, rise) }, XYZ.BasisZ, 1.0, sloped, new ElementId(5) }));
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, new Dictionary<string, Tuple<DrasaVan.DataAccessLayer.Framework.Materials.LayerMaterial, DrasaVan.DataAccessLayer.Framework.Materials.MaterialDetails>>(), true, true, false, 0);

            var tris = triDal.Triangulate(new[] { new ID(new ElementId(20)), new ID(new ElementId(21)) }, false).Cast<LightTriangle>().ToList();

            string Reflectance(double r) => new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(new LightVector(r)).ToString();
            Assert.Equal(new[] { Reflectance(0.2), Reflectance(0.2) }, tris.Where(t => t.Normal.Z > 0.999).Select(t => t.Material.ToString()));
            Assert.Equal(new[] { Reflectance(0.7), Reflectance(0.7) }, tris.Where(t => t.Normal.Z < -0.999).Select(t => t.Material.ToString()));
            // Floor 21 starts 30 ft (9.14 m) east.
            var own = tris.First(t => t.P0.X > 8 && Math.Abs(t.Normal.Z) < 1e-6).Material.ToString();
            var slopes = tris.Where(t => Math.Abs(t.Normal.Z) > 0.5 && Math.Abs(t.Normal.Z) < 0.9).ToList();
            Assert.Equal(4, slopes.Count);
            Assert.All(slopes, t => Assert.Equal(own, t.Material.ToString()));
        }

        // The calculation's conversion with interior surfaces detected, of a linked model placed 100 ft east (the link in
        // the group): a partition wall between two of the link's rooms faces a room on both sides, so both its faces take
        // the interior material, as with the link in place; the rooms are looked for in the link's own coordinates.
        [Fact]
        public void ALinkedPartitionWallFacesItsRoomsOnBothSidesInAMovedLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "rooms.txt"), new[] { "Document title=\"rooms.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Material 4 name=\"Brick\" color=150,80,60", "View 7 name=\"{3D}\" type=ThreeD active=1",
                "Wall 10 name=\"Partition\" level=1 box=0,9.75,0,20,10.25,10 material=4 orientation=0,1,0",
                "Room 30 name=\"South\" number=101 level=1 poly=0,0;20,0;20,9.75;0,9.75 height=9",
                "Room 31 name=\"North\" number=102 level=1 poly=0,10.25;20,10.25;20,20;0,20 height=9" });
            File.WriteAllLines(Path.Combine(dir, "host.txt"), new[] { "Document title=\"host.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "View 7 name=\"{3D}\" type=ThreeD active=1", "Link 60 file=rooms.txt origin=100,0,0" });
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "host.txt"));
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, true, false, 0);

            var sides = triDal.Triangulate(new[] { new ID(new ElementId(60)) }, false).Cast<LightTriangle>()
                .Where(t => Math.Abs(t.Normal.Y) > 0.5).ToList();
            Directory.Delete(dir, true);

            Assert.Equal(4, sides.Count);
            Assert.Single(sides.Select(t => t.MaterialIndex).Distinct());
        }

        // The calculation's rooms with their windows (RoomBll -> SelectWindows): a glazed partition between two rooms
        // (from one, to the other) is a window of each, and each room's copy belongs to that room, so the preparations
        // move it once per room with the model and the ADF rows take its own room's area.
        [Fact]
        public void AWindowBetweenTwoRoomsIsEachRoomsOwn()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "Document title=\"two.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Material 3 name=\"Glass\" color=200,220,255 transparency=80", "Material 4 name=\"Brick\" color=150,80,60", "View 7 name=\"{3D}\" type=ThreeD active=1",
                "Wall 10 name=\"Partition\" level=1 box=0,9.75,0,20,10.25,10 material=4 orientation=0,1,0",
                "Room 30 name=\"South\" number=101 level=1 poly=0,0;20,0;20,9.75;0,9.75 height=9",
                "Room 31 name=\"North\" number=102 level=1 poly=0,10.25;20,10.25;20,20;0,20 height=9",
                "Window 40 level=1 host=10 from=30 to=31 family=\"Fixed\" type=\"1200x1200\" box=6,9.75,3,10,10.25,7 material=3 mark=W1" });
            uiApp.OpenAndActivateDocument(file);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            conn.StartTransaction();
            foreach (var id in new[] { 30, 31 })
            {
                var room = new Room { Id = new ID(new ElementId(id)) };
                room.LoadDefaultValues();
                Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            }
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = new ID(new ElementId(40)) }, conn));
            conn.CommitTransaction();
            var rooms = Dal<IRoomDal>("Room").SelectAll();

            Dal<IRoomDal>("Room").SelectWindows(rooms);

            Assert.Equal(2, rooms.Count);
            Assert.All(rooms, r => Assert.Same(r, Assert.Single(r.Windows).Room));
        }

        // Register with "Auto Correct Window Orientation" ticked (RevitWindowHelper.GetWindowOrientation ->
        // RevitRoomHelper.GetRoomFromPoint, which looks in the window's created phase first): a window whose family faces
        // into its room is turned to face out of it, as every element of a Revit model has the phase it was created in.
        [Fact]
        public void AWindowFacingIntoItsRoomIsTurnedOutWhenOrientationIsAutoCorrected()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Window 40 ") ? l + " facing=0,1,0" : l));
            uiApp.OpenAndActivateDocument(file);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var settings = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            settings.AutoCorrectWindowOrientation = true;
            try
            {
                var w1 = RegisterWindows(Dal<IWindowDal>("Window")).Single(w => w.Name == "W1");

                Assert.Equal(-1, w1.Face.Normal.Y, 6);
            }
            finally { settings.AutoCorrectWindowOrientation = false; File.Delete(file); }
        }

        // The calculation's model conversion (ConverterClient -> TriangulateBll, which always passes triangulateWindows
        // false; AutoCAD's data layer never reads it): a registered window of the group becomes glazing, also after
        // a conversion cancelled earlier in the session (the calculation's auto-conversion sets no new token).
        [Fact]
        public void AGroupsRegisteredWindowIsConvertedToGlazing()
        {
            RegisterWindows(Dal<IWindowDal>("Window"));
            conn.StartTransaction();
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new[] { 10, 40 }.Select(i => new ID(new ElementId(i))).ToList());
            conn.CommitTransaction();
            var cancelled = Dal<ITriangulateDal>("Triangulate");
            cancelled.SetCancelConversionToken();
            cancelled.CancelConversion();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);

            var glazing = triDal.Triangulate("EXISTING", null, false).Where(t => t.EntityType == -1).ToList();

            Assert.NotEmpty(glazing);
            Assert.All(glazing, t => Assert.EndsWith("W1", (string)t.Tag));
            // W1's outer pane only (box 6..10 x 3..7 ft in the south wall's face y = 0): 4 ft x 4 ft.
            Assert.Equal(4 * 4 * 0.3048 * 0.3048, glazing.Sum(t => t.Area()), 6);
        }

        // The calculation's conversion of the EXISTING group holding W1 registered in a link placed 100 ft east, 50 ft north
        // and 10 ft up and turned 90 degrees anticlockwise: W1's glass is placed by the link's transform, where its registered
        // face stands (W1, x 6..10 ft and z 3..7 ft in the link's south wall y = 0, faces east at x = 100, y 56..60, z 13..17).
        [Fact]
        public void AGroupsWindowRegisteredInATurnedLinkIsGlazedWhereItsFaceStands()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "turnblock.txt"), house.Select(l => l.Replace("house.rvt", "turnblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "turnhost.txt"), new[] { "Document title=\"turnhost.rvt\"", "Level 1 name=\"Level 1\" elevation=0", "Link 60 file=turnblock.txt" });
            var hostDoc = uiApp.OpenAndActivateDocument(Path.Combine(dir, "turnhost.txt")).Document;
            var turn = Transform.CreateTranslation(new XYZ(100, 50, 10));
            turn.BasisX = XYZ.BasisY;
            turn.BasisY = new XYZ(-1, 0, 0);
            typeof(RevitLinkInstance).GetField("transform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hostDoc.GetElement(new ElementId(60)), turn);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var winId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").Single(id => (id.NativeObject as Window).Name == "W1");
            conn.StartTransaction();
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = winId, IsFromLinkedModel = true, LinkedModelId = 60 }, conn));
            var window = Dal<IWindowDal>("Window").SelectAll().Single();
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new List<ID> { window.Id, new ID(new ElementId(10)) { NativeObject = 60L } });
            conn.CommitTransaction();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);

            var tris = triDal.Triangulate("EXISTING", null, false).Cast<LightTriangle>().ToList();
            Directory.Delete(dir, true);

            var glass = tris.Where(t => t.EntityType == -1).SelectMany(t => new[] { t.P0, t.P1, t.P2 }).ToList();
            Func<IEnumerable<(double X, double Y, double Z)>, double[]> box = ps => new[] { ps.Min(p => p.X), ps.Max(p => p.X), ps.Min(p => p.Y), ps.Max(p => p.Y), ps.Min(p => p.Z), ps.Max(p => p.Z) }.Select(v => Math.Round(v / 0.3048, 3)).ToArray();
            Assert.Equal(new[] { 100.0, 100, 56, 60, 13, 17 }, box(window.Face.Vertecies.Select(v => (v.X, v.Y, v.Z))));
            Assert.Equal(new[] { 100.0, 100, 56, 60, 13, 17 }, box(glass.Select(v => (v.X, v.Y, v.Z))));
        }

        // The calculation's conversion of both groups: each group's glazing takes its own window material ids, in the
        // block ConverterClient.UpdateMaterialMaps replaces for that group (id / 100000 == group + 1), so the groups'
        // window materials (keyed GLASS<id> in the shared window section) neither clash nor go stale.
        [Fact]
        public void EachGroupsGlazingTakesWindowMaterialIdsFromItsOwnBlock()
        {
            RegisterWindows(Dal<IWindowDal>("Window"));
            conn.StartTransaction();
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new[] { 10, 40 }.Select(i => new ID(new ElementId(i))).ToList());
            new DrasaVan.BusinessLayer.GroupBll().Add("PROPOSED", new[] { 10, 41 }.Select(i => new ID(new ElementId(i))).ToList());
            conn.CommitTransaction();
            var triDal = Dal<ITriangulateDal>("Triangulate");

            foreach (var group in new[] { GROUPS.EXISTING, GROUPS.PROPOSED })
            {
                triDal.Initialize(Point3D.Zero, null, false, false, false, 0);
                var glazing = triDal.Triangulate(group.ToString(), null, false).Where(t => t.EntityType == -1).Cast<LightTriangle>().ToList();
                Assert.NotEmpty(glazing);
                Assert.All(glazing, t => Assert.Equal((int)group + 1, t.MaterialIndex / 100000));
            }
        }

        // The calculation's model conversion in a document placed at shared coordinates (the stand-in has no file
        // key for it), moved and turned 90 degrees anticlockwise: the wall's triangles lie where the window registered
        // in it is, as the engine reads both, and W1 in the south wall (facing 0,-1,0 in the model) faces +X, east.
        [Fact]
        public void TriangulatedWallsLieAroundTheirRegisteredWindowsInAMovedProjectLocation()
        {
            var location = Transform.CreateTranslation(new XYZ(100, 0, 0));
            location.BasisX = XYZ.BasisY;
            location.BasisY = new XYZ(-1, 0, 0);
            typeof(ProjectLocation).GetField("transform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(doc.ActiveProjectLocation, location);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var window = RegisterWindows(Dal<IWindowDal>("Window")).Single(w => w.Name == "W1");
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);

            var wall = triDal.Triangulate(new[] { new ID(new ElementId(10)) }, false).Cast<LightTriangle>().SelectMany(t => new[] { t.P0, t.P1, t.P2 }).ToList();

            Assert.All(window.Face.Vertecies, v => Assert.InRange(v.X, wall.Min(p => p.X), wall.Max(p => p.X)));
            Assert.Equal((1.0, 0.0, 0.0), (Math.Round(window.Face.Normal.X, 6), Math.Round(window.Face.Normal.Y, 6), Math.Round(window.Face.Normal.Z, 6)));
        }

        // The calculation's translation point for a model in large coordinates (EntityBll.GetTranslationPoint, each
        // run), stored with the document on a machine writing day.month.year dates (the plug-in's start sets only the
        // decimal point): the settings' translation history reads back the date it was stored on.
        [Fact]
        public void TheTranslationPointsDateIsReadBackInACultureWritingDotDates()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var german = new System.Globalization.CultureInfo("de-DE");
            german.NumberFormat.NumberDecimalSeparator = ".";
            System.Threading.Thread.CurrentThread.CurrentCulture = german;
            try
            {
                var entityBll = new DrasaVan.BusinessLayer.EntityBll();
                conn.StartTransaction();
                entityBll.GetTranslationPoint(new Point3D(512000.5, 186000.25, 3));
                conn.CommitTransaction();

                Assert.Equal(DateTime.Today, Assert.Single(entityBll.DocumentUserData.TranslationsHistory).Datetime.Date);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        // The house with W1 a frame (material 5) whose glass is two nested panes (material 3).
        void OpenHouseWithW1InTwoNestedPanes()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Window 40") ? l.Replace("material=3", "material=5") : l)
                .Concat(new[] { "GenericModel 42 level=1 parent=40 box=6,0,3,8,0.5,7 material=3", "GenericModel 43 level=1 parent=40 box=8,0,3,10,0.5,7 material=3" }));
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            uiApp.OpenAndActivateDocument(file);
            File.Delete(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
        }

        // Modify's Part O pane info (WindowPartOControl.SavePaneInfo saves the selected pane, then the window is updated):
        // a window of two glass panes given info for its second pane only reads that info back on the second pane.
        [Fact]
        public void PaneInfoSavedForTheSecondPaneIsReadBackOnTheSecondPane()
        {
            OpenHouseWithW1InTwoNestedPanes();
            var winDal = Dal<IWindowDal>("Window");
            conn.StartTransaction();
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(40)) }, conn));
            conn.CommitTransaction();
            var w = winDal.SelectAll().Single();
            Assert.Equal(2, w.Face.InnerFaces.Count);
            w.FamilyWidePaneInfo = false;
            w.Face.InnerFaces[1].GroupName = "Casement";
            w.Face.InnerFaces[1].Tag = Tuple.Create(0.6, 1.2, 10.0, 10.0);

            conn.StartTransaction();
            winDal.Update(w, conn);
            conn.CommitTransaction();

            var panes = winDal.SelectAll().Single().Face.InnerFaces;
            Assert.Equal(new[] { "", "Casement" }, panes.Select(f => f.GroupName ?? ""));
        }

        // The windows offered for registration (the register pane's Windows layer, GetAllEntities): a window whose glass is
        // two nested panes is one window; its panes, its dependent elements in the host, are not windows of their own.
        [Fact]
        public void ANestedGlassPaneIsNotOfferedAsAWindowOfItsOwn()
        {
            OpenHouseWithW1InTwoNestedPanes();

            var ids = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows");

            Assert.Equal(new long[] { 40, 41 }, ids.Select(i => ((ElementId)i.SessionId).Value).OrderBy(v => v));
        }

        // The house with wall 14 (8 x 0.5 x 10 ft, drawn by its outline turned 30 degrees and moved 40 ft east) holding W3, a 4 x 4 ft
        // sliding window: a frame (material 5) whose glass is two nested panes (material 3) at different depths; W4 its twin in
        // the north wall 12 (y 14.5..15 ft, facing +y), panes' outer faces at y 14.7 and 15 ft.
        void OpenHouseWithASlidingWindowInAWallAt30Degrees()
        {
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            OpenHouseWith(
                "Wall 14 level=1 z=0 height=10 material=4 poly=" + Turned30(0, 0, 8, 0.5, 40) + FormattableString.Invariant($" orientation={s},{-c},0"),
                "Window 44 level=1 host=14 material=5 z=3 height=4 mark=W3 poly=" + Turned30(2, 0, 6, 0.5, 40),
                "GenericModel 45 level=1 parent=44 material=3 z=3 height=4 poly=" + Turned30(2, 0, 4, 0.2, 40) + FormattableString.Invariant($" facing={s},{-c},0"),
                "GenericModel 46 level=1 parent=44 material=3 z=3 height=4 poly=" + Turned30(4, 0.3, 6, 0.5, 40) + FormattableString.Invariant($" facing={s},{-c},0"),
                "Window 47 level=1 host=12 to=30 material=5 box=6,14.5,3,10,15,7 mark=W4",
                "GenericModel 48 level=1 parent=47 material=3 box=6,14.5,3,8,14.7,7", "GenericModel 49 level=1 parent=47 material=3 box=8,14.8,3,10,15,7");
        }

        // Opens the sample house with the given elements added, as the register pane finds it.
        void OpenHouseWith(params string[] lines)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt")).Concat(lines));
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            uiApp.OpenAndActivateDocument(file);
            File.Delete(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
        }

        // Register a sliding window (two nested panes at different depths) in a wall at 30° to the axes
        // (RevitWindowHelper.GetSingleFaceVerticesFromFaces boxes the panes in the window's own frame, GetTransform): its
        // glazing face lies on the outer pane, the side its normal points to; so does W4's in the north wall, whose placement is
        // not turned (its panes' box is then taken by its front, GetBoundingBoxFront), not on its inner pane at y 14.7 ft.
        [Fact]
        public void ASlidingWindowInAWallAt30DegreesIsRegisteredOnItsOuterPane()
        {
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            OpenHouseWithASlidingWindowInAWallAt30Degrees();
            var winDal = Dal<IWindowDal>("Window");
            conn.StartTransaction();
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(44)) }, conn));
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(47)) }, conn));
            conn.CommitTransaction();

            var face = winDal.SelectAll().Single(w => w.Name == "W3").Face;
            // Each corner's depth (feet) from the outer pane's plane, through the wall's start at (40, 0), along the wall's outward normal.
            Assert.All(face.Vertecies, v => Assert.Equal(0, (v.X / 0.3048 - 40) * s - v.Y / 0.3048 * c, 6));
            Assert.All(winDal.SelectAll().Single(w => w.Name == "W4").Face.Vertecies, v => Assert.Equal(15 * 0.3048, v.Y, 6));
        }

        // Register a rooflight hosted in the house's flat roof (1 ft thick, z 10..11 ft): its frame spans the roof, its glass (a nested
        // pane) sits at z 10.4..10.6 ft. RevitWindowHelper takes a roof window's face from the opening it cuts in its roof
        // (GetHostOpeningPlanarFaces), on the side its upward normal points to: the roof's top, z 11 ft. The calculation's conversion
        // of the roof has the 4 x 4 ft hole, so its underside is 20 x 15 - 4 x 4 = 284 ft2.
        [Fact]
        public void ARooflightIsRegisteredOnTheOpeningItCutsThroughItsRoof()
        {
            OpenHouseWith("Roof 25 level=1 box=0,0,10,20,15,11 material=5",
                "Window 42 level=1 host=25 family=\"Rooflight\" box=8,6,10,12,10,11 material=5 mark=R1",
                "GenericModel 43 level=1 parent=42 material=3 box=8,6,10.4,12,10,10.6");
            var winDal = Dal<IWindowDal>("Window");
            conn.StartTransaction();
            Assert.True(winDal.Insert(new Window { Id = new ID(new ElementId(42)) }, conn));
            conn.CommitTransaction();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);
            var tris = triDal.Triangulate(new[] { new ID(new ElementId(25)) }, false).Cast<LightTriangle>();

            Assert.All(winDal.SelectAll().Single().Face.Vertecies, v => Assert.Equal(11 * 0.3048, v.Z, 6));
            Assert.Equal(284 * 0.3048 * 0.3048, tris.Where(t => t.Normal.Z < -0.999).Sum(t => t.Area()), 4);
        }

        // ADF with split windows (GetADF -> WindowBll.GetBelowUpperCenter hands sloped panes to the data layer): W1
        // (sill 3 ft, head 7 ft) cut at 5 ft has its lower and upper centres half way up each part, in metres.
        [Fact]
        public void AWindowCutAtTheWorkingHeightHasItsLowerAndUpperCentresInWorldMetres()
        {
            var winDal = Dal<IWindowDal>("Window");
            var w1 = RegisterWindows(winDal).Single(w => w.Name == "W1");

            Assert.True(winDal.GetBelowUpperCenter(w1, 5 * 0.3048));
            Assert.Equal(4 * 0.3048, w1.BelowCenter.Z, 6);
            Assert.Equal(6 * 0.3048, w1.UpperCenter.Z, 6);
            // Its minimum box (Qualavik's cill and size) starts at the cill, 3 ft, and goes up to the head: 4 ft high.
            winDal.CalcMinBoundingBox(new List<Window> { w1 });
            Assert.Equal((0.9144, 1.2192), (Math.Round(w1.Face.BoundingBoxMin.BottomLeft.Z, 6), Math.Round(w1.Height, 6)));
        }

        // SELLARIOLabel on a room of a linked model, run again (TextBll.CreateRoomLabel -> Insert, then Update): the
        // rewritten note keeps the room type line under the room's name, as it was first drawn.
        [Fact]
        public void ALinkedRoomsLabelDrawnAgainKeepsItsRoomTypeLine()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var house = File.ReadAllLines(Path.Combine(dir, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "labelblock.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Mass"))
                .Select(l => l.Replace("house.rvt", "labelblock.rvt").Replace("Room 30", "Room 31 p.Department=Bedroom")));
            File.WriteAllLines(Path.Combine(dir, "labelhost.txt"), house.Select(l => l.Replace("house.rvt", "labelhost.rvt")).Concat(new[] { "Link 60 file=labelblock.txt" }));
            var hostDoc = uiApp.OpenAndActivateDocument(Path.Combine(dir, "labelhost.txt")).Document;
            (DataLayerFactory.CreateDalInstance("Entity") as IDALBase).SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            var entityBll = new DrasaVan.BusinessLayer.EntityBll();
            entityBll.SetLinkedModelOptions();
            // As the register dialog lists the unregistered rooms and registers the linked one.
            var detected = entityBll.GetEntitiesByLayer("Rooms").Single(id => (id.NativeObject as Room).IsFromLinkedModel);
            var roomDal = Dal<IRoomDal>("Room");
            var newRoom = new Room { Id = detected, IsFromLinkedModel = true, LinkedModelId = (detected.NativeObject as Room).LinkedModelId };
            newRoom.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(roomDal.Insert(newRoom, conn));
            conn.CommitTransaction();
            var ld = new LabelDetails { idRef = true, proposed = true };
            var txtBll = new DrasaVan.BusinessLayer.TextBll();

            var notes = new List<string>();
            for (var i = 0; i < 2; i++)
            {
                var room = roomDal.SelectAll().Single(r => r.IsFromLinkedModel);
                conn.StartTransaction();
                txtBll.CreateRoomLabel(room, Regulations.BR209, ld, txtBll.GetRefRowsHeight(ld), conn);
                roomDal.Update(room, conn);
                conn.CommitTransaction();
                notes.Add((hostDoc.GetElement(ZallaRia.DataAccessLayer.RevitHelper.ReloadId(room.TextsId.Single(t => t.Key.StartsWith("Ref")).Value)) as TextNote).Text);
            }

            Assert.Contains("Bedroom", notes[0]);
            Assert.Equal(notes[0], notes[1]);
        }

        // SELLARIOLabel on a host room in a model without a floor plan of its level (TextBll.CreateRoomLabel, no view type
        // set): no view is found, so no tag is placed and the room keeps no reference label (it kept one with no tag).
        [Fact]
        public void AHostRoomsLabelWithNoViewIsNotKept()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "noplan.txt"), File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Where(l => !l.StartsWith("View 6")).Select(l => l.Replace("house.rvt", "noplan.rvt")));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "noplan.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            room = Dal<IRoomDal>("Room").SelectAll().Single();
            var ld = new LabelDetails { idRef = true, proposed = true };
            var txtBll = new DrasaVan.BusinessLayer.TextBll();
            txtBll.CreateRoomLabel(room, Regulations.BR209, ld, txtBll.GetRefRowsHeight(ld), conn);
            conn.CommitTransaction();
            Directory.Delete(dir, true);

            Assert.Empty(room.Texts);
        }

        // The label view of a linked amenity asked for in the active view (House), the {3D} view active, in a host without a
        // floor plan for the amenity's level: with no plan view of its own the amenity is not kept in the active view, so
        // the label does not take the active view's key (reading the missing view's name threw).
        [Fact]
        public void ALinkedAmenityWithoutAHostPlanViewTakesNoActiveViewKeyInThe3DView()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "lblblock.txt"), house.Select(l => l.Replace("house.rvt", "lblblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "lblhost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room") && !l.StartsWith("Floor") && !l.StartsWith("View 6"))
                .Select(l => l.Replace("house.rvt", "lblhost.rvt")).Concat(new[] { "Link 60 file=lblblock.txt" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "lblhost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            conn.StartTransaction();
            Assert.True(Dal<IAmenityDal>("Amenity").Insert(new Amenity { Id = new ID(new ElementId(20)) { NativeObject = 60L }, IsFromLinkedModel = true, LinkedModelId = 60, Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            conn.CommitTransaction();
            Directory.Delete(dir, true);

            var key = "Ref";
            Dal<ITextDal>("Text").GetViewForLabel(Dal<IAmenityDal>("Amenity").SelectAll().Single(), BridaNex.Helper.View.House, ref key);
            Assert.Equal("Ref", key);
        }

        // A registered room, window and amenity of a linked model kept in groups, read by their group (the reports' and the
        // calculation's GetBy) after the plug-in emptied its entity caches, as it does when a view of another document is
        // activated: each is looked up in its link, not in the host (the room was lost; the window and the amenity were read
        // as the host's window and floor of the same ids).
        [Fact]
        public void LinkedEntitiesOfGroupsAreReadFromTheirLinkAfterTheEntityCachesAreEmptied()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "roomblock.txt"), house.Select(l => l.Replace("house.rvt", "roomblock.rvt").Replace("Room 30", "Room 31")));
            File.WriteAllLines(Path.Combine(dir, "roomhost.txt"), house.Select(l => l.Replace("house.rvt", "roomhost.rvt")).Concat(new[] { "Link 60 file=roomblock.txt" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "roomhost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var detected = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").Single(id => (id.NativeObject as Room).IsFromLinkedModel);
            var window = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").First(id => (id.NativeObject as Window).IsFromLinkedModel);
            Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Amenities");
            var room = new Room { Id = detected, IsFromLinkedModel = true, LinkedModelId = (detected.NativeObject as Room).LinkedModelId };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = window, IsFromLinkedModel = true, LinkedModelId = room.LinkedModelId }, conn));
            Assert.True(Dal<IAmenityDal>("Amenity").Insert(new Amenity { Id = new ID(new ElementId(20)) { NativeObject = room.LinkedModelId }, IsFromLinkedModel = true, LinkedModelId = room.LinkedModelId, Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            new DrasaVan.BusinessLayer.GroupBll().Add("RG_Link", new List<ID> { Dal<IRoomDal>("Room").SelectAll().Single(r => r.IsFromLinkedModel).Id });
            new DrasaVan.BusinessLayer.GroupBll().Add("WG_Link", new List<ID> { Dal<IWindowDal>("Window").SelectAll().Single(w => w.IsFromLinkedModel).Id });
            new DrasaVan.BusinessLayer.GroupBll().Add("AG_Link", new List<ID> { Dal<IAmenityDal>("Amenity").SelectAll().Single(a => a.IsFromLinkedModel).Id });
            conn.CommitTransaction();
            Directory.Delete(dir, true);

            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();

            Assert.True(Assert.Single(new DrasaVan.BusinessLayer.RoomBll().GetBy("RG_Link")).IsFromLinkedModel);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Assert.True(Assert.Single(new DrasaVan.BusinessLayer.WindowBll().GetBy("WG_Link")).IsFromLinkedModel);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();
            Assert.True(Assert.Single(new DrasaVan.BusinessLayer.AmenityBll().GetBy("AG_Link")).IsFromLinkedModel);
        }

        // Registered amenities of a link placed 100 ft east picked with the several-item pick (the calculation dialog's,
        // the label dialog's and the group form's "Select amenities") after the plug-in emptied its entity caches: each is
        // the link's, as the one-item pick gives it, so the calculation's reload of the selection (GetAmenity) finds it
        // (it was taken as a host amenity at the link's own coordinates, and the reload looked for it in the host).
        [Fact]
        public void LinkedAmenitiesPickedTogetherAreTheLinksAfterTheEntityCachesAreEmptied()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "amnblock.txt"), house.Select(l => l.Replace("house.rvt", "amnblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "amnhost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room") && !l.StartsWith("Floor"))
                .Select(l => l.Replace("house.rvt", "amnhost.rvt")).Concat(new[] { "Link 60 file=amnblock.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "amnhost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            conn.StartTransaction();
            Assert.True(Dal<IAmenityDal>("Amenity").Insert(new Amenity { Id = new ID(new ElementId(20)) { NativeObject = 60L }, IsFromLinkedModel = true, LinkedModelId = 60, Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            conn.CommitTransaction();
            Directory.Delete(dir, true);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();

            Console.SetIn(new StringReader("60:20\n"));
            var picked = new DrasaVan.BusinessLayer.AmenityBll().GetFromCommand("Select amenities", false);

            var amenity = Assert.Single(new DrasaVan.BusinessLayer.AmenityBll().Reload(picked));
            Assert.Equal(60, amenity.LinkedModelId);
            // The floor's centre, 10 ft east in the link, stands 110 ft east in the host.
            Assert.Equal(FootToMeter(110), amenity.Face.InnerFaces.Single().Centre.X, 3);
        }

        // The Groups form's Purge (EntityBll.IsRegistered(id, "element") on each member) for a window group holding a registered
        // window of a linked model: the window still stands in its link, so it is not taken as deleted (it was looked for in the
        // host, which has no such element, and purged).
        [Fact]
        public void PurgeKeepsALinkedWindowOfAWindowGroup()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "purgeblock.txt"), house.Select(l => l.Replace("house.rvt", "purgeblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "purgehost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room"))
                .Select(l => l.Replace("house.rvt", "purgehost.rvt")).Concat(new[] { "Link 60 file=purgeblock.txt" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "purgehost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var winId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").First(id => (id.NativeObject as Window).IsFromLinkedModel);
            conn.StartTransaction();
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = winId, IsFromLinkedModel = true, LinkedModelId = (winId.NativeObject as Window).LinkedModelId }, conn));
            new DrasaVan.BusinessLayer.GroupBll().Add("WG_Purge", new List<ID> { Dal<IWindowDal>("Window").SelectAll().Single(w => w.IsFromLinkedModel).Id });
            conn.CommitTransaction();
            Directory.Delete(dir, true);

            var member = Assert.Single(new DrasaVan.BusinessLayer.GroupBll().GetEntities("WG_Purge"));
            Assert.True(new DrasaVan.BusinessLayer.EntityBll().IsRegistered(member, "element"));
            // The calculation's glazed-area check (CalculationServiceRevit.CheckWindowsGlazingArea -> GetEntityLayername) reads the
            // linked window's family in its link too (a null name stopped the run).
            Assert.Equal("Fixed", new DrasaVan.BusinessLayer.EntityBll().GetEntityLayername(member));
        }

        // The export's and the calculation's window rooms (WindowBll.SetRoom -> SelectRoomBy) for a window of a linked model
        // placed 100 ft east whose room is not kept on the window (no from/to room): the room is looked for at the window
        // in the link's own document, so the registered linked room is found. The same for a window with its room link read
        // without the window cache filled (the calculation dialog's Load Results sets the rooms of a saved service's windows;
        // the label dialog's after another document's view emptied the caches): the linked window is looked up through the
        // refilled link cache (it was looked for in the host, and had no room).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ALinkedWindowFindsItsRegisteredRoomInAMovedLink(bool roomLinkReadAfterTheCachesAreEmptied)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var name = roomLinkReadAfterTheCachesAreEmptied ? "cwin" : "win";
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, name + "block.txt"), house.Select(l => l.Replace("house.rvt", name + "block.rvt")).Select(l => roomLinkReadAfterTheCachesAreEmptied ? l : l.Replace(" to=30", "")));
            File.WriteAllLines(Path.Combine(dir, name + "host.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room"))
                .Select(l => l.Replace("house.rvt", name + "host.rvt")).Concat(new[] { $"Link 60 file={name}block.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, name + "host.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            // As the register dialog lists the unregistered rooms and windows (the host has none of its own).
            var roomId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").Single();
            var winId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").Single(id => (id.NativeObject as Window).Name == "W1");
            var room = new Room { Id = roomId, IsFromLinkedModel = true, LinkedModelId = (roomId.NativeObject as Room).LinkedModelId };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = winId, IsFromLinkedModel = true, LinkedModelId = (winId.NativeObject as Window).LinkedModelId }, conn));
            conn.CommitTransaction();
            var windows = Dal<IWindowDal>("Window").SelectAll();
            if (roomLinkReadAfterTheCachesAreEmptied)
                ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();

            new DrasaVan.BusinessLayer.WindowBll().SetRoom(new DrasaVan.BusinessLayer.RoomBll(), windows, null, false);

            Assert.Equal("101", Assert.Single(windows).Room?.Name);
        }

        // Modify rooms pane, Attach Window (windows overridden) with a window picked in a link placed 100 ft east: the house's
        // room 101 stored with the link's W1 reads it back from the link, where the house's own W1 has the same element id (the
        // stored id lost its link, so the room came back with the house's W1 in its window list and calculations).
        [Fact]
        public void ARoomsAttachedWindowOfALinkIsReadBackFromTheLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "attblock.txt"), house.Select(l => l.Replace("house.rvt", "attblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "atthost.txt"), house.Select(l => l.Replace("house.rvt", "atthost.rvt")).Concat(new[] { "Link 60 file=attblock.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "atthost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var room = new Room { Id = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").Single(id => !(id.NativeObject as Room).IsFromLinkedModel) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            foreach (var id in Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").Where(id => (id.NativeObject as Window).Name == "W1"))
                Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = id, IsFromLinkedModel = (id.NativeObject as Window).IsFromLinkedModel, LinkedModelId = (id.NativeObject as Window).LinkedModelId }, conn));
            conn.CommitTransaction();
            Directory.Delete(dir, true);
            var rooms = new DrasaVan.BusinessLayer.RoomBll();
            var attached = rooms.GetAll().Single();
            attached.OverrideAttachedWindows = true;
            attached.Windows = new DrasaVan.BusinessLayer.WindowBll().GetAll().Where(w => w.IsFromLinkedModel).ToList();
            conn.StartTransaction();
            Dal<IRoomDal>("Room").Update(attached, conn);
            conn.CommitTransaction();

            var read = rooms.GetAll().Single();
            rooms.GetWindows(read);
            Assert.Equal(60, Assert.Single(read.Windows).LinkedModelId);
        }

        // A room group of the house's room 101 and a link's room 201 (element 30 in both documents) read, as the calculation and
        // the reports read it, while the link is unloaded (Revit keeps its instance, without its document): the group gives
        // room 101 once (the linked room was looked for in the host, so the house's room came twice, with the linked room's
        // stored results, and was calculated and reported twice).
        [Fact]
        public void ARoomGroupLeavesOutTheRoomOfAnUnloadedLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "unlblock.txt"), house.Select(l => l.Replace("house.rvt", "unlblock.rvt").Replace("number=101", "number=201")));
            File.WriteAllLines(Path.Combine(dir, "unlhost.txt"), house.Select(l => l.Replace("house.rvt", "unlhost.rvt")).Concat(new[] { "Link 60 file=unlblock.txt origin=100,0,0" }));
            var hostDoc = uiApp.OpenAndActivateDocument(Path.Combine(dir, "unlhost.txt")).Document;
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            conn.StartTransaction();
            foreach (var id in Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms"))
            {
                var room = new Room { Id = id, IsFromLinkedModel = (id.NativeObject as Room).IsFromLinkedModel, LinkedModelId = (id.NativeObject as Room).LinkedModelId };
                room.LoadDefaultValues();
                Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            }
            new DrasaVan.BusinessLayer.GroupBll().Add("RG_Unl", Dal<IRoomDal>("Room").SelectAll().Select(r => r.Id).ToList());
            conn.CommitTransaction();
            Directory.Delete(dir, true);
            typeof(RevitLinkInstance).GetField("linkDocument", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(hostDoc.GetElement(new ElementId(60)), null);
            ZallaRia.DataAccessLayer.RevitHelper.ResetEntityCachedValues();

            Assert.Equal(new[] { "101" }, new DrasaVan.BusinessLayer.RoomBll().GetBy("RG_Unl").Select(r => r.Name));
        }

        // Analysis results with texture results off (WriteResultsClimate / WriteResultsAMENITY -> FacadeBll.InsertMeshes) for
        // a room and an amenity (its floor) of a linked model placed 100 ft east: each mesh, its id carrying the link as the
        // writers set it, goes on the linked room's floor face or the amenity's face in its level's plan view, the value at
        // the centre (the room was looked up in the host, and the amenity among the linked rooms, and nothing was drawn).
        [Fact]
        public void LinkedRoomAndAmenityAnalysisResultsAreDrawnOnTheirFacesInAMovedLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "meshblock.txt"), house.Select(l => l.Replace("house.rvt", "meshblock.rvt")));
            File.WriteAllLines(Path.Combine(dir, "meshhost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room") && !l.StartsWith("Floor"))
                .Select(l => l.Replace("house.rvt", "meshhost.rvt")).Concat(new[] { "Link 60 file=meshblock.txt origin=100,0,0" }));
            var hostDoc = uiApp.OpenAndActivateDocument(Path.Combine(dir, "meshhost.txt")).Document;
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var roomId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").Single();
            Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Amenities");
            long link = (roomId.NativeObject as Room).LinkedModelId;
            var newRoom = new Room { Id = roomId, IsFromLinkedModel = true, LinkedModelId = link };
            newRoom.LoadDefaultValues();
            var view = new FilteredElementCollector(hostDoc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Single(v => v.Name == "Level 1");
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(newRoom, conn));
            Assert.True(Dal<IAmenityDal>("Amenity").Insert(new Amenity { Id = new ID(new ElementId(20)) { NativeObject = link }, IsFromLinkedModel = true, LinkedModelId = link, Name = "A1", FloorName = "Level 1", BuildingName = "Current", GridSpacing = 1 }, conn));
            // The legends' result schemas, as InsertLegend registers them on the level's plan views.
            var manager = Autodesk.Revit.DB.Analysis.SpatialFieldManager.CreateSpatialFieldManager(view, 1);
            foreach (var schema in new[] { "DF_EXISTING", "AMENITY_EXISTING" })
                manager.RegisterResult(new Autodesk.Revit.DB.Analysis.AnalysisResultSchema(schema, schema));
            conn.CommitTransaction();
            var room = Dal<IRoomDal>("Room").SelectAll().Single();
            var face = Dal<IAmenityDal>("Amenity").SelectAll().Single().Face.InnerFaces.Single();
            foreach (var (id, centre, layer, value) in new[] { (room.Id, room.Face.Centre, "DF_EXISTING", 2.0), (face.Id, face.Centre, "AMENITY_EXISTING", 3.0) })
            {
                var mesh = new DrasaVan.DataAccessLayer.Framework.Mesh { Id = id, Tag = new object[] { "Level 1", 0.5 } };
                mesh.Id.NativeObject = link;
                mesh.Vertices.Add(new Vertex(centre.X, centre.Y, centre.Z) { Results = new[] { value, 0 } });
                conn.StartTransaction();
                Dal<IFacadeDal>("Facade").InsertMeshes(new List<DrasaVan.DataAccessLayer.Framework.Mesh> { mesh }, layer, conn, 0);
                conn.CommitTransaction();
            }
            Directory.Delete(dir, true);

            var sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(view);
            var drawn = sfm.GetSpatialFieldPrimitives().Select(sfm.GetPrimitiveData).ToList();
            Assert.Equal(new[] { 2.0, 3.0 }, drawn.Select(d => d.Values.Single().Values.Single()).OrderBy(v => v));
            // On the linked room's floor and the linked floor's top where the link places them: their centre (10, 7.5 in the
            // link's own feet) 100 ft east.
            Assert.All(drawn, d => Assert.Equal((110.0, 7.5), (Math.Round(d.Points.Single().X, 3), Math.Round(d.Points.Single().Y, 3))));
        }

        // Window ADF Glazing Faces (WindowBelowAreaFace -> WindowBll.AddGlazingFaces) on a window of a linked model placed
        // 100 ft east and 10 ft up: the glazing (a material of the link's own) is found and its face inserted where the window
        // stands in the host, as its registered face, and the ADF below-area split (GetBelowArea) takes the working plane at
        // the window's host height.
        [Fact]
        public void ALinkedWindowsGlazingFaceIsInsertedWhereTheWindowStandsInTheHost()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            // The link's glass has an id of its own (the host has no element 33).
            File.WriteAllLines(Path.Combine(dir, "glzblock.txt"), house.Select(l => l.Replace("house.rvt", "glzblock.rvt").Replace("Material 3 ", "Material 33 ").Replace("material=3 ", "material=33 ")));
            File.WriteAllLines(Path.Combine(dir, "glzhost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room"))
                .Select(l => l.Replace("house.rvt", "glzhost.rvt")).Concat(new[] { "Link 60 file=glzblock.txt origin=100,0,10" }));
            var hostDoc = uiApp.OpenAndActivateDocument(Path.Combine(dir, "glzhost.txt")).Document;
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var winId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").Single(id => (id.NativeObject as Window).Name == "W1");
            conn.StartTransaction();
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = winId, IsFromLinkedModel = true, LinkedModelId = (winId.NativeObject as Window).LinkedModelId }, conn));
            conn.CommitTransaction();
            var window = Dal<IWindowDal>("Window").SelectAll().Single();

            conn.StartTransaction();
            new DrasaVan.BusinessLayer.WindowBll().AddGlazingFaces(window, FootToMeter(20));
            conn.CommitTransaction();
            // W1's glazing, x 6..10 ft and z 3..7 ft in the link.
            var face = new FilteredElementCollector(hostDoc).OfClass(typeof(DirectShape)).Single(e => e.Name.EndsWith("GlazingFace")).get_BoundingBox(null);
            Assert.Equal(106, face.Min.X, 3);
            Assert.Equal(13, face.Min.Z, 3);
            // Half the window lies below 15 ft in the host.
            Assert.Equal(window.Face.Area / 2, Dal<IWindowDal>("Window").GetBelowArea(window, FootToMeter(15), Point3D.Zero), 4);
        }

        // The calculation's room windows (RoomBll.GetWindows -> SelectWindows) for a room of a linked model with a rooflight
        // that keeps no room (no from/to room) and whose glass is a material of the link's own: the rooflight's glazing is
        // read in the link's document, so its upward normal finds the room below it.
        [Fact]
        public void ALinkedRoomsRooflightWithoutARoomLinkIsFoundByItsGlazing()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "rlblock.txt"), house.Where(l => !l.StartsWith("Window")).Select(l => l.Replace("house.rvt", "rlblock.rvt").Replace("Material 3 ", "Material 33 "))
                .Concat(new[] { "Window 42 level=1 family=\"Rooflight\" type=\"1200x1200\" box=8,6,9,12,10,9.2 material=33 mark=R1" }));
            File.WriteAllLines(Path.Combine(dir, "rlhost.txt"), house.Where(l => !l.StartsWith("Window") && !l.StartsWith("Room"))
                .Select(l => l.Replace("house.rvt", "rlhost.rvt")).Concat(new[] { "Link 60 file=rlblock.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "rlhost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            var roomId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").Single();
            var winId = Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Windows").Single();
            var newRoom = new Room { Id = roomId, IsFromLinkedModel = true, LinkedModelId = (roomId.NativeObject as Room).LinkedModelId };
            newRoom.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(newRoom, conn));
            Assert.True(Dal<IWindowDal>("Window").Insert(new Window { Id = winId, BuildingName = newRoom.BuildingName, IsFromLinkedModel = true, LinkedModelId = (winId.NativeObject as Window).LinkedModelId }, conn));
            conn.CommitTransaction();
            var room = Dal<IRoomDal>("Room").SelectAll().Single();

            new DrasaVan.BusinessLayer.RoomBll().GetWindows(room);

            Assert.Equal("R1", Assert.Single(room.Windows).Name);
        }

        // The register pane's insert of the open document's room 30, with the pane's defaults.
        void InsertHouseRoom()
        {
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            conn.CommitTransaction();
        }

        // The calculation's conversion of a group holding a linked model (its elements are taken in the link's phase, read
        // from the link's own 3D view), then a room registered in the register pane: the room's ceiling is looked for in the
        // host's 3D view, so the floor above it gives its ceiling height.
        [Fact]
        public void ARoomRegisteredAfterALinkedModelsConversionTakesItsCeilingFromTheHost()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "block.txt"), new[] { "Document title=\"block.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "View 8 name=\"{3D}\" type=ThreeD active=1", "Wall 10 name=\"Block wall\" level=1 box=0,0,0,20,0.5,10 orientation=0,-1,0" });
            File.WriteAllLines(Path.Combine(dir, "host.txt"), File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Concat(new[] { "Floor 21 name=\"First floor\" level=1 poly=0,0;20,0;20,15;0,15 z=8 height=0.5 material=5", "Link 60 file=block.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "host.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            conn.StartTransaction();
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new[] { 10, 60 }.Select(i => new ID(new ElementId(i))).ToList());
            conn.CommitTransaction();
            var triDal = Dal<ITriangulateDal>("Triangulate");
            triDal.Initialize(Point3D.Zero, null, false, false, false, 0);
            // The link's wall, 100 ft east.
            Assert.Contains(triDal.Triangulate("EXISTING", null, false).Cast<LightTriangle>(), t => t.P0.X > 30);
            InsertHouseRoom();

            Assert.Equal(FootToMeter(8 - 0.001), Dal<IRoomDal>("Room").SelectAll().Single().CeilingHeight, 4);
        }

        // The model's sample point for the large-coordinate shift (GroupBll.GetModelSampleCoordinate, which the UI base takes
        // when no window is registered) in a host whose EXISTING group holds only a linked model placed 100 ft east: the
        // centre of the link's wall where the link places it (the link instance gave no box, so no point was found and the
        // run stopped).
        [Fact]
        public void AGroupHoldingOnlyALinkGivesTheModelsSamplePointInTheLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "siteblock.txt"), new[] { "Document title=\"siteblock.rvt\"", "Level 1 name=\"Level 1\" elevation=0",
                "Wall 10 name=\"Block wall\" level=1 box=0,0,0,20,0.5,10 orientation=0,-1,0" });
            File.WriteAllLines(Path.Combine(dir, "sitehost.txt"), new[] { "Document title=\"sitehost.rvt\"", "Level 1 name=\"Level 1\" elevation=0", "Link 60 file=siteblock.txt origin=100,0,0" });
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "sitehost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            conn.StartTransaction();
            new DrasaVan.BusinessLayer.GroupBll().Add("EXISTING", new List<ID> { new ID(new ElementId(60)) });
            conn.CommitTransaction();
            var point = new DrasaVan.BusinessLayer.GroupBll().GetModelSampleCoordinate();
            Directory.Delete(dir, true);

            Assert.NotNull(point);
            Assert.Equal((FootToMeter(110), FootToMeter(0.25), FootToMeter(5)), (Math.Round(point.X, 6), Math.Round(point.Y, 6), Math.Round(point.Z, 6)));
        }

        // The register pane on the host's room, then on a room of a linked model placed 100 ft east with the link's floor
        // above it 8 ft up: the linked room's ceiling is looked for in the link, where the room stands, so the floor above
        // gives its ceiling height (it was looked for in the host, or in the host's 3D view the host's room had left
        // cached, at the room's point in the link, found nothing and took the room's 9 ft height).
        [Fact]
        public void ALinkedRoomTakesItsCeilingFromItsLink()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            var house = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"));
            File.WriteAllLines(Path.Combine(dir, "ceilblock.txt"), house.Select(l => l.Replace("house.rvt", "ceilblock.rvt"))
                .Concat(new[] { "Floor 21 name=\"First floor\" level=1 poly=0,0;20,0;20,15;0,15 z=8 height=0.5 material=5" }));
            File.WriteAllLines(Path.Combine(dir, "ceilhost.txt"), house.Where(l => !l.StartsWith("Window"))
                .Select(l => l.Replace("house.rvt", "ceilhost.rvt")).Concat(new[] { "Link 60 file=ceilblock.txt origin=100,0,0" }));
            uiApp.OpenAndActivateDocument(Path.Combine(dir, "ceilhost.txt"));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.IncludeEntitiesFromLinks = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.SelectEntitiesFromLinks = true;
            new DrasaVan.BusinessLayer.EntityBll().SetLinkedModelOptions();
            conn.StartTransaction();
            foreach (var roomId in Dal<IEntityDal>("Entity").SelectEntitiesByLayer("Rooms").OrderBy(id => (id.NativeObject as Room).IsFromLinkedModel))
            {
                var room = new Room { Id = roomId, IsFromLinkedModel = (roomId.NativeObject as Room).IsFromLinkedModel, LinkedModelId = (roomId.NativeObject as Room).LinkedModelId };
                room.LoadDefaultValues();
                Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            }
            conn.CommitTransaction();

            Assert.Equal(FootToMeter(8 - 0.001), Dal<IRoomDal>("Room").SelectAll().Single(r => r.IsFromLinkedModel).CeilingHeight, 4);
        }

        // The register pane on a room raised 2 ft off its level (base offset; the plug-in adds it to the room's boundary
        // and location point, which lie on the level): the room's floor face, where its grids and working planes
        // start, is 2 ft up, and its ceiling height is taken from there to the floor 8 ft up.
        [Fact]
        public void ARoomRaisedOffItsLevelLiesAtItsBaseOffset()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Room 30") ? l + " offset=2" : l).Concat(new[] { "Floor 21 level=1 poly=0,0;20,0;20,15;0,15 z=8 height=0.5 material=5" }));
            uiApp.OpenAndActivateDocument(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            InsertHouseRoom();

            var read = Dal<IRoomDal>("Room").SelectAll().Single();
            Assert.All(read.Face.Vertecies, v => Assert.Equal(FootToMeter(2), v.Z, 6));
            Assert.Equal(FootToMeter(6 - 0.001), read.CeilingHeight, 4);
        }

        // The register pane on a room whose upper limit is Level 2 (10 ft up, limit offset 0) with nothing above it to
        // hit: its ceiling height, which the ADF's room surfaces take, is its 10 ft height (the limit offset less the base
        // offset gave 0 and the room kept the default 2.5 m).
        [Fact]
        public void ARoomBoundedByTheLevelAboveTakesItsHeightToThatLevel()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Room 30") ? l.Replace("height=9", "height=10 upper=2") : l));
            uiApp.OpenAndActivateDocument(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            InsertHouseRoom();

            Assert.Equal(FootToMeter(10), Dal<IRoomDal>("Room").SelectAll().Single().CeilingHeight, 4);
        }

        // The register pane on an L-shaped room (its notch outdoors) under an L-shaped ceiling 8 ft up: the ceiling is found
        // straight above the room's point, which lies in the room as in the host (the middle of its corners lies in the notch).
        [Fact]
        public void AnLShapedRoomTakesItsCeilingHeightFromAboveItsOwnPoint()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            const string outline = "0.5,0.5;19.5,0.5;19.5,7;7,7;7,14.5;0.5,14.5";
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Room 30") ? l.Replace("0.5,0.5;19.5,0.5;19.5,14.5;0.5,14.5", outline) : l)
                .Concat(new[] { "Ceiling 22 level=1 poly=" + outline + " z=8 height=0.5 material=5" }));
            uiApp.OpenAndActivateDocument(file);
            File.Delete(file);
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            InsertHouseRoom();

            Assert.Equal(FootToMeter(8 - 0.001), Dal<IRoomDal>("Room").SelectAll().Single().CeilingHeight, 4);
        }

        // A room whose east side is a curved wall (a half-round bay, 7 ft radius), with a 2 ft alcove in its north wall:
        // Revit bounds it by an arc, and the registered room's floor face, whose area the ADF and the reports take, holds
        // the bay, not its chord. Its calculation grid 1 ft off the walls (RevitRoomRegisterBll.CreateMeshFromRoom): Revit
        // cannot offset the outline (the alcove's back edge shrinks to nothing), so the plug-in offsets the floor face's
        // edges itself; the grid fills the bay too.
        [Fact]
        public void ARoomBoundedByAnArcKeepsItsCurvedSideInItsAreaAndGrid()
        {
            var room = RegisterHouseRoomWithAlcove(11, " arcs=1,26.5,7.5", out var revitRoom);

            // 19 x 14 ft, the alcove and the half round (the chord would leave out about 77 square feet).
            Assert.Equal(revitRoom.Area * 0.3048 * 0.3048, room.Face.Area, 3);
            var mesh = Dal<IRoomDal>("Room").CreateMeshByID(room, 0.5, conn, Point3D.Zero, false, FootToMeter(1), false).Single();
            // The bay reaches 7 ft east of the line x = 19.5 ft, its offset 6 ft: grid points past x = 24 ft (none by the chord).
            Assert.Contains(mesh.Vertices, v => v.Point.X > FootToMeter(24));
        }

        // An alcove narrower than twice the offset (1.5 ft for 1 ft off the walls): Revit cannot offset the outline (the
        // alcove's sides cross), so the plug-in offsets the floor face itself and the alcove drops out: the grid's area is
        // the 17 x 12 ft inner rectangle, 204 sq ft (18.9522 m2), not less a 0.5 x 1 ft lobe turned back.
        [Fact]
        public void ARoomWithAnAlcoveNarrowerThanTwiceTheOffsetGridsItsInnerRectangle()
        {
            var room = RegisterHouseRoomWithAlcove(10.5, "", out _);
            var mesh = Dal<IRoomDal>("Room").CreateMeshByID(room, 0.5, conn, Point3D.Zero, false, FootToMeter(1), false).Single();
            Assert.Equal(17 * 12 * 0.3048 * 0.3048, mesh.SurfaceArea, 3);
        }

        /// <summary>The sample house with a 1 ft deep alcove from x = 9 ft to alcoveEnd in its room's north wall, registered.</summary>
        Room RegisterHouseRoomWithAlcove(double alcoveEnd, string roomKeys, out Autodesk.Revit.DB.Architecture.Room revitRoom)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var file = Path.Combine(Directory.CreateDirectory(dir).FullName, "alcove.txt");
            var alcove = FormattableString.Invariant($"19.5,14.5;{alcoveEnd},14.5;{alcoveEnd},15.5;9,15.5;9,14.5;0.5,14.5");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "house.txt"))
                .Select(l => l.StartsWith("Room 30") ? l.Replace("19.5,14.5;0.5,14.5", alcove) + roomKeys : l));
            revitRoom = (Autodesk.Revit.DB.Architecture.Room)uiApp.OpenAndActivateDocument(file).Document.GetElement(new ElementId(30));
            Dal<IDALBase>("Entity").SetApplicationObject(new ExternalCommandData(uiApp));
            var room = new Room { Id = new ID(new ElementId(30)) };
            room.LoadDefaultValues();
            conn.StartTransaction();
            Assert.True(Dal<IRoomDal>("Room").Insert(room, conn));
            conn.CommitTransaction();
            Directory.Delete(dir, true);
            return Dal<IRoomDal>("Room").SelectAll().Single();
        }

        // Result images as the amenity and facade writers write them (RoomBll.InsertResultImage: the faces first, then each
        // face's texture): each face's material takes the Default material's appearance asset duplicated, so each keeps
        // its own image; the duplicates shared the bitmap connected to the diffuse slot, so every face showed the last image.
        [Fact]
        public void EachResultFaceKeepsItsOwnResultImage()
        {
            var bll = new DrasaVan.BusinessLayer.RoomBll();
            var faces = new[] { 0.0, 5.0 }.Select(x => new DrasaVan.DataAccessLayer.Framework.Face(new List<Point3D> { new Point3D(x, -20, 0), new Point3D(x + 2, -20, 0), new Point3D(x + 2, -20, 2), new Point3D(x, -20, 2) })
                { Normal = new Vector(0, -1, 0) }).ToList();
            var images = new[] { "/tmp/facade_a.png", "/tmp/facade_b.png" };
            conn.StartTransaction();
            for (int i = 0; i < 2; i++) faces[i].Id = bll.InsertResultImage(faces[i], null, images[i]);
            conn.CommitTransaction();
            conn.StartTransaction();
            for (int i = 0; i < 2; i++) Assert.NotNull(bll.InsertResultImage(faces[i], faces[i].CoordinateSystem, images[i]));
            conn.CommitTransaction();

            foreach (var image in images)
            {
                var material = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Material)).Cast<Autodesk.Revit.DB.Material>().Single(m => m.Name == Path.GetFileNameWithoutExtension(image));
                var diffuse = (doc.GetElement(material.AppearanceAssetId) as AppearanceAssetElement).GetRenderingAsset().FindByName("generic_diffuse");
                Assert.Equal(image, ((Autodesk.Revit.DB.Visual.AssetPropertyString)((Autodesk.Revit.DB.Visual.Asset)diffuse.GetConnectedProperty(0)).FindByName("unifiedbitmap_Bitmap")).Value);
            }
        }

        [Theory]
        [InlineData("2020")]
        [InlineData("2024")]
        public void EachReleaseHandlerMapsEntityDataAsItsCallersExpect(string release)
        {
            RevitHandlerMain handler = release == "2020" ? (RevitHandlerMain)new RevitHandlerV20(release, "") : new global::RevitVersionHandler.RevitHandlerV22(release, "");
            var builder = new SchemaBuilder(Guid.NewGuid());
            builder.SetSchemaName("T" + release);
            handler.SetFieldBuilderAsCustomType(builder.AddMapField("DoubleMap", typeof(string), typeof(double)));
            builder.AddMapField("IntMap", typeof(string), typeof(int));
            var entity = new Entity(builder.Finish());

            handler.SetEntityDoubleMap(entity, new Dictionary<string, double> { { "a", 1.5 } });
            handler.SetIdMap("IntMap", entity, new Dictionary<string, object> { { "int", 7 }, { "long", 8L } });

            Assert.Equal(1.5, handler.GetEntityDoubleMap(entity)["a"]);
            Assert.Equal(new[] { "int" }, handler.GetIdMap("IntMap", entity).Keys);
            Assert.Null(handler.GetIdMap("Missing", entity));
            Assert.Equal(ElementId.InvalidElementId, handler.CreateElementId("12"));
            Assert.Equal(12, handler.GetElementIdAsLongValue(handler.CreateElementId(12L)));
        }

        // Facade registration (FacadeBll.CreateMeshes, as the register pane's Facade tab calls it) with orientations ticked
        // to ignore: they mean what Vector.Ignore says, as in AutoCAD - Lower drops a face looking up (the south wall's top),
        // Upper one looking down; the wall's top was read as "Top", so Lower kept it and meshed it. A mesh kept carries the
        // highlight material its face is painted with, by which the pane keeps the pick (RegisterFacadeRevitVM.GetNativebject)
        // and GetIDsFromMesh paints it again (with none, every pick was dropped and nothing saved).
        [Fact]
        public void FacadeMeshesSkipTheOrientationsTickedToIgnoreAsInAutoCad()
        {
            var wall = doc.GetElement(new ElementId(10));
            var faces = wall.get_Geometry(new Options()).OfType<Solid>().SelectMany(s => s.Faces.Cast<Autodesk.Revit.DB.Face>()).ToList();
            ID FaceId(Func<XYZ, bool> normal) => new ID(new ElementId(10)) { NativeObject = faces.First(f => normal(f.ComputeNormal(UV.Zero))) };
            var bll = new DrasaVan.BusinessLayer.FacadeBll();

            conn.StartTransaction();
            var topKept = bll.CreateMeshes(new[] { FaceId(n => n.Z > 0.9) }, 0.05, System.Drawing.Color.Empty, new List<FaceType> { FaceType.Upper }, conn);
            var top = bll.CreateMeshes(new[] { FaceId(n => n.Z > 0.9) }, 0.05, System.Drawing.Color.Empty, new List<FaceType> { FaceType.Lower }, conn);
            var side = bll.CreateMeshes(new[] { FaceId(n => n.Y < -0.9) }, 0.05, System.Drawing.Color.Red, new List<FaceType> { FaceType.Lower }, conn);
            conn.CommitTransaction();

            Assert.NotEmpty(Assert.Single(topKept).Vertices);
            Assert.Empty(top);
            Assert.NotEmpty(Assert.Single(side).Vertices);
            var material = doc.GetElement((ElementId)Assert.IsType<ID>(side[0].MaterialId).SessionId) as Autodesk.Revit.DB.Material;
            Assert.Equal("SELLARIO_Facade_Red_Material", material?.Name);
        }
    }
}
