/*
 * Decodes a raw LZMA stream. WriteBytes reads the five-byte properties block and sizes the window,
 * the literal coders and the length coders from it. CopyStream then resets every probability model
 * and runs the range decoder over the input, writing literals, matches and repeated matches
 * through the sliding window until outSize bytes exist or the end marker appears. WriteBytes must
 * run before CopyStream, because Init and the decode loop use the literal coders, the
 * position-state mask and the window size it sets up. The four most recent match distances live
 * only in CopyStream's locals.
 */
using System;
using System.IO;

public sealed partial class LzmaDecoder : IByteSink, IStreamCopier
{
    /// <summary>
    /// Starts at 0xFFFFFFFF in the constructor, so the first SetDictionarySize with any other value
    /// sizes the window.
    /// </summary>
    private uint dictionarySize;
    /// <summary>
    /// Dictionary size raised to at least 1; CopyStream rejects any distance at or above it.
    /// </summary>
    private uint dictionarySizeCheck;
    private uint posStateMask;

    /// <summary>
    /// Holds the decoded output; a distance of 0 in GetByte and CopyMatch means the byte just
    /// written.
    /// </summary>
    private SlidingWindow outWindow = new SlidingWindow();
    private RangeDecoder rangeDecoder = new RangeDecoder();
    /// <summary>
    /// Indexed by (state &lt;&lt; 4) + posState: 12 states times up to 16 position states, since
    /// posBits is at most 4.
    /// </summary>
    private BitProbability[] isMatchDecoders = new BitProbability[12 << 4];
    private BitProbability[] isRepDecoders = new BitProbability[12];
    private BitProbability[] isRepG0Decoders = new BitProbability[12];
    private BitProbability[] isRepG1Decoders = new BitProbability[12];
    private BitProbability[] isRepG2Decoders = new BitProbability[12];
    /// <summary>
    /// Same layout as isMatchDecoders; a 0 here after a rep0 choice means a one-byte short rep.
    /// </summary>
    private BitProbability[] isRep0LongDecoders = new BitProbability[12 << 4];
    /// <summary>
    /// One 6-bit tree, that is 64 slots, for each length class that LenToPosState.GetLenToPosState
    /// returns.
    /// </summary>
    private BitTreeDecoder[] posSlotDecoders = new BitTreeDecoder[4];
    /// <summary>
    /// Shared reverse-tree probabilities for the direct bits of slots 4 to 13; each slot reads its
    /// own region from an offset derived from its base distance.
    /// </summary>
    private BitProbability[] posDecoders = new BitProbability[114];
    /// <summary>
    /// Decodes the low 4 distance bits of slots 14 and above, in reverse bit order.
    /// </summary>
    private BitTreeDecoder posAlignDecoder = new BitTreeDecoder(4);
    /// <summary>
    /// Normal matches and repeated matches keep separate length models.
    /// </summary>
    private LengthDecoder lenDecoder = new LengthDecoder();
    private LengthDecoder repLenDecoder = new LengthDecoder();
    private LiteralDecoder literalDecoder = new LiteralDecoder();

    public LzmaDecoder()
    {
        dictionarySize = 0xFFFFFFFF;
        for (int i = 0; i < 4; i++)
        {
            posSlotDecoders[i] = new BitTreeDecoder(6);
        }
    }

    /// <summary>
    /// Skips all work when the size is unchanged. Example: size 0 gives a check of 1 and a
    /// 4096-byte window; size 65536 gives a window of 65536.
    /// </summary>
    private void SetDictionarySize(uint size)
    {
        if (dictionarySize != size)
        {
            dictionarySize = size;
            dictionarySizeCheck = System.Math.Max(dictionarySize, 1u);
            uint windowSize = System.Math.Max(dictionarySizeCheck, 4096u);
            outWindow.SetSize(windowSize);
        }
    }

    private void SetLiteralProperties(int literalPosBits, int literalContextBits)
    {
        if (literalPosBits > 8)
            throw new LzmaDataException();
        if (literalContextBits > 8)
            throw new LzmaDataException();
        literalDecoder.Create(literalPosBits, literalContextBits);
    }

    /// <summary>
    /// Example: posBits 2 gives 4 position states and posStateMask 3, so the low 2 bits of the
    /// output position choose the context.
    /// </summary>
    private void SetPosBitsProperties(int posBits)
    {
        if (posBits > 4)
            throw new LzmaDataException();
        uint numPosStates = (uint)1 << posBits;
        lenDecoder.Create(numPosStates);
        repLenDecoder.Create(numPosStates);
        posStateMask = numPosStates - 1;
    }

