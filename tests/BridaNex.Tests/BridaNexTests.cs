using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BridaNex;
using Xunit;

public class BridaNexTests
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "BridaNexTests-" + Guid.NewGuid());

    static BridaNexTests()
    {
        Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Root, "ProgramData"));
        Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(Root, "ProgramFiles"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "AppData"));
    }

    public BridaNexTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

    [Fact]
    public void VersionsCompareByNumberPartByPart()
    {
        Assert.True(Helper.CompareVer("1.10.0.0", "1.9.0.0") > 0);
        Assert.True(Helper.CompareVer("1.4.0.2", "1.5.0.0") < 0);
        Assert.Equal(0, Helper.CompareVer("1.5", "1.5.0.0"));
        Assert.True(Helper.CompareVer(null, "1.2.3.0") < 0);
        Assert.True(Helper.CompareVer(Helper.GetFileVersion(), "6.0.0.8") >= 0);
    }

    [Fact]
    public void TruncateCutsAndRoundRoundsHalvesAway()
    {
        Assert.Equal(0.1234, Helper.Truncate(0.12349, 4));
        Assert.Equal(-1.9, Helper.Truncate(-1.99, 1));
        Assert.Equal(3, Helper.Round(2.5, 0));
        Assert.Equal(-0.13, Helper.Round(-0.125, 2));
        Assert.Equal(0.33, Helper.Ratio(1, 3, 2));
    }

    [Fact]
    public void HostFoldersFollowTheEnvironmentAndAutocadWithoutHost()
    {
        Assert.Equal("Acad", Helper.GetDALProvider());
        Assert.Equal(Path.Combine(Root, "ProgramFiles", "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents"), Helper.GetInstallationFolder());
        Assert.Equal(Path.Combine(Root, "ProgramData", "SELLARIO Software", "DaylightForAutocad"), Helper.GetConfigGlobalSettingsFolder());
        Assert.Equal(Path.Combine(Helper.GetConfigFolder(), "Temp Files"), Helper.GetTempFolder());
    }

    [Fact]
    public void ConfigCopyToAppDataLeavesOutLicenceFilesAndSystemFolders()
    {
        string global = Helper.GetConfigGlobalSettingsFolder();
        foreach (var file in new[] { "Config.xml", "LICENSEKEY.txt", "site.license", "TempDlls/a.dll", "Resources/r.png", "resources/r.png", "DESkey Drivers/d.sys", "Model Lists/m.txt" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(global, file)));
            File.WriteAllText(Path.Combine(global, file), file);
        }

        FileHelper.CopyConfigFilesToAppData();

        var copied = Directory.GetFiles(Helper.GetConfigFolder(), "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(Helper.GetConfigFolder().Length + 1).Replace('\\', '/')).OrderBy(f => f);
        Assert.Equal(new[] { "Config.xml", "Model Lists/m.txt", "resources/r.png" }, copied);
    }

    [Fact]
    public void NamesSortByTheNumbersTheyHold()
    {
        Assert.Equal(new[] { "Room 2", "Room 10", "room 11" }, Helper.SortByAlphaNumericRule(new[] { "Room 10", "room 11", "Room 2" }));
        Assert.Equal(12, Helper.ExtractNumber("Level 12A"));

        // The register panes (RegisterWindowAcad/RegisterRoomAcad, WPF) sort the floor's names in place and take the
        // number after the last one as the next reference, as ModelRgstBll does with List.Sort(AlphaNumericComparer).
        var floorNames = new List<string> { "W9", "W10", "W2" };
        floorNames.SortByAlphaNumericRule();
        Assert.Equal(11, Helper.ExtractNumber(floorNames.Last()) + 1);
    }

    [Fact]
    public void WindowOrientationIsTheBearingFromNorthTheReportsPrint()
    {
        // The Part O CSV and the default report print a window's orientation as "90° E" (Window.British2DAngle, CardinalDirection).
        foreach (var (x, y, text, side) in new[] { (1.0, 0.0, "90°", "East"), (0.0, -1.0, "180°", "South"), (-1.0, 0.0, "270°", "West"), (0.0, 1.0, "0°", "North") })
        {
            var w = new DrasaVan.DataAccessLayer.Framework.Window { Face = new DrasaVan.DataAccessLayer.Framework.Face { Normal = new DrasaVan.DataAccessLayer.Framework.Vector(x, y, 0) } };
            Assert.Equal((text, side), (w.GetOrientationInfo(true, false, false), w.CardinalDirection));
        }
    }

    class AcadText : System.Runtime.Remoting.Proxies.RealProxy
    {
        // As AcadTextDal.ColourText: MText "{\C<AutoCAD colour index>;text}".
        public AcadText() : base(typeof(DrasaVan.DataAccessLayer.ITextDal)) { }
        public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
        {
            var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
            object ret = call.MethodName == "get_NewLine" ? "\\P" : "{\\C" + call.Args[1] + ";" + call.Args[0] + "}";
            return new System.Runtime.Remoting.Messaging.ReturnMessage(ret, null, 0, null, call);
        }
    }

    [Fact]
    public void FailedVscLabelIsColouredRedAsTheOtherResultLabels()
    {
        // SELLARIOLabel with failures shown: VSCResults colours with TextColourIndex.Red, the other results with AutoCAD index 1 (red).
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        var type = typeof(DrasaVan.BusinessLayer.Results.CalculationResults).Assembly.GetType("DrasaVan.BusinessLayer.Results.VSCResults");
        var vsc = (DrasaVan.BusinessLayer.Results.CalculationResults)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
        type.GetField("passTarget", flags).SetValue(vsc, 27d);
        typeof(DrasaVan.BusinessLayer.Results.CalculationResults).GetField("textDal", flags).SetValue(vsc, new AcadText().GetTransparentProxy());
        var w = new DrasaVan.DataAccessLayer.Framework.Window { SkyComponents = new double[] { 20, 20, -1, -1, -1, -1, -1, -1 } };
        Assert.Equal("{\\C1;VSC: 20.00\\P}", vsc.GetResultLabel(w, new DrasaVan.DataAccessLayer.Framework.LabelDetails { existing = true, showFailures = true }));
    }

    [Fact]
    public void ShadowRenderColoursTheWindowsOfTheConvertedProposedGroup()
    {
        // SELLARIOConvert numbers a group's window materials from (group + 1) x 100000 (AcadTriangulateDal); the shadow render
        // with a fixed colour for the proposed group recolours the materials from 300000 (RenderShadow.RenderImage).
        var file = Path.Combine(Root, Guid.NewGuid() + ".txt");
        Directory.CreateDirectory(Root);
        File.WriteAllLines(file, new[] { "Polyline Windows closed 0,0,1 2,0,1 2,0,2 0,0,2", "Solid3d Massing box 10,10,0 14,13,6" });
        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CloseAll();
        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(file);
        T Dal<T>(string type) => (T)DrasaVan.DataAccessLayer.DataLayerFactory.CreateDalInstance(type);
        var ids = Dal<DrasaVan.DataAccessLayer.IEntityDal>("Entity").SelectAllEntities();
        Dal<DrasaVan.DataAccessLayer.IEntityDal>("Entity").CreateLayer("Registered_Windows", System.Drawing.Color.Blue, false, false, false, false, null);
        Assert.True(Dal<DrasaVan.DataAccessLayer.IWindowDal>("Window").Insert(new DrasaVan.DataAccessLayer.Framework.Window { Face = Dal<DrasaVan.DataAccessLayer.IEntityDal>("Entity").SelectFaceBy(ids[0], null), BuildingName = "B1", FloorName = "F1", Name = "W1" }, null));
        Dal<DrasaVan.DataAccessLayer.IGroupDal>("Group").Insert(Helper.GROUPS.PROPOSED.ToString(), new List<DrasaVan.DataAccessLayer.Framework.ID> { ids[1], ids[0] }, true);
        var tri = Dal<DrasaVan.DataAccessLayer.ITriangulateDal>("Triangulate");
        tri.Initialize(DrasaVan.DataAccessLayer.Framework.Point3D.Zero, null, false, false, false, 0);
        var tris = tri.Triangulate(Helper.GROUPS.PROPOSED.ToString(), null, true);
        Assert.Equal(2, tris.Count(t => t.MaterialIndex == 300001)); // PROPOSED is 2: its first window is (2 + 1) x 100000 + 1

        var shadow = (ZENVELOR.Client.RenderShadow)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ZENVELOR.Client.RenderShadow));
        shadow.ApplyProposedColor(tris.ToArray(), 300000);
        Assert.All(tris, t => Assert.Equal(400001, t.MaterialIndex)); // the block's twelve triangles and the window's two
    }

    [Fact]
    public void AmenityDrawnClockwiseGetsItsGrid()
    {
        // SELLARIORegister's amenity pane (RegisterAmenityAcad) hands the polyline's face to the AutoCAD amenity register as
        // the drawing gives it: a garden (a trapezoid 10 wide at y 0 and 6 wide at y 5) drawn clockwise with PLINE (normal +Z,
        // whichever way the outline runs), its first corner not repeated.
        var file = Path.Combine(Root, Guid.NewGuid() + ".txt");
        Directory.CreateDirectory(Root);
        File.WriteAllLines(file, new string[0]);
        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CloseAll();
        var db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(file).Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var ms = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetBlockModelSpaceId(db), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
            var garden = new Autodesk.AutoCAD.DatabaseServices.Polyline { Layer = "Gardens", Closed = true };
            foreach (var (x, y) in new[] { (26.0, 5.0), (30.0, 0.0), (20.0, 0.0), (20.0, 5.0) })
                garden.AddVertexAt(garden.NumberOfVertices, new Autodesk.AutoCAD.Geometry.Point2d(x, y), 0, 0, 0);
            ms.AppendEntity(garden);
            tr.AddNewlyCreatedDBObject(garden, true);
            tr.Commit();
        }
        var entityBll = new DrasaVan.BusinessLayer.EntityBll();
        var face = entityBll.GetFaceBy(entityBll.GetAllEntities()[0]);
        var amenity = new DrasaVan.DataAccessLayer.Framework.Amenity { Name = "A1", FloorName = "F1", BuildingName = "B1", Face = face, GridSpacing = 1 };
        Assert.True(DrasaVan.BusinessLayer.RegisterBlls.AmenityRegisterBll.GetInstance().Add(amenity, DrasaVan.DataAccessLayer.Framework.Point3D.Zero, false));
        // The register lays the grid out along the first edge; every point lies within the outline (y 0..5, x left of 30 - 0.8 y).
        Assert.All(amenity.AreaGridPoints, gp => Assert.True(gp.Point.Y < 5 && gp.Point.X < 30 - 0.8 * gp.Point.Y));
    }

    [Fact]
    public void NewProjectCalculatesWithTheCpuMethodTheApplicationSettingsSave()
    {
        // SELLARIOSettings' application tab saves its CPU entry as RenderingMethod.Radiance (and its GPU entry, the one
        // that shows the TDR delay, as GpuCalculationMethod); a new drawing's project takes the saved method
        // (ProjectDetails.LoadConvertOptions), and the calculation service looks for the CPU grid file when it is Standard.
        var file = Path.Combine(Root, Guid.NewGuid() + ".txt");
        Directory.CreateDirectory(Root);
        File.WriteAllLines(file, new string[0]);
        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CloseAll();
        Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(file);
        DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.RenderingMethod = Helper.RenderingMethod.Radiance;
        DrasaVan.BusinessLayer.Settings.ProjectDetails.Load();
        Assert.Equal(Helper.RenderingMethod.Standard, DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.RenderingMethod);
    }

    [Fact]
    public void BinaryFileOfProjectObjectsReadsBackAndAFileOfOtherTypesDoesNot()
    {
        // The files of older releases that DeSerializeX reads through BinaryFormatterHelper hold the project's own
        // objects (a room's state with its windows, a group's model details); a file holding another type is not read.
        Directory.CreateDirectory(Root);
        var room = new DrasaVan.DataAccessLayer.Framework.Room { Name = "R1", Windows = new List<DrasaVan.DataAccessLayer.Framework.Window> { new DrasaVan.DataAccessLayer.Framework.Window { Name = "W1" } },
            WorkingPlaneHeights = new Dictionary<Helper.CalculationType, double> { { Helper.CalculationType.DF, 0.85 } } };
        var model = new DrasaVan.DataAccessLayer.Framework.ModelDetails(Root, Helper.GROUPS.EXISTING) { Color = System.Drawing.Color.Red };
        string roomFile = Path.Combine(Root, "R1.STATE"), modelFile = Path.Combine(Root, "EXISTING.MDS"), listFile = Path.Combine(Root, "list.bin");
        SerializationHelper.BinaryFormatterHelper.Serialize(room, roomFile);
        SerializationHelper.BinaryFormatterHelper.Serialize(model, modelFile);
        SerializationHelper.BinaryFormatterHelper.Serialize(new System.Collections.ArrayList { "R1" }, listFile);

        var roomBack = (DrasaVan.DataAccessLayer.Framework.Room)SerializationHelper.BinaryFormatterHelper.DeSerialize(roomFile);
        Assert.Equal(("W1", 0.85), (roomBack.Windows[0].Name, roomBack.WorkingPlaneHeights[Helper.CalculationType.DF]));
        Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((DrasaVan.DataAccessLayer.Framework.ModelDetails)SerializationHelper.BinaryFormatterHelper.DeSerialize(modelFile)).Color.ToArgb());
        Assert.Null(SerializationHelper.BinaryFormatterHelper.DeSerialize(listFile));
    }
}
