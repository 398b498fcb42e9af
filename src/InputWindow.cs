using System.IO;

/// <summary>
/// The input buffer of the match finder: holds the bytes before the current position that matches may
/// reach back to and the bytes after it that a match may cover, and refills itself from a stream.
/// </summary>
public class InputWindow
{
    protected byte[] bufferBase;
    protected uint bufferOffset;
    protected uint pos;
    protected uint streamPos;
    private Stream stream;
    private uint posLimit;
    private bool streamEndWasReached;
    private uint pointerToLastSafePosition;
    private uint blockSize;
    private uint keepSizeBefore;
    private uint keepSizeAfter;

    /// <summary>
    /// Moves the kept bytes before the current position to the start of the buffer.
    /// </summary>
    private void MoveBlock()
    {
        // One byte more than keepSizeBefore stays, since ReadByteEnsure has already moved pos on.
        uint offset = bufferOffset + pos - keepSizeBefore;
        if (offset > 0)
        {
            offset--;
        }
        uint numBytes = bufferOffset + streamPos - offset;
        for (uint i = 0; i < numBytes; i++)
        {
            bufferBase[i] = bufferBase[offset + i];
        }
        bufferOffset -= offset;
    }

    /// <summary>
    /// Fills the buffer from the stream, up to its end or the stream's end.
    /// </summary>
    private void ReadBlock()
    {
        if (streamEndWasReached)
        {
            return;
        }
        while (true)
        {
            int size = (int)((0 - bufferOffset) + blockSize - streamPos);
            if (size == 0)
            {
                return;
            }
            int numReadBytes = stream.Read(bufferBase, (int)(bufferOffset + streamPos), size);
            if (numReadBytes == 0)
            {
                // At the end of the stream every byte read may be passed, up to the last safe one.
                posLimit = streamPos;
                if (bufferOffset + posLimit > pointerToLastSafePosition)
                {
                    posLimit = pointerToLastSafePosition - bufferOffset;
                }
                streamEndWasReached = true;
                return;
            }
            streamPos += (uint)numReadBytes;
            if (streamPos >= pos + keepSizeAfter)
            {
                posLimit = streamPos - keepSizeAfter;
            }
        }
    }

    /// <summary>
    /// Sizes the buffer to keep keepBefore bytes behind and keepAfter bytes ahead of the current
    /// position, with reserve bytes more so that the kept bytes are moved seldom.
    /// </summary>
    protected void Create_(uint keepBefore, uint keepAfter, uint reserve)
    {
        keepSizeBefore = keepBefore;
        keepSizeAfter = keepAfter;
        uint size = keepBefore + keepAfter + reserve;
        if (bufferBase == null || blockSize != size)
        {
            blockSize = size;
            bufferBase = new byte[blockSize];
        }
        pointerToLastSafePosition = blockSize - keepAfter;
    }

    /// <summary>Sets the stream the bytes are read from.</summary>
    protected void Init_(Stream inStream)
    {
        stream = inStream;
    }

    /// <summary>Releases the stream.</summary>
    protected void Close_()
    {
        stream = null;
    }

    /// <summary>Starts at the beginning of the stream and reads the first block.</summary>
    protected void Init_()
    {
        bufferOffset = 0;
        pos = 0;
        streamPos = 0;
        streamEndWasReached = false;
        ReadBlock();
    }

    /// <summary>Moves to the next byte, reading more of the stream when too few bytes are ahead.</summary>
    protected void ReadByteEnsure()
    {
        pos++;
        if (pos > posLimit)
        {
            if (bufferOffset + pos > pointerToLastSafePosition)
            {
                MoveBlock();
            }
            ReadBlock();
        }
    }

    /// <summary>Gets the byte at index from the current position.</summary>
    protected byte PeekByte(int index)
    {
        return bufferBase[bufferOffset + pos + index];
    }

    /// <summary>
    /// Gets how many bytes from index on, up to limit, equal the bytes distance + 1 before them.
    /// </summary>
    protected uint PeekByte(int index, uint distance, uint limit)
    {
        if (streamEndWasReached && (pos + index) + limit > streamPos)
        {
            limit = streamPos - (uint)(pos + index);
        }
        distance++;
        uint start = bufferOffset + pos + (uint)index;
        uint i = 0;
        while (i < limit && bufferBase[start + i] == bufferBase[start + i - distance])
        {
            i++;
        }
        return i;
    }

    /// <summary>Gets the number of bytes read but not yet passed.</summary>
    protected uint GetNumAvailableBytes_()
    {
        return streamPos - pos;
    }

    /// <summary>Shifts all positions down by subValue, so that they keep pointing at the same bytes.</summary>
    protected void ReduceOffsets(int subValue)
    {
        bufferOffset += (uint)subValue;
        posLimit -= (uint)subValue;
        pos -= (uint)subValue;
        streamPos -= (uint)subValue;
    }
}
