using System;
using System.Threading;

/// <summary>
/// Hands commands to the main form, which registers itself at start. Before that, calls return null.
/// The main form's HandleFeedCommand runs on the caller's thread; its UI handlers marshal to the UI
/// thread themselves.
/// </summary>
internal static class EventRouter
{
    private static IWatchlistHost mainForm;

    internal static void Register(IWatchlistHost form)
    {
        EventRouter.mainForm = form;
    }

    internal static object CallMainForm(EventKind kind, int code, object sender, object data)
    {
        IWatchlistHost form = EventRouter.mainForm;
        return form == null ? null : form.HandleFeedCommand(kind, code, sender, data);
    }

    /// <summary>
    /// Runs the command through the main form's StartDataJob; the job holds the result once
    /// complete.
    /// </summary>
    internal static DispatchAsyncResult BeginCallMainForm(AsyncCallback callback, object state, EventKind kind, int code, object sender, object data)
    {
        IWatchlistHost form = EventRouter.mainForm;
        return form == null ? null : form.StartDataJob(callback, state, kind, code, sender, data);
    }

    internal static object CallMainFormRaw(EventKind kind, CommandArgs source, CommandArgs target, int code, object sender, object data)
    {
        ICommandRouter router = EventRouter.mainForm as ICommandRouter;
        return router == null ? null : router.RouteCommand(kind, source, target, code, sender, data);
    }

    /// <summary>
    /// Logs a start-up step.
    /// </summary>
    internal static void HandleSplashCommand(string text)
    {
        Logger.WriteMessage(LogLevel.Info, text, new object[0]);
    }

    /// <summary>
    /// Queues target.HandleFeedCommand on the thread pool and returns the job at once. The job is
    /// completed, with the handler's result as its extra state, even when the handler throws.
    /// </summary>
    internal static DispatchAsyncResult BeginCall(IWatchlistHost target, AsyncCallback callback, object state, EventKind kind, int code, object sender, object data)
    {
        DispatchAsyncResult job = new DispatchAsyncResult(callback, state, kind, code, sender, data);
        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                job.SetExtraState(target.HandleFeedCommand(kind, code, sender, data));
            }
            finally
            {
                job.Complete();
            }
        });
        return job;
    }
}
