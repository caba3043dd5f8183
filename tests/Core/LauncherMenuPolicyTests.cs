/*
 * Checks the launcher menu order: the fixed settings shortcut comes first, then only the visible
 * shortcuts sorted by sort order, with ties kept in configured order. A null list gives the
 * settings entry alone.
 */
using System.Linq;
using TeachDesktop.Core.Layout;
using TeachDesktop.Core.Shortcuts;
using Xunit;

namespace TeachDesktop.Tests.Core
{
    public class LauncherMenuPolicyTests
    {
        private static ShortcutDefinition Shortcut(string label, bool isVisible, int sortOrder)
        {
            return new ShortcutDefinition(label, ShortcutKind.App, "app.exe", "#FF0000", isVisible, sortOrder, null, ShortcutTargetType.External);
        }

        [Fact]
        public void SettingsComesFirstThenVisibleEntriesBySortOrderKeepingConfiguredOrderOnTies()
        {
            // hidden has the lowest sort order yet is dropped; a sorts first at 1, and b and c tie
            // at 2, so they keep their configured order.
            var configured = new[] { Shortcut("b", true, 2), Shortcut("hidden", false, 1), Shortcut("a", true, 1), Shortcut("c", true, 2) };

            var result = LauncherMenuPolicy.BuildVisibleShortcuts(configured);

            Assert.Same(LauncherMenuPolicy.SettingsShortcut, result[0]);
            Assert.Equal(new[] { "a", "b", "c" }, result.Skip(1).Select(x => x.Label));
        }

        [Fact]
        public void NullListYieldsOnlySettings()
        {
            Assert.Equal(new[] { LauncherMenuPolicy.SettingsShortcut }, LauncherMenuPolicy.BuildVisibleShortcuts(null));
        }
    }
}
