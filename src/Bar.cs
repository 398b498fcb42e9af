using System;

/// <summary>
/// One price bar. Symbol and venue name it; the record a symbol file holds after its 148-byte
/// FileHeader is 44 bytes: the time as Unix seconds (int), then open, low, high, close and volume
/// as doubles.
/// </summary>
internal sealed class Bar
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

    private string symbol;
    private string venue;
    private DateTime time;
    private double open;
    private double high;
    private double low;
    private double close;
    private double volume;

    internal static int RecordSize()
    {
        return 44;
    }

    /// <summary>
    /// The longest symbol a file header holds.
    /// </summary>
    internal static int MaxSymbolLength()
    {
        return 12;
    }

    internal static int ToUnixSeconds(DateTime value)
    {
        return (int)value.Subtract(Epoch).TotalSeconds;
    }

    internal void Symbol(string value)
    {
        this.symbol = value;
    }

    internal void Venue(string value)
    {
        this.venue = value;
    }

    internal DateTime Time()
    {
        return this.time;
    }

    internal void Time(DateTime value)
    {
        this.time = value;
    }

    internal void Open(float value)
    {
        this.open = value;
    }

    internal void High(float value)
    {
        this.high = value;
    }

    internal void Low(float value)
    {
        this.low = value;
    }

    internal void Close(float value)
    {
        this.close = value;
    }

    internal void Volume(float value)
    {
        this.volume = value;
    }

    internal byte[] Serialize()
    {
        byte[] buffer = new byte[RecordSize()];
        BitConverter.GetBytes(ToUnixSeconds(this.time)).CopyTo(buffer, 0);
        BitConverter.GetBytes(this.open).CopyTo(buffer, 4);
        BitConverter.GetBytes(this.low).CopyTo(buffer, 12);
        BitConverter.GetBytes(this.high).CopyTo(buffer, 20);
        BitConverter.GetBytes(this.close).CopyTo(buffer, 28);
        BitConverter.GetBytes(this.volume).CopyTo(buffer, 36);
        return buffer;
    }

    /// <summary>
    /// Reads the record at pos; null when fewer than RecordSize bytes follow it. Symbol and venue
    /// are not in the record and stay null.
    /// </summary>
    internal static Bar Deserialize(int pos, byte[] buffer)
    {
        if (buffer == null || buffer.Length - pos < RecordSize())
        {
            return null;
        }
        Bar bar = new Bar();
        bar.time = Epoch.AddSeconds(BitConverter.ToInt32(buffer, pos));
        bar.open = BitConverter.ToDouble(buffer, pos + 4);
        bar.low = BitConverter.ToDouble(buffer, pos + 12);
        bar.high = BitConverter.ToDouble(buffer, pos + 20);
        bar.close = BitConverter.ToDouble(buffer, pos + 28);
        bar.volume = BitConverter.ToDouble(buffer, pos + 36);
        return bar;
    }
}
