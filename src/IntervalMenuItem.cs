using System.Windows.Forms;

/// <summary>
/// A menu item that carries a refresh interval in seconds.
/// </summary>
internal sealed class IntervalMenuItem : MenuItem
{
    private int interval;

    internal IntervalMenuItem(int seconds)
    {
        this.interval = seconds;
    }

    internal int GetInterval()
    {
        return this.interval;
    }
}
