namespace TeachDesktop
{
    /// <summary>
    /// One shortcut as settings.json stores it.
    /// </summary>
    public sealed class ShortcutRecord
    {
        [global::Newtonsoft.Json.JsonPropertyAttribute("label")]
        public string Label;

        /// <summary>
        /// Kind and TargetType are kept as strings here, unlike the enums of ShortcutDefinition.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("kind")]
        public string Kind;

        [global::Newtonsoft.Json.JsonPropertyAttribute("target")]
        public string Target;

        [global::Newtonsoft.Json.JsonPropertyAttribute("targetType")]
        public string TargetType;

        [global::Newtonsoft.Json.JsonPropertyAttribute("colorHex")]
        public string ColorHex;

        [global::Newtonsoft.Json.JsonPropertyAttribute("iconKey")]
        public string IconKey;

        /// <summary>
        /// When settings.json omits them, IsVisible stays false and SortOrder stays 0.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("isVisible")]
        public bool IsVisible;

        [global::Newtonsoft.Json.JsonPropertyAttribute("sortOrder")]
        public int SortOrder;
    }
}
