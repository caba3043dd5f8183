/*
 * Converts the JSON settings file to and from the core DesktopSettings model. Load parses the file
 * with Newtonsoft.Json into this document and calls ToSettings, which fills blank values with
 * defaults. When the file is missing, Load builds defaults from an empty document and writes them
 * back through FromSettings. FromSettings writes the same resolved strings that ToSettings
 * compares against, so a web kind and an embedded target type survive a round trip.
 */
namespace TeachDesktop
{
    public sealed class SettingsDocument
    {
        private string platformOrigin;
        private bool announcerEnabled;
        /// <summary>
        /// May be null after deserialization when the file has no shortcuts entry; ToSettings
        /// treats that as an empty list.
        /// </summary>
        private ShortcutRecord[] shortcuts;

        [global::Newtonsoft.Json.JsonPropertyAttribute("platformOrigin")]
        public string PlatformOrigin
        {
            get => this.platformOrigin;
            set => this.platformOrigin = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("announcerEnabled")]
        public bool AnnouncerEnabled
        {
            get => this.announcerEnabled;
            set => this.announcerEnabled = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("shortcuts")]
        public ShortcutRecord[] Shortcuts
        {
            get => this.shortcuts;
            set => this.shortcuts = value;
        }

        public global::TeachDesktop.Core.Settings.DesktopSettings ToSettings()
        {
            ShortcutRecord[] src = (this.Shortcuts ?? System.Array.Empty<ShortcutRecord>());
            // Kind is compared with ordinal, case-sensitive equality, while TargetType is compared
            // against two accepted strings ignoring case. A record is Embedded only if it is also
            // a web kind, so an app record always becomes External. A SortOrder of zero or less
            // falls back to the one-based position; for example, a third record with SortOrder 0
            // gets 3. A blank color gets a resolved default, and a blank icon key becomes null.
            System.Func<ShortcutRecord, int, TeachDesktop.Core.Shortcuts.ShortcutDefinition> selector = (record, index) => new global::TeachDesktop.Core.Shortcuts.ShortcutDefinition((record.Label ?? string.Empty), (record.Kind == StringResolver.Resolve(1352431848) ? global::TeachDesktop.Core.Shortcuts.ShortcutKind.Web : global::TeachDesktop.Core.Shortcuts.ShortcutKind.App), (record.Target ?? string.Empty), (string.IsNullOrWhiteSpace(record.ColorHex) ? StringResolver.Resolve(1352431863) : record.ColorHex), record.IsVisible, ((record.SortOrder > 0) ? record.SortOrder : (index + 1)), (string.IsNullOrWhiteSpace(record.IconKey) ? null : record.IconKey), (((record.Kind == StringResolver.Resolve(1352431848)) && (string.Equals(record.TargetType, StringResolver.Resolve(1352431749), System.StringComparison.OrdinalIgnoreCase) || string.Equals(record.TargetType, StringResolver.Resolve(1352431765), System.StringComparison.OrdinalIgnoreCase))) ? global::TeachDesktop.Core.Shortcuts.ShortcutTargetType.Embedded : global::TeachDesktop.Core.Shortcuts.ShortcutTargetType.External));
            System.Collections.Generic.List<TeachDesktop.Core.Shortcuts.ShortcutDefinition> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(src, selector));
            // A blank or whitespace origin is replaced by the resolved default origin.
            return new global::TeachDesktop.Core.Settings.DesktopSettings((string.IsNullOrWhiteSpace(PlatformOrigin) ? StringResolver.Resolve(1352425075) : PlatformOrigin), list, this.AnnouncerEnabled);
        }

        /// <summary>
        /// Reads the settings file; when there is none, the defaults are written to it once.
        /// </summary>
        public static global::TeachDesktop.Core.Settings.DesktopSettings Load(string path)
        {
            if (System.IO.File.Exists(path))
            {
                return global::Newtonsoft.Json.JsonConvert.DeserializeObject<SettingsDocument>(System.IO.File.ReadAllText(path)).ToSettings();
            }

            // An empty document goes through ToSettings, so the defaults match what a file with no
            // values would produce.
            global::TeachDesktop.Core.Settings.DesktopSettings defaults = new SettingsDocument().ToSettings();
            System.IO.File.WriteAllText(path, global::Newtonsoft.Json.JsonConvert.SerializeObject(FromSettings(defaults), global::Newtonsoft.Json.Formatting.Indented));
            return defaults;
        }

        public static SettingsDocument FromSettings(TeachDesktop.Core.Settings.DesktopSettings settings)
        {
            SettingsDocument document = new SettingsDocument
            {
                PlatformOrigin = StringResolver.Resolve(1352425075),
                AnnouncerEnabled = settings.AnnouncerEnabled
            };
            System.Collections.Generic.IReadOnlyList<TeachDesktop.Core.Shortcuts.ShortcutDefinition> shortcuts = settings.Shortcuts;
            System.Func<TeachDesktop.Core.Shortcuts.ShortcutDefinition, ShortcutRecord> selector = (TeachDesktop.Core.Shortcuts.ShortcutDefinition definition) => new ShortcutRecord
            {
                Label = definition.Label,
                Kind = ((definition.Kind == TeachDesktop.Core.Shortcuts.ShortcutKind.Web) ? StringResolver.Resolve(1352431848) : StringResolver.Resolve(1352431780)),
                Target = definition.Target,
                TargetType = ((definition.TargetType == TeachDesktop.Core.Shortcuts.ShortcutTargetType.Embedded) ? StringResolver.Resolve(1352431749) : StringResolver.Resolve(1352431797)),
                ColorHex = definition.ColorHex,
                IconKey = definition.IconKey,
                IsVisible = definition.IsVisible,
                SortOrder = definition.SortOrder
            };
            document.Shortcuts = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(shortcuts, selector));
            return document;
        }
    }
}
