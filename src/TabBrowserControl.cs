/*
 * Hosts a tab strip of embedded browsers, where each tab holds a browser, an address box and a
 * hidden EditorControl that ties them together and carries per-tab auto-refresh state. The last
 * tab is kept as an empty-named placeholder. Selecting it turns it into a real tab and appends a
 * fresh placeholder, and tabs opened by name or address are inserted just before it. Outside code
 * drives the control through HandleFeedCommand, which opens, closes, searches and navigates tabs
 * and, on the Selected command, advances the visible tab's refresh countdown. The right-click menu
 * sets each tab's refresh flag and countdown limit.
 */
using FarsiLibrary.Win;
using MSHTML;

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

internal sealed class TabBrowserControl : FormBase
{
    private IContainer components;
    /// <summary>
    /// Inner tab strip; handlers cast its SelectedItem to TabPage2 and reach the browser through
    /// the page's EditorControl.
    /// </summary>
    private FATabStrip fs;


    /// <summary>
    /// Handlers are wired before the first WebBrowserPage call, which appends the initial empty
    /// placeholder tab.
    /// </summary>
    public TabBrowserControl()
    {
        this.InitializeComponent();

        this.fs.MouseDown += this.fs_MouseDown;
        this.fs.TabStripItemSelectionChanged += this.fs_TabStripItemSelectionChanged;

        this.WebBrowserPage(string.Empty, string.Empty);

    }

    /// <summary>
    /// Converts the selected placeholder into a real tab. A page whose Name is empty is the
    /// placeholder. It gets a caption and a GUID name, so it is never converted again, and it
    /// navigates to the path from SymbolRegistry.GetSidecarPath. A new empty placeholder is then
    /// appended, and the converted page is reselected explicitly so it stays the visible tab.
    /// </summary>
    private void fs_TabStripItemSelectionChanged(TabStripItemChangedEventArgs e)
    {

        TabPage2 p = this.fs.SelectedItem as TabPage2;
        EditorControl t = this.GetTabButtons(p);

        // If the selection is not a TabPage2, GetTabButtons returns null and the && stops before
        // p.Name is read.
        if (t != null && p.Name == string.Empty)
        {

            p.Text = "دریافت عکس جدید";
            p.Name = Guid.NewGuid().ToString();
            string newURLString = SymbolRegistry.GetSidecarPath();
            t.GetSource().Navigate(newURLString);

            this.WebBrowserPage(string.Empty, string.Empty);

            this.fs.SelectedItem = (FATabStripItem)p;
        }
    }


