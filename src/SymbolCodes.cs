/// <summary>
/// Fixed numbers of the quote feeds.
/// </summary>
internal static class SymbolCodes
{
    /// <summary>
    /// The port a WatchlistClient starts with; the provider settings replace it before the first
    /// connect.
    /// </summary>
    internal const int PrimarySymbolCode = 0;
}
