using System;
using System.Collections.Generic;
using System.Linq;

namespace TeachDesktop
{
    public sealed class AnnouncementItem
    {
        private string id;
        private string title;
        private string text;
        private string speakText;
        private bool shouldPopup;
        private global::TeachDesktop.Core.Announcements.AnnouncementDisplayMode displayMode;
        /// <summary>
        /// Null means the field is absent or null in the JSON. Any non-null value is kept as given.
        /// </summary>
        private int? autoCloseAfterMs;
        private bool shouldSpeak;
        /// <summary>
        /// Newtonsoft.Json keeps this initial value when the JSON omits voiceRepeatCount, so an
        /// absent count means one repeat.
        /// </summary>
        private int voiceRepeatCount = 1;
        private string cronExpr;
        private string timezone;

        public AnnouncementItem()
        {
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("id")]
        public string Id
        {
            get => this.id;
            set => this.id = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("title")]
        public string Title
        {
            get => this.title;
            set => this.title = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("text")]
        public string Text
        {
            get => this.text;
            set => this.text = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("speakText")]
        public string SpeakText
        {
            get => this.speakText;
            set => this.speakText = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("shouldPopup")]
        public bool ShouldPopup
        {
            get => this.shouldPopup;
            set => this.shouldPopup = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("displayMode")]
        public global::TeachDesktop.Core.Announcements.AnnouncementDisplayMode DisplayMode
        {
            get => this.displayMode;
            set => this.displayMode = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("autoCloseAfterMs")]
        public int? AutoCloseAfterMs
        {
            get => this.autoCloseAfterMs;
            set => this.autoCloseAfterMs = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("shouldSpeak")]
        public bool ShouldSpeak
        {
            get => this.shouldSpeak;
            set => this.shouldSpeak = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("voiceRepeatCount")]
        public int VoiceRepeatCount
        {
            get => this.voiceRepeatCount;
            set => this.voiceRepeatCount = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("cronExpr")]
        public string CronExpr
        {
            get => this.cronExpr;
            set => this.cronExpr = value;
        }

        [global::Newtonsoft.Json.JsonPropertyAttribute("timezone")]
        public string Timezone
        {
            get => this.timezone;
            set => this.timezone = value;
        }
    }
}

namespace TeachDesktop
{
    public sealed class BoundingBox
    {
        private readonly double left;
        private readonly double top;
        private readonly double width;
        private readonly double height;

        /// <summary>
        /// Newtonsoft.Json matches the JSON keys to these parameter names. The box is immutable
        /// after construction.
        /// </summary>
        [global::Newtonsoft.Json.JsonConstructorAttribute]
        public BoundingBox(double left, double top, double width, double height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
        }

        public double Left => this.left;

        public double Top => this.top;

        public double Width => this.width;

        public double Height => this.height;
    }
}

namespace TeachDesktop {
    public sealed class AnnouncerOptions {
        private readonly bool showPopup;
        private readonly bool allowSpeech;

        public AnnouncerOptions(bool showPopup, bool allowSpeech) {
            this.showPopup = showPopup;
            this.allowSpeech = allowSpeech;
        }

        public bool ShowPopup() => this.showPopup;
        public bool AllowSpeech() => this.allowSpeech;

        /// <summary>
        /// This factory turns speech off and the popup on.
        /// </summary>
        public static AnnouncerOptions PopupOnly()
            => new AnnouncerOptions(true, false);

        /// <summary>
        /// This factory turns off both the popup and speech.
        /// </summary>
        public static AnnouncerOptions Silent()
            => new AnnouncerOptions(false, false);
    }
}

