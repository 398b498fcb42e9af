/// <summary>
/// One WatchlistManager subscription: the quotes it fills, the address they are downloaded from,
/// the host told of each refresh, and how often it is refreshed. The entry is refreshed once every
/// GetIndex() + 1 polls, the retry count counting the polls skipped since the last refresh.
/// </summary>
internal sealed class TrackedItem
{
    private TickMessage item;
    private string key;
    private IWatchlistHost source;
    private int index;
    private SourceKind status;
    private int retryCount;

    internal TrackedItem(TickMessage item, string key, IWatchlistHost source, int index, SourceKind status)
    {
        this.item = item;
        this.key = key;
        this.source = source;
        this.index = index;
        this.status = status;
    }

    internal TickMessage GetItem()
    {
        return this.item;
    }

    internal string GetKey()
    {
        return this.key;
    }

    internal IWatchlistHost GetSource()
    {
        return this.source;
    }

    internal int GetIndex()
    {
        return this.index;
    }

    internal SourceKind GetStatus()
    {
        return this.status;
    }

    internal int GetRetryCount()
    {
        return this.retryCount;
    }

    internal void SetRetryCount(int value)
    {
        this.retryCount = value;
    }
}
