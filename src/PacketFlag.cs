/// <summary>
/// Stored in one byte, at byte 1 of a HistoryPacket: whether more packets of the same reply follow.
/// </summary>
internal enum PacketFlag : byte
{
    None = 0,
    Partial = 1,
    Complete = 2,
}
