using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

/// <summary>
/// MarketWatch handles the back fill and realtime update writing
/// </summary>
sealed internal class RecordWriter : DataProviderBase
{
    // =====================================================================
    /// <summary>
    /// thread object for the Market Watch process
    /// </summary>
    private ThreadHost workerThread;

    /// <summary>
    /// signal used for tick writing to the file system
    /// </summary>
    ManualResetEvent tickSignal = new ManualResetEvent(false);

    /// <summary>
    /// the state of the object, uninitialized, running, or shutting down
    /// </summary>
    private ServerState state;

    /// <summary>
    /// hold a stack of the data we need for writing the Realtime ticks
    /// </summary>
    private List<List<TradeSignal>> pendingTicks = new List<List<TradeSignal>>();

    /// <summary>
    /// handle all of the connections - write to the database
    /// </summary>
    private ServerConnection connection;

    /// <summary>
    /// option passed on when converting the incoming ticks
    /// </summary>
    private bool conversionFlag = false;

    // =====================================================================
    /// <summary>
    /// initialize the MarkeWatch class, used to gather market watch data
    /// </summary>
    internal RecordWriter()
    {
        string wMode = AccountProvider.GetStringH();

        bool wInit = AccountProvider.GetFlagQ();
        conversionFlag = AccountProvider.GetFlagB();

        // With GetFlagQ false the writer never starts here. It starts at once only when the mode
        // string equals "Automatic" in any case; otherwise it waits for a StartTake command.
        if (wInit == false)
        {
            return;
        }

        if (string.Compare(wMode, "Automatic", true) == 0)
        {
            SetRunning(true);
        }
    }

    // =====================================================================
    /// <summary>
    /// get the output options for the real time ticks for the Market Watch
    /// </summary>
    /// <param name="wMsgType">the type of message to send to the system</param>
    /// <param name="wUniqueCode">the unique id for the market object</param>
    /// <param name="wPkt">not used</param>
    /// <param name="wData">the payload of the message</param>
    /// <returns>the status of the operation</returns>
    public override object HandleFeedCommand(EventKind wMsgType, int wUniqueCode, object wPkt, object wData)
    {
        object wRetObj = null;
        TickMessage wEodData;
        List<TradeSignal> wTickData;

        switch (wMsgType)
        {
            case EventKind.TickData:

                // Ticks that arrive while not running are dropped, not queued.
                if (state == ServerState.Running)
                {
                    // ready to write ticks to the output system
                    wEodData = wData as TickMessage;
                    if (wEodData != null)
                    { 
                        wTickData = RecordConverter.BuildPositionItems(wEodData, conversionFlag);

                        // only write the ticks if they are available
                        if (wTickData != null && wTickData.Count > 0)
                        {
                            lock (this)
                            {
                                // At most three batches are kept. With three pending, the oldest
                                // is dropped before the new one is added, so a slow writer loses
                                // old ticks instead of growing the queue.
                                while (pendingTicks.Count > 2)
                                {
                                    pendingTicks.RemoveAt(0);
                                }
                                pendingTicks.Add(wTickData); 
                            }
                            // Setting the signal wakes the writer loop from its 200 ms wait at
                            // once.
                            tickSignal.Set();
                        }
                    }
                }
                break;

            case EventKind.Backfill:
                bool isBackfill = AccountProvider.GetFlagQ();

                if (isBackfill == true)
                {
                    // Backfill writing holds the same lock as the tick queue, so queueing ticks
                    // and starting or stopping wait until the file is written.
                    lock (this)
                    {

                        var wData2 = wData as List<HistoryRecord>;
                        if (wData2 == null || wData2.Count == 0)
                        {
                            Logger.WriteMessage(LogLevel.Error, "cannot write to live tick file due to NULL input");
                        }
                        else
                        {
                            WriteBackfillFile(wData2);
                        }

                    }
                }
                break;

            case EventKind.NinjaTraderCommand:

                // wUniqueCode carries the command. The result is true unless a start fails to
                // reach Running in time.
                var temp = (CommandKind)wUniqueCode;

                wRetObj = true;

                if (temp == CommandKind.StartTake && state != ServerState.Running)
                {
                    wRetObj = SetRunning(true);
                }

                if (temp == CommandKind.StopTake && state == ServerState.Running)
                {
                    wRetObj = SetRunning(false);
                }

                break;

            // A config change can stop the writer but never starts it again.
            case EventKind.ConfigChange:
                conversionFlag = AccountProvider.GetFlagB();
                bool wInit = AccountProvider.GetFlagQ();

                if (wInit == false)
                {
                    SetRunning(false);
                }

                break;

            case EventKind.Dispose:
                Shutdown();
                break;
        }
        return wRetObj;
    }

