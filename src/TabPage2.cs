using System.Windows.Forms;

/// <summary>
/// A tab page holding one control, filling the page. Feed commands sent to the page go on to that
/// control when it takes them.
/// </summary>
internal sealed class TabPage2 : FarsiLibrary.Win.FATabStripItem
{
    internal TabPage2(string title) : base(title)
    {
    }

    internal TabPage2(string title, Control control) : base(title)
    {
        control.Dock = DockStyle.Fill;
        this.Controls.Add(control);
    }

    internal string Title
    {
        get { return this.Text; }
        set { this.Text = value; }
    }

    /// <summary>
    /// The control the page holds, or null while it is empty.
    /// </summary>
    internal Control GetControl()
    {
        return this.Controls.Count == 0 ? null : this.Controls[0];
    }

    internal object HandleFeedCommand(EventKind kind, int code, object sender, object data)
    {
        IWatchlistHost host = this.GetControl() as IWatchlistHost;
        return host == null ? null : host.HandleFeedCommand(kind, code, sender, data);
    }
}
