// ReSharper disable CheckNamespace
// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable PossibleNullReferenceException
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

internal sealed class TickerWatchPanel : FormBase
{
    /// <summary>
    /// Read from AccountProvider.GetFlagB here and again on every RefreshList. When true,
    /// SetTickerData rewrites an existing row even when neither the price nor the delta changed.
    /// </summary>
    private bool demoRegistration;
    /// <summary>
    /// The colour a price cell goes back to when an unchanged price arrives with a nonzero delta.
    /// It is captured after the designer's colours are set and replaced by SetBackground, so it
    /// always matches the list's current background.
    /// </summary>
    private Color defBackground;
    /// <summary>
    /// Fetched lazily on the UI thread by the first SetTickerData call. Its provider flags switch
    /// on the combo-mode filter that skips records with incomplete prices.
    /// </summary>
    private QuoteSettings registrationInfo;

    private System.ComponentModel.IContainer components;
    private ListView listView1;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem historicalDataToolStripMenuItem;
    private ToolStripMenuItem addToolStripMenuItem;
    private ToolStripMenuItem removeToolStripMenuItem;
    private ToolStripMenuItem refreshToolStripMenuItem;
    private ToolStripMenuItem symbolMappingToolStripMenuItem;
    private ToolStripMenuItem settingsToolStripMenuItem;
    private ToolStripMenuItem viewToolStripMenuItem;
    private ToolStripMenuItem oFFLinePromptingToolStripMenuItem;
    private ToolStripMenuItem offineToolStripMenuItem;
    private ToolStripMenuItem timeFormatToolStripMenuItem;
    private ToolStripMenuItem timeFormat24HrsToolStripMenuItem;
    private ToolStripMenuItem timeFormat12HrsToolStripMenuItem;
    private ToolStripMenuItem multipleCharts1ToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem soundToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem logOffToolStripMenuItem;
    private ToolStripMenuItem divider1ToolStripMenuItem;
    private ToolStripMenuItem divider2ToolStripMenuItem;
    private ToolStripMenuItem divider3ToolStripMenuItem;
    private ToolStripMenuItem divider4ToolStripMenuItem;
    private ToolStripMenuItem divider5ToolStripMenuItem;
    /// <summary>
    /// Maps a row's column-0 text (the record's Title) to its ListViewItem, so later ticks update
    /// that row instead of adding a duplicate. RefreshList clears it together with the list, which
    /// keeps the map and the rows in step.
    /// </summary>
    private Hashtable tickers = new Hashtable();
    /// <summary>
    /// Maps a code to its AlertRule. RefreshList does not clear it. An entry leaves when its rule's
    /// CheckValue returns true on a tick, or when the user clears it from selected rows.
    /// </summary>
    private Hashtable priceAlerts = new Hashtable();
    /// <summary>
    /// Set by the Focus event. While false, SetTickerData drops incoming ticks outright rather than
    /// queuing them, so rows keep their last values until later ticks arrive.
    /// </summary>
    private bool show = true;

