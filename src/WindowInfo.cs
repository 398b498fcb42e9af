using System;

/// <summary>
/// A window WindowFinder found: its handle, the ancestor it was found under (zero for a top-level
/// window) and a label some searches give it.
/// </summary>
internal sealed class WindowInfo
{
    private IntPtr handle;
    private IntPtr ancestor;
    private string description;

    internal WindowInfo()
    {
    }

    internal WindowInfo(IntPtr handle, IntPtr ancestor)
    {
        this.handle = handle;
        this.ancestor = ancestor;
    }

    internal IntPtr GetHandle()
    {
        return handle;
    }

    internal void SetHandle(IntPtr handle)
    {
        this.handle = handle;
    }

    internal void SetDescription(string description)
    {
        this.description = description;
    }

    /// <summary>
    /// The label, or the handle and ancestor when there is none, for the log.
    /// </summary>
    public override string ToString()
    {
        return description ?? handle + "/" + ancestor;
    }
}
