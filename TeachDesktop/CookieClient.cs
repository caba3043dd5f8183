using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TeachDesktop
{
    /// <summary>
    /// One HttpClient with one cookie jar for every call to the server, so the session cookie the
    /// server sets is sent back on the next call. Each call gives the body, or null on failure.
    /// </summary>
    public static class CookieClient
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        internal static UserAccount LastAccount { get; private set; }

        public static async Task<string> FetchPageAsync(string url)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                return await SendAsync(request);
            }
        }

        public static async Task<string> FetchWithRefererAsync(string url, string jsonBody)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                request.Headers.Referrer = new Uri(AnnouncementService.ServerOrigin + "/");
                return await SendAsync(request);
            }
        }

        /// <summary>
        /// The signed-in account from the server's client settings; null when the server does not answer.
        /// </summary>
        public static async Task<UserAccount> LoadSettingsAsync()
        {
            var responseText = await FetchPageAsync(AnnouncementService.ServerOrigin + "/api/client/settings");
            return responseText == null ? null : (LastAccount = JsonConvert.DeserializeObject<UserAccount>(responseText));
        }

        private static async Task<string> SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request))
                {
                    return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                AppLog.Error(request.Method + " " + request.RequestUri + " failed.", ex);
                return null;
            }
        }
    }
}
