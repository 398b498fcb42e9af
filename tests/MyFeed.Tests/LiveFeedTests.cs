using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

[Collection("EventRouter")]
public class LiveFeedTests
{
    private sealed class Panel : DataProviderBase
    {
    }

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

    private static HistoryRecord Minute(int minute, float open, float high, float low, float close)
    {
        HistoryRecord record = new HistoryRecord();
        record.SetName("infy");
        record.SetSymbol("NSE");
        record.SetYear(2024);
        record.SetMonth(3);
        record.SetDay(15);
        record.SetHour(9);
        record.SetMinute((byte)minute);
        record.SetSecond(40);
        record.SetOpen(open);
        record.SetHigh(high);
        record.SetLow(low);
        record.SetClose(close);
        record.SetVolume(500f);
        return record;
    }

    private static double[] Prices(Bar bar)
    {
        byte[] bytes = bar.Serialize();
        Assert.Equal(Bar.RecordSize(), bytes.Length);
        return new[] { BitConverter.ToDouble(bytes, 4), BitConverter.ToDouble(bytes, 12), BitConverter.ToDouble(bytes, 20), BitConverter.ToDouble(bytes, 28), BitConverter.ToDouble(bytes, 36) };
    }

    [Fact]
    public void BarsWriteOpenLowHighCloseVolumeAndDropInconsistentRows()
    {
        List<HistoryRecord> records = new List<HistoryRecord> { Minute(31, 10f, 12f, 9f, 11f), Minute(32, 10f, 9f, 12f, 11f) };
        List<Bar> bars = BarAggregator.ToSummaryRows(records);
        Assert.Single(bars);
        Assert.Equal(new double[] { 10, 9, 12, 11, 500 }, Prices(bars[0]));
        Assert.Equal(new DateTime(2024, 3, 15, 9, 31, 0), Bar.Deserialize(0, bars[0].Serialize()).Time());

        List<Tick> ticks = new List<Tick> { new Tick("INFY", "NSE", new DateTime(2024, 3, 15, 9, 31, 0), 10f, 12f, 9f, 11f, 500f, 0f), new Tick("X", "NSE", DateTime.Now, 10f, 9f, 12f, 11f, 1f, 0f) };
        bars = BarAggregator.ToSummaryRows(ticks);
        Assert.Single(bars);
        Assert.Equal(new double[] { 10, 9, 12, 11, 500 }, Prices(bars[0]));
    }

    [Fact]
    public void QuoteSubscriptionsAreListedAndDroppedByTheirHost()
    {
        WatchlistManager manager = WatchlistManager.GetInstance();
        Panel panel = new Panel();
        manager.AddEntry(Message(Quote("VOD.L", 0f, 1f, 0f, false)), "quotes", panel, int.MaxValue, SourceKind.Stock);
        try
        {
            Assert.Contains(manager.GetWatchEntries(), key => key.GetCode() == "VOD.L" && key.GetGroup() == "NSE");
        }
        finally
        {
            manager.RemoveEntries(panel);
        }
        Assert.DoesNotContain(manager.GetWatchEntries(), key => key.GetCode() == "VOD.L");
    }

    [Fact]
    public void ScriptGuardHoldsItsNameForOneHolderUntilDisposed()
    {
        ScriptHost first = new ScriptHost("live-feed-test");
        Assert.False(SessionTracker.Lock(first));
        first.Dispose();

        // Still held, this would wait a minute and throw.
        ScriptHost second = new ScriptHost("live-feed-test");
        first.Dispose();
        SessionTracker.Release(first);
        Assert.False(SessionTracker.Lock(first));
        second.Dispose();
        Assert.True(SessionTracker.Lock(first));
        SessionTracker.Release(first);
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

        Assert.Equal(new[] { "MOVED", "TRADED", "LOCKED" }, signals.ConvertAll(s => s.GetSymbol()).ToArray());
        Assert.Equal(11f, signals[0].GetPrice());
        Assert.Equal(5f, signals[1].GetAmount());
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

    [Fact]
    public void FeedServerHandsEachSubscriberTheWholeBackfill()
    {
        // The constructor reads the service address, a hidden string, so the host is made without it.
        FeedHost host = (FeedHost)FormatterServices.GetUninitializedObject(typeof(FeedHost));
        List<FeedSnapshot> subscribers = new List<FeedSnapshot> { new FeedSnapshot(), new FeedSnapshot() };
        subscribers[0].SetSource("100001");
        subscribers[1].SetSource("100002");
        foreach (KeyValuePair<string, object> field in new Dictionary<string, object> { { "subscribers", subscribers }, { "syncRoot", new object() }, { "serviceState", ServiceState2.Open } })
        {
            typeof(FeedHost).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(host, field.Value);
        }

        host.HandleFeedCommand(EventKind.Backfill, 1, null, new List<HistoryRecord> { Minute(31, 10f, 12f, 9f, 11f), Minute(32, 11f, 13f, 10f, 12f) });

        foreach (FeedSnapshot subscriber in subscribers)
        {
            AceWCFFeed.FeedData data = host.GetFeedData(subscriber.GetSource());
            Assert.Equal(new[] { 11f, 12f }, data.DataList.ConvertAll(tick => tick.Close).ToArray());
        }
    }
}
