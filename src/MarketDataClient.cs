/*
 * Connects the plug-ins of an external charting program to this application's market data over a
 * named pipe. A background thread accepts one pipe client at a time, reads a serialized FeedRecord
 * and acts on it according to its kind. Data-channel requests pick or create a TickFeedClient
 * store keyed by database path and send a reply on the pipe. Most other kinds drop the client
 * first, then update stores or call the main form through EventRouter, some of them on thread-pool
 * work items. HandleFeedCommand is the inbound path from the host: it forwards commands to stores
 * that are not disconnected and keeps the active-store count that watchlist subscribers receive.
 * The store and subscriber lists are shared by the pipe thread, pool threads and host calls, with
 * several of those accesses inside lock(this).
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;

/// <summary>
/// Acts as a DataProviderBase for the host and as the server end of the plug-in pipe; Dispose both
/// stops the pipe thread and shuts down every store.
/// </summary>
internal sealed class MarketDataClient : DataProviderBase, IDisposable
{
/// <summary>
/// Link state as the pipe thread sees it; Connected means a client is attached and the next step is
/// a read, and every closing message, error or failed write sets it back to Disconnected.
/// </summary>
private DataLinkState m_dataChannelState;
/// <summary>
/// Set once by Dispose; the pipe loop checks it at the top of each pass to exit, and Dispose checks
/// it so its body runs once.
/// </summary>
private bool m_bDisposed;
/// <summary>
/// Pipe server used only through blocking calls from DataChannelProcThread (wait, read with
/// timeout, write with timeout); the callbacks given at construction throw if they are ever
/// invoked.
/// </summary>
private NamedPipeServer m_ConnectionPool;
/// <summary>
/// Handle of the pipe thread; the thread sets it to null as it exits, and Dispose polls for that.
/// </summary>
private ThreadHost m_ChannelProcThread;
/// <summary>
/// Number of stores found not Disconnected by the last ProcessTickData_ClosedDataChannel pass;
/// StartNorthStarProc launches nothing unless it is zero or less, and a change is pushed to
/// subscribers.
/// </summary>
private int m_iActivePlugins;
private bool m_bShownDBMismatchMessage;
/// <summary>
/// One store per plug-in database; a Disconnected store is reused for the next new channel, and a
/// store leaves the list only in ProcessCloseDataChannelServerAsync.
/// </summary>
private List<TickFeedClient> m_arrayDataStores = new List<TickFeedClient>();
/// <summary>
/// Watchlist hosts that get the active-store count; the subscription command adds each reference at
/// most once.
/// </summary>
private List<IWatchlistHost> m_arrayNotificationSubscribers = new List<IWatchlistHost>();
private DateTime m_dtLastHb = DateTime.Now;
/// <summary>
/// Cleared when the constructor throws; HandleFeedCommand then skips every command and returns
/// null.
/// </summary>
private bool m_allInitsSuccessful = true;

public MarketDataClient()
{
    try
    {
        // The constructor creates the pipe, starts the reader thread and queues the delayed launch
        // check; any failure is reported and disables the instance.
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571661));

        // The server must exist before the thread starts, because the thread's first step is to
        // wait for a client on it.
        m_ConnectionPool = new NamedPipeServer(StringTable.LookupString(130571685), 45000, 45000, CallMode.Asynchronous, new NamedPipeServer.ReceiveCallback(ServerConnectionHandler), new NamedPipeServer.SendCallback(ServerConnectionHandler), new NamedPipeServer.ConnectCallback(ServerConnectionHandler));

        try
        {
            // The count returned by KillStaleProcesses is discarded, and any exception from it is
            // swallowed so construction continues.
            int iTest = 0;
            ProcessLauncher.KillStaleProcesses(out iTest);
        }
        catch
        {
        }

        // The state is set right after the start, so the thread's first connected check finds no
        // client and it blocks waiting for one.
        m_ChannelProcThread = ThreadHost.Start(new ThreadHost.WorkerCallback(DataChannelProcThread));
        m_dataChannelState = DataLinkState.Disconnected;

        // Runs on a pool thread because StartNorthStarProc first sleeps 9 seconds, long enough for
        // plug-ins to connect and raise m_iActivePlugins.
        ThreadPool.QueueUserWorkItem(new WaitCallback(StartNorthStarProc));

        Logger.WriteMessage(LogLevel.Info, "Constructed Data Manager");
    }
    catch (Exception)
    {
        // Any exception from the setup steps above ends up here: the user sees a dialog and later
        // host commands have no effect.
        string sTemp = StringTable.LookupString(130571638);
        MessageBox.Show(sTemp, "Cannot Determine CPU");

        m_allInitsSuccessful = false;
    }
}

#region DataProviderBase Members
/// <summary>
/// Only GetPluginDbList gives a non-null result; TickData returns what
/// ProcessTickData_ClosedDataChannel returns, which is null.
/// </summary>
public override object HandleFeedCommand(EventKind command, int protocolVersion, object obj1, object obj2)
{
    object toReturn = null;
    // If construction failed, the switch is skipped, but the closing log line still runs and null
    // is returned.
    if (m_allInitsSuccessful)
    {
        Logger.WriteMessage(LogLevel.Info, "DataRepositoryMethod({0});", command);

        switch (command)
        {
            // TickData, ConfigChange and WatchlistChanged all go to the same fan-out, which also
            // recounts active stores.
            case EventKind.TickData:
                toReturn = ProcessTickData_ClosedDataChannel(command, obj1, obj2);
                break;
            case EventKind.Shutdown:
                ProcessShutdown();
                break;
            case EventKind.ConfigChange:
                {
                    ProcessTickData_ClosedDataChannel(command, obj1, obj2);
                    break;
                }
            case EventKind.Backfill:
                {
                    // Backfill needs obj2 to be a non-empty List<HistoryRecord>; anything else
                    // does nothing.
                    List<HistoryRecord> newIntervals = obj2 as List<HistoryRecord>;
                    if (newIntervals == null || newIntervals.Count == 0)
                        break;

                    lock (this)
                    {
                        foreach (TickFeedClient dataStore in m_arrayDataStores)
                        {
                            // The code 104 query answers with the store's link state; only
                            // Connected stores go on to the interval check.
                            DataLinkState connectionState = (DataLinkState)dataStore.HandleFeedCommand(EventKind.TickInternal, 104, obj1, obj2);
                            if (connectionState == DataLinkState.Connected)
                            {
                                int barInterval = (int)dataStore.HandleFeedCommand(EventKind.TickInternal, 107, this, null);
                                // The bars go only to intraday stores, using the same 3600-second
                                // bound as ProcessTickDataMessageServer: a store at 60 gets them
                                // through code 105, and one at 86400 does not.
                                if (barInterval <= 3600)
                                {
                                    dataStore.HandleFeedCommand(EventKind.TickInternal, 105, obj1, newIntervals);
                                }
                            }
                        }
                    }
                    break;
                }
            case EventKind.Dispose:
                // Dispose is called directly here; Shutdown reaches it through ProcessShutdown,
                // which adds log lines.
                this.Dispose();
                break;
            case EventKind.WatchlistChanged:
                ProcessTickData_ClosedDataChannel(command, obj1, obj2);
                break;
            case EventKind.GetPluginDbList:
                toReturn = ProcessGetPluginDbList();
                break;
            case EventKind.MivaroAmiChannelNotificationSubscription:
                {
                    IWatchlistHost subscriber;
                    // The subscriber arrives in obj2; a null or a non-IWatchlistHost argument is
                    // ignored.
                    subscriber = obj2 as IWatchlistHost;
                    if (subscriber == null)
                        break;
                    lock (this)
                    {
                        bool bFound = false;
                        // Duplicates are found by reference, so adding the same host twice leaves
                        // one entry and it is notified once per change.
                        foreach (IWatchlistHost subscriberCurrent in m_arrayNotificationSubscribers)
                        {
                            if (subscriberCurrent == subscriber)
                            {
                                bFound = true;
                                break;
                            }
                        }

                        if (bFound == false)
                            m_arrayNotificationSubscribers.Add(subscriber);
                    }
                }
                break;
            // These kinds are accepted without any action.
            case EventKind.AddTickWatch:
            case EventKind.DeleteTickWatch:
            case EventKind.Control:
                break;
        }
    }

    Logger.WriteMessage(LogLevel.Info, "DataRepositoryMethod() done");
    return toReturn;
}

/// <summary>
/// Required by the pipe server's delegate signatures; the pipe thread reads and writes the pipe
/// directly, so these overloads only throw.
/// </summary>
private void ServerConnectionHandler(uint client, byte[] msg, object obj)
{
    // This shouldn't happen now.
    throw new Exception("jalvotro_mfd: ServerConnectionHandler() should not be called");
}

private void ServerConnectionHandler(uint client, int msg, object obj)
{
    // This shouldn't happen now.
    throw new Exception("jalvotro_mfd: ServerConnectionHandler() should not be called");
}

private void ServerConnectionHandler(uint client, object msg)
{
    // This shouldn't happen now.
    throw new Exception("jalvotro_mfd: ServerConnectionHandler() should not be called");
}

/// <summary>
/// Pipe loop: waits for a client, reads one message and dispatches it. After a successful
/// NewDataChannel or ExchangeList reply the client stays attached for another read, while most
/// other kinds disconnect first.
/// </summary>
private void DataChannelProcThread()
{
    Logger.WriteMessage(LogLevel.Info, "ChannelProcThread() start");
    // The heartbeat time is reset when the thread starts.
    m_dtLastHb = DateTime.Now;

    while (true)
    {
        try
        {
            FeedRecord nextPacket = null;
            byte[] arrayRecv = null;
            uint iRecv = 0;

            // Disposal is noticed only here, between passes; a read blocked for up to 30 seconds
            // can outlast Dispose's wait of about 4 seconds.
            if (m_bDisposed)
            {
                Logger.WriteMessage(LogLevel.Info, "DataChannelProcThread: dispose state {0}", m_dataChannelState);
                break;
            }

            if (DataLinkState.Connected != m_dataChannelState)
            {
                // A nonzero result counts as no client: the thread logs it, sleeps one second and
                // waits again; zero marks the link Connected.
                uint error = m_ConnectionPool.WaitForConnectionDefault();
                if (error != 0)
                {
                    Logger.WriteMessage(LogLevel.Warning, "DataChannelProcThread: not connected, m_connectionPool.DataConnectionPool_Idle_Wait: {0}", error);
                    Thread.Sleep(1000);
                    m_dataChannelState = DataLinkState.Disconnected;
                    continue;
                }
                else
                    m_dataChannelState = DataLinkState.Connected;
            }

            // The read times out after 30000 ms; a null buffer or a nonzero status drops the
            // client, and the next pass waits for a new one.
            arrayRecv = m_ConnectionPool.ReadMessageWithTimeout(30000, out iRecv);
            if (arrayRecv == null || iRecv != 0)
            {
                Logger.WriteMessage(LogLevel.Warning, "DataChannelProcThread: m_connectionPool.DataConnectionPool_Get() arrayRecv=null OR iRecv={0}", iRecv);
                m_ConnectionPool.Disconnect();
                m_dataChannelState = DataLinkState.Disconnected;
                continue;
            }

            // Deserialize failures land in the catch below, which disconnects and carries on.
            nextPacket = FeedRecord.Deserialize(arrayRecv);
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130572130), nextPacket.GetKind().ToString(), m_ConnectionPool);

            switch (nextPacket.GetKind())
            {
                case MessageType.CloseDataChannel:
                    // The disconnect comes before the store cleanup, which runs on a pool thread
                    // through ProcessCloseDataChannelServer.
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessCloseDataChannelServer(nextPacket);
                    break;
                case MessageType.NewDataChannel:
                    // The user's database path and the path sent by the plug-in are compared
                    // without regard to case; either one ending in the string-table suffix loses
                    // its last character first, so a trailing suffix on one side alone does not
                    // cause a mismatch.
                    string dbPath = AccountProvider.GetTokenB();

                    string pathFromMsg = nextPacket.GetSymbol();
                    if (pathFromMsg != null && pathFromMsg.EndsWith(StringTable.LookupString(130552334)))
                        pathFromMsg = pathFromMsg.Substring(0, pathFromMsg.Length - 1);
                    if (dbPath != null && dbPath.EndsWith(StringTable.LookupString(130552334)))
                        dbPath = dbPath.Substring(0, dbPath.Length - 1);

                    // A user with no database path of its own accepts any plug-in; its store then
                    // runs the charting program in the background for the plug-in's database.
                    if (!string.IsNullOrEmpty(dbPath) && string.Compare(dbPath, pathFromMsg, true) != 0)
                    {
                        // The dialog is shown only once per instance; later mismatches only
                        // disconnect.
                        if (m_bShownDBMismatchMessage == false)
                        {
                            MessageBox.Show("Database paths in use by plugin and current user do not match!\r\n\r\nPlugin using:\r\n" + pathFromMsg, "Database Path Mismatch");
                            m_bShownDBMismatchMessage = true;
                        }
                        m_ConnectionPool.Disconnect();
                    }
                    else
                    {
                        // On a match, a store is set up and its acknowledgement is written back
                        // with a 10-second timeout; a short write or a nonzero status counts as a
                        // closed channel, so the state goes to Disconnected and store removal is
                        // queued.
                        FeedRecord nextResponsePacket = ProcessNewDataChannelMessageServer(nextPacket);
                        byte[] arrayToSend = FeedRecord.Serialize(nextResponsePacket);
                        uint iSend = m_ConnectionPool.WriteMessageWithTimeout(arrayToSend, 10000, out iRecv);

                        if (iSend != arrayToSend.Length || iRecv != 0)
                        {
                            Logger.WriteMessage(LogLevel.Warning, "DataChannelProcThread: m_connectionPool.DataConnectionPool_Put_Back() iSend != arrayToSend.Length OR iRecv={0}", iRecv);
                            m_dataChannelState = DataLinkState.Disconnected;
                            ProcessCloseDataChannelServer(nextPacket);
                        }
                    }
                    break;
                case MessageType.ExchangeList:
                    // ExchangeList is answered on the same connection with the same write check,
                    // and the client stays attached when the write succeeds.
                    FeedRecord nextResponsePacket1 = ProcessExchangeListRequestServer(nextPacket);
                    byte[] arrayToSend1 = FeedRecord.Serialize(nextResponsePacket1);
                    uint iSend1 = m_ConnectionPool.WriteMessageWithTimeout(arrayToSend1, 10000, out iRecv);

                    if (iSend1 != arrayToSend1.Length || iRecv != 0)
                    {
                        Logger.WriteMessage(LogLevel.Warning, "DataChannelProcThread: m_connectionPool.DataConnectionPool_Put_Back() iSend != arrayToSend.Length OR iRecv={0}", iRecv);
                        m_dataChannelState = DataLinkState.Disconnected;
                        ProcessCloseDataChannelServer(nextPacket);
                    }
                    break;
                case MessageType.TickHistory:
                    // The plug-in must reconnect for its next message; the history work itself is
                    // queued so this thread can go back to waiting.
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessTickHistoryRequestServer(nextPacket);
                    break;
                case MessageType.NewTick:
                    // The tick is added on this thread after the client has been released.
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessNewTickMessageServer(nextPacket);
                    break;
                case MessageType.DeleteTick:
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessDeleteIntervalTickMessageServer(nextPacket);
                    break;
                // Only the client is dropped; no store changes.
                case MessageType.DisconnectControlChannel:
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    break;
                case MessageType.BackFill:
                    // The client is dropped before the backfill is queued to the pool.
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessBackFillMessageServer(nextPacket);
                    break;
                case MessageType.PeriodicityUpdate:
                    // For periodicity, path-map and current-price messages, the client is dropped
                    // first and the work then runs synchronously on this thread.
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessPeriodicityUpdateMessage(nextPacket);
                    break;
                case MessageType.DBPathExchangeMap:
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessDBPathExchangeMapUpdateMessage(nextPacket);
                    break;
                case MessageType.UpdateCurrentPrices:
                    m_ConnectionPool.Disconnect();
                    m_dataChannelState = DataLinkState.Disconnected;
                    ProcessUpdateCurrentPricesUpdateMessage(nextPacket);
                    break;
            }
        }
        catch (System.Exception e)
        {
            // Any exception inside a pass drops the client and the loop continues; only disposal
            // ends the loop.
            Logger.WriteMessage(LogLevel.Warning, "DataChannelProcThread: Exception: {0}; {1}", e.Message, e.StackTrace);
            m_ConnectionPool.Disconnect();
            m_dataChannelState = DataLinkState.Disconnected;
        }
    }
    // Clearing the handle tells Dispose that the thread has finished.
    m_ChannelProcThread = null;
    Logger.WriteMessage(LogLevel.Info, "DataChannelProcThread() done");
}

private void StartNorthStarProc(object state)
{
    // The 9-second delay gives plug-ins time to connect; if any store has become active since
    // then, nothing is launched.
    Thread.Sleep(9000);
    if (m_iActivePlugins <= 0)
    {
        string sMarketDataPath = AccountProvider.GetTokenB();

        string s2 = AccountProvider.GetStringE();
        // The program is launched only when neither AccountProvider path (GetTokenB, GetStringE)
        // names an existing directory.
        if (!Directory.Exists(sMarketDataPath) && !Directory.Exists(s2))
        {
            // The directory argument comes from GetTokenC; if that directory is missing, a path
            // under the install directory built from three string-table segments is used, and the
            // method returns if that is missing too.
            string sNorthStarDirectory = AccountProvider.GetTokenC();
            if (!Directory.Exists(sNorthStarDirectory))
            {
                sNorthStarDirectory = IntegrityChecker.GetInstallDirectory();
                sNorthStarDirectory = Path.Combine(sNorthStarDirectory, StringTable.LookupString(130633929));
                sNorthStarDirectory = Path.Combine(sNorthStarDirectory, StringTable.LookupString(130624841));
                sNorthStarDirectory = Path.Combine(sNorthStarDirectory, StringTable.LookupString(130626795));
            }

            if (!Directory.Exists(sNorthStarDirectory))
                return;

            string sNorthStarFolderPath = AccountProvider.GetTokenD();
            // The executable path must name an existing file; otherwise the installed program's
            // executable is tried, and nothing is started if that also fails.
            if (string.IsNullOrEmpty(sNorthStarFolderPath) || !File.Exists(sNorthStarFolderPath))
            {
                sNorthStarFolderPath = ProcessLauncher.FindInstallPath();
                if (string.IsNullOrEmpty(sNorthStarFolderPath) || !File.Exists(sNorthStarFolderPath))
                    return;
            }

            string fileName = sNorthStarFolderPath;
            // The directory is passed in quotes so spaces survive, followed by /plugin:off.
            string args = " \"" + sNorthStarDirectory + "\"" + " /plugin:off";
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, args);
            // With UseShellExecute off, the file is started directly as an executable.
            startInfo.UseShellExecute = false;
            Process.Start(startInfo);
        }
    }
}

#region implementation of feed messages
/// <summary>
/// Builds a watch key from the trimmed name and symbol in the settings and asks the main form to
/// add it, then to reload its configuration.
/// </summary>
private void ProcessNewTickMessageServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    ItemKey addTick = new ItemKey(string.Empty, protocolMessage.GetSettings().GetName().Trim(), protocolMessage.GetSettings().GetSymbol().Trim());
    addTick.SetActive(true);
    // A default of 60 is used when no store matches; otherwise the interval comes from the matched
    // store's code-107 query.
    int iNewInterval = 60;
    TickFeedClient dataStore = null;
    // A store matches when its code-103 path occurs in the message symbol at an index above 0; for
    // path "db1", "C:\db1" matches at index 3, while a symbol that starts with "db1" gives index 0
    // and does not match.
    foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
    {
        string dataStorePath = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
        if (protocolMessage.GetSymbol().IndexOf(dataStorePath) > 0)
        {
            dataStore = dataStoreCurrent;
            break;
        }
    }
    if (dataStore != null)
        iNewInterval = (int) dataStore.HandleFeedCommand(EventKind.TickInternal, 107, this, null);

    object[] versionNewTick2Params = new object[3];
    versionNewTick2Params[0] = addTick;
    // The interval is passed as uint inside a three-slot array whose last slot is null.
    versionNewTick2Params[1] = (uint) iNewInterval;
    versionNewTick2Params[2] = null;
    EventRouter.CallMainForm(EventKind.AddTickWatch, -1, this, versionNewTick2Params);
    EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);

    Logger.WriteMessage(LogLevel.Info, "ProcessNewDataChannelMessageServer() done");
}
/// <summary>
/// Removes a watch through the main form, then sends ConfigChange straight to the running stores,
/// which also refreshes the active-store count.
/// </summary>
private void ProcessDeleteIntervalTickMessageServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    ItemKey deleteTick = new ItemKey(string.Empty, protocolMessage.GetSettings().GetName().Trim(), protocolMessage.GetSettings().GetSymbol().Trim());
    deleteTick.SetActive(true);

    EventRouter.CallMainForm(EventKind.DeleteTickWatch, -1, this, deleteTick);
    ProcessTickData_ClosedDataChannel(EventKind.ConfigChange, this, null);

    Logger.WriteMessage(LogLevel.Info, "ProcessDeleteIntervalTickMessageServer() done");
}
private void ProcessTickHistoryRequestServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130568583));
    // History loading is queued so the pipe thread is not held up while the main form fetches
    // bars.
    ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessTickDataMessageServer), protocolMessage);
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130568583));
}
/// <summary>
/// Chooses the history kind from the settings token, read as a periodicity in seconds: 300 goes to
/// intraday, 86400 to end-of-day, and 7200 is only logged.
/// </summary>
private void ProcessTickDataMessageServer(object obj)
{
    FeedRecord protocolMessage = obj as FeedRecord;
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    if (protocolMessage == null)
    {
        Logger.WriteMessage(LogLevel.Error, "ProcessTickDataMessageServer: protocolMessage==null");
    }
    else if (protocolMessage.GetSettings().GetToken() <= 3600)                  // intraday periodicity - in seconds
    {
        IntradayBackfillServer(protocolMessage);
    }
    else if (protocolMessage.GetSettings().GetToken() == 86400)                         // EOD periodicity - in seconds
    {
        EndofdayBackfillServer(protocolMessage);
    }
    else
    {
        Logger.WriteMessage(LogLevel.Warning, "ProcessTickDataMessageServer: unsupported periodicity: {0}", protocolMessage.GetSettings().GetToken());
    }

    Logger.WriteMessage(LogLevel.Info, "ProcessTickDataMessageServer() done");
}

/// <summary>
/// Get intraday data and processes it
/// </summary>
/// <param name="protocolMessage">FeedRecord</param>
private void IntradayBackfillServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    try
    {
        // A null name stays null through the trim; an empty result after sanitizing is only
        // logged, and the request still goes ahead.
        string symbol = protocolMessage.GetSettings().GetName();
        if (symbol != null)
            symbol = symbol.Trim();
        symbol = PathSanitizer.ReplaceInvalidChars(symbol);
        if (string.IsNullOrEmpty(symbol))
        {
            Logger.WriteMessage(LogLevel.Error, "IntradayBackfillServer: ticker resolves to null or empty");
        }

        object[] objs = new object[4];
        // The end time is built from the settings' date parts; out-of-range parts make DateTime
        // throw, and the catch below logs the exception.
        DateTime enddate = new DateTime((int)protocolMessage.GetSettings().GetYear(), (int)protocolMessage.GetSettings().GetMonth(), (int)protocolMessage.GetSettings().GetDay(), (int)protocolMessage.GetSettings().GetHour(), (int)protocolMessage.GetSettings().GetMinute(), (int)protocolMessage.GetSettings().GetSecond(), (int)protocolMessage.GetSettings().GetMillisecond());
        objs[0] = protocolMessage.GetSettings().GetSymbol();
        objs[1] = protocolMessage.GetSettings().GetName();
        objs[2] = enddate;
        // Argument order for GetHistory: settings symbol, name, end time, periodicity token.
        objs[3] = protocolMessage.GetSettings().GetToken();

        object result = EventRouter.CallMainForm(EventKind.GetHistory, -1, this, objs);
        List<HistoryRecord> intervals = result as List<HistoryRecord>;

        // A missing or wrong-typed result becomes an empty list, so a matching store still gets a
        // code-105 call, with no bars.
        if (intervals == null)
            intervals = new List<HistoryRecord>();

        if (string.IsNullOrEmpty(protocolMessage.GetSymbol()))
        {
            Logger.WriteMessage(LogLevel.Error, "IntradayBackfillServer: protocolMessage.SpecificDestinationPath==null");
        }
        else
        {
            // Only the first store whose path occurs in the message symbol past index 0 receives
            // the bars.
            lock (this)
            {
                foreach (TickFeedClient dataStore in m_arrayDataStores)
                {
                    string dataStorePath = dataStore.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                    if (protocolMessage.GetSymbol().IndexOf(dataStorePath) > 0)
                    {
                        dataStore.HandleFeedCommand(EventKind.TickInternal, 105, this, intervals);
                        break;
                    }
                }
            }
        }
    }
    catch (System.Exception e)
    {
        Logger.WriteMessage(LogLevel.Error, "IntradayBackfillServer: Exception");
        Logger.LogExceptionWithMessage("IntradayBackfillServer ", e);
    }

    Logger.WriteMessage(LogLevel.Info, "IntradayBackfillServer() done");
}

/// <summary>
/// Finds the store for the message, takes its database path and asks the main form for end-of-day
/// history up to the given time; this path gives no bars to the store.
/// </summary>
private void EndofdayBackfillServer(FeedRecord protocolMessage)
{
    string pathFromMessage = null;
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130568716), m_dataChannelState, m_ConnectionPool);

    try
    {
        DateTime enddate = new DateTime((int)protocolMessage.GetSettings().GetYear(), (int)protocolMessage.GetSettings().GetMonth(), (int)protocolMessage.GetSettings().GetDay(), (int)protocolMessage.GetSettings().GetHour(), (int)protocolMessage.GetSettings().GetMinute(), (int)protocolMessage.GetSettings().GetSecond(), (int)protocolMessage.GetSettings().GetMillisecond());

        lock (this)
        {
            foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
            {
                string dataStoreCurrentPath = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                if (protocolMessage.GetSymbol().IndexOf(dataStoreCurrentPath) > 0)
                {
                    // The path used for end-of-day history comes from GetDBPath, not from the
                    // code-103 value used to match the store.
                    object dataStoreInternalPath = dataStoreCurrent.HandleFeedCommand(EventKind.GetDBPath, -1, this, null);
                    pathFromMessage = dataStoreInternalPath as string;
                    break;
                }
            }
        }

        if (pathFromMessage == null)
        {
            Logger.WriteMessage(LogLevel.Error, "EndofdayBackfillServer: Could not find the corresponding data store object!");
        }
        else
        {
            string exchange = protocolMessage.GetSettings().GetName();
            // A blank exchange, or one equal without regard to case to any of three string-table
            // entries, is sent as null.
            if (exchange == null || exchange.Length == 0 || string.Compare(exchange, StringTable.LookupString(130569189), true) == 0 || string.Compare(exchange, StringTable.LookupString(130643996), true) == 0 || string.Compare(exchange, StringTable.LookupString(130569196), true) == 0)
            {
                exchange = null;
            }

            object[] objs = new object[3];
            objs[0] = pathFromMessage;
            objs[1] = enddate;
            objs[2] = exchange;
            EventRouter.CallMainForm(EventKind.GetEODHistory, -1, this, objs);
        }
    }
    catch (System.Exception e)
    {
        Logger.LogExceptionWithMessage(StringTable.LookupString(130569104), e);
    }

    Logger.WriteMessage(LogLevel.Info, "EndofdayBackfillServer() done");
}

private void ProcessBackFillMessageServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569131));
    // Backfill runs on a pool thread, because the main form call below waits for its result.
    ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessBackFillMessageServerAsyncDataPatch), protocolMessage);
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569131));
}

private void ProcessBackFillMessageServerAsyncDataPatch(object state)
{
    FeedRecord protocolMessage = state as FeedRecord;
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    // Periodicities under 60 seconds are refused; at 60 or more the main form gets a Backfill
    // request.
    if (protocolMessage.GetSettings().GetToken() < 60)
    {
        Logger.WriteMessage(LogLevel.Warning, "ProcessBackFillMessageServerAsyncDataPatch: Periodicity < 60; Periodicity: {0}", protocolMessage.GetSettings().GetToken());
    }
    else
    {
        ItemKey interval = new ItemKey(string.Empty, protocolMessage.GetSettings().GetName(), protocolMessage.GetSettings().GetSymbol());
        object[] newConfigParams = new object[3];
        newConfigParams[0] = interval;
        newConfigParams[1] = protocolMessage.GetSettings().GetToken();
        newConfigParams[2] = null;
        // The settings day is passed as the second argument of the main-form call, and the key and
        // periodicity go in the array.
        object response = EventRouter.CallMainForm(EventKind.Backfill, (int) protocolMessage.GetSettings().GetDay(), this, newConfigParams);
        List<HistoryRecord> intervals = response as List<HistoryRecord>;
        lock (this)
        {
            foreach (TickFeedClient dataStore in m_arrayDataStores)
            {
                string dataStorePath = dataStore.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                if (protocolMessage.GetSymbol().IndexOf(dataStorePath) > 0)
                {
                    // A null result is handed to the matching store as it stands.
                    dataStore.HandleFeedCommand(EventKind.TickInternal, 105, this, intervals);
                    break;
                }
            }
        }
    }

    Logger.WriteMessage(LogLevel.Info, "ProcessBackFillMessageServerAsyncDataPatch() done");
}

/// <summary>
/// Returns null when the symbol equals a string-table entry without regard to case; otherwise it
/// sets up a store for the symbol and saves the symbol through AccountProvider.SaveTokenC.
/// </summary>
private FeedRecord ProcessNewDataChannelMessageServer(FeedRecord protocolMessage)
{
    FeedRecord response;
    if (string.Compare(protocolMessage.GetSymbol(), StringTable.LookupString(130569483), true) == 0)
    {
        response = null;
    }
    else
    {
        response = ProcessNewIntervalTickMessageServer(protocolMessage);
        AccountProvider.SaveTokenC(protocolMessage.GetSymbol());
    }
    return response;
}

/// <summary>
/// Sends the message's periodicity token to the matching store through code 106; if no store
/// matches, nothing happens.
/// </summary>
private void ProcessPeriodicityUpdateMessage(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    TickFeedClient dataStore = null;
    try
    {
        lock (this)
        {
            foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
            {
                string dataStorePath = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                if (protocolMessage.GetSymbol().IndexOf(dataStorePath) > 0)
                {
                    dataStore = dataStoreCurrent;
                    break;
                }
            }
        }

        if (dataStore != null)
            dataStore.HandleFeedCommand(EventKind.TickInternal, 106, this, protocolMessage.GetSettings().GetToken());
    }
    catch (System.Exception e)
    {
        Logger.LogExceptionWithMessage(StringTable.LookupString(130569738), e);
    }

    Logger.WriteMessage(LogLevel.Info, "ProcessPeriodicityUpdateMessage() done");
}

private FeedRecord ProcessExchangeListRequestServer(FeedRecord protocolMessage)
{
    FeedRecord response = null;
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    try
    {
        // Feed names are joined with a string-table separator and the list stops before reaching
        // 256 characters: with 100-character names and a separator of length s, the third name
        // would make 300+2s, so the list goes back to the first two.
        List<string> dataStoreNames = ExchangeRegistry.GetFeedNames();

        string exchList = string.Empty;
        if (dataStoreNames != null && dataStoreNames.Count > 0)
        {
            foreach (string nameCurrent in dataStoreNames)
            {
                string tempExchList = exchList;
                if (exchList.Length > 0)
                {
                    exchList = exchList + StringTable.LookupString(130629322) + nameCurrent;
                }
                else
                {
                    exchList = nameCurrent;
                }
                // A first name of 256 or more characters leaves the list empty, because the saved
                // value was still empty.
                if (exchList.Length >= 256)
                {
                    exchList = tempExchList;
                    break;
                }
            }
        }

        response = new FeedRecord();
        response.SetKind(MessageType.Acknowledge);
        response.SetSettings(new HistoryRecord());
        response.GetSettings().SetName(StringTable.LookupString(130569196));
        response.SetSymbol(exchList);
    }
    catch (System.Exception e)
    {
        // On failure the plug-in gets a NewDataChannelFailure reply whose symbol holds at most 255
        // characters of the exception message.
        Logger.WriteMessage(LogLevel.Error, "ProcessExchangeListRequestServer() Exception occurred while constructing exchange list, returned to caller");
        Logger.LogException(e);
        response = new FeedRecord();
        response.SetKind(MessageType.NewDataChannelFailure);

        if (e.Message.Length >= 256)
            response.SetSymbol(e.Message.Substring(0, 255));
        else
            response.SetSymbol(e.Message.ToString());

        response.SetSettings(new HistoryRecord());
        response.GetSettings().SetName(StringTable.LookupString(130569196));
    }

    Logger.WriteMessage(LogLevel.Info, "ProcessExchangeListRequestServer() done.");
    return response;
}

/// <summary>
/// Saves a map from the database path in the message symbol to the value in the settings symbol;
/// ProcessNewIntervalTickMessageServer reads it back for its reply.
/// </summary>
private void ProcessDBPathExchangeMapUpdateMessage(FeedRecord protocolMessage1)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);
    Logger.WriteMessage(LogLevel.Info, "AddDataStore: {0} - {1}", protocolMessage1.GetSymbol(), protocolMessage1.GetSettings().GetSymbol());

    try
    {
        ConfigStore.SetValue(protocolMessage1.GetSymbol(), protocolMessage1.GetSettings().GetSymbol());
    }
    catch (System.Exception e)
    {
        Logger.LogExceptionWithMessage("AddDataStore {0} ", e);
    }

    Logger.WriteMessage(LogLevel.Info, "ProcessDBPathExchangeMapUpdateMessage() done");
}


/// <summary>
/// Finds the store for the message and asks the main form, asynchronously and without a callback,
/// to refresh current prices for that store's database path.
/// </summary>
private void ProcessUpdateCurrentPricesUpdateMessage(FeedRecord message1)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);
    Logger.WriteMessage(LogLevel.Info, "AddDataStore: {0} - {1}", message1.GetSymbol(), message1.GetSettings().GetSymbol());

    TickFeedClient dataStore = null;
    lock (this)
    {
        foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
        {
            string dataStorePath = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
            if (message1.GetSymbol().IndexOf(dataStorePath) > 0)
            {
                dataStore = dataStoreCurrent;
                break;
            }
        }
    }

    // With no matching store, or a non-string database path, only a warning is logged.
    if (dataStore == null)
    {
        Logger.WriteMessage(LogLevel.Warning, "ProcessUpdateCurrentPricesUpdateMessage: No corresponding data store found -- cannot update current prices!", message1.GetSymbol());
        return;
    }

    object dataStorePathObj = dataStore.HandleFeedCommand(EventKind.GetDBPath, -1, this, null);
    string dataStorePath1 = dataStorePathObj as string;
    if (dataStorePath1 == null)
    {
        Logger.WriteMessage(LogLevel.Warning, "ProcessUpdateCurrentPricesUpdateMessage: Corresponding data store retrieved but invalid DBPath returned!  Cannot update current prices.", message1.GetSymbol());
        return;
    }

    EventRouter.BeginCallMainForm(null, null, EventKind.GetCurrent, -1, this, dataStorePath1);
    Logger.WriteMessage(LogLevel.Info, "ProcessUpdateCurrentPricesUpdateMessage() done");
}


private void ProcessCloseDataChannelServer(FeedRecord protocolMessage)
{
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569688));
    // Queued so that the store lookup and its shutdown do not block the pipe thread.
    ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessCloseDataChannelServerAsync), protocolMessage);
    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569688));
}
private void ProcessCloseDataChannelServerAsync(object protocolMessage)
{
    FeedRecord message1 = protocolMessage as FeedRecord;
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    TickFeedClient dataStoreSelected = null;
    try
    {
        lock (this)
        {
            foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
            {
                string dataStorePath = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                if (message1.GetSymbol().IndexOf(dataStorePath) > 0)
                {
                    dataStoreSelected = dataStoreCurrent;
                    break;
                }
            }
            // Remove is called even when no store matched; with a null argument it finds nothing
            // and the list stays the same.
            m_arrayDataStores.Remove(dataStoreSelected);
        }

        // The matched store gets the code-102 call after the lock is released, so the lock is not
        // held during that call.
        if (dataStoreSelected != null)
            dataStoreSelected.HandleFeedCommand(EventKind.TickInternal, 102, this, null);
    }
    catch (System.Exception e)
    {
        Logger.LogExceptionWithMessage("ProcessCloseDataChannelServerAsync {0} ", e);
    }

    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569584));
}


#region GetPluginDbList calls
/// <summary>
/// Returns the non-empty database paths of stores whose link state is not Disconnected, for the
/// host's GetPluginDbList command.
/// </summary>
private List<string> ProcessGetPluginDbList()
{
    List<string> retval = new List<string>();
    Logger.WriteMessage(LogLevel.Info, "ProcessTickData_ClosedDataChannel() start");

    foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
    {
        DataLinkState connectionState = (DataLinkState)dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 104, this, null);
        if (connectionState != DataLinkState.Disconnected)
        {
            string dataStorePath = dataStoreCurrent.HandleFeedCommand(EventKind.GetDBPath, -1, this, null) as string;
            if (!string.IsNullOrEmpty(dataStorePath))
            {
                retval.Add(dataStorePath);
            }
        }
    }

    return retval;
}

#endregion
private void ProcessShutdown()
{
    Logger.WriteMessage(LogLevel.Info, "ProcessShutdown() start");
    Dispose();
    Logger.WriteMessage(LogLevel.Info, "ProcessShutdown() done");
}

#endregion
#region Implementation of IDisposable
/// <summary>
/// Runs at most once: it closes and disposes the pipe, sends Shutdown to every store and ignores
/// their errors.
/// </summary>
public void Dispose()
{
    Logger.WriteMessage(LogLevel.Info, "Dispose() start");
    if (m_bDisposed)
        return;
    m_bDisposed = true;

    try { m_ConnectionPool.Disconnect(); }
    catch { }

    try { m_ConnectionPool.Dispose(); }
    catch { }

    foreach (TickFeedClient dataStore in m_arrayDataStores)
    {
        try { dataStore.HandleFeedCommand(EventKind.Shutdown, -1, this, null); }
        catch { }
    }
    // Waits for the pipe thread to clear its handle, sleeping one second a pass with i from 0 to
    // 3, so at most about 4 seconds.
    for (int i=0;; ++i)
    {
        if (m_ChannelProcThread == null)
            break;
        Logger.WriteMessage(LogLevel.Info, "Wait for connection pool proc to end...");
        Thread.Sleep(1000);
        if (i >= 3)
            break;
    }

    Logger.WriteMessage(LogLevel.Info, "Dispose() done");
}
#endregion

// locates a data store (if exists) or creates a new one
private FeedRecord ProcessNewIntervalTickMessageServer(FeedRecord currentPacket)
{
    Logger.WriteMessage(LogLevel.Info, "Protocol: {0}; {1} ", m_dataChannelState, m_ConnectionPool);

    FeedRecord response1 = null;
    TickFeedClient dataStoreSelected = null;
    string newsq = null;

    try
    {
        lock (this)
        {
            // The first Disconnected store is reused: its code-103 value becomes the reply's id,
            // code 101 is sent to it and it gets the new database path.
            foreach (TickFeedClient dataStoreCurrent in m_arrayDataStores)
            {
                DataLinkState connectionState = (DataLinkState) dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 104, this, null);
                if (connectionState == DataLinkState.Disconnected)
                {
                    dataStoreSelected = dataStoreCurrent;
                    newsq = dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 103, this, null) as string;
                    dataStoreCurrent.HandleFeedCommand(EventKind.TickInternal, 101, this, null);
                    dataStoreCurrent.HandleFeedCommand(EventKind.SetDBPath, -1, this, currentPacket.GetSymbol());
                    break;
                }
            }
        }

        // With no free store, a DataUploader is made with a string-table prefix plus a new GUID as
        // its id and is added to the list.
        if (dataStoreSelected == null)                  // not found, so create one
        {
            string id = Guid.NewGuid().ToString();
            id = StringTable.LookupString(130569920) + id;
            newsq = id;
            dataStoreSelected = new DataUploader(id);
            dataStoreSelected.HandleFeedCommand(EventKind.SetDBPath, -1, this, currentPacket.GetSymbol());

            m_arrayDataStores.Add(dataStoreSelected);
        }

        // A positive periodicity token is passed to the store through code 106; zero leaves the
        // store's setting as it was.
        if (currentPacket.GetSettings().GetToken() > 0)
            dataStoreSelected.HandleFeedCommand(EventKind.TickInternal, 106, this, currentPacket.GetSettings().GetToken());

        // A non-empty settings symbol is stored against the database path, and the read below then
        // returns the value last stored for that path, even when this message has none.
        if (currentPacket.GetSettings().GetSymbol() != null && currentPacket.GetSettings().GetSymbol().Length > 0)
        {
            ConfigStore.SetValue(currentPacket.GetSymbol(), currentPacket.GetSettings().GetSymbol());
        }

        string exch = ConfigStore.GetValue(currentPacket.GetSymbol());

        response1 = new FeedRecord();
        response1.SetKind(MessageType.Acknowledge);
        response1.SetSettings(new HistoryRecord());
        response1.GetSettings().SetName(StringTable.LookupString(130569196));
        // The reply's symbol is a string-table prefix plus the store id, and its settings symbol
        // carries the stored map value when there is one.
        response1.SetSymbol(StringTable.LookupString(130556406) + newsq);
        if (exch != null)
            response1.GetSettings().SetSymbol(exch);
    }
    catch (System.Exception e)
    {
        Logger.WriteMessage(LogLevel.Error, "ProcessNewIntervalTickMessageServer: ");
        Logger.LogExceptionWithMessage(StringTable.LookupString(130569881), e);

        // On failure the reply is a NewDataChannelFailure whose symbol holds at most 255
        // characters of the exception message.
        response1 = new FeedRecord();
        response1.SetKind(MessageType.NewDataChannelFailure);

        if (e.Message.Length >= 256)
            response1.SetSymbol(e.Message.Substring(0, 255));
        else
            response1.SetSymbol(e.Message.ToString());

        response1.SetSettings(new HistoryRecord());
        response1.GetSettings().SetName(StringTable.LookupString(130569196));
    }

    Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130569899), currentPacket.GetSymbol());
    return response1;
}

/// <summary>
/// Sends the active-store count to every subscriber; with no subscribers it returns at once.
/// </summary>
private void TriggerDataStoreNotification(int iBarInterval)
{
    if (m_arrayNotificationSubscribers == null || m_arrayNotificationSubscribers.Count == 0)
        return;

    foreach (IWatchlistHost subscriber in m_arrayNotificationSubscribers)
    {
        subscriber.HandleFeedCommand(EventKind.MivaroAmiChannelNotification, -1, this, iBarInterval);
    }
}

/// <summary>
/// Forwards the command to each store not Disconnected, then sets m_iActivePlugins to the number
/// reached; if 2 stores run and the last count was 1, the field becomes 2 and subscribers receive
/// 2.
/// </summary>
private object ProcessTickData_ClosedDataChannel(EventKind command, object bar, object barBox)
{
    object returnValue = null;

    Logger.WriteMessage(LogLevel.Info, "ProcessTickData_ClosedDataChannel() start");
    int runningDataStoreCount = 0;
    foreach (TickFeedClient dataStore in m_arrayDataStores)
    {
        // The state query gets the same two arguments as the command that follows.
        DataLinkState connectionState = (DataLinkState) dataStore.HandleFeedCommand(EventKind.TickInternal, 104, bar, barBox);
        if (connectionState != DataLinkState.Disconnected)
        {
            dataStore.HandleFeedCommand(command, -1, bar, barBox);
            ++runningDataStoreCount;
        }
    }
    // Subscribers hear only about changes, so repeated commands with the same running set send no
    // notice.
    if (runningDataStoreCount != m_iActivePlugins)
    {
        m_iActivePlugins = runningDataStoreCount;
        TriggerDataStoreNotification(m_iActivePlugins);
    }
    Logger.WriteMessage(LogLevel.Info, "ProcessTickData_ClosedDataChannel() done");

    return returnValue;
}
#endregion
}