    // =====================================================================
    /// <summary>
    /// write all of the backfill records to the file system
    /// </summary>
    /// <param name="argEodData">this is an array of the data write, fyi</param>
    private void WriteBackfillFile(List<HistoryRecord> argEodData)
    {
        FileStream fStream = null;
        StreamWriter sw = null;
        try
        {
            // The file name comes from the first record, so all records in one call go to one
            // file.
            var tickFileName = argEodData[0].GetName();
            string tickRealtimeDir = AccountProvider.GetStringI();

            string tickSQL = tickFileName + ".aqplus";
            
            // if the oDir does not exist, skip this step entirely
            if (Directory.Exists(tickRealtimeDir) == false)
            {
                return;
            }

            tickSQL = Path.Combine(tickRealtimeDir, tickSQL);

            // if the file exists, delete it first
            if (File.Exists(tickSQL))
            {
                // The file is rewritten on every call, so the seek to the end starts at position
                // zero.
                File.Delete(tickSQL);
            }

            {
                fStream = new FileStream(tickSQL, FileMode.OpenOrCreate);
                fStream.Seek(0, SeekOrigin.End);

                {
                    sw = new StreamWriter(fStream);
                    for (int i = 0; i < argEodData.Count; i++)
                    {
                        HistoryRecord data = argEodData[i];

                        // skip records without volume unless they are excluded from this check
                        if (data.GetVolume() <= 0 && ExclusionFilter.IsExcluded(data.GetSymbol(), data.GetName()) == false)
                        {
                            continue;
                        }

                        // condition of Low <= Open, Low <= High, Low <= Close is required
                        if ((data.GetLow() > data.GetOpen()) || (data.GetLow() > data.GetHigh()) || (data.GetLow() > data.GetClose()))
                        {
                            continue;
                        }

                        // condition of High >= Open, High >= Low, High >= Close is required
                        if ((data.GetHigh() < data.GetOpen()) || (data.GetHigh() < data.GetLow()) || (data.GetHigh() < data.GetClose()))
                        {
                            continue;
                        }

                        // build string
                        string wOut = "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}";

                        // Each line is
                        // year|month|day|hour|minute|second|open|high|low|close|volume, prices
                        // with four decimals, e.g. 101.25 becomes 101.2500.
                        string wOut2 = string.Format(wOut,
                            (int)data.GetYear(),    // year
                            (int)data.GetMonth(),    // month
                            (int)data.GetDay(),    // day
                            (int)data.GetHour(),    // hours
                            (int)data.GetMinute(),    // minutes
                            (int)data.GetSecond(),    // seconds
                            data.GetOpen().ToString("0.0000", CultureInfo.InvariantCulture),     // O
                            data.GetHigh().ToString("0.0000", CultureInfo.InvariantCulture),     // H
                            data.GetLow().ToString("0.0000", CultureInfo.InvariantCulture),     // L
                            data.GetClose().ToString("0.0000", CultureInfo.InvariantCulture),     // C
                            data.GetVolume().ToString("#") // V
                            );

                        sw.WriteLine(wOut2);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage("Realtime Write To Market Watcher File Fails", ex);
        }

        // After an exception the lines written so far are still flushed and kept.
        if (sw != null)
        {
            sw.Flush();
            fStream.Flush();

            sw.Close();
        }
        if (fStream != null)
        {
            fStream.Dispose(); 
        }
    }

    // =====================================================================
    /// <summary>
    /// start or stop this Market Watch system
    /// </summary>
    /// <param name="argStart">should the system start or stop</param>
    private bool SetRunning(bool argStart)
    {
        bool wRetVal = true;
        bool wStop = false;
        int wSec;

        lock (this)
        {
            if (argStart == true && state != ServerState.Running)
            {
                // The new thread sets Running itself. The state is checked every 500 ms; after 21
                // sleeps, about 10.5 s, the start is reported as failed. The lock is held the
                // whole time.
                workerThread = ThreadHost.Start(RunWriterLoop);
                wSec = 0;
                while (true)
                {
                    if (state == ServerState.Running)
                    {
                        break;
                    }
                    if (wSec > 20)
                    {
                        wRetVal = false;
                        Logger.WriteMessage(LogLevel.Error, "Market Watch failed to start");
                        break;
                    }
                    wSec++;
                    Thread.Sleep(500);
                }
                // Clears the signal the loop set at startup, so the first wait begins unsignalled.
                tickSignal.Reset();
            }
            else if (argStart == false)
            {
                // Stopping always reports true.
                wStop = true;
                wRetVal = true;
            }
        }
        if (wStop)
        {
            Shutdown();
        }
        return wRetVal;
    }

    // =====================================================================
    /// <summary>
    /// this is the core Market Watch system, take the queued ticks
    /// and send them for writing
    /// </summary>
    private void RunWriterLoop()
    {
        try
        {
            // Running is set first so the polling in SetRunning sees the start.
            state = ServerState.Running;

            connection = new ServerConnection();

            Logger.WriteMessage(LogLevel.Info, "Starting Market Watch - Back OF Quote tick");

            tickSignal.Set();
            Logger.WriteMessage(LogLevel.Info, "Market Watcher is: ", state);

            while (state != ServerState.ShuttingDown)
            {
                if (pendingTicks.Count > 0)
                {
                    try
                    {
                        List<TradeSignal> batch = null;

                        lock (this)
                        {
                            // The batch is read but left at the head until all its ticks are sent.
                            // An exception leaves it there to be sent again in the next pass.
                            batch = pendingTicks[0];
                        }

                        bool wFailed = false;

                        foreach (TradeSignal wTickData in batch)
                        {
                            // Ticks with an empty tag go through CloseOrder; the rest go through
                            // CloseOrderWithTag with the tag added.
                            if (string.IsNullOrEmpty(wTickData.GetTag()))
                            {
                                Logger.WriteMessage(LogLevel.Info, "Send Back OF Quote Tick For Write: ", wTickData);
                                if (connection.CloseOrder(wTickData.GetSymbol(), wTickData.GetPrice(), (int)wTickData.GetAmount()) == -1)
                                {
                                    // A -1 result stops the writer. The mode string is
                                    // overwritten, so a new RecordWriter does not start
                                    // automatically. The batches still pending are cleared when
                                    // the loop exits.
                                    state = ServerState.UnInitialized;
                                    AccountProvider.SetStringH("Error Occured While Writing Tick");
                                    wFailed = true;
                                    break;
                                }
                            }
                            else
                            {
                                Logger.WriteMessage(LogLevel.Info, "Sending Realtime Quote Tick For Write: ", wTickData);
                                if (connection.CloseOrderWithTag(wTickData.GetSymbol(), wTickData.GetPrice(), (int)wTickData.GetAmount(), wTickData.GetTag()) == -1)
                                {
                                    state = ServerState.UnInitialized;
                                    AccountProvider.SetStringH("Error Occured While Writing Tick");
                                    wFailed = true;
                                    break;
                                }
                            }
                        }

                        // a failed write stops the writer
                        if (wFailed)
                        {
                            break;
                        }

                        bool wProcessed = true;

                        Logger.WriteMessage(LogLevel.Info, "Sent Data for Write: ", batch.Count, wProcessed);

                        lock (this)
                        {
                            pendingTicks.Remove(batch);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogExceptionWithMessage("Unexpected Thread Processing Exception", ex);
                        if (ex.InnerException != null)
                        {
                            Logger.LogException(ex.InnerException);
                        }
                    }

                    continue;
                }

                if (pendingTicks.Count <= 0)
                {
                    // The wait is capped at 200 ms, so a shutdown is noticed within that time even
                    // without a signal.
                    tickSignal.Reset();

                    // wait for a price update to come, use INTERVAL as they may send their data stream soon
                    tickSignal.WaitOne(200);

                }
            }

            if (pendingTicks != null)
            {
                pendingTicks.Clear();
            }

            // Clearing workerThread is what ends the wait in Shutdown.
            workerThread = null;
        }
        catch (Exception ex)
        {
            Logger.LogExceptionWithMessage("Thread Processing Exception", ex);
        }
        Logger.WriteMessage(LogLevel.Info, "Exit Tick Market Watch out loop with cache count: ", pendingTicks.Count, state);
    }

    // =====================================================================
    /// <summary>
    /// actually shut down he Market Watch system
    /// </summary>
    public void Shutdown()
    {
        Logger.WriteMessage(LogLevel.Info, "Shutdown Market Watch: Waiting");

        // nothing to do if we are already shutting down
        if (state == ServerState.ShuttingDown)
        {
            return;
        }

        state = ServerState.ShuttingDown;
        int wSec = 0;
        while (workerThread != null)
        {
            Logger.WriteMessage(LogLevel.Error, "Shutdown Back Of Quote Watcher: Waiting For Save Data To Hard Disk");
            // The signal wakes the loop to see the new state. The wait runs in one-second steps
            // and gives up after 31 s even if the thread is still running.
            tickSignal.Set();
            state = ServerState.ShuttingDown;
            Thread.Sleep(1000);
            wSec++;
            if (wSec > 30)
            {
                // wait around 30 seconds before we are shutting watcher by timeout
                Logger.WriteMessage(LogLevel.Error, "Back Of Quote Watcher Shutdown by TIMEOUT");
                break;
            }
        }
        Logger.WriteMessage(LogLevel.Info, "Shutdown Back Of Quote Watcher: Success");
    }

    // =====================================================================
}
