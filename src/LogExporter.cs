using System;
using System.Collections.Generic;
using System.IO;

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
    /// Fetches the records of the day of serverTime and has the charting program import them into
    /// folder, in the column order DailyRecordImporter writes. A day without records exports
    /// nothing.
    /// </summary>
    internal void ExportFile(string folder, DateTime serverTime)
    {
        List<DataRecord> records = new DailyRecordImporter(host).FetchDailyRecords(serverTime.Date);
        if (records.Count == 0)
        {
            return;
        }
        string tempFile = Path.GetTempFileName();
        using (StreamWriter writer = new StreamWriter(tempFile))
        {
            foreach (DataRecord record in records)
            {
                DateTime stamp = record.GetTimestamp();
                writer.WriteLine(string.Join(",", record.GetSymbol(), record.GetName(), stamp.Month + "/" + stamp.Day + "/" + stamp.Year,
                    record.GetLow(), record.GetOpen(), record.GetHigh(), record.GetClose(), record.GetVolume()));
            }
        }
        ProcessLauncher.RunScriptFile(folder, tempFile, ExportMode.File);
        File.Delete(tempFile);
    }
}
