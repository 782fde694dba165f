/*
 * Checks that the calculation factory in GPU mode returns wrapper classes from the
 * MBSGPUNativeWrapper assembly, and checks one result pass of the DF calculation. The static
 * constructor builds a temporary ProgramFiles tree in which the bundle's Contents folder is a
 * symbolic link to the test output folder, and sets ProgramFiles to that tree before any test
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using Xunit;
using static BridaNex.Helper;

namespace MBSGPUNativeWrapper.Tests
{
    public class GpuCalculationTests
    {
        static GpuCalculationTests()
        {
            // The AutoCAD installation folder, $ProgramFiles/Autodesk/ApplicationPlugins/Brirolia.bundle/Contents,
            // links to the output folder, where DravoVan.exe, MBSGPUNativeWrapper.dll and the native stand-in are.
            var root = Path.Combine(Path.GetTempPath(), "mbsgpu-tests", "ProgramFiles");
            var bundle = Path.Combine(root, "Autodesk", "ApplicationPlugins", "Brirolia.bundle");
            Directory.CreateDirectory(bundle);
            // With -sfn, a link left by an earlier run is replaced instead of a new link being
            // nested inside it. TrimEnd removes the trailing slash from the link target.
            Process.Start("ln", $"-sfn \"{AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')}\" \"{Path.Combine(bundle, "Contents")}\"").WaitForExit();
            Environment.SetEnvironmentVariable("ProgramFiles", root);
        }

        /// <summary>
        /// Every test goes through this helper, so each calculation is created in GPU mode with the
        /// same two trailing arguments.
        /// </summary>
        static CalculationBll Gpu(CalculationType type, Regulations reg) => CalculationFactory.CreateCalculation(RenderingMethod.GPU, type, reg, 64, 64);

        [Theory]
        [InlineData(CalculationType.AMENITY, Regulations.LEED, "CLI.AmenityCalculation")]
        [InlineData(CalculationType.Daylight, Regulations.LEED, "CLI.ROLCalculation")]
        [InlineData(CalculationType.SUNATPOINT, Regulations.LEED, "CLI.VSCCalculation")]
        [InlineData(CalculationType.DEWPOINT, Regulations.LEED, "CLI.ADFCalculation")]
        [InlineData(CalculationType.APSH, Regulations.LEED, "CLI.APSHCalculation")]
        [InlineData(CalculationType.SE, Regulations.EN17037, "CLI.APSHCalculation")]
        [InlineData(CalculationType.DaylightFactor, Regulations.LEED, "CLI.DFCalculation")]
        [InlineData(CalculationType.SDA, Regulations.LEED, "CLI.SDACalculation")]
        [InlineData(CalculationType.DI, Regulations.BREEAM, "CLI.DIBREEAMCalculation")]
        [InlineData(CalculationType.UDI, Regulations.EFA, "CLI.UDICalculation")]
        [InlineData(CalculationType.ASE, Regulations.LEED, "CLI.ASECalculation")]
        [InlineData(CalculationType.SGA, Regulations.EN17037, "CLI.SGACalculation")]
        public void GpuMode_CreatesTheWrapperCalculation(CalculationType type, Regulations reg, string name)
        {
            var calc = Gpu(type, reg);
            // SE under EN17037 maps to the same class as APSH, so the class name alone cannot tell
            // the two apart.
            Assert.Equal(name, calc.GetType().FullName);
            Assert.Equal("MBSGPUNativeWrapper", calc.GetType().Assembly.GetName().Name);
            // CalcType keeps the requested type even where the class is shared, for example SE in
            // the APSH class.
            Assert.Equal(type, calc.CalcType);
            ((IDisposable)calc).Dispose();
        }

        [Fact]
        public void DFCalculation_ProcessesResultsOnItsCpuEngine()
        {
            // An overcast sky at latitude 51.5 at noon on 21 June; MakeMax100 rescales it before
            // the result pass reads it.
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(SkyType.Overcast, 0, 51.5, 0, new DateTime(2020, 6, 21, 12, 0, 0), "");
            SkyIlluminance.SkyDistribution.MakeMax100();
            var face = new Face(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(5, 0, 0), new Point3D(5, 1, 0), new Point3D(0, 1, 0) });
            var room = new Room { Face = face, AreaGridPoints = new List<GridPoint>() };
            // Two grid points, with results of [0, 200] over 2 m² and [0, 50] over 3 m².
            foreach (var (df, area) in new[] { (200.0, 2.0), (50.0, 3.0) })
                room.AreaGridPoints.Add(new GridPoint { Results = new[] { 0, df }, Area = area });
            // The ROLDF entry has to exist before ProcessResult runs; its third value, 100, is the
            // target used in the check below.
            room.LitAreas[CalculationType.ROLDF] = new DoubleArrayWrapper(new double[] { 0, 0, 100 });

            // The expected 2 means only the first point's 2 m² is counted; the 3 m² point at 50 is
            // left out.
            Gpu(CalculationType.DaylightFactor, Regulations.RightsOfLight).ProcessResult(room, GROUPS.PROPOSED, null);

            // Rights of light: the area lit to at least 1 % (the target 100 x 0.01) of the sky maximum.
            Assert.Equal(2, room.LitAreas[CalculationType.ROLDF].Result[1], 6);
        }
    }
}
