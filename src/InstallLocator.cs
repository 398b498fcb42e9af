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
    /// Stores the folder of the charting program that AppPaths.GetInstallFolder finds; with no
    /// installation found the setting stays empty.
    /// </summary>
    internal static void Initialize()
    {
        string folder = AppPaths.GetInstallFolder();
        if (folder != null)
        {
            EntryStore.WriteValue(folder);
        }
    }
}
