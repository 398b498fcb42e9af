/*
 * Serves and stores price bars per symbol: HandleFeedCommand reads bars from NetSQL table files,
 * downloads missing bars through record loaders, and writes downloaded bars and live ticks back to
 * those files. A GetHistory command reads a table through GetHistory, which may call
 * DownloadHistorySince for watched symbols, while a Backfill command calls DownloadHistory, and
 * both pass their results to QueueSave, whose thread-pool SaveWorker writes them through
 * SaveHistory. Tables are opened once and shared through a cache with its own lock, and each table
 * is locked during every read or write. A table whose access throws is dropped from the cache and
 * closed, and its file may be deleted so the next open starts empty. The isLocalSource and
 * channelState fields together gate tick storage and saving, and the Close command waits for
 * running save workers.
 */
using NetSQL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

/// <summary>
/// Sealed provider whose only entry point is HandleFeedCommand; it holds no resources beyond the
/// cached tables, which the Shutdown command releases rather than Dispose.
/// </summary>
internal sealed class HistoryDataProvider : DataProviderBase, IDisposable
{
    /// <summary>
    /// True when the GetTokenB setting is non-empty and the GetTokenD file exists, or when the
    /// GetStringE directory exists. Together with a zero channelState it blocks tick storage,
    /// backfill saves and SaveHistory.
    /// </summary>
    private bool isLocalSource;
    /// <summary>
    /// Last value delivered by the channel notification command; zero is the only value tested.
    /// While it is zero and isLocalSource is true, incoming ticks are dropped and nothing is
    /// written to tables.
    /// </summary>
    private int channelState = 0;
    /// <summary>
    /// Set under lock(this) while one GetHistory command runs; a second GetHistory command arriving
    /// meanwhile returns null at once instead of waiting.
    /// </summary>
    private bool isHistoryBusy = false;
    /// <summary>
    /// Running lets queued save workers proceed. The Close command switches it to Stopping, so
    /// workers that have not started return without saving, then to Stopped once pendingWorkers
    /// reaches zero.
    /// </summary>
    private WorkerState workerState = WorkerState.Running;
    /// <summary>
    /// Number of SaveWorker calls currently inside SaveHistory; it is changed only through
    /// Interlocked and polled by the Close command.
    /// </summary>
    private int pendingWorkers = 0;
    /// <summary>
    /// Watched items fetched from the main form. GetHistory only downloads for symbols whose code
    /// is in this list, and skips the check entirely while the list is null.
    /// </summary>
    private List<ItemKey> watchlist = null;

    /// <summary>
    /// Open tables keyed by lower-cased symbol without the interval, so the first GetTable call for
    /// a symbol decides which folder's file that entry points to. Every access takes
    /// lock(this.tables).
    /// </summary>
    private Hashtable tables = new Hashtable();
    /// <summary>
    /// Per tick title, the last stored close, average and timestamp, which StoreTicks uses to skip
    /// a tick that repeats the previous one. Entries survive CloseAllTables.
    /// </summary>
    private Hashtable lastSamples = new Hashtable();

    /// <summary>
    /// Starts true so the first GetHistory fetches the watchlist; the ConfigChange command sets it
    /// again.
    /// </summary>
    private bool watchlistDirty = true;

    /// <summary>
    /// Decides isLocalSource once at construction; the ConfigChange command repeats the same test,
    /// so a settings change is picked up without rebuilding the provider.
    /// </summary>
    internal HistoryDataProvider()
    {
        string fldr = AccountProvider.GetTokenB();
        string fn = AccountProvider.GetTokenD();
        if (!string.IsNullOrEmpty(fldr) && System.IO.File.Exists(fn))
        {
            this.isLocalSource = true;
        }
        else
        {
            string stockDir = AccountProvider.GetStringE();
            if (System.IO.Directory.Exists(stockDir))
            {
                this.isLocalSource = true;
            }
            else
            {
                this.isLocalSource = false;
            }
        }
    }

