// Stand-in for the announcement server, an outside server that is not part of this source.
// A small HTTP server bound to 127.0.0.1 that serves, from its own state, the paths the program calls:
//   GET  /api/announcements/execution?clientToken=T               {"data":[...]}: the announcements T has not completed
//   POST /api/announcements/messages/{id}/complete?clientToken=T  records T's report on the announcement; 404 for an unknown id
//   GET  /api/client/settings                                     "authenticated" when the request carries a session
//                                                                 cookie this server set earlier, with the file's user
// The announcements and the user come from a JSON file: {"user":{"name":..,"email":..},"announcements":[{"id":..},..]}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AnnouncementServer
{
    public sealed class AnnouncementServer : IDisposable
    {
        private const string CompletePrefix = "/api/announcements/messages/";

        private const string CompleteSuffix = "/complete";

        private readonly HttpListener listener = new HttpListener();

        private readonly object syncRoot = new object();

        private readonly JObject user;

        private readonly List<JObject> announcements;

        private readonly HashSet<string> sessions = new HashSet<string>();

        /// <summary>
        /// Each client's reports, keyed by client token and announcement id.
        /// </summary>
        private readonly Dictionary<string, JObject> reports = new Dictionary<string, JObject>();

        public AnnouncementServer(int port, string announcementsPath)
        {
            var file = JObject.Parse(File.ReadAllText(announcementsPath));
            user = (JObject)file["user"] ?? new JObject();
            announcements = file["announcements"]?.Children<JObject>().ToList() ?? new List<JObject>();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: AnnouncementServer <port> <announcements.json>");
                Environment.Exit(2);
            }

            var server = new AnnouncementServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/ (Ctrl+C stops).");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    lock (syncRoot)
                    {
                        Handle(context.Request, context.Response);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Response.StatusCode);
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var session = request.Cookies["session"]?.Value;
            var knownSession = session != null && sessions.Contains(session);
            if (!knownSession)
            {
                session = Guid.NewGuid().ToString("N");
                sessions.Add(session);
                response.AppendHeader("Set-Cookie", "session=" + session + "; Path=/");
            }

            var path = request.Url.AbsolutePath;
            var token = request.QueryString["clientToken"] ?? string.Empty;
            if (request.HttpMethod == "GET" && path == "/api/announcements/execution")
            {
                var open = announcements.Where(x => !reports.ContainsKey(token + "\n" + (string)x["id"]));
                Write(response, 200, new JObject { ["data"] = new JArray(open) });
            }
            else if (request.HttpMethod == "POST" && path.StartsWith(CompletePrefix) && path.EndsWith(CompleteSuffix))
            {
                var id = Uri.UnescapeDataString(path.Substring(CompletePrefix.Length, path.Length - CompletePrefix.Length - CompleteSuffix.Length));
                if (!announcements.Any(x => (string)x["id"] == id))
                {
                    Write(response, 404, new JObject { ["error"] = "unknown announcement " + id });
                    return;
                }

                JObject body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = JObject.Parse(reader.ReadToEnd());
                }

                var report = new JObject
                {
                    ["id"] = id,
                    ["displayed"] = body["displayed"],
                    ["spoken"] = body["spoken"],
                    ["failed"] = body["failed"],
                    ["failureReason"] = body["failureReason"]
                };
                reports[token + "\n" + id] = report;
                Write(response, 200, report);
            }
            else if (request.HttpMethod == "GET" && path == "/api/client/settings")
            {
                Write(response, 200, knownSession
                    ? new JObject { ["authenticated"] = true, ["name"] = user["name"], ["email"] = user["email"] }
                    : new JObject { ["authenticated"] = false });
            }
            else
            {
                Write(response, 404, new JObject { ["error"] = "no such path" });
            }
        }

        private static void Write(HttpListenerResponse response, int statusCode, JObject json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString());
            response.StatusCode = statusCode;
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
