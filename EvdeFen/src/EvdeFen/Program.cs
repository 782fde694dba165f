/*
 * Sets the thread's default decimal separator and adds console logging, then hosts the sun
 * position service over a named pipe while a named mutex keeps one instance running. It blocks
 * until Abort turns true, then closes the host.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using IxmeRa;
using System;
using System.Threading;

namespace EvdeFen
{
    class Program
    {
        static void Main(string[] args)
        {
            Helper.SetDefaultThreadNumberDecimalSeparator();
            Helper.Logger.AddConsoleListener();

            Program prog = new Program();
            prog.HostSunposService();
        }


        /// <summary>
        /// Volatile, so the wait loop below rereads the flag on each pass instead of caching it.
        /// </summary>
        public static volatile bool Abort = false;
        private static string mutex_id = "SELLARIO SUNPOS SERVICE";

        private void HostSunposService()
        {
            Mutex mut = new Mutex(false, mutex_id);
            using (mut)
            {
                // A zero timeout returns at once; false means another process owns the mutex, so
                // this one exits.
                if (!mut.WaitOne(0, false))
                {
                    Console.WriteLine("Instance Already Running!", "Error");
                    return;
                }

                SunPosHost host = new SunPosHost();

                var res = host.HostNetNamedPipeService(serviceInterfaceType: typeof(ISunPosService),
                                                       serviceImplementedType: typeof(SunposService),
                                                       serviceUri: new Uri("net.pipe://localhost/7"),
                                                       endpointAddress: "PipeSunPosition");
                // Only a true result counts as hosted; on failure it waits for a key before
                // exiting.
                if (res)
                {
                    Console.WriteLine("SELLARIO SunPosition Service is hosted.");                    
                }
                else
                {
                    Console.WriteLine("Cannot host SunPosition Service. Press any key to exit.");
                    Console.ReadKey();
                    return;
                }

                Console.WriteLine();

                // Busy-waits while the mutex stays owned, so later instances keep exiting.
                while (!Abort) { }
                Console.WriteLine("Shuting down the SunPosition Service. Please wait..");
                host.Close();
                return;
            }
        }
    }
}
