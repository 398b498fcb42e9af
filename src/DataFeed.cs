using System;
using System.Collections.Generic;

/// <summary>
/// The MetaTrader feed: writes one-minute bars of the live ticks and of every backfill into the
/// symbol/year history files of SymbolSeries under the MetaTrader data folder (AccountProvider
/// string C). The main form creates it while that folder exists and flag L is on.
/// </summary>
internal sealed class DataFeed : DataProviderBase
{
    private BarAggregator aggregator = new BarAggregator(60);

    private Dictionary<string, SymbolSeries> files = new Dictionary<string, SymbolSeries>();

    private string folder = AccountProvider.GetStringC();

    /// <summary>
    /// TickData adds the message to the open bars and writes the changed ones; Backfill rewrites
    /// the symbol's file tail from the bars of one backfill; ConfigChange rereads the folder;
    /// Dispose closes the files.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        lock (this)
        {
            switch (kind)
            {
                case EventKind.TickData:
                    this.aggregator.AddRecords((TickMessage)data);
                    foreach (Tick tick in this.aggregator.GetPendingRecords())
                    {
                        foreach (Bar bar in BarAggregator.ToSummaryRows(new List<Tick> { tick }))
                        {
                            bar.Time(bar.Time().AddTicks(-(bar.Time().Ticks % TimeSpan.TicksPerMinute)));
                            this.GetFile(tick.title.ToUpper(), bar.Time().Year).AppendRecord(bar);
                        }
                    }
                    this.aggregator.ClearPendingFlags();
                    break;
                case EventKind.Backfill:
                    List<HistoryRecord> records = data as List<HistoryRecord>;
                    if (records != null && records.Count > 0)
                    {
                        this.WriteHistory(records[0].GetName().ToUpper(), BarAggregator.ToSummaryRows(records));
                    }
                    break;
                case EventKind.ConfigChange:
                    this.aggregator.RefreshEnabled();
                    if (string.Compare(this.folder, AccountProvider.GetStringC(), true) != 0)
                    {
                        this.CloseFiles();
                        this.folder = AccountProvider.GetStringC();
                    }
                    break;
                case EventKind.Dispose:
                    this.CloseFiles();
                    break;
            }
        }
        return null;
    }

    /// <summary>
    /// The bars of one symbol's backfill, in time order: every run of bars in one year replaces
    /// the tail of that year's file.
    /// </summary>
    private void WriteHistory(string symbol, List<Bar> bars)
    {
        List<Bar> run = new List<Bar>();
        foreach (Bar bar in bars)
        {
            if (run.Count > 0 && run[0].Time().Year != bar.Time().Year)
            {
                this.GetFile(symbol, run[0].Time().Year).ReplaceTail(run);
                run = new List<Bar>();
            }
            run.Add(bar);
        }
        if (run.Count > 0)
        {
            this.GetFile(symbol, run[0].Time().Year).ReplaceTail(run);
        }
    }

    private SymbolSeries GetFile(string symbol, int year)
    {
        string key = symbol + year.ToString();
        SymbolSeries file;
        if (!this.files.TryGetValue(key, out file))
        {
            file = new SymbolSeries(this.folder, symbol, year);
            this.files.Add(key, file);
        }
        return file;
    }

    private void CloseFiles()
    {
        foreach (SymbolSeries file in this.files.Values)
        {
            file.Dispose();
        }
        this.files.Clear();
    }
}
