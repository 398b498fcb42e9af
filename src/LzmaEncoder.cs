using System;
using System.IO;

/// <summary>
/// Compresses a stream into the LZMA data that LzmaDecoder restores, with LzEncoder finding the
/// matches. At each position it takes the longest match or repeated distance, else a single byte, and
/// ends the data with the end marker. SaveToStream writes the five property bytes the decoder needs.
/// </summary>
public sealed class LzmaEncoder : IStreamCopier, IStreamSerializable
{
    private const uint DictionarySize = 1 << 22;
    private const uint MatchMaxLen = 273;
    private const int LiteralContextBits = 3;
    private const int LiteralPosBits = 0;
    private const int PosBits = 2;
    private const uint PosStateMask = (1 << PosBits) - 1;
    private const uint LiteralPosMask = (1 << LiteralPosBits) - 1;

    private LzEncoder matchFinder = new LzEncoder();
    private RangeEncoder rangeEncoder = new RangeEncoder();
    private uint[] distances = new uint[MatchMaxLen * 2 + 2];
    private uint[] reps = new uint[4];
    private LenToPosState.Token state;

    // The probabilities laid out as LzmaDecoder reads them: per state, per state and position state,
    // a 6-bit tree per length state, the reverse trees of slots 4 to 13, the align tree, and 0x300
    // per literal coder.
    private BitProbability[] isMatch = new BitProbability[12 << 4];
    private BitProbability[] isRep = new BitProbability[12];
    private BitProbability[] isRepG0 = new BitProbability[12];
    private BitProbability[] isRepG1 = new BitProbability[12];
    private BitProbability[] isRepG2 = new BitProbability[12];
    private BitProbability[] isRep0Long = new BitProbability[12 << 4];
    private BitProbability[] posSlots = new BitProbability[4 << 6];
    private BitProbability[] posProbs = new BitProbability[114];
    private BitProbability[] posAlign = new BitProbability[1 << 4];
    private BitProbability[] literals = new BitProbability[0x300 << (LiteralContextBits + LiteralPosBits)];
    private LengthEncoder lenEncoder = new LengthEncoder();
    private LengthEncoder repLenEncoder = new LengthEncoder();

    public LzmaEncoder()
    {
        matchFinder.SetLevel(4);
    }