    /// <summary>
    /// Builds one browser tab and adds it to the strip. The EditorControl is hidden and serves only
    /// as the holder that GetTabButtons finds to reach the tab's browser, address box and refresh
    /// state. Returns the new page so callers can select or flag it.
    /// </summary>
    private TabPage2 WebBrowserPage(string name, String url)
    {

        TabPage2 fstp = new TabPage2(name);
        fstp.MouseDown += new MouseEventHandler(fs_MouseDown);



        HtmlBrowser AxWebBrowser = new HtmlBrowser();
        AxWebBrowser.ScriptErrorsSuppressed = true;
        // The new-window handler decides whether a popup becomes a new tab; the Navigated handler
        // updates the caption and address box.
        AxWebBrowser.AddNewWindowHandler(new EventHandler<NewWindowEventArgs>(AdvWebBrowser_Navigating));
        AxWebBrowser.AddNavigatingHandler(new EventHandler<NavigatingEventArgs>(WebBrowser_DocumentTitleChanged));
        AxWebBrowser.NewWindow += new CancelEventHandler(AdvWebBrowser_NewWindow);
        AxWebBrowser.Navigated += new WebBrowserNavigatedEventHandler(AxWebBrowser_Navigated);
        AxWebBrowser.AddNavigatingHandler(new EventHandler<NewWindowEventArgs>(AdvWebBrowser_DocumentCompleted));

        TextBox t = new TextBox();
        t.Name = "URL";
        t.Dock = DockStyle.Top;
        t.Size = new Size(20, 12);
        t.TextChanged += this.urltextboxchange;
        t.KeyUp += this.urltextbox_KeyUp;

        EditorControl et = new EditorControl(AxWebBrowser, t);
        et.Name = "tabButtons";
        et.Visible = false;
        AxWebBrowser.Dock = DockStyle.Fill;
        AxWebBrowser.Location = new Point(0, 0);
        AxWebBrowser.MinimumSize = new Size(20, 20);
        AxWebBrowser.Name = name;
        AxWebBrowser.Size = new Size(30, 30);
        AxWebBrowser.TabIndex = 0;


        et.SetInputBox(t);
        // The Fill browser is added before the Top-docked address box. WinForms docks later-added
        // controls first, so the box takes its strip at the top and the browser fills the
        // remainder.
        fstp.Controls.Add(AxWebBrowser);
        fstp.Controls.Add(t);
        fstp.Controls.Add(et);





        // A tab with a name or an address goes just before the last item, which is the
        // placeholder: [A, +] becomes [A, new, +]. With both empty, the page is appended and
        // becomes the new placeholder. An empty strip simply receives the page.
        if (name != string.Empty || url != string.Empty)
        {
            if (this.fs.Items.Count > 0)
            {
                TabPage2 tsi = this.fs.Items[this.fs.Items.Count - 1] as TabPage2;
                this.fs.Items.RemoveAt(this.fs.Items.Count - 1);

                this.fs.Items.Add(fstp);
                this.fs.Items.Add(tsi);
            }
            else
            {
                this.fs.Items.Add(fstp);

            }
        }
        else
        {
            this.fs.Items.Add(fstp);
        }

        fstp.Location = new Point(4, 22);
        // An empty name here is what marks the page as the placeholder for the selection handler.
        fstp.Name = name;
        fstp.Padding = new Padding(3);
        fstp.Size = new Size(792, 275);
        fstp.TabIndex = 0;
        fstp.Text = name;
        AxWebBrowser.Navigate(url);





        return fstp;
    }

    /// <summary>
    /// Advances the auto-refresh countdown of the visible browser and is reached from
    /// HandleFeedCommand's Selected command. It expects this control to sit two parents below an
    /// outer FATabStrip. It does nothing when the outer form is a minimized MainForm2, or when the
    /// outer strip's selected page does not contain this control, so only the visible instance
    /// counts down.
    /// </summary>
    private void WebBrowser_StatusTextChange(object sender, EventArgs e)
    {
        FATabStrip p = (FATabStrip)(this.Parent.Parent);
        TabPage2 t = (TabPage2)p.SelectedItem;
        Control o = p.Parent;
        bool a = false;
        Logger.WriteMessage(LogLevel.Info, "AdvWebBrowser.WebBrowser_StatusTextChange: Is fired...", new object[0]);

        if (o.GetType() == typeof(MainForm2))
        {
            MainForm2 mainFormTemp = (MainForm2)o;
            if (mainFormTemp.WindowState == FormWindowState.Minimized)
            {
                return;
            }
        }


        foreach (Control u in t.Controls)
        {
            if (u.GetType() == typeof(TabBrowserControl))
            {
                TabBrowserControl r = (TabBrowserControl)u;
                if (r == this)
                {
                    a = true;
                    break;
                }
            }
        }
        if (!a) return;

        // Only the inner strip's selected page is touched; other tabs keep their countdown frozen
        // until they are selected.
        foreach (Control x in this.Controls)
        {
            if (x.GetType() == typeof(FarsiLibrary.Win.FATabStrip))
            {
                FATabStrip s = (FATabStrip)x;
                foreach (Control z in x.Controls)
                {
                    if (z.GetType() == typeof(TabPage2))
                    {
                        TabPage2 w = (TabPage2)z;
                        if (w == (TabPage2)s.SelectedItem)
                        {
                            EditorControl swt = GetTabButtons(w);
                            if (swt != null)
                            {
                                if (swt.GetIsFlagged())
                                {
                                    // Each call takes 5 off the offset; at zero or below it
                                    // refreshes the browser and restarts from the limit. With a
                                    // limit of 15 and an offset of 15, successive calls leave 10,
                                    // then 5, then refresh and reset to 15, so every third call
                                    // refreshes.
                                    swt.SetOffset(swt.GetOffset() - 5);
                                    if (swt.GetOffset() <= 0)
                                    {
                                        swt.GetSource().Refresh();
                                        swt.SetOffset(swt.GetLimit());
                                    }
                                }
                            }
                        }
                    }

                }

            }

        }
    }

