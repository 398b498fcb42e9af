using System;
using System.Drawing;
using System.Windows.Forms;
using FarsiLibrary.Win;

/// <summary>
/// Window of the tabbed browser. It opens the browser page of the link list in a tab that is
/// refreshed so its session does not close, and sends the browser its refresh countdown every
/// 5 seconds.
/// </summary>
internal sealed class AutoCloseBrowserForm : Form
{
    private TabBrowserControl browser;
    private Timer timer;

    internal AutoCloseBrowserForm(string version, string program)
    {
        this.browser = new TabBrowserControl();
        FATabStrip strip = new FATabStrip();
        strip.Dock = DockStyle.Fill;
        strip.Items.Add(new TabPage2(program, this.browser));
        this.Controls.Add(strip);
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
        this.browser.HandleFeedCommand(EventKind.Selected, -1, sender, e);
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
