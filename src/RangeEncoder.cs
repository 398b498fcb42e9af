using System.IO;

/// <summary>
/// The range encoder that LZMA data is written with, the counterpart of RangeDecoder.
/// </summary>
internal sealed class RangeEncoder
{
    public ulong Low;
    public uint Range;
    private Stream stream;
    private uint cacheSize;
    private byte cache;

    public void Init(Stream outStream)
    {
        stream = outStream;
        Low = 0;
        Range = 0xFFFFFFFF;
        cacheSize = 1;
        cache = 0;
    }

    /// <summary>Writes the last bytes of Low, so that the decoder can read all bits encoded.</summary>
    public void Flush()
    {
        for (int i = 0; i < 5; i++)
        {
            ShiftLow();
        }
        stream = null;
    }

    /// <summary>
    /// Moves the top byte of Low out. A byte of 0xFF is held back until a carry into it is ruled out.
    /// </summary>
    public void ShiftLow()
    {
        if ((uint)Low < 0xFF000000 || (uint)(Low >> 32) == 1)
        {
            byte temp = cache;
            do
            {
                stream.WriteByte((byte)(temp + (Low >> 32)));
                temp = 0xFF;
            }
            while (--cacheSize != 0);
            cache = (byte)((uint)Low >> 24);
        }
        cacheSize++;
        Low = ((uint)Low & 0x00FFFFFF) << 8;
    }

    /// <summary>Encodes the low numTotalBits bits of value with even chance, the highest first.</summary>
    public void EncodeDirectBits(uint value, int numTotalBits)
    {
        for (int i = numTotalBits - 1; i >= 0; i--)
        {
            Range >>= 1;
            if (((value >> i) & 1) == 1)
            {
                Low += Range;
            }
            if (Range < RangeDecoder.TopValue)
            {
                Range <<= 8;
                ShiftLow();
            }
        }
    }
}
