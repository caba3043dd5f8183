/*
 * Holds one tree node read from JSON: display fields plus nested nodes under the "children" key.
 */
namespace TeachDesktop
{
    public sealed class TreeNode
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Path { get; set; }
        public string IconUrl { get; set; }
        public string ColorHex { get; set; }
        public string Glyph { get; set; }
        [Newtonsoft.Json.JsonProperty("children")]
        public System.Collections.Generic.List<TreeNode> Children { get; set; } = new System.Collections.Generic.List<TreeNode>();

        /// <summary>
        /// Kept out of JSON; false for a null or empty list.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasChildren => Children != null && Children.Count > 0;
    }
}
