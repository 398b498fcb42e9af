using System;

/// <summary>
/// Base of the program's services. HandleFeedCommand answers null unless a service overrides it;
/// StartDataJob runs it on a pool thread.
/// </summary>
internal abstract class DataProviderBase : IWatchlistHost
{
    public virtual object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        return null;
    }

    public DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind kind, int code, object sender, object data)
    {
        return EventRouter.BeginCall(this, callback, state, kind, code, sender, data);
    }
}
