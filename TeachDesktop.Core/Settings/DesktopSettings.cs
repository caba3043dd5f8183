using System.Collections.Generic;
using TeachDesktop.Core.Shortcuts;

namespace TeachDesktop.Core.Settings
{
    /// <summary>
    /// The shortcut list is stored as given, neither copied nor checked for null.
    /// </summary>
    public sealed class DesktopSettings
    {
        public DesktopSettings(string platformOrigin, IReadOnlyList<ShortcutDefinition> shortcuts, bool announcerEnabled)
        {
            PlatformOrigin = platformOrigin;
            Shortcuts = shortcuts;
            AnnouncerEnabled = announcerEnabled;
        }

        public string PlatformOrigin { get; }

        public IReadOnlyList<ShortcutDefinition> Shortcuts { get; }

        public bool AnnouncerEnabled { get; }
    }
}
