using System;
using System.Collections.Generic;
using System.Linq;

namespace TeachDesktop
{
    /// <summary>
    /// One announcement as the execution endpoint returns it. Newtonsoft.Json fills it through the
    /// public setters and the parameterless constructor.
    /// </summary>
    public sealed class AnnouncementItem
    {
        private string id;
        private string title;
        private string text;
        private string speakText;
        /// <summary>
        /// Like shouldSpeak, false when the JSON omits it; unlike voiceRepeatCount, there is no
        /// other initial value.
        /// </summary>
        private bool shouldPopup;
        /// <summary>
        /// An absent displayMode leaves the enum's default value. Newtonsoft.Json accepts the
        /// member name, such as "ScrollBanner", as well as a number.
        /// </summary>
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

        /// <summary>
        /// AnnouncementService skips items whose id is null or blank, and treats ids that differ
        /// only in case as one.
        /// </summary>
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
