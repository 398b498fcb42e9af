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

    /// <summary>
    /// A main form whose constructor has not run (it starts with a string lookup), holding only the
    /// licence state given and its quote dispatcher.
    /// </summary>
    private static MainForm2 FormWithLicence(bool authorized, LicenseStatus status, EntryKind features, DateTime buildExpiry)
    {
        MainForm2 form = (MainForm2)FormatterServices.GetUninitializedObject(typeof(MainForm2));
        GC.SuppressFinalize(form);
        typeof(MainForm2).GetField("feedDispatcher", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new ot());
        foreach (KeyValuePair<string, object> field in new Dictionary<string, object> { { "isAuthorized", authorized }, { "licenseStatus", status }, { "enabledFeatures", features }, { "buildExpiry", buildExpiry } })
        {
            typeof(MainForm2).GetField(field.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, field.Value);
        }
        return form;
    }

    [Fact]
    public void MainFormHandsEachRefreshToItsSubscribersAsTickData()
    {
        MainForm2 form = FormWithLicence(true, LicenseStatus.Allow, EntryKind.Equity, DateTime.Now.AddDays(30));
        Consumer dashboard = new Consumer();
        Consumer history = new Consumer();
        TickMessage message = new TickMessage();
        form.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(dashboard, TickDataKind.Tick));
        form.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(history, TickDataKind.CandleStickLast));

        form.HandleFeedCommand(EventKind.WatchlistRefresh, -1, this, message);

        Assert.Equal(new object[] { EventKind.TickData, 0, this, message }, dashboard.Calls[0]);
        Assert.Equal(new object[] { EventKind.TickData, 2, this, message }, history.Calls[0]);
    }

    [Fact]
    public void MainFormUnsubscribeDropsEveryBindingOfThatConsumerOnly()
    {
        MainForm2 form = FormWithLicence(true, LicenseStatus.Allow, EntryKind.Equity, DateTime.Now.AddDays(30));
        Consumer session = new Consumer();
        Consumer writer = new Consumer();
        form.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.Tick));
        form.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.CandleStickTick));
        form.HandleFeedCommand(EventKind.SubscribeWatch, -1, null, new ItemBinding(writer, TickDataKind.Tick));

        form.HandleFeedCommand(EventKind.UnsubscribeWatch, -1, null, new ItemBinding(session, TickDataKind.Tick));
        form.HandleFeedCommand(EventKind.WatchlistRefresh, -1, this, new TickMessage());

        Assert.Empty(session.Calls);
        Assert.Single(writer.Calls);
    }

    [Fact]
    public void MainFormDispatchesNothingUntilTheLicenceHasStartedItsServices()
    {
        MainForm2 form = FormWithLicence(false, LicenseStatus.Allow, EntryKind.Equity, DateTime.Now.AddDays(30));

        Assert.Null(form.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
    }

    [Fact]
    public void OnlyALifetimeLicenceOutlivesTheBuildExpiry()
    {
        MainForm2 lifetime = FormWithLicence(true, LicenseStatus.Allow, EntryKind.LifeTimePackage, DateTime.Now.AddDays(-1));
        Assert.Same(lifetime, lifetime.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
        Assert.True(lifetime.IsAuthorized());

        // The refusal then tells the user in looked-up text, which throws here.
        MainForm2 yearly = FormWithLicence(true, LicenseStatus.Allow, EntryKind.Equity, DateTime.Now.AddDays(-1));
        Assert.ThrowsAny<Exception>(() => yearly.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
        Assert.False(yearly.IsAuthorized());
        Assert.Null(yearly.HandleFeedCommand(EventKind.GetMainWindow, -1, null, null));
    }
}