    /// <summary>
    /// Writes the properties byte (lc = 3, lp = 0, pb = 2) and the dictionary size in little-endian
    /// order.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        stream.WriteByte((PosBits * 5 + LiteralPosBits) * 9 + LiteralContextBits);
        for (int i = 0; i < 4; i++)
            stream.WriteByte((byte)(DictionarySize >> (i * 8)));
    }

    /// <summary>Compresses input to its end into output. The sizes and progress are not used.</summary>
    public void CopyStream(Stream input, Stream output, long inputSize, long outputSize, IProgressSink progress)
    {
        matchFinder.UpdateChecksum(DictionarySize, 4096, MatchMaxLen, MatchMaxLen + 1);
        matchFinder.WriteStream(input);
        matchFinder.Init();
        rangeEncoder.Init(output);
        BitProbability[][] groups = { isMatch, isRep, isRepG0, isRepG1, isRepG2, isRep0Long, posSlots, posProbs, posAlign, literals };
        foreach (BitProbability[] probs in groups)
            Reset(probs);
        lenEncoder.Init();
        repLenEncoder.Init();
        state.Init();
        Array.Clear(reps, 0, 4);
        uint nowPos = 0;
        while (matchFinder.CurrentPosition() != 0)
        {
            uint avail = Math.Min(matchFinder.CurrentPosition(), MatchMaxLen);
            // The match finder moves on by one byte, so the current byte is at index -1 from here.
            uint numPairs = matchFinder.ComputeChecksumArray(distances);
            uint len = numPairs == 0 ? 0 : distances[numPairs - 2];
            uint distance = numPairs == 0 ? 0 : distances[numPairs - 1];
            uint repIndex = 0;
            uint repLen = 0;
            for (uint i = 0; i < 4 && nowPos != 0; i++)
            {
                uint n = matchFinder.ComputeChecksum(-1, reps[i], avail);
                if (n > repLen)
                {
                    repLen = n;
                    repIndex = i;
                }
            }
            uint posState = nowPos & PosStateMask;
            if (repLen >= 2 && repLen + 1 >= len)
            {
                EncodeRep(repIndex, repLen, posState);
                len = repLen;
            }
            else if (len >= 2)
            {
                EncodeMatch(distance, len, posState);
            }
            else
            {
                // A byte equal to the one at rep0 is a short rep.
                if (repLen == 1 && repIndex == 0)
                    EncodeRep(0, 1, posState);
                else
                    EncodeLiteral(nowPos);
                len = 1;
            }
            if (len > 1)
                matchFinder.ResetChecksum(len - 1);
            nowPos += len;
        }
        EncodeMatch(0xFFFFFFFF, 2, nowPos & PosStateMask);
        rangeEncoder.Flush();
        matchFinder.Flush();
    }

    private static void Reset(BitProbability[] probs)
    {
        for (int i = 0; i < probs.Length; i++)
            probs[i].Reset();
    }

    /// <summary>Encodes the byte at index -1, without a previous byte at position 0.</summary>
    private void EncodeLiteral(uint nowPos)
    {
        isMatch[(state.Value << 4) + (nowPos & PosStateMask)].Encode(rangeEncoder, 0);
        byte prevByte = nowPos == 0 ? (byte)0 : matchFinder.ReadByte(-2);
        byte symbol = matchFinder.ReadByte(-1);
        uint start = 0x300 * (((nowPos & LiteralPosMask) << LiteralContextBits) + (uint)(prevByte >> (8 - LiteralContextBits)));
        // After a match the bits are coded beside those of the byte at rep0, until one differs.
        bool same = !state.IsCharState();
        byte matchByte = same ? matchFinder.ReadByte(-(int)reps[0] - 2) : (byte)0;
        uint context = 1;
        for (int i = 7; i >= 0; i--)
        {
            uint bit = (uint)(symbol >> i) & 1;
            uint index = context;
            if (same)
            {
                uint matchBit = (uint)(matchByte >> i) & 1;
                index += (1 + matchBit) << 8;
                same = matchBit == bit;
            }
            literals[start + index].Encode(rangeEncoder, bit);
            context = (context << 1) | bit;
        }
        state.UpdateChar();
    }

    /// <summary>Encodes len bytes at reps[repIndex], or a short rep for len 1, and moves that distance to rep0.</summary>
    private void EncodeRep(uint repIndex, uint len, uint posState)
    {
        isMatch[(state.Value << 4) + posState].Encode(rangeEncoder, 1);
        isRep[state.Value].Encode(rangeEncoder, 1);
        if (repIndex == 0)
        {
            isRepG0[state.Value].Encode(rangeEncoder, 0);
            isRep0Long[(state.Value << 4) + posState].Encode(rangeEncoder, len == 1 ? 0u : 1u);
            if (len == 1)
            {
                state.UpdateShortRep();
                return;
            }
        }
        else
        {
            isRepG0[state.Value].Encode(rangeEncoder, 1);
            isRepG1[state.Value].Encode(rangeEncoder, repIndex == 1 ? 0u : 1u);
            if (repIndex > 1)
                isRepG2[state.Value].Encode(rangeEncoder, repIndex - 2);
            uint distance = reps[repIndex];
            for (uint i = repIndex; i > 0; i--)
                reps[i] = reps[i - 1];
            reps[0] = distance;
        }
        repLenEncoder.Encode(rangeEncoder, len - 2, posState);
        state.UpdateRep();
    }

    /// <summary>Encodes len bytes at distance + 1 back; distance 0xFFFFFFFF is the end marker.</summary>
    private void EncodeMatch(uint distance, uint len, uint posState)
    {
        isMatch[(state.Value << 4) + posState].Encode(rangeEncoder, 1);
        isRep[state.Value].Encode(rangeEncoder, 0);
        lenEncoder.Encode(rangeEncoder, len - 2, posState);
        state.UpdateMatch();
        // The slot is twice the index of the top bit plus the bit below it; distances below 4 are
        // their own slot.
        uint posSlot = distance;
        if (distance >= 4)
        {
            int top = 31;
            while ((distance >> top) == 0)
                top--;
            posSlot = (uint)(top * 2) + ((distance >> (top - 1)) & 1);
        }
        EncodeTree(rangeEncoder, posSlots, LenToPosState.GetLenToPosState(len) << 6, 6, posSlot);
        if (posSlot >= 4)
        {
            int numDirectBits = ((int)posSlot >> 1) - 1;
            uint baseValue = (2 | (posSlot & 1)) << numDirectBits;
            uint reduced = distance - baseValue;
            if (posSlot < 14)
            {
                EncodeReverse(rangeEncoder, posProbs, baseValue - posSlot - 1, numDirectBits, reduced);
            }
            else
            {
                rangeEncoder.EncodeDirectBits(reduced >> 4, numDirectBits - 4);
                EncodeReverse(rangeEncoder, posAlign, 0, 4, reduced & 15);
            }
        }
        reps[3] = reps[2];
        reps[2] = reps[1];
        reps[1] = reps[0];
        reps[0] = distance;
    }

    /// <summary>Encodes a numBits-bit symbol, the highest bit first, with the tree at probs[start + 1].</summary>
    private static void EncodeTree(RangeEncoder rangeEncoder, BitProbability[] probs, uint start, int numBits, uint symbol)
    {
        uint m = 1;
        for (int i = numBits - 1; i >= 0; i--)
        {
            uint bit = (symbol >> i) & 1;
            probs[start + m].Encode(rangeEncoder, bit);
            m = (m << 1) | bit;
        }
    }

    /// <summary>Encodes a numBits-bit symbol, the lowest bit first, with the tree at probs[start + 1].</summary>
    private static void EncodeReverse(RangeEncoder rangeEncoder, BitProbability[] probs, uint start, int numBits, uint symbol)
    {
        uint m = 1;
        for (int i = 0; i < numBits; i++)
        {
            uint bit = (symbol >> i) & 1;
            probs[start + m].Encode(rangeEncoder, bit);
            m = (m << 1) | bit;
        }
    }

    /// <summary>Encodes lengths less 2 as LzmaDecoder's LengthDecoder reads them.</summary>
    private sealed class LengthEncoder
    {
        private BitProbability[] choices = new BitProbability[2];
        private BitProbability[] lowCoders = new BitProbability[16 << 3];
        private BitProbability[] midCoders = new BitProbability[16 << 3];
        private BitProbability[] highCoder = new BitProbability[1 << 8];

        public void Init()
        {
            Reset(choices);
            Reset(lowCoders);
            Reset(midCoders);
            Reset(highCoder);
        }

        public void Encode(RangeEncoder rangeEncoder, uint symbol, uint posState)
        {
            choices[0].Encode(rangeEncoder, symbol < 8 ? 0u : 1u);
            if (symbol < 8)
            {
                EncodeTree(rangeEncoder, lowCoders, posState << 3, 3, symbol);
                return;
            }
            choices[1].Encode(rangeEncoder, symbol < 16 ? 0u : 1u);
            if (symbol < 16)
                EncodeTree(rangeEncoder, midCoders, posState << 3, 3, symbol - 8);
            else
                EncodeTree(rangeEncoder, highCoder, 0, 8, symbol - 16);
        }
    }
}
