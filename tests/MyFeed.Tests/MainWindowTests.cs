using System.Collections.Generic;
using Xunit;

public class MainWindowTests
{
    private sealed class Consumer : DataProviderBase
    {
        internal List<object[]> Calls = new List<object[]>();

        public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
        {
            this.Calls.Add(new object[] { kind, code, sender, data });
            return null;
        }
    }

    [Fact]
    public void DispatcherHandsEachRefreshToItsSubscribersAsTickData()
    {
        ot dispatcher = new ot();
        Consumer dashboard = new Consumer();
        Consumer history = new Consumer();
        TickMessage message = new TickMessage();
        dispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(dashboard, TickDataKind.Tick));
        dispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(history, TickDataKind.CandleStickLast));

        dispatcher.HandleFeedCommand(EventKind.WatchlistRefresh, -1, this, message);

        Assert.Equal(new object[] { EventKind.TickData, 0, this, message }, dashboard.Calls[0]);
        Assert.Equal(new object[] { EventKind.TickData, 2, this, message }, history.Calls[0]);
    }

    [Fact]
    public void UnsubscribeDropsEveryBindingOfThatConsumerOnly()
    {
        ot dispatcher = new ot();
        Consumer session = new Consumer();
        Consumer writer = new Consumer();
        dispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.Tick));
        dispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.CandleStickTick));
        dispatcher.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(writer, TickDataKind.Tick));

        dispatcher.HandleFeedCommand(EventKind.UnsubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.Tick));
        dispatcher.HandleFeedCommand(EventKind.WatchlistRefresh, -1, this, new TickMessage());

        Assert.Empty(session.Calls);
        Assert.Single(writer.Calls);
    }
}
