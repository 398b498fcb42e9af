using System;
using System.Collections.Generic;
using Xunit;

public class LiveFeedTests
{
    private static TrackRecord Quote(string title, float prior, float price, float delta, bool locked)
    {
        TrackRecord record = new TrackRecord();
        record.Title(title);
        record.ShortTitle("NSE");
        record.CurrentPrice(prior);
        record.CurrentPrice(price);
        record.Delta(delta);
        record.IsLocked(locked);
        return record;
    }

    private static TickMessage Message(params TrackRecord[] records)
    {
        TickMessage message = new TickMessage();
        message.SetItems(new List<TrackRecord>(records));
        return message;
    }

    [Fact]
    public void PlatformBridgeSendsOnlyQuotesThatMovedTradedOrAreLocked()
    {
        TickMessage message = Message(
            Quote("FLAT", 10f, 10f, 0f, false),
            Quote("MOVED", 10f, 11f, 0f, false),
            Quote("TRADED", 10f, 10f, 5f, false),
            Quote("LOCKED", 10f, 10f, 0f, true),
            Quote("NOPRICE", 10f, 0f, 5f, true));

        List<TradeSignal> signals = RecordConverter.BuildPositionItems(message, false);

        Assert.Equal(new[] { "MOVED", "TRADED", "LOCKED" }, signals.ConvertAll(s => s.fmo()).ToArray());
        Assert.Equal(11f, signals[0].fmp());
        Assert.Equal(5f, signals[1].dkr());
        Assert.Null(signals[0].fmq());
    }

    [Fact]
    public void PlugInTicksCarryTheBarIntervalAndTheQuoteValues()
    {
        TrackRecord record = Quote("INFY", 0f, 10.6f, 0f, false);
        record.Timestamp(new DateTime(2024, 3, 15, 9, 31, 0));
        record.OpenValue(10.5f);
        record.HighValue(10.75f);
        record.LowValue(10.25f);
        record.CloseValue(10.6f);
        record.AverageValue(1200f);
        record.Weight(-1f);
        record.HasAlert(true);

        HistoryRecord bar = RecordConverter2.FromQuoteCollection(Message(record), 60u)[0];

        Assert.Equal("INFY", bar.GetName());
        Assert.Equal("NSE", bar.GetSymbol());
        Assert.Equal(60u, bar.GetToken());
        Assert.Equal(10.25f, bar.GetLow());
        Assert.Equal(1200f, bar.GetVolume());
        Assert.Equal(0f, bar.GetAverage());
        Assert.Equal(31, bar.GetMinute());
    }
}
