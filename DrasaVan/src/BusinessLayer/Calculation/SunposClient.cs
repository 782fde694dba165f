/*
 * Runs sun position calculations in a separate service process, reached over a WCF named pipe.
 * ConnectToSunposService must succeed before CallSunPosService or KillService, because both use
 * the proxy that it creates. Connecting starts the process when it is not running and retries
 * until the service answers a test call with 1. Each calculation repeats that test, then hands
 * every input to the service and gets the results back through ref parameters.
 */
using BridaNex;
using static BridaNex.Helper;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;

namespace DrasaVan.BusinessLayer.Calculation
{
    public class SunposClient
    {
        private ChannelFactory<ISunPosService> pipeFactory;
        private ISunPosService sunposProxy;
        private Process process;

        /// <summary>
        /// Run the SUNPOS service EXE
        /// </summary>
        public void RunSunPosService()
        {
            string path;
     
            // On macOS the executable is launched through Mono from the global config folder, with
            // its path and the service argument quoted so that spaces in the path still work; on
            // other platforms it is started directly from the folder of the running assembly.
            if (Helper.PlatFormID == PlatformID.MacOSX)
            {
                path = string.Format("{0}", Path.Combine(Helper.GetConfigGlobalFolder(), "EvdeFen.exe"));
                path = string.Format("\"{0}\" \"{1}\"",path, "SunposService");

                var psi = new ProcessStartInfo();
                psi.FileName = String.Format("/Library/Frameworks/Mono.framework/Versions/Current/bin/mono", new object[0]);
                psi.Arguments = path;

                process = Process.Start(psi);
            }
            else
            {
                path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EvdeFen.exe");
                process = Process.Start(path, "SunposService");
            }
        }

        /// <summary>
        /// Calculate the current position of any planet above a certain place at a certain time and other related values using the sunpos service
        /// </summary>
        public void CallSunPosService(int spa_year, int spa_month, int spa_day, int spa_hour, int spa_minute,
                                        int spa_second, float delta_t, float timezone, float longitude,
                                        float latitude, float elevation, float pressure, float temperature,
                                        float slope, float azm_rotation, float atmos_refract,
                                        int spa_function,
                                        ref double zenith, ref double azimuth180, ref double azimuth, ref double incidence,
                                        ref double suntransit, ref double sunrise, ref double sunset)
        {
            // An empty test call checks the service before each calculation; any reply other than
            // 1 throws before Calculate_Spa runs, so the ref outputs keep the caller's values.
            if(sunposProxy.Test("") != 1)
            {
                throw new Exception("SunposService is not responding.");
            }

            sunposProxy.Calculate_Spa(spa_year, spa_month, spa_day, spa_hour, spa_minute, spa_second, delta_t, timezone, longitude,
            latitude, elevation, pressure, temperature, slope, azm_rotation, atmos_refract, spa_function,
            ref zenith, ref azimuth180, ref azimuth, ref incidence, ref suntransit, ref sunrise, ref sunset);

        }

        /// <summary>
        /// Closes the service and kills it
        /// </summary>
        public void KillService()
        {
            // Only the pipe connection is aborted here; the process field is not used.
            sunposProxy.AbortConnection();
        }

        /// <summary>
        /// Attempt to connect to a pipe waiting with a timeout of 30 seconds, in 1 second intervals.
        /// </summary>
        public void ConnectToSunposService()
        {
            int reply = 0;

            int attempt = 0;
            // Each attempt starts the service process if it is not running and waits one second, so a failing
            // service costs up to 30 seconds.
            while (attempt < 30)
            {
                // Starts the service if it was never launched or has exited since the last
                // attempt.
                if (process == null || process.HasExited)
                    RunSunPosService();
                Thread.Sleep(1000);
                try
                {
                    // The address is fixed, so the service has to listen on exactly this pipe
                    // name.
                    EndpointAddress epa = new EndpointAddress("net.pipe://localhost/7/PipeSunPosition");
                    pipeFactory = new ChannelFactory<ISunPosService>(new NetNamedPipeBinding(), epa);

                    sunposProxy = pipeFactory.CreateChannel();

                    if (sunposProxy == null)
                    {
                        throw new Exception("failed to create Channel for SunposService.");
                    }

                    reply = sunposProxy.Test("Sunpos Service Test Request Received...\n");

                    // Breaking here leaves reply at 1, so the check after the loop passes and
                    // attempt is not incremented.
                    if (reply == 1)
                    {
                        Logger.Log("Sunpos Service is up and running.");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Exception on running sunpos service.");
                }

                // After a failed attempt the factory is aborted before a new one is made; the
                // pre-increment makes the log count attempts from 1 to 30.
                if (pipeFactory != null)
                    pipeFactory.Abort();
                Logger.Log("failed to connect to service. Trying again {0}", ++attempt);
            }

            // Reached with reply not 1 only when all 30 attempts failed, either by throwing or by
            // a test reply other than 1.
            if (reply != 1)
            {
                Logger.Log("Sunpos Service is not responsive.");
                throw new Exception("Sunpos Service is not responsive.");
            }
        }
    }
}
