using System;
using DrasaVan.BusinessLayer.Calculation;
using IxmeRa;
using Xunit;

namespace EvdeFen.Tests
{
    public class SunposServiceTests
    {
        // Hosted as Program.HostSunposService does. Mono's named-pipe transport carries no call (its
        // NetNamedPipeBinding admits only duplex-session channels, which its pipe channel factory and
        // listener don't build), so the position is asked of the hosted service class itself.
        [Fact]
        public void HostsAndComputesSunPosition()
        {
            var host = new SunPosHost();
            Assert.True(host.HostNetNamedPipeService(typeof(ISunPosService), typeof(SunposService), new Uri("net.pipe://localhost/7"), "PipeSunPosition"));
            Assert.True(host.IsOpen);
            host.Close();
            Assert.True(host.IsClosed);
            // Mono's pipe listener keeps a pool thread in WaitForConnection past Close; connect once so it ends before the
            // runner unloads the test domain (aborting it there crashes Mono).
            using (var client = new System.IO.Pipes.NamedPipeClientStream(".", @"7\PipeSunPosition")) client.Connect(10000);

            ISunPosService service = new SunposService();
            double zenith = 0, azimuth180 = 0, azimuth = 0, incidence = 0, transit = 0, sunrise = 0, sunset = 0;
            // Golden, Colorado, 17 Oct 2003 12:30:30 UTC-7: the published reference of the solar position algorithm
            service.Calculate_Spa(2003, 10, 17, 12, 30, 30, 67, -7, -105.1786f, 39.742476f, 1830.14f, 820, 11, 30, -10, 0.5667f, 3,
                ref zenith, ref azimuth180, ref azimuth, ref incidence, ref transit, ref sunrise, ref sunset);
            Assert.Equal(50.1116, zenith, 0.01);
            Assert.Equal(194.3402, azimuth, 0.01);
            Assert.Equal(14.3402, azimuth180, 0.01); // westward from south: SunLocation's sun dots take this one
            Assert.Equal(25.187, incidence, 0.01);
            Assert.InRange(sunrise, 6.19, 6.23);

            service.Calculate_Spa(2003, 10, 17, 0, 0, 0, 67, -7, -105.1786f, 39.742476f, 1830.14f, 820, 11, 30, -10, 0.5667f, 0,
                ref zenith, ref azimuth180, ref azimuth, ref incidence, ref transit, ref sunrise, ref sunset);
            Assert.True(zenith > 90);
        }
    }
}
