/*
 * Shows a live grid of tick rows for the symbols in one chosen named list, and lets the user start
 * or stop that list's subscription. The constructor sets up the grid and asks the main form,
 * asynchronously, for UI resources; GetUIResourceCallback then sets the logo image and fills the
 * list combo box. The toggle menu item's text serves as the on/off state: activating calls
 * FetchTickersBalist, which splits the list's symbols into batches and registers each batch with
 * WatchlistManager. Incoming TickData commands reach RealTimeTickData, which adds or updates rows
 * only while the panel is focused. The grid and symbolHT are changed together while holding a lock
 * on this, and ReloadSymbolList clears both.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Diagnostics;
/*
 * Tick window for the World-Stock and Forex module
 */
sealed class WatchlistPanel3 : FormBase
{
    private System.ComponentModel.IContainer components;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem logoToolStripMenuItem;
    private ToolStripMenuItem toggleMenuItem;
    private ListView tickerGridView;
    private ComboBox comboBoxTickerLists;
    private Label tickerListText;
    private ToolStripMenuItem helpToolStripMenuItem;
    /// <summary>
    /// Handle from the constructor's async UI-resource request; GetUIResourceCallback reads the
    /// ImageList from this handle's extra state, not from the callback's own argument.
    /// </summary>
    private DispatchAsyncResult uiResourceResult;
    /// <summary>
    /// When true, RealTimeTickData re-evaluates a known row's price even if current and prior price
    /// match and delta is zero. It is read from AccountProvider.GetFlagB in the constructor and on
    /// every ReloadSymbolList.
    /// </summary>
    private bool threadWaiting;
    /// <summary>
    /// Set by the Focus command; while false, RealTimeTickData drops every tick, so no rows are
    /// added or updated.
    /// </summary>
    private bool isFocused;
    /// <summary>
    /// Maps a tick record's title to its ListViewItem so later ticks update that row in place; it
    /// must be cleared together with the grid.
    /// </summary>
    private Hashtable symbolHT = new Hashtable();
    public WatchlistPanel3()
    {
        InitializeComponent();

        // Column order fixes the subitem indexes RealTimeTickData relies on: 0 title, 1 close
        // price, 2 delta, 3 timestamp.
        this.tickerGridView.Columns.Add(StringTable.LookupString(130629304), 100, HorizontalAlignment.Left);
        this.tickerGridView.Columns.Add(StringTable.LookupString(130548953), 70, HorizontalAlignment.Right);
        this.tickerGridView.Columns.Add(StringTable.LookupString(130549019), 70, HorizontalAlignment.Right);
        this.tickerGridView.Columns.Add(StringTable.LookupString(130620436), 135, HorizontalAlignment.Right);
   
        // The request is asynchronous; the logo image and combo box contents appear only once
        // GetUIResourceCallback has run, possibly on another thread.
        this.uiResourceResult = EventRouter.BeginCallMainForm(
                                        new AsyncCallback(this.GetUIResourceCallback),
                                        null,
                                        EventKind.GetUIResource,
                                        0,
                                        this,
                                        null);
        this.symbolHT = new Hashtable();
        this.threadWaiting = AccountProvider.GetFlagB();

        // The right-click menu is rebuilt on each mouse-down, so its enabled state follows the
        // selection at that moment.
        this.tickerGridView.MouseDown += new MouseEventHandler(this.tickerGridView_MouseDown);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #region  UserControl events based methods
    private void InitializeComponent()
    {
        this.menuStrip1 = new MenuStrip();
        this.logoToolStripMenuItem = new ToolStripMenuItem();
        this.toggleMenuItem = new ToolStripMenuItem();
        this.tickerGridView = new ListView();
        this.comboBoxTickerLists = new ComboBox();
        this.tickerListText = new Label();
        this.helpToolStripMenuItem = new ToolStripMenuItem();

        this.menuStrip1.SuspendLayout();
        this.SuspendLayout();

        // menuStrip1
        this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.logoToolStripMenuItem,
            this.toggleMenuItem,
            this.helpToolStripMenuItem});
        this.menuStrip1.Location = new Point(0, 0);
        this.menuStrip1.Name = StringTable.LookupString(130645236);
        this.menuStrip1.Size = new Size(399, 24);
        this.menuStrip1.TabIndex = 0;
        this.menuStrip1.Text = StringTable.LookupString(130645236);

