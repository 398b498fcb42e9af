/*
 * Holds one price row for a symbol (name, low, high, open and close prices, volume, a day count
 * and a timestamp) behind paired get and set methods. ToLine turns the main values into one
 * comma-separated line.
 */
using System;

internal sealed class DataRecord
{
    string _Symbol;
    string _Name;
    float _Low;
    float _High;
    float _Open;
    float _Close;
    int _Volume;
    int _DayCount;
    /// <summary>
    /// Set from the local clock when the record is created, so a record whose timestamp is never
    /// set carries its construction time.
    /// </summary>
    DateTime _Timestamp = DateTime.Now;

    internal DataRecord()
    {
    }

    internal string GetName()
    {
        return _Name;
    }

    internal void SetName(string value)
    {
        _Name = value;
    }

    internal string GetSymbol()
    {
        return _Symbol;
    }

    internal void SetSymbol(string value)
    {
        _Symbol = value;
    }

    internal float GetLow()
    {
        return _Low;
    }

    internal void SetLow(float value)
    {
        _Low = value;
    }

    internal float GetHigh()
    {
        return _High;
    }

    internal void SetHigh(float value)
    {
        _High = value;
    }

    internal float GetOpen()
    {
        return _Open;
    }

    internal void SetOpen(float value)
    {
        _Open = value;
    }

    internal float GetClose()
    {
        return _Close;
    }

    internal void SetClose(float value)
    {
        _Close = value;
    }

    internal int GetVolume()
    {
        return _Volume;
    }

    internal void SetVolume(int value)
    {
        _Volume = value;
    }

    internal int GetDayCount()
    {
        return _DayCount;
    }

    internal void SetDayCount(int value)
    {
        _DayCount = value;
    }

    internal DateTime GetTimestamp()
    {
        return _Timestamp;
    }

    internal void SetTimestamp(DateTime value)
    {
        _Timestamp = value;
    }

    /// <summary>
    /// The record as one comma-separated line: symbol, name, open, high, low, close, volume.
    /// </summary>
    internal string ToLine()
    {
        // string.Join calls ToString on each boxed value, so a null symbol or name becomes an
        // empty field and the floats use the current culture's number format. DayCount and
        // Timestamp are not written. For example, symbol X, name Y, open 1.5, high 2, low 1, close
        // 1.75 and volume 300 give "X,Y,1.5,2,1,1.75,300".
        return string.Join(",", new object[] { this.GetSymbol(), this.GetName(), this.GetOpen(), this.GetHigh(), this.GetLow(), this.GetClose(), this.GetVolume() });
    }
}
