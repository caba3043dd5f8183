using Microsoft.Win32;

/// <summary>
/// The "hide launcher on startup" flag, kept for the current user in the registry.
/// </summary>
public sealed class LauncherSettings
{
    private const string KeyPath = @"Software\TeachDesktop";

    private const string ValueName = "HideLauncherOnStartup";

    public bool LoadHideOnStartup()
    {
        using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
        {
            return key?.GetValue(ValueName) as int? == 1;
        }
    }

    public void SaveHideOnStartup(bool hide)
    {
        using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
        {
            key.SetValue(ValueName, hide ? 1 : 0, RegistryValueKind.DWord);
        }
    }
}