    /// <summary>
    /// Dispatches one feed command and returns its result, which is null for every kind except
    /// GetHistory and Backfill. Each call is bracketed by two debug log lines carrying the kind,
    /// and unknown kinds fall to the default case and return null.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int id, object sender, object data)
    {
        object res = null;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130661488), kind);
        switch (kind)
        {
            case EventKind.GetHistory:
                #region EventKind.GetHistory
                {
                    // The payload is an object array of exchange, symbol, start time and interval;
                    // the direct casts of elements two and three throw if they are missing or of
                    // another type, before the busy flag is touched.
                    object[] ob = data as object[];
                    string exchange = ob[0] as string;
                    string symbol = ob[1] as string;
                    DateTime since = (DateTime)ob[2];
                    uint interval = (uint)ob[3];

                    // The busy flag is tested and set together under lock(this), so only one
                    // caller gets past it; the break leaves the switch, so a rejected call still
                    // logs and returns null.
                    lock (this)
                    {
                        if (this.isHistoryBusy)
                        {
                            break;
                        }

                        this.isHistoryBusy = true;
                    }

                    // Any exception from GetHistory is swallowed and the command returns null;
                    // finally clears the busy flag on every path, so a failure cannot leave later
                    // requests rejected.
                    try
                    {
                        res = GetHistory(exchange, symbol, since, interval);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.isHistoryBusy = false;
                    }
                }
                #endregion
                break;

            case EventKind.TickData:
                #region EventKind.TickData
                {
                    // With a local source and no channel activity yet, ticks are ignored entirely;
                    // otherwise only TickMessage payloads are stored.
                    if (this.isLocalSource && this.channelState == 0)
                    {
                        break;
                    }

                    TickMessage cs = data as TickMessage;
                    if (cs == null)
                    {
                        break;
                    }

                    // StoreTicks runs under lock(this), the same lock a Backfill download holds,
                    // so tick storage waits while a backfill's pause and download are in progress.
                    lock (this)
                    {
                        StoreTicks(cs);
                    }
                }
                #endregion
                break;

            case EventKind.Backfill:
                #region EventKind.Backfill
                {
                    // The payload is an object array of item, interval and an optional ready list
                    // of records. A null item is logged as an error and yields null, and an
                    // unavailable startup state also yields null.
                    object[] ob = data as object[];
                    ItemKey item = ob[0] as ItemKey;
                    uint interval = (uint)ob[1];
                    List<HistoryRecord> list = null;
                    if (item == null)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130661401));
                        break;
                    }

                    if (!StartupState.IsAvailable())
                    {
                        break;
                    }

                    // When the caller already supplies records, nothing is downloaded or saved;
                    // the list is only reshaped and returned.
                    list = ob[2] as List<HistoryRecord>;
                    if (list != null)
                    {
                        // Below 60 the supplied bars go through BarAggregator2.AggregateBars, and
                        // the aggregated list replaces the input even when it is null or empty, in
                        // which case an error is logged and that null or empty list is returned.
                        if (interval < 60)
                        {
                            List<HistoryRecord> newlist = null;
                            newlist = BarAggregator2.AggregateBars(list);
                            if (newlist == null || newlist.Count == 0)
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130661428));
                            }

                            list = newlist;
                        }

                        res = list;
                        break;
                    }

                    // Downloads run one at a time under lock(this), each after a fixed 500 ms
                    // pause; exceptions are logged and leave res null.
                    lock (this)
                    {
                        try
                        {
                            System.Threading.Thread.Sleep(500);
                            // The command's id argument is passed as the bar count, so an id of
                            // zero or less makes DownloadHistory return null at once.
                            list = DownloadHistory(item.GetGroup(), item.GetCode(), id, interval);

                            // A result of zero or one bar counts as a failure: the item code goes
                            // to both the console log and the status bar, and the short list is
                            // still returned.
                            if (list == null || list.Count <= 1)
                            {
                                EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130661849) + item.GetCode());
                                EventRouter.CallMainForm(EventKind.StatusBarUpdate, -1, null, StringTable.LookupString(130661849) + item.GetCode());
                            }
                            else
                            {
                                // Bars are saved in the background except when a local source
                                // exists and the channel state is still zero, the same gate
                                // SaveHistory applies.
                                if (!this.isLocalSource || this.channelState > 0)
                                {
                                    QueueSave(item.GetGroup(), item.GetCode(), list, interval);
                                }

                                EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130661872) + item.GetCode() + StringTable.LookupString(130638743) + list.Count.ToString());
                            }

                            res = list;
                        }
                        catch (Exception gl)
                        {
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130661866), gl);
                        }
                    }
                }
                #endregion
                break;

            case EventKind.Shutdown:
                // Disposes every cached table; later reads or writes reopen tables through
                // GetTable.
                CloseAllTables();
                break;

            case EventKind.Close:
                {
                    // Stops new save work, then blocks this thread, logging a warning and sleeping
                    // one second per round, until the running SaveWorker count drops to zero.
                    this.workerState = WorkerState.Stopping;
                    while (this.pendingWorkers > 0)
                    {
                        Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130661764), this.pendingWorkers);
                        System.Threading.Thread.Sleep(1000);
                    }

                    this.workerState = WorkerState.Stopped;
                }
                break;

            case EventKind.ConfigChange:
                {
                    // Marks the watchlist for reload and recomputes isLocalSource with the same
                    // rule as the constructor.
                    watchlistDirty = true;
                    string fldr = AccountProvider.GetTokenB();
                    string fn = AccountProvider.GetTokenD();
                    if (!string.IsNullOrEmpty(fldr) && System.IO.File.Exists(fn))
                    {
                        isLocalSource = true;
                    }
                    else
                    {
                        string stockDir = AccountProvider.GetStringE();
                        if (System.IO.Directory.Exists(stockDir))
                        {
                            isLocalSource = true;
                        }
                        else
                        {
                            isLocalSource = false;
                        }
                    }
                }
                break;

            case EventKind.MivaroAmiChannelNotification:
                // The payload is unboxed directly to int, so any other payload type throws out of
                // HandleFeedCommand. A value above zero lets ticks and saves through even when a
                // local source exists.
                channelState = (int)data;
                break;
            default:
                break;
        }

        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130661719), kind);
        return res;
    }

    /// <summary>
    /// Writes each valid tick item into the table opened for its title with interval 60, one row
    /// per item. Items are filtered, compared with the title's entry in lastSamples, and inserted
    /// with a byte value of 1 in the second column.
    /// </summary>
    private void StoreTicks(TickMessage cs)
    {
        // Column order must stay aligned with the values array built below: time ticks, the byte
        // column, then the open, high, low, close and average values.
        string[] fields =
        {
            StringTable.LookupString(130661759),
            StringTable.LookupString(130661734),
            StringTable.LookupString(130661737),
            StringTable.LookupString(130661649),
            StringTable.LookupString(130661657),
            StringTable.LookupString(130660377),
            StringTable.LookupString(130661633)
        };

        foreach (TrackRecord ct in cs.GetItems())
        {
            DateTime date = ct.Timestamp();
            // Items with a non-positive year or close, or for which HasAlert is false, are logged
            // by title and skipped. Items with a negative average pass this test but are skipped
            // silently by the check below.
            if (date.Year <= 0 || ct.CloseValue() <= 0 || !ct.HasAlert())
            {
                Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130661641), ct.Title());
                continue;
            }

            // The table is fetched before the average check, so even an item skipped afterwards
            // opens and caches its table.
            Table table = GetTable(ct.Title(), 60);

            #region Add to table
            if (ct.AverageValue() >= 0)
            {
                SampleState last3 = null;

                if (!this.lastSamples.ContainsKey(ct.Title()))
                {
                    last3 = new SampleState();
                    this.lastSamples.Add(ct.Title(), last3);
                }
                else
                {
                    last3 = (SampleState)this.lastSamples[ct.Title()];
                    // An item whose timestamp equals the last stored one for its title is skipped,
                    // whatever its prices.
                    if (last3.Started == ct.Timestamp())
                    {
                        continue;
                    }
                    // The outer test already requires an average of at least zero, so this skips
                    // only items with an unchanged close and an average of exactly zero. Example:
                    // last close 101.5; a new item with close 101.5 and average 0 is skipped, one
                    // with average 3 is stored.
                    if (last3.Scale == ct.CloseValue() && ct.AverageValue() <= 0)
                    {
                        continue;
                    }
                }

                // The sample is updated before the insert, so an item whose insert then fails is
                // still treated as already seen on the next call.
                last3.Scale = ct.CloseValue();
                last3.Offset = ct.AverageValue();
                last3.Started = ct.Timestamp();

                try
                {
                    lock (table)
                    {
                        long result = -1;
                        // Time is stored as DateTime ticks, the long value that CompareRows and
                        // GetHistory read back; the byte value 1 matches what SaveHistory writes
                        // for rows it updates or inserts.
                        object[] values3 = new object[] { date.Ticks, (byte)1, ct.OpenValue(), ct.HighValue(), ct.LowValue(), ct.CloseValue(), ct.AverageValue() };
                        table.Insert(fields, values3, ref result);
                    }
                }
                catch (Exception zt)
                {
                    // A failed insert evicts the table from the cache and disposes it, so the next
                    // item for that title reopens the file through GetTable.
                    Logger.LogException(zt);
                    try
                    {
                        lock (this.tables)
                        {
                            this.tables.Remove(ct.Title().ToLower());
                        }
                        table.Dispose();
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);

                        // The table file is deleted only when disposing also fails, after which
                        // GetTable creates a fresh empty table.
                        try
                        {
                            File.Delete(table.File);
                        }
                        catch (Exception e2)
                        {
                            Logger.LogException(e2);
                        }
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Builds up to barCount bars for one symbol by combining stored records from
    /// RecordLoader.LoadRecords with fresh ones from the source, then aggregates them with
    /// BarAggregator2 and stamps each result with the caller's symbol and exchange. The exchange
    /// blocks decide which loads happen from the shifted clock, the session filter and the symbol's
    /// form. It returns null when nothing could be assembled, and also after any exception inside
    /// the main block, which is logged.
    /// </summary>
    private List<HistoryRecord> DownloadHistory(string exchange, string symbol, int barCount, uint interval)
    {
        List<HistoryRecord> retVal = null;
        // A bar count of zero or less returns null before registration information is requested.
        if (barCount <= 0)
        {
            return retVal;
        }

        QuoteSettings regInfo = null;
        // No registration info. Blocking till we have
        do
        {
            object regInfoObj = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
            regInfo = regInfoObj as QuoteSettings;
        }
        while (regInfo == null);

        // With registration disabled the method returns null and no data source is touched.
        if (!regInfo.GetEnabled())
        {
            return retVal;
        }

        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130661678));
        // Intervals above 3600 throw, and this throw sits outside the try, so it reaches the
        // caller; the Backfill command catches and logs it.
        if (interval > 3600)
        {
            throw new System.Exception(StringTable.LookupString(130662092));
        }

        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130661996), exchange, symbol, barCount);

        // Exactly 3600 passes the guard above but skips this block, so retVal stays null and only
        // the warning is logged.
        if (interval < 3600)
        {
            try
            {
                string originalSymbol = symbol;
                string originalExchange = exchange;
                // The comparison clock is UTC moved forward by 330 minutes, and every weekday and
                // hour test below uses it. Example: 20:00 UTC on a Friday becomes 01:30 on
                // Saturday, so the weekend rules apply.
                DateTime marketNow = DateTime.UtcNow.AddMinutes(330.00);
                AccountProvider.GetStringSettingA();

                List<HistoryRecord> stored = null;
                List<HistoryRecord> fresh = null;
                // Each exchange block runs only when the original exchange matches its name
                // case-insensitively, maps the symbol through SymbolMap.FindKey and fills stored
                // and fresh for the common merge below. If no block matches, both stay null and
                // the method returns null.
                if (string.Compare(originalExchange, StringTable.LookupString(130629612), true) == 0)
                {
                    MarketSessionFilter session = SettingsCache.GetExchangeFilter(StringTable.LookupString(130629612));
                    string contract = null;
                    string baseName = null;
                    symbol = SymbolMap.FindKey(symbol);
                    // ParseDateToken returns an expiry text for symbols that carry one and sets
                    // baseName; an empty result sends the symbol through the suffix rules instead.
                    string expiry = ScheduleParser.ParseDateToken(symbol, out baseName);
                    bool weekend = false;
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || marketNow.DayOfWeek == DayOfWeek.Saturday)
                    {
                        weekend = true;
                    }

                    // Without a parsed expiry, symbols ending in one of three suffixes are treated
                    // as rolling contracts whose expiry is worked out from today's date; other
                    // symbols load stored records only on weekends or when more than one bar is
                    // requested.
                    if (string.IsNullOrEmpty(expiry))
                    {
                        if (symbol.EndsWith(StringTable.LookupString(130642990)) || symbol.EndsWith(StringTable.LookupString(130643409))
                            || symbol.EndsWith(StringTable.LookupString(130643416)))
                        {
                            contract = symbol;
                            // A request for a single bar skips stored records and relies on the
                            // fresh fetch alone.
                            if (barCount > 1)
                            {
                                stored = RecordLoader.LoadRecords(exchange, symbol, interval, barCount);
                            }

                            // Drops the last two characters of the symbol to form the base name.
                            baseName = symbol.Substring(0, symbol.Length - 2);
                            DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(DateTime.Now);
                            DateTime expiryDate = new DateTime(2000, 1, 1);
                            int monthIndex = DateTime.Now.Month - 1;
                            // FindMonthlyThursdays is indexed by zero-based month. If today is
                            // past this month's expiry day, the current contract belongs to next
                            // month. Example: on 20 March with the March entry on the 16th, the
                            // index moves from 2 to 3; December past its expiry wraps to 0.
                            if (DateTime.Now.Day > expiries[DateTime.Now.Month - 1].Day)
                            {
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex = 0;
                                }
                            }

                            if (symbol.EndsWith(StringTable.LookupString(130642990)))
                            {
                                expiryDate = expiries[monthIndex];
                            }
                            else if (symbol.EndsWith(StringTable.LookupString(130643409)))
                            {
                                // The next contract is one month after the current one, wrapping
                                // from 11 to 0.
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex = 0;
                                }

                                expiryDate = expiries[monthIndex];
                            }
                            else if (symbol.EndsWith(StringTable.LookupString(130643416)))
                            {
                                // The far contract is two months on; subtracting 12 maps index 11
                                // plus two, which is 13, to 1.
                                monthIndex++;
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex -= 12;
                                }

                                expiryDate = expiries[monthIndex];
                            }

                            // The year-2000 value means no suffix matched. Otherwise the expiry is
                            // formatted from day, month and year, which later makes the fresh
                            // fetch use the contract name and the full bar count.
                            if (expiryDate.Year != 2000)
                            {
                                expiry = string.Format(StringTable.LookupString(130660452), expiryDate.Day, expiryDate.Month, expiryDate.Year);
                            }
                            else
                            {
                                expiry = null;
                            }
                        }
                        else if (weekend || barCount > 1)
                        {
                            // Plain symbols on a weekday with a single requested bar load nothing
                            // here and depend on the fresh fetch.
                            stored = RecordLoader.LoadRecords(exchange, symbol, interval, barCount);
                        }
                    }
                    else
                    {
                        // An explicit expiry must split on '-' into exactly three integers, read
                        // as day, month and year; any other shape is logged and returns null.
                        string[] parts = expiry.Split('-');
                        if (parts.Length != 3)
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642716), expiry);
                            return retVal;
                        }

                        int day = 0;
                        int month = 0;
                        int year = 0;
                        if (!int.TryParse(parts[0], out day))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[0]);
                            return retVal;
                        }

                        if (!int.TryParse(parts[1], out month))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[1]);
                            return retVal;
                        }

                        if (!int.TryParse(parts[2], out year))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[2]);
                            return retVal;
                        }

                        // An impossible date such as day 31 in month 2 throws here, and the outer
                        // handler leaves the result null.
                        DateTime expiryDate = new DateTime(year, month, day);
                        DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(DateTime.Now);
                        ContractCode code = ContractCode.None;
                        int monthIndex = DateTime.Now.Month - 1;
                        if (DateTime.Now.Day > expiries[DateTime.Now.Month - 1].Day)
                        {
                            monthIndex++;
                            if (monthIndex >= 12)
                            {
                                monthIndex = 0;
                            }
                        }

                        // The parsed date is compared with the current, next and far expiries in
                        // turn; the last match wins, and the month index wraps from 11 to 0
                        // between checks.
                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Current;
                        }

                        monthIndex++;
                        if (monthIndex >= 12)
                        {
                            monthIndex = 0;
                        }

                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Next;
                        }

                        monthIndex++;
                        if (monthIndex >= 12)
                        {
                            monthIndex = 0;
                        }

                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Far;
                        }

                        // An expiry that matches none of the three positions is reported to the
                        // log and the console and yields null.
                        if (code == ContractCode.None)
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642968), symbol);
                            EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130662333) + symbol);
                            return retVal;
                        }

                        // The contract name is the base name plus the suffix for the matched
                        // position, so an explicit date is rewritten into its rolling form for
                        // both loads.
                        contract = baseName;
                        switch (code)
                        {
                            case ContractCode.Current:
                                contract += StringTable.LookupString(130642990);
                                break;
                            case ContractCode.Next:
                                contract += StringTable.LookupString(130643409);
                                break;
                            case ContractCode.Far:
                                contract += StringTable.LookupString(130643416);
                                break;
                        }

                        if (barCount > 1)
                        {
                            stored = RecordLoader.LoadRecords(exchange, contract, interval, barCount);
                        }
                    }

                    // From here stored is never null, so the merge and the last-bar checks can
                    // index it; an empty list is logged as an error but processing continues.
                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (stored.Count == 0)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130662234));
                    }

                    // Fresh data is fetched when the session filter reports the market open, or on
                    // a weekday when stored data is empty or its last bar is not from the shifted
                    // date. Example: on Monday with the last stored bar on Friday the dates
                    // differ, so a fetch is made.
                    if (session.IsOpenNow()
                        || (marketNow.DayOfWeek != DayOfWeek.Saturday && marketNow.DayOfWeek != DayOfWeek.Sunday
                            && (stored.Count <= 0
                                || stored[stored.Count - 1].GetYear() != marketNow.Year
                                || stored[stored.Count - 1].GetMonth() != marketNow.Month
                                || stored[stored.Count - 1].GetDay() != marketNow.Day)))
                    {
                        // Without an expiry the source is asked for a single bar of the mapped
                        // symbol; with one, the contract name and the full bar count are used.
                        if (string.IsNullOrEmpty(expiry))
                        {
                            fresh = RecordLoader.LoadSourceRecords(exchange, symbol, interval, 1);
                        }
                        else
                        {
                            fresh = RecordLoader.LoadSourceRecords(exchange, contract, interval, barCount);
                        }
                    }
                }

                // This exchange has no expiry parsing; the symbol is instead looked up in the
                // timetable labels to find the name to load.
                if (string.Compare(originalExchange, StringTable.LookupString(130620576), true) == 0)
                {
                    MarketSessionFilter session = SettingsCache.GetExchangeFilter(StringTable.LookupString(130620576));
                    symbol = SymbolMap.FindKey(symbol);
                    string mapped = null;
                    Hashtable labels = TimetableCache.GetLabels();
                    // Keys and the symbol are compared case-insensitively after two fixed strings
                    // are removed from both, so names differing only by those strings match; the
                    // first matching key's label becomes the mapped name.
                    foreach (string key in labels.Keys)
                    {
                        string left = key.Replace(StringTable.LookupString(130638743), string.Empty);
                        string right = symbol.Replace(StringTable.LookupString(130638743), string.Empty);
                        left = left.Replace(StringTable.LookupString(130639956), string.Empty);
                        right = right.Replace(StringTable.LookupString(130639956), string.Empty);
                        if (string.Compare(left, right, true) == 0)
                        {
                            mapped = labels[key] as string;
                            break;
                        }
                    }

                    bool fromSuffix = false;
                    string forecastKey = null;
                    // With no label match, a symbol with one of the three suffixes is mapped to
                    // the exchange name plus the symbol, and the label key whose value equals that
                    // name is kept for the forecast fallback.
                    if (string.IsNullOrEmpty(mapped))
                    {
                        if (symbol.EndsWith(StringTable.LookupString(130642990)) || symbol.EndsWith(StringTable.LookupString(130643409))
                            || symbol.EndsWith(StringTable.LookupString(130643416)))
                        {
                            mapped = StringTable.LookupString(130620576) + symbol;
                            fromSuffix = true;
                            foreach (string key in labels.Keys)
                            {
                                string value = labels[key] as string;
                                if (string.Compare(value, mapped, true) == 0)
                                {
                                    forecastKey = key;
                                    break;
                                }
                            }
                        }
                    }

                    // The market counts as closed on Sunday and on Saturday from hour 16 of the
                    // shifted clock onward.
                    bool closed = false;
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || (marketNow.DayOfWeek == DayOfWeek.Saturday && marketNow.Hour > 15))
                    {
                        closed = true;
                    }

                    // Stored records are loaded under the mapped name, which is null when neither
                    // a label nor a suffix applied.
                    if (barCount > 1)
                    {
                        stored = RecordLoader.LoadRecords(exchange, mapped, interval, barCount);
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (session.IsOpenNow() || !closed)
                    {
                        // The first three characters of the mapped name are dropped to form the
                        // source name; for example ABCXYZ gives XYZ. A null mapped name throws
                        // here, and the outer handler leaves the result null.
                        string source = mapped.Substring(3);
                        fresh = RecordLoader.LoadSourceRecords(exchange, source, interval, barCount);
                        // An empty source answer falls back to a timetable forecast, looked up by
                        // the symbol itself or, for suffix-derived names, by the remembered label
                        // key, which is null when no label value matched.
                        if (fresh == null || fresh.Count == 0)
                        {
                            if (!fromSuffix)
                            {
                                fresh = TimetableCache.LoadForecast(symbol);
                            }
                            else
                            {
                                fresh = TimetableCache.LoadForecast(forecastKey);
                            }
                        }
                    }
                }

                // Here the symbol is simply prefixed with the exchange's name before both loads,
                // with the same closed rule as the block above.
                if (string.Compare(originalExchange, StringTable.LookupString(130621495), true) == 0)
                {
                    MarketSessionFilter session = SettingsCache.GetExchangeFilter(StringTable.LookupString(130621495));
                    symbol = SymbolMap.FindKey(symbol);
                    symbol = StringTable.LookupString(130621495) + symbol;
                    bool closed = false;
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || (marketNow.DayOfWeek == DayOfWeek.Saturday && marketNow.Hour > 15))
                    {
                        closed = true;
                    }

                    if (barCount > 1)
                    {
                        stored = RecordLoader.LoadRecords(exchange, symbol, interval, barCount);
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (session.IsOpenNow() || !closed)
                    {
                        fresh = RecordLoader.LoadSourceRecords(exchange, symbol, interval, barCount);
                    }
                }

                // Same pattern, prefixing the original exchange text; fresh data is skipped only
                // on a weekend when the session filter also reports closed.
                if (string.Compare(originalExchange, StringTable.LookupString(130619053), true) == 0)
                {
                    MarketSessionFilter session = SettingsCache.GetExchangeFilter(StringTable.LookupString(130619053));
                    symbol = SymbolMap.FindKey(symbol);
                    symbol = originalExchange + symbol;
                    bool weekend = false;
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || marketNow.DayOfWeek == DayOfWeek.Saturday)
                    {
                        weekend = true;
                    }

                    if (barCount > 1)
                    {
                        stored = RecordLoader.LoadRecords(exchange, symbol, interval, barCount);
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (session.IsOpenNow() || !weekend)
                    {
                        fresh = RecordLoader.LoadSourceRecords(exchange, symbol, interval, barCount);
                    }
                }

                // This block has no weekend flag and also bypasses the merge threshold below.
                if (string.Compare(originalExchange, StringTable.LookupString(130624236), true) == 0)
                {
                    MarketSessionFilter session = SettingsCache.GetExchangeFilter(StringTable.LookupString(130624236));
                    symbol = SymbolMap.FindKey(symbol);
                    symbol = originalExchange + symbol;

                    if (barCount > 1)
                    {
                        stored = RecordLoader.LoadRecords(exchange, symbol, interval, barCount);
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    // Fresh data is fetched unless it is Sunday, the session is closed and
                    // DataFeedHelper does not mark the symbol as special.
                    if (session.IsOpenNow() || marketNow.DayOfWeek != DayOfWeek.Sunday || DataFeedHelper.IsSpecialSymbol(symbol))
                    {
                        fresh = RecordLoader.LoadSourceRecords(exchange, symbol, interval, barCount);
                    }
                }

                // Fresh bars are matched to stored ones by year, month, day, hour and minute,
                // ignoring seconds; only unmatched bars are collected as missing.
                if (fresh != null && fresh.Count > 0)
                {
                    List<HistoryRecord> missing = new List<HistoryRecord>();
                    foreach (HistoryRecord record in fresh)
                    {
                        bool found = false;
                        foreach (HistoryRecord existing in stored)
                        {
                            if (existing.GetYear() == record.GetYear() && existing.GetMonth() == record.GetMonth() && existing.GetDay() == record.GetDay()
                                && existing.GetHour() == record.GetHour() && existing.GetMinute() == record.GetMinute())
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            missing.Add(record);
                        }
                    }

                    // Missing bars are appended only when they number at least a fifth of the
                    // fresh list, using integer division. Example: 12 fresh bars give a threshold
                    // of 2, so a single missing bar is dropped; with 4 fresh bars the threshold is
                    // 0 and any missing bars are added.
                    if (missing.Count >= (fresh.Count / 5) || string.Compare(originalExchange, StringTable.LookupString(130624236), true) == 0)
                    {
                        foreach (HistoryRecord record in missing)
                        {
                            stored.Add(record);
                        }
                    }
                }

                if (stored != null && stored.Count > 0)
                {
                    // Aggregation runs on the stored list with any appended bars at its end, after
                    // the stored ones.
                    retVal = BarAggregator2.AggregateBars(stored);
                }

                // Every returned bar gets the caller's symbol as its name and the caller's
                // exchange through SetSymbol, undoing the renames made inside the exchange blocks.
                if (retVal != null && stored.Count > 0)
                {
                    for (int i = 0; i < retVal.Count; i++)
                    {
                        HistoryRecord record = retVal[i];
                        record.SetName(originalSymbol);
                        record.SetSymbol(originalExchange);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130661963), ex);
            }
        }

        // The outcome is logged in every case: at debug level with the count, or as a warning when
        // null.
        if (retVal != null)
        {
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662367), retVal.Count);
        }
        else
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130662346));
        }

        return retVal;
    }

    /// <summary>
    /// Works like DownloadHistory but is bounded by a start time instead of a bar count, handles
    /// only two exchanges and merges fresh bars without the one-fifth threshold. For any other
    /// exchange stored stays null and the method returns null.
    /// </summary>
    private List<HistoryRecord> DownloadHistorySince(string exchange, string symbol, DateTime since, uint interval)
    {
        List<HistoryRecord> retVal = null;
        DateTime current = System.DateTime.UtcNow;
        DateTime marketNow = current.AddMinutes(330.00);
        // A start at or after the shifted current time returns null before any registration
        // lookup.
        if (marketNow <= since)
        {
            return retVal;
        }

        QuoteSettings regInfo = null;
        // No registration info. Blocking till we have
        do
        {
            object regInfoObj = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
            regInfo = regInfoObj as QuoteSettings;
        }
        while (regInfo == null);

        if (!regInfo.GetEnabled())
        {
            return retVal;
        }

        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130661678));
        if (interval > 3600)
        {
            throw new System.Exception(StringTable.LookupString(130662092));
        }

        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130661996), exchange, symbol, since.ToString());

        if (interval < 3600)
        {
            try
            {
                string originalSymbol = symbol;
                string originalExchange = exchange;
                // The configured source name selects, for plain symbols below, between
                // ForecastReader.FetchForecasts and RecordLoader.LoadSourceRecords.
                string source = AccountProvider.GetStringSettingA();

                List<HistoryRecord> stored = null;
                List<HistoryRecord> fresh = null;
                if (string.Compare(originalExchange, StringTable.LookupString(130629612), true) == 0)
                {
                    string contract = null;
                    string baseName = null;
                    symbol = SymbolMap.FindKey(symbol);
                    string expiry = ScheduleParser.ParseDateToken(symbol, out baseName);
                    bool offHours = false;
                    // Off hours here also include any shifted time before hour 9, whereas
                    // DownloadHistory tests only the weekend.
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || marketNow.DayOfWeek == DayOfWeek.Saturday || marketNow.Hour < 9)
                    {
                        offHours = true;
                    }

                    if (string.IsNullOrEmpty(expiry))
                    {
                        if (symbol.EndsWith(StringTable.LookupString(130642990)) || symbol.EndsWith(StringTable.LookupString(130643409))
                            || symbol.EndsWith(StringTable.LookupString(130643416)))
                        {
                            // Necessary exception for monthly futures...
                            contract = symbol;
                            // Suffix contracts always load stored records from the start time,
                            // even on a trading day.
                            stored = RecordLoader.LoadRecords(exchange, symbol, interval, since);
                            baseName = symbol.Substring(0, symbol.Length - 2);
                            DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(System.DateTime.Now);
                            DateTime expiryDate = new DateTime(2000, 1, 1);
                            int monthIndex = System.DateTime.Now.Month - 1;
                            if (System.DateTime.Now.Day > expiries[System.DateTime.Now.Month - 1].Day)
                            {
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex = 0;
                                }
                            }

                            if (symbol.EndsWith(StringTable.LookupString(130642990)))
                            {
                                expiryDate = expiries[monthIndex];
                            }
                            else if (symbol.EndsWith(StringTable.LookupString(130643409)))
                            {
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex = 0;
                                }

                                expiryDate = expiries[monthIndex];
                            }
                            else if (symbol.EndsWith(StringTable.LookupString(130643416)))
                            {
                                monthIndex++;
                                monthIndex++;
                                if (monthIndex >= 12)
                                {
                                    monthIndex -= 12;
                                }

                                expiryDate = expiries[monthIndex];
                            }

                            if (expiryDate.Year != 2000)
                            {
                                expiry = string.Format(StringTable.LookupString(130660452), expiryDate.Day, expiryDate.Month, expiryDate.Year);
                            }
                            else
                            {
                                expiry = null;
                            }
                        }
                        else if (offHours || since.Day != marketNow.Day || since.Month != marketNow.Month)
                        {
                            // Plain symbols load stored records when off hours or when the start
                            // falls on a different day or month than the shifted date; the year is
                            // not compared, so the same day and month of another year counts as
                            // today.
                            stored = RecordLoader.LoadRecords(exchange, symbol, interval, since);
                        }
                    }
                    else
                    {
                        string[] parts = expiry.Split('-');
                        if (parts.Length != 3)
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642716), expiry);
                            return retVal;
                        }

                        int day = 0;
                        int month = 0;
                        int year = 0;
                        if (!int.TryParse(parts[0], out day))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[0]);
                            return retVal;
                        }

                        if (!int.TryParse(parts[1], out month))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[1]);
                            return retVal;
                        }

                        if (!int.TryParse(parts[2], out year))
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642748), parts[2]);
                            return retVal;
                        }

                        DateTime expiryDate = new DateTime(year, month, day);
                        DateTime[] expiries = ScheduleParser.FindMonthlyThursdays(System.DateTime.Now);
                        ContractCode code = ContractCode.None;
                        int monthIndex = System.DateTime.Now.Month - 1;
                        if (System.DateTime.Now.Day > expiries[System.DateTime.Now.Month - 1].Day)
                        {
                            monthIndex++;
                            if (monthIndex >= 12)
                            {
                                monthIndex = 0;
                            }
                        }

                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Current;
                        }

                        monthIndex++;
                        if (monthIndex >= 12)
                        {
                            monthIndex = 0;
                        }

                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Next;
                        }

                        monthIndex++;
                        if (monthIndex >= 12)
                        {
                            monthIndex = 0;
                        }

                        if (expiryDate.Year == expiries[monthIndex].Year && expiryDate.Month == expiries[monthIndex].Month && expiryDate.Day == expiries[monthIndex].Day)
                        {
                            code = ContractCode.Far;
                        }

                        if (code == ContractCode.None)
                        {
                            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130642968), symbol);
                            EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130662333) + symbol);
                            return retVal;
                        }

                        contract = baseName;
                        switch (code)
                        {
                            case ContractCode.Current:
                                contract += StringTable.LookupString(130642990);
                                break;
                            case ContractCode.Next:
                                contract += StringTable.LookupString(130643409);
                                break;
                            case ContractCode.Far:
                                contract += StringTable.LookupString(130643416);
                                break;
                        }

                        // A contract with an explicit expiry uses the same day-or-month test as
                        // plain symbols before loading stored records.
                        if (offHours || since.Day != marketNow.Day || since.Month != marketNow.Month)
                        {
                            stored = RecordLoader.LoadRecords(exchange, contract, interval, since);
                        }
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (stored.Count == 0)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130662234));
                    }

                    // Fresh data is fetched only on weekdays, and only when stored data is empty
                    // or does not end on the shifted date; this method never consults a session
                    // filter.
                    if (marketNow.DayOfWeek != DayOfWeek.Saturday && marketNow.DayOfWeek != DayOfWeek.Sunday)
                    {
                        if (stored.Count <= 0
                            || stored[stored.Count - 1].GetYear() != marketNow.Year
                            || stored[stored.Count - 1].GetMonth() != marketNow.Month
                            || stored[stored.Count - 1].GetDay() != marketNow.Day)
                        {
                            if (string.IsNullOrEmpty(expiry))
                            {
                                // Two source names, and any unrecognised name, lead to forecasts,
                                // while one other source name reads source records instead; each
                                // branch asks for a single bar.
                                if (string.Compare(source, StringTable.LookupString(130662244), true) == 0 || string.Compare(StringTable.LookupString(130626405), source, true) == 0)
                                {
                                    fresh = ForecastReader.FetchForecasts(exchange, symbol, interval, 1);
                                }
                                else if (string.Compare(source, StringTable.LookupString(130662165), true) == 0)
                                {
                                    fresh = RecordLoader.LoadSourceRecords(exchange, symbol, interval, 1);
                                }
                                else
                                {
                                    fresh = ForecastReader.FetchForecasts(exchange, symbol, interval, 1);
                                }
                            }
                            else
                            {
                                // Contracts with an expiry fetch source records from the start
                                // time under the contract name.
                                fresh = RecordLoader.LoadSourceRecords(exchange, contract, interval, since);
                            }
                        }
                    }
                }

                if (string.Compare(originalExchange, StringTable.LookupString(130620576), true) == 0)
                {
                    symbol = SymbolMap.FindKey(symbol);
                    string mapped = null;
                    System.Collections.Hashtable labels = TimetableCache.GetLabels();
                    foreach (string key in labels.Keys)
                    {
                        string left = key.Replace(StringTable.LookupString(130638743), string.Empty);
                        string right = symbol.Replace(StringTable.LookupString(130638743), string.Empty);
                        left = left.Replace(StringTable.LookupString(130639956), string.Empty);
                        right = right.Replace(StringTable.LookupString(130639956), string.Empty);
                        if (string.Compare(left, right, true) == 0)
                        {
                            mapped = labels[key] as string;
                            break;
                        }
                    }

                    bool fromSuffix = false;
                    string forecastKey = null;
                    if (string.IsNullOrEmpty(mapped))
                    {
                        if (symbol.EndsWith(StringTable.LookupString(130642990)) || symbol.EndsWith(StringTable.LookupString(130643409))
                            || symbol.EndsWith(StringTable.LookupString(130643416)))
                        {
                            mapped = StringTable.LookupString(130620576) + symbol;
                            fromSuffix = true;
                            foreach (string key in labels.Keys)
                            {
                                string value = labels[key] as string;
                                if (string.Compare(value, mapped, true) == 0)
                                {
                                    forecastKey = key;
                                    break;
                                }
                            }
                        }
                    }

                    bool closed = false;
                    // Closed here adds any shifted hour before 10 to the Sunday and late-Saturday
                    // rules.
                    if (marketNow.DayOfWeek == DayOfWeek.Sunday || marketNow.Hour < 10 || (marketNow.DayOfWeek == DayOfWeek.Saturday && marketNow.Hour > 15))
                    {
                        closed = true;
                    }

                    // Stored records are loaded when closed or when the start is not on the
                    // shifted day and month; otherwise only fresh records are used.
                    if (closed || since.Day != marketNow.Day || since.Month != marketNow.Month)
                    {
                        stored = RecordLoader.LoadRecords(exchange, mapped, interval, since);
                    }

                    if (stored == null)
                    {
                        stored = new List<HistoryRecord>();
                    }

                    fresh = null;
                    if (!closed)
                    {
                        // As in DownloadHistory, the first three characters of the mapped name are
                        // dropped to form the source name, and a null mapped name throws into the
                        // outer handler.
                        string sourceSymbol = mapped.Substring(3);
                        fresh = RecordLoader.LoadSourceRecords(exchange, sourceSymbol, interval, since);
                        if (fresh == null || fresh.Count == 0)
                        {
                            if (!fromSuffix)
                            {
                                fresh = TimetableCache.LoadForecast(symbol);
                            }
                            else
                            {
                                fresh = TimetableCache.LoadForecast(forecastKey);
                            }
                        }
                    }
                }

                // Every fresh bar whose minute is not already present is appended, however few
                // there are.
                if (fresh != null && fresh.Count > 0)
                {
                    foreach (HistoryRecord record in fresh)
                    {
                        bool found = false;
                        foreach (HistoryRecord existing in stored)
                        {
                            if (existing.GetYear() == record.GetYear() && existing.GetMonth() == record.GetMonth() && existing.GetDay() == record.GetDay()
                                && existing.GetHour() == record.GetHour() && existing.GetMinute() == record.GetMinute())
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            stored.Add(record);
                        }
                    }
                }

                if (stored != null && stored.Count > 0)
                {
                    retVal = BarAggregator2.AggregateBars(stored);
                }

                if (retVal != null && stored.Count > 0)
                {
                    for (int i = 0; i < retVal.Count; i++)
                    {
                        HistoryRecord record = retVal[i];
                        record.SetName(originalSymbol);
                        record.SetSymbol(originalExchange);
                    }
                }
            }
            catch (Exception e6)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130661963), e6);
            }
        }

        if (retVal != null)
        {
            Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662367), retVal.Count);
        }
        else
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130662346));
        }

        return retVal;
    }

    /// <summary>
    /// Packs the arguments into an object array and hands them to the thread pool; the caller does
    /// not wait and never learns whether the save succeeded.
    /// </summary>
    private void QueueSave(string exchange, string symbol, List<HistoryRecord> records, uint interval)
    {
        object[] objArray1 = new object[] { exchange, symbol, records, interval };
        ThreadPool.QueueUserWorkItem(new WaitCallback(SaveWorker), objArray1);
    }

    /// <summary>
    /// Thread-pool entry for saves: unpacks the array built by QueueSave, returns without saving
    /// unless workerState is Running, and counts itself in pendingWorkers while SaveHistory runs so
    /// the Close command can wait for it. Exceptions are swallowed.
    /// </summary>
    private void SaveWorker(object state)
    {
        object[] objArray1 = state as object[];
        if (objArray1 == null)
        {
            return;
        }

        string exchange = objArray1[0] as string;
        string symbol = objArray1[1] as string;
        List<HistoryRecord> records = objArray1[2] as List<HistoryRecord>;
        uint interval = (uint)objArray1[3];
        if (this.workerState != WorkerState.Running)
        {
            return;
        }

        try
        {
            // The increment sits inside the try, so the finally always balances it and
            // pendingWorkers returns to its earlier value even when SaveHistory throws.
            Interlocked.Increment(ref this.pendingWorkers);
            SaveHistory(exchange, symbol, records, interval);
        }
        catch
        {
        }
        finally
        {
            Interlocked.Decrement(ref this.pendingWorkers);
        }
    }

    /// <summary>
    /// Writes records into the symbol's table: rows in the records' time window get their byte
    /// column set to 0, rows holding 0 are overwritten in query order with the new records, and
    /// leftover records are inserted. Nothing is written for null or empty input, or while a local
    /// source is active with channel state zero.
    /// </summary>
    private void SaveHistory(string exchange, string symbol, List<HistoryRecord> records, uint interval)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662170));
        if (records == null)
        {
            return;
        }

        if (records.Count == 0)
        {
            return;
        }

        if (this.isLocalSource == true && this.channelState == 0)
        {
            return;
        }

        try
        {
            // Finds the earliest record time, starting from a year-2900 value that any real record
            // undercuts. Example: records at 09:15, 09:16 and 09:14 give 09:14.
            DateTime time1 = new DateTime(2900, 1, 1);
            DateTime time3;
            foreach (HistoryRecord net in records)
            {
                // Out-of-range record parts make this constructor throw, and the outer catch logs
                // it before anything is written.
                time3 = new DateTime(net.GetYear(), net.GetMonth(), net.GetDay(),
                                     net.GetHour(), net.GetMinute(), net.GetSecond(), net.GetMillisecond());
                if (time3 < time1)
                {
                    time1 = time3;
                }
            }

            // The window ends 100 days after the local current time, so rows dated up to that
            // point are included.
            DateTime time2 = DateTime.Now.AddDays(100);
            long num1 = time1.Ticks;
            long num2 = time2.Ticks;
            Table table1 = GetTable(symbol, interval);

            try
            {
                lock (table1)
                {
                    #region Delete old ticks
                    // The filter text is built from fixed strings around the two tick values and
                    // passed to UpdateRecord, which sets the byte column to 0 on the matching
                    // rows.
                    string selectStatement = StringTable.LookupString(130662182) + num1.ToString() +
                                             StringTable.LookupString(130658517) + num2.ToString();
                    string[] iCol = new string[] { StringTable.LookupString(130661734) };
                    object[] nValue = new object[] { (byte)0 };
                    table1.UpdateRecord(iCol, nValue, selectStatement);
                    #endregion

                    // This query selects every row whose byte column is 0, including rows left at
                    // 0 by earlier saves outside the window, not only those just marked.
                    var needSelector = new NetSQL.Condition(StringTable.LookupString(130661734), (byte)0, ConditionOperator.Equal);
                    var existingRows = table1.Query(needSelector);
                    // Records and reusable rows are paired by position. Example: 10 records and 7
                    // reusable rows give 7 updates and 3 inserts; 10 records and 15 rows give 10
                    // updates and leave 5 rows at 0.
                    var maxRowCount = Math.Min(records.Count, existingRows.Count);
                    for (var i1 = 0; i1 < maxRowCount; i1++)
                    {
                        var rowExisting = existingRows[i1];
                        var newDataRow = records[i1];
                        long num4 = 0;
                        var newDataDate = new DateTime(newDataRow.GetYear(), newDataRow.GetMonth(), newDataRow.GetDay()
                           , newDataRow.GetHour(), newDataRow.GetMinute(), newDataRow.GetSecond(), newDataRow.GetMillisecond());
                        num4 = newDataDate.Ticks;
                        var columns3 = new string[]{ StringTable.LookupString(130661759), StringTable.LookupString(130661734), StringTable.LookupString(130661737)
                                            , StringTable.LookupString(130661649), StringTable.LookupString(130661657), StringTable.LookupString(130660377)
                                                        , StringTable.LookupString(130661633)};

                        var values3 = new object[] { num4, (byte)1, newDataRow.GetOpen(), newDataRow.GetHigh(), newDataRow.GetLow()
                               , newDataRow.GetClose(), newDataRow.GetVolume() };
                        // The row is addressed by the value of the first, long-typed field that
                        // OpenTable creates, read back from the queried row.
                        table1.UpdateRecord(columns3, values3, (long)rowExisting[StringTable.LookupString(130658503)].Value);
                    }

                    // When reused rows covered every record, the method ends here, and leaving the
                    // lock block releases the table.
                    if (maxRowCount >= records.Count)
                    {
                        return;
                    }

                    for (int i1 = maxRowCount; i1 < records.Count; i1++)
                    {
                        HistoryRecord rc2 = records[i1];
                        DateTime time9 = new DateTime(rc2.GetYear(), rc2.GetMonth(),
                                          rc2.GetDay(), rc2.GetHour(), rc2.GetMinute(), rc2.GetSecond(),
                                          rc2.GetMillisecond());
                        long num5 = time9.Ticks;
                        var columns = new string[]{ StringTable.LookupString(130661759), StringTable.LookupString(130661734), StringTable.LookupString(130661737)
                                            , StringTable.LookupString(130661649), StringTable.LookupString(130661657), StringTable.LookupString(130660377)
                                                        , StringTable.LookupString(130661633)};
                        var values = new object[] { num5, (byte)1, rc2.GetOpen(), rc2.GetHigh(), rc2.GetLow(), rc2.GetClose(), rc2.GetVolume() };
                        long num6 = 0;
                        table1.Insert(columns, values, ref num6);
                    }
                }
            }
            catch (Exception e7)
            {
                // Any failure while the table is locked discards it: the table is disposed, its
                // file deleted, a new empty one created and swapped into the cache. The records
                // being saved are not written again, and an exception during this recovery goes to
                // the outer catch.
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658510));
                Logger.LogExceptionWithMessage(StringTable.LookupString(130662170), e7);
                table1.Dispose();
                string fileName = GetTableFileName(symbol, interval);
                File.Delete(fileName);
                table1 = OpenTable(symbol, interval);
                lock (this.tables)
                {
                    this.tables.Remove(symbol.ToLower());
                    this.tables.Add(symbol.ToLower(), table1);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658510));
            Logger.LogExceptionWithMessage(StringTable.LookupString(130662170), ex);
        }
    }

    /// <summary>
    /// Reads rows at or after dt from the symbol's table, sorted by time and reduced to one bar per
    /// minute, and returns them as records. For symbols in the watchlist, AttemptTracker may then
    /// trigger DownloadHistorySince from dt, whose result replaces the local rows and is queued for
    /// saving.
    /// </summary>
    private List<HistoryRecord> GetHistory(string exchange, string symbol, DateTime dt, uint interval)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130658461));
        // The watchlist is fetched from the main form when missing or marked dirty; if the form
        // returns anything other than a list of ItemKey it becomes null, and the watchlist filter
        // below is skipped.
        if (this.watchlistDirty == true || this.watchlist == null)
            this.watchlist = EventRouter.CallMainForm(EventKind.GetWatchlist, -1, this, null) as List<ItemKey>;

        List<HistoryRecord> retVal = null;

        Table table1 = GetTable(symbol, interval);

        try
        {
            lock (table1)
            {
                long num1 = dt.Ticks;
                // The start is compared as DateTime ticks against the long time column.
                var condition = new NetSQL.Condition(StringTable.LookupString(130661759), num1, ConditionOperator.GreaterThanOrEquals);
                var rows = table1.Query(condition);
                // Rows are sorted in place by CompareRows on the time column, because the
                // one-bar-per-minute step below only compares each record with its neighbour.
                if (rows.Count > 1)
                {
                    rows.Sort(CompareRows);
                }

                retVal = new List<HistoryRecord>();

                for (var ilx = 0; ilx < rows.Count; ilx++)
                {
                    Row row1 = rows[ilx];
                    HistoryRecord rc1 = new HistoryRecord();
                    // Column values are cast straight to long and float, matching the field types
                    // OpenTable creates; a row holding another type throws and sends the whole
                    // read into the failure path.
                    var thisDate = new DateTime((long)row1[StringTable.LookupString(130661759)].Value);
                    var lOpen = (float)row1[StringTable.LookupString(130661737)].Value;
                    var lClose = (float)row1[StringTable.LookupString(130660377)].Value;
                    var lHigh = (float)row1[StringTable.LookupString(130661649)].Value;
                    var lLow = (float)row1[StringTable.LookupString(130661657)].Value;
                    var lVol = (float)row1[StringTable.LookupString(130661633)].Value;

                    rc1.SetName(symbol.ToString());
                    rc1.SetSymbol(exchange);
                    rc1.SetClose(lClose);
                    rc1.SetDay((byte)thisDate.Day);
                    rc1.SetHigh(lHigh);
                    rc1.SetHour((byte)thisDate.Hour);
                    rc1.SetLow(lLow);
                    // The table has no columns for sequence or average, so both are always set to
                    // zero.
                    rc1.SetSequence((ushort)0);
                    rc1.SetMillisecond((ushort)thisDate.Millisecond);
                    rc1.SetMinute((byte)thisDate.Minute);
                    rc1.SetMonth((byte)thisDate.Month);
                    rc1.SetAverage(0);
                    rc1.SetOpen(lOpen);
                    rc1.SetSecond((byte)thisDate.Second);
                    rc1.SetVolume(lVol);
                    rc1.SetYear((ushort)thisDate.Year);

                    retVal.Add(rc1);
                }
            }
        }
        catch (Exception e2)
        {
            // A failed read evicts and disposes the table and deletes its file. retVal keeps the
            // rows built before the failure, or stays null if the query itself failed.
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130658442));
            Logger.LogExceptionWithMessage(StringTable.LookupString(130658461), e2);
            lock (this.tables)
            {
                this.tables.Remove(symbol.ToLower());
            }
            string text1 = table1.File;
            table1.Dispose();
            try
            {
                File.Delete(text1);
            }
            catch (Exception e1)
            {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130658461), e1);
            }
        }

        #region AutoBackfill
        try
        {
            // Walks the sorted list with prev one step behind j; a record in the same minute as
            // the one before it is removed and j stays put. Example: 09:15:00, 09:15:40 and
            // 09:16:00 leave 09:15:00 and 09:16:00.
            int j = 0;
            int prev = -1;
            while (retVal != null && j < retVal.Count)
            {
                if (prev < 0)
                {
                    j++;
                    prev++;
                    continue;
                }
                HistoryRecord current = retVal[j];
                HistoryRecord stored = retVal[prev];

                // See if this item has been inserted already
                if (current.GetYear() == stored.GetYear() && current.GetMonth() == stored.GetMonth() && current.GetDay() == stored.GetDay()
                && current.GetHour() == stored.GetHour() && current.GetMinute() == stored.GetMinute())
                {
                    //Same time should not be inserted
                    retVal.RemoveAt(j);
                    continue;
                }
                else
                {
                    j++;
                    prev++;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
        #endregion

        // Symbols missing from a loaded watchlist, compared case-insensitively by code, get only
        // the local rows, possibly null, and never trigger a download.
        if (watchlist != null)
        {
            bool found = false;
            foreach (var item in watchlist)
            {
                if (string.Compare(item.GetCode(), symbol, true) == 0)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return retVal;
            }
        }

        try
        {
            if (retVal == null)
            {
                retVal = new List<HistoryRecord>();
            }

            // A start in year 2000 is replaced by 09:00 local time seven days ago, so the download
            // covers the last week.
            if (dt.Year == 2000)
            {
                var tmpTime = System.DateTime.Now.AddDays(-7);
                dt = new System.DateTime(tmpTime.Year,
                    tmpTime.Month, tmpTime.Day, 9, 0, 0);
            }

            // AttemptTracker decides from the symbol, start and local rows whether to download
            // now; a false answer keeps the local rows.
            var bFound = AttemptTracker.TryRegisterAttempt(symbol, dt, retVal);
            if (bFound == true)
            {
                // The download result replaces the local rows even when it is null or empty, so
                // the caller then receives that null or empty list. A non-empty result is saved,
                // the symbol is marked blocked in AttemptTracker and the count is logged;
                // otherwise RecordSuccess is called.
                retVal = DownloadHistorySince(exchange, symbol, dt, interval);
                if (retVal != null && retVal.Count > 0)
                {
                    QueueSave(exchange, symbol, retVal, interval);
                    AttemptTracker.MarkBlocked(symbol);
                    EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130658474) + symbol + StringTable.LookupString(130638743) + retVal.Count.ToString());
                    EventRouter.CallMainForm(EventKind.StatusBarUpdate, -1, null, StringTable.LookupString(130658474) + symbol + StringTable.LookupString(130638743) + retVal.Count.ToString());
                }
                else
                {
                    AttemptTracker.RecordSuccess(symbol);
                }
            }
        }
        catch (Exception)
        {
        }

        return retVal;
    }

    /// <summary>
    /// Orders rows by the long time field, placing null rows and null values first; any exception
    /// is logged with both rows and the pair is treated as equal.
    /// </summary>
    private int CompareRows(NetSQL.Row left, NetSQL.Row right)
    {
        try
        {
            if (left == null && right == null)
            {
                return 0;
            }

            if (left == null)
            {
                return -1;
            }

            if (right == null)
            {
                return 1;
            }

            NetSQL.FieldInstance left1 = left[StringTable.LookupString(130661759)];
            NetSQL.FieldInstance right2 = right[StringTable.LookupString(130661759)];
            if (left1.Value == null && right2.Value == null)
            {
                return 0;
            }

            if (left1.Value == null)
            {
                return -1;
            }

            if (right2.Value == null)
            {
                return 1;
            }

            long num1 = (long)left1.Value;
            long num2 = (long)right2.Value;
            if (num1 < num2)
            {
                return -1;
            }

            if (num1 == num2)
            {
                return 0;
            }

            return 1;
        }
        catch (Exception e1)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130658421), e1);
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130658402), left, right);
        }

        return 0;
    }

    /// <summary>
    /// Returns the table path for a symbol, creating the user folder and the interval folder when
    /// they do not exist; a null user file path throws.
    /// </summary>
    private string GetTableFileName(string symbol, uint interval)
    {
        string text1 = AccountProvider.GetUserFilePath();

        if (text1 == null)
        {
            throw new System.Exception(StringTable.LookupString(130658305));
        }

        if (System.IO.Directory.Exists(text1) == false)
        {
            System.IO.Directory.CreateDirectory(text1);
        }

        string text2 = null;
        // Intervals below 86400 use one subfolder and larger ones another. Example: 60 and 3600
        // share the first folder, while 86400 uses the second.
        if (interval < 86400)
        {
            text2 = Path.Combine(text1, StringTable.LookupString(130618466));
        }
        else
        {
            text2 = Path.Combine(text1, StringTable.LookupString(130621610));
        }

        if (System.IO.Directory.Exists(text2) == false)
        {
            System.IO.Directory.CreateDirectory(text2);
        }

        // The symbol is used unchanged as the file name, so its case carries into the path, while
        // the cache key is lower-cased.
        text2 = Path.Combine(text2, symbol);
        return text2;
    }

    /// <summary>
    /// Returns the cached table of a symbol, opening and caching it on first use. The cache is
    /// locked, because save workers, history requests and tick storage share it.
    /// </summary>
    private Table GetTable(string symbol, uint interval)
    {
        lock (this.tables)
        {
            Table table = (Table)this.tables[symbol.ToLower()];
            if (table == null)
            {
                table = OpenTable(symbol, interval);
                this.tables[symbol.ToLower()] = table;
            }
            return table;
        }
    }

    /// <summary>
    /// Creates the table file with eight fields when it does not exist yet, then opens it for
    /// reading and writing while letting other openers only read.
    /// </summary>
    private Table OpenTable(string symbol, uint interval)
    {
        Table retVal = null;
        string fileName = GetTableFileName(symbol, interval);
        if (File.Exists(fileName) == false)
        {
            string[] fieldNames = new string[]
            {
                StringTable.LookupString(130658503),
                StringTable.LookupString(130661734),
                StringTable.LookupString(130661759),
                StringTable.LookupString(130661737),
                StringTable.LookupString(130661649),
                StringTable.LookupString(130661657),
                StringTable.LookupString(130660377),
                StringTable.LookupString(130661633)
            };

            // Types align with fieldNames by position: the long field SaveHistory uses as the row
            // key, the byte column, long time ticks, then five floats that GetHistory reads as
            // open, high, low, close and volume.
            Type[] fieldTypes = new Type[]{typeof(long),typeof(byte),typeof(long),typeof(float), typeof(float), typeof(float), typeof(float)
                                        , typeof(float)};
            NetSQL.TableBase.CreateTable(fieldNames, fieldTypes, 80, fileName);
        }

        retVal = new Table(fileName, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
        return retVal;
    }

    /// <summary>
    /// Disposes and forgets every cached table under the cache lock; GetTable reopens tables on
    /// demand.
    /// </summary>
    private void CloseAllTables()
    {
        lock (this.tables)
        {
            foreach (Table table1 in this.tables.Values)
            {
                table1.Dispose();
            }

            this.tables.Clear();
        }
    }

    /// <summary>
    /// Releases nothing; the cached tables are closed through the Shutdown command instead.
    /// </summary>
    public void Dispose()
    {
    }
}
