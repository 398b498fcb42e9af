using System;
using Xunit;

[Collection("EventRouter")]
public class DashboardTests
{
    private sealed class Host : DataProviderBase
    {
    }

    [Fact]
    public void PriceAlertFiresAtOrBeyondItsLimitsAndNotBetweenThem()
    {
        AlertRule rule = new AlertRule("ACC", "GOLD");
        rule.SetThresholds(10f, 50f, AlertKind.NoAction);
        Assert.True(rule.CheckValue(10f));
        Assert.True(rule.CheckValue(4f));
        Assert.True(rule.CheckValue(50f));
        Assert.True(rule.CheckValue(61f));
        Assert.False(rule.CheckValue(30f));
    }

    [Fact]
    public void PriceAlertLimitOfZeroSwitchesThatSideOff()
    {
        AlertRule rule = new AlertRule("ACC", "GOLD");
        rule.SetThresholds(0f, 50f, AlertKind.NoAction);
        Assert.False(rule.CheckValue(1f));
        Assert.True(rule.CheckValue(50f));
        rule.SetThresholds(10f, 0f, AlertKind.NoAction);
        Assert.False(rule.CheckValue(1000f));
        Assert.True(rule.CheckValue(10f));
    }

    [Fact]
    public void QuoteEntryWithIntervalTwoRefreshesOnEveryThirdPoll()
    {
        // A refresh starts with the login, whose settings lookup throws here, so a poll that
        // refreshes the entry throws and a poll that only counts does not.
        WatchlistManager manager = WatchlistManager.GetInstance();
        Host host = new Host();
        manager.AddEntry(new TickMessage(), "quotes", host, 2, SourceKind.Subscription);
        try
        {
            for (int round = 0; round < 2; round++)
            {
                manager.PollAll();
                manager.PollAll();
                Assert.ThrowsAny<Exception>(() => manager.PollAll());
            }
        }
        finally
        {
            manager.RemoveEntries(host);
        }
    }
}
