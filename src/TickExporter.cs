/*
 * Gathers incoming tick updates into pending records and periodically hands them to an external
 * pump executable through a temporary file named on its command line. HandleFeedCommand merges
 * TickData into the pending dictionary. A background DispatchLoop, started by LoadSettings, drains
 * the dictionary every dispatchIntervalSeconds and calls RunPump, while Backfill batches go to
 * RunPump directly. The state field gates both paths: ticks are accepted only while Running, and
 * the loop ends once Shutdown sets ShuttingDown. The instance's own monitor guards the dictionary
 * and keeps pump runs from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

internal sealed class TickExporter : DataProviderBase {

    private ThreadHost dispatcherThread;
    /// <summary>
    /// Keyed by record title followed by the timestamp's tick count. Repeated updates for the same
    /// title and time collapse into one record until the next drain.
    /// </summary>
    private Dictionary<string, ReadingRecord> pending = new Dictionary<string, ReadingRecord>();
    private ZenranixWriter writer;
    private string currentDataPath;
    private PollerState state;
    private System.Collections.Hashtable lookup = new Hashtable();
    private bool exportUnchanged;
    private bool exportEnabled;
    /// <summary>
    /// Seconds between drains. It stays 3 until LoadSettings reads the configured value, and
    /// DispatchLoop multiplies it by 1000 for Thread.Sleep.
    /// </summary>
    private int dispatchIntervalSeconds = 3;
    private string pumpPath;
    /// <summary>
    /// Both templates start raw. LoadSettings replaces them with copies that have a placeholder
    /// swapped for the data path, and RunPump later substitutes the temp file path.
    /// </summary>
    private string liveCommandTemplate = StringTable.LookupString(130666543);
    private string backfillCommandTemplate = StringTable.LookupString(130667005);

    internal TickExporter() {
        this.LoadSettings();
    }

    public override object HandleFeedCommand(EventKind action, int arg, object first, object second) {
        object result = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130666881), new object[] { action });

        switch (action) {
            case EventKind.TickData:
                TickMessage message = second as TickMessage;
                // Ticks are ignored unless state is Running. TryEnter does not wait: while the
                // monitor is held by a drain or a pump run, the whole batch is dropped.
                if (this.state == PollerState.Running && System.Threading.Monitor.TryEnter(this)) {
                    try {
                        try {
                            foreach (TrackRecord record in message.GetItems()) {
                                ReadingRecord data = null;
                                string str = record.Title() + record.Timestamp().Ticks.ToString();
                                if (this.pending.ContainsKey(str)) {
                                    data = this.pending[str];
                                }
                                // A filtered tick with no earlier record stores null under its
                                // key. RunPump skips null entries.
                                data = this.UpdateRecord(record, data);
                                if (this.pending.ContainsKey(str)) {
                                    this.pending[str] = data;
                                }
                                else {
                                    this.pending.Add(str, data);
                                }
                            }
                        }
                        catch (System.Exception exception) {
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130666920), exception);
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(this);
                    }
                }
                break;

            case EventKind.Backfill:
                // Backfill ignores state. The batch is converted and pumped synchronously on the
                // caller's thread with the backfill template.
                List<HistoryRecord> list = second as List<HistoryRecord>;
                if (list == null) {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623697), new object[0]);
                }
                else {
                    List<ReadingRecord> list2 = new List<ReadingRecord>();
                    for (int y = 0; y < list.Count; y++) {
                        ReadingRecord data2 = this.ConvertHistory(list[y]);
                        list2.Add(data2);
                    }
                    this.RunPump(list2, true);
                }
                break;

            case EventKind.ConfigChange:
                this.LoadSettings();
                break;

            case EventKind.Dispose:
                this.Shutdown();
                break;
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130666865), new object[0]);
        return result;
    }

    /// <summary>
    /// A tick is applied only if its price moved, its delta is non-zero, exportUnchanged is set or
    /// it is locked. Even then it needs a positive current price and a timestamp year of 2010 or
    /// later; older ones are logged and ignored. The first accepted tick creates the record, and
    /// each later one overwrites its values and timestamp. Otherwise existing is returned
    /// unchanged, which may be null.
    /// </summary>
    private ReadingRecord UpdateRecord(TrackRecord track, ReadingRecord existing) {
        ReadingRecord data = existing;
        if (track.CurrentPrice() != track.PriorPrice() || track.Delta() != 0f || this.exportUnchanged || track.IsLocked()) {
            if (!(track.CurrentPrice() <= 0f)) {
                if (track.Timestamp().Year < 2010) {
                    Logger.Info(StringTable.LookupString(130666781), new object[] { track.Timestamp() });
                }
                else {
                    if (data == null) {
                        data = new ReadingRecord();
                        data.SetName(track.Title().ToString());
                        data.SetCode(track.ShortTitle().ToString());
                        string name = data.GetName();
                        // Names are cut to 14 characters. A 20-character title keeps its first 14.
                        if (name.Length > 14) {
                            name = name.Substring(0, 14);
                        }
                        data.SetName(name);
                    }
                    data.SetHigh(track.HighValue());
                    data.SetOpen(track.OpenValue());
                    data.SetLow(track.LowValue());
                    data.SetClose(track.CloseValue());
                    data.SetVolume(track.AverageValue());
                    data.SetTimestamp(track.Timestamp());
                    // A non-negative weight resets spread to 0. A negative weight leaves spread as
                    // it was.
                    if (track.Weight() >= 0f) {
                        data.SetSpread(0f);
                    }
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Always builds a new record with the same name truncation as UpdateRecord. The timestamp is
    /// assembled from parts with seconds set to 0. Invalid parts, such as month 13, make the
    /// DateTime constructor throw, and nothing in HandleFeedCommand catches that.
    /// </summary>
    private ReadingRecord ConvertHistory(HistoryRecord history) {
        ReadingRecord data = null;
        data = new ReadingRecord();
        data.SetName(history.GetName().ToString());
        data.SetCode(history.GetSymbol().ToString());
        string name = data.GetName();
        if (name.Length > 14) {
            name = name.Substring(0, 14);
        }
        data.SetName(name);
        data.SetHigh(history.GetHigh());
        data.SetOpen(history.GetOpen());
        data.SetLow(history.GetLow());
        data.SetClose(history.GetClose());
        data.SetVolume(history.GetVolume());
        if (history.GetAverage() >= 0f) {
            data.SetSpread(0f);
        }
        data.SetTimestamp(new DateTime(history.GetYear(), history.GetMonth(), history.GetDay(), history.GetHour(), history.GetMinute(), 0));
        return data;
    }

    /// <summary>
    /// Runs from the constructor and on every ConfigChange. The pump path is resolved only while
    /// pumpPath is empty, that is, on the first call. Both command templates are resolved on every
    /// call, so later data path changes reach them.
    /// </summary>
    private void LoadSettings() {
        string dataPath = AccountProvider.GetStringE();
        this.exportUnchanged = AccountProvider.GetFlagB();
        this.exportEnabled = AccountProvider.GetFlagN();
        this.dispatchIntervalSeconds = AccountProvider.GetIntervalSeconds();
        if (string.IsNullOrEmpty(this.pumpPath)) {
            this.pumpPath = IntegrityChecker.GetInstallDirectory();
            this.pumpPath = Path.Combine(this.pumpPath, StringTable.LookupString(130666762));
        }
        this.liveCommandTemplate = StringTable.LookupString(130666543).Replace(StringTable.LookupString(130666789), dataPath);
        this.backfillCommandTemplate = StringTable.LookupString(130667005).Replace(StringTable.LookupString(130666789), dataPath);
        // A missing pump returns before any state change, so a running dispatcher keeps going with
        // the updated interval and templates.
        if (!File.Exists(this.pumpPath)) {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130667223), new object[0]);
            return;
        }
        // An empty or missing data path, or disabled export, stops a running loop and marks the
        // exporter UnInitialized. The empty lock waits for any drain or pump run holding the
        // monitor before state changes.
        if (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath) || !this.exportEnabled) {
            if (this.state == PollerState.Running) {
                this.Shutdown();
            }
            lock (this) {
            }
            this.state = PollerState.UnInitialized;
            return;
        }
        // Shutdown blocks until the loop clears dispatcherThread, which lets the block below start
        // a fresh thread.
        if (this.currentDataPath != null && this.currentDataPath.Length > 0 && Directory.Exists(this.currentDataPath) && this.state == PollerState.Running) {
            this.Shutdown();
        }
        lock (this) {
            this.currentDataPath = dataPath;
            this.state = PollerState.Running;
            // Only one dispatcher thread exists at a time. An existing one is kept and simply sees
            // the new state and settings.
            if (this.dispatcherThread == null) {
                this.dispatcherThread = ThreadHost.Start(new ThreadHost.WorkerCallback(this.DispatchLoop));
            }
        }
    }

    /// <summary>
    /// Loops until state is ShuttingDown. Other states keep it running, though no ticks are
    /// accepted outside Running. Each pass copies and clears the pending values under the monitor,
    /// releases it, then calls RunPump. RunPump takes the same monitor, so ticks arriving during a
    /// pump run are dropped.
    /// </summary>
    private void DispatchLoop() {
        try {
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130623641), new object[0]);
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130623650), new object[] { this.state });
            while (this.state != PollerState.ShuttingDown) {
                try {
                    if (this.pending.Count > 0) {
                        List<ReadingRecord> edLst = new List<ReadingRecord>();
                        System.Threading.Monitor.Enter(this);
                        try {
                            foreach (KeyValuePair<string, ReadingRecord> pair in this.pending) {
                                edLst.Add(pair.Value);
                            }
                            this.pending.Clear();
                        }
                        catch (System.Exception exception) {
                            Logger.LogExceptionWithMessage(StringTable.LookupString(130666586), exception);
                            if (exception.InnerException != null) {
                                Logger.LogException(exception.InnerException);
                            }
                        }
                        finally {
                            System.Threading.Monitor.Exit(this);
                        }
                        this.RunPump(edLst, false);
                        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130667255), new object[] { });
                    }
                    // Runs after every pass, so a shutdown is noticed within about one interval
                    // plus any pump run in progress.
                    System.Threading.Thread.Sleep(this.dispatchIntervalSeconds * 1000);
                }
                catch (System.Exception exception) {
                    Logger.LogExceptionWithMessage(StringTable.LookupString(130667244), exception);
                }
            }
            // Cleared only when the loop ends normally. Shutdown polls this field to know the
            // thread has finished.
            this.dispatcherThread = null;
        }
        catch (System.Exception exception) {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130666586), exception);
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130666604), new object[] { this.state });
    }

    /// <summary>
    /// Returns at once on a null or empty list. Otherwise it writes each non-null record's text
    /// plus a separator into a new temp file and puts that file's path into the backfill template
    /// when flag is true, the live template otherwise. It then runs the pump hidden and logs a
    /// non-zero exit code. Everything runs under the monitor, so pump runs never overlap.
    /// </summary>
    private void RunPump(List<ReadingRecord> list, bool flag) {
        StringBuilder builder = new StringBuilder();
        string text = null;
        if ((list == null) || (list.Count == 0)) {
            return;
        }
        lock (this) {
            foreach (ReadingRecord data in list) {
                if (data != null) {
                    builder.Append(data.ToString());
                    builder.Append(StringTable.LookupString(130614810));
                }
            }
            string tempFileName = Path.GetTempFileName();
            File.WriteAllText(tempFileName, builder.ToString());
            if (flag) {
                text = this.backfillCommandTemplate.Replace(StringTable.LookupString(130667143), tempFileName);
            }
            else {
                text = this.liveCommandTemplate.Replace(StringTable.LookupString(130667143), tempFileName);
            }
            try {
                ProcessStartInfo info;
                info = new ProcessStartInfo(this.pumpPath, text) {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                };
                Process process = System.Diagnostics.Process.Start(info);
                // No timeout is set. The monitor stays held until the pump exits, blocking tick
                // intake and drains.
                process.WaitForExit();
                if (process.ExitCode != 0) {
                    LogLevel l = LogLevel.Error;
                    string str2 = StringTable.LookupString(130667187);
                    object[] objArray1 = new object[1];
                    objArray1[0] = process.ExitCode;
                    Logger.WriteMessage(l, str2, objArray1);
                }
            }
            catch (System.Exception exception) {
                Logger.LogExceptionWithMessage(StringTable.LookupString(130667074), exception);
            }
            finally {
                // The temp file is deleted even when the process fails to start or throws.
                File.Delete(tempFileName);
            }
        }

    }

    /// <summary>
    /// Returns at once if already ShuttingDown. Otherwise it sets that state and checks
    /// dispatcherThread once per second, giving up after the check at i equal to 30, about 31
    /// seconds in all. If no thread exists it returns straight away. The state stays ShuttingDown
    /// until LoadSettings sets it again.
    /// </summary>
    public void Shutdown() {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130623913), new object[0]);
        if (this.state == PollerState.ShuttingDown) return;
        this.state = PollerState.ShuttingDown;
        for (int i = 0; this.dispatcherThread != null; i++) {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623816), new object[0]);
            this.state = PollerState.ShuttingDown;
            // 0x3e8 is 1000 milliseconds, one second between checks.
            Thread.Sleep(0x3e8);
            if (i >= 30) {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623758), new object[0]);
                break;
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130624205), new object[0]);
    }
}
