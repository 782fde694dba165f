using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.CBDM;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace DrasaVan.Tests
{
    public class SkySunClimateTests
    {
        public SkySunClimateTests() { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }

        [Fact]
        public void SkyDiagrams_OvercastLawAndSkyComponents()
        {
            var horizontal = SkyIlluminanceFactory.CreateByDiagramType(Diagram_Type.HORIZONTAL_OVERCAST, 91, 91);
            // CIE overcast: the zenith is three times as bright as the horizon.
            Assert.Equal(3, horizontal.CalcLuminance(0, Math.PI / 2) / horizontal.CalcLuminance(0, 0), 6);
            // The unobstructed half sky above a horizontal plane carries the full factor.
            Assert.Equal(50, horizontal.CalcSkyComponent(Math.PI / 2, -Math.PI / 2, Math.PI / 2, 0), 2);

            var vertical = SkyIlluminanceFactory.CreateByDiagramType(Diagram_Type.VERTICAL_OVERCAST, 91, 91);
            Assert.Equal(39.62, vertical.CalcSkyComponent(Math.PI / 2, -Math.PI / 2, Math.PI / 2, 0), 1);
            // An obstruction at 25 degrees leaves about 27 % vertical sky component.
            Assert.InRange(vertical.CalcSkyComponent(Math.PI / 2, -Math.PI / 2, Math.PI / 2, 25.0.ToRadian()), 26, 28.5);

            var oblique = SkyIlluminanceFactory.CreateByDiagramType(Diagram_Type.OBLIQUE_OVERCAST, 91, 91);
            Assert.Equal(3, oblique.CalcLuminance(0, Math.PI / 2) / oblique.CalcLuminance(0, 0), 6);
        }

        [Fact]
        public void SeWindows_TakeTheApshSunDiagramOfTheirFacing()
        {
            // An SE task runs on the APSH engines (CalculationFactory), whose window pass picks the sun-dot
            // diagram by the task's type (RayAPSHCalc.CalcAPSH; the engine run itself stops earlier here, at
            // EvdeFen's sun positions, which Mono cannot carry): a wall window's the vertical one, a roof light's the
            // horizontal one, a sloped window's the oblique one.
            foreach (var (n, diagram) in new[] { (new Vector(0, 1, 0), Diagram_Type.VERTICAL_OVERCAST), (new Vector(0, 0, 1), Diagram_Type.HORIZONTAL_OVERCAST),
                (new Vector(0, Math.Sqrt(0.5), Math.Sqrt(0.5)), Diagram_Type.OBLIQUE_OVERCAST) })
                Assert.Equal((diagram, diagram), (SkyIlluminanceFactory.GetByCalcType(CalculationType.APSH, SkyType.Overcast, n), SkyIlluminanceFactory.GetByCalcType(CalculationType.SE, SkyType.Overcast, n)));
        }

        [Fact]
        public void SunPosition_NoonAltitudeSymmetryAndNight()
        {
            var sun = new SunLocation("London", 0, 51.5, 0);
            // Midsummer solar noon: 90 - 51.5 + 23.45 degrees.
            sun.CalcSolarPositionAndIrradiance(0, 51.5, 0, new DateTime(2021, 6, 21, 12, 1, 27), SkyType.Clear);
            Assert.Equal(61.95, sun.SolarAltitude.ToDegree(), 0.05);
            Assert.Equal(Math.Sin(sun.SolarAltitude), sun.SolarPosition.Z, 6);
            Assert.True(sun.SunNormalIrradiance > 500);

            sun.CalcSolarPositionAndIrradiance(0, 51.5, 0, new DateTime(2021, 6, 21, 10, 1, 27), SkyType.Clear);
            double morningAlt = sun.SolarAltitude, morningAz = sun.SolarAzimuth;
            // The morning sun stands east of south (azimuth from south, west positive) and its ray points east.
            Assert.True(morningAz < 0 && sun.SolarPosition.X > 0);
            sun.CalcSolarPositionAndIrradiance(0, 51.5, 0, new DateTime(2021, 6, 21, 14, 1, 27), SkyType.Clear);
            Assert.Equal(morningAlt, sun.SolarAltitude, 3);
            Assert.Equal(-morningAz, sun.SolarAzimuth, 3);

            // New York (74.0 W, time zone -5), 21 June 15:00: solar time 15:02.6 (+4 min for the degree east of the zone's
            // meridian, -1.4 min equation of time), hour angle 45.6 degrees: altitude 48.22, azimuth 79.91 west of south.
            sun.CalcSolarPositionAndIrradiance(-74.0, 40.71, -5, new DateTime(2021, 6, 21, 15, 0, 0), SkyType.Clear);
            Assert.Equal(48.22, sun.SolarAltitude.ToDegree(), 0.05);
            Assert.Equal(79.91, sun.SolarAzimuth.ToDegree(), 0.05);

            sun.CalcSolarPositionAndIrradiance(0, 51.5, 0, new DateTime(2021, 12, 21, 0, 0, 0), SkyType.Clear);
            Assert.True(sun.SolarAltitude < 0);
            Assert.Equal(0.05, sun.SunNormalIrradiance);
        }

        // Sun and sky studies: the clear sky SkyScanner asks the factory for carries the sun's direct normal irradiance, its
        // 1380 W/m2 times the earth-sun distance factor 1 + 0.033 cos(360 n / 365 degrees), less the air mass loss: 21 June
        // (day 172) lies near the farthest point, 0.968 (the angle was taken in radians: 1.033, 7 % more sun, 1124 W/m2).
        [Fact]
        public void ClearSky_TheSunsNormalIrradianceTakesTheEarthSunDistanceOfItsDay()
        {
            var sun = SkyIlluminanceFactory.CreateBySkyType(SkyType.Clear, 0, 51.5, 0, new DateTime(2021, 6, 21, 12, 1, 27)).SolarDetails;
            Assert.Equal(1380 * (1 + 0.033 * Math.Cos(169.64.ToRadian())) * Math.Exp(-0.21 / Math.Sin(sun.SolarAltitude)), sun.SunNormalIrradiance, 0);
        }

        [Fact]
        public void ApshWeatherSuns_StandAtTheMiddleOfTheHourEachRecordCovers()
        {
            // Hours 12 and 13 of a weather file cover 11:00-12:00 and 12:00-13:00; on 15 April at 0 E, time zone 0,
            // noon falls at 12:00, so their suns (at 11:30 and 12:30) stand equally high.
            var path = Path.Combine(Path.GetTempPath(), "drasavan_apsh_" + Guid.NewGuid().ToString("N") + ".epw");
            var lines = new List<string> { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            foreach (var h in new[] { 12, 13 }) lines.Add($"2021,4,15,{h},60,?,15,10,80,100000,0,0,300,400,500,150,0,0,0,0,1,2");
            File.WriteAllLines(path, lines);
            try
            {
                var sun = new SunLocation("Testville", 0, 51.5, 0);
                sun.LoadAPSHSunPositions(true, path);
                Assert.Equal(2, sun.SunlightDots.Count);
                Assert.Equal(sun.SunlightDots[0].Va.ToDegree(), sun.SunlightDots[1].Va.ToDegree(), 0.1);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void EpwImport_HeaderAndHourlyRecords()
        {
            var path = Path.Combine(Path.GetTempPath(), "drasavan_test.epw");
            var lines = new List<string> { "LOCATION,Testville,-,GBR,SRC,037760,51.15,-0.18,1.0,62.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            lines.Add("2021,6,21,13,60,?,15,10,1000,0,1300,1400,350,700,500,150,75000,50000,18000,9000,1,2");
            lines.Add("2021,6,21,24,60,?,15,10,1000,0,0,0,300,0,0,0,0,0,0,0,1,2");
            File.WriteAllLines(path, lines);

            var data = new EpwImporter().Import(path);
            Assert.Equal("Testville", data.LocationInfo.Location);
            Assert.Equal(51.15, data.LocationInfo.Latitude);
            Assert.Equal(-0.18, data.LocationInfo.Longitude);
            Assert.Equal(1.0, data.LocationInfo.Timezone);
            Assert.Equal(2, data.Records.Count);
            // Hour 13 of the file is 12:00; minute 60 becomes 0; hour 24 is 23:00.
            Assert.Equal(new DateTime(2021, 6, 21, 12, 0, 0), data.Records[0].Time);
            Assert.Equal(new DateTime(2021, 6, 21, 23, 0, 0), data.Records[1].Time);
            Assert.Equal(500, data.Records[0].DirectNormalRadiation);
            Assert.Equal(18000, data.Records[0].DiffuseHorizontalIlluminance);
            Assert.Empty(new EpwImporter().GetSiteInfo(path).Records);
            // A comma-decimal culture still reads the file's dot decimals.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Assert.Equal(51.15, new EpwImporter().Import(path).LocationInfo.Latitude); }
            finally { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }
        }

        [Fact]
        public void EpwImport_ABlankStateLeavesTheSiteInItsColumns()
        {
            // LOCATION: city, state (blank here), country, source, WMO, latitude, longitude, time zone, elevation.
            var path = Path.Combine(Path.GetTempPath(), "drasavan_blankstate_" + Guid.NewGuid().ToString("N") + ".epw");
            var lines = new List<string> { "LOCATION,Singapore,,SGP,IWEC Data,486980,1.37,103.98,8.0,16.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            lines.Add("2021,6,21,13,60,?,15,10,1000,0,1300,1400,350,700,500,150,75000,50000,18000,9000,1,2");
            File.WriteAllLines(path, lines);
            try
            {
                var site = new EpwImporter().Import(path).LocationInfo;
                Assert.Equal((1.37, 103.98, 8.0), (site.Latitude, site.Longitude, site.Timezone));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ClimateSky_KeepsOnlyTheProjectsCustomDateRange()
        {
            // The Radiance programs (the stand-in) where the climate engines run them from.
            Environment.SetEnvironmentVariable("RADIANCE_BIN", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs")));
            // Daylight on 21 and 22 June; the project's custom range starts on 22 June.
            var name = "drasavan_custom_" + Guid.NewGuid().ToString("N");
            var epw = Path.Combine(Path.GetTempPath(), name + ".epw");
            var lines = new List<string> { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            for (int d = 21; d < 23; d++)
                for (int h = 1; h <= 24; h++)
                    lines.Add($"2021,6,{d},{h},60,?,15,10,80,100000,0,0,300,400,300,150,0,0,0,0,1,2");
            File.WriteAllLines(epw, lines);
            var project = ProjectDetails.Instance;
            var c = project.ClimateDaylighting;
            var saved = (project.WeatherInfo, c.UseClimateFileCustomDate, c.ClimateFileCustomStartDate, c.ClimateFileCustomEndDate);
            project.WeatherInfo = new EpwImporter().Import(epw);
            // Dates in the year the project defaults use (2020, a leap year), as a saved project holds them.
            (c.UseClimateFileCustomDate, c.ClimateFileCustomStartDate, c.ClimateFileCustomEndDate) = (true, new DateTime(2020, 6, 22), new DateTime(2020, 6, 30));
            try
            {
                // ClimateDaylightCalc asks for the Custom filter when the project uses its custom dates.
                var sky = CBDMPostProcess.GetInstance(CalculationType.SDA, Regulations.LEED)
                    .CreateSkyDistributions(new ClimateHour { SunriseToSunset = false }, epw, 1, ClimateFileDateFilter.Custom, false, true);
                // The hours the sky matrices are built from, and under a name of their own.
                var hours = File.ReadAllLines(sky.WeaFilepath).Skip(6).ToList();
                Assert.Equal(24, hours.Count);
                Assert.All(hours, l => Assert.StartsWith("6 22 ", l));
                Assert.Contains("-Custom-22-06-30-06", sky.RadianceSMXfilepath);
            }
            finally
            {
                (project.WeatherInfo, c.UseClimateFileCustomDate, c.ClimateFileCustomStartDate, c.ClimateFileCustomEndDate) = saved;
                foreach (var f in Directory.GetFiles(WEAImporter.GetRadianceFolder(), name + "*").Append(epw)) File.Delete(f);
            }
        }

        // The sky programs of stubs/Radiance, and a weather file (London) of one day's 24 hours, each hour's line given.
        static (string name, string epw) OneDayWeatherFile(string prefix, Func<int, string> hour)
        {
            Environment.SetEnvironmentVariable("RADIANCE_BIN", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs", "Radiance", "programs")));
            var name = prefix + Guid.NewGuid().ToString("N");
            var epw = Path.Combine(Path.GetTempPath(), name + ".epw");
            var lines = new List<string> { "LOCATION,Testville,-,GBR,SRC,037760,51.5,0.0,0.0,10.0" };
            for (int i = 1; i < 8; i++) lines.Add("HEADER" + i);
            for (int h = 1; h <= 24; h++)
                lines.Add(hour(h));
            File.WriteAllLines(epw, lines);
            return (name, epw);
        }

        [Fact]
        public void ClimateSky_TakesTheTwentyNinthOfFebruaryOfALeapYearsWeatherFile()
        {
            // A weather file of a leap year (8784 hours) holds 29 February; here its 24 hours alone.
            var (name, epw) = OneDayWeatherFile("drasavan_leapday_", h => $"2020,2,29,{h},60,?,15,10,80,100000,0,0,300,400,300,150,0,0,0,0,1,2");
            try
            {
                var sky = CBDMPostProcess.GetInstance(CalculationType.SDA, Regulations.LEED)
                    .CreateSkyDistributions(new ClimateHour { SunriseToSunset = false }, epw, 1, ClimateFileDateFilter.Whole_Year, false, true);
                var hours = File.ReadAllLines(sky.WeaFilepath).Skip(6).ToList();
                Assert.Equal(24, hours.Count);
                Assert.All(hours, l => Assert.StartsWith("2 29 ", l));
            }
            finally
            {
                foreach (var f in Directory.GetFiles(WEAImporter.GetRadianceFolder(), name + "*").Append(epw)) File.Delete(f);
            }
        }

        [Fact]
        public void ClimateSky_StepsWithinTheHourKeepEachHoursValueAtItsMiddle()
        {
            // Direct normal 100 W/m2 per hour of the day: hour 9 of the file (8:00-9:00) holds 900, stamped 8.5 in the sky file.
            var (name, epw) = OneDayWeatherFile("drasavan_steps_", h => $"2021,6,21,{h},60,?,15,10,80,100000,0,0,300,400,{100 * h},150,0,0,0,0,1,2");
            var project = ProjectDetails.Instance;
            var saved = project.WeatherInfo;
            project.WeatherInfo = new EpwImporter().Import(epw);
            try
            {
                // Occupied 8:00 to 10:00 in half hours.
                var sky = CBDMPostProcess.GetInstance(CalculationType.SDA, Regulations.LEED).CreateSkyDistributions(
                    new ClimateHour { SunriseToSunset = false, FilterHours = true, HrMin = 8, HrMax = 10, MinutesStep = 30 }, epw, 1, ClimateFileDateFilter.None, false, true);
                var direct = File.ReadAllLines(sky.WeaFilepath).Skip(6).Select(l => l.Split(' ')).ToDictionary(t => t[2], t => double.Parse(t[3]));
                Assert.Equal(new[] { "8.00", "8.50", "9.00", "9.50" }, direct.Keys);
                Assert.Equal(new[] { 850.0, 900, 950, 1000 }, direct.Values);
            }
            finally
            {
                project.WeatherInfo = saved;
                foreach (var f in Directory.GetFiles(WEAImporter.GetRadianceFolder(), name + "*").Append(epw)) File.Delete(f);
            }
        }

        [Fact]
        public void CbdmPostProcess_SdaLeed_HoursTargetAndLitArea()
        {
            var face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(2, 0, 0), new Point3D(2, 2, 0), new Point3D(0, 2, 0) });
            face.CalculateArea();
            var room = new Room { Face = face, DaylightAutonomyResults = new double[8] };
            room.AreaGridPoints = new List<GridPoint>
            {
                new GridPoint(new LightVector(0.5, 1, 0), new LightVector(0, 0, 1), null) { Area = 2 },
                new GridPoint(new LightVector(1.5, 1, 0), new LightVector(0, 0, 1), null) { Area = 2 },
            };
            room.LitAreas[CalculationType.SDA] = new DoubleArrayWrapper(new double[4]);
            // Targets: 300 lux for at least half of the occupied hours.
            room.ClimateCalcFactors[Regulations.LEED] = new Dictionary<CalculationType, DoubleArrayWrapper>
            {
                { CalculationType.SDA, new DoubleArrayWrapper(new double[] { 300, 0.5, 0 }) }
            };

            var post = CBDMPostProcess.GetInstance(CalculationType.SDA, Regulations.LEED);
            post.SetTragetsBy(room, 4);
            var hourly = new[] { new double[] { 400, 400, 400, 100 }, new double[] { 100, 100, 400, 100 } };
            for (int g = 0; g < 2; g++)
            {
                double[] achieved = null;
                foreach (var lux in hourly[g]) post.UpdateAchievedTargets(lux, ref achieved);
                room.AreaGridPoints[g].Results = achieved;
            }
            post.ProcessResults(room, GROUPS.PROPOSED, null);

            // Only the first point reaches 300 lux for 3 of 4 hours.
            Assert.Equal(2, room.LitAreas[CalculationType.SDA].Result[3], 6);
            Assert.Equal(250, room.DaylightAutonomyResults[6], 6);
            Assert.Equal(4, room.ClimateCalcFactors[Regulations.LEED][CalculationType.SDA].Result[2], 6);
        }

        [Fact]
        public void CbdmPostProcess_AseLeed_CountsAQuarterHourStepAsAQuarterOfAnHour()
        {
            var (name, epw) = OneDayWeatherFile("drasavan_ase_", h => $"2021,6,21,{h},60,?,15,10,80,100000,0,0,300,400,300,150,0,0,0,0,1,2");
            var project = ProjectDetails.Instance;
            var saved = project.WeatherInfo;
            project.WeatherInfo = new EpwImporter().Import(epw);
            try
            {
                // Occupied 8:00 to 10:00 in quarter hours, each at the 1000 lux limit: 2 hours, as RayASECalc sets it up.
                var post = CBDMPostProcess.GetInstance(CalculationType.ASE, Regulations.LEED);
                post.CreateSkyDistributions(new ClimateHour { SunriseToSunset = false, FilterHours = true, HrMin = 8, HrMax = 10, MinutesStep = 15 }, epw, 1, ClimateFileDateFilter.None, false, true);
                var room = new Room { DaylightAutonomyResults = new double[8] };
                room.ClimateCalcFactors[Regulations.LEED] = new Dictionary<CalculationType, DoubleArrayWrapper> { { CalculationType.ASE, new DoubleArrayWrapper(new double[] { 1000, 250, 0 }) } };
                post.SetTragetsBy(room, post.skyVectorsDirect6.GetLength(1));
                double[] achieved = null;
                for (int i = 0; i < post.skyVectorsDirect6.GetLength(1); i++) post.UpdateAchievedTargets(1000, ref achieved);
                Assert.Equal(2, room.DaylightAutonomyResults[7], 6);
                Assert.Equal(2, achieved[0], 6);
            }
            finally
            {
                project.WeatherInfo = saved;
                foreach (var f in Directory.GetFiles(WEAImporter.GetRadianceFolder(), name + "*").Append(epw)) File.Delete(f);
            }
        }

        [Fact]
        public void RoomContour_HalfLitRoomGivesHalfTheArea()
        {
            var face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(4, 4, 0), new Point3D(0, 4, 0) }) { Normal = new Vector(0, 0, 1) };
            var room = new Room { Face = face, GridSpacing = 0.5 };
            var bll = new RoomBll(false);
            face.CreatePrimeterValues(0.5);
            face.CreateGridPoints(0.5, 0.25);
            // Points west of x = 2 see the sky (1), the rest do not (0); the 0.5 contour runs at x = 2.
            foreach (var gp in room.PerimeterGridPoints.Concat(room.AreaGridPoints)) gp.Results = new double[] { gp.Point.X < 2 ? 1 : 0, 0 };
            room.LitAreas[CalculationType.ROL] = new DoubleArrayWrapper(new double[4]);
            room.ContourFaces = Enumerable.Range(0, 20).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray();
            bll.CalculateContour(room, 0.5, CalculationType.ROL, GROUPS.EXISTING);
            Assert.Equal(8, room.LitAreas[CalculationType.ROL].Result[0], 0.1);
            Assert.Single(room.ContourFaces[0].Faces);
        }

        [Fact]
        public void AmenityOnAWall_GridAndContourLieInTheWallsPlane()
        {
            // The AutoCAD amenity register (AcadAmenityRegisterBll) hands faces that are not horizontal to the base
            // grid and triangles; the amenity calculation contours that grid in the face's plane.
            var wall = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(4, 0, 0), new Point3D(4, 0, 3), new Point3D(0, 0, 3) }) { Normal = new Vector(0, -1, 0) };
            var amenity = new Amenity { Face = wall, GridSpacing = 0.5 };
            var bll = new AmenityBll(false);
            bll.CreateGridPoints(amenity);
            var points = amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints).ToList();
            Assert.All(points, gp => Assert.True(Math.Abs(gp.Point.Y) < 1e-6 && gp.Point.Z > -1e-6 && gp.Point.Z < 3 + 1e-6));
            // The result falls from 1 to 0 along the wall; the 0.45 contour runs at x = 2.2, lighting 2.2 x 3 of the wall.
            foreach (var gp in points) gp.Results = new double[] { 1 - gp.Point.X / 4, 0 };
            amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[3]);
            amenity.ContourFaces = Enumerable.Range(0, 20).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray();
            bll.CalculateContour(amenity, 0.45, CalculationType.AMENITY, GROUPS.EXISTING);
            Assert.Equal(6.6, amenity.LitAreas[CalculationType.AMENITY].Result[0], 0.1);
        }

        [Fact]
        public void AmenityLShapes_LitAreaOfTheTurnedAndTheSlopedOne()
        {
            // An L-shaped garden (6 x 6 less a 3 x 3 corner), registered with its grid and triangles (AcadAmenityRegisterBll).
            // Turned 30 degrees, every point gets 150 minutes of sun and the engine contours at 120 minutes
            // (RayAmenityCalc.CalcAmenities): the triangulation holds no triangle on an outline edge by the inner corner;
            // the lit area is the 27 m2. Sloped 30 degrees up, triangles outside the outline are dropped in its own plane:
            // its sun falls off across it and x < 3.3 reaches the contour, 18.9 m2 lit.
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            var l = new[] { (0.0, 0.0), (6.0, 0.0), (6.0, 3.0), (3.0, 3.0), (3.0, 6.0), (0.0, 6.0) };
            double LitArea(Face face, double spacing, Func<GridPoint, double> result, double contour)
            {
                var amenity = new Amenity { Face = face, GridSpacing = spacing };
                var bll = new AmenityBll(false);
                bll.CreateGridPoints(amenity);
                bll.CreateTriangles(amenity);
                foreach (var gp in amenity.PerimeterGridPoints.Concat(amenity.AreaGridPoints)) gp.Results = new double[] { result(gp), 0 };
                amenity.LitAreas[CalculationType.AMENITY] = new DoubleArrayWrapper(new double[2]);
                amenity.ContourFaces = Enumerable.Range(0, 20).Select(i => new ContourFacesWrapper(new List<Face>())).ToArray();
                bll.CalculateContour(amenity, contour, CalculationType.AMENITY, GROUPS.EXISTING);
                return amenity.LitAreas[CalculationType.AMENITY].Result[0];
            }
            var turned = new Face(l.Select(p => new Point3D(p.Item1 * c - p.Item2 * s, p.Item1 * s + p.Item2 * c, 0)).ToList()) { Normal = new Vector(0, 0, 1) };
            Assert.Equal(27, LitArea(turned, 0.3, gp => 150, 119.999), 1);
            var sloped = new Face(l.Select(p => new Point3D(p.Item1, p.Item2 * c, p.Item2 * s)).ToList()) { Normal = new Vector(0, -s, c) };
            Assert.Equal(18.9, LitArea(sloped, 0.3001, gp => 1 - gp.Point.X / 6, 0.45), 1);
        }

        [Fact]
        public void ResultImage_IsLaidOutInTheFrameTheImageIsPlacedIn()
        {
            // The climate writers set the texturing face's Transformation to the room's window-aligned frame, make the
            // image (CreateImageFromContour) and place it over the face's box in that frame (AddImageAndCrop).
            // A 4 x 1 room turned 45 degrees with its window on a long side: the image is 4 : 1, not the world box's 1 : 1.
            double c = Math.Sqrt(0.5);
            var face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(4 * c, 4 * c, 0), new Point3D(3 * c, 5 * c, 0), new Point3D(-c, c, 0) }) { Normal = new Vector(0, 0, 1) };
            var window = new Window { Face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(4 * c, 4 * c, 0), new Point3D(4 * c, 4 * c, 1), new Point3D(0, 0, 1) }) { Normal = new Vector(c, -c, 0) } };
            var room = new Room { Face = face, GridSpacing = 0.25, Windows = new List<Window> { window } };
            face.Transformation = room.GetAlignedCoordinateSystem().Matrix;
            var points = new List<GridPoint> { new GridPoint { Point = new LightVector(2 * c, 2 * c, 0), Results = new double[] { 1 } } };
            var film = new RoomBll(false).CreateImageFromContour(face, 0.25, points, 0, 401, FilterMode.Triangle);
            Assert.Equal(4.0, (double)(film.Width - 1) / (film.Height - 1), 1);
            // Banded twice (each call normalises the weights first), the film keeps its values.
            double min = -1, max = -1;
            film.GetColourBanding((v, a, b) => System.Drawing.Color.Black, 1, false, ref min, ref max).Dispose();
            double max1 = max;
            min = max = -1;
            film.GetColourBanding((v, a, b) => System.Drawing.Color.Black, 1, false, ref min, ref max).Dispose();
            Assert.Equal(max1, max, 6);
        }

        [Fact]
        public void ResultImage_CopiesWithItsValues()
        {
            // A copy (Clone) of the single-channel film CreateImageFromContour makes of one grid point.
            var face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 1, 0), new Point3D(0, 1, 0) }) { Normal = new Vector(0, 0, 1) };
            var film = new RoomBll(false).CreateImageFromContour(face, 0.5, new List<GridPoint> { new GridPoint { Point = new LightVector(0.5, 0.5, 0), Results = new double[] { 1 } } }, 0, 3, FilterMode.Triangle);
            var copy = film.Clone();
            Assert.NotEqual(0, film.GetPixel(1, 1).radiance);
            Assert.Equal(film.GetPixel(1, 1).radiance, copy.GetPixel(1, 1).radiance);
        }
    }
}
