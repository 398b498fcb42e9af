using System;
using System.IO;
/// <summary>
/// Provides a sliding output window used when decompressing a stream.
/// </summary>
public sealed class SlidingWindow
{
 byte [] buffer;
 UInt32 windowSize;
 UInt32 pos;
 UInt32 streamPos;
 System.IO.Stream stream;
 public SlidingWindow ()
 {
 }
 /// <summary>
 /// Sets the size of the window.
 /// </summary>
 /// <param name="dictionarySize">Size of the window.</param>
 public void SetSize (UInt32 dictionarySize)
 {
  // The buffer is reallocated only when the size changes. Positions are reset in both cases.
  if (windowSize != dictionarySize) {
   buffer = new byte [dictionarySize];
  }
  windowSize = dictionarySize;
  pos = 0;
  streamPos = 0;
 }
 /// <summary>
 /// Sets the output stream.
 /// </summary>
 /// <param name="inStream">The output stream.</param>
 /// <param name="solid">Setting <c>true</c> keeps the current window positions.</param>
 public void SetStream (System.IO.Stream inStream, bool solid)
 {
  ReleaseStream ();
  stream = inStream;
  // A solid stream keeps pos and the buffer, so later matches can refer back into data from the
  // previous stream.
  if (!solid) {
   streamPos = 0;
   pos = 0;
  }
 }
 /// <summary>
 /// Sets the output stream.
 /// </summary>
 /// <param name="_inStream">The output stream.</param>
 public void SetStream (System.IO.Stream _inStream)
 {
  SetStream (_inStream, false);
 }
 /// <summary>
 /// Flushes pending data and releases the stream.
 /// </summary>
 public void ReleaseStream ()
 {
  Flush ();
  stream = null;
 }
 /// <summary>
 /// Flushes all the pending buffered data.
 /// </summary>
 public void Flush ()
 {
  // pos returns to 0 only inside Flush, so streamPos never exceeds pos.
  UInt32 size = pos - streamPos;
  if (size == (UInt32)0)
   return;
  stream.Write (buffer, (int)streamPos, (int)size);
  // After a full window the position wraps. The buffer contents stay for back references.
  if (pos >= windowSize)
   pos = 0;
  streamPos = pos;
 }
 /// <summary>
 /// Copies the specified length to the output buffer and out stream.
 /// </summary>
 /// <param name="distance">The distance back from the current position.</param>
 /// <param name="len">The length.</param>
 public void CopyMatch (UInt32 distance, UInt32 len)
 {
  // Distance is stored minus one. A negative result wraps past windowSize and is brought back:
  // window 8, pos 2, distance 4 gives 0xFFFFFFFD + 8 = 5.
  UInt32 from = pos - distance - 1;
  if (from >= windowSize)
   from += windowSize;
  for (; len > 0; len--) {
   if (from >= windowSize)
    from = 0;
   // Copying byte by byte lets an overlapping match (distance < len) repeat bytes it has just
   // written.
   buffer [pos++] = buffer [from++];
   if (pos >= windowSize)
    Flush ();
  }
 }
 /// <summary>
 /// Writes the specified value to the output buffer and out stream.
 /// </summary>
 /// <param name="b">The value.</param>
 public void PutByte (byte b)
 {
  // Filling the window flushes, so a stream must be set by then.
  buffer [pos++] = b;
  if (pos >= windowSize)
   Flush ();
 }
 /// <summary>
 /// Gets the value at the given distance back from the current position.
 /// </summary>
 /// <param name="_dictionary">The distance.</param>
 /// <returns>The byte at the calculated position.</returns>
 public byte GetByte (UInt32 _dictionary)
 {
  int v;
  {
   UInt32 index = pos - _dictionary - 1;
   if (index >= windowSize)
    index += windowSize;
   v = buffer [index];
  }
  return (byte)v;
 }
}