    /// <summary>
    /// Resets only the position states up to posStateMask; higher entries stay unused in the decode
    /// loop.
    /// </summary>
    private void Init(Stream inStream, Stream outStream)
    {
        rangeDecoder.Init(inStream);
        outWindow.SetStream(outStream);

        uint i = 0;
        for (; i < 12; i++)
        {
            // The loop runs through posStateMask inclusive, so 4 position states reset indices 0
            // to 3 of each state row.
            for (uint posState = 0; posState <= posStateMask; posState++)
            {
                uint index = (i << 4) + posState;
                isMatchDecoders[index].Reset();
                isRep0LongDecoders[index].Reset();
            }
            isRepDecoders[i].Reset();
            isRepG0Decoders[i].Reset();
            isRepG1Decoders[i].Reset();
            isRepG2Decoders[i].Reset();
        }
        literalDecoder.Init();
        i = 0;
        for (; i < 4; i++)
            posSlotDecoders[i].ResetModels();
        i = 0;
        for (; i < 114; i++)
            posDecoders[i].Reset();
        lenDecoder.Init();
        repLenDecoder.Init();
        posAlignDecoder.ResetModels();
    }

    public void CopyStream(Stream inStream, Stream outStream, long inSize, long outSize,
         IProgressSink progress)
    {
        Init(inStream, outStream);

        // The state token records what kind of symbol came last; it picks the probability row and
        // whether literals use the match byte.
        LenToPosState.Token state = new LenToPosState.Token();
        state.Init();
        uint rep0 = 0, rep1 = 0, rep2 = 0, rep3 = 0;
        ulong nowPos = 0;
        // The first symbol has to be a literal: there is no earlier output for a match to copy, so
        // a set match bit here is a data error.
        if (nowPos < (ulong)outSize)
        {
            if (isMatchDecoders[state.Value << 4].Decode(rangeDecoder) != 0)
                throw new DataErrorException();
            state.UpdateChar();
            // Position 0 and a previous byte of 0 select the first literal coder.
            byte firstByte = literalDecoder.DecodeNormal(rangeDecoder, 0, 0);
            outWindow.PutByte(firstByte);
            nowPos++;
        }
        while (nowPos < (ulong)outSize)
        {
            // Low output-position bits; for pb 2 and nowPos 13 this is 13 & 3 = 1.
            uint posState = (uint)nowPos & posStateMask;
            if (isMatchDecoders[(state.Value << 4) + posState].Decode(rangeDecoder) == 0)
            {
                byte literal;
                // GetByte(0) is the last byte written; its high bits choose the literal context.
                byte prevByte = outWindow.GetByte(0);
                if (state.IsCharState())
                {
                    literal = literalDecoder.DecodeNormal(rangeDecoder, (uint)nowPos, prevByte);
                }
                else
                {
                    // Right after a match, the byte at distance rep0 steers the probabilities
                    // until the decoded bits first differ from it.
                    literal = literalDecoder.DecodeWithMatchByte(rangeDecoder, (uint)nowPos, prevByte, outWindow.GetByte(rep0));
                }
                outWindow.PutByte(literal);
                state.UpdateChar();
                nowPos++;
            }
            else
            {
                uint len;
                // A 1 reuses one of the four recent distances; a 0 decodes a new distance below.
                if (isRepDecoders[state.Value].Decode(rangeDecoder) == 1)
                {
                    if (isRepG0Decoders[state.Value].Decode(rangeDecoder) == 0)
                    {
                        // A 0 copies one byte from rep0 and skips the length decoding.
                        if (isRep0LongDecoders[(state.Value << 4) + posState].Decode(rangeDecoder) == 0)
                        {
                            state.UpdateShortRep();
                            outWindow.PutByte(outWindow.GetByte(rep0));
                            nowPos++;
                            continue;
                        }
                    }
                    else
                    {
                        // The chosen distance moves to the front and the ones ahead of it shift
                        // back by one. Example: picking rep3 gives rep0=old rep3, rep1=old rep0,
                        // rep2=old rep1, rep3=old rep2.
                        uint distance;
                        if (isRepG1Decoders[state.Value].Decode(rangeDecoder) == 0)
                        {
                            distance = rep1;
                        }
                        else
                        {
                            if (isRepG2Decoders[state.Value].Decode(rangeDecoder) == 0)
                            {
                                distance = rep2;
                            }
                            else
                            {
                                distance = rep3;
                                rep3 = rep2;
                            }
                            rep2 = rep1;
                        }
                        rep1 = rep0;
                        rep0 = distance;
                    }
                    // Lengths start at 2, so the decoder's 0 to 271 becomes 2 to 273.
                    len = repLenDecoder.Decode(rangeDecoder, posState) + 2;
                    state.UpdateRep();
                }
                else
                {
                    // The new distance goes into rep0, so the older ones shift down first and the
                    // oldest is dropped.
                    rep3 = rep2;
                    rep2 = rep1;
                    rep1 = rep0;
                    len = 2 + lenDecoder.Decode(rangeDecoder, posState);
                    state.UpdateMatch();
                    // Longer lengths share one slot tree, so the length is decoded before the
                    // distance.
                    uint posSlot = posSlotDecoders[(int)LenToPosState.GetLenToPosState(len)].Decode(rangeDecoder);
                    if (posSlot >= 4)
                    {
                        // Slots 4 and above encode a base from their top bit pair and a count of
                        // extra bits. Example: slot 9 gives 3 direct bits and base (2|1) << 3 =
                        // 24, so distances 24 to 31.
                        int numDirectBits = ((int)posSlot >> 1) - 1;
                        rep0 = (2 | (posSlot & 1)) << numDirectBits;
                        if (posSlot < 14)
                        {
                            // The offset rep0 - posSlot - 1 gives each slot its own region of
                            // posDecoders.
                            rep0 += BitTreeDecoder.DecodeReverseAt(posDecoders, rep0 - posSlot - 1, rangeDecoder, numDirectBits);
                        }
                        else
                        {
                            // Large slots read all but 4 of the extra bits without models, then
                            // the last 4 through the align tree. Example: slot 20 gives base 1024,
                            // 5 raw bits shifted up by 4, and 4 align bits.
                            rep0 += rangeDecoder.DecodeDirectBits(numDirectBits - 4) << 4;
                            rep0 += posAlignDecoder.DecodeReverse(rangeDecoder);
                        }
                    }
                    else
                        rep0 = posSlot;
                }
                // Zero-based distances must stay inside the output so far and inside the
                // dictionary. Example: with nowPos 5, rep0 4 reaches the first byte and rep0 5 is
                // rejected.
                if (rep0 >= nowPos || rep0 >= dictionarySizeCheck)
                {
                    // A distance of all ones is the end-of-stream marker, so it stops decoding
                    // instead of failing.
                    if (rep0 == 0xFFFFFFFF)
                        break;
                    throw new DataErrorException();
                }
                outWindow.CopyMatch(rep0, len);
                nowPos += (ulong)len;
            }
        }
        // Writes any buffered window bytes and drops both stream references, so the streams belong
        // to the caller again.
        outWindow.Flush();
        outWindow.ReleaseStream();
        rangeDecoder.ReleaseStream();

    }

