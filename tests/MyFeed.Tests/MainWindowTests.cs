using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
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

    /// <summary>
    /// A main form whose constructor has not run (it starts with a string lookup), holding only the
    /// licence state given.
    /// </summary>
    private static MainForm2 FormWithLicence(bool authorized, LicenseStatus status, EntryKind features, DateTime buildExpiry)
    {
        MainForm2 form = (MainForm2)FormatterServices.GetUninitializedObject(typeof(MainForm2));
        GC.SuppressFinalize(form);
        foreach (KeyValuePair<string, object> field in new Dictionary<string, object> { { "isAuthorized", authorized }, { "licenseStatus", status }, { "enabledFeatures", features }, { "buildExpiry", buildExpiry } })
        {
            typeof(MainForm2).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, field.Value);
        }
        return form;
    }

    [Fact]
    public void MainFormDispatchesNothingUntilTheLicenceHasStartedItsServices()
    {
        MainForm2 form = FormWithLicence(false, LicenseStatus.Allow, EntryKind.Equity, DateTime.Now.AddDays(30));

        Assert.Null(form.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
    }

    [Fact]
    public void LifetimeLicenceOutlivesTheBuildExpiry()
    {
        MainForm2 form = FormWithLicence(true, LicenseStatus.Allow, EntryKind.LifeTimePackage, DateTime.Now.AddDays(-1));

        Assert.Same(form, form.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
        Assert.True(form.IsAuthorized());
    }
}
