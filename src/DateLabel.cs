using System;

/// <summary>
/// A dated entry of the settings file, such as an exchange holiday: its label and its date.
/// </summary>
internal sealed class DateLabel
{
    private string label;

    private DateTime stamp;

    internal DateLabel()
    {
    }

    internal void Label(string value)
    {
        this.label = value;
    }

    internal DateTime Stamp()
    {
        return this.stamp;
    }

    internal void Stamp(DateTime value)
    {
        this.stamp = value;
    }
}
