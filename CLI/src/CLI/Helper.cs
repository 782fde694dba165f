using System;
using System.IO;

namespace CLI
{
    /// <summary>
    /// The CUDA log (SELLARIOCudaLog.txt in the job folder) that the GPU render form, the model
    /// conversion and the GPU calculations write to. With no log open, messages go to the console.
    /// </summary>
    public static class Helper
    {
        private static readonly object sync = new object();
        private static StreamWriter logfile;

        public static void OpenLogfile(string path)
        {
            lock (sync)
            {
                logfile?.Dispose();
                logfile = new StreamWriter(path, true) { AutoFlush = true };
            }
        }

        public static void Log(string message)
        {
            lock (sync)
            {
                if (logfile != null)
                    logfile.WriteLine(message.TrimEnd('\n'));
                else
                    Console.WriteLine(message.TrimEnd('\n'));
            }
        }

        public static void CloseLogfile()
        {
            lock (sync)
            {
                logfile?.Dispose();
                logfile = null;
            }
        }
    }
}
