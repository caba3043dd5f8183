/*
 * Appends a product token for the running desktop version to a WebView2 control's current user
 * agent, and leaves the control untouched when it or its settings are missing.
 */
namespace TeachDesktop
{
    public static class WebViewExtensions
    {
        public static void ApplyUserAgent(Microsoft.Web.WebView2.Core.CoreWebView2 coreWebView)
        {
            if (coreWebView?.Settings == null)
            {
                return;
            }

            var currentVersion = TeachDesktop.Core.Runtime.DesktopVersionInfo.GetCurrentVersion();
            coreWebView.Settings.UserAgent = TeachDesktop.Core.Runtime.DesktopUserAgentPolicy.AppendProductToken(
                coreWebView.Settings.UserAgent,
                currentVersion);
        }
    }
}