    /// <summary>
    /// Registered on the strip and on every page; a right press rebuilds the context menu for the
    /// current tab, and the other buttons do nothing.
    /// </summary>
    private void fs_MouseDown(object sender, MouseEventArgs e)
    {
        switch (e.Button)
        {
            case MouseButtons.Right:
                this.ShowContextMenu();
                break;
            case MouseButtons.Left:
                break;
            case MouseButtons.Middle:
                break;
        }
    }

    /// <summary>
    /// Builds a fresh menu on each call and assigns it to this control's ContextMenu, so the
    /// enabled states match the selected tab's flag at that moment.
    /// </summary>
    private void ShowContextMenu()
    {

        EditorControl wb = this.GetTabButtons((TabPage2)fs.SelectedItem);
        ContextMenu cm = new ContextMenu();
        MenuItem mi = new MenuItem();
        mi.Index = 0;
        mi.Text = "بازکردن درتب جدید";
        mi.Click += this.mi_Click;
        MenuItem OpenForm_ContextItem = new MenuItem();
        OpenForm_ContextItem.Index = 1;
        OpenForm_ContextItem.Text = "باز کردن درپنجره جدید";
        OpenForm_ContextItem.Click += this.OpenForm_Click;

        MenuItem param_ContextItem = new MenuItem();
        param_ContextItem.Index = 2;
        param_ContextItem.Text = "تنظيمات";

        MenuItem mi1TimerRunningStop = new MenuItem();
        mi1TimerRunningStop.Index = 0;
        mi1TimerRunningStop.Text = "فعال کردن تلاش مجدد مرورگر";
        mi1TimerRunningStop.Click += mi1TimerRunningStop_Click;
        MenuItem mi1TimerRunningStart = new MenuItem();
        mi1TimerRunningStart.Index = 1;
        mi1TimerRunningStart.Text = "غير فعال کردن تلاش مجدد مرورگر";
        mi1TimerRunningStart.Click += this.mi1TimerRunningStart_Click;


        param_ContextItem.MenuItems.AddRange(new MenuItem[] { mi1TimerRunningStop, mi1TimerRunningStart });

        // Only one of the two refresh items stays enabled. When the tab is flagged, the item that
        // sets the flag is disabled; otherwise the item that clears it is disabled. With no
        // EditorControl, both stay enabled.
        if (wb != null)
        {
            if (wb.GetIsFlagged())
            {
                mi1TimerRunningStop.Enabled = false;
            }
            else
            {
                mi1TimerRunningStart.Enabled = false;
            }
        }




        MenuItem mi1TimerIntervalMenu = new MenuItem();
        mi1TimerIntervalMenu.Index = 3;
        mi1TimerIntervalMenu.Text = "بازه زماني تلاش براي بسته نشدن";

        // Each IntervalMenuItem carries the number handed to SetLimit. The countdown subtracts 5
        // per tick, so a value of 5 refreshes on every tick and 600 on every 120th.
        IntervalMenuItem mi1TimerIntervalMenu5Sec = new IntervalMenuItem(5);
        mi1TimerIntervalMenu5Sec.Index = 0;
        mi1TimerIntervalMenu5Sec.Text = "هر 5 ثانيه";
        mi1TimerIntervalMenu5Sec.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu10Sec = new IntervalMenuItem(10);
        mi1TimerIntervalMenu10Sec.Index = 0;
        mi1TimerIntervalMenu10Sec.Text = "هر 10 ثانيه";
        mi1TimerIntervalMenu10Sec.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu15Sec = new IntervalMenuItem(15);
        mi1TimerIntervalMenu15Sec.Index = 0;
        mi1TimerIntervalMenu15Sec.Text = "هر 15 ثانيه";
        mi1TimerIntervalMenu15Sec.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu30Sec = new IntervalMenuItem(30);
        mi1TimerIntervalMenu30Sec.Index = 0;
        mi1TimerIntervalMenu30Sec.Text = "هر 30 ثانيه";
        mi1TimerIntervalMenu30Sec.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu60Sec = new IntervalMenuItem(60);
        mi1TimerIntervalMenu60Sec.Index = 0;
        mi1TimerIntervalMenu60Sec.Text = "هر 60 ثانيه";
        mi1TimerIntervalMenu60Sec.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu2Min = new IntervalMenuItem(120);
        mi1TimerIntervalMenu2Min.Index = 0;
        mi1TimerIntervalMenu2Min.Text = "هر 2 دقيقه";
        mi1TimerIntervalMenu2Min.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu5Min = new IntervalMenuItem(300);
        mi1TimerIntervalMenu5Min.Index = 0;
        mi1TimerIntervalMenu5Min.Text = "هر 5 دقيقه";
        mi1TimerIntervalMenu5Min.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);
        IntervalMenuItem mi1TimerIntervalMenu10Min = new IntervalMenuItem(600);
        mi1TimerIntervalMenu10Min.Index = 0;
        mi1TimerIntervalMenu10Min.Text = "هر 10 دقيقه";
        mi1TimerIntervalMenu10Min.Click += new EventHandler(this.TimerRunning_TimerInterval_Click);


