using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DravoVan.Integrator.RadianceInterface;
using static BridaNex.Helper;

namespace DravoVan.Tests
{
    /// <summary>
    /// The host's part: the installation folder CalculationFactory loads DravoVan.exe from, the
    /// Radiance stand-in on PATH, and a small model as the plug-ins convert it (a window at the
    /// origin facing +Y, an obstruction block 10 m away, 100 m long).
    /// </summary>
    public static class Scene
    {
        public static readonly string Job = Path.Combine(Path.GetTempPath(), "dravovan-tests");

        static Scene()
        {
            // A user profile of its own (Mono reads XDG_CONFIG_HOME on each call): the climate engines run
            // epw2wea and gendaymtx through scripts of one name in the profile's Climate Files folder, which
            // the other test projects running side by side in the same HOME rewrite for their own files.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Job, "config"));
            // For AutoCAD the installation folder is $ProgramFiles/Autodesk/ApplicationPlugins/
            // Brirolia.bundle/Contents: a link there to the test output (where DravoVan.exe is).
            var bundle = Path.Combine(Job, "ProgramFiles", "Autodesk", "ApplicationPlugins", "Brirolia.bundle");
            Directory.CreateDirectory(bundle);
            Process.Start("ln", $"-sfn \"{AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')}\" \"{Path.Combine(bundle, "Contents")}\"").WaitForExit();
            Environment.SetEnvironmentVariable("ProgramFiles", Path.Combine(Job, "ProgramFiles"));
            var radiance = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs"));
            Environment.SetEnvironmentVariable("PATH", radiance + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("RADIANCE_BIN", radiance);
            // GenCumulativeSky is looked for in the product's temp folder.
            Directory.CreateDirectory(GetTempFolder());
            Process.Start("ln", $"-sf \"{Path.Combine(radiance, "GenCumulativeSky")}\" \"{Path.Combine(GetTempFolder(), "GenCumulativeSky")}\"").WaitForExit();
            // The installer puts the settings templates in the shared settings folder; the drawing is
            // open in the host, so the settings load through its data layer.
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(Job, "ProgramData"));
            var lists = Path.Combine(GetConfigGlobalFolder(), "Model Lists");
            Directory.CreateDirectory(lists);
            foreach (var f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", "Model Lists")))
                File.Copy(f, Path.Combine(lists, Path.GetFileName(f)), true);
            File.WriteAllText(Path.Combine(Job, "Model.txt"), "Layer 0\n");
            Application.DocumentManager.Open(Path.Combine(Job, "Model.txt"));
        }

        /// <summary>Loads a model of the ground and an obstruction block of the given height for each group
        /// (and what <paramref name="more"/> adds to the mesh and its triangles), converted into the job folder (Job by default).</summary>
        public static void Load(double existingHeight, double proposedHeight, Action<LightMesh, List<LEntity>> more = null, string job = null)
        {
            foreach (var (gr, h) in new[] { (GROUPS.EXISTING, existingHeight), (GROUPS.PROPOSED, proposedHeight) })
            {
                var mesh = new LightMesh();
                mesh.Materials.Add(0, new Diffuse(new LightVector(0.2)));
                for (int i = 0; i < 8; i++)
                    mesh.Vertices.Add(new LightVector(i % 4 == 0 || i % 4 == 3 ? -50 : 50, i % 4 < 2 ? 10 : 11, i < 4 ? 0 : h));
                // The ground in front of the block, under the room.
                foreach (var (x, y) in new[] { (-50, -10), (50, -10), (50, 10), (-50, 10) })
                    mesh.Vertices.Add(new LightVector(x, y, 0));
                var tris = new List<LEntity>();
                var f = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 2, 3, 7, 2, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5, 8, 9, 10, 8, 10, 11 };
                for (int i = 0; i < f.Length; i += 3)
                    tris.Add(new LightTriangle(f[i], f[i + 1], f[i + 2], mesh));
                more?.Invoke(mesh, tris);
                var grid = AccelerateBll.CreateModelGrid(null, new Dictionary<string, List<LEntity>> { { gr.ToString().ToLower(), tris } }, gr, null);
                // The Radiance model (the accelerator creator CreateModelGrid runs in the plug-in), with
                // the sky the converter gives it: the project's daylight factor sky.
                var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
                new RadOctreeAcceleraterCreater().Create(tris, grid.BoundingBox, new ModelDetails(job ?? Job, gr)
                    { TregenzaSkySubDivision = project.ClimateDaylighting.TregenzaSkySubDivision, Skytype = project.DaylightFactorSkyType }, -1);
                AccelerateBll.AssignSceneToCalculationObj(grid, gr, 0.2);
            }
        }

