/// <summary>
/// The kind of quote a WatchlistManager entry downloads: Stock lines carry four fields, FX lines
/// three. WatchlistPanel3 registers its entries as Subscription.
/// </summary>
internal enum SourceKind
{
    Stock = 0,
    FX = 1,
    Subscription = 2,
}
