namespace TeachDesktop.Core.Shortcuts
{
    /// <summary>
    /// ShortcutRecord carries the kind as a plain string, not as this enum.
    /// </summary>
    public enum ShortcutKind
    {
        App,
        Web,
        ExternalUrl
    }
}
