/*
 * Checks three per-user settings in the stores the program uses for the running user: start with
 * Windows, hide the launcher on startup, and the saved web window placement. Each test reads the
 * current value first and restores it in a finally block, so a run leaves the user's settings as
 * they were.
 */
using System.IO;
using Xunit;

namespace TeachDesktop.Tests.Program
{
    public class UserSettingsTests
    {
        [Fact]
        public void StartWithWindowsIsTurnedOnAndOff()
        {
            var startupSettings = new StartupSettings();
            var before = startupSettings.IsEnabled();
            try
            {
                startupSettings.SetEnabled(true);
                // New instances read the stored state back, so the check does not rest on the
                // instance that wrote it.
                Assert.True(new StartupSettings().IsEnabled());
                startupSettings.SetEnabled(false);
                Assert.False(new StartupSettings().IsEnabled());
                // Turning off a setting that is already off must not throw and leaves it off.
                startupSettings.SetEnabled(false);
                Assert.False(startupSettings.IsEnabled());
            }
            finally
            {
                startupSettings.SetEnabled(before);
            }
        }

        [Fact]
        public void HideLauncherOnStartupIsTurnedOnAndOff()
        {
            var launcherSettings = new LauncherSettings();
            var before = launcherSettings.LoadHideOnStartup();
            try
            {
                launcherSettings.SaveHideOnStartup(true);
                Assert.True(new LauncherSettings().LoadHideOnStartup());
                launcherSettings.SaveHideOnStartup(false);
                Assert.False(new LauncherSettings().LoadHideOnStartup());
            }
            finally
            {
                launcherSettings.SaveHideOnStartup(before);
            }
        }

        [Fact]
        public void WebWindowPlacementIsSavedAndReadBackAndNullWhenNone()
        {
            // The placement file sits in the program's data folder. Its content is kept aside and
            // written back afterwards, or the file is deleted when there was none before.
            var path = DataFolder.PathOf("placement.json");
            var before = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.Delete(path);
                // With no file, Load gives null, not a default placement.
                Assert.Null(new PlacementStore().Load());

                new PlacementStore().Save(120.5, 80, 1280, 832);

                var saved = new PlacementStore().Load();
                // The fractional left value survives the round trip; the values compare in the
                // order left, top, width, height.
                Assert.Equal(new[] { 120.5, 80, 1280, 832 }, new[] { saved.Left, saved.Top, saved.Width, saved.Height });
            }
            finally
            {
                File.Delete(path);
                if (before != null)
                {
                    File.WriteAllText(path, before);
                }
            }
        }
    }
}
