using System;
using System.Threading;

/// <summary>
/// A background thread running one WorkerCallback.
/// </summary>
internal sealed class ThreadHost : IDisposable
{
    internal delegate void WorkerCallback();

    private readonly Thread thread;

    private ThreadHost(WorkerCallback callback)
    {
        this.thread = new Thread(new ThreadStart(callback));
        this.thread.IsBackground = true;
    }

    /// <summary>
    /// Starts the callback on a new background thread.
    /// </summary>
    internal static ThreadHost Start(WorkerCallback callback)
    {
        ThreadHost host = new ThreadHost(callback);
        host.thread.Start();
        return host;
    }

    /// <summary>
    /// The thread's ThreadState as an int.
    /// </summary>
    internal int GetState()
    {
        return (int)this.thread.ThreadState;
    }

    /// <summary>
    /// Aborts the thread if it is still running.
    /// </summary>
    public void Dispose()
    {
        if (this.thread.IsAlive)
        {
            this.thread.Abort();
        }
    }
}
