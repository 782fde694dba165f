using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace DravoVan.Tests
{
    /// <summary>Each engine created through CalculationFactory, as the plug-ins call it, on the Scene model.</summary>
    public class CalculationTests
    {
        public CalculationTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

        static readonly List<GROUPS> Both = new List<GROUPS> { GROUPS.EXISTING, GROUPS.PROPOSED };

        static CalculationBll Create(CalculationType type, Regulations reg = Regulations.BRE)
        {
            _ = Scene.Job;
            var calc = CalculationFactory.CreateCalculation(RenderingMethod.CPU, type, reg, 90, 90, RaytracingMethod.Radiance);
            calc.JobFolder = Scene.Job;
            return calc;
        }

        [Fact]
        public void Factory_CreatesEveryCpuEngineFromDravoVanExe()
        {
            // The climate engines take the regulation whose post-process class exists.
            foreach (var (t, reg) in new[] { (CalculationType.SHADOW, Regulations.BRE), (CalculationType.PointInTime, Regulations.BRE),
                (CalculationType.SUNPATH, Regulations.BRE), (CalculationType.VIEWCONTRIBUTION, Regulations.BRE), (CalculationType.SolarRadiation, Regulations.BRE),
                (CalculationType.AMENITY, Regulations.BRE), (CalculationType.Daylight, Regulations.BRE), (CalculationType.SUNATPOINT, Regulations.BRE),
                (CalculationType.DEWPOINT, Regulations.BRE), (CalculationType.APSH, Regulations.BRE), (CalculationType.DaylightFactor, Regulations.BRE),
                (CalculationType.SDA, Regulations.LEED), (CalculationType.DI, Regulations.BREEAM), (CalculationType.UDI, Regulations.EFA),
                (CalculationType.ASE, Regulations.LEED), (CalculationType.SGA, Regulations.EN17037),
                // the names the plug-ins' calculation tasks pass
                (CalculationType.VSC, Regulations.BRE), (CalculationType.ADF, Regulations.BRE), (CalculationType.ROL, Regulations.BRE),
                (CalculationType.DD, Regulations.BRE), (CalculationType.DF, Regulations.BRE), (CalculationType.View, Regulations.BRE),
                (CalculationType.CostFunction, Regulations.CostFunction) /* HrSC's sky component */ })
            {
                var calc = Create(t, reg);
                Assert.Equal("DravoVan", calc.GetType().Assembly.GetName().Name);
                Assert.Equal(t, calc.CalcType);
            }
        }

        [Fact]
        public void SkyComponent_FallsWhenTheObstructionRises()
        {
            Scene.Load(2, 12);
            var w = Scene.Window();
            Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both);
            Assert.InRange(w.SkyComponents[0], 30, 40);
            Assert.InRange(w.SkyComponents[1], 1, w.SkyComponents[0] - 10);
            // The ADF engine takes the sky component of each window of the room.
            Create(CalculationType.ADF).CalcRooms(new List<Room> { Scene.Room(w) }, Both);
            Assert.Equal(new[] { w.SkyComponents[0], w.SkyComponents[1] }, new[] { w.SkyComponents[6], w.SkyComponents[7] });
            // Cut by a working plane 1.5 m up (split-window ADF), the part below (centre 1.25 m up) has its existing and
            // proposed sky in slots 4 and 5, the part above (2 m) in 6 and 7: by hand 37.92, 14.26, 39.62 and 15.45.
            new WindowBll().GetBelowUpperCenter(w, 1.5);
            Create(CalculationType.ADF).CalcRooms(new List<Room> { Scene.Room(w) }, Both);
            Assert.All(new[] { 37.92, 14.26, 39.62, 15.45 }.Zip(w.SkyComponents.Skip(4), (h, sc) => sc - h), d => Assert.InRange(d, -1, 1));
        }

        [Fact]
        public void SkyComponent_FastModeDrawsTheProposedObstructionBlue()
        {
            // Without shading the obstruction is drawn in one colour per group: existing green, proposed blue.
            Scene.Load(2, 12);
            var calc = Create(CalculationType.VSC);
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            section.ShadingForRaycasting = false;
            try { calc.CalcWindows(new List<Window> { Scene.Window() }, Both); }
            finally { section.ShadingForRaycasting = true; }
            Assert.Contains(System.Drawing.Color.Blue.ToArgb(), calc.Raytracer.Data);
        }

        [Fact]
        public void RoofLight_AnAdfRunForOneGroupKeepsTheOtherGroupsStoredValueAndAVscRunAddsEachGroupsHalves()
        {
            // A roof light (horizontal, 3 m up) is traced facing +Y and -Y and the halves summed;
            // a task for the proposed group only must leave the existing slot the drawing stored.
            Scene.Load(2, 12);
            var roof = Scene.RoofLight();
            roof.SkyComponents = new double[] { -1, -1, -1, -1, -1, -1, 5, -1 };
            var room = Scene.Room(roof);
            Create(CalculationType.ADF).CalcRooms(new List<Room> { room }, new List<GROUPS> { GROUPS.PROPOSED });
            Assert.Equal(5, roof.SkyComponents[6]);
            // Proposed 50 (facing -Y, open) + 42.24 (facing +Y, the 12 m block stands 9 m above the roof light 11.5 m out).
            Assert.InRange(roof.SkyComponents[7] - 92.24, -1, 1);
            // So must a VSC task (slots 0 and 1); one of both groups adds each group's two halves in its own slot: existing
            // 50 + 50 (open sky), proposed 92.24.
            roof.SkyComponents[0] = 5;
            Create(CalculationType.VSC).CalcWindows(new List<Window> { roof }, new List<GROUPS> { GROUPS.PROPOSED });
            Assert.Equal(5, roof.SkyComponents[0]);
            Create(CalculationType.VSC).CalcWindows(new List<Window> { roof }, Both);
            Assert.InRange(roof.SkyComponents[0] - 100, -1, 1);
            Assert.InRange(roof.SkyComponents[1] - 92.24, -1, 1);
        }

        [Fact]
        public void RoofLight_AdfDiagramsAreHeadedAsHorizontalSkyComponents()
        {
            // The roof light's North diagram: its header names the horizontal sky component ("ADF HSC"), not "ADF VSC"
            // (compared where the two headers differ, laid out by the product's own header and combine steps).
            Scene.Load(2, 12);
            var roof = Scene.RoofLight();
            roof.SkyComponents = new double[8];
            var calc = CalculationFactory.CreateCalculation(RenderingMethod.CPU, CalculationType.ADF, Regulations.BRE, 400, 320, RaytracingMethod.Radiance);
            calc.JobFolder = Scene.Job;
            calc.CalcRooms(new List<Room> { Scene.Room(roof) }, Both);
            var header = new ImageHelper(400, 320);
            header.LoadHeader(true);
            System.Drawing.Bitmap Expected(string type) => ImageHelper.Combine(new List<System.Drawing.Bitmap> { new System.Drawing.Bitmap(400, 320), header.DrawHeader(calc.ModelName, roof.UniqueId, "", "", type) });
            using (var hsc = Expected("ADF HSC"))
            using (var vsc = Expected("ADF VSC"))
            using (var saved = new System.Drawing.Bitmap(Path.Combine(Scene.Job, "BriroliaDiagrams", "ADF", roof.GetBriroliaImageNames(CalculationType.ADF)[0] + ".Png")))
            {
                var differ = Enumerable.Range(0, hsc.Width * hsc.Height).Where(i => hsc.GetPixel(i % hsc.Width, i / hsc.Width) != vsc.GetPixel(i % hsc.Width, i / hsc.Width)).ToList();
                Assert.NotEmpty(differ);
                Assert.All(differ, i => Assert.Equal(hsc.GetPixel(i % hsc.Width, i / hsc.Width), saved.GetPixel(i % hsc.Width, i / hsc.Width)));
            }
        }

        [Fact]
        public void Apsh_FewerHoursWhenTheWindowTurnsNorthOrTheBlockRises()
        {
            // A fin 30 m high 1 m east of the windows, 6 m out on their north side; run with sky diagrams (the default) and without.
            Scene.Load(2, 12, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (y, z) in new[] { (0.0, 0.0), (6.0, 0.0), (6.0, 30.0), (0.0, 30.0) })
                    m.Vertices.Add(new LightVector(1, y, z));
                t.Add(new LightTriangle(n, n + 1, n + 2, m));
                t.Add(new LightTriangle(n, n + 2, n + 3, m));
            });
            Scene.Weather();
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ApshWeatherData = true;
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            foreach (var image in new[] { true, false })
            {
                section.CreateAPSHImage = image;
                var (south, north, roof) = (Scene.Window(0, -1), Scene.Window(), Scene.RoofLight());
                try { Create(CalculationType.APSH).CalcWindows(new List<Window> { south, north, roof }, Both); }
                finally { section.CreateAPSHImage = true; }
                // The roof light 3 m up (traced facing north and south, the halves added) has all 15 past the fin and over the
                // 2 m block; the 12 m block hides 5:30, 18:30 and 19:30 (10.8, 11.2 and 5.1 m up where they reach its face): 12, 80 %.
                Assert.Equal((100, 80), (roof.SunlightSummerExisting, roof.SunlightSummerProposed));
                Assert.InRange(north.SunlightSummerExisting, 1, south.SunlightSummerExisting - 1);
                // The sun stands at 5:30 to 19:30 on 21 and 22 June at 51.5 N, 15 positions a day. The north window faces
                // those north of east and west: 5:30 and 6:30 (111 and 100 degrees east of south), behind the fin, and 17:30,
                // 18:30 and 19:30 (99, 110 and 121 degrees west, 23, 14 and 6 degrees up): 3 of 15, 20 %. The 12 m block
                // 10 m to the north hides the two lowest (8.9 and 3.6 m up where they reach its face): 1 of 15.
                Assert.Equal(20, north.SunlightSummerExisting, 3);
                Assert.Equal(100 / 15.0, north.SunlightSummerProposed, 3);
            }
        }

        [Fact]
        public void Apsh_WithoutDiagramsARoomKeepsTheSunItsClearWindowSees()
        {
            // Without sky diagrams (a setting; sloped windows always) a room's sun hours are the sun
            // dots any of its windows sees; one seen in full through a clear window stays in full when
            // the next window sees it through a tree that lets half through.
            Scene.Load(2, 12, (m, t) =>
            {
                m.Materials.Add(1, new DrasaVan.DataAccessLayer.Framework.Materials.TransTree(new LightVector(0.2), 0.5));
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (2.0, 0.0), (6.0, 0.0), (6.0, 6.0), (2.0, 6.0) })
                    m.Vertices.Add(new LightVector(x, -1.5, z));
                t.Add(new LightTriangle(n, n + 1, n + 2, m) { MaterialIndex = 1 });
                t.Add(new LightTriangle(n, n + 2, n + 3, m) { MaterialIndex = 1 });
            });
            Scene.Weather();
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ApshWeatherData = true;
            var (clear, treed) = (Scene.Window(0, -1), Scene.Window(0, -1, 1, -4));
            var room = Scene.Room(clear);
            room.Windows.Add(treed);
            (room.SunlightSummer, room.SunlightWinter) = (new float[2], new float[2]);
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            section.CreateAPSHImage = false;
            try { Create(CalculationType.APSH).CalcRooms(new List<Room> { room }, Both); }
            finally { section.CreateAPSHImage = true; }
            Assert.InRange(treed.SunlightSummerExisting, 1, clear.SunlightSummerExisting - 1);
            Assert.InRange(room.SunlightSummer[0], clear.SunlightSummerExisting, 100);
        }

        [Fact]
        public void AmenityAndShadow_CountTheAfternoonSunTheBlocksEastEndHidesOnlyWhenRaised()
        {
            // A 2 m square amenity 5 to 7 m north of the block, its east edge over the block's end (x 50). At 51.5 N, 0 E, GMT,
            // on 21 March 13:00-14:59 the sun stands 16 to 50 degrees west of south, 37 to 27 up: from each point its ray meets
            // the block's north face 1.5 to 8.2 m further west, 3.9 to 5.5 m up (a profile angle of 38 degrees), over the
            // 2 m block and into the 12 m one: 120 minutes of sun existing, none proposed (the shadow engine counts the
            // minutes blocked). A sun as far east of south would pass the block's end from the east edge.
            Scene.Load(2, 12);
            Scene.Weather();
            var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            project.ApshWeatherData = true;
            foreach (var (type, minutes) in new[] { (CalculationType.AMENITY, new[] { 120.0, 0 }), (CalculationType.SHADOW, new[] { 0.0, 120 }) })
            {
                var crit = project.GetAssessmentCriteria(type, Regulations.BRE);
                crit.GetType().GetField("CalcDateMin").SetValue(crit, new DateTime(2010, 3, 21, 13, 0, 0));
                crit.GetType().GetField("CalcDateMax").SetValue(crit, new DateTime(2010, 3, 21, 14, 59, 0));
                // Gridded as the register grids it, at the height the calculation dialog's preparation (GetAmenity) sets.
                var amenity = new Amenity { Face = new Face(new[] { (48, 16), (50, 16), (50, 18), (48, 18) }.Select(p => new Point3D(p.Item1, p.Item2, 0)).ToList()) { Normal = new Vector(0, 0, 1) }, FileVersion = GetFileVersion() };
                var calc = Create(type);
                calc.BllObject = new AmenityBll();
                ((AmenityBll)calc.BllObject).CreateGridPoints(amenity);
                var points = amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints).ToList();
                points.ForEach(gp => (gp.Point.Z, gp.Results) = (amenity.CalculationHeight, new double[] { -1, -1 }));
                // With colour banding (a project setting) the engines draw no pass contour, which has no slot for SHADOW. The
                // amenity's contour counts its points on exactly 2 hours as lit ("at least two hours"): all 4 m2, then none.
                var banding = project.AmenityColorBanding;
                project.AmenityColorBanding = type == CalculationType.SHADOW;
                amenity.LitAreas[type] = new DoubleArrayWrapper(new double[3]);
                amenity.ContourFaces = Enumerable.Range(0, 20).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray();
                try { Scene.Academic(() => calc.CalcAmenities(new List<Amenity> { amenity }, Both)); }
                finally { project.AmenityColorBanding = banding; crit.LoadDefaults(); }
                Assert.All(points, gp => Assert.Equal(minutes, gp.Results));
                if (type == CalculationType.AMENITY) Assert.Equal(new[] { 4.0, 0 }, amenity.LitAreas[type].Result.Take(2).Select(a => Math.Round(a, 3)));
            }
        }

        [Fact]
        public void Shadow_CountsEveryMinuteOfAWinterDayTheSunIsUpBehindTheBlockAndNoneOfTheNight()
        {
            // At 33.9 S, 0 E, GMT on 21 June the sun is up from 07:10 to 16:53, 584 of the criterion's 1081 minutes (03:00 to
            // 21:00), rising 61 degrees east of north and 32.65 degrees up at noon, due north: from a 2 x 1 m amenity on the ground
            // 1 to 2 m south of the block each ray meets the block's south face at most 2 x tan 32.65 = 1.28 m up (3.6 m east of the
            // point at sunrise), under both blocks: 584 minutes of shadow on every point, existing and proposed, 132 of them under
            // 11.5 degrees (07:10-08:15, 15:48-16:53). The 497 night minutes are no shadow, though their rays meet the ground.
            Scene.Load(2, 12);
            Scene.Weather();
            var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            var (site, banding) = (project.WeatherInfo.LocationInfo, project.AmenityColorBanding);
            var at = site;
            at.Latitude = -33.9;
            (project.WeatherInfo.LocationInfo, project.ApshWeatherData, project.AmenityColorBanding) = (at, true, true);
            var crit = project.GetAssessmentCriteria(CalculationType.SHADOW, Regulations.BRE);
            crit.GetType().GetField("CalcDateMin").SetValue(crit, new DateTime(2010, 6, 21, 3, 0, 0));
            crit.GetType().GetField("CalcDateMax").SetValue(crit, new DateTime(2010, 6, 21, 21, 0, 0));
            var amenity = new Amenity { Face = new Face(new[] { (-1, 8), (1, 8), (1, 9), (-1, 9) }.Select(p => new Point3D(p.Item1, p.Item2, 0)).ToList()) { Normal = new Vector(0, 0, 1) }, FileVersion = GetFileVersion() };
            var calc = Create(CalculationType.SHADOW);
            calc.BllObject = new AmenityBll();
            ((AmenityBll)calc.BllObject).CreateGridPoints(amenity);
            var points = amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints).ToList();
            points.ForEach(gp => (gp.Point.Z, gp.Results) = (amenity.CalculationHeight, new double[] { -1, -1 }));
            try { Scene.Academic(() => calc.CalcAmenities(new List<Amenity> { amenity }, Both)); }
            finally { (project.WeatherInfo.LocationInfo, project.AmenityColorBanding) = (site, banding); crit.LoadDefaults(); }
            Assert.All(points, gp => Assert.Equal(new[] { 584.0, 584 }, gp.Results));
        }

        [Fact]
        public void SunlightExposure_CountsTheMinutesOfSunAboveTheSitesLowestAltitudeOnTheTestDay()
        {
            // On 21 March 2020 (the project's test day; declination 0) at 51.5 N, 0 E, GMT the sun is at least 12 degrees up (the
            // table's lowest sun for 51.5 N) from 07:26 to 16:49, 564 one-minute positions, all south of east-west: the south window
            // has them all, the north one none; sunrise to sunset, 06:08 to 18:07, is 720. At 33.9 S it stands north, 23 degrees up
            // (the table's first row) from 08:00 to 16:15, 56 degrees up across the block: 496 for the north window over the 2 m block,
            // none behind a 30 m one (71 degrees), whose ends it passes only below 17 degrees. At 51.5 S the table's lowest sun
            // is 51.5 N's, 12 degrees: the north window's 564 minutes mirror the south one's.
            Scene.Load(2, 30);
            Scene.Weather();
            var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            var site = project.WeatherInfo.LocationInfo;
            foreach (var (latitude, lowest, minutes) in new[] { (51.5, true, new[] { 564.0, 564, 0, 0, 564, 564 }), (51.5, false, new[] { 720.0, 720, 0, 0, 720, 720 }), (-33.9, true, new[] { 0.0, 0, 496, 0, 496, 0 }), (-51.5, true, new[] { 0.0, 0, 564, 0, 564, 0 }) })
            {
                var (s, n) = (Scene.Window(0, -1), Scene.Window());
                var room = Scene.Room(s);
                (n.Room, s.SunlightExposure, n.SunlightExposure) = (room, new double[2], new double[2]);
                room.Windows.Add(n);
                room.LitAreas[CalculationType.SE] = new DoubleArrayWrapper(new double[2]);
                var at = site;
                at.Latitude = latitude;
                (project.WeatherInfo.LocationInfo, project.ClimateDaylighting.IgnoreBelowMinSolarAltitude) = (at, lowest);
                try { Scene.Academic(() => Create(CalculationType.SE, Regulations.EN17037).CalcRooms(new List<Room> { room }, Both)); }
                finally { (project.WeatherInfo.LocationInfo, project.ClimateDaylighting.IgnoreBelowMinSolarAltitude) = (site, true); }
                Assert.Equal(minutes, s.SunlightExposure.Concat(n.SunlightExposure).Concat(room.LitAreas[CalculationType.SE].Result));
            }
        }

        [Fact]
        public void Apsh_ARoomFacingEastAndWestHasItsWindowsSunInEachSeason()
        {
            // 22 sun hours at 51.5 N: 21 June 05:30 to 19:30 (summer) and 21 December 08:30 to 14:30 (winter), each 4.55 %. The
            // east window sees those before noon, 7 summer and 4 winter, the west one the other 8 and 3, the room (with sky diagrams)
            // all: 68.18 and 31.82 %. The 12 m block 10 m north hides 05:30, 18:30 and 19:30 (111, 110 and 121 degrees from south,
            // 14, 14 and 6 up), the 2 m one none.
            Scene.Load(2, 12);
            Scene.Weather((6, 21, 6, 20), (12, 21, 9, 15));
            DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.ApshWeatherData = true;
            var (east, west) = (Scene.Window(1, 0), Scene.Window(-1, 0));
            var room = Scene.Room(east);
            (west.Room, room.SunlightSummer, room.SunlightWinter) = (room, new float[2], new float[2]);
            room.Windows.Add(west);
            Create(CalculationType.APSH).CalcRooms(new List<Room> { room }, Both);
            Assert.Equal(new[] { 7, 4, 6, 4, 8, 3, 6, 3, 22, 15, 12, 7 }.Select(d => Math.Round(d / 0.22, 2)),
                new[] { east, west }.SelectMany(w => new[] { w.SunlightSummerExisting, w.SunlightWinterExisting, w.SunlightSummerProposed, w.SunlightWinterProposed })
                .Concat(new[] { room.SunlightAnnualEx, room.SunlightSummerEx, room.SunlightSummerPr, room.SunlightWinterPr }).Select(v => Math.Round(v, 2)));
        }

        [Fact]
        public void Amenity_OnASouthernSiteTheBlockNorthOfItHidesTheDaysSun()
        {
            // A 2 m square amenity 2 to 4 m south of the block's middle, on 21 March 2010 (the criterion's day, 03:00 to 21:00) with the
            // sun at least 10 degrees up (the project's lowest): at 51.5 N, 586 minutes (07:15 to 17:00), all from the south, existing
            // and proposed. At 33.9 S, 625 (06:56 to 17:20), from the north, about 56 degrees up across the block (90 - 33.9) and no more
            // than 7 degrees off east or west at 10 up: over the 2 m block (27 to 45 degrees), behind the 12 m one (72 to 81), past
            // neither end (50 m off). The pass contour (2 hours) takes in all 4 m2 where the points have them, none where they do not.
            Scene.Load(2, 12);
            Scene.Weather();
            var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            project.ApshWeatherData = true;
            var site = project.WeatherInfo.LocationInfo;
            foreach (var (latitude, minutes, lit) in new[] { (51.5, new[] { 586.0, 586 }, new[] { 4.0, 4 }), (-33.9, new[] { 625.0, 0 }, new[] { 4.0, 0 }) })
            {
                var amenity = new Amenity { Face = new Face(new[] { (-1, 6), (1, 6), (1, 8), (-1, 8) }.Select(p => new Point3D(p.Item1, p.Item2, 0)).ToList()) { Normal = new Vector(0, 0, 1) }, FileVersion = GetFileVersion() };
                var calc = Create(CalculationType.AMENITY);
                calc.BllObject = new AmenityBll();
                ((AmenityBll)calc.BllObject).CreateGridPoints(amenity);
                ((AmenityBll)calc.BllObject).CreateTriangles(amenity);
                (amenity.LitAreas[CalculationType.AMENITY], amenity.ContourFaces) = (new DoubleArrayWrapper(new double[3]), Enumerable.Range(0, 21).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray());
                var points = amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints).ToList();
                points.ForEach(gp => (gp.Point.Z, gp.Results) = (amenity.CalculationHeight, new double[] { -1, -1 }));
                var at = site;
                at.Latitude = latitude;
                project.WeatherInfo.LocationInfo = at;
                try { Scene.Academic(() => calc.CalcAmenities(new List<Amenity> { amenity }, Both)); }
                finally { project.WeatherInfo.LocationInfo = site; }
                Assert.All(points, gp => Assert.Equal(minutes, gp.Results));
                Assert.Equal(lit, amenity.LitAreas[CalculationType.AMENITY].Result.Take(2).Select(a => Math.Round(a, 6)));
            }
        }

        // The 2 m amenity at (-1..1, 6..8) in the loaded scene, its sunlight calculated from 10:00 to lastHour:59 on 21
        // March (weather-data hours) as the calculation service runs it; the criterion's dates go back to their defaults.
        static (Amenity, List<GridPoint>, CalculationBll) AmenityOn21March(int lastHour)
        {
            Scene.Weather();
            var project = DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance;
            project.ApshWeatherData = true;
            var crit = project.GetAssessmentCriteria(CalculationType.AMENITY, Regulations.BRE);
            crit.GetType().GetField("CalcDateMin").SetValue(crit, new DateTime(2010, 3, 21, 10, 0, 0));
            crit.GetType().GetField("CalcDateMax").SetValue(crit, new DateTime(2010, 3, 21, lastHour, 59, 0));
            var amenity = new Amenity { Face = new Face(new[] { (-1, 6), (1, 6), (1, 8), (-1, 8) }.Select(p => new Point3D(p.Item1, p.Item2, 0)).ToList()) { Normal = new Vector(0, 0, 1) }, FileVersion = GetFileVersion() };
            var calc = Create(CalculationType.AMENITY);
            calc.BllObject = new AmenityBll();
            ((AmenityBll)calc.BllObject).CreateGridPoints(amenity);
            ((AmenityBll)calc.BllObject).CreateTriangles(amenity);
            (amenity.LitAreas[CalculationType.AMENITY], amenity.ContourFaces) = (new DoubleArrayWrapper(new double[3]), Enumerable.Range(0, 21).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray());
            var points = amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints).ToList();
            points.ForEach(gp => (gp.Point.Z, gp.Results) = (amenity.CalculationHeight, new double[] { -1, -1 }));
            try { Scene.Academic(() => calc.CalcAmenities(new List<Amenity> { amenity }, Both)); }
            finally { crit.LoadDefaults(); }
            return (amenity, points, calc);
        }

        [Fact]
        public void Amenity_APointOnTheSunnyFaceOfAWallHasItsSun()
        {
            // A 2 m square amenity drawn against the south face of a 3 m wall (its north edge on the wall's face), open to
            // the south: on 21 March 10:00-12:59 at 51.5 N the sun stands 38 degrees east to 16 degrees west of south, in
            // front of the wall, so every point has its 180 minutes, those on the wall's face too (traced from just inside
            // the amenity, as the ROL engine traces a room's perimeter points), and the pass contour takes in all 4 m2.
            Scene.Load(0, 0, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (-5.0, 0.0), (5.0, 0.0), (5.0, 3.0), (-5.0, 3.0) })
                    m.Vertices.Add(new LightVector(x, 8, z));
                t.Add(new LightTriangle(n, n + 1, n + 2, m));
                t.Add(new LightTriangle(n, n + 2, n + 3, m));
            });
            var (amenity, points, _) = AmenityOn21March(12);
            Assert.Contains(points, gp => gp.Point.Y == 8);
            Assert.All(points, gp => Assert.Equal(new[] { 180.0, 180 }, gp.Results));
            Assert.Equal(new[] { 4.0, 4 }, amenity.LitAreas[CalculationType.AMENITY].Result.Take(2).Select(a => Math.Round(a, 6)));
        }

        [Fact]
        public void Amenity_PointsAtExactlyTwoHoursBesideShadedOnesAreContoured()
        {
            // The 2 m amenity under a canopy 5 cm up over its north-west corner (north-west of y = x + 7.1), on 21 March
            // 10:00-11:59: the points south-east of the canopy's edge have exactly the 2 hours (120 minutes), those under it
            // none. The pass contour (2 hours less 0.001) passes within 1e-5 m of the 2-hour points; it takes in the amenity
            // south-east of the edge (the 2.2 m2 there, to a grid cell) and the amenity is not put on the error list.
            Scene.Load(0, 0, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (x, y) in new[] { (-3.0, 4.1), (2.9, 10.0), (-3.0, 10.0) })
                    m.Vertices.Add(new LightVector(x, y, 0.05));
                t.Add(new LightTriangle(n, n + 1, n + 2, m));
            });
            var (amenity, points, calc) = AmenityOn21March(11);
            Assert.Contains(points, gp => gp.Results[0] == 120);
            Assert.Empty(calc.EntityErrorList);
            // Both groups take in the triangles whose three points have the 2 hours (the slivers beside them add under 1e-4 m2).
            double Area(Triangle t) => Math.Abs((points[(int)t.B].Point.X - points[(int)t.A].Point.X) * (points[(int)t.C].Point.Y - points[(int)t.A].Point.Y) - (points[(int)t.C].Point.X - points[(int)t.A].Point.X) * (points[(int)t.B].Point.Y - points[(int)t.A].Point.Y)) / 2;
            double lit = amenity.TriangleValues.Where(t => new[] { t.A, t.B, t.C }.All(i => points[(int)i].Results[0] == 120)).Sum(Area);
            Assert.InRange(lit, 1.8, 2.6);
            Assert.All(amenity.LitAreas[CalculationType.AMENITY].Result.Take(2), a => Assert.Equal(lit, a, 3));
        }

        [Fact]
        public void SkyComponent_ARayPassesOnThroughTwoTreesFacingEachOther()
        {
            // Half-transmitting trees 5 m in front of the window and 1.5 m behind it: a ray through
            // the first goes on to the sky or the block, shaded or not, and the window gets its VSC.
            Scene.Load(2, 12, (m, t) =>
            {
                m.Materials.Add(1, new DrasaVan.DataAccessLayer.Framework.Materials.TransTree(new LightVector(0.2), 0.5));
                foreach (var y in new[] { 5.0, -1.5 })
                {
                    int n = m.Vertices.Count;
                    foreach (var (x, z) in new[] { (-2.0, 0.0), (2.0, 0.0), (2.0, 6.0), (-2.0, 6.0) })
                        m.Vertices.Add(new LightVector(x, y, z));
                    t.Add(new LightTriangle(n, n + 1, n + 2, m) { MaterialIndex = 1 });
                    t.Add(new LightTriangle(n, n + 2, n + 3, m) { MaterialIndex = 1 });
                }
            });
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            foreach (var shade in new[] { true, false })
            {
                var w = Scene.Window();
                section.ShadingForRaycasting = shade;
                var run = System.Threading.Tasks.Task.Run(() => Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both));
                try { Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "the VSC run did not end"); }
                finally { section.ShadingForRaycasting = true; }
                Assert.InRange(w.SkyComponents[0], 1, 40);
            }
        }

        /// <summary>The Scene model (existing block 2 m, proposed 12 m) with a plane of the given material (none for null) on the four corners.</summary>
        static void LoadWithPlane(DrasaVan.DataAccessLayer.Framework.Materials.Material mat, params (double x, double y, double z)[] corners)
        {
            Scene.Load(2, 12, (m, t) =>
            {
                if (mat == null) return;
                m.Materials.Add(1, mat);
                int n = m.Vertices.Count;
                foreach (var (x, y, z) in corners) m.Vertices.Add(new LightVector(x, y, z));
                t.Add(new LightTriangle(n, n + 1, n + 2, m) { MaterialIndex = 1 });
                t.Add(new LightTriangle(n, n + 2, n + 3, m) { MaterialIndex = 1 });
            });
        }

        [Fact]
        public void SkyComponent_ATreeOfTransmittanceZeroOrAMirrorBlocksAsAWallAndATreeOfOneAsNothing()
        {
            // A tree 5 m in front of the window, shaded or in the fast diagram (drawn before the
            // proposed block, which hides it from the window): of transmittance 0 it blocks as a
            // wall there, of transmittance 1 the window sees as if it were not there. A mirror there
            // (a layer's Reflective material) lets no sky through either: the window sees what it
            // sees behind a wall, not the sky the mirror reflects.
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            foreach (var shade in new[] { true, false })
            {
                double[] Vsc(DrasaVan.DataAccessLayer.Framework.Materials.Material mat)
                {
                    LoadWithPlane(mat, (-2, 5, 0), (2, 5, 0), (2, 5, 6), (-2, 5, 6));
                    var w = Scene.Window();
                    section.ShadingForRaycasting = shade;
                    try { Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both); }
                    finally { section.ShadingForRaycasting = true; }
                    return new[] { Math.Round(w.SkyComponents[0], 6), Math.Round(w.SkyComponents[1], 6) };
                }
                var tree = new Func<double, DrasaVan.DataAccessLayer.Framework.Materials.Material>(t => new DrasaVan.DataAccessLayer.Framework.Materials.TransTree(new LightVector(0.2), t));
                var wall = Vsc(new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(new LightVector(0.2)));
                Assert.Equal(wall, Vsc(tree(0)));
                Assert.Equal(wall, Vsc(new DrasaVan.DataAccessLayer.Framework.Materials.Mirror(new LightVector(0.9))));
                Assert.Equal(Vsc(null), Vsc(tree(1)));
            }
        }

        [Fact]
        public void SkyComponent_ATreeHiddenBehindAWallLetsNoSkyPastTheWall()
        {
            // A half-transmitting tree 3.5 m in front of the window, hidden from it by a wall at 3 m,
            // in the same grid cell and listed before it: the fast diagram's first hit may be the
            // tree, but the wall nearer blocks as it does alone.
            double Vsc(bool tree)
            {
                Scene.Load(2, 12, (m, t) =>
                {
                    m.Materials.Add(1, new DrasaVan.DataAccessLayer.Framework.Materials.TransTree(new LightVector(0.2), 0.5));
                    foreach (var (y, x, z0, z1, mat) in new[] { (3.5, 1.0, 1.0, 4.0, 1), (3.0, 3.0, 0.0, 6.0, 0) })
                    {
                        if (mat == 1 && !tree) continue;
                        int n = m.Vertices.Count;
                        foreach (var (u, z) in new[] { (-x, z0), (x, z0), (x, z1), (-x, z1) })
                            m.Vertices.Add(new LightVector(u, y, z));
                        t.Add(new LightTriangle(n, n + 1, n + 2, m) { MaterialIndex = mat });
                        t.Add(new LightTriangle(n, n + 2, n + 3, m) { MaterialIndex = mat });
                    }
                });
                var w = Scene.Window();
                var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
                section.ShadingForRaycasting = false;
                try { Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both); }
                finally { section.ShadingForRaycasting = true; }
                return w.SkyComponents[0];
            }
            Assert.Equal(Vsc(false), Vsc(true), 6);
        }

        [Fact]
        public void SkyComponent_AColouredGlassLetsThroughTheLuminanceOfItsTransmittance()
        {
            // A green glass (a layer's Dielectric material, transmittance 0.2 0.9 0.2) 5 m in front of
            // the window lets through what a grey one of its luminance (0.265 R + 0.670 G + 0.065 B =
            // 0.669) does, not what a grey one of its green (0.9) does.
            double Vsc(LightVector transmittance)
            {
                LoadWithPlane(new DrasaVan.DataAccessLayer.Framework.Materials.Dielectric(transmittance, LightVector.One, 1.52, 0), (-2, 5, 0), (2, 5, 0), (2, 5, 6), (-2, 5, 6));
                var w = Scene.Window();
                Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both);
                return w.SkyComponents[0];
            }
            Assert.Equal(Vsc(new LightVector(0.669)), Vsc(new LightVector(0.2, 0.9, 0.2)), 2);
        }

        [Fact]
        public void SkyComponent_ASlopedWindowSeesTheSkyThroughAHalfTransmittingTree()
        {
            // A window tilted 45 degrees (its sky summed ray by ray, not drawn) 3 m behind a tree:
            // one that lets half through leaves it between the open and the walled-off window.
            double Vsc(DrasaVan.DataAccessLayer.Framework.Materials.Material mat)
            {
                LoadWithPlane(mat, (-3, 3, 0), (3, 3, 0), (3, 3, 8), (-3, 3, 8));
                var pts = new List<Point3D> { new Point3D(-0.5, 0, 1), new Point3D(0.5, 0, 1), new Point3D(0.5, -1, 2), new Point3D(-0.5, -1, 2) };
                var w = new Window { Face = new Face(pts) { BoundingBoxMin = new BoundingBox(new List<Point3D> { pts[0], pts[3], pts[2], pts[1] }) } };
                w.LoadDefaultValues();
                w.Face.Normal = new Vector(0, Math.Sqrt(0.5), Math.Sqrt(0.5));
                w.SkyComponents = new double[8];
                w.CalcCalculationPoint();
                Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both);
                return w.SkyComponents[0];
            }
            var (open, wall) = (Vsc(null), Vsc(new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(new LightVector(0.2))));
            Assert.InRange(Vsc(new DrasaVan.DataAccessLayer.Framework.Materials.TransTree(new LightVector(0.2), 0.5)), wall + 5, open - 5);
        }

        [Fact]
        public void SkyVisibility_LitAreaShrinksWhenTheObstructionRises()
        {
            Scene.Load(2, 12);
            var room = Scene.Room(Scene.Window());
            var calc = Create(CalculationType.ROL);
            calc.BllObject = new RoomBll(); // the room logic the engine draws the contours with
            calc.CalcRooms(new List<Room> { room }, Both);
            var lit = room.LitAreas[CalculationType.ROL].Result;
            Assert.Equal(12, lit[0], 1); // all of the 3 x 4 m room sees sky past the low block
            Assert.InRange(lit[1], 1, 9);
            // The no-sky line (DD) counts the points that see any sky, so more of the room than ROL's threshold.
            var dd = Scene.Room(Scene.Window());
            dd.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2]);
            calc = Create(CalculationType.DD);
            calc.BllObject = new RoomBll();
            calc.CalcRooms(new List<Room> { dd }, Both);
            Assert.InRange(dd.LitAreas[CalculationType.DD].Result[1], lit[1] + 0.1, 12);
        }

        [Fact]
        public void SkyVisibility_RolTakesTheSkyFactorOnTheHorizontalWorkingPlane()
        {
            // The window in a wall, open ground before it: 3 m behind the window, 0.5 m off its
            // centre line, the sky factor on the working plane is 1.16 % (on a vertical plane 4.1 %).
            Scene.Load(0, 0, (m, t) =>
            {
                foreach (var (x0, x1, z0, z1) in new[] { (-50.0, -0.5, 0.0, 10.0), (0.5, 50.0, 0.0, 10.0), (-0.5, 0.5, 0.0, 1.0), (-0.5, 0.5, 2.5, 10.0) })
                {
                    int n = m.Vertices.Count;
                    foreach (var (x, z) in new[] { (x0, z0), (x1, z0), (x1, z1), (x0, z1) })
                        m.Vertices.Add(new LightVector(x, 0.01, z));
                    t.Add(new LightTriangle(n, n + 1, n + 2, m));
                    t.Add(new LightTriangle(n, n + 2, n + 3, m));
                }
            });
            var room = Scene.Room(Scene.Window());
            var calc = Create(CalculationType.ROL);
            calc.BllObject = new RoomBll();
            calc.CalcRooms(new List<Room> { room }, Both);
            var gp = room.AreaGridPoints.Single(p => Math.Abs(p.Point.X - 0.5) < 0.01 && Math.Abs(p.Point.Y + 3) < 0.01);
            Assert.InRange(gp.Results[0], 1.0, 1.3);
        }

        [Fact]
        public void SkyVisibility_PerimeterPointsByTheWallsOfAnAnticlockwiseRoomSeeTheSky()
        {
            // The room (its outline anticlockwise, as a Revit room boundary or an outline drawn so)
            // between side walls, its window in a wall: a perimeter point by a side wall is traced
            // from just inside the room, not from behind the wall, and sees sky past the low block.
            Scene.Load(2, 12, (m, t) =>
            {
                foreach (var (a, b) in new[] { ((-1.5, 0.0, 0.0), (-0.5, 0.0, 3.0)), ((0.5, 0.0, 0.0), (1.5, 0.0, 3.0)), ((-0.5, 0.0, 0.0), (0.5, 0.0, 1.0)),
                    ((-0.5, 0.0, 2.5), (0.5, 0.0, 3.0)), ((-1.5, -4.0, 0.0), (-1.5, 0.0, 3.0)), ((1.5, -4.0, 0.0), (1.5, 0.0, 3.0)) })
                {
                    int n = m.Vertices.Count;
                    foreach (var (u, z) in new[] { (0, a.Item3), (1, a.Item3), (1, b.Item3), (0, b.Item3) })
                        m.Vertices.Add(new LightVector(u == 0 ? a.Item1 : b.Item1, u == 0 ? a.Item2 : b.Item2, z));
                    t.Add(new LightTriangle(n, n + 1, n + 2, m));
                    t.Add(new LightTriangle(n, n + 2, n + 3, m));
                }
            });
            foreach (var nz in new[] { 1, -1 }) // its normal up, or down as a mirrored outline's
            {
                var room = Scene.Room(Scene.Window());
                room.Face.Normal = new Vector(0, 0, nz);
                room.LitAreas[CalculationType.DD] = new DoubleArrayWrapper(new double[2]);
                var calc = Create(CalculationType.DD);
                calc.BllObject = new RoomBll();
                calc.CalcRooms(new List<Room> { room }, Both);
                var side = room.PerimeterGridPoints.Where(p => Math.Abs(Math.Abs(p.Point.X) - 1.5) < 0.01 && p.Point.Y < -0.5 && p.Point.Y > -2.5).ToList();
                Assert.Equal(4, side.Count);
                Assert.All(side, gp => Assert.InRange(gp.Results[0], 1, 100));
                Assert.InRange(room.LitAreas[CalculationType.DD].Result[0], 11.5, 12); // and the room's lit area reaches its outline
            }
        }

        [Fact]
        public void AWallAloneInItsGroupGivesTheSameResultsAsWithTheGroundUnderTheRoom()
        {
            // A flat 15 m high wall 3 m in front of the window is the whole existing group, so the
            // room lies outside the group's box; the proposed group keeps the ground under the room.
            // The ROL/DD lit area, the fast-mode sky diagram (VSC) and the view out read alike.
            int group = 0;
            Scene.Load(0, 0, (m, t) =>
            {
                t.RemoveRange(0, group++ == 0 ? 14 : 12); // the block, and in the existing group the ground
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (-7.5, 0.0), (7.5, 0.0), (7.5, 15.0), (-7.5, 15.0) })
                    m.Vertices.Add(new LightVector(x, 3, z));
                t.Add(new LightTriangle(n, n + 2, n + 1, m));
                t.Add(new LightTriangle(n, n + 3, n + 2, m));
            });
            foreach (var type in new[] { CalculationType.ROL, CalculationType.DD })
            {
                var room = Scene.Room(Scene.Window());
                room.LitAreas[type] = new DoubleArrayWrapper(new double[2]);
                var calc = Create(type);
                calc.BllObject = new RoomBll();
                calc.CalcRooms(new List<Room> { room }, Both);
                var lit = room.LitAreas[type].Result;
                Assert.InRange(lit[1], 1, 11);
                Assert.Equal(lit[1], lit[0], 1);
            }
            var w = Scene.Window();
            var section = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation;
            section.ShadingForRaycasting = false;
            try { Create(CalculationType.VSC).CalcWindows(new List<Window> { w }, Both); }
            finally { section.ShadingForRaycasting = true; }
            Assert.Equal(w.SkyComponents[1], w.SkyComponents[0], 1);
            var view = Scene.Room(Scene.Window());
            Create(CalculationType.View).CalcRooms(new List<Room> { view }, Both);
            Assert.All(view.AreaGridPoints, gp => Assert.Equal(gp.Results[8], gp.Results[7], 2)); // distance to the wall
        }

        [Fact]
        public void SkyVisibility_ADualAspectRoomAddsTheSkyOfItsWindowsOnEachSide()
        {
            // A room with windows facing north and south (dual aspect, as the register marks it): each point adds the sky seen
            // through the windows north of it and through those south of it. The south one faces a 10 m wall 0.5 m out, so
            // the existing lit area is still all 12 m2, from the sky the north window shows over the 2 m block.
            Scene.Load(2, 12, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (-5.0, 0.0), (5.0, 0.0), (5.0, 10.0), (-5.0, 10.0) })
                    m.Vertices.Add(new LightVector(x, -4.5, z));
                t.Add(new LightTriangle(n, n + 1, n + 2, m));
                t.Add(new LightTriangle(n, n + 2, n + 3, m));
            });
            var (room, south) = (Scene.Room(Scene.Window()), Scene.Window(0, -1, wallY: -4));
            (south.Room, room.LitAreas[CalculationType.DD]) = (room, new DoubleArrayWrapper(new double[2]));
            room.Windows.Add(south);
            room.SetDualAspect();
            var calc = Create(CalculationType.DD);
            calc.BllObject = new RoomBll();
            calc.CalcRooms(new List<Room> { room }, Both);
            Assert.True(room.GeoAspect);
            Assert.Equal(12, room.LitAreas[CalculationType.DD].Result[0], 1);
        }

        [Fact]
        public void SkyVisibility_APointOnTheLineOfADualAspectRoomsWindowJambsSeesTheirSky()
        {
            // The room turned a quarter turn (x 0 to 4), its windows facing west (x 0) and east (x 4), both y -0.5 to 0.5
            // (dual aspect): the grid points at y 0.5, on the line of the windows' northern jambs, see both windows in the
            // southern half of their view, and as much sky as with the windows a hair (1e-9 m) further north.
            Scene.Load(0, 0);
            List<double> Sky(double north)
            {
                var (west, east) = (Scene.Window(-1, 0), Scene.Window(1, 0));
                east.Face.Vertecies.ForEach(p => p.X += 4);
                west.Face.Vertecies.Concat(east.Face.Vertecies).ToList().ForEach(p => p.Y += north);
                var room = Scene.Room(west, Math.PI / 2);
                (east.Room, room.LitAreas[CalculationType.DD]) = (room, new DoubleArrayWrapper(new double[2]));
                room.Windows.Add(east);
                room.SetDualAspect();
                var calc = Create(CalculationType.DD);
                calc.BllObject = new RoomBll();
                calc.CalcRooms(new List<Room> { room }, Both);
                return room.AreaGridPoints.Where(p => Math.Abs(p.Point.Y - 0.5) < 1e-6).Select(p => Math.Round(p.Results[0], 2)).ToList();
            }
            var onTheLine = Sky(0);
            Assert.Equal(3, onTheLine.Count);
            Assert.Equal(Sky(1e-9), onTheLine);
        }

        [Fact]
        public void SkyVisibility_LitAreaCoversATurnedRoomToItsOutline()
        {
            // Turned 30 degrees, the grid points are only nearly cocircular: the mesh must still hold a triangle
            // on every outline edge, which the contour walk follows, else the lit area stays 0. Turned 1 degree,
            // a grid point (laid out on the drawing's axes) lies 0.5 mm inside an outline edge.
            Scene.Load(2, 12);
            foreach (var a in new[] { Math.PI / 6, Math.PI / 180 })
            {
                var room = Scene.Room(Scene.Window(-Math.Sin(a), Math.Cos(a)), a);
                var calc = Create(CalculationType.ROL);
                calc.BllObject = new RoomBll();
                calc.CalcRooms(new List<Room> { room }, Both);
                Assert.Equal(12, room.LitAreas[CalculationType.ROL].Result[0], 1);
            }
        }

        [Fact]
        public void View_ReachesTheProposedBlockPastTheWindow()
        {
            Scene.Load(2, 12);
            var room = Scene.Room(Scene.Window());
            var calc = Create(CalculationType.View);
            calc.CalcRooms(new List<Room> { room }, Both);
            Assert.Empty(calc.EntityErrorList);
            Assert.All(room.AreaGridPoints, gp => Assert.InRange(gp.Results[8], 11, 15));
            // Nothing lies near the window, so each point's view through it (sky + obstruction + ground,
            // added up by image rows run in parallel) totals the same solid angle in both groups.
            Assert.All(room.AreaGridPoints, gp => Assert.Equal(gp.Results[1] + gp.Results[3] + gp.Results[5], gp.Results[2] + gp.Results[4] + gp.Results[6], 9));
        }

        [Fact]
        public void View_SightLinesEndWhereAPanelHidesTheWindow()
        {
            // The pane of a 3 m wide window (tagged with the window's id) and, 1 cm in front of it, a
            // panel that hides its left 1.6 m (left of x = 0.1): each point's horizontal sight angle
            // (EN 17037) runs from the first pane point seen past the panel's edge (scanned in 1 cm
            // steps across the window's width) to the pane's right end.
            var w = Scene.Window(0, 1, 3);
            void Quad(LightMesh m, List<LEntity> t, double x0, double x1, double y, double z0, double z1, int type, string tag)
            {
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (x0, z0), (x1, z0), (x1, z1), (x0, z1) })
                    m.Vertices.Add(new LightVector(x, y, z));
                t.Add(new LightTriangle(n, n + 2, n + 1, m) { EntityType = type, Tag = tag });
                t.Add(new LightTriangle(n, n + 3, n + 2, m) { EntityType = type, Tag = tag });
            }
            Scene.Load(2, 12, (m, t) =>
            {
                Quad(m, t, -1.51, 1.51, 0, 0.99, 2.5, (int)LEntity.EntityClass.EC_WINDOW, w.UniqueId);
                Quad(m, t, -1.7, 0.1, -0.01, 0, 3, (int)LEntity.EntityClass.EC_EXTERN, null);
            });
            var room = Scene.Room(w);
            Create(CalculationType.View).CalcRooms(new List<Room> { room }, Both);
            foreach (var gp in room.AreaGridPoints)
            {
                var p = gp.Point;
                double Angle(double x)
                {
                    LightVector a = new LightVector(x, 0, 1) - p, b = new LightVector(1.5, 0, 1) - p;
                    a.Normalize(); b.Normalize();
                    return ToDegree(a.Angle(b));
                }
                double edge = p.X + (0.1 - p.X) * p.Y / (p.Y + 0.01);
                Assert.InRange(gp.Results[0], Angle(edge + 0.01) - 0.05, Angle(edge) + 0.05);
            }
        }

        [Fact]
        public void View_APointUnderARoofLightSeesTheSkyThroughItAndNoGround()
        {
            // A room under a flat roof (2.5 m) with a 2 x 2 m roof light over its grid. A point under the
            // roof light has its crop of the view image stretched to the image's top edge, row 0, the sky;
            // stretched to its bottom edge, the room's own floor would count as the ground layer of its view
            // out. The points at y -2 have the roof light wholly above the cameras' 45 degree half view.
            var pts = new List<Point3D> { new Point3D(-1, -3, 2.5), new Point3D(1, -3, 2.5), new Point3D(1, -1, 2.5), new Point3D(-1, -1, 2.5) };
            var w = new Window { Face = new Face(pts) { BoundingBoxMin = new BoundingBox(new List<Point3D>(pts)) } };
            w.LoadDefaultValues();
            w.Face.Normal = new Vector(0, 0, 1);
            Scene.Load(2, 12, (m, t) =>
            {
                foreach (var (x0, x1, y0, y1) in new[] { (-1.5, 1.5, -4.0, -3.0), (-1.5, 1.5, -1.0, 0.0), (-1.5, -1.0, -3.0, -1.0), (1.0, 1.5, -3.0, -1.0) })
                {
                    int n = m.Vertices.Count;
                    foreach (var (x, y) in new[] { (x0, y0), (x1, y0), (x1, y1), (x0, y1) })
                        m.Vertices.Add(new LightVector(x, y, 2.5));
                    t.Add(new LightTriangle(n, n + 1, n + 2, m));
                    t.Add(new LightTriangle(n, n + 2, n + 3, m));
                }
            });
            var room = Scene.Room(w);
            Create(CalculationType.View).CalcRooms(new List<Room> { room }, Both);
            Assert.All(room.AreaGridPoints, gp =>
            {
                if (gp.Point.Y != -2) Assert.InRange(gp.Results[1], 0.01, 2 * Math.PI);
                Assert.Equal(new[] { 0.0, 0.0 }, new[] { gp.Results[5], gp.Results[6] });
            });
        }

        [Fact]
        public void View_OutsideDistanceIsThatOfTheNearMajorObstructionNotAMeanWithTheViewBehindIt()
        {
            // Existing: the 4 m block 10 m out fills the lower part of each point's view (a major
            // obstruction, over 10 % of it) and a 40 m high block 60 m out the upper part. The outside
            // distance (EN 17037) is the near block's, 10 m plus the point's depth (at most 14 m along the
            // rays): 6 m band for every point, none in the 20 m band.
            Scene.Load(4, 12, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (-100, 0), (100, 0), (100, 40), (-100, 40) })
                    m.Vertices.Add(new LightVector(x, 60, z));
                t.Add(new LightTriangle(n, n + 2, n + 1, m));
                t.Add(new LightTriangle(n, n + 3, n + 2, m));
            });
            var room = Scene.Room(Scene.Window());
            Create(CalculationType.View).CalcRooms(new List<Room> { room }, Both);
            Assert.All(room.AreaGridPoints, gp => Assert.InRange(gp.Results[7], 10 - gp.Point.Y, 14));
            Assert.Equal(new[] { 1.0, 0.0 }, new[] { room.LitAreas[CalculationType.View].Result[9], room.LitAreas[CalculationType.View].Result[11] });
        }

        [Fact]
        public void View_MajorObstructionAcrossTheTwentyMetreEdgeIsStillAMajorObstruction()
        {
            // Existing: a 3.6 m wall 18 m out (the block is flat). From the front points (1 m in) it
            // fills about 13 % of the view (a major obstruction, over 10 %), partly nearer and partly
            // farther than 20 m: their outside distance is the wall's, about 20 m, not "no
            // obstruction", so no point reaches the 50 m band.
            Scene.Load(0, 0, (m, t) =>
            {
                int n = m.Vertices.Count;
                foreach (var (x, z) in new[] { (-200, 0.0), (200, 0.0), (200, 3.6), (-200, 3.6) })
                    m.Vertices.Add(new LightVector(x, 18, z));
                t.Add(new LightTriangle(n, n + 2, n + 1, m));
                t.Add(new LightTriangle(n, n + 3, n + 2, m));
            });
            var room = Scene.Room(Scene.Window());
            Create(CalculationType.View).CalcRooms(new List<Room> { room }, Both);
            Assert.All(room.AreaGridPoints, gp => Assert.InRange(gp.Results[7], 18, 23));
            Assert.Equal(0.0, room.LitAreas[CalculationType.View].Result[13]);
        }

        [Fact]
        public void EveryEntityThatFailsInTheParallelEnginesIsListed()
        {
            // The VSC/ADF/ROL/View engines run windows or rooms in parallel; each one that fails (here a
            // window whose face was not read) goes into the error list the task's error group is made of.
            Scene.Load(2, 12);
            for (int run = 0; run < 3; run++)
                foreach (var t in new[] { CalculationType.VSC, CalculationType.ADF, CalculationType.ROL, CalculationType.View })
                {
                    var calc = Create(t);
                    calc.BllObject = new RoomBll();
                    var wins = Enumerable.Range(0, 3000).Select(i => new Window()).ToList();
                    if (t == CalculationType.VSC) calc.CalcWindows(wins, Both);
                    else calc.CalcRooms(wins.Select(w => new Room { Windows = { w } }).ToList(), Both);
                    Assert.Equal(3000, calc.EntityErrorList.Distinct().Count());
                }
        }

        [Fact]
        public void Climate_EachRegulationRunsAndPostProcesses()
        {
            // Converted and calculated in a job folder whose name has a space and brackets: the
            // engines' shell scripts must still reach the model and sensor files.
            var job = Path.Combine(Path.GetTempPath(), "dravovan tests (2)");
            if (Directory.Exists(job)) Directory.Delete(job, true);
            Scene.Load(2, 12, job: job);
            // Each group's model octree and the climate ones (direct sky, suns) the engines read.
            Assert.Equal(6, Directory.GetFiles(new ModelDetails(job, GROUPS.PROPOSED).AggregateFolder, "*.oct").Length);
            Scene.Weather();
            // BREEAM sDA and glare take their room targets from the EN 17037 criteria, BREEAM ASE from the LEED one,
            // as SDABREEAMResults, SGABREEAMResults and ASEBREEAMResults judge them.
            foreach (var (t, reg) in new[] { (CalculationType.SDA, Regulations.LEED), (CalculationType.SDA, Regulations.BREEAM), (CalculationType.DI, Regulations.BREEAM),
                (CalculationType.UDI, Regulations.EFA), (CalculationType.ASE, Regulations.LEED), (CalculationType.ASE, Regulations.BREEAM),
                (CalculationType.SGA, Regulations.EN17037), (CalculationType.SGA, Regulations.BREEAM) })
            {
                var room = Scene.Room(Scene.Window());
                foreach (var r in new[] { Regulations.BREEAM, Regulations.EN17037, Regulations.LEED, Regulations.EFA })
                    room.ClimateCalcFactors[r] = new Dictionary<CalculationType, DoubleArrayWrapper>();
                room.LitAreas[t] = new DoubleArrayWrapper(new double[8]);
                room.DaylightAutonomyResults = new double[20];
                new RoomBll().SetClimateDaylightCriteria(room, t, reg);
                var calc = Create(t, reg);
                calc.JobFolder = job;
                calc.CalcRooms(new List<Room> { room }, new List<GROUPS> { GROUPS.PROPOSED });
                Assert.Empty(calc.EntityErrorList);
                calc.ProcessResult(room, GROUPS.PROPOSED, 6);
                Assert.NotEqual(0, room.LitAreas[t].Result.Sum() + room.DaylightAutonomyResults.Sum());
                // LEED sDA: every sky patch of an hour carries the file's diffuse 150 W/m2 / pi and each of a horizontal
                // sensor's patch coefficients is pi / patches, 150 W/m2 in all: 179 x 150 = 26,850 lx at each grid point
                // in each occupied hour (all in daylight), which is the point's mean over the occupied hours.
                if (t == CalculationType.SDA && reg == Regulations.LEED)
                    Assert.All(room.AreaGridPoints, gp => Assert.Equal(26850, gp.Results[1], 6));
                // ASE: each grid point counts the occupied hours its direct light reaches the 1000 lx limit: all 24 of the
                // file's (a mean of 53,700 lx).
                if (t == CalculationType.ASE)
                    Assert.All(room.AreaGridPoints, gp => Assert.Equal(new[] { 24, 53700.0 }, gp.Results.Select(v => Math.Round(v, 6))));
                // SGA: dcglare reads the coefficients and the sky matrix; of the 18 hours a day from
                // sunrise to sunset the file's sky is bright (about 13,000 lx at the eye) in 15, and
                // each view keeps the share of hours over the glare limit.
                if (t == CalculationType.SGA && reg == Regulations.EN17037)
                    Assert.All(room.AreaGridPoints, gp => Assert.All(gp.Results, v => Assert.Equal(15 / 18.0, v, 6)));
            }
        }

        [Fact]
        public void DaylightFactor_ReadsTheRadianceResultsBackOntoTheSensors()
        {
            Scene.Load(2, 12);
            var room = Scene.Room(Scene.Window());
            room.BuildingName = "St John's"; // the script echoes the room's name
            var calc = Create(CalculationType.DaylightFactor);
            // A job folder with a space in its path (the drawing's folder): the engine's shell
            // script must still find the sensor files.
            calc.JobFolder = Path.Combine(Path.GetTempPath(), "dravovan tests");
            System.Diagnostics.Process.Start("ln", $"-sfn \"{Scene.Job}\" \"{calc.JobFolder}\"").WaitForExit();
            Assert.Equal(-1, calc.CalcRooms(new List<Room> { room }, Both));
            Assert.Empty(calc.EntityErrorList);
            // The stand-in rtrace gives an unobstructed uniform sky: 100 on a horizontal sensor.
            Assert.All(room.AreaGridPoints, gp => Assert.Equal(new[] { 100.0, 100.0 }, gp.Results));
            // The model's sky file defines the skyfunc its glow is made of: the CIE overcast sky.
            Assert.StartsWith("!gensky -ang 45 0 -c -B 100", File.ReadLines(Path.Combine(new ModelDetails(Scene.Job, GROUPS.PROPOSED).SkyFolder, "Sky.rad")).First());
        }
    
        [Fact]
        public void RadianceRender_APerspectiveCameraIsRenderedAsAPerspectiveView()
        {
            // The CPU render with the Radiance method (SELLARIORenderCpu): the integrator the factory
            // gives for the image, the perspective camera the render creates and the rpict options
            // it hands in (Render.GetRpictOptions); rpict must get -vtv, not an angular fisheye (-vta).
            Scene.Load(2, 12);
            var rad = (DravoVan.Integrator.Radiance)DravoVan.Integrator.IntegratorFactory.Create(RaytracingMethod.Radiance, 1, ImageMode.Image);
            rad.ModelInfo = new ModelDetails(Scene.Job, GROUPS.PROPOSED);
            var cam = DrasaVan.DataAccessLayer.Framework.Cameras.Camera.Create(CameraType.Perspective, null, new LightVector(0, -2, 1.5), new LightVector(0, 10, 1.5), 8, 6, 60, 0);
            rad.CommandsOptions[DravoVan.Integrator.RadianceInterface.RpictCommand.Name] = new DravoVan.Integrator.RadianceInterface.RpictCommand(cam, 8, 6, "image.hdr",
                rad.ModelInfo.AggregateFilePathRelative, "", 1, 0, 0, 0.3, 16, 0.002, 0.67, 0.05, 0.25, 0.65, 0.25, 0.05, 0.5, 0.3, 1, 0.15);
            rad.RenderSequential(new Random());
            Assert.StartsWith("rpict -vtv ", rad.CommandsToRun.Single().ToString());
            // The glare image (EvalGlare) writes the camera's view file, which vwrays and evalglare (-vf)
            // read: a perspective view too, else evalglare takes the picture for an angular fisheye.
            var eg = (DravoVan.Integrator.Radiance)DravoVan.Integrator.IntegratorFactory.Create(RaytracingMethod.Radiance, 1, ImageMode.EvalGlare);
            (eg.ModelInfo, eg.DeleteResources) = (rad.ModelInfo, false);
            eg.CommandsOptions[DravoVan.Integrator.RadianceInterface.RpictCommand.Name] = rad.CommandsOptions[DravoVan.Integrator.RadianceInterface.RpictCommand.Name];
            eg.CommandsOptions[DravoVan.Integrator.RadianceInterface.EvalglareCommand.Name] = new DravoVan.Integrator.RadianceInterface.EvalglareCommand("", "image.txt", LightVector.One, DateTime.Today);
            eg.RenderSequential(new Random());
            Assert.StartsWith("rvu -vtv ", File.ReadAllText(Path.Combine(rad.ModelInfo.BriroliaDir, "image.vf")));
        }

        [Fact]
        public void ImportRadFile_ReadsEveryTriangleOfTheRadianceModelTheConverterWrote()
        {
            // The model file holds each triangle ("9 x y z" and two more vertex lines), the ground's
            // plastic and its ring, a type the import does not read ("0" argument lines follow it).
            Scene.Load(2, 12);
            var faces = DravoVan.Integrator.RadianceInterface.RadianceRadGeometeryParser.ParseFile(new ModelDetails(Scene.Job, GROUPS.PROPOSED).AssetFilePath);
            Assert.Equal(14, faces.Count);
            Assert.Equal("m0", faces[0].LayerName);
            Assert.Equal(new[] { -50.0, 10, 0, 50, 11, 0, 50, 10, 0 }, faces[0].Vertecies.SelectMany(p => new[] { p.X, p.Y, p.Z }));
        }

        [Fact]
        public void PointInTime_TracesTheProposedRoomUnderTheSkyOfThatHour()
        {
            Scene.Load(2, 12);
            var room = Scene.Room(Scene.Window());
            var calc = CalculationFactory.CreateCalculation(RenderingMethod.CPU, CalculationType.PointInTime, Regulations.BRE, 90, 90, RaytracingMethod.Radiance,
                false, false, new LocationDetails { Latitude = 51.5, Timezone = 0 }, new DateTime(2021, 6, 21, 12, 0, 0));
            calc.JobFolder = Scene.Job;
            Assert.Equal(-1, calc.CalcRooms(new List<Room> { room }, Both));
            Assert.All(room.AreaGridPoints, gp => Assert.Equal(100, gp.Results[1]));
        }

        [Fact]
        public void SolarRadiation_FallsOnAFacadeWhenTheObstructionRises()
        {
            Scene.Load(2, 12);
            Scene.Weather();
            var m = new Mesh();
            m.Vertices.Add(new Vertex(new Point3D(0, 0, 1), new LightVector(0, 1, 0)));
            var calc = Create(CalculationType.SolarRadiation);
            calc.CalcFacade(new List<Mesh> { m }, Both, true, 5);
            Assert.Empty(calc.EntityErrorList);
            var r = m.Vertices[0].Results;
            Assert.InRange(r[1], 0.01, r[0] * 0.8);
        }
    }
}
