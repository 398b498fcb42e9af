using System.IO;

/// <summary>
/// The range decoder that LZMA data is read with: bits come out of the range by their probability
/// (BitProbability) or as direct bits of even chance.
/// </summary>
internal sealed class RangeDecoder
{
    /// <summary>Below this the range is widened by one byte from the stream.</summary>
    public const uint TopValue = 1 << 24;

    public uint Range;
    public uint Code;
    private Stream stream;

    /// <summary>Starts decoding: the code is the first five bytes of the stream.</summary>
    public void Init(Stream inStream)
    {
        stream = inStream;
        Code = 0;
        Range = 0xFFFFFFFF;
        for (int i = 0; i < 5; i++)
        {
            Code = (Code << 8) | ReadByte();
        }
    }

    public void ReleaseStream()
    {
        stream = null;
    }

    /// <summary>Reads the next byte. Past the end of the stream it reads 0xFF.</summary>
    public uint ReadByte()
    {
        return (byte)stream.ReadByte();
    }

    /// <summary>Decodes numTotalBits bits of even chance, the highest first.</summary>
    public uint DecodeDirectBits(int numTotalBits)
    {
        uint result = 0;
        for (int i = numTotalBits; i > 0; i--)
        {
            Range >>= 1;
            // t is 1 when Code is below the half range, that is when the bit is 0.
            uint t = (Code - Range) >> 31;
            Code -= Range & (t - 1);
            result = (result << 1) | (1 - t);
            if (Range < TopValue)
            {
                Code = (Code << 8) | ReadByte();
                Range <<= 8;
            }
        }
        return result;
    }
}
