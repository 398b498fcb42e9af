using System.Collections.Generic;

/// <summary>
/// The UTC offset, in seconds, of the market a quote symbol trades on, told by the suffix after
/// the symbol's last '.': "VOD.L" trades in London, 0. A symbol with no suffix, or a Toronto one,
/// trades in the quote server's own zone (New York). An unknown suffix gives Unknown, which
/// WatchlistManager takes as no usable time.
/// </summary>
internal static class MarketCodeResolver
{
    internal const int Unknown = -86400;

    /// <summary>
    /// Standard-time offsets of the markets by suffix.
    /// </summary>
    private static readonly Dictionary<string, int> offsets = new Dictionary<string, int>
    {
        { "NS", 19800 }, { "BO", 19800 }, { "L", 0 }, { "PA", 3600 }, { "DE", 3600 }, { "F", 3600 },
        { "AS", 3600 }, { "MI", 3600 }, { "MC", 3600 }, { "SW", 3600 }, { "HK", 28800 },
        { "SS", 28800 }, { "SZ", 28800 }, { "SI", 28800 }, { "T", 32400 }, { "KS", 32400 },
        { "AX", 36000 },
    };

    internal static int GetMarketCode(string symbol)
    {
        int dot = symbol.LastIndexOf('.');
        string suffix = dot < 0 ? string.Empty : symbol.Substring(dot + 1).ToUpperInvariant();
        if (suffix.Length == 0 || suffix == "TO")
        {
            return LoginService.GetTimeZoneOffset();
        }
        int offset;
        return offsets.TryGetValue(suffix, out offset) ? offset : Unknown;
    }
}
