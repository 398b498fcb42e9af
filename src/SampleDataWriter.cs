/*
 * Builds sample HistoryRecord data and runs it through a binary encode and decode.
 * WriteSingleSample serializes one record and parses the bytes back. WriteSampleBatch puts two
 * records into a history packet, serializes and deserializes the packet, then walks the original
 * and decoded records side by side. Nothing is returned or written out.
 */
using System;
using System.IO.Compression;

internal sealed class SampleDataWriter
{
	public SampleDataWriter()
	{
	}

	public static void WriteSingleSample()
	{
		HistoryRecord record = new HistoryRecord();
		record.SetSymbol("XIB");
		record.SetName("TAQ");
		record.SetToken(100u);
		record.SetYear(2009);
		record.SetMonth(9);
		record.SetDay(30);
		record.SetHour(15);
		record.SetMinute(20);
		record.SetSecond(30);
		record.SetMillisecond(500);
		record.SetSequence(300);
		record.SetOpen(20.99f);
		record.SetHigh(23.01f);
		record.SetLow(19.03f);
		record.SetClose(21.05f);
		record.SetVolume(34000f);
		record.SetAverage(45000f);
		byte[] array = HistoryRecord.Serialize(record);
		HistoryRecord.Parse(array);
	}

	public static void WriteSampleBatch()
	{
		HistoryRecord record = new HistoryRecord();
		record.SetSymbol("XIB");
		record.SetName("TAQ");
		record.SetToken(101u);
		record.SetYear(2009);
		record.SetMonth(9);
		record.SetDay(30);
		record.SetHour(15);
		record.SetMinute(20);
		record.SetSecond(30);
		record.SetMillisecond(500);
		record.SetSequence(300);
		record.SetOpen(20.99f);
		record.SetHigh(23.01f);
		record.SetLow(19.03f);
		record.SetClose(21.05f);
		record.SetVolume(34000f);
		record.SetAverage(45000f);
		HistoryRecord record2 = new HistoryRecord();
		record2.SetSymbol("XIB");
		record2.SetName("TAS");
		record2.SetToken(102u);
		record2.SetYear(2008);
		record2.SetMonth(8);
		record2.SetDay(31);
		record2.SetHour(14);
		record2.SetMinute(21);
		record2.SetSecond(33);
		record2.SetMillisecond(600);
		record2.SetSequence(400);
		record2.SetOpen(21.99f);
		record2.SetHigh(24.01f);
		record2.SetLow(18.03f);
		record2.SetClose(22.05f);
		record2.SetVolume(35000f);
		record2.SetAverage(45001f);
		HistoryPacket packet = new HistoryPacket();
		packet.SetKind(MessageType.History);
		packet.SetMode(PacketFlag.None);
		packet.GetRecords().Add(record);
		packet.GetRecords().Add(record2);
		// The sequence is set to the record count, 2 here, after both records are added; setting
		// it earlier would store a smaller count.
		packet.SetSequence((ushort)packet.GetRecords().Count);
		packet.SetRevision(0);
		byte[] array = HistoryPacket.Serialize(packet);
		HistoryPacket packet2 = HistoryPacket.Deserialize(array);
		// Pairs records by index in the original and decoded packets; it indexes the decoded list
		// with the original count, so it expects the decode to keep every record.
		for (int i = 0; i < packet.GetRecords().Count; i++)
		{
			record = packet.GetRecords()[i];
			record2 = packet2.GetRecords()[i];
		}
	}
}
