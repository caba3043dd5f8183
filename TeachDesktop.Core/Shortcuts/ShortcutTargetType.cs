namespace TeachDesktop.Core.Shortcuts
{
    /// <summary>
    /// The first-party ShortcutDefinition constructor always sets External.
    /// </summary>
    public enum ShortcutTargetType
    {
        External,
        Embedded
    }
}