        /// <summary>A window 1 m wide, 1.5 m high, on a vertical wall (through y = wallY), facing the direction (x, y), its centre moved along the wall by shift (to its left seen from outside).</summary>
        public static Window Window(double x = 0, double y = 1, double width = 1, double shift = 0, double wallY = 0)
        {
            var n = new Vector(x, y, 0);
            var side = new Vector(y, -x, 0);
            var pts = new List<Point3D>();
            foreach (var (s, z) in new[] { (-0.5, 1.0), (0.5, 1.0), (0.5, 2.5), (-0.5, 2.5) })
                pts.Add(new Point3D(side.X * (s * width + shift), side.Y * (s * width + shift) + wallY, z));
            // The data layer lays the minimum box corners out as bottom-left, top-left, top-right, bottom-right.
            var w = new Window { Face = new Face(pts) { BoundingBoxMin = new BoundingBox(new List<Point3D> { pts[0], pts[3], pts[2], pts[1] }) } };
            w.LoadDefaultValues();
            w.Face.Normal = n;
            w.Area = width * 1.5;
            w.SkyComponents = new double[8];
            w.CalcCalculationPoint();
            return w;
        }
    
        /// <summary>A 1 m square roof light 3 m up over (0, -1.5), facing up.</summary>
        public static Window RoofLight()
        {
            var pts = new List<Point3D> { new Point3D(-0.5, -2, 3), new Point3D(0.5, -2, 3), new Point3D(0.5, -1, 3), new Point3D(-0.5, -1, 3) };
            var roof = new Window { Face = new Face(pts) { BoundingBoxMin = new BoundingBox(new List<Point3D> { pts[0], pts[3], pts[2], pts[1] }) } };
            roof.LoadDefaultValues();
            roof.Face.Normal = new Vector(0, 0, 1);
            roof.CalcCalculationPoint();
            return roof;
        }

        /// <summary>A 3 x 4 m room behind the window (y &lt; 0, turned by rotation radians about the origin), gridded at 1 m as the register command grids it.</summary>
        public static Room Room(Window w, double rotation = 0)
        {
            double c = Math.Cos(rotation), s = Math.Sin(rotation);
            var r = new Room { Face = new Face(new[] { (-1.5, -4.0), (1.5, -4.0), (1.5, 0.0), (-1.5, 0.0) }.Select(p => new Point3D(p.Item1 * c - p.Item2 * s, p.Item1 * s + p.Item2 * c, 0)).ToList()) { Normal = new Vector(0, 0, 1) } };
            r.LoadDefaultValues();
            r.FileVersion = GetFileVersion();
            r.GridSpacing = 1;
            r.Windows.Add(w);
            w.Room = r;
            var bll = new RoomBll(false);
            bll.CreateGridPoints(r);
            bll.CreateTriangles(r);
            foreach (var gp in r.PerimeterGridPoints.Concat(r.AreaGridPoints))
            {
                gp.Point.Z = 0.85;
                gp.Normal = new LightVector(0, 0, 1);
                gp.Results = new double[2];
            }
            // The result slots the data layer lays on a room it loads.
            r.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[2]);
            r.LitAreas[CalculationType.View] = new DoubleArrayWrapper(new double[21]);
            r.ContourFaces = Enumerable.Range(0, 21).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray();
            return r;
        }
    
        /// <summary>Runs <paramref name="run"/> as the Academic product, which positions the sun itself (SunLocation.LoadSunPathDots)
        /// where the AutoCAD and Revit products ask EvdeFen's named pipe, which Mono cannot carry.</summary>
        public static void Academic(Action run)
        {
            var current = typeof(BridaNex.Helper).GetField("current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            var host = current.GetValue(null);
            current.SetValue(null, new AcademicAcad());
            try { run(); }
            finally { current.SetValue(null, host); }
        }

        /// <summary>The AutoCAD host's settings, as the Academic product.</summary>
        class AcademicAcad : BridaNex.Helper
        {
            protected override string ProviderConfigFolder => "DaylightForAutocad";
            protected override string GetDalProvider1() => "Acad";
            protected override Product GetProductName1() => Product.Academic;
            protected override string GetProductNameStr() => "Autocad";
            protected override string GetInstallationFolder1() => Path.Combine(ProgramFilesFolder, "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents");
        }

        /// <summary>A weather file at 51.5 N, set as the project's climate file: sun in the records (hours ending) first to last
        /// of each day given, by default 6 to 20 on 21 and 22 June.</summary>
        public static void Weather(params (int Month, int Day, int First, int Last)[] days)
        {
            var path = Path.Combine(Job, "DravoVille.epw");
            var lines = new List<string> { "LOCATION,DravoVille,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            foreach (var (m, d, a, b) in days.Length > 0 ? days : new[] { (6, 21, 6, 20), (6, 22, 6, 20) })
                for (int h = 1; h <= 24; h++)
                    lines.Add($"2021,{m},{d},{h},60,?,15,10,80,100000,0,0,300,{(h >= a && h <= b ? 400 : 0)},{(h >= a && h <= b ? 300 : 0)},{(h >= a && h <= b ? 150 : 0)},0,0,0,0,1,2");
            File.WriteAllLines(path, lines);
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.WeatherFilePath = path;
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.WeatherInfo = new DrasaVan.BusinessLayer.EpwImporter().Import(path);
        }
    }
}
