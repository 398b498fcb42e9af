using System;

internal static partial class StringTable
{
    /// <summary>
    /// The kind of caller that first touched StringTable, one bit each.
    /// </summary>
    [Flags]
    internal enum EnvironmentFlags
    {
        None = 0,
        ReflectionCaller = 1,
        NoCaller = 2,
        ExternalCaller = 4,
        InternalCaller = 8,
    }
}
