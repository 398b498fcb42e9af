using System;
using System.Drawing;
using System.Windows.Forms;
using FarsiLibrary.Win;

/// <summary>
/// Window of the tabbed browser. It opens the browser page of the link list in a tab that is
/// refreshed so its session does not close, sends the browser the 5-second refresh countdown, and
/// gives it back, forward, close-tab and search commands from its tool strip.
/// </summary>
internal sealed class AutoCloseBrowserForm : Form
{
    private FATabStrip strip;
    private TabPage2 page;
    private TabBrowserControl browser;
    private ToolStrip tools;
    private ToolStripTextBox searchBox;
    private Timer timer;

    internal AutoCloseBrowserForm(string version, string program)
    {
        this.browser = new TabBrowserControl();
        this.page = new TabPage2(program, this.browser);
        this.strip = new FATabStrip();
        this.strip.Dock = DockStyle.Fill;
        this.strip.Items.Add(this.page);
        this.searchBox = new ToolStripTextBox();
        this.searchBox.KeyUp += this.searchBox_KeyUp;
        this.tools = new ToolStrip();
        this.tools.Items.Add("Back", null, delegate { this.browser.HandleFeedCommand(EventKind.Back, -1, this, null); });
        this.tools.Items.Add("Forward", null, delegate { this.browser.HandleFeedCommand(EventKind.Next, -1, this, null); });
        this.tools.Items.Add("Close Tab", null, delegate { this.browser.HandleFeedCommand(EventKind.Close, -1, this, null); });
        this.tools.Items.Add(this.searchBox);
        this.Controls.Add(this.strip);
        this.Controls.Add(this.tools);
        this.ClientSize = new Size(800, 600);
        this.Text = program + " " + version;

        // Open flags the new tab for refresh.
        this.browser.HandleFeedCommand(EventKind.Open, -1, this, ResourceLookup.ReadSectionTwo().Url);
        this.timer = new Timer();
        this.timer.Interval = 5000;
        this.timer.Tick += this.timer_Tick;
        this.timer.Start();
    }

    private void timer_Tick(object sender, EventArgs e)
    {
        this.page.HandleFeedCommand(EventKind.Selected, -1, sender, e);
    }

    /// <summary>
    /// Enter opens a search tab for the typed name.
    /// </summary>
    private void searchBox_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            this.browser.HandleFeedCommand(EventKind.Find, -1, this.searchBox.Text, "find_Mash");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.timer.Dispose();
        }
        base.Dispose(disposing);
    }
}