    /// <summary>
    /// Rejects the block before changing anything when it is short or posBits is over 4.
    /// </summary>
    public void WriteBytes(byte[] properties)
    {
        if (properties.Length < 5)
            throw new LzmaDataException();
        // The first byte packs (posBits * 5 + literalPosBits) * 9 + literalContextBits. Example:
        // 93 gives literalContextBits 3, remainder 10, literalPosBits 0, posBits 2.
        int literalContextBits = properties[0] % 9;
        int remainder = properties[0] / 9;
        int literalPosBits = remainder % 5;
        int posBits = remainder / 5;
        if (posBits > 4)
            throw new LzmaDataException();
        uint size = 0;
        // Bytes 1 to 4 hold the dictionary size least significant byte first; 00 00 01 00 gives
        // 65536.
        for (int i = 0; i < 4; i++)
            size += ((uint)properties[1 + i]) << (i * 8);
        SetDictionarySize(size);
        SetLiteralProperties(literalPosBits, literalContextBits);
        SetPosBitsProperties(posBits);
    }

    private sealed partial class LengthDecoder
    {
        private uint numPosStates;
        private BitProbability choice = new BitProbability();
        private BitProbability choice2 = new BitProbability();
        private BitTreeDecoder[] lowCoders = new BitTreeDecoder[16];
        private BitTreeDecoder[] midCoders = new BitTreeDecoder[16];
        private BitTreeDecoder highCoder = new BitTreeDecoder(8);

        /// <summary>Adds the low and mid trees of the position states not yet made.</summary>
        public void Create(uint numPosStates)
        {
            // Starts at the count already created, so a larger pb keeps the existing trees and a
            // smaller one allocates nothing.
            for (uint posState = this.numPosStates; posState < numPosStates; posState++)
            {
                lowCoders[posState] = new BitTreeDecoder(3);
                midCoders[posState] = new BitTreeDecoder(3);
            }
            this.numPosStates = numPosStates;
        }

        public void Init()
        {
            choice.Reset();
            choice2.Reset();
            for (uint posState = 0; posState < numPosStates; posState++)
            {
                lowCoders[posState].ResetModels();
                midCoders[posState].ResetModels();
            }
            highCoder.ResetModels();
        }

