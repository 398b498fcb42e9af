/*
 * Resolves integer ids to strings stored in an encoded manifest resource, caching each
 * non-transient result. The static constructor records how the class was first reached, as
 * environment flags and a partial checksum. The first LookupString opens the resource, reads its
 * key header, combines that checksum with AssemblyIntegrity's hash into streamKey, and sets state.
 * Each lookup turns the id into a record position and reads a key and a flag word, which may
 * redirect to another id. It then decodes the payload, optionally decompresses it and converts it
 * to text, all under a lock on the cache, because the reader's stream position is shared.
 */
using System;

internal static partial class StringTable
{
    /// <summary>
    /// Set when the resource header gives a nonzero length; one key is then used for every record
    /// in place of per-record keys.
    /// </summary>
    private static byte[] sharedKey;

    private static StringTable.StringCache cache;

    /// <summary>
    /// Derived once from callerChecksum and the assembly hash; XORed into every record position and
    /// flag word, and byte by byte into per-record keys.
    /// </summary>
    private static int streamKey;

    /// <summary>
    /// Null until the first lookup opens the resource, and null again once enough strings are
    /// cached; every lookup moves its stream position, so it is used only under the cache lock.
    /// </summary>
    private static StringTable.BinaryStreamReader reader;

    private static StringTable.EnvironmentFlags environment;

    private static byte[] publicKeyToken;

    /// <summary>
    /// Per-record key length when no shared key exists; -1 means each record stores its own length.
    /// </summary>
    private static short keyLength;

    /// <summary>
    /// Written by the static constructor, then read once and reset to 0 when the resource is first
    /// opened.
    /// </summary>
    private static int callerChecksum;

    /// <summary>
    /// Accumulates terms from the caller checks; particular values later choose the fallback
    /// return, the public key token XOR and how the payload becomes text.
    /// </summary>
    private static int state;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static StringTable()
    {
        int seed = 673750421;
        int mask = seed ^ -1912411902;
        StringTable.cache = new StringTable.StringCache(seed + 2114051004 ^ mask);
        int skipFrames = 1;
        // With one frame skipped, frame 0 is whatever triggered the static constructor, so the
        // classification below describes the first code to touch StringTable.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(skipFrames, false);
        skipFrames--;
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(skipFrames);
        int checksum = -~-~~-(-~-~~(1306565459 - seed + mask)) ^ -~-~-~~-~(seed + 1799846175 - mask);
        System.Reflection.MethodBase method = (frame == null) ? null : frame.GetMethod();
        if (frame != null)
        {
            checksum ^= ~-~-(-~~-~(1939351807 - seed ^ mask));
        }
        System.Type declaringType = (method == null) ? null : method.DeclaringType;
        // Each outcome sets one EnvironmentFlags bit and XORs its own term into checksum; because
        // that checksum ends up in streamKey, the first access path affects every later record
        // position.
        if (declaringType == typeof(System.RuntimeMethodHandle))
        {
            StringTable.environment = StringTable.EnvironmentFlags.ReflectionCaller | StringTable.environment;
            checksum ^= (seed ^ 1912410885) + mask + skipFrames;
        }
        else if (declaringType == null)
        {
            checksum ^= ~-~-(-~-~~-~(-2114078348 - seed ^ mask));
            StringTable.environment = StringTable.EnvironmentFlags.NoCaller | StringTable.environment;
        }
        else if (declaringType.Assembly != typeof(StringTable).Assembly)
        {
            checksum ^= (-109282795 ^ seed) - mask;
            StringTable.environment |= StringTable.EnvironmentFlags.ExternalCaller;
        }
        else
        {
            checksum ^= ~-(-~~-(-~~-~(-2114030558 - seed ^ mask))) - skipFrames;
            StringTable.environment |= StringTable.EnvironmentFlags.InternalCaller;
        }
        // Added rather than assigned, so any value already in callerChecksum stays in the sum.
        StringTable.callerChecksum = checksum + StringTable.callerChecksum;
    }

