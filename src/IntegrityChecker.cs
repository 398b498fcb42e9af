using System;
using System.Reflection;

/// <summary>
/// Facts about the installed program and the machine it runs on.
/// </summary>
internal static class IntegrityChecker
{
    /// <summary>
    /// The folder the program runs from, ending with a separator.
    /// </summary>
    internal static string GetInstallDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>
    /// The program's own name, which names its files and its data folders.
    /// </summary>
    internal static string GetFolderName()
    {
        return Assembly.GetExecutingAssembly().GetName().Name;
    }

    /// <summary>
    /// Whether the program was started with the named switch on its command line, ignoring case.
    /// </summary>
    internal static bool IsFlagged(string name)
    {
        foreach (string argument in Environment.GetCommandLineArgs())
        {
            if (string.Compare(argument.TrimStart('/', '-'), name, true) == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the hardware queries (WMI) are out of reach, as they are everywhere but Windows.
    /// </summary>
    internal static bool IsRestricted()
    {
        return Environment.OSVersion.Platform != PlatformID.Win32NT;
    }
}