        /// <summary>
        /// Decodes a length less 2: 0 to 7 from the low tree of the position state, 8 to 15 from its mid
        /// tree, 16 to 271 from the high tree.
        /// </summary>
        public uint Decode(RangeDecoder rangeDecoder, uint posState)
        {
            if (choice.Decode(rangeDecoder) == 0)
                return lowCoders[posState].Decode(rangeDecoder);
            if (choice2.Decode(rangeDecoder) == 0)
                return 8 + midCoders[posState].Decode(rangeDecoder);
            return 16 + highCoder.Decode(rangeDecoder);
        }
    }

    private sealed partial class LiteralDecoder
    {
        internal struct LiteralCoder
        {
            /// <summary>
            /// 0x300 probabilities: 1 to 255 form the plain bit tree, and 0x100 to 0x1FF and 0x200
            /// to 0x2FF are the trees used while the match bit is 0 or 1.
            /// </summary>
            private BitProbability[] decoders;

            public void Create()
            {
                decoders = new BitProbability[0x300];
            }

            public void Init()
            {
                for (int i = 0; i < 0x300; i++)
                    decoders[i].Reset();
            }

            public byte DecodeNormal(RangeDecoder rangeDecoder)
            {
                // The leading 1 marks the tree depth; after 8 bits the symbol is 0x100 to 0x1FF
                // and the cast drops that marker. Example: bits 0100 0001 end at 0x141, returned
                // as 0x41.
                uint symbol = 1;
                do
                    symbol = (symbol << 1) | decoders[symbol].Decode(rangeDecoder);
                while (symbol < 0x100);
                return (byte)symbol;
            }

            /// <summary>
            /// Decodes a byte with the probabilities chosen by the bits of matchByte, as long as the
            /// bits decoded equal them; after the first bit that differs, as DecodeNormal does.
            /// </summary>
            public byte DecodeWithMatchByte(RangeDecoder rangeDecoder, byte matchByte)
            {
                uint symbol = 1;
                do
                {
                    uint matchBit = (uint)(matchByte >> 7) & 1;
                    matchByte <<= 1;
                    // Adding (1 + matchBit) << 8 selects the 0x100 or 0x200 block for the current
                    // match bit.
                    uint bit = decoders[((1 + matchBit) << 8) + symbol].Decode(rangeDecoder);
                    symbol = (symbol << 1) | bit;
                    if (matchBit != bit)
                    {
                        // After the first mismatch the match byte says nothing more, so the rest
                        // uses the plain tree.
                        while (symbol < 0x100)
                            symbol = (symbol << 1) | decoders[symbol].Decode(rangeDecoder);
                        break;
                    }
                }
                while (symbol < 0x100);
                return (byte)symbol;
            }
        }

        /// <summary>
        /// One coder per context; contexts are filled by index from GetState.
        /// </summary>
        private LiteralCoder[] coders;
        private int numPrevBits;
        private int numPosBits;
        private uint posMask;

        /// <summary>
        /// Makes one coder for each combination of numPosBits low position bits and numPrevBits high
        /// bits of the previous byte.
        /// </summary>
        public void Create(int numPosBits, int numPrevBits)
        {
            // Keeps the existing coders and their arrays when the bit counts are unchanged.
            if (coders != null && this.numPrevBits == numPrevBits && this.numPosBits == numPosBits)
                return;
            this.numPosBits = numPosBits;
            posMask = ((uint)1 << numPosBits) - 1;
            this.numPrevBits = numPrevBits;
            // Example: 3 context bits and 0 position bits make 8 coders.
            coders = new LiteralCoder[1 << (numPrevBits + numPosBits)];
            for (int i = 0; i < coders.Length; i++)
                coders[i].Create();
        }

        public void Init()
        {
            for (int i = 0; i < coders.Length; i++)
                coders[i].Init();
        }

        private uint GetState(uint pos, byte prevByte)
        {
            // Low position bits go above the top numPrevBits bits of the previous byte. Example:
            // lp 0 and lc 3 with prevByte 0xE5 give 0xE5 >> 5 = 7.
            return ((pos & posMask) << numPrevBits) + (uint)(prevByte >> (8 - numPrevBits));
        }

        public byte DecodeNormal(RangeDecoder rangeDecoder, uint pos, byte prevByte)
        {
            return coders[GetState(pos, prevByte)].DecodeNormal(rangeDecoder);
        }

        public byte DecodeWithMatchByte(RangeDecoder rangeDecoder, uint pos, byte prevByte, byte matchByte)
        {
            return coders[GetState(pos, prevByte)].DecodeWithMatchByte(rangeDecoder, matchByte);
        }
    }
}