    public TickerWatchPanel()
    {
        InitializeComponent();

        // Only three columns are shown. Rows are built from a five-element array in SetTickerData,
        // so subitems 3 and 4 still exist for the alert limits that SetPriceAlert and ClearAlerts
        // write.
        listView1.Columns.Add(StringTable.LookupString(130551450), 85, HorizontalAlignment.Left);
        listView1.Columns.Add(StringTable.LookupString(130671477), 70, HorizontalAlignment.Right);
        listView1.Columns.Add(StringTable.LookupString(130551476), 70, HorizontalAlignment.Right);

        // Overload resolution picks the MouseEventArgs version of ShowMenu for MouseDown, which
        // builds the right-click menu. DoubleClick gets the EventArgs version, which opens the
        // alert dialog for the first selected row.
        listView1.MouseDown += ShowMenu;
        listView1.DoubleClick += ShowMenu;

        demoRegistration = AccountProvider.GetFlagB();

        // Each named section becomes a checkable entry under multipleCharts1. The shared Tag
        // string is how TimeframeItemClick recognises these entries. The section equal to the
        // current name, compared case-insensitively, starts checked.
        List<string> timeframes = NameStore.ListSections();
        string historicaltimeframe = NameStore.GetCurrentName();
        foreach (string timeframeitem in timeframes)
        {
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Click += TimeframeItemClick;
            item.Text = timeframeitem;
            item.Tag = StringTable.LookupString(130614369);
            multipleCharts1ToolStripMenuItem.DropDownItems.Add(item);
            if (string.Compare(historicaltimeframe, timeframeitem, true) == 0)
            {
                item.Checked = true;
            }
        }

        // These two settings hold one of the two item texts that TimeframeItemClick stores. They
        // are upper-cased below and compared with the same two table strings. A value matching
        // neither leaves both items of that pair unchecked and logs an error.
        string config_prompt_flag = AccountProvider.GetStringSettingB();
        string timeformat = AccountProvider.GetStringSettingA();
        bool usesound = AccountProvider.GetFlagE();

        if (config_prompt_flag.ToUpper() == StringTable.LookupString(130640623))
        {   this.oFFLinePromptingToolStripMenuItem.Checked = true;
            this.offineToolStripMenuItem.Checked = false; }
        else if (config_prompt_flag.ToUpper() == StringTable.LookupString(130551462))
        {   this.oFFLinePromptingToolStripMenuItem.Checked = false;
            this.offineToolStripMenuItem.Checked = true; }
        else
        {   Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130551381), new object[0]);    }

        // The string that checks the first prompting item above checks the 12-hour item here. Both
        // comparisons use the same two table strings as TimeframeItemClick's upper-cased text
        // test.
        if (timeformat.ToUpper() == StringTable.LookupString(130640623))
        {   timeFormat24HrsToolStripMenuItem.Checked = false;
            timeFormat12HrsToolStripMenuItem.Checked = true; }
        else if (timeformat.ToUpper() == StringTable.LookupString(130551462))
        {   timeFormat24HrsToolStripMenuItem.Checked = true;
            timeFormat12HrsToolStripMenuItem.Checked = false; }
        else
        {   Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130551372), new object[0]);    }

        if (usesound == true)
        {   soundToolStripMenuItem.Checked = true;   }
        else
        {   soundToolStripMenuItem.Checked = false;  }

        // Captured before SetBackground runs, so it holds the designer colour unless the product
        // check below replaces it.
        defBackground = listView1.BackColor;

        // The strip starts hidden and the Fill-docked list takes its space; the right-click menu
        // built in ShowMenu offers the list commands instead.
        menuStrip1.Visible = false;
        // The logo is tiled behind the rows only when one loads; otherwise the plain background
        // colour stays.
        Image im = ClientTag.LoadLogoImage();
        if (im != null)
        {
            listView1.BackgroundImage = im;
            listView1.BackgroundImageTiled = true;
        }

        SetBackground();
    }

    /// <summary>
    /// Entry point for events from the rest of the program. What `i` and `o1` carry depends on
    /// `ae`. The method returns null for every event except GetTickerList, whose list comes back as
    /// the result.
    /// </summary>
    public override object HandleFeedCommand(EventKind ae, int i, object o, object o1)
    {
        object ret = null;
        switch (ae)
        {
            case EventKind.TickData:
                TickMessage td = o1 as TickMessage;
                SetTickerData(td);
                break;
            case EventKind.BackfillDialog:
                ShowHistoricalDialog(i);
                break;
            // An index of 0 suspends tick display; any other value resumes it.
            case EventKind.Focus:
                if (i == 0)
                {
                    show = false;
                }
                else
                {
                    show = true;
                }
                break;
            case EventKind.Refresh:
                RefreshList();
                break;
            // Expects { code, product name, price } and opens the alert dialog at that price. A
            // payload of any other length is ignored without logging, unlike ContinueAlert.
            case EventKind.SetAllert:
                object[] objaa = o1 as object[];
                if (objaa != null && objaa.Length == 3)
                {
                    var sccodea = objaa[0] as string;
                    var productnamea = objaa[1] as string;
                    // Unboxing needs an exact boxed float; a boxed double or int throws an
                    // InvalidCastException here.
                    var pricetriggerslospread = (float)objaa[2];
                    SetPriceAlert(sccodea, productnamea, pricetriggerslospread);
                }
                break;
            case EventKind.ContinueAlert:
                object[] objab = o1 as object[];
                // Expects { code, product name, high, low } with both numbers boxed as float, the
                // order AlertPopup sends its two boxes in; any other shape is logged and dropped.
                // SetPriceAlert hands them to AlertRule.SetThresholds as low, high.
                if (objab == null || objab.Length != 4)
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130551394), new object[0]);
                }
                else
                {
                    var sccodeb = objab[0] as string;
                    var productnameb = objab[1] as string;
                    var pricetriggerslospreadb = (float)objab[2];
                    var pricetriggershispread = (float)objab[3];
                    SetPriceAlert(sccodeb, productnameb, pricetriggerslospreadb, pricetriggershispread);
                }
                break;
            // `o1` must be a boxed bool choosing selected rows or all rows. From another thread
            // the list is read through a synchronous Invoke, and the returned List<ItemKey>
            // becomes the result.
            case EventKind.GetTickerList:
                var selected = (bool) o1;
                if (listView1.InvokeRequired)
                {
                    var cname4Tell = new TickerListHandler(GetTickerList);
                    ret = listView1.Invoke(cname4Tell, new object[] { selected });
                }
                else
                {
                    ret = GetTickerList(selected);
                }
                break;
            // Accepted and ignored. Events not listed fall through as well, and the method returns
            // null.
            case EventKind.Selected:
                break;
        }
        return ret;
    }

    /// <summary>
    /// The ItemKey uses the row text for both of its first two arguments and the row Tag, which
    /// SetTickerData sets to the record's short title, as the third. The result is empty when
    /// `selected` is true and nothing is selected.
    /// </summary>
    private List<ItemKey> GetTickerList(bool selected)
    {
        List<ItemKey> l = new List<ItemKey>();
        if (selected)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                foreach (ListViewItem i in listView1.SelectedItems)
                {
                    var sccode = i.Text;
                    var productname = i.Tag.ToString();
                    ItemKey t = new ItemKey(sccode, sccode, productname);
                    l.Add(t);
                }
            }
        }
        else
        {
            foreach (ListViewItem i in listView1.Items)
            {
                var sccode = i.Text;
                var productname = i.Tag.ToString();
                ItemKey t = new ItemKey(sccode, sccode, productname);
                l.Add(t);
            }
        }
        return l;
    }

    private void ShowHistoricalDialog(int i)
    {
        // Control.Invoke is synchronous, so a caller on another thread stays blocked until the
        // modal dialog below closes.
        if (InvokeRequired)
        {
            Invoke(new ShowDialogHandler(ShowHistoricalDialog), new object[] { i });
            return;
        }

        AddTickerForm hf = new AddTickerForm(i);
        hf.ShowDialog();
    }

    private void SetBackground()
    {
        // For this product id the list turns black, and defBackground follows so price cells
        // restore to black rather than to the designer colour.
        if (ClientTag.ProductId == 84)
        {
            listView1.BackColor = Color.Black;
            defBackground = listView1.BackColor;
        }
    }

    /// <summary>
    /// The list's double-click and the Add menu item: opens the price alert of the first selected
    /// row, at the price it shows. Does nothing while no row is selected.
    /// </summary>
    private void ShowMenu(object sender, EventArgs e)
    {
        if (listView1.SelectedItems.Count == 0)
        {
            return;
        }
        ListViewItem item = listView1.SelectedItems[0];
        float price;
        // TryParse leaves price at 0 when the cell cannot be parsed. SetPriceAlert then logs and
        // returns without a dialog because it rejects prices of 0 or less. A cell reading "12.50"
        // opens the dialog at 12.5.
        float.TryParse(item.SubItems[1].Text, out price);
        SetPriceAlert(item.Text, item.Tag.ToString(), price);
    }

    /// <summary>
    /// Builds a fresh ContextMenu on every right-button press and assigns it to the panel's
    /// ContextMenu property rather than showing it directly.
    /// </summary>
    private void ShowMenu(object sender, MouseEventArgs e)
    {
        //right mouse click opens the menu
        if (e.Button != MouseButtons.Right)
            return;

        ContextMenu main = new ContextMenu();

        // Read once. With nothing selected, the first item, the alert parent and the watchlist
        // item are added disabled.
        int count = listView1.SelectedItems.Count;

        // Its text is the one MenuItemClick routes to MapSymbols, whatever the variable's name
        // suggests.
        MenuItem menu_remove = new MenuItem();
        menu_remove = new MenuItem();
        menu_remove.Text = StringTable.LookupString(130551351);
        menu_remove.Click += MenuItemClick;

        if (count <= 0)
        {
            menu_remove.Enabled = false;
        }
        main.MenuItems.Add(menu_remove);

        // It has no Click handler. It only parents the nine backfill entries below.
        MenuItem alertitem = new MenuItem();
        alertitem.Text = StringTable.LookupString(130622047);
        if (count <= 0)
        {
            alertitem.Enabled = false;
        }
        main.MenuItems.Add(alertitem);

        AccountProvider.GetStringSettingA();

        //Add item to menu to pull historical item
        MenuItem menu = null;

        // Each entry's text is what BackfillItemClick matches. In the order added they request 1,
        // 3, 5, 7, 15, 20, 30, 45 and 60.
        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551334);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551338);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551769);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551756);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551795);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551777);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551703);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551685);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        menu = new MenuItem();
        menu.Text = StringTable.LookupString(130551691);
        menu.Click += BackfillItemClick;
        alertitem.MenuItems.Add(menu);

        // The variable is reused for a second item whose text MenuItemClick routes to RefreshList.
        // It is the same string the strip's refresh item shows.
        menu_remove = new MenuItem();
        menu_remove.Text = StringTable.LookupString(130551737);
        menu_remove.Click += MenuItemClick;
        main.MenuItems.Add(menu_remove);

        // Routed by its text to RemoveFromWatchList, which rewrites the stored symbol files.
        MenuItem menu_watchlist = new MenuItem();
        menu_watchlist.Text = StringTable.LookupString(130625460);
        menu_watchlist.Click += MenuItemClick;
        if (count <= 0)
        {
            menu_watchlist.Enabled = false;
        }
        main.MenuItems.Add(menu_watchlist);

        //Display menu
        ContextMenu = main;
    }

    /// <summary>
    /// Dispatches on the clicked item's text, so a menu label is its identity. Changing a table
    /// string for a label changes which branch runs or makes none run.
    /// </summary>
    private void MenuItemClick(object sender, EventArgs e)
    {
        MenuItem item = sender as MenuItem;
        if (item == null)
        {
            return;
        }

        string text = item.Text;
        if (text == null)
        {
            return;
        }

        if (text == StringTable.LookupString(130551737))
        {
            RefreshList();
        }
        else if (text == StringTable.LookupString(130625460))
        {
            RemoveFromWatchList();
        }
        else if (text == StringTable.LookupString(130551725))
        {
            // Passing EventArgs selects the dialog overload of ShowMenu, which opens the alert for
            // the first selected row.
            ShowMenu(sender, e);
        }
        else if (text == StringTable.LookupString(130551351))
        {
            MapSymbols();
        }
        else if (text == StringTable.LookupString(130551644))
        {
            // Removes the rules of the selected rows that have one and blanks their limit columns.
            // Rows without a rule are left as they are.
            if (listView1.SelectedItems.Count == 0)
            {
                return;
            }
            foreach (ListViewItem i in listView1.SelectedItems)
            {
                if (priceAlerts[i.Text] != null)
                {
                    priceAlerts.Remove(i.Text);
                    i.SubItems[3].Text = String.Empty;
                    i.SubItems[4].Text = String.Empty;
                }
            }
        }
        else if (text == StringTable.LookupString(130551625))
        {
            // Joins the selected row texts with the table separator; three rows give A, separator,
            // B, separator, C. With no selection, symbols stays null and the clipboard is
            // untouched.
            string symbols = null;
            foreach (ListViewItem i in listView1.SelectedItems)
            {
                if (symbols == null)
                {
                    symbols = i.Text;
                }
                else
                {
                    symbols = symbols + StringTable.LookupString(130614810) + i.Text;
                }
            }
            if (!string.IsNullOrEmpty(symbols))
            {
                Clipboard.SetText(symbols);
            }
        }
    }

    private void MapSymbols()
    {
        List<string> symbols = new List<string>();
        foreach (ListViewItem i in listView1.SelectedItems)
        {
            symbols.Add(i.Text);
        }
        // Sends the selected codes to the main form even when the list is empty.
        EventRouter.CallMainForm(EventKind.SymbolMapping, -1, this, symbols);
    }

    private void BackfillItemClick(object sender, EventArgs e)
    {
        MenuItem item = sender as MenuItem;

        if (item == null)
        {
            return;
        }
        // Stays -1 for unrecognised text, so the `time <= 0` check below ends the click after the
        // error is logged.
        int time = -1;
        object apiresult;
        string text = item.Text;

        if (text != null && text == StringTable.LookupString(130551673))
            time = 1;
        else if (text != null && text == StringTable.LookupString(130551573))
            time = 5;
        else if (text != null && text == StringTable.LookupString(130551334))
            time = 1;
        else if (text != null && text == StringTable.LookupString(130551338))
            time = 3;
        else if (text != null && text == StringTable.LookupString(130551769))
            time = 5;
        else if (text != null && text == StringTable.LookupString(130551756))
            time = 7;
        else if (text != null && text == StringTable.LookupString(130551795))
            time = 15;
        else if (text != null && text == StringTable.LookupString(130551777))
            time = 20;
        else if (text != null && text == StringTable.LookupString(130551703))
            time = 30;
        else if (text != null && text == StringTable.LookupString(130551685))
            time = 45;
        else if (text != null && text == StringTable.LookupString(130551691))
            time = 60;
        else
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130551552) + item.Text, new object[0]);

        if (time <= 0)
        {
            return;
        }

        QuoteSettings l = null;
        // No request is made when the main form does not answer with a QuoteSettings.
        apiresult = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
        l = apiresult as QuoteSettings;
        if (l == null)
        {
            return;
        }

        // Trial accounts are limited to 5: picking 30 shows the message and then requests 5.
        if ((l.GetProvider() & EntryKind.Trial) == EntryKind.Trial && time > 5)
        {
            MessageBox.Show(StringTable.LookupString(130666445), StringTable.LookupString(130644106));
            time = 5;
        }

        // One asynchronous request per selected row; nothing is sent when no row is selected. The
        // payload is { ItemKey built from the row text and the Tag group, a boxed uint 60, null },
        // and `time` travels as the integer argument.
        foreach (ListViewItem i in listView1.SelectedItems)
        {
            object[] value1 = new object[3];

            ItemKey t = new ItemKey();

            t.SetCode(i.Text);
            t.SetGroup(i.Tag.ToString());
            value1[0] = t;

            //Frequency to retrieve data
            value1[1] = (uint)60;
            value1[2] = null;
            EventRouter.BeginCallMainForm(null, null, EventKind.Backfill_Int, time, this, value1);
        }
    }

    private void SetTickerData(TickMessage tick)
    {
        // Checked on the calling thread before marshalling and again once the call has been
        // re-entered on the UI thread.
        if (!show)
            return;

        // Invoke blocks the feed thread until the UI thread has processed the whole tick.
        if (listView1.InvokeRequired)
        {
            listView1.Invoke(new TickDataHandler(SetTickerData), new object[] { tick });
            return;
        }

        //Set the small image list
        if (listView1.SmallImageList == null)
        {
            // Fetched once from the main form, on the first tick that gets past the checks above.
            listView1.SmallImageList = (ImageList)EventRouter.CallMainForm(EventKind.GetUIResource, 0, this, null);
        }

        //Set Registration
        if (registrationInfo == null)
        {
            // Repeats the request with no delay or limit until the main form returns a
            // QuoteSettings, so the UI thread waits here until one arrives.
            do
            {
                var result = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
                registrationInfo = result as QuoteSettings;
            } while (registrationInfo == null);
        }

        // RefreshList locks the same object. Monitor is re-entrant, so the same thread always
        // enters. A tick arriving while another thread holds the lock is dropped rather than
        // waited for.
        if (Monitor.TryEnter(this))
        {
            try
            {
                foreach (TrackRecord s in tick.GetItems())
                {
                    // FX and SPOT are chosen by a case-insensitive compare of the short title.
                    // They select the 4- and 5-place rounding and formats below; every other
                    // product uses 2 places.
                    var prodtypeFX = string.Compare(s.ShortTitle(), StringTable.LookupString(130619053), true) == 0;
                    var prodtypeSPOT = string.Compare(s.ShortTitle(), StringTable.LookupString(130624236), true) == 0;

                    s.Delta();

                    //In combo mode skip contracts without complete quotes
                    if ((registrationInfo.GetProvider() & EntryKind.Combo) == EntryKind.Combo
                        && (s.CurrentPrice() <= 0 || s.HighValue() <= 0 || s.OpenValue() <= 0 || s.LowValue() <= 0))
                        continue;

                    //if the ticker is found in the priceAlerts clear any prior indicators
                    if (priceAlerts[s.Title()] != null)
                    {
                        AlertRule plugin = priceAlerts[s.Title()] as AlertRule;

                        // The rule is tested against CloseValue. Once it returns true the rule is
                        // dropped, so it fires at most once, and the row's tooltip is cleared.
                        // Limit columns 3 and 4 keep their text.
                        if (plugin.CheckValue(s.CloseValue()))
                        {
                            priceAlerts.Remove(s.Title());

                            if (tickers[s.Title()] != null)
                            {
                                ListViewItem alertItem = tickers[s.Title()] as ListViewItem;
                                alertItem.ToolTipText = null;
                            }
                        }
                    }

                    //Update the screen
                    ListViewItem item = null;

                    //Add item
                    if (tickers[s.Title()] == null)
                    {
                        // A new row holds the title, the formatted CurrentPrice and the delta.
                        // Slots 3 and 4 are empty placeholders for alert limits.
                        String[] t = new String[5];
                        t[0] = s.Title();

                        if (prodtypeFX == true)
                            t[1] = s.CurrentPrice().ToString(StringTable.LookupString(130551608));
                        else if (prodtypeSPOT == true)
                            t[1] = s.CurrentPrice().ToString(StringTable.LookupString(130551587));
                        else
                            t[1] = s.CurrentPrice().ToString(StringTable.LookupString(130636078));

                        t[2] = s.Delta().ToString();

                        item = new ListViewItem(t);
                        listView1.Items.Add(item);
                        tickers[s.Title()] = item;
                        // The short title is kept as the row's Tag. GetTickerList, ShowMenu and
                        // BackfillItemClick read it back as the product name or group.
                        item.Tag = s.ShortTitle().ToString();
                        // Without this the per-cell back colours set on later updates would not be
                        // painted.
                        item.UseItemStyleForSubItems = false;
                    }
                    //Update Existing
                    else if (s.HasAlert())
                    {
                        //Only update if something has changed or the demo flag is set
                        if (s.CurrentPrice() != s.PriorPrice() || s.Delta() != 0 || demoRegistration)
                        {
                            // Existing rows change only when the record reports HasAlert. Other
                            // records already on screen are left untouched.
                            item = tickers[s.Title()] as ListViewItem;
                            ListViewItem.ListViewSubItem price = item.SubItems[1];
                            var text = price.Text;

                            decimal value;
                            decimal newvalue;
                            // The new value comes from CloseValue rounded to 4, 5 or 2 places. It
                            // is compared numerically with whatever the cell shows now.
                            if (prodtypeFX == true)
                                newvalue = Math.Round((decimal)s.CloseValue(), 4);
                            else if (prodtypeSPOT == true)
                                newvalue = Math.Round((decimal)s.CloseValue(), 5);
                            else
                                newvalue = Math.Round((decimal)s.CloseValue(), 2);

                            // An unparsable cell only turns its text black and keeps its text. An
                            // equal value restores the background and rewrites the delta when it
                            // is nonzero. A higher value paints dark green and a lower one red;
                            // both rewrite the price and delta columns. For example, a cell
                            // "101.25" with close 101.30 on a 2-place product goes green and shows
                            // 101.30.
                            if (!decimal.TryParse(text, out value))
                            {
                                price.ForeColor = Color.Black;
                            }
                            else if (value == newvalue)
                            {
                                if (s.Delta() != 0)
                                {
                                    price.BackColor = defBackground;
                                    //volume
                                    price = item.SubItems[2];
                                    price.Text = s.Delta().ToString();
                                }
                            }
                            else if (newvalue > value)
                            {
                                price.BackColor = Color.DarkGreen;
                                if (prodtypeFX == true)
                                    price.Text = newvalue.ToString(StringTable.LookupString(130551608));
                                else if (prodtypeSPOT == true)
                                    price.Text = newvalue.ToString(StringTable.LookupString(130551587));
                                else
                                    price.Text = newvalue.ToString(StringTable.LookupString(130636078));
                                //volume
                                price = item.SubItems[2];
                                price.Text = s.Delta().ToString();
                            }
                            else
                            {
                                price.BackColor = Color.Red;
                                if (prodtypeFX == true)
                                    price.Text = newvalue.ToString(StringTable.LookupString(130551608));
                                else if (prodtypeSPOT == true)
                                    price.Text = newvalue.ToString(StringTable.LookupString(130551587));
                                else
                                    price.Text = newvalue.ToString(StringTable.LookupString(130636078));
                                //volume
                                price = item.SubItems[2];
                                price.Text = s.Delta().ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception abandons the rest of this tick's records after logging. The
                // finally block still releases the monitor.
                Logger.LogExceptionWithMessage(StringTable.LookupString(130551594), ex);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    private void RefreshList()
    {
        // Runs on the calling thread before marshalling, so an off-thread call reads the flag
        // twice.
        demoRegistration = AccountProvider.GetFlagB();
        if (listView1.InvokeRequired)
        {
            listView1.Invoke(new RefreshHandler(RefreshList));
            return;
        }

        // Rows and the title map are emptied together under the lock SetTickerData tries. Alerts
        // survive, and later ticks rebuild rows as new ones.
        lock (this)
        {
            listView1.Items.Clear();
            tickers.Clear();
        }
    }

    private void RemoveFromWatchList()
    {
        // Chooses which symbol file to edit from the product kind. All other products search the
        // six per-type files in ManualWatchList.
        if (ClientTag.IsSpecialProduct())
        {
            RemoveFromWatchList(InstrumentType.ComboType2);
        }
        else if (ClientTag.IsSubscriptionProduct())
        {
            RemoveFromWatchList(InstrumentType.Combo);
        }
        else
        {
            ManualWatchList();
        }
    }

    private void RemoveFromWatchList(InstrumentType contracttype)
    {
        // Nothing happens when there is no file for the type, the map is null or empty, nothing is
        // selected, or no selected code is a key.
        string file = SymbolStore.GetDefaultSymbol(contracttype);

        if (string.IsNullOrEmpty(file))
        {
            return;
        }

        // The same map builder is used for both contract types passed in by RemoveFromWatchList().
        Dictionary<string, string> list = SymbolStore.BuildComboType2Map(file);

        if (list != null)
        {
            if (list.Count == 0)
            {
                return;
            }

            if (listView1.SelectedItems.Count == 0)
            {
                return;
            }

            int num = 0;
            foreach (ListViewItem i in listView1.SelectedItems)
            {
                if (list.ContainsKey(i.Text))
                {
                    list.Remove(i.Text);
                    num += 1;
                }
            }

            if (num == 0)
            {
                return;
            }

            // Survivors are written back as value, separator, key. For a map {A→x, B→y} with A
            // selected, the file keeps y, separator, B. The main form is then told of the change
            // and the list is rebuilt.
            List<string> ll = new List<string>();
            foreach (string c in list.Keys)
            {
                string d = list[c] + StringTable.LookupString(130629322) + c;
                ll.Add(d);
            }
            SymbolStore.WriteSymbols(contracttype, ll);
            EventRouter.CallMainForm(EventKind.WatchlistChanged, -1, this, null);
            RefreshList();
        }
    }

    private void ManualWatchList()
    {
        if (listView1.SelectedItems.Count == 0)
        {
            return;
        }

        // Every listed type's file is searched, so a code present in two files is removed from
        // both.
        List<InstrumentType> l = new List<InstrumentType>();
        l.Add(InstrumentType.COMMODITY);
        l.Add(InstrumentType.FNO);
        l.Add(InstrumentType.NCDEX);
        l.Add(InstrumentType.CD);
        l.Add(InstrumentType.EQUITY);
        l.Add(InstrumentType.FX);

        int totalremoved = 0;

        List<string> selectedcontracts = new List<string>();

        foreach (ListViewItem i in listView1.SelectedItems)
        {
            selectedcontracts.Add(i.Text);
        }

        foreach (InstrumentType ct in l)
        {
            int num = 0;

            string file = SymbolStore.GetDefaultSymbol(ct);

            if (!string.IsNullOrEmpty(file))
            {
                List<string> list = SymbolStore.ReadSymbols(ct, file);

                // List.Remove drops only the first match, so a code listed twice in one file keeps
                // one copy.
                foreach (string s in selectedcontracts)
                {
                    if (list.Contains(s))
                    {
                        list.Remove(s);
                        num += 1;
                        totalremoved += 1;
                    }
                }

                // A file is rewritten only when something was removed from it. ConfigChange and
                // the list rebuild happen once, after all six types.
                if (num > 0)
                {
                    SymbolStore.WriteSymbols(ct, list);
                }
            }
        }

        if (totalremoved == 0)
        {
            return;
        }
        EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
        RefreshList();
    }

    //Menu Item - Alert
    private void SetPriceAlert(string sccode, string productname, float pricetriggerslospread)
    {
        // Rejects an empty code or a price of 0 or less, which also covers a price cell ShowMenu
        // could not parse.
        if (string.IsNullOrEmpty(sccode) || pricetriggerslospread <= 0)
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130547957), new object[0]);
            return;
        }

        AlertRule plugin = null;

        // An existing rule's limits preload the dialog. Otherwise a new rule is created, but it is
        // stored only after OK, so Cancel leaves priceAlerts unchanged.
        if (priceAlerts[sccode] != null)
        {
            plugin = (AlertRule)priceAlerts[sccode];
        }

        RangeDialog pf = new RangeDialog(sccode, pricetriggerslospread);
        if (plugin != null)
        {
            pf.SetMax(plugin.GetUpperThreshold());
            pf.SetMin(plugin.GetLowerThreshold());
        }
        else
        {
            plugin = new AlertRule();
        }

        if (pf.ShowDialog() == DialogResult.Cancel)
            return;

        //User clicked OK

        float lo = pf.GetMin();
        float hi = pf.GetMax();
        AlertKind ut = pf.GetSelectedMode();

        // An existing rule is changed in place, so it already holds the new limits before the
        // lookup below.
        plugin.SetName(sccode);
        plugin.SetMessage(productname);
        plugin.SetThresholds(lo, hi, ut);

        // Hashtable.Add throws on a duplicate key, so the rule is added only when the code has
        // none.
        if (priceAlerts[plugin.GetName()] == null)
        {
            priceAlerts.Add(plugin.GetName(), plugin);
        }

        // The tooltip and limit columns change only when a row for the code is showing. Otherwise
        // the limits live only in the rule.
        if (tickers[plugin.GetName()] != null)
        {
            ListViewItem i = tickers[plugin.GetName()] as ListViewItem;
            i.ToolTipText = StringTable.LookupString(130547869) + lo.ToString(StringTable.LookupString(130636078)) + StringTable.LookupString(130547846) + hi.ToString(StringTable.LookupString(130636078));
            i.SubItems[3].Text = lo.ToString();
            i.SubItems[4].Text = hi.ToString();
        }
    }

    /// <summary>
    /// Sets limits from the feed without a dialog; the mode is AlertKind.NoAction and the numbers are
    /// not range-checked.
    /// </summary>
    private void SetPriceAlert(string sccode, string productname, float pricetriggerslospread, float pricetriggershispread)
    {
        if (string.IsNullOrEmpty(sccode))
        {
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130547957), new object[0]);
            return;
        }

        AlertRule plugin = null;

        if (priceAlerts[sccode] != null)
        {
            plugin = (AlertRule)priceAlerts[sccode];
        }

        if (plugin == null)
        {
            plugin = new AlertRule();
        }

        // The feed path always uses NoAction, whatever mode an earlier dialog chose for this code.
        AlertKind ut = AlertKind.NoAction;
        plugin.SetName(sccode);
        plugin.SetMessage(productname);
        plugin.SetThresholds(pricetriggershispread, pricetriggerslospread, ut);

        if (priceAlerts[plugin.GetName()] == null)
        {
            priceAlerts.Add(plugin.GetName(), plugin);
        }

        if (tickers[plugin.GetName()] != null)
        {
            ListViewItem i = tickers[plugin.GetName()] as ListViewItem;
            i.ToolTipText = StringTable.LookupString(130547869) + pricetriggershispread.ToString(StringTable.LookupString(130636078)) + StringTable.LookupString(130547846) + pricetriggerslospread.ToString(StringTable.LookupString(130636078));
            // Column 3 takes pricetriggershispread and column 4 pricetriggerslospread, the same
            // order passed to SetThresholds.
            i.SubItems[3].Text = pricetriggershispread.ToString();
            i.SubItems[4].Text = pricetriggerslospread.ToString();
        }
    }

    /// <summary>
    /// Handler of the strip's historicalData item; it opens AddTickerForm modally without an index.
    /// </summary>
    private void ShowAddTickerForm(object sender, EventArgs e)
    {
        AddTickerForm form = new AddTickerForm();
        form.ShowDialog();
    }

    /// <summary>
    /// Passing EventArgs selects the alert-dialog overload of ShowMenu.
    /// </summary>
    private void AddClick(object sender, EventArgs e)
    {
        ShowMenu(sender, e);
    }

    /// <summary>
    /// Handler of the strip's remove item. With no selection it shows a message instead.
    /// </summary>
    private void ClearAlerts(object sender, EventArgs e)
    {
        if (listView1.SelectedItems.Count == 0)
        {
            MessageBox.Show(StringTable.LookupString(130547893));
            return;
        }

        foreach (ListViewItem i in listView1.SelectedItems)
        {
            string symbol = i.Text;

            if (priceAlerts[symbol] != null)
            {
                priceAlerts.Remove(symbol);
                i.SubItems[3].Text = String.Empty;
                i.SubItems[4].Text = String.Empty;
            }

            // Every selected row loses its tooltip, even one whose rule was already gone.
            i.ToolTipText = null;
        }
    }

    private void Refresh(object sender, EventArgs e)
    {
        RefreshList();
    }

    private void SymbolMappingClick(object sender, EventArgs e)
    {
        MapSymbols();
    }

    /// <summary>
    /// Shared by the prompting pair, the time-format pair, the sound item and the timeframe
    /// entries. The upper-cased text picks the first branches and the Tag then decides which pair
    /// is meant. Timeframe entries are matched by Tag alone.
    /// </summary>
    private void TimeframeItemClick(object sender, EventArgs e)
    {
        ToolStripMenuItem item = sender as ToolStripMenuItem;
        string t;
        if (item == null)
        {
            return;
        }

        string text = item.Text.ToUpper();
        if (text == StringTable.LookupString(130640623))
        {
            // Both items of the pair are unchecked before the clicked one is checked. The stored
            // setting is the item's own text, which the constructor upper-cases when it reads it
            // back.
            if (string.Compare(item.Tag.ToString(), StringTable.LookupString(130547825), true) == 0)
            {
                timeFormat24HrsToolStripMenuItem.Checked = false;
                timeFormat12HrsToolStripMenuItem.Checked = false;
                AccountProvider.SetStringSettingA(StringTable.LookupString(130626359));
                item.Checked = true;
                EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            }
            else if (string.Compare(item.Tag.ToString(), StringTable.LookupString(130547814), true) == 0)
            {
                offineToolStripMenuItem.Checked = false;
                oFFLinePromptingToolStripMenuItem.Checked = false;
                AccountProvider.SetStringSettingB(StringTable.LookupString(130626359));
                item.Checked = true;
                EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            }
        }
        else if (text == StringTable.LookupString(130551462))
        {
            if (string.Compare(item.Tag.ToString(), StringTable.LookupString(130547825), true) == 0)
            {
                timeFormat24HrsToolStripMenuItem.Checked = false;
                timeFormat12HrsToolStripMenuItem.Checked = false;
                AccountProvider.SetStringSettingA(StringTable.LookupString(130626405));
                item.Checked = true;
                EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            }
            else if (string.Compare(item.Tag.ToString(), StringTable.LookupString(130547814), true) == 0)
            {
                offineToolStripMenuItem.Checked = false;
                oFFLinePromptingToolStripMenuItem.Checked = false;
                AccountProvider.SetStringSettingB(StringTable.LookupString(130626405));
                item.Checked = true;
                EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            }
        }
        else if (text == StringTable.LookupString(130547781))
        {
            // Sound toggles its own check mark and saves the new state.
            if (item.Checked == true)
            {
                item.Checked = false;
            }
            else
            {
                item.Checked = true;
            }
            AccountProvider.SetFlagE(item.Checked);
            EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
        }
        else if (item.Tag != null && string.Compare(item.Tag.ToString(), StringTable.LookupString(130614369), true) == 0)
        {
            // Each drop-down entry is unchecked before the clicked one. The parent item shares
            // this handler but has a null Tag, so clicking it changes nothing.
            foreach (ToolStripMenuItem i in multipleCharts1ToolStripMenuItem.DropDownItems)
            {
                i.Checked = false;
            }
            t = item.Text;
            NameStore.SetCurrentName(t);
            EventRouter.CallMainForm(EventKind.ConfigChange, -1, this, null);
            item.Checked = true;
        }
    }

    private void LogOffClick(object sender, EventArgs e)
    {
        EventRouter.CallMainForm(EventKind.LogOff, -1, this, null);
    }

    /// <summary>
    /// Handler of the strip's settings item; it hides three submenus.
    /// </summary>
    void SettingsMenuClick(object sender, EventArgs e)
    {
        object result = EventRouter.CallMainForm(EventKind.GetRegistrationInfo, -1, this, null);
        var registrationinfo = result as QuoteSettings;

        if (registrationinfo != null)
        {
            // Hidden whenever the main form returns a QuoteSettings. Nothing here shows them
            // again.
            timeFormatToolStripMenuItem.Visible = false;
            viewToolStripMenuItem.Visible = false;
            multipleCharts1ToolStripMenuItem.Visible = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The list sorts ascending by column-0 text, so rows appear in code order, not tick order.
    /// HideSelection is off, so the selection that the menu commands act on stays visible after
    /// focus moves.
    /// </summary>
    private void InitializeComponent()
    {
        this.listView1 = new ListView();
        this.menuStrip1 = new MenuStrip();
        this.settingsToolStripMenuItem = new ToolStripMenuItem();
        this.viewToolStripMenuItem = new ToolStripMenuItem();
        this.oFFLinePromptingToolStripMenuItem = new ToolStripMenuItem();
        this.offineToolStripMenuItem = new ToolStripMenuItem();
        this.timeFormatToolStripMenuItem = new ToolStripMenuItem();
        this.timeFormat24HrsToolStripMenuItem = new ToolStripMenuItem();
        this.timeFormat12HrsToolStripMenuItem = new ToolStripMenuItem();
        this.multipleCharts1ToolStripMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator1 = new ToolStripSeparator();
        this.soundToolStripMenuItem = new ToolStripMenuItem();
        this.toolStripSeparator2 = new ToolStripSeparator();
        this.logOffToolStripMenuItem = new ToolStripMenuItem();
        this.divider1ToolStripMenuItem = new ToolStripMenuItem();
        this.historicalDataToolStripMenuItem = new ToolStripMenuItem();
        this.divider2ToolStripMenuItem = new ToolStripMenuItem();
        this.symbolMappingToolStripMenuItem = new ToolStripMenuItem();
        this.divider3ToolStripMenuItem = new ToolStripMenuItem();
        this.addToolStripMenuItem = new ToolStripMenuItem();
        this.divider4ToolStripMenuItem = new ToolStripMenuItem();
        this.removeToolStripMenuItem = new ToolStripMenuItem();
        this.divider5ToolStripMenuItem = new ToolStripMenuItem();
        this.refreshToolStripMenuItem = new ToolStripMenuItem();
        this.menuStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // listView1
        // 
        this.listView1.BackColor = Color.Navy;
        this.listView1.Dock = DockStyle.Fill;
        this.listView1.Font = new Font(StringTable.LookupString(130645207), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        this.listView1.ForeColor = Color.White;
        this.listView1.FullRowSelect = true;
        this.listView1.HideSelection = false;
        this.listView1.Location = new Point(0, 24);
        this.listView1.Name = StringTable.LookupString(130641956);
        this.listView1.Size = new Size(629, 290);
        this.listView1.Sorting = SortOrder.Ascending;
        this.listView1.TabIndex = 2;
        this.listView1.UseCompatibleStateImageBehavior = false;
        this.listView1.View = View.Details;
        // 
        // menuStrip1
        // 
        this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.divider1ToolStripMenuItem,
            this.historicalDataToolStripMenuItem,
            this.divider2ToolStripMenuItem,
            this.symbolMappingToolStripMenuItem,
            this.divider3ToolStripMenuItem,
            this.addToolStripMenuItem,
            this.divider4ToolStripMenuItem,
            this.removeToolStripMenuItem,
            this.divider5ToolStripMenuItem,
            this.refreshToolStripMenuItem});
        this.menuStrip1.Location = new Point(0, 0);
        this.menuStrip1.Name = StringTable.LookupString(130645236);
        this.menuStrip1.Size = new Size(629, 24);
        this.menuStrip1.TabIndex = 3;
        this.menuStrip1.Text = StringTable.LookupString(130645236);
        // 
        // settingsToolStripMenuItem
        // 
        this.settingsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.viewToolStripMenuItem,
            this.timeFormatToolStripMenuItem,
            this.multipleCharts1ToolStripMenuItem,
            this.toolStripSeparator1,
            this.soundToolStripMenuItem,
            this.toolStripSeparator2,
            this.logOffToolStripMenuItem});
        this.settingsToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.settingsToolStripMenuItem.Name = StringTable.LookupString(130547817);
        this.settingsToolStripMenuItem.Padding = new Padding(0);
        this.settingsToolStripMenuItem.Size = new Size(48, 20);
        this.settingsToolStripMenuItem.Text = StringTable.LookupString(130646014);
        this.settingsToolStripMenuItem.Click += new EventHandler(this.SettingsMenuClick);
        // 
        // viewToolStripMenuItem
        // 
        this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.oFFLinePromptingToolStripMenuItem,
            this.offineToolStripMenuItem});
        this.viewToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.viewToolStripMenuItem.Name = StringTable.LookupString(130547715);
        this.viewToolStripMenuItem.Size = new Size(145, 22);
        this.viewToolStripMenuItem.Text = StringTable.LookupString(130547757);
        // 
        // oFFLinePromptingToolStripMenuItem
        // 
        this.oFFLinePromptingToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.oFFLinePromptingToolStripMenuItem.Name = StringTable.LookupString(130548191);
        this.oFFLinePromptingToolStripMenuItem.Size = new Size(107, 22);
        this.oFFLinePromptingToolStripMenuItem.Tag = StringTable.LookupString(130547814);
        this.oFFLinePromptingToolStripMenuItem.Text = StringTable.LookupString(130626359);
        this.oFFLinePromptingToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // offineToolStripMenuItem
        // 
        this.offineToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.offineToolStripMenuItem.Name = StringTable.LookupString(130548196);
        this.offineToolStripMenuItem.Size = new Size(107, 22);
        this.offineToolStripMenuItem.Tag = StringTable.LookupString(130547814);
        this.offineToolStripMenuItem.Text = StringTable.LookupString(130626405);
        this.offineToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // timeFormatToolStripMenuItem
        // 
        this.timeFormatToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.timeFormat24HrsToolStripMenuItem,
            this.timeFormat12HrsToolStripMenuItem});
        this.timeFormatToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.timeFormatToolStripMenuItem.Name = StringTable.LookupString(130548108);
        this.timeFormatToolStripMenuItem.Size = new Size(145, 22);
        this.timeFormatToolStripMenuItem.Text = StringTable.LookupString(130548130);
        // 
        // timeFormat24HrsToolStripMenuItem
        // 
        this.timeFormat24HrsToolStripMenuItem.Name = StringTable.LookupString(130548056);
        this.timeFormat24HrsToolStripMenuItem.Size = new Size(107, 22);
        this.timeFormat24HrsToolStripMenuItem.Tag = StringTable.LookupString(130547825);
        this.timeFormat24HrsToolStripMenuItem.Text = StringTable.LookupString(130626405);
        this.timeFormat24HrsToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // timeFormat12HrsToolStripMenuItem
        // 
        this.timeFormat12HrsToolStripMenuItem.Name = StringTable.LookupString(130548070);
        this.timeFormat12HrsToolStripMenuItem.Size = new Size(107, 22);
        this.timeFormat12HrsToolStripMenuItem.Tag = StringTable.LookupString(130547825);
        this.timeFormat12HrsToolStripMenuItem.Text = StringTable.LookupString(130626359);
        this.timeFormat12HrsToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // multipleCharts1ToolStripMenuItem
        // 
        this.multipleCharts1ToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.multipleCharts1ToolStripMenuItem.Name = StringTable.LookupString(130547981);
        this.multipleCharts1ToolStripMenuItem.Size = new Size(145, 22);
        this.multipleCharts1ToolStripMenuItem.Text = StringTable.LookupString(130548009);
        this.multipleCharts1ToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = StringTable.LookupString(130548421);
        this.toolStripSeparator1.Size = new Size(142, 6);
        // 
        // soundToolStripMenuItem
        // 
        this.soundToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.soundToolStripMenuItem.Name = StringTable.LookupString(130548476);
        this.soundToolStripMenuItem.Size = new Size(145, 22);
        this.soundToolStripMenuItem.Text = StringTable.LookupString(130548377);
        this.soundToolStripMenuItem.Click += new EventHandler(this.TimeframeItemClick);
        // 
        // toolStripSeparator2
        // 
        this.toolStripSeparator2.Name = StringTable.LookupString(130548405);
        this.toolStripSeparator2.Size = new Size(142, 6);
        // 
        // logOffToolStripMenuItem
        // 
        this.logOffToolStripMenuItem.Name = StringTable.LookupString(130548396);
        this.logOffToolStripMenuItem.Size = new Size(145, 22);
        this.logOffToolStripMenuItem.Text = StringTable.LookupString(130548290);
        this.logOffToolStripMenuItem.Click += new EventHandler(this.LogOffClick);
        // 
        // divider1ToolStripMenuItem
        // 
        this.divider1ToolStripMenuItem.Name = StringTable.LookupString(130548336);
        this.divider1ToolStripMenuItem.Padding = new Padding(0);
        this.divider1ToolStripMenuItem.Size = new Size(14, 20);
        this.divider1ToolStripMenuItem.Text = StringTable.LookupString(130648261);
        // 
        // historicalDataToolStripMenuItem
        // 
        this.historicalDataToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.historicalDataToolStripMenuItem.Name = StringTable.LookupString(130548331);
        this.historicalDataToolStripMenuItem.Padding = new Padding(0);
        this.historicalDataToolStripMenuItem.Size = new Size(43, 20);
        this.historicalDataToolStripMenuItem.Text = StringTable.LookupString(130622047);
        this.historicalDataToolStripMenuItem.Click += new EventHandler(this.ShowAddTickerForm);
        // 
        // divider2ToolStripMenuItem
        // 
        this.divider2ToolStripMenuItem.Name = StringTable.LookupString(130548235);
        this.divider2ToolStripMenuItem.Padding = new Padding(0);
        this.divider2ToolStripMenuItem.Size = new Size(14, 20);
        this.divider2ToolStripMenuItem.Text = StringTable.LookupString(130648261);
        // 
        // symbolMappingToolStripMenuItem
        // 
        this.symbolMappingToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.symbolMappingToolStripMenuItem.Name = StringTable.LookupString(130548258);
        this.symbolMappingToolStripMenuItem.Padding = new Padding(0);
        this.symbolMappingToolStripMenuItem.Size = new Size(68, 20);
        this.symbolMappingToolStripMenuItem.Text = StringTable.LookupString(130548685);
        this.symbolMappingToolStripMenuItem.Click += new EventHandler(this.SymbolMappingClick);
        // 
        // divider3ToolStripMenuItem
        // 
        this.divider3ToolStripMenuItem.Name = StringTable.LookupString(130548732);
        this.divider3ToolStripMenuItem.Padding = new Padding(0);
        this.divider3ToolStripMenuItem.Size = new Size(14, 20);
        this.divider3ToolStripMenuItem.Text = StringTable.LookupString(130648261);
        // 
        // addToolStripMenuItem
        // 
        this.addToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.addToolStripMenuItem.Name = StringTable.LookupString(130548631);
        this.addToolStripMenuItem.Padding = new Padding(0);
        this.addToolStripMenuItem.Size = new Size(53, 20);
        this.addToolStripMenuItem.Text = StringTable.LookupString(130548663);
        this.addToolStripMenuItem.Click += new EventHandler(this.AddClick);
        // 
        // divider4ToolStripMenuItem
        // 
        this.divider4ToolStripMenuItem.Name = StringTable.LookupString(130548647);
        this.divider4ToolStripMenuItem.Padding = new Padding(0);
        this.divider4ToolStripMenuItem.Size = new Size(14, 20);
        this.divider4ToolStripMenuItem.Text = StringTable.LookupString(130648261);
        // 
        // removeToolStripMenuItem
        // 
        this.removeToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.removeToolStripMenuItem.Name = StringTable.LookupString(130548574);
        this.removeToolStripMenuItem.Padding = new Padding(0);
        this.removeToolStripMenuItem.Size = new Size(62, 20);
        this.removeToolStripMenuItem.Text = StringTable.LookupString(130548605);
        this.removeToolStripMenuItem.Click += new EventHandler(this.ClearAlerts);
        // 
        // divider5ToolStripMenuItem
        // 
        this.divider5ToolStripMenuItem.Name = StringTable.LookupString(130548591);
        this.divider5ToolStripMenuItem.Padding = new Padding(0);
        this.divider5ToolStripMenuItem.Size = new Size(14, 20);
        this.divider5ToolStripMenuItem.Text = StringTable.LookupString(130648261);
        // 
        // refreshToolStripMenuItem
        // 
        this.refreshToolStripMenuItem.Font = new Font(StringTable.LookupString(130645207), 8.25F);
        this.refreshToolStripMenuItem.Name = StringTable.LookupString(130548486);
        this.refreshToolStripMenuItem.Padding = new Padding(0);
        this.refreshToolStripMenuItem.Size = new Size(39, 20);
        this.refreshToolStripMenuItem.Text = StringTable.LookupString(130551737);
        this.refreshToolStripMenuItem.Click += new EventHandler(this.Refresh);
        // 
        // TickerWatchPanel
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.listView1);
        this.Controls.Add(this.menuStrip1);
        this.Name = StringTable.LookupString(130548517);
        this.Size = new Size(629, 314);
        this.menuStrip1.ResumeLayout(false);
        this.menuStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// These delegate types let Invoke re-run ShowHistoricalDialog, GetTickerList, RefreshList and
    /// SetTickerData on the UI thread with the same arguments.
    /// </summary>
    private delegate void ShowDialogHandler(int index);
    private delegate List<ItemKey> TickerListHandler(bool selected);
    private delegate void RefreshHandler();
    private delegate void TickDataHandler(TickMessage tick);
}
