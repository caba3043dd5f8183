using System;
using Microsoft.Win32;

/// <summary>
/// "Start with Windows": the current user's Run entry for this program's exe.
/// </summary>
public sealed class StartupSettings
{
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

    private const string ValueName = "TeachDesktop";

    /// <summary>
    /// The path is quoted so that spaces keep it one command. IsEnabled compares against exactly
    /// this string, so an entry for another exe location reads as disabled.
    /// </summary>
    private static readonly string Command = "\"" + typeof(StartupSettings).Assembly.Location + "\"";

    public bool IsEnabled()
    {
        using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath))
        {
            return string.Equals(key?.GetValue(ValueName) as string, Command, StringComparison.OrdinalIgnoreCase);
        }
    }

    public void SetEnabled(bool enabled)
    {
        // CreateSubKey opens the key writable and creates it if missing.
        using (var key = Registry.CurrentUser.CreateSubKey(RunKeyPath))
        {
            if (enabled)
            {
                key.SetValue(ValueName, Command);
            }
            else
            {
                // With false, a missing value does not throw.
                key.DeleteValue(ValueName, false);
            }
        }
    }
}
