/// <summary>
/// The requests MarketDataClient sends a data store as the code of EventKind.TickInternal.
/// WatchlistChanged hands the store a list of bars to send to its plug-in.
/// </summary>
internal enum RequestCode
{
    Connect = 101,
    Detach = 102,
    GetDBName = 103,
    GetStatus = 104,
    WatchlistChanged = 105,
    SetRefreshRate = 106,
    GetRefreshRate = 107,
}
