using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

[Collection("EventRouter")]
public class HistoryTests
{
    private sealed class RecordingHost : DataProviderBase
    {
        internal readonly List<object[]> Calls = new List<object[]>();

        public override object HandleFeedCommand(EventKind kind, int code, object sender, object data)
        {
            lock (this.Calls)
            {
                this.Calls.Add(new object[] { kind, code, data });
            }
            return null;
        }
    }

    private static string TempFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        return folder;
    }

    // Like the keys of the watch lists and the ticker list, these carry a code and a group only.
    private static object[] Request(string code)
    {
        return new object[] { new ItemKey(null, code, "NSE"), 60u, null };
    }

    private static string SeriesFolder()
    {
        string folder = TempFolder();
        FileHeader header = new FileHeader();
        header.SetSymbol(string.Empty);
        header.SetPeriod("INFY");
        File.WriteAllBytes(Path.Combine(folder, "INFY2024.hst"), header.ToBytes());
        return folder;
    }

    private static Bar NewBar(DateTime time)
    {
        Bar bar = new Bar();
        bar.Time(time);
        return bar;
    }

    [Fact]
    public void BackfillQueueHandsOnOnlyTheNewestRequestPerSymbol()
    {
        RecordingHost form = new RecordingHost();
        EventRouter.Register(form);
        BackfillQueue queue = new BackfillQueue();
        MethodInfo enqueue = typeof(BackfillQueue).GetMethod("Enqueue", BindingFlags.NonPublic | BindingFlags.Instance);
        try
        {
            // Held as one burst, so the worker takes none of them before the last arrives.
            lock (queue)
            {
                enqueue.Invoke(queue, new object[] { EventKind.Backfill_Int, 5, this, Request("INFY") });
                enqueue.Invoke(queue, new object[] { EventKind.Backfill_Int, 7, this, Request("TCS") });
                enqueue.Invoke(queue, new object[] { EventKind.Backfill_Int, 9, this, Request("infy") });
            }
            for (int i = 0; i < 50 && form.Calls.Count < 2; i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(600);

            Assert.Equal(2, form.Calls.Count);
            Assert.Equal(new object[] { EventKind.Backfill, 7 }, new[] { form.Calls[0][0], form.Calls[0][1] });
            Assert.Equal(new object[] { EventKind.Backfill, 9 }, new[] { form.Calls[1][0], form.Calls[1][1] });
            Assert.Equal("infy", ((ItemKey)((object[])form.Calls[1][2])[0]).GetCode());
        }
        finally
        {
            typeof(BackfillQueue).GetField("_stop", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queue, true);
            EventRouter.Register(null);
        }
    }

    [Fact]
    public void SeriesFileOverwritesTheLastBarAndReadsBackEveryBar()
    {
        string folder = SeriesFolder();
        DateTime time = new DateTime(2024, 3, 4, 9, 15, 0);

        using (SymbolSeries series = new SymbolSeries(folder, "INFY2024.hst"))
        {
            foreach (DateTime t in new[] { time, time.AddMinutes(1), time.AddMinutes(1), time.AddMinutes(2) })
            {
                series.AppendRecord(NewBar(t));
            }
        }

        FileHeader read;
        List<Bar> bars = SymbolSeries.ReadRecords(folder, "INFY2024.hst", out read);
        Assert.Equal("INFY", read.GetPeriod());
        Assert.Equal(new[] { time, time.AddMinutes(1), time.AddMinutes(2) }, bars.ConvertAll(b => b.Time()));
    }

    [Fact]
    public void BackfillReplacesTheTailAndKeepsEveryOlderBar()
    {
        string folder = SeriesFolder();
        DateTime time = new DateTime(2024, 3, 4, 9, 14, 0);

        using (SymbolSeries series = new SymbolSeries(folder, "INFY2024.hst"))
        {
            for (int i = 0; i < 5; i++)
            {
                series.AppendRecord(NewBar(time.AddMinutes(i)));
            }
            // 09:16-09:17 into 09:14-09:18, then a bar older than the first record.
            series.ReplaceTail(new List<Bar> { NewBar(time.AddMinutes(2)), NewBar(time.AddMinutes(3)) });
            series.ReplaceTail(new List<Bar> { NewBar(time.AddMinutes(-1)) });
            // Bars past the last record, then the last bar again: it overwrites that record.
            series.ReplaceTail(new List<Bar> { NewBar(time.AddMinutes(5)), NewBar(time.AddMinutes(6)) });
            series.AppendRecord(NewBar(time.AddMinutes(6)));
        }

        FileHeader read;
        List<Bar> bars = SymbolSeries.ReadRecords(folder, "INFY2024.hst", out read);
        Assert.Equal(new[] { -1, 0, 1, 2, 3, 4, 5, 6 }, bars.ConvertAll(b => (int)(b.Time() - time).TotalMinutes));
    }
}
