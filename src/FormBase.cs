using System;
using System.Windows.Forms;

/// <summary>
/// Base of the program's pages and panels: a UserControl that takes feed commands. HandleFeedCommand
/// answers null unless a page overrides it; StartDataJob runs it on a pool thread.
/// </summary>
internal abstract class FormBase : UserControl, IWatchlistHost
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
