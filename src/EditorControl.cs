using System.Windows.Forms;

/// <summary>
/// Hidden companion of one browser tab. It carries the tab's browser and address box and the
/// tab's refresh state: whether refresh is on, the seconds left before the next refresh and the
/// interval in seconds.
/// </summary>
internal sealed class EditorControl : Control
{
    private HtmlBrowser source;
    private TextBox inputBox;
    private bool isFlagged;
    private int offset;
    private int limit;

    internal EditorControl(HtmlBrowser source, TextBox inputBox)
    {
        this.source = source;
        this.inputBox = inputBox;
    }

    internal HtmlBrowser GetSource()
    {
        return this.source;
    }

    internal TextBox GetInputBox()
    {
        return this.inputBox;
    }

    internal void SetInputBox(TextBox inputBox)
    {
        this.inputBox = inputBox;
    }

    internal bool GetIsFlagged()
    {
        return this.isFlagged;
    }

    internal void SetIsFlagged(bool isFlagged)
    {
        this.isFlagged = isFlagged;
    }

    internal int GetOffset()
    {
        return this.offset;
    }

    internal void SetOffset(int offset)
    {
        this.offset = offset;
    }

    internal int GetLimit()
    {
        return this.limit;
    }

    internal void SetLimit(int limit)
    {
        this.limit = limit;
    }
}
