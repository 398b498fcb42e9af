using System.IO;
using System.Windows.Forms;

/// <summary>
/// Folders of the charting program that the plug-in feed serves, found from its installed
/// executable (ProcessLauncher.FindInstallPath).
/// </summary>
internal static class AppPaths
{
    /// <summary>
    /// The folder the charting program is installed in; null when it is not installed.
    /// </summary>
    internal static string GetInstallFolder()
    {
        string executable = ProcessLauncher.FindInstallPath();
        return string.IsNullOrEmpty(executable) ? null : Path.GetDirectoryName(executable);
    }

    /// <summary>
    /// The install folders to choose from: the one found, or none.
    /// </summary>
    internal static string[] GetInstallPaths()
    {
        string folder = GetInstallFolder();
        return folder == null ? new string[0] : new string[] { folder };
    }

    /// <summary>
    /// Asks for the charting program's database folder, starting at the stored one, which is
    /// also the answer when the dialog is cancelled.
    /// </summary>
    internal static string PromptForFolder()
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            dialog.SelectedPath = AccountProvider.GetTokenB();
            dialog.ShowDialog();
            return dialog.SelectedPath;
        }
    }
}
