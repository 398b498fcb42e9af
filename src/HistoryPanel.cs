/*
 * A WinForms view that shows one database's name, type, provider and path, lists its tickers and
 * starts history downloads for them. The constructor fills four labels, and their texts then act
 * as the view's whole state: later branches compare them with the path kinds "AlphaCD",
 * "NetworkPath" and "Zenranix" or with StringTable entries. The ticker list is loaded on the first
 * Focus message through HandleFeedCommand, and the same pass enables buttons. Each click picks a
 * date range, from a DateRangeDialog or from the newest stored day, and passes it with the label
 * texts to a HistoryCommandHandler in a seven-item array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

internal sealed class HistoryPanel : FormBase
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel pnlLeft;
    private System.Windows.Forms.Panel pnlLog;
    private System.Windows.Forms.TextBox txtLog;
    private System.Windows.Forms.Panel pnlTop;
    private System.Windows.Forms.Button btnCheckedHistory;
    private System.Windows.Forms.Button btnHistory;
    private System.Windows.Forms.Label lblPathCaption;
    private System.Windows.Forms.Label lblProviderCaption;
    private System.Windows.Forms.Label lblTypeCaption;
    private System.Windows.Forms.Label lblDatabaseCaption;
    private System.Windows.Forms.Panel pnlRight;
    private System.Windows.Forms.Label lblPath;
    private System.Windows.Forms.Label lblProvider;
    private System.Windows.Forms.Label lblDatabaseType;
    private System.Windows.Forms.Label lblDatabase;
    private System.Windows.Forms.CheckBox chkUpdateFromLast;
    private System.Windows.Forms.ListView lstTickers;
    private System.Windows.Forms.ColumnHeader colTicker;
    private System.Windows.Forms.Button btnAllSammiDescription;
    private System.Windows.Forms.Button btnAllHistory;

    /// <summary>
    /// The lblPath text set here later chooses both the ticker source on Focus and the request kind
    /// in btnHistory_Click.
    /// </summary>
    internal HistoryPanel(Panel r, string inName, string inType, string inProvider, string inPath)
    {
        InitializeComponent();

        lblDatabase.Text = inName;
        lblDatabaseType.Text = inType;
        lblProvider.Text = inProvider;
        lblPath.Text = inPath;

        // With this path the list stays in ascending order, which also decides which ticker
        // FindReferenceSymbol sees first.
        if (string.Compare(inPath, "NetworkPath", StringComparison.OrdinalIgnoreCase) == 0)
        {
            lstTickers.Sorting = SortOrder.Ascending;
        }

        this.btnAllSammiDescription.Visible = false;
        this.btnAllHistory.Visible = false;
        // Only btnAllHistory becomes visible, and only when the type equals "Sammi" in any letter
        // case. btnAllSammiDescription stays hidden either way.
        if (string.Compare(inType, "Sammi", StringComparison.OrdinalIgnoreCase) == 0)
        {
            this.btnAllSammiDescription.Visible = false;
            this.btnAllHistory.Visible = true;
        }
    }

    /// <summary>
    /// Only ConsoleLog and Focus are acted on. Other messages fall through, and every call returns
    /// null.
    /// </summary>
    public override object HandleFeedCommand(EventKind message, int arg, object sender, object ancillary)
    {
        object retVal = null;

        switch (message)
        {
            case EventKind.ConsoleLog:
                // A null ancillary is ignored; otherwise its text goes to the log box.
                if (ancillary != null)
                    log(ancillary.ToString());
                break;

            case EventKind.Focus:
                // Loading happens only while the list is empty, so a later Focus neither
                // duplicates tickers nor re-runs the button rules. A source that returns nothing
                // leaves the list empty, and the next Focus tries again.
                if (lstTickers.Items.Count <= 0)
                {
                    bool bHistorical = false;
                    if (string.Compare(lblPath.Text, "AlphaCD", true) == 0)
                    {
                        // bHistorical is set only on the AlphaCD path, and it later gates
                        // btnAllSammiDescription.
                        bHistorical = true;

                        List<string> tickersAlphaCD = ProcessLauncher.GetStringItems(lblDatabase.Text);
                        if ((tickersAlphaCD != null) && (tickersAlphaCD.Count > 0))
                        {
                            foreach (string ticker in tickersAlphaCD)
                            {
                                ListViewItem li = new ListViewItem(ticker);
                                lstTickers.Items.Add(li);
                            }
                        }
                    }
                    else if (string.Compare(lblPath.Text, "NetworkPath", true) == 0)
                    {
                        // The writer is opened on the folder shown in lblDatabase and disposed
                        // right after the symbol list is read.
                        ZenranixWriter2 writer = new ZenranixWriter2(lblDatabase.Text);
                        List<string> tickersMS = writer.ReadSymbolList();
                        writer.Dispose();

                        foreach (string ticker in tickersMS)
                        {
                            ListViewItem li = new ListViewItem(ticker);
                            lstTickers.Items.Add(li);
                        }
                    }
                    else if (string.Compare(lblPath.Text, "Zenranix", true) == 0)
                    {
                        // The alias given to ExportWriter defaults to the type label. Only when
                        // the type matches one table entry can the provider select a different
                        // alias.
                        string alias = null;
                        if (string.Compare(lblDatabaseType.Text, StringTable.LookupString(130629612), true) == 0)
                        {
                            if (string.Compare(lblProvider.Text, StringTable.LookupString(130640862), true) == 0
                                || string.Compare(lblProvider.Text, StringTable.LookupString(130645558), true) == 0
                                || string.Compare(lblProvider.Text, StringTable.LookupString(130645551), true) == 0)
                            {
                                alias = StringTable.LookupString(130645956);
                            }
                            else if (string.Compare(lblProvider.Text, StringTable.LookupString(130640589), true) == 0)
                            {
                                alias = StringTable.LookupString(130645962);
                            }
                            else if (string.Compare(lblProvider.Text, StringTable.LookupString(130640595), true) == 0)
                            {
                                alias = StringTable.LookupString(130646014);
                            }
                            else if (string.Compare(lblProvider.Text, StringTable.LookupString(130621457), true) == 0)
                            {
                                alias = StringTable.LookupString(130619053);
                            }
                            else
                            {
                                alias = lblDatabaseType.Text;
                            }
                        }
                        else
                        {
                            alias = lblDatabaseType.Text;
                        }

                        List<string> aliases = ExportWriter.GetAvailableAliases(lblDatabase.Text, alias);
                        foreach (string ticker in aliases)
                        {
                            ListViewItem li = new ListViewItem(ticker);
                            lstTickers.Items.Add(li);
                        }
                    }

                    // These button rules run for every path kind once loading is done.
                    string dbType = lblDatabaseType.Text;
                    string provider = lblProvider.Text;
                    bool historyType = string.Compare(dbType, StringTable.LookupString(130629612), true) == 0
                        || string.Compare(dbType, StringTable.LookupString(130620606), true) == 0;
                    bool historyProvider = string.Compare(provider, StringTable.LookupString(130629295), true) == 0;

                    if (bHistorical && historyType && historyProvider)
                    {
                        btnAllSammiDescription.Enabled = true;
                    }
                    if (historyType && historyProvider)
                    {
                        btnCheckedHistory.Enabled = true;
                    }
                    if (string.Compare(dbType, StringTable.LookupString(130620576), true) == 0
                        || string.Compare(dbType, StringTable.LookupString(130626359), true) == 0
                        || string.Compare(dbType, StringTable.LookupString(130621495), true) == 0)
                    {
                        btnCheckedHistory.Enabled = true;
                    }
                    // If no rule enabled btnCheckedHistory, the list loses its check boxes, so
                    // items can no longer be checked.
                    if (!btnCheckedHistory.Enabled)
                    {
                        lstTickers.CheckBoxes = false;
                    }
                }
                break;
        }
        return retVal;
    }

    /// <summary>
    /// Runs on each ItemChecked event of the list. The button is enabled while at least one item is
    /// checked and disabled once none are, which overrides what the Focus pass decided.
    /// </summary>
    private void chkLimit10Years_CheckedChanged(object sender, ItemCheckedEventArgs e)
    {
        if (lstTickers.CheckedItems.Count > 0)
        {
            btnCheckedHistory.Enabled = true;
            return;
        }
        btnCheckedHistory.Enabled = false;
    }

    /// <summary>
    /// Returns the database label, the same value used as the folder path elsewhere.
    /// </summary>
    internal string GetSymbol()
    {
        return lblDatabase.Text;
    }

    internal string GetInterval()
    {
        return lblPath.Text;
    }

    internal string GetField()
    {
        return lblProvider.Text;
    }

    /// <summary>
    /// The new modifier hides object.GetType for calls made through HistoryPanel, so GetType() in
    /// this class yields the type label text, not a System.Type.
    /// </summary>
    internal new string GetType()
    {
        return lblDatabaseType.Text;
    }

    private void log(string text)
    {
        // Called off the UI thread, the method re-enters itself through Invoke, which blocks until
        // the UI thread has appended the text. The suffix is therefore added only once, on the UI
        // thread.
        if (txtLog.InvokeRequired)
        {
            txtLog.Invoke(new LogAppender(log), new object[] { text });
            return;
        }
        text += StringTable.LookupString(130614810);
        txtLog.AppendText(text);
    }

    private void btnHistory_Click(object sender, EventArgs e)
    {
        string path = lblDatabase.Text;
        // lblDatabase must name an existing directory; if it does not, a message box is shown and
        // nothing is requested.
        if (!Directory.Exists(path))
        {
            MessageBox.Show(path + StringTable.LookupString(130645996) + path + StringTable.LookupString(130645903), StringTable.LookupString(130620167));
            return;
        }

        // For this type the click is forwarded with btnHistory as sender, and
        // btnCheckedHistory_Click then takes every ticker, not only the checked ones.
        if (string.Compare(StringTable.LookupString(130626359), lblDatabaseType.Text, true) == 0)
        {
            btnCheckedHistory_Click(sender, e);
            return;
        }

        // A label equals at most one of these three path kinds, so at most one request runs; any
        // other path does nothing.
        if (string.Compare(lblPath.Text, "AlphaCD", true) == 0)
        {
            RequestSeriesHistory();
        }
        if (string.Compare(lblPath.Text, "NetworkPath", true) == 0)
        {
            RequestDayDateHistory();
        }
        if (string.Compare(lblPath.Text, "Zenranix", true) == 0)
        {
            RequestRangeHistory();
        }
    }

    /// <summary>
    /// Picks the symbol whose stored history sets where an update starts. The type label is
    /// upper-cased and compared with ==, unlike the case-insensitive comparisons elsewhere. Returns
    /// null when the type or provider matches no branch, or when the ticker list is empty.
    /// </summary>
    private string FindReferenceSymbol()
    {
        string symbol = null;
        string dbType = lblDatabaseType.Text.ToUpper();

        if (dbType == StringTable.LookupString(130620606))
        {
            symbol = StringTable.LookupString(130645925);
        }
        else if (dbType == StringTable.LookupString(130629612))
        {
            if (string.Compare(lblProvider.Text, StringTable.LookupString(130629295), true) == 0)
            {
                symbol = StringTable.LookupString(130645928);
            }
            else if (string.Compare(lblProvider.Text, StringTable.LookupString(130644729), true) == 0
                || string.Compare(lblProvider.Text, StringTable.LookupString(130640862), true) == 0
                || string.Compare(lblProvider.Text, StringTable.LookupString(130640589), true) == 0)
            {
                symbol = StringTable.LookupString(130645852);
            }
            else if (string.Compare(lblProvider.Text, StringTable.LookupString(130645551), true) == 0
                || string.Compare(lblProvider.Text, StringTable.LookupString(130640841), true) == 0)
            {
                symbol = StringTable.LookupString(130645836);
            }
        }
        else if (dbType == StringTable.LookupString(130640623))
        {
            if (lstTickers.Items.Count > 0)
            {
                // The first item is used, so the result follows the list's order and sorting.
                symbol = lstTickers.Items[0].Text;
            }
        }
        else if (dbType == StringTable.LookupString(130620576))
        {
            symbol = StringTable.LookupString(130645884);
        }

        return symbol;
    }

    /// <summary>
    /// Starts one GetEODHistory job for the whole database. args[3] is a fixed table entry rather
    /// than a ticker, and args[4] to args[6] carry the type, path and provider labels.
    /// </summary>
    private void StartHistoryJob(DateTime startDate, DateTime endDate)
    {
        HistoryCommandHandler handler = new HistoryCommandHandler();
        object[] args = new object[7];
        args[0] = lblDatabase.Text;
        args[1] = startDate;
        args[2] = endDate;
        args[3] = StringTable.LookupString(130643996);
        args[4] = GetType();
        args[5] = GetInterval();
        args[6] = GetField();
        handler.StartDataJob(null, null, EventKind.GetEODHistory, -1, this, args);
    }

    private void RequestSeriesHistory()
    {
        DateTime startDate = DateTime.Now.AddDays(-1d);
        // In the update-from-last branch endDate keeps this value of now and only startDate is
        // replaced.
        DateTime endDate = DateTime.Now;

        if (!chkUpdateFromLast.Checked)
        {
            DateRangeDialog dialog = new DateRangeDialog();
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }
            startDate = dialog.GetStartDate();
            endDate = dialog.GetEndDate();
        }
        else
        {
            string symbol = FindReferenceSymbol();
            if (symbol == null || symbol.Length == 0)
            {
                return;
            }

            SeriesData series = ProcessLauncher.LoadDataSeries(symbol, lblDatabase.Text);
            // If the series cannot be loaded, the checkbox is cleared and the method calls itself
            // once more. That second call takes the dialog branch, so the user is asked for a
            // range instead.
            if (series == null)
            {
                log(StringTable.LookupString(130645868));
                chkUpdateFromLast.Checked = false;
                RequestSeriesHistory();
                return;
            }

            // The start becomes the later of one year ago and the newest date in the series, plus
            // one day. A newest date 10 days ago gives a start 9 days ago. An empty series, or one
            // older than a year, gives about 364 days ago, and that fails the 50-day check below.
            startDate = DateTime.Now.AddYears(-1);
            foreach (DateTime date in series.dates)
            {
                if (startDate < date)
                {
                    startDate = date;
                }
            }
            startDate = startDate.AddDays(1d);

            // A start more than 50 days back is logged, the checkbox is cleared, and the recursive
            // call asks for a range through the dialog.
            if (startDate < DateTime.Now.AddDays(-50d))
            {
                log(StringTable.LookupString(130645797) + startDate.ToShortDateString() + StringTable.LookupString(130642116));
                chkUpdateFromLast.Checked = false;
                RequestSeriesHistory();
                return;
            }
        }

        StartHistoryJob(startDate, endDate);
    }

    private void RequestDayDateHistory()
    {
        DateTime startDate = DateTime.Now.AddDays(-1d);
        DateTime endDate = DateTime.Now;

        if (!chkUpdateFromLast.Checked)
        {
            DateRangeDialog dialog = new DateRangeDialog();
            if (dialog.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }
            startDate = dialog.GetStartDate();
            endDate = dialog.GetEndDate();
        }
        else
        {
            string symbol = FindReferenceSymbol();
            if (symbol == null || symbol.Length == 0)
            {
                return;
            }

            ZenranixWriter2 writer = new ZenranixWriter2(lblDatabase.Text);
            int[] dayDates = writer.GetDayDates(symbol);
            writer.Dispose();

            // Here an empty or missing list only logs and clears the checkbox. It returns without
            // opening the dialog.
            if (dayDates == null || dayDates.Length == 0)
            {
                log(StringTable.LookupString(130645868));
                chkUpdateFromLast.Checked = false;
                return;
            }

            // Values are read as yyyymmdd integers. The seed means only values above 20000101
            // count, so a list holding only earlier values yields the seed itself.
            int lastDate = 20000101;
            foreach (int dayDate in dayDates)
            {
                if (lastDate < dayDate)
                {
                    lastDate = dayDate;
                }
            }

            // The seed already has 8 digits, so this check rejects only values of 100000000 or
            // more.
            if (lastDate.ToString().Length != 8)
            {
                log(StringTable.LookupString(130642144));
                return;
            }

            // Dividing by 10000 leaves yyyy, the remainder is mmdd, and dividing that by 100 gives
            // mm with dd left over. A month or day out of range makes the DateTime constructor
            // throw.
            int year = lastDate / 10000;
            int monthDay = lastDate - year * 10000;
            int month = monthDay / 100;
            int day = monthDay - month * 100;
            startDate = new DateTime(year, month, day);
            // Starting the day after the newest stored day keeps that day from being requested
            // again.
            startDate = startDate.AddDays(1d);

            // A start that is too old is only logged; the checkbox stays checked and no dialog
            // follows.
            if (startDate < DateTime.Now.AddDays(-50d))
            {
                log(StringTable.LookupString(130645797) + startDate.ToShortDateString() + StringTable.LookupString(130642116));
                return;
            }
        }

        StartHistoryJob(startDate, endDate);
    }

    private void RequestRangeHistory()
    {
        // The Zenranix path always asks for a range; chkUpdateFromLast is not consulted.
        DateRangeDialog dialog = new DateRangeDialog();
        if (dialog.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }
        StartHistoryJob(dialog.GetStartDate(), dialog.GetEndDate());
    }

    private void btnCheckedHistory_Click(object sender, EventArgs e)
    {
        List<string> tickers = new List<string>();
        foreach (ListViewItem item in lstTickers.Items)
        {
            // When forwarded from btnHistory_Click the sender is btnHistory, so every ticker is
            // taken. From its own button, only checked items are.
            if (sender.Equals(btnHistory))
            {
                tickers.Add(item.Text);
            }
            else if (item.Checked)
            {
                tickers.Add(item.Text);
            }
        }

        // An empty selection shows a message before any dialog opens.
        if (tickers.Count == 0)
        {
            MessageBox.Show(StringTable.LookupString(130642061));
            return;
        }

        DateRangeDialog dialog = new DateRangeDialog();
        if (dialog.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        DateTime startDate = dialog.GetStartDate();
        DateTime endDate = dialog.GetEndDate();

        HistoryCommandHandler handler = new HistoryCommandHandler();
        object[] args = new object[7];
        args[0] = lblDatabase.Text;
        args[1] = startDate;
        args[2] = endDate;
        args[4] = GetType();
        args[5] = GetInterval();
        args[6] = GetField();
        // One array is reused: args[3] is replaced by the next ticker before each
        // HandleFeedCommand call, one call per ticker in list order.
        foreach (string ticker in tickers)
        {
            args[3] = ticker.ToString();
            handler.HandleFeedCommand(EventKind.GetEODHistory, -1, this, args);
        }
    }

    private void btnAllSammiDescription_Click(object sender, EventArgs e)
    {
        HistoryCommandHandler handler = new HistoryCommandHandler();
        object[] args = new object[7];
        args[0] = lblDatabase.Text;
        // This layout differs from the date-range jobs: args[1] is null, and args[2] and args[3]
        // both hold the same table entry. The job goes through StartDataJob with GetCurrent.
        args[1] = null;
        args[2] = StringTable.LookupString(130643996);
        args[3] = StringTable.LookupString(130643996);
        args[4] = GetType();
        args[5] = GetInterval();
        args[6] = GetField();
        handler.StartDataJob(null, null, EventKind.GetCurrent, -1, this, args);
    }

    /// <summary>
    /// Lets the user edit the tickers as lines. Cancel keeps the list, and OK replaces it wholesale
    /// with unchecked items. An empty result leaves the list empty, so the next Focus reloads it
    /// from the source.
    /// </summary>
    private void btnAllHistory_Click(object sender, EventArgs e)
    {
        List<string> tickers = new List<string>();
        foreach (ListViewItem item in lstTickers.Items)
        {
            tickers.Add(item.Text);
        }

        LineListDialog dialog = new LineListDialog();
        dialog.SetLines(tickers);
        if (dialog.ShowDialog() == DialogResult.Cancel)
        {
            return;
        }

        tickers = dialog.GetLines();
        lstTickers.Items.Clear();
        foreach (string ticker in tickers)
        {
            lstTickers.Items.Add(ticker);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The null check covers components being unassigned; base disposal still runs for the
        // child controls.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// pnlLeft docks left and holds a fixed-height top strip above the log box, and pnlRight fills
    /// the rest. The list's ItemChecked is wired to chkLimit10Years_CheckedChanged.
    /// chkUpdateFromLast, btnCheckedHistory and btnAllSammiDescription all start hidden and
    /// disabled. Control names, captions and the font name come from StringTable.
    /// </summary>
    private void InitializeComponent()
    {
        this.pnlLeft = new System.Windows.Forms.Panel();
        this.pnlLog = new System.Windows.Forms.Panel();
        this.txtLog = new System.Windows.Forms.TextBox();
        this.pnlTop = new System.Windows.Forms.Panel();
        this.btnAllHistory = new System.Windows.Forms.Button();
        this.lstTickers = new System.Windows.Forms.ListView();
        this.colTicker = new System.Windows.Forms.ColumnHeader();
        this.chkUpdateFromLast = new System.Windows.Forms.CheckBox();
        this.btnAllSammiDescription = new System.Windows.Forms.Button();
        this.btnCheckedHistory = new System.Windows.Forms.Button();
        this.btnHistory = new System.Windows.Forms.Button();
        this.lblPathCaption = new System.Windows.Forms.Label();
        this.lblProviderCaption = new System.Windows.Forms.Label();
        this.lblTypeCaption = new System.Windows.Forms.Label();
        this.lblPath = new System.Windows.Forms.Label();
        this.lblProvider = new System.Windows.Forms.Label();
        this.lblDatabaseType = new System.Windows.Forms.Label();
        this.lblDatabase = new System.Windows.Forms.Label();
        this.lblDatabaseCaption = new System.Windows.Forms.Label();
        this.pnlRight = new System.Windows.Forms.Panel();
        this.pnlLeft.SuspendLayout();
        this.pnlLog.SuspendLayout();
        this.pnlTop.SuspendLayout();
        this.SuspendLayout();
        //
        // pnlLeft
        //
        this.pnlLeft.Controls.Add(this.pnlLog);
        this.pnlLeft.Controls.Add(this.pnlTop);
        this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        this.pnlLeft.Location = new System.Drawing.Point(0, 0);
        this.pnlLeft.Name = StringTable.LookupString(130625387);
        this.pnlLeft.Size = new System.Drawing.Size(617, 287);
        this.pnlLeft.TabIndex = 0;
        //
        // pnlLog
        //
        this.pnlLog.Controls.Add(this.txtLog);
        this.pnlLog.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlLog.Location = new System.Drawing.Point(0, 205);
        this.pnlLog.Name = StringTable.LookupString(130621804);
        this.pnlLog.Size = new System.Drawing.Size(617, 82);
        this.pnlLog.TabIndex = 3;
        //
        // txtLog
        //
        this.txtLog.BackColor = System.Drawing.SystemColors.Window;
        this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
        this.txtLog.Location = new System.Drawing.Point(0, 0);
        this.txtLog.Multiline = true;
        this.txtLog.Name = StringTable.LookupString(130641993);
        this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.txtLog.Size = new System.Drawing.Size(617, 82);
        this.txtLog.TabIndex = 0;
        //
        // pnlTop
        //
        this.pnlTop.BackColor = System.Drawing.Color.OldLace;
        this.pnlTop.Controls.Add(this.btnAllHistory);
        this.pnlTop.Controls.Add(this.lstTickers);
        this.pnlTop.Controls.Add(this.chkUpdateFromLast);
        this.pnlTop.Controls.Add(this.btnAllSammiDescription);
        this.pnlTop.Controls.Add(this.btnCheckedHistory);
        this.pnlTop.Controls.Add(this.btnHistory);
        this.pnlTop.Controls.Add(this.lblPathCaption);
        this.pnlTop.Controls.Add(this.lblProviderCaption);
        this.pnlTop.Controls.Add(this.lblTypeCaption);
        this.pnlTop.Controls.Add(this.lblPath);
        this.pnlTop.Controls.Add(this.lblProvider);
        this.pnlTop.Controls.Add(this.lblDatabaseType);
        this.pnlTop.Controls.Add(this.lblDatabase);
        this.pnlTop.Controls.Add(this.lblDatabaseCaption);
        this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
        this.pnlTop.Location = new System.Drawing.Point(0, 0);
        this.pnlTop.Name = StringTable.LookupString(130642040);
        this.pnlTop.Size = new System.Drawing.Size(617, 205);
        this.pnlTop.TabIndex = 2;
        //
        // btnAllHistory
        //
        this.btnAllHistory.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
        this.btnAllHistory.Location = new System.Drawing.Point(533, 37);
        this.btnAllHistory.Name = StringTable.LookupString(130642027);
        this.btnAllHistory.Size = new System.Drawing.Size(75, 40);
        this.btnAllHistory.TabIndex = 20;
        this.btnAllHistory.Text = StringTable.LookupString(130641933);
        this.btnAllHistory.UseVisualStyleBackColor = false;
        this.btnAllHistory.Click += new System.EventHandler(this.btnAllHistory_Click);
        //
        // lstTickers
        //
        this.lstTickers.BackColor = System.Drawing.Color.LightCyan;
        this.lstTickers.CheckBoxes = true;
        this.lstTickers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colTicker});
        this.lstTickers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lstTickers.Location = new System.Drawing.Point(413, 37);
        this.lstTickers.Name = StringTable.LookupString(130641956);
        this.lstTickers.Size = new System.Drawing.Size(203, 158);
        this.lstTickers.TabIndex = 19;
        this.lstTickers.UseCompatibleStateImageBehavior = false;
        this.lstTickers.View = System.Windows.Forms.View.Details;
        this.lstTickers.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.chkLimit10Years_CheckedChanged);
        //
        // colTicker
        //
        this.colTicker.Width = 179;
        //
        // chkUpdateFromLast
        //
        this.chkUpdateFromLast.AutoSize = true;
        this.chkUpdateFromLast.Enabled = false;
        this.chkUpdateFromLast.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.chkUpdateFromLast.Location = new System.Drawing.Point(14, 105);
        this.chkUpdateFromLast.Name = StringTable.LookupString(130642388);
        this.chkUpdateFromLast.RightToLeft = System.Windows.Forms.RightToLeft.No;
        this.chkUpdateFromLast.Size = new System.Drawing.Size(135, 17);
        this.chkUpdateFromLast.TabIndex = 18;
        this.chkUpdateFromLast.Text = StringTable.LookupString(130642380);
        this.chkUpdateFromLast.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.chkUpdateFromLast.UseVisualStyleBackColor = true;
        this.chkUpdateFromLast.Visible = false;
        //
        // btnAllSammiDescription
        //
        this.btnAllSammiDescription.BackColor = System.Drawing.SystemColors.Control;
        this.btnAllSammiDescription.Enabled = false;
        this.btnAllSammiDescription.Location = new System.Drawing.Point(12, 123);
        this.btnAllSammiDescription.Name = StringTable.LookupString(130642401);
        this.btnAllSammiDescription.Size = new System.Drawing.Size(174, 25);
        this.btnAllSammiDescription.TabIndex = 15;
        this.btnAllSammiDescription.Text = StringTable.LookupString(130642317);
        this.btnAllSammiDescription.UseVisualStyleBackColor = false;
        this.btnAllSammiDescription.Visible = false;
        this.btnAllSammiDescription.Click += new System.EventHandler(this.btnAllSammiDescription_Click);
        //
        // btnCheckedHistory
        //
        this.btnCheckedHistory.BackColor = System.Drawing.SystemColors.Control;
        this.btnCheckedHistory.Enabled = false;
        this.btnCheckedHistory.Location = new System.Drawing.Point(12, 148);
        this.btnCheckedHistory.Name = StringTable.LookupString(130642345);
        this.btnCheckedHistory.Size = new System.Drawing.Size(174, 25);
        this.btnCheckedHistory.TabIndex = 15;
        this.btnCheckedHistory.Text = StringTable.LookupString(130642244);
        this.btnCheckedHistory.UseVisualStyleBackColor = false;
        this.btnCheckedHistory.Visible = false;
        this.btnCheckedHistory.Click += new System.EventHandler(this.btnCheckedHistory_Click);
        //
        // btnHistory
        //
        this.btnHistory.BackColor = System.Drawing.SystemColors.Control;
        this.btnHistory.Location = new System.Drawing.Point(12, 177);
        this.btnHistory.Name = StringTable.LookupString(130642297);
        this.btnHistory.Size = new System.Drawing.Size(174, 25);
        this.btnHistory.TabIndex = 14;
        this.btnHistory.Text = StringTable.LookupString(130642196);
        this.btnHistory.UseVisualStyleBackColor = false;
        this.btnHistory.Click += new System.EventHandler(this.btnHistory_Click);
        //
        // lblPathCaption
        //
        this.lblPathCaption.AutoSize = true;
        this.lblPathCaption.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblPathCaption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.lblPathCaption.Location = new System.Drawing.Point(11, 86);
        this.lblPathCaption.Name = StringTable.LookupString(130640515);
        this.lblPathCaption.Size = new System.Drawing.Size(72, 13);
        this.lblPathCaption.TabIndex = 5;
        this.lblPathCaption.Text = StringTable.LookupString(130640566);
        //
        // lblProviderCaption
        //
        this.lblProviderCaption.AutoSize = true;
        this.lblProviderCaption.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblProviderCaption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.lblProviderCaption.Location = new System.Drawing.Point(10, 64);
        this.lblProviderCaption.Name = StringTable.LookupString(130615198);
        this.lblProviderCaption.Size = new System.Drawing.Size(31, 13);
        this.lblProviderCaption.TabIndex = 4;
        this.lblProviderCaption.Text = StringTable.LookupString(130640547);
        //
        // lblTypeCaption
        //
        this.lblTypeCaption.AutoSize = true;
        this.lblTypeCaption.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblTypeCaption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.lblTypeCaption.Location = new System.Drawing.Point(10, 42);
        this.lblTypeCaption.Name = StringTable.LookupString(130615258);
        this.lblTypeCaption.Size = new System.Drawing.Size(55, 13);
        this.lblTypeCaption.TabIndex = 7;
        this.lblTypeCaption.Text = StringTable.LookupString(130615770);
        //
        // lblPath
        //
        this.lblPath.Location = new System.Drawing.Point(95, 86);
        this.lblPath.Name = StringTable.LookupString(130642184);
        this.lblPath.Size = new System.Drawing.Size(66, 16);
        this.lblPath.TabIndex = 6;
        this.lblPath.Text = StringTable.LookupString(130640450);
        //
        // lblProvider
        //
        this.lblProvider.Location = new System.Drawing.Point(95, 64);
        this.lblProvider.Name = StringTable.LookupString(130642212);
        this.lblProvider.Size = new System.Drawing.Size(66, 13);
        this.lblProvider.TabIndex = 6;
        this.lblProvider.Text = StringTable.LookupString(130640450);
        //
        // lblDatabaseType
        //
        this.lblDatabaseType.Location = new System.Drawing.Point(95, 43);
        this.lblDatabaseType.Name = StringTable.LookupString(130642644);
        this.lblDatabaseType.Size = new System.Drawing.Size(66, 12);
        this.lblDatabaseType.TabIndex = 6;
        this.lblDatabaseType.Text = StringTable.LookupString(130640450);
        //
        // lblDatabase
        //
        this.lblDatabase.Location = new System.Drawing.Point(95, 6);
        this.lblDatabase.Name = StringTable.LookupString(130642630);
        this.lblDatabase.Size = new System.Drawing.Size(516, 34);
        this.lblDatabase.TabIndex = 6;
        this.lblDatabase.Text = StringTable.LookupString(130642676);
        this.lblDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        //
        // lblDatabaseCaption
        //
        this.lblDatabaseCaption.AutoSize = true;
        this.lblDatabaseCaption.Font = new System.Drawing.Font(StringTable.LookupString(130625288), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblDatabaseCaption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
        this.lblDatabaseCaption.Location = new System.Drawing.Point(10, 17);
        this.lblDatabaseCaption.Name = StringTable.LookupString(130622425);
        this.lblDatabaseCaption.Size = new System.Drawing.Size(47, 13);
        this.lblDatabaseCaption.TabIndex = 6;
        this.lblDatabaseCaption.Text = StringTable.LookupString(130640450);
        //
        // pnlRight
        //
        this.pnlRight.BackColor = System.Drawing.Color.White;
        this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlRight.Location = new System.Drawing.Point(617, 0);
        this.pnlRight.Name = StringTable.LookupString(130642524);
        this.pnlRight.Size = new System.Drawing.Size(28, 287);
        this.pnlRight.TabIndex = 1;
        //
        // HistoryPanel
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.pnlRight);
        this.Controls.Add(this.pnlLeft);
        this.Name = StringTable.LookupString(130642499);
        this.Size = new System.Drawing.Size(645, 287);
        this.pnlLeft.ResumeLayout(false);
        this.pnlLog.ResumeLayout(false);
        this.pnlLog.PerformLayout();
        this.pnlTop.ResumeLayout(false);
        this.pnlTop.PerformLayout();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Lets log pass itself to Control.Invoke so that it runs again on the UI thread.
    /// </summary>
    private delegate void LogAppender(string text);
}
