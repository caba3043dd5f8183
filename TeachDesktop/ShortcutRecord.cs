namespace TeachDesktop
{
    /// <summary>
    /// One shortcut as settings.json stores it.
    /// </summary>
    public sealed class ShortcutRecord
    {
        [global::Newtonsoft.Json.JsonPropertyAttribute("label")]
        public string bat;

        [global::Newtonsoft.Json.JsonPropertyAttribute("kind")]
        public string bau;

        [global::Newtonsoft.Json.JsonPropertyAttribute("target")]
        public string bav;

        [global::Newtonsoft.Json.JsonPropertyAttribute("targetType")]
        public string baw;

        [global::Newtonsoft.Json.JsonPropertyAttribute("colorHex")]
        public string bax;

        [global::Newtonsoft.Json.JsonPropertyAttribute("iconKey")]
        public string bay;

        [global::Newtonsoft.Json.JsonPropertyAttribute("isVisible")]
        public bool baz;

        [global::Newtonsoft.Json.JsonPropertyAttribute("sortOrder")]
        public int bba;
    }
}
