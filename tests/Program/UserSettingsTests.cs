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
            var before = startupSettings.th();
            try
            {
                startupSettings.ti(true);
                Assert.True(new StartupSettings().th());
                startupSettings.ti(false);
                Assert.False(new StartupSettings().th());
                startupSettings.ti(false);
                Assert.False(startupSettings.th());
            }
            finally
            {
                startupSettings.ti(before);
            }
        }

        [Fact]
        public void HideLauncherOnStartupIsTurnedOnAndOff()
        {
            var launcherSettings = new LauncherSettings();
            var before = launcherSettings.zl();
            try
            {
                launcherSettings.zm(true);
                Assert.True(new LauncherSettings().zl());
                launcherSettings.zm(false);
                Assert.False(new LauncherSettings().zl());
            }
            finally
            {
                launcherSettings.zm(before);
            }
        }

        [Fact]
        public void WebWindowPlacementIsSavedAndReadBackAndNullWhenNone()
        {
            var path = DataFolder.PathOf("placement.json");
            var before = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                File.Delete(path);
                Assert.Null(new PlacementStore().ik());

                new PlacementStore().il(120.5, 80, 1280, 832);

                var saved = new PlacementStore().ik();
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
