using System;

namespace TeachDesktop
{
    /// <summary>
    /// The log under the name these files use; it forwards to Logger.
    /// </summary>
    public static class AppLog
    {
        public static void Info(string message)
        {
            Logger.nj(message);
        }

        public static void Error(string message, Exception exception)
        {
            Logger.nk(message, exception);
        }
    }
}