        // logoToolStripMenuItem
        this.logoToolStripMenuItem.Name = StringTable.LookupString(130548931);
        this.logoToolStripMenuItem.Size = new System.Drawing.Size(12, 20);

        // toggleMenuItem
        this.toggleMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F, FontStyle.Bold);
        this.toggleMenuItem.Name = StringTable.LookupString(130548990);
        this.toggleMenuItem.Size = new System.Drawing.Size(48, 20);
        this.toggleMenuItem.Text = StringTable.LookupString(130558060);
        this.toggleMenuItem.Click += new EventHandler(this.toggleMenuItem_Click);

        // tickerGridView
        this.tickerGridView.BackColor = Color.FromArgb(52,52, 52);
        this.tickerGridView.Dock = DockStyle.Fill;
        this.tickerGridView.ForeColor = Color.White;
        this.tickerGridView.Location = new Point(0, 24);
        this.tickerGridView.Name = StringTable.LookupString(130641956);
        this.tickerGridView.Size = new Size(399, 191);
        this.tickerGridView.TabIndex = 1;
        this.tickerGridView.UseCompatibleStateImageBehavior = false;
        this.tickerGridView.View = System.Windows.Forms.View.Details;

        // comboBoxTickerLists
        this.comboBoxTickerLists.FormattingEnabled = true;
        this.comboBoxTickerLists.Location = new Point(230, 2);
        this.comboBoxTickerLists.Name = StringTable.LookupString(130549006);
        this.comboBoxTickerLists.Size = new Size(102, 21);
        this.comboBoxTickerLists.TabIndex = 2;
        this.comboBoxTickerLists.SelectedIndexChanged += new EventHandler(this.comboBoxTickerLists_SelectedIndexChanged);

        // tickerListText
        this.tickerListText.AutoSize = true;
        this.tickerListText.BackColor = Color.FromArgb(170, 200, 255);
        this.tickerListText.Location = new Point(150, 4);
        this.tickerListText.Name = StringTable.LookupString(130622425);
        this.tickerListText.Size = new Size(76, 13);
        this.tickerListText.TabIndex = 3;
        this.tickerListText.Text = StringTable.LookupString(130548009);

        // helpToolStripMenuItem
        this.helpToolStripMenuItem.Font =  new Font(StringTable.LookupString(130645207), 8.25F, FontStyle.Bold);
        this.helpToolStripMenuItem.Name = StringTable.LookupString(130548331);
        this.helpToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
        this.helpToolStripMenuItem.Text = StringTable.LookupString(130622047);
        this.helpToolStripMenuItem.Click += new EventHandler(this.helpToolStripMenuItem_Click);

        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.tickerListText);
        this.Controls.Add(this.comboBoxTickerLists);
        this.Controls.Add(this.tickerGridView);
        this.Controls.Add(this.menuStrip1);
        this.Name = StringTable.LookupString(130625058);
        this.Size = new Size(399, 215);
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /*
     * Data feed command handler
     */
    public override object HandleFeedCommand(EventKind eventKind, int value, object sender, object data)
    {
        // Stays null for every command except GetTickerList, and also for GetTickerList when only
        // selected rows are wanted and none are selected.
        object result = null;

        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130549049), new object[] { eventKind });

        switch (eventKind)
        {
            case EventKind.TickData:
                {
                    // Tick data of any other type is ignored without logging.
                    TrackedItem td = data as TrackedItem;
                    if (td != null)
                    {
                        this.RealTimeTickData(td);
                    }
                    break;
                }

            case EventKind.Focus:
                {
                    // Any nonzero value counts as focused.
                    this.isFocused = value != 0;
                    break;
                }

            case EventKind.ConfigChange:
                {
                    // Rebuilds the combo box and keeps the user's current list if it still exists;
                    // otherwise falls back to the store's default name.
                    List<string> tickerLists = NameStore.ListNames();
                    string curList = null;
                    bool found = false;

                    if (this.comboBoxTickerLists.SelectedItem != null)
                    {
                        curList = this.comboBoxTickerLists.SelectedItem.ToString();
                    }

                    // Clearing and reselecting can raise SelectedIndexChanged, whose handler also
                    // resubscribes while the panel is active.
                    this.comboBoxTickerLists.Items.Clear();
                    foreach (string tickerList in tickerLists)
                    {
                        if (curList != null && curList.Equals(tickerList))
                        {
                            found = true;
                        }
                        this.comboBoxTickerLists.Items.Add(tickerList);
                    }

                    string defaultList = NameStore.GetDefaultName();
                    if (found)
                    {
                        this.comboBoxTickerLists.SelectedItem = curList;
                    }
                    else
                    {
                        this.comboBoxTickerLists.SelectedItem = defaultList;
                    }

                    // Only while the toggle shows the active text are entries dropped, fetched
                    // again for the now-selected list, and the grid cleared.
                    if (string.Compare(this.toggleMenuItem.Text, StringTable.LookupString(130548924), true) == 0)
                    {
                        WatchlistManager manager = WatchlistManager.GetInstance();
                        manager.RemoveEntries(this);      //send unsubscription if active assignment

                        this.FetchTickersBalist();
                        this.ReloadSymbolList();
                    }
                    break;
                }

            case EventKind.GetTickerList:
                {
                    // The unboxing cast requires data to be a bool and throws for anything else,
                    // including null.
                    bool selectedOnly = (bool)data;
                    if (selectedOnly)
                    {
                        if (this.tickerGridView.SelectedItems.Count > 0)
                        {
                            List<ItemKey> keys = new List<ItemKey>();
                            foreach (ListViewItem item in this.tickerGridView.SelectedItems)
                            {
                                string symbol = item.Text;
                                string exchange = StringTable.LookupString(130640623);
                                // The row text is used for both the first and second ItemKey
                                // arguments, with the same looked-up exchange string for every
                                // row.
                                keys.Add(new ItemKey(symbol, symbol, exchange));
                            }
                            result = keys;
                        }
                    }
                    else
                    {
                        List<ItemKey> keys = new List<ItemKey>();
                        foreach (ListViewItem item in this.tickerGridView.Items)
                        {
                            string symbol = item.Text;
                            string exchange = StringTable.LookupString(130640623);
                            keys.Add(new ItemKey(symbol, symbol, exchange));
                        }
                        result = keys;
                    }
                    break;
                }
        }

        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130549467), new object[] { eventKind });
        return result;
    }

    /*
     * For context menu display the show menu options
     */
    private void tickerGridView_MouseDown(object sender, MouseEventArgs e)
    {
        // Other buttons leave the previously assigned ContextMenu untouched.
        if (e.Button != MouseButtons.Right)
        {
            return;
        }

        // The new menu is assigned to this.ContextMenu and replaces any menu set earlier by this
        // handler or by the help menu.
        ContextMenu cm = new ContextMenu();

        int num = this.tickerGridView.SelectedItems.Count;

        MenuItem ar = new MenuItem();
        ar.Text = StringTable.LookupString(130622047);

        if (num <= 0)
        {
            // With nothing selected, the parent item is disabled, so its backfill submenu cannot
            // be opened.
            ar.Enabled = false;
        }

        cm.MenuItems.Add(ar);

        MenuItem mnu = null;
        string device = StringTable.LookupString(130626359);
        if(string.Compare(StringTable.LookupString(130626359), device, true ) == 0)
        {
            mnu = new MenuItem();
            mnu.Text = StringTable.LookupString(130551673);
            mnu.Click += new EventHandler(this.ctxMenu_Click);
            // Both submenu items share ctxMenu_Click, which tells them apart only by their Text.
            ar.MenuItems.Add(mnu);

            mnu = new MenuItem();
            mnu.Text = StringTable.LookupString(130551573);
            mnu.Click += new EventHandler(this.ctxMenu_Click);
            ar.MenuItems.Add(mnu);
        }
        this.ContextMenu = cm;
    }

    /*
     * Context menu event handler
     */
    private void ctxMenu_Click(object sender, EventArgs e)
    {
        MenuItem clickedItem = sender as MenuItem;
        if (clickedItem == null)
        {
            return;
        }

        // Maps the clicked text to a backfill type: the first item gives 1, the second gives 5,
        // and any other text leaves 0 and returns early.
        int backfillType = 0;
        string itemText = clickedItem.Text;
        if (itemText != null)
        {
            if (itemText == StringTable.LookupString(130551673))
            {
                backfillType = 1;
            }
            else if (itemText == StringTable.LookupString(130551573))
            {
                backfillType = 5;
            }
        }

        if (backfillType <= 0)
        {
            return;
        }

        // for each symbol selected fetch backfills
        foreach (ListViewItem item in this.tickerGridView.SelectedItems)
        {
            // One Backfill_Int request is sent per selected row, carrying the key, the unsigned
            // value 60 and null, with no completion callback.
            object[] objs = new object[3];
            ItemKey ld = new ItemKey();
            ld.SetCode(item.Text);
            // Uses the same looked-up group string that FetchTickersBalist assigns as the exchange
            // code.
            ld.SetGroup(StringTable.LookupString(130624144));

            objs[0] = ld;
            objs[1] = 60u;
            objs[2] = null;

            EventRouter.BeginCallMainForm(
                   null,
                   null,
                   EventKind.Backfill_Int,
                   backfillType,
                   this,
                   objs);
        }
    }

    /*
     * The callback for the UI resource request to obtain lookandfeel information
     */
    private void GetUIResourceCallback(IAsyncResult result)
    {
        // The call pauses 100 ms on the calling thread first. If the request is not complete or
        // has no extra state after that, the method returns and never retries.
        Thread.Sleep(100);

        if (!result.IsCompleted)
        {
            return;
        }

        if (this.uiResourceResult.GetExtraState() == null)
        {
            return;
        }

        // Re-enters through Invoke with the same result, so the pause and the checks run again on
        // the UI thread before any control is touched.
        if (this.InvokeRequired)
        {
            this.Invoke(new AsyncCallback(this.GetUIResourceCallback), result);
            return;
        }

        ImageList imglist = this.uiResourceResult.GetExtraState() as ImageList;
        if(imglist == null)
        {
            return;
        }

        // Image index 3 goes with the inactive state; toggleMenuItem_Click switches to index 4
        // when activating and back to 3 when stopping.
        this.logoToolStripMenuItem.Image = imglist.Images[3];
        this.toggleMenuItem.Text = StringTable.LookupString(130558060);

        List<string> tickerLists = NameStore.ListNames();

        this.comboBoxTickerLists.Items.Clear();
        foreach (string tickerList in tickerLists)
        {
            this.comboBoxTickerLists.Items.Add(tickerList);
        }

        {
            // Unlike ConfigChange, this always selects the default list rather than keeping the
            // previous choice.
            string curList = NameStore.GetDefaultName();
            this.comboBoxTickerLists.SelectedItem = curList;
        }
    }

    /*
     * Fetch and update balist subscription, or combined data subscription
     */
    private void FetchTickersBalist()
    {
        string subkey = null;

        WatchlistManager manager = WatchlistManager.GetInstance();
        // The same interval is passed to every batch registered below.
        int bSecs = FeedSettings.GetTimeoutInterval();

        List<string> balTickers = null;
        // Template for each entry key: the looked-up token inside it is replaced by that batch's
        // joined symbol list.
        string tickerKey = StringTable.LookupString(130549476);

        // With no selection, only a message is shown; existing entries for this panel are not
        // removed.
        if (comboBoxTickerLists.SelectedItem == null)
        {
            System.Windows.Forms.MessageBox.Show(StringTable.LookupString(130549336), StringTable.LookupString(130620167));
            return;
        }

        subkey = comboBoxTickerLists.SelectedItem.ToString();

        // An empty selection text falls back to the default list name.
        if (string.IsNullOrEmpty(subkey))
        {
            subkey = NameStore.GetDefaultName();
        }
        balTickers = NameStore.LoadSectionValues(subkey);

        // All entries owned by this panel are removed before new batches are added, so entries
        // never pile up across calls.
        manager.RemoveEntries(this);

        TickMessage sr = null;
        string symList = null;
        QuoteSettings regInfo = null;

        // Calls the main form synchronously again and again until it returns a QuoteSettings,
        // blocking the calling thread until then.
        while ((regInfo = EventRouter.CallMainForm(
                                 EventKind.GetRegistrationInfo,
                                 -1,
                                 this,
                                 null) as QuoteSettings) == null) //lets block sync wait and get configured data
        { }
        
        // Splits symbols into batches of 186: with 400 tickers, i=0 starts the first message,
        // i=186 sends 0–185, i=372 sends 186–371, and the block after the loop sends 372–399. When
        // registration is disabled, nothing is added and no entry is sent.
        for (int i = 0; i < balTickers.Count; i++)
        {
            if (regInfo.GetEnabled() || i < 0)
            {
                if ((i % 186) == 0) //symbols > max symbols allowed per balist
                {
                    // Sends the filled batch under its key, then starts a fresh message and an
                    // empty symbol string for the next batch.
                    if (sr != null && symList != null)
                    {
                        symList = tickerKey.Replace(StringTable.LookupString(130561461), symList);
                        manager.AddEntry(sr, symList, this, bSecs, SourceKind.Subscription);
                        symList = null;
                        sr = new TickMessage();
                        sr.SetSource(TickDataKind.WorldStockAndForex);
                        sr.SetItems(new List<TrackRecord>());
                    }
                    else // first time subscribe
                    {
                        sr = new TickMessage();
                        sr.SetSource(TickDataKind.WorldStockAndForex);
                        sr.SetItems(new List<TrackRecord>());
                    }
                }

                string ticker = balTickers[i];
                string exchangeCode = StringTable.LookupString(130624144);
                // One looked-up substring is replaced before splitting on '.', so the split sees
                // the adjusted text.
                ticker = ticker.Replace(StringTable.LookupString(130631139), StringTable.LookupString(130631147));

                string[] tickerlist = ticker.Split('.');

                // For a two-part ticker whose suffix matches either looked-up value (ignoring
                // case), a base longer than 9 characters is cut to 9 and given a fixed suffix; for
                // example, "ABCDEFGHIJK.x" becomes "ABCDEFGHI" plus that suffix.
                if (tickerlist.Length == 2)
                {
                    if (string.Compare(tickerlist[1], StringTable.LookupString(130661933), true) == 0 || string.Compare(tickerlist[1], StringTable.LookupString(130662356), true) == 0)
                    {
                        if (tickerlist[0].Length > 9)
                        {
                            string sTmp = tickerlist[0].Substring(0, 9);
                            ticker = sTmp + StringTable.LookupString(130631069);
                        }
                    }
                }

                // Symbols are joined with a looked-up separator; the same adjusted ticker feeds
                // both the key string and the record title.
                if (string.IsNullOrEmpty(symList))
                {
                    symList = ticker;
                }
                else
                {
                    symList = symList + StringTable.LookupString(130640332) + ticker;
                }

                TrackRecord sd = new TrackRecord();
                // The title is the display name of the upper-cased ticker; the short title holds
                // the exchange code.
                sd.Title(SymbolMap.GetDisplayName(ticker.ToUpper()));
                sd.ShortTitle(exchangeCode);
                sr.GetItems().Add(sd);
            }
        }

        // Sends the final partial batch; a null message means no ticker was processed.
        if (sr != null && sr.GetItems().Count > 0) // update the balist server with the subscription
        {
            symList = tickerKey.Replace(StringTable.LookupString(130561461), symList);
            manager.AddEntry(sr, symList, this, bSecs, SourceKind.Subscription);
        }
    }

    /*
     * Data feed event handler for tick data
     */
    private void RealTimeTickData(TrackedItem td)
    {
        // Checked before marshaling, so unfocused ticks are never queued to the UI thread.
        if (isFocused == false)
        {
            return;
        }

        if (this.tickerGridView.InvokeRequired)
        {
            // Invoke is synchronous, so the feed thread waits while the UI thread handles the
            // tick.
            this.tickerGridView.Invoke(new RealTime_Delegate(this.RealTimeTickData), new object[] { td });
            return;
        }

        // If the lock is already held, this tick is dropped rather than waited for.
        bool done = System.Threading.Monitor.TryEnter(this);
        if (done == false)
        {
            return;
        }
        try
        {
            foreach (TrackRecord sr in td.GetItem().GetItems())
            {
                System.Windows.Forms.ListViewItem lvi = null;
                // A title not yet mapped gets a new row and a map entry. Per-cell styling is
                // turned on so that later price-cell colors show.
                if (symbolHT[sr.Title()] == null) //symbol not mapped : add with new symbol
                {
                    string[] items = new string[4];
                    items[0] = sr.Title();
                    items[1] = sr.CloseValue().ToString(StringTable.LookupString(130636078));
                    items[2] = sr.Delta().ToString();
                    items[3] = sr.Timestamp().ToString();

                    lvi = new System.Windows.Forms.ListViewItem(items);
                    this.tickerGridView.Items.Add(lvi);
                    symbolHT[sr.Title()] = lvi;
                    lvi.UseItemStyleForSubItems = false;
                }
                else //symbol mapped
                {
                    lvi = symbolHT[sr.Title()] as System.Windows.Forms.ListViewItem;

                    System.Windows.Forms.ListViewItem.ListViewSubItem lvs1 = lvi.SubItems[1];
                    System.Windows.Forms.ListViewItem.ListViewSubItem lvs3 = lvi.SubItems[3];
                    
                    // The timestamp cell is refreshed on every tick for a known symbol, even when
                    // the price is not re-checked.
                    lvs3.Text = sr.Timestamp().ToString();

                    if (sr.CurrentPrice() != sr.PriorPrice() || sr.Delta() != 0 || this.threadWaiting)
                    {
                        String lastPrice = lvs1.Text; 
                        // Compares the close value rounded to 2 places with the number parsed from
                        // the displayed text. For example, with "10.25" shown, 10.254 rounds
                        // equal, so only a nonzero delta is written and the cell is reset to the
                        // grid color; 10.30 turns it green and 10.20 turns it red, each rewriting
                        // price and delta. An equal price with zero delta changes nothing.
                        decimal newPrice = Math.Round((decimal)sr.CloseValue(), 2);

                        decimal result ;
                        if (Decimal.TryParse(lastPrice, out result))
                        {
                            if (result == newPrice)
                            {
                                //same price
                                if (sr.Delta() != 0)
                                {
                                    lvs1.BackColor = Color.FromArgb(52, 52, 52);
                                    lvs1 = lvi.SubItems[2];
                                    lvs1.Text = sr.Delta().ToString();
                                }
                            }
                            else if (newPrice > result)
                            {
                                lvs1.BackColor = Color.DarkGreen;
                                lvs1.Text = newPrice.ToString(StringTable.LookupString(130636078));
                                lvs1 = lvi.SubItems[2];
                                lvs1.Text = sr.Delta().ToString();
                            }
                            else
                            {
                                lvs1.BackColor = Color.Red;
                                lvs1.Text = newPrice.ToString(StringTable.LookupString(130636078));
                                lvs1 = lvi.SubItems[2];
                                lvs1.Text = sr.Delta().ToString();
                            }
                        }
                        else
                        {
                            // Text that does not parse as a decimal only gets a black foreground;
                            // price and delta stay as they are.
                            lvs1.ForeColor = Color.Black;
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogExceptionWithMessage(StringTable.LookupString(130549353), ex);
        }
        finally
        {
            // Reached only after TryEnter succeeded, because the early return comes before the try
            // block.
            System.Threading.Monitor.Exit(this);
        }
    }

    /*
     * Clear grid and fetch new subscription
     */
    private void ReloadSymbolList()
    {
        // Read before the marshaling check, so it runs on the calling thread and again on the UI
        // thread after Invoke.
        this.threadWaiting = AccountProvider.GetFlagB(); 

        if (tickerGridView.InvokeRequired)
        {
            tickerGridView.Invoke(new ReloadDel(this.ReloadSymbolList));
            return;
        }
    
        // Unlike the tick path, this waits for the lock so the clear always happens. Clearing grid
        // and map together means the next tick for any symbol adds a new row.
        System.Threading.Monitor.Enter(this);
        try
        {
            tickerGridView.Items.Clear();
            symbolHT.Clear();
        }
        finally
        {
            System.Threading.Monitor.Exit(this);
        }
    }

    /*
     * Toggle button event handler
     */
    private void toggleMenuItem_Click(object sender, EventArgs e)
    {
        // Entries are removed first in either direction, so both branches start with no
        // subscription.
        WatchlistManager manager = WatchlistManager.GetInstance();

        // start/stop unsubscribe and send unsubscription if active assignment
        manager.RemoveEntries(this);
        // The current text picks the direction. One text activates (image 4, active text, fetch);
        // the other stops (image 3, inactive text). Any other text leaves only the removal above.
        if (string.Compare(toggleMenuItem.Text, StringTable.LookupString(130549232), true) == 0)
        {
            // The synchronous result is cast directly, so anything other than an ImageList throws
            // here.
            ImageList imglist = (ImageList)EventRouter.CallMainForm(
                                                  EventKind.GetUIResource,
                                                  0,
                                                  this,
                                                  null);
            logoToolStripMenuItem.Image = imglist.Images[4];

            toggleMenuItem.Text = StringTable.LookupString(130548924);

            this.FetchTickersBalist();
        }
        else if (string.Compare(toggleMenuItem.Text, StringTable.LookupString(130549220), true) == 0)
        {
            ImageList imglist = (ImageList)EventRouter.CallMainForm(
                                                  EventKind.GetUIResource,
                                                  0,
                                                  this,
                                                  null);
            logoToolStripMenuItem.Image = imglist.Images[3];

            toggleMenuItem.Text = StringTable.LookupString(130558060);

            manager.RemoveEntries(this);   //send unsubscription if active assignment
        }
    }

    /*
     * Ticker List combo box event handler
     * Unsubscribe and subscribe again for new ticker list selection
     */
    private void comboBoxTickerLists_SelectedIndexChanged(object sender, EventArgs e)
    {
        // While inactive, a new selection is only remembered and used at the next activation.
        if (string.Compare(toggleMenuItem.Text, StringTable.LookupString(130548924), true) == 0)
        {
            WatchlistManager manager = WatchlistManager.GetInstance();

            manager.RemoveEntries(this);      //send unsubscription if active assignment

            this.FetchTickersBalist();
            // Runs after fetching, so rows left from the previous list are cleared and new rows
            // appear as the new list's ticks arrive.
            this.ReloadSymbolList();
        }
    }

    /*
     * Help menu event handler
     */
    private void helpToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Offers the same two backfill items as the right-click submenu, wired to the same
        // handler.
        ContextMenu cm = new ContextMenu();

        int num = this.tickerGridView.SelectedItems.Count;

        // With no selection, a message is shown instead of the menu, and the previously assigned
        // ContextMenu is kept.
        if (num == 0)
        {
            System.Windows.Forms.MessageBox.Show(
                                                StringTable.LookupString(130549225),
                                                StringTable.LookupString(130549260));
            return;
        }

        MenuItem ar = null;
        string device = StringTable.LookupString(130626359);
        if(string.Compare(StringTable.LookupString(130626359), device, true ) == 0)
        {
            ar = new MenuItem();
            ar.Text = StringTable.LookupString(130551673);
            ar.Click += new EventHandler(this.ctxMenu_Click);
            cm.MenuItems.Add(ar);

            ar = new MenuItem();
            ar.Text = StringTable.LookupString(130551573);
            ar.Click += new EventHandler(this.ctxMenu_Click);
            cm.MenuItems.Add(ar);
        }
        this.ContextMenu = cm;

        // Shown at a fixed offset of 90, 0 relative to the grid, regardless of where the pointer
        // is.
        cm.Show(this.tickerGridView, new Point(90, 0));
    }
    #endregion //UserControl events based methods

    /// <summary>
    /// Delegate types used with Invoke to re-run ReloadSymbolList and RealTimeTickData on the UI
    /// thread.
    /// </summary>
    private delegate void ReloadDel();
    private delegate void RealTime_Delegate(TrackedItem td);
}
