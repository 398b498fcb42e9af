using System;
using System.Threading;

/// <summary>
/// An IAsyncResult that the owner completes once: Complete marks it done, releases anything waiting
/// on AsyncWaitHandle and then runs the callback, if one was given.
/// </summary>
public abstract class AsyncResult : IAsyncResult
{
    private readonly AsyncCallback callback;
    private readonly object state;
    private readonly ManualResetEvent waitHandle = new ManualResetEvent(false);
    private volatile bool completed;

    protected AsyncResult(AsyncCallback callback, object state)
    {
        this.callback = callback;
        this.state = state;
    }

    public object AsyncState
    {
        get { return this.state; }
    }

    public WaitHandle AsyncWaitHandle
    {
        get { return this.waitHandle; }
    }

    public bool CompletedSynchronously
    {
        get { return false; }
    }

    public bool IsCompleted
    {
        get { return this.completed; }
    }

    internal void Complete()
    {
        this.completed = true;
        this.waitHandle.Set();
        if (this.callback != null)
        {
            this.callback(this);
        }
    }
}
