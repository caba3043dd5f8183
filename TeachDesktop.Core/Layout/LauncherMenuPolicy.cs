using System;
using System.Collections.Generic;
using System.Linq;
using TeachDesktop.Core.Shortcuts;

namespace TeachDesktop.Core.Layout
{
    /// <summary>
    /// Keeps launcher fixed menu content deterministic when old or stale configuration omits first-party entries.
    /// </summary>
    public static class LauncherMenuPolicy
    {
        public static readonly ShortcutDefinition SettingsShortcut = new ShortcutDefinition(@"settings", ShortcutKind.ExternalUrl, @"settings", @"TeachDesktop://settings/open", true, 0, @"settings.png");

        public static List<ShortcutDefinition> BuildVisibleShortcuts(IEnumerable<ShortcutDefinition> configured)
        {
            // Settings is always first, before any filtering, so stale configuration that omits it
            // still shows it; a configured entry with the same target is left out, so it shows once.
            var result = new List<ShortcutDefinition> { SettingsShortcut };
            // A null list yields only the settings entry; OrderBy is stable, so entries with equal
            // SortOrder keep their configured order.
            result.AddRange((configured ?? Array.Empty<ShortcutDefinition>()).Where(x => x.IsVisible && x.Target != SettingsShortcut.Target).OrderBy(x => x.SortOrder));
            return result;
        }
    }
}
