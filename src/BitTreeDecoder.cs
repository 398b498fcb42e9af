/// <summary>
/// Decodes a numBits-bit symbol bit by bit, each bit with the probability of the bits before it: a
/// binary tree of 2^numBits - 1 probabilities, indexed from 1.
/// </summary>
internal struct BitTreeDecoder
{
    private BitProbability[] models;
    private int numBits;

    public BitTreeDecoder(int numBits)
    {
        this.numBits = numBits;
        models = new BitProbability[1 << numBits];
    }

    public void ResetModels()
    {
        for (int i = 1; i < models.Length; i++)
        {
            models[i].Reset();
        }
    }

    /// <summary>Decodes a symbol, the highest bit first.</summary>
    public uint Decode(RangeDecoder decoder)
    {
        uint m = 1;
        for (int i = numBits; i > 0; i--)
        {
            m = (m << 1) + models[m].Decode(decoder);
        }
        return m - ((uint)1 << numBits);
    }

    /// <summary>Decodes a symbol, the lowest bit first.</summary>
    public uint DecodeReverse(RangeDecoder decoder)
    {
        return DecodeReverseAt(models, 0, decoder, numBits);
    }

    /// <summary>
    /// Decodes a numBits-bit symbol, the lowest bit first, with the tree whose node m is
    /// models[start + m].
    /// </summary>
    public static uint DecodeReverseAt(BitProbability[] models, uint start, RangeDecoder decoder, int numBits)
    {
        uint m = 1;
        uint symbol = 0;
        for (int i = 0; i < numBits; i++)
        {
            uint bit = models[start + m].Decode(decoder);
            m = (m << 1) + bit;
            symbol |= bit << i;
        }
        return symbol;
    }
}
