/*
 * Turns per-symbol CSV downloads into one combined export, lets a user edit a list of strings in a
 * dialog, and queues history, tick, login and subscription packets for a feed connection.
 * ReportExporter fills a URL template with a date range and downloads each symbol's data into a
 * temp file. It rewrites the usable rows into one temp CSV and hands that CSV to a script or to
 * ZenranixWriter2, depending on the config scope. DataUploader overrides TickFeedClient hooks:
 * each handler builds a HistoryPacket, serializes it and appends the bytes to PendingPackets while
 * holding the GetSyncRoot lock, then sets ReadySignal. LineListDialog, BrowserForm and InfoWindow
 * are forms whose layout is built in InitializeComponent before their constructors fill in
 * content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
/// <summary>
/// Exports downloaded rows over a date range for a list of symbols; the host reference is its only
/// state, so one instance can run Export repeatedly.
/// </summary>
internal sealed class ReportExporter
{
    /// <summary>
    /// Receives progress and error lines through HandleFeedCommand with EventKind.ConsoleLog and
    /// index -1.
    /// </summary>
    private IWatchlistHost host;
    internal ReportExporter(IWatchlistHost owner)
    {
        host = owner;
    }
    /// <summary>
    /// Builds the combined CSV in a temp file and deletes that file before returning; destination
    /// is only passed on to whichever consumer config selects. Both dates are cut to midnight, so
    /// the time of day never reaches the URL.
    /// </summary>
    internal void Export(string destination, DateTime startDate, List<string> symbols, ConfigEntry2 config)
    {
        string urlTemplate = StringTable.LookupString(130631270);
        DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        string outputPath = Path.GetTempFileName();
        StreamWriter writer = new StreamWriter(outputPath);
        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
        // Months go into the URL as Month - 1, so January is written as 0 and December as 11; days
        // and years are written unchanged.
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631601), (startDate.Month - 1).ToString());
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631593), (today.Month - 1).ToString());
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631489), startDate.Day.ToString());
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631539), today.Day.ToString());
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631533), startDate.Year.ToString());
        urlTemplate = urlTemplate.Replace(StringTable.LookupString(130631454), today.Year.ToString());
        // With no symbols nothing is downloaded and no consumer runs, but the empty temp CSV is
        // still closed and deleted at the end.
        if (symbols == null || symbols.Count == 0)
        {
            this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130641078));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130641078), new object[0]);
        }
        else
        {
            foreach (string item in symbols)
            {
                // Each symbol fills the remaining token in upper case, and the same upper-cased
                // form is written into every output row.
                string url = urlTemplate.Replace(StringTable.LookupString(130631435), item.ToUpper());
                string tempPath = Path.GetTempFileName();
                // Counts the first line of the download plus every row written, so a header and
                // five usable rows report 6.
                int num = 0;
                StreamReader streamReader = null;
                try
                {
                    // On a failed download, continue still runs the finally block, so the temp
                    // file is removed, but the count report below is skipped for that symbol.
                    if (!WebDownloader.DownloadFile(url, tempPath, 3))
                    {
                        this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, StringTable.LookupString(130631460) + item);
                        continue;
                    }
                    else
                    {
                        streamReader = new StreamReader(tempPath);
                        string text;
                        while ((text = streamReader.ReadLine()) != null)
                        {
                            // A row must split into exactly seven comma-separated fields; anything
                            // else is logged at debug level and skipped.
                            string[] array = text.Split(new char[] { ',' });
                            // The first line is skipped without being inspected.
                            if (num == 0)
                            {
                                num++;
                            }
                            else if (array == null || array.Length != 7)
                            {
                                Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130635971), new object[] { text });
                            }
                            else
                            {
                                string text2 = array[0].Trim();
                                string text3 = array[1].Trim();
                                string text4 = array[2].Trim();
                                string text5 = array[3].Trim();
                                array[4].Trim();
                                string text6 = array[5].Trim();
                                string text7 = array[6].Trim();
                                // A date with three slash-separated parts is kept as it is; one
                                // with three dash-separated parts is reordered below; any other
                                // shape drops the row without a log entry.
                                array = text2.Split(new char[] { '/' });
                                if (array.Length == 3)
                                {
                                    // Each output line is formatted from the symbol twice, the
                                    // date, fields 1 to 3, then field 6 before field 5.
                                    string value = string.Format(StringTable.LookupString(130625451), item.ToUpper(), item.ToUpper(), text2, text3, text4, text5, text7, text6);
                                    writer.WriteLine(value);
                                    num++;
                                }
                                else
                                {
                                    array = text2.Split(new char[] { '-' });
                                    if (array.Length == 3)
                                    {
                                        // Reorders x-y-z into y/z/x so both accepted date shapes
                                        // reach the output with slashes.
                                        text2 = string.Concat(new object[] { array[1], '/', array[2], '/', array[0] });
                                        string value2 = string.Format(StringTable.LookupString(130625451), item.ToUpper(), item.ToUpper(), text2, text3, text4, text5, text7, text6);
                                        writer.WriteLine(value2);
                                        num++;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs after success, exceptions and continue alike. The reader is closed
                    // first because it still holds the temp file, and a failed delete is only
                    // logged.
                    if (streamReader != null)
                    {
                        streamReader.Dispose();
                    }
                    if (File.Exists(tempPath))
                    {
                        try
                        {
                            File.Delete(tempPath);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogException(ex);
                        }
                    }
                }
                // Reports the symbol with its line count after the finally block has finished.
                this.host.HandleFeedCommand(EventKind.ConsoleLog, -1, this, item + StringTable.LookupString(130636014) + num);
            }
            // Closing the writer here flushes the CSV before a consumer reads it, and nulling it
            // stops the cleanup below from disposing it a second time.
            writer.Flush();
            writer.Dispose();
            writer = null;
            // Scope is compared case-insensitively with two table strings; a null config or any
            // other scope leaves the finished CSV unused, and it is then deleted.
            if (config != null)
            {
                if (string.Compare(config.GetScope(), StringTable.LookupString(130624841), true) == 0)
                {
                    ProcessLauncher.RunScriptFile(destination, outputPath, ExportMode.Csv);
                }
                else if (string.Compare(config.GetScope(), StringTable.LookupString(130621623), true) == 0)
                {
                    ZenranixWriter2 zenranixWriter = new ZenranixWriter2(destination);
                    zenranixWriter.ImportCsvFile(outputPath);
                    zenranixWriter.Dispose();
                }
            }
        }
        // Only still set when the symbol list was empty, since the other branch has already
        // disposed and cleared it.
        if (writer != null)
        {
            writer.Dispose();
        }
        // The temp CSV is deleted once the consumer calls have returned; a failed delete is
        // ignored.
        try
        {
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }
        }
        catch
        {
        }
    }
}
/// <summary>
/// Dialog for editing a list of strings, one per text line; SetLines fills the box and GetLines
/// reads it back.
/// </summary>
internal sealed class LineListDialog : Form
{
    private IContainer components;

    private Panel buttonPanel;

    private Panel textPanel;

    private TextBox linesTextBox;

    private Button okButton;

    private Button cancelButton;
    internal LineListDialog()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// Returns a new list, never null; text that is null or empty gives an empty list.
    /// </summary>
    internal List<string> GetLines()
    {
        List<string> list = new List<string>();
        if (this.linesTextBox.Text == null || this.linesTextBox.Text.Length == 0)
        {
            return list;
        }
        string text = this.linesTextBox.Text;
        // Replaces the string SetLines appends after each item with another table string before
        // splitting on '\n'.
        text = text.Replace(StringTable.LookupString(130614810), StringTable.LookupString(130635959));
        string[] array = text.Split(new char[] { '\n' });
        if (array == null || array.Length == 0)
        {
            return list;
        }
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            string text2 = array2[i];
            string text3 = text2.Trim();
            // Each piece is trimmed and blank ones are dropped, so the lines " a ", "" and "b"
            // give the list a, b.
            if (!string.IsNullOrEmpty(text3))
            {
                list.Add(text3);
            }
        }
        return list;
    }
    /// <summary>
    /// Appends to whatever the box already holds rather than replacing it; a null or empty list
    /// leaves the text unchanged. Each item is trimmed and followed by the table string that
    /// GetLines replaces.
    /// </summary>
    internal void SetLines(List<string> lines)
    {
        List<string> list = lines;
        if (list == null || list.Count == 0)
        {
            return;
        }
        foreach (string item in list)
        {
            string text = item.Trim();
            this.linesTextBox.AppendText(text + StringTable.LookupString(130614810));
        }
    }
    /// <summary>
    /// Setting DialogResult closes a form shown with ShowDialog and returns this value to its
    /// caller.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.OK;
    }
    private void OnCancelClick(object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Docks the button panel at the bottom and lets the multiline, vertically scrolling text box
    /// fill the rest.
    /// </summary>
    private void InitializeComponent()
    {
        this.buttonPanel = new Panel();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.textPanel = new Panel();
        this.linesTextBox = new TextBox();
        this.buttonPanel.SuspendLayout();
        this.textPanel.SuspendLayout();
        base.SuspendLayout();
        this.buttonPanel.Controls.Add(this.cancelButton);
        this.buttonPanel.Controls.Add(this.okButton);
        this.buttonPanel.Dock = DockStyle.Bottom;
        this.buttonPanel.Location = new System.Drawing.Point(0, 274);
        this.buttonPanel.Name = StringTable.LookupString(130625387);
        this.buttonPanel.Size = new System.Drawing.Size(270, 32);
        this.buttonPanel.TabIndex = 0;
        this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
        this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
        this.cancelButton.Location = new System.Drawing.Point(134, 6);
        this.cancelButton.Name = StringTable.LookupString(130619462);
        this.cancelButton.Size = new System.Drawing.Size(81, 23);
        this.cancelButton.TabIndex = 0;
        this.cancelButton.Text = StringTable.LookupString(130619510);
        this.cancelButton.UseVisualStyleBackColor = false;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        this.okButton.BackColor = System.Drawing.SystemColors.Control;
        this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
        this.okButton.Location = new System.Drawing.Point(47, 6);
        this.okButton.Name = StringTable.LookupString(130614797);
        this.okButton.Size = new System.Drawing.Size(81, 23);
        this.okButton.TabIndex = 0;
        this.okButton.Text = StringTable.LookupString(130614833);
        this.okButton.UseVisualStyleBackColor = false;
        this.okButton.Click += new EventHandler(this.OnOkClick);
        this.textPanel.Controls.Add(this.linesTextBox);
        this.textPanel.Dock = DockStyle.Fill;
        this.textPanel.Location = new System.Drawing.Point(0, 0);
        this.textPanel.Name = StringTable.LookupString(130621804);
        this.textPanel.Size = new System.Drawing.Size(270, 274);
        this.textPanel.TabIndex = 1;
        this.linesTextBox.Dock = DockStyle.Fill;
        this.linesTextBox.Location = new System.Drawing.Point(0, 0);
        this.linesTextBox.Multiline = true;
        this.linesTextBox.Name = StringTable.LookupString(130635967);
        this.linesTextBox.ScrollBars = ScrollBars.Vertical;
        this.linesTextBox.Size = new System.Drawing.Size(270, 274);
        this.linesTextBox.TabIndex = 1;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new System.Drawing.Size(270, 306);
        base.Controls.Add(this.textPanel);
        base.Controls.Add(this.buttonPanel);
        this.ForeColor = System.Drawing.SystemColors.Control;
        this.Name = StringTable.LookupString(130635944);
        this.Text = StringTable.LookupString(130635843);
        this.buttonPanel.ResumeLayout(false);
        this.textPanel.ResumeLayout(false);
        this.textPanel.PerformLayout();
        base.ResumeLayout(false);
    }
}
/// <summary>
/// Shows a code string in a small text box with a copy button, above a browser that opens a given
/// URL.
/// </summary>
public sealed class BrowserForm : Form
{
    public int Index;

    private IContainer components;

    private WebBrowser browser;

    private Panel topPanel;

    private Label codeLabel;

    private TextBox codeTextBox;

    private Button copyButton;
    /// <summary>
    /// Layout is built before the code is placed and navigation starts, and the browser's own
    /// context menu is turned off.
    /// </summary>
    internal BrowserForm(string code, string title, EntryKind kind, string url)
    {
        this.InitializeComponent();
        this.InitializeExtras();
        this.codeTextBox.Text = code;
        this.browser.IsWebBrowserContextMenuEnabled = false;
        this.browser.Navigate(url);
    }
    private void InitializeExtras()
    {
    }
    /// <summary>
    /// Copies the box's current text, including any edits the user made, then confirms with a
    /// message box.
    /// </summary>
    private void OnCopyClick(object sender, EventArgs e)
    {
        Clipboard.SetText(this.codeTextBox.Text);
        MessageBox.Show(StringTable.LookupString(130674233));
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// A top panel holding the label, code box and copy button is docked above a browser that fills
    /// the rest of the client area.
    /// </summary>
    private void InitializeComponent()
    {
        this.browser = new WebBrowser();
        this.topPanel = new Panel();
        this.copyButton = new Button();
        this.codeLabel = new Label();
        this.codeTextBox = new TextBox();
        this.topPanel.SuspendLayout();
        base.SuspendLayout();
        this.browser.Dock = DockStyle.Fill;
        this.browser.Location = new System.Drawing.Point(0, 0);
        this.browser.MinimumSize = new System.Drawing.Size(20, 20);
        this.browser.Name = StringTable.LookupString(130674651);
        this.browser.Size = new System.Drawing.Size(643, 338);
        this.browser.TabIndex = 0;
        this.topPanel.Controls.Add(this.copyButton);
        this.topPanel.Controls.Add(this.codeLabel);
        this.topPanel.Controls.Add(this.codeTextBox);
        this.topPanel.Dock = DockStyle.Top;
        this.topPanel.Location = new System.Drawing.Point(0, 0);
        this.topPanel.Name = StringTable.LookupString(130625387);
        this.topPanel.Size = new System.Drawing.Size(643, 25);
        this.topPanel.TabIndex = 1;
        this.copyButton.Location = new System.Drawing.Point(219, 1);
        this.copyButton.Name = StringTable.LookupString(130674677);
        this.copyButton.Size = new System.Drawing.Size(142, 23);
        this.copyButton.TabIndex = 5;
        this.copyButton.Text = StringTable.LookupString(130654101);
        this.copyButton.UseVisualStyleBackColor = true;
        this.copyButton.Click += new EventHandler(this.OnCopyClick);
        this.codeLabel.AutoSize = true;
        this.codeLabel.Location = new System.Drawing.Point(10, 6);
        this.codeLabel.Name = StringTable.LookupString(130615258);
        this.codeLabel.Size = new System.Drawing.Size(32, 13);
        this.codeLabel.TabIndex = 4;
        this.codeLabel.Text = StringTable.LookupString(130654019);
        this.codeTextBox.AcceptsReturn = true;
        this.codeTextBox.BackColor = System.Drawing.SystemColors.Control;
        this.codeTextBox.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 7.5f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.codeTextBox.ForeColor = System.Drawing.Color.Green;
        this.codeTextBox.Location = new System.Drawing.Point(53, 3);
        this.codeTextBox.Name = StringTable.LookupString(130650187);
        this.codeTextBox.Size = new System.Drawing.Size(142, 19);
        this.codeTextBox.TabIndex = 3;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new System.Drawing.Size(643, 338);
        base.Controls.Add(this.topPanel);
        base.Controls.Add(this.browser);
        this.Name = StringTable.LookupString(130674656);
        this.Text = StringTable.LookupString(130674578);
        this.topPanel.ResumeLayout(false);
        this.topPanel.PerformLayout();
        base.ResumeLayout(false);
    }
}
/// <summary>
/// Feed client that turns tick, watchlist and connection events into serialized HistoryPacket
/// messages queued for sending.
/// </summary>
internal sealed class DataUploader : TickFeedClient
{
    internal DataUploader(string path) : base(path)
    {
    }
    /// <summary>
    /// Checks run in a fixed order, and the first one that fails only logs: more than 300 items, a
    /// refresh rate of 0, more than 10000 queued packets, or a state other than Connected. A rate
    /// up to 3600 sends ticks with that rate as the interval. Exactly 86400 sends nothing, and any
    /// other rate above 3600, such as 7200, logs an error.
    /// </summary>
    protected override void HandleTick(TickMessage message)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571208), new object[0]);
        if (message.GetItems().Count > 300)
        {
            Logger.WriteMessage(LogLevel.Warning, StringTable.LookupString(130560875), new object[] { message.GetItems().Count });
        }
        else
        {
            if (this.refreshRate == 0)
            {
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571157), new object[0]);
            }
            else
            {
                if (this.PendingPackets.Count > 10000)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571144), new object[0]);
                }
                else
                {
                    if (this.connectionState != DataLinkState.Connected)
                    {
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571079), new object[0]);
                    }
                    else
                    {
                        if (this.refreshRate <= 3600u)
                        {
                            this.SendTicks(message, (uint)this.refreshRate);
                        }
                        else
                        {
                            if (this.refreshRate != 86400u)
                            {
                                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571108), new object[0]);
                            }
                        }
                    }
                }
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571038), new object[0]);
    }
    /// <summary>
    /// Converts the message into records at the given interval, sorts them with the default
    /// comparer and queues one Complete packet with revision 0, whose sequence is the record count
    /// cast to ushort.
    /// </summary>
    private void SendTicks(TickMessage message, uint interval)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571066), new object[0]);
        List<HistoryRecord> list = RecordConverter2.FromQuoteCollection(message, interval);
        list.Sort();
        HistoryPacket packet = new HistoryPacket();
        packet.SetSequence((ushort)list.Count);
        packet.SetRevision(0);
        packet.SetKind(MessageType.Ticks);
        packet.SetMode(PacketFlag.Complete);
        packet.SetRecords(list);
        // Serializing, enqueuing and signalling happen under one lock, as in every handler here,
        // so concurrent callers cannot interleave their additions.
        lock (this.GetSyncRoot())
        {
            byte[] array = HistoryPacket.Serialize(packet);
            this.PendingPackets.Add(array);
            this.ReadySignal.Set();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571038), new object[0]);
    }
    /// <summary>
    /// Sends records in packets of at most 300. Each packet carries the total count as its sequence
    /// and, as its revision, the number of records earlier packets held. For 650 records this gives
    /// Partial packets at revisions 0 and 300 and a Complete packet of 50 at revision 600. Up to
    /// 300 records give one Complete packet, and an empty list sends one empty Complete packet.
    /// </summary>
    protected override void HandleWatchlist(List<HistoryRecord> records)
    {
        ushort num = 0;
        ushort num2 = (ushort) records.Count;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130571442), new object[] { records.Count });
        if (this.connectionState != DataLinkState.Connected)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571079), new object[0]);
        }
        else
        {
            // Works on a copy so that removing records leaves the caller's list intact.
            List<HistoryRecord> list = new List<HistoryRecord>();
            for (int i = 0; i < records.Count; i++)
            {
                list.Add(records[i]);
            }
            while (list.Count >= 0)
            {
                bool flag = false;
                if (list.Count > 300)
                {
                    flag = true;
                }
                List<HistoryRecord> list2;
                PacketFlag mode;
                if (flag)
                {
                    list2 = new List<HistoryRecord>();
                    // Taking from index 0 each time keeps the original order, because RemoveAt
                    // shifts the remaining records forward.
                    for (int j = 0; j < 300; j++)
                    {
                        list2.Add(list[0]);
                        list.RemoveAt(0);
                    }
                    mode = PacketFlag.Partial;
                }
                else
                {
                    // The last chunk is the working list itself, so the Clear below empties it and
                    // the Count check then ends the loop.
                    list2 = list;
                    mode = PacketFlag.Complete;
                }
                HistoryPacket packet = new HistoryPacket();
                packet.SetSequence(num2);
                packet.SetRevision(num);
                packet.SetKind(MessageType.History);
                packet.SetMode(mode);
                packet.SetRecords(list2);
                lock (this.GetSyncRoot())
                {
                    byte[] array = HistoryPacket.Serialize(packet);
                    this.PendingPackets.Add(array);
                    this.ReadySignal.Set();
                }
                num += (ushort)list2.Count;
                list2.Clear();
                if (list.Count == 0)
                {
                    break;
                }
            }
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571344), new object[0]);
        }
    }
    /// <summary>
    /// Queues a Login packet with one record stamped with the current local time, whose name and
    /// symbol are the same table string. The sequence is 2 when AccountProvider.GetFlagA returns
    /// true and 1 otherwise.
    /// </summary>
    protected override void OnConnected()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571391), new object[0]);
        HistoryRecord record = new HistoryRecord();
        DateTime now = DateTime.Now;
        record.SetName(StringTable.LookupString(130643996));
        record.SetSymbol(StringTable.LookupString(130643996));
        record.SetYear((ushort)now.Year);
        record.SetMonth((byte)now.Month);
        record.SetDay((byte)now.Day);
        record.SetHour((byte)now.Hour);
        record.SetMinute((byte)now.Minute);
        record.SetSecond((byte)now.Second);
        List<HistoryRecord> list = new List<HistoryRecord>();
        list.Add(record);
        bool flag = AccountProvider.GetFlagA();
        HistoryPacket packet = new HistoryPacket();
        packet.SetRevision(0);
        packet.SetKind(MessageType.Login);
        packet.SetMode(PacketFlag.Complete);
        packet.SetRecords(list);
        packet.SetSequence(flag ? (ushort)2 : (ushort)1);
        lock (this.GetSyncRoot())
        {
            byte[] array = HistoryPacket.Serialize(packet);
            this.PendingPackets.Add(array);
            this.ReadySignal.Set();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571391), new object[0]);
    }
    protected override void ResubscribeAll()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571270), new object[0]);
        // The main form's reply is cast straight to List<ItemKey>; a null or empty result only
        // logs an error, and nothing is queued.
        List<ItemKey> list = (List<ItemKey>)EventRouter.CallMainForm(EventKind.GetWatchlist, -1, this, null);
        if (list == null || list.Count == 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130571733), new object[0]);
        }
        else
        {
            List<HistoryRecord> list2 = new List<HistoryRecord>();
            // Read once, so every record in this batch carries the same timestamp.
            DateTime now = DateTime.Now;
            List<string> list3 = new List<string>();
            foreach (ItemKey current in list)
            {
                // Each key's code becomes the record name and its group becomes the symbol; the
                // names are also collected for the background launch below.
                HistoryRecord record = new HistoryRecord();
                record.SetName(current.GetCode());
                record.SetSymbol(current.GetGroup());
                record.SetYear((ushort)now.Year);
                record.SetMonth((byte)now.Month);
                record.SetDay((byte)now.Day);
                record.SetHour((byte)now.Hour);
                record.SetMinute((byte)now.Minute);
                record.SetSecond((byte)now.Second);
                list2.Add(record);
                list3.Add(record.GetName());
            }
            // A background process starts only when GetTokenB returns null or empty. A rate up to
            // 3600 passes it all watchlist names, exactly 86400 passes one table string instead,
            // and any other rate starts nothing. The Subscribe packet is queued in every case.
            string text = AccountProvider.GetTokenB();
            if (string.IsNullOrEmpty(text))
            {
                if (this.refreshRate <= 3600u)
                {
                    ProcessLauncher.RunInBackground(this.dbPath, list3, true);
                }
                else
                {
                    if (this.refreshRate == 86400u)
                    {
                        list3.Clear();
                        list3.Add(StringTable.LookupString(130571724));
                        ProcessLauncher.RunInBackground(this.dbPath, list3, true);
                    }
                }
            }
            // Sorted with the default comparer; the packet's sequence is the record count.
            list2.Sort();
            HistoryPacket packet = new HistoryPacket();
            packet.SetRevision(0);
            packet.SetKind(MessageType.Subscribe);
            packet.SetMode(PacketFlag.Complete);
            packet.SetRecords(list2);
            packet.SetSequence((ushort)list2.Count);
            lock (this.GetSyncRoot())
            {
                byte[] array = HistoryPacket.Serialize(packet);
                this.PendingPackets.Add(array);
                this.ReadySignal.Set();
            }
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130571775), new object[0]);
        }
    }
}
/// <summary>
/// Window that shows one URL in a browser filling its whole client area.
/// </summary>
public sealed class InfoWindow : Form
{
    private IContainer components;
    private WebBrowser browser;
    public InfoWindow(string url)
    {
        this.InitializeComponent();
        this.browser.Navigate(url);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.browser = new WebBrowser();
        base.SuspendLayout();
        this.browser.Dock = DockStyle.Fill;
        this.browser.Location = new System.Drawing.Point(0, 0);
        this.browser.MinimumSize = new System.Drawing.Size(20, 20);
        this.browser.Name = StringTable.LookupString(130653862);
        this.browser.Size = new System.Drawing.Size(901, 421);
        this.browser.TabIndex = 0;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new System.Drawing.Size(901, 421);
        base.Controls.Add(this.browser);
        this.Name = StringTable.LookupString(130622200);
        this.Text = StringTable.LookupString(130622200);
        base.ResumeLayout(false);
    }
}
