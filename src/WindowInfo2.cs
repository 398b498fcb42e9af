using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Reads which modules the program behind a window has loaded, so WindowFinder can keep only the
/// windows whose program has the required plug-ins.
/// </summary>
internal sealed class WindowInfo2
{
    private WindowInfo2()
    {
    }

    /// <summary>
    /// The file names of the modules loaded by the process that owns hwnd, or null when that
    /// process cannot be read.
    /// </summary>
    internal static string[] GetRegisteredDlls(IntPtr hwnd)
    {
        int processId;
        WindowFinder.GetWindowThreadProcessId(hwnd, out processId);
        try
        {
            List<string> names = new List<string>();
            foreach (ProcessModule module in Process.GetProcessById(processId).Modules)
            {
                names.Add(module.ModuleName);
            }
            return names.ToArray();
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            return null;
        }
    }
}
