using System;
using System.Collections.Generic;
using Xunit;

public class RecordFormatTests
{
    private static HistoryRecord Bar(string symbol, string name, float close)
    {
        HistoryRecord record = new HistoryRecord();
        record.SetSymbol(symbol);
        record.SetName(name);
        record.SetYear(2024);
        record.SetMonth(3);
        record.SetDay(15);
        record.SetHour(9);
        record.SetMinute(30);
        record.SetOpen(1.5f);
        record.SetHigh(2.5f);
        record.SetLow(0.5f);
        record.SetClose(close);
        record.SetVolume(1000f);
        record.SetAverage(7f);
        return record;
    }

    [Fact]
    public void HistoryRecordRoundTripsThrough84Bytes()
    {
        byte[] bytes = HistoryRecord.Serialize(Bar("NIFTY", "Nifty 50", 2f));
        Assert.Equal(84, HistoryRecord.RecordSize());
        Assert.Equal(84, bytes.Length);
        Assert.Equal(2024, BitConverter.ToUInt16(bytes, 49));

        HistoryRecord back = HistoryRecord.Parse(bytes);
        Assert.Equal("NIFTY", back.GetSymbol());
        Assert.Equal("Nifty 50", back.GetName());
        Assert.Equal(15, back.GetDay());
        Assert.Equal(2f, back.GetClose());
        Assert.Equal(7f, back.GetAverage());
    }

    [Fact]
    public void HistoryRecordRefusesASymbolWithNoRoomForItsTerminator()
    {
        Assert.Null(HistoryRecord.Serialize(Bar("ABCDEFGHIJKLMNO", "x", 1f)));
        Assert.NotNull(HistoryRecord.Serialize(Bar("ABCDEFGHIJKLMN", "x", 1f)));
    }

    [Fact]
    public void HistoryRecordsSortByName()
    {
        List<HistoryRecord> list = new List<HistoryRecord> { Bar("A", "c", 1f), Bar("B", "a", 1f), Bar("C", "b", 1f) };
        list.Sort();
        Assert.Equal(new[] { "B", "C", "A" }, list.ConvertAll(r => r.GetSymbol()).ToArray());
    }

    [Fact]
    public void FeedRecordFramesKindSymbolAndRecord()
    {
        byte[] bytes = FeedRecord.Serialize(new FeedRecord(MessageType.Spot, "SPOT", Bar("X", "y", 3f)));
        Assert.Equal(257 + 84, bytes.Length);
        Assert.Equal((byte)MessageType.Spot, bytes[0]);

        FeedRecord back = FeedRecord.Deserialize(bytes);
        Assert.Equal(MessageType.Spot, back.GetKind());
        Assert.Equal("SPOT", back.GetSymbol());
        Assert.Equal(3f, back.GetSettings().GetClose());
        Assert.Null(FeedRecord.Deserialize(new byte[bytes.Length - 1]));
    }

    [Fact]
    public void HistoryPacketFramesHeaderAndRecords()
    {
        HistoryPacket packet = new HistoryPacket();
        packet.SetKind(MessageType.History);
        packet.SetMode(PacketFlag.Partial);
        packet.SetSequence(7);
        packet.SetRecords(new List<HistoryRecord> { Bar("A", "a", 1f), Bar("B", "b", 2f) });
        byte[] bytes = HistoryPacket.Serialize(packet);
        Assert.Equal(8 + 2 * 84, bytes.Length);

        HistoryPacket back = HistoryPacket.Deserialize(bytes);
        Assert.Equal(MessageType.History, back.GetKind());
        Assert.Equal(PacketFlag.Partial, back.GetMode());
        Assert.Equal(7, back.GetSequence());
        Assert.Equal("B", back.GetRecords()[1].GetSymbol());

        Array.Resize(ref bytes, bytes.Length - 1);
        Assert.Null(HistoryPacket.Deserialize(bytes));
    }

    [Fact]
    public void QuoteParsesItsTextFormAndRoundTripsItsBinaryForm()
    {
        Quote quote = Quote.ParseQuote("INFY,60,10.5,100,10.75,200,10.6,50");
        Assert.Equal("INFY", quote.GetSymbol());
        Assert.Equal(new DateTime(2010, 1, 1, 0, 1, 0), quote.GetTimestamp());
        Assert.Equal(10.5f, quote.GetOpen());
        Assert.Null(Quote.ParseQuote(""));

        byte[] bytes = Quote.SerializeAll(new List<Quote> { quote, new Quote("TCS", 0L, 1f, 2f, 3f, 4f, 5f, 6f) });
        List<Quote> back = Quote.DeserializeAll(bytes, bytes.Length);
        Assert.Equal(2, back.Count);
        Assert.Equal("TCS", back[1].GetSymbol());
        Assert.Equal(10.75f, back[0].GetLow());
        Assert.Single(Quote.DeserializeAll(bytes, bytes.Length - 1));
    }

    [Fact]
    public void DateHelperTrimsQuotesAndFormatsDates()
    {
        Assert.Equal("abc", DateHelper.TrimQuotes("\"abc\""));
        Assert.Equal(string.Empty, DateHelper.TrimQuotes("\""));
        Assert.Equal("03/05/2024", DateHelper.FormatDate(new DateTime(2024, 3, 5)));
        Assert.Equal(9, DateHelper.ParseMonthNumber("september"));
        Assert.Equal(-1, DateHelper.ParseMonthNumber("se"));
    }
}
