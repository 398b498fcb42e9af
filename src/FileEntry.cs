using System;

/// <summary>
/// One contract of the reference list: its code, its "NAME DATE" label (kept in FilePath) and its
/// expiry.
/// </summary>
internal sealed class FileEntry
{
    internal string Symbol;

    internal string FilePath;

    internal DateTime Expiry;

    internal FileEntry(string symbol, string label, DateTime expiry)
    {
        this.Symbol = symbol;
        this.FilePath = label;
        this.Expiry = expiry;
    }
}
