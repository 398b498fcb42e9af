/// <summary>
/// The adaptive probability, in 1/2048 steps, that the next bit in its context is 0. Reset starts it
/// at one half; each bit coded moves it 1/32 of the way towards that bit.
/// </summary>
internal struct BitProbability
{
    private const int NumTotalBits = 11;
    private const uint Total = 1 << NumTotalBits;
    private const int NumMoveBits = 5;

    private uint prob;

    public void Reset()
    {
        prob = Total >> 1;
    }

    public uint Decode(RangeDecoder decoder)
    {
        uint bound = (decoder.Range >> NumTotalBits) * prob;
        uint bit;
        if (decoder.Code < bound)
        {
            decoder.Range = bound;
            prob += (Total - prob) >> NumMoveBits;
            bit = 0;
        }
        else
        {
            decoder.Range -= bound;
            decoder.Code -= bound;
            prob -= prob >> NumMoveBits;
            bit = 1;
        }
        if (decoder.Range < RangeDecoder.TopValue)
        {
            decoder.Code = (decoder.Code << 8) | decoder.ReadByte();
            decoder.Range <<= 8;
        }
        return bit;
    }
}
