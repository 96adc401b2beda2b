/*
 * Writes log lines, each with a timestamp and a level, to AppLog.log inside a folder under the
 * user's roaming application data. Info and both Error overloads all go through Write. The
 * overload that takes an exception appends the exception's text on the next line.
 */
using System;
using System.IO;

namespace DorvaTra.AppLog
{
    /// <summary>
    /// Appends dated lines to AppLog.log in the add-in's working folder.
    /// </summary>
    public static class Logger
    {
        static readonly object sync = new object();

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        static void Write(string level, string message)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torrivio Spelling Suite");
            // The lock keeps lines written from different threads of this process from
            // interleaving.
            lock (sync)
            {
                // Creating the folder on every write means a folder deleted while the add-in runs
                // is made again.
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "AppLog.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
