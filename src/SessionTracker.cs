using System.Collections.Generic;

/// <summary>
/// The named locks ScriptHost takes: one holder per name (the host's ToString) at a time.
/// </summary>
internal static class SessionTracker
{
    private static readonly Dictionary<string, ScriptHost> holders = new Dictionary<string, ScriptHost>();

    /// <summary>
    /// Takes the host's name; false while any host holds it, the same one included.
    /// </summary>
    internal static bool Lock(ScriptHost host)
    {
        lock (holders)
        {
            if (holders.ContainsKey(host.ToString()))
            {
                return false;
            }
            holders.Add(host.ToString(), host);
            return true;
        }
    }

    /// <summary>
    /// Frees the host's name if this host holds it.
    /// </summary>
    internal static void Release(ScriptHost host)
    {
        lock (holders)
        {
            ScriptHost holder;
            if (holders.TryGetValue(host.ToString(), out holder) && holder == host)
            {
                holders.Remove(host.ToString());
            }
        }
    }
}
