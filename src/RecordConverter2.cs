/*
 * Turns TrackRecord quotes into HistoryRecord bars, singly or for a whole TickMessage, keeping
 * only bars with plausible dates and prices.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordConverter2
{
    public RecordConverter2()
    {
    }
    /// <summary>
    /// Volume comes from AverageValue, the timestamp field from ms, and the average from Weight
    /// only when Weight is at least zero, otherwise it stays 0; the sequence is never set.
    /// </summary>
    internal static HistoryRecord FromQuote(TrackRecord B, uint ms)
    {
        HistoryRecord d = new HistoryRecord();
        d.SetSymbol(B.ShortTitle());
        d.SetName(B.Title().ToString());
        d.SetClose(B.CloseValue());
        d.SetOpen(B.OpenValue());
        d.SetHigh(B.HighValue());
        d.SetLow(B.LowValue());
        d.SetVolume(B.AverageValue());
        d.SetYear((ushort)(B.Timestamp().Year));
        d.SetMonth((byte)B.Timestamp().Month);
        d.SetDay((byte)B.Timestamp().Day);
        d.SetHour((byte)B.Timestamp().Hour);
        d.SetMinute((byte)B.Timestamp().Minute);
        d.SetSecond((byte)B.Timestamp().Second);
        d.SetToken(ms);
        d.SetMillisecond((ushort)B.Timestamp().Millisecond);
        if (B.Weight() >= 0)
        {
            d.SetAverage(B.Weight());
        }
        return d;
    }

    internal static List<HistoryRecord> FromQuoteCollection(TickMessage W, uint ms)
    {
        List<HistoryRecord> Channel = new List<HistoryRecord>();
        HistoryRecord d;
        foreach (TrackRecord B in W.GetItems())
        {
            d = FromQuote(B, ms);
            // Drops bars dated 100 or more years before the current year (a year-1 timestamp, for
            // example), any non-positive open, high, low or close, or a quote without an alert;
            // each dropped bar is logged by name.
            if (d.GetYear() <= (DateTime.Now.Year - 100) || d.GetClose() <= 0 || d.GetOpen() <= 0 || d.GetHigh() <= 0 || d.GetLow() <= 0 || !B.HasAlert())
            {
                Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130592093), new object[] { d.GetName() });
                continue;
            }
            else
            {
                Channel.Add(d);
            }
        }
        return Channel;
    }
}
