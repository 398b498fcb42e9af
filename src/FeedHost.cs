using System;

internal sealed class FeedHost : DataProviderBase
{
    private ServiceState2 serviceState;
    private ServiceState2 pumpState;
    private System.ServiceModel.ServiceHost host;
    private long updateCounter;
    private long sentCounter;
    private string dataFolder;
    private System.Threading.Thread pumpThread;
    private Uri serviceUri = new Uri(StringTable.LookupString(130584099));
    private System.Collections.Generic.Dictionary<string, AceWCFFeed.FeedTickData> ticks = new System.Collections.Generic.Dictionary<string, AceWCFFeed.FeedTickData>();
    private System.Collections.Generic.List<FeedSnapshot> subscribers = new System.Collections.Generic.List<FeedSnapshot>();
    private object syncRoot = new object();
    private System.DateTime lastPurge = System.DateTime.Now;
    private int staleMinutes = 3;
    private System.Collections.Generic.List<System.Collections.Generic.List<HistoryRecord>> pendingBackfills = new System.Collections.Generic.List<System.Collections.Generic.List<HistoryRecord>>();

    internal FeedHost()
    {
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.StartService));
        this.pumpThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.PumpLoop));
        this.pumpThread.Start();
    }

    public override object HandleFeedCommand(EventKind code, int paramCount, object paramData1, object paramData2)
    {
        object obj2 = null;
        switch (code)
        {
            case EventKind.TickData:
            {
                TickMessage message = paramData2 as TickMessage;
                if (((this.serviceState == ServiceState2.Open) && (this.subscribers.Count != 0)) || !string.IsNullOrEmpty(this.dataFolder))
                {
                    if (this.lastPurge.AddSeconds(30.0) < System.DateTime.Now)
                    {
                        this.PurgeStaleSubscribers();
                        this.lastPurge = System.DateTime.Now;
                    }
                    lock (this.syncRoot)
                    {
                        this.updateCounter++;
                        foreach (TrackRecord record in message.GetItems())
                        {
                            if (!(record.CurrentPrice() <= 0f) && !(record.HighValue() <= 0f) && !(record.LowValue() <= 0f) && !(record.OpenValue() <= 0f))
                            {
                                if ((record.CurrentPrice() != record.PriorPrice()) || (record.Delta() != 0f) || record.IsLocked())
                                {
                                    AceWCFFeed.FeedTickData data = null;
                                    if (!this.ticks.ContainsKey(record.Title()))
                                    {
                                        data = new AceWCFFeed.FeedTickData(record.Title(), record.ShortTitle(), record.Timestamp(), record.OpenValue(), record.HighValue(), record.LowValue(), record.CurrentPrice(), record.AverageValue(), record.Weight());
                                        data.UpdateCounter = this.updateCounter;
                                        this.ticks[record.Title()] = data;
                                    }
                                    else
                                    {
                                        data = this.ticks[record.Title()];
                                        data.UpdateCounter = this.updateCounter;
                                        data.Open = record.OpenValue();
                                        data.High = record.HighValue();
                                        data.Low = record.LowValue();
                                        data.Close = record.CurrentPrice();
                                        data.Volume = record.AverageValue();
                                        data.OI = record.Weight();
                                        data.TickDate = record.Timestamp();
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            }
            case EventKind.Backfill:
            {
                System.Collections.Generic.List<HistoryRecord> list = paramData2 as System.Collections.Generic.List<HistoryRecord>;
                if ((list == null) || (list.Count == 0))
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130623697), new object[0]);
                }
                else if ((this.serviceState != ServiceState2.Open) || (this.subscribers.Count == 0))
                {
                    if (!string.IsNullOrEmpty(this.dataFolder))
                    {
                        lock (this.syncRoot)
                        {
                            this.pendingBackfills.Add(list);
                        }
                    }
                }
                else
                {
                    bool flag = false;
                    lock (this.syncRoot)
                    {
                        foreach (FeedSnapshot snapshot in this.subscribers)
                        {
                            if (string.Compare(snapshot.GetPayload(), this.dataFolder, true) == 0)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    if (!flag && !string.IsNullOrEmpty(this.dataFolder))
                    {
                        lock (this.syncRoot)
                        {
                            this.pendingBackfills.Add(list);
                        }
                    }
                    System.Collections.Generic.List<AceWCFFeed.FeedTickData> fileList = new System.Collections.Generic.List<AceWCFFeed.FeedTickData>();
                    for (int num = 0; num < list.Count; num++)
                    {
                        HistoryRecord file = list[num];
                        System.DateTime time = new System.DateTime((int) file.GetYear(), (int) file.GetMonth(), (int) file.GetDay(), (int) file.GetHour(), (int) file.GetMinute(), (int) file.GetSecond());
                        AceWCFFeed.FeedTickData data3 = new AceWCFFeed.FeedTickData(file.GetName(), file.GetSymbol(), time, file.GetOpen(), file.GetHigh(), file.GetLow(), file.GetClose(), file.GetVolume(), file.GetAverage());
                        fileList.Add(data3);
                    }
                    lock (this.syncRoot)
                    {
                        // Each subscriber gets its own copy, as GetFeedData drains the list it reads.
                        foreach (FeedSnapshot snapshot in this.subscribers)
                        {
                            AceWCFFeed.FeedData feedData = new AceWCFFeed.FeedData();
                            feedData.DataList = new System.Collections.Generic.List<AceWCFFeed.FeedTickData>(fileList);
                            feedData.Command = AceWCFFeed.FeedCommandType.SatisfyBackfillRequest;
                            feedData.Periodicity = 60u;
                            feedData.Status = AceWCFFeed.OpStatusType.Success;
                            snapshot.GetItems().Add(feedData);
                        }
                    }
                }
                break;
            }
            case EventKind.ConfigChange:
            {
                string wCurDir = AccountProvider.GetStringJ();
                if (string.Compare(wCurDir, this.dataFolder, true) != 0)
                {
                    this.dataFolder = wCurDir;
                    char[] separator = new char[] { System.IO.Path.DirectorySeparatorChar };
                    string text = new string(separator);
                    if ((this.dataFolder != null) && this.dataFolder.EndsWith(text))
                    {
                        this.dataFolder = this.dataFolder.Substring(0, this.dataFolder.Length - 1);
                    }
                    int pid = 0;
                    if (DataFolder.FindWindow(this.dataFolder, out pid) == System.IntPtr.Zero)
                    {
                        DataFolder.StartProgram(this.dataFolder);
                    }
                }
                break;
            }
            case EventKind.Dispose:
                this.Shutdown();
                break;
        }
        return obj2;
    }

    private void PumpLoop(object state)
    {
        this.pumpState = ServiceState2.Open;
        int timeout = 300;
        while (this.pumpState == ServiceState2.Open)
        {
            try
            {
                System.Threading.Thread.Sleep(timeout);
                if (string.IsNullOrEmpty(this.dataFolder))
                {
                    timeout = 0x7d0;
                    continue;
                }
                while (this.pendingBackfills.Count > 0)
                {
                    System.Collections.Generic.List<HistoryRecord> records = null;
                    lock (this.syncRoot)
                    {
                        records = this.pendingBackfills[0];
                        this.pendingBackfills.RemoveAt(0);
                    }
                    ExportWriter.ExportRecords(this.dataFolder, records);
                }
                if ((this.serviceState == ServiceState2.Open) && (this.subscribers.Count > 0))
                {
                    bool b = false;
                    lock (this.syncRoot)
                    {
                        foreach (FeedSnapshot data3 in this.subscribers)
                        {
                            if (string.Compare(data3.GetPayload(), this.dataFolder, true) == 0)
                            {
                                timeout = 0x7d0;
                                b = true;
                                break;
                            }
                        }
                    }
                    if (b)
                    {
                        continue;
                    }
                }
                timeout = 300;
                if (this.updateCounter != this.sentCounter)
                {
                    System.Collections.Generic.List<AceWCFFeed.FeedTickData> list6 = new System.Collections.Generic.List<AceWCFFeed.FeedTickData>();
                    lock (this.syncRoot)
                    {
                        foreach (AceWCFFeed.FeedTickData data4 in this.ticks.Values)
                        {
                            if (data4.UpdateCounter >= this.sentCounter)
                            {
                                list6.Add(data4);
                            }
                        }
                        this.sentCounter = this.updateCounter;
                    }
                    ExportWriter.ExportTickData(this.dataFolder, 1, list6);
                }
            }
            catch (System.Exception exception)
            {
                Logger.LogException(exception);
            }
        }
        this.pumpThread = null;
    }

    private void StartService(object state)
    {
        int pID = 0;
        char[] separator = new char[] { System.IO.Path.DirectorySeparatorChar };
        string text = new string(separator);
        this.dataFolder = AccountProvider.GetStringJ();
        System.IntPtr wnd = System.IntPtr.Zero;
        if ((this.dataFolder != null) && this.dataFolder.EndsWith(text))
        {
            this.dataFolder = this.dataFolder.Substring(0, this.dataFolder.Length - 1);
        }
        wnd = DataFolder.FindWindow(this.dataFolder, out pID);
        if (wnd == System.IntPtr.Zero)
        {
            wnd = DataFolder.FindWindowByPath(this.dataFolder);
        }
        if (wnd == System.IntPtr.Zero)
        {
            System.Threading.Thread.Sleep(0x7d0);
            if (!DataFolder.FindWindow(this.dataFolder, out wnd))
            {
                DataFolder.StartProgram(this.dataFolder);
            }
        }
        FeedMainService instance = new FeedMainService(this);
        Uri[] baseAddresses = new Uri[] { this.serviceUri };
        this.host = new System.ServiceModel.ServiceHost(instance, baseAddresses);
        System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None);
        // Clients send only short requests (ids, tickers and a folder), so what the service reads
        // is held to WCF's default limits. The answers it sends are not bound by them.
        binding.MaxReceivedMessageSize = 65536L;
        binding.Security.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.None;
        binding.Security.Transport.ClientCredentialType = System.ServiceModel.TcpClientCredentialType.None;
        System.Xml.XmlDictionaryReaderQuotas quotas = new System.Xml.XmlDictionaryReaderQuotas();
        quotas.MaxDepth = 32;
        quotas.MaxStringContentLength = 8192;
        quotas.MaxArrayLength = 16384;
        quotas.MaxBytesPerRead = 4096;
        quotas.MaxNameTableCharCount = 16384;
        binding.ReaderQuotas = quotas;
        System.ServiceModel.Description.ServiceMetadataBehavior behavior = new System.ServiceModel.Description.ServiceMetadataBehavior();
        behavior.HttpGetEnabled = true;
        behavior.HttpGetUrl = new Uri(StringTable.LookupString(130584524));
        this.host.Description.Behaviors.Add(behavior);
        System.ServiceModel.Description.ServiceDebugBehavior behavior2 = this.host.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>();
        if (behavior2 != null)
        {
            behavior2.IncludeExceptionDetailInFaults = true;
        }
        try
        {
            this.host.AddServiceEndpoint(typeof(AceWCFFeed.IFeedMain), binding, this.serviceUri);
            this.host.Open();
        }
        catch (System.Exception exception)
        {
            string caption = StringTable.LookupString(130620167);
            string message = StringTable.LookupString(130584556) + exception.Message;
            System.Windows.Forms.MessageBox.Show(message, caption);
            Logger.LogExceptionWithMessage(StringTable.LookupString(130580615), exception);
        }
    }

    internal string RegisterSubscriber(string seStr)
    {
        string str = string.Empty;
        System.DateTime now = System.DateTime.Now;
        string format = StringTable.LookupString(130580657);
        object[] args = new object[] { now.Year, now.Month, now.Day, now.Hour, now.Minute };
        string str2 = string.Format(format, args);
        now = now.AddMinutes(-1.0);
        string str3 = StringTable.LookupString(130580657);
        object[] objArray2 = new object[] { now.Year, now.Month, now.Day, now.Hour, now.Minute };
        string str4 = string.Format(str3, objArray2);
        str2 = this.HashKey(str2);
        str4 = this.HashKey(str4);
        string[] strArray = seStr.Split(new char[] { ';' });
        if ((strArray[0] == str2) || (strArray[0] == str4))
        {
            byte[] randomBytes = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                generator.GetBytes(randomBytes);
            }
            int number = 0x186a0 + (int) (System.BitConverter.ToUInt32(randomBytes, 0) % 9900000u);
            str = number.ToString();
            FeedSnapshot data = new FeedSnapshot();
            data.SetSource(str);
            data.SetTimestamp(System.DateTime.Now);
            if (strArray.Length > 1)
            {
                char[] separator = new char[] { System.IO.Path.DirectorySeparatorChar };
                string text = new string(separator);
                string text1 = strArray[1];
                if ((text1 != null) && text1.EndsWith(text))
                {
                    text1 = text1.Substring(0, text1.Length - 1);
                }
                data.SetPayload(text1);
            }
            lock (this.syncRoot)
            {
                this.subscribers.Add(data);
            }
            if (this.subscribers.Count > 0)
            {
                this.serviceState = ServiceState2.Open;
            }
        }
        return str;
    }

    internal string HashKey(string sk)
    {
        System.Security.Cryptography.MD5CryptoServiceProvider provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sk);
        bytes = provider.ComputeHash(bytes);
        string input = System.Convert.ToBase64String(bytes);
        return input.ToUpper();
    }

    private void PurgeStaleSubscribers()
    {
        System.Collections.Generic.List<FeedSnapshot> list = null;
        lock (this.syncRoot)
        {
            foreach (FeedSnapshot data in this.subscribers)
            {
                if (data.GetTimestamp().AddMinutes((double) this.staleMinutes) >= System.DateTime.Now)
                {
                    continue;
                }
                if (list == null)
                {
                    list = new System.Collections.Generic.List<FeedSnapshot>();
                }
                list.Add(data);
            }
        }
        if (list != null)
        {
            if (list.Count == 0)
            {
                return;
            }
            foreach (FeedSnapshot data2 in list)
            {
                lock (this.syncRoot)
                {
                    this.subscribers.Remove(data2);
                }
            }
        }
    }

    internal AceWCFFeed.FeedData GetFeedData(string key)
    {
        AceWCFFeed.FeedData data = null;
        FeedSnapshot data2 = null;
        lock (this.syncRoot)
        {
            foreach (FeedSnapshot data3 in this.subscribers)
            {
                if (0 != string.Compare(key, data3.GetSource()))
                {
                    continue;
                }
                data2 = data3;
                break;
            }
        }
        if (data2 == null)
        {
            data = new AceWCFFeed.FeedData();
            data.Status = AceWCFFeed.OpStatusType.Failure;
        }
        else if (data2.GetItems().Count > 0)
        {
            lock (this.syncRoot)
            {
                data = new AceWCFFeed.FeedData();
                data.Database = this.dataFolder;
                data.Command = AceWCFFeed.FeedCommandType.SatisfyBackfillRequest;
                AceWCFFeed.FeedData data3 = data2.GetItems()[0];
                for (int i = 0; (i < 0x3e8) && (data3.DataList.Count > 0); i++)
                {
                    data.DataList.Add(data3.DataList[0]);
                    data3.DataList.RemoveAt(0);
                }
                if (data3.DataList.Count > 0)
                {
                    data.MoreBackfillDataAvailable = true;
                }
                else
                {
                    data.MoreBackfillDataAvailable = false;
                    data2.GetItems().RemoveAt(0);
                }
            }
        }
        else
        {
            long lastSequence = data2.GetSequence();
            data2.SetSequence(this.updateCounter);
            data = new AceWCFFeed.FeedData();
            data.Database = this.dataFolder;
            lock (this.syncRoot)
            {
                foreach (AceWCFFeed.FeedTickData data4 in this.ticks.Values)
                {
                    if (data4.UpdateCounter > lastSequence)
                    {
                        data.DataList.Add(data4);
                    }
                }
            }
        }
        if (data2 != null)
        {
            data2.SetTimestamp(System.DateTime.Now);
        }
        return data;
    }

    internal void RequestBackfill(string securityId, string interval, string exchange, uint reason, System.DateTime fromDate)
    {
        ItemKey key = new ItemKey(string.Empty, interval, exchange);
        object[] args = new object[] { key, reason, null };
        System.TimeSpan span = System.DateTime.Now - fromDate;
        int iStartDays = ((int) span.TotalDays) + 1;
        EventRouter.BeginCallMainForm(null, null, EventKind.Backfill, iStartDays, this, args);
    }

    internal bool RemoveSubscriber(string connectionId)
    {
        bool flag = false;
        FeedSnapshot data = null;
        FeedSnapshot data2 = null;
        lock (this.syncRoot)
        {
            foreach (FeedSnapshot data3 in this.subscribers)
            {
                if (0 == string.Compare(connectionId, data3.GetSource()))
                {
                    data = data3;
                }
                else if (data3.GetTimestamp().AddMinutes((double) this.staleMinutes) < System.DateTime.Now)
                {
                    data2 = data3;
                }
            }
        }
        if (data2 != null)
        {
            lock (this.syncRoot)
            {
                this.subscribers.Remove(data2);
            }
        }
        if (data != null)
        {
            lock (this.syncRoot)
            {
                this.subscribers.Remove(data);
            }
            flag = true;
        }
        if (this.subscribers.Count <= 0)
        {
            this.serviceState = ServiceState2.Idle;
        }
        return flag;
    }

    private void Shutdown()
    {
        try
        {
            this.serviceState = ServiceState2.Close;
            this.pumpState = ServiceState2.Close;
            this.host.Close();
            int num = 0;
            while ((this.pumpThread != null) && (num < 20))
            {
                num++;
                System.Threading.Thread.Sleep(500);
            }
            if (this.pumpThread != null)
            {
                this.pumpThread.Abort();
            }
        }
        catch (System.Exception)
        {
        }
        this.host = null;
    }
}
