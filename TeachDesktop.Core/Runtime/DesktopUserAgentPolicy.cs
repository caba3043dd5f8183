namespace TeachDesktop.Core.Runtime
{
    public static class DesktopUserAgentPolicy
    {
        /// <summary>
        /// Appends a "TeachDesktop/version" product token, so the server can tell the desktop client apart.
        /// </summary>
        public static string AppendProductToken(string userAgent, string version)
        {
            var token = "TeachDesktop/" + version;
            return string.IsNullOrWhiteSpace(userAgent) ? token : userAgent.TrimEnd() + " " + token;
        }
    }
}
