using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Galbenia.Logging
{
    /// <summary>
    /// The framework's log: each entry goes to System.Diagnostics.Trace (its listeners come from
    /// the site's configuration).
    /// </summary>
    public static partial class Log
    {
        public static void Info(string message)
        {
            Write("Info", message, null);
        }

        public static void Warn(string message)
        {
            Write("Warn", message, null);
        }

        public static void Error(string message)
        {
            Write("Error", message, null);
        }

        /// <summary>Logs a record (e.g. an anonymous object) as its JSON text.</summary>
        public static void Error(object message)
        {
            Error(message as string ?? JsonConvert.SerializeObject(message));
        }

        public static void Error(string message, Exception exception)
        {
            Write("Error", message, exception);
        }

        public static void Fatal(string message, Exception exception)
        {
            Write("Fatal", message, exception);
        }

        /// <summary>An error given as text alone (a report already formatted by the caller).</summary>
        public static void ErrorText(string text)
        {
            Write("Error", text, null);
        }

        private static void Write(string level, string message, Exception exception)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message
                + (exception != null ? Environment.NewLine + exception : null);
            if (level == "Info")
            {
                Trace.TraceInformation(line);
            }
            else if (level == "Warn")
            {
                Trace.TraceWarning(line);
            }
            else
            {
                Trace.TraceError(line);
            }
        }
    }
}
