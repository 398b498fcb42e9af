using System;
using System.Threading;

/// <summary>
/// What NamedPipeServer's Begin calls return: the pipe's overlapped event, which is signalled when
/// the pending connect, read or write completes, and the caller's state.
/// </summary>
internal sealed class WaitHandleAsyncResult : IAsyncResult
{
    private readonly WaitHandle handle;
    private readonly object state;

    internal WaitHandleAsyncResult(WaitHandle handle, object state)
    {
        this.handle = handle;
        this.state = state;
    }

    public object AsyncState
    {
        get { return this.state; }
    }

    public WaitHandle AsyncWaitHandle
    {
        get { return this.handle; }
    }

    public bool CompletedSynchronously
    {
        get { return false; }
    }

    public bool IsCompleted
    {
        get { return this.handle.WaitOne(0, false); }
    }
}
