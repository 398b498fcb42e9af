using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// The data folders of the charting programs the feeds serve: the folder the WCF feed exports to
/// (AccountProvider string J) and the settings kept for it, the exchanges the plug-in databases
/// are mapped to, and the running program that has a folder open.
/// </summary>
internal static class DataFolder
{
    private const string Store = "DataFolder";
    private const string Section = "Settings";

    /// <summary>
    /// The exchanges ConfigStore maps the plug-in databases to, each once. error stays null: a
    /// store that cannot be read throws from ConfigStore.LoadEntries.
    /// </summary>
    internal static List<string> GetAllMappedExchanges(out string error)
    {
        error = null;
        List<string> exchanges = new List<string>();
        foreach (ConfigEntry2 entry in ConfigStore.LoadEntries())
        {
            if (!string.IsNullOrEmpty(entry.GetValue()) && !exchanges.Contains(entry.GetValue()))
            {
                exchanges.Add(entry.GetValue());
            }
        }
        return exchanges;
    }

    /// <summary>
    /// Asks for a folder; cancelled tells whether the dialog was dismissed.
    /// </summary>
    internal static string SelectFolder(out bool cancelled)
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            cancelled = dialog.ShowDialog() != DialogResult.OK;
            return cancelled ? null : dialog.SelectedPath;
        }
    }

    /// <summary>
    /// The default folder for the WCF feed's data, under the program's settings folder.
    /// </summary>
    internal static string GetSettingsDirectory()
    {
        return Path.Combine(ConfigStore2.GetFolderPath(), "Data");
    }

    /// <summary>
    /// The folder the user chose instead of the default; false when none is stored.
    /// </summary>
    internal static bool GetSettingsOverride(out string directory)
    {
        directory = AccountProvider.GetStringJ();
        return !string.IsNullOrEmpty(directory);
    }

    internal static void SetSetting(string key, string value)
    {
        ConfigStore2.WriteAttributes(Store, Section, new string[] { key }, new string[] { value });
    }

    /// <summary>
    /// Leaves the key empty, which reads back as no value.
    /// </summary>
    internal static void RemoveSetting(string key)
    {
        ConfigStore2.WriteAttributes(Store, Section, new string[] { key }, new string[] { string.Empty });
    }

    /// <summary>
    /// The main window of a running program whose title names the folder, and its process id;
    /// IntPtr.Zero and 0 when none has it open.
    /// </summary>
    internal static IntPtr FindWindow(string folder, out int processId)
    {
        processId = 0;
        if (string.IsNullOrEmpty(folder))
        {
            return IntPtr.Zero;
        }
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                if (process.MainWindowHandle != IntPtr.Zero && process.MainWindowTitle.IndexOf(folder, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    processId = process.Id;
                    return process.MainWindowHandle;
                }
            }
            catch (InvalidOperationException)
            {
                // The process ended while being read.
            }
        }
        return IntPtr.Zero;
    }

    internal static bool FindWindow(string folder, out IntPtr window)
    {
        int processId;
        window = FindWindow(folder, out processId);
        return window != IntPtr.Zero;
    }

    /// <summary>
    /// The main window of a running program installed in the folder's parent, the layout of a
    /// program that keeps its data folders beside itself; IntPtr.Zero when none runs.
    /// </summary>
    internal static IntPtr FindWindowByPath(string folder)
    {
        string parent = string.IsNullOrEmpty(folder) ? null : Path.GetDirectoryName(folder);
        if (string.IsNullOrEmpty(parent))
        {
            return IntPtr.Zero;
        }
        foreach (Process process in Process.GetProcesses())
        {
            try
            {
                if (process.MainWindowHandle != IntPtr.Zero && string.Compare(Path.GetDirectoryName(process.MainModule.FileName), parent, true) == 0)
                {
                    return process.MainWindowHandle;
                }
            }
            catch (Exception)
            {
                // Another user's or an ended process cannot be read.
            }
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// Starts the installed charting program on the folder; nothing when it is not installed.
    /// </summary>
    internal static void StartProgram(string folder)
    {
        string executable = ProcessLauncher.FindInstallPath();
        if (!string.IsNullOrEmpty(executable) && File.Exists(executable))
        {
            Process.Start(new ProcessStartInfo(executable, "\"" + folder + "\"") { UseShellExecute = false });
        }
    }
}
