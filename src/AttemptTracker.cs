using System;
using System.Collections.Generic;

/// <summary>
/// Decides when HistoryDataProvider may download a symbol's history from the server instead of
/// serving only its stored bars. Symbols are matched ignoring case.
/// </summary>
internal sealed class AttemptTracker
{
    /// <summary>
    /// How long a symbol whose download brought no bars waits before the next try.
    /// </summary>
    internal static readonly TimeSpan RetryPause = TimeSpan.FromMinutes(5);

    private static Dictionary<string, DateTime> attempted = new Dictionary<string, DateTime>();
    private static Dictionary<string, DateTime> downloaded = new Dictionary<string, DateTime>();
    private static Dictionary<string, DateTime> retryAfter = new Dictionary<string, DateTime>();

    private AttemptTracker()
    {
    }

    /// <summary>
    /// True, and the attempt is noted, unless the bars from since were already downloaded and are
    /// still stored, or the last attempt brought nothing less than RetryPause ago.
    /// </summary>
    internal static bool TryRegisterAttempt(string symbol, DateTime since, List<HistoryRecord> stored)
    {
        string key = symbol.ToLower();
        lock (attempted)
        {
            DateTime from;
            if (downloaded.TryGetValue(key, out from) && from <= since && stored != null && stored.Count > 0)
            {
                return false;
            }
            DateTime after;
            if (retryAfter.TryGetValue(key, out after) && DateTime.Now < after)
            {
                return false;
            }
            attempted[key] = since;
            return true;
        }
    }

    /// <summary>
    /// The attempt brought bars, which are saved: no more downloads from its start on.
    /// </summary>
    internal static void MarkBlocked(string symbol)
    {
        string key = symbol.ToLower();
        lock (attempted)
        {
            DateTime since;
            if (attempted.TryGetValue(key, out since))
            {
                downloaded[key] = since;
                retryAfter.Remove(key);
            }
        }
    }

    /// <summary>
    /// The attempt ended without bars: the next one waits RetryPause.
    /// </summary>
    internal static void RecordSuccess(string symbol)
    {
        lock (attempted)
        {
            retryAfter[symbol.ToLower()] = DateTime.Now.Add(RetryPause);
        }
    }
}
