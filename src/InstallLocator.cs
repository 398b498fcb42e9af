using System.IO;

/// <summary>
/// Fills in the data directory setting (EntryStore) of a first start from the installed charting
/// program.
/// </summary>
internal sealed class InstallLocator
{
    private InstallLocator()
    {
    }

    /// <summary>
    /// Stores the folder of the charting program that ProcessLauncher.FindInstallPath finds; with
    /// no installation found the setting stays empty.
    /// </summary>
    internal static void Initialize()
    {
        string program = ProcessLauncher.FindInstallPath();
        if (!string.IsNullOrEmpty(program))
        {
            EntryStore.WriteValue(Path.GetDirectoryName(program));
        }
    }
}