    /// <summary>
    /// Expands an LZ-style stream from source at offset until output is full. A control byte, read
    /// before every eight tokens, gives one bit per token starting with the lowest: a clear bit
    /// copies one literal byte and a set bit reads a two-byte back-reference.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] output)
    {
        int position = 0;
        int controlByte = 0;
        int bit = 128;
        int outputLength = output.Length;
        while (position < outputLength)
        {
            // bit starts at 128, so the first shift reaches 256 and loads a control byte before
            // any token is read.
            bit <<= 1;
            if (bit == 256)
            {
                bit = 1;
                controlByte = (int)source[offset++];
            }
            if ((controlByte & bit) != 0)
            {
                // count is the top six bits of the first byte plus 3 (3 to 66), and distance is
                // the low ten bits of both bytes (0 to 1023); bytes 0x09, 0x02 copy 5 bytes from
                // 258 back.
                int count = (source[offset] >> 2) + 3;
                int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
                offset += 2;
                int from = position - distance;
                if (from < 0)
                {
                    // A reference before the start of output ends decoding early and leaves the
                    // rest of output as zeros.
                    return;
                }
                // Copying one byte at a time lets a distance shorter than count repeat recent
                // bytes, so distance 1 with count 4 writes the previous byte four times; the copy
                // also stops at the end of output.
                while ((count = count - 1) >= 0 && position < outputLength)
                {
                    output[position++] = output[from++];
                }
            }
            else
            {
                output[position++] = source[offset++];
            }
        }
    }

