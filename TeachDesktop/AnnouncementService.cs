/*
 * Polls the announcement server for messages addressed to this device, keeps only those not
 * already handed out, and reports back how each one was shown. LoadAnnouncementsAsync and
 * ReportCompletionAsync both build URLs that carry the device id as clientToken. When a reply is
 * empty or unusable, both fall back to a settings check to decide whether the user must log in.
 * One case-insensitive set of ids, guarded by a single lock, is shared: loading adds ids to it,
 * and MarkUnseen removes them so an announcement can be returned again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TeachDesktop.Core.Announcements;

namespace TeachDesktop
{
    public sealed class AnnouncementService
    {
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Ids already returned by LoadAnnouncementsAsync; an id stays here until MarkUnseen or
        /// ForgetAnnouncement removes it, so repeated polls skip it.
        /// </summary>
        private readonly HashSet<string> _activeAnnouncementIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly DeviceIdProvider _deviceIdProvider = new DeviceIdProvider();

        // The server's origin comes from app settings, with the built-in address used when the
        // key is missing.
        internal static readonly string ServerOrigin = System.Configuration.ConfigurationManager.AppSettings["AnnouncementServerOrigin"] ?? "http://203.0.113.10";

        public string BuildExecutionUrl()
        {
            return ServerOrigin + "/api/announcements/execution?clientToken="
                + Uri.EscapeDataString(_deviceIdProvider.GetDeviceId());
        }

        public string BuildCompleteUrl(string executionId)
        {
            return ServerOrigin + "/api/announcements/messages/" + executionId + "/complete?clientToken="
                + Uri.EscapeDataString(_deviceIdProvider.GetDeviceId());
        }

        public async Task<ActiveAnnouncementCollection> LoadAnnouncementsAsync()
        {
            // An empty or whitespace reply counts as failure, and the login check tells the caller
            // whether that is why nothing came back.
            var responseText = await CookieClient.FetchPageAsync(BuildExecutionUrl());
            if (string.IsNullOrWhiteSpace(responseText))
            {
                var requiresLogin = await RequiresLoginAsync();
                return new ActiveAnnouncementCollection(Array.Empty<AnnouncementItem>(), requiresLogin);
            }

            try
            {
                var payload = JsonConvert.DeserializeObject<AnnouncementResponse>(responseText);
                var announcements = payload?.Data ?? new List<AnnouncementItem>();
                var actionable = new List<AnnouncementItem>();
                // This per-reply set drops repeats within one response, so ids "A" and "a" count
                // once; the shared set below then drops ids handed out by earlier polls.
                var seenIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var announcement in announcements)
                {
                    if (announcement == null || string.IsNullOrWhiteSpace(announcement.Id) || !seenIds.Add(announcement.Id))
                    {
                        continue;
                    }

                    // The id is recorded here, before the caller shows anything, so the item is
                    // skipped on every later poll until MarkUnseen removes it.
                    if (TryRememberDisplayedAnnouncement(announcement.Id))
                    {
                        actionable.Add(announcement);
                    }
                }

                // A reply that parses never flags a needed login, even when every item was
                // filtered out.
                return new ActiveAnnouncementCollection(actionable, false);
            }
            catch (Exception ex)
            {
                AppLog.Error("RefreshActiveAnnouncementsAsync Failed", ex);
                var requiresLogin = await RequiresLoginAsync();
                return new ActiveAnnouncementCollection(Array.Empty<AnnouncementItem>(), requiresLogin);
            }
        }

        public async Task<AnnouncerOptions> ReportCompletionAsync(
            string messageId,
            bool displayed,
            bool spoken,
            bool failed,
            string failureReason)
        {
            if (string.IsNullOrWhiteSpace(messageId))
            {
                return AnnouncerOptions.Silent();
            }

            var jsonBody = JsonConvert.SerializeObject(new
            {
                displayed = displayed,
                spoken = spoken,
                failed = failed,
                failureReason = failureReason
            });

            var responseText = await CookieClient.FetchWithRefererAsync(BuildCompleteUrl(messageId), jsonBody);
            // Any reply starting with { or [ counts as accepted, and its content is not read;
            // otherwise the settings check decides whether the returned options flag a needed
            // login.
            if (IsJsonResponse(responseText))
            {
                return AnnouncerOptions.PopupOnly();
            }

            var requiresLogin = await RequiresLoginAsync();
            return new AnnouncerOptions(false, requiresLogin);
        }

        public void MarkUnseen(string announcementId)
        {
            if (string.IsNullOrWhiteSpace(announcementId))
            {
                return;
            }

            lock (_syncRoot)
            {
                _activeAnnouncementIds.Remove(announcementId);
            }
        }

        public void ForgetAnnouncement(string announcementId)
        {
            MarkUnseen(announcementId);
        }

        private bool TryRememberDisplayedAnnouncement(string announcementId)
        {
            lock (_syncRoot)
            {
                return _activeAnnouncementIds.Add(announcementId);
            }
        }

        private async Task<bool> RequiresLoginAsync()
        {
            try
            {
                var authResponse = await CookieClient.LoadSettingsAsync();
                // A missing settings reply counts as not authenticated.
                return authResponse == null || !authResponse.Authenticated;
            }
            catch (Exception ex)
            {
                AppLog.Error(StringResolver.Resolve(1352428110), ex);
                return false;
            }
        }

        private static bool IsJsonResponse(string responseText)
        {
            if (string.IsNullOrWhiteSpace(responseText))
            {
                return false;
            }

            var trimmedResponseText = responseText.TrimStart();
            // Leading whitespace is ignored, so "  [1]" passes while "ok" or an HTML page does
            // not.
            return trimmedResponseText.StartsWith("{", StringComparison.Ordinal)
                || trimmedResponseText.StartsWith("[", StringComparison.Ordinal);
        }

        private sealed class AnnouncementResponse
        {
            [Newtonsoft.Json.JsonProperty("data")]
            public List<AnnouncementItem> Data { get; set; }
        }
    }
}
