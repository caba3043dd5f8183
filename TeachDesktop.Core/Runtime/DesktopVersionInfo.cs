using System.Reflection;

namespace TeachDesktop.Core.Runtime
{
    public static class DesktopVersionInfo
    {
        /// <summary>
        /// The version of the running program, or of this library when no program assembly is known.
        /// </summary>
        public static string GetCurrentVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(DesktopVersionInfo).Assembly).GetName().Version.ToString();
        }
    }
}
