/*
 * Runs the announcement, cookie, account and device-id code of the program. Apart from the
 * unreachable-server and device-id tests, each test first writes its announcements to a temp file
 * and starts the local server on them. The service remembers which ids it has handed out and
 * returns each once until it is forgotten, while the server drops ids this client has reported. A
 * session cookie set on the first settings request signs the account in on the next.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TeachDesktop.Core.Runtime;
using Xunit;

namespace TeachDesktop.Tests.Program
{
    /// <summary>
    /// Runs AnnouncementService and CookieClient against the stand-in server, started anew for each
    /// test on the origin that the test's App.config names.
    /// </summary>
    public class AnnouncementServiceTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the empty file at once; StartServer overwrites it, and Dispose
        /// deletes it even when no server was started.
        /// </summary>
        private readonly string announcementsPath = Path.GetTempFileName();

        private AnnouncementServer.AnnouncementServer server;

        public void Dispose()
        {
            // server stays null in tests that start none.
            server?.Dispose();
            File.Delete(announcementsPath);
        }

        private void StartServer(params string[] ids)
        {
            // Every id becomes an announcement with the same title, text, scroll-banner mode and
            // 5000 ms auto-close. Ids are joined into the JSON unescaped, so they must hold no
            // quotes.
            File.WriteAllText(announcementsPath, "{\"user\":{\"name\":\"Ada\",\"email\":\"ada@school.example\"},\"announcements\":["
                + string.Join(",", ids.Select(id => "{\"id\":\"" + id + "\",\"title\":\"T\",\"text\":\"Hello\",\"shouldPopup\":true,\"displayMode\":\"ScrollBanner\",\"autoCloseAfterMs\":5000}")) + "]}");
            server = new AnnouncementServer.AnnouncementServer(new Uri(ConfigurationManager.AppSettings["AnnouncementServerOrigin"]).Port, announcementsPath);
            server.Start();
        }

        private static async Task<string[]> LoadIdsAsync(AnnouncementService service)
        {
            return (await service.LoadAnnouncementsAsync()).Items.Select(x => x.Id).ToArray();
        }

        [Fact]
        public async Task EachAnnouncementIsReturnedOnceUntilItIsForgotten()
        {
            StartServer("a1", "a2", "a1");
            var service = new AnnouncementService();

            var first = await service.LoadAnnouncementsAsync();

            // The repeated a1 comes back once. A second load is empty because the service has
            // already handed out both, though the server still lists them, until forgetting a2
            // lets it through again.
            Assert.Equal(new[] { "a1", "a2" }, first.Items.Select(x => x.Id));
            Assert.False(first.RequiresLogin);
            Assert.Equal(TeachDesktop.Core.Announcements.AnnouncementDisplayMode.ScrollBanner, first.Items[0].DisplayMode);
            Assert.Equal(5000, first.Items[0].AutoCloseAfterMs);
            Assert.Empty(await LoadIdsAsync(service));
            service.ForgetAnnouncement("a2");
            Assert.Equal(new[] { "a2" }, await LoadIdsAsync(service));
        }

        [Fact]
        public async Task AReportedAnnouncementIsListedNoMoreForThisClient()
        {
            StartServer("r1", "r2");
            var service = new AnnouncementService();
            await LoadIdsAsync(service);

            var options = await service.ReportCompletionAsync("r1", true, false, false, null);
            // Forgetting both ids leaves only the server's list to decide: r1, now reported for
            // this client, stays away, while r2 comes back.
            service.ForgetAnnouncement("r1");
            service.ForgetAnnouncement("r2");

            Assert.True(options.ShowPopup());
            Assert.False(options.AllowSpeech());
            Assert.Equal(new[] { "r2" }, await LoadIdsAsync(service));
            // An id the server does not know, answered with 404, gives options that show no popup;
            // a blank id allows neither popup nor speech.
            Assert.False((await service.ReportCompletionAsync("unknown", true, false, false, null)).ShowPopup());
            var silent = await service.ReportCompletionAsync(" ", true, true, false, null);
            Assert.False(silent.ShowPopup() || silent.AllowSpeech());
        }

        [Fact]
        public async Task TheAccountIsSignedInOnceTheServersSessionCookieIsBack()
        {
            StartServer();

            // The first request carries no session cookie, so the server sets one and answers
            // unauthenticated. The second sends the cookie back and gets the file's user, whose
            // name AccountService then reads as well.
            var firstAnswer = await CookieClient.LoadSettingsAsync();
            var account = await CookieClient.LoadSettingsAsync();

            Assert.False(firstAnswer.Authenticated);
            Assert.True(account.Authenticated);
            Assert.Equal("Ada", new AccountService().LoadUser().Name);
            Assert.Equal("ada@school.example", account.Email);
        }

        [Fact]
        public async Task AnUnreachableServerGivesNoAnnouncementsAndRequiresLogin()
        {
            // No server was started, so nothing listens on the configured port. The failure comes
            // back as an empty collection that requires login, not as an exception.
            var collection = await new AnnouncementService().LoadAnnouncementsAsync();

            Assert.Empty(collection.Items);
            Assert.True(collection.RequiresLogin);
        }

        [Fact]
        public void TheDeviceIdComesFromTheNetworkCardsWhereWmiIsMissing()
        {
            // Only Linux lists its network cards under /sys; on Windows WMI adds its own components.
            if (!Directory.Exists("/sys/class/net"))
            {
                return;
            }

            // Every card but the loopback becomes a MacAddress component, so the provider must
            // build its id from exactly these cards here.
            var cards = Directory.GetDirectories("/sys/class/net").Where(x => Path.GetFileName(x) != "lo")
                .Select(x => new KeyValuePair<string, string>("MacAddress", File.ReadAllText(Path.Combine(x, "address")).Trim()));

            Assert.Equal(HardwareDeviceIdentityPolicy.BuildDeviceId(cards), new DeviceIdProvider().GetDeviceId());
        }
    }
}