    /// <summary>
    /// Returns the string for id, reading and decoding it on a cache miss; first-time resource
    /// setup also runs under the cache lock, and the loop repeats only when a record redirects to
    /// another id.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string LookupString(int id)
    {
        int salt = 737092331;
        int mixer = 1977109272 - salt;
        string result;
        StringTable.StringCache lockObject;
        System.Threading.Monitor.Enter(lockObject = StringTable.cache);
        try
        {
            string text;
            int checksum;
            int flags;
            byte[] key;
            while (true)
            {
                // A cache hit returns at once; the return passes through finally, which releases
                // the lock.
                text = StringTable.cache.Find(id);
                if (text != null)
                {
                    return text;
                }
                if (StringTable.reader == null)
                {
                    System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    StringTable.state |= salt + 503486404 ^ mixer;
                    // The resource name is built from constants, two UTF-16 characters per value
                    // (the high half first in all but one step), followed by one last single
                    // character.
                    System.Text.StringBuilder resourceName = new System.Text.StringBuilder();
                    int part = -1780978914 - salt - mixer;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = -1439836944 + salt + mixer;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = -1780323558 - salt - mixer;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = (salt ^ -33958607) + mixer;
                    resourceName.Append((char)(part >> 16)).Append((char)part);
                    part = salt + 1040328009 - mixer;
                    resourceName.Append((char)part).Append((char)(part >> 16));
                    part = 1977101071 - salt ^ mixer;
                    resourceName.Append((char)part);
                    System.IO.Stream resourceStream = executingAssembly.GetManifestResourceStream(resourceName.ToString());

                    int skipFrames = 1;
                    // Repeats the static constructor's caller classification, but here the results
                    // change only state.
                    System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(skipFrames, false);
                    StringTable.state ^= (1644585880 ^ salt) - mixer | skipFrames;
                    skipFrames--;
                    System.Diagnostics.StackFrame frame = stackTrace.GetFrame(skipFrames);
                    System.Reflection.MethodBase method = (frame == null) ? null : frame.GetMethod();
                    StringTable.state ^= skipFrames + (-502924482 - salt + mixer);
                    System.Type declaringType = (method == null) ? null : method.DeclaringType;
                    if (frame == null)
                    {
                        StringTable.state ^= 503143925 + salt - mixer;
                    }
                    bool untrusted = declaringType == typeof(System.RuntimeMethodHandle);
                    StringTable.state ^= 1644563046 ^ salt ^ mixer;
                    if (!untrusted)
                    {
                        untrusted = (declaringType == null);
                        if (untrusted)
                        {
                            StringTable.state ^= 1977328555 - salt - mixer;
                        }
                    }
                    if (untrusted == (stackTrace != null))
                    {
                        StringTable.state ^= 32;
                    }
                    StringTable.state ^= salt + -1977102770 + mixer | skipFrames + 1;
                    StringTable.reader = new StringTable.BinaryStreamReader(resourceStream);
                    // Header: a 16-bit value decoded with a constant. Zero means no shared key,
                    // and a second 16-bit value then gives keyLength; otherwise that many bytes
                    // form the shared key.
                    short sharedLength = (short)(StringTable.reader.ReadInt16() ^ (short)~-~-(-~-~~-~((salt ^ 1644584654) - mixer)));
                    if (sharedLength == 0)
                    {
                        StringTable.keyLength = (short)(StringTable.reader.ReadInt16() ^ (short)~-(-~~-~-~(-502933949 - salt ^ mixer)));
                    }
                    else
                    {
                        StringTable.sharedKey = StringTable.reader.ReadBytes((int)sharedLength);
                    }
                    System.Reflection.AssemblyName assemblyName;
                    try
                    {
                        assemblyName = executingAssembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new System.Reflection.AssemblyName(executingAssembly.FullName);
                    }
                    // The token is kept for the per-byte XOR applied to payloads; an empty token
                    // counts as none.
                    StringTable.publicKeyToken = assemblyName.GetPublicKeyToken();
                    if (StringTable.publicKeyToken != null && StringTable.publicKeyToken.Length == 0)
                    {
                        StringTable.publicKeyToken = null;
                    }
                    checksum = StringTable.callerChecksum;
                    StringTable.callerChecksum = 0;
                    // Only the low 32 bits of the assembly hash enter the key, so changing the
                    // assembly name, public key token or type layout changes every record position
                    // computed below.
                    long assemblyHash = AssemblyIntegrity.ComputeAssemblyHash();
                    checksum ^= (int)(uint)assemblyHash;
                    checksum ^= (785307893 ^ salt) + mixer;
                    checksum ^= -581178578 + salt ^ mixer;
                    checksum ^= (-1647385618 ^ salt) + mixer + -~-~-~~-~(-1977109513 + salt ^ mixer);
                    checksum ^= ~-(-~~-~-~-~((salt ^ -469512461) + mixer));
                    StringTable.streamKey = checksum;
                    StringTable.state = StringTable.state & (salt + 438809716 ^ mixer) ^ -502917822 - salt + mixer;
                    if (((int)StringTable.environment & -~-~-~~-~(salt + -1977109263 ^ mixer)) == 0)
                    {
                        StringTable.state = (salt ^ -1644650138) + mixer;
                    }
                }
                else
                {
                    checksum = StringTable.streamKey;
                }
                // One particular state value short-circuits to a fixed three-character string,
                // returned without reading the resource or caching.
                if (StringTable.state == (salt + 502948012 ^ mixer))
                {
                    char[] fallback = new char[3];
                    fallback[0] = (char)((1644563054 ^ salt) - mixer);
                    fallback[1] = '0';
                    fallback[2] = (char)(1977109344 - salt ^ mixer);
                    return new string(fallback);
                }
                // The record offset is the id XORed with constants and the checksum, so an id is
                // not itself an offset, and any change to streamKey moves every record.
                int position = id ^ (salt ^ -2043782841) - mixer ^ checksum;
                position ^= salt + 454029322 ^ mixer;
                StringTable.reader.GetStream().Position = (long)position;
                if (StringTable.sharedKey != null)
                {
                    key = StringTable.sharedKey;
                }
                else
                {
                    short length;
                    // With keyLength -1, each record starts with its own 16-bit length, decoded
                    // with a constant and the record position.
                    if (StringTable.keyLength == -1)
                    {
                        length = (short)(StringTable.reader.ReadInt16() ^ -502896164 - salt + mixer ^ position);
                    }
                    else
                    {
                        length = StringTable.keyLength;
                    }
                    if (length == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = StringTable.reader.ReadBytes((int)length);
                        // Only per-record keys are unmasked, using streamKey's bytes from the
                        // lowest up and repeating every four; index 5 shifts by (5 & 3) << 3 = 8,
                        // taking the second-lowest byte.
                        for (int i = 0; i != key.Length; i++)
                        {
                            key[i] ^= (byte)(StringTable.streamKey >> ((3 & i) << 3));
                        }
                    }
                }
                // The flag word is decoded with the position, a constant and the checksum; one
                // special value marks a redirect record instead of a payload.
                flags = StringTable.reader.ReadInt32() ^ position ^ -~-~-~~-(-~~((salt ^ -964936357) - mixer)) ^ checksum;
                if (flags != (-502924610 - salt ^ mixer))
                {
                    break;
                }
                // The redirect's four bytes give the next id, most significant first from
                // redirect[1], [3], [0], [2], XORed with a negated decoded constant; the loop then
                // checks the cache for that id, so results are cached under the final id.
                byte[] redirect = StringTable.reader.ReadBytes(4);
                id = salt + -427967129 + mixer ^ checksum;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
            }
            // Three flag bits mark compressed, single-byte text and do-not-cache; after masking,
            // the remaining bits give the payload length in bytes.
            bool compressed = (flags & (-1780987112 - salt ^ mixer)) != 0;
            bool narrow = (flags & (-1576662330 ^ salt) - mixer) != 0;
            bool transient = (flags & salt + 170374376 + mixer) != 0;
            flags &= 1912994493 - salt ^ mixer;
            // The payload is read right after the flag word and passed with the key, which may be
            // null, to XorStreamCipher.Apply.
            byte[] data = XorStreamCipher.Apply(key, StringTable.reader.ReadBytes(flags));
            // Depending on state and on whether a token exists, each byte is also XORed with a
            // token byte rotated left by 3, cycling through the 8-byte token; 0xA1 becomes 0x0D.
            if ((StringTable.publicKeyToken == null) != (StringTable.state == salt + 504532424 - mixer))
            {
                for (int i = 0; i < flags; i++)
                {
                    byte tokenByte = StringTable.publicKeyToken[i & 7];
                    tokenByte = (byte)((int)tokenByte << 3 | (int)tokenByte >> 5);
                    data[i] = (byte)((int)data[i] ^ (int)tokenByte);
                }
            }
            int marker = StringTable.state - 12;
            byte[] plain;
            int plainLength;
            if (!compressed)
            {
                plain = data;
                plainLength = flags;
            }
            else
            {
                // A compressed payload starts with its expanded length, ordered [1], [0], [3], [2]
                // from the most significant byte; the compressed stream follows at offset 4.
                plainLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                plain = new byte[plainLength];
                StringTable.Decompress(data, 4, plain);
            }
            // Single-byte text widens each byte to a char only when marker has the expected value;
            // otherwise the bytes are decoded as UTF-16.
            if (narrow && marker == (1977664322 - salt ^ mixer))
            {
                char[] chars = new char[plainLength];
                for (int i = 0; i < plainLength; i++)
                {
                    chars[i] = (char)plain[i];
                }
                text = new string(chars);
            }
            else
            {
                text = System.Text.Encoding.Unicode.GetString(plain, 0, plain.Length);
            }
            // << binds looser than +, so the whole sum is shifted left by 5; an unexpected marker
            // replaces the text with a number formatted by a one-character format string.
            marker += (-1644561735 ^ salt) + mixer + (marker & 3) << 5;
            if (marker != 1978721202 - salt - mixer)
            {
                int number = id + flags ^ salt + -1976172704 + mixer ^ marker & (1644564427 ^ salt ^ mixer);
                System.Text.StringBuilder format = new System.Text.StringBuilder();
                int formatChar = 502924698 + salt - mixer;
                format.Append((char)(byte)formatChar);
                text = number.ToString(format.ToString());
            }
            // Transient strings are returned but never cached, so every call reads them again;
            // cached strings are interned first.
            if (!transient)
            {
                text = string.Intern(text);
                StringTable.cache.Add(id, text);
                // Once the cache holds a set number of strings, the reader, the token and the
                // shared key are released.
                if (StringTable.cache.GetCount() == -502921084 - salt + mixer)
                {
                    StringTable.reader.Close();
                    StringTable.reader = null;
                    StringTable.publicKeyToken = null;
                    StringTable.sharedKey = null;
                }
            }
            result = text;
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
        return result;
    }

    /// <summary>
    /// Int-keyed open-addressing table with linear probing. Its size is always a power of two, so
    /// key &amp; (size - 1) picks the start slot, and it doubles once more than half the slots are
    /// used. A slot is empty when its Value is null, and entries are never removed.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    internal sealed class StringCache
    {
        internal struct CacheEntry
        {
            public int Key;

            public string Value;
        }

        private StringTable.StringCache.CacheEntry[] entries;

        private int count;

        public StringCache()
        {
            this.entries = new StringTable.StringCache.CacheEntry[16];
        }

        public StringCache(int capacity)
        {
            int size = 16;
            // capacity is doubled so that the requested count fits under the half-full limit; for
            // capacity 20, size goes 16, 32, 64.
            capacity <<= 1;
            while (size < capacity && size > 0)
            {
                size <<= 1;
            }
            // Doubling past int.MaxValue makes size negative, which falls back to 16.
            if (size < 0)
            {
                size = 16;
            }
            this.entries = new StringTable.StringCache.CacheEntry[size];
        }

        public int GetCount()
        {
            return this.count;
        }

        private void Grow()
        {
            StringTable.StringCache.CacheEntry[] oldEntries = this.entries;
            int oldSize = oldEntries.Length;
            int newSize = oldSize * 2;
            // At the largest size the doubled length overflows, so the table is left as it is.
            if (newSize <= 0)
            {
                return;
            }
            StringTable.StringCache.CacheEntry[] newEntries = new StringTable.StringCache.CacheEntry[newSize];
            int newCount = 0;
            for (int i = 0; i < oldSize; i++)
            {
                string value = oldEntries[i].Value;
                if (value != null)
                {
                    int key = oldEntries[i].Key;
                    // Entries are rehashed because the mask changes with the size, and count is
                    // rebuilt from what was copied.
                    int slot = key & newSize - 1;
                    for (;;)
                    {
                        if (newEntries[slot].Value == null)
                        {
                            newEntries[slot].Value = value;
                            newEntries[slot].Key = key;
                            newCount++;
                            break;
                        }
                        slot++;
                        if (slot >= newSize)
                        {
                            slot = 0;
                        }
                    }
                }
            }
            this.entries = newEntries;
            this.count = newCount;
        }

        public string Find(int key)
        {
            StringTable.StringCache.CacheEntry[] table = this.entries;
            int size = table.Length;
            int slot = key & size - 1;
            string result = null;
            for (;;)
            {
                // Key is checked before emptiness, so an empty slot, whose Key defaults to 0, ends
                // a search for id 0 with null, the same as a miss.
                if (table[slot].Key == key)
                {
                    result = table[slot].Value;
                    break;
                }
                if (table[slot].Value == null)
                {
                    break;
                }
                slot++;
                if (slot >= size)
                {
                    slot = 0;
                }
            }
            return result;
        }

        public void Add(int key, string value)
        {
            StringTable.StringCache.CacheEntry[] table = this.entries;
            int size = table.Length;
            int limit = size >> 1;
            int slot = key & size - 1;
            for (;;)
            {
                int existingKey = table[slot].Key;
                bool isEmpty = table[slot].Value == null;
                // An existing key has its value replaced without changing count; only a newly used
                // slot is counted and can trigger Grow.
                if (existingKey == key || isEmpty)
                {
                    table[slot].Value = value;
                    if (isEmpty)
                    {
                        table[slot].Key = key;
                        this.count++;
                        if (this.count > limit)
                        {
                            this.Grow();
                        }
                    }
                    return;
                }
                slot++;
                if (slot >= size)
                {
                    slot = 0;
                }
            }
        }
    }

    /// <summary>
    /// Little-endian reader over the resource stream that keeps one 4-byte scratch buffer for
    /// ReadInt16 and ReadInt32.
    /// </summary>
    private sealed class BinaryStreamReader
    {
        private System.IO.Stream stream;

        private byte[] buffer;

        public BinaryStreamReader(System.IO.Stream stream)
        {
            this.stream = stream;
            this.buffer = new byte[4];
        }

        public System.IO.Stream GetStream()
        {
            return this.stream;
        }

        public short ReadInt16()
        {
            this.Fill(2);
            return (short)((int)this.buffer[0] | (int)this.buffer[1] << 8);
        }

        public int ReadInt32()
        {
            this.Fill(4);
            return (int)this.buffer[0] | (int)this.buffer[1] << 8 | (int)this.buffer[2] << 16 | (int)this.buffer[3] << 24;
        }

        private void ThrowEndOfStream()
        {
            throw new System.IO.EndOfStreamException();
        }

        private void Fill(int count)
        {
            int offset = 0;
            int read = 0;
            if (count == 1)
            {
                read = this.stream.ReadByte();
                if (read == -1)
                {
                    this.ThrowEndOfStream();
                }
                this.buffer[0] = (byte)read;
                return;
            }
            // Read may return fewer bytes than asked, so the loop continues until count bytes
            // arrive, and throws EndOfStreamException if the stream ends first.
            do
            {
                read = this.stream.Read(this.buffer, offset, count - offset);
                if (read == 0)
                {
                    this.ThrowEndOfStream();
                }
                offset += read;
            }
            while (offset < count);
        }

        /// <summary>
        /// Clears both fields after closing; a second Close does nothing more because the stream is
        /// closed only when present.
        /// </summary>
        public void Close()
        {
            System.IO.Stream current = this.stream;
            this.stream = null;
            if (current != null)
            {
                current.Close();
            }
            this.buffer = null;
        }

        /// <summary>
        /// Unlike Fill, a short stream is not an error here: the result is trimmed to the bytes
        /// actually read, so callers may get fewer than count.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int offset = 0;
            do
            {
                int read = this.stream.Read(result, offset, count);
                if (read == 0)
                {
                    break;
                }
                offset += read;
                count -= read;
            }
            while (count > 0);
            if (offset != result.Length)
            {
                byte[] trimmed = new byte[offset];
                System.Buffer.BlockCopy(result, 0, trimmed, 0, offset);
                result = trimmed;
            }
            return result;
        }
    }
}
