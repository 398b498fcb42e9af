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

    /// <summary>
    /// The time of the program's data server, from the Date header of its answer, as UTC. False
    /// when it can't be had: no server known, no answer, or no date.
    /// </summary>
    internal static bool byf(out DateTime utc)
    {
        return ReadServerDate(ServerLocator.GetServerUrl(), out utc);
    }

    /// <summary>
    /// The same, read from the server's link list, the second source the clock check tries.
    /// </summary>
    internal static bool byg(out DateTime utc)
    {
        return ReadServerDate(AppPaths2.GetConfigUrl(), out utc);
    }

    /// <summary>
    /// Called by the main window on each settings change while FlagA is on. What it did is not
    /// recoverable from that call, so it does nothing.
    /// </summary>
    internal static void byf()
    {
    }

    /// <summary>
    /// Called once by the main window when its services are built. What it checked is not
    /// recoverable from that one call, so it does nothing.
    /// </summary>
    internal static void fhq()
    {
    }

    /// <summary>
    /// Whether the program was started by its installer to finish an update, with the update
    /// switch on its command line. The setup wizard then hands over to the data installer.
    /// </summary>
    internal static bool IsUpdateStart()
    {
        return IsFlagged("update");
    }

    /// <summary>
    /// No default folder of the outside data store is known, so the user chooses it: empty.
    /// </summary>
    internal static string GetHKData()
    {
        return string.Empty;
    }

    /// <summary>
    /// A monthly expiry the exchange moved: the dated value listed in the settings file's custom
    /// expiry section for the same year and month. False when none is listed.
    /// </summary>
    internal static bool TryGetOverrideDate(DateTime expiry, out DateTime moved)
    {
        foreach (DateLabel entry in ExchangeRegistry.LoadDatedValues(ReferenceDataKind.FNOCustomExpiry.ToString()))
        {
            if (entry.Stamp().Year == expiry.Year && entry.Stamp().Month == expiry.Month)
            {
                moved = entry.Stamp();
                return true;
            }
        }
        moved = expiry;
        return false;
    }

    private static bool ReadServerDate(string url, out DateTime utc)
    {
        utc = DateTime.MinValue;
        try
        {
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            request.Method = "HEAD";
            request.Timeout = 30000;
            using (System.Net.WebResponse response = request.GetResponse())
            {
                return DateTime.TryParseExact(response.Headers["Date"], "r", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out utc);
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Whether the operating system is 64-bit.
    /// </summary>
    internal static bool Is64BitSystem()
    {
        return Environment.Is64BitOperatingSystem;
    }

    /// <summary>
    /// Whether this process runs as 64-bit code.
    /// </summary>
    internal static bool Is64BitFunc()
    {
        return Environment.Is64BitProcess;
    }
}
