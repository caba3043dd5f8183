using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace 破解会导致电脑无限重启
{
    public static class WebViewRuntime
    {
        /// <summary>
        /// The WebView2 environment, with its user data kept in the program's data folder.
        /// </summary>
        public static Task<CoreWebView2Environment> td()
        {
            return CoreWebView2Environment.CreateAsync(null, DataFolder.PathOf("WebView2"));
        }
    }
}
