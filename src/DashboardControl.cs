internal sealed class DashboardControl : FormBase
{
    private System.ComponentModel.IContainer components;

    private TickerWatchPanel quoteListView;

    private WatchlistPanel3 watchlistPanel3;

    private WatchlistPanel2 watchlistPanel2;

    private TickerWatchPanel tickerWatchPanel;

    private WatchlistManager watchlistManager = WatchlistManager.GetInstance();

    public DashboardControl()
    {
        this.InitializeComponent();
        this.InitializePanels();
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
        this.SuspendLayout();
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.Name = StringTable.LookupString(130551498);
        this.Size = new System.Drawing.Size(356, 254);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Routes feed events to child views. The quote list for tick code 1 is null-checked because
    /// nothing here assigns it.
    /// </summary>
    public override object HandleFeedCommand(EventKind kind, int code, object arg1, object arg2)
    {
        object result = null;
        switch (kind)
        {
            case EventKind.TickData:
                // With no quote list, tick code 1 falls through to the error log. Any code other
                // than 0 or 1 does the same.
                if (code == 1 && this.quoteListView != null)
                {
                    result = this.quoteListView.HandleFeedCommand(kind, code, arg1, arg2);
                }
                else if (code == 0)
                {
                    result = this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                }
                else
                {
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130551527), new object[0]);
                }
                break;
            case EventKind.Refresh:
                result = this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                break;
            case EventKind.BackfillDialog:
                // The panel's result is discarded, so this event always returns null.
                this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                break;
            case EventKind.ConfigChange:
                // Configuration changes fan out to every child view that exists, in this order.
                if (this.quoteListView != null)
                {
                    this.quoteListView.HandleFeedCommand(kind, code, arg1, arg2);
                }
                if (this.watchlistPanel3 != null)
                {
                    this.watchlistPanel3.HandleFeedCommand(kind, code, arg1, arg2);
                }
                if (this.watchlistPanel2 != null)
                {
                    this.watchlistPanel2.HandleFeedCommand(kind, code, arg1, arg2);
                }
                if (this.tickerWatchPanel != null)
                {
                    this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                }
                break;
            case EventKind.GetTickerList:
                result = this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                break;
            case EventKind.ContinueAlert:
                // AlertPopup sends the limits of a price alert, which the ticker panel keeps.
                this.tickerWatchPanel.HandleFeedCommand(kind, code, arg1, arg2);
                break;
            case EventKind.GetWatchlist:
                // The watch list comes from the WatchlistManager singleton, not from a child view.
                WatchlistManager manager = WatchlistManager.GetInstance();
                result = manager.GetWatchEntries();
                break;
        }
        return result;
    }

    /// <summary>
    /// The ticker panel fills what the two tick windows, docked on the right, leave. The tick
    /// windows drop ticks until they are focused, and they are shown from the start.
    /// </summary>
    private void InitializePanels()
    {
        this.tickerWatchPanel = new TickerWatchPanel();
        this.tickerWatchPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.Controls.Add(this.tickerWatchPanel);
        this.watchlistPanel2 = new WatchlistPanel2();
        this.watchlistPanel2.Dock = System.Windows.Forms.DockStyle.Right;
        this.Controls.Add(this.watchlistPanel2);
        this.watchlistPanel3 = new WatchlistPanel3();
        this.watchlistPanel3.Dock = System.Windows.Forms.DockStyle.Right;
        this.Controls.Add(this.watchlistPanel3);
        this.watchlistPanel2.HandleFeedCommand(EventKind.Focus, 1, this, null);
        this.watchlistPanel3.HandleFeedCommand(EventKind.Focus, 1, this, null);
        ThreadHost.Start(new ThreadHost.WorkerCallback(this.PollWatchlists));
    }

    /// <summary>
    /// Polls the tick windows' WatchlistManager entries once a second, off the UI thread, until
    /// the dashboard is disposed. Each entry counts the polls it waits between downloads.
    /// </summary>
    private void PollWatchlists()
    {
        while (!this.IsDisposed)
        {
            this.watchlistManager.PollAll();
            System.Threading.Thread.Sleep(1000);
        }
    }
}
