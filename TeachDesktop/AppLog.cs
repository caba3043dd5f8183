using System;
using System.IO;

namespace TeachDesktop
{
    /// <summary>
    /// Appends timestamped lines, and the exception where there is one, to the log file in the
    /// program's data folder.
    /// </summary>
    public static class AppLog
    {
        private static readonly object SyncRoot = new object();

        public static void Info(string message)
        {
            Write("INFO", message, null);
        }

        public static void Error(string message, Exception exception)
        {
            Write("ERROR", message, exception);
        }

        private static void Write(string level, string message, Exception exception)
        {
            var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message
                + (exception == null ? string.Empty : Environment.NewLine + exception) + Environment.NewLine;
            try
            {
                lock (SyncRoot)
                {
                    File.AppendAllText(DataFolder.PathOf("launcher.log"), line);
                }
            }
            catch (IOException)
            {
                // A log line that cannot be written is dropped, so logging never breaks the caller.
            }
        }
    }
}
