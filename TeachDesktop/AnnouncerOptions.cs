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
