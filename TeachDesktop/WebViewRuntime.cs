using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace TeachDesktop
{
    public static class WebViewRuntime
    {
        /// <summary>
        /// The WebView2 environment, with its user data kept in the program's data folder.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateEnvironmentAsync()
        {
            return CoreWebView2Environment.CreateAsync(null, DataFolder.PathOf("WebView2"));
        }
    }
}