namespace TeachDesktop
{
    public sealed class SettingsDocument
    {
        private string platformOrigin;
        private bool announcerEnabled;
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
            // A document saved without a shortcuts array yields an empty list rather than failing.
            ShortcutRecord[] src = (this.Shortcuts ?? System.Array.Empty<ShortcutRecord>());
            // A missing label or target becomes an empty string, and a blank colour falls back to
            // a fixed default. A sort order of zero or less is replaced by the record's one-based
            // position, so the third record with no order gets 3. A blank icon key becomes null.
            // The kind is Web only when the stored kind string matches exactly, using
            // case-sensitive equality; any other value, including null, gives App. The target type
            // is Embedded only for a Web shortcut whose stored type matches one of two accepted
            // strings, ignoring case. Every other combination gives External, so an App shortcut
            // is never embedded.
            System.Func<ShortcutRecord, int, TeachDesktop.Core.Shortcuts.ShortcutDefinition> selector = (record, index) => new global::TeachDesktop.Core.Shortcuts.ShortcutDefinition((record.bat ?? string.Empty), (record.bau == StringResolver.Resolve(1352431848) ? global::TeachDesktop.Core.Shortcuts.ShortcutKind.Web : global::TeachDesktop.Core.Shortcuts.ShortcutKind.App), (record.bav ?? string.Empty), (string.IsNullOrWhiteSpace(record.bax) ? StringResolver.Resolve(1352431863) : record.bax), record.baz, ((record.bba > 0) ? record.bba : (index + 1)), (string.IsNullOrWhiteSpace(record.bay) ? null : record.bay), (((record.bau == StringResolver.Resolve(1352431848)) && (string.Equals(record.baw, StringResolver.Resolve(1352431749), System.StringComparison.OrdinalIgnoreCase) || string.Equals(record.baw, StringResolver.Resolve(1352431765), System.StringComparison.OrdinalIgnoreCase))) ? global::TeachDesktop.Core.Shortcuts.ShortcutTargetType.Embedded : global::TeachDesktop.Core.Shortcuts.ShortcutTargetType.External));
            // The result keeps the stored array's order. The index passed to the selector is the
            // array position, not the sort order.
            System.Collections.Generic.List<TeachDesktop.Core.Shortcuts.ShortcutDefinition> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(src, selector));
            // A blank or whitespace origin is replaced by the default origin, so the settings
            // always carry a non-empty origin.
            return new global::TeachDesktop.Core.Settings.DesktopSettings((string.IsNullOrWhiteSpace(PlatformOrigin) ? StringResolver.Resolve(1352425075) : PlatformOrigin), (System.Collections.Generic.IReadOnlyList<TeachDesktop.Core.Shortcuts.ShortcutDefinition>)list, this.AnnouncerEnabled);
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

            global::TeachDesktop.Core.Settings.DesktopSettings defaults = new SettingsDocument().ToSettings();
            System.IO.File.WriteAllText(path, global::Newtonsoft.Json.JsonConvert.SerializeObject(FromSettings(defaults), global::Newtonsoft.Json.Formatting.Indented));
            return defaults;
        }

        public static SettingsDocument FromSettings(TeachDesktop.Core.Settings.DesktopSettings settings)
        {
            // The origin written is always the default, whatever origin the settings hold, so a
            // custom origin from a loaded document is not written back here.
            SettingsDocument document = new SettingsDocument
            {
                PlatformOrigin = StringResolver.Resolve(1352425075),
                AnnouncerEnabled = settings.AnnouncerEnabled
            };
            System.Collections.Generic.IReadOnlyList<TeachDesktop.Core.Shortcuts.ShortcutDefinition> shortcuts = settings.Shortcuts;
            System.Func<TeachDesktop.Core.Shortcuts.ShortcutDefinition, ShortcutRecord> selector2 = (TeachDesktop.Core.Shortcuts.ShortcutDefinition definition) => new ShortcutRecord
            {
                bat = definition.Label,
                bau = ((definition.Kind == TeachDesktop.Core.Shortcuts.ShortcutKind.Web) ? StringResolver.Resolve(1352431848) : StringResolver.Resolve(1352431780)),
                bav = definition.Target,
                baw = ((definition.TargetType == TeachDesktop.Core.Shortcuts.ShortcutTargetType.Embedded) ? StringResolver.Resolve(1352431749) : StringResolver.Resolve(1352431797)),
                bax = definition.ColorHex,
                bay = definition.IconKey,
                baz = definition.IsVisible,
                bba = definition.SortOrder
            };
            document.Shortcuts = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(shortcuts, selector2));
            return document;
        }
    }
}
