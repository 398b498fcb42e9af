/*
 * A fixed-size dialog filled by a WebBrowser that navigates to the URL given to the constructor,
 * with the browser's context menu and drag-and-drop turned off.
 */
using System.Windows.Forms;

public sealed class UrlBrowserForm : Form
{
    private System.ComponentModel.IContainer components;
    private WebBrowser browser;

    public UrlBrowserForm(string url)
    {
        InitializeComponent();
        browser.IsWebBrowserContextMenuEnabled = false;
        browser.AllowWebBrowserDrop = false;
        browser.Navigate(url);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.browser = new WebBrowser();
        this.SuspendLayout();
        this.browser.Dock = DockStyle.Fill;
        this.browser.Location = new System.Drawing.Point(0, 0);
        this.browser.MinimumSize = new System.Drawing.Size(0x14, 20);
        this.browser.Name = "mShowUrlWebBrowser";
        this.browser.Size = new System.Drawing.Size(0x21a, 0x12f);
        this.browser.TabIndex = 0;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(0x21a, 0x12f);
        this.Controls.Add(this.browser);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = "mUrlForm";
        this.Text = "Show Url";
        this.ResumeLayout(false);
    }
}
