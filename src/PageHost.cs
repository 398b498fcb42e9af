using System.Windows.Forms;

/// <summary>
/// A tab page holding one settings page, filling the tab. Commands sent to the tab go on to the
/// page, so a dialog can validate and save its tabs one by one.
/// </summary>
internal sealed class PageHost : TabPage
{
    private FormBase page;

    internal PageHost(string title, FormBase page) : base(title)
    {
        this.page = page;
        page.Dock = DockStyle.Fill;
        this.Controls.Add(page);
    }

    internal object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        return this.page.HandleFeedCommand(kind, code, sender, data);
    }
}