        mi1TimerIntervalMenu.MenuItems.AddRange(new MenuItem[] { mi1TimerIntervalMenu5Sec, mi1TimerIntervalMenu10Sec, mi1TimerIntervalMenu15Sec, mi1TimerIntervalMenu30Sec, mi1TimerIntervalMenu60Sec, mi1TimerIntervalMenu2Min, mi1TimerIntervalMenu5Min, mi1TimerIntervalMenu10Min });


        param_ContextItem.MenuItems.AddRange(new MenuItem[] { mi1TimerRunningStop, mi1TimerRunningStart, mi1TimerIntervalMenu });

        MenuItem back_ContextItem = new MenuItem();
        back_ContextItem.Index = 1;
        back_ContextItem.Text = "بازگشت";
        back_ContextItem.Click += this.back_Click;


        cm.MenuItems.Add(mi);
        cm.MenuItems.Add(OpenForm_ContextItem);
        cm.MenuItems.Add(param_ContextItem);
        cm.MenuItems.Add(back_ContextItem);
        this.ContextMenu = cm;


    }


    /// <summary>
    /// Sets the selected tab's countdown limit from the clicked interval item. The offset is
    /// clamped down when it exceeds the new limit, so a shorter limit takes effect at once: an
    /// offset of 300 with a new limit of 10 becomes 10 instead of waiting out the old count. A
    /// longer limit leaves the current offset running.
    /// </summary>
    private void TimerRunning_TimerInterval_Click(object sender, EventArgs e)
    {
        if (sender.GetType() != typeof(IntervalMenuItem))
        {
            return;
        }
        IntervalMenuItem TimerInterval = (IntervalMenuItem)sender;
        EditorControl t = this.GetTabButtons((TabPage2)this.fs.SelectedItem);
        if (t == null || TimerInterval == null) return;
        t.SetLimit(TimerInterval.GetInterval());
        if (t.GetOffset() > t.GetLimit())
        {
            t.SetOffset(t.GetLimit());
        }
    }

    private void back_Click(object sender, EventArgs e)
    {
        this.GoBack();
    }

    /// <summary>
    /// Clears the selected tab's refresh flag.
    /// </summary>
    void mi1TimerRunningStart_Click(object sender, EventArgs e)
    {
        goRecover(false, null);
    }

    /// <summary>
    /// Sets the selected tab's refresh flag.
    /// </summary>
    void mi1TimerRunningStop_Click(object sender, EventArgs e)
    {
        goRecover(true, null);
    }

    /// <summary>
    /// Sets the refresh flag on the given page, or on the selected page when none is passed.
    /// HandleFeedCommand's Open passes the page it just created, so those tabs start with refresh
    /// on; the menu handlers pass null.
    /// </summary>
    private void goRecover(bool work, TabPage2 AxWebBrowserPage)
    {
        if (this.fs.Items.Count == 0)
        {
            return;
        }
        if (AxWebBrowserPage == null)
        {
            AxWebBrowserPage = this.fs.SelectedItem as TabPage2;
        }
        if (AxWebBrowserPage == null)
        {
            return;
        }
        EditorControl wb = this.GetTabButtons(AxWebBrowserPage);
        if (wb == null)
        {
            Logger.WriteMessage(LogLevel.Error, "AdvWebBrowser.mi1TimerRunningStart_Click: wb is null", new object[0]);
            return;
        }
        wb.SetIsFlagged(work);

    }

    /// <summary>
    /// Opens the selected tab's address in a new tab.
    /// </summary>
    void mi_Click(object sender, EventArgs e)
    {
        // The new tab takes the current tab's caption and the text of its address box, which can
        // differ from the page actually shown.
        EditorControl t = this.GetTabButtons(this.fs.SelectedItem as TabPage2);
        if (t == null) return;
        this.WebBrowserPage(this.fs.SelectedItem.Text, t.GetInputBox().Text);
    }

    /// <summary>
    /// Opens an empty tab with a fixed caption; because the name is not empty, it is inserted
    /// before the placeholder rather than becoming one.
    /// </summary>
    private void OpenForm_Click(object sender, EventArgs e)
    {
        TabPage2 tp = this.WebBrowserPage("newTab", "");
        tp.Focus();
    }

    /// <summary>
    /// Runs after each navigation of a tab's browser; the browser's parent is its TabPage2 because
    /// WebBrowserPage adds it there.
    /// </summary>
    void AxWebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {

        if (sender.GetType() != typeof(HtmlBrowser))
        {
            return;
        }
        HtmlBrowser AxWebBrowser = (HtmlBrowser)sender;
        TabPage2 AxWebBrowserPage = null;
        if (AxWebBrowser != null)
        {
            AxWebBrowserPage = (TabPage2)AxWebBrowser.Parent;
        }
        if (!string.IsNullOrEmpty(AxWebBrowser.Document.Title) && AxWebBrowserPage != null)
        {
            // Captions are cut to 15 characters: a 20-character title shows its first 15, and
            // shorter ones show whole.
            if (AxWebBrowser.Document.Title.Length > 15)
            {
                AxWebBrowserPage.Title = AxWebBrowser.Document.Title.Substring(0, 15);
            }
            else
            {
                string titleText = AxWebBrowser.Document.Title;
                AxWebBrowserPage.Title = titleText;
            }
        }


        EditorControl wb = this.GetTabButtons(AxWebBrowserPage);
        // The address box is rewritten only when SymbolRegistry.RegisterSymbol accepts the new
        // address.
        if (wb != null && SymbolRegistry.RegisterSymbol(AxWebBrowser.Url.ToString()))
        {
            wb.GetInputBox().Text = AxWebBrowser.Url.ToString();
        }

        IHTMLDocument2 doc = (IHTMLDocument2)wb.GetSource().Document.DomDocument;

    }

    void AdvWebBrowser_NewWindow(object sender, CancelEventArgs e)
    {
    }

    void WebBrowser_DocumentTitleChanged(object sender, NavigatingEventArgs e)
    {

    }

    /// <summary>
    /// Turns a browser's new-window request into a tab. For one specific flags value, the request
    /// opens only while Ctrl alone is held, since Ctrl with Shift fails the equality. Any other
    /// flags value always opens. Cancel is set on every path, after the tab, if any, is created.
    /// </summary>
    void AdvWebBrowser_Navigating(object sender, NewWindowEventArgs e)
    {
        if (e.GetFlags() == 262148u)
        {
            // check whether ctrl is down
            if (Control.ModifierKeys != Keys.Control)
            {
                e.Cancel = true;
                return;
            }
            // Goes through the Add command with two strings, so WebBrowserPage builds a tab with a
            // fixed caption for the requested address.
            this.HandleFeedCommand(EventKind.Add, -1, "باز کردن درپنجره جدید", e.GetUrl());
            e.Cancel = true;
        }
        else
        {
            this.HandleFeedCommand(EventKind.Add, -1, "باز کردن درپنجره جدید", e.GetUrl());
            e.Cancel = true;
        }
    }

    void AdvWebBrowser_DocumentCompleted(object sender, NewWindowEventArgs e)
    {
    }

    /// <summary>
    /// Enter navigates the selected tab's browser to the text of that tab's address box; it reads
    /// the selected tab, not the sender.
    /// </summary>
    private void urltextbox_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {

            EditorControl t = this.GetTabButtons((TabPage2)this.fs.SelectedItem);
            if (t == null) return;
            t.GetSource().Navigate(t.GetInputBox().Text);

        }

    }

    /// <summary>
    /// Returns the first child whose type is exactly EditorControl, so subclasses do not match.
    /// Returns null for a null page or for a page without one. Every tab-level action goes through
    /// this method to reach the browser and address box.
    /// </summary>
    private EditorControl GetTabButtons(TabPage2 i)
    {
        EditorControl t = null;

        if (i != null)
        {

            foreach (Control z in i.Controls)
            {
                if (z.GetType() == typeof(EditorControl))
                {
                    t = (EditorControl)z;
                    break;

                }

            }

        }
        return t;
    }

    private void urltextboxchange(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Entry point for outer code, dispatching on the command kind. v1 and v2 mean different things
    /// for each kind, and the result is null in every case.
    /// </summary>
    public override object HandleFeedCommand(EventKind action, int n_action, object v1, object v2)
    {
        object obj1 = null;
        string o_bp1 = null;
        string o_bp2 = null;

        Logger.WriteMessage(LogLevel.Debug, "AdvWebBrowser.Controler: Begin... command={0}", new object[] { action });

        switch (action)
        {
            // Selected forwards v1 and v2 to the countdown; v2 must be null or an EventArgs for
            // the cast to succeed.
            case EventKind.Selected:
                EditorControl bt = this.GetTabButtons(this.fs.SelectedItem as TabPage2);
                if (bt != null)
                {
                    WebBrowser_StatusTextChange(v1, (EventArgs)v2);
                }
                break;
            case EventKind.Refresh:
                EditorControl mh = this.GetTabButtons(this.fs.SelectedItem as TabPage2);
                if (mh != null)
                {
                    mh.GetSource().Refresh();
                }
                break;
            // Open creates a tab for the address in v2 with refresh turned on for that tab.
            case EventKind.Open:
                o_bp1 = "باز کردن درپنجره جدید";
                o_bp2 = (string)v2;
                TabPage2 TabPage_new = this.WebBrowserPage(o_bp1, o_bp2);
                goRecover(true, TabPage_new);
                break;
            case EventKind.Close:
                this.closeCurTab();
                break;
            // Find needs v2 to be non-null. Only the method string find_Mash is handled: it puts
            // v1 in place of the {name} token of a fixed search address and opens the result in a
            // new tab.
            case EventKind.Find:
                string find_name_string = (string)v1;
                if (v2.GetType() == typeof(string))
                {
                    string find_method = (string)v2;
                    if (find_method == "find_Mash")
                    {
                        string find_url_string = "http://search.example/search?name={name}".Replace("{name}", find_name_string);
                        this.WebBrowserPage("جستجو", find_url_string);
                    }

                }
                break;
            case EventKind.Add:
                // Add accepts two strings (caption and address) for a new browser tab, or a ready
                // TabPage2 in v2, which goes to the front of the strip. v1 and v2 must both be
                // non-null because GetType is called on them.
                if (v1.GetType() == typeof(string) && v2.GetType() == typeof(string))
                {
                    o_bp1 = (string)v1;
                    o_bp2 = (string)v2;
                    this.WebBrowserPage(o_bp1, o_bp2);
                }

                if (v2.GetType() == typeof(TabPage2))
                {
                    TabPage2 i = v2 as TabPage2;
                    this.AddNewTabPage(i);
                }

                break;
            case EventKind.Back:
                this.GoBack();
                break;
            case EventKind.Next:
                this.GoForward();
                break;
            // Timer and Shutdown are accepted and change nothing.
            case EventKind.Timer:
                break;
            case EventKind.Shutdown:
                break;

        }

        Logger.WriteMessage(LogLevel.Debug, "AdvWebBrowser.Controler: End. command={0}!", new object[] { action });

        return obj1;
    }

    /// <summary>
    /// Inserts an outside page at index 0, ahead of every tab, so the placeholder stays last. When
    /// called off the UI thread, it re-invokes itself through AddTabDelegate on the strip's thread,
    /// since WinForms controls must be changed on the thread that created them.
    /// </summary>
    private void AddNewTabPage(TabPage2 AxWebBrowserPage)
    {

        if (this.fs.InvokeRequired)
        {
            AddTabDelegate d = new AddTabDelegate(AddNewTabPage);
            this.fs.Invoke(d, new object[] { AxWebBrowserPage });
        }
        else
        {
            this.fs.Items.Insert(0, AxWebBrowserPage);
        }


    }

    private void showAdvWebBrowser(string url)
    {
        TabPage2 o = this.fs.SelectedItem as TabPage2;
        EditorControl t = this.GetTabButtons(o);
    }

    /// <summary>
    /// Closes the selected tab but keeps at least two items, one real tab and the placeholder.
    /// After removal, the index steps back when it lands on the last item, so the placeholder is
    /// not selected. For [A, B, +] with B closed, [A, +] remains, index 1 equals Count - 1 and
    /// becomes 0, and A is selected. The closed page is disposed only after another page is
    /// selected.
    /// </summary>
    private void closeCurTab()
    {
        if (this.fs.Items.Count <= 2)
        {
            return;
        }
        TabPage2 tsi = this.fs.SelectedItem as TabPage2;
        int index = -1;
        for (int i = 0; i < this.fs.Items.Count; i++)
        {
            TabPage2 tsi2 = this.fs.Items[i] as TabPage2;
            if (tsi2 == tsi)
            {
                index = i;
                break;

            }
        }

        this.fs.Items.Remove(tsi);

        if (index >= (this.fs.Items.Count - 1))
        {
            index--;
        }


        this.fs.Items[index].Selected = true;

        tsi.Dispose();
    }

    /// <summary>
    /// Moves the selected tab's browser through its history, and does nothing when the tab has no
    /// EditorControl.
    /// </summary>
    private void GoForwardBack(bool next)
    {
        TabPage2 AxWebBrowserPage = fs.SelectedItem as TabPage2;
        EditorControl wb = GetTabButtons(AxWebBrowserPage);
        if (wb == null) return;
        if (next)
        {
            wb.GetSource().GoForward();
        }
        else
        {
            wb.GetSource().GoBack();
        }
    }

    private void GoBack()
    {
        this.GoForwardBack(false);
    }

    private void GoForward()
    {
        this.GoForwardBack(true);
    }

    /// <summary>
    /// Disposes the designer components, then the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: one Fill-docked tab strip covering the whole control.
    /// </summary>
    private void InitializeComponent()
    {
        this.fs = new FarsiLibrary.Win.FATabStrip();
        ((System.ComponentModel.ISupportInitialize)(this.fs)).BeginInit();
        this.SuspendLayout();
        // 
        // fs
        // 
        this.fs.Dock = System.Windows.Forms.DockStyle.Fill;
        this.fs.Font = new System.Drawing.Font("Tahoma", 8.25F);
        this.fs.Location = new System.Drawing.Point(0, 0);
        this.fs.Name = "fs";
        this.fs.Size = new System.Drawing.Size(567, 357);
        this.fs.TabIndex = 1;
        this.fs.Text = "fs";
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.fs);
        this.Name = "AdvWebBrowser";
        this.Size = new System.Drawing.Size(567, 357);
        ((System.ComponentModel.ISupportInitialize)(this.fs)).EndInit();
        this.ResumeLayout(false);

    }

    /// <summary>
    /// Signature AddNewTabPage uses to marshal itself onto the UI thread.
    /// </summary>
    private delegate void AddTabDelegate(TabPage2 p0);
}
