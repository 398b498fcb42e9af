using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using MyFeed.Utils;
using Xunit;

public class ReferenceDataTests
{
    private static DateLabel Day(int year, int month, int day)
    {
        DateLabel label = new DateLabel();
        label.Stamp(new DateTime(year, month, day));
        return label;
    }

    [Fact]
    public void ExchangeSessionIsOpenBetweenItsInclusiveEndsOnTradingDaysOnly()
    {
        ValueTriplet session = new ValueTriplet();
        session.FirstValue(555);
        session.SecondValue(930);
        session.ThirdValue(330);
        MarketSessionFilter filter = new MarketSessionFilter("NSE", session, ExchangeType.Stock,
            new List<DateLabel> { Day(2026, 12, 10) }, new List<DateLabel> { Day(2026, 12, 13) });

        Assert.True(filter.IsOpenAt(new DateTime(2026, 12, 9, 9, 15, 0), true));
        Assert.True(filter.IsOpenAt(new DateTime(2026, 12, 9, 15, 30, 59), true));
        Assert.False(filter.IsOpenAt(new DateTime(2026, 12, 9, 9, 14, 59), true));
        Assert.False(filter.IsOpenAt(new DateTime(2026, 12, 9, 15, 31, 0), true));
        Assert.True(filter.IsOpenAt(new DateTime(2026, 12, 9, 4, 0, 0, DateTimeKind.Utc)));
        Assert.False(filter.IsOpenAt(new DateTime(2026, 12, 10, 10, 0, 0), true));
        Assert.False(filter.IsOpenAt(new DateTime(2026, 12, 12, 10, 0, 0), true));
        Assert.True(filter.IsOpenAt(new DateTime(2026, 12, 13, 10, 0, 0), true));
    }

    [Fact]
    public void FailedCodeListDownloadLeavesTheExpiryTableEmpty()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        typeof(ExpiryCalendar).GetField("codesSource", statics).SetValue(null, "http://localhost:" + port + "/codes");

        typeof(ExpiryCalendar).GetMethod("cnvtNCDEXCodeToNCDEXName", statics).Invoke(null, null);

        Hashtable table = (Hashtable)typeof(ExpiryCalendar).GetField("hashTableNSEnCode", statics).GetValue(null);
        Assert.True(table == null || table.Count == 0);
    }
}
