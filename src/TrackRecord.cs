using System;

/// <summary>
/// One watched instrument's latest quote. Setting CurrentPrice keeps the price it replaces as
/// PriorPrice, and setting LatestValue keeps the value it replaces as PreviousValue, so a reader can
/// tell whether an update changed them.
/// </summary>
internal sealed class TrackRecord
{
    private string title;
    private string shortTitle;
    private string notes;
    private object tag;
    private bool isActive;
    private bool hasAlert;
    private bool isLocked;
    private DateTime timestamp;
    private float delta;
    private float openValue;
    private float highValue;
    private float lowValue;
    private float closeValue;
    private float averageValue;
    private float weight;
    private float currentPrice;
    private float priorPrice;
    private float latestValue;
    private float previousValue;

    internal string Title()
    {
        return this.title;
    }

    internal void Title(string value)
    {
        this.title = value;
    }

    internal string ShortTitle()
    {
        return this.shortTitle;
    }

    internal void ShortTitle(string value)
    {
        this.shortTitle = value;
    }

    internal string Notes()
    {
        return this.notes;
    }

    internal void Notes(string value)
    {
        this.notes = value;
    }

    internal object Tag()
    {
        return this.tag;
    }

    internal void Tag(object value)
    {
        this.tag = value;
    }

    internal void IsActive(bool value)
    {
        this.isActive = value;
    }

    internal bool HasAlert()
    {
        return this.hasAlert;
    }

    internal void HasAlert(bool value)
    {
        this.hasAlert = value;
    }

    internal bool IsLocked()
    {
        return this.isLocked;
    }

    internal void IsLocked(bool value)
    {
        this.isLocked = value;
    }

    internal DateTime Timestamp()
    {
        return this.timestamp;
    }

    internal void Timestamp(DateTime value)
    {
        this.timestamp = value;
    }

    internal float Delta()
    {
        return this.delta;
    }

    internal void Delta(float value)
    {
        this.delta = value;
    }

    internal float OpenValue()
    {
        return this.openValue;
    }

    internal void OpenValue(float value)
    {
        this.openValue = value;
    }

    internal float HighValue()
    {
        return this.highValue;
    }

    internal void HighValue(float value)
    {
        this.highValue = value;
    }

    internal float LowValue()
    {
        return this.lowValue;
    }

    internal void LowValue(float value)
    {
        this.lowValue = value;
    }

    internal float CloseValue()
    {
        return this.closeValue;
    }

    internal void CloseValue(float value)
    {
        this.closeValue = value;
    }

    internal float AverageValue()
    {
        return this.averageValue;
    }

    internal void AverageValue(float value)
    {
        this.averageValue = value;
    }

    internal float Weight()
    {
        return this.weight;
    }

    internal void Weight(float value)
    {
        this.weight = value;
    }

    internal float CurrentPrice()
    {
        return this.currentPrice;
    }

    internal void CurrentPrice(float value)
    {
        this.priorPrice = this.currentPrice;
        this.currentPrice = value;
    }

    internal float PriorPrice()
    {
        return this.priorPrice;
    }

    internal float LatestValue()
    {
        return this.latestValue;
    }

    internal void LatestValue(float value)
    {
        this.previousValue = this.latestValue;
        this.latestValue = value;
    }

    internal float PreviousValue()
    {
        return this.previousValue;
    }
}
