/// <summary>
/// One subscription to the feed dispatcher: the consumer and the kind of tick data it asked for.
/// </summary>
internal sealed class ItemBinding
{
    private IWatchlistHost target;

    private TickDataKind kind;

    internal ItemBinding(IWatchlistHost target, TickDataKind kind)
    {
        this.target = target;
        this.kind = kind;
    }

    internal IWatchlistHost GetTarget()
    {
        return this.target;
    }

    internal TickDataKind GetKind()
    {
        return this.kind;
    }
}
