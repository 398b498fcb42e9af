using System;

/// <summary>
/// One quote RecordWriter passes to the trading platform: symbol, last price and quantity. The time
/// is kept for bars built from history.
/// </summary>
internal sealed class TradeSignal
{
    private string symbol;
    private float price;
    private float amount;
    private DateTime time;

    internal void SetValue(string value)
    {
        this.symbol = value;
    }

    internal void SetValue(float value)
    {
        this.price = value;
    }

    internal void SetValue(DateTime value)
    {
        this.time = value;
    }

    internal void SetAmount(float value)
    {
        this.amount = value;
    }

    internal string GetSymbol()
    {
        return this.symbol;
    }

    internal float GetPrice()
    {
        return this.price;
    }

    internal float GetAmount()
    {
        return this.amount;
    }

    /// <summary>
    /// The tag that would route the quote through CloseOrderWithTag. No caller gives a quote a
    /// tag, so this is always null and every quote goes through CloseOrder.
    /// </summary>
    internal string GetTag()
    {
        return null;
    }
}
