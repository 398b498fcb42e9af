/*
 * Keeps a watchlist of TrackRecord entries current from a TCP feed of binary Quote records. The
 * constructor starts two worker threads. ReceiveLoop builds the list through RefreshConfig, logs
 * in through OpenConnection, decodes reads with Quote.DeserializeAll, updates matching records and
 * raises WatchlistRefresh. MonitorReceiveTimeout closes the socket when one Receive has waited
 * over 90 seconds. RefreshConfig runs again on config or watchlist changes, rebuilds the records
 * and login text, and sets reconnectRequested so the loop replaces its connection; Dispose sets
 * Inactive and waits for each thread to clear its own field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

internal sealed class WatchlistClient : DataProviderBase, IDisposable
{
    private EntryKind entryKind;
    private TickMessage watchlistMessage;
    /// <summary>
    /// Maps each feed symbol key built in RefreshConfig to the same TrackRecord held in
    /// watchlistMessage's items, so incoming quotes update the records the main form receives.
    /// </summary>
    private Dictionary<string, TrackRecord> symbolLookup = new Dictionary<string, TrackRecord>();

    private string serverAddress;
    /// <summary>
    /// Holds this default only until RefreshConfig reads the provider's start value.
    /// </summary>
    private int serverPort = SymbolCodes.PrimarySymbolCode;

    private string symbolList;
    private RunState state;
    /// <summary>
    /// Built by RefreshConfig from the market, the symbol list and the assembly version;
    /// OpenConnection appends the decrypted key before sending it.
    /// </summary>
    private string loginRequest;
    private ReceiveState receiveState;

    /// <summary>
    /// Whether the receive and monitor loops keep running; Dispose sets Inactive.
    /// </summary>
    private enum RunState
    {
        Active = 0,
        Inactive = 1,
    }

    /// <summary>
    /// Where the receive loop is: Blocked inside Receive, which the monitor cuts off after 90
    /// seconds, Ready after it, Newly while a reconnect replaces the socket.
    /// </summary>
    private enum ReceiveState
    {
        Ready = 0,
        Blocked = 1,
        Newly = 2,
    }

    /// <summary>
    /// Both threads start here, and ReceiveLoop loads the config itself, so no setup call is needed
    /// after construction.
    /// </summary>
    internal WatchlistClient(EntryKind er)
    {
        watchlistMessage = new TickMessage();
        watchlistMessage.SetSource(TickDataKind.ComboRTData);
        watchlistMessage.SetItems(new System.Collections.Generic.List<TrackRecord>());

        this.entryKind = er;
        receiveThread = ThreadHost.Start(new ThreadHost.WorkerCallback(ReceiveLoop));
        monitorThread = ThreadHost.Start(new ThreadHost.WorkerCallback(MonitorReceiveTimeout));
    }

    /// <summary>
    /// WatchlistChanged and ConfigChange both rebuild the list and force a reconnect; only
    /// GetWatchlist and GetAvailableSymbolList return data, and every other case returns null.
    /// </summary>
    public override object HandleFeedCommand(EventKind enumFunctionId, int intUniqueID, object objInputData, object objHelperInfo)
    {
        object objReturn = null;
        switch (enumFunctionId)
        {
            case EventKind.GetWatchlist:
                objReturn = GetWatchlistItems();
                break;

            case EventKind.WatchlistChanged:
                RefreshConfig();
                break;

            case EventKind.Dispose:
                this.Dispose();
                break;

            case EventKind.ConfigChange:
                RefreshConfig();
                break;

            case EventKind.GetAvailableSymbolList:
                try
                {
                    Dictionary<string, string> mapping = DataFeedHelper.LoadCodeMap(entryKind, true);

                    // Combo kinds get the whole code map; other kinds get a one-element list
                    // holding the map's keys joined by a StringTable separator. A failure while
                    // loading is logged and null is returned.
                    if (entryKind == EntryKind.Combo || entryKind == EntryKind.ComboType2)
                    {
                        objReturn = mapping;
                    }
                    else
                    {
                        string[] symb = mapping.Keys.ToArray();
                        List<string> symList = new List<string>();
                        symList.Add(String.Join(StringTable.LookupString(130629322), symb));
                        objReturn = symList;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
                break;

            default:
                break;
        }
        return objReturn;
    }

    #region IDisposable Members
    /// <summary>
    /// Closing the socket breaks a Receive in progress with an exception, which lets ReceiveLoop
    /// reach its Inactive check. Each wait loop polls once a second, up to 20 times, for the thread
    /// to set its own field to null on exit; a thread still running after that is disposed
    /// directly.
    /// </summary>
    public void Dispose()
    {
        this.state = RunState.Inactive;

        try
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
            }
            tcpClient = null;
        }
        catch { }
        for (int _i = 0; _i < 20; _i++)
        {
            if (receiveThread == null)
            {
                break;
            }
            Thread.Sleep(1000);
        }
        for (int _i = 0; _i < 20; _i++)
        {
            if (monitorThread == null)
            {
                break;
            }
            Thread.Sleep(1000);
        }
        if (receiveThread != null)
        {
            receiveThread.Dispose();
        }
        receiveThread = null;
        if (monitorThread != null)
        {
            monitorThread.Dispose();
        }
        monitorThread = null;
    }
    #endregion

    private ThreadHost receiveThread;
    private ThreadHost monitorThread;
    private System.Net.Sockets.TcpClient tcpClient = null;
    private bool reconnectRequested = false;

    private System.Collections.Generic.List<ItemKey> GetWatchlistItems()
    {
        List<ItemKey> lstData = new List<ItemKey>();
        foreach (TrackRecord l in watchlistMessage.GetItems())
        {
            lstData.Add(new ItemKey(l.Notes(), l.Title(), l.ShortTitle()));
        }
        return lstData;
    }

    /// <summary>
    /// Ticks once a second and checks on every tenth tick, so a stuck Receive is cut off between 90
    /// and about 100 seconds after lastReceiveStart. Closing the socket makes that Receive throw,
    /// and ReceiveLoop's catch then drops the client and reconnects.
    /// </summary>
    private void MonitorReceiveTimeout()
    {
        long _ln = 0;
        while (true)
        {
            if (state == RunState.Inactive)
            {
                break;
            }

            _ln++;
            System.Threading.Thread.Sleep(1000);

            // every 10 seconds
            #region Verify if the receive function is blocked
            if (_ln % 10 == 0)
            {
                if (receiveState == ReceiveState.Blocked)
                {
                    // Check for timeout
                    try
                    {
                        if ((DateTime.Now - lastReceiveStart).TotalSeconds > 90)
                        {
                            // The logged time is UTC plus 330 minutes, the same shift ReceiveLoop
                            // uses when judging quote age.
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130618948), new object[] { DateTime.UtcNow.AddMinutes(330) });
                            tcpClient.Client.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130618930), ex);
                    }

                }
            }
            #endregion
        }
        monitorThread = null;
    }

    /// <summary>
    /// Set just before each Receive; the monitor thread reads it to measure how long a Receive has
    /// been blocked.
    /// </summary>
    private DateTime lastReceiveStart = DateTime.Now;

    private void ReceiveLoop()
    {
        // One Receive may carry several records. DeserializeAll stops at a record running past
        // the bytes read so far; that record's bytes are kept at the start of btData and the next
        // read is appended to them.
        byte[] btData = new byte[51200];
        int btKept = 0;
        // RefreshConfig sets reconnectRequested, but no connection exists yet, so the flag is
        // cleared to skip the reconnect pause on the first pass.
        RefreshConfig();
        this.reconnectRequested = false;

        this.state = RunState.Active;
        int intZeroBufferCounts = 0;
        while (true)
        {
            if (state == RunState.Inactive)
            {
                break;
            }
            // An empty list, as RefreshConfig leaves it when it returns early, keeps the loop idle
            // without connecting.
            if (watchlistMessage.GetItems().Count == 0)
            {
                Thread.Sleep(1000);
                continue;
            }
            // Set by RefreshConfig; the socket that logged in with the old request is closed so
            // the next pass logs in with the new symbol list.
            if (reconnectRequested)
            {
                receiveState = ReceiveState.Newly;
                System.Threading.Thread.Sleep(2000);
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
                reconnectRequested = false;
            }
            // btKept is reset because any leftover bytes belong to the previous stream. A failed
            // connect returns null, and this branch retries after another two-second pause.
            if (tcpClient == null)
            {
                System.Threading.Thread.Sleep(2000);
                this.tcpClient = OpenConnection(serverAddress, serverPort);
                intZeroBufferCounts = 0;
                btKept = 0;
            }
            else
            {
                int btReceived = 0;
                try
                {
                    lastReceiveStart = DateTime.Now; receiveState = ReceiveState.Blocked;
                    // Appends after any kept partial record. OpenConnection sets a 10-second
                    // ReceiveTimeout, so a silent feed makes this throw and the catch below drops
                    // the connection.
                    btReceived = tcpClient.Client.Receive(btData, btKept, btData.Length - btKept, SocketFlags.None);
                    receiveState = ReceiveState.Ready;
                    // Zero bytes means the peer closed its side; two such reads in a row drop the
                    // client so the next pass reconnects.
                    if (btReceived == 0)
                    {
                        // No bytes recevied
                        intZeroBufferCounts++;
                        if (intZeroBufferCounts >= 2)
                        {
                            tcpClient.Client.Close();
                            tcpClient = null;


                            EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, TimeHelper.FormatCurrentTime() + StringTable.LookupString(130619347));
                        }
                    }
                    else
                    {
                        intZeroBufferCounts = 0;
                    }
                }
                catch (Exception ex)
                {
                    string _error = string.Format(StringTable.LookupString(130619383), this.serverAddress, ex.Message);
                    Logger.WriteMessage(LogLevel.Error, _error);
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130619279), new object[] { ex.StackTrace });

                    try
                    {
                        if (tcpClient != null)
                        {
                            tcpClient.Close();
                        }
                    }
                    catch { }
                    tcpClient = null;
                    btReceived = 0;
                }
                if (btReceived != 0)
                {
                    // New data received
                    try
                    {
                        int btTotal = btKept + btReceived;
                        List<Quote> _rtData = Quote.DeserializeAll(btData, btTotal);
                        // Whole records are used up; a record cut off by the end of the read is
                        // moved to the front for the next read, while bytes after a zero length
                        // byte are dropped as before.
                        int btUsed = 0;
                        // Steps over whole records by their length bytes. With btTotal 50, a
                        // 36-byte record, and then 14 bytes of a record whose length byte is 36,
                        // btUsed stops at 36 and btKept becomes 14. btKept always stays below the
                        // cut record's length byte, so it is under 256 and the receive window
                        // barely shrinks.
                        while (btUsed < btTotal && btData[btUsed] > 0 && btUsed + btData[btUsed] <= btTotal)
                        {
                            btUsed += btData[btUsed];
                        }
                        btKept = btUsed < btTotal && btData[btUsed] > 0 ? btTotal - btUsed : 0;
                        Buffer.BlockCopy(btData, btUsed, btData, 0, btKept);
                        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130619303), new object[] { btReceived, _rtData.Count });

                        // Insert into Watchlist cache
                        DateTime dtTimestamp = DateTime.UtcNow.AddMinutes(330);
                        double dbSnapInterval = 1800;

                        // Alert flags are cleared on every record only when this read decoded at
                        // least one quote, then set again below on each record that is updated.
                        if (_rtData.Count > 0)
                        {
                            foreach (TrackRecord l in watchlistMessage.GetItems())
                            {
                                l.HasAlert(false);
                            }
                        }

                        int _ltqCount = 0;
                        foreach (Quote _rt in _rtData)
                        {
                            // Skips quotes whose symbol equals this StringTable value (ignoring
                            // case), as well as quotes without positive open, high, low and close.
                            if (string.Compare(_rt.GetSymbol(), StringTable.LookupString(130619252), true) == 0)
                            {
                                continue;
                            }
                            if (_rt.GetClose() <= 0 || _rt.GetHigh() <= 0 || _rt.GetOpen() <= 0 || _rt.GetLow() <= 0)
                            {
                                continue;
                            }

                            // Watchlist cache
                            TrackRecord cmbInfo = null;
                            if (symbolLookup.ContainsKey(_rt.GetSymbol()))
                            {
                                cmbInfo = symbolLookup[_rt.GetSymbol()];
                            }

                            // A quote is accepted if it is at most 1800 seconds older than UTC
                            // plus 330 minutes. A quote of any age is also accepted for the Forex
                            // kind, or when the record's exchange is the value RefreshConfig
                            // assigns to Forex entries.
                            TimeSpan tsDiff = dtTimestamp - _rt.GetTimestamp();
                            if (tsDiff.TotalSeconds <= dbSnapInterval || entryKind == EntryKind.Forex || (cmbInfo != null && cmbInfo.ShortTitle() == StringTable.LookupString(130624236)))
                            {
                                if (cmbInfo != null)
                                {
                                    // Volume is treated as a running total per timestamp, and
                                    // AverageValue keeps the previous volume. At the same
                                    // timestamp, a previous 1000 and a new 1500 give Delta(500); a
                                    // new timestamp gives Delta(1500); no increase leaves Delta
                                    // untouched.
                                    float qty = _rt.GetVolume();

                                    if (cmbInfo.Timestamp().Ticks == _rt.GetTimestamp().Ticks)
                                    {
                                        qty = qty - cmbInfo.AverageValue();
                                    }
                                    if (qty > 0)
                                    {
                                        cmbInfo.Delta(qty);
                                    }

                                    cmbInfo.CurrentPrice(_rt.GetClose());
                                    cmbInfo.Timestamp(_rt.GetTimestamp());
                                    cmbInfo.OpenValue(_rt.GetOpen());

                                    cmbInfo.HighValue(_rt.GetHigh());
                                    cmbInfo.LowValue(_rt.GetLow());

                                    cmbInfo.CloseValue(_rt.GetClose());
                                    cmbInfo.AverageValue(_rt.GetVolume());
                                    cmbInfo.Weight(_rt.GetOpenInterest());

                                    cmbInfo.HasAlert(true);
                                }
                                // Counts every accepted quote, even one with no matching record,
                                // so a refresh can be raised when no record changed.
                                _ltqCount++;
                            }
                        }
                        if (_ltqCount > 0)
                        {
                            EventRouter.CallMainForm(EventKind.WatchlistRefresh, -1, this, watchlistMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogExceptionWithMessage(StringTable.LookupString(130619258), ex);
                    }
                }
            }
        }
        if (tcpClient != null)
        {
            tcpClient.Close();
        }
        tcpClient = null;

        receiveThread = null;
    }

    /// <summary>
    /// After connecting, the server sends up to 1024 bytes, which are base64-decoded and decrypted
    /// with StringTable values into a key. The key is appended to loginRequest and the request is
    /// sent as ASCII. Returns null on an empty greeting, a partial send or any exception.
    /// </summary>
    private System.Net.Sockets.TcpClient OpenConnection(string _comboRTAddress, int _packetPort)
    {
        System.Net.Sockets.TcpClient client = null;
        try
        {
            string _ip = _comboRTAddress;
            client = new System.Net.Sockets.TcpClient();
            client.Connect(_ip, _packetPort);
            client.Client.Blocking = true;
            client.Client.ReceiveTimeout = 10000;

            string request = loginRequest.ToString();

            byte[] _b = new byte[1024];
            int _read = client.Client.Receive(_b);
            if (_read <= 0)
            {
                client.Close();
                client = null;
                return client;
            }
            string _encKey = SymmetricDecryptor.DecryptFromBase64(System.Text.Encoding.UTF8.GetString(_b, 0, _read), StringTable.LookupString(130619160), StringTable.LookupString(130619147), StringTable.LookupString(130619195), 2, StringTable.LookupString(130619180), 256);
            request += StringTable.LookupString(130640069) + _encKey;

            byte[] _bytData = null;
            int intSentLetter = 0;

            Logger.Info(StringTable.LookupString(130640077));
            _bytData = System.Text.Encoding.ASCII.GetBytes(request);

            intSentLetter = client.Client.Send(_bytData);
            if (intSentLetter != _bytData.Length)
            {
                client.Close();
                client = null;
                Logger.Info(StringTable.LookupString(130640111));
            }
            else
            {
                string _msg = string.Format(StringTable.LookupString(130640050));
                EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, TimeHelper.FormatCurrentTime() + StringTable.LookupString(130639956) + _msg);
                // Re-arms the console message so that the next failed connect after this success
                // is shown.
                this.errorLogged = false;
            }
        }
        catch (Exception ex)
        {
            string _error = string.Format(StringTable.LookupString(130639964), GetFeedName(entryKind), ex.Message);
            Logger.Info(_error);
            Logger.Info(StringTable.LookupString(130619279), ex.StackTrace);

            // Only the first failure in a run reaches the console, with the server address and
            // port text removed; later failures go only to the log.
            if (!errorLogged)
            {
                _error = _error.Replace(serverAddress.ToString(), string.Empty);
                _error = _error.Replace(StringTable.LookupString(130615524) + serverPort.ToString(), string.Empty);
                _error = _error.Replace(serverPort.ToString(), string.Empty);

                EventRouter.CallMainForm(EventKind.ConsoleLog, -1, this, TimeHelper.FormatCurrentTime() + StringTable.LookupString(130639956) + _error);
                this.errorLogged = true;
            }
            if (client != null) client.Close();
            client = null;
        }
        return client;
    }

    private bool errorLogged = false;

    /// <summary>
    /// Retries the main form, without pausing, until it returns a QuoteSettings. The early returns
    /// below leave the new empty list in place, which keeps ReceiveLoop idle.
    /// </summary>
    private void RefreshConfig()
    {
        this.reconnectRequested = true;

        // Refresh config
        watchlistMessage = new TickMessage();
        watchlistMessage.SetSource(TickDataKind.ComboRTData);
        watchlistMessage.SetItems(new System.Collections.Generic.List<TrackRecord>());
        symbolLookup.Clear();

        List<string> symbols = null;

        QuoteSettings kdReg = null;
        while (true)
        {
            object obj = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
            kdReg = obj as QuoteSettings;
            if (kdReg != null)
            {
                break;
            }
        }

        if (ClientTag.IsSubscriptionProduct() && this.entryKind != EntryKind.Combo)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130639980), new object[] { this.entryKind });
            return;
        }

        // Refresh Watchlist
        symbols = SymbolStore.GetSymbolsBySource(this.entryKind);

        // Refresh Data source address
        IndexRange _fsConfig = SettingsCache.GetProvider(this.entryKind);
        if (_fsConfig == null)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130639931), new object[] { this.entryKind });
            return;
        }

        serverAddress = _fsConfig.GetName();
        serverPort = _fsConfig.GetStart();

        lock (this)
        {
            string strSymbol = null;
            TrackRecord stockInfo = null;
            watchlistMessage.GetItems().Clear();
            foreach (string s in symbols)
            {
                string exchange = null;
                string rtExchange = null;
                // A combo entry must split into exactly two non-empty parts, exchange then symbol,
                // or it is skipped. The symbol is upper-cased, so "X,abc" gives key "ABC" with the
                // exchange taken from ToCanonicalName("X").
                if (this.entryKind == EntryKind.Combo || this.entryKind == EntryKind.ComboType2)
                {
                    string[] excSymList = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (excSymList == null || excSymList.Length != 2)
                    {
                        continue;
                    }

                    exchange = DataFeedHelper.ToCanonicalName(excSymList[0]);
                    rtExchange = excSymList[1].ToUpper();
                }
                else
                {
                    // Non-combo kinds use the entry as the key unchanged and take the exchange
                    // from the feed kind.
                    rtExchange = s;

                    switch (this.entryKind)
                    {
                        case EntryKind.FnODirect:
                            exchange = StringTable.LookupString(130629612);
                            break;
                        case EntryKind.MCXDirect:
                            exchange = StringTable.LookupString(130620576);
                            break;
                        case EntryKind.NCDEXDirect:
                            exchange = StringTable.LookupString(130621495);
                            break;
                        case EntryKind.CurrencyDer:
                            exchange = StringTable.LookupString(130619053);
                            break;
                        case EntryKind.Equity:
                            exchange = StringTable.LookupString(130629612);
                            break;
                        case EntryKind.Forex:
                            exchange = StringTable.LookupString(130624236);
                            break;
                        case EntryKind.Yahoo:
                            exchange = StringTable.LookupString(130629612);
                            break;
                        default:
                            exchange = StringTable.LookupString(130629612);
                            break;
                    }
                }

                // The first occurrence of a key wins; later duplicates add no record and no repeat
                // to the symbol list. For keys A and B, the list is A, the StringTable separator,
                // then B; it stays null when there are no symbols.
                if (!symbolLookup.ContainsKey(rtExchange))
                {
                    if (string.IsNullOrEmpty(strSymbol))
                    {
                        strSymbol += rtExchange.ToUpper();
                    }
                    else
                    {
                        strSymbol += StringTable.LookupString(130640332) + rtExchange.ToUpper();
                    }

                    stockInfo = new TrackRecord();
                    stockInfo.Title(SymbolMap.GetDisplayName(rtExchange));
                    stockInfo.ShortTitle(exchange);
                    stockInfo.Notes(rtExchange);
                    stockInfo.IsActive(false);

                    watchlistMessage.GetItems().Add(stockInfo);
                    symbolLookup.Add(rtExchange, stockInfo);
                }
            }
            this.symbolList = strSymbol;

            this.loginRequest = string.Format(StringTable.LookupString(130640372), kdReg.GetMarket(), this.symbolList, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130640358), loginRequest);
        }
    }

    /// <summary>
    /// Gives the display name used in connect-failure messages; kinds without a case fall back to
    /// the enum name.
    /// </summary>
    private static string GetFeedName(EntryKind er)
    {
        string _strName = string.Empty;
        switch (er)
        {
            case EntryKind.Equity:
                _strName = StringTable.LookupString(130621552);
                break;
            case EntryKind.FnODirect:
                _strName = StringTable.LookupString(130640281);
                break;
            case EntryKind.Forex:
                _strName = StringTable.LookupString(130640259);
                break;
            case EntryKind.MCXDirect:
                _strName = StringTable.LookupString(130640311);
                break;
            case EntryKind.NCDEXDirect:
                _strName = StringTable.LookupString(130640312);
                break;
            case EntryKind.CurrencyDer:
                _strName = StringTable.LookupString(130640301);
                break;
            case EntryKind.Combo:
                _strName = StringTable.LookupString(130640212);
                break;
            case EntryKind.ComboType2:
                _strName = StringTable.LookupString(130640216);
                break;
            case EntryKind.Yahoo:
                _strName = StringTable.LookupString(130640203);
                break;
            default:
                _strName = er.ToString();
                break;
        }
        return _strName;
    }
}

internal sealed class SessionIdGenerator
{
    internal static string CreateSessionId()
    {
        return SessionIdGenerator.GenerateSessionId();
    }

    /// <summary>
    /// Builds 16 characters, each from four fresh random bytes read as an unsigned integer and
    /// reduced first modulo 1000, then modulo the alphabet length. A draw of 123456789 becomes 789,
    /// and 789 modulo the length picks the character. The result is also written to the log.
    /// </summary>
    internal static string GenerateSessionId()
    {
        string _chars = StringTable.LookupString(130649556);
        char[] chars = _chars.ToCharArray();

        string _value = string.Empty;
        int _trial;
        using (RNGCryptoServiceProvider _random = new RNGCryptoServiceProvider())
        {
            byte[] buffer = new byte[4];
            for (var i = 0; i < 16; i++)
            {
                _random.GetBytes(buffer);
                _trial = (int)(BitConverter.ToUInt32(buffer, 0) % 1000);
                _trial %= _chars.Length;
                _value += new string(chars[_trial], 1);
            }
        }

        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130653369), _value);

        return _value;
    }
}
