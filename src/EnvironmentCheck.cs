using System.Threading;

/// <summary>
/// Keeps count of the hidden instances of the charting program that ProcessLauncher had to kill.
/// </summary>
internal sealed class EnvironmentCheck
{
    private static int staleProcesses;

    private EnvironmentCheck()
    {
    }

    /// <summary>
    /// Counts one more killed instance and logs the count.
    /// </summary>
    internal static void ReportStaleProcess()
    {
        int count = Interlocked.Increment(ref staleProcesses);
        Logger.WriteMessage(LogLevel.Warning, count);
    }
}
