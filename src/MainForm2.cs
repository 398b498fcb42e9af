/*
 * Runs the program's main window. Construction sizes the buttons' font, loads their images, fits
 * the layout to ClientTag.ProductId, checks the local clock against a server time and validates
 * the stored licence. Only with LicenseStatus.Allow does InitializeServices build the history
 * provider, backfill queue, recorders, watchlist feeds, market data client and dashboard,
 * subscribe them to feedDispatcher and finally set isAuthorized. Other components then reach the
 * window through HandleFeedCommand, called directly or queued by StartDataJob, and a switch on
 * EventKind fans each command out to the services. A one-second timer drives the feeds, the
 * licence is rechecked on the thread pool, and every exit path runs through ExitApplication and
 * ShutdownServices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

#pragma warning disable CS1591

sealed internal partial class MainForm2 : Form, IWatchlistHost, ICommandRouter
{
    /// <summary>
    /// These five fields are filled together through the out parameters of
    /// ClientTag.ValidateStoredLicense and CheckLicenseStatus. Those calls also run from Backfill,
    /// WatchlistRefresh and RecheckLicense on other threads. The registration, reports and browser
    /// dialogs read the fields as they stand at the moment of the click.
    /// </summary>
    private string customerName;
    private DateTime expiryDate;
    private string licenseId;
    private string licenseToken;
    /// <summary>
    /// Set only by ValidateStoredLicense and handed out by GetRegistrationInfo through
    /// SetRefreshMinutes.
    /// </summary>
    private int licenseCount;
    /// <summary>
    /// Counts Backfill commands. It is tested before it is incremented, so the licence re-read runs
    /// on the 601st, 1201st and later commands.
    /// </summary>
    private int backfillCounter;
    private MarketDataClient marketDataClient;
    private TickRecorder tickRecorder;
    private HistoryDataProvider historyProvider;
    /// <summary>
    /// Every tick consumer is registered here with a SubscribeWatch command whose ItemBinding names
    /// the consumer and the TickDataKind it takes. WatchlistRefresh, SubscribeWatch and
    /// UnsubscribeWatch commands are forwarded to it.
    /// </summary>
    private ot feedDispatcher;
    private SessionHost sessionHost;
    private TickExporter dataRecorder;
    private RecordWriter recordWriter;
    private FeedHost feedHost;
    private DataFeed dataFeed;
    private FileImportService auxiliaryService;
    private long commandCount;
    /// <summary>
    /// ept counts consecutive failed rechecks in RecheckLicense. One failure shortens the interval
    /// to 6 minutes, a second to 3 minutes, and a third ends the program; a successful recheck
    /// resets the count to 0.
    /// </summary>
    private int ept = 0;
    /// <summary>
    /// Counts authorized commands. Once it passes 60 while the status is Allow, it is reset and a
    /// licence recheck may be queued.
    /// </summary>
    private int callCounter;
    /// <summary>
    /// Null until InitializeServices runs. Backfill_Int commands are handed to it, and
    /// ShutdownServices sends it Shutdown.
    /// </summary>
    private BackfillQueue backfillQueue = null;
    /// <summary>
    /// Holds the DashboardControl that InitializeServices docks into the upper split panel. It
    /// receives BackfillDialog, ContinueAlert, GetTickerList and ConfigChange, and its watchlist is
    /// merged last in CollectWatchlist.
    /// </summary>
    private FormBase dashboard;
    /// <summary>
    /// Name of the NameStore section that AddTickWatch and DeleteTickWatch edit. InitializeServices
    /// takes it from the stored current name, from the first section, or from a newly created
    /// default section.
    /// </summary>
    private string currentWatchlistName;
    private string secondarySetting;
    /// <summary>
    /// Set true only as the last step of InitializeServices, and set false on expiry, log-off or a
    /// failed recheck. While it is false, OnTimerTick does nothing and HandleFeedCommand answers
    /// only GetUIResource.
    /// </summary>
    private bool isAuthorized;
    /// <summary>
    /// Each exchange feed stays null unless its EntryKind bit is in enabledFeatures and the product
    /// is neither a subscription nor a special product. InitializeServices makes it a
    /// WatchlistClient when the matching ClientTag flag is true, and a WatchlistService otherwise.
    /// </summary>
    private IWatchlistHost mcxFeed;
    private IWatchlistHost fnoFeed;
    private IWatchlistHost ncdexFeed;
    private IWatchlistHost currencyFeed;
    private IWatchlistHost equityFeed;
    private IWatchlistHost forexFeed;
    private IWatchlistHost yahooFeed;
    /// <summary>
    /// comboFeed exists only for subscription products with the Combo bit or special products with
    /// the ComboType2 bit. worldFeed is created only together with yahooFeed.
    /// </summary>
    private WatchlistClient comboFeed;
    private WatchlistUpdater worldFeed;
    /// <summary>
    /// Chooses in OnTimerTick how feeds get the Timer command: queued through StartDataJob when
    /// false, called directly through HandleFeedCommand when true.
    /// </summary>
    private bool useSyncTimer;

    /// <summary>
    /// Starts as EntryKind.Invalid and is replaced by the flags the licence calls return. Each
    /// feature is tested as a single bit with a mask.
    /// </summary>
    private EntryKind enabledFeatures = EntryKind.Invalid;
    private System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();
    private LicenseStatus licenseStatus = LicenseStatus.Unknown;
    /// <summary>
    /// A recheck is due once lastLicenseCheck plus recheckIntervalMinutes lies in the past. With
    /// the default 60 minutes, ValidateLicense moves lastLicenseCheck back 30 minutes, so the first
    /// recheck becomes due 30 minutes after start-up.
    /// </summary>
    private DateTime lastLicenseCheck = DateTime.Now;
    private int recheckIntervalMinutes = 60;
    /// <summary>
    /// Taken from a static member of ot. For a licence without the LifeTimePackage bit, a date past
    /// this value turns the licence Expired in ValidateLicense and HandleFeedCommand. A date within
    /// 21 days of it triggers the warning in CheckExpiryNotice.
    /// </summary>
    private DateTime buildExpiry = ot.dxj;
    /// <summary>
    /// Holds the point size FitButtonFont settled on for every button and the interval label.
    /// </summary>
    private float buttonFontSize = 11f;

    /// <summary>
    /// Native kernel32 check used next to Debugger.IsAttached in the constructor, since the latter
    /// reports only managed debuggers.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "IsDebuggerPresent")]
    private static extern bool IsDebuggerPresent();

    /// <summary>
    /// Public user32 entry points for writing and reading a window's long value at a given index.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    public static extern int SetWindowLong(IntPtr hWnd, int index, int newValue);

    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    public static extern int GetWindowLong(IntPtr hWnd, int index);

    /// <summary>
    /// Delegate shapes for Invoke. ObjectPairAction carries AppendConsoleLog's two arguments back
    /// to the window's thread, and VoidAction does the same for the parameterless NotifyDashboard
    /// and ShowYahooRelogin.
    /// </summary>
    private delegate void ObjectAction(object value);
    private delegate void ObjectPairAction(object first, object second);
    private delegate void VoidAction();

    /// <summary>
    /// The order of steps matters. Controls must exist before fonts, images and layout are set, and
    /// the licence must be Allow before services are built. ApplyLayout runs last so that its
    /// product sizes replace the earlier ones.
    /// </summary>
    public MainForm2()
    {
        // Registered first, so that commands the services send while they are built reach it.
        EventRouter.Register(this);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130665877), new object[0]);
        // Each HandleSplashCommand call updates the start-up splash with a looked-up stage text.
        EventRouter.HandleSplashCommand(StringTable.LookupString(130665870));
        this.InitializeComponent();

        // Replaces the designer's 1000-pixel width limits with 860. ApplyVersionLayout, the busy
        // check below and ApplyLayout may change them again.
        this.MinimumSize = new System.Drawing.Size(860, 450);
        this.MaximumSize = new System.Drawing.Size(860, 1600);
        // Must run while btnFontSample still has its designer size, and before LoadButtonImages
        // may replace button texts with images.
        this.buttonFontSize = this.FitButtonFont();
        this.LoadButtonImages();
        this.ApplyVersionLayout();
        // With a managed or native debugger attached, construction throws unless the command line
        // ends with a particular looked-up string, so the window is never built.
        if (Debugger.IsAttached || IsDebuggerPresent())
        {
            string cl = null;
            cl = Environment.CommandLine;
            if (!cl.EndsWith(StringTable.LookupString(130665915)))
            {
                throw new Exception(StringTable.LookupString(130665840));
            }
        }
        // Created before the licence check and regardless of its outcome. ShutdownServices, and
        // later ConfigChange and AutoImport commands, can therefore rely on it.
        this.auxiliaryService = new FileImportService();
        // Runs on a pool thread alongside the rest of construction. The enabledFeatures it tests
        // may therefore still be the initial Invalid value, or may already be the value
        // ValidateLicense writes.
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.CheckExpiryNotice), null);

        // Builds allowed offline take their title from the product name and their icon from
        // imageList1 through ClientTag. When no icon is returned, the designer icon is kept.
        if (ClientTag.IsOfflineAllowed)
        {
            System.Drawing.Icon icon = ClientTag.GetIconFromImageList(this.imageList1);
            if (icon != null)
            {
                this.Icon = icon;
            }
            this.Text = ClientTag.GetProductName();
        }

        // ValidateLicense runs only when a server time was obtained. If both time queries fail,
        // licenseStatus stays Unknown, no licence message is shown and InitializeServices is
        // skipped.
        if (this.CheckSystemClock() == true)
        {
            this.ValidateLicense();
        }

        this.SizeChanged += OnFormSizeChanged;
        this.LocationChanged += OnFormLocationChanged;
        this.FormClosing += OnFormClosing;
        // Restores only the saved position, and only when the saved rectangle has positive width
        // and height; the size comes from the layout code.
        System.Drawing.Rectangle rc = AccountProvider.GetWindowBounds();
        if (rc.Width > 0 && rc.Height > 0)
        {
            this.Location = new System.Drawing.Point(rc.X, rc.Y);
        }

        // One-second ticks; OnTimerTick returns at once until InitializeServices has set
        // isAuthorized.
        this.refreshTimer.Interval = 1000;
        this.refreshTimer.Tick += OnTimerTick;
        this.refreshTimer.Start();

        EventRouter.HandleSplashCommand(StringTable.LookupString(130665761));
        // Services, the dashboard and all subscriptions exist only with an Allow status. Otherwise
        // the window stays up with its licence buttons disabled, and every command except
        // GetUIResource answers null.
        if (this.licenseStatus == LicenseStatus.Allow)
        {
            this.InitializeServices(null);
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130666181), new object[0]);
        EventRouter.HandleSplashCommand(StringTable.LookupString(130666235));
        // Selects the first interval in the designer's list, so OnBackfillClick starts with text
        // to parse.
        this.cboInterval.SelectedIndex = 0;
        // Widens the form limits and the current size by 80 pixels to make room for the extra
        // button, for instance from 860 to 940.
        if (AccountProvider.IsNotBusy())
        {
            this.btnDroidTrader.Visible = true;
            this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width + 80, this.MaximumSize.Height);
            this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width + 80, this.MinimumSize.Height);
            this.Size = new System.Drawing.Size(this.Size.Width + 80, this.Size.Height);
        }
        else
        {
            this.btnDroidTrader.Visible = false;
        }
        // For subscription and special products ApplyLayout sets fixed widths, which replace the
        // 80-pixel widening just applied.
        this.ApplyLayout();
    }

    /// <summary>
    /// Hands a settings change to the dashboard on the window's thread, since its panels rebuild
    /// their controls.
    /// </summary>
    private void NotifyDashboard()
    {
        // Calls from pool threads re-enter through Invoke, which waits until the window's thread
        // has run the notification.
        if (this.InvokeRequired)
        {
            this.Invoke(new VoidAction(this.NotifyDashboard));
            return;
        }
        // The dashboard exists here because ConfigChange is only dispatched after
        // InitializeServices has set isAuthorized.
        this.dashboard.HandleFeedCommand(EventKind.ConfigChange, -1, this, null);
    }

    /// <summary>
    /// Shows the relogin settings page modally on the window's thread. DoYahooLogin commands
    /// arriving from any thread land here.
    /// </summary>
    private void ShowYahooRelogin()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new VoidAction(this.ShowYahooRelogin));
            return;
        }
        SettingsForm3 frm = new SettingsForm3(SettingsPage.YahooRelogin);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnBackfillClick(object sender, EventArgs e)
    {
        // The interval comes from the combo box text, so a typed value is accepted as well as a
        // listed one.
        string tckr = this.cboInterval.Text;
        bool logf = false;
        if (string.IsNullOrEmpty(tckr))
        {
            MessageBox.Show(StringTable.LookupString(130666014));
            return;
        }
        int iv = -1;
        // A positive whole number is used as the interval. Any other text is accepted only when it
        // starts with the text of the last list entry; that sets logf and leaves iv at 0 from the
        // failed TryParse. For example, "15" gives iv 15, while the last entry gives iv 0 with
        // logf true.
        if (!int.TryParse(tckr, out iv) || iv <= 0)
        {
            if (tckr.StartsWith(StringTable.LookupString(130622003)))
            {
                logf = true;
            }
            else
            {
                MessageBox.Show(StringTable.LookupString(130666047));
                return;
            }
        }

        // Trial licences cap the interval at 5 after a message: 15 becomes 5, while 3 or the last
        // entry's 0 pass unchanged.
        if ((this.enabledFeatures & EntryKind.Trial) == EntryKind.Trial)
        {
            if (iv > 5)
            {
                MessageBox.Show(StringTable.LookupString(130666445), StringTable.LookupString(130644106));
                iv = 5;
            }
        }

        EventRouter.CallMainForm(EventKind.StatusBarUpdate, -1, null, StringTable.LookupString(130666373));
        // With a non-empty ticker list and a numeric interval, each ticker gets its own
        // synchronous Backfill_Int command carrying {ticker, 60u, null}, with the interval as
        // index. In every other case, including the last-entry choice, BackfillDialog is sent
        // without waiting for it.
        List<ItemKey> tickers = (List<ItemKey>)EventRouter.CallMainForm(EventKind.GetTickerList, -1, this, false);
        if (tickers != null && tickers.Count > 0 && logf == false)
        {
            foreach (var tkr in tickers)
            {
                object[] rvalue = new object[3];
                rvalue[0] = tkr;
                rvalue[1] = 60u;
                rvalue[2] = null;
                EventRouter.CallMainForm(EventKind.Backfill_Int, iv, this, rvalue);
            }
        }
        else
        {
            EventRouter.BeginCallMainForm(null, null, EventKind.BackfillDialog, iv, this, null);
        }
    }

    private void OnEquityClick(object sender, EventArgs e)
    {
        // Combo takes precedence over ComboType2. Either bit opens the symbol picker for that kind
        // and, after OK, tells comboFeed its configuration changed. Without either bit the equity
        // settings page opens instead.
        if ((this.enabledFeatures & EntryKind.Combo) == EntryKind.Combo)
        {
            SymbolPickerForm2 frm = new SymbolPickerForm2(null, EntryKind.Combo);
            frm.StartPosition = FormStartPosition.CenterParent;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.comboFeed.HandleFeedCommand(EventKind.ConfigChange, -1, this, null);
            }
        }
        else if ((this.enabledFeatures & EntryKind.ComboType2) == EntryKind.ComboType2)
        {
            SymbolPickerForm2 frm = new SymbolPickerForm2(null, EntryKind.ComboType2);
            frm.StartPosition = FormStartPosition.CenterParent;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.comboFeed.HandleFeedCommand(EventKind.ConfigChange, -1, this, null);
            }
        }
        else
        {
            SettingsForm3 frm = new SettingsForm3(SettingsPage.Equity);
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog();
        }
    }

    /// <summary>
    /// This handler and the click handlers below each open SettingsForm3 modally on one fixed page,
    /// centred on this window, and wait for it to close.
    /// </summary>
    private void OnForexClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.FX);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnWorldMarketClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.WO);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnMcxDirectClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.MCXDirect);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnFnoDirectClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.FnODirect);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnNcdexDirectClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.NCDEXDirect);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnCurrencyDerivativesClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.CurDerDirect);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnAmibrokerTickDbClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.ChartingSWAmibrokerTickDB);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnDroidTraderClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.ChartingSWDroidTrader);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnZenranixClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.ChartingSWZenranix);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnMetaTraderClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.ChartingSWMetaTrader);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnNinjaTraderClick(object sender, EventArgs e)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.ChartingSWNinjaTrader);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    private void OnSymbolMappingClick(object sender, EventArgs e)
    {
        this.ShowSymbolMapping(null);
    }

    /// <summary>
    /// sender reaches the dialog unchanged: null from the button, or the data object of a
    /// SymbolMapping command.
    /// </summary>
    private void ShowSymbolMapping(object sender)
    {
        SettingsForm3 frm = new SettingsForm3(SettingsPage.SymbolMappingSetting, sender);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    /// <summary>
    /// Packs the licence values into a QuoteSettings through its setters and shows them modally.
    /// The mapping is the same one GetRegistrationInfo uses, but without licenseCount.
    /// </summary>
    private void OnRegistrationClick(object sender, EventArgs e)
    {
        QuoteSettings et = new QuoteSettings();
        et.SetTicker(this.licenseId);
        et.SetProvider(this.enabledFeatures);
        et.SetMarket(this.licenseToken);
        et.SetCurrency(this.customerName);
        et.SetLastUpdated(this.expiryDate);
        et.SetEnabled(this.licenseStatus == LicenseStatus.Allow);

        RegistrationForm frm = new RegistrationForm(et);
        frm.StartPosition = FormStartPosition.CenterParent;
        frm.ShowDialog();
    }

    /// <summary>
    /// Opens a new, non-modal MainForm on each click.
    /// </summary>
    private void OnHistoryClick(object sender, EventArgs e)
    {
        MainForm frm = new MainForm();
        frm.Show();
    }

    private void OnWebLinkClick(object sender, EventArgs e)
    {
        // Section one supplies the URL; section two is read and its value dropped. Product 83
        // shows the page in UrlBrowserForm, and other products hand it to Process.Start, ignoring
        // any exception. An empty URL instead disables the button for the rest of the session.
        PageInfo ab = ResourceLookup.ReadSectionOne();
        ResourceLookup.ReadSectionTwo();
        if (ClientTag.ProductId == 83)
        {
            if (string.IsNullOrEmpty(ab.Url))
            {
                this.btnWebLink.Enabled = false;
                return;
            }
            UrlBrowserForm frmmm = new UrlBrowserForm(ab.Url);
            frmmm.Show();
            return;
        }
        if (!string.IsNullOrEmpty(ab.Url))
        {
            try
            {
                Process.Start(ab.Url);
            }
            catch
            {
            }
        }
        else
        {
            this.btnWebLink.Enabled = false;
        }
    }

    private void OnReportsClick(object sender, EventArgs e)
    {
        // Each listed product id gets ReportViewForm, and unlisted ids get DetailsForm. Every form
        // receives the licence id, customer name and feature flags.
        if (ClientTag.ProductId == 83)
        {
            ReportViewForm frm = new ReportViewForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
        else if (ClientTag.ProductId == 6)
        {
            ReportViewForm frm = new ReportViewForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
        else if (ClientTag.ProductId == 52)
        {
            ReportViewForm frm = new ReportViewForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
        else if (ClientTag.ProductId == 65)
        {
            ReportViewForm frm = new ReportViewForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
        else if (ClientTag.ProductId == 66)
        {
            ReportViewForm frm = new ReportViewForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
        else
        {
            DetailsForm frm = new DetailsForm(this.licenseId, this.customerName, this.enabledFeatures);
            frm.ShowDialog();
        }
    }

    private void OnInfoClick(object sender, EventArgs e)
    {
        // An empty URL from section four disables the button; otherwise the page opens in a
        // non-modal InfoWindow.
        PageInfo ab = ResourceLookup.ReadSectionFour();
        if (string.IsNullOrEmpty(ab.Url))
        {
            this.btnInfo.Enabled = false;
            return;
        }
        else
        {
            InfoWindow frm = new InfoWindow(ab.Url);
            frm.Show();
        }
    }

    private void OnBrowserClick(object sender, EventArgs e)
    {
        // Products 6, 52, 65 and 66 get BrowserForm with the feature flags. All other products get
        // RequestForm, which receives EntryKind.Invalid in place of the flags.
        string url = ResourceLookup.ReadSectionSix().Url;
        if (ClientTag.ProductId == 6 || ClientTag.ProductId == 52 || ClientTag.ProductId == 65 || ClientTag.ProductId == 66)
        {
            BrowserForm frm = new BrowserForm(this.licenseId, this.customerName, this.enabledFeatures, url);
            frm.ShowDialog();
        }
        else
        {
            RequestForm frm = new RequestForm(this.licenseId, this.customerName, EntryKind.Invalid, url);
            frm.ShowDialog();
        }
    }

    private float FitButtonFont()
    {
        // Finds the largest bold size at which the sample button's text fits its designer width,
        // stepping down from 11 pt by 0.1 pt. The width is first set to 10 and passed as the
        // proposed size to GetPreferredSize. If the text wants 90 px at 11 pt, the loop keeps
        // stepping until the preferred width is 76 px or less.
        System.Drawing.Size sz1 = this.btnFontSample.Size;
        this.btnFontSample.Size = new System.Drawing.Size(10, this.btnFontSample.Height);
        float fnt = 11.00f;
        System.Drawing.Size sz2;
        while (true)
        {
            this.btnFontSample.Font = new System.Drawing.Font(StringTable.LookupString(130625288), fnt, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
            sz2 = this.btnFontSample.GetPreferredSize(this.btnFontSample.Size);
            if (sz2.Width <= sz1.Width)
            {
                break;
            }
            fnt -= 0.1f;
        }
        this.btnFontSample.Font = new System.Drawing.Font(StringTable.LookupString(130625288), fnt, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);

        // Restores the sample's size, then applies the size found to all 20 buttons and the
        // interval label so they share one font.
        this.btnFontSample.Size = sz1;

        foreach (Button btn in new[]{this.btnEquity, this.btnFnoDirect, this.btnWorldMarket, this.btnMcxDirect, this.btnNcdexDirect,
            this.btnCurrencyDirect, this.btnForex, this.btnAmibrokerTickDb, this.btnZenranix, this.btnMetaTrader, this.btnNinjaTrader, this.btnDroidTrader, this.btnBackfill,
            this.btnRegistration, this.btnSymbolMapping, this.btnHistoryDb, this.btnWebLink, this.btnReports, this.btnInfo, this.btnTrading})
        {
            btn.Font = new System.Drawing.Font(StringTable.LookupString(130625288), fnt, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        }
        this.lblInterval.Font = new System.Drawing.Font(StringTable.LookupString(130625288), fnt, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);

        // The sample serves only for measuring and is hidden afterwards.
        this.btnFontSample.Visible = false;
        return fnt;
    }

    private void LoadButtonImages()
    {
        // The image folder lies under the install directory.
        string pluginFolder = IntegrityChecker.GetInstallDirectory();
        pluginFolder = Path.Combine(pluginFolder, StringTable.LookupString(130617322));

        Button[] blst = new Button[] { this.btnEquity, this.btnFnoDirect, this.btnWorldMarket, this.btnMcxDirect, this.btnNcdexDirect,
            this.btnCurrencyDirect, this.btnForex, this.btnAmibrokerTickDb, this.btnZenranix, this.btnMetaTrader, this.btnNinjaTrader, this.btnDroidTrader,
            this.btnBackfill, this.btnRegistration, this.btnSymbolMapping, this.btnHistoryDb, this.btnWebLink, this.btnReports,
            this.btnInfo, this.btnTrading};
        string[] suff = new string[] { StringTable.LookupString(130666413), StringTable.LookupString(130666327), StringTable.LookupString(130666329) };
        // Text and Tag of btnEquity are replaced for product 66 and for the listed product group.
        // This happens before the folder check, so the renames apply even when no image folder
        // exists, and the Tag set here also names the image file below.
        if (ClientTag.ProductId == 66)
        {
            this.btnEquity.Tag = StringTable.LookupString(130666307);
            this.btnEquity.Text = StringTable.LookupString(130666307);
        }
        if (ClientTag.ProductId == 68 || ClientTag.ProductId == 69 || ClientTag.ProductId == 70 || ClientTag.ProductId == 71 ||
            ClientTag.ProductId == 72 || ClientTag.ProductId == 73 || ClientTag.ProductId == 74 || ClientTag.ProductId == 76 ||
            ClientTag.ProductId == 77 || ClientTag.ProductId == 79 || ClientTag.ProductId == 80 || ClientTag.ProductId == 81 ||
            ClientTag.ProductId == 82 || ClientTag.ProductId == 84)
        {
            this.btnEquity.Tag = StringTable.LookupString(130666362);
            this.btnEquity.Text = StringTable.LookupString(130666362);
        }
        if (!Directory.Exists(pluginFolder))
        {
            return;
        }
        foreach (Button btn in blst)
        {
            // Images are loaded only for products 66 and 52; every other product keeps text
            // buttons. Each button runs in its own try, so a failure is logged and the loop moves
            // on to the next button.
            if (ClientTag.ProductId == 66 || ClientTag.ProductId == 52)
            {
                try
                {
                    // The file base name is the button's Tag with two looked-up substrings
                    // removed. The three suffixes are tried in order after a separator, and the
                    // first existing file wins.
                    string nm = btn.Tag.ToString();
                    nm = nm.Replace(StringTable.LookupString(130638743), string.Empty);
                    nm = nm.Replace(StringTable.LookupString(130631139), string.Empty);
                    var fl = Path.Combine(pluginFolder, nm);
                    string fl1 = null;
                    foreach (var s in suff)
                    {
                        if (File.Exists(fl + StringTable.LookupString(130643085) + s))
                        {
                            fl1 = fl + StringTable.LookupString(130643085) + s;
                            break;
                        }
                    }
                    // File.Exists returns false for null, so a button with no matching file
                    // reaches the download branch.
                    if (!File.Exists(fl1))
                    {
                        bool dl = true;
                        // Of this list only product 66 can reach here, since the outer check
                        // admits only 66 and 52. For it, the six exchange-related buttons listed
                        // next are never downloaded.
                        if (ClientTag.ProductId == 66 || ClientTag.ProductId == 68 || ClientTag.ProductId == 69 || ClientTag.ProductId == 70 ||
                            ClientTag.ProductId == 71 || ClientTag.ProductId == 72 || ClientTag.ProductId == 73 || ClientTag.ProductId == 74 ||
                            ClientTag.ProductId == 76 || ClientTag.ProductId == 77 || ClientTag.ProductId == 79 || ClientTag.ProductId == 80 ||
                            ClientTag.ProductId == 81 || ClientTag.ProductId == 82 || ClientTag.ProductId == 84)
                        {
                            if (btn == this.btnFnoDirect ||
                                btn == this.btnMcxDirect ||
                                btn == this.btnCurrencyDirect ||
                                btn == this.btnNcdexDirect ||
                                btn == this.btnWorldMarket ||
                                btn == this.btnDroidTrader)
                            {
                                dl = false;
                            }
                        }
                        // Downloads happen only when section three supplies a base URL. The file
                        // is saved under the base name plus one fixed suffix, and a failed
                        // download has its partial file deleted.
                        PageInfo sfp = ResourceLookup.ReadSectionThree();
                        if (!string.IsNullOrEmpty(sfp.Url))
                        {
                            if (dl)
                            {
                                string url = btn.Tag.ToString();
                                url = url.Replace(StringTable.LookupString(130638743), string.Empty);
                                url = url.Replace(StringTable.LookupString(130631139), string.Empty);
                                var url1 = sfp.Url + StringTable.LookupString(130615946) + url + StringTable.LookupString(130647293);
                                fl1 = fl + StringTable.LookupString(130647293);
                                if (WebDownloader.DownloadFile(url1, fl1, 3) == false)
                                {
                                    try
                                    {
                                        File.Delete(fl1);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                    // A button that still has no file after the lookup and the download keeps its
                    // text and gets no tooltip.
                    if (string.IsNullOrEmpty(fl1) || !File.Exists(fl1))
                    {
                        continue;
                    }
                    // The image is stretched to 48 by 48. The button text moves into a tooltip
                    // after one substring is replaced, and the visible text is cleared.
                    System.Drawing.Image img = System.Drawing.Image.FromFile(fl1);
                    img = ResizeImage(img, new System.Drawing.Size(48, 48));
                    btn.Image = img;

                    ToolTip toolTip = new ToolTip();
                    toolTip.SetToolTip(btn, btn.Text.Replace(StringTable.LookupString(130666344), StringTable.LookupString(130631139)));
                    btn.Text = string.Empty;
                }
                catch (Exception ex) { Logger.LogException(ex); }
            }
        }
    }

    /// <summary>
    /// Shrinks each dimension by twice the margin, but only when it is larger than that, then draws
    /// the image at the result. For 48 by 48 with margin 4 the bitmap is 40 by 40; with margin 30
    /// nothing is subtracted and it stays 48 by 48.
    /// </summary>
    public static System.Drawing.Image ScaleImage(System.Drawing.Image image, System.Drawing.Size size, int margin)
    {
        if (size.Width > (margin * 2))
        {
            size.Width = size.Width - (2 * margin);
        }
        if (size.Height > (margin * 2))
        {
            size.Height = size.Height - (2 * margin);
        }
        return new System.Drawing.Bitmap(image, size);
    }

    /// <summary>
    /// Returns a new bitmap of the image stretched to the given size; the source image is not
    /// altered.
    /// </summary>
    public static System.Drawing.Image ResizeImage(System.Drawing.Image image, System.Drawing.Size size)
    {
        System.Drawing.Bitmap b = new System.Drawing.Bitmap(image, size);
        return b;
    }

    private void ApplyLayout()
    {
        // ApplyComboLayout runs before ApplySubscriptionLayout. For a special product that is also
        // in the combo list, the later method's 774-pixel size and top row therefore replace the
        // combo positions. ApplyProductLayout acts only on legacy products.
        this.ApplyComboLayout();
        this.ApplySubscriptionLayout();
        this.ApplyProductLayout();
    }

    private void ApplyProductLayout()
    {
        // Only legacy products are rearranged, and only ids 6, 52 and 66 have a layout here; other
        // ids keep the positions set so far.
        if (!ClientTag.IsLegacyProduct())
        {
            return;
        }

        switch (ClientTag.ProductId)
        {
            case 6:
                {
                    // Product 6: btnTrading takes btnReports' place, and btnReports moves right by
                    // the gap between it and btnWebLink. With the designer positions, 590 + 590 -
                    // 500 = 680, so Trading sits at 590 and Reports at 680. btnInfo, at 679, is
                    // hidden for this product by ApplyVersionLayout.
                    this.btnTrading.Location = new System.Drawing.Point(this.btnReports.Location.X, this.btnReports.Location.Y);
                    var pt = this.btnReports.Location;
                    int x1 = pt.X + this.btnReports.Location.X - this.btnWebLink.Location.X;
                    int y1 = this.btnReports.Location.Y;
                    this.btnReports.Location = new System.Drawing.Point(x1, y1);
                    this.btnReports.Text = StringTable.LookupString(130671493);
                    this.btnTrading.Visible = true;
                    break;
                }
            case 52:
                {
                    // Product 52: eight 75-pixel buttons on a 78-pixel pitch from x = 130. This
                    // gives Backfill 130, Registration 208, Symbol Mapping 286, History 364, Web
                    // Link 442, Trading 520, Reports 598 and Info 676.
                    int w1 = 75;
                    int h1 = 48;
                    int x11 = 130;
                    int y11 = 3;
                    int incr1 = 78;
                    this.cboInterval.Location = new System.Drawing.Point(71, 15);

                    this.btnBackfill.Size = new System.Drawing.Size(w1, h1);
                    this.btnBackfill.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnRegistration.Size = new System.Drawing.Size(w1, h1);
                    this.btnRegistration.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnSymbolMapping.Size = new System.Drawing.Size(w1, h1);
                    this.btnSymbolMapping.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnHistoryDb.Size = new System.Drawing.Size(w1, h1);
                    this.btnHistoryDb.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnWebLink.Size = new System.Drawing.Size(w1, h1);
                    this.btnWebLink.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnTrading.Size = new System.Drawing.Size(w1, h1);
                    this.btnTrading.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnReports.Size = new System.Drawing.Size(w1, h1);
                    this.btnReports.Location = new System.Drawing.Point(x11, y11);
                    x11 += incr1;

                    this.btnInfo.Size = new System.Drawing.Size(w1, h1);
                    this.btnInfo.Location = new System.Drawing.Point(x11, y11);

                    this.btnTrading.Visible = true;
                    break;
                }
            case 66:
                {
                    // Product 66: the pitch equals the 73-pixel width, so the buttons touch. This
                    // gives Backfill 128, Registration 201, Symbol Mapping 274, Web Link 347, Info
                    // 420 and Trading 493, while History and Reports keep their places.
                    int wd = 73;
                    int h1 = 48;
                    int x11 = 128;
                    int y11 = 3;
                    this.cboInterval.Location = new System.Drawing.Point(71, 15);

                    this.btnBackfill.Size = new System.Drawing.Size(wd, h1);
                    this.btnBackfill.Location = new System.Drawing.Point(x11, y11);
                    x11 += wd;

                    this.btnRegistration.Size = new System.Drawing.Size(wd, h1);
                    this.btnRegistration.Location = new System.Drawing.Point(x11, y11);
                    x11 += wd;

                    this.btnSymbolMapping.Size = new System.Drawing.Size(wd, h1);
                    this.btnSymbolMapping.Location = new System.Drawing.Point(x11, y11);
                    x11 += wd;

                    this.btnWebLink.Size = new System.Drawing.Size(wd, h1);
                    this.btnWebLink.Location = new System.Drawing.Point(x11, y11);
                    x11 += wd;

                    this.btnInfo.Size = new System.Drawing.Size(wd, h1);
                    this.btnInfo.Location = new System.Drawing.Point(x11, y11);
                    x11 += wd;

                    this.btnTrading.Size = new System.Drawing.Size(wd, h1);
                    this.btnTrading.Location = new System.Drawing.Point(x11, y11);

                    this.btnTrading.Visible = true;
                    break;
                }
            default:
                break;
        }
    }

    private void ApplyComboLayout()
    {
        // Acts only when both conditions hold: the product is a subscription or special product,
        // and its id is in the list below.
        if (!ClientTag.IsSubscriptionProduct() && !ClientTag.IsSpecialProduct())
        {
            return;
        }
        if (ClientTag.ProductId != 66 && ClientTag.ProductId != 68 && ClientTag.ProductId != 69 && ClientTag.ProductId != 70 &&
            ClientTag.ProductId != 71 && ClientTag.ProductId != 72 && ClientTag.ProductId != 73 && ClientTag.ProductId != 74 &&
            ClientTag.ProductId != 76 && ClientTag.ProductId != 77 && ClientTag.ProductId != 79 && ClientTag.ProductId != 80 &&
            ClientTag.ProductId != 81 && ClientTag.ProductId != 82 && ClientTag.ProductId != 84)
        {
            return;
        }

        // The form is fixed at 584 pixels wide. btnEquity is enabled only with Allow and one of
        // the two combo bits, and disabled without Allow; with Allow but neither bit, it keeps the
        // state ValidateLicense gave it.
        Size = new System.Drawing.Size(584, 483);
        this.MinimumSize = new System.Drawing.Size(584, 450);
        this.MaximumSize = new System.Drawing.Size(584, 1600);
        if (this.licenseStatus == LicenseStatus.Allow)
        {
            if ((this.enabledFeatures & EntryKind.Combo) == EntryKind.Combo || (this.enabledFeatures & EntryKind.ComboType2) == EntryKind.ComboType2)
            {
                this.btnEquity.Enabled = true;
            }
        }
        else
        {
            this.btnEquity.Enabled = false;
        }

        this.btnFnoDirect.Visible = false;
        this.btnMcxDirect.Visible = false;
        this.btnNcdexDirect.Visible = false;
        this.btnCurrencyDirect.Visible = false;
        this.btnDroidTrader.Visible = false;
        this.btnForex.Visible = false;
        this.btnWorldMarket.Visible = false;

        // Once the two buttons move into the top panel, their locations below are relative to
        // pnlTop.
        this.pnlBottom1.Controls.Remove(this.btnHistoryDb);
        this.pnlBottom1.Controls.Remove(this.btnReports);
        this.pnlTop.Controls.Add(this.btnHistoryDb);
        this.pnlTop.Controls.Add(this.btnReports);

        this.btnHistoryDb.Location = new System.Drawing.Point(81, 3);
        this.btnReports.Location = new System.Drawing.Point(161, 3);
        this.lblSeparator.Location = new System.Drawing.Point(241, 5);
        this.btnAmibrokerTickDb.Location = new System.Drawing.Point(244, 3);
        this.btnZenranix.Location = new System.Drawing.Point(324, 3);
        this.btnMetaTrader.Location = new System.Drawing.Point(404, 3);
        this.btnNinjaTrader.Location = new System.Drawing.Point(484, 3);
        // The remaining bottom-row buttons sit on a pitch of about 85 pixels from x = 142: 142,
        // 228, 313, 398 and 483.
        this.btnBackfill.Location = new System.Drawing.Point(142, 3);
        this.btnRegistration.Location = new System.Drawing.Point(228, 3);
        this.btnSymbolMapping.Location = new System.Drawing.Point(313, 3);
        this.btnWebLink.Location = new System.Drawing.Point(398, 3);
        this.btnInfo.Location = new System.Drawing.Point(483, 3);

        if (ClientTag.ProductId == 84)
        {
            // Product 84 moves the interval controls and the remaining bottom buttons into the top
            // row and hides the bottom row, leaving pnlBottom2 to fill the lower area.
            this.pnlBottom1.Controls.Remove(this.cboInterval);
            this.pnlBottom1.Controls.Remove(this.btnBackfill);
            this.pnlBottom1.Controls.Remove(this.btnRegistration);
            this.pnlBottom1.Controls.Remove(this.btnSymbolMapping);
            this.pnlBottom1.Controls.Remove(this.lblInterval);
            this.pnlBottom1.Controls.Remove(this.btnWebLink);
            this.pnlBottom1.Visible = false;
            this.btnAmibrokerTickDb.Visible = false;
            this.btnMetaTrader.Visible = false;
            this.btnNinjaTrader.Visible = false;
            this.lblSeparator.Visible = false;
            this.btnDroidTrader.Visible = false;
            this.btnWebLink.Visible = false;

            this.pnlTop.Controls.Add(this.cboInterval);
            this.pnlTop.Controls.Add(this.btnBackfill);
            this.pnlTop.Controls.Add(this.btnRegistration);
            this.pnlTop.Controls.Add(this.btnSymbolMapping);
            this.pnlTop.Controls.Add(this.lblInterval);

            Button[] row = new Button[] { this.btnEquity, this.btnHistoryDb, this.btnReports, this.btnRegistration,
                this.btnSymbolMapping, this.btnZenranix, this.btnBackfill };
            // Product 84: one top row with 80 px buttons on an 82 px pitch, starting at x = 1.
            // Equity 1, History 83, Reports 165, Registration 247, Symbol Mapping 329, Zenranix
            // 411, Backfill 493. The interval box goes at 1 + 7 * 82 = 575 and its label at 575 +
            // 60 + 3 = 638, which fits the 690 px form.
            for (int i = 0; i < row.Length; i++)
            {
                row[i].Size = new System.Drawing.Size(80, 48);
                row[i].Location = new System.Drawing.Point(1 + i * 82, 3);
            }

            this.cboInterval.Size = new System.Drawing.Size(60, 24);
            this.cboInterval.Location = new System.Drawing.Point(1 + row.Length * 82, 14);
            this.lblInterval.Location = new System.Drawing.Point(this.cboInterval.Location.X + this.cboInterval.Size.Width + 3, 20);
            this.lblInterval.Text = StringTable.LookupString(130666259);
            Size = new System.Drawing.Size(690, 483);
            this.MinimumSize = new System.Drawing.Size(690, 450);
            this.MaximumSize = new System.Drawing.Size(690, 1600);
        }
    }

    private void ApplySubscriptionLayout()
    {
        // Special products get one top row of eight 80-pixel buttons on an 82-pixel pitch from x =
        // 1, so the eighth button, Backfill, lands at 575. The interval box then starts at 1 + 8 *
        // 82 = 657 and its label at 657 + 60 + 3 = 720, inside the 774-pixel form.
        if (!ClientTag.IsSpecialProduct())
        {
            return;
        }

        Size = new System.Drawing.Size(774, 483);
        this.MinimumSize = new System.Drawing.Size(774, 450);
        this.MaximumSize = new System.Drawing.Size(774, 1600);

        // btnEquity follows the same enable rule as in ApplyComboLayout.
        if (this.licenseStatus == LicenseStatus.Allow)
        {
            if ((this.enabledFeatures & EntryKind.Combo) == EntryKind.Combo || (this.enabledFeatures & EntryKind.ComboType2) == EntryKind.ComboType2)
            {
                this.btnEquity.Enabled = true;
            }
        }
        else
        {
            this.btnEquity.Enabled = false;
        }

        this.btnEquity.Text = StringTable.LookupString(130666244);

        // Every exchange button, the four charting-page buttons and the separator are hidden. The
        // bottom panel's controls then move to the top row, and the bottom panel is hidden.
        this.btnFnoDirect.Visible = false;
        this.btnMcxDirect.Visible = false;
        this.btnNcdexDirect.Visible = false;
        this.btnCurrencyDirect.Visible = false;
        this.btnForex.Visible = false;
        this.btnWorldMarket.Visible = false;

        this.btnDroidTrader.Visible = false;
        this.btnMetaTrader.Visible = false;
        this.btnZenranix.Visible = false;
        this.btnNinjaTrader.Visible = false;
        this.lblSeparator.Visible = false;

        this.pnlBottom1.Controls.Remove(this.btnHistoryDb);
        this.pnlBottom1.Controls.Remove(this.btnReports);
        this.pnlBottom1.Controls.Remove(this.btnRegistration);
        this.pnlBottom1.Controls.Remove(this.btnSymbolMapping);
        this.pnlBottom1.Controls.Remove(this.btnBackfill);
        this.pnlBottom1.Controls.Remove(this.lblInterval);
        this.pnlBottom1.Controls.Remove(this.cboInterval);
        this.pnlBottom1.Controls.Remove(this.btnWebLink);
        this.pnlBottom1.Visible = false;

        this.pnlTop.Controls.Add(this.btnHistoryDb);
        this.pnlTop.Controls.Add(this.btnReports);
        this.pnlTop.Controls.Add(this.btnRegistration);
        this.pnlTop.Controls.Add(this.btnSymbolMapping);
        this.pnlTop.Controls.Add(this.btnBackfill);
        this.pnlTop.Controls.Add(this.lblInterval);
        this.pnlTop.Controls.Add(this.cboInterval);
        this.pnlTop.Controls.Add(this.btnWebLink);

        Button[] row = new Button[] { this.btnEquity, this.btnHistoryDb, this.btnAmibrokerTickDb, this.btnReports,
            this.btnRegistration, this.btnSymbolMapping, this.btnWebLink, this.btnBackfill };
        for (int i = 0; i < row.Length; i++)
        {
            row[i].Size = new System.Drawing.Size(80, 48);
            row[i].Location = new System.Drawing.Point(1 + i * 82, 3);
        }

        this.cboInterval.Size = new System.Drawing.Size(60, 24);
        this.cboInterval.Location = new System.Drawing.Point(1 + row.Length * 82, 14);
        this.lblInterval.Location = new System.Drawing.Point(this.cboInterval.Location.X + this.cboInterval.Size.Width + 3, 20);
        this.lblInterval.Text = StringTable.LookupString(130666259);
    }

    private void ApplyVersionLayout()
    {
        // Product 9 hides the history button.
        if (ClientTag.ProductId == 9)
        {
            this.btnHistoryDb.Visible = false;
        }
        // Product 65 hides three buttons and sets the size to 700 by 520, but the 754-pixel
        // minimum set next raises the width to 754.
        if (ClientTag.ProductId == 65)
        {
            this.btnNinjaTrader.Visible = false;
            this.btnMetaTrader.Visible = false;
            this.btnDroidTrader.Visible = false;
            Size = new System.Drawing.Size(700, 520);
            this.MinimumSize = new System.Drawing.Size(754, 450);
            this.MaximumSize = new System.Drawing.Size(754, 1600);

            // Bottom buttons are placed from btnBackfill's position, using its width plus a
            // 6-pixel gap. From the designer's x = 140 and width 80 the pitch is 86: Backfill 140,
            // Registration 226, Symbol Mapping 312, History 398, Web Link 484, Trading 570 and
            // Reports 656.
            int x1 = this.btnBackfill.Location.X;
            int y1 = this.btnBackfill.Location.Y;
            int w1 = this.btnBackfill.Width;
            int dist = 6;

            Button[] row = new Button[] { this.btnBackfill, this.btnRegistration, this.btnSymbolMapping, this.btnHistoryDb, this.btnWebLink, this.btnTrading, this.btnReports };
            this.cboInterval.Location = new System.Drawing.Point(this.cboInterval.Location.X - 2, this.cboInterval.Location.Y);
            foreach (var ctl in row)
            {
                ctl.Location = new System.Drawing.Point(x1, y1);
                x1 += w1 + dist;
            }
            this.btnReports.Text = StringTable.LookupString(130671493);
            this.btnTrading.Visible = true;

            Button[] top = new Button[] { this.btnEquity, this.btnFnoDirect, this.btnWorldMarket, this.btnMcxDirect, this.btnNcdexDirect,
                this.btnCurrencyDirect, this.btnForex, this.btnAmibrokerTickDb, this.btnZenranix };
            // Each top button gains 5 pixels of width and shifts right by 5 times its index, so
            // the spacing between buttons is kept. For example, index 6 moves from 458 to 488 and
            // ends at 569, which is where the separator now sits after moving 35 pixels from 534.
            for (int i = 0; i < top.Length; i++)
            {
                Button b = top[i];
                b.Width = b.Width + 5;
                b.Location = new System.Drawing.Point(b.Location.X + i * 5, b.Location.Y);
            }
            this.lblSeparator.Location = new System.Drawing.Point(this.lblSeparator.Location.X + 35, this.lblSeparator.Location.Y);
        }
        // btnInfo is hidden for every product except 52 and 66. Product 67 also hides btnReports.
        this.btnInfo.Visible = false;
        if (ClientTag.ProductId == 52 || ClientTag.ProductId == 66)
        {
            this.btnInfo.Visible = true;
        }
        if (ClientTag.ProductId == 67)
        {
            this.btnReports.Visible = false;
        }
    }

    /// <summary>
    /// True only between the end of InitializeServices and a later revocation.
    /// </summary>
    public bool IsAuthorized()
    {
        return this.isAuthorized;
    }

    private void OnFormLocationChanged(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130666289), new object[0]);
        // Bounds under 50 pixels high or 120 pixels wide are not saved, so a collapsed window does
        // not overwrite the stored position.
        System.Drawing.Rectangle rc = new System.Drawing.Rectangle(this.Location.X, this.Location.Y, this.Width, this.Height);
        if (rc.Height < 50 || rc.Width < 120)
        {
            return;
        }
        AccountProvider.SaveWindowBounds(rc);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662619), new object[0]);
    }

    private void OnFormSizeChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Before exiting, the licence token is sent through FetchServerHash. A failure only shows the
    /// returned reason, and the exit goes ahead.
    /// </summary>
    private void OnFormClosing(object sender, FormClosingEventArgs e)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662638), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662531), new object[0]);
        string msg = null;
        bool ok = ClientTag.FetchServerHash(this.licenseToken, out msg);
        if (!ok)
        {
            MessageBox.Show(StringTable.LookupString(130662587) + msg);
        }
        this.ExitApplication(this, new EventArgs());
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662476), new object[0]);
    }

    protected void ShutdownServices()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662498), new object[0]);
        // The timer is stopped first, so no Timer command reaches feeds that are being shut down.
        // The backfill queue and the history provider are shut down next, and the feeds and the
        // market data client are sent Dispose after them.
        if (this.refreshTimer != null)
        {
            this.refreshTimer.Stop();
            this.refreshTimer.Dispose();
        }
        if (this.backfillQueue != null)
        {
            this.backfillQueue.HandleFeedCommand(EventKind.Shutdown, -1, null, null);
        }
        // Close waits for the bar-save workers; Shutdown then closes the table files.
        if (this.historyProvider != null)
        {
            this.historyProvider.HandleFeedCommand(EventKind.Close, -1, this, null);
            this.historyProvider.HandleFeedCommand(EventKind.Shutdown, -1, this, null);
        }
        if (this.feedHost != null)
        {
            this.feedHost.StartDataJob(null, null, EventKind.Dispose, -1, this, null);
        }
        if (this.auxiliaryService != null)
        {
            this.auxiliaryService.StartDataJob(null, null, EventKind.Dispose, -1, this, null);
        }
        if (this.dataFeed != null)
        {
            this.dataFeed.StartDataJob(null, null, EventKind.Dispose, -1, null, null);
        }
        if (this.comboFeed != null)
        {
            this.comboFeed.StartDataJob(null, null, EventKind.Dispose, -1, null, null);
        }
        if (this.worldFeed != null)
        {
            this.worldFeed.StartDataJob(null, null, EventKind.Dispose, -1, null, null);
        }
        if (this.marketDataClient != null)
        {
            this.marketDataClient.StartDataJob(null, null, EventKind.Dispose, -1, null, null);
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662419), new object[0]);
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Returns at once until services exist. After that, a feed gets Timer only if its bit is
        // in enabledFeatures, it exists and its ClientTag flag is false; given the choice in
        // InitializeServices, these are the WatchlistService feeds. worldFeed gets Timer whenever
        // it exists, and comboFeed never does.
        if (!this.isAuthorized)
        {
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130662413), new object[0]);
            return;
        }
        if (!this.useSyncTimer)
        {
            if ((this.enabledFeatures & EntryKind.Yahoo) == EntryKind.Yahoo && this.yahooFeed != null && !ClientTag.YahooEnabled)
            {
                this.yahooFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.MCXDirect) == EntryKind.MCXDirect && this.mcxFeed != null && !ClientTag.McxDirectEnabled)
            {
                this.mcxFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect && this.ncdexFeed != null && !ClientTag.NcdexDirectEnabled)
            {
                this.ncdexFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.CurrencyDer) == EntryKind.CurrencyDer && this.currencyFeed != null && !ClientTag.CurrencyDerEnabled)
            {
                this.currencyFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.Equity) == EntryKind.Equity && this.equityFeed != null && !ClientTag.EquityEnabled)
            {
                this.equityFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.Forex) == EntryKind.Forex && this.forexFeed != null && !ClientTag.ForexEnabled)
            {
                this.forexFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.FnODirect) == EntryKind.FnODirect && this.fnoFeed != null && !ClientTag.FnoDirectEnabled)
            {
                this.fnoFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
            if (this.worldFeed != null)
            {
                this.worldFeed.StartDataJob(null, null, EventKind.Timer, -1, null, null);
            }
        }
        else
        {
            if ((this.enabledFeatures & EntryKind.Yahoo) == EntryKind.Yahoo && this.yahooFeed != null && !ClientTag.YahooEnabled)
            {
                this.yahooFeed.HandleFeedCommand(EventKind.Timer, -1, this, null);
            }
            if ((this.enabledFeatures & EntryKind.MCXDirect) == EntryKind.MCXDirect && this.mcxFeed != null && !ClientTag.McxDirectEnabled)
            {
                this.mcxFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect && this.ncdexFeed != null && !ClientTag.NcdexDirectEnabled)
            {
                this.ncdexFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.CurrencyDer) == EntryKind.CurrencyDer && this.currencyFeed != null && !ClientTag.CurrencyDerEnabled)
            {
                this.currencyFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.Equity) == EntryKind.Equity && this.equityFeed != null && !ClientTag.EquityEnabled)
            {
                this.equityFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.Forex) == EntryKind.Forex && this.forexFeed != null && !ClientTag.ForexEnabled)
            {
                this.forexFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if ((this.enabledFeatures & EntryKind.FnODirect) == EntryKind.FnODirect && this.fnoFeed != null && !ClientTag.FnoDirectEnabled)
            {
                this.fnoFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
            if (this.worldFeed != null)
            {
                this.worldFeed.HandleFeedCommand(EventKind.Timer, -1, null, null);
            }
        }
    }

    private void OnDataJobCompleted(IAsyncResult result)
    {
    }

    /// <summary>
    /// Logs the kind twice and returns null for every command.
    /// </summary>
    public object RouteCommand(EventKind kind, CommandArgs first, CommandArgs second, int index, object sender, object data)
    {
        object result = null;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662456), new object[] { kind });
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662866), new object[] { kind });
        return result;
    }

    public object HandleFeedCommand(EventKind kind, int index, object sender, object data)
    {
        object result = null;
        ItemKey key = null;
        // The tick windows take their images from the main window while InitializeServices is
        // still building them, so this one answer comes before the gate below.
        if (kind == EventKind.GetUIResource)
        {
            return this.imageList1;
        }
        // Nothing else is dispatched until InitializeServices has set isAuthorized, or after
        // access is revoked. Every kind then returns null, including GetMainWindow.
        if (this.isAuthorized)
        {
            // commandCount counts every command dispatched while authorized.
            this.commandCount++;
            switch (kind)
            {
                case EventKind.Backfill_Int:
                    this.backfillQueue.HandleFeedCommand(kind, index, sender, data);
                    break;
                case EventKind.Backfill:
                    // Past expiryDate the window is de-authorized, but the rest of this Backfill
                    // command still runs; later commands return null.
                    if (DateTime.Now > this.expiryDate)
                    {
                        this.licenseStatus = LicenseStatus.Expired;
                        this.isAuthorized = false;
                    }
                    // Re-reads the licence on the 601st, 1201st and later Backfill commands,
                    // before the counter is incremented. The result overwrites every licence
                    // field.
                    if (this.backfillCounter % 600 == 0 && this.backfillCounter != 0)
                    {
                        this.licenseStatus = ClientTag.CheckLicenseStatus(out this.customerName, out this.expiryDate, out this.licenseId, out this.licenseToken, out this.enabledFeatures);
                    }
                    // The history provider answers first, and the other consumers receive its
                    // result, not the original request.
                    result = this.historyProvider.HandleFeedCommand(EventKind.Backfill, index, sender, data);
                    this.backfillCounter++;
                    // Results of requests from MarketDataClient go to every other consumer except
                    // MarketDataClient itself. Results for the listed window and service senders
                    // also go to MarketDataClient. Any other sender only gets the result back.
                    if (sender is MarketDataClient)
                    {
                        if (this.sessionHost != null)
                        {
                            this.sessionHost.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.dataRecorder != null)
                        {
                            this.dataRecorder.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.recordWriter != null)
                        {
                            this.recordWriter.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.feedHost != null)
                        {
                            this.feedHost.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.dataFeed != null)
                        {
                            this.dataFeed.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                    }
                    if (sender is TickerWatchPanel || sender is AddTickerForm || sender is FileImportService || sender is WatchlistPanel2 ||
                        sender is WatchlistPanel3 || sender is BackfillPage || sender is MainForm2 || sender is FeedHost)
                    {
                        if (this.sessionHost != null)
                        {
                            this.sessionHost.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.marketDataClient != null)
                        {
                            this.marketDataClient.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.dataRecorder != null)
                        {
                            this.dataRecorder.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.recordWriter != null)
                        {
                            this.recordWriter.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.feedHost != null)
                        {
                            this.feedHost.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                        if (this.dataFeed != null)
                        {
                            this.dataFeed.HandleFeedCommand(EventKind.Backfill, index, sender, result);
                        }
                    }
                    break;
                // Both kinds are handled entirely by the dashboard.
                case EventKind.BackfillDialog:
                case EventKind.ContinueAlert:
                    this.dashboard.HandleFeedCommand(kind, index, sender, data);
                    break;
                case EventKind.ConfigChange:
                    {
                        string path = null;
                        path = AccountProvider.GetStringE();
                        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662897), new object[] { path });
                        // Recorders whose settings have been switched on since startup are created
                        // and subscribed to the ticks here, before the consumers are notified.
                        if (!string.IsNullOrEmpty(path) && Directory.Exists(path) && this.dataRecorder == null)
                        {
                            this.dataRecorder = new TickExporter();
                            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.dataRecorder, TickDataKind.Tick));
                        }
                        // Once created, dataRecorder and recordWriter stay subscribed even after
                        // their settings are switched off; only dataFeed is removed again further
                        // down.
                        if (AccountProvider.GetFlagQ() && this.recordWriter == null)
                        {
                            this.recordWriter = new RecordWriter();
                            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.recordWriter, TickDataKind.Tick));
                        }
                        // Symbols and feature gates are reloaded before any service is told about
                        // the change.
                        SymbolMap.LoadSymbols();
                        FeatureGate.Refresh();
                        if (this.marketDataClient != null)
                        {
                            this.marketDataClient.HandleFeedCommand(EventKind.ConfigChange, -1, this, null);
                        }
                        if (this.sessionHost != null)
                        {
                            this.sessionHost.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.feedHost != null)
                        {
                            this.feedHost.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.recordWriter != null)
                        {
                            this.recordWriter.HandleFeedCommand(kind, -1, this, null);
                        }
                        else if (AccountProvider.GetFlagQ())
                        {
                            this.recordWriter = new RecordWriter();
                            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.recordWriter, TickDataKind.Tick));
                        }
                        if (this.tickRecorder != null)
                        {
                            this.tickRecorder.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.dataRecorder != null)
                        {
                            this.dataRecorder.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.mcxFeed != null)
                        {
                            this.mcxFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.ncdexFeed != null)
                        {
                            this.ncdexFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.currencyFeed != null)
                        {
                            this.currencyFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.equityFeed != null)
                        {
                            this.equityFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.forexFeed != null)
                        {
                            this.forexFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.fnoFeed != null)
                        {
                            this.fnoFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.yahooFeed != null)
                        {
                            this.yahooFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        if (this.worldFeed != null)
                        {
                            this.worldFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        // historyProvider, the dashboard (on the window's thread) and
                        // auxiliaryService are notified without checks, because they always exist
                        // once the window is authorized.
                        this.historyProvider.HandleFeedCommand(kind, -1, this, null);
                        this.NotifyDashboard();
                        this.auxiliaryService.HandleFeedCommand(kind, -1, this, null);
                        // The data feed follows the settings in both directions. It is created and
                        // subscribed when flag L is set and its folder exists, and it is
                        // unsubscribed, disposed and dropped otherwise.
                        if (AccountProvider.GetFlagL() && Directory.Exists(AccountProvider.GetStringC()))
                        {
                            if (this.dataFeed == null)
                            {
                                this.dataFeed = new DataFeed();
                                this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.dataFeed, TickDataKind.Tick));
                            }
                        }
                        else if (this.dataFeed != null)
                        {
                            this.feedDispatcher.HandleFeedCommand(EventKind.UnsubscribeWatch, -1, null, new ItemBinding(this.dataFeed, TickDataKind.Tick));
                            this.dataFeed.StartDataJob(null, null, EventKind.Dispose, -1, null, null);
                            this.dataFeed = null;
                        }
                        if (this.dataFeed != null)
                        {
                            this.dataFeed.HandleFeedCommand(kind, -1, this, null);
                        }
                        // Window options such as topmost are re-applied from the new settings.
                        this.ApplyWindowSettings();
                        break;
                    }
                case EventKind.DeleteTickWatch:
                    // Removes the code and group from the current watchlist section, returns
                    // NameStore's answer and tells the market data client to reload its
                    // configuration. Data that is not an ItemKey is ignored, and the result stays
                    // null.
                    key = data as ItemKey;
                    if (key != null)
                    {
                        result = NameStore.RemoveEntry(this.currentWatchlistName, key.GetCode(), key.GetGroup());
                        if (this.marketDataClient != null)
                        {
                            this.marketDataClient.HandleFeedCommand(EventKind.ConfigChange, -1, this, null);
                        }
                    }
                    break;
                case EventKind.GetWatchlist:
                    result = this.CollectWatchlist(sender, data);
                    break;
                // Answered synchronously by the history provider, with index -1.
                case EventKind.GetHistory:
                    result = this.historyProvider.HandleFeedCommand(kind, -1, sender, data);
                    break;
                // The dialog opens modally on the calling thread, with data passed as its sender
                // argument.
                case EventKind.SymbolMapping:
                    this.ShowSymbolMapping(data);
                    break;
                // Watchlist changes go to whichever of the market data client and comboFeed exist.
                case EventKind.WatchlistChanged:
                    if (this.marketDataClient != null)
                    {
                        this.marketDataClient.HandleFeedCommand(EventKind.WatchlistChanged, -1, sender, data);
                    }
                    if (this.comboFeed != null)
                    {
                        this.comboFeed.HandleFeedCommand(EventKind.WatchlistChanged, -1, sender, data);
                    }
                    break;
                // Status bar, console and export progress texts all end up as lines in the console
                // log box.
                case EventKind.StatusBarUpdate:
                    this.AppendConsoleLog(sender, data);
                    break;
                case EventKind.ConsoleLog:
                case EventKind.ExportProgress:
                    this.AppendConsoleLog(sender, data);
                    break;
                // Shuts down through ExitApplication, the same path the window's closing takes.
                case EventKind.Close:
                    this.ExitApplication(null, null);
                    break;
                case EventKind.WatchlistRefresh:
                    {
                        // With Allow, the refresh goes to the dispatcher. Without it, messages of
                        // up to two items still pass, while larger ones are dropped; only when the
                        // status is None does a dropped message also trigger a licence re-read.
                        // For example, a three-item message under Expired is dropped with no
                        // re-read.
                        TickMessage msg = data as TickMessage;
                        if (this.licenseStatus == LicenseStatus.Allow)
                        {
                            this.feedDispatcher.HandleFeedCommand(kind, -1, sender, data);
                        }
                        else if (msg.GetItems().Count > 2)
                        {
                            if (this.licenseStatus == LicenseStatus.None)
                            {
                                this.licenseStatus = ClientTag.CheckLicenseStatus(out this.customerName, out this.expiryDate, out this.licenseId, out this.licenseToken, out this.enabledFeatures);
                            }
                        }
                        else
                        {
                            this.feedDispatcher.HandleFeedCommand(kind, -1, sender, data);
                        }
                        break;
                    }
                // Reachable only while authorized, so callers get null before InitializeServices
                // has finished.
                case EventKind.GetMainWindow:
                    result = this;
                    break;
                case EventKind.DisplayMainWindowMsg:
                    {
                        // data must be an object[] of exactly two entries, text then caption;
                        // anything else is ignored.
                        object[] args = data as object[];
                        if (args != null && args.Length == 2)
                        {
                            string text = args[0] as string;
                            string caption = args[1] as string;
                            this.ShowMessage(text, caption);
                        }
                        break;
                    }
                // The caller's binding and index pass through unchanged.
                case EventKind.SubscribeWatch:
                case EventKind.UnsubscribeWatch:
                    this.feedDispatcher.HandleFeedCommand(kind, index, sender, data);
                    break;
                case EventKind.GetTickerList:
                    result = this.dashboard.HandleFeedCommand(kind, index, sender, data);
                    break;
                case EventKind.Refresh:
                    break;
                // Uses the same mapping as OnRegistrationClick, plus licenseCount through
                // SetRefreshMinutes. A new QuoteSettings is built for each request.
                case EventKind.GetRegistrationInfo:
                    {
                        QuoteSettings et = new QuoteSettings();
                        et.SetTicker(this.licenseId);
                        et.SetProvider(this.enabledFeatures);
                        et.SetMarket(this.licenseToken);
                        et.SetCurrency(this.customerName);
                        et.SetLastUpdated(this.expiryDate);
                        et.SetRefreshMinutes(this.licenseCount);
                        et.SetEnabled(this.licenseStatus == LicenseStatus.Allow);
                        result = et;
                        break;
                    }
                case EventKind.GetAvailableSymbolList:
                    // index selects the feed through LookupKind, and both combo kinds share
                    // comboFeed. An absent feed or an unlisted kind leaves the result null.
                    switch ((LookupKind)index)
                    {
                        case LookupKind.McxDirect:
                            if (this.mcxFeed != null)
                            {
                                result = this.mcxFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.FnoDirect:
                            if (this.fnoFeed != null)
                            {
                                result = this.fnoFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.NcdexDirect:
                            if (this.ncdexFeed != null)
                            {
                                result = this.ncdexFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.CurrencyDer:
                            if (this.currencyFeed != null)
                            {
                                result = this.currencyFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.Equity:
                            if (this.equityFeed != null)
                            {
                                result = this.equityFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.Forex:
                            if (this.forexFeed != null)
                            {
                                result = this.forexFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.Yahoo:
                            if (this.yahooFeed != null)
                            {
                                result = this.yahooFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                        case LookupKind.Combo:
                        case LookupKind.ComboType2:
                            if (this.comboFeed != null)
                            {
                                result = this.comboFeed.HandleFeedCommand(EventKind.GetAvailableSymbolList, index, sender, data);
                            }
                            break;
                    }
                    break;
                // Answered by recordWriter when it exists, otherwise null.
                case EventKind.NinjaTraderCommand:
                    if (this.recordWriter != null)
                    {
                        result = this.recordWriter.HandleFeedCommand(kind, index, sender, data);
                    }
                    break;
                case EventKind.GetNSESymbols:
                    {
                        // A fresh HistoryCommandHandler answers synchronously, with index -1 and
                        // no sender.
                        HistoryCommandHandler handler = new HistoryCommandHandler();
                        result = handler.HandleFeedCommand(kind, -1, null, data);
                        break;
                    }
                case EventKind.GetEODHistory:
                    {
                        // data is {database path, end date, exchange}. The request starts one day
                        // before the end, as HistoryPanel's does. The stored entry of that
                        // database gives the handler's value, scope and category; a database with
                        // no entry is not downloaded. Progress goes to this window's console log.
                        object[] args = (object[])data;
                        ConfigEntry2 entry = ConfigStore.FindEntry(args[0] as string);
                        if (entry != null)
                        {
                            new HistoryCommandHandler().StartDataJob(null, null, kind, -1, this, new object[] { args[0], ((DateTime)args[1]).AddDays(-1d), args[1], args[2], entry.GetValue(), entry.GetScope(), entry.GetCategory() });
                        }
                        break;
                    }
                case EventKind.GetCurrent:
                    // data is the database path, the key the handler reads from its first slot.
                    new HistoryCommandHandler().StartDataJob(null, null, kind, -1, this, new object[] { data as string, null, null });
                    break;
                case EventKind.AddTickWatch:
                    {
                        // data is {ItemKey, interval, null}; the item joins the current watchlist,
                        // the counterpart of DeleteTickWatch.
                        key = ((object[])data)[0] as ItemKey;
                        if (key != null)
                        {
                            result = NameStore.AddEntry(this.currentWatchlistName, key.GetCode(), key.GetGroup());
                        }
                        break;
                    }
                // Forwarded to auxiliaryService with the caller's index, sender and data.
                case EventKind.AutoImport:
                    result = this.auxiliaryService.HandleFeedCommand(kind, index, sender, data);
                    break;
                case EventKind.DoYahooLogin:
                    this.ShowYahooRelogin();
                    break;
                case EventKind.LogOff:
                    {
                        // A successful FetchServerHash de-authorizes the window, resets the status
                        // and exits. A failure shows the reason and leaves the program running.
                        string reason = null;
                        if (ClientTag.FetchServerHash(this.licenseToken, out reason))
                        {
                            MessageBox.Show(StringTable.LookupString(130662801), StringTable.LookupString(130654183));
                            this.isAuthorized = false;
                            this.licenseStatus = LicenseStatus.Unknown;
                            this.ExitApplication(this, new EventArgs());
                        }
                        else
                        {
                            MessageBox.Show(StringTable.LookupString(130662798) + reason, StringTable.LookupString(130620167));
                        }
                        break;
                    }
                case EventKind.Disable:
                    // Only DisableTarget.Session is handled. The session host is unsubscribed,
                    // disposed and dropped, and the null checks elsewhere then skip it.
                    if ((DisableTarget)index == DisableTarget.Session)
                    {
                        this.feedDispatcher.HandleFeedCommand(EventKind.UnsubscribeWatch, -1, null, new ItemBinding(this.sessionHost, TickDataKind.Tick));
                        this.sessionHost.HandleFeedCommand(EventKind.Dispose, -1, null, null);
                        this.sessionHost = null;
                    }
                    break;
                case EventKind.GetPluginDbList:
                    if (this.marketDataClient != null)
                    {
                        result = this.marketDataClient.HandleFeedCommand(kind, index, sender, data);
                    }
                    break;
            }
            this.callCounter++;
            // After 60 authorized commands with Allow the counter resets, so the due check runs on
            // the 61st, 122nd and later commands. When a recheck is due, it is queued and the
            // calling thread sleeps for one second.
            if (this.callCounter > 60 && this.licenseStatus == LicenseStatus.Allow)
            {
                this.callCounter = 0;
                if (this.lastLicenseCheck.AddMinutes(this.recheckIntervalMinutes) < DateTime.Now)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.RecheckLicense));
                    System.Threading.Thread.Sleep(1000);
                }
            }
            // Checked after every authorized command. Past buildExpiry, an Allow licence without
            // LifeTimePackage is marked Expired, and the program exits after a message.
            if (DateTime.Now > this.buildExpiry && this.licenseStatus == LicenseStatus.Allow && (this.enabledFeatures & EntryKind.LifeTimePackage) != EntryKind.LifeTimePackage)
            {
                this.licenseStatus = LicenseStatus.Expired;
                this.isAuthorized = false;
                MessageBox.Show(StringTable.LookupString(130662822), StringTable.LookupString(130662774));
                this.ExitApplication(this, new EventArgs());
            }
        }
        return result;
    }

    private void ShowMessage(string text, string caption)
    {
        // Marshals through Invoke, and the window owns the message box, so the box is modal to
        // this window.
        if (this.InvokeRequired)
        {
            StringPairHandler handler = new StringPairHandler(this.ShowMessage);
            this.Invoke(handler, new object[] { text, caption });
            return;
        }
        MessageBox.Show(this, text, caption);
    }

    private void RecheckLicense(object state)
    {
        try
        {
            // The lock serialises rechecks queued close together; the second one finds
            // lastLicenseCheck refreshed and does nothing.
            lock (this)
            {
                if (this.lastLicenseCheck.AddMinutes(this.recheckIntervalMinutes) < DateTime.Now)
                {
                    // The out parameters overwrite the licence fields even when the result is not
                    // Allow. licenseStatus itself changes only on the third consecutive failure,
                    // so until then it stays Allow and rechecks continue: every 60 minutes
                    // normally, then after 6, then after 3.
                    LicenseStatus status = ClientTag.CheckLicenseStatus(out this.customerName, out this.expiryDate, out this.licenseId, out this.licenseToken, out this.enabledFeatures);
                    if (status == LicenseStatus.Allow)
                    {
                        this.lastLicenseCheck = DateTime.Now;
                        this.ept = 0;
                        this.recheckIntervalMinutes = 60;
                    }
                    else
                    {
                        this.lastLicenseCheck = DateTime.Now;
                        this.ept++;
                        if (this.ept == 1)
                        {
                            this.recheckIntervalMinutes = 6;
                        }
                        else if (this.ept == 2)
                        {
                            this.recheckIntervalMinutes = 3;
                        }
                        else
                        {
                            this.licenseStatus = status;
                            this.isAuthorized = false;
                            MessageBox.Show(StringTable.LookupString(130662822), StringTable.LookupString(130662774));
                            this.ExitApplication(this, new EventArgs());
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception during a recheck, including one from the licence call, ends the
            // program after the same message.
            MessageBox.Show(StringTable.LookupString(130662822), StringTable.LookupString(130662774));
            this.ExitApplication(this, new EventArgs());
        }
    }

    /// <summary>
    /// Returns the job at once. RunDataJob later runs HandleFeedCommand on a pool thread and stores
    /// its answer in the job.
    /// </summary>
    public DispatchAsyncResult StartDataJob(AsyncCallback callback, object state, EventKind kind, int index, object sender, object data)
    {
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662767), new object[] { kind });
        DispatchAsyncResult job = new DispatchAsyncResult(callback, state, kind, index, sender, data);
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.RunDataJob), job);
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130662710), new object[] { kind });
        return job;
    }

    private void RunDataJob(object state)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663128), new object[0]);
        DispatchAsyncResult job = state as DispatchAsyncResult;
        try
        {
            // The job's action, attempt, first argument and second argument map onto kind, index,
            // sender and data. Complete runs in finally, so anyone waiting on the job is released
            // even when the command throws.
            job.SetExtraState(this.HandleFeedCommand(job.GetAction(), job.GetAttempt(), job.GetFirstArgument(), job.GetSecondArgument()));
        }
        finally
        {
            job.Complete();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663154), new object[0]);
    }

    /// <summary>
    /// Merges the watchlists of all existing feeds and the dashboard, removing duplicate codes. It returns an empty
    /// list when no feed contributes.
    /// </summary>
    private List<ItemKey> CollectWatchlist(object sender, object data)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663063), new object[0]);
        List<ItemKey> list = new List<ItemKey>();
        Hashtable seen = new Hashtable();
        List<ItemKey> items = null;
        object reply = null;
        // Feeds are merged in array order and codes are compared upper-cased, so the first feed
        // wins a duplicate. If mcxFeed lists "abc" and the dashboard "ABC", only mcxFeed's item is
        // kept. Null feeds and replies that are not a List<ItemKey> are skipped.
        IWatchlistHost[] feeds = new IWatchlistHost[] { this.mcxFeed, this.fnoFeed, this.equityFeed, this.forexFeed,
            this.ncdexFeed, this.currencyFeed, this.yahooFeed, this.comboFeed, this.worldFeed, this.dashboard };
        foreach (IWatchlistHost feed in feeds)
        {
            if (feed != null)
            {
                reply = feed.HandleFeedCommand(EventKind.GetWatchlist, -1, sender, data);
                items = reply as List<ItemKey>;
                if (items != null)
                {
                    foreach (ItemKey item in items)
                    {
                        if (!seen.ContainsKey(item.GetCode().ToUpper()))
                        {
                            seen.Add(item.GetCode().ToUpper(), item);
                            list.Add(item);
                        }
                    }
                }
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663091), new object[0]);
        seen.Clear();
        return list;
    }

    /// <summary>
    /// Obtains a server time from IntegrityChecker.byf, falling back to byg. If both fail, it
    /// returns false without showing a message.
    /// </summary>
    private bool CheckSystemClock()
    {
        DateTime serverTime;
        DateTime localUtc;
        DateTime start;
        DateTime end;
        bool ok = false;
        EventRouter.HandleSplashCommand(StringTable.LookupString(130663006));
        start = DateTime.Now;
        ok = IntegrityChecker.byf(out serverTime);
        if (!ok)
        {
            ok = IntegrityChecker.byg(out serverTime);
            if (!ok)
            {
                return ok;
            }
        }
        // Both the server time and the local start are moved forward by half the round trip, so
        // that they refer to the same instant; a 4-second query shifts each by 2 seconds.
        end = DateTime.Now;
        TimeSpan elapsed = end - start;
        serverTime = serverTime.AddSeconds(elapsed.TotalSeconds / 2d);
        start = start.AddSeconds(elapsed.TotalSeconds / 2d);
        localUtc = start.ToUniversalTime();
        // The local clock, taken as UTC, must lie within an hour of the server time. Beyond that,
        // a message shows the server time shifted by 330 minutes next to the local time and zone,
        // and the program exits.
        if (localUtc < serverTime.AddSeconds(-3600d) || localUtc > serverTime.AddSeconds(3600d))
        {
            serverTime = serverTime.AddMinutes(330d);
            DateTime now = DateTime.Now;
            DateTime utcNow = now.ToUniversalTime();
            TimeSpan offset = now - utcNow;
            // The zone text gets a looked-up prefix when local time is ahead of UTC, followed by
            // the offset.
            string zone = string.Format(StringTable.LookupString(130663024), now > utcNow ? StringTable.LookupString(130640332) : string.Empty, offset.ToString());
            string message = string.Format(StringTable.LookupString(130663010),
                StringTable.LookupString(130663394),
                zone,
                serverTime.ToShortDateString(),
                start.ToShortDateString(),
                serverTime.ToLongTimeString(),
                start.ToLongTimeString());
            MessageBox.Show(message, StringTable.LookupString(130663321));
            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130663357), new object[] { message });
            this.ExitApplication(null, null);
            Application.Exit();
        }
        else
        {
            // Between 30 and 60 minutes off, a warning is shown, but start-up continues and true
            // is returned.
            if (localUtc < serverTime.AddSeconds(-1800d) || localUtc > serverTime.AddSeconds(1800d))
            {
                MessageBox.Show(StringTable.LookupString(130663251), StringTable.LookupString(130663321));
            }
            ok = true;
        }
        return ok;
    }

    private bool ValidateLicense()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663279), new object[0]);
        bool ok = true;
        // Lookups are initialised before the stored licence is read.
        ClientTag.InitializeLookups();
        EventRouter.HandleSplashCommand(StringTable.LookupString(130663183));
        this.licenseStatus = ClientTag.ValidateStoredLicense(out this.customerName, out this.expiryDate, out this.licenseId, out this.licenseToken, out this.enabledFeatures, out this.licenseCount);
        DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        // A date past buildExpiry without LifeTimePackage forces Expired, whatever the stored
        // licence says, so the Expired message below is shown.
        if (today > this.buildExpiry && (this.enabledFeatures & EntryKind.LifeTimePackage) != EntryKind.LifeTimePackage)
        {
            this.licenseStatus = LicenseStatus.Expired;
            ok = false;
        }
        // The licence-dependent buttons are disabled first. They are re-enabled below only for an
        // Allow status, each by its own feature bit.
        this.btnEquity.Enabled = false;
        this.btnForex.Enabled = false;
        this.btnMcxDirect.Enabled = false;
        this.btnFnoDirect.Enabled = false;
        this.btnNcdexDirect.Enabled = false;
        this.btnCurrencyDirect.Enabled = false;
        this.btnBackfill.Enabled = false;
        this.btnHistoryDb.Enabled = false;
        switch (this.licenseStatus)
        {
            case LicenseStatus.Unknown:
                if (ClientTag.IsLegacyProduct())
                {
                    MessageBox.Show(StringTable.LookupString(130663205), StringTable.LookupString(130663607), MessageBoxButtons.OK);
                }
                else
                {
                    // Non-legacy products show CodeDisplayForm with the licence id instead of a
                    // message.
                    CodeDisplayForm frm = new CodeDisplayForm(this.licenseId, false, null);
                    frm.ShowDialog();
                }
                ok = false;
                break;
            case LicenseStatus.Expired:
                if (ClientTag.IsLegacyProduct())
                {
                    MessageBox.Show(StringTable.LookupString(130663205), StringTable.LookupString(130663607), MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(StringTable.LookupString(130663598));
                }
                ok = false;
                break;
            case LicenseStatus.Allow:
                // With the default interval, 60 / 2 = 30, so lastLicenseCheck is placed 30 minutes
                // in the past.
                this.lastLicenseCheck = DateTime.Now.AddMinutes(-1 * this.recheckIntervalMinutes / 2);
                if ((this.enabledFeatures & EntryKind.Yahoo) == EntryKind.Yahoo)
                {
                    this.btnWorldMarket.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.MCXDirect) == EntryKind.MCXDirect)
                {
                    this.btnMcxDirect.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.FnODirect) == EntryKind.FnODirect)
                {
                    this.btnFnoDirect.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect)
                {
                    this.btnNcdexDirect.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.CurrencyDer) == EntryKind.CurrencyDer)
                {
                    this.btnCurrencyDirect.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.Equity) == EntryKind.Equity)
                {
                    this.btnEquity.Enabled = true;
                }
                if ((this.enabledFeatures & EntryKind.Forex) == EntryKind.Forex)
                {
                    this.btnForex.Enabled = true;
                }
                // When the product id is listed and marked true in EnabledProductIds, the history
                // button needs the EOD bit. For any other product it is always enabled.
                if (ClientTag.EnabledProductIds != null && ClientTag.EnabledProductIds.ContainsKey(ClientTag.ProductId) && ClientTag.EnabledProductIds[ClientTag.ProductId])
                {
                    if ((this.enabledFeatures & EntryKind.EOD) == EntryKind.EOD)
                    {
                        this.btnHistoryDb.Enabled = true;
                    }
                    else
                    {
                        this.btnHistoryDb.Enabled = false;
                    }
                }
                else
                {
                    this.btnHistoryDb.Enabled = true;
                }
                this.btnBackfill.Enabled = true;
                break;
            // Any other status shows a splash text, runs ExitApplication, waits nine seconds and
            // exits.
            default:
                EventRouter.HandleSplashCommand(StringTable.LookupString(130635482));
                this.ExitApplication(null, null);
                ok = false;
                System.Threading.Thread.Sleep(9000);
                Application.Exit();
                break;
        }
        // Within seven days of expiry, a notice is shown modally and the title gets the expiry
        // date.
        if (this.licenseStatus == LicenseStatus.Allow && this.expiryDate.AddDays(-7d) < DateTime.Now)
        {
            DateNoticeForm notice = new DateNoticeForm(this.expiryDate, this.licenseId, this.customerName);
            notice.ShowDialog();
            string title = null;
            title = ClientTag.GetProductName() + StringTable.LookupString(130663498) + this.expiryDate.ToShortDateString();
            this.Text = title;
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663520), new object[0]);
        return ok;
    }

    private void CheckExpiryNotice(object state)
    {
        if ((this.enabledFeatures & EntryKind.LifeTimePackage) != EntryKind.LifeTimePackage)
        {
            // Warns when buildExpiry is less than 21 days away. Both this warning and the instance
            // check are skipped for LifeTimePackage licences.
            if (DateTime.Now.AddDays(21d) > this.buildExpiry)
            {
                MessageBox.Show(StringTable.LookupString(130663427), StringTable.LookupString(130663925));
            }
            // A copy of the program that is already running ends this one.
            if (ProcessHelper.IsOtherInstanceRunning())
            {
                this.ExitApplication(this, new EventArgs());
            }
        }
    }

    private void InitializeServices(object state)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663931), new object[0]);
        this.historyProvider = new HistoryDataProvider();
        // An empty NameStore gets a default section, made current, with one starting entry.
        // Otherwise the stored current name is used, falling back to the first section, which is
        // then saved as current.
        List<string> sections = NameStore.ListSections();
        if (sections == null || sections.Count == 0)
        {
            NameStore.CreateSection(StringTable.LookupString(130663918));
            this.currentWatchlistName = NameStore.SetCurrentName(StringTable.LookupString(130663918));
            NameStore.AddEntry(StringTable.LookupString(130663918), StringTable.LookupString(130663836), StringTable.LookupString(130629612));
        }
        else
        {
            this.currentWatchlistName = NameStore.GetCurrentName();
            if (string.IsNullOrEmpty(this.currentWatchlistName))
            {
                this.currentWatchlistName = sections[0];
                NameStore.SetCurrentName(this.currentWatchlistName);
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663809), new object[0]);
        // Setting B is read once here and kept for the session.
        this.secondarySetting = AccountProvider.GetStringSettingB();
        this.backfillQueue = new BackfillQueue();
        string folder = AccountProvider.GetStringD();
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130663860), new object[] { folder });
        // The tick recorder is created only when folder D exists at start-up; later ConfigChange
        // commands do not create it.
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            this.tickRecorder = new TickRecorder();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663852), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663763), new object[0]);
        this.feedDispatcher = new ot();
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663750), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663797), new object[0]);
        // sessionHost is always created and later subscribed for ticks; dataFeed, dataRecorder and
        // recordWriter depend on their settings.
        this.sessionHost = new SessionHost();
        if (AccountProvider.GetFlagL() && Directory.Exists(AccountProvider.GetStringC()))
        {
            this.dataFeed = new DataFeed();
        }
        folder = AccountProvider.GetStringE();
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130663800), new object[] { folder });
        if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        {
            this.dataRecorder = new TickExporter();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663686), new object[0]);
        if (AccountProvider.GetFlagQ())
        {
            this.recordWriter = new RecordWriter();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663732), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663738), new object[0]);
        // Subscription products get a combo feed only with the Combo bit, and special products
        // only with ComboType2; without the bit a message is shown and no feed is created. Other
        // products get one feed per enabled exchange bit, and worldFeed whenever yahooFeed is
        // created.
        if (ClientTag.IsSubscriptionProduct())
        {
            if ((this.enabledFeatures & EntryKind.Combo) == EntryKind.Combo)
            {
                this.comboFeed = new WatchlistClient(EntryKind.Combo);
            }
            else
            {
                MessageBox.Show(StringTable.LookupString(130663720), StringTable.LookupString(130664163));
            }
        }
        else if (ClientTag.IsSpecialProduct())
        {
            if ((this.enabledFeatures & EntryKind.ComboType2) == EntryKind.ComboType2)
            {
                this.comboFeed = new WatchlistClient(EntryKind.ComboType2);
            }
            else
            {
                MessageBox.Show(StringTable.LookupString(130664095), StringTable.LookupString(130664163));
            }
        }
        else
        {
            if ((this.enabledFeatures & EntryKind.MCXDirect) == EntryKind.MCXDirect)
            {
                if (ClientTag.McxDirectEnabled)
                {
                    this.mcxFeed = new WatchlistClient(EntryKind.MCXDirect);
                }
                else
                {
                    this.mcxFeed = new WatchlistService(EntryKind.MCXDirect);
                }
            }
            if ((this.enabledFeatures & EntryKind.NCDEXDirect) == EntryKind.NCDEXDirect)
            {
                if (ClientTag.NcdexDirectEnabled)
                {
                    this.ncdexFeed = new WatchlistClient(EntryKind.NCDEXDirect);
                }
                else
                {
                    this.ncdexFeed = new WatchlistService(EntryKind.NCDEXDirect);
                }
            }
            if ((this.enabledFeatures & EntryKind.CurrencyDer) == EntryKind.CurrencyDer)
            {
                if (ClientTag.CurrencyDerEnabled)
                {
                    this.currencyFeed = new WatchlistClient(EntryKind.CurrencyDer);
                }
                else
                {
                    this.currencyFeed = new WatchlistService(EntryKind.CurrencyDer);
                }
            }
            if ((this.enabledFeatures & EntryKind.Equity) == EntryKind.Equity)
            {
                if (ClientTag.EquityEnabled)
                {
                    this.equityFeed = new WatchlistClient(EntryKind.Equity);
                }
                else
                {
                    this.equityFeed = new WatchlistService(EntryKind.Equity);
                }
            }
            if ((this.enabledFeatures & EntryKind.Forex) == EntryKind.Forex)
            {
                if (ClientTag.ForexEnabled)
                {
                    this.forexFeed = new WatchlistClient(EntryKind.Forex);
                }
                else
                {
                    this.forexFeed = new WatchlistService(EntryKind.Forex);
                }
            }
            if ((this.enabledFeatures & EntryKind.FnODirect) == EntryKind.FnODirect)
            {
                if (ClientTag.FnoDirectEnabled)
                {
                    this.fnoFeed = new WatchlistClient(EntryKind.FnODirect);
                }
                else
                {
                    this.fnoFeed = new WatchlistService(EntryKind.FnODirect);
                }
            }
            if ((this.enabledFeatures & EntryKind.Yahoo) == EntryKind.Yahoo)
            {
                if (ClientTag.YahooEnabled)
                {
                    this.yahooFeed = new WatchlistClient(EntryKind.Yahoo);
                }
                else
                {
                    this.yahooFeed = new WatchlistService(EntryKind.Yahoo);
                }
                // The world indices and the current watchlist are polled through the Yahoo
                // session as well.
                this.worldFeed = new WatchlistUpdater();
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664017), new object[0]);
        // feedHost needs both IsNotBusy and flag S.
        if (AccountProvider.IsNotBusy() && AccountProvider.GetFlagS())
        {
            this.feedHost = new FeedHost();
        }
        this.marketDataClient = new MarketDataClient();
        // The market data client receives the history provider through this command before it is
        // subscribed for ticks.
        this.marketDataClient.HandleFeedCommand(EventKind.MivaroAmiChannelNotificationSubscription, -1, this, this.historyProvider);
        // The dashboard is docked into the upper split panel, above the console log.
        this.dashboard = new DashboardControl();
        this.dashboard.Dock = DockStyle.Fill;
        this.splitContainer1.Panel1.Controls.Add(this.dashboard);
        IntegrityChecker.fhq();
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664007), new object[0]);
        // Subscriptions: the dashboard, session host, recorders, feedHost, dataFeed and market
        // data client take Tick, the history provider takes CandleStickLast, and the tick recorder
        // takes CandleStickTick. The market data client is subscribed last.
        this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.dashboard, TickDataKind.Tick));
        this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.historyProvider, TickDataKind.CandleStickLast));
        this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.sessionHost, TickDataKind.Tick));
        if (this.dataRecorder != null)
        {
            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.dataRecorder, TickDataKind.Tick));
        }
        if (this.recordWriter != null)
        {
            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.recordWriter, TickDataKind.Tick));
        }
        if (this.tickRecorder != null)
        {
            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.tickRecorder, TickDataKind.CandleStickTick));
        }
        if (this.feedHost != null)
        {
            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.feedHost, TickDataKind.Tick));
        }
        if (this.dataFeed != null)
        {
            this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.dataFeed, TickDataKind.Tick));
        }
        this.feedDispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(this.marketDataClient, TickDataKind.Tick));
        this.ApplyWindowSettings();
        // HandleFeedCommand calls historyProvider, backfillQueue, feedDispatcher, dashboard and
        // auxiliaryService directly, so isAuthorized is set only once all of them exist.
        this.isAuthorized = true;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664053), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664059), new object[0]);
        FeatureGate.Refresh();
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664041), new object[0]);
    }

    private void OnNoopEvent(object sender, EventArgs e)
    {
    }

    private void AppendConsoleLog(object sender, object data)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663963), new object[0]);
        // Invoke waits for the window's thread, so a pool-thread caller blocks until the text has
        // been appended.
        if (this.InvokeRequired)
        {
            ObjectPairAction handler = new ObjectPairAction(this.AppendConsoleLog);
            this.Invoke(handler, new object[] { sender, data });
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663994), new object[0]);
            return;
        }
        this.AppendConsoleText(data);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130663994), new object[0]);
    }

    private void AppendConsoleText(object data)
    {
        // Non-string data is ignored. Once the box holds more than 50,000 characters it is
        // cleared, so the new text becomes its only content. A line terminator is added unless the
        // text already ends with one.
        string text = data as string;
        if (text == null)
        {
            return;
        }
        if (this.txtConsoleLog.Text.Length > 50000)
        {
            this.txtConsoleLog.Clear();
        }
        if (text.EndsWith(StringTable.LookupString(130614810)))
        {
            this.txtConsoleLog.AppendText(text);
            return;
        }
        this.txtConsoleLog.AppendText(text + StringTable.LookupString(130614810));
    }

    private void ApplyWindowSettings()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664388), new object[0]);
        // Flag E keeps the window above other windows; otherwise TopMost is cleared.
        if (AccountProvider.GetFlagE())
        {
            this.TopLevel = true;
            this.TopMost = true;
        }
        else
        {
            this.TopMost = false;
        }
        AccountProvider.GetFlagD();
        if (AccountProvider.GetFlagA())
        {
            IntegrityChecker.byf();
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664447), new object[0]);
    }

    private void OnLogEvent(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664337), new object[0]);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664379), new object[0]);
    }

    private void ExitApplication(object sender, EventArgs e)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664268), new object[0]);
        // Off the window's thread, services are shut down and Application.Exit is asked to close
        // the windows. The FormClosing handler is still attached at that point, so OnFormClosing
        // may run again on the window's thread.
        if (this.InvokeRequired)
        {
            this.ShutdownServices();
            Application.Exit();
            Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130664297), new object[0]);
            return;
        }
        this.ShutdownServices();
        // On the window's thread, the handler is removed first so that Close does not re-enter
        // OnFormClosing. Environment.Exit(0) then ends the process with code 0.
        this.FormClosing -= OnFormClosing;
        this.Close();
        Environment.Exit(0);
    }
}
#pragma warning restore CS1591
