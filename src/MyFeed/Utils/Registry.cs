/*
 * Declares an exchange category enum and a reader that fetches one string from the local machine
 * registry by walking three nested subkeys. The value is read once and cached in emptyText, so
 * later calls return the cached string without touching the registry again.
 */
using System.Diagnostics;
using Microsoft.Win32;

namespace MyFeed.Utils
{
    internal enum ExchangeType
    {
        Stock = 0,
        Commodity = 1,
        Forex = 2,
    }
}

/// <summary>
/// Reads the application's configured value from the machine registry.
/// </summary>
internal sealed partial class RegistryReader
{
    public static string ReadRegistryValue()
    {
        // Locking on the type object serialises the first read, so only one thread opens the keys
        // and fills the cache.
        lock (typeof(RegistryReader))
        {
            // A null and an empty cached value both trigger a fresh read, so an empty registry
            // value is read again on every call.
            if (emptyText == null || emptyText.Length == 0)
            {
                // We should only use this Application InstallDir
                RegistryKey prodNameKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.LookupString(130557835));
                Trace.Assert(null != prodNameKey, GetDocumentName() + StringTable.LookupString(130557880));

                RegistryKey vendorKey = prodNameKey.OpenSubKey(StringTable.LookupString(130621585));
                Trace.Assert(null != vendorKey, GetDocumentName() + StringTable.LookupString(130557798));

                RegistryKey appKey = vendorKey.OpenSubKey(StringTable.LookupString(130557737));
                Trace.Assert(null != appKey, GetDocumentName() + StringTable.LookupString(130562247));
                // The value is cast to string, and that string is then returned to every later
                // caller.
                emptyText = (string)appKey.GetValue(StringTable.LookupString(130562186));
                Trace.Assert(null != emptyText, GetDocumentName() + StringTable.LookupString(130562213));
            }
        }
        return emptyText;
    }
}
