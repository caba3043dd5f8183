namespace TeachDesktop.Core.Shortcuts
{
    /// <summary>
    /// One launcher entry, immutable once built.
    /// </summary>
    public sealed class ShortcutDefinition
    {
        /// <summary>
        /// Label comes first here but after the id in the first-party constructor; both take
        /// several strings, so swapped arguments still compile.
        /// </summary>
        public ShortcutDefinition(string label, ShortcutKind kind, string target, string colorHex, bool isVisible, int sortOrder, string iconKey, ShortcutTargetType targetType)
        {
            Label = label;
            Kind = kind;
            Target = target;
            ColorHex = colorHex;
            IsVisible = isVisible;
            SortOrder = sortOrder;
            IconKey = iconKey;
            TargetType = targetType;
        }

        /// <summary>
        /// A first-party entry: always opened outside the launcher and drawn without a colour.
        /// </summary>
        public ShortcutDefinition(string id, ShortcutKind kind, string label, string target, bool isVisible, int sortOrder, string iconKey)
            : this(label, kind, target, null, isVisible, sortOrder, iconKey, ShortcutTargetType.External)
        {
        }

        public string Label { get; }

        public ShortcutKind Kind { get; }

        public string Target { get; }

        public ShortcutTargetType TargetType { get; }

        public string ColorHex { get; }

        public string IconKey { get; }

        public bool IsVisible { get; }

        public int SortOrder { get; }
    }
}
