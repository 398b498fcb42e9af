using System;

/// <summary>
/// Exports the current day of the market DailyRecordImporter downloads into a charting database,
/// as ReportWriter does for its own market.
/// </summary>
internal sealed class LogExporter
{
    private IWatchlistHost host;

    internal LogExporter(IWatchlistHost host)
    {
        this.host = host;
    }

    /// <summary>
    /// Fetches the records of the day of serverTime and has ProcessLauncher.ExportRecordsToFile
    /// import them into folder.
    /// </summary>
    internal void ExportFile(string folder, DateTime serverTime)
    {
        ProcessLauncher.ExportRecordsToFile(folder, new DailyRecordImporter(host).FetchDailyRecords(serverTime.Date));
    }
}
