using BridaNex;
using IxmeRa;
using System;
using System.Threading;

namespace BriroliaService
{
    /// <summary>
    /// The calculation service LocalTask starts with the port and the mutex id as arguments; it
    /// hosts RasterizeService at net.tcp://localhost:port/IxmeRa/RasterizeService/ until it is stopped.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Helper.SetDefaultThreadNumberDecimalSeparator();
            Helper.Logger.AddConsoleListener();

            // One service runs per mutex id (one for CPU work, one for GPU work).
            using (var mut = new Mutex(false, args[1]))
            {
                if (!mut.WaitOne(0, false))
                {
                    Console.WriteLine("Instance Already Running!");
                    return;
                }

                var host = new TcpHost();
                if (!host.HostTcpService(typeof(IMBSService), new RasterizeService(), "localhost", args[0], "IxmeRa/RasterizeService/"))
                {
                    Console.WriteLine("Cannot host SELLARIO Calculation Service.");
                    return;
                }

                Console.WriteLine("SELLARIO Calculation Service is hosted on port " + args[0] + ".");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
