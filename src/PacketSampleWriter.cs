/*
 * Builds one sample history record, wraps it as a Spot feed message and round-trips it through
 * FeedRecord serialization to bytes and back.
 */
using System.IO.Compression;

internal sealed class PacketSampleWriter
{
	public PacketSampleWriter()
	{
	}

	public static void WriteSampleRecord()
	{
		HistoryRecord record = new HistoryRecord();
		record.SetSymbol("XIB");
		record.SetName("SPOT");
		record.SetYear((ushort)2009);
		record.SetMonth((byte)11);
		record.SetDay((byte)3);
		record.SetHour((byte)23);
		record.SetMinute((byte)34);
		record.SetSecond((byte)43);
		record.SetMillisecond((ushort)345);
		record.SetSequence((ushort)432);
		record.SetOpen(12.03f);
		record.SetHigh(43f);
		record.SetLow(34.9f);
		record.SetClose(23.87f);
		record.SetVolume(1000f);
		record.SetAverage(12f);
		// The wrapper carries message type Spot, the label SPOT and the filled record.
		FeedRecord feedRecord = new FeedRecord(MessageType.Spot, "SPOT", record);
		byte[] buffer = FeedRecord.Serialize(feedRecord);
		FeedRecord.Deserialize(buffer);
	}
}
