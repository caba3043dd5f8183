using System;
using System.IO;

/// <summary>
/// The program's data folder, one sub-folder of the user's local application data.
/// </summary>
public static class DataFolder
{
    public static string PathOf(string name)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeachDesktop");
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, name);
    }
}
