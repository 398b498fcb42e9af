/*
 * Packs history records into a byte message and reads them back. Eight header bytes come first:
 * kind, mode, then sequence, revision and record count as 16-bit values in the machine's byte
 * order. After the header come records of fixed size HistoryRecord.RecordSize(), written and
 * parsed by HistoryRecord.
 */
#region using...

using System;
using System.Collections.Generic;

#endregion

sealed class HistoryPacket
{
  internal HistoryPacket()
  {
    records = new List<HistoryRecord>();
  }

  /// <summary>
  /// New packets default to tick history until SetKind changes it.
  /// </summary>
  MessageType kind = MessageType.TickHistory;

  PacketFlag mode;
  ushort sequence;
  ushort revision;
  List<HistoryRecord> records;

  internal MessageType GetKind()
  {
    return kind;
  }
  internal void SetKind(MessageType value)
  {
    kind = value;
  }

  internal PacketFlag GetMode()
  {
    return mode;
  }
  internal void SetMode(PacketFlag value)
  {
    mode = value;
  }

  internal ushort GetSequence()
  {
    return sequence;
  }
  internal void SetSequence(ushort value)
  {
    sequence = value;
  }

  internal ushort GetRevision()
  {
    return revision;
  }
  internal void SetRevision(ushort value)
  {
    revision = value;
  }

  internal List<HistoryRecord> GetRecords()
  {
    return records;
  }
  internal void SetRecords(List<HistoryRecord> value)
  {
    records = value;
  }

  internal static HistoryPacket Deserialize(byte[] bytes)
  {
    int num = HistoryRecord.RecordSize();
    MessageType messageType = (MessageType)bytes[0];
    PacketFlag packetFlag = (PacketFlag)bytes[1];
    ushort i = BitConverter.ToUInt16(bytes, 2);
    ushort j = BitConverter.ToUInt16(bytes, 4);
    ushort num2 = BitConverter.ToUInt16(bytes, 6);

    HistoryPacket packet = null;
    // Accepts only an exact length: with 20-byte records and a count of 3 it needs 68 bytes. Any
    // other length returns null.
    if (bytes.Length == 8 + (num2 * num))
    {
      List<HistoryRecord> list = new List<HistoryRecord>();
      for (int k = 8; k < bytes.Length; k += num)
      {
        HistoryRecord record = HistoryRecord.ParseAt(bytes, k);
        // Records that ParseAt returns as null are dropped, so the list can be shorter than the
        // header's count.
        if (record != null)
        {
          list.Add(record);
        }
      }
      packet = new HistoryPacket();
      packet.SetKind(messageType);
      packet.SetMode(packetFlag);
      packet.SetRecords(list);
      packet.SetSequence(i);
      packet.SetRevision(j);
    }
    return packet;
  }

  internal static byte[] Serialize(HistoryPacket packet)
  {
    int num = HistoryRecord.RecordSize();
    // The buffer is sized as 8 plus the record count times the record size, the same length
    // Deserialize requires.
    int num2 = 8 + (packet.GetRecords().Count * num);
    byte[] bytes = new byte[num2];
    int num3 = 0;

    bytes[0] = (byte)packet.GetKind();
    bytes[1] = (byte)packet.GetMode();
    num3 = 2;

    byte[] array = BitConverter.GetBytes(packet.GetSequence());
    array.CopyTo(bytes, num3);
    num3 += 2;

    array = BitConverter.GetBytes(packet.GetRevision());
    array.CopyTo(bytes, num3);
    num3 += 2;

    ushort value = (ushort)packet.GetRecords().Count;
    array = BitConverter.GetBytes(value);
    array.CopyTo(bytes, num3);
    num3 += 2;

    for (int i = 0; i < packet.GetRecords().Count; i++)
    {
      array = HistoryRecord.Serialize(packet.GetRecords()[i]);
      array.CopyTo(bytes, num3);
      num3 += num;
    }
    return bytes;
  }
}
