namespace BridaNex
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Holds the logger, reached as Helper.Logger.
    /// </summary>
    public abstract partial class Helper
    {

    /// <summary>
    /// The logger.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Represents the filepath.
        /// </summary>
        private string filepath = string.Empty;

        /// <summary>
        /// Gets or sets the log file path.
        /// </summary>
        public string LogFilePath
        {
            get { return this.filepath; }
            set { this.filepath = value; }
        }

        /// <summary>
        /// Adds the console listener.
        /// </summary>
        public static void AddConsoleListener()
        {
            // check if already to avoid duplicate
            foreach (var item in Trace.Listeners)
            {
                // The fixed name is what makes repeat calls a no-op, so renaming the listener
                // elsewhere would allow a second console listener.
                if (((TraceListener)item).Name == "consoleTracer")
                {
                    return;
                }
            }

            // The true argument routes trace output to standard error rather than standard output.
            var listener = new ConsoleTraceListener(true)
            {
                Name = "consoleTracer"
            };
            Trace.Listeners.Add(listener);
            Trace.AutoFlush = true;
        }

        /// <summary>
        /// adds a log file listener.
        /// </summary>
        /// <param name="path">The path to the log file.</param>
        public static void AddListener(string path)
        {
            // check if already to avoid duplicate
            try
            {
                foreach (var item in Trace.Listeners)
                {
                    // File listeners are named by their path, so the same path is only added once.
                    if (((TraceListener)item).Name == path)
                    {
                        return;
                    }
                }

                // Opening the file can throw, for example on a bad path or missing access; the
                // failure is only written to the console and no listener is added.
                var listener = new TextWriterTraceListener(path);
                Trace.Listeners.Add(listener);
                // The new listener is the last in the collection, so the name is set through that
                // index right after Add.
                Trace.Listeners[Trace.Listeners.Count - 1].Name = path;
                Trace.AutoFlush = true;
            }
            catch (Exception ex)
            {
                string msg = ex.Message + " " + ex.Source;
                Console.WriteLine("Cannot add listener: " + msg);
            }
        }

        /// <summary>
        /// adds a listener.
        /// </summary>
        /// <param name="listener">The listener to be added.</param>
        public static void AddListener(TraceListener listener)
        {
            // check if already to avoid duplicate
            try
            {
                // check if existing listener to remove in case the listener is overwritten
                foreach (TraceListener item in Trace.Listeners)
                {
                    // A listener with the same name is removed first so that the new one replaces
                    // it rather than writing twice.
                    if (listener.Name == item.Name)
                    {
                        // Removal by name deletes the first listener with that name, and the loop
                        // stops at once because the collection has just changed.
                        Trace.Listeners.Remove(item.Name);
                        if (!ReferenceEquals(item, listener))
                        {
                            item.Dispose();
                        }

                        break;
                    }
                }

                // add the listener to list
                Trace.Listeners.Add(listener);
                Trace.AutoFlush = true;
            }
            catch (Exception ex)
            {
                string msg = ex.Message + " " + ex.Source;
                Console.WriteLine("Cannot add listener: " + msg);
            }
        }

        /// <summary>
        /// remove a log file listener.
        /// </summary>
        /// <param name="listener">The listener to be removed.</param>
        public static void RemoveListener(TraceListener listener)
        {
            if (listener == null)
            {
                return;
            }

            try
            {
                foreach (TraceListener item in Trace.Listeners)
                {
                    if (listener.Name == item.Name)
                    {
                        // Matching is by name only, so any listener with the same name is removed,
                        // not just this instance.
                        Trace.Listeners.Remove(item.Name);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message + " " + ex.Source;
                Console.WriteLine("Cannot add listener: " + msg);
            }
        }

        /// <summary>
        /// The log method.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">the argument to the format.</param>
        public static void Log(string format, params object[] args)
        {
            try
            {
                // A format string whose placeholders do not match args throws here and ends in the
                // console fallback.
                string msg = string.Format(format, args);
                // Each entry is prefixed with a dash and the local time and ends with an extra
                // newline, leaving a blank line between entries.
                msg = string.Format("-{0}: {1}{2}", DateTime.Now, msg, Environment.NewLine);
                Trace.WriteLine(msg);
            }
            catch (Exception ex)
            {
                string msg = ex.Message + " " + ex.Source;
                Console.WriteLine("cannot log the msg: " + msg);
            }
        }

        /// <summary>
        /// log a message. Simple overload for the application.
        /// </summary>
        /// <param name="msg">The message.</param>
        public static void Log(string msg)
        {
            try
            {
                msg = string.Format("-{0}: {1}{2}", DateTime.Now, msg, Environment.NewLine);
                Trace.WriteLine(msg);
            }
            catch (Exception ex)
            {
                string msg1 = ex.Message + " " + ex.Source;
                Console.WriteLine("cannot log the msg: " + msg1);
            }
        }

        /// <summary>
        /// log a message. Simple overload for the application.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="category">The category.</param>
        public static void Log(string msg, LogCategory category)
        {
            try
            {
                msg = string.Format("-{0}: {1}{2}", DateTime.Now, msg, Environment.NewLine);
                // The category is passed as the trace category, which listeners write before the
                // message.
                Trace.WriteLine(msg, category.ToString());
            }
            catch (Exception ex)
            {
                string msg1 = ex.Message + " " + ex.Source;
                Console.WriteLine("cannot log the msg: " + msg1);
            }
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="msg">The message.</param>
        /// <param name="category">The category.</param>
        public static void Log(Exception ex, string msg = "", LogCategory category = LogCategory.Any)
        {
            try
            {
                // A newline is appended only when a message is given, so an empty message adds no
                // blank line before the exception text.
                msg = msg == string.Empty ? msg : string.Format("{0}{1}", msg, Environment.NewLine);
                msg = string.Format("-{0}: {1}Exception:{2}{3}Stack Trace:{4}{3}Source:{5}", DateTime.Now, msg, ex.Message, Environment.NewLine, ex.StackTrace, ex.Source);
                Trace.WriteLine(msg, category.ToString());
                // Flushed explicitly so the exception is written even if the process ends soon
                // after.
                Trace.Flush();
            }
            catch (Exception ex2)
            {
                string message = ex2.Message + " " + ex2.Source;
                Console.WriteLine("cannot log the msg: " + message);
            }
        }
    }
}
}
