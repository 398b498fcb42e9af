/*
 * A form panel that shows a live list of tickers with their price and timestamp, driven by the
 * main form through HandleFeedCommand. The CONNECT menu item registers batches of default symbols
 * with the WatchlistManager singleton. Ticks then arrive as TickData commands, and Update adds or
 * refreshes rows; m_listViewMap is keyed by title so each ticker gets one row. Updates are shown
 * only while the panel has focus, are marshalled to the UI thread, and are dropped while another
 * thread holds the panel's lock. Selected rows can be backfilled for the last one or five minutes
 * through the main form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class WatchlistPanel2 : FormBase
{
    #region Private Members

    private ListView m_tickerListView;
    /// <summary>
    /// When true, Update repaints the price even if price and delta are unchanged. It is re-read
    /// from AccountProvider in the constructor and in Disconnect.
    /// </summary>
    private bool m_bShowLTP = false;
    /// <summary>
    /// Kept so the completion callback can read the image list the main form hands back as extra
    /// state.
    /// </summary>
    private DispatchAsyncResult m_asyncResult;
    /// <summary>
    /// Maps a row title to its ListViewItem. It must stay in step with m_tickerListView.Items,
    /// which is why Disconnect clears both under one lock.
    /// </summary>
    private Hashtable m_listViewMap = new Hashtable();
    /// <summary>
    /// Set by the Focus command; while it is false, Update discards every tick.
    /// </summary>
    private bool m_bIsFocus = false;

    private IContainer components = null;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem sampleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem selectToolStripMenuItem;
    #endregion Private Members

    #region Constructor and destructor

    public WatchlistPanel2()
    {
        InitializeComponent();

        m_tickerListView.Columns.Add("TICKER", 90, HorizontalAlignment.Left);
        m_tickerListView.Columns.Add("PRICE", 70, HorizontalAlignment.Right);
        m_tickerListView.Columns.Add("RESOLUTION", 135, HorizontalAlignment.Right);

        // Asks the main form for UI resources asynchronously. MfPlugin_ExecuteCommandAsync runs
        // when the call completes and sets the menu image and the CONNECT label.
        m_asyncResult = EventRouter.BeginCallMainForm(new AsyncCallback(MfPlugin_ExecuteCommandAsync), null, EventKind.GetUIResource, 0, this, null);

        // Replaces the map created by the field initialiser with another empty one.
        m_listViewMap = new Hashtable();
        m_bShowLTP = AccountProvider.GetFlagB();

        // Add event handler for right mouse click event
        m_tickerListView.MouseDown += new System.Windows.Forms.MouseEventHandler(m_tickerListView_OnMouseDown);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    #endregion Constructor

    #region UI Handlers

    /// <summary>
    /// Lays out a menu strip docked above a details-view list with a dark grey background. The
    /// CONNECT toggle and the SELECT_ALL item are wired to their click handlers here.
    /// </summary>
    private void InitializeComponent()
    {
        this.menuStrip1 = new System.Windows.Forms.MenuStrip();
        this.sampleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.selectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.m_tickerListView = new ListView();
        this.menuStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // menuStrip1
        // 
        this.menuStrip1.BackColor = System.Drawing.SystemColors.Control;
        this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.sampleToolStripMenuItem,
        this.connectToolStripMenuItem,
        this.selectToolStripMenuItem});
        this.menuStrip1.Location = new System.Drawing.Point(0, 0);
        this.menuStrip1.Name = "menuStrip1";
        this.menuStrip1.Size = new System.Drawing.Size(353, 24);
        this.menuStrip1.TabIndex = 0;
        this.menuStrip1.Text = "menuStrip1";
        // 
        // sampleToolStripMenuItem
        // 
        this.sampleToolStripMenuItem.Name = "sampleToolStripMenuItem";
        this.sampleToolStripMenuItem.Size = new System.Drawing.Size(12, 20);
        // 
        // connectToolStripMenuItem
        // 
        this.connectToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
        this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
        this.connectToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
        this.connectToolStripMenuItem.Text = "CONNECT";
        this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
        // 
        // selectToolStripMenuItem
        // 
        this.selectToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
        this.selectToolStripMenuItem.Name = "selectToolStripMenuItem";
        this.selectToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
        this.selectToolStripMenuItem.Text = "SELECT_ALL";
        this.selectToolStripMenuItem.Click += new System.EventHandler(this.selectToolStripMenuItem_Click);
        // 
        // m_tickerListView
        // 
        this.m_tickerListView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(52)))), ((int)(((byte)(52)))));
        this.m_tickerListView.Dock = System.Windows.Forms.DockStyle.Fill;
        this.m_tickerListView.ForeColor = System.Drawing.Color.White;
        this.m_tickerListView.Location = new System.Drawing.Point(0, 24);
        this.m_tickerListView.Name = "m_tickerListView";
        this.m_tickerListView.Size = new System.Drawing.Size(353, 191);
        this.m_tickerListView.TabIndex = 1;
        this.m_tickerListView.UseCompatibleStateImageBehavior = false;
        this.m_tickerListView.View = System.Windows.Forms.View.Details;
        // 
        // SelectTickerControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.m_tickerListView);
        this.Controls.Add(this.menuStrip1);
        this.ForeColor = System.Drawing.Color.White;
        this.Name = "SelectTickerControl";
        this.Size = new System.Drawing.Size(353, 215);
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion UI Handlers

    #region Command Handlers

    /// <summary>
    /// Handles feed command messages.
    /// </summary>
    /// <param name="command">Command</param>
    /// <param name="numInt">Int - Used to send simple numbers</param>
    /// <param name="data">Data depends on the command type</param>
    /// <param name="dataResp">Payload depends on the command type</param>
    public override object HandleFeedCommand(EventKind command, int numInt, object data, object dataResp)
    {
        // Stays null for every command except GetTickerList, so callers get null back for all
        // other commands.
        object DataResp = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130548893), new object[] { command });
        switch (command)
        {
            case EventKind.Focus:
                {
                    // Any non-zero numInt means focused; zero means not focused.
                    m_bIsFocus = (numInt != 0);
                    break;
                }

            case EventKind.TickData:
            // Ticks whose payload is not a TrackedItem are ignored.
            if (dataResp is TrackedItem)
                {
                    Update((TrackedItem)dataResp);
                }
                break;

            case EventKind.ConfigChange:
                // Runs only while connected, when the menu offers DISCONNECT. It re-registers the
                // subscriptions, then clears all rows and re-reads the show flag, so rows are
                // rebuilt from later ticks.
                if (string.Compare(this.connectToolStripMenuItem.Text, "DISCONNECT", true) == 0)
                {
                    WatchlistManager manager = WatchlistManager.GetInstance();
                    manager.RemoveEntries(this);

                    Connect();
                    Disconnect();
                }
                break;

            case EventKind.GetTickerList:
            {
                // The cast throws if dataResp is not a boxed bool. Callers send true to get only
                // the selection, or false to get every row.
                bool bSelectedOnly = (bool)(dataResp);                 
                if (bSelectedOnly)
                {
                    // With nothing selected, the response stays null rather than becoming an empty
                    // list.
                    if (m_tickerListView.SelectedItems.Count > 0)
                    {
                        List<ItemKey> objList = new List<ItemKey>();
                        foreach (ListViewItem item in m_tickerListView.SelectedItems)
                        {
                            string strName = item.Text;
                            // Tag holds the short title stored when Update created the row; the
                            // row text is used as both the first and second ItemKey argument.
                            string strDisplayName = item.Tag.ToString();
                            ItemKey symbolResponse = new ItemKey(strName, strName, strDisplayName);
                            objList.Add(symbolResponse);
                        }
                        DataResp = objList;
                    }
                }
                else
                {
                    List<ItemKey> objList = new List<ItemKey>();
                    foreach (ListViewItem item in m_tickerListView.Items)
                    {
                        string strName = item.Text;
                        string strDisplayName = item.Tag.ToString();
                        ItemKey symbolResponse = new ItemKey(strName, strName, strDisplayName);
                        objList.Add(symbolResponse);
                    }
                    DataResp = objList;
                }
                break;
            }

            case EventKind.GetNSESymbols:

                break;
        }

        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130548897), new object[] { command });
        return DataResp;
    }
    private void MfPlugin_ExecuteCommandAsync(IAsyncResult asyncResult)
    {
        // Sleep 100 milliseconds to make sure the async result being push back to the caller.
        Thread.Sleep(100);
        // Proceeds only when the call has completed and the main form supplied extra state;
        // otherwise the menu keeps its initial layout.
        if (asyncResult.IsCompleted && m_asyncResult.GetExtraState() != null)
        {
            // The callback may arrive on a worker thread, so it re-invokes itself on the UI
            // thread, and that second pass takes the else branch.
            if (this.InvokeRequired)
            {
                AsyncRefreshCallback call = new AsyncRefreshCallback(MfPlugin_ExecuteCommandAsync);
                this.Invoke(call, new object[]{asyncResult});
            }
            else
            {
               // If the extra state is not an ImageList, the menu is left unchanged.
               ImageList imgList = m_asyncResult.GetExtraState() as ImageList;
               if (null == imgList)
                   return;

                // Index 3 is the image also used for the disconnected state in
                // connectToolStripMenuItem_Click, while index 4 marks the connected state.
                this.sampleToolStripMenuItem.Image = imgList.Images[3];
                this.connectToolStripMenuItem.Text = "CONNECT";
            }
        }
    }

    #endregion Command Handlers

    #region Private members

    /// <summary>
    /// Builds a fresh context menu on each right click and assigns it to the form, replacing any
    /// earlier one.
    /// </summary>
    private void m_tickerListView_OnMouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right)
            return;
        
        ContextMenu contextMenu1 = new ContextMenu();
        int nSelectedItems = m_tickerListView.SelectedItems.Count;
        MenuItem item1 = new MenuItem();

        item1.Text = "Load from Date";
        // Disabled when nothing is selected, so the backfill submenu can't be reached; with a
        // selection, its two children call subMenu_Backfill_Click.
        if (nSelectedItems == 0)
            item1.Enabled = false;
        contextMenu1.MenuItems.Add(item1);

        MenuItem item2 = null;
        string strResolution = "tick";
        if (string.Compare("tick", strResolution, true) == 0)
        {
            item2 = new MenuItem();
            item2.Text = "Last 1 mins";
            item2.Click += new System.EventHandler(this.subMenu_Backfill_Click);
            item1.MenuItems.Add(item2);

            item2 = new MenuItem();
            item2.Text = "Last 5 mins";
            item2.Click += new System.EventHandler(this.subMenu_Backfill_Click);
            item1.MenuItems.Add(item2);
        }

        this.ContextMenu = contextMenu1;
    }

    /// <summary>
    /// Maps the clicked item's text to minutes ("Last 1 mins" gives 1, "Last 5 mins" gives 5). Any
    /// other text returns without sending a request, so both menu texts must stay exactly as
    /// written.
    /// </summary>
    private void subMenu_Backfill_Click(object sender, EventArgs e)
    {
        MenuItem item = sender as MenuItem;
        if (null == item)
            return;

        int nBFTime = 0;
        switch (item.Text)
        {
            case "Last 1 mins":
                nBFTime = 1;
                break;

            case "Last 5 mins":
                nBFTime = 5;
                break;

            default:
                break;
        }

        if (nBFTime <= 0)
            return;

        // Sends one asynchronous Backfill_Int request per selected row, with the minutes in
        // numInt. The three-slot argument array holds an ItemKey with the row text as code and
        // group N/A, the unsigned value 60, and null. No callback is passed, so completion is not
        // observed.
        foreach (ListViewItem itemFeed in m_tickerListView.SelectedItems)
        {
            object[] optionalArgs = new object[3];
            ItemKey symbolResponse = new ItemKey();
            symbolResponse.SetCode(itemFeed.Text);
            symbolResponse.SetGroup("N/A");
            optionalArgs[0] = symbolResponse;
            optionalArgs[1] = 60u;
            optionalArgs[2] = null;

            EventRouter.BeginCallMainForm(
                null,
                null, EventKind.Backfill_Int,
                nBFTime, this, optionalArgs);
        }
    }

    /// <summary>
    /// Update Watchlist
    /// </summary>
    /// <param name="data"></param>
    private void Update(TrackedItem data)
    {
        // Checked before marshalling, so ticks that arrive while the panel is unfocused never
        // reach the UI thread.
        if (m_bIsFocus == false)
        {
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130548772), new object[0]);
            return;
        }

        // Re-runs itself on the list view's thread through Invoke, which blocks the caller until
        // the update has finished.
        if (m_tickerListView.InvokeRequired == true)
        {
            m_tickerListView.Invoke(new TickUpdateCallback(Update), new object[] { data });
            return;
        }

        // TryEnter does not wait, so a tick arriving while Disconnect or another update holds the
        // lock is dropped, not queued. The return comes before the try, so the Exit in finally
        // runs only after a successful TryEnter.
        if (Monitor.TryEnter(this) == false)
            return;

        try
        {
            foreach (TrackRecord td in data.GetItem().GetItems())
            {
                // Rows are keyed by Title, so records sharing a title share one row.
                string strKey = td.Title();
                ListViewItem item = m_listViewMap[strKey] as ListViewItem;

                if (item == null)
                {
                    // A new row shows the close value with two decimals (1234.5 shows as 1,234.50
                    // under an English culture) and the timestamp in its default string form.
                    string[] list = new string[3];
                    list[0] = td.Title();
                    list[1] = td.CloseValue().ToString("N2");
                    list[2] = td.Timestamp().ToString();

                    item = new ListViewItem(list);
                    item.Tag = td.ShortTitle();

                    m_tickerListView.Items.Add(item);
                    // Add to hash table
                    m_listViewMap[strKey] = item;
                    // Per-subitem colours set later take effect only while this is false.
                    item.UseItemStyleForSubItems = false;
                }
                else
                {
                    ListViewItem.ListViewSubItem subItem1 = item.SubItems[1];
                    ListViewItem.ListViewSubItem subItem2 = item.SubItems[2];                        
                    // The timestamp is refreshed on every tick, even when the price cell is left
                    // alone.
                    subItem2.Text = td.Timestamp().ToString();

                    // The price cell is revisited only if the price moved, the delta is non-zero,
                    // or m_bShowLTP forces it.
                    if (td.CurrentPrice() != td.PriorPrice() || td.Delta() != 0f || m_bShowLTP == true)
                    {
                        string strOldValue = subItem1.Text;
                        // The value is rounded to four places but shown with N2, so the comparison
                        // can see changes the text does not show. For example, an old 100.00
                        // against a new 100.004 counts as a rise and turns green while the text
                        // still reads 100.00.
                        decimal newValue = Math.Round((decimal)(float)td.CloseValue(), 4);
                        decimal oldValue;
                        if (decimal.TryParse(strOldValue, out oldValue))
                        {
                            // If the price is unchanged but the delta is non-zero, the cell is
                            // reset to the list's background grey.
                            if (oldValue == newValue)
                            {
                                if (td.Delta() != 0f)
                                    subItem1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(52)))), ((int)(((byte)(52)))));
                            }
                            else if (newValue > oldValue)
                            {
                                subItem1.BackColor = System.Drawing.Color.DarkGreen;
                                subItem1.Text = newValue.ToString("N2");
                            }
                            else
                            {
                                subItem1.BackColor = System.Drawing.Color.Red;
                                subItem1.Text = newValue.ToString("N2");
                            }
                        }
                        else
                        {
                            // Text that does not parse as a decimal in the current culture is kept
                            // and drawn in black.
                            subItem1.ForeColor = System.Drawing.Color.Black;
                        }
                    }                        
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged, not rethrown, so a failing record ends the rest of this batch
            // but not later ticks.
            Logger.LogExceptionWithMessage("SelectTickerControl::Update ", ex);
        }
        finally
        {
            System.Threading.Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Clears the list of tickers.
    /// </summary>
    void Disconnect()
    {
        // This runs before the thread check, so a call from a worker thread reads the flag twice,
        // once here and again on the UI pass.
        m_bShowLTP = AccountProvider.GetFlagB();
        if (m_tickerListView.InvokeRequired)
        {
            m_tickerListView.Invoke(new ClearCallback(Disconnect), new object[] { });
            return;
        }
            
        // Uses the same lock that Update takes with TryEnter, so ticks arriving during the clear
        // are dropped.
        lock (this)
        {
            m_tickerListView.Items.Clear();
            m_listViewMap.Clear();
        }
    }

    /// <summary>
    /// Always removes this panel's entries first. From CONNECT it re-registers through Connect and
    /// offers DISCONNECT; from DISCONNECT it only changes the label and image back, so the entries
    /// stay removed.
    /// </summary>
    private void connectToolStripMenuItem_Click(object sender, EventArgs e)
    {
        WatchlistManager manager = WatchlistManager.GetInstance();
        manager.RemoveEntries(this);

        if (string.Compare(this.connectToolStripMenuItem.Text, "CONNECT", true) == 0)
        {
            // Change menu item name to Disconnect
            ImageList imgList = (ImageList)EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
            this.sampleToolStripMenuItem.Image = imgList.Images[4];
            this.connectToolStripMenuItem.Text = "DISCONNECT";
            Connect();
            return;
        }

        if (string.Compare(this.connectToolStripMenuItem.Text, "DISCONNECT", true) == 0)
        {
            ImageList imgList = (ImageList)EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
            this.sampleToolStripMenuItem.Image = imgList.Images[3];
            this.connectToolStripMenuItem.Text = "CONNECT";
        }
    }

    /// <summary>
    /// Does not change the selection. It requires rows to be selected already, otherwise shows a
    /// message box; then it pops up the same two backfill choices at point (90, 0) of the list
    /// view.
    /// </summary>
    private void selectToolStripMenuItem_Click(object sender, EventArgs e)
    {
        ContextMenu contextMenu1 = new ContextMenu();
        int nSelectedItems = m_tickerListView.SelectedItems.Count;
        if (nSelectedItems == 0)
        {
            MessageBox.Show(StringTable.LookupString(130549225), StringTable.LookupString(130549091));
            return;
        }

        MenuItem item = null;
        string strResolution = "tick";
        if (string.Compare("tick", strResolution, true) == 0)
        {
            item = new MenuItem();
            item.Text = "Last 1 mins";
            item.Click += new System.EventHandler(this.subMenu_Backfill_Click);
            contextMenu1.MenuItems.Add(item);

            item = new MenuItem();
            item.Text = "Last 5 mins";
            item.Click += new System.EventHandler(this.subMenu_Backfill_Click);
            contextMenu1.MenuItems.Add(item);
        }

        // This menu also stays as the form's context menu until the next right click replaces it.
        this.ContextMenu = contextMenu1;
        contextMenu1.Show(m_tickerListView, new System.Drawing.Point(90, 0));
    }

    /// <summary>
    /// Connect
    /// </summary>
    void Connect()
    {
        // Splits the default symbol list into TickMessage batches of up to 186 symbols and joins
        // each batch's symbols with ^. The joined string is placed into the template, and each
        // batch is registered with the manager using the configured timeout.
        WatchlistManager manager = WatchlistManager.GetInstance();
        int nTimeout = FeedSettings.GetTimeoutInterval();
        List<string> allsymbols = NameStore.LoadDefaultItems();
        string strTemplate = StringTable.LookupString(130548803);
        // Removes this panel's earlier entries so repeated connects do not register the same
        // symbols twice.
        manager.RemoveEntries(this);

        TickMessage message = null;
        string strSymbol = null;
        QuoteSettings quoteSettings = null;
        // Nothing is subscribed when the main form does not answer with QuoteSettings.
        object response = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
        quoteSettings = response as QuoteSettings;
        if (quoteSettings == null)
        {
            return;
        }

        for (int j = 0; j < allsymbols.Count; j++)
        {
            // When the quote settings are not enabled, only index 0 passes, so exactly one symbol
            // is registered no matter how long the list is.
            if (quoteSettings.GetEnabled() || j < 1)
            {
                // Batches start at j = 0, 186, 372 and so on; at each boundary after the first,
                // the finished batch is registered before a fresh message is made. With 400
                // enabled symbols, this registers 186 and 186 inside the loop, then 28 after it.
                if (j % 186 == 0)
                {
                    if (message != null && strSymbol != null)
                    {
                        strSymbol = strTemplate.Replace(StringTable.LookupString(130561461), strSymbol);
                        manager.AddEntry(message, strSymbol, this, nTimeout, default(SourceKind));
                        strSymbol = null;
                        message = new TickMessage();
                        message.SetSource(TickDataKind.WorldStockAndForex);
                        message.SetItems(new List<TrackRecord>());
                    }
                    else
                    {
                        message = new TickMessage();
                        message.SetSource(TickDataKind.WorldStockAndForex);
                        message.SetItems(new List<TrackRecord>());
                    }
                }

                string symbol = allsymbols[j];
                // A table-looked-up text substitution is applied to every symbol before it is
                // joined and mapped.
                symbol = symbol.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));
                if (string.IsNullOrEmpty(strSymbol))
                    strSymbol = symbol;
                else
                    strSymbol = strSymbol + "^" + symbol;

                TrackRecord record = new TrackRecord();
                // Rows created later are keyed by this title, the display name of the upper-cased
                // symbol, while the joined subscription string keeps the symbol's own case.
                record.Title(SymbolMap.GetDisplayName(symbol.ToUpper()));
                record.ShortTitle("N/A");
                message.GetItems().Add(record);
            }
        }

        // Registers the last, partial batch; with an empty symbol list, message stays null and
        // nothing is registered.
        if (message != null && message.GetItems().Count > 0)
        {
            strSymbol = strTemplate.Replace(StringTable.LookupString(130561461), strSymbol);
            manager.AddEntry(message, strSymbol, this, nTimeout, default(SourceKind));
        }
    }
    #endregion Private members

    #region Private Members

    /// <summary>
    /// Delegate types used with Invoke to re-run the matching handlers on the UI thread.
    /// </summary>
    private delegate void AsyncRefreshCallback(IAsyncResult asyncResult);
    private delegate void ClearCallback();
    private delegate void TickUpdateCallback(TrackedItem data);
    #endregion Private Members
}
