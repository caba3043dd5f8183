/*
 * Checks loading and saving of the settings JSON file, in a fresh temp folder per test. A missing
 * file is created with the defaults, and later loads read whatever the file then holds. Each
 * shortcut entry is normalized field by field, and blank or unknown values fall back to defaults.
 * Saving writes the default origin, not the one held in the settings.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using TeachDesktop.Core.Settings;
using TeachDesktop.Core.Shortcuts;
using Xunit;

namespace TeachDesktop.Tests.Program
{
    public class SettingsDocumentTests : IDisposable
    {
        /// <summary>
        /// Expected values come from StringResolver, so the assertions hold whatever text these ids
        /// resolve to.
        /// </summary>
        private static readonly string DefaultOrigin = StringResolver.Resolve(1352425075);
        private static readonly string Web = StringResolver.Resolve(1352431848);
        private static readonly string Embedded = StringResolver.Resolve(1352431749);

        /// <summary>
        /// A new GUID names the folder, so no two tests share a settings file; Dispose deletes it
        /// with its contents.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private DesktopSettings LoadJson(string json)
        {
            var path = Path.Combine(folder, "settings.json");
            File.WriteAllText(path, json);
            return SettingsDocument.Load(path);
        }

        [Fact]
        public void FirstRunWritesTheDefaultsOnceAndLaterRunsReadTheFile()
        {
            var path = Path.Combine(folder, "settings.json");

            // No file exists yet, so Load returns the defaults (default origin, no shortcuts,
            // announcer off) and also writes them to the path.
            var defaults = SettingsDocument.Load(path);

            Assert.Equal(DefaultOrigin, defaults.PlatformOrigin);
            Assert.Empty(defaults.Shortcuts);
            Assert.False(defaults.AnnouncerEnabled);
            var written = JObject.Parse(File.ReadAllText(path));
            Assert.Equal(DefaultOrigin, (string)written["platformOrigin"]);
            Assert.Empty((JArray)written["shortcuts"]);

            // This hand-written file has no shortcuts key; Load takes its origin and flag and
            // still gives an empty shortcut list.
            File.WriteAllText(path, "{\"platformOrigin\":\"https://school.example\",\"announcerEnabled\":true}");
            var edited = SettingsDocument.Load(path);
            Assert.Equal("https://school.example", edited.PlatformOrigin);
            Assert.True(edited.AnnouncerEnabled);
            Assert.Empty(edited.Shortcuts);
        }

        [Fact]
        public void ShortcutsFollowTheDocumentRules()
        {
            // A blank origin gives the default one. In the first entry a blank color takes a
            // default, an empty icon key becomes null, and sort order 0 becomes 1. The second
            // entry's kind has a trailing space, so it no longer matches and falls back to App.
            // Its missing label, target and visibility become empty, empty and false, and its
            // target type becomes External. The third entry's sort order -4 becomes 3.
            var settings = LoadJson("{\"platformOrigin\":\" \",\"shortcuts\":["
                + "{\"label\":\"Docs\",\"kind\":\"" + Web + "\",\"target\":\"https://docs.example\",\"targetType\":\"" + Embedded + "\",\"colorHex\":\" \",\"iconKey\":\"\",\"isVisible\":true,\"sortOrder\":0},"
                + "{\"kind\":\"" + Web + " \",\"targetType\":\"" + Embedded + "\",\"colorHex\":\"#336699\",\"iconKey\":\"app.png\",\"sortOrder\":7},"
                + "{\"kind\":\"" + StringResolver.Resolve(1352431780) + "\",\"targetType\":\"" + Embedded + "\",\"sortOrder\":-4},"
                + "{\"kind\":\"" + Web + "\",\"targetType\":\"" + StringResolver.Resolve(1352431797) + "\"}]}");

            Assert.Equal(DefaultOrigin, settings.PlatformOrigin);
            var docs = settings.Shortcuts[0];
            Assert.Equal(new object[] { "Docs", ShortcutKind.Web, "https://docs.example", ShortcutTargetType.Embedded, StringResolver.Resolve(1352431863), 1, null, true },
                new object[] { docs.Label, docs.Kind, docs.Target, docs.TargetType, docs.ColorHex, docs.SortOrder, docs.IconKey, docs.IsVisible });
            var nearWeb = settings.Shortcuts[1];
            Assert.Equal(new object[] { string.Empty, ShortcutKind.App, string.Empty, ShortcutTargetType.External, "#336699", 7, "app.png", false },
                new object[] { nearWeb.Label, nearWeb.Kind, nearWeb.Target, nearWeb.TargetType, nearWeb.ColorHex, nearWeb.SortOrder, nearWeb.IconKey, nearWeb.IsVisible });
            Assert.Equal(ShortcutTargetType.External, settings.Shortcuts[2].TargetType);
            Assert.Equal(3, settings.Shortcuts[2].SortOrder);
            Assert.Equal(ShortcutKind.Web, settings.Shortcuts[3].Kind);
            Assert.Equal(ShortcutTargetType.External, settings.Shortcuts[3].TargetType);
        }

        [Fact]
        public void SavingAlwaysWritesTheDefaultOriginAndKeepsTheShortcuts()
        {
            var shortcut = new ShortcutDefinition("Docs", ShortcutKind.Web, "https://docs.example", "#336699", true, 2, "docs.png", ShortcutTargetType.Embedded);

            var document = SettingsDocument.FromSettings(new DesktopSettings("https://school.example", new[] { shortcut }, true));

            // The origin passed in is not kept: the document holds the default one, while the
            // announcer flag and every shortcut field survive the round trip through ToSettings.
            Assert.Equal(DefaultOrigin, document.PlatformOrigin);
            Assert.True(document.AnnouncerEnabled);
            var back = document.ToSettings().Shortcuts[0];
            Assert.Equal(new object[] { "Docs", ShortcutKind.Web, "https://docs.example", ShortcutTargetType.Embedded, "#336699", 2, "docs.png", true },
                new object[] { back.Label, back.Kind, back.Target, back.TargetType, back.ColorHex, back.SortOrder, back.IconKey, back.IsVisible });
        }
    }
}
