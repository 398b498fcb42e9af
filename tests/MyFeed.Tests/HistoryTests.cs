using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using NetSQL;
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

    private static object[] Request(string name)
    {
        return new object[] { new ItemKey(name, name, "NSE"), 60u, null };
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
            Assert.Equal("infy", ((ItemKey)((object[])form.Calls[1][2])[0]).GetName());
        }
        finally
        {
            typeof(BackfillQueue).GetField("_stop", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queue, true);
            EventRouter.Register(null);
        }
    }

    [Fact]
    public void AttemptTrackerDownloadsEachStartOnceAndPausesAfterAnEmptyDownload()
    {
        string symbol = Guid.NewGuid().ToString();
        DateTime since = new DateTime(2024, 3, 4, 9, 0, 0);
        List<HistoryRecord> stored = new List<HistoryRecord> { new HistoryRecord() };

        Assert.True(AttemptTracker.TryRegisterAttempt(symbol, since, stored));
        AttemptTracker.MarkBlocked(symbol);
        Assert.False(AttemptTracker.TryRegisterAttempt(symbol.ToUpper(), since.AddDays(1), stored));
        Assert.True(AttemptTracker.TryRegisterAttempt(symbol, since, new List<HistoryRecord>()));
        Assert.True(AttemptTracker.TryRegisterAttempt(symbol, since.AddDays(-1), stored));

        AttemptTracker.RecordSuccess(symbol);
        Assert.False(AttemptTracker.TryRegisterAttempt(symbol, since.AddDays(-2), stored));
    }

    [Fact]
    public void BarTableReusesMarkedRowsAndAnswersQueriesSinceADate()
    {
        string file = Path.Combine(TempFolder(), "INFY");
        string[] names = { "id", "flag", "ticks", "open", "high", "low", "close", "volume" };
        TableBase.CreateTable(names, new[] { typeof(long), typeof(byte), typeof(long), typeof(float), typeof(float), typeof(float), typeof(float), typeof(float) }, 80, file);
        string[] columns = { "ticks", "flag", "open", "high", "low", "close", "volume" };
        DateTime day = new DateTime(2024, 3, 4, 9, 15, 0);
        using (Table table = new Table(file, FileAccess.ReadWrite, FileShare.Read))
        {
            long id = 0;
            for (int i = 0; i < 3; i++)
            {
                table.Insert(columns, new object[] { day.AddMinutes(i).Ticks, (byte)1, 1f, 2f, 0.5f, 1.5f, 100f + i }, ref id);
            }

            // A save from the second bar on marks the rows it replaces, then writes over them.
            table.UpdateRecord(new[] { "flag" }, new object[] { (byte)0 }, "ticks >= " + day.AddMinutes(1).Ticks + " AND ticks <= " + DateTime.MaxValue.Ticks);
            List<Row> reusable = table.Query(new Condition("flag", (byte)0, ConditionOperator.Equal));
            Assert.Equal(2, reusable.Count);
            table.UpdateRecord(columns, new object[] { day.AddMinutes(5).Ticks, (byte)1, 3f, 4f, 2f, 3.5f, 7f }, (long)reusable[0]["id"].Value);
        }

        using (Table table = new Table(file, FileAccess.Read, FileShare.Read))
        {
            List<Row> rows = table.Query(new Condition("ticks", day.AddMinutes(2).Ticks, ConditionOperator.GreaterThanOrEquals));
            Assert.Equal(2, rows.Count);
            Assert.Equal(day.AddMinutes(5).Ticks, (long)rows[0]["ticks"].Value);
            Assert.Equal(3.5f, (float)rows[0]["close"].Value);
            Assert.Equal((byte)0, (byte)rows[1]["flag"].Value);
        }
    }

    [Fact]
    public void SeriesFileOverwritesTheLastBarAndReadsBackEveryBar()
    {
        string folder = TempFolder();
        FileHeader header = new FileHeader();
        header.SetSymbol(string.Empty);
        header.SetPeriod("INFY");
        File.WriteAllBytes(Path.Combine(folder, "INFY2024.hst"), header.ToBytes());
        DateTime time = new DateTime(2024, 3, 4, 9, 15, 0);

        using (SymbolSeries series = new SymbolSeries(folder, "INFY2024.hst"))
        {
            foreach (DateTime t in new[] { time, time.AddMinutes(1), time.AddMinutes(1), time.AddMinutes(2) })
            {
                Bar bar = new Bar();
                bar.Time(t);
                series.AppendRecord(bar);
            }
        }

        FileHeader read;
        List<Bar> bars = SymbolSeries.ReadRecords(folder, "INFY2024.hst", out read);
        Assert.Equal("INFY", read.GetPeriod());
        Assert.Equal(new[] { time, time.AddMinutes(1), time.AddMinutes(2) }, bars.ConvertAll(b => b.Time()));
    }

    [Fact]
    public void PayloadCodecUnpacksAServerReply()
    {
        byte[] data = System.Text.Encoding.ASCII.GetBytes("INFY,20240304,1510.5,1522,1501.25,1519.75,120000\r\n");
        MemoryStream packed = new MemoryStream();
        LzmaEncoder encoder = new LzmaEncoder();
        encoder.SaveToStream(packed);
        packed.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
        encoder.CopyStream(new MemoryStream(data), packed, -1, -1, null);

        Assert.Equal(data, PayloadCodec.Decompress(packed.ToArray()));
    }

    [Fact]
    public void ZipExtractorUnpacksTheEntriesMatchingTheFilter()
    {
        string source = TempFolder();
        File.WriteAllText(Path.Combine(source, "day.csv"), "INFY,1,2");
        File.WriteAllText(Path.Combine(source, "readme.txt"), "x");
        string zip = Path.Combine(TempFolder(), "day.zip");
        new FastZip().CreateZip(zip, source, false, null);
        string target = Path.Combine(TempFolder(), "out");

        ZipExtractor.ExtractArchive(zip, target, @"\.csv$", false);

        Assert.Equal(new[] { "day.csv" }, Array.ConvertAll(Directory.GetFiles(target), Path.GetFileName));
        Assert.Equal("INFY,1,2", File.ReadAllText(Path.Combine(target, "day.csv")));
        Assert.ThrowsAny<Exception>(() => ZipExtractor.ExtractArchive(Path.Combine(source, "readme.txt"), target, null, false));
    }

    [Fact]
    public void TextScannerCutsATableIntoRowsAndCells()
    {
        string page = "<html><table id=a><tr><td>x</td></tr></table>" +
            "<TABLE id=b><tr><td>Date</td><td>Close</td></tr><tr><td><b>4 Mar</b></td><td>1,5</td></tr>" +
            "<tr><td><table><tr><td>inner</td></tr></table></td></tr></TABLE><p>after</p>";

        // As the scrapers do: move to the content of the second table, then cut it at its end.
        string section = page;
        for (int i = 0; i < 2; i++)
        {
            section = section.Substring(TextScanner.FindTag("table", section));
        }
        section = section.Substring(0, TextScanner.FindTag("table", section, 0));
        Assert.StartsWith("<tr><td>Date", section);
        Assert.EndsWith("</table></td></tr>", section);

        List<List<string>> rows = new List<List<string>>();
        int index;
        while ((index = TextScanner.FindTag("tr", section)) != -1)
        {
            section = section.Substring(index);
            int end = TextScanner.FindTagEnd("tr", section);
            string row = section.Substring(0, end);
            section = section.Substring(end);
            List<string> cells = new List<string>();
            while ((index = TextScanner.FindTag("td", row)) != -1)
            {
                row = row.Substring(index);
                end = TextScanner.FindTagEnd("td", row);
                cells.Add(TextScanner.StripTags(row.Substring(0, end)));
                row = row.Substring(end);
            }
            rows.Add(cells);
        }

        Assert.Equal(new[] { "Date", "Close" }, rows[0]);
        Assert.Equal(new[] { "4 Mar", "1,5" }, rows[1]);
        Assert.Equal(-1, TextScanner.FindTagEnd("th", page));
        Assert.Equal(" href=\"/f.csv\"", TextScanner.ExtractValue("<a", "<p><a href=\"/f.csv\">f</a>"));
    }

    [Fact]
    public void ImportersFindHeaderColumnsAndMarketFiles()
    {
        CommaSeparatedList header = new CommaSeparatedList("Date, time ,CLOSE");
        Assert.Equal(1, header.IndexOfItem("Time"));
        Assert.Equal(-1, header.IndexOfItem("Volume"));

        string folder = TempFolder();
        Directory.CreateDirectory(Path.Combine(folder, "HK"));
        File.WriteAllText(Path.Combine(folder, "HK", "00005.txt"), "");
        File.WriteAllText(Path.Combine(folder, "loose.txt"), "");

        Dictionary<string, string> map = FileIndexReader.LoadFileMap(folder);

        Assert.Equal(new[] { "00005" }, new List<string>(map.Keys));
        Assert.Equal(Path.Combine(folder, "HK", "00005.txt") + "|HK", map["00005"]);
    }
}
