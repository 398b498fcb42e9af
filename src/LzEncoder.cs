/*
 * Finds earlier occurrences of the bytes at the current window position for an LZ encoder. Hash
 * heads in hashTable point to the newest position with a given prefix. From that position, links
 * forms a binary tree ordered by the bytes that follow, with one node for each position in the
 * history. ComputeChecksumArray inserts the current position into the tree and reports the matches
 * found on the way, while ResetChecksum inserts positions without reporting. SetLevel must run
 * before UpdateChecksum, which sizes the tables, and UpdateChecksum before Init, which clears
 * them.
 */
using System;
using System.IO;
/// <summary>A binary tree match finder for LZ compression, with 2-byte or 4-byte hashing.</summary>
public sealed class LzEncoder : InputWindow, IBinaryCodec, IChecksumCodec
{
 /// <summary>
 /// The side tables for 2-byte and 3-byte prefixes take the first 1024 and the next 65536 entries
 /// of hashTable when useHashArray is set.
 /// </summary>
 const uint Hash2Size = 1024;
 const uint Hash3Size = 65536;
 /// <summary>
 /// When pos reaches this value, Advance calls Normalize to shift every stored position down, so
 /// the uint positions do not overflow.
 /// </summary>
 const uint MaxValForNormalize = 2147483647;
 uint cyclicPos;
 uint cyclicSize;
 uint matchMaxLen;
 uint [] links;
 uint [] hashTable;
 uint hashMask;
 uint hashSizeSum;
 uint directBytes;
 /// <summary>
 /// Caps how many tree nodes one search may visit.
 /// </summary>
 uint cutValue = 255;
 bool useHashArray = true;
 uint minMatchCheck = 4;
 uint fixHashSize = Hash2Size + Hash3Size;
 public LzEncoder ()
 {
 }
 /// <summary>
 /// Levels above 2 use a 4-byte main hash plus the two side tables. Lower levels hash only the
 /// first two bytes, and that hash is exact over 65536 heads, so every candidate already matches
 /// those two bytes and tree comparisons start at offset 2.
 /// </summary>
 public void SetLevel (int level)
 {
  useHashArray = level > 2;
  if (useHashArray) {
   directBytes = 0;
   minMatchCheck = 4;
   fixHashSize = Hash2Size + Hash3Size;
  } else {
   directBytes = 2;
   minMatchCheck = 3;
   fixHashSize = 0;
  }
 }
 public void WriteStream (Stream stream)
 {
  Init_ (stream);
 }
 public void Flush ()
 {
  Close_ ();
 }
 /// <summary>
 /// A head of 0 counts as empty, because the search rejects any candidate at or below matchMinPos;
 /// hashTable must already be allocated by UpdateChecksum.
 /// </summary>
 public void Init ()
 {
  Init_ ();
  for (uint i = 0; i < hashSizeSum; i++)
   hashTable [i] = 0;
  cyclicPos = 0;
  ReduceOffsets (-1);
 }
 public void Advance ()
 {
  if (++cyclicPos >= cyclicSize)
   cyclicPos = 0;
  ReadByteEnsure ();
  if (pos == MaxValForNormalize)
   Normalize ();
 }
 public byte ReadByte (int index)
 {
  return PeekByte (index);
 }
 public uint ComputeChecksum (int index, uint distance, uint limit)
 {
  return PeekByte (index, distance, limit);
 }
 /// <summary>Gets the number of bytes available in the window.</summary>
 public uint CurrentPosition ()
 {
  return GetNumAvailableBytes_ ();
 }
 /// <summary>Initializes the buffers for the given sizes.</summary>
 public void UpdateChecksum (uint historySize, uint keepBefore, uint maxLen, uint keepAfter)
 {
  if (historySize > 2147483391u) {
   throw new Exception ();
  }
  // For example, maxLen 273 gives 16 + 136 = 152 tree steps per search.
  cutValue = 16 + (maxLen >> 1);
  uint windowReserve = (historySize + keepBefore + maxLen + keepAfter) / 2 + 256;
  Create_ (historySize + keepBefore, maxLen + keepAfter, windowReserve);
  matchMaxLen = maxLen;
  // There is one tree node for each history position plus the current one, with two child slots
  // each; the arrays are reallocated only when a size changes.
  uint size = historySize + 1;
  if (cyclicSize != size) {
   links = new uint [(cyclicSize = size) * 2];
  }
  uint hashSize = Hash3Size;
  if (useHashArray) {
   // The bits below the top bit of historySize - 1 are filled, halved and kept at least 0xFFFF.
   // For example, 4194304 gives 0x3FFFFF, then 0x1FFFFF as hashMask, for 2097152 heads plus the
   // side tables.
   hashSize = historySize - 1;
   hashSize |= hashSize >> 1;
   hashSize |= hashSize >> 2;
   hashSize |= hashSize >> 4;
   hashSize |= hashSize >> 8;
   hashSize >>= 1;
   hashSize |= 0xffff;
   if (hashSize > 1 << 24) {
    hashSize >>= 1;
   }
   hashMask = hashSize;
   hashSize++;
   hashSize += fixHashSize;
  }
  if (hashSize != hashSizeSum) {
   hashTable = new uint [hashSizeSum = hashSize];
  }
 }
 /// <summary>Finds the matches at the current position and stores length and distance pairs.</summary>
 public uint ComputeChecksumArray (uint [] distances)
 {
  uint lenLimit;
  if (pos + matchMaxLen <= streamPos) {
   lenLimit = matchMaxLen;
  } else {
   lenLimit = streamPos - pos;
   // The hash reads up to minMatchCheck bytes, so with fewer left the position is only advanced
   // and no pairs are returned.
   if (lenLimit < minMatchCheck) {
    Advance ();
    return 0;
   }
  }
  uint offset = 0;
  // Candidates at or below this position have left the history.
  uint matchMinPos = (pos > cyclicSize ? pos - cyclicSize : 0);
  uint cur = bufferOffset + pos;
  uint maxLen = 1;
  uint hashValue;
  uint hash2Value = 0, hash3Value = 0;
  uint temp;
  if (useHashArray) {
   temp = CrcTable.Table [bufferBase [cur]] ^ bufferBase [cur + 1];
   hash2Value = temp & (Hash2Size - 1);
   temp ^= ((uint) bufferBase [cur + 2]) << 8;
   hash3Value = temp & (Hash3Size - 1);
   hashValue = (temp ^ (CrcTable.Table [bufferBase [cur + 3]] << 5)) & hashMask;
  } else {
   hashValue = (uint)(bufferBase [cur]) ^ ((uint)(bufferBase [cur + 1]) << 8);
  }
  uint curMatch = hashTable [fixHashSize + hashValue];
  if (useHashArray) {
   uint curMatch2 = hashTable [hash2Value];
   uint curMatch3 = hashTable [Hash2Size + hash3Value];
   hashTable [hash2Value] = pos;
   hashTable [Hash2Size + hash3Value] = pos;
   // Each hit appends a length, then its distance minus 1, to distances, with lengths increasing.
   if (curMatch2 > matchMinPos && bufferBase [bufferOffset + curMatch2] == bufferBase [cur]) {
    distances [offset++] = maxLen = 2;
    distances [offset++] = pos - curMatch2 - 1;
   }
   if (curMatch3 > matchMinPos && bufferBase [bufferOffset + curMatch3] == bufferBase [cur]) {
    // If both side tables point to the same position, the length-3 pair overwrites the length-2
    // pair.
    if (curMatch3 == curMatch2) {
     offset -= 2;
    }
    distances [offset++] = maxLen = 3;
    distances [offset++] = pos - curMatch3 - 1;
    curMatch2 = curMatch3;
   }
   // When the best short candidate is also the main head, its pair is dropped, since the tree walk
   // reaches that position and records its real length.
   if (offset != 0 && curMatch2 == curMatch) {
    offset -= 2;
    maxLen = 1;
   }
  }
  hashTable [fixHashSize + hashValue] = pos;
  // The new node becomes the root. Smaller candidates are linked through ptr1 and larger ones
  // through ptr0, while len1 and len0 keep the prefix known to be shared on each side.
  uint ptr0 = (cyclicPos << 1) + 1;
  uint ptr1 = cyclicPos << 1;
  uint len0, len1 = len0 = directBytes;
  // The tree loop records only lengths above directBytes, so a head that differs right after the
  // hashed bytes is reported here as a length-2 match.
  if (directBytes != 0 && curMatch > matchMinPos && bufferBase [bufferOffset + curMatch + directBytes] != bufferBase [cur + directBytes]) {
   distances [offset++] = maxLen = directBytes;
   distances [offset++] = pos - curMatch - 1;
  }
  uint count = cutValue;
  do {
   // Both open subtrees are closed with 0, which means empty.
   if (curMatch <= matchMinPos || count-- == 0) {
    links [ptr0] = links [ptr1] = 0;
    break;
   }
   uint delta = pos - curMatch;
   // This is the node slot of the candidate, wrapping around the cyclic buffer: with cyclicSize
   // 10, cyclicPos 2 and delta 5, 2 - 5 + 10 gives 7, doubled to 14.
   uint cyclic = (delta <= cyclicPos ? cyclicPos - delta : cyclicPos - delta + cyclicSize) << 1;
   uint matchStart = bufferOffset + curMatch;
   uint len = Math.Min (len0, len1);
   if (bufferBase [matchStart + len] == bufferBase [cur + len]) {
    while (++len != lenLimit) {
     if (bufferBase [matchStart + len] != bufferBase [cur + len]) {
      break;
     }
    }
    if (maxLen < len) {
     distances [offset++] = maxLen = len;
     distances [offset++] = delta - 1;
     // An equal string of full length replaces the old node, so the new node takes over both of
     // its subtrees.
     if (len == lenLimit) {
      links [ptr1] = links [cyclic];
      links [ptr0] = links [cyclic + 1];
      break;
     }
    }
   }
   if (bufferBase [matchStart + len] < bufferBase [cur + len]) {
    links [ptr1] = curMatch;
    ptr1 = cyclic + 1;
    curMatch = links [ptr1];
    len1 = len;
   } else {
    links [ptr0] = curMatch;
    ptr0 = cyclic;
    curMatch = links [ptr0];
    len0 = len;
   }
  } while (true);
  Advance ();
  // The result counts uints written, which is twice the number of pairs.
  return offset;
 }
 /// <summary>Skips the given number of bytes while updating the match tree.</summary>
 public void ResetChecksum (uint num)
 {
  do {
   uint lenLimit;
   if (pos + matchMaxLen <= streamPos) {
    lenLimit = matchMaxLen;
   } else {
    lenLimit = streamPos - pos;
    if (lenLimit < minMatchCheck) {
     Advance ();
     continue;
    }
   }
   uint matchMinPos = (pos > cyclicSize ? pos - cyclicSize : 0);
   uint cur = bufferOffset + pos;
   uint hashValue;
   if (useHashArray) {
    uint temp = CrcTable.Table [bufferBase [cur]] ^ bufferBase [cur + 1];
    uint hash2Value = temp & (Hash2Size - 1);
    hashTable [hash2Value] = pos;
    temp ^= ((uint) bufferBase [cur + 2]) << 8;
    uint hash3Value = temp & (Hash3Size - 1);
    hashTable [Hash2Size + hash3Value] = pos;
    hashValue = (temp ^ (CrcTable.Table [bufferBase [cur + 3]] << 5)) & hashMask;
   } else {
    hashValue = (uint)(bufferBase [cur]) ^ ((uint)(bufferBase [cur + 1]) << 8);
   }
   uint curMatch = hashTable [fixHashSize + hashValue];
   hashTable [fixHashSize + hashValue] = pos;
   uint ptr0 = (cyclicPos << 1) + 1;
   uint ptr1 = cyclicPos << 1;
   uint len0, len1 = len0 = directBytes;
   uint count = cutValue;
   do {
    if (curMatch <= matchMinPos || count-- == 0) {
     links [ptr0] = links [ptr1] = 0;
     break;
    }
    uint delta = pos - curMatch;
    uint cyclic = (delta <= cyclicPos ? cyclicPos - delta : cyclicPos - delta + cyclicSize) << 1;
    uint matchStart = bufferOffset + curMatch;
    uint len = Math.Min (len0, len1);
    if (bufferBase [matchStart + len] == bufferBase [cur + len]) {
     while (++len != lenLimit) {
      if (bufferBase [matchStart + len] != bufferBase [cur + len]) {
       break;
      }
     }
     if (len == lenLimit) {
      links [ptr1] = links [cyclic];
      links [ptr0] = links [cyclic + 1];
      break;
     }
    }
    if (bufferBase [matchStart + len] < bufferBase [cur + len]) {
     links [ptr1] = curMatch;
     ptr1 = cyclic + 1;
     curMatch = links [ptr1];
     len1 = len;
    } else {
     links [ptr0] = curMatch;
     ptr0 = cyclic;
     curMatch = links [ptr0];
     len0 = len;
    }
   } while (true);
   Advance ();
  } while (--num != 0);
 }
 void NormalizeLinks (uint [] items, uint count, uint subValue)
 {
  for (uint i = 0; i < count; i++) {
   uint value = items [i];
   // For example, with subValue 100 a stored 150 becomes 50 and a stored 90 becomes 0, which then
   // reads as empty.
   value = (value <= subValue) ? 0 : (value - subValue);
   items [i] = value;
  }
 }
 void Normalize ()
 {
  uint subValue = pos - cyclicSize;
  NormalizeLinks (links, cyclicSize * 2, subValue);
  NormalizeLinks (hashTable, hashSizeSum, subValue);
  ReduceOffsets ((int) subValue);
 }
 /// <summary>
 /// UpdateChecksum overwrites this value, so call this afterwards.
 /// </summary>
 public void SetCutValue (uint value)
 {
  cutValue = value;
 }
}
