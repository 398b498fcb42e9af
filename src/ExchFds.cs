/*
 * Keeps per-segment watchlists of symbols and refreshes their prices on a timer. WatchlistService
 * answers commands through HandleFeedCommand. A config change rebuilds the request URLs and the
 * list of TrackRecord items, and later timer ticks fetch text lines from a WebFeedClient and write
 * price, change and weight back into those items. The refreshed TickMessage is then pushed to the
 * main form. WebSession wraps cookie-carrying HTTP GETs with retry counts, and ScriptHost holds a
 * SessionTracker lock for its lifetime, released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Net;

/// <summary>
/// One instance serves a single EntryKind segment. refreshConfiguration must run before any fetch
/// can produce data, and OnTimer triggers it itself while feedUrl is still null. Configuration and
/// the DB fetch's re-authentication both lock on this instance.
/// </summary>
internal sealed class WatchlistService : DataProviderBase
{
    Dictionary<string, TrackRecord> records = new Dictionary<string, TrackRecord>();
    #region Private_Variables

    /// <summary>
    /// Counts timer ticks between fetches; compared with refreshInterval in OnTimer and reset to 1
    /// after each fetch cycle.
    /// </summary>
    private int tickCount;

    /// <summary>
    /// Carries the TrackRecord items sent to the main form; refreshConfiguration replaces the whole
    /// object, so any reference held elsewhere keeps the old one.
    /// </summary>
    private TickMessage message;

    private bool realTime;
    /// <summary>
    /// Number of timer ticks per fetch cycle; refreshConfiguration overwrites it from FeedSettings
    /// and forces it to 1 for several segments and for trial registrations.
    /// </summary>
    private int refreshInterval = 5;

    /// <summary>
    /// Null until refreshConfiguration has run. OnTimer uses that null as the signal to load the
    /// configuration, and getWatchListData compares it before and after a fetch.
    /// </summary>
    private string feedUrl;

    private EntryKind exchSegment;

    private MarketSessionFilter sessionFilter;

    private WebFeedClient feedClient;

    /// <summary>
    /// Request URL used by getWatchListDataFromDB, built from the same key as feedUrl but carrying
    /// the hashed symbol text instead of the raw list.
    /// </summary>
    private string baseUrl;

    private string symbolText;

    private string symbolCode;

    /// <summary>
    /// Read once in the constructor; true sends timer fetches through getWatchListData (feedUrl),
    /// false through getWatchListDataFromDB (baseUrl).
    /// </summary>
    private bool useFeedUrl;

    #endregion

    #region Constructor

    /// <summary>
    /// Picks the market-session filter for the segment. A segment matching none of the seven
    /// branches leaves sessionFilter null, which OnTimer dereferences on its first fetch cycle.
    /// </summary>
    internal WatchlistService(EntryKind exchSeg)
    {
        this.message = new TickMessage();
        this.message.SetItems(new List<TrackRecord>());
        this.useFeedUrl = SettingsCache.GetBoolSetting();
        exchSegment = exchSeg;
        if (exchSeg == EntryKind.FnODirect)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130629612));
            return;
        }
        else if (exchSeg == EntryKind.MCXDirect)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130620576));
            return;
        }
        else if (exchSeg == EntryKind.NCDEXDirect)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130621495));
            return;
        }
        else if (exchSeg == EntryKind.CurrencyDer)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130619053));
            return;
        }
        else if (exchSeg == EntryKind.Equity)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130629612));
            return;
        }
        else if (exchSeg == EntryKind.Forex)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130624236));
            return;
        }
        else if (exchSeg == EntryKind.Yahoo)
        {
            sessionFilter = SettingsCache.GetExchangeFilter(StringTable.LookupString(130629612));
            return;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Dispatches on msgType: the watchlist and the available-symbol list are returned as results,
    /// while Timer and ConfigChange only cause side effects and return null. Any other kind also
    /// yields null.
    /// </summary>
    public override object HandleFeedCommand(EventKind msgType, int iRefNum, object data, object commData)
    {
        object result = null;
        if (msgType == EventKind.GetWatchlist)
        {
            result = getWatchlist();
        }
        else if (msgType == EventKind.GetAvailableSymbolList)
        {
            // A failure while reading the symbol lines is logged and swallowed, so the caller
            // receives null rather than an exception.
            try
            {
                Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130670097), new object[] { exchSegment });
                List<string> availableSyms = DataFeedHelper.GetDataLines(exchSegment);
                result = availableSyms;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        else if (msgType == EventKind.Timer)
        {
            this.OnTimer();
        }
        else if (msgType == EventKind.ConfigChange)
        {
            refreshConfiguration();
        }
        return result;
    }

    /// <summary>
    /// Rebuilds everything derived from settings: refresh interval, a fresh TickMessage with one
    /// inactive TrackRecord per stored symbol, and the two request URLs. The joined symbol string
    /// is substituted into feedUrl, and its hash into baseUrl.
    /// </summary>
    private void refreshConfiguration()
    {
        this.realTime = AccountProvider.GetFlagB();
        this.refreshInterval = FeedSettings.GetTimeoutInterval();
        this.message = new TickMessage();
        this.message.SetItems(new List<TrackRecord>());
        this.baseUrl = null;
        this.feedUrl = null;
        List<string> list = null;
        QuoteSettings settings = null;
        if (this.exchSegment == EntryKind.FnODirect)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.FNO);
        }
        else if (this.exchSegment == EntryKind.MCXDirect)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.COMMODITY);
        }
        else if (this.exchSegment == EntryKind.NCDEXDirect)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.NCDEX);
            // Segments set to 1 here are fetched on every other tick, because OnTimer fires when
            // tickCount reaches refreshInterval and then resets it to 1.
            this.refreshInterval = 1;
        }
        else if (this.exchSegment == EntryKind.CurrencyDer)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.CD);
            this.refreshInterval = 1;
        }
        else if (this.exchSegment == EntryKind.Equity)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.EQUITY);
        }
        else if (this.exchSegment == EntryKind.Forex)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.FX);
            this.refreshInterval = 1;
        }
        else if (this.exchSegment == EntryKind.Yahoo)
        {
            list = SymbolStore.GetSymbolsBySegment(InstrumentType.WO);
            this.refreshInterval = 1;
        }
        // Repeats the main-form call with no delay or limit until it returns a QuoteSettings, so
        // this method does not return before registration info is available.
        do
        {
            object registrationInfo = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
            settings = (registrationInfo as QuoteSettings);
        }
        while (settings == null);
        // Trial is a bit flag inside the provider value, so it is tested with a mask rather than
        // by equality.
        bool trial = settings != null && (settings.GetProvider() & EntryKind.Trial) == EntryKind.Trial;
        if (trial)
        {
            this.refreshInterval = 1;
        }
        object obj;
        // Holds the instance lock while the URLs and item list are rewritten, the same lock the DB
        // fetch takes around re-authentication.
        Monitor.Enter(obj = this);
        try
        {
            string text = null;
            if (this.exchSegment == EntryKind.FnODirect)
            {
                // Each segment reads its own settings key as the URL root. baseUrl copies the root
                // before feedUrl receives its two suffixes, so the two URLs share only that root.
                this.feedUrl = SettingsCache.GetSecondaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.MCXDirect)
            {
                this.feedUrl = SettingsCache.GetPrimaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.NCDEXDirect)
            {
                this.feedUrl = SettingsCache.GetTertiaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.CurrencyDer)
            {
                this.feedUrl = SettingsCache.GetQuaternaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.Equity)
            {
                this.feedUrl = SettingsCache.GetQuinaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.Forex)
            {
                this.feedUrl = SettingsCache.GetSenaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else if (this.exchSegment == EntryKind.Yahoo)
            {
                this.feedUrl = SettingsCache.GetSeptenaryKey();
                this.baseUrl = this.feedUrl;
                this.feedUrl += StringTable.LookupString(130670088);
                this.feedUrl += StringTable.LookupString(130670116);
            }
            else
            {
                // A segment outside the seven handled here throws before the loop. The list would
                // be null in that case, so the foreach is never reached with it.
                throw new Exception(StringTable.LookupString(130670549));
            }
            this.baseUrl += StringTable.LookupString(130670585);
            this.message.GetItems().Clear();
            var index = 0;
            // Items are appended in symbol-store order, and the fetch methods map response row i
            // to item i. Any change to ordering here misaligns prices.
            foreach (string current in list)
            {
                string item = current;
                // If the registration reports not enabled when checked here, the loop stops and no
                // further items are added. With no items at all, text stays null and the fetch
                // methods return false at once.
                if (!settings.GetEnabled())
                    break;
                // Builds one uppercase string of all symbols joined by a separator string. For
                // example, symbols "abc" and "xyz" become "ABC", then "ABC" + separator + "XYZ".
                if (string.IsNullOrEmpty(text))
                {
                    text = item.ToUpper();
                }
                else
                {
                    text = text + StringTable.LookupString(130640332) + item.ToUpper();
                }
                TrackRecord element = new TrackRecord();
                // The display name is looked up by the uppercased symbol, while Notes keeps the
                // symbol exactly as stored.
                element.Title(SymbolMap.GetDisplayName(item.ToUpper()));
                if (this.exchSegment == EntryKind.FnODirect)
                {
                    element.ShortTitle(StringTable.LookupString(130629612));
                }
                else if (this.exchSegment == EntryKind.MCXDirect)
                {
                    element.ShortTitle(StringTable.LookupString(130620576));
                }
                else if (this.exchSegment == EntryKind.NCDEXDirect)
                {
                    element.ShortTitle(StringTable.LookupString(130621495));
                }
                else if (this.exchSegment == EntryKind.CurrencyDer)
                {
                    element.ShortTitle(StringTable.LookupString(130619053));
                }
                else if (this.exchSegment == EntryKind.Equity)
                {
                    element.ShortTitle(StringTable.LookupString(130629612));
                }
                else if (this.exchSegment == EntryKind.Forex)
                {
                    element.ShortTitle(StringTable.LookupString(130624236));
                }
                else if (this.exchSegment == EntryKind.Yahoo)
                {
                    element.ShortTitle(StringTable.LookupString(130629612));
                }
                element.Notes(item);
                // Items start inactive; nothing in the fetch paths shown here changes IsActive.
                element.IsActive(false);
                this.message.GetItems().Add(element);
                index++;
            }
            // The substitutions apply only when at least one symbol was added.
            if (text != null)
            {
                text = text.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
                text = text.Replace(StringTable.LookupString(130638751), string.Empty);
                text = text.Replace(StringTable.LookupString(130638743), string.Empty);
            }
            // Substitutes the joined symbols into a placeholder in feedUrl. symbolText keeps the
            // same joined text for the symbol-validity check in getWatchListDataFromDB.
            this.feedUrl = this.feedUrl.Replace(StringTable.LookupString(130640948), text);
            this.symbolText = text;
            this.symbolCode = ValueEncoder.ComputeMd5Hex(this.symbolText);
            this.baseUrl = this.baseUrl.Replace(StringTable.LookupString(130670485), this.symbolCode);
        }
        finally
        {
            Monitor.Exit(obj);
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Called on every timer message. It fetches only once tickCount reaches refreshInterval. For
    /// example, with refreshInterval 5 and tickCount starting at 0, the first fetch happens on the
    /// sixth tick. After that, tickCount restarts at 1, so each following fetch comes every fifth
    /// tick.
    /// </summary>
    private void OnTimer()
    {
        if (this.feedUrl == null)
        {
            this.refreshConfiguration();
        }
        if (this.tickCount < this.refreshInterval)
        {
            this.tickCount++;
        }
        else
        {
            this.tickCount = 1;
            try
            {
                // Outside the session, and unless real-time is set, data is requested only in the
                // minute before the session opens, with updating disabled. That call runs
                // authentication and the response checks but never changes prices or notifies the
                // main form.
                if (!this.sessionFilter.IsOpenNow() && !this.realTime)
                {
                    if (this.sessionFilter.IsOpenAt(DateTime.Now.AddMinutes(1.0)))
                    {
                        if (useFeedUrl)
                        {
                            this.getWatchListData(false);
                        }
                        else
                        {
                            this.getWatchListDataFromDB(false);
                        }
                    }
                }
                else
                {
                    // The timestamp is taken before the request, so it records when the fetch
                    // started rather than when it finished.
                    DateTime now = System.DateTime.Now;
                    if (useFeedUrl)
                    {
                        if (this.getWatchListData(true))
                        {
                            this.message.SetTimestamp(now);
                            // The main form is notified only when the fetch reports success, that
                            // is, when the response lines were processed.
                            EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, this.message);
                        }
                    }
                    else if (this.getWatchListDataFromDB(true))
                    {
                        this.message.SetTimestamp(now);
                        EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, this.message);
                    }
                    // Incremented once per in-session fetch cycle, whether or not the fetch
                    // succeeded.
                    this.message.SetByteCount(this.message.GetByteCount() + 1L);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the filter, the fetch or the notification is logged here, so
                // one failed cycle does not stop later ticks.
                Logger.LogExceptionWithMessage(StringTable.LookupString(130670468), ex);
            }
        }
    }

    /// <summary>
    /// Returns one ItemKey per stored symbol of this segment, using the symbol as both of the first
    /// two arguments plus a per-segment string. An unmatched segment yields an empty list, not
    /// null.
    /// </summary>
    private List<ItemKey> getWatchlist()
    {
        List<ItemKey> list = new List<ItemKey>();
        List<string> list2 = null;
        if (this.exchSegment == EntryKind.MCXDirect)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.COMMODITY);
            foreach (string current in list2)
            {
                ItemKey key = new ItemKey(current, current, StringTable.LookupString(130620576));
                list.Add(key);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.FnODirect)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.FNO);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130629612));
                list.Add(key2);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.NCDEXDirect)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.NCDEX);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130621495));
                list.Add(key2);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.CurrencyDer)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.CD);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130619053));
                list.Add(key2);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.Equity)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.EQUITY);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130629612));
                list.Add(key2);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.Forex)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.FX);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130624236));
                list.Add(key2);
            }
            return list;
        }
        else if (this.exchSegment == EntryKind.Yahoo)
        {
            list2 = SymbolStore.GetSymbolsBySegment(InstrumentType.WO);
            foreach (string current2 in list2)
            {
                ItemKey key2 = new ItemKey(current2, current2, StringTable.LookupString(130629612));
                list.Add(key2);
            }
            return list;
        }

        return list;
    }

    /// <summary>
    /// Fetches one line per watchlist item from feedUrl and applies it to the item at the same
    /// position. Returns true only when the line count matched, the response was not the
    /// re-authentication marker and udpateData was set. Every other path returns false, so OnTimer
    /// sends no refresh.
    /// </summary>
    private bool getWatchListData(bool udpateData)
    {
        int num = 0;
        string text = null;
        if (this.message.GetItems().Count == 0)
        {
            // With no items there is nothing to map rows onto, so no client is created and no
            // request is made.
            return false;
        }
        if (this.feedClient == null)
        {
            this.feedClient = WebFeedClient.GetClient(this.exchSegment);
        }
        // Clears the updated flag on every item first, so after a successful pass only items whose
        // row parsed carry HasAlert true.
        foreach (TrackRecord watchListElement in this.message.GetItems())
        {
            watchListElement.HasAlert(false);
        }
        // Without session cookies, this cycle only tries to authenticate and then returns false;
        // the request is made on a later cycle.
        if (!this.feedClient.HasCookies())
        {
            if (!this.feedClient.Authenticate())
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
            }
            return false;
        }
        // Snapshot of the URL. If refreshConfiguration replaces feedUrl while the request runs,
        // the response belongs to the old item list and is discarded.
        text = this.feedUrl;
        List<string> list = this.feedClient.FetchLinesWithIndex(this.feedUrl, StringTable.LookupString(130642759), out num);
        if (text != this.feedUrl)
        {
            return false;
        }
        foreach (TrackRecord current in this.message.GetItems())
        {
            current.LatestValue(current.LatestValue());
        }
        // Rows are matched to items by position, so any count mismatch discards the whole
        // response. A single line equal to the marker string also drops the cookies and
        // re-authenticates after a one-second pause.
        if (list.Count != this.message.GetItems().Count)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670428), new object[0]);
            if (list.Count == 1 && string.Compare(StringTable.LookupString(130670451), list[0], true) == 0)
            {
                this.feedClient.ClearCookiesUnless(false);
                Thread.Sleep(1000);
                if (!this.feedClient.Authenticate())
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
                }
            }
            return false;
        }
        // A marker-only response with matching count (one item) is not treated as data. It
        // triggers re-authentication after a one-second pause instead of being parsed as a price.
        if (list.Count == 1 && string.Compare(StringTable.LookupString(130670451), list[0], true) == 0)
        {
            Thread.Sleep(1000);
            if (!this.feedClient.Authenticate())
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
            }
            return false;
        }
        if (!udpateData)
        {
            return false;
        }
        // index advances once for every row, including malformed ones, so it always equals i and
        // row i stays bound to item i.
        int index = 0;
        for (int i = 0; i < list.Count; i++)
        {
            string text4 = list[i];
            text4 = text4.Trim();
            Logger.WriteMessage(LogLevel.Info, text4, new object[0]);
            // Each row is split on a separator string: field 0 is the price, field 1 is the
            // change, and an optional field 2 is the weight. A row with fewer than two fields
            // leaves its item unchanged.
            string[] array2 = text4.Split(StringTable.LookupString(130629322).ToCharArray());
            if (array2 == null || array2.Length < 2)
            {
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641348), new object[0]);
                index++;
            }
            else
            {
                TrackRecord watchListElement2 = this.message.GetItems()[index];
                string s = null;
                string text5 = null;
                string s2 = null;
                s = array2[0].Trim().ToLower();
                text5 = array2[1].Trim();
                float num2 = 0f;
                float num3 = 0f;
                float num4 = 0f;
                if (array2.Length >= 3)
                {
                    s2 = array2[2].Trim();
                    // A missing or unparseable weight falls back to 0 instead of rejecting the
                    // row.
                    if (!float.TryParse(s2, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num4))
                    {
                        num4 = 0f;
                    }
                }
                // A fixed culture keeps the decimal separator independent of the machine settings.
                // Only the change may carry a sign; a price with a minus sign fails to parse.
                if (!float.TryParse(s, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num2))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670443), new object[0]);
                    index++;
                }
                else if (!float.TryParse(text5, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num3))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670348), new object[0]);
                    index++;
                }
                else
                {
                    // Rejects a price jump of more than 10 percent upward over the stored price.
                    // For example, with a stored price of 200, a new price of 230 gives +15 and is
                    // logged and ignored. A new price of 150 gives -25 and is accepted, because
                    // only rises are limited. A stored price of 0 skips the check.
                    if ((double)watchListElement2.CurrentPrice() > 0.0)
                    {
                        float num5 = (num2 - watchListElement2.CurrentPrice()) * 100f / watchListElement2.CurrentPrice();
                        if ((double)num5 <= 10.0)
                        {
                            watchListElement2.CurrentPrice(num2);
                            watchListElement2.LatestValue(num3);
                            watchListElement2.Weight(num4);
                        }
                        else
                        {
                            Logger.WriteMessage(LogLevel.System, StringTable.LookupString(130670368), new object[]
                            {
                                watchListElement2.CurrentPrice(),
                                num2
                            });
                        }
                    }
                    else
                    {
                        watchListElement2.CurrentPrice(num2);
                        watchListElement2.LatestValue(num3);
                        watchListElement2.Weight(num4);
                    }
                    // Set even when the jump check rejected the values, so HasAlert marks rows
                    // that parsed, not rows whose values were applied.
                    watchListElement2.HasAlert(true);
                    index++;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Same flow as getWatchListData but requests baseUrl with an empty second argument. It handles
    /// a second marker response by checking symbol validity. Only if at least one row was applied
    /// does it pass the index returned by the fetch back to the client as its max record id.
    /// </summary>
    private bool getWatchListDataFromDB(bool udpateData)
    {
        int num = 0;
        if (this.message.GetItems().Count == 0)
        {
            return false;
        }
        if (this.feedClient == null)
        {
            this.feedClient = WebFeedClient.GetClient(this.exchSegment);
        }
        foreach (TrackRecord watchListElement in this.message.GetItems())
        {
            watchListElement.HasAlert(false);
        }
        if (!this.feedClient.HasCookies())
        {
            if (!this.feedClient.Authenticate())
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
            }
            return false;
        }
        // Snapshot of baseUrl; a response fetched for a URL that refreshConfiguration has since
        // replaced is discarded.
        string requestedUrl = this.baseUrl;
        List<string> list = this.feedClient.FetchLinesWithIndex(this.baseUrl, string.Empty, out num);
        if (requestedUrl != this.baseUrl)
        {
            return false;
        }
        foreach (TrackRecord current in this.message.GetItems())
        {
            current.LatestValue(current.LatestValue());
        }
        // On a count mismatch, the first marker clears cookies and re-authenticates under the
        // instance lock, while the second marker asks the client whether the current symbol text
        // is valid. Both paths, and any other mismatch, return false.
        if (list.Count != this.message.GetItems().Count)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670428), new object[0]);
            if (list.Count == 1 && string.Compare(StringTable.LookupString(130670451), list[0], true) == 0)
            {
                // Taken so re-authentication cannot interleave with refreshConfiguration rewriting
                // the URLs and items on another thread.
                lock (this)
                {
                    this.feedClient.ClearCookiesUnless(false);
                    Thread.Sleep(600);
                    if (!this.feedClient.Authenticate())
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
                    }
                }
            }
            else if (list.Count == 1 && string.Compare(StringTable.LookupString(130666702), list[0], true) == 0)
            {
                lock (this)
                {
                    Thread.Sleep(600);
                    if (!this.feedClient.IsSymbolValid(this.baseUrl, this.symbolText))
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130666745), new object[0]);
                    }
                }
                return false;
            }
            return false;
        }
        // A single-line response equal to either marker, arriving when the item count is also one,
        // is handled as a control reply rather than a price row. The handling is re-authentication
        // for the first marker and the symbol check for the second.
        if (list.Count == 1 && string.Compare(StringTable.LookupString(130670451), list[0], true) == 0)
        {
            lock (this)
            {
                Thread.Sleep(600);
                if (!this.feedClient.Authenticate())
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670503), new object[0]);
                }
            }
            return false;
        }
        if (list.Count == 1 && string.Compare(StringTable.LookupString(130666702), list[0], true) == 0)
        {
            lock (this)
            {
                Thread.Sleep(1000);
                if (!this.feedClient.IsSymbolValid(this.baseUrl, this.symbolText))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130666745), new object[0]);
                }
            }
            return false;
        }
        if (!udpateData)
        {
            return false;
        }

        int index = 0;
        // Counts rows whose three values parsed, including those the 10 percent check rejected;
        // only a positive count advances the record id.
        int updated = 0;
        for (int i = 0; i < list.Count; i++)
        {
            string text2 = list[i];
            text2 = text2.Trim();
            Logger.WriteMessage(LogLevel.Info, text2, new object[0]);

            string[] array2 = text2.Split(StringTable.LookupString(130629322).ToCharArray());
            if (array2 == null || array2.Length < 2)
            {
                Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130641348), new object[0]);
                index++;
            }
            else
            {
                TrackRecord watchListElement2 = this.message.GetItems()[index];
                string text4 = null;
                string tokens;
                string value;

                tokens = array2[0].Trim().ToLower();
                value = array2[1].Trim();

                float num3 = 0f;
                float num4 = 0f;
                float num5 = 0f;

                if (array2.Length >= 3)
                {
                    text4 = array2[2].Trim();
                    if (!float.TryParse(text4, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num5))
                    {
                        num5 = 0f;
                    }
                }
                // Price and change are parsed as in getWatchListData: the price takes no sign, and
                // the change may be negative.
                if (!float.TryParse(tokens, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num3))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670443), new object[0]);
                    index++;
                }
                else if (!float.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo(StringTable.LookupString(130654669)), out num4))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130670348), new object[0]);
                    index++;
                }
                else
                {
                    if ((double)watchListElement2.CurrentPrice() > 0.0)
                    {
                        float num6 = (num3 - watchListElement2.CurrentPrice()) * 100f / watchListElement2.CurrentPrice();
                        if ((double)num6 <= 10.0)
                        {
                            watchListElement2.CurrentPrice(num3);
                            watchListElement2.LatestValue(num4);
                            watchListElement2.Weight(num5);
                        }
                        else
                        {
                            Logger.WriteMessage(LogLevel.System, StringTable.LookupString(130670368), new object[]
                            {
                                watchListElement2.CurrentPrice(),
                                num3
                            });
                        }
                    }
                    else
                    {
                        watchListElement2.CurrentPrice(num3);
                        watchListElement2.LatestValue(num4);
                        watchListElement2.Weight(num5);
                    }
                    watchListElement2.HasAlert(true);
                    index++;
                    updated++;
                }
            }
        }
        // The record id num comes from the fetch's out parameter and is stored only after some row
        // parsed. A response that produced no parsed rows does not move it.
        if (updated > 0)
        {
            this.feedClient.SetMaxRecordId(num);
        }
        return true;
    }
    #endregion
}

/// <summary>
/// Holds a cookie collection and optional proxy settings for HTTP GETs. The constructor performs
/// one cookie-priming request to the given URL, and FetchPage later sends those cookies with each
/// request.
/// </summary>
internal sealed class WebSession
{
	#region Private_Variables

	private CookieCollection cookies;

	private WebProxy proxy;

	private ProxySettings proxySettings;

	private DateTime startTime;
	/// <summary>
	/// Set in the constructor to the tick length of one hour: 3,600 seconds times 10,000,000 ticks
	/// per second is 36,000,000,000.
	/// </summary>
	private long tickOffset;

	#endregion

	#region Constructor

	internal WebSession(string refererURL)
	{
		tickOffset = new DateTime(2009, 1, 1, 2, 1, 1).Ticks - new DateTime(2009, 1, 1, 1, 1, 1).Ticks;
		proxySettings = AccountProvider.LoadProxyConfig();
		// The proxy object is always created, but requests use it only when
		// proxySettings.IsEnabled() is true.
		proxy = proxySettings.CreateProxy();
		getCookies(refererURL);
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Makes at most two attempts. The body is read and discarded, and cookies are kept only if the
	/// response set any. After two failures, cookies stays as it was, possibly null.
	/// </summary>
	private void getCookies(string url)
	{
		int num = 2;
		while (true)
		{
			HttpWebRequest httpWebRequest = null;
			try
			{
				httpWebRequest = (WebRequest.Create(url) as HttpWebRequest);
				httpWebRequest.Accept = StringTable.LookupString(130632148);
				httpWebRequest.Referer = StringTable.LookupString(130648692);
				httpWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
				httpWebRequest.UserAgent = StringTable.LookupString(130632413);
				httpWebRequest.KeepAlive = true;
				httpWebRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
				httpWebRequest.AllowAutoRedirect = true;
				httpWebRequest.Expect = string.Empty;
				httpWebRequest.MaximumAutomaticRedirections = 10;
				httpWebRequest.ContentType = string.Empty;
				// A fresh container per request lets the cookies set by this response be read back
				// from it by request URI.
				httpWebRequest.CookieContainer = new CookieContainer();
				if (proxySettings.IsEnabled())
				{
					httpWebRequest.Proxy = proxy;
				}
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
				if (httpWebResponse.Cookies != null && httpWebResponse.Cookies.Count > 0)
				{
					cookies = new CookieCollection();
					cookies.Add(httpWebResponse.Cookies);
				}
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
				streamReader.ReadToEnd();
				streamReader.Close();
				httpWebResponse.Close();
				break;
			}
			catch (Exception ex)
			{
				Logger.LogExceptionWithMessage(StringTable.LookupString(130639852), ex);
				num--;
				if (num <= 0)
				{
					break;
				}
			}
			finally
			{
				// Runs after every attempt, successful or not, so each HttpWebRequest is aborted
				// before the next attempt or return.
				if (httpWebRequest != null)
					httpWebRequest.Abort();
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Creates the collection on first use, so cookies can be added even if the priming request
	/// returned none.
	/// </summary>
	internal void AddCookie(Cookie cookie)
	{
		if (this.cookies == null)
		{
			this.cookies = new CookieCollection();
		}
		this.cookies.Add(cookie);
	}

	internal CookieCollection GetCookies()
	{
		return this.cookies;
	}

    /// <summary>
    /// Sends a GET with the session cookies and returns the body, or null if every attempt failed.
    /// iRetryCnt is the total number of attempts: 3 gives up to three tries, and 0 or 1 gives a
    /// single try. Cookies from the response are returned through cookieCollection and are not
    /// merged into this session.
    /// </summary>
    public string FetchPage(string url, string referer, out CookieCollection cookieCollection, int iRetryCnt)
	{
		cookieCollection = null;
		string result = null;
		while (true)
		{
			HttpWebRequest httpWebRequest = null;
			try
			{
				httpWebRequest = (WebRequest.Create(url) as HttpWebRequest);
				httpWebRequest.Accept = StringTable.LookupString(130632148);
				httpWebRequest.Referer = referer;
				httpWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
				httpWebRequest.UserAgent = StringTable.LookupString(130632413);
				httpWebRequest.KeepAlive = true;
				httpWebRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
				httpWebRequest.AllowAutoRedirect = true;
				httpWebRequest.Expect = string.Empty;
				// This second assignment replaces the Accept value set a few lines above, so only
				// this one is sent.
				httpWebRequest.Accept = StringTable.LookupString(130595010);
				httpWebRequest.MaximumAutomaticRedirections = 10;
				httpWebRequest.ContentType = string.Empty;
				httpWebRequest.CookieContainer = new CookieContainer();
				if (this.cookies != null)
				{
					httpWebRequest.CookieContainer.Add(this.cookies);
				}
				if (proxySettings.IsEnabled())
				{
					httpWebRequest.Proxy = proxy;
				}
				HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				httpWebResponse.Cookies = httpWebRequest.CookieContainer.GetCookies(httpWebRequest.RequestUri);
				if (httpWebResponse.Cookies != null && httpWebResponse.Cookies.Count > 0)
				{
					cookieCollection = new CookieCollection();
					cookieCollection.Add(httpWebResponse.Cookies);
				}
				StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream());
				result = streamReader.ReadToEnd();
				streamReader.Close();
				httpWebResponse.Close();
				break;
			}
			catch (Exception)
			{
                // The exception itself is not logged, only a fixed message per failed attempt.
                Logger.Info(StringTable.LookupString(130595060), new object[0]);
				iRetryCnt--;
				if (iRetryCnt <= 0)
				{
					break;
				}
			}
			finally
			{
                if (httpWebRequest != null)
				    httpWebRequest.Abort();
			}
		}
		return result;
	}

	#endregion
}

/// <summary>
/// IsAvailable returns true unconditionally; none of the static fields is read by the code shown.
/// </summary>
internal sealed class StartupState
{
	private static DateTime lastRequestTime = DateTime.Now;
	private static int maxRequestCount = 27;
	private static string requestUrl = null;
	private static bool enabled = true;

	public StartupState()
	{
	}

	internal static bool IsAvailable()
	{
		return true;
	}
}

/// <summary>
/// Construction blocks until SessionTracker grants a lock on this instance, and Dispose gives it
/// back. A using block therefore bounds how long the lock is held.
/// </summary>
internal sealed class ScriptHost : IFlagProvider, IDisposable
{
	#region Private_Variables

	private bool _isLocked;
	private int inUse;
	private string _key;

	#endregion Private_Variables

	#region Constructor

	internal ScriptHost(string key)
	{
		_key = key;
		int retrycnt = 0;
		// Tries up to 60 times with a one-second sleep after each refusal, so construction can
		// block for about a minute before throwing.
		while (retrycnt < 60)
		{
			_isLocked = SessionTracker.Lock(this);
			if (_isLocked)
			{
				break;
			}
			retrycnt++;
			Thread.Sleep(1000);
		}
		if (!_isLocked)
		{
            throw new Exception(StringTable.LookupString(130590504));
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Reports false while the lock is held and counts each such call in inUse. It returns true
	/// only after Dispose has released the lock.
	/// </summary>
	public bool IsReady()
	{
		if (_isLocked)
		{
			this.inUse++;
			return false;
		}
		return true;
	}

	public bool IsShutdownRequested()
	{
		return false;
	}

	/// <summary>
	/// Releases at most once; _isLocked is cleared, so a second Dispose does nothing.
	/// </summary>
	public void Dispose()
	{
		if (_isLocked)
		{
			SessionTracker.Release(this);
			_isLocked = false;
		}
	}

	/// <summary>
	/// Returns the key given to the constructor, which may be null.
	/// </summary>
	public override string ToString()
	{
		return _key;
	}

	#endregion Public Methods
}
